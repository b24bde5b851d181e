/*
 * Builds a compiled XAML page bound to a reading view model shared through the app's locator.
 */
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP700LiveCOContentPage : BaseContentPage
    {
        public SP700LiveCOContentPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the bindings created from the XAML pick up this
            // view model.
            BindingContext = App.VMLocator.SP700ReadingVM;
        }
    }
}
