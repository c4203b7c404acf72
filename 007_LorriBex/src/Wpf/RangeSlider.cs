/*
 * Lays out a track, a highlighted range bar and three thumbs on a canvas, and keeps three values
 * between Minimum and Maximum. Dragging a thumb turns its pixel movement into value units and
 * assigns through the value property, which clamps, stores, repositions every part and raises the
 * matching event. A size change re-runs the layout, and changing a bound also reclamps all three
 * values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorriBex
{
    /// <summary>
    /// Slider with three thumbs between Minimum and Maximum: LowerValue and UpperValue bound a
    /// range (lower never above upper) and MiddleValue marks a position such as a playhead.
    /// </summary>
    public class RangeSlider : Canvas
    {
        const double ThumbWidth = 10;
        readonly Rectangle track = new Rectangle { Height = 4, Fill = Brushes.Gray };
        readonly Rectangle range = new Rectangle { Height = 6, Fill = new SolidColorBrush(Color.FromRgb(30, 144, 255)) };
        readonly Thumb lowerThumb = new Thumb { Width = ThumbWidth, Height = 18 };
        readonly Thumb upperThumb = new Thumb { Width = ThumbWidth, Height = 18 };
        readonly Thumb middleThumb = new Thumb { Width = 4, Height = 24, Background = Brushes.Red };
        /// <summary>
        /// Defaults give a 0 to 10 scale with the range covering all of it.
        /// </summary>
        double minimum, maximum = 10, lowerValue, middleValue, upperValue = 10;

        public event RoutedPropertyChangedEventHandler<double> LowerValueChanged;
        public event RoutedPropertyChangedEventHandler<double> MiddleValueChanged;
        public event RoutedPropertyChangedEventHandler<double> UpperValueChanged;

        public RangeSlider()
        {
            Height = 24;
            foreach (UIElement el in new UIElement[] { track, range, lowerThumb, upperThumb, middleThumb })
                Children.Add(el);
            // Drags go through the setters, so a thumb cannot be pulled past its clamp limits.
            lowerThumb.DragDelta += (s, e) => LowerValue += ValuePerUnit * e.HorizontalChange;
            upperThumb.DragDelta += (s, e) => UpperValue += ValuePerUnit * e.HorizontalChange;
            middleThumb.DragDelta += (s, e) => MiddleValue += ValuePerUnit * e.HorizontalChange;
            SizeChanged += (s, e) => PlaceParts();
        }

        public double Minimum
        {
            get { return minimum; }
            set { minimum = value; Reclamp(); }
        }

        public double Maximum
        {
            get { return maximum; }
            set { maximum = value; Reclamp(); }
        }

        public double LowerValue
        {
            get { return lowerValue; }
            // Lower is held in [minimum, upperValue] and upper in [lowerValue, maximum], which
            // keeps lower at or below upper.
            set { Change(ref lowerValue, Clamp(value, minimum, upperValue), LowerValueChanged); }
        }

        public double UpperValue
        {
            get { return upperValue; }
            set { Change(ref upperValue, Clamp(value, lowerValue, maximum), UpperValueChanged); }
        }

        public double MiddleValue
        {
            get { return middleValue; }
            set { Change(ref middleValue, Clamp(value, minimum, maximum), MiddleValueChanged); }
        }

        /// <summary>
        /// Thumb left edges run from 0 to Usable, so every thumb stays inside the control; the
        /// floor of 1 avoids a zero divisor before layout.
        /// </summary>
        double Usable { get { return Math.Max(1, ActualWidth - ThumbWidth); } }

        /// <summary>
        /// Example: Minimum 0, Maximum 10, width 210 give Usable 200, so 0.05 per pixel and a 40
        /// pixel drag adds 2.
        /// </summary>
        double ValuePerUnit { get { return (maximum - minimum) / Usable; } }

        static double Clamp(double v, double lo, double hi)
        {
            return Math.Max(lo, Math.Min(hi, v));
        }

        void Reclamp()
        {
            // Lower is capped at the new maximum first so upper's clamp has a valid floor: lower
            // 8, upper 9 and Maximum cut to 6 give lower 6, then upper 6.
            LowerValue = Math.Min(lowerValue, maximum);
            UpperValue = upperValue;
            MiddleValue = middleValue;
            PlaceParts();
        }

        void Change(ref double field, double value, RoutedPropertyChangedEventHandler<double> changed)
        {
            double old = field;
            // An unchanged value neither re-lays out nor raises an event, so Reclamp's
            // reassignments stay quiet.
            if (old == value) return;
            field = value;
            PlaceParts();
            if (changed != null) changed(this, new RoutedPropertyChangedEventArgs<double>(old, value));
        }

        double X(double v)
        {
            // Maps a value to a left offset in 0..Usable; an empty or inverted scale puts every
            // part at the left.
            return maximum > minimum ? (v - minimum) / (maximum - minimum) * Usable : 0;
        }

        void PlaceParts()
        {
            // Before the first layout ActualHeight is 0, so the Height set in the constructor is
            // used.
            double h = ActualHeight > 0 ? ActualHeight : Height;
            track.Width = Usable;
            SetLeft(track, ThumbWidth / 2);
            SetTop(track, (h - track.Height) / 2);
            // The bar is shifted by half a thumb so it spans from thumb centre to thumb centre.
            range.Width = Math.Max(0, X(upperValue) - X(lowerValue));
            SetLeft(range, X(lowerValue) + ThumbWidth / 2);
            SetTop(range, (h - range.Height) / 2);
            SetLeft(lowerThumb, X(lowerValue));
            SetLeft(upperThumb, X(upperValue));
            // The narrower middle thumb is moved right by (10 - 4) / 2 = 3 to share the other
            // thumbs' centre.
            SetLeft(middleThumb, X(middleValue) + (ThumbWidth - middleThumb.Width) / 2);
            foreach (Thumb t in new[] { lowerThumb, upperThumb, middleThumb })
                SetTop(t, (h - t.Height) / 2);
        }
    }
}
