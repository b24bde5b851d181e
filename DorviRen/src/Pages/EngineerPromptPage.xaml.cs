/*
 * Builds the page from its compiled XAML layout, then binds it to the app locator's view model.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EngineerPromptPage : BaseContentPage
	{
		public EngineerPromptPage()
		{
			InitializeComponent();
            BindingContext = App.VMLocator.EngineerPromptVM;
		}
    }
}
