// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
namespace Xamarin.Essentials
{
    /// <summary>
    /// Size and density of a screen.
    /// </summary>
    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    /// <summary>
    /// The phone's screen: whether it is kept on, and its size as a host sets it.
    /// </summary>
    public static class DeviceDisplay
    {
        /// <summary>
        /// Whether the app asked to keep the screen from sleeping.
        /// </summary>
        public static bool KeepScreenOn { get; set; }

        /// <summary>
        /// The screen's size; all zero unless a host or a test sets it.
        /// </summary>
        public static DisplayInfo MainDisplayInfo { get; set; }
    }
}
