// Stands in for the Extended WPF Toolkit's WatermarkTextBox (not served here): a TextBox that
// shows its Watermark in grey while it is empty and has no keyboard focus.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(object), typeof(WatermarkTextBox),
            new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).adorner.InvalidateVisual()));

        readonly WatermarkAdorner adorner;

        public WatermarkTextBox()
        {
            adorner = new WatermarkAdorner(this);
            Loaded += (s, e) =>
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null && VisualTreeHelper.GetParent(adorner) == null) layer.Add(adorner);
            };
            TextChanged += (s, e) => adorner.InvalidateVisual();
            GotKeyboardFocus += (s, e) => adorner.InvalidateVisual();
            LostKeyboardFocus += (s, e) => adorner.InvalidateVisual();
        }

        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        sealed class WatermarkAdorner : Adorner
        {
            public WatermarkAdorner(WatermarkTextBox box) : base(box)
            {
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext dc)
            {
                var box = (WatermarkTextBox)AdornedElement;
                if (box.Watermark == null || box.Text.Length > 0 || box.IsKeyboardFocused) return;
                // The watermark is drawn as text from ToString, so a control or a
                // WatermarkTemplate given to this stub is not shown as content, unlike the
                // toolkit, which presents Watermark through a template.
                var text = new FormattedText(box.Watermark.ToString(), CultureInfo.CurrentCulture, box.FlowDirection,
                    new Typeface(box.FontFamily, FontStyles.Italic, box.FontWeight, box.FontStretch), box.FontSize, Brushes.Gray,
                    VisualTreeHelper.GetDpi(this).PixelsPerDip);
                text.MaxTextWidth = System.Math.Max(1, box.ActualWidth - 6);
                dc.DrawText(text, new Point(box.BorderThickness.Left + box.Padding.Left + 3, box.BorderThickness.Top + box.Padding.Top + 1));
            }
        }
    }
}
