/*
 * Shows an enlarged view of the screen pixels under the cursor while an EyeDropper runs, and
 * passes on the colors it reports for left and right clicks. OnLoad creates the EyeDropper and
 * subscribes to its events, except in design mode; Start and Stop then drive it. Capture events
 * paint straight onto the preview panel, and the click-color events copy the dropper's color into
 * a field before raising this control's own event.
 */
namespace LorriBex
{
    #region Using directives

    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    using EyedropperTools;

    #endregion

    public class ZuEyeDropper : UserControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Target of the preview drawing; its client rectangle is where the captured bitmap is
        /// stretched.
        /// </summary>
        NoFlickerPanel pnlPixels;
        /// <summary>
        /// Null until OnLoad runs outside design mode, and still null if its construction there
        /// threw; Start and Stop check for this.
        /// </summary>
        EyeDropper eyeDropper1;

        //Event
        public event EventHandler LeftClickColorChanged;
        public event EventHandler RightClickColorChanged;

        /// <summary>
        /// Set only when LeftClickColorChanged has a subscriber, so without one it keeps its old
        /// value.
        /// </summary>
        Color leftClickedColor;
        Color rightClickedColor;

        public Color LeftClickedColor { get { return leftClickedColor; } }

        public Color RightClickedColor { get { return rightClickedColor; } }

        protected bool IsInDesignMode
        {
            get
            {
                // DesignMode alone is false inside constructors and for controls nested in
                // designer-hosted ones; the LicenseManager usage mode catches those cases.
                return DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            }
        }

        #region Constructors
        /// <summary>
        /// Creates a new control of this type.
        /// </summary>
        public ZuEyeDropper()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void Start()
        {
            // Does nothing before OnLoad has created the dropper or while the control is hidden.
            if (eyeDropper1 != null && Visible)
            {
                eyeDropper1.StartEyeDropper();
            }
        }

        public void Stop()
        {
            if (eyeDropper1 != null)
                eyeDropper1.StopEyeDropping();
        }

        private void InitializeComponent()
        {
            this.pnlPixels = new NoFlickerPanel();
            this.SuspendLayout();
            // 
            // pnlPixels
            // 
            this.pnlPixels.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlPixels.Location = new System.Drawing.Point(9, 6);
            this.pnlPixels.Name = "pnlPixels";
            this.pnlPixels.Size = new System.Drawing.Size(217, 51);
            this.pnlPixels.TabIndex = 0;
            // 
            // ZuEyeDropper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlPixels);
            this.Name = "ZuEyeDropper";
            this.Size = new System.Drawing.Size(237, 66);
            this.ResumeLayout(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (IsInDesignMode)
            {
                return;
            }
            // Any exception while creating or wiring the dropper is swallowed, leaving the control
            // without a working dropper.
            try
            {
                eyeDropper1 = new EyeDropper();
                this.eyeDropper1.BeginScreenCapture += new System.EventHandler(this.eyeDropper1_BeginScreenCapture);
                this.eyeDropper1.ScreenCaptured += new EyedropperTools.EyeDropper.ScreenCapturedArgs(this.eyeDropper1_ScreenCaptured);
                this.eyeDropper1.EndScreenCapture += new System.EventHandler(this.eyeDropper1_EndScreenCapture);
                this.eyeDropper1.LeftClickedColorChanged += new EventHandler(eyeDropper1_LeftClickedColorChanged);
                this.eyeDropper1.RightClickedColorChanged += new EventHandler(eyeDropper1_RightClickedColorChanged);
            }
            catch {}
        }

        void eyeDropper1_RightClickedColorChanged(object sender, EventArgs e)
        {
            // The color is copied only when someone listens, right before the event is raised with
            // this control as sender.
            if (RightClickColorChanged != null)
            {
                rightClickedColor = eyeDropper1.RightClickedColor;
                RightClickColorChanged(this, new EventArgs() );
            }
        }

        void eyeDropper1_LeftClickedColorChanged(object sender, EventArgs e)
        {
            if (LeftClickColorChanged != null)
            {
                leftClickedColor = eyeDropper1.LeftClickedColor;
                LeftClickColorChanged(this, new EventArgs());
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        #region EyeDropper event handlers

        //Event handler for capturing screen area around cursor
        void eyeDropper1_BeginScreenCapture(object sender, EventArgs e)
        {
        }

        //Event handler for recieving bitmap of captued screen
        void eyeDropper1_ScreenCaptured(Bitmap capturedPixels, Color capturedColor)
        {
            // Drawing goes straight onto the panel and is not kept, so any repaint of the panel
            // erases it until the next capture.
            using (Graphics g = this.pnlPixels.CreateGraphics())
            {
                // Nearest-neighbor scaling keeps each captured pixel as a sharp block instead of
                // blurring it.
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                g.DrawImage(capturedPixels, this.pnlPixels.ClientRectangle);
                // Picks the marker color by brightness: (200,150,100) sums to 450, above 384, so
                // the marker is black; (100,100,100) sums to 300, so it is white.
                bool bold = (capturedColor.R + capturedColor.G + capturedColor.B) > (128 + 128+ 128);
                // A 4x4 square centred on the panel marks the sampled pixel; at the 217x51 design
                // size its corner is (106,23).
                g.DrawRectangle(bold ? Pens.Black : Pens.White,
                    new Rectangle(pnlPixels.Width / 2 - 2, this.pnlPixels.Height / 2 - 2, 4, 4));
            }
        }

        //Event handler for screen capture done
        void eyeDropper1_EndScreenCapture(object sender, EventArgs e)
        {
            using (Graphics g = this.pnlPixels.CreateGraphics())
            {
                // Clears the preview by filling it with the system control color when capture
                // ends.
                g.FillRectangle(SystemBrushes.Control, this.pnlPixels.ClientRectangle);
            }
        }
        #endregion EyeDropper event handlers

        #endregion Methods
    }
}
