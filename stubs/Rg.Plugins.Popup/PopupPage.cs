// Stand-in for the Rg.Plugins.Popup package (not served here): only the members DorviRen calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page that PopupNavigation shows above the current page. Its content is animated in and
    /// out by <see cref="Animation"/>, and the page hears of each step through the virtuals below.
    /// </summary>
    public class PopupPage : ContentPage
    {
        #region Bindable Properties

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), null);

        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        #endregion

        #region Public Properties

        /// <summary>
        /// The animation run on the content when the page is pushed or popped with animate set.
        /// </summary>
        public IPopupAnimation Animation
        {
            get
            {
                return (IPopupAnimation)GetValue(AnimationProperty);
            }
            set
            {
                SetValue(AnimationProperty, value);
            }
        }

        /// <summary>
        /// When true (the default), a tap on the background around the content closes the popup.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get
            {
                return (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            }
            set
            {
                SetValue(CloseWhenBackgroundIsClickedProperty, value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// What the phone's touch layer reports for a tap on the background around the content:
        /// the popup closes when <see cref="OnBackgroundClicked"/> says so and it is the top one.
        /// Returns true when it was closed.
        /// </summary>
        public async Task<bool> SendBackgroundClick()
        {
            IReadOnlyList<PopupPage> listStack = PopupNavigation.Instance.PopupStack;

            if (!OnBackgroundClicked() || listStack.Count == 0 || listStack[listStack.Count - 1] != this)
            {
                return false;
            }

            await PopupNavigation.Instance.PopAsync();
            return true;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when the page has appeared, before the entry animation runs.
        /// </summary>
        protected virtual void OnAppearingAnimationBegin()
        {
        }

        /// <summary>
        /// Awaited when the entry animation has finished.
        /// </summary>
        protected virtual Task OnAppearingAnimationEndAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called when the page starts to close, before the exit animation runs.
        /// </summary>
        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        /// <summary>
        /// Awaited when the page starts to close, before the exit animation runs.
        /// </summary>
        protected virtual Task OnDisappearingAnimationBeginAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Answers a tap on the background: true closes the popup.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        /// <summary>
        /// A popup is not on the application's modal stack, so the page's own back handling
        /// (which pops a modal page) must not run: false lets the back key close the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Shows the page: prepares the animation, sends Appearing, then runs the entry animation
        /// between the two appearing virtuals.
        /// </summary>
        internal async Task ShowAsync(bool bAnimate)
        {
            IPopupAnimation animation = bAnimate ? Animation : null;

            animation?.Preparing(Content, this);
            SendAppearing();
            OnAppearingAnimationBegin();

            if (animation != null)
            {
                await animation.Appearing(Content, this);
            }

            await OnAppearingAnimationEndAsync();
        }

        /// <summary>
        /// Closes the page: the disappearing virtuals, the exit animation, then Disappearing.
        /// </summary>
        internal async Task CloseAsync(bool bAnimate)
        {
            IPopupAnimation animation = bAnimate ? Animation : null;

            OnDisappearingAnimationBegin();
            await OnDisappearingAnimationBeginAsync();

            if (animation != null)
            {
                await animation.Disappearing(Content, this);
            }

            SendDisappearing();
            animation?.Disposing(Content, this);
        }

        #endregion
    }
}
