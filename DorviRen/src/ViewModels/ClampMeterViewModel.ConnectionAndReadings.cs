/*
 * Connects this view model to the chosen clamp meter over Bluetooth LE, reads its device details,
 * listens for reading notifications and keeps two one-shot timers that refresh the page and watch
 * for a silent link. A device selected on the scan screen comes in through the messenger.
 * InitialiseForFirstRunAndConnectToDevice clears all state, then ConnectToDevice and
 * ConnectDeviceAsync connect. GetServicesAndCharacteristics then fills the service and
 * characteristic fields, reads the device info and calls StartUpdatesAndTimersAsync. Each
 * notification sets _bReadingsUpdated and is relayed through MessagingCenter under readingKey to
 * ReadingCallBack, which parses the line and updates values, states and images. Any failure along
 * this chain ends in DisconnectAndGoBackXPages(1), which returns to the scan screen.
 */
using System;
using System.Threading.Tasks;
using DorviRen.Models;
using DorviRen.Utilities.Helpers;
using Plugin.BLE.Abstractions.Contracts;
using GalaSoft.MvvmLight.Command;
using DorviRen.Navigation;
using GalaSoft.MvvmLight.Messaging;
using DorviRen.Models.RecordModels;
using Acr.UserDialogs;
using Plugin.BLE.Abstractions.EventArgs;
using Xamarin.Essentials;
using DorviRen.Resources.Enums;
using GalaSoft.MvvmLight.Ioc;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using DorviRen.Pages;
using OxyPlot.Series;
using System.Threading;
using Newtonsoft.Json;
using Plugin.BLE.Abstractions;
using GalaSoft.MvvmLight.Views;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// View Model to control the Clamp Meter
    /// </summary>
    public partial class ClampMeterViewModel : AutoBaseViewModel
    {
        #region private variables
        /// <summary>
        /// Holds the reading for the connected device. It is cleared by ClearData and by the
        /// restart message, and its sReferenceID is reset to "" each time a new device is taken on.
        /// </summary>
        public ReadingModel currentReading = new ReadingModel();

        /// <summary>
        /// Identifiers handed to GetServiceAsync and GetCharacteristicAsync in
        /// GetServicesAndCharacteristics. Each characteristic is looked up on one service:
        /// readingUUID on serviceUUID, the three text characteristics on deviceserviceUUID, and
        /// batteryUUID on batteryserviceUUID.
        /// </summary>
        private Guid deviceserviceUUID = Guid.Parse("0000180a-0000-1000-8000-00805f9b34fb");
        private Guid serialnumberUUID = Guid.Parse("00002a25-0000-1000-8000-00805f9b34fb");
        private Guid hardwareversionUUID = Guid.Parse("00002a27-0000-1000-8000-00805f9b34fb");
        private Guid firmwareversionUUID = Guid.Parse("00002a26-0000-1000-8000-00805f9b34fb");
        private Guid batteryserviceUUID = Guid.Parse("0000180f-0000-1000-8000-00805f9b34fb");
        private Guid batteryUUID = Guid.Parse("00002a19-0000-1000-8000-00805f9b34fb");
        private Guid serviceUUID = Guid.Parse("BA2CC24B-9BA4-4316-A285-6687FFC3B6AE");
        private Guid factoryServiceUUID = Guid.Parse("2192ADBD-7735-4EE9-92D6-03D069989544");
        private Guid readingUUID = Guid.Parse("6B33011C-383F-4070-9E33-4FCECDBE2DBE");

        /// <summary>
        /// Delay before the next page refresh. The timer is one-shot and is re-armed only after
        /// RefreshPage finishes, so refreshes never overlap and the real period is 1000 ms plus the
        /// time one refresh takes.
        /// </summary>
        private int _pageRefreshmS = 1000;
        /// <summary>
        /// Checked inside the callback on the main thread. A callback that was already queued when
        /// Change(Infinite) ran still executes, so clearing this flag is what makes that late
        /// callback do nothing.
        /// </summary>
        private bool _pageRefreshTimerRunning = true;
        /// <summary>
        /// Length of each watch window. At least one notification must arrive within every 2000 ms,
        /// or the link is treated as lost.
        /// </summary>
        private int _checkForDisconnectTimeoutmS = 2000;
        private bool _checkForDisconnectTimerRunning = true;

        int font_Data_Main = 1;
        int font_Data_Sub = 1;
        int font_Data_Record = 1;

        string liveINRUSHSource = "bt_inrush";
        string liveRECSource = "bt_rec";
        int mainRow = 1, mainRowSpan = 1;

        String sClampMeter_Main_Reading = valueClear,
               sClampMeter_Sub_Reading = "",
               sClampMeter_Seg_Main_Reading = "",
               sClampMeter_Seg_Sub_Reading = "",
               sClampMeter_Rel_Reading = valueClear,
               sClampMeter_REC_MAX_Reading = valueClear,
               sClampMeter_REC_MIN_Reading = valueClear,
               sClampMeter_REC_AVG_Reading = valueClear,
               sClampMeter_INRUSH_Reading = valueClear,
               sClampMeter_HOLD_Reading = valueClear,
               sClampMeter_Main_Unit = "";
        String sClampMeter_Sub_Unit { get; set; } = "";
        /// <summary>
        /// The numeric counterparts of the display strings start as NaN, so a slot that has never
        /// had a reading stays distinct from a reading of 0.
        /// </summary>
        public double ClampMeter_Main_DReading { get; set; } = double.NaN;
        public double ClampMeter_Sub_DReading { get; set; } = double.NaN;
        public double ClampMeter_Rel_DReading { get; set; } = double.NaN;
        public double ClampMeter_REC_MAX_DReading { get; set; } = double.NaN;
        public double ClampMeter_REC_MIN_DReading { get; set; } = double.NaN;
        public double ClampMeter_REC_AVG_DReading { get; set; } = double.NaN;
        public double ClampMeter_INRUSH_DReading { get; set; } = double.NaN;
        public double ClampMeter_HOLD_DReading { get; set; } = double.NaN;
        #endregion

        #region ClampMeter Binding
        public CLAMPMETER_DEVICE_TYPE ClampMeter_DeviceType { get; set; } = CLAMPMETER_DEVICE_TYPE.None;
        public String SubTitle { get; set; } = "";
        public String Sub2Title { get; set; } = "";
        public Color LiveClampMeterBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        String imageSource_Unit_Main = "";
        String imageSource_Unit_Main2 = "";
        String imageSource_Unit_Main3 = "";
        String imageSource_Unit_Main4 = "";
        String imageSource_Unit_Sub = "";
        String imageSource_Unit_Sub2 = "";
        String imageSource_State = "";
        String imageSource_ViewState = "";
        String imageSource_Funtion = "";
        String imageSource_Blur = "";
        #endregion

        #region ClampMeter state Binds
        /// <summary>
        /// Target states requested from the device. SetCommandCheck copies them into States_RNG,
        /// States_FUN and States_REC only when the device replies OK to the matching command.
        /// </summary>
        public CLAMP_METER_RNG_STATE Set_Range { get; set; } = CLAMP_METER_RNG_STATE.NONE;
        public CLAMP_METER_FUN_STATE Set_Function { get; set; } = CLAMP_METER_FUN_STATE.NONE;
        public CLAMP_METER_REC_STATE Set_Rec { get; set; } = CLAMP_METER_REC_STATE.NONE;
        #endregion

        #region Device Info
        private string _sPageTitle = "";
        /// <summary>
        /// Filled by ReadSerialNumber, ReadHardwareVersion and ReadFirmwareVersion once
        /// GetServicesAndCharacteristics has found the characteristics. Each is reset to "" on a
        /// failed read.
        /// </summary>
        public string sSerialNumber { get; private set; } = "";
        public string sHardwareVersion { get; private set; } = "";
        public string sFirmwareVersion { get; private set; } = "";

        /// <summary>
        /// Reads the characteristic while holding semaphoreSlimBLE, so it cannot overlap other
        /// Bluetooth operations that take the same semaphore. The value is blanked first, so a null
        /// characteristic or a failed read leaves "" and not text left over from an earlier device.
        /// </summary>
        public async Task ReadHardwareVersion()
        {
            // The wait sits outside the try, so the Release in finally runs only after the
            // semaphore was actually acquired.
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

        /// <summary>
        /// Same pattern as ReadHardwareVersion, for the firmware text. It also gives "" when the
        /// characteristic is null or the read throws.
        /// </summary>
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
        }
        #endregion

        #region pageRefresh timer stuff
        /// <summary>
        /// A due time of 0 with an Infinite period fires the callback once at once. After that the
        /// callback re-arms the timer itself.
        /// </summary>
        private void StartPageRefreshTimer()
        {
            _pageRefreshTimerRunning = true;
            pageRefreshTimer.Change(0, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Clears the flag as well as disarming the timer, so a callback already queued on the main
        /// thread also does nothing.
        /// </summary>
        private void StopPageRefreshTimer()
        {
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a timer thread and moves all work to the main thread. It re-arms only while the
        /// flag is set and the device is connected. Once the device reports not connected the chain
        /// stops, and only StartPageRefreshTimer starts it again.
        /// </summary>
        public void PageRefreshTimerCallback(object info)
        {
            // needs to be on main thread to update visuals
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_pageRefreshTimerRunning)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {
                        await RefreshPage();
                        // StartUpdatesAndTimersAsync sets this flag after its own first refresh.
                        // The connecting progress dialog opened in ConnectDeviceAsync therefore
                        // stays up until the first timer refresh completes, and is then hidden
                        // once.
                        if (_bHideProgressCursorAfterPageRefresh)
                        {
                            _bHideProgressCursorAfterPageRefresh = false;
                            if (progressDialog != null && progressDialog.IsShowing)
                            {
                                progressDialog.Hide();
                            }
                        }

                        // Re-armed after the await, so the next callback starts 1000 ms after this
                        // refresh ends rather than on a fixed beat.
                        pageRefreshTimer.Change(_pageRefreshmS, System.Threading.Timeout.Infinite);
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// Replaces the container registration so the next resolve of ClampMeterViewModel builds a
        /// fresh instance. Cleanup() then runs on this old one.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            // reset the viewmodel!!!!
            SimpleIoc.Default.Unregister<ClampMeterViewModel>();
            SimpleIoc.Default.Register<ClampMeterViewModel>();
            Cleanup();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="bluetoothLe"></param>
        /// <param name="adapter"></param>
        /// <param name="userDialogs"></param>
        public ClampMeterViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            // Resets the display state before anything else. Any exception here is swallowed so
            // that construction carries on.
            try
            {
                Clear_State();
                Clear_Visible_Enable();
                Clear_ImageSource();
                Clear_IntiliseCheck();
            }
            catch
            {
            }

            // Both timers are created disarmed. Nothing fires until StartCheckForDisconnectTimer
            // or StartPageRefreshTimer calls Change.
            checkForDisconnectTimer = new System.Threading.Timer(CheckForDisconnectTimerCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            pageRefreshTimer = new System.Threading.Timer(PageRefreshTimerCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            // Only navigationService is required. The Bluetooth and dialog services are stored as
            // passed in.
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _bluetoothLe = bluetoothLe;
            _userDialogs = userDialogs;

            // Connection loss raised by the adapter goes to the same handler as a silent link
            // detected by the check timer.
            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            // A device chosen on the scan screen arrives here; only OBDELIA285 and OBDELIA287
            // are handled, other types are ignored.
            Messenger.Default.Register<DeviceListItemModel>(this, selectedDevice =>
            {
                InitialiseForFirstRunAndConnectToDevice(selectedDevice);
            }, false);

            // Acts only on this one message text and only for the two handled device types. It
            // clears the reading and runs the whole start sequence again, including the message
            // subscription and both timers.
            Messenger.Default.Register<string>(this, async message =>
            {
                if (App.SelectedDeviceType == DEVICETYPE.OBDELIA285
                        || App.SelectedDeviceType == DEVICETYPE.OBDELIA287)
                {
                    if (message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
                    {
                        currentReading.ClearDetails();
                        await StartUpdatesAndTimersAsync();
                    }
                }
            }, false);
        }

        #region initialise/clean before/after page run
        /// <summary>
        /// Unsubscribes from relayed readings before clearing data, so no late notification writes
        /// into the state being reset. Other device types leave everything untouched.
        /// </summary>
        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType == DEVICETYPE.OBDELIA285
                   || App.SelectedDeviceType == DEVICETYPE.OBDELIA287)
            {
                ClearMessage();
                ClearData();

                _selectedDevice = selectedDevice;
                
                currentReading.sReferenceID = "";

                App.SelectedReadingType = READINGTYPE.LIVECLAMPMETER;

                // An already connected device skips the connect step; only its services are
                // looked up.
                if (!selectedDevice.IsConnected)
                {
                    ConnectToDevice(selectedDevice);
                }
                else
                {
                    Device_Type = (App.SelectedDeviceType == DEVICETYPE.OBDELIA285)? CLAMPMETER_DEVICE_TYPE.OBDELIA285_BT: CLAMPMETER_DEVICE_TYPE.OBDELIA287;
                    // The returned task is discarded, so the messenger handler returns at once
                    // while the lookup continues in the background.
                    _ = GetServicesAndCharacteristics(selectedDevice);
                }
            }
        }

        /// <summary>
        /// Puts the view model back to its pre-connect state and always returns true. Setting the
        /// services and characteristics to null makes later reads skip them, because
        /// ReadHardwareVersion and ReadFirmwareVersion test for null.
        /// </summary>
        private bool ClearData()
        {
            RotaryState = CLAMPMETER_ROTARY_STATE.OFF;
            currentReading.ClearDetails();

            bConnectedAndReady = false;
            Clear_ImageSource();
            Clear_IntiliseCheck();
            Clear_Visible_Enable();
            Clear_State();
            Clear_Value();

            // reset the services
            Service = null;
            BatteryService = null;
            DeviceService = null;
            FactoryService = null;

            // reset the characteristics
            FactoryCharacteristic = null;
            readingCharacteristic = null;
            batteryCharacteristic = null;
            serialnumberCharacteristic = null;
            hardwareversionCharacteristic = null;
            firmwareversionCharacteristic = null;

            // Both stop calls clear their running flags as well. This silences queued timer
            // callbacks and makes OnDeviceConnectionLost ignore events during the teardown.
            StopCheckForDisconnectTimer();
            StopPageRefreshTimer();
            _bHideProgressCursorAfterPageRefresh = false;
            _bReadingsUpdated = false;

            return true;
        }
        #endregion

        #region Tabbed Page Update stuff
        /// <summary>
        /// Adds the device page first and the clamp meter page second, which sets the tab order.
        /// </summary>
        public void InitialiseTabbedPages()
        {
            liveClampmeterDevicePage = new ClampmeterDevicePage();
            tabbedPages.Children.Add(liveClampmeterDevicePage);

            liveClampmeterPage = new ClampmeterPage();
            tabbedPages.Children.Add(liveClampmeterPage);
        }

        public void UpdateTabbedPages()
        {
        }

        /// <summary>
        /// Any graph touch state is cleared when the tab changes. The page type then picks the
        /// reading type: other page types leave App.SelectedReadingType as it was. The page is
        /// refreshed either way.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            if ((Record != null) && (Record.GraphModel != null))
            {
                Record.GraphModel.Touching = false;
            }

            if (currentPage is ClampmeterPage)
            {
                App.SelectedReadingType = READINGTYPE.LIVECLAMPMETER;
            }
            else if (currentPage is ClampmeterDevicePage)
            {
                App.SelectedReadingType = READINGTYPE.LIVEDEVICECLAMPMETER;
            }

            RefreshPage();
        }
        #endregion

        #region Connect / Disconnect from Device Code
        /// <summary>
        /// Disconnects every device the adapter reports as connected, so only the selected one
        /// remains. It then connects with showPrompt false, so no confirmation is asked.
        /// </summary>
        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            // disconnect from any connected devices
            foreach (var d in Adapter.ConnectedDevices)
            {
                await Adapter.DisconnectDeviceAsync(d);
            }

            bool bConnectedToDevice = await ConnectDeviceAsync(_selectedDevice, false);
            if (bConnectedToDevice)
            {
                // Any selected type other than OBDELIA285 is mapped to OBDELIA287; the messenger
                // handlers only call this for those two types.
                Device_Type = (App.SelectedDeviceType == DEVICETYPE.OBDELIA285)? CLAMPMETER_DEVICE_TYPE.OBDELIA285_BT: CLAMPMETER_DEVICE_TYPE.OBDELIA287;
                // Runs only after a successful connect. It fills the services and characteristics
                // and then starts the updates.
                await GetServicesAndCharacteristics(_selectedDevice);
            }
            else
            {
                // ConnectDeviceAsync has already gone back.
            }
        }

        /// <summary>
        /// Returns true at once for a device that is already connected, without showing any dialog.
        /// On success the progress dialog is left showing; the page refresh timer hides it later.
        /// Declining the prompt returns before the try, so device.Update is not called on that
        /// path.
        /// </summary>
        private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
            {
                return true;
            }

            if (showPrompt)
            {
                if (!await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?"))
                {
                    DisconnectAndGoBackXPages(1);       // go back to scan screen
                    return false;
                }
            }

            try
            {
                // Cancel on the dialog triggers this token, which is passed to
                // ConnectToDeviceAsync to stop the attempt.
                var cancellation = new System.Threading.CancellationTokenSource();

                var progressDialogConfig = new ProgressDialogConfig()
                {
                    Title = $"Connecting to '{device.sName} {device.sSN}'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cancellation.Cancel
                };
                progressDialog = _userDialogs.Progress(progressDialogConfig);
                progressDialog?.Show();

                await Adapter.ConnectToDeviceAsync(device.Device, default(ConnectParameters), cancellation.Token);

                return true;
            }
            catch (Exception ex)
            {
                // Any connect failure alerts, returns to the scan screen and reports false, so
                // ConnectToDevice goes no further.
                await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nReturning to Scan Screen");
                DisconnectAndGoBackXPages(1);       // go back to scan screen
                return false;
            }
            finally
            {
                device.Update();
            }
        }

        /// <summary>
        /// Looks up three services, then five characteristics, then reads the device info and
        /// starts updates, in that order. A service that is not found leaves its field null, so the
        /// later GetCharacteristicAsync call on it throws and is caught below. Only a null
        /// characteristic or the outer catch shows an alert; the inner catches go back silently.
        /// </summary>
        private async Task GetServicesAndCharacteristics(DeviceListItemModel device)
        {
            try
            {
                try
                {
                    Service = await device.Device.GetServiceAsync(serviceUUID);
                    BatteryService = await device.Device.GetServiceAsync(batteryserviceUUID);
                    DeviceService = await device.Device.GetServiceAsync(deviceserviceUUID);
                }
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);       // go back to scan screen
                    return;
                }
                
                try
                {
                    // Each characteristic is checked right after its lookup. The alert names the
                    // first one missing, and nothing after it is looked up.
                    readingCharacteristic = await Service.GetCharacteristicAsync(readingUUID);
                    if (readingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync($"Bluetooth Setup Incomplete: reading");
                        DisconnectAndGoBackXPages(1);       // go back to scan screen
                        return;
                    }
                    serialnumberCharacteristic = await DeviceService.GetCharacteristicAsync(serialnumberUUID);
                    if (serialnumberCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync($"Bluetooth Setup Incomplete: Serial Number");
                        DisconnectAndGoBackXPages(1);       // go back to scan screen
                        return;
                    }
                    hardwareversionCharacteristic = await DeviceService.GetCharacteristicAsync(hardwareversionUUID);
                    if (hardwareversionCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync($"Bluetooth Setup Incomplete: Hardware Version");
                        DisconnectAndGoBackXPages(1);       // go back to scan screen
                        return;
                    }
                    firmwareversionCharacteristic = await DeviceService.GetCharacteristicAsync(firmwareversionUUID);
                    if (firmwareversionCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync($"Bluetooth Setup Incomplete: Firmware Version");
                        DisconnectAndGoBackXPages(1);       // go back to scan screen
                        return;
                    }
                    batteryCharacteristic = await BatteryService.GetCharacteristicAsync(batteryUUID);
                    if (batteryCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync($"Bluetooth Setup Incomplete: Battery");
                        DisconnectAndGoBackXPages(1);       // go back to scan screen
                        return;
                    }
                }
                catch (Exception e)
                {
                    DisconnectAndGoBackXPages(1);       // go back to scan screen
                    return;
                }

                try
                {
                    // The three reads come before StartUpdatesAndTimersAsync, so the serial and
                    // version text are already set when readings and page refreshes begin.
                    await ReadSerialNumber();
                    await ReadHardwareVersion();
                    await ReadFirmwareVersion();
                    await StartUpdatesAndTimersAsync();
                }
                catch (Exception e)
                {
                    ClearMessage();
                    DisconnectAndGoBackXPages(1);       // go back to scan screen
                    return;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    await _userDialogs.AlertAsync("Sorry, Bluetooth Communication Problem With Selected Device");
                    DisconnectAndGoBackXPages(1);       // go back to scan screen
                }
                catch
                {
                    DisconnectAndGoBackXPages(1);       // go back to scan screen
                }
            }
        }
        #endregion

        #region check for Disconnect Timer stuff
        /// <summary>
        /// Setting the flag first lets the immediate first check pass and arm the first 2000 ms
        /// window. Example: it fires at 0 with the flag true, clears it and arms for 2000 ms. If no
        /// notification sets the flag by 2000 ms, the next check finds it false.
        /// </summary>
        private void StartCheckForDisconnectTimer()
        {
            _bReadingsUpdated = true;

            _checkForDisconnectTimerRunning = true;
            checkForDisconnectTimer.Change(0, System.Threading.Timeout.Infinite);
        }

        private void StopCheckForDisconnectTimer()
        {
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        // don't async this timer callback as if the call to DisconnectAndGoBackXPages
        // takes too long it may run multiple times!!
        public void CheckForDisconnectTimerCallback(object info)
        {
            // needs to be on main thread to update visuals
            Device.BeginInvokeOnMainThread(() =>
            {
                // Exits quietly if checking has been stopped or the device already reports
                // disconnected. In that case the timer is not re-armed.
                if (_checkForDisconnectTimerRunning)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {
                        if (_bReadingsUpdated)
                        {
                            _bReadingsUpdated = false;
                            checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, System.Threading.Timeout.Infinite);
                        }
                        else
                        {
                            // While FirstTry is set, a silent window neither disconnects nor
                            // re-arms the timer, so checking stops until the timer is started
                            // again.
                            if (!FirstTry)
                            {
                                DisconnectAndSendConnectionLost();
                            }
                        }
                    }
                }
            });
        }
        #endregion

        #region Device Event Handlers

        /// <summary>
        /// Disconnects first, then takes the connection-lost path, so the user gets the same
        /// reconnect prompt as for a dropped link.
        /// </summary>
        private async void DisconnectAndSendConnectionLost()
        {
            if (_selectedDevice?.IsConnected ?? false)
            {
                await DisconnectDevice(_selectedDevice);
            }
            // The event arguments are built here because no adapter event exists for a timeout.
            // This reuses the reconnect-or-leave prompt.
            OnDeviceConnectionLost(this, new DeviceErrorEventArgs { Device = _selectedDevice?.Device });
        }

        /// <summary>
        /// Ignored while the disconnect check is not running, which covers the time before updates
        /// start and any time after ClearData. Choosing Yes reconnects through ConnectToDevice,
        /// which disconnects everything first and does not prompt again.
        /// </summary>
        private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            if (!_checkForDisconnectTimerRunning)
            {
                return;
            }

            if (await _userDialogs.ConfirmAsync($"Connection has been lost would you like to reconnect to device:\r\n\r\n'{_selectedDevice.sName} {_selectedDevice.sSN}'?", "", "Yes", "No"))
            {
                ConnectToDevice(_selectedDevice);
            }
            else
            {
                DisconnectAndGoBackXPages(1);       // go back to scan screen
            }
        }

        /// <summary>
        /// Only hides any loading indicator. The reconnect prompt comes from the connection-lost
        /// path.
        /// </summary>
        private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// Does nothing for a device already disconnected. Errors are shown in an alert and not
        /// rethrown. The finally block refreshes the device model and hides loading on every path,
        /// including the early return.
        /// </summary>
        private async Task DisconnectDevice(DeviceListItemModel device)
        {
            try
            {
                if (!device.IsConnected)
                {
                    return;
                }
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

        #endregion

        #region Start / Stop Device Updates code
        /// <summary>
        /// Subscribes to relayed readings first, so notifications reach ReadingCallBack as soon as
        /// they start. Then it turns on notifications, reads the initial device states, marks the
        /// device ready, starts the disconnect check, refreshes once, and starts the page refresh
        /// timer.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            initializeMessage();
            int iRetryCount = 0;

            iRetryCount = 0;
            // Tries up to four times, 100 ms apart. iRetryCount 0, 1 and 2 lead to a retry, and a
            // failure at 3 alerts and goes back. The handler is removed after each failure so that
            // retries do not attach it more than once.
            while (true)
            {
                bool error = false;
                try
                {
                    if (readingCharacteristic != null)
                    {
                        readingCharacteristic.ValueUpdated += readingCharacteristicOnValueUpdated;
                        await readingCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    error = true;
                }
                if (!error)
                {
                    break;
                }
                else
                {
                    if (readingCharacteristic != null)
                    {
                        readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync($"Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);       // go back to scan screen
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
            }

            try
            {
                // A false result or an exception alerts and navigates back, and stops there.
                if (!await Initialise_GetDeviceStates())
                {
                    await _userDialogs.AlertAsync($"Unable to start Updates please check you device is turned on and try again.", "Info");
                    DisconnectAndGoBackXPages(1);       // go back to scan screen
                    return;
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync($"Unable to start Updates please check you device is turned on and try again.", "Info");
                DisconnectAndGoBackXPages(1);       // go back to scan screen
                return;
            }

            // The report button's enabled state depends on this flag, so its change is raised by
            // hand.
            bConnectedAndReady = true;
            RaisePropertyChanged(nameof(bReportButtonEnabled));

            StartCheckForDisconnectTimer();

            await RefreshPage();
            // Set after the direct refresh, so the first timer callback is the one that hides the
            // connecting dialog.
            _bHideProgressCursorAfterPageRefresh = true;

            StartPageRefreshTimer();
        }

        /// <summary>
        /// Stops both timers and detaches the handler before asking the device to stop notifying,
        /// so nothing is processed during shutdown. The device request is skipped when the device
        /// is not connected, and its errors are ignored.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            ClearMessage();
            StopPageRefreshTimer();
            StopCheckForDisconnectTimer();
            bConnectedAndReady = false;
            RaisePropertyChanged(nameof(bReportButtonEnabled));

            if (readingCharacteristic != null)
            {
                readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
            }
            ClearMessage();

            if (!_selectedDevice.IsConnected)
            {
                return;
            }

            try
            {
                if (readingCharacteristic != null)
                {
                    await readingCharacteristic.StopUpdatesAsync();
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Resets values, state and rotary position before subscribing, so the first relayed line
        /// is parsed from a clean state.
        /// </summary>
        public void initializeMessage()
        {
            Clear_Value();
            Clear_State();
            RotaryState = CLAMPMETER_ROTARY_STATE.OFF;

            Xamarin.Forms.MessagingCenter.Instance.Subscribe<ClampMeterViewModel, string>(this, readingKey, async (sender, args) =>
            {
                await ReadingCallBack(args);
                // A notification may carry more than one line: each further full line is handled.
                while (CheckValues?.Contains("\r\n") ?? false)
                {
                    await ReadingCallBack("");
                }
            });
        }

        /// <summary>
        /// Removes this view model's readingKey subscription, so notifications still arriving are
        /// no longer parsed.
        /// </summary>
        public void ClearMessage()
        {
            Xamarin.Forms.MessagingCenter.Instance.Unsubscribe<ClampMeterViewModel, string>(this, readingKey);
        }

        /// <summary>
        /// Runs on the Bluetooth callback thread. The flag feeds the disconnect check, and the text
        /// is passed on through MessagingCenter to the subscriber added by initializeMessage.
        /// </summary>
        private void readingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;

            MessagingCenter.Instance.Send(this, readingKey, characteristicUpdatedEventArgs.Characteristic.StringValue);
        }
        #endregion

        /// <summary>
        /// DataPatternCheck may rewrite value through ref, and an empty result ends the call. Lines
        /// containing Unknown CMD are skipped. The FirstTry phase handles start-up replies;
        /// afterwards a line without a unit is a command reply and a line with one is a
        /// measurement. Any exception is swallowed, so a bad line is dropped without stopping later
        /// ones.
        /// </summary>
        async public Task ReadingCallBack(string value)
        {
            {
                try
                {
                    // The time is taken before parsing and passed to Check_Value with the unit.
                    DateTime Server_Time = DateTime.Now;

                    if (String.IsNullOrEmpty(DataPatternCheck(ref value)))
                    {
                        return;
                    }

                    if (value.Contains("Unknown CMD"))
                    {
                        // unknow CMD Received, It's a Reserved Value Point.
                        // So, Don't have to procress
                        return;
                    }

                    String sUnitUnit = Check_RotaryAndUnit(value);
                    // During FirstTry, a ROTGET reply, or a READ_SINGLE reply with changed images,
                    // closes the pending command and returns without updating the display. With no
                    // pending command the line is marked and parsed as normal. Any other pending
                    // command goes to GetCommandCheck and returns.
                    if (FirstTry)
                    {
                        if (CurrentCmd == ClampMeter_Command.ROTGET
                            || (CurrentCmd == ClampMeter_Command.READ_SINGLE && ImageSource_Changed))
                        {
                            CurrentCmd = ClampMeter_Command.NONE;
                            Initilise_Check = true;
                            return;
                        }
                        else if (CurrentCmd == ClampMeter_Command.NONE)
                        {
                            Initilise_Check = true;
                        }
                        else
                        {
                            GetCommandCheck(value.ToUpper(), CurrentCmd);
                            return;
                        }
                    }
                    // The checks run in order and the first match wins. A changed image source
                    // drops the pending command without reading the text. A line with both OK and
                    // RULES is treated as OK.
                    if (String.IsNullOrEmpty(sUnitUnit)) // unit is not Received.
                    {
                        String sCheck = value.ToUpper();
                        if (ImageSource_Changed)
                        {
                            CurrentCmd = ClampMeter_Command.NONE;
                        }
                        else if (sCheck.Contains("OK"))
                        {
                            SetCommandCheck();
                        }
                        else if (sCheck.Contains("RULES"))
                        {
                            SetCommandCheck(true);
                        }
                        else
                        {
                            GetCommandCheck(sCheck, CurrentCmd);
                        }
                    }
                    else
                    {
                        Check_Value(Server_Time, sUnitUnit);
                        Update_Value();
                    }
                    // These updates run for every line that gets past the FirstTry branch,
                    // including command replies, so states applied by SetCommandCheck show at
                    // once.
                    Update_State();
                    Update_ImageSource();
                    Update_Visible();
                }
                catch (Exception)
                {
                }
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// With check set, the pending command is dropped and false is returned without changing
        /// any state. Otherwise a recognised set command copies its target into the matching
        /// States_ field, the command is cleared, and true is returned. Commands listed with an
        /// empty case are only cleared.
        /// </summary>
        private bool SetCommandCheck(bool check = false)
        {
            if (check)
            {
                CurrentCmd = ClampMeter_Command.NONE;
                return false;
            }
            switch (CurrentCmd)
            {
                case ClampMeter_Command.SET_BT_REL_ON:
                    States_REL = CLAMP_METER_REL_STATE.ON;
                    break;
                case ClampMeter_Command.SET_BT_REL_OFF:
                    States_REL = CLAMP_METER_REL_STATE.OFF;
                    break;
                case ClampMeter_Command.SET_BT_REC:
                    // While IsUB_ROTCheck holds, this returns before CurrentCmd is reset.
                    // SET_BT_REC therefore stays pending, and States_REC is left unchanged.
                    if (IsUB_ROTCheck)
                    {
                        return true;
                    }
                    States_REC = Set_Rec;
                    break;
                case ClampMeter_Command.SET_BT_HOLD_ON:
                    States_HOLD = CLAMP_METER_HOLD_STATE.ON;
                    break;
                case ClampMeter_Command.SET_BT_HOLD_OFF:
                    States_HOLD = CLAMP_METER_HOLD_STATE.OFF;
                    break;
                case ClampMeter_Command.SET_BT_RNG_REF:
                    States_RNG = Set_Range;
                    break;
                case ClampMeter_Command.SET_BT_FUN:
                    States_FUN = Set_Function;
                    break;
                case ClampMeter_Command.SET_BT_INRUSH_ON:
                    States_INRUSH = CLAMP_METER_INRUSH_STATE.ON;
                    break;
                case ClampMeter_Command.SET_BT_INRUSH_OFF:
                    States_INRUSH = CLAMP_METER_INRUSH_STATE.OFF;
                    break;
                case ClampMeter_Command.READ_ON:
                    break;
                case ClampMeter_Command.READ_OFF:
                    break;
                case ClampMeter_Command.READ_SINGLE:
                    break;
                case ClampMeter_Command.SET_BT_RNG_AUTO:
                    break;
                case ClampMeter_Command.SET_BT_RNG_MANUAL:
                    break;
                case ClampMeter_Command.SET_BT_LIT_ON:
                    break;
                case ClampMeter_Command.SET_BT_LIT_OFF:
                    break;
                default:
                    break;
            }
            // Clearing the command here makes the next reply line be matched against no pending
            // command.
            CurrentCmd = ClampMeter_Command.NONE;
            return true;
        }
    }
}
