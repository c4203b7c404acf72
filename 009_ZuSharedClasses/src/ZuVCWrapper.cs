using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DirectX.Capture;
using ZuiOSLib;

namespace ZuVCWrapper
{
    public enum FileExportFormats { MP4Video }

    /// <summary>
    /// The encoder/recorder process behind export and live recording: ffmpeg.exe in the folder
    /// ffmpegWrapper names. Export hands it composite frames (and a raw sound file); live recording
    /// hands it the frames of the named camera until CloseProcess.
    /// </summary>
    public class ZuVCWrapper
    {
        string ffmpegFolder;
        Process process;
        Capture camera;
        Size frameSize;

        /// <summary>ffmpegFolder: where ffmpeg.exe is; null means the folder ffmpegWrapper uses.</summary>
        public ZuVCWrapper(string ffmpegFolder = null)
        {
            this.ffmpegFolder = ffmpegFolder != null ? ffmpegFolder : new ffmpegWrapper().PathToFFMPEG;
        }

        /// <summary>Raised when the process ends, however it ends.</summary>
        public event EventHandler OnCompleted;

        public double Duration { get; private set; }
        public double FrameRate { get; private set; }
        public Size FrameSize { get; private set; }

        /// <summary>Reads the media file's duration, frame size and frame rate.</summary>
        public void LoadInfo(string mediaPath)
        {
            ffmpegWrapper info = new ffmpegWrapper { PathToFFMPEG = ffmpegFolder };
            info.LoadVideoData(mediaPath);
            Duration = info.Duration;
            FrameRate = info.FrameRate;
            FrameSize = info.ActualFrameSize;
        }

        void Start(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(ffmpegFolder, "ffmpeg.exe"), "-y -loglevel error " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.CreateNoWindow = true;
            process = new Process { StartInfo = info, EnableRaisingEvents = true };
            process.Exited += (s, e) => { if (OnCompleted != null) OnCompleted(this, EventArgs.Empty); };
            process.Start();
        }

        static string Even(int n) { return (n / 2 * 2).ToString(); }

        /// <summary>
        /// Starts encoding frames of the given size (even sides, as H.264 needs) at the frame rate
        /// into file; soundFile, when given, is 16-bit stereo PCM at 44.1 kHz laid under them.
        /// </summary>
        public void StartEncoding(string file, Size size, double frameRate, FileExportFormats format, string soundFile)
        {
            frameSize = size;
            Start(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "-f rawvideo -pix_fmt bgra -s {0}x{1} -r {2} -i - {3}-vf scale={4}:{5} -c:v libx264 -pix_fmt yuv420p {6}-movflags +faststart -f mp4 \"{7}\"",
                size.Width, size.Height, frameRate, soundFile == null ? "" : "-f s16le -ar 44100 -ac 2 -i \"" + soundFile + "\" ",
                Even(size.Width), Even(size.Height), soundFile == null ? "" : "-c:a aac -shortest ", file));
        }

        /// <summary>The frame is drawn at the encoding size.</summary>
        public void AddFrame(Bitmap frame)
        {
            using (Bitmap b = new Bitmap(frameSize.Width, frameSize.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.DrawImage(frame, 0, 0, frameSize.Width, frameSize.Height);
                BitmapData data = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, b.PixelFormat);
                byte[] row = new byte[b.Width * 4];
                for (int y = 0; y < b.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    process.StandardInput.BaseStream.Write(row, 0, row.Length);
                }
                b.UnlockBits(data);
            }
        }

        /// <summary>Ends the input and waits for the encoder; throws when it failed.</summary>
        public void FinishEncoding()
        {
            process.StandardInput.Close();
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new IOException("ffmpeg failed with exit code " + process.ExitCode);
        }

        /// <summary>
        /// Records the named camera at the given size and rate into destination until
        /// CloseProcess. The audio device is not recorded: the camera library offers no sound
        /// here. The recorder shows no window of its own, so the window size and title are not used.
        /// </summary>
        public void StartLiveVideoRecording(string videoDevice, string audioDevice, ZuGraphics.SizeF recordSize, double frameRate,
            string destination, ZuGraphics.SizeF windowSize, string windowTitle)
        {
            Filter device = new Filters().VideoInputDevices.FirstOrDefault(f => f.Name == videoDevice);
            if (device == null)
                throw new ArgumentException(videoDevice);
            camera = new Capture(device, null);
            camera.SetFrameSize(new Size((int)recordSize.Width, (int)recordSize.Height));
            camera.FrameRate = frameRate;
            Size size = camera.FrameSize;
            Start(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "-f rawvideo -pix_fmt bgr24 -s {0}x{1} -r {2} -i - -vf vflip,scale={3}:{4} -c:v libx264 -pix_fmt yuv420p -f mp4 \"{5}\"",
                size.Width, size.Height, camera.FrameRate, Even(size.Width), Even(size.Height), destination));
            Stream input = process.StandardInput.BaseStream;
            camera.ImageDataArrived += (s, e) =>
            {
                lock (Capture.closeLocker)
                    if (camera.rgbValues != null && camera.rgbValues.Length == size.Width * size.Height * 3)
                        try { input.Write(camera.rgbValues, 0, camera.rgbValues.Length); }
                        catch (IOException) { }
            };
            camera.StartLiveView();
        }

        /// <summary>True while the recorder runs; there is no window to move here.</summary>
        public bool posWin(int left, int top)
        {
            return process != null && !process.HasExited;
        }

        /// <summary>Stops the camera and lets the recorder finish the file.</summary>
        public void CloseProcess()
        {
            if (camera != null)
            {
                camera.Dispose();
                camera = null;
            }
            if (process != null && !process.HasExited)
            {
                process.StandardInput.Close();
                process.WaitForExit();
            }
        }
    }
}
