// Stand-in for the licence library procRA (its Encryption class). The real algorithm cannot be had:
// this one decrypts nothing and generates no code, so no stored value ever registers a copy.
// The install date is recorded once, on first read, and read back, so the trial counts down.
using System;
using System.Globalization;
using Microsoft.Win32;

namespace procRA
{
	public static class Encryption
	{
		public const string InstallKey = @"SOFTWARE\procRA";
		public const string InstallValue = "DateInstalled";

		/// <summary>Decrypts nothing: always null, which every caller treats as "not valid".</summary>
		public static string Crypt(string data, string key, bool encrypt)
		{
			return null;
		}

		public static string Crypt(string data, bool encrypt)
		{
			return Crypt(data, null, encrypt);
		}

		/// <summary>No network code is generated: null, which matches nothing.</summary>
		public static string GenerateNetworkCode(string licensee, ProductType product, NetworkLicenceType licenceType)
		{
			return null;
		}

		/// <summary>
		/// The date of the first run, recorded in HKLM\SOFTWARE\procRA on the first call.
		/// A date that cannot be recorded or read counts as installed long ago (trial over).
		/// </summary>
		public static DateTime ReadDateInstalled()
		{
			try
			{
				string s;
				using (RegistryKey k = Registry.LocalMachine.OpenSubKey(InstallKey))
					s = k?.GetValue(InstallValue) as string;
				if (s == null)
				{
					s = DateTime.Now.ToString("o", CultureInfo.InvariantCulture);
					using (RegistryKey k = Registry.LocalMachine.CreateSubKey(InstallKey))
						k.SetValue(InstallValue, s);
				}
				return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			catch
			{
				return DateTime.MinValue;
			}
		}
	}
}
