using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// A number to the text of an entry and typed text back to the number. Text that is no number
    /// (empty, or a lone minus sign while typing) leaves the number as it is.
    /// </summary>
    public class StringToDoubleConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return System.Convert.ToDouble(value, culture).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (double.TryParse(value as string, NumberStyles.Float, culture, out double dValue))
            {
                return dValue;
            }

            return Binding.DoNothing;
        }

        #endregion
    }
}
