// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
namespace Plugin.BLE.Abstractions.EventArgs
{
    /// <summary>
    /// A device event that comes with an error, such as a lost connection.
    /// </summary>
    public class DeviceErrorEventArgs : DeviceEventArgs
    {
        public string ErrorMessage { get; set; }
    }
}
