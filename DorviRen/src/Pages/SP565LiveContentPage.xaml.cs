/*
 * Builds the page from compiled XAML, then binds it to the SP565ReadingVM view model from
 * App.VMLocator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SP565LiveContentPage : BaseContentPage
	{
		public SP565LiveContentPage ()
		{
			InitializeComponent ();
			BindingContext = App.VMLocator.SP565ReadingVM;
		}
	}
}
