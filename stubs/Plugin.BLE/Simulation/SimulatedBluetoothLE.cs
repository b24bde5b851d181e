// Stand-in for the Plugin.BLE package (not served here): the radio's state and its adapter.
using System;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    /// <summary>
    /// The simulated radio as the app sees it. It starts On.
    /// </summary>
    public class SimulatedBluetoothLE : IBluetoothLE
    {
        #region Fields
        private readonly object oLock = new object();
        /// <summary>
        /// The state is only what SetState or Reset last set, not read from a hardware radio as in
        /// Plugin.BLE.
        /// </summary>
        private BluetoothState _enumState = BluetoothState.On;
        #endregion

        #region Constructor
        internal SimulatedBluetoothLE()
        {
            SimulatedAdapter = new SimulatedAdapter(this);
        }
        #endregion

        #region IBluetoothLE
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;

        public BluetoothState State
        {
            get
            {
                lock (oLock)
                {
                    return _enumState;
                }
            }
        }

        public bool IsAvailable => State != BluetoothState.Unavailable;

        public bool IsOn => State == BluetoothState.On;

        public IAdapter Adapter => SimulatedAdapter;
        #endregion

        #region Simulation
        public SimulatedAdapter SimulatedAdapter { get; }

        internal void SetState(BluetoothState enumState)
        {
            BluetoothState enumOldState;
            lock (oLock)
            {
                enumOldState = _enumState;
                _enumState = enumState;
            }
            if (enumOldState != enumState)
            {
                StateChanged?.Invoke(this, new BluetoothStateChangedArgs(enumOldState, enumState));
            }
        }

        internal void Reset()
        {
            lock (oLock)
            {
                _enumState = BluetoothState.On;
            }
            StateChanged = null;
        }
        #endregion
    }
}
