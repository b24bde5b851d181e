/*
 * Builds a compiled-XAML page, then binds it to the appliance inspection view model from the
 * app-wide locator, so its XAML bindings read that model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using static Acr.UserDialogs.UserDialogs;
using DorviRen.Converters;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ApplianceInspectionInspectionDetailsContentPage : BaseContentPage
	{
		#region Public
		public ApplianceInspectionInspectionDetailsContentPage()
		{
			InitializeComponent();

			BindingContext = App.VMLocator.ApplianceInspectionVM;
		}
		#endregion Public
	}
}
