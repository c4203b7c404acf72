/*
 * Represents one timeline frame whose pictures live on disk: imageID and overlayImageID pick the
 * files the project resolves for the captured image, its preview, the drawing overlay and the
 * chroma backup, and -1 means that layer is absent. Copies of a frame share another frame's files
 * under that frame's IDs, with capturedImageIsCopy and drawingImageIsCopy set. GetChromaEngine,
 * GetDrawingLayer and CopyDrawingLayer copy those files to this frame's own ID before anything is
 * edited. DrawFrameBitmap layers the captured or live chroma image, then the overlay or live
 * drawing layer, then the vector layer, then applies transparency and fade. It also builds the
 * 100x75 thumbnails kept in a static cache and lays frames out from static zoom state set by
 * TimeLineScale.
 */
namespace ZuiOSLib
{
    #region using
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Diagnostics;
    using System.IO;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using IxbeRix;
    #endregion using

    [Serializable()]
    public partial class AnimationFrame: ISerializable,IComparable
	{
        /// <summary>
        /// Threshold shared by TimeLineScale and TimeLineZoom: a scale above 30 is used directly as
        /// the frame width (ZoomedIn), and anything at or below 30 is mapped through the zoomed-out
        /// formula.
        /// </summary>
        public const int TLSSwitch = 30;
        /// <summary>
        /// Divisor for the zoomed-out mapping: scale 20 gives (20 + 420.01) / 15 ≈ 29.33 pixels of
        /// frame width.
        /// </summary>
        private const float ZoomedOutZoomGradient = 15.0f;
        /// <summary>
        /// Pixels of padding above and below ImageRect inside BorderRect; Height subtracts it twice
        /// from the track height.
        /// </summary>
        public const int VBorder = 4;
        /// <summary>
        /// Zero, so FrameLeftEdge reduces to index times FrameWidth.
        /// </summary>
        public const int InitalXOffset = 0;
        
         #region Private members

        /// <summary>
        /// Every cached thumbnail is forced to this 100x75 size by LoadThumbnailImage(Image).
        /// </summary>
        private const int tlThumbnailWidth = 100;
        private const int tlThumbnailHeight = 75;

        /// <summary>
        /// Set only by the (index, track) constructor, which builds a layout placeholder with no
        /// frame ID.
        /// </summary>
        private bool isVirtual = false;
        /// <summary>
        /// Static, so all frames share it; TimeLineScale resets it to a twenty-fifth of the frame
        /// width, and VBorder is only its starting value.
        /// </summary>
        private static float hborder = VBorder;
        /// <summary>
        /// Shared frame width without borders; SetupRects, FrameWidth, FrameLeftEdge and
        /// TimeLineZoom all read it.
        /// </summary>
        private static float mBorderlessFrameWidth = 100;
        /// <summary>
        /// Stays -1 until taken from PrideNixProject.GetNextFrameID; this is the ID a frame's own
        /// files are written under once it stops sharing.
        /// </summary>
        private int frameID = -1;
        /// <summary>
        /// -1 means no captured image (HasCapturedImage, IsEmpty); it equals frameID when the frame
        /// owns its files and another frame's ID when they are shared.
        /// </summary>
        private int imageID = -1;
        /// <summary>
        /// Same scheme as imageID for the drawing overlay; GetDrawingLayer and CopyDrawingLayer set
        /// it to frameID on first use.
        /// </summary>
        private int overlayImageID = -1;
        FrameVisibleState frameState = FrameVisibleState.Visible;
        /// <summary>
        /// Stored under the serialization key "isBlank".
        /// </summary>
        private bool isCaptureImageAutoGen = false;
        /// <summary>
        /// True while imageID names another frame's captured files; GetChromaEngine(true) copies
        /// them to this frame's ID and clears it before chroma editing.
        /// </summary>
        internal bool capturedImageIsCopy = false;
        private bool drawingImageIsCopy = false;
        /// <summary>
        /// Preview path remembered at the last LoadThumbnailImage(bool); RefreshImage compares
        /// against it to skip reloads.
        /// </summary>
        private string loadedImagePath = null;
        private Guid clipID = System.Guid.Empty;
        private Guid videoTrackID = System.Guid.Empty;
        /// <summary>
        /// Only copied by Clone and written to and read from the serialized stream.
        /// </summary>
        private double version = 3;
        private int index = -1;
        /// <summary>
        /// Sort key for CompareTo; set through SetPosition.
        /// </summary>
        private int position = -1;
        private DrawingLayer theDrawingLayer = null;
        /// <summary>
        /// True only while a live DrawingLayer with a valid image is open; hasDrawingLayer instead
        /// records that overlay files exist.
        /// </summary>
        private bool inDrawingMode = false;
        private bool hasDrawingLayer = false;
        /// <summary>
        /// Backing field for theChromaEngine; assign through the property so the engine's
        /// ParentFrame is kept pointing at this frame.
        /// </summary>
        ChromaEngine _theChromaEngine = null;
        Image selectionImage = null;
        PrideNixProject.ImageType selectionImageType;
		string importedImageOrginFilename;
		/// <summary>
		/// Picture kept before a rotation; FlipSelectionImage flips it together with the selection.
		/// </summary>
		Image preRotImag= null;

        /// <summary>
        /// Ext is "png" only for ImageFormat.Png, and any other format reports "jpg".
        /// </summary>
        ImageFormat imageFormt = ImageFormat.Png;
        #endregion
        /// <summary>
        /// The setter links the engine back to this frame, so every assignment (deserializing,
        /// cloning, copying) re-parents the engine.
        /// </summary>
        private ChromaEngine theChromaEngine
        {
            get
            {
                return _theChromaEngine;
            }
            set
            {
                _theChromaEngine = value;
                if (_theChromaEngine != null)
                {
                    _theChromaEngine.ParentFrame = this;
                }
            }
        }
        /// <summary>
        /// Filled only when an import copied its source (recordSourcePath true), so it stays null
        /// for moved imports and for frames built any other way.
        /// </summary>
        public string ImportedImageOrginalFilename
        {
            get
            {
                return importedImageOrginFilename;
            }
        }


        /// <summary>
        /// Returns the instance this frame owns and disposes on replace or clear, so callers must
        /// not dispose it.
        /// </summary>
        public Image SelectionImage
        {
            get
            {
                return selectionImage;
            }
        }

        public PrideNixProject.ImageType SelectionType
        {
            get
            {
                return selectionImageType;
            }
        }
		
		public Image PreRotImage{
			get{
				return preRotImag;
			}
		}
		/// <summary>
		/// Swaps the picture but keeps the current selection type.
		/// </summary>
		public void UpdateSelectionImage(Image img)
		{
			SetSelectionImage(img, selectionImageType);
		}


        /// <summary>
        /// Takes ownership of img and disposes the previous selection; the identity check stops the
        /// image being set from disposing itself.
        /// </summary>
        public void SetSelectionImage(Image img, PrideNixProject.ImageType selType)
        {
            if (img == selectionImage)
            {
                return;
            }
            if (selectionImage != null)
            {
                selectionImage.Dispose();
            }
            selectionImage = img;
            selectionImageType = selType;
        }

		/// <summary>
		/// Disposes the previous pre-rotation image before storing the new one.
		/// </summary>
		public void SetPreRotImag(Image img)
		{
			if (preRotImag != null){
				preRotImag.Dispose();
			}
			preRotImag = img;
		}
		public void ClearPreRotImag(){
			if (preRotImag != null){
				preRotImag.Dispose();
			}
			preRotImag = null;
		}

        public bool HasSelectionImage
        {
            get
            {
                return selectionImage != null;
            }
        }

        public void ClearSelectionImage()
        {
            if (selectionImage != null)
            {
                selectionImage.Dispose();
            }
            selectionImage = null;
        }
		/// <summary>
		/// Commits and disposes the selection image afterwards.
		/// </summary>
		public void CommitSelection(Size displaySize, System.Drawing.Drawing2D.GraphicsPath p){
			CommitSelection(displaySize, p, true);
		}
        /// <summary>
        /// Does nothing without a selection image or when the project returns no editor; in either
        /// case the selection is kept for another attempt.
        /// </summary>
        public void CommitSelection(Size displaySize, System.Drawing.Drawing2D.GraphicsPath p, bool disposeImage)
        {
            ImageEditorBase editor = null;

            if (selectionImage != null)
            {
                //
                // make sure we have a paint layer
                //

                editor = PrideNixProject.theProject.GetImageEditor(this, selectionImageType, true);

                if (editor != null)
                {
                    editor.CommitSelection(this.SelectionImage, p, displaySize, false, PrideNixProject.theProject.ImageResizeMode);

                    // With disposeImage false the reference is only dropped, leaving the caller
                    // responsible for the image.
                    if (disposeImage)
                    {
                        ClearSelectionImage();
                    }
                    else
                    {
                        selectionImage = null;
                    }

                    // Redraws the thumbnail past the cache so the committed pixels show on the
                    // timeline.
                    LoadThumbnailImage(true);
                }
            }
        }

