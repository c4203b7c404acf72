/*
 * Exercises a PrideNixProject's capture, auto capture, onion skin, playback and camera settings
 * through the calls the camera screens make, with images fed straight into the shared ZuLiveImage
 * singleton instead of a camera. NewProject routes capture requests back to the live image, and
 * Show paints a two-colour bitmap and hands it over, so most tests alternate Show with
 * UserCaptureNewImage. Playback tests replace GetMillisecondTimeStamp with a local clock and call
 * TimerLoopTick by hand, so frame positions follow from chosen millisecond values. Tests that
 * change shared singletons, static paths or an environment variable set them back, because the
 * "Core" collection runs its tests one at a time on the same state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using DirectX.Capture;
using Tests.Core;
using Xunit;
using ZuGraphics;
using ZuiOSLib;

namespace Tests.Camera
{
	/// <summary>
	/// Live view, capture, auto capture, onion skin, playback and camera settings, through the
	/// core calls 002's camera controller, camera tab, full-screen window and MainWindow make.
	/// </summary>
	[Collection("Core")]
	public class CameraTests
	{
		/// <summary>A project whose capture requests go to its live image, as the controller sends a local camera's.</summary>
		static PrideNixProject NewProject()
		{
			PrideNixProject p = CoreSetup.NewProject();
			// With this handler, UserCaptureNewImage(n) ends in CaptureNewImageFromLiveImage(n),
			// so each new frame holds whatever Show last put on the live image.
			p.RequestFrameCaptured += n => p.CaptureNewImageFromLiveImage(n);
			return p;
		}

		/// <summary>An upright image handed over as the controller hands over a camera image.</summary>
		static void Show(Color top, Color bottom)
		{
			// The top half is painted over a one-colour bitmap, so a test can tell top from bottom
			// after a flip or a rotation.
			Bitmap b = CoreSetup.Solid(bottom);
			using (Graphics g = Graphics.FromImage(b))
			using (Brush br = new SolidBrush(top))
				g.FillRectangle(br, 0, 0, b.Width, b.Height / 2);
			// false marks the image as upright; the camera handler in the first test passes true,
			// and NeedToFlipY then reads true.
			ZuLiveImage.Instance.SetImage(new ZuImage(b), false);
		}

		static void Show(Color c) { Show(c, c); }

		/// <summary>
		/// Colours are compared as ARGB integers because a named Color such as Color.Red is not
		/// Equal to the unnamed colour GetPixel returns, even when the channels match.
		/// </summary>
		static int Argb(Bitmap b, int x, int y) { return b.GetPixel(x, y).ToArgb(); }

		[Fact]
		public void FramesFromTheStandInCameraReachTheLiveImageAndACaptureAddsAFrameHoldingIt()
		{
			PrideNixProject p = NewProject();
			// A fresh folder per run, so an earlier scene.png is never picked up.
			string folder = Path.Combine(Path.GetTempPath(), "zucam-" + Guid.NewGuid());
			Directory.CreateDirectory(folder);
			// 160 by 120 matches the frame size set below; the top 60 rows become red and the rest
			// stays blue.
			using (Bitmap scene = CoreSetup.Solid(Color.Blue, 160, 120))
			{
				using (Graphics g = Graphics.FromImage(scene))
					g.FillRectangle(Brushes.Red, 0, 0, 160, 60);
				scene.Save(Path.Combine(folder, "scene.png"), ImageFormat.Png);
			}
			// Set before the Capture is built and cleared in finally, so later tests do not see
			// the folder.
			Environment.SetEnvironmentVariable("DIRECTX_CAPTURE_FOLDER", folder);
			var arrived = new ManualResetEventSlim();
			Capture cam = new Capture(new Filters().VideoInputDevices[0], null);
			try
			{
				cam.SetFrameSize(new System.Drawing.Size(160, 120));
				// ZuCamController.loc: the buffer copied as it is into a 24-bit bitmap, which is
				// then handed over as needing a flip.
				cam.ImageDataArrived += (s, e) =>
				{
					Bitmap frame;
					// The size check and the copy run under one lock, so both see the same buffer
					// as long as writers take this lock too.
					lock (Capture.closeLocker)
					{
						System.Drawing.Size fs = cam.FrameSize;
						// For 160 by 120 the buffer must hold 160*120*3 = 57600 bytes; a buffer of
						// any other length is skipped, and the handler waits for the next frame.
						if (cam.rgbValues == null || cam.rgbValues.Length != fs.Width * fs.Height * 3)
							return;
						frame = new Bitmap(fs.Width, fs.Height, PixelFormat.Format24bppRgb);
						BitmapData d = frame.LockBits(new Rectangle(0, 0, fs.Width, fs.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
						// Rows are copied one at a time because a bitmap row is padded to Stride.
						// For 160 pixels a row is 480 bytes, already a multiple of four, but a
						// width of 161 gives 483 bytes in a 484-byte row.
						for (int y = 0; y < fs.Height; y++)
							Marshal.Copy(cam.rgbValues, y * fs.Width * 3, d.Scan0 + y * d.Stride, fs.Width * 3);
						frame.UnlockBits(d);
					}
					ZuLiveImage.Instance.SetImage(new ZuImage(frame), true);
					arrived.Set();
				};
				cam.StartLiveView();
				// Wait returns false after five seconds without a frame, so a silent device fails
				// the test instead of hanging it.
				Assert.True(arrived.Wait(5000));
			}
			finally
			{
				// The device is closed before the assertions; the live image it last set stays on
				// ZuLiveImage.
				cam.Dispose();
				Environment.SetEnvironmentVariable("DIRECTX_CAPTURE_FOLDER", null);
			}
			Assert.True(ZuLiveImage.Instance.NeedToFlipY);
			Assert.Equal(160, ZuLiveImage.Instance.LiveImageRaw.Width);

			AnimationFrame captured = null;
			p.FrameCaptured += f => captured = f;
			p.UserCaptureNewImage(1);

			Assert.NotNull(captured);
			Assert.Same(captured, p.LastFrameOfCaptureTrack);
			using (Bitmap img = captured.GetCapturedImage())
			{
				// Red at row 10 and blue at row 110 match the saved scene, so the flip flag set on
				// the way in yields an upright frame.
				Assert.Equal(Color.Red.ToArgb(), Argb(img, 80, 10));
				Assert.Equal(Color.Blue.ToArgb(), Argb(img, 80, 110));
			}
			// The play cursor is at the live position again, with the onion skin over the live image.
			Assert.Equal(captured.Index + 1, p.CurrentFrameIndex);
			Assert.True(p.DrawLiveImage);
			Assert.True(p.DisplayOSImage);
		}

		[Fact]
		public void FramesHeldAndInsertedAtThePlayCursorOrAtTheEndOfTheSpecifiedTrack()
		{
			PrideNixProject p = NewProject();
			Show(Color.Red);
			p.UserCaptureNewImage(2);
			Show(Color.Blue);
			p.UserCaptureNewImage(1);
			// Two red frames and one blue make three, the last at index 2.
			Assert.Equal(3, p.LastFrameOfCaptureTrackIndx + 1);

			p.TheInterfaceSettings.CaptureInsertMode = InterfaceSettings.CaptureImageInsertMode.AtPosition;
			p.UserGotoFrameIndex(0);
			Show(Color.Lime);
			p.UserCaptureNewImage(1);
			// Inserting at the cursor on frame 0 leaves the cursor on frame 1, which shows the new
			// lime frame. The cursor is off the live position, so no live image is drawn.
			Assert.Equal(1, p.CurrentFrameIndex);
			using (Bitmap img = p.ActivePlaybackFrame.GetCapturedImage())
				Assert.Equal(Color.Lime.ToArgb(), Argb(img, 5, 5));
			Assert.False(p.DrawLiveImage);

			p.TheInterfaceSettings.CaptureInsertMode = InterfaceSettings.CaptureImageInsertMode.AtEnd;
			p.AddVideoTrackAtTop();
			p.TheInterfaceSettings.CaptureTrackMode = InterfaceSettings.CaptureImageTrackMode.Specified;
			p.SetCaptureTrack(1);
			// An index of -1 is ignored and the capture track stays 1.
			p.SetCaptureTrack(-1);
			Assert.Equal(1, p.CaptureTrackIndex);
			Show(Color.Yellow);
			// Called directly, the capture returns the new frame, which goes to the specified
			// track even though the insert mode is AtEnd.
			AnimationFrame f = p.CaptureNewImageFromLiveImage(1);
			Assert.Equal(p.VideoTrackIDFromIndx(1), f.VideoTrackID);
		}

		[Fact]
		public void ACaptureAtADrawnFrameGoesIntoItAndIsHeld()
		{
			PrideNixProject p = NewProject();
			Show(Color.Blue);
			p.UserCaptureNewImage(1);
			p.UserSelectDrawingTool(PrideNixProject.DrawingTools.Brush);
			Tests.Drawing.DrawingJobTests.Drag(p, 20, 20, 60, 20);
			p.TheInterfaceSettings.CaptureInsertMode = InterfaceSettings.CaptureImageInsertMode.AtPosition;
			p.UserGotoFrameIndex(1);
			Show(Color.Red);
			p.UserCaptureNewImage(2);
			// One blue frame plus two red make three frames. The frame at index 1 keeps its
			// drawing layer, and index 2 holds red.
			Assert.Equal(3, p.LastFrameOfCaptureTrackIndx + 1);
			Assert.True(p.GetFramesAtIndex(1)[0].HasDrawingLayer);
			using (Bitmap img = p.GetFramesAtIndex(2)[0].GetCapturedImage())
				Assert.Equal(Color.Red.ToArgb(), Argb(img, 5, 5));
		}

		[Fact]
		public void NoCaptureWithoutALiveImage()
		{
			PrideNixProject p = NewProject();
			// With no live image, a capture returns null and adds no frame.
			ZuLiveImage.Instance.ClearImage();
			Assert.Null(ZuLiveImage.Instance.LiveImageRaw);
			Assert.Null(p.CaptureNewImageFromLiveImage(1));
			Assert.Null(p.LastFrameOfCaptureTrack);
		}

		[Fact]
		public void AutoCaptureTakesAFrameWhenTheSceneSettlesAfterAChange()
		{
			PrideNixProject p = NewProject();
			ZuAutoCapture ac = ZuAutoCapture.Instance;
			var events = new List<string>();
			EventHandler changed = (s, e) => events.Add("changed"), taken = (s, e) => events.Add("taken"), reverted = (s, e) => events.Add("reverted");
			ac.OnAutoCaptureFrameChanged += changed;
			ac.OnAutoCaptureFrameTaken += taken;
			ac.OnAutoCapturedFrameReverted += reverted;
			try
			{
				// Two steady images are asked for; finally sets this back to 3.
				ac.AutoCapRequiredNumberSteadyShots = 2;
				Show(Color.White);
				ac.AutoCapture = true;
				// The scene has not changed since auto capture was switched on, so nothing is
				// taken however long it stays steady.
				Show(Color.White);
				Show(Color.White);
				Assert.Null(p.LastFrameOfCaptureTrack);

				// A hand moves about: the scene keeps changing, so nothing is taken.
				for (int i = 0; i < 10; i++)
					Show(i % 2 == 0 ? Color.Black : Color.Gray);
				Assert.Null(p.LastFrameOfCaptureTrack);
				// Every image differs from the one before, so the steady count stays 0, and the
				// ten changes raise only one "changed" event.
				Assert.Equal(0, ac.NumberSteadyShots);
				Assert.Equal(new[] { "changed" }, events);

				// The hand leaves a changed scene: taken after more than two steady images.
				Show(Color.Red, Color.White);
				Show(Color.Red, Color.White);
				Show(Color.Red, Color.White);
				Assert.Null(p.LastFrameOfCaptureTrack);
				Show(Color.Red, Color.White);
				Assert.NotNull(p.LastFrameOfCaptureTrack);
				using (Bitmap img = p.LastFrameOfCaptureTrack.GetCapturedImage())
					Assert.Equal(Color.Red.ToArgb(), Argb(img, 5, 5));
				// Further steady images of the same scene take nothing more; the film keeps one
				// frame.
				Show(Color.Red, Color.White);
				Show(Color.Red, Color.White);
				Assert.Equal(0, p.LastFrameOfCaptureTrackIndx);

				// A hand comes and goes, leaving the scene as it was: nothing is taken.
				Show(Color.Black);
				for (int i = 0; i < 5; i++)
					Show(Color.Red, Color.White);
				Assert.Equal(0, p.LastFrameOfCaptureTrackIndx);
				Assert.Equal(new[] { "changed", "taken", "changed", "reverted" }, events);
			}
			finally
			{
				// Auto capture is turned off and the handlers are unhooked, so later tests in the
				// collection start without them.
				ac.AutoCapture = false;
				ac.AutoCapRequiredNumberSteadyShots = 3;
				ac.OnAutoCaptureFrameChanged -= changed;
				ac.OnAutoCaptureFrameTaken -= taken;
				ac.OnAutoCapturedFrameReverted -= reverted;
			}
		}

		[Fact]
		public void DeletingTheCurrentFrameRemovesIt()
		{
			PrideNixProject p = NewProject();
			Show(Color.Red);
			p.UserCaptureNewImage(1);
			Show(Color.Blue);
			p.UserCaptureNewImage(1);

			// Straight after the captures the cursor is at the live position, so nothing is
			// deleted and both frames remain.
			p.UserDeleteCurrentFrame();
			Assert.Equal(1, p.LastFrameOfCaptureTrackIndx);

			p.UserGotoFrameIndex(0);
			p.UserDeleteCurrentFrame();
			Assert.Equal(0, p.LastFrameOfCaptureTrackIndx);
			using (Bitmap img = p.LastFrameOfCaptureTrack.GetCapturedImage())
				Assert.Equal(Color.Blue.ToArgb(), Argb(img, 5, 5));
		}

		[Fact]
		public void OnionSkinShowsTheLastFrameAtTheAlphaSetOverTheLiveImage()
		{
			PrideNixProject p = NewProject();
			Show(Color.White);
			p.UserCaptureNewImage(1);
			Show(Color.Black);
			// The alpha reads back as set; the test sets it to 128 again at its end.
			ZuLiveImage.Instance.LiveImageAlpha = 64;
			Assert.Equal(64, ZuLiveImage.Instance.LiveImageAlpha);
			Assert.True(p.DisplayOSImage);

			using (Bitmap img = p.LastFrameOfCaptureTrack.GetCapturedImage())
				Assert.Equal(Color.White.ToArgb(), Argb(img, 5, 5));
			// Over the track's frames the onion skin is not shown, nor the live image unless the settings say OverTrack.
			p.UserStepBackwards();
			Assert.False(p.DisplayOSImage);
			Assert.False(p.DrawLiveImage);
			p.TheInterfaceSettings.LiveVideoMode = InterfaceSettings.DisplayLiveVideoMode.OverTrack;
			Assert.True(p.DrawLiveImage);
			Assert.False(p.DisplayOSImage);
			ZuLiveImage.Instance.LiveImageAlpha = 128;
		}

		[Fact]
		public void PlaybackStepsPlaysAndStopsAtTheEndsAtTheFrameRateSet()
		{
			PrideNixProject p = NewProject();
			foreach (Color c in new[] { Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.White })
			{
				Show(c);
				p.UserCaptureNewImage(1);
			}
			long clock = 0;
			// Playback reads time only through this delegate, so each TimerLoopTick sees the value
			// set just before it.
			p.GetMillisecondTimeStamp = () => clock;
			var events = new List<string>();
			p.PlayBackStarted += () => events.Add("started");
			p.PlayBackStopped += () => events.Add("stopped");
			p.RefreshFrameRateDisplay += () => events.Add("rate");

			// Only this call, with true, raises RefreshFrameRateDisplay; the later call with false
			// adds no "rate" event.
			p.SetFrameRate(10, true);
			Assert.Equal(10.0, p.FrameRate);
			Assert.Equal(5, p.CurrentFrameIndex);
			p.UserTogglePlay(PrideNixProject.PlayButton.Play);
			Assert.True(p.IsPlaying);
			Assert.False(p.DrawLiveImage);
			// Play from the live position starts at frame 0.
			Assert.Equal(0, p.CurrentFrameIndex);
			clock = 250;
			p.TimerLoopTick();
			// At 10 frames a second a frame lasts 100 ms. 250 ms gives 2 whole frames, so the
			// cursor is on frame 2, shown as 0.2 s.
			Assert.Equal(2, p.CurrentFrameIndex);
			Assert.Equal("00:00.20", p.CurrentAnimationTime());
			// Half the rate from frame 2 on: 200 ms later it is one frame further.
			p.SetFrameRate(5, false);
			clock = 450;
			p.TimerLoopTick();
			// At 5 frames a second a frame lasts 200 ms, counted from the change at 250 ms. At 450
			// ms that is one frame on (frame 3), at 700 ms two (frame 4), and at 900 ms three,
			// which is past frame 4.
			Assert.Equal(3, p.CurrentFrameIndex);
			clock = 700;
			p.TimerLoopTick();
			Assert.Equal(4, p.CurrentFrameIndex);
			clock = 900;
			p.TimerLoopTick();
			// Past the end it stops and goes back to the live position it started from.
			Assert.False(p.IsPlaying);
			Assert.Equal(5, p.CurrentFrameIndex);
			Assert.Equal(new[] { "rate", "started", "stopped" }, events);

			p.UserStopAtFirstFrame();
			Assert.Equal(0, p.CurrentFrameIndex);
			p.UserStepBackwards();
			// Stepping back at frame 0 stays at 0.
			Assert.Equal(0, p.CurrentFrameIndex);
			p.UserStepForward();
			p.UserStepForward();
			Assert.Equal(2, p.CurrentFrameIndex);
			p.UserStepBackwards();
			Assert.Equal(1, p.CurrentFrameIndex);
			p.UserStopAtLastFrame();
			// The last frame of the film is 4; the live position is 5.
			Assert.Equal(4, p.CurrentFrameIndex);

			// From a frame inside the film, full screen's play goes on from there; play again stops.
			p.UserGotoFrameIndex(3);
			p.UserTogglePlay(PrideNixProject.PlayButton.Forwards);
			Assert.Equal(3, p.CurrentFrameIndex);
			p.UserTogglePlay(PrideNixProject.PlayButton.Forwards);
			Assert.False(p.IsPlaying);
			Assert.Equal(3, p.CurrentFrameIndex);
		}

		[Fact]
		public void PlaybackLoopsAfterThePauseAndPreviewPlaysTheLastFrames()
		{
			PrideNixProject p = NewProject();
			for (int i = 0; i < 6; i++)
			{
				// Six frames in different reds, 0 to 200, so each frame's colour is distinct.
				Show(Color.FromArgb(i * 40, 0, 0));
				p.UserCaptureNewImage(1);
			}
			long clock = 0;
			p.GetMillisecondTimeStamp = () => clock;
			p.SetFrameRate(10, false);
			// A preview of two frames starts play at frame 4 of frames 0 to 5.
			p.TheInterfaceSettings.GreenPlackBackButtonAction = new PlayButtonAction { PlackbackAction = PlayAction.PlayPreview, PreviewFrames = 2 };
			p.TheInterfaceSettings.LoopPlayback = true;
			p.TheInterfaceSettings.PauseBeforeLoopSeconds = 1;

			p.UserTogglePlay(PrideNixProject.PlayButton.Play);
			Assert.Equal(4, p.CurrentFrameIndex);
			clock = 150;
			p.TimerLoopTick();
			Assert.Equal(5, p.CurrentFrameIndex);
			clock = 250;
			p.TimerLoopTick();
			// Frame 5 ends at 250 ms, and the one-second pause runs until 1250 ms. At 1200 ms the
			// cursor still rests on frame 5; at 1260 ms play loops back to frame 4.
			clock = 1200;
			p.TimerLoopTick();
			Assert.Equal(5, p.CurrentFrameIndex);
			clock = 1260;
			p.TimerLoopTick();
			Assert.True(p.IsPlaying);
			Assert.Equal(4, p.CurrentFrameIndex);
			p.UserTogglePlay(PrideNixProject.PlayButton.Play);
			Assert.False(p.IsPlaying);
		}

		[Fact]
		public void PlaybackScrollsTheTimelineToThePlayCursorOnlyWhenItLeavesTheWindowAndTheSettingsSaySo()
		{
			PrideNixProject p = NewProject();
			for (int i = 0; i < 6; i++)
			{
				Show(Color.FromArgb(i * 40, 0, 0));
				p.UserCaptureNewImage(1);
			}
			long clock = 0;
			p.GetMillisecondTimeStamp = () => clock;
			p.SetFrameRate(10, false);
			var scrolls = new List<double>();
			// ZuTimeline's delegates: a window three frames wide, scrolled to the start.
			p.GetTimeLineWindowSize = () => new ZuGraphics.SizeF(AnimationFrame.FrameLeftEdge(3), 100);
			p.GetTimeLineWindowScroll = () => new ZuGraphics.PointF(0, 0);
			p.UpdateTimelineScroll = (to, percent, allowNegative) => scrolls.Add(to.X);

			p.UserTogglePlay(PrideNixProject.PlayButton.Play);
			clock = 250;
			p.TimerLoopTick();
			// At 250 ms the cursor is on frame 2, still inside the window, so nothing scrolls.
			Assert.Empty(scrolls);
			clock = 450;
			p.TimerLoopTick();
			// At 450 ms the cursor is on frame 4, outside the window, and the timeline is scrolled
			// to that frame's left edge.
			Assert.Equal(new double[] { AnimationFrame.FrameLeftEdge(4) }, scrolls);
			p.TheInterfaceSettings.ScrollTimelineWhilePlaying = false;
			clock = 550;
			p.TimerLoopTick();
			// At 550 ms frame 5 is also outside the window, but scrolling while playing is off, so
			// no second scroll is asked for.
			Assert.Single(scrolls);
		}

		[Fact]
		public void TurningLiveVideoOffStopsTheLiveViewAndOnAgainRestartsIt()
		{
			PrideNixProject p = NewProject();
			var calls = new List<string>();
			p.StopLiveView += () => calls.Add("stop");
			p.StartLiveView = () => calls.Add("start");
			// Switching from the starting mode to OverTrack adds no call. Only leaving for Off
			// stops the live view, and turning it on again starts it.
			p.TheInterfaceSettings.LiveVideoMode = InterfaceSettings.DisplayLiveVideoMode.OverTrack;
			p.TheInterfaceSettings.LiveVideoMode = InterfaceSettings.DisplayLiveVideoMode.Off;
			p.TheInterfaceSettings.LiveVideoMode = InterfaceSettings.DisplayLiveVideoMode.AtEndOfCaptureTrack;
			Assert.Equal(new[] { "stop", "start" }, calls);
		}

		[Fact]
		public void PlayDoesNothingOnAnEmptyFilm()
		{
			PrideNixProject p = NewProject();
			p.UserTogglePlay(PrideNixProject.PlayButton.Play);
			// With no frames there is nothing to play, so playback never starts.
			Assert.False(p.IsPlaying);
		}

		[Fact]
		public void CameraSettingsAreStoredPerCameraAndReadBack()
		{
			PrideNixProject p = NewProject();
			InterfaceSettings s = p.TheInterfaceSettings;
			// The colour space is stored by its subtype id and is read back unchanged.
			Guid yuy2 = new VideoCapabilities().SupportedColorSpace[1].SubTypeID;
			// ZuCamController.StoreLocalCameraSettings, for two cameras in turn.
			s.StoreCameraSettings(new InterfaceSettings.CameraSettings { MonikerString = "cam-a", ColorSpaceID = yuy2, FrameSize = new System.Drawing.Size(1280, 720), RefreshRate = 15 });
			s.StoreCameraSettings(new InterfaceSettings.CameraSettings { MonikerString = "cam-b", FrameSize = new System.Drawing.Size(320, 240), RefreshRate = 30 });
			// A second store for cam-a replaces its first settings and makes cam-a the last camera
			// used.
			s.StoreCameraSettings(new InterfaceSettings.CameraSettings { MonikerString = "cam-a", ColorSpaceID = yuy2, FrameSize = new System.Drawing.Size(640, 480), RefreshRate = 25 });

			// Kept in the settings file between runs.
			string file = InterfaceSettings.SettingsFilePath;
			// The static path points at a fresh temporary file, so saving does not touch the real
			// settings file; finally puts the path back.
			InterfaceSettings.SettingsFilePath = Path.Combine(Path.GetTempPath(), "zucam-settings-" + Guid.NewGuid());
			try
			{
				s.Save();
				// Load builds a new settings object from the file rather than returning the one in
				// use.
				s = InterfaceSettings.Load();
			}
			finally
			{
				InterfaceSettings.SettingsFilePath = file;
			}
			Assert.NotSame(p.TheInterfaceSettings, s);
			Assert.Equal("cam-a", s.LastUsedCameraMonikerString);
			InterfaceSettings.CameraSettings a = s.LastUsedCameraSettings();
			Assert.Equal(new System.Drawing.Size(640, 480), a.FrameSize);
			Assert.Equal(25, a.RefreshRate);
			Assert.Equal(yuy2, a.ColorSpaceID);
			Assert.Equal(30, s.GetSettingsForCamera("cam-b").RefreshRate);
			// A camera never stored gives null.
			Assert.Null(s.GetSettingsForCamera("cam-c"));

			// The settings page's rotate choice turns the next live image.
			s = p.TheInterfaceSettings;
			s.RotateFlipCaptureImage = ZuGraphics.RotateFlipType.Rotate90FlipNone;
			try
			{
				Show(Color.Red, Color.Blue);
				using (Image img = ZuLiveImage.Instance.CaptureImage())
				using (Bitmap b = new Bitmap(img))
				{
					// A quarter turn swaps the sides, so the width is the height of Show's image,
					// which this test expects to be 48.
					Assert.Equal(48, b.Width);
					// Rotate90FlipNone turns clockwise, moving the red top half to the right side
					// and the blue bottom half to the left.
					Assert.Equal(Color.Red.ToArgb(), Argb(b, 40, 30));
					Assert.Equal(Color.Blue.ToArgb(), Argb(b, 5, 30));
				}
			}
			finally
			{
				s.RotateFlipCaptureImage = ZuGraphics.RotateFlipType.RotateNoneFlipNone;
			}
		}
	}
}
