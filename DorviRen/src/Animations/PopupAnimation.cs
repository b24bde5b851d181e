using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace DorviRen.Animations
{
    /// <summary>
    /// Popup animation of the selection popups: the content slides up from the bottom of the page
    /// and slides back down when the popup closes.
    /// </summary>
    public class PopupAnimation : IPopupAnimation
    {
        #region Private Variables

        private const uint iDurationMs = 250;

        #endregion

        #region Constructors

        public PopupAnimation()
        {
        }

        #endregion

        #region Public Methods

        public void Preparing(View content, PopupPage page)
        {
            if (content != null)
            {
                content.TranslationY = GetDistance(page);
            }
        }

        public void Disposing(View content, PopupPage page)
        {
            if (content != null)
            {
                content.TranslationY = 0;
            }
        }

        public async Task Appearing(View content, PopupPage page)
        {
            if (content != null)
            {
                await content.TranslateTo(0, 0, iDurationMs, Easing.CubicOut);
            }
        }

        public async Task Disappearing(View content, PopupPage page)
        {
            if (content != null)
            {
                await content.TranslateTo(0, GetDistance(page), iDurationMs, Easing.CubicIn);
            }
        }

        #endregion

        #region Internal / Private Methods

        /// <summary>
        /// How far down the content starts and ends: the page's height, 0 before it has one.
        /// </summary>
        private static double GetDistance(PopupPage page)
        {
            return page != null && page.Height > 0 ? page.Height : 0;
        }

        #endregion
    }
}
