/*
 * Builds a compiled XAML page and binds its controls to the gas safety record view model from the
 * app's locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Converters;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GasSafetyRecordApplianceInspectionsContentPage : BaseContentPage
	{
		public GasSafetyRecordApplianceInspectionsContentPage()
		{
			InitializeComponent();

			BindingContext = App.VMLocator.GasSafetyRecordVM;
		}
	}
}
