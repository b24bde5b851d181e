// Stand-in for the Xamarin.FFImageLoading.Forms package (not served here): only the members DorviRen calls.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// An Image whose decoded picture the renderer keeps in a cache. Source and Aspect are the
    /// Image's own; DownsampleToViewSize asks the renderer to decode the picture at the view's
    /// size instead of its full size.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        /// <summary>
        /// True to decode the picture at the size the view is shown at.
        /// </summary>
        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }
    }
}
