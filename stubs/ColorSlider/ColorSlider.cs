// Stand-in for the outside ColorSlider control (MB.Controls.ColorSlider), which is not served
// here: a plain owner-drawn slider with the members LorriBex's designers set. Dragging or the
// arrow keys move the thumb and raise Scroll and ValueChanged; setting Value raises ValueChanged.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MB.Controls
{
    public class ColorSlider : Control
    {
        public event EventHandler ValueChanged;
        public event ScrollEventHandler Scroll;

        private int m_value, m_min, m_max = 100;

        public ColorSlider()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            Size = new Size(200, 30);
        }

        public int Value
        {
            get { return m_value; }
            set
            {
                value = Math.Max(m_min, Math.Min(m_max, value));
                if (value == m_value)
                    return;
                m_value = value;
                Invalidate();
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }
        public int Minimum { get { return m_min; } set { m_min = value; if (m_max < value) m_max = value; Value = m_value; } }
        public int Maximum { get { return m_max; } set { m_max = value; if (m_min > value) m_min = value; Value = m_value; } }
        public uint SmallChange { get; set; } = 1;
        public uint LargeChange { get; set; } = 5;
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public int ThumbSize { get; set; } = 15;
        public Image ThumbImageHorizontal { get; set; }
        public Image ThumbImageVertical { get; set; }
        public Color BarInnerColor { get; set; } = Color.Gray;
        public Color BarOuterColor { get; set; } = Color.DimGray;
        public Color BarPenColor { get; set; } = Color.Black;
        public Color ElapsedInnerColor { get; set; } = Color.Gray;
        public Color ElapsedOuterColor { get; set; } = Color.Black;
        public Color ThumbInnerColor { get; set; } = Color.DarkGray;
        public Color ThumbOuterColor { get; set; } = Color.DimGray;
        public Color ThumbPenColor { get; set; } = Color.Black;
        public Size BorderRoundRectSize { get; set; } = new Size(8, 8);
        public Size ThumbRoundRectSize { get; set; } = new Size(8, 8);
        public bool DrawFocusRectangle { get; set; }
        public bool DrawSemitransparentThumb { get; set; }

        private bool Vertical { get { return Orientation == Orientation.Vertical; } }
        private int Track { get { return Math.Max(1, (Vertical ? Height : Width) - ThumbSize); } }

        /// <summary>Thumb offset along the track; vertical sliders have Minimum at the bottom.</summary>
        private int ThumbPos
        {
            get
            {
                int pos = m_max == m_min ? 0 : (int)((long)(m_value - m_min) * Track / (m_max - m_min));
                return Vertical ? Track - pos : pos;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            int half = ThumbSize / 2, pos = ThumbPos;
            Rectangle bar = Vertical ? new Rectangle(Width / 2 - 2, half, 4, Height - ThumbSize) : new Rectangle(half, Height / 2 - 2, Width - ThumbSize, 4);
            Rectangle elapsed = Vertical ? new Rectangle(bar.X, pos + half, 4, bar.Bottom - pos - half) : new Rectangle(bar.X, bar.Y, pos, 4);
            using (Brush b = new SolidBrush(BarInnerColor)) g.FillRectangle(b, bar);
            using (Brush b = new SolidBrush(ElapsedInnerColor)) g.FillRectangle(b, elapsed);
            using (Pen p = new Pen(BarPenColor)) g.DrawRectangle(p, bar);

            Rectangle thumb = Vertical ? new Rectangle(0, pos, Width - 1, ThumbSize) : new Rectangle(pos, 0, ThumbSize, Height - 1);
            Image img = Vertical ? ThumbImageVertical : ThumbImageHorizontal;
            if (img != null)
                g.DrawImage(img, thumb.X + (thumb.Width - img.Width) / 2, thumb.Y + (thumb.Height - img.Height) / 2, img.Width, img.Height);
            else
            {
                int alpha = DrawSemitransparentThumb ? 160 : 255;
                using (Brush b = new LinearGradientBrush(thumb, Color.FromArgb(alpha, ThumbOuterColor), Color.FromArgb(alpha, ThumbInnerColor), Vertical ? 0f : 90f))
                    g.FillRectangle(b, thumb);
                using (Pen p = new Pen(ThumbPenColor)) g.DrawRectangle(p, thumb);
            }
            if (DrawFocusRectangle && Focused)
                ControlPaint.DrawFocusRectangle(g, ClientRectangle);
            base.OnPaint(e);
        }

        private void MoveTo(Point p, ScrollEventType type)
        {
            int along = (Vertical ? Track - (p.Y - ThumbSize / 2) : p.X - ThumbSize / 2);
            along = Math.Max(0, Math.Min(Track, along));
            Step(m_min + (int)Math.Round((double)along * (m_max - m_min) / Track) - m_value, type);
        }

        private void Step(int delta, ScrollEventType type)
        {
            int old = m_value;
            Value = m_value + delta;
            if (Scroll != null)
                Scroll(this, new ScrollEventArgs(type, old, m_value, Vertical ? ScrollOrientation.VerticalScroll : ScrollOrientation.HorizontalScroll));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                Capture = true;
                MoveTo(e.Location, ScrollEventType.ThumbTrack);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Capture && e.Button == MouseButtons.Left)
                MoveTo(e.Location, ScrollEventType.ThumbTrack);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (Capture)
            {
                Capture = false;
                Step(0, ScrollEventType.EndScroll);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Step(Math.Sign(e.Delta) * (int)SmallChange, e.Delta > 0 ? ScrollEventType.SmallIncrement : ScrollEventType.SmallDecrement);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case Keys.Right: case Keys.Up: Step((int)SmallChange, ScrollEventType.SmallIncrement); break;
                case Keys.Left: case Keys.Down: Step(-(int)SmallChange, ScrollEventType.SmallDecrement); break;
                case Keys.PageUp: Step((int)LargeChange, ScrollEventType.LargeIncrement); break;
                case Keys.PageDown: Step(-(int)LargeChange, ScrollEventType.LargeDecrement); break;
            }
        }
    }
}
