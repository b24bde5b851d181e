/*
 * Builds the calibration settings page from its compiled XAML and binds it to the settings view
 * model from App.VMLocator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsCalibrationContentPage : BaseContentPage
    {
        public SettingsCalibrationContentPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.SettingsVM;
        }
    }
}
