using System;
using System.Globalization;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// True once operating pressure or heat input has been chosen, so the field for the reading shows.
    /// </summary>
    public class OperatingPressureOrHeatInputToBoolConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is OPERATINGPRESSUREORHEATINPUT enumValue && enumValue != OPERATINGPRESSUREORHEATINPUT.NOTSET;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
