/*
 * Holds one transparent 32-bit drawing overlay for an animation frame, where the user draws shapes
 * and flood fills, and manages its full-size and preview PNG files through paths taken from the
 * parent frame. Shape drawing is a three-step sequence: StartDrawingShape fixes the anchor point,
 * UpdateDrawingShape moves the opposite corner, and StopDrawingShape renders the shape into the
 * bitmap. While DrawingShape is true, callers can fetch the in-progress outline from GetShapePath
 * for a live preview. Every change to the bitmap happens under the inherited ImageLocker. Close
 * decides whether the layer is worth keeping: it saves when any pixel is non-transparent and
 * otherwise discards.
 */
namespace ZuiOSLib
{
    using IxbeRix;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;

    public partial class DrawingLayer : ImageEditorBase
    {
        /// <summary>
        /// Owned by this layer; it is disposed before being replaced or cleared. It stays null when
        /// the constructor is called with start false, or after ClearDrawingImage or Close.
        /// </summary>
        private Bitmap _theImage;
        public AnimationFrame ParentFrame;
        private Size PreviewSize;
        /// <summary>
        /// True only between StartDrawingShape and StopDrawingShape. The two shape points are
        /// normalised into a bounding box by GetShapePath.
        /// </summary>
        private bool drawingShape = false;
        private DrawingShapes currentShape;
        private Point shapeStart = Point.Empty;
        private Point shapeEnd = Point.Empty;

        protected override Bitmap theImage
        {
            get
            {
                return this._theImage;
            }
            set
            {
                this._theImage = value;
            }
        }

        public bool DrawingShape
        {
            get
            {
                return this.drawingShape;
            }
        }

        private string FullSavePath
        {
            get
            {
                return this.ParentFrame.FullOverlayImagePath;
            }
        }

        private string PreviewSavePath
        {
            get
            {
                return this.ParentFrame.PreviewOverlayImagePath;
            }
        }

        /// <summary>
        /// Returns the capture size only when both of its sides are strictly larger than 640×480.
        /// For example, 800×600 is kept, but 1024×400 gives 640×480 because its height is too
        /// small.
        /// </summary>
        public static Size FullImageSize(Size CaptureSize)
        {
            if ((CaptureSize.Width > MinFullSize.Width) && (CaptureSize.Height > MinFullSize.Height))
            {
                return CaptureSize;
            }
            return MinFullSize;
        }

