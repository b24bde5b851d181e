/*
 * Popup page for adding a product that does no work of its own on show or hide: when the popup's
 * appearing or disappearing animation starts, it passes the event on to the add-product view model
 * looked up on App.VMLocator.
 */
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
	public partial class AddProductPage : PopupPage
	{
        #region Protected Methods
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
            // The base implementation runs first, so the view model is notified only after the
            // popup's own appearing handling has started.
            App.VMLocator.AddProductPageVM.OnAppearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
            // The disappearing hook mirrors the appearing one, with the base call first and then
            // the same view model.
            App.VMLocator.AddProductPageVM.OnDisappearingAnimationBegin();
        }
        #endregion
    }
}
