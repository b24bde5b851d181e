using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// Turns an enum value into the index of its item in a list of the enum's members, and an index
    /// back into the value. The pickers list the members in value order from 0, so the index is the
    /// enum's number; a value of -1 (NOTSET in some enums) is no selection.
    /// </summary>
    public class EnumToIntConverter<T> : IValueConverter where T : struct, Enum
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return -1;
            }

            return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// An index that is no member of the enum (a picker with nothing selected, for one) leaves
        /// the bound value as it is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            int iIndex = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);

            if (!Enum.IsDefined(typeof(T), iIndex))
            {
                return Binding.DoNothing;
            }

            return (T)Enum.ToObject(typeof(T), iIndex);
        }

        #endregion
    }
}
