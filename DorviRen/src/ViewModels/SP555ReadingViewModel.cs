/*
 * Connects to one chosen Bluetooth LE anemometer and drives its live, multi-average and
 * timed-average reading tabs. The connect sequence is: connect to the device, fetch its three
 * services and five characteristics, read the battery and device strings, then subscribe to a
 * characteristic whose text holds a comma-separated velocity and temperature. Notifications only
 * store that raw text. A one-shot page-refresh timer, re-armed after each refresh, raises the
 * reading properties, and their getters parse the text, convert units and compute volume flow from
 * the duct size. A second one-shot timer treats two seconds without a notification as a lost
 * connection, then offers to reconnect or goes back. All tabs share one ReadingModel whose
 * sub-reading list is the log; average tests add samples to it and keep running sums, and the
 * report pages receive that reading through the Messenger after updates are stopped.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions.Contracts;
using DorviRen.Models;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DorviRen.Resources.Enums;
using Xamarin.Forms;
using DorviRen.Navigation;
using System.Globalization;
using System.Threading;
using DorviRen.Pages;
using Rg.Plugins.Popup.Services;
using DorviRen.Helpers;
using DorviRen.Utilities.Helpers;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// One instance serves the screen until OnPopAsync replaces its container registration, so the
    /// state below lives from one device selection to the page being popped.
    /// </summary>
    public class SP555ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Page references are kept so that UpdateTabbedPages can remove and later put back the
        /// same instances. They stay null until InitialiseTabbedPages runs.
        /// </summary>
        public SP555LiveContentPage livePage;
        public SP555MultiAverageContentPage multiAveragePage;
        public SP555TimedAverageContentPage timedAveragePage;
        /// <summary>
        /// Must be assigned before InitialiseTabbedPages is called, because that method adds
        /// children to it directly; UpdateTabbedPages returns at once while it is null.
        /// </summary>
        public TabbedPage tabbedPages;

        /// <summary>
        /// True only between a successful StartUpdatesAndTimersAsync and the next stop or clear.
        /// The report and test button properties return it, and the duct, log and live report
        /// commands check it before they act.
        /// </summary>
        private bool bConnectedAndReady = false;
        private INavigationServiceOBDELIA _navigationService;

        private readonly IBluetoothLE _bluetoothLe;

        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Each characteristic notification sets this and each passing disconnect check clears it.
        /// If it is still false at the next check, that counts as a lost connection.
        /// </summary>
        private bool _bReadingsUpdated = false;

        /// <summary>
        /// Holds the log (subReadings) and the report fields. The constructor's notification
        /// handler can replace the whole object with one sent back from another page, so never keep
        /// a separate reference to it.
        /// </summary>
        public ReadingModel currentReading = new ReadingModel();

        /// <summary>
        /// Returns the shared App.SettingsData, the same object the getters below read units,
        /// multipliers and duct sizes from.
        /// </summary>
        public SettingsModel SettingsData
        {
            get
            {
                return App.SettingsData;
            }
        }

        public IList<IService> Services { get; private set; }

        /// <summary>
        /// Device service
        /// </summary>
        public IService Service { get; private set; }

        public IService BatteryService { get; private set; }

        public IService DeviceService { get; private set; }

        /// <summary>
        /// Select device characteristic
        /// </summary>
        /// 
        public ICharacteristic velocityandtemperaturereadingCharacteristic { get; private set; }


        public ICharacteristic batteryCharacteristic { get; private set; }

        public ICharacteristic serialnumberCharacteristic { get; private set; }
        /// <summary>
        /// Filled by ReadSerialNumber and left empty on failure; sPageTitle shows nothing until
        /// this is non-empty.
        /// </summary>
        public string sSerialNumber { get; private set; } = "";
        public ICharacteristic hardwareversionCharacteristic { get; private set; }
        public string sHardwareVersion { get; private set; } = "";
        public ICharacteristic firmwareversionCharacteristic { get; private set; }
        public string sFirmwareVersion { get; private set; } = "";

        private DeviceListItemModel _selectedDevice;




        /// <summary>
        /// Basic service UUID
        /// </summary>
        private Guid serviceUUID = new Guid("ba2cc24b-9ba4-4316-a285-6687ffc3b6ae");
        /// <summary>
        /// GetServicesAndCharacteristics looks up this service and the three identifiers after it
        /// to get the serial number, hardware version and firmware version characteristics.
        /// </summary>
        private Guid deviceserviceUUID = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
        private Guid serialnumberUUID = new Guid("00002a25-0000-1000-8000-00805f9b34fb");
        private Guid hardwareversionUUID = new Guid("00002a27-0000-1000-8000-00805f9b34fb");
        private Guid firmwareversionUUID = new Guid("00002a26-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// The battery service and its characteristic. ReadBattery uses only the first byte of the
        /// characteristic's value, as a percentage.
        /// </summary>
        private Guid batteryserviceUUID = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        private Guid batteryUUID = new Guid("00002a19-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// The characteristic whose notifications carry the velocity,temperature text that the live
        /// getters split and parse.
        /// </summary>
        private Guid velocityandtemperaturereadingUUID =
            new Guid("f758e745-300f-4f56-9d66-dabce7cc05a3");

        /// <summary>
        /// Created by ConnectDeviceAsync and left showing when the connect succeeds. The first page
        /// refresh after StartUpdatesAndTimersAsync hides it, and DisconnectAndGoBackXPages hides
        /// it on the way out.
        /// </summary>
        private IProgressDialog progressDialog;

        /// <summary>
        /// The delay from the end of one page refresh to the start of the next. The timer is
        /// one-shot and re-armed after each refresh, so refreshes never overlap.
        /// </summary>
        private int _pageRefreshmS = 1000;
        private bool _pageRefreshTimerRunning = true;
        /// <summary>
        /// Set once updates start, so that the next refresh tick hides the connect progress dialog;
        /// the tick then clears it again.
        /// </summary>
        private bool _bHideProgressCursorAfterPageRefresh = false;

        /// <summary>
        /// A notification must arrive within this window after each check, or the device is treated
        /// as lost.
        /// </summary>
        private int _checkForDisconnectTimeoutmS = 2000;
        private bool _checkForDisconnectTimerRunning = true;

        /// <summary>
        /// Both timers are created dormant and run one tick at a time. Each callback re-arms its
        /// own timer with Change, and the Stop methods park the timers with Infinite.
        /// </summary>
        System.Threading.Timer pageRefreshTimer;
        System.Threading.Timer checkForDisconnectTimer;

        /// <summary>
        /// The interval of the timed-average sampling timer. At 2000 ms, a test that runs for 10
        /// seconds takes about five samples.
        /// </summary>
        int iTimedAverageVolumeFlowMs = 2000;

        /// <summary>
        /// Samples of the running average test, apart from the points already in the log, and the
        /// number of the latest sampling timer (an older one ends on its next tick).
        /// </summary>
        int _iAverageSampleCount = 0;
        int _iAddReadingToAverageTimer = 0;


        /// <summary>
        /// Counts page refreshes between battery reads. RefreshPage reads the battery when this is
        /// zero and wraps it after it passes iReadBatteryEveryXRefreshPage.
        /// </summary>
        public int iBatteryRefreshPageCount = 0;

        string _sPageTitle = "";
        bool _bPickersEnabled = true;
        bool _bCountdownTimerPickerVisible = true;
        /// <summary>
        /// RefreshPage resets the counter only when it exceeds this value, so 5 gives a battery
        /// read on every sixth refresh: the counter goes 0, 1, ... 5, then 6 wraps to 0.
        /// </summary>
        public int iReadBatteryEveryXRefreshPage = 5;

        /// <summary>
        /// Raw text of the latest notification. It is empty until one arrives, or when the value
        /// could not be read; the live getters split it again on every refresh.
        /// </summary>
        string sVelocityAndTemperatureCharacteristicReading = "";

        /// <summary>
        /// Negative infinity marks "no value". The getters then show ----, and AddToAverage treats
        /// an infinite average as "no samples yet" and starts the sum afresh.
        /// </summary>
        double _dAverageVolumeFlowReadingCFM = double.NegativeInfinity;
        double _dRunningSumVolumeFlowReadingCFM = double.NegativeInfinity;
        double _dAverageVelocityReadingMS = double.NegativeInfinity;
        double _dRunningSumVelocityReadingMS = double.NegativeInfinity;
        double _dAverageTemperatureReadingDegsC = double.NegativeInfinity;
        double _dRunningSumTemperatureReadingDegsC = double.NegativeInfinity;

        /// <summary>
        /// The latest parsed live values. The live getters write them during a refresh, and Add To
        /// Log and AddToAverage copy them as they are.
        /// </summary>
        double _dVolumeFlowReadingCFM = double.NegativeInfinity;
        double _dVelocityReadingMS = double.NegativeInfinity;
        double _dTemperatureReadingDegsC = double.NegativeInfinity;

        /// <summary>
        /// The last formatted text of each reading. The getters rebuild these on every read, and
        /// ---- means no value.
        /// </summary>
        string _sAverageVolumeFlowReadingCurrentUnitsNoUnits = "----";
        string _sVolumeFlowReadingCurrentUnitsNoUnits = "----";
        string _sVolumeFlowReadingCurrentUnits = "----";

        string _sAverageVelocityReadingCurrentUnitsNoUnits = "----";
        string _sVelocityReadingCurrentUnitsNoUnits = "----";
        string _sVelocityReadingCurrentUnits = "----";

        string _sAverageTemperatureReadingCurrentUnitsNoUnits = "----";
        string _sTemperatureReadingCurrentUnitsNoUnits = "----";
        string _sTemperatureReadingCurrentUnits = "----";

        /// <summary>
        /// Written by ReadBattery as the number followed by %, or ---- when the battery cannot be
        /// read. Writes to this field raise no change event, so RefreshPage raises
        /// sBatteryPercentage itself.
        /// </summary>
        string _sBatteryPercentage = "";
        /// <summary>
        /// Visibility of the test buttons. These flags also gate StartTest, PauseContinueTest,
        /// StopTest, AddToAverage and the two average report commands.
        /// </summary>
        bool _bStartTestVisible = true;
        bool _bAddStopTestVisible = true;
        bool _bReportExitTestVisible = true;
        Color _colorBatteryPercentage = Color.Green;
        /// <summary>
        /// Plain auto-properties without change notification. RefreshPage raises their names after
        /// the getters that assign them have run.
        /// </summary>
        public Color LiveVolumeFlowBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color LiveVelocityBackgroundColor { get; set; }  = AppResources.OBDELIAReadingBackgroundColor();
        public Color LiveTemperatureBackgroundColor { get; set; }  = AppResources.OBDELIAReadingBackgroundColor();

        /// <summary>
        /// The timed sampling timer reads this on every tick; setting it to true ends that timer
        /// within one interval.
        /// </summary>
        public bool bStopAddReadingToAverageTimer = false;
        bool _bMultiAverageTestStarted = false;
        bool _bTimedAverageTestStarted = false;

        /// <summary>
        /// Remembers the last test type, so that UpdateTabbedPages knows which pages to put back
        /// when it is called with NONE.
        /// </summary>
        private SP555ORSP565TESTTYPE gPreviousSP555TestType = SP555ORSP565TESTTYPE.NONE;

        /// <summary>
        /// Static, so only one characteristic read runs at a time across every instance of this
        /// view model, including an instance that replaces this one after OnPopAsync.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        public SP555ReadingViewModel(INavigationServiceOBDELIA navigationService,
            IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs)
            : base(adapter)
        {

            // The timers are created before any handler is registered, so the Stop calls in
            // ClearDataReadyForNextDevice always have a timer object to change.
            checkForDisconnectTimer = new System.Threading.Timer(CheckForDisconnectTimerCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            pageRefreshTimer = new System.Threading.Timer(PageRefreshTimerCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);


            // A missing navigation service fails here at once. The dialogs and Bluetooth objects
            // are stored without a null check.
            _navigationService = navigationService ??
                throw new ArgumentNullException("navigationService");


            _userDialogs = userDialogs;

            _bluetoothLe = bluetoothLe;


            // A connection loss reported by the adapter leads to the reconnect prompt; a plain
            // disconnect only hides the loading indicator.
            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;


            // A device chosen elsewhere arrives as a DeviceListItemModel, and receiving one starts
            // the whole connect sequence for this screen.
            Messenger.Default.Register<DeviceListItemModel>
                (this,
                (selectedDevice) =>
                {
                    InitialiseForFirstRunAndConnectToDevice(selectedDevice);
                });


            // Every string message reaches this handler, but only this exact text acts, and only
            // while SP555 is the selected device type. It clears the reading and restarts updates.
            // Task.Run runs the restart on the thread pool, and nothing awaits it.
            Messenger.Default.Register<String>
                (this,
                (message) =>
                {
                    if (App.SelectedDeviceType == DEVICETYPE.SP555)
                    {
                        if (message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
                        {
                            currentReading.ClearDetails();
                            Task.Run(async () => await StartUpdatesAndTimersAsync());
                        }
                    }
                });

            // Takes back the reading that was edited on another page, such as the sub-readings
            // page, and raises the two log-count properties. Only the notification text selects
            // this message; the device type is not checked here.
            Messenger.Default.Register<NotificationMessage<ReadingModel>>
                (this,
                async (message) =>
                {
                    if (message.Notification == "SP555ReadingViewModel-currentReading")
                    {
                        // Replaces the reading object itself, so the log and the report fields
                        // from here on are the other page's copy.
                        currentReading = (ReadingModel)message.Content;

                        RaisePropertyChanged("iSubReadingCount");
                        RaisePropertyChanged("sAddToLogButtonLabel");
                    }
                });
        }

        /// <summary>
        /// Runs only for SP555, and the order of its steps matters. Old state and timers are
        /// cleared first. The new device is stored before RefreshPage reads its IsConnected. The
        /// average tab is reset before the connect starts.
        /// </summary>
        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType == DEVICETYPE.SP555)
            {
                ClearDataReadyForNextDevice();

                _selectedDevice = selectedDevice;

                currentReading.sReferenceID = "";

                // RefreshPage is not awaited here. The battery characteristic has just been set to
                // null, so this refresh shows the battery as ---- until the characteristics are
                // fetched again.
                RefreshPage();

                // Start on Live tab
                App.SelectedReadingType = READINGTYPE.LIVEANEMOMETER;

                InitialiseAverageScreenForNewTest();

                // A device already connected is not reconnected; only its services are fetched.
                if (!selectedDevice.IsConnected)
                {
                    // ConnectToDevice is async void, so this method returns before the connection
                    // is made.
                    ConnectToDevice(selectedDevice);
                }
                else
                {
                    // The fetch runs without being awaited; any failure inside it leads back
                    // through DisconnectAndGoBackXPages.
                    _ = GetServicesAndCharacteristics(selectedDevice);
                }
            }
        }

        /// <summary>
        /// Returns the view model to its no-device state. Readings go back to the infinity marker,
        /// services and characteristics become null, both timers stop, and the battery counter
        /// returns to zero so the first refresh reads the battery. The sample count and the button
        /// visibility are reset by InitialiseAverageScreenForNewTest instead.
        /// </summary>
        private void ClearDataReadyForNextDevice()
        {
            currentReading.ClearDetails();
            bConnectedAndReady = false;

            sVelocityAndTemperatureCharacteristicReading = "";

            _dAverageVolumeFlowReadingCFM = double.NegativeInfinity;
            _dAverageVelocityReadingMS = double.NegativeInfinity;
            _dAverageTemperatureReadingDegsC = double.NegativeInfinity;
            _dRunningSumVolumeFlowReadingCFM = double.NegativeInfinity;
            _dRunningSumVelocityReadingMS = double.NegativeInfinity;
            _dRunningSumTemperatureReadingDegsC = double.NegativeInfinity;

            _dVolumeFlowReadingCFM = double.NegativeInfinity;
            _dVelocityReadingMS = double.NegativeInfinity;
            _dTemperatureReadingDegsC = double.NegativeInfinity;

            bMultiAverageTestStarted = false;
            bTimedAverageTestStarted = false;


            Service = null;
            BatteryService = null;
            DeviceService = null;

            velocityandtemperaturereadingCharacteristic = null;
            batteryCharacteristic = null;
            serialnumberCharacteristic = null;
            hardwareversionCharacteristic = null;
            firmwareversionCharacteristic = null;


            StopCheckForDisconnectTimer();
            StopPageRefreshTimer();
            _bHideProgressCursorAfterPageRefresh = false;
            _bReadingsUpdated = false;

            iBatteryRefreshPageCount = 0;

        }

        /// <summary>
        /// Adds the three pages in the order live, multi-average, timed-average. UpdateTabbedPages
        /// relies on those positions, 0, 1 and 2, when it puts pages back.
        /// </summary>
        public void InitialiseTabbedPages()
        {
            livePage = new SP555LiveContentPage();
            tabbedPages.Children.Add(livePage);

            multiAveragePage = new SP555MultiAverageContentPage();
            tabbedPages.Children.Add(multiAveragePage);

            timedAveragePage = new SP555TimedAverageContentPage();
            tabbedPages.Children.Add(timedAveragePage);
        }

        /// <summary>
        /// Starting a multi-average test leaves only the multi-average page, and starting a timed
        /// test leaves only the timed page. NONE puts back the pages the previous test removed, at
        /// their original indexes.
        /// </summary>
        public void UpdateTabbedPages(SP555ORSP565TESTTYPE aSP555TestType)
        {
            if (tabbedPages == null)
                return;

            if (aSP555TestType == SP555ORSP565TESTTYPE.MULTIAVERAGE)
            {
                if (livePage != null) tabbedPages.Children.Remove(livePage);
                if (timedAveragePage != null) tabbedPages.Children.Remove(timedAveragePage);
            }
            else if (aSP555TestType == SP555ORSP565TESTTYPE.TIMEDAVERAGE)
            {
                if (livePage != null) tabbedPages.Children.Remove(livePage);
                if (multiAveragePage != null) tabbedPages.Children.Remove(multiAveragePage);
            }
            else
            {
                // After MULTIAVERAGE, live is inserted at 0 and timed-average at 2. After
                // TIMEDAVERAGE, live is inserted at 0 and multi-average at 1. Any other previous
                // type inserts all three at 0, 1 and 2.
                if (gPreviousSP555TestType == SP555ORSP565TESTTYPE.MULTIAVERAGE)
                {
                    if (livePage != null) tabbedPages.Children.Insert(0, livePage);
                    if (timedAveragePage != null) tabbedPages.Children.Insert(2, timedAveragePage);
                }
                else if (gPreviousSP555TestType == SP555ORSP565TESTTYPE.TIMEDAVERAGE)
                {
                    if (livePage != null) tabbedPages.Children.Insert(0, livePage);
                    if (multiAveragePage != null) tabbedPages.Children.Insert(1, multiAveragePage);
                }
                else
                {
                    if (livePage != null) tabbedPages.Children.Insert(0, livePage);
                    if (multiAveragePage != null) tabbedPages.Children.Insert(1, multiAveragePage);
                    if (timedAveragePage != null) tabbedPages.Children.Insert(2, timedAveragePage);
                }
            }

            // Recorded last, so the next NONE call knows which pages to restore.
            gPreviousSP555TestType = aSP555TestType;
        }

        /// <summary>
        /// Used for a new device and after a test is exited. It shows Start Test only, zeroes the
        /// sample count and returns the averages to the infinity marker. It then raises the average
        /// texts, titles and button label, so they show ---- and no count.
        /// </summary>
        public void InitialiseAverageScreenForNewTest()
        {
            bMultiAverageTestStarted = false;
            bTimedAverageTestStarted = false;

            bStartTestVisible = true;
            bAddStopTestVisible = false;
            bReportExitTestVisible = false;
            _iAverageSampleCount = 0;
            _dAverageVolumeFlowReadingCFM = double.NegativeInfinity;
            _dAverageVelocityReadingMS = double.NegativeInfinity;
            _dAverageTemperatureReadingDegsC = double.NegativeInfinity;
            _dRunningSumVolumeFlowReadingCFM = double.NegativeInfinity;
            _dRunningSumVelocityReadingMS = double.NegativeInfinity;
            _dRunningSumTemperatureReadingDegsC = double.NegativeInfinity;

            RaisePropertyChanged("sAverageVolumeFlowReadingCurrentUnitsNoUnits");
            RaisePropertyChanged("sAverageVelocityReadingCurrentUnitsNoUnits");
            RaisePropertyChanged("sAverageTemperatureReadingCurrentUnitsNoUnits");
            RaisePropertyChanged("sAddToAverageButtonLabel");

            RaisePropertyChanged("sAverageVolumeFlowTitle");
            RaisePropertyChanged("sAverageVelocityTitle");
            RaisePropertyChanged("sAverageTemperatureTitle");
        }

        /// <summary>
        /// Maps the shown tab to the reading type that StartTest and the report commands read; any
        /// other page leaves the type unchanged. RefreshPage is started without being awaited.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {

            if (currentPage is SP555LiveContentPage)
            {
                App.SelectedReadingType = READINGTYPE.LIVEANEMOMETER;
            }
            else if (currentPage is SP555MultiAverageContentPage)
            {
                App.SelectedReadingType = READINGTYPE.MULTIAVERAGE;
            }
            else if (currentPage is SP555TimedAverageContentPage)
            {
                App.SelectedReadingType = READINGTYPE.TIMEDAVERAGE;
            }

            RefreshPage();
        }

        // Private methods
        // ***********************************************
        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            // Callers do not wait for this method. Every device the adapter lists as connected is
            // disconnected first. The chosen device is then connected without a confirmation
            // prompt, and its characteristics are fetched.
            _selectedDevice = selectedDevice;

            // Disconnect from any other devices
            foreach (IDevice device in Adapter.ConnectedDevices)
            {
                await Adapter.DisconnectDeviceAsync(device);
            }

            // On false, ConnectDeviceAsync has already alerted and gone back, so nothing more is
            // done here.
            if (await ConnectDeviceAsync(_selectedDevice, false) == true)
            {
                // And connect to the selected one
                await GetServicesAndCharacteristics(_selectedDevice);
            }
            else
            {
                // ConnectDeviceAsync has already gone back.
            }
        }

        /// <summary>
        /// Returns true at once for a device that is already connected. When showPrompt is set,
        /// declining the prompt goes back one page and returns false.
        /// </summary>
        private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
            {
                return true;
            }

            if (showPrompt &&
                !await _userDialogs.ConfirmAsync("Connect to device '" +
                device.sName + "'?"))
            {
                DisconnectAndGoBackXPages(1);

                return false;
            }

            try
            {
                // The progress dialog's Cancel fires this token. ConnectToDeviceAsync then ends
                // with an exception, and the catch below alerts and goes back, the same as for a
                // failed connect.
                var cancellationTokenSource = new CancellationTokenSource();

                ProgressDialogConfig passedConfig = new ProgressDialogConfig()
                {
                    Title = "Connecting to '" + device.sName + " " + device.sSN + "'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cancellationTokenSource.Cancel
                };

                progressDialog = _userDialogs.Progress(passedConfig);

                if (progressDialog != null)
                {
                    progressDialog.Show();
                }

                await Adapter.ConnectToDeviceAsync(device.Device,
                    default(Plugin.BLE.Abstractions.ConnectParameters),
                    cancellationTokenSource.Token);

                // The progress dialog stays up on success; the first refresh after updates start
                // hides it.
                return true;
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nReturning to Scan Screen");

                // Go back to the scan Page
                DisconnectAndGoBackXPages(1);

                return false;
            }
            finally
            {
                // Runs on success, failure and cancel alike.
                device.Update(null, null, null);
            }
        }

        /// <summary>
        /// Works in three stages, and a failure in any stage goes back one page. First it gets the
        /// three services, then the five characteristics, then it reads the battery and device
        /// strings and starts updates. A null characteristic first shows an alert naming which one
        /// is missing. Exceptions in the first two stages go back without an alert. The outer catch
        /// shows an alert and goes back, and if the alert itself throws it still goes back.
        /// </summary>
        private async Task GetServicesAndCharacteristics(DeviceListItemModel device)
        {
            try
            {
                try
                {
                    // If a service comes back null, the characteristic lookup on it below throws,
                    // and the second catch goes back without an alert.
                    Service = await device.Device.GetServiceAsync(serviceUUID);

                    BatteryService = await device.Device.GetServiceAsync(batteryserviceUUID);

                    DeviceService = await device.Device.GetServiceAsync(deviceserviceUUID);
                }
                catch (Exception ex)
                {
                    // Go back to the scan Page
                    DisconnectAndGoBackXPages(1);
                    return;
                }


                try
                {
                    velocityandtemperaturereadingCharacteristic = await Service.GetCharacteristicAsync(velocityandtemperaturereadingUUID);

                    if (velocityandtemperaturereadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: velocityandtemperature");

                        // Go back to the scan Page
                        DisconnectAndGoBackXPages(1);

                        return;
                    }

                    batteryCharacteristic = await BatteryService.GetCharacteristicAsync(batteryUUID);

                    if (batteryCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Battery");

                        // Go back to the scan Page
                        DisconnectAndGoBackXPages(1);

                        return;
                    }

                    serialnumberCharacteristic = await DeviceService.GetCharacteristicAsync(serialnumberUUID);
                    if (serialnumberCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Serial Number");

                        // Go back to the scan Page
                        DisconnectAndGoBackXPages(1);

                        return;
                    }

                    hardwareversionCharacteristic = await DeviceService.GetCharacteristicAsync(hardwareversionUUID);
                    if (hardwareversionCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Hardware Version");

                        // Go back to the scan Page
                        DisconnectAndGoBackXPages(1);

                        return;
                    }

                    firmwareversionCharacteristic = await DeviceService.GetCharacteristicAsync(firmwareversionUUID);
                    if (firmwareversionCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Firmware Version");

                        // Go back to the scan Page
                        DisconnectAndGoBackXPages(1);

                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Go back to the scan Page
                    DisconnectAndGoBackXPages(1);
                    return;
                }

                try
                {
                    // The reads run one after another, each holding the shared semaphore in turn.
                    // All four catch their own errors and leave empty or ---- text, so this stage
                    // does not stop on a failed read.
                    await ReadBattery();
                    await ReadSerialNumber();
                    await ReadHardwareVersion();
                    await ReadFirmwareVersion();

                    // Updates start only after the device strings are read, so sPageTitle and the
                    // report already have the serial number when the first refresh runs.
                    await StartUpdatesAndTimersAsync();
                }
                catch (Exception ex)
                {
                    // Go back to the scan Page
                    DisconnectAndGoBackXPages(1);

                    return;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    await _userDialogs.AlertAsync("Sorry, Bluetooth Communication Problem With Selected Device");

                    // Go back to the scan Page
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
        /// Callers continue at once, since they do not wait for this method. It stops the timers
        /// and updates, disconnects if the device is still connected, may show the reminder popup,
        /// then goes back the given number of pages. GoBackXPagesAsync is not awaited. The method
        /// reads _selectedDevice, so a device must have been chosen before it is called.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            progressDialog?.Hide();
            _userDialogs.ShowLoading("Please wait");

            // Timers and updates are stopped before the disconnect, so neither a refresh nor a
            // disconnect check runs against a device that is going away.
            await StopUpdatesAndTimersAsync();

            bConnectedAndReady = false;

            if (_selectedDevice.IsConnected)
            {
                await DisconnectDevice(_selectedDevice);
            }

            _userDialogs.HideLoading();

            // The reminder is shown only when reminders are turned on and no alert page is already
            // visible. bVisible is set before the push, so a second call cannot stack another
            // popup on top.
            if (App.SettingsData.iReminderMessages == SHOWHIDE.SHOW && !App.VMLocator.AlertPageVM.bVisible)
            {
                App.VMLocator.AlertPageVM.bVisible = true;

                AlertPage page = new AlertPage();

                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                // The popup push is sent to the main thread, because this method can also be
                // reached from the Task.Run restart started in the constructor.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(page);
                });
            }

            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        /// <summary>
        /// Clears the text, then reads the characteristic and takes its text value; any error
        /// leaves the text empty. The semaphore is released in the finally block whatever happens.
        /// </summary>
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

        /// <summary>
        /// Follows the same pattern as ReadSerialNumber, for the hardware version string.
        /// </summary>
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

        /// <summary>
        /// Follows the same pattern as ReadSerialNumber, for the firmware version string.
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

        /// <summary>
        /// Uses only the first byte of the value, because the loop breaks after one pass. Above 50
        /// shows green, 26 to 50 dark orange, and 25 or less red; for example, 50 gives dark orange
        /// and 51 gives green. A null value, a null characteristic or an error shows ---- in black,
        /// and an empty array changes nothing.
        /// </summary>
        private async Task ReadBattery()
        {
            await semaphoreSlimBLE.WaitAsync();

            try
            {
                byte[] bytes = new byte[0];

                if (batteryCharacteristic != null)
                {
                    bytes = await batteryCharacteristic.ReadAsync();

                    if (bytes != null)
                    {
                        foreach (var i in bytes)
                        {

                            int iValue = Convert.ToInt32(i);

                            if (iValue > 50)
                            {
                                ColorBatteryPercentage = Color.Green;
                            }
                            else if (iValue > 25 && iValue <= 50)
                            {
                                ColorBatteryPercentage = Color.DarkOrange;
                            }
                            else
                            {
                                ColorBatteryPercentage = Color.Red;
                            }

                            // Written to the field, not to a notifying property; RefreshPage
                            // raises sBatteryPercentage afterwards.
                            _sBatteryPercentage = iValue.ToString();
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

        /// <summary>
        /// Replaces the container registration so that the next resolve of this type builds a new
        /// instance with fresh state, then calls Cleanup on this instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<SP555ReadingViewModel>();
            SimpleIoc.Default.Register<SP555ReadingViewModel>();

            Cleanup();
        }

        #region "Public Page Properties and Methods"
        /// <summary>
        /// iOS gets black and every other platform white. The next colour property and the padding
        /// below use the same split by platform.
        /// </summary>
        public Color clrTabbedPageSelectedTabColor
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return Color.Black;
                }

                return Color.White;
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

                return Color.White;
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

                return AppResources.OBDELIAAndroidMainGridPadding();
            }
        }

        /// <summary>
        /// No extra space on iOS; on other platforms, a scaled 10.
        /// </summary>
        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return 0;
                }

                return App.ScaleSize(10);
            }
        }

        /// <summary>
        /// The sizes below are fixed base values passed through App.ScaleSize, so they all change
        /// together with its scaling.
        /// </summary>
        public int iButtonFontSize { get { return App.ScaleSize(10); } }
        public int iLargeTitleFontSize { get { return App.ScaleSize(14); } }
        public int iLargeReadingFontSize { get { return App.ScaleSize(35); } }
        public int iLargeUnitsFontSize { get { return App.ScaleSize(10); } }
        public int iSmallTitleFontSize { get { return App.ScaleSize(12); } }
        public int iSmallReadingFontSize { get { return App.ScaleSize(25); } }
        public int iSmallUnitsFontSize { get { return App.ScaleSize(8); } }
        public int iXSmallTitleFontSize { get { return App.ScaleSize(10); } }
        public int iXSmallReadingFontSize { get { return App.ScaleSize(16); } }
        public int iXSmallUnitsFontSize { get { return App.ScaleSize(8); } }

        public Thickness unitsMarginSmall
        {
            get { return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(3), App.ScaleSize(1)); }
        }

        public Thickness unitsMarginLarge
        {
            get { return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(4)); }
        }

        public int iDuctTextFontSize { get { return App.ScaleSize(10); } }
        public int iDuctText2FontSize { get { return App.ScaleSize(8); } }
        public int iDuctText3FontSize { get { return App.ScaleSize(7); } }

        public Thickness ductButtonMargin
        {
            get { return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0)); }
        }

        public Thickness ductButtonPadding
        {
            get { return new Thickness(App.ScaleSize(3), App.ScaleSize(0), App.ScaleSize(3), App.ScaleSize(0)); }
        }

        public int iDuctButtonCornerRadius { get { return App.ScaleSize(8); } }
        public int iDuctButtonBorderWidth { get { return App.ScaleSize(1); } }
        public int iHeaderLabelFontSize { get { return App.ScaleSize(10); } }

        /// <summary>
        /// An absolute row height of twice the scaled header font size; if ScaleSize(10) returned
        /// 12, the row would be 24 units high.
        /// </summary>
        public GridLength gridlengthHeaderLabelFontSize
        {
            get { return new GridLength(2 * iHeaderLabelFontSize); }
        }

        public int iLabelFontSize { get { return App.ScaleSize(10); } }
        public int iPickerLabelFontSize { get { return App.ScaleSize(10); } }
        public int iCountDownLabelFontSize { get { return App.ScaleSize(16); } }
        public int iRowSpacing { get { return App.ScaleSize(3); } }
        public int iMargin { get { return App.ScaleSize(4); } }
        public int iPadding { get { return App.ScaleSize(15); } }
        public int iCornerRadius { get { return App.ScaleSize(15); } }
        public int iBorderWidth { get { return App.ScaleSize(1); } }

        public Thickness topButtonMargin
        {
            get { return new Thickness(App.ScaleSize(4), App.ScaleSize(4), App.ScaleSize(4), App.ScaleSize(0)); }
        }

        public Thickness bottomButtonMargin
        {
            get { return new Thickness(App.ScaleSize(4), App.ScaleSize(0), App.ScaleSize(4), App.ScaleSize(4)); }
        }

        public Thickness twoLineButtonsPadding
        {
            get { return new Thickness(App.ScaleSize(15), App.ScaleSize(5)); }
        }

        /// <summary>
        /// Rebuilt on every read. Once ReadSerialNumber has stored a non-empty value, the title is
        /// the device name, a colon and the serial number; before that it is empty. RefreshPage
        /// raises it on every refresh.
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

        public bool bPickersEnabled
        {
            get { return _bPickersEnabled; }
        }

        public bool bCountdownTimerPickerVisible
        {
            get { return _bCountdownTimerPickerVisible; }
            set { Set(ref _bCountdownTimerPickerVisible, value); }
        }

        /// <summary>
        /// Both properties report true only while updates are running. RefreshPage,
        /// StartUpdatesAndTimersAsync and StopUpdatesAndTimersAsync raise them.
        /// </summary>
        public bool bReportButtonEnabled
        {
            get { return (bConnectedAndReady); }
        }

        public bool bTestButtonEnabled
        {
            get { return (bConnectedAndReady); }
        }

        #endregion

        #region "Public Page Content Properties and Methods"
        // ***********************************************
        public string sLiveAnemometerTabHeading
        {
            // Tab titles come from the enum descriptions of the reading types, the same text that
            // ShowReportPage stores as the reading's reference ID.
            get { return EnumExtensions.Description(READINGTYPE.LIVEANEMOMETER); }
        }

        public string sMultiAverageTabHeading
        {
            get { return EnumExtensions.Description(READINGTYPE.MULTIAVERAGE); }
        }

        public string sTimedAverageTabHeading
        {
            get { return EnumExtensions.Description(READINGTYPE.TIMEDAVERAGE); }
        }

        public string sVolumeFlowTitle
        {
            get { return "Volume Flow"; }
        }

        public string sVelocityTitle
        {
            get { return "Velocity"; }
        }

        public string sTemperatureTitle
        {
            get { return "Temperature"; }
        }

        public string sDuctDetailsTitle
        {
            get { return "Duct Details:"; }
        }

        public string sRectangularTitle
        {
            get { return "Rectangular"; }
        }

        public string sRoundTitle
        {
            get { return "Round"; }
        }

        public string sReturnAirTitle
        {
            get { return "Return Air"; }
        }

        public string sSupplyAirTitle
        {
            get { return "Supply Air"; }
        }

        public string sDuctWidthTitle
        {
            get { return "Duct Width"; }
        }

        public string sDuctHeightTitle
        {
            get { return "Duct Height"; }
        }

        public string sDuctDiameterTitle
        {
            get { return "Duct Diameter"; }
        }

        public string sSetLabel { get { return "Set"; } }
        public string sCancelLabel { get { return "Cancel"; } }
        public string sInputErrorLabel { get { return "Please input a valid number!"; } }
        
        public string sTapReadingToChangeUnitsLabel
        {
            get { return "Tap Reading to change Units"; }
        }

        public int iTapReadingToChangeUnitsLabelFontSize
        {
            get { return App.ScaleSize(10); }
        }

        /// <summary>
        /// Each tap steps the volume flow unit to the next enum value, and wraps to CFM after the
        /// last name. A new command object is built on every read of the property.
        /// </summary>
        public RelayCommand VolumeFlowReadingGridTapCommand
        {

            get
            {
                return new RelayCommand(() =>
                {
                    int iCount = (Enum.GetNames(typeof(VOLUMEFLOWUNITS)).Length);

                    App.SettingsData.iVolumeFlowUnits++;
                    // The wrap test compares the value with the number of names, so it expects the
                    // values to run from 0 to count minus one. With three names, value 2 steps to
                    // 3 and wraps.
                    if ((int)(App.SettingsData.iVolumeFlowUnits) >= iCount)
                    {
                        App.SettingsData.iVolumeFlowUnits = VOLUMEFLOWUNITS.CFM;
                    }

                    // Only the average text is raised here; the live texts take up the new unit on
                    // the next page refresh.
                    App.SettingsData.UpdateVolumeFlowUnits();
                    RaisePropertyChanged("sAverageVolumeFlowReadingCurrentUnitsNoUnits");
                });
            }
        }

        /// <summary>
        /// Cycles the air velocity unit the same way, wrapping to MS; the live velocity text
        /// follows on the next page refresh.
        /// </summary>
        public RelayCommand VelocityReadingGridTapCommand
        {

            get
            {
                return new RelayCommand(() =>
                {
                    int iCount = (Enum.GetNames(typeof(AIR_VELOCITYUNITS)).Length);

                    App.SettingsData.iAirVelocityUnits++;
                    if ((int)(App.SettingsData.iAirVelocityUnits) >= iCount)
                    {
                        App.SettingsData.iAirVelocityUnits = AIR_VELOCITYUNITS.MS;
                    }

                    App.SettingsData.UpdateAirVelocityUnits();
                    RaisePropertyChanged("sAverageVelocityReadingCurrentUnitsNoUnits");
                });
            }
        }

        /// <summary>
        /// Cycles the temperature unit the same way, wrapping to DegC; the live temperature text
        /// follows on the next page refresh.
        /// </summary>
        public RelayCommand TemperatureReadingGridTapCommand
        {

            get
            {
                return new RelayCommand(() =>
                {
                    int iCount = (Enum.GetNames(typeof(TEMPERATUREUNITS)).Length);

                    App.SettingsData.iTemperatureUnits++;
                    if ((int)(App.SettingsData.iTemperatureUnits) >= iCount)
                    {
                        App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegC;
                    }

                    App.SettingsData.UpdateTemperatureUnits();

                    RaisePropertyChanged("sAverageTemperatureReadingCurrentUnitsNoUnits");
                });
            }
        }
        #endregion

        #region "Duct Settings Properties and Methods"

        public string sDuctWidth
        {
            get
            {
                // Shows the stored centimetres times the length multiplier, with two decimals,
                // then the unit text. With a multiplier of 10, a 30 cm width shows 300.00.
                string sText = String.Format("Width\r\n{0:F2} {1}", App.SettingsData.dDuctWidthCM * App.SettingsData.fLengthUnitsMultiplierFromCM, App.SettingsData.sLengthUnits);

                return sText;
            }
        }

        public string sDuctHeight
        {
            get
            {
                string sText = String.Format("Height\r\n{0:F2} {1}", App.SettingsData.dDuctHeightCM * App.SettingsData.fLengthUnitsMultiplierFromCM, App.SettingsData.sLengthUnits);

                return sText;
            }
        }

        public string sDuctDiameter
        {
            get
            {
                string sText = String.Format("Diameter\r\n{0:F2} {1}", App.SettingsData.dDuctDiameterCM * App.SettingsData.fLengthUnitsMultiplierFromCM, App.SettingsData.sLengthUnits);

                return sText;
            }
        }

        // Visibility of Square or Round settings controls
        public bool bRectangularDuctVisible
        {
            // Exactly one of these two flags is true for each of the two geometries.
            get { return (App.SettingsData.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR); }
        }

        public bool bRoundDuctVisible
        {
            get { return (App.SettingsData.enumDuctGeometry == DUCTGEOMETRY.ROUND); }
        }

        /// <summary>
        /// Setting a new geometry stores it in the settings and raises both visibility flags, so
        /// the matching size buttons appear. Setting the same value raises nothing.
        /// </summary>
        public DUCTGEOMETRY enumDuctGeometry
        {
            set
            {
                if (App.SettingsData.enumDuctGeometry != value)
                {
                    App.SettingsData.enumDuctGeometry = value;

                    RaisePropertyChanged("enumDuctGeometry");

                    RaisePropertyChanged("bRectangularDuctVisible");
                    RaisePropertyChanged("bRoundDuctVisible");
                }
            }

            get { return App.SettingsData.enumDuctGeometry; }
        }

        // Supply/Return Flow
        public DUCTFLOW enumDuctFlow
        {
            set
            {
                if (App.SettingsData.enumDuctFlow != value)
                {
                    App.SettingsData.enumDuctFlow = value;

                    RaisePropertyChanged("enumDuctFlow");
                }
            }

            get { return App.SettingsData.enumDuctFlow; }
        }

        /// <summary>
        /// Each read of the property builds a new command. The screen behind it refuses edits until
        /// updates are running.
        /// </summary>
        public RelayCommand OnDuctWidthButtonClicked
        {
            get { return new RelayCommand(async () => await ShowDuctWidthScreen()); }
        }

        /// <summary>
        /// Shows the current width in the dialog; a null result means Cancel and changes nothing.
        /// The number entered is in the current length units and is divided by the multiplier to
        /// store centimetres: 300 with a multiplier of 10 stores 30. All three duct texts are
        /// raised afterwards.
        /// </summary>
        private async Task ShowDuctWidthScreen()
        {
            if (!bReportButtonEnabled)
                return;

            string sNewValue = await InputLengthDialog(sDuctWidthTitle, 
                App.SettingsData.dDuctWidthCM, sSetLabel, sCancelLabel, 
                sInputErrorLabel);

            if (sNewValue != null)
            {
                // double.Parse uses the current culture, the same as the dialog's TryParse, so
                // text that passed validation also parses here.
                double dNewValue = double.Parse(sNewValue);
                App.SettingsData.dDuctWidthCM = dNewValue / App.SettingsData.fLengthUnitsMultiplierFromCM;

                RaisePropertyChanged("sDuctWidth");
                RaisePropertyChanged("sDuctHeight");
                RaisePropertyChanged("sDuctDiameter");
            }
        }

        public RelayCommand OnDuctHeightButtonClicked
        {
            get { return new RelayCommand(async () => await ShowDuctHeightScreen()); }
        }

        /// <summary>
        /// Follows the same flow as ShowDuctWidthScreen, storing the height in centimetres.
        /// </summary>
        private async Task ShowDuctHeightScreen()
        {
            if (!bReportButtonEnabled)
                return;

            string sNewValue = await InputLengthDialog(sDuctHeightTitle,
                App.SettingsData.dDuctHeightCM, sSetLabel, sCancelLabel,
                sInputErrorLabel);
            if (sNewValue != null)
            {
                double dNewValue = double.Parse(sNewValue);
                App.SettingsData.dDuctHeightCM = dNewValue / App.SettingsData.fLengthUnitsMultiplierFromCM;

                RaisePropertyChanged("sDuctWidth");
                RaisePropertyChanged("sDuctHeight");
                RaisePropertyChanged("sDuctDiameter");
            }
        }

        public RelayCommand OnDuctDiameterButtonClicked
        {
            get { return new RelayCommand(async () => await ShowDuctDiameterScreen()); }
        }

        /// <summary>
        /// Follows the same flow as ShowDuctWidthScreen, storing the diameter in centimetres.
        /// </summary>
        private async Task ShowDuctDiameterScreen()
        {
            if (!bReportButtonEnabled)
                return;

            string sNewValue = await InputLengthDialog(sDuctDiameterTitle,
                App.SettingsData.dDuctDiameterCM, sSetLabel, sCancelLabel,
                sInputErrorLabel);
            if (sNewValue != null)
            {
                double dNewValue = double.Parse(sNewValue);
                App.SettingsData.dDuctDiameterCM = dNewValue / App.SettingsData.fLengthUnitsMultiplierFromCM;

                RaisePropertyChanged("sDuctWidth");
                RaisePropertyChanged("sDuctHeight");
                RaisePropertyChanged("sDuctDiameter");
            }
        }

        /// <summary>
        /// Pushes a popup and waits for its completion source. The result is the validated text, or
        /// null for Cancel, and the popup is popped once the result arrives.
        /// </summary>
        private async Task<string> InputLengthDialog(string asTitleText,
            double adLengthCM,
            string asSaveButtonText,
            string asCancelButtonText,
            string asValidationText,
            bool abMustBeGreaterThanValueValidation = false,
            int aiMustBeGreaterThanValue = 0,
            string asMustbeBeGreaterThanText = "")
        {
            var contentPage = new LengthInputCancellableView(asTitleText, adLengthCM, asSaveButtonText, asCancelButtonText, asValidationText);
            var popup = new InputAlertDialogBase<string>(contentPage);

            // Set with empty text, or with text that does not parse as a double, shows the
            // validation text and leaves the popup open. Only valid text completes the source.
            contentPage.SaveButtonEventHandler += (sender, obj) =>
            {
                string sResult = ((LengthInputCancellableView)sender).TextInputResult;

                if (!string.IsNullOrEmpty(sResult))
                {
                    double dNumber = 0.0;

                    if (double.TryParse(sResult, out dNumber) == false)
                    {
                        ((LengthInputCancellableView)sender).IsValidationLabelVisible = true;
                        ((LengthInputCancellableView)sender).sValidationLabelText = asValidationText;
                        return;
                    }

                    ((LengthInputCancellableView)sender).IsValidationLabelVisible = false;

                    // Validation passed set result
                    popup.PageClosedTaskCompletionSource.TrySetResult(sResult);
                    return;
                }

                ((LengthInputCancellableView)sender).IsValidationLabelVisible = true;
                ((LengthInputCancellableView)sender).sValidationLabelText = asValidationText;
            };

            contentPage.CancelButtonEventHandler += (sender, obj) =>
            {
                // Cancel completes with null, which the duct screens treat as "no change".
                popup.PageClosedTaskCompletionSource.TrySetResult(null);
            };

            await PopupNavigation.Instance.PushAsync(popup);

            // Awaits the button handlers. Only the first Set or Cancel tap completes the source; a
            // second one can come before the popup is popped and is ignored.
            var result = await popup.PageClosedTask;

            // Popped only after a result arrives, so the popup stays on screen while validation
            // fails.
            await PopupNavigation.Instance.PopAsync();

            return result;
        }

        #endregion

        #region "Public Page Content Properties and Methods"
        // ***********************************************
        public string sBatteryLabel
        {
            get { return "Battery:"; }
        }

        public string sAverageVolumeFlowTitle
        {
            get
            {
                // The count appears only after the first sample: Average Volume Flow with no
                // samples, Average Volume Flow (3) after three.
                if (_iAverageSampleCount > 0)
                {
                    return String.Format("Average Volume Flow ({0})", _iAverageSampleCount);
                }

                return "Average Volume Flow";
            }
        }

        public string sAverageVelocityTitle
        {
            get
            {
                if (_iAverageSampleCount > 0)
                {
                    return String.Format("Average Velocity ({0})", _iAverageSampleCount);
                }

                return "Average Velocity";
            }
        }

        public string sAverageTemperatureTitle
        {
            get
            {
                if (_iAverageSampleCount > 0)
                {
                    return String.Format("Average Temperature ({0})", _iAverageSampleCount);
                }

                return "Average Temperature";
            }
        }

        public int iSubReadingCount
        {
            // The log size. It is raised whenever the log is added to, cleared or replaced.
            get { return (currentReading.subReadings.Count); }
        }

        public string sStartTestButtonLabel
        {
            get
            {
                return "Start Test";
            }
        }

        public string sPauseContinueTestButtonLabel
        {
            get
            {
                // Shows Continue while the stop flag is set, which happens after Pause and also
                // after Stop Test and Exit Test.
                if (bStopAddReadingToAverageTimer == true)
                {
                    return "Continue";
                }

                return "Pause";
            }
        }

        public string sStopTestButtonLabel
        {
            get
            {
                return "Stop Test";
            }
        }

        public string sExitTestButtonLabel
        {
            get
            {
                return "Exit Test";
            }
        }

        public string sAddToAverageButtonLabel
        {
            get
            {
                if (_iAverageSampleCount > 0)
                {
                    return String.Format("Add To Average ({0})", _iAverageSampleCount);
                }

                return "Add To Average";
            }
        }

        public string sCreateReportButtonLabel
        {
            get
            {
                return "Create Report";
            }
        }

        public string sAddToLogButtonLabel
        {
            get
            {
                // Counts every log entry, including the samples that average tests add.
                if (currentReading.subReadings.Count > 0)
                {
                    return String.Format("Add To Log ({0})", currentReading.subReadings.Count);
                }

                return "Add To Log";
            }
        }

        public string sViewLogButtonLabel
        {
            get
            {
                return "View";
            }
        }

        public string sClearLogButtonLabel
        {
            get
            {
                return "Clear";
            }
        }

        public bool bMultiAverageTestStarted
        {
            set { Set(ref _bMultiAverageTestStarted, value); }
            get { return _bMultiAverageTestStarted; }
        }

        public bool bTimedAverageTestStarted
        {
            set { Set(ref _bTimedAverageTestStarted, value); }
            get { return _bTimedAverageTestStarted; }
        }

        public bool bStartTestVisible
        {
            set { Set(ref _bStartTestVisible, value); }
            get { return _bStartTestVisible; }
        }

        // separates Start Test, Stop Test - Report/Exit Test options
        // Visibility of Add to Average (for sychnronisation with start and Stop Test)
        public bool bAddStopTestVisible
        {
            set { Set(ref _bAddStopTestVisible, value); }
            get { return _bAddStopTestVisible; }
        }

        // Visibility of Report or Exit Tesat buttons
        public bool bReportExitTestVisible
        {
            set { Set(ref _bReportExitTestVisible, value); }
            get { return _bReportExitTestVisible; }
        }


        public string sDateTime
        {
            get
            {
                // The current local time in the default format. It is raised on every refresh, so
                // it ticks with the page.
                return System.DateTime.Now.ToString();
            }
        }

        public string sVolumeFlowUnits
        {
            get
            {
                return App.SettingsData.sVolumeFlowUnits;
            }
        }

        public string sAirVelocityUnits
        {
            get
            {
                return App.SettingsData.sAirVelocityUnits;
            }
        }

        public string sTemperatureUnits
        {
            get
            {
                return App.SettingsData.sTemperatureUnits;
            }
        }

        public string sAverageVolumeFlowReadingCurrentUnitsNoUnits
        {
            get
            {
                // Infinity shows ----. Otherwise the text is the stored CFM average times the unit
                // multiplier, with two decimals; this getter only formats, and AddToAverage
                // computes the value.
                if (double.IsInfinity(_dAverageVolumeFlowReadingCFM))
                {
                    _sAverageVolumeFlowReadingCurrentUnitsNoUnits = "----";
                    _dAverageVolumeFlowReadingCFM = double.NegativeInfinity;

                    return _sAverageVolumeFlowReadingCurrentUnitsNoUnits;
                }

                _sAverageVolumeFlowReadingCurrentUnitsNoUnits = String.Format("{0:F2}", _dAverageVolumeFlowReadingCFM *
                                        App.SettingsData.fVolumeFlowUnitsMultiplierFromCFM);
                return _sAverageVolumeFlowReadingCurrentUnitsNoUnits;
            }
        }

        /// <summary>
        /// Volume flow is the velocity in ft/min times the cross-section in square feet, which
        /// gives CFM. It needs a finite velocity and temperature from this refresh, and positive
        /// sizes for the current geometry; otherwise it shows ---- and sets the infinity marker.
        /// </summary>
        public string sVolumeFlowReadingCurrentUnitsNoUnits
        {
            get
            {

                // Reads the fields that the velocity and temperature getters wrote earlier in the
                // same refresh, so raising this property before them would use the values from the
                // previous notification.
                if (double.IsInfinity(_dVelocityReadingMS) ||
                    double.IsInfinity(_dTemperatureReadingDegsC))
                {
                    _sVolumeFlowReadingCurrentUnitsNoUnits = "----";
                    _dVolumeFlowReadingCFM = double.NegativeInfinity;

                    LiveVolumeFlowBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();

                    return _sVolumeFlowReadingCurrentUnitsNoUnits;
                }

                // Only the sizes that the current geometry uses are checked, so a zero diameter
                // does not block a rectangular duct.
                if (App.SettingsData.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
                {
                    if ((App.SettingsData.dDuctHeightCM <= 0) ||
                        (App.SettingsData.dDuctWidthCM <= 0))
                    {
                        _sVolumeFlowReadingCurrentUnitsNoUnits = "----";
                        _dVolumeFlowReadingCFM = double.NegativeInfinity;

                        LiveVolumeFlowBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();

                        return _sVolumeFlowReadingCurrentUnitsNoUnits;
                    }
                }

                if (App.SettingsData.enumDuctGeometry == DUCTGEOMETRY.ROUND)
                {
                    if (App.SettingsData.dDuctDiameterCM <= 0)
                    {
                        _sVolumeFlowReadingCurrentUnitsNoUnits = "----";
                        _dVolumeFlowReadingCFM = double.NegativeInfinity;

                        LiveVolumeFlowBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();

                        return _sVolumeFlowReadingCurrentUnitsNoUnits;
                    }
                }

                // Example: 1 m/s is 196.85 ft/min, and a 30 by 30 cm duct is 900 cm², or 0.9688
                // ft², so the flow is about 190.70 CFM before the unit multiplier.
                double dReadingFeetMinute = 0;
                double dAreaSquareCM = 0;
                double dAreaSquareFeet = 0;

                // velocity ft/minute
                dReadingFeetMinute = _dVelocityReadingMS * 196.8503875732422;

                if (App.SettingsData.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
                {
                    dAreaSquareCM =
                        App.SettingsData.dDuctWidthCM * App.SettingsData.dDuctHeightCM;
                }
                else
                {
                    // Round ducts use pi times the radius squared: a 20 cm diameter gives 314.16
                    // cm², or 0.3382 ft², which is about 66.57 CFM at 1 m/s.
                    dAreaSquareCM = Math.PI * Math.Pow((App.SettingsData.dDuctDiameterCM / 2), 2);
                }

                // Converts square centimetres to square feet.
                dAreaSquareFeet = dAreaSquareCM * 0.00107639;

                // Cubic feet per minute
                _dVolumeFlowReadingCFM = dReadingFeetMinute * dAreaSquareFeet;

                // The CFM value is stored before the multiplier is applied, so log entries and
                // averages always hold CFM whatever unit is shown.
                _sVolumeFlowReadingCurrentUnitsNoUnits = String.Format("{0:F2}", _dVolumeFlowReadingCFM *
                                        App.SettingsData.fVolumeFlowUnitsMultiplierFromCFM);

                LiveVolumeFlowBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();

                return _sVolumeFlowReadingCurrentUnitsNoUnits;
            }
        }

        public string sVolumeFlowReadingCurrentUnits
        {
            get
            {
                // Reads the NoUnits getter first, which also recomputes the flow. It then appends
                // the unit only when a value exists, so "no value" shows ---- without a unit.
                _sVolumeFlowReadingCurrentUnits = sVolumeFlowReadingCurrentUnitsNoUnits;

                if (double.IsInfinity(_dVolumeFlowReadingCFM) == false)
                {
                    _sVolumeFlowReadingCurrentUnits += " " + App.SettingsData.sVolumeFlowUnits;
                }

                return _sVolumeFlowReadingCurrentUnits;
            }
        }

        public string sAverageVelocityReadingCurrentUnitsNoUnits
        {
            get
            {
                if (double.IsInfinity(_dAverageVelocityReadingMS))
                {
                    _sAverageVelocityReadingCurrentUnitsNoUnits = "----";
                    _dAverageVelocityReadingMS = double.NegativeInfinity;

                    return _sAverageVelocityReadingCurrentUnitsNoUnits;
                }

                if (App.SettingsData.iAirVelocityUnits == AIR_VELOCITYUNITS.FPM)
                {
                    // FPM shows whole numbers and other units one decimal; with a multiplier of
                    // 200, 2.5 m/s shows 500.
                    _sAverageVelocityReadingCurrentUnitsNoUnits = String.Format("{0:F0}", _dAverageVelocityReadingMS *
                                        App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
                }
                else
                {
                    _sAverageVelocityReadingCurrentUnitsNoUnits = String.Format("{0:F1}", _dAverageVelocityReadingMS *
                                        App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
                }

                return _sAverageVelocityReadingCurrentUnitsNoUnits;
            }
        }

        /// <summary>
        /// Splits the raw notification on commas and needs exactly two parts. Parsing uses the
        /// invariant culture, so the decimal mark must be a point: 2.5,21.4 gives 2.5 m/s. The
        /// parse writes straight into _dVelocityReadingMS, which the volume flow getter uses later
        /// in the same refresh.
        /// </summary>
        public string sVelocityReadingCurrentUnitsNoUnits
        {
            get
            {
                string[] stringSeparators = { "," };
                String[] sLines = sVelocityAndTemperatureCharacteristicReading.Split(stringSeparators,
                    StringSplitOptions.None);

                String sVelocityLine = "";
                String sTemperatureLine = "";


                // One part or three leaves the velocity part empty, so the parse below fails and
                // the text stays ----.
                if (sLines.Length == 2)
                {
                    sVelocityLine = sLines[0];
                    sTemperatureLine = sLines[1];
                }
                else
                {
                    _dVelocityReadingMS = double.NegativeInfinity;

                    _sVelocityReadingCurrentUnitsNoUnits = "----";

                    LiveVelocityBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }

                // Reading
                bool bResult = double.TryParse(sVelocityLine, NumberStyles.Float,
                    CultureInfo.InvariantCulture, out _dVelocityReadingMS);

                // A failed parse has already written 0 through the out argument, so the marker is
                // set back to negative infinity here.
                if (bResult == false)
                {
                    _dVelocityReadingMS = double.NegativeInfinity;

                    _sVelocityReadingCurrentUnitsNoUnits = "----";

                    LiveVelocityBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    // The same FPM rule as the average: whole numbers for FPM, one decimal for the
                    // other units.
                    if (App.SettingsData.iAirVelocityUnits == AIR_VELOCITYUNITS.FPM)
                    {
                        _sVelocityReadingCurrentUnitsNoUnits = String.Format("{0:F0}", _dVelocityReadingMS *
                                            App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
                    }
                    else
                    {
                        _sVelocityReadingCurrentUnitsNoUnits = String.Format("{0:F1}", _dVelocityReadingMS *
                                            App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
                    }

                    LiveVelocityBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }

                return _sVelocityReadingCurrentUnitsNoUnits;
            }
        }

        public string sVelocityReadingCurrentUnits
        {
            get
            {
                _sVelocityReadingCurrentUnits = sVelocityReadingCurrentUnitsNoUnits;

                if (double.IsInfinity(_dVelocityReadingMS) == false)
                {
                    _sVelocityReadingCurrentUnits += " " + App.SettingsData.sAirVelocityUnits;
                }

                return _sVelocityReadingCurrentUnits;
            }
        }

        public string sAverageTemperatureReadingCurrentUnitsNoUnits
        {
            get
            {
                if (double.IsInfinity(_dAverageTemperatureReadingDegsC))
                {
                    _sAverageTemperatureReadingCurrentUnitsNoUnits = "----";
                    _dAverageTemperatureReadingDegsC = double.NegativeInfinity;

                    return _sAverageTemperatureReadingCurrentUnitsNoUnits;
                }

                // The average is held in °C and converted to the chosen unit only when it is
                // formatted.
                _sAverageTemperatureReadingCurrentUnitsNoUnits = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(_dAverageTemperatureReadingDegsC));

                return _sAverageTemperatureReadingCurrentUnitsNoUnits;
            }
        }

        /// <summary>
        /// Uses the same split as the velocity getter and takes the second part as degrees Celsius;
        /// 2.5,21.4 stores 21.4. A failed parse sets the infinity marker, and that also blocks the
        /// volume flow.
        /// </summary>
        public string sTemperatureReadingCurrentUnitsNoUnits
        {
            get
            {
                string[] stringSeparators = { "," };
                String[] sLines = sVelocityAndTemperatureCharacteristicReading.Split(stringSeparators,
                    StringSplitOptions.None);

                String sVelocityLine = "";
                String sTemperatureLine = "";

                if (sLines.Length == 2)
                {
                    sVelocityLine = sLines[0];
                    sTemperatureLine = sLines[1];
                }
                else
                {
                    _sTemperatureReadingCurrentUnitsNoUnits = "----";
                    _dTemperatureReadingDegsC = double.NegativeInfinity;

                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }

                // Reading
                bool bResult = double.TryParse(sTemperatureLine, NumberStyles.Float,
                    CultureInfo.InvariantCulture, out _dTemperatureReadingDegsC);
                
                if (bResult == false)
                {
                    _sTemperatureReadingCurrentUnitsNoUnits = "----";
                    _dTemperatureReadingDegsC = double.NegativeInfinity;

                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    // Converts from the stored °C to the chosen unit, with one decimal.
                    _sTemperatureReadingCurrentUnitsNoUnits = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(_dTemperatureReadingDegsC));

                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }

                return _sTemperatureReadingCurrentUnitsNoUnits;
            }
        }

        public string sTemperatureReadingCurrentUnits
        {
            get
            {
                // Appends the unit only when the parse gave a finite value.
                _sTemperatureReadingCurrentUnits = sTemperatureReadingCurrentUnitsNoUnits;

                if (double.IsInfinity(_dTemperatureReadingDegsC) == false)
                {
                    _sTemperatureReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                }

                return _sTemperatureReadingCurrentUnits;
            }
        }

        public string sBatteryPercentage
        {
            get
            {
                return _sBatteryPercentage;
            }
        }

        /// <summary>
        /// The only battery property with change notification; ReadBattery sets it together with
        /// the text field.
        /// </summary>
        public Color ColorBatteryPercentage
        {
            set { Set(ref _colorBatteryPercentage, value); }
            get { return _colorBatteryPercentage; }
        }
        #endregion

        // Event Handlers
        // ***********************************************
        private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            // Acts only while the disconnect check is running, so a loss reported after
            // StopCheckForDisconnectTimer, during teardown, is ignored. Yes reconnects through
            // ConnectToDevice, which fetches the characteristics again and restarts updates; No
            // goes back. DisconnectAndSendConnectionLost also calls this handler directly.
            if (_checkForDisconnectTimerRunning == true)
            {
                if (await _userDialogs.ConfirmAsync("Connection has been lost would you like to reconnect to device:\r\n\r\n'"
                    + _selectedDevice.sName + " " + _selectedDevice.sSN + "'?", "", "Yes", "No"))
                {
                    ConnectToDevice(_selectedDevice);
                }
                else
                {
                    // Go back to the scan Page
                    DisconnectAndGoBackXPages(1);
                }
            }
        }

        /// <summary>
        /// Only clears the loading indicator.
        /// </summary>
        private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// A device that is not connected is not disconnected. The finally block still runs on that
        /// early return, calling Update and hiding the loading indicator. A disconnect error is
        /// shown with its message.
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
                device.Update(null, null, null);
                _userDialogs.HideLoading();
            }
        }


        /// <summary>
        /// Attaches the notification handler and starts updates, trying up to four times, 100 ms
        /// apart. On success it marks the device ready, starts the disconnect check, refreshes once
        /// and starts the refresh timer. A null characteristic skips the attempts and still counts
        /// as ready.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            Int32 iRetryCount = 0;

            // Retries x times to get updates going
            for (iRetryCount = 0; ; iRetryCount++)
            {
                try
                {
                    if (velocityandtemperaturereadingCharacteristic != null)
                    {
                        velocityandtemperaturereadingCharacteristic.ValueUpdated += velocityandtemperaturereadingCharacteristicOnValueUpdated;

                        await velocityandtemperaturereadingCharacteristic.StartUpdatesAsync();
                    }

                    break;
                }
                catch
                {
                    if (velocityandtemperaturereadingCharacteristic != null)
                    {
                        // The handler is detached on each failure, so a later success leaves only
                        // one subscription.
                        velocityandtemperaturereadingCharacteristic.ValueUpdated -= velocityandtemperaturereadingCharacteristicOnValueUpdated;
                    }

                    // Attempts 0 to 3 are made, and the method gives up when the fourth one fails.
                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");

                        DisconnectAndGoBackXPages(1);

                        return;
                    }
                    await Task.Delay(100);
                }
            }

            // Marked ready only after updates are running, which enables the report, test, duct
            // and log commands.
            bConnectedAndReady = true;

            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bTestButtonEnabled");

            // Started before the first refresh with the updated flag already set, so the first
            // check passes and a notification then has two seconds to arrive.
            StartCheckForDisconnectTimer();

            await RefreshPage();

            // Hide progress cursor after page refresh
            _bHideProgressCursorAfterPageRefresh = true;

            // Start page refresh
            StartPageRefreshTimer();
        }

        /// <summary>
        /// Sets the updated flag first, so that the first tick, which is due at once, passes and
        /// arms the next check.
        /// </summary>
        private void StartCheckForDisconnectTimer()
        {
            _bReadingsUpdated = true;
            _checkForDisconnectTimerRunning = true;
            checkForDisconnectTimer.Change(0, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Clearing the flag makes a tick that is already queued on the main thread do nothing.
        /// </summary>
        private void StopCheckForDisconnectTimer()
        {
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Runs on the main thread. While the device is connected, each tick either uses up the
        /// updated flag and re-arms for two seconds, or, when no notification came since the last
        /// tick, disconnects and raises connection lost. When the device is not connected the tick
        /// neither acts nor re-arms, so checking stops until StartCheckForDisconnectTimer runs
        /// again.
        /// </summary>
        public void CheckForDisconnectTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_checkForDisconnectTimerRunning == true)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {
                        // If readings updated, check again after timeout
                        if (_bReadingsUpdated == true)
                        {
                            // Cleared here and set again by the next notification; a full window
                            // with no notification leaves it false.
                            _bReadingsUpdated = false;

                            checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, System.Threading.Timeout.Infinite);
                        }
                        else
                        {
                            // Else disconenct device and send _connectionLost
                            DisconnectAndSendConnectionLost();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Disconnects first, then calls the loss handler directly. The check timer was not
        /// re-armed, so it stays quiet until a reconnect restarts it.
        /// </summary>
        private async void DisconnectAndSendConnectionLost()
        {
            if (_selectedDevice.IsConnected)
            {
                await DisconnectDevice(_selectedDevice);
            }

            OnDeviceConnectionLost(this, new DeviceErrorEventArgs() { Device = _selectedDevice.Device });
        }

        /// <summary>
        /// Due at once; the callback re-arms it after each refresh.
        /// </summary>
        private void StartPageRefreshTimer()
        {
            _pageRefreshTimerRunning = true;
            pageRefreshTimer.Change(0, System.Threading.Timeout.Infinite);
        }

        private void StopPageRefreshTimer()
        {
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Runs on the main thread. The timer is re-armed only after RefreshPage finishes, so the
        /// 1000 ms counts from the end of one refresh. The first refresh after updates start also
        /// hides the connect progress dialog. Clearing the flag or losing the connection ends the
        /// cycle.
        /// </summary>
        public void PageRefreshTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_pageRefreshTimerRunning == true)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {
                        await RefreshPage();

                        if (_bHideProgressCursorAfterPageRefresh == true)
                        {
                            _bHideProgressCursorAfterPageRefresh = false;

                            if (progressDialog != null && progressDialog.IsShowing)
                            {
                                progressDialog.Hide();
                            }
                        }

                        pageRefreshTimer.Change(_pageRefreshmS, System.Threading.Timeout.Infinite);
                    }
                }
            });
        }

        /// <summary>
        /// Stops both timers and marks the device not ready before it touches the device. Callers
        /// include DisconnectAndGoBackXPages and ShowReportPage.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            StopPageRefreshTimer();
            StopCheckForDisconnectTimer();

            bConnectedAndReady = false;

            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bTestButtonEnabled");

            if (velocityandtemperaturereadingCharacteristic != null)
            {
                // The handler is detached even when the device is already disconnected, so a later
                // StartUpdatesAndTimersAsync does not attach it a second time.
                velocityandtemperaturereadingCharacteristic.ValueUpdated -= velocityandtemperaturereadingCharacteristicOnValueUpdated;
            }

            if (!_selectedDevice.IsConnected)
            {
                return;
            }

            // StopUpdatesAsync is called only while the device is connected, and any error from it
            // is ignored.
            try
            {
                if (velocityandtemperaturereadingCharacteristic != null)
                {
                    await velocityandtemperaturereadingCharacteristic.StopUpdatesAsync();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only records the raw text and sets the updated flag; all parsing waits for the next page
        /// refresh. An unreadable value or a missing characteristic leaves empty text, which the
        /// getters show as ----. The flag is set even then, so the disconnect check still passes.
        /// </summary>
        private void velocityandtemperaturereadingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;

            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sVelocityAndTemperatureCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sVelocityAndTemperatureCharacteristicReading = "";
                }
            }
            catch
            {
                sVelocityAndTemperatureCharacteristicReading = "";
            }
        }


        #region "Base Navigation Commands"

        /// <summary>
        /// Back button clicked halts initial navigation and goes back to scan page
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            CheckUserForExitAndExit();
        }

        /// <summary>
        /// With a test running, ExitTest asks first and only a Yes leaves the page; without a test
        /// the page is left at once.
        /// </summary>
        private async void CheckUserForExitAndExit()
        {
            if (bMultiAverageTestStarted || bTimedAverageTestStarted)
            {
                if (await ExitTest() == true)
                {
                    // Go back to the scan Page
                    DisconnectAndGoBackXPages(1);
                }
            }
            else
            {
                // Go back to the scan Page
                DisconnectAndGoBackXPages(1);
            }
        }

        #endregion

        #region "Report Commands and Methods"

        /// <summary>
        /// Copies the current live values and duct settings into a new log entry. Values still at
        /// the infinity marker are copied as they are. The command is refused until updates are
        /// running.
        /// </summary>
        public RelayCommand OnAddToLogButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (!bReportButtonEnabled)
                        return;

                    SubReadingModel newReading = new SubReadingModel();
                    newReading.guidItemID = Guid.NewGuid();
                    newReading.dtDateTimeReadingTaken = DateTime.Now;

                    newReading.dVolumeFlowReadingCFM = _dVolumeFlowReadingCFM;
                    newReading.dVelocityReadingMS = _dVelocityReadingMS;
                    newReading.dTemperatureReadingDegsC = _dTemperatureReadingDegsC;

                    newReading.enumDuctGeometry = App.SettingsData.enumDuctGeometry;
                    newReading.enumDuctFlow = App.SettingsData.enumDuctFlow;

                    newReading.dDuctWidthCM = App.SettingsData.dDuctWidthCM;
                    newReading.dDuctHeightCM = App.SettingsData.dDuctHeightCM;
                    newReading.dDuctDiameterCM = App.SettingsData.dDuctDiameterCM;

                    currentReading.subReadings.Add(newReading);

                    RaisePropertyChanged("iSubReadingCount");
                    RaisePropertyChanged("sAddToLogButtonLabel");
                });
            }
        }

        public RelayCommand OnViewLogButtonClicked
        {
            get { return new RelayCommand(async () => await ShowSubReadingScreen()); }
        }

        /// <summary>
        /// Tags the reading with the device type, navigates, and sends the reading with the View
        /// notification once NavigateToAsync has completed.
        /// </summary>
        private async Task ShowSubReadingScreen()
        {
            if (!bReportButtonEnabled)
                return;

            // The sub-readings page sends the reading back by its device type.
            currentReading.deviceType = App.SelectedDeviceType;
            await _navigationService.NavigateToAsync("ViewReportSubReadingsPage");
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportSubReadingsPage-View"));
        }

        public RelayCommand OnClearLogButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (!bReportButtonEnabled)
                        return;

                    // Empties the whole log, including entries that an average test added; the
                    // running averages are not changed.
                    currentReading.subReadings.Clear();

                    RaisePropertyChanged("iSubReadingCount");
                    RaisePropertyChanged("sAddToLogButtonLabel");
                });
            }
        }

        public RelayCommand OnStartTestButtonClicked
        {
            get { return new RelayCommand(async () => await StartTest()); }
        }

        /// <summary>
        /// Acts only while Start Test is shown, and uses the tab selected at that moment. Both
        /// tests hide the other tabs and show Add and Stop; a test that has already started is not
        /// restarted.
        /// </summary>
        public async Task StartTest()
        {
            if (bStartTestVisible == false)
                return;

            if (App.SelectedReadingType == READINGTYPE.MULTIAVERAGE)
            {
                if (bMultiAverageTestStarted == false)
                {
                    bMultiAverageTestStarted = true;

                    bStartTestVisible = false;
                    bAddStopTestVisible = true;
                    bReportExitTestVisible = false;

                    UpdateTabbedPages(SP555ORSP565TESTTYPE.MULTIAVERAGE);
                }
            }

            if (App.SelectedReadingType == READINGTYPE.TIMEDAVERAGE)
            {
                if (bTimedAverageTestStarted == false)
                {
                    bTimedAverageTestStarted = true;

                    bStartTestVisible = false;
                    bAddStopTestVisible = true;
                    bReportExitTestVisible = false;

                    UpdateTabbedPages(SP555ORSP565TESTTYPE.TIMEDAVERAGE);

                    // Clears the stop flag before starting the timer, so the timer's first tick is
                    // not ended at once by a stop left over from an earlier test.
                    bStopAddReadingToAverageTimer = false;
                    StartAddReadingToAverageTimer(iTimedAverageVolumeFlowMs);

                    RaisePropertyChanged("sPauseContinueTestButtonLabel");
                }
            }
        }

        public RelayCommand OnPauseContinueTestButtonClicked
        {
            get { return new RelayCommand(async () => await PauseContinueTest()); }
        }

        /// <summary>
        /// Pausing just sets the stop flag, and the running timer returns false on its next tick.
        /// Continuing starts a new timer, which ends the old one if it has not ticked yet.
        /// </summary>
        public async Task PauseContinueTest()
        {
            // Refused unless a test is between Start and Stop.
            if (bAddStopTestVisible == false)
                return;

            if (bStopAddReadingToAverageTimer == false)
            {
                bStopAddReadingToAverageTimer = true;
            }
            else
            {
                bStopAddReadingToAverageTimer = false;
                StartAddReadingToAverageTimer(iTimedAverageVolumeFlowMs);
            }

            RaisePropertyChanged("sPauseContinueTestButtonLabel");
        }

        public RelayCommand OnStopTestButtonClicked
        {
            get { return new RelayCommand(async () => await StopTest()); }
        }

        /// <summary>
        /// Keeps the averages and the reduced set of tabs, shows the report and exit buttons, and
        /// sets the stop flag so timed sampling ends on its next tick.
        /// </summary>
        public async Task StopTest()
        {
            if (bAddStopTestVisible == false)
                return;

            bStartTestVisible = false;
            bAddStopTestVisible = false;
            bReportExitTestVisible = true;
            bStopAddReadingToAverageTimer = true;

            RaisePropertyChanged("sPauseContinueTestButtonLabel");
        }

        public RelayCommand OnExitTestButtonClicked
        {
            get { return new RelayCommand(async () => await ExitTest()); }
        }

        /// <summary>
        /// Returns true without a prompt when no test is running. On Yes it clears the flags and
        /// visibility, stops sampling, empties the log, puts the tabs back, resets the averages and
        /// returns true. No returns false and leaves the test as it was.
        /// </summary>
        public async Task<bool> ExitTest()
        {
            if (bMultiAverageTestStarted || bTimedAverageTestStarted)
            {
                if (await _userDialogs.ConfirmAsync("Are you sure?", "Cancel Test", "Yes", "No"))
                {
                    // Clear all flags
                    bMultiAverageTestStarted = false;
                    bTimedAverageTestStarted = false;
                    bStartTestVisible = true;
                    bAddStopTestVisible = false;
                    bReportExitTestVisible = false;

                    bStopAddReadingToAverageTimer = true;
                    RaisePropertyChanged("sPauseContinueTestButtonLabel");

                    // Removes every log entry, including any added before the test began.
                    currentReading.subReadings.Clear();

                    // Clear averages
                    UpdateTabbedPages(SP555ORSP565TESTTYPE.NONE);

                    InitialiseAverageScreenForNewTest();

                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Device.StartTimer keeps firing while the callback returns true. The stop flag and the
        /// timer's number are read on each tick, so a pause or a newer timer ends it within one
        /// interval.
        /// </summary>
        private void StartAddReadingToAverageTimer(int timeoutmS)
        {
            // Example: pause, then continue before the old timer ticks. The counter goes from 1 to
            // 2, so on its next tick the old timer compares 1 with 2 and ends, leaving only the
            // new timer.
            int iTimer = ++_iAddReadingToAverageTimer;

            Device.StartTimer(TimeSpan.FromMilliseconds(timeoutmS), () =>
            {
                if (bStopAddReadingToAverageTimer == true || iTimer != _iAddReadingToAverageTimer)
                    return false;

                AddToAverage();

                return true;
            });
        }

        public RelayCommand OnAddToAverageButtonClicked
        {
            get { return new RelayCommand(() => AddToAverage()); }
        }

        /// <summary>
        /// Does nothing unless a test is between Start and Stop. The divisor is the test's own
        /// sample count; entries already in the log before the test stay out of it. For
        /// example, samples 10 and 20 CFM give a sum of 30 and an average of 15.
        /// </summary>
        private void AddToAverage()
        {
            // Refused outside Start to Stop, so a timer tick still pending after Stop adds
            // nothing.
            if (bAddStopTestVisible == false)
                return;

            // Each sample is also added to the log, in the same form as Add To Log.
            SubReadingModel newReading = new SubReadingModel();
            newReading.guidItemID = Guid.NewGuid();
            newReading.dtDateTimeReadingTaken = DateTime.Now;

            newReading.dVolumeFlowReadingCFM = _dVolumeFlowReadingCFM;
            newReading.dVelocityReadingMS = _dVelocityReadingMS;
            newReading.dTemperatureReadingDegsC = _dTemperatureReadingDegsC;

            newReading.enumDuctGeometry = App.SettingsData.enumDuctGeometry;
            newReading.enumDuctFlow = App.SettingsData.enumDuctFlow;

            newReading.dDuctWidthCM = App.SettingsData.dDuctWidthCM;
            newReading.dDuctHeightCM = App.SettingsData.dDuctHeightCM;
            newReading.dDuctDiameterCM = App.SettingsData.dDuctDiameterCM;

            currentReading.subReadings.Add(newReading);

            int iCount = ++_iAverageSampleCount;


            // While the average is still the infinity marker, the sample starts the sum and is
            // itself the average. After that the sum grows and is divided by the test's count.
            if (double.IsInfinity(_dAverageVolumeFlowReadingCFM) == true)
            {
                _dRunningSumVolumeFlowReadingCFM = newReading.dVolumeFlowReadingCFM;
                _dAverageVolumeFlowReadingCFM = _dRunningSumVolumeFlowReadingCFM;
            }
            else
            {
                _dRunningSumVolumeFlowReadingCFM += newReading.dVolumeFlowReadingCFM;
                _dAverageVolumeFlowReadingCFM = _dRunningSumVolumeFlowReadingCFM / iCount;
            }

            // For example, velocity samples of 2.0, 3.0 and 4.0 give sums of 2, 5 and 9 and
            // averages of 2, 2.5 and 3.
            if (double.IsInfinity(_dAverageVelocityReadingMS) == true)
            {
                _dRunningSumVelocityReadingMS = newReading.dVelocityReadingMS;
                _dAverageVelocityReadingMS = _dRunningSumVelocityReadingMS;
            }
            else
            {
                _dRunningSumVelocityReadingMS += newReading.dVelocityReadingMS;
                _dAverageVelocityReadingMS = _dRunningSumVelocityReadingMS / iCount;
            }

            if (double.IsInfinity(_dAverageTemperatureReadingDegsC) == true)
            {
                _dRunningSumTemperatureReadingDegsC = newReading.dTemperatureReadingDegsC;
                _dAverageTemperatureReadingDegsC = _dRunningSumTemperatureReadingDegsC;
            }
            else
            {
                _dRunningSumTemperatureReadingDegsC += newReading.dTemperatureReadingDegsC;
                _dAverageTemperatureReadingDegsC = _dRunningSumTemperatureReadingDegsC / iCount;
            }

            // The texts, titles and button label are raised so that the count shown in them moves
            // with each sample.
            RaisePropertyChanged("sAverageVolumeFlowReadingCurrentUnitsNoUnits");
            RaisePropertyChanged("sAverageVelocityReadingCurrentUnitsNoUnits");
            RaisePropertyChanged("sAverageTemperatureReadingCurrentUnitsNoUnits");
            RaisePropertyChanged("sAddToAverageButtonLabel");

            RaisePropertyChanged("sAverageVolumeFlowTitle");
            RaisePropertyChanged("sAverageVelocityTitle");
            RaisePropertyChanged("sAverageTemperatureTitle");
        }

        public RelayCommand OnLiveReportButtonClicked
        {
            get { return new RelayCommand(async () => await ShowLiveReportScreen()); }
        }

        /// <summary>
        /// Report for the live tab, allowed while updates are running; the reading type selected
        /// now decides what the report holds.
        /// </summary>
        private async Task ShowLiveReportScreen()
        {
            if (!bReportButtonEnabled)
                return;

            // Open report screen with live reading
            await ShowReportPage(App.SelectedReadingType);
        }

        public RelayCommand OnMultiAverageReportButtonClicked
        {
            get { return new RelayCommand(async () =>await ShowMultiAverageReportScreen()); }
        }

        /// <summary>
        /// Allowed only after Stop Test has shown the report buttons.
        /// </summary>
        private async Task ShowMultiAverageReportScreen()
        {
            if (bReportExitTestVisible == false)
                return;

            // Open report screen with multi average rreading
            await ShowReportPage(App.SelectedReadingType);        
        }

        public RelayCommand OnTimedAverageReportButtonClicked
        {
            get { return new RelayCommand(async () => await ShowTimedAverageReportScreen()); }
        }

        private async Task ShowTimedAverageReportScreen()
        {
            if (bReportExitTestVisible == false)
                return;

            // Open report screen with timed average reading
            await ShowReportPage(App.SelectedReadingType);
        }

        /// <summary>
        /// Fills the shared reading and hands it to the report page. Every report type also copies
        /// the duct settings. An unknown type shows an alert and returns with updates still
        /// running. Otherwise updates stay stopped until StartUpdatesAndTimersAsync runs again, for
        /// example through the restart message handled in the constructor.
        /// </summary>
        private async Task ShowReportPage(READINGTYPE reportType)
        {
            // Get location data and check permissions
            _userDialogs.ShowLoading("Getting GPS Location");

            currentReading.sSerialNumber = sSerialNumber;
            currentReading.sHardwareVersion = sHardwareVersion;
            currentReading.sFirmwareVersion = sFirmwareVersion;

            // Fill in report data
            currentReading.dtDateTimeReadingTaken = DateTime.Now;

            if (reportType == READINGTYPE.LIVEANEMOMETER)
            {
                // A live report takes the log size as its count and carries no averages.
                currentReading.iSubReadingCount = currentReading.subReadings.Count;

                currentReading.enumDuctGeometry = App.SettingsData.enumDuctGeometry;

                currentReading.enumDuctFlow = App.SettingsData.enumDuctFlow;

                currentReading.dDuctWidthCM = App.SettingsData.dDuctWidthCM;
                currentReading.dDuctHeightCM = App.SettingsData.dDuctHeightCM;
                currentReading.dDuctDiameterCM = App.SettingsData.dDuctDiameterCM;
            }
            else if (reportType == READINGTYPE.MULTIAVERAGE)
            {
                // An average report takes the test's own sample count, not the log size, together
                // with the three averages.
                currentReading.iSubReadingCount = _iAverageSampleCount;

                currentReading.dAverageVolumeFlowReadingCFM = _dAverageVolumeFlowReadingCFM;
                currentReading.dAverageVelocityReadingMS = _dAverageVelocityReadingMS;
                currentReading.dAverageTemperatureReadingDegsC = _dAverageTemperatureReadingDegsC;

                currentReading.enumDuctGeometry = App.SettingsData.enumDuctGeometry;

                currentReading.enumDuctFlow = App.SettingsData.enumDuctFlow;

                currentReading.dDuctWidthCM = App.SettingsData.dDuctWidthCM;
                currentReading.dDuctHeightCM = App.SettingsData.dDuctHeightCM;
                currentReading.dDuctDiameterCM = App.SettingsData.dDuctDiameterCM;
            }
            else if (reportType == READINGTYPE.TIMEDAVERAGE)
            {
                currentReading.iSubReadingCount = _iAverageSampleCount;

                currentReading.dAverageVolumeFlowReadingCFM = _dAverageVolumeFlowReadingCFM;
                currentReading.dAverageVelocityReadingMS = _dAverageVelocityReadingMS;
                currentReading.dAverageTemperatureReadingDegsC = _dAverageTemperatureReadingDegsC;

                currentReading.enumDuctGeometry = App.SettingsData.enumDuctGeometry;
                currentReading.enumDuctFlow = App.SettingsData.enumDuctFlow;

                currentReading.dDuctWidthCM = App.SettingsData.dDuctWidthCM;
                currentReading.dDuctHeightCM = App.SettingsData.dDuctHeightCM;
                currentReading.dDuctDiameterCM = App.SettingsData.dDuctDiameterCM;
            }
            else
            {
                await _userDialogs.AlertAsync("Error: no reportType selected!");

                _userDialogs.HideLoading();

                return;
            }


            // Stopped before the location lookup and the navigation, so no refresh or disconnect
            // check runs while the report page is open.
            await StopUpdatesAndTimersAsync();

			await currentReading.GetAndUpdateLocationData();

            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;
            currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;
            // Needs a selected job, whose ID becomes the reading's parent ID and job ID.
            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            currentReading.sReferenceID = EnumExtensions.Description(App.SelectedReadingType);

            await _navigationService.NavigateToAsync("ViewReportPage");
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New")); 

            _userDialogs.HideLoading();
        }

        #endregion

        #region "Refresh Page Commands and Methods"

        /// <summary>
        /// Raising the NoUnits and Units properties makes the getters re-parse the latest notified
        /// text. The velocity and temperature getters run before volume flow, so it uses the
        /// values of this refresh.
        /// </summary>
        public async Task RefreshPage()
        {
            // The battery is read when the counter is zero, which needs _selectedDevice to be set.
            // With the device disconnected, the battery shows ---- in black instead.
            RaisePropertyChanged("sPageTitle");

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

            // The counter wraps after it passes iReadBatteryEveryXRefreshPage, which gives the
            // cycle of one battery read every six refreshes.
            iBatteryRefreshPageCount++;
            if (iBatteryRefreshPageCount > iReadBatteryEveryXRefreshPage)
            {
                iBatteryRefreshPageCount = 0;
            }

            RaisePropertyChanged("sDateTime");

            RaisePropertyChanged("sBatteryPercentage");

            // The Units and NoUnits getters of each reading both parse the raw text, so a single
            // refresh parses it more than once; the results agree because the text is the same.
            RaisePropertyChanged("sVelocityReadingCurrentUnits");
            RaisePropertyChanged("sVelocityReadingCurrentUnitsNoUnits");
            RaisePropertyChanged("sAirVelocityUnits");

            RaisePropertyChanged("LiveVelocityBackgroundColor");

            RaisePropertyChanged("sTemperatureReadingCurrentUnits");
            RaisePropertyChanged("sTemperatureReadingCurrentUnitsNoUnits");
            RaisePropertyChanged("sTemperatureUnits");

            RaisePropertyChanged("LiveTemperatureBackgroundColor");

            RaisePropertyChanged("sVolumeFlowReadingCurrentUnits");
            RaisePropertyChanged("sVolumeFlowReadingCurrentUnitsNoUnits");
            RaisePropertyChanged("sVolumeFlowUnits");


            RaisePropertyChanged("LiveVolumeFlowBackgroundColor");

            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bTestButtonEnabled");
        }

        /// <summary>
        /// Shows the device strings as last read; any of them is empty if its read failed.
        /// </summary>
        public RelayCommand OnInfoButtonClicked
        {
            get { return new RelayCommand(() => App.ShowDeviceInfo(sSerialNumber, sHardwareVersion, sFirmwareVersion)); }
        }

        #endregion
    }
}
