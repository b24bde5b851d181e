/*
 * Shows a unit settings page built from compiled XAML and bound to the settings view model from
 * the app's locator.
 */
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsUnitsContentPage : BaseContentPage
    {
        #region Constructor

        public SettingsUnitsContentPage()
        {
            InitializeComponent();
            // Binds to the settings view model instance that the app-wide locator returns.
            BindingContext = App.VMLocator.SettingsVM;
        }
        #endregion
    }
}
