using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

using Xamarin.Forms;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

using Acr.UserDialogs;

using DorviRen.Helpers;
using DorviRen.Resources.Enums;
using DorviRen.Models;
using DorviRen.Pages;
using DorviRen.Navigation;
using DorviRen.Utilities.Helpers;

using Rg.Plugins.Popup.Services;

namespace DorviRen.ViewModels
{
    public class SP700ReadingViewModel : BaseViewModel
    {
        public SettingsModel SettingsData => App.SettingsData;

        #region LibraryVariables
        public ReadingModel currentReading = new ReadingModel();

        public IList<IService> Services { get; private set; }
        public IService Service { get; private set; }
        public IService BatteryService { get; private set; }
        public IService DeviceService { get; private set; }
        public IService LoggerService { get; private set; }
        
        public ICharacteristic coreadingCharacteristic { get; private set; }
        public ICharacteristic batteryCharacteristic { get; private set; }
        public ICharacteristic serialnumberCharacteristic { get; private set; }
        public ICharacteristic hardwareversionCharacteristic { get; private set; }
        public ICharacteristic firmwareversionCharacteristic { get; private set; }
        public ICharacteristic loggerCharacteristic { get; private set; }

        public string sSerialNumber { get; private set; } = "";
        public string sHardwareVersion { get; private set; } = "";
        public string sFirmwareVersion { get; private set; } = "";
        
        public TabbedPage tabbedPages;
        public SP700LiveCOContentPage liveCOPage;
        public SP700AmbientCOContentPage ambientCOPage;
        public SP700LoggerContentPage loggerPage;

        bool bConnectedAndReady = false;

        private INavigationServiceOBDELIA _navigationService;
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;
        private DeviceListItemModel _selectedDevice;
        private IProgressDialog progressDialog;
        private bool bCOInitialisingPurge;

        private string sCOCharacteristicReading = "";
        #endregion

        #region PageVariables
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

        public LayoutOptions LayoutAmbientCOTimerLabelHorizontalOptions { get { return _layoutAmbientCOTimerLabelHorizontalOptions; } set { Set(ref _layoutAmbientCOTimerLabelHorizontalOptions, value); } }
        LayoutOptions _layoutAmbientCOTimerLabelHorizontalOptions = LayoutOptions.Start;


        public Thickness marginCOReading
        {
            get
            {
                return new Thickness(App.ScaleSize(20), 0);
            }
        }

        public Thickness marginCountDownTimerText
        {
            get
            {
                return new Thickness(App.ScaleSize(20), 0);
            }
        }

        public Thickness marginMinMaxAvg
        {
            get
            {
                return new Thickness(0, App.ScaleSize(10));
            }
        }

        public Thickness marginPicker
        {
            get
            {
                return new Thickness(App.ScaleSize(20), 0, 0, 0);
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
                return App.ScaleSize(10);
            }
        }

        public int iButtonFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public int iLiveCOTitleFontSize
        {
            get
            {
                return App.ScaleSize(30);
            }
        }

        public int iAmbientCOTitleFontSize
        {
            get
            {
                return App.ScaleSize(30);
            }
        }

        public int iLoggerTitleFontSize
        {
            get
            {
                return App.ScaleSize(30);
            }
        }

        public int iReadingFontSize
        {
            get
            {
                return App.ScaleSize(85);
            }
        }

        public int iUnitsFontSize
        {
            get
            {
                return App.ScaleSize(30);
            }
        }

        public int iHeaderLabelFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public GridLength gridlengthHeaderLabelFontSize
        {
            get
            {
                return new GridLength(2 * iHeaderLabelFontSize);
            }
        }

        public int iLabelFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public int iCountDownLabelFontSize
        {
            get
            {
                return App.ScaleSize(16);
            }
        }

        public int iAmbientCOReadingFontSize
        {
            get
            {
                return App.ScaleSize(22);
            }
        }

        public int iMinMaxAverageFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public int iMargin
        {
            get
            {
                return App.ScaleSize(4);
            }
        }

        public int iPadding
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public int iCornerRadius
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public int iBorderWidth
        {
            get
            {
                return App.ScaleSize(1);
            }
        }

        string _sPageTitle = "";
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

        bool _bPickersEnabled = true;
        public bool bPickersEnabled
        {
            get
            {
                return _bPickersEnabled;
            }
        }

        bool _bCountdownTimerPickerVisible = true;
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

        public Color LiveCOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        public Color LiveAmbientCOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        public Color MinAmbientCOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        public Color MaxAmbientCOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        public Color AverageAmbientCOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        public string sLiveCOTabHeading
        {
            get
            {
                return READINGTYPE.LIVECO.Description();
            }
        }

        public string sAmbientCOTabHeading
        {
            get
            {
                return READINGTYPE.AMBIENTCO.Description();
            }
        }

        public string sLoggerTabHeading
        {
            get
            {
                return READINGTYPE.LOGGER.Description();
            }
        }

        public string sBatteryLabel
        {
            get
            {
                return "Battery:";
            }
        }

        public string sAmbientCOTimerLabel
        {
            get
            {
                return "Countdown Timer";
            }
        }

        public string sCreateReportButtonLabel
        {
            get
            {
                return "Create Report";
            }
        }

        bool _bTestRunning = false;
        bool _bStopTest = false;
        int _iCountdownTimer = 0;
        string _sStartStopTestButtonLabel = "Start Test";
        public string sStartStopTestButtonLabel
        {
            get
            {
                if (_bTestRunning)
                {
                    _sStartStopTestButtonLabel = "Stop Test";
                    bCountdownTimerPickerVisible = false;
                    LayoutAmbientCOTimerLabelHorizontalOptions = LayoutOptions.Center;
                }
                else
                {
                    _sStartStopTestButtonLabel = "Start Test";
                    bCountdownTimerPickerVisible = true;
                    LayoutAmbientCOTimerLabelHorizontalOptions = LayoutOptions.Start;
                }
                return _sStartStopTestButtonLabel;
            }
        }

        #endregion

        private int _pageRefreshmS = 1000;
        private bool _pageRefreshTimerRunning = true;
        private Timer pageRefreshTimer;
        public int iBatteryRefreshPageCount = 0;
        public int iReadBatteryEveryXRefreshPage = 5;

        private int _loggerGetInfoAndUpdatePagemS = 1000;
        private bool _loggerGetInfoAndUpdatePageTimerRunning = true;
        private Timer loggerGetInfoAndUpdatePageTimer;

        private int _checkForDisconnectTimeoutmS = 2000;
        private bool _checkForDisconnectTimerRunning = true;
        private Timer checkForDisconnectTimer;
        private bool _bHideProgressCursorAfterPageRefresh = false;
        private bool _bReadingsUpdated = false;


        #region ReadingCharacteristicVariables
        private string _sCOReadingPPMNoUnits = "----";
        public string sDateTime
        {
            get
            {
                DateTime currentDateTime = DateTime.Now;
                return currentDateTime.ToString();
            }
        }

        public string sCOUnits
        {
            get
            {
                return "PPM";
            }
        }

