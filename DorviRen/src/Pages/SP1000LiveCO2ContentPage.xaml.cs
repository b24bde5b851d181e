/*
 * Loads the page's compiled XAML layout, then binds its controls to the SP1000 reading view model
 * from the app's locator.
 */
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP1000LiveCO2ContentPage : BaseContentPage
    {
        public SP1000LiveCO2ContentPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.SP1000ReadingVM;
        }
    }
}
