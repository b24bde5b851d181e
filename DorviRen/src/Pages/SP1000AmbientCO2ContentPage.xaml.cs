/*
 * Page that loads its compiled XAML layout and binds it to a view model from the app locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP1000AmbientCO2ContentPage : BaseContentPage
    {
        public SP1000AmbientCO2ContentPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so XAML bindings resolve against the view model the
            // locator returns.
            BindingContext = App.VMLocator.SP1000ReadingVM;
        }
    }
}
