// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Kind of device the app runs on.
    /// </summary>
    public enum DeviceIdiom
    {
        Unknown,
        Phone,
        Tablet,
        Desktop,
        TV,
        Watch
    }

    /// <summary>
    /// Facts about the device. The idiom is the one the host gave Xamarin.Forms.
    /// </summary>
    public static class DeviceInfo
    {
        public static DeviceIdiom Idiom
        {
            get
            {
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone:
                        return DeviceIdiom.Phone;
                    case TargetIdiom.Tablet:
                        return DeviceIdiom.Tablet;
                    case TargetIdiom.Desktop:
                        return DeviceIdiom.Desktop;
                    case TargetIdiom.TV:
                        return DeviceIdiom.TV;
                    case TargetIdiom.Watch:
                        return DeviceIdiom.Watch;
                    default:
                        return DeviceIdiom.Unknown;
                }
            }
        }
    }
}
