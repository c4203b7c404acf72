/*
 * A Grid that paints its own row of equal-width tabs and shows the selected tab's Control in a
 * Border below them. OnRender draws the tab band, divider lines and a light panel outline that
 * opens up around the selected tab, then draws the tab images on top. A mouse release over a tab
 * selects it; both that and the CurTabIndex setter go through LoadCurrentTab, which swaps the
 * hosted content, raises TabChanged and requests a redraw. TabImages and TabContentViews are
 * matched to tabs by index and may be shorter than NumTabs.
 */
using ZuGraphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;

namespace PrideNix.Controls
{
    class ZuTitleOptionsTab : Grid
    {
        public EventHandler TabChanged;

        /// <summary>
        /// Sets how many tab slots are drawn and hit-tested, regardless of how many images or views
        /// exist; it is also the divisor in TabWidth.
        /// </summary>
        public int NumTabs = 5;
        public List<ZuImage> TabImages = new List<ZuImage>();
        public List<Control> TabContentViews = new List<Control>();
        public float TabHeight = 50;
        public float TabMaxWidth;
        float TopMargin = 1;
        float LeftMargin = 1;
        float RightMargin = 1;
        float BottomMargin = 1;
        int TabInset = 5;
        /// <summary>
        /// Width between the margins split evenly, capped at TabMaxWidth when that is non-zero. For
        /// a 502-wide control with 5 tabs: (502-1-1)/5 = 100; with TabMaxWidth 80 it becomes 80.
        /// </summary>
        private float TabWidth { get
            {
                float rt = ((float)RenderSize.Width - LeftMargin - RightMargin) / NumTabs;
                if(TabMaxWidth != 0 && rt > TabMaxWidth)
                {
                    rt = TabMaxWidth;
                }
                return rt;
            } }
        private int curTabIndex = 0;
        /// <summary>
        /// Setting this reloads the content and raises TabChanged even when the value is unchanged.
        /// </summary>
        public int CurTabIndex
        {
            get { return curTabIndex; }
            set { curTabIndex = value;
                LoadCurrentTab();
                }
        }
        private Control tabContent = null;
        private Border tabContentHolder;
        /// <summary>
        /// Null when the index has no matching content view.
        /// </summary>
        public Control CurrentTab
        {
            get
            {
                if (curTabIndex < TabContentViews.Count)
                    return TabContentViews[curTabIndex];
                else
                    return null;
            }
        }

        public ZuTitleOptionsTab()
        {
            SetUp();
        }
        public void SetUp()
        {
            tabContentHolder = new Border();
            // The top margin places content just below the tab band (TopMargin + TabHeight = 51),
            // with no right or bottom margin.
            tabContentHolder.Margin = new Thickness(LeftMargin, TopMargin + TabHeight, 0, 0);
            
            Children.Add(tabContentHolder);
        }
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var context = new ZuGraphicsContext(dc, new RectangleF(0, 0, RenderSize.Width, RenderSize.Height));
            //Draw top tabs
            var tabRect = new RectangleF(LeftMargin + TabInset, TopMargin + TabInset, TabWidth * NumTabs - TabInset * 2, TabHeight);
            // The band is inset by TabInset on the left and top and spans NumTabs*TabWidth less
            // two insets, so when TabMaxWidth caps the width it stops short of the right edge.
            context.StrokeRectangle(ZuColor.Black, 1, tabRect);
            // The clip keeps the gradient inside the band; SaveState and RestoreState remove the
            // clip before the later drawing.
            context.SaveState();
            context.SetClip(tabRect);
            context.DrawLinearGradient(ZuColor.White, ZuColor.Gray, tabRect.Location, new PointF(tabRect.Left, tabRect.Height));
            context.RestoreState();

            //Draw lines that divide tabs, from the top tabs to the bottom of the tabholder
            for (int i = 1; i < NumTabs; ++i)
            {
                // A divider at each inner tab boundary, running from the inset top to the bottom
                // of the band; none is drawn before the first tab or after the last.
                context.DrawLine(ZuColor.Black, 1, new PointF(LeftMargin + (i) *TabWidth, TopMargin + TabInset), new PointF(LeftMargin + (i) * TabWidth, TopMargin + TabHeight));
            }

