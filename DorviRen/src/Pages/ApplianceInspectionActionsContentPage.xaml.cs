/*
 * Builds a XAML-compiled page whose bindings read from the appliance inspection view model held by
 * the app's shared locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InputKit.Shared.Controls;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplianceInspectionActionsContentPage : BaseContentPage
    {
        public ApplianceInspectionActionsContentPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the XAML-built child controls inherit this view
            // model as their binding context.
            BindingContext = App.VMLocator.ApplianceInspectionVM;
        }
    }
}
