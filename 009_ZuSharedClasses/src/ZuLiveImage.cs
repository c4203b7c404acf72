/*
 * Keeps a single shared latest live camera frame, plus the chroma-key list applied to it, and
 * optionally records that feed into project frames at the project frame rate. SetImage is the
 * entry point for incoming raw pixel buffers: it copies them into a bitmap, flips and optionally
 * keys the frame, then swaps it in under LiveLocker. When recording is active, SetImage also
 * captures however many frames are due by elapsed time. Readers such as DrawImage, CaptureImage,
 * SetupChroma and Valid take the same lock, so they never see a frame being replaced.
 * StartLiveRecord must run before SetImage will record anything.
 */
namespace ZuiOSLib
{
    using IxbeRix;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    public partial class ZuLiveImage
    {
        /// <summary>
        /// The only instance; the constructor is private, so all access goes through Instance.
        /// </summary>
        private static readonly ZuLiveImage instance = new ZuLiveImage();
        private Image theImage;
        private bool smoothChromaKey;
        /// <summary>
        /// 0x80 gives about 50% opacity when DrawImage applies transparency.
        /// </summary>
        private byte _liveImageAlpha = 0x80;
        private List<ChromaKey> chromaKeys = new List<ChromaKey>();
        /// <summary>
        /// The number of frames already captured in the current recording. SetImage compares it
        /// with the number due by elapsed time, to decide how many new frames to add.
        /// </summary>
        private int liveFramesRecorded;
        private DateTime liveRecordingTimeStart = DateTime.MinValue;
        private object LiveLocker = new object();
        /// <summary>
        /// Set while a frame is being processed. SetImage calls that arrive meanwhile return at
        /// once, so their frames are dropped rather than queued.
        /// </summary>
        private bool SettingImage;
        private bool recordingLiveAction;
        private AnimationFrame LiveRecordDestinationFrame;
        private RotateFlipType _ImageRotateFlip;

        private ZuLiveImage()
        {
        }

        public static ZuLiveImage Instance
        {
            get
            {
                return instance;
            }
        }

        public byte LiveImageAlpha
        {
            get { return this._liveImageAlpha; }
            set
            {
                this._liveImageAlpha = value;
            }
        }

        /// <summary>
        /// Returns a new array copied under the lock. Only the list is copied: the array holds the
        /// same ChromaKey objects that UpdateKey changes in place.
        /// </summary>
        public ChromaKey[] ChromaKeysList
        {
            get
            {
                ChromaKey[] destination;
                lock (this.LiveLocker)
                {
                    destination = new ChromaKey[this.chromaKeys.Count];
                    this.chromaKeys.CopyTo(destination);
                }
                return destination;
            }
        }

        public bool SmoothChromaKey
        {
            get
            {
                return this.smoothChromaKey;
            }
            set
            {
                this.smoothChromaKey = value;
            }
        }

        public void RemoveKey(ChromaKey key)
        {
            lock (this.LiveLocker)
            {
                if (this.chromaKeys.Contains(key))
                {
                    this.chromaKeys.Remove(key);
                }
            }
        }

        /// <summary>
        /// An index at or beyond the current count is silently ignored.
        /// </summary>
        public void UpdateKey(int keyIndx, int tolerance, Color col)
        {
            lock (this.LiveLocker)
            {
                if (this.chromaKeys.Count > keyIndx)
                {
                    this.chromaKeys[keyIndx].Tolerance = tolerance;
                    this.chromaKeys[keyIndx].KeyColour = col;
                }
            }
        }

        public void ClearKeys()
        {
            lock (this.LiveLocker)
            {
                this.chromaKeys.Clear();
            }
        }

        public void SetImage(int width, int height, int stride, System.Drawing.Imaging.PixelFormat pixFormat, IntPtr scan0)
        {
            if (!this.SettingImage)
            {
                try
                {
                    long elapsedTicks;
                    int newFrames;
                    this.SettingImage = true;
                    Bitmap workImage = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    // Copies stride × height bytes through a managed array into the locked 24bpp
                    // bitmap. The source rows must therefore match that bitmap's row layout.
                    BitmapData bitmapdata = workImage.LockBits(new Rectangle(0, 0, workImage.Width, workImage.Height), ImageLockMode.WriteOnly, workImage.PixelFormat);
                    int size = stride * height;
                    byte[] destination = new byte[size];
                    Marshal.Copy(scan0, destination, 0, size);
                    Marshal.Copy(destination, 0, bitmapdata.Scan0, size);
                    workImage.UnlockBits(bitmapdata);
                    // Rotate180FlipX is equivalent to a vertical flip. The user-chosen
                    // ImageRotateFlip is then applied on top of it.
                    workImage.RotateFlip(RotateFlipType.Rotate180FlipX);
                    workImage.RotateFlip(this._ImageRotateFlip);
                    if (PrideNixProject.theProject.ApplyChromaToLiveImage)
                    {
                        workImage = (Bitmap)ChromaEngine.ApplyChroma(workImage, this.chromaKeys, this.smoothChromaKey);
                    }
                    // The old frame is disposed and replaced in one locked step, so drawing code
                    // never sees a disposed image.
                    lock (this.LiveLocker)
                    {
                        if (this.theImage != null)
                        {
                            this.theImage.Dispose();
                            this.theImage = null;
                        }
                        this.theImage = workImage;
                    }
                    if (this.recordingLiveAction)
                    {
                        // DateTime ticks are 100 ns, so dividing by 1e7 gives seconds. For
                        // example, 2.5 s at 12 fps gives floor(30) = 30 frames due; with 1 already
                        // recorded, 29 frames are captured in one call. CaptureNewImage returns
                        // the frame that the next capture chains from.
                        elapsedTicks = DateTime.Now.Ticks - this.liveRecordingTimeStart.Ticks;
                        int framesDue = (int)Math.Floor((double)(PrideNixProject.theProject.mFrameRate * (elapsedTicks / 1e+07f)));
                        if ((newFrames = framesDue - this.liveFramesRecorded) > 0)
                        {
                            this.LiveRecordDestinationFrame = PrideNixProject.theProject.CaptureNewImage(newFrames, false, PrideNixProject.theProject.PreviewFrameSize, false, false, this.LiveRecordDestinationFrame);
                            Trace.Write("Frames captured: " + newFrames.ToString() + "\r\n");
                            this.liveFramesRecorded += newFrames;
                        }
                    }
                    return;
                }
                catch (Exception exception)
                {
                    // Any failure is logged and that frame is dropped. The finally block still
                    // clears SettingImage, so the next frame is accepted.
                    ErrorLogging.ErrorLog.LogError(exception, "Saving live image");
                    return;
                }
                finally
                {
                    this.SettingImage = false;
                }
            }

        }

        /// <summary>
        /// Clones the current frame under the lock, so the result is unaffected by later swaps. It
        /// returns a version given a fully opaque (0xff) alpha layer, and null when no frame has
        /// arrived.
        /// </summary>
        public Image CaptureImage()
        {
            Bitmap bitmap = null;
            lock (this.LiveLocker)
            {
                if (this.theImage != null)
                {
                    bitmap = (Bitmap) this.theImage.Clone();
                }
            }
            if (bitmap == null)
            {
                return null;
            }
            Image source = ZuPixelWriter.AddAlphaLayerToBitmap(bitmap, 0xff);
            bitmap.Dispose();
            return source;
        }

        public bool RecordingLiveAction
        {
            get
            {
                return this.recordingLiveAction;
            }
        }

        /// <summary>
        /// Recording starts from the frame before destFrame. One frame is captured immediately and
        /// counted, so the first SetImage calculation subtracts it. Returns the captured frame, or
        /// null if a recording is already running.
        /// </summary>
        public AnimationFrame StartLiveRecord(AnimationFrame destFrame)
        {
            if (!this.recordingLiveAction)
            {
                this.LiveRecordDestinationFrame = PrideNixProject.theProject.GetPreviousFrame(destFrame);
                this.liveRecordingTimeStart = DateTime.Now;
                this.LiveRecordDestinationFrame = PrideNixProject.theProject.CaptureNewImage(1, true, PrideNixProject.theProject.PreviewFrameSize, false, false, this.LiveRecordDestinationFrame);
                this.liveFramesRecorded = 1;
                this.recordingLiveAction = true;
                return this.LiveRecordDestinationFrame;
            }
            return null;
        }

        public void StopLiveRecord()
        {
            this.recordingLiveAction = false;
            this.LiveRecordDestinationFrame = null;
        }

        public void DrawImage(Graphics g, Rectangle destRect, bool applyTrans)
        {
            lock (this.LiveLocker)
            {
                this.DrawImage(g, destRect, Rectangle.Empty, applyTrans);
            }
        }

        /// <summary>
        /// Empty sourceRect means the whole frame; otherwise it is rescaled with
        /// ZuGraphics.ScaleSourceRect for the project's resize mode. The alpha matrix multiplies
        /// each pixel's alpha by LiveImageAlpha / 255, e.g. 0x80 gives 0.50. When the alpha is 0 or
        /// applyTrans is false, no attributes are built and the frame is drawn without the alpha
        /// scaling.
        /// </summary>
        public void DrawImage(Graphics g, Rectangle destRect, Rectangle sourceRect, bool applyTrans)
        {
            if (this.theImage != null)
            {
                lock (this.LiveLocker)
                {
                    ImageAttributes imageAttr = null;
                    if (this._liveImageAlpha != 0)
                    {
                        if (applyTrans)
                        {
                            imageAttr = new ImageAttributes();
                            float[][] newColorMatrix = new float[][] {
                                new float[] { 1f, 0f, 0f, 0f, 0f },
                                new float[] { 0f, 1f, 0f, 0f, 0f },
                                new float[] { 0f, 0f, 1f, 0f, 0f },
                                new float[] { 0f, 0f, 0f, ((float)this._liveImageAlpha) / 255f, 0f },
                                new float[] { 0f, 0f, 0f, 0f, 1f }
                             };
                            ColorMatrix matrix = new ColorMatrix(newColorMatrix);
                            imageAttr.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                        }
                    }
                    if (sourceRect != Rectangle.Empty)
                    {
                        sourceRect = ZuGraphics.ScaleSourceRect(sourceRect, destRect, this.theImage.Size, PrideNixProject.theProject.ImageResizeMode);
                    }
                    else
                    {
                        sourceRect = new Rectangle(0, 0, this.theImage.Width, this.theImage.Height);
                    }
                    if (imageAttr != null)
                    {
                        g.DrawImage(this.theImage, destRect, sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height, GraphicsUnit.Pixel, imageAttr);
                        imageAttr.Dispose();
                    }
                    else
                    {
                        g.DrawImage(this.theImage, destRect, sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height, GraphicsUnit.Pixel);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces every key with those that ChromaEngine detects from the current frame. It does
        /// nothing when no frame exists yet. ClearKeys re-enters LiveLocker on the same thread,
        /// which lock permits.
        /// </summary>
        public void SetupChroma()
        {
            lock (this.LiveLocker)
            {
                if (this.theImage != null)
                {
                    ChromaEngine engine = new ChromaEngine(this.theImage);
                    this.ClearKeys();
                    engine.SetupAutoChroma();
                    this.chromaKeys.AddRange(engine.ChromaKeys);
                    engine.Dispose();
                }
            }
        }

        /// <summary>
        /// True only for a present frame with non-zero width and height.
        /// </summary>
        public bool Valid
        {
            get
            {
                bool flag = false;
                lock (this.LiveLocker)
                {
                    flag = this.theImage != null;
                    if (flag && ((this.theImage.Width == 0) || (this.theImage.Height == 0)))
                    {
                        flag = false;
                    }
                }
                return flag;
            }
        }

        /// <summary>
        /// Takes effect from the next frame processed by SetImage; the stored image is not changed.
        /// </summary>
        public RotateFlipType ImageRotateFlip
        {
            get
            {
                return this._ImageRotateFlip;
            }
            set
            {
                lock (this.LiveLocker)
                {
                    this._ImageRotateFlip = value;
                }
            }
        }
    }
}
