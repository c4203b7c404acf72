/*
 * A round tool button styled red, with a fixed size of 63×50 and a corner radius of 20. Its image
 * and path-effect properties are backed by static fields, so all ZuToolBtnRed instances share one
 * set of images and effects. ApplyCustomStyles configures those shared effects, taking the
 * gradient and glow colours from the red preset and setting the outer bevel.
 */
using System.Windows.Forms;
using System.Drawing;

using IxbeRix;

namespace LorriBex
{
    public class ZuToolBtnRed : ZuRoundButton
    {
        /// <summary>
        /// These static fields belong to this class alone, so the images and effects are shared
        /// among ZuToolBtnRed instances but not with other button classes.
        /// </summary>
        private static ZuImagePathEffects _staticPathEffects = null;
        private static Image _mDefaultImage = null;
        private static Image _mDepressedImageOverlay = null;
        private static Image _mSelectedDefaultImage = null;

        public ZuToolBtnRed()
        {
            Init();
        }
        public ZuToolBtnRed(System.ComponentModel.IContainer container)
        {
            // The button joins the container before Init sets its size and styling.
            container.Add(this);
            Init();
        }

        protected override void Init()
        {
            base.Init();
            CornerRadius = 20;
            this.Width = 63;
            this.Height = 50;
            // This places the arrow at (53, 40), 10 pixels in from the bottom-right corner. It
            // must come after Width and Height are set so that it uses the new size.
            MultiModeArrowPos = new Point(this.Width - 10, this.Height - 10);
            return;
        }

        protected override ZuImagePathEffects pathEffects { get { return _staticPathEffects; } set { _staticPathEffects = value; } }
        protected override Image mDefaultImage { get { return _mDefaultImage; } set { _mDefaultImage= value; } }
        protected override Image mDepressedImageOverlay { get { return _mDepressedImageOverlay; } set { _mDepressedImageOverlay = value; } }
        protected override Image mSelectedDefaultImage { get { return _mSelectedDefaultImage; } set { _mSelectedDefaultImage = value; } }


        protected override void ApplyCustomStyles()
        {
            pathEffects.InnerGlowColor = Color.FromArgb(2, 37, 136);
            pathEffects.InnerGlowWidth = 5;
            
            Color glowc1, glowc2;
            // The red preset yields two colours: the first becomes the fill gradient's second
            // colour, and the second replaces the inner glow colour set above.
            GetPresetColourInfo(out glowc1, out glowc2, ZuRoundButton.ButtonColor.Red);
            pathEffects.FillGradientColor2 = glowc1;
            pathEffects.InnerGlowColor = glowc2;

            pathEffects.OuterBevelDirection = 0;
            pathEffects.OuterBevelBlurSize = 3;
            pathEffects.OuterBevelBlurAmount = 3;
            pathEffects.OuterBevelDepth = 1;
            return;
        }
    }
}
