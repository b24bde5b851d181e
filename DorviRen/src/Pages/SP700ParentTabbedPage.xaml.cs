/*
 * Builds the tabbed page, binds it to the shared reading view model, gives that view model this
 * page, then asks it to set up the tabs.
 */
using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP700ParentTabbedPage : BaseTabbedPage
    {
        public SP700ParentTabbedPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.SP700ReadingVM;

            // The page is assigned before InitialiseTabbedPages is called.
            App.VMLocator.SP700ReadingVM.tabbedPages = this;

            App.VMLocator.SP700ReadingVM.InitialiseTabbedPages();
        }
    }
}
