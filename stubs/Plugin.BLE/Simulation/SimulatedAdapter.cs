// Stand-in for the Plugin.BLE package (not served here): scanning and connecting over the
// simulated radio.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    /// <summary>
    /// The adapter of the simulated radio. A scan reports every device in range, and any device
    /// added while it runs, through DeviceDiscovered; it ends with ScanTimeoutElapsed after
    /// ScanTimeout milliseconds unless it is stopped or cancelled first.
    /// </summary>
    public class SimulatedAdapter : IAdapter
    {
        #region Fields
        private readonly object oLock = new object();
        private readonly SimulatedBluetoothLE bluetoothLE;
        private readonly List<IDevice> listDiscovered = new List<IDevice>();
        private readonly List<IDevice> listConnected = new List<IDevice>();
        /// <summary>
        /// The running scan's own token source; null when no scan runs. A new scan replaces it,
        /// so a cancelled scan that ends late leaves the new one alone.
        /// </summary>
        private CancellationTokenSource scanCancellation;
        #endregion

        #region Constructor
        internal SimulatedAdapter(SimulatedBluetoothLE bluetoothLE)
        {
            this.bluetoothLE = bluetoothLE;
        }
        #endregion

        #region Events
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler ScanTimeoutElapsed;
        #endregion

        #region Properties
        public bool IsScanning
        {
            get
            {
                lock (oLock)
                {
                    return scanCancellation != null;
                }
            }
        }

        public int ScanTimeout { get; set; } = 10000;

        public ScanMode ScanMode { get; set; } = ScanMode.LowPower;

        public IReadOnlyList<IDevice> DiscoveredDevices
        {
            get
            {
                lock (oLock)
                {
                    return listDiscovered.ToArray();
                }
            }
        }

        public IReadOnlyList<IDevice> ConnectedDevices
        {
            get
            {
                lock (oLock)
                {
                    return listConnected.ToArray();
                }
            }
        }
        #endregion

        #region Scanning
        /// <summary>
        /// serviceUuids is never read, so a scan reports every device in range, whereas Plugin.BLE
        /// hands the UUIDs to the platform scan so that only devices advertising those services are
        /// found.
        /// </summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, CancellationToken cancellationToken = default)
        {
            CancellationTokenSource ctsScan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            CancellationTokenSource ctsEarlier;
            lock (oLock)
            {
                ctsEarlier = scanCancellation;
                scanCancellation = ctsScan;
                listDiscovered.Clear();
            }
            ctsEarlier?.Cancel();

            foreach (SimulatedDevice device in SimulatedRadio.Devices)
            {
                OnDeviceInRange(device);
            }

            bool bTimedOut = false;
            try
            {
                await Task.Delay(ScanTimeout, ctsScan.Token);
                bTimedOut = true;
            }
            catch (OperationCanceledException)
            {
            }
            lock (oLock)
            {
                if (scanCancellation == ctsScan)
                {
                    scanCancellation = null;
                }
                else
                {
                    bTimedOut = false;
                }
            }
            if (bTimedOut)
            {
                ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            CancellationTokenSource ctsScan;
            lock (oLock)
            {
                ctsScan = scanCancellation;
                scanCancellation = null;
            }
            ctsScan?.Cancel();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reports a device to the running scan, if one runs and the radio is on.
        /// </summary>
        internal void OnDeviceInRange(SimulatedDevice device)
        {
            lock (oLock)
            {
                if (scanCancellation == null || !bluetoothLE.IsOn)
                {
                    return;
                }
                if (!listDiscovered.Contains(device))
                {
                    listDiscovered.Add(device);
                }
            }
            DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
        }
        #endregion

        #region Connections
        public Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            if (device == null)
            {
                return Task.FromException(new ArgumentNullException(nameof(device)));
            }
            if (cancellationToken.IsCancellationRequested)
            {
                return Task.FromCanceled(cancellationToken);
            }
            SimulatedDevice simulatedDevice = device as SimulatedDevice;
            if (simulatedDevice == null || !SimulatedRadio.IsInRange(simulatedDevice) || !bluetoothLE.IsOn)
            {
                return Task.FromException(new DeviceConnectionException(device.Id, device.Name, "The device is not in range or Bluetooth is off."));
            }

            // The parameters are only stored on the device for a test to read; nothing here acts
            // on them, while Plugin.BLE passes them to the platform's connect call.
            simulatedDevice.ConnectParameters = connectParameters;
            lock (oLock)
            {
                if (listConnected.Contains(device))
                {
                    return Task.CompletedTask;
                }
                listConnected.Add(device);
            }
            simulatedDevice.State = DeviceState.Connected;
            DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = device });
            return Task.CompletedTask;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            if (EndConnection(device))
            {
                DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = device });
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Finds a device in range by id and connects to it.
        /// </summary>
        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            SimulatedDevice device = SimulatedRadio.FindDevice(deviceGuid);
            if (device == null)
            {
                throw new DeviceConnectionException(deviceGuid, "", "No device with this id is in range.");
            }
            await ConnectToDeviceAsync(device, connectParameters, cancellationToken);
            return device;
        }

        /// <summary>
        /// Forgets every connection and the running scan, and detaches the app's handlers.
        /// </summary>
        internal void Reset()
        {
            CancellationTokenSource ctsScan;
            lock (oLock)
            {
                listConnected.Clear();
                listDiscovered.Clear();
                ctsScan = scanCancellation;
                scanCancellation = null;
            }
            ctsScan?.Cancel();
            DeviceDiscovered = null;
            DeviceConnected = null;
            DeviceDisconnected = null;
            DeviceConnectionLost = null;
            ScanTimeoutElapsed = null;
        }

        /// <summary>
        /// Drops a connection the app did not end and raises DeviceConnectionLost.
        /// </summary>
        internal void LoseConnection(SimulatedDevice device, string sErrorMessage)
        {
            if (EndConnection(device))
            {
                DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device, ErrorMessage = sErrorMessage });
            }
        }

        /// <summary>
        /// Marks a connected device disconnected and stops its notifications. False when it was
        /// not connected.
        /// </summary>
        private bool EndConnection(IDevice device)
        {
            lock (oLock)
            {
                if (device == null || !listConnected.Remove(device))
                {
                    return false;
                }
            }
            ((SimulatedDevice)device).OnDisconnected();
            return true;
        }
        #endregion
    }
}
