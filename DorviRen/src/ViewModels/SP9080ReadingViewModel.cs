/*
 * Drives a live vibration reading screen for one Bluetooth LE device chosen elsewhere and sent in
 * through the MVVM Light messenger. On receipt it clears state, connects, looks up three services
 * and seven characteristics, reads the serial, hardware and firmware strings, then subscribes to
 * notifications for three readings and the battery level. Notification handlers only store the raw
 * values; a one-second page refresh timer raises property changes so the bound getters parse,
 * convert, format and colour them. A second timer treats two seconds without any notification as a
 * lost connection. Leaving the screen, losing the device and opening the report all stop the
 * timers and notifications before anything else.
 */
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using DorviRen.Helpers;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// Bound to the live vibration tabbed page. Its state lives across connects, so
    /// ClearDataReadyForNextDevice must run before each new device is used.
    /// </summary>
    public class SP9080ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled with a snapshot of the current values in ShowReportPage and passed to the report
        /// page. It is cleared for each new device and on the restart message.
        /// </summary>
        public ReadingModel currentReading = new ReadingModel();
        public SettingsModel SettingsData => App.SettingsData;
        /// <summary>
        /// Latest raw notification strings, written by the ValueUpdated handlers. They stay empty
        /// until the first notification arrives, and each getter shows "----" while its string does
        /// not parse.
        /// </summary>
        private string sISOMMSCharacteristicReading = "";
        private string sTotalGCharacteristicReading = "";
        private string sBDUCharacteristicReading = "";
        /// <summary>
        /// The last parsed reading, rewritten by each display getter. NegativeInfinity marks "no
        /// valid reading": the CurrentUnits getters then leave off the unit text, and
        /// ShowReportPage copies it into the report unchanged.
        /// </summary>
        private double _dISOMMS = Double.NegativeInfinity;
        private double _dTotalG = Double.NegativeInfinity;
        private double _dBDU = Double.NegativeInfinity;
        /// <summary>
        /// Standard Bluetooth SIG Device Information service (0x180A) with its Serial Number
        /// (0x2A25), Hardware Revision (0x2A27) and Firmware Revision (0x2A26) string
        /// characteristics, each read once after connecting.
        /// </summary>
        private Guid deviceserviceUUID = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
        private Guid serialnumberUUID = new Guid("00002a25-0000-1000-8000-00805f9b34fb");
        private Guid hardwareversionUUID = new Guid("00002a27-0000-1000-8000-00805f9b34fb");
        private Guid firmwareversionUUID = new Guid("00002a26-0000-1000-8000-00805f9b34fb");
        /// <summary>
        /// Standard Battery Service (0x180F) and Battery Level characteristic (0x2A19), whose value
        /// is a single byte holding a percentage.
        /// </summary>
        private Guid batteryserviceUUID = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        private Guid batteryUUID = new Guid("00002a19-0000-1000-8000-00805f9b34fb");
        /// <summary>
        /// Device-specific service and the three reading characteristics under it. Their
        /// notifications carry the readings as text parsed by the display getters.
        /// </summary>
        private Guid serviceUUID = new Guid("7e2ccf2a-37bc-45b0-9331-128f406da5a2");
        private Guid isommsreadingUUID = new Guid("7a2ce54a-37bc-45b0-9331-128f406da5a2");
        private Guid totalgreadingUUID = new Guid("7a5ce54a-37bc-45b0-9331-128f406da5a2");
        private Guid bdureadingUUID = new Guid("7a5ce34a-37bc-45b0-9331-128f406da5a2");
        public IList<IService> Services { get; private set; }
        public IService Service { get; private set; }
        public IService BatteryService { get; private set; }
        public IService DeviceService { get; private set; }
        public ICharacteristic isommsreadingCharacteristic { get; private set; }
        public ICharacteristic totalgreadingCharacteristic { get; private set; }
        public ICharacteristic bdureadingCharacteristic { get; private set; }
        public ICharacteristic batteryCharacteristic { get; private set; }
        public ICharacteristic serialnumberCharacteristic { get; private set; }
        public ICharacteristic hardwareversionCharacteristic { get; private set; }
        public ICharacteristic firmwareversionCharacteristic { get; private set; }
        public string sSerialNumber { get; private set; } = "";
        public string sHardwareVersion { get; private set; } = "";
        public string sFirmwareVersion { get; private set; } = "";
        /// <summary>
        /// Cached display strings. "----" is what the screen shows before any reading parses, and
        /// after a parse failure.
        /// </summary>
        private string _sISOReadingCurrentUnitsNoUnits = "----";
        private string _sISOReadingCurrentUnits = "----";
        private string _sTotalReadingCurrentUnitsNoUnits = "----";
        private string _sTotalReadingCurrentUnits = "----";
        private string _sBDUReadingCurrentUnitsNoUnits = "----";
        private string _sBDUReadingCurrentUnits = "----";
        private string _sBatteryPercentage = "";
        private Color _colorBatteryPercentage = Color.Green;
        /// <summary>
        /// Both timers are one-shot and re-armed by their own callbacks. The running flags are
        /// checked inside the callbacks because a tick already queued to the main thread can still
        /// run after Change(Infinite) has stopped its timer.
        /// </summary>
        private int _pageRefreshmS = 1000;
        private bool _pageRefreshTimerRunning = true;
        private int _checkForDisconnectTimeoutmS = 2000;
        private bool _checkForDisconnectTimerRunning = true;
        private string _sPageTitle = "";
        /// <summary>
        /// True only after all four notification subscriptions have started. It enables the report
        /// and test buttons and is cleared whenever updates stop.
        /// </summary>
        private bool bConnectedAndReady = false;
        /// <summary>
        /// Raw battery notification bytes. Only the first byte is used, and null shows "----".
        /// </summary>
        private byte[] byteArrayBatteryCharacteristicReading;
        private INavigationServiceOBDELIA _navigationService;
        /// <summary>
        /// tabbedPages must be assigned by the hosting page before InitialiseTabbedPages runs,
        /// since that method adds to its Children with no null check.
        /// </summary>
        public DorviRen.Pages.SP9080LiveVibrationContentPage liveVibrationPage = null;
        public TabbedPage tabbedPages = null;
        /// <summary>
        /// Selected tab colour: black on iOS, white on every other platform.
        /// </summary>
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
        /// <summary>
        /// Selected segment text colour, chosen per platform the same way as the tab colour.
        /// </summary>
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
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;
        private bool _bReadingsUpdated = false;
        /// <summary>
        /// Static, so every instance of this view model shares it, including the new one registered
        /// in OnPopAsync. It lets only one of the device information reads talk to the device at a
        /// time.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);
        private DeviceListItemModel _selectedDevice;
        /// <summary>
        /// Shown while connecting and deliberately left up on success. It is hidden by the first
        /// page refresh after updates start, or by any failure or exit path.
        /// </summary>
        private IProgressDialog progressDialog = null;
        /// <summary>
        /// Set at the end of StartUpdatesAndTimersAsync and consumed by the first page refresh
        /// tick, which then hides the connect progress dialog.
        /// </summary>
        private bool _bHideProgressCursorAfterPageRefresh = false;
        /// <summary>
        /// Created stopped in the constructor and started only once all notifications are running.
        /// </summary>
        private System.Threading.Timer pageRefreshTimer;
        private System.Threading.Timer checkForDisconnectTimer;
        private bool _bPickersEnabled = true;
        private bool _bCountdownTimerPickerVisible = true;
        /// <summary>
        /// Main grid padding comes from the resource helper for the current platform.
        /// </summary>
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
        /// <summary>
        /// No extra padding below buttons on iOS; a scaled 10 elsewhere.
        /// </summary>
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
        /// <summary>
        /// All sizes go through App.ScaleSize, so the layout scales with the device rather than
        /// using fixed pixel values.
        /// </summary>
        public int iButtonFontSize => App.ScaleSize(10);
        public int iLiveVibrationTitleFontSize => App.ScaleSize(25);
        public int iISOReadingFontSize => App.ScaleSize(85);
        public int iISOUnitsFontSize => App.ScaleSize(10);
        public Thickness marginISOUnits => new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(4));
        public int iBDUReadingFontSize => App.ScaleSize(45);
        public int iBDUUnitsFontSize => App.ScaleSize(10);
        public Thickness marginBDUUnits => new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(4));
        public int iTotalReadingFontSize => App.ScaleSize(45);
        public int iTotalUnitsFontSize => App.ScaleSize(10);
        public Thickness marginTotalUnits => new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(4));
        public int iReadingFontSize => App.ScaleSize(65);
        public int iUnitsFontSize => App.ScaleSize(20);
        public int iRowSpacing => App.ScaleSize(3);
        /// <summary>
        /// The platform test does not change the result: every platform gets a scaled 10.
        /// </summary>
        public int iHeaderLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                }
                else
                {
                }
                return App.ScaleSize(10);
            }
        }
        /// <summary>
        /// Header row height is twice the header font size, so a scaled font size of 10 gives a row
        /// 20 units high.
        /// </summary>
        public GridLength gridlengthHeaderLabelFontSize => new GridLength(2 * iHeaderLabelFontSize);
        public int iLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                }
                else
                {
                }
                return App.ScaleSize(10);
            }
        }
        public int iPickerLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                }
                else
                {
                }
                return App.ScaleSize(10);
            }
        }
        public int iCountDownLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                }
                else
                {
                }
                return App.ScaleSize(16);
            }
        }
        public int iMargin
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                }
                else
                {
                }
                return App.ScaleSize(4);
            }
        }
        public int iPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                }
                else
                {
                }
                return App.ScaleSize(15);
            }
        }
        public int iCornerRadius
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                }
                else
                {
                }
                return App.ScaleSize(15);
            }
        }
        public int iBorderWidth
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                }
                else
                {
                }
                return App.ScaleSize(1);
            }
        }
        /// <summary>
        /// Stays blank until ReadSerialNumber has produced a non-empty serial, then shows the
        /// device name and serial, for example "name : 12345". It is recomputed each time
        /// RefreshPage raises it.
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
        public bool bPickersEnabled => _bPickersEnabled;
        /// <summary>
        /// Set raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool bCountdownTimerPickerVisible
        {
            get
            {
                return _bCountdownTimerPickerVisible;
            }
            set
            {
                Set(ref _bCountdownTimerPickerVisible, value);
            }
        }
        /// <summary>
        /// Both buttons follow bConnectedAndReady. Start and stop raise these two properties
        /// explicitly, because the flag itself sends no notification.
        /// </summary>
        public bool bReportButtonEnabled => bConnectedAndReady;
        public bool bTestButtonEnabled => bConnectedAndReady;
        public string sLiveVibrationTabHeading { get => "Live Vibration";  }
        public string sISOTitle => "ISO";
        public string sTotalGTitle => "Total";
        public string sBDUTitle => "BDU";
        public string sTapReadingToChangeUnitsLabel => "Tap Reading to change Units";
        public int iTapReadingToChangeUnitsLabelFontSize => App.ScaleSize(10);
        /// <summary>
        /// Each tap moves to the next velocity unit and wraps back to MMS once the value reaches
        /// the enum's name count. With three names (values 0, 1, 2), a tap at 2 gives 3, which is
        /// at least 3, so the unit returns to MMS. This relies on the enum values running from 0 to
        /// count-1. The settings are updated before the two properties are raised, so the getters
        /// read the new unit. A new command object is created on every access.
        /// </summary>
        public RelayCommand ISOReadingGridTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    int iEnumVibrationVelocityUnitsCount = Enum.GetNames(typeof(VIBRATION_VELOCITYUNITS)).Length;
                    App.SettingsData.iVibrationVelocityUnits++;
                    if ((int)App.SettingsData.iVibrationVelocityUnits >= iEnumVibrationVelocityUnitsCount)
                    {
                        App.SettingsData.iVibrationVelocityUnits = VIBRATION_VELOCITYUNITS.MMS;
                    }
                    App.SettingsData.UpdateVibrationVelocityUnits();
                    RaisePropertyChanged(nameof(sISOReadingCurrentUnitsNoUnits));
                    RaisePropertyChanged(nameof(sISOUnits));
                }
                );
            }
        }
        public string sCreateReportButtonLabel => "Create Report";
        public string sBatteryLabel => "Battery:";
        /// <summary>
        /// Current local time in the current culture's default format. It is re-read on every
        /// refresh tick.
        /// </summary>
        public string sDateTime => DateTime.Now.ToString();
        /// <summary>
        /// Header label for the ISO reading, built from the unit text currently held in settings.
        /// </summary>
        public string sISOUnits => "ISO " + App.SettingsData.sVibrationVelocityUnits;
        /// <summary>
        /// Parses the raw notification with the invariant culture, so "4.27" parses the same in
        /// every locale. The parse writes straight into _dISOMMS. On failure TryParse leaves 0
        /// there, so the else branch puts NegativeInfinity back to mean "no reading". MMS is shown
        /// to one decimal and other units to three, after multiplying by the settings multiplier:
        /// 4.27 with a multiplier of 1 gives "4.3". Alarm thresholds are compared against the raw
        /// mm/s value, not the converted one. With a warning of 4.5 and a critical of 7.1, a
        /// reading of 5.0 is orange whatever unit is displayed.
        /// </summary>
        public string sISOReadingCurrentUnitsNoUnits
        {
            get
            {
                bool bSuccess = Double.TryParse(sISOMMSCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dISOMMS);
                if (bSuccess)
                {
                    if (App.SettingsData.iVibrationVelocityUnits == VIBRATION_VELOCITYUNITS.MMS)
                    {
                        _sISOReadingCurrentUnitsNoUnits = string.Format("{0:F1}", _dISOMMS * App.SettingsData.fVibrationVelocityUnitsMultiplierFromMMS);
                    }
                    else
                    {
                        _sISOReadingCurrentUnitsNoUnits = string.Format("{0:F3}", _dISOMMS * App.SettingsData.fVibrationVelocityUnitsMultiplierFromMMS);
                    }
                    // A null alarm setting counts as off through GetValueOrDefault, giving the
                    // standard background colour.
                    if (App.SettingsData.bSP9080ISOAlarmsOn.GetValueOrDefault())
                    {
                        if (_dISOMMS < App.SettingsData.fSP9080ISOWarningMMS)
                        {
                            LiveISOBackgroundColor = Color.Green;
                        }
                        else if ((_dISOMMS >= App.SettingsData.fSP9080ISOWarningMMS) && (_dISOMMS < App.SettingsData.fSP9080ISOCriticalMMS))
                        {
                            LiveISOBackgroundColor = Color.Orange;
                        }
                        else if (_dISOMMS >= App.SettingsData.fSP9080ISOCriticalMMS)
                        {
                            LiveISOBackgroundColor = Color.Red;
                        }
                    }
                    else
                    {
                        LiveISOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }
                else
                {
                    _dISOMMS = Double.NegativeInfinity;
                    _sISOReadingCurrentUnitsNoUnits = "----";
                    LiveISOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                return _sISOReadingCurrentUnitsNoUnits;
            }
        }
        /// <summary>
        /// Reads the no-units getter first, which refreshes _dISOMMS, then adds the unit text only
        /// if that parse produced a finite number. A "----" placeholder therefore never gets a
        /// unit.
        /// </summary>
        public string sISOReadingCurrentUnits
        {
            get
            {
                _sISOReadingCurrentUnits = sISOReadingCurrentUnitsNoUnits;
                if (!Double.IsInfinity(_dISOMMS))
                {
                    _sISOReadingCurrentUnits += " " + App.SettingsData.sVibrationVelocityUnits;
                }
                return _sISOReadingCurrentUnits;
            }
        }
        /// <summary>
        /// Written as a side effect of the ISO reading getter and has no change notification of its
        /// own. RefreshPage raises it after the reading, so the binding picks up the colour the
        /// getter has just set.
        /// </summary>
        public Color LiveISOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        /// <summary>
        /// Total reading is shown to three decimals ("0.1234" gives "0.123") and always uses the
        /// standard background, with no alarm levels. A failed parse resets _dTotalG to
        /// NegativeInfinity as the ISO getter does.
        /// </summary>
        public string sTotalReadingCurrentUnitsNoUnits
        {
            get
            {
                bool bSuccess = Double.TryParse(sTotalGCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dTotalG);
                if (bSuccess)
                {
                    _sTotalReadingCurrentUnitsNoUnits = string.Format("{0:F3}", _dTotalG);
                    LiveTotalBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _dTotalG = Double.NegativeInfinity;
                    _sTotalReadingCurrentUnitsNoUnits = "----";
                    LiveTotalBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                return _sTotalReadingCurrentUnitsNoUnits;
            }
        }
        /// <summary>
        /// Adds " g" only when the preceding parse gave a finite value.
        /// </summary>
        public string sTotalReadingCurrentUnits
        {
            get
            {
                _sTotalReadingCurrentUnits = sTotalReadingCurrentUnitsNoUnits;
                if (!Double.IsInfinity(_dTotalG))
                {
                    _sTotalReadingCurrentUnits += " g";
                }
                return _sTotalReadingCurrentUnits;
            }
        }
        public Color LiveTotalBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        /// <summary>
        /// BDU is shown with no decimals ("812.6" gives "813"). Its alarm colours follow the same
        /// warning/critical pattern as ISO, compared against the parsed value.
        /// </summary>
        public string sBDUReadingCurrentUnitsNoUnits
        {
            get
            {
                bool bSuccess = Double.TryParse(sBDUCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dBDU);
                if (bSuccess)
                {
                    _sBDUReadingCurrentUnitsNoUnits = string.Format("{0:F0}", _dBDU);
                    if (App.SettingsData.bSP9080BDUAlarmsOn.GetValueOrDefault())
                    {
                        if (_dBDU < App.SettingsData.fSP9080BDUWarning)
                        {
                            LiveBDUBackgroundColor = Color.Green;
                        }
                        else if ((_dBDU >= App.SettingsData.fSP9080BDUWarning) && (_dBDU < App.SettingsData.fSP9080BDUCritical))
                        {
                            LiveBDUBackgroundColor = Color.Orange;
                        }
                        else if (_dBDU >= App.SettingsData.fSP9080BDUCritical)
                        {
                            LiveBDUBackgroundColor = Color.Red;
                        }
                    }
                    else
                    {
                        LiveBDUBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }
                else
                {
                    _dBDU = Double.NegativeInfinity;
                    _sBDUReadingCurrentUnitsNoUnits = "----";
                    LiveBDUBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                return _sBDUReadingCurrentUnitsNoUnits;
            }
        }
        /// <summary>
        /// Adds " BDU" only when the preceding parse gave a finite value.
        /// </summary>
        public string sBDUReadingCurrentUnits
        {
            get
            {
                _sBDUReadingCurrentUnits = sBDUReadingCurrentUnitsNoUnits;
                if (!Double.IsInfinity(_dBDU))
                {
                    _sBDUReadingCurrentUnits += " BDU";
                }
                return _sBDUReadingCurrentUnits;
            }
        }
        public Color LiveBDUBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        /// <summary>
        /// The loop breaks after its first pass, so only byte 0 is used. Above 50 is green, 26 to
        /// 50 dark orange, and 25 or below red; 40 gives "40%" in dark orange. An empty array skips
        /// the loop and returns the previous text and colour. A null array shows "----" in black.
        /// </summary>
        public string sBatteryPercentage
        {
            get
            {
                if (byteArrayBatteryCharacteristicReading != null)
                {
                    byte[] byteValue = byteArrayBatteryCharacteristicReading;
                    for (int i = 0; i < byteValue.Length; i++)
                    {
                        int iBatteryPercentage = Convert.ToInt32(byteValue[i]);
                        if (iBatteryPercentage > 50)
                        {
                            ColorBatteryPercentage = Color.Green;
                        }
                        else if ((iBatteryPercentage > 25) && (iBatteryPercentage <= 50))
                        {
                            ColorBatteryPercentage = Color.DarkOrange;
                        }
                        else
                        {
                            ColorBatteryPercentage = Color.Red;
                        }
                        _sBatteryPercentage = iBatteryPercentage.ToString();
                        _sBatteryPercentage += "%";
                        break;
                    }
                }
                else
                {
                    ColorBatteryPercentage = Color.Black;
                    _sBatteryPercentage = "----";
                }
                return _sBatteryPercentage;
            }
        }
        /// <summary>
        /// Unlike the reading colours, this setter raises its own change notification through Set.
        /// </summary>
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
        /// The timers are created stopped before the message handlers are registered, so a message
        /// cannot start a timer that does not exist yet. Adapter comes from the base class, and
        /// both of its events are hooked for the life of this instance. A null navigation service
        /// throws at once.
        /// </summary>
        public SP9080ReadingViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            // Create, but don't start disconnect check Timer
            checkForDisconnectTimer = new System.Threading.Timer(CheckForDisconnectTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            // Create, but don't start page refresh Timer
            pageRefreshTimer = new System.Threading.Timer(PageRefreshTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            _navigationService = navigationService ?? throw new ArgumentNullException("navigationService");

            _userDialogs = userDialogs;
            _bluetoothLe = bluetoothLe;
            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            // A DeviceListItemModel message starts a connection for the selected device, acting
            // only when the selected device type is SP9080.
            Messenger.Default.Register<DeviceListItemModel>(this, (selectedDevice) => {
                InitialiseForFirstRunAndConnectToDevice(selectedDevice);
            });

            // The restart message clears the stored reading, then restarts the notification
            // subscriptions and timers on a background task that is not awaited. This also only
            // acts for the SP9080 device type.
            Messenger.Default.Register<string>(this, (message) =>
            {
                if ((App.SelectedDeviceType == DEVICETYPE.SP9080) && (message == "ClearCurrentReadingAndRestartUpdatesAndTimers"))
                {
                        currentReading.ClearDetails();
                        Task.Run(async () => {
                            await StartUpdatesAndTimersAsync();
                        });
                }
            });
        }
        /// <summary>
        /// Clears everything left over from a previous device first, so old characteristics and
        /// timers cannot run against the new one. The refresh shows the "----" placeholders
        /// straight away. An already connected device skips connecting and goes straight to service
        /// discovery, whose task is deliberately not awaited.
        /// </summary>
        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType == DEVICETYPE.SP9080)
            {
                // Make sure internal variables are cleared
                ClearDataReadyForNextDevice();
                _selectedDevice = selectedDevice;
                currentReading.sReferenceID = "";
                RefreshPage();
                App.SelectedReadingType = READINGTYPE.LIVEVIBRATION;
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
        /// <summary>
        /// Resets readings, parsed values, service and characteristic references, and both timers.
        /// After this, every getter shows "----" until new notifications arrive.
        /// </summary>
        private void ClearDataReadyForNextDevice()
        {
            currentReading.ClearDetails();
            bConnectedAndReady = false;
            sISOMMSCharacteristicReading = "";
            sTotalGCharacteristicReading = "";
            sBDUCharacteristicReading = "";
            _dISOMMS = Double.NegativeInfinity;
            _dTotalG = Double.NegativeInfinity;
            _dBDU = Double.NegativeInfinity;
            Service = null;
            BatteryService = null;
            DeviceService = null;
            isommsreadingCharacteristic = null;
            totalgreadingCharacteristic = null;
            bdureadingCharacteristic = null;
            batteryCharacteristic = null;
            serialnumberCharacteristic = null;
            hardwareversionCharacteristic = null;
            firmwareversionCharacteristic = null;
            StopCheckForDisconnectTimer();
            StopPageRefreshTimer();
            _bHideProgressCursorAfterPageRefresh = false;
            _bReadingsUpdated = false;
        }
        /// <summary>
        /// Adds the single live vibration page to the host's tab collection.
        /// </summary>
        public void InitialiseTabbedPages()
        {
            liveVibrationPage = new DorviRen.Pages.SP9080LiveVibrationContentPage();
            tabbedPages.Children.Add(liveVibrationPage);
        }
        public void UpdateTabbedPages(bool abAmbientCO2TestStarted)
        {
            if (tabbedPages != null)
            {
                
            }
        }
        /// <summary>
        /// Selecting the live vibration tab sets the reading type that ShowLiveReportScreen later
        /// passes to ShowReportPage. Every tab change refreshes the bindings.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            if (currentPage is DorviRen.Pages.SP9080LiveVibrationContentPage)
            {
                App.SelectedReadingType = READINGTYPE.LIVEVIBRATION;
            }
            RefreshPage();
        }
        /// <summary>
        /// Disconnects every device the adapter reports as connected before connecting, so only the
        /// selected device stays attached. It connects without a confirmation prompt. As an async
        /// void method, its callers continue before the connection completes.
        /// </summary>
        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            foreach (var d in Adapter.ConnectedDevices)
            {
                await Adapter.DisconnectDeviceAsync(d);
            }

            bool bConnectionSuccessful = await ConnectDeviceAsync(_selectedDevice, false);
            if (bConnectionSuccessful)
            {
                await GetServicesAndCharacteristics(_selectedDevice);
            }
            else
            {
                // ConnectDeviceAsync has already gone back on every path that returns false.
            }
        }
        /// <summary>
        /// An already connected device returns true with no dialog. On success the progress dialog
        /// is left showing for the first page refresh tick to hide. Cancelling the dialog cancels
        /// the token, which surfaces as an exception and takes the failure path. The finally block
        /// calls device.Update on every outcome, including the early prompt refusal.
        /// </summary>
        private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
            {
                return true;
            }
            if (showPrompt && !await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?"))
            {
                DisconnectAndGoBackXPages(1);
                return false;
            }
            try
            {
                var cancellationTokenSource = new CancellationTokenSource();
                var progressDialogConfig = new ProgressDialogConfig()
                {
                    Title = "Connecting to '" + device.sName + " " + device.sSN + "'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cancellationTokenSource.Cancel
                };

                progressDialog = _userDialogs.Progress(progressDialogConfig);
                if (progressDialog != null)
                {
                    progressDialog.Show();
                }

                await Adapter.ConnectToDeviceAsync(device.Device, default(ConnectParameters), cancellationTokenSource.Token);

                return true;
            }
            catch (Exception e)
            {
                _ = e;
                // The progress dialog is hidden before the alert so the two do not overlap.
                if ((progressDialog != null) && (progressDialog.IsShowing))
                {
                    progressDialog.Hide();
                }
                await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nReturning to Scan Screen");
                DisconnectAndGoBackXPages(1);
                return false;
            }
            finally
            {
                device.Update();
            }
        }
        /// <summary>
        /// Works in three stages, each with its own catch that backs out to the previous page. If a
        /// service lookup returns null, the first characteristic lookup on it throws, and that
        /// stage's catch backs out with no alert. A characteristic that is missing shows an alert
        /// naming it before backing out. Only after all seven characteristics are found are the
        /// information strings read and notifications started. The outer catch covers failures in
        /// the alerts themselves.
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
                    DisconnectAndGoBackXPages(1);
                    return;
                }
                try
                {
                    isommsreadingCharacteristic = await Service.GetCharacteristicAsync(isommsreadingUUID);
                    if (isommsreadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: ISO");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    totalgreadingCharacteristic = await Service.GetCharacteristicAsync(totalgreadingUUID);
                    if (totalgreadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Total g");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    bdureadingCharacteristic = await Service.GetCharacteristicAsync(bdureadingUUID);
                    if (bdureadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: BDU");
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
                }
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }

                // The information reads come before StartUpdatesAndTimersAsync so the serial
                // number is already set when the first refresh builds the page title.
                try
                {
                    await ReadSerialNumber();
                    await ReadHardwareVersion();
                    await ReadFirmwareVersion();
                    await StartUpdatesAndTimersAsync();
                }
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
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
            }
        }
        /// <summary>
        /// Async void, so callers such as GetServicesAndCharacteristics return right after calling
        /// it while the shutdown carries on. _selectedDevice must already be set. Updates and
        /// timers are stopped before disconnecting, so the disconnect check and
        /// OnDeviceConnectionLost stay quiet during a deliberate exit. The reminder popup is
        /// guarded by the alert page's bVisible flag so only one is shown. It is pushed on the main
        /// thread because this method can resume on another thread after its awaits. Navigation
        /// back is started without awaiting.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            if ((progressDialog != null) && (progressDialog.IsShowing))
            {
                progressDialog.Hide();
            }
            _userDialogs.ShowLoading("Please wait");
            await StopUpdatesAndTimersAsync();
            bConnectedAndReady = false;
            if (_selectedDevice.IsConnected)
            {
                await DisconnectDevice(_selectedDevice);
            }
            _userDialogs.HideLoading();

            if ((App.SettingsData.iReminderMessages == SHOWHIDE.SHOW) && (App.VMLocator.AlertPageVM.bVisible == false))
            {
                App.VMLocator.AlertPageVM.bVisible = true;
                AlertPage p = new AlertPage();
                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(p, true);
                });
            }
            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }
        /// <summary>
        /// Ignored while the disconnect timer is stopped, so disconnects during exit or setup raise
        /// no prompt. Choosing Yes reconnects through the full ConnectToDevice path, which
        /// rediscovers characteristics and restarts notifications and timers. This handler is also
        /// called directly by DisconnectAndSendConnectionLost.
        /// </summary>
        private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            if (_checkForDisconnectTimerRunning == false)
            {
                return;
            }
            if (await _userDialogs.ConfirmAsync("Connection has been lost would you like to reconnect to device:\r\n\r\n'" + _selectedDevice.sName + " " + _selectedDevice.sSN + "'?", "", "Yes", "No"))
            {
                ConnectToDevice(_selectedDevice);
            }
            else
            {
                DisconnectAndGoBackXPages(1);
            }
        }
        /// <summary>
        /// Only clears any loading indicator; reconnect handling happens in OnDeviceConnectionLost.
        /// </summary>
        private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }
        /// <summary>
        /// Does nothing for an already disconnected device. Disconnect errors are reported in an
        /// alert rather than thrown, and the loading indicator is hidden on every outcome.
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
        /// Holds the shared semaphore across the read so it does not overlap the other information
        /// reads. The serial is cleared before the read, so a missing characteristic or a failed
        /// read leaves an empty serial, and the page title then stays blank.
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
        /// Same pattern as ReadSerialNumber: cleared first, read under the semaphore, and left
        /// empty on failure.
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
        /// Same pattern as ReadSerialNumber for the firmware string.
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
        /// Starts the four subscriptions one after another in fixed order: ISO, total, BDU, then
        /// battery. Each attempt attaches the handler, then calls StartUpdatesAsync. A failure
        /// detaches the handler so a retry does not add it twice. The count rises 0, 1, 2, 3 with a
        /// 100 ms delay after each failure, so a fourth failure shows the alert and backs out: four
        /// attempts in all. A null characteristic counts as success without subscribing.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            int iRetryCount = 0;
            iRetryCount = 0;
            while (true)
            {
                bool bError = false;
                try
                {
                    if (isommsreadingCharacteristic != null)
                    {
                        isommsreadingCharacteristic.ValueUpdated += isommsreadingCharacteristicOnValueUpdated;
                        await isommsreadingCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (!bError)
                {
                    break;
                }
                else
                {
                    if (isommsreadingCharacteristic != null)
                    {
                        isommsreadingCharacteristic.ValueUpdated -= isommsreadingCharacteristicOnValueUpdated;
                    }
                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
            }

            iRetryCount = 0;
            while (true)
            {
                bool bError = false;
                try
                {
                    if (totalgreadingCharacteristic != null)
                    {
                        totalgreadingCharacteristic.ValueUpdated += totalgreadingCharacteristicOnValueUpdated;
                        await totalgreadingCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (!bError)
                {
                    break;
                }
                else
                {
                    if (totalgreadingCharacteristic != null)
                    {
                        totalgreadingCharacteristic.ValueUpdated -= totalgreadingCharacteristicOnValueUpdated;
                    }
                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
            }

            iRetryCount = 0;
            while (true)
            {
                bool bError = false;
                try
                {
                    if (bdureadingCharacteristic != null)
                    {
                        bdureadingCharacteristic.ValueUpdated += bdureadingCharacteristicOnValueUpdated;
                        await bdureadingCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (!bError)
                {
                    break;
                }
                else
                {
                    if (bdureadingCharacteristic != null)
                    {
                        bdureadingCharacteristic.ValueUpdated -= bdureadingCharacteristicOnValueUpdated;
                    }
                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
            }

            iRetryCount = 0;
            while (true)
            {
                bool bError = false;
                try
                {
                    if (batteryCharacteristic != null)
                    {
                        batteryCharacteristic.ValueUpdated += batteryCharacteristicOnValueUpdated;
                        await batteryCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (!bError)
                {
                    break;
                }
                else
                {
                    if (batteryCharacteristic != null)
                    {
                        batteryCharacteristic.ValueUpdated -= batteryCharacteristicOnValueUpdated;
                    }
                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
            }

            // Start page refresh timer
            bConnectedAndReady = true;
            RaisePropertyChanged(nameof(bReportButtonEnabled));
            RaisePropertyChanged(nameof(bTestButtonEnabled));
            StartCheckForDisconnectTimer();
            RefreshPage();
            // Set before the refresh timer starts, because that timer's first tick is due at once
            // and must see the flag to hide the connect progress dialog.
            _bHideProgressCursorAfterPageRefresh = true;
            StartPageRefreshTimer();
        }
        /// <summary>
        /// Marks readings as updated so the immediate first check passes even before any
        /// notification has arrived. Each later two-second window then has to see fresh data.
        /// </summary>
        private void StartCheckForDisconnectTimer()
        {
            _bReadingsUpdated = true;
            _checkForDisconnectTimerRunning = true;
            checkForDisconnectTimer.Change(0, Timeout.Infinite);
        }
        /// <summary>
        /// Clearing the flag makes any tick already queued to the main thread do nothing.
        /// </summary>
        private void StopCheckForDisconnectTimer()
        {
            // Stop checkForDisconnect timer
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
        /// <summary>
        /// Runs on the main thread. Each tick clears _bReadingsUpdated and re-arms for two seconds,
        /// and any notification handler in between sets it again. For example, a tick at 0 ms
        /// clears the flag; if no notification arrives before the 2000 ms tick, the device is
        /// treated as lost. Once the device reports not connected, the timer is not re-armed and
        /// stops on its own.
        /// </summary>
        public void CheckForDisconnectTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_checkForDisconnectTimerRunning)
                {
                    if (_selectedDevice?.IsConnected == true)
                    {
                        if (_bReadingsUpdated == false)
                        {
                            DisconnectAndSendConnectionLost();
                        }
                        else
                        {
                            _bReadingsUpdated = false;
                            checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, Timeout.Infinite);
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Disconnects first, then raises the same lost-connection prompt as the adapter event. The
        /// disconnect timer is still marked running at this point, so that prompt is not
        /// suppressed.
        /// </summary>
        private async void DisconnectAndSendConnectionLost()
        {
            if (_selectedDevice.IsConnected == true)
            {
                await DisconnectDevice(_selectedDevice);
            }
            OnDeviceConnectionLost(this, new DeviceErrorEventArgs { Device = _selectedDevice.Device });
        }
        /// <summary>
        /// First tick at 0 ms; later ticks are scheduled by the callback itself.
        /// </summary>
        private void StartPageRefreshTimer()
        {
            _pageRefreshTimerRunning = true;
            pageRefreshTimer.Change(0, Timeout.Infinite);
        }
        private void StopPageRefreshTimer()
        {
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
        /// <summary>
        /// Re-armed only after each refresh finishes, so ticks never overlap and fall about one
        /// second plus refresh time apart. The progress dialog left from connecting is hidden once,
        /// on the first tick after updates start. Once the device is no longer connected, the timer
        /// is not re-armed.
        /// </summary>
        public void PageRefreshTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_pageRefreshTimerRunning)
                {
                    if (_selectedDevice?.IsConnected == true)
                    {
                        await RefreshPage();
                        if (_bHideProgressCursorAfterPageRefresh)
                        {
                            _bHideProgressCursorAfterPageRefresh = false;
                            if ((progressDialog != null) && (progressDialog.IsShowing))
                            {
                                progressDialog.Hide();
                            }
                        }
                        pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
                    }
                }
            });
        }
        /// <summary>
        /// Timers stop first so no tick refreshes the page or reports a lost connection during
        /// teardown. Handlers are detached even when the device is already disconnected, while
        /// StopUpdatesAsync is only attempted on a connected device. _selectedDevice must be set.
        /// Errors while stopping notifications are swallowed so exit and report paths still
        /// continue.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            StopPageRefreshTimer();
            StopCheckForDisconnectTimer();
            bConnectedAndReady = false;
            RaisePropertyChanged(nameof(bReportButtonEnabled));
            RaisePropertyChanged(nameof(bTestButtonEnabled));
            if (isommsreadingCharacteristic != null)
            {
                isommsreadingCharacteristic.ValueUpdated -= isommsreadingCharacteristicOnValueUpdated;
            }
            if (totalgreadingCharacteristic != null)
            {
                totalgreadingCharacteristic.ValueUpdated -= totalgreadingCharacteristicOnValueUpdated;
            }
            if (bdureadingCharacteristic != null)
            {
                bdureadingCharacteristic.ValueUpdated -= bdureadingCharacteristicOnValueUpdated;
            }
            if (batteryCharacteristic != null)
            {
                batteryCharacteristic.ValueUpdated -= batteryCharacteristicOnValueUpdated;
            }
            if (_selectedDevice.IsConnected == false)
            {
                return;
            }

            try
            {
                if (isommsreadingCharacteristic != null)
                {
                    await isommsreadingCharacteristic.StopUpdatesAsync();
                }
                if (totalgreadingCharacteristic != null)
                {
                    await totalgreadingCharacteristic.StopUpdatesAsync();
                }
                if (bdureadingCharacteristic != null)
                {
                    await bdureadingCharacteristic.StopUpdatesAsync();
                }
                if (batteryCharacteristic != null)
                {
                    await batteryCharacteristic.StopUpdatesAsync();
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Runs on whatever thread the BLE plugin raises the event on. The flag is set first, so
        /// any notification, even one that fails to read, counts as activity for the disconnect
        /// check. The string is only stored here; parsing waits for the next refresh tick, and an
        /// empty string later shows as "----".
        /// </summary>
        private void isommsreadingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sISOMMSCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sISOMMSCharacteristicReading = "";
                }
            }
            catch
            {
                sISOMMSCharacteristicReading = "";
            }
        }
        /// <summary>
        /// Same pattern as the ISO handler, feeding the total reading getter.
        /// </summary>
        private void totalgreadingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sTotalGCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sTotalGCharacteristicReading = "";
                }
            }
            catch
            {
                sTotalGCharacteristicReading = "";
            }
        }
        /// <summary>
        /// Same pattern as the ISO handler, feeding the BDU reading getter.
        /// </summary>
        private void bdureadingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sBDUCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sBDUCharacteristicReading = "";
                }
            }
            catch
            {
                sBDUCharacteristicReading = "";
            }
        }
        /// <summary>
        /// Stores the raw byte array rather than a string, because the battery level is a binary
        /// percentage decoded in sBatteryPercentage.
        /// </summary>
        private void batteryCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    byteArrayBatteryCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.Value;
                }
                else
                {
                    byteArrayBatteryCharacteristicReading = null;
                }
            }
            catch
            {
                byteArrayBatteryCharacteristicReading = null;
            }
        }
        /// <summary>
        /// After the base handling, backing out always disconnects from the device.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            CheckUserForExitAndExit();
        }
        /// <summary>
        /// Exits with no confirmation, going straight to the disconnect and navigation path.
        /// </summary>
        private async void CheckUserForExitAndExit()
        {
            DisconnectAndGoBackXPages(1);
        }
        /// <summary>
        /// A new command object is created on every access; it waits for the report screen to open.
        /// </summary>
        public RelayCommand OnLiveReportButtonClicked => new RelayCommand(async () =>
        {
            await ShowLiveReportScreen();
            return;
        });
        /// <summary>
        /// Does nothing unless notifications are running, the same rule that enables the button.
        /// </summary>
        private async Task ShowLiveReportScreen()
        {
            if (bReportButtonEnabled == false)
            {
                return;
            }
            await ShowReportPage(App.SelectedReadingType);
        }
        /// <summary>
        /// Snapshots the values before stopping updates. The parsed numbers are the ones last
        /// computed by the getters on a refresh tick, so they can be up to about a second older
        /// than the newest notification, and NegativeInfinity when nothing has parsed. Any reading
        /// type other than live vibration alerts and returns without stopping updates. The reading
        /// is sent on the messenger only after navigation to the report page has been awaited.
        /// </summary>
        private async Task ShowReportPage(READINGTYPE reportType)
        {
            _userDialogs.ShowLoading("Getting GPS Location");
            if (reportType == READINGTYPE.LIVEVIBRATION)
            {
                currentReading.sSerialNumber = sSerialNumber;
                currentReading.sHardwareVersion = sHardwareVersion;
                currentReading.sFirmwareVersion = sFirmwareVersion;
                currentReading.dtDateTimeReadingTaken = DateTime.Now;
                currentReading.dISOMMS = _dISOMMS;
                currentReading.dTotalG = _dTotalG;
                currentReading.dBDU = _dBDU;
            }
            else
            {
                await _userDialogs.AlertAsync("Error: no reportType selected!");
                _userDialogs.HideLoading();
                return;
            }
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
        /// <summary>
        /// Each reading value is raised before its background colour, because the value getter is
        /// what sets the colour. This method has no awaits inside it, so it completes
        /// synchronously.
        /// </summary>
        public async Task RefreshPage()
        {
            RaisePropertyChanged(nameof(sPageTitle));
            RaisePropertyChanged(nameof(sDateTime));
            RaisePropertyChanged(nameof(sBatteryPercentage));
            RaisePropertyChanged(nameof(sISOReadingCurrentUnitsNoUnits));
            RaisePropertyChanged(nameof(sISOUnits));
            RaisePropertyChanged(nameof(LiveISOBackgroundColor));
            RaisePropertyChanged(nameof(sTotalReadingCurrentUnitsNoUnits));
            RaisePropertyChanged(nameof(LiveTotalBackgroundColor));
            RaisePropertyChanged(nameof(sBDUReadingCurrentUnitsNoUnits));
            RaisePropertyChanged(nameof(LiveBDUBackgroundColor));
            RaisePropertyChanged(nameof(bReportButtonEnabled));
            RaisePropertyChanged(nameof(bTestButtonEnabled));
        }
        /// <summary>
        /// Shows the information strings read at connect time, which may be empty if those reads
        /// failed.
        /// </summary>
        public RelayCommand OnInfoButtonClicked => new RelayCommand(() =>
        {
            App.ShowDeviceInfo(sSerialNumber, sHardwareVersion, sFirmwareVersion);
        });
        /// <summary>
        /// Unregistering and then registering the type again makes the container build a new
        /// instance next time it is asked, instead of handing back this one with the finished
        /// session's device state. Cleanup is then run on this instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<SP9080ReadingViewModel>();
            // Create a new one, ready for next time
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<SP9080ReadingViewModel>();
            Cleanup();
        }
    }
}