        /// <summary>
        /// Flips the selection and the pre-rotation image in place.
        /// </summary>
        public void FlipSelectionImage(RotateFlipType flipType)
        {
            if (selectionImage != null)
            {
                selectionImage.RotateFlip(flipType);
            }
            // The identity check keeps a shared instance from being flipped twice, which would
            // apply the transform twice.
            if (preRotImag != null && preRotImag != selectionImage)
            {
                preRotImag.RotateFlip(flipType);
            }
        }

        /// <summary>
        /// Does nothing if the frame already has a captured image.
        /// </summary>
        public void CreateBlankCapturedImage()
        {
            if (HasCapturedImage == false)
            {
                // Pointing imageID at frameID makes FullCapturedImagePath resolve to this frame's
                // own file before the blank image is written there.
                imageID = frameID;
                Size sz = PrideNixProject.theProject.CaptureFrameSize;
                // A new Bitmap is 32bpp ARGB with every pixel zero, so the saved PNG is fully
                // transparent at the project's capture size.
                Bitmap blankImage = new Bitmap(sz.Width, PrideNixProject.theProject.CaptureFrameSize.Height);
                ZuGraphics.NonLockingSave(blankImage, FullCapturedImagePath, ImageFormat.Png);
                blankImage.Dispose();
            }
        }

