using System;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using DorviRen.Models;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions.Contracts;
using DorviRen.Navigation;
using Plugin.BLE.Abstractions.EventArgs;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Acr.UserDialogs;
using DorviRen.Pages;
using System.Threading;
using System.Globalization;
using System.Linq;
using DorviRen.Resources.Enums;

using static DorviRen.App;
using DorviRen.Helpers;
using DorviRen.Utilities.Helpers;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;

namespace DorviRen.ViewModels
{
    public class SP323ReadingViewModel : BaseViewModel
    {
        public SettingsModel SettingsData => App.SettingsData;
        public IList<IService> Services { get; private set; }
        public IService Service { get; private set; }
        public IService BatteryService { get; private set; }
        public IService DeviceService { get; private set; }
        public IService LoggerService { get; private set; }
        public ICharacteristic temperaturereadingCharacteristic { get; private set; }
        public ICharacteristic lastcalibreadCharacteristic { get; private set; }
        public ICharacteristic batteryCharacteristic { get; private set; }
        public ICharacteristic serialnumberCharacteristic { get; private set; }
        public ICharacteristic hardwareversionCharacteristic { get; private set; }
        public ICharacteristic firmwareversionCharacteristic { get; private set; }
        public ICharacteristic loggerCharacteristic { get; private set; }

        public IService ServiceSecondDevice { get; private set; }
        public IService BatteryServiceSecondDevice { get; private set; }
        public IService DeviceServiceSecondDevice { get; private set; }
        public ICharacteristic temperaturereadingCharacteristicSecondDevice { get; private set; }
        public ICharacteristic lastcalibreadCharacteristicSecondDevice { get; private set; }
        public ICharacteristic batteryCharacteristicSecondDevice { get; private set; }
        public ICharacteristic serialnumberCharacteristicSecondDevice { get; private set; }
        public ICharacteristic hardwareversionCharacteristicSecondDevice { get; private set; }
        public ICharacteristic firmwareversionCharacteristicSecondDevice { get; private set; }

        // Switch Pages For 0=Live Temp, 1=Differential Temp
        public DorviRen.Pages.SP323LiveTemperatureContentPage liveTemperaturePage;
        public DorviRen.Pages.SP323DifferentialTemperatureContentPage differentialTemperaturePage;
        public DorviRen.Pages.SP323DifferentialTemperature2xContentPage differentialTemperature2xPage;
        public DorviRen.Pages.SP323LoggerContentPage loggerPage;
        public TabbedPage tabbedPages;

        private bool bConnectedAndReady;
        private INavigationServiceOBDELIA _navigationService;
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;

        private bool _bReadingsUpdated;
        private bool _bSecondDeviceReadingsUpdated;

        private DeviceListItemModel _selectedDevice;
        private DeviceListItemModel _selectedSecondDevice;

        private IProgressDialog progressDialog;
        private bool _bHideProgressCursorAfterPageRefresh;
        private IProgressDialog progressSecondDeviceDialog;
        private bool _bHideSecondDeviceProgressCursorAfterPageRefresh;

        private System.Threading.Timer pageRefreshTimer;
        private System.Threading.Timer loggerGetInfoAndUpdatePageTimer;
        private System.Threading.Timer checkForDisconnectTimer;

        public bool bTemp1Held;
        public bool bTemp2Held;

        public string sNoTempProbe = "No Temp Probe";
        public string sTapReadingtoHold = "(Tap Reading to Hold)";
        public string sReadingHeld = "(HELD)";
        public string sReadingHeldTapToReset = "(HELD: Tap Reading to reset)";
        public string sTaptoConnectSecondDevice = "Tap to connect second device";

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

