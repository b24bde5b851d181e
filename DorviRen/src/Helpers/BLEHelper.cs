using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.Helpers
{
    /// <summary>
    /// One Bluetooth meter on a screen that shows several at once (Refrigeration / Cool &amp; Heat,
    /// Ambient Air, Multi Room). It connects to the meter, keeps the latest text of its reading
    /// characteristic in sCharacteristicReading, reads the battery and device information, treats a
    /// link with no reading for 2 s as lost, and reconnects on its own while bAutoReconnectEnabled
    /// is set. The owning view model parses the text and refreshes its page with its own timer.
    /// Events are raised on the main thread.
    /// </summary>
    public class BLEHelper
    {
        #region Private GUID's
        /// <summary>
        /// SP1000, SP700, SP597, SP670 and SP323 use the same services and characteristics (see
        /// their single-device view models): the standard Device Information service (serial,
        /// hardware and firmware strings), the standard Battery service (first byte = percent) and
        /// the meter service, whose reading characteristic sends the reading as text (SP1000 CO2
        /// ppm, SP700 CO ppm or "Initializing...", SP597 "drybulb,RH", SP670 PSI, SP323 °C).
        /// </summary>
        private static readonly Guid deviceserviceUUID = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
        private static readonly Guid serialnumberUUID = new Guid("00002a25-0000-1000-8000-00805f9b34fb");
        private static readonly Guid hardwareversionUUID = new Guid("00002a27-0000-1000-8000-00805f9b34fb");
        private static readonly Guid firmwareversionUUID = new Guid("00002a26-0000-1000-8000-00805f9b34fb");
        private static readonly Guid batteryserviceUUID = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        private static readonly Guid batteryUUID = new Guid("00002a19-0000-1000-8000-00805f9b34fb");
        private static readonly Guid serviceUUID = new Guid("ba2cc24b-9ba4-4316-a285-6687ffc3b6ae");
        private static readonly Guid readingUUID = new Guid("f758e745-300f-4f56-9d66-dabce7cc05a3");
        #endregion

        #region Private Fields
        private readonly DEVICETYPE enumDeviceType;
        /// <summary>
        /// Shared by every helper of a screen, so their reads run one at a time.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlimBLE;
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IAdapter _adapter;

        private ICharacteristic readingCharacteristic;
        private ICharacteristic batteryCharacteristic;
        private ICharacteristic serialnumberCharacteristic;
        private ICharacteristic hardwareversionCharacteristic;
        private ICharacteristic firmwareversionCharacteristic;

        private System.Threading.Timer checkForDisconnectTimer;
        private int _checkForDisconnectTimeoutmS = 2000;
        private bool _checkForDisconnectTimerRunning = false;
        private bool _bReadingsUpdated = false;
        /// <summary>
        /// The battery is read on every third watchdog tick, about every 6 s.
        /// </summary>
        private int iReadBatteryEveryXTicks = 3;
        private int iBatteryTickCount = 0;
        private int _attemptReconnectIntervalmS = 3000;
        #endregion

        #region Constructor
        public BLEHelper(DEVICETYPE deviceType, ref SemaphoreSlim semaphoreSlimBLE)
        {
            enumDeviceType = deviceType;
            this.semaphoreSlimBLE = semaphoreSlimBLE;
            _bluetoothLe = CrossBluetoothLE.Current;
            _adapter = _bluetoothLe.Adapter;
            checkForDisconnectTimer = new System.Threading.Timer(CheckForDisconnectTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
        }
        #endregion

        #region Events
        /// <summary>
        /// The meter is connected, its information read and its readings arriving.
        /// </summary>
        public event EventHandler ConnectedAndReady;
        /// <summary>
        /// A connection to a chosen meter failed.
        /// </summary>
        public event EventHandler ConnectionError;
        /// <summary>
        /// A ready meter stopped sending readings or dropped its link.
        /// </summary>
        public event EventHandler ConnectionLost;
        #endregion

        #region Public Properties
        public DeviceListItemModel _selectedDevice;
        public CancellationTokenSource cancellationTokenAttemptReconnect;
        public bool bConnectedAndReady { get; private set; } = false;
        /// <summary>
        /// While set, a lost meter is reconnected and ConnectToKnownDeviceAsync keeps trying.
        /// </summary>
        public bool bAutoReconnectEnabled { get; set; } = false;
        public bool bIsBTTurnedOn => _bluetoothLe.IsOn;
        /// <summary>
        /// The latest text of the reading characteristic; "" until a reading arrives.
        /// </summary>
        public string sCharacteristicReading { get; private set; } = "";
        public string sSerialNumber { get; private set; } = "";
        public string sHardwareVersion { get; private set; } = "";
        public string sFirmwareVersion { get; private set; } = "";
        public string sBatteryPercentage { get; private set; } = "";
        #endregion

        #region Public Methods - Connect
        /// <summary>
        /// Connects to the meter chosen on the scan page. Other meters stay connected.
        /// </summary>
        public async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            await DisconnectAndStopUpdatesAndTimersAsync();
            _selectedDevice = selectedDevice;

            try
            {
                if (!selectedDevice.IsConnected)
                {
                    await _adapter.ConnectToDeviceAsync(selectedDevice.Device, new ConnectParameters(), CancellationToken.None);
                }
            }
            catch (Exception)
            {
                selectedDevice.Update();
                RaiseOnMainThread(ConnectionError);
                return;
            }
            selectedDevice.Update();

            if (!await GetServicesAndCharacteristicsAndStartUpdatesAsync())
            {
                await DisconnectDeviceAsync();
                RaiseOnMainThread(ConnectionError);
            }
        }

        /// <summary>
        /// Connects to a meter used before, by its id, and keeps trying every few seconds while
        /// bAutoReconnectEnabled is set, until it is ready or cancellationTokenAttemptReconnect is
        /// cancelled.
        /// </summary>
        public async Task ConnectToKnownDeviceAsync(Guid guidDeviceID, string sSN)
        {
            CancelAttemptReconnect();
            cancellationTokenAttemptReconnect = new CancellationTokenSource();
            CancellationToken token = cancellationTokenAttemptReconnect.Token;

            while (bAutoReconnectEnabled && !token.IsCancellationRequested)
            {
                if (bIsBTTurnedOn)
                {
                    try
                    {
                        IDevice device = await _adapter.ConnectToKnownDeviceAsync(guidDeviceID, new ConnectParameters(), token);
                        _selectedDevice = new DeviceListItemModel(device, enumDeviceType.ToString(), sSN);
                        if (!token.IsCancellationRequested && await GetServicesAndCharacteristicsAndStartUpdatesAsync())
                        {
                            return;
                        }
                        await StopUpdatesAndTimersAsync();
                        await DisconnectDeviceAsync();
                    }
                    catch (Exception)
                    {
                        // Not in range or not answering: try again after the interval.
                    }
                }

                try
                {
                    await Task.Delay(_attemptReconnectIntervalmS, token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
            }
        }
        #endregion

        #region Public Methods - Disconnect and clear
        /// <summary>
        /// Stops any reconnect attempt, the watchdog and the readings, and disconnects the meter.
        /// </summary>
        public async Task DisconnectAndStopUpdatesAndTimersAsync()
        {
            CancelAttemptReconnect();
            await StopUpdatesAndTimersAsync();
            await DisconnectDeviceAsync();
        }

        /// <summary>
        /// Detaches this helper from the adapter and the meter and stops its watchdog, for a screen
        /// that is closing.
        /// </summary>
        public void UnsubscribeBLEEvents()
        {
            StopCheckForDisconnectTimer();
            _adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
            if (readingCharacteristic != null)
            {
                readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
            }
        }

        /// <summary>
        /// Empties the reading text, so the screen shows "----" until a new reading arrives.
        /// </summary>
        public void Clear()
        {
            sCharacteristicReading = "";
            _bReadingsUpdated = false;
        }
        #endregion

        #region Private Methods - Services, characteristics and reads
        /// <summary>
        /// Finds every service and characteristic, reads battery and device information, and
        /// starts the reading notifications (up to 4 tries, 100 ms apart). Returns false when any
        /// part is missing or fails.
        /// </summary>
        private async Task<bool> GetServicesAndCharacteristicsAndStartUpdatesAsync()
        {
            try
            {
                IDevice device = _selectedDevice.Device;
                IService service = await device.GetServiceAsync(serviceUUID);
                IService batteryService = await device.GetServiceAsync(batteryserviceUUID);
                IService deviceService = await device.GetServiceAsync(deviceserviceUUID);
                if (service == null || batteryService == null || deviceService == null)
                {
                    return false;
                }

                readingCharacteristic = await service.GetCharacteristicAsync(readingUUID);
                batteryCharacteristic = await batteryService.GetCharacteristicAsync(batteryUUID);
                serialnumberCharacteristic = await deviceService.GetCharacteristicAsync(serialnumberUUID);
                hardwareversionCharacteristic = await deviceService.GetCharacteristicAsync(hardwareversionUUID);
                firmwareversionCharacteristic = await deviceService.GetCharacteristicAsync(firmwareversionUUID);
                if (readingCharacteristic == null || batteryCharacteristic == null || serialnumberCharacteristic == null
                    || hardwareversionCharacteristic == null || firmwareversionCharacteristic == null)
                {
                    return false;
                }

                await ReadBattery();
                sSerialNumber = await ReadString(serialnumberCharacteristic);
                sHardwareVersion = await ReadString(hardwareversionCharacteristic);
                sFirmwareVersion = await ReadString(firmwareversionCharacteristic);

                bool bStarted = false;
                for (int iRetryCount = 0; iRetryCount <= 3 && !bStarted; iRetryCount++)
                {
                    try
                    {
                        readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
                        readingCharacteristic.ValueUpdated += readingCharacteristicOnValueUpdated;
                        await readingCharacteristic.StartUpdatesAsync();
                        bStarted = true;
                    }
                    catch (Exception)
                    {
                        readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
                        await Task.Delay(100);
                    }
                }
                if (!bStarted)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            _adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
            _adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            bConnectedAndReady = true;
            // A meter once connected is reconnected on its own after a loss, until the screen
            // cancels that.
            bAutoReconnectEnabled = true;
            StartCheckForDisconnectTimer();
            RaiseOnMainThread(ConnectedAndReady);
            return true;
        }

        /// <summary>
        /// Reads a text characteristic under the shared lock; "" on any failure.
        /// </summary>
        private async Task<string> ReadString(ICharacteristic characteristic)
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                await characteristic.ReadAsync();
                return characteristic.StringValue ?? "";
            }
            catch (Exception)
            {
                return "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// The first byte of the battery level is the percentage, e.g. 40 gives "40%"; "----" when
        /// it cannot be read.
        /// </summary>
        private async Task ReadBattery()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                byte[] value = batteryCharacteristic == null ? null : await batteryCharacteristic.ReadAsync();
                sBatteryPercentage = (value != null && value.Length > 0) ? Convert.ToInt32(value[0]) + "%" : "----";
            }
            catch (Exception)
            {
                sBatteryPercentage = "----";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }
        #endregion

        #region Private Methods - Stop and disconnect
        private async Task StopUpdatesAndTimersAsync()
        {
            StopCheckForDisconnectTimer();
            bConnectedAndReady = false;
            _adapter.DeviceConnectionLost -= OnDeviceConnectionLost;

            if (readingCharacteristic != null)
            {
                readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
                if (_selectedDevice?.IsConnected ?? false)
                {
                    try
                    {
                        await readingCharacteristic.StopUpdatesAsync();
                    }
                    catch (Exception)
                    {
                        // The link may already be down.
                    }
                }
            }
            sCharacteristicReading = "";
        }

        private async Task DisconnectDeviceAsync()
        {
            try
            {
                if (_selectedDevice?.IsConnected ?? false)
                {
                    await _adapter.DisconnectDeviceAsync(_selectedDevice.Device);
                }
            }
            catch (Exception)
            {
                // Already gone.
            }
            finally
            {
                _selectedDevice?.Update();
            }
        }

        private void CancelAttemptReconnect()
        {
            if (cancellationTokenAttemptReconnect != null)
            {
                cancellationTokenAttemptReconnect.Cancel();
                cancellationTokenAttemptReconnect = null;
            }
        }
        #endregion

        #region Private Methods - Connection lost
        private void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            if (e.Device != null && _selectedDevice != null && e.Device.Id == _selectedDevice.Id)
            {
                Device.BeginInvokeOnMainThread(async () => await HandleConnectionLostAsync());
            }
        }

        /// <summary>
        /// Stops and disconnects the meter, tells the screen, and starts reconnecting when
        /// bAutoReconnectEnabled is set. A second report of the same loss does nothing.
        /// </summary>
        private async Task HandleConnectionLostAsync()
        {
            if (!bConnectedAndReady)
            {
                return;
            }
            await StopUpdatesAndTimersAsync();
            await DisconnectDeviceAsync();
            ConnectionLost?.Invoke(this, EventArgs.Empty);

            if (bAutoReconnectEnabled && _selectedDevice != null)
            {
                await ConnectToKnownDeviceAsync(_selectedDevice.Id, _selectedDevice.sSN);
            }
        }

        private void readingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                sCharacteristicReading = characteristicUpdatedEventArgs.Characteristic?.StringValue ?? "";
            }
            catch
            {
                sCharacteristicReading = "";
            }
        }
        #endregion

        #region Private Methods - Watchdog
        private void StartCheckForDisconnectTimer()
        {
            // Counted as updated at the start, so the first tick arms the window instead of
            // reporting a loss.
            _bReadingsUpdated = true;
            iBatteryTickCount = 0;
            _checkForDisconnectTimerRunning = true;
            checkForDisconnectTimer.Change(0, Timeout.Infinite);
        }

        private void StopCheckForDisconnectTimer()
        {
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on the main thread every 2 s: no reading since the last tick means the link is
        /// lost; every third tick re-reads the battery.
        /// </summary>
        private void CheckForDisconnectTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!_checkForDisconnectTimerRunning)
                {
                    return;
                }

                if (!_bReadingsUpdated || !(_selectedDevice?.IsConnected ?? false))
                {
                    await HandleConnectionLostAsync();
                    return;
                }
                _bReadingsUpdated = false;

                if (++iBatteryTickCount >= iReadBatteryEveryXTicks)
                {
                    iBatteryTickCount = 0;
                    await ReadBattery();
                }

                if (_checkForDisconnectTimerRunning)
                {
                    checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, Timeout.Infinite);
                }
            });
        }

        private void RaiseOnMainThread(EventHandler eventHandler)
        {
            Device.BeginInvokeOnMainThread(() => eventHandler?.Invoke(this, EventArgs.Empty));
        }
        #endregion
    }
}
