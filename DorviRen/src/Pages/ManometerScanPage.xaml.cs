/*
 * Builds the compiled XAML page, then binds it to a view model taken from the app-wide locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManometerScanPage : BaseContentPage
    {
        public ManometerScanPage()
        {
            InitializeComponent();
			// Set after InitializeComponent so the XAML-created child controls exist and inherit
			// this context.
			BindingContext = App.VMLocator.ManometerScanPageVM;
        }
    }
}
