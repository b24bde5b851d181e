/*
 * Code-behind for a compiled XAML page that builds its view, then binds it to the company-details
 * view model from the app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CompanyDetailsPage : BaseContentPage
	{
		public CompanyDetailsPage ()
		{
			InitializeComponent ();
            this.BindingContext = App.VMLocator.CompanyDetailsVM;
        }
	}
}
