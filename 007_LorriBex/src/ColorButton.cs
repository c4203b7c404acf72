using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorriBex
{
    /// <summary>
    /// "More colours" button: a click opens the colour dialog seeded with Color, and a colour
    /// chosen there with OK becomes Color and raises Changed. With ShowPanel the face shows a
    /// swatch of Color, inset by ColourMargin; ShowSideArrow draws a drop-down arrow at the right.
    /// </summary>
    public class ColorButton : Button
    {
        public event EventHandler Changed;

        private Color color = Color.Black;
        private bool showPanel, showSideArrow = true;
        private int colourMargin = 3;

        public Color Color { get { return color; } set { color = value; Invalidate(); } }
        public bool ShowPanel { get { return showPanel; } set { showPanel = value; Invalidate(); } }
        public bool ShowSideArrow { get { return showSideArrow; } set { showSideArrow = value; Invalidate(); } }
        public int ColourMargin { get { return colourMargin; } set { colourMargin = value; Invalidate(); } }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (ColorPicker.ColorPickerDialog dlg = new ColorPicker.ColorPickerDialog(false))
            {
                dlg.SelectedColour = color;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    Color = dlg.SelectedColour;
                    if (Changed != null)
                        Changed(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int arrow = showSideArrow ? 12 : 0;
            if (showPanel)
            {
                Rectangle r = new Rectangle(colourMargin + 2, colourMargin + 2, Width - arrow - 2 * colourMargin - 5, Height - 2 * colourMargin - 5);
                using (SolidBrush b = new SolidBrush(color))
                    e.Graphics.FillRectangle(b, r);
                e.Graphics.DrawRectangle(Pens.Black, r);
            }
            if (showSideArrow)
            {
                int x = Width - arrow, y = Height / 2 - 2;
                e.Graphics.FillPolygon(Brushes.Black, new Point[] { new Point(x, y), new Point(x + 7, y), new Point(x + 3, y + 4) });
            }
        }
    }
}
