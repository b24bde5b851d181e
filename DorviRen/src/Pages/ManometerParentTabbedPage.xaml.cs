/*
 * Builds a tabbed page bound to the shared manometer reading view model, then gives that view
 * model this page and asks it to set up tabs.
 */
using DorviRen.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManometerParentTabbedPage : BaseTabbedPage
	{
		public ManometerParentTabbedPage ()
		{
			InitializeComponent ();
            BindingContext = App.VMLocator.ManometerReadingVM;
            // Assigned first so the view model already holds this page when InitialiseTabbedPages
            // runs.
            App.VMLocator.ManometerReadingVM.tabbedPages = this;
            App.VMLocator.ManometerReadingVM.InitialiseTabbedPages();
        }
    }
}
