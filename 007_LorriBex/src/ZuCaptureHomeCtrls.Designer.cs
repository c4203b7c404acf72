namespace LorriBex
{
    partial class ZuCaptureHomeCtrls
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZuCaptureHomeCtrls));
            this.zuBeveledPanel1 = new LorriBex.ZuBeveledPanel();
            this.plControlsHolder = new LorriBex.NoFlickerPanel();
            this.bgpCaptureHomeGroup = new LorriBex.ZuRoundButtonGroup();
            this.btnExport = new LorriBex.ZuToolBtnBlue(this.components);
            this.btnCapture = new LorriBex.ZuToolBtnBlue(this.components);
            this.btnTimeLapse = new LorriBex.ZuToolBtnBlue(this.components);
            this.zuBeveledPanel1.SuspendLayout();
            this.bgpCaptureHomeGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // zuBeveledPanel1
            // 
            this.zuBeveledPanel1.BackColor = System.Drawing.Color.Transparent;
            this.zuBeveledPanel1.Controls.Add(this.plControlsHolder);
            this.zuBeveledPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.zuBeveledPanel1.Location = new System.Drawing.Point(0, 67);
            this.zuBeveledPanel1.Name = "zuBeveledPanel1";
            this.zuBeveledPanel1.Padding = new System.Windows.Forms.Padding(5);
            this.zuBeveledPanel1.Size = new System.Drawing.Size(274, 199);
            this.zuBeveledPanel1.TabIndex = 20;
            // 
            // plControlsHolder
            // 
            this.plControlsHolder.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.plControlsHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plControlsHolder.Location = new System.Drawing.Point(5, 5);
            this.plControlsHolder.Margin = new System.Windows.Forms.Padding(0);
            this.plControlsHolder.Name = "plControlsHolder";
            this.plControlsHolder.Size = new System.Drawing.Size(264, 189);
            this.plControlsHolder.TabIndex = 20;
            // 
            // bgpCaptureHomeGroup
            // 
            this.bgpCaptureHomeGroup.Controls.Add(this.btnExport);
            this.bgpCaptureHomeGroup.Controls.Add(this.btnCapture);
            this.bgpCaptureHomeGroup.Controls.Add(this.btnTimeLapse);
            this.bgpCaptureHomeGroup.Location = new System.Drawing.Point(2, 4);
            this.bgpCaptureHomeGroup.Name = "bgpCaptureHomeGroup";
            this.bgpCaptureHomeGroup.Size = new System.Drawing.Size(272, 65);
            this.bgpCaptureHomeGroup.TabIndex = 15;
            // 
            // btnExport
            // 
            this.btnExport.ButtonColour = LorriBex.ZuRoundButton.ButtonColor.Blue;
            this.btnExport.ButtonSelectedColour = LorriBex.ZuRoundButton.ButtonColor.Yellow;
            this.btnExport.ButtonShape = LorriBex.ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnExport.ButtonText = "";
            this.btnExport.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnExport.CornerRadius = 15;
            this.btnExport.DropShadowDistance = 3;
            this.btnExport.HoverBox = null;
            this.btnExport.HoverBoxLocation = LorriBex.ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnExport.IconImage = ((System.Drawing.Image)(resources.GetObject("btnExport.IconImage")));
            this.btnExport.IconOffset = new System.Drawing.Point(0, 0);
            this.btnExport.InnerBevelBlurrAmount = 2F;
            this.btnExport.InnerBevelDepth = 2;
            this.btnExport.InnerBevelWidth = 7;
            this.btnExport.InnerGlowBlurrAmount = 3.2F;
            this.btnExport.InnerGlowBlurrSize = 11;
            this.btnExport.InnerGlowWidth = 5;
            this.btnExport.LeftTrim = 2;
            this.btnExport.Location = new System.Drawing.Point(141, 0);
            this.btnExport.MultiModeArrowPos = new System.Drawing.Point(40, 37);
            this.btnExport.Name = "btnExport";
            this.btnExport.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnExport.RightTrim = 2;
            this.btnExport.RollOverImage = null;
            this.btnExport.Rotate = 0;
            this.btnExport.Selected = false;
            this.btnExport.SelectedIconImage = null;
            this.btnExport.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnExport.SelectedOverlayIconImage = null;
            this.btnExport.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnExport.SelfControlSelected = false;
            this.btnExport.ShowImagesAtDesignTime = false;
            this.btnExport.Size = new System.Drawing.Size(63, 57);
            this.btnExport.StrokeColor = System.Drawing.Color.Black;
            this.btnExport.StrokeWidth = 3;
            this.btnExport.TabIndex = 9;
            this.btnExport.Value = null;
            this.btnExport.Click += new System.EventHandler(this.bgpPainting_SelectedButtonChanged);
            // 
            // btnCapture
            // 
            this.btnCapture.ButtonColour = LorriBex.ZuRoundButton.ButtonColor.Blue;
            this.btnCapture.ButtonSelectedColour = LorriBex.ZuRoundButton.ButtonColor.Yellow;
            this.btnCapture.ButtonShape = LorriBex.ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnCapture.ButtonText = "";
            this.btnCapture.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnCapture.CornerRadius = 15;
            this.btnCapture.DropShadowDistance = 3;
            this.btnCapture.HoverBox = null;
            this.btnCapture.HoverBoxLocation = LorriBex.ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnCapture.IconImage = ((System.Drawing.Image)(resources.GetObject("btnCapture.IconImage")));
            this.btnCapture.IconOffset = new System.Drawing.Point(0, 0);
            this.btnCapture.InnerBevelBlurrAmount = 2F;
            this.btnCapture.InnerBevelDepth = 2;
            this.btnCapture.InnerBevelWidth = 7;
            this.btnCapture.InnerGlowBlurrAmount = 3.2F;
            this.btnCapture.InnerGlowBlurrSize = 11;
            this.btnCapture.InnerGlowWidth = 5;
            this.btnCapture.LeftTrim = 2;
            this.btnCapture.Location = new System.Drawing.Point(3, 0);
            this.btnCapture.MultiModeArrowPos = new System.Drawing.Point(34, 37);
            this.btnCapture.Name = "btnCapture";
            this.btnCapture.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnCapture.RightTrim = 2;
            this.btnCapture.RollOverImage = null;
            this.btnCapture.Rotate = 0;
            this.btnCapture.Selected = false;
            this.btnCapture.SelectedIconImage = null;
            this.btnCapture.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnCapture.SelectedOverlayIconImage = null;
            this.btnCapture.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnCapture.SelfControlSelected = false;
            this.btnCapture.ShowImagesAtDesignTime = false;
            this.btnCapture.Size = new System.Drawing.Size(63, 57);
            this.btnCapture.StrokeColor = System.Drawing.Color.Black;
            this.btnCapture.StrokeWidth = 3;
            this.btnCapture.TabIndex = 8;
            this.btnCapture.Value = null;
            this.btnCapture.Click += new System.EventHandler(this.bgpPainting_SelectedButtonChanged);
            // 
            // btnTimeLapse
            // 
            this.btnTimeLapse.ButtonColour = LorriBex.ZuRoundButton.ButtonColor.Blue;
            this.btnTimeLapse.ButtonSelectedColour = LorriBex.ZuRoundButton.ButtonColor.Yellow;
            this.btnTimeLapse.ButtonShape = LorriBex.ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnTimeLapse.ButtonText = "";
            this.btnTimeLapse.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnTimeLapse.CornerRadius = 15;
            this.btnTimeLapse.DropShadowDistance = 3;
            this.btnTimeLapse.HoverBox = null;
            this.btnTimeLapse.HoverBoxLocation = LorriBex.ZuRoundButton.enHoverBoxLocation.BelowRight;
            this.btnTimeLapse.IconImage = ((System.Drawing.Image)(resources.GetObject("btnTimeLapse.IconImage")));
            this.btnTimeLapse.IconOffset = new System.Drawing.Point(0, -2);
            this.btnTimeLapse.InnerBevelBlurrAmount = 2F;
            this.btnTimeLapse.InnerBevelDepth = 2;
            this.btnTimeLapse.InnerBevelWidth = 7;
            this.btnTimeLapse.InnerGlowBlurrAmount = 3.2F;
            this.btnTimeLapse.InnerGlowBlurrSize = 11;
            this.btnTimeLapse.InnerGlowWidth = 5;
            this.btnTimeLapse.LeftTrim = 2;
            this.btnTimeLapse.Location = new System.Drawing.Point(72, 0);
            this.btnTimeLapse.MultiModeArrowPos = new System.Drawing.Point(40, 37);
            this.btnTimeLapse.Name = "btnTimeLapse";
            this.btnTimeLapse.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Up;
            this.btnTimeLapse.RightTrim = 2;
            this.btnTimeLapse.RollOverImage = null;
            this.btnTimeLapse.Rotate = 0;
            this.btnTimeLapse.Selected = false;
            this.btnTimeLapse.SelectedIconImage = null;
            this.btnTimeLapse.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnTimeLapse.SelectedOverlayIconImage = null;
            this.btnTimeLapse.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnTimeLapse.SelfControlSelected = false;
            this.btnTimeLapse.ShowImagesAtDesignTime = false;
            this.btnTimeLapse.Size = new System.Drawing.Size(63, 57);
            this.btnTimeLapse.StrokeColor = System.Drawing.Color.Black;
            this.btnTimeLapse.StrokeWidth = 3;
            this.btnTimeLapse.TabIndex = 10;
            this.btnTimeLapse.Value = null;
            this.btnTimeLapse.Click += new System.EventHandler(this.bgpPainting_SelectedButtonChanged);
            // 
            // ZuCaptureHomeCtrls
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.zuBeveledPanel1);
            this.Controls.Add(this.bgpCaptureHomeGroup);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ZuCaptureHomeCtrls";
            this.Size = new System.Drawing.Size(274, 266);
            this.zuBeveledPanel1.ResumeLayout(false);
            this.bgpCaptureHomeGroup.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        private ZuRoundButtonGroup bgpCaptureHomeGroup;
        private LorriBex.ZuToolBtnBlue btnExport;
        private LorriBex.ZuToolBtnBlue btnCapture;
        private LorriBex.ZuToolBtnBlue btnTimeLapse;
        private ZuBeveledPanel zuBeveledPanel1;
        private NoFlickerPanel plControlsHolder;

        #endregion
    }
}