        public DrawingLayer(AnimationFrame parentFrame, bool shdbeExistingImage, bool start)
        {
            this.ParentFrame = parentFrame;
            this.PreviewSize = PrideNixProject.theProject.PreviewFrameSize;
            this.baseImageSize = FullImageSize(PrideNixProject.theProject.CaptureFrameSize);
            // With start false, no bitmap is created, so StopDrawingShape, Fill and CommitToDisk
            // have nothing to draw on until SetDrawingImage supplies one.
            if (start)
            {
                lock (this.ImageLocker)
                {
                    // An existing overlay is reloaded only when the caller asks for it and the
                    // full-size file is present. Otherwise a new bitmap is created, sized from
                    // base.FullSize.
                    if (shdbeExistingImage && File.Exists(this.FullSavePath))
                    {
                        this.theImage = (Bitmap)ZuGraphics.LoadImage(this.FullSavePath);
                    }
                    else
                    {
                        this.theImage = new Bitmap(base.FullSize.Width, base.FullSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        Graphics graphics = Graphics.FromImage(this.theImage);
                        // Clearing to Transparent gives every pixel alpha 0, which lets Close
                        // later detect an untouched layer and discard it.
                        graphics.Clear(Color.Transparent);
                        graphics.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the bitmap with a new Bitmap built from the undo image, so the caller keeps
        /// ownership of the one passed in. Passing null leaves the layer with no image.
        /// </summary>
        public void SetDrawingImage(Bitmap previousUndoImage)
        {
            lock (this.ImageLocker)
            {
                if (this.theImage != null)
                {
                    this.theImage.Dispose();
                    this.theImage = null;
                }
                if (previousUndoImage != null)
                {
                    this.theImage = new Bitmap(previousUndoImage);
                }
            }
        }

        public void ClearDrawingImage()
        {
            // The saved files are deleted before the in-memory image is released, so a later
            // constructor call asking for the existing image will start blank.
            if (File.Exists(this.FullSavePath))
            {
                File.Delete(this.FullSavePath);
            }
            if (File.Exists(this.PreviewSavePath))
            {
                File.Delete(this.PreviewSavePath);
            }
            lock (this.ImageLocker)
            {
                if (this.theImage != null)
                {
                    this.theImage.Dispose();
                    this.theImage = null;
                }
            }
        }

        public void StartDrawingShape(Point pos, DrawingShapes shape)
        {
            // Setting both corners to the same point starts a zero-size shape, so a preview drawn
            // before the first update is empty.
            this.shapeStart = pos;
            this.shapeEnd = pos;
            this.drawingShape = true;
            this.currentShape = shape;
        }

        public void UpdateDrawingShape(Point pos)
        {
            this.shapeEnd = pos;
        }

        /// <summary>
        /// Both the final corner and the render happen under the lock. theImage must be non-null
        /// here, because Graphics.FromImage needs a bitmap.
        /// </summary>
        public void StopDrawingShape(Point pos, Pen pen, Color FillColor, ShapeFillMode fillMode)
        {
            lock (this.ImageLocker)
            {
                this.shapeEnd = pos;
                this.drawingShape = false;
                Graphics g = Graphics.FromImage(this.theImage);
                this.DrawShape(g, pen, FillColor, fillMode);
                g.Dispose();
            }
        }

        private void DrawShape(Graphics g, Pen pen, Color FillColor, ShapeFillMode fillMode)
        {
            this.DrawShape(g, pen, FillColor, fillMode, 0);
        }

        private void DrawShape(Graphics g, Pen pen, Color FillColor, ShapeFillMode fillMode, int offset)
        {
            GraphicsPath shapePath = this.GetShapePath(offset);
            // NoFill draws only the outline and NoLine only fills. LineAndFill fills first and
            // then outlines, so the pen stroke stays visible on top of the fill. Any other mode
            // draws nothing, but the path is still disposed.
            switch (fillMode)
            {
                case ShapeFillMode.NoFill:
                    g.DrawPath(pen, shapePath);
                    break;

                case ShapeFillMode.NoLine:
                {
                    using (SolidBrush brush = new SolidBrush(FillColor))
                    {
                        g.FillPath(brush, shapePath);
                        break;
                    }
                }
                case ShapeFillMode.LineAndFill:
                    using (SolidBrush brush2 = new SolidBrush(FillColor))
                    {
                        g.FillPath(brush2, shapePath);
                    }
                    g.DrawPath(pen, shapePath);
                    break;
            }
            shapePath.Dispose();
        }

        protected GraphicsPath GetShapePath(int offset)
        {
            return this.GetShapePath(offset, Size.Empty);
        }

        /// <summary>
        /// Builds the shape inside the box spanned by the two points; the star, explode, arrow and
        /// lightning vertices are fractions of that box's width and height. For example, start
        /// (50,40) and end (10,100) give x=10, y=40, width=40, height=60 and mirrored=1. Only
        /// Square and Circle add the offset to their position. A non-empty displaySize sends the
        /// path through base.ScalePathToImage with the project's resize mode, and the returned path
        /// replaces the original.
        /// </summary>
        public GraphicsPath GetShapePath(int offset, Size displaySize)
        {
            int x = Math.Min(this.shapeStart.X, this.shapeEnd.X);
            int y = Math.Min(this.shapeStart.Y, this.shapeEnd.Y);
            int width = Math.Abs((int)(this.shapeEnd.X - this.shapeStart.X));
            int height = Math.Abs((int)(this.shapeEnd.Y - this.shapeStart.Y));
            // Becomes 1 when the drag went right to left. The arrow and lightning use it to flip
            // horizontally; the other shapes ignore it.
            int mirrored = 0;
            if (this.shapeStart.X > this.shapeEnd.X)
            {
                mirrored = 1;
            }
            GraphicsPath path = new GraphicsPath();
            switch (this.currentShape)
            {
                case DrawingShapes.Square:
                    path.AddRectangle(new Rectangle(x + offset, y + offset, width, height));
                    break;

                case DrawingShapes.Circle:
                    path.AddEllipse(x + offset, y + offset, width, height);
                    break;

                case DrawingShapes.Star:
                {
                    PointF[] points = new PointF[] {
                        new PointF((float) x, y + (0.38f * height)), new PointF(x + (0.38f * width), y + (0.38f * height)), new PointF((float) (x + (0.5f * width)), (float) y), new PointF(x + (0.61f * width), y + (0.38f * height)), new PointF((float) (x + width), y + (0.38f * height)), new PointF(x + (0.69f * width), y + (0.62f * height)), new PointF(x + (0.8f * width), (float) (y + height)), new PointF(x + (0.5f * width), y + (0.76f * height)), new PointF(x + (0.2f * width), (float) (y + height)), new PointF(x + (0.31f * width), y + (0.62f * height))
                     };
                    path.AddLines(points);
                    path.CloseFigure();
                    break;
                }
                case DrawingShapes.Arrow:
                {
                    // With mirrored 0, the tail starts at x and the tip is at x+width, so the
                    // arrow points right. With mirrored 1, the terms swap and it points left.
                    // Abs(mirrored − 0.52) gives 0.52 or 0.48, which puts the head's base at the
                    // same distance from the tip either way.
                    PointF[] points = new PointF[] {
                        new PointF((float) (x + (mirrored * width)), y + (0.34f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.52f)) * width), y + (0.34f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.52f)) * width), y + (0.18f * height)), new PointF((float) (x + ((1 - mirrored) * width)), y + (0.5f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.52f)) * width), y + (0.83f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.52f)) * width), y + (0.66f * height)), new PointF((float) (x + (mirrored * width)), y + (0.66f * height))
                     };
                    path.AddLines(points);
                    path.CloseFigure();
                    break;
                }
                case DrawingShapes.Explode:
                {
                    PointF[] points = new PointF[] {
                        new PointF(x + (0.19f * width), y + (0.06f * height)), new PointF(x + (0.48f * width), y + (0.25f * height)), new PointF(x + (0.51f * width), y + (0.08f * height)), new PointF(x + (0.56f * width), y + (0.24f * height)), new PointF(x + (0.78f * width), (float) y), new PointF(x + (0.73f * width), y + (0.26f * height)), new PointF(x + (0.97f * width), y + (0.21f * height)), new PointF(x + (0.76f * width), y + (0.37f * height)), new PointF((float) (x + width), y + (0.4f * height)), new PointF(x + (0.79f * width), y + (0.5f * height)), new PointF(x + (0.94f * width), y + (0.64f * height)), new PointF(x + (0.72f * width), y + (0.61f * height)), new PointF(x + (0.86f * width), y + (0.88f * height)), new PointF(x + (0.58f * width), y + (0.69f * height)), new PointF(x + (0.35f * width), (float) (y + height)), new PointF(x + (0.46f * width), y + (0.62f * height)), new PointF(x + (0.12f * width), y + (0.79f * height)), new PointF(x + (0.35f * width), y + (0.55f * height)), new PointF((float) x, y + (0.5f * height)), new PointF(x + (0.32f * width), y + (0.44f * height)), new PointF(x + (0.14f * width), y + (0.3f * height)), new PointF(x + (0.37f * width), y + (0.32f * height))
                     };
                    path.AddLines(points);
                    path.CloseFigure();
                    break;
                }
                case DrawingShapes.Lightening:
                {
                    // Each Abs(mirrored − f) yields f for a left-to-right drag and 1 − f for a
                    // right-to-left drag, which reflects the bolt about the box's vertical centre.
                    PointF[] points = new PointF[] {
                        new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.05f)) * width), y + (0.06f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.2f)) * width), (float) y), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.29f)) * width), y + (0.39f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.58f)) * width), y + (0.29f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.65f)) * width), y + (0.6f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.86f)) * width), y + (0.53f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.89f)) * width), (float) (y + height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.77f)) * width), y + (0.65f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.54f)) * width), y + (0.7f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.47f)) * width), y + (0.4f * height)), new PointF(x + (Math.Abs((float) (((float) mirrored) - 0.19f)) * width), y + (0.51f * height))
                     };
                    path.AddLines(points);
                    path.CloseFigure();
                    break;
                }
            }
            if (displaySize != Size.Empty)
            {
                path = base.ScalePathToImage(path, displaySize, true, PrideNixProject.theProject.ImageResizeMode);
            }
            return path;
        }

        /// <summary>
        /// Delegates to ZuGraphics.Fill on this bitmap with the colour, start point and threshold
        /// byte, holding the lock so no concurrent draw or save sees a partly filled image.
        /// </summary>
        public void Fill(Color fillCol, Point fillPos, byte thres)
        {
            lock (this.ImageLocker)
            {
                ZuGraphics graphics = ZuGraphics.FromImage(this.theImage);
                graphics.Fill(fillCol, fillPos, thres);
                graphics.Dispose();
            }
        }

        /// <summary>
        /// Writes the full bitmap as PNG, then renders a PreviewSize copy through base.DrawTheImage
        /// using the project's resize mode and writes that as the preview PNG. The temporary
        /// preview bitmap is premultiplied ARGB and is disposed after saving.
        /// </summary>
        internal void CommitToDisk()
        {
            if (this.theImage != null)
            {
                lock (this.ImageLocker)
                {
                    ZuGraphics.NonLockingSave(this.theImage, this.FullSavePath, System.Drawing.Imaging.ImageFormat.Png);
                    Image theImage = new Bitmap(this.PreviewSize.Width, this.PreviewSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    Graphics g = Graphics.FromImage(theImage);
                    Rectangle destRect = new Rectangle(0, 0, this.PreviewSize.Width, this.PreviewSize.Height);
                    Rectangle sourceRect = new Rectangle(0, 0, this.PreviewSize.Width, this.PreviewSize.Height);
                    base.DrawTheImage(g, destRect, sourceRect, PrideNixProject.theProject.ImageResizeMode);
                    g.Dispose();
                    ZuGraphics.NonLockingSave(theImage, this.PreviewSavePath, System.Drawing.Imaging.ImageFormat.Png);
                    theImage.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true only when the layer had visible content that was committed to disk. An
        /// all-transparent layer is disposed and its full-size file deleted, and the method returns
        /// false; it also returns false when there was no image.
        /// </summary>
        internal bool Close()
        {
            lock (this.ImageLocker)
            {
                if (this.theImage != null)
                {
                    if (!ZuPixelWriter.IsImageTransparent(this.theImage))
                    {
                        // CommitToDisk takes ImageLocker again on the same thread. This works
                        // because C# lock is re-entrant.
                        this.CommitToDisk();
                        this.theImage.Dispose();
                        this.theImage = null;
                        return true;
                    }
                    this.theImage.Dispose();
                    this.theImage = null;
                    if (File.Exists(this.FullSavePath))
                    {
                        File.Delete(this.FullSavePath);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The minimum full-size canvas used by FullImageSize.
        /// </summary>
        private static Size MinFullSize = new Size(640, 480);

        public enum DrawingShapes
        {
            Square,
            Circle,
            Star,
            Explode,
            Arrow,
            Lightening
        }
    }
}
