using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZuiOSLib.ProjectSyncing;

namespace ZuiOSLib.ProjectSyncing
{
	/// <summary>WriteToNetwork copies the source folder into the destination, ReadFromNetwork back.</summary>
	public enum WorkingDirection { WriteToNetwork, ReadFromNetwork }
}

namespace ZuiOSLib
{
	public class SyncErrorEventArgs : EventArgs
	{
		public Exception error;
	}

	/// <summary>
	/// Copies a folder's files into another, in the background: files the other side lacks, or
	/// has at another size or time. Top-level names can be renamed on the way.
	/// </summary>
	public class ZuFileCopier
	{
		public string SourcePath { get; set; }
		public string DestinationPath { get; set; }

		/// <summary>Top-level file or folder names changed on the way (old name, new name).</summary>
		public Dictionary<string, string> Renames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		volatile bool syncing;
		public bool IsSyncing { get { return syncing; } }

		public event EventHandler SyncStarted;
		public event EventHandler SyncFinished;
		public event EventHandler<SyncErrorEventArgs> SyncErrorOccured;

		public ZuFileCopier(string sourcePath, string destinationPath)
		{
			SourcePath = sourcePath;
			DestinationPath = destinationPath;
		}

		public Task SyncAsync(WorkingDirection direction)
		{
			syncing = true;
			return Task.Run(() => Sync(direction));
		}

		/// <summary>Raises SyncFinished when all is copied, SyncErrorOccured when a copy fails.</summary>
		protected virtual void Sync(WorkingDirection direction)
		{
			try
			{
				if (SyncStarted != null)
					SyncStarted(this, EventArgs.Empty);
				if (direction == WorkingDirection.WriteToNetwork)
					CopyFolder(SourcePath, DestinationPath, true);
				else
					CopyFolder(DestinationPath, SourcePath, false);
				syncing = false;
				if (SyncFinished != null)
					SyncFinished(this, EventArgs.Empty);
			}
			catch (Exception e)
			{
				syncing = false;
				ErrorLog.LogError(e, "Sync " + SourcePath + " " + direction + " " + DestinationPath);
				if (SyncErrorOccured != null)
					SyncErrorOccured(this, new SyncErrorEventArgs { error = e });
			}
		}

		void CopyFolder(string from, string to, bool rename)
		{
			Directory.CreateDirectory(to);
			foreach (string dir in Directory.GetDirectories(from))
				CopyFolder(dir, Path.Combine(to, NewName(dir, from, rename)), false);
			foreach (string file in Directory.GetFiles(from))
			{
				FileInfo src = new FileInfo(file);
				FileInfo dst = new FileInfo(Path.Combine(to, NewName(file, from, rename)));
				if (!dst.Exists || dst.Length != src.Length || dst.LastWriteTimeUtc != src.LastWriteTimeUtc)
				{
					src.CopyTo(dst.FullName, true);
					File.SetLastWriteTimeUtc(dst.FullName, src.LastWriteTimeUtc);
				}
			}
		}

		string NewName(string path, string folder, bool rename)
		{
			string name = Path.GetFileName(path), newName;
			return rename && folder == SourcePath && Renames.TryGetValue(name, out newName) ? newName : name;
		}
	}

	/// <summary>
	/// Keeps the network copy of a project up to date with the local copy it is worked on in.
	/// SourcePath is the folder copied from, DestinationPath the one copied to.
	/// </summary>
	public class ZuProjectSyncer : ZuFileCopier
	{
		/// <summary>Folders treated as on the network besides UNC paths and network drives.</summary>
		public static List<string> NetworkFolders = new List<string>();

		public static bool IsPathNetworkPath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return false;
			if (path.StartsWith(@"\\") || path.StartsWith("//"))
				return true;
			string full = Path.GetFullPath(path);
			foreach (string folder in NetworkFolders)
			{
				string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
				if (full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			try
			{
				string drive = Path.GetPathRoot(full);
				return !string.IsNullOrEmpty(drive) && drive.Length <= 3 && drive.Contains(":") && new DriveInfo(drive).DriveType == DriveType.Network;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		public static ZuProjectSyncer GetCorrectSyncer(string sourcePath, string destinationPath)
		{
			return new ZuProjectSyncer(sourcePath, destinationPath);
		}

		public ZuProjectSyncer(string sourcePath, string destinationPath) : base(sourcePath, destinationPath)
		{
			SyncStarted += (s, e) => Log("Sync started");
			SyncFinished += (s, e) => Log("Sync finished");
			SyncErrorOccured += (s, e) => Log("Sync failed: " + e.error.Message);
		}

		readonly List<string> eventLog = new List<string>();

		void Log(string text)
		{
			lock (eventLog)
				eventLog.Add(DateTime.Now.ToString("HH:mm:ss") + " " + text);
		}

		public string[] GetEventLog()
		{
			lock (eventLog)
				return eventLog.ToArray();
		}

		DateTime suspendedUntil = DateTime.MinValue;
		bool again;

		/// <summary>No syncing starts for that many minutes.</summary>
		public void SuspendSyncingAttempts(int minutes)
		{
			suspendedUntil = DateTime.Now.AddMinutes(minutes);
			Log("Syncing suspended for " + minutes + " minutes");
		}

		public void ClearSuspendSyncingAttempts()
		{
			suspendedUntil = DateTime.MinValue;
		}

		/// <summary>
		/// Copies the source folder to the destination after the delay, unless syncing is
		/// suspended; asked while a sync runs, it syncs once more after it.
		/// </summary>
		public void SyncAsync(int delaySeconds = 0)
		{
			if (DateTime.Now < suspendedUntil)
				return;
			lock (eventLog)
			{
				if (IsSyncing)
				{
					again = true;
					return;
				}
				again = false;
			}
			if (delaySeconds > 0)
				Task.Delay(delaySeconds * 1000).ContinueWith(t => SyncAsync(0));
			else
				SyncAsync(WorkingDirection.WriteToNetwork);
		}

		protected override void Sync(WorkingDirection direction)
		{
			base.Sync(direction);
			bool repeat;
			lock (eventLog)
				repeat = again;
			if (repeat)
				SyncAsync(0);
		}
	}
}
