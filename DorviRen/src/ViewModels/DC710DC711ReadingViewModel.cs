/*
 * Holds the state and bindable properties of a reading view model for DC710 and DC711 instruments.
 * It keeps Bluetooth LE service and characteristic handles for one main device and up to two
 * manometers, plus flags for connection, hold, purge, pump and test progress that decide which
 * buttons are enabled. Most remaining properties are computed on each read from the runtime
 * platform, App.SettingsData or App.SelectedDeviceType, giving scaled font sizes, margins and grid
 * positions for the three reading tabs. A few font-size and layout properties are settable and
 * store their value through the base class Set helper, so callers can change them one at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using Xamarin.Forms;
using DorviRen.Pages;
using DorviRen.Resources;
using DorviRen.Resources.Enums;
using DorviRen.Models;
using static System.String;
using DorviRen.Utilities;
using AppResources = DorviRen.Utilities.Helpers.AppResources;
using DorviRen.Navigation;

namespace DorviRen.ViewModels
{
    public partial class DC710DC711ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// References to the three tab pages and the tabbed container that hosts them. They are
        /// plain public fields, not properties, so assigning them raises no change notice and data
        /// bindings cannot observe them.
        /// </summary>
        public DC710DC711FGAContentPage fGAPage;
        public DC710DC711AmbientCOContentPage ambientCOPage;
        public DC710DC711DifferentialTempContentPage differentialTempPage;
        public TabbedPage tabbedPages;

        /// <summary>
        /// Services of the main device. All service and characteristic properties in this class
        /// have private setters, so only this class can assign the handles that reads and writes go
        /// through.
        /// </summary>
        public IList<IService> Services { get; private set; }
        public IService Service { get; private set; }
        public IService BatteryService { get; private set; }
        public IService DeviceService { get; private set; }
        public IService FactoryService { get; private set; }

        /// <summary>
        /// Characteristic handles for the main device's readings. Each stays null until it is
        /// assigned, so code that reads one must not run before the device's services are resolved.
        /// </summary>
        public ICharacteristic FactoryCharacteristic { get; private set; }
        public ICharacteristic o2readingCharacteristic { get; private set; }
        public ICharacteristic coreadingCharacteristic { get; private set; }
        public ICharacteristic sensor3readingCharacteristic { get; private set; }
        public ICharacteristic pressurereadingCharacteristic { get; private set; }
        public ICharacteristic temp1Characteristic { get; private set; }
        public ICharacteristic temp2Characteristic { get; private set; }
        public ICharacteristic internaltempCharacteristic { get; private set; }

        /// <summary>
        /// Characteristic handles for battery level, identity, calibration and pump control and
        /// status on the main device. The battery, pump-running and pump-flow values are cached in
        /// the byte array fields below once read.
        /// </summary>
        public ICharacteristic batteryCharacteristic { get; private set; }
        public ICharacteristic serialnumberCharacteristic { get; private set; }
        public ICharacteristic hardwareversionCharacteristic { get; private set; }
        public ICharacteristic firmwareversionCharacteristic { get; private set; }
        public ICharacteristic informationCharacteristic { get; private set; }
        public ICharacteristic lastcalibCharacteristic { get; private set; }
        public ICharacteristic nextcalibCharacteristic { get; private set; }
        public ICharacteristic pumpcontrolCharacteristic { get; private set; }
        public ICharacteristic pumprunningCharacteristic { get; private set; }
        public ICharacteristic pumpflowCharacteristic { get; private set; }

        /// <summary>
        /// Services of the first manometer, kept apart from the main device so each connection can
        /// be resolved and released on its own.
        /// </summary>
        public IList<IService> ServicesManometer { get; private set; }
        public IService ServiceManometer { get; private set; }
        public IService BatteryServiceManometer { get; private set; }
        public IService DeviceServiceManometer { get; private set; }

        /// <summary>
        /// Characteristic handles on the first manometer for its reading, units, battery and
        /// identity values.
        /// </summary>
        public ICharacteristic readingCharacteristicManometer { get; private set; }
        public ICharacteristic unitsCharacteristicManometer { get; private set; }
        public ICharacteristic batteryCharacteristicManometer { get; private set; }
        public ICharacteristic serialnumberCharacteristicManometer { get; private set; }
        public ICharacteristic hardwareversionCharacteristicManometer { get; private set; }
        public ICharacteristic firmwareversionCharacteristicManometer { get; private set; }

        /// <summary>
        /// The same set of services for a second manometer, so two pressure channels can run side
        /// by side.
        /// </summary>
        public IList<IService> ServicesManometer2 { get; private set; }
        public IService ServiceManometer2 { get; private set; }
        public IService BatteryServiceManometer2 { get; private set; }
        public IService DeviceServiceManometer2 { get; private set; }

        /// <summary>
        /// Characteristic handles on the second manometer, mirroring the first manometer's set one
        /// for one.
        /// </summary>
        public ICharacteristic readingCharacteristicManometer2 { get; private set; }
        public ICharacteristic unitsCharacteristicManometer2 { get; private set; }
        public ICharacteristic batteryCharacteristicManometer2 { get; private set; }
        public ICharacteristic serialnumberCharacteristicManometer2 { get; private set; }
        public ICharacteristic hardwareversionCharacteristicManometer2 { get; private set; }
        public ICharacteristic firmwareversionCharacteristicManometer2 { get; private set; }

        /// <summary>
        /// Gates the pump button outside the ambient CO view, the report button and the test
        /// button; while it is false none of them can be enabled through the getters below.
        /// </summary>
        private bool bConnectedAndReady;
        /// <summary>
        /// Last raw values read from the battery, pump-running and pump-flow characteristics.
        /// bIsPumpRunning reads only the first byte of the pump-running array and treats null as
        /// not running.
        /// </summary>
        private byte[] byteArrayBatteryCharacteristicReading;
        private byte[] byteArrayPumpRunningCharacteristicReading;
        private byte[] byteArrayPumpFlowCharacteristicReading;

        /// <summary>
        /// Zeroing values for the first and second pressure channels, stored separately so each
        /// manometer can be zeroed on its own.
        /// </summary>
        private double _dPressureZeroingValueMBar;
        private double _dPressure2ZeroingValueMBar;
        /// <summary>
        /// Navigation service used to move between pages from this view model.
        /// </summary>
        private INavigationServiceOBDELIA _navigationService;

        /// <summary>
        /// Bluetooth LE adapter and dialog services. Being readonly, they can only be assigned in a
        /// constructor and stay fixed for the life of the view model.
        /// </summary>
        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Separate update flags for the main device and each manometer, so each source's readings
        /// can be tracked on its own.
        /// </summary>
        private bool _bReadingsUpdated;
        private bool _bManometerReadingsUpdated;
        private bool _bManometer2ReadingsUpdated;

        private int iFlowErrorCount;
        private int iHighCOAlertLevelCount;

        /// <summary>
        /// Devices chosen for this session. The sName of _selectedDevice appears in sPageTitle,
        /// read through a null-conditional so a missing selection gives an empty name rather than
        /// an exception.
        /// </summary>
        private DeviceListItemModel _selectedDevice;
        private DeviceListItemModel _selectedManometer;
        private DeviceListItemModel _selectedManometer2;

        /// <summary>
        /// One progress dialog and one hide-after-refresh flag per source, so the main device and
        /// each manometer can show and clear their own busy indicator.
        /// </summary>
        private IProgressDialog progressDialog;
        private bool _bHideProgressCursorAfterPageRefresh;
        private IProgressDialog progressManometerDialog;
        private bool _bHideManometerProgressCursorAfterPageRefresh;
        private IProgressDialog progressManometer2Dialog;
        private bool _bHideManometer2ProgressCursorAfterPageRefresh;

        /// <summary>
        /// Purge state for the O2 and CO channels, with a separate error flag for each so one
        /// channel's failure does not mark the other.
        /// </summary>
        private bool bO2InitialisingPurge;
        private bool bO2PurgeError;
        private bool bCOInitialisingPurge;
        private bool bCOPurgeError;

        /// <summary>
        /// System.Threading.Timer callbacks run on thread-pool threads, so any user interface work
        /// they trigger has to be marshalled back to the main thread.
        /// </summary>
        private Timer pageRefreshTimer;
        private Timer checkForDisconnectTimer;

        private int giCount;

        private string _sPumpControl;
        /// <summary>
        /// _bHeld drives bPickersEnabled, which is its inverse, and is part of the pump rule in
        /// bPumpButtonEnabled. _bPumpButtonEnabled is only a cache that every read of
        /// bPumpButtonEnabled overwrites.
        /// </summary>
        private bool bInternalTemperatureEnabled;
        private bool _bHeld;
        private bool _bPumpButtonEnabled;
        private bool _bShowNOReading;

        // Manometer
        private bool _bManometerConnected;
        /// <summary>
        /// Connection state and zero-button visibility for each manometer, tracked separately so
        /// one pressure channel can be shown or hidden without the other.
        /// </summary>
        private bool _bManometer2Connected;
        private bool _bManometerZeroButtonVisible;
        private bool _bManometer2ZeroButtonVisible;

        private List<string> _fuelTypeList;

        /// <summary>
        /// While the pump is being switched, bPumpButtonEnabled returns false before any other
        /// check. While a test is starting or stopping, bTestButtonEnabled returns false even when
        /// connected and ready.
        /// </summary>
        private bool _bPumpSwitchingOnOrOff;
        private bool _bTestStartingOrStopping;

        private List<String> _listTimer60;

        /// <summary>
        /// _bTestRunning disables the pump button in the ambient CO view. It is not checked for the
        /// other reading types.
        /// </summary>
        private bool _bTestRunning;
        private bool _bStopTest;

        // Fuel properties
        public string _sRatioLabel = "";

        // DC710 Reading properties
        private string _sRatioReading;

        /// <summary>
        /// True only when App.SettingsData.iLocation, cast to int, is 0 and the selected device
        /// type is DC711. It is worked out again on each read, so it follows the current settings
        /// but raises no change notice when they change.
        /// </summary>
        public bool bOnlyForUKAndDC711
        {
            get
            {
                if (((int)App.SettingsData.iLocation == 0)
                    && (App.SelectedDeviceType == DEVICETYPE.DC711))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Black on iOS and white on every other platform. The value is fixed for the life of the
        /// process because the runtime platform cannot change.
        /// </summary>
        public Color clrTabbedPageSelectedTabColor
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (Color.Black);
                }
                else
                {
                    return (Color.White);
                }
            }
        }

        /// <summary>
        /// Uses the same platform rule as the tab colour, black on iOS and white elsewhere.
        /// </summary>
        public Color clrSegmentedControlSelectedTextColor
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (Color.Black);
                }
                else
                {
                    return (Color.White);
                }
            }
        }

        #region Margin/Padding properties
        /// <summary>
        /// Main grid padding comes from the shared AppResources helpers, with one helper for iOS
        /// and another for all other platforms.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (AppResources.TPIiOSMainGridPadding());
                }
                else
                {
                    return (AppResources.OBDELIAAndroidMainGridPadding());
                }
            }
        }

        /// <summary>
        /// The two-argument Thickness sets horizontal and vertical sizes, so this gives scaled 20
        /// on the left and right and 0 on the top and bottom.
        /// </summary>
        public Thickness marginCO2Reading
        {
            get
            {
                return (new Thickness(App.ScaleSize(20), 0));
            }
        }

        /// <summary>
        /// Zero horizontal margin and scaled 10 on the top and bottom.
        /// </summary>
        public Thickness marginMinMaxAvg
        {
            get
            {
                return (new Thickness(0, App.ScaleSize(10)));
            }
        }

        /// <summary>
        /// Only the left edge gets a scaled 20 margin; the other three edges are 0.
        /// </summary>
        public Thickness marginPicker
        {
            get
            {
                return (new Thickness(App.ScaleSize(20), 0, 0, 0));
            }
        }

        /// <summary>
        /// Both branches give a zero margin, so the platform check does not change the result.
        /// </summary>
        public Thickness marginFGATitles
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (new Thickness(App.ScaleSize(0), 0, 0, 0));
                }
                else
                {
                    return (new Thickness(App.ScaleSize(0), 0, 0, 0));
                }
            }
        }

        public Thickness marginFGAValues
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (new Thickness(0, App.ScaleSize(0), 0, 0));
                }
                else
                {
                    return (new Thickness(0, App.ScaleSize(0), 0, 0));
                }
            }
        }

        /// <summary>
        /// Scaled 10 on the top and bottom and 0 at the sides, the same on every platform.
        /// </summary>
        public Thickness marginTempValues
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (new Thickness(0, App.ScaleSize(10), 0, App.ScaleSize(10)));
                }
                else
                {
                    return (new Thickness(0, App.ScaleSize(10), 0, App.ScaleSize(10)));
                }
            }
        }

        public Thickness marginCountDownTimerText
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (new Thickness(App.ScaleSize(20), 0));
                }
                else
                {
                    return (new Thickness(App.ScaleSize(20), 0));
                }
            }
        }

        /// <summary>
        /// No extra padding on iOS, and a scaled 10 on all other platforms.
        /// </summary>
        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (0);
                }
                else
                {
                    return (App.ScaleSize(10));
                }
            }
        }
        #endregion

        #region Getter setter properties
        /// <summary>
        /// Every font size passes a design value through App.ScaleSize. For this size and most of
        /// those below, iOS and other platforms take the same value even though the platform is
        /// checked.
        /// </summary>
        public int iSmallButtonFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(8));
                }
                else
                {
                    return (App.ScaleSize(8));
                }
            }
        }

        public int iButtonFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(10));
                }
                else
                {
                    return (App.ScaleSize(10));
                }
            }
        }

        public int iHeaderLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(10));
                }
                else
                {
                    return (App.ScaleSize(10));
                }
            }
        }

        public int iSmallLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(8));
                }
                else
                {
                    return (App.ScaleSize(8));
                }
            }
        }

        /// <summary>
        /// On a DC711 the row gets zero height, which hides the manometer type and serial number.
        /// On other device types GridLength.Auto sizes the row to its content.
        /// </summary>
        public GridLength gridRowHeightManometerTypeAndSerialNumber
        {
            get
            {
                if (App.SelectedDeviceType == DEVICETYPE.DC711)
                {
                    return (new GridLength(0));
                }
                else
                {
                    return (GridLength.Auto);
                }
            }
        }

        public int iLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(10));
                }
                else
                {
                    return (App.ScaleSize(10));
                }
            }
        }

        public int iPickerLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(10));
                }
                else
                {
                    return (App.ScaleSize(10));
                }
            }
        }

        public Color pickerTitleColor
        {
            get
            {
                return (AppResources.OBDELIAThemeColor());
            }
        }

        public int iCountDownLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(16));
                }
                else
                {
                    return (App.ScaleSize(16));
                }
            }
        }

        public int iFGALabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(10));
                }
                else
                {
                    return (App.ScaleSize(10));
                }
            }
        }

        /// <summary>
        /// Maps the FGA layout font setting to a base size that grows by 5 per step: XSMALL 11,
        /// SMALL 16, MEDIUM 21, LARGE 26, and XLARGE or any other value 31, each then scaled. Both
        /// platforms share the same table. Being static, it can be read without an instance of the
        /// view model.
        /// </summary>
        public static int iFGAReadingFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    switch (App.SettingsData.enumFGALayoutFontSize)
                    {
                        case FGALAYOUTFONTSIZE.XSMALL:
                            return (App.ScaleSize(11));
                        case FGALAYOUTFONTSIZE.SMALL:
                            return (App.ScaleSize(16));
                        case FGALAYOUTFONTSIZE.MEDIUM:
                            return (App.ScaleSize(21));
                        case FGALAYOUTFONTSIZE.LARGE:
                            return (App.ScaleSize(26));
                        case FGALAYOUTFONTSIZE.XLARGE:
                        default:
                            return (App.ScaleSize(31));
                    }
                }
                else
                {
                    switch (App.SettingsData.enumFGALayoutFontSize)
                    {
                        case FGALAYOUTFONTSIZE.XSMALL:
                            return (App.ScaleSize(11));
                        case FGALAYOUTFONTSIZE.SMALL:
                            return (App.ScaleSize(16));
                        case FGALAYOUTFONTSIZE.MEDIUM:
                            return (App.ScaleSize(21));
                        case FGALAYOUTFONTSIZE.LARGE:
                            return (App.ScaleSize(26));
                        case FGALAYOUTFONTSIZE.XLARGE:
                        default:
                            return (App.ScaleSize(31));
                    }
                }
            }
        }

        /// <summary>
        /// The smaller companion size grows by 1 per step, from 11 at XSMALL to 15 at XLARGE, and
        /// any value not listed also falls to 15.
        /// </summary>
        public int iFGAReadingSmallFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    switch (App.SettingsData.enumFGALayoutFontSize)
                    {
                        case FGALAYOUTFONTSIZE.XSMALL:
                            return (App.ScaleSize(11));
                        case FGALAYOUTFONTSIZE.SMALL:
                            return (App.ScaleSize(12));
                        case FGALAYOUTFONTSIZE.MEDIUM:
                            return (App.ScaleSize(13));
                        case FGALAYOUTFONTSIZE.LARGE:
                            return (App.ScaleSize(14));
                        case FGALAYOUTFONTSIZE.XLARGE:
                        default:
                            return (App.ScaleSize(15));
                    }
                }
                else
                {
                    switch (App.SettingsData.enumFGALayoutFontSize)
                    {
                        case FGALAYOUTFONTSIZE.XSMALL:
                            return (App.ScaleSize(11));
                        case FGALAYOUTFONTSIZE.SMALL:
                            return (App.ScaleSize(12));
                        case FGALAYOUTFONTSIZE.MEDIUM:
                            return (App.ScaleSize(13));
                        case FGALAYOUTFONTSIZE.LARGE:
                            return (App.ScaleSize(14));
                        case FGALAYOUTFONTSIZE.XLARGE:
                        default:
                            return (App.ScaleSize(15));
                    }
                }
            }
        }

        /// <summary>
        /// These per-reading font sizes are stored rather than computed, so each reading can be
        /// resized on its own. Every setter goes through the base class Set helper with its own
        /// backing field.
        /// </summary>
        public int iPressureReadingFontSize
        {
            get { return _iPressureReadingFontSize; }
            set
            {
                Set(ref _iPressureReadingFontSize, value);
            }
        }

        public int iPressure2ReadingFontSize
        {
            get { return _iPressure2ReadingFontSize; }
            set
            {
                Set(ref _iPressure2ReadingFontSize, value);
            }
        }

        public int iCOReadingFontSize
        {
            get { return _iCOReadingFontSize; }
            set
            {
                Set(ref _iCOReadingFontSize, value);
            }
        }

        public int iCO2ReadingFontSize
        {
            get { return _iCO2ReadingFontSize; }
            set
            {
                Set(ref _iCO2ReadingFontSize, value);
            }
        }

        public int iRatioReadingFontSize
        {
            get { return _iRatioReadingFontSize; }
            set
            {
                Set(ref _iRatioReadingFontSize, value);
            }
        }

        public int iO2ReadingFontSize
        {
            get { return _iO2ReadingFontSize; }
            set
            {
                Set(ref _iO2ReadingFontSize, value);
            }
        }

        public int iXAirReadingFontSize
        {
            get { return _iXAirReadingFontSize; }
            set
            {
                Set(ref _iXAirReadingFontSize, value);
            }
        }

        public int iTemp1ReadingFontSize
        {
            get { return _iTemp1ReadingFontSize; }
            set
            {
                Set(ref _iTemp1ReadingFontSize, value);
            }
        }

        public int iTemp2ReadingFontSize
        {
            get { return _iTemp2ReadingFontSize; }
            set
            {
                Set(ref _iTemp2ReadingFontSize, value);
            }
        }

        public int iTempDiffReadingFontSize
        {
            get { return _iTempDiffReadingFontSize; }
            set
            {
                Set(ref _iTempDiffReadingFontSize, value);
            }
        }

        public int iEfficiencyReadingFontSize
        {
            get { return _iEfficiencyReadingFontSize; }
            set
            {
                Set(ref _iEfficiencyReadingFontSize, value);
            }
        }

        public int iNOReadingFontSize
        {
            get { return _iNOReadingFontSize; }
            set
            {
                Set(ref _iNOReadingFontSize, value);
            }
        }

        public int iNOxReadingFontSize
        {
            get { return _iNOxReadingFontSize; }
            set
            {
                Set(ref _iNOxReadingFontSize, value);
            }
        }

        /// <summary>
        /// Ambient CO title size is a scaled 30 on every platform.
        /// </summary>
        public int iAmbientCOTitleFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(30));
                }
                else
                {
                    return (App.ScaleSize(30));
                }
            }
        }

        /// <summary>
        /// Ambient CO readings use a fixed scaled 22 with no platform check.
        /// </summary>
        public int iAmbientCOReadingFontSize
        {
            get
            {
                return (App.ScaleSize(22));
            }
        }

        public int iMinMaxAverageFontSize
        {
            get
            {
                return (App.ScaleSize(10));
            }
        }

        /// <summary>
        /// Stored rather than computed, so the alignment of the ambient CO timer label can be
        /// changed while the page is shown.
        /// </summary>
        public LayoutOptions LayoutAmbientCOTimerLabelHorizontalOptions
        {
            get { return _layoutAmbientCOTimerLabelHorizontalOptions; }
            set
            {
                Set(ref _layoutAmbientCOTimerLabelHorizontalOptions, value);
            }
        }

        /// <summary>
        /// The only title size here that differs by platform: a scaled 18 on iOS and 23 elsewhere.
        /// </summary>
        public int iDifferentialTemperatureTitleFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(18));
                }
                else
                {
                    return (App.ScaleSize(23));
                }
            }
        }

        public int iDiffTempLabelFontSize
        {
            get
            {
                return (App.ScaleSize(15));
            }
        }

        /// <summary>
        /// Each differential temperature reading has its own settable size, while the difference
        /// value below stays at a fixed scaled 45.
        /// </summary>
        public int iDiffTemp1ReadingFontSize
        {
            get { return _iDiffTemp1ReadingFontSize; }
            set
            {
                Set(ref _iDiffTemp1ReadingFontSize, value);
            }
        }

        public int iDiffTemp2ReadingFontSize
        {
            get { return _iDiffTemp2ReadingFontSize; }
            set
            {
                Set(ref _iDiffTemp2ReadingFontSize, value);
            }
        }

        public int iDiffTempDiffReadingFontSize
        {
            get
            {
                return (App.ScaleSize(45));
            }
        }

        /// <summary>
        /// List-layout row positions are read from App.SettingsData on every get, so they follow
        /// the current settings but raise no change notice when those settings change.
        /// </summary>
        public int iListLayoutPressureGridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowPressure.Value);
            }
        }

        public int iListLayoutPressure2GridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowPressure2.Value);
            }
        }

        public int iListLayoutCOGridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowCO.Value);
            }
        }

        public int iListLayoutCO2GridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowCO2.Value);
            }
        }

        public int iListLayoutO2GridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowO2.Value);
            }
        }

        public int iListLayoutRatioGridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowRatio.Value);
            }
        }

        public int iListLayoutNOGridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowNO.Value);
            }
        }

        public int iListLayoutNOGridColumn
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowNO.Value);
            }
        }

        public int iListLayoutNOxGridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowNOx.Value);
            }
        }

        public int iListLayoutXAirGridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowXAir.Value);
            }
        }

        public int iListLayoutEfficiencyGridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowEfficiency.Value);
            }
        }

        public int iListLayoutTemp1GridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowTemp1.Value);
            }
        }

        public int iListLayoutTemp2GridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowTemp2.Value);
            }
        }

        public int iListLayoutTempDiffGridRow
        {
            get
            {
                return (App.SettingsData.iFGALayoutRowTempDiff.Value);
            }
        }

        /// <summary>
        /// The custom layout is a fixed two-column grid of rows 0 to 7. Pressure takes row 0 and
        /// Pressure2 row 1, each spanning both columns. CO and CO2 share row 2, O2 and Ratio row 3,
        /// NO and NOx row 4, XAir and Efficiency row 5, and Temp1 and Temp2 row 6, with the first
        /// of each pair in column 0 and the second in column 1. TempDiff takes row 7 across both
        /// columns.
        /// </summary>
        public int iCustomLayoutPressureGridRow
        {
            get
            {
                return (0);
            }
        }

        public int iCustomLayoutPressureGridColumn
        {
            get
            {
                return (0);
            }
        }

        public int iCustomLayoutPressureGridColumnSpan
        {
            get
            {
                return (2);
            }
        }

        /// <summary>
        /// 0 + 1 is 1, placing the second pressure reading directly under the first one.
        /// </summary>
        public int iCustomLayoutPressure2GridRow
        {
            get
            {
                return (0 + 1);
            }
        }

        public int iCustomLayoutPressure2GridColumn
        {
            get
            {
                return (0);
            }
        }

        public int iCustomLayoutPressure2GridColumnSpan
        {
            get
            {
                return (2);
            }
        }

        public int iCustomLayoutCOGridRow
        {
            get
            {
                return (2);
            }
        }

        public int iCustomLayoutCOGridColumn
        {
            get
            {
                return (0);
            }
        }

        public int iCustomLayoutCOGridColumnSpan
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutCO2GridRow
        {
            get
            {
                return (2);
            }
        }

        public int iCustomLayoutCO2GridColumn
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutCO2GridColumnSpan
        {
            get
            {
                return (1);
            }
        }

        /// <summary>
        /// 2 + 1 is 3, the row below the CO and CO2 pair, in column 0 beside Ratio.
        /// </summary>
        public int iCustomLayoutO2GridRow
        {
            get
            {
                return (2 + 1);
            }
        }

        public int iCustomLayoutO2GridColumn
        {
            get
            {
                return (0);
            }
        }

        public int iCustomLayoutO2GridColumnSpan
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutRatioGridRow
        {
            get
            {
                return (2 + 1);
            }
        }

        public int iCustomLayoutRatioGridColumn
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutRatioGridColumnSpan
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutNOGridRow
        {
            get
            {
                return (4);
            }
        }

        public int iCustomLayoutNOGridColumn
        {
            get
            {
                return (0);
            }
        }

        public int iCustomLayoutNOGridColumnSpan
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutNOxGridRow
        {
            get
            {
                return (4);
            }
        }

        public int iCustomLayoutNOxGridColumn
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutNOxGridColumnSpan
        {
            get
            {
                return (1);
            }
        }

        /// <summary>
        /// 4 + 1 is 5, the row below NO and NOx, in column 0 beside Efficiency.
        /// </summary>
        public int iCustomLayoutXAirGridRow
        {
            get
            {
                return (4 + 1);
            }
        }

        public int iCustomLayoutXAirGridColumn
        {
            get
            {
                return (0);
            }
        }

        public int iCustomLayoutXAirGridColumnSpan
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutEfficiencyGridRow
        {
            get
            {
                return (4 + 1);
            }
        }

        public int iCustomLayoutEfficiencyGridColumn
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutEfficiencyGridColumnSpan
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutTemp1GridRow
        {
            get
            {
                return (6);
            }
        }

        public int iCustomLayoutTemp1GridColumn
        {
            get
            {
                return (0);
            }
        }

        public int iCustomLayoutTemp1GridColumnSpan
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutTemp2GridRow
        {
            get
            {
                return (6);
            }
        }

        public int iCustomLayoutTemp2GridColumn
        {
            get
            {
                return (1);
            }
        }

        public int iCustomLayoutTemp2GridColumnSpan
        {
            get
            {
                return (1);
            }
        }

        /// <summary>
        /// Row 7 is the last row, and a span of 2 stretches the temperature difference across both
        /// columns.
        /// </summary>
        public int iCustomLayoutTempDiffGridRow
        {
            get
            {
                return (7);
            }
        }

        public int iCustomLayoutTempDiffGridColumn
        {
            get
            {
                return (0);
            }
        }

        public int iCustomLayoutTempDiffGridColumnSpan
        {
            get
            {
                return (2);
            }
        }

        /// <summary>
        /// Margin, padding, corner radius and border width are the same scaled values on every
        /// platform.
        /// </summary>
        public int iMargin
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(4));
                }
                else
                {
                    return (App.ScaleSize(4));
                }
            }
        }

        public int iSmallPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(5));
                }
                else
                {
                    return (App.ScaleSize(5));
                }
            }
        }

        public int iPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(15));
                }
                else
                {
                    return (App.ScaleSize(15));
                }
            }
        }

        public int iFramePadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(5));
                }
                else
                {
                    return (App.ScaleSize(5));
                }
            }
        }

        public int iCornerRadius
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(15));
                }
                else
                {
                    return (App.ScaleSize(15));
                }
            }
        }

        public int iBorderWidth
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return (App.ScaleSize(1));
                }
                else
                {
                    return (App.ScaleSize(1));
                }
            }
        }
        #endregion

        #region Label strings properties
        /// <summary>
        /// Builds the title on each read, overwriting _sPageTitle. With name "A" and serial "1234"
        /// the result is "A : 1234". Only an exact empty serial clears the title, and a null device
        /// name adds nothing to the text.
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

        #region Property related to the 3 tab display
        /// <summary>
        /// Tab headings for FGA and ambient CO come from the Description extension on READINGTYPE.
        /// The differential temperature heading is a fixed literal.
        /// </summary>
        public string sFGATabHeading
        {
            get
            {
                return (READINGTYPE.FGA.Description());
            }
        }

        public string sAmbientCOTabHeading
        {
            get
            {
                return (READINGTYPE.AMBIENTCO.Description());
            }
        }

        public string sDifferentialTemperatureTabHeading
        {
            get
            {
                return ("Differential Temperature");
            }
        }
        #endregion Property related to the 3 tab display
        #endregion

        #region Getter setter properties
        /// <summary>
        /// Pickers are enabled exactly when the readings are not held. The getter rewrites
        /// _bPickersEnabled each time, so that field only holds the last value read.
        /// </summary>
        public bool bPickersEnabled
        {
            get
            {
                if (!_bHeld)
                {
                    _bPickersEnabled = true;
                }
                else
                {
                    _bPickersEnabled = false;
                }
                return (_bPickersEnabled);
            }
        }

        /// <summary>
        /// Stored rather than computed, so the countdown timer picker can be shown or hidden
        /// directly.
        /// </summary>
        public bool bCountdownTimerPickerVisible
        {
            get { return _bCountdownTimerPickerVisible; }
            set
            {
                Set(ref _bCountdownTimerPickerVisible, value);
            }
        }
        #endregion

        /// <summary>
        /// Checks to see if the pump is running
        /// </summary>
        public bool bIsPumpRunning
        {
            // Uses only the first byte of the cached pump-running value. Convert.ToBoolean treats
            // any non-zero byte as true, so {0x01, 0x00} gives true and {0x00} gives false. A null
            // or empty array leaves the result false.
            get
            {
                bool rv = false;

                if (byteArrayPumpRunningCharacteristicReading != null)
                {
                    foreach (var b in byteArrayPumpRunningCharacteristicReading)
                    {
                        rv = Convert.ToBoolean(b);
                        break;
                    }
                }
                else
                {
                    rv = false;
                }
                return rv;
            }
        }

        #region More getter setter properties
        /// <summary>
        /// The checks run in a fixed priority. A pump switch in progress always disables the
        /// button. In the ambient CO view a running test disables it, and bConnectedAndReady is not
        /// checked there. Outside that view, not being connected and ready disables it. Otherwise
        /// the button is enabled when the pump is off, or when CO is below 10, O2 is above 18.5 and
        /// readings are not held. Both limits are strict: pump running, CO 5, O2 20.9, not held
        /// gives true, but CO exactly 10 or O2 exactly 18.5 gives false.
        /// </summary>
        public bool bPumpButtonEnabled
        {
            get
            {
                if (_bPumpSwitchingOnOrOff == true)
                {
                    _bPumpButtonEnabled = false;
                }
                else if (App.SelectedReadingType == READINGTYPE.AMBIENTCO)
                {
                    if (_bTestRunning == false)
                    {
                        if ((bIsPumpRunning == false || (_dCOReadingPPM < 10 && _dO2ReadingPercent > 18.5 && _bHeld == false)))
                        {
                            _bPumpButtonEnabled = true;
                        }
                        else
                        {
                            _bPumpButtonEnabled = false;
                        }
                    }
                    else
                    {
                        _bPumpButtonEnabled = false;
                    }
                }
                else if (bConnectedAndReady == false)
                {
                    _bPumpButtonEnabled = false;
                }
                else if ((bIsPumpRunning == false || (_dCOReadingPPM < 10 && _dO2ReadingPercent > 18.5 && _bHeld == false)))
                {
                    _bPumpButtonEnabled = true;
                }
                else
                {
                    _bPumpButtonEnabled = false;
                }
                return (_bPumpButtonEnabled);
            }
        }

        /// <summary>
        /// The report button simply follows bConnectedAndReady.
        /// </summary>
        public bool bReportButtonEnabled
        {
            get
            {
                return (bConnectedAndReady);
            }
        }

        /// <summary>
        /// Returns true only when no test is starting or stopping and the device is connected and
        /// ready. The middle condition repeats the first check, so the result is the same as "not
        /// starting or stopping, and connected and ready".
        /// </summary>
        public bool bTestButtonEnabled
        {
            get
            {
                if (_bTestStartingOrStopping == true)
                {
                    return (false);
                }
                else if (_bTestStartingOrStopping == false && bConnectedAndReady == true)
                {
                    return (true);
                }
                else
                {
                    return (false);
                }
            }
        }
        #endregion
    }
}
