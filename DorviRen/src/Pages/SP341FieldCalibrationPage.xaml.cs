/*
 * Compiled-XAML page that loads its layout, then binds to a view model from the app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP341FieldCalibrationPage : BaseContentPage
    {
        public SP341FieldCalibrationPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, once the XAML elements exist.
            BindingContext = App.VMLocator.SP341FieldCalibrationVM;
        }
    }
}
