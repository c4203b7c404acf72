/*
 * A green rounded tool button that fixes its corner radius, its 63 by 50 size and the position of
 * its multi-mode arrow, then styles itself through path effect overrides. Both constructors run
 * Init; the container form registers the button with the container first. The path effects object
 * and all five images are held in static fields, so every instance of this class reads and writes
 * the same objects. The normal style uses the Green preset colours with an upward outer bevel, and
 * the selected style switches to the Yellow preset.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using IxbeRix;

namespace LorriBex
{
	public class ZuToolBtnGreen : ZuRoundButton
	{
		public ZuToolBtnGreen ()
		{
			Init() ;
		}
		public ZuToolBtnGreen (System.ComponentModel.IContainer container)
		{
			container.Add(this) ;
			Init() ;
		}
		
		protected override void Init ()
		{
			// The size settings below run after base.Init returns, so they replace any values it
			// assigned.
			base.Init() ;
			this.CornerRadius = 20 ;
			this.Width = 63 ;
			this.Height = 50 ;
			// Depends on the width and height set just above: 63 by 50 puts the arrow at (53, 40).
			this.MultiModeArrowPos = new Point (this.Width - 10, this.Height - 10) ;
		}
		
		// We make the images static - since they're re-used for each button
		// - this way we don't need to create new objects every time we have one of these buttons
		private static ZuImagePathEffects _staticPathEffects = null ;
		/// <summary>
		/// Because the getter and setter go to a static field, a change to the path effects of one
		/// button changes them for every ZuToolBtnGreen.
		/// </summary>
		protected override ZuImagePathEffects pathEffects
		{
			get { return _staticPathEffects ; }
			set { _staticPathEffects = value ; }
		}
		private static Image _mDefaultImage = null ;
		protected override Image mDefaultImage
		{
			get { return _mDefaultImage ; }
			set { _mDefaultImage = value ; }
		}
		private static Image _mDepressedImageOverlay = null ;
		protected override Image mDepressedImageOverlay
		{
			get { return _mDepressedImageOverlay ; }
			set { _mDepressedImageOverlay = value ; }
		}
		private static Image _mSelectedDefaultImage = null ;
		protected override Image mSelectedDefaultImage
		{
			get { return _mSelectedDefaultImage ; }
			set { _mSelectedDefaultImage = value ; }
		}
		private static Image _mDisabledImg = null ;
		protected override Image mDisabledImg
		{
			get { return _mDisabledImg ; }
			set { _mDisabledImg = value ; }
		}
		private static Image _mDisabledSelectedImg = null ;
		protected override Image mDisabledSelectedImg
		{
			get { return _mDisabledSelectedImg ; }
			set { _mDisabledSelectedImg = value ; }
		}
		
		protected override void ApplyCustomStyles()
		{
			pathEffects.InnerGlowWidth = 5 ;
			Color fillColour, glowColour ;
			GetPresetColourInfo (out fillColour, out glowColour, ButtonColor.Green) ;
			pathEffects.FillGradientColor2 = fillColour ;
			pathEffects.InnerGlowColor = glowColour ;
			pathEffects.OuterBevelDirection = ZuImagePathEffects.BevelDirection.Up ;
			pathEffects.OuterBevelBlurSize = 3 ;
			pathEffects.OuterBevelBlurAmount = 3 ;
			pathEffects.OuterBevelDepth = 1 ;
		}
		protected override void ApplyCustomSelectedStyles()
		{
			pathEffects.ClearImages() ;	// We remove the overlay image
			Color fillColour, glowColour ;
			GetPresetColourInfo (out fillColour, out glowColour, ButtonColor.Yellow) ;
			pathEffects.FillGradientColor2 = fillColour ;
			pathEffects.InnerGlowColor = glowColour ;
		}
	}
}
