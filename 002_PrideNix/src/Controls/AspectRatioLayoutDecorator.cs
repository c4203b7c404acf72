/*
 * Sizes its child to the largest rectangle with the given width-to-height ratio that fits the
 * offered space, and centres it there. Measure reports that fitted size. Arrange keeps the whole
 * offered size and only offsets the child inside it. The ratio must be positive and finite.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PrideNix.Controls
{
    /// <summary>
    /// Lays its child out at the largest size of width / height = AspectRatio that fits, centred.
    /// </summary>
    public class AspectRatioLayoutDecorator : Decorator
    {
        public static readonly DependencyProperty AspectRatioProperty = DependencyProperty.Register("AspectRatio", typeof(double),
            typeof(AspectRatioLayoutDecorator), new FrameworkPropertyMetadata(4d / 3d, FrameworkPropertyMetadataOptions.AffectsMeasure),
            v => (double)v > 0 && !double.IsInfinity((double)v));

        public double AspectRatio
        {
            get { return (double)GetValue(AspectRatioProperty); }
            set { SetValue(AspectRatioProperty, value); }
        }

        Size Fit(Size available)
        {
            double w = available.Width, h = available.Height;
            // With no bound in either direction there is nothing to fit, so it asks for no space.
            if (double.IsInfinity(w) && double.IsInfinity(h))
                return new Size(0, 0);
            // If the space is too narrow for the ratio, or its height is unbounded, the width
            // decides. E.g. 400x400 at 4/3 gives 400x300, and 800x300 gives 400x300.
            if (double.IsInfinity(h) || w / h < AspectRatio)
                h = w / AspectRatio;
            else
                w = h * AspectRatio;
            return new Size(w, h);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = Fit(constraint);
            if (Child != null)
                Child.Measure(size);
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size size = Fit(arrangeSize);
            if (Child != null)
                Child.Arrange(new Rect(new Point((arrangeSize.Width - size.Width) / 2, (arrangeSize.Height - size.Height) / 2), size));
            return arrangeSize;
        }
    }
}
