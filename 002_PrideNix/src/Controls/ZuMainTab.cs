/*
 * Builds a vertical tab strip once the control first loads. Unselected tab icons sit in an
 * animated scroll viewer, the selected tab's outline and icon are drawn over it, and the chosen
 * tab's content fills a grid beside them. ZuMainTabHelper owns the geometry and the current tab.
 * This control asks it for paths and icon rectangles, forwards taps and scroll offsets to it, and
 * receives the UpdateCurrentView and ScrollUnselectedTabsToLocation callbacks. When scrolling
 * ends, the helper either runs a queued action or names a snap position, which is animated to
 * before the tab content is swapped.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LorriBex;
using ZuGraphics;
using ZuiOSLib;
using DImage = System.Drawing.Image;
using DRectangle = System.Drawing.RectangleF;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using System.Windows.Controls;

namespace PrideNix.Controls
{
    public class ZuMainTab : ContentControl
    {
        Grid controlsHolder;
        Grid tabContent;

        ZuMainTabHelper mainTabHelper;
        ScrollViewer unSelectedTabsScroll;
        ZuPathPanel unSelectedTabsInnerView;
        ZuPathPanel mainTabView;
        Image selectedTabIcon;
        System.Windows.Controls.Border borderFade;
        bool isScrolling = false;

        UserControl currentTab;
        /// <summary>
        /// The five tab controls are created once with this control and reused, so each keeps its
        /// state while another tab is shown.
        /// </summary>
        ZuCameraTab cameraTab = new ZuCameraTab();
        ZuAudioTab soundTab = new ZuAudioTab();
        ZuTitlesTab titlesTab = new ZuTitlesTab();
        ZuCapturedImageTab capturedImageTab = new ZuCapturedImageTab();
        IxbeRixTab drawingTab = new IxbeRixTab();

        public ZuMainTab()
        {
            // Setup waits for Loaded; the handler unsubscribes itself first so DoSetup runs only
            // once, even if the control is loaded again.
            Loaded += new RoutedEventHandler(ZuMainTab_Loaded);
        }

        void ZuMainTab_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= ZuMainTab_Loaded;
            DoSetup();
        }

        public override void EndInit()
        {
            base.EndInit();
        }

        void DoSetup()
        {
            controlsHolder = new Grid();
            AddChild(controlsHolder);
            // DoSetup sizes everything from the Width and Height properties, which in WPF are NaN
            // unless set explicitly, not from the rendered size.
            controlsHolder.Height = this.Height;
            mainTabHelper = new ZuMainTabHelper(new RectangleF(0, 0, Width, Height));
            mainTabHelper.UpdateCurrentView = UpdateCurrentView;
            mainTabHelper.ScrollToLocation = ScrollUnselectedTabsToLocation;
            mainTabView = new ZuPathPanel();

            mainTabView.ControlPath = mainTabHelper.GetMainTabAreaPath(true);
            #region setup unselectTabs (scrolling area)
            unSelectedTabsScroll = new ScrollViewer();
            unSelectedTabsScroll.Style = (Style)Application.Current.Resources["scrollViewTransparentBars"];
            unSelectedTabsScroll.Focusable = false;
            unSelectedTabsScroll.ScrollChanged += unSelectedTabsScroll_ScrollChanged;

            ScrollAnimateBehavior.AttachedBehaviors.ScrollAnimationBehavior.SetIsEnabled(unSelectedTabsScroll, true);
            ScrollAnimateBehavior.AttachedBehaviors.ScrollAnimationBehavior.SetTimeDuration(unSelectedTabsScroll, TimeSpan.FromMilliseconds(100d));
            ScrollAnimateBehavior.AttachedBehaviors.ScrollAnimationBehavior.SetPointsToScroll(unSelectedTabsScroll, 16d);
            // ScrollFinished is subscribed on the behavior type rather than on this scroller, so
            // the handler checks the sender against unSelectedTabsScroll before treating the end
            // of a scroll as its own.
            ScrollAnimateBehavior.AttachedBehaviors.ScrollAnimationBehavior.ScrollFinished += (sc) =>
            {
                if (sc == unSelectedTabsScroll)
                {
                    UnSelectedTabsStopScrolling();
                }
            };
            unSelectedTabsScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

            unSelectedTabsScroll.Width = this.Width;
            unSelectedTabsScroll.Height = this.Height;

            // The inner panel takes the helper's content size, which can be taller than the viewer
            // and is what makes the strip scrollable.
            SizeF contentSize = mainTabHelper.GetTabsScrollContentSize();
            unSelectedTabsInnerView = new ZuPathPanel();
            unSelectedTabsInnerView.Width = contentSize.Width;
            unSelectedTabsInnerView.Height = contentSize.Height;
            unSelectedTabsScroll.Content = unSelectedTabsInnerView;
            unSelectedTabsInnerView.MouseLeftButtonDown += tabInnerView_MouseLeftButtonDown;

            UpdateUnselectedTabImage(0, 0);
            #endregion
            SetupUnselectedTabScrollingNotifcations();
            unSelectedTabsScroll.MouseLeftButtonUp += unSelectedTabsScroll_MouseLeftButtonUp;
            unSelectedTabsScroll.PreviewMouseLeftButtonUp += unSelectedTabsScroll_PreviewMouseLeftButtonUp;
            controlsHolder.Children.Add(unSelectedTabsScroll);


            // An overlay that fades the scrolling icons into the background at the top and bottom;
            // it ignores hit testing so clicks reach the scroller underneath.
            borderFade = new Border();
            borderFade.IsHitTestVisible = false;

            var m = ZuGraphics.ZuColor.DefaultGUIBackgroundColor.BaseColor;
            var em = System.Windows.Media.Color.FromArgb(0, m.R, m.G, m.B);
            // At 90 degrees the gradient runs top to bottom: fully the background color at both
            // edges, and transparent (same RGB, alpha 0) between 20% and 80% of the height.
            var br = new LinearGradientBrush(
                    new GradientStopCollection(4) { 
                        new GradientStop(m, 0),
                        new GradientStop(em, .2),   
                        new GradientStop(em, .8),   
                        new GradientStop(m, 1),   
                    }, 90d);
            borderFade.Background = br;

            controlsHolder.Children.Add(borderFade);
            controlsHolder.Children.Add(mainTabView);

            tabContent = new Grid();
            tabContent.Margin = new Thickness(5, 10, 46, -10);
            controlsHolder.Children.Add(tabContent);

            UpdateCurrentView(true);
        }

        void unSelectedTabsScroll_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //allow the thumb(scrollbar), or the arrows work
            if (e.OriginalSource is Thumb || e.OriginalSource is RepeatButton)
            {
                // Releasing the scrollbar thumb or an arrow button counts as the end of a user
                // scroll, so the snap logic runs just as it does after an animated scroll.
                UnSelectedTabsStopScrolling();
            }
        }

        void unSelectedTabsScroll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        void unSelectedTabsScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            isScrolling = true;
        }

        void UnSelectedTabsStopScrolling()
        {
            bool tabScrolling = false;
            //do we want a 'scroll to here...
            if (mainTabHelper.ActionOnTabStoppedScrolling != null)
            {
                // A queued action runs once and is then cleared, so the next stop falls through to
                // snapping.
                mainTabHelper.ActionOnTabStoppedScrolling();
                mainTabHelper.ActionOnTabStoppedScrolling = null;
            }
            else
            {
                double currentHeight = unSelectedTabsScroll.VerticalOffset;
                double desiredHeight = mainTabHelper.ReactToUserScrollingUnselectedTabs(currentHeight);
                // Both offsets are rounded to whole pixels before comparing; for example, a target
                // of 120.4 and an actual offset of 119.6 both give 120, so no further animation
                // starts and the view is refreshed instead.
                if (((int)Math.Round(desiredHeight, 0)) != ((int)Math.Round(unSelectedTabsScroll.VerticalOffset, 0)))
                {
                    tabScrolling = true;
                    // While this animation runs, tabScrolling stays true, so the final refresh is
                    // skipped; the animation's ScrollFinished calls this method again, and that
                    // pass settles the view.
                    ScrollUnselectedTabsToLocation(desiredHeight);
                }
                else
                {
                    UpdateCurrentView(true);
                }
            }
            if (!tabScrolling)
            {
                mainTabHelper.DesiredYFromActual((float)unSelectedTabsScroll.VerticalOffset);
                UpdateCurrentView(true);
                isScrolling = false;
            }

        }
        void tabInnerView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // The click is taken relative to the viewport and shifted by the content offset into
            // inner-panel coordinates; a click at y 40 with the strip scrolled by 200 reaches the
            // helper as y 240.
            PointF p = (PointF)e.GetPosition(unSelectedTabsScroll);
            p.Y += unSelectedTabsScroll.ContentVerticalOffset;
            mainTabHelper.ProcessTap(p, (float)unSelectedTabsScroll.ContentVerticalOffset);
            // base. calls ContentControl's version directly, bypassing the empty override in this
            // class.
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Before DoSetup runs, mainTabHelper is null and this call does nothing; the null
            // check on unSelectedTabsScroll guards the same window.
            UpdateMainTabImage(true);

            if (unSelectedTabsScroll != null)
            {
                unSelectedTabsScroll.Width = this.Width;
                unSelectedTabsScroll.Height = this.Height;
            }
            base.OnRenderSizeChanged(sizeInfo);
        }

        void UpdateMainTabImage(bool drawSelectedTab)
        {
            if (mainTabHelper != null)
            {
                mainTabView.ControlPath = mainTabHelper.GetMainTabAreaPath(drawSelectedTab);
                #region find current tabIcon and setup details
                if (selectedTabIcon == null)
                {
                    selectedTabIcon = new Image();
                    // With the four children DoSetup adds, Count - 3 is index 1, just above the
                    // scroller; the z-indices set below then lift the icon above the fade and
                    // outline, leaving only tabContent in front.
                    controlsHolder.Children.Insert(controlsHolder.Children.Count - 3, selectedTabIcon);
                }
                if (drawSelectedTab)
                {

                    // The helper's value for the current scroll offset is subtracted from the
                    // icon's top, so the icon moves up as the strip scrolls down.
                    double ypos = mainTabHelper.DesiredYFromActual(unSelectedTabsScroll.VerticalOffset);
                    RectangleF r;
                    ZuGraphics.ZuImage Imag; string ImageName;

                    mainTabHelper.GetTabIconInfo(mainTabHelper.CurrentTabIndex, out r, out Imag, out ImageName);
                    // As in UpdateUnselectedTabImage, the image top is r.Top minus r.Height; with
                    // r.Top 300, height 48 and ypos 100, the top margin is 152.
                    selectedTabIcon.Margin = new Thickness(r.Left, r.Top - r.Height - ypos, 0, 0);
                    selectedTabIcon.VerticalAlignment = VerticalAlignment.Top;
                    selectedTabIcon.HorizontalAlignment = HorizontalAlignment.Left;
                    selectedTabIcon.Width = r.Width;
                    selectedTabIcon.Height = r.Height;
                    selectedTabIcon.Name = ImageName;
                    if (Imag != null)
                    {
                        selectedTabIcon.Source = Imag.Img;
                    }

                    Panel.SetZIndex(selectedTabIcon, 50);
                    Panel.SetZIndex(tabContent, 51);
                    selectedTabIcon.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hidden when the selected tab is drawn without its icon, as
                    // UnSelectedTabsStartScrolling requests.
                    selectedTabIcon.Visibility = Visibility.Hidden;
                }
                #endregion

                mainTabView.UpdateDisplay();
            }
        }

        void UpdateUnselectedTabImage(double topOff, double bottomOff)
        {
            if (mainTabHelper == null)
                return;
            unSelectedTabsInnerView.ControlPath = mainTabHelper.GetUnselectedTabsPath();

            // A fresh Canvas replaces the panel's content on every call; this local named
            // controlsHolder hides the Grid field of the same name inside this method.
            Canvas controlsHolder = new Canvas();
            unSelectedTabsInnerView.Content = controlsHolder;

            RectangleF r; ZuGraphics.ZuImage Imag; string ImageName;

            for (int tabInd = 0; tabInd < mainTabHelper.totalNumTabs; tabInd++)
            {
                mainTabHelper.GetTabIconInfo(tabInd, out r, out Imag, out ImageName);
                // Tabs with an empty rectangle or no image get no icon.
                if (r != RectangleF.Empty && Imag != null)
                {
                    Image i = new Image();
                    i.Name = ImageName;
                    Canvas.SetTop(i, r.Top - r.Height);
                    Canvas.SetLeft(i, r.Left);
                    i.Height = r.Height;
                    i.Width = r.Width;
                    i.Stretch = Stretch.None;
                    if (Imag != null)
                    {
                        i.Source = Imag.Img;
                    }
                    controlsHolder.Children.Add(i);
                }
            }
        }

        void SetupTabs()
        {
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {

        }


        void UpdateCurrentView(bool setupGraphics)
        {
            // Only one tab control is ever in tabContent: the previous one is removed before the
            // new one is added.
            if (currentTab != null)
            {
                tabContent.Children.Remove(currentTab);
            }
            // If CurrentTab matches none of the five cases, currentTab keeps its previous control,
            // which is added back.
            switch (mainTabHelper.CurrentTab)
            {
                case ZuMainTabHelper.TabType.Camera: currentTab = cameraTab; break;
                case ZuMainTabHelper.TabType.Sound: currentTab = soundTab; break;
                case ZuMainTabHelper.TabType.Titles: currentTab = titlesTab; break;
                case ZuMainTabHelper.TabType.Image: currentTab = capturedImageTab; break;
                case ZuMainTabHelper.TabType.Drawing: currentTab = drawingTab; break;
            }
            if (currentTab != null)
            {
                tabContent.Children.Add(currentTab);
                if (setupGraphics)
                {
                    UpdateMainTabImage(true);
                }
            }

        }

        void UnSelectedTabsStartScrolling()
        {

            UpdateMainTabImage(false);
        }

        void ScrollUnselectedTabsToLocation(double Y)
        {
            isScrolling = true;
            ScrollAnimateBehavior.AttachedBehaviors.ScrollAnimationBehavior.AnimateScroll(unSelectedTabsScroll, Y);
        }

        void SetupUnselectedTabScrollingNotifcations()
        {
        }

    }
}
