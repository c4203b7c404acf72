/*
 * Converts System.Drawing data into WPF objects, and WPF bitmaps back into System.Drawing ones.
 * Bitmap pixels are copied as 32-bit BGRA in both directions. A ZuImage becomes a DrawingGroup
 * holding one ImageDrawing, a ZuColor becomes a SolidColorBrush, and a GraphicsPath becomes a
 * frozen StreamGeometry built figure by figure. The methods keep no state; ToDrawing reaches
 * ToImageSource through ZuImage.Img.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZuGraphics;

namespace ZuGraphicsWPF
{
    /// <summary>
    /// Turns the System.Drawing data of the ZuGraphics types into WPF objects and back. Only the
    /// WPF members call it, so nothing else loads WPF.
    /// </summary>
    static class Wpf
    {
        public static Bitmap ToBitmap(BitmapSource source)
        {
            // Converting to Bgra32 first gives any source format the byte order blue, green, red,
            // alpha, which is how Format32bppArgb lays out each pixel in memory.
            var bgra = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            var bmp = new Bitmap(bgra.PixelWidth, bgra.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            // Int32Rect.Empty copies the whole image into a buffer of Stride × Height bytes, and
            // UnlockBits runs even if CopyPixels throws.
            try { bgra.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride); }
            finally { bmp.UnlockBits(data); }
            return bmp;
        }

        /// <summary>At 96 dpi times the retina scale, so WPF sizes it in points.</summary>
        public static BitmapSource ToImageSource(Bitmap bmp, float scale)
        {
            // Locking as Format32bppArgb makes GDI+ hand over BGRA bytes whatever the bitmap's own
            // format, so they match the Bgra32 passed below.
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // With scale 2 the dpi is 192, so a 200-pixel-wide bitmap is laid out 100 units
                // wide.
                var source = BitmapSource.Create(bmp.Width, bmp.Height, 96 * scale, 96 * scale, PixelFormats.Bgra32, null, data.Scan0, data.Stride * data.Height, data.Stride);
                // Freezing makes the source immutable, so it can be used from other threads.
                source.Freeze();
                return source;
            }
            finally { bmp.UnlockBits(data); }
        }

        public static DrawingGroup ToDrawing(ZuImage image)
        {
            var group = new DrawingGroup();
            // The rectangle is sized by Width and Height, which are in points: pixels divided by
            // the retina scale.
            group.Children.Add(new ImageDrawing(image.Img, new System.Windows.Rect(0, 0, image.Width, image.Height)));
            return group;
        }

        public static System.Windows.Media.Brush ToBrush(ZuColor color)
        {
            // A null colour gives a null brush, which DrawGeometry treats as no fill or no stroke.
            return color == null ? null : new SolidColorBrush(color.BaseColor);
        }

        /// <summary>
        /// Walks the path's points by their types: 0 starts a figure, 1 is a line, 3 the first of
        /// three bezier points; 0x80 on a figure's last point closes it.
        /// </summary>
        public static StreamGeometry ToGeometry(GraphicsPath path)
        {
            // GraphicsPath's Winding maps to Nonzero, and Alternate maps to EvenOdd.
            var geometry = new StreamGeometry { FillRule = path.FillMode == FillMode.Winding ? FillRule.Nonzero : FillRule.EvenOdd };
            if (path.PointCount > 0)
            {
                System.Drawing.PointF[] pts = path.PathPoints;
                byte[] types = path.PathTypes;
                using (StreamGeometryContext c = geometry.Open())
                {
                    for (int i = 0; i < pts.Length; i++)
                    {
                        // The low three bits hold the point type; the higher bits are flags such
                        // as the close bit.
                        int type = types[i] & 7;
                        if (type == 0)
                        {
                            // BeginFigure needs the closed flag up front, so this scans ahead to
                            // the figure's last point. For types 0, 1, 1, 0x81, last becomes 3 and
                            // the figure is closed.
                            int last = i;
                            while (last + 1 < pts.Length && (types[last + 1] & 7) != 0) last++;
                            c.BeginFigure(P(pts[i]), true, (types[last] & 0x80) != 0);
                        }
                        else if (type == 1)
                            c.LineTo(P(pts[i]), true, false);
                        else
                        {
                            // A bezier consumes three points, so the index skips past the two
                            // control points it has read.
                            c.BezierTo(P(pts[i]), P(pts[i + 1]), P(pts[i + 2]), true, false);
                            i += 2;
                        }
                    }
                }
            }
            geometry.Freeze();
            return geometry;
        }

        static System.Windows.Point P(System.Drawing.PointF p) { return new System.Windows.Point(p.X, p.Y); }
    }
}