            //Draw white area with open bottom to tab content
            var tabHolderPath = new ZuPath(new PointF(LeftMargin, TopMargin + TabHeight));
            // The outline runs along the band's bottom to the selected tab, up its left side,
            // across its top, down its right side, then to the right edge and around the panel, so
            // the selected tab joins the panel with no line beneath it. With TabWidth 100 and
            // index 2, the tab spans x 201 to 301.
            tabHolderPath.AddLine(LeftMargin, TopMargin + TabHeight, LeftMargin + TabWidth * curTabIndex , TopMargin + TabHeight);
            tabHolderPath.AddLine(LeftMargin + TabWidth * curTabIndex , TopMargin + TabHeight, LeftMargin + TabWidth * curTabIndex , TopMargin);
            tabHolderPath.AddLine(LeftMargin + TabWidth * curTabIndex , TopMargin, LeftMargin+ TabWidth * (curTabIndex + 1), TopMargin);
            tabHolderPath.AddLine(LeftMargin + TabWidth * (curTabIndex + 1), TopMargin, LeftMargin + TabWidth * (curTabIndex + 1), TopMargin + TabHeight);
            tabHolderPath.AddLine(LeftMargin + TabWidth * (curTabIndex + 1), TopMargin + TabHeight, this.RenderSize.Width - RightMargin, TopMargin + TabHeight);
            tabHolderPath.AddLine(this.RenderSize.Width - RightMargin, TopMargin + TabHeight, this.RenderSize.Width - RightMargin, this.RenderSize.Height - BottomMargin);
            tabHolderPath.AddLine(this.RenderSize.Width - RightMargin, this.RenderSize.Height - BottomMargin, LeftMargin, this.RenderSize.Height - BottomMargin);
            tabHolderPath.AddLine(LeftMargin, this.RenderSize.Height - BottomMargin, LeftMargin, TopMargin + TabHeight);
            tabHolderPath.CloseFigure();
            context.FillPath(ZuColor.FromARGB(1, .90F, .90F, .90F), tabHolderPath);
            context.StrokePath(ZuColor.Black, (float)0.8, tabHolderPath);
            

            //Draw the images on the tabs last, so they are on top
            for (int i = 0; i < NumTabs; ++i)
            {
                // Images past NumTabs are ignored and null entries are skipped; each image is
                // centred in its tab using RetinaWidth and RetinaHeight.
                if (i < TabImages.Count)
                {
                    var tr = RectangleForTab(i);
                    var image = TabImages[i];
                    if(image != null)
                    {
                        context.DrawImage(image, new RectangleF(tr.X + (tr.Width - image.RetinaWidth) / 2, tr.Y + (tr.Height - image.RetinaHeight) / 2,
                            image.RetinaWidth, image.RetinaHeight),true,true);
                    }
                }
            }
        }
        private ZuGraphics.RectangleF RectangleForTab(int index)
        {
            var w = TabWidth;
            return new ZuGraphics.RectangleF(LeftMargin + index*w, TopMargin, w, TabHeight);
        }

        /// <summary>
        /// When the index has no view, the previous content stays hosted and TabChanged is not
        /// raised, but the outline is still redrawn for the new index.
        /// </summary>
        private void LoadCurrentTab()
        {
            if(curTabIndex < TabContentViews.Count)
            {
                tabContent = TabContentViews[curTabIndex] as Control;
                tabContentHolder.Child = tabContent;
                if(TabChanged != null)
                {
                    TabChanged(this, null);
                }
            }
            InvalidateVisual();
        }
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Hit-tests the release point against each tab rectangle. A release outside every tab
            // keeps the current index, yet LoadCurrentTab still runs and raises TabChanged again
            // if that tab has a view.
            ZuGraphics.PointF loc = (ZuGraphics.PointF)e.GetPosition(this);

            for (int i = 0; i < NumTabs; ++i)
            {
                if (RectangleForTab(i).Contains(loc))
                {
                    curTabIndex = i;
                    break;
                }
            }
            LoadCurrentTab();
            base.OnMouseUp(e);
        }
    }
}
