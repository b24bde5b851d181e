/*
 * Builds the tabbed page from XAML, binds it to the locator's view model and has that view model
 * set up its tabs.
 */
using DorviRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RefrigerationCoolAndHeatParentTabbedPage : BaseTabbedPage
	{
		public RefrigerationCoolAndHeatParentTabbedPage ()
		{
			InitializeComponent ();

            BindingContext = App.VMLocator.RefrigerationCoolAndHeatPageVM;
            // Set before InitialiseTabbedPages runs, so the view model already holds this page.
            App.VMLocator.RefrigerationCoolAndHeatPageVM.tabbedPages = this;
            App.VMLocator.RefrigerationCoolAndHeatPageVM.InitialiseTabbedPages();
		}
	}
}
