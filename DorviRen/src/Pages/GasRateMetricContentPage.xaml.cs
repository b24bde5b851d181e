/*
 * Creates the compiled XAML page, bound to the app locator's gas rate view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasRateMetricContentPage : BaseContentPage
    {
        public GasRateMetricContentPage()
        {
            InitializeComponent();
            // Child elements declared in the XAML inherit this binding context.
            BindingContext = App.VMLocator.GasRatePageVM;
        }
    }
}
