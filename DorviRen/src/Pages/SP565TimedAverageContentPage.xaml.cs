/*
 * Builds a compiled-XAML page and binds it to the shared SP565ReadingVM instance held by the app's
 * view-model locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Segmented.Control;
using DorviRen.ViewModels;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP565TimedAverageContentPage : BaseContentPage
    {
        public SP565TimedAverageContentPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            BindingContext = App.VMLocator.SP565ReadingVM;
        }
    }
}
