using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorviRen.Animations
{
    /// <summary>
    /// Animations that show and hide a page's record panel. The panel starts hidden: transparent
    /// and moved down by its HeightRequest.
    /// </summary>
    public static class ViewCustomAnimations
    {
        #region Private Variables

        private const uint iDurationMs = 250;

        #endregion

        #region Public Methods

        /// <summary>
        /// Slides the panel on the page up into place while it fades in.
        /// </summary>
        public static async Task RecordViewOn(View view, Page page)
        {
            await Task.WhenAll(view.FadeTo(1, iDurationMs), view.TranslateTo(0, 0, iDurationMs, Easing.CubicOut));
        }

        /// <summary>
        /// Slides the panel on the page down by its HeightRequest while it fades out.
        /// </summary>
        public static async Task RecordViewOff(View view, Page page)
        {
            await Task.WhenAll(view.FadeTo(0, iDurationMs), view.TranslateTo(0, view.HeightRequest, iDurationMs, Easing.CubicIn));
        }

        #endregion
    }
}
