namespace LorriBex
{
    partial class ZuZoomControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZuZoomControl));
            this.zuBeveledPanel1 = new LorriBex.ZuBeveledPanel();
            this.zuGreyBox3 = new LorriBex.ZuGreyBox();
            this.lbZoomAmount = new System.Windows.Forms.Label();
            this.csZoom = new MB.Controls.ColorSlider();
            this.plImage = new LorriBex.NoFlickerPanel();
            this.btnZoomIn = new LorriBex.ZuRoundButton(this.components);
            this.btnZoomOut = new LorriBex.ZuRoundButton(this.components);
            this.zuBeveledPanel1.SuspendLayout();
            this.zuGreyBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // zuBeveledPanel1
            // 
            this.zuBeveledPanel1.BackColor = System.Drawing.Color.Transparent;
            this.zuBeveledPanel1.Controls.Add(this.zuGreyBox3);
            this.zuBeveledPanel1.Controls.Add(this.csZoom);
            this.zuBeveledPanel1.Controls.Add(this.plImage);
            this.zuBeveledPanel1.Controls.Add(this.btnZoomIn);
            this.zuBeveledPanel1.Controls.Add(this.btnZoomOut);
            this.zuBeveledPanel1.Location = new System.Drawing.Point(3, 3);
            this.zuBeveledPanel1.Name = "zuBeveledPanel1";
            this.zuBeveledPanel1.Size = new System.Drawing.Size(254, 114);
            this.zuBeveledPanel1.TabIndex = 2;
            // 
            // zuGreyBox3
            // 
            this.zuGreyBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.zuGreyBox3.Controls.Add(this.lbZoomAmount);
            this.zuGreyBox3.Location = new System.Drawing.Point(199, 75);
            this.zuGreyBox3.Name = "zuGreyBox3";
            this.zuGreyBox3.Size = new System.Drawing.Size(51, 32);
            this.zuGreyBox3.TabIndex = 67;
            // 
            // lbZoomAmount
            // 
            this.lbZoomAmount.BackColor = System.Drawing.Color.Transparent;
            this.lbZoomAmount.Font = new System.Drawing.Font("Arial", 8.5F, System.Drawing.FontStyle.Bold);
            this.lbZoomAmount.ForeColor = System.Drawing.Color.LawnGreen;
            this.lbZoomAmount.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbZoomAmount.Location = new System.Drawing.Point(0, 5);
            this.lbZoomAmount.Margin = new System.Windows.Forms.Padding(0);
            this.lbZoomAmount.Name = "lbZoomAmount";
            this.lbZoomAmount.Size = new System.Drawing.Size(50, 20);
            this.lbZoomAmount.TabIndex = 66;
            this.lbZoomAmount.Text = "100%";
            this.lbZoomAmount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // csZoom
            // 
            this.csZoom.BackColor = System.Drawing.Color.Transparent;
            this.csZoom.BarInnerColor = System.Drawing.Color.Gray;
            this.csZoom.BarOuterColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.csZoom.BarPenColor = System.Drawing.Color.Black;
            this.csZoom.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.csZoom.ElapsedInnerColor = System.Drawing.Color.Gray;
            this.csZoom.ElapsedOuterColor = System.Drawing.Color.Black;
            this.csZoom.LargeChange = ((uint)(5u));
            this.csZoom.Location = new System.Drawing.Point(209, 11);
            this.csZoom.Maximum = 900;
            this.csZoom.Name = "csZoom";
            this.csZoom.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.csZoom.Size = new System.Drawing.Size(30, 60);
            this.csZoom.SmallChange = ((uint)(1u));
            this.csZoom.TabIndex = 3;
            this.csZoom.Text = "csZoomAmount";
            this.csZoom.ThumbImageHorizontal = ((System.Drawing.Image)(resources.GetObject("csZoom.ThumbImageHorizontal")));
            this.csZoom.ThumbImageVertical = null;
            this.csZoom.ThumbInnerColor = System.Drawing.Color.Gray;
            this.csZoom.ThumbOuterColor = System.Drawing.Color.DimGray;
            this.csZoom.ThumbPenColor = System.Drawing.Color.Black;
            this.csZoom.ThumbRoundRectSize = new System.Drawing.Size(8, 8);
            this.csZoom.Value = 900;
            this.csZoom.Scroll += new System.Windows.Forms.ScrollEventHandler(this.csZoom_Scroll);
            // 
            // plImage
            // 
            this.plImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.plImage.Location = new System.Drawing.Point(67, 9);
            this.plImage.Name = "plImage";
            this.plImage.Size = new System.Drawing.Size(130, 97);
            this.plImage.TabIndex = 2;
            this.plImage.Paint += new System.Windows.Forms.PaintEventHandler(this.plImage_Paint);
            this.plImage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.plImage_MouseDown);
            this.plImage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.plImage_MouseMove);
            this.plImage.MouseUp += new System.Windows.Forms.MouseEventHandler(this.plImage_MouseUp);
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.ButtonColour = LorriBex.ZuRoundButton.ButtonColor.LightBlue;
            this.btnZoomIn.ButtonSelectedColour = LorriBex.ZuRoundButton.ButtonColor.LightBlue;
            this.btnZoomIn.ButtonShape = LorriBex.ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnZoomIn.ButtonText = "";
            this.btnZoomIn.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnZoomIn.CornerRadius = 10;
            this.btnZoomIn.DropShadowDistance = ((ushort)(3));
            this.btnZoomIn.HoverBox = null;
            this.btnZoomIn.IconImage = ((System.Drawing.Image)(resources.GetObject("btnZoomIn.IconImage")));
            this.btnZoomIn.IconOffset = new System.Drawing.Point(-3, -2);
            this.btnZoomIn.InnerBevelBlurrAmount = 2F;
            this.btnZoomIn.InnerBevelDepth = ((ushort)(2));
            this.btnZoomIn.InnerBevelWidth = ((ushort)(7));
            this.btnZoomIn.InnerGlowBlurrAmount = 3.2F;
            this.btnZoomIn.InnerGlowBlurrSize = ((ushort)(11));
            this.btnZoomIn.InnerGlowWidth = ((ushort)(5));
            this.btnZoomIn.LeftTrim = ((ushort)(0));
            this.btnZoomIn.Location = new System.Drawing.Point(3, 3);
            this.btnZoomIn.MultiModeArrowPos = new System.Drawing.Point(0, 0);
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnZoomIn.RightTrim = ((ushort)(0));
            this.btnZoomIn.RollOverImage = null;
            this.btnZoomIn.Rotate = ((ushort)(0));
            this.btnZoomIn.Selected = true;
            this.btnZoomIn.SelectedIconImage = null;
            this.btnZoomIn.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnZoomIn.SelectedOverlayIconImage = null;
            this.btnZoomIn.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnZoomIn.SelfControlSelected = false;
            this.btnZoomIn.ShowImagesAtDesignTime = false;
            this.btnZoomIn.Size = new System.Drawing.Size(65, 57);
            this.btnZoomIn.StrokeColor = System.Drawing.Color.Black;
            this.btnZoomIn.StrokeWidth = ((ushort)(2));
            this.btnZoomIn.TabIndex = 0;
            this.btnZoomIn.Value = null;
            this.btnZoomIn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnZoomIn_MouseDown);
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.ButtonColour = LorriBex.ZuRoundButton.ButtonColor.LightBlue;
            this.btnZoomOut.ButtonSelectedColour = LorriBex.ZuRoundButton.ButtonColor.LightBlue;
            this.btnZoomOut.ButtonShape = LorriBex.ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnZoomOut.ButtonText = "";
            this.btnZoomOut.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnZoomOut.CornerRadius = 10;
            this.btnZoomOut.DropShadowDistance = ((ushort)(3));
            this.btnZoomOut.HoverBox = null;
            this.btnZoomOut.IconImage = ((System.Drawing.Image)(resources.GetObject("btnZoomOut.IconImage")));
            this.btnZoomOut.IconOffset = new System.Drawing.Point(-3, -2);
            this.btnZoomOut.InnerBevelBlurrAmount = 2F;
            this.btnZoomOut.InnerBevelDepth = ((ushort)(2));
            this.btnZoomOut.InnerBevelWidth = ((ushort)(7));
            this.btnZoomOut.InnerGlowBlurrAmount = 3.2F;
            this.btnZoomOut.InnerGlowBlurrSize = ((ushort)(11));
            this.btnZoomOut.InnerGlowWidth = ((ushort)(5));
            this.btnZoomOut.LeftTrim = ((ushort)(0));
            this.btnZoomOut.Location = new System.Drawing.Point(3, 56);
            this.btnZoomOut.MultiModeArrowPos = new System.Drawing.Point(0, 0);
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnZoomOut.RightTrim = ((ushort)(0));
            this.btnZoomOut.RollOverImage = null;
            this.btnZoomOut.Rotate = ((ushort)(0));
            this.btnZoomOut.Selected = false;
            this.btnZoomOut.SelectedIconImage = null;
            this.btnZoomOut.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnZoomOut.SelectedOverlayIconImage = null;
            this.btnZoomOut.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnZoomOut.SelfControlSelected = false;
            this.btnZoomOut.ShowImagesAtDesignTime = false;
            this.btnZoomOut.Size = new System.Drawing.Size(65, 57);
            this.btnZoomOut.StrokeColor = System.Drawing.Color.Black;
            this.btnZoomOut.StrokeWidth = ((ushort)(2));
            this.btnZoomOut.TabIndex = 1;
            this.btnZoomOut.Value = null;
            this.btnZoomOut.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnZoomOut_MouseDown);
            // 
            // ZuZoomControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.zuBeveledPanel1);
            this.Name = "ZuZoomControl";
            this.Size = new System.Drawing.Size(263, 123);
            this.zuBeveledPanel1.ResumeLayout(false);
            this.zuGreyBox3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion


        ZuBeveledPanel zuBeveledPanel1;
        private ZuRoundButton btnZoomIn;
        private ZuRoundButton btnZoomOut;
        private NoFlickerPanel plImage;
        private MB.Controls.ColorSlider csZoom;
        private System.Windows.Forms.Label lbZoomAmount;
        private ZuGreyBox zuGreyBox3;
        
    }
}
