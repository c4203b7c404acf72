/*
 * Returns a border thickness of 10% of the bound width, so a width of 40 gives 4; ConvertBack
 * throws, so bindings work one way only.
 */
namespace LedControl.Converters
{
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Converts the Control.Width to a BorderThickness
    /// </summary>
    class WidthToBorderThickConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double, or the cast throws.
            return ((double)value * 10) / 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
