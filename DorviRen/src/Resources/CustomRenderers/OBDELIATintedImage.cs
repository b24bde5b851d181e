using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// An image whose opaque parts are drawn in one colour, the app's theme colour where the pages
    /// use it.
    /// </summary>
    public class OBDELIATintedImage : Image
    {
        #region Public Properties

        /// <summary>
        /// The colour the image is drawn in; Color.Default leaves the image as it is.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(OBDELIATintedImage), Color.Default);

        public Color TintColor
        {
            get
            {
                return (Color)GetValue(TintColorProperty);
            }
            set
            {
                SetValue(TintColorProperty, value);
            }
        }

        #endregion

        #region Constructors

        public OBDELIATintedImage()
        {
        }

        #endregion
    }
}
