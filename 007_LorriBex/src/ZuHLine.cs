/*
 * A thin horizontal rule control, at most 12 px high, paints a pre-rendered image of a white,
 * nearly square-cornered rectangle with an outer bevel. The constructor builds the path and its
 * effects once, sized from the control's dimensions at that moment, and OnPaint only draws the
 * resulting CombinedImage.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IxbeRix;
using System.Drawing.Drawing2D;

namespace LorriBex
{
	[ToolboxBitmap(typeof(System.Windows.Forms.Panel))]	
	public class ZuHLine : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Static, so each new instance replaces the renderer that every instance's OnPaint draws.
		/// </summary>
		static private IxbeRix.ZuImagePathEffects pathEffects;

		public ZuHLine()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.DoubleBuffered = true;
			this.Height = 12;

			pathEffects = new ZuImagePathEffects();
			pathEffects.ShowFill = true ;
			pathEffects.FillGradientColor1 = Color.White;
			pathEffects.FillGradientColor2 = Color.White;

			pathEffects.ShowInnerGlow = false;

			pathEffects.OuterBevelBlurAmount = 0.9 ;
			pathEffects.OuterBevelBlurSize = 3;
			pathEffects.OuterBevelDepth=2;


			GraphicsPath path = new GraphicsPath();

			// Shrinks the path by the offsets of the outer bevel, stroke and drop shadow, leaving
			// room for them around it.
			int boundsWidth = this.Width-(pathEffects.OuterBevelOffset*2+(pathEffects.StrokOffset*2)+pathEffects.DropShadowOffset+1);
			int boundsHeight = this.Height - (pathEffects.OuterBevelOffset*2+(pathEffects.StrokOffset*2)+pathEffects.DropShadowOffset+1);

						
			int rectX = 0;
			int rectY = 0;
			int rectWidth = boundsWidth;
			int rectHeight = boundsHeight;
			// The corner arcs are only 1 px across, so the outline is in effect a plain rectangle.
			int arcRad = 1;

			path.AddArc(rectX,rectY,arcRad,arcRad,180,90);
			path.AddArc(rectWidth-arcRad,rectY,arcRad,arcRad,270,90);
			
			path.AddArc(rectWidth-arcRad,rectHeight-arcRad,arcRad,arcRad,0,90);
			path.AddArc(rectX,rectHeight-arcRad,arcRad,arcRad,90,90);
			
			path.CloseFigure();

			pathEffects.Path = path;

			InitializeComponent();
		}
		 
		protected override void OnResize(EventArgs e)
		{
			// Caps the height at 12; assigning Height here raises one more resize, which then
			// passes the check.
			if(this.Height > 12){
				this.Height = 12;
			}
			base.OnResize (e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(pathEffects!=null && pathEffects.CombinedImage!=null)
				e.Graphics.DrawImage(pathEffects.CombinedImage, 0, 0);

			base.OnPaint (e);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion

	}
}
