/*
 * Builds the tabbed page, binds it to the shared reading view model, then passes the page to that
 * view model so it can set up the tabs.
 */
using Xamarin.Forms.Xaml;

using DorviRen.ViewModels;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP597ParentTabbedPage : BaseTabbedPage
    {
        public SP597ParentTabbedPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.SP597ReadingVM;

            // Assigned before InitialiseTabbedPages so the view model already holds this page when
            // that call runs.
            App.VMLocator.SP597ReadingVM.tabbedPages = this;
            App.VMLocator.SP597ReadingVM.InitialiseTabbedPages();
        }
    }
}
