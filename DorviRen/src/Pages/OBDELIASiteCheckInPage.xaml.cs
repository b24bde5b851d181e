/*
 * Site check-in popup that ties the start of its show and hide animations to the site check-in
 * view model on App.VMLocator. Each hook calls the base class first, then notifies the view model
 * with a false argument.
 */
using DorviRen.Resources.CustomRenderers;
using DorviRen.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Animations;
using DorviRen.Converters;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OBDELIASiteCheckInPage : PopupPage
	{
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
            // The flag passed here is false, and the disappearing hook passes the same value.
            App.VMLocator.SiteCheckInPageVM.OnAppearingAnimationBegin(false);
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
            // Runs after the base class starts the disappearing animation and uses the same view
            // model and flag as the appearing hook.
            App.VMLocator.SiteCheckInPageVM.OnDisappearingAnimationBegin(false);
        }
    }
}
