/*
 * Binds this tabbed page to the shared SP323ReadingVM, gives that view model a reference to the
 * page, then has it set up the tabs.
 */
using DorviRen.Models;
using DorviRen.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP323ParentTabbedPage : BaseTabbedPage
    {
        public SP323ParentTabbedPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.SP323ReadingVM;
            // Assigned before InitialiseTabbedPages, so the view model already holds this page
            // during that call.
            App.VMLocator.SP323ReadingVM.tabbedPages = this;
            App.VMLocator.SP323ReadingVM.InitialiseTabbedPages();
        }
    }
}
