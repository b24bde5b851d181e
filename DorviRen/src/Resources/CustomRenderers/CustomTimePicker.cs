/*
 * Gives the time picker the same bindable HorizontalTextAlignment as the date picker. Bindings,
 * styles and the renderer all read one BindableProperty.
 */
using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// A time picker whose text can be aligned (Android CustomTimePickerRenderer).
    /// </summary>
    public class CustomTimePicker : TimePicker
    {
        #region Public Properties

        /// <summary>
        /// Unset pickers fall back to TextAlignment.Start.
        /// </summary>
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(CustomTimePicker), TextAlignment.Start);

        public TextAlignment HorizontalTextAlignment
        {
            get
            {
                // The cast is safe to unbox because the property is created with type
                // TextAlignment and a TextAlignment default.
                return (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            }
            set
            {
                SetValue(HorizontalTextAlignmentProperty, value);
            }
        }

        #endregion

        #region Constructors

        public CustomTimePicker()
        {
        }

        #endregion
    }
}
