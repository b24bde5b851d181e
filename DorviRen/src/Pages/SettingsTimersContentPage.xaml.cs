/*
 * Builds a page from its compiled XAML and binds it to the settings view model held by the app's
 * locator.
 */
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsTimersContentPage : BaseContentPage
    {
        public SettingsTimersContentPage()
        {
            InitializeComponent();
            // XAML bindings without their own source resolve against this view model.
            BindingContext = App.VMLocator.SettingsVM;
        }
    }
}
