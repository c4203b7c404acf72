/*
 * Shows an in-window help layer over the parent window's root Grid: a question-mark marker over
 * each control listed in a help table, a white panel with a title, a scrolling description and a
 * snapshot of the chosen control, and a tutorial video player. InitHelp must run first, because it
 * fills the static HelpList that SetupToolTips, SetupHelpViews and ExitHelp all read.
 * DisplayHelpOverlay builds or repositions the layer and resets the panel to video mode. Tapping a
 * marker goes through ZuHelpView.Tapped to DisplayHelpItem, which hides the video and fills the
 * panel from that marker's HelpInfo. ExitHelp pauses the video, flags the markers to stop and
 * detaches the layer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ZuGraphics;
using Size = System.Windows.Size;
using ZuiOSLib;
using System.Windows.Media.Animation;

namespace PrideNix
{
    public class ZuHelpOverlay
    {
        /// <summary>
        /// Root layer of the help display; the constructor adds nothing, so this behaves as a plain
        /// Grid that holds the markers, the info panel and the outer close button.
        /// </summary>
        private class OverView : Grid
        {
            public OverView()
                : base()
            {
            }
        }

        /// <summary>
        /// One row of the help table: the Tag is the element name searched for in the window, and
        /// the title and description are shown in the panel. The two view references stay null
        /// until SetupHelpViews first finds a visible element with this tag and creates a marker
        /// for it.
        /// </summary>
        private class HelpInfo
        {
            public HelpInfo(string tag, string title, string description)
            {
                ctrlTag = tag;
                helpTitle = title;
                helpDescription = description;
            }
            public FrameworkElement OverlayItemViewRef
            {
                get
                {
                    return overlayItemViewRef;
                }
            }
            public FrameworkElement TargertItemViewRef
            {
                get
                {
                    return targertItemViewRef;
                }
            }
            /// <summary>
            /// Links this entry to its marker on the overlay and to the real control it describes.
            /// SetupHelpViews later compares the stored target's Name with a fresh lookup to decide
            /// whether the marker can be reused.
            /// </summary>
            public void SetViewReferences(FrameworkElement overlay, FrameworkElement target)
            {
                overlayItemViewRef = overlay;
                targertItemViewRef = target;
            }
            public string Tag
            {
                get
                {
                    return ctrlTag;
                }
            }
            public string HelpTitle
            {
                get
                {
                    return helpTitle;
                }
            }
            public string HelpDescription
            {
                get
                {
                    return helpDescription;
                }
            }
            /// <summary>
            /// Takes a snapshot of the live target control for the help panel, or returns null when
            /// no target has been linked yet. The bitmap is sized from ActualWidth and ActualHeight
            /// cast to int, at 96 DPI. PaintControl wraps the control in a laid-out rectangle so
            /// that RenderTargetBitmap draws it at its current on-screen look.
            /// </summary>
            public ZuImage GetReferenceViewImage()
            {
                if (targertItemViewRef != null)
                {
                    // Single for now.
                    float factor = 1.0f;
                    // render
                    var rtb = new System.Windows.Media.Imaging.RenderTargetBitmap((int)targertItemViewRef.ActualWidth, (int)targertItemViewRef.ActualHeight, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
                    rtb.Render(ZuHelpOverlay.PaintControl(targertItemViewRef));
                    return new ZuImage(rtb, factor);
                }

                return null;
            }

            private FrameworkElement overlayItemViewRef;
            private FrameworkElement targertItemViewRef;
            private string ctrlTag;
            private string helpTitle;
            private string helpDescription;
        }

        /// <summary>
        /// Created once on the first layout and then reused; ExitHelp only removes it from its
        /// parent, so the next DisplayHelpOverlay puts the same instance back.
        /// </summary>
        private OverView helpIconsOverlay;
        private Window parentWindow;
        /// <summary>
        /// Area of the help panel and of the outer close button, in the coordinates of the parent
        /// window's root Grid. Both are replaced by UpdateRects and only take effect on the next
        /// layout pass.
        /// </summary>
        private Rect filmViewRect;
        private Rect closeBtnRect;
        private Border helpInfoDisplayBorder;
        private Grid helpInfoDisplay;
        private LorriBex.ZuButton btnClose;
        private LorriBex.ZuButton btnClose2;
        private LorriBex.ZuButton btnVideo;
        private TextBlock helpTitle;
        private TextBlock helpDescription;
        private ZuHelpOverlayView helpOverlay;
        private Grid helpImageHolder;
        private Image helpReferenceImageView;
        /// <summary>
        /// Marker whose help is shown in the panel, or null while the panel is in video mode.
        /// DisplayHelpItem uses it to ignore repeated taps on the same marker.
        /// </summary>
        private ZuHelpView lastShownHelpItem = null;
        private ScrollViewer descriptionScroller;
        private MediaElement moviePlayer;
        private Grid moviePlayerView;
        /// <summary>
        /// Set while the player has been moved into the separate maximized window held in w; a
        /// second double-click uses it to close that window.
        /// </summary>
        private bool fullScreen = false;
        private Window w;
        /// <summary>
        /// Tracks the player state because MediaElement with manual loading exposes no simple
        /// playing flag. Every Play and Pause goes through PlayVideo and StopVideo so the flag
        /// stays in step.
        /// </summary>
        private bool moviePlaying = false;
        /// <summary>
        /// Static and shared by all instances. It stays null until InitHelp runs; SetupToolTips
        /// checks for that, but SetupHelpViews and ExitHelp iterate it directly.
        /// </summary>
        private static List<HelpInfo> HelpList;
        Style transparentButton = Application.Current.FindResource("TransparentStyle") as Style;

        public ZuHelpOverlay(Window parent, Rect filmRect, Rect closeRect)
        {
            this.parentWindow = parent;
            this.filmViewRect = filmRect;
            this.closeBtnRect = closeRect;
        }

        /// <summary>
        /// Only stores the new rectangles. Nothing moves until LayoutHelpOverlay runs again,
        /// through DisplayHelpOverlay.
        /// </summary>
        public void UpdateRects(Rect filmRect, Rect closeRect)
        {
            this.filmViewRect = filmRect;
            this.closeBtnRect = closeRect;
        }

        /// <summary>
        /// Passing true makes the layout attach the overlay to the window before the panel is reset
        /// to its starting state, where the video is shown and no marker is selected.
        /// </summary>
        public void DisplayHelpOverlay()
        {
            LayoutHelpOverlay(true);
            SetHelpInInitMode();
        }
     
        /// <summary>
        /// Handles a tap on a marker. If the marker is the one already shown, it returns early,
        /// which also absorbs the second Tapped call that ZuTapView raises for a single click.
        /// Otherwise it hides and pauses the video, then fills the title, description and snapshot
        /// from the marker's HelpInfo.
        /// </summary>
        private void DisplayHelpItem(ZuHelpView item)
        {
            if (lastShownHelpItem != null && lastShownHelpItem != item)
            {
                lastShownHelpItem.ShowQMark();
            }

            if (lastShownHelpItem == item)
            {
                return;
            }
            if (moviePlayerView != null)
            {
                moviePlayerView.Visibility = System.Windows.Visibility.Hidden;
                StopVideo();
            }
            item.HideQMark();
            lastShownHelpItem = item;
            if (item.HelpInfoRef != null)
            {
                HelpInfo hinf = item.HelpInfoRef;
                helpTitle.Text = hinf.HelpTitle;
                // The description text from the file uses {0} as a line-break marker. For example,
                // "Open the menu.{0}Pick a file." becomes two lines. Literal braces in the text
                // would need to be doubled for String.Format.
                helpDescription.Text = String.Format(hinf.HelpDescription, Environment.NewLine);
                if(descriptionScroller != null)
                {
                    // The scroller is sized only here, from the panel's current size, so it fits
                    // after any relayout. For a 500 by 400 panel it becomes 480 by 240, starting
                    // 60 from the top, which is below the title and above the image strip.
                    descriptionScroller.Width = helpInfoDisplay.ActualWidth - 20;
                    descriptionScroller.Height = helpInfoDisplay.ActualHeight - 160;
                    descriptionScroller.VerticalAlignment = VerticalAlignment.Top;
                    descriptionScroller.Margin = new Thickness(10, 60, 10, 0);
                }
                ZuImage refImg = hinf.GetReferenceViewImage();
                // When no snapshot can be made, the previous image source is left in place.
                if (refImg != null)
                {
                    helpReferenceImageView.Source = refImg.Img;
                }
            }
        }

        /// <summary>
        /// The video is expected at Resources/Videos/tutorial.mp4 under the application's base
        /// directory; the path is rebuilt on each access.
        /// </summary>
        public static string PathToTutorialMP4
        { get { var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Videos", "tutorial.mp4"); return path; } }
        
        /// <summary>
        /// Resets the panel to its starting state: shows the video area, sets the instruction
        /// title, clears the description and image, and deselects the current marker. The player
        /// and its grid are created on the first call only; later calls just make them visible
        /// again.
        /// </summary>
        void SetHelpInInitMode()
        {
            // Video area with a 1.6 aspect ratio, centred horizontally and 45 from the top, below
            // the title. For a border 600 wide and 400 high: h1 = 330, w1 = 528, x1 = 36, y1 = 45.
            double
                h1 = helpInfoDisplayBorder.Height - 70,
                w1 = h1 * 1.6f,
                x1 = (helpInfoDisplayBorder.Width - w1) / 2,
                y1 = 45;
            
            Rect r1 = new Rect(x1, y1, w1, h1);

            if (moviePlayer == null)
            {
                moviePlayer = new MediaElement();
                moviePlayer.Cursor = System.Windows.Input.Cursors.Hand;
                // A single click toggles play and pause. A double-click first delivers ClickCount
                // 1, which toggles playback, and then ClickCount 2, which toggles full screen.
                moviePlayer.MouseDown += (s, e) =>
                {
                    if (e.ClickCount == 1)
                    {
                        if(moviePlaying)
                        {
                            StopVideo();                            
                        }
                        else
                        {
                            PlayVideo();                            
                        }
                    }
                    else
                    {
                        if (e.ClickCount == 2)
                        {
                            if(!fullScreen)
                            {
                                // A WPF element can only have one parent, so the player is removed
                                // from its grid before it becomes the content of the borderless
                                // maximized window. The Closing handler reverses this, and Escape
                                // closes the window.
                                w = new Window();
                                w.Background = Brushes.Black;
                                w.WindowStyle = WindowStyle.None;                         
                                moviePlayerView.Children.Remove(moviePlayer);
                                w.Content = moviePlayer;
                                w.WindowState = WindowState.Maximized;
                                w.Show();
                                w.KeyDown += (ss, ee) =>
                                    {
                                        if(ee.Key == System.Windows.Input.Key.Escape)
                                        {
                                            w.Close();
                                        }
                                    };
                                w.Closing += (sss, eee) =>
                                    {
                                        if (w != null)
                                        {
                                            w.Content = null;
                                        }                                       
                                        moviePlayerView.Children.Add(moviePlayer);
                                    };                                
                            }
                            else
                            {
                                if (w != null)
                                {
                                    w.Close();
                                }

                                w = null;
                            }

                            fullScreen = !fullScreen;
                        }
                    }
                };
                // Manual loading lets Play and Pause control the player directly. With
                // ScrubbingEnabled on, the Play then Pause pair at one second leaves a paused
                // frame on screen instead of an empty area.
                moviePlayer.LoadedBehavior = MediaState.Manual;
                moviePlayer.Source = new Uri(PathToTutorialMP4);
                moviePlayer.ScrubbingEnabled = true;
                moviePlayer.Position = TimeSpan.FromSeconds(1.0);  
                PlayVideo();
                StopVideo();
            }

            // The grid is built once, holds the player, and is placed at r1 inside the panel. The
            // one-time sizing uses the border's size at the first call.
            if (moviePlayerView == null)
            {
                moviePlayerView = new Grid();
                moviePlayerView.Children.Add(moviePlayer);
                Helpers.PositionElementToRect(moviePlayerView, r1);
                helpInfoDisplay.Children.Add(moviePlayerView);
            }

            moviePlayerView.Visibility = System.Windows.Visibility.Visible;     

            // Turns off the highlight rectangle of the inner overlay view; the same is done again
            // in LayoutHelpOverlay.
            helpOverlay.ShowRect = false;
            helpTitle.Text = LC.gs("_Click_on_a_question_mark_or_watch_the_video");
            helpDescription.Text = "";
            helpReferenceImageView.Source = null;
            if (lastShownHelpItem != null)
            {
                lastShownHelpItem.ShowQMark();
                lastShownHelpItem = null;
            }
        }

        private void PlayVideo()
        {
            moviePlayer.Play();
            moviePlaying = true;
        }

        private void StopVideo()
        {
            moviePlayer.Pause();
            moviePlaying = false;
        }
        
        /// <summary>
        /// Subtracts sub only when value is larger, so results never go to zero or below. For
        /// example, subOrMin(280, 20) = 260, while subOrMin(15, 20) returns 15 unchanged.
        /// </summary>
        double subOrMin(double value, double sub)
        {
            if (value > sub)
            {
                value -= sub;
            }
            return value;                
        }

        /// <summary>
        /// Builds the overlay and its panel on the first call, and only repositions them on later
        /// calls. Each call also re-runs SetupHelpViews, so the markers follow the current position
        /// and visibility of their controls.
        /// </summary>
        private void LayoutHelpOverlay(bool loading)
        {
            double controlMargin = 10;

            if (helpIconsOverlay == null)
            {
                helpIconsOverlay = new OverView();
                helpIconsOverlay.Background = Brushes.LightGray; 
                helpOverlay = new ZuHelpOverlayView();
                helpIconsOverlay.Children.Add(helpOverlay);
            }

            // Only the loading pass attaches the overlay. The parent window's Content must be a
            // Grid, or the cast throws.
            if (loading)
            {
                ((Grid)parentWindow.Content).Children.Add(helpIconsOverlay);
            }

            // This replaces the light gray set at creation with black at alpha 128 (about half
            // transparent), so the window stays visible behind the markers.
            helpIconsOverlay.Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
            helpOverlay.ShowRect = false;
            if (lastShownHelpItem != null)
            {
                lastShownHelpItem.ShowQMark();
            }

            SetupHelpViews(helpIconsOverlay);

            // The panel is shrunk by 10 on each side only when both sides exceed 40. For example,
            // (50, 50, 300, 200) becomes (60, 60, 280, 180).
            Rect fRect = filmViewRect;
            if(fRect.Width > 40 && fRect.Height > 40)
            {
                fRect.Inflate(-10, -10);
            }

            // The child rectangles below are relative to the panel itself, so only its size is
            // used. For a 280 by 180 panel: title (10, 10, 260, 30), image strip (10, 100, 260,
            // 80), inner close button (245, 10, 30, 30) and video button (5, 10, 30, 30).
            Rect infoDisplayMarginRect = new Rect(0, 0, fRect.Width, fRect.Height);

            Rect displayTitleRect = new Rect(controlMargin, controlMargin, subOrMin(infoDisplayMarginRect.Width, (2 * controlMargin)), 30);
            Rect overlayCloseBtnRect2 = new Rect(controlMargin, subOrMin(infoDisplayMarginRect.Height, 80), subOrMin(infoDisplayMarginRect.Width, (2*controlMargin)), 80);

            Rect closeBtnRectFinal = new Rect(subOrMin(infoDisplayMarginRect.Width, 35), 10, 30, 30);
            Rect instructionVideoBtnRectFinal = new Rect(5, 10, 30, 30);

            // The first call creates every control and wires its handlers. The else branch only
            // moves the existing ones; the scroller is left out there because DisplayHelpItem
            // sizes it.
            if (helpInfoDisplay == null)
            {
                helpInfoDisplay = new Grid();
                helpInfoDisplayBorder = new Border();
                helpInfoDisplayBorder.Background = Brushes.White;
                helpInfoDisplayBorder.CornerRadius = new CornerRadius(15);
                helpInfoDisplayBorder.Effect = new System.Windows.Media.Effects.DropShadowEffect();
                Helpers.PositionElementToRect(helpInfoDisplayBorder, fRect);

                helpInfoDisplayBorder.Child = helpInfoDisplay;

                //Page Title
                helpTitle = new TextBlock();
                Helpers.PositionElementToRect(helpTitle, displayTitleRect);
                helpTitle.TextWrapping = TextWrapping.Wrap;
                helpTitle.TextAlignment = TextAlignment.Center;
                helpTitle.FontSize = 22;                
                helpInfoDisplay.Children.Add(helpTitle);

                descriptionScroller = new ScrollViewer();
                helpDescription = new TextBlock();
                descriptionScroller.Content = helpDescription;
                descriptionScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                helpInfoDisplay.Children.Add(descriptionScroller);                
                helpDescription.TextAlignment = TextAlignment.Center;
                helpDescription.TextWrapping = TextWrapping.Wrap;
                helpDescription.FontSize = 16;
                helpDescription.Margin = new Thickness(5,5,15,5);

                helpIconsOverlay.Children.Add(helpInfoDisplayBorder);

                helpReferenceImageView = new Image();
                helpImageHolder = new Grid();
                Helpers.PositionElementToRect(helpImageHolder, overlayCloseBtnRect2);
                helpImageHolder.Children.Add(helpReferenceImageView);
                helpReferenceImageView.Stretch = Stretch.Uniform;
                helpReferenceImageView.StretchDirection = StretchDirection.DownOnly;
                helpInfoDisplay.Children.Add(helpImageHolder);

                //Close helpbutton
                btnClose = new LorriBex.ZuButton();
                Helpers.PositionElementToRect(btnClose, closeBtnRectFinal);
                btnClose.Content = new Image() { Source = LocalizeTools.GetImage(@"helpclose.png").Img };
                btnClose.Click += (sender, e) =>
                {
                    ExitHelp();
                };                
                helpInfoDisplay.Children.Add(btnClose);

                //Close helpbutton2
                btnClose2 = new LorriBex.ZuButton();
                // A second close button sits on the overlay itself, at the rectangle passed by the
                // owner, so help can be closed outside the panel as well.
                Helpers.PositionElementToRect(btnClose2, closeBtnRect);
                btnClose2.Content = new Image() { Source = LocalizeTools.GetImage(@"helpclose.png").Img };
                btnClose2.Click += (sender, e) =>
                {
                    ExitHelp();
                };                
                helpIconsOverlay.Children.Add(btnClose2);

                btnVideo = new LorriBex.ZuButton();
                Helpers.PositionElementToRect(btnVideo, instructionVideoBtnRectFinal);
                btnVideo.Content = new Image() { Source = LocalizeTools.GetImage(@"helpplay.png").Img };
                // When a marker's help is showing, the video is hidden, so this button returns to
                // video mode and starts playback. When the video is already visible, it just
                // toggles play and pause.
                btnVideo.Click += (sender, e) =>
                {
                    if (moviePlayerView.Visibility != System.Windows.Visibility.Visible)
                    {                        
                        SetHelpInInitMode();
                        PlayVideo();
                    }
                    else
                    {
                        if (!moviePlaying)
                        {
                            PlayVideo();
                        }
                        else
                        {
                            StopVideo();
                        }
                    }
                };
                helpInfoDisplay.Children.Add(btnVideo);
            }
            else
            {
                // Update layout.
                Helpers.PositionElementToRect(helpInfoDisplayBorder, fRect);
                Helpers.PositionElementToRect(btnClose2, closeBtnRect);
                Helpers.PositionElementToRect(helpTitle, displayTitleRect);
                Helpers.PositionElementToRect(helpImageHolder, overlayCloseBtnRect2);
                Helpers.PositionElementToRect(btnClose, closeBtnRectFinal);
                Helpers.PositionElementToRect(btnVideo, instructionVideoBtnRectFinal);
            }
        }

        /// <summary>
        /// Requires InitHelp to have run, since HelpList is iterated without a null check. Markers
        /// are only flagged to stop, and the overlay is removed from whatever parent it currently
        /// has, ready to be re-added by DisplayHelpOverlay.
        /// </summary>
        public void ExitHelp()
        {
            if (moviePlayer != null)
            {
                StopVideo();
            }
            foreach (HelpInfo hi in HelpList)
            {
                if(hi.OverlayItemViewRef != null)
                {
                    ((ZuHelpView)hi.OverlayItemViewRef).StopSpinningNow();
                }
            }
            ((Grid)helpIconsOverlay.Parent).Children.Remove(helpIconsOverlay);
        }

        /// <summary>
        /// Inner layer of the overlay. It holds a highlight flag and a focus rectangle, using a
        /// fixed 768 by 1024 reference size.
        /// </summary>
        private class ZuHelpOverlayView : Grid
        {
            private Rect viewRect;
            private bool showRect;

            private float windowWidth = 768, windowHeight = 1024;
            private float WindowWidth { get { return windowWidth; } }
            private float WindowHeight { get { return windowHeight; } }

            public ZuHelpOverlayView()
                : base()
            {

            }
            /// <summary>
            /// Starts off-screen at (-100, -100) until ShowArea sets it.
            /// </summary>
            private Point focusPoint = new Point(-100, -100);

            public bool ShowRect
            {
                get
                {
                    return showRect;
                }
                set
                {
                    // Setting the property calls InvalidateVisual so WPF redraws the layer;
                    // ShowArea sets the field directly and does not.
                    showRect = value;
                    InvalidateVisual();
                }
            }

            /// <summary>
            /// Centres a copy of frame in a virtual area large enough to keep the frame's centre at
            /// the same distance from both edges. For frame (100, 200, 50, 40) the centre is (125,
            /// 220), maxWidth = 2 * max(643, 125) = 1286 and maxHeight = 2 * max(804, 220) = 1608.
            /// That gives a focus point of (643, 804) and viewRect (618, 784, 50, 40).
            /// </summary>
            public void ShowArea(Rect frame)
            {
                showRect = true;
                Point center = new Point(frame.X + frame.Width / 2, frame.Y + frame.Height / 2);
                double maxWidth = 2 * Math.Max(windowWidth - center.X, center.X);
                double maxHeight = 2 * Math.Max(windowHeight - center.Y, center.Y);
                focusPoint = new Point(maxWidth / 2, maxHeight / 2);
                viewRect = new Rect(focusPoint.X - frame.Width / 2, focusPoint.Y - frame.Height / 2, frame.Width, frame.Height);
            }
        }

        /// <summary>
        /// Static, so it can run without an overlay instance. Every element under parentView whose
        /// name matches a help tag gets that entry's title as its tooltip; it does nothing until
        /// InitHelp has filled HelpList.
        /// </summary>
        public static void SetupToolTips(FrameworkElement parentView)
        {
            if (HelpList == null) return;
            foreach(HelpInfo hi in HelpList)
            {
                FrameworkElement fe = Helpers.FindChild<FrameworkElement>(parentView, hi.Tag);
                if (fe != null)
                {
                    fe.ToolTip = hi.HelpTitle;
                }
            }
        }

        /// <summary>
        /// The parameter is the overlay grid to hold the markers; it is not the helpOverlay field.
        /// Each help entry is looked up by name in the window content on every call.
        /// </summary>
        private void SetupHelpViews(Grid helpOverlay)
        {
            foreach (HelpInfo hi in HelpList)
            {
                FrameworkElement foundElement = Helpers.FindChild<FrameworkElement>((FrameworkElement)parentWindow.Content, hi.Tag);
                if (hi.TargertItemViewRef != null)
                {
                    // Entries already linked to a target are reused when the lookup fails or still
                    // returns an element with the same name. If the name differs, another element
                    // now carries the tag, so control falls through and a new marker is created
                    // for it.
                    if (foundElement == null || hi.TargertItemViewRef.Name == foundElement.Name)
                    {
                        // A marker whose control has disappeared or is no longer visible is taken
                        // off the overlay but keeps its references, so it can return on a later
                        // layout.
                        if (foundElement == null || !Helpers.IsUserVisible(foundElement))
                        {
                            helpOverlay.Children.Remove(hi.OverlayItemViewRef);

                            continue;
                        }
                        // Reused markers are moved to the control's current absolute placement,
                        // re-added if an earlier pass detached them, and restarted.
                        if (hi.OverlayItemViewRef != null)
                        {
                            Rect r1 = Helpers.GetAbsolutePlacement(foundElement, false);
                            Helpers.PositionElementToRect(hi.OverlayItemViewRef, r1);

                            if (hi.OverlayItemViewRef.Parent == null)
                            {
                                helpOverlay.Children.Add(hi.OverlayItemViewRef);
                            }
                            ((ZuHelpView)hi.OverlayItemViewRef).StartSpinning();
                            continue;
                        }
                    }
                }
                // Markers are created only for visible controls. Each new marker sends its taps to
                // DisplayHelpItem and is linked back into the entry for later reuse.
                if (foundElement != null)
                {
                    if (Helpers.IsUserVisible(foundElement))
                    {
                        ZuHelpView hlpView = new ZuHelpView(Helpers.GetAbsolutePlacement(foundElement, false), hi);
                        hlpView.Tapped = DisplayHelpItem;
                        hi.SetViewReferences(hlpView, foundElement);
                        helpOverlay.Children.Add(hlpView);
                        hlpView.StartSpinning();
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the control in a rectangle painted with a VisualBrush, sized to the control's
        /// RenderSize, so it can be rendered to a bitmap outside the visual tree.
        /// </summary>
        public static Rectangle PaintControl(UIElement control)
        {
            Rectangle r = new Rectangle
            {
                Fill = new VisualBrush(control)
                {
                    TileMode = TileMode.None,
                    Stretch = Stretch.Uniform
                },
                Width = control.RenderSize.Width,
                Height = control.RenderSize.Height
            };

            // Need to call Measure, Arrange and UpdateLayout otherwise then Rectangle won't be drawn
            Size size = new Size(r.Width, r.Height);
            r.Measure(size);
            r.Arrange(new Rect(0, 0, size.Width, size.Height));
            r.UpdateLayout();

            return r;
        }

        /// <summary>
        /// Loads the help table for the current culture. For culture "de-DE" it tries
        /// helpinf.de-DE.zcx in the base directory, then falls back to helpinf.zcx. Each call
        /// replaces the static HelpList.
        /// </summary>
        public static void InitHelp()
        {
            string lang = System.Globalization.CultureInfo.CurrentCulture.Name + ".";

            string p = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "helpinf." + lang+ "zcx");

            if(!System.IO.File.Exists(p))
            {
                p = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "helpinf.zcx");
            }

            System.Data.DataTable dt = CSVFileToDataTable(p);

            HelpList = new List<HelpInfo>();

            // Columns are read by the header names Tag, Title and DescriptionWindows. Rows whose
            // ControlKey field is DBNull are skipped.
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                if (dr["ControlKey"] != System.DBNull.Value)
                {
                    string tag = dr["Tag"].ToString();
                    string title = dr["Title"].ToString();
                    string desc = dr["DescriptionWindows"].ToString();
                    HelpInfo hi = new HelpInfo(tag, title, desc);
                    HelpList.Add(hi);
                }
            }
        }

        /// <summary>
        /// Parses a comma-separated file whose first line gives the column names. Any exception is
        /// logged and the rows read so far are returned, so a missing file yields an empty table
        /// with no columns.
        /// </summary>
        public static DataTable CSVFileToDataTable(string filename)
        {
            int rowCount = 0;
            DataTable csvData = new DataTable();
            try
            {
                //read all lines of the file into a string array
                string[] lines = System.IO.File.ReadAllLines(filename);

                // for each line, split it at the comma and store the resulting array in the table
                for (int currLine = 0; currLine < lines.Length; currLine++)
                {
                    bool inQuotes = false;
                    string line = lines[currLine];

                    // Doubled quotes are hidden as ### before scanning, so they do not flip the
                    // in-quotes state. Commas inside quotes then become ^ so Split leaves them
                    // alone. For example, a,"b,c","say ""hi""" becomes a,"b^c","say ###hi###".
                    char[] lineChars = line.Replace(@"""""", "###").ToCharArray();
                    for (int i = 0; i < lineChars.Length; i++)
                    {
                        if (lineChars[i] == '"')
                            inQuotes = !inQuotes;
                        if (inQuotes && lineChars[i] == ',')
                            lineChars[i] = '^';                        
                    }
                    line = new string(lineChars);

                    string[] valueArray = line.Split(',');

                    if (valueArray.Length > 0)
                    {
                        for (int i = 0; i < valueArray.Length; i++)
                        {
                            // Reverses the masking for each field: ^ goes back to a comma, the
                            // remaining quotes are dropped, and ### becomes one quote. The example
                            // above yields a, b,c and say "hi".
                            string val = valueArray[i].Replace('^', ',');
                            val = val.Replace(@"""", "");
                            val = val.Replace("###", @"""");
                            valueArray[i] = val;
                        }
                        // The first line only defines the columns. Any later line whose field
                        // count differs from the header is silently dropped.
                        if (rowCount == 0)
                        {
                            foreach (string s in valueArray)
                            {
                                csvData.Columns.Add(new DataColumn(s));
                            }
                            rowCount++;
                        }
                        else if (valueArray.Length == csvData.Columns.Count)
                        {
                            DataRow row = csvData.NewRow();
                            row.ItemArray = valueArray;
                            csvData.Rows.Add(row);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ZuiOSLib.ErrorLog.LogError(e, "CSVFileToDataTable2");
            }
            return csvData;
        }

        /// <summary>
        /// Question-mark marker placed over one help target. The full-size transparent tap area on
        /// top sends clicks to the owner's Tapped callback, which must be set before the first tap.
        /// </summary>
        class ZuHelpView : Grid
        {
            public Action<ZuHelpView> Tapped;

            private Image qMarkView; 
            private ZuTapView tapView;
            private HelpInfo hiInfoRef;
            /// <summary>
            /// The marker images are loaded once, on first use, and shared by all markers.
            /// </summary>
            private static ZuImage qmarkImg = null;
            static ZuImage qmarkImgFlipped = null;
            /// <summary>
            /// Every marker created is added to this static list; the code shown never removes any.
            /// </summary>
            static List<ZuHelpView> allHelpViews = new List<ZuHelpView>();
            Size BSZIE = new Size(40, 40);
            Size SZ = new Size(30, 30);

            private static ZuImage QMarkImg
            {
                get
                {
                    if (qmarkImg == null)
                    {
                        qmarkImg = LocalizeTools.QMark;                        
                    }

                    return qmarkImg;
                }
            } 
            private static ZuImage QMarkImgFlipped
            {
                get
                {
                    if (qmarkImgFlipped == null)
                    {
                        qmarkImgFlipped = LocalizeTools.QMarkFlipped;
                    }

                    return qmarkImgFlipped;
                }
            }

            public HelpInfo HelpInfoRef
            {
                get
                {
                    return hiInfoRef;
                }
            }

            public ZuHelpView(Rect rect, HelpInfo hi)
                : base()
            {
                Helpers.PositionElementToRect(this, rect);
                hiInfoRef = hi;
                // Centres the 30 by 30 question mark inside the marker's rectangle. For a 100 by
                // 50 target, l = 35 and t = 10.
                float l = (float)(rect.Width - SZ.Width) / 2, t = (float)(rect.Height - SZ.Height) / 2;
                qMarkView = new Image();
                Helpers.PositionElementToRect(qMarkView, new Rect(l, t, SZ.Width, SZ.Height));
                qMarkView.Source = QMarkImg.Img;
                Children.Add(qMarkView);

                // Added after the image so it sits on top and receives the mouse first.
                tapView = new ZuTapView(rect);
                tapView.Background = Brushes.Transparent;
                tapView.Tapped = () =>
                {
                    Tapped(this);
                };
                Children.Add(tapView);
                allHelpViews.Add(this);
            }

            public bool IsSpinning { get { return isSpinning; } }

            private bool isSpinning = false;
            private object stopSpinningLocker = new object();
            private bool _stopSpinning;
            /// <summary>
            /// The flag is read and written under a lock, so StopSpinningNow can be called from
            /// other threads.
            /// </summary>
            private bool StopSpinning
            {
                get
                {
                    bool ret = false;
                    lock (stopSpinningLocker)
                    {
                        ret = _stopSpinning;
                    }
                    return ret;
                }
                set
                {
                    lock (stopSpinningLocker)
                    {
                        _stopSpinning = value;
                    }
                }
            }

            /// <summary>
            /// Only raises the stop flag; isSpinning changes only when Spin2 next reads the flag.
            /// </summary>
            public void StopSpinningNow()
            {
                lock (stopSpinningLocker)
                {
                    _stopSpinning = true;
                }
            }

            public void GoBig()
            {
                qMarkView.Source = QMarkImg.Img;

            }

            public void GoSmallStartSpinning()
            {

                return;


            }
            class ZuTapView : Panel
            {
                public Action Tapped;

                public ZuTapView(Rect rect)
                    : base()
                {
                    Cursor = System.Windows.Input.Cursors.Hand;
                }

                /// <summary>
                /// Both the tunnelling and the bubbling mouse-down handlers invoke Tapped, so one
                /// click reaches DisplayHelpItem twice; the second call returns early there.
                /// </summary>
                protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
                {
                    if (Tapped != null)
                    {
                        Tapped();
                    }
                    base.OnMouseDown(e);
                }
                protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs e)
                {
                    if (Tapped != null)
                    {
                        Tapped();
                    }
                    base.OnPreviewMouseDown(e);
                }

            }

            public void HideQMark()
            {
                return;
            }
            public void ShowQMark()
            {
                return;
            }



            /// <summary>
            /// Clears any earlier stop request before marking the marker as spinning, so a marker
            /// reused by SetupHelpViews starts fresh.
            /// </summary>
            public void StartSpinning()
            {
                StopSpinning = false;
                isSpinning = true;
            }

            /// <summary>
            /// Brings isSpinning in line with the stop flag: false once a stop has been requested,
            /// otherwise true.
            /// </summary>
            private void Spin2()
            {
                if (!StopSpinning)
                {
                    isSpinning = true;
                }
                else
                {
                    isSpinning = false;
                }
            }
        }
    }
}
