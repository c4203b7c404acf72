/*
 * A hover box with one slider. It reports the slider's position as an inverted smoothing amount
 * and passes the slider's changes on as SmoothAmountChanged.
 */
using System;
using System.Windows.Forms;
using MB.Controls;

namespace LorriBex
{
    public partial class HoverBoxBSSmooth : ZuHoverBox
    {

        public HoverBoxBSSmooth(ZuRoundButton btn, Control owner) : base(btn, owner)
        {
            InitializeComponent();
        }


        ColorSlider csSmoothAmount = null;

        /// <summary>
        /// Smoothing amount; the slider runs inverted, so the value is the slider's maximum minus its position
        /// </summary>
        public int SmoothAmount {
            get { 
                // With the designer's Maximum 32 and starting Value 4, this returns 28. Since
                // Minimum is 1, the amount ranges from 0 to 31.
                return csSmoothAmount.Maximum-csSmoothAmount.Value;
            }
            set { 
                // This is the inverse of the getter: setting 28 moves the slider to 4.
                csSmoothAmount.Value = csSmoothAmount.Maximum-value;
            }
        }

        public event EventHandler SmoothAmountChanged = null;

        /// <summary>
        /// This raises the event with the slider's own EventArgs, and the sender is the hover box
        /// rather than the slider.
        /// </summary>
        private void csLiveTransChanged_ValueChanged(object sender, EventArgs e)
        {
            if (this.SmoothAmountChanged != null)
                this.SmoothAmountChanged(this, e);
        }
    }
}
