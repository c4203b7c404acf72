// Stands in for the Extended WPF Toolkit's ColorPicker (not served here): a button showing the
// selected colour that drops down the named colours and a row of standard colours to pick from.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Unlike the toolkit's ColorPicker, which is a Control with its own IsOpen property, this stub
    /// opens its popup through the ToggleButton's IsChecked; it also has no recent colours and no
    /// advanced colour canvas.
    /// </summary>
    public class ColorPicker : ToggleButton
    {
        static readonly Color[] standardColors =
        {
            Colors.Transparent, Colors.White, Colors.Gray, Colors.Black, Colors.Red,
            Colors.Orange, Colors.Yellow, Colors.Green, Colors.Blue, Colors.Purple
        };

        readonly Rectangle swatch = new Rectangle { Height = 14, MinWidth = 24, Stroke = Brushes.Black, StrokeThickness = 0.5 };
        readonly TextBlock availableHeader = new TextBlock { Text = "Available Colors", Margin = new Thickness(2) };
        readonly TextBlock standardHeader = new TextBlock { Text = "Standard Colors", Margin = new Thickness(2) };

        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorPicker)d).OnSelectedColorChanged(e)));

        /// <summary>
        /// In the toolkit, SelectedColorChanged is a routed event that bubbles; here it is a plain
        /// CLR event raised only on this control.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged;

        public ColorPicker()
        {
            Content = swatch;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            var named = typeof(Colors).GetProperties().Select(p => (Color)p.GetValue(null, null)).Where(c => c.A == 255);
            var panel = new StackPanel { Background = Brushes.White, Width = 200 };
            panel.Children.Add(availableHeader);
            panel.Children.Add(Swatches(named));
            panel.Children.Add(standardHeader);
            panel.Children.Add(Swatches(standardColors));
            var popup = new Popup { PlacementTarget = this, StaysOpen = false, Child = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel } };
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = this, Mode = BindingMode.TwoWay });
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public string AvailableColorsHeader
        {
            get { return availableHeader.Text; }
            set { availableHeader.Text = value; }
        }

        public string StandardColorsHeader
        {
            get { return standardHeader.Text; }
            set { standardHeader.Text = value; }
        }

        WrapPanel Swatches(System.Collections.Generic.IEnumerable<Color> colors)
        {
            var wrap = new WrapPanel { Margin = new Thickness(2) };
            foreach (Color c in colors)
            {
                var b = new Border { Width = 16, Height = 16, Margin = new Thickness(1), BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Background = new SolidColorBrush(c), ToolTip = c.ToString() };
                b.MouseLeftButtonUp += (s, e) =>
                {
                    SelectedColor = c;
                    IsChecked = false;
                };
                wrap.Children.Add(b);
            }
            return wrap;
        }

        void OnSelectedColorChanged(DependencyPropertyChangedEventArgs e)
        {
            var c = (Color?)e.NewValue;
            swatch.Fill = c.HasValue ? new SolidColorBrush(c.Value) : null;
            if (SelectedColorChanged != null)
                SelectedColorChanged(this, new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, c));
        }
    }
}
