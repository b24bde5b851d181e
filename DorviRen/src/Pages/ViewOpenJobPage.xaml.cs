/*
 * Builds the compiled XAML page, then binds it to the open-job view model taken from the app's
 * view-model locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.ViewModels;
using Rg.Plugins.Popup.Services;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewOpenJobPage : BaseContentPage
    {
        public ViewOpenJobPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.ViewOpenJobVM;
        }
    }
}
