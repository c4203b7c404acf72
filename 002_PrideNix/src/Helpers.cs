/*
 * Extension methods for WPF element geometry and visual-tree lookup. GetAbsolutePlacement measures
 * where an element sits, either in raw screen pixels or relative to the main window in
 * device-independent units. PositionElementToRect applies such a rectangle back to an element
 * through its margin and size. FindChild searches descendants by type and name. IsUserVisible
 * checks whether an element's bounds overlap each enclosing container up its parent chain. None of
 * the methods keep state, so they can be called in any order.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Effects;

using System.Windows.Threading;
using System.Windows.Media.Animation;


namespace PrideNix
{
    public static class Helpers
    {
      

        /// <summary>
        /// Reads the element's top-left corner in screen pixels. With relativeToScreen, that point
        /// is returned unchanged together with ActualWidth and ActualHeight. Otherwise the main
        /// window's screen origin is subtracted, and the offset is scaled from system DPI to 96
        /// units per inch and truncated. At 144 DPI, a 300 px offset becomes 300 / 144 * 96 = 200.
        /// Width and height are returned unscaled.
        /// </summary>
        public static Rect GetAbsolutePlacement(this FrameworkElement element,
            Boolean relativeToScreen = false)
        {
            var absolutePos = element.PointToScreen(
                new Point(0, 0));
            if (relativeToScreen)
                return new Rect(absolutePos.X, absolutePos.Y, element.ActualWidth,
                    element.ActualHeight);
            var posMW = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
            absolutePos = new Point(absolutePos.X - posMW.X, absolutePos.Y - posMW.Y);

            var width = element.ActualWidth;
            var height = element.ActualHeight;
            // A Graphics object made from a null window handle reads the desktop's DPI. The using
            // block disposes the GDI object after the two conversions.
            using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                    absolutePos.X = (Int32)((absolutePos.X / g.DpiX) * 96.0);
                    absolutePos.Y = (Int32)((absolutePos.Y / g.DpiY) * 96.0);
            }

            return new Rect(absolutePos.X, absolutePos.Y, width, height);
        }

        /// <summary>
        /// Places the element by its left and top margins and fixes its width and height. Left and
        /// top alignment make the margin act as an offset from the parent's top-left corner, so the
        /// rect must be given in the parent's coordinates.
        /// </summary>
        public static void PositionElementToRect(this FrameworkElement ele, Rect rect)
        {
            ele.Margin = new Thickness(rect.Left, rect.Top, 0, 0);
            ele.Width = rect.Width;
            ele.Height = rect.Height;
            ele.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ele.VerticalAlignment = System.Windows.VerticalAlignment.Top;
        }

        /// <summary>
        /// Depth-first search of the visual tree from parent, returning the first match or null. A
        /// child of type T matches when childName is null or empty, or when its Name equals
        /// childName. A child of type T whose name differs is still searched into, as is any child
        /// of another type.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName)
           where T : DependencyObject
        {

            if (parent == null)
            {
                return null;
            }

                T foundChild = null;

                int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

                for (int i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    // If the child is not of the request child type child
                    T childType = child as T;
                    if (childType == null)
                    {
                        // recursively drill down the tree
                        foundChild = FindChild<T>(child, childName);

                        // If the child is found, break so we do not overwrite the found child. 
                        if (foundChild != null)
                        {
                            break;
                        }
                    }
                    else if (!string.IsNullOrEmpty(childName))
                    {
                        var frameworkElement = child as FrameworkElement;
                        // If the child's name is set for search
                        if (frameworkElement != null && frameworkElement.Name == childName)
                        {
                            // if the child's name is of the request name
                            foundChild = (T)child;
                            break;
                        }
                        else
                        {
                            // recursively drill down the tree
                            foundChild = FindChild<T>(child, childName);

                            // If the child is found, break so we do not overwrite the found child. 
                            if (foundChild != null)
                                break;
                        }
                    }
                    else
                    {
                        // child element found.
                        foundChild = (T)child;
                        break;
                    }
                }

                return foundChild;
        }

        /// <summary>
        /// An element counts as visible only if IsVisible is true and its transformed bounds
        /// intersect its container at every level of the Parent chain. The walk ends at the first
        /// parent that is not a FrameworkElement, returning the result reached so far.
        /// </summary>
        public static bool IsUserVisible(this FrameworkElement element)
        {
            if (!element.IsVisible)
                return false;

            var container = element.Parent as FrameworkElement;
            if (container == null) return true;

            // Maps the element's own rectangle into the container's coordinates, so any
            // translation or scaling between the two is taken into account before the overlap
            // test.
            Rect bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
            Rect rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
            var answer = rect.IntersectsWith(bounds);
            if (answer && container.Parent != null && container.Parent is FrameworkElement)
            {
                return IsUserVisible(container.Parent as FrameworkElement);
            }
            return answer;
            
        }
    }
}
