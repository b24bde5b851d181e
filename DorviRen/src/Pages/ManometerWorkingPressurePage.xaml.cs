/*
 * Compiled XAML page whose bindings draw their values from the manometer reading view model that
 * the app-level locator exposes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.ViewModels;
using DorviRen.Resources.CustomRenderers;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManometerWorkingPressureContentPage : BaseContentPage
    {
        public ManometerWorkingPressureContentPage()
        {
            InitializeComponent();
            // Every binding declared in this page's XAML without its own source resolves against
            // this view model.
            BindingContext = App.VMLocator.ManometerReadingVM;
        }
    }
}
