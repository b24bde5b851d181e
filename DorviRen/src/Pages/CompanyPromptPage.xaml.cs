/*
 * Builds the XAML-compiled company prompt page and binds it to the view model from the app-wide
 * locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CompanyPromptPage : BaseContentPage
	{
        public CompanyPromptPage()
		{
			InitializeComponent();

            // XAML bindings on this page resolve against this view model.
            BindingContext = App.VMLocator.CompanyPromptVM;
        }
    }
}
