/*
 * Content page that forwards appearing and disappearing to a BaseViewModel held in BindingContext,
 * after the base handlers run, and records the page height each time it appears. It offers the
 * same view-model back-button action and bindable override flag as the carousel base.
 */
using System;
using DorviRen.ViewModels;
using Xamarin.Forms;

namespace DorviRen.Pages
{
    public class BaseContentPage : ContentPage
    {
        #region Public Properties
        public static readonly BindableProperty EnableBackButtonOverrideProperty =
            BindableProperty.Create(nameof(EnableBackButtonOverride), typeof(bool), typeof(BaseContentPage), false, BindingMode.OneWay, null);

        /// <summary>
        /// Page height captured on every OnAppearing; it stays 0 until the page first appears, and
        /// may hold -1 if layout has not yet run.
        /// </summary>
        public double dInitialHeight = 0;
        #endregion

        #region Constructors

        public BaseContentPage()
        {
        }
        #endregion

        #region Public Methods

        protected override void OnAppearing()
        {
            base.OnAppearing();

            dInitialHeight = Height;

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

        #region Internal / Private Methods

        #endregion

        #region Public Properties

        public Action CustomBackButtonAction
        {
            get
            {
                // Invoking the action calls OnBackButtonClicked on whatever view model is bound at
                // that moment.
                Action newAction = () =>{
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
