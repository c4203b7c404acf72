/*
 * Drives the media jobs against real tools: ffmpeg makes small test films and ffprobe reads their
 * streams back, both through Run, which returns what the program writes to standard output. The
 * tests import pictures and videos as clips and copy a video cut to its trims. They also export a
 * project to MP4, upload to a local upload server, and fetch a film from a phone app found by
 * Salaam browsing. Others record from the first camera and capture from a phone used as a camera.
 * Each test waits on events with timeouts before asserting, and works in its own temporary folder
 * from Folder.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Dolphins.Salaam;
using Microsoft.DirectX.DirectSound;
using Tests.Core;
using Xunit;
using ZuiOSLib;
using ZuRemoteCamera;

namespace Tests.Media
{
	/// <summary>
	/// xUnit runs the classes of one collection one after another, so these tests never run
	/// alongside the other "Core" tests while the current project is being replaced.
	/// </summary>
	[Collection("Core")]
	public class MediaJobTests
	{
		/// <summary>
		/// A GUID in the name gives every call a folder of its own, so tests never meet each
		/// other's files; nothing here deletes it.
		/// </summary>
		static string Folder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "zumedia-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>Runs ffmpeg or ffprobe; returns what it writes to stdout.</summary>
		static byte[] Run(string program, string arguments)
		{
			// Every call is prefixed with "-v error", so only errors are logged, and they go to
			// standard error, which is not redirected; only standard output is captured.
			ProcessStartInfo info = new ProcessStartInfo(program, "-v error " + arguments) { UseShellExecute = false, RedirectStandardOutput = true };
			using (Process p = Process.Start(info))
			using (MemoryStream output = new MemoryStream())
			{
				// Standard output is read to its end before WaitForExit, so the child cannot stall
				// on a full pipe while the test waits for it to exit.
				p.StandardOutput.BaseStream.CopyTo(output);
				p.WaitForExit();
				return output.ToArray();
			}
		}

		/// <summary>A test film with a tone: 160x120, 25 frames a second, each frame brighter than the last.</summary>
		static string MakeVideo(string dir, double seconds)
		{
			string file = Path.Combine(dir, "clip.mp4");
			// geq sets each frame's luma to 32+N*3, where N is the frame number: frame 0 is 32,
			// frame 1 is 35, and a two-second film has 50 frames ending at 179. The second lavfi
			// input is a sine tone of the same length, so the file has a sound stream.
			Run("ffmpeg", string.Format("-nostdin -f lavfi -i color=c=black:size=160x120:rate=25:duration={0},geq=lum=32+N*3:cb=128:cr=128 -f lavfi -i sine=duration={0} -pix_fmt yuv420p \"{1}\"", seconds, file));
			return file;
		}

		/// <summary>"codec_type,width,height,frames" of each stream.</summary>
		static string[] Streams(string film)
		{
			// -count_frames makes ffprobe decode the streams so nb_read_frames holds a real count,
			// and csv=p=0 drops the section name, giving lines such as "video,160,120,25"; Trim
			// removes the carriage returns.
			return System.Text.Encoding.ASCII.GetString(Run("ffprobe", "-count_frames -show_entries stream=codec_type,width,height,nb_read_frames -of csv=p=0 \"" + film + "\""))
				.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
		}

		/// <summary>
		/// Counts every index whose first frame has the same ClipID as the frame at index, anywhere
		/// in the project; after three pictures are imported, ClipLength(p, 0) is 3.
		/// </summary>
		static int ClipLength(PrideNixProject p, int index)
		{
			Guid clip = p.GetFramesAtIndex(index)[0].ClipID;
			return Enumerable.Range(0, p.FrameCount).Count(i => p.GetFramesAtIndex(i)[0].ClipID == clip);
		}

		[Fact]
		public void ImagesImportAsOneClipOfFramesAndAVideoAsAClipWithItsSound()
		{
			// A DirectSound device is given to ZuSound before any import, since the video imported
			// below brings a sound into the project.
			ZuSound.ApplicationDevice = new Device();
			PrideNixProject p = CoreSetup.NewProject();
			string dir = Folder();
			// The PNGs are named 0.png, 1.png and 2.png in the order red, green, blue.
			string[] images = new[] { Color.Red, Color.Green, Color.Blue }.Select((c, i) =>
			{
				string f = Path.Combine(dir, i + ".png");
				using (Bitmap b = CoreSetup.Solid(c)) b.Save(f, ImageFormat.Png);
				return f;
			}).ToArray();

			p.UserAddMedaAsClip(images, "", true).Wait();
			Assert.Equal(3, ClipLength(p, 0));
			// A blue third frame shows the pictures keep the order in which they were passed.
			using (Bitmap b = p.GetFramesAtIndex(2)[0].GetCapturedImage())
				Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(5, 5).ToArgb());

			// Two seconds at the project's 12 frames a second, after the pictures, its sound under it.
			p.UserAddMedaAsClip(new[] { MakeVideo(dir, 2) }, "clip", false).Wait();
			// Index 3 is the first frame after the three picture frames.
			Assert.Equal(24, ClipLength(p, 3));
			Assert.Equal("clip", p.ClipFromFrame(p.GetFramesAtIndex(3)[0]).ClipName);
			// The clip keeps its video for Trim Clip, and its frames come in the film's order.
			Assert.StartsWith(dir, p.ClipFromFrame(p.GetFramesAtIndex(3)[0]).VideoSourceFile);
			// The film is grey, so the red channel at (5,5) follows the luma the film was made
			// with.
			int[] brightness = Enumerable.Range(3, 24).Select(i => { using (Bitmap b = p.GetFramesAtIndex(i)[0].GetCapturedImage()) return (int)b.GetPixel(5, 5).R; }).ToArray();
			// Each value is compared with the next; all must rise strictly, so the frames keep the
			// film's order and no frame is repeated.
			Assert.True(brightness.Zip(brightness.Skip(1), (a, b) => a < b).All(up => up));
			ZuSound sound = Assert.Single(p.ActiveSounds.Cast<ZuSound>());
			// The sound starts at frame 3, where the video clip starts.
			Assert.Equal(3, sound.UnTrimmedStartFrame);
		}

		[Fact]
		public void AVideoIsCopiedIntoTheProjectCutToItsTrims()
		{
			PrideNixProject p = CoreSetup.NewProject();
			string video = MakeVideo(Folder(), 3);
			string copied = null;
			ManualResetEvent done = new ManualResetEvent(false);
			// The trims at 1.0 and 2.0 keep one second, which the probe below counts as 25 frames
			// at the film's 25 frames a second; the callback stores the copied path and releases
			// the wait.
			ZuBackgroundTaskReporter.ReportingTask task = p.ImportVideoIntoVideoSourcesFolderAsync(video, 1.0, 2.0, false, s => { copied = s; done.Set(); });
			Assert.True(done.WaitOne(30000));
			Assert.StartsWith(p.DataFolderPath, copied);
			// The first stream of the copy is the video, at the source's 160x120.
			Assert.Equal("video,160,120,25", Streams(copied)[0]);
			// Cancelled once ffmpeg has ended, there is nothing left to stop.
			task.CancelTask();
		}

		[Fact]
		public void FfmpegProgressStaysWithinAHundredPercent()
		{
			string video = MakeVideo(Folder(), 1);
			var progress = new System.Collections.Concurrent.ConcurrentQueue<int>();
			var bw = new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true };
			bw.ProgressChanged += (s, e) => progress.Enqueue(e.ProgressPercentage);
			new ffmpegWrapper().RunOnBWThread("-nostdin -y -i \"" + video + "\" \"" + Path.Combine(Folder(), "copy.mp4") + "\"", bw);
			// BackgroundWorker can raise ProgressChanged on pool threads after RunOnBWThread
			// returns, hence the concurrent queue and the pause before reading it.
			Thread.Sleep(500);
			Assert.NotEmpty(progress);
			// Every reported percentage, not only the last, must lie between 0 and 100.
			Assert.All(progress, percent => Assert.InRange(percent, 0, 100));
		}

		[Fact]
		public void ExportWritesAnMp4OfEveryFrameAtTheSizeWithTheWatermark()
		{
			PrideNixProject p = CoreSetup.NewProject();
			ZuVideoClip clip = p.CreateNewClip(0);
			for (int i = 0; i < 5; i++)
				p.AddNewFrame(CoreSetup.Solid(Color.Black), clip.ClipID, p.ActiveVideoTrackID, true);
			// Indexes are rebuilt after the frames are added and before the export reads them.
			p.RebuildAllFrameIndexesAndClips();
			ZuWinProjectExporter exporter = new ZuWinProjectExporter();
			ExportEventArgs finished = null;
			exporter.ExportComplete += (s, e) => finished = e;

			string film = Path.Combine(Folder(), "My Film");
			// The exporter is not handed a project; the assertion below shows that the project it
			// reports is a different object from p.
			exporter.DoExport(film, new ZuGraphics.SizeF(320, 240), ZuVCWrapper.FileExportFormats.MP4Video).Wait();

			// ".mp4" is added to a name that has no extension.
			Assert.Equal(film + ".mp4", finished.ExportFileName);
			Assert.NotSame(p, finished.ExportProject);
			// A single stream means no sound track. Its size is the requested 320x240, with one
			// video frame for each of the five project frames.
			Assert.Equal("video,320,240,5", Assert.Single(Streams(finished.ExportFileName)));
			// Decodes only the first frame as raw RGB24, three bytes a pixel, written to standard
			// output.
			byte[] first = Run("ffmpeg", "-i \"" + finished.ExportFileName + "\" -frames:v 1 -f rawvideo -pix_fmt rgb24 -");
			// The frames are all black, so any strongly red pixels (R over 180, G and B under 90)
			// come from the watermark drawn for an unregistered copy.
			int red = Enumerable.Range(0, first.Length / 3).Count(i => first[i * 3] > 180 && first[i * 3 + 1] < 90 && first[i * 3 + 2] < 90);
			Assert.False(Registration.Registered);
			Assert.True(red > 20);
		}

		[Fact]
		public void UploadsReportProgressAndCompletionAndARefusedOneFails()
		{
			string dir = Folder(), film = Path.Combine(dir, "film.mp4");
			// 200000 bytes counting 0 to 255 over and over, so a file that is cut short or
			// reordered will not compare equal.
			byte[] bytes = Enumerable.Range(0, 200000).Select(i => (byte)i).ToArray();
			File.WriteAllBytes(film, bytes);
			// The port is chosen at random between 47000 and 47999, and received files are stored
			// in the "server" subfolder.
			using (UploadServices.UploadServer server = new UploadServices.UploadServer(47000 + new Random().Next(1000), Path.Combine(dir, "server")))
			{
				// Both upload addresses point at the local server before either uploader is
				// created.
				Environment.SetEnvironmentVariable("YouTubeUploadURL", server.Address + "youtube");
				Environment.SetEnvironmentVariable("GalleryUploadURL", server.Address + "gallery");

				ZuYouTubeUpload.UploadVideo youTube = new ZuYouTubeUpload.UploadVideo();
				// Uploading before GetCredential throws InvalidOperationException.
				Assert.Throws<InvalidOperationException>(() => youTube.DoUploadVideo(film, "t", "d", new string[0]));
				youTube.GetCredential("someone").Wait();
				Assert.True(youTube.Authorised);
				int progress = -1;
				ManualResetEvent done = new ManualResetEvent(false);
				youTube.UploadProgressChanged += (s, e) => progress = e.ProgressPercentage;
				youTube.UploadComplete += (s, e) => done.Set();
				youTube.DoUploadVideo(film, "My Film", "about it", new[] { "clay", "dog" });
				Assert.True(done.WaitOne(20000));
				Assert.Equal(100, progress);
				// Exactly one file named youtube-* must reach the server, and its bytes must match
				// the film byte for byte.
				Assert.Equal(bytes, File.ReadAllBytes(Directory.GetFiles(Path.Combine(dir, "server"), "youtube-*").Single()));

				PrideNix.MyFilms.Gallery.ZuGalleryUploader gallery = new PrideNix.MyFilms.Gallery.ZuGalleryUploader();
				gallery.SetUserDetails("Ann", "ann@school.example", "Hill School");
				// The event is reset before each wait, so a signal left over from the last upload
				// cannot end this one.
				done.Reset();
				gallery.UploadedComplete += (s, e) => done.Set();
				gallery.StartUploadAsync(film, "My Film", "about it", "clay,dog");
				Assert.True(done.WaitOne(20000));
				Assert.True(gallery.FilmUploaded);
				Assert.StartsWith(server.Address + "gallery/films/", gallery.FilmUrl);

				// The gallery refuses a film without its author's email.
				PrideNix.MyFilms.Gallery.ZuGalleryUploader refused = new PrideNix.MyFilms.Gallery.ZuGalleryUploader();
				refused.SetUserDetails("Ann", "", "Hill School");
				Exception error = null;
				done.Reset();
				refused.UploadedError += (s, e) => { error = e.Error; done.Set(); };
				// Both outcomes release the wait; the assertions then tell which one happened.
				refused.UploadedComplete += (s, e) => done.Set();
				refused.StartUploadAsync(film, "My Film", "about it", "clay");
				Assert.True(done.WaitOne(20000));
				Assert.NotNull(error);
				Assert.False(refused.FilmUploaded);
			}
		}

		[Fact]
		public void AVideoListedByThePhoneIsDownloadedIntoTheProject()
		{
			PrideNixProject p = CoreSetup.NewProject();
			string phoneFolder = Folder();
			// The phone app serves its folder, which now holds the clip.mp4 made here.
			MakeVideo(phoneFolder, 1);
			using (RemotePhone.PhoneApp phone = new RemotePhone.PhoneApp("Test Phone", phoneFolder))
			using (SalaamBrowser browser = new SalaamBrowser())
			{
				ManualResetEvent found = new ManualResetEvent(false);
				browser.ClientAppeared += (s, e) => found.Set();
				browser.Start("_pridenixRemoteVideo._tcp");
				Assert.True(found.WaitOne(5000));
				// The browser may see other services, so the phone is picked by its name.
				SalaamClient device = browser.SalaamClients.Single(c => c.Name == "Test Phone");

				ZuRemoteVideoImport import = new ZuRemoteVideoImport(device.Name, device.Address, device.Port);
				ManualResetEvent listed = new ManualResetEvent(false), received = new ManualResetEvent(false);
				import.CommsInfoRecevied += (s, e) => listed.Set();
				import.ReceiveFileComplete += (s, e) => received.Set();
				import.RequestAvailableFiles();
				Assert.True(listed.WaitOne(5000));
				// Only the one film in the phone's folder is listed.
				RemoteMediaTransfer clip = Assert.Single(import.AvailableFiles);
				Assert.Equal(".mp4", clip.Ext);

				// The download goes into the project's data folder under the listed name and
				// extension.
				string dest = Path.Combine(p.DataFolderPath, clip.DestinationFilename + clip.Ext);
				import.RequestFile(clip, dest);
				Assert.True(received.WaitOne(10000));
				Assert.Equal(File.ReadAllBytes(Path.Combine(phoneFolder, "clip.mp4")), File.ReadAllBytes(dest));

				p.UserAddMedaAsClip(new[] { dest }, null, true).Wait();
				// A one-second film at the project's 12 frames a second gives 12 frames at index 0
				// of the new project.
				Assert.Equal(12, ClipLength(p, 0));
			}
		}

		[Fact]
		public void ALiveRecordingFromTheCameraBecomesAClip()
		{
			PrideNixProject p = CoreSetup.NewProject();
			string video = Path.Combine(Folder(), "live.mp4");
			ZuVCWrapper.ZuVCWrapper recorder = new ZuVCWrapper.ZuVCWrapper(null);
			ManualResetEvent completed = new ManualResetEvent(false);
			recorder.OnCompleted += (s, e) => completed.Set();
			// The test needs at least one video input device, and it uses the first.
			string camera = new DirectX.Capture.Filters().VideoInputDevices[0].Name;

			recorder.StartLiveVideoRecording(camera, null, new ZuGraphics.SizeF(320, 240), 10, video, new ZuGraphics.SizeF(640, 480), "Live");
			Thread.Sleep(1500);
			// posWin succeeds while the recording runs, and fails once CloseProcess has ended it
			// and OnCompleted has fired.
			Assert.True(recorder.posWin(0, 0));
			recorder.CloseProcess();
			Assert.True(completed.WaitOne(10000));
			Assert.False(recorder.posWin(0, 0));

			string[] streams = Streams(video);
			// The recorded file has one stream, at the first size given; its frame count varies,
			// so only the prefix is checked.
			Assert.StartsWith("video,320,240,", streams.Single());
			p.UserAddMedaAsClip(new[] { video }, null, true).Wait();
			// A live recording has no fixed length, so only more than five frames is required.
			Assert.True(ClipLength(p, 0) > 5);
		}
	
		/// <summary>The camera controller's shared part as the GUI's controller uses it, callbacks run in place.</summary>
		class PhoneCamController : ZuCamControllerBase
		{
			/// <summary>
			/// Callbacks run at once on the calling thread, so events fire without a GUI message
			/// loop.
			/// </summary>
			public override void InvokeOnMainThread(Action action) { action(); }
			public override void StartLiveView() { }
			/// <summary>
			/// The size comes from remoteCamCaptureSize, which the phone sets before
			/// RemoteCamCaptureSizeChanged is raised.
			/// </summary>
			public override ZuGraphics.Size FrameSize { get { return remoteCamCaptureSize; } }
			/// <summary>
			/// Exposes the base class's CaptureRemoteImage to the test.
			/// </summary>
			public void Capture(int frameHold) { CaptureRemoteImage(frameHold); }
		}

		[Fact]
		public void APhoneAsCameraStreamsLiveImagesAndItsPhotoIsCaptured()
		{
			PrideNixProject p = CoreSetup.NewProject();
			using (RemotePhone.PhoneApp phone = new RemotePhone.PhoneApp("Camera Phone", Folder()))
			using (SalaamBrowser browser = new SalaamBrowser())
			{
				// One event per stage: phone found, size known, live image seen, capture ended.
				ManualResetEvent found = new ManualResetEvent(false), sized = new ManualResetEvent(false), live = new ManualResetEvent(false), captured = new ManualResetEvent(false);
				browser.ClientAppeared += (s, e) => found.Set();
				browser.Start("_pridenixRemoteCamera._tcp");
				Assert.True(found.WaitOne(5000));
				PhoneCamController cam = new PhoneCamController();
				cam.RemoteCamCaptureSizeChanged += (s, e) => sized.Set();
				cam.CaptureFrameEnded += (s, e) => captured.Set();
				EventHandler updated = (s, e) => live.Set();
				// ZuLiveImage is a single shared instance, so the handler is removed in finally
				// and does not outlive this test.
				ZuLiveImage.Instance.ImageUpdated += updated;
				try
				{
					cam.SetupRemoteCamera(browser.SalaamClients.Single(c => c.Name == "Camera Phone"));
					Assert.True(sized.WaitOne(5000));
					Assert.Equal(640, cam.FrameSize.Width);
					Assert.True(live.WaitOne(5000));

					// A frame hold of 2 adds the photo twice, which is why the project then has
					// two frames.
					cam.Capture(2);
					Assert.True(captured.WaitOne(5000));
					Assert.Equal(2, p.FrameCount);
					using (Bitmap b = p.GetFramesAtIndex(0)[0].GetCapturedImage())
						Assert.Equal(640, b.Width);
				}
				finally
				{
					ZuLiveImage.Instance.ImageUpdated -= updated;
					// The remote camera is closed even when an assertion fails, so later tests can
					// connect afresh.
					cam.CloseRemoteCamera();
				}
			}
		}
	}
}
