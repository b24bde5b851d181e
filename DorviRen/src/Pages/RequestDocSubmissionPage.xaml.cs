/*
 * Popup for requesting a document submission that passes the start of its show and hide animations
 * to the matching view model on App.VMLocator. Each override runs the base behaviour first and
 * then notifies the view model.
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

namespace DorviRen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RequestDocSubmissionPage : PopupPage
	{
        #region Protected Methods
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
            // The view model is told only after the base class has begun the appearing animation.
            App.VMLocator.RequestDocSubmissionPageVM.OnAppearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
            // The closing side matches the appearing hook, so the view model is notified of both
            // events through the same instance.
            App.VMLocator.RequestDocSubmissionPageVM.OnDisappearingAnimationBegin();
        }
        #endregion
    }
}
