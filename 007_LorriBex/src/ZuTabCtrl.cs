using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;

namespace LorriBex.WinForms // LorriBex.ZuTabCtrl is the WPF tab control (src/Wpf)
{
    [Designer(typeof(ZuTabControlDesigner))]
    public class ZuTabCtrl : UserControl
    {


        IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "ZuTabCtrl";
            this.Size = new System.Drawing.Size(324, 374);
            this.ResumeLayout(false);
        }

        // event handler for tab change
        [Category("Action")]
        public event EventHandler TabChanged;

        // event handler for scroll change
        [Category("Action")]
        public event EventHandler ScrollChanged;

        // actual look of the tab
        DisplayMode curDisplayMode;
        public DisplayMode CurrentDisplayMode
        {
            get
            {
                return curDisplayMode;
            }
            set
            {
                curDisplayMode = value;
                // These heights must stay equal to MaxHeight for each mode. Changing Height raises
                // OnResize, which pulls the scroll back inside the new VScrollMaximum.
                if (curDisplayMode == DisplayMode.Expanded)
                    Height = 350;
                else Height = 250;
            }
        }

        VisblePanel currentPanel;
        /// <summary>
        /// Current tab that is displayed
        /// </summary>
        [Category("ZuTabCtrl"),
        Description("Current Panel")]
        public VisblePanel CurrentPanel
        {
            get
            {
                return currentPanel;
            }
            set
            {
                currentPanel = value;
                if (this.Controls == null)
                    return;
                // During construction the list is still empty, so the value is stored but no
                // visibility changes and no TabChanged fires. OnPaint still uses the stored value.
                if (panels.Count < NumberOfPanels)
                    return;
                SuspendLayout();
                // hide all the panels
                foreach (Panel p in panels)
                {
                    p.Visible = false;
                }
                // The enum-to-panel mapping runs in reverse: ChromaKey shows Panel1 and
                // CaptureHome shows Panel5. Stickman has no panel, so choosing it leaves every
                // panel hidden.
                switch (currentPanel)
                {
                    case VisblePanel.ChromaKey:
                        Panel1.Visible = true;
                        break;
                    case VisblePanel.Sound:
                        Panel2.Visible = true;
                        break;
                    case VisblePanel.Titles:
                        Panel3.Visible = true;
                        break;
                    case VisblePanel.Drawing:
                        Panel4.Visible = true;
                        break;
                    case VisblePanel.CaptureHome:
                        Panel5.Visible = true;
                        break;

                    default:
                        break;

                }
                // This fires on every assignment, including one that repeats the current value. It
                // fires before ResumeLayout, so handlers run while layout is suspended.
                if (TabChanged != null)
                    TabChanged(this, new EventArgs());

                ResumeLayout();
                Refresh();
            }
        }

        #region Panel 1
        string panel1tooltip;
        /// <summary>
        /// Get or set the tooltip text for panel 1's ToolTip
        /// </summary>
        [Category("Appearance"),
        Description("Panel 1 ToolTip")]
        public string Panel1ToolTip
        {
            get
            {
                return panel1tooltip;
            }
            set
            {
                panel1tooltip = value;
            }
        }
        #endregion

        #region Panel 2
        string panel2tooltip;
        /// <summary>
        /// Get or set the tooltip text for panel 2's ToolTip
        /// </summary>
        [Category("Appearance"),
        Description("Panel 2 ToolTip")]
        public string Panel2ToolTip
        {
            get
            {
                return panel2tooltip;
            }
            set
            {
                panel2tooltip = value;
            }
        }
        #endregion

        #region Panel 3
        string panel3tooltip;
        /// <summary>
        /// Get or set the tooltip text for panel 3's ToolTip
        /// </summary>
        [Category("Appearance"),
        Description("Panel 3 ToolTip")]
        public string Panel3ToolTip
        {
            get
            {
                return panel3tooltip;
            }
            set
            {
                panel3tooltip = value;
            }
        }
        #endregion

        #region Panel 4
        string panel4tooltip;
        /// <summary>
        /// Get or set the tooltip text for panel 4's ToolTip
        /// </summary>
        [Category("Appearance"),
        Description("Panel 4 ToolTip")]
        public string Panel4ToolTip
        {
            get
            {
                return panel4tooltip;
            }
            set
            {
                panel4tooltip = value;
            }
        }
        #endregion

