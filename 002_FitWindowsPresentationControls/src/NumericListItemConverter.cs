/*
 * Formats a bound number as text for display, using ConverterParameter as the format string;
 * converting back always throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Resources;
using System.Windows;

namespace Fit.Windows.Presentation.Controls
{
    public class NumericListItemConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or a boxed double NaN becomes an empty string; any other value is unboxed as
            // decimal.
            if (value == null || value.Equals(Double.NaN))
                return string.Empty;
            return ((decimal)value).ToString((String)parameter);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
