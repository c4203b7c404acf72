/*
 * Keeps a frame's captured image plus a backup copy of the original, and rebuilds the editable
 * image by applying an ordered list of chroma keys to that backup and its blurred copy. Start
 * loads the frame's saved image and creates the backup file the first time it runs. ApplyChroma
 * regenerates the working image, and CommitImageToDisk or Stop write it back to the frame's path.
 * A 320x240 fast-preview pair can stand in for the full images while keys are being adjusted.
 * Image fields are read and replaced under ImageLocker, and the editing overrides mark the image
 * as user-edited before passing the call to the base editor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ZuiOSLib
{
    using IxbeRix;
    [Serializable]
    public partial class ChromaEngine : ImageEditorBase, ISerializable
    {
        /// <summary>
        /// Key order matters: MoveKeyUp and MoveKeyDn reorder this list and reapply, and the first
        /// key's colour is used as the fill colour when cutting.
        /// </summary>
        private List<ChromaKey> chromaKeys = new List<ChromaKey>();
        private bool bSmooth = true;

        /// <summary>
        /// The working image shown and saved, the untouched original it is rebuilt from, and a
        /// blurred copy of that original used alongside it by ZuPixelWriter.ApplyChroma.
        /// </summary>
        private Bitmap _theImage, _theBackupImage, _theBackupImageBlurred;
        
        public AnimationFrame ParentFrame;

        /// <summary>
        /// Set by the manual editing methods and cleared by ApplyChroma and RevertImageToBackup,
        /// because both of those rebuild the image from the backup.
        /// </summary>
        private bool userEditted = false;

        private Bitmap imgFastPreview;
        private Bitmap imgFastPreviewBlurred;
        /// <summary>
        /// While true, ApplyChroma writes into the 320x240 preview instead of replacing the full
        /// image, and DrawTheImage shows that preview.
        /// </summary>
        private bool inFastPreviewMode = false;

        protected override Bitmap theImage
        {
            get { return this._theImage; }
            set { this._theImage = value; }
        }

        private int smoothAmount = 4;

        private Bitmap theBackupImage
        {
            get
            {
                // Loaded lazily from the backup file and converted to 32 bits per pixel. It stays
                // null if no backup file exists yet.
                if (_theBackupImage == null && File.Exists(BackupImagePath))
                {
                    Image img = ZuGraphics.LoadImage(BackupImagePath);
                    _theBackupImage = (Bitmap)img;
                    _theBackupImage = (Bitmap)ZuPixelWriter.MakeImage32BPP(_theBackupImage);
                }
                return this._theBackupImage;
            }
        }

        private Bitmap theBackupImageBlurred
        {
            get
            {
                // If no cached copy exists, a new one is built from the backup and stored for
                // later calls.
                if (this._theBackupImageBlurred != null)
                    return this._theBackupImageBlurred;
                return this.CreateBlurredImage();
            }
        }

        //#############################################################
        // Constructors and Serializers
        //#############################################################

        private ChromaEngine(SerializationInfo info, StreamingContext ctxt)
        {
            // Get the set of serialized data.
            int cnt = (int)info.GetValue("numKeys", typeof(int));
            // Keys are stored as "key0", "key1" and so on, with the count saved under "numKeys".
            // Images and the smooth flag are not serialized, so a restored engine starts with
            // smoothing on and no images loaded.
            for (int i = 0; i < cnt; i++)
                chromaKeys.Add((ChromaKey)info.GetValue("key" + i, typeof(ChromaKey)));

            baseImageSize = (Size)info.GetValue("baseImageSize", typeof(Size));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("numKeys", chromaKeys.Count);
            for (int i = 0, cnt = ChromaKeys.Count; i < cnt; i++)
                info.AddValue("key" + i, chromaKeys[i]);

            info.AddValue("baseImageSize", this.baseImageSize);
        }


        public ChromaEngine(AnimationFrame parentFrame, ChromaKey[] keys, bool smooth, Size ImageSize)
        {
            // The keys are copied into the list in their given order. No image is loaded until
            // Start or ApplyChroma runs.
            this.chromaKeys.AddRange(keys);
            this.bSmooth = smooth;
            this.ParentFrame = parentFrame;
            baseImageSize = ImageSize;
        }

        public ChromaEngine(AnimationFrame parentFrame, bool start)
        {
            this.ParentFrame = parentFrame;
            // Without start, the captured image is opened only to read its size and is then
            // disposed at once.
            if (start)
                this.Start();
            else
                if (parentFrame.HasCapturedImage)
                {
                    Image img = ZuGraphics.LoadImage(parentFrame.FullCapturedImagePath);
                    this.baseImageSize = img.Size;
                    img.Dispose();
                }
        }

        public ChromaEngine(Image image)
        {
            // A null image leaves the engine with no backup and an empty base size.
            if (image == null)
                return;
            this.baseImageSize = image.Size;
            lock (ImageLocker)
            {
                // The passed image becomes owned by the engine: an opaque alpha copy is kept as
                // the backup and the caller's image is disposed, so the caller must not use it
                // afterwards.
                this._theBackupImage = ZuPixelWriter.AddAlphaLayerToBitmap((Bitmap)image, 255);
                image.Dispose();
            }
            this.CreateBlurredImage();
        }

        public override void DrawTheImage(Graphics g, Rectangle destRect, Rectangle unScaledSourceRect, ZuGraphics.ResizeImageMode resizeMode)
        {
            lock (ImageLocker)
            {
                // The preview is drawn only when fast-preview mode is on and a preview image
                // exists. Otherwise the full working image is drawn, scaled using its own size.
                if (!inFastPreviewMode || imgFastPreview == null)
                    g.DrawImage(this.theImage, destRect, ZuGraphics.ScaleSourceRect(unScaledSourceRect, destRect, this.theImage.Size, resizeMode), GraphicsUnit.Pixel);
                else
                    g.DrawImage(imgFastPreview, destRect, ZuGraphics.ScaleSourceRect(unScaledSourceRect, destRect, imgFastPreview.Size, resizeMode), GraphicsUnit.Pixel);
            }
        }

        //#############################################################
        // Public Methods
        //#############################################################

        public void Start()
        {
            // Nothing happens if the frame has no saved image or the engine is already running.
            if (!File.Exists(this.FullSavePath))
                return;
            if (this.Running)
                return;

            lock (ImageLocker)
            {
                this.theImage = (Bitmap)ZuGraphics.LoadImage(this.FullSavePath);
                // Images that are not 32bpp ARGB are converted so they have an alpha channel, and
                // the parent frame is told to switch its stored format to PNG.
                if (this.theImage.PixelFormat != PixelFormat.Format32bppArgb)
                {
                    this.theImage = (Bitmap)ZuPixelWriter.MakeImage32BPP(this.theImage);
                    this.ParentFrame.UpdateImageFormatToPNG();
                }

                baseImageSize = this.theImage.Size;
                // The first Start copies the saved file to the backup path, so later runs and
                // RevertImageToBackup always return to this first version. If the backup already
                // exists, it is left alone and loaded later on demand.
                if (!File.Exists(this.BackupImagePath))
                {
                    File.Copy(this.FullSavePath, this.BackupImagePath);
                    this._theBackupImage = new Bitmap(this.theImage);
                    this._theBackupImage = (Bitmap)ZuPixelWriter.MakeImage32BPP(this._theBackupImage);
                }
            }
        }

        private Bitmap CreateBlurredImage()
        {
            // The old blurred image is released before it is rebuilt, so repeated calls do not
            // keep stale bitmaps.
            if (this._theBackupImageBlurred != null)
                this._theBackupImageBlurred.Dispose();
            this._theBackupImageBlurred = null;
            lock (ImageLocker)
            {
                this._theBackupImageBlurred = (Bitmap)CreateBlurredImage(this.theBackupImage);
                return this._theBackupImageBlurred;
            }
        }

        private static Image CreateBlurredImage(Bitmap img)
        {
            // A clone is blurred with three Gaussian passes of radius 4, so the source bitmap is
            // left untouched.
            Bitmap blurImg = (Bitmap)img.Clone();
            BitmapFilter.GaussianBlur(blurImg, 4);
            BitmapFilter.GaussianBlur(blurImg, 4);
            BitmapFilter.GaussianBlur(blurImg, 4);
            return blurImg;
        }

        public void RevertImageToBackup()
        {
            if (File.Exists(this.BackupImagePath))
            {
                // The working image is released and the backup file is copied over the saved
                // image. Until ApplyChroma rebuilds it, the working image stays null.
                this.Dispose();
                this.userEditted = false;
                File.Copy(this.BackupImagePath, this.FullSavePath, true);
            }
        }

        public void CommitSelection(Image imgMoveSelection, GraphicsPath SelectionPath, Size DisplaySize, bool disposeImage)
        {
            this.userEditted = true;
            base.CommitSelection(imgMoveSelection, SelectionPath, DisplaySize, disposeImage, PrideNixProject.theProject.ImageResizeMode);
        }

        public Image CutSelection(GraphicsPath SelectionPath, Size DisplayedImageSize)
        {
            this.userEditted = true;
            Color bgCol = Color.Black;
            // The area that is cut is filled with the first key's colour so it will be keyed out
            // again. With no keys, black is used.
            if (this.chromaKeys.Count > 0)
                bgCol = chromaKeys[0].KeyColour;
            Image retVal = base.CutSelection(SelectionPath, DisplayedImageSize, bgCol, PrideNixProject.theProject.ImageResizeMode);
            return retVal;
        }

        /// <summary>
        /// Each call loads a new bitmap from the backup file, and disposing it is left to the
        /// caller.
        /// </summary>
        public Bitmap GetOrginalImage()
        {
            return (Bitmap)ZuGraphics.LoadImage(this.BackupImagePath);
        }


        public string BackupImagePath
        {
            get
            {
                return PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(this.ParentFrame);
            }
        }

        public void SetupAutoChroma()
        {
            // The automatic key is the most common colour along the edges of the blurred backup.
            Color col = this.GetMostCommonEdgeColour();
            this.AddKey(col);
        }

        internal void AutoChroma()
        {
            // The order matters: the image is reverted and the keys are cleared first, so the
            // automatic key becomes the only key and gets its distance found in AddKey.
            this.ClearAlphaChanges();
            this.SetupAutoChroma();
            this.ApplyChroma();
        }

        public void ClearAlphaChanges()
        {
            this.RevertImageToBackup();
            this.ChromaKeys.Clear();
        }

        public bool UserEditted
        {
            get { return this.userEditted; }
        }

        public List<ChromaKey> ChromaKeys
        {
            get { return chromaKeys; }
        }

        public bool Smooth
        {
            get { return bSmooth; }
            set { bSmooth = value; }
        }

        private string FullSavePath
        {
            get { return this.ParentFrame.FullCapturedImagePath; }
        }

        private string PreviewSavePath
        {
            get { return this.ParentFrame.PreviewCaptureImagePath; }
        }

        public void AddKey(Color col)
        {
            this.AddKey(col, false);
        }

        public void AddKey(Color col, bool preserve)
        {
            ChromaKey key = new ChromaKey();
            key.KeyColour = col;
            key.Preserve = preserve;

            ChromaKeys.Add(key);
            // Only the first key added to an empty list runs the automatic distance search against
            // the backup image.
            if (chromaKeys.Count == 1)
                this.FindAutoDist(key);
        }
        public void SetChromaSettings(ChromaKey[] keys, bool smooth)
        {
            this.chromaKeys.Clear();
            this.chromaKeys.AddRange(keys);
            this.bSmooth = smooth;
        }

        public void MoveKeyUp(ChromaKey key)
        {
            int index = ChromaKeys.IndexOf(key);
            // Index 0 is already the top, so it is left as is. After a move the chroma is
            // reapplied so the image follows the new key order.
            if (index > 0)
            {
                int newIndex = index - 1;
                ChromaKeys.Remove(key);
                ChromaKeys.Insert(newIndex, key);
                this.ApplyChroma();
            }
        }

        public void MoveKeyDn(ChromaKey key)
        {
            int index = ChromaKeys.IndexOf(key);
            if (index < ChromaKeys.Count - 1)
            {
                int newIndex = index + 1;
                ChromaKeys.Remove(key);
                ChromaKeys.Insert(newIndex, key);
                this.ApplyChroma();
            }
        }

        public void InitFastPreviewMode()
        {
            if (imgFastPreview != null)
                imgFastPreview.Dispose();
            if (imgFastPreviewBlurred != null)
                imgFastPreviewBlurred.Dispose();

            // The preview is a fixed 320x240 ARGB bitmap with the backup overlaid onto it, and its
            // blurred copy is made once here rather than on each ApplyChroma.
            imgFastPreview = new Bitmap(320, 240, PixelFormat.Format32bppArgb);
            lock (ImageLocker)
            {
                ZuGraphics.OverlayImage(imgFastPreview, this.theBackupImage);

            }
            imgFastPreviewBlurred = (Bitmap)CreateBlurredImage(imgFastPreview);

            inFastPreviewMode = true;
        }

        public void ApplyChroma()
        {
            // With no keys there is nothing to apply, so the image is reverted to the backup and
            // the key list is cleared.
            if (chromaKeys == null || chromaKeys.Count == 0)
            {
                this.ClearAlphaChanges();
                return;
            }
            // The keys are copied into an array so the pixel writer works on a snapshot of the
            // list's current order.
            ChromaKey[] keys = new ChromaKey[this.ChromaKeys.Count];
            this.ChromaKeys.CopyTo(keys);


            if (inFastPreviewMode)
                ZuPixelWriter.ApplyChroma(imgFastPreview, imgFastPreviewBlurred, keys, false);
            else
                lock (ImageLocker)
                {
                    if (this._theImage != null)
                        this._theImage.Dispose();
                    // The full image is always rebuilt from the backup and its blurred copy rather
                    // than from the previous result. This way removing or reordering keys undoes
                    // their earlier effect.
                    this._theImage = ZuPixelWriter.ApplyChroma(this.theBackupImage, this.theBackupImageBlurred, keys, true);
                }
            
            // Alpha smoothing is skipped in fast-preview mode and runs only on the full image.
            if (this.bSmooth && !this.inFastPreviewMode)
                this.SmoothAlphaChannel();

            userEditted = false;
        }

        public void DisposeFastPreview()
        {
            if (imgFastPreview != null)
                imgFastPreview.Dispose();
            if (imgFastPreviewBlurred != null)
                imgFastPreviewBlurred.Dispose();

            this.imgFastPreviewBlurred = null;
            this.imgFastPreview = null;
            this.inFastPreviewMode = false;
        }

        public static Image ApplyChroma(Bitmap image, List<ChromaKey> keys, bool smooth)
        {
            // With no keys, the input is returned unchanged and nothing is blurred.
            if (keys.Count == 0)
                return image;

            ChromaKey[] chromaKeys = new ChromaKey[keys.Count];
            keys.CopyTo(chromaKeys);

            if (image.PixelFormat != PixelFormat.Format32bppArgb)
            {
                // A non-ARGB input is replaced by an opaque alpha copy and the original is
                // disposed, so callers must use the returned image, not the one they passed in.
                Bitmap tImg = ZuPixelWriter.AddAlphaLayerToBitmap(image, 255);
                
                image.Dispose();
                image = tImg;
            }

            Bitmap imgBlurred = (Bitmap)CreateBlurredImage(image);
            ZuPixelWriter.ApplyChroma(image, imgBlurred, chromaKeys, false);
            
            imgBlurred.Dispose();

            // When smoothing is requested, a single blur of radius 4 is applied with the extra
            // true flag, the same call SmoothAlphaChannel makes.
            if (smooth)
                BitmapFilter.GaussianBlur(image, 4, true);

            return image;
        }

        public void UpdateKey(Guid KeyID, Color col, bool preserve)
        {
            // Every key with a matching ID is changed. Nothing is reapplied, so the image changes
            // only on the next ApplyChroma.
            foreach (ChromaKey key in chromaKeys)
            {
                if (key.ID == KeyID)
                {
                    key.KeyColour = col;
                    key.Preserve = preserve;
                }
            }
        }


        public int SmoothAmount
        {
            get { return smoothAmount; }
            set { this.smoothAmount = value; }
        }

        public void SmoothAlphaChannel()
        {
            lock (ImageLocker)
            {
                // The working image is blurred in place with smoothAmount as the radius, which
                // starts at 4.
                BitmapFilter.GaussianBlur(this.theImage, this.smoothAmount, true);
            }
        }

        public Color GetMostCommonEdgeColour()
        {
            lock (ImageLocker)
            {
                return ZuPixelWriter.GetMostCommonEdgeColour(this.theBackupImageBlurred);
            }
        }

        internal void CommitImageToDisk()
        {
            // With no working image, for example after Dispose or a revert, nothing is written.
            if (this.theImage == null)
                return;
            lock (ImageLocker)
            {
                // The image is made 32bpp ARGB before it is saved as PNG, so its alpha channel is
                // kept.
                if (this.theImage.PixelFormat != PixelFormat.Format32bppArgb)
                    this.theImage = (Bitmap)ZuPixelWriter.MakeImage32BPP(this.theImage);
                ZuGraphics.NonLockingSave(this.theImage, this.FullSavePath, ImageFormat.Png);
            }
        }

        public void Dispose()
        {
            lock (ImageLocker)
            {
                // The working image, the blurred backup and the fast preview are released and
                // fast-preview mode is turned off. The next ApplyChroma or property read rebuilds
                // them.
                if (this._theBackupImageBlurred != null)
                {
                    this._theBackupImageBlurred.Dispose();
                    this._theBackupImageBlurred = null;
                }
                if (this.imgFastPreview != null)
                {
                    this.imgFastPreview.Dispose();
                    this.imgFastPreview = null;
                }
                this.inFastPreviewMode = false;

                if (this._theImage != null)
                {
                    this._theImage.Dispose();
                    this._theImage = null;
                }
            }
        }

        public void Stop(Size PreviewSize)
        {
            // The image is committed and the frame's preview regenerated only when there is a
            // working image. Disposal happens in every case.
            if (this.theImage != null)
            {
                this.CommitImageToDisk();
                this.ParentFrame.RecreateCapturePreviewImage(PreviewSize);
            }
            this.Dispose();
        }

        internal void Stop()
        {
            // CommitImageToDisk itself returns early when there is no image, so this call is safe
            // to run after a revert.
            this.CommitImageToDisk();
            this.Dispose();
        }
        public Image ClearSelection(GraphicsPath SelectionPath, Size DisplayedImageSize)
        {
            this.userEditted = true;
            return base.ClearSelection(SelectionPath, DisplayedImageSize, PrideNixProject.theProject.ImageResizeMode);
        }

        public Image CopySelection(GraphicsPath SelectionPath, Size DisplayedImageSize)
        {
            this.userEditted = true;
            return base.CopySelection(SelectionPath, DisplayedImageSize, PrideNixProject.theProject.ImageResizeMode);
        }

        public Image CutSelection(GraphicsPath SelectionPath, Size DisplayedImageSize, Color BackgroundColor)
        {
            this.userEditted = true;
            return base.CutSelection(SelectionPath, DisplayedImageSize, BackgroundColor, PrideNixProject.theProject.ImageResizeMode);
        }

        public override void DrawBrush(ZuBrush brush, Point pos)
        {
            this.userEditted = true;
            base.DrawBrush(brush, pos);
        }

        public override void DrawLine(ZuBrush brush, Point from, Point to)
        {
            this.userEditted = true;
            base.DrawLine(brush, from, to);
        }

        public override void DrawLineUnSafeZuFastDrawMode(ZuBrush brush, Point from, Point to)
        {
            this.userEditted = true;
            base.DrawLineUnSafeZuFastDrawMode(brush, from, to);
        }

        public override void EndUnSafeZuFastDrawMode(ZuBrush brush)
        {
            base.EndUnSafeZuFastDrawMode(brush);
        }

        public GraphicsPath MagicWandSelect(Point pos, Size DisplaySize, byte threshold)
        {
            this.userEditted = true;
            return base.MagicWandSelect(pos, DisplaySize, threshold, PrideNixProject.theProject.ImageResizeMode);
        }

        public override void StartUnSafeZuFastDrawMode(ZuBrush brush)
        {
            base.StartUnSafeZuFastDrawMode(brush);
        }

        public Point DisplayToImage(Point displayPos, Size displaySize)
        {
            // A display point is mapped to image coordinates using the image's base size and the
            // project's resize mode.
            return ZuGraphics.ScalePoint(baseImageSize, displaySize, PrideNixProject.theProject.ImageResizeMode, displayPos);
        }

        private int FindAutoDist(ChromaKey key)
        {
            lock (ImageLocker)
            {
                // The result is not used here, and the call runs while holding the image lock
                // because it reads the backup image.
                return ZuPixelWriter.FindAutoDist(this.theBackupImage, key);
            }
        }

    }
}
