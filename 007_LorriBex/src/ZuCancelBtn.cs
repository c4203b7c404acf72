/*
 * A red ZuRoundButton preset with the cancel icon, 115 by 50 with corner radius 35. Its image
 * cache and path effects live in static fields, so every cancel button shares one set instead of
 * each instance keeping its own. It adds no custom styling of its own.
 */
using System.Drawing;
using IxbeRix;
using System.Windows.Forms;
using System.ComponentModel;

namespace LorriBex
{
    public class ZuCancelBtn : ZuRoundButton
    {
       
        public ZuCancelBtn()
        {
            Init();
        }
        /// <summary>
        /// Adding the button to the container first lets the container dispose it together with its
        /// other components.
        /// </summary>
        public ZuCancelBtn(IContainer container)
        {
            container.Add(this);
            Init();
        }


        protected override void Init()
        {
            base.Init();
            CornerRadius = 35;
            Width = 115;
            Height = 50;
            ButtonColour = ButtonColor.Red;
            IconImage = ButtonImages.Cancel;
            
        }


        static ZuImagePathEffects _staticPathEffects;
       static  Image _mDefaultImage = null;
        static Image _mDepressedImageOverlay = null;
       static  Image _mSelectedDefaultImage = null;
       static  Image _mDisabledImg = null;
       static  Image _mDisabledSelectedImg = null;

        /// <summary>
        /// Pointing the base's cache properties at static fields is what makes the cache shared:
        /// whatever the base stores through them is seen by every ZuCancelBtn.
        /// </summary>
        protected override ZuImagePathEffects pathEffects{get{return _staticPathEffects; }set{_staticPathEffects = value; }}
        protected override Image mDefaultImage{get{return _mDefaultImage;}set{_mDefaultImage = value;}}
        protected override Image mDepressedImageOverlay{get{return _mDepressedImageOverlay;}set{_mDepressedImageOverlay = value;}}
        protected override Image mSelectedDefaultImage{get{return _mSelectedDefaultImage;}set{_mSelectedDefaultImage = value;}}
        protected override Image mDisabledImg{get{return _mDisabledImg;}set{_mDisabledImg = value;}}
        protected override Image mDisabledSelectedImg{get{return _mDisabledSelectedImg;}set{_mDisabledSelectedImg = value;}}

        protected override void ApplyCustomStyles()
        {
           
        }
        protected override void ApplyCustomSelectedStyles()
        {
        }
    }
}
