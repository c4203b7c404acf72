/*
 * Checks the project syncer through a film saved on a folder registered as network, a sync that
 * fails, and the network path test. The first test saves a film on the share, copies its folder
 * into the local temp projects folder with a syncer, and opens the local copy while naming the
 * share as the user's path. It then edits and saves the copy so the sync back runs. The static
 * NetworkFolders list is shared by every test, so each folder added is removed in finally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;
using ZuiOSLib;

namespace Tests.Project
{
	/// <summary>A project kept on a folder the syncer treats as the network, opened as MainWindow.OpenProject does.</summary>
	[Collection("Core")]
	public class NetworkProjectTests
	{
		[Fact]
		public void NetworkProjectIsWorkedOnLocallyAndSyncedBack()
		{
			string share = ProjectJobTests.TempFolder();
			// Registering the temp folder makes IsPathNetworkPath treat files inside it as network
			// paths.
			ZuProjectSyncer.NetworkFolders.Add(share);
			try
			{
				PrideNixProject made = ProjectJobTests.NewFilm(share, "Shared" + Guid.NewGuid().ToString("N"), Color.Red, Color.Blue);
				string filename = made.FullProjectPathandFilename;
				made.SaveProject(false);
				PrideNixProject.Close();
				Assert.True(ZuProjectSyncer.IsPathNetworkPath(filename));

				string source = Path.GetDirectoryName(filename);
				string local = Path.Combine(PrideNixProject.PathToLocalTempProjects, Path.GetFileName(source));
				ZuProjectSyncer down = ZuProjectSyncer.GetCorrectSyncer(source, local);
				var copied = new ManualResetEventSlim();
				down.SyncFinished += (s, e) => copied.Set();
				down.SyncAsync();
				Assert.True(copied.Wait(30000));

				// The second argument is the share folder, so the project works on the local file
				// but keeps the share filename as FullUserProjectPathandFilename.
				PrideNixProject p = ProjectJobTests.OpenAsync(Path.Combine(local, Path.GetFileName(filename)), source);
				Assert.False(ZuProjectSyncer.IsPathNetworkPath(p.FullProjectPathandFilename));
				Assert.Equal(filename, p.FullUserProjectPathandFilename);

				ZuVideoClip clip = p.CreateNewClip(0);
				p.AddNewFrame(Tests.Core.CoreSetup.Solid(Color.Green), clip.ClipID, p.ActiveVideoTrackID, true);
				p.RebuildAllFrameIndexesAndClips();
				var synced = new ManualResetEventSlim();
				p.NetworkSyncFinished += (s, e) => synced.Set();
				// Saving with true starts the sync back, which ends with NetworkSyncFinished; the
				// share file then counts three frames, the two made plus the green one.
				p.SaveProject(true);
				Assert.True(synced.Wait(30000));
				Assert.Equal(3, PrideNixProject.GetProjectSummaryFromProjectFile(filename).FrameCount);
				Assert.Equal(2, p.GetNetworkSyncEventLog().Length);
				PrideNixProject.Close();
				Directory.Delete(local, true);
			}
			finally
			{
				ZuProjectSyncer.NetworkFolders.Remove(share);
			}
		}

		[Fact]
		public void FailedSyncIsReportedAndSuspendedSyncingWaits()
		{
			string local = ProjectJobTests.TempFolder();
			File.WriteAllText(Path.Combine(local, "film.z3dm"), "x");
			string blocked = Path.Combine(ProjectJobTests.TempFolder(), "file");
			File.WriteAllText(blocked, "a file where the folder should be");
			// The destination is a path under an ordinary file, so the folder cannot be made there
			// and SyncErrorOccured carries the exception.
			ZuProjectSyncer syncer = ZuProjectSyncer.GetCorrectSyncer(local, blocked);
			Exception error = null;
			var done = new ManualResetEventSlim();
			syncer.SyncErrorOccured += (s, e) => { error = e.error; done.Set(); };
			syncer.SyncAsync(0);
			Assert.True(done.Wait(30000));
			Assert.NotNull(error);
			Assert.False(syncer.IsSyncing);

			// "try again in 5 minutes", then a new place to save to
			syncer.SuspendSyncingAttempts(5);
			syncer.DestinationPath = Path.Combine(ProjectJobTests.TempFolder(), "film");
			syncer.SyncAsync();
			// While attempts are suspended SyncAsync starts nothing: the syncer is not syncing and
			// no destination folder appears.
			Assert.False(syncer.IsSyncing);
			Assert.False(Directory.Exists(syncer.DestinationPath));
			var finished = new ManualResetEventSlim();
			syncer.SyncFinished += (s, e) => finished.Set();
			syncer.ClearSuspendSyncingAttempts();
			syncer.SyncAsync();
			Assert.True(finished.Wait(30000));
			Assert.True(File.Exists(Path.Combine(syncer.DestinationPath, "film.z3dm")));
		}

		[Fact]
		public void OnlyUncPathsNetworkDrivesAndNamedFoldersAreNetworkPaths()
		{
			Assert.True(ZuProjectSyncer.IsPathNetworkPath(@"\\server\films\a.z3dm"));
			Assert.False(ZuProjectSyncer.IsPathNetworkPath(Path.Combine(Path.GetTempPath(), "a.z3dm")));
			Assert.False(ZuProjectSyncer.IsPathNetworkPath(null));
		}
	}
}
