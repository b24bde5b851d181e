// Stand-in for AndroidX.Core.Content.ContextCompat of the Xamarin.AndroidX.Core package: only GetDrawable.
using Android.Content;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        #region Public Methods
        /// <summary>
        /// The drawable resource id of the context's app.
        /// </summary>
        public static Drawable GetDrawable(Context context, int id)
        {
            return context.Resources.GetDrawable(id);
        }
        #endregion
    }
}
