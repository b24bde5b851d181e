/*
 * Tabbed page that binds to a shared view model from the app locator and hands itself to that
 * model for tab setup.
 */
namespace DorviRen.Pages
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;


	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SP9080ParentTabbedPage : BaseTabbedPage
	{
		public SP9080ParentTabbedPage ()
		{
			InitializeComponent ();
			BindingContext = App.VMLocator.SP9080ReadingVM;
			// The page reference is set before InitialiseTabbedPages is called.
			App.VMLocator.SP9080ReadingVM.tabbedPages = this;
			App.VMLocator.SP9080ReadingVM.InitialiseTabbedPages();
        }
	}
}