        /// <summary>
        /// Ignored when a captured image already exists, so it never overwrites one.
        /// </summary>
        public void AddCapturedImageToFrame(Bitmap newCapturedImage, Guid ClipID, ChromaKey[] ChromaKeys, bool smoothChroma, bool applyChroma)
        {
            if (HasCapturedImage == false)
            {
                imageID = frameID;
                // Writes the full and preview files and the thumbnail without disposing
                // newCapturedImage.
                SaveImage(newCapturedImage, false);
                // A null key array skips chroma entirely, while an empty array still creates an
                // engine and asks it for automatic keys.
                if (ChromaKeys != null)
                {
                    theChromaEngine = new ChromaEngine(this, ChromaKeys, smoothChroma, newCapturedImage.Size);
                    // Start and Stop bracket the chroma pass; the preview and thumbnail are then
                    // rebuilt because the engine has changed the captured image.
                    if (applyChroma == true)
                    {
                        theChromaEngine.Start();
                        if (ChromaKeys.Length == 0)
                        {
                            theChromaEngine.AutoChroma();
                        }
                        else
                        {
                            theChromaEngine.ApplyChroma();
                        }
                        theChromaEngine.Stop();
                        RecreateCapturePreviewImage(PrideNixProject.theProject.PreviewFrameSize);
                        LoadThumbnailImage(true);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the fields written by GetObjectData. Try blocks let streams lacking later keys
        /// still load, since SerializationInfo.GetValue throws for a missing key.
        /// </summary>
        public AnimationFrame(SerializationInfo info, StreamingContext ctxt)
        {
            imageID = (int)info.GetValue("imageID", typeof(int));

            try
            {
                frameState = (FrameVisibleState)info.GetValue("frameState", typeof(FrameVisibleState));
            }
            catch
            {
                bool hidden = (bool)info.GetValue("isHidden", typeof(bool));
                if (hidden)
                {
                    frameState = FrameVisibleState.UserHidden;
                }
                else
                {
                    frameState = FrameVisibleState.Visible;
                }
            }
            isCaptureImageAutoGen = (bool)info.GetValue("isBlank", typeof(bool));
            clipID = (Guid)info.GetValue("clipID", typeof(Guid));
            version = (double)info.GetValue("version", typeof(double));

            string ext = (string)info.GetValue("Ext", typeof(string));

            // Only "png" selects PNG, so any other stored extension loads as JPEG.
            if (ext == "png")
            {
                imageFormt = ImageFormat.Png;
            }
            else
            {
                imageFormt = ImageFormat.Jpeg;
            }

            // Keys are read in order, so a missing key leaves it and every key after it in this
            // block at their defaults.
            try
            {
                videoTrackID = (Guid)info.GetValue("videoTrackID", typeof(Guid));
                hasDrawingLayer = (bool)info.GetValue("hasDrawingLayer", typeof(bool));
                frameID = (int)info.GetValue("frameID", typeof(int));
                overlayImageID = (int)info.GetValue("overlayImageID", typeof(int));
                capturedImageIsCopy = (bool)info.GetValue("capturedImageIsCopy", typeof(bool));
                drawingImageIsCopy = (bool)info.GetValue("drawingImageIsCopy", typeof(bool));
            }
            catch
            {
                // frameID is still -1 only if the stream stopped before it, so the frame is given
                // a fresh ID.
                if (frameID == -1)
                {
                    frameID = PrideNixProject.GetNextFrameID();
                }
            }
            try
            {
                // A chroma engine is read only for frames with a captured image; a missing or
                // unreadable engine leaves the field null.
                if (imageID != -1)
                {
                    theChromaEngine = (ChromaEngine)info.GetValue("theChromaEngine", typeof(ChromaEngine));
                    if (theChromaEngine != null)
                    {
                        theChromaEngine.ParentFrame = this;
                    }
                }
            }
            catch
            {
            }
            // Streams without vector data leave hasVectorLayer false and the layer null.
            try
            {
                hasVectorLayer = (bool)info.GetValue("hasVectorLayer", typeof(bool));
                theVectorLayer = (VectorLayer)info.GetValue("theVectorLayer", typeof(VectorLayer));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes every key the deserializing constructor reads; the extension is saved as text
        /// through Ext.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("imageID", imageID);
            info.AddValue("frameState", frameState);
            info.AddValue("isBlank", isCaptureImageAutoGen);
            info.AddValue("clipID", clipID);
            info.AddValue("version", version);
            info.AddValue("Ext", Ext);
            info.AddValue("videoTrackID", videoTrackID);
            info.AddValue("hasDrawingLayer", hasDrawingLayer);
            info.AddValue("frameID", frameID);
            info.AddValue("overlayImageID", overlayImageID);
            info.AddValue("theChromaEngine", theChromaEngine);
            info.AddValue("theVectorLayer", theVectorLayer);
            info.AddValue("hasVectorLayer", hasVectorLayer);
            info.AddValue("capturedImageIsCopy", capturedImageIsCopy);
            info.AddValue("drawingImageIsCopy", drawingImageIsCopy);
        }

        /// <summary>
        /// Gets a fresh frame ID but keeps imageID at -1, so the frame starts empty.
        /// </summary>
        public AnimationFrame(ImageFormat imgFormat)
        {
            frameID = PrideNixProject.GetNextFrameID();
            imageFormt = imgFormat;
        }

        /// <summary>
        /// Starts an empty frame in a new clip with its own fresh Guid.
        /// </summary>
        public AnimationFrame(Guid vidTrackID)
        {
            this.clipID = System.Guid.NewGuid();
            this.videoTrackID = vidTrackID;
            imageID = -1;
            frameID = PrideNixProject.GetNextFrameID();
        }

        /// <summary>
        /// Imports an image file as this frame's captured image under a fresh ID.
        /// </summary>
        public AnimationFrame(string pathToSourceImage, Guid vidTrackID, Guid clipId, bool recordSourcePath)
        {

            clipID = clipId;
            this.videoTrackID = vidTrackID;

            frameID = PrideNixProject.GetNextFrameID();
            // imageID must equal frameID before the path properties are used, so they point at
            // this frame's own files.
            imageID = frameID;

            //Delete any existing frame image
            if (File.Exists(this.FullCapturedImagePath))
            {
                File.Delete(this.FullCapturedImagePath);
            }

            //Move or copy the import file to the new frame image
            if (recordSourcePath == true)
            {
                File.Copy(pathToSourceImage, this.FullCapturedImagePath);
            }
            else
            {
                File.Move(pathToSourceImage, this.FullCapturedImagePath);
            }


            // Builds the preview from the imported file and then loads the thumbnail.
            RecreateCapturePreviewImage(PrideNixProject.theProject.PreviewFrameSize);

            LoadThumbnailImage();

            if (recordSourcePath == true)
            {
                importedImageOrginFilename = pathToSourceImage;
            }
        }


        /// <summary>
        /// Creates a frame whose captured image is written from dataImage as PNG, then optionally
        /// chroma-keyed like AddCapturedImageToFrame.
        /// </summary>
        public AnimationFrame(Image dataImage, Guid clipid, Guid vidTrackID, ChromaKey[] ChromaKeys, bool smoothChroma, bool applyChroma, bool disposeImage)
        {
            frameID = PrideNixProject.GetNextFrameID();
            imageFormt = ImageFormat.Png;
            this.clipID = clipid;
            this.imageID = this.frameID;
            this.videoTrackID = vidTrackID;

            // The size is read before SaveImage, which may dispose dataImage when disposeImage is
            // true.
            Size dataImageSize = dataImage.Size;
            SaveImage(dataImage, disposeImage);
            if (ChromaKeys != null)
            {
                theChromaEngine = new ChromaEngine(this, ChromaKeys, smoothChroma, dataImageSize);
                if (applyChroma == true)
                {
                    theChromaEngine.Start();
                    if (ChromaKeys.Length == 0)
                    {
                        theChromaEngine.AutoChroma();
                    }
                    else
                    {
                        theChromaEngine.ApplyChroma();
                    }
                    theChromaEngine.Stop();
                    RecreateCapturePreviewImage(PrideNixProject.theProject.PreviewFrameSize);
                    LoadThumbnailImage(true);
                }
            }
        }
        
        /// <summary>
        /// Builds a virtual frame used only for layout: no frame ID, no image, an empty clip, and
        /// rectangles computed straight away from the index.
        /// </summary>
        public AnimationFrame(int indx, Guid track)
        {
            index = indx;
            videoTrackID = track;
            isVirtual = true;
            clipID = Guid.Empty;
            imageFormt = ImageFormat.Png;
            UpdateRects();
        }

        /// <summary>
        /// Makes a shallow copy: the thumbnail, chroma engine and vector layer are the same objects
        /// as in this frame, and only the selection image is duplicated.
        /// </summary>
        public AnimationFrame Clone()
        {
            // The constructor takes a new frame ID, which is overwritten below, so the clone keeps
            // this frame's ID.
            AnimationFrame newFrame = new AnimationFrame(videoTrackID);
            newFrame.FrameImage = this.FrameImage;
            newFrame.imageID = this.imageID;
            newFrame.frameState = this.frameState;
            newFrame.isCaptureImageAutoGen =this.isCaptureImageAutoGen;
            newFrame.clipID = this.clipID;
            newFrame.version = this.version;
            newFrame.imageFormt = this.imageFormt;
            newFrame.videoTrackID = videoTrackID;
            newFrame.hasDrawingLayer = this.hasDrawingLayer;
            newFrame.frameID = this.frameID;
            newFrame.overlayImageID = overlayImageID;
            // Assigning through the property re-points the shared engine's ParentFrame at the
            // clone.
            newFrame.theChromaEngine = this.theChromaEngine;
            newFrame.theVectorLayer = this.theVectorLayer;
            newFrame.drawingImageIsCopy = this.drawingImageIsCopy;
            newFrame.capturedImageIsCopy = this.capturedImageIsCopy;
            if (this.selectionImage != null)
            {
                newFrame.selectionImage = new Bitmap(this.selectionImage);
            }
            return newFrame;
            
        }

        /// <summary>
        /// Copies with the same frame ID, track and clip; the captured image is shared rather than
        /// duplicated.
        /// </summary>
        public AnimationFrame(AnimationFrame frameToCopy)
        {
            SetupFrameFromFrame(frameToCopy, frameToCopy.videoTrackID, frameToCopy.clipID, false, false);
        }

        /// <summary>
        /// Copies into a new track and clip with a fresh frame ID; createNewCapturedImage chooses
        /// between owning a copy of the captured files and sharing the source's.
        /// </summary>
        public AnimationFrame(AnimationFrame frameToCopy, Guid newVidTrackID, Guid newClipID, bool createNewCapturedImage)
        {
            SetupFrameFromFrame(frameToCopy, newVidTrackID, newClipID, true, createNewCapturedImage);
        }

        /// <summary>
        /// Builds this frame from frameToCopy, sharing or copying its files and cloning its chroma
        /// and vector state.
        /// </summary>
        private void SetupFrameFromFrame(AnimationFrame frameToCopy, Guid newVidTrackID, Guid newClipID, bool generateNewID, bool createNewCapturedImage)
        {
            frameState = frameToCopy.frameState;
            // Converts the source's files to PNG first; this rewrites the source frame's files on
            // disk.
            if (frameToCopy.ImageFormat != ImageFormat.Png)
            {
                frameToCopy.UpdateImageFormatToPNG();
            }
            if (generateNewID == true)
            {
                frameID = PrideNixProject.GetNextFrameID();
            }
            else
            {
                frameID = frameToCopy.frameID;
            }
            if (frameToCopy.HasCapturedImage == true)
            {
                // Sharing path: imageID is borrowed from the source and marked as a copy; files
                // are copied only when the source owns them and this frame's paths do not have
                // them yet.
                if (createNewCapturedImage == false)
                {
                    imageID = frameToCopy.ImageID;
                    capturedImageIsCopy = true;

                    if (frameToCopy.capturedImageIsCopy == false)
                    {
                        if (File.Exists(this.FullCapturedImagePath) == false && File.Exists(frameToCopy.FullCapturedImagePath) == true)
                        {
                            File.Copy(frameToCopy.FullCapturedImagePath, this.FullCapturedImagePath);
                        }
                        if (File.Exists(this.PreviewCaptureImagePath) == false && File.Exists(frameToCopy.PreviewCaptureImagePath) == true)
                        {
                            File.Copy(frameToCopy.PreviewCaptureImagePath, this.PreviewCaptureImagePath);
                        }
                        if (File.Exists(PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(this)) == false && File.Exists(PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(frameToCopy)) == true)
                        {
                            File.Copy(PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(frameToCopy), PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(this));
                        }
                    }
                }
                else
                {
                    capturedImageIsCopy = false;
                    imageID = frameID;
                    if (File.Exists(frameToCopy.FullCapturedImagePath) == true && File.Exists(this.FullCapturedImagePath) == false)
                    {
                        File.Copy(frameToCopy.FullCapturedImagePath, this.FullCapturedImagePath);
                    }
                    if (File.Exists(frameToCopy.PreviewCaptureImagePath) == true && File.Exists(this.PreviewCaptureImagePath) == false)
                    {
                        File.Copy(frameToCopy.PreviewCaptureImagePath, this.PreviewCaptureImagePath);
                    }
                    if (File.Exists(PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(frameToCopy)) && File.Exists(PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(this)) == false)
                    {
                        File.Copy(PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(frameToCopy), PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(this));
                    }
                }
            }

            // The overlay is always shared, never duplicated at once: GetDrawingLayer or
            // CopyDrawingLayer give this frame its own overlay files before it is edited.
            if (frameToCopy.HasDrawingLayer == true)
            {
                overlayImageID = frameToCopy.overlayImageID;
                drawingImageIsCopy = true;
                
                if (File.Exists(frameToCopy.FullOverlayImagePath) == true && File.Exists(this.FullOverlayImagePath) == false)
                {
                    File.Copy(frameToCopy.FullOverlayImagePath, this.FullOverlayImagePath);
                }
                if (File.Exists(frameToCopy.PreviewOverlayImagePath) == true && File.Exists(this.PreviewOverlayImagePath) == false)
                {
                    File.Copy(frameToCopy.PreviewOverlayImagePath, this.PreviewOverlayImagePath);
                }
            }

            hasVectorLayer = frameToCopy.hasVectorLayer;
            // The vector layer is cloned before the source's selections are cleared, so the copy
            // carries the source's selection state.
            if (frameToCopy.hasVectorLayer == true)
            {
                this.theVectorLayer = Utilities.Clone<VectorLayer>(frameToCopy.theVectorLayer);
                frameToCopy.theVectorLayer.ClearAllSelections();
            }

            clipID = newClipID;
            videoTrackID = newVidTrackID;
            // The thumbnail instance is shared with the source rather than redrawn.
            FrameImage = frameToCopy.FrameImage;
            imageFormt = frameToCopy.imageFormt;
            hasDrawingLayer = frameToCopy.HasDrawingLayer;
            isCaptureImageAutoGen = frameToCopy.HasAutoGenCaptureImage;
            importedImageOrginFilename = frameToCopy.ImportedImageOrginalFilename;
            // The engine is deep-cloned and re-parented so chroma edits on one frame do not reach
            // the other.
            if (frameToCopy.theChromaEngine != null)
            {
                theChromaEngine = Utilities.Clone<ChromaEngine>(frameToCopy.theChromaEngine);
                theChromaEngine.ParentFrame = this;
                
            }
        }

        #region Paths

        /// <summary>
        /// Path resolution is left to the project. Code in this class reads these paths before and
        /// after changing imageID or overlayImageID, relying on them to move with those IDs.
        /// </summary>
        public string FullCapturedImagePath
        {
            get
            {
                return PrideNixProject.theProject.GetFullImagePathFromFrame(this);
            }
        }

        public string PreviewCaptureImagePath
        {
            get
            {
                return PrideNixProject.theProject.GetPreviewImagePathFromFrame(this);
            }
        }

        public string FullOverlayImagePath
        {
            get
            {
                return PrideNixProject. theProject.GetFullOverlayImagePathFromFrame(this);
            }
        }

        public string PreviewOverlayImagePath
        {
            get
            {
                return PrideNixProject.theProject.GetPreviewOverlayImagePathFromFrame(this);
            }
        }
        #endregion


        #region Misc properties

        public bool IsVirtual
        {
            get
            {
                return isVirtual;
            }
        }

        /// <summary>
        /// Only two extensions exist: PNG reports "png" and every other format reports "jpg".
        /// </summary>
        public string Ext
        {
            get
            {
                if (imageFormt == ImageFormat.Png)
                {
                    return "png";
                }

                return "jpg";
            }
        }

        public ImageFormat ImageFormat
        {
            get
            {
                return imageFormt;
            }
        }

        /// <summary>
        /// Returns at once for PNG frames; otherwise rewrites the captured, preview and, if
        /// present, chroma backup images as 32bpp PNG.
        /// </summary>
        public void UpdateImageFormatToPNG()
        {
            if (imageFormt == ImageFormat.Png)
            {
                return;
            }

            // Images are loaded before imageFormt changes and written afterwards through the same
            // path properties, so reads use the old format and writes the new one.
            Image captureImage = ZuGraphics.LoadImage(this.FullCapturedImagePath);
            Image previewImage = ZuGraphics.LoadImage(this.PreviewCaptureImagePath);
            String backupImgPath = PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(this);
            Image backupImage = null;
            if (File.Exists(backupImgPath))
            {
                backupImage = ZuGraphics.LoadImage(backupImgPath);
            }

            imageFormt = ImageFormat.Png;

            captureImage = (Bitmap)ZuPixelWriter.MakeImage32BPP(captureImage);
            previewImage = (Bitmap)ZuPixelWriter.MakeImage32BPP(previewImage);
            if (backupImage!= null)
            {
                backupImage = (Bitmap)ZuPixelWriter.MakeImage32BPP(backupImage);
            }
            ZuGraphics.NonLockingSave(captureImage, this.FullCapturedImagePath, imageFormt);
            ZuGraphics.NonLockingSave(previewImage, this.PreviewCaptureImagePath, imageFormt);
            if (backupImage != null)
            {
                ZuGraphics.NonLockingSave(backupImage, PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(this), imageFormt);
            }

            captureImage.Dispose();
            previewImage.Dispose();
            if (backupImage != null)
            {
                backupImage.Dispose();
            }
        }

        #endregion

        #region Getters and setters

        internal FrameVisibleState FrameState
        {
            get
            {
                return frameState;
            }
            set
            {
                frameState = value;
            }
        }

        /// <summary>
        /// Four of the states count as hidden; Visible and both Duplicated states are shown.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                return (frameState == FrameVisibleState.UserHidden || frameState == FrameVisibleState.HiddenForClipSpeed || FrameState == FrameVisibleState.HiddenForCut || frameState == FrameVisibleState.HiddenForClipTrim);
            }
        }

        public bool HasAutoGenCaptureImage
        {
            get
            {
                return isCaptureImageAutoGen;
            }
        }

        public int FrameID
        {
            get
            {
                return frameID;
            }
        }

        public int ImageID
        {
            get
            {
                return imageID;
            }
        }

        public int OverlayImageID
        {
            get
            {
                return overlayImageID;
            }
        }

        /// <summary>
        /// True only when there is no captured image, no drawing layer and no vector layer;
        /// CopyDrawingLayer uses it to let an empty frame adopt the source's clip.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return ImageID == -1 && hasDrawingLayer == false && hasVectorLayer == false;
            }
        }

        /// <summary>
        /// Decided by imageID alone, not by whether the file exists.
        /// </summary>
        public bool HasCapturedImage
        {
            get
            {
                return ImageID != -1;
            }
        }

        public bool CapturedImageIsCopy
        {
            get
            {
                return capturedImageIsCopy;
            }
        }

        public bool DrawingImageIsCopy
        {
            get
            {
                return drawingImageIsCopy;
            }
        }

        public Guid ClipID
        {
            get
            {
                return clipID;
            }
        }

        public Guid VideoTrackID
        {
            get
            {
                return videoTrackID;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        [Obsolete("use Index",false)]
        public int GetIndex()
        {
            return index;
        }

        public int Position
        {
            get
            {
                return position;
            }
        }

        [Obsolete("use Position", false)]
        public int GetPosition()
        {
            return position;
        }

        public double Version
        {
            get
            {
                return version;
            }
        }

        internal void SetIndex(int indx)
        {
            index = indx;
        }

        internal void SetImageID(int id)
        {
            imageID = id;
        }

        internal void SetOverlayImageID(int id)
        {
            overlayImageID = id;
        }

        public void SetClipID(Guid id)
        {
            clipID = id;
        }

        internal void SetVideoTrackID(Guid id)
        {
            videoTrackID = id;
        }

        public void SetCaptureImageAutoGen(bool blank)
        {
            isCaptureImageAutoGen = blank;
        }

        /// <summary>
        /// Only hides: passing false leaves the state unchanged, so Show is the way back to
        /// Visible.
        /// </summary>
        public void SetIsHidden(bool hidden)
        {
            if (hidden == true)
            {
                frameState = FrameVisibleState.UserHidden;
            }
        }

        internal void SetPosition(int pos)
        {
            position = pos;
        }

        internal void Hide()
        {
            frameState = FrameVisibleState.UserHidden;
        }

        internal void Show()
        {
            frameState = FrameVisibleState.Visible;
        }

        #endregion

        /// <summary>
        /// Disposes and drops both per-frame image caches so the next draw reloads from disk; call
        /// it after any file under this frame's paths changes.
        /// </summary>
        internal void ClearImageCaches()
        {
            if (_cachedCapturedImage != null)
            {
                _cachedCapturedImage.Dispose();
            }
            if (_cachedOverlayImage != null)
            {
                _cachedOverlayImage.Dispose();
            }

            _cachedOverlayImage = null;
            _cachedCapturedImage = null;
        }

        /// <summary>
        /// Per-frame decoded images reused by DrawFrameBitmap for non-preview draws; read and
        /// replaced under DrawFrameLocker.
        /// </summary>
        private Image _cachedCapturedImage = null;
        private Image _cachedOverlayImage = null;
        /// <summary>
        /// Writes the full image as PNG under this frame's path, then a preview at the project's
        /// preview size, then the thumbnail.
        /// </summary>
        private void SaveImage(Image fullImage, bool disposeImage)
        {
            imageFormt = ImageFormat.Png;
            ZuGraphics.NonLockingSave(fullImage, FullCapturedImagePath, imageFormt);
            Size sz = PrideNixProject.theProject.PreviewFrameSize;
            // The preview keeps the source pixel format and is drawn through ScaleSourceRect with
            // the project's resize mode.
            Bitmap previewImage = new Bitmap(sz.Width, sz.Height, fullImage.PixelFormat);
            Graphics g = Graphics.FromImage(previewImage);

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            Rectangle rect = new Rectangle(0, 0, previewImage.Width, previewImage.Height);


            g.DrawImage(fullImage,rect,ZuGraphics.ScaleSourceRect(rect, rect, fullImage.Size, PrideNixProject.theProject.ImageResizeMode), GraphicsUnit.Pixel);

            // The source is disposed only after both the full save and the preview drawing have
            // used it.
            if (disposeImage == true)
            {
                fullImage.Dispose();
            }

            ZuGraphics.NonLockingSave(previewImage, PreviewCaptureImagePath, System.Drawing.Imaging.ImageFormat.Png);
            // The thumbnail is made before the preview bitmap is disposed below.
            LoadThumbnailImage(previewImage);

            previewImage.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// Returns a newly loaded bitmap that the caller must dispose, or null when the preview
        /// file is missing.
        /// </summary>
        public Bitmap GetPreviewCapturedImage()
        {
            if (File.Exists(PreviewCaptureImagePath) == true)
            {
                return (Bitmap)ZuGraphics.LoadImage(PreviewCaptureImagePath);
            }
            return null;
        }

        /// <summary>
        /// Same contract as GetPreviewCapturedImage but for the full-size captured file.
        /// </summary>
        public Bitmap GetCapturedImage()
        {

            if (File.Exists(FullCapturedImagePath) == true)
            {
                return (Bitmap)ZuGraphics.LoadImage(FullCapturedImagePath);
            }
            return null;

        }

        /// <summary>
        /// Selects which files DrawFrameBitmap reads and how far it composites.
        /// </summary>
        public enum FrameImageType
        {
            Preview,
            Production,
            CreatePreview,
            CapturedProductionOnly,
            LiveDrawing,
            LiveChroma,
            LiveVector,
            OutputProduction
        }

        internal enum FrameVisibleState
        {
            Visible,
            UserHidden,
            HiddenForClipSpeed,
            DuplicatedForClipSpeed,
            HiddenForCut,
            HiddenForClipTrim,
            DuplicatedForClipTrim
        }

        /// <summary>
        /// One lock per frame, guarding the two cached images against concurrent draws.
        /// </summary>
        private object DrawFrameLocker = new Object();

        /// <summary>
        /// Uses the project's transparency value for this frame.
        /// </summary>
        public void DrawFrameBitmap(Graphics gg, Rectangle destRect, Rectangle sourceRect, FrameImageType imageType)
        {
            float trans = PrideNixProject.theProject.GetFrameTransparencyValue(this);
            DrawFrameBitmap(gg, destRect, sourceRect, imageType, trans);
        }

        /// <summary>
        /// Draws the captured or live chroma image, then the overlay or live drawing, then the
        /// vector layer, then applies transparency and the project fade.
        /// </summary>
        public void DrawFrameBitmap(Graphics gg, Rectangle destRect, Rectangle sourceRect, FrameImageType imageType, float trans)
        {
            Graphics tempGraphics = null;
            Bitmap imageWithTrans = null;
            System.Drawing.Imaging.ImageAttributes ia = null;
            // Below full opacity the layers are drawn into an offscreen bitmap the size of
            // destRect and composited once at the end, so overlapping layers fade as one picture.
            if (trans < 1)
            {
                imageWithTrans = new Bitmap(destRect.Width, destRect.Height, gg);
                tempGraphics = Graphics.FromImage(imageWithTrans);

                // Identity colour matrix except the alpha scale: with trans 0.5 a pixel of alpha
                // 255 is drawn at about 128.
                float[][] matrixItems ={new float[] {1, 0, 0, 0, 0},
                                        new float[] {0, 1, 0, 0, 0},
                                        new float[] {0, 0, 1, 0, 0},
                                        new float[] {0, 0, 0, trans, 0},
                                        new float[] {0, 0, 0, 0, 1}};
                System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix(matrixItems);
                ia = new System.Drawing.Imaging.ImageAttributes();
                ia.SetColorMatrix(colorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
            }
            else
            {
                tempGraphics = gg;
            }

            string picturePath = null;
            switch (imageType)
            {
                case FrameImageType.Preview:
                    picturePath = PreviewCaptureImagePath;
                    break;
                case FrameImageType.Production:
                    picturePath = FullCapturedImagePath;
                    break;
                case FrameImageType.CapturedProductionOnly:
                    picturePath = FullCapturedImagePath;
                    break;
                case FrameImageType.LiveDrawing:
                    picturePath = FullCapturedImagePath;
                    break;
                case FrameImageType.LiveChroma:
                    picturePath = FullCapturedImagePath;
                    break;
                case FrameImageType.LiveVector:
                    picturePath = PreviewCaptureImagePath;
                    break;
                // Types without a case leave picturePath null, File.Exists(null) is false, and so
                // no captured image is drawn for them.
                default:
                    break;
            }

            // While chroma is running, the engine draws its live image in place of the captured
            // file.
            if (InChromaMode == true && theChromaEngine.ValidImage == true)
            {
                theChromaEngine.DrawTheImage(tempGraphics, destRect, sourceRect, PrideNixProject.theProject.ImageResizeMode);
                
            }
            else
            {
                lock (DrawFrameLocker)
                {
                    // Preview draws never keep a cache: any cached image is dropped before and
                    // after, so each preview reloads its file.
                    if (imageType == FrameImageType.Preview && _cachedCapturedImage != null)
                    {
                        _cachedCapturedImage.Dispose();
                        _cachedCapturedImage = null;
                    }

                    if (_cachedCapturedImage == null && File.Exists(picturePath) == true)
                    {
                        _cachedCapturedImage = ZuGraphics.LoadImage(picturePath);
                        // For a whole-image draw into a smaller live target the image is shrunk
                        // once and that smaller copy is cached; for example a 1920x1080 file drawn
                        // into 640x480 is cached at 640x480, so later live redraws skip the large
                        // rescale.
                        if (sourceRect == destRect && _cachedCapturedImage.Size != destRect.Size)
                        {
                            if (imageType == FrameImageType.LiveDrawing || imageType == FrameImageType.LiveChroma)
                            {
                                if (_cachedCapturedImage.Size.Width > destRect.Width)
                                {
                                    Bitmap img = new Bitmap(destRect.Width, destRect.Height);
                                    Graphics gt = Graphics.FromImage(img);

                                    gt.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                                    gt.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                                    gt.DrawImage(_cachedCapturedImage, destRect, ZuGraphics.ScaleSourceRect(sourceRect, destRect, _cachedCapturedImage.Size, PrideNixProject.theProject.ImageResizeMode), GraphicsUnit.Pixel);

                                    _cachedCapturedImage.Dispose();
                                    gt.Dispose();
                                    _cachedCapturedImage = img;
                                }
                            }
                        }
                    }

                    if (_cachedCapturedImage != null)
                    {
                        // Preview draws keep the caller's quality settings, while other types
                        // force high-quality bicubic scaling.
                        if (imageType != FrameImageType.Preview)
                        {
                            tempGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            tempGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        }

                        Rectangle srcRect = ZuGraphics.ScaleSourceRect(sourceRect, destRect, _cachedCapturedImage.Size, PrideNixProject.theProject.ImageResizeMode);

                        tempGraphics.DrawImage(_cachedCapturedImage, destRect, srcRect, GraphicsUnit.Pixel);
                    }

                    if (imageType == FrameImageType.Preview && _cachedCapturedImage != null)
                    {
                        _cachedCapturedImage.Dispose();
                        _cachedCapturedImage = null;
                    }
                }
            }
            // Returns before the overlay, vector, transparency and fade steps;
            // RecreateCapturePreviewImage passes full opacity and relies on this to get the
            // captured layer alone.
            if (imageType == FrameImageType.CapturedProductionOnly)
            {
                return;
            }

            // A live drawing session is drawn from memory, in place of the saved overlay files.
            if (InDrawingMode == true)
            {
                theDrawingLayer.DrawTheImage(tempGraphics, destRect, sourceRect, PrideNixProject.theProject.ImageResizeMode);
                
            }
            else
            {
                if (hasDrawingLayer == true)
                {
                    string overlayPath = null;
                    switch (imageType)
                    {
                        case FrameImageType.Preview:
                            overlayPath = PreviewOverlayImagePath;
                            break;
                        case FrameImageType.Production:
                            overlayPath = FullOverlayImagePath;
                            break;
                        case FrameImageType.LiveDrawing:
                            overlayPath = FullOverlayImagePath;
                            break;
                        case FrameImageType.LiveChroma:
                            overlayPath = FullOverlayImagePath;
                            break;
                        case FrameImageType.LiveVector:
                            overlayPath = PreviewOverlayImagePath;
                            break;
                        default:
                            break;
                    }

                    lock (DrawFrameLocker)
                    {

                        // A non-preview overlay stays cached until ClearImageCaches; preview draws
                        // drop it after use, like the captured image.
                        if (_cachedOverlayImage == null && File.Exists(overlayPath) == true)
                        {
                            _cachedOverlayImage = ZuGraphics.LoadImage(overlayPath);
                        }

                        if (_cachedOverlayImage != null)
                        {
                            tempGraphics.DrawImage(_cachedOverlayImage, destRect, ZuGraphics.ScaleSourceRect(sourceRect, destRect, _cachedOverlayImage.Size, PrideNixProject.theProject.ImageResizeMode), GraphicsUnit.Pixel);
                        }
                        if (imageType == FrameImageType.Preview && _cachedOverlayImage != null)
                        {
                            _cachedOverlayImage.Dispose();
                            _cachedOverlayImage = null;
                        }
                    }
                }
            }

            // The vector image is generated at the destination size on every call rather than
            // cached.
            if (this.InVectorMode == true || hasVectorLayer == true)
            {
                if (theVectorLayer != null)
                {

                    Image vectorImage = theVectorLayer.GetVectorImage(destRect.Size);
                    tempGraphics.DrawImage(vectorImage, destRect, ZuGraphics.ScaleSourceRect(sourceRect, destRect, vectorImage.Size, PrideNixProject.theProject.ImageResizeMode), GraphicsUnit.Pixel);
                }
                else
                {
                    // A missing layer is only allowed when the frame does not claim to have one.
                    Debug.Assert(hasVectorLayer == false);
                }
            }


            // Disposes the offscreen graphics, not the caller's gg, before blending the offscreen
            // picture through the alpha matrix.
            if (trans < 1)
            {
                tempGraphics.Dispose();
                gg.DrawImage(imageWithTrans, destRect, destRect.X, destRect.Y, destRect.Width, destRect.Height, GraphicsUnit.Pixel, ia);
                ia.Dispose();
                imageWithTrans.Dispose();

                
            }
            // Fade is applied straight to the caller's graphics after any transparency
            // compositing.
            PrideNixProject.theProject.ApplyFade(this, gg, destRect.Size, false);
        }


        /// <summary>
        /// Regenerates the preview file from the captured image only, without overlay or vectors,
        /// at desiredSize, and updates the thumbnail from it.
        /// </summary>
        public void RecreateCapturePreviewImage(Size desiredSize)
        {

            // Caches are cleared first so the draw reads the current captured file and not a stale
            // decoded copy.
            ClearImageCaches();

            Bitmap previewImage = new Bitmap(desiredSize.Width, desiredSize.Height);
            Graphics g = Graphics.FromImage(previewImage);
            Rectangle destRect = new Rectangle(0, 0, desiredSize.Width, desiredSize.Height);

            DrawFrameBitmap(g, destRect, destRect, FrameImageType.CapturedProductionOnly, 1.0F);
            
            

            if (previewImage.Width == desiredSize.Width && previewImage.Height == desiredSize.Height)
            {

                // Save errors are logged rather than thrown, leaving the old preview file and
                // thumbnail in place.
                try
                {
                    previewImage.Save(this.PreviewCaptureImagePath, imageFormt);
                    this.LoadThumbnailImage(previewImage);

                }
                catch (Exception ex)
                {

                    ErrorLogging.ErrorLog.LogError(ex, "Recreate Capture Preview");
                }
                previewImage.Dispose();
            }
            else
            {
                Bitmap bigPreviewImage = new Bitmap(desiredSize.Width, desiredSize.Height, previewImage.PixelFormat);
                Graphics brg = Graphics.FromImage(bigPreviewImage);
                brg.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                brg.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                brg.DrawImage(previewImage, 0, 0, bigPreviewImage.Width, bigPreviewImage.Height);

                previewImage.Dispose();
                bigPreviewImage.Save(this.PreviewCaptureImagePath, imageFormt);
                LoadThumbnailImage(bigPreviewImage);
                bigPreviewImage.Dispose();
                brg.Dispose();
            }

            // The draw above cached the full-size captured image, so the cache is cleared again to
            // keep later draws from reusing it.
            ClearImageCaches();
        }

        #region Drawing and Layout

        /// <summary>
        /// Layout fields filled by SetupRects, in timeline coordinates.
        /// </summary>
        public RectangleF ImageRect;
        public RectangleF BorderRect;
        /// <summary>
        /// Current thumbnail, usually the instance held in ThumbImageCache and possibly shared with
        /// copies and clones; only ClearThumbImagesCache disposes cache entries.
        /// </summary>
        public Image FrameImage;
        /// <summary>
        /// Disposed only by Dispose(true).
        /// </summary>
        public Bitmap DraggingImage;
        public bool Selected;
        public bool bContextShown;

        /// <summary>
        /// Sits 2 pixels below the border top at the image size.
        /// </summary>
        public RectangleF ZoomedOutRect
        {
            get
            {
                return new RectangleF(BorderRect.Left, BorderRect.Top + 2.0F, ImageRect.Width, ImageRect.Height);
            }
        }

        public enum TimeLineState
        {
            ZoomedIn,
            ZoomedOut
        };

        /// <summary>
        /// For example, a frame width of 100 is ZoomedIn; width 29.33 (scale 20) is ZoomedOut.
        /// </summary>
        public static TimeLineState TimeLineZoom
        {
            get
            {
                if (mBorderlessFrameWidth > AnimationFrame.TLSSwitch)
                {
                    return TimeLineState.ZoomedIn;
                }

                return TimeLineState.ZoomedOut;
            }
        }

        /// <summary>
        /// Track height less 8 pixels of padding, so a 90-pixel track gives 82; falls back to 50
        /// when the track ID is not found.
        /// </summary>
        public int Height
        {
            get
            {
                if (PrideNixProject.theProject.VideoTrackIndxFromID(videoTrackID)!=-1)
                {
                    return PrideNixProject.theProject.HeightOfVideoTrackByID(this.VideoTrackID)-(VBorder*2);
                }
                else
                {
                    return 50;
                }
            }
        }

        public static float HBorder
        {
            get
            {
                return hborder;
            }
        }

        /// <summary>
        /// With width 100 and border 4, each frame takes 108 pixels, so index 3 starts at 324.
        /// </summary>
        public static float FrameLeftEdge(int indx)
        {
            return ((mBorderlessFrameWidth + (InitalXOffset + (HBorder * 2))) * indx) + InitalXOffset;
        }

        public static float FrameWidth
        {
            get
            {
                return mBorderlessFrameWidth + (HBorder * 2);
            }
        }


        /// <summary>
        /// A struct, so ArrayList.Remove matches entries by equal field values: the same ID string
        /// and the same image reference.
        /// </summary>
        struct ImageInfo
        {
            public Image FrameImage;
            public String ThumbnailID;
        };

        /// <summary>
        /// Static thumbnail store shared by all frames and keyed by ThumbnailID, so frames with the
        /// same ID share one image.
        /// </summary>
        static ArrayList ThumbImageCache = new ArrayList();

        /// <summary>
        /// Linear scan returning the first image with a matching ID, or null.
        /// </summary>
        public static Image FindExistingThumbnailImage(String ThumbnailID)
        {
            foreach (ImageInfo ii in ThumbImageCache)
            {
                if (ii.ThumbnailID == ThumbnailID)
                {
                    return ii.FrameImage;
                }
            }
            return null;
        }



        public void LoadThumbnailImage()
        {
            LoadThumbnailImage(false);
        }

        /// <summary>
        /// With overrideCache false, a cached thumbnail for this ID is reused; otherwise, or if
        /// none is cached, a fresh 100x75 one is drawn from the preview files.
        /// </summary>
        public void LoadThumbnailImage(bool overrideCache)
        {
            ClearImageCaches();
            loadedImagePath = PreviewCaptureImagePath;
            if (overrideCache == false)
            {
                FrameImage = FindExistingThumbnailImage(ThumbnailID);
            }
            if (FrameImage == null || overrideCache == true)
            {
                Bitmap tbit = new Bitmap(AnimationFrame.tlThumbnailWidth, AnimationFrame.tlThumbnailHeight);
                Graphics tg = Graphics.FromImage(tbit);
                // Drawn at full opacity, so the frame's transparency is not baked into the
                // thumbnail, though the project fade still is.
                DrawFrameBitmap(tg, new Rectangle(Point.Empty, tbit.Size), new Rectangle(Point.Empty, tbit.Size), AnimationFrame.FrameImageType.Preview, 1.0F);
                tg.Dispose();

                // tbit is already 100x75, so it is cached as-is and must not be disposed here.
                LoadThumbnailImage(tbit);
            }
        }

        /// <summary>
        /// For example, ImageID 12 gives "12"; with a drawing layer and frameID 40 it gives
        /// "12_40", so frames sharing a captured image but drawn on separately get separate
        /// thumbnails.
        /// </summary>
        public String ThumbnailID
        {
            get
            {
                String rv = ImageID.ToString();
                if (hasDrawingLayer)
                {
                    rv = rv + "_" + frameID.ToString();
                }
                return rv;
            }
        }

        /// <summary>
        /// Replaces the cache entry for this frame's ThumbnailID with orignalImage, or removes it
        /// when given null.
        /// </summary>
        public void LoadThumbnailImage(Image orignalImage)
        {
            ImageInfo ni;
            bool foundExisting = false;
            ImageInfo existing = new ImageInfo();

            // The loop does not break, so with duplicate IDs the last match is the one replaced.
            foreach (ImageInfo ii in ThumbImageCache)
            {
                if (ii.ThumbnailID == ThumbnailID)
                {
                    existing = ii;
                    foundExisting = true;
                }
            }

            ni.ThumbnailID = ThumbnailID;

            if (orignalImage != null)
            {
                // Other sizes are redrawn into a new 32bpp bitmap; an exact-size image is cached
                // as the same instance, tying its lifetime to the cache.
                if (orignalImage.Width != AnimationFrame.tlThumbnailWidth || orignalImage.Height != AnimationFrame.tlThumbnailHeight)
                {
                    Bitmap newBitmap = new Bitmap(AnimationFrame.tlThumbnailWidth, AnimationFrame.tlThumbnailHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    Graphics gfx = Graphics.FromImage(newBitmap);

                    gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    gfx.DrawImage(orignalImage, 0, 0, newBitmap.Width, newBitmap.Height);

                    ni.FrameImage = newBitmap;

                    
                    gfx.Dispose();
                }
                else
                {
                    ni.FrameImage = orignalImage;
                }
                
                // The old entry is removed without disposing its image, since other frames may
                // still hold it as FrameImage.
                if (foundExisting)
                {
                    ThumbImageCache.Remove(existing);
                }
                ThumbImageCache.Add(ni);
                FrameImage = ni.FrameImage;
            }
            else
            {
                if (foundExisting)
                {
                    ThumbImageCache.Remove(existing);
                }
                FrameImage = null;
            }
        }


        /// <summary>
        /// Skips reloading when the preview path has not changed since the last load, which happens
        /// when imageID and the frame's path inputs are unchanged.
        /// </summary>
        public void RefreshImage()
        {
            if (loadedImagePath == PreviewCaptureImagePath)
            {
                return;
            }

            this.LoadThumbnailImage();
        }

        public void Dispose(bool disposeDraggedImage)
        {
            if (disposeDraggedImage && DraggingImage != null)
            {
                DraggingImage.Dispose();
            }
            ClearImageCaches();
        }
        #endregion

        #region Layout properties
        private void SetupRects()
        {
            SetupRects(this.Index);
        }

        /// <summary>
        /// Does nothing without a loaded project.
        /// </summary>
        private void SetupRects(int displayIndx)
        {
            if (PrideNixProject.theProject==null)
            {
                return;
            }
            float w = mBorderlessFrameWidth;
            // With width 100 and border 4, display index 2 gives left = 108 * 2 + 4 = 220;
            // ImageRect starts 4 pixels below the track top, and BorderRect starts at 216 and is
            // 108 wide and 8 taller.
            float left = ((mBorderlessFrameWidth + (InitalXOffset + (HBorder * 2))) * displayIndx) + InitalXOffset + HBorder;
            int tIndx = PrideNixProject.theProject.VideoTrackIndxFromID(VideoTrackID);
            ImageRect = new RectangleF(left, PrideNixProject.theProject.TopOfVideoTrack(tIndx) + VBorder, w, Height);
            BorderRect = new RectangleF(ImageRect.Left - HBorder, PrideNixProject.theProject.TopOfVideoTrack(tIndx), ImageRect.Width + HBorder * 2, ImageRect.Height + VBorder * 2);
        }

        public static float ZoomAdjustmentFactor
        {
            get
            {
                return 420.01F;
            }
        }

        /// <summary>
        /// Write-only: scale 50 gives width 50 and border 2, while scale 20 gives width ≈ 29.33 and
        /// border ≈ 1.17. Existing rectangles are not moved until UpdateRects runs.
        /// </summary>
        public static int TimeLineScale
        {
            set
            {
                if (value > TLSSwitch)
                {
                    mBorderlessFrameWidth = value;
                }
                else
                {
                    mBorderlessFrameWidth = (value + ZoomAdjustmentFactor) / ZoomedOutZoomGradient;
                }
                hborder = mBorderlessFrameWidth / 25.0F;
            }
        }

        /// <summary>
        /// Inverts the zoomed-out mapping: a minimum frame width of 29.334 gives 29.334 * 15 -
        /// 420.01 ≈ 20.
        /// </summary>
        public static float MaximumZoomFromMinFrameSize(float minFrameSize)
        {
            return (minFrameSize * ZoomedOutZoomGradient) - ZoomAdjustmentFactor;
        }

        public void UpdateRects()
        {
            SetupRects();
        }
        #endregion
		#region IComparable Members

		/// <summary>
		/// Orders frames by Position only; null or any non-frame argument throws ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is AnimationFrame)
			{
				AnimationFrame frame = (AnimationFrame) obj;
				return this.Position.CompareTo(frame.Position);
			}
			throw new ArgumentException("Object is not a AnimationFrame");
		}

		#endregion

		#region Cleanup
        /// <summary>
        /// Disposes every cached thumbnail, which leaves frames' FrameImage references pointing at
        /// disposed images until they are reloaded.
        /// </summary>
        public static void ClearThumbImagesCache()
        {
            foreach (ImageInfo ii in ThumbImageCache)
            {
                ii.FrameImage.Dispose();
            }
            ThumbImageCache.Clear();
        }
        #endregion

		#region Drawing Layer

        public bool HasDrawingLayer
        {
            get
            {
                return hasDrawingLayer;
            }
            internal set
            {
                hasDrawingLayer = value;
            }

        }

		public bool InDrawingMode{
			get{
				return inDrawingMode;
			}
		}

        public void StopDrawingMode()
        {
            StopDrawingMode(false, false);
        }
		/// <summary>
		/// Ends a drawing session. The layer's Close() result decides whether the frame keeps its
		/// overlay, unless forceKeepDrawingLayer or a pending selection image forces it to stay.
		/// </summary>
		public void StopDrawingMode(bool forceKeepDrawingLayer, bool preventClipRebuild){
			inDrawingMode = false;
			if (theDrawingLayer != null){
                bool hadDrawingLayer = hasDrawingLayer;
				hasDrawingLayer = theDrawingLayer.Close();
                // A pending selection keeps the layer so a later CommitSelection still has a paint
                // layer to commit into.
                if (forceKeepDrawingLayer == true || selectionImage != null)
                {
                    hasDrawingLayer = true;
                }

                // Clips are rebuilt only when the frame has just lost a layer it had before this
                // call.
                if (!preventClipRebuild)
                {
                    if (hasDrawingLayer == false)
                    {
                        if (hadDrawingLayer == true)
                        {
                            PrideNixProject.theProject.RebuildFrameIndexesAndClips(this.videoTrackID);
                        }
                    }
                }
			}

			// Without a layer, the overlay files are deleted; deletion errors are logged and the
			// rest of the shutdown continues.
			if (hasDrawingLayer == false){
				try{
					if (File.Exists(FullOverlayImagePath)){
						File.Delete(FullOverlayImagePath);
					}
					if (File.Exists(PreviewOverlayImagePath)){
						File.Delete(PreviewOverlayImagePath);
					}
				}
				catch(Exception ex){
					ErrorLogging.ErrorLog.LogError(ex);
				}
			}

			// Runs with or without a live layer, so the next draw rereads the overlay files.
			ClearImageCaches();
			theDrawingLayer = null;

		}

        /// <summary>
        /// Always deletes the overlay files, but resets the flags only when a live layer exists.
        /// </summary>
        public void ClearDrawingLayer()
        {
            if (File.Exists(FullOverlayImagePath))
            {
                File.Delete(FullOverlayImagePath);
            }
            if (File.Exists(PreviewOverlayImagePath))
            {
                File.Delete(PreviewOverlayImagePath);
            }
            if (theDrawingLayer != null)
            {
                theDrawingLayer.ClearDrawingImage();
                hasDrawingLayer = false;
                inDrawingMode = false;	
            }

        }

		/// <summary>
		/// Does nothing without a live drawing layer.
		/// </summary>
		public void CommitDrawingLayer(){
			if (theDrawingLayer != null){
				theDrawingLayer.CommitToDisk();
			}
		}

        internal DrawingLayer GetDrawingLayer(bool drawinglayershouldalreadyexist, bool start)
		{
			//caller needs to stop the drawing and/or close the layer
			if (overlayImageID == -1)
			{
				overlayImageID = frameID;
			}
			// When the overlay is shared, this frame switches to its own ID and copies the shared
			// files over (overwriting) so edits leave the source frame untouched.
			if (drawingImageIsCopy == true)
			{
                string oldPath = FullOverlayImagePath;
				string oldPrevPath = PreviewOverlayImagePath;
				overlayImageID = frameID;

				drawingImageIsCopy = false;
                if (File.Exists(oldPath))
                {
                    File.Copy(oldPath, FullOverlayImagePath, true);
                }
                if (File.Exists(oldPrevPath))
                {
                    File.Copy(oldPrevPath, PreviewOverlayImagePath, true);
                }
			}
			// An open session's layer is reused; otherwise a new DrawingLayer is built, which also
			// replaces any layer left from a closed session.
			if (inDrawingMode == false || theDrawingLayer == null)
			{
				theDrawingLayer = new DrawingLayer(this, drawinglayershouldalreadyexist, start);
			}
			// Drawing mode starts only if the layer has a valid image, yet hasDrawingLayer is set
			// regardless.
			if (theDrawingLayer.ValidImage == true)
			{
				inDrawingMode = true;
			}
			hasDrawingLayer = true;
			return theDrawingLayer;
		}

        /// <summary>
        /// Null unless a live layer is drawing a shape.
        /// </summary>
        public System.Drawing.Drawing2D.GraphicsPath GetShapePath(int offset, Size displaySize)
        {
            if (theDrawingLayer != null && theDrawingLayer.DrawingShape == true)
            {
                return theDrawingLayer.GetShapePath(offset, displaySize);
            }
            return null;
        }

		/// <summary>
		/// Combines the source's overlay with this frame's overlay through ZuGraphics.OverlayImage
		/// rather than replacing it; the result is saved as the full overlay and a preview-size
		/// overlay.
		/// </summary>
		public void CopyDrawingLayer(AnimationFrame source)
		{
            if (source.hasDrawingLayer == false)
            {
                return;
            }
			// An empty frame takes on the source's clip.
			if (IsEmpty)
			{
				SetClipID(source.clipID);
			}
			if (overlayImageID == -1)
			{
				overlayImageID = frameID;
			}
			// Same copy-on-write as GetDrawingLayer, but only the full overlay is copied, and only
			// when the path really changed.
			if (drawingImageIsCopy == true)
			{
				string oldPath = FullOverlayImagePath;
				overlayImageID = frameID;
				drawingImageIsCopy = false;
				if (File.Exists(oldPath) && oldPath != FullOverlayImagePath)
				{
					File.Copy(oldPath, FullOverlayImagePath, true);
				}
			}
			
			Bitmap destBitmap = null;
			Bitmap souceBitmap = null;
            // A source with no overlay file is stood in for by a blank 32bpp bitmap at preview
            // size.
            if (File.Exists(source.FullOverlayImagePath))
            {
                souceBitmap = (Bitmap)ZuGraphics.LoadImage(source.FullOverlayImagePath);
            }
            else
            {
                Size sz = PrideNixProject.theProject.PreviewFrameSize;
                souceBitmap = new Bitmap(sz.Width, PrideNixProject.theProject.PreviewFrameSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            }
			// When this frame has no overlay yet, a blank one the size of the source bitmap is
			// used as the base.
			if (File.Exists(FullOverlayImagePath))
			{
				destBitmap = (Bitmap) ZuGraphics.LoadImage(FullOverlayImagePath);
			}
			else if (souceBitmap != null)
			{
				destBitmap = new Bitmap(souceBitmap.Width, souceBitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			}
			else
			{
                Size sz = PrideNixProject.theProject.PreviewFrameSize;
				destBitmap = new Bitmap(sz.Width, PrideNixProject.theProject.PreviewFrameSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			}

			ZuGraphics.OverlayImage(destBitmap, souceBitmap);
            
			destBitmap.Save(FullOverlayImagePath);

			destBitmap = (Bitmap) Utilities.ResizeImage(destBitmap, PrideNixProject.theProject.PreviewFrameSize);
			destBitmap.Save(PreviewOverlayImagePath);
			
			hasDrawingLayer = true;

			// The thumbnail is redrawn, bypassing the cache, so the merged overlay shows.
			LoadThumbnailImage(true);

			
		}

        #endregion

        #region Chroma Layer

        /// <summary>
        /// True only while an engine exists and is running; DrawFrameBitmap then draws the engine's
        /// image.
        /// </summary>
        public bool InChromaMode
        {
            get
            {
                return theChromaEngine != null && theChromaEngine.Running == true;
            }
        }

        /// <summary>
        /// Converts to PNG, breaks sharing of the captured files when starting, then creates or
        /// starts the engine as asked.
        /// </summary>
        internal ChromaEngine GetChromaEngine(bool start)
        {
            UpdateImageFormatToPNG();

            // Before chroma edits a shared captured image, the full, preview and backup files are
            // copied to this frame's own ID, overwriting, so the source frame keeps its pixels.
            if (start == true && capturedImageIsCopy == true)
            {
                string oldPath = FullCapturedImagePath;
				string oldPathPrev = PreviewCaptureImagePath;
				string oldPathBack = PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(this);
                if (theChromaEngine != null)
                {
                    theChromaEngine.ParentFrame = this;
                }
				imageID = frameID;
				capturedImageIsCopy = false;

                if (File.Exists(oldPath))
                {
                    File.Copy(oldPath, FullCapturedImagePath, true);
                }

                if (File.Exists(oldPathPrev))
                {
                    File.Copy(oldPathPrev, PreviewCaptureImagePath, true);
                }

                if (File.Exists(oldPathBack))
                {
                    File.Copy(oldPathBack, PrideNixProject.theProject.GetBackupChromaImagePathFromFrame(this), true);
                }


                capturedImageIsCopy = false;


                // The engine is stopped after the switch so the start below reopens it against
                // this frame's own files.
                if (theChromaEngine != null)
                {
                    theChromaEngine.Stop();
                }
            }


            // A stopped engine is restarted only when start is true; otherwise it is returned as
            // it is.
            if (theChromaEngine == null)
            {
                theChromaEngine = new ChromaEngine(this, start);
            }
            else if (theChromaEngine.Running == false)
            {

                if (start == true)
                {
                    theChromaEngine.Start();
                }
            }
            return theChromaEngine;
        }

        /// <summary>
        /// The engine is stopped with the preview size only when there is a captured image; the
        /// caches are cleared either way.
        /// </summary>
        public void StopChromaEngine()
        {
            if (theChromaEngine != null && HasCapturedImage)
            {
                theChromaEngine.Stop(PrideNixProject.theProject.PreviewFrameSize);
            }
            ClearImageCaches();

        }

		/// <summary>
		/// Runs automatic keying on a started (and unshared) engine, stops it, then rebuilds the
		/// preview and the thumbnail from the keyed image.
		/// </summary>
		public void AutoChroma(bool smooth){
			ChromaEngine chromaEngine = GetChromaEngine(true);

            chromaEngine.Smooth = smooth;

			chromaEngine.AutoChroma();
			StopChromaEngine();
            ClearImageCaches();
            RecreateCapturePreviewImage(PrideNixProject.theProject.PreviewFrameSize);
            LoadThumbnailImage(true);
		}

		/// <summary>
		/// Returns the engine's own list when there is an engine, otherwise a new empty list on
		/// each call.
		/// </summary>
		public List<ChromaKey> ChromaKeys{
			get{
				if (theChromaEngine != null)
				{
					return theChromaEngine.ChromaKeys;
				}
				return new List<ChromaKey>();
			}
		}


		/// <summary>
		/// Defaults to true when no engine exists.
		/// </summary>
		public bool SmoothChroma{
			get{
				if (theChromaEngine == null)
				{
					return true;
				}
				return theChromaEngine.Smooth;
			}
		}

		/// <summary>
		/// Needs captured images on both frames and an engine on the source; the source engine is
		/// cloned and applied to this frame's image, and the preview and thumbnail are rebuilt.
		/// </summary>
		public void CopyChromaLayer(AnimationFrame source){
			if (source.HasCapturedImage == false){
				return;
			}
			if (HasCapturedImage == false){
				return;
			}
			if (source.theChromaEngine == null){
				return;
			}

            theChromaEngine = Utilities.Clone<ChromaEngine>(source.theChromaEngine);
            theChromaEngine.Start();
            theChromaEngine.ApplyChroma();
            theChromaEngine.Stop();
            
            RecreateCapturePreviewImage(PrideNixProject.theProject.PreviewFrameSize);
            LoadThumbnailImage(true);
		}


		/// <summary>
		/// Copies keys and smoothing without running chroma; GetChromaEngine(false) creates an
		/// engine if none exists and converts the frame to PNG.
		/// </summary>
		internal void CopyChromaSettings(AnimationFrame source){
			ChromaEngine chromEngine = GetChromaEngine(false);
            chromEngine.SetChromaSettings(source.ChromaKeys.ToArray(), source.SmoothChroma);
		}
		


        #endregion

        #region VectorLayer

        /// <summary>
        /// Unlike the captured image and overlay, the vector layer is kept as an object and
        /// serialized with the frame.
        /// </summary>
        VectorLayer theVectorLayer = null;
        bool hasVectorLayer = false;
        public bool HasVectorLayer
        {
            get
            {
                return hasVectorLayer;
            }
            internal set
            {
                hasVectorLayer = value;
            }
        }

        bool inVectorMode = false;
        public bool InVectorMode
        {
            get
            {
                return inVectorMode;
            }
        }


        /// <summary>
        /// Enters vector mode on the first call, and sets the resize flag on every call.
        /// </summary>
        public VectorLayer GetVectorLayer(Size displaySize, bool inResizeMode)
        {
            if (InVectorMode == false)
            {
                StartVectorMode(displaySize);
            }
            theVectorLayer.InResizeMode = inResizeMode;
            return theVectorLayer;
        }

        /// <summary>
        /// Creates a layer or updates the existing one to the display size and the project's
        /// background colour, and marks the frame as having one.
        /// </summary>
        private void StartVectorMode(Size displaySize)
        {
            if (theVectorLayer == null) 
            {
                theVectorLayer = new VectorLayer(displaySize, PrideNixProject.theProject.DefaultBackgroundColour);
            }
            else
            {
                theVectorLayer.Update(displaySize, PrideNixProject.theProject.DefaultBackgroundColour);
            }
            inVectorMode = true;
            hasVectorLayer = true;
        }

        /// <summary>
        /// Clears only inVectorMode; the reference and hasVectorLayer stay set, so the layer is
        /// still drawn and serialized.
        /// </summary>
        public void EndVectorMode()
        {
            if (theVectorLayer != null)
            {
                theVectorLayer.Dispose();
            }
            inVectorMode = false;
        }

        /// <summary>
        /// Replaces this frame's layer with a deep clone of the source's, then clears the source's
        /// selections and redraws the thumbnail.
        /// </summary>
        public void CopyVectorLayer(AnimationFrame source)
        {
            if (source.HasVectorLayer == false)
            {
                return;
            }
            this.theVectorLayer = Utilities.Clone<VectorLayer>(source.theVectorLayer);
            hasVectorLayer = true;
            theVectorLayer.RecreateImages();
            source.theVectorLayer.ClearAllSelections();
            
            LoadThumbnailImage(true);
            
        }

        /// <summary>
        /// Replaces the layer with one read by BinaryFormatter through the project's binder,
        /// without changing hasVectorLayer; FileMode.Open throws if the file is missing.
        /// </summary>
        public void LoadVectorLayerFromFile(string filename)
        {

            using (Stream streamRead = File.Open(filename, FileMode.Open))
            {
                BinaryFormatter formatter = new BinaryFormatter { Binder = new ProjectSerializationBinder() };
                theVectorLayer =(VectorLayer)formatter.Deserialize(streamRead);
            }
           
        }

        public void RecreateVectorImages()
        {
            if (theVectorLayer != null)
            {
                theVectorLayer.RecreateImages();
            }
        }

        public void ClearAllVectorSelections()
        {
            if (theVectorLayer != null)
            {
                theVectorLayer.ClearAllSelections();
            }

        }
        #endregion
    }
}
