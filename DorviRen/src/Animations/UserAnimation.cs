/*
 * Scale-and-fade popup animation. Preparing sets the content to zero opacity and 0.8 scale,
 * Appearing animates both to full over 200 ms, and Disappearing animates them back to the start
 * state. Every method does nothing when the content is null.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace DorviRen.Animations
{
    /// <summary>
    /// Popup animation of the alert and list popups: the content fades in while it grows to full
    /// size, and fades out while it shrinks.
    /// </summary>
    public class UserAnimation : IPopupAnimation
    {
        #region Private Variables

        private const uint iDurationMs = 200;
        /// <summary>
        /// The start and end scale: 0.8 means the content begins at 80 percent of its size.
        /// </summary>
        private const double dStartScale = 0.8;

        #endregion

        #region Constructors

        public UserAnimation()
        {
        }

        #endregion

        #region Public Methods

        public void Preparing(View content, PopupPage page)
        {
            if (content != null)
            {
                content.Opacity = 0;
                content.Scale = dStartScale;
            }
        }

        public void Disposing(View content, PopupPage page)
        {
            if (content != null)
            {
                // Clears the start and end state, so the content is left fully visible at normal
                // size.
                content.Opacity = 1;
                content.Scale = 1;
            }
        }

        public async Task Appearing(View content, PopupPage page)
        {
            if (content != null)
            {
                // Fade and scale run at the same time, and WhenAll completes only once both have
                // finished.
                await Task.WhenAll(content.FadeTo(1, iDurationMs), content.ScaleTo(1, iDurationMs, Easing.CubicOut));
            }
        }

        public async Task Disappearing(View content, PopupPage page)
        {
            if (content != null)
            {
                await Task.WhenAll(content.FadeTo(0, iDurationMs), content.ScaleTo(dStartScale, iDurationMs, Easing.CubicIn));
            }
        }

        #endregion
    }
}
