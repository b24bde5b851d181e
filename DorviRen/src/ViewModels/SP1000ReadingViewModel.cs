/*
 * Runs the CO2 reading screen for one Bluetooth LE sensor. It connects, finds the sensor's
 * services and characteristics, subscribes to CO2 and logger notifications and turns them into
 * bound text, colours and layout values. A DeviceListItemModel message starts a session: clear
 * state, connect or reuse the link, discover characteristics, read battery and device info, then
 * start notifications and timers. Three one-shot timers re-arm themselves on the UI thread: one
 * refreshes properties, one disconnects when notifications stop, and one polls a running logger.
 * GATT calls share a static semaphore, and logger commands are written, then answered through
 * LoggerReadBackTask, which the logger notification sets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DorviRen.Models;
using Acr.UserDialogs;
using Xamarin.Forms;
using System.Globalization;
using GalaSoft.MvvmLight.Command;
using System.Threading;
using System.ComponentModel;
using DorviRen.Pages;
using System.Linq;
using Rg.Plugins.Popup.Services;
using DorviRen.Resources.Enums;
using DorviRen.Helpers;
using DorviRen.Navigation;
using SkiaSharp;
using ImageFromXamarinUI;
using Xamarin.Essentials;
using DorviRen.Utilities.Helpers;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace DorviRen.ViewModels
{
    public class SP1000ReadingViewModel : BaseViewModel
    {
        #region Private

        #region Private GUID's
        /// <summary>
        /// These six GUIDs use the Bluetooth base UUID form 0000xxxx-0000-1000-8000-00805F9B34FB,
        /// the standard Device Information and Battery services and their characteristics.
        /// GetServicesAndCharacteristics looks each one up on the connected device, and the three
        /// device-information values are read once as strings after connection.
        /// </summary>
        private Guid deviceserviceUUID = new Guid("0000180A-0000-1000-8000-00805F9B34FB");
        private Guid serialnumberUUID = new Guid("00002A25-0000-1000-8000-00805F9B34FB");
        private Guid hardwareversionUUID = new Guid("00002A27-0000-1000-8000-00805F9B34FB");
        private Guid firmwareversionUUID = new Guid("00002A26-0000-1000-8000-00805F9B34FB");

        private Guid batteryserviceUUID = new Guid("0000180F-0000-1000-8000-00805F9B34FB");
        private Guid batteryUUID = new Guid("00002A19-0000-1000-8000-00805F9B34FB");

        /// <summary>
        /// Custom 128-bit service and characteristic for the live reading. The value is never read
        /// directly here; it arrives as text through notifications once StartUpdatesAsync has run.
        /// </summary>
        private Guid serviceUUID = new Guid("BA2CC24B-9BA4-4316-A285-6687FFC3B6AE");
        private Guid co2readingUUID = new Guid("F758E745-300F-4F56-9D66-DABCE7CC05A3");

        /// <summary>
        /// Logger service and characteristic. Commands are written to it as UTF-8 text, and every
        /// reply comes back as a notification of the same characteristic.
        /// </summary>
        private Guid loggerserviceUUID = new Guid("2192ADBD-7735-4EE9-92D6-03D069989544");
        private Guid loggerUUID = new Guid("DAD5FEE7-B949-4CB3-83CA-BCF22C077EDB");
        #endregion

        #region Private member Variables

        #region Private member Variable - Readings

        /// <summary>
        /// Latest raw text of the CO2 notification, stored by
        /// co2readingCharacteristicOnValueUpdated. Both reading getters parse it each time they are
        /// read, so an empty or unparsable value displays as "----".
        /// </summary>
        private string sCO2CharacteristicReading = "";

        /// <summary>
        /// Filled by ReadSerialNumber after connection. While it is empty, sPageTitle is empty too.
        /// </summary>
        public string sSerialNumber { get; private set; } = "";
        public string sHardwareVersion { get; private set; } = "";
        public string sFirmwareVersion { get; private set; } = "";

        /// <summary>
        /// Live value parsed by whichever reading getter ran last. NegativeInfinity means no
        /// readable value; the ambient test tick then adds no sample, and a live report copies it
        /// as it is.
        /// </summary>
        private double _dCO2ReadingPPM = Double.NegativeInfinity;
        private string _sCO2ReadingPPMNoUnits = "----";
        private string _sCO2ReadingPPM = "----";
        /// <summary>
        /// Recomputed as a side effect of reading sCO2ReadingPPM or sCO2ReadingPPMNoUnits.
        /// RefreshPage therefore raises the text properties before this colour, so the binding sees
        /// the updated colour.
        /// </summary>
        public Color LiveCO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        /// <summary>
        /// Ambient test statistics. NegativeInfinity means no sample yet, and the matching string
        /// getter then shows "----". CountdownTimer resets all three before each test starts.
        /// </summary>
        private double _dTotalMinAmbientCO2ReadingPPM = Double.NegativeInfinity;
        private string _sMinCO2ReadingPPM = "----";
        public Color MinCO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        private double _dTotalMaxAmbientCO2ReadingPPM = Double.NegativeInfinity;
        private string _sMaxCO2ReadingPPM = "----";
        public Color MaxCO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        private double _dTotalAverageAmbientCO2ReadingPPM = Double.NegativeInfinity;
        private string _sAverageCO2ReadingPPM = "----";
        public Color AverageCO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        #endregion
        #region Private member variables - CountdownTimer

        /// <summary>
        /// Seconds left in the ambient test; 1800 is 30 minutes until the settings value replaces
        /// it. sCountDownTimerText formats it and treats 0 as completed.
        /// </summary>
        private int iCurrentCountdownTimerSecs = 1800;
        /// <summary>
        /// Length the running test counts down from. The tick subtracts elapsed wall-clock time
        /// from this value rather than decrementing by one, so late or skipped ticks do not stretch
        /// the test.
        /// </summary>
        private int iSetCountdownTimerSecs = 1800;
        #endregion
        #region Private member variables - Logger

        /// <summary>
        /// Interval reported by the device in its log info reply. It is used to time-stamp
        /// downloaded samples, to compute the expected end time and for the logger report.
        /// </summary>
        private TimeSpan _timeSpanAvailableLogLogInterval = new TimeSpan(0, 0, 5);

        /// <summary>
        /// Results over downloaded samples (time and value of the minimum and maximum, plus the
        /// average). ShowReportPage computes them and copies them into currentReading.
        /// </summary>
        private DateTime _dtLoggerMinReadingDateTime = DateTime.MinValue;
        private DateTime _dtLoggerMaxReadingDateTime = DateTime.MinValue;
        private double _dLoggerMinCO2ReadingPPM = Double.NegativeInfinity;
        private double _dLoggerMaxCO2ReadingPPM = Double.NegativeInfinity;
        private double _dLoggerAverageCO2ReadingPPM = Double.NegativeInfinity;

        /// <summary>
        /// Logging end as picked by the user. CheckLoggerSettingsAreValid replaces its time of day
        /// with timeSpanSelectedEndTime before comparing it with now.
        /// </summary>
        private DateTime _dtSelectedEndDateTime = DateTime.Now;
        private TimeSpan _timeSpanSelectedEndTime = DateTime.Now.TimeOfDay;
        /// <summary>
        /// SETINTERVAL sends this value's hours, minutes and seconds. The two picker properties
        /// rebuild it from minutes and seconds only.
        /// </summary>
        public TimeSpan timeSpanSelectedLogInterval = new TimeSpan(0, 0, 5);   //Start with 5secs interval.

        /// <summary>
        /// int.MinValue marks a value that has not been read yet. The picker getters then load
        /// minutes and seconds from timeSpanSelectedLogInterval on first use.
        /// </summary>
        private int _iLoggerIntervalMins = int.MinValue;
        private int _iLoggerIntervalSecs = int.MinValue;
        /// <summary>
        /// Number of logs sent with SETENDLOGINDEX. CheckLoggerSettingsAreValid recalculates it
        /// from the end time and interval each time the form changes.
        /// </summary>
        private int _iCalculatedNumberofLogsWanted = 5;
        private string _sLoggingSettingsErrorMessage = "";

        /// <summary>
        /// Set by GetLoggerInfoAndUpdate from the device's start time and expected end, measured
        /// against the phone clock, and shown through sLoggingElaspedTime and sLoggingTimeLeft.
        /// </summary>
        public TimeSpan dtLoggingElaspedTime = TimeSpan.Zero;
        public TimeSpan dtLoggingTimeLeft = TimeSpan.Zero;
        #endregion

        #region Private member Variables - BatteryPercentage

        /// <summary>
        /// Text and colour filled by ReadBattery. sBatteryPercentage has no change notification of
        /// its own, so RefreshPage raises it after each battery read.
        /// </summary>
        private string _sBatteryPercentage = "";
        private Color _colorBatteryPercentage = Color.Green;
        #endregion
        #endregion

        #region Private Define/Modify Bluetooth Service/Characteristic objects

        #region Private Define/Modify Bluetooth Services
        /// <summary>
        /// Static, so every instance shares one gate. Each read and write helper awaits it, which
        /// keeps a single GATT operation in flight at a time. Release sits in finally blocks, so a
        /// throwing read does not leave the gate held.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);
        #endregion

        #region Logger Define/Modify Bluetooth Characteristics
        /// <summary>
        /// Hand-off for logger replies. loggerCharacteristicOnValueUpdated sets it with the
        /// notified text, and WriteReadLoggerCharacteristic and GetLoggerDataAndUpdate wait on it
        /// and reset it after each reply.
        /// </summary>
        public AsyncManualResetEvent LoggerReadBackTask = new AsyncManualResetEvent();
        #endregion

        #endregion

        #region Private Refresh Page Timer objects - PageRefreshTimer
        // How often to refresh the the complete page using a timer...
        private int _pageRefreshmS = 1000; // = 1 second
        /// <summary>
        /// Cleared by StopPageRefreshTimer. The callback checks it on the UI thread, so a tick
        /// already queued when the timer is stopped does nothing.
        /// </summary>
        private bool _pageRefreshTimerRunning = true;
        #endregion

        #region Private Get Logger Info and Update Page Timer objects - loggerGetInfoAndUpdatePageTimer
        private int _loggerGetInfoAndUpdatePagemS = 1000; // = 1 second
        /// <summary>
        /// Flag and one-second period for polling logger info and status. The chain runs only while
        /// bLoggerRunning is true.
        /// </summary>
        private bool _loggerGetInfoAndUpdatePageTimerRunning = true;
        #endregion

        #region Private Check for Disconnect Timer objects
        // This timer works by always disabling the timer when co2 reading stops updating from the 
        // device after, say 2 seconds the time ticks and check if characteristic stopped OK,
        // and disconnect and go to connect page...
        private int _checkForDisconnectTimeoutmS = 2000; // = 2 second
        /// <summary>
        /// Stop flag for the watchdog. OnDeviceConnectionLost also returns early while it is false,
        /// so disconnects started by the app do not raise the reconnect prompt.
        /// </summary>
        private bool _checkForDisconnectTimerRunning = true;
        #endregion

        #endregion

        #region Private member variables - DeviceListItem

        /// <summary>
        /// Record handed to the report page. It is cleared per device and filled by ShowReportPage,
        /// and downloaded log samples go into its subReadings.
        /// </summary>
        public ReadingModel currentReading = new ReadingModel();

        /// <summary>
        /// True only between a successful notification start and StopUpdatesAndTimersAsync. It
        /// enables the report and test buttons and decides whether logger command failures show a
        /// popup.
        /// </summary>
        private bool bConnectedAndReady = false;
        private INavigationServiceOBDELIA _navigationService;
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Watchdog flag. Each notification handler sets it and each watchdog tick clears it, so a
        /// tick that finds it false means nothing arrived during the last 2 s window.
        /// </summary>
        private bool _bReadingsUpdated = false;
        private DeviceListItemModel _selectedDevice;
        private IProgressDialog progressDialog;
        /// <summary>
        /// Set once updates have started, so the first page-refresh tick hides the connection
        /// progress dialog after the page has real values.
        /// </summary>
        private bool _bHideProgressCursorAfterPageRefresh = false;

        #endregion

        #region Public

        #region Public NewLinePerJob

        /// <summary>
        /// Shared application settings, which also supply the ambient timer length, the location
        /// and the CO2 alert levels.
        /// </summary>
        public SettingsModel SettingsData => App.SettingsData;
        #endregion
        #region Public Bluetooth Services/Characteristics
        public IList<IService> Services { get; private set; }
        public IService Service { get; private set; }
        public IService BatteryService { get; private set; }
        public IService DeviceService { get; private set; }
        public IService LoggerService { get; private set; }
        public ICharacteristic co2readingCharacteristic { get; private set; }
        public ICharacteristic batteryCharacteristic { get; private set; }
        public ICharacteristic serialnumberCharacteristic { get; private set; }
        public ICharacteristic hardwareversionCharacteristic { get; private set; }
        public ICharacteristic firmwareversionCharacteristic { get; private set; }
        public ICharacteristic loggerCharacteristic { get; private set; }

        #endregion
        #region Public member Properties

        #region Public member Properties - Formatting
        public int iRowSpacing => App.ScaleSize(3);

        /// <summary>
        /// Platform-dependent colours: iOS gets black for the selected tab text, other platforms
        /// white. The segmented control and date picker colours below follow the same rule.
        /// </summary>
        public Color clrTabbedPageSelectedTabColor
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return Color.Black;
                else
                    return Color.White;
            }
        }


        public Color clrSegmentedControlSelectedTextColor
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return Color.Black;
                else
                    return Color.White;
            }
        }

        /// <summary>
        /// iOS and the other platforms each take their own main grid padding from AppResources.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return AppResources.TPIiOSMainGridPadding();
                else
                    return AppResources.OBDELIAAndroidMainGridPadding();
            }
        }

        public Thickness marginCO2Reading => new Thickness(App.ScaleSize(20), 0);
        public Thickness marginCountDownTimerText => new Thickness(App.ScaleSize(20), 0);

        public Thickness marginMinMaxAvg => new Thickness(0, App.ScaleSize(10));

        public Thickness marginPicker => new Thickness(App.ScaleSize(20), 0, 0, 0);

        /// <summary>
        /// Alignment of the countdown label. The sStartStopTestButtonLabel getter changes it:
        /// centred while a test runs, start-aligned otherwise.
        /// </summary>
        private LayoutOptions _layoutAmbientCO2TimerLabelHorizontalOptions = LayoutOptions.Start;
        public LayoutOptions LayoutAmbientCO2TimerLabelHorizontalOptions
        {
            get
            {
                return _layoutAmbientCO2TimerLabelHorizontalOptions;
            }
            set => Set(ref _layoutAmbientCO2TimerLabelHorizontalOptions, value);
        }

        /// <summary>
        /// No extra padding below buttons on iOS; a scaled 10 on other platforms.
        /// </summary>
        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return 0;
                else
                    return App.ScaleSize(10);
            }
        }
        public int iButtonFontSize => App.ScaleSize(10);

        public int iLiveCO2TitleFontSize => App.ScaleSize(30);
        public int iAmbientCO2TitleFontSize => App.ScaleSize(30);
        public int iLoggerTitleFontSize => App.ScaleSize(30);

        public int iReadingFontSize => App.ScaleSize(85);
        public int iUnitsFontSize => App.ScaleSize(30);


        public int iHeaderLabelFontSize => App.ScaleSize(10);
        /// <summary>
        /// Header row height is twice the header font size; for example, a scaled font size of 10
        /// gives a row 20 units high.
        /// </summary>
        public GridLength gridlengthHeaderLabelFontSize
        {
            get
            {
                return new GridLength(2 * iHeaderLabelFontSize);
            }
        }

        public int iLabelFontSize => App.ScaleSize(10);

        public int iCountDownLabelFontSize => App.ScaleSize(16);

        public int iAmbientCO2ReadingFontSize => App.ScaleSize(22);

        public int iMinMaxAverageFontSize => App.ScaleSize(10);


        public int iMargin => App.ScaleSize(4);
        public int iPadding => App.ScaleSize(15);
        public int iCornerRadius => App.ScaleSize(15);
        public int iBorderWidth => App.ScaleSize(1);
        #endregion

        #region Public member Properties - Titles

        private string _sPageTitle = "";
        /// <summary>
        /// Rebuilt on each read as the device name and serial joined by " : " once the serial has
        /// been read, and empty before that. RefreshPage raises it every second.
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

        private bool _bPickersEnabled = true;
        public bool bPickersEnabled => _bPickersEnabled;

        private bool _bCountdownTimerPickerVisible = true;
        public bool bCountdownTimerPickerVisible
        {
            get => _bCountdownTimerPickerVisible;
            set => Set(ref _bCountdownTimerPickerVisible, value);
        }


        /// <summary>
        /// Both buttons follow bConnectedAndReady. They have no setter, so the code raises their
        /// names itself whenever that flag changes.
        /// </summary>
        public bool bReportButtonEnabled
        {
            get
            {
                return bConnectedAndReady;
            }
        }
        public bool bTestButtonEnabled
        {
            get
            {
                return bConnectedAndReady;
            }
        }

        /// <summary>
        /// Tab titles come from the Description() of the matching READINGTYPE value.
        /// </summary>
        public string sLiveCO2TabHeading
        {
            get
            {
                return READINGTYPE.LIVECO2.Description();
            }
        }

        public string sAmbientCO2TabHeading
        {
            get
            {
                return READINGTYPE.AMBIENTCO2.Description();
            }
        }

        public string sLoggerTabHeading
        {
            get
            {
                return READINGTYPE.LOGGER.Description();
            }
        }

        public string sBatteryLabel => "Battery:";


        public string sAmbientCO2TimerLabel => "Countdown Timer";

        public int iReadBatteryEveryXRefreshPage = 5;    // 5 x 1 sec = reads every 5 secs..
        public int iBatteryRefreshPageCount = 0;

        public string sCreateReportButtonLabel => "Create Report";

        private string _sStartStopTestButtonLabel = "Start Test";

        /// <summary>
        /// Reading this label also sets bCountdownTimerPickerVisible and the countdown label
        /// alignment. Raising its change notification is therefore what hides the picker and
        /// centres the label during a test, and the countdown tick raises it every second.
        /// </summary>
        public string sStartStopTestButtonLabel
        {
            get
            {
                if (_bTestRunning)
                {
                    _sStartStopTestButtonLabel = "Stop Test";
                    bCountdownTimerPickerVisible = false;
                    LayoutAmbientCO2TimerLabelHorizontalOptions = LayoutOptions.Center;
                }
                else
                {
                    _sStartStopTestButtonLabel = "Start Test";
                    bCountdownTimerPickerVisible = true;
                    LayoutAmbientCO2TimerLabelHorizontalOptions = LayoutOptions.Start;
                }

                return _sStartStopTestButtonLabel;
            }
        }
        public string sDateTime => System.DateTime.Now.ToString();


        public string sCO2Units => "PPM";
        /// <summary>
        /// Parses the raw notification with the invariant culture on every read. "612.4" becomes
        /// 612 on screen, while the unrounded 612.4 is stored in _dCO2ReadingPPM for the test
        /// statistics and the live report.
        /// </summary>
        public string sCO2ReadingPPMNoUnits
        {
            get
            {
                // Convert input string to a double
                var success = Double.TryParse(sCO2CharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dCO2ReadingPPM);
                if (!success)
                {
                    _dCO2ReadingPPM = Double.NegativeInfinity; ;
                    _sCO2ReadingPPMNoUnits = "----";
                    LiveCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sCO2ReadingPPMNoUnits = String.Format("{0:F0}", _dCO2ReadingPPM);
                    // Colours apply only in the UK: red at or above the critical level, orange from
                    // warning up to critical, default otherwise. Unparsable text shows "----" and
                    // stores NegativeInfinity.
                    if ((App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM) && _dCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                        LiveCO2BackgroundColor = Color.Red;
                    else if ((App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM) && (_dCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM) && (_dCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
                        LiveCO2BackgroundColor = Color.Orange;
                    else
                        LiveCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }

                return _sCO2ReadingPPMNoUnits;
            }
        }
        /// <summary>
        /// Same parse and colour rules as sCO2ReadingPPMNoUnits, with " PPM" appended. Whichever of
        /// the two getters the bindings read last sets _dCO2ReadingPPM and LiveCO2BackgroundColor.
        /// </summary>
        public string sCO2ReadingPPM
        {
            get
            {
                // Convert input string to a double
                var success = Double.TryParse(sCO2CharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dCO2ReadingPPM);
                if (!success)
                {
                    _dCO2ReadingPPM = Double.NegativeInfinity; ;
                    _sCO2ReadingPPM = "----";
                    LiveCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sCO2ReadingPPM = String.Format("{0:F0} PPM", _dCO2ReadingPPM);
                    // For example, with warning 1000 and critical 1500, a UK reading of 1200 is
                    // orange, 1500 or more is red and 999 keeps the default colour. Locations
                    // other than the UK keep the default colour whatever the value.
                    if ((App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM) && _dCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                        LiveCO2BackgroundColor = Color.Red;
                    else if ((App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM) && (_dCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM) && (_dCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
                        LiveCO2BackgroundColor = Color.Orange;
                    else
                        LiveCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }

                return _sCO2ReadingPPM;
            }
        }


        public string sMinTitle => "Min";
        public string sMaxTitle => "Max";
        public string sAverageTitle => "Average";


        /// <summary>
        /// Shows "----" while the minimum is still infinite, meaning no test sample yet. Otherwise
        /// it rounds the value to whole PPM and colours it with the same UK warning and critical
        /// thresholds as the live reading.
        /// </summary>
        public string sMinCO2ReadingPPM
        {
            get
            {
                if (Double.IsInfinity(_dTotalMinAmbientCO2ReadingPPM))
                {
                    _sMinCO2ReadingPPM = "----";
                    MinCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sMinCO2ReadingPPM = String.Format("{0:F0} PPM", _dTotalMinAmbientCO2ReadingPPM);
                    if ((App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM) && _dTotalMinAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                        MinCO2BackgroundColor = Color.Red;
                    else if ((App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM) && (_dTotalMinAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM) && (_dTotalMinAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
                        MinCO2BackgroundColor = Color.Orange;
                    else
                        MinCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }

                return _sMinCO2ReadingPPM;
            }
        }
        /// <summary>
        /// Same display and colour rules as the minimum, applied to the test maximum.
        /// </summary>
        public string sMaxCO2ReadingPPM
        {
            get
            {
                if (Double.IsInfinity(_dTotalMaxAmbientCO2ReadingPPM))
                {
                    _sMaxCO2ReadingPPM = "----";
                    MaxCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sMaxCO2ReadingPPM = String.Format("{0:F0} PPM", _dTotalMaxAmbientCO2ReadingPPM);
                    if ((App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM) && _dTotalMaxAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                        MaxCO2BackgroundColor = Color.Red;
                    else if ((App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM) && (_dTotalMaxAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM) && (_dTotalMaxAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
                        MaxCO2BackgroundColor = Color.Orange;
                    else
                        MaxCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }

                return _sMaxCO2ReadingPPM;
            }
        }
        /// <summary>
        /// Same display and colour rules, applied to the running mean kept by the countdown tick.
        /// </summary>
        public string sAverageCO2ReadingPPM
        {
            get
            {
                if (Double.IsInfinity(_dTotalAverageAmbientCO2ReadingPPM))
                {
                    _sAverageCO2ReadingPPM = "----";
                    AverageCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sAverageCO2ReadingPPM = String.Format("{0:F0} PPM", _dTotalAverageAmbientCO2ReadingPPM);
                    if ((App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM) && _dTotalAverageAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                        AverageCO2BackgroundColor = Color.Red;
                    else if ((App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM) && (_dTotalAverageAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM) && (_dTotalAverageAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
                        AverageCO2BackgroundColor = Color.Orange;
                    else
                        AverageCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }

                return _sAverageCO2ReadingPPM;
            }
        }
        #endregion

        #region Public member Properties - CountdownTimer Timer
        /// <summary>
        /// Backed by the settings object rather than a field. A change also resets the remaining
        /// seconds to minutes × 60 (5 becomes 300) and raises the countdown text.
        /// </summary>
        public int iAmbientCO2TimerMins
        {
            get
            {
                return SettingsData.iAmbientCO2TimerMins;
            }
            set
            {
                if (SettingsData.iAmbientCO2TimerMins != value)
                {
                    SettingsData.iAmbientCO2TimerMins = value;
                    RaisePropertyChanged("iAmbientCO2TimerMins");

                    // Update Countdown Timer
                    iCurrentCountdownTimerSecs = SettingsData.iAmbientCO2TimerMins * 60;
                    RaisePropertyChanged("sCountDownTimerText");
                }
            }
        }

        private List<string> _listTimer60 = null;

        /// <summary>
        /// Built once on first read: 59 entries, "1 min", then "2 mins" up to "59 mins".
        /// </summary>
        public List<string> listTimer60
        {
            get
            {
                if (_listTimer60 == null)
                {
                    _listTimer60 = new List<string>();
                    for (int i = 0; i < 59; ++i)
                    {
                        if (i == 0)
                            _listTimer60.Add(String.Format("{0} min", i + 1));
                        else
                            _listTimer60.Add(String.Format("{0} mins", i + 1));
                    }
                }
                return _listTimer60;
            }
        }

        /// <summary>
        /// "Cancelled" is shown when a stop was requested before zero, and "Completed" at zero.
        /// Otherwise 125 s gives "2 Mins 5 Secs", 61 s gives "1 Min 1 Sec", and under a minute only
        /// seconds show, such as "45 Secs".
        /// </summary>
        public string sCountDownTimerText
        {
            get
            {
                if (_bStopTest && (iCurrentCountdownTimerSecs != 0))
                    return "Cancelled";
                else if (iCurrentCountdownTimerSecs == 0)
                    return "Completed";

                int iMins = iCurrentCountdownTimerSecs / 60;
                string sMinsText = (iMins == 1) ? "Min" : "Mins";

                int iSecs = iCurrentCountdownTimerSecs % 60;
                string sSecsText = (iSecs == 1) ? "Sec" : "Secs";

                if (iMins <= 0)
                    return String.Format("{0} {1}", iSecs, sSecsText);
                else
                    return String.Format("{0} {1} {2} {3}", iMins, sMinsText, iSecs, sSecsText);
            }
        }
        #endregion

        #region Public member Properties - Logging

        public string sLoggerTitle
        {
            get
            {
                if (bLoggerRunning)
                    return "Logging";
                else
                    return "Logger";
            }
        }

        public string sLoggerInfoText => "The " + "Logger" + " feature allows you to start the device logging data to internal memory on the device at a set interval.\r\n\r\nOnce logging has started you can disconnect the App from the device and the device will continue to log the data to memory for you.";
        public int iLoggerInfoTextFontSize => App.ScaleSize(12);




        public int iDownloadAvailableTitleFontSize => App.ScaleSize(10);
        /// <summary>
        /// Start of the stored log as reported by the device, formatted with the current culture's
        /// full date and time pattern.
        /// </summary>
        public string sDownloadAvailableTitle => "Download Available: " + String.Format("{0:F}", _dtAvailableLogStartDateTime);


        public string sDownloadLogAndCreateReportTitle => "Download Log & Create Report";


        public int iLoggerSettingsTitleFontSize => App.ScaleSize(15);
        public int iLoggerSettingsTextFontSize => App.ScaleSize(10);
        public string sLoggerSettingsTitle => "Logger Settings";


        public string sEndDateTimeTitle => "End Date/Time:";

        /// <summary>
        /// Each change re-validates the form, which also recomputes the log count and the message
        /// shown under it.
        /// </summary>
        public DateTime dtSelectedEndDateTime
        {
            get
            {
                return _dtSelectedEndDateTime;
            }
            set
            {
                if (Set(ref _dtSelectedEndDateTime, value))
                {
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                }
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
                }
            }
        }



        public string sIntervalTitle => "Interval:";

        /// <summary>
        /// Setting it rebuilds timeSpanSelectedLogInterval from the stored minutes and seconds, so
        /// 2 and 30 give 00:02:30, and then re-validates the form.
        /// </summary>
        public int iLoggerIntervalMins
        {
            get
            {
                if (_iLoggerIntervalMins == int.MinValue)
                    _iLoggerIntervalMins = timeSpanSelectedLogInterval.Minutes;

                return _iLoggerIntervalMins;
            }
            set
            {
                if (Set(ref _iLoggerIntervalMins, value))
                {
                    timeSpanSelectedLogInterval = new TimeSpan(0, _iLoggerIntervalMins, _iLoggerIntervalSecs);
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                }
            }
        }

        /// <summary>
        /// Seconds counterpart of iLoggerIntervalMins, with the same lazy load and rebuild of the
        /// interval.
        /// </summary>
        public int iLoggerIntervalSecs
        {
            get
            {
                if (_iLoggerIntervalSecs == int.MinValue)
                    _iLoggerIntervalSecs = timeSpanSelectedLogInterval.Seconds;

                return _iLoggerIntervalSecs;
            }
            set
            {
                if (Set(ref _iLoggerIntervalSecs, value))
                {
                    timeSpanSelectedLogInterval = new TimeSpan(0, _iLoggerIntervalMins, _iLoggerIntervalSecs);
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                }
            }
        }


        private List<string> _listLoggerMinsInterval = null;

        /// <summary>
        /// 60 entries built once; entry i reads "i mins", from "0 mins" to "59 mins". The seconds
        /// list below follows the same pattern with "secs".
        /// </summary>
        public List<string> listLoggerMinsInterval
        {
            get
            {
                if (_listLoggerMinsInterval == null)
                {
                    _listLoggerMinsInterval = new List<string>();
                    for (int i = 0; i < 60; ++i)
                    {
                        _listLoggerMinsInterval.Add(String.Format("{0} mins", i));
                    }
                }
                return _listLoggerMinsInterval;
            }
        }

        private List<string> _listLoggerSecsInterval = null;

        public List<string> listLoggerSecsInterval
        {
            get
            {
                if (_listLoggerSecsInterval == null)
                {
                    _listLoggerSecsInterval = new List<string>();
                    for (int i = 0; i < 60; ++i)
                    {
                        _listLoggerSecsInterval.Add(String.Format("{0} secs", i));
                    }
                }
                return _listLoggerSecsInterval;
            }
        }

        public string sLoggingSettingsErrorMessage
        {
            get
            {
                return _sLoggingSettingsErrorMessage;
            }
            set => Set(ref _sLoggingSettingsErrorMessage, value);
        }
        public Color pickerTitleColor => AppResources.OBDELIAThemeColor();

        public int iPickerLabelFontSize => App.ScaleSize(10);

        public Color clrDateTimePickerText
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return Color.Black;
                else
                    return Color.White;
            }
        }

        /// <summary>
        /// Log capacity by device type: 5000 for the three listed types and 10000 for any other.
        /// CheckLoggerSettingsAreValid rejects a planned count above it.
        /// </summary>
        public int iMaxNumberofLogsAvailableOnDevice
        {
            get
            {
                if ((App.SelectedDeviceType == DEVICETYPE.SP555) || (App.SelectedDeviceType == DEVICETYPE.SP565) || (App.SelectedDeviceType == DEVICETYPE.SP597))
                    return 5000;
                else
                    return 10000;
            }
        }
        private bool _bAreLoggerSettingsValid = false;
        public bool bAreLoggerSettingsValid
        {
            get
            {
                return _bAreLoggerSettingsValid;
            }
            set => Set(ref _bAreLoggerSettingsValid, value);
        }
        /// <summary>
        /// Validates the logger form in order: interval range, then end time, then log count
        /// against device capacity. The outcome goes to sLoggingSettingsErrorMessage, which shows
        /// the planned count on success. It also stores the merged end date and time and
        /// _iCalculatedNumberofLogsWanted, which SETENDLOGINDEX later sends.
        /// </summary>
        public bool CheckLoggerSettingsAreValid()
        {
            bool bSettingsAreOK = true;

            // Merges the picked day with the picked time. Whatever time the date picker held, the
            // end becomes that day at, say, 14:30:00 when that time is picked.
            _dtSelectedEndDateTime = _dtSelectedEndDateTime.Date + timeSpanSelectedEndTime;


            DateTime dtNow = DateTime.Now;

            // Both components must be 0–59 and the total must be positive, so 0 minutes and 0
            // seconds fails here.
            if (timeSpanSelectedLogInterval.Minutes < 0 || timeSpanSelectedLogInterval.Minutes > 59 || timeSpanSelectedLogInterval.Seconds < 0 || timeSpanSelectedLogInterval.Seconds > 59 || timeSpanSelectedLogInterval.TotalSeconds <= 0)
            {
                sLoggingSettingsErrorMessage = "Please change Logging 'Interval' to a valid number";
                bSettingsAreOK = false;
            }
            else if (_dtSelectedEndDateTime < (dtNow + timeSpanSelectedLogInterval))
            {
                // The end must be at least one interval after now, so at least one log fits. With
                // a 5 s interval, an end 3 s from now fails this check.
                sLoggingSettingsErrorMessage = "Please change Logging 'End Date/Time' & 'Interval' to Enable 'Start Logging'";
                bSettingsAreOK = false;
            }
            else
            {
                // Calculate how many logs we are going to take.
                TimeSpan TimeDifference = _dtSelectedEndDateTime - dtNow;
                // Whole logs that fit, truncated toward zero. An end one hour ahead at 5 s gives
                // 3600 / 5 = 720, and 62 s ahead at 5 s gives 12.
                _iCalculatedNumberofLogsWanted = (int)(TimeDifference.TotalSeconds / timeSpanSelectedLogInterval.TotalSeconds);

                // For a 5000-log device type at 5 s, an 8 hour window (5760 logs) is rejected and
                // a 6 hour window (4320 logs) passes.
                if (_iCalculatedNumberofLogsWanted > iMaxNumberofLogsAvailableOnDevice)
                {
                    sLoggingSettingsErrorMessage = String.Format("Please change settings so Log Count is < {0}.", iMaxNumberofLogsAvailableOnDevice);
                    bSettingsAreOK = false;
                }

            }

            // The count message replaces any earlier error only when every check passed.
            if (bSettingsAreOK)
            {
                sLoggingSettingsErrorMessage = String.Format("Number of Logs to take: {0}.", _iCalculatedNumberofLogsWanted);
            }

            return bSettingsAreOK;
        }



        public int iLoggingStatusTitleTextFontSize => App.ScaleSize(15);


        public int iLoggingStatusInfoTextFontSize => App.ScaleSize(15);


        public string sLogCountInfoTitle => "Log Count";
        /// <summary>
        /// Current and planned counts as last parsed from the device's info reply, for example "107
        /// of 10000".
        /// </summary>
        public string sLogCountInfo => String.Format("{0} of {1}", _iAvailableLogCurrentLogCount, _iAvailableLogNumberofLogsWanted);

        public string sLoggingElaspedTimeTitle => "Logging Elasped Time";
        public string sLoggingElaspedTime => String.Format("{0:hh\\:mm\\:ss}", dtLoggingElaspedTime);


        public string sLoggingTimeLeftTitle => "Logging Time Left";
        public string sLoggingTimeLeft => String.Format("{0:hh\\:mm\\:ss}", dtLoggingTimeLeft);


        public string sLoggingIntervalTitle => "Logging Interval";
        /// <summary>
        /// Singular or plural per part, so 1 minute 5 seconds gives "1 minute : 5 seconds". Hours
        /// are not part of the text.
        /// </summary>
        public string sLoggingInterval
        {
            get
            {
                string sMinsText;
                string sSecsText;
                if (_timeSpanAvailableLogLogInterval.Minutes == 1)
                    sMinsText = "minute";
                else
                    sMinsText = "minutes";

                if (_timeSpanAvailableLogLogInterval.Seconds == 1)
                    sSecsText = "second";
                else
                    sSecsText = "seconds";
                return String.Format("{0} {1} : {2} {3}", _timeSpanAvailableLogLogInterval.Minutes, sMinsText, _timeSpanAvailableLogLogInterval.Seconds, sSecsText);
            }
        }


        public string sExpectedLogEndDateTimeTitle => "Expected End Date/Time";
        public string sExpectedLogEndDateTime => String.Format("{0:F}", _dtAvailableLogEndDateTime);


        private bool _bLoggerAvailable = false;
        public bool bLoggerAvailable
        {
            get
            {
                return _bLoggerAvailable;
            }
            set => Set(ref _bLoggerAvailable, value);
        }

        private bool _bLoggerRunning = false;
        /// <summary>
        /// Changing it raises the dependent title, button label and both row heights. Becoming true
        /// also sets bAreLoggerSettingsValid to true; becoming false leaves that flag as it was.
        /// </summary>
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
                    if (_bLoggerRunning)
                        bAreLoggerSettingsValid = true;

                }
            }
        }

        private bool _bLogDataAvailableForDownload = false;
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
        /// <summary>
        /// A star-sized row while logging and zero height otherwise, so the page shows or collapses
        /// each section through row height alone. The two rows below follow the same pattern.
        /// </summary>
        public GridLength rowHeightLoggingStartedDisplay
        {
            get
            {
                if (bLoggerRunning)
                    return new GridLength(1, GridUnitType.Star);
                else
                    return new GridLength(0);
            }
        }
        public GridLength rowHeightLoggingStoppedDisplay
        {
            get
            {
                if (!bLoggerRunning)
                    return new GridLength(1, GridUnitType.Star);
                else
                    return new GridLength(0);
            }
        }

        public GridLength rowHeightLogDataAvailableForDownload
        {
            get
            {
                if (bLogDataAvailableForDownload)
                    return new GridLength(1, GridUnitType.Star);
                else
                    return new GridLength(0);
            }
        }
        public string sStartStopLoggerButtonLabel
        {
            get
            {
                if (bLoggerRunning)
                    return "Stop Logging";
                else
                    return "Start Logging";
            }
        }

        #region Public RelayCommands & Tasks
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
        /// Start path: confirm before overwriting downloadable data, validate the settings, send
        /// date, time, interval and end index before START, then read status. Stop path: stop
        /// polling before sending STOP, so the timer does not compete for LoggerReadBackTask
        /// replies, then refresh status and info and offer a download.
        /// </summary>
        public async Task StartStopLogging()
        {
            bool bQuestionAnswer;
            if (!bLoggerRunning)
            {
                // No confirmation is needed when there is no stored data to lose.
                bQuestionAnswer = !bLogDataAvailableForDownload;

                if (!bQuestionAnswer)
                    bQuestionAnswer = await _userDialogs.ConfirmAsync("This will overwrite any logged data on the device.  Continue?", "Start Logging", "Yes", "No");

                if (bQuestionAnswer)
                {
                    // Check if Logger Settings are OK
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                    // Returns before ShowLoading, so an invalid form leaves no spinner; the reason
                    // is already in sLoggingSettingsErrorMessage.
                    if (bAreLoggerSettingsValid == false)
                        return;


                    _userDialogs.ShowLoading("");


                    // Each SendLoggerCommand waits for a reply or a 5 s timeout before the next
                    // starts, so the device receives these commands one at a time and in this
                    // order.
                    await SendLoggerCommand(LOGGERCMD.SETCURRENTDATE);
                    await SendLoggerCommand(LOGGERCMD.SETCURRENTTIME);
                    await SendLoggerCommand(LOGGERCMD.SETINTERVAL);
                    await SendLoggerCommand(LOGGERCMD.SETENDLOGINDEX);
                    await SendLoggerCommand(LOGGERCMD.START);

                    await GetLoggerStatusAndUpdate();
                    // Polling starts only if the status reply has set bLoggerRunning.
                    StartloggerGetInfoAndUpdatePageTimer();

                    _userDialogs.HideLoading();
                }
            }
            else
            {
                _userDialogs.ShowLoading("");

                // Stopped first so that no polling round writes a logger command while STOP and
                // its reply are in progress.
                StoploggerGetInfoAndUpdatePageTimer();
                await SendLoggerCommand(LOGGERCMD.STOP);
                await GetLoggerStatusAndUpdate();
                await GetLoggerInfoAndUpdate();

                _userDialogs.HideLoading();

                // A download is offered only when the fresh info reports at least one stored log.
                bQuestionAnswer = bLogDataAvailableForDownload;
                if (bQuestionAnswer)
                    bQuestionAnswer = await _userDialogs.ConfirmAsync("Would you like to download the logged data now?", "Download Data", "Yes", "No");

                if (bQuestionAnswer)
                {
                    await DownloadLogAndCreateReport();
                }
            }
        }

        public RelayCommand OnDownloadLogAndCreateReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await DownloadLogAndCreateReport();
                });
            }
        }


        /// <summary>
        /// Repeats the download until it completes or the user declines a retry. Each attempt
        /// starts from no subReadings, so the partial ones of a failed or cancelled download are
        /// not duplicated. Cancel from the progress dialog ends the loop without asking.
        /// </summary>
        public async Task DownloadLogAndCreateReport()
        {
            GETLOGRETURNCODE enumReturnCode;
            do
            {
                currentReading.subReadings.Clear();
                enumReturnCode = await GetLoggerDataAndUpdate();
                if (enumReturnCode == GETLOGRETURNCODE.CANCELLED)
                {
                    currentReading.subReadings.Clear();
                    break;
                }

                if (enumReturnCode != GETLOGRETURNCODE.COMPLETED)
                {
                    currentReading.subReadings.Clear();
                    // Yes keeps the loop going for another full attempt. No leaves the loop with
                    // the failing code, so no report page opens.
                    if (await _userDialogs.ConfirmAsync("Would you like to retry?", "Error Downloading", "Yes", "No"))
                        enumReturnCode = GETLOGRETURNCODE.ERROR;
                    else
                        break;
                }

            } while (enumReturnCode != GETLOGRETURNCODE.COMPLETED);

            // Only a complete download reaches the report, which is built for the reading type
            // currently selected.
            if (enumReturnCode == GETLOGRETURNCODE.COMPLETED)
            {
                await ShowReportPage(App.SelectedReadingType);
            }
        }

        #endregion

        #endregion

        #region Public Battery percentage, ColorBatteryPercentage, ReadSerialNumber, ReadHardwareVersion, ReadFirmwareVersion

        public string sBatteryPercentage => _sBatteryPercentage;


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


        /// <summary>
        /// Each device-info read awaits the BLE semaphore and blanks its value first. A missing
        /// characteristic or a thrown read leaves it empty instead of holding the previous device's
        /// value.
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

            // Logger support comes from the firmware string: "-LOG" anywhere in it enables the
            // logger commands and tab. This check runs after the semaphore is released, and
            // UpdateTabbedPages then adds the logger tab if it is missing.
            if (sFirmwareVersion.Contains("-LOG"))
                bLoggerAvailable = true;
            else
                bLoggerAvailable = false;

            UpdateTabbedPages();
        }
        #endregion

        #region Private ReadBattery, ConvertStringToBytes, WriteLoggingControlCharacteristic

        /// <summary>
        /// ReadBattery
        /// </summary>
        /// <returns></returns>
        private async Task ReadBattery()
        {
            // Reads the battery level characteristic and uses only its first byte, since the loop
            // breaks after one pass. A reply that is null, a missing characteristic or an
            // exception shows "----" in black; an empty reply skips the loop and leaves the
            // previous text and colour.
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                byte[] sBatteryPercentageInBytes = { };
                if (batteryCharacteristic != null)
                {
                    sBatteryPercentageInBytes = await batteryCharacteristic.ReadAsync();

                    if (sBatteryPercentageInBytes != null)
                    {
                        foreach (byte battery in sBatteryPercentageInBytes)
                        {
                            int intvalue = Convert.ToInt32(battery);

                            // A byte of 47 gives "47%" in dark orange. Values above 50 are green,
                            // 26 to 50 dark orange, and 25 or less red.
                            if (intvalue > 50)
                                ColorBatteryPercentage = Color.Green;
                            else if ((intvalue <= 50) && (intvalue > 25))
                                ColorBatteryPercentage = Color.DarkOrange;
                            else
                                ColorBatteryPercentage = Color.Red;

                            _sBatteryPercentage = intvalue.ToString();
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
        /// Writes a command as UTF-8 while holding the semaphore and reports only whether the write
        /// call succeeded. Without a logger characteristic it returns false at once without taking
        /// the semaphore.
        /// </summary>
        private async Task<bool> WriteLoggerCharacteristic(string sCMD)
        {
            bool bRetValue = false;
            if (loggerCharacteristic != null)
            {
                await semaphoreSlimBLE.WaitAsync();

                try
                {
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(sCMD);
                    await loggerCharacteristic.WriteAsync(data);

                    bRetValue = true;
                }
                catch (Exception)
                {
                    bRetValue = false;
                }
                finally
                {
                    semaphoreSlimBLE.Release();
                }
            }

            return bRetValue;
        }

        /// <summary>
        /// Write-then-wait wrapper for commands whose reply content is not used. Empty text or
        /// "Error" shows a popup, but only while connected, so failures during teardown stay
        /// silent; "Timeout" and any other reply are accepted as they are.
        /// </summary>
        private async Task SendLoggerCommand(LOGGERCMD loggerCMD)
        {
            if (!bLoggerAvailable)
                return;


            string sRead = await WriteReadLoggerCharacteristic(loggerCMD);
            if ((sRead == "") || (sRead == "Error"))
            {
                if (bConnectedAndReady)
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
            }
            else if (sRead == "Timeout")
            {
            }
            else if (sRead.Contains("OK"))
            {
            }
        }

        /// <summary>
        /// Maps the status reply onto bLoggerRunning. "logSTOP" is tested before "logSTART", and
        /// any other reply leaves the flag unchanged.
        /// </summary>
        private async Task GetLoggerStatusAndUpdate()
        {
            if (!bLoggerAvailable)
                return;

            string sRead = await WriteReadLoggerCharacteristic(LOGGERCMD.GETCURRENTSTATUS);
            if ((sRead == "") || (sRead == "Error"))
            {
                if (bConnectedAndReady)
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
            }
            else if (sRead == "Timeout")
            {
            }
            else if (sRead.Contains("logSTOP"))
                bLoggerRunning = false;
            else if (sRead.Contains("logSTART"))
                bLoggerRunning = true;
        }
        /// <summary>
        /// Parses the log info reply into stored count, start date and time, interval and planned
        /// count, then derives the expected end, elapsed and remaining time and refreshes the
        /// logger page.
        /// </summary>
        private async Task GetLoggerInfoAndUpdate()
        {
            if (!bLoggerAvailable)
                return;

            // Logger Response = b'l:0000/d:-1/-1/-1/t:-1/-1/-1/i:-1/-1/-1/b:10000/'
            // new receive
            //L:c=107/D:d=-1/-1-1/T:t=-1/-1/-1/I:i=-1/-1-1/B:b=10000 \r\n'

            string sRead = await WriteReadLoggerCharacteristic(LOGGERCMD.GETCURRENTLOGINFO);
            if ((sRead == "") || (sRead == "Error"))
            {
                if (bConnectedAndReady)
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
            }
            else if (sRead == "Timeout")
            {
            }
            else if (sRead.Contains(" "))
            {
                string[] sLoggerData = sRead.Split(' ');
                if (sLoggerData != null)
                {
                    // Exactly six space-separated fields are required; any other count returns and
                    // leaves every logger value unchanged.
                    if (sLoggerData.Length != 6)
                        return;

                    // Strips the "L:" tag and clamps a negative count to 0, so an unset device
                    // count becomes 0 and no download is offered.
                    _iAvailableLogCurrentLogCount = Convert.ToInt32(sLoggerData[0].Replace("L:", ""));
                    if (_iAvailableLogCurrentLogCount < 0)
                        _iAvailableLogCurrentLogCount = 0;

                    string sDate = sLoggerData[1].Replace("D:", "");
                    // A "-1" or "00" anywhere in the date means it is unset, and a fixed fallback
                    // date is used instead so that ParseExact below still succeeds.
                    if ((sDate.Contains("-1")) || (sDate.Contains("00")))
                        sDate = "1999/01/01";

                    // The time field has its slashes turned into colons, so "T:14/05/09" becomes
                    // "14:05:09". Any "-1" falls back to midnight.
                    string sTime = sLoggerData[2].Replace("T:", "").Replace("/", ":");
                    if (sTime.Contains("-1"))
                        sTime = "00:00:00";

                    string sInterval = sLoggerData[3].Replace("I:", "").Replace("/", ":");
                    // An unset or all-zero interval falls back to 5 seconds, so the end time and
                    // sample stamps do not collapse onto the start.
                    if ((sInterval.Contains("-1")) || (sInterval.Contains("00:00:00")))
                        sInterval = "00:00:05";

                    // Planned log count with its "B:" tag removed; negatives are clamped to 0.
                    _iAvailableLogNumberofLogsWanted = Convert.ToInt32(sLoggerData[4].Replace("B:", ""));
                    if (_iAvailableLogNumberofLogsWanted < 0)
                        _iAvailableLogNumberofLogsWanted = 0;


                    // Parsed with the invariant culture, so a field such as "I:00/01/30" becomes
                    // "00:01:30", that is 90 seconds.
                    _timeSpanAvailableLogLogInterval = TimeSpan.Parse(sInterval, CultureInfo.InvariantCulture);

                    string sDateTime = sDate + " " + sTime;
                    // Date and time are joined and parsed with the fixed pattern yyyy/MM/dd
                    // HH:mm:ss, so the date must use slashes and the time colons.
                    _dtAvailableLogStartDateTime = DateTime.ParseExact(sDateTime, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);

                    if (_iAvailableLogCurrentLogCount > 0)
                        bLogDataAvailableForDownload = true;
                    else
                        bLogDataAvailableForDownload = false;

                    // Work out finish time dtAvailableLogEndDateTime = dtAvailableLogStartDateTime + timeSpanAvailableLogLogInterval;
                    _dtAvailableLogEndDateTime = _dtAvailableLogStartDateTime
                                    + TimeSpan.FromTicks((_timeSpanAvailableLogLogInterval.Ticks * _iAvailableLogNumberofLogsWanted));

                    // Expected end is start + interval × planned count; 5 s × 720 gives one hour
                    // after the start. Elapsed and remaining time use the phone clock, so
                    // remaining time goes negative once the end has passed.
                    DateTime dtNow = DateTime.Now;
                    dtLoggingElaspedTime = dtNow - _dtAvailableLogStartDateTime;
                    dtLoggingTimeLeft = _dtAvailableLogEndDateTime - dtNow;

                    UpdateLoggerPageData();
                }

            }
        }
        /// <summary>
        /// Streams the whole log. After the start command it waits up to 5 s per notification,
        /// parses "index:value" pairs, checks that indices run in order from 0, and adds one
        /// time-stamped sub-reading per pair until the reported count is reached. Every exit sends
        /// the stop command and hides the progress dialog.
        /// </summary>
        private async Task<GETLOGRETURNCODE> GetLoggerDataAndUpdate()
        {
            if (!bLoggerAvailable)
                return GETLOGRETURNCODE.LOGGER_NOT_AVAILABLE;

            if (!bLogDataAvailableForDownload)
                return GETLOGRETURNCODE.NOT_DATA_AVAILABLE_ERROR;



            // Cancel on the progress dialog only sets this token. The loop sees it at the top of
            // its next pass, after the current wait has finished.
            var tokenSource = new CancellationTokenSource();
            ProgressDialogConfig progressConfig = new ProgressDialogConfig
            {
                Title = "Downloading Logged Data",
                CancelText = "Cancel",
                IsDeterministic = true,
                OnCancel = tokenSource.Cancel
            };

            progressDialog = _userDialogs.Progress(progressConfig);
            if (progressDialog != null)
                progressDialog.Show();

            GETLOGRETURNCODE enumRetCode = GETLOGRETURNCODE.ERROR;

            int iPercentageComplete = 0;

            int iCurrentReadLogCount = 0;
            int iLogIndex = 0;
            double dCO2ReadingPPM = 0;
            string[] sReadings = null;
            // Every sample stamp is derived from the device's start time plus the interval; the
            // stamps are not read from the device.
            DateTime dtSubReadingTakenDateTime = _dtAvailableLogStartDateTime;

            // 1) First lets send the command to the device to start Readings...
            bool bSent = await WriteLoggerCharacteristic(LOGGERCMD.GETALLLOGGEDDATASTART.Description());
            // The start command is written directly rather than through
            // WriteReadLoggerCharacteristic, so the first reply is picked up by the loop below,
            // which skips OK acknowledgements.
            if (!bSent)
                enumRetCode = GETLOGRETURNCODE.SEND_ERROR;

            // Each pass handles one notification, and one notification can hold many readings.
            while (bSent)
            {
                if (tokenSource.Token.IsCancellationRequested)
                {
                    enumRetCode = GETLOGRETURNCODE.CANCELLED;
                    break;
                }

                try
                {
                    // 2) Now Wait for a read back...
                    string sRead = await LoggerReadBackTask.WaitAsync(5000);

                    // Reset right after each wait, so the next wait blocks until a new
                    // notification arrives instead of returning this one again.
                    LoggerReadBackTask.Reset();

                    // Each Read = :
                    // New style Logger Response = 'b0:6.36 1:6.38 2:6.30 3:6.39 4:6.43 5:6.48 6:6.55 7:6.63 8:6.72 9:6.67 a:6.69 b:6.75 c:6.48 d:6.48 \r\n'
                    // or Old..
                    // 00:24.3 \r\n'

                    if ((sRead.Contains("OK")) || (sRead.Contains("ok")))
                        continue;

                    // Empty text or "Error" ends the download with ERROR, and the "Timeout" text
                    // ends it with TIMEOUT_ERROR.
                    if (string.IsNullOrEmpty(sRead) || (sRead.Contains("Error")))
                    {
                        enumRetCode = GETLOGRETURNCODE.ERROR;
                        break;
                    }
                    else if (sRead.Contains("Timeout"))
                    {
                        enumRetCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                        break;
                    }

                    // Trimmed so the trailing space and line ending do not become an empty last
                    // field; "0:6.36 1:6.38 \r\n" yields exactly two readings.
                    sRead = sRead.Trim();
                    bool bWeHaveReadingsToProcess = false;
                    // A space marks a batch of readings, and text with only a colon is treated as
                    // a single reading. Anything else ends the download with EXTRACT_ERROR.
                    if (sRead.Contains(" "))
                    {
                        sReadings = sRead.Split(' ');
                        bWeHaveReadingsToProcess = true;
                    }
                    else if (sRead.Contains(":"))
                    {
                        sReadings = new string[1];
                        sReadings[0] = sRead;
                        bWeHaveReadingsToProcess = true;
                    }

                    if (bWeHaveReadingsToProcess && sReadings != null)
                    {
                        foreach (string sReading in sReadings)
                        {

                            // extract my reading...
                            if ((string.IsNullOrEmpty(sReading) == false) && (sReading.Contains(":")))
                            {
                                string[] sIndividualItems = sReading.Split(':');
                                if (sIndividualItems != null)
                                {

                                    // Each reading must be exactly one "index:value" pair with
                                    // both parts non-empty; otherwise the batch stops with
                                    // EXTRACT_ERROR.
                                    if ((sIndividualItems.Length != 2) || string.IsNullOrEmpty(sIndividualItems[0]) || string.IsNullOrEmpty(sIndividualItems[1]))
                                    {
                                        enumRetCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                        break;
                                    }

                                    // The index is parsed as a decimal integer and the value with
                                    // the invariant culture, so "3:6.39" gives index 3 and value
                                    // 6.39.
                                    iLogIndex = Convert.ToInt32(sIndividualItems[0]);
                                    dCO2ReadingPPM = Convert.ToDouble(sIndividualItems[1], CultureInfo.InvariantCulture);
                                    // The index must equal the running count from 0, so a dropped
                                    // or repeated reading aborts the download instead of shifting
                                    // every later timestamp.
                                    if (iCurrentReadLogCount != iLogIndex)
                                    {
                                        enumRetCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                        break;
                                    }


                                    SubReadingModel currentSubReading = new SubReadingModel();
                                    currentSubReading.guidItemID = Guid.NewGuid();
                                    // The stamp advances before it is assigned: with a 10:00:00
                                    // start and a 5 s interval, sample 0 is stamped 10:00:05 and
                                    // sample 1 10:00:10.
                                    dtSubReadingTakenDateTime = dtSubReadingTakenDateTime + _timeSpanAvailableLogLogInterval;
                                    currentSubReading.dtDateTimeReadingTaken = dtSubReadingTakenDateTime;
                                    currentSubReading.dCO2ReadingPPM = dCO2ReadingPPM;
                                    currentReading.subReadings.Add(currentSubReading);

                                    ++iCurrentReadLogCount;

                                    // Work out Percentage Complete
                                    iPercentageComplete = (int)((((double)iCurrentReadLogCount) / (_iAvailableLogCurrentLogCount)) * 100);
                                    // Percentage is read count over stored count × 100, truncated;
                                    // 37 of 120 gives 30.8, shown as 30.
                                    if ((progressDialog != null) && progressDialog.IsShowing)
                                        progressDialog.PercentComplete = iPercentageComplete;


                                    // 3) Check if we have some more loring to recover..
                                    if (iCurrentReadLogCount >= _iAvailableLogCurrentLogCount)
                                    {
                                        // Reaching the stored count completes the download, even
                                        // if the batch holds more pairs after it.
                                        enumRetCode = GETLOGRETURNCODE.COMPLETED;
                                        break;
                                    }
                                }
                                else
                                {
                                    enumRetCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                    break;
                                }
                            }
                            else
                            {
                                enumRetCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                break;
                            }
                        }

                        // The inner breaks only leave the foreach. Any code other than ERROR,
                        // which means COMPLETED or EXTRACT_ERROR, also leaves the while loop.
                        // ERROR is still the starting value after a fully processed batch, so the
                        // loop waits for the next notification.
                        if (enumRetCode != GETLOGRETURNCODE.ERROR)
                            break;

                        continue;
                    }
                    else
                    {
                        enumRetCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                        break;
                    }
                }
                catch (TimeoutException ex)
                {
                    _ = ex;
                    // A wait that throws TimeoutException or TaskCanceledException counts as a
                    // timeout. Any other exception, including a number that fails to parse, counts
                    // as an extraction error.
                    enumRetCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                    break;
                }
                catch (TaskCanceledException ex)
                {
                    _ = ex;
                    enumRetCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                    break;
                }
                catch (Exception ex)
                {
                    _ = ex;
                    enumRetCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                    break;
                }

            }

            // Sent on every exit, including cancel and errors. Its reply goes through the normal
            // write-then-wait path.
            await SendLoggerCommand(LOGGERCMD.GETALLLOGGEDDATASTOP);

            if ((progressDialog != null) && progressDialog.IsShowing)
                progressDialog.Hide();

            return enumRetCode;
        }


        /// <summary>
        /// Builds the command text from the enum's Description, adding a slash-separated parameter
        /// ending in "/ \r\n" for the four SET commands. It writes the command and waits up to
        /// aiTimeoutmS for the next logger notification. It returns that text, "Timeout" if the
        /// wait is cancelled, or "Error" if the write failed; callers test for those strings.
        /// </summary>
        private async Task<string> WriteReadLoggerCharacteristic(LOGGERCMD loggerCMD, int aiTimeoutmS = 5000)
        {
            string sReturnValue;
            string sCommand = "";
            string sParam = "";

            // Response May add space + extra data when multiple readings are present...
            sCommand = loggerCMD.Description();

            if (loggerCMD == LOGGERCMD.SETCURRENTDATE)
            {
                // Write Current Date to Logger
                sParam = System.DateTime.Now.ToString("yyyy:MM:dd", CultureInfo.InvariantCulture);
                // The date is formatted with colons under the invariant culture, and the colons
                // are then swapped for slashes, giving year/month/day/ followed by a space and
                // CRLF.
                sParam = sParam.Replace(":", "/") + "/" + " \r\n";
                sCommand += sParam;
            }
            else if (loggerCMD == LOGGERCMD.SETCURRENTTIME)
            {
                // Write Current Time to Logger
                sParam = System.DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                sParam = sParam.Replace(":", "/") + "/" + " \r\n";
                sCommand += sParam;
            }
            else if (loggerCMD == LOGGERCMD.SETINTERVAL)
            {
                // 'hh/mm/ss/'

                // Write Interval, Take a log every.....
                sParam = String.Format("{0}/{1}/{2}", timeSpanSelectedLogInterval.Hours, timeSpanSelectedLogInterval.Minutes, timeSpanSelectedLogInterval.Seconds);
                // An interval of 2 min 30 s goes out as "0/2/30/ \r\n" after the command text;
                // hours come from the TimeSpan itself.
                sParam += "/" + " \r\n";  // For SP1000 It will ignore anything after seconds, No longer need "/000"
                sCommand += sParam;
            }
            else if (loggerCMD == LOGGERCMD.SETENDLOGINDEX)
            {
                // Write end Index...
                sParam = _iCalculatedNumberofLogsWanted.ToString();
                // The count computed by CheckLoggerSettingsAreValid; 720 goes out as "720/ \r\n".
                sParam += "/" + " \r\n";
                sCommand += sParam;
            }


            bool bWriteOK = await WriteLoggerCharacteristic(sCommand);
            if (bWriteOK)
            {
                try
                {
                    // The reply is whatever logger notification arrives next. The event is reset
                    // so that a later call waits for its own reply.
                    sReturnValue = await LoggerReadBackTask.WaitAsync(aiTimeoutmS);
                    LoggerReadBackTask.Reset();
                    return sReturnValue;
                }
                catch (TaskCanceledException)
                {
                    sReturnValue = "Timeout";
                }
            }
            else
            {
                sReturnValue = "Error";
            }
            return sReturnValue;
        }
        #endregion

        #region Private Logger Popup
        /// <summary>
        /// Shows at most one alert at a time through the shared AlertPageVM; while one is visible,
        /// the message is dropped. The title follows sLoggerTitle, so it reads Logging or Logger.
        /// </summary>
        public async Task LoggerPopup(string sMessage, Color clrBackColor)
        {
            if (!App.VMLocator.AlertPageVM.bVisible)
            {
                App.VMLocator.AlertPageVM.bVisible = true;

                AlertPage PopupPage = new AlertPage();

                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.OKMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(sLoggerTitle);
                App.VMLocator.AlertPageVM.SetMessageText(sMessage);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(clrBackColor);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                await PopupNavigation.Instance.PushAsync(PopupPage);
            }
        }
        #endregion

        #endregion

        #endregion

        #region Public RelayCommands & Tasks

        /// <summary>
        /// Replacing the registration before Cleanup means the next resolve creates a new instance,
        /// with no characteristics, timers or device carried over from this one.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            // Unregister and reregister the Cached Reading View Model..
            // This fixed the issue with IF we go back to connect page then it found an old connected device hense crashed..
            SimpleIoc.Default.Unregister<SP1000ReadingViewModel>();
            SimpleIoc.Default.Register<SP1000ReadingViewModel>();


            Cleanup();

        }

        #endregion




        #region liveCO2Page, ambientCO2Page
        /// <summary>
        /// Tab pages. InitialiseTabbedPages creates them, and UpdateTabbedPages adds them to or
        /// removes them from tabbedPages.
        /// </summary>
        public DorviRen.Pages.SP1000LiveCO2ContentPage liveCO2Page;
        public DorviRen.Pages.SP1000AmbientCO2ContentPage ambientCO2Page;
        public DorviRen.Pages.SP1000LoggerContentPage loggerPage;
        public TabbedPage tabbedPages;

        #endregion

        /// <summary>
        /// Timers are created stopped and are started only once updates are running. Two messenger
        /// registrations drive the session: a DeviceListItemModel message begins one, and the
        /// string "ClearCurrentReadingAndRestartUpdatesAndTimers" restarts notifications and timers
        /// when the selected type is SP1000.
        /// </summary>
        public SP1000ReadingViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs)
            : base(adapter)
        {
            // Due time and period of -1 mean no callback fires until a Start method calls Change.
            checkForDisconnectTimer = new System.Threading.Timer(new System.Threading.TimerCallback(CheckForDisconnectTimerCallback), null, -1, -1);
            pageRefreshTimer = new System.Threading.Timer(new System.Threading.TimerCallback(PageRefreshTimerCallback), null, -1, -1);
            loggerGetInfoAndUpdatePageTimer = new System.Threading.Timer(new System.Threading.TimerCallback(loggerGetInfoAndUpdatePageTimerCallback), null, -1, -1);

            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;
            _bluetoothLe = bluetoothLe;
            // Adapter events are subscribed once per instance; reconnects reuse the same handlers.
            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            Messenger.Default.Register<DeviceListItemModel>(this,
            (selectedDevice) =>
            {
                InitialiseForFirstRunAndConnectToDevice(selectedDevice);
            });

            Messenger.Default.Register<String>(this, (message) =>
            {
                if ((App.SelectedDeviceType == DEVICETYPE.SP1000) && (message == "ClearCurrentReadingAndRestartUpdatesAndTimers"))
                {
                    currentReading.ClearDetails();

                    // Runs on the thread pool so that the messenger callback returns at once.
                    Task.Run(async () =>
                    {
                        await StartUpdatesAndTimersAsync();
                    });
                }
            });
        }

        #region BaseViewModel overide +  Inisialise First PAge

        /// <summary>
        /// Ignored unless App.SelectedDeviceType is SP1000. Clears the previous session first, then
        /// either connects or, when already connected, starts service discovery without awaiting
        /// it.
        /// </summary>
        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType == DEVICETYPE.SP1000)
            {
                ClearDataReadyForNextDevice();
                _selectedDevice = selectedDevice;

                currentReading.sReferenceID = "";

                RefreshPage();

                App.SelectedReadingType = READINGTYPE.LIVECO2;

                if (!selectedDevice.IsConnected)
                    ConnectToDevice(selectedDevice);
                else
                    _ = GetServicesAndCharacteristics(selectedDevice);

            }
        }

        /// <summary>
        /// Resets every per-device value: readings, test state, characteristics and all three
        /// timers, so nothing from the previous device is shown or polled. The countdown goes back
        /// to the length in settings.
        /// </summary>
        private void ClearDataReadyForNextDevice()
        {
            // Clear Everything Ready for Next Device....
            currentReading.ClearDetails();
            bConnectedAndReady = false;

            sCO2CharacteristicReading = "";
            _dCO2ReadingPPM = Double.NegativeInfinity;
            _dTotalMinAmbientCO2ReadingPPM = Double.NegativeInfinity;
            _dTotalMaxAmbientCO2ReadingPPM = Double.NegativeInfinity;
            _dTotalAverageAmbientCO2ReadingPPM = Double.NegativeInfinity;
            _bTestRunning = false;
            _bStopTest = false;


            RaisePropertyChanged("iAmbientCO2TimerMins");
            iCurrentCountdownTimerSecs = iAmbientCO2TimerMins * 60;
            RaisePropertyChanged("sCountDownTimerText");


            // Or they will just keep adding to the list each time youselect this device....
            Service = null;
            BatteryService = null;
            DeviceService = null;
            co2readingCharacteristic = null;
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
            liveCO2Page = new SP1000LiveCO2ContentPage();
            tabbedPages.Children.Add(liveCO2Page);

            ambientCO2Page = new SP1000AmbientCO2ContentPage();
            tabbedPages.Children.Add(ambientCO2Page);

            //Logger tab should be created only if the firmware is logger enabled.
            //Since we have to check this after connecting to the device, tab is created in below method.
            //Loger tab always has to exist to update its logger data.
            loggerPage = new SP1000LoggerContentPage();
        }

        /// <summary>
        /// Tabs follow the test state. A running test removes the live and logger tabs; otherwise
        /// the live tab returns at index 0 and, with logger support, the logger tab at index 2,
        /// after the ambient tab.
        /// </summary>
        public void UpdateTabbedPages()
        {
            if (tabbedPages == null)
                return;


            if (_bTestRunning)
            {
                if (liveCO2Page != null && tabbedPages.Children.Contains(liveCO2Page))
                    tabbedPages.Children.Remove(liveCO2Page);
                if (loggerPage != null && tabbedPages.Children.Contains(loggerPage))
                    tabbedPages.Children.Remove(loggerPage);
            }
            else
            {
                if (liveCO2Page != null && !tabbedPages.Children.Contains(liveCO2Page))
                    tabbedPages.Children.Insert(index: 0, item: liveCO2Page);
                if (bLoggerAvailable && loggerPage != null && !tabbedPages.Children.Contains(loggerPage))
                    tabbedPages.Children.Insert(index: 2, item: loggerPage);
            }
        }
        /// <summary>
        /// Leaving the logger tab stops its polling, and entering it starts polling, which only
        /// runs while bLoggerRunning. The selected reading type decides what RefreshPage updates
        /// and which report ShowReportPage builds.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            if (currentPage is SP1000LiveCO2ContentPage)
            {
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                    StoploggerGetInfoAndUpdatePageTimer();

                App.SelectedReadingType = READINGTYPE.LIVECO2;
            }
            else if (currentPage is SP1000AmbientCO2ContentPage)
            {
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                    StoploggerGetInfoAndUpdatePageTimer();

                App.SelectedReadingType = READINGTYPE.AMBIENTCO2;
            }
            else if (currentPage is SP1000LoggerContentPage)
            {
                App.SelectedReadingType = READINGTYPE.LOGGER;
                StartloggerGetInfoAndUpdatePageTimer();
            }

            RefreshPage();

        }
        #endregion

        #region BLE Connect

        /// <summary>
        /// async void, so callers continue at once and failures are handled inside. Every other
        /// connected device is disconnected first, leaving only the selected one.
        /// </summary>
        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            // Disconnect all other connected devices before we connect...
            foreach (IDevice connectedDevice in Adapter.ConnectedDevices)
            {
                await Adapter.DisconnectDeviceAsync(connectedDevice);
            }

            // On a false result ConnectDeviceAsync has already gone back.
            if (await ConnectDeviceAsync(_selectedDevice, false))
                await GetServicesAndCharacteristics(_selectedDevice);
        }

        /// <summary>
        /// With showPrompt false, as called from ConnectToDevice, no confirmation is shown. Any
        /// exception from the connect, including the one from Cancel on the progress dialog, shows
        /// an alert and goes back. On success the dialog stays open until the first page refresh
        /// after updates start.
        /// </summary>
        private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
                return true;

            if ((showPrompt) && (!await _userDialogs.ConfirmAsync("Connect to device '" + device.sName + "'?")))
            {
                // Cancelled...
                DisconnectAndGoBackXPages(1);
                return false;
            }

            try
            {
                var cancellationTokenSource = new CancellationTokenSource();
                ProgressDialogConfig progressConfig = new ProgressDialogConfig
                {
                    Title = "Connecting to '" + device.sName + " " + device.sSN + "'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cancellationTokenSource.Cancel
                };
                progressDialog = _userDialogs.Progress(progressConfig);
                if (progressDialog != null)
                    progressDialog.Show();


                // Cancel on the progress dialog cancels this token, and the resulting exception
                // goes to the catch below.
                await Adapter.ConnectToDeviceAsync(device.Device, default(Plugin.BLE.Abstractions.ConnectParameters), cancellationTokenSource.Token);
                return true;
            }
            catch (Exception ex)
            {
                _ = ex;
                if ((progressDialog != null) && progressDialog.IsShowing)
                    progressDialog.Hide();
                // ... could not connect to device
                await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nReturning to Scan Screen");
                DisconnectAndGoBackXPages(1);
                return false;
            }
            finally
            {
                // Update the item
                device.Update();
            }
        }

        /// <summary>
        /// Finds the four services, then each required characteristic, stopping at the first
        /// missing one with an alert and a return to the previous page. Battery and device info are
        /// read before StartUpdatesAndTimersAsync; logger status and info are read after it,
        /// because logger replies only arrive once logger notifications have started.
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

                    LoggerService = await device.Device.GetServiceAsync(loggerserviceUUID);
                }
                catch (Exception ex)
                {
                    _ = ex;
                    DisconnectAndGoBackXPages(1);
                    return;
                }


                try
                {
                    // Get Characteristics
                    co2readingCharacteristic = await Service.GetCharacteristicAsync(co2readingUUID);
                    if (co2readingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: CO2");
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


                    // The logger characteristic is required on every device, because this lookup
                    // happens before the firmware string shows whether logging is supported.
                    loggerCharacteristic = await LoggerService.GetCharacteristicAsync(loggerUUID);
                    if (loggerCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Logger");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }




                }
                catch (Exception ex)
                {
                    _ = ex;

                    DisconnectAndGoBackXPages(1);

                    return;
                }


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
                catch (Exception ex)
                {
                    _ = ex;
                    DisconnectAndGoBackXPages(1);
                    return;
                }
            }


            catch (Exception ex)
            {
                _ = ex;
                try
                {
                    await _userDialogs.AlertAsync("Sorry, Bluetooth Communication Problem With Selected Device");
                    DisconnectAndGoBackXPages(1);
                }
                catch
                {
                    DisconnectAndGoBackXPages(1);
                }
            }
        }


        #endregion

        #region Exit onDeviceConnectionLost DisconnectAndGoBackXPages, onDeviceDisconnected, DisconnectDevice, ConnectDevice 

        /// <summary>
        /// DisconnectAndGoBackXPages
        /// </summary>
        /// <param name="iNumberofPages"></param>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            // Teardown used by every failure and exit path. It stops notifications and timers,
            // disconnects if still connected, hides both dialogs, optionally queues the reminder
            // popup on the UI thread, then goes back iNumberofPages pages without awaiting the
            // navigation.
            _userDialogs.ShowLoading("Please wait");

            await StopUpdatesAndTimersAsync();

            bConnectedAndReady = false;

            if (_selectedDevice.IsConnected)
                await DisconnectDevice(_selectedDevice);

            _userDialogs.HideLoading();
            if ((progressDialog != null) && progressDialog.IsShowing)
                progressDialog.Hide();

            // The reminder appears only when it is enabled in settings and no other alert is on
            // screen.
            if ((App.SettingsData.iReminderMessages == SHOWHIDE.SHOW) && (!App.VMLocator.AlertPageVM.bVisible))
            {
                App.VMLocator.AlertPageVM.bVisible = true;

                AlertPage PopupPage = new AlertPage();

                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(PopupPage, true);
                });
            }

            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        /// <summary>
        /// Also called by the watchdog. It does nothing once the watchdog has been stopped, so
        /// disconnects started by the app do not prompt. Yes reconnects without a second
        /// confirmation; No tears down and goes back.
        /// </summary>
        private async void OnDeviceConnectionLost(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceErrorEventArgs e)
        {

            if (!_checkForDisconnectTimerRunning)
                return;

            if (await _userDialogs.ConfirmAsync("Connection has been lost would you like to reconnect to device:\r\n\r\n'" + _selectedDevice.sName + " " + _selectedDevice.sSN + "'?", "", "Yes", "No"))
                ConnectToDevice(_selectedDevice);
            else
                DisconnectAndGoBackXPages(1);

        }

        /// <summary>
        /// Only hides any loading indicator; handling of a lost connection lives in
        /// OnDeviceConnectionLost.
        /// </summary>
        private void OnDeviceDisconnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// DisconnectDevice
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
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
        #endregion

        #region Start/Stop Updates and Timers, StartCheckForDisconnectTimer, CheckForDisconnectTimerCallback, StartPageRefreshTimer, PageRefreshTimerCallback
        /// <summary>
        /// Subscribes to CO2 and then logger notifications, each with up to four attempts 100 ms
        /// apart (a first try plus three retries). The handler is removed before each retry so
        /// repeats do not stack it. After both succeed it marks the session ready, starts the
        /// watchdog, refreshes once and starts the page timer.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {

            if (_selectedDevice == null)
                return;

            int iRetryCount = 0;

            iRetryCount = 0;
            while (true)
            {
                bool bError = false;
                try
                {
                    // Connect Notification Events
                    if (co2readingCharacteristic != null)
                    {
                        co2readingCharacteristic.ValueUpdated += co2readingCharacteristicOnValueUpdated;
                        await co2readingCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }

                if (bError)
                {
                    if (co2readingCharacteristic != null)
                        co2readingCharacteristic.ValueUpdated -= co2readingCharacteristicOnValueUpdated;

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                    break;
            }


            iRetryCount = 0;
            while (true)
            {
                bool bError = false;
                try
                {
                    // Connect Notification Events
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
                        loggerCharacteristic.ValueUpdated -= loggerCharacteristicOnValueUpdated;

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                    break;
            }

            // Set only after both subscriptions succeed, which enables the report and test
            // buttons.
            bConnectedAndReady = true;

            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bTestButtonEnabled");

            // To turn on - disconnect when loss of signal...
            StartCheckForDisconnectTimer();

            await RefreshPage();

            _bHideProgressCursorAfterPageRefresh = true;
            StartPageRefreshTimer();
        }



        #region checkForDisconnectTimer definition and callback
        /// <summary>
        /// Marks readings as updated so that the first tick, which fires at once, re-arms instead
        /// of disconnecting.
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
            checkForDisconnectTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);   // Stop..
        }

        System.Threading.Timer checkForDisconnectTimer;

        /// <summary>
        /// Runs on a timer thread and moves to the UI thread, where the flags are read. Each
        /// healthy tick re-arms the timer once for 2000 ms, so a tick with no notification since
        /// the last one disconnects and reports the loss. A device that is not connected ends the
        /// chain without re-arming.
        /// </summary>
        public void CheckForDisconnectTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // 1) Shutdown timer first incase we hang..
                if (!_checkForDisconnectTimerRunning)
                    return;


                if (!(_selectedDevice?.IsConnected ?? false))
                    return;


                if (_bReadingsUpdated)
                {
                    _bReadingsUpdated = false;
                    checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, System.Threading.Timeout.Infinite);  // Restart as were still connected...
                }
                else
                {
                    // YES is connected but no luck sending or receiving any messages...
                    // So Disconnect and send Connection Lost Message....

                    DisconnectAndSendConnectionLost();
                }

            });
        }

        /// <summary>
        /// Disconnects first, then reuses OnDeviceConnectionLost so the user gets the same
        /// reconnect prompt as for a lost link.
        /// </summary>
        private async void DisconnectAndSendConnectionLost()
        {
            if (_selectedDevice.IsConnected)
                await DisconnectDevice(_selectedDevice);

            OnDeviceConnectionLost(this, new Plugin.BLE.Abstractions.EventArgs.DeviceErrorEventArgs { Device = _selectedDevice.Device });
        }
        #endregion

        #region pageRefreshTimer definition and callback
        private void StartPageRefreshTimer()
        {
            _pageRefreshTimerRunning = true;
            pageRefreshTimer.Change(0, System.Threading.Timeout.Infinite);
        }
        private void StopPageRefreshTimer()
        {
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);   // Stop..
        }

        System.Threading.Timer pageRefreshTimer;


        /// <summary>
        /// Re-arms only after RefreshPage completes, so a slow battery read delays the next tick
        /// rather than overlapping it. A stop or a disconnected device ends the chain.
        /// </summary>
        public void PageRefreshTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // 1) Shutdown timer first incase we hang..
                if (!_pageRefreshTimerRunning)
                    return;


                if (!(_selectedDevice?.IsConnected ?? false))
                    return;

                await RefreshPage();

                if (_bHideProgressCursorAfterPageRefresh)
                {
                    _bHideProgressCursorAfterPageRefresh = false;
                    if ((progressDialog != null) && progressDialog.IsShowing)
                        progressDialog.Hide();
                }



                pageRefreshTimer.Change(_pageRefreshmS, System.Threading.Timeout.Infinite);  // Restart as were still connected...

            });
        }
        #endregion

        #region loggerGetInfoAndUpdatePageTimer definition and callback
        /// <summary>
        /// Starts polling only while logging. The callback re-arms after each round while
        /// bLoggerRunning stays true, so a logSTOP status reply ends the polling.
        /// </summary>
        private void StartloggerGetInfoAndUpdatePageTimer()
        {
            if (bLoggerRunning)
            {
                _loggerGetInfoAndUpdatePageTimerRunning = true;
                loggerGetInfoAndUpdatePageTimer.Change(0, System.Threading.Timeout.Infinite);
            }
        }
        private void StoploggerGetInfoAndUpdatePageTimer()
        {
            _loggerGetInfoAndUpdatePageTimerRunning = false;
            loggerGetInfoAndUpdatePageTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);   // Stop..
        }

        System.Threading.Timer loggerGetInfoAndUpdatePageTimer;

        /// <summary>
        /// Info is read before status in each round. Both go through the write-then-wait logger
        /// path and the shared semaphore.
        /// </summary>
        public void loggerGetInfoAndUpdatePageTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // 1) Shutdown timer first incase we hang..
                if (!_loggerGetInfoAndUpdatePageTimerRunning)
                    return;


                if (!(_selectedDevice?.IsConnected ?? false))
                    return;

                await GetLoggerInfoAndUpdate();

                await GetLoggerStatusAndUpdate();

                if (bLoggerRunning)
                    loggerGetInfoAndUpdatePageTimer.Change(_loggerGetInfoAndUpdatePagemS, System.Threading.Timeout.Infinite);  // Restart as were still connected...

            });
        }
        #endregion

        #region StopUpdatesAndTimers



        /// <summary>
        /// Stops the timers and clears readiness before unhooking the handlers, then stops
        /// notifications on the device only if it is still connected. Exceptions from stopping are
        /// discarded so teardown continues.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            StopPageRefreshTimer();

            StopCheckForDisconnectTimer();

            bConnectedAndReady = false;

            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bTestButtonEnabled");

            if (co2readingCharacteristic != null)
                co2readingCharacteristic.ValueUpdated -= co2readingCharacteristicOnValueUpdated;

            if (loggerCharacteristic != null)
                loggerCharacteristic.ValueUpdated -= loggerCharacteristicOnValueUpdated;


            if (!_selectedDevice.IsConnected)
                return;

            try
            {
                if (co2readingCharacteristic != null)
                    await co2readingCharacteristic.StopUpdatesAsync();

                if (loggerCharacteristic != null)
                    await loggerCharacteristic.StopUpdatesAsync();
            }
            catch (Exception ex)
            {
                _ = ex;
            }
        }
        #endregion

        #region OnValueUpdated
        /// <summary>
        /// Stores the text and sets the watchdog flag; parsing happens later, when the bound
        /// getters run during a page refresh.
        /// </summary>
        void co2readingCharacteristicOnValueUpdated(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            // Set on every reading, If we dont see any readings after 2 seconds, were going to disconnect and return to connect page...
            _bReadingsUpdated = true;

            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sCO2CharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sCO2CharacteristicReading = "";
            }
            catch
            {
                sCO2CharacteristicReading = "";
            }
        }

        /// <summary>
        /// Every logger notification, including OK acknowledgements and data batches, is passed to
        /// LoggerReadBackTask for whichever wait is pending. A failed read passes an empty string,
        /// which the waiters treat as an error.
        /// </summary>
        void loggerCharacteristicOnValueUpdated(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            // Set on every reading, If we dont see any readings after 2 seconds, were going to disconnect and return to connect page...
            _bReadingsUpdated = true;

            string sVal = "";
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sVal = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sVal = "";
            }
            catch
            {
                sVal = "";
            }


            if (LoggerReadBackTask != null)
                LoggerReadBackTask.Set(sVal);
        }
        #endregion

        #endregion

        #region Private member variables - StartStopTest

        /// <summary>
        /// _bStopTest marks a cancelled test for the countdown text and the tick. _iCountdownTimer
        /// numbers each test so that callbacks from an older Device.StartTimer stop themselves.
        /// </summary>
        private bool _bTestRunning = false;
        private bool _bStopTest = false;
        private int _iCountdownTimer = 0;
        #endregion

        #region Private member variables - LoggerSettings
        /// <summary>
        /// Parsed from the device's info reply and used for sample stamps, the expected end and the
        /// logger report.
        /// </summary>
        private DateTime _dtAvailableLogStartDateTime;
        private DateTime _dtAvailableLogEndDateTime;

        public int _iAvailableLogCurrentLogCount;
        public int _iAvailableLogNumberofLogsWanted;
        #endregion



        #region Public RelayCommands

        #region Back Button
        public override void OnBackButtonClicked()
        {
            // Call base function
            base.OnBackButtonClicked();

            CheckUserForExitAndExit();
        }

        /// <summary>
        /// Leaving during a test needs confirmation, and declining keeps both the page and the
        /// test. Confirming sets _bStopTest so the countdown tick ends on its next run.
        /// </summary>
        private async void CheckUserForExitAndExit()
        {
            if (_bTestRunning)
            {
                if (await _userDialogs.ConfirmAsync("Are you sure?", "Cancel Test", "Yes", "No"))
                {
                    _bTestRunning = false;
                    _bStopTest = true;
                    DisconnectAndGoBackXPages(1);
                }
            }
            else
            {
                DisconnectAndGoBackXPages(1);
            }
        }

        #endregion

        #region OnStartStopTestButtonClicked
        public RelayCommand OnStartStopTestButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await StartOrStopTest();
                });
            }
        }

        /// <summary>
        /// Start resets the statistics and starts a once-per-second tick. Stop asks first and only
        /// sets flags, so the tick notices on its next run and ends. The label is raised at the end
        /// on both paths.
        /// </summary>
        public async Task StartOrStopTest()
        {
            if (!bTestButtonEnabled)
                return;

            // Start Test....
            if (!_bTestRunning)
            {
                _bTestRunning = true;
                _bStopTest = false;

                RaisePropertyChanged("sStartStopTestButtonLabel");

                UpdateTabbedPages();

                await CountdownTimer();
            }
            else
            {
                if (await _userDialogs.ConfirmAsync("Are you sure?", "Cancel Test", "Yes", "No"))
                {
                    _bTestRunning = false;
                    _bStopTest = true;

                    UpdateTabbedPages();
                }
            }

            RaisePropertyChanged("sStartStopTestButtonLabel");
        }

        /// <summary>
        /// Resets the countdown and statistics, then starts a one-second Device.StartTimer whose
        /// callback ends the timer by returning false. The sum and count are locals captured by the
        /// lambda and passed by ref, so they persist across ticks and start fresh for every test.
        /// </summary>
        public async Task CountdownTimer()
        {
            try
            {
                RaisePropertyChanged("iAmbientCO2TimerMins");
                iSetCountdownTimerSecs = iAmbientCO2TimerMins * 60;
                iCurrentCountdownTimerSecs = iSetCountdownTimerSecs;
                RaisePropertyChanged("sCountDownTimerText");

                _dTotalMinAmbientCO2ReadingPPM = _dTotalMaxAmbientCO2ReadingPPM = _dTotalAverageAmbientCO2ReadingPPM = Double.NegativeInfinity;
                RaisePropertyChanged("sMinCO2ReadingPPM");
                RaisePropertyChanged("MinCO2BackgroundColor");
                RaisePropertyChanged("sMaxCO2ReadingPPM");
                RaisePropertyChanged("MaxCO2BackgroundColor");
                RaisePropertyChanged("sAverageCO2ReadingPPM");
                RaisePropertyChanged("AverageCO2BackgroundColor");
                double dTotalCO2 = 0;
                int iAverageCount = 0;

                DateTime startDateTime = DateTime.Now;

                // A newer test's timer ends this one.
                int iTimer = ++_iCountdownTimer;
                // Each tick raises the button label first, and its getter updates picker
                // visibility and label alignment.
                Device.StartTimer(
                    TimeSpan.FromSeconds(1),
                    () =>
                    {
                        RaisePropertyChanged("sStartStopTestButtonLabel");
                        if (iTimer != _iCountdownTimer)
                            return false;

                        return OnDeviceActivationCountdownTimerTick(ref iAverageCount, ref dTotalCO2, startDateTime);
                    });
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, "Timer Write Error");
            }
        }

        /// <summary>
        /// A tick stops on cancel, adds one sample when the live value is readable, raises the
        /// statistics, ends the test at zero, and otherwise recomputes the remaining time from the
        /// wall clock. For a 300 s test, 61.7 s after the start shows 300 − 61 = 239 s.
        /// </summary>
        private bool OnDeviceActivationCountdownTimerTick(ref int iAverageCount, ref double dTotalCO2, DateTime startDateTime)
        {
            if (_bStopTest)
            {
                RaisePropertyChanged("sCountDownTimerText");
                return false;
            }

            // A tick whose live value is unreadable (NegativeInfinity) adds no sample.
            if (!Double.IsInfinity(_dCO2ReadingPPM))
            {
                ++iAverageCount;

                // NegativeInfinity marks "no sample yet". The first sample seeds min and max from
                // the current live value, and later ones only widen them.
                if (Double.IsInfinity(_dTotalMinAmbientCO2ReadingPPM))
                    _dTotalMinAmbientCO2ReadingPPM = _dCO2ReadingPPM;
                else if (_dCO2ReadingPPM < _dTotalMinAmbientCO2ReadingPPM)
                    _dTotalMinAmbientCO2ReadingPPM = _dCO2ReadingPPM;

                if (Double.IsInfinity(_dTotalMaxAmbientCO2ReadingPPM))
                    _dTotalMaxAmbientCO2ReadingPPM = _dCO2ReadingPPM;
                else if (_dCO2ReadingPPM > _dTotalMaxAmbientCO2ReadingPPM)
                    _dTotalMaxAmbientCO2ReadingPPM = _dCO2ReadingPPM;

                // This is a running mean of one sample per readable tick. Readings 400, 420 and
                // 440 give a total of 1260 over 3 ticks, so the average is 420.
                dTotalCO2 = dTotalCO2 + _dCO2ReadingPPM;
                _dTotalAverageAmbientCO2ReadingPPM = dTotalCO2 / iAverageCount;
            }

            RaisePropertyChanged("sMinCO2ReadingPPM");
            RaisePropertyChanged("MinCO2BackgroundColor");
            RaisePropertyChanged("sMaxCO2ReadingPPM");
            RaisePropertyChanged("MaxCO2BackgroundColor");
            RaisePropertyChanged("sAverageCO2ReadingPPM");
            RaisePropertyChanged("AverageCO2BackgroundColor");

            // The completion check comes before the recalculation, so the tick after the remaining
            // time reaches 0 ends the test, after adding one last sample.
            if (iCurrentCountdownTimerSecs <= 0)
            {
                _bTestRunning = false;
                RaisePropertyChanged("sCountDownTimerText");
                RaisePropertyChanged("sStartStopTestButtonLabel");

                UpdateTabbedPages();

                return false;
            }

            // Clamped at 0, so a late tick never shows negative seconds and the next tick
            // completes the test.
            iCurrentCountdownTimerSecs = iSetCountdownTimerSecs - (int)((DateTime.Now - startDateTime).TotalSeconds);
            if(iCurrentCountdownTimerSecs < 0)
            {
                iCurrentCountdownTimerSecs = 0;
            }
            RaisePropertyChanged("sCountDownTimerText");

            return true;
        }
        #endregion

        #region Show Report
        public RelayCommand OnLiveCO2ReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowLiveCO2ReportScreen();
                });
            }
        }
        /// <summary>
        /// The report uses the currently selected reading type; while the button is disabled
        /// nothing happens.
        /// </summary>
        private async Task ShowLiveCO2ReportScreen()
        {
            if (!bReportButtonEnabled)
                return;

            await ShowReportPage(App.SelectedReadingType);
        }

        public RelayCommand OnAmbientCO2CreateReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowAmbientCO2ReportScreen();
                });
            }
        }
        /// <summary>
        /// A running test must stop first. StartOrStopTest asks for confirmation, and if the user
        /// declines, the test keeps running and no report is made.
        /// </summary>
        private async Task ShowAmbientCO2ReportScreen()
        {
            if (!bReportButtonEnabled)
                return;

            if (_bTestRunning)
            {
                await StartOrStopTest();
                if (_bTestRunning)
                    return;
            }

            await ShowReportPage(App.SelectedReadingType);
        }

        /// <summary>
        /// Fills currentReading for the chosen type, stops notifications and timers, adds location
        /// data, then opens the report page and sends the reading to it. Updates stay stopped after
        /// this; the constructor's restart message is what starts them again.
        /// </summary>
        private async Task ShowReportPage(READINGTYPE reportType)
        {
            _userDialogs.ShowLoading("Getting GPS Location");


            // Populate Session fields before creation....
            // 
            currentReading.sSerialNumber = sSerialNumber;
            currentReading.sHardwareVersion = sHardwareVersion;
            currentReading.sFirmwareVersion = sFirmwareVersion;
            currentReading.dtDateTimeReadingTaken = DateTime.Now;

            if (reportType == READINGTYPE.LIVECO2)
            {
                currentReading.dCO2ReadingPPM = _dCO2ReadingPPM;
            }
            else if (reportType == READINGTYPE.AMBIENTCO2)
            {
                currentReading.dTotalMinAmbientCO2ReadingPPM = _dTotalMinAmbientCO2ReadingPPM;
                currentReading.dTotalMaxAmbientCO2ReadingPPM = _dTotalMaxAmbientCO2ReadingPPM;
                currentReading.dTotalAverageAmbientCO2ReadingPPM = _dTotalAverageAmbientCO2ReadingPPM;
                // Elapsed test time is the set length minus the seconds left; 30 minutes with 420
                // s left gives 1800 − 420 = 1380 s.
                currentReading.iAmbientCO2TestTotalTimeSecs = (iAmbientCO2TimerMins * 60) - iCurrentCountdownTimerSecs;
            }
            else if (reportType == READINGTYPE.LOGGER)
            {
                currentReading.dtDateTimeReadingTaken = _dtAvailableLogStartDateTime;
                currentReading.timeSpanLogInterval = _timeSpanAvailableLogLogInterval;
                currentReading.iSubReadingCount = currentReading.subReadings.Count;


                int iItemCount = 0;
                double dCO2ReadingPPM = 0;
                DateTime dtReadingTaken = DateTime.MinValue;
                bool bLoggerFirstRun = true;
                _dtLoggerMinReadingDateTime = _dtLoggerMaxReadingDateTime = DateTime.MinValue;
                _dLoggerMinCO2ReadingPPM = _dLoggerMaxCO2ReadingPPM = _dLoggerAverageCO2ReadingPPM = 0;

                // Ties do not replace the minimum or maximum, so each keeps the first sample that
                // reached it, and infinite values are skipped. Samples 610, 590, 590 and 640 give
                // a minimum of 590 at the second stamp, a maximum of 640 and an average of 607.5.
                foreach (SubReadingModel subRe in currentReading.subReadings)
                {
                    dtReadingTaken = subRe.dtDateTimeReadingTaken;
                    dCO2ReadingPPM = subRe.dCO2ReadingPPM;

                    if (!(Double.IsInfinity(dCO2ReadingPPM)))
                    {
                        if (bLoggerFirstRun)
                        {
                            bLoggerFirstRun = false;
                            _dtLoggerMinReadingDateTime = _dtLoggerMaxReadingDateTime = dtReadingTaken;
                            _dLoggerMinCO2ReadingPPM = _dLoggerMaxCO2ReadingPPM = dCO2ReadingPPM;
                        }

                        if (dCO2ReadingPPM < _dLoggerMinCO2ReadingPPM)
                        {
                            _dtLoggerMinReadingDateTime = dtReadingTaken;
                            _dLoggerMinCO2ReadingPPM = dCO2ReadingPPM;
                        }

                        if (dCO2ReadingPPM > _dLoggerMaxCO2ReadingPPM)
                        {
                            _dtLoggerMaxReadingDateTime = dtReadingTaken;
                            _dLoggerMaxCO2ReadingPPM = dCO2ReadingPPM;
                        }

                        _dLoggerAverageCO2ReadingPPM += dCO2ReadingPPM;

                        iItemCount++;
                    }
                }

                _dLoggerAverageCO2ReadingPPM = _dLoggerAverageCO2ReadingPPM / iItemCount;


                currentReading.dtLoggerMinReadingDateTime = _dtLoggerMinReadingDateTime;
                currentReading.dLoggerMinCO2ReadingPPM = _dLoggerMinCO2ReadingPPM;
                currentReading.dtLoggerMaxReadingDateTime = _dtLoggerMaxReadingDateTime;
                currentReading.dLoggerMaxCO2ReadingPPM = _dLoggerMaxCO2ReadingPPM;
                currentReading.dLoggerAverageCO2ReadingPPM = _dLoggerAverageCO2ReadingPPM;
            }
            else
            {
                await _userDialogs.AlertAsync("Error: no reportType selected!");
                _userDialogs.HideLoading();
                return;
            }


            // Stopped after the values are copied, so the report holds the live value and
            // statistics as they were when it was requested.
            await StopUpdatesAndTimersAsync();

            await currentReading.GetAndUpdateLocationData();

            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;
            currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;
            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            currentReading.sReferenceID = App.SelectedReadingType.Description();

            await _navigationService.NavigateToAsync("ViewReportPage", true);

            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

            _userDialogs.HideLoading();
        }
        #endregion

        #region Private member Functions - RefreshPage, UpdateLoggerPageData
        /// <summary>
        /// Runs every second from the page timer. It reads the battery on a counter, then raises
        /// only the properties of the active tab type, because the logger tab has its own set.
        /// </summary>
        public async Task RefreshPage()
        {
            RaisePropertyChanged("sPageTitle");

            // Update Battery Reading every x seconds....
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
            // The counter runs from 0 to 5 and then wraps, so with the 1 s timer the battery is
            // read on every sixth refresh.
            ++iBatteryRefreshPageCount;
            if (iBatteryRefreshPageCount > iReadBatteryEveryXRefreshPage)
                iBatteryRefreshPageCount = 0;

            RaisePropertyChanged("sDateTime");
            RaisePropertyChanged("sBatteryPercentage");

            if (App.SelectedReadingType != READINGTYPE.LOGGER)
            {
                RaisePropertyChanged("sCO2ReadingPPM");
                RaisePropertyChanged("sCO2ReadingPPMNoUnits");
                RaisePropertyChanged("LiveCO2BackgroundColor");
                RaisePropertyChanged("bReportButtonEnabled");
                RaisePropertyChanged("bTestButtonEnabled");
            }
            else
            {
                UpdateLoggerPageData();
            }
        }

        /// <summary>
        /// While not logging, it re-validates the settings form, which also refreshes the log count
        /// message against the current time. While logging, it raises the status fields instead.
        /// </summary>
        public void UpdateLoggerPageData()
        {
            // Only update if were not viewing the data values..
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
        #endregion

        #region Public RelayCommand - InfoButtonClickedd
        /// <summary>
        /// Shows the strings read at connection time; they stay empty until those reads have
        /// finished.
        /// </summary>
        public RelayCommand OnInfoButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    App.ShowDeviceInfo(sSerialNumber, sHardwareVersion, sFirmwareVersion);
                });
            }
        }
        #endregion


        #endregion

    }
}
