/*
 * Tabbed page that binds to the locator's shared SP670ReadingVM and has that view model set up its
 * tabs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP670ParentTabbedPage : BaseTabbedPage
	{
		public SP670ParentTabbedPage ()
		{
			InitializeComponent ();

            BindingContext = App.VMLocator.SP670ReadingVM;
            // This is assigned before InitialiseTabbedPages runs, so that call can reach this page
            // instance.
            App.VMLocator.SP670ReadingVM.tabbedPages = this;
            App.VMLocator.SP670ReadingVM.InitialiseTabbedPages();
        }
    }
}
