/*
 * Popup page that binds to the app locator's popup view model and tells that view model when its
 * appearing and disappearing animations begin.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Interfaces;
using DorviRen.Models;
using DorviRen.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace DorviRen.Pages {
	//https://github.com/rotorgames/Rg.Plugins.Popup
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupListPage : BasePopupPage {
		public PopupListPage() {
			InitializeComponent();
			BindingContext = App.VMLocator.PopupListPageVM;
			// Tapping the background outside the popup leaves it open.
			CloseWhenBackgroundIsClicked = false;
		}
		protected override void OnAppearingAnimationBegin() {
			base.OnAppearingAnimationBegin();
			// The base handling runs before the view model is notified.
			App.VMLocator.PopupListPageVM.OnAppearingAnimationBegin();
		}
		protected override void OnDisappearingAnimationBegin() {
			base.OnDisappearingAnimationBegin();
			App.VMLocator.PopupListPageVM.OnDisappearingAnimationBegin();
		}
	}
}
