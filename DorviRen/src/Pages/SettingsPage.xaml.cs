/*
 * Settings page that loads its compiled XAML layout and binds it to the settings view model from
 * the app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorviRen.Pages;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.SettingsVM;
        }
    }
}
