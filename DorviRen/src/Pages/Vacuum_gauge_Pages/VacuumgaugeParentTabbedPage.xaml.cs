/*
 * Creates the vacuum gauge tabbed page, binds it to the shared reading view model, and gives that
 * view model this page before asking it to set up the tabs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorviRen.ViewModels;

namespace DorviRen.Pages.Vacuum_gauge_Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VacuumgaugeParentTabbedPage : BaseTabbedPage
    {
        public VacuumgaugeParentTabbedPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.VacuumgaugeReadingVM;
            // Set before InitialiseTabbedPages runs, so that call finds this page in the view
            // model's field.
            App.VMLocator.VacuumgaugeReadingVM.tabbedPages = this;

            App.VMLocator.VacuumgaugeReadingVM.InitialiseTabbedPages();
        }
    }
}
