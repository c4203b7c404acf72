/*
 * Exercises project editing on projects made in their own temp folders. The tests cover saving and
 * reopening, capturing the live camera image, undo and redo of a deletion, and splitting, joining,
 * reversing and deleting clips. They also import a two-track project. Frames are added as
 * solid-colour bitmaps, and results are checked by the colour read back at pixel (5, 5) of a
 * frame's captured image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;
using ZuiOSLib;

namespace Tests.Core
{
	[Collection("Core")]
	public class ProjectTests
	{
		/// <summary>
		/// Puts every colour into one new clip on the active video track. It then rebuilds the
		/// frame indexes so that GetFramesAtIndex and GetFrameCount see the new frames.
		/// </summary>
		static List<AnimationFrame> AddFrames(PrideNixProject p, params Color[] colours)
		{
			ZuVideoClip clip = p.CreateNewClip(0);
			List<AnimationFrame> frames = new List<AnimationFrame>();
			foreach (Color c in colours)
				frames.Add(p.AddNewFrame(CoreSetup.Solid(c), clip.ClipID, p.ActiveVideoTrackID, true));
			p.RebuildAllFrameIndexesAndClips();
			return frames;
		}

		static Color FrameColour(PrideNixProject p, int index)
		{
			// The bitmap from GetCapturedImage is disposed here after the single pixel read.
			using (Bitmap b = p.GetFramesAtIndex(index)[0].GetCapturedImage())
				return b.GetPixel(5, 5);
		}

		[Fact]
		public void NewProjectWithFramesIsSavedAndReopened()
		{
			PrideNixProject p = CoreSetup.NewProject();
			AddFrames(p, Color.Red, Color.Blue);
			p.SaveProject();
			string file = p.FullProjectPathandFilename;
			Assert.True(new FileInfo(file).Length > 0);

			PrideNixProject reopened = PrideNixProject.OpenProject(file, new InterfaceSettings(), Color.Black, null);
			Assert.NotSame(p, reopened);
			// OpenProject sets the static theProject to the project it returns, not to the one
			// that was saved.
			Assert.Same(reopened, PrideNixProject.theProject);
			Assert.Equal(2, reopened.GetFrameCount());
			Assert.Equal(Color.Blue.ToArgb(), FrameColour(reopened, 1).ToArgb());
		}

		[Fact]
		public void LiveImageIsCapturedAtTheEndOfTheCaptureTrack()
		{
			PrideNixProject p = CoreSetup.NewProject();
			AddFrames(p, Color.Red);
			// A camera frame: 24bpp rows, bottom row first, top half green and bottom half blue.
			using (Bitmap cam = new Bitmap(64, 48, PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(cam))
				{
					g.Clear(Color.Blue);
					g.FillRectangle(Brushes.Lime, 0, 24, 64, 24);
				}
				BitmapData bd = cam.LockBits(new Rectangle(0, 0, 64, 48), ImageLockMode.ReadOnly, cam.PixelFormat);
				// The locked buffer's stride and first-row pointer are passed with the size and
				// pixel format, and the bits are unlocked right after the call.
				ZuLiveImage.Instance.SetImage(64, 48, bd.Stride, cam.PixelFormat, bd.Scan0);
				cam.UnlockBits(bd);
			}

			AnimationFrame captured = p.CaptureNewImage(1, false, true);

			// The capture lands after the single red frame, so the project has two frames and the
			// new one is last on the capture track.
			Assert.Same(captured, p.LastFrameOfCaptureTrack);
			Assert.Equal(2, p.GetFrameCount());
			using (Bitmap img = captured.GetCapturedImage())
			{
				// The lime band lies in rows 24–47 of the buffer, yet it shows at y = 5 of the
				// captured frame and blue at y = 40. The capture therefore turns the bottom-first
				// rows upright.
				Assert.Equal(Color.Lime.ToArgb(), img.GetPixel(5, 5).ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), img.GetPixel(5, 40).ToArgb());
			}
		}

		[Fact]
		public void DeletedFrameComesBackOnUndoAndGoesAgainOnRedo()
		{
			PrideNixProject p = CoreSetup.NewProject();
			List<AnimationFrame> frames = AddFrames(p, Color.Red, Color.Green, Color.Blue);
			// Deleting the middle (green) frame of red, green, blue leaves two. Undo puts green
			// back at index 1, and redo removes it again so blue is at index 1.
			p.SelectFrame(frames[1]);
			p.DeleteSelectedFrames(true, false);
			Assert.Equal(2, p.GetFrameCount());

			Assert.True(p.Undo());
			Assert.Equal(3, p.GetFrameCount());
			Assert.Equal(Color.Green.ToArgb(), FrameColour(p, 1).ToArgb());

			Assert.True(p.Redo());
			Assert.Equal(2, p.GetFrameCount());
			Assert.Equal(Color.Blue.ToArgb(), FrameColour(p, 1).ToArgb());
		}

		[Fact]
		public void ClipIsSplitJoinedReversedAndDeleted()
		{
			PrideNixProject p = CoreSetup.NewProject();
			List<AnimationFrame> f = AddFrames(p, Color.Red, Color.Green, Color.Blue, Color.Yellow);

			// Splitting at f[2] gives one clip of red and green and another of blue and yellow.
			p.SelectClip(f[2], false, Keys.None);
			p.SplitSelectedClipsAtFrame(f[2]);
			ZuVideoClip first = p.ClipFromFrame(f[0]), second = p.ClipFromFrame(f[2]);
			Assert.NotSame(first, second);
			Assert.Same(first, p.ClipFromFrame(f[1]));
			Assert.Same(second, p.ClipFromFrame(f[3]));

			p.SelectClip(first, false, Keys.None);
			// Shift adds the second clip to the selection, so the join merges both into one clip.
			p.SelectClip(second, false, Keys.Shift);
			p.JoinSelectedClips("join");
			Assert.Same(p.ClipFromFrame(f[0]), p.ClipFromFrame(f[3]));

			p.SelectClip(f[0], false, Keys.None);
			// Reversing the joined clip turns R G B Y into Y B G R, so index 0 reads yellow and
			// index 3 reads red.
			p.ReverseSelectedClips();
			Assert.Equal(Color.Yellow.ToArgb(), FrameColour(p, 0).ToArgb());
			Assert.Equal(Color.Red.ToArgb(), FrameColour(p, 3).ToArgb());

			// Split the reversed clip (Y B | G R) and delete its second half.
			p.SelectClip(f[1], false, Keys.None);
			p.SplitSelectedClipsAtFrame(f[1]);
			p.SelectClip(f[1], false, Keys.None);
			p.DeleteSelectedClips(true, false, true);
			// With G R deleted, blue (f[2]) is the last frame with content on the track, and it
			// still shares its clip with yellow (f[3]).
			Assert.Same(f[2], p.LastNonEmptyFrame(p.ActiveVideoTrackID));
			Assert.Same(p.ClipFromFrame(f[3]), p.ClipFromFrame(f[2]));
		}

		[Fact]
		public void ProjectWithMoreTracksIsImportedAfterTheChosenFrameOnEveryTrack()
		{
			PrideNixProject source = CoreSetup.NewProject();
			source.AddVideoTrackAtBottom();
			for (int t = 0; t < 2; t++)
				source.AddNewFrame(CoreSetup.Solid(Color.Blue), source.CreateNewClip(t).ClipID, source.VideoTrackIDFromIndx(t), true);
			source.RebuildAllFrameIndexesAndClips();
			source.SaveProject();
			string file = source.FullProjectPathandFilename;

			PrideNixProject p = CoreSetup.NewProject();
			AddFrames(p, Color.Red);
			// Imports at frame 1, after the single red frame, so the source's second track is
			// added to this project.
			p.ImportProject(file, 1, false, false, false, false, new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true });

			Assert.Equal(2, p.VideoTrackCount);
			Assert.True(p.GetFramesAtIndex(1)[0].HasCapturedImage);
			// the new track's frame lands beside the first track's, after the red frame
			Assert.False(p.GetFramesAtIndex(0)[1].HasCapturedImage);
			Assert.True(p.GetFramesAtIndex(1)[1].HasCapturedImage);
		}
	}
}