        // UI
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
        public Thickness marginDiffTempButton
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return new Thickness(0, App.ScaleSize(10), 0, App.ScaleSize(10));
                }
                else
                {
                    return new Thickness(0, App.ScaleSize(10), 0, App.ScaleSize(10));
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
        public int iButtonFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }
        public int iLoggerTitleFontSize
        {
            get
            {
                return App.ScaleSize(30);
            }
        }
        public int iLiveTemperatureTitleFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(25);
                }
                else
                {
                    return App.ScaleSize(28);
                }
            }
        }
        public int iDifferentialTemperatureTitleFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(18);
                }
                else
                {
                    return App.ScaleSize(23);
                }
            }
        }

        private int _iReadingFontSize = iReadingFontSizeLarge;
        public int iReadingFontSize
        {
            get
            {
                return _iReadingFontSize;
            }
            set
            {
                Set(ref _iReadingFontSize, value);
            }
        }
        public int iUnitsFontSize
        {
            get
            {
                return App.ScaleSize(30);
            }
        }

        private bool _bUnitsTextVisible = false;
        public bool bUnitsTextVisible
        {
            get
            {
                return _bUnitsTextVisible;
            }
            set
            {
                Set(ref _bUnitsTextVisible, value);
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


        public int iDiffTempLabelFontSize
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        private int _iDiffTemp1ReadingFontSize = iDiffTempFontSizeLarge;
        public int iDiffTemp1ReadingFontSize
        {
            get
            {
                return _iDiffTemp1ReadingFontSize;
            }
            set
            {
                Set(ref _iDiffTemp1ReadingFontSize, value);
            }
        }
        private int _iDiffTemp2ReadingFontSize = iDiffTempFontSizeLarge;
        public int iDiffTemp2ReadingFontSize
        {
            get
            {
                return _iDiffTemp2ReadingFontSize;
            }
            set
            {
                Set(ref _iDiffTemp2ReadingFontSize, value);
            }
        }
        private int _iDiffTemp1ReadingFontSizeSecondDevice = iDiffTempFontSizeLarge;
        public int iDiffTemp1ReadingFontSizeSecondDevice
        {
            get
            {
                return _iDiffTemp1ReadingFontSizeSecondDevice;
            }
            set
            {
                Set(ref _iDiffTemp1ReadingFontSizeSecondDevice, value);
            }
        }
        private int _iDiffTemp2ReadingFontSizeSecondDevice = iDiffTempFontSizeLarge;
        public int iDiffTemp2ReadingFontSizeSecondDevice
        {
            get
            {
                return _iDiffTemp2ReadingFontSizeSecondDevice;
            }
            set
            {
                Set(ref _iDiffTemp2ReadingFontSizeSecondDevice, value);
            }
        }


        public int iDiffTempDiffReadingFontSize
        {
            get
            {
                return App.ScaleSize(45);
            }
        }
        public int iDiffTempHoldLabelFontSize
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

        private string _sPageTitle = "";
        public string sPageTitle
        {
            get
            {
                // If Connected return sSerialNumber else return ""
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

        public bool bReportButtonEnabled
        {
            get
            {
                return bConnectedAndReady;
            }
        }

        public string sLiveTemperatureTabHeading
        {
            get
            {
                return READINGTYPE.LIVETEMP.Description();
            }
        }
        public string sDifferentialTemperatureTabHeading
        {
            get
            {
                return READINGTYPE.DIFFTEMP.Description();
            }
        }
        public string sDifferentialTemperature2XTabHeading
        {
            get
            {
                return READINGTYPE.DIFFTEMP2X.Description();
            }
        }
        public string sLoggerTabHeading
        {
            get
            {
                return READINGTYPE.LOGGER.Description();
            }
        }

        public string sTapReadingToChangeUnitsLabel
        {
            get
            {
                return "Tap Reading to change Units";
            }
        }
        
        public int iTapReadingToChangeUnitsLabelFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public RelayCommand TemperatureReadingGridTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Cycle to the next temperature units, wrapping back to DegC
                    int iUnitsCount = Enum.GetNames(typeof(TEMPERATUREUNITS)).Length;
                    // Units step through the enum in order and wrap to DegC after the last value.
                    // This assumes the enum values are contiguous from 0.
                    App.SettingsData.iTemperatureUnits = App.SettingsData.iTemperatureUnits + 1;
                    if ((int)App.SettingsData.iTemperatureUnits >= iUnitsCount)
                    {
                        App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegC;
                    }
                    App.SettingsData.UpdateTemperatureUnits();
                });
            }
        }

        public string sBatteryLabel
        {
            get
            {
                return "Battery:";
            }
        }
        public string sCreateReportButtonLabel
        {
            get
            {
                return "Create Report";
            }
        }
        public string sTemperature1Label
        {
            get
            {
                return "Temperature 1:";
            }
        }
        public string sTemperature2Label
        {
            get
            {
                return "Temperature 2:";
            }
        }
        public string sTemperatureDifferenceLabel
        {
            get
            {
                return "Temperature Difference:";
            }
        }

        private string _sTemperature1HoldLabel = "";
        public string sTemperature1HoldLabel
        {
            get
            {
                return _sTemperature1HoldLabel;
            }
            set
            {
                Set(ref _sTemperature1HoldLabel, value);
            }
        }

        private string _sTemperature2HoldLabel = "";
        public string sTemperature2HoldLabel
        {
            get
            {
                return _sTemperature2HoldLabel;
            }
            set
            {
                Set(ref _sTemperature2HoldLabel, value);
            }
        }


        public RelayCommand OnTemperature1ButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Check that reading is a valid and then Clear or Hold the reading
                    if (Double.IsInfinity(_dTemperature1ReadingDegsC))
                    {
                        return;
                    }
                    // Holding Temperature 1 restarts the sequence, so any held Temperature 2 is
                    // cleared. Tapping again releases both.
                    if (bTemp1Held == false)
                    {
                        bTemp1Held = true;
                        _dTemperature1ReadingDegsCHeld = _dTemperature1ReadingDegsC;
                        sTemperature1HoldLabel = sReadingHeldTapToReset;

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
        public RelayCommand OnTemperature2ButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Check that reading is a valid and then Clear or Hold the reading
                    if (Double.IsInfinity(_dTemperature2ReadingDegsC))
                    {
                        return;
                    }
                    // Temperature 2 can be held only after Temperature 1, because the difference
                    // is always held 1 minus held 2.
                    if (bTemp1Held == true)
                    {
                        if (bTemp2Held == false)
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

        public RelayCommand OnTemperature2ConnectButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Check Permissions
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        var status = await Utilities.Helpers.PermissionsHelper.CheckAndRequestBluetoothPermissions();
                        if (status != PermissionStatus.Granted)
                        {
                            return;
                        }
                    }

                    App.VMLocator.SP323ScanPageVM.iType = 0;
                    await _navigationService.NavigateToAsync("SP323ScanPage", true);
                });
            }
        }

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

        private async Task ShowLiveTemperatureReportScreen()
        {
            if (!bReportButtonEnabled)
            {
                return;
            }
            await ShowReportPage(App.SelectedReadingType);
        }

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
            {
                return;
            }
            await ShowReportPage(App.SelectedReadingType);
        }

        /// <summary>
        /// Copies the current readings into currentReading for the selected reading type and stops
        /// all BLE updates. It then fetches the location and opens the report page with the reading
        /// sent by message.
        /// </summary>
        private async Task ShowReportPage(READINGTYPE reportType)
        {
            _userDialogs.ShowLoading("Getting GPS Location");

            currentReading.sSerialNumber = sSerialNumber;
            currentReading.sHardwareVersion = sHardwareVersion;
            currentReading.sFirmwareVersion = sFirmwareVersion;
            currentReading.dtDateTimeReadingTaken = DateTime.Now;

            if (reportType == READINGTYPE.LIVETEMP)
            {
                currentReading.dTemperatureReadingDegsC = _dTemperatureReadingCompensatedDegsC;
            }
            else if (reportType == READINGTYPE.DIFFTEMP)
            {
                currentReading.sTemperature1Title = sTemperature1Label.TrimEnd(':');
                currentReading.dTemp1ReadingDegsC = _dTemperature1ReadingDegsC;
                currentReading.sTemperature2Title = sTemperature2Label.TrimEnd(':');
                currentReading.dTemp2ReadingDegsC = _dTemperature2ReadingDegsC;
                currentReading.dTempDiffReadingDegsC = _dTemperatureDifferenceReadingDegsC;
            }
            else if (reportType == READINGTYPE.DIFFTEMP2X)
            {
                string sTemp1Title = sTemperature1Label.TrimEnd(':');
                string sTemp2Title = sTemperature2Label.TrimEnd(':');

                currentReading.sTemperature1Title = $"{sTemp1Title} ({sSerialNumber})";
                currentReading.dTemp1ReadingDegsC = _dTemperature1ReadingDegsC;
                if (App.SelectedSecondDeviceType == DEVICETYPE.SP323)
                {
                    currentReading.sTemperature2Title = $"{sTemp2Title} ({sSerialNumberSecondDevice})";
                }
                else
                {
                    currentReading.sTemperature2Title = $"{sTemp2Title} (SP341 : {sSerialNumberSecondDevice})";
                }
                currentReading.dTemp2ReadingDegsC = _dTemperature2ReadingDegsC;
                currentReading.dTempDiffReadingDegsC = _dTemperatureDifferenceReadingDegsC;

                if (App.SelectedSecondDeviceType == DEVICETYPE.SP323)
                {
                    sTemperature2Label2 = sSerialNumberSecondDevice;
                }
                else
                {
                    sTemperature2Label2 = "SP341 : " + sSerialNumberSecondDevice;
                }
            }
            else if (reportType == READINGTYPE.LOGGER)
            {
                // For logger reports, the start time and interval come from the device's log info,
                // not from the phone clock.
                currentReading.dtDateTimeReadingTaken = _dtAvailableLogStartDateTime;
                currentReading.timeSpanLogInterval = _timeSpanAvailableLogLogInterval;
                currentReading.iSubReadingCount = currentReading.subReadings.Count;

                // Work out Min, Max and Average of the valid logged readings
                int iValidReadingCount = 0;
                double dReadingDegsC = 0.0;
                DateTime dtReadingTaken = DateTime.MinValue;
                bool bFirstValidReading = true;

                _dtLoggerMinReadingDateTime = _dtLoggerMaxReadingDateTime = DateTime.MinValue;
                _dLoggerMinTemperatureReadingDegsC = _dLoggerMaxTemperatureReadingDegsC = _dLoggerAverageTemperatureReadingDegsC = 0.0;

                // Readings marked -Infinity are skipped. The first valid reading seeds both the
                // minimum and the maximum, so negative temperatures are handled correctly.
                foreach (SubReadingModel subReading in currentReading.subReadings)
                {
                    dtReadingTaken = subReading.dtDateTimeReadingTaken;
                    dReadingDegsC = subReading.dTemperatureReadingDegsC;
                    if (Double.IsInfinity(dReadingDegsC))
                    {
                        continue;
                    }

                    if (bFirstValidReading)
                    {
                        bFirstValidReading = false;
                        _dtLoggerMinReadingDateTime = _dtLoggerMaxReadingDateTime = dtReadingTaken;
                        _dLoggerMinTemperatureReadingDegsC = _dLoggerMaxTemperatureReadingDegsC = dReadingDegsC;
                    }
                    if (dReadingDegsC < _dLoggerMinTemperatureReadingDegsC)
                    {
                        _dtLoggerMinReadingDateTime = dtReadingTaken;
                        _dLoggerMinTemperatureReadingDegsC = dReadingDegsC;
                    }
                    if (dReadingDegsC > _dLoggerMaxTemperatureReadingDegsC)
                    {
                        _dtLoggerMaxReadingDateTime = dtReadingTaken;
                        _dLoggerMaxTemperatureReadingDegsC = dReadingDegsC;
                    }
                    _dLoggerAverageTemperatureReadingDegsC += dReadingDegsC;
                    iValidReadingCount++;
                }
                _dLoggerAverageTemperatureReadingDegsC /= iValidReadingCount;

                currentReading.dtLoggerMinReadingDateTime = _dtLoggerMinReadingDateTime;
                currentReading.dLoggerMinTemperatureReadingDegsC = _dLoggerMinTemperatureReadingDegsC;
                currentReading.dtLoggerMaxReadingDateTime = _dtLoggerMaxReadingDateTime;
                currentReading.dLoggerMaxTemperatureReadingDegsC = _dLoggerMaxTemperatureReadingDegsC;
                currentReading.dLoggerAverageTemperatureReadingDegsC = _dLoggerAverageTemperatureReadingDegsC;
            }
            else
            {
                await _userDialogs.AlertAsync("Error: no reportType selected!");
                _userDialogs.HideLoading();
                return;
            }

            // Updates are stopped before navigating. The report page's
            // "ClearCurrentReadingAndRestartUpdatesAndTimers" message restarts them.
            await StopUpdatesAndTimersAsync();
            await StopUpdatesAndTimersSecondDeviceAsync();

            await currentReading.GetAndUpdateLocationData();

            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;
            currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;
            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            currentReading.sReferenceID = App.SelectedReadingType.Description();

            await _navigationService.NavigateToAsync("ViewReportPage", true);
            // The message is sent after navigation so the new page's view model is registered to
            // receive it.
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

            _userDialogs.HideLoading();
        }

        /// <summary>
        /// A single semaphore shared by both devices serialises all characteristic reads and
        /// writes. The code allows only one BLE operation in flight at a time.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);

        private static int iReadingFontSizeLarge = App.ScaleSize(85);
        private static int iReadingFontSizeSmall = App.ScaleSize(35);

        private static int iDiffTempFontSizeLarge = App.ScaleSize(45);
        private static int iDiffTempFontSizeSmall = App.ScaleSize(15);
        private static int iDiffTempFontSizeXSmall = App.ScaleSize(10);


        public ReadingModel currentReading = new ReadingModel();

        public string sSerialNumber { get; private set; } = "";
        public string sHardwareVersion { get; private set; } = "";
        public string sFirmwareVersion { get; private set; } = "";

        public string sSerialNumberSecondDevice { get; private set; } = "";
        public string sHardwareVersionSecondDevice { get; private set; } = "";
        public string sFirmwareVersionSecondDevice { get; private set; } = "";

        public double dFWVersion = 1.0;
        public double dFWVersionSecondDevice = 1.0;

        private Guid serviceUUID = new Guid("ba2cc24b-9ba4-4316-a285-6687ffc3b6ae");
        private Guid deviceserviceUUID = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
        private Guid serialnumberUUID = new Guid("00002a25-0000-1000-8000-00805f9b34fb");
        private Guid hardwareversionUUID = new Guid("00002a27-0000-1000-8000-00805f9b34fb");
        private Guid firmwareversionUUID = new Guid("00002a26-0000-1000-8000-00805f9b34fb");
        private Guid batteryserviceUUID = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        private Guid batteryUUID = new Guid("00002a19-0000-1000-8000-00805f9b34fb");
        private Guid temperaturereadingUUID = new Guid("f758e745-300f-4f56-9d66-dabce7cc05a3");
        private Guid lastcalibreadUUID = new Guid("728f5d14-45b2-41e0-9e70-35de1260d20b");

        private Guid loggerserviceUUID = new Guid("2192adbd-7735-4ee9-92d6-03d069989544");
        private Guid loggerUUID = new Guid("dad5fee7-b949-4cb3-83ca-bcf22c077edb");

        public AsyncManualResetEvent LoggerReadBackTask = new AsyncManualResetEvent();

        private string sTemperatureDegCCharacteristicReading = "";
        private string sTemperatureDegCCharacteristicReadingSecondDevice = "";

        private int _pageRefreshmS = 1000;
        private bool _pageRefreshTimerRunning = true;

        private int _loggerGetInfoAndUpdatePagemS = 1000;
        private bool _loggerGetInfoAndUpdatePageTimerRunning = true;

        private int _checkForDisconnectTimeoutmS = 2000;
        private bool _checkForDisconnectTimerRunning = true;

        private DateTime _dtLastCalibrationDate = DateTime.MinValue;
        private string _sTemperatureReadingCurrentUnitsNoUnits = "----";

        public Color LiveTemperatureBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color CalDueDateValueTextColor { get; set; } = Color.Black;
        public Color CalDueDateValueBkColor { get; set; } = AppResources.OBDELIABackgroundColor();

        private DateTime _dtLastCalibrationDateSecondDevice = DateTime.MinValue;
        private string _sTemperatureReadingCurrentUnitsNoUnitsSecondDevice = "----";
        public Color CalDueDateValueTextColorSecondDevice { get; set; } = AppResources.OBDELIABackgroundColor();

        public Color Temperature1BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color DiffBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        private string _sTemperature2Label2 = "";
        public string sTemperature1Label2
        {
            get
            {
                return sSerialNumber;
            }
        }
        public string sTemperature2Label2
        {
            get
            {
                return _sTemperature2Label2;
            }
            set
            {
                Set(ref _sTemperature2Label2, value);
            }
        }

        public bool bFWVersionGreaterOrEqualToV1_06
        {
            get
            {
                if (dFWVersion >= 1.06)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool bFWVersionGreaterOrEqualToV1_06SecondDevice
        {
            get
            {
                if (dFWVersionSecondDevice >= 1.06)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public string sDateTime
        {
            get
            {
                return DateTime.Now.ToString();
            }
        }

        public string sLastCalibrationDate
        {
            get
            {
                if (_dtLastCalibrationDate != DateTime.MinValue)
                {
                    return _dtLastCalibrationDate.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                }
                else
                {
                    return "-------";
                }
            }
        }

        /// <summary>
        /// This getter also updates the parsed and compensated Celsius values, the font size and
        /// the units visibility. The other reading getters depend on it having run, which
        /// RefreshPage ensures by raising it first.
        /// </summary>
        public string sTemperatureReadingCurrentUnitsNoUnits
        {

            get
            {
                // Empty and ±8999.00 / ±9999.00 mean no reading yet. "nan" or unparseable text
                // means no probe is attached. Both set the values to -Infinity, which the rest of
                // the class uses as its "no valid reading" marker.
                if (sTemperatureDegCCharacteristicReading == "" ||
                    sTemperatureDegCCharacteristicReading == "8999.00" ||
                    sTemperatureDegCCharacteristicReading == "-8999.00" ||
                    sTemperatureDegCCharacteristicReading == "9999.00" ||
                    sTemperatureDegCCharacteristicReading == "-9999.00")
                {
                    _sTemperatureReadingCurrentUnitsNoUnits = "----";
                    _dTemperatureReadingDegsC = Double.NegativeInfinity;
                    _dTemperatureReadingCompensatedDegsC = Double.NegativeInfinity;
                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();

                    iReadingFontSize = iReadingFontSizeLarge;
                    bUnitsTextVisible = false;
                }
                else if (sTemperatureDegCCharacteristicReading.Contains("nan"))
                {
                    _sTemperatureReadingCurrentUnitsNoUnits = sNoTempProbe;
                    _dTemperatureReadingDegsC = Double.NegativeInfinity;
                    _dTemperatureReadingCompensatedDegsC = Double.NegativeInfinity;
                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    iReadingFontSize = iReadingFontSizeSmall;
                    bUnitsTextVisible = false;
                }
                else
                {
                    // The device sends Celsius as invariant-culture text, so a comma-decimal phone
                    // locale cannot misread "21.50".
                    if (!Double.TryParse(sTemperatureDegCCharacteristicReading, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out _dTemperatureReadingDegsC))
                    {
                        _sTemperatureReadingCurrentUnitsNoUnits = sNoTempProbe;
                        _dTemperatureReadingDegsC = Double.NegativeInfinity;
                        _dTemperatureReadingCompensatedDegsC = Double.NegativeInfinity;
                        LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        iReadingFontSize = iReadingFontSizeSmall;
                        bUnitsTextVisible = false;
                    }
                    else
                    {
                        // The compensated value currently equals the raw reading. No offset is
                        // applied here.
                        _dTemperatureReadingCompensatedDegsC = _dTemperatureReadingDegsC;
                        _sTemperatureReadingCurrentUnitsNoUnits = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(_dTemperatureReadingCompensatedDegsC));
                        LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        iReadingFontSize = iReadingFontSizeLarge;
                        bUnitsTextVisible = true;
                    }
                }
                return _sTemperatureReadingCurrentUnitsNoUnits;
            }

        }

        public string sLastCalibrationDateSecondDevice
        {
            get
            {
                if (_dtLastCalibrationDateSecondDevice != DateTime.MinValue)
                {
                    return _dtLastCalibrationDateSecondDevice.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                }
                else
                {
                    return "-------";
                }
            }
        }

        public string sTemperatureReadingCurrentUnitsNoUnitsSecondDevice
        {

            get
            {
                if (sTemperatureDegCCharacteristicReadingSecondDevice == "" ||
                    sTemperatureDegCCharacteristicReadingSecondDevice == "8999.00" ||
                    sTemperatureDegCCharacteristicReadingSecondDevice == "-8999.00" ||
                    sTemperatureDegCCharacteristicReadingSecondDevice == "9999.00" ||
                    sTemperatureDegCCharacteristicReadingSecondDevice == "-9999.00")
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
                    if (!Double.TryParse(sTemperatureDegCCharacteristicReadingSecondDevice, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out _dTemperatureReadingDegsCSecondDevice))
                    {
                        _sTemperatureReadingCurrentUnitsNoUnitsSecondDevice = sNoTempProbe;
                        _dTemperatureReadingDegsCSecondDevice = Double.NegativeInfinity;
                        _dTemperatureReadingCompensatedDegsCSecondDevice = Double.NegativeInfinity;
                        bUnitsTextVisible = false;
                    }
                    else
                    {
                        _dTemperatureReadingCompensatedDegsCSecondDevice = _dTemperatureReadingDegsCSecondDevice;
                        _sTemperatureReadingCurrentUnitsNoUnitsSecondDevice = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(_dTemperatureReadingCompensatedDegsCSecondDevice));
                        bUnitsTextVisible = true;
                    }
                }
                return _sTemperatureReadingCurrentUnitsNoUnitsSecondDevice;

            }

        }

        public string sTemperatureUnits
        {
            get
            {
                return App.SettingsData.sTemperatureUnits;
            }
        }

        private string _sTemperature1ReadingCurrentUnits = "-----";
        public string sTemperature1ReadingCurrentUnits
        {

            get
            {
                if (App.SelectedReadingType == READINGTYPE.DIFFTEMP2X)
                {
                    // Calling the live getter refreshes _dTemperatureReadingCompensatedDegsC
                    // before it is tested on the next line.
                    _sTemperature1ReadingCurrentUnits = sTemperatureReadingCurrentUnitsNoUnits;

                    if(double.IsInfinity(_dTemperatureReadingCompensatedDegsC) == false)
                    {
                        _sTemperature1ReadingCurrentUnits = _sTemperature1ReadingCurrentUnits + " " + App.SettingsData.sTemperatureUnits;
                        iDiffTemp1ReadingFontSizeSecondDevice = iDiffTempFontSizeLarge;
                    }
                    else
                    {
                        if (sTemperatureDegCCharacteristicReading == "" ||
                            sTemperatureDegCCharacteristicReading == "8999.00" ||
                            sTemperatureDegCCharacteristicReading == "-8999.00" ||
                            sTemperatureDegCCharacteristicReading == "9999.00" ||
                            sTemperatureDegCCharacteristicReading == "-9999.00")
                        {
                            iDiffTemp1ReadingFontSizeSecondDevice = iDiffTempFontSizeLarge;
                        }
                        else
                        {
                            iDiffTemp1ReadingFontSizeSecondDevice = iDiffTempFontSizeSmall;
                        }
                    }
                    _dTemperature1ReadingDegsC = _dTemperatureReadingCompensatedDegsC;
                }
                else if (App.SelectedReadingType == READINGTYPE.DIFFTEMP)
                {
                    // Until Temperature 1 is held it tracks the live probe. After that it shows
                    // the frozen value, in the current units.
                    if (bTemp1Held == false)
                    {
                        _sTemperature1ReadingCurrentUnits = sTemperatureReadingCurrentUnitsNoUnits;

                        if (double.IsInfinity(_dTemperatureReadingCompensatedDegsC) == false)
                        {
                            _sTemperature1ReadingCurrentUnits = _sTemperature1ReadingCurrentUnits + " " + App.SettingsData.sTemperatureUnits;
                            iDiffTemp1ReadingFontSize = iDiffTempFontSizeLarge;
                        }
                        else
                        {
                            if (sTemperatureDegCCharacteristicReading == "" ||
                                sTemperatureDegCCharacteristicReading == "8999.00" ||
                                sTemperatureDegCCharacteristicReading == "-8999.00" ||
                                sTemperatureDegCCharacteristicReading == "9999.00" ||
                                sTemperatureDegCCharacteristicReading == "-9999.00")
                            {
                                iDiffTemp1ReadingFontSize = iDiffTempFontSizeLarge;
                            }
                            else
                            {
                                iDiffTemp1ReadingFontSize = iDiffTempFontSizeSmall;
                            }
                        }
                        _dTemperature1ReadingDegsC = _dTemperatureReadingCompensatedDegsC;
                    }
                    else
                    {
                        _dTemperature1ReadingDegsC = _dTemperature1ReadingDegsCHeld;

                        _sTemperature1ReadingCurrentUnits = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(_dTemperature1ReadingDegsC));
                        _sTemperature1ReadingCurrentUnits = _sTemperature1ReadingCurrentUnits + " " + App.SettingsData.sTemperatureUnits;
                        iDiffTemp1ReadingFontSize = iDiffTempFontSizeLarge;
                    }
                }
                
                return _sTemperature1ReadingCurrentUnits;
            }

        }


        private string _sTemperature2ReadingCurrentUnits = "-----";
        public string sTemperature2ReadingCurrentUnits
        {

            get
            {
                if (App.SelectedReadingType == READINGTYPE.DIFFTEMP2X)
                {
                    _sTemperature2ReadingCurrentUnits = sTemperatureReadingCurrentUnitsNoUnitsSecondDevice;

                    if (double.IsInfinity(_dTemperatureReadingCompensatedDegsCSecondDevice) == false)
                    {
                        _sTemperature2ReadingCurrentUnits = _sTemperature2ReadingCurrentUnits + " " + App.SettingsData.sTemperatureUnits;
                        iDiffTemp2ReadingFontSizeSecondDevice = iDiffTempFontSizeLarge;
                    }
                    else
                    {
                        if (sTemperatureDegCCharacteristicReadingSecondDevice == "" ||
                            sTemperatureDegCCharacteristicReadingSecondDevice == "8999.00" ||
                            sTemperatureDegCCharacteristicReadingSecondDevice == "-8999.00" ||
                            sTemperatureDegCCharacteristicReadingSecondDevice == "9999.00" ||
                            sTemperatureDegCCharacteristicReadingSecondDevice == "-9999.00")
                        {
                            iDiffTemp2ReadingFontSizeSecondDevice = iDiffTempFontSizeSmall;
                        }
                        else
                        {
                            iDiffTemp2ReadingFontSizeSecondDevice = iDiffTempFontSizeSmall;
                        }
                    }

                    _dTemperature2ReadingDegsC = _dTemperatureReadingCompensatedDegsCSecondDevice;
                }
                else if (App.SelectedReadingType == READINGTYPE.DIFFTEMP)
                {
                    // Temperature 2 stays blank until Temperature 1 is held. It then tracks live
                    // until it too is held.
                    if (bTemp1Held == false)
                    {
                        _sTemperature2ReadingCurrentUnits = "-----";
                        _dTemperature2ReadingDegsC = Double.NegativeInfinity;
                        iDiffTemp2ReadingFontSize = iDiffTempFontSizeLarge;
                    }
                    else if (bTemp1Held == true && bTemp2Held == false)
                    {
                        _sTemperature2ReadingCurrentUnits = sTemperatureReadingCurrentUnitsNoUnits;

                        if (double.IsInfinity(_dTemperatureReadingCompensatedDegsC) == false)
                        {
                            _sTemperature2ReadingCurrentUnits = _sTemperature2ReadingCurrentUnits + " " + App.SettingsData.sTemperatureUnits;
                            iDiffTemp2ReadingFontSize = iDiffTempFontSizeLarge;
                        }
                        else
                        {
                            if (sTemperatureDegCCharacteristicReading == "" ||
                                sTemperatureDegCCharacteristicReading == "8999.00" ||
                                sTemperatureDegCCharacteristicReading == "-8999.00" ||
                                sTemperatureDegCCharacteristicReading == "9999.00" ||
                                sTemperatureDegCCharacteristicReading == "-9999.00")
                            {
                                iDiffTemp2ReadingFontSize = iDiffTempFontSizeLarge;
                            }
                            else
                            {
                                iDiffTemp2ReadingFontSize = iDiffTempFontSizeSmall;
                            }
                        }
                        _dTemperature2ReadingDegsC = _dTemperatureReadingCompensatedDegsC;
                    }
                    else
                    {
                        _dTemperature2ReadingDegsC = _dTemperature2ReadingDegsCHeld;

                        _sTemperature2ReadingCurrentUnits = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(_dTemperature2ReadingDegsC));
                        _sTemperature2ReadingCurrentUnits = _sTemperature2ReadingCurrentUnits + " " + App.SettingsData.sTemperatureUnits;
                        iDiffTemp2ReadingFontSize = iDiffTempFontSizeLarge;
                    }
                }
                
                return _sTemperature2ReadingCurrentUnits;
            }

        }

        private string _sTemperatureDifferenceReadingCurrentUnits = "-----";
        public string sTemperatureDifferenceReadingCurrentUnits
        {

            get
            {
                if (App.SelectedReadingType == READINGTYPE.DIFFTEMP2X)
                {
                    if (Double.IsInfinity(_dTemperature1ReadingDegsC) || Double.IsInfinity(_dTemperature2ReadingDegsC))
                    {
                        _sTemperatureDifferenceReadingCurrentUnits = "----";
                        _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
                        TextColorDiffReading = Color.Black;
                        BackGroundColorDiffReading = AppResources.OBDELIAReadingBackgroundColor();
                        return _sTemperatureDifferenceReadingCurrentUnits;
                    }

                    // The difference is probe 1 minus probe 2. A negative result is shown in red.
                    // For example, 20.0 − 22.5 gives −2.5.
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
                    // The difference uses the difference conversion, not the absolute one, so
                    // Fahrenheit scales by 1.8 without the 32 offset.
                    _sTemperatureDifferenceReadingCurrentUnits = String.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(_dTemperatureDifferenceReadingDegsC));
                    _sTemperatureDifferenceReadingCurrentUnits = _sTemperatureDifferenceReadingCurrentUnits + " " + App.SettingsData.sTemperatureUnits;
                }
                else if (App.SelectedReadingType == READINGTYPE.DIFFTEMP)
                {
                    // In single-probe differential mode, a difference exists only once both
                    // readings are held. Temperature 1 is held first, then Temperature 2.
                    if (bTemp1Held == true && bTemp2Held == true)
                    {
                        // Calculate the Difference
                        if (Double.IsInfinity(_dTemperature1ReadingDegsCHeld) || Double.IsInfinity(_dTemperature2ReadingDegsCHeld))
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
                        _sTemperatureDifferenceReadingCurrentUnits = String.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(_dTemperatureDifferenceReadingDegsC));
                        _sTemperatureDifferenceReadingCurrentUnits = _sTemperatureDifferenceReadingCurrentUnits + " " + App.SettingsData.sTemperatureUnits;
                    }
                    else
                    {
                        TextColorDiffReading = Color.Black;
                        BackGroundColorDiffReading = AppResources.OBDELIAReadingBackgroundColor();
                        _sTemperatureDifferenceReadingCurrentUnits = "-----";
                        _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
                    }
                }
                    
                return _sTemperatureDifferenceReadingCurrentUnits;
            }

        }

        private Color _textColorDiffReading = Color.Black;
        public Color TextColorDiffReading
        {
            get
            {
                return _textColorDiffReading;
            }
            set
            {
                Set(ref _textColorDiffReading, value);
            }
        }


        private Color _backGroundColorDiffReading = AppResources.OBDELIAReadingBackgroundColor();
        public Color BackGroundColorDiffReading
        {
            get
            {
                return _backGroundColorDiffReading;
            }
            set
            {
                Set(ref _backGroundColorDiffReading, value);
            }
        }

        private double _dTemperatureReadingDegsC = Double.NegativeInfinity;                 // This is the actual temperature reading in DegsC
        private double _dTemperatureReadingCompensatedDegsC = Double.NegativeInfinity;      // This is the corrected temperature including compensation (Offset)

        private double _dTemperatureReadingDegsCSecondDevice = Double.NegativeInfinity;                 // This is the actual temperature reading in DegsC
        private double _dTemperatureReadingCompensatedDegsCSecondDevice = Double.NegativeInfinity;      // This is the corrected temperature including compensation (Offset)

        private double _dTemperature1ReadingDegsC = Double.NegativeInfinity;
        private double _dTemperature2ReadingDegsC = Double.NegativeInfinity;

        private double _dTemperature1ReadingDegsCHeld = Double.NegativeInfinity;
        private double _dTemperature2ReadingDegsCHeld = Double.NegativeInfinity;

        private double _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;

        // *** LOGGER Variables

        public string sLoggerTitle
        {
            get
            {
                if (bLoggerRunning == true)
                    return "Logging";
                else
                    return "Logger";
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
                return String.Format("Download Available: {0:F}", _dtAvailableLogStartDateTime);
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

        private DateTime _dtAvailableLogStartDateTime;         // Date/Time of First Log Result
        private DateTime _dtAvailableLogEndDateTime;           // This is Calculated when GetLoginfo data is called !
        private TimeSpan _timeSpanAvailableLogLogInterval = new TimeSpan(0, 0, 5);             // This Interval in in Timespan format !

        private DateTime _dtLoggerMinReadingDateTime = DateTime.MinValue;
        private DateTime _dtLoggerMaxReadingDateTime = DateTime.MinValue;
        private Double _dLoggerMinTemperatureReadingDegsC = Double.NegativeInfinity;
        private Double _dLoggerMaxTemperatureReadingDegsC = Double.NegativeInfinity;
        private Double _dLoggerAverageTemperatureReadingDegsC = Double.NegativeInfinity;

        private DateTime _dtSelectedEndDateTime = DateTime.Now;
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

        private TimeSpan _timeSpanSelectedEndTime = DateTime.Now.TimeOfDay;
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

        public TimeSpan timeSpanSelectedLogInterval = new TimeSpan(0, 0, 5);           // This Interval in in Timespan format !

        private int _iLoggerIntervalMins = Int32.MinValue;
        public int iLoggerIntervalMins
        {
            get
            {
                // Int32.MinValue marks the value as not yet picked. On first read it is taken from
                // the current interval.
                if (_iLoggerIntervalMins == Int32.MinValue)
                {
                    // Not Set (Use Current Values)
                    _iLoggerIntervalMins = timeSpanSelectedLogInterval.Minutes;
                }
                return _iLoggerIntervalMins;
            }
            set
            {
                if (Set(ref _iLoggerIntervalMins, value))
                {
                    // Minutes and seconds are each limited to 0–59 by the pickers. Seconds is read
                    // through its backing field, which may still hold Int32.MinValue if it has not
                    // been read yet.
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
                {
                    // Not Set (Use Current Values)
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

        private int _iCalculatedNumberofLogsWanted = 5;

        private List<string> _listLoggerMinsInterval;
        public List<string> listLoggerMinsInterval
        {
            get
            {
                if (_listLoggerMinsInterval == null)
                {
                    _listLoggerMinsInterval = new List<string>();
                    for (int i = 0; i < 60; ++i)
                    {
                        _listLoggerMinsInterval.Add($"{i} mins");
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
                    for (int i = 0; i < 60; ++i)
                    {
                        _listLoggerSecsInterval.Add($"{i} secs");
                    }
                }
                return _listLoggerSecsInterval;
            }
        }

        private string _sLoggingSettingsErrorMessage = "";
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
                    return Color.Black;
                else
                    return Color.White;
            }
        }

        public int iMaxNumberofLogsAvailableOnDevice
        {
            get
            {
                // These device types store half as many logs, 5000 instead of 10000.
                if (App.SelectedDeviceType == DEVICETYPE.SP555 || App.SelectedDeviceType == DEVICETYPE.SP565 || App.SelectedDeviceType == DEVICETYPE.SP597)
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
            set
            {
                Set(ref _bAreLoggerSettingsValid, value);
            }
        }

        public bool CheckLoggerSettingsAreValid()
        {
            bool bResult = true;

            // Calculate End DateTime
            _dtSelectedEndDateTime = _dtSelectedEndDateTime.Date + timeSpanSelectedEndTime;

            DateTime dtCurrentDateTime = DateTime.Now;
            if (timeSpanSelectedLogInterval.Minutes < 0 || timeSpanSelectedLogInterval.Minutes > 59 ||
                    timeSpanSelectedLogInterval.Seconds < 0 || timeSpanSelectedLogInterval.Seconds > 59 ||
                    timeSpanSelectedLogInterval.TotalSeconds <= 0)
            {
                // Interval is Invalid
                sLoggingSettingsErrorMessage = "Please change Logging 'Interval' to a valid number";
                bResult = false;
            }
            else if (_dtSelectedEndDateTime < (dtCurrentDateTime + timeSpanSelectedLogInterval))
            {
                sLoggingSettingsErrorMessage = "Please change Logging 'End Date/Time' & 'Interval' to Enable 'Start Logging'";
                bResult = false;
            }
            else
            {
                // Check number of logs available
                TimeSpan diff = _dtSelectedEndDateTime - dtCurrentDateTime;
                // The log count is truncated. For example, 3600 s until the end at a 7 s interval
                // gives 514 logs.
                _iCalculatedNumberofLogsWanted = (Int32)(diff.TotalSeconds / timeSpanSelectedLogInterval.TotalSeconds);
                if (_iCalculatedNumberofLogsWanted > iMaxNumberofLogsAvailableOnDevice)
                {
                    sLoggingSettingsErrorMessage = $"Please change settings so Log Count is < {iMaxNumberofLogsAvailableOnDevice}.";
                    bResult = false;
                }

            }

            if (bResult == true)
            {
                sLoggingSettingsErrorMessage = $"Number of Logs to take: {_iCalculatedNumberofLogsWanted}.";
            }

            return bResult;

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

        public int _iAvailableLogCurrentLogCount = 0;             // This is the number of logs already taken
        public int _iAvailableLogNumberofLogsWanted;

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
                return $"{_iAvailableLogCurrentLogCount} of {_iAvailableLogNumberofLogsWanted}";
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
                return $"{dtLoggingElaspedTime:hh\\:mm\\:ss}";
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
                return $"{dtLoggingTimeLeft:hh\\:mm\\:ss}";
            }
        }

        public TimeSpan dtLoggingElaspedTime = TimeSpan.Zero;       // Used to Calculate Elapsed Time
        public TimeSpan dtLoggingTimeLeft = TimeSpan.Zero;          // Used to Calculate Time Left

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
                string sMinutes;
                if (_timeSpanAvailableLogLogInterval.Minutes == 1)
                {
                    sMinutes = "minute";
                }
                else
                {
                    sMinutes = "minutes";
                }
                string sSeconds;
                if (_timeSpanAvailableLogLogInterval.Seconds == 1)
                {
                    sSeconds = "second";
                }
                else
                {
                    sSeconds = "seconds";
                }
                return $"{_timeSpanAvailableLogLogInterval.Minutes} {sMinutes} : {_timeSpanAvailableLogLogInterval.Seconds} {sSeconds}";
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
                return String.Format("{0:F}", _dtAvailableLogEndDateTime);
            }
        }

        private bool _bLoggerAvailable = false;             // True if the connected device has data logging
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

        private bool _bLoggerRunning = false;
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

                    if (_bLoggerRunning == true)
                    {
                        // While the device is logging, the start/stop button must stay enabled so
                        // that the user can stop it.
                        bAreLoggerSettingsValid = true;
                    }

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
        public async Task StartStopLogging()
        {
            bool bResult;
            if (bLoggerRunning == false)
            {
                bResult = true;
                if (bLogDataAvailableForDownload)
                {
                    // Confirm that it's ok to overwrite the logs available
                    bResult = await _userDialogs.ConfirmAsync("This will overwrite any logged data on the device.  Continue?", "Start Logging", "Yes", "No");
                }
                if (bResult)
                {
                    // Check Form is Valid
                    bAreLoggerSettingsValid = CheckLoggerSettingsAreValid();
                    if (bAreLoggerSettingsValid == false)
                    {
                        return;
                    }

                    _userDialogs.ShowLoading("");

                    // Send Current Date, Current Time, Interval and End Log Index, then Start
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

                // The polling timer is stopped before STOP is sent, so its info and status
                // requests cannot take the STOP reply from the shared reply event.
                StoploggerGetInfoAndUpdatePageTimer();
                await SendLoggerCommand(LOGGERCMD.STOP);
                await GetLoggerStatusAndUpdate();
                await GetLoggerInfoAndUpdate();
 
                _userDialogs.HideLoading();

                bResult = bLogDataAvailableForDownload;
                if (bResult)
                {
                    // Check Read Data Now
                    bResult = await _userDialogs.ConfirmAsync("Would you like to download the logged data now?", "Download Data", "Yes", "No");
                }
                if (bResult)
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
        public async Task DownloadLogAndCreateReport()
        {

            GETLOGRETURNCODE getLogReturnCode = GETLOGRETURNCODE.ERROR;

            // The download repeats until it completes or the user cancels. Each attempt starts
            // from an empty list, so partial sub-readings of an error or a cancel are not kept.
            while (true)
            {
                currentReading.subReadings.Clear();
                getLogReturnCode = await GetLoggerDataAndUpdate();
                if (getLogReturnCode == GETLOGRETURNCODE.CANCELLED)
                {
                    break;
                }
                else if (getLogReturnCode == GETLOGRETURNCODE.COMPLETED)
                {
                    await ShowReportPage(App.SelectedReadingType);
                    break;
                }
                else
                {
                    // Set Back to default
                    currentReading.subReadings.Clear();
                    bool result = await _userDialogs.ConfirmAsync("Would you like to retry?", "Error Downloading", "Yes", "No");
                    if (result)
                    {
                        // Try Again
                        continue;
                    }
                    else
                    {
                        // Goto Cancel
                        break;
                    }
                }
            }
        }

        // **********

        private string _sBatteryPercentage = "";
        public string sBatteryPercentage
        {
            get
            {
                return _sBatteryPercentage;
            }
        }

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

        public async Task ReadSerialNumber()
        {
            // Each read holds the shared BLE semaphore, and the finally releases it even when
            // ReadAsync throws.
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

            if (sFirmwareVersion == "")
            {
                dFWVersion = 1.0;
            }
            else if (!double.TryParse(sFirmwareVersion.Substring(3, 4), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out dFWVersion))
            {
                dFWVersion = 1.0;
            }

            // A "-LOG" marker in the firmware string is what enables all logger commands and the
            // Logger tab.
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
                    string sLastCalibDate = lastcalibreadCharacteristic?.StringValue;
                    // The calibration date must be exactly yyyy/MM/dd. Any other format is caught
                    // below and shown as unknown in red.
                    _dtLastCalibrationDate = DateTime.ParseExact(sLastCalibDate, "yyyy/MM/dd", CultureInfo.InvariantCulture);
                    CalDueDateValueTextColor = Color.Green;
                }
                else
                {
                    // No Characteristic
                    _dtLastCalibrationDate = DateTime.MinValue;
                    CalDueDateValueTextColor = Color.Red;
                }
            }
            catch
            {
                _dtLastCalibrationDate = DateTime.MinValue;
                CalDueDateValueTextColor = Color.Red;
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }

            RaisePropertyChanged("CalDueDateValueTextColor");
        }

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
                semaphoreSlimBLE.Release();
            }

            if (sFirmwareVersionSecondDevice == "")
            {
                dFWVersionSecondDevice = 1.0;
            }
            else if (!double.TryParse(sFirmwareVersionSecondDevice.Substring(3, 4), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out dFWVersionSecondDevice))
            {
                dFWVersionSecondDevice = 1.0;
            }
        }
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
                    string sLastCalibDate = lastcalibreadCharacteristicSecondDevice?.StringValue;
                    _dtLastCalibrationDateSecondDevice = DateTime.ParseExact(sLastCalibDate, "yyyy/MM/dd", CultureInfo.InvariantCulture);
                    CalDueDateValueTextColorSecondDevice = Color.Green;
                }
                else
                {
                    // No Characteristic
                    _dtLastCalibrationDateSecondDevice = DateTime.MinValue;
                    CalDueDateValueTextColorSecondDevice = Color.Red;
                }
            }
            catch
            {
                _dtLastCalibrationDateSecondDevice = DateTime.MinValue;
                CalDueDateValueTextColorSecondDevice = Color.Red;
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }

            RaisePropertyChanged("CalDueDateValueTextColorSecondDevice");
        }
        private async Task ReadBattery()
        {
            await semaphoreSlimBLE.WaitAsync();

            try
            {
                byte[] value = new byte[0];

                if (batteryCharacteristic != null)
                {

                    value = await batteryCharacteristic.ReadAsync();
                    if (value != null)
                    {
                        foreach (byte item in value)
                        {
                            int iValue = System.Convert.ToInt32(item);

                            // Only the first byte is used, as a percentage. Above 50 is green,
                            // 26–50 orange, and 25 or below red.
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

        //**************************

        public int iReadBatteryEveryXRefreshPage = 5;
        public int iBatteryRefreshPageCount = 0;

        private async Task<bool> WriteLoggerCharacteristic(string sCMD)
        {
            if (loggerCharacteristic != null)
            {
                await semaphoreSlimBLE.WaitAsync();

                try
                {
                    byte[] ConvertStringToByteArray = System.Text.Encoding.UTF8.GetBytes(sCMD);
                    await loggerCharacteristic.WriteAsync(ConvertStringToByteArray);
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
            return false;
        }

        private async Task SendLoggerCommand(LOGGERCMD loggerCMD)
        {
            if (bLoggerAvailable == false)
            {
                return;
            }

            string sResult = await WriteReadLoggerCharacteristic(loggerCMD);
            // An empty reply is treated the same as a failed write.
            if (sResult == "" || sResult == "Error")
            {
                // Error
                if (bConnectedAndReady)
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
        }

        private async Task GetLoggerStatusAndUpdate()
        {
            if (bLoggerAvailable == false)
            {
                return;
            }

            string sResult = await WriteReadLoggerCharacteristic(LOGGERCMD.GETCURRENTSTATUS);
            if (sResult == "" || sResult == "Error")
            {
                // Error
                if (bConnectedAndReady)
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
            else if (sResult == "Timeout")
            {
                // Data Received Timeout
            }
            else
            {
                // Process Result By Type
                if (sResult.Contains("logSTOP"))
                {
                    bLoggerRunning = false;
                }
                else if (sResult.Contains("logSTART"))
                {
                    bLoggerRunning = true;
                }
            }
        }

        private async Task GetLoggerInfoAndUpdate()
        {
            if (bLoggerAvailable == false)
            {
                return;
            }

            string sResult = await WriteReadLoggerCharacteristic(LOGGERCMD.GETCURRENTLOGINFO);
            if (sResult == "" || sResult == "Error")
            {
                // Error
                if (bConnectedAndReady)
                {
                    await LoggerPopup("Unable to Write Logger Command", Color.Red);
                }
            }
            else if (sResult == "Timeout")
            {
                // Data Received Timeout
            }
            else
            {
                // Process Result By Type
                if (sResult.Contains(" "))
                {
                    // Parse string
                    string[] sLoggerInfo = sResult.Split(' ');
                    if (sLoggerInfo != null)
                    {
                        // Log info is expected as exactly six space-separated fields: L:count
                        // D:date T:time I:interval B:wanted, plus one more. Any other shape leaves
                        // the previous values in place.
                        if (sLoggerInfo.Length != 6)
                        {
                            return;
                        }

                        // Get CurrentLogNumber
                        _iAvailableLogCurrentLogCount = System.Convert.ToInt32(sLoggerInfo[0].Replace("L:", ""));
                        if(_iAvailableLogCurrentLogCount < 0)
                        {
                            _iAvailableLogCurrentLogCount = 0;
                        }

                        // Get Date
                        string sLoggingStartDate = sLoggerInfo[1].Replace("D:", "");
                        // A "-1" or "00" in the start date is treated as not set. A fixed
                        // placeholder date is substituted so ParseExact below still succeeds.
                        if (sLoggingStartDate.Contains("-1") || sLoggingStartDate.Contains("00"))
                        {
                            sLoggingStartDate = "1999/01/01";
                        }
                        

                        // Get Start Time
                        string sLoggingStartTime = sLoggerInfo[2].Replace("T:", "").Replace("/", ":");
                        if (sLoggingStartTime.Contains("-1"))
                        {
                            sLoggingStartTime = "00:00:00";
                        }

                        // Get Log Interval
                        string sLoginInterval = sLoggerInfo[3].Replace("I:", "").Replace("/", ":");
                        // A zero or unset interval falls back to 5 seconds, which matches the
                        // default used by the logger fields.
                        if (sLoginInterval.Contains("-1") || sLoginInterval.Contains("00:00:00"))
                        {
                            sLoginInterval = "00:00:05";
                        }

                        // *********************************************
                        // ****** SETUP TO FIND FIRST LOG READING ******
                        // ********************************************

                        // Get Number of Log Records Wanted
                        _iAvailableLogNumberofLogsWanted = System.Convert.ToInt32(sLoggerInfo[4].Replace("B:", ""));
                        if (_iAvailableLogNumberofLogsWanted < 0)
                        {
                            _iAvailableLogNumberofLogsWanted = 0;
                        }
                        _timeSpanAvailableLogLogInterval = TimeSpan.Parse(sLoginInterval);

                        string sLoggingDateTimeString = sLoggingStartDate + " " + sLoggingStartTime;
                        _dtAvailableLogStartDateTime = DateTime.ParseExact(sLoggingDateTimeString, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);

                        // ******************************************
                        // ****** SETUP TO FIND LAST LOG READING ******
                        // ******************************************
                        if (_iAvailableLogCurrentLogCount > 0)
                        {
                            // There Is Log Data
                            bLogDataAvailableForDownload = true;
                        }
                        else
                        {
                            bLogDataAvailableForDownload = false;
                        }
                        // The expected end is start + interval × wanted. For example, 10:00:00 + 5
                        // s × 720 gives 11:00:00.
                        _dtAvailableLogEndDateTime = _dtAvailableLogStartDateTime + TimeSpan.FromTicks(_timeSpanAvailableLogLogInterval.Ticks * _iAvailableLogNumberofLogsWanted);

                        // ********************************************
                        // ****** SETUP TIME UNTIL COMPLETED & END ******
                        // ********************************************
                        // Calculate Logging Elapsed Time and Time Left
                        DateTime dtNow = DateTime.Now;
                        // Elapsed time and time left are measured against the phone clock. Both
                        // assume the device clock was set from the phone when logging started.
                        dtLoggingElaspedTime = dtNow - _dtAvailableLogStartDateTime;
                        dtLoggingTimeLeft = _dtAvailableLogEndDateTime - dtNow;

                        // Update Display
                        UpdateLoggerPageData();

                    }
                }
            }
        }

        private async Task<GETLOGRETURNCODE> GetLoggerDataAndUpdate()
        {
            if (bLoggerAvailable == false)
            {
                return GETLOGRETURNCODE.LOGGER_NOT_AVAILABLE;
            }

            if (bLogDataAvailableForDownload == false)
            {
                return GETLOGRETURNCODE.NOT_DATA_AVAILABLE_ERROR;
            }

            var tokenSource = new CancellationTokenSource();
            var downLoadDataConfig = new ProgressDialogConfig()
            {
                Title = "Downloading Logged Data",
                CancelText = "Cancel",
                IsDeterministic = true,
                OnCancel = tokenSource.Cancel
            };
            progressDialog = _userDialogs.Progress(downLoadDataConfig);
            if (progressDialog != null)
            {
                progressDialog.Show();
            }

            GETLOGRETURNCODE getLogReturnCode = GETLOGRETURNCODE.ERROR;

            Int32 iPercentComplete = 0;

            Int32 iCurrentReadLogCount = 0;     // This is found as we move through the log records.  We compare this to the Log Count from Log Info to see if we are completed yet
            Int32 iCurrentLogIndex = 0;
            Double dCurrentTemperatureC = 0.0;

            bool bRecordsFound = false;
            string[] sReadings = null;

            DateTime dtSubReadingTakenDateTime = _dtAvailableLogStartDateTime;      // We Are Calculating the Time anyway !

            // Start Read Logs
            if (await WriteLoggerCharacteristic(LOGGERCMD.GETALLLOGGEDDATASTART.Description()))
            {
                while (true)
                {
                    if (tokenSource.Token.IsCancellationRequested)
                    {
                        // Set Result As Cancelled
                        getLogReturnCode = GETLOGRETURNCODE.CANCELLED;
                        break;
                    }

                    try
                    {
                        // Every logger reply arrives through the same reset event. A missing reply
                        // inside 5000 ms surfaces as an exception and is mapped to TIMEOUT_ERROR
                        // below. The event is reset straight after each wait so the next packet is
                        // not read twice.
                        string sResult = await LoggerReadBackTask.WaitAsync(5000);
                        LoggerReadBackTask.Reset();

                        // During a bulk download the device interleaves acknowledgements with data
                        // packets. These are skipped so that only index:temperature records are
                        // parsed.
                        if (sResult.Contains("OK") || sResult.Contains("ok"))
                        {
                            // Just Ignore There will be plenty !
                            continue;
                        }
                        else if (String.IsNullOrEmpty(sResult) || sResult.Contains("Error"))
                        {
                            getLogReturnCode = GETLOGRETURNCODE.ERROR;
                            break;
                        }
                        else if (sResult.Contains("Timeout"))
                        {
                            getLogReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                            break;
                        }
                        else
                        {
                            // Remove Whitespace
                            sResult = sResult.Trim();
                            // Extract Record, Index and Temperature Info
                            bRecordsFound = false;
                            // A packet holds either several space-separated "index:temperature"
                            // records or a single record with no space. Anything else is treated
                            // as an extraction error.
                            if (sResult.Contains(" "))
                            {
                                sReadings = sResult.Split(' ');
                                bRecordsFound = true;
                            }
                            else if (sResult.Contains(":"))
                            {
                                sReadings = new string[1];
                                sReadings[0] = sResult;
                                bRecordsFound = true;
                            }
                            if (bRecordsFound)
                            {
                                bool bStopReading = false;
                                foreach (string sReading in sReadings)
                                {
                                    if (!String.IsNullOrEmpty(sReading) && sReading.Contains(":"))
                                    {
                                        string[] sIndexTemperature = sReading.Split(':');
                                        if (sIndexTemperature != null)
                                        {
                                            if (sIndexTemperature.Length == 2 &&
                                            !String.IsNullOrEmpty(sIndexTemperature[0]) &&
                                            !String.IsNullOrEmpty(sIndexTemperature[1]))
                                            {

                                                iCurrentLogIndex = System.Convert.ToInt32(sIndexTemperature[0]);
                                                dCurrentTemperatureC = System.Convert.ToDouble(sIndexTemperature[1], CultureInfo.InvariantCulture);

                                                // Check LogIndex is in order, it should be
                                                if (iCurrentReadLogCount == iCurrentLogIndex)
                                                {
                                                    // Create the subReading and Add to list
                                                    SubReadingModel subReading = new SubReadingModel();
                                                    subReading.guidItemID = Guid.NewGuid();
                                                    // Timestamps are computed rather than read. Record n
                                                    // is stamped start + (n+1) × interval, so with a 5 s
                                                    // interval and a 10:00:00 start, record 0 gets
                                                    // 10:00:05.
                                                    dtSubReadingTakenDateTime = dtSubReadingTakenDateTime + _timeSpanAvailableLogLogInterval;
                                                    subReading.dtDateTimeReadingTaken = dtSubReadingTakenDateTime;
                                                    subReading.dTemperatureReadingDegsC = dCurrentTemperatureC;
                                                    currentReading.subReadings.Add(subReading);

                                                    // Update Counter
                                                    iCurrentReadLogCount = iCurrentReadLogCount + 1;

                                                    // Update Progress Bar
                                                    iPercentComplete = (int)(((double)iCurrentReadLogCount / (double)_iAvailableLogCurrentLogCount) * 100);
                                                    if (progressDialog != null && progressDialog.IsShowing)
                                                    {
                                                        progressDialog.PercentComplete = iPercentComplete;
                                                    }

                                                    // Finishing depends on reaching exactly the log
                                                    // count reported earlier. Extra records the device
                                                    // may still send are not consumed.
                                                    if (iCurrentReadLogCount == _iAvailableLogCurrentLogCount)
                                                    {
                                                        getLogReturnCode = GETLOGRETURNCODE.COMPLETED;
                                                        bStopReading = true;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    getLogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                    bStopReading = true;
                                                    break;

                                                }

                                            }
                                            else
                                            {
                                                getLogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                                bStopReading = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            getLogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                            bStopReading = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        getLogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                        bStopReading = true;
                                        break;
                                    }
                                }
                                if (bStopReading)
                                {
                                    break;
                                }
                                // Continue Parsing New Data
                                continue;
                            }
                            else
                            {
                                // Extraction Error
                                getLogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                                break;
                            }
                        }
                    }
                    catch (TimeoutException)
                    {
                        getLogReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                        break;
                    }
                    catch (TaskCanceledException)
                    {
                        getLogReturnCode = GETLOGRETURNCODE.TIMEOUT_ERROR;
                        break;
                    }
                    catch (Exception)
                    {
                        getLogReturnCode = GETLOGRETURNCODE.EXTRACT_ERROR;
                        break;
                    }
                }
            }
            else
            {
                // Send Error
                getLogReturnCode = GETLOGRETURNCODE.SEND_ERROR;
            }

            // The stop command is sent on every exit path, including cancel and error, so the
            // device leaves bulk-send mode before normal status polling resumes.
            await SendLoggerCommand(LOGGERCMD.GETALLLOGGEDDATASTOP);

            if (progressDialog != null && progressDialog.IsShowing)
            {
                progressDialog.Hide();
            }

            return getLogReturnCode;
        }

        private async Task<string> WriteReadLoggerCharacteristic(LOGGERCMD loggerCMD, Int32 aiTimeoutmS = 5000)
        {
            string sResult;

            string sCMD = "";
            string sData = "";

            sCMD = loggerCMD.Description();

            // Date, time, interval and end-index arguments are sent '/'-separated with a trailing
            // "/ " and CRLF. For example, the date is sent as "2024/03/07/ \r\n" after the command
            // text.
            if (loggerCMD == LOGGERCMD.SETCURRENTDATE)
            {
                // Set Date To Todays Date
                sData = DateTime.Now.ToString("yyyy:MM:dd", CultureInfo.InvariantCulture);
                sData = sData.Replace(":", "/") + "/ \r\n";
                sCMD = sCMD + sData;
            }
            else if (loggerCMD == LOGGERCMD.SETCURRENTTIME)
            {
                // Set Time To Current Time
                sData = DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                sData = sData.Replace(":", "/") + "/ \r\n";
                sCMD = sCMD + sData;
            }
            else if (loggerCMD == LOGGERCMD.SETINTERVAL)
            {
                // Set Interval
                sData = String.Format("{0}/{1}/{2}", timeSpanSelectedLogInterval.Hours, timeSpanSelectedLogInterval.Minutes, timeSpanSelectedLogInterval.Seconds);
                sData = sData + "/ \r\n";
                sCMD = sCMD + sData;
            }
            else if (loggerCMD == LOGGERCMD.SETENDLOGINDEX)
            {
                // Set EndIndex
                sData = _iCalculatedNumberofLogsWanted.ToString();
                sData = sData + "/ \r\n";
                sCMD = sCMD + sData;
            }

            if (await WriteLoggerCharacteristic(sCMD))
            {
                try
                {
                    string res = await LoggerReadBackTask.WaitAsync(aiTimeoutmS);
                    LoggerReadBackTask.Reset();

                    sResult = res;
                }
                catch (TaskCanceledException)
                {
                    return "Timeout";
                }
            }
            else
            {
                // "Error" means the write itself failed, or no logger characteristic exists.
                // Callers show a popup for this only while connected.
                sResult = "Error";
            }

            return sResult;
        }



        public async Task LoggerPopup(string sMessage, Color clrBackColor)
        {
            if (!VMLocator.AlertPageVM.bVisible)
            {
                VMLocator.AlertPageVM.bVisible = true;
                AlertPage page = new AlertPage();
                VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.OKMESSAGE;
                VMLocator.AlertPageVM.SetTitleText(sLoggerTitle);
                VMLocator.AlertPageVM.SetMessageText(sMessage);
                VMLocator.AlertPageVM.SetDuration(0);
                VMLocator.AlertPageVM.SetBackgroundColor(clrBackColor);
                VMLocator.AlertPageVM.SetTextColor(Color.White);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page);
            }
        }

        // **************************

        public override void OnPopAsync(Page page)
        {
            // The singleton is re-registered so the next visit gets a fresh view model with new
            // timers and subscriptions.
            SimpleIoc.Default.Unregister<SP323ReadingViewModel>();
            SimpleIoc.Default.Register<SP323ReadingViewModel>();
            Cleanup();
        }

        public SP323ReadingViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            // All three timers are created idle, with an infinite due time. Each runs once per
            // Change call and is re-armed from its own callback.
            checkForDisconnectTimer = new System.Threading.Timer(new TimerCallback(CheckForDisconnectTimerCallback), null, Timeout.Infinite, Timeout.Infinite);
            pageRefreshTimer = new System.Threading.Timer(new TimerCallback(PageRefreshTimerCallback), null, Timeout.Infinite, Timeout.Infinite);
            loggerGetInfoAndUpdatePageTimer = new System.Threading.Timer(new TimerCallback(loggerGetInfoAndUpdatePageTimerCallback), null, Timeout.Infinite, Timeout.Infinite);

            #region Set Dependancies

            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;
            _bluetoothLe = bluetoothLe;

            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            #endregion


            // A bare DeviceListItemModel message starts a fresh first-device session. The
            // "-Connect" notification adds a second device instead.
            Messenger.Default.Register<DeviceListItemModel>(this, (selectedDevice) =>
           {
               InitialiseForFirstRunAndConnectToDevice(selectedDevice);
           });

            Messenger.Default.Register<NotificationMessage<DeviceListItemModel>>(this, (message) =>
            {
                // Connect to a second device when requested
                if (message.Notification == "SP323ReadingViewModel-Connect")
                {
                    ConnectToSecondDevice(message.Content);
                }
            });

            Messenger.Default.Register<string>(this, (message) =>
            {
                // Other device screens also broadcast this string, so it is acted on only when
                // this device type is selected.
                if (App.SelectedDeviceType == DEVICETYPE.SP323)
                {
                    if (message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
                    {
                        currentReading.ClearDetails();
                        Task.Run(async () =>
                        {
                            await StartUpdatesAndTimersAsync();
                            await StartUpdatesAndTimersSecondDeviceAsync();
                        });
                    }
                }
            });
        }

        private async void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType == DEVICETYPE.SP323)
            {
                // Old readings, characteristics and timers are cleared before the new device is
                // stored, so nothing from the previous device carries over.
                ClearDataReadyForNextDevice();
                _selectedDevice = selectedDevice;
                currentReading.sReferenceID = "";
                await RefreshPage();
                App.SelectedReadingType = READINGTYPE.LIVETEMP;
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

        // Need to clear all old data BEFORE connected
        private void ClearDataReadyForNextDevice()
        {
            currentReading.ClearDetails();

            bConnectedAndReady = false;

            _selectedDevice = null;
            _selectedSecondDevice = null;

            sTemperatureDegCCharacteristicReading = "";
            _dTemperatureReadingDegsC = Double.NegativeInfinity;
            _dTemperatureReadingCompensatedDegsC = Double.NegativeInfinity;
            _dTemperatureReadingDegsCSecondDevice = Double.NegativeInfinity;
            _dTemperatureReadingCompensatedDegsCSecondDevice = Double.NegativeInfinity;
            _dTemperature1ReadingDegsC = Double.NegativeInfinity;
            _dTemperature2ReadingDegsC = Double.NegativeInfinity;
            _dTemperature1ReadingDegsCHeld = Double.NegativeInfinity;
            _dTemperature2ReadingDegsCHeld = Double.NegativeInfinity;
            _dTemperatureDifferenceReadingDegsC = Double.NegativeInfinity;
            sTemperature1HoldLabel = sTapReadingtoHold;
            sTemperature2HoldLabel = "";

            sTemperature2Label2 = "";

            Service = null;
            BatteryService = null;
            DeviceService = null;
            temperaturereadingCharacteristic = null;
            lastcalibreadCharacteristic = null;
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
            // LiveTemperatureContentPage
            liveTemperaturePage = new DorviRen.Pages.SP323LiveTemperatureContentPage();
            this.tabbedPages.Children.Add(liveTemperaturePage);

            // DifferentialTemperatureContentPage
            differentialTemperaturePage = new DorviRen.Pages.SP323DifferentialTemperatureContentPage();
            this.tabbedPages.Children.Add(differentialTemperaturePage);

            // DifferentialTemperature2xContentPage
            differentialTemperature2xPage = new DorviRen.Pages.SP323DifferentialTemperature2xContentPage();
            this.tabbedPages.Children.Add(differentialTemperature2xPage);

            // SP323LoggerContentPage - Only Add If Available on Device, see UpdateTabbedPages()
            loggerPage = new DorviRen.Pages.SP323LoggerContentPage();

        }
        public void UpdateTabbedPages()
        {
            // Logger Tab
            if (tabbedPages == null)
            {
                return;
            }

            if (bLoggerAvailable == true)
            {
                if (loggerPage != null && !tabbedPages.Children.Contains(loggerPage))
                {
                    // Add it if not already added
                    tabbedPages.Children.Insert(3, loggerPage);
                }
            }       
        }

        /// <summary>
        /// Logger polling is stopped whenever the user leaves the Logger tab, so its requests do
        /// not compete with other BLE traffic.
        /// </summary>
        public async override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            if (currentPage is DorviRen.Pages.SP323LiveTemperatureContentPage)
            {
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                {
                    // Stop Logger Updates
                    StoploggerGetInfoAndUpdatePageTimer();
                }

                App.SelectedReadingType = READINGTYPE.LIVETEMP;
            }
            else if (currentPage is DorviRen.Pages.SP323DifferentialTemperatureContentPage)
            {
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                {
                    // Stop Logger Updates
                    StoploggerGetInfoAndUpdatePageTimer();
                }

                App.SelectedReadingType = READINGTYPE.DIFFTEMP;
            }
            else if (currentPage is DorviRen.Pages.SP323DifferentialTemperature2xContentPage)
            {
                if (App.SelectedReadingType == READINGTYPE.LOGGER)
                {
                    // Stop Logger Updates
                    StoploggerGetInfoAndUpdatePageTimer();
                }

                App.SelectedReadingType = READINGTYPE.DIFFTEMP2X;
            }
            else if (currentPage is DorviRen.Pages.SP323LoggerContentPage)
            {
                App.SelectedReadingType = READINGTYPE.LOGGER;

                // Get And Update Logger Info
                StartloggerGetInfoAndUpdatePageTimer();

            }
            await RefreshPage();
        }

        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            // Any device already connected is dropped first, so only this probe is connected when
            // the session starts.
            foreach (IDevice connectedDevice in Adapter.ConnectedDevices)
            {
                await Adapter.DisconnectDeviceAsync(connectedDevice);
            }

            bool bRes = await ConnectDeviceAsync(_selectedDevice, false);
            if (bRes == true)
            {
                // Device Connected OK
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

            if (showPrompt && !await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?"))
            {
                DisconnectAndGoBackXPages(1);
                return false;
            }
            try
            {
                var cancelSrc = new CancellationTokenSource();

                // Notify the user that the application is loading
                var loadingConfig = new ProgressDialogConfig()
                {
                    Title = "Connecting to '" + device.sName + " " + device.sSN + "'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cancelSrc.Cancel
                };
                progressDialog = _userDialogs.Progress(loadingConfig);
                if (progressDialog != null)
                {
                    progressDialog.Show();
                }

                await Adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(), cancelSrc.Token);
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
                    // ** Main Service **
                    // ** Temperature Reading **
                    temperaturereadingCharacteristic = await Service.GetCharacteristicAsync(temperaturereadingUUID);
                    // Every required characteristic must be present. A missing one reports which
                    // part failed and returns to the scan page.
                    if (temperaturereadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Temperature");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    // ** Battery Service **
                    batteryCharacteristic = await BatteryService.GetCharacteristicAsync(batteryUUID);
                    if (batteryCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Battery");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    // ** Device Information Service **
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

                    // ** Logger Service **
                    loggerCharacteristic = await LoggerService.GetCharacteristicAsync(loggerUUID);
                    if (loggerCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Logger");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    await ReadFirmwareVersion();
                    // The calibration characteristic is looked up only on firmware 1.06 or later.
                    if (bFWVersionGreaterOrEqualToV1_06)
                    {
                        // ** Calibration Service - Extra in SP341 Upgrade required! **
                        lastcalibreadCharacteristic = await Service.GetCharacteristicAsync(lastcalibreadUUID);
                        if (lastcalibreadCharacteristic == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Last Calib read");
                            DisconnectAndGoBackXPages(1);
                            return;
                        }

                    }

                    RaisePropertyChanged("bFWVersionGreaterOrEqualToV1_06");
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
                    await ReadLastCalib();

                    await StartUpdatesAndTimersAsync();

                    // The logger status is read after notifications start, because replies arrive
                    // through the logger notification handler.
                    await GetLoggerStatusAndUpdate();
                    await GetLoggerInfoAndUpdate();
                }
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }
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

        private async void ConnectToSecondDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedSecondDeviceType == DEVICETYPE.SP323 || App.SelectedSecondDeviceType == DEVICETYPE.SP341)
            {
            
                // Clear Variables for Second Connection
                sTemperatureDegCCharacteristicReadingSecondDevice = "";
                _dTemperatureReadingDegsCSecondDevice = Double.NegativeInfinity;
                _dTemperatureReadingCompensatedDegsCSecondDevice = Double.NegativeInfinity;

                sTemperature2Label2 = "";

                _bHideSecondDeviceProgressCursorAfterPageRefresh = false;
                _bSecondDeviceReadingsUpdated = false;
                ServiceSecondDevice = null;
                BatteryServiceSecondDevice = null;
                DeviceServiceSecondDevice = null;
                temperaturereadingCharacteristicSecondDevice = null;
                lastcalibreadCharacteristicSecondDevice = null;
                batteryCharacteristicSecondDevice = null;
                serialnumberCharacteristicSecondDevice = null;
                hardwareversionCharacteristicSecondDevice = null;
                firmwareversionCharacteristicSecondDevice = null;

                _selectedSecondDevice = selectedDevice;

                // Ready for Second Device
                await StopUpdatesAndTimersAsync();

                //Connect to device, then Get Services and Characteristics; on failure the first device carries on
                var bRes = await ConnectSecondDeviceAsync(_selectedSecondDevice, false);
                if (bRes == false || await GetServicesAndCharacteristicsSecondDevice(_selectedSecondDevice) == false)
                {
                    progressSecondDeviceDialog?.Hide();
                    await StartUpdatesAndTimersAsync();
                    await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nPlease try again.");
                }
            }
        }
        private async Task<bool> ConnectSecondDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
            {
                return true;
            }

            if (showPrompt && !await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?"))
            {
                return false;
            }
            try
            {
                var cancelSrc = new CancellationTokenSource();

                // Notify the user that the application is loading
                var loadingConfig = new ProgressDialogConfig()
                {
                    Title = "Connecting to '" + device.sName + " " + device.sSN + "'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cancelSrc.Cancel
                };
                progressSecondDeviceDialog = _userDialogs.Progress(loadingConfig);
                if (progressSecondDeviceDialog != null)
                {
                    progressSecondDeviceDialog.Show();
                }

                await Adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(), cancelSrc.Token);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                device.Update();
            }
        }

        private async Task<bool> GetServicesAndCharacteristicsSecondDevice(DeviceListItemModel device)
        {
            // Initial Checks That Device is OK

            try
            {
                ServiceSecondDevice = await device.Device.GetServiceAsync(serviceUUID);
                BatteryServiceSecondDevice = await device.Device.GetServiceAsync(batteryserviceUUID);
                DeviceServiceSecondDevice = await device.Device.GetServiceAsync(deviceserviceUUID);
            }
            catch (Exception)
            {
                // Failed
                return false;
            }

            // Get Characteristics
            try
            {
                // ** Main Service **
                // ** Temperature Reading **
                temperaturereadingCharacteristicSecondDevice = await ServiceSecondDevice.GetCharacteristicAsync(temperaturereadingUUID);
                if (temperaturereadingCharacteristicSecondDevice == null)
                {
                    await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Temperature");
                    return false;
                }
                // ** Battery Service **
                batteryCharacteristicSecondDevice = await BatteryServiceSecondDevice.GetCharacteristicAsync(batteryUUID);
                if (batteryCharacteristicSecondDevice == null)
                {
                    await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Battery");
                    return false;
                }
                // ** Device Information Service **
                serialnumberCharacteristicSecondDevice = await DeviceServiceSecondDevice.GetCharacteristicAsync(serialnumberUUID);
                if (serialnumberCharacteristicSecondDevice == null)
                {
                    await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Serial Number");
                    return false;
                }
                hardwareversionCharacteristicSecondDevice = await DeviceServiceSecondDevice.GetCharacteristicAsync(hardwareversionUUID);
                if (hardwareversionCharacteristicSecondDevice == null)
                {
                    await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Hardware Version");
                    return false;
                }
                firmwareversionCharacteristicSecondDevice = await DeviceServiceSecondDevice.GetCharacteristicAsync(firmwareversionUUID);
                if (firmwareversionCharacteristicSecondDevice == null)
                {
                    await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Firmware Version");
                    return false;
                }

                await ReadFirmwareVersionSecondDevice();
                if (bFWVersionGreaterOrEqualToV1_06SecondDevice)
                {
                    // ** Calibration Service - Extra in SP341 Upgrade required! **
                    lastcalibreadCharacteristicSecondDevice = await ServiceSecondDevice.GetCharacteristicAsync(lastcalibreadUUID);
                    if (lastcalibreadCharacteristicSecondDevice == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Last Calib read");
                        return false;
                    }
                }

                RaisePropertyChanged("bFWVersionGreaterOrEqualToV1_06SecondDevice");
            }
            catch (Exception)
            {
                return false;
            }

            // Read The First Data that we need
            try
            {
                await ReadSerialNumberSecondDevice();
                await ReadHardwareVersionSecondDevice();
                await ReadLastCalibSecondDevice();

                // The first device's updates were stopped in ConnectToSecondDevice, so they are
                // restarted here alongside the second device.
                await StartUpdatesAndTimersAsync();               // Start Updates on 1stDevice as well
                await StartUpdatesAndTimersSecondDeviceAsync();

                if (App.SelectedSecondDeviceType == DEVICETYPE.SP323)
                {
                    sTemperature2Label2 = sSerialNumberSecondDevice;
                }
                else
                {
                    sTemperature2Label2 = "SP341 : " + sSerialNumberSecondDevice;
                }

            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        // ************************************************

        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            progressDialog?.Hide();
            _userDialogs.ShowLoading("Please wait");
            await StopUpdatesAndTimersAsync();
            await StopUpdatesAndTimersSecondDeviceAsync();

            bConnectedAndReady = false;

            if (_selectedDevice?.IsConnected ?? false)
            {
                await DisconnectDevice(_selectedDevice);
            }
            if (_selectedSecondDevice?.IsConnected ?? false)
            {
                await DisconnectDevice(_selectedSecondDevice);
            }
            _userDialogs.HideLoading();

            if (App.SettingsData.iReminderMessages == SHOWHIDE.SHOW && !VMLocator.AlertPageVM.bVisible)
            {
                VMLocator.AlertPageVM.bVisible = true;
                AlertPage page = new AlertPage();
                VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
                VMLocator.AlertPageVM.SetDuration(0);
                VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                VMLocator.AlertPageVM.SetTextColor(Color.White);
                Device.BeginInvokeOnMainThread(async () =>
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page));
            }

            await _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            // Loss events that arrive after updates were stopped on purpose are ignored, so
            // leaving the page does not prompt for a reconnect.
            if (!_checkForDisconnectTimerRunning)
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
        private async void OnDeviceConnectionLostSecondDevice(object sender, DeviceErrorEventArgs e)
        {
            if (!_checkForDisconnectTimerRunning)
            {
                return;
            }
            // Losing the second device only clears its state. The first device keeps running.
            await _userDialogs.AlertAsync("Connection has been lost to the Second Device, please try again.", "Info");
            _selectedSecondDevice = null;
            temperaturereadingCharacteristicSecondDevice = null;
            sTemperatureDegCCharacteristicReadingSecondDevice = "";
            sTemperature2Label2 = "";
        }
        private void OnDeviceDisconnectedSecondDevice(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }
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
        /// Subscribes to the temperature and logger notifications, trying each up to 4 times at 100
        /// ms intervals. After that it enables reporting and starts the disconnect watchdog and
        /// page refresh. On failure the user is sent back one page.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            if (_selectedDevice == null)
            {
                return;
            }

            int iRetryCount = 0;
            int q;
            while (true)
            {
                q = 0;
                try
                {
                    if (temperaturereadingCharacteristic != null)
                    {
                        // The handler is attached before StartUpdatesAsync so the first
                        // notification is not lost. It is detached again on failure so retries do
                        // not stack duplicate handlers.
                        temperaturereadingCharacteristic.ValueUpdated += temperaturereadingCharacteristicOnValueUpdated;
                        await temperaturereadingCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    q = 1;
                }
                if (q != 1)
                {
                    break;
                }
                else
                {
                    if (temperaturereadingCharacteristic != null)
                    {
                        temperaturereadingCharacteristic.ValueUpdated -= temperaturereadingCharacteristicOnValueUpdated;
                    }
                    if (iRetryCount >= 3)
                    {
                        break;
                    }
                    else
                    {
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                }
            }
            if (q == 1)
            {
                await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                DisconnectAndGoBackXPages(1);
                return;
            }

            iRetryCount = 0;
            while (true)
            {
                q = 0;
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
                    q = 1;
                }
                if (q != 1)
                {
                    break;
                }
                else
                {
                    if (loggerCharacteristic != null)
                    {
                        loggerCharacteristic.ValueUpdated -= loggerCharacteristicOnValueUpdated;
                    }
                    if (iRetryCount >= 3)
                    {
                        break;
                    }
                    else
                    {
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                }
            }
            if (q == 1)
            {
                await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                DisconnectAndGoBackXPages(1);
                return;
            }

            // Reports are allowed only once both notification subscriptions have succeeded.
            bConnectedAndReady = true;
            RaisePropertyChanged("bReportButtonEnabled");

            StartCheckForDisconnectTimer();

            await RefreshPage();
            // The next page-refresh tick hides the connecting progress dialog, so it stays up
            // until the first real reading is shown.
            _bHideProgressCursorAfterPageRefresh = true;
            StartPageRefreshTimer();
        }

        private void StartCheckForDisconnectTimer()
        {
            // Both flags start true so the first watchdog tick, which runs immediately, does not
            // report a lost connection before any notification has arrived.
            _bReadingsUpdated = true;                           // Initialise to True so we don't disconnect on first pass
            _bSecondDeviceReadingsUpdated = true;               // Initialise to True so we don't disconnect on first pass
            _checkForDisconnectTimerRunning = true;
            checkForDisconnectTimer.Change(0, Timeout.Infinite);
        }

        private void StopCheckForDisconnectTimer()
        {
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// The watchdog runs on a one-shot timer that is re-armed every 2000 ms. If no temperature
        /// or logger notification has set _bReadingsUpdated since the last tick, the device is
        /// treated as lost. The second device is checked the same way, on its own flag.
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

                            // Check For Second Device

                            if (_selectedSecondDevice?.IsConnected ?? false)
                            {
                                if (_bSecondDeviceReadingsUpdated)
                                {
                                    _bSecondDeviceReadingsUpdated = false;
                                }
                                else
                                {
                                    DisconnectAndSendConnectionLostSecondDevice();
                                }
                            }

                            // The timer is re-armed only on the healthy path, so after a lost
                            // connection it stays idle until StartCheckForDisconnectTimer is
                            // called again.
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
        private async void DisconnectAndSendConnectionLost()
        {
            if (_selectedDevice.IsConnected)
            {
                await DisconnectDevice(_selectedDevice);
            }

            OnDeviceConnectionLost(this, new DeviceErrorEventArgs() { Device = _selectedDevice.Device });
        }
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
            pageRefreshTimer.Change(0, Timeout.Infinite);
        }

        private void StopPageRefreshTimer()
        {
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// This is a one-shot timer that re-arms itself after each refresh, so refreshes never
        /// overlap. It stops once the device is no longer connected or the timer has been stopped.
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
                            
                            // Check For Connect Link and Hide it
                            if(progressDialog != null && progressDialog.IsShowing)
                            {
                                progressDialog.Hide();
                            }
                        }
                        if (_selectedSecondDevice?.IsConnected ?? false)
                        {
                            if (_bHideSecondDeviceProgressCursorAfterPageRefresh)
                            {
                                _bHideSecondDeviceProgressCursorAfterPageRefresh = false;
                                // Check For Connect Link and Hide it

                                if (progressSecondDeviceDialog != null && progressSecondDeviceDialog.IsShowing)
                                {
                                    progressSecondDeviceDialog.Hide();
                                }
                            }
                        }

                        pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
                    }
                }
            });
        }

        /// <summary>
        /// Polling starts only while the logger is running. When it is stopped, the page gets
        /// values from the one-off calls instead.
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
        /// Info is requested before status on each tick. Re-arming happens only while the device
        /// reports logging, so a STOP ends the polling.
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
                        {
                            loggerGetInfoAndUpdatePageTimer.Change(_loggerGetInfoAndUpdatePagemS, Timeout.Infinite);
                        }

                    }
                }
            });
        }

        /// <summary>
        /// Handlers are always detached, but StopUpdatesAsync is skipped once the device reports it
        /// is disconnected. Errors are ignored so that teardown continues.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            StopPageRefreshTimer();
            StopCheckForDisconnectTimer();

            bConnectedAndReady = false;
            RaisePropertyChanged("bReportButtonEnabled");

            if (temperaturereadingCharacteristic != null)
            {
                temperaturereadingCharacteristic.ValueUpdated -= temperaturereadingCharacteristicOnValueUpdated;
            }

            if (loggerCharacteristic != null)
            {
                loggerCharacteristic.ValueUpdated -= loggerCharacteristicOnValueUpdated;
            }

            // When no device is selected, the comparison is null == false, which is false, so
            // StopUpdatesAsync is still tried.
            if (_selectedDevice?.IsConnected == false)
            {
                return;
            }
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
            catch (Exception)
            {
            }
        }

        private async Task StartUpdatesAndTimersSecondDeviceAsync()
        {
            if (_selectedSecondDevice == null)
            {
                return;
            }

            int iRetryCount = 0;
            int q;
            while (true)
            {
                q = 0;
                try
                {
                    if (temperaturereadingCharacteristicSecondDevice != null)
                    {
                        temperaturereadingCharacteristicSecondDevice.ValueUpdated += temperaturereadingCharacteristicSecondDeviceOnValueUpdated;
                        await temperaturereadingCharacteristicSecondDevice.StartUpdatesAsync();
                    }
                }
                catch
                {
                    q = 1;
                }
                if (q != 1)
                {
                    break;
                }
                else
                {
                    if (temperaturereadingCharacteristicSecondDevice != null)
                    {
                        temperaturereadingCharacteristicSecondDevice.ValueUpdated -= temperaturereadingCharacteristicSecondDeviceOnValueUpdated;
                    }
                    if (iRetryCount >= 3)
                    {
                        break;
                    }
                    else
                    {
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                }
            }
            if (q == 1)
            {
                await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                return;
            }

            _bHideSecondDeviceProgressCursorAfterPageRefresh = true;
        }

        private async Task StopUpdatesAndTimersSecondDeviceAsync()
        {

            if (temperaturereadingCharacteristicSecondDevice != null)
            {
                temperaturereadingCharacteristicSecondDevice.ValueUpdated -= temperaturereadingCharacteristicSecondDeviceOnValueUpdated;
            }


            if (_selectedSecondDevice?.IsConnected == false)
            {
                return;
            }
            try
            {
                if (temperaturereadingCharacteristicSecondDevice != null)
                {
                    await temperaturereadingCharacteristicSecondDevice.StopUpdatesAsync();
                }
            }
            catch (Exception)
            {
            }
        }

        private void temperaturereadingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;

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
            _bSecondDeviceReadingsUpdated = true;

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
        private void loggerCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            // Logger replies also count as activity for the watchdog, so a download that sends no
            // temperature packets is not reported as a lost connection.
            _bReadingsUpdated = true;

            string sValue = "";
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sValue = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sValue = "";
                }
            }
            catch
            {
                sValue = "";
            }
            if (LoggerReadBackTask != null)
            {
                // The raw reply is handed to whichever task is waiting in
                // WriteReadLoggerCharacteristic or GetLoggerDataAndUpdate.
                LoggerReadBackTask.Set(sValue);
            }
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            DisconnectAndGoBackXPages(1);
        }

        public RelayCommand OnInfoButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    App.ShowDeviceInfo(this.sSerialNumber, this.sHardwareVersion, this.sFirmwareVersion);
                });
            }
        }

        public async Task RefreshPage()
        {
            RaisePropertyChanged("sPageTitle");


            // Read Battery Only Every X Times through (Too many BLE Reads interupt and stall the others!!)
            if (iBatteryRefreshPageCount == 0)
            {
                if (_selectedDevice?.IsConnected ?? false)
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



            // All Pages

            RaisePropertyChanged("sDateTime");
            RaisePropertyChanged("sBatteryPercentage");

            // Do if Not Logger Page
            if (App.SelectedReadingType != READINGTYPE.LOGGER)
            {
                // Temperature (Live)
                RaisePropertyChanged("sTemperatureReadingCurrentUnitsNoUnits");
                RaisePropertyChanged("sTemperatureUnits");
                RaisePropertyChanged("LiveTemperatureBackgroundColor");

                // Diff Temp
                RaisePropertyChanged("sTemperature1ReadingCurrentUnits");
                RaisePropertyChanged("sTemperature1Label2");             // This Is Serial Number of 1st Device
                RaisePropertyChanged("Temperature1BackgroundColor");
                RaisePropertyChanged("sTemperature2ReadingCurrentUnits");
                RaisePropertyChanged("sTemperatureDifferenceReadingCurrentUnits");
                RaisePropertyChanged("bReportButtonEnabled");
            }
            else
            {
                // ** Logger Info **
                UpdateLoggerPageData();
            }

        }
        #region "Page Populations Related"

        public void UpdateLoggerPageData()
        {
            if (bLoggerRunning == false)
            {
                // Check that enabled button is valid
                CheckLoggerSettingsAreValid();
            }
            else
            {
                // Update Status Values
                RaisePropertyChanged("sLogCountInfo");
                RaisePropertyChanged("sLoggingElaspedTime");
                RaisePropertyChanged("sLoggingTimeLeft");
                RaisePropertyChanged("sLoggingInterval");
                RaisePropertyChanged("sExpectedLogEndDateTime");


            }
            // Updates for both above scenarios
            RaisePropertyChanged("sDownloadAvailableTitle");
        }
        #endregion
    }
}
