/*
 * Creates the pipe sizing tabbed page and wires it to the shared view model held by App.VMLocator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PipeSizingParentTabbedPage : BaseTabbedPage
    {
        public PipeSizingParentTabbedPage()
        {
            InitializeComponent();
            this.BindingContext = App.VMLocator.PipeSizingPageVM;
            // The view model gets this page before InitialiseTabbedPages is called.
            App.VMLocator.PipeSizingPageVM.tabbedPages = this;
            App.VMLocator.PipeSizingPageVM.InitialiseTabbedPages();
            
        }
    }
}
