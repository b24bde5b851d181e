using Xamarin.Forms;

namespace DorviRen.Resources.CustomRenderers
{
    /// <summary>
    /// A box filled with Color and outlined with Stroke, both with rounded corners (Android
    /// RoundedBoxViewRenderer).
    /// </summary>
    public class RoundedBoxView : BoxView
    {
        #region Public Properties

        /// <summary>
        /// One radius for all four corners; it replaces BoxView's per-corner CornerRadius.
        /// </summary>
        public static new readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(RoundedBoxView), 0.0d);

        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(RoundedBoxView), Color.Transparent);

        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(RoundedBoxView), 0.0d);

        public new double CornerRadius
        {
            get
            {
                return (double)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// The colour of the outline.
        /// </summary>
        public Color Stroke
        {
            get
            {
                return (Color)GetValue(StrokeProperty);
            }
            set
            {
                SetValue(StrokeProperty, value);
            }
        }

        /// <summary>
        /// The width of the outline; the fill is inset by the same amount.
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                return (double)GetValue(StrokeThicknessProperty);
            }
            set
            {
                SetValue(StrokeThicknessProperty, value);
            }
        }

        #endregion

        #region Constructors

        public RoundedBoxView()
        {
        }

        #endregion
    }
}
