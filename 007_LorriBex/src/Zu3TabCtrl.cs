/*
 * Provides a user control with a three-tab strip across its top and three content panels below it,
 * of which only the selected tab's panel is visible. Setup builds outline paths for the main area
 * and for each tab, and hands them to ZuImagePathEffects objects. OnPaint draws their
 * CombinedImage results and puts the selected tab last, so it sits over the main area. Selection
 * flows through CurrentMode, which is set by clicks hit-tested against fixed tab rectangles or by
 * clicks on optional overlay panels that also carry tooltips. Setup must run before the first
 * paint and again on every resize, which Init and OnResize arrange.
 */
#region

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using IxbeRix;

#endregion

namespace LorriBex {
    /// <summary>
    /// Switches between three stacked content panels; the Designer attribute attaches
    /// Zu3TabCtrlDesigner for design-time support.
    /// </summary>
    [Designer(typeof(Zu3TabCtrlDesigner))]
    public class Zu3TabCtrl : UserControl
    {
        private IContainer components;

        /// <summary>
        /// Hit-test rectangles for the three tabs, filled in by Setup. They depend only on TabW,
        /// TabH, cornerRad and a fixed adjustment, so resizing never moves them.
        /// </summary>
        private Rectangle Panel1Tab;
        private Rectangle Panel2Tab;
        private Rectangle Panel3Tab;

        /// <summary>
        /// One content panel per tab, all placed in the same area below the tab strip; CurrentMode
        /// decides which one is visible.
        /// </summary>
        private NoFlickerPanel _panel1 = new NoFlickerPanel();
        private NoFlickerPanel _panel2 = new NoFlickerPanel();
        private NoFlickerPanel _panel3 = new NoFlickerPanel();

        /// <summary>
        /// Width in pixels of each tab shape; Setup also uses it to space the second and third tab
        /// outlines.
        /// </summary>
        private int TabW = 40;

        // Change these two to change the rounded corner for the main area
        private int cornerRad = 7;
        /// <summary>
        /// cornerRad is passed to AddArc as the width and height of the arc's bounding box, so the
        /// visible radius is half of it. ltrim is added to TabH to give the height h used by the
        /// tab outlines (25 + 10 = 35).
        /// </summary>
        private int ltrim = 10;

        public Zu3TabCtrl()
        {
            // Init runs first, so the panels and images exist before InitializeComponent hooks up
            // the mouse handlers.
            Init();
            InitializeComponent();
        }

        /// <summary>
        /// Registers the control with the given container so it is disposed along with it; a null
        /// container throws before Init runs.
        /// </summary>
        public Zu3TabCtrl(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            Init();

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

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
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.None;
            Name = "Zu3TabCtrl";
            MouseDown += new MouseEventHandler(ZuBluescreenTabCrtl_MouseDown);
            MouseLeave += new EventHandler(Zu3TabCtrl_MouseLeave);
            MouseHover += new EventHandler(Zu3TabCtrl_MouseHover);
            MouseMove += new MouseEventHandler(Zu3TabCtrl_MouseMove);
            ResumeLayout(false);
        }

        #region Events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Turns on owner drawing with double buffering and redraw on resize, so OnPaint repaints
        /// the whole surface after each size change. Setup has to come before the CurrentMode
        /// assignment, because that setter calls Refresh and any paint reads the images Setup
        /// creates.
        /// </summary>
        private void Init()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            DoubleBuffered = true;
            BackColor = Color.Transparent;

            // Each panel fills the control width less 5 pixels on each side and starts below the
            // strip at TabH + cornerRad = 32. Anchoring on all four sides makes it stretch with
            // the control.
            _panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _panel1.Width = Width - 10;
            _panel1.Left = 5;
            // The height leaves room for the tab strip: a control 150 high gives a panel 150 - 25
            // - 7 = 118 high.
            _panel1.Height = Height - TabH - cornerRad;
            _panel1.Top = TabH + cornerRad;
            // Panel 1 is hidden here; the CurrentMode assignment at the end of Init makes it the
            // only visible panel.
            _panel1.Visible = false;

