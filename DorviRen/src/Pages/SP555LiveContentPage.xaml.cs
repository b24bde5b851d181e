/*
 * Page that builds its compiled XAML layout, then binds it to the locator's SP555ReadingVM.
 */
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SP555LiveContentPage : BaseContentPage
	{
		public SP555LiveContentPage()
		{
			InitializeComponent();

            BindingContext = App.VMLocator.SP555ReadingVM;
		}
	}
}
