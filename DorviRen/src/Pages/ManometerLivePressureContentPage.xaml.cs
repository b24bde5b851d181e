/*
 * Compiled XAML page for live manometer pressure, whose bindings read from the manometer reading
 * view model exposed by the app's view model locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManometerLivePressureContentPage : BaseContentPage
    {
        public ManometerLivePressureContentPage()
        {
            InitializeComponent();
            this.BindingContext = App.VMLocator.ManometerReadingVM;
        }
    }
}
