/*
 * Connects the app to a selected DC710 or DC711 analyser over Bluetooth LE and sets up the reading
 * view model that follows it. The constructor stores the service and characteristic Guids and the
 * injected services, creates two idle timers, and hooks adapter disconnect events and Messenger
 * messages. A device-selection message clears all per-device state and then either connects, after
 * disconnecting everything on the adapter, or just fetches services if the device is already
 * connected. Tab methods build and reshuffle the FGA, ambient CO and differential-temperature
 * pages, and keep App.SelectedReadingType in step with the visible tab.
 */
using System;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions;
using DorviRen.Models;

namespace DorviRen.ViewModels
{
    public partial class DC710DC711ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// These Guids are assigned once in the constructor and are not changed anywhere in this
        /// file.
        /// </summary>
        private System.Guid deviceserviceUUID;
        private System.Guid serialnumberUUID;
        private System.Guid hardwareversionUUID;
        private System.Guid firmwareversionUUID;
        private System.Guid batteryserviceUUID;
        private System.Guid batteryUUID;
        private System.Guid serviceUUID;
        private System.Guid factoryServiceUUID;
        private System.Guid o2readingUUID;
        private System.Guid coreadingUUID;
        private System.Guid sensor3readingUUID;
        private System.Guid pressureUUID;
        private System.Guid temp1UUID;
        private System.Guid temp2UUID;
        private System.Guid internaltempUUID;
        private System.Guid lastcalibUUID;
        private System.Guid nextcalibUUID;
        private System.Guid pumpcontrolUUID;
        private System.Guid pumprunningUUID;
        private System.Guid pumpflowUUID;
        private System.Guid informationUUID;
        private System.Guid factoryUUID;
        private System.Guid OBDELIA608serviceUUID;
        private System.Guid OBDELIA608readingUUID;
        private System.Guid OBDELIA608unitsUUID;
        private System.Guid OBDELIA608batteryUUID;
        private System.Guid SP620serviceUUID;
        private System.Guid SP620readingUUID;
        private System.Guid SP620unitsUUID;
        private System.Guid SP620batteryserviceUUID;
        private System.Guid SP620batteryUUID;
        private System.Guid SP620deviceserviceUUID;
        private System.Guid SP620SNUUID;
        private System.Guid SP620hardwareversionUUID;
        private System.Guid SP620firmwareversionUUID;
        public DorviRen.Helpers.AsyncManualResetEvent FactoryReadBackTask = new DorviRen.Helpers.AsyncManualResetEvent();
        /// <summary>
        /// Starts true and is set back to true by ClearDataReadyForNextDevice, so each newly
        /// selected device starts with the flag set again.
        /// </summary>
        private bool bCheckOverdueCalDateAndShowMessage = true;
        private int giInitializingTimeOut = 20;
        /// <summary>
        /// Readable from outside but settable only inside this class; each starts as an empty
        /// string rather than null.
        /// </summary>
        public string sSerialNumber { get; private set; } = "";
        public string sHardwareVersion { get; private set; } = "";
        public string sFirmwareVersion { get; private set; } = "";
        public string sSerialNumberManometer { get; private set; } = "";
        public string sHardwareVersionManometer { get; private set; } = "";
        public string sFirmwareVersionManometer { get; private set; } = "";
        public string sSerialNumberManometer2 { get; private set; } = "";
        public string sHardwareVersionManometer2 { get; private set; } = "";
        public string sFirmwareVersionManometer2 { get; private set; } = "";
        private int _pageRefreshmS = 1000;
        private bool _pageRefreshTimerRunning = true;
        private int _checkForDisconnectTimeoutmS = 2000;
        private bool _checkForDisconnectTimerRunning = true;
        /// <summary>
        /// ClearDataReadyForNextDevice resets the NO, O2, CO and three temperature strings to
        /// empty, but not the pressure, pressure-units or temperature-units strings.
        /// </summary>
        private string sPressureCharacteristicReading = "";
        private string sPressureUnitsCharacteristicReading = "";
        private string sPressure2CharacteristicReading = "";
        private string sPressure2UnitsCharacteristicReading = "";
        private string sO2CharacteristicReading = "";
        private string sCOCharacteristicReading = "";
        private string sNOCharacteristicReading = "";
        private string sTemperature1CharacteristicReading = "";
        private string sTemperature2CharacteristicReading = "";
        private string sTemperatureUnitsCharacteristicReading = "";
        private string sInternalTemperatureCharacteristicReading = "";
        public ReadingModel currentReading = new ReadingModel();
        /// <summary>
        /// Each value starts at double.NegativeInfinity, which is below any real reading.
        /// ClearDataReadyForNextDevice restores that value for every field here except the two
        /// pressure fields.
        /// </summary>
        private double _dPressureReadingMBar = double.NegativeInfinity;
        private double _dPressure2ReadingMBar = double.NegativeInfinity;
        private double _dNOReadingPPM = double.NegativeInfinity;
        private double _dNOxReadingPPM = double.NegativeInfinity;
        private double _dO2ReadingPercent = double.NegativeInfinity;
        private double _dCOReadingPPM = double.NegativeInfinity;
        private double _dCO2ReadingPercent = double.NegativeInfinity;
        private double _dTemperature1ReadingDegsC = double.NegativeInfinity;
        private double _dTemperature2ReadingDegsC = double.NegativeInfinity;
        private double _dInternalTemperatureDegsC = double.NegativeInfinity;
        private double _dTemperatureDifferenceReadingDegsC = double.NegativeInfinity;
        private double _dTotalMinAmbientCOReadingPPM = double.NegativeInfinity;
        private double _dTotalMaxAmbientCOReadingPPM = double.NegativeInfinity;
        private double _dTotalAverageAmbientCOReadingPPM = double.NegativeInfinity;
        /// <summary>
        /// InitialiseTabbedPages reads this model: HCO and NO_HCO get no ambient CO tab, and every
        /// other value, Default included, gets one.
        /// </summary>
        private DorviRen.Resources.Enums.DC711MODEL _dc711Model = DorviRen.Resources.Enums.DC711MODEL.Default;
        /// <summary>
        /// Every reading font size starts at the shared iFGAReadingFontSize constant.
        /// </summary>
        private int _iPressureReadingFontSize = iFGAReadingFontSize;
        private int _iPressure2ReadingFontSize = iFGAReadingFontSize;
        private int _iCOReadingFontSize = iFGAReadingFontSize;
        private int _iCO2ReadingFontSize = iFGAReadingFontSize;
        private int _iRatioReadingFontSize = iFGAReadingFontSize;
        private int _iO2ReadingFontSize = iFGAReadingFontSize;
        private int _iXAirReadingFontSize = iFGAReadingFontSize;
        private int _iTemp1ReadingFontSize = iFGAReadingFontSize;
        private int _iTemp2ReadingFontSize = iFGAReadingFontSize;
        private int _iTempDiffReadingFontSize = iFGAReadingFontSize;
        private int _iEfficiencyReadingFontSize = iFGAReadingFontSize;
        private int _iNOReadingFontSize = iFGAReadingFontSize;
        private int _iNOxReadingFontSize = iFGAReadingFontSize;
        private Xamarin.Forms.LayoutOptions _layoutAmbientCOTimerLabelHorizontalOptions = Xamarin.Forms.LayoutOptions.Start;
        /// <summary>
        /// The two differential-temperature font sizes start at iDiffTempFontSizeLarge instead of
        /// the FGA size.
        /// </summary>
        private int _iDiffTemp1ReadingFontSize = iDiffTempFontSizeLarge;
        private int _iDiffTemp2ReadingFontSize = iDiffTempFontSizeLarge;
        private string _sPageTitle = "";
        private bool _bPickersEnabled = true;
        private bool _bCountdownTimerPickerVisible = true;
        public string sNoTempProbe = "No Temp Probe";
        private string _sPressureTitle = "Pressure (Appliance):";
        private string _sPressure2Title = "Pressure (Meter):";
        private string _sManometerTypeAndSerialNumber = "";
        private string _sManometer2TypeAndSerialNumber = "";
        private string _sTemperature1Label = "";
        private string _sTemperature2Label = "";
        private string _sStartStopPumpButtonLabel = "Start Pump";
        private string _sStartStopTestButtonLabel = "Start Test";
        private string _sHoldLabel = "Hold";
        /// <summary>
        /// Display strings start as "----" until a value has been formatted into them.
        /// </summary>
        private string _sO2ReadingPercent = "----";
        private string _sCOReadingCurrentUnits = "----";
        private string _sNOReadingPPM = "----";
        private string _sNOxReadingPPM = "----";
        private string _sMinCOReadingPPM = "----";
        private string _sMaxCOReadingPPM = "----";
        private string _sAverageCOReadingPPM = "----";
        /// <summary>
        /// 30 * 60 = 1800 seconds. ClearDataReadyForNextDevice later recomputes the current value
        /// from iAmbientCOTimerMins; the set value is not touched in this file.
        /// </summary>
        private int iCurrentCountdownTimerSecs = 30 * 60;
        private int iSetCountdownTimerSecs = 30 * 60;
        private string _sCO2ReadingPercent = "----";
        private string _sEfficiencyValue = "----";
        private string _sXAirReading = "----";
        /// <summary>
        /// DateTime.MinValue is the starting value for both calibration dates.
        /// </summary>
        private System.DateTime _dtLastCalibrationDate = System.DateTime.MinValue;
        private System.DateTime _dtNextCalibrationDate = System.DateTime.MinValue;
        private string _sPressureReadingCurrentUnits = "----";
        private string _sPressure2ReadingCurrentUnits = "----";
        private string _sTemperature1ReadingCurrentUnits = "";
        private string _sTemperature2ReadingCurrentUnits = "";
        private string _sInternalTemperatureCurrentUnits = "";
        private string _sTemperatureDifferenceReadingCurrentUnits = "";
        private Xamarin.Forms.Color _textColorDiffReading = Xamarin.Forms.Color.White;
        private Xamarin.Forms.Color _backGroundColorDiffReading = Xamarin.Forms.Color.Blue;
        /// <summary>
        /// ClearDataReadyForNextDevice restores these two calibration-due colours to these same
        /// starting values.
        /// </summary>
        public Xamarin.Forms.Color CalDueDateValueTextColor { get; set; } = Xamarin.Forms.Color.Black;
        public Xamarin.Forms.Color CalDueDateValueBkColor { get; set; } = DorviRen.Utilities.Helpers.AppResources.OBDELIABackgroundColor();
        public Xamarin.Forms.Color RatioBackgroundColor { get; set; } = DorviRen.Utilities.Helpers.AppResources.OBDELIAReadingBackgroundColor();
        public Xamarin.Forms.Color RatioTextColor { get; set; } = DorviRen.Utilities.Helpers.AppResources.OBDELIAReadingBackgroundColor();
        public Xamarin.Forms.Color LiveFGACOBackgroundColor { get; set; } = DorviRen.Utilities.Helpers.AppResources.OBDELIAReadingBackgroundColor();
        public Xamarin.Forms.Color LiveAmbientCOBackgroundColor { get; set; } = DorviRen.Utilities.Helpers.AppResources.OBDELIAReadingBackgroundColor();
        public Xamarin.Forms.Color MinAmbientCOBackgroundColor { get; set; } = DorviRen.Utilities.Helpers.AppResources.OBDELIAReadingBackgroundColor();
        public Xamarin.Forms.Color MaxAmbientCOBackgroundColor { get; set; } = DorviRen.Utilities.Helpers.AppResources.OBDELIAReadingBackgroundColor();
        public Xamarin.Forms.Color AverageAmbientCOBackgroundColor { get; set; } = DorviRen.Utilities.Helpers.AppResources.OBDELIAReadingBackgroundColor();
        public Xamarin.Forms.Color Temperature1BackgroundColor { get; set; } = DorviRen.Utilities.Helpers.AppResources.OBDELIAReadingBackgroundColor();
        public Xamarin.Forms.Color DiffBackgroundColor { get; set; } = DorviRen.Utilities.Helpers.AppResources.OBDELIAReadingBackgroundColor();
        private string _sBatteryPercentage = "";
        private Xamarin.Forms.Color _colorBatteryPercentage = Xamarin.Forms.Color.Green;
        /// <summary>
        /// Only navigationService is null-checked and throws ArgumentNullException; the adapter
        /// goes to the base class, and the dialog and Bluetooth services are stored as given.
        /// </summary>
        public DC710DC711ReadingViewModel(DorviRen.Navigation.INavigationServiceOBDELIA navigationService, Plugin.BLE.Abstractions.Contracts.IBluetoothLE bluetoothLe, Plugin.BLE.Abstractions.Contracts.IAdapter adapter, Acr.UserDialogs.IUserDialogs userDialogs) : base(adapter)
        {
            // The SP620 battery and device-information Guids set further down use exactly the same
            // values as these six.
            deviceserviceUUID = new System.Guid("0000180a-0000-1000-8000-00805f9b34fb");
            serialnumberUUID = new System.Guid("00002a25-0000-1000-8000-00805f9b34fb");
            hardwareversionUUID = new System.Guid("00002a27-0000-1000-8000-00805f9b34fb");
            firmwareversionUUID = new System.Guid("00002a26-0000-1000-8000-00805f9b34fb");
            batteryserviceUUID = new System.Guid("0000180f-0000-1000-8000-00805f9b34fb");
            batteryUUID = new System.Guid("00002a19-0000-1000-8000-00805f9b34fb");
            serviceUUID = new System.Guid("fa4935cf-3b82-44b6-bd4f-575ea5294300");
            factoryServiceUUID = new System.Guid("ec3bcf6b-0a4d-4aa3-b2b6-fb803a8f5b10");
            o2readingUUID = new System.Guid("cb8fed4c-1c37-4245-81b4-ddf6953034ff");
            coreadingUUID = new System.Guid("4a61b9c4-cf0d-4910-90f4-58727949c64a");
            sensor3readingUUID = new System.Guid("1e454a94-1b99-4e83-88ea-6ec59644818b");
            pressureUUID = new System.Guid("bc5c00db-4c53-4cc8-ac63-d7a694603b38");
            temp1UUID = new System.Guid("64ecb722-d523-4ed5-8460-a40a6ae3981e");
            temp2UUID = new System.Guid("5f0c3328-b29e-4633-ac75-f07099dca600");
            internaltempUUID = new System.Guid("da5353e5-9e46-4a47-8773-0b7baa3f4d1f");
            lastcalibUUID = new System.Guid("7cb5ba0b-a375-44ce-ae7d-4d4be7742d83");
            nextcalibUUID = new System.Guid("5558181f-c281-4c0a-8dec-9f18e3a597fd");
            pumpcontrolUUID = new System.Guid("89b5f6f6-35b8-43d9-8c75-a45f3a28cab2");
            pumprunningUUID = new System.Guid("53427144-ba66-4307-ba31-616ba296d26f");
            pumpflowUUID = new System.Guid("63e3783f-1bdb-42a7-834d-319f0a33ac90");
            informationUUID = new System.Guid("af0b75a1-69e1-468d-a45a-e2b71e429b2a");
            factoryUUID = new System.Guid("98bf25f7-f196-458a-8bf9-c2fb8fb168be");
            // These upper-case Guid strings parse the same as lower-case ones, because Guid
            // parsing ignores hex case.
            OBDELIA608serviceUUID = new System.Guid("C7018FC1-CAE7-423A-BE71-FB6CF979C131");
            OBDELIA608readingUUID = new System.Guid("C945D578-61E8-4511-BF0F-EF7E6F9DE7EA");
            OBDELIA608unitsUUID = new System.Guid("5009C775-71D3-455D-B705-A1A5F7070610");
            OBDELIA608batteryUUID = new System.Guid("75C48BA5-2560-4CF8-9C6C-D218A3937D15");

            SP620serviceUUID = new System.Guid("BA2CC24B-9BA4-4316-A285-6687FFC3B6AE");
            SP620readingUUID = new System.Guid("F758E745-300F-4F56-9D66-DABCE7CC05A3");
            SP620unitsUUID = new System.Guid("D9987261-696F-4C67-B325-0EF17529BB2B");
            // SP620 battery service and battery characteristic Guids, identical to
            // batteryserviceUUID and batteryUUID above.
            SP620batteryserviceUUID = new System.Guid("0000180f-0000-1000-8000-00805f9b34fb"); SP620batteryUUID = new System.Guid("00002a19-0000-1000-8000-00805f9b34fb");
            // SP620 device-information Guids, identical to deviceserviceUUID, serialnumberUUID,
            // hardwareversionUUID and firmwareversionUUID above.
            SP620deviceserviceUUID = new System.Guid("0000180a-0000-1000-8000-00805f9b34fb"); SP620SNUUID = new System.Guid("00002a25-0000-1000-8000-00805f9b34fb"); SP620hardwareversionUUID = new System.Guid("00002a27-0000-1000-8000-00805f9b34fb"); SP620firmwareversionUUID = new System.Guid("00002a26-0000-1000-8000-00805f9b34fb");

            // Both timers are given Timeout.Infinite for due time and period. Neither callback
            // runs until a later Change call gives the timer a real schedule.
            checkForDisconnectTimer = new System.Threading.Timer(CheckForDisconnectTimerCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            pageRefreshTimer = new System.Threading.Timer(PageRefreshTimerCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

            // Services that we want to inject into our VM (pages just call Locator.XXX but VMs need injecting)
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            // Unlike navigationService, these two are stored without a null check;
            // ConnectDeviceAsync later calls methods on _userDialogs.
            _userDialogs = userDialogs;
            _bluetoothLe = bluetoothLe;


            // Both events use the shared adapter, so this view model is also told about manometer
            // disconnects. Each connection-lost handler acts only on its own device.
            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
            // All three connection-lost handlers hang on the same event, and a multicast event
            // calls them in this subscription order: main device, then manometer, then manometer
            // 2.
            Adapter.DeviceConnectionLost += OnDeviceConnectionLostManometer;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLostManometer2;

            // Any DeviceListItemModel sent through the default Messenger starts a connection
            // attempt; InitialiseForFirstRunAndConnectToDevice ignores it if a device is already
            // connected and ready.
            Messenger.Default.Register<DeviceListItemModel>(this, (selectedDevice) =>
            {
                InitialiseForFirstRunAndConnectToDevice(selectedDevice);
            });

            // The Notification text chooses the manometer slot for the device in Content; any
            // other notification text is ignored.
            Messenger.Default.Register<NotificationMessage<DeviceListItemModel>>(this, (message) =>
                {
                    if (message.Notification == "DC710DC711ReadingViewModel-ManometerConnect")
                    {
                        ConnectToManometerDevice(message.Content);
                    }
                    else if (message.Notification == "DC710DC711ReadingViewModel-Manometer2Connect")
                    {
                        ConnectToManometer2Device(message.Content);
                    }
                });

            // String messages reach this handler whatever device type is selected, so nothing
            // happens unless App.SelectedDeviceType is DC710 or DC711.
            Messenger.Default.Register<string>(this, (message) =>
            {
                if (App.SelectedDeviceType == DorviRen.Resources.Enums.DEVICETYPE.DC710 || App.SelectedDeviceType == DorviRen.Resources.Enums.DEVICETYPE.DC711)
                {
                    if (message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
                    {
                        // Sets the FGA reading type before raising the two label changes, in the
                        // same order that OnCurrentTabbedPageChanged uses for the FGA tab.
                        App.SelectedReadingType = DorviRen.Resources.Enums.READINGTYPE.FGA;
                        RaisePropertyChanged(nameof(sTemperature1Label));
                        RaisePropertyChanged(nameof(sTemperature2Label));
                        currentReading.ClearDetails();
                        // Runs on a pool thread. Each start call is awaited before the next, so
                        // the main device, manometer and manometer 2 restart one after another,
                        // and the disconnect timer is started only after all three.
                        System.Threading.Tasks.Task.Run(async () =>
                        {
                            await StartUpdatesAndTimersAsync();
                            await StartUpdatesAndTimersManometerAsync();
                            await StartUpdatesAndTimersManometer2Async();
                            StartCheckForDisconnectTimer();
                        });
                    }
                    else if (message == "RestartPump")
                    {
                        // SwitchPump(false) is called here only when bIsPumpRunning is false. The
                        // Delay(1000).Wait() then blocks this pool thread for one second; the
                        // caller is not kept waiting.
                        System.Threading.Tasks.Task.Run(async () =>
                        {
                            if (!bIsPumpRunning)
                            {
                                await SwitchPump(false);
                                System.Threading.Tasks.Task.Delay(1000).Wait();
                            }
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Handles a device chosen from the list. If bConnectedAndReady is already true, the whole
        /// request is ignored, so a repeated selection message cannot tear down a working
        /// connection.
        /// </summary>
        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (bConnectedAndReady)
            {
                return;
            }
            if (App.SelectedDeviceType == DorviRen.Resources.Enums.DEVICETYPE.DC710 || App.SelectedDeviceType == DorviRen.Resources.Enums.DEVICETYPE.DC711)
            {
                // ClearDataReadyForNextDevice sets _selectedDevice to null. It must therefore run
                // before the assignment below, or the new device would be dropped straight away.
                ClearDataReadyForNextDevice();
                _selectedDevice = selectedDevice;
                currentReading.sReferenceID = "";
                // Refreshes the page with the cleared values before any connection work starts.
                RefreshPage();
                App.SelectedReadingType = DorviRen.Resources.Enums.READINGTYPE.FGA;
                // If the device is already connected, no connection is made here; only its
                // services are fetched.
                if (!(selectedDevice.IsConnected))
                {
                    // not connected so connect and get services & characteristics and update readings
                    ConnectToDevice(selectedDevice);
                }
                else
                {
                    // The task is discarded without being awaited, so this method returns at once
                    // and any exception from the service fetch is not seen here.
                    _ = GetServicesAndCharacteristics(selectedDevice);
                }
            }
        }

        /// <summary>
        /// async void, so callers cannot await it or catch its exceptions. Services are fetched
        /// only when ConnectDeviceAsync reports success.
        /// </summary>
        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;
            // Every device on the shared adapter, manometers included, is disconnected one at a
            // time before the new connection is attempted.
            foreach (var connectedDevice in Adapter.ConnectedDevices)
            {
                await Adapter.DisconnectDeviceAsync(connectedDevice);
            }
            // showPrompt is false, so no confirm dialog is shown. An already-connected device
            // returns true straight away.
            if (await ConnectDeviceAsync(_selectedDevice, false))
            {
                await GetServicesAndCharacteristics(_selectedDevice);
            }
            // On a false result ConnectDeviceAsync has already shown any alert and navigated
            // back one page.
        }

        /// <summary>
        /// Resets every per-device value before a new device is used. Readings, raw characteristic
        /// values, flags, counters and service and characteristic references are cleared, and both
        /// timers are stopped.
        /// </summary>
        private void ClearDataReadyForNextDevice()
        {
            currentReading.ClearDetails();
            bConnectedAndReady = false;
            _selectedDevice = null;
            _selectedManometer = null;
            _selectedManometer2 = null;
            sManometerTypeAndSerialNumber = "";
            bManometerConnected = false;
            sManometer2TypeAndSerialNumber = "";
            bManometer2Connected = false;
            sNOCharacteristicReading = "";
            sO2CharacteristicReading = "";
            sCOCharacteristicReading = "";
            byteArrayBatteryCharacteristicReading = null;
            byteArrayPumpRunningCharacteristicReading = null;
            byteArrayPumpFlowCharacteristicReading = null;
            sTemperature1CharacteristicReading = "";
            sTemperature2CharacteristicReading = "";
            sInternalTemperatureCharacteristicReading = "";
            _dNOReadingPPM = double.NegativeInfinity;
            _dNOxReadingPPM = double.NegativeInfinity;
            _dO2ReadingPercent = double.NegativeInfinity;
            _dCOReadingPPM = double.NegativeInfinity;
            _dCO2ReadingPercent = double.NegativeInfinity;
            _dTemperature1ReadingDegsC = double.NegativeInfinity;
            _dTemperature2ReadingDegsC = double.NegativeInfinity;
            _dInternalTemperatureDegsC = double.NegativeInfinity;
            _dTemperatureDifferenceReadingDegsC = double.NegativeInfinity;
            _dTotalMinAmbientCOReadingPPM = double.NegativeInfinity;
            _dTotalMaxAmbientCOReadingPPM = double.NegativeInfinity;
            _dTotalAverageAmbientCOReadingPPM = double.NegativeInfinity;
            _bTestRunning = false;
            _bStopTest = false;
            // The timer-minutes change is raised first. The countdown is then rebuilt from it, so
            // a value of 30 gives 30 * 60 = 1800 seconds, and the countdown text change is raised
            // last.
            RaisePropertyChanged(nameof(iAmbientCOTimerMins));
            iCurrentCountdownTimerSecs = iAmbientCOTimerMins * 60;
            RaisePropertyChanged(nameof(sCountDownTimerText));
            // Services and characteristics are nulled so that no object from the previous device
            // is still referenced here.
            Service = null;
            BatteryService = null;
            DeviceService = null;
            FactoryService = null;
            FactoryCharacteristic = null;
            o2readingCharacteristic = null;
            coreadingCharacteristic = null;
            sensor3readingCharacteristic = null;
            pressurereadingCharacteristic = null;
            temp1Characteristic = null;
            temp2Characteristic = null;
            internaltempCharacteristic = null;
            batteryCharacteristic = null;
            serialnumberCharacteristic = null;
            hardwareversionCharacteristic = null;
            firmwareversionCharacteristic = null;
            informationCharacteristic = null;
            lastcalibCharacteristic = null;
            nextcalibCharacteristic = null;
            pumpcontrolCharacteristic = null;
            pumprunningCharacteristic = null;
            pumpflowCharacteristic = null;
            bO2InitialisingPurge = false;
            bO2PurgeError = false;
            bCOInitialisingPurge = false;
            bCOPurgeError = false;
            giCount = 0;
            // Stops both timers so that neither callback can run against the cleared state.
            StopCheckForDisconnectTimer();
            StopPageRefreshTimer();
            _bHideProgressCursorAfterPageRefresh = false;
            _bReadingsUpdated = false;
            iFlowErrorCount = 0;
            iHighCOAlertLevelCount = 0;
            // Turned back on so the next device gets the overdue-calibration handling again.
            bCheckOverdueCalDateAndShowMessage = true;
            CalDueDateValueTextColor = Xamarin.Forms.Color.Black;
            CalDueDateValueBkColor = DorviRen.Utilities.Helpers.AppResources.OBDELIABackgroundColor();
        }
        /// <summary>
        /// Builds the tabs in the order FGA, ambient CO, differential. With the ambient CO page
        /// they sit at indexes 0, 1 and 2. For HCO and NO_HCO models only FGA and differential are
        /// added, and ambientCOPage is left null.
        /// </summary>
        public void InitialiseTabbedPages()
        {
            fGAPage = new DorviRen.Pages.DC710DC711FGAContentPage();
            tabbedPages.Children.Add(fGAPage);
            if (_dc711Model == DorviRen.Resources.Enums.DC711MODEL.HCO || _dc711Model == DorviRen.Resources.Enums.DC711MODEL.NO_HCO)
            {
                ambientCOPage = null;
            }
            else
            {
                ambientCOPage = new DorviRen.Pages.DC710DC711AmbientCOContentPage();
                tabbedPages.Children.Add(ambientCOPage);
            }
            differentialTempPage = new DorviRen.Pages.DC710DC711DifferentialTempContentPage();
            tabbedPages.Children.Add(differentialTempPage);
        }
        /// <summary>
        /// Does nothing when tabbedPages is null. true removes the FGA and differential pages;
        /// false puts them back at fixed indexes.
        /// </summary>
        public void UpdateTabbedPages(bool abAmbientCOTestStarted)
        {
            if (tabbedPages == null)
            {
                return;
            }
            else if (abAmbientCOTestStarted)
            {
                // remove FGA & Diff pages
                if (fGAPage != null)
                {
                    tabbedPages.Children.Remove(fGAPage);
                }
                if (differentialTempPage != null)
                {
                    tabbedPages.Children.Remove(differentialTempPage);
                }
            }
            else // !abAmbientCOTestStarted
            {
                // insert FGA & Diff pages
                if (fGAPage != null)
                {
                    // Restores the original order by index. From [ambient], inserting FGA at 0
                    // gives [FGA, ambient], and then differential at 2 gives [FGA, ambient,
                    // differential].
                    tabbedPages.Children.Insert(0, fGAPage);
                }
                if (differentialTempPage != null)
                {
                    tabbedPages.Children.Insert(2, differentialTempPage);
                }
            }
        }
        /// <summary>
        /// Maps the newly shown tab's page type to App.SelectedReadingType. Any other page type
        /// leaves the reading type unchanged, but RefreshPage still runs at the end.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Xamarin.Forms.Page currentPage)
        {
            if (currentPage is DorviRen.Pages.DC710DC711FGAContentPage)
            {
                App.SelectedReadingType = DorviRen.Resources.Enums.READINGTYPE.FGA;
                RaisePropertyChanged(nameof(sTemperature1Label));
                RaisePropertyChanged(nameof(sTemperature2Label));
            }
            else if (currentPage is DorviRen.Pages.DC710DC711AmbientCOContentPage)
            {
                App.SelectedReadingType = DorviRen.Resources.Enums.READINGTYPE.AMBIENTCO;
            }
            else if (currentPage is DorviRen.Pages.DC710DC711DifferentialTempContentPage)
            {
                App.SelectedReadingType = DorviRen.Resources.Enums.READINGTYPE.DIFFTEMP;
                RaisePropertyChanged(nameof(sTemperature1Label));
                RaisePropertyChanged(nameof(sTemperature2Label));
                // When the pump button is enabled and the pump is running, SwitchPump(false) runs
                // on a pool thread, followed by a blocking one-second wait. RefreshPage below does
                // not wait for this task.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    if (bPumpButtonEnabled && bIsPumpRunning)
                    {
                        await SwitchPump(false);
                        System.Threading.Tasks.Task.Delay(1000).Wait();
                    }
                });
            }
            RefreshPage();
        }
        /// <summary>
        /// A device that is already connected returns true at once, with no prompt or dialog.
        /// Otherwise, if a prompt is wanted and the user declines, the app disconnects, goes back
        /// one page and returns false.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (!device.IsConnected)
            {
                if (showPrompt && !await _userDialogs.ConfirmAsync("Connect to device '" + device.sName + "'?"))
                {
                    DisconnectAndGoBackXPages(1);
                    return false;
                }
            }
            else
            {
                return true;
            }
            try
            {
                // The progress dialog's Cancel button is wired to this token source, and its token
                // is passed to ConnectToDeviceAsync.
                var cts = new System.Threading.CancellationTokenSource();
                var progressDialogConfig = new ProgressDialogConfig() { Title = "Connecting to '" + device.sName + " " + device.sSN + "'", CancelText = "Cancel", IsDeterministic = false, OnCancel = cts.Cancel };
                progressDialog = _userDialogs.Progress(progressDialogConfig);
                progressDialog?.Show();

                // The token is not passed to this delay. A Cancel tap during this second only has
                // an effect through the token handed to the connect call.
                await System.Threading.Tasks.Task.Delay(1000);
                await Adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(), cts.Token);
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
                // Runs after success or failure of the try block. It does not run on the early
                // returns above, which happen before the try.
                device.Update();
            }
        }


    }
}
