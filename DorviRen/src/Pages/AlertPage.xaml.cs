/*
 * Shows an alert popup whose bindings and animation-start callbacks all go to the one alert view
 * model held by App.VMLocator.
 */
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Contracts;
using DorviRen.Animations;
using DorviRen.Resources.CustomRenderers;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPage : BasePopupPage
    {
        public AlertPage()
        {
            InitializeComponent();
            BindingContext = App.VMLocator.AlertPageVM;
            // Tapping outside the popup does not dismiss the alert.
            CloseWhenBackgroundIsClicked = false;
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
            // Runs after the base hook, so the view model reacts once the popup's own handling is
            // done.
            App.VMLocator.AlertPageVM.OnAppearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
            App.VMLocator.AlertPageVM.OnDisappearingAnimationBegin();
        }
        
    }
}
