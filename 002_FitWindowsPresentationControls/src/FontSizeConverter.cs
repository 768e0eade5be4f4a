namespace Fit.Windows.Presentation.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    
    /// <summary>
    /// FontSizeConverter
    /// </summary>
    public class FontSizeConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// 글꼴의 대문자 높이에 맞춘 글꼴 크기를 반환합니다.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>글꼴 크기</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // 9 is the target cap height. When the value is not a FontFamily, 9 is returned
            // unscaled.
            double originaSize = 9;

            if (value == null)
            {
                return originaSize;
            }

            FontFamily fontFamily = value as FontFamily;
            if (fontFamily != null)
            {
                Typeface typeface = new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                // Divides by the cap height, a fraction of the em size, so capitals come out about
                // 9 units tall in any font. For example, a cap height of 0.7 gives about 12.86.
                return originaSize * (1 / typeface.CapsHeight);
            }

            return originaSize;
        }

        /// <summary>
        /// Converts the backward.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
