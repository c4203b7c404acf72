using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZuiOSLib
{
    /// <summary>
    /// Shared helpers of the model: deep copies through serialization, temp and unique paths, and
    /// small bitmap operations.
    /// </summary>
    public static partial class Utilities
    {
        /// <summary>
        /// Deep copy through the object's own serialization; null gives null.
        /// </summary>
        public static T Clone<T>(T source)
        {
            if (source == null) return default(T);
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, source);
                ms.Position = 0;
                return (T)bf.Deserialize(ms);
            }
        }

        /// <summary>
        /// The folder for undo files and other scratch files; created when missing.
        /// </summary>
        public static string GetLocalTempPath()
        {
            string path = Path.Combine(Path.GetTempPath(), "ZuiOSLib");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Returns the path unchanged when no file or folder has it, else the first free
        /// "name (n).ext" beside it.
        /// </summary>
        public static string GetUnqiueFilename(string path)
        {
            string dir = Path.GetDirectoryName(path), name = Path.GetFileNameWithoutExtension(path), ext = Path.GetExtension(path);
            string candidate = path;
            for (int n = 1; File.Exists(candidate) || Directory.Exists(candidate); n++)
                candidate = Path.Combine(dir, name + " (" + n + ")" + ext);
            return candidate;
        }

        public static Rectangle[] FillRectArray(ArrayList rects)
        {
            return (Rectangle[])rects.ToArray(typeof(Rectangle));
        }

        public static void DrawBlackFrame(out Bitmap frame, Color backColour, Size size)
        {
            frame = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(frame))
                g.Clear(backColour);
        }

        public static Image ResizeImage(Image source, Size size)
        {
            Bitmap result = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(source, 0, 0, size.Width, size.Height);
            }
            return result;
        }

        /// <summary>
        /// A copy of the bitmap with every pixel's alpha scaled by alpha/255, so transparent parts
        /// stay transparent.
        /// </summary>
        public static Bitmap AdjustAlphaLayerOfBitmap(Bitmap source, byte alpha)
        {
            Bitmap result = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
            ColorMatrix cm = new ColorMatrix();
            cm.Matrix33 = alpha / 255f;
            using (ImageAttributes ia = new ImageAttributes())
            using (Graphics g = Graphics.FromImage(result))
            {
                ia.SetColorMatrix(cm);
                g.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, ia);
            }
            return result;
        }
    }
}
