/*
 * Checks the update checker, the downloaded-update lookup, the help tooltip table and the error
 * log. Manifests are written to temp files and reached through a file URI stored as UpdateURL.
 * Check waits for exactly one of the checker's three events and returns which fired. The installed
 * Version setting is set for the version tests and restored after them. Help rows are checked
 * against the main window's XAML found by walking up from the test output folder.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using ZuiOSLib;

namespace Tests.Licence
{
	[Collection("Core")]
	public class UpdateAndHelpTests
	{
		static readonly AppBaseSettings.ModifyRegistry.ModifyRegistry Store = new AppBaseSettings.ModifyRegistry.ModifyRegistry(Registry.LocalMachine);

		/// <summary>Checks as MainWindow.CheckForUpdates does; the event raised and its arguments.</summary>
		static string Check(string manifest, out ZuUpdateChecker.UpdateCheckCompleteEventArgs args)
		{
			string file = Path.Combine(Path.GetTempPath(), "zutests-" + Guid.NewGuid() + ".xml");
			// A null manifest leaves the file unwritten, so the stored URI names a file that does
			// not exist.
			if (manifest != null)
				File.WriteAllText(file, manifest);
			// AbsoluteUri turns the temp path into a file: URI, so the checker reads the manifest
			// through a URL setting.
			Store.Write("UpdateURL", new Uri(file).AbsoluteUri);
			string outcome = null;
			ZuUpdateChecker.UpdateCheckCompleteEventArgs got = null;
			ManualResetEvent done = new ManualResetEvent(false);
			ZuUpdateChecker upChk = new ZuUpdateChecker(true);
			upChk.UpdateCheckComplete += (s, e) => { outcome = "complete"; got = e; done.Set(); };
			upChk.UpdateCheckError += (s, e) => { outcome = "error"; done.Set(); };
			upChk.UpdateCheckFailed += (s, e) => { outcome = "failed"; got = e; done.Set(); };
			upChk.CheckForUpdatesAsync("2.0", "OSX");
			Assert.True(done.WaitOne(20000));
			args = got;
			return outcome;
		}

		static string Manifest(string version)
		{
			// The manifest carries the version, an msi download URL named after that version, and
			// one release note.
			return "<UpdateInfo><Version>" + version + "</Version><DownloadURL>http://127.0.0.1/PrideNix-" + version + ".msi</DownloadURL>" +
				"<ReleaseNotes><string>Faster capture</string></ReleaseNotes></UpdateInfo>";
		}

		[Fact]
		public void NewerManifestVersionIsAnUpdateAndAnOlderOneIsNot()
		{
			string installed = Store.Read("Version");
			// With 2.1.0 installed, manifest 2.2 is newer and 2.0.5 is older. The old value is
			// restored in finally, as an empty string if none was stored.
			Store.Write("Version", "2.1.0");
			try
			{
				ZuUpdateChecker.UpdateCheckCompleteEventArgs e;
				Assert.Equal("complete", Check(Manifest("2.2"), out e));
				Assert.True(e.UserPrompted);
				Assert.True(ZuRegistration.IsNewerVersionThanCurrent(e.UpdateInfo.Version));
				Assert.Equal("Faster capture", e.UpdateInfo.ReleaseNotes.Single());
				// The completed check stores what it read, so LastStoredUpdateInfo returns the 2.2
				// manifest.
				Assert.Equal("2.2", ZuUpdateChecker.LastStoredUpdateInfo().Version);

				// An update downloaded from that manifest is known by its version.
				Directory.CreateDirectory(ZuUpdateChecker.UpdatesFolder);
				string downloaded = Path.Combine(ZuUpdateChecker.UpdatesFolder, "PrideNix-2.2.msi");
				File.WriteAllText(downloaded, "");
				try
				{
					// The msi in UpdatesFolder is found, and since the file is empty, its version
					// 2.2 can only come from its name.
					Assert.Equal(downloaded, ZuUpdateChecker.CheckForDownloadedUpdates());
					Assert.Equal("2.2", ZuUpdateChecker.GetZu3DMSIVersion(downloaded));
				}
				finally
				{
					File.Delete(downloaded);
				}

				Assert.Equal("complete", Check(Manifest("2.0.5"), out e));
				Assert.False(ZuRegistration.IsNewerVersionThanCurrent(e.UpdateInfo.Version));
			}
			finally
			{
				Store.Write("Version", installed ?? "");
			}
		}

		[Fact]
		public void MissingManifestFailsTheCheckAndUnreadableOneIsAnError()
		{
			ZuUpdateChecker.UpdateCheckCompleteEventArgs e;
			// A missing file raises UpdateCheckFailed with an error text, while a file that is not
			// XML raises UpdateCheckError instead.
			Assert.Equal("failed", Check(null, out e));
			Assert.False(string.IsNullOrEmpty(e.Error));
			Assert.Equal("error", Check("not a manifest", out e));
		}

		static string RepoFile(string relative)
		{
			// Climbs from the test output folder to the first ancestor that holds the relative
			// path, so repository files are found wherever the tests were built.
			DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (!File.Exists(Path.Combine(d.FullName, relative)))
				d = d.Parent;
			return Path.Combine(d.FullName, relative);
		}

		// ZuHelpOverlay.InitHelp reads the help string table (helpinf.zcx) and SetupToolTips gives each
		// control named in its Tag column the Title as tooltip.
		[Fact]
		public void HelpTableGivesATooltipToControlsOfTheMainWindow()
		{
			string[] lines = File.ReadAllLines(RepoFile(Path.Combine("002_PrideNix", "helpinf.zcx")));
			Assert.Equal("ControlKey,Tag,Title,DescriptionWindows", lines[0]);
			string xaml = File.ReadAllText(RepoFile(Path.Combine("002_PrideNix", "src", "MainWindow.xaml")));
			foreach (string line in lines.Skip(1))
			{
				// Commas inside quoted cells are first turned into ^, so splitting on commas gives
				// just the header's four columns. For example, a,b,"x, y",z becomes a,b,"x^ y",z.
				string[] cells = Regex.Replace(line, "\"[^\"]*\"", m => m.Value.Replace(",", "^")).Split(',');
				Assert.Equal(4, cells.Length);
				// The Tag column must match an x:Name in MainWindow.xaml, and the Title column
				// must not be empty.
				Assert.Contains("x:Name=\"" + cells[1] + "\"", xaml);
				Assert.NotEqual("", cells[2]);
			}
		}

		// winErrorDisplay's "view error log" opens the file at GetLogFilePath.
		[Fact]
		public void ViewErrorLogOpensTheLogThatLogErrorWrote()
		{
			// A fresh GUID in the message shows the text found in the log was written by this run.
			string marker = "view test " + Guid.NewGuid();
			ZuiOSLib.ErrorLog.LogError(new InvalidOperationException(marker), "ViewErrorLog");
			string path = ZuiOSLib.ErrorLog.GetLogFilePath();
			Assert.True(File.Exists(path));
			Assert.Contains(marker, File.ReadAllText(path));
		}
	}
}
