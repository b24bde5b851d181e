/*
 * Maps a reading type to a flag for a binding, true when the reading is the final or the
 * difference one.
 */
using System;
using System.Globalization;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// True for the final and the difference readings.
    /// </summary>
    public class FinalOrDiffReadingTypeToBooleanConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other reading type, a null, or a value of another type gives false, so the bound
            // element stays off until a reading type is set.
            return value is LBTREADINGTYPE enumValue && (enumValue == LBTREADINGTYPE.FINAL || enumValue == LBTREADINGTYPE.DIFF);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; writing back throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
