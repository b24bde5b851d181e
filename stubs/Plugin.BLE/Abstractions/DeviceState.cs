// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
namespace Plugin.BLE.Abstractions
{
    /// <summary>
    /// Connection state of a device as the adapter sees it.
    /// </summary>
    public enum DeviceState
    {
        Disconnected,
        Connected
    }
}
