// Stand-in for the Xam.Plugin.Media package (not served here): only the members DorviRen calls.
namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// How a picked photo is to be sized.
    /// </summary>
    public enum PhotoSize
    {
        Full,
        MaxWidthHeight
    }

    /// <summary>
    /// Options of a photo pick.
    /// </summary>
    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        /// <summary>
        /// Longest side in pixels, with PhotoSize.MaxWidthHeight.
        /// </summary>
        public int? MaxWidthHeight { get; set; }
    }
}
