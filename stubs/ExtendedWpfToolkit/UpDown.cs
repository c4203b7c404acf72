// Stands in for the Extended WPF Toolkit's IntegerUpDown and DoubleUpDown (not served here):
// a number box with spin buttons, Up/Down keys and the mouse wheel, kept within Minimum..Maximum.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public abstract class UpDownBase<T> : Grid where T : struct, IComparable<T>
    {
        readonly TextBox box = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Minimum and Maximum are plain fields here, so they cannot be bound or styled, unlike the
        /// toolkit's dependency properties; setting them re-coerces Value into range.
        /// </summary>
        T minimum, maximum;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).OnValueChanged(e), (d, v) => v == null ? null : (object)((UpDownBase<T>)d).Clamp((T)v)));

        /// <summary>Old and new values are the boxed T? values.</summary>
        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        protected UpDownBase(T minimum, T maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
            ColumnDefinitions.Add(new ColumnDefinition());
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var spin = new UniformGrid { Columns = 1 };
            spin.Children.Add(SpinButton("\u25B2", 1));
            spin.Children.Add(SpinButton("\u25BC", -1));
            SetColumn(spin, 1);
            Children.Add(box);
            Children.Add(spin);
            box.LostFocus += (s, e) => Commit();
            box.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter) Commit();
                else if (e.Key == Key.Up) Spin(1);
                else if (e.Key == Key.Down) Spin(-1);
                else return;
                e.Handled = true;
            };
            box.MouseWheel += (s, e) =>
            {
                if (!box.IsKeyboardFocusWithin) return;
                Spin(Math.Sign(e.Delta));
                e.Handled = true;
            };
        }

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T Minimum
        {
            get { return minimum; }
            set { minimum = value; CoerceValue(ValueProperty); }
        }

        public T Maximum
        {
            get { return maximum; }
            set { maximum = value; CoerceValue(ValueProperty); }
        }

        /// <summary>The typed text; setting it parses it into Value.</summary>
        public string Text
        {
            get { return box.Text; }
            set { box.Text = value; Commit(); }
        }

        protected abstract bool TryParse(string text, out T value);

        /// <summary>
        /// Each spin moves by exactly one, because this stub has no Increment property, unlike the
        /// toolkit, whose step is set through Increment.
        /// </summary>
        protected abstract T Step(T value, int direction);

        RepeatButton SpinButton(string glyph, int direction)
        {
            var b = new RepeatButton { Content = glyph, FontSize = 7, Padding = new Thickness(3, 0, 3, 0), Focusable = false };
            b.Click += (s, e) => Spin(direction);
            return b;
        }

        void Spin(int direction)
        {
            Commit();
            Value = Clamp(Value.HasValue ? Step(Value.Value, direction) : default(T));
        }

        /// <summary>Blank text clears Value; text that does not parse is replaced by the current value.</summary>
        void Commit()
        {
            T v;
            if (string.IsNullOrWhiteSpace(box.Text)) Value = null;
            else if (TryParse(box.Text.Trim(), out v)) Value = v;
            ShowValue();
        }

        void ShowValue()
        {
            // The value is shown with the default ToString of the current culture, because this
            // stub has no FormatString, unlike the toolkit.
            box.Text = Value.HasValue ? Convert.ToString(Value.Value, CultureInfo.CurrentCulture) : "";
        }

        T Clamp(T v)
        {
            return v.CompareTo(minimum) < 0 ? minimum : v.CompareTo(maximum) > 0 ? maximum : v;
        }

        void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
            ShowValue();
            if (ValueChanged != null) ValueChanged(this, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue));
        }
    }

    public class IntegerUpDown : UpDownBase<int>
    {
        public IntegerUpDown() : base(int.MinValue, int.MaxValue) { }

        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }

        protected override int Step(int value, int direction)
        {
            long v = (long)value + direction;
            return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, v));
        }
    }

    public class DoubleUpDown : UpDownBase<double>
    {
        public DoubleUpDown() : base(double.MinValue, double.MaxValue) { }

        protected override bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        protected override double Step(double value, int direction)
        {
            return value + direction;
        }
    }
}
