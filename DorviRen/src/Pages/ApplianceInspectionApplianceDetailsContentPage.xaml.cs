/*
 * Code-behind for a compiled XAML page: it builds the page's declared controls, then binds them to
 * the appliance inspection view model taken from the app's locator.
 */
using DorviRen.Models;
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Converters;
using Xamarin.Essentials;
using Xamarin.Forms.PancakeView;
using DorviRen.Controls;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplianceInspectionApplianceDetailsContentPage : BaseContentPage
    {
        public ApplianceInspectionApplianceDetailsContentPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the bindings declared in the XAML resolve against
            // this view model.
            this.BindingContext = App.VMLocator.ApplianceInspectionVM;
        }
    }
}
