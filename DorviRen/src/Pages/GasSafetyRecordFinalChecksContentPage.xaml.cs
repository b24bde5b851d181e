/*
 * Builds the compiled XAML page and binds it to the gas safety record view model taken from the
 * app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorviRen.Converters;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasSafetyRecordFinalChecksContentPage : BaseContentPage
    {
        public GasSafetyRecordFinalChecksContentPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so the bindings declared in the XAML read from this
            // view model.
            this.BindingContext = App.VMLocator.GasSafetyRecordVM;
        }
    }
}
