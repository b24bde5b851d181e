using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// A number to text rounded to at most 7 decimal places, and text back to the number.
    /// </summary>
    public class StringToDouble7DPConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return Math.Round(System.Convert.ToDouble(value, culture), 7).ToString("0.#######", culture);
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
