using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// A label whose text the Android OBDELIALabelRenderer fits into its width on the given number
    /// of lines, shrinking the font size as needed.
    /// </summary>
    public class OBDELIALabel : Label
    {
        #region Public Properties

        public static readonly BindableProperty LinesProperty =
            BindableProperty.Create(nameof(Lines), typeof(int), typeof(OBDELIALabel), 1);

        public int Lines
        {
            get
            {
                return (int)GetValue(LinesProperty);
            }
            set
            {
                SetValue(LinesProperty, value);
            }
        }

        #endregion

        #region Constructors

        public OBDELIALabel()
        {
        }

        #endregion
    }
}
