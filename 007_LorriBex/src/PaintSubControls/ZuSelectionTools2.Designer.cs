namespace LorriBex.PaintSubControls
{
    partial class ZuSelectionTools2
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ZuRoundButton btnTransform;
        private ZuRoundButton btnCut;
        private ZuBeveledPanel zuTolerance;
        private MB.Controls.ColorSlider csFillTolerance;
        private ZuGreyBox zuGreyBox3;
        private System.Windows.Forms.Label lblTolerance;
        private ZuRoundButton btnCopy;
        private ZuRoundButton btnPaste;
        private System.Windows.Forms.ToolTip toolTip1;
        private ZuBeveledPanel zuBeveledPanel1;
        private ZuRoundButton btnVerticalFlip;
        private ZuRoundButton btnHorizontalFlip;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZuSelectionTools2));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnCopy = new ZuRoundButton(this.components);
            this.btnPaste = new ZuRoundButton(this.components);
            this.btnCut = new ZuRoundButton(this.components);
            this.btnHorizontalFlip = new ZuRoundButton(this.components);
            this.btnVerticalFlip = new ZuRoundButton(this.components);
            this.btnTransform = new ZuRoundButton(this.components);
            this.zuBeveledPanel1 = new ZuBeveledPanel();
            this.zuTolerance = new ZuBeveledPanel();
            this.csFillTolerance = new MB.Controls.ColorSlider();
            this.zuGreyBox3 = new ZuGreyBox();
            this.lblTolerance = new System.Windows.Forms.Label();

            this.zuBeveledPanel1.SuspendLayout();
            this.zuTolerance.SuspendLayout();
            this.zuGreyBox3.SuspendLayout();
            this.SuspendLayout();

            // 
            // btnCopy
            // 
            this.btnCopy.ButtonColour = ZuRoundButton.ButtonColor.Blue;
            this.btnCopy.ButtonSelectedColour = ZuRoundButton.ButtonColor.Red;
            this.btnCopy.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnCopy.ButtonText = "";
            this.btnCopy.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnCopy.CornerRadius = 20;
            this.btnCopy.DropShadowDistance = 3;
            this.btnCopy.HoverBox = null;
            this.btnCopy.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnCopy.IconImage = ((System.Drawing.Image)(resources.GetObject("btnCopy.IconImage")));
            this.btnCopy.IconOffset = new System.Drawing.Point(0, 0);
            this.btnCopy.InnerBevelBlurrAmount = 2F;
            this.btnCopy.InnerBevelDepth = 2;
            this.btnCopy.InnerBevelWidth = 7;
            this.btnCopy.InnerGlowBlurrAmount = 3.2F;
            this.btnCopy.InnerGlowBlurrSize = 11;
            this.btnCopy.InnerGlowWidth = 5;
            this.btnCopy.LeftTrim = 0;
            this.btnCopy.Location = new System.Drawing.Point(60, 4);
            this.btnCopy.MultiModeArrowPos = new System.Drawing.Point(0, 0);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnCopy.RefreshButton = false;
            this.btnCopy.RightTrim = 0;
            this.btnCopy.RollOverImage = null;
            this.btnCopy.Rotate = 0;
            this.btnCopy.Selected = false;
            this.btnCopy.SelectedIconImage = null;
            this.btnCopy.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnCopy.SelectedOverlayIconImage = null;
            this.btnCopy.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnCopy.SelfControlSelected = false;
            this.btnCopy.ShowImagesAtDesignTime = true;
            this.btnCopy.Size = new System.Drawing.Size(56, 50);
            this.btnCopy.StrokeColor = System.Drawing.Color.Black;
            this.btnCopy.StrokeWidth = 3;
            this.btnCopy.TabIndex = 70;
            this.toolTip1.SetToolTip(this.btnCopy, "Copy");
            this.btnCopy.Value = null;
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // btnPaste
            // 
            this.btnPaste.ButtonColour = ZuRoundButton.ButtonColor.Blue;
            this.btnPaste.ButtonSelectedColour = ZuRoundButton.ButtonColor.Red;
            this.btnPaste.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnPaste.ButtonText = "";
            this.btnPaste.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnPaste.CornerRadius = 20;
            this.btnPaste.DropShadowDistance = 3;
            this.btnPaste.HoverBox = null;
            this.btnPaste.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnPaste.IconImage = ((System.Drawing.Image)(resources.GetObject("btnPaste.IconImage")));
            this.btnPaste.IconOffset = new System.Drawing.Point(0, 0);
            this.btnPaste.InnerBevelBlurrAmount = 2F;
            this.btnPaste.InnerBevelDepth = 2;
            this.btnPaste.InnerBevelWidth = 7;
            this.btnPaste.InnerGlowBlurrAmount = 3.2F;
            this.btnPaste.InnerGlowBlurrSize = 11;
            this.btnPaste.InnerGlowWidth = 5;
            this.btnPaste.LeftTrim = 0;
            this.btnPaste.Location = new System.Drawing.Point(112, 4);
            this.btnPaste.MultiModeArrowPos = new System.Drawing.Point(0, 0);
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnPaste.RefreshButton = false;
            this.btnPaste.RightTrim = 0;
            this.btnPaste.RollOverImage = null;
            this.btnPaste.Rotate = 0;
            this.btnPaste.Selected = false;
            this.btnPaste.SelectedIconImage = null;
            this.btnPaste.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnPaste.SelectedOverlayIconImage = null;
            this.btnPaste.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnPaste.SelfControlSelected = false;
            this.btnPaste.ShowImagesAtDesignTime = false;
            this.btnPaste.Size = new System.Drawing.Size(56, 49);
            this.btnPaste.StrokeColor = System.Drawing.Color.Black;
            this.btnPaste.StrokeWidth = 3;
            this.btnPaste.TabIndex = 71;
            this.toolTip1.SetToolTip(this.btnPaste, "Paste");
            this.btnPaste.Value = null;
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            // 
            // btnCut
            // 
            this.btnCut.ButtonColour = ZuRoundButton.ButtonColor.Blue;
            this.btnCut.ButtonSelectedColour = ZuRoundButton.ButtonColor.Red;
            this.btnCut.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnCut.ButtonText = "";
            this.btnCut.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnCut.CornerRadius = 20;
            this.btnCut.DropShadowDistance = 3;
            this.btnCut.HoverBox = null;
            this.btnCut.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnCut.IconImage = ((System.Drawing.Image)(resources.GetObject("btnCut.IconImage")));
            this.btnCut.IconOffset = new System.Drawing.Point(0, 0);
            this.btnCut.InnerBevelBlurrAmount = 2F;
            this.btnCut.InnerBevelDepth = 2;
            this.btnCut.InnerBevelWidth = 7;
            this.btnCut.InnerGlowBlurrAmount = 3.2F;
            this.btnCut.InnerGlowBlurrSize = 11;
            this.btnCut.InnerGlowWidth = 5;
            this.btnCut.LeftTrim = 0;
            this.btnCut.Location = new System.Drawing.Point(7, 4);
            this.btnCut.MultiModeArrowPos = new System.Drawing.Point(0, 0);
            this.btnCut.Name = "btnCut";
            this.btnCut.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnCut.RefreshButton = false;
            this.btnCut.RightTrim = 0;
            this.btnCut.RollOverImage = null;
            this.btnCut.Rotate = 0;
            this.btnCut.Selected = false;
            this.btnCut.SelectedIconImage = null;
            this.btnCut.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnCut.SelectedOverlayIconImage = null;
            this.btnCut.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnCut.SelfControlSelected = false;
            this.btnCut.ShowImagesAtDesignTime = false;
            this.btnCut.Size = new System.Drawing.Size(56, 49);
            this.btnCut.StrokeColor = System.Drawing.Color.Black;
            this.btnCut.StrokeWidth = 3;
            this.btnCut.TabIndex = 1;
            this.toolTip1.SetToolTip(this.btnCut, "Cut");
            this.btnCut.Value = null;
            this.btnCut.Click += new System.EventHandler(this.btnCut_Click);
            // 
            // btnHorizontalFlip
            // 
            this.btnHorizontalFlip.ButtonColour = ZuRoundButton.ButtonColor.DarkGreen;
            this.btnHorizontalFlip.ButtonSelectedColour = ZuRoundButton.ButtonColor.DarkGreen;
            this.btnHorizontalFlip.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnHorizontalFlip.ButtonText = "";
            this.btnHorizontalFlip.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnHorizontalFlip.CornerRadius = 10;
            this.btnHorizontalFlip.DropShadowDistance = 3;
            this.btnHorizontalFlip.HoverBox = null;
            this.btnHorizontalFlip.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnHorizontalFlip.IconImage = ((System.Drawing.Image)(resources.GetObject("btnHorizontalFlip.IconImage")));
            this.btnHorizontalFlip.IconOffset = new System.Drawing.Point(0, 0);
            this.btnHorizontalFlip.InnerBevelBlurrAmount = 2F;
            this.btnHorizontalFlip.InnerBevelDepth = 2;
            this.btnHorizontalFlip.InnerBevelWidth = 7;
            this.btnHorizontalFlip.InnerGlowBlurrAmount = 3.2F;
            this.btnHorizontalFlip.InnerGlowBlurrSize = 11;
            this.btnHorizontalFlip.InnerGlowWidth = 5;
            this.btnHorizontalFlip.LeftTrim = 0;
            this.btnHorizontalFlip.Location = new System.Drawing.Point(88, 58);
            this.btnHorizontalFlip.MultiModeArrowPos = new System.Drawing.Point(0, 0);
            this.btnHorizontalFlip.Name = "btnHorizontalFlip";
            this.btnHorizontalFlip.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnHorizontalFlip.RefreshButton = false;
            this.btnHorizontalFlip.RightTrim = 0;
            this.btnHorizontalFlip.RollOverImage = null;
            this.btnHorizontalFlip.Rotate = 0;
            this.btnHorizontalFlip.Selected = false;
            this.btnHorizontalFlip.SelectedIconImage = null;
            this.btnHorizontalFlip.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnHorizontalFlip.SelectedOverlayIconImage = null;
            this.btnHorizontalFlip.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnHorizontalFlip.SelfControlSelected = false;
            this.btnHorizontalFlip.ShowImagesAtDesignTime = false;
            this.btnHorizontalFlip.Size = new System.Drawing.Size(64, 53);
            this.btnHorizontalFlip.StrokeColor = System.Drawing.Color.Black;
            this.btnHorizontalFlip.StrokeWidth = 3;
            this.btnHorizontalFlip.TabIndex = 74;
            this.toolTip1.SetToolTip(this.btnHorizontalFlip, "Flip Horizontally");
            this.btnHorizontalFlip.Value = null;
            this.btnHorizontalFlip.Click += new System.EventHandler(this.btnHorizontalFlip_Click);
            // 
            // btnVerticalFlip
            // 
            this.btnVerticalFlip.ButtonColour = ZuRoundButton.ButtonColor.DarkGreen;
            this.btnVerticalFlip.ButtonSelectedColour = ZuRoundButton.ButtonColor.DarkGreen;
            this.btnVerticalFlip.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnVerticalFlip.ButtonText = "";
            this.btnVerticalFlip.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnVerticalFlip.CornerRadius = 10;
            this.btnVerticalFlip.DropShadowDistance = 3;
            this.btnVerticalFlip.HoverBox = null;
            this.btnVerticalFlip.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnVerticalFlip.IconImage = ((System.Drawing.Image)(resources.GetObject("btnVerticalFlip.IconImage")));
            this.btnVerticalFlip.IconOffset = new System.Drawing.Point(-1, -1);
            this.btnVerticalFlip.InnerBevelBlurrAmount = 2F;
            this.btnVerticalFlip.InnerBevelDepth = 2;
            this.btnVerticalFlip.InnerBevelWidth = 7;
            this.btnVerticalFlip.InnerGlowBlurrAmount = 3.2F;
            this.btnVerticalFlip.InnerGlowBlurrSize = 11;
            this.btnVerticalFlip.InnerGlowWidth = 5;
            this.btnVerticalFlip.LeftTrim = 0;
            this.btnVerticalFlip.Location = new System.Drawing.Point(149, 58);
            this.btnVerticalFlip.MultiModeArrowPos = new System.Drawing.Point(0, 0);
            this.btnVerticalFlip.Name = "btnVerticalFlip";
            this.btnVerticalFlip.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnVerticalFlip.RefreshButton = false;
            this.btnVerticalFlip.RightTrim = 0;
            this.btnVerticalFlip.RollOverImage = null;
            this.btnVerticalFlip.Rotate = 0;
            this.btnVerticalFlip.Selected = false;
            this.btnVerticalFlip.SelectedIconImage = null;
            this.btnVerticalFlip.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnVerticalFlip.SelectedOverlayIconImage = null;
            this.btnVerticalFlip.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnVerticalFlip.SelfControlSelected = false;
            this.btnVerticalFlip.ShowImagesAtDesignTime = false;
            this.btnVerticalFlip.Size = new System.Drawing.Size(62, 53);
            this.btnVerticalFlip.StrokeColor = System.Drawing.Color.Black;
            this.btnVerticalFlip.StrokeWidth = 3;
            this.btnVerticalFlip.TabIndex = 73;
            this.toolTip1.SetToolTip(this.btnVerticalFlip, "Flip Vertically");
            this.btnVerticalFlip.Value = null;
            this.btnVerticalFlip.Click += new System.EventHandler(this.btnVerticalFlip_Click);
            // 
            // btnTransform
            // 
            this.btnTransform.ButtonColour = ZuRoundButton.ButtonColor.Green;
            this.btnTransform.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
            this.btnTransform.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnTransform.ButtonText = "";
            this.btnTransform.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnTransform.CornerRadius = 10;
            this.btnTransform.DropShadowDistance = 3;
            this.btnTransform.HoverBox = null;
            this.btnTransform.HoverBoxLocation = ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnTransform.IconImage = ((System.Drawing.Image)(resources.GetObject("btnTransform.IconImage")));
            this.btnTransform.IconOffset = new System.Drawing.Point(0, -2);
            this.btnTransform.InnerBevelBlurrAmount = 2F;
            this.btnTransform.InnerBevelDepth = 2;
            this.btnTransform.InnerBevelWidth = 7;
            this.btnTransform.InnerGlowBlurrAmount = 3.2F;
            this.btnTransform.InnerGlowBlurrSize = 11;
            this.btnTransform.InnerGlowWidth = 5;
            this.btnTransform.LeftTrim = 0;
            this.btnTransform.Location = new System.Drawing.Point(3, 0);
            this.btnTransform.MultiModeArrowPos = new System.Drawing.Point(0, 0);
            this.btnTransform.Name = "btnTransform";
            this.btnTransform.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnTransform.RefreshButton = false;
            this.btnTransform.RightTrim = 0;
            this.btnTransform.RollOverImage = null;
            this.btnTransform.Rotate = 0;
            this.btnTransform.Selected = false;
            this.btnTransform.SelectedIconImage = null;
            this.btnTransform.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnTransform.SelectedOverlayIconImage = null;
            this.btnTransform.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnTransform.SelfControlSelected = false;
            this.btnTransform.ShowImagesAtDesignTime = false;
            this.btnTransform.Size = new System.Drawing.Size(82, 111);
            this.btnTransform.StrokeColor = System.Drawing.Color.Black;
            this.btnTransform.StrokeWidth = 3;
            this.btnTransform.TabIndex = 0;
            this.toolTip1.SetToolTip(this.btnTransform, "Transform Selection");
            this.btnTransform.Value = null;
            this.btnTransform.Click += new System.EventHandler(this.btnTransform_Click);
            // 
            // zuBeveledPanel1
            // 
            this.zuBeveledPanel1.BackColor = System.Drawing.Color.Transparent;
            this.zuBeveledPanel1.Controls.Add(this.btnCopy);
            this.zuBeveledPanel1.Controls.Add(this.btnPaste);
            this.zuBeveledPanel1.Controls.Add(this.btnCut);
            this.zuBeveledPanel1.Location = new System.Drawing.Point(89, 3);
            this.zuBeveledPanel1.Name = "zuBeveledPanel1";
            this.zuBeveledPanel1.Size = new System.Drawing.Size(171, 56);
            this.zuBeveledPanel1.TabIndex = 72;
            // 
            // zuTolerance
            // 
            this.zuTolerance.BackColor = System.Drawing.Color.Transparent;
            this.zuTolerance.Controls.Add(this.csFillTolerance);
            this.zuTolerance.Controls.Add(this.zuGreyBox3);
            this.zuTolerance.Location = new System.Drawing.Point(4, 112);
            this.zuTolerance.Name = "zuTolerance";
            this.zuTolerance.Size = new System.Drawing.Size(256, 41);
            this.zuTolerance.TabIndex = 69;
            // 
            // csFillTolerance
            // 
            this.csFillTolerance.BackColor = System.Drawing.Color.Transparent;
            this.csFillTolerance.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.csFillTolerance.LargeChange = ((uint)(5u));
            this.csFillTolerance.Location = new System.Drawing.Point(9, 5);
            this.csFillTolerance.Maximum = 255;
            this.csFillTolerance.Name = "csFillTolerance";
            this.csFillTolerance.Size = new System.Drawing.Size(183, 30);
            this.csFillTolerance.SmallChange = ((uint)(1u));
            this.csFillTolerance.TabIndex = 5;
            this.csFillTolerance.Text = " ";
            this.csFillTolerance.ThumbImageHorizontal = ((System.Drawing.Image)(resources.GetObject("csFillTolerance.ThumbImageHorizontal")));
            this.csFillTolerance.ThumbImageVertical = ((System.Drawing.Image)(resources.GetObject("csFillTolerance.ThumbImageVertical")));
            this.csFillTolerance.ThumbRoundRectSize = new System.Drawing.Size(8, 8);
            this.toolTip1.SetToolTip(this.csFillTolerance, "Magic Wand Tolerance");
            this.csFillTolerance.Scroll += new System.Windows.Forms.ScrollEventHandler(this.csFillTolerance_Scroll);
            // 
            // zuGreyBox3
            // 
            this.zuGreyBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.zuGreyBox3.Controls.Add(this.lblTolerance);
            this.zuGreyBox3.Location = new System.Drawing.Point(205, 5);
            this.zuGreyBox3.Name = "zuGreyBox3";
            this.zuGreyBox3.Size = new System.Drawing.Size(45, 32);
            this.zuGreyBox3.TabIndex = 67;
            // 
            // lblTolerance
            // 
            this.lblTolerance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(84)))), ((int)(((byte)(84)))), ((int)(((byte)(84)))));
            this.lblTolerance.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTolerance.ForeColor = System.Drawing.Color.LawnGreen;
            this.lblTolerance.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblTolerance.Location = new System.Drawing.Point(3, 6);
            this.lblTolerance.Margin = new System.Windows.Forms.Padding(0);
            this.lblTolerance.Name = "lblTolerance";
            this.lblTolerance.Size = new System.Drawing.Size(39, 20);
            this.lblTolerance.TabIndex = 66;
            this.lblTolerance.Text = "50";
            this.lblTolerance.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTip1.SetToolTip(this.lblTolerance, "Magic Wand Tolerance");
            // 
            // ZuSelectionTools2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.zuBeveledPanel1);
            this.Controls.Add(this.btnHorizontalFlip);
            this.Controls.Add(this.btnVerticalFlip);
            this.Controls.Add(this.zuTolerance);
            this.Controls.Add(this.btnTransform);
            this.Name = "ZuSelectionTools2";
            this.Size = new System.Drawing.Size(268, 165);
            this.zuBeveledPanel1.ResumeLayout(false);
            this.zuTolerance.ResumeLayout(false);
            this.zuGreyBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
