// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
namespace Plugin.BLE.Abstractions.EventArgs
{
    /// <summary>
    /// The radio's state before and after a change.
    /// </summary>
    public class BluetoothStateChangedArgs : System.EventArgs
    {
        public BluetoothStateChangedArgs(BluetoothState oldState, BluetoothState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public BluetoothState OldState { get; }
        public BluetoothState NewState { get; }
    }
}
