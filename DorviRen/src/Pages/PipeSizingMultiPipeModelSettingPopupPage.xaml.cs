/*
 * Popup page for the multi-pipe model settings, bound to the shared pipe sizing view model. When
 * it appears, it hides the loading dialog, waits in the background until the page is visible, then
 * focuses the first empty input. Pressing back resets the selected setting model.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using DorviRen.Controls;
using DorviRen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PipeSizingMultiPipeModelSettingPopupPage : BaseContentPage
	{
		public PipeSizingMultiPipeModelSettingPopupPage()
		{
			InitializeComponent();
			BindingContext = App.VMLocator.PipeSizingPageVM;
		}

		protected override void OnAppearing()
		{
			UserDialogs.Instance.HideLoading();
			base.OnAppearing();

			Task.Run(() =>
			{
				// Polls every 50 ms on a pool thread, so the UI thread is not blocked while
				// waiting.
				while (!this.IsVisible)
				{
					Task.Delay(50).Wait();
				}

				// Focus calls must run on the main thread.
				Device.BeginInvokeOnMainThread(() =>
				{
					this.Focus();

					PipeModel _selectedModel = App.VMLocator.PipeSizingPageVM.SelectSettingModel;
					// Fields are checked in order; if PipeName_1 is filled and PipeName_2 is
					// empty, pipe2 gets focus. If all are filled, no input is focused.
					if (string.IsNullOrEmpty(_selectedModel.PipeName_1))
					{
						pipe1.Focus();
						return;
					}

					if (string.IsNullOrEmpty(_selectedModel.PipeName_2))
					{
						pipe2.Focus();
						return;
					}

					if (string.IsNullOrEmpty(_selectedModel.dHeatInputValueFrom))
					{
						heat.Focus();
						return;
					}

					if (string.IsNullOrEmpty(_selectedModel.dPipeLengthValueFrom))
					{
						pipe.Focus();
						return;
					}
				});
			});
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		protected override bool OnBackButtonPressed()
		{
			App.VMLocator.PipeSizingPageVM.SelectSettingModel.ResetCommand.Execute(null);

			return base.OnBackButtonPressed();
		}
	}
}
