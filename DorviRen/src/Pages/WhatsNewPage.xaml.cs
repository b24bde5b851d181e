/*
 * Popup that binds to the alert view model at construction and then passes the start of each
 * appearing or disappearing animation to that view model.
 */
using DorviRen.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhatsNewPage : BasePopupPage
    {
	    #region Constructor
	    public WhatsNewPage()
        {
            InitializeComponent();
            // The page and the animation hooks below both use App.VMLocator.AlertPageVM, so the
            // bindings and the lifecycle calls work on the same view model.
            BindingContext = App.VMLocator.AlertPageVM;
            // With this off, tapping the dimmed area outside the popup does not close it.
            CloseWhenBackgroundIsClicked = false;
	    }
	    #endregion
        #region Protected Methods
        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
            // Called after the base class so the view model reacts only once the appearing
            // animation has begun.
            App.VMLocator.AlertPageVM.OnAppearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
            App.VMLocator.AlertPageVM.OnDisappearingAnimationBegin();
        }
	    #endregion
    }
}
