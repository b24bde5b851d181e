/*
 * Displays the setting-selection views held by the shared pipe-sizing view model, and resets that
 * model's pipe state when the user goes back.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Resources.CustomRenderers;
using DorviRen.ViewModels;
using Acr.UserDialogs;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PipeSizingMultiPipeSettingSelectPage : BaseContentPage
    {
        public PipeSizingMultiPipeSettingSelectPage()
        {
            InitializeComponent();
			this.BindingContext = App.VMLocator.PipeSizingPageVM;
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Reassigned on every appearance, so the page shows whatever Views holds at that
			// moment.
			this.stac.Content = App.VMLocator.PipeSizingPageVM.SelectSettingModel.Views;
			// Closes the loading dialog only after the content is attached.
			UserDialogs.Instance.HideLoading();
		}

		protected override bool OnBackButtonPressed()
		{
			// The reset runs before the base back handling.
			App.VMLocator.PipeSizingPageVM.SelectSettingModel.PipeReset();
			return base.OnBackButtonPressed();
		}
	}
}
