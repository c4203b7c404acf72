// Stand-in for the DirectX.Capture library's Capture (a DirectShow camera graph, not to be had here).
// While live view runs, a thread makes frames at the frame rate. Each is 24-bit BGR, bottom row first and with no
// row padding, as DirectShow's sample grabber hands them over; it is left in rgbValues under closeLocker, then
// ImageDataArrived is raised. The camera looks at the folder named by the appSetting "DirectX.Capture.ImageFolder"
// or the environment variable DIRECTX_CAPTURE_FOLDER: each frame shows the next image there in name order (the
// folder is listed anew every frame, so files put there change the scene). With no folder set, or no image in
// it, the camera shows a generated moving pattern.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace DirectX.Capture
{
	public class Capture : IDisposable
	{
		/// <summary>Held while rgbValues is written or read.</summary>
		public static object closeLocker = new object();
		public byte[] rgbValues;
		public event EventHandler ImageDataArrived;

		private VideoCapabilities.ColorSpace colorSpace;
		private Size frameSize;
		private double frameRate = 30;
		private volatile bool liveViewActive, paused, disposed;
		private Thread thread;
		private long frameNo;
		private readonly Dictionary<string, Tuple<DateTime, Size, byte[]>> imageCache = new Dictionary<string, Tuple<DateTime, Size, byte[]>>();

		public Capture(Filter videoDevice, Filter audioDevice)
		{
			VideoDevice = videoDevice;
			VideoCaps = new VideoCapabilities();
			colorSpace = VideoCaps.SupportedColorSpace[0];
			frameSize = colorSpace.Sizes.Last();
			PropertyPages = new List<PropertyPage> { new PropertyPage("Video Capture Device", videoDevice), new PropertyPage("Video Capture Pin", this) };
		}

		public Capture(Filter videoDevice, Size frameSize, int frameRate, Guid colorSpaceId) : this(videoDevice, null)
		{
			ColorSpace = VideoCaps.SupportedColorSpace.FirstOrDefault(c => c.SubTypeID == colorSpaceId) ?? colorSpace;
			SetFrameSize(frameSize);
			FrameRate = frameRate;
		}

		public Filter VideoDevice { get; }
		public VideoCapabilities VideoCaps { get; }
		public List<PropertyPage> PropertyPages { get; }
		public bool isDV { get { return false; } }
		public bool LiveViewActive { get { return liveViewActive; } }
		public Size FrameSize { get { return frameSize; } }

		public VideoCapabilities.ColorSpace ColorSpace
		{
			get { return colorSpace; }
			set { colorSpace = value; if (!value.Sizes.Contains(frameSize)) SetFrameSize(frameSize); }
		}

		/// <summary>The exact size when the colour space offers it, else the largest smaller one, else the smallest.</summary>
		public void SetFrameSize(Size size)
		{
			var fits = colorSpace.Sizes.Where(s => s.Width <= size.Width && s.Height <= size.Height).ToList();
			lock (closeLocker)
			{
				frameSize = fits.Count > 0 ? fits.Last() : colorSpace.Sizes[0];
				rgbValues = null;
			}
			FrameRate = frameRate;
		}

		public List<VideoCapabilities.FrameSizeInfo> ValidFrameSizesForCurrentColorspace()
		{
			return colorSpace.Sizes.Select(s => new VideoCapabilities.FrameSizeInfo(s)).ToList();
		}

		/// <summary>Large frames come at most at half the rate.</summary>
		public double CurrentMaxFrameRate { get { return frameSize.Width > 640 ? 15 : 30; } }
		public double CurrentMinFrameRate { get { return 5; } }

		/// <summary>Set values are clamped to what the camera offers at the current size.</summary>
		public double FrameRate
		{
			get { return frameRate; }
			set { frameRate = Math.Max(CurrentMinFrameRate, Math.Min(CurrentMaxFrameRate, value)); }
		}

		// The rates and sizes are worked out on each call here, so there is nothing cached to clear.
		public void ClearFrameRateCache() { }
		public void ClearFrameSizeCache() { }

		public void StartLiveView()
		{
			paused = false;
			liveViewActive = true;
			if (thread == null)
			{
				thread = new Thread(Run) { IsBackground = true, Name = "Stand-in camera" };
				thread.Start();
			}
		}

		public void StopLiveView() { liveViewActive = false; }
		/// <summary>Stops the graph, so the device can be opened by another capture.</summary>
		public void Stop() { StopLiveView(); }
		public void Pause() { paused = true; }
		/// <summary>Runs the graph again, so it also restarts a stopped live view.</summary>
		public void UnPause() { StartLiveView(); }

		public void Dispose()
		{
			liveViewActive = false;
			disposed = true;
			if (thread != null && thread != Thread.CurrentThread) thread.Join(2000);
			thread = null;
		}

		private void Run()
		{
			byte[] work = null;
			var clock = Stopwatch.StartNew();
			while (!disposed)
			{
				long start = clock.ElapsedMilliseconds;
				if (liveViewActive && !paused)
				{
					Size size = frameSize;
					if (work == null || work.Length != size.Width * size.Height * 3) work = new byte[size.Width * size.Height * 3];
					if (!NextImage(size, work)) Pattern(size, work);
					frameNo++;
					lock (closeLocker)
					{
						if (size == frameSize)
						{
							if (rgbValues == null || rgbValues.Length != work.Length) rgbValues = new byte[work.Length];
							Buffer.BlockCopy(work, 0, rgbValues, 0, work.Length);
						}
					}
					ImageDataArrived?.Invoke(this, EventArgs.Empty);
				}
				Thread.Sleep((int)Math.Max(1, 1000 / frameRate - (clock.ElapsedMilliseconds - start)));
			}
		}

		/// <summary>A colour ramp drifting with time and a white square sliding across.</summary>
		private void Pattern(Size size, byte[] buf)
		{
			int w = size.Width, h = size.Height, t = (int)frameNo;
			int sq = h / 4, sx = (t * 8) % Math.Max(1, w - sq), sy = (h - sq) / 2;
			for (int y = 0; y < h; y++)
			{
				int row = (h - 1 - y) * w * 3;
				for (int x = 0; x < w; x++)
				{
					int i = row + x * 3;
					bool inSquare = x >= sx && x < sx + sq && y >= sy && y < sy + sq;
					buf[i] = inSquare ? (byte)255 : (byte)(x * 255 / w);
					buf[i + 1] = inSquare ? (byte)255 : (byte)(y * 255 / h);
					buf[i + 2] = inSquare ? (byte)255 : (byte)(t * 4);
				}
			}
		}

		private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };

		/// <summary>False when no folder is set or it holds no readable image.</summary>
		private bool NextImage(Size size, byte[] buf)
		{
			string folder = ConfigurationManager.AppSettings["DirectX.Capture.ImageFolder"] ?? Environment.GetEnvironmentVariable("DIRECTX_CAPTURE_FOLDER");
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return false;
			string[] files = Directory.GetFiles(folder).Where(f => imageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
				.OrderBy(f => f, StringComparer.Ordinal).ToArray();
			if (files.Length == 0) return false;
			string file = files[frameNo % files.Length];
			try
			{
				DateTime written = File.GetLastWriteTimeUtc(file);
				Tuple<DateTime, Size, byte[]> cached;
				if (!imageCache.TryGetValue(file, out cached) || cached.Item1 != written || cached.Item2 != size)
				{
					imageCache[file] = cached = Tuple.Create(written, size, Load(file, size));
				}
				Buffer.BlockCopy(cached.Item3, 0, buf, 0, buf.Length);
				return true;
			}
			catch (Exception)
			{
				return false; // a file still being written, or not an image after all
			}
		}

		/// <summary>The image stretched to the frame size, as bottom-up BGR rows with no padding.</summary>
		private static byte[] Load(string file, Size size)
		{
			int w = size.Width, h = size.Height;
			byte[] result = new byte[w * h * 3];
			using (var stream = new MemoryStream(File.ReadAllBytes(file)))
			using (var src = Image.FromStream(stream))
			using (var bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb))
			{
				using (var g = Graphics.FromImage(bmp))
				{
					// Nearest pixel: smoother modes darken the borders under libgdiplus.
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
					g.DrawImage(src, 0, 0, w, h);
				}
				BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				for (int y = 0; y < h; y++) Marshal.Copy(data.Scan0 + y * data.Stride, result, (h - 1 - y) * w * 3, w * 3);
				bmp.UnlockBits(data);
			}
			return result;
		}
	}
}
