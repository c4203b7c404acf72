/*
 * A blue tool button preset, 63 by 50 with corner radius 20. In its normal state the gradient end
 * and inner glow come from the Blue colour preset, and in its selected state they switch to
 * LightBlue. Unlike the cancel and outline buttons, its cache fields are instance fields, so each
 * blue button keeps its own path effects and images.
 */
using System.Drawing;
using IxbeRix;
using System.Windows.Forms;
using System.ComponentModel;

namespace LorriBex
{
    /// <summary>
    /// ZuToolBtnBlue is a implementation of ZuRoundButton
    /// </summary>
    public class ZuToolBtnBlue : ZuRoundButton
    {

       
        public ZuToolBtnBlue()
        {
            Init();
        }
        public ZuToolBtnBlue(IContainer container)
        {
            container.Add(this);
            Init();
        }

        protected override void Init()
        {
            base.Init();
            CornerRadius = 20;
            Width = 63;
            Height = 50;
            // For the 63 by 50 size this places the multi-mode arrow at (53, 40), near the
            // bottom-right corner.
            MultiModeArrowPos = new Point(Width-10, Height-10);

        }


        ZuImagePathEffects _staticPathEffects;
        Image _mDefaultImage=null;
        Image _mDepressedImageOverlay = null;
        Image _mSelectedDefaultImage = null;
        Image _mDisabledImg = null;
        Image _mDisabledSelectedImg = null;

        protected override ZuImagePathEffects pathEffects { get { return _staticPathEffects; } set { _staticPathEffects = value; } }
        protected override Image mDefaultImage { get { return _mDefaultImage; } set { _mDefaultImage = value; } }
        protected override Image mDepressedImageOverlay { get { return _mDepressedImageOverlay; } set { _mDepressedImageOverlay = value; } }
        protected override Image mSelectedDefaultImage { get { return _mSelectedDefaultImage; } set { _mSelectedDefaultImage = value; } }
        protected override Image mDisabledImg { get { return _mDisabledImg; } set { _mDisabledImg = value; } }
        protected override Image mDisabledSelectedImg { get { return _mDisabledSelectedImg; } set { _mDisabledSelectedImg = value; } }

        protected override void ApplyCustomStyles()
        {
           
            pathEffects.InnerGlowColor = Color.FromArgb(2, 37, 136);

            pathEffects.InnerGlowWidth = 5;
            Color gradEnd = Color.Empty, innerGlowColor = Color.Empty;
            // The Blue preset supplies both the gradient end and the inner glow colour; the glow
            // assigned here is the one the button ends up with.
            GetPresetColourInfo(out gradEnd, out innerGlowColor, ButtonColor.Blue);
            pathEffects.FillGradientColor2 = gradEnd;
            pathEffects.InnerGlowColor = innerGlowColor;
            pathEffects.OuterBevelDirection = ZuImagePathEffects.BevelDirection.Up;
            pathEffects.OuterBevelBlurSize = 3;
            pathEffects.OuterBevelBlurAmount = 3.0f;
            pathEffects.OuterBevelDepth = 1;


        }
        protected override void ApplyCustomSelectedStyles()
        {
            // Images held by the path effects are cleared before the gradient end and glow are
            // switched to the LightBlue preset.
            pathEffects.ClearImages();
            Color gradEnd = Color.Empty, innerGlowColor = Color.Empty;
            GetPresetColourInfo(out gradEnd, out innerGlowColor, ButtonColor.LightBlue);
            pathEffects.FillGradientColor2 = gradEnd;
            pathEffects.InnerGlowColor = innerGlowColor;
        }
        
    }
}
