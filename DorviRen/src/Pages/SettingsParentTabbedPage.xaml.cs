/*
 * Builds the XAML-defined tabbed settings page and binds it to the settings view model taken from
 * the app's locator.
 */
using DorviRen.Resources;
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsParentTabbedPage : BaseTabbedPage
    {
        public SettingsParentTabbedPage()
        {
            InitializeComponent();

            // Child tabs inherit this binding context unless they set their own.
            BindingContext = App.VMLocator.SettingsVM;
        }
    }
}
