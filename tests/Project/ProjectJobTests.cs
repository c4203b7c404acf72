/*
 * Runs the project jobs through PrideNixProject's static calls: a new film made with NewFilm,
 * saved, summarised, closed and reopened through OpenAsync, copied under a new name, renamed, and
 * saved where the file cannot be written. Several tests close the project and rely on shared
 * static state: theProject, Exists, InterfaceSettings.TheInterfaceSettings and static events.
 * Handlers added to static events are removed in finally blocks. One test writes BinaryFormatter
 * files to check that only project and layer types are made when a file is read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using IxbeRix;
using Xunit;
using ZuGraphics;
using ZuiOSLib;
using ZuiOSLib.ProjectSyncing;
using Tests.Core;

namespace Tests.Project
{
	/// <summary>The project jobs of the home screen, File menu and title bar, as the main window calls them.</summary>
	[Collection("Core")]
	public class ProjectJobTests
	{
		/// <summary>
		/// Each call makes a new folder named with a GUID, which is never deleted here.
		/// </summary>
		internal static string TempFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zutests-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>New project as the new-project dialog makes it, with frames of the colours.</summary>
		internal static PrideNixProject NewFilm(string folder, string name, params Color[] colours)
		{
			// Each new film replaces the shared InterfaceSettings, and OpenAsync later passes that
			// same object when it finishes a load.
			InterfaceSettings.TheInterfaceSettings = new InterfaceSettings();
			PrideNixProject p = PrideNixProject.NewProject(name, folder, InterfaceSettings.TheInterfaceSettings, ZuColor.Black);
			ZuVideoClip clip = p.CreateNewClip(0);
			foreach (Color c in colours)
				p.AddNewFrame(CoreSetup.Solid(c), clip.ClipID, p.ActiveVideoTrackID, true);
			p.RebuildAllFrameIndexesAndClips();
			// Indexes and clips are rebuilt before the animation length is updated, so the length
			// counts the frames just added.
			p.UpdateAnimationLength();
			return p;
		}

		static Color FrameColour(PrideNixProject p, int index)
		{
			using (Bitmap b = p.GetFramesAtIndex(index)[0].GetCapturedImage())
				return b.GetPixel(5, 5);
		}

		/// <summary>As MainWindow.OpenProject: the opener loads, ProjectLoaded hands the project on.</summary>
		internal static PrideNixProject OpenAsync(string file, string networkLocation = null)
		{
			var opener = new PrideNixProject.ZuProjectAsyncOpener();
			PrideNixProject loaded = null;
			string failed = null;
			var done = new ManualResetEventSlim();
			// The loaded project is finished with the shared settings before the wait is released,
			// so callers get a complete project.
			opener.ProjectLoaded += obj => { PrideNixProject.FinishedLoadingAysncProject(obj, InterfaceSettings.TheInterfaceSettings); loaded = obj; done.Set(); };
			opener.ProjectLoadingFailed += message => { failed = message; done.Set(); };
			opener.OpenProjectAsync(file, networkLocation, null);
			// Either event ends the wait, so a failure is caught by the Null check below rather
			// than by the timeout.
			Assert.True(done.Wait(30000));
			Assert.Null(failed);
			return loaded;
		}

		[Fact]
		public void NewProjectIsListedAndItsSummaryReadBack()
		{
			string opened = null;
			// The recent-projects event is static, so the handler is removed in finally.
			EventHandler<ZuLastOpenProjects.ProjectDetailsEventArgs> recent = (s, e) => opened = e.Message;
			ZuLastOpenProjects.ProjectDetailsAdded += recent;
			try
			{
				PrideNixProject p = NewFilm(TempFolder(), "Robot", Color.Red, Color.Blue);
				p.SaveProject(false);
				// Saving lists the project by its full path and file name.
				Assert.Equal(p.FullProjectPathandFilename, opened);

				PrideNixProject.PrideNixProjectSummary summary = PrideNixProject.GetProjectSummaryFromProjectFile(opened);
				Assert.Equal("Robot", summary.Displayname);
				Assert.Equal(2, summary.FrameCount);
				Assert.Equal(opened, summary.ProjectFileFullPathAndFilename);
				Assert.True(File.Exists(summary.ThumbnailFileFullPathAndFilename));
			}
			finally
			{
				ZuLastOpenProjects.ProjectDetailsAdded -= recent;
			}
		}

		[Fact]
		public void FilesThatAreNoProjectsHaveNoSummary()
		{
			string file = Path.Combine(TempFolder(), "broken.z3dm");
			File.WriteAllText(file, "not a project");
			// Text that is no project and a file that does not exist both give null rather than an
			// exception.
			Assert.Null(PrideNixProject.GetProjectSummaryFromProjectFile(file));
			Assert.Null(PrideNixProject.GetProjectSummaryFromProjectFile(file + ".missing"));
		}

		[Fact]
		public void OpenedAsynchronouslyTheProjectComesWithItsFrames()
		{
			PrideNixProject p = NewFilm(TempFolder(), "Film", Color.Red, Color.Blue);
			p.SaveProject(false);
			string file = p.FullProjectPathandFilename;
			// With the project closed, Exists is false, so the open below is what sets theProject.
			PrideNixProject.Close();
			Assert.False(PrideNixProject.Exists);

			object joined = null;
			// SetProjectDelegates is raised with the opened project as its sender.
			EventHandler join = (s, e) => joined = s;
			PrideNixProject.SetProjectDelegates += join;
			try
			{
				PrideNixProject opened = OpenAsync(file);
				Assert.Same(opened, PrideNixProject.theProject);
				Assert.Same(opened, joined);
				Assert.Same(InterfaceSettings.TheInterfaceSettings, opened.TheInterfaceSettings);
				Assert.Equal(2, opened.FrameCount);
				Assert.Equal(Color.Blue.ToArgb(), FrameColour(opened, 1).ToArgb());
			}
			finally
			{
				PrideNixProject.SetProjectDelegates -= join;
			}
		}

		[Serializable]
		public class NoProjectPart
		{
			/// <summary>
			/// Set when an instance starts being deserialized, so it stays false if a loader
			/// refuses the type before making it.
			/// </summary>
			public static bool Made;
			[System.Runtime.Serialization.OnDeserializing]
			void Making(System.Runtime.Serialization.StreamingContext c) { Made = true; }
		}

		static string Serialized(object o)
		{
			string file = Path.Combine(TempFolder(), "file.z3dm");
			using (FileStream s = File.Create(file))
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(s, o);
			return file;
		}

		[Fact]
		public void AFileFromElsewhereMakesOnlyTheTypesAProjectOrALayerHolds()
		{
			AnimationFrame frame = NewFilm(TempFolder(), "Film", Color.Red).GetFramesAtIndex(0)[0];
			VectorLayer layer = new VectorLayer(new System.Drawing.Size(100, 100), Color.White);
			LineDrawing line = new LineDrawing(LineTypes.Straight, Color.Red, 4);
			line.Path.AddPoint(new System.Drawing.PointF(0, 40));
			layer.Drawings.Add(line);
			// A real layer file loads without throwing, so the failure below is about the type and
			// not the call.
			frame.LoadVectorLayerFromFile(Serialized(layer));

			string other = Serialized(new NoProjectPart());
			Assert.ThrowsAny<Exception>(() => PrideNixProject.OpenProject(other, new InterfaceSettings(), Color.Black, null));
			Assert.ThrowsAny<Exception>(() => frame.LoadVectorLayerFromFile(other));
			// Both loaders threw without ever starting to make a NoProjectPart.
			Assert.False(NoProjectPart.Made);
		}

		[Fact]
		public void DamagedProjectFileFailsToLoad()
		{
			string file = Path.Combine(TempFolder(), "damaged.z3dm");
			File.WriteAllBytes(file, new byte[] { 0, 1, 0, 0, 0, 255, 255 });
			var opener = new PrideNixProject.ZuProjectAsyncOpener();
			string failed = null;
			bool loaded = false;
			var done = new ManualResetEventSlim();
			opener.ProjectLoaded += obj => { loaded = true; done.Set(); };
			opener.ProjectLoadingFailed += message => { failed = message; done.Set(); };
			opener.OpenProjectAsync(file, null, null);
			Assert.True(done.Wait(30000));
			Assert.False(loaded);
			Assert.False(string.IsNullOrEmpty(failed));
			// A failed load leaves no current project behind.
			Assert.False(PrideNixProject.Exists);
		}

		[Fact]
		public void SaveAsCopiesTheProjectUnderTheNewName()
		{
			string home = TempFolder();
			PrideNixProject p = NewFilm(home, "Original", Color.Red, Color.Green);
			// The comparison ignores case: the lower-cased folder and "original" still match.
			Assert.True(p.CompareSaveLocation(home.ToLower(), "original"));
			string other = TempFolder();
			Assert.False(p.CompareSaveLocation(other, "Original"));

			string current = p.FullProjectPathandFilename;
			p.SaveProject(false);
			PrideNixProject.Close();
			string newFile;
			// Only the target is set up here; nothing is copied until SyncAsync runs.
			ZuFileCopier copier = PrideNixProject.SetupToCopyAndRenameProject(current, other, "Copy", out newFile);
			bool finished = false;
			copier.SyncFinished += (s, e) => finished = true;
			copier.SyncAsync(WorkingDirection.WriteToNetwork).Wait();
			Assert.True(finished);
			// The copy gets a folder named after the new name with Copy.z3dm inside it.
			Assert.Equal(Path.Combine(other, "Copy", "Copy.z3dm"), newFile);

			PrideNixProject copy = OpenAsync(newFile);
			Assert.Equal("Copy", copy.ProjectName);
			Assert.Equal("Copy", copy.ProjectDisplayName);
			Assert.Equal(newFile, copy.FullProjectPathandFilename);
			Assert.Equal(Color.Green.ToArgb(), FrameColour(copy, 1).ToArgb());
			// The original project file is left in place.
			Assert.True(File.Exists(current));
		}

		[Fact]
		public void RenamedFilmKeepsItsNameInTheProjectAndItsSummary()
		{
			PrideNixProject p = NewFilm(TempFolder(), "Working title", Color.Red);
			p.ProjectDisplayName = "The Big Film";
			p.SaveProject();
			string file = p.FullProjectPathandFilename;
			Assert.Equal("The Big Film", PrideNixProject.GetProjectSummaryFromProjectFile(file).Displayname);
			PrideNixProject.Close();
			Assert.Equal("The Big Film", OpenAsync(file).ProjectDisplayName);
		}

		[Fact]
		public void SaveThatCannotWriteTheFileLeavesTheFilmUnsaved()
		{
			PrideNixProject p = NewFilm(TempFolder(), "Locked", Color.Red);
			p.makeDirty();
			File.Delete(p.FullProjectPathandFilename);
			// A folder now stands where the project file was, so writing the file fails and
			// IsDirty must stay true.
			Directory.CreateDirectory(p.FullProjectPathandFilename);   // the project file cannot be written
			p.SaveProject(false);
			Assert.True(p.IsDirty);
		}
	}
}
