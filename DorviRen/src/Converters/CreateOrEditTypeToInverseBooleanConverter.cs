using System;
using System.Globalization;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// False when a job is being created, true when it is being edited.
    /// </summary>
    public class CreateOrEditTypeToInverseBooleanConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is CREATEOREDITTYPE enumValue && enumValue != CREATEOREDITTYPE.CREATE;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
