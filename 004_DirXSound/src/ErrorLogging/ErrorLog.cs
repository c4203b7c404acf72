/*
 * Appends time-stamped exception reports to one text file in the user's local application data
 * folder, creating the folder as needed. A lock stops writers in this process from interleaving
 * their entries. I/O and access failures while writing are swallowed, so logging does not throw
 * those into the caller.
 */
using System;
using System.IO;
using System.Text;

namespace ErrorLogging
{
	/// <summary>
	/// The program's one error log: every part appends what it catches to the same text file.
	/// </summary>
	public static class ErrorLog
	{
		static readonly object fileLock = new object();

		public static string GetLogFilePath()
		{
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrideNix");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, "ErrorLog.txt");
		}

		public static string CreateErrorLog(Exception e, string where)
		{
			StringBuilder sb = new StringBuilder();
			// First line is a sortable time stamp, followed by the place when one is given.
			sb.AppendLine(DateTime.Now.ToString("u") + (string.IsNullOrEmpty(where) ? "" : " in " + where));
			sb.AppendLine(e == null ? "(no exception)" : e.ToString());
			return sb.ToString();
		}

		public static void LogError(Exception e)
		{
			LogError(e, null);
		}

		public static void LogError(Exception e, string where)
		{
			try
			{
				lock (fileLock)
					File.AppendAllText(GetLogFilePath(), CreateErrorLog(e, where) + Environment.NewLine);
			}
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
		}
	}
}
