/*
 * Builds the tabbed page, binds it to the shared reading view model, then gives that view model
 * this page and has it set up the tabs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP565ParentTabbedPage : BaseTabbedPage
    {
        public SP565ParentTabbedPage()
        {
            InitializeComponent();
            this.BindingContext = App.VMLocator.SP565ReadingVM;
            App.VMLocator.SP565ReadingVM.tabbedPages = this;

            App.VMLocator.SP565ReadingVM.InitialiseTabbedPages();
        }
    }
}
