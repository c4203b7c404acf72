/*
 * Draws a strip of equal-width tabs across the top and a framed content area below, and shows the
 * current tab's UserControl in a Border placed under the strip. The tab count is the longer of the
 * two lists, so a tab can have a view but no image or the reverse. Setting CurTabIndex swaps the
 * shown view, repaints and raises TabChanged; a left-button release over another tab sets it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZuGraphics;

namespace LorriBex
{
    /// <summary>
    /// A row of image tabs over a content area showing TabContentViews[CurTabIndex]. TabImages[i]
    /// is drawn on tab i; a release over a tab selects it.
    /// </summary>
    public class ZuTabCtrl : Grid
    {
        public event EventHandler TabChanged;
        public List<UserControl> TabContentViews = new List<UserControl>();
        public List<ZuImage> TabImages = new List<ZuImage>();

        const double TabHeight = 44;
        /// <summary>
        /// The top margin equal to TabHeight keeps the hosted view below the drawn tab strip.
        /// </summary>
        readonly Border tabContentHolder = new Border { Margin = new Thickness(1, TabHeight, 1, 1) };
        int curTabIndex;

        public ZuTabCtrl()
        {
            Children.Add(tabContentHolder);
        }

        public int CurTabIndex
        {
            get { return curTabIndex; }
            set
            {
                curTabIndex = value;
                // An index out of range, such as -1, is still stored but leaves the area empty;
                // TabChanged is raised even when the index is unchanged.
                tabContentHolder.Child = value >= 0 && value < TabContentViews.Count ? TabContentViews[value] : null;
                InvalidateVisual();
                if (TabChanged != null) TabChanged(this, EventArgs.Empty);
            }
        }

        int NumTabs { get { return Math.Max(TabContentViews.Count, TabImages.Count); } }

        /// <summary>
        /// Example: a width of 300 with 3 tabs gives tabs 100 wide.
        /// </summary>
        double TabWidth { get { return NumTabs == 0 ? 0 : ActualWidth / NumTabs; } }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var line = new Pen(Brushes.Black, 0.8);
            var contentFill = new SolidColorBrush(Color.FromRgb(230, 230, 230));
            dc.DrawRectangle(contentFill, line, new Rect(0, TabHeight, ActualWidth, Math.Max(0, ActualHeight - TabHeight)));
            var tabFill = new LinearGradientBrush(Colors.White, Colors.Gray, 90);
            for (int i = 0; i < NumTabs; i++)
            {
                var r = new Rect(i * TabWidth, 0, TabWidth, TabHeight);
                if (i == curTabIndex)
                {
                    // The selected tab runs one unit into the content area, hiding the line between.
                    dc.DrawRectangle(contentFill, line, r);
                    dc.DrawRectangle(contentFill, null, new Rect(r.X + 0.5, TabHeight - 1, r.Width - 1, 2));
                }
                else
                    dc.DrawRectangle(tabFill, line, r);
                ImageSource img = i < TabImages.Count && TabImages[i] != null ? TabImages[i].Img : null;
                if (img != null)
                {
                    // Scale is capped at 1 so small images are not enlarged, with 3 units spare on
                    // each side: a 100x44 tab and a 64x64 image give min(94/64, 38/64) = 0.59,
                    // about 38x38.
                    double scale = Math.Min(1, Math.Min((r.Width - 6) / img.Width, (r.Height - 6) / img.Height));
                    double w = img.Width * scale, h = img.Height * scale;
                    dc.DrawImage(img, new Rect(r.X + (r.Width - w) / 2, (r.Height - h) / 2, w, h));
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(this);
            if (p.Y < TabHeight && TabWidth > 0)
            {
                // Truncating picks the tab under the point; a release at the far right edge yields
                // NumTabs, which the check below rejects.
                int i = (int)(p.X / TabWidth);
                if (i < NumTabs && i != curTabIndex) CurTabIndex = i;
            }
            base.OnMouseLeftButtonUp(e);
        }
    }
}
