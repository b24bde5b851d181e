/*
 * Code-behind for a build-time-compiled XAML page whose bindings resolve against the GasRatePageVM
 * view model taken from App.VMLocator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GasRateMetricContentPage2 : BaseContentPage
    {
        public GasRateMetricContentPage2()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.GasRatePageVM;
        }
    }
}