        public string sCOReadingPPMNoUnits
        {
            get
            {
                // While the meter reports "Initializing", the purge flag is set and
                // CheckForInitialisingPurge shows the waiting popup. The same text fails TryParse,
                // so the reading displays "----".
                if (sCOCharacteristicReading.Contains("Initializing"))//if contains "Init"
                {
                    bCOInitialisingPurge = true;
                }
                else
                {
                    bCOInitialisingPurge = false;
                }

                // InvariantCulture is used so a device string like "12.5" parses the same on
                // phones set to comma-decimal locales. This getter is recomputed on every
                // RefreshPage and also sets the alarm colours as a side effect.
                if (!Double.TryParse(sCOCharacteristicReading, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,  out _dCOReadingPPM))
                {
                    _dCOReadingPPM = Double.NegativeInfinity;
                    _sCOReadingPPMNoUnits = "----";

                    LiveCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    LiveAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sCOReadingPPMNoUnits = string.Format("{0:F0}", _dCOReadingPPM);

                    // Red at or above the high alert level takes precedence. Orange applies only
                    // when iLocation is 0 and the reading is 350 PPM or more but below that level.
                    if (_dCOReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                    {
                        LiveCOBackgroundColor = Color.Red;

                    }
                    else if ((int)(App.SettingsData.iLocation) == 0 && _dCOReadingPPM >= 350.0)//outside
                    {
                        LiveCOBackgroundColor = Color.Orange;
                    }
                    else
                    {
                        LiveCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }

                    if (_dCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                    {
                        LiveAmbientCOBackgroundColor = Color.Red;
                    }
                    else
                    {
                        LiveAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }

                }

                return _sCOReadingPPMNoUnits;
            }
        }

        private double _dCOReadingPPM = Double.NegativeInfinity;

        private string _sCOReadingPPM = "----";
        /// <summary>
        /// This is the same parse-and-colour logic as sCOReadingPPMNoUnits, with " PPM" appended.
        /// Both are raised together, so the colours end up the same whichever runs last.
        /// </summary>
        public string sCOReadingPPM
        {
            get
            {
                if (sCOCharacteristicReading.Contains("Initializing"))//if contains "Init"
                {
                    bCOInitialisingPurge = true;
                }
                else
                {
                    bCOInitialisingPurge = false;
                }


                if (!Double.TryParse(sCOCharacteristicReading, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _dCOReadingPPM))
                {
                    _dCOReadingPPM = Double.NegativeInfinity;
                    _sCOReadingPPM = "----";

                    LiveCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    LiveAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sCOReadingPPM = string.Format("{0:F0} PPM", _dCOReadingPPM);

                    if (_dCOReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                    {
                        LiveCOBackgroundColor = Color.Red;

                    }
                    else if ((int)(App.SettingsData.iLocation) == 0 && _dCOReadingPPM >= 350.0)//outside
                    {
                        LiveCOBackgroundColor = Color.Orange;
                    }
                    else
                    {
                        LiveCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }

                    if (_dCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                    {
                        LiveAmbientCOBackgroundColor = Color.Red;
                    }
                    else
                    {
                        LiveAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }

                }

                return _sCOReadingPPM;
            }
        }
        #endregion

        #region AmbientCOReadingTimerVariables
        private int iCurrentCountdownTimerSecs = 1800;//30 mins
        private int iSetCountdownTimerSecs = 1800;//30 mins
        private string _sMinCOReadingPPM = "----";
        private string _sMaxCOReadingPPM = "----";
        private string _sAverageCOReadingPPM = "----";

        public string sMinTitle
        {
            get
            {
                return "Min";
            }
        }

        public string sMaxTitle
        {
            get
            {
                return "Max";
            }
        }

        public string sAverageTitle
        {
            get
            {
                return "Average";
            }
        }

        public string sMinCOReadingPPM
        {
            get
            {
                // NegativeInfinity means no sample yet, so "----" is shown instead of a number.
                if (Double.IsInfinity(_dTotalMinAmbientCOReadingPPM))
                {
                    _sMinCOReadingPPM = "----";
                    MinAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sMinCOReadingPPM = string.Format("{0:F0} PPM", _dTotalMinAmbientCOReadingPPM);

                    if (_dTotalMinAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                    {
                        MinAmbientCOBackgroundColor = Color.Red;
                    }
                    else
                    {
                        MinAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }
                return _sMinCOReadingPPM;
            }
        }

        public string sMaxCOReadingPPM
        {
            get
            {
                if (Double.IsInfinity(_dTotalMaxAmbientCOReadingPPM))
                {
                    _sMaxCOReadingPPM = "----";
                    MaxAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sMaxCOReadingPPM = string.Format("{0:F0} PPM", _dTotalMaxAmbientCOReadingPPM);

                    if (_dTotalMaxAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                    {
                        MaxAmbientCOBackgroundColor = Color.Red;
                    }
                    else
                    {
                        MaxAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }
                return _sMaxCOReadingPPM;
            }
        }
        public string sAverageCOReadingPPM
        {
            get
            {
                if (Double.IsInfinity(_dTotalAverageAmbientCOReadingPPM))
                {
                    _sAverageCOReadingPPM = "----";
                    AverageAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sAverageCOReadingPPM = string.Format("{0:F0} PPM", _dTotalAverageAmbientCOReadingPPM);

                    if (_dTotalAverageAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                    {
                        AverageAmbientCOBackgroundColor = Color.Red;
                    }
                    else
                    {
                        AverageAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }
                return _sAverageCOReadingPPM;
            }
        }

        public int iAmbientCOTimerMins
        {
            get
            {
                return SettingsData.iAmbientCOTimerMins;
            }
            set
            {
                if (SettingsData.iAmbientCOTimerMins != value)
                {
                    SettingsData.iAmbientCOTimerMins = value;
                    RaisePropertyChanged("iAmbientCOTimerMins");
                    iCurrentCountdownTimerSecs = SettingsData.iAmbientCOTimerMins * 60;
                    RaisePropertyChanged("sCountDownTimerText");
                }
            }
        }

        List<string> _listTimer60;
        public List<string> listTimer60
        {
            get
            {
                if (_listTimer60 == null)
                {
                    _listTimer60 = new List<string>();

                    // Picker index i maps to i+1 minutes, so the list runs from "1 min" to "60
                    // mins".
                    for (int i = 0; i < 60; i++)
                    {
                        if (i == 0)
                        {
                            _listTimer60.Add(string.Format("{0} min", i + 1));
                        }
                        else
                        {
                            _listTimer60.Add(string.Format("{0} mins", i + 1));
                        }
                    }
                }
                return _listTimer60;
            }
        }

        public string sCountDownTimerText
        {
            get
            {
                // "Cancelled" needs both a stop request and time still left. A run that reached 0
                // shows "Completed" even if stop was pressed afterwards.
                if (_bStopTest && iCurrentCountdownTimerSecs != 0)
                {
                    return "Cancelled";
                }

                if (iCurrentCountdownTimerSecs == 0)
                {
                    return "Completed";
                }

                // For example, 125 s left gives "2 Mins 5 Secs", and 59 s left gives "59 Secs".
                int iMins = iCurrentCountdownTimerSecs / 60;
                string sMinWord = iMins == 1 ? "Min" : "Mins";
                int iSecs = iCurrentCountdownTimerSecs % 60;
                string sSecWord = iSecs == 1 ? "Sec" : "Secs";

                if (iMins <= 0)
                {
                    return string.Format("{0} {1}", iSecs, sSecWord);
                }
                return string.Format("{0} {1} {2} {3}", iMins, sMinWord, iSecs, sSecWord);
            }
        }

        #endregion

        #region AmbientCOReadingCountDownTimerVariables
        private double _dTotalMinAmbientCOReadingPPM = Double.NegativeInfinity;
        private double _dTotalMaxAmbientCOReadingPPM = Double.NegativeInfinity;
        private double _dTotalAverageAmbientCOReadingPPM = Double.NegativeInfinity; 

        Guid serviceUUID = new Guid("ba2cc24b-9ba4-4316-a285-6687ffc3b6ae");

        Guid deviceserviceUUID = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
        Guid serialnumberUUID = new Guid("00002a25-0000-1000-8000-00805f9b34fb");
        Guid hardwareversionUUID = new Guid("00002a27-0000-1000-8000-00805f9b34fb");
        Guid firmwareversionUUID = new Guid("00002a26-0000-1000-8000-00805f9b34fb");


        Guid batteryserviceUUID = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        Guid batteryUUID = new Guid("00002a19-0000-1000-8000-00805f9b34fb");

        Guid coreadingUUID = new Guid("f758e745-300f-4f56-9d66-dabce7cc05a3");

        Guid loggerserviceUUID = new Guid("2192adbd-7735-4ee9-92d6-03d069989544");
        Guid loggerUUID = new Guid("dad5fee7-b949-4cb3-83ca-bcf22c077edb");

        #endregion

        public AsyncManualResetEvent LoggerReadBackTask = new AsyncManualResetEvent();
        #region SP700_LoggingVariables
        TimeSpan _timeSpanAvailableLogLogInterval = new TimeSpan(0, 0, 5);
        DateTime _dtAvailableLogStartDateTime;
        DateTime _dtAvailableLogEndDateTime;


        //Readings Found
        DateTime _dtLoggerMinReadingDateTime = System.DateTime.MinValue;
        DateTime _dtLoggerMaxReadingDateTime = System.DateTime.MinValue;
        double _dLoggerMinCOReadingPPM = Double.NegativeInfinity;
        double _dLoggerMaxCOReadingPPM = Double.NegativeInfinity;
        double _dLoggerAverageCOReadingPPM = Double.NegativeInfinity;

        DateTime _dtSelectedEndDateTime = DateTime.Now;
        TimeSpan _timeSpanSelectedEndTime = DateTime.Now.TimeOfDay;

        public TimeSpan timeSpanSelectedLogInterval = new TimeSpan(0,0,5);
        int _iLoggerIntervalMins = Int32.MinValue;
        int _iLoggerIntervalSecs = Int32.MinValue;
		bool _bAreLoggerSettingsValid;

        int _iCalculatedNumberofLogsWanted = 5;

        public int _iAvailableLogCurrentLogCount = 0;
        public int _iAvailableLogNumberofLogsWanted = 0;

        bool _bLoggerAvailable;
        bool _bLoggerRunning;
        bool _bLogDataAvailableForDownload;

        public TimeSpan dtLoggingElaspedTime = TimeSpan.Zero;//dtCurrentLogTime - dtStartLoggingTime
        public TimeSpan dtLoggingTimeLeft = TimeSpan.Zero;//dtWillFinishoggingTime - dtCurrentLogTime

        #endregion


        public string sLoggerTitle
        {
            get
            {
                if(bLoggerRunning)
                {
                    return "Logging";
                }
                else
                {
                    return "Logger";
                }
            }
        }

        public string sLoggerInfoText
        {
            get
            {
                return "The Logger feature allows you to start the device logging data to internal memory on the device at a set interval.\r\n\r\nOnce logging has started you can disconnect the App from the device and the device will continue to log the data to memory for you.";
            }
        }

        public int iLoggerInfoTextFontSize
        {
            get
            {
                return App.ScaleSize(12);
            }
        }

        public int iDownloadAvailableTitleFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public string sDownloadAvailableTitle
        {
            get
            {
                return string.Format("Download Available: {0:F}", _dtAvailableLogStartDateTime);
            }
        }

        public string sDownloadLogAndCreateReportTitle
        {
            get
            {
                return "Download Log & Create Report";
            }
        }

        public int iLoggerSettingsTitleFontSize
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public int iLoggerSettingsTextFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public string sLoggerSettingsTitle
        {
            get
            {
                return "Logger Settings";
            }
        }


        public string sEndDateTimeTitle
        {
            get
            {
                return "End Date/Time:";
            }
        }

        public string sIntervalTitle
        {
            get
            {
                return "Interval:";
            }
        }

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

        public int iLoggerIntervalMins
        {
            get
            {
                if(_iLoggerIntervalMins == Int32.MinValue)
                {
                    _iLoggerIntervalMins = timeSpanSelectedLogInterval.Minutes;
                }
                
                return _iLoggerIntervalMins;
            }
            set
            {
                if (Set(ref _iLoggerIntervalMins, value))
                {
                    // Until both pickers have been read, the other field still holds
                    // Int32.MinValue. That is why the getters fill it from
                    // timeSpanSelectedLogInterval on first access.
                    timeSpanSelectedLogInterval = new TimeSpan(0, _iLoggerIntervalMins, _iLoggerIntervalSecs);
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                }
            }
        }

        public int iLoggerIntervalSecs
        {
            get
            {
                if (_iLoggerIntervalSecs == Int32.MinValue)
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
                }
            }
        }

        List<string> _listLoggerMinsInterval;
        public List<string> listLoggerMinsInterval
        {
            get
            {
                if (_listLoggerMinsInterval == null)
                {
                    _listLoggerMinsInterval = new List<string>();

                    for (int i = 0; i < 60; i++)
                    {
                        _listLoggerMinsInterval.Add(string.Format("{0} mins", i));
                    }
                }
                return _listLoggerMinsInterval;
            }
        }

        List<string> _listLoggerSecsInterval;
        public List<string> listLoggerSecsInterval
        {
            get
            {
                if (_listLoggerSecsInterval == null)
                {
                    _listLoggerSecsInterval = new List<string>();

                    for (int i = 0; i < 60; i++)
                    {
                        _listLoggerSecsInterval.Add(string.Format("{0} secs", i));
                    }
                }
                return _listLoggerSecsInterval;
            }
        }

        string _sLoggingSettingsErrorMessage = "";
        public string sLoggingSettingsErrorMessage
        {
            get { return _sLoggingSettingsErrorMessage; }
            set
            {
                Set(ref _sLoggingSettingsErrorMessage, value);
            }
        }

        public Color pickerTitleColor
        {
            get
            {
                return AppResources.OBDELIAThemeColor();
            }
        }

        public int iPickerLabelFontSize
        {
            get
            {
                return App.ScaleSize(10);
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
        /// The log capacity limit is chosen from App.SelectedDeviceType.
        /// </summary>
        public int iMaxNumberofLogsAvailableOnDevice
        {
            get
            {
                if (App.SelectedDeviceType == DEVICETYPE.SP555 || App.SelectedDeviceType == DEVICETYPE.SP565 || App.SelectedDeviceType == DEVICETYPE.SP597)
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
			get { return _bAreLoggerSettingsValid; }
			set { Set(ref _bAreLoggerSettingsValid, value); }
		}

		public bool CheckLoggerSettingsAreValid()
        {
			bool bReturn = true;

			// The picked date and the picked time of day are merged into one end DateTime before
			// checking. Both setters call here, so either picker change re-validates.
			_dtSelectedEndDateTime = _dtSelectedEndDateTime.Date + timeSpanSelectedEndTime;
			// DateTime.Now is read once, so the "too soon" check and the log-count division use
			// the same instant.
			DateTime dtDateTimeNow = System.DateTime.Now; //use this so start is the same time for both checks
			// Minutes and Seconds are read from TimeSpan components, so intervals of an hour or
			// more never reach this range check as minutes above 59. A zero interval is refused.
			if (timeSpanSelectedLogInterval.Minutes < 0 || timeSpanSelectedLogInterval.Minutes > 59 || timeSpanSelectedLogInterval.Seconds < 0 || timeSpanSelectedLogInterval.Seconds > 59 || timeSpanSelectedLogInterval.TotalSeconds <= 0)
			{
				sLoggingSettingsErrorMessage = "Please change Logging 'Interval' to a valid number";
				bReturn = false;
			}
			else if (_dtSelectedEndDateTime < dtDateTimeNow + timeSpanSelectedLogInterval)
			{
				sLoggingSettingsErrorMessage = "Please change Logging 'End Date/Time' & 'Interval' to Enable 'Start Logging'";
				bReturn = false;
			}
			else
			{
                TimeSpan dtDifferenceTime = _dtSelectedEndDateTime - dtDateTimeNow;
                // This count is truncated, not rounded. For example, 3 min 59 s to the end with a
                // 00:00:30 interval gives 239 / 30 = 7 logs.
                _iCalculatedNumberofLogsWanted = (int)(dtDifferenceTime.TotalSeconds / timeSpanSelectedLogInterval.TotalSeconds);
                // The cap depends on device type: 5000 for SP555/SP565/SP597, 10000 otherwise.
                if (_iCalculatedNumberofLogsWanted > iMaxNumberofLogsAvailableOnDevice)
                {
                    sLoggingSettingsErrorMessage = string.Format("Please change settings so Log Count is < {0}.", iMaxNumberofLogsAvailableOnDevice);
                    bReturn = false;
                }

            }

			if(bReturn)
			{
                sLoggingSettingsErrorMessage = string.Format("Number of Logs to take: {0}.", _iCalculatedNumberofLogsWanted);
            }

			return bReturn;
		}

        public int iLoggingStatusTitleTextFontSize
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public int iLoggingStatusInfoTextFontSize
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public string sLogCountInfoTitle
        {
            get
            {
                return "Log Count";
            }
        }

        public string sLogCountInfo
        {
            get
            {
                return string.Format("{0} of {1}", _iAvailableLogCurrentLogCount, _iAvailableLogNumberofLogsWanted);
            }
        }

        public string sLoggingElaspedTimeTitle
        {
            get
            {
                return "Logging Elasped Time";
            }
        }

        public string sLoggingElaspedTime
        {
            get
            {
                return string.Format("{0:hh\\:mm\\:ss}", dtLoggingElaspedTime);
            }
        }

        public string sLoggingTimeLeftTitle
        {
            get
            {
                return "Logging Time Left";
            }
        }

        public string sLoggingTimeLeft
        {
            get
            {
                return string.Format("{0:hh\\:mm\\:ss}", dtLoggingTimeLeft);
            }
        }

        public string sLoggingIntervalTitle
        {
            get
            {
                return "Logging Interval";
            }
        }

        public string sLoggingInterval
        {
            get
            {
                string sMinWord;
                if(_timeSpanAvailableLogLogInterval.Minutes == 1)
                {
                    sMinWord = "minute";
                }
                else
                {
                    sMinWord = "minutes";
                }

                string sSecWord;
                if (_timeSpanAvailableLogLogInterval.Seconds == 1)
                {
                    sSecWord = "second";
                }
                else
                {
                    sSecWord = "seconds";
                }

                return string.Format("{0} {1} : {2} {3}", _timeSpanAvailableLogLogInterval.Minutes, sMinWord, _timeSpanAvailableLogLogInterval.Seconds, sSecWord);
            }
        }

        public string sExpectedLogEndDateTimeTitle
        {
            get
            {
                return "Expected End Date/Time";
            }
        }

        public string sExpectedLogEndDateTime
        {
            get
            {
                return string.Format("{0:F}", _dtAvailableLogEndDateTime);
            }
        }

        public bool bLoggerAvailable
        {
            get { return _bLoggerAvailable; }
            set { Set(ref _bLoggerAvailable, value); }
        }

        public bool bLoggerRunning
        {
            get { return _bLoggerRunning; }
            set
            {
                if (Set(ref _bLoggerRunning, value))
                {
                    RaisePropertyChanged("sLoggerTitle");
                    RaisePropertyChanged("sStartStopLoggerButtonLabel");
                    RaisePropertyChanged("rowHeightLoggingStartedDisplay");
                    RaisePropertyChanged("rowHeightLoggingStoppedDisplay");

                    if(_bLoggerRunning)
                    {
                        bAreLoggerSettingsValid = true;
                    }
                }
            }
        }

        public bool bLogDataAvailableForDownload
        {
            get { return _bLogDataAvailableForDownload; }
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
                    return new GridLength(0.0);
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
                    return new GridLength(0.0);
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
                    return new GridLength(0.0);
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

        public RelayCommand OnStartStopLoggingButtonClicked { get { return new RelayCommand(async () => { await StartStopLogging(); }); } }

        public async Task StartStopLogging()
        {
            if(bLoggerRunning == false) //start logging data
            {
                // A confirm prompt is only shown when logged data is already waiting. Starting a
                // new log overwrites it on the device.
                bool bConfirm = !bLogDataAvailableForDownload;
                if(!bConfirm)
                {
                    bConfirm = await _userDialogs.ConfirmAsync("This will overwrite any logged data on the device.  Continue?", "Start Logging", "Yes", "No");
                }

                if (bConfirm)
                {
					bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
					if(!bAreLoggerSettingsValid)
                    {
                        return;
                    }
                    _userDialogs.ShowLoading("");

                    // The order matters. Clock, interval and end index are set before START, so
                    // the device logs against the values checked just above. The end index is the
                    // _iCalculatedNumberofLogsWanted from that check.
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
            else //stop logging
            {
                _userDialogs.ShowLoading("");

                // The info timer is stopped before STOP is sent, so its own logger round trip does
                // not take a read-back meant for these commands.
                StoploggerGetInfoAndUpdatePageTimer();

                await SendLoggerCommand(LOGGERCMD.STOP);
                await GetLoggerStatusAndUpdate();
                await GetLoggerInfoAndUpdate();

                _userDialogs.HideLoading();

                // Download is only offered when the status refresh above reports at least one
                // stored log.
                bool bConfirm = bLogDataAvailableForDownload;
                if(bConfirm)
                {
                    bConfirm = await _userDialogs.ConfirmAsync("Would you like to download the logged data now?", "Download Data", "Yes", "No");
                }

                if(bConfirm)
                {
                    await DownloadLogAndCreateReport();                    
                }
            }
        }

        public RelayCommand OnDownloadLogAndCreateReportButtonClicked { get { return new RelayCommand(async () => { await DownloadLogAndCreateReport(); }); } }

        public async Task DownloadLogAndCreateReport()
        {
            GETLOGRETURNCODE getlogReturnCode = GETLOGRETURNCODE.ERROR;

            // This loop repeats until the download completes, is cancelled, or the user declines a
            // retry. NOT_DATA_AVAILABLE and LOGGER_NOT_AVAILABLE also lead to the retry prompt,
            // because they are not COMPLETED. Each attempt starts from no sub-readings, so those
            // of a cancelled download are not kept.
            while (true)
            {
                currentReading.subReadings.Clear();
                getlogReturnCode = await GetLoggerDataAndUpdate();

                if (getlogReturnCode == GETLOGRETURNCODE.CANCELLED)
                {
                    break;
                }

                if (getlogReturnCode != GETLOGRETURNCODE.COMPLETED)
                {
                    // On a failed attempt, sub-readings gathered so far are discarded before
                    // retrying. Each attempt restarts from index 0, so stale entries would
                    // otherwise duplicate.
                    currentReading.subReadings.Clear();

                    if (!(await _userDialogs.ConfirmAsync("Would you like to retry?", "Error Downloading", "Yes", "No")))
                    {
                        break;
                    }
                }
                else
                {
                    await ShowReportPage(App.SelectedReadingType);
                    break;
                }

            }
        }

        string _sBatteryPercentage = "";
        public string sBatteryPercentage
        {
            get
            {
                return _sBatteryPercentage;
            }
        }

        Color _colorBatteryPercentage = Color.Green;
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
        /// This semaphore is static, so every instance shares it. It lets only one characteristic
        /// read or write run at a time on the link.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);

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

            // The logger tab is only offered when the firmware version string contains "-LOG". An
            // unread or failed version string leaves it hidden.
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

        async Task ReadBattery()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                byte[] sReceivedBytes = new byte[] { };
                if (batteryCharacteristic != null)
                {
                    sReceivedBytes = await batteryCharacteristic.ReadAsync();
                    if (sReceivedBytes != null)
                    {
                        // Only the first byte is used, as a percentage. Above 50 shows green,
                        // 26–50 dark orange, and 25 or below red. An empty array leaves the
                        // previous text and colour unchanged.
                        foreach (byte sReceivedByte in sReceivedBytes)
                        {
                            int iBatteryCapacity = Convert.ToInt32(sReceivedByte);
                            if (iBatteryCapacity > 50)
                            {
                                ColorBatteryPercentage = Color.Green;
                            }
                            else if (iBatteryCapacity > 25 && iBatteryCapacity <= 50)
                            {
                                ColorBatteryPercentage = Color.DarkOrange;
                            }
                            else
                            {
                                ColorBatteryPercentage = Color.Red;
                            }
                            _sBatteryPercentage = iBatteryCapacity.ToString();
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

        async Task<bool> WriteLoggerCharacteristic(string sCMD)
        {
            // With no logger characteristic the method returns false without taking the semaphore,
            // and callers treat that as "Error".
            if (loggerCharacteristic != null)
            {
                await semaphoreSlimBLE.WaitAsync();
                try
                {
                    Debug.WriteLine("Writing Logger CMD: " + sCMD);

                    byte[] sBytes = Encoding.UTF8.GetBytes(sCMD);
                    await loggerCharacteristic.WriteAsync(sBytes);
                    return true;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Unable to Write Characteristic Error: " + ex.Message);
                    return false;
                }
                finally
                {
                    semaphoreSlimBLE.Release();
                }
            }
            return false;
        }

        async Task SendLoggerCommand(LOGGERCMD loggerCMD)
        {
            if (bLoggerAvailable == false)
            {
                return;
            }

            // Empty replies and "Error" are reported. "Timeout" is ignored quietly here.
            string sReadReturn = await WriteReadLoggerCharacteristic(loggerCMD);

            if (sReadReturn == "" || sReadReturn == "Error")
            {
                //check because this check after disconnect
                if (bConnectedAndReady)
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
        }

        async Task GetLoggerStatusAndUpdate()
        {
            if (bLoggerAvailable == false)
            {
                return;
            }

            string sReadReturn = await WriteReadLoggerCharacteristic(LOGGERCMD.GETCURRENTSTATUS);

            if (sReadReturn == "" || sReadReturn == "Error")
            {
                //check because this check after disconnect
                if (bConnectedAndReady)
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
            else if (sReadReturn != "Timeout")
            {
                // Only replies containing "logSTOP" or "logSTART" change the running flag. Any
                // other reply leaves it unchanged.
                if (sReadReturn.Contains("logSTOP"))
                {
                    bLoggerRunning = false;
                }
                else if (sReadReturn.Contains("logSTART"))
                {
                    bLoggerRunning = true;
                }
            }
        }

        async Task GetLoggerInfoAndUpdate()
        {
            if (bLoggerAvailable == false)
            {
                return;
            }

            string sReadReturn = await WriteReadLoggerCharacteristic(LOGGERCMD.GETCURRENTLOGINFO);

            if (sReadReturn == "" || sReadReturn == "Error")
            {
                //check because this check after disconnect
                if (bConnectedAndReady)
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
            else if (sReadReturn != "Timeout")
            {

                _iAvailableLogCurrentLogCount = 0;
                _iAvailableLogNumberofLogsWanted = 0;

                if (sReadReturn.Contains(" "))
                {
                    string[] sInfoReturn = sReadReturn.Split(' ');
                    if (sInfoReturn != null)
                    {
                        if (sInfoReturn.Length != 6)
                        {
                            return;
                        }

                        // The expected reply is six space-separated fields. From the prefixes
                        // stripped here, these are L: count, D: date, T: time, I: interval and B:
                        // end index. Any other field count leaves both counts at 0 and returns
                        // without updating the page.
                        _iAvailableLogCurrentLogCount = Convert.ToInt32(sInfoReturn[0].Replace("L:", ""));
                        if (_iAvailableLogCurrentLogCount < 0)
                        {
                            _iAvailableLogCurrentLogCount = 0;
                        }

                        string strDate = sInfoReturn[1].Replace("D:", "");
                        // Placeholder values ("-1", or a date containing "00") are replaced with a
                        // fixed parsable date, so ParseExact below does not throw on an unset
                        // logger.
                        if (strDate.Contains("-1") || strDate.Contains("00"))
                        {
                            strDate = "1999/01/01";
                        }

                        // The device separates time parts with '/'. They are turned into ':' so
                        // TimeSpan.Parse and the "HH:mm:ss" format accept them.
                        string strTime = sInfoReturn[2].Replace("T:", "").Replace("/", ":");
                        if (strTime.Contains("-1"))
                        {
                            strTime = "00:00:00";
                        }

                        string strInterval = sInfoReturn[3].Replace("I:", "").Replace("/", ":");
                        // An unset or zero interval is forced to 5 s. That keeps the end-time and
                        // timestamp arithmetic from collapsing to the start time.
                        if (strInterval.Contains("-1") || strInterval.Contains("00:00:00"))
                        {
                            strInterval = "00:00:05";
                        }

                        // One B: field serves as both the full-buffer size and the end log index.
                        // Negative values are clamped to 0.
                        _iAvailableLogNumberofLogsWanted = Convert.ToInt32(sInfoReturn[4].Replace("B:", ""));//this is b for both the full buffer and the end log
                        if (_iAvailableLogNumberofLogsWanted < 0)
                        {
                            _iAvailableLogNumberofLogsWanted = 0;
                        }

                        _timeSpanAvailableLogLogInterval = TimeSpan.Parse(strInterval);
                        string strDateTime = strDate + " " + strTime;
                        _dtAvailableLogStartDateTime = DateTime.ParseExact(strDateTime, "yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                        if (_iAvailableLogCurrentLogCount > 0)
                        {
                            bLogDataAvailableForDownload = true;
                        }
                        else
                        {
                            bLogDataAvailableForDownload = false;
                        }

                        // End time is start + interval × wanted count. For example, a 00:00:05
                        // interval with 720 logs ends 1 hour after start. Elapsed time and time
                        // left are measured against the phone's clock, so time left goes negative
                        // once the end has passed.
                        _dtAvailableLogEndDateTime = _dtAvailableLogStartDateTime + TimeSpan.FromTicks(_timeSpanAvailableLogLogInterval.Ticks * _iAvailableLogNumberofLogsWanted);
                        DateTime dtCurrentLogTime = DateTime.Now;
                        dtLoggingElaspedTime = dtCurrentLogTime - _dtAvailableLogStartDateTime;
                        dtLoggingTimeLeft = _dtAvailableLogEndDateTime - dtCurrentLogTime;

                        UpdateLoggerPageData();
                    }
                }
            }
        }

        async Task<GETLOGRETURNCODE> GetLoggerDataAndUpdate()
        {

            if (bLoggerAvailable == false)
            {
                return GETLOGRETURNCODE.LOGGER_NOT_AVAILABLE;
            }

            if (bLogDataAvailableForDownload == false)
            {
                return GETLOGRETURNCODE.NOT_DATA_AVAILABLE_ERROR;
            }

            CancellationTokenSource cts = new CancellationTokenSource();

            progressDialog = _userDialogs.Progress(new ProgressDialogConfig
            {
                Title = "Downloading Logged Data",
                CancelText = "Cancel",
                IsDeterministic = true,
                OnCancel = cts.Cancel
            });

            if (progressDialog != null)
            {
                progressDialog.Show();
            }

            GETLOGRETURNCODE getlogReturnCode = GETLOGRETURNCODE.ERROR;

            int iPercentage = 0;
            int iCurrentReadLogCount = 0;

            int iLogNumberReceived = 0;
            double dReceivedCO = 0.0;

            bool bSuccess = false;

            string[] sReadings = null;

            DateTime dtSubReadingTakenDateTime = _dtAvailableLogStartDateTime;


            bool bStartSuccess = await WriteLoggerCharacteristic(LOGGERCMD.GETALLLOGGEDDATASTART.Description());

            if (bStartSuccess)
            {
                while (true)
                {
                    if (cts.Token.IsCancellationRequested)
                    {
                        getlogReturnCode = GETLOGRETURNCODE.CANCELLED;
                        break;
                    }

                    try
                    {
                        // LoggerReadBackTask is signalled by loggerCharacteristicOnValueUpdated
                        // with each notification's string, and each wait here is capped at 5000
                        // ms. Reset is called straight after, so the next notification is not
                        // mixed up with one that was already read.
                        string sReadReturn = await LoggerReadBackTask.WaitAsync(5000);
                        LoggerReadBackTask.Reset();

                        // "OK"/"ok" lines are acknowledgements, not data, so they are skipped. Any
                        // line that holds "ok" anywhere is skipped the same way, so this check
                        // runs before any parsing.
                        if (sReadReturn.Contains("OK") || sReadReturn.Contains("ok"))
                        {
                            continue;//keep going
                        }
                        else if (string.IsNullOrEmpty(sReadReturn) || sReadReturn.Contains("Error"))
                        {
                            getlogReturnCode = GETLOGRETURNCODE.ERROR;
                            break;
                        }
                        else if (sReadReturn.Contains("Timeout"))
                        {
                            getlogReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                            break;
                        }

                        sReadReturn = sReadReturn.Trim();
                        bSuccess = false;

                        // A notification may carry several "index:value" pairs separated by
                        // spaces, or a single pair. Text with neither a space nor a colon falls
                        // through to EXTRACT_ERROR below.
                        if (sReadReturn.Contains(" "))
                        {
                            sReadings = sReadReturn.Split(' ');
                            bSuccess = true;

                        }
                        else if (sReadReturn.Contains(":"))
                        {
                            sReadings = new string[1];
                            sReadings[0] = sReadReturn;
                            bSuccess = true;
                        }

                        if (bSuccess && sReadings != null)
                        {
                            bool bStopReading = false;

                            foreach (string sReading in sReadings)
                            {

                                if (!string.IsNullOrEmpty(sReading))
                                {
                                    if (sReading.Contains(":"))//so no error "10, None, type"
                                    {
                                        string[] sReadingConstituents = sReading.Split(':');
                                        if (sReadingConstituents != null)
                                        {
                                            if (sReadingConstituents.Length != 2 || string.IsNullOrEmpty(sReadingConstituents[0]) || string.IsNullOrEmpty(sReadingConstituents[1]))
                                            {
                                                getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                bStopReading = true;
                                                break;
                                            }

                                            iLogNumberReceived = Convert.ToInt32(sReadingConstituents[0]);
                                            dReceivedCO = Convert.ToDouble(sReadingConstituents[1], System.Globalization.CultureInfo.InvariantCulture);

                                            // Log indexes must arrive in order starting at 0. A
                                            // gap or a repeat stops the download with
                                            // EXTRACT_ERROR rather than silently misplacing
                                            // readings.
                                            if (iCurrentReadLogCount != iLogNumberReceived)
                                            {
                                                getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                bStopReading = true;
                                                break;
                                            }

                                            SubReadingModel subReading = new SubReadingModel();
                                            subReading.guidItemID = Guid.NewGuid();
                                            // Timestamps are not sent by the device. They are
                                            // rebuilt from the log start time plus one interval
                                            // per reading, so reading 0 is stamped start + 1
                                            // interval. For example, a 00:00:05 interval puts the
                                            // third reading (index 2) at start + 15 s.
                                            dtSubReadingTakenDateTime = dtSubReadingTakenDateTime + _timeSpanAvailableLogLogInterval;
                                            subReading.dtDateTimeReadingTaken = dtSubReadingTakenDateTime;
                                            subReading.dCOReadingPPM = dReceivedCO;


                                            currentReading.subReadings.Add(subReading);

                                            iCurrentReadLogCount++;

                                            // Integer percent of the expected count. For example,
                                            // 37 of 150 gives 24. If _iAvailableLogCurrentLogCount
                                            // were 0 the division would give infinity, but the
                                            // bLogDataAvailableForDownload check above only passes
                                            // when the count is above 0.
                                            iPercentage = (int)(((double)(iCurrentReadLogCount) / (double)(_iAvailableLogCurrentLogCount)) * 100);

                                            if (progressDialog != null)
                                            {
                                                if (progressDialog.IsShowing)
                                                {
                                                    progressDialog.PercentComplete = iPercentage;
                                                }
                                            }

                                            // Completion is judged only by reaching the count
                                            // reported by the last GETCURRENTLOGINFO. Any extra
                                            // pairs in the same notification after that point are
                                            // ignored.
                                            if (iCurrentReadLogCount == _iAvailableLogCurrentLogCount)
                                            {
                                                getlogReturnCode = GETLOGRETURNCODE.COMPLETED;
                                                bStopReading = true;
                                                break;
                                            }
                                            continue;
                                        }
                                    }
                                }
                                // This is reached for an empty token, a token without ':', or a
                                // null split result. Any of these ends the download with
                                // EXTRACT_ERROR.
                                getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                bStopReading = true;
                                break;
                            }

                            if (bStopReading)
                            {
                                break;
                            }
                            continue;

                        }

                        getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                        break;

                    }
                    catch (TimeoutException)
                    {
                        getlogReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                        break;
                    }
                    catch (TaskCanceledException)
                    {
                        getlogReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                        break;
                    }
                    catch (Exception)
                    {
                        getlogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                        break;
                    }
                }
            }
            else
            {
                getlogReturnCode = GETLOGRETURNCODE.SEND_ERROR;

            }

            // The stop command is sent on every exit path, including cancel, timeout and send
            // failure, so the device leaves its dump mode.
            await SendLoggerCommand(LOGGERCMD.GETALLLOGGEDDATASTOP);


            if (progressDialog != null)
            {
                if (progressDialog.IsShowing)
                {
                    progressDialog.Hide();
                }
            }

            return getlogReturnCode;
        }

        async Task<string> WriteReadLoggerCharacteristic(LOGGERCMD loggerCMD, int aiTimeoutmS = 5000)
        {
            string sCommand = "";

            sCommand = loggerCMD.Description();

            // Parameter commands append values as '/'-separated fields ending in "/ \r\n". For
            // example, an interval of 0 h 1 min 30 s becomes "0/1/30/ \r\n" after the command
            // text.
            if (loggerCMD == LOGGERCMD.SETCURRENTDATE)
            {
                string strCurrentDateTime = DateTime.Now.ToString("yyyy:MM:dd", System.Globalization.CultureInfo.InvariantCulture);
                string strDateTime = strCurrentDateTime.Replace(":", "/");
                strDateTime += "/ \r\n";
                sCommand += strDateTime;
            }
            else if (loggerCMD == LOGGERCMD.SETCURRENTTIME)
            {
                string strCurrentDateTime = DateTime.Now.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                string strDateTime = strCurrentDateTime.Replace(":", "/");
                strDateTime += "/ \r\n";
                sCommand += strDateTime;
            }
            else if (loggerCMD == LOGGERCMD.SETINTERVAL)
            {
                string strIntervalTime = string.Format("{0}/{1}/{2}", timeSpanSelectedLogInterval.Hours, timeSpanSelectedLogInterval.Minutes, timeSpanSelectedLogInterval.Seconds);
                strIntervalTime += "/ \r\n";
                sCommand += strIntervalTime;
            }
            else if (loggerCMD == LOGGERCMD.SETENDLOGINDEX)
            {
                string strEndIndex = _iCalculatedNumberofLogsWanted.ToString();
                strEndIndex += "/ \r\n";
                sCommand += strEndIndex;
            }

            string sReadReturn = "";

            bool bWriteSuccess = await WriteLoggerCharacteristic(sCommand);

            if (bWriteSuccess)
            {
                try
                {
                    // Only TaskCanceledException is turned into "Timeout". Any other exception
                    // from the wait goes back to the caller.
                    sReadReturn = await LoggerReadBackTask.WaitAsync(aiTimeoutmS);
                    LoggerReadBackTask.Reset();

                    return sReadReturn;
                }
                catch (TaskCanceledException)
                {
                    return "Timeout";
                }
            }
            else
            {
                sReadReturn = "Error";
            }

            return sReadReturn;
        }

        public async Task LoggerPopup(string sMessage, Color clrBackColor)
        {
            if (App.VMLocator.AlertPageVM.bVisible == false)
            {
                App.VMLocator.AlertPageVM.bVisible = true;
                AlertPage popupPage = new AlertPage();
                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.OKMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(this.sLoggerTitle);
                App.VMLocator.AlertPageVM.SetMessageText(sMessage);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(clrBackColor);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                await PopupNavigation.Instance.PushAsync(popupPage);
            }
        }

        /// <summary>
        /// The view model is re-registered so the next open of this page gets a fresh instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<SP700ReadingViewModel>();
            SimpleIoc.Default.Register<SP700ReadingViewModel>();
            Cleanup();
        }

        #region ConstructorPageAppearingAndSwitchTabs

        /// <summary>
        /// Initializes a new instance of the ReadingViewModel class.
        /// </summary>
        public SP700ReadingViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            checkForDisconnectTimer = new Timer(CheckForDisconnectTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            pageRefreshTimer = new Timer(PageRefreshTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            loggerGetInfoAndUpdatePageTimer = new Timer(loggerGetInfoAndUpdatePageTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            _navigationService = navigationService ?? throw new ArgumentNullException("navigationService");
            _userDialogs = userDialogs;
            _bluetoothLe = bluetoothLe;

            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            Messenger.Default.Register<DeviceListItemModel>(this, (selectedDevice) =>
            {
                InitialiseForFirstRunAndConnectToDevice(selectedDevice);
            });

            // The reset message is only acted on when the SP700 is the selected device type.
            // Restarting notifications runs off the UI thread.
            Messenger.Default.Register<string>(this, message =>
            {
                if (App.SelectedDeviceType == DEVICETYPE.SP700)
                {
                    if (string.Equals(message, "ClearCurrentReadingAndRestartUpdatesAndTimers"))
                    {
                        currentReading.ClearDetails();
                        _ = System.Threading.Tasks.Task.Run(async () =>
                        {
                            await StartUpdatesAndTimersAsync();
                        });
                    }
                }
                return;
            });
        }

        void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType == DEVICETYPE.SP700)
            {
                ClearDataReadyForNextDevice();
                _selectedDevice = selectedDevice;
                currentReading.sReferenceID = "";
                RefreshPage();

                App.SelectedReadingType = READINGTYPE.LIVECO;
                if (selectedDevice.IsConnected == false)
                {
                    ConnectToDevice(selectedDevice);
                }
                else
                {
                    _ = GetServicesAndCharacteristics(selectedDevice);
                }
            }
        }

        void ClearDataReadyForNextDevice()
        {
            currentReading.ClearDetails();

            bConnectedAndReady = false;
            sCOCharacteristicReading = "";
            _dCOReadingPPM = Double.NegativeInfinity;
            _dTotalMinAmbientCOReadingPPM = Double.NegativeInfinity;
            _dTotalMaxAmbientCOReadingPPM = Double.NegativeInfinity;
            _dTotalAverageAmbientCOReadingPPM = Double.NegativeInfinity;

            _bTestRunning = false;
            _bStopTest = false;
            RaisePropertyChanged("iAmbientCOTimerMins");
            iCurrentCountdownTimerSecs = iAmbientCOTimerMins * 60;
            RaisePropertyChanged("sCountDownTimerText");

            Service = null;
            BatteryService = null;
            DeviceService = null;
            coreadingCharacteristic = null;
            batteryCharacteristic = null;
            serialnumberCharacteristic = null;
            hardwareversionCharacteristic = null;
            firmwareversionCharacteristic = null;
            LoggerService = null;
            loggerCharacteristic = null;
            bCOInitialisingPurge = false;

            StopCheckForDisconnectTimer();
            StopPageRefreshTimer();
            StoploggerGetInfoAndUpdatePageTimer();
            _bHideProgressCursorAfterPageRefresh = false;
            _bReadingsUpdated = false;
            iBatteryRefreshPageCount = 0;
        }

        public void InitialiseTabbedPages()
        {
            liveCOPage = new SP700LiveCOContentPage();
            tabbedPages.Children.Add(liveCOPage);
            ambientCOPage = new SP700AmbientCOContentPage();
            tabbedPages.Children.Add(ambientCOPage);
            loggerPage = new SP700LoggerContentPage();
        }

        public void UpdateTabbedPages()
        {
            if (tabbedPages == null)
            {
                return;
            }
            // While a test runs, only the ambient tab stays, so the user cannot leave the test
            // view.
            if (_bTestRunning) // remove live CO  and logger tabs when test running
            {

                if (liveCOPage != null && tabbedPages.Children.Contains(liveCOPage))
                {
                    tabbedPages.Children.Remove(liveCOPage);
                }
                if (loggerPage != null && tabbedPages.Children.Contains(loggerPage))
                {
                    tabbedPages.Children.Remove(loggerPage);
                }
            }
            else
            {
                if (liveCOPage != null && !tabbedPages.Children.Contains(liveCOPage))
                {
                    tabbedPages.Children.Insert(0, liveCOPage);
                }
                if (bLoggerAvailable && loggerPage != null && !tabbedPages.Children.Contains(loggerPage))
                {
                    // Index 2 assumes the live and ambient tabs are both present before it.
                    tabbedPages.Children.Insert(2, loggerPage);
                }
            }
        }

        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            // if logging data, stop get logger info timer
            if (currentPage is SP700LiveCOContentPage)
            {
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                {
                    StoploggerGetInfoAndUpdatePageTimer();
                }
                App.SelectedReadingType = READINGTYPE.LIVECO;
            }
            else if (currentPage is SP700AmbientCOContentPage)
            {
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                {
                    StoploggerGetInfoAndUpdatePageTimer();
                }
                App.SelectedReadingType = READINGTYPE.AMBIENTCO;
            }
            else if (currentPage is SP700LoggerContentPage)
            {
                App.SelectedReadingType = READINGTYPE.LOGGER;
                StartloggerGetInfoAndUpdatePageTimer();
            }
            RefreshPage();
        }

        #endregion

        #region BluetoothScanConnectAndDisconnectFunctions

        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            // Any device already connected is dropped first, so only the selected meter is linked.
            foreach (var connectedDevice in Adapter.ConnectedDevices)
            {
                await Adapter.DisconnectDeviceAsync(connectedDevice);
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

        private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
            {
                return true;
            }

            if (showPrompt)
            {
                if (await _userDialogs.ConfirmAsync("Connect to device '" + device.sName + "'?") == false)
                {
                    DisconnectAndGoBackXPages(1);
                    return false;
                }
            }
            try
            {
                CancellationTokenSource cts = new CancellationTokenSource();

                progressDialog = _userDialogs.Progress(new ProgressDialogConfig
                {
                    Title = "Connecting to '" + device.sName + " " + device.sSN + "'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cts.Cancel
                });

                if (progressDialog != null)
                {
                    progressDialog.Show();
                }

                await Adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(autoConnect: false, forceBleTransport: false), cts.Token);
                return true;
            }
            catch (Exception)
            {
                await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nReturning to Scan Screen");
                DisconnectAndGoBackXPages(1);
                return false;
            }
            finally
            {
                device.Update();
            }
        }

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
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }
                

                try
                {
                    coreadingCharacteristic = await Service.GetCharacteristicAsync(coreadingUUID);
                    if (coreadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: CO");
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
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }

                return;
            }
            catch (Exception)
            {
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
        /// Updates are stopped before disconnecting, so the handlers and timers do not run against
        /// a closing link.
        /// </summary>
        async void DisconnectAndGoBackXPages(int iNumberofPages)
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


            if (App.SettingsData.iReminderMessages == SHOWHIDE.SHOW && App.VMLocator.AlertPageVM.bVisible == false)
            {
                App.VMLocator.AlertPageVM.bVisible = true;
                AlertPage popupPage = new AlertPage();
                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                Device.BeginInvokeOnMainThread(async () => {
                    await PopupNavigation.Instance.PushAsync(popupPage);
                });
            }

            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        /// <summary>
        /// This is ignored unless the watchdog is armed, so connection-lost events during a
        /// deliberate teardown do not prompt.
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

        private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }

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
            catch (Exception e)
            {
                await _userDialogs.AlertAsync(e.Message, "Disconnect error");
            }
            finally
            {
                device.Update();
                _userDialogs.HideLoading();
            }
        }

        #endregion

        #region UpdatesAndTimers
        /// <summary>
        /// Each notification subscription gets up to 4 attempts, 100 ms apart. The handler is
        /// detached after a failed attempt, so a retry does not subscribe twice.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            int iRetryCount = 0;
            while (true)
            {
                try
                {
                    if (coreadingCharacteristic != null)
                    {
                        coreadingCharacteristic.ValueUpdated += coreadingCharacteristicOnValueUpdated;
                        await coreadingCharacteristic.StartUpdatesAsync();
                    }
                    break;
                }
                catch
                {
                    if (coreadingCharacteristic != null)
                    {
                        coreadingCharacteristic.ValueUpdated -= coreadingCharacteristicOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await System.Threading.Tasks.Task.Delay(100);
                }
            }

            iRetryCount = 0;
            while (true)
            {
                try
                {
                    if (loggerCharacteristic != null)
                    {
                        loggerCharacteristic.ValueUpdated += loggerCharacteristicOnValueUpdated;
                        await loggerCharacteristic.StartUpdatesAsync();
                    }
                    break;
                }
                catch
                {
                    if (loggerCharacteristic != null)
                    {
                        loggerCharacteristic.ValueUpdated -= loggerCharacteristicOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await System.Threading.Tasks.Task.Delay(100);
                }
            }

            // The ready flag is only set once both subscriptions succeed. It gates the report and
            // test buttons and the logger error popups.
            bConnectedAndReady = true;
            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bTestButtonEnabled");
            StartCheckForDisconnectTimer();

            await RefreshPage(); // just so there is something to show

            // The connecting progress dialog stays up until the first timer-driven refresh, then
            // this flag hides it once.
            _bHideProgressCursorAfterPageRefresh = true;
            StartPageRefreshTimer();
        }

        /// <summary>
        /// _bReadingsUpdated is primed true so the first watchdog check does not fire before any
        /// notification has arrived.
        /// </summary>
        void StartCheckForDisconnectTimer()
        {
            _bReadingsUpdated = true;
            _checkForDisconnectTimerRunning = true;
            checkForDisconnectTimer.Change(0, Timeout.Infinite);
        }

        void StopCheckForDisconnectTimer()
        {
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// This is a one-shot watchdog that re-arms itself. Each 2000 ms period must see at least
        /// one CO or logger notification, or the link is treated as lost.
        /// </summary>
        public void CheckForDisconnectTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_checkForDisconnectTimerRunning)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {
                        if (_bReadingsUpdated)
                        {
                            _bReadingsUpdated = false;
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

        async void DisconnectAndSendConnectionLost()
        {
            if (_selectedDevice.IsConnected)
            {
                await DisconnectDevice(_selectedDevice);
            }
            OnDeviceConnectionLost(this, new DeviceErrorEventArgs() { Device = _selectedDevice.Device });
        }
        #endregion

        void StartPageRefreshTimer()
        {
            _pageRefreshTimerRunning = true;
            pageRefreshTimer.Change(0, Timeout.Infinite);
        }

        void StopPageRefreshTimer()
        {
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Each tick re-arms itself only while connected and running. After a disconnect it stops
        /// until StartPageRefreshTimer is called again.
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
                        pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
                    }
                }
            });
        }

        #region LoggerTimerFunctions
        /// <summary>
        /// Only armed while the device reports logging. Once status shows stopped, the callback
        /// stops re-arming.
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

        public void loggerGetInfoAndUpdatePageTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_loggerGetInfoAndUpdatePageTimerRunning)
                {
                    if (_selectedDevice?.IsConnected ?? false)
                    {
                        // Info is fetched before status, and each call is a write-then-wait on the
                        // shared read-back event.
                        await GetLoggerInfoAndUpdate();
                        await GetLoggerStatusAndUpdate();

                        if (bLoggerRunning)
                        {
                            loggerGetInfoAndUpdatePageTimer.Change(_loggerGetInfoAndUpdatePagemS, Timeout.Infinite);
                        }
                    }
                }
            });
        }

        #endregion

        #region Updates

        private async Task StopUpdatesAndTimersAsync()
        {
            StopPageRefreshTimer();
            StopCheckForDisconnectTimer();

            bConnectedAndReady = false;
            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bTestButtonEnabled");

            if (coreadingCharacteristic != null)
            {
                coreadingCharacteristic.ValueUpdated -= coreadingCharacteristicOnValueUpdated;
            }
            if (loggerCharacteristic != null)
            {
                loggerCharacteristic.ValueUpdated -= loggerCharacteristicOnValueUpdated;
            }

            if (_selectedDevice.IsConnected)
            {
                try
                {
                    if (coreadingCharacteristic != null)
                    {
                        await coreadingCharacteristic.StopUpdatesAsync();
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
        }

        private void coreadingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            // Setting this flag before parsing means any notification, even an unreadable one,
            // keeps the disconnect watchdog satisfied.
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sCOCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sCOCharacteristicReading = "";
                }
            }
            catch
            {
                sCOCharacteristicReading = "";
            }
        }

        /// <summary>
        /// Every logger notification is passed to whichever write-read or download is waiting. It
        /// also counts as link activity for the disconnect watchdog.
        /// </summary>
        private void loggerCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            string loggerReading = "";
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    loggerReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    loggerReading = "";
                }
            }
            catch
            {
                loggerReading = "";
            }

            if (LoggerReadBackTask != null)
            {
                LoggerReadBackTask.Set(loggerReading);
            }
        }
        #endregion

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            CheckUserForExitAndExit();
            
        }

        async void CheckUserForExitAndExit()
        {
            if (_bTestRunning)
            {
                if (await _userDialogs.ConfirmAsync("Are you sure?", "Cancel Test", "Yes", "No"))
                {
                    _bTestRunning = false;
                    _bStopTest = true;
                    DisconnectAndGoBackXPages(1);
                }
                else
                {
                    return;
                }
            }
            else
            {
                DisconnectAndGoBackXPages(1);
            }
        }
        #region ButtonPress Functions

        public RelayCommand OnStartStopTestButtonClicked { get { return new RelayCommand(async () => { await StartOrStopTest(); }); } }
        public async Task StartOrStopTest()
        {
            if (!bTestButtonEnabled)
            {
                return;
            }

            if (_bTestRunning == false)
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

        public async Task CountdownTimer()
        {
            try
            {
                RaisePropertyChanged("iAmbientCOTimerMins");
                iSetCountdownTimerSecs = iAmbientCOTimerMins * 60;
                iCurrentCountdownTimerSecs = iSetCountdownTimerSecs;
                RaisePropertyChanged("sCountDownTimerText");

                _dTotalMinAmbientCOReadingPPM = _dTotalMaxAmbientCOReadingPPM = _dTotalAverageAmbientCOReadingPPM = Double.NegativeInfinity;
                RaisePropertyChanged("sMinCOReadingPPM");
                RaisePropertyChanged("MinAmbientCOBackgroundColor");
                RaisePropertyChanged("sMaxCOReadingPPM");
                RaisePropertyChanged("MaxAmbientCOBackgroundColor");
                RaisePropertyChanged("sAverageCOReadingPPM");
                RaisePropertyChanged("AverageAmbientCOBackgroundColor");

                double dTotalCO = 0.0;
                int iAverageCount = 0;


                DateTime startDateTime = DateTime.Now;


                // This runs on the UI thread once a second. Returning false ends it, either on
                // cancel, once a newer test has started, or once the countdown has shown 0 for one
                // tick.
                int iTimer = ++_iCountdownTimer;
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    RaisePropertyChanged("sStartStopTestButtonLabel");

                    if (_bStopTest || iTimer != _iCountdownTimer) // when use is on the history page or if user cancels, or a newer test has started
                    {
                        RaisePropertyChanged("sCountDownTimerText");
                        return false;
                    }

                    // Every tick samples the latest live value, even if it did not change, so the
                    // average is time-weighted per second. A tick whose live value is unreadable
                    // (NegativeInfinity, e.g. while the meter initialises) adds no sample.
                    if (!Double.IsInfinity(_dCOReadingPPM))
                    {
                        iAverageCount++;
                        if (Double.IsInfinity(_dTotalMinAmbientCOReadingPPM))
                        {
                            _dTotalMinAmbientCOReadingPPM = _dCOReadingPPM;
                        }
                        else
                        {
                            if (_dCOReadingPPM < _dTotalMinAmbientCOReadingPPM)
                            {
                                _dTotalMinAmbientCOReadingPPM = _dCOReadingPPM;
                            }
                        }

                        if (Double.IsInfinity(_dTotalMaxAmbientCOReadingPPM))
                        {
                            _dTotalMaxAmbientCOReadingPPM = _dCOReadingPPM;
                        }
                        else
                        {
                            if (_dCOReadingPPM > _dTotalMaxAmbientCOReadingPPM)
                            {
                                _dTotalMaxAmbientCOReadingPPM = _dCOReadingPPM;
                            }
                        }

                        dTotalCO += _dCOReadingPPM;
                        // For example, ticks of 10, 12 and 14 PPM give an average of 36 / 3 = 12 PPM.
                        _dTotalAverageAmbientCOReadingPPM = dTotalCO / iAverageCount;
                    }

                    RaisePropertyChanged("sMinCOReadingPPM");
                    RaisePropertyChanged("MinAmbientCOBackgroundColor");
                    RaisePropertyChanged("sMaxCOReadingPPM");
                    RaisePropertyChanged("MaxAmbientCOBackgroundColor");
                    RaisePropertyChanged("sAverageCOReadingPPM");
                    RaisePropertyChanged("AverageAmbientCOBackgroundColor");

                    // Completion is checked before the countdown is recomputed. The tick that
                    // finds 0 has already folded one last sample into min/max/average.
                    if (iCurrentCountdownTimerSecs <= 0)
                    {
                        _bTestRunning = false; //end
                        RaisePropertyChanged("sCountDownTimerText");
                        RaisePropertyChanged("sStartStopTestButtonLabel");
                        UpdateTabbedPages();
                        return false;
                    }

                    // The remaining time comes from the wall clock, not a tick count, so late or
                    // skipped ticks do not stretch the test. For example, with 1800 s set and 61.7
                    // s elapsed, 1800 − 61 = 1739 s remains.
                    iCurrentCountdownTimerSecs = iSetCountdownTimerSecs - (int)(DateTime.Now - startDateTime).TotalSeconds;
                    if(iCurrentCountdownTimerSecs < 0)
                    {
                        iCurrentCountdownTimerSecs = 0;
                    }

                    RaisePropertyChanged("sCountDownTimerText");
                    return true;
                });
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, "Timer Write Error");
            }
        }

        public RelayCommand OnLiveCOReportButtonClicked { get { return new RelayCommand(async () => { await ShowLiveCOReportScreen(); }); } }
        private async Task ShowLiveCOReportScreen()
        {
            if (!bReportButtonEnabled)
            {
                return;
            }
            await ShowReportPage(App.SelectedReadingType);
        }

        public RelayCommand OnAmbientCOCreateReportButtonClicked { get { return new RelayCommand(async () => { await ShowAmbientCOReportScreen(); }); } }
        private async Task ShowAmbientCOReportScreen()
        {
            if (!bReportButtonEnabled)
            {
                return;
            }

            if (_bTestRunning)
            {
                await StartOrStopTest();
                if (_bTestRunning)
                {
                    return;
                }
            }

            await ShowReportPage(App.SelectedReadingType);
        }

        private async Task ShowReportPage(READINGTYPE reportType)
        {
            _userDialogs.ShowLoading("Getting GPS Location");

            currentReading.sSerialNumber = sSerialNumber;
            currentReading.sHardwareVersion = sHardwareVersion;
            currentReading.sFirmwareVersion = sFirmwareVersion;

            currentReading.dtDateTimeReadingTaken = DateTime.Now; //this is local timezone time

            if (reportType == READINGTYPE.LIVECO)
            {
                currentReading.dCOReadingPPM = _dCOReadingPPM;
            }
            else if (reportType == READINGTYPE.AMBIENTCO)
            {
                currentReading.dTotalMinAmbientCOReadingPPM = _dTotalMinAmbientCOReadingPPM;
                currentReading.dTotalMaxAmbientCOReadingPPM = _dTotalMaxAmbientCOReadingPPM;
                currentReading.dTotalAverageAmbientCOReadingPPM = _dTotalAverageAmbientCOReadingPPM;
                // Test length is worked out from the current timer setting. A cancelled test
                // records only the time actually run.
                currentReading.iAmbientCOTestTotalTimeSecs = (iAmbientCOTimerMins * 60) - iCurrentCountdownTimerSecs;
            }
            else if (reportType == READINGTYPE.LOGGER)
            {

                currentReading.dtDateTimeReadingTaken = _dtAvailableLogStartDateTime;
                currentReading.timeSpanLogInterval = _timeSpanAvailableLogLogInterval;
                // The count actually received is stored, because it can differ from the device's
                // reported log count.
                currentReading.iSubReadingCount = currentReading.subReadings.Count; // because there could be mismatch between current log count and actually received in cases

                int iSuccessCount = 0;
                double dCO = 0.0;

                DateTime dtDateTime = DateTime.MinValue;
                bool bFirstReading = true;

                _dtLoggerMinReadingDateTime = _dtLoggerMaxReadingDateTime = System.DateTime.MinValue;
                _dLoggerMinCOReadingPPM = _dLoggerMaxCOReadingPPM = _dLoggerAverageCOReadingPPM = 0.0;

                foreach(SubReadingModel subReadings in currentReading.subReadings)
                {
                    dtDateTime = subReadings.dtDateTimeReadingTaken;
                    dCO = subReadings.dCOReadingPPM;

                    // Infinite values are skipped. min, max and average only cover finite samples,
                    // and their time stamps belong to the first sample that reached each extreme.
                    if(!Double.IsInfinity(dCO))
                    {
                        if (bFirstReading)
                        {
                            bFirstReading = false;
                            _dtLoggerMinReadingDateTime = _dtLoggerMaxReadingDateTime = dtDateTime;
                            _dLoggerMinCOReadingPPM = _dLoggerMaxCOReadingPPM = dCO;
                        }

                        if(dCO < _dLoggerMinCOReadingPPM)
                        {
                            _dtLoggerMinReadingDateTime = dtDateTime;
                            _dLoggerMinCOReadingPPM = dCO;
                        }
                        if (dCO > _dLoggerMaxCOReadingPPM)
                        {
                            _dtLoggerMaxReadingDateTime = dtDateTime;
                            _dLoggerMaxCOReadingPPM = dCO;
                        }
                        _dLoggerAverageCOReadingPPM += dCO;
                        iSuccessCount++;
                    }
                }
                // With no finite samples iSuccessCount is 0, so 0.0 / 0 makes the average NaN.
                _dLoggerAverageCOReadingPPM = _dLoggerAverageCOReadingPPM / iSuccessCount;

                currentReading.dtLoggerMinReadingDateTime = _dtLoggerMinReadingDateTime;
                currentReading.dLoggerMinCOReadingPPM = _dLoggerMinCOReadingPPM;
                currentReading.dtLoggerMaxReadingDateTime = _dtLoggerMaxReadingDateTime;
                currentReading.dLoggerMaxCOReadingPPM = _dLoggerMaxCOReadingPPM;
                currentReading.dLoggerAverageCOReadingPPM = _dLoggerAverageCOReadingPPM;
            }
            else
            {
                await _userDialogs.AlertAsync("Error: no reportType selected!");
                _userDialogs.HideLoading();
                return;
            }

            // Notifications stop before the location lookup and navigation, so readings stop
            // changing underneath the report.
            await StopUpdatesAndTimersAsync();


            await currentReading.GetAndUpdateLocationData();


            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType; 

            currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;

            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;



            // show a new report screen
            currentReading.sReferenceID = App.SelectedReadingType.Description();


            await _navigationService.NavigateToAsync("ViewReportPage", true);

            Messenger.Default.Send<NotificationMessage<ReadingModel>>(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));


            //and hide loading after report is created
            _userDialogs.HideLoading();
        }

        #endregion

        public async Task RefreshPage()
        {
            RaisePropertyChanged("sPageTitle");

            // The battery is read on the first refresh of each cycle. The count runs
            // 0..iReadBatteryEveryXRefreshPage, so with 5 the battery is read every 6 refreshes,
            // about every 6 s at 1000 ms.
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
            //else use data loaded on last read
            iBatteryRefreshPageCount++;
            if (iBatteryRefreshPageCount > iReadBatteryEveryXRefreshPage)
            {
                iBatteryRefreshPageCount = 0;
            }

            RaisePropertyChanged("sDateTime");
            RaisePropertyChanged("sBatteryPercentage");

            if (App.SelectedReadingType != READINGTYPE.LOGGER)
            {
                RaisePropertyChanged("sCOReadingPPM");
                RaisePropertyChanged("sCOReadingPPMNoUnits");
                RaisePropertyChanged("LiveCOBackgroundColor");
                RaisePropertyChanged("LiveAmbientCOBackgroundColor");
                RaisePropertyChanged("bReportButtonEnabled");
                RaisePropertyChanged("bTestButtonEnabled");
            }
            else //logger page
            {
                UpdateLoggerPageData();
            }

            CheckForInitialisingPurge();
        }

        public void UpdateLoggerPageData()
        {
            if (bLoggerRunning == false)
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

        /// <summary>
        /// Opens the purge popup only if no alert is showing. It closes only an alert of the
        /// INITPURGE type once the meter stops initialising.
        /// </summary>
        public void CheckForInitialisingPurge()
        {
            if (bCOInitialisingPurge == true)
            {
                if (App.VMLocator.AlertPageVM.bVisible == false)
                {
                    App.VMLocator.AlertPageVM.bVisible = true;
                    AlertPage popupPage = new AlertPage();
                    App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.INITPURGE;
                    App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sInitialisingPleaseWait);
                    App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sJustDoingSomeBasicChecks);
                    App.VMLocator.AlertPageVM.SetDuration(0);
                    App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Green);
                    App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(popupPage);
                    });
                }
            }
            else
            {
                if(App.VMLocator.AlertPageVM.bVisible && App.VMLocator.AlertPageVM.enumAlertType == ALERTPAGETYPE.INITPURGE)
                {
                    Messenger.Default.Send<string>("CloseAlertPage");
                }
                
            }
        }

        #region DiagnosticsAlertBar

        public RelayCommand OnInfoButtonClicked { get { return new RelayCommand(() => { App.ShowDeviceInfo(sSerialNumber, sHardwareVersion, sFirmwareVersion); }); } }

        #endregion
    }
}