        #region Panel 5
        string panel5tooltip;
        /// <summary>
        /// Get or set the tooltip text for panel 5's ToolTip
        /// </summary>
        [Category("Appearance"),
        Description("Panel 5 ToolTip")]
        public string Panel5ToolTip
        {
            get
            {
                return panel5tooltip;
            }
            set
            {
                panel5tooltip = value;
            }
        }
        #endregion


        #region Tooltips
        // the tooltip to use.
        ToolTip tabToolTip;
        /// <summary>
        /// Tooltip for the tabs
        /// </summary>
        [Category("Appearance"),
        Description("ToolTip")]
        public ToolTip TabToolTip
        {
            get
            {
                return tabToolTip;
            }
            set
            {
                tabToolTip = value;
            }
        }

        #endregion

        #region Size Properties

        /// <summary>
        /// The width of the tab area
        /// </summary>
        public new int Width
        {
            // This hides Control.Width, so any assignment through a ZuTabCtrl reference forces the
            // base width to 338. Code holding a plain Control reference gets the base property
            // instead.
            get
            {
                return 338;
            }
            set
            {
                base.Width = 338;
            }
        }

        int curScroll;
        /// <summary>
        /// The amount currently scrolled. 
        /// </summary>
        public int CurrentScroll
        {
            get
            {
                return curScroll;
            }
        }

        /// <summary> 
        /// Max ammount we can scroll
        /// </summary>
        public int VScrollMaximum
        {
            get
            {
                // In the expanded mode (350) at a height of 250, this gives 100 px of scroll. A
                // height at or above MaxHeight yields 0, which disables scrolling in both
                // directions.
                int size = MaxHeight - Height;

                if (size < 0)
                    size = 0;

                return size;
            }
        }


        /// <summary>
        /// the maximum allowable height for the control
        /// </summary>
        public int MaxHeight
        {
            get
            {
                int size;
                if (CurrentDisplayMode == DisplayMode.Expanded)
                    size = 350;
                else size = 250;
                return size;
            }
        }

        #endregion



        #region Tab Panels
        // create 5 panels & store them in an array list
        private const int NumberOfPanels = 5;
        private List<NoFlickerPanel> panels = new List<NoFlickerPanel>();

        private List<Rectangle> ClickRects;

