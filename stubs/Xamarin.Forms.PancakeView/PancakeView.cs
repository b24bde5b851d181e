// Stand-in for the Xamarin.Forms.PancakeView package (not served here): only the members DorviRen's XAML sets.
namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// A ContentView with rounded corners, a border and an optional shadow. The XAML sets
    /// CornerRadius (one value or four, e.g. "0,0,50,50"), HasShadow and BorderThickness;
    /// the rest (BackgroundColor, Padding, Content...) is ContentView's own. Drawing them is
    /// the renderer's part, so here they are kept for whoever draws or reads the view.
    /// </summary>
    public class PancakeView : ContentView
    {
        #region Bindable properties
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(PancakeView), false);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(float), typeof(PancakeView), 0f);
        #endregion

        #region Properties
        /// <summary>
        /// Radius of each corner (top left, top right, bottom left, bottom right).
        /// </summary>
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// True when the view casts a shadow.
        /// </summary>
        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        /// <summary>
        /// Width of the border line; 0 draws no border.
        /// </summary>
        public float BorderThickness
        {
            get => (float)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }
        #endregion
    }
}
