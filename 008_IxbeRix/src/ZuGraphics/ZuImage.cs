using System;
using System.Drawing;
using System.Drawing.Imaging;
using ZuGraphicsWPF;

namespace ZuGraphics
{
    /// <summary>
    /// A bitmap with a retina scale: Width and Height are in points, RetinaWidth and
    /// RetinaHeight in pixels (the same at scale 1).
    /// </summary>
    public class ZuImage
    {
        Bitmap image;
        readonly float scale = 1;

        public ZuImage(Image image) { this.image = image is Bitmap ? (Bitmap)image : new Bitmap(image); }

        /// <summary>Null when the file is missing or is not an image.</summary>
        public static ZuImage FromFile(string path)
        {
            try { return new ZuImage(IxbeRix.ZuGraphics.LoadImage(path)); }
            catch (Exception) { return null; }
        }

        public bool isValid { get { return image != null; } }
        public int RetinaWidth { get { return image.Width; } }
        public int RetinaHeight { get { return image.Height; } }
        public float Width { get { return image.Width / scale; } }
        public float Height { get { return image.Height / scale; } }
        public Size Size { get { return new Size((int)Width, (int)Height); } }

        public void Dispose()
        {
            if (image != null) image.Dispose();
            image = null;
        }

        public static implicit operator Bitmap(ZuImage img) { return img == null ? null : img.image; }
        public static implicit operator ZuImage(Image img) { return img == null ? null : new ZuImage(img); }

        // WPF members last (see Geometry.cs).
        public ZuImage(System.Windows.Media.Imaging.BitmapSource source, float retinaScale) { image = Wpf.ToBitmap(source); scale = retinaScale; }
        /// <summary>The pixels are copied, so the source can be drawn on again afterwards.</summary>
        public ZuImage(System.Windows.Media.Imaging.BitmapSource source, bool copy) : this(source, 1f) { }
        public System.Windows.Media.Imaging.BitmapSource Img { get { return Wpf.ToImageSource(image, scale); } }
    }

    /// <summary>
    /// What a ZuGraphicsContext drew, with its pixel size. Turns into a WPF DrawingGroup on a cast.
    /// </summary>
    public class CachedGraphics
    {
        readonly ZuImage image;

        public CachedGraphics(ZuImage image) { this.image = image; }

        public SizeF RetinaSize { get { return new SizeF(image.RetinaWidth, image.RetinaHeight); } }

        public static implicit operator ZuImage(CachedGraphics g) { return g == null ? null : g.image; }

        // WPF members last (see Geometry.cs).
        public static implicit operator System.Windows.Media.DrawingGroup(CachedGraphics g) { return g == null ? null : Wpf.ToDrawing(g.image); }
    }

    /// <summary>
    /// Reads pixels of an image. Points are in pixels.
    /// </summary>
    public class ZuPixelData
    {
        readonly Bitmap image;

        public ZuPixelData(ZuImage image) { this.image = image; }

        public int Width { get { return image.Width; } }
        public int Height { get { return image.Height; } }
        public ZuColor GetPixelColor(PointF p) { return image.GetPixel((int)p.X, (int)p.Y); }
    }
}
