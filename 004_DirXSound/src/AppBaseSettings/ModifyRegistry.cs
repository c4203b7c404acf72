using System;
using Microsoft.Win32;

namespace AppBaseSettings.ModifyRegistry
{
	/// <summary>
	/// Reads and writes the application's string values under its own subkey of a base key
	/// (callers pass Registry.LocalMachine).
	/// </summary>
	public class ModifyRegistry
	{
		public const string SubKey = @"SOFTWARE\PrideNix";
		private readonly RegistryKey baseRegistryKey;

		public ModifyRegistry(RegistryKey baseRegistryKey)
		{
			this.baseRegistryKey = baseRegistryKey;
		}

		/// <summary>
		/// The value as text, or null when the subkey or the value is absent.
		/// </summary>
		public string Read(string keyName)
		{
			using (RegistryKey sk = baseRegistryKey.OpenSubKey(SubKey))
			{
				object value = sk == null ? null : sk.GetValue(keyName);
				return value == null ? null : value.ToString();
			}
		}

		/// <summary>
		/// Null on success, otherwise the exception (no access, null value, ...).
		/// </summary>
		public Exception Write(string keyName, string value)
		{
			try
			{
				using (RegistryKey sk = baseRegistryKey.CreateSubKey(SubKey))
					sk.SetValue(keyName, value);
				return null;
			}
			catch (Exception e)
			{
				return e;
			}
		}
	}
}
