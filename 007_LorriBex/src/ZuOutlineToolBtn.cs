/*
 * A white outline button with a black stroke, fixed at 60 by 50, used for the split and join
 * choices in the timeline hover box. Its Width and Height setters do nothing, so the size cannot
 * be changed through this type. Its image cache and path effects are static and shared by every
 * outline button.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using IxbeRix;

namespace LorriBex
{
    public class ZuOutlineToolBtn : ZuRoundButton
    {



        public ZuOutlineToolBtn()
        {
            Init();
        }
        public ZuOutlineToolBtn(IContainer container)
        {
            container.Add(this);
            Init();
        }

        /// <summary>
        /// Assigning Width through a ZuOutlineToolBtn reference does nothing, but Size or a
        /// reference of the base type still resizes the button.
        /// </summary>
        public new int Width
        {
            set { }
            get { return base.Width; }
        }
        public new int Height
        {
            set { }
            get { return base.Height; }
        }
        protected override void Init()
        {
            base.Init();
            CornerRadius = 20;
            // base.Width and base.Height are needed here because the hidden setters would discard
            // the assignment.
            base.Width = 60;
            base.Height = 50;
            // With the 60 by 50 size this puts the arrow at (30, 40). The designer can override
            // it, as the timeline hover box does with (25, 40).
            MultiModeArrowPos = new Point(Width - 30, Height - 10);
            ButtonColour = ButtonColor.Outline;

            OuterBevel = false;
            InnerGlow = false;
        }

        static ZuImagePathEffects _staticPathEffects;
        static Image _mDefaultImage = null;
        static Image _mDepressedImageOverlay = null;
        static Image _mSelectedDefaultImage = null;
        
        protected override ZuImagePathEffects pathEffects { get { return _staticPathEffects; } set { _staticPathEffects = value; } }
        protected override Image mDefaultImage { get { return _mDefaultImage; } set { _mDefaultImage = value; } }
        protected override Image mDepressedImageOverlay { get { return _mDepressedImageOverlay; } set { _mDepressedImageOverlay = value; } }
        protected override Image mSelectedDefaultImage { get { return _mSelectedDefaultImage; } set { _mSelectedDefaultImage = value; } }
       
        protected override void ApplyCustomStyles()
        {
            pathEffects.FillGradientColor1 = Color.White;
            pathEffects.FillGradientColor2 = Color.White;

            pathEffects.ShowStroke = true;
            pathEffects.StrokeColour = Color.Black;
            pathEffects.StrokeWidth = 2.0f;

            pathEffects.ShowOuterBevel = false;
            pathEffects.ShowInnerGlow = false;
        }
    }
}
