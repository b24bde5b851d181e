/*
 * Builds the page from its compiled XAML, then binds its controls to the settings view model taken
 * from the app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsAlertLevelsContentPage : BaseContentPage
    {
        public SettingsAlertLevelsContentPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.SettingsVM;
        }
    }
}
