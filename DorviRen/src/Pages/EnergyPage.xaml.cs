/*
 * Builds the energy page from its compiled XAML and binds it to the locator's energy view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnergyPage : BaseContentPage
    {
        public EnergyPage()
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML-declared bindings resolve against this
            // view model.
            BindingContext = App.VMLocator.EnergyPageVM;
        }
    }
}
