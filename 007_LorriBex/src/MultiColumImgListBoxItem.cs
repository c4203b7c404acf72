/*
 * Draws one selectable tile: an image scaled to fit inside the padding and centred, over the
 * system highlight colour while Selected is set. The tile also carries an arbitrary Value for its
 * owner to read back, and setting Selected repaints it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LorriBex
{
    /// <summary>
    /// One tile of ZuMultiColumnImageListBox: the image fitted inside the padding, on a highlight
    /// when selected. Click comes from Control.
    /// </summary>
    public class MultiColumImgListBoxItem : Control
    {
        private readonly Image image;
        private readonly object value;
        private bool selected;

        public MultiColumImgListBoxItem(Image img, int width, int height, object value, int hPad, int vPad)
        {
            // All painting happens in OnPaint, double buffered and redone on resize, so the full
            // clear does not flicker and the fit is recomputed for the new size.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            image = img;
            this.value = value;
            Size = new Size(width, height);
            Padding = new Padding(hPad, vPad, hPad, vPad);
            Cursor = Cursors.Hand;
        }

        public object Value { get { return value; } }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(selected ? SystemColors.Highlight : BackColor);
            Rectangle r = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
            // Skips drawing when there is no image or the padding leaves no room.
            if (image != null && r.Width > 0 && r.Height > 0)
            {
                // Example: an 80x60 inner area and a 160x90 image give scale min(0.5, 0.667) =
                // 0.5, so 80x45 drawn 7 units down.
                float scale = System.Math.Min((float)r.Width / image.Width, (float)r.Height / image.Height);
                int w = (int)(image.Width * scale), h = (int)(image.Height * scale);
                e.Graphics.DrawImage(image, r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h);
            }
            // Paint handlers run after the tile is drawn, so they draw over it.
            base.OnPaint(e);
        }
    }
}
