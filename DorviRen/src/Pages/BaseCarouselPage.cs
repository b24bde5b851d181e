/*
 * Carousel page that relays its lifecycle to a BaseViewModel set as BindingContext. Appearing,
 * disappearing and each change of the visible child page are forwarded after the base handler
 * runs, and the back-button action calls the view model too. A null or non-BaseViewModel context
 * makes every forward a no-op.
 */
using System;
using DorviRen.ViewModels;
using Xamarin.Forms;

namespace DorviRen.Pages
{
    public class BaseCarouselPage : CarouselPage
    {
        #region Public Properties
        /// <summary>
        /// Bindable flag, false by default, flowing one way from the binding source to the page.
        /// </summary>
        public static readonly BindableProperty EnableBackButtonOverrideProperty =
            BindableProperty.Create(nameof(EnableBackButtonOverride), typeof(bool), typeof(BaseCarouselPage), false, BindingMode.OneWay, null);

        #endregion

        #region Constructors

        public BaseCarouselPage()
        {
        }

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

        /// <summary>
        /// Hands the newly shown child page to the view model after each swipe or programmatic
        /// change.
        /// </summary>
        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            (BindingContext as BaseViewModel)?.OnCurrentTabbedPageChanged(CurrentPage);
        }
        #endregion

        #region Internal / Private Methods
        #endregion

        #region Public Properties
        public Action CustomBackButtonAction
        {
            get
            {
                // BindingContext is read when the action runs, not when the getter is called, and
                // every get builds a new delegate.
                Action newAction = () =>
                {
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

        #region Internal / Private Properties
        #endregion

    }
}
