// Stand-in for the Acr.UserDialogs package (not served here): only the members DorviRen calls.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// The phone's dialogs: alerts, confirms, prompts, toasts, and loading and progress dialogs.
    /// </summary>
    public interface IUserDialogs
    {
        /// <summary>
        /// Shows an alert with one button.
        /// </summary>
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        /// <summary>
        /// Shows an alert without waiting for it.
        /// </summary>
        void Alert(string message);

        /// <summary>
        /// Asks a yes/no question; true when the OK button was chosen.
        /// </summary>
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        /// <summary>
        /// Asks for a line of text.
        /// </summary>
        Task<PromptResult> PromptAsync(PromptConfig config);

        /// <summary>
        /// Shows a short message that goes by itself.
        /// </summary>
        void Toast(string message);

        /// <summary>
        /// Shows the loading dialog, replacing one already shown.
        /// </summary>
        void ShowLoading(string title = null, MaskType? maskType = null);

        /// <summary>
        /// Hides the loading dialog.
        /// </summary>
        void HideLoading();

        /// <summary>
        /// Shows the loading dialog with the title and returns it.
        /// </summary>
        IProgressDialog Loading(string title);

        /// <summary>
        /// Shows a progress dialog made from the config and returns it.
        /// </summary>
        IProgressDialog Progress(ProgressDialogConfig config);
    }

    /// <summary>
    /// A loading or progress dialog; disposing it hides it.
    /// </summary>
    public interface IProgressDialog : IDisposable
    {
        /// <summary>
        /// The percentage shown by a deterministic progress dialog.
        /// </summary>
        int PercentComplete { get; set; }

        bool IsShowing { get; }

        void Show();

        void Hide();
    }

    /// <summary>
    /// How the screen behind a loading dialog is masked.
    /// </summary>
    public enum MaskType
    {
        Black,
        Clear
    }
}
