using System.Collections.Generic;
using System.IO;

namespace ZuiOSLib
{
    /// <summary>
    /// A pointer shape the core asks the GUI for (ChangeCursor), and the drag pointers the GUI
    /// makes from a control's picture. The core names the shape; only the GUI turns it into a WPF
    /// cursor.
    /// </summary>
    public class ZuCursor
    {
        enum Shape { Arrow, SizeWE }

        readonly Shape shape;
        ZuCursor(Shape shape) { this.shape = shape; }

        public static readonly ZuCursor Arrow = new ZuCursor(Shape.Arrow);
        /// <summary>Over a fade's grab handle, or while dragging one.</summary>
        public static readonly ZuCursor SizeWE = new ZuCursor(Shape.SizeWE);

        // Cursors made by CreateCursor, by name; kept as object so the core never loads WPF.
        static readonly Dictionary<string, object> made = new Dictionary<string, object>();

        // WPF members last (see 008's Geometry.cs).
        public System.Windows.Input.Cursor Cursor
        {
            get { return shape == Shape.SizeWE ? System.Windows.Input.Cursors.SizeWE : System.Windows.Input.Cursors.Arrow; }
        }

        /// <summary>
        /// A cursor showing the element as it looks now, held at its centre, made once per name.
        /// Written as a 32-bit .cur (at most 256 px square).
        /// </summary>
        public static System.Windows.Input.Cursor CreateCursor(System.Windows.UIElement element, string name)
        {
            object cursor;
            if (made.TryGetValue(name, out cursor))
                return (System.Windows.Input.Cursor)cursor;
            int w = System.Math.Max(1, System.Math.Min(256, (int)element.RenderSize.Width));
            int h = System.Math.Max(1, System.Math.Min(256, (int)element.RenderSize.Height));
            var rtb = new System.Windows.Media.Imaging.RenderTargetBitmap(w, h, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            rtb.Render(element);
            var bgra = new System.Windows.Media.Imaging.FormatConvertedBitmap(rtb, System.Windows.Media.PixelFormats.Bgra32, null, 0);
            byte[] pixels = new byte[w * h * 4];
            bgra.CopyPixels(pixels, w * 4, 0);
            int maskStride = (w + 31) / 32 * 4;

            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write((short)0); bw.Write((short)2); bw.Write((short)1);
            bw.Write((byte)(w % 256)); bw.Write((byte)(h % 256)); bw.Write((byte)0); bw.Write((byte)0);
            bw.Write((short)(w / 2)); bw.Write((short)(h / 2));
            bw.Write(40 + pixels.Length + maskStride * h); bw.Write(22);
            // BITMAPINFOHEADER: height covers the colour rows and the (empty) AND mask.
            bw.Write(40); bw.Write(w); bw.Write(h * 2); bw.Write((short)1); bw.Write((short)32);
            bw.Write(0); bw.Write(pixels.Length + maskStride * h); bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0);
            for (int y = h - 1; y >= 0; y--)
                bw.Write(pixels, y * w * 4, w * 4);
            bw.Write(new byte[maskStride * h]);
            bw.Flush();
            ms.Position = 0;
            System.Windows.Input.Cursor result = new System.Windows.Input.Cursor(ms);
            made[name] = result;
            return result;
        }
    }
}
