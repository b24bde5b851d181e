/*
 * Builds a tabbed page bound to the shared SP555ReadingVM, storing itself in that view model's
 * tabbedPages before calling its InitialiseTabbedPages.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP555ParentTabbedPage : BaseTabbedPage
    {
        public SP555ParentTabbedPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.SP555ReadingVM;
            App.VMLocator.SP555ReadingVM.tabbedPages = this;
            App.VMLocator.SP555ReadingVM.InitialiseTabbedPages();
        }
    }
}
