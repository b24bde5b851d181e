// Stand-in for the Xam.Plugin.Media package (not served here): only the members DorviRen calls.
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    /// <summary>
    /// Entry point of the plugin. The stand-in phone's gallery has no screen: the photo "picked"
    /// is the file a host or a test names in NextPhotoPath before the app asks.
    /// </summary>
    public static class CrossMedia
    {
        #region Properties
        public static IMedia Current { get; } = new MediaImplementation();

        /// <summary>
        /// Path of an existing file for the next pick to answer; each pick uses it up. Null means
        /// the user cancels the pick.
        /// </summary>
        public static string NextPhotoPath { get; set; }
        #endregion

        #region Implementation
        /// <summary>
        /// The gallery: it answers the file named in NextPhotoPath as it is, without resizing it.
        /// </summary>
        private sealed class MediaImplementation : IMedia
        {
            public bool IsPickPhotoSupported => true;

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                string sPath = NextPhotoPath;
                NextPhotoPath = null;
                if (sPath == null)
                {
                    return Task.FromResult<MediaFile>(null);
                }
                return Task.FromResult(new MediaFile(sPath));
            }
        }
        #endregion
    }
}
