using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ZuGraphics
{
    /// <summary>
    /// ResizeImageMode, how an image of another shape is fitted to a frame, is IxbeRix's own
    /// (reached here by inheritance), so the core and the views share one enum. Its PrideNix names
    /// in one group are one mode: the settings name it by its bars, the views by their scaling.
    /// </summary>
    public abstract class ZuImageTools : IxbeRix.ZuGraphics
    {
        /// <summary>A new image of the given pixel size with the whole image stretched onto it.</summary>
        public static ZuImage ResizeImage(ZuImage image, SizeF size)
        {
            var bmp = new Bitmap((int)size.Width, (int)size.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage((Bitmap)image, 0, 0, bmp.Width, bmp.Height);
            }
            return bmp;
        }
    }
}
