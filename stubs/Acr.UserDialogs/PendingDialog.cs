// Stand-in for the Acr.UserDialogs package (not served here): only the members DorviRen calls.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// The kinds of dialog the stand-in shows.
    /// </summary>
    public enum DialogKind
    {
        Alert,
        Confirm,
        Prompt,
        Toast,
        Loading,
        Progress
    }

    /// <summary>
    /// One dialog on the phone's screen. Alerts and toasts are done once shown; a confirm or
    /// prompt stays open until <see cref="Answer"/> closes it, as the user's tap would; a loading
    /// or progress dialog stays until hidden, or cancelled through Answer("cancel").
    /// </summary>
    public class PendingDialog : IProgressDialog
    {
        #region Fields

        private readonly TaskCompletionSource<PromptResult> tcsResult =
            new TaskCompletionSource<PromptResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly Action<PromptTextChangedArgs> actionTextChanged;
        private readonly Action actionCancel;

        #endregion

        #region Constructor

        internal PendingDialog(DialogKind enumKind, string sTitle, string sMessage, string sOkText, string sCancelText,
                               string sText = null, Action<PromptTextChangedArgs> actionOnTextChanged = null,
                               Action actionOnCancel = null, bool bIsDeterministic = false)
        {
            Kind = enumKind;
            Title = sTitle;
            Message = sMessage;
            OkText = sOkText;
            CancelText = sCancelText;
            actionTextChanged = actionOnTextChanged;
            actionCancel = actionOnCancel;
            IsDeterministic = bIsDeterministic;
            SetText(sText);
        }

        #endregion

        #region Public Properties

        public DialogKind Kind { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>
        /// The OK button's label; null when the dialog has none.
        /// </summary>
        public string OkText { get; }

        /// <summary>
        /// The cancel button's label; null when the dialog has none.
        /// </summary>
        public string CancelText { get; }

        /// <summary>
        /// A prompt's current text.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// False while a prompt's check rejects its text (its OK button is then disabled).
        /// </summary>
        public bool IsValid { get; private set; } = true;

        public bool IsDeterministic { get; }

        public int PercentComplete { get; set; }

        public bool IsShowing { get; private set; }

        /// <summary>
        /// Completes when a confirm or prompt is answered: Ok for the OK button, with the text.
        /// </summary>
        public Task<PromptResult> Result => tcsResult.Task;

        #endregion

        #region Public Methods

        public void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                UserDialogs.OnShown(this);
            }
        }

        public void Hide()
        {
            if (IsShowing)
            {
                IsShowing = false;
                UserDialogs.OnHidden(this);
            }
        }

        public void Dispose()
        {
            Hide();
        }

        /// <summary>
        /// Answers the dialog as the user would: "ok" or the OK label chooses OK, "cancel" or the
        /// cancel label chooses cancel, and any other text is typed into a prompt, which then
        /// closes with OK if its check accepts the text. Returns false when the answer does not
        /// fit the dialog (it then stays open).
        /// </summary>
        public bool Answer(string sAnswer)
        {
            bool bOk = IsButton(sAnswer, "ok", OkText);
            bool bCancel = IsButton(sAnswer, "cancel", CancelText);

            if (!IsShowing)
            {
                return false;
            }

            switch (Kind)
            {
                case DialogKind.Confirm:
                    if (!bOk && !bCancel)
                    {
                        return false;
                    }
                    Close(bOk);
                    return true;

                case DialogKind.Prompt:
                    if (!bCancel && !bOk)
                    {
                        SetText(sAnswer);
                    }
                    if (!bCancel && !IsValid)
                    {
                        return false;
                    }
                    Close(!bCancel);
                    return true;

                case DialogKind.Loading:
                case DialogKind.Progress:
                    if (!bCancel || actionCancel == null)
                    {
                        return false;
                    }
                    Hide();
                    actionCancel();
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// One line for the screen, e.g. "[confirm] Title: Message (Yes/No)".
        /// </summary>
        public override string ToString()
        {
            string sLine = "[" + Kind.ToString().ToLowerInvariant();

            if (Kind == DialogKind.Progress && IsDeterministic)
            {
                sLine += " " + PercentComplete + "%";
            }

            sLine += "] " + Title;

            if (!string.IsNullOrEmpty(Message))
            {
                sLine += (string.IsNullOrEmpty(Title) ? "" : ": ") + Message;
            }

            if (Kind == DialogKind.Prompt)
            {
                sLine += " [" + Text + "]" + (IsValid ? "" : " (not valid)");
            }

            bool bCancelButton = !string.IsNullOrEmpty(CancelText) && (actionCancel != null || (Kind != DialogKind.Loading && Kind != DialogKind.Progress));
            string sButtons = string.Join("/", new[] { OkText, bCancelButton ? CancelText : null }).Trim('/');
            if (sButtons.Length > 0)
            {
                sLine += " (" + sButtons + ")";
            }

            return sLine;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Closes a confirm or prompt when the caller's cancellation token is cancelled.
        /// </summary>
        internal void Cancel()
        {
            Hide();
            tcsResult.TrySetCanceled();
        }

        #endregion

        #region Private Methods

        private static bool IsButton(string sAnswer, string sWord, string sLabel)
        {
            return string.Equals(sAnswer, sWord, StringComparison.OrdinalIgnoreCase)
                || (!string.IsNullOrEmpty(sLabel) && string.Equals(sAnswer, sLabel, StringComparison.OrdinalIgnoreCase));
        }

        private void SetText(string sText)
        {
            Text = sText;

            if (actionTextChanged != null)
            {
                PromptTextChangedArgs args = new PromptTextChangedArgs { Value = sText };
                actionTextChanged(args);
                IsValid = args.IsValid;
            }
        }

        private void Close(bool bOk)
        {
            Hide();
            tcsResult.TrySetResult(new PromptResult(bOk, Text));
        }

        #endregion
    }
}
