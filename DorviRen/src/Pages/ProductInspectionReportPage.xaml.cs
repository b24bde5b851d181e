/*
 * Popup for the product inspection report that hands its animation events to the inspection report
 * view model from App.VMLocator. When the appearing or disappearing animation begins, the page
 * calls its base class first and then tells the view model, which takes no arguments here.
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
	public partial class ProductInspectionReportPage : PopupPage
	{
        #region Protected Methods
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
            // The view model is found through App.VMLocator on every call and is not kept in a
            // field on the page.
            App.VMLocator.ProductInspectionReportPageVM.OnAppearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
            // Follows the same order as the appearing hook, so the view model reacts only after
            // the base disappearing handling has started.
            App.VMLocator.ProductInspectionReportPageVM.OnDisappearingAnimationBegin();
        }

        #endregion

    }
}
