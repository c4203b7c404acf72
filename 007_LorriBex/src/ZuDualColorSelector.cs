/*
 * A two-colour chooser control keeps a line colour and a fill colour, and CurrentMode marks one of
 * them as active. Along the left edge, a top tab stands for the line colour and a bottom tab for
 * the fill colour, each with an optional icon and a swatch. An embedded ColourPicker fills the
 * area to the right, and a small triangle in the bottom-right corner opens a modal
 * ColorPickerDialog. Setup derives every shape and hit rectangle from the current size, so it runs
 * from Init and again on each resize. Clicking a tab switches the active colour, and
 * UpdateColorDisplay shows that colour in the embedded picker.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using IxbeRix;
using ColorPicker;
using EyedropperTools;
using System.Drawing.Drawing2D;

namespace LorriBex
{
	[Designer(typeof(ZuDualColorSelectorDesigner))]	
	public class ZuDualColorSelector : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Which colour is active; clicks in the embedded picker and the dialog, SetColor, and the
		/// tab drawn on top all follow this value.
		/// </summary>
		public enum CurrentColorMode{ LineColour = 0,FillColour = 1};

		private System.Drawing.Color lineColour = Color.Black;
		/// <summary>
		/// Setting either colour through its property pushes it to the embedded picker when that
		/// colour is active, then repaints; the event handlers below write the fields directly
		/// instead.
		/// </summary>
		[Category("Appearance"),Description("Line color")]
		public Color LineColour{
			get{
				return lineColour;
			}
			set{
				lineColour = value;
				UpdateColorDisplay();
				Invalidate();
			}
		}
		private System.Drawing.Color fillColour = Color.Red;
		[Category("Appearance"),Description("Line color")]
		public Color FillColour{
			get{
				return fillColour;
			}
			set{
				fillColour = value;
				UpdateColorDisplay();
				Invalidate();
			}
		}
		/// <summary>
		/// Read-only: returns lineColour in LineColour mode and fillColour otherwise, and it seeds
		/// the dialog when the triangle is clicked.
		/// </summary>
		[Category("Appearance"),Description("Active Colour")]
		public Color ActiveColour{
			get{
				if(CurrentMode == CurrentColorMode.LineColour)
					return lineColour;
				else
					return fillColour;
			}
		}

		private bool showFill = true;
		private bool showLine = true;

		private System.Drawing.Image fillIcon;
		[Category("Appearance"),Description("Fill Icon")]
		public Image FillIcon{
			get{
				return fillIcon;
			}
			set{
				fillIcon = value;
			}
		}
		
		private System.Drawing.Image lineIcon;
		[Category("Appearance"),Description("Line Icon")]
		public Image LineIcon{
			get{
				return lineIcon;
			}
			set{
				lineIcon = value;
			}
		}
		
		public bool ShowFill{
			get{
				return showFill;
			}
			set{
				showFill = value;
			}
		}
		
		public bool ShowLine{
			get{
				return showLine;
			}
			set{
				showLine = value;
			}
		}
		
		private ColorPicker.ColorPickerDialog dlgColourPicker;

			/// <summary>
			/// Width of the tab column; the embedded picker and the main panel image both start at
			/// this x offset.
			/// </summary>
			int TabW = 72;
		
		/// <summary>
		/// Hit rectangles for the line (top) and fill (bottom) tabs, rebuilt by Setup; they also
		/// anchor the icons and swatches in OnPaint.
		/// </summary>
		private System.Drawing.Rectangle topTab;
		private System.Drawing.Rectangle bottomTab;
		/// <summary>
		/// Side of the bounding box of each corner arc in the paths Setup builds.
		/// </summary>
		private int cornerRad = 7;
		
		private IxbeRix.ZuImagePathEffects mainAreaImage;
		private IxbeRix.ZuImagePathEffects topTabImage;
		private IxbeRix.ZuImagePathEffects bottomTabImage;
		
		
		/// <summary>
		/// Starts in fill mode, so the bottom tab is drawn over the top one until the top tab is
		/// clicked.
		/// </summary>
		private CurrentColorMode _currentMode = CurrentColorMode.FillColour;
		private System.ComponentModel.IContainer components;
		private NoFlickerPanel contentPanel;

		private ColourPicker colourPicker;

		public ZuDualColorSelector()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			Init();
		}

		/// <summary>
		/// Stores the dialog's colour in the active slot through the field, without repainting;
		/// OnMouseDown refreshes after ShowDialog returns.
		/// </summary>
		private void dlgColourPicker_SelectedColourChanged(object sender, EventArgs e)
		{
			if(CurrentMode == CurrentColorMode.LineColour)
				this.lineColour = dlgColourPicker.SelectedColour;			
			else
				this.fillColour = dlgColourPicker.SelectedColour;
		}

		public ZuDualColorSelector(System.ComponentModel.IContainer container)
		{
			// Registers with the container first, then runs the same setup as the parameterless
			// constructor.
			container.Add(this);			
			InitializeComponent();
			Init();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ResumeLayout(false);
		}


		// Target Friendly properties
		int W{ get{ return this.Width-3;}}
		int H{ get{ return this.Height-3;}}

		/// <summary>
		/// Each tab's hit height is just under half of H: for Height 80, H is 77 and TabH is 77/2 -
		/// 2 = 36 after integer division.
		/// </summary>
		int TabH{ get{ return (H/2)-2;}}


		[Category("Misc")]
		public CurrentColorMode CurrentMode{
			get{
				return _currentMode;
			}
			// Shows the newly active colour in the embedded picker and repaints at once, which
			// restacks the tabs.
			set{				
				_currentMode = value;
				UpdateColorDisplay();
				this.Refresh();

			}
		}
		

		// Start of Methods etc
		void Init()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.DoubleBuffered = true;

			this.BackColor = Color.Transparent;
			dlgColourPicker = new ColorPicker.ColorPickerDialog(true);
			dlgColourPicker.SelectedColourChanged += new EventHandler(dlgColourPicker_SelectedColourChanged);
		

			// The embedded picker must exist before Setup runs, because Setup sizes and places it.
			colourPicker = new ColourPicker();
			this.Controls.Add(colourPicker);

			colourPicker.SelectedColourChanged += new EventHandler<ColourSelectEventArgs>(colourPicker_SelectedColourChanged);
			
			Setup();

		}

		/// <summary>
		/// A left click on a swatch sets the active colour and a right click sets the other one, so
		/// in FillColour mode a right click changes lineColour; Refresh then redraws both swatches.
		/// </summary>
		void colourPicker_SelectedColourChanged(object sender, ColourSelectEventArgs e){
			switch (CurrentMode){
				case CurrentColorMode.LineColour:
					if (e.MouseButton == MouseButtons.Right)
						fillColour = e.SelectedColour;
					else
						lineColour = e.SelectedColour;
					break;
				case CurrentColorMode.FillColour:
					if (e.MouseButton == MouseButtons.Right)
						lineColour = e.SelectedColour;
					else
						fillColour = e.SelectedColour;
					break;
			}
			Refresh();
		}

		/// <summary>
		/// overlap is how far the tab paths and the panel path reach into each other.
		/// </summary>
		void Setup()
		{

			int overlap = 10;

			
			colourPicker.ShowMoreColoursButton = false;
			colourPicker.Top = 3;
			colourPicker.Left = TabW;
			// The picker stops 15 px before W to leave room for the triangle; for Width 300 it is
			// 297 - 72 - 15 = 210 wide.
			colourPicker.Width = W - TabW - 15;
			colourPicker.Height = this.Height-2;
			colourPicker.ColourSize=17;
			colourPicker.ColourMargin=4;





			// For Width 300, barWidth = 297 - 72 + 10 = 235; the panel is drawn at x = TabW with
			// LeftTrim set to the same overlap.
			int barWidth = W-TabW+overlap;

			// The main panel area
			GraphicsPath panelPath = new GraphicsPath() ;
			// The path runs along the top, rounds both right corners and returns along the bottom,
			// leaving its left side open where the tabs join.
			panelPath.AddLine(0,0,barWidth-cornerRad,0);

			panelPath.AddArc(barWidth-cornerRad,0,cornerRad,cornerRad,270,90);

			panelPath.AddArc(barWidth-cornerRad,H-cornerRad,cornerRad,cornerRad,0,90);
			
			panelPath.AddLine(barWidth-cornerRad,H,0,H);
			mainAreaImage = new ZuImagePathEffects();
			mainAreaImage.Path = panelPath;
			mainAreaImage.LeftTrim = overlap;
			ApplyStyle(mainAreaImage);
			


			// This top tab
			
			GraphicsPath tabPath0 = new GraphicsPath() ;
			int tabWidth = TabW;
			// Outline: along the top from past the tab's right edge, round the top-left corner,
			// down to TabH, then a step inward to about tabWidth - cornerRad that continues down
			// to H and back out to tabWidth + overlap.
			tabPath0.AddLine(tabWidth + overlap,0,cornerRad,0);
			tabPath0.AddArc(0,0,cornerRad,cornerRad,270,-90);
			tabPath0.AddArc(0,TabH-cornerRad,cornerRad,cornerRad,180,-90);
			tabPath0.AddArc(tabWidth-(cornerRad*2),TabH,cornerRad,cornerRad,270,90);

			tabPath0.AddArc(tabWidth-cornerRad,H-cornerRad,cornerRad,cornerRad,180,-90);

			tabPath0.AddLine(tabWidth-(cornerRad/2),H,tabWidth+overlap,H);
			topTabImage = new ZuImagePathEffects();
			topTabImage.Path = tabPath0;
			topTabImage.RightTrim = overlap;
			ApplyStyle(topTabImage);
			

			GraphicsPath bottomTabPath = new GraphicsPath();
			bottomTabPath.AddPath(tabPath0,false);
			// Translate is prepended, so it applies before Scale and each y maps to boundsHeight -
			// y, flipping the top tab's shape upside down within the same box.
			Matrix matrix = new Matrix();
			matrix.Scale(1,-1);
			matrix.Translate(0,-tabPath0.GetBounds().Height);
			bottomTabPath.Transform(matrix);
			bottomTabImage = new ZuImagePathEffects();
			bottomTabImage.Path = bottomTabPath;
			bottomTabImage.RightTrim = overlap;
			ApplyStyle(bottomTabImage);

			// Hit rectangles are TabW - overlap = 62 px wide; because H - TabH exceeds TabH, the
			// two never overlap.
			topTab = new Rectangle(0,0,TabW-overlap,TabH);
			bottomTab = new Rectangle(0,H-TabH,TabW-overlap,TabH);

			// Setup runs on every resize, so the old triangle is disposed before a new one
			// replaces it.
			if(trianglePath!=null)
				trianglePath.Dispose();

			trianglePath = new GraphicsPath();
			int x = this.Width-20;
			int y = this.Height-20;
			int width = 12;
			// Downward triangle 12 px wide and (int)(12/1.5) = 8 px tall, with its top edge 20 px
			// from the right and bottom; the last point repeats the first.
			Point[] points = new Point[4];
			points[0] = new Point(x,y);
			points[1] = new Point(x+width,y);
			points[2] = new Point(x+(width/2),(int)(y+(width/1.5)));
			points[3] = new Point(x,y);

			trianglePath.AddLines(points);


			
		}


		GraphicsPath trianglePath;

		/// <summary>
		/// Both gradient colours are the same grey, so the fill is flat, with a dark 1 px stroke
		/// and a downward inner bevel.
		/// </summary>
		void ApplyStyle(ZuImagePathEffects peffects){
			peffects.FillGradientColor1 = Color.FromArgb(178,178,178);
			peffects.FillGradientColor2 = Color.FromArgb(178,178,178);


			peffects.ShowStroke = true;
			peffects.StrokeColour = Color.FromArgb(69,69,69);
			peffects.StrokeWidth = 1f;


			peffects.InnerBevelDirection = ZuImagePathEffects.BevelDirection.Down;
			peffects.ShowInnerBevel = true;
			peffects.InnerBevelWidth = 1;
			peffects.InnerGlowBlurrSize = 1;
			peffects.InnerGlowBlurrAmount=0.3;
			peffects.InnerBevelDepth = 2;

		}


		void UpdateColorDisplay(){
			switch (CurrentMode){
				case CurrentColorMode.FillColour:
					colourPicker.SelectedColour = fillColour;					
					break;
				case CurrentColorMode.LineColour:
					colourPicker.SelectedColour = lineColour;					
					break;
			}
		}


		protected override void OnPaint(PaintEventArgs e)
		{

			// Background Panel Area
			if(mainAreaImage.CombinedImage!=null)
				e.Graphics.DrawImage(mainAreaImage.CombinedImage, TabW, 0);

			// The inactive colour's tab is drawn first, so the active tab's image lands on top; in
			// fill mode the bottom tab comes last.
			if(this.CurrentMode == CurrentColorMode.FillColour)
			{
				// Line Area tab
				if(showLine && topTabImage.CombinedImage!=null)
					e.Graphics.DrawImage(topTabImage.CombinedImage, 0, 0);
				
				//Fill Area tab
				if(showFill && bottomTabImage.CombinedImage!=null)
						e.Graphics.DrawImage(bottomTabImage.CombinedImage,0, Height-bottomTabImage.CombinedImage.Height+2);			

			}
			else
			{

				//Fill Area tab
				if(showFill && bottomTabImage.CombinedImage!=null)
					e.Graphics.DrawImage(bottomTabImage.CombinedImage,0, Height-bottomTabImage.CombinedImage.Height+2);			
					
				// Line Area tab
				if(showLine && topTabImage.CombinedImage!=null)
					e.Graphics.DrawImage(topTabImage.CombinedImage, 0, 0);
					
			}

			
			// Icons sit 5 px in from their tab's corner, and 25 px swatches sit 35 px in, each
			// outlined in black.
			if(showFill && fillIcon!=null)
				e.Graphics.DrawImage(FillIcon, bottomTab.Left+5,bottomTab.Top+5);

			if(showLine && lineIcon!=null)
				e.Graphics.DrawImage(LineIcon, topTab.Left+5,topTab.Top+5);
						

			int previewWidth = 25;

			if(showLine){
				using(SolidBrush brush = new SolidBrush(lineColour))
					e.Graphics.FillRectangle(brush, new Rectangle(topTab.Left+35,topTab.Top + 5,previewWidth,previewWidth));
				e.Graphics.DrawRectangle(Pens.Black, new Rectangle(topTab.Left+35,topTab.Top + 5,previewWidth,previewWidth));
			}
			if(showFill){
				using(SolidBrush brush = new SolidBrush(fillColour))
					e.Graphics.FillRectangle(brush, new Rectangle(bottomTab.Left+35,bottomTab.Top + 5,previewWidth,previewWidth));			
				 e.Graphics.DrawRectangle(Pens.Black, new Rectangle(bottomTab.Left+35,bottomTab.Top + 5,previewWidth,previewWidth));			
			}



			// Smoothing is raised only here, so it affects the triangle but none of the images or
			// swatches drawn before it.
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

			e.Graphics.FillPath(Brushes.LightBlue, trianglePath);
			e.Graphics.DrawPath(Pens.Black,trianglePath);
			
			base.OnPaint (e);
		}
	
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A press inside the triangle opens the modal dialog seeded with the active colour;
			// any other press may pick a tab, and a point in neither tab leaves the mode
			// unchanged.
			if(trianglePath.IsVisible(e.Location)){
				dlgColourPicker.SelectedColour =ActiveColour;
				dlgColourPicker.StartPosition = FormStartPosition.Manual;			
				dlgColourPicker.Location = this.PointToScreen(new Point(this.Right-dlgColourPicker.Width,20));
				dlgColourPicker.ShowDialog(this);
				this.Refresh();
			}else
				SelectModeFromMousePos(e.Location);

			base.OnMouseDown (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(topTab.Contains(e.Location) || bottomTab.Contains(e.Location))
				this.Cursor = Cursors.Hand;			
			else
				if(trianglePath.IsVisible(e.Location))
					this.Cursor = Cursors.Hand;
				else
					this.Cursor = Cursors.Default ;
			

			base.OnMouseMove (e);
		}
		public void SelectModeFromMousePos(Point pos){
			if(topTab.Contains(pos))
				CurrentMode = CurrentColorMode.LineColour;
			else
				if(bottomTab.Contains(pos))
					CurrentMode = CurrentColorMode.FillColour;
		}

		protected override void OnResize(EventArgs e)
		{
			
			// Geometry is rebuilt before the base raises Resize, so Resize handlers see the new
			// layout.
			Setup();
			base.OnResize (e);
		}


		/// <summary>
		/// Writes the active colour; SetOtherColor below writes the inactive one, and the embedded
		/// picker keeps showing the active colour.
		/// </summary>
		public void SetColor(Color col){

			switch (_currentMode){
				case CurrentColorMode.FillColour:
					fillColour = col;					break;
				case CurrentColorMode.LineColour:
					lineColour=col;					break;
			}
			UpdateColorDisplay();
			this.Refresh();
		}		
		public void SetOtherColor(Color col){

			switch (_currentMode){
				case CurrentColorMode.FillColour:
					lineColour = col;					break;
				case CurrentColorMode.LineColour:
					fillColour=col;					break;
			}
			UpdateColorDisplay();
			this.Refresh();
		}		

	}


}
