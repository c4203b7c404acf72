/*
 * Edits a colour as hue, saturation and brightness plus an optional alpha, drawn as a
 * saturation/brightness square, a hue bar, an opacity bar and a result swatch. The HSV fields are
 * the control's state. SelectedColor's setter derives them from an RGB colour, and mouse picks
 * change one or two of them. Both paths end in SetColor, which stores the RGB result, repaints,
 * and raises the event only when the colour differs. OnMouseDown fixes which area a drag edits, so
 * later moves keep editing that area even outside it until OnMouseUp clears it. Every layout
 * rectangle is recomputed from the current size each time it is used.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ColorPicker
{
    /// <summary>
    /// Colour editor: a saturation/brightness square, a hue bar and, when showOpacity is set, an
    /// opacity bar, with a swatch of the result below. Pressing or dragging in any of them
    /// changes SelectedColor and raises SelectedColourChanged.
    /// </summary>
    public class ColorPickerCtrl : UserControl
    {
        public event EventHandler<ColourSelectEventArgs2> SelectedColourChanged;

        /// <summary>
        /// Fixed at construction; when false, alpha is pinned at 255 and the opacity bar is neither
        /// drawn nor hit-tested.
        /// </summary>
        private readonly bool m_showOpacity;
        /// <summary>
        /// Hue in degrees, 0 to just under 360; m_sat and m_bri are fractions from 0 to 1. They are
        /// kept apart from m_color, so dragging brightness to 0 keeps the hue the user picked.
        /// </summary>
        private float m_hue;
        private float m_sat;
        private float m_bri;
        private int m_alpha = 255;
        private Color m_color = Color.Black;
        /// <summary>
        /// Area being dragged: 0 is the square, 1 the hue bar, 2 the opacity bar and -1 none; Pick
        /// does nothing while it is -1.
        /// </summary>
        private int m_dragArea = -1;

        public ColorPickerCtrl(bool showOpacity)
        {
            m_showOpacity = showOpacity;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Color SelectedColor
        {
            get { return m_color; }
            set
            {
                // Value is the largest channel and saturation the spread over it; e.g. (255,128,0)
                // gives max 1 and min 0, so s = 1, v = 1, and GetHue gives about 30.
                float max = Math.Max(value.R, Math.Max(value.G, value.B)) / 255f;
                float min = Math.Min(value.R, Math.Min(value.G, value.B)) / 255f;
                m_hue = value.GetHue();
                // Black has a max of 0, which would divide by zero, so its saturation is taken as
                // 0.
                m_sat = max == 0 ? 0 : (max - min) / max;
                m_bri = max;
                m_alpha = m_showOpacity ? value.A : 255;
                // Without opacity the stored colour is forced opaque, so the setter and Pick agree
                // on alpha 255.
                SetColor(m_showOpacity || value.A == 255 ? value : Color.FromArgb(255, value));
            }
        }

        private void SetColor(Color colour)
        {
            // Compared before storing: the event fires only on a real change, though the control
            // repaints either way.
            bool changed = colour != m_color;
            m_color = colour;
            Invalidate();
            if (changed && SelectedColourChanged != null)
                SelectedColourChanged(this, new ColourSelectEventArgs2());
        }

        private static Color FromHsv(int alpha, float h, float s, float v)
        {
            // Sector of the hue wheel, 0 to 5, where the modulo folds 360 back to red; f is the
            // position inside the sector. E.g. h = 90, s = v = 1 gives i = 1, f = 0.5, q = 128 and
            // p = 0, so case 1 returns (128,255,0).
            int i = (int)(h / 60) % 6;
            float f = h / 60 - (int)(h / 60);
            int p = (int)Math.Round(255 * v * (1 - s));
            int q = (int)Math.Round(255 * v * (1 - f * s));
            int t = (int)Math.Round(255 * v * (1 - (1 - f) * s));
            int w = (int)Math.Round(255 * v);
            switch (i)
            {
                case 0: return Color.FromArgb(alpha, w, t, p);
                case 1: return Color.FromArgb(alpha, q, w, p);
                case 2: return Color.FromArgb(alpha, p, w, t);
                case 3: return Color.FromArgb(alpha, p, q, w);
                case 4: return Color.FromArgb(alpha, t, p, w);
                default: return Color.FromArgb(alpha, w, p, q);
            }
        }

        // Layout: the square on the left, the bars to its right, the swatch underneath.
        private Rectangle SquareRect
        {
            get
            {
                // Square side is the width left after two 8-pixel margins and one or two 28-pixel
                // bar columns, or the height less room for the swatch, whichever is smaller, and
                // at least 10. E.g. 300x250 with opacity gives min(228, 202) = 202.
                int side = Math.Max(10, Math.Min(Width - 16 - (m_showOpacity ? 56 : 28), Height - 48));
                return new Rectangle(8, 8, side, side);
            }
        }
        private Rectangle HueRect
        {
            get
            {
                Rectangle s = SquareRect;
                return new Rectangle(s.Right + 8, s.Top, 20, s.Height);
            }
        }
        private Rectangle AlphaRect
        {
            get
            {
                Rectangle h = HueRect;
                return new Rectangle(h.Right + 8, h.Top, 20, h.Height);
            }
        }
        private Rectangle SwatchRect
        {
            get
            {
                Rectangle s = SquareRect;
                return new Rectangle(s.Left, s.Bottom + 8, Math.Max(10, Width - 16), 24);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle sq = SquareRect;
            Rectangle hue = HueRect;
            Rectangle alpha = AlphaRect;
            Rectangle sw = SwatchRect;

            // The square is three layers: the pure hue, a white fade that whitens toward the left
            // (low saturation), and a black fade that darkens downward (low brightness).
            using (SolidBrush b = new SolidBrush(FromHsv(255, m_hue, 1, 1)))
                g.FillRectangle(b, sq);
            using (LinearGradientBrush b = new LinearGradientBrush(sq, Color.White, Color.FromArgb(0, Color.White), LinearGradientMode.Horizontal))
                g.FillRectangle(b, sq);
            using (LinearGradientBrush b = new LinearGradientBrush(sq, Color.FromArgb(0, Color.Black), Color.Black, LinearGradientMode.Vertical))
                g.FillRectangle(b, sq);
            // Saturation maps to x and inverted brightness to y, the same mapping Pick reverses.
            int mx = sq.Left + (int)(m_sat * (sq.Width - 1));
            int my = sq.Top + (int)((1 - m_bri) * (sq.Height - 1));
            g.DrawEllipse(m_bri > 0.5f ? Pens.Black : Pens.White, mx - 4, my - 4, 8, 8);

            using (LinearGradientBrush b = new LinearGradientBrush(hue, Color.Red, Color.Red, LinearGradientMode.Vertical))
            {
                ColorBlend blend = new ColorBlend();
                blend.Colors = new Color[] { Color.Red, Color.Yellow, Color.Lime, Color.Cyan, Color.Blue, Color.Magenta, Color.Red };
                // Keys sit at 60-degree steps, so a y fraction of the bar times 360 is the hue
                // that Pick reads back.
                blend.Positions = new float[] { 0, 1 / 6f, 2 / 6f, 3 / 6f, 4 / 6f, 5 / 6f, 1 };
                b.InterpolationColors = blend;
                g.FillRectangle(b, hue);
            }
            DrawMarker(g, hue, m_hue / 360f);

            if (m_showOpacity)
            {
                DrawChecks(g, alpha);
                // Opaque at the top to transparent at the bottom, matching Pick's 255 * (1 - fy).
                using (LinearGradientBrush b = new LinearGradientBrush(alpha, Color.FromArgb(255, m_color), Color.FromArgb(0, m_color), LinearGradientMode.Vertical))
                    g.FillRectangle(b, alpha);
                DrawMarker(g, alpha, 1 - m_alpha / 255f);
            }

            DrawChecks(g, sw);
            using (SolidBrush b = new SolidBrush(m_color))
                g.FillRectangle(b, sw);
            g.DrawRectangle(Pens.Black, sw.X, sw.Y, sw.Width - 1, sw.Height - 1);
            base.OnPaint(e);
        }

        private static void DrawMarker(Graphics g, Rectangle bar, float pos)
        {
            // Bar fraction to pixel row; the outline reaches 2 pixels past each side of the bar.
            int y = bar.Top + (int)(pos * (bar.Height - 1));
            g.DrawRectangle(Pens.Black, bar.Left - 2, y - 2, bar.Width + 3, 4);
        }

        private static void DrawChecks(Graphics g, Rectangle r)
        {
            using (HatchBrush b = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.LightGray, Color.White))
                g.FillRectangle(b, r);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press outside every area sets -1, so the drag that follows changes nothing.
            if (SquareRect.Contains(e.Location))
                m_dragArea = 0;
            else if (HueRect.Contains(e.Location))
                m_dragArea = 1;
            else if (m_showOpacity && AlphaRect.Contains(e.Location))
                m_dragArea = 2;
            else
                m_dragArea = -1;
            Pick(e.Location);
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                Pick(e.Location);
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_dragArea = -1;
            base.OnMouseUp(e);
        }

        private void Pick(Point p)
        {
            Rectangle r = m_dragArea == 0 ? SquareRect : m_dragArea == 1 ? HueRect : AlphaRect;
            // Clamped to 0..1 so a drag past an edge holds the extreme value; e.g. in a 202-pixel
            // square at left 8, x = 109 gives fx = 101/201, about 0.5.
            float fx = Math.Max(0, Math.Min(1, (p.X - r.Left) / (float)(r.Width - 1)));
            float fy = Math.Max(0, Math.Min(1, (p.Y - r.Top) / (float)(r.Height - 1)));
            switch (m_dragArea)
            {
                case 0:
                    m_sat = fx;
                    m_bri = 1 - fy;
                    break;
                case 1:
                    // Capped below 360, although FromHsv would also fold 360 to red.
                    m_hue = Math.Min(359.9f, fy * 360);
                    break;
                case 2:
                    // Top of the bar is opaque: fy 0 gives 255 and fy 1 gives 0.
                    m_alpha = (int)Math.Round(255 * (1 - fy));
                    break;
                default:
                    return;
            }
            SetColor(FromHsv(m_alpha, m_hue, m_sat, m_bri));
        }
    }
}
