using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// A whole number to the text of an entry and typed text back to the number. Text that is no
    /// whole number leaves the number as it is.
    /// </summary>
    public class StringToIntConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return System.Convert.ToInt32(value, culture).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (int.TryParse(value as string, NumberStyles.Integer, culture, out int iValue))
            {
                return iValue;
            }

            return Binding.DoNothing;
        }

        #endregion
    }
}
