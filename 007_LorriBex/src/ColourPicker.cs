/*
 * Shows a fixed palette of colours as clickable squares on a panel, with a "more colours" button
 * that sits below the squares or to their left. Each layout places the button, then rebuilds the
 * square rectangles from the panel size, square size and margin. Painting, clicking and hovering
 * walk those rectangles in step with the palette array by index. Clicks, SelectColour and the
 * button's Changed event all update the shared selected colour, the button's colour and the
 * ShowSelection flag. Clicks, and button colours that are not in the palette, raise
 * SelectedColourChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LorriBex
{
    public class ColourPicker : NoFlickerPanel
    {
        public enum ButtonMode { Normal, Flat }
        public enum MoreColoursBtnPosition { Left, Bottom }

        private System.ComponentModel.IContainer components = null;

        private MoreColoursBtnPosition colourBtnPos = MoreColoursBtnPosition.Bottom;
		private bool showMoreColoursButton = true;
		private int colSide = 25;
		private int margin = 5;
        private String buttonText = "";
        private ButtonMode buttonMode = ButtonMode.Normal;
        private bool showColorPanel = false;

        /// <summary>
        /// Order matters: the rectangle at index i in colorRects is painted with, and selects, the
        /// colour at index i here.
        /// </summary>
        private Color[] ColourList = new Color[] {
            Color.Black, Color.White, Color.Red, Color.IndianRed, Color.Orange, Color.Yellow, Color.LemonChiffon,
            Color.YellowGreen, Color.LimeGreen, Color.LawnGreen, Color.Green, Color.Cyan, Color.DarkGreen, Color.LightBlue,
            Color.CornflowerBlue, Color.Blue, Color.SkyBlue, Color.CadetBlue, Color.DarkCyan, Color.DarkBlue, Color.Purple,
            Color.DarkViolet, Color.Brown, Color.Chocolate, Color.DarkGray, Color.DarkSlateGray, Color.Pink, Color.HotPink, };
		
		private ColorButton btnMoreColours = new ColorButton();
		/// <summary>
		/// Filled by CreateColourRectangles and can hold more rectangles than there are colours;
		/// the paint, click and hover code skip any index past the end of ColourList.
		/// </summary>
		private List<Rectangle> colorRects = new List<Rectangle>();

        private Color _selectedColour = Color.Red;
        /// <summary>
        /// When false, no square is highlighted even if its colour matches the selection;
        /// ClearSelection sets it false and each later selection sets it back to true.
        /// </summary>
        private bool ShowSelection = true;
	
        public ColourPicker()
        {
            InitializeComponent();
			
            // The button becomes a child control, and the Layout handler then places it and
            // rebuilds the squares each time the panel lays out.
            this.Controls.Add(btnMoreColours);
            this.Layout += new LayoutEventHandler(ColourPicker_Layout);
            btnMoreColours.Text = buttonText;
            btnMoreColours.Changed += new EventHandler(btnMoreColours_Changed);
            SetupButton();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Paint += new PaintEventHandler(this.ColourPicker_Paint);
            this.MouseMove += new MouseEventHandler(this.ColourPicker_MouseMove);
            this.MouseDown += new MouseEventHandler(this.ColourPicker_MouseDown);
            this.ResumeLayout(false);
        }

        #region Properties
        [Category("Appearance")]
        [Description("Appearance of button")]
        public ButtonMode ColButtonMode
        {
            get { return buttonMode; }
            set { buttonMode = value; SetupButton(); }
        }

        [Category("Appearance")]
        [Description("Position of more colours button")]
        public MoreColoursBtnPosition ColourBtnPosition
        {
            get { return colourBtnPos; }
            set { colourBtnPos = value; }
        }

        [Category("Appearance")]
        [Description("Position of more colours button")]
        public bool ShowMoreColoursButton
        {
            get { return showMoreColoursButton; }
            // Hiding or showing the button changes the space left for squares, so the rectangles
            // are rebuilt here; no repaint is requested.
            set { showMoreColoursButton = value; btnMoreColours.Visible = value;
                     CreateColourRectangles(); }
        }

        [Category("Appearance")]
        [Description("Text on the more colours button")]
        public String ButtonText
        {
            get { return buttonText; }
            set { buttonText = value; btnMoreColours.Text = buttonText; }
        }

        [Category("Appearance")]
        [Description("Size of colour squares")]
        public int ColourSize
        {
            get { return colSide; }
            set { colSide = value; CreateColourRectangles(); this.Refresh(); }
        }

        [Category("Appearance")]
        [Description("Margin between colour squares")]
        public int ColourMargin
        {
            get { return margin; }
            set { margin = value; CreateColourRectangles(); this.Refresh(); }
        }

        [Category("Appearance")]
        [Description("Show the more color panel")]
        public bool ShowColorPanel
        {
            get { return showColorPanel; }
            set { showColorPanel = value; btnMoreColours.ShowPanel = showColorPanel; }
        }
        #endregion

        private void SetupButton()
        {
            if (ShowMoreColoursButton)
            {
                btnMoreColours.ShowPanel = showColorPanel;
                if (ColButtonMode == ButtonMode.Flat)
                {
                    btnMoreColours.FlatStyle = FlatStyle.Flat;
                    btnMoreColours.FlatAppearance.BorderSize = 1;
                    btnMoreColours.FlatAppearance.BorderColor = Color.DarkGray;
                    btnMoreColours.ColourMargin = 0;
                    btnMoreColours.ShowSideArrow = false;
                }
            }
            else
            {
                btnMoreColours.Visible = false;
                
            }
        }

        /// <summary>
        /// Builds the square rectangles as a grid whose step is colSide plus margin in both
        /// directions, stopping short of the right edge and, when the button sits at the bottom,
        /// above the button.
        /// </summary>
        private void CreateColourRectangles()
		{
			int ind = 0;
			colorRects.Clear();
			
			int limit = this.Width - colSide - margin;
			int rowWidth = colSide+margin;
			int fullRows = limit / rowWidth;
			int width = fullRows * rowWidth;
			int startX = 0;
			// With Width 200, colSide 25 and margin 5, limit is 170, rowWidth 30, fullRows 5 and
			// width 150, so startY is (170 - 150) / 2 = 10, half the width left over after whole
			// steps.
			int startY = (limit-width)/2;
			int maxY = this.Height - colSide - margin;
			
            if (colourBtnPos == MoreColoursBtnPosition.Bottom || !showMoreColoursButton)
			{
				// In that example startX is 10 - 2 = 8, so x takes 8, 38, 68, 98, 128 and 158,
				// giving six squares per row whose left edges, after adding margin, run from 13 to
				// 163.
				startX = startY - margin / 2;
                if (showMoreColoursButton)
                    maxY = this.Height - colSide - margin - btnMoreColours.Height;
			}
			else if (colourBtnPos == MoreColoursBtnPosition.Left)
			{
				// The grid starts just past the button's right edge, so the button must already be
				// placed, as the Layout handler does before calling this.
				startX = btnMoreColours.Right + margin-3;
			}

			for (int y = 0; y < maxY; y += colSide + margin)
			{
				for (int x = startX; x < limit; x += rowWidth)
				{
					if (ind < ColourList.Length)
					{
						Rectangle rect = new Rectangle(x+margin, y+margin, colSide, colSide);
						colorRects.Add(rect);
					}                    
				}
			}
		}

        /// <summary>
        /// A palette colour chosen through the button is highlighted by SelectColour without
        /// raising SelectedColourChanged; any other colour is stored and reported as a left-button
        /// selection.
        /// </summary>
        private void btnMoreColours_Changed(object sender, EventArgs e)
        {
            if (!SelectColour(btnMoreColours.Color))
            {
                _selectedColour = btnMoreColours.Color;
                OnSelectedColourChanged(new ColourSelectEventArgs(_selectedColour, MouseButtons.Left));
            }
        }

		/// <summary>
		/// The button is placed before the squares are rebuilt because CreateColourRectangles reads
		/// its Right and Height.
		/// </summary>
		private void ColourPicker_Layout(object sender, LayoutEventArgs e)
		{	
            if (colourBtnPos == MoreColoursBtnPosition.Bottom)
			{
                // Top is computed from the button's current height, before Height is set to 22
                // below.
                btnMoreColours.Top = this.Height - btnMoreColours.Height;
				btnMoreColours.Width = this.Width - 10;
                btnMoreColours.Left = (this.Width - btnMoreColours.Width) / 2;
                btnMoreColours.Height = 22;
			}
            else if (colourBtnPos == MoreColoursBtnPosition.Left)
			{
				btnMoreColours.Top = margin;
				btnMoreColours.Width = 30;
				btnMoreColours.Left = 0;
                // The height is rounded down to whole square steps: a panel 100 high with steps of
                // 30 gives 3 * 30 - 3 = 87.
                btnMoreColours.Height = this.Height / (colSide + margin) * (colSide + margin) - 3;
			}
			CreateColourRectangles();
		}

        public Color SelectedColour
        {
            get { return _selectedColour; }
            // SelectColour acts only on palette colours, so an off-palette value is still stored
            // here but gets no highlight, no button update and no repaint, and it raises no event.
            set { SelectColour(value); _selectedColour = value; }
        }

        /// <summary>
        /// Hides the highlight without changing SelectedColour.
        /// </summary>
        public void ClearSelection()
        {
            ShowSelection = false;
            this.Refresh();
        }

        /// <summary>
        /// Returns true and highlights the square only when col equals a palette entry, and raises
        /// no event. System.Drawing.Color equality also compares the colour's name, so a FromArgb
        /// colour does not match a named colour with the same ARGB value.
        /// </summary>
        public bool SelectColour(Color col)
        {
            for (int a = 0; a < ColourList.Length; a++)
            {
                if (ColourList[a] == col)
                {
                    _selectedColour = col;
                    if (showMoreColoursButton)
                    {
                        btnMoreColours.Color = col;
                        btnMoreColours.Refresh();
                    }
                    ShowSelection = true;
                    this.Refresh();
                    return true;
                }
            }
            return false;
        }

        private Color GetGrayScale(Color col)
        {
            // A weighted sum of the channels: pure red (255, 0, 0) gives 76, so a disabled red
            // square is drawn dark gray.
            int gray = (int)(col.R * 0.30 + col.G * 0.59 + col.B * 0.11);
            return Color.FromArgb(gray, gray, gray);
        }

        private void ColourPicker_Paint(object sender, PaintEventArgs e)
        {
            for (int ind = 0; ind < colorRects.Count; ind++)
            {
                if (ind < ColourList.Length)
                {
                    Color col;
                    // A disabled picker paints each square in gray, but the highlight test below
                    // still compares the original palette colour.
                    if (!Enabled)
                        col = GetGrayScale(ColourList[ind]);
                    else
                        col = ColourList[ind];
                    SolidBrush b = new SolidBrush(col);
                    e.Graphics.FillRectangle(b, colorRects[ind]);
                    b.Dispose();
                    // The selected square gets a 4-pixel red border and every other square a thin
                    // black one.
                    if (ColourList[ind] == _selectedColour && ShowSelection)
                    {
                        Pen p = new Pen(Brushes.Red, 4);
                        e.Graphics.DrawRectangle(p, colorRects[ind]);
                        p.Dispose();
                    }
                    else
                        e.Graphics.DrawRectangle(Pens.Black, colorRects[ind]);
                }
            }
        }

        private void ColourPicker_MouseDown(object sender, MouseEventArgs e)
        {
            for (int ind = 0; ind < colorRects.Count; ind++)
            {
                if (ind < ColourList.Length)
                {
                    // The first square that contains the point wins. The event is raised before
                    // the repaint, with the new colour already stored.
                    if (colorRects[ind].Contains(e.Location))
                    {
                        _selectedColour = ColourList[ind];
                        if (showMoreColoursButton)
                            btnMoreColours.Color = _selectedColour;
                        ShowSelection = true;
                        OnSelectedColourChanged(new ColourSelectEventArgs(_selectedColour, e.Button));
                        this.Refresh();
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Shows a hand cursor over any square and the default cursor everywhere else.
        /// </summary>
        private void ColourPicker_MouseMove(object sender, MouseEventArgs e)
        {
            for (int ind = 0; ind < colorRects.Count; ind++)
            {
                if (ind < ColourList.Length)
                {
                    if (colorRects[ind].Contains(e.Location))
                    {
                        this.Cursor = Cursors.Hand;
                        return;
                    }
                }
            }
            this.Cursor = Cursors.Default;
        }

        #region Events

        public event EventHandler<ColourSelectEventArgs> SelectedColourChanged;

        protected virtual void OnSelectedColourChanged(ColourSelectEventArgs e)
        {    EventHandler<ColourSelectEventArgs> handler = SelectedColourChanged;
            // The handler is copied first so that the null check and the call use the same
            // delegate. The args' SelectedColour is overwritten with the stored selection before
            // handlers run.
            if (handler != null) { e.SelectedColour = _selectedColour; handler(this, e); }
        }

        #endregion
    }
}