            _panel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _panel2.Width = Width - 10;
            _panel2.Left = 5;
            _panel2.Height = Height - TabH - cornerRad;
            _panel2.Top = TabH + cornerRad;

            _panel3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _panel3.Width = Width - 10;
            _panel3.Left = 5;
            _panel3.Height = Height - TabH - cornerRad;
            _panel3.Top = TabH + cornerRad;

            Controls.Add(_panel1);
            Controls.Add(_panel2);
            Controls.Add(_panel3);

            Setup();

            CurrentMode = CurrentTab.Tab1;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Content serialization makes the designer write out the panel's own properties and child
        /// controls. The setter only swaps the field reference.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel Panel1
        {
            get { return _panel1; }
            set { _panel1 = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel Panel2
        {
            get { return _panel2; }
            set { _panel2 = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NoFlickerPanel Panel3
        {
            get { return _panel3; }
            set { _panel3 = value; }
        }

        /// <summary>
        /// Right and bottom extents used by Setup, three pixels inside the control's width and
        /// height.
        /// </summary>
        private int W
        {
            get { return Width - 3; }
        }

        private int H
        {
            get { return Height - 3; }
        }

        /// <summary>
        /// Fixed tab strip height; the main area is drawn TabH + 3 = 28 pixels from the top.
        /// </summary>
        private int TabH
        {
            get { return 25; }
        }

        // Icons
        Image panel1Icon;
        [Description("Panel 1 Icon"), Category("Appearance")]
        public Image Panel1Icon
        {
            get { return panel1Icon; }
            set { panel1Icon = value; }
        }

        Image panel2Icon;
        [Description("Panel 2 Icon"), Category("Appearance")]
        public Image Panel2Icon
        {
            get { return panel2Icon; }
            set { panel2Icon = value; }
        }

        Image panel3Icon;
        [Description("Panel 3 Icon"), Category("Appearance")]
        public Image Panel3Icon
        {
            get { return panel3Icon; }
            set { panel3Icon = value; }
        }

        // Tooltips
        string panel1tooltip;
        [Description("Panel 1 ToolTip"), Category("Appearance")]
        public string Panel1ToolTip
        {
            get { return panel1tooltip; }
            set { panel1tooltip = value; }
        }

        string panel2tooltip;
        [Description("Panel 2 ToolTip"), Category("Appearance")]
        public string Panel2ToolTip
        {
            get { return panel2tooltip; }
            set { panel2tooltip = value; }
        }

        string panel3tooltip;
        [Description("Panel 3 ToolTip"), Category("Appearance")]
        public string Panel3ToolTip
        {
            get { return panel3tooltip; }
            set { panel3tooltip = value; }
        }

        ToolTip tabToolTip;
        [Description("ToolTip"), Category("Appearance")]
        public ToolTip TabToolTip
        {
            get { return tabToolTip; }

            // Only the first non-null ToolTip assigned is kept; later assignments are ignored
            // while one is held. Keeping it creates one overlay panel per tab over that tab's
            // rectangle, registers the tooltip text on it and routes its MouseDown to selecting
            // that tab. The text is read at this moment, so Panel1ToolTip to Panel3ToolTip must be
            // set first.
            set {
                if (tabToolTip == null) {
                    tabToolTip = value;

                    if (tabToolTip != null) {
                        tab1 = new NoFlickerPanel();
                        tab1.Location = Panel1Tab.Location; tab1.Size = Panel1Tab.Size;
                        Controls.Add(tab1);
                        tabToolTip.SetToolTip(tab1, Panel1ToolTip);
                        tab1.MouseDown += new MouseEventHandler(tab1_MouseDown);


                        tab2 = new NoFlickerPanel();
                        tab2.Location = Panel2Tab.Location; tab2.Size = Panel2Tab.Size;
                        Controls.Add(tab2);
                        tab2.MouseDown += new MouseEventHandler(tab2_MouseDown);
                        tabToolTip.SetToolTip(tab2, Panel2ToolTip);

                        tab3 = new NoFlickerPanel();
                        tab3.Location = Panel3Tab.Location; tab3.Size = Panel3Tab.Size;
                        Controls.Add(tab3);
                        tab3.MouseDown += new MouseEventHandler(tab3_MouseDown);
                        tabToolTip.SetToolTip(tab3, Panel3ToolTip);

                    }
                }
            }
        }

        /// <summary>
        /// Overlay panels over the tab rectangles; they stay null until TabToolTip or SetupToolTips
        /// creates them.
        /// </summary>
        NoFlickerPanel tab1, tab2, tab3;

        /// <summary>
        /// Does the same overlay setup as the TabToolTip setter, but creates each panel only while
        /// it is still null, so repeated calls add nothing. The ToolTip passed in is not stored in
        /// TabToolTip.
        /// </summary>
        public void SetupToolTips(ToolTip tt)
        {
            if (tab1 == null) {
                tab1 = new NoFlickerPanel();
                tab1.Location = Panel1Tab.Location; tab1.Size = Panel1Tab.Size;
                Controls.Add(tab1);
                tt.SetToolTip(tab1, Panel1ToolTip);
                tab1.MouseDown += new MouseEventHandler(tab1_MouseDown);
            }
            
            if (tab2 == null)
            {
                tab2 = new NoFlickerPanel();
                tab2.Location = Panel2Tab.Location; tab2.Size = Panel2Tab.Size;
                Controls.Add(tab2);
                tab2.MouseDown += new MouseEventHandler(tab2_MouseDown);
                tt.SetToolTip(tab2, Panel2ToolTip);
            }
            
            if (tab3 == null)
            {
                tab3 = new NoFlickerPanel();
                tab3.Location = Panel3Tab.Location; tab3.Size = Panel3Tab.Size;
                Controls.Add(tab3);
                tab3.MouseDown += new MouseEventHandler(tab3_MouseDown);
                tt.SetToolTip(tab3, Panel3ToolTip);
            }
        }

        /// <summary>
        /// Clicks on an overlay land on the overlay panel rather than on this control, so each
        /// overlay selects its tab directly.
        /// </summary>
        private void tab3_MouseDown(object sender, MouseEventArgs e)
        {
            CurrentMode = CurrentTab.Tab3;
        }

        private void tab2_MouseDown(object sender, MouseEventArgs e)
        {
            CurrentMode = CurrentTab.Tab2;
        }

        private void tab1_MouseDown(object sender, MouseEventArgs e)
        {
            CurrentMode = CurrentTab.Tab1;
        }

        CurrentTab _currentMode;
        public enum CurrentTab
        {
            Tab1, Tab2, Tab3
        }

        /// <summary>
        /// Each enum value shows exactly one content panel and hides the other two.
        /// </summary>
        public CurrentTab CurrentMode
        {
            get { return _currentMode; }
            set
            {
                _currentMode = value;

                if (_currentMode == CurrentTab.Tab1) {
                    _panel1.Visible = true;
                    _panel2.Visible = false;
                    _panel3.Visible = false;
                }
                else if (_currentMode == CurrentTab.Tab2)
                {
                    _panel1.Visible = false;
                    _panel2.Visible = true;
                    _panel3.Visible = false;
                }
                else if (_currentMode == CurrentTab.Tab3)
                {
                    _panel1.Visible = false;
                    _panel2.Visible = false;
                    _panel3.Visible = true;
                }

                // Refresh repaints at once, so the newly selected tab image moves to the front.
                Refresh();
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Cached outline renderings for the main content area and for each tab, rebuilt by Setup.
        /// </summary>
        ZuImagePathEffects mainAreaImage, tab1Image, tab2Image, tab3Image;

        /// <summary>
        /// Builds four outlines from arcs and lines, wraps each in a ZuImagePathEffects with the
        /// shared style, then sets the tab hit rectangles.
        /// </summary>
        private void Setup()
        {
            // x spans to the right edge and y is the height left below the strip. A 200 x 150
            // control gives x = 197 and y = 147 - 25 - 3 = 119, and OnPaint draws this shape 28
            // pixels down.
            int x = W;
            int y = H - TabH - 3;

            GraphicsPath gp = new GraphicsPath();
            
            // Starts at cornerRad / 2, which is 3 in integer arithmetic; the four arcs then run
            // clockwise from top-right to top-left, and each arc is joined to the last by a
            // straight edge.
            gp.AddLine(cornerRad /2, 0, x - cornerRad, 0);
            gp.AddArc(x - cornerRad, 0               , cornerRad, cornerRad,  270, 90);
            gp.AddArc(x - cornerRad, y - cornerRad   , cornerRad, cornerRad,    0, 90);
            gp.AddArc(0,             y - cornerRad   , cornerRad, cornerRad,   90, 90);
            gp.AddArc(0,             0               , cornerRad, cornerRad,  180, 90);
            mainAreaImage = new ZuImagePathEffects(); mainAreaImage.Path = gp;
            ApplyStyle(mainAreaImage);

            gp = new GraphicsPath();

            // Top left
            int w = TabW;
            // With the defaults h = 35, and every tab outline's bottom edge comes to y 50 (35 + 10
            // + 5 for tab 1, 35 + 5 + 10 for tabs 2 and 3).
            int h = TabH + ltrim;
            int notch_width = 10;
            int notch_length = 5;

            // Tab 1 runs up the left edge from y 50 to 7, rounds its top corners across x 0 to 40,
            // then sweeps an arc backwards (-90) in the box at (40, 21) so the tab flares outward
            // into its base.
            gp.AddLine(0, h + notch_length * 2 + notch_width / 2, 0, cornerRad);
            gp.AddArc(0, 0               , cornerRad, cornerRad,  180, 90);
            gp.AddArc(w - cornerRad, 0   , cornerRad, cornerRad,  270, 90);
            gp.AddArc(w, h - cornerRad * 2, cornerRad, cornerRad,  180, -90);
            
            // The base runs right from x 47 to w + TabW + notch_width = 90 at y 28, then drops to
            // y 50 and returns to the left edge.
            gp.AddLine(w + cornerRad, h - cornerRad, w +TabW + notch_width, h - cornerRad);
            gp.AddLine(w + TabW + notch_width, h + notch_length * 2 + notch_width / 2, 0, h + notch_length * 2 + notch_width / 2);
           
            tab1Image = new ZuImagePathEffects();
            tab1Image.Path = gp;
            // Tab 1 sets both trims to 10, while tabs 2 and 3 set only BottomTrim.
            tab1Image.BottomTrim = notch_width;
            tab1Image.RightTrim = notch_width;
            ApplyStyle(tab1Image);
            
            // Shifts the second tab two pixels right of the first tab's right edge.
            int adjustment = 2;
            gp = new GraphicsPath();
            // Tab 2 starts with a base from the left edge, rises through a negative-sweep arc at x
            // 35 into a rounded top spanning 42 to 87, and flares down again at x 87. It then runs
            // to the right edge W, drops to y 50 and closes.
            gp.AddArc(                      0, h - cornerRad,      cornerRad, cornerRad, 180, 90);
            gp.AddArc(TabW - cornerRad + adjustment, h - cornerRad*2, cornerRad, cornerRad,  90, -90);

            gp.AddArc(TabW + adjustment, 0, cornerRad, cornerRad, 180, 90);
            gp.AddArc(TabW*2, 0, cornerRad, cornerRad, 270, 90);
            gp.AddArc(TabW * 2 + cornerRad,  h - cornerRad * 2, cornerRad, cornerRad, 180, -90);
            gp.AddArc(W - cornerRad,h - cornerRad, cornerRad, cornerRad, 270, 90);

            gp.AddLine(W, h + notch_length + notch_width, 0, h + notch_length + notch_width);

            gp.CloseFigure();

            tab2Image = new ZuImagePathEffects();
            tab2Image.Path = gp;
            tab2Image.BottomTrim = notch_width;
            ApplyStyle(tab2Image);

            tab3Image = new ZuImagePathEffects();

            // Tab 3 reuses the tab 2 shape shifted right by th = 47 pixels, so its top spans 89 to
            // 134.
            int th = TabW + 7;

            gp = new GraphicsPath();
            gp.AddArc(                      0, h - cornerRad,      cornerRad, cornerRad, 180, 90);
            gp.AddArc(th + (TabW - cornerRad + adjustment), h - cornerRad*2, cornerRad, cornerRad,  90, -90);
            
            gp.AddArc(th + (TabW + adjustment), 0, cornerRad, cornerRad, 180, 90);
            gp.AddArc(th + TabW*2, 0, cornerRad, cornerRad, 270, 90);
            gp.AddArc(th + (TabW * 2 + cornerRad),  h - cornerRad * 2, cornerRad, cornerRad, 180, -90);
            gp.AddArc(W - cornerRad,h - cornerRad, cornerRad, cornerRad, 270, 90);
            
            gp.AddLine(W, h + notch_length + notch_width, 0, h + notch_length + notch_width);

            gp.CloseFigure();

            tab3Image.Path = gp;
            tab3Image.BottomTrim = notch_width;
            ApplyStyle(tab3Image);

            // The hit rectangles are 40 wide and TabH + cornerRad = 32 high; tab 2 starts at 40 +
            // 2 + 3 = 45 and tab 3 at twice that, 90.
            Panel1Tab = new Rectangle(0, 0, TabW, TabH + cornerRad);
            Panel2Tab = new Rectangle(TabW + adjustment + cornerRad/2, 0, TabW, TabH + cornerRad);
            Panel3Tab = new Rectangle((TabW + adjustment + cornerRad/2) * 2, 0, TabW, TabH + cornerRad);
        }

        /// <summary>
        /// Gives every outline the same flat gray fill (both gradient stops are equal), a one-pixel
        /// dark stroke, and a one-pixel downward inner bevel with a light inner glow.
        /// </summary>
        private void ApplyStyle(ZuImagePathEffects peffects)
        {
            peffects.FillGradientColor1 = Color.FromArgb(178, 178, 178) ;
            peffects.FillGradientColor2 = Color.FromArgb(178, 178, 178) ;

            peffects.ShowStroke = true;
            peffects.StrokeColour = Color.FromArgb(69, 69, 69);
            peffects.StrokeWidth = 1;
            peffects.InnerBevelDirection = ZuImagePathEffects.BevelDirection.Down;
            peffects.ShowInnerBevel = true;
            peffects.InnerBevelWidth = 1;

            peffects.InnerGlowBlurrSize = 1;
            peffects.InnerGlowBlurrAmount = .3;
            peffects.InnerBevelDepth = 2;
        }

        /// <summary>
        /// Rebuilds every outline for the new size before the base raises Resize; ResizeRedraw then
        /// repaints with the new images.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Setup();

            base.OnResize(e);
        }

        /// <summary>
        /// Paints back to front: the two unselected tabs, then the main area, then the selected
        /// tab, so the selected tab covers the main area's top border and looks joined to it. Tab
        /// images are drawn only when non-null; the main area image is always drawn.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (CurrentMode == CurrentTab.Tab1) {
                if (tab2Image.CombinedImage != null) e.Graphics.DrawImage(tab2Image.CombinedImage, 0,0);
                if (tab3Image.CombinedImage != null) e.Graphics.DrawImage(tab3Image.CombinedImage, 0,0);

                e.Graphics.DrawImage(mainAreaImage.CombinedImage, 0, TabH + 3);
                
                if (tab1Image.CombinedImage != null) e.Graphics.DrawImage(tab1Image.CombinedImage, 0,0);
            
            } else if (CurrentMode ==  CurrentTab.Tab2)
            {
                
                if (tab1Image.CombinedImage != null) e.Graphics.DrawImage(tab1Image.CombinedImage, 0,0);
                if (tab3Image.CombinedImage != null) e.Graphics.DrawImage(tab3Image.CombinedImage, 0,0);

                e.Graphics.DrawImage(mainAreaImage.CombinedImage, 0, TabH + 3);
                
                if (tab2Image.CombinedImage != null) e.Graphics.DrawImage(tab2Image.CombinedImage, 0, 0);
                
            } else if (CurrentMode ==  CurrentTab.Tab3)
            {
                
                if (tab1Image.CombinedImage != null) e.Graphics.DrawImage(tab1Image.CombinedImage, 0,0);
                if (tab2Image.CombinedImage != null) e.Graphics.DrawImage(tab2Image.CombinedImage, 0,0);

                e.Graphics.DrawImage(mainAreaImage.CombinedImage, 0, TabH + 3);
                
                if (tab3Image.CombinedImage != null) e.Graphics.DrawImage(tab3Image.CombinedImage, 0, 0);
                
            }

            // Each icon is centered horizontally in its tab rectangle, 5 pixels below the top. A
            // 16-pixel icon on tab 2 lands at x 45 + (40 - 16) / 2 = 57.
            if (panel1Icon != null)
                e.Graphics.DrawImage(panel1Icon, Panel1Tab.Left + (Panel1Tab.Width - panel1Icon.Width) / 2, Panel1Tab.Top + 5);

            if (panel2Icon != null)
                e.Graphics.DrawImage(panel2Icon, Panel2Tab.Left + (Panel2Tab.Width - panel2Icon.Width) / 2, Panel2Tab.Top + 5);

            if (panel3Icon != null)
                e.Graphics.DrawImage(panel3Icon, Panel3Tab.Left + (Panel3Tab.Width - panel3Icon.Width) / 2, Panel3Tab.Top + 5);

            base.OnPaint(e);
        }

        #endregion

        /// <summary>
        /// Picks the first tab rectangle that contains the point, checking 1, 2, 3 in turn; a point
        /// outside all three leaves the selection unchanged. Rectangle.Contains excludes the right
        /// and bottom edges, so x 40 falls outside tab 1.
        /// </summary>
        public void SelectToolFromMousePoint(Point mousePos)
        {
            if (Panel1Tab.Contains(mousePos)) 
            {
                CurrentMode = CurrentTab.Tab1;
            } 
            else if (Panel2Tab.Contains(mousePos))
            {
                CurrentMode = CurrentTab.Tab2;
            } 
            else if (Panel3Tab.Contains(mousePos))
            {
                CurrentMode = CurrentTab.Tab3;
            }
        }

        /// <summary>
        /// Clicks on the control's own surface are hit-tested against the tab rectangles; clicks
        /// inside a child panel go to that child instead.
        /// </summary>
        private void ZuBluescreenTabCrtl_MouseDown(object sender, MouseEventArgs e)
        {
            SelectToolFromMousePoint(e.Location);
        }

        /// <summary>
        /// Walks the whole control tree below ctrl and sets Enabled only on ZuRoundButton
        /// instances, leaving other controls as they are. It enters any control whose HasChildren
        /// is true, whatever its type.
        /// </summary>
        private void enableAll(Control ctrl, bool enable)
        {
            if (ctrl is ZuRoundButton)
            {
                ctrl.Enabled = enable;
            }

            foreach(Control ctrl2 in ctrl.Controls)
            {
                if (ctrl2 is ZuRoundButton)
                {
                    ctrl2.Enabled = enable;
                }
                
                if (ctrl2.HasChildren) {
                    enableAll(ctrl2, enable);
                }
            }
        }

        /// <summary>
        /// Starts from this control, so buttons in all three panels and in any other child are
        /// affected, whether visible or not.
        /// </summary>
        public void EnableAllButtons(bool enable)
        {
            enableAll(this, enable);
        }

        private void Zu3TabCtrl_MouseMove(object sender, MouseEventArgs e)
        {
            
        }

        private void Zu3TabCtrl_MouseHover(object sender, EventArgs e)
        {
           
        }

        private void Zu3TabCtrl_MouseLeave(object sender, EventArgs e)
        {
        }
    }
}
