/*
 * Implements a custom-shaped WPF dialog for editing a title. It builds its own outline and
 * title-bar geometry, and handles window dragging and edge resizing itself. Its tab buttons swap
 * panels in and out of viewEditControlsHolder. InitTitle must run after construction: it creates
 * the shared ZuTitleEditorHelper and attaches this window's controls to the helper's delegates, so
 * the helper can drive the preview, option panels, undo buttons and in-place text editing through
 * them. A System.Timers.Timer plays the preview by posting work to the dispatcher, which advances
 * the preview ticker once per project frame. Closing disposes the shared helper; OK commits the
 * title through it first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ZuiOSLib;
using ZuGraphics;
using Size = System.Windows.Size;
using PrideNix.Controls.TitlesTabs;
using System.Windows.Threading;
using PrideNix.Properties;
using LorriBex;
using System.ComponentModel;
using System.Windows.Interop;
using System.Threading;


namespace PrideNix.Dialogs
{
    /// <summary>
    /// Interaction logic for ZuTitleEditorWindow.xaml
    /// </summary>
    public partial class ZuTitleEditorWindow : Window
    {
        /// <summary>
        /// Flags combine, so a corner is two bits at once: Top|Right (9) means the pointer is in
        /// the upper-right zone and gets a diagonal cursor.
        /// </summary>
        [Flags]
        public enum ResizeState { None = 0, Top = 1, Left = 2, Bottom = 4, Right = 8 }
        /// <summary>
        /// Bounds of the outline geometry shrunk by 25 on each side, recomputed by SetupVisuals;
        /// contentBorder_MouseMove treats points outside it as edge zones.
        /// </summary>
        private RectangleF innerBorderBounds;

        /// <summary>
        /// Pointer position inside the window when the title bar was pressed; UpdatePosition
        /// subtracts it so the window keeps the same offset under the cursor.
        /// </summary>
        Point initialLocation;
        /// <summary>
        /// Reclassified only while borderPath does not hold mouse capture, so during a resize drag
        /// the chosen edges stay fixed even if the pointer moves inward.
        /// </summary>
        ResizeState curResizeState = ResizeState.None;
        /// <summary>
        /// Set at mouse-down: BottomOffset is the pointer's distance above the bottom edge and
        /// TopOffset its distance below the top, so a dragged edge does not jump to the pointer.
        /// </summary>
        double BottomOffset, TopOffset;

        /// <summary>
        /// Corner radius shared by both geometries; each arc is drawn inside an R2 square (32 x
        /// 32).
        /// </summary>
        float R = 16;
        /// <summary>
        /// Height of the raised title tab, also used as the depth of the top and bottom resize
        /// zones.
        /// </summary>
        float TB_Height = 45;
        /// <summary>
        /// Horizontal run of the slanted shoulder on each side of the title tab.
        /// </summary>
        float TB_RISE_WIDTH = 45;

        /// <summary>
        /// Two separate instances of the same panel type, one configured for the entrance effect
        /// and one for the exit effect.
        /// </summary>
        ZuTitleEntranceExitControls titleEntranceControls;
        ZuTitleEntranceExitControls titleExitControls;
        ZuTitleBackgroundControls titleBackgroundControls;
        ZuPresetTitleStylesList titlePresetStylesTab;
        ZuTitleCustomiseTab titlesCustomiseTab;
        ZuTitleFXTab titlesFXTab;
        ZuTitleSpeechBubblesTab titlesSpeechBubblesTab;
        ZuTitleAnimationsTab titlesAnimationsTab;

        /// <summary>
        /// The WPF TextBox overlaid on the preview while a title text box is being edited; null
        /// when no overlay is shown.
        /// </summary>
        TextBox tv;

        /// <summary>
        /// Created lazily by SetupDisplayTimer and afterwards paused or resumed through Enabled.
        /// </summary>
        System.Timers.Timer displayTimer;
        /// <summary>
        /// False while a posted tick has not yet run on the dispatcher; volatile because Elapsed
        /// fires on a thread-pool thread.
        /// </summary>
        volatile bool ready = true;
        /// <summary>
        /// Timestamp in milliseconds of the last tick that advanced a frame; -1 until the first
        /// dispatched tick seeds it.
        /// </summary>
        double lastMilliSecTimeStamp = -1;


        /// <summary>
        /// SetupTitleOptionsTab runs here, so all panels exist before InitTitle attaches delegates
        /// that refer to them.
        /// </summary>
        public ZuTitleEditorWindow()
        {
            InitializeComponent();
            // Makes the dialog owned by the application's main window.
            Owner = App.Current.MainWindow;
            
            this.Loaded += new RoutedEventHandler(ZuTitleEditorWindow_Loaded);

            borderPath.MouseDown += new MouseButtonEventHandler(contentBorder_MouseDown);
            borderPath.MouseMove += new MouseEventHandler(contentBorder_MouseMove);
            borderPath.MouseUp += new MouseButtonEventHandler(contentBorder_MouseUp);

            SetupTitleOptionsTab();

            // Keeps the label from taking mouse presses meant for the elements beneath it.
            lblTitle.IsHitTestVisible = false;
        }

        /// <summary>
        /// The geometry depends on Width and Height, so it is first built once the window has
        /// loaded.
        /// </summary>
        void ZuTitleEditorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SetupVisuals();
        }

        /// <summary>
        /// Builds the outline once and assigns the same geometry to both backgroundPath and
        /// borderPath, then builds the title-bar shape and refreshes the edge-zone bounds.
        /// </summary>
        void SetupVisuals()
        {
            System.Windows.Media.StreamGeometry basePath = SetupBorderPath3().basePathGeom;
            this.innerBorderBounds = (RectangleF)basePath.Bounds;
            // Negative inflation shrinks each side: bounds spanning x 0..800 become 25..775,
            // leaving a 25-unit band inside the outline that counts as a left or right edge zone.
            innerBorderBounds.Inflate(-25, -25);

            backgroundPath.Data = basePath;
            borderPath.Data = basePath;

            System.Windows.Media.StreamGeometry titlePath = TitleBarPath().basePathGeom;
            this.titlePath.Data = titlePath;
        }

        public double R2
        {
            get { return R * 2; }
        }

        /// <summary>
        /// W and H are the window size minus 16, the drawing area the path builders lay out in.
        /// </summary>
        public double W
        {
            get
            {
                return this.Width - 16;
            }
        }

        public double H
        {
            get
            {
                return this.Height - 16;
            }
        }

        /// <summary>
        /// 40% of W; for example a Width of 816 gives W 800 and a tab width of 320.
        /// </summary>
        float TB_Width
        {
            get { return (float) W * 0.4f; }
        }

        /// <summary>
        /// Traces the window outline: a body whose top carries a raised tab with slanted shoulders,
        /// and whose bottom carries a matching lowered tab. With W 800 the top tab's shoulders
        /// start at x 195, the flat top runs 240..560, and the shoulders end at 605. The body spans
        /// y 50 (Indent + TB_Height) to H - TB_Height, while the tabs reach y 5 and y H.
        /// </summary>
        ZuPath SetupBorderPath3()
        {
            float Indent = 5f;
            float Height = TB_Height;
            float Width = TB_Width;

            int TopLeftLSTBLeft = (int)((W - (Width + (2 * TB_RISE_WIDTH))) / 2);
            int TopLeftLSTBRight = (int)(TopLeftLSTBLeft + TB_RISE_WIDTH);
            int TopRightCorner = (int)(TopLeftLSTBRight + Width);
            int TopRightLSTBLeft = (int)(TopRightCorner + TB_RISE_WIDTH);
            // Right body edge mirrors the left margin: with the numbers above it is 605 + 195 - 16
            // + 1 = 785.
            int TopRightLSTBRight = (int)(TopRightLSTBLeft + TopLeftLSTBLeft - 1 * R + 1);

            int BottomLeftCorner = (int)Indent;
            int BottomLeftLSTBLeftTop = (int)(Indent + Height);
            int BottomRightLSTBLeftBottom = (int)(H - R - Height);

            int BRC = (int)(BottomRightLSTBLeftBottom + R);
            int BRLSTLBottom = (int)(BRC + Height);

            // Starts on the left edge, just below where the top-left corner arc begins.
            ZuGraphics.ZuPath path = new ZuGraphics.ZuPath(new ZuGraphics.PointF((float)BottomLeftCorner, (float)(BottomLeftLSTBLeftTop + R)));

            // Top Left
            float gradient = 50;
            // Rounds the body's top-left corner; the next two arcs, each sweeping gradient (50)
            // degrees, bend the left shoulder up onto the tab's top edge at y = Indent.
            path.AddArc((double)BottomLeftCorner, (double)BottomLeftLSTBLeftTop, R2, R2, 180, 90);
            // This arc's box bottom sits on the body's top line, so sweeping from 90 by -50
            // degrees turns the path upward.
            path.AddArc((double)TopLeftLSTBLeft - R, BottomLeftLSTBLeftTop - R2, R2, R2, 90, -gradient);
            path.AddArc((double)TopLeftLSTBRight - R, (double)Indent, R2, R2, 270f - gradient, gradient);

            // Top Right
            path.AddArc((double)TopRightCorner - R, Indent, R2, R2, 270f, gradient);
            // Mirror of the left shoulder, coming back down from the tab to the body's top line.
            path.AddArc((double)TopRightLSTBLeft - R, BottomLeftLSTBLeftTop - R2, R2, R2, 90f + gradient, -gradient);
            // Rounds the body's top-right corner onto the right edge.
            path.AddArc((double)TopRightLSTBRight - R, (double)BottomLeftLSTBLeftTop, R2, R2, 270f, 90);


            // Bottom Right
            path.AddArc((double)TopRightLSTBRight - R, (double)BottomRightLSTBLeftBottom - R, R2, R2, 0, 90);
            // The bottom tab mirrors the top one: the body ends at BRC (H - TB_Height) and the tab
            // drops to BRLSTLBottom (H).
            path.AddArc((double)TopRightLSTBLeft - R, (double)BRC, R2, R2, 270f, -gradient);
            path.AddArc((double)TopRightCorner - R, BRLSTLBottom - R2, R2, R2, 90f - gradient, gradient);

            // Bottom Left
            path.AddArc((double)TopLeftLSTBRight - R, BRLSTLBottom - R2, R2, R2, 90, gradient);
            path.AddArc((double)TopLeftLSTBLeft - R, (double)BRC, R2, R2, 270f + gradient, -gradient);
            // Rounds the bottom-left corner; CloseFigure then runs the left edge back to the start
            // point.
            path.AddArc((double)BottomLeftCorner, (double)BottomRightLSTBLeftBottom - R, R2, R2, 90, 90);

            path.CloseFigure();

            return path;
        } // SetupBorderPath3

        /// <summary>
        /// Shape of the draggable title bar only, inset by 8 from the outline's tab. With W 800 it
        /// spans x 211..589, top y 8, base y 45. Its shoulders sweep only 20 degrees, and
        /// CloseFigure supplies the flat base line.
        /// </summary>
        ZuPath TitleBarPath()
        {
            float Indent = 8f;
            float Height = TB_Height;
            float Width = TB_Width;

            int TopLeftLSTBLeft = (int)(((W - (Width + (2 * TB_RISE_WIDTH))) / 2) + 2 * Indent);
            int TopLeftLSTBRight = (int)(TopLeftLSTBLeft + TB_RISE_WIDTH - Indent);
            int TopRightCorner = (int)(TopLeftLSTBRight + Width - 2 * Indent);
            int TopRightLSTBLeft = (int)(TopRightCorner + TB_RISE_WIDTH - Indent);

            int BottomLeftCorner = (int)(0 + Indent);
            int BottomLeftLSTBLeftTop = (int)(BottomLeftCorner + Height - Indent);

            ZuGraphics.ZuPath path = new ZuGraphics.ZuPath(new ZuGraphics.PointF((float)TopLeftLSTBLeft, (float)BottomLeftLSTBLeftTop));

            float gradient = 45;

            
            // Partial shoulder arc (-20 degrees) rising from the base point toward the top-left
            // curve.
            path.AddArc(TopLeftLSTBLeft - R, BottomLeftLSTBLeftTop - R2, R2, R2, 90, -20);
            path.AddArc((double)TopLeftLSTBRight - R, BottomLeftCorner, R2, R2, 270f - gradient, gradient);

            path.AddArc((double)TopRightCorner - R, BottomLeftCorner, R2, R2, 270f, gradient);
            path.AddArc((float)TopRightLSTBLeft - R, BottomLeftLSTBLeftTop - R2, R2, R2, 110, -20);

            path.CloseFigure();

            return path;
        } // TitleBarPath

        void contentBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            
        }

        void contentBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Releasing capture ends the resize, so the next MouseMove reclassifies the edge zone.
        /// </summary>
        void contentBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            borderPath.ReleaseMouseCapture();
        }

        /// <summary>
        /// Three phases: classify the edge zone (only while not captured), choose a cursor, then
        /// resize while the left button is down.
        /// </summary>
        void contentBorder_MouseMove(object sender, MouseEventArgs e)
        {
            Point curPos = e.GetPosition(this);
            if (Mouse.Captured != borderPath)
            {
                curResizeState = ResizeState.None;

                if (curPos.X > innerBorderBounds.Right)
                    curResizeState |= ResizeState.Right;
                if (curPos.X < innerBorderBounds.Left)
                    curResizeState |= ResizeState.Left;
                // Bottom zone is the lowest TB_Height of the inner bounds; the top zone is the
                // highest TB_Height.
                if (curPos.Y > innerBorderBounds.Top + innerBorderBounds.Height - TB_Height)
                    curResizeState |= ResizeState.Bottom;
                if (curPos.Y < innerBorderBounds.Top + TB_Height)
                    curResizeState |= ResizeState.Top;
            }

            // If both Right and Left are set, as in a very narrow window, Right takes precedence.
            if ((curResizeState & ResizeState.Right) == ResizeState.Right)
            {
                if ((curResizeState & ResizeState.Top) == ResizeState.Top)
                    this.Cursor = Cursors.SizeNESW;
                else if ((curResizeState & ResizeState.Bottom) == ResizeState.Bottom)
                    this.Cursor = Cursors.SizeNWSE;
                else
                    this.Cursor = Cursors.SizeWE;
            }
            else if ((curResizeState & ResizeState.Left) == ResizeState.Left)
            {
                if ((curResizeState & ResizeState.Top) == ResizeState.Top)
                    this.Cursor = Cursors.SizeNWSE;
                else if ((curResizeState & ResizeState.Bottom) == ResizeState.Bottom)
                    this.Cursor = Cursors.SizeNESW;
                else
                    this.Cursor = Cursors.SizeWE;
            }
            else if (curResizeState != ResizeState.None)
                this.Cursor = Cursors.SizeNS;

            // PointToScreen yields device pixels, while Left and Top are 96-DPI units; at 144 DPI
            // a screen x of 1500 becomes 1000.
            Point mousePos = PointToScreen(curPos);
            // convert device pixels to 96-DPI units to match Left and Top
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                mousePos.X = mousePos.X * 96 / g.DpiX;
                mousePos.Y = mousePos.Y * 96 / g.DpiY;
            }

            // Capture taken at MouseDown keeps moves arriving while the pointer is outside
            // borderPath, so the drag can continue.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                if ((curResizeState & ResizeState.Right) == ResizeState.Right)
                {
                    // The right edge follows the pointer directly: with Left 100 and pointer x
                    // 700, Width becomes 600.
                    double newWidth = mousePos.X - this.Left;
                    this.Width = newWidth;
                }
                if ((curResizeState & ResizeState.Left) == ResizeState.Left)
                {
                    double oldLeft = this.Left;
                    double oldWidth = this.Width;
                    // With dispatcher processing suspended, no other queued dispatcher work runs
                    // between moving Left and changing Width, so the right edge stays put.
                    using (this.Dispatcher.DisableProcessing())
                    {
                        this.Left = mousePos.X;
                        // Worked: oldLeft 100, oldWidth 600, pointer at 80 gives Left 80 and Width
                        // 620, so the right edge stays at 700.
                        this.Width = oldWidth - (mousePos.X - oldLeft);
                    }
                }
                if ((curResizeState & ResizeState.Bottom) == ResizeState.Bottom)
                {
                    // Keeps the gap recorded at mouse-down: pressed at y 490 in a 500-high window
                    // gives an offset of 10, so a pointer 600 below Top yields Height 610.
                    this.Height = mousePos.Y - Top + BottomOffset;
                }
                if ((curResizeState & ResizeState.Top) == ResizeState.Top)
                {
                    double oldTop = this.Top;
                    double oldHeight = this.Height;
                    using (this.Dispatcher.DisableProcessing())
                    {
                        // Top follows the pointer less the grab offset, and the height shrinks by
                        // the same amount Top moved, so the bottom edge stays fixed.
                        this.Top = mousePos.Y - TopOffset;
                        this.Height = oldHeight - (mousePos.Y - oldTop) + TopOffset;
                    }
                }
            }
        }

        /// <summary>
        /// Records offsets relative to the window edges, then captures the mouse so moves outside
        /// the shape still reach the resize logic.
        /// </summary>
        void contentBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(this);

            BottomOffset = this.Height - mousePos.Y;
            TopOffset = mousePos.Y;

            borderPath.CaptureMouse();
        }

        /// <summary>
        /// Rebuilds the outline, title bar and edge-zone bounds on each render size change so they
        /// track the new size.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            SetupVisuals();
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Starts a window drag: stores the grab point and captures the mouse to titlePath.
        /// </summary>
        private void titlePath_MouseDown(object sender, MouseButtonEventArgs e)
        {
            initialLocation = e.GetPosition(this);
            Mouse.Capture(titlePath, CaptureMode.Element);
        }

        /// <summary>
        /// While the left button is held, moves the window using the pointer's screen position.
        /// </summary>
        private void titleHolder_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                UpdatePosition(PointToScreen(e.GetPosition(this)));
            }
        }

        private void titleHolder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            titlePath.ReleaseMouseCapture();
        }

        /// <summary>
        /// New top-left is the pointer position minus the grab offset: grabbed at (300, 20) with
        /// the pointer at (900, 400), the window moves to Left 600, Top 380.
        /// </summary>
        public void UpdatePosition(Point mousePos)
        {
            Point loc = new Point(Left, Top);

            Point MouseState = mousePos;

            loc.X = MouseState.X - initialLocation.X;
            loc.Y = MouseState.Y - initialLocation.Y;

            Top = loc.Y;
            Left = loc.X;
        }


        private void btnTabEditTitle_Click(object sender, RoutedEventArgs e)
        {
            SwitchToEditView();
        }

        /// <summary>
        /// Entrance view: ends text editing, starts the preview timer and shows the timeline strip.
        /// It loads the entrance effect into its panel, then sets DisplayLoop after StartPreview,
        /// overriding StartPreview's DisplaySingle.
        /// </summary>
        private void btnTabTitleEntrance_Click(object sender, RoutedEventArgs e)
        {
            mainTabs.CurTab = 1;
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.StopEditingAllTextBoxes();
            StartPreview();
            btnPreview.Visibility = Visibility.Hidden;
            btnAddTextBox.Visibility = Visibility.Hidden;
            btnDeleteTextBox.Visibility = Visibility.Hidden;
            borderTitleImg.Visibility = Visibility.Visible;
            titleEntranceControls.Setup(ZuTitleEditorHelper.SharedHelper.TheTitle.EntranceEffect, ZuTitleEditorHelper.SharedHelper.TheTitle.FadeInFrameCount, ZuTitleEditorHelper.TitleEffectLocation.Entrance);
            viewTitlePreview.DisplayMode = ZuTitlePreview.TitleDisplayMode.Entrance;
            viewTitlePreview.PreviewMode = ZuTitlePreview.TitlePreviewMode.DisplayLoop;
            viewTitlePreview.ResetTicker();
            viewEditControlsHolder.Child = titleEntranceControls;
        }

        /// <summary>
        /// Exit view; same sequence as the entrance tab but with the exit effect and the fade-out
        /// frame count.
        /// </summary>
        private void btnTabTitleExit_Click(object sender, RoutedEventArgs e)
        {
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.StopEditingAllTextBoxes();

            mainTabs.CurTab = 2;
            borderTitleImg.Visibility = Visibility.Visible;
            StartPreview();
            btnPreview.Visibility = Visibility.Hidden;
            btnAddTextBox.Visibility = Visibility.Hidden;
            btnDeleteTextBox.Visibility = Visibility.Hidden;
            titleExitControls.Setup(ZuTitleEditorHelper.SharedHelper.TheTitle.ExitEffect, ZuTitleEditorHelper.SharedHelper.TheTitle.FadeOutFrameCount, ZuTitleEditorHelper.TitleEffectLocation.Exit);
            viewTitlePreview.DisplayMode = ZuTitlePreview.TitleDisplayMode.Exit;
            viewTitlePreview.PreviewMode = ZuTitlePreview.TitlePreviewMode.DisplayLoop;
            viewTitlePreview.ResetTicker();
            viewEditControlsHolder.Child = titleExitControls;
        }

        /// <summary>
        /// Background view: the preview is stopped and then switched to a static display of the
        /// whole title, with the timeline strip hidden.
        /// </summary>
        private void btnTabTitleBackground_Click(object sender, RoutedEventArgs e)
        {
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.StopEditingAllTextBoxes();

            mainTabs.CurTab = 3;
            StopPreview();
            borderTitleImg.Visibility = Visibility.Hidden;
            btnPreview.Visibility = Visibility.Visible;
            btnAddTextBox.Visibility = Visibility.Hidden;
            btnDeleteTextBox.Visibility = Visibility.Hidden;
            viewTitlePreview.DisplayMode = ZuTitlePreview.TitleDisplayMode.All;
            viewTitlePreview.PreviewMode = ZuTitlePreview.TitlePreviewMode.StaticDisplay;
            viewTitlePreview.ResetTicker();
            viewEditControlsHolder.Child = titleBackgroundControls;
        }

        private void btnOK_Copy_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Closes without calling CommitTitle; OnClosing still disposes the shared helper.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Creates every panel once. The image list and the content list are parallel: index i of
        /// each forms options tab i (0 preset styles, 1 customise, 2 FX, 3 speech bubbles, 4
        /// animations).
        /// </summary>
        void SetupTitleOptionsTab()
        {
            titleEntranceControls = new ZuTitleEntranceExitControls();
            titleExitControls = new ZuTitleEntranceExitControls();
            titleBackgroundControls = new ZuTitleBackgroundControls();
            titlePresetStylesTab = new ZuPresetTitleStylesList();
            titlesCustomiseTab = new ZuTitleCustomiseTab();
            titlesFXTab = new ZuTitleFXTab();
            titlesSpeechBubblesTab = new ZuTitleSpeechBubblesTab();
            titlesAnimationsTab = new ZuTitleAnimationsTab();

            List<ZuGraphics.ZuImage> tabImages = new List<ZuGraphics.ZuImage>();
            tabImages.Add(LocalizeTools.TitlePresetStyles);
            tabImages.Add(LocalizeTools.TitlesCustomise);
            tabImages.Add(LocalizeTools.TitlesFX);
            tabImages.Add(LocalizeTools.TitlesSpeechBubble);
            tabImages.Add(LocalizeTools.TitlesAnimations);

            List<Control> tabContentViews = new List<Control>();
            tabContentViews.Add(titlePresetStylesTab);
            tabContentViews.Add(titlesCustomiseTab);
            tabContentViews.Add(titlesFXTab);
            tabContentViews.Add(titlesSpeechBubblesTab);
            tabContentViews.Add(titlesAnimationsTab);

            this.titleOptionsTab.TabImages = tabImages;
            this.titleOptionsTab.TabContentViews = tabContentViews;

            titleOptionsTab.TabChanged += delegate(object o, EventArgs e)
            {
            };

            // Each panel's Setup is deferred to its Loaded event and runs only if a shared helper
            // exists; a panel that loads while SharedHelper is null is left unset here.
            titlesFXTab.Loaded += delegate(object o, RoutedEventArgs e)
            {
                if (ZuTitleEditorHelper.SharedHelper != null)
                {
                    titlesFXTab.Setup();
                }
            };

            titlesAnimationsTab.Loaded += delegate(object o, RoutedEventArgs e)
            {
                if (ZuTitleEditorHelper.SharedHelper != null)
                {
                    titlesAnimationsTab.Setup();
                }
            };

            titlesSpeechBubblesTab.Loaded += delegate(object o, RoutedEventArgs e)
            {
                if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
                {
                    titlesSpeechBubblesTab.Setup();
                }
            };

            titlesCustomiseTab.Loaded += delegate(object o, RoutedEventArgs e)
            {
                if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
                {
                    titlesCustomiseTab.Setup();
                }
            };
        } // SetupTitleOptionsTab()

        /// <summary>
        /// Binds the window to a title. It sets the preview's aspect ratio, creates the shared
        /// helper and attaches every helper delegate. It then initialises the helper, enters the
        /// edit view and draws the timeline strip. The preview's mouse and size handlers are
        /// attached last.
        /// </summary>
        public void InitTitle(ZuTitle titleToEdit, int StartFrameIndex, ZuTitle.TitleInitMode initMode)
        {
            // Reciprocal of the project's frame ratio; a ratio of 2 gives 0.5.
            aspectRatioController.AspectRatio = 1d / ZuiOSLib.PrideNixProject.theProject.TheInterfaceSettings.ProjectFrameRatio;
            ZuiOSLib.ZuTitleEditorHelper.CreateSharedHelper();

             
            // Lets the helper enable or disable the undo and redo buttons.
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.SetUndoRedoBtns = new Action<bool, bool>(UpdateUndoRedoBtns);

            // The helper pulls the currently selected preset from the styles panel when it needs
            // it.
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.GetSelectedStyle += delegate()
            {
                return titlePresetStylesTab.SelectedStyle;
            };

            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.RefreshPreviewWindow += delegate()
            {
                this.viewTitlePreview.Refresh();
            };

            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.SelectPresetStyle += delegate(string style)
            {
                titlePresetStylesTab.SelectStyle(style);
            };
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.SelectSpeechBubble += delegate(int index)
            {
                titlesSpeechBubblesTab.SelectSpeechBubble(index);
            };
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.SetBackgroundImage += delegate(ZuGraphics.ZuImage bkgImage)
            {
                this.viewTitlePreview.BackgroundImage = bkgImage;
            };
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.SetTitleOptionsTabIndex += delegate(int indx)
            {
                this.titleOptionsTab.CurTabIndex = indx;
            };
            // The two settings flip together: a visible background button means FilmAsBackground
            // is false, and a hidden one means it is true.
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.ShowBackgroundButton += delegate(bool showButton)
            {
                if (showButton)
                {
                    this.btnTabTitleBackground.Visibility = Visibility.Visible;
                    this.viewTitlePreview.FilmAsBackground = false;
                }
                else
                {
                    this.btnTabTitleBackground.Visibility = Visibility.Hidden;
                    this.viewTitlePreview.FilmAsBackground = true;
                }
            };
            // Both the removal and the text lookup go through the tv overlay; the lookup returns
            // null when no overlay exists.
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.RemoveCurrentEditingText += RemoveCurrentEditingTextBox;
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.GetCurrentEditingTextBoxText += delegate()
            {
                if (tv != null)
                    return tv.Text;
                else
                    return null;
            };

            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.UpdateControlsForTextBox += UpdateControlsForTextBox;
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.EditTextBox += EditTextBox;
            
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.ResetTicker += delegate()
            {
                this.viewTitlePreview.ResetTicker();
            };

            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.StartAnimationsBoxPreview += delegate()
            {
                StartAnimationsBoxPreview();
            };

            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.SetWindowTitle += delegate(string title)
            {
                this.lblTitle.Content = title;
            };

            // A change to the entrance or exit effect redraws the timeline strip at the preview's
            // current ticker.
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.EntranceExitEffectChanged += delegate(object o, EventArgs e)
            {
                
                updateTitleTimelineImage(viewTitlePreview.Ticker);
            };

            // Seeds the helper with the preview's present size; later changes are pushed by
            // viewTitlePreview_SizeChanged.
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.Init(initMode, titleToEdit, StartFrameIndex, (ZuGraphics.SizeF)viewTitlePreview.RenderSize);
            SwitchToEditView();

            updateTitleTimelineImage(viewTitlePreview.Ticker);
            
            viewTitlePreview.PreviewMode = ZuTitlePreview.TitlePreviewMode.Editing;
            viewTitlePreview.Refresh();


            // Choosing a preset style hands the resulting TitleTextBox straight to the helper.
            titlePresetStylesTab.StyleSelected += new Action<ZuiOSLib.TitleTextBox>(ZuTitleEditorHelper.SharedHelper.PresetStyleSelected);

            viewTitlePreview.MouseDown += new MouseButtonEventHandler(viewTitlePreview_MouseDown);
            viewTitlePreview.MouseMove += new MouseEventHandler(viewTitlePreview_MouseMove);
            viewTitlePreview.MouseUp += new MouseButtonEventHandler(viewTitlePreview_MouseUp);
            viewTitlePreview.SizeChanged += new SizeChangedEventHandler(viewTitlePreview_SizeChanged);
            
        } // InitTitle()

        /// <summary>
        /// Renders the timeline strip for the title at the given ticker. pixelsPerFrame = strip
        /// width / Duration, so 300 px for 150 frames gives 2 px per frame. The dummy title is
        /// drawn from one frame left of zero and one frame wider, then the fades are drawn over the
        /// full duration. Finally the duration box is synced.
        /// </summary>
        private void updateTitleTimelineImage(int ticker)
        {
            ZuTitle thisTitle = ZuiOSLib.ZuTitleEditorHelper.SharedHelper.TheTitle;
            // Clears the title's selection flag; it stays cleared after the strip is drawn.
            thisTitle.Selected = false;
            ZuGraphicsContext tempC = ZuGraphicsContext.ForImage((int)borderTitleImg.RenderSize.Width, (int)this.borderTitleImg.RenderSize.Height);

            double pixelsPerFrame = borderTitleImg.RenderSize.Width / thisTitle.Duration;
            Size size = this.borderTitleImg.RenderSize;

            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.TheTitle.DrawDummyTitleOnTimeline(tempC, new RectangleF(-pixelsPerFrame, 0.0, borderTitleImg.RenderSize.Width + pixelsPerFrame, size.Height), ticker, 0.0, this.borderTitleImg.RenderSize.Height, pixelsPerFrame);
            thisTitle.DrawFades(tempC, 0, thisTitle.Duration, 0.0, size.Height, size.Height, pixelsPerFrame, 0, thisTitle.Duration);
            // The graphics context's recorded drawing is shown through a DrawingImage.
            this.titleTimelineImage.Source = new DrawingImage((DrawingGroup)tempC.cachedGraphics);

            ndTitleDuration.Value = thisTitle.Duration;
        } // updateTitleTimelineImage()

        /// <summary>
        /// Keeps the helper's record of the preview size current whenever the preview is resized.
        /// </summary>
        void viewTitlePreview_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
            {
                ZuiOSLib.ZuTitleEditorHelper.SharedHelper.TitlePreviewWindowSize = (ZuGraphics.SizeF)e.NewSize;
            }
        }

        void viewTitlePreview_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Puts a title text box into in-place editing. If the box is not already editing, it
        /// overlays a WPF TextBox at the box's rectangle with matching text, font, colour and
        /// alignment. It installs callbacks on the box so later changes reach the overlay. The
        /// option panels are refreshed in either case.
        /// </summary>
        void EditTextBox(ZuiOSLib.TitleTextBox tb, bool showKeyboard)
        {
            // Resize handles are hidden unless the helper is in the middle of a resize.
            if(ZuTitleEditorHelper.SharedHelper.CurResizeState == TitleTextBox.ResizeState.None)
                ZuTitleEditorHelper.SharedHelper.TheTitle.ShowResizeHandles = false;

            if (!tb.Editing)
            {
                // Other text boxes leave edit mode before this one enters it.
                ZuiOSLib.ZuTitleEditorHelper.SharedHelper.StopEditingAllTextBoxes();
                tv = new TextBox();
                tv.TextWrapping = TextWrapping.WrapWithOverflow;
                tv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                tv.Padding = new Thickness(0);
                tv.AcceptsReturn = true;
                tv.Text = tb.Text;

                

                // When editing does not start from a resize, example title or credits text is
                // cleared so the user starts typing into an empty box.
                if (ZuTitleEditorHelper.SharedHelper.CurResizeState == TitleTextBox.ResizeState.None){
                    if (tv.Text == ZuTitleEditorHelper.ExampleTitleText || tv.Text == ZuTitleEditorHelper.ExampleCreditsText)
                        tv.Text = "";
                }
                
                tb.Selected = true;
                tb.Editing = true;



                RectangleF bounds = tb.Rect;
                bounds.Offset(0, 0);

                // A z-index of 100 raises the overlay above its sibling elements in the canvas.
                Canvas.SetZIndex(tv, 100);
                Canvas.SetTop(tv, bounds.Top);
                Canvas.SetLeft(tv, bounds.Left);
                tv.Width = bounds.Width;
                tv.Height = bounds.Height;

                tv.Style = null;
                // Marking mouse down and move as handled stops them bubbling to
                // viewTitlePreview_MouseMove. That handler would otherwise capture the mouse and
                // forward drags to the helper while text is selected in the overlay.
                tv.MouseDown += delegate(object o1, MouseButtonEventArgs e1)
                {
                    e1.Handled = true;
                };

                tv.MouseMove += delegate(object o2, MouseEventArgs e2)
                {
                    e2.Handled = true;
                };

                tv.FontFamily = tb.Font.GetFontFamily();
                tv.FontSize = tb.FontSize;
                tv.Foreground = new System.Windows.Media.SolidColorBrush(tb.ForeColor.BaseColor);
                tv.Background = null;

                tv.HorizontalContentAlignment = HorizontalAlignmentToWindowsAlignment(tb.Alignment);

                // These callbacks read the field tv when invoked, so they act on whichever overlay
                // is current at that moment.
                tb.SetTextBoxAlignment = delegate(ZuGraphics.HorizontalAlignment a)
                {
                    tv.HorizontalContentAlignment = HorizontalAlignmentToWindowsAlignment(a);
                };

                tb.SetTextBoxFont = delegate(ZuGraphics.ZuFont font)
                {
                    tv.FontFamily = tb.Font.GetFontFamily();
                    tv.FontSize = tb.Font.Size;
                };

                tb.SetTextBoxForeColor = delegate(ZuGraphics.ZuColor Color)
                {
                    tv.Foreground = new System.Windows.Media.SolidColorBrush(tb.ForeColor.BaseColor);
                };

                tb.SetTextBoxLocation = delegate(PointF location)
                {
                    Canvas.SetTop(tv, location.Y);
                    Canvas.SetLeft(tv, location.X);
                };

                tb.SetTextBoxSize = delegate(SizeF size)
                {
                    tv.Width = size.Width;
                    tv.Height = size.Height;
                };

                // Added to the preview's contents and focused, so typing goes straight into the
                // overlay.
                viewTitlePreview.Contents.Children.Add(tv);
                tv.Focus();

                viewTitlePreview.Refresh();
            }


            // Runs even when the box was already editing, so the panels follow the current
            // selection.
            UpdateControlsForTextBox();
        } // EditTextBox()

        /// <summary>
        /// Maps the drawing library's alignment to WPF's; any value other than Left, Center or
        /// Right becomes Center.
        /// </summary>
        System.Windows.HorizontalAlignment HorizontalAlignmentToWindowsAlignment(ZuGraphics.HorizontalAlignment val)
        {
            switch (val)
            {
                case ZuGraphics.HorizontalAlignment.Center:
                    return System.Windows.HorizontalAlignment.Center;

                case ZuGraphics.HorizontalAlignment.Left:
                    return System.Windows.HorizontalAlignment.Left;

                case ZuGraphics.HorizontalAlignment.Right:
                    return System.Windows.HorizontalAlignment.Right;

                default:
                    return System.Windows.HorizontalAlignment.Center;
            }
        } // HorizontalAlignmentToWindowsAlignment()

        /// <summary>
        /// Behaviour depends on mode. In editing mode the click goes to the helper. On the entrance
        /// tab (1) or exit tab (2), the click point and preview size set that effect's zoom
        /// location. Capture taken in MouseMove is always released.
        /// </summary>
        void viewTitlePreview_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (viewTitlePreview.PreviewMode == ZuTitlePreview.TitlePreviewMode.Editing)
            {
                if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
                {
                    ZuiOSLib.ZuTitleEditorHelper.SharedHelper.TitlePreview_MouseUp((ZuGraphics.PointF)e.GetPosition(this.viewTitlePreview));
                }
            }
            else if (this.mainTabs.CurTab == 1)
            {
                if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
                {
                    ZuiOSLib.ZuTitleEditorHelper.SharedHelper.SetTitleZoomLocation((ZuGraphics.PointF)e.GetPosition(this.viewTitlePreview),
                                                           (ZuGraphics.SizeF)this.viewTitlePreview.RenderSize,
                                                           ZuTitleEditorHelper.TitleEffectLocation.Entrance);
                }
            }
            else if (this.mainTabs.CurTab == 2)
            {
                if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
                {
                    ZuiOSLib.ZuTitleEditorHelper.SharedHelper.SetTitleZoomLocation((ZuGraphics.PointF)e.GetPosition(this.viewTitlePreview),
                                                           (ZuGraphics.SizeF)this.viewTitlePreview.RenderSize,
                                                           ZuTitleEditorHelper.TitleEffectLocation.Exit);
                }
            }

            viewTitlePreview.ReleaseMouseCapture();
        }

        /// <summary>
        /// Capture is taken on the first move with the button pressed, not on press, so a drag
        /// keeps reporting moves outside the preview; drags are forwarded only in editing mode.
        /// </summary>
        void viewTitlePreview_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Mouse.Captured != viewTitlePreview)
                    viewTitlePreview.CaptureMouse();

                if (viewTitlePreview.PreviewMode == ZuTitlePreview.TitlePreviewMode.Editing)
                {
                    if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
                    {
                        ZuiOSLib.ZuTitleEditorHelper.SharedHelper.TitlePreview_MousePressMove((ZuGraphics.PointF)e.GetPosition(this.viewTitlePreview));
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the four panels that depend on the selected text box; the preset styles panel
        /// is left untouched.
        /// </summary>
        void UpdateControlsForTextBox()
        {
            titlesCustomiseTab.Setup();
            titlesFXTab.Setup();
            titlesAnimationsTab.Setup();
            titlesSpeechBubblesTab.Setup();
        }

        /// <summary>
        /// Works when no overlay exists; tv ends up null in both cases.
        /// </summary>
        void RemoveCurrentEditingTextBox()
        {
            if (tv != null)
                viewTitlePreview.Contents.Children.Remove(tv);

            tv = null;
        }

        void UpdateUndoRedoBtns(bool undoEnabled, bool redoEnabled)
        {
            btnUndo.IsEnabled = undoEnabled;
            btnRedo.IsEnabled = redoEnabled;
        }

        /// <summary>
        /// Stops playback first, then restores the editing layout and mode. If the animations panel
        /// (index 4) was showing, it falls back to preset styles (0).
        /// </summary>
        private void SwitchToEditView()
        {
            StopPreview();
            borderTitleImg.Visibility = Visibility.Hidden;
            btnPreview.Visibility = Visibility.Visible;
            btnAddTextBox.Visibility = Visibility.Visible;
            btnDeleteTextBox.Visibility = Visibility.Visible;
            mainTabs.CurTab = 0;
            viewTitlePreview.DisplayMode = ZuTitlePreview.TitleDisplayMode.All;
            viewTitlePreview.PreviewMode = ZuTitlePreview.TitlePreviewMode.Editing;
            viewTitlePreview.ResetTicker();
            
            viewEditControlsHolder.Child = titleOptionsTab;
            if (titleOptionsTab.CurTabIndex == 4)
            {
                titleOptionsTab.CurTabIndex = 0;
            }
            viewTitlePreview.Refresh();
        }

        /// <summary>
        /// Disables adding and deleting while playing. It creates the timer on first use and
        /// otherwise resumes it. Callers may override the DisplaySingle mode afterwards, as the
        /// entrance and exit tabs do.
        /// </summary>
        private void StartPreview()
        {
            btnAddTextBox.IsEnabled = false;
            btnDeleteTextBox.IsEnabled = false;

            if (displayTimer == null)
                SetupDisplayTimer();
            else
                displayTimer.Enabled = true;

            viewTitlePreview.PreviewMode = ZuTitlePreview.TitlePreviewMode.DisplaySingle;
            viewTitlePreview.ResetTicker();

            btnPreview.Selected = true;
        }

        /// <summary>
        /// Pauses the timer without disposing it, re-enables the text box buttons, and returns the
        /// preview to editing at ticker zero.
        /// </summary>
        public void StopPreview()
        {
            if (displayTimer != null) 
                displayTimer.Enabled = false;

            btnPreview.Selected = false;

            btnAddTextBox.IsEnabled = true;
            btnDeleteTextBox.IsEnabled = true;

            viewTitlePreview.PreviewMode = ZuTitlePreview.TitlePreviewMode.Editing;
            viewTitlePreview.ResetTicker();
            viewTitlePreview.Refresh();
        }

        /// <summary>
        /// Disposes the shared helper first, then stops playback and clears the preview's titles
        /// before the base closing logic runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            ZuiOSLib.ZuTitleEditorHelper.DisposeSharedHelper();
            StopPreview();
            viewTitlePreview.ClearTitles();
            base.OnClosing(e);
        }

        /// <summary>
        /// Builds a self-throttling 20 ms timer. If the previous posted tick has not run, the tick
        /// is skipped and the interval grows by 2 ms. After a clean tick the interval drops by 10
        /// ms once it exceeds 30 ms, so a busy UI stretching it to 32 is pulled back to 22.
        /// StartAnimationsBoxPreview can call this again, replacing the field with a new timer.
        /// </summary>
        private void SetupDisplayTimer()
        {
            displayTimer = new System.Timers.Timer();
            displayTimer.Interval = 20.0;

            displayTimer.Elapsed += (o, e) =>
                {
                    // Integer division of the tick count gives whole milliseconds.
                    double milliSecTimeStamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

                    if (!ready)
                    {
                        displayTimer.Interval += 2.0;
                        return;
                    }

                    if (displayTimer.Interval > 30.0)
                        displayTimer.Interval -= 10.0;

                    // Set before posting and cleared at the end of the dispatched callback, so at
                    // most one tick is queued at a time.
                    ready = false;
                    
                    this.Dispatcher.InvokeAsync(() =>
                        {
                            if (PrideNixProject.theProject == null)
                                return;

                            if (lastMilliSecTimeStamp == -1)
                                lastMilliSecTimeStamp = milliSecTimeStamp;

                            // A frame advances only once more than 1000 / FrameRate ms have
                            // passed: at 25 fps that is 40 ms, so with 20 ms ticks roughly every
                            // third tick advances.
                            double timeCounter = milliSecTimeStamp - lastMilliSecTimeStamp;
                            double spf = 1000.0 / PrideNixProject.theProject.FrameRate;
                            if (timeCounter > spf)
                            {
                                lastMilliSecTimeStamp = milliSecTimeStamp;

                                // The animations panel animates whenever it is the current options
                                // tab, even in editing mode; this is what
                                // StartAnimationsBoxPreview relies on.
                                if (titleOptionsTab.CurrentTab == titlesAnimationsTab)
                                {
                                    titlesAnimationsTab.UpdateDisplay();
                                }

                                // The ticker moves only in the playback modes, and the timeline
                                // strip is redrawn only while it is visible, that is, on the
                                // entrance and exit tabs.
                                if (viewTitlePreview.PreviewMode == ZuTitlePreview.TitlePreviewMode.DisplayLoop ||
                                    viewTitlePreview.PreviewMode == ZuTitlePreview.TitlePreviewMode.DisplaySingle)
                                {
                                    int ticker = viewTitlePreview.IncTicker();
                                    viewTitlePreview.Refresh();

                                    if (borderTitleImg.Visibility == System.Windows.Visibility.Visible)
                                        updateTitleTimelineImage(ticker);
                                }
                            }
                            ready = true;
                        });
                };

            displayTimer.Enabled = true;
        }

        /// <summary>
        /// The overlay is removed even when no helper exists.
        /// </summary>
        private void btnDeleteTextBox_Click(object sender, RoutedEventArgs e)
        {
            if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
            {
                ZuiOSLib.ZuTitleEditorHelper.SharedHelper.DeleteSelectedTextBox();
            }

            RemoveCurrentEditingTextBox();
        }

        private void btnAddTextBox_Click(object sender, RoutedEventArgs e)
        {
            if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
            {
                ZuiOSLib.ZuTitleEditorHelper.SharedHelper.AddNewTextBox();
            }
        }

        /// <summary>
        /// Toggles playback: Editing or StaticDisplay starts it and DisplaySingle stops it; in
        /// DisplayLoop (entrance and exit tabs) the click does nothing.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            if (viewTitlePreview.PreviewMode == ZuTitlePreview.TitlePreviewMode.Editing || viewTitlePreview.PreviewMode == ZuTitlePreview.TitlePreviewMode.StaticDisplay)
            {
                if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
                {
                    ZuiOSLib.ZuTitleEditorHelper.SharedHelper.StopEditingAllTextBoxes();
                }
                StartPreview();
            }
            else if (viewTitlePreview.PreviewMode == ZuTitlePreview.TitlePreviewMode.DisplaySingle)
            {
                StopPreview();
            }
        }

        /// <summary>
        /// Undo and redo are scoped by the current options tab index.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.Undo(titleOptionsTab.CurTabIndex);
        }

        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            ZuiOSLib.ZuTitleEditorHelper.SharedHelper.Redo(titleOptionsTab.CurTabIndex);
        }

        /// <summary>
        /// Creates a new timer when none exists or the current one is paused; an already running
        /// timer is left as it is.
        /// </summary>
        private void StartAnimationsBoxPreview()
        {
            if (displayTimer == null || !displayTimer.Enabled )
            {
                SetupDisplayTimer();
            }
        }

        /// <summary>
        /// Playback stops and the title is committed through the helper before closing, since
        /// OnClosing disposes that helper.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            StopPreview();

            if (ZuiOSLib.ZuTitleEditorHelper.SharedHelper != null)
                ZuiOSLib.ZuTitleEditorHelper.SharedHelper.CommitTitle();

            viewTitlePreview.ClearTitles();

            Close();
        }

        /// <summary>
        /// Applies a new duration only when it is above 1, so a value of 1 or less is ignored. It
        /// redraws the strip, reloads whichever entrance or exit panel is showing, and updates the
        /// seconds label. Nothing happens while lblSeconds is still unset.
        /// </summary>
        private void ndTitleDuration_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (ndTitleDuration.Value.HasValue && lblSeconds != null)
            {
                try
                {
                    if (ndTitleDuration.Value.Value > 1)
                    {
                        ZuTitle t = ZuTitleEditorHelper.SharedHelper.TheTitle;

                        ZuTitleEditorHelper.SharedHelper.TheTitle.Duration = ndTitleDuration.Value.Value;
                        updateTitleTimelineImage(viewTitlePreview.Ticker);
                        if (viewEditControlsHolder.Child == titleEntranceControls)
                        {
                            titleEntranceControls.Setup(t.EntranceEffect, t.FadeInFrameCount, ZuTitleEditorHelper.TitleEffectLocation.Entrance);
                        }

                        if (viewEditControlsHolder.Child == titleExitControls)
                        {
                            titleExitControls.Setup(t.ExitEffect, t.FadeOutFrameCount, ZuTitleEditorHelper.TitleEffectLocation.Exit);
                        }

                        if (ndTitleDuration.Value.HasValue)
                        {
                            // Seconds = frames / project frame rate: 150 frames at 25 fps shows
                            // "6.00".
                            lblSeconds.Content = ((float)ndTitleDuration.Value.Value / PrideNixProject.theProject.FrameRate).ToString("0.00");
                        }
                    }
                }
                catch (Exception err)
                {
                    // Any failure is logged with the entered value rather than rethrown.
                    ZuiOSLib.ErrorLog.LogError(err, "ndTitleDuration_ValueChanged", new string[] { ndTitleDuration.Value.ToString() });
                }
            }
        }
    } // ZuTitleEditorWindow
}
