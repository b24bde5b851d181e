/*
 * Generic popup dialog that shows a supplied view over a dimmed backdrop, with a task that
 * completes with a T result once PageClosedTaskCompletionSource is resolved. Background taps and
 * the hardware back button are consumed instead of dismissing it.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace DorviRen.Pages
{
    public class InputAlertDialogBase<T> : PopupPage
    {

        #region Constructor

        /// <summary>
        /// contentBody must be a BaseContentView, since OnAppearingAnimationEndAsync casts Content
        /// to one and would throw otherwise.
        /// </summary>
        public InputAlertDialogBase(View contentBody)
        {
            Content = contentBody;
            PageClosedTaskCompletionSource = new TaskCompletionSource<T>();

            this.BackgroundColor = new Color(0, 0, 0, 0.4);
        }

        #endregion


        #region Public Methods

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return Content.FadeTo(1);
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            ((BaseContentView)Content).OnAppearing();
            return Content.FadeTo(1);
        }

        protected override bool OnBackgroundClicked()
        {
            // Determinates behavior of a popup page while pressing a background
            return false;
        }

        public Action CustomBackButtonAction
        {
            get
            {
                Action newAction = () =>
                {
                    // Routes through OnBackButtonPressed, so a subclass override changes both the
                    // hardware and custom back paths.
                    OnBackButtonPressed();
                };

                return newAction;
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // Determinates behavior of a popup page while Device's Back Button was pressed
            return true;
        }

        public bool EnableBackButtonOverride
        {
            get
            {
                return true;
            }
        }


        #endregion

        /// <summary>
        /// Reads the current source each time, so replacing PageClosedTaskCompletionSource leaves
        /// earlier awaiters on the old task.
        /// </summary>
        public Task<T> PageClosedTask => PageClosedTaskCompletionSource.Task;

        public TaskCompletionSource<T> PageClosedTaskCompletionSource { get; set; }

    }
}
