/*
 * Draws the main area's chrome from GraphicsPath shapes rendered through ZuImagePathEffects. Each
 * instance builds its own menu, panel and divider-line effects in SetupGraphics. Tab strips, tab
 * edges, the tab control bottom and the timeline row headers are static images, built lazily and
 * cached for all instances. TabBackground composes a per-tab bitmap from the gradient fill, the
 * left edge, the mode's strip and the mirrored right edge. ReCreateTabGraphics builds the left
 * edge before the right edge, because the right edge is a flipped copy of it.
 */
using System;
using IxbeRix;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace LorriBex.WinForms
{
    public class ZuMainAreaBkg : NoFlickerPanel
    {
        private IContainer components;
        private const int VeryTopMargin = 5;
        private ZuImagePathEffects topRightPanelPathEffects;
        private ZuImagePathEffects undoBoxPathEffects;
        private ZuImagePathEffects hline;
        private ZuImagePathEffects hline2;
        private ZuImagePathEffects menuBkg;
        private ZuImagePathEffects menuRightEnd;
        private static int MenuHeight = 30;
        /// <summary>
        /// TTRIM (25) is the tab strip's top trim, the left edge's width and part of TabTopY.
        /// SetupGraphics declares a local with the same name, so there the class value is
        /// qualified.
        /// </summary>
        private const int TTRIM = 25;
        private const int BTRIM = 10;

        private const int TOPSP = 2;
        private const int TABSP = 10;

        /// <summary>
        /// Width of the divider lines (297 - TTRIM = 272) and the right x of the tab control
        /// bottom. It also equals TabBackground's 339 px bitmap minus TABW.
        /// </summary>
        public const int MW = 297;

        /// <summary>
        /// TFW is the horizontal run of each tab's slanted entry line, TRW shifts each tab's arc
        /// box left, and TH is each tab's arc height. TH also sizes the clip band in TabBackground.
        /// </summary>
        private const int TFW = 18;
        private const int TRW = 24;
        public const int TH = 53;

        /// <summary>
        /// These are the heights of the per-tab bitmaps in TabBackground. ExpandedHeight also sets
        /// the left edge height (310 + 10 + 10 = 330).
        /// </summary>
        private const int ExpandedHeight = 310;
        private const int CompressedHeight = 210;

        /// <summary>
        /// Subtracted from the 339 px per-tab bitmap so the gradient fill stops at x 297. It also
        /// gives the base y (42 + 12 = 54) of the closed-tabs figure.
        /// </summary>
        private const int TABW = 42;
        public const int TabsTopH = 0;

        /// <summary>
        /// Corner radius; the arcs are drawn in boxes of 2 * CRS = 40 px.
        /// </summary>
        private const int CRS = 20;
        /// <summary>
        /// Default Y offset used when the shared tab graphics are built at construction or lazily.
        /// </summary>
        private const int TabsTopY = 98;

        public const int TimelineRowHeaderWidth = 55;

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
            this.components = new System.ComponentModel.Container();
        }
        /// <summary>
        /// These counts match the tabs CreateTabsBackground draws for each mode.
        /// </summary>
        public const int NumberOfTabsExpanded = 5;
        public const int NumberOfTabsCompressed = 3;
        static Image[] indivdualTabs = new Image[6];

        // View Tab Backgrounds (expanded = all three tabs with sub-tabs)
        static Image[] expandedTabBackgrounds = new Image[6];
        /// <summary>
        /// Per-tab composite caches with slots for tab indexes 0 to 5. TabBackground fills them and
        /// nothing clears them, so ReCreateTabGraphics does not change tabs already composed.
        /// </summary>
        static Image[] compressedTabBackgrounds = new Image[6];

        public ZuMainAreaBkg()
            : base()
        {
            InitializeComponent();
            // SetupGraphics also rebuilds the static compressed strip and both edges, replacing
            // those images for every instance.
            SetupGraphics();
            Paint += new PaintEventHandler(ZuMainAreaBkg_Paint);
            Layout += new LayoutEventHandler(ZuMainAreaBkg_Layout);
            Resize += new EventHandler(ZuMainAreaBkg_Resize);
            
        }

        void ZuMainAreaBkg_Resize(object sender, EventArgs e)
        {
        }


        void SetupGraphics()
        {
            int menuPadY = 10;
            int lowestItemTopEdge = 35;
            int TBTRIM = menuPadY;
            int TTRIM = 15;

            ///////////////// Picture for open tab /////////////

            int OTOFF = menuPadY + lowestItemTopEdge;
            int CLARC = MenuHeight;
            int RR = MW;

            int CRS = ZuMainAreaBkg.CRS;
            int CW = 2 * CRS;

            // This single path gets two figures, the open-tab shape and then the closed-tab shape,
            // and becomes undoBoxPathEffects.Path.
            GraphicsPath expandedTabOpenPath = new GraphicsPath();

            // First tab corners
            int centerCornerXOff = 135;

            expandedTabOpenPath.AddArc(17 , 0, CW, CW, 180f + 50f, 40f);
            // The box x is 135 - 40 = 95, so the 270 to 360 degree sweep ends at (135, 20), where
            // the vertical line below starts.
            expandedTabOpenPath.AddArc(centerCornerXOff -  CW, 0, CW, CW, 270f, 90f);
            expandedTabOpenPath.AddLine(centerCornerXOff, CRS, centerCornerXOff, 40);
            // The bottom edge runs back to x 0 at y 40, and CloseFigure joins it to the first
            // arc's start.
            expandedTabOpenPath.AddLine(centerCornerXOff, 40, 0, 40);
            expandedTabOpenPath.CloseFigure();

            /////////////////// Picture for closed tabs /////////////
            
            centerCornerXOff = 160;
            expandedTabOpenPath.AddArc(centerCornerXOff, 0, CW, CW, 180, 90f);   // Left at left side of main area behind menus
            expandedTabOpenPath.AddArc(centerCornerXOff, 0, CW + CRS, CW, 270f, 60f);
            // This arc sweeps -60 degrees from 150 on a 300 by 140 ellipse and ends at the
            // ellipse's bottom point (358, 55).
            expandedTabOpenPath.AddArc(48 + centerCornerXOff, - 85, 300, 140, 180-30, -60f);
            // The base line runs at y = TABW + 12 = 54, from x 275 back to 160.
            expandedTabOpenPath.AddLine(145-30 + centerCornerXOff, TABW + 12, centerCornerXOff, TABW + 12);

            expandedTabOpenPath.CloseFigure();


            undoBoxPathEffects = new ZuImagePathEffects();
            undoBoxPathEffects.ShowOuterBevel = false;
            undoBoxPathEffects.RightTrim = CRS;
            undoBoxPathEffects.BottomTrim = 14;
            undoBoxPathEffects.Path = expandedTabOpenPath;
            undoBoxPathEffects.ApplyInterfaceStyle();


            ///////////////// Picture for menu bkg /////////////
            GraphicsPath menuBkgPath = new GraphicsPath();
            int menuBarHeight = 30;
            int menuBkgWidth = 60;

            // Three sides of a 60 by 30 box; CloseFigure supplies the top edge.
            menuBkgPath.AddLine(0,  0, 0,  menuBarHeight);
            menuBkgPath.AddLine(0, menuBarHeight, menuBkgWidth, menuBarHeight);
            menuBkgPath.AddLine(menuBkgWidth, menuBarHeight, menuBkgWidth, 0);
            menuBkgPath.CloseFigure();

  
            menuBkg = new ZuImagePathEffects();
            menuBkg.ShowOuterBevel = false;            
            menuBkg.RightTrim = 10;
            menuBkg.LeftTrim = 10;
            menuBkg.Path = menuBkgPath;
            menuBkg.ApplyInterfaceStyle();

            menuBkg = new ZuImagePathEffects();
            menuBkg.ShowOuterBevel = false;
            menuBkg.RightTrim = 10;
            menuBkg.LeftTrim = 10;
            menuBkg.Path = menuBkgPath;
            menuBkg.ApplyInterfaceStyle();

            GraphicsPath RightMenuEndPath = new GraphicsPath();
            int radiusOfRightArc = 30;
            RightMenuEndPath.AddLine(0, 0, 0, menuBarHeight);
            // The arc box is 30 px square at (30, 0). Sweeping -180 degrees from 90 runs from (45,
            // 30) through (60, 15) to (45, 0), giving a rounded right end.
            RightMenuEndPath.AddArc(menuBkgWidth - radiusOfRightArc, menuBarHeight - radiusOfRightArc, radiusOfRightArc, radiusOfRightArc, 90, -180f);
            RightMenuEndPath.CloseFigure();

            menuRightEnd = new ZuImagePathEffects();
            menuRightEnd.ShowOuterBevel = false;
            menuRightEnd.LeftTrim = CRS;
            menuRightEnd.Path = RightMenuEndPath;
            menuRightEnd.ApplyInterfaceStyle();

            //////////////////// Right Panel BKG
            GraphicsPath rightPanelBkgPath = new GraphicsPath();
            int topRightPanelHieght = 400;
            int rightPanelTopYOff = 0;
            // The outline is a full-width band from y 0 to 30 plus a lower part from x 35 to 400
            // that reaches y 90. Its corners are 20 px, with an inward corner where the two parts
            // meet. topRightPanelHieght supplies the right x (400).
            rightPanelBkgPath.AddLine(0, menuBarHeight, 0, 0);
            rightPanelBkgPath.AddArc(topRightPanelHieght - CW, rightPanelTopYOff, CW, CW, 270, 90f);
            rightPanelBkgPath.AddArc(topRightPanelHieght - CW, 90-CW + rightPanelTopYOff, CW, CW, 0, 90f);
            rightPanelBkgPath.AddArc(35, 90 - CW + rightPanelTopYOff, CW, CW, 90, 90f);
            // The box at (-5, 30) sweeping -90 from 0 degrees runs from (35, 50) to (15, 30).
            // CloseFigure then joins (15, 30) back to (0, 30).
            rightPanelBkgPath.AddArc(35 - CW, menuBarHeight + rightPanelTopYOff, CW, CW, 0, -90);
            rightPanelBkgPath.CloseFigure();

            topRightPanelPathEffects = new ZuImagePathEffects();
            topRightPanelPathEffects.Path = rightPanelBkgPath;
            topRightPanelPathEffects.LeftTrim = 5;

            topRightPanelPathEffects.ApplyInterfaceStyle();

            hline = new ZuImagePathEffects();
            GraphicsPath boxPath1 = new GraphicsPath();

            // A 1 px high bar, 297 - 25 = 272 wide, shared by both divider-line effects.
            boxPath1.AddRectangle(new Rectangle(0,0, RR - ZuMainAreaBkg.TTRIM, 1));
            hline.Path = boxPath1;
            hline.ShowStroke = true;
            hline.StrokeWidth = .1f;
            hline.StrokeColour = Color.FromArgb(155,155,155);
            hline.ShowOuterBevel = true;
            hline.FillGradientColor1 = Color.FromArgb(155, 155, 155);
            hline.FillGradientColor2 = Color.FromArgb(155, 155, 155);
            hline.ShowInnerGlow = false;
            // The same bar in lighter grey. Both line effects are styled by hand rather than
            // through ApplyInterfaceStyle.
            hline2 = new ZuImagePathEffects();
            hline2.Path = boxPath1;
            hline2.ShowStroke = true;
            hline2.StrokeWidth = .1f;
            hline2.StrokeColour = Color.FromArgb(205, 205, 205);
            hline2.ShowOuterBevel = true;
            hline2.FillGradientColor1 = Color.FromArgb(205, 205, 205);
            hline2.FillGradientColor2 = Color.FromArgb(205, 205, 205);
            hline2.ShowInnerGlow = false;

            ReCreateTabGraphics(TabsTopY, ZuTabCtrl.DisplayMode.Compressed);

        }

        /// <summary>
        /// (Expanded = all three tabs with sub-tabs)
        /// </summary>
        public static Image TabBackground(int tab, ZuTabCtrl.DisplayMode displayMode)
        {
            Image[] tabsArray = null;
            Image tabEdge = null;
            int BackgroundHeight = 0;

            if (displayMode == ZuTabCtrl.DisplayMode.Compressed)
            {
                tabsArray = compressedTabBackgrounds;
                // Reading this property can build and cache the strip, which also overwrites
                // TabsYOff.
                tabEdge = ZuMainAreaBkg.CompressedTabsBackground;
                BackgroundHeight = CompressedHeight;
            }
            else if (displayMode == ZuTabCtrl.DisplayMode.Expanded)
            {
                tabsArray = expandedTabBackgrounds;
                tabEdge = ZuMainAreaBkg.ExpandedTabsBackground;
                BackgroundHeight = ZuMainAreaBkg.ExpandedHeight;
            }

            if (tabsArray[tab] != null)
            {
                return tabsArray[tab];
            }
            // create if we need..

            if (
                ZuMainAreaBkg.TabsLeftEdge == null ||
                ZuMainAreaBkg.TabsRightEdge == null ||
                tabEdge == null)
            {
                return null;
            }
            // The width is fixed at 339 px, and 32-bit ARGB keeps unpainted pixels transparent.
            tabsArray[tab] = new Bitmap(339, BackgroundHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            Graphics g = Graphics.FromImage(tabsArray[tab]);
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // fill in background
            Rectangle interfaceBounds = ZuImagePathEffects.InterfaceGradientFillBounds;
            using (System.Drawing.Drawing2D.LinearGradientBrush backgroundBrush = new LinearGradientBrush(interfaceBounds, ZuImagePathEffects.InterfaceFillColor1, ZuImagePathEffects.InterfaceFillColor2, 90f, false))
            {
                // The fill starts at y -1 and stops 42 px short of the right side (339 - 42 =
                // 297).
                g.FillRectangle(backgroundBrush, 0, -1, tabsArray[tab].Width - ZuMainAreaBkg.TABW, tabsArray[tab].Height);
            }
            // add left edge
            g.DrawImage(ZuMainAreaBkg.TabsLeftEdge, 0, 0);

            // add TM right end
            g.DrawImage(tabEdge, tabsArray[tab].Width - tabEdge.Width + 2, 0);

            // Exclude TM from Tab's Right Edge
            g.SetClip(new Rectangle(0, ZuMainAreaBkg.TabTopY(tab) - ZuMainAreaBkg.TTRIM - 3, tabsArray[tab].Width, ZuMainAreaBkg.TH + 6), CombineMode.Exclude);

            // add tab's right edge
            g.DrawImage(ZuMainAreaBkg.TabsRightEdge, tabsArray[tab].Width - tabEdge.Width - ZuMainAreaBkg.TabsRightEdge.Width + 13, 0);

            // Only the Graphics is disposed. The bitmap stays cached and goes to every later
            // caller, so callers must not dispose it.
            g.Dispose();
            return tabsArray[tab];
        }

        static Image timelineRowHeader;
        /// <summary>
        /// Lazily builds a 55 by 40 grey row header with a dark 1 px stroke and a downward inner
        /// bevel, then caches it for all instances.
        /// </summary>
        public static Image TimelineRowHeader
        {
            get
            {
                if (timelineRowHeader != null)
                {
                    return timelineRowHeader;
                }

                GraphicsPath timelineRowHeaderPath = new GraphicsPath();
                timelineRowHeaderPath.AddLine(0, 0, TimelineRowHeaderWidth, 0);
                timelineRowHeaderPath.AddLine(TimelineRowHeaderWidth, 0, TimelineRowHeaderWidth, 40);
                timelineRowHeaderPath.AddLine(TimelineRowHeaderWidth, 40, 0, 40);
                timelineRowHeaderPath.CloseFigure();

                ZuImagePathEffects timelineHeaderEffects = new ZuImagePathEffects(timelineRowHeaderPath);

                timelineHeaderEffects.FillGradientColor1 = Color.FromArgb(178,178,178);
                timelineHeaderEffects.FillGradientColor2 = Color.FromArgb(178, 178, 178);

                timelineHeaderEffects.ShowStroke = true;
                timelineHeaderEffects.StrokeColour = Color.FromArgb(49, 49, 49);
                timelineHeaderEffects.StrokeWidth = 1f;

                timelineHeaderEffects.InnerBevelDirection = ZuImagePathEffects.BevelDirection.Down;
                timelineHeaderEffects.ShowInnerBevel = true;
                timelineHeaderEffects.InnerBevelWidth = 1;

                timelineHeaderEffects.InnerGlowBlurrSize = 1;
                timelineHeaderEffects.InnerGlowBlurrAmount = 0.3;
                timelineHeaderEffects.InnerBevelDepth = 2;

                timelineHeaderEffects.BottomTrim = 4;
                timelineHeaderEffects.TopTrim = 1;

                timelineRowHeader = timelineHeaderEffects.CombinedImage;

                return timelineRowHeader;
            }
        }

        static Image timelineRowHeaderRed;
        /// <summary>
        /// Identical to TimelineRowHeader except for the red fill, so the two sets of settings must
        /// be changed together to keep them matching.
        /// </summary>
        public static Image TimelineRowHeaderRed
        {
            get
            {
                if (timelineRowHeaderRed != null)
                {
                    return timelineRowHeaderRed;
                }

                GraphicsPath timelineRowHeaderPath = new GraphicsPath();
                timelineRowHeaderPath.AddLine(0, 0, TimelineRowHeaderWidth, 0);
                timelineRowHeaderPath.AddLine(TimelineRowHeaderWidth, 0, TimelineRowHeaderWidth, 40);
                timelineRowHeaderPath.AddLine(TimelineRowHeaderWidth, 40, 0, 40);
                timelineRowHeaderPath.CloseFigure();

                ZuImagePathEffects timelineHeaderEffects = new ZuImagePathEffects(timelineRowHeaderPath);

                timelineHeaderEffects.FillGradientColor1 = Color.FromArgb(178, 0, 0);
                timelineHeaderEffects.FillGradientColor2 = Color.FromArgb(178, 0, 0);

                timelineHeaderEffects.ShowStroke = true;
                timelineHeaderEffects.StrokeColour = Color.FromArgb(49, 49, 49);
                timelineHeaderEffects.StrokeWidth = 1f;

                timelineHeaderEffects.InnerBevelDirection = ZuImagePathEffects.BevelDirection.Down;
                timelineHeaderEffects.ShowInnerBevel = true;
                timelineHeaderEffects.InnerBevelWidth = 1;

                timelineHeaderEffects.InnerGlowBlurrSize = 1;
                timelineHeaderEffects.InnerGlowBlurrAmount = 0.3;
                timelineHeaderEffects.InnerBevelDepth = 2;

                timelineHeaderEffects.BottomTrim = 4;
                timelineHeaderEffects.TopTrim = 1;

                timelineRowHeaderRed = timelineHeaderEffects.CombinedImage;

                return timelineRowHeaderRed;
            }
        }


        static int SLP = 3; //spacing between tabs on left margin
        static Image expandedTabsBackground = null;
        static Image compressedTabsBackground = null;
        static Image tabsLeftEdge = null;
        static Image tabsRightEdge = null;
        static Image tabsTop = null;
        static Image tabsBottom = null;

        /// <summary>
        /// Holds the Y offset last passed to CreateTabsBackground.
        /// </summary>
        static int TabsYOff = TabsTopY;

        /// <summary>
        /// Tab top y is 3 + 63 * tab + 25, so tab 0 sits at 28 and tab 2 at 154, with tabs 63 px
        /// apart.
        /// </summary>
        static private int TabTopY(int tab)
        {
            return SLP + 63 * tab + ZuMainAreaBkg.TTRIM;
        }

        /// <summary>
        /// Rebuilds the strip for the given mode only, then both edges. The other mode's strip and
        /// the per-tab caches keep their old images. The left edge must come first because the
        /// right edge copies it.
        /// </summary>
        public static void ReCreateTabGraphics(int YOffset, ZuTabCtrl.DisplayMode mode)
        {
            CreateTabsBackground(YOffset, mode);
            CreateTabsLeftEdge(YOffset);
            CreateTabsRightEdge();
        }

        /// <summary>
        /// Both strip getters build their strip at TabsTopY when none exists for that mode.
        /// </summary>
        static Image ExpandedTabsBackground
        {
            get
            {
                if (expandedTabsBackground != null)
                    return expandedTabsBackground;

                return CreateTabsBackground(TabsTopY, ZuTabCtrl.DisplayMode.Expanded);
            }
        }
        static Image CompressedTabsBackground
        {
            get
            {
                if (compressedTabsBackground != null)
                    return compressedTabsBackground;

                return CreateTabsBackground(TabsTopY, ZuTabCtrl.DisplayMode.Compressed);
            }
        }

        /// <summary>
        /// Builds the tab strip outline as one path and caches the image in the field for the mode,
        /// replacing any earlier one. Each tab is a slanted line out from x 10, an arc bulging
        /// right to about x 49, and a line back. The path joins the gaps between segments with
        /// straight lines.
        /// </summary>
        static private Image CreateTabsBackground(int Yoff, ZuTabCtrl.DisplayMode mode)
        {
            TabsYOff = Yoff;
            int tcW = 10;
            GraphicsPath path = new GraphicsPath();
            path.AddLine(0, 0, tcW, 0);
            path.AddLine(tcW, 0, tcW, TabTopY(0) - SLP);
            int numTabs = 1;

            if (mode == ZuTabCtrl.DisplayMode.Compressed)
            {
                numTabs = 3;
            }
            else
                numTabs = 5;
   
            // For tab 0: a line from (10, 25) to (28, 28), an arc in box (1, 28, 48, 53) from 280
            // degrees sweeping 160, then a line from (28, 81) to (10, 84). Tab 1 then starts at
            // (10, 88).
            for (int j = 0; j < numTabs; j++)
            {
                path.AddLine(tcW, TabTopY(j) - SLP, tcW + TFW, TabTopY(j));
                path.AddArc(tcW + TFW - TRW-3, TabTopY(j), 48, TH, 260 + 20, 160f);
                path.AddLine(tcW + TFW, TabTopY(j) + TH, tcW, TabTopY(j) + TH + SLP );
            }

            // The bottom closes at y 345 in both modes.
            path.AddLine(tcW, 345, 0, 345);

            ZuImagePathEffects tabRightBack = new ZuImagePathEffects();

            tabRightBack.TopTrim = ZuMainAreaBkg.TTRIM;
            tabRightBack.BottomTrim = 10;
            tabRightBack.ShowOuterBevel = false;
            
            tabRightBack.Path = path;
            tabRightBack.ApplyInterfaceStyle();
            Rectangle interfaceBounds = ZuImagePathEffects.InterfaceGradientFillBounds;
            tabRightBack.GradientFillBounds = interfaceBounds;
            if (mode == ZuTabCtrl.DisplayMode.Expanded)
            {
                expandedTabsBackground = tabRightBack.CombinedImage;
                return expandedTabsBackground;
            }
            else
            {
                compressedTabsBackground = tabRightBack.CombinedImage;
                return compressedTabsBackground;
            }
        }

        /// <summary>
        /// Built on first use with Yoff 408, then cached.
        /// </summary>
        static Image TabControlBottom
        {
            get
            {
                if (tabsBottom != null)
                    return tabsBottom;

                return CreateTabControlBottom(408);
            }
        }

        static private Image CreateTabControlBottom(int Yoff)
        {
            int mfPadH = 10;
            GraphicsPath path = new GraphicsPath();
            // The outline goes down to y -10, turns a 20 px corner to (20, 10), runs across to
            // (277, 10), and turns up to (297, -10) and then (297, 0). The result is a 297 px
            // strip with rounded bottom corners.
            path.AddLine(0, 0, 0, - CRS + mfPadH);
            path.AddArc(0, -40 + mfPadH, 40, 40, 180, -90);
            path.AddLine(20, mfPadH, 277, mfPadH);
            path.AddArc(257, -40 + mfPadH, 40, 40, 90, -90);
            path.AddLine(MW, -CRS + mfPadH, MW, 0);
            path.CloseFigure();

            ZuImagePathEffects tabControlBottom = new ZuImagePathEffects();
            tabControlBottom.TopTrim = mfPadH;

            tabControlBottom.BottomTrim = 0;
            tabControlBottom.RightTrim = 0;
            tabControlBottom.ShowOuterBevel = false;
            tabControlBottom.Path = path;

            tabControlBottom.ApplyInterfaceStyle();
            // The gradient box starts Yoff - TTRIM = 408 - 25 = 383 px above the path origin and
            // is 350 by 530.
            tabControlBottom.GradientFillBounds = new Rectangle(0, - Yoff + ZuMainAreaBkg.TTRIM, 350, 530);
            tabsBottom = tabControlBottom.CombinedImage;
            return tabsBottom;
        }


        static Image TabsLeftEdge
        {
            get
            {
                if (tabsLeftEdge != null)
                    return tabsLeftEdge;

                return CreateTabsLeftEdge(TabsTopY);
            }
        }

        static private Image CreateTabsLeftEdge(int Yoff)
        {
            int topMargin = 10;
            // The edge is 330 px high and TTRIM (25) wide. The effects trim 10 px top and bottom
            // and 9 px on the right.
            int tEH = ZuMainAreaBkg.ExpandedHeight + topMargin + 10;
            int JACK = ZuMainAreaBkg.TTRIM;
            int w1 = 10 - 1;
            GraphicsPath tLEp = new GraphicsPath();
            tLEp.AddLine(0, 0, 0, tEH);
            tLEp.AddLine(0, tEH, JACK, tEH);
            tLEp.AddLine(JACK, tEH, JACK, 0);
            tLEp.CloseFigure();
            ZuImagePathEffects tabLeftEdge = new ZuImagePathEffects();
            
            tabLeftEdge.TopTrim = topMargin;
            tabLeftEdge.BottomTrim = 10;
            
            tabLeftEdge.RightTrim = 9;
            tabLeftEdge.Path = tLEp;
            tabLeftEdge.ApplyInterfaceStyle();
            tabLeftEdge.ShowOuterBevel = false;
            Rectangle interfaceBounds = ZuImagePathEffects.InterfaceGradientFillBounds;
            // The gradient bounds sit 15 px higher than the interface fill.
            interfaceBounds.Offset(0, -15);
            tabLeftEdge.GradientFillBounds = interfaceBounds;
            tabsLeftEdge = tabLeftEdge.CombinedImage;
            return tabsLeftEdge;
        }
        static Image TabsRightEdge
        {
            get
            {
                if (tabsRightEdge != null)
                    return tabsRightEdge;

                return CreateTabsRightEdge();
            }
        }

        /// <summary>
        /// Mirrors the current left edge horizontally into a new bitmap. It does not build the left
        /// edge itself, so if there is none it returns null and leaves tabsRightEdge unset.
        /// </summary>
        static private Image CreateTabsRightEdge()
        {
            if (tabsLeftEdge != null)
            {
                tabsRightEdge = new Bitmap(tabsLeftEdge);
                tabsRightEdge.RotateFlip(RotateFlipType.RotateNoneFlipX);
                return tabsRightEdge;
            }

            return null;
        }


        void ZuMainAreaBkg_Layout(object sender, LayoutEventArgs e)
        {
        }

        /// <summary>
        /// Stretches the menu background across the control's full width at its own height, using
        /// all but the rightmost 10 px of the source image.
        /// </summary>
        void ZuMainAreaBkg_Paint(object sender, PaintEventArgs e)
        {
            if (menuBkg != null)
            {
                e.Graphics.DrawImage(menuBkg.CombinedImage,
                    new Rectangle(0, 0, Width, menuBkg.CombinedImage.Height),
                    new Rectangle(0, 0, menuBkg.CombinedImage.Width - 10, menuBkg.CombinedImage.Height),
                    GraphicsUnit.Pixel);
            }
        }
    }
}
