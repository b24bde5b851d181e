/*
 * Adds a bindable HorizontalTextAlignment to the date picker. It is kept in a BindableProperty
 * rather than a field, so bindings and styles can set it.
 */
using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// A date picker whose text can be aligned (Android CustomDatePickerRenderer).
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
        #region Public Properties

        /// <summary>
        /// Defaults to TextAlignment.Start, so a picker that never sets it keeps start-aligned
        /// text.
        /// </summary>
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(CustomDatePicker), TextAlignment.Start);

        public TextAlignment HorizontalTextAlignment
        {
            get
            {
                // Reads the value through the bindable property, so a value set by binding or
                // style is returned.
                return (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            }
            set
            {
                SetValue(HorizontalTextAlignmentProperty, value);
            }
        }

        #endregion

        #region Constructors

        public CustomDatePicker()
        {
        }

        #endregion
    }
}
