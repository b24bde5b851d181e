/*
 * Job location popup whose show and hide events go straight to the job location view model from
 * App.VMLocator. The page starts each animation through its base class, then lets that view model
 * respond.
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
	public partial class OBDELIAJobLocationPage : PopupPage
	{
        #region Protected Methods
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
            // This view model instance is the one the disappearing hook below also reaches, so
            // both events arrive at the same object.
            App.VMLocator.JobLocationPageVM.OnAppearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
            // Notified after the base class has begun the disappearing animation, in the same
            // order as the appearing hook.
            App.VMLocator.JobLocationPageVM.OnDisappearingAnimationBegin();
        }
        #endregion
    }
}
