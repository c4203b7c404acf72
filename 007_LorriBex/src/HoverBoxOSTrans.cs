/*
 * Wraps a slider running up to 255 in a hover box so the translucency of the live video can be
 * changed. It can be dragged, or stepped by 5 with the two icons on either side of it. Each slider
 * value change is passed on as LiveTransChanged, with this box as the sender.
 */
using System;
using LorriBex;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace LorriBex
{
    /// <summary>
    /// HoverBox implentation to change the translucency percent of the video drawn on screen
    /// </summary>
    public class HoverBoxOSTrans : ZuHoverBox
    {
        IContainer components;
        private MB.Controls.ColorSlider csLiveTrans;
        private NoFlickerPanel plOSFrameIcon;
        private NoFlickerPanel plOSCamIcon;

        public byte LiveTrans
        {
            // The cast to byte keeps the value because Maximum is 255; the designer starts it at
            // 128.
            get { return (byte)csLiveTrans.Value; }
            set { csLiveTrans.Value = value; }
        }

        /// <summary>
        /// fires when the live view transparency changes
        /// </summary>
        public event EventHandler LiveTransChanged;

        public HoverBoxOSTrans(ZuRoundButton btn, Control owner)
            : base(btn, owner)
        {
            InitializeComponent();
        }

        private void csLiveTransChanged_ValueChanged(object sender, EventArgs e)
        {
            if (LiveTransChanged != null){LiveTransChanged(this, e);}
        }

        public void IncreaseLiveViewTrans()
        {
            // Steps only when a full 5 fits: 250 goes to 255, but 252 stays at 252 rather than
            // being clamped.
            if (csLiveTrans.Value <= (csLiveTrans.Maximum - 5))
            {
                csLiveTrans.Value += 5;
            }
        }

        public void DecreaseLiveViewTrans()
        {
            // Mirrors the upper check, so near Minimum the value is left as it is instead of going
            // below it.
            if (csLiveTrans.Value >= (csLiveTrans.Minimum + 5))
            {
                csLiveTrans.Value -= 5;
            }
        }

        private void plOSFrameIcon_Click(object sender, EventArgs e)
        {
            this.IncreaseLiveViewTrans();
        }

        private void plOSCamIcon_Click(object sender, EventArgs e)
        {
            this.DecreaseLiveViewTrans();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HoverBoxOSTrans));
            this.csLiveTrans = new MB.Controls.ColorSlider();
            this.plOSFrameIcon = new LorriBex.NoFlickerPanel();
            this.plOSCamIcon = new LorriBex.NoFlickerPanel();
            this.SuspendLayout();
            // 
            // csLiveTrans
            // 
            this.csLiveTrans.BackColor = System.Drawing.Color.Transparent;
            this.csLiveTrans.BarInnerColor = System.Drawing.Color.Gray;
            this.csLiveTrans.BarOuterColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.csLiveTrans.BarPenColor = System.Drawing.Color.Black;
            this.csLiveTrans.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.csLiveTrans.DrawFocusRectangle = false;
            this.csLiveTrans.DrawSemitransparentThumb = false;
            this.csLiveTrans.ElapsedInnerColor = System.Drawing.Color.Gray;
            this.csLiveTrans.ElapsedOuterColor = System.Drawing.Color.Black;
            this.csLiveTrans.LargeChange = ((uint)(5u));
            this.csLiveTrans.Location = new System.Drawing.Point(45, 14);
            this.csLiveTrans.Maximum = 255;
            this.csLiveTrans.Name = "csLiveTrans";
            this.csLiveTrans.Size = new System.Drawing.Size(140, 30);
            this.csLiveTrans.SmallChange = ((uint)(1u));
            this.csLiveTrans.TabIndex = 64;
            this.csLiveTrans.Text = " ";
            this.csLiveTrans.ThumbImageHorizontal = ((System.Drawing.Image)(resources.GetObject("csLiveTrans.ThumbImageHorizontal")));
            this.csLiveTrans.ThumbImageVertical = ((System.Drawing.Image)(resources.GetObject("csLiveTrans.ThumbImageVertical")));
            this.csLiveTrans.ThumbInnerColor = System.Drawing.Color.DarkGray;
            this.csLiveTrans.ThumbOuterColor = System.Drawing.Color.DimGray;
            this.csLiveTrans.ThumbPenColor = System.Drawing.Color.Black;
            this.csLiveTrans.ThumbRoundRectSize = new System.Drawing.Size(8, 8);
            this.csLiveTrans.ThumbSize = 20;
            this.csLiveTrans.Value = 128;
            this.csLiveTrans.ValueChanged += new System.EventHandler(this.csLiveTransChanged_ValueChanged);
            // 
            // plOSFrameIcon
            // 
            this.plOSFrameIcon.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("plOSFrameIcon.BackgroundImage")));
            this.plOSFrameIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.plOSFrameIcon.Cursor = System.Windows.Forms.Cursors.Hand;
            this.plOSFrameIcon.Location = new System.Drawing.Point(190, 17);
            this.plOSFrameIcon.Name = "plOSFrameIcon";
            this.plOSFrameIcon.Size = new System.Drawing.Size(23, 25);
            this.plOSFrameIcon.TabIndex = 65;
            this.plOSFrameIcon.Click += new System.EventHandler(this.plOSFrameIcon_Click);
            // 
            // plOSCamIcon
            // 
            this.plOSCamIcon.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("plOSCamIcon.BackgroundImage")));
            this.plOSCamIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.plOSCamIcon.Cursor = System.Windows.Forms.Cursors.Hand;
            this.plOSCamIcon.Location = new System.Drawing.Point(16, 14);
            this.plOSCamIcon.Name = "plOSCamIcon";
            this.plOSCamIcon.Size = new System.Drawing.Size(23, 29);
            this.plOSCamIcon.TabIndex = 66;
            this.plOSCamIcon.Click += new System.EventHandler(this.plOSCamIcon_Click);
            // 
            // HoverBoxOSTrans
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.plOSFrameIcon);
            this.Controls.Add(this.plOSCamIcon);
            this.Controls.Add(this.csLiveTrans);
            this.Name = "HoverBoxOSTrans";
            this.Size = new System.Drawing.Size(234, 66);
            this.ResumeLayout(false);

        }
    }
}
