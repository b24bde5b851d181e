// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    /// <summary>
    /// Entry point of the plugin: the phone's radio, here the simulated one.
    /// </summary>
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current => SimulatedRadio.BluetoothLE;
    }
}
