using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// A count that starts at 1 (minutes in a "1 min" .. "60 mins" list) to the index of its item,
    /// one less, and an index back to the count.
    /// </summary>
    public class DropDownIndexToPlusOneInt : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToInt32(value, CultureInfo.InvariantCulture) - 1;
        }

        /// <summary>
        /// No selection (-1) leaves the bound count as it is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int iIndex = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);

            if (iIndex < 0)
            {
                return Binding.DoNothing;
            }

            return iIndex + 1;
        }

        #endregion
    }
}
