/*
 * Paints a resizable frame from eight resource images named by a prefix plus _tl, _tr, _bl, _br,
 * _t, _b, _l and _r. Corners are drawn at their own size and the edges are stretched between them.
 * A solid centre can be filled as well.
 */
using System.Resources;
using System.Drawing;

namespace LorriBex
{
    public class ZuBackground
    {
        public static void DrawImages(ResourceManager res, Graphics g, string prefix, int Width, int Height)
        {
            // Color.Empty tells the full overload to skip the centre fill.
            DrawImages(res, g, prefix, Width, Height, Color.Empty);
        }

        public static void DrawImages(ResourceManager res, Graphics g, string prefix, int Width, int Height,Color centerColor)
        {
            Image tr = (Image)res.GetObject(prefix + "_tr");
            Image tl = (Image)res.GetObject(prefix + "_tl");
            Image bl = (Image)res.GetObject(prefix + "_bl");
            Image br = (Image)res.GetObject(prefix + "_br");
            Image t = (Image)res.GetObject(prefix + "_t");
            Image b = (Image)res.GetObject(prefix + "_b");
            Image r = (Image)res.GetObject(prefix + "_r");
            Image l = (Image)res.GetObject(prefix + "_l");
            // draw corners
            g.DrawImage(tl, 0, 0);
            // Corners are anchored to the far sides by subtracting their own size, so a 200-wide
            // area with a 12-wide _tr image places it at x 188.
            g.DrawImage(tr, Width - tr.Width, 0);
            g.DrawImage(br, Width - br.Width, Height - br.Height);
            g.DrawImage(bl, 0, Height - bl.Height);

            // draw right left trim
            g.DrawImage(l,
                new Rectangle(0, tl.Height, l.Width, Height-(tl.Height+bl.Height)),
                new Rectangle(0, 0, l.Width, l.Height-2), GraphicsUnit.Pixel);
            // Each side edge is stretched over the height left between its two corners, with two
            // rows trimmed from the source. The left image is sampled from row 0 and the right
            // from row 1.
            g.DrawImage(r,
                new Rectangle(Width-r.Width, tr.Height, r.Width, Height-(tr.Height+br.Height)),
                new Rectangle(0, 1, r.Width, r.Height-2), GraphicsUnit.Pixel);

            // draw top trim
            g.DrawImage(t,
                new Rectangle(tl.Width, 0, Width - (tr.Width + tl.Width), t.Height),
                new Rectangle(0, 0, t.Width-1, t.Height),GraphicsUnit.Pixel);
            g.DrawImage(b,
                new Rectangle(bl.Width, Height-b.Height, Width - (br.Width + bl.Width), b.Height),
                new Rectangle(0, 0, b.Width - 1, b.Height), GraphicsUnit.Pixel);

            if (centerColor != Color.Empty)
            {
                using (Brush br2 = new SolidBrush(centerColor))g.FillRectangle(br2, new Rectangle(l.Width, t.Height, Width - (l.Width+r.Width), Height - (t.Height+b.Height)));
            }
        }
    }
}
