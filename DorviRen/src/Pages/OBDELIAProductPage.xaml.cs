/*
 * Product popup that forwards the start of its appearing and disappearing animations to the
 * product view model on App.VMLocator, passing false in both cases. The base popup handling always
 * runs before the view model is called.
 */
using DorviRen.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Plugin.Media.Abstractions;
using ZXing.Common;
using WinQRCodeDLL;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Animations;
using DorviRen.Converters;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;
using ZXing;
using Xamarin.Forms.Platform;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OBDELIAProductPage : PopupPage
    {
        #region Protected Methods
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
            // The view model's appearing hook takes a flag, and this page always passes false.
            App.VMLocator.ProductPageVM.OnAppearingAnimationBegin(false);
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
            // Passes the same false as the appearing hook, so the view model gets a matching value
            // on open and close.
            App.VMLocator.ProductPageVM.OnDisappearingAnimationBegin(false);
        }
        #endregion
    }
}
