/*
 * Negates a bound flag in both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// True to false and false to true, both ways.
    /// </summary>
    public class InverseBooleanValueConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value counts as false, so it gives true.
            return !(value is bool bValue && bValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same rule back: a true from the view stores false, and anything else stores true.
            return !(value is bool bValue && bValue);
        }

        #endregion
    }
}
