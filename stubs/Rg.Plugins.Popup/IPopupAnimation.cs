// Stand-in for the Rg.Plugins.Popup package (not served here): only the members DorviRen calls.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// The animation a popup page runs on its content when it is shown and closed
    /// (the type of <see cref="PopupPage.Animation"/>).
    /// </summary>
    public interface IPopupAnimation
    {
        /// <summary>
        /// Called before the page appears, to put the content in its starting state.
        /// </summary>
        void Preparing(View content, PopupPage page);

        /// <summary>
        /// Called after the page has gone, to put the content back as it was.
        /// </summary>
        void Disposing(View content, PopupPage page);

        /// <summary>
        /// Runs the entry animation.
        /// </summary>
        Task Appearing(View content, PopupPage page);

        /// <summary>
        /// Runs the exit animation.
        /// </summary>
        Task Disappearing(View content, PopupPage page);
    }
}
