// Stand-in for the Acr.UserDialogs package (not served here): only the members DorviRen calls.

namespace Acr.UserDialogs
{
    /// <summary>
    /// Toasts DorviRen calls on IUserDialogs beyond the interface.
    /// </summary>
    public static class UserDialogsExtensions
    {
        /// <summary>
        /// Shows an error toast, the title (when given) before the message. A toast is done once
        /// shown, so the time it stays on a phone's screen plays no part here.
        /// </summary>
        public static void ToastError(this IUserDialogs dialogs, string message, string title, int iDismissMs)
        {
            dialogs.Toast(string.IsNullOrEmpty(title) ? message : title + ": " + message);
        }
    }
}
