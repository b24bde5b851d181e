using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Services;
using DorviRen.Helpers;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// View model for the manometer pages (608BT and SP620) chosen on the scan page, and for the
    /// DC711's own pressure sensor opened from its FGA screen: live pressure in the user's pressure
    /// units, and working pressure in mBar checked against the chosen standard. It connects over BLE, takes the reading and the device's units from their
    /// characteristics, polls the battery, and uses two one-shot timers, one to refresh the page
    /// and one to watch for a stalled data stream, as SP670ReadingViewModel does.
    /// </summary>
    public partial class ManometerReadingViewModel : BaseViewModel
    {
        #region Pages
        public ManometerLivePressureContentPage livePressurePage;
        public ManometerWorkingPressureContentPage workingPressurePage;
        public TabbedPage tabbedPages;
        #endregion

        #region Private GUID's
        /// <summary>
        /// 608BT: one service with the reading and units as text and the battery as percent text.
        /// </summary>
        private Guid OBDELIA608serviceUUID = new Guid("C7018FC1-CAE7-423A-BE71-FB6CF979C131");
        private Guid OBDELIA608readingUUID = new Guid("C945D578-61E8-4511-BF0F-EF7E6F9DE7EA");
        private Guid OBDELIA608unitsUUID = new Guid("5009C775-71D3-455D-B705-A1A5F7070610");
        private Guid OBDELIA608batteryUUID = new Guid("75C48BA5-2560-4CF8-9C6C-D218A3937D15");
        /// <summary>
        /// SP620: the meter service (reading and units as text), the standard Battery service
        /// (first byte = percent) and the standard Device Information service.
        /// </summary>
        private Guid SP620serviceUUID = new Guid("BA2CC24B-9BA4-4316-A285-6687FFC3B6AE");
        private Guid SP620readingUUID = new Guid("F758E745-300F-4F56-9D66-DABCE7CC05A3");
        private Guid SP620unitsUUID = new Guid("D9987261-696F-4C67-B325-0EF17529BB2B");
        /// <summary>
        /// DC711: its pressure sensor (text, mBar) in the analyser's service. The analyser stays
        /// connected to its FGA screen underneath, so this page neither connects nor disconnects it.
        /// </summary>
        private Guid DC711serviceUUID = new Guid("fa4935cf-3b82-44b6-bd4f-575ea5294300");
        private Guid DC711pressureUUID = new Guid("bc5c00db-4c53-4cc8-ac63-d7a694603b38");
        private Guid batteryserviceUUID = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        private Guid batteryUUID = new Guid("00002a19-0000-1000-8000-00805f9b34fb");
        private Guid deviceserviceUUID = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
        private Guid serialnumberUUID = new Guid("00002a25-0000-1000-8000-00805f9b34fb");
        private Guid hardwareversionUUID = new Guid("00002a27-0000-1000-8000-00805f9b34fb");
        private Guid firmwareversionUUID = new Guid("00002a26-0000-1000-8000-00805f9b34fb");
        #endregion

        #region Private Fields
        /// <summary>
        /// Static, so battery and device-info reads never overlap, even across a re-registered view
        /// model.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);
        private INavigationServiceOBDELIA _navigationService;
        private readonly IUserDialogs _userDialogs;
        private DeviceListItemModel _selectedDevice;
        private IProgressDialog progressDialog;
        private bool _bHideProgressCursorAfterPageRefresh = false;
        private bool bConnectedAndReady = false;

        private ICharacteristic readingCharacteristic;
        private ICharacteristic unitsCharacteristic;
        private ICharacteristic batteryCharacteristic;
        private ICharacteristic serialnumberCharacteristic;
        private ICharacteristic hardwareversionCharacteristic;
        private ICharacteristic firmwareversionCharacteristic;

        private System.Threading.Timer pageRefreshTimer;
        private int _pageRefreshmS = 1000;
        private bool _pageRefreshTimerRunning = false;
        private System.Threading.Timer checkForDisconnectTimer;
        private int _checkForDisconnectTimeoutmS = 2000;
        private bool _checkForDisconnectTimerRunning = false;
        private bool _bReadingsUpdated = false;
        public int iReadBatteryEveryXRefreshPage = 5;
        public int iBatteryRefreshPageCount = 0;

        private string sPressureCharacteristicReading = "";
        private string sPressureUnitsCharacteristicReading = "";
        /// <summary>
        /// Last zeroed reading in mBar; NegativeInfinity while there is none.
        /// </summary>
        private double _dPressureReadingMBar = double.NegativeInfinity;
        /// <summary>
        /// Zero offset in mBar, so it stays valid when the device or the user changes units.
        /// </summary>
        private double _dPressureZeroingValueMBar = 0;
        private string _sBatteryPercentage = "";
        private Color _colorBatteryPercentage = Color.Green;
        private Color _colorPressureReading = AppResources.OBDELIAReadingBackgroundColor();

        public ReadingModel currentReading = new ReadingModel();
        #endregion

        #region Constructor
        public ManometerReadingViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            checkForDisconnectTimer = new System.Threading.Timer(CheckForDisconnectTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            pageRefreshTimer = new System.Threading.Timer(PageRefreshTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;

            adapter.DeviceDisconnected += OnDeviceDisconnected;
            adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            // The scan page sends the chosen device after opening ManometerParentTabbedPage, with
            // App.SelectedDeviceType set to BT608 or SP620.
            Messenger.Default.Register<DeviceListItemModel>(this, (selectedDevice) =>
            {
                InitialiseForFirstRunAndConnectToDevice(selectedDevice);
            });

            // Sent when returning from the report page: the reading is cleared and the updates
            // stopped before the report opened start again.
            Messenger.Default.Register<string>(this, (message) =>
            {
                if (IsManometerSelected() && message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
                {
                    currentReading.ClearDetails();
                    // The let-by tightness test is made ready for a new one.
                    enumLBTState = TIGHTNESS_TEST_STATES.NONE;
                    // The reading type follows the tab on show (the DC711's FGA screen underneath
                    // hears this message too and sets its own).
                    App.SelectedReadingType = tabbedPages?.CurrentPage is ManometerWorkingPressureContentPage ? READINGTYPE.WORKINGPRESSURE : tabbedPages?.CurrentPage is ManometerLetByTightnessContentPage ? READINGTYPE.LETBYTIGHTNESS : READINGTYPE.LIVEPRESSURE;
                    Task.Run(async () =>
                    {
                        await StartUpdatesAndTimersAsync();
                    });
                }
            });
        }
        #endregion

        #region Page Design Properties
        public Color clrTabbedPageSelectedTabColor => Device.RuntimePlatform == "iOS" ? Color.Black : Color.White;
        public Thickness paddingMainGrid => Device.RuntimePlatform == "iOS" ? AppResources.TPIiOSMainGridPadding() : AppResources.OBDELIAAndroidMainGridPadding();
        public int iBelowButtonPadding => Device.RuntimePlatform == "iOS" ? 0 : App.ScaleSize(10);
        public int iButtonFontSize => App.ScaleSize(10);
        public int iHeaderLabelFontSize => App.ScaleSize(10);
        public GridLength gridlengthHeaderLabelFontSize => new GridLength(2 * iHeaderLabelFontSize);
        public int iLivePressureTitleFontSize => App.ScaleSize(28);
        public int iWorkingPressureTitleFontSize => App.ScaleSize(28);
        public int iReadingFontSize => App.ScaleSize(75);
        public int i608BTReadingFontSize => App.ScaleSize(15);
        public int iUnitsFontSize => App.ScaleSize(30);
        public int iTapReadingToChangeUnitsLabelFontSize => App.ScaleSize(10);
        public int iWorkingPressureStandardLabelFontSize => App.ScaleSize(15);
        public int iTapWorkingPressureStandardToChangeLabelFontSize => App.ScaleSize(10);
        public int iMargin => App.ScaleSize(4);
        public int iPadding => App.ScaleSize(15);
        public int iCornerRadius => App.ScaleSize(15);
        public int iBorderWidth => App.ScaleSize(1);
        #endregion

        #region Titles and Labels
        /// <summary>
        /// Blank until the serial number is known, so no half-built title shows while connecting.
        /// </summary>
        public string sPageTitle => sSerialNumber != "" ? _selectedDevice?.sName + " : " + sSerialNumber : "";
        public string sLivePressureTabHeading => READINGTYPE.LIVEPRESSURE.Description();
        public string sWorkingPressureTabHeading => READINGTYPE.WORKINGPRESSURE.Description();
        public string sCreateReportButtonLabel => "Create Report";
        public string sZeroReadingButtonLabel => "Zero Reading";
        public string sTapReadingToChangeUnitsLabel => "Tap Reading to change Units";
        public string sTapWorkingPressureStandardToChangeLabel => "Tap Standard to change";
        public string sWorkingPressureStandardLabel => "Standard: " + enumWorkingPressureStandard.Description();
        public string s608BTReadingTitle => "608BT Reading:";
        public string sBatteryLabel => "Battery:";
        public string sDateTime => DateTime.Now.ToString();
        #endregion

        #region Device Information
        public string sSerialNumber { get; private set; } = "";
        public string sHardwareVersion { get; private set; } = "";
        public string sFirmwareVersion { get; private set; } = "";
        public string sBatteryPercentage => _sBatteryPercentage;
        public Color ColorBatteryPercentage
        {
            get { return _colorBatteryPercentage; }
            set { Set(ref _colorBatteryPercentage, value); }
        }
        #endregion

        #region Buttons
        public bool bReportButtonEnabled => bConnectedAndReady;
        public bool bZeroButtonEnabled => bConnectedAndReady;
        /// <summary>
        /// Only the SP620 is zeroed from the app.
        /// </summary>
        public bool bZeroButtonVisible => App.SelectedDeviceType == DEVICETYPE.SP620;
        public bool bOnlyFor608BT => App.SelectedDeviceType == DEVICETYPE.BT608;
        #endregion

        #region Pressure Reading
        public Color ColorPressureReading
        {
            get { return _colorPressureReading; }
            set { Set(ref _colorPressureReading, value); }
        }

        /// <summary>
        /// Working pressure is shown in mBar, the unit of the standards; live pressure in the
        /// user's pressure units.
        /// </summary>
        public string sPressureUnits => App.SelectedReadingType == READINGTYPE.WORKINGPRESSURE ? PRESSUREUNITS.MBAR.Description() : App.SettingsData.sPressureUnits;

        /// <summary>
        /// Parses the device's text (invariant culture), converts it from the device's units to
        /// mBar, subtracts the zero and formats it in the shown units. On the working pressure tab
        /// the background turns green inside the standard's range and red outside it.
        /// </summary>
        public string sPressureReadingCurrentUnits
        {
            get
            {
                if (!double.TryParse(sPressureCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out double dPressureReading))
                {
                    _dPressureReadingMBar = double.NegativeInfinity;
                    ColorPressureReading = AppResources.OBDELIAReadingBackgroundColor();
                    return "----";
                }

                _dPressureReadingMBar = App.SettingsData.ConvertTomBar(iPressureUnitsFromDevice, dPressureReading) - _dPressureZeroingValueMBar;

                if (App.SelectedReadingType == READINGTYPE.WORKINGPRESSURE)
                {
                    ColorPressureReading = IsWithinWorkingPressureStandard(_dPressureReadingMBar) ? Color.Green : Color.Red;
                    return FormatPressure(_dPressureReadingMBar, PRESSUREUNITS.MBAR);
                }
                ColorPressureReading = AppResources.OBDELIAReadingBackgroundColor();
                return FormatPressure(_dPressureReadingMBar * App.SettingsData.fPressureUnitsMultiplierFromMBar, App.SettingsData.iPressureUnits);
            }
        }

        /// <summary>
        /// The 608BT's own reading and units, as the device sends them.
        /// </summary>
        public string s608BTReadingDeviceUnits => sPressureCharacteristicReading == "" ? "----" : sPressureCharacteristicReading + " " + sPressureUnitsCharacteristicReading;

        /// <summary>
        /// The device's units text matched by prefix ("inH20" style spellings too); anything else
        /// counts as mBar.
        /// </summary>
        public PRESSUREUNITS iPressureUnitsFromDevice
        {
            get
            {
                foreach (PRESSUREUNITS enumUnits in Enum.GetValues(typeof(PRESSUREUNITS)))
                {
                    string sUnits = enumUnits.Description();
                    if (sPressureUnitsCharacteristicReading.StartsWith(sUnits) || sPressureUnitsCharacteristicReading.StartsWith(sUnits.Replace("H2O", "H20")))
                    {
                        return enumUnits;
                    }
                }
                return PRESSUREUNITS.MBAR;
            }
        }

        private WORKINGPRESSURESTANDARD enumWorkingPressureStandard => App.SettingsData.iWorkingPressureStandard ?? default(WORKINGPRESSURESTANDARD);

        /// <summary>
        /// The ranges include both ends: IGEM 13 18.5 to 23 mBar, BS6400 19 to 23 mBar.
        /// </summary>
        private bool IsWithinWorkingPressureStandard(double dPressureMBar)
        {
            double dMinimumMBar = enumWorkingPressureStandard == WORKINGPRESSURESTANDARD.IGEM13 ? 18.5 : 19;
            return dPressureMBar >= dMinimumMBar && dPressureMBar <= 23;
        }

        /// <summary>
        /// Decimal places by unit and size, as on the other pressure screens, e.g. 12.345 mBar
        /// shows "12.35" and 45.67 mBar shows "45.7".
        /// </summary>
        private static string FormatPressure(double dValue, PRESSUREUNITS enumUnits)
        {
            double dAbsolute = Math.Abs(dValue);
            switch (enumUnits)
            {
                case PRESSUREUNITS.PSI:
                    return dValue.ToString("F3");
                case PRESSUREUNITS.KPA:
                    return dValue.ToString(dAbsolute < 3 ? "F3" : "F2");
                case PRESSUREUNITS.INHG:
                    return dValue.ToString(dAbsolute < 1 ? "F3" : "F2");
                case PRESSUREUNITS.MH2O:
                    return dValue.ToString(dAbsolute < 30 ? "F1" : "F0");
                case PRESSUREUNITS.MMH2O:
                    return dValue.ToString(dAbsolute < 300 ? "F1" : "F0");
                default:
                    return dValue.ToString(dAbsolute < 30 ? "F2" : "F1");
            }
        }
        #endregion

        #region Tap Commands
        /// <summary>
        /// Each tap moves to the next pressure unit, wrapping back to mBar.
        /// </summary>
        public RelayCommand ReadingGridTapCommand => new RelayCommand(() =>
        {
            App.SettingsData.iPressureUnits++;
            if ((int)App.SettingsData.iPressureUnits >= Enum.GetNames(typeof(PRESSUREUNITS)).Length)
            {
                App.SettingsData.iPressureUnits = PRESSUREUNITS.MBAR;
            }
            App.SettingsData.UpdatePressureUnits();
            RefreshPage();
        });

        /// <summary>
        /// Each tap moves to the next working pressure standard, wrapping back to the first.
        /// </summary>
        public RelayCommand WorkingPressureStandardGridTapCommand => new RelayCommand(() =>
        {
            int iNext = (int)enumWorkingPressureStandard + 1;
            App.SettingsData.iWorkingPressureStandard = iNext >= Enum.GetNames(typeof(WORKINGPRESSURESTANDARD)).Length ? default(WORKINGPRESSURESTANDARD) : (WORKINGPRESSURESTANDARD)iNext;
            RaisePropertyChanged(nameof(sWorkingPressureStandardLabel));
            RefreshPage();
        });

        /// <summary>
        /// Stores the current reading, in mBar, as the zero; an unreadable reading clears it.
        /// </summary>
        public RelayCommand OnZeroButtonClicked => new RelayCommand(() =>
        {
            if (!double.TryParse(sPressureCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out double dPressureReading))
            {
                _dPressureZeroingValueMBar = 0;
                return;
            }
            _dPressureZeroingValueMBar = App.SettingsData.ConvertTomBar(iPressureUnitsFromDevice, dPressureReading);
        });

        public RelayCommand OnInfoButtonClicked => new RelayCommand(() =>
        {
            App.ShowDeviceInfo(sSerialNumber, sHardwareVersion, sFirmwareVersion);
        });
        #endregion

        #region Tabbed Pages
        public void InitialiseTabbedPages()
        {
            livePressurePage = new ManometerLivePressureContentPage();
            workingPressurePage = new ManometerWorkingPressureContentPage();
            tabbedPages.Children.Add(livePressurePage);
            tabbedPages.Children.Add(workingPressurePage);
            letByTightnessPage = new ManometerLetByTightnessContentPage();
            tabbedPages.Children.Add(letByTightnessPage);
        }

        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            App.SelectedReadingType = currentPage is ManometerWorkingPressureContentPage ? READINGTYPE.WORKINGPRESSURE : currentPage is ManometerLetByTightnessContentPage ? READINGTYPE.LETBYTIGHTNESS : READINGTYPE.LIVEPRESSURE;
            RaisePropertyChanged(nameof(sPressureUnits));
            RefreshPage();
        }

        /// <summary>
        /// Swapping the registration makes the next resolve build a fresh instance, so nothing
        /// carries over to the next device.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<ManometerReadingViewModel>();
            SimpleIoc.Default.Register<ManometerReadingViewModel>();
            Cleanup();
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            DisconnectAndGoBackXPages(1);
        }
        #endregion

        #region Connection
        private bool IsManometerSelected()
        {
            return App.SelectedDeviceType == DEVICETYPE.BT608 || App.SelectedDeviceType == DEVICETYPE.SP620 || App.SelectedDeviceType == DEVICETYPE.DC711;
        }

        /// <summary>
        /// Resets every per-device value, then connects to the chosen manometer.
        /// </summary>
        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (!IsManometerSelected())
            {
                return;
            }

            currentReading.ClearDetails();
            currentReading.sReferenceID = "";
            bConnectedAndReady = false;
            StopCheckForDisconnectTimer();
            StopPageRefreshTimer();
            sPressureCharacteristicReading = "";
            sPressureUnitsCharacteristicReading = "";
            _dPressureReadingMBar = double.NegativeInfinity;
            _dPressureZeroingValueMBar = 0;
            readingCharacteristic = null;
            unitsCharacteristic = null;
            batteryCharacteristic = null;
            serialnumberCharacteristic = null;
            hardwareversionCharacteristic = null;
            firmwareversionCharacteristic = null;
            sSerialNumber = "";
            sHardwareVersion = "";
            sFirmwareVersion = "";
            iBatteryRefreshPageCount = 0;
            _bHideProgressCursorAfterPageRefresh = false;

            _selectedDevice = selectedDevice;
            App.SelectedReadingType = READINGTYPE.LIVEPRESSURE;
            RaisePropertyChanged(nameof(bZeroButtonVisible));
            RaisePropertyChanged(nameof(bOnlyFor608BT));
            RefreshPage();

            ConnectToDevice(selectedDevice);
        }

        /// <summary>
        /// Drops any other connected device, connects with a cancellable progress dialog and sets
        /// up the characteristics; any failure goes back to the scan page.
        /// </summary>
        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            foreach (IDevice connectedDevice in Adapter.ConnectedDevices)
            {
                if (connectedDevice.Id != selectedDevice.Id && App.SelectedDeviceType != DEVICETYPE.DC711)
                {
                    await Adapter.DisconnectDeviceAsync(connectedDevice);
                }
            }

            if (!selectedDevice.IsConnected)
            {
                try
                {
                    CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
                    progressDialog = _userDialogs.Progress(new ProgressDialogConfig
                    {
                        Title = "Connecting to '" + selectedDevice.sName + " " + selectedDevice.sSN + "'",
                        CancelText = "Cancel",
                        IsDeterministic = false,
                        OnCancel = cancellationTokenSource.Cancel
                    });
                    progressDialog?.Show();

                    await Adapter.ConnectToDeviceAsync(selectedDevice.Device, new ConnectParameters(), cancellationTokenSource.Token);
                }
                catch (Exception)
                {
                    progressDialog?.Hide();
                    await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nReturning to Scan Screen");
                    DisconnectAndGoBackXPages(1);
                    return;
                }
                finally
                {
                    selectedDevice.Update();
                }
            }

            string sMissing = await GetServicesAndCharacteristics(selectedDevice);
            if (sMissing != "")
            {
                progressDialog?.Hide();
                await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: " + sMissing);
                DisconnectAndGoBackXPages(1);
                return;
            }
            await StartUpdatesAndTimersAsync();
        }

        /// <summary>
        /// Finds the characteristics of the chosen type and reads units, battery and device
        /// information. Returns "" when all are there, else the name of the first one missing.
        /// </summary>
        private async Task<string> GetServicesAndCharacteristics(DeviceListItemModel device)
        {
            try
            {
                if (App.SelectedDeviceType == DEVICETYPE.BT608)
                {
                    IService service = await device.Device.GetServiceAsync(OBDELIA608serviceUUID);
                    if (service == null)
                    {
                        return "reading";
                    }
                    readingCharacteristic = await service.GetCharacteristicAsync(OBDELIA608readingUUID);
                    unitsCharacteristic = await service.GetCharacteristicAsync(OBDELIA608unitsUUID);
                    batteryCharacteristic = await service.GetCharacteristicAsync(OBDELIA608batteryUUID);
                }
                else
                {
                    IService service = await device.Device.GetServiceAsync(App.SelectedDeviceType == DEVICETYPE.DC711 ? DC711serviceUUID : SP620serviceUUID);
                    IService batteryService = await device.Device.GetServiceAsync(batteryserviceUUID);
                    IService deviceService = await device.Device.GetServiceAsync(deviceserviceUUID);
                    if (service == null || batteryService == null || deviceService == null)
                    {
                        return "reading";
                    }
                    readingCharacteristic = await service.GetCharacteristicAsync(App.SelectedDeviceType == DEVICETYPE.DC711 ? DC711pressureUUID : SP620readingUUID);
                    // The DC711 has no units characteristic: its pressure is in mBar.
                    unitsCharacteristic = App.SelectedDeviceType == DEVICETYPE.DC711 ? null : await service.GetCharacteristicAsync(SP620unitsUUID);
                    batteryCharacteristic = await batteryService.GetCharacteristicAsync(batteryUUID);
                    serialnumberCharacteristic = await deviceService.GetCharacteristicAsync(serialnumberUUID);
                    hardwareversionCharacteristic = await deviceService.GetCharacteristicAsync(hardwareversionUUID);
                    firmwareversionCharacteristic = await deviceService.GetCharacteristicAsync(firmwareversionUUID);
                    if (serialnumberCharacteristic == null || hardwareversionCharacteristic == null || firmwareversionCharacteristic == null)
                    {
                        return "Device Information";
                    }
                }

                if (readingCharacteristic == null)
                {
                    return "reading";
                }
                if (unitsCharacteristic == null && App.SelectedDeviceType != DEVICETYPE.DC711)
                {
                    return "Units";
                }
                if (batteryCharacteristic == null)
                {
                    return "Battery";
                }

                sPressureUnitsCharacteristicReading = unitsCharacteristic == null ? "" : await ReadString(unitsCharacteristic);
                await ReadBattery();
                // The 608BT has no Device Information service: its serial is the one it
                // advertises.
                sSerialNumber = serialnumberCharacteristic == null ? device.sSN : await ReadString(serialnumberCharacteristic);
                sHardwareVersion = hardwareversionCharacteristic == null ? "" : await ReadString(hardwareversionCharacteristic);
                sFirmwareVersion = firmwareversionCharacteristic == null ? "" : await ReadString(firmwareversionCharacteristic);
                return "";
            }
            catch (Exception)
            {
                return "reading";
            }
        }

        /// <summary>
        /// Reads a text characteristic under the shared lock; "" on any failure.
        /// </summary>
        private async Task<string> ReadString(ICharacteristic characteristic)
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                await characteristic.ReadAsync();
                return characteristic.StringValue ?? "";
            }
            catch (Exception)
            {
                return "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// The SP620 gives the percentage as its first byte, the 608BT as text. Over 50 shows
        /// green, 26 to 50 orange, 25 or less red, an unreadable value "----" in black.
        /// </summary>
        private async Task ReadBattery()
        {
            int iPercent = -1;
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                byte[] value = await batteryCharacteristic.ReadAsync();
                if (App.SelectedDeviceType == DEVICETYPE.BT608)
                {
                    if (!int.TryParse(batteryCharacteristic.StringValue, out iPercent))
                    {
                        iPercent = -1;
                    }
                }
                else if (value != null && value.Length > 0)
                {
                    iPercent = value[0];
                }
            }
            catch (Exception)
            {
                iPercent = -1;
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }

            if (iPercent < 0)
            {
                _sBatteryPercentage = "----";
                ColorBatteryPercentage = Color.Black;
            }
            else
            {
                _sBatteryPercentage = iPercent + "%";
                ColorBatteryPercentage = iPercent > 50 ? Color.Green : (iPercent > 25 ? Color.DarkOrange : Color.Red);
            }
        }

        /// <summary>
        /// Subscribes to the reading (up to 4 tries, 100 ms apart) and the units, then starts the
        /// watchdog and the page refresh.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            if (_selectedDevice == null || readingCharacteristic == null)
            {
                return;
            }

            bool bStarted = false;
            for (int iRetryCount = 0; iRetryCount <= 3 && !bStarted; iRetryCount++)
            {
                try
                {
                    readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
                    readingCharacteristic.ValueUpdated += readingCharacteristicOnValueUpdated;
                    await readingCharacteristic.StartUpdatesAsync();
                    bStarted = true;
                }
                catch (Exception)
                {
                    readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
                    await Task.Delay(100);
                }
            }
            if (!bStarted)
            {
                progressDialog?.Hide();
                await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
                DisconnectAndGoBackXPages(1);
                return;
            }

            // The DC711 has no units characteristic.
            if (unitsCharacteristic != null)
            {
                try
                {
                    unitsCharacteristic.ValueUpdated -= unitsCharacteristicOnValueUpdated;
                    unitsCharacteristic.ValueUpdated += unitsCharacteristicOnValueUpdated;
                    await unitsCharacteristic.StartUpdatesAsync();
                }
                catch (Exception)
                {
                    // The units read at connect stay in use.
                    unitsCharacteristic.ValueUpdated -= unitsCharacteristicOnValueUpdated;
                }
            }

            bConnectedAndReady = true;
            RaisePropertyChanged(nameof(bReportButtonEnabled));
            RaisePropertyChanged(nameof(bZeroButtonEnabled));

            StartCheckForDisconnectTimer();
            await RefreshPage();
            // The progress dialog is hidden on the first timer refresh, once a reading shows.
            _bHideProgressCursorAfterPageRefresh = true;
            StartPageRefreshTimer();
        }

        /// <summary>
        /// Timers stop first, so no tick runs while the notifications are taken down.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            StopPageRefreshTimer();
            StopCheckForDisconnectTimer();
            bConnectedAndReady = false;
            RaisePropertyChanged(nameof(bReportButtonEnabled));
            RaisePropertyChanged(nameof(bZeroButtonEnabled));

            if (readingCharacteristic != null)
            {
                readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
            }
            if (unitsCharacteristic != null)
            {
                unitsCharacteristic.ValueUpdated -= unitsCharacteristicOnValueUpdated;
            }
            // The DC711's FGA screen underneath still takes its pressure updates.
            if (!(_selectedDevice?.IsConnected ?? false) || App.SelectedDeviceType == DEVICETYPE.DC711)
            {
                return;
            }
            try
            {
                if (readingCharacteristic != null)
                {
                    await readingCharacteristic.StopUpdatesAsync();
                }
                if (unitsCharacteristic != null)
                {
                    await unitsCharacteristic.StopUpdatesAsync();
                }
            }
            catch (Exception)
            {
                // The link may already be down.
            }
        }

        private void readingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                sPressureCharacteristicReading = characteristicUpdatedEventArgs.Characteristic?.StringValue ?? "";
            }
            catch
            {
                sPressureCharacteristicReading = "";
            }
        }

        private void unitsCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            try
            {
                sPressureUnitsCharacteristicReading = characteristicUpdatedEventArgs.Characteristic?.StringValue ?? PRESSUREUNITS.MBAR.Description();
            }
            catch
            {
                sPressureUnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
            }
        }
        #endregion

        #region Disconnection
        /// <summary>
        /// Stops the updates, disconnects, shows the manometer reminder if it is switched on, and
        /// goes back. A DC711 stays connected: its FGA screen is underneath.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            _userDialogs.ShowLoading("Please wait");
            await StopUpdatesAndTimersAsync();
            if (App.SelectedDeviceType == DEVICETYPE.DC711)
            {
                App.SelectedReadingType = READINGTYPE.FGA;
            }
            else
            {
                await DisconnectDevice(_selectedDevice);
            }
            _userDialogs.HideLoading();

            if (App.SettingsData.iReminderMessages == SHOWHIDE.SHOW && !App.VMLocator.AlertPageVM.bVisible)
            {
                App.VMLocator.AlertPageVM.bVisible = true;
                AlertPage page = new AlertPage();
                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sManometerReminderMessage);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(page, true);
                });
            }
            await _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        private async Task DisconnectDevice(DeviceListItemModel device)
        {
            try
            {
                if (device?.IsConnected ?? false)
                {
                    await Adapter.DisconnectDeviceAsync(device.Device);
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, "Disconnect error");
            }
            finally
            {
                device?.Update();
            }
        }

        /// <summary>
        /// Raised by the adapter and by the watchdog; ignored once the watchdog is stopped, so a
        /// deliberate disconnect does not ask to reconnect.
        /// </summary>
        private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            if (!_checkForDisconnectTimerRunning || _selectedDevice == null || (e?.Device != null && e.Device.Id != _selectedDevice.Id))
            {
                return;
            }
            await StopUpdatesAndTimersAsync();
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
        #endregion

        #region Timers
        private void StartCheckForDisconnectTimer()
        {
            // Counted as updated at the start, so the first tick arms the window instead of
            // reporting a loss.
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
        /// Each 2 s window needs at least one reading, or the link is treated as lost.
        /// </summary>
        private void CheckForDisconnectTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!_checkForDisconnectTimerRunning || !(_selectedDevice?.IsConnected ?? false))
                {
                    return;
                }
                if (_bReadingsUpdated)
                {
                    _bReadingsUpdated = false;
                    checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, Timeout.Infinite);
                }
                else
                {
                    await DisconnectDevice(_selectedDevice);
                    OnDeviceConnectionLost(this, new DeviceErrorEventArgs { Device = _selectedDevice.Device });
                }
            });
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
        /// One-shot, re-armed after each refresh, so refreshes never overlap.
        /// </summary>
        private void PageRefreshTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!_pageRefreshTimerRunning || !(_selectedDevice?.IsConnected ?? false))
                {
                    return;
                }
                await RefreshPage();
                if (_bHideProgressCursorAfterPageRefresh)
                {
                    _bHideProgressCursorAfterPageRefresh = false;
                    if (progressDialog != null && progressDialog.IsShowing)
                    {
                        progressDialog.Hide();
                    }
                }
                pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
            });
        }

        /// <summary>
        /// Raises the bound values; the battery is read on every sixth refresh.
        /// </summary>
        public async Task RefreshPage()
        {
            if (iBatteryRefreshPageCount == 0 && batteryCharacteristic != null && (_selectedDevice?.IsConnected ?? false))
            {
                await ReadBattery();
            }
            if (++iBatteryRefreshPageCount > iReadBatteryEveryXRefreshPage)
            {
                iBatteryRefreshPageCount = 0;
            }

            RaisePropertyChanged(nameof(sPageTitle));
            RaisePropertyChanged(nameof(sDateTime));
            RaisePropertyChanged(nameof(sBatteryPercentage));
            RaisePropertyChanged(nameof(sPressureUnits));
            RaisePropertyChanged(nameof(sPressureReadingCurrentUnits));
            RaisePropertyChanged(nameof(s608BTReadingDeviceUnits));
            RaisePropertyChanged(nameof(sWorkingPressureStandardLabel));
            RaiseLBTProperties();
        }
        #endregion

        #region Report Buttons
        public RelayCommand OnLivePressureReportButtonClicked => new RelayCommand(async () => await ShowReportPage(READINGTYPE.LIVEPRESSURE));

        public RelayCommand OnWorkingPressureReportButtonClicked => new RelayCommand(async () => await ShowReportPage(READINGTYPE.WORKINGPRESSURE));

        /// <summary>
        /// Copies the shown values into the reading, stops the updates, adds the location and
        /// hands the reading to the report page after opening it.
        /// </summary>
        private async Task ShowReportPage(READINGTYPE reportType)
        {
            if (!bReportButtonEnabled)
            {
                return;
            }
            _userDialogs.ShowLoading("Getting GPS Location");

            App.SelectedReadingType = reportType;
            currentReading.sSerialNumber = sSerialNumber;
            currentReading.sHardwareVersion = sHardwareVersion;
            currentReading.sFirmwareVersion = sFirmwareVersion;
            currentReading.dtDateTimeReadingTaken = DateTime.Now;
            currentReading.dPressureReadingMBar = _dPressureReadingMBar;
            currentReading.iWorkingPressureStandard = enumWorkingPressureStandard;

            await StopUpdatesAndTimersAsync();
            await currentReading.GetAndUpdateLocationData();

            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = reportType;
            currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;
            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            currentReading.sReferenceID = reportType.Description();

            await _navigationService.NavigateToAsync("ViewReportPage", true);
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));
            _userDialogs.HideLoading();
        }
        #endregion
    }
}
