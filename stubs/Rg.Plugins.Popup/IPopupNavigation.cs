// Stand-in for the Rg.Plugins.Popup package (not served here): only the members DorviRen calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// Shows popup pages above the application's pages, newest on top.
    /// </summary>
    public interface IPopupNavigation
    {
        /// <summary>
        /// The open popups, the bottom one first and the top one last.
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>
        /// Puts the page on top of the stack and shows it.
        /// </summary>
        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>
        /// Closes the top popup.
        /// </summary>
        Task PopAsync(bool animate = true);

        /// <summary>
        /// Closes every popup, the top one first.
        /// </summary>
        Task PopAllAsync(bool animate = true);
    }
}
