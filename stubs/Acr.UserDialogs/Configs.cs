// Stand-in for the Acr.UserDialogs package (not served here): only the members DorviRen calls.
using System;

namespace Acr.UserDialogs
{
    /// <summary>
    /// What a progress dialog shows, and what its cancel button does.
    /// </summary>
    public class ProgressDialogConfig
    {
        public string Title { get; set; }

        public string CancelText { get; set; }

        /// <summary>
        /// True when the dialog shows a percentage, false for a spinner.
        /// </summary>
        public bool IsDeterministic { get; set; }

        /// <summary>
        /// Called when the cancel button is chosen; without it there is no cancel button.
        /// </summary>
        public Action OnCancel { get; set; }
    }

    /// <summary>
    /// What a prompt shows, its starting text, and the check run on each change of the text.
    /// </summary>
    public class PromptConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The text the entry starts with.
        /// </summary>
        public string Text { get; set; }

        public string OkText { get; set; }

        /// <summary>
        /// Called with each new text; setting IsValid false disables the OK button.
        /// </summary>
        public Action<PromptTextChangedArgs> OnTextChanged { get; set; }
    }

    /// <summary>
    /// The text of a prompt after a change, and whether OK may be chosen with it.
    /// </summary>
    public class PromptTextChangedArgs
    {
        public string Value { get; internal set; }

        public bool IsValid { get; set; } = true;
    }

    /// <summary>
    /// How a prompt or confirm was closed: Ok is true for the OK button; Text is the entry's text.
    /// </summary>
    public class PromptResult
    {
        public PromptResult(bool bOk, string sText)
        {
            Ok = bOk;
            Text = sText;
        }

        public bool Ok { get; }

        public string Text { get; }
    }
}
