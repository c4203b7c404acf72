/*
 * Pops up two outline tool buttons beside a ZuRoundButton so the user can switch that button
 * between splitting and joining timeline clips. Each click copies the matching icon and
 * SplitJoinMode value onto the owning button. It then closes the open hover boxes through
 * ZuHoverBox.HideHoverBoxes and repaints the owner so the new icon shows.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using IxbeRix;

namespace LorriBex
{
    /// <summary>
    /// HoverBox to be used with ZuRoundButton
    /// </summary>
    public class HoverBoxCutJoinTimeline : ZuHoverBox
    {
        IContainer components;
        private ZuOutlineToolBtn btnJoin;
        private ZuOutlineToolBtn btnSplit;
        private ZuRoundButton zuBtn;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HoverBoxCutJoinTimeline));

            this.btnSplit = new ZuOutlineToolBtn(components);
            this.btnJoin = new ZuOutlineToolBtn(components);
            this.SuspendLayout();
            //
            // btnSplit
            //
            this.btnSplit.ButtonColour = ZuRoundButton.ButtonColor.Outline;
            this.btnSplit.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
            this.btnSplit.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnSplit.ButtonText = "";
            this.btnSplit.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnSplit.CornerRadius = 20;
            this.btnSplit.DropShadowDistance = 3;
            this.btnSplit.HoverBox = null;
            this.btnSplit.IconImage = ((System.Drawing.Image)(resources.GetObject("btnSplit.IconImage")));
            this.btnSplit.IconOffset = new System.Drawing.Point(0, 0);
            this.btnSplit.InnerBevelBlurrAmount = 2F;
            this.btnSplit.InnerBevelDepth = 2;
            this.btnSplit.InnerBevelWidth = 7;
            this.btnSplit.InnerGlow = false;
            this.btnSplit.InnerGlowBlurrAmount = 3.2F;
            this.btnSplit.InnerGlowBlurrSize = 11;
            this.btnSplit.InnerGlowWidth = 5;
            this.btnSplit.LeftTrim = 0;
            this.btnSplit.Location = new System.Drawing.Point(16, 12);
            this.btnSplit.MultiModeArrowPos = new System.Drawing.Point(25, 40);
            this.btnSplit.Name = "btnSplit";
            this.btnSplit.OuterBevel = false;
            this.btnSplit.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Down;
            this.btnSplit.RightTrim = 0;
            this.btnSplit.RollOverImage = null;
            this.btnSplit.Rotate = 0;
            this.btnSplit.Selected = false;
            this.btnSplit.SelectedIconImage = null;
            this.btnSplit.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnSplit.SelectedOverlayIconImage = null;
            this.btnSplit.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnSplit.SelfControlSelected = false;
            this.btnSplit.ShowImagesAtDesignTime = false;
            this.btnSplit.Size = new System.Drawing.Size(60, 50);
            this.btnSplit.Stroke = true;
            this.btnSplit.StrokeColor = System.Drawing.Color.Black;
            this.btnSplit.StrokeWidth = 3;
            this.btnSplit.TabIndex = 3;
            this.btnSplit.Value = null;
            this.btnSplit.Click += new System.EventHandler(this.btnSplit_Click);
            // 
            // btnJoin
            // 
            this.btnJoin.ButtonColour = ZuRoundButton.ButtonColor.Outline;
            this.btnJoin.ButtonSelectedColour = ZuRoundButton.ButtonColor.Yellow;
            this.btnJoin.ButtonShape = ZuRoundButton.ButtonShapes.RoundedRectangle;
            this.btnJoin.ButtonText = "";
            this.btnJoin.ButtonTextLocation = new System.Drawing.Point(15, 15);
            this.btnJoin.CornerRadius = 20;
            this.btnJoin.DropShadowDistance = 3;
            this.btnJoin.HoverBox = null;
            this.btnJoin.IconImage = ((System.Drawing.Image)(resources.GetObject("btnJoin.IconImage")));
            this.btnJoin.IconOffset = new System.Drawing.Point(0, 0);
            this.btnJoin.InnerBevelBlurrAmount = 2F;
            this.btnJoin.InnerBevelDepth = 2;
            this.btnJoin.InnerBevelWidth = 7;
            this.btnJoin.InnerGlow = false;
            this.btnJoin.InnerGlowBlurrAmount = 3.2F;
            this.btnJoin.InnerGlowBlurrSize = 11;
            this.btnJoin.InnerGlowWidth = 5;
            this.btnJoin.LeftTrim = 0;
            this.btnJoin.Location = new System.Drawing.Point(81, 12);
            this.btnJoin.MultiModeArrowPos = new System.Drawing.Point(25, 40);
            this.btnJoin.Name = "btnJoin";
            this.btnJoin.OuterBevel = false;
            this.btnJoin.OuterBevelDirection = IxbeRix.ZuImagePathEffects.BevelDirection.Down;
            this.btnJoin.RightTrim = 0;
            this.btnJoin.RollOverImage = null;
            this.btnJoin.Rotate = 0;
            this.btnJoin.Selected = false;
            this.btnJoin.SelectedIconImage = null;
            this.btnJoin.SelectedIconOffset = new System.Drawing.Point(0, 0);
            this.btnJoin.SelectedOverlayIconImage = null;
            this.btnJoin.SelectedOverlayIconOffset = new System.Drawing.Point(0, 0);
            this.btnJoin.SelfControlSelected = false;
            this.btnJoin.ShowImagesAtDesignTime = false;
            this.btnJoin.Size = new System.Drawing.Size(60, 50);
            this.btnJoin.StrokeColor = System.Drawing.Color.Black;
            this.btnJoin.StrokeWidth = 3;
            this.btnJoin.TabIndex = 2;
            this.btnJoin.Value = null;
            this.btnJoin.Click += new System.EventHandler(this.btnJoin_Click);
           // 
            // HoverBoxCutJoinTimeline
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.btnSplit);
            this.Controls.Add(this.btnJoin);
            this.Name = "HoverBoxCutJoinTimeline";
            this.Size = new System.Drawing.Size(164, 83);
            this.Load += new System.EventHandler(this.HoverBoxVectorSelector_Load);
            this.ResumeLayout(false);
        }

        private void btnVectorSelector_Click(object sender, EventArgs e)
        {
            zuBtn.IconImage = ((ZuRoundButton)sender).IconImage;
            zuBtn.Value = ((ZuRoundButton) sender).Value;
            ZuHoverBox.HideHoverBoxes();
            zuBtn.Refresh();
        }

        private void btnSplit_Click(object sender, EventArgs e)
        {
            zuBtn.IconImage = ButtonImages.cutClip;
            zuBtn.Value = SplitJoinMode.Split;
            ZuHoverBox.HideHoverBoxes();
            zuBtn.Refresh();
        }
        private void btnJoin_Click(object sender, EventArgs e)
        {
            zuBtn.IconImage = ButtonImages.joinClips;
            zuBtn.Value = SplitJoinMode.Join;
            ZuHoverBox.HideHoverBoxes();
            zuBtn.Refresh();
        }

        public HoverBoxCutJoinTimeline(ZuRoundButton btn, Control owner)
            : base(btn,owner)
        {
            InitializeComponent();
            // zuBtn is assigned after InitializeComponent, but the click handlers that use it
            // cannot run before the constructor returns.
            zuBtn = btn;
            btn.MultiMode = true;
        }

       
        private void HoverBoxVectorSelector_Load(object sender, EventArgs e)
        {

        }
    }
}
