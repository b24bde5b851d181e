/*
 * Builds the compiled XAML layout for this page and binds it to a view model taken from the app's
 * shared locator.
 */
using DorviRen.Resources.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectableScanPage : BaseContentPage
    {
        public SelectableScanPage()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the XAML bindings attach to existing
            // controls.
            BindingContext = App.VMLocator.SelectableScanPageVM;
        }
    }
}
