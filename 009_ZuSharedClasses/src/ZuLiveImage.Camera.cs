using System;
using System.Drawing;
using System.Drawing.Imaging;
using ZuGraphics;

namespace ZuiOSLib
{
    /// <summary>
    /// The live image as the camera controller hands it over: a whole image, perhaps upside down.
    /// </summary>
    public partial class ZuLiveImage
    {
        private ZuImage liveImageRaw;
        private bool needToFlipY;

        /// <summary>Raised after each new camera image, and when the image is cleared.</summary>
        public event EventHandler ImageUpdated;

        /// <summary>The last image as the camera gave it; NeedToFlipY says whether it is upside down.</summary>
        public ZuImage LiveImageRaw { get { return liveImageRaw; } }

        public bool NeedToFlipY { get { return needToFlipY; } }

        /// <summary>
        /// needToFlipY: the image's rows come bottom first, as a DirectShow buffer holds them. The
        /// image kept for capture is made upright, then turned as the settings' RotateFlipCaptureImage
        /// says.
        /// </summary>
        public void SetImage(ZuImage image, bool needToFlipY)
        {
            if (image == null || !image.isValid)
                return;
            Bitmap source = image;
            if (PrideNixProject.theProject != null)
                ImageRotateFlip = (System.Drawing.RotateFlipType)PrideNixProject.theProject.TheInterfaceSettings.RotateFlipCaptureImage;
            using (Bitmap frame = source.Clone(new Rectangle(0, 0, source.Width, source.Height), PixelFormat.Format24bppRgb))
            {
                // The buffer overload takes rows bottom first and turns them over itself.
                if (!needToFlipY)
                    frame.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipY);
                BitmapData data = frame.LockBits(new Rectangle(0, 0, frame.Width, frame.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                SetImage(frame.Width, frame.Height, data.Stride, PixelFormat.Format24bppRgb, data.Scan0);
                frame.UnlockBits(data);
            }
            this.liveImageRaw = image;
            this.needToFlipY = needToFlipY;
            if (ImageUpdated != null)
                ImageUpdated(this, EventArgs.Empty);
        }

        public void ClearImage()
        {
            lock (this.LiveLocker)
            {
                if (this.theImage != null)
                    this.theImage.Dispose();
                this.theImage = null;
                this.liveImageRaw = null;
            }
            if (ImageUpdated != null)
                ImageUpdated(this, EventArgs.Empty);
        }

        /// <summary>A copy of the live image and the chroma keys set for it; null before the first image.</summary>
        public ZuImage CaptureImage(out ZuGraphics.ChromaKey[] chromaKeys)
        {
            IxbeRix.ChromaKey[] keys = ChromaKeysList;
            chromaKeys = Array.ConvertAll(keys, k => (ZuGraphics.ChromaKey)k);
            return CaptureImage();
        }
    }
}
