/*
 * Page that builds its compiled XAML layout, then binds its controls to the SP323 reading view
 * model from the app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP323DifferentialTemperature2xContentPage : BaseContentPage
    {
        public SP323DifferentialTemperature2xContentPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.SP323ReadingVM;
        }
    }
}
