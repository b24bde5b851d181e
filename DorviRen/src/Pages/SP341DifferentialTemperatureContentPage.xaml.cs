/*
 * Page code-behind that loads its compiled XAML layout, then binds it to a view model from the app
 * locator.
 */
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP341DifferentialTemperatureContentPage : BaseContentPage
    {
        public SP341DifferentialTemperatureContentPage()
        {
            InitializeComponent();
            // XAML bindings on this page resolve against whatever view model this property
            // returns.
            BindingContext = App.VMLocator.SP341ReadingVM;
        }
    }
}
