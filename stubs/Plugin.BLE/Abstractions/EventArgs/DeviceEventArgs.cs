// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Abstractions.EventArgs
{
    /// <summary>
    /// Names the device an adapter event is about.
    /// </summary>
    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }
}
