using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ZuGraphics
{
    public static class ZuImageTools
    {
        /// <summary>
        /// How an image of another shape is fitted to a frame. The names in one group are one
        /// mode: the settings name it by its bars, the views by their scaling. The values are
        /// the settings list's order. Enum.GetName finds the second name of the first group and
        /// the first of the others, so those are the settings' names.
        /// </summary>
        public enum ResizeImageMode
        {
            /// <summary>Stretched to the frame's width and height.</summary>
            StretchToFit = 0, Letterbox = 0, Stretched = 0,
            /// <summary>Scaled whole into the frame, bars at the sides.</summary>
            PillarBox = 1, StretchImageToFit = 1,
            /// <summary>Scaled to cover the frame, the overhang cut off.</summary>
            Crop = 2, Cropped = 2, AspectFill = 2,
        }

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
