/*
 * Builds this page's compiled XAML layout, then binds it to the settings view model that
 * App.VMLocator exposes.
 */
using DorviRen.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsJobManagementContentPage : BaseContentPage
    {
        public SettingsJobManagementContentPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.SettingsVM;
        }
    }
}
