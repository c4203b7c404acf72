/* This is the base class for classes that use this dll to make image editior
   it provides methods for:
   Drawing with a Zu brush, cutting and copying sections of the image, committing a selection
*/

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace IxbeRix
{
    /// <summary>
    /// A general image editor base class
    /// </summary>
    public abstract class ImageEditorBase
    {
        protected Size baseImageSize;
        protected object ImageLocker = new object();

        /// <summary>
        /// While this is non-null, DrawTheImage draws nothing; it is set by
        /// StartUnSafeZuFastDrawMode and cleared by EndUnSafeZuFastDrawMode.
        /// </summary>
        ZuGraphics unSafeZuG;
        enum CutCopyClearMode
        {
            Cut,
            Copy,
            Clear
        }


        /// <summary>
        /// Gets Whether or not the image has been loaded
        /// </summary>
        public bool ValidImage
        {
            get
            {
                lock (ImageLocker)
                { return theImage != null; }
            }
        }

        protected abstract Bitmap theImage { get; set; }

        /// <summary>
        /// Gets the width and height of the full size image
        /// </summary>
        public Size FullSize
        {
            get { return baseImageSize; }
        }


        /// <summary>
        /// Determines if the image is presently loaded in memory.
        /// </summary>
        public bool Running
        {
            get
            {
                lock (ImageLocker)
                { return theImage != null; }
            }
        }

        /// <summary>
        /// Callers hold no lock; this takes ImageLocker so the bitmap is not drawn while a brush
        /// stroke is writing to it.
        /// </summary>
        public virtual void DrawTheImage(Graphics g, Rectangle destRect, Rectangle unScaledSourceRect, IxbeRix.ZuGraphics.ResizeImageMode resizeMode)
        {
            lock(ImageLocker) { 
                if (unSafeZuG == null) {
                    g.DrawImage(theImage, destRect, IxbeRix.ZuGraphics.ScaleSourceRect(unScaledSourceRect, destRect, theImage.Size, resizeMode), GraphicsUnit.Pixel);
                }
            }
        }


        /// <summary>
        /// Uses the selected brush to draw on the image at the pos i.e. an XY location on the image
        /// </summary>
        public virtual void DrawBrush(ZuBrush brush, Point pos)
        {
            lock (ImageLocker) {
            // Normal brushes go through a plain GDI+ Graphics; every other mode (Rubber, Replacer,
            // Magic) needs ZuGraphics.
            if (brush.Mode == ZuBrush.BrushMode.Normal)
            {
                Graphics g = Graphics.FromImage(theImage);
                ZuPixelWriter.DrawBrush(g, pos, brush);
                g.Dispose();
            }
            else
            {
                //linework and all other fancy brushes are supported here
                ZuGraphics g = ZuGraphics.FromImage(theImage);
                g.DrawBrush(brush, pos);
                g.Dispose();
            }
            }
        }

        /// <summary>
        /// Draws a fancy pencil line from the previous point to the requested point
        /// </summary>
        public virtual void DrawLine(ZuBrush brush, Point from, Point to)
        {
            lock (ImageLocker) {
            if (brush.Mode == ZuBrush.BrushMode.Normal)
            {
                Graphics g = Graphics.FromImage(theImage);
                ZuPixelWriter.DrawLine(g, from, to, brush);
                g.Dispose();
            }
            else
            {
                ZuGraphics g = ZuGraphics.FromImage(theImage);
                g.DrawLine(brush, from, to);
                g.Dispose();
            }
            }
        }

        /// <summary>
        /// None of the fast-draw methods take ImageLocker, and each call between Start and End
        /// assumes unSafeZuG is still set.
        /// </summary>
        public virtual void StartUnSafeZuFastDrawMode(ZuBrush brush)
        {
            unSafeZuG = ZuGraphics.FromImage(theImage);

        }

        public virtual void EndUnSafeZuFastDrawMode(ZuBrush brush)
        {
            // Throws if Start was never called, and calling End twice throws as well.
            unSafeZuG.Dispose();
            unSafeZuG = null;
        }

        public virtual void DrawLineUnSafeZuFastDrawMode(ZuBrush brush, Point from, Point to)
        {
            unSafeZuG.DrawLine(brush, from, to);
        }


        public virtual void DrawPointUnSafeZuFastDrawMode(ZuBrush brush, Point pos)
        {
            unSafeZuG.DrawBrush(brush, pos);
        }


        /// <summary>
        /// Deletes the portion of the image under the selection area
        /// </summary>
        /// <param name="SelectionPath">The path that determines the contour of the selection</param>
        /// <param name="DisplayedImageSize">The size of the image in the user interface</param>
        /// <param name="resizemode">The way the image is being scaled to fit the user interface's picturebox</param>
        /// <returns>Cut Selected part of the image to memory. Null if there is no valid image</returns>
        public virtual Image CutSelection(GraphicsPath SelectionPath, Size DisplayedImageSize, ZuGraphics.ResizeImageMode resizeMode)
        {
            return CutCopyClearSelection(SelectionPath, DisplayedImageSize, CutCopyClearMode.Cut, Color.Black, resizeMode);
        }

        /// <summary>
        /// Deletes the portion of the image under the selection area
        /// </summary>
        /// <param name="SelectionPath">The path that determines the contour of the selection</param>
        /// <param name="DisplayedImageSize">The size of the image in the user interface</param>
        /// <param name="resizemode">The way the image is being scaled to fit the user interface's picturebox</param>
        /// <returns>Cut Selected part of the image to memory. Null if there is no valid image</returns>
        public virtual Image CutSelection(GraphicsPath SelectionPath, Size DisplayedImageSize, Color BackgroundColor, ZuGraphics.ResizeImageMode resizeMode)
        {
            return CutCopyClearSelection(SelectionPath, DisplayedImageSize, CutCopyClearMode.Cut, BackgroundColor, resizeMode);
        }

        /// <summary>
        /// Copies the portion of the image under the selection area
        /// </summary>
        /// <param name="SelectionPath">The path that determines the contour of the selection</param>
        /// <param name="DisplayedImageSize">The size of the image in the user interface</param>
        /// <param name="resizemode">The way the image is being scaled to fit the user interface's picturebox</param>
        /// <returns>Copy Selected part of the image to memory. Null if there is no valid image</returns>
        public virtual Image CopySelection(GraphicsPath SelectionPath, Size DisplayedImageSize, ZuGraphics.ResizeImageMode resizeMode)
        {
            return CutCopyClearSelection(SelectionPath, DisplayedImageSize, CutCopyClearMode.Copy, Color.Black, resizeMode);
        }

        /// <summary>
        /// Clears the selection
        /// </summary>
        /// <param name="SelectionPath">The path that determines the contour of the selection</param>
        /// <param name="DisplayedImageSize">The size of the image in the user interface</param>
        /// <param name="resizemode">The way the image is being scaled to fit the user interface's picturebox</param>
        /// <returns>Cut Selected part of the image to memory</returns>
        public virtual Image ClearSelection(GraphicsPath SelectionPath, Size DisplayedImageSize, ZuGraphics.ResizeImageMode resizeMode)
        {
            return CutCopyClearSelection(SelectionPath, DisplayedImageSize, CutCopyClearMode.Clear, Color.Black, resizeMode);
        }

        //this method is used to cut copy or clear a selection path on a image with background Color
        private Image CutCopyClearSelection(GraphicsPath SelectionPath, Size DisplayedImageSize, CutCopyClearMode mode, Color BackgroundColor, ZuGraphics.ResizeImageMode resizeMode)
        {
            lock (ImageLocker) {
                if (theImage != null)
                {
                    //Transform the selectionpath to imagesized-pre-cut-selection graphics path
                    GraphicsPath imagePath = ScalePathToImage(SelectionPath, DisplayedImageSize, resizeMode);
                    if (imagePath == null)
                        return null;
                    //Get the rectangle of the selection path
                    RectangleF selectionRec = imagePath.GetBounds();
                    // Bounds are floored and ceiled to whole pixels, for example X 3.6 and Width
                    // 10.2 give X 3 and Width 11.
                    Rectangle cutRect = new Rectangle((int)Math.Floor(selectionRec.X), (int)Math.Floor(selectionRec.Y), (int)Math.Ceiling(selectionRec.Width), (int)Math.Ceiling(selectionRec.Height));
                    // An empty or degenerate selection gives null, and the image is left
                    // unchanged.
                    if (cutRect.Width <= 0 || cutRect.Height <= 0)
                        return null;
                    //Create a bitmap to hold the cut section
                    Image cutImage = null;
                    //Create a graphics object for the original image
                    Graphics g = Graphics.FromImage(theImage);
                    if (mode != CutCopyClearMode.Clear)
                    {
                        cutImage = new Bitmap(cutRect.Width, cutRect.Height, PixelFormat.Format32bppArgb);

                        // I make a copy of the selected path moved to its proper location in the bounding rectangle then clip the cut image with that path
                        // Note:
                        // Using the selection path on the destination image causes it to turn out in the wrong shape.
                        GraphicsPath copypath = new GraphicsPath();
                        copypath.AddPath(imagePath, false);
                        Matrix matrix = new Matrix();
                        // Shifts the path so its bounding box starts at 0,0 in cutImage, for
                        // example bounds at 40,25 move by -40,-25.
                        matrix.Translate(-imagePath.GetBounds().X, -imagePath.GetBounds().Y); //transform the copied path to be at it's origin in the bounding rectangle
                        copypath.Transform(matrix);

                        //this is not efficent
                        Graphics patchG = Graphics.FromImage(cutImage);
                        patchG.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        patchG.SmoothingMode = SmoothingMode.HighQuality;
                        patchG.SetClip(imagePath);
                        // SetClip replaces the clip set on the line before, so only the translated
                        // copypath clips the patch.
                        patchG.SetClip(copypath);
                        copypath.Dispose();
                        matrix.Dispose();
                        patchG.DrawImage(theImage, 0, 0, cutRect, GraphicsUnit.Pixel);
                        patchG.Dispose();

                    }
                    if (mode != CutCopyClearMode.Copy)
                    {
                        // SourceCopy writes the fill's zero alpha straight into the pixels rather
                        // than blending over them, which is what makes the cut area transparent.
                        g.CompositingMode = CompositingMode.SourceCopy;
                        // The fill colour has alpha 0, so BackgroundColor only supplies RGB to the
                        // cleared pixels.
                        using (SolidBrush sb = new SolidBrush(Color.FromArgb(0, BackgroundColor))) { g.FillPath(sb, imagePath); }//unary selection on pre-cut-selection path
                        g.Dispose();
                    }
                    else
                        g.Dispose();
                    imagePath.Dispose();
                    return cutImage;
                }
                return null;
            }
        }

        /// <summary>
        /// Make a selection path using an image that is at a certain location
        /// </summary>
        /// <param name="image">The image that is going to be placed on the image</param>
        /// <param name="Displaylocation">The location on the display at which the image will be pasted</param>
        /// <param name="DisplaySize">The size of the image as it is being displayed</param>
        /// <returns>A path selecting the area that will be covered up by the image when it is pasted onto the actual image</returns>
        public GraphicsPath GraphicsPathFromImage(Image image, Point Displaylocation, Size DisplaySize, ZuGraphics.ResizeImageMode resizemode)
        {
            if (image != null)
            {
                // The paste location is mapped with the resize mode, but the rectangle is then
                // scaled back with the width ratio only.
                Point start = ScalePointToImage(Displaylocation, DisplaySize, resizemode);
                Rectangle imageSub = new Rectangle(start, image.Size);
                Rectangle actualSelectionArea = ScaleRectangleToImage(imageSub, DisplaySize, true);
                GraphicsPath path = new GraphicsPath();
                path.AddRectangle(actualSelectionArea);
                path.CloseAllFigures();
                return path;
            }
            return null;
        }



        /// <summary>
        /// Paste the Selected Image section onto the original image
        /// </summary>
        /// <param name="imgMoveSelection">The image you wish to commit</param>
        /// <param name="SelectionPath">The graphics path that specified the contour of the selection area</param>
        /// <param name="DisplaySize">The size of the image as it is being displayed</param>
        /// <param name="disposeImage">Dispose the memory allocated for the image after it has been pasted?</param>
        public virtual void CommitSelection(Image imgMoveSelection, GraphicsPath SelectionPath, Size DisplaySize, Boolean disposeImage, ZuGraphics.ResizeImageMode reszizeMode)
        {
            // A null image does nothing, and the bitmap is drawn under ImageLocker.
            if (imgMoveSelection != null)
            {
                GraphicsPath imagePath = ScalePathToImage(SelectionPath, DisplaySize, reszizeMode);
                if (imagePath == null)
                    return;
                RectangleF selectionRec = imagePath.GetBounds();
                // A zero-size selection would paste nothing, so return early.
                if (selectionRec == Rectangle.Empty)
                    return;
                Rectangle commitRect = new Rectangle((int)Math.Floor(selectionRec.X), (int)Math.Floor(selectionRec.Y), (int)Math.Ceiling(selectionRec.Width), (int)Math.Ceiling(selectionRec.Height));

                lock (ImageLocker) {
                Graphics g = Graphics.FromImage(theImage);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.DrawImage(imgMoveSelection, commitRect.X, commitRect.Y, commitRect.Width, commitRect.Height);
                g.Dispose();
                }
                // Setting the parameter to null only clears the local copy; the caller's reference
                // still points to the disposed image.
                if (disposeImage)
                {
                    imgMoveSelection.Dispose();
                    imgMoveSelection = null;
                }
            }
        }

        //Scales a rectangle from the displaySize to the FullSize as determined by the Display Size and the Full Size
        private Rectangle ScaleRectangleToImage(RectangleF displaySubRect, Size displaySize, bool reverse) //true if scaling to displaysize false if scaling to image
        {
            //reverse computes the scale factor from the image size to the display size
            //else computes the scale factor from the display to the image size

            double scaleFactor;
            // Only the width ratio is used, so this is exact only when display and image share an
            // aspect ratio, e.g. 1000 over 500 gives 2.
            if (!reverse)
            {
                lock (ImageLocker)
                { scaleFactor = (float)FullSize.Width / (float)displaySize.Width; }
            }
            else
            {
                scaleFactor = (float)displaySize.Width / (float)FullSize.Width;
            }

            return new Rectangle(
                (int)Math.Round(displaySubRect.X * scaleFactor),
                (int)Math.Round(displaySubRect.Y * scaleFactor),
                (int)Math.Round(displaySubRect.Width * scaleFactor),
                (int)Math.Round(displaySubRect.Height * scaleFactor));
        }

        private Rectangle ScaleRectangleToImage(RectangleF displaySubRect, Size displaySize)
        {
            return ScaleRectangleToImage(displaySubRect, displaySize, false);
        }


        /// <summary>
        /// Scales a point from the User Scale to the Image Scale
        /// </summary>
        /// <param name="displayPoint">The point on the picturebox</param>
        /// <param name="displaySize">The size the picturebox</param>
        /// <param name="resizemode">The resize mode of the input user image</param>
        /// <returns>A point that represents a location on a bitmap</returns>
        private Point ScalePointToImage(Point displayPoint, Size displaySize, ZuGraphics.ResizeImageMode resizeMode)
        {
            float fulltodisplayscaleX, fulltodisplayscaleY;
            Point res;
            lock(ImageLocker)
            {
                ZuGraphics.GetScalers(FullSize, displaySize, resizeMode, out fulltodisplayscaleX, out fulltodisplayscaleY); //used to scale down the size of the image to the actual draw size
                res = new Point((int)Math.Round(displayPoint.X * fulltodisplayscaleX), (int)Math.Round(displayPoint.Y * fulltodisplayscaleY));
            }
            return res;
        }

        /// <summary>
        /// Scales a path from the picture box to the display size
        /// </summary>
        /// <param name="path">The GraphicsPath that was drawn in the picturebox</param>
        /// <param name="displaysize">The Size property of the picturebox</param>
        /// <param name="resizeMode">The zoom mode of the picturebox</param>
        /// <returns></returns>
        private GraphicsPath ScalePathToImage(GraphicsPath path, Size displaysize, ZuGraphics.ResizeImageMode resizeMode)
        {
            return ScalePathToImage(path, displaysize, false, resizeMode);
        }

        //scale the path that was drawn on the picturebox to it's correct location on the full size image
        protected GraphicsPath ScalePathToImage(GraphicsPath path, Size displaySize, bool reverse, ZuGraphics.ResizeImageMode resizeMode) //(misnomer!!) true if scaling to the image size false if scaling to the palette size
        {
            if (path == null)
                return null;
            // A path with fewer than two points is returned as the same instance, not a copy, so
            // callers that dispose the result dispose the input.
            if (path.PointCount < 2)
                return path;

            //a: ratio of the x width of the image to the draw box (x scaling factor from the image to the drawbox)
            //b: ratio of the y height of the image to the draw box (y scaling factor from the image to the drawbox)
            //c: ratio of the x width of the draw box to the image box (x scaling factor from the draw box to the image)
            //d: ratio of the y height of the draw box to the image box (y scaling factor from the drawbox to the image)
            float a, b, c, d;

            Size imageSize = FullSize;
            Size displaySized = displaySize;
            // When reverse is true, image and display sizes are swapped, so the same math maps
            // image coordinates to display coordinates.
            if (reverse) //if you are scaling from display to image
            {
                displaySized = FullSize;
                imageSize = displaySize;
            }

            //gets:
            // a (from image to display)
            // b (from image to display)
            // c (from display to image)
            // d (from display to image)
            ZuGraphics.GetScalers(imageSize, displaySized, resizeMode, out a, out b, out c, out d);

            float imageBasedInDisplayWidth = displaySized.Width * a; // float cast to avoid floor rounding errors
            float imageBasedInDisplayHeight = displaySized.Height * b;
            float displayBasedInImageWidth = displaySized.Width * c;
            float displayBasedInImageHeight = displaySized.Height * d;

            RectangleF extents = path.GetBounds();
            // Scaled left edge minus half the difference between the two mapped widths; this
            // re-centres the path for resize modes that letterbox.
            float imageTranslationLeftCorrectionWidth = ((extents.X * a) - (imageBasedInDisplayWidth - displayBasedInImageWidth) / 2f);
            float imageTranslationUpCorrectionHeight = ((extents.Y * b) - (imageBasedInDisplayHeight - displayBasedInImageHeight) / 2f);

            GraphicsPath result = new GraphicsPath();
            result.AddPath(path, false);
            Matrix matrix = new Matrix();

            //These are the operations I need to use
            matrix.Translate(-extents.X, -extents.Y, MatrixOrder.Append); //translate to the origin that the path deifnes
            matrix.Scale(a, b, MatrixOrder.Append); //scale to the dimension of the full size image
            matrix.Translate(imageTranslationLeftCorrectionWidth, imageTranslationUpCorrectionHeight, MatrixOrder.Append); //translate to the actual location


            result.Transform(matrix);
            matrix.Dispose();
            return result;
        }

        /// <summary>
        /// Uses the magicwandselect function to automatically create a graphics path defining the contour of a selected area
        /// </summary>
        /// <param name="pos">The coordinates on the PictureBox</param>
        public virtual GraphicsPath MagicWandSelect(Point pos, Size DisplaySize, Byte threshold, ZuGraphics.ResizeImageMode resizeMode)
        {
            GraphicsPath seleciton;
            lock (ImageLocker) { 
                // The fill uses pos as given, unscaled, and returns its path in image coordinates,
                // which is why reverse is true on the next line.
                seleciton = ZuPixelWriter.FillGraphicsPathMaker(theImage, pos, threshold); 
                if (seleciton == null) 
                    return null; 
            }
            
            return ScalePathToImage(seleciton, DisplaySize, true, resizeMode);
        }

        /// <summary>
        /// Display Scaling
        /// </summary>
        /// <param name="rad"></param>
        /// <param name="displaySize"></param>
        /// <returns></returns>
        public int ImageToDispay(int rad, Size displaySize)
        {
            // Uses the width ratio only, and the cast truncates, e.g. 0.5 times 7 gives 3.
            double fullImagetoDisplayRatioX = (double)displaySize.Width / (double)FullSize.Width;
            return (int)(fullImagetoDisplayRatioX * rad);
        }

        public Point DisplayToImage(Point displayPos, Size displaySize, ZuGraphics.ResizeImageMode resizeMode)
        {
            return IxbeRix.ZuGraphics.ScalePoint(baseImageSize, displaySize, resizeMode, displayPos);
        }
    }
}
