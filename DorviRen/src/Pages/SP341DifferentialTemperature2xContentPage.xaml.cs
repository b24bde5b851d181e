/*
 * Displays a XAML-compiled Xamarin.Forms page whose bindings take their data from the SP341
 * reading view model supplied by the app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP341DifferentialTemperature2xContentPage : BaseContentPage
    {
        public SP341DifferentialTemperature2xContentPage ()
        {
            InitializeComponent();

            // The XAML's bindings resolve their paths against this view model.
            BindingContext = App.VMLocator.SP341ReadingVM;
        }

    }
}
