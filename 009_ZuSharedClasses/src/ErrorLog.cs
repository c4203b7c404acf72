using System;
using System.IO;
using System.Text;

namespace ZuiOSLib
{
	/// <summary>
	/// The name the program calls; the one log is ErrorLogging.ErrorLog. Mail to support is
	/// written as a message file into the outbox folder beside the log.
	/// </summary>
	public static class ErrorLog
	{
		public static void LogError(Exception e, string where = null, params string[] details)
		{
			ErrorLogging.ErrorLog.LogError(e, details == null || details.Length == 0 ? where : where + " [" + string.Join(", ", details) + "]");
		}

		public static string CreateErrorLog(Exception e, string where)
		{
			return ErrorLogging.ErrorLog.CreateErrorLog(e, where);
		}

		public static string GetLogFilePath()
		{
			return ErrorLogging.ErrorLog.GetLogFilePath();
		}

		/// <summary>The folder that holds the mails to support until they are sent.</summary>
		public static string OutboxPath
		{
			get { return Path.Combine(Path.GetDirectoryName(GetLogFilePath()), "Outbox"); }
		}

		/// <summary>Writes the mail and returns its file.</summary>
		public static string EmailLogFile(bool attachLog, string name, string email, string message)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("From: " + name + " <" + email + ">");
			sb.AppendLine("Date: " + DateTime.Now.ToString("r"));
			sb.AppendLine("Subject: " + LocalizeTools.GetString("Error log"));
			sb.AppendLine();
			sb.AppendLine(message);
			string log = GetLogFilePath();
			if (attachLog && File.Exists(log))
			{
				sb.AppendLine();
				sb.AppendLine(File.ReadAllText(log));
			}
			Directory.CreateDirectory(OutboxPath);
			string file = Path.Combine(OutboxPath, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".eml");
			File.WriteAllText(file, sb.ToString());
			return file;
		}
	}
}
