// Stands in for the ScrollAnimateBehavior sample (not to be had): a ScrollViewer with IsEnabled
// set scrolls PointsToScroll per mouse-wheel notch, animated over TimeDuration; AnimateScroll
// animates to an offset. ScrollFinished is raised when an animation ends.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ScrollAnimateBehavior.AttachedBehaviors
{
    public static class ScrollAnimationBehavior
    {
        public static event Action<ScrollViewer> ScrollFinished;

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ScrollAnimationBehavior),
            new PropertyMetadata(false, OnIsEnabledChanged));

        public static readonly DependencyProperty TimeDurationProperty = DependencyProperty.RegisterAttached("TimeDuration", typeof(TimeSpan), typeof(ScrollAnimationBehavior),
            new PropertyMetadata(TimeSpan.FromMilliseconds(200)));

        public static readonly DependencyProperty PointsToScrollProperty = DependencyProperty.RegisterAttached("PointsToScroll", typeof(double), typeof(ScrollAnimationBehavior),
            new PropertyMetadata(10d));

        /// <summary>What the animation drives; each change scrolls the viewer there.</summary>
        static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(ScrollAnimationBehavior),
            new PropertyMetadata(0d, (d, e) => ((ScrollViewer)d).ScrollToVerticalOffset((double)e.NewValue)));

        public static void SetIsEnabled(ScrollViewer viewer, bool value) { viewer.SetValue(IsEnabledProperty, value); }
        public static void SetTimeDuration(ScrollViewer viewer, TimeSpan value) { viewer.SetValue(TimeDurationProperty, value); }
        public static TimeSpan GetTimeDuration(ScrollViewer viewer) { return (TimeSpan)viewer.GetValue(TimeDurationProperty); }
        public static void SetPointsToScroll(ScrollViewer viewer, double value) { viewer.SetValue(PointsToScrollProperty, value); }
        public static double GetPointsToScroll(ScrollViewer viewer) { return (double)viewer.GetValue(PointsToScrollProperty); }

        public static void AnimateScroll(ScrollViewer viewer, double toVerticalOffset)
        {
            double to = Math.Max(0, Math.Min(viewer.ScrollableHeight, toVerticalOffset));
            var anim = new DoubleAnimation(viewer.VerticalOffset, to, new Duration(GetTimeDuration(viewer)))
            {
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };
            anim.Completed += (s, e) =>
            {
                if (ScrollFinished != null) ScrollFinished(viewer);
            };
            viewer.BeginAnimation(VerticalOffsetProperty, anim);
        }

        static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = d as ScrollViewer;
            if (viewer == null) return;
            if ((bool)e.NewValue) viewer.PreviewMouseWheel += OnWheel;
            else viewer.PreviewMouseWheel -= OnWheel;
        }

        static void OnWheel(object sender, MouseWheelEventArgs e)
        {
            var viewer = (ScrollViewer)sender;
            AnimateScroll(viewer, viewer.VerticalOffset - Math.Sign(e.Delta) * GetPointsToScroll(viewer));
            e.Handled = true;
        }
    }
}
