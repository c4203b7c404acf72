using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using IxbeRix;

namespace LorriBex
{
    /// <summary>
    /// Popup that belongs to a ZuRoundButton: it lives hidden in owner and becomes the button's
    /// HoverBox, which ShowHoverBox places beside the button and shows. It hides again when focus
    /// leaves it or when HideHoverBoxes is called.
    /// </summary>
    public class ZuHoverBox : UserControl
    {
        private static readonly List<ZuHoverBox> hoverBoxes = new List<ZuHoverBox>();

        protected ZuRoundButton ownerButton;

        public ZuHoverBox(ZuRoundButton btn, Control owner)
        {
            ownerButton = btn;
            Visible = false;
            btn.HoverBox = this;
            owner.Controls.Add(this);
            hoverBoxes.Add(this);
        }

        public static void HideHoverBoxes()
        {
            foreach (ZuHoverBox box in hoverBoxes)
                box.Visible = false;
        }

        /// <summary>
        /// Redraws the rounded grey box behind the popup at its current size.
        /// </summary>
        public void UpdateBackgroundImage()
        {
            if (Width < 20 || Height < 20)
                return;
            GraphicsPath path = new GraphicsPath();
            int r = 16, w = Width - 8, h = Height - 8;
            path.AddArc(0, 0, r, r, 180, 90);
            path.AddArc(w - r, 0, r, r, 270, 90);
            path.AddArc(w - r, h - r, r, r, 0, 90);
            path.AddArc(0, h - r, r, r, 90, 90);
            path.CloseFigure();
            ZuImagePathEffects effects = new ZuImagePathEffects();
            effects.ShowStroke = true;
            effects.StrokeWidth = 1;
            effects.StrokeColour = Color.FromArgb(69, 69, 69);
            effects.Path = path;
            effects.ApplyInterfaceStyle();
            Image old = BackgroundImage;
            BackgroundImage = (Image)effects.CombinedImage.Clone();
            effects.Dispose();
            if (old != null)
                old.Dispose();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateBackgroundImage();
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            hoverBoxes.Remove(this);
            base.Dispose(disposing);
        }

        /// <summary>
        /// For the choice popups: adds a labelled outline button (three to a row) that, when
        /// clicked, gives the owner button its icon and value and closes the popups. A value only
        /// replaces one of its own kind, so a popup shared by palettes with different tool enums
        /// changes just the icon where its values do not apply.
        /// </summary>
        protected void AddChoice(string label, object value)
        {
            int i = Controls.Count;
            ZuOutlineToolBtn btn = new ZuOutlineToolBtn();
            btn.Location = new Point(16 + (i % 3) * 65, 12 + (i / 3) * 55);
            btn.IconImage = LabelIcon(label);
            btn.Value = value;
            btn.Click += new EventHandler(choice_Click);
            Controls.Add(btn);
            Size = new Size(16 + Math.Min(i + 1, 3) * 65 + 3, 12 + (i / 3 + 1) * 55 + 16);
            ownerButton.MultiMode = true;
        }

        private void choice_Click(object sender, EventArgs e)
        {
            ZuRoundButton choice = (ZuRoundButton)sender;
            ownerButton.IconImage = choice.IconImage;
            if (ownerButton.Value == null || ownerButton.Value.GetType() == choice.Value.GetType())
                ownerButton.Value = choice.Value;
            HideHoverBoxes();
            ownerButton.Refresh();
        }

        private static Image LabelIcon(string label)
        {
            Bitmap bmp = new Bitmap(48, 30);
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 7f))
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = sf.LineAlignment = StringAlignment.Center;
                g.DrawString(label, font, Brushes.Black, new RectangleF(0, 0, bmp.Width, bmp.Height), sf);
            }
            return bmp;
        }
    }
}
