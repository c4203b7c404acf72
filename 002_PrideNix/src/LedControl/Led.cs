namespace LedControl
{
    using System.Windows;
    using System.Windows.Media;
    using LedControl.Converters;

    /// <summary>
    /// A round lamp: green when IsActive is true, red when false, grey when null (off). Its rim is
    /// as thick as WidthToBorderThickConverter gives for its width.
    /// </summary>
    public class Led : FrameworkElement
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool?), typeof(Led),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool? IsActive
        {
            get { return (bool?)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            double rim = (double)new WidthToBorderThickConverter().Convert(ActualWidth, typeof(double), null, null);
            Brush fill = IsActive == null ? Brushes.DimGray : IsActive.Value ? Brushes.LimeGreen : Brushes.Red;
            dc.DrawEllipse(fill, new Pen(Brushes.Black, rim), new Point(ActualWidth / 2, ActualHeight / 2),
                (ActualWidth - rim) / 2, (ActualHeight - rim) / 2);
        }
    }
}
