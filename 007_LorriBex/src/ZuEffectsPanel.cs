/*
 * Renders a rounded rectangle through ZuImagePathEffects into a cached image that the panel draws
 * as its background. The fields hold the effect settings, and each property setter stores its
 * value, calls SetupImages and then Refresh. DoSetupImages copies every setting into a new
 * ZuImagePathEffects and builds a rounded path sized to the panel minus the effect offsets. It
 * stores the combined result in backgroundImage. OnPaint only draws that cached image, so a
 * changed setting appears once DoSetupImages runs again, which OnVisibleChanged does and callers
 * can do directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using IxbeRix ;

namespace LorriBex
{
	#region ------ZUEFFECTSPANEL-------
	/// <summary>
	/// Panel that paints a rounded box with configurable path effects.
	/// </summary>
	[ToolboxBitmap(typeof(Button))]
	[DefaultEvent("OnClick")]
	[DefaultProperty("Width")]
	public class ZuEffectsPanel : NoFlickerPanel
	{

		#region fields
		/// <summary>
		/// Effect toggles; DoSetupImages copies each one to the matching ZuImagePathEffects flag.
		/// </summary>
		private bool bShowDropShadow = false;
		private bool bShowInnerGlow  = true;
		private bool bShowFill = true;
		private bool bShowOuterBevel = true;

		private bool bShowStroke = false;
		private bool bShowInnerBevel = false;

		/// <summary>
		/// Per-side trim amounts, passed unchanged to the effects object.
		/// </summary>
		private int topTrim=0;
		private int bottomTrim=0;
		private int leftTrim=0;
		private int rightTrim=0;

		private IxbeRix.ZuImagePathEffects.BevelDirection outerBevelDirection = ZuImagePathEffects.BevelDirection.Up;
		private int outerBevelDepth = 2;
		private float outerBevelBlurrAmount = 2.0f;
		private int outerBevelBlurrSize = 5;
		private int dropShadowDistance = 3;
		private int strokeWidth = 3;
		private Color strokeColor = Color.Black;
		private int innerBevelDepth = 2;
		private int innerBevelWidth = 7;
		private float innerBevelBlurrAmount = 2.0f;
		/// <summary>
		/// Used as the width and height of each corner arc's bounding box in DoSetupImages, so the
		/// visible curve radius is half of it: 35 gives a radius of 17.5 pixels.
		/// </summary>
		private int cornerRad=35;
		private Color innerglowColor = Color.Red;
		private Color gradientColor1 = Color.White;
		private Color gradientColor2 = Color.Red;

		#endregion




		#region Properties

		/// <summary>
		/// Whether to show the innerglow or not.
		/// </summary>
		[Category("Inner Glow")]
		[DefaultValue(true)]
		[Description("Show the inner glow")]
		public bool InnerGlow
		{
			get
			{
				return bShowInnerGlow;
			}
			set
			{
				bShowInnerGlow = value;
				// SetupImages has an empty body, so this setter and all the others only repaint
				// with the existing cached image; the new value takes effect at the next
				// DoSetupImages.
				SetupImages();
				Refresh();
			}
		}

		[Category("Fill")]
		[DefaultValue(true)]
		[Description("Show the inner glow")]
		public bool Fill
		{
			get
			{
				return bShowFill;
			}
			set
			{
				bShowFill = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Outer Bevel")]
		[DefaultValue(true)]
		[Description("Show the outer bevel")]
		public bool OuterBevel
		{
			get
			{
				return bShowOuterBevel;
			}
			set
			{
				bShowOuterBevel = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Appearance")]
		[DefaultValue(true)]
		[Description("Outer bevel direction")]
		public IxbeRix.ZuImagePathEffects.BevelDirection OuterBevelDirection
		{
			get
			{
				return outerBevelDirection;
			}
			set
			{
				outerBevelDirection = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Outer Bevel")]
		[DefaultValue(true)]
		public int OuterBevelDepth
		{
			get
			{
				return outerBevelDepth;
			}
			set
			{
				outerBevelDepth = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Outer Bevel")]
		[DefaultValue(true)]
		public float OuterBevelBlurrAmount
		{
			get
			{
				return outerBevelBlurrAmount;
			}
			set
			{
				outerBevelBlurrAmount = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Outer Bevel")]
		[DefaultValue(true)]
		public int OuterBevelBlurrSize
		{
			get
			{
				return outerBevelBlurrSize;
			}
			set
			{
				outerBevelBlurrSize = value;
				SetupImages();
				Refresh();
			}
		}

		/// <summary>
		/// Whether to show the drop shadow or not
		/// </summary>
		[Category("Drop Shadow")]
		[DefaultValue(false)]
		[Description("Show drop shadow")]
		public bool DropShadow
		{
			get
			{
				return bShowDropShadow;
			}
			set
			{
				bShowDropShadow = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Drop Shadow")]
		[DefaultValue(false)]
		[Description("Drop shadow distance")]
		public int DropShadowDistance
		{
			get { return dropShadowDistance;}
			set 
			{ 
				dropShadowDistance = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Stroke")]
		[DefaultValue(false)]
		[Description("Show the stroke")]
		public bool Stroke
		{
			get
			{
				return bShowStroke;
			}
			set
			{
				bShowStroke = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Stroke")]
		[DefaultValue(true)]
		public int StrokeWidth
		{
			get { return strokeWidth; }
			set 
			{
				strokeWidth = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Stroke")]
		[DefaultValue(true)]
		public Color StrokeColor
		{
			get { return strokeColor; }
			set 
			{
				strokeColor = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Inner Bevel")]
		[DefaultValue(false)]
		[Description("Show the inner bevel")]
		public bool InnerBevel
		{
			get
			{
				return bShowInnerBevel;
			}
			set
			{
				bShowInnerBevel = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Inner Bevel")]
		[DefaultValue(true)]
		public int InnerBevelDepth
		{
			get { return innerBevelDepth; }
			set 
			{
				innerBevelDepth = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Inner Bevel")]
		[DefaultValue(true)]
		public int InnerBevelWidth
		{
			get { return innerBevelWidth; }
			set 
			{
				innerBevelWidth = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Inner Bevel")]
		[DefaultValue(true)]
		public float InnerBevelBlurrAmount
		{
			get { return innerBevelBlurrAmount; }
			set 
			{
				innerBevelBlurrAmount = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Appearance")]
		[Description("Rounded Corner Radius")]
		public int CornerRadius
		{
			get { return cornerRad; }
			set 
			{
				cornerRad = value; 
				SetupImages();
				Refresh();
			} 
		}

		[Category("Inner Glow")]
		[Description("Inner Glow color")]
		public Color InnerglowColor
		{
			get { return innerglowColor; }
			set 
			{ 
				innerglowColor = value; 
				SetupImages();
				Refresh();
			}
		}

		[Category("Fill")]
		[Description("Gradient colour top")]
		public Color GradientColor1
		{
			get { return gradientColor1;}
			set
			{
				gradientColor1 = value;
				SetupImages();
				Refresh();
			}
		}
		[Category("Fill")]
		[Description("Gradient colour top")]
		public Color GradientColor2
		{
			get { return gradientColor2;}
			set
			{
				gradientColor2 = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Trim")]
		[DefaultValue(true)]
		public int TopTrim
		{
			get { return topTrim; }
			set
			{
				topTrim = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Trim")]
		[DefaultValue(true)]
		public int BottomTrim
		{
			get { return bottomTrim; }
			set
			{
				bottomTrim = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Trim")]
		[DefaultValue(true)]
		public int LeftTrim
		{
			get { return leftTrim; }
			set
			{
				leftTrim = value;
				SetupImages();
				Refresh();
			}
		}

		[Category("Trim")]
		[DefaultValue(true)]
		public int RightTrim
		{
			get { return rightTrim; }
			set
			{
				rightTrim = value;
				SetupImages();
				Refresh();
			}
		}
		#endregion

		#region clipping variables
		/// <summary>
		/// Result of the last successful DoSetupImages; it is null until then, and in that case
		/// OnPaint draws nothing of its own.
		/// </summary>
		private Image backgroundImage;
		private ZuImagePathEffects _pathEffects;

		private Boolean showImageAtDesignTime = false;

		#endregion

		#region constructor
		public ZuEffectsPanel()
		{
		}
		#endregion


		/// <summary>
		/// Virtual so a subclass can choose where the effects object is kept; ZuScrollBox keeps it
		/// in a static field.
		/// </summary>
		protected virtual ZuImagePathEffects pathEffects
		{
			get { return _pathEffects; }
			set { _pathEffects = value; }
		}

		public bool ShowImagesAtDesignTime
		{
			get { return showImageAtDesignTime; }
			set { showImageAtDesignTime = value; }
		}

		#region Methods
		protected void SetupImages()
		{
		}

		public void DoSetupImages()
		{
			// Any exception while building is swallowed, so backgroundImage keeps the image it
			// already held, which is null on the first call.
			try
			{
				// A new effects object on each call means no setting from an earlier build carries
				// over.
				pathEffects = new ZuImagePathEffects();

				pathEffects.ShowOuterBevel = bShowOuterBevel;
				pathEffects.ShowStroke = bShowStroke;
				pathEffects.StrokeColour = strokeColor;
				pathEffects.StrokeWidth = strokeWidth;
				pathEffects.ShowInnerGlow = bShowInnerGlow;

				pathEffects.ShowDropShadow = DropShadow;
				
				pathEffects.DropShadowDistance = dropShadowDistance;

				pathEffects.ShowInnerBevel = bShowInnerBevel;
				pathEffects.InnerBevelWidth = innerBevelWidth;
				pathEffects.InnerBevelDepth = innerBevelDepth;
				pathEffects.InnerBevelBlurrAmount = innerBevelBlurrAmount;

				pathEffects.OuterBevelBlurAmount = outerBevelBlurrAmount;
				pathEffects.OuterBevelBlurSize= outerBevelBlurrSize;
				pathEffects.OuterBevelDepth = outerBevelDepth;
				pathEffects.OuterBevelDirection = outerBevelDirection;

				pathEffects.LeftTrim = leftTrim;
				pathEffects.TopTrim = topTrim;
				pathEffects.RightTrim = rightTrim;
				pathEffects.BottomTrim = bottomTrim;


				GraphicsPath Path1 = new GraphicsPath();
				// Shrinks the path so the outer bevel and stroke on both sides, the drop shadow on
				// one side, and one extra pixel fit inside the control. The offsets are read after
				// the settings above are assigned. For a 200-pixel-wide panel with
				// OuterBevelOffset 3, StrokOffset 0 and DropShadowOffset 3, the path is 200 - (6 +
				// 0 + 3 + 1) = 190 pixels wide.
				int Width = this.Width - ((pathEffects.OuterBevelOffset) * 2 + pathEffects.StrokOffset * 2 + pathEffects.DropShadowOffset + 1);
				int Height = this.Height - ((pathEffects.OuterBevelOffset) * 2 + pathEffects.StrokOffset * 2 + pathEffects.DropShadowOffset + 1);
				// The path starts at the origin. top and left are both 0, and the AddArc calls
				// below use them interchangeably as x and y.
				int left = 0;
				int bottom = left + Height;
				int top = 0;
				int right = top + Width;

				Rectangle rect1 = new System.Drawing.Rectangle(left, top, Width, Height);

				// The arcs run clockwise from the top-left corner, with start angles 180, 270, 0
				// and 90, each sweeping 90 degrees. GraphicsPath joins consecutive arcs with
				// straight edges, and CloseFigure adds the final left edge.
				Path1.AddArc(top, left, cornerRad, cornerRad, 180, 90);
				Path1.AddArc(right - cornerRad, left, cornerRad, cornerRad, 270, 90);// Top right    
				Path1.AddArc(right - cornerRad, bottom - cornerRad, cornerRad, cornerRad, 0, 90);// Bottom right   
				Path1.AddArc(top, bottom - cornerRad, cornerRad, cornerRad, 90, 90);// Bottom left    

				Path1.CloseFigure();
				pathEffects.Path = Path1;

				// Inner glow width, blur size and blur amount are fixed here.
				pathEffects.InnerGlowWidth = 10;
				pathEffects.InnerGlowBlurrSize = 11;
				pathEffects.InnerGlowBlurrAmount = 2.2;
				pathEffects.InnerGlowColor = innerglowColor;

				// The gradient rectangle starts 10 pixels left of the path and is 10 pixels taller
				// than it.
				pathEffects.GradientFillBounds = new Rectangle(-10, 0, Width, Height +10);
				pathEffects.ShowFill = bShowFill;
				pathEffects.FillGradientColor1 = gradientColor1;
				pathEffects.FillGradientColor2 = gradientColor2;

				// Read last, after the path and every setting are in place.
				backgroundImage = pathEffects.CombinedImage;
			}
			catch
			{
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (backgroundImage != null)
			{
				// Drawn unscaled at the top-left corner, at the size it had when it was built.
				e.Graphics.DrawImage(backgroundImage, 0, 0);
			}
			base.OnPaint(e); // paints any other controls that were added at design-time...
		}


		protected override void OnResize(System.EventArgs eventargs)
		{
			// SetupImages does nothing, so the cached image keeps the size it was built at until
			// DoSetupImages runs again.
			SetupImages();
			base.OnResize(eventargs);
		}

		protected override void OnVisibleChanged(System.EventArgs e)
		{
			// Rebuilds before the base handler raises VisibleChanged, so handlers and the
			// following paint see the new image.
			DoSetupImages();
			base.OnVisibleChanged(e);
		}

		#endregion
	}

	#endregion
}
