/*
 * Green rounded OK button built on ZuRoundButton. Init sets a 35 corner radius, a 100 by 50 size,
 * the colour and the OK icon. The property overrides store the base class's path effects and state
 * images in static fields, so every ZuOKBtn instance reads and writes one shared set.
 */
using IxbeRix;
using System.Drawing;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace LorriBex
{
    public class ZuOKBtn : ZuRoundButton
    {
        private static Image _mDefaultImage = null;
        private static Image _mDepressedImageOverlay = null;
        private static Image _mSelectedDefaultImage = null;
        private static Image _mDisabledImg = null;
        private static Image _mDisabledSelectedImg = null;

        // Static pathEffects so that all changes are reflected in all instances of this button

        private static ZuImagePathEffects _staticPathEffects;

        public ZuOKBtn()
        {
            Init();
        }

        public ZuOKBtn(IContainer container)
        {
            // Adding the button to the container ties its disposal to the container; a null
            // container throws before Init runs.
            container.Add(this);
            Init();
        }

        protected override void Init()
        {
            base.Init();
            CornerRadius = 35;
            Width = 100;
            Height = 50;
            ButtonColour = ButtonColor.Green;
            IconImage = ButtonImages.OK;
        }

        /// <summary>
        /// Setting any of these from one instance replaces the value for all instances, because the
        /// backing fields are static.
        /// </summary>
        protected override ZuImagePathEffects pathEffects { get { return _staticPathEffects; } set { _staticPathEffects = value; } }
        protected override Image mDefaultImage { get { return _mDefaultImage; } set { _mDefaultImage = value; } }
        protected override Image mDepressedImageOverlay { get { return _mDepressedImageOverlay; } set { _mDepressedImageOverlay = value; } }
        protected override Image mSelectedDefaultImage { get { return _mSelectedDefaultImage; } set { _mSelectedDefaultImage = value; } }
        protected override Image mDisabledImg { get { return _mDisabledImg; } set { _mDisabledImg = value; } }
        protected override Image mDisabledSelectedImg { get { return _mDisabledSelectedImg; } set { _mDisabledSelectedImg = value; } }

        protected override void ApplyCustomStyles()
        {
        }

        protected override void ApplyCustomSelectedStyles()
        {
        }
    }
}
