using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using DorviRen.Resources.Enums;
using System.Text;
using System.Timers;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

using Acr.UserDialogs;
using Plugin.BLE.Abstractions.Contracts;

using DorviRen.Navigation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions.EventArgs;
using DorviRen.Models;
using DorviRen.Pages;
using DorviRen.Helpers;
using DorviRen.Utilities.Helpers;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// View model for one SP597 meter: owns the BLE connection, live readings, logger control and
    /// log download, and hands a filled ReadingModel to the report page.
    /// </summary>
    public class SP597ReadingViewModel : BaseViewModel
    {
        public SettingsModel SettingsData => App.SettingsData;

        public SP597LiveContentPage livePage;
        public SP597LoggerContentPage loggerPage;
        public TabbedPage tabbedPages;

        #region BLE Fields

        private bool bConnectedAndReady;
        private INavigationServiceOBDELIA _navigationService;
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;

        private bool _bReadingsUpdated;
        private DeviceListItemModel _selectedDevice;
        private IProgressDialog progressDialog;
        private bool _bHideProgressCursorAfterPageRefresh;

        private System.Threading.Timer pageRefreshTimer;
        private System.Threading.Timer loggerGetInfoAndUpdatePageTimer;
        private System.Threading.Timer checkForDisconnectTimer;

        public int iBatteryRefreshPageCount;
        public int iReadBatteryEveryXRefreshPage = 5;

        public IList<IService> Services { get; private set; }
        public IService Service { get; private set; }
        public IService BatteryService { get; private set; }
        public IService DeviceService { get; private set; }

        public IService LoggerService { get; private set; }

        public ICharacteristic temperatureandhumidityreadingCharacteristic { get; private set; }

        public ICharacteristic batteryCharacteristic { get; private set; }
        public ICharacteristic serialnumberCharacteristic { get; private set; }
        public ICharacteristic hardwareversionCharacteristic { get; private set; }
        public ICharacteristic firmwareversionCharacteristic { get; private set; }

        public ICharacteristic loggerCharacteristic { get; private set; }


        Guid serviceUUID = new Guid("ba2cc24b-9ba4-4316-a285-6687ffc3b6ae");

        Guid deviceserviceUUID = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
        Guid serialnumberUUID = new Guid("00002a25-0000-1000-8000-00805f9b34fb");
        Guid hardwareversionUUID = new Guid("00002a27-0000-1000-8000-00805f9b34fb");
        Guid firmwareversionUUID = new Guid("00002a26-0000-1000-8000-00805f9b34fb");
        public string sSerialNumber { get; private set; } = "";
        public string sHardwareVersion { get; private set; } = "";
        public string sFirmwareVersion { get; private set; } = "";

        Guid batteryserviceUUID = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        Guid batteryUUID = new Guid("00002a19-0000-1000-8000-00805f9b34fb");

        Guid temperatureandhumidityreadingUUID = new Guid("f758e745-300f-4f56-9d66-dabce7cc05a3");

        Guid loggerserviceUUID = new Guid("2192adbd-7735-4ee9-92d6-03d069989544");


        Guid loggerUUID = new Guid("dad5fee7-b949-4cb3-83ca-bcf22c077edb");

        /// <summary>
        /// Single hand-off slot between the logger notification handler and whoever is waiting for
        /// the next logger reply; each waiter must Reset after reading so the next reply is not
        /// mistaken for this one.
        /// </summary>
        public DorviRen.Helpers.AsyncManualResetEvent LoggerReadBackTask = new Helpers.AsyncManualResetEvent();

        private int _pageRefreshmS = 1000;
        private bool _pageRefreshTimerRunning = true;
        private int _loggerGetInfoAndUpdatePagemS = 1000;
        private bool _loggerGetInfoAndUpdatePageTimerRunning = true;

        private int _checkForDisconnectTimeoutmS = 2000;
        private bool _checkForDisconnectTimerRunning = true;

        /// <summary>
        /// Static, so every instance shares one lock; all characteristic reads and writes go
        /// through it so only one BLE operation is in flight at a time.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);

        #endregion

        #region Init

        public SP597ReadingViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            // Timers are created stopped (due time -1) and are only armed by the Start methods;
            // each is one-shot and re-arms itself from its callback.
            checkForDisconnectTimer = new System.Threading.Timer(new TimerCallback(CheckForDisconnectTimerCallback), null, -1, -1);
            pageRefreshTimer = new System.Threading.Timer(new TimerCallback(PageRefreshTimerCallback), null, -1, -1);
            loggerGetInfoAndUpdatePageTimer = new System.Threading.Timer(new TimerCallback(loggerGetInfoAndUpdatePageTimerCallback), null, -1, -1);

            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;
            _bluetoothLe = bluetoothLe;


            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            // Any DeviceListItemModel sent on the messenger starts a fresh connection; the handler
            // itself checks that an SP597 is the selected device type.
            Messenger.Default.Register<DeviceListItemModel>(this, (selectedDevice) =>
            {
                InitialiseForFirstRunAndConnectToDevice(selectedDevice);
            });

            Messenger.Default.Register<string>(this, (message) =>
            {
                // The string message is shared by all device view models, so both the device type
                // and the exact text must match before updates restart.
                if ((App.SelectedDeviceType == DEVICETYPE.SP597) && (message == "ClearCurrentReadingAndRestartUpdatesAndTimers"))
                {
                    currentReading.ClearDetails();

                    // Runs off the messenger thread so the BLE start-up awaits do not block the
                    // sender.
                    Task.Run(async () =>
                    {
                        await StartUpdatesAndTimersAsync();
                    });
                }
            });



        }

        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType == DEVICETYPE.SP597)
            {
                // Must run before the new device is stored so timers, characteristics and readings
                // from the previous device cannot leak into this session.
                ClearDataReadyForNextDevice();

                _selectedDevice = selectedDevice;
                currentReading.sReferenceID = "";

                // Discarded task: the first refresh shows the cleared "----" values while the
                // connection is still being made.
                _ = RefreshPage();

                App.SelectedReadingType = READINGTYPE.LIVETHERMOHYGROMETER;

                if (!selectedDevice.IsConnected)
                {
                    ConnectToDevice(selectedDevice);
                }
                else
                {
                    _ = GetServicesAndCharacteristics(selectedDevice);
                }
            }
        }

        private void ClearDataReadyForNextDevice()
        {
            currentReading.ClearDetails();

            bConnectedAndReady = false;
            sTemperatureAndHumidityCharacteristicReading = "";

            // NegativeInfinity is the "no reading" marker; every display getter checks IsInfinity
            // and shows "----".
            _dRelativeHumidityReadingPercentRH = double.NegativeInfinity;
            _dDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
            _dWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
            _dDewPointTemperatureReadingDegsC = double.NegativeInfinity;

            Service = null;
            BatteryService = null;
            DeviceService = null;

            temperatureandhumidityreadingCharacteristic = null;
            batteryCharacteristic = null;
            serialnumberCharacteristic = null;
            hardwareversionCharacteristic = null;
            firmwareversionCharacteristic = null;

            LoggerService = null;
            loggerCharacteristic = null;

            StopCheckForDisconnectTimer();
            StopPageRefreshTimer();
            StoploggerGetInfoAndUpdatePageTimer();

            _bHideProgressCursorAfterPageRefresh = false;
            _bReadingsUpdated = false;

            iBatteryRefreshPageCount = 0;
        }

        public void InitialiseTabbedPages()
        {
            livePage = new Pages.SP597LiveContentPage();
            tabbedPages.Children.Add(livePage);

            // The logger page is built here but only added as a tab once the firmware reports
            // logger support.
            loggerPage = new Pages.SP597LoggerContentPage();
        }

        public void UpdateTabbedPages()
        {

            if ((tabbedPages == null)) return;

            // Index 1 places the logger tab right after the live tab; the Contains check stops a
            // second insert on reconnect.
            if (bLoggerAvailable && (loggerPage != null) && (!tabbedPages.Children.Contains(loggerPage)))
            {
                tabbedPages.Children.Insert(1, loggerPage);
            }
        }

        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            if (currentPage is SP597LiveContentPage)
            {
                // Leaving the logger tab stops its polling timer so logger commands do not compete
                // with live updates.
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                {
                    StoploggerGetInfoAndUpdatePageTimer();
                }

                App.SelectedReadingType = READINGTYPE.LIVETHERMOHYGROMETER;
            }
            else if (currentPage is SP597LoggerContentPage)
            {
                App.SelectedReadingType = READINGTYPE.LOGGER;
                // Only starts if the logger is already running; see
                // StartloggerGetInfoAndUpdatePageTimer.
                StartloggerGetInfoAndUpdatePageTimer();
            }

            _ = RefreshPage();
        }

        /// <summary>
        /// async void: called from event and messenger handlers, so failures surface only through
        /// the dialogs and navigation inside.
        /// </summary>
        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            // Drops every other connected device first so only the selected meter is talking to
            // the adapter.
            foreach (IDevice connectedDevice in Adapter.ConnectedDevices)
            {
                await Adapter.DisconnectDeviceAsync(connectedDevice);
            }

            // showPrompt is false here because the user already chose the device from the scan
            // list.
            if (await ConnectDeviceAsync(_selectedDevice, false))
            {
                await GetServicesAndCharacteristics(_selectedDevice);
            }
            else
            {
                // ConnectDeviceAsync has already gone back.
            }
        }

        private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
                return true;

            if (showPrompt
                && !await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?"))
            {
                DisconnectAndGoBackXPages(1);
                return false;
            }

            try
            {
                // The Cancel button on the progress dialog cancels this token, which aborts
                // ConnectToDeviceAsync and lands in the catch below.
                var cts = new CancellationTokenSource();
                ProgressDialogConfig config = new ProgressDialogConfig
                {
                    Title = $"Connecting to '{device.sName} {device.sSN}'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cts.Cancel
                };
                progressDialog = _userDialogs.Progress(config);
                if (progressDialog != null)
                {
                    progressDialog.Show();
                }

                await Adapter.ConnectToDeviceAsync(device.Device, default(Plugin.BLE.Abstractions.ConnectParameters), cts.Token);

                return true;
            }
            catch (Exception ex)
            {
                var error = ex;
                await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nReturning to Scan Screen");
                DisconnectAndGoBackXPages(1);

                return false;
            }
            finally
            {
                // Runs on success, cancel and failure so the list item reflects the real
                // connection state.
                device.Update();
            }
        }

        private async Task GetServicesAndCharacteristics(DeviceListItemModel device)
        {
            try
            {
                // Service lookups are grouped so any failure returns to the scan screen before
                // characteristics are touched.
                try
                {
                    Service = await device.Device.GetServiceAsync(serviceUUID);
                    BatteryService = await device.Device.GetServiceAsync(batteryserviceUUID);
                    DeviceService = await device.Device.GetServiceAsync(deviceserviceUUID);
                    LoggerService = await device.Device.GetServiceAsync(loggerserviceUUID);
                }
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;

                }

                try
                {
                    // Each required characteristic is checked in turn; the first missing one
                    // aborts setup, so later fields stay null.
                    temperatureandhumidityreadingCharacteristic = await Service.GetCharacteristicAsync(temperatureandhumidityreadingUUID);
                    if (temperatureandhumidityreadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: velocityandtemperature");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    batteryCharacteristic = await BatteryService.GetCharacteristicAsync(batteryUUID);
                    if (batteryCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Battery");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    serialnumberCharacteristic = await DeviceService.GetCharacteristicAsync(serialnumberUUID);
                    if (serialnumberCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Serial Number");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    hardwareversionCharacteristic = await DeviceService.GetCharacteristicAsync(hardwareversionUUID);
                    if (hardwareversionCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Hardware Version");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    firmwareversionCharacteristic = await DeviceService.GetCharacteristicAsync(firmwareversionUUID);
                    if (firmwareversionCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Firmware Version");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }


                    loggerCharacteristic = await LoggerService.GetCharacteristicAsync(loggerUUID);
                    if (loggerCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Logger");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                }
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;

                }

                // Order matters: the firmware read sets bLoggerAvailable, which the logger status
                // and info calls after it depend on; updates must also be running before logger
                // commands, because replies arrive through the logger notification.
                try
                {
                    await ReadBattery();
                    await ReadSerialNumber();
                    await ReadHardwareVersion();
                    await ReadFirmwareVersion();
                    await StartUpdatesAndTimersAsync();
                    await GetLoggerStatusAndUpdate();
                    await GetLoggerInfoAndUpdate();
                }
                catch( Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }
            }
            catch (Exception ex)
            {
                var error = ex;
                try
                {

                    await _userDialogs.AlertAsync("Sorry, Bluetooth Communication Problem With Selected Device");
                    DisconnectAndGoBackXPages(1);
                }
                catch
                {
                    DisconnectAndGoBackXPages(1);
                }

                return;
            }
        }

        /// <summary>
        /// Shared exit path: stops timers and notifications, disconnects, optionally shows the
        /// pack-up reminder, then navigates back iNumberofPages.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            progressDialog?.Hide();
            _userDialogs.ShowLoading("Please wait");

            await StopUpdatesAndTimersAsync();

            bConnectedAndReady = false;
            if (_selectedDevice.IsConnected)
            {
                await DisconnectDevice(_selectedDevice);
            }

            _userDialogs.HideLoading();

            // The bVisible flag is set before pushing so a second caller does not stack another
            // alert popup.
            if ((App.SettingsData.iReminderMessages == SHOWHIDE.SHOW) && (!App.VMLocator.AlertPageVM.bVisible))
            {
                App.VMLocator.AlertPageVM.bVisible = true;

                var page = new AlertPage();
                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                // Popup navigation must run on the UI thread; this method can be reached from
                // timer and BLE threads.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page, true);
                });
            }

            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            // A false flag means the disconnect was intended (timers stopped by this code), so no
            // reconnect prompt is shown.
            if (!_checkForDisconnectTimerRunning)
            {
                return;    // return if the timer has been switched to false!
            }

            if (await _userDialogs.ConfirmAsync($"Connection has been lost would you like to reconnect to device:\r\n\r\n'{_selectedDevice.sName} {_selectedDevice.sSN}'?", "", "Yes", "No"))
            {
                ConnectToDevice(_selectedDevice);
            }
            else
            {
                DisconnectAndGoBackXPages(1);
            }
        }

        private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// Errors are reported but not rethrown, so callers always continue to HideLoading and
        /// navigation.
        /// </summary>
        private async Task DisconnectDevice(DeviceListItemModel device)
        {
            try
            {
                if (!device.IsConnected)
                    return;

                await Adapter.DisconnectDeviceAsync(device.Device);
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, "Disconnect error");
            }
            finally
            {
                device.Update();
                _userDialogs.HideLoading();
            }
        }


        /// <summary>
        /// Subscribes to and starts notifications for the reading and logger characteristics,
        /// retrying each up to four attempts 100 ms apart, then marks the session ready and starts
        /// the watchdog and refresh timers.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            if (_selectedDevice == null)
            {
                return;
            }

            int iRetryCount = 0;


            iRetryCount = 0;
            while (true)
            {
                bool bError = false;

                try
                {
                    if (temperatureandhumidityreadingCharacteristic != null)
                    {
                        // The handler is attached before StartUpdatesAsync so the first
                        // notification is not missed; on failure it is detached again so a retry
                        // does not add it twice.
                        temperatureandhumidityreadingCharacteristic.ValueUpdated += temperatureandhumidityreadingCharacteristicOnValueUpdated;
                        await temperatureandhumidityreadingCharacteristic.StartUpdatesAsync();
                    }

                }
                catch
                {
                    bError = true;
                }

                if (bError)
                {
                    if (temperatureandhumidityreadingCharacteristic != null)
                    {
                        temperatureandhumidityreadingCharacteristic.ValueUpdated -= temperatureandhumidityreadingCharacteristicOnValueUpdated;
                    }

                    // Count goes 0..3 before giving up, so four attempts are made in total.
                    if (iRetryCount < 3)
                    {
                        iRetryCount++;
                    }
                    else
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    await Task.Delay(100);


                }
                else
                {
                    break;
                }
            }

            iRetryCount = 0;
            while (true)
            {
                bool bError = false;

                try
                {
                    if (loggerCharacteristic != null)
                    {
                        loggerCharacteristic.ValueUpdated += loggerCharacteristicOnValueUpdated;
                        await loggerCharacteristic.StartUpdatesAsync();
                    }

                }
                catch
                {
                    bError = true;
                }

                if (bError)
                {
                    if (loggerCharacteristic != null)
                    {
                        loggerCharacteristic.ValueUpdated -= loggerCharacteristicOnValueUpdated;
                    }

                    if (iRetryCount < 3)
                    {
                        iRetryCount++;
                    }
                    else
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    await Task.Delay(100);


                }
                else
                {
                    break;
                }
            }

            // Only set after both notification streams are running; the report button and logger
            // error popups depend on it.
            bConnectedAndReady = true;
            RaisePropertyChanged("bReportButtonEnabled");

            StartCheckForDisconnectTimer();

            await RefreshPage();

            // The first timer-driven refresh hides the connecting progress dialog.
            _bHideProgressCursorAfterPageRefresh = true;
            StartPageRefreshTimer();
        }

        private void StartCheckForDisconnectTimer()
        {
            // Seeds the flag so the first watchdog tick always passes and the device gets a full
            // timeout before being judged silent.
            _bReadingsUpdated = true;
            _checkForDisconnectTimerRunning = true;
            checkForDisconnectTimer.Change(0, -1);
        }

        private void StopCheckForDisconnectTimer()
        {
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(-1, -1);
        }


        /// <summary>
        /// Watchdog: every _checkForDisconnectTimeoutmS (2000 ms) it requires at least one
        /// notification since the previous tick, else treats the link as lost.
        /// </summary>
        public void CheckForDisconnectTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {

                // The flag is re-checked on the UI thread because Stop may run between the timer
                // firing and this lambda running.
                if (_checkForDisconnectTimerRunning)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {
                        if (_bReadingsUpdated)
                        {
                            _bReadingsUpdated = false;
                            // Clearing the flag and re-arming means a notification must arrive in
                            // the next 2 s window to keep the connection.
                            checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, -1);
                        }
                        else
                        {
                            DisconnectAndSendConnectionLost();
                        }
                    }
                }

            });
        }

        /// <summary>
        /// Tears everything down first, then reuses the connection-lost prompt so the user can
        /// reconnect or leave.
        /// </summary>
        private async void DisconnectAndSendConnectionLost()
        {
            _userDialogs.ShowLoading("Please wait");
            await StopUpdatesAndTimersAsync();
            bConnectedAndReady = false;
            if (_selectedDevice.IsConnected)
            {
                await DisconnectDevice(_selectedDevice);
            }
            _userDialogs.HideLoading();

            // StopUpdatesAndTimersAsync cleared the watchdog flag; it is set again so
            // OnDeviceConnectionLost offers the reconnect instead of returning early.
            _checkForDisconnectTimerRunning = true;
            OnDeviceConnectionLost(this, new DeviceErrorEventArgs() { Device = _selectedDevice.Device });
        }




        private void StartPageRefreshTimer()
        {
            _pageRefreshTimerRunning = true;
            pageRefreshTimer.Change(0, -1);
        }

        private void StopPageRefreshTimer()
        {
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(-1, -1);
        }


        /// <summary>
        /// One-shot loop: re-arms only after RefreshPage finishes, so refreshes never overlap; it
        /// stops itself once the device is no longer connected.
        /// </summary>
        public void PageRefreshTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {

                if (_pageRefreshTimerRunning)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {

                        await RefreshPage();

                        if (_bHideProgressCursorAfterPageRefresh)
                        {
                            _bHideProgressCursorAfterPageRefresh = false;

                            if (progressDialog != null)
                            {
                                if (progressDialog.IsShowing)
                                {
                                    progressDialog.Hide();
                                }
                            }
                        }

                        pageRefreshTimer.Change(_pageRefreshmS, -1);
                    }
                }

            });
        }

        /// <summary>
        /// Only polls while the logger is running; a stopped logger has no changing count or time
        /// left.
        /// </summary>
        private void StartloggerGetInfoAndUpdatePageTimer()
        {
            if (bLoggerRunning)
            {
                _loggerGetInfoAndUpdatePageTimerRunning = true;
                loggerGetInfoAndUpdatePageTimer.Change(0, -1);
            }

        }

        private void StoploggerGetInfoAndUpdatePageTimer()
        {
            _loggerGetInfoAndUpdatePageTimerRunning = false;
            loggerGetInfoAndUpdatePageTimer.Change(-1, -1);

        }

        public void loggerGetInfoAndUpdatePageTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {

                if (_loggerGetInfoAndUpdatePageTimerRunning)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {
                        // Info is read before status; the status call may set bLoggerRunning
                        // false, which ends this polling loop below.
                        await GetLoggerInfoAndUpdate();
                        await GetLoggerStatusAndUpdate();

                        if (bLoggerRunning)
                        {
                            loggerGetInfoAndUpdatePageTimer.Change(_loggerGetInfoAndUpdatePagemS, -1);
                        }
                    }
                }

            });

        }

        /// <summary>
        /// Detaches handlers before the connection check so no stale handler stays attached even
        /// when the device is already gone.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            StopPageRefreshTimer();
            StopCheckForDisconnectTimer();

            bConnectedAndReady = false;
            RaisePropertyChanged("bReportButtonEnabled");

            if (temperatureandhumidityreadingCharacteristic != null)
            {
                temperatureandhumidityreadingCharacteristic.ValueUpdated -= temperatureandhumidityreadingCharacteristicOnValueUpdated;
            }

            if (loggerCharacteristic != null)
            {
                loggerCharacteristic.ValueUpdated -= loggerCharacteristicOnValueUpdated;
            }


            // Stopping notifications needs a live link; on a lost link only the local cleanup
            // above is done.
            if (!_selectedDevice.IsConnected)
                return;

            try
            {
                if (temperatureandhumidityreadingCharacteristic != null)
                {
                    await temperatureandhumidityreadingCharacteristic.StopUpdatesAsync();
                }

                if (loggerCharacteristic != null)
                {
                    await loggerCharacteristic.StopUpdatesAsync();
                }



            }
            catch (Exception)
            {

            }


        }

        private string sTemperatureAndHumidityCharacteristicReading = "";

        /// <summary>
        /// Only stores the raw "temperature,humidity" string and marks the link alive; parsing
        /// happens on the next page refresh.
        /// </summary>
        private void temperatureandhumidityreadingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;

            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sTemperatureAndHumidityCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sTemperatureAndHumidityCharacteristicReading = "";
                }

            }
            catch
            {
                sTemperatureAndHumidityCharacteristicReading = "";
            }
        }

        /// <summary>
        /// Every logger notification, including "OK" acknowledgements, is passed through
        /// LoggerReadBackTask to the current waiter.
        /// </summary>
        private void loggerCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;

            string sLoggerCharacteristicReading = "";

            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {

                    sLoggerCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sLoggerCharacteristicReading = "";
                }

            }
            catch
            {
                sLoggerCharacteristicReading = "";
            }

            if (LoggerReadBackTask != null)
            {
                LoggerReadBackTask.Set(sLoggerCharacteristicReading);
            }
        }

        #endregion

        #region Page Navigation

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            DisconnectAndGoBackXPages(1);

        }

        /// <summary>
        /// Re-registers a fresh instance so the next visit to this page starts with new state
        /// instead of this disconnected one.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<SP597ReadingViewModel>();
            SimpleIoc.Default.Register<SP597ReadingViewModel>();
            Cleanup();
        }

        public RelayCommand OnLiveReportButtonClicked => new RelayCommand(async () => await ShowLiveReportScreen());

        public RelayCommand OnInfoButtonClicked => new RelayCommand(() => App.ShowDeviceInfo(sSerialNumber, sHardwareVersion, sFirmwareVersion));


        private async Task ShowLiveReportScreen()
        {
            if (!bReportButtonEnabled)
            {
                return;
            }

            await ShowReportPage(App.SelectedReadingType);
        }

        /// <summary>
        /// Fills currentReading for the chosen report type, stops the device streams, adds location
        /// and job details, then opens the report page.
        /// </summary>
        private async Task ShowReportPage(READINGTYPE reportType)
        {
            _userDialogs.ShowLoading("Getting GPS Location");

            currentReading.sSerialNumber = sSerialNumber;
            currentReading.sHardwareVersion = sHardwareVersion;
            currentReading.sFirmwareVersion = sFirmwareVersion;
            currentReading.dtDateTimeReadingTaken = DateTime.Now;

            if (reportType == READINGTYPE.LIVETHERMOHYGROMETER)
            {
                currentReading.dHumidityReadingPercentRH = _dRelativeHumidityReadingPercentRH;
                currentReading.dTemperatureReadingDegsC = _dDryBulbTemperatureReadingDegsC;
                currentReading.dWetBulbTemperatureReadingDegsC = _dWetBulbTemperatureReadingDegsC;
                currentReading.dDewBulbTemperatureReadingDegsC = _dDewPointTemperatureReadingDegsC;
            }
            else if (reportType == READINGTYPE.LOGGER)
            {
                // For a logger report the reading time is the log start, not the moment the report
                // is made.
                currentReading.dtDateTimeReadingTaken = _dtAvailableLogStartDateTime;
                currentReading.timeSpanLogInterval = _timeSpanAvailableLogLogInterval;

                currentReading.iSubReadingCount = currentReading.subReadings.Count;

                int iValueCount = 0;
                double dValue = 0;
                double dValue2 = 0;

                DateTime dtTemp = DateTime.MinValue;
                bool bFirstReading = true;

                _dtLoggerMinReadingDateTime = _dtLoggerMaxReadingDateTime = DateTime.MinValue;
                _dtLoggerMinReading2DateTime = _dtLoggerMaxReading2DateTime = DateTime.MinValue;
                _dLoggerMinTemperatureReadingDegsC = _dLoggerMaxTemperatureReadingDegsC = _dLoggerAverageTemperatureReadingDegsC = 0;
                _dLoggerMinHumidityReadingPercentRH = _dLoggerMaxHumidityReadingPercentRH = _dLoggerAverageHumidityReadingPercentRH = 0;

                foreach (SubReadingModel subReading in currentReading.subReadings)
                {
                    dtTemp = subReading.dtDateTimeReadingTaken;
                    dValue = subReading.dTemperatureReadingDegsC;
                    dValue2 = subReading.dHumidityReadingPercentRH;

                    // Samples with an infinite value are skipped from min, max and average.
                    if ((!double.IsInfinity(dValue)) && (!double.IsInfinity(dValue2)))
                    {
                        // The first valid sample seeds min and max so the comparisons below have a
                        // real starting point.
                        if (bFirstReading)
                        {
                            bFirstReading = false;

                            _dtLoggerMinReadingDateTime = _dtLoggerMaxReadingDateTime = dtTemp;

                            _dLoggerMinTemperatureReadingDegsC = _dLoggerMaxTemperatureReadingDegsC = dValue;

                            _dtLoggerMinReading2DateTime = _dtLoggerMaxReading2DateTime = dtTemp;

                            _dLoggerMinHumidityReadingPercentRH = _dLoggerMaxHumidityReadingPercentRH = dValue2;
                        }

                        if (dValue < _dLoggerMinTemperatureReadingDegsC)
                        {
                            _dtLoggerMinReadingDateTime = dtTemp;
                            _dLoggerMinTemperatureReadingDegsC = dValue;
                        }

                        if (dValue > _dLoggerMaxTemperatureReadingDegsC)
                        {
                            _dtLoggerMaxReadingDateTime = dtTemp;
                            _dLoggerMaxTemperatureReadingDegsC = dValue;
                        }

                        if (dValue2 < _dLoggerMinHumidityReadingPercentRH)
                        {
                            _dtLoggerMinReading2DateTime = dtTemp;
                            _dLoggerMinHumidityReadingPercentRH = dValue2;
                        }

                        if (dValue2 > _dLoggerMaxHumidityReadingPercentRH)
                        {
                            _dtLoggerMaxReading2DateTime = dtTemp;
                            _dLoggerMaxHumidityReadingPercentRH = dValue2;
                        }



                        _dLoggerAverageTemperatureReadingDegsC += dValue;
                        _dLoggerAverageHumidityReadingPercentRH += dValue2;

                        iValueCount++;
                    }

                }

                // With no valid samples iValueCount is 0, and 0.0/0 gives NaN for both averages.
                _dLoggerAverageTemperatureReadingDegsC /= iValueCount;
                _dLoggerAverageHumidityReadingPercentRH /= iValueCount;

                currentReading.dtLoggerMinReadingDateTime = _dtLoggerMinReadingDateTime;
                currentReading.dLoggerMinTemperatureReadingDegsC = _dLoggerMinTemperatureReadingDegsC;
                currentReading.dtLoggerMaxReadingDateTime = _dtLoggerMaxReadingDateTime;
                currentReading.dLoggerMaxTemperatureReadingDegsC = _dLoggerMaxTemperatureReadingDegsC;
                currentReading.dLoggerAverageTemperatureReadingDegsC = _dLoggerAverageTemperatureReadingDegsC;

                currentReading.dtLoggerMinReading2DateTime = _dtLoggerMinReading2DateTime;
                currentReading.dLoggerMinHumidityReadingPercentRH = _dLoggerMinHumidityReadingPercentRH;
                currentReading.dtLoggerMaxReading2DateTime = _dtLoggerMaxReading2DateTime;
                currentReading.dLoggerMaxHumidityReadingPercentRH = _dLoggerMaxHumidityReadingPercentRH;
                currentReading.dLoggerAverageHumidityReadingPercentRH = _dLoggerAverageHumidityReadingPercentRH;

            }
            else
            {
                await _userDialogs.AlertAsync("Error: no reportType selected!", null, null);
                _userDialogs.HideLoading();
                return;
            }

            // Notifications are stopped before the report so live values cannot change the reading
            // while it is shown.
            await StopUpdatesAndTimersAsync();

            await currentReading.GetAndUpdateLocationData();
            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;
            currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;

            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;

            // The reference ID is the reading type's Description text, e.g. the same text as the
            // tab heading.
            currentReading.sReferenceID = App.SelectedReadingType.Description();

            await _navigationService.NavigateToAsync("ViewReportPage", true);

            Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

            _userDialogs.HideLoading();
        }

        public bool bReportButtonEnabled => bConnectedAndReady;

        #endregion

        #region ReadingUpdateAndRefreshPage



        public ReadingModel currentReading = new ReadingModel();
        public string sOutofRangeText = "Out of Range";

        private string _sRelativeHumidityValueCurrentUnitsNoUnits = "----";
        private double _dRelativeHumidityReadingPercentRH = double.NegativeInfinity;
        private string _sRelativeHumidityReadingCurrentUnits = "----";

        private string _sDryBulbTemperatureReadingCurrentUnitsNoUnits = "----";
        private double _dDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sDryBulbTemperatureReadingCurrentUnits = "----";

        private string _sWetBulbTemperatureReadingCurrentUnitsNoUnits = "----";
        private double _dWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sWetBulbTemperatureReadingCurrentUnits = "----";

        private string _sDewPointTemperatureReadingCurrentUnitsNoUnits = "----";
        private double _dDewPointTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sDewPointTemperatureReadingCurrentUnits = "----";

        private TimeSpan _timeSpanAvailableLogLogInterval = new TimeSpan(0, 0, 5);
        private DateTime _dtLoggerMinReadingDateTime = DateTime.MinValue;
        private DateTime _dtLoggerMaxReadingDateTime = DateTime.MinValue;
        private DateTime _dtLoggerMinReading2DateTime = DateTime.MinValue;
        private DateTime _dtLoggerMaxReading2DateTime = DateTime.MinValue;
        private double _dLoggerMinTemperatureReadingDegsC = double.NegativeInfinity;
        private double _dLoggerMaxTemperatureReadingDegsC = double.NegativeInfinity;
        private double _dLoggerAverageTemperatureReadingDegsC = double.NegativeInfinity;
        private double _dLoggerMinHumidityReadingPercentRH = double.NegativeInfinity;
        private double _dLoggerMaxHumidityReadingPercentRH = double.NegativeInfinity;
        private double _dLoggerAverageHumidityReadingPercentRH = double.NegativeInfinity;

        public Color LiveTemperatureBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color LiveHumidityBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        #endregion

        #region Page Layout

        public Color clrTabbedPageSelectedTabColor
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return Color.Black;
                }
                else
                {
                    return Color.White;
                }
            }
        }

        public Color clrSegmentedControlSelectedTextColor
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return Color.Black;
                }
                else
                {
                    return Color.White;
                }
            }
        }

        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return AppResources.TPIiOSMainGridPadding();
                }
                else
                {
                    return AppResources.OBDELIAAndroidMainGridPadding();
                }
            }
        }

        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return 0;
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        public int iButtonFontSize => App.ScaleSize(10);
        public int iTitleFontSize => App.ScaleSize(20);
        public int iReadingFontSize => App.ScaleSize(50);
        public int iUnitsFontSize => App.ScaleSize(15);
        public int iLoggerTitleFontSize => App.ScaleSize(30);

        public int iLargeTitleFontSize => App.ScaleSize(14);
        public int iLargeReadingFontSize => App.ScaleSize(35);
        public int iLargeUnitsFontSize => App.ScaleSize(10);

        public int iSmallTitleFontSize => App.ScaleSize(12);
        public int iSmallReadingFontSize => App.ScaleSize(25);
        public int iSmallUnitsFontSize => App.ScaleSize(8);

        public int iXSmallTitleFontSize => App.ScaleSize(10);
        public int iXSmallReadingFontSize => App.ScaleSize(16);
        public int iXSmallUnitsFontSize => App.ScaleSize(8);

        public Thickness unitsMarginSmall => new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(3), App.ScaleSize(1));
        public Thickness unitsMarginLarge => new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(4));

        public int iDuctTextFontSize => App.ScaleSize(10);
        public int iDuctText2FontSize => App.ScaleSize(8);
        public int iDuctText3FontSize => App.ScaleSize(7);

        public Thickness ductButtonMargin => new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0));
        public Thickness ductButtonPadding => new Thickness(App.ScaleSize(3), App.ScaleSize(0), App.ScaleSize(3), App.ScaleSize(0));
        public int iDuctButtonCornerRadius => App.ScaleSize(8);
        public int iDuctButtonBorderWidth => App.ScaleSize(1);

        public int iHeaderLabelFontSize => App.ScaleSize(10);
        public GridLength gridlengthHeaderLabelFontSize => new GridLength(2 * iHeaderLabelFontSize);
        public int iLabelFontSize => App.ScaleSize(10);

        public int iRowSpacing => App.ScaleSize(3);
        public int iMargin => App.ScaleSize(4);
        public int iPadding => App.ScaleSize(15);
        public int iCornerRadius => App.ScaleSize(15);
        public int iBorderWidth => App.ScaleSize(1);

        public Thickness topButtonMargin => new Thickness(App.ScaleSize(4), App.ScaleSize(4), App.ScaleSize(4), App.ScaleSize(0));
        public Thickness bottomButtonMargin => new Thickness(App.ScaleSize(4), App.ScaleSize(0), App.ScaleSize(4), App.ScaleSize(4));
        public Thickness twoLineButtonsPadding => new Thickness(App.ScaleSize(15), App.ScaleSize(5));

        #endregion

        #region Page Tabs

        /// <summary>
        /// Blank until the serial number has been read, so the title never shows a name without its
        /// serial.
        /// </summary>
        public string sPageTitle
        {
            get
            {
                if (sSerialNumber != "")
                {
                    _sPageTitle = _selectedDevice?.sName + " : " + sSerialNumber;
                }
                else
                {
                    _sPageTitle = "";
                }

                return _sPageTitle;
            }

        }

        private string _sPageTitle = "";

        public string sLiveThermoHygrometerTabHeading => READINGTYPE.LIVETHERMOHYGROMETER.Description();

        public string sLoggerTabHeading => READINGTYPE.LOGGER.Description();

        #endregion

        #region Main Page Labels and Readings

        public string sRelativeHumidityTitle => "Humidity";
        public string sDryBulbTemperatureTitle => "Dry Bulb";
        public string sWetBulbTemperatureTitle => "Wet Bulb";
        public string sDewPointTemperatureTitle => "Dew Point";


        /// <summary>
        /// Cycles through TEMPERATUREUNITS, wrapping to DegC after the last; this relies on the
        /// enum values running from 0 with no gaps.
        /// </summary>
        public RelayCommand TemperatureReadingGridTapCommand => new RelayCommand(() =>
        {
            int nMax = System.Enum.GetNames(typeof(TEMPERATUREUNITS)).Length;
            App.SettingsData.iTemperatureUnits++;
            if ((int)App.SettingsData.iTemperatureUnits >= nMax)
            {
                App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegC;
            }

            App.SettingsData.UpdateTemperatureUnits();

            _ = RefreshPage();
        });

        public string sBatteryLabel => "Battery:";

        public string sCreateReportButtonLabel => "Create Report";

        public string sDateTime => DateTime.Now.ToString();

        public string sHumidityUnits => App.SettingsData.sHumidityUnits;
        public string sTemperatureUnits => App.SettingsData.sTemperatureUnits;

        public string sRelativeHumidityReadingCurrentUnitsNoUnits
        {
            get
            {
                if (double.IsInfinity(_dRelativeHumidityReadingPercentRH))
                {
                    // Normalises positive infinity to the negative "no reading" marker as well.
                    _dRelativeHumidityReadingPercentRH = double.NegativeInfinity;
                    _sRelativeHumidityValueCurrentUnitsNoUnits = "----";
                    LiveHumidityBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sRelativeHumidityValueCurrentUnitsNoUnits = $"{_dRelativeHumidityReadingPercentRH:F1}";
                    LiveHumidityBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();

                }

                return _sRelativeHumidityValueCurrentUnitsNoUnits;
            }
        }

        public string sRelativeHumidityReadingCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dRelativeHumidityReadingPercentRH))
                {
                    _dRelativeHumidityReadingPercentRH = double.NegativeInfinity;
                    _sRelativeHumidityReadingCurrentUnits = "----";
                }
                else
                {
                    _sRelativeHumidityReadingCurrentUnits = $"{_dRelativeHumidityReadingPercentRH:F1}";
                    _sRelativeHumidityReadingCurrentUnits += $" {sHumidityUnits}";
                }

                return _sRelativeHumidityReadingCurrentUnits;
            }
        }

        public string sDryBulbTemperatureReadingCurrentUnitsNoUnits
        {
            get
            {
                if (double.IsInfinity(_dDryBulbTemperatureReadingDegsC))
                {
                    _dDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
                    _sDryBulbTemperatureReadingCurrentUnitsNoUnits = "----";
                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sDryBulbTemperatureReadingCurrentUnitsNoUnits = $"{SettingsData.ConvertDegCToCurrentUnits(_dDryBulbTemperatureReadingDegsC):F1}";
                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();

                }

                return _sDryBulbTemperatureReadingCurrentUnitsNoUnits;
            }
        }

        public string sDryBulbTemperatureReadingCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dDryBulbTemperatureReadingDegsC))
                {
                    _dDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
                    _sDryBulbTemperatureReadingCurrentUnits = "----";
                }
                else
                {
                    _sDryBulbTemperatureReadingCurrentUnits = $"{SettingsData.ConvertDegCToCurrentUnits(_dDryBulbTemperatureReadingDegsC):F1}";
                    _sDryBulbTemperatureReadingCurrentUnits += $" {sTemperatureUnits}";
                }

                return _sDryBulbTemperatureReadingCurrentUnits;
            }
        }

        public string sWetBulbTemperatureReadingCurrentUnitsNoUnits
        {
            get
            {
                if (double.IsInfinity(_dWetBulbTemperatureReadingDegsC))
                {
                    _dWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
                    _sWetBulbTemperatureReadingCurrentUnitsNoUnits = "----";
                }
                else
                {
                    _sWetBulbTemperatureReadingCurrentUnitsNoUnits = $"{SettingsData.ConvertDegCToCurrentUnits(_dWetBulbTemperatureReadingDegsC):F1}";

                }

                return _sWetBulbTemperatureReadingCurrentUnitsNoUnits;
            }
        }

        public string sWetBulbTemperatureReadingCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dWetBulbTemperatureReadingDegsC))
                {
                    _dWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
                    _sWetBulbTemperatureReadingCurrentUnits = "----";
                }
                else
                {
                    _sWetBulbTemperatureReadingCurrentUnits = $"{SettingsData.ConvertDegCToCurrentUnits(_dWetBulbTemperatureReadingDegsC):F1}";
                    _sWetBulbTemperatureReadingCurrentUnits += $" {sTemperatureUnits}";
                }

                return _sWetBulbTemperatureReadingCurrentUnits;
            }
        }

        public string sDewPointTemperatureReadingCurrentUnitsNoUnits
        {
            get
            {
                if (double.IsInfinity(_dDewPointTemperatureReadingDegsC))
                {
                    _dDewPointTemperatureReadingDegsC = double.NegativeInfinity;
                    _sDewPointTemperatureReadingCurrentUnitsNoUnits = "----";
                }
                else
                {
                    _sDewPointTemperatureReadingCurrentUnitsNoUnits = $"{SettingsData.ConvertDegCToCurrentUnits(_dDewPointTemperatureReadingDegsC):F1}";

                }

                return _sDewPointTemperatureReadingCurrentUnitsNoUnits;
            }
        }

        public string sDewPointTemperatureReadingCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dDewPointTemperatureReadingDegsC))
                {
                    _dDewPointTemperatureReadingDegsC = double.NegativeInfinity;
                    _sDewPointTemperatureReadingCurrentUnits = "----";
                }
                else
                {
                    _sDewPointTemperatureReadingCurrentUnits = $"{SettingsData.ConvertDegCToCurrentUnits(_dDewPointTemperatureReadingDegsC):F1}";
                    _sDewPointTemperatureReadingCurrentUnits += $" {sTemperatureUnits}";
                }

                return _sDewPointTemperatureReadingCurrentUnits;
            }
        }
        #endregion

        #region Logger Screen

        public string sLoggerTitle
        {
            get
            {
                if (bLoggerRunning)
                {
                    return "Logging";
                }
                else
                {
                    return "Logger";
                }

            }
        }

        public string sLoggerInfoText => "The Logger feature allows you to start the device logging data to internal memory on the device at a set interval.\r\n\r\nOnce logging has started you can disconnect the App from the device and the device will continue to log the data to memory for you.";

        #endregion

        #region Logger Info Section

        public int iLoggerInfoTextFontSize => App.ScaleSize(12);

        public int iDownloadAvailableTitleFontSize => App.ScaleSize(10);

        public string sDownloadAvailableTitle => string.Format("Download Available: {0:F}", _dtAvailableLogStartDateTime);

        public string sDownloadLogAndCreateReportTitle => "Download Log & Create Report";

        #endregion

        #region Logger Settings

        public int iLoggerSettingsTitleFontSize => App.ScaleSize(15);

        public int iLoggerSettingsTextFontSize => App.ScaleSize(10);

        public string sLoggerSettingsTitle => "Logger Settings";


        public string sEndDateTimeTitle => "End Date/Time:";

        public string sIntervalTitle => "Interval:";


        public Color pickerTitleColor => AppResources.OBDELIAThemeColor();
        public int iPickerLabelFontSize => App.ScaleSize(10);

        private DateTime _dtSelectedEndDateTime = DateTime.Now;
        private TimeSpan _timeSpanSelectedEndTime = DateTime.Now.TimeOfDay;
        /// <summary>
        /// int.MinValue means "not yet read"; the getters then fill the value from
        /// timeSpanSelectedLogInterval.
        /// </summary>
        private int _iLoggerIntervalMins = int.MinValue;
        private int _iLoggerIntervalSecs = int.MinValue;
        private int _iCalculatedNumberofLogsWanted = 5;
        private string _sLoggingSettingsErrorMessage = "";
        private bool _bAreLoggerSettingsValid;

        public DateTime dtSelectedEndDateTime
        {
            get => _dtSelectedEndDateTime;
            set
            {
                
                if (Set(ref _dtSelectedEndDateTime, value))
                {
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                };
            }
        }

        public TimeSpan timeSpanSelectedEndTime
        {
            get
            {
                return _timeSpanSelectedEndTime;
            }
            set
            {
                if (Set(ref _timeSpanSelectedEndTime, value))
                {
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                };
            }
        }

        public TimeSpan timeSpanSelectedLogInterval = new TimeSpan(0, 0, 5);
        public int iLoggerIntervalMins
        {
            get
            {
                if (_iLoggerIntervalMins == System.Int32.MinValue)
                {
                    _iLoggerIntervalMins = timeSpanSelectedLogInterval.Minutes;
                }

                return _iLoggerIntervalMins;
            }
            set
            {
                if (Set(ref _iLoggerIntervalMins, value))
                {
                    // Rebuilds the interval from both pickers; if the other picker has never been
                    // read its field is still int.MinValue and goes into the TimeSpan as is.
                    timeSpanSelectedLogInterval = new TimeSpan(0, _iLoggerIntervalMins, _iLoggerIntervalSecs);
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                };
            }
        }

        public int iLoggerIntervalSecs
        {
            get
            {
                if (_iLoggerIntervalSecs == System.Int32.MinValue)
                {
                    _iLoggerIntervalSecs = timeSpanSelectedLogInterval.Seconds;
                }

                return _iLoggerIntervalSecs;
            }
            set
            {
                if (Set(ref _iLoggerIntervalSecs, value))
                {
                    timeSpanSelectedLogInterval = new TimeSpan(0, _iLoggerIntervalMins, _iLoggerIntervalSecs);
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                };
            }
        }

        private List<string> _listLoggerMinsInterval;
        public List<string> listLoggerMinsInterval
        {
            get
            {
                if (_listLoggerMinsInterval == null)
                {
                    _listLoggerMinsInterval = new List<string>();

                    for (int n = 0; n < 60; n++)
                    {
                        _listLoggerMinsInterval.Add($"{n} mins");
                    }
                }

                return _listLoggerMinsInterval;
            }
        }

        private List<string> _listLoggerSecsInterval;
        public List<string> listLoggerSecsInterval
        {
            get
            {
                if (_listLoggerSecsInterval == null)
                {
                    _listLoggerSecsInterval = new List<string>();

                    for (int n = 0; n < 60; n++)
                    {
                        _listLoggerSecsInterval.Add($"{n} secs");
                    }
                }

                return _listLoggerSecsInterval;
            }
        }



        public int iCountDownLabelFontSize => App.ScaleSize(16);

        public string sLoggingSettingsErrorMessage
        {
            get
            {
                return _sLoggingSettingsErrorMessage;
            }
            set
            {
                Set(ref _sLoggingSettingsErrorMessage, value);
            }
        }

        public Color clrDateTimePickerText
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return Color.Black;
                }
                else
                {
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// SP555, SP565 and SP597 hold 5000 logs; any other device type is taken as 10000.
        /// </summary>
        public int iMaxNumberofLogsAvailableOnDevice
        {
            get
            {
                if ((App.SelectedDeviceType == DEVICETYPE.SP555) || (App.SelectedDeviceType == DEVICETYPE.SP565) || (App.SelectedDeviceType == DEVICETYPE.SP597))
                {
                    return 5000;
                }
                else
                {
                    return 10000;
                }
            }
        }

        public bool bAreLoggerSettingsValid
        {
            get
            {
                return _bAreLoggerSettingsValid;
            }
            set
            {
                Set(ref _bAreLoggerSettingsValid, value);
            }
        }

        /// <summary>
        /// Validates the chosen end time and interval and works out how many logs that covers; also
        /// merges the picked time of day into the end date and sets the user-facing message.
        /// </summary>
        public bool CheckLoggerSettingsAreValid()
        {
            bool bSettingsValid = true;

            // The date picker and time picker are separate, so the end moment is rebuilt from the
            // date part plus the chosen time.
            _dtSelectedEndDateTime = _dtSelectedEndDateTime.Date + timeSpanSelectedEndTime;

            DateTime dtNow = System.DateTime.Now;

            if ((timeSpanSelectedLogInterval.Minutes < 0) ||
                (timeSpanSelectedLogInterval.Minutes > 59) ||
                (timeSpanSelectedLogInterval.Seconds < 0) ||
                (timeSpanSelectedLogInterval.Seconds > 59) ||
                (timeSpanSelectedLogInterval.TotalSeconds <= 0)
                )
            {
                sLoggingSettingsErrorMessage = $"Please change Logging 'Interval' to a valid number";
                bSettingsValid = false;
            }
            else
            {
                // The end must be at least one interval after now, so at least one log will be
                // taken.
                if (_dtSelectedEndDateTime < dtNow + timeSpanSelectedLogInterval)
                {
                    sLoggingSettingsErrorMessage = $"Please change Logging 'End Date/Time' & 'Interval' to Enable 'Start Logging'";
                    bSettingsValid = false;
                }
                else
                {

                    TimeSpan timeTemp = _dtSelectedEndDateTime - dtNow;

                    // Whole logs that fit before the end, e.g. 10 minutes at 5 s gives 600/5 =
                    // 120; a zero interval was refused above.
                    _iCalculatedNumberofLogsWanted = (int)(timeTemp.TotalSeconds / timeSpanSelectedLogInterval.TotalSeconds);

                    if (_iCalculatedNumberofLogsWanted > iMaxNumberofLogsAvailableOnDevice)
                    {
                        sLoggingSettingsErrorMessage = $"Please change settings so Log Count is < {iMaxNumberofLogsAvailableOnDevice}.";
                        bSettingsValid = false;

                    }
                }
            }

            if (bSettingsValid)
            {
                sLoggingSettingsErrorMessage = $"Number of Logs to take: {_iCalculatedNumberofLogsWanted}.";
            }

            return bSettingsValid;
        }

        #endregion

        #region Logging Status

        public int iLoggingStatusTitleTextFontSize => App.ScaleSize(15);
        public int iLoggingStatusInfoTextFontSize => App.ScaleSize(15);

        public TimeSpan dtLoggingElaspedTime = TimeSpan.Zero;
        public TimeSpan dtLoggingTimeLeft = TimeSpan.Zero;

        public string sLogCountInfoTitle => "Log Count";
        public string sLogCountInfo => $"{_iAvailableLogCurrentLogCount} of {_iAvailableLogNumberofLogsWanted}";
        public string sLoggingElaspedTimeTitle => "Logging Elasped Time";
        public string sLoggingElaspedTime => $"{dtLoggingElaspedTime:hh\\:mm\\:ss}";
        public string sLoggingTimeLeftTitle => "Logging Time Left";
        public string sLoggingTimeLeft => $"{dtLoggingTimeLeft:hh\\:mm\\:ss}";
        public string sLoggingIntervalTitle => "Logging Interval";
        public string sLoggingInterval
        {
            get
            {
                string sMin;
                string sSec;

                if (_timeSpanAvailableLogLogInterval.Minutes == 1)
                {
                    sMin = "minute";
                }
                else
                {
                    sMin = "minutes";
                }

                if (_timeSpanAvailableLogLogInterval.Seconds == 1)
                {
                    sSec = "second";
                }
                else
                {
                    sSec = "seconds";
                }

                return $"{_timeSpanAvailableLogLogInterval.Minutes} {sMin} : {_timeSpanAvailableLogLogInterval.Seconds} {sSec}";
            }
        }
        public string sExpectedLogEndDateTimeTitle => "Expected End Date/Time";
        public string sExpectedLogEndDateTime => string.Format("{0:F}", _dtAvailableLogEndDateTime);

        private DateTime _dtAvailableLogStartDateTime;
        private DateTime _dtAvailableLogEndDateTime;

        public string sBatteryPercentage => _sBatteryPercentage;

        private string _sBatteryPercentage = "";
        private Color _colorBatteryPercentage = Color.Green;

        public Color ColorBatteryPercentage
        {
            get
            {
                return _colorBatteryPercentage;
            }
            set
            {
                Set(ref _colorBatteryPercentage, value);
            }
        }


        #endregion

        #region Logger State

        private bool _bLoggerAvailable;
        private bool _bLoggerRunning;
        private bool _bLogDataAvailableForDownload;

        public bool bLoggerAvailable
        {
            get
            {
                return _bLoggerAvailable;
            }
            set
            {
                Set(ref _bLoggerAvailable, value);
            }
        }

        public bool bLoggerRunning
        {
            get
            {
                return _bLoggerRunning;
            }
            set
            {
                if (Set(ref _bLoggerRunning, value))
                {
                    RaisePropertyChanged("sLoggerTitle");
                    RaisePropertyChanged("sStartStopLoggerButtonLabel");
                    RaisePropertyChanged("rowHeightLoggingStartedDisplay");
                    RaisePropertyChanged("rowHeightLoggingStoppedDisplay");

                    // A running logger was started from settings that passed validation, so the
                    // settings are reported as valid while it runs.
                    if (_bLoggerRunning)
                    {
                        bAreLoggerSettingsValid = true;
                    }
                }
            }
        }

        public bool bLogDataAvailableForDownload
        {
            get
            {
                return _bLogDataAvailableForDownload;
            }
            set
            {
                if (Set(ref _bLogDataAvailableForDownload, value))
                {
                    RaisePropertyChanged("rowHeightLogDataAvailableForDownload");
                }
            }
        }

        public GridLength rowHeightLoggingStartedDisplay
        {
            get
            {
                if (bLoggerRunning)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(0);
                }
            }
        }

        public GridLength rowHeightLoggingStoppedDisplay
        {
            get
            {
                if (!bLoggerRunning)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(0);
                }
            }
        }

        public GridLength rowHeightLogDataAvailableForDownload
        {
            get
            {
                if (bLogDataAvailableForDownload)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(0);
                }
            }
        }

        public string sStartStopLoggerButtonLabel
        {
            get
            {
                if (bLoggerRunning)
                {
                    return "Stop Logging";
                }
                else
                {
                    return "Start Logging";
                }

            }
        }

        public RelayCommand OnStartStopLoggingButtonClicked => new RelayCommand(async () => await StartStopLogging());

        /// <summary>
        /// Start path: sets date, time, interval and log count on the device, then starts it. Stop
        /// path: stops it, refreshes state and offers to download.
        /// </summary>
        public async Task StartStopLogging()
        {
            bool bContinue;

            if (!bLoggerRunning)
            {
                // Starting a new log overwrites the old one, so confirmation is only asked when
                // downloaded data would be lost.
                bContinue = !bLogDataAvailableForDownload;

                if (!bContinue)
                {
                    bContinue = await _userDialogs.ConfirmAsync("This will overwrite any logged data on the device.  Continue?", "Start Logging", "Yes", "No");
                }

                if (bContinue)
                {
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();

                    if (!bAreLoggerSettingsValid)
                    {
                        return;
                    }

                    _userDialogs.ShowLoading("");

                    // Date and time are set before START so the device's log start time matches
                    // the phone clock.
                    await SendLoggerCommand(LOGGERCMD.SETCURRENTDATE);
                    await SendLoggerCommand(LOGGERCMD.SETCURRENTTIME);
                    await SendLoggerCommand(LOGGERCMD.SETINTERVAL);
                    await SendLoggerCommand(LOGGERCMD.SETENDLOGINDEX);
                    await SendLoggerCommand(LOGGERCMD.START);

                    await GetLoggerStatusAndUpdate();

                    StartloggerGetInfoAndUpdatePageTimer();

                    _userDialogs.HideLoading();
                }
            }
            else
            {
                _userDialogs.ShowLoading("");

                StoploggerGetInfoAndUpdatePageTimer();

                await SendLoggerCommand(LOGGERCMD.STOP);
                await GetLoggerStatusAndUpdate();
                await GetLoggerInfoAndUpdate();

                _userDialogs.HideLoading();

                bContinue = bLogDataAvailableForDownload;

                if (bContinue)
                {
                    bContinue = await _userDialogs.ConfirmAsync("Would you like to download the logged data now?", "Download Data", "Yes", "No");
                }

                if (bContinue)
                {
                    await DownloadLogAndCreateReport();
                }
            }
        }

        public RelayCommand OnDownloadLogAndCreateReportButtonClicked => new RelayCommand(async () => await DownloadLogAndCreateReport());

        /// <summary>
        /// Loops until the download completes, the user cancels, or the user declines a retry;
        /// partial samples are cleared before each retry.
        /// </summary>
        public async Task DownloadLogAndCreateReport()
        {
            GETLOGRETURNCODE logReturnCode = GETLOGRETURNCODE.ERROR;

            while (true)
            {
                logReturnCode = await GetLoggerDataAndUpdate();

                if (logReturnCode == GETLOGRETURNCODE.CANCELLED)
                {
                    return;
                }

                if (logReturnCode == GETLOGRETURNCODE.COMPLETED)
                {
                    await ShowReportPage(App.SelectedReadingType);
                    return;
                }

                currentReading.subReadings.Clear();

                if (!await _userDialogs.ConfirmAsync("Would you like to retry?", "Error Downloading", "Yes", "No"))
                {
                    return;
                }
            }
        }

        #endregion

        #region BLE Characteristic Reads Writes

        public async Task ReadSerialNumber()
        {
            await semaphoreSlimBLE.WaitAsync();

            try
            {
                sSerialNumber = "";
                if (serialnumberCharacteristic != null)
                {
                    await serialnumberCharacteristic.ReadAsync();
                    sSerialNumber = serialnumberCharacteristic?.StringValue;
                }
            }
            catch
            {
                sSerialNumber = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        public async Task ReadHardwareVersion()
        {
            await semaphoreSlimBLE.WaitAsync();

            try
            {
                sHardwareVersion = "";

                if (hardwareversionCharacteristic != null)
                {
                    await hardwareversionCharacteristic.ReadAsync();
                    sHardwareVersion = hardwareversionCharacteristic?.StringValue;
                }
            }
            catch
            {
                sHardwareVersion = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }
        public async Task ReadFirmwareVersion()
        {
            await semaphoreSlimBLE.WaitAsync();

            try
            {
                sFirmwareVersion = "";
                if (firmwareversionCharacteristic != null)
                {
                    await firmwareversionCharacteristic.ReadAsync();
                    sFirmwareVersion = firmwareversionCharacteristic?.StringValue;
                }
            }
            catch
            {
                sFirmwareVersion = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }

            // Logger support is detected only from the "-LOG" marker in the firmware version
            // string.
            if (sFirmwareVersion.Contains("-LOG"))
            {
                bLoggerAvailable = true;
            }
            else
            {
                bLoggerAvailable = false;
            }
            UpdateTabbedPages();

        }


        /// <summary>
        /// The battery level is the first byte of the characteristic value as a percent; above 50
        /// is green, 26..50 orange, 25 or less red.
        /// </summary>
        private async Task ReadBattery()
        {
            await semaphoreSlimBLE.WaitAsync();

            try
            {
                byte[] data = new byte[] { };

                if (batteryCharacteristic != null)
                {
                    data = await batteryCharacteristic.ReadAsync();

                    if (data != null)
                    {
                        // Only the first byte is used; an empty array leaves the previous text and
                        // colour unchanged.
                        foreach (var b in data)
                        {
                            int n = Convert.ToInt32(b);

                            if (n > 50)
                            {
                                ColorBatteryPercentage = Color.Green;
                            }
                            else if ((n > 25) && (n <= 50))
                            {
                                ColorBatteryPercentage = Color.DarkOrange;
                            }
                            else
                            {
                                ColorBatteryPercentage = Color.Red;
                            }

                            _sBatteryPercentage = (n).ToString();
                            _sBatteryPercentage += "%";

                            break;
                        }

                    }
                    else
                    {
                        ColorBatteryPercentage = Color.Black;
                        _sBatteryPercentage = "----";
                    }

                }
                else
                {
                    ColorBatteryPercentage = Color.Black;
                    _sBatteryPercentage = "----";
                }
            }
            catch
            {
                ColorBatteryPercentage = Color.Black;
                _sBatteryPercentage = "----";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        #endregion

        #region Logger Task

        /// <summary>
        /// Sends a raw UTF-8 command under the BLE lock; returns false if the characteristic is
        /// missing or the write throws.
        /// </summary>
        private async Task<bool> WriteLoggerCharacteristic(string sCMD)
        {
            if (loggerCharacteristic != null)
            {
                await semaphoreSlimBLE.WaitAsync();

                try
                {
                    byte[] encodedString = Encoding.UTF8.GetBytes(sCMD);
                    await loggerCharacteristic.WriteAsync(encodedString);

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    semaphoreSlimBLE.Release();
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Result text is checked only to show an error popup; a "Timeout" or any other reply is
        /// accepted silently.
        /// </summary>
        private async Task SendLoggerCommand(LOGGERCMD loggerCMD)
        {
            if (!bLoggerAvailable)
            {
                return;
            }

            string sRetVal = await WriteReadLoggerCharacteristic(loggerCMD);

            if ((sRetVal == "") || (sRetVal == "Error"))
            {
                // Popups are suppressed when the session is not ready, so errors during teardown
                // do not show.
                if (bConnectedAndReady)
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
            else if (sRetVal == "Timeout")
            {

            }
            else
            {
                if (sRetVal.Contains("OK"))
                {

                }
            }
        }

        private async Task GetLoggerStatusAndUpdate()
        {
            if (!bLoggerAvailable)
            {
                return;
            }

            string sRetVal = await WriteReadLoggerCharacteristic(LOGGERCMD.GETCURRENTSTATUS);

            if ((sRetVal == "") || (sRetVal == "Error"))
            {
                if (bConnectedAndReady)
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
            else if (sRetVal == "Timeout")
            {

            }
            else
            {
                // "logSTOP" is checked first; a reply containing neither leaves bLoggerRunning
                // unchanged.
                if (sRetVal.Contains("logSTOP"))
                {
                    bLoggerRunning = false;
                }
                else if (sRetVal.Contains("logSTART"))
                {
                    bLoggerRunning = true;
                }
            }
        }

        /// <summary>
        /// Parses the six space-separated fields L:count D:date T:time I:interval B:wanted plus one
        /// more, e.g. "L:12 D:2024/05/01 T:10/30/00 I:00/00/05 B:120 x"; any other field count is
        /// ignored.
        /// </summary>
        private async Task GetLoggerInfoAndUpdate()
        {
            if (!bLoggerAvailable)
            {
                return;
            }

            string sRetVal = await WriteReadLoggerCharacteristic(LOGGERCMD.GETCURRENTLOGINFO);

            if ((sRetVal == "") || (sRetVal == "Error"))
            {
                if (bConnectedAndReady)
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
            else if (sRetVal == "Timeout")
            {

            }
            else
            {
                if (sRetVal.Contains(" "))
                {
                    string[] parsedData = sRetVal.Split(' ');

                    if (parsedData != null)
                    {
                        if (parsedData.Length != 6)
                        {
                            return;
                        }


                        _iAvailableLogCurrentLogCount = Convert.ToInt32(parsedData[0].Replace("L:", ""));

                        if (_iAvailableLogCurrentLogCount < 0)
                        {
                            _iAvailableLogCurrentLogCount = 0;
                        }

                        string sDate = parsedData[1].Replace("D:", "");
                        // Unset dates are replaced with a fixed placeholder so the exact-format
                        // parse below does not throw.
                        if (sDate.Contains("-1") || sDate.Contains("00"))
                        {
                            sDate = "1999/01/01";
                        }


                        // The device separates time parts with "/", so they are turned into ":"
                        // for parsing.
                        string sTime = parsedData[2].Replace("T:", "").Replace("/", ":");
                        if (sTime.Contains("-1"))
                        {
                            sTime = "00:00:00";
                        }

                        string sInterval = parsedData[3].Replace("I:", "").Replace("/", ":");
                        // A missing or zero interval is treated as 5 seconds so end time and
                        // sample times keep advancing.
                        if (sInterval.Contains("-1") || sInterval.Contains("00:00:00"))
                        {
                            sInterval = "00:00:05";
                        }


                        _iAvailableLogNumberofLogsWanted = Convert.ToInt32(parsedData[4].Replace("B:", ""));

                        if (_iAvailableLogNumberofLogsWanted < 0)
                        {
                            _iAvailableLogNumberofLogsWanted = 0;
                        }

                        _timeSpanAvailableLogLogInterval = TimeSpan.Parse(sInterval);

                        string sStartDateTime = sDate + " " + sTime;

                        _dtAvailableLogStartDateTime = DateTime.ParseExact(sStartDateTime, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);

                        if (_iAvailableLogCurrentLogCount > 0)
                        {
                            bLogDataAvailableForDownload = true;
                        }
                        else
                        {
                            bLogDataAvailableForDownload = false;
                        }

                        // End = start + interval × logs wanted, e.g. 5 s × 120 = 10 minutes after
                        // start.
                        _dtAvailableLogEndDateTime = _dtAvailableLogStartDateTime + TimeSpan.FromTicks(_timeSpanAvailableLogLogInterval.Ticks * _iAvailableLogNumberofLogsWanted);

                        DateTime dtNow = DateTime.Now;

                        dtLoggingElaspedTime = dtNow - _dtAvailableLogStartDateTime;

                        dtLoggingTimeLeft = _dtAvailableLogEndDateTime - dtNow;

                        UpdateLoggerPageData();

                    }


                }
            }
        }


        public int _iAvailableLogCurrentLogCount = 0;

        public int _iAvailableLogNumberofLogsWanted = 0;

        /// <summary>
        /// Requests the full log and reads notifications until the expected count arrives, the user
        /// cancels, or a reply is missing, malformed or out of sequence.
        /// </summary>
        private async Task<GETLOGRETURNCODE> GetLoggerDataAndUpdate()
        {
            if (!bLoggerAvailable)
            {
                return GETLOGRETURNCODE.LOGGER_NOT_AVAILABLE;
            }

            if (!bLogDataAvailableForDownload)
            {
                return GETLOGRETURNCODE.NOT_DATA_AVAILABLE_ERROR;
            }


            var cts = new CancellationTokenSource();

            ProgressDialogConfig config = new ProgressDialogConfig
            {
                Title = "Downloading Logged Data",
                CancelText = "Cancel",
                IsDeterministic = true,
                OnCancel = cts.Cancel
            };
            progressDialog = _userDialogs.Progress(config);
            if (progressDialog != null)
            {
                progressDialog.Show();
            }

            GETLOGRETURNCODE logReturnCode = GETLOGRETURNCODE.ERROR;

            int iPercentage = 0;

            int iCurrentReadLogCount = 0;

            int iValue = 0;

            double dValue1 = 0;
            double dValue2 = 0;



            bool bValid = false;

            string[] parsedDataSingleReadings = null;

            // Each sample adds one interval before it is stored, so the first sample is stamped
            // one interval after the log start.
            DateTime dtSubReadingTakenDateTime = _dtAvailableLogStartDateTime;

            if (await WriteLoggerCharacteristic(LOGGERCMD.GETALLLOGGEDDATASTART.Description()))
            {

                while (true)
                {
                    if (cts.Token.IsCancellationRequested)
                    {
                        logReturnCode = GETLOGRETURNCODE.CANCELLED;
                        break;
                    }

                    try
                    {
                        // Waits up to 5 s for the next notification; the Reset right after makes
                        // the following wait block for a new reply.
                        string _sLoggerCharacteristicReading = await LoggerReadBackTask.WaitAsync(5000);
                        LoggerReadBackTask.Reset();

                        // Acknowledgements carry no data, so the loop waits again for the next
                        // notification.
                        if ((_sLoggerCharacteristicReading.Contains("OK")) || (_sLoggerCharacteristicReading.Contains("ok")))
                        {
                            // received value is the OK acknowledge so
                            // reset and wait for data value
                            continue;
                        }
                        else


                        if (string.IsNullOrEmpty(_sLoggerCharacteristicReading) || (_sLoggerCharacteristicReading.Contains("Error")))
                        {
                            logReturnCode = GETLOGRETURNCODE.ERROR;
                            break;
                        }
                        else if (_sLoggerCharacteristicReading.Contains("Timeout"))
                        {
                            logReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                            break;
                        }

                        _sLoggerCharacteristicReading = _sLoggerCharacteristicReading.Trim();

                        if (_sLoggerCharacteristicReading.Contains(","))
                        {
                            // Removes the space after a comma so splitting on spaces keeps each
                            // temp,hum pair together.
                            _sLoggerCharacteristicReading = _sLoggerCharacteristicReading.Replace(", ", ",");
                        }

                        bValid = false;
                        // One notification may hold several "index:temp,hum" items separated by
                        // spaces; a single item has no space but still has ":".
                        if (_sLoggerCharacteristicReading.Contains(" "))
                        {
                            parsedDataSingleReadings = _sLoggerCharacteristicReading.Split(' ');
                            bValid = true;
                        }
                        else if (_sLoggerCharacteristicReading.Contains(":"))
                        {
                            parsedDataSingleReadings = new string[] { _sLoggerCharacteristicReading };
                            bValid = true;
                        }

                        if (bValid)
                        {
                            if (parsedDataSingleReadings != null)
                            {
                                bool bFinished = false;

                                foreach (string sSingleReading in parsedDataSingleReadings)
                                {
                                    if ((!string.IsNullOrEmpty(sSingleReading)) && (sSingleReading.Contains(":")))
                                    {
                                        string[] parsedData = sSingleReading.Split(':');

                                        if ((parsedData.Length != 2) || (string.IsNullOrEmpty(parsedData[0])) || (string.IsNullOrEmpty(parsedData[1])))
                                        {
                                            logReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                            bFinished = true;
                                            break;
                                        }
                                        else
                                        {
                                            iValue = Convert.ToInt32(parsedData[0]);

                                            if (!string.IsNullOrEmpty(parsedData[1]))
                                            {
                                                if (parsedData[1].Contains(","))
                                                {
                                                    string[] parsedDataValues = parsedData[1].Split(',');
                                                    if ((parsedDataValues.Length != 2) || (string.IsNullOrEmpty(parsedDataValues[0])) || (string.IsNullOrEmpty(parsedDataValues[1])))
                                                    {
                                                        logReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                        bFinished = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        dValue1 = Convert.ToDouble(parsedDataValues[0], CultureInfo.InvariantCulture);
                                                        dValue2 = Convert.ToDouble(parsedDataValues[1], CultureInfo.InvariantCulture);

                                                    }
                                                }
                                            }

                                            // Indexes must run 0,1,2… in order; a gap or repeat
                                            // aborts the download as an extract error.
                                            if (iCurrentReadLogCount != iValue)
                                            {
                                                logReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                bFinished = true;
                                                break;
                                            }

                                            SubReadingModel sr = new SubReadingModel();

                                            sr.guidItemID = Guid.NewGuid();
                                            dtSubReadingTakenDateTime += _timeSpanAvailableLogLogInterval;
                                            sr.dtDateTimeReadingTaken = dtSubReadingTakenDateTime;
                                            sr.dTemperatureReadingDegsC = dValue1;
                                            sr.dHumidityReadingPercentRH = dValue2;

                                            currentReading.subReadings.Add(sr);

                                            iCurrentReadLogCount++;

                                            // Progress percent, e.g. 30 of 120 received gives 25.
                                            iPercentage = (int)(((double)iCurrentReadLogCount / _iAvailableLogCurrentLogCount) * 100);

                                            if (progressDialog != null)
                                            {
                                                if (progressDialog.IsShowing)
                                                {
                                                    progressDialog.PercentComplete = iPercentage;
                                                }
                                            }

                                            // Stops as soon as the count reported by the last info
                                            // read is reached; extra items in the same
                                            // notification are discarded.
                                            if (iCurrentReadLogCount == _iAvailableLogCurrentLogCount)
                                            {
                                                logReturnCode = GETLOGRETURNCODE.COMPLETED;
                                                bFinished = true;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        logReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                        bFinished = true;
                                        break;
                                    }
                                }

                                if (bFinished)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                logReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                break;
                            }


                        }
                        else
                        {
                            logReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                            break;
                        }

                    }
                    catch (TimeoutException)
                    {
                        logReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                        break;
                    }
                    catch (TaskCanceledException)
                    {
                        logReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                        break;
                    }
                    catch (Exception)
                    {
                        logReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                        break;
                    }
                }
            }
            else
            {
                logReturnCode = GETLOGRETURNCODE.SEND_ERROR;
            }

            // The stop command is sent whatever the outcome so the device ends its data stream.
            await SendLoggerCommand(LOGGERCMD.GETALLLOGGEDDATASTOP);

            if (progressDialog != null)
            {
                if (progressDialog.IsShowing)
                {
                    progressDialog.Hide();
                }
            }

            return logReturnCode;
        }


        
        /// <summary>
        /// Builds the command text, adding the "/"-separated value and "/ \r\n" ending for the set
        /// commands, writes it and waits for one reply; returns "Error" on write failure and
        /// "Timeout" when the wait is cancelled.
        /// </summary>
        private async Task<string> WriteReadLoggerCharacteristic(LOGGERCMD loggerCMD, int aiTimeoutmS = 5000)
        {
            string sRetVal;

            string sSend = "";
            string sItem = "";

            sSend = loggerCMD.Description();

            if (loggerCMD == LOGGERCMD.SETCURRENTDATE)
            {
                // Formatted with ":" then changed to "/" so the device gets e.g. "2024/05/01/
                // \r\n".
                sItem = DateTime.Now.ToString("yyyy:MM:dd", CultureInfo.InvariantCulture);
                sItem = sItem.Replace(":", "/") + "/ \r\n";
                sSend += sItem;
            }
            else if (loggerCMD == LOGGERCMD.SETCURRENTTIME)
            {
                sItem = DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                sItem = sItem.Replace(":", "/") + "/ \r\n";
                sSend += sItem;
            }
            else if (loggerCMD == LOGGERCMD.SETINTERVAL)
            {
                // Hours are sent too; the pickers can only give 0..59 minutes and seconds, so
                // hours stay 0.
                sItem = $"{timeSpanSelectedLogInterval.Hours}/{timeSpanSelectedLogInterval.Minutes}/{timeSpanSelectedLogInterval.Seconds}";
                sItem += "/ \r\n";
                sSend += sItem;
            }
            else if (loggerCMD == LOGGERCMD.SETENDLOGINDEX)
            {
                // Log count worked out by the last CheckLoggerSettingsAreValid call.
                sItem = $"{_iCalculatedNumberofLogsWanted.ToString()}";
                sItem += "/ \r\n";
                sSend += sItem;
            }

            if (await WriteLoggerCharacteristic(sSend))
            {
                try
                {

                    string sCharacteristicValue = await LoggerReadBackTask.WaitAsync(aiTimeoutmS);
                    LoggerReadBackTask.Reset();

                    return sCharacteristicValue;
                }
                catch (TaskCanceledException)
                {
                    return "Timeout";
                }
            }
            else
            {
                sRetVal = "Error";
            }
            return sRetVal;
        }

        #endregion

        public async Task LoggerPopup(string sMessage, Color clrBackColor)
        {
            if (!App.VMLocator.AlertPageVM.bVisible)
            {
                App.VMLocator.AlertPageVM.bVisible = true;

                var page = new AlertPage();
                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.OKMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(sLoggerTitle);
                App.VMLocator.AlertPageVM.SetMessageText(sMessage);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(clrBackColor);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page, true);

            }
        }


        /// <summary>
        /// Parses the latest live value, reads the battery on every sixth call, then raises only
        /// the properties for the visible tab.
        /// </summary>
        public async Task RefreshPage()
        {
            GetSP597DataAndCalcualteOtheValues();

            RaisePropertyChanged("sPageTitle");

            // Count runs 0..5 before reset, so the battery is read once per six refreshes (about
            // every 6 s with the 1 s timer).
            if (iBatteryRefreshPageCount == 0)
            {
                if (_selectedDevice.IsConnected)
                {
                    await ReadBattery();
                }
                else
                {
                    _sBatteryPercentage = "----";
                    ColorBatteryPercentage = Color.Black;
                }
            }

            iBatteryRefreshPageCount++;

            if (iBatteryRefreshPageCount > iReadBatteryEveryXRefreshPage)
            {
                iBatteryRefreshPageCount = 0;
            }

            RaisePropertyChanged("sDateTime");
            RaisePropertyChanged("sBatteryPercentage");

            if (App.SelectedReadingType != READINGTYPE.LOGGER)
            {
                RaisePropertyChanged("sRelativeHumidityReadingCurrentUnitsNoUnits");
                RaisePropertyChanged("sHumidityUnits");
                RaisePropertyChanged("LiveHumidityBackgroundColor");

                RaisePropertyChanged("sDryBulbTemperatureReadingCurrentUnitsNoUnits");
                RaisePropertyChanged("LiveTemperatureBackgroundColor");

                RaisePropertyChanged("sWetBulbTemperatureReadingCurrentUnitsNoUnits");

                RaisePropertyChanged("sDewPointTemperatureReadingCurrentUnitsNoUnits");
                RaisePropertyChanged("sTemperatureUnits");
                RaisePropertyChanged("bReportButtonEnabled");
            }
            else
            {
                UpdateLoggerPageData();
            }
        }


        /// <summary>
        /// Splits the latest "temperature,humidity" string; any other shape leaves sTemp and sHum
        /// empty, so both parses fail and the values become "no reading".
        /// </summary>
        public void GetSP597DataAndCalcualteOtheValues()
        {
            string sTemp = "";
            string sHum = "";

            string[] parsedData;


            parsedData = sTemperatureAndHumidityCharacteristicReading.Split(',');

            if (parsedData.Length != 2)
            {
                _dRelativeHumidityReadingPercentRH = double.NegativeInfinity;
                _dDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
                _dWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
                _dDewPointTemperatureReadingDegsC = double.NegativeInfinity;
            }
            else
            {
                sTemp = parsedData[0];
                sHum = parsedData[1];
            }

            if (!double.TryParse(sHum, NumberStyles.Float, CultureInfo.InvariantCulture, out _dRelativeHumidityReadingPercentRH))
            {
                _dRelativeHumidityReadingPercentRH = double.NegativeInfinity;
            }

            if (!double.TryParse(sTemp, NumberStyles.Float, CultureInfo.InvariantCulture, out _dDryBulbTemperatureReadingDegsC))
            {
                _dDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
            }

            // Wet bulb and dew point are only worked out from two valid values; otherwise they
            // have no value either.
            if (double.IsInfinity(_dRelativeHumidityReadingPercentRH) || double.IsInfinity(_dDryBulbTemperatureReadingDegsC))
            {
                _dWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
                _dDewPointTemperatureReadingDegsC = double.NegativeInfinity;
                return;
            }

            (double dWetBulbTemperatureReadingDegsC, double dDewPointTemperatureReadingDegsC, double dEnthalpy_kJ_kg) = GlobalHelper.CalculateWetDewAndEnthalpy(_dDryBulbTemperatureReadingDegsC, _dRelativeHumidityReadingPercentRH);
            _dWetBulbTemperatureReadingDegsC = dWetBulbTemperatureReadingDegsC;
            _dDewPointTemperatureReadingDegsC = dDewPointTemperatureReadingDegsC;

        }


        public void UpdateLoggerPageData()
        {
            // While stopped the settings are re-checked each refresh, since "now" moves and may
            // push the end time out of range.
            if (!bLoggerRunning)
            {
                CheckLoggerSettingsAreValid();
            }
            else
            {
                RaisePropertyChanged("sLogCountInfo");
                RaisePropertyChanged("sLoggingElaspedTime");
                RaisePropertyChanged("sLoggingTimeLeft");
                RaisePropertyChanged("sLoggingInterval");
                RaisePropertyChanged("sExpectedLogEndDateTime");
            }

            RaisePropertyChanged("sDownloadAvailableTitle");
        }
    }
}
