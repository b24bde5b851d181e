// Stand-in for the Acr.UserDialogs package (not served here): only the members DorviRen calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// The dialogs of the phone stand-in. Every dialog shown is a <see cref="PendingDialog"/>:
    /// it is added to <see cref="ShownDialogs"/> and raised through <see cref="DialogShown"/>;
    /// those still on screen are in <see cref="OpenDialogs"/>, and <see cref="AnswerDialog"/>
    /// answers the newest one that takes an answer, as a tap on its button would.
    /// </summary>
    public class UserDialogs : IUserDialogs
    {
        #region Fields

        private static readonly object lockDialogs = new object();
        private static readonly List<PendingDialog> listShown = new List<PendingDialog>();
        private static readonly List<PendingDialog> listOpen = new List<PendingDialog>();
        private PendingDialog loadingDialog;

        #endregion

        #region Static Members

        /// <summary>
        /// The dialogs the application uses; a test may put its own in.
        /// </summary>
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        /// <summary>
        /// Raised for each dialog when it is first shown (on the thread that showed it).
        /// </summary>
        public static event Action<PendingDialog> DialogShown;

        /// <summary>
        /// Every dialog shown so far, the oldest first, including alerts and toasts.
        /// </summary>
        public static IReadOnlyList<PendingDialog> ShownDialogs
        {
            get
            {
                lock (lockDialogs)
                {
                    return listShown.ToArray();
                }
            }
        }

        /// <summary>
        /// The dialogs on screen now (confirms, prompts, loading and progress), the oldest first.
        /// </summary>
        public static IReadOnlyList<PendingDialog> OpenDialogs
        {
            get
            {
                lock (lockDialogs)
                {
                    return listOpen.ToArray();
                }
            }
        }

        /// <summary>
        /// Answers the newest open confirm or prompt, else the newest open loading or progress
        /// dialog (see <see cref="PendingDialog.Answer"/>). False when nothing took the answer.
        /// </summary>
        public static bool AnswerDialog(string sAnswer)
        {
            IReadOnlyList<PendingDialog> listDialogs = OpenDialogs;
            PendingDialog dialog = listDialogs.LastOrDefault(d => d.Kind == DialogKind.Confirm || d.Kind == DialogKind.Prompt)
                                   ?? listDialogs.LastOrDefault();

            return dialog != null && dialog.Answer(sAnswer);
        }

        internal static void OnShown(PendingDialog dialog)
        {
            lock (lockDialogs)
            {
                if (!listShown.Contains(dialog))
                {
                    listShown.Add(dialog);
                }
                listOpen.Add(dialog);
            }

            DialogShown?.Invoke(dialog);
        }

        internal static void OnHidden(PendingDialog dialog)
        {
            lock (lockDialogs)
            {
                listOpen.Remove(dialog);
            }
        }

        #endregion

        #region IUserDialogs

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            ShowDone(new PendingDialog(DialogKind.Alert, title, message, okText ?? "OK", null));
            return Task.CompletedTask;
        }

        public void Alert(string message)
        {
            ShowDone(new PendingDialog(DialogKind.Alert, null, message, "OK", null));
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            PendingDialog dialog = new PendingDialog(DialogKind.Confirm, title, message, okText ?? "OK", cancelText ?? "Cancel");
            PromptResult result = await ShowAndWait(dialog, cancelToken);
            return result.Ok;
        }

        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            PendingDialog dialog = new PendingDialog(DialogKind.Prompt, config.Title, config.Message, config.OkText ?? "OK", "Cancel",
                                                     config.Text ?? "", config.OnTextChanged);
            return ShowAndWait(dialog, null);
        }

        public void Toast(string message)
        {
            ShowDone(new PendingDialog(DialogKind.Toast, null, message, null, null));
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            Loading(title);
        }

        public void HideLoading()
        {
            Interlocked.Exchange(ref loadingDialog, null)?.Hide();
        }

        public IProgressDialog Loading(string title)
        {
            PendingDialog dialog = new PendingDialog(DialogKind.Loading, title, null, null, null);
            Interlocked.Exchange(ref loadingDialog, dialog)?.Hide();
            dialog.Show();
            return dialog;
        }

        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            PendingDialog dialog = new PendingDialog(DialogKind.Progress, config.Title, null, null, config.CancelText,
                                                     actionOnCancel: config.OnCancel, bIsDeterministic: config.IsDeterministic);
            dialog.Show();
            return dialog;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Shows an alert or toast, which needs no answer: it is recorded and done.
        /// </summary>
        internal static void ShowDone(PendingDialog dialog)
        {
            dialog.Show();
            dialog.Hide();
        }

        #endregion

        #region Private Methods

        private static Task<PromptResult> ShowAndWait(PendingDialog dialog, CancellationToken? cancelToken)
        {
            dialog.Show();

            if (cancelToken.HasValue && cancelToken.Value.CanBeCanceled)
            {
                CancellationTokenRegistration registration = cancelToken.Value.Register(dialog.Cancel);
                dialog.Result.ContinueWith(t => registration.Dispose(), TaskScheduler.Default);
            }

            return dialog.Result;
        }

        #endregion
    }
}
