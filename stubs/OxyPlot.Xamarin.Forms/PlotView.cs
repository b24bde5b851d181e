// Stand-in for the OxyPlot.Xamarin.Forms package (not served here): only the members DorviRen calls.
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    /// <summary>
    /// A view that shows an OxyPlot <see cref="PlotModel"/>. Drawing it is a renderer's work;
    /// here the view holds the model it is bound to.
    /// </summary>
    public class PlotView : View
    {
        #region Bindable Properties

        public static readonly BindableProperty ModelProperty =
            BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView), null);

        #endregion

        #region Public Properties

        /// <summary>
        /// The plot shown.
        /// </summary>
        public PlotModel Model
        {
            get
            {
                return (PlotModel)GetValue(ModelProperty);
            }
            set
            {
                SetValue(ModelProperty, value);
            }
        }

        #endregion
    }
}
