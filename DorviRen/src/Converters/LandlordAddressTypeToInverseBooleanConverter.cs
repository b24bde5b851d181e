using System;
using System.Globalization;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// True when the landlord's address differs from the customer's, so the fields for it show.
    /// </summary>
    public class LandlordAddressTypeToInverseBooleanConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is LANDLORDSADDRESSTYPE enumValue && enumValue != LANDLORDSADDRESSTYPE.SAMEASCUSOMTER;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
