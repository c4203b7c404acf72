namespace LorriBex
{
    partial class HoverBoxBSSmooth
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HoverBoxBSSmooth));
            this.csSmoothAmount = new MB.Controls.ColorSlider();
            this.SuspendLayout();
            // 
            // csSmoothAmount
            // 
            this.csSmoothAmount.BackColor = System.Drawing.Color.Transparent;
            this.csSmoothAmount.BarInnerColor = System.Drawing.Color.Gray;
            this.csSmoothAmount.BarOuterColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.csSmoothAmount.BarPenColor = System.Drawing.Color.Black;
            this.csSmoothAmount.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.csSmoothAmount.DrawFocusRectangle = false;
            this.csSmoothAmount.DrawSemitransparentThumb = false;
            this.csSmoothAmount.ElapsedInnerColor = System.Drawing.Color.Gray;
            this.csSmoothAmount.ElapsedOuterColor = System.Drawing.Color.Black;
            this.csSmoothAmount.LargeChange = ((uint)(5u));
            this.csSmoothAmount.Location = new System.Drawing.Point(18, 14);
            this.csSmoothAmount.Maximum = 32;
            this.csSmoothAmount.Minimum = 1;
            this.csSmoothAmount.Name = "csSmoothAmount";
            this.csSmoothAmount.Size = new System.Drawing.Size(195, 30);
            this.csSmoothAmount.SmallChange = ((uint)(1u));
            this.csSmoothAmount.TabIndex = 64;
            this.csSmoothAmount.Text = " ";
            this.csSmoothAmount.ThumbImageHorizontal = ((System.Drawing.Image)(resources.GetObject("csSmoothAmount.ThumbImageHorizontal")));
            this.csSmoothAmount.ThumbImageVertical = ((System.Drawing.Image)(resources.GetObject("csSmoothAmount.ThumbImageVertical")));
            this.csSmoothAmount.ThumbInnerColor = System.Drawing.Color.DarkGray;
            this.csSmoothAmount.ThumbOuterColor = System.Drawing.Color.DimGray;
            this.csSmoothAmount.ThumbPenColor = System.Drawing.Color.Black;
            this.csSmoothAmount.ThumbRoundRectSize = new System.Drawing.Size(8, 8);
            this.csSmoothAmount.ThumbSize = 20;
            this.csSmoothAmount.Value = 4;
            this.csSmoothAmount.ValueChanged += new System.EventHandler(this.csLiveTransChanged_ValueChanged);
            // 
            // HoverBoxBSSmooth
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.csSmoothAmount);
            this.Name = "HoverBoxBSSmooth";
            this.Size = new System.Drawing.Size(234, 66);
            this.ResumeLayout(false);
        }
    }
}
