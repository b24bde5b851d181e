/*
 * Builds the XAML-compiled page and binds it to a view model taken from the app's locator.
 */
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoolAndHeatEnthalpyContentPage : BaseContentPage
    {
        public CoolAndHeatEnthalpyContentPage()
        {
            InitializeComponent();
            // Elements created by InitializeComponent above inherit this binding context.
            this.BindingContext = App.VMLocator.RefrigerationCoolAndHeatPageVM;
        }
    }
}
