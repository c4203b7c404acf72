/*
 * Keeps a private flag recording whether this control's chain of Parent links reaches a Window,
 * and recomputes it on Loaded, on Unloaded and whenever the visual parent changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls
{
    public class UserTabControl : UserControl
    {
        /// <summary>
        /// True only while some ancestor reached through Parent is a Window; false whenever the
        /// control has no Parent.
        /// </summary>
        private bool visible;

        public UserTabControl()
        {
            this.Loaded += UserTabControl_Loaded;
            this.Unloaded += UserTabControl_Unloaded;
        }

        private void UserTabControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.updateVisible();
        }

        private void UserTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.updateVisible();
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // Parent is the logical parent, so the flag reflects the logical tree at the moment
            // the visual parent changes.
            this.updateVisible();
            base.OnVisualParentChanged(oldParent);
        }

        private void updateVisible()
        {
            if (this.Parent == null)
            {
                this.visible = false;
            }
            if (this.Parent != null)
            {
                this.visible = isTopParentWindow(this);
            }
        }

        /// <summary>
        /// Recurses up one Parent per call and stops at the first Window or at a null Parent; each
        /// parent along the way must be a FrameworkElement for the cast to succeed.
        /// </summary>
        private bool isTopParentWindow(FrameworkElement doj)
        {
            if (doj.Parent != null)
            {
                if (doj.Parent is Window) { return true; }
                return isTopParentWindow((FrameworkElement)doj.Parent);
            }
            return false;
        }
    }
}
