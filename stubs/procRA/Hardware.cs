// Stand-in for the licence library procRA (its Hardware class): an id of this machine.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace procRA
{
	public static class Hardware
	{
		/// <summary>Hex SHA-1 of the machine id (/etc/machine-id where present) and machine name.</summary>
		public static string GetHardwareID()
		{
			string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
			using (SHA1 sha = SHA1.Create())
				return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(id + "|" + Environment.MachineName))).Replace("-", "");
		}
	}
}
