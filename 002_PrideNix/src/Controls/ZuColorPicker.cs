/*
 * Draws a fixed palette as a grid of squares on a canvas and lets a mouse click pick one, with a
 * toolkit colour picker as a "more colours" button below or to the left of the grid. Layout is
 * recomputed on every render and size change: LayoutMoreColorsButton places the picker and then
 * CreateColourRectangles rebuilds the rectangles that OnRender paints and the mouse hit test
 * checks. A palette click, or a picker choice that is not in the palette, sets the selected colour
 * and raises SelectedColourChanged. The public SelectColour highlights a palette match, syncs the
 * picker and reports whether the colour was found.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZuGraphics;
namespace PrideNix.Controls
{

	internal class ZuColorPicker : Canvas
    {
        public enum MoreColoursBtnPosition
        {
            Left,
            Bottom
        }


        /// <summary>
        /// The setter only stores the value, so a change takes effect on the next layout pass.
        /// </summary>
        private MoreColoursBtnPosition colourBtnPos = MoreColoursBtnPosition.Bottom;
        bool showColorPanel = false;

        /// <summary>
        /// Index i pairs with colorRects[i]; palette entries beyond the number of rectangles are
        /// not drawn.
        /// </summary>
        private ZuColor[] ColourList;

        private Xceed.Wpf.Toolkit.ColorPicker btnMoreColours;

        /// <summary>
        /// Rebuilt on each layout in the same order as ColourList, so a rectangle's index is its
        /// colour's index.
        /// </summary>
        private List<RectangleF> colorRects = new List<RectangleF>();

        public MoreColoursBtnPosition ColourBtnPosition
        {
            get
            {
                return colourBtnPos;
            }
            set
            {
                colourBtnPos = value;
            }
        }

        bool showMoreColoursButton = true;
        public bool ShowMoreColoursButton
        {
            get
            {
                return showMoreColoursButton;
            }
            set
            {
                showMoreColoursButton = value;

                // Rectangles are rebuilt because a hidden button no longer takes height from the
                // bottom of the grid.
                if (value)
                {
                    btnMoreColours.Visibility = Visibility.Visible;
                }
                else
                {
                    btnMoreColours.Visibility = Visibility.Collapsed;
                    
                }

                CreateColourRectangles();
            }
        }

        /// <summary>
        /// Side of each square; together with margin it sets the grid step, 34 + 5 = 39 by default.
        /// </summary>
        int colSide = 34;
        public int ColourSize
        {
            get
            {
                return colSide;
            }
            set
            {
                colSide = value;
                CreateColourRectangles();
                this.Refresh();
            }
        }

        int margin = 5;
        public int ColourMargin
        {
            get
            {
                return margin;
            }
            set
            {
                margin = value;
                CreateColourRectangles();
                this.Refresh();
            }
        }

        public bool ShowColorPanel
        {
            get
            {
                return showColorPanel;
            }
            set
            {
                showColorPanel = value;
            }
        }

        private void Refresh()
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Public field behind Enabled; when it is false, colours draw in grayscale and clicks are
        /// ignored.
        /// </summary>
        public bool enabled = true;

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        public event EventHandler<ColourSelectEventArgs> SelectedColourChanged;
        
		/// <summary>
		/// Constructor 
		/// </summary>
		public ZuColorPicker()
		{
			DoInit();
		}
		
		/// <summary>
		/// Sets up the colours to display
		/// </summary>
		private void DoInit()
		{
            // Laid out left to right, then top to bottom, in the grid order built by
            // CreateColourRectangles.
            ColourList = new ZuColor[]{
                ZuColor.Orange, ZuColor.White,  ZuColor.Red,
                ZuColor.IndianRed, ZuColor.Orange, ZuColor.Yellow,
                ZuColor.LemonChiffon, ZuColor.YellowGreen, ZuColor.LimeGreen,
                            ZuColor.LawnGreen, ZuColor.Green, ZuColor.Cyan,
                            ZuColor.DarkGreen, ZuColor.LightBlue, ZuColor.CornflowerBlue,
                            ZuColor.Blue, ZuColor.SkyBlue, ZuColor.CadetBlue,
                            ZuColor.DarkCyan, ZuColor.DarkBlue, ZuColor.Purple,
                            ZuColor.DarkViolet, ZuColor.Brown, ZuColor.Chocolate,
                            ZuColor.DarkGray, ZuColor.DarkSlateGray, ZuColor.Pink, ZuColor.HotPink
            };
            
            btnMoreColours = new Xceed.Wpf.Toolkit.ColorPicker();
            btnMoreColours.Margin = new Thickness(10, 20, 20, 20);
            btnMoreColours.VerticalAlignment = VerticalAlignment.Top;
            btnMoreColours.SelectedColorChanged += new RoutedPropertyChangedEventHandler<Color?>(btnMoreColours_SelectedColorChanged);
            SetupButton();
			// LayoutMoreColorsButton returns early if the canvas has no size yet; layout is redone
			// on size change and on every render.
			this.Children.Add (btnMoreColours);
            LayoutMoreColorsButton();
		}
		
		protected override void OnRenderSizeChanged (SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged (sizeInfo);
			LayoutMoreColorsButton ();
		}
        private void SetupButton()
        {
            if (ShowMoreColoursButton)
            {
                this.btnMoreColours.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {

                this.btnMoreColours.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
		
		/// <summary>
		/// Columns step by colSide + margin across a width that leaves room for one square and a
		/// margin; with Bottom placement or no button, the grid is centred by half the leftover
		/// width less half the integer margin. Example with defaults and width 300: wid 261, step
		/// 39, x2 = 6 * 39 = 234, k = 13.5, first column at 13.5 - 2 = 11.5, so squares sit at x
		/// 16.5, 55.5 and so on, seven per row.
		/// </summary>
		private void CreateColourRectangles()
		{
			int colorCount = 0;
			colorRects.Clear();

            double wid = this.RenderSize.Width - colSide - margin;
            int xncre = (colSide + margin);
            int x2 =  (int)(wid / xncre)*xncre;
            double marginForCentering = 0;
            float k = (float)(wid - x2) / 2;

            // When the button is shown at the bottom, rows stop above its height.
            double height = this.RenderSize.Height - colSide - margin;
            if (colourBtnPos == MoreColoursBtnPosition.Bottom || !showMoreColoursButton)
            {
                marginForCentering = k - margin / 2;
                if (showMoreColoursButton)
                {
                    height = this.RenderSize.Height - colSide - margin - btnMoreColours.Height;
                }
            }
            else if (colourBtnPos == MoreColoursBtnPosition.Left)
            {
                marginForCentering = 0;
                
            }

            // Rows advance by the same step as columns, and each rectangle is inset by margin from
            // its grid position.
            for (int y = 0; y < height; y += colSide + margin)
            {
                for (double x = marginForCentering; x < wid; x += xncre)
                {
                    if (colorCount < ColourList.Length)
                    {
                        RectangleF rect = new RectangleF(x + margin, y + margin, colSide, colSide);
                        colorRects.Add(rect);
                    }
                }
            }
		}

        void btnMoreColours_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            // A picker colour that matches a palette entry is handled by SelectColour; any other
            // colour becomes the selection directly and raises the event with Secondary false.
            if (btnMoreColours.SelectedColor.HasValue)
            {
                if (!SelectColour(new ZuColor(btnMoreColours.SelectedColor.Value)))
                {
                    this._selectedColour = new ZuColor(btnMoreColours.SelectedColor.Value);
                    this.OnSelectedColourChanged(new ColourSelectEventArgs(this._selectedColour, false));
                    Refresh();
                }
            }
        }
		
		private void LayoutMoreColorsButton()
		{
			// Skips layout until the canvas has a real size.
			if (RenderSize.Height <= 0 || this.RenderSize.Width <= 0)
				return;

			
			RectangleF rect = RectangleF.Empty;
            if (colourBtnPos == MoreColoursBtnPosition.Bottom)
            {
                // Bottom placement is a 44-high strip, 30 narrower than the canvas and centred, so
                // its X is 15.
                rect.Height = 44;
                rect.Y = this.RenderSize.Height - rect.Height;
                rect.Width = this.RenderSize.Width - 30;
                rect.X = (this.RenderSize.Width - rect.Width) / 2;
            }
            else if (colourBtnPos == MoreColoursBtnPosition.Left)
            {
                rect.Y = margin;
                rect.Width = 30;
                rect.X = 0;
                rect.Height = this.RenderSize.Height / (colSide + margin) * (colSide + margin) - 3;
            }
            // Only the rect's top, left and width are applied; the button height is fixed at 22
            // and its left edge moves 10 left. Example: a 300x200 canvas with the button at the
            // bottom gives top 156, left 5, width 270.
            SetTop(btnMoreColours, rect.Top);
            SetLeft(btnMoreColours, rect.Left - 10);
            btnMoreColours.Width = rect.Width;
            btnMoreColours.Height = 22;

            // The rectangles depend on the button height set just above, so they are rebuilt after
            // it.
            CreateColourRectangles();
		}
		
		private ZuColor _selectedColour = ZuColor.Red;

		public ZuColor SelectedColour
        {
			get
            {
				return _selectedColour;
			}
            set
            {
				// The field is set even when SelectColour finds no match, so a colour outside the
				// palette is stored but drawn with no highlight.
				SelectColour( value );
				this._selectedColour = value;
			}
		}
        /// <summary>
        /// ClearSelection turns the selection outline off without changing _selectedColour.
        /// </summary>
        private bool ShowSelection = true;

        public void ClearSelection()
        {
            ShowSelection = false;
            Refresh();
        }

        /// <summary>
        /// Returns true only for a palette match. When the button is shown, setting the picker's
        /// colour first can raise its SelectedColorChanged handler.
        /// </summary>
        public bool SelectColour(ZuColor col)
        {
            if(this.showMoreColoursButton)
                this.btnMoreColours.SelectedColor = col.BaseColor;

            for (int i = 0; i < ColourList.Length; i++)
            {
                if (ColourList[i] == col)
                {
                    this._selectedColour = col;
                    this.ShowSelection = true;
                    Refresh();
                    return true;
                }
            }
            // With no match, the highlight is hidden and no redraw is requested here.
            ShowSelection = false;
            return false;
        }
		
		protected override void  OnRender(DrawingContext dc)
		{
			base.OnRender (dc);

            // Because layout is recomputed here, size, margin and placement changes appear on the
            // next draw.
            LayoutMoreColorsButton();
            CreateColourRectangles();

			ZuGraphicsContext g = new ZuGraphicsContext(dc, new RectangleF(0, 0, this.RenderSize.Width, this.RenderSize.Height));
			DrawColors (g);
        }
		
		private void DrawColors (ZuGraphicsContext g)
		{
			for (int i = 0; i < colorRects.Count; i++)
			{
				if (i < ColourList.Length)
				{
                    ZuColor col;
                    // When disabled, a grayscale copy is drawn and then disposed; the palette
                    // entry itself is not disposed.
                    if(!Enabled)
                    {
                        col = ColourList[i].GetGrayScale();
                    }
                    else
                        col = ColourList[i];
                    g.FillRectangle(col, colorRects[i]);
                    if(!Enabled)
                    {
                        col.Dispose();
                    }
					// The selected square gets a 2-pixel red outline and the others a 1-pixel
					// black one; the test uses the palette entry, so a disabled gray square can
					// still show as selected.
					if (ColourList[i] == this._selectedColour && ShowSelection)
					{
                       
                        g.StrokeRectangle(ZuColor.Red, 2, colorRects[i]);
					}
					else
                        g.StrokeRectangle(ZuColor.Black, 1, colorRects[i]);
				}
			}
		}

        /// <summary>
        /// Checks rectangles in order and the first one containing the point wins; a point outside
        /// every square changes nothing and raises no event.
        /// </summary>
        private void SelectColour(PointF location, bool secondary)
        {
            // traverse all squares to see which one the location is contained within
            for (int i = 0; i < colorRects.Count; i++)
            {
                if (i < ColourList.Length)
                {
                    if (colorRects[i].Contains(location))
                    {
                        this._selectedColour = ColourList[i];
                        if(showMoreColoursButton)
                            btnMoreColours.SelectedColor = _selectedColour.BaseColor;
                        ShowSelection = true;
                        OnSelectedColourChanged(new ColourSelectEventArgs(this._selectedColour, secondary));
                        Refresh();
                        return;
                    }
                }
            }
        }
		
		/// <summary>
		/// Selection happens on mouse up, with a position relative to this canvas. Clicks are
		/// ignored while Enabled is false.
		/// </summary>
		protected override void OnMouseUp (System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseUp (e);
			if (!Enabled)
				return;
			PointF location = (PointF)e.GetPosition(this);
			
			SelectColour(location, false);

        }
		
		/// <summary>
		/// Overwrites the args' colour with the current selection before raising; with no
		/// subscribers nothing happens.
		/// </summary>
		protected virtual void OnSelectedColourChanged(ColourSelectEventArgs e)
		{
			if (SelectedColourChanged != null)
			{
				e.SelectedColour = this._selectedColour;
				SelectedColourChanged(this, e);
			}
		}
		
	}

    /// <summary>
    /// Carries the chosen colour and a Secondary flag; every selection in this picker passes false.
    /// </summary>
    public class ColourSelectEventArgs : EventArgs
    {
        #region Fields (2) 

        private ZuColor _selectedColour;
        private bool _secondary;
        #endregion Fields 

        #region Constructors (1) 

        public ColourSelectEventArgs(ZuColor s, bool secondary)
        {
            SelectedColour = s;
            _secondary = secondary;
        }

        #endregion Constructors 

        #region Properties (2) 

        public ZuColor SelectedColour
        {
            get
            {
                return _selectedColour;
            }
            set
            {
                _selectedColour = value;
            }
        }

        public bool Secondary
        {
            get
            {
                return _secondary;
            }
            set
            {
                _secondary = value;
            }
        }
        #endregion Properties 

    }
}
