/*
 * Wraps bound HTML text in a source object for a web view, and unwraps it when the binding writes
 * back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DorviRen.Converters
{
    /// <summary>
    /// An HTML string to the source a web view shows.
    /// </summary>
    public class HtmlSourceConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value becomes an empty page rather than a source with null
            // Html.
            return new HtmlWebViewSource
            {
                Html = value as string ?? string.Empty
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than an HTML source gives null.
            return (value as HtmlWebViewSource)?.Html;
        }

        #endregion
    }
}
