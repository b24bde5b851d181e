using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// A picker drawn with a border and a drop-down image on its right (Android
    /// CustomPickerRenderer).
    /// </summary>
    public class CustomPicker : Picker
    {
        #region Public Properties

        /// <summary>
        /// Name of the drawable shown at the right of the picker, such as "ic_arrow_drop_down";
        /// none when empty.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(CustomPicker), string.Empty);

        public string Image
        {
            get
            {
                return (string)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        #endregion

        #region Constructors

        public CustomPicker()
        {
        }

        #endregion
    }
}