        // these are the actual tabs
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel Panel1
        {
            get
            {
                return panels[0];
            }
            set
            {
                panels[0] = value;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel Panel2
        {
            get
            {
                return panels[1];
            }
            set
            {
                panels[1] = value;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel Panel3
        {
            get
            {
                return panels[2];
            }
            set
            {
                panels[2] = value;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel Panel4
        {
            get
            {
                return panels[3];
            }
            set
            {
                panels[3] = value;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel Panel5
        {
            get
            {
                return panels[4];
            }
            set
            {
                panels[4] = value;
            }
        }



        #endregion



        #region Visible Panels
        public enum VisblePanel
        {
            CaptureHome,
            Sound,
            Titles,
            Drawing,
            ChromaKey,
            Stickman
        }
        #endregion

        public enum DisplayMode
        {
            Compressed,
            Expanded
        }

        int scrollStep = 50; // number to move tabs when we scroll

        bool StickFigureVisible;


        public ZuTabCtrl()
        {
            // Init runs first so the panels and click rects exist before InitializeComponent sets
            // the name and size.
            Init();
            InitializeComponent();

        }

        private void Init()
        {

            // set some style bits to hopefully reduce flickering
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;

            // default size
            Width = 334;
            Height = MaxHeight;


            // create the tabs
            panels = new List<NoFlickerPanel>();
            // create the panels
            for (int index = 0; index < NumberOfPanels; index++)
            {
                NoFlickerPanel p = new NoFlickerPanel();
                p.Top = 0;
                p.Left = 0;
                p.Width = 278;
                p.Height = 300;
                p.BackColor = Color.Transparent;
                p.Visible = false;
                panels.Add(p);
                Controls.Add(p);
            }


            // create the tab clickrectangles
            ClickRects = new List<Rectangle>(NumberOfPanels);
            const int tabstart = 5;
            const int tabseperation = 9;
            Size IconSize = new Size(37, 53);
            for (int index = 0; index < NumberOfPanels; index++)
            {
                // Width here is the hidden property, so it always reads 338. Each rect is 37 by 53
                // at X = 338 - 5 - 37 = 296, and Y = 25 + 62 * index, which gives tops of 25, 87,
                // 149, 211 and 273. The 9 px gap keeps the rects from overlapping, so a click hits
                // at most one tab.
                ClickRects.Add(new Rectangle(Width - 5 - IconSize.Width, tabstart + ((tabseperation + IconSize.Height) * (index)) + 20, IconSize.Width, IconSize.Height));
            }

            MakeFullTabBottomAndTop();
        }


        /// <summary>
        /// Constructor.  Adds the control to the given container
        /// </summary>
        /// <param name="container"></param>
        public ZuTabCtrl(IContainer container)
        {
            // Adding to the container ties this control's disposal to that container.
            container.Add(this);
            Init();
            InitializeComponent();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            SelectTabFromMousePoint(e.Location);
            base.OnMouseDown(e);
        }



        protected override void OnMouseLeave(EventArgs e)
        {
            Cursor = Cursors.Arrow;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The cursor is reset on every move, so it shows a hand only while over a click rect.
            Cursor = Cursors.Arrow;
            foreach (Rectangle rect in ClickRects)
            {
                if (rect.Contains(e.Location))
                {
                    Cursor = Cursors.Hand;
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Reject these ... only allow the internal panels to be loaded.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            if (Controls.Contains(e.Control))
                return;
            base.OnControlAdded(e);
        }

        /// <summary>
        /// If we resize ... make sure we are still scrolled inside the proper area
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            // if we are currently scrolled more than the maximum alloed, scroll up to compensate.
            if (curScroll > VScrollMaximum)
            {
                // Each pass removes up to 50 px. Once curScroll reaches 0 the loop stops, because
                // a zero step would otherwise repeat forever.
                do
                {
                    scrollup();
                } while (curScroll > VScrollMaximum && curScroll != 0);
            }
            base.OnResize(e);
        }

        // define whether or not we are allowed to scroll up
        public bool EnableScrollUp
        {
            get
            {
                // none
                if (VScrollMaximum == 0)
                    return false;
                // not at the bottom?
                return (curScroll > 0);
            }
        }

        public bool EnableScrollDown
        {
            get
            {
                // none
                if (VScrollMaximum == 0)
                    return false;
                // either we aren't at our smallest size - so we can scroll down, or we are now smallest because
                // we are scrolled down all the way.
                bool ret = ((curScroll > 0) || (Height < MaxHeight)) && curScroll < (VScrollMaximum - 10);
                return ret;
            }
        }

        // scroll up
        public void ScrollUp()
        {
            if (!EnableScrollUp)
                return;
            scrollup();
            if (ScrollChanged != null)
                ScrollChanged(this, new EventArgs());
            Refresh();

        }
        /// <summary>
        /// This raises no event and does no repaint, so OnResize can call it repeatedly. The step
        /// is clamped so curScroll never goes below 0.
        /// </summary>
        private void scrollup()
        {
            int scroll = scrollStep;
            // For example, with curScroll 30 the step shrinks to 30, leaving curScroll at 0.
            if ((curScroll - scrollStep) < 0)
                scroll = curScroll;

            curScroll -= scroll;
            for (int c = 0; c < ClickRects.Count; c++)
                ClickRects[c] = new Rectangle(ClickRects[c].X, ClickRects[c].Y + scroll, ClickRects[c].Width, ClickRects[c].Height);
            Panel1.Top += scroll;
            Panel2.Top += scroll;
            Panel3.Top += scroll;
            Panel4.Top += scroll;
            Panel5.Top += scroll;
        }

        // scroll down
        public void ScrollDown()
        {
            if (!EnableScrollDown)
                return;

            // if we are scrolling down, set our scroll step so we don't over-scroll
            int scroll = scrollStep;
            // This clamps the last step so the content never scrolls past its bottom. With
            // MaxHeight 350, Height 270 and curScroll 50: 350 - 50 - 50 = 250 < 270, so the step
            // becomes 350 - 50 - 270 = 30 and curScroll ends at 80.
            if ((MaxHeight - curScroll - scrollStep) < Height)
            {
                scroll = MaxHeight - curScroll - Height;
            }

            curScroll += scroll;
            // The click rects and the panels move by the same amount as curScroll. This keeps hit
            // testing aligned with the icons, which OnPaint draws at the rect positions.
            for (int c = 0; c < ClickRects.Count; c++)
                ClickRects[c] = new Rectangle(ClickRects[c].X, ClickRects[c].Y - scroll, ClickRects[c].Width, ClickRects[c].Height);
            Panel1.Top -= scroll;
            Panel2.Top -= scroll;
            Panel3.Top -= scroll;
            Panel4.Top -= scroll;
            Panel5.Top -= scroll;

            if (ScrollChanged != null)
                ScrollChanged(this, new EventArgs());
            Refresh();

        }

        public int CurrentNumTabs
        {
            get
            {
                // In the compressed mode only the first three tabs are hit-tested and drawn.
                // Panels 4 and 5 still exist but cannot be chosen by clicking.
                if (curDisplayMode == DisplayMode.Compressed)
                    return 3;
                return 5;
            }
        }
        public void SelectTabFromMousePoint(System.Drawing.Point mousePos)
        {
            for (int n = 0; n < CurrentNumTabs; n++)
            {
                if (ClickRects[n].Contains(mousePos))
                {
                    // The tab index is cast directly to the enum, so rect 0 selects CaptureHome
                    // and rect 4 selects ChromaKey. The CurrentPanel setter then maps those to
                    // Panel5 and Panel1, and OnPaint picks backgrounds by the same enum order.
                    CurrentPanel = (VisblePanel)n;
                }
            }
        }



        private void MakeFullTabBottomAndTop()
        {
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            int y1offset = 10;

            // dynamic where we put the grock (currently the top ctrl bar) so we have room to add more buttons
            int offset = 0;
            int x = 0;
            int BottomHeightLeft = 298 - x * 2;
            int radius = 20;
            int diam = radius * 2;

            path.AddArc(x, offset, radius * 2, radius * 2, 180, 90);
            path.AddArc(BottomHeightLeft - diam + x, offset, radius * 2, radius * 2, 270, 90);
            // The top shape is 298 wide, with 20 px rounded corners on top and a straight bottom
            // at y = 40 + 40 = 80.
            path.AddLine(new System.Drawing.Point(BottomHeightLeft + x, 40 + radius * 2 + offset), new System.Drawing.Point(x, 40 + radius * 2 + offset));
            path.CloseFigure();

            offset = 0;
            System.Drawing.Drawing2D.GraphicsPath path2 = new System.Drawing.Drawing2D.GraphicsPath();
            path2.AddLine(x, offset, BottomHeightLeft, offset);
            // The ellipses start at y = 10 - 20 = -10 and are 40 high, so the rounded bottom
            // corners end at y = 30.
            path2.AddArc(BottomHeightLeft - diam + x, y1offset - radius + offset, diam, diam, 0, 90);
            path2.AddArc(x, y1offset - radius + offset, diam, diam, 90, 90);
            path2.CloseFigure();



            Rectangle r = IxbeRix.ZuImagePathEffects.InterfaceGradientFillBounds;
            r.Offset(0, -MaximumSize.Height);


            // create the full panel shape, for the top ... note we need to add to combined paths incase we add more buttons
            // after .. the new image will auto-append to the path
            topPanelEffects = new IxbeRix.ZuImagePathEffects();
            topPanelEffects.Path = path;
            topPanelEffects.ApplyInterfaceStyle();


            // create the full panel shape, for the bottom.
            IxbeRix.ZuImagePathEffects bottomPanelEffects = new IxbeRix.ZuImagePathEffects();
            bottomPanelEffects.Path = path2;
            bottomPanelEffects.ApplyInterfaceStyle();
            // create the gradients & images, for when the panel is compressed
            r = IxbeRix.ZuImagePathEffects.InterfaceGradientFillBounds;
            r.Offset(0, -(300 - 80));    //  offset to compensate for the bottom gap in the bottom panel.
            bottomPanelEffects.GradientFillBounds = r;
            // The bitmap is copied before ClearImages, so the expanded image built next does not
            // overwrite this one.
            BottomPanelCompressed = new Bitmap(bottomPanelEffects.CombinedImage);



            // create the full panel shape, for the bottom panel ... when the tabbed control is expanded
            bottomPanelEffects.ClearImages();       // start a new image
            // create the gradients & images
            r = IxbeRix.ZuImagePathEffects.InterfaceGradientFillBounds;
            // This offset is 100 px more than the compressed one. That matches the 350 vs 250
            // height difference, so the gradient lines up in both modes.
            r.Offset(0, -(300 - 80 + 100));    // offset this panel too.
            bottomPanelEffects.GradientFillBounds = r;
            BottomPanelExpand = new Bitmap(bottomPanelEffects.CombinedImage);


        }



        Image BottomPanelExpand;
        Image BottomPanelCompressed;
        IxbeRix.ZuImagePathEffects topPanelEffects;

        /// <summary>
        /// Draw the panel
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {

            // add the middle background
            Image MiddleBkg = null;
            switch (currentPanel)
            {
                case VisblePanel.CaptureHome:
                    {
                        MiddleBkg = ZuMainAreaBkg.TabBackground(0, curDisplayMode);
                        break;
                    }

                case VisblePanel.Sound:
                    {
                        MiddleBkg = ZuMainAreaBkg.TabBackground(1, curDisplayMode);
                        break;
                    }

                case VisblePanel.Titles:
                    {
                        MiddleBkg = ZuMainAreaBkg.TabBackground(2, curDisplayMode);
                        break;
                    }

                case VisblePanel.Drawing:
                    {
                        MiddleBkg = ZuMainAreaBkg.TabBackground(3, curDisplayMode);
                        break;
                    }

                case VisblePanel.ChromaKey:
                    {
                        MiddleBkg = ZuMainAreaBkg.TabBackground(4, curDisplayMode);
                        break;

                    }
            }


            // add the top panel, if we need it.
            if (topPanelEffects != null && topPanelEffects.CombinedImage != null)
                e.Graphics.DrawImage(topPanelEffects.CombinedImage, 0, 0 - curScroll);

            // add the bottom panel for the expanded mode
            if (curDisplayMode == DisplayMode.Expanded && BottomPanelExpand != null)
            {
                // The bottom image is anchored to the bottom of the full, unscrolled height and
                // overlaps it by 1 px. It moves up with curScroll like everything else.
                e.Graphics.DrawImage(BottomPanelExpand, 0, MaxHeight - BottomPanelExpand.Height + 1 - curScroll);
            }
            else if (BottomPanelCompressed != null) e.Graphics.DrawImage(BottomPanelCompressed, 0, MaxHeight - BottomPanelCompressed.Height + 1 - curScroll);


            // add middle background, if we need it.
            if (MiddleBkg != null)
                e.Graphics.DrawImage(MiddleBkg, 0, (20 - curScroll));

            // canvas the icons
            if (ClickRects != null)
            {
                // The per-icon offsets are fixed nudges for each image. Tabs 4 and 5 are drawn
                // only in the expanded mode, matching CurrentNumTabs.
                DrawIconCentered(e.Graphics, ClickRects[0], TabResources.camera, -2, -5);
                DrawIconCentered(e.Graphics, ClickRects[1], TabResources.sound, 0-2, 0);
                DrawIconCentered(e.Graphics, ClickRects[2], TabResources.Titles, 0, 0);
                if (curDisplayMode == DisplayMode.Expanded)
                {
                    DrawIconCentered(e.Graphics, ClickRects[3], TabResources.brush, 0, 0);
                    DrawIconCentered(e.Graphics, ClickRects[4], TabResources.bluescreen_tab, 4, 2);
                }
            }

        }//end onpaint()
        private void DrawIconCentered(System.Drawing.Graphics g, Rectangle rect, Image icon,  int Xoffset, int yoffset)
        {
            // The Y value centers the icon vertically in its rect; for example, a 33 px icon in a
            // 53 px rect at top 25 lands at 25 + 10 = 35.
            g.DrawImage(icon, (rect.Left - ((rect.Width - icon.Width) / 2)) + Xoffset + 5, ((rect.Top + (rect.Height - icon.Height) / 2) + yoffset));
        }

    }//end class

}
