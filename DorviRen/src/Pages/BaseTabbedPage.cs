using System;
using DorviRen.ViewModels;
using Xamarin.Forms;

namespace DorviRen.Pages
{
    /// <summary>
    /// Base for tabbed screens that forwards appearing, disappearing and tab changes to a
    /// BaseViewModel binding context; other contexts are ignored.
    /// </summary>
    public class BaseTabbedPage : TabbedPage
    {
        #region Public Properties
        /// <summary>
        /// Defaults to false; a page that turns it on hands the back button to its view model's
        /// OnBackButtonClicked.
        /// </summary>
        public static readonly BindableProperty EnableBackButtonOverrideProperty =
            BindableProperty.Create(nameof(EnableBackButtonOverride), typeof(bool), typeof(BaseTabbedPage), false, BindingMode.OneWay, null);

        #endregion

        #region Constructors

        public BaseTabbedPage()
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
        /// The base call runs first so CurrentPage already holds the newly selected tab when the
        /// view model is told.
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
        /// <summary>
        /// The binding context is looked up when the action runs, not when it is fetched.
        /// </summary>
        public Action CustomBackButtonAction
        {
            get
            {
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
