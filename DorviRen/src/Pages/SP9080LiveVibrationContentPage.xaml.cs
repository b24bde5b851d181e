/*
 * Shows a XAML-compiled page whose bindings read from the SP9080ReadingVM view model supplied by
 * the app's locator.
 */
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using DorviRen.ViewModels;
namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SP9080LiveVibrationContentPage : BaseContentPage
    {
		public SP9080LiveVibrationContentPage()
		{
			InitializeComponent();
			// Set after the XAML loads, so its bindings resolve against this view model.
			BindingContext = App.VMLocator.SP9080ReadingVM;
		}
	}
}
