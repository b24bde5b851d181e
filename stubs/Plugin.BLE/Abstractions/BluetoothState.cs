// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
namespace Plugin.BLE.Abstractions
{
    /// <summary>
    /// State of the phone's Bluetooth radio.
    /// </summary>
    public enum BluetoothState
    {
        Unknown,
        Unavailable,
        Unauthorized,
        TurningOn,
        On,
        TurningOff,
        Off
    }
}
