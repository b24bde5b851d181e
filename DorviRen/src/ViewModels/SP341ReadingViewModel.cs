/*
 * Connects to one SP341 temperature probe over Bluetooth LE, and optionally a second probe, and
 * drives the live, differential, two-probe and logger tabs from their readings. A
 * DeviceListItemModel message starts the chain: connect, look up services and characteristics,
 * read the serial number, versions, calibration date and field-zero offset, then subscribe to
 * notifications and start one-shot timers. Notification handlers only store raw strings or release
 * a waiting task; the page-refresh timer raises PropertyChanged, and the bound getters then parse
 * those strings, subtract the offset, convert units and compute differences. A static semaphore
 * serializes every characteristic read and write, and each logger command is paired with its reply
 * through LoggerReadBackTask. A disconnect-check timer treats a two-second window without
 * notifications as a lost connection.
 */
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorviRen.Helpers;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using Device = Xamarin.Forms.Device;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// Registered in SimpleIoc. OnPopAsync replaces the registration with a fresh one, so all the
    /// state below lasts for one visit to the reading pages. Device state lives in fields. Almost
    /// every displayed value is a getter that recomputes on read, and RefreshPage raises those
    /// getters on a timer.
    /// </summary>
    public class SP341ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Tab pages built by InitialiseTabbedPages. tabbedPages must be assigned by its owner
        /// before that call. UpdateTabbedPages simply returns while it is null.
        /// </summary>
        public SP341LiveTemperatureContentPage      liveTemperaturePage;
        public SP341DifferentialTemperatureContentPage differentialTemperaturePage;
        public SP341DifferentialTemperature2xContentPage differentialTemperature2xPage;
        public SP341LoggerContentPage               loggerPage;
        public TabbedPage                           tabbedPages;

        #region Constructor
        /// <summary>
        /// Builds the three timers in a stopped state, stores the services, and hooks adapter and
        /// Messenger events. Nothing talks to a device until a DeviceListItemModel message arrives.
        /// Only navigationService is checked for null, so the other services are taken as given.
        /// </summary>
        public SP341ReadingViewModel(INavigationServiceOBDELIA    navigationService,
                                     IBluetoothLE             bluetoothLe,
                                     IAdapter                 adapter,
                                     IUserDialogs             userDialogs)
            : base (adapter)
        {
            // Each timer is created with due time and period Infinite, so it never fires until a
            // Start method calls Change with due time 0. Each callback schedules its own next tick
            // at most once, so a new tick is only queued after the previous one has run.
            checkForDisconnectTimer = new Timer(CheckForDisconnectTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            pageRefreshTimer        = new Timer(PageRefreshTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            loggerGetInfoAndUpdatePageTimer = new Timer(loggerGetInfoAndUpdatePageTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            _navigationService      = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs            = userDialogs;
            _bluetoothLe            = bluetoothLe;

            // Both events are adapter-wide and fire for any device. OnDeviceConnectionLost does
            // nothing unless the disconnect check is running.
            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            // Any DeviceListItemModel sent through the default Messenger starts a fresh
            // first-device session. InitialiseForFirstRunAndConnectToDevice drops it unless the
            // app's selected device type is SP341.
            Messenger.Default.Register<DeviceListItemModel>(this, (selectedDevice) =>
            {
                InitialiseForFirstRunAndConnectToDevice(selectedDevice);
            });
            // The second probe arrives wrapped in a notification whose key must match this exact
            // text. Other notifications carrying the same content type are ignored.
            Messenger.Default.Register<NotificationMessage<DeviceListItemModel>>(this, (message) =>
            {
                if (message.Notification == "SP341ReadingViewModel-Connect")
                {
                    ConnectToSecondDevice(message.Content);
                }
            });
            // Plain string messages reach every string listener, so the device type is checked
            // before the command text. This command follows a report: ShowReportPage stops
            // updates, and this handler clears the reading and starts them again.
            Messenger.Default.Register<string>(this, (message) =>
            {
                if (App.SelectedDeviceType == DEVICETYPE.SP341)
                {
                    if (message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
                    {
                        currentReading.ClearDetails();
                        // Runs on a thread-pool task so the Messenger sender is not held up. The
                        // first probe restarts before the second, and each Start method returns at
                        // once if its device is not selected.
                        Task.Run(async () =>
                        {
                            await StartUpdatesAndTimersAsync();
                            await StartUpdatesAndTimersSecondDeviceAsync();
                        });
                    }
                }
            });
        }
        #endregion Constructor

        #region private variables
        /// <summary>
        /// True from the end of StartUpdatesAndTimersAsync until updates stop or the data is
        /// cleared. It enables the report buttons and gates the logger error popups, so logger
        /// failures during setup or teardown stay silent.
        /// </summary>
        private bool bConnectedAndReady;
        /// <summary>
        /// Field-zero offsets in °C, one per probe. The offset is subtracted from every raw reading
        /// and from every logged sample of the first probe. A value of 0 means no offset was read.
        /// </summary>
        private double _dFieldZeroOffsetDegC;
        private double _dFieldZeroOffsetDegCSecondDevice;
        private INavigationServiceOBDELIA _navigationService;
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Sign-of-life flags. The notification handlers set them and the disconnect check clears
        /// them. A flag still false at the next check means no notification arrived during the last
        /// window.
        /// </summary>
        private bool _bReadingsUpdated;
        private bool _bSecondDeviceReadingsUpdated;
        private DeviceListItemModel _selectedDevice;
        private DeviceListItemModel _selectedSecondDevice;
        /// <summary>
        /// Shared by the connect dialog and the log-download dialog. The connect dialog stays open
        /// until the first page refresh after StartUpdatesAndTimersAsync sets
        /// _bHideProgressCursorAfterPageRefresh.
        /// </summary>
        private IProgressDialog progressDialog;
        private bool _bHideProgressCursorAfterPageRefresh;
        private IProgressDialog progressSecondDeviceDialog;
        private bool _bHideSecondDeviceProgressCursorAfterPageRefresh;
        private Timer pageRefreshTimer;
        private Timer loggerGetInfoAndUpdatePageTimer;
        private Timer checkForDisconnectTimer;

        /// <summary>
        /// Static, so one single-slot gate covers every instance and both probes, and every
        /// characteristic read and write takes it. SemaphoreSlim is not re-entrant, so code holding
        /// it must not call a method that waits on it. Incoming notifications do not pass through
        /// it.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Report payload. ShowReportPage fills its fields, and the logger download appends its
        /// samples to subReadings.
        /// </summary>
        public ReadingModel currentReading = new ReadingModel();
        /// <summary>
        /// Raw strings exactly as each temperature characteristic last sent them; "" means nothing
        /// has been received. Only the display getters turn them into numbers.
        /// </summary>
        private String sTemperatureDegCCharacteristicReading = "";
        private String sTemperatureDegCCharacteristicReadingSecondDevice = "";
        /// <summary>
        /// NegativeInfinity marks "no numeric value" in every temperature field. All checks use
        /// Double.IsInfinity, so positive infinity would count as missing too.
        /// </summary>
        private double _dTemperatureReadingDegsC = Double.NegativeInfinity;
        private double _dTemperatureReadingCompensatedDegsC = Double.NegativeInfinity;

        private double _dTemperatureReadingDegsCSecondDevice = Double.NegativeInfinity;
        private double _dTemperatureReadingCompensatedDegsCSecondDevice = Double.NegativeInfinity;

        /// <summary>
        /// Values for the differential tabs. Temp1 and Temp2 are recomputed by their getters on
        /// each refresh, the Held copies are frozen by the hold buttons, and the difference is
        /// always Temp1 minus Temp2.
        /// </summary>
        private double _dTemperature1ReadingDegsC = Double.NegativeInfinity;
        private double _dTemperature2ReadingDegsC = Double.NegativeInfinity;
        private double _dTemperature1ReadingDegsCHeld = Double.NegativeInfinity;
        private double _dTemperature2ReadingDegsCHeld = Double.NegativeInfinity;
        private double _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
        /// <summary>
        /// Service and characteristic UUIDs. The same values are used for lookups on both probes,
        /// but the logger service is looked up only on the first probe.
        /// </summary>
        private Guid serviceUUID                    = Guid.Parse("ba2cc24b-9ba4-4316-a285-6687ffc3b6ae");
        private Guid deviceserviceUUID              = Guid.Parse("0000180a-0000-1000-8000-00805f9b34fb");
        private Guid serialnumberUUID               = Guid.Parse("00002a25-0000-1000-8000-00805f9b34fb");
        private Guid hardwareversionUUID            = Guid.Parse("00002a27-0000-1000-8000-00805f9b34fb");
        private Guid firmwareversionUUID            = Guid.Parse("00002a26-0000-1000-8000-00805f9b34fb");


        private Guid batteryserviceUUID             = Guid.Parse("0000180f-0000-1000-8000-00805f9b34fb");
        private Guid batteryUUID                    = Guid.Parse("00002a19-0000-1000-8000-00805f9b34fb");
        private Guid temperaturereadingUUID         = Guid.Parse("f758e745-300f-4f56-9d66-dabce7cc05a3");
        private Guid lastcalibreadUUID              = Guid.Parse("728f5d14-45b2-41e0-9e70-35de1260d20b");
        private Guid fieldzerowriteUUID             = Guid.Parse("f91f6428-ae7c-458f-a8f0-be1ceaa957d9");


        private Guid loggerserviceUUID                 = Guid.Parse("2192adbd-7735-4ee9-92d6-03d069989544");
        private Guid loggerUUID                        = Guid.Parse("dad5fee7-b949-4cb3-83ca-bcf22c077edb");

        /// <summary>
        /// Carries each logger reply from loggerCharacteristicOnValueUpdated to the code waiting
        /// for it. Waiters await it with a timeout in milliseconds and Reset it afterwards, so only
        /// one logger exchange can be in flight at a time.
        /// </summary>
        public AsyncManualResetEvent LoggerReadBackTask = new AsyncManualResetEvent();

        /// <summary>
        /// Interval and run flag for each timer. The interval is the delay from the end of one
        /// callback to the next, not a fixed rate. A callback already queued on the main thread can
        /// still run after Change(Infinite), so each callback checks its run flag first.
        /// </summary>
        private int  _pageRefreshmS                         = 1000;
        private bool _pageRefreshTimerRunning               = true;

        private int _loggerGetInfoAndUpdatePagemS           = 1000;
        private bool _loggerGetInfoAndUpdatePageTimerRunning = true;

        /// <summary>
        /// Two seconds between disconnect checks, so each probe must send at least one notification
        /// in every such window.
        /// </summary>
        private int _checkForDisconnectTimeoutmS            = 2000;
        private bool _checkForDisconnectTimerRunning        = true;

        /// <summary>
        /// Computed once when the type loads. The reading getters switch between the large and
        /// small sizes; the small size fits the longer "No Temp Probe" text.
        /// </summary>
        private static int _iReadingFontSizeLarge = App.ScaleSize(85);
        private static int _iReadingFontSizeSmall = App.ScaleSize(35);
        private int _iReadingFontSize = _iReadingFontSizeLarge;
        private static int _iDiffTempFontSizeLarge = App.ScaleSize(45);
        private static int _iDiffTempFontSizeSmall = App.ScaleSize(15);
        private static int _iDiffTempFontSizeXSmall = App.ScaleSize(10);
        private int _iDiffTemp1ReadingFontSize = _iDiffTempFontSizeLarge;
        private int _iDiffTemp2ReadingFontSize = _iDiffTempFontSizeLarge;
        private int _iDiffTemp1ReadingFontSizeSecondDevice = _iDiffTempFontSizeLarge;
        private int _iDiffTemp2ReadingFontSizeSecondDevice = _iDiffTempFontSizeLarge;
        private string _sPageTitle = "";
        #endregion private variables

        #region public variables
        public DorviRen.Models.SettingsModel SettingsData
        {
            get { return App.SettingsData; }
        }
        public IList<IService> Services { get; private set; }
        public IService Service { get; private set; }
        public IService BatteryService { get; private set; }
        public IService DeviceService { get; private set; }
        public IService LoggerService { get; private set; }

        /// <summary>
        /// Null until GetServicesAndCharacteristics finds them, and null again after
        /// ClearDataReadyForNextDevice. Each read method checks for null before use.
        /// </summary>
        public ICharacteristic temperaturereadingCharacteristic     { get; private set; }
        public ICharacteristic lastcalibreadCharacteristic          { get; private set; }
        public ICharacteristic fieldzerowriteCharacteristic         { get; private set; }
        public ICharacteristic batteryCharacteristic                { get; private set; }
        public ICharacteristic serialnumberCharacteristic           { get; private set; }
        public ICharacteristic hardwareversionCharacteristic        { get; private set; }
        public ICharacteristic firmwareversionCharacteristic        { get; private set; }
        public ICharacteristic loggerCharacteristic                 { get; private set; }

        public String sSerialNumber { get; private set; } = "";
        public String sHardwareVersion { get; private set; } = "";
        public String sFirmwareVersion { get; private set; } = "";
        /// <summary>
        /// Parsed from the firmware string by ReadFirmwareVersion, falling back to 1.00.
        /// bFWVersionGreaterOrEqualToV1_06 compares against it to decide whether the
        /// last-calibration characteristic is looked up.
        /// </summary>
        public double dFWVersion = 1.00;

        public String sSerialNumberSecondDevice { get; private set; } = "";
        public String sHardwareVersionSecondDevice { get; private set; } = "";
        public String sFirmwareVersionSecondDevice { get; private set; } = "";
        public double dFWVersionSecondDevice = 1.00;

        public IService ServiceSecondDevice { get; private set; }
        public IService BatteryServiceSecondDevice { get; private set; }
        public IService DeviceServiceSecondDevice { get; private set; }
        public ICharacteristic temperaturereadingCharacteristicSecondDevice     { get; private set; }
        public ICharacteristic lastcalibreadCharacteristicSecondDevice          { get; private set; }
        public ICharacteristic fieldzerowriteCharacteristicSecondDevice         { get; private set; }
        public ICharacteristic batteryCharacteristicSecondDevice                { get; private set; }
        public ICharacteristic serialnumberCharacteristicSecondDevice           { get; private set; }
        public ICharacteristic hardwareversionCharacteristicSecondDevice        { get; private set; }
        public ICharacteristic firmwareversionCharacteristicSecondDevice        { get; private set; }

        public Color clrTabbedPageSelectedTabColor
        {
            get { return (Device.RuntimePlatform == "iOS") ? Color.Black : Color.White; }
        }
        public Color clrSegmentedControlSelectedTextColor
        {
            get { return (Device.RuntimePlatform == "iOS") ? Color.Black : Color.White; }
        }
        public Thickness paddingMainGrid
        {
            //add padding to iOS for Status Bar cut off issue on iPhone X
            get { return (Device.RuntimePlatform == "iOS") ? AppResources.TPIiOSMainGridPadding() : AppResources.OBDELIAAndroidMainGridPadding(); }
        }
        public Thickness marginDiffTempButton
        {
            get { return (Device.RuntimePlatform == "iOS") ? new Thickness(0, App.ScaleSize(10), 0, App.ScaleSize(10)) : new Thickness(0, App.ScaleSize(10), 0, App.ScaleSize(10)); }
        }
        public int iBelowButtonPadding
        {
            get { return (Device.RuntimePlatform == "iOS") ? 0 : App.ScaleSize(10); }
        }
        public int iButtonFontSize
        {
            get { return App.ScaleSize(10); }
        }
        public int iLoggerTitleFontSize
        {
            get { return App.ScaleSize(30); }
        }
        public int iLiveTemperatureTitleFontSize
        {
            get { return (Device.RuntimePlatform == "iOS") ? App.ScaleSize(25) : App.ScaleSize(28); }
        }
        public int iDifferentialTemperatureTitleFontSize
        {
            get { return (Device.RuntimePlatform == "iOS") ? App.ScaleSize(18) : App.ScaleSize(23); }
        }

        /// <summary>
        /// Rebuilt on every get. It is empty until the serial number has been read, then becomes
        /// device name, " : " and serial; a device named "Probe" with serial "123" gives "Probe :
        /// 123". RefreshPage raises it at the start of every refresh.
        /// </summary>
        public string sPageTitle
        {
            get
            {
                if (sSerialNumber != "")
                    _sPageTitle = _selectedDevice?.sName + " : " + sSerialNumber;
                else
                    _sPageTitle = "";

                return _sPageTitle;
            }
        }

        public bool bReportButtonEnabled
        {
            get { return bConnectedAndReady; }
        }

        public string sLiveTemperatureTabHeading                { get { return READINGTYPE.LIVETEMP.Description()               ;}}
        public string sDifferentialTemperatureTabHeading        { get { return READINGTYPE.DIFFTEMP.Description()               ;}}
        public string sDifferentialTemperature2XTabHeading      { get { return READINGTYPE.DIFFTEMP2X.Description()             ;}}
        public string sLoggerTabHeading                         { get { return READINGTYPE.LOGGER.Description()                 ;}}
        public string sTapReadingToChangeUnitsLabel             { get { return "Tap Reading to change Units"                    ;}}
        public int    iTapReadingToChangeUnitsLabelFontSize     { get { return App.ScaleSize(10)                               ;}}

        /// <summary>
        /// Returns a new command object on each get. Each execution steps
        /// App.SettingsData.iTemperatureUnits to the next TEMPERATUREUNITS value, wraps to DegC
        /// past the last one, and tells the settings to apply it. The next refresh redraws every
        /// reading in the new unit.
        /// </summary>
        public RelayCommand TemperatureReadingGridTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The wrap compares the numeric value with the number of names, which needs
                    // the enum values to run 0, 1, 2 … without gaps. With three names, value 2
                    // steps to 3 and wraps to DegC.
                    var tempUnitsEnumCount = Enum.GetNames(typeof(TEMPERATUREUNITS)).Length;
                    App.SettingsData.iTemperatureUnits++;
                    if ((int)App.SettingsData.iTemperatureUnits >= tempUnitsEnumCount)
                        App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegC;

                    App.SettingsData.UpdateTemperatureUnits();
                });
            }
        }
        public string sBatteryLabel                     { get { return "Battery:"                   ;}}
        public string sCreateReportButtonLabel          { get { return "Create Report"              ;}}
        public string sTemperature1Label                { get { return "Temperature 1:"             ;}}
        public string sTemperature2Label                { get { return "Temperature 2:"             ;}}
        public string sTemperatureDifferenceLabel       { get { return "Temperature Difference:"    ;}}
        /// <summary>
        /// Set by the sTemperatureReadingCurrentUnitsNoUnits getter, not by the view.
        /// </summary>
        public int iReadingFontSize
        {
            get { return _iReadingFontSize; }
            set { Set<int>(ref _iReadingFontSize, value); }
        }
        public int iUnitsFontSize
        {
            get { return App.ScaleSize(30); }
        }
        /// <summary>
        /// Shared by both probes' reading getters, so it holds whatever the last getter evaluated
        /// set.
        /// </summary>
        private bool _bUnitsTextVisible = false;
        public bool bUnitsTextVisible
        {
            get { return _bUnitsTextVisible; }
            set { Set<bool>(ref _bUnitsTextVisible, value); }
        }
        public int iHeaderLabelFontSize                 { get { return App.ScaleSize(10); } }
        /// <summary>
        /// Row height is twice the header font size; a scaled size of 10 gives a row of 20.
        /// </summary>
        public GridLength gridlengthHeaderLabelFontSize { get { return new GridLength(2 * iHeaderLabelFontSize); } }
        public int iLabelFontSize                       { get { return App.ScaleSize(10); } }
        public int iDiffTempLabelFontSize               { get { return App.ScaleSize(15); } }
        public int iDiffTemp1ReadingFontSize
        {
            get { return _iDiffTemp1ReadingFontSize; }
            set { Set<int>(ref _iDiffTemp1ReadingFontSize, value); }
        }
        public int iDiffTemp2ReadingFontSize
        {
            get { return _iDiffTemp2ReadingFontSize; }
            set { Set<int>(ref _iDiffTemp2ReadingFontSize, value); }
        }
        public int iDiffTemp1ReadingFontSizeSecondDevice
        {
            get { return _iDiffTemp1ReadingFontSizeSecondDevice; }
            set { Set<int>(ref _iDiffTemp1ReadingFontSizeSecondDevice, value); }
        }
        public int iDiffTemp2ReadingFontSizeSecondDevice
        {
            get { return _iDiffTemp2ReadingFontSizeSecondDevice; }
            set { Set<int>(ref _iDiffTemp2ReadingFontSizeSecondDevice, value); }
        }
        public int iDiffTempDiffReadingFontSize         { get { return App.ScaleSize(45); } }
        public int iDiffTempHoldLabelFontSize           { get { return App.ScaleSize(10); } }

        public int iMargin                              { get { return App.ScaleSize(4);   } }
        public int iPadding                             { get { return App.ScaleSize(15);  } }
        public int iCornerRadius                        { get { return App.ScaleSize(15);  } }
        public int iBorderWidth                         { get { return App.ScaleSize(1);   } }
        public Color LiveTemperatureBackgroundColor     { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color CalDueDateValueTextColor           { get; set; } = Color.Black;
        public Color CalDueDateValueBkColor             { get; set; } = AppResources.OBDELIABackgroundColor();
        public Color CalDueDateValueTextColorSecondDevice    { get; set; } = AppResources.OBDELIABackgroundColor();
        public Color Temperature1BackgroundColor        { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color DiffBackgroundColor                { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        /// <summary>
        /// RefreshPage reads the battery when the counter is 0 and wraps the counter once it passes
        /// this value. With 5, the battery is read on refreshes 1, 7, 13 and so on, about every six
        /// seconds at the 1000 ms refresh.
        /// </summary>
        public int  iReadBatteryEveryXRefreshPage       = 5;
        public int  iBatteryRefreshPageCount            = 0;

        public String sNoTempProbe                      = "No Temp Probe";
        public String sTapReadingtoHold                 = "(Tap Reading to Hold)";
        public String sReadingHeld                      = "(HELD)";
        public String sReadingHeldTapToReset            = "(HELD: Tap Reading to reset)";
        /// <summary>
        /// Hold state for the single-probe differential tab. Tapping Temperature 1 freezes a value
        /// and arms Temperature 2, which then tracks the same probe live until it is tapped. The
        /// difference appears only once both are held.
        /// </summary>
        public bool bTemp1Held = false;
        private String _sTemperature1HoldLabel ="";
        public String sTemperature1HoldLabel
        {
            get { return _sTemperature1HoldLabel; }
            set { Set<String>(ref _sTemperature1HoldLabel, value); }
        }
        public bool bTemp2Held = false;
        private String _sTemperature2HoldLabel ="";
        public String sTemperature2HoldLabel
        {
            get { return _sTemperature2HoldLabel; }
            set { Set<String>(ref _sTemperature2HoldLabel, value); }
        }
        /// <summary>
        /// The label under Temperature 1 is the serial number read from the first probe.
        /// </summary>
        public String sTemperature1Label2               { get { return sSerialNumber                                ;}}
        public String sTaptoConnectSecondDevice                 = "Tap to connect second device";
        private String _sTemperature2Label2 ="";
        public String sTemperature2Label2               { get { return _sTemperature2Label2                         ;} set {Set<String>(ref _sTemperature2Label2, value);}}

        /// <summary>
        /// These flags decide whether the last-calibration characteristic is used: at 1.05 it is
        /// skipped, and at 1.06 or above it is required.
        /// </summary>
        public bool bFWVersionGreaterOrEqualToV1_06     {   get { return ((dFWVersion >= 1.06) ? true : false);}}
        public bool bFWVersionGreaterOrEqualToV1_06SecondDevice     {   get { return ((dFWVersionSecondDevice >= 1.06) ? true : false);}}
        public String sDateTime                         { get { return DateTime.Now.ToString()                      ;}}

        private DateTime _dtLastCalibrationDate          = DateTime.MinValue;
        /// <summary>
        /// DateTime.MinValue means no date has been read. Otherwise the date is shown in the user's
        /// short date pattern.
        /// </summary>
        public String sLastCalibrationDate
        {
            get { return ((_dtLastCalibrationDate != DateTime.MinValue) ? _dtLastCalibrationDate.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern) : "-------"); }
        }
        private String _sTemperatureReadingCurrentUnitsNoUnits = "----";
        /// <summary>
        /// Central parse of the first probe's raw reading. Besides returning text, this getter sets
        /// the raw and compensated numeric fields, the background colour, the font size and units
        /// visibility. The Temperature 1/2 getters and the report rely on those fields, so they are
        /// only current after this getter has run.
        /// </summary>
        public String sTemperatureReadingCurrentUnitsNoUnits
        {
            get
            {
                // Only these exact strings count as "no usable reading". They show dashes at the
                // large size and clear both numeric fields.
                if ((sTemperatureDegCCharacteristicReading == "") || (sTemperatureDegCCharacteristicReading == "8999.00") || (sTemperatureDegCCharacteristicReading == "-8999.00") || (sTemperatureDegCCharacteristicReading == "9999.00") || (sTemperatureDegCCharacteristicReading == "-9999.00"))
                {
                    _sTemperatureReadingCurrentUnitsNoUnits = "----";
                    _dTemperatureReadingDegsC = Double.NegativeInfinity;
                    _dTemperatureReadingCompensatedDegsC = Double.NegativeInfinity;
                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    iReadingFontSize = _iReadingFontSizeLarge;
                    bUnitsTextVisible = false;
                }
                else if (sTemperatureDegCCharacteristicReading.Contains("nan"))
                {
                    // Any reading containing "nan" shows "No Temp Probe" in the smaller font so
                    // the text fits.
                    _sTemperatureReadingCurrentUnitsNoUnits = sNoTempProbe;
                    _dTemperatureReadingDegsC = Double.NegativeInfinity;
                    _dTemperatureReadingCompensatedDegsC = Double.NegativeInfinity;
                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    iReadingFontSize = _iReadingFontSizeSmall;
                    bUnitsTextVisible = false;
                }
                else
                {
                    // Parsed with the invariant culture, so a '.' decimal point reads the same on
                    // phones set to a ',' locale. Text that still fails is shown like a missing
                    // probe.
                    if (!Double.TryParse(sTemperatureDegCCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dTemperatureReadingDegsC))
                    {
                        _sTemperatureReadingCurrentUnitsNoUnits = sNoTempProbe;
                        _dTemperatureReadingDegsC = Double.NegativeInfinity;
                        _dTemperatureReadingCompensatedDegsC = Double.NegativeInfinity;
                        LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        iReadingFontSize = _iReadingFontSizeSmall;
                        bUnitsTextVisible = false;
                    }
                    else
                    {
                        // Example: raw "25.30" with an offset of 0.30 gives 25.00 °C, which is
                        // then converted to the chosen unit and formatted with one decimal.
                        _dTemperatureReadingCompensatedDegsC = _dTemperatureReadingDegsC - _dFieldZeroOffsetDegC;

                        _sTemperatureReadingCurrentUnitsNoUnits = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(_dTemperatureReadingCompensatedDegsC));
                        LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        iReadingFontSize = _iReadingFontSizeLarge;
                        bUnitsTextVisible = true;
                    }
                }
                return _sTemperatureReadingCurrentUnitsNoUnits;
            }
        }

        private DateTime _dtLastCalibrationDateSecondDevice          = DateTime.MinValue;
        public String sLastCalibrationDateSecondDevice
        {
            get { return ((_dtLastCalibrationDateSecondDevice != DateTime.MinValue) ? _dtLastCalibrationDateSecondDevice.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern) : "-------"); }
        }
        private String _sTemperatureReadingCurrentUnitsNoUnitsSecondDevice = "----";
        /// <summary>
        /// Same parse for the second probe, using its own offset. A missing reading invites a
        /// connection instead of showing dashes, and the background and font size are left alone.
        /// </summary>
        public String sTemperatureReadingCurrentUnitsNoUnitsSecondDevice
        {
            get
            {
                if ((sTemperatureDegCCharacteristicReadingSecondDevice == "") ||
                    (sTemperatureDegCCharacteristicReadingSecondDevice == "8999.00") ||
                    (sTemperatureDegCCharacteristicReadingSecondDevice == "-8999.00") ||
                    (sTemperatureDegCCharacteristicReadingSecondDevice == "9999.00") ||
                    (sTemperatureDegCCharacteristicReadingSecondDevice == "-9999.00"))
                {
                    _sTemperatureReadingCurrentUnitsNoUnitsSecondDevice = sTaptoConnectSecondDevice;
                    _dTemperatureReadingDegsCSecondDevice = Double.NegativeInfinity;
                    _dTemperatureReadingCompensatedDegsCSecondDevice = Double.NegativeInfinity;
                    bUnitsTextVisible = false;
                }
                else if (sTemperatureDegCCharacteristicReadingSecondDevice.Contains("nan"))
                {
                    _sTemperatureReadingCurrentUnitsNoUnitsSecondDevice = sNoTempProbe;
                    _dTemperatureReadingDegsCSecondDevice = Double.NegativeInfinity;
                    _dTemperatureReadingCompensatedDegsCSecondDevice = Double.NegativeInfinity;
                    bUnitsTextVisible = false;
                }
                else
                {
                    if (!Double.TryParse(sTemperatureDegCCharacteristicReadingSecondDevice, NumberStyles.Float, CultureInfo.InvariantCulture, out _dTemperatureReadingDegsCSecondDevice))
                    {
                        _sTemperatureReadingCurrentUnitsNoUnitsSecondDevice = sNoTempProbe;
                        _dTemperatureReadingDegsCSecondDevice = Double.NegativeInfinity;
                        _dTemperatureReadingCompensatedDegsCSecondDevice = Double.NegativeInfinity;
                        bUnitsTextVisible = false;
                    }
                    else
                    {
                        _dTemperatureReadingCompensatedDegsCSecondDevice = _dTemperatureReadingDegsCSecondDevice - _dFieldZeroOffsetDegCSecondDevice;

                        _sTemperatureReadingCurrentUnitsNoUnitsSecondDevice = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(_dTemperatureReadingCompensatedDegsCSecondDevice));
                        bUnitsTextVisible = true;
                    }
                }
                return _sTemperatureReadingCurrentUnitsNoUnitsSecondDevice;
            }
        }
        public String sTemperatureUnits                 { get { return App.SettingsData.sTemperatureUnits           ;}}
        private String _sTemperature1ReadingCurrentUnits = "-----";
        /// <summary>
        /// Text for the Temperature 1 box; the branch depends on the selected tab, and other tabs
        /// keep the last text. It reuses the probe getter for parsing and then stores
        /// _dTemperature1ReadingDegsC, which the Temperature 1 button and the difference getter
        /// read.
        /// </summary>
        public String sTemperature1ReadingCurrentUnits
        {
            get
            {
                // On the two-probe tab, Temperature 1 is always the first probe's live value and
                // has no hold.
                if (App.SelectedReadingType == READINGTYPE.DIFFTEMP2X)
                {
                    _sTemperature1ReadingCurrentUnits   = sTemperatureReadingCurrentUnitsNoUnits;

                    // Only a numeric reading gets the unit suffix, so "25.0" gains a space and the
                    // unit text. Dashes and the "No Temp Probe" text are shown bare.
                    if (!Double.IsInfinity(_dTemperatureReadingCompensatedDegsC))
                    {
                        _sTemperature1ReadingCurrentUnits    += " " + App.SettingsData.sTemperatureUnits;
                        iDiffTemp1ReadingFontSizeSecondDevice = _iDiffTempFontSizeLarge;
                    }
                    else
                    {
                        // Dashes fit at the large size. Anything else reaching here is the "No
                        // Temp Probe" text, which needs the small size.
                        if ((sTemperatureDegCCharacteristicReading == "") ||
                            (sTemperatureDegCCharacteristicReading == "8999.00") ||
                            (sTemperatureDegCCharacteristicReading == "-8999.00") ||
                            (sTemperatureDegCCharacteristicReading == "9999.00") ||
                            (sTemperatureDegCCharacteristicReading == "-9999.00"))
                            iDiffTemp1ReadingFontSizeSecondDevice = _iDiffTempFontSizeLarge;
                        else
                            iDiffTemp1ReadingFontSizeSecondDevice = _iDiffTempFontSizeSmall;
                    }
                    _dTemperature1ReadingDegsC       = _dTemperatureReadingCompensatedDegsC;
                }
                else if (App.SelectedReadingType == READINGTYPE.DIFFTEMP)
                {
                    // While not held, the box follows the live probe exactly as on the live tab.
                    if (!bTemp1Held)
                    {
                        _sTemperature1ReadingCurrentUnits   = sTemperatureReadingCurrentUnitsNoUnits;
                        if (!Double.IsInfinity(_dTemperatureReadingCompensatedDegsC))
                        {
                            _sTemperature1ReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                            iDiffTemp1ReadingFontSize = _iDiffTempFontSizeLarge;
                        }
                        else
                        {
                            if ((sTemperatureDegCCharacteristicReading == "") ||
                                (sTemperatureDegCCharacteristicReading == "8999.00") ||
                                (sTemperatureDegCCharacteristicReading == "-8999.00") ||
                                (sTemperatureDegCCharacteristicReading == "9999.00") ||
                                (sTemperatureDegCCharacteristicReading == "-9999.00"))
                                iDiffTemp1ReadingFontSize = _iDiffTempFontSizeLarge;
                            else
                                iDiffTemp1ReadingFontSize = _iDiffTempFontSizeSmall;
                        }
                        _dTemperature1ReadingDegsC       = _dTemperatureReadingCompensatedDegsC;
                    }
                    else
                    {
                        // The held value is stored in °C and converted on each refresh. Changing
                        // the unit while a value is held still shows the same temperature in the
                        // new unit.
                        _dTemperature1ReadingDegsC       = _dTemperature1ReadingDegsCHeld;
                        _sTemperature1ReadingCurrentUnits   = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(_dTemperature1ReadingDegsC));
                        _sTemperature1ReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                        iDiffTemp1ReadingFontSize = _iDiffTempFontSizeLarge;
                    }
                }

                return _sTemperature1ReadingCurrentUnits;
            }
        }
        private String _sTemperature2ReadingCurrentUnits = "-----";
        /// <summary>
        /// Text for the Temperature 2 box. On the two-probe tab it comes from the second probe. On
        /// the single-probe differential tab it follows the hold buttons: dashes before Temperature
        /// 1 is held, the live probe while only Temperature 1 is held, and the frozen value once
        /// both are held.
        /// </summary>
        public String sTemperature2ReadingCurrentUnits
        {
            get
            {
                if (App.SelectedReadingType == READINGTYPE.DIFFTEMP2X)
                {
                    _sTemperature2ReadingCurrentUnits   = sTemperatureReadingCurrentUnitsNoUnitsSecondDevice;

                    if (!Double.IsInfinity(_dTemperatureReadingCompensatedDegsCSecondDevice))
                    {
                        _sTemperature2ReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                        iDiffTemp2ReadingFontSizeSecondDevice = _iDiffTempFontSizeLarge;
                    }
                    else
                    {
                        if ((sTemperatureDegCCharacteristicReadingSecondDevice == "") ||
                            (sTemperatureDegCCharacteristicReadingSecondDevice == "8999.00") ||
                            (sTemperatureDegCCharacteristicReadingSecondDevice == "-8999.00") ||
                            (sTemperatureDegCCharacteristicReadingSecondDevice == "9999.00") ||
                            (sTemperatureDegCCharacteristicReadingSecondDevice == "-9999.00"))
                            iDiffTemp2ReadingFontSizeSecondDevice = _iDiffTempFontSizeSmall;
                        else
                            iDiffTemp2ReadingFontSizeSecondDevice = _iDiffTempFontSizeSmall;
                    }
                    // Stored for the difference getter, which RefreshPage raises after this one.
                    _dTemperature2ReadingDegsC        = _dTemperatureReadingCompensatedDegsCSecondDevice;
                }
                else if (App.SelectedReadingType == READINGTYPE.DIFFTEMP)
                {
                    // Before Temperature 1 is held there is nothing to compare with, so the value
                    // stays at NegativeInfinity. That also makes the Temperature 2 button do
                    // nothing.
                    if (!bTemp1Held)
                    {
                        _sTemperature2ReadingCurrentUnits   = "-----";
                        _dTemperature2ReadingDegsC          = Double.NegativeInfinity;

                        iDiffTemp2ReadingFontSize = _iDiffTempFontSizeLarge;
                    }
                    else if (bTemp1Held && !bTemp2Held)
                    {
                        // The same probe supplies both temperatures in turn, so this shows the
                        // live first-probe reading that will become Temperature 2.
                        _sTemperature2ReadingCurrentUnits   = sTemperatureReadingCurrentUnitsNoUnits;
                        if (!Double.IsInfinity(_dTemperatureReadingCompensatedDegsC))
                        {
                            _sTemperature2ReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                            iDiffTemp2ReadingFontSize = _iDiffTempFontSizeLarge;
                        }
                        else
                        {
                            if ((sTemperatureDegCCharacteristicReading == "") ||
                                (sTemperatureDegCCharacteristicReading == "8999.00") ||
                                (sTemperatureDegCCharacteristicReading == "-8999.00") ||
                                (sTemperatureDegCCharacteristicReading == "9999.00") ||
                                (sTemperatureDegCCharacteristicReading == "-9999.00"))
                                iDiffTemp2ReadingFontSize = _iDiffTempFontSizeLarge;
                            else
                                iDiffTemp2ReadingFontSize = _iDiffTempFontSizeSmall;
                        }
                        _dTemperature2ReadingDegsC        = _dTemperatureReadingCompensatedDegsC;
                    }
                    else
                    {
                        // Reached once both buttons have frozen a value.
                        _dTemperature2ReadingDegsC        = _dTemperature2ReadingDegsCHeld;
                        _sTemperature2ReadingCurrentUnits   = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(_dTemperature2ReadingDegsC));
                        _sTemperature2ReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                        iDiffTemp2ReadingFontSize = _iDiffTempFontSizeLarge;
                    }
                }

                return _sTemperature2ReadingCurrentUnits;
            }
        }
        private String _sTemperatureDifferenceReadingCurrentUnits = "-----";
        /// <summary>
        /// Colours for the difference box; a negative difference turns both the text and the
        /// background red.
        /// </summary>
        private Color _textColorDiffReading = Color.Black;
        public Color TextColorDiffReading
        {
            get { return _textColorDiffReading; }
            set { Set<Color>(ref _textColorDiffReading, value); }
        }
        private Color _backGroundColorDiffReading = AppResources.OBDELIAReadingBackgroundColor();
        public Color BackGroundColorDiffReading
        {
            get { return _backGroundColorDiffReading; }
            set { Set<Color>(ref _backGroundColorDiffReading, value); }
        }
        /// <summary>
        /// Difference text, Temperature 1 minus Temperature 2. It reads the fields the Temperature
        /// 1 and 2 getters just stored, so it must be evaluated after them, which is why
        /// RefreshPage raises it last.
        /// </summary>
        public String sTemperatureDifferenceReadingCurrentUnits
        {
            get
            {
                if (App.SelectedReadingType == READINGTYPE.DIFFTEMP2X)
                {
                    // If either side is missing, it shows dashes in neutral colours with an
                    // infinite difference, and returns before any arithmetic.
                    if ((Double.IsInfinity(_dTemperature1ReadingDegsC)) || (Double.IsInfinity(_dTemperature2ReadingDegsC)))
                    {
                        _sTemperatureDifferenceReadingCurrentUnits = "----";
                        _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
                        TextColorDiffReading = Color.Black;
                        BackGroundColorDiffReading = AppResources.OBDELIAReadingBackgroundColor();
                        return _sTemperatureDifferenceReadingCurrentUnits;
                    }

                    // Example: 20.0 °C and 22.5 °C give -2.5 °C, so the text and background turn
                    // red. Reversed, 22.5 and 20.0 give 2.5 in black.
                    _dTemperatureDifferenceReadingDegsC = _dTemperature1ReadingDegsC - _dTemperature2ReadingDegsC;

                    if (_dTemperatureDifferenceReadingDegsC < 0)
                    {
                        TextColorDiffReading = Color.Red;
                        BackGroundColorDiffReading = Color.Red;
                    }
                    else
                    {
                        TextColorDiffReading = Color.Black;
                        BackGroundColorDiffReading = AppResources.OBDELIAReadingBackgroundColor();
                    }
                    // Uses ConvertDegCDifferenceToCurrentUnits, the settings' conversion for
                    // differences, rather than the point conversion used for readings.
                    _sTemperatureDifferenceReadingCurrentUnits   = String.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(_dTemperatureDifferenceReadingDegsC));
                    _sTemperatureDifferenceReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                }
                else if (App.SelectedReadingType == READINGTYPE.DIFFTEMP)
                {
                    // On the single-probe tab the difference uses the two held copies, not the
                    // live fields, so it stays fixed once both buttons are held.
                    if (bTemp1Held && bTemp2Held)
                    {
                        if ((Double.IsInfinity(_dTemperature1ReadingDegsCHeld)) || (Double.IsInfinity(_dTemperature2ReadingDegsCHeld)))
                        {
                            _sTemperatureDifferenceReadingCurrentUnits = "----";
                            _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
                            TextColorDiffReading = Color.Black;
                            BackGroundColorDiffReading = AppResources.OBDELIAReadingBackgroundColor();
                            return _sTemperatureDifferenceReadingCurrentUnits;
                        }

                        _dTemperatureDifferenceReadingDegsC = _dTemperature1ReadingDegsCHeld - _dTemperature2ReadingDegsCHeld;

                        if (_dTemperatureDifferenceReadingDegsC < 0)
                        {
                            TextColorDiffReading = Color.Red;
                            BackGroundColorDiffReading = Color.Red;
                        }
                        else
                        {
                            TextColorDiffReading = Color.Black;
                            BackGroundColorDiffReading = AppResources.OBDELIAReadingBackgroundColor();
                        }
                        _sTemperatureDifferenceReadingCurrentUnits    = String.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(_dTemperatureDifferenceReadingDegsC));
                        _sTemperatureDifferenceReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                    }
                    else
                    {
                        // Until both are held, the difference shows five dashes in neutral
                        // colours.
                        TextColorDiffReading = Color.Black;
                        BackGroundColorDiffReading = AppResources.OBDELIAReadingBackgroundColor();

                        _sTemperatureDifferenceReadingCurrentUnits   = "-----";
                        _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
                    }
                }
                return _sTemperatureDifferenceReadingCurrentUnits;
            }
        }
        /// <summary>
        /// Heading text follows bLoggerRunning, whose setter raises this property.
        /// </summary>
        public String sLoggerTitle
        {
            get
            {
                if (bLoggerRunning)
                    return "Logging";
                else
                    return "Logger";
            }
        }
        public String sLoggerInfoText
        {
            get
            {
                return "The Logger feature allows you to start the device logging data to internal memory on the device at a set interval.\r\n\r\nOnce logging has started you can disconnect the App from the device and the device will continue to log the data to memory for you.";
            }
        }
        public int iLoggerInfoTextFontSize          { get { return App.ScaleSize(12) ; } }

        /// <summary>
        /// Describe the log stored on the device. GetLoggerInfoAndUpdate fills them from the
        /// GETCURRENTLOGINFO reply; the interval starts at five seconds.
        /// </summary>
        private DateTime _dtAvailableLogStartDateTime      = DateTime.MinValue;
        private DateTime _dtAvailableLogEndDateTime        = DateTime.MinValue;
        private TimeSpan _timeSpanAvailableLogLogInterval  = new TimeSpan(0, 0, 5);

        /// <summary>
        /// Summary of a downloaded log, computed in ShowReportPage and copied into the report.
        /// </summary>
        private DateTime _dtLoggerMinReadingDateTime       = DateTime.MinValue;
        private DateTime _dtLoggerMaxReadingDateTime       = DateTime.MinValue;
        private double   _dLoggerMinTemperatureReadingDegsC       = Double.NegativeInfinity;
        private double   _dLoggerMaxTemperatureReadingDegsC       = Double.NegativeInfinity;
        private double   _dLoggerAverageTemperatureReadingDegsC   = Double.NegativeInfinity;

        public int iDownloadAvailableTitleFontSize  { get { return App.ScaleSize(10) ; } }
        /// <summary>
        /// "{0:F}" is the full date and time pattern of the current culture.
        /// </summary>
        public String sDownloadAvailableTitle       { get { return String.Format("Download Available: {0:F}", _dtAvailableLogStartDateTime) ; } }
        public String sDownloadLogAndCreateReportTitle { get { return String.Format("Download Log & Create Report"); } }

        public int iLoggerSettingsTitleFontSize     { get { return App.ScaleSize(15) ; } }
        public int iLoggerSettingsTextFontSize      { get { return App.ScaleSize(10) ; } }
        public String sLoggerSettingsTitle          { get { return "Logger Settings" ; } }

        /// <summary>
        /// Built once, on first get: 60 entries from "0 mins" to "59 mins", so each entry's
        /// position equals its number of minutes.
        /// </summary>
        public List<String> listLoggerMinsInterval
        {
            get
            {
                if (_listLoggerMinsInterval == null)
                {
                    _listLoggerMinsInterval = new List<String>();
                    for (int x=0; x < 60; x++)
                    {
                        _listLoggerMinsInterval.Add(String.Format("{0} mins", x));
                    }
                }
                return _listLoggerMinsInterval;
            }
        }
        private List<String> _listLoggerMinsInterval = null;

        /// <summary>
        /// Same as the minutes list, from "0 secs" to "59 secs".
        /// </summary>
        public List<String> listLoggerSecsInterval
        {
            get
            {
                if (_listLoggerSecsInterval == null)
                {
                    _listLoggerSecsInterval = new List<String>();
                    for (int x=0; x < 60; x++)
                    {
                        _listLoggerSecsInterval.Add(String.Format("{0} secs", x));
                    }
                }
                return _listLoggerSecsInterval;
            }
        }
        private List<String> _listLoggerSecsInterval = null;

        public String sEndDateTimeTitle             { get { return "End Date/Time:" ; } }

        /// <summary>
        /// Only the date part of this value is used, because CheckLoggerSettingsAreValid replaces
        /// its time with timeSpanSelectedEndTime. Each setter revalidates only when Set reports a
        /// change.
        /// </summary>
        private DateTime _dtSelectedEndDateTime      = DateTime.Now;
        public DateTime dtSelectedEndDateTime
        {
            get { return _dtSelectedEndDateTime; }
            set { if(Set<DateTime>(ref _dtSelectedEndDateTime, value)) bAreLoggerSettingsValid = CheckLoggerSettingsAreValid(); }
        }

        private TimeSpan _timeSpanSelectedEndTime     = DateTime.Now.TimeOfDay;
        public TimeSpan timeSpanSelectedEndTime
        {
            get { return _timeSpanSelectedEndTime; }
            set { if(Set<TimeSpan>(ref _timeSpanSelectedEndTime, value)) bAreLoggerSettingsValid = CheckLoggerSettingsAreValid(); }
        }
        public String sIntervalTitle                { get { return "Interval:" ; } }
        /// <summary>
        /// Logging interval sent with SETINTERVAL. It is rebuilt from the minute and second fields
        /// whenever either changes.
        /// </summary>
        public TimeSpan timeSpanSelectedLogInterval = new TimeSpan(0, 0, 5);

        /// <summary>
        /// Int32.MinValue means "not read yet", and the first get seeds the field from the current
        /// interval. The setter rebuilds the interval from the stored minutes and seconds, then
        /// revalidates.
        /// </summary>
        private int _iLoggerIntervalMins = Int32.MinValue;
        public int iLoggerIntervalMins
        {
            get
            {
                if (_iLoggerIntervalMins == Int32.MinValue)
                    _iLoggerIntervalMins = timeSpanSelectedLogInterval.Minutes;
                return _iLoggerIntervalMins;
            }
            set {
                if(Set<int>(ref _iLoggerIntervalMins, value))
                {
                    timeSpanSelectedLogInterval = new TimeSpan(0, _iLoggerIntervalMins, _iLoggerIntervalSecs);
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                }
            }
        }

        private int _iLoggerIntervalSecs = Int32.MinValue;
        public int iLoggerIntervalSecs
        {
            get
            {
                if (_iLoggerIntervalSecs == Int32.MinValue)
                    _iLoggerIntervalSecs = timeSpanSelectedLogInterval.Seconds;
                return _iLoggerIntervalSecs;
            }
            set {
                if(Set<int>(ref _iLoggerIntervalSecs, value))
                {
                    timeSpanSelectedLogInterval = new TimeSpan(0, _iLoggerIntervalMins, _iLoggerIntervalSecs);
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                }
            }
        }

        /// <summary>
        /// Number of samples to log. CheckLoggerSettingsAreValid computes it and SETENDLOGINDEX
        /// sends it.
        /// </summary>
        private int _iCalculatedNumberofLogsWanted = 5;

        private String _sLoggingSettingsErrorMessage = "";
        public String sLoggingSettingsErrorMessage
        {
            get { return _sLoggingSettingsErrorMessage; }
            set { Set<String>(ref _sLoggingSettingsErrorMessage, value); }
        }

        public Color pickerTitleColor               { get { return AppResources.OBDELIAThemeColor() ; } }
        public int iPickerLabelFontSize             { get { return App.ScaleSize(10) ; } }
        public Color clrDateTimePickerText
        {
            get { return (Device.RuntimePlatform == "iOS") ? Color.Black : Color.White; }
        }
        /// <summary>
        /// Capacity used in validation: 5000 for the three listed device types and 10000 for any
        /// other.
        /// </summary>
        public int iMaxNumberofLogsAvailableOnDevice
        {
            get
            {
                if ((App.SelectedDeviceType == DEVICETYPE.SP555) || (App.SelectedDeviceType == DEVICETYPE.SP565) || (App.SelectedDeviceType == DEVICETYPE.SP597))
                    return (5000);
                else
                    return (10000);
            }
        }
        private bool _bAreLoggerSettingsValid = false;
        public bool bAreLoggerSettingsValid
        {
            get { return _bAreLoggerSettingsValid; }
            set { Set<bool>(ref _bAreLoggerSettingsValid, value); }
        }

        /// <summary>
        /// Validates the logger picker settings against the current time, computes the sample
        /// count, and puts either the error or the count into sLoggingSettingsErrorMessage. It also
        /// writes the combined end date and time into the backing field without raising a change.
        /// </summary>
        public bool CheckLoggerSettingsAreValid()
        {
            bool bValid = true;
            // Keeps the picked date and replaces its time of day with the picked time.
            _dtSelectedEndDateTime = _dtSelectedEndDateTime.Date + timeSpanSelectedEndTime;
            DateTime dtNow = DateTime.Now;

            // Minutes and seconds must each be in 0..59 because they come from two 60-entry
            // pickers. A zero interval is refused, as it would divide by zero below.
            if ((timeSpanSelectedLogInterval.Minutes < 0) || (timeSpanSelectedLogInterval.Minutes > 59) || (timeSpanSelectedLogInterval.Seconds < 0) || (timeSpanSelectedLogInterval.Seconds > 59) || (timeSpanSelectedLogInterval.TotalSeconds <= 0))
            {
                sLoggingSettingsErrorMessage = "Please change Logging 'Interval' to a valid number";
                bValid = false;
            }
            else if (_dtSelectedEndDateTime < (dtNow + timeSpanSelectedLogInterval))
            {
                // The end must be at least one interval after now, so at least one sample fits. An
                // end three seconds away with a five-second interval fails here.
                sLoggingSettingsErrorMessage = "Please change Logging 'End Date/Time' & 'Interval' to Enable 'Start Logging'";
                bValid = false;
            }
            else
            {
                TimeSpan timeSpanLogging = _dtSelectedEndDateTime - dtNow;
                // Truncates toward zero. An end 1 hour 1 second away at 5 s per sample gives 3601
                // / 5 = 720.2, so 720 samples. A full 24 hours at 5 s gives 17280, above 10000,
                // and fails.
                _iCalculatedNumberofLogsWanted = (int)(timeSpanLogging.TotalSeconds / timeSpanSelectedLogInterval.TotalSeconds);
                if (_iCalculatedNumberofLogsWanted > iMaxNumberofLogsAvailableOnDevice)
                {
                    sLoggingSettingsErrorMessage = String.Format("Please change settings so Log Count is < {0}.", iMaxNumberofLogsAvailableOnDevice);
                    bValid = false;
                }
            }

            // The same message property shows either the error or, when valid, the sample count.
            if (bValid)
                sLoggingSettingsErrorMessage = String.Format("Number of Logs to take: {0}.", _iCalculatedNumberofLogsWanted);

            return bValid;
        }

        public int iLoggingStatusTitleTextFontSize  { get { return App.ScaleSize(15) ; } }
        public int iLoggingStatusInfoTextFontSize   { get { return App.ScaleSize(15) ; } }

        /// <summary>
        /// Taken from the device's log info reply: samples stored so far and samples requested.
        /// They are shown as, for example, "12 of 720".
        /// </summary>
        public int _iAvailableLogCurrentLogCount    = 0;
        public int _iAvailableLogNumberofLogsWanted = 0;
        public String sLogCountInfoTitle            { get { return "Log Count"; } }
        public String sLogCountInfo
        {
            get { return String.Format("{0} of {1}", _iAvailableLogCurrentLogCount, _iAvailableLogNumberofLogsWanted) ; }
        }
        public String sLoggingElaspedTimeTitle      { get { return "Logging Elasped Time" ; } }
        /// <summary>
        /// The format prints the hours, minutes and seconds parts of the span; a days part is not
        /// printed.
        /// </summary>
        public String sLoggingElaspedTime
        {
            get { return String.Format(@"{0:hh\:mm\:ss}", dtLoggingElaspedTime) ; }
        }
        public String sLoggingTimeLeftTitle         { get { return "Logging Time Left" ; } }
        public String sLoggingTimeLeft
        {
            get { return String.Format(@"{0:hh\:mm\:ss}", dtLoggingTimeLeft) ; }
        }

        /// <summary>
        /// Set from the phone's clock and the log's start and end times on each info poll.
        /// </summary>
        public System.TimeSpan dtLoggingElaspedTime = System.TimeSpan.Zero;
        public System.TimeSpan dtLoggingTimeLeft    = System.TimeSpan.Zero;

        public String sLoggingIntervalTitle         { get { return "Logging Interval" ; } }
        /// <summary>
        /// Minutes and seconds of the device's interval, with singular or plural words. 1 minute 5
        /// seconds gives "1 minute : 5 seconds", and zero minutes gives "0 minutes".
        /// </summary>
        public String sLoggingInterval
        {
            get
            {
                string strMinutes = "";
                string strSeconds = "";
                if (_timeSpanAvailableLogLogInterval.Minutes == 1)
                    strMinutes = "minute";
                else
                    strMinutes = "minutes";

                if (_timeSpanAvailableLogLogInterval.Seconds == 1)
                    strSeconds = "second";
                else
                    strSeconds = "seconds";
                return string.Format("{0} {1} : {2} {3}", _timeSpanAvailableLogLogInterval.Minutes, strMinutes, _timeSpanAvailableLogLogInterval.Seconds, strSeconds);
            }
        }
        public String sExpectedLogEndDateTimeTitle  { get { return "Expected End Date/Time" ; } }
        public String sExpectedLogEndDateTime
        {
            get { return String.Format("{0:F}", _dtAvailableLogEndDateTime) ; }
        }

        /// <summary>
        /// Set by ReadFirmwareVersion when the firmware string contains "-LOG". Every logger
        /// command method returns at once while it is false.
        /// </summary>
        private bool _bLoggerAvailable = false;
        public bool bLoggerAvailable
        {
            get { return _bLoggerAvailable; }
            set { Set<bool>(ref _bLoggerAvailable, value);}
        }

        /// <summary>
        /// Set returns true only on a change, so the dependent texts and row heights are raised
        /// once per transition. Turning the logger on also marks the settings valid, so the button
        /// stays enabled for stopping.
        /// </summary>
        private bool _bLoggerRunning = false;
        public bool bLoggerRunning
        {
            get { return _bLoggerRunning; }
            set { if (Set<bool>(ref _bLoggerRunning, value)) { 
                    RaisePropertyChanged("sLoggerTitle") ;
                    RaisePropertyChanged("sStartStopLoggerButtonLabel");
                    RaisePropertyChanged("rowHeightLoggingStartedDisplay");
                    RaisePropertyChanged("rowHeightLoggingStoppedDisplay");

                    if (_bLoggerRunning)
                        bAreLoggerSettingsValid = true;
                }}
        }

        /// <summary>
        /// True when the last info reply reported at least one stored sample. Its change shows or
        /// hides the download row.
        /// </summary>
        private bool _bLogDataAvailableForDownload = false;
        public bool bLogDataAvailableForDownload
        {
            get { return _bLogDataAvailableForDownload; }
            set { if ( Set<bool>(ref _bLogDataAvailableForDownload, value)) { RaisePropertyChanged("rowHeightLogDataAvailableForDownload");} }
        }
        /// <summary>
        /// A star height shows a row and zero hides it, so the running and stopped layouts swap as
        /// bLoggerRunning changes.
        /// </summary>
        public GridLength rowHeightLoggingStartedDisplay { get { return ((bLoggerRunning) ? new GridLength(1, GridUnitType.Star) : new GridLength(0)); } }
        public GridLength rowHeightLoggingStoppedDisplay { get { return ((!bLoggerRunning) ? new GridLength(1, GridUnitType.Star) : new GridLength(0)); } }
        public GridLength rowHeightLogDataAvailableForDownload { get { return ((bLogDataAvailableForDownload) ? new GridLength(1, GridUnitType.Star) : new GridLength(0)); } }

        public String sStartStopLoggerButtonLabel
        {
            get
            {
                if (bLoggerRunning)
                        return "Stop Logging";
                else
                    return "Start Logging";
            }
        }

        #endregion public variables

        #region Commands
        public RelayCommand OnStartStopLoggingButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await StartStopLogging();
                });
            }
        }

        /// <summary>
        /// Starts or stops device logging depending on the current state. Start asks before
        /// overwriting stored data, revalidates, and sends date, time, interval, sample count and
        /// start in that order, each awaiting its reply; it then reads the status and begins
        /// polling. Stop halts polling, sends stop, rereads status and info, and offers a download.
        /// </summary>
        public async Task StartStopLogging()
        {
            bool bContinue;

            if (!bLoggerRunning)
            {
                bContinue = true;
                if (bLogDataAvailableForDownload)
                {
                    bContinue = await _userDialogs.ConfirmAsync("This will overwrite any logged data on the device.  Continue?", "Start Logging", "Yes", "No");
                }
                if (bContinue)
                {
                    // Revalidated here because the end time is measured from now, and time has
                    // passed since the settings were last checked.
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                    if (!bAreLoggerSettingsValid) return;

                    _userDialogs.ShowLoading("");
                    await SendLoggerCommand(LOGGERCMD.SETCURRENTDATE);
                    await SendLoggerCommand(LOGGERCMD.SETCURRENTTIME);
                    await SendLoggerCommand(LOGGERCMD.SETINTERVAL);
                    await SendLoggerCommand(LOGGERCMD.SETENDLOGINDEX);
                    await SendLoggerCommand(LOGGERCMD.START);
                    await GetLoggerStatusAndUpdate();
                    // Arms the polling timer only if the status reply just reported logSTART.
                    StartloggerGetInfoAndUpdatePageTimer();
                    _userDialogs.HideLoading();
                }
            }
            else
            {
                _userDialogs.ShowLoading("");
                // Polling is stopped first because it also waits on LoggerReadBackTask, and a poll
                // running alongside the stop command would share its reply.
                StoploggerGetInfoAndUpdatePageTimer();
                await SendLoggerCommand(LOGGERCMD.STOP);
                await GetLoggerStatusAndUpdate();
                await GetLoggerInfoAndUpdate();
                _userDialogs.HideLoading();

                // The info reply read just above decides whether there is anything to download.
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
        public RelayCommand OnDownloadLogAndCreateReportButtonClicked
        {
            get
            {
                return new RelayCommand( async () =>
                {
                    await DownloadLogAndCreateReport();
                });
            }
        }

        /// <summary>
        /// Downloads the log and opens the report. A cancelled download ends quietly. Any other
        /// failure clears the partial samples and asks to retry, calling this method again on yes.
        /// A completed download opens the report for the current reading type.
        /// </summary>
        public async Task DownloadLogAndCreateReport()
        {
            // A download starts from no samples, so those of a cancelled one are not kept.
            currentReading.subReadings.Clear();
            // GetLoggerDataAndUpdate also returns a failure code when the device reports no logger
            // or no stored data.
            var getlogReturnCode = await GetLoggerDataAndUpdate();

            if (getlogReturnCode != GETLOGRETURNCODE.CANCELLED)
            {
                if (getlogReturnCode != GETLOGRETURNCODE.COMPLETED)
                {
                    currentReading.subReadings.Clear();
                    var bOkToContinue = await _userDialogs.ConfirmAsync("Would you like to retry?", "Error Downloading", "Yes", "No");
                    if (bOkToContinue)
                        await DownloadLogAndCreateReport();
                }
                else
                    await ShowReportPage(App.SelectedReadingType);
            }
        }

        #endregion Commands

        #region public functions
        /// <summary>
        /// Reads the serial number under the BLE semaphore. A missing characteristic or a read
        /// error leaves it empty, which also empties sPageTitle.
        /// </summary>
        public async Task ReadSerialNumber()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                // Cleared first so a failed read cannot leave the previous device's serial in
                // place.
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
                // Released in finally, so the gate is freed even when the read throws.
                semaphoreSlimBLE?.Release();
            }
        }
        /// <summary>
        /// Same pattern for the second probe, whose serial becomes its label on the two-probe tab.
        /// </summary>
        public async Task ReadSerialNumberSecondDevice()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sSerialNumberSecondDevice = "";
                if (serialnumberCharacteristicSecondDevice != null)
                {
                    await serialnumberCharacteristicSecondDevice.ReadAsync();
                    sSerialNumberSecondDevice = serialnumberCharacteristicSecondDevice?.StringValue;
                }
            }
            catch
            {
                sSerialNumberSecondDevice = "";
            }
            finally
            {
                semaphoreSlimBLE?.Release();
            }
        }
        /// <summary>
        /// Same pattern for the hardware version, which is copied into reports and shown by the
        /// info button.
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
                semaphoreSlimBLE?.Release();
            }
        }
        public async Task ReadHardwareVersionSecondDevice()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sHardwareVersionSecondDevice = "";
                if (hardwareversionCharacteristicSecondDevice != null)
                {
                    await hardwareversionCharacteristicSecondDevice.ReadAsync();
                    sHardwareVersionSecondDevice = hardwareversionCharacteristicSecondDevice?.StringValue;
                }
            }
            catch
            {
                sHardwareVersionSecondDevice = "";
            }
            finally
            {
                semaphoreSlimBLE?.Release();
            }
        }
        /// <summary>
        /// Reads the firmware string under the semaphore. Then, outside the semaphore, it derives
        /// the numeric version and whether the logger exists, and adds the logger tab if so.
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
                semaphoreSlimBLE?.Release();
            }

            //get the firmware version ready for version checking
            if (sFirmwareVersion == "")
                dFWVersion = 1.00;
            else
            {
                // The version number is read from a fixed slice of the firmware string: four
                // characters starting at index 3, parsed in the invariant culture. Anything
                // unparsable falls back to 1.00.
                if (!Double.TryParse(sFirmwareVersion.Substring(3, 4), NumberStyles.Float, CultureInfo.InvariantCulture, out dFWVersion))
                    dFWVersion = 1.00;
            }
            // The "-LOG" marker anywhere in the firmware string enables the logger and its tab.
            if (sFirmwareVersion.Contains("-LOG"))
                bLoggerAvailable = true;
            else
                bLoggerAvailable = false;

            UpdateTabbedPages();

        }
        /// <summary>
        /// Reads the last calibration date, sent by the device as "yyyy/MM/dd" text. Success shows
        /// it in green. A missing characteristic or unparsable text leaves DateTime.MinValue, shown
        /// as dashes in red.
        /// </summary>
        public async Task ReadLastCalib()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                _dtLastCalibrationDate = DateTime.MinValue;
                CalDueDateValueTextColor = Color.Red;
                if (lastcalibreadCharacteristic != null)
                {
                    await lastcalibreadCharacteristic.ReadAsync();
                    String s = lastcalibreadCharacteristic?.StringValue;
                    _dtLastCalibrationDate = DateTime.ParseExact(s, "yyyy/MM/dd", CultureInfo.InvariantCulture);
                    CalDueDateValueTextColor = Color.Green;
                }
            }
            catch
            {
                _dtLastCalibrationDate = DateTime.MinValue;
                CalDueDateValueTextColor = Color.Red;
            }
            finally
            {
                semaphoreSlimBLE?.Release();
            }
            // The colour is a plain auto-property without change notification, so it is raised
            // here by name once the read is done.
            RaisePropertyChanged("CalDueDateValueTextColor");
        }
        /// <summary>
        /// Requests the field-zero offset and waits up to two seconds for the reply notification. A
        /// fresh completion source is published before notifications start, so
        /// fieldzerowriteCharacteristicOnValueUpdated completes this request. A timeout, failed
        /// write or unparsable reply leaves the offset at 0; the first two also show an alert.
        /// </summary>
        public async Task ReadFieldZeroValue()
        {
            String sFieldZeroValue = "";
            var fieldCalReadBackTaskCompletionSource = new TaskCompletionSource<string>();
            FieldCalReadBackTaskCompletionSource = fieldCalReadBackTaskCompletionSource;

            var cts = new CancellationTokenSource();
            // Cancelling completes this request's own source as cancelled, so the await below
            // throws TaskCanceledException when no reply comes in time.
            cts.CancelAfter(2000);  //cancel reading in 2 seconds
            cts.Token.Register(() => fieldCalReadBackTaskCompletionSource.TrySetCanceled());

            // Notifications are enabled before the read command is written, so a quick reply is
            // not missed.
            await StartFieldZeroCalUpdatesAsync();

            if (await SendReadCalibration())
            {
                try {
                    // Reads through FieldCalReadBackTask, which follows whichever completion
                    // source is currently published.
                    sFieldZeroValue = await FieldCalReadBackTask;
                }
                catch (TaskCanceledException) {
                    await _userDialogs.AlertAsync("Unable to Read Field Zero Cal");
                }
            }
            else
            {
                await _userDialogs.AlertAsync("Unable to Read Field Zero Cal");
            }
            // Notifications are stopped on every path, including after a timeout.
            await StopFieldZeroCalUpdatesAsync();

            if (sFieldZeroValue == "")
                _dFieldZeroOffsetDegC = 0;
            else
            {
                // Parsed with the invariant culture, as the live readings are.
                if (!Double.TryParse(sFieldZeroValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _dFieldZeroOffsetDegC))
                    _dFieldZeroOffsetDegC = 0;
            }
        }
        /// <summary>
        /// Second-probe firmware read. Unlike the first probe, it does not check for a logger or
        /// touch the tabs.
        /// </summary>
        public async Task ReadFirmwareVersionSecondDevice()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                sFirmwareVersionSecondDevice = "";
                if (firmwareversionCharacteristicSecondDevice != null)
                {
                    await firmwareversionCharacteristicSecondDevice.ReadAsync();
                    sFirmwareVersionSecondDevice = firmwareversionCharacteristicSecondDevice?.StringValue;
                }
            }
            catch
            {
                sFirmwareVersionSecondDevice = "";
            }
            finally
            {
                semaphoreSlimBLE?.Release();
            }
            //get the firmware version ready for version checking
            if (sFirmwareVersionSecondDevice == "")
                dFWVersionSecondDevice = 1.00;
            else
            {
                if (!Double.TryParse(sFirmwareVersionSecondDevice.Substring(3, 4), NumberStyles.Float, CultureInfo.InvariantCulture, out dFWVersionSecondDevice))
                    dFWVersionSecondDevice = 1.00;
            }
        }
        /// <summary>
        /// Second-probe calibration date, with the same format and colours as the first probe.
        /// </summary>
        public async Task ReadLastCalibSecondDevice()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                _dtLastCalibrationDateSecondDevice = DateTime.MinValue;
                CalDueDateValueTextColorSecondDevice = Color.Red;
                if (lastcalibreadCharacteristicSecondDevice != null)
                {
                    await lastcalibreadCharacteristicSecondDevice.ReadAsync();
                    String s = lastcalibreadCharacteristicSecondDevice?.StringValue;
                    _dtLastCalibrationDateSecondDevice = DateTime.ParseExact(s, "yyyy/MM/dd", CultureInfo.InvariantCulture);
                    CalDueDateValueTextColorSecondDevice = Color.Green;
                }
            }
            catch
            {
                _dtLastCalibrationDateSecondDevice = DateTime.MinValue;
                CalDueDateValueTextColorSecondDevice = Color.Red;
            }
            finally
            {
                semaphoreSlimBLE?.Release();
            }
            RaisePropertyChanged("CalDueDateValueTextColorSecondDevice");
        }
        /// <summary>
        /// Second-probe field-zero read. It shares FieldCalReadBackTaskCompletionSource with the
        /// first probe, so the two reads must not overlap; during setup they run one after the
        /// other.
        /// </summary>
        public async Task ReadFieldZeroValueSecondDevice()
        {
            String sFieldZeroValueSecondDevice = "";

            var fieldCalReadBackTaskCompletionSource = new TaskCompletionSource<string>();
            FieldCalReadBackTaskCompletionSource = fieldCalReadBackTaskCompletionSource;

            var cts = new CancellationTokenSource();
            cts.CancelAfter(2000);  //cancel reading in 2 seconds
            // The 2 s timeout cancels this read's completion source only, never that of a later
            // read of either probe.
            cts.Token.Register(() => fieldCalReadBackTaskCompletionSource.TrySetCanceled());

            await StartFieldZeroCalUpdatesSecondDeviceAsync();

            if (await SendReadCalibrationSecondDevice())
            {
                try {
                    sFieldZeroValueSecondDevice = await FieldCalReadBackTask;
                }
                catch (TaskCanceledException) {
                    await _userDialogs.AlertAsync("Unable to Read Field Zero Cal");
                }
            }
            else
            {
                await _userDialogs.AlertAsync("Unable to Read Field Zero Cal");
            }
            await StopFieldZeroCalUpdatesSecondDeviceAsync();

            if (sFieldZeroValueSecondDevice == "")
                _dFieldZeroOffsetDegCSecondDevice = 0;
            else
            {
                if (!Double.TryParse(sFieldZeroValueSecondDevice, NumberStyles.Float, CultureInfo.InvariantCulture, out _dFieldZeroOffsetDegCSecondDevice))
                    _dFieldZeroOffsetDegCSecondDevice = 0;
            }
        }
        #endregion public functions

        #region private functions
        /// <summary>
        /// Reads the battery level under the semaphore and sets text and colour from the first byte
        /// only. 40 gives "40%" in dark orange; above 50 is green and 25 or below is red. A null
        /// value, missing characteristic or error shows dashes in black, while an empty array
        /// leaves the previous text.
        /// </summary>
        private async Task ReadBattery()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                byte[] data = new byte[0];
                if (batteryCharacteristic != null)
                {
                    data = await batteryCharacteristic.ReadAsync();

                    if (data != null)
                    {
                        foreach (byte b in data)
                        {
                            int i = Convert.ToInt32(b);
                            if (i > 50)
                                ColorBatteryPercentage = Color.Green;
                            else if ((i > 25) && (i <= 50))
                                ColorBatteryPercentage = Color.DarkOrange;
                            else
                                ColorBatteryPercentage = Color.Red;
                            // The text field has no change notification; RefreshPage raises
                            // sBatteryPercentage after the read.
                            _sBatteryPercentage = i.ToString();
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
                semaphoreSlimBLE?.Release();
            }
        }
        /// <summary>
        /// Task of the currently published completion source. The field-zero reads await it and the
        /// notification handlers complete it.
        /// </summary>
        public Task<string> FieldCalReadBackTask { get { return FieldCalReadBackTaskCompletionSource.Task; } }
        public TaskCompletionSource<string> FieldCalReadBackTaskCompletionSource { get; set; }
        /// <summary>
        /// Writes the read-calibration command under the semaphore. True means only that the write
        /// succeeded; the reply arrives later as a notification. When the characteristic is missing
        /// it returns false without taking the semaphore.
        /// </summary>
        private async Task<bool> SendReadCalibration()
        {
            if (fieldzerowriteCharacteristic != null)
            {
                await semaphoreSlimBLE.WaitAsync();
                try
                {
                    String sReadCMD = "CMD*T0=READ";
                    byte[] buffer = Encoding.UTF8.GetBytes(sReadCMD);
                    await fieldzerowriteCharacteristic.WriteAsync(buffer);
                    return (true);
                }
                catch (Exception e)
                {
                    _ = e;
                    return (false);
                }
                finally
                {
                    semaphoreSlimBLE?.Release();
                }
            }
            return (false);
        }
        /// <summary>
        /// Same command, written to the second probe.
        /// </summary>
        private async Task<bool> SendReadCalibrationSecondDevice()
        {
            if (fieldzerowriteCharacteristicSecondDevice != null)
            {
                await semaphoreSlimBLE.WaitAsync();
                try
                {
                    String sReadCMD = "CMD*T0=READ";
                    byte[] buffer = Encoding.UTF8.GetBytes(sReadCMD);
                    await fieldzerowriteCharacteristicSecondDevice.WriteAsync(buffer);
                    return (true);
                }
                catch (Exception e)
                {
                    _ = e;
                    return (false);
                }
                finally
                {
                    semaphoreSlimBLE?.Release();
                }
            }
            return (false);
        }
        /// <summary>
        /// Raw UTF-8 write of one logger command under the semaphore. It returns false when the
        /// characteristic is missing or the write throws, and does not wait for a reply.
        /// </summary>
        private async Task<bool> WriteLoggerCharacteristic(String sCMD)
        {
            if (loggerCharacteristic != null)
            {
                await semaphoreSlimBLE.WaitAsync();
                try
                {
                    byte[] buffer = Encoding.UTF8.GetBytes(sCMD);
                    await loggerCharacteristic.WriteAsync(buffer);
                    return (true);
                }
                catch (Exception e)
                {
                    _ = e;
                    return (false);
                }
                finally
                {
                    semaphoreSlimBLE?.Release();
                }
            }
            return (false);
        }

        /// <summary>
        /// Sends one logger command and waits for its reply. An empty or "Error" reply shows a
        /// popup only while connected and ready. "Timeout" and all other replies are not acted on.
        /// </summary>
        private async Task  SendLoggerCommand(LOGGERCMD loggerCMD)
        {
            if (!bLoggerAvailable) return;

            String sReadBack = await WriteReadLoggerCharacteristic(loggerCMD);
            if ((sReadBack == "") || (sReadBack == "Error"))
            {
                if (bConnectedAndReady )
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
        }
        /// <summary>
        /// Asks the device for its logging state and sets bLoggerRunning from the reply. logSTOP is
        /// checked first. A reply with neither marker, or a timeout, leaves the state unchanged.
        /// </summary>
        private async Task GetLoggerStatusAndUpdate()
        {
            if (!bLoggerAvailable) return;

            String sReadBack = await WriteReadLoggerCharacteristic(LOGGERCMD.GETCURRENTSTATUS);
            if ((sReadBack == "") || (sReadBack == "Error"))
            {
                if (bConnectedAndReady )
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
            else if (sReadBack != "Timeout")
            {
                if (sReadBack.Contains("logSTOP"))
                {
                    bLoggerRunning = false;
                }
                else if (sReadBack.Contains("logSTART"))
                {
                    bLoggerRunning = true;
                }
            }
        }
        /// <summary>
        /// Asks the device for its log info and updates counts, times and flags. The reply must
        /// have six space-separated fields; the first five are prefixed L:, D:, T:, I: and B:, with
        /// '/' between time parts, and the sixth is not used. Any other field count leaves
        /// everything unchanged.
        /// </summary>
        private async Task GetLoggerInfoAndUpdate()
        {
            if (!bLoggerAvailable) return;

            String sReadBack = await WriteReadLoggerCharacteristic(LOGGERCMD.GETCURRENTLOGINFO);
            if ((sReadBack == "") || (sReadBack == "Error"))
            {
                if (bConnectedAndReady )
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
            else if (sReadBack != "Timeout")
            {
                if (sReadBack.Contains(" "))
                {
                    String[] split = sReadBack.Split(' ');
                    if (split != null)
                    {
                        if (split.Length != 6)
                            return;

                        // Number of samples stored; "L:12" gives 12, and negative values are
                        // clamped to 0.
                        _iAvailableLogCurrentLogCount = Convert.ToInt32(split[0].Replace("L:" ,""));
                        if (_iAvailableLogCurrentLogCount < 0)
                            _iAvailableLogCurrentLogCount = 0;

                        string sDate = split[1].Replace("D:", "");
                        // A date containing -1 or 00 is replaced by a fixed placeholder date so
                        // the parse below succeeds. A time containing -1 becomes midnight.
                        if ((sDate.Contains("-1")) || (sDate.Contains("00")))
                            sDate = "1999/01/01";
                        string sTime = split[2].Replace("T:", "").Replace("/",":");
                        if (sTime.Contains("-1"))
                            sTime = "00:00:00";
                        // Interval as hours/minutes/seconds; "I:00/01/05" becomes "00:01:05". A -1
                        // or all-zero interval falls back to five seconds.
                        string sInt  = split[3].Replace("I:", "").Replace("/", ":");
                        if ((sInt.Contains("-1")) || (sInt.Contains("00:00:00")))
                            sInt = "00:00:05";

                        // Samples requested when logging started, clamped at 0 like the stored
                        // count.
                        _iAvailableLogNumberofLogsWanted = Convert.ToInt32(split[4].Replace("B:", ""));
                        if (_iAvailableLogNumberofLogsWanted < 0)
                            _iAvailableLogNumberofLogsWanted = 0;

                        _timeSpanAvailableLogLogInterval = TimeSpan.Parse(sInt);

                        string sDateTime = sDate + " " + sTime;
                        _dtAvailableLogStartDateTime = DateTime.ParseExact(sDateTime, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                        // A download is offered only when at least one sample is stored.
                        if (_iAvailableLogCurrentLogCount > 0)
                        {
                            bLogDataAvailableForDownload = true;
                        }
                        else
                        {
                            bLogDataAvailableForDownload = false;
                        }
                        // The expected end is the start plus the interval times the requested
                        // samples. A 10 s interval with 360 samples ends one hour after the start.
                        _dtAvailableLogEndDateTime  = _dtAvailableLogStartDateTime + TimeSpan.FromTicks(_timeSpanAvailableLogLogInterval.Ticks * _iAvailableLogNumberofLogsWanted);

                        DateTime dtNow = DateTime.Now;
                        // Both spans are measured from the phone's clock, so the time left becomes
                        // negative after the expected end.
                        dtLoggingElaspedTime = dtNow - _dtAvailableLogStartDateTime;
                        dtLoggingTimeLeft = _dtAvailableLogEndDateTime - dtNow;

                        UpdateLoggerPageData();
                    }
                }
            }
        }

        /// <summary>
        /// Downloads all stored samples into currentReading.subReadings. After the start command,
        /// each notification holds one or more "index:temperature" tokens separated by spaces, and
        /// notifications containing OK are skipped. Indices must arrive as 0, 1, 2 … without gaps,
        /// and the loop ends when the count from the last info reply is reached. The stop command
        /// is sent and the dialog hidden on every path, and the return code says how the download
        /// ended.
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

            // Cancel on the progress dialog only sets this token. It is checked at the top of each
            // pass, so cancelling takes effect once the current wait for a notification ends, at
            // most five seconds later.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            progressDialog  = _userDialogs.Progress(new ProgressDialogConfig() {
                Title = "Downloading Logged Data",
                CancelText = "Cancel",
                IsDeterministic = true,
                OnCancel = tokenSource.Cancel
            });

            progressDialog?.Show();

            GETLOGRETURNCODE getlogReturnCode = GETLOGRETURNCODE.ERROR;
            int iProgressBarPercentage = 0;
            int iCurrentReadLogCount = 0;
            var iLogNumber = 0;
            double dLogTemperatureDegsC = 0;
            bool bReadingDataValid;
            String[] sReadings = null;
            // Starts at the log's start time from the last info reply and is advanced by one
            // interval per sample.
            DateTime dtSubReadingTakenDateTime = _dtAvailableLogStartDateTime;
            bool bStopReading = false;

            // Written directly rather than through WriteReadLoggerCharacteristic, because the
            // replies to this command are the data itself and are read in the loop below.
            if (await WriteLoggerCharacteristic(LOGGERCMD.GETALLLOGGEDDATASTART.Description()))
            {
                while (!bStopReading)
                {
                    if (tokenSource.Token.IsCancellationRequested)
                    {
                        getlogReturnCode = GETLOGRETURNCODE.CANCELLED;
                        break;
                    }
                    try
                    {
                        // Waits up to five seconds for the next notification, then resets so the
                        // next pass waits for a new one.
                        string sLoggerReadBack = await LoggerReadBackTask.WaitAsync(5000);
                        LoggerReadBackTask.Reset();

                        //if we get back OK then send again if not extract data to see if it's valid for a reading and process as required
                        if (sLoggerReadBack.Contains("OK") || sLoggerReadBack.Contains("ok"))
                        {
                            continue;
                        }
                        else if (String.IsNullOrEmpty(sLoggerReadBack) || sLoggerReadBack.Contains("Error"))
                        {
                            getlogReturnCode = GETLOGRETURNCODE.ERROR;
                            break;
                        }
                        else if (sLoggerReadBack.Contains("Timeout"))
                        {
                            getlogReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                            break;
                        }
                        else
                        {
                            // Trimmed so leading or trailing whitespace does not yield an empty
                            // token.
                            sLoggerReadBack = sLoggerReadBack.Trim();

                            bReadingDataValid = false;
                            if (sLoggerReadBack.Contains(" "))
                            {
                                sReadings = sLoggerReadBack.Split(' ');
                                bReadingDataValid = true;
                            }
                            else if (sLoggerReadBack.Contains(":"))
                            {
                                // A notification without spaces must still contain a colon to
                                // count as one token, such as "7:21.40".
                                sReadings = new String[] { sLoggerReadBack };
                                bReadingDataValid = true;
                            }

                            if (bReadingDataValid)
                            {
                                if (sReadings != null)
                                {
                                    foreach (var reading in sReadings)
                                    {
                                        if ((!String.IsNullOrEmpty(reading)) && (reading.Contains(":")))
                                        {
                                            var sReadingSplit = reading.Split(':');
                                            if (sReadingSplit != null)
                                            {
                                                // Each token must split into exactly two non-empty
                                                // parts; anything else ends the download with
                                                // EXTRACT_ERROR.
                                                if(sReadingSplit.Length != 2)
                                                {
                                                    getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                    bStopReading = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    if (String.IsNullOrEmpty(sReadingSplit[0])) 
                                                    {
                                                        getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                        bStopReading = true;
                                                        break;
                                                    }
                                                    if (String.IsNullOrEmpty(sReadingSplit[1])) 
                                                    {
                                                        getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                        bStopReading = true;
                                                        break;
                                                    }

                                                    // Non-numeric parts throw here, and the general
                                                    // catch below turns that into EXTRACT_ERROR. The
                                                    // temperature is parsed with the invariant culture.
                                                    iLogNumber = Convert.ToInt32(sReadingSplit[0]);
                                                    dLogTemperatureDegsC = Convert.ToDouble(sReadingSplit[1], CultureInfo.InvariantCulture);

                                                    //make sure we've got the correct log number
                                                    if (iCurrentReadLogCount != iLogNumber)
                                                    {
                                                        getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                        bStopReading = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        SubReadingModel newSubReading = new SubReadingModel
                                                        {
                                                            guidItemID = Guid.NewGuid()
                                                        };
                                                        // The timestamp is advanced before it is assigned,
                                                        // so sample 0 falls one interval after the log
                                                        // start. With a 5 s interval, samples 0 and 1 fall
                                                        // at start+5 s and start+10 s.
                                                        dtSubReadingTakenDateTime += _timeSpanAvailableLogLogInterval;
                                                        newSubReading.dtDateTimeReadingTaken = dtSubReadingTakenDateTime;
                                                        // The first probe's current field-zero offset is
                                                        // subtracted, as it is for live readings.
                                                        newSubReading.dTemperatureReadingDegsC = dLogTemperatureDegsC - _dFieldZeroOffsetDegC;
                                                        currentReading.subReadings.Add(newSubReading);

                                                        iCurrentReadLogCount++;
                                                        // 3 of 12 samples gives 25 %. The divisor is at
                                                        // least 1 here, because a download only starts when
                                                        // bLogDataAvailableForDownload is set.
                                                        iProgressBarPercentage = (int)(((double)iCurrentReadLogCount / (double)_iAvailableLogCurrentLogCount) * 100);
                                                        if ((progressDialog != null) && (progressDialog.IsShowing)) {
                                                            progressDialog.PercentComplete = iProgressBarPercentage;
                                                        }
                                                        // Reaching the reported count exactly ends the
                                                        // download as COMPLETED, even in the middle of a
                                                        // notification.
                                                        if (iCurrentReadLogCount == _iAvailableLogCurrentLogCount)
                                                        {
                                                            getlogReturnCode = GETLOGRETURNCODE.COMPLETED;
                                                            bStopReading = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                bStopReading = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                            bStopReading = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A notification with neither spaces nor a colon ends the loop at
                                // once.
                                getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                break;
                            }
                        }
                    }
                    catch (TimeoutException e)
                    {
                        // Exceptions from the wait or the parse map to codes: timeout or
                        // cancellation becomes TIMEOUT_ERROR, and anything else becomes
                        // EXTRACT_ERROR.
                        _ = e;
                        getlogReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                        break;
                    }
                    catch (TaskCanceledException e)
                    {
                        _ = e;
                        getlogReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                        break;
                    }
                    catch (Exception e)
                    {
                        _ = e;
                        getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                        break;
                    }
                }
            }
            else
            {
                getlogReturnCode = GETLOGRETURNCODE.SEND_ERROR;
            }

            // Sent on every path, including cancel and errors, and waits for its own reply through
            // WriteReadLoggerCharacteristic.
            await SendLoggerCommand(LOGGERCMD.GETALLLOGGEDDATASTOP);
            if ((progressDialog != null) && (progressDialog.IsShowing))
                progressDialog.Hide();

            return getlogReturnCode;
        }
        /// <summary>
        /// Builds the text of one logger command, writes it, and waits for one reply notification.
        /// Settings commands get their value appended with '/' separators and a trailing "/ \r\n":
        /// SETINTERVAL with 1 min 5 s appends "0/1/5/ \r\n", and SETENDLOGINDEX with 720 appends
        /// "720/ \r\n". Returns the reply, "Timeout" when none arrives in time, or "Error" when the
        /// write fails.
        /// </summary>
        private async Task<String> WriteReadLoggerCharacteristic(LOGGERCMD loggerCMD, int aiTimeoutmS = 5000)
        {
            String sWrite = "";
            String sRead = "";

            sWrite = loggerCMD.Description();
            if (loggerCMD == LOGGERCMD.SETCURRENTDATE)
            {
                // The date is formatted with ':' between its parts, then each ':' becomes '/',
                // giving year/month/day and a trailing "/ \r\n". The time below is built the same
                // way.
                sRead = DateTime.Now.ToString("yyyy:MM:dd", CultureInfo.InvariantCulture);
                sRead = sRead.Replace(":", "/") + "/ \r\n";
                sWrite += sRead;
            }
            else if (loggerCMD == LOGGERCMD.SETCURRENTTIME)
            {
                sRead =  DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                sRead = sRead.Replace(":", "/") + "/ \r\n";
                sWrite += sRead;
            }
            else if (loggerCMD == LOGGERCMD.SETINTERVAL)
            {
                // The hours part is sent too, although the pickers only set minutes and seconds.
                sRead =  String.Format("{0}/{1}/{2}", timeSpanSelectedLogInterval.Hours, timeSpanSelectedLogInterval.Minutes, timeSpanSelectedLogInterval.Seconds);

                sRead += "/ \r\n";
                sWrite += sRead;
            }
            else if (loggerCMD == LOGGERCMD.SETENDLOGINDEX)
            {
                sRead =  String.Format("{0}", _iCalculatedNumberofLogsWanted);

                sRead += "/ \r\n";
                sWrite += sRead;
            }

            if (await WriteLoggerCharacteristic(sWrite))
            {
                try
                {
                    // Reset after each reply so the next command waits for a fresh notification.
                    var sLoggerReadBack = await LoggerReadBackTask.WaitAsync(aiTimeoutmS);
                    LoggerReadBackTask.Reset();
                    return sLoggerReadBack;
                }
                catch (TaskCanceledException e)
                {
                    _ = e;
                    return ("Timeout");
                }
            }
            else
            {
                return ("Error");
            }
        }
        /// <summary>
        /// Shows a alert page with the message etc requested
        /// </summary>
        public async Task LoggerPopup(String sMessage, Color clrBackColor)
        {
            // Shows at most one alert at a time. The shared alert view model's bVisible flag is
            // set before the page is pushed, and a call while it is visible does nothing. The
            // title follows sLoggerTitle.
            if (!App.VMLocator.AlertPageVM.bVisible)
            {
                App.VMLocator.AlertPageVM.bVisible = true;
                var page = new AlertPage();

                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.OKMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(sLoggerTitle);

                App.VMLocator.AlertPageVM.SetMessageText(sMessage);
                App.VMLocator.AlertPageVM.SetDuration(0);       //stop countdown timer - 0 == run forever
                App.VMLocator.AlertPageVM.SetBackgroundColor(clrBackColor);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                await PopupNavigation.Instance.PushAsync(page);
            }
        }

        /// <summary>
        /// Swaps the registered view model for a new registration, so a later lookup gets a fresh
        /// instance with no device state. It then runs Cleanup on this one.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<SP341ReadingViewModel>();
            SimpleIoc.Default.Register<SP341ReadingViewModel>();
            Cleanup();
        }

        /// <summary>
        /// Starts a session for the chosen device, but only when the app's selected device type is
        /// SP341. Old state is cleared, the page is refreshed so it shows blanks, and the live tab
        /// becomes current. Then either a full connect runs, or, for a device already connected,
        /// only service discovery.
        /// </summary>
        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType == DEVICETYPE.SP341)
            {
                ClearDataReadyForNextDevice();
                _selectedDevice = selectedDevice;
                currentReading.sReferenceID = "";
                // Not awaited; the refresh runs while the connection starts.
                RefreshPage();
                App.SelectedReadingType = READINGTYPE.LIVETEMP;

                if (!selectedDevice.IsConnected)
                    ConnectToDevice(selectedDevice);
                else
                    _ = GetServicesAndCharacteristics(selectedDevice);
            }
        }
        /// <summary>
        /// Resets all first-probe state: readings to NegativeInfinity, offsets to 0, hold labels to
        /// their starting text, services and characteristics to null, and all three timers stopped.
        /// The second device reference is dropped, but its characteristics are left as they are.
        /// </summary>
        private void ClearDataReadyForNextDevice()
        {
            currentReading.ClearDetails();
            bConnectedAndReady = false;
            _selectedDevice = null;
            _selectedSecondDevice = null;

            sTemperatureDegCCharacteristicReading               = "";
            _dTemperatureReadingDegsC                           = Double.NegativeInfinity;
            _dTemperatureReadingCompensatedDegsC                = Double.NegativeInfinity;
            _dFieldZeroOffsetDegC                               = 0;
            _dTemperatureReadingDegsCSecondDevice               = Double.NegativeInfinity;
            _dTemperatureReadingCompensatedDegsCSecondDevice    = Double.NegativeInfinity;
            _dFieldZeroOffsetDegCSecondDevice                   = 0;
            _dTemperature1ReadingDegsC                          = Double.NegativeInfinity;
            _dTemperature2ReadingDegsC                          = Double.NegativeInfinity;
            _dTemperature1ReadingDegsCHeld                      = Double.NegativeInfinity;
            _dTemperature2ReadingDegsCHeld                      = Double.NegativeInfinity;
            _dTemperatureDifferenceReadingDegsC                 = Double.NegativeInfinity;
            sTemperature1HoldLabel                              = sTapReadingtoHold;
            sTemperature2HoldLabel                              = "";
            sTemperature2Label2                                 = "";

            Service                                 = null;
            BatteryService                          = null;
            DeviceService                           = null;
            temperaturereadingCharacteristic        = null;
            fieldzerowriteCharacteristic            = null;
            lastcalibreadCharacteristic             = null;
            batteryCharacteristic                   = null;
            serialnumberCharacteristic              = null;
            hardwareversionCharacteristic           = null;
            firmwareversionCharacteristic           = null;
            LoggerService                           = null;
            loggerCharacteristic                    = null;

            StopCheckForDisconnectTimer();
            StopPageRefreshTimer();
            StoploggerGetInfoAndUpdatePageTimer();
            _bHideProgressCursorAfterPageRefresh    = false;
            _bReadingsUpdated                       = false;
            iBatteryRefreshPageCount                = 0;
        }

        /// <summary>
        /// Adds the live, differential and two-probe tabs in that order. The logger page is only
        /// created here; UpdateTabbedPages adds it once the firmware reports a logger.
        /// </summary>
        public void InitialiseTabbedPages()
        {
            liveTemperaturePage = new SP341LiveTemperatureContentPage();
            tabbedPages.Children.Add(liveTemperaturePage);
            differentialTemperaturePage = new SP341DifferentialTemperatureContentPage();
            tabbedPages.Children.Add(differentialTemperaturePage);
            differentialTemperature2xPage = new SP341DifferentialTemperature2xContentPage();
            tabbedPages.Children.Add(differentialTemperature2xPage);
            loggerPage = new SP341LoggerContentPage();
        }
        public void UpdateTabbedPages()
        {
            if (tabbedPages == null)
                return;

            // Inserted at index 3, after the three fixed tabs. The Contains check keeps a
            // reconnect from adding it twice.
            if (bLoggerAvailable && (loggerPage != null) && !tabbedPages.Children.Contains(loggerPage))
                tabbedPages.Children.Insert(3, loggerPage);
        }

        #endregion

        #region timers

        /// <summary>
        /// Subscribes to temperature and then logger notifications, and once both run marks the
        /// device ready and starts the disconnect check and page refresh. A failed subscription is
        /// undone before retrying, so the handler is never attached twice. After four failed
        /// attempts 100 ms apart it alerts and goes back. A missing characteristic is skipped.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            if (_selectedDevice == null)
                return;

            int iRetryCount = 0;
            bool retry;
            do
            {
                try
                {
                    retry = false;

                    //start updates for characteristics as required
                    if (temperaturereadingCharacteristic != null)
                    {
                        temperaturereadingCharacteristic.ValueUpdated += temperaturereadingCharacteristicOnValueUpdated;
                        await temperaturereadingCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    retry = true;
                }
                if (retry)
                {
                    if (temperaturereadingCharacteristic != null)
                        temperaturereadingCharacteristic.ValueUpdated -= temperaturereadingCharacteristicOnValueUpdated;
                    // Retry trace: attempts 1 to 3 fail and raise the count to 3, and the fourth
                    // failure sees 3 and gives up.
                    if (iRetryCount >= 3) {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    } else {
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                }
            } while (retry);

            //do the same for the loggerCharacteristic
            iRetryCount = 0;
            do
            {
                try
                {
                    retry = false;

                    if (loggerCharacteristic != null)
                    {
                        loggerCharacteristic.ValueUpdated += loggerCharacteristicOnValueUpdated;
                        await loggerCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    retry = true;
                }
                if (retry)
                {
                    if (loggerCharacteristic != null)
                        loggerCharacteristic.ValueUpdated -= loggerCharacteristicOnValueUpdated;
                    if (iRetryCount >= 3) {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    } else {
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                }
            } while (retry);

            //start the pageRefresh timer
            bConnectedAndReady = true;
            // Raised so the report buttons pick up the new ready state.
            RaisePropertyChanged("bReportButtonEnabled");
            // Started before the first refresh, so notifications are monitored from the moment
            // updates run.
            StartCheckForDisconnectTimer();
            await RefreshPage();
            // Set after the first refresh, so the next refresh tick hides the connect progress
            // dialog.
            _bHideProgressCursorAfterPageRefresh = true;
            StartPageRefreshTimer();
        }
        /// <summary>
        /// Both sign-of-life flags start true, so the first check, which fires at once, passes
        /// before any notification has had time to arrive.
        /// </summary>
        private void StartCheckForDisconnectTimer()
        {
            _bReadingsUpdated = true;
            _bSecondDeviceReadingsUpdated = true;
            _checkForDisconnectTimerRunning = true;
            checkForDisconnectTimer.Change(0, Timeout.Infinite);
        }
        private void StopCheckForDisconnectTimer()
        {
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
        /// <summary>
        /// Runs on the main thread. While the first probe is connected, a notification since the
        /// last check clears the flag, checks the second probe the same way if connected, and
        /// schedules the next check in two seconds. If no notification came, the first probe is
        /// treated as lost. When the first probe is not connected, no further check is scheduled.
        /// </summary>
        public void CheckForDisconnectTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_checkForDisconnectTimerRunning)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {
                        //if device is connected then this only needs checking once every x seconds (defined in _checkForDisconnectTimeoutmS)
                        if (_bReadingsUpdated)
                        {
                            _bReadingsUpdated = false;

                            if (_selectedSecondDevice?.IsConnected ?? false)
                            {
                                if (_bSecondDeviceReadingsUpdated)
                                {
                                    _bSecondDeviceReadingsUpdated = false;
                                }
                                else
                                {
                                    // A silent second probe is dropped while the first one keeps
                                    // running.
                                    DisconnectAndSendConnectionLostSecondDevice();
                                }
                            }
                            checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, Timeout.Infinite);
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
        /// Disconnects the silent probe, then runs the same handler as the adapter's
        /// connection-lost event, which offers to reconnect. It is async void, so callers do not
        /// wait for it.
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
        /// Second-probe counterpart. Its handler clears the second probe so that its box invites a
        /// new connection.
        /// </summary>
        private async void DisconnectAndSendConnectionLostSecondDevice()
        {
            if (_selectedSecondDevice?.IsConnected ?? false)
            {
                await DisconnectDevice(_selectedSecondDevice);
            }
            OnDeviceConnectionLostSecondDevice(this, new DeviceErrorEventArgs() { Device = _selectedSecondDevice?.Device });
        }
        private void StartPageRefreshTimer()
        {
            _pageRefreshTimerRunning = true;
            // A due time of 0 runs the first refresh at once.
            pageRefreshTimer.Change(0, Timeout.Infinite);
        }
        private void StopPageRefreshTimer()
        {
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
        /// <summary>
        /// Runs on the main thread and re-arms only while the first probe is connected and the run
        /// flag is set, so refreshing stops by itself after a disconnect. After the first refresh
        /// following a connect, it hides the matching progress dialog once.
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
                            if ((progressDialog != null) && (progressDialog.IsShowing))
                                progressDialog.Hide();
                        }
                        if ((_selectedSecondDevice?.IsConnected ?? false) && _bHideSecondDeviceProgressCursorAfterPageRefresh)
                        {
                            _bHideSecondDeviceProgressCursorAfterPageRefresh = false;
                            if ((progressSecondDeviceDialog != null) && (progressSecondDeviceDialog.IsShowing))
                                progressSecondDeviceDialog.Hide();
                        }
                        // Re-armed after the refresh has finished, so the next refresh starts one
                        // interval after this one ends.
                        pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
                    }
                }
            });
        }
        /// <summary>
        /// Polls only while the device reports that it is logging.
        /// </summary>
        private void StartloggerGetInfoAndUpdatePageTimer()
        {
            if (bLoggerRunning)
            {
                _loggerGetInfoAndUpdatePageTimerRunning = true;
                loggerGetInfoAndUpdatePageTimer.Change(0, Timeout.Infinite);
            }
        }
        private void StoploggerGetInfoAndUpdatePageTimer()
        {
            _loggerGetInfoAndUpdatePageTimerRunning = false;
            loggerGetInfoAndUpdatePageTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
        /// <summary>
        /// Polls log info and then status on the main thread. It re-arms only while the status
        /// still says logging, so polling ends when the device reports logSTOP.
        /// </summary>
        public void loggerGetInfoAndUpdatePageTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_loggerGetInfoAndUpdatePageTimerRunning)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {
                        await GetLoggerInfoAndUpdate();
                        await GetLoggerStatusAndUpdate();

                        if (bLoggerRunning)
                            loggerGetInfoAndUpdatePageTimer.Change(_loggerGetInfoAndUpdatePagemS, Timeout.Infinite);
                    }
                }
            });
        }

        /// <summary>
        /// Stops the timers, marks the device not ready, detaches the notification handlers, and
        /// then asks the device to stop notifying. The handlers go first so no reading is processed
        /// after the stop. The device call is skipped when the device is known to be disconnected,
        /// and its errors are ignored.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            StopPageRefreshTimer();
            StopCheckForDisconnectTimer();

            bConnectedAndReady = false;
            RaisePropertyChanged("bReportButtonEnabled");

            if (temperaturereadingCharacteristic != null)
                temperaturereadingCharacteristic.ValueUpdated -= temperaturereadingCharacteristicOnValueUpdated;
            if (loggerCharacteristic!= null)
                loggerCharacteristic.ValueUpdated -= loggerCharacteristicOnValueUpdated;

            // With a null device the comparison is false, so it does not return here.
            if (_selectedDevice?.IsConnected == false)
                return;

            try
            {
                if (temperaturereadingCharacteristic != null)
                {
                    await temperaturereadingCharacteristic.StopUpdatesAsync();
                }
                if (loggerCharacteristic != null)
                {
                    await loggerCharacteristic.StopUpdatesAsync();
                }
            }
            catch (Exception e)
            {
                _ = e;
            }
        }

        /// <summary>
        /// Second-probe counterpart of StartUpdatesAndTimersAsync with the same four attempts, but
        /// failure only alerts and keeps the first probe running. Success asks the next refresh to
        /// hide the second connect dialog.
        /// </summary>
        private async Task StartUpdatesAndTimersSecondDeviceAsync()
        {
            if (_selectedSecondDevice == null)
                return;

            int iRetryCount = 0;
            bool retry;
            do
            {
                try
                {
                    retry = false;

                    //start updates for characteristics as required
                    if (temperaturereadingCharacteristicSecondDevice != null)
                    {
                        temperaturereadingCharacteristicSecondDevice.ValueUpdated += temperaturereadingCharacteristicSecondDeviceOnValueUpdated;
                        await temperaturereadingCharacteristicSecondDevice.StartUpdatesAsync();
                    }
                }
                catch
                {
                    retry = true;
                }
                if (retry)
                {
                    if (temperaturereadingCharacteristicSecondDevice != null)
                        temperaturereadingCharacteristicSecondDevice.ValueUpdated -= temperaturereadingCharacteristicSecondDeviceOnValueUpdated;
                    if (iRetryCount >= 3) {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        return;
                    } else {
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                }
            } while (retry);
            _bHideSecondDeviceProgressCursorAfterPageRefresh = true;
        }

        /// <summary>
        /// Detaches the second probe's handler, then stops its notifications unless the device is
        /// known to be disconnected. Errors are ignored.
        /// </summary>
        private async Task StopUpdatesAndTimersSecondDeviceAsync()
        {
            if (temperaturereadingCharacteristicSecondDevice != null)
                temperaturereadingCharacteristicSecondDevice.ValueUpdated -= temperaturereadingCharacteristicSecondDeviceOnValueUpdated;

            if (_selectedSecondDevice?.IsConnected == false)
                return;

            try
            {
                if (temperaturereadingCharacteristicSecondDevice != null)
                {
                    await temperaturereadingCharacteristicSecondDevice.StopUpdatesAsync();
                }
            }
            catch (Exception e)
            {
                _ = e;
            }
        }

        /// <summary>
        /// Enables reply notifications on the field-zero characteristic, using the same
        /// four-attempt retry as the temperature updates. Giving up alerts and goes back.
        /// </summary>
        private async Task StartFieldZeroCalUpdatesAsync()
        {
            if (_selectedDevice == null)
                return;

            int iRetryCount = 0;
            bool retry;
            do
            {
                try
                {
                    retry = false;

                    if (fieldzerowriteCharacteristic != null)
                    {
                        fieldzerowriteCharacteristic.ValueUpdated += fieldzerowriteCharacteristicOnValueUpdated;
                        await fieldzerowriteCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    retry = true;
                }
                if (retry)
                {
                    if (fieldzerowriteCharacteristic != null)
                        fieldzerowriteCharacteristic.ValueUpdated -= fieldzerowriteCharacteristicOnValueUpdated;
                    if (iRetryCount >= 3) {
                        await _userDialogs.AlertAsync("Unable to start Field Zero Cal Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    } else {
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                }
            } while (retry);
        }

        /// <summary>
        /// Detaches the field-zero handler and stops its notifications, ignoring errors.
        /// </summary>
        private async Task StopFieldZeroCalUpdatesAsync()
        {
            if (fieldzerowriteCharacteristic != null)
                fieldzerowriteCharacteristic.ValueUpdated -= fieldzerowriteCharacteristicOnValueUpdated;

            if (_selectedDevice?.IsConnected == false)
                return;

            try
            {
                if (fieldzerowriteCharacteristic != null)
                {
                    await fieldzerowriteCharacteristic.StopUpdatesAsync();
                }
            }
            catch (Exception e)
            {
                _ = e;
            }
        }

        /// <summary>
        /// Second-probe field-zero notifications with the same retry; giving up only alerts.
        /// </summary>
        private async Task StartFieldZeroCalUpdatesSecondDeviceAsync()
        {
            if (_selectedDevice == null)
                return;

            int iRetryCount = 0;
            bool retry;
            do
            {
                try
                {
                    retry = false;

                    if (fieldzerowriteCharacteristicSecondDevice != null)
                    {
                        fieldzerowriteCharacteristicSecondDevice.ValueUpdated += fieldzerowriteCharacteristicSecondDeviceOnValueUpdated;
                        await fieldzerowriteCharacteristicSecondDevice.StartUpdatesAsync();
                    }
                }
                catch
                {
                    retry = true;
                }
                if (retry)
                {
                    if (fieldzerowriteCharacteristicSecondDevice != null)
                        fieldzerowriteCharacteristicSecondDevice.ValueUpdated -= fieldzerowriteCharacteristicSecondDeviceOnValueUpdated;
                    if (iRetryCount >= 3) {
                        await _userDialogs.AlertAsync("Unable to start Field Zero Cal Updates SecondDevice please check you device is turned on and try again.", "Info");
                        return;
                    } else {
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                }
            } while (retry);
        }

        private async Task StopFieldZeroCalUpdatesSecondDeviceAsync()
        {
            if (fieldzerowriteCharacteristicSecondDevice != null)
                fieldzerowriteCharacteristicSecondDevice.ValueUpdated -= fieldzerowriteCharacteristicSecondDeviceOnValueUpdated;

            if (_selectedDevice?.IsConnected == false)
                return;

            try
            {
                if (fieldzerowriteCharacteristicSecondDevice != null)
                {
                    await fieldzerowriteCharacteristicSecondDevice.StopUpdatesAsync();
                }
            }
            catch (Exception e)
            {
                _ = e;
            }
        }

        /// <summary>
        /// Raises change notifications so bound views reread the getters, which is where raw
        /// readings are parsed. The title and time refresh every time, and the battery on its own
        /// schedule. On the logger tab only the logger fields are refreshed.
        /// </summary>
        public async Task RefreshPage()
        {
            RaisePropertyChanged("sPageTitle");

            //read battery on first load and then only every few refreshes so battery readback is not performed on every refresh
            if (iBatteryRefreshPageCount == 0)
            {
                // With no connected device, the battery shows dashes in black instead of being
                // read.
                if (_selectedDevice?.IsConnected ?? false)
                {
                    await ReadBattery();
                } else {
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
                // Order matters here: the probe text parses the raw reading first, then
                // Temperature 1 and 2 store their values, and the difference uses those values
                // last.
                RaisePropertyChanged("sTemperatureReadingCurrentUnitsNoUnits");
                RaisePropertyChanged("sTemperatureUnits");
                RaisePropertyChanged("LiveTemperatureBackgroundColor");

                RaisePropertyChanged("sTemperature1ReadingCurrentUnits");
                RaisePropertyChanged("sTemperature1Label2");
                RaisePropertyChanged("Temperature1BackgroundColor");
                RaisePropertyChanged("sTemperature2ReadingCurrentUnits");
                RaisePropertyChanged("sTemperatureDifferenceReadingCurrentUnits");

                RaisePropertyChanged("bReportButtonEnabled");
            }
            else    //logger refresh page
            {
                UpdateLoggerPageData();
            }
        }
        /// <summary>
        /// While logging is stopped, it revalidates the settings so the start button reflects the
        /// current time. While running, it raises the progress texts that the info poll updates.
        /// </summary>
        public void UpdateLoggerPageData()
        {
            if (!bLoggerRunning)
            {
                CheckLoggerSettingsAreValid();    //after stopping logging check the times etc are valid so restart isn't ticked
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
        #endregion timers

        #region DeviceConnectionManagement
        /// <summary>
        /// Tears the session down and navigates back. It stops updates for both probes, disconnects
        /// whichever is still connected, shows the reminder alert if enabled, and goes back the
        /// given number of pages. It is async void, so callers carry on before it finishes, and the
        /// navigation itself is not awaited.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            progressDialog?.Hide();
            _userDialogs.ShowLoading("Please wait");

            await StopUpdatesAndTimersAsync();
            await StopUpdatesAndTimersSecondDeviceAsync();

            bConnectedAndReady = false;
            if ((_selectedDevice?.IsConnected ?? false))
            {
                await DisconnectDevice(_selectedDevice);
            }
            if ((_selectedSecondDevice?.IsConnected ?? false))
            {
                await DisconnectDevice(_selectedSecondDevice);
            }

            _userDialogs.HideLoading();
            if (App.SettingsData.iReminderMessages == SHOWHIDE.SHOW)
            {
                if (!App.VMLocator.AlertPageVM.bVisible)
                {
                    App.VMLocator.AlertPageVM.bVisible = true;
                    var page = new AlertPage();
                    App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                    App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                    App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
                    App.VMLocator.AlertPageVM.SetDuration(0);       //stop countdown timer - 0 == run forever
                    App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                    App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                    Device.BeginInvokeOnMainThread( async () => { await PopupNavigation.Instance.PushAsync(page); } );
                }
            }
            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }
        /// <summary>
        /// Offers a reconnect when a connection is lost while the disconnect check is running.
        /// StopUpdatesAndTimersAsync clears that flag before any deliberate disconnect, so teardown
        /// does not prompt. Yes runs a full connect and discovery again; No tears down and goes
        /// back.
        /// </summary>
        private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            if (!_checkForDisconnectTimerRunning)
                return;

            var bResult = await _userDialogs.ConfirmAsync("Connection has been lost would you like to reconnect to device:\r\n\r\n'" + _selectedDevice.sName + " " + _selectedDevice.sSN + "'?","", "Yes", "No");

            if (bResult)
            {
                ConnectToDevice(_selectedDevice);
            }
            else
            {
                DisconnectAndGoBackXPages(1);
            }
        }
        /// <summary>
        /// Hides any loading indicator when a device disconnects.
        /// </summary>
        private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }
        //handle OnDeviceConnectionLost for the second Device
        private async void OnDeviceConnectionLostSecondDevice(object sender, DeviceErrorEventArgs e)
        {
            // Reached from the disconnect check. After the alert it forgets the second probe and
            // its raw reading, so its box shows the connect prompt again.
            if (!_checkForDisconnectTimerRunning)
                return;

            await _userDialogs.AlertAsync("Connection has been lost to the Second Device, please try again.", "Info");
            _selectedSecondDevice = null;
            temperaturereadingCharacteristicSecondDevice = null;
            sTemperatureDegCCharacteristicReadingSecondDevice = "";
            sTemperature2Label2               = "";
        }
        private void OnDeviceDisconnectedSecondDevice(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }
        
        /// <summary>
        /// Disconnects one device, alerting on error. The finally block always calls Update(null,
        /// null, null) on the list item and hides the loading indicator, including when the device
        /// was already disconnected.
        /// </summary>
        private async Task DisconnectDevice(DeviceListItemModel device)
        {
            try
            {
                if (!device.IsConnected)
                    return;

                await Adapter.DisconnectDeviceAsync(device.Device);
            }
            catch (Exception exception)
            {
                await _userDialogs.AlertAsync(exception.Message, "Disconnect error");
            }
            finally
            {
                device.Update(null,null, null);
                _userDialogs.HideLoading();
            }
        }
        /// <summary>
        /// Disconnects every device the adapter holds, including a second probe, then connects this
        /// one without a prompt and runs discovery.
        /// </summary>
        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            //disconnect any other connected devices before trying a new connection
            foreach (var device in Adapter.ConnectedDevices)
            {
                await Adapter.DisconnectDeviceAsync(device);
            }

            if (await ConnectDeviceAsync(_selectedDevice, false))
            {
                await GetServicesAndCharacteristics(_selectedDevice);
            }
            else
            {
                // ConnectDeviceAsync has already gone back.
            }
        }

        /// <summary>
        /// Connects one device, returning true at once if it is already connected. With showPrompt,
        /// a refusal tears down and goes back. The dialog's Cancel aborts the attempt, and any
        /// failure alerts and goes back. On success the dialog stays open until the first page
        /// refresh.
        /// </summary>
        private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
                return true;

            if (showPrompt &&
                !await _userDialogs.ConfirmAsync("Connect to device '" + device.sName +"'?"))
            {
                DisconnectAndGoBackXPages(1);
                return false;
            }

            try
            {
                var cts = new CancellationTokenSource();

                progressDialog = _userDialogs.Progress(new ProgressDialogConfig() {
                    Title = "Connecting to '"+device.sName+ " " + device.sSN + "'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cts.Cancel
                });
                progressDialog?.Show();

                // Cancelling the token from the dialog makes this call throw, which lands in the
                // catch below.
                await Adapter.ConnectToDeviceAsync(device.Device,new ConnectParameters(), cts.Token);
                return true;
            }
            catch(Exception ex)
            {
                _ = ex;
                await _userDialogs.AlertAsync("Cannot Connect to the Selected Device"+"\r\n"+"\r\n"+"Returning to Scan Screen");
                DisconnectAndGoBackXPages(1);
                return false;
            }
            finally
            {
                device.Update(null,null, null);
            }
        }

        //handle connect and getting service and Characteristics for the second device
        private async void ConnectToSecondDevice(DeviceListItemModel selectedDevice)
        {
            // Only SP341 and SP323 types are accepted as a second probe. All second-probe state is
            // reset, and the first probe's updates are stopped while connecting. On success,
            // discovery restarts both probes.
            if ((App.SelectedSecondDeviceType == DEVICETYPE.SP341) || (App.SelectedSecondDeviceType == DEVICETYPE.SP323))
            {
                sTemperatureDegCCharacteristicReadingSecondDevice    = "";
                _dTemperatureReadingDegsCSecondDevice                = Double.NegativeInfinity;
                _dTemperatureReadingCompensatedDegsCSecondDevice     = Double.NegativeInfinity;
                _dFieldZeroOffsetDegCSecondDevice                    = 0;
                sTemperature2Label2                   = "";
                _bHideSecondDeviceProgressCursorAfterPageRefresh     = false;
                _bSecondDeviceReadingsUpdated                        = false;

                ServiceSecondDevice                                  = null;
                BatteryServiceSecondDevice                           = null;
                DeviceServiceSecondDevice                            = null;
                temperaturereadingCharacteristicSecondDevice         = null;
                fieldzerowriteCharacteristicSecondDevice             = null;
                lastcalibreadCharacteristicSecondDevice              = null;
                batteryCharacteristicSecondDevice                    = null;
                serialnumberCharacteristicSecondDevice               = null;
                hardwareversionCharacteristicSecondDevice            = null;
                firmwareversionCharacteristicSecondDevice            = null;

                _selectedSecondDevice = selectedDevice;

                //stop updates and timer for first Device
                await StopUpdatesAndTimersAsync();

                // On failure the first device carries on.
                if (!await ConnectSecondDeviceAsync(_selectedSecondDevice, false) || !await GetServicesAndCharacteristicsSecondDevice(_selectedSecondDevice))
                {
                    // On failure the second connect dialog is closed before the first probe
                    // restarts.
                    progressSecondDeviceDialog?.Hide();
                    await StartUpdatesAndTimersAsync();
                    await _userDialogs.AlertAsync("Cannot Connect to the Selected Device"+"\r\n"+"\r\n"+"Please try again.");
                }
            }
        }

        /// <summary>
        /// Same as ConnectDeviceAsync for the second probe, except that failure or refusal only
        /// returns false and leaves the first probe's session intact.
        /// </summary>
        private async Task<bool> ConnectSecondDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
                return true;

            if (showPrompt &&
                !await _userDialogs.ConfirmAsync("Connect to device '" + device.sName +"'?"))
            {
                return false;
            }

            try
            {
                var cts = new CancellationTokenSource();

                progressSecondDeviceDialog = _userDialogs.Progress(new ProgressDialogConfig() {
                    Title = "Connecting to '"+device.sName+ " " + device.sSN + "'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cts.Cancel
                });
                progressSecondDeviceDialog?.Show();

                await Adapter.ConnectToDeviceAsync(device.Device,new ConnectParameters(), cts.Token);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                device.Update(null, null, null);
            }
        }

        /// <summary>
        /// Looks up the second probe's services and characteristics, reads its details, and
        /// restarts updates for both probes. Any failure returns false so the caller restarts the
        /// first probe. The field-zero and calibration characteristics apply only to SP341 second
        /// devices. A missing field-zero characteristic also tears the whole session down.
        /// </summary>
        private async Task<bool> GetServicesAndCharacteristicsSecondDevice(DeviceListItemModel device)
        {
            try
            {
                try
                {
                    ServiceSecondDevice         = await device.Device.GetServiceAsync(serviceUUID);
                    BatteryServiceSecondDevice  = await device.Device.GetServiceAsync(batteryserviceUUID);
                    DeviceServiceSecondDevice   = await device.Device.GetServiceAsync(deviceserviceUUID);
                }
                catch (Exception e)
                {
                    _ = e;
                    return(false);
                }

                try
                {
                    temperaturereadingCharacteristicSecondDevice = await ServiceSecondDevice.GetCharacteristicAsync(temperaturereadingUUID);
                    if (temperaturereadingCharacteristicSecondDevice == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Temperature");
                        return (false);
                    }

                    if(App.SelectedSecondDeviceType == DEVICETYPE.SP341)
                    {
                        fieldzerowriteCharacteristicSecondDevice = await ServiceSecondDevice.GetCharacteristicAsync(fieldzerowriteUUID);
                        if (fieldzerowriteCharacteristicSecondDevice == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Field Zero Write");
                            DisconnectAndGoBackXPages(1);
                            return (false);
                        }
                    }

                    batteryCharacteristicSecondDevice = await BatteryServiceSecondDevice.GetCharacteristicAsync(batteryUUID);
                    if (batteryCharacteristicSecondDevice == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Battery");
                        return (false);
                    }
                    serialnumberCharacteristicSecondDevice = await DeviceServiceSecondDevice.GetCharacteristicAsync(serialnumberUUID);
                    if (serialnumberCharacteristicSecondDevice == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Serial Number");
                        return (false);
                    }
                    hardwareversionCharacteristicSecondDevice = await DeviceServiceSecondDevice.GetCharacteristicAsync(hardwareversionUUID);
                    if (hardwareversionCharacteristicSecondDevice == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Hardware Version");
                        return (false);
                    }
                    firmwareversionCharacteristicSecondDevice = await DeviceServiceSecondDevice.GetCharacteristicAsync(firmwareversionUUID);
                    if (firmwareversionCharacteristicSecondDevice == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Firmware Version");
                        return (false);
                    }

                    // The firmware version must be known before the calibration characteristic is
                    // looked up, because it is required only from 1.06.
                    await ReadFirmwareVersionSecondDevice();      //must read firmware version to to see if we should read lastCalib and FeildZero etc
                    if (bFWVersionGreaterOrEqualToV1_06SecondDevice  && (App.SelectedSecondDeviceType == DEVICETYPE.SP341))
                    {
                        lastcalibreadCharacteristicSecondDevice = await ServiceSecondDevice.GetCharacteristicAsync(lastcalibreadUUID);
                        if (lastcalibreadCharacteristicSecondDevice == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Last Calib read");
                            return (false);
                        }
                    }

                    RaisePropertyChanged("bFWVersionGreaterOrEqualToV1_06SecondDevice");
                }
                catch (Exception e)
                {
                    _ = e;
                    return(false);
                }

                try
                {
                    await ReadSerialNumberSecondDevice();
                    await ReadHardwareVersionSecondDevice();
                    if (App.SelectedSecondDeviceType == DEVICETYPE.SP341)
                    {
                        await ReadLastCalibSecondDevice();
                        await ReadFieldZeroValueSecondDevice();
                    }
                    // The first probe restarts before the second, since ConnectToSecondDevice
                    // stopped it before connecting.
                    await StartUpdatesAndTimersAsync();
                    await StartUpdatesAndTimersSecondDeviceAsync();

                    // SP323 devices get their type in front of the serial, as in "SP323 : 123".
                    if (App.SelectedSecondDeviceType == DEVICETYPE.SP341)
                        sTemperature2Label2 = sSerialNumberSecondDevice;
                    else
                        sTemperature2Label2 = "SP323 : " + sSerialNumberSecondDevice;
                }
                catch (Exception e)
                {
                    _ = e;
                    return(false);
                }
            }
            catch (Exception e)
            {
                _ = e;
                return(false);
            }
            return (true);
        }

        /// <summary>
        /// Discovers the first probe's services and characteristics, reads its details, and starts
        /// updates. Every characteristic except last calibration is required, and any missing one
        /// or any exception alerts and goes back. The logger status and info are read last, once
        /// logger notifications are running, because their replies arrive as notifications.
        /// </summary>
        private async Task GetServicesAndCharacteristics(DeviceListItemModel device)
        {
            try
            {
                try
                {
                    Service         = await device.Device.GetServiceAsync(serviceUUID);
                    BatteryService  = await device.Device.GetServiceAsync(batteryserviceUUID);
                    DeviceService   = await device.Device.GetServiceAsync(deviceserviceUUID);
                    LoggerService   = await device.Device.GetServiceAsync(loggerserviceUUID);
                }
                catch (Exception e)
                {
                    _ = e;
                    DisconnectAndGoBackXPages(1);
                    return;
                }

                try
                {
                    temperaturereadingCharacteristic = await Service.GetCharacteristicAsync(temperaturereadingUUID);
                    if (temperaturereadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Temperature");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    fieldzerowriteCharacteristic = await Service.GetCharacteristicAsync(fieldzerowriteUUID);
                    if (fieldzerowriteCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Field Zero Write");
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

                    // Firmware is read before the last-calibration lookup. Below 1.06 that
                    // characteristic stays null, and ReadLastCalib then shows dashes in red.
                    await ReadFirmwareVersion();      //must read firmware version to to see if we should read lastCalib and FeildZero etc
                    if (bFWVersionGreaterOrEqualToV1_06)
                    {
                        lastcalibreadCharacteristic = await Service.GetCharacteristicAsync(lastcalibreadUUID);
                        if (lastcalibreadCharacteristic == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Last Calib read");
                            DisconnectAndGoBackXPages(1);
                            return;
                        }
                    }

                    // Raised so the controls bound to the firmware check update.
                    RaisePropertyChanged("bFWVersionGreaterOrEqualToV1_06");
                }
                catch (Exception e)
                {
                    _ = e;
                    DisconnectAndGoBackXPages(1);
                    return;
                }

                try
                {
                    await ReadBattery();
                    await ReadSerialNumber();
                    await ReadHardwareVersion();
                    await ReadLastCalib();
                    // The offset is read before updates start, so the first readings shown are
                    // already corrected.
                    await ReadFieldZeroValue();

                    await StartUpdatesAndTimersAsync();
                    await GetLoggerStatusAndUpdate();
                    await GetLoggerInfoAndUpdate();
                }
                catch (Exception e)
                {
                    _ = e;
                    DisconnectAndGoBackXPages(1);
                    return;
                }
            }
            catch (Exception e)
            {
                _ = e;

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
        #endregion DeviceConnectionManagement

        #region Characteristic Callbacks
        /// <summary>
        /// Marks a sign of life before anything else, so even an unreadable value keeps the
        /// connection alive. Only the raw string is stored; parsing waits for the next refresh.
        /// </summary>
        private void temperaturereadingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;   //flag that the device is connected and readings are being received correctly

            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sTemperatureDegCCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sTemperatureDegCCharacteristicReading = "";
                }
            }
            catch
            {
                sTemperatureDegCCharacteristicReading = "";
            }
        }
        private void temperaturereadingCharacteristicSecondDeviceOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bSecondDeviceReadingsUpdated = true;   //flag that the device is connected and readings are being received correctly

            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sTemperatureDegCCharacteristicReadingSecondDevice = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sTemperatureDegCCharacteristicReadingSecondDevice = "";
                }
            }
            catch
            {
                sTemperatureDegCCharacteristicReadingSecondDevice = "";
            }
        }
        /// <summary>
        /// Logger replies also count as a sign of life for the first probe. The reply text, or ""
        /// when unreadable, releases whoever is waiting on LoggerReadBackTask.
        /// </summary>
        private void loggerCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;   //flag that the device is connected and readings are being received correctly

            String sRetValue = "";
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sRetValue = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sRetValue = "";
                }
            }
            catch
            {
                sRetValue = "";
            }
            if (LoggerReadBackTask != null)
                LoggerReadBackTask.Set(sRetValue);
        }
        /// <summary>
        /// TrySetResult completes the published request only once. Later notifications, or one
        /// arriving after the timeout has cancelled it, are ignored.
        /// </summary>
        private void fieldzerowriteCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            String sRetValue = "";
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sRetValue = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sRetValue = "";
                }
            }
            catch
            {
                sRetValue = "";
            }
            if (FieldCalReadBackTaskCompletionSource != null)
                FieldCalReadBackTaskCompletionSource.TrySetResult(sRetValue);
        }
        /// <summary>
        /// Completes the same shared completion source as the first probe's handler.
        /// </summary>
        private void fieldzerowriteCharacteristicSecondDeviceOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            String sRetValue = "";
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sRetValue = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sRetValue = "";
                }
            }
            catch
            {
                sRetValue = "";
            }
            if (FieldCalReadBackTaskCompletionSource != null)
                FieldCalReadBackTaskCompletionSource.TrySetResult(sRetValue);
        }
        #endregion Characteristic Callbacks

        /// <summary>
        /// Leaving the page always tears down the session.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            DisconnectAndGoBackXPages(1);
        }

        #region OnTabbedPageChanged
        /// <summary>
        /// Sets the reading type from the tab shown, which selects the branch every reading getter
        /// takes. Leaving the logger tab stops log polling, and entering it restarts polling if
        /// logging is on. The refresh is not awaited.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            if (currentPage is SP341LiveTemperatureContentPage)
            {
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                    StoploggerGetInfoAndUpdatePageTimer();
                App.SelectedReadingType = READINGTYPE.LIVETEMP;
            }
            else if (currentPage is SP341DifferentialTemperatureContentPage)
            {
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                    StoploggerGetInfoAndUpdatePageTimer();
                App.SelectedReadingType = READINGTYPE.DIFFTEMP;
            }
            else if (currentPage is SP341DifferentialTemperature2xContentPage)
            {
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                    StoploggerGetInfoAndUpdatePageTimer();
                App.SelectedReadingType = READINGTYPE.DIFFTEMP2X;
            }
            else if (currentPage is SP341LoggerContentPage)
            {
                App.SelectedReadingType = READINGTYPE.LOGGER;
                StartloggerGetInfoAndUpdatePageTimer();
            }
            RefreshPage();
        }
        #endregion OnTabbedPageChanged

        #region Buttons
        #region Temperature 1 Button
        /// <summary>
        /// Ignored while Temperature 1 has no numeric value. The first tap freezes Temperature 1
        /// and arms Temperature 2, and the next tap releases both. For example: hold at 20.0 °C,
        /// let Temperature 2 follow the probe to 22.5 °C, hold that, and the difference shows -2.5
        /// °C.
        /// </summary>
        public RelayCommand OnTemperature1ButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if(Double.IsInfinity(_dTemperature1ReadingDegsC)) return;

                    if (!bTemp1Held)
                    {
                        bTemp1Held = true;
                        _dTemperature1ReadingDegsCHeld = _dTemperature1ReadingDegsC;
                        sTemperature1HoldLabel = sReadingHeldTapToReset;

                        // Holding Temperature 1 also releases Temperature 2, so it tracks the
                        // probe live again.
                        bTemp2Held = false;
                        sTemperature2HoldLabel = sTapReadingtoHold;
                    }
                    else
                    {
                        bTemp1Held = false;
                        sTemperature1HoldLabel = sTapReadingtoHold;

                        bTemp2Held = false;
                        sTemperature2HoldLabel = "";
                    }
                });
            }
        }
        #endregion Temperature 1 Button

        #region Temperature 2 Button
        /// <summary>
        /// Acts only while Temperature 1 is held; each tap freezes or releases Temperature 2.
        /// </summary>
        public RelayCommand OnTemperature2ButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if(Double.IsInfinity(_dTemperature2ReadingDegsC)) return;

                    if (bTemp1Held)
                    {
                        if (!bTemp2Held)
                        {
                            bTemp2Held = true;
                            _dTemperature2ReadingDegsCHeld = _dTemperature2ReadingDegsC;
                            sTemperature2HoldLabel = sReadingHeld;
                        }
                        else
                        {
                            bTemp2Held = false;
                            sTemperature2HoldLabel = "";
                        }
                    }
                });
            }
        }
        #endregion Temperature 2 Button
        #region Connect 2nd device Button
        public RelayCommand OnTemperature2ConnectButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Bluetooth permission is checked only on Android. Without it the scan page is
                    // not opened.
                    if (Device.RuntimePlatform == "Android")
                    {
                        if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
                        {
                            return;
                        }
                    }

                    App.VMLocator.SP341ScanPageVM.iType = 0;        //to distinguish between Device1 and Device 2
                    await _navigationService.NavigateToAsync("SP341ScanPage");
                });
            }
        }
        #endregion Connect 2nd device Button

        #region Live Temperature Report Button
        public RelayCommand OnLiveTemperatureReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowLiveTemperatureReportScreen();
                });
            }
        }
        /// <summary>
        /// Does nothing until the device is connected and ready.
        /// </summary>
        private async Task ShowLiveTemperatureReportScreen()
        {
            if (!bReportButtonEnabled)
                return;

            await ShowReportPage(App.SelectedReadingType);
        }
        #endregion Live Temperature Report Button
        #region Differential Temperature Report Button
        public RelayCommand OnDifferentialTemperatureReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowDifferentialTemperatureReportScreen();
                });
            }
        }
        private async Task ShowDifferentialTemperatureReportScreen()
        {
            if (!bReportButtonEnabled)
                return;

            await ShowReportPage(App.SelectedReadingType);
        }

        /// <summary>
        /// Copies the probe details and the values for the given reading type into currentReading,
        /// then stops updates for both probes so the values stay as captured. It adds location and
        /// job data, opens the report page, and sends the reading to it. An unknown type alerts and
        /// returns. Updates stay stopped until the "ClearCurrentReadingAndRestartUpdatesAndTimers"
        /// message restarts them.
        /// </summary>
        private async Task ShowReportPage(READINGTYPE reportType)
        {
            _userDialogs.ShowLoading("Getting GPS Location");   //show loading dialog up as this could take a while in some circumstances

            currentReading.sSerialNumber    = sSerialNumber;
            currentReading.sHardwareVersion = sHardwareVersion;
            currentReading.sFirmwareVersion = sFirmwareVersion;
            currentReading.dtDateTimeReadingTaken = DateTime.Now;

            if (reportType == READINGTYPE.LIVETEMP)
            {
                currentReading.dTemperatureReadingDegsC = _dTemperatureReadingCompensatedDegsC;
            }
            else if (reportType == READINGTYPE.DIFFTEMP)
            {
                // Titles come from the labels with the trailing colon removed, so "Temperature 1:"
                // becomes "Temperature 1".
                currentReading.sTemperature1Title   = sTemperature1Label.TrimEnd(':');
                currentReading.dTemp1ReadingDegsC   = _dTemperature1ReadingDegsC;
                currentReading.sTemperature2Title   = sTemperature2Label.TrimEnd(':');
                currentReading.dTemp2ReadingDegsC   = _dTemperature2ReadingDegsC;
                currentReading.dTempDiffReadingDegsC= _dTemperatureDifferenceReadingDegsC;
            }
            else if (reportType == READINGTYPE.DIFFTEMP2X)
            {
                String s1 = sTemperature1Label.TrimEnd(':');
                String s2 = sTemperature2Label.TrimEnd(':');
                // Two-probe titles carry each probe's serial, as in "Temperature 1 (123)".
                currentReading.sTemperature1Title   = String.Format(s1 + " (" + sSerialNumber + ")");
                currentReading.dTemp1ReadingDegsC   = _dTemperature1ReadingDegsC;

                if (App.SelectedSecondDeviceType == DEVICETYPE.SP341)
                    currentReading.sTemperature2Title   = String.Format(s2 + " (" + sSerialNumberSecondDevice + ")");
                else
                    currentReading.sTemperature2Title   = String.Format(s2 + " (SP323 : " + sSerialNumberSecondDevice + ")");
                currentReading.dTemp2ReadingDegsC   = _dTemperature2ReadingDegsC;
                currentReading.dTempDiffReadingDegsC= _dTemperatureDifferenceReadingDegsC;
            }
            else if (reportType == READINGTYPE.LOGGER)
            {
                // A log report is dated by the log's start time rather than now.
                currentReading.dtDateTimeReadingTaken = _dtAvailableLogStartDateTime;
                currentReading.timeSpanLogInterval = _timeSpanAvailableLogLogInterval;
                currentReading.iSubReadingCount = currentReading.subReadings.Count;

                var iReadingCount = 0;
                double dTemperatureReadingDegsC = 0;
                DateTime dtDateTimeReadingTaken = DateTime.MinValue;
                bool bFirstReading = true;

                _dtLoggerMinReadingDateTime = _dtLoggerMaxReadingDateTime = DateTime.MinValue;
                _dLoggerMinTemperatureReadingDegsC = _dLoggerMaxTemperatureReadingDegsC = _dLoggerAverageTemperatureReadingDegsC = 0;
                // Min, max and average over the samples that are not infinite. Strict comparisons
                // keep the first time a minimum or maximum occurs. For 20.0, 19.5, 21.0, 19.5 this
                // gives min 19.5 at the second sample, max 21.0 and average 20.0.
                foreach (var item in currentReading.subReadings)
                {
                    dtDateTimeReadingTaken = item.dtDateTimeReadingTaken;
                    dTemperatureReadingDegsC = item.dTemperatureReadingDegsC;

                    if (!Double.IsInfinity(dTemperatureReadingDegsC))
                    {
                        if (bFirstReading)
                        {
                            bFirstReading = false;
                            _dtLoggerMinReadingDateTime = _dtLoggerMaxReadingDateTime                   = dtDateTimeReadingTaken;
                            _dLoggerMinTemperatureReadingDegsC = _dLoggerMaxTemperatureReadingDegsC     = dTemperatureReadingDegsC;
                        }
                        if (dTemperatureReadingDegsC < _dLoggerMinTemperatureReadingDegsC)
                        {
                            _dtLoggerMinReadingDateTime = dtDateTimeReadingTaken;
                            _dLoggerMinTemperatureReadingDegsC = dTemperatureReadingDegsC;
                        }

                        if (dTemperatureReadingDegsC > _dLoggerMaxTemperatureReadingDegsC)
                        {
                            _dtLoggerMaxReadingDateTime = dtDateTimeReadingTaken;
                            _dLoggerMaxTemperatureReadingDegsC = dTemperatureReadingDegsC;
                        }
                        _dLoggerAverageTemperatureReadingDegsC += dTemperatureReadingDegsC;
                        iReadingCount++;
                    }
                }
                _dLoggerAverageTemperatureReadingDegsC /= iReadingCount;

                currentReading.dtLoggerMinReadingDateTime           = _dtLoggerMinReadingDateTime;
                currentReading.dLoggerMinTemperatureReadingDegsC    = _dLoggerMinTemperatureReadingDegsC;

                currentReading.dtLoggerMaxReadingDateTime           = _dtLoggerMaxReadingDateTime;
                currentReading.dLoggerMaxTemperatureReadingDegsC    = _dLoggerMaxTemperatureReadingDegsC;

                currentReading.dLoggerAverageTemperatureReadingDegsC= _dLoggerAverageTemperatureReadingDegsC;
            }
            else
            {
                await _userDialogs.AlertAsync("Error: no reportType selected!");
                _userDialogs.HideLoading();

                return;
            }

            await StopUpdatesAndTimersAsync();      //must update text boxes before passing to report
            await StopUpdatesAndTimersSecondDeviceAsync();      //must update text boxes before passing to report

            await currentReading.GetAndUpdateLocationData();

            currentReading.deviceType   = App.SelectedDeviceType;
            currentReading.readingType  = App.SelectedReadingType;
            currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;
            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID       = App.SelectedJobDetails.sJobID;
            currentReading.sReferenceID = App.SelectedReadingType.Description();

            await _navigationService.NavigateToAsync("ViewReportPage");

            // Sent after navigation, carrying the filled reading under the "ViewReportPage-New"
            // key.
            Messenger.Default.Send<NotificationMessage<ReadingModel>>(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));
            _userDialogs.HideLoading();
        }
        #endregion Differential Temperature Report Button
        #region device info button
        public RelayCommand OnInfoButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Shows the first probe's serial, hardware and firmware.
                    App.ShowDeviceInfo(sSerialNumber, sHardwareVersion, sFirmwareVersion);
                });
            }
        }
        #endregion device info button

        #endregion Buttons
        #region Battery Functions
        private String _sBatteryPercentage = "";
        /// <summary>
        /// Read-only. ReadBattery writes the backing field and RefreshPage raises the change.
        /// </summary>
        public String sBatteryPercentage
        {
            get { return _sBatteryPercentage; }
        }
        private Color _colorBatteryPercentage = Color.Green;
        public Color ColorBatteryPercentage
        {
            get { return _colorBatteryPercentage; }
            set { Set<Color>(ref _colorBatteryPercentage, value); }
        }
        #endregion Battery Functions
    }
}
