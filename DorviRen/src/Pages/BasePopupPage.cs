/*
 * Popup page base that relays appearing and disappearing to a BaseViewModel in BindingContext
 * after the base popup handlers run. It also supplies a back-button action that calls that view
 * model, and EnableBackButtonOverride is a bindable flag, false by default.
 */
using System;
using Rg.Plugins.Popup.Pages;
using DorviRen.ViewModels;

namespace DorviRen.Pages
{
    public class BasePopupPage : PopupPage
    {
        #region Public Properties

        /// <summary>
        /// Stored through the bindable-property system, so it can be set from XAML or bound one
        /// way.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty EnableBackButtonOverrideProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(EnableBackButtonOverride), typeof(bool), typeof(BaseContentPage), false, Xamarin.Forms.BindingMode.OneWay, null);
        #endregion

        #region Public Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // notifies the view model that the Page is appearing
            (BindingContext as BaseViewModel)?.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // notifies the view model that the Page is disappearing
            (BindingContext as BaseViewModel)?.OnDisappearing();
        }

        #endregion

        #region Public Properties

        public Action CustomBackButtonAction
        {
            get
            {
                // The view model is looked up when the action runs, so the action follows
                // BindingContext changes; a non-BaseViewModel context makes it a no-op.
                Action newAction = () => {
                    (BindingContext as BaseViewModel)?.OnBackButtonClicked();
                };

                return newAction;
            }
        }

        public bool EnableBackButtonOverride
        {
            get
            {
                return (bool)GetValue(EnableBackButtonOverrideProperty);
            }
            set
            {
                SetValue(EnableBackButtonOverrideProperty, value);
            }
        }
        #endregion
    }
}
