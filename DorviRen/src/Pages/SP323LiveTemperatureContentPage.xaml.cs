/*
 * Compiled XAML page whose controls bind to the shared SP323ReadingVM instance from App.VMLocator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP323LiveTemperatureContentPage : BaseContentPage
    {
        public SP323LiveTemperatureContentPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the controls that XAML creates are bound to this
            // view model.
            this.BindingContext = App.VMLocator.SP323ReadingVM;
        }
    }
}
