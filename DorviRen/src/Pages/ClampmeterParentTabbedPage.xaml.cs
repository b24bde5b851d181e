/*
 * Builds a tabbed page bound to the shared clamp meter reading view model, hands that view model a
 * reference to the page, then has it initialise the tabs.
 */
using DorviRen.Pages;
using DorviRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClampmeterParentTabbedPage : BaseTabbedPage
    {
        public ClampmeterParentTabbedPage()
        {
            InitializeComponent();

            BindingContext = App.VMLocator.ClampMeterReadingVM;

            // Set before InitialiseTabbedPages runs.
            App.VMLocator.ClampMeterReadingVM.tabbedPages = this;

            App.VMLocator.ClampMeterReadingVM.InitialiseTabbedPages();
        }
    }
}
