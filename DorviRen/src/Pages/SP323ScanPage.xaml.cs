/*
 * Builds the compiled XAML layout and binds it to a view model taken from the app's locator.
 */
using DorviRen.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP323ScanPage : BaseContentPage
    {
        public SP323ScanPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the bindings declared in XAML already exist and
            // resolve against this view model.
            BindingContext = App.VMLocator.SP323ScanPageVM;
        }
    }
}
