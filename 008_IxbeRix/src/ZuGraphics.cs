/*
 * Wraps a Bitmap whose pixels stay locked for reading and writing from construction until Dispose,
 * and sends brush, line and flood-fill drawing to ZuPixelWriter with that locked data. Static
 * helpers load and save images through in-memory byte buffers, overlay one image on another,
 * transform a path together with its image, and pick a black-or-white contrast colour. They also
 * map display coordinates to image pixels for the three resize modes. GetScalers is the shared
 * step behind ScalePoint and ScaleSourceRect. Both take its uniform and per-axis scales and
 * subtract half of the size difference between them, which accounts for a centred image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace IxbeRix
{
    /// <summary>
    /// Dispose here is a plain method, not IDisposable, so a using block won't accept this type.
    /// Callers must call Dispose themselves to unlock the bitmap before other code draws on it or
    /// saves it.
    /// </summary>
    public class ZuGraphics
    {
        public static ZuGraphics FromImage (Bitmap image)
        {
            return new ZuGraphics (image);
        }
        
        internal ZuGraphics () { }

        private ZuGraphics (Bitmap image)
        {
            refImage = image;
            // Locks the whole image in its own pixel format. While it is locked, GDI+ cannot draw
            // on or save the Bitmap.
            bitmapData = refImage.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, image.PixelFormat);
        }
        
        BitmapData bitmapData = null;
        Bitmap refImage = null;
        
        public void DrawBrush (ZuBrush brush, Point pos)
        {
            ZuPixelWriter.DrawBrush (bitmapData, pos, brush);
        }
        
        public void DrawLine (ZuBrush brush, Point from, Point to)
        {
            ZuPixelWriter.DrawLine (bitmapData, PointToPointF (from), PointToPointF (to), brush);
        }
        
        public void Fill (Color newCol, Point pos, byte thres)
        {
            // The colour found at the start pixel is the colour to replace. FloodFill receives it
            // together with the new colour and thres.
            var downCol = ZuPixelWriter.GetPixel (bitmapData, pos);
            ZuPixelWriter.FloodFill (bitmapData, pos, downCol, newCol, thres);
        }

        internal PointF PointToPointF(Point pos)
        {
            return new PointF(pos.X, pos.Y);
        }

        /// <summary>
        /// Returns the squared Euclidean distance with no square root, e.g. (0,0) and (3,4) give 9
        /// + 16 = 25.
        /// </summary>
        public static float SquaredDistanceBetweenPoints(PointF p1, PointF p2)
        {
            float d = (float) 
            (
                Math.Abs (Math.Pow ((double)(p1.X - p2.X), 2)) + 
                Math.Abs (Math.Pow ((double)(p1.Y - p2.Y), 2))
            );
            
            return d;
        }
        
        public void Dispose ()
        {
            refImage.UnlockBits (bitmapData);
        }
        
        public static Image LoadImage (string path) {
            // Open a Stream and decode the image
            System.IO.FileInfo fi = new System.IO.FileInfo (path);
            // Reads the whole file into memory and closes it before decoding, so the returned
            // Bitmap does not keep the file itself locked.
            long length = fi.Length;
            var fs = new System.IO.FileStream (path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            byte[] bytes = new byte[length];
            
            try { 
                fs.Read (bytes, 0, (int)length);
            }
            finally {
                fs.Close ();
                fs.Dispose ();
            }
            
            var msStream = new System.IO.MemoryStream ();
            msStream.Write (bytes, 0, (int)length);
            msStream.Position = 0;
            
            // The Bitmap reads from msStream for as long as it lives, so the stream stays open.
            Bitmap tempBitmap = new Bitmap  (msStream);
            
            return tempBitmap;
        }

        public static void NonLockingSave (System.Drawing.Image img, string fn, System.Drawing.Imaging.ImageFormat format) 
        {
            // A null image is ignored, and the file is neither created nor deleted.
            if (img == null) {
                return;
            }
            
            // An existing target is removed first because the FileStream below uses
            // FileMode.CreateNew, which throws if the file exists.
            if (System.IO.File.Exists (fn)) {
                System.IO.File.Delete (fn);
            }
            
            try {
                // the save function does not close or release the stream handles!
                System.IO.MemoryStream ms = new System.IO.MemoryStream ();
            
                // A clone is encoded into memory, so the file is opened only once the full encoded
                // data exists.
                using (System.Drawing.Image scaledImg1 = (System.Drawing.Image) img.Clone ()) {
                    scaledImg1.Save (ms, format);
                }
                
                byte[] data = ms.ToArray ();
                ms.Close ();
                ms.Dispose ();
        
                System.IO.FileStream fs = new System.IO.FileStream (fn, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write);
                
                try {
                    fs.Write (data, 0, data.Length);
                }
                finally {
                    fs.Close ();
                    fs.Dispose ();
                }
            } catch (System.Exception) {
                // After any failure in encoding or writing, the partly written file is removed and
                // the same exception is rethrown.
                if (System.IO.File.Exists (fn)) {
                    System.IO.File.Delete (fn);
                }
                throw;
            }
        }
        
        public static Image OverlayImage (Image canvas, Image picture) 
        {
            // Draws onto canvas itself, so the caller's image is changed and the same instance is
            // returned. picture is stretched to the canvas size whatever its own aspect.
            Graphics g = Graphics.FromImage (canvas);
            
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            
            g.DrawImage (picture, 0, 0, canvas.Width, canvas.Height);
            
            g.Dispose ();
            
            return canvas;
        }

        /// <summary>
        /// Returns white for dark colours and black for light ones, from a weighted gray value
        /// thresholded at 128. For example, pure red gives 255*0.3 = 76, which becomes black and
        /// inverts to white. The result is always opaque because FromArgb with three components
        /// sets alpha to 255.
        /// </summary>
        public static Color GetInverseColor (Color col)
        {
            // https://en.wikipedia.org/wiki/Grayscale#Converting_colour_to_grayscale
            int g = (int)(col.R * 0.3 + col.G * 0.59 + col.B * 0.11);
            
            // convert the color value to black or white
            if (g < 128) {
                g = 0;
            }
            
            // After the first test g is either 0 or at least 128, so this step leaves exactly 0 or
            // 255.
            if (g >= 128) {
                g = 255;
            }
            
            // now we have either black or white
            Color grayScale = Color.FromArgb (g, g, g);
            
            // now we just invert this color
            byte rVal = (byte) ~grayScale.R;
            byte gVal = (byte) ~grayScale.G;
            byte bVal = (byte) ~grayScale.B;
            
            return Color.FromArgb (rVal, gVal, bVal);
        }
        
        /// <summary>
        /// Transforms the caller's path in place by mat. With transformImage set, it also renders
        /// image into a new bitmap the size of the transformed bounds, mapping its corners through
        /// the same matrix.
        /// </summary>
        public static Bitmap ApplyMatrixToPathAndImage (Matrix mat, GraphicsPath path, bool transformImage, bool highQuality, Bitmap image)
        {
            // A null path or null matrix returns null and does nothing else.
            if (path == null) {
                return null;
            }
            
            if (mat == null) {
                return null;
            }
    
            RectangleF pathBounds = path.GetBounds ();
            
            // The old top-left is kept so the shift caused by mat can be measured after the path
            // moves.
            PointF relativeOrigin = pathBounds.Location;
            
            GraphicsPath upperCorners = new GraphicsPath ();
            
            if (transformImage) {
                // add three corners of the image path
                RectangleF untransformedBounds = pathBounds;
                // A rectangle the size of the path, placed at the origin, is moved to the path's
                // location, transformed, then moved back. This gives the transformed corners
                // relative to the old top-left: bounds (10,10,20,20) with a 2x scale give (10,10),
                // (50,10), (50,50), (10,50).
                untransformedBounds.X = 0;
                untransformedBounds.Y = 0;
                
                upperCorners.AddRectangle (untransformedBounds);
                
                Matrix testMat = new Matrix ();
                testMat.Translate (pathBounds.X, pathBounds.Y);
                upperCorners.Transform (testMat);
                upperCorners.Transform (mat);
                
                testMat.Reset ();
                testMat.Translate (-pathBounds.X, -pathBounds.Y);
                upperCorners.Transform (testMat);
            }
            
            // transform the path
            path.Transform (mat);
            
            // The bounds are read again after the transform, and these new bounds size the output
            // bitmap.
            pathBounds = path.GetBounds ();
            
            if (transformImage) {
                int width = (int)pathBounds.Width;
                int height = (int)pathBounds.Height;
                
                // The Bitmap constructor needs positive sizes, and a matrix that flattens the path
                // to a line would otherwise give 0.
                if (width < 1) {
                    width = 1;
                }
                if (height < 1) {
                    height = 1;
                }
    
                // calculate the corresponding points in the transformed image
                
                // take the position change into account
                PointF positionChange = new PointF (pathBounds.X - relativeOrigin.X, pathBounds.Y - relativeOrigin.Y);
                // Subtracting positionChange makes the corners relative to the new top-left. In
                // the example the new bounds are (20,20,40,40) and the change is (10,10), giving
                // (0,0), (40,0), (0,40). Indices 0, 1 and 3 are the upper-left, upper-right and
                // lower-left corners, the three points that DrawImage uses to place a
                // parallelogram.
                PointF[] points = new PointF[]
                {
                    new PointF (upperCorners.PathPoints[0].X - positionChange.X, upperCorners.PathPoints[0].Y - positionChange.Y),
                    new PointF (upperCorners.PathPoints[1].X - positionChange.X, upperCorners.PathPoints[1].Y - positionChange.Y),
                    new PointF (upperCorners.PathPoints[3].X - positionChange.X, upperCorners.PathPoints[3].Y - positionChange.Y)
                };
                
                // release resources
                upperCorners.Dispose ();
                
                // A 32-bit ARGB bitmap starts fully transparent, so any area the transformed image
                // doesn't cover stays clear.
                Bitmap transformedImage = new Bitmap (width, height, PixelFormat.Format32bppArgb);
                
                using (Graphics g = Graphics.FromImage (transformedImage)) {
                    if (highQuality) {
                        g.SmoothingMode = SmoothingMode.HighQuality;
                        g.CompositingQuality = CompositingQuality.HighQuality;
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    }
                    
                    try {
                        g.DrawImage (image, points);
                    }
                    catch { }
                    
                    g.Dispose ();
                }
                
                return transformedImage;
            }
            
            // Without transformImage only the path changes, and the original image comes back
            // unchanged.
            return image;
        }
        
        /// <summary>
        /// Overload for callers that need only the resize-mode scales; the per-axis stretch scales
        /// are discarded.
        /// </summary>
        public static void GetScalers (Size orignalImage, Size displaySize, ResizeImageMode resizeMode, out float scaleX, out float scaleY)
        {
            float temp1, temp2;
            GetScalers (orignalImage, displaySize, resizeMode, out scaleX, out scaleY, out temp1, out temp2);
        }
        
        /// <summary>
        /// Scales are image pixels per display pixel. For example, a 100x100 image shown in 200x400
        /// gives stretch scales 0.5 and 0.25. A mode not in the switch keeps the stretch scales.
        /// </summary>
        public static void GetScalers (Size orignalImage, Size displaySize, ResizeImageMode resizeMode, out float scaleX, out float scaleY, out float stretchScaleX, out float stretchScaleY)
        {
            stretchScaleX = (float) orignalImage.Width / (float) displaySize.Width;
            stretchScaleY = (float) orignalImage.Height / (float) displaySize.Height;
            
            scaleY = stretchScaleY;
            scaleX = stretchScaleX;
            
            // h and gifRatio are the height-to-width ratios of the display and of the image, and
            // comparing them tells which axis limits the fit.
            double h = (double)displaySize.Height / (double)displaySize.Width;
            double gifRatio = (double)orignalImage.Height / (double)orignalImage.Width;
            
            switch (resizeMode)
            {
                case ResizeImageMode.Stretch:
                    scaleY = stretchScaleY;
                    scaleX = stretchScaleX;
                    break;
                case ResizeImageMode.Center:
                    // Center uses the larger scale on both axes so the whole image fits. In the
                    // 200x400 example h = 2 >= 1, so both scales are 0.5 and the image is centred
                    // vertically.
                    if (h >= gifRatio)
                    {
                        scaleX = stretchScaleX;
                        scaleY = scaleX;
                    }
                    else
                    {
                        scaleY = stretchScaleY;
                        scaleX = scaleY;
                    }
                    break;
                case ResizeImageMode.Zoom:
                    // Zoom uses the smaller scale on both axes so the image fills the display and
                    // overflows on one axis. In the example both scales are 0.25, so the 200-wide
                    // display covers only 50 image columns.
                    if (h >= gifRatio)
                    {
                        scaleY = stretchScaleY;
                        scaleX = scaleY;
                    }
                    else
                    {
                        scaleX = stretchScaleX;
                        scaleY = scaleX;
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Maps a display position to an image pixel. In the Center example the heights are 400*0.5
        /// = 200 and 400*0.25 = 100, so the Y offset is 50 and display (100,200) maps to (50,
        /// 100-50) = (50,50), the image centre.
        /// </summary>
        public static Point ScalePoint (Size orginalImageSize, Size displaySize, ResizeImageMode resizeMode, Point displayPos) 
        {
            float stretchScaleX, stretchScaleY, scaleX, scaleY;
            GetScalers (
                orginalImageSize, displaySize, resizeMode, 
                out scaleX, out scaleY, out stretchScaleX, out stretchScaleY
            );
            
            // calculate width, height of the image as displayed in the paintbox
            int dispWidth = (int)Math.Round ((displaySize.Width * scaleX));
            int dispHeight = (int)Math.Round ((displaySize.Height * scaleY));
            
            // calculate height and width of the displayed image if it at scaleX / scaleY = 1
            int stretchDispWidth = (int)Math.Round ((displaySize.Width * stretchScaleX));
            int stretchDispHeight = (int)Math.Round ((displaySize.Height * stretchScaleY));
            
            Point drawPos = new Point (
                (int)(displayPos.X * scaleX) - ((dispWidth - stretchDispWidth) / 2),
                (int)(displayPos.Y * scaleY) - ((dispHeight - stretchDispHeight) / 2)
            );
            return drawPos;
        }
        
        public static Rectangle ScaleSourceRect (Rectangle origSourceRect, Rectangle destRect, Size ImageSize, ResizeImageMode resizeMode) {
            // Equal sizes mean every scale is 1 and every offset is 0, so the rectangle is
            // returned unchanged.
            if (ImageSize == destRect.Size) {
                return origSourceRect;
            }
            
            float stretchScaleX, stretchScaleY, scaleX, scaleY;
            GetScalers (
                ImageSize, destRect.Size, resizeMode, 
                out scaleX, out scaleY, out stretchScaleX, out stretchScaleY
            );
            
            // calculate new width, height of source rect as displayed in the paintbox
            int dispWidth = (int)Math.Round (((origSourceRect.Width) * scaleX));
            int dispHeight = (int)Math.Round (((origSourceRect.Height) * scaleY));
            
            // calculate width, height of the image as displayed in the paintbox
            int imgDrawWidth = (int)Math.Round ((destRect.Width * scaleX));
            int imgDrawHeight = (int)Math.Round ((destRect.Height * scaleY));
            
            // calculate height and width of the displayed image if it at scaleX / scaleY = 1
            int imgStretchWidth = (int)Math.Round ((destRect.Width * stretchScaleX));
            int imgStretchHeight = (int)Math.Round ((destRect.Height * stretchScaleY));
            
            // calculate new location of the source rect
            int x = (int)Math.Round ((origSourceRect.X * scaleX)) - ((imgDrawWidth - imgStretchWidth) / 2);
            int y = (int)Math.Round ((origSourceRect.Y * scaleY)) - ((imgDrawHeight - imgStretchHeight) / 2);
            
            Rectangle newSourceRect = new Rectangle (x, y, dispWidth, dispHeight);

            return newSourceRect;
        }
        
        /// <summary>
        /// Several names share each value, so code that reads the value treats an alias as its base
        /// mode, and ToString on a shared value may return any of its names.
        /// </summary>
        public enum ResizeImageMode { 
            Zoom = 2,
            Stretch = 0,
            Center = 1,
            // PrideNix's names for the same modes (ZuGraphics.ZuImageTools.ResizeImageMode); its settings list is in value order.
            StretchToFit = 0, Letterbox = 0, Stretched = 0, PillarBox = 1, StretchImageToFit = 1, Crop = 2, Cropped = 2, AspectFill = 2,
        }
    }

    /// <summary>
    /// Nine integer weights laid out as a 3x3 grid, plus Factor and Offset. The defaults give
    /// weight 1 only to the centre Pixel.
    /// </summary>
    public class ConvMatrix
    {
        public int TopLeft = 0, TopMid = 0, TopRight = 0;
        public int MidLeft = 0, Pixel = 1, MidRight = 0;
        public int BottomLeft = 0, BottomMid = 0, BottomRight = 0;
        
        public int Factor = 1;
        public int Offset = 0;
        
        /// <summary>
        /// Sets only the nine weights; Factor and Offset keep their values.
        /// </summary>
        public void SetAll (int nVal) {
            TopLeft = TopMid = TopRight = MidLeft = Pixel = MidRight = BottomLeft = BottomMid = BottomRight = nVal;
        }
    }
}
