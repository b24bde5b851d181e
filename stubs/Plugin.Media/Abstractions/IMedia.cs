// Stand-in for the Xam.Plugin.Media package (not served here): only the members DorviRen calls.
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// The phone's photo gallery.
    /// </summary>
    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }

        /// <summary>
        /// The photo the user picked, or null when the user cancelled.
        /// </summary>
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}
