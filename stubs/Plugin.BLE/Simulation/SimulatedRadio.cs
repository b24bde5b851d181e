// Stand-in for the Plugin.BLE package (not served here): the radio that a host or a test fills
// with simulated devices.
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.BLE.Abstractions;

namespace Plugin.BLE
{
    /// <summary>
    /// The simulated Bluetooth radio behind CrossBluetoothLE.Current. A host or a test adds devices
    /// by name and id, pushes bytes from their characteristics and reads back what the app wrote.
    /// </summary>
    public static class SimulatedRadio
    {
        #region Fields
        private static readonly object oLock = new object();
        private static readonly List<SimulatedDevice> listDevices = new List<SimulatedDevice>();
        #endregion

        #region Properties
        public static SimulatedBluetoothLE BluetoothLE { get; } = new SimulatedBluetoothLE();

        public static SimulatedAdapter Adapter => BluetoothLE.SimulatedAdapter;

        /// <summary>
        /// The devices in range, in the order they were added.
        /// </summary>
        public static IReadOnlyList<SimulatedDevice> Devices
        {
            get
            {
                lock (oLock)
                {
                    return listDevices.ToArray();
                }
            }
        }
        #endregion

        #region Devices
        /// <summary>
        /// Brings a device into range. A running scan reports it at once.
        /// </summary>
        public static SimulatedDevice AddDevice(string sName, Guid id)
        {
            SimulatedDevice device = new SimulatedDevice(sName, id, Adapter);
            lock (oLock)
            {
                if (listDevices.Any(d => d.Id == id))
                {
                    throw new InvalidOperationException("A device with id " + id + " is already in range.");
                }
                listDevices.Add(device);
            }
            Adapter.OnDeviceInRange(device);
            return device;
        }

        public static SimulatedDevice FindDevice(Guid id)
        {
            lock (oLock)
            {
                return listDevices.FirstOrDefault(d => d.Id == id);
            }
        }

        public static SimulatedDevice FindDevice(string sName)
        {
            lock (oLock)
            {
                return listDevices.FirstOrDefault(d => d.Name == sName);
            }
        }

        /// <summary>
        /// Takes a device out of range. If the app was connected to it, the connection is lost.
        /// </summary>
        public static bool RemoveDevice(Guid id)
        {
            SimulatedDevice device;
            lock (oLock)
            {
                device = listDevices.FirstOrDefault(d => d.Id == id);
                if (device == null)
                {
                    return false;
                }
                listDevices.Remove(device);
            }
            Adapter.LoseConnection(device, "The device went out of range.");
            return true;
        }

        internal static bool IsInRange(SimulatedDevice device)
        {
            lock (oLock)
            {
                return listDevices.Contains(device);
            }
        }
        #endregion

        #region Radio
        /// <summary>
        /// Sets the radio's state and raises StateChanged. Leaving On loses every connection.
        /// </summary>
        public static void SetState(BluetoothState enumState)
        {
            BluetoothLE.SetState(enumState);
            if (enumState != BluetoothState.On)
            {
                foreach (SimulatedDevice device in Adapter.ConnectedDevices.Cast<SimulatedDevice>())
                {
                    Adapter.LoseConnection(device, "Bluetooth was turned off.");
                }
            }
        }

        /// <summary>
        /// Empties the radio, turns it back on and detaches every handler the app attached, for a
        /// test that starts afresh before it creates the App. No events are raised.
        /// </summary>
        public static void Reset()
        {
            SimulatedDevice[] deviceArray;
            lock (oLock)
            {
                deviceArray = listDevices.ToArray();
                listDevices.Clear();
            }
            foreach (SimulatedDevice device in deviceArray)
            {
                device.OnDisconnected();
            }
            Adapter.Reset();
            BluetoothLE.Reset();
        }
        #endregion
    }
}
