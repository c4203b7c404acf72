using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D ;

using IxbeRix ;

namespace LorriBex
{
	/// <summary>
	/// A Button control based on ZuRoundButton - made to look like an animation 'Next Frame' button
	/// </summary>
	public class ZuStepForwardBtn : ZuRoundButton
	{
		public ZuStepForwardBtn ()
		{
		}
		
		/// <summary>
		/// Defaults to Large, the first enum value, which gives a scale factor of 1.
		/// </summary>
		ShapeSize btnSize ;
		Direction btnDirection = Direction.Right ;

        private System.ComponentModel.IContainer components;
		
		public enum Direction { Left, Right } ;
		
		[
		Category("Appearance"),
		DefaultValue(Direction.Right),
		Description("Set Button Direction")
		]
		public Direction BtnDirection
		{
			get { return btnDirection ; }
			set
			{
				btnDirection = value ;
                SetPath() ;
			}
		}
		
		public enum ShapeSize { Large, Small } ;
		
		[
		Category("Appearance"),
		DefaultValue(ShapeSize.Large),
		Description("Set Button Size")
		]
		public ShapeSize BtnSize
		{
			get { return btnSize ; }
			set
			{
				btnSize = value ;
                SetPath();
			}
		}
		
		/// <summary>
		/// Rebuilds the path from the forward bulge shape on each call, so transforms never stack;
		/// applies the 0.8 scale for Small and a mirror for Left.
		/// </summary>
		void SetPath()
		{
            CustomPath = ZuRoundButton.GetForwardBulgePath();

			float scaleFactor = 1.0f ;
			if (btnSize == ShapeSize.Small)
				scaleFactor = 0.8f ;
			
            if (btnDirection == Direction.Left)
            {
                Matrix m = new Matrix();
                // A negative X scale mirrors the shape about the Y axis, putting it at negative X.
                m.Scale(-scaleFactor, scaleFactor);
				// Translate is prepended by default, so it runs before the mirror: the bounds right edge is
				// subtracted first, and after mirroring the shape's leftmost point sits at the
				// origin.
				m.Translate (-this.CustomPath.GetBounds().Right, 0.0f) ;
                this.CustomPath.Transform(m);
                m.Dispose();
            }
			else if (btnSize == ShapeSize.Small)
			{
                Matrix m = new Matrix() ;
				m.Scale (scaleFactor, scaleFactor) ;
                this.CustomPath.Transform(m);
                m.Dispose();
			}
		}
		
		protected override void Init()
		{
			// SetPath runs before base.Init so that CustomPath and the Custom shape are in place
			// when the base builds the button.
			SetPath() ;
			this.ButtonShape = ZuRoundButton.ButtonShapes.Custom ;
			base.Init() ;
		}
		
		protected override void ApplyCustomStyles ()
		{
			// Set before the base styles are applied.
			pathEffects.LeftTrim = 5 ;
			base.ApplyCustomStyles();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
