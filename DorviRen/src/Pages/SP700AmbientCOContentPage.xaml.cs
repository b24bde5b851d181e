/*
 * Compiled XAML page whose bindings use the shared SP700 reading view model from the app locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP700AmbientCOContentPage : BaseContentPage
    {
        public SP700AmbientCOContentPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the elements built from XAML inherit this context.
            BindingContext = App.VMLocator.SP700ReadingVM;
        }
    }
}
