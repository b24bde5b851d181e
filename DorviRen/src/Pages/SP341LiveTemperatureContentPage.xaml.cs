/*
 * Code-behind for a compiled XAML page whose bindings read from a shared view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SP341LiveTemperatureContentPage : BaseContentPage
	{
		public SP341LiveTemperatureContentPage()
		{
			InitializeComponent();

			// Every instance of this page binds to the same view model taken from the app-wide
			// locator.
			BindingContext = App.VMLocator.SP341ReadingVM;
		}
	}
}
