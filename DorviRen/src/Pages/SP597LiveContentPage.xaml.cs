/*
 * Builds the page's compiled XAML layout, then binds it to the view model held by the app's
 * locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SP597LiveContentPage : BaseContentPage
	{
		public SP597LiveContentPage()
		{
			InitializeComponent();

			// Set after InitializeComponent, so the XAML-created controls inherit this binding
			// context.
			BindingContext = App.VMLocator.SP597ReadingVM;
		}
	}
}
