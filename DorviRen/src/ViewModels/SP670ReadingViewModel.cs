/*
 * Connects to one pressure sensor over Bluetooth LE, streams its pressure text and shows it as a
 * live reading in the chosen units, with battery, serial and version details. A device arriving
 * through the messenger is connected if needed, then its services and characteristics are looked
 * up, the static details are read once, and notifications on the reading characteristic are
 * started. Two one-shot timers then run on the UI thread. One refreshes the bound properties every
 * second. The other disconnects and asks to reconnect when no notification has arrived within its
 * window. Any failure along this path stops the updates, disconnects and navigates back one page;
 * the report button freezes the current values into the shared ReadingModel.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using DorviRen.Models;
using DorviRen.Resources;
using DorviRen.Resources.Enums;
using Xamarin.Forms;
using DorviRen.Navigation;
using DorviRen.Pages;
using Plugin.BLE.Abstractions.EventArgs;
using System.Threading.Tasks;
using DorviRen.Utilities.Helpers;
using System.Threading;
using DorviRen.Helpers;
using Rg.Plugins.Popup.Services;
using System.Globalization;

namespace DorviRen.ViewModels
{
    public class SP670ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Set from outside; InitialiseTabbedPages needs tabbedPages to be non-null before it is
        /// called.
        /// </summary>
        public SP670LivePressureContentPage livePressurePage;
        public TabbedPage tabbedPages;
        /// <summary>
        /// Static, so it is shared by every instance: only one characteristic read (battery,
        /// serial, hardware or firmware) is in flight at a time.
        /// </summary>
        static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);
        /// <summary>
        /// True only between a successful start of notifications and the next stop or disconnect;
        /// the zero and report buttons are enabled from it.
        /// </summary>
        bool bConnectedAndReady = false;

        #region Class Variables

        private INavigationServiceOBDELIA _navigationService;
        private readonly IBluetoothLE _bluetoothLe;

        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Liveness flag for the disconnect watchdog: set by each notification, cleared by each
        /// watchdog tick that finds it set.
        /// </summary>
        private bool _bReadingsUpdated = false;

        DeviceListItemModel _selectedDevice;

        IProgressDialog progressDialog;
        /// <summary>
        /// Set after the first page refresh of a session is scheduled, so the connecting progress
        /// dialog stays up until the first values have been shown.
        /// </summary>
        bool _bHideProgressCursorAfterPageRefresh = false;

        /// <summary>
        /// Created disabled and run one-shot; each callback re-arms it, so refreshes never overlap.
        /// </summary>
        System.Threading.Timer pageRefreshTimer;
        int _pageRefreshmS = 1000;
        bool _pageRefreshTimerRunning = true;

        /// <summary>
        /// One-shot watchdog re-armed by its own callback while notifications keep arriving.
        /// </summary>
        System.Threading.Timer checkForDisconnectTimer;
        int _checkForDisconnectTimeoutmS = 2000;
        /// <summary>
        /// Also read by OnDeviceConnectionLost: false means updates were stopped on purpose, so a
        /// later connection-lost event is ignored.
        /// </summary>
        bool _checkForDisconnectTimerRunning = true;

        public IList<IService> Services { get; private set; }
        public IService Service { get; private set; }
        public IService BatteryService { get; private set; }
        public IService DeviceService { get; private set; }

        public ICharacteristic highpressurereadingCharacteristic { get; private set; }
        public ICharacteristic batteryCharacteristic { get; private set; }
        public ICharacteristic serialnumberCharacteristic { get; private set; }
        public ICharacteristic hardwareversionCharacteristic { get; private set; }
        public ICharacteristic firmwareversionCharacteristic { get; private set; }

        private string sHighPressureReadingCharacteristicReading = "";
        private string sHighPressureUnitsCharacteristicReading = "";

        /// <summary>
        /// NegativeInfinity marks "no numeric reading"; it is set again whenever the device text
        /// does not parse.
        /// </summary>
        private double _dHighPressureReadingPSI = double.NegativeInfinity;

        /// <summary>
        /// Raw device value subtracted from every reading; ClearDataReadyForNextDevice resets it to
        /// 0 for each new device.
        /// </summary>
        private double _dZeroingValuePSI = double.NegativeInfinity;

        /// <summary>
        /// The 0x180A service and its 0x2A25, 0x2A27 and 0x2A26 characteristics are the standard
        /// Bluetooth device-information entries the model reads its serial and version strings
        /// from.
        /// </summary>
        Guid deviceserviceUUID = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
        Guid serialnumberUUID = new Guid("00002a25-0000-1000-8000-00805f9b34fb");
        Guid hardwareversionUUID = new Guid("00002a27-0000-1000-8000-00805f9b34fb");
        Guid firmwareversionUUID = new Guid("00002a26-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// Standard battery service and battery level characteristic; the level is read as one byte
        /// holding a percentage.
        /// </summary>
        Guid batteryserviceUUID = new Guid("0000180f-0000-1000-8000-00805f9b34fb"); //SERVICE
        Guid batteryUUID = new Guid("00002a19-0000-1000-8000-00805f9b34fb"); //CHARACTERISTIC
        /// <summary>
        /// Device-specific service and characteristic; the reading characteristic delivers the
        /// pressure as text through notifications.
        /// </summary>
        Guid serviceUUID = new Guid("ba2cc24b-9ba4-4316-a285-6687ffc3b6ae"); //SERVICE
        Guid highpressurereadingUUID = new Guid("f758e745-300f-4f56-9d66-dabce7cc05a3");


        /// <summary>
        /// Shared model handed to the report page; it is cleared on each new device and on the
        /// restart message, and filled in ShowReportPage.
        /// </summary>
        public ReadingModel currentReading = new ReadingModel();

        #endregion

        #region Pane Design Propoerties - Used for Binding Colours, Size, Fonts, etc 
        /// <summary>
        /// The platform-dependent properties below return fixed values per platform, scaled through
        /// App.ScaleSize where a size is involved.
        /// </summary>
        public Color clrTabbedPageSelectedTabColor
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return Color.Black;
                return Color.White;
            }
        }

        public Color clrSegmentedControlSelectedTextColor
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return Color.Black;
                return Color.White;
            }
        }

        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return AppResources.TPIiOSMainGridPadding();
                return AppResources.OBDELIAAndroidMainGridPadding();
            }
        }

        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return 0;
                else
                    return App.ScaleSize(10);
            }
        }

        public int iButtonFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return App.ScaleSize(10);
                else
                    return App.ScaleSize(10);
            }
        }

        public int iHeaderLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return App.ScaleSize(10);
                else
                    return App.ScaleSize(10);
            }
        }
        /// <summary>
        /// Row height twice the header font size; for example a scaled size of 10 gives a 20-unit
        /// row.
        /// </summary>
        public GridLength gridlengthHeaderLabelFontSize
        {
            get
            {
                return new GridLength(2 * iHeaderLabelFontSize);
            }
        }

        public int iLivePressureTitleFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return App.ScaleSize(28);
                else
                    return App.ScaleSize(28);
            }
        }

        public int iReadingFontSize
        {
            get
            {
                return App.ScaleSize(75);
            }
        }

        public int iUnitsFontSize
        {
            get
            {
                return App.ScaleSize(30);
            }
        }

        public int iMargin
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return App.ScaleSize(4);
                else
                    return App.ScaleSize(4);
            }
        }

        public int iPadding
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return App.ScaleSize(15);
                else
                    return App.ScaleSize(15);
            }
        }

        public int iCornerRadius
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return App.ScaleSize(15);
                else
                    return App.ScaleSize(15);
            }
        }
        public int iBorderWidth
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return App.ScaleSize(1);
                else
                    return App.ScaleSize(1);
            }
        }

        string _sPageTitle = "";
        /// <summary>
        /// Stays empty until ReadSerialNumber has produced a serial; then it reads as the device
        /// name, " : ", and the serial.
        /// </summary>
        public string sPageTitle
        {
            get
            {
                if (sSerialNumber != "")
                    _sPageTitle = (_selectedDevice?.sName) + " : " + sSerialNumber;
                else
                    _sPageTitle = "";
                return _sPageTitle;
            }
        }

        /// <summary>
        /// Both button states follow bConnectedAndReady; they are refreshed by the
        /// RaisePropertyChanged calls in StartUpdatesAndTimersAsync and StopUpdatesAndTimersAsync.
        /// </summary>
        public bool bZeroButtonEnabled
        {
            get
            {
                if (bConnectedAndReady == true)
                    return true;
                else
                    return false;
            }
        }

        public bool bReportButtonEnabled
        {
            get
            {
                if (bConnectedAndReady == true)
                    return true;
                else
                    return false; //disabled (greyed out ) useer button to be clicked such as "Zero Reading"
            }
        }

        public string sLivePressureTabHeading
        {
            get
            {
                return EnumExtensions.Description(READINGTYPE.LIVEPRESSURE);
            }
        }

        public string sCreateReportButtonLabel
        {
            get
            {
                return "Create Report";
            }
        }

        public string sZeroReadingButtonLabel
        {
            get
            {
                return "Zero Reading";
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

        private string _sBatteryPercentage = "";
        private Color _colorBatteryPercentage = Color.Green;

        /// <summary>
        /// Each tap advances the units setting by one enum value and wraps back to PSI when the
        /// value passes the last enum name. With N names, the value N-1 becomes N, which is not
        /// less than N, so PSI is chosen. The new units show at the next page refresh.
        /// </summary>
        public RelayCommand ReadingGridTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    //toggle units...

                    int iNumberOfItemsInEnum = Enum.GetNames(typeof(HIGHPRESSUREUNITS)).Length;
                    App.SettingsData.iHighPressureUnits ++;
                    if ((int)App.SettingsData.iHighPressureUnits.Value >= iNumberOfItemsInEnum)
                    {
                        App.SettingsData.iHighPressureUnits = HIGHPRESSUREUNITS.PSI;
                    }
                    App.SettingsData.UpdateHighPressureUnits();
                });
            }
        }

        /// <summary>
        /// Evaluated on every get; RefreshPage raises it once per refresh so the shown clock
        /// advances.
        /// </summary>
        public string sDateTime
        {
            get
            {
                return DateTime.Now.ToString();
            }
        }
        public string sBatteryLabel
        {
            get
            {
                return "Battery:";
            }
        }
        public string sBatteryPercentage
        {
            get
            {
                return _sBatteryPercentage;
            }
        }
        public Color ColorBatteryPercentage
        {
            get { return _colorBatteryPercentage; }
            set { this.Set(ref _colorBatteryPercentage, value); }
        }

        public string sSerialNumber { get; private set; } = "";
        public string sHardwareVersion { get; private set; } = "";

        public string sFirmwareVersion { get; private set; } = "";

        /// <summary>
        /// Clears the serial first, so a missing characteristic or a failed read leaves "" and the
        /// page title stays empty. The semaphore is released in finally, even on failure.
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
        /// Same pattern as ReadSerialNumber: the value is cleared first, read under the shared
        /// semaphore, and left "" on any failure.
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
        /// Same pattern again, for the firmware string shown in the device info and copied into the
        /// report.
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
        /// RefreshPage reads the battery when the counter is 0 and wraps it to 0 once it passes
        /// this value, so with 5 the battery is read on every sixth refresh.
        /// </summary>
        public int iReadBatteryEveryXRefreshPage = 5;
        public int iBatteryRefreshPageCount = 0;

        /// <summary>
        /// Only the first byte of the reply is used (the loop breaks after one pass). Above 50
        /// shows green, 26 to 50 dark orange, and 50 or less red; for example a byte of 40 gives
        /// DarkOrange and "40%". There is no catch here, so a read exception reaches the caller
        /// after the semaphore is released, and RefreshPage handles it.
        /// </summary>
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
                        foreach (byte byte1 in value)
                        {
                            int batteryvalue = System.Convert.ToInt32(byte1);
                            if (batteryvalue > 50)
                            {
                                ColorBatteryPercentage = Color.Green;
                            }
                            else if ((batteryvalue > 25) && (batteryvalue <= 50))
                            {
                                ColorBatteryPercentage = Color.DarkOrange;
                            }
                            else
                            {
                                ColorBatteryPercentage = Color.Red;
                            }
                            _sBatteryPercentage = batteryvalue.ToString();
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
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }


        /// <summary>
        /// Reset to the standard reading background on each new device and each time the reading is
        /// formatted.
        /// </summary>
        Color _colorPressureReading = AppResources.OBDELIAReadingBackgroundColor();
        public Color ColorPressureReading
        {
            get { return _colorPressureReading; }
            set { this.Set(ref _colorPressureReading, value); }
        }


        bool _bZeroButtonVisible = true;
        public bool bZeroButtonVisible
        {
            get
            {
                return _bZeroButtonVisible;
            }
        }
        string _sHighPressureReadingCurrentUnits = "----";
        /// <summary>
        /// The getter also sets _dHighPressureReadingPSI and ColorPressureReading, so the PSI value
        /// copied into a report is the one computed at the last refresh that raised this property.
        /// </summary>
        public string sHighPressureReadingCurrentUnits
        {
            //ok... we have 2 methods of working out pressure.
            //1) we have to read two values (pressure reference and reading) and combine and calculate them in the app.
            //2) we can calculate in the device and simply send the reading as a string = can be done is BAR, MPA, KPA, PSI.
            //Lets go with 2) and let the device do the work
            get
            {
                // Parsing uses the invariant culture, so the device must send "." as the decimal
                // separator. The string.Format calls below use the current culture, so the shown
                // separator follows the phone's locale.
                double result = 0;
                // Any reply that is not a number shows "----" and stores no PSI value, so the
                // report shows "----" too.
                if (double.TryParse(sHighPressureReadingCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out result) == false) //if tryparse fails we get a different response from the device.
                {
                    _dHighPressureReadingPSI = double.NegativeInfinity;
                    _sHighPressureReadingCurrentUnits = "----";
                    return _sHighPressureReadingCurrentUnits;
                }
                // Zero offset applied before conversion. For example, a raw "125.5" with a zero of
                // 0.5 gives 125.0 PSI, which shows as "125.000" in PSI.
                _dHighPressureReadingPSI = result;
                _dHighPressureReadingPSI = _dHighPressureReadingPSI - _dZeroingValuePSI;
                // With any other reading type, or units not matched below, the text from the
                // previous refresh is returned unchanged.
                if (App.SelectedReadingType == READINGTYPE.LIVEPRESSURE)
                {
                    double dCurrentReading = _dHighPressureReadingPSI * App.SettingsData.fHighPressureUnitsMultiplierFromPSI;

                    if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.PSI) //will always display 3 decimal places
                    {
                        _sHighPressureReadingCurrentUnits = string.Format("{0:F3}", dCurrentReading); //psi
                    }
                    else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.BAR)
                    {
                        // Precision drops as magnitude grows. For example, 8.6189 bar shows
                        // "8.62", while 34.47 bar shows "34.5".
                        if (Math.Abs(dCurrentReading) < 30)
                            _sHighPressureReadingCurrentUnits = string.Format("{0:F2}", dCurrentReading); //bar
                        else
                            _sHighPressureReadingCurrentUnits = string.Format("{0:F1}", dCurrentReading); //bar
                    }
                    else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MPA)
                    {
                        if (Math.Abs(dCurrentReading) < 3)
                            _sHighPressureReadingCurrentUnits = string.Format("{0:F3}", dCurrentReading); //MPa
                        else
                            _sHighPressureReadingCurrentUnits = string.Format("{0:F2}", dCurrentReading); //MPa
                    }
                    else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.KPA)
                    {
                        if (Math.Abs(dCurrentReading) < 3)
                            _sHighPressureReadingCurrentUnits = string.Format("{0:F3}", dCurrentReading); //KPA
                        else
                            _sHighPressureReadingCurrentUnits = string.Format("{0:F2}", dCurrentReading); //KPA
                    }
                    else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.INHG)
                    {
                        if (Math.Abs(dCurrentReading) < 1)
                            _sHighPressureReadingCurrentUnits = string.Format("{0:F3}", dCurrentReading); //inHg
                        else
                            _sHighPressureReadingCurrentUnits = string.Format("{0:F2}", dCurrentReading); //inHg
                    }
                    else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MMHG)
                    {
                        if (Math.Abs(dCurrentReading) < 30)
                            _sHighPressureReadingCurrentUnits = string.Format("{0:F2}", dCurrentReading); //mmHg
                        else
                            _sHighPressureReadingCurrentUnits = string.Format("{0:F1}", dCurrentReading); //mmHg
                    }
                }
                ColorPressureReading = AppResources.OBDELIAReadingBackgroundColor();
                return _sHighPressureReadingCurrentUnits;
            }
        }

        public string sHighPressureUnits
        {
            get
            {
                return App.SettingsData.sHighPressureUnits;
            }
        }

        /// <summary>
        /// Replaces the container registration so the next resolve creates a new instance, then
        /// calls Cleanup on this one.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<SP670ReadingViewModel>();
            SimpleIoc.Default.Register<SP670ReadingViewModel>();

            Cleanup();
        }
        #endregion

        #region Constructor
        public SP670ReadingViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            // Both timers start disabled; they only run once StartUpdatesAndTimersAsync or the
            // start helpers arm them.
            this.checkForDisconnectTimer = new System.Threading.Timer(CheckForDisconnectTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            this.pageRefreshTimer = new System.Threading.Timer(PageRefreshTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            this._navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            this._bluetoothLe = bluetoothLe;
            this._userDialogs = userDialogs;

            // These subscriptions are made once per instance and are not removed in this class.
            adapter.DeviceDisconnected += OnDeviceDisconnected;
            adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            // A selected device sent through the messenger starts the whole connect and read
            // sequence.
            Messenger.Default.Register<DeviceListItemModel>(this, (selectedDevice) =>
            {
                InitialiseForFirstRunAndConnectToDevice(selectedDevice);
                
            });

            // Restarts the notifications and timers that StopUpdatesAndTimersAsync stopped, for
            // example after ShowReportPage. It runs on a worker task, so the handler does not wait
            // for the BLE calls.
            Messenger.Default.Register<string>(this, (message) =>
            {
                if (App.SelectedDeviceType != DEVICETYPE.SP670)
                    return;
                if (message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
                {
                    currentReading.ClearDetails();
                    Task.Run(async () =>
                    {
                        await StartUpdatesAndTimersAsync();
                    });
                }
            });
        }
        #endregion

        #region Page Handling
        /// <summary>
        /// Messages are ignored unless the selected device type is SP670. State is cleared before
        /// the new device is stored, so values from the previous device never mix with the new one.
        /// </summary>
        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType != DEVICETYPE.SP670)
                return;
            ClearDataReadyForNextDevice();

            _selectedDevice = selectedDevice;

            currentReading.sReferenceID = "";
            RefreshPage();

            App.SelectedReadingType = READINGTYPE.LIVEPRESSURE;

            ColorPressureReading = AppResources.OBDELIAReadingBackgroundColor();

            // An already-connected device skips ConnectToDevice, so only its services are fetched
            // and updates started here.
            if (!selectedDevice.IsConnected)
                ConnectToDevice(selectedDevice);
            else
                _ = GetServicesAndCharacteristics(selectedDevice);

        }

        /// <summary>
        /// Drops every service, characteristic, reading and zero offset and stops both timers.
        /// After this, the only way to resume is a new GetServicesAndCharacteristics run.
        /// </summary>
        private void ClearDataReadyForNextDevice()
        {
            RaisePropertyChanged("bZeroButtonVisible");
            currentReading.ClearDetails();
            
            bConnectedAndReady = false;

            sHighPressureReadingCharacteristicReading = "";
            sHighPressureUnitsCharacteristicReading = "";
            _dHighPressureReadingPSI = double.NegativeInfinity;
            _dZeroingValuePSI = 0;


            Service = null;
            BatteryService = null;
            DeviceService = null;

            highpressurereadingCharacteristic = null;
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

        #endregion


        #region Tabbed Pages - Create and Update
        /// <summary>
        /// Builds the live pressure page; tabbedPages must already be set by the caller.
        /// </summary>
        public void InitialiseTabbedPages()
        {
            livePressurePage = new SP670LivePressureContentPage();
            tabbedPages.Children.Add(livePressurePage);
        }

        public void UpdateTabbedPages(bool abLBTTestStarted)
        {
            if (tabbedPages == null)
                return;
        }
        /// <summary>
        /// Any tab change refreshes the bound values immediately rather than waiting for the next
        /// timer tick.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            if (currentPage is SP670LivePressureContentPage)
            {
                App.SelectedReadingType = READINGTYPE.LIVEPRESSURE;
            }
            RefreshPage();
        }
        #endregion

        #region Page Navigation
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            CheckUserForExitAndExit();
        }

        /// <summary>
        /// Goes straight to disconnecting and back one page; no prompt is shown.
        /// </summary>
        private async void CheckUserForExitAndExit()
        {
            DisconnectAndGoBackXPages(1);
        }

        #endregion

        #region High Pressure Device Connection
        /// <summary>
        /// Disconnects every device the adapter reports as connected before connecting, so only the
        /// selected device stays connected. The connect runs without the confirm prompt. It is
        /// async void, so callers do not wait for it and errors are handled inside the awaited
        /// helpers.
        /// </summary>
        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            foreach(var dev in Adapter.ConnectedDevices)
            {
                await Adapter.DisconnectDeviceAsync(dev);
            }

            bool bConnected = await ConnectDeviceAsync(_selectedDevice, false);

            if (bConnected)
            {
                await GetServicesAndCharacteristics(_selectedDevice);
            }
            else
            {
                // ConnectDeviceAsync has already gone back on failure.
            }
        }


        /// <summary>
        /// Returns true straight away if already connected. With showPrompt, declining the prompt
        /// navigates back. The progress dialog stays up after a successful connect;
        /// PageRefreshTimerCallback hides it after the first refresh.
        /// </summary>
        private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
                return true;

            if (showPrompt && !await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?"))
            {
                DisconnectAndGoBackXPages(1);
                return false;
            }

            try
            {
                var config = new ProgressDialogConfig()
                {
                    Title = $"Connecting to '{device.sName} {device.sSN}'",
                    CancelText = "Cancel",
                    IsDeterministic = false
                };

                var cancellationTokenSource = new System.Threading.CancellationTokenSource();
                // Pressing Cancel cancels the token, so the connect call ends with an exception
                // and takes the failure path below.
                config.OnCancel = new Action(cancellationTokenSource.Cancel);

                progressDialog = _userDialogs.Progress(config);
                progressDialog?.Show();

                await Adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(), cancellationTokenSource.Token);
            }
            catch (Exception ex)
            {
                progressDialog?.Hide();

                await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nReturning to Scan Screen");
                DisconnectAndGoBackXPages(1);

                return false;
            }
            finally
            {
                // Runs on success and on failure, so the list item reflects the adapter's current
                // connection state.
                device.Update();
            }

            return true;
        }

        /// <summary>
        /// Looks up services, then each characteristic in a fixed order; the first missing one
        /// gives an alert naming it and navigates back. The static details are read before
        /// notifications start, so the title and info are filled by the first refresh.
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
                    // A null service from the lookup throws here and is caught below, which
                    // navigates back without a named alert.
                    highpressurereadingCharacteristic = await Service.GetCharacteristicAsync(highpressurereadingUUID);
                    if (highpressurereadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: reading");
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
                try
                {
                    await ReadBattery();
                    await ReadSerialNumber();
                    await ReadHardwareVersion();
                    await ReadFirmwareVersion();
                    await StartUpdatesAndTimersAsync();
                }
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }
            }
            catch (Exception ex)
            {

                try
                {

                    await _userDialogs.AlertAsync("Sorry, Bluetooth Communication Problem With Selected Device");
                    DisconnectAndGoBackXPages(1);
                }
                catch
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }

                return;
            }
        }
        /// <summary>
        /// Shared exit path for every failure and for the back button. The order matters: updates
        /// are stopped before disconnecting, which clears _checkForDisconnectTimerRunning so the
        /// disconnect is not reported as a lost connection. It is async void, so callers continue
        /// before the disconnect finishes.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            progressDialog?.Hide();
            _userDialogs.ShowLoading("Please wait");

            await StopUpdatesAndTimersAsync();

            bConnectedAndReady = false;

            if (_selectedDevice.IsConnected)
                await DisconnectDevice(_selectedDevice);

            _userDialogs.HideLoading();

            if(App.SettingsData.iReminderMessages == SHOWHIDE.SHOW)
            {
                // The bVisible flag prevents a second reminder popup from being pushed while one
                // is already shown.
                if (App.VMLocator.AlertPageVM.bVisible == false)
                {
                    App.VMLocator.AlertPageVM.bVisible = true;
                    AlertPage page = new AlertPage();
                    App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                    App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                    App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sSP670ReminderMessage);
                    App.VMLocator.AlertPageVM.SetDuration(0);

                    Color backgroundColour = Color.Orange;
                    App.VMLocator.AlertPageVM.SetBackgroundColor(backgroundColour);

                    Color textColour = new Color(255, 255, 255);
                    App.VMLocator.AlertPageVM.SetTextColor(textColour);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(page, true);
                    });
                }
            }
            // The navigation is started but not awaited.
            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        #endregion

        #region Device Connection State Handling
        /// <summary>
        /// Raised by the adapter and also by the watchdog. A Yes reconnects through
        /// ConnectToDevice, which looks up services again and restarts notifications; a No leaves
        /// the page.
        /// </summary>
        private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            //a race condition is possible where we navigate back to our home page from the reading/demo page and then a connection state change event is fired. 
            if (_checkForDisconnectTimerRunning == false)
                return;
            var result = await _userDialogs.ConfirmAsync("Connection has been lost would you like to reconnect to device:\r\n\r\n'" + _selectedDevice.sName + " " + _selectedDevice.sSN + "'?", "", "Yes", "No");
            if (result == true)
                ConnectToDevice(_selectedDevice);
            else
                DisconnectAndGoBackXPages(1);
        }

        /// <summary>
        /// Only hides any loading indicator; the watchdog and OnDeviceConnectionLost handle the
        /// rest.
        /// </summary>
        private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// Disconnect errors are shown as an alert rather than thrown. The finally block updates
        /// the item's state and hides loading in every case.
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

        #endregion

        /// <summary>
        /// Makes up to four attempts, with a 100 ms pause after each failed attempt except the
        /// last. The handler is attached before starting updates and removed on failure, so a retry
        /// never subscribes it twice. A null reading characteristic counts as success.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            int iRetryCount = 0;
            var successfull = false;

            for (iRetryCount = 0; iRetryCount <= 3; iRetryCount++)
            {
                try
                {
                    if (highpressurereadingCharacteristic != null)
                    {
                        highpressurereadingCharacteristic.ValueUpdated += highpressurereadingCharacteristicOnValueUpdated;
                        await highpressurereadingCharacteristic.StartUpdatesAsync();
                    }
                    successfull = true;
                    break;
                }
                catch
                {
                    if (highpressurereadingCharacteristic != null)
                        highpressurereadingCharacteristic.ValueUpdated -= highpressurereadingCharacteristicOnValueUpdated;
                    if (iRetryCount < 3)
                        await Task.Delay(100);
                }
            }

            if (successfull == false)
            {
                await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                DisconnectAndGoBackXPages(1);
                return;
            }

            bConnectedAndReady = true;

            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bZeroButtonEnabled");

            // The watchdog starts before the first refresh. It fires at once with the flag already
            // set, then checks every 2000 ms.
            StartCheckForDisconnectTimer();

            await RefreshPage();

            // Set after the first awaited refresh, so the first timer callback hides the connect
            // progress dialog.
            _bHideProgressCursorAfterPageRefresh = true;

            StartPageRefreshTimer();
        }

        #region Check For Disconnect Timer
        /// <summary>
        /// Pre-sets the liveness flag so the immediate first tick does not treat "no notification
        /// yet" as a lost connection.
        /// </summary>
        private void StartCheckForDisconnectTimer()
        {
            _bReadingsUpdated = true;
            _checkForDisconnectTimerRunning = true;
            checkForDisconnectTimer.Change(0, Timeout.Infinite);
        }

        private void StopCheckForDisconnectTimer()
        {
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on the main thread. For example, if a notification arrived in the last 2000 ms the
        /// flag is cleared and the timer re-armed; if none arrived, the device is disconnected and
        /// a connection-lost prompt is shown. A stopped watchdog or a disconnected device makes it
        /// return without re-arming, so it stays off until started again.
        /// </summary>
        public void CheckForDisconnectTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_checkForDisconnectTimerRunning == false)
                    return;

                if ((_selectedDevice?.IsConnected ?? false) == false)
                    return;

                if (_bReadingsUpdated)
                {
                    _bReadingsUpdated = false;

                    checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, Timeout.Infinite);
                }
                else //DONT have a reading...
                {
                    DisconnectAndSendConnectionLost();
                }
            });
        }

        /// <summary>
        /// The watchdog is still marked as running here, so the OnDeviceConnectionLost guard lets
        /// the reconnect prompt through.
        /// </summary>
        async void DisconnectAndSendConnectionLost()
        {
            if (_selectedDevice.IsConnected)
            {
                await DisconnectDevice(_selectedDevice);
            }

            OnDeviceConnectionLost(this, new DeviceErrorEventArgs() { Device = _selectedDevice.Device });
        }

        #endregion

        #region PageRefreshTimer   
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
        /// The next tick is armed only after the refresh finishes, giving at least 1000 ms between
        /// refreshes. If the device is disconnected, the timer is not re-armed.
        /// </summary>
        public void PageRefreshTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_pageRefreshTimerRunning == false)
                    return;

                if ((_selectedDevice?.IsConnected ?? false) == false)
                    return;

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
            });
        }
        #endregion

        #region Stop Updates and Timers 
        /// <summary>
        /// The handler is detached before the connection check, so it is removed even when the
        /// device is already gone. Errors from stopping notifications are ignored.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            StopPageRefreshTimer();

            StopCheckForDisconnectTimer();

            bConnectedAndReady = false;

            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bZeroButtonEnabled");

            if (highpressurereadingCharacteristic != null)
            {
                highpressurereadingCharacteristic.ValueUpdated -= highpressurereadingCharacteristicOnValueUpdated;
            }

            if (_selectedDevice.IsConnected == false)
                return;

            try
            {
                if (highpressurereadingCharacteristic != null)
                    await highpressurereadingCharacteristic.StopUpdatesAsync();
                if (batteryCharacteristic != null)
                    await batteryCharacteristic.StopUpdatesAsync();
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Runs on the Bluetooth callback thread and only stores the raw text; parsing and
        /// formatting happen on the next refresh. The liveness flag is set first, so even an
        /// unreadable value keeps the watchdog from reporting a loss.
        /// </summary>
        private void highpressurereadingCharacteristicOnValueUpdated(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;

            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sHighPressureReadingCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sHighPressureReadingCharacteristicReading = "";
                }
            }
            catch
            {
                sHighPressureReadingCharacteristicReading = "";
            }
        }

        #endregion

        #region Report Button Clicked
        public RelayCommand OnLivePressureReportButtonClicked
        {
            get
            {
                return new RelayCommand(ShowLivePressureReport);
            }
        }
        /// <summary>
        /// Ignored unless notifications are running; the command itself is always executable.
        /// </summary>
        private async void ShowLivePressureReport()
        {
            if (bReportButtonEnabled == false)
                return;

            await ShowReportPage(App.SelectedReadingType);
        }

        /// <summary>
        /// Captures the values first, then stops notifications so the reading does not change while
        /// the location is fetched and the report page opens. A non-numeric last reply is stored as
        /// NegativeInfinity. The reading is sent with the "ViewReportPage-New" token after
        /// navigation.
        /// </summary>
        private async Task ShowReportPage(READINGTYPE reportType)
        {
            _userDialogs.ShowLoading("Getting GPS Location");

            if (reportType == READINGTYPE.LIVEPRESSURE)
            {
                currentReading.sSerialNumber = sSerialNumber;
                currentReading.sHardwareVersion = sHardwareVersion;
                currentReading.sFirmwareVersion = sFirmwareVersion;
                currentReading.dtDateTimeReadingTaken = DateTime.Now;
                currentReading.dHighPressureReadingPSI = _dHighPressureReadingPSI;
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

            currentReading.sReferenceID = EnumExtensions.Description(App.SelectedReadingType); //to start with reference = reading type

            await _navigationService.NavigateToAsync("ViewReportPage", true);

            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

            _userDialogs.HideLoading();
        }
        #endregion

        #region Zero Button Clicked

        public RelayCommand OnZeroButtonClicked
        {
            get
            {
                return new RelayCommand(ZeroButtonClicked);
            }
        }

        /// <summary>
        /// Stores the raw device value, not the already zeroed one, so pressing twice does not
        /// stack offsets. For example, a raw "0.35" makes a later "100.35" show as 100.000 PSI.
        /// Non-numeric text resets the offset to 0.
        /// </summary>
        private void ZeroButtonClicked()
        {
            double result = 0;
            if (double.TryParse(sHighPressureReadingCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out result) == false) //if tryparse fails we get a different response from the device.
            {
                _dZeroingValuePSI = 0;
                return;
            }
            _dZeroingValuePSI = result;
        }
        #endregion

        #region Refresh Page

        /// <summary>
        /// Called by the timer, on tab changes and at start. The battery counter makes the
        /// Bluetooth read happen on one refresh in six; a failed or impossible read shows "----" in
        /// black.
        /// </summary>
        public async Task RefreshPage()
        {
            RaisePropertyChanged("sPageTitle");
            RaisePropertyChanged("sHighPressureUnits");

            if (iBatteryRefreshPageCount == 0)
            {
                if (_selectedDevice.IsConnected)
                {
                    try
                    {
                        await ReadBattery();
                    }
                    catch
                    {
                        _sBatteryPercentage = "----";
                        ColorBatteryPercentage = Color.Black;
                    }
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

            // The reading property is raised only in live pressure mode; its getter does the
            // parsing and formatting.
            if (App.SelectedReadingType == READINGTYPE.LIVEPRESSURE)
            {
                RaisePropertyChanged("sHighPressureReadingCurrentUnits");
            }
            else
            {
                return;
            }
        }
        #endregion

        #region Information Handling
        /// <summary>
        /// Shows the serial and version strings as read at connect time; any that failed are "".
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
    }
}
