using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ZuGraphics;

namespace ZuiOSLib
{
    /// <summary>
    /// Motion-triggered capture. While on, each live image is compared with the one before it
    /// and with the image at the last capture. A difference to the captured image above
    /// HandInThreshold means the scene is being changed (a hand came in). Once the images stop
    /// moving (difference to the one before at most AutoCaptureFrameSameThreshold) for more than
    /// AutoCapRequiredNumberSteadyShots images in a row, a frame is taken. If the scene settles
    /// back within HandOutThreshold of the captured image, nothing changed and nothing is taken.
    /// Differences run from 0 (same) to 50000 (every sampled value as far apart as it can be).
    /// </summary>
    public class ZuAutoCapture
    {
        public class AutoCaptureThresholdEventArgs : EventArgs
        {
            public AutoCaptureThresholdEventArgs(float differenceToLast, float differenceToCaptured)
            {
                DifferenceToLast = differenceToLast;
                DifferenceToCaptured = differenceToCaptured;
            }
            public float DifferenceToLast { get; private set; }
            public float DifferenceToCaptured { get; private set; }
        }

        public const float MaxDifference = 50000f;
        const int SampleWidth = 64, SampleHeight = 48;

        static readonly ZuAutoCapture instance = new ZuAutoCapture();
        public static ZuAutoCapture Instance { get { return instance; } }

        public event EventHandler<AutoCaptureThresholdEventArgs> OnAutoCaptureDifferenceChanged;
        /// <summary>The scene has changed since the last capture.</summary>
        public event EventHandler OnAutoCaptureFrameChanged;
        public event EventHandler OnAutoCaptureFrameTaken;
        /// <summary>The scene settled back as it was at the last capture.</summary>
        public event EventHandler OnAutoCapturedFrameReverted;
        public event EventHandler OnNumberSteadyShotsChanged;

        bool autoCapture, changed;
        byte[] last, captured;
        int numberSteadyShots;

        ZuAutoCapture()
        {
            ZuLiveImage.Instance.ImageUpdated += LiveImageUpdated;
        }

        /// <summary>Turning it on takes the live image as it is then as the captured one.</summary>
        public bool AutoCapture
        {
            get { return autoCapture; }
            set
            {
                autoCapture = value;
                last = captured = null;
                changed = false;
                numberSteadyShots = 0;
            }
        }

        public int HandInThreshold { get; set; } = 5000;
        public int HandOutThreshold { get; set; } = 1500;
        public int AutoCaptureFrameSameThreshold { get; set; } = 500;
        public int AutoCapRequiredNumberSteadyShots { get; set; } = 3;
        public int NumberSteadyShots { get { return numberSteadyShots; } }
        public float DifferenceToLast { get; private set; }

        void LiveImageUpdated(object sender, EventArgs e)
        {
            if (!autoCapture || PrideNixProject.theProject == null || PrideNixProject.theProject.IsPlaying)
                return;
            byte[] sample = Sample(ZuLiveImage.Instance.LiveImageRaw);
            if (sample == null || last == null || captured == null)
            {
                last = sample;
                if (captured == null)
                    captured = sample;
                return;
            }
            DifferenceToLast = Difference(sample, last);
            float toCaptured = Difference(sample, captured);
            last = sample;
            if (OnAutoCaptureDifferenceChanged != null)
                OnAutoCaptureDifferenceChanged(this, new AutoCaptureThresholdEventArgs(DifferenceToLast, toCaptured));

            if (!changed)
            {
                if (toCaptured > HandInThreshold)
                {
                    changed = true;
                    if (OnAutoCaptureFrameChanged != null)
                        OnAutoCaptureFrameChanged(this, EventArgs.Empty);
                }
                return;
            }
            if (DifferenceToLast > AutoCaptureFrameSameThreshold)
            {
                SetSteadyShots(0);
                return;
            }
            if (toCaptured < HandOutThreshold)
            {
                changed = false;
                SetSteadyShots(0);
                if (OnAutoCapturedFrameReverted != null)
                    OnAutoCapturedFrameReverted(this, EventArgs.Empty);
                return;
            }
            SetSteadyShots(numberSteadyShots + 1);
            if (numberSteadyShots > AutoCapRequiredNumberSteadyShots)
            {
                changed = false;
                captured = sample;
                PrideNixProject.theProject.UserCaptureNewImage(1);
                if (OnAutoCaptureFrameTaken != null)
                    OnAutoCaptureFrameTaken(this, EventArgs.Empty);
                numberSteadyShots = 0;
            }
        }

        void SetSteadyShots(int n)
        {
            if (n == numberSteadyShots)
                return;
            numberSteadyShots = n;
            if (OnNumberSteadyShotsChanged != null)
                OnNumberSteadyShotsChanged(this, EventArgs.Empty);
        }

        /// <summary>The image shrunk to a small 24-bit grid of BGR bytes; null with no image.</summary>
        static byte[] Sample(ZuImage image)
        {
            if (image == null || !image.isValid)
                return null;
            using (Bitmap small = new Bitmap(SampleWidth, SampleHeight, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(small))
                    g.DrawImage((Bitmap)image, 0, 0, SampleWidth, SampleHeight);
                BitmapData data = small.LockBits(new Rectangle(0, 0, SampleWidth, SampleHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                byte[] bytes = new byte[SampleWidth * 3 * SampleHeight];
                for (int y = 0; y < SampleHeight; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * SampleWidth * 3, SampleWidth * 3);
                small.UnlockBits(data);
                return bytes;
            }
        }

        static float Difference(byte[] a, byte[] b)
        {
            long sum = 0;
            for (int i = 0; i < a.Length; i++)
                sum += Math.Abs(a[i] - b[i]);
            return sum * MaxDifference / (255f * a.Length);
        }
    }
}
