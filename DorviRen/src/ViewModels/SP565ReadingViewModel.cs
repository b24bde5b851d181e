/*
 * A view model that drives one Bluetooth LE device that sends velocity and temperature, and shows
 * live, multi-average and timed-average readings on three tabs. A DeviceListItemModel sent through
 * Messenger starts the flow. The device is connected, its services and characteristics are
 * fetched, the battery and identity strings are read, and then notifications are turned on. Each
 * notification only stores a raw "velocity,temperature" string. A one-second refresh timer raises
 * property changes, and the getters then parse that string, keep the parsed values in fields and
 * compute volume flow from the duct settings. A watchdog timer disconnects when notifications
 * stop, and the average tests fold snapshots of the parsed fields into running sums.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using System.Globalization;
using Acr.UserDialogs;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

using Rg.Plugins.Popup.Services;

using DorviRen.Helpers;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Pages;
using DorviRen.Resources.Enums;

using DorviRen.Utilities.Helpers;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// Its base class is built with the BLE adapter, and that adapter's disconnect events are
    /// hooked in the constructor. OnPopAsync swaps the SimpleIoc registration, so the next page
    /// that resolves this type gets a fresh instance.
    /// </summary>
    public class SP565ReadingViewModel : BaseViewModel
    {
		/// Variables & Properties ///
		// Services, Characteristics & IDs

		public IList<IService> Services { get; private set; }
        /// <summary>
        /// Set by GetServicesAndCharacteristics from serviceUUID. ClearDataReadyForNextDevice sets
        /// it back to null.
        /// </summary>
        public IService Service { get; private set; }
		public IService BatteryService { get; private set; }
		public IService DeviceService { get; private set; }

		/// <summary>
		/// The notifying characteristic. The getters expect its StringValue to hold exactly two
		/// comma-separated numbers: velocity first, then temperature.
		/// </summary>
		public ICharacteristic velocityandtemperaturereadingCharacteristic { get; private set; }

		/// <summary>
		/// The battery, serial number, hardware version and firmware version characteristics are
		/// looked up once per connection. Any one of them missing aborts the setup with an alert.
		/// </summary>
		public ICharacteristic batteryCharacteristic { get; private set; }
		public ICharacteristic serialnumberCharacteristic { get; private set; }
		public ICharacteristic hardwareversionCharacteristic { get; private set; }
		public ICharacteristic firmwareversionCharacteristic { get; private set; }

		/// <summary>
		/// The latest raw notification text. It stays empty until the first notification arrives,
		/// and it is emptied whenever a notification cannot be read. Both live getters split it on
		/// every refresh.
		/// </summary>
		private string sVelocityAndTemperatureCharacteristicReading = "";
		// Readings 
		// Calculated
		private double _dAverageVolumeFlowReadingCFM = Double.NegativeInfinity;
		private double _dRunningSumVolumeFlowReadingCFM = Double.NegativeInfinity;
		private double _dAverageVelocityReadingMS = Double.NegativeInfinity;
		private double _dRunningSumVelocityReadingMS = Double.NegativeInfinity;
		private double _dAverageTemperatureReadingDegsC = Double.NegativeInfinity;
		private double _dRunningSumTemperatureReadingDegsC = Double.NegativeInfinity;

		/// <summary>
		/// Written as a side effect of the live display getters, not by the notification handler.
		/// They keep the last parsed value, or NegativeInfinity when parsing fails, and
		/// AddToAverage and the Add To Log command copy them.
		/// </summary>
		private double _dVolumeFlowReadingCFM = Double.NegativeInfinity;
		private double _dVelocityReadingMS = Double.NegativeInfinity;
		private double _dTemperatureReadingDegsC = Double.NegativeInfinity;

		// Raw

		private Guid serviceUUID = new Guid("ba2cc24b-9ba4-4316-a285-6687ffc3b6ae");
		/// <summary>
		/// These IDs are 16-bit values placed on the Bluetooth base UUID. They are used with the
		/// standard Device Information and Battery services.
		/// </summary>
		private Guid deviceserviceUUID = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
		private Guid serialnumberUUID = new Guid("00002a25-0000-1000-8000-00805f9b34fb");
		private Guid hardwareversionUUID = new Guid("00002a27-0000-1000-8000-00805f9b34fb");
		private Guid firmwareversionUUID = new Guid("00002a26-0000-1000-8000-00805f9b34fb");

		private Guid batteryserviceUUID = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
		private Guid batteryUUID = new Guid("00002a19-0000-1000-8000-00805f9b34fb");

		/// <summary>
		/// The custom characteristic inside the service given by serviceUUID. It carries the
		/// combined velocity and temperature text.
		/// </summary>
		private Guid velocityandtemperaturereadingUUID = new Guid("f758e745-300f-4f56-9d66-dabce7cc05a3");


		// BLE Page Refresh Timeout
		private int _pageRefreshmS = 1000;
		/// <summary>
		/// Checked inside the marshalled callback as well as by stopping the timer, so a tick that
		/// was already queued does nothing after StopPageRefreshTimer.
		/// </summary>
		private bool _pageRefreshTimerRunning = true;

		// BLE Check For Disconnect Timeout
		private int _checkForDisconnectTimeoutmS = 2000;
		/// <summary>
		/// Also gates OnDeviceConnectionLost. While this is false, connection-lost events are
		/// ignored, for example during a deliberate disconnect.
		/// </summary>
		private bool _checkForDisconnectTimerRunning = true;

		// Timed Average Interval
		private int iTimedAverageVolumeFlowMs = 2000;

		// Samples of the running average test, apart from the points already in the log, and the
		// number of the latest sampling timer (an older one ends on its next tick).
		private int _iAverageSampleCount = 0;
		/// <summary>
		/// Each call to StartAddReadingToAverageTimer bumps this number. A tick that carries an
		/// older number returns false, which ends that timer.
		/// </summary>
		private int _iAddReadingToAverageTimer = 0;

		/// <summary>
		/// Must be assigned before InitialiseTabbedPages is called. UpdateTabbedPages does nothing
		/// while it is null.
		/// </summary>
		public TabbedPage tabbedPages;

		/// <summary>
		/// Holds the log of sub-readings and the report fields. The NotificationMessage handler
		/// replaces it when another page sends back an edited copy.
		/// </summary>
		public ReadingModel currentReading = new ReadingModel();


		public SettingsModel SettingsData { get { return App.SettingsData; } }

		private string _sPageTitle = "";
		private bool _bPickersEnabled = true;

		private bool _bCountdownTimerPickerVisible = true;

		/// <summary>
		/// RefreshPage reads the battery when its counter is 0 and resets the counter once it
		/// passes this value. The counter therefore cycles 0 to 5, and the battery is read on every
		/// sixth refresh, about every six seconds at the default refresh period.
		/// </summary>
		public int iReadBatteryEveryXRefreshPage = 5;

		/// <summary>
		/// Becomes true only after notifications have started. It is false again after a stop or a
		/// disconnect. The report, test, log and duct-edit actions all check it through
		/// bReportButtonEnabled.
		/// </summary>
		private bool bConnectedAndReady = false;

        /// <summary>
        /// Cached display strings. The getters rewrite them on every read, and "----" is the
        /// placeholder for a missing value.
        /// </summary>
        private string _sAverageVolumeFlowReadingCurrentUnitsNoUnits = "----";
		private string _sVolumeFlowReadingCurrentUnitsNoUnits = "----";
		private string _sVolumeFlowReadingCurrentUnits = "----";


		private string _sAverageVelocityReadingCurrentUnitsNoUnits = "----";
		private string _sVelocityReadingCurrentUnitsNoUnits = "----";
		private string _sVelocityReadingCurrentUnits = "----";

		private string _sAverageTemperatureReadingCurrentUnitsNoUnits = "----";
		private string _sTemperatureReadingCurrentUnitsNoUnits = "----";
		private string _sTemperatureReadingCurrentUnits = "----";



		private string _sBatteryPercentage = "";
		private Color _colorBatteryPercentage = Color.Green;


        // BLE Live Volume Flow Reading Background
        public Color LiveVolumeFlowBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();


        // BLE Live Velocity Reading Background
        public Color LiveVelocityBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();


        // BLE Live Temperature Reading Background
        public Color LiveTemperatureBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();


		// RAW Hex strings values converted to correct format
		public string sSerialNumber { get; private set; } = "";
		public string sHardwareVersion { get; private set; } = "";
        public string sFirmwareVersion { get; private set; } = "";

		private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;

		private IProgressDialog progressDialog;

		/// <summary>
		/// Set after the first awaited refresh in StartUpdatesAndTimersAsync. The next page-refresh
		/// tick then hides the connect progress dialog once and clears this flag.
		/// </summary>
		private bool _bHideProgressCursorAfterPageRefresh = false;

		/// <summary>
		/// Static, so every instance of this view model shares it. It lets only one characteristic
		/// read (battery, serial, hardware or firmware) run at a time, even when a timer-driven
		/// battery read overlaps the initial reads.
		/// </summary>
		private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);

        // Selected Device
        private DeviceListItemModel _selectedDevice;

		private INavigationServiceOBDELIA _navigationService;

		#region UI

		/// <summary>
		/// On iOS the selected tab and segment text are black; on every other platform they are
		/// white.
		/// </summary>
		public Color clrTabbedPageSelectedTabColor
		{
			get
			{
				return (Device.RuntimePlatform == Device.iOS) ? Color.Black : Color.White;
			}
		}
		public Color clrSegmentedControlSelectedTextColor
		{
			get
			{
				return (Device.RuntimePlatform == Device.iOS) ? Color.Black : Color.White;
			}
		}

		#region Grid/Border/Label/Frame Thicknesses/Paddings/Margins/CornerRadius/BorderWidths/FontSizes

		public Thickness paddingMainGrid { get { return ((Device.RuntimePlatform == Device.iOS) ? AppResources.TPIiOSMainGridPadding() : AppResources.OBDELIAAndroidMainGridPadding()); } }

		public int iBelowButtonPadding { get { return (Device.RuntimePlatform == Device.iOS) ? 0 : App.ScaleSize(10); } }

		/// <summary>
		/// Both branches give ScaleSize(10), so the platform makes no difference here.
		/// </summary>
		public int iButtonFontSize { get { return ((Device.RuntimePlatform == Device.iOS) ? App.ScaleSize(10) : App.ScaleSize(10)); } }

		public int iLargeTitleFontSize { get { return App.ScaleSize(14); } }
		public int iLargeReadingFontSize { get { return App.ScaleSize(35); } }
		public int iLargeUnitsFontSize { get { return App.ScaleSize(10); } }

		public int iSmallTitleFontSize { get { return App.ScaleSize(12); } }
		public int iSmallReadingFontSize { get { return App.ScaleSize(25); } }
		public int iSmallUnitsFontSize { get { return App.ScaleSize(8); } }

		public int iXSmallTitleFontSize { get { return App.ScaleSize(10); } }
		public int iXSmallReadingFontSize { get { return App.ScaleSize(16); } }
		public int iXSmallUnitsFontSize { get { return App.ScaleSize(8); } }

		public Thickness unitsMarginSmall { get { return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(3), App.ScaleSize(1)); } }
		public Thickness unitsMarginLarge { get { return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(4)); } }

		public int iDuctTextFontSize { get { return App.ScaleSize(10); } }
		public int iDuctText2FontSize { get { return App.ScaleSize(8); } }
		public int iDuctText3FontSize { get { return App.ScaleSize(7); } }

		public Thickness ductButtonMargin { get { return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0)); } }
		public Thickness ductButtonPadding { get { return new Thickness(App.ScaleSize(3), App.ScaleSize(0), App.ScaleSize(3), App.ScaleSize(0)); } }
		public int iDuctButtonCornerRadius { get { return App.ScaleSize(8); } }
		public int iDuctButtonBorderWidth { get { return App.ScaleSize(1); } }

		public int iHeaderLabelFontSize { get { return App.ScaleSize(10); } }
		/// <summary>
		/// The header row height is twice the scaled header font size. For example, a font size of
		/// 10 gives a row of 20.
		/// </summary>
		public GridLength gridlengthHeaderLabelFontSize { get { return new GridLength(2 * iHeaderLabelFontSize); } }

		public int iLabelFontSize { get { return App.ScaleSize(10); } }
		public int iPickerLabelFontSize { get { return App.ScaleSize(10); } }

		public int iCountDownLabelFontSize { get { return App.ScaleSize(16); } }

		public int iRowSpacing { get { return App.ScaleSize(3); } }

		public int iMargin { get { return App.ScaleSize(4); } }

		public int iPadding { get { return App.ScaleSize(15); } }

		public int iCornerRadius { get { return App.ScaleSize(15); } }

		public int iBorderWidth { get { return App.ScaleSize(1); } }

		public Thickness topButtonMargin { get { return new Thickness(App.ScaleSize(4), App.ScaleSize(4), App.ScaleSize(4), App.ScaleSize(0)); } }
		public Thickness bottomButtonMargin { get { return new Thickness(App.ScaleSize(4), App.ScaleSize(0), App.ScaleSize(4), App.ScaleSize(4)); } }

		public Thickness twoLineButtonsPadding { get { return new Thickness(App.ScaleSize(15), App.ScaleSize(5)); } }
		#endregion

		#region Title
		/// <summary>
		/// Built from the device name and the serial number, for example "Name : 123". It stays
		/// empty until ReadSerialNumber has produced a non-empty value. RefreshPage raises it on
		/// every tick.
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
		#endregion

        #region Picker Properties

        public bool bPickersEnabled { get { return _bPickersEnabled; } }

        public bool bCountdownTimerPickerVisible { get { return _bCountdownTimerPickerVisible; } set { Set(ref _bCountdownTimerPickerVisible, value); } }

		#endregion

		#region Button states

		/// <summary>
		/// Both button states simply mirror bConnectedAndReady. They are raised when updates start,
		/// when they stop, and on every refresh.
		/// </summary>
		public bool bReportButtonEnabled { get { return bConnectedAndReady; } }
		public bool bTestButtonEnabled { get { return bConnectedAndReady; } }
		#endregion

		#region Live Section
		/// <summary>
		/// The tab headings come from the Description() extension on READINGTYPE, so they match the
		/// sReferenceID that reports store.
		/// </summary>
		public string sLiveAnemometerTabHeading { get { return ((READINGTYPE.LIVEANEMOMETER).Description()); } }
		public string sMultiAverageTabHeading { get { return ((READINGTYPE.MULTIAVERAGE).Description()); } }
		public string sTimedAverageTabHeading { get { return ((READINGTYPE.TIMEDAVERAGE).Description()); } }
		public string sVolumeFlowTitle { get { return "Volume Flow"; } }
		public string sVelocityTitle { get { return "Velocity"; } }
		public string sTemperatureTitle { get { return "Temperature"; } }

		public string sDuctDetailsTitle { get { return "Duct Details:"; } }
		public string sRectangularTitle { get { return "Rectangular"; } }
		public string sRoundTitle { get { return "Round"; } }
		public string sReturnAirTitle { get { return "Return Air"; } }
		public string sSupplyAirTitle { get { return "Supply Air"; } }

		public string sDuctWidthTitle { get { return "Duct Width"; } }
		public string sDuctHeightTitle { get { return "Duct Height"; } }
		public string sDuctDiameterTitle { get { return "Duct Diameter"; } }

		public string sSetLabel { get { return "Set"; } }
		public string sCancelLabel { get { return "Cancel"; } }
		public string sInputErrorLabel { get { return "Please input a valid number!"; } }

		public string sTapReadingToChangeUnitsLabel { get { return "Tap Reading to change Units"; } }
		public int iTapReadingToChangeUnitsLabelFontSize { get { return App.ScaleSize(10); } }

        /// <summary>
        /// A new command is built on each get. Each tap adds one to the enum value and wraps back
        /// to CFM once the integer value reaches the number of enum names, which relies on the
        /// members being numbered consecutively. Only the average text is raised here; the live
        /// text picks up the new unit on the next RefreshPage.
        /// </summary>
        public RelayCommand VolumeFlowReadingGridTapCommand
        {
			get
			{
                return new RelayCommand(() =>
				{
					int iNumVolumeFlowUnits = Enum.GetNames(typeof(VOLUMEFLOWUNITS)).Length;
					App.SettingsData.iVolumeFlowUnits = App.SettingsData.iVolumeFlowUnits + 1;
					if ((int)App.SettingsData.iVolumeFlowUnits >= iNumVolumeFlowUnits)
					{
						App.SettingsData.iVolumeFlowUnits = VOLUMEFLOWUNITS.CFM;
					}
                    App.SettingsData.UpdateVolumeFlowUnits();
					RaisePropertyChanged("sAverageVolumeFlowReadingCurrentUnitsNoUnits");
				});
			}
		}
		/// <summary>
		/// Cycles the velocity unit in the same way as the volume flow command, wrapping back to
		/// MS.
		/// </summary>
		public RelayCommand VelocityReadingGridTapCommand
		{
			get
			{
                return new RelayCommand(() =>
                {
					int iNumVelocityUnits = Enum.GetNames(typeof(AIR_VELOCITYUNITS)).Length;
					App.SettingsData.iAirVelocityUnits = App.SettingsData.iAirVelocityUnits + 1;
					if ((int)App.SettingsData.iAirVelocityUnits >= iNumVelocityUnits)
					{
						App.SettingsData.iAirVelocityUnits = AIR_VELOCITYUNITS.MS;
					}
                    App.SettingsData.UpdateAirVelocityUnits();
					RaisePropertyChanged("sAverageVelocityReadingCurrentUnitsNoUnits");
				});
			}
		}

		/// <summary>
		/// Cycles the temperature unit in the same way, wrapping back to DegC.
		/// </summary>
		public RelayCommand TemperatureReadingGridTapCommand
		{
			get
			{
                return new RelayCommand(() =>
                {
					int iNumTemperatureUnits = Enum.GetNames(typeof(TEMPERATUREUNITS)).Length;
					App.SettingsData.iTemperatureUnits = App.SettingsData.iTemperatureUnits + 1;
					if ((int)App.SettingsData.iTemperatureUnits >= iNumTemperatureUnits)
					{
						App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegC;
					}
					App.SettingsData.UpdateTemperatureUnits();
					RaisePropertyChanged("sAverageTemperatureReadingCurrentUnitsNoUnits");
				});
			}
		}

		/// <summary>
		/// The width is stored in centimetres and only converted for display. For example, 50 cm
		/// with a multiplier of 10 shows "Width", a line break, "500.00" and the unit text.
		/// </summary>
		public string sDuctWidth
        {
			get
            {
				return string.Format($"Width\r\n{App.SettingsData.dDuctWidthCM * App.SettingsData.fLengthUnitsMultiplierFromCM:F2} {App.SettingsData.sLengthUnits}");
			}
		}
		public string sDuctHeight
		{
			get
			{
				return string.Format($"Height\r\n{App.SettingsData.dDuctHeightCM * App.SettingsData.fLengthUnitsMultiplierFromCM:F2} {App.SettingsData.sLengthUnits}");
			}
		}
		public string sDuctDiameter
		{
			get
			{
				return string.Format($"Diameter\r\n{App.SettingsData.dDuctDiameterCM * App.SettingsData.fLengthUnitsMultiplierFromCM:F2} {App.SettingsData.sLengthUnits}");
			}
		}

		public bool bRectangularDuctVisible
        {
			get
			{
				// Exactly one of the two duct layouts is visible, chosen by the geometry setting.
				// The enumDuctGeometry setter raises both flags.
				return App.SettingsData.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR ? true : false;
			}
		}
		public bool bRoundDuctVisible
		{
			get
			{
				return App.SettingsData.enumDuctGeometry == DUCTGEOMETRY.ROUND ? true : false;
			}
		}

		public DUCTGEOMETRY enumDuctGeometry
        {
            get
            {
				return App.SettingsData.enumDuctGeometry;
            }
            set
            {
				// Events are raised only when the value really changes, so re-selecting the
				// current geometry does not refresh the layouts.
				if (App.SettingsData.enumDuctGeometry != value)
                {
					App.SettingsData.enumDuctGeometry = value;
					RaisePropertyChanged("enumDuctGeometry");
					RaisePropertyChanged("bRectangularDuctVisible");
					RaisePropertyChanged("bRoundDuctVisible");
				}
			}
        }

		public DUCTFLOW enumDuctFlow
		{
			get
			{
				return App.SettingsData.enumDuctFlow;
			}
			set
			{
				if (App.SettingsData.enumDuctFlow != value)
				{
					App.SettingsData.enumDuctFlow = value;
					RaisePropertyChanged("enumDuctFlow");
				}
			}
		}



		public RelayCommand OnDuctWidthButtonClicked
        {
			get
            {
                return new RelayCommand(async () =>
                {
					await ShowDuctWidthScreen();
				});
            }
        }

        /// <summary>
        /// Ignored until the device is connected and ready. InputLengthDialog returns only text
        /// that Double.TryParse already accepted, or null on cancel, so double.Parse here does not
        /// fail on that text. The value is typed in display units and divided by the multiplier to
        /// store centimetres: an entry of 500 with a multiplier of 10 stores 50 cm.
        /// </summary>
        private async Task ShowDuctWidthScreen()
        {
			if (!bReportButtonEnabled) { return; }

			string sRetValue = await InputLengthDialog(sDuctWidthTitle, App.SettingsData.dDuctWidthCM, sSetLabel, sCancelLabel, sInputErrorLabel);
			if (sRetValue != null)
			{
				double dValue = double.Parse(sRetValue);
				App.SettingsData.dDuctWidthCM = dValue / App.SettingsData.fLengthUnitsMultiplierFromCM;
				// All three labels are raised, so whichever duct fields are showing pick up the
				// new value.
				RaisePropertyChanged("sDuctWidth");
				RaisePropertyChanged("sDuctHeight");
				RaisePropertyChanged("sDuctDiameter");
			}
		}

		public RelayCommand OnDuctHeightButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowDuctHeightScreen();
				});
			}
		}

		/// <summary>
		/// Works the same way as ShowDuctWidthScreen, but edits the height.
		/// </summary>
		private async Task ShowDuctHeightScreen()
		{
			if (!bReportButtonEnabled) { return; }

			string sRetValue = await InputLengthDialog(sDuctHeightTitle, App.SettingsData.dDuctHeightCM, sSetLabel, sCancelLabel, sInputErrorLabel);
			if (sRetValue != null)
			{
				double dValue = double.Parse(sRetValue);
				App.SettingsData.dDuctHeightCM = dValue / App.SettingsData.fLengthUnitsMultiplierFromCM;
				RaisePropertyChanged("sDuctWidth");
				RaisePropertyChanged("sDuctHeight");
				RaisePropertyChanged("sDuctDiameter");
			}
		}

		public RelayCommand OnDuctDiameterButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowDuctDiameterScreen();
				});
			}
		}

		/// <summary>
		/// Works the same way as ShowDuctWidthScreen, but edits the diameter.
		/// </summary>
		private async Task ShowDuctDiameterScreen()
		{
			if (!bReportButtonEnabled) { return; }

			string sRetValue = await InputLengthDialog(sDuctDiameterTitle, App.SettingsData.dDuctDiameterCM, sSetLabel, sCancelLabel, sInputErrorLabel);
			if (sRetValue != null)
			{
				double dValue = double.Parse(sRetValue);
				App.SettingsData.dDuctDiameterCM = dValue / App.SettingsData.fLengthUnitsMultiplierFromCM;
				RaisePropertyChanged("sDuctWidth");
				RaisePropertyChanged("sDuctHeight");
				RaisePropertyChanged("sDuctDiameter");
			}
		}

		/// <summary>
		/// Pushes a popup and waits on its TaskCompletionSource. Save completes it only with
		/// non-empty text that parses as a double. Otherwise the validation label is shown and the
		/// popup stays open. Cancel completes it with null.
		/// </summary>
		private async Task<string> InputLengthDialog(string asTitleText,
			double adLengthCM,
			string asSaveButtonText,
			string asCancelButtonText,
			string asValidationText,
			bool abMustBeGreaterThanValueValidation = false, int aiMustBeGreaterThanValue = 0, string asMustbeBeGreaterThanText = "")
		{
			LengthInputCancellableView VMInput = new LengthInputCancellableView(asTitleText, adLengthCM,
				asSaveButtonText, asCancelButtonText, asValidationText);
			var popup = new InputAlertDialogBase<string>(VMInput);

			VMInput.SaveButtonEventHandler += (object sender, EventArgs obj) =>
			{
				// The text is checked with the current culture, the same culture used by the
				// double.Parse that the callers run on the result.
				var tempResult = ((LengthInputCancellableView)sender).TextInputResult;
				if (!string.IsNullOrEmpty(tempResult))
				{
					double result = 0;
					if (!Double.TryParse(tempResult, out result))
					{
						((LengthInputCancellableView)sender).sValidationLabelText = asValidationText;
						((LengthInputCancellableView)sender).IsValidationLabelVisible = true;
					}
					else
					{
						((LengthInputCancellableView)sender).IsValidationLabelVisible = false;
						// TrySetResult, not SetResult, so a second Save or Cancel after the result
						// is set does not throw.
						popup.PageClosedTaskCompletionSource.TrySetResult(tempResult);
					}
				}
				else
				{
					((LengthInputCancellableView)sender).sValidationLabelText = asValidationText;
					((LengthInputCancellableView)sender).IsValidationLabelVisible = true;
				}
			};

			VMInput.CancelButtonEventHandler += (object sender, EventArgs obj) =>
			{
				popup.PageClosedTaskCompletionSource.TrySetResult(null);
			};

			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup, true);
			// Does not return until Save with a valid number or Cancel has completed the task.
			// Only after that is the popup popped.
			string result = await popup.PageClosedTask;
			await PopupNavigation.Instance.PopAsync();

			return result;
		}
		#endregion

		#region Average Section
		public string sBatteryLabel { get { return "Battery:"; } }
		/// <summary>
		/// The three average titles add the current test's sample count in brackets once at least
		/// one sample exists. For example, after three samples the title reads "Average Volume Flow
		/// (3)".
		/// </summary>
		public string sAverageVolumeFlowTitle
		{
			get
			{
				if (_iAverageSampleCount == 0)
				{
					return "Average Volume Flow";
				}
				else
				{
					return string.Format($"Average Volume Flow ({_iAverageSampleCount})");
				}
			}
		}
		public string sAverageVelocityTitle
		{
			get
			{
				if (_iAverageSampleCount == 0)
				{
					return "Average Velocity";
				}
				else
				{
					return string.Format($"Average Velocity ({_iAverageSampleCount})");
				}
			}
		}
		public string sAverageTemperatureTitle
		{
			get
			{
				if (_iAverageSampleCount == 0)
				{
					return "Average Temperature";
				}
				else
				{
					return string.Format($"Average Temperature ({_iAverageSampleCount})");
				}

			}
		}

		/// <summary>
		/// The number of entries in the log. AddToAverage also adds its samples here, so this can
		/// exceed the average sample count.
		/// </summary>
		public int iSubReadingCount { get { return currentReading.subReadings.Count; } }

		public string sStartTestButtonLabel { get { return "Start Test"; } }
		/// <summary>
		/// The label follows bStopAddReadingToAverageTimer. That field has no change notification,
		/// so each method that flips it raises this label itself.
		/// </summary>
		public string sPauseContinueTestButtonLabel
		{
			get
			{
				if (!bStopAddReadingToAverageTimer)
				{
					return "Pause";
				}
				else
				{
					return "Continue";
				}
			}
		}
		public string sStopTestButtonLabel { get { return "Stop Test"; } }
		public string sExitTestButtonLabel { get { return "Exit Test"; } }
		public string sAddToAverageButtonLabel
		{
			get
			{
				if (_iAverageSampleCount == 0)
				{
					return "Add To Average";
				}
				else
				{
					return string.Format($"Add To Average ({_iAverageSampleCount})");
				}
			}
		}
		public string sCreateReportButtonLabel { get { return "Create Report"; } }
		/// <summary>
		/// Reads the log count live. Every place that adds to, clears or replaces currentReading
		/// raises this label.
		/// </summary>
		public string sAddToLogButtonLabel
		{
			get
			{
				if (currentReading.subReadings.Count == 0)
				{
					return "Add To Log";
				}
				else
				{
                    return string.Format($"Add To Log ({currentReading.subReadings.Count})");
                }
			}
		}
		public string sViewLogButtonLabel { get { return "View"; } }
		public string sClearLogButtonLabel { get { return "Clear"; } }

		/// <summary>
		/// The test flags stay true from Start until Exit, including after Stop.
		/// CheckUserForExitAndExit uses them to ask before leaving.
		/// </summary>
		private bool _bMultiAverageTestStarted = false;
		public bool bMultiAverageTestStarted { get { return _bMultiAverageTestStarted; } set { Set(ref _bMultiAverageTestStarted, value); } }
		private bool _bTimedAverageTestStarted = false;
		public bool bTimedAverageTestStarted { get { return _bTimedAverageTestStarted; } set { Set(ref _bTimedAverageTestStarted, value); } }
		
		/// <summary>
		/// These three visibility flags also act as the test state machine. StartTest needs
		/// bStartTestVisible. Pause, Stop and AddToAverage need bAddStopTestVisible. The average
		/// reports need bReportExitTestVisible.
		/// </summary>
		private bool _bStartTestVisible = true;
		public bool bStartTestVisible { get { return _bStartTestVisible; } set { Set(ref _bStartTestVisible, value); } }

		private bool _bAddStopTestVisible = true;
		public bool bAddStopTestVisible { get { return _bAddStopTestVisible; } set { Set(ref _bAddStopTestVisible, value); } }

		private bool _bReportExitTestVisible = true;
		public bool bReportExitTestVisible { get { return _bReportExitTestVisible; } set { Set(ref _bReportExitTestVisible, value); } }
		#endregion

		#endregion


		/// <summary>
		/// Formatted with the current culture on each read. RefreshPage raises it every tick, so
		/// the clock updates once per refresh.
		/// </summary>
		public string sDateTime { get { return DateTime.Now.ToString(); } }



        #region Readings

        public string sVolumeFlowUnits
		{
			get { return App.SettingsData.sVolumeFlowUnits; }
		}
		public string sAirVelocityUnits
		{
			get { return App.SettingsData.sAirVelocityUnits; }
		}
		public string sTemperatureUnits
		{
			get { return App.SettingsData.sTemperatureUnits; }
		}

		public string sAverageVolumeFlowReadingCurrentUnitsNoUnits
		{
			get
			{
				// IsInfinity is also true for positive infinity. The sentinel is normalised back
				// to NegativeInfinity so later checks see a single "no value" state.
				if (double.IsInfinity(_dAverageVolumeFlowReadingCFM))
				{
					_sAverageVolumeFlowReadingCurrentUnitsNoUnits = $"{"----"}";
					_dAverageVolumeFlowReadingCFM = Double.NegativeInfinity;
				}
				else
				{
					_sAverageVolumeFlowReadingCurrentUnitsNoUnits =
					$"{_dAverageVolumeFlowReadingCFM * App.SettingsData.fVolumeFlowUnitsMultiplierFromCFM:F2}";
				}
				return _sAverageVolumeFlowReadingCurrentUnitsNoUnits;
			}
		}
		/// <summary>
		/// Uses _dVelocityReadingMS and _dTemperatureReadingDegsC, which the velocity and
		/// temperature getters set as a side effect. It is only correct when those getters have run
		/// first, which RefreshPage arranges by raising them before this one. A missing temperature
		/// also blanks the flow, even though the formula does not use it.
		/// </summary>
		public string sVolumeFlowReadingCurrentUnitsNoUnits
		{
			get
			{
				if (double.IsInfinity(_dVelocityReadingMS) || double.IsInfinity(_dTemperatureReadingDegsC))
				{
					_sVolumeFlowReadingCurrentUnitsNoUnits = $"{"----"}";
					_dVolumeFlowReadingCFM = Double.NegativeInfinity;
					LiveVolumeFlowBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				else
				{
					if (App.SettingsData.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
					{
						// A rectangular duct with a zero or negative side, or a round duct with a
						// zero or negative diameter, gives no flow value instead of a zero.
						if (App.SettingsData.dDuctHeightCM <= 0 || App.SettingsData.dDuctWidthCM <= 0)
						{
							_sVolumeFlowReadingCurrentUnitsNoUnits = $"{"----"}";
							_dVolumeFlowReadingCFM = Double.NegativeInfinity;
							LiveVolumeFlowBackgroundColor = AppResources.OBDELIAReadingBackgroundColor(); return _sVolumeFlowReadingCurrentUnitsNoUnits;
						}
					}

					if (App.SettingsData.enumDuctGeometry == DUCTGEOMETRY.ROUND)
					{
						if (App.SettingsData.dDuctDiameterCM <= 0)
						{
							_sVolumeFlowReadingCurrentUnitsNoUnits = $"{"----"}";
							_dVolumeFlowReadingCFM = Double.NegativeInfinity;
							LiveVolumeFlowBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
							return _sVolumeFlowReadingCurrentUnitsNoUnits;
						}
					}

					double dVolumeFlow_CFMperM2 = 0;
					double dDuctArea_M2 = 0;
					double dDuctArea_FT2 = 0;

					// Area here is width times height in square centimetres, because both settings
					// are stored in cm. 0.00107639 turns square centimetres into square feet, and
					// 196.85 turns m/s into feet per minute, so the product is cubic feet per
					// minute. For example, 5 m/s in a 50 by 40 cm duct gives 2000 cm² = 2.1528
					// ft², and 984.25 ft/min times that is about 2118.88 CFM.
					dVolumeFlow_CFMperM2 = _dVelocityReadingMS * 196.8503875732422;
					if (App.SettingsData.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
					{
						dDuctArea_M2 = App.SettingsData.dDuctWidthCM * App.SettingsData.dDuctHeightCM;
					}
					else
					{
						// For a round duct the area is pi times r squared. A 20 cm diameter gives
						// r = 10 and an area of about 314.16 cm², which is about 0.3382 ft². At 5
						// m/s that is about 332.83 CFM.
						double r = (App.SettingsData.dDuctDiameterCM / 2.0);
						dDuctArea_M2 = (Math.PI * (Math.Pow(r, 2)));
					}
					dDuctArea_FT2 = dDuctArea_M2 * 0.00107639;
					_dVolumeFlowReadingCFM = dVolumeFlow_CFMperM2 * dDuctArea_FT2;


					_sVolumeFlowReadingCurrentUnitsNoUnits =
					$"{_dVolumeFlowReadingCFM * App.SettingsData.fVolumeFlowUnitsMultiplierFromCFM:F2}";
					LiveVolumeFlowBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				return _sVolumeFlowReadingCurrentUnitsNoUnits;

			}
		}
		public string sVolumeFlowReadingCurrentUnits
		{
			get
			{
				// Calls the no-units getter first so the flow is recomputed. Then the unit is
				// appended only when that produced a finite value, leaving "----" bare.
				_sVolumeFlowReadingCurrentUnits = sVolumeFlowReadingCurrentUnitsNoUnits;
                if (!double.IsInfinity(_dVolumeFlowReadingCFM))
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
					_sAverageVelocityReadingCurrentUnitsNoUnits = $"{"----"}";
					_dAverageVelocityReadingMS = Double.NegativeInfinity;
				}
				else
				{
					// FPM values are shown with no decimals, and every other velocity unit with
					// one decimal.
					if (App.SettingsData.iAirVelocityUnits == AIR_VELOCITYUNITS.FPM)
					{
						_sAverageVelocityReadingCurrentUnitsNoUnits =
					$"{_dAverageVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS:F0}";
					}
					else
					{
						_sAverageVelocityReadingCurrentUnitsNoUnits =
					$"{_dAverageVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS:F1}";
					}

				}
				return _sAverageVelocityReadingCurrentUnitsNoUnits;
			}
		}
		public string sVelocityReadingCurrentUnitsNoUnits
		{
			get
			{
				string sval0 = "";
				string sval1 = "";
				// Parsing happens on every read of this getter, not when the notification arrives.
				// Reading both the units and no-units properties in one refresh therefore parses
				// the same string twice.
				string[] sResultArray = sVelocityAndTemperatureCharacteristicReading.Split(',');
				// With anything but exactly two parts, sval0 stays empty. The TryParse below then
				// also fails and sets the same "----" state, so both branches agree.
				if (sResultArray.Length != 2)
				{
					_dVelocityReadingMS = Double.NegativeInfinity;
					_sVelocityReadingCurrentUnitsNoUnits = $"{"----"}";
					LiveVelocityBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				else
				{
					sval0 = sResultArray[0];
					sval1 = sResultArray[1];
				}
				// The invariant culture lets a value such as "3.46,21.4" parse as 3.46 on any
				// device locale. TryParse writes the field directly, and on failure it is
				// overwritten with the NegativeInfinity sentinel.
				if (!double.TryParse(sval0, style: NumberStyles.Float, provider: CultureInfo.InvariantCulture, out _dVelocityReadingMS))
				{
					_dVelocityReadingMS = Double.NegativeInfinity;
					_sVelocityReadingCurrentUnitsNoUnits = $"{"----"}";
					LiveVelocityBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				else
				{
					if (App.SettingsData.iAirVelocityUnits == AIR_VELOCITYUNITS.FPM)
					{
						_sVelocityReadingCurrentUnitsNoUnits =
						$"{_dVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS:F0}";
					}
					else
					{
						_sVelocityReadingCurrentUnitsNoUnits =
						$"{_dVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS:F1}";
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
				// Same pattern as the volume flow units getter. Parsing first decides whether the
				// unit is appended.
				_sVelocityReadingCurrentUnits = sVelocityReadingCurrentUnitsNoUnits;
				if (!double.IsInfinity(_dVelocityReadingMS))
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
					_sAverageTemperatureReadingCurrentUnitsNoUnits = $"{"----"}";
					_dAverageTemperatureReadingDegsC = Double.NegativeInfinity;
				}
				else
				{
					// The conversion from Celsius is delegated to the settings, and every
					// temperature unit is shown with one decimal.
					_sAverageTemperatureReadingCurrentUnitsNoUnits =
						$"{App.SettingsData.ConvertDegCToCurrentUnits(_dAverageTemperatureReadingDegsC):F1}";
				}
				return _sAverageTemperatureReadingCurrentUnitsNoUnits;
			}
		}
		public string sTemperatureReadingCurrentUnitsNoUnits
		{
			get
			{
				string sval0 = "";
				string sval1 = "";
				// Mirrors the velocity getter but parses the second field, so "3.46,21.4" yields
				// 21.4 °C before conversion.
				string[] sResultArray = sVelocityAndTemperatureCharacteristicReading.Split(',');
				if (sResultArray.Length != 2)
				{
					_sTemperatureReadingCurrentUnitsNoUnits = $"{"----"}";
					_dTemperatureReadingDegsC = Double.NegativeInfinity;
					LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				else
				{
					sval0 = sResultArray[0];
					sval1 = sResultArray[1];
				}
				if (!double.TryParse(sval1, style: NumberStyles.Float, provider: CultureInfo.InvariantCulture, out _dTemperatureReadingDegsC))
				{
					_sTemperatureReadingCurrentUnitsNoUnits = $"{"----"}";
					_dTemperatureReadingDegsC = Double.NegativeInfinity;
					LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				else
				{
					_sTemperatureReadingCurrentUnitsNoUnits =
					$"{App.SettingsData.ConvertDegCToCurrentUnits(_dTemperatureReadingDegsC):F1}";
					LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				return _sTemperatureReadingCurrentUnitsNoUnits;
			}
		}
		public string sTemperatureReadingCurrentUnits
		{
			get
			{
				_sTemperatureReadingCurrentUnits = sTemperatureReadingCurrentUnitsNoUnits;
				if (!double.IsInfinity(_dTemperatureReadingDegsC))
				{
					_sTemperatureReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
				}
				return _sTemperatureReadingCurrentUnits;
			}
		}



		/// <summary>
		/// Only ReadBattery and RefreshPage write the backing field, and RefreshPage raises the
		/// change each tick.
		/// </summary>
		public string sBatteryPercentage { get { return _sBatteryPercentage; } }

		public Color ColorBatteryPercentage { get { return _colorBatteryPercentage; } set { Set(ref _colorBatteryPercentage, value); } }
		#endregion


		#region Constructor

		/// <summary>
		/// Both timers are created disabled, with Infinite due times, and the Start* methods arm
		/// them later. Only navigationService is checked for null; the other services are stored as
		/// given.
		/// </summary>
		public SP565ReadingViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
		{
            #region Set Timers

			// Check For Disconnect Timer

			checkForDisconnectTimer = new Timer(CheckForDisconnectTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

			// Page Refresh Timer

			pageRefreshTimer = new Timer(PageRefreshTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

			#endregion

            #region Variable assignment etc.

            if (navigationService == null)
                throw new ArgumentNullException("navigationService");
			_navigationService = navigationService;

			_userDialogs = userDialogs;
			_bluetoothLe = bluetoothLe;

            #endregion

            #region Ble Connection Lost Handler etc.

            Adapter.DeviceDisconnected += OnDeviceDisconnected;
			Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            #endregion

            #region Messages To This ViewModel

            // A device chosen elsewhere arrives as a DeviceListItemModel message and starts the
            // whole connect sequence.
            Messenger.Default.Register<DeviceListItemModel>(this, (selectedDevice) =>
			{
				InitialiseForFirstRunAndConnectToDevice(selectedDevice);
			});

			// Acts only while the selected device type is SP565. The restart runs through
			// Task.Run, so the awaited setup continues off the messenger's calling thread.
			Messenger.Default.Register<string>(this, (message) =>
			{
				if((App.SelectedDeviceType == DEVICETYPE.SP565) && (message == "ClearCurrentReadingAndRestartUpdatesAndTimers"))
				{
					currentReading.ClearDetails();
					Task.Run(async () =>
					{
						await StartUpdatesAndTimersAsync();
					}
					);
				}
			});

			// Takes back the reading that another page sends under this notification name, then
			// refreshes the log count and label.
			Messenger.Default.Register<NotificationMessage<ReadingModel>>(this, async (message) =>
			{
				if (message.Notification == "SP565ReadingViewModel-currentReading")
				{
					currentReading = message.Content;
					RaisePropertyChanged("iSubReadingCount");
					RaisePropertyChanged("sAddToLogButtonLabel");
				}
			});

            #endregion

        }

        /// <summary>
        /// Does nothing unless the selected device type is SP565. State is cleared first, which
        /// also stops both timers, before the new device is stored. A device that is already
        /// connected skips the connect step and goes straight to fetching services.
        /// </summary>
        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType == DEVICETYPE.SP565)
            {
				ClearDataReadyForNextDevice();

				_selectedDevice = selectedDevice;
                currentReading.sReferenceID = "";
                // Not awaited. It relies on _selectedDevice being set on the line above, because
                // RefreshPage reads its IsConnected.
                RefreshPage();

                // Display this selection first!
                App.SelectedReadingType = READINGTYPE.LIVEANEMOMETER;

				// Initialise Average Page for controls etc.
				InitialiseAverageScreenForNewTest();

                if (!selectedDevice.IsConnected)
                {
                    ConnectToDevice(selectedDevice);
                }
                else
                {
                    // The task is discarded. GetServicesAndCharacteristics catches its own
                    // failures and navigates back, so nothing is lost by not awaiting it.
                    _ = GetServicesAndCharacteristics(selectedDevice);
                }
            }
        }

        /// <summary>
        /// Returns every reading, service, characteristic and test flag to its empty state and
        /// stops both timers. iBatteryRefreshPageCount is reset to 0 so the first refresh for the
        /// next device reads the battery.
        /// </summary>
        private void ClearDataReadyForNextDevice()
        {
			currentReading.ClearDetails();

			bConnectedAndReady = false;

			sVelocityAndTemperatureCharacteristicReading = "";

			_dAverageVolumeFlowReadingCFM = Double.NegativeInfinity;
			_dAverageVelocityReadingMS = Double.NegativeInfinity;
			_dAverageTemperatureReadingDegsC = Double.NegativeInfinity;

			_dRunningSumVolumeFlowReadingCFM = Double.NegativeInfinity;
			_dRunningSumVelocityReadingMS = Double.NegativeInfinity;
			_dRunningSumTemperatureReadingDegsC = Double.NegativeInfinity;

			_dVolumeFlowReadingCFM = Double.NegativeInfinity;
			_dVelocityReadingMS = Double.NegativeInfinity;
			_dTemperatureReadingDegsC = Double.NegativeInfinity;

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
		/// Adds the pages in the order live, multi-average, timed-average. UpdateTabbedPages relies
		/// on that order when it reinserts pages at indexes 0, 1 and 2.
		/// </summary>
		public void InitialiseTabbedPages()
		{
			livePage = new SP565LiveContentPage();
			tabbedPages.Children.Add(livePage);
			multiAveragePage = new SP565MultiAverageContentPage();
			tabbedPages.Children.Add(multiAveragePage);
			timedAveragePage = new SP565TimedAverageContentPage();
			tabbedPages.Children.Add(timedAveragePage);
		}
		public SP565LiveContentPage livePage;
		public SP565MultiAverageContentPage multiAveragePage;
		public SP565TimedAverageContentPage timedAveragePage;

		private SP555ORSP565TESTTYPE gPreviousSP555ORSP565TESTTYPE;
		/// <summary>
		/// While a test runs, only that test's tab is kept. For any other value, tabs are put back
		/// according to the previous type. After MULTIAVERAGE only the multi page remains; live is
		/// inserted at 0 to give [live, multi], then timed at 2 to give [live, multi, timed]. The
		/// previous type is recorded at the end.
		/// </summary>
		public void UpdateTabbedPages(SP555ORSP565TESTTYPE aSP555ORSP565TESTTYPE)
		{
			if (tabbedPages == null)
			{
				return;
			}

			if (aSP555ORSP565TESTTYPE == SP555ORSP565TESTTYPE.MULTIAVERAGE)
			{
				if (livePage != null) tabbedPages.Children.Remove(livePage);
				if (timedAveragePage != null) tabbedPages.Children.Remove(timedAveragePage);
			}
			else if (aSP555ORSP565TESTTYPE == SP555ORSP565TESTTYPE.TIMEDAVERAGE)
			{
				if (livePage != null) tabbedPages.Children.Remove(livePage);
				if (multiAveragePage != null) tabbedPages.Children.Remove(multiAveragePage);
			}
			else
			{
				if (gPreviousSP555ORSP565TESTTYPE == SP555ORSP565TESTTYPE.MULTIAVERAGE)
				{
					if (livePage != null) tabbedPages.Children.Insert(0, livePage);
					if (timedAveragePage != null) tabbedPages.Children.Insert(2, timedAveragePage);
				}
				else if (gPreviousSP555ORSP565TESTTYPE == SP555ORSP565TESTTYPE.TIMEDAVERAGE)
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
			gPreviousSP555ORSP565TESTTYPE = aSP555ORSP565TESTTYPE;
		}

		/// <summary>
		/// Resets the average test to its idle state, with only Start visible, zero samples and
		/// infinite sums and averages. It raises every average label so the screen shows "----".
		/// </summary>
		public void InitialiseAverageScreenForNewTest()
		{
			bMultiAverageTestStarted = false;
			bTimedAverageTestStarted = false;
			bStartTestVisible = true;
			bAddStopTestVisible = false;
			bReportExitTestVisible = false;
			_iAverageSampleCount = 0;

			_dAverageVolumeFlowReadingCFM = Double.NegativeInfinity;
			_dAverageVelocityReadingMS = Double.NegativeInfinity;
			_dAverageTemperatureReadingDegsC = Double.NegativeInfinity;

			_dRunningSumVolumeFlowReadingCFM = Double.NegativeInfinity;
			_dRunningSumVelocityReadingMS = Double.NegativeInfinity;
			_dRunningSumTemperatureReadingDegsC = Double.NegativeInfinity;

			RaisePropertyChanged("sAverageVolumeFlowReadingCurrentUnitsNoUnits");
			RaisePropertyChanged("sAverageVelocityReadingCurrentUnitsNoUnits");
			RaisePropertyChanged("sAverageTemperatureReadingCurrentUnitsNoUnits");
			RaisePropertyChanged("sAddToAverageButtonLabel");
			RaisePropertyChanged("sAverageVolumeFlowTitle");
			RaisePropertyChanged("sAverageVelocityTitle");
			RaisePropertyChanged("sAverageTemperatureTitle");
		}

		/// <summary>
		/// Switching tabs changes App.SelectedReadingType. StartTest and ShowReportPage read that
		/// value to decide which test or report applies. The refresh is started but not awaited.
		/// </summary>
		public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
				if (currentPage is SP565LiveContentPage)
				{
					App.SelectedReadingType = READINGTYPE.LIVEANEMOMETER;
				}
				else if (currentPage is SP565MultiAverageContentPage)
				{
					App.SelectedReadingType = READINGTYPE.MULTIAVERAGE;
				}
				else if (currentPage is SP565TimedAverageContentPage)
				{
					App.SelectedReadingType = READINGTYPE.TIMEDAVERAGE;
				}
				RefreshPage();
		}

		#endregion


		#region BLE Related

		/// <summary>
		/// async void, so callers do not wait for it. Every device the adapter reports as connected
		/// is disconnected first, then the selected one is connected without a prompt. Services are
		/// fetched only on success.
		/// </summary>
		private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
			_selectedDevice = selectedDevice;
			foreach (IDevice connectedDevice in Adapter.ConnectedDevices)
			{
				await Adapter.DisconnectDeviceAsync(connectedDevice);
			}
			if (await ConnectDeviceAsync(_selectedDevice, false)) //This doesn't ask to say connect!
			{
				await GetServicesAndCharacteristics(_selectedDevice);
			}
			else
			{
				// ConnectDeviceAsync has already gone back.
			}
		}
		/// <summary>
		/// Returns true at once for a device that is already connected. A prompt appears only when
		/// showPrompt is true, and declining it navigates back. The progress dialog's Cancel
		/// cancels the token, which makes the connect throw, so cancelling ends up in the catch
		/// branch. That branch alerts and navigates back.
		/// </summary>
		private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
		{
			if (device.IsConnected)
			{
				return true;
			}

			bool cancelled = showPrompt;
			if (cancelled)
			{
				cancelled = !await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?");
			}
            if (cancelled)
            {
				DisconnectAndGoBackXPages(1);
				return false;
            }

			try
			{
				var cancellationTokenSource = new CancellationTokenSource();

				ProgressDialogConfig config = new ProgressDialogConfig()
				{
					Title = $"Connecting to '{device.sName + " " + device.sSN}'",
					CancelText = "Cancel",
					IsDeterministic = false,
					OnCancel = cancellationTokenSource.Cancel
				};
				
				// The dialog is left open on success. The first page-refresh tick hides it, or
				// DisconnectAndGoBackXPages does.
				progressDialog = _userDialogs.Progress(config);
				if (progressDialog != null)
                {
					progressDialog.Show();
				}
				
				await Adapter.ConnectToDeviceAsync(device.Device,
					default(ConnectParameters), cancellationTokenSource.Token);
				return true;
			}
			catch (Exception)
			{
				await _userDialogs.AlertAsync($"Cannot Connect to the Selected Device\r\n\r\nReturning to Scan Screen");
				DisconnectAndGoBackXPages(1);
				return false;
			}
			finally
			{
				// Runs on every outcome so the list item reflects the adapter's current connection
				// state.
				device.Update();
			}
		}

		/// <summary>
		/// Works in three stages: services, characteristics, then initial reads and starting
		/// notifications. A failure in any stage disconnects and navigates back. A service that
		/// comes back null makes the next GetCharacteristicAsync call throw, and the second catch
		/// handles that without an alert.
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
					velocityandtemperaturereadingCharacteristic = await Service.GetCharacteristicAsync(velocityandtemperaturereadingUUID);
					if (velocityandtemperaturereadingCharacteristic == null)
					{
						await _userDialogs.AlertAsync($"Bluetooth Setup Incomplete: velocityandtemperature");
						DisconnectAndGoBackXPages(1);
						return;
					}

					batteryCharacteristic = await BatteryService.GetCharacteristicAsync(batteryUUID);
					if (batteryCharacteristic == null)
					{
						await _userDialogs.AlertAsync($"Bluetooth Setup Incomplete: Battery");
						DisconnectAndGoBackXPages(1);
						return;
					}
					serialnumberCharacteristic = await DeviceService.GetCharacteristicAsync(serialnumberUUID);
					if (serialnumberCharacteristic == null)
					{
						await _userDialogs.AlertAsync($"Bluetooth Setup Incomplete: Serial Number");
						DisconnectAndGoBackXPages(1);
						return;
					}
					hardwareversionCharacteristic = await DeviceService.GetCharacteristicAsync(hardwareversionUUID);
					if (hardwareversionCharacteristic == null)
					{
						await _userDialogs.AlertAsync($"Bluetooth Setup Incomplete: Hardware Version");
						DisconnectAndGoBackXPages(1);
						return;
					}
					firmwareversionCharacteristic = await DeviceService.GetCharacteristicAsync(firmwareversionUUID);
					if (firmwareversionCharacteristic == null)
					{
						await _userDialogs.AlertAsync($"Bluetooth Setup Incomplete: Firmware Version");
						DisconnectAndGoBackXPages(1);
						return;
					}
				}
				catch (Exception)
				{
					DisconnectAndGoBackXPages(1);
					return;
				}

				// The reads run one after another, each holding the shared semaphore.
				// Notifications start only after all four have finished, so a failed identity read
				// cannot leave updates running.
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
			catch (Exception)
			{
				try
				{
					await _userDialogs.AlertAsync($"Sorry, Bluetooth Communication Problem With Selected Device");
					DisconnectAndGoBackXPages(1);
				}
				catch
				{
					DisconnectAndGoBackXPages(1);
				}
			}
		}

		/// <summary>
		/// async void. It stops timers and notifications before disconnecting. Stopping clears
		/// _checkForDisconnectTimerRunning, so OnDeviceConnectionLost returns early during this
		/// deliberate disconnect. The navigation back is started but not awaited.
		/// </summary>
		private async void DisconnectAndGoBackXPages(int iNumberofPages)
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

			#region ReminderMessage
			// bVisible is set before the push, so a second call that arrives while the reminder is
			// showing does not push another one.
			if (App.SettingsData.iReminderMessages == SHOWHIDE.SHOW && !App.VMLocator.AlertPageVM.bVisible)
			{
				App.VMLocator.AlertPageVM.bVisible = true;

				var page = new AlertPage();
				App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
				App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
				App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
				App.VMLocator.AlertPageVM.SetDuration(0);
				App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
				App.VMLocator.AlertPageVM.SetTextColor(Color.White);

				// The popup push is sent to the main thread because this method can be reached
				// from timer and BLE callbacks.
				Device.BeginInvokeOnMainThread(async () =>
				{
					await PopupNavigation.Instance.PushAsync(page, true);
				});
			}
			#endregion

			_navigationService.GoBackXPagesAsync(iNumberofPages);
		}

		/// <summary>
		/// Ignored once the watchdog has been stopped. Otherwise the user chooses between
		/// reconnecting, through ConnectToDevice, which repeats the whole setup, and leaving the
		/// page.
		/// </summary>
		private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
		{
			if (_checkForDisconnectTimerRunning == false)
			{
				return;
			}

			if (await _userDialogs.ConfirmAsync($"Connection has been lost would you like to reconnect to device:\r\n\r\n'{_selectedDevice.sName + " " + _selectedDevice.sSN}'?", "", "Yes", "No"))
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

		/// <summary>
		/// A device that is not connected is skipped. Disconnect errors are shown rather than
		/// thrown. The finally block refreshes the list item and clears any loading indicator on
		/// every outcome.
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
				device.Update();
				_userDialogs.HideLoading();
			}
		}

		/// <summary>
		/// Makes up to four attempts to start notifications: the first try plus three retries, 100
		/// ms apart. The alert appears when the attempt made with iRetryCount at 3 fails. A null
		/// characteristic throws nothing, so the loop exits and the device is marked ready.
		/// </summary>
		private async Task StartUpdatesAndTimersAsync()
		{
			#region Service/Characteristic Updates

			int iRetryCount = 0;
			while (true)
			{
				bool bStartUpdatesFailed = false;
				try
				{
					if (velocityandtemperaturereadingCharacteristic != null)
					{
						velocityandtemperaturereadingCharacteristic.ValueUpdated += velocityandtemperaturereadingCharacteristicOnValueUpdated;
						await velocityandtemperaturereadingCharacteristic.StartUpdatesAsync();
					}
				}
				catch
				{
					bStartUpdatesFailed = true;
				}

				if (!bStartUpdatesFailed)
				{
					break;
				}

				// The handler is detached before a retry so the next attempt does not attach it a
				// second time.
				if (velocityandtemperaturereadingCharacteristic != null)
					velocityandtemperaturereadingCharacteristic.ValueUpdated -= velocityandtemperaturereadingCharacteristicOnValueUpdated;

				if (iRetryCount >= 3)
				{
					await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
					DisconnectAndGoBackXPages(1);
					return;
				}
				iRetryCount++;
				await Task.Delay(100);
			}

			bConnectedAndReady = true;
			RaisePropertyChanged("bReportButtonEnabled");
			RaisePropertyChanged("bTestButtonEnabled");

			#endregion

			#region Timers Updates

			// The watchdog starts first with its alive flag set, and the first refresh is awaited.
			// Only then is the hide flag set, so the progress dialog closes on the refresh timer's
			// first tick, which starts immediately.
			StartCheckForDisconnectTimer();
			await RefreshPage();
			_bHideProgressCursorAfterPageRefresh = true;
			StartPageRefreshTimer();

			#endregion
		}

		#region Check For Disconnect Timer

		private Timer checkForDisconnectTimer;

		/// <summary>
		/// The liveness flag. Every notification sets it, and each watchdog tick clears it.
		/// </summary>
		bool _bReadingsUpdated = false;

		/// <summary>
		/// The alive flag is pre-set so the immediate first tick passes. The timer is one-shot and
		/// re-armed from its callback.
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
		/// Runs the check on the main thread. If a notification came in since the last tick, the
		/// flag is cleared and the next check is armed for 2000 ms. A whole interval with no
		/// notification counts as lost. If the device already reports disconnected, the timer is
		/// simply not re-armed.
		/// </summary>
		public void CheckForDisconnectTimerCallback(object info)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				if (_checkForDisconnectTimerRunning)
				{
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
				}
			});
		}

		/// <summary>
		/// The watchdog flag is still set here, so the connection-lost handler it calls goes on to
		/// ask the user whether to reconnect.
		/// </summary>
		private async void DisconnectAndSendConnectionLost()
        {
			if (_selectedDevice.IsConnected)
			{
				await DisconnectDevice(_selectedDevice); // DisconnectDevice() NOT StopUpdatesAndTimersAsync() as device will have already gone!
				OnDeviceConnectionLost(this, new DeviceErrorEventArgs() { Device = _selectedDevice.Device });
			}
		}
        #endregion

        #region Page Refresh

        private Timer pageRefreshTimer;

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

		public int iBatteryRefreshPageCount = 0;
		/// <summary>
		/// Checks the running flag and the connection after switching to the main thread. The timer
		/// is re-armed only after the awaited refresh, so ticks run 1000 ms after the previous
		/// refresh ends. Once the device disconnects, the refresh loop stops.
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
							if (progressDialog != null && progressDialog.IsShowing)
							{
								progressDialog.Hide();
							}
						}

						pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
					}
				}
			});
		}

		#endregion

		/// <summary>
		/// Stops both timers and marks the device as not ready first, then detaches the handler.
		/// Notifications are stopped on the device only if it is still connected, and errors from
		/// that are ignored.
		/// </summary>
		private async Task StopUpdatesAndTimersAsync()
		{
			StopPageRefreshTimer();
			StopCheckForDisconnectTimer();

			bConnectedAndReady = false;

			RaisePropertyChanged("bReportButtonEnabled");
			RaisePropertyChanged("bTestButtonEnabled");


			// Unsubscribe
			if (velocityandtemperaturereadingCharacteristic != null)
				velocityandtemperaturereadingCharacteristic.ValueUpdated -= velocityandtemperaturereadingCharacteristicOnValueUpdated;

			if (!_selectedDevice.IsConnected) { return; }


			try
			{
				// Stop Updates
				if (velocityandtemperaturereadingCharacteristic != null)
					await velocityandtemperaturereadingCharacteristic.StopUpdatesAsync();

			}
			catch (Exception)
			{
			}
		}


		#region Service/Characteristic updates
		/// <summary>
		/// Any notification marks the link alive for the watchdog, even one whose value cannot be
		/// read. Only the raw text is stored; the display changes on the next page refresh, not on
		/// each notification.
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
        #endregion

        #region Read Battery


        /// <summary>
        /// Clears the value before reading, so a missing characteristic or a failed read leaves an
        /// empty serial number. It holds the shared semaphore for the whole read.
        /// </summary>
        public async Task ReadSerialNumber()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
				sSerialNumber = "";
                	if (serialnumberCharacteristic != null)
                	{
                	    try
                	    {
                                await serialnumberCharacteristic.ReadAsync();
                	        sSerialNumber = serialnumberCharacteristic?.StringValue;
                	    }
                	    catch
                	    {
                	        sSerialNumber = "";
                	    }
                	}
            }
			finally
			{
				semaphoreSlimBLE.Release();
			}
        }

        /// <summary>
        /// Same pattern as ReadSerialNumber, for the hardware version.
        /// </summary>
        public async Task ReadHardwareVersion()
		{
            await semaphoreSlimBLE.WaitAsync();
            try
            {
				sHardwareVersion = "";
                if (hardwareversionCharacteristic != null)
                {
                    try
                    {
                                await hardwareversionCharacteristic.ReadAsync();
                        sHardwareVersion = hardwareversionCharacteristic?.StringValue;
                    }
                    catch
                    {
                        sHardwareVersion = "";
                    }
                }
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

		/// <summary>
		/// Same pattern as ReadSerialNumber, for the firmware version.
		/// </summary>
		public async Task ReadFirmwareVersion()
		{
            await semaphoreSlimBLE.WaitAsync();
            try
            {
				sFirmwareVersion = "";
                if (firmwareversionCharacteristic != null)
                {
                    try
                    {
                                await firmwareversionCharacteristic.ReadAsync();
                        sFirmwareVersion = firmwareversionCharacteristic?.StringValue;
                    }
                    catch
                    {
                        sFirmwareVersion = "";
                    }
                }
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// Only the first byte is used, because of the break. Above 50 is green, 26 to 50 is dark
        /// orange, and 25 or below is red. For example, a byte of 40 shows "40%" in dark orange. An
        /// empty array leaves the previous text and colour unchanged, while a null result, a
        /// missing characteristic or an exception shows "----" in black.
        /// </summary>
        private async Task ReadBattery()
		{
            await semaphoreSlimBLE.WaitAsync();
            try
            {

				byte[] byte_batterypercentage = new byte[0];
                if (batteryCharacteristic != null)
                {
                    byte_batterypercentage = await batteryCharacteristic.ReadAsync();
                    if (byte_batterypercentage != null)
                    {
                        foreach (byte entry in byte_batterypercentage)
                        {
                            int iValue = Convert.ToInt32(entry);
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
		#endregion



		public override void OnBackButtonClicked()
        {
			base.OnBackButtonClicked();

			CheckUserForExitAndExit();
		}
		/// <summary>
		/// During a started test, leaving requires confirming through ExitTest, and declining keeps
		/// the page. With no test running it disconnects and goes back at once.
		/// </summary>
		private async void CheckUserForExitAndExit()
        {
			if (bMultiAverageTestStarted || bTimedAverageTestStarted)
			{
				if (await ExitTest())
				{
					DisconnectAndGoBackXPages(1);
				}
			}
			else
			{
				DisconnectAndGoBackXPages(1);
			}
		}


		#region Average

		/// <summary>
		/// True while the timed test is paused or stopped. Timer ticks return false when they see
		/// it, and the Pause/Continue label reads it.
		/// </summary>
		public bool bStopAddReadingToAverageTimer = false;

		/// <summary>
		/// Logs a snapshot of the current live values and duct settings without touching the
		/// averages. A value with no live reading is logged as NegativeInfinity.
		/// </summary>
		public RelayCommand OnAddToLogButtonClicked
		{
			get
			{
				return new RelayCommand(() =>
				{
					if (!bReportButtonEnabled) { return; }

					SubReadingModel subReading = new SubReadingModel();
					subReading.guidItemID = Guid.NewGuid();
					subReading.dtDateTimeReadingTaken = DateTime.Now;
					subReading.dVolumeFlowReadingCFM = _dVolumeFlowReadingCFM;
					subReading.dVelocityReadingMS = _dVelocityReadingMS;
					subReading.dTemperatureReadingDegsC = _dTemperatureReadingDegsC;
					subReading.enumDuctGeometry = App.SettingsData.enumDuctGeometry;
					subReading.enumDuctFlow = App.SettingsData.enumDuctFlow;
					subReading.dDuctWidthCM = App.SettingsData.dDuctWidthCM;
					subReading.dDuctHeightCM = App.SettingsData.dDuctHeightCM;
					subReading.dDuctDiameterCM = App.SettingsData.dDuctDiameterCM;

					currentReading.subReadings.Add(subReading);
					RaisePropertyChanged("iSubReadingCount");
					RaisePropertyChanged("sAddToLogButtonLabel");
				});
			}
		}

		public RelayCommand OnViewLogButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowSubReadingScreen();
				});
			}
		}

		private async Task ShowSubReadingScreen()
		{
			if (!bReportButtonEnabled) { return; }

            // The sub-readings page sends the reading back by its device type.
            currentReading.deviceType = App.SelectedDeviceType;
            await _navigationService.NavigateToAsync("ViewReportSubReadingsPage");
            // Sent after the navigation completes, so the sub-readings page is in place to receive
            // the reading.
            Messenger.Default.Send<NotificationMessage<ReadingModel>>(new NotificationMessage<ReadingModel>(currentReading, "ViewReportSubReadingsPage-View"));
		}

		public RelayCommand OnClearLogButtonClicked
		{
			get
			{
				return new RelayCommand(() =>
				{
					if (!bReportButtonEnabled) { return; }
					// Only the log is cleared. The running sums and sample count of a test in
					// progress are kept, so its averages are unaffected.
					currentReading.subReadings.Clear();
					RaisePropertyChanged("iSubReadingCount");
					RaisePropertyChanged("sAddToLogButtonLabel");
				});
			}
		}

		public RelayCommand OnStartTestButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await StartTest();
				});
			}
		}
		/// <summary>
		/// Only acts while Start is visible. On the live tab nothing happens. A multi-average test
		/// only switches the controls and hides the other tabs, because samples come from the Add
		/// To Average button. A timed test also starts sampling every 2000 ms, with the first
		/// sample one interval after Start.
		/// </summary>
		public async Task StartTest()
		{
			if (!bStartTestVisible)
			{
				return;
			}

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
			else if (App.SelectedReadingType == READINGTYPE.TIMEDAVERAGE)
			{
				if (bTimedAverageTestStarted == false)
				{
					bTimedAverageTestStarted = true;
					bStartTestVisible = false;
					bAddStopTestVisible = true;
					bReportExitTestVisible = false;
					UpdateTabbedPages(SP555ORSP565TESTTYPE.TIMEDAVERAGE);
					bStopAddReadingToAverageTimer = false;
					StartAddReadingToAverageTimer(iTimedAverageVolumeFlowMs);
					RaisePropertyChanged("sPauseContinueTestButtonLabel");
				}
			}
		}

		public RelayCommand OnPauseContinueTestButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await PauseContinueTest();
				});
			}
		}
		/// <summary>
		/// Pause only sets the flag, so the running timer ends on its next tick. Continue clears
		/// the flag and starts a new timer.
		/// </summary>
		public async Task PauseContinueTest()
		{

			if (!bAddStopTestVisible)
			{
				return;
			}
			
			if (!bStopAddReadingToAverageTimer)
            {
				bStopAddReadingToAverageTimer = true;
			}
            else
            {
				bStopAddReadingToAverageTimer = false;
				// Continue starts a fresh timer, which ends the old one on its next tick if Pause
				// came too soon for it to see the flag.
				StartAddReadingToAverageTimer(iTimedAverageVolumeFlowMs);
            }
			RaisePropertyChanged("sPauseContinueTestButtonLabel");
		}

		public RelayCommand OnStopTestButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await StopTest();
				});
			}
		}

		/// <summary>
		/// Sets the stop flag so the timed sampling ends on its next tick, and swaps the buttons to
		/// Report and Exit. The started flags stay true, so leaving the page still asks for
		/// confirmation.
		/// </summary>
		public async Task StopTest()
		{

			if (!bAddStopTestVisible)
			{
				return;
			}

			bStartTestVisible = false;
			bAddStopTestVisible = false;
			bReportExitTestVisible = true;

			bStopAddReadingToAverageTimer = true;

			RaisePropertyChanged("sPauseContinueTestButtonLabel");
		}


		public RelayCommand OnExitTestButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ExitTest();
				});
			}
		}

		/// <summary>
		/// Returns true when no test is running, or when the user confirms the cancel. Confirming
		/// clears the log, puts back all tabs and resets the averages. Returning false means the
		/// user chose to stay in the test.
		/// </summary>
		public async Task<bool> ExitTest()
		{

			if ((bMultiAverageTestStarted == true) || (bTimedAverageTestStarted == true))
			{
				if (await _userDialogs.ConfirmAsync($"Are you sure?", "Cancel Test", "Yes", "No"))
				{
					bMultiAverageTestStarted = false;
					bTimedAverageTestStarted = false;
					bStartTestVisible = true;
					bAddStopTestVisible = false;
					bReportExitTestVisible = false;

					bStopAddReadingToAverageTimer = true;
					RaisePropertyChanged("sPauseContinueTestButtonLabel");

					currentReading.subReadings.Clear();

					UpdateTabbedPages(SP555ORSP565TESTTYPE.NONE);
					InitialiseAverageScreenForNewTest();
					return true;
				}
				else
				{
					return false;
				}
			}
			return true;
		}


        /// <summary>
        /// Device.StartTimer keeps firing every interval until the callback returns false. Pausing
        /// or stopping only sets the flag, and the next tick ends the timer, as it ends one that a
        /// newer timer has replaced.
        /// </summary>
        private void StartAddReadingToAverageTimer(int timeoutmS)
		{
			// For example, timer 1 is running, then Pause and Continue happen within one interval.
			// Timer 2 starts, and timer 1's next tick sees 1 ≠ 2 and stops, so only one timer
			// keeps sampling.
			int iTimer = ++_iAddReadingToAverageTimer;
			Device.StartTimer(TimeSpan.FromMilliseconds(timeoutmS), () =>
			{
				if (bStopAddReadingToAverageTimer || iTimer != _iAddReadingToAverageTimer)
				{
					return false;
				}
				else
				{
					AddToAverage();
					return true;
				}
			});
		}

		/// <summary>
		/// The same AddToAverage is used by the timed ticks. Because it needs bAddStopTestVisible,
		/// manual adds only count during a test, and they still count while the timed test is
		/// paused.
		/// </summary>
		public RelayCommand OnAddToAverageButtonClicked
		{
			get
			{
				return new RelayCommand(() =>
				{
					AddToAverage();
				});
			}
		}

		/// <summary>
		/// Takes a snapshot of the current live values and duct settings and folds it into running
		/// averages. The first sample seeds the sum; later ones add to it and divide by the
		/// test's own sample count, not the points logged before it. Ignored unless a test is
		/// running, which is what bAddStopTestVisible signals.
		/// </summary>
		private void AddToAverage()
        {
			if (!bAddStopTestVisible)
			{
				return;
			}

			SubReadingModel subReading = new SubReadingModel();
			subReading.guidItemID = Guid.NewGuid();
			subReading.dtDateTimeReadingTaken = DateTime.Now;
			subReading.dVolumeFlowReadingCFM = _dVolumeFlowReadingCFM;
			subReading.dVelocityReadingMS = _dVelocityReadingMS;
			subReading.dTemperatureReadingDegsC = _dTemperatureReadingDegsC;
			subReading.enumDuctGeometry = App.SettingsData.enumDuctGeometry;
			subReading.enumDuctFlow = App.SettingsData.enumDuctFlow;
			subReading.dDuctWidthCM = App.SettingsData.dDuctWidthCM;
			subReading.dDuctHeightCM = App.SettingsData.dDuctHeightCM;
			subReading.dDuctDiameterCM = App.SettingsData.dDuctDiameterCM;

			// The count is the divisor, and it takes this sample in. For example, samples of 2.0
			// and 3.0 m/s give a sum of 5.0 and a count of 2, so the average is 2.5.
			currentReading.subReadings.Add(subReading);

			var iNumberOfManualReadings = ++_iAverageSampleCount;
			// An infinite average means this is the first sample since
			// InitialiseAverageScreenForNewTest, so the sum is seeded instead of added to.
			if (double.IsInfinity(_dAverageVolumeFlowReadingCFM))
			{
				_dRunningSumVolumeFlowReadingCFM = subReading.dVolumeFlowReadingCFM;
				_dAverageVolumeFlowReadingCFM = _dRunningSumVolumeFlowReadingCFM;
			}
			else
			{
				_dRunningSumVolumeFlowReadingCFM += subReading.dVolumeFlowReadingCFM;
				_dAverageVolumeFlowReadingCFM = (_dRunningSumVolumeFlowReadingCFM / iNumberOfManualReadings);
			}

			if (double.IsInfinity(_dAverageVelocityReadingMS))
			{
				_dRunningSumVelocityReadingMS = subReading.dVelocityReadingMS;
				_dAverageVelocityReadingMS = _dRunningSumVelocityReadingMS;
			}
			else
			{
				_dRunningSumVelocityReadingMS += subReading.dVelocityReadingMS;
				_dAverageVelocityReadingMS = (_dRunningSumVelocityReadingMS / iNumberOfManualReadings);
			}

			if (double.IsInfinity(_dAverageTemperatureReadingDegsC))
			{
				_dRunningSumTemperatureReadingDegsC = subReading.dTemperatureReadingDegsC;
				_dAverageTemperatureReadingDegsC = _dRunningSumTemperatureReadingDegsC;
			}
			else
			{
				_dRunningSumTemperatureReadingDegsC += subReading.dTemperatureReadingDegsC;
				_dAverageTemperatureReadingDegsC = (_dRunningSumTemperatureReadingDegsC / iNumberOfManualReadings);
			}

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
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowLiveReportScreen();
				});
			}
		}

		/// <summary>
		/// The live report is available whenever the device is ready. The average reports wait for
		/// Stop, which is when bReportExitTestVisible becomes true.
		/// </summary>
		private async Task ShowLiveReportScreen()
		{
			if (!bReportButtonEnabled) { return; }
			await ShowReportPage(App.SelectedReadingType);
		}

		public RelayCommand OnMultiAverageReportButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowMultiAverageReportScreen();
				});
			}
		}

		private async Task ShowMultiAverageReportScreen()
		{
			if (!bReportExitTestVisible)
			{
				return;
			}
			await ShowReportPage(App.SelectedReadingType);
		}

		public RelayCommand OnTimedAverageReportButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowTimedAverageReportScreen();
				});
			}
		}

		private async Task ShowTimedAverageReportScreen()
		{
			if (!bReportExitTestVisible)
			{
				return;
			}
			await ShowReportPage(App.SelectedReadingType);
		}

		/// <summary>
		/// Fills the reading according to its type. A live report takes its count from the log,
		/// while the average reports take the test's sample count and averages. Updates are stopped
		/// before the location lookup, so the stream stays halted while the report page is open.
		/// The string message handler in the constructor restarts it. An unknown type alerts and
		/// returns without stopping anything.
		/// </summary>
		private async Task ShowReportPage(READINGTYPE reportType)
		{
			_userDialogs.ShowLoading("Getting GPS Location");
			if (reportType == READINGTYPE.LIVEANEMOMETER)
			{
				currentReading.sSerialNumber = sSerialNumber;
				currentReading.sHardwareVersion = sHardwareVersion;
				currentReading.sFirmwareVersion = sFirmwareVersion;
				currentReading.dtDateTimeReadingTaken = DateTime.Now;
				currentReading.iSubReadingCount = currentReading.subReadings.Count;

				currentReading.enumDuctGeometry = App.SettingsData.enumDuctGeometry;
				currentReading.enumDuctFlow = App.SettingsData.enumDuctFlow;
				currentReading.dDuctWidthCM = App.SettingsData.dDuctWidthCM;
				currentReading.dDuctHeightCM = App.SettingsData.dDuctHeightCM;
				currentReading.dDuctDiameterCM = App.SettingsData.dDuctDiameterCM;
			}
			else if (reportType == READINGTYPE.MULTIAVERAGE)
			{
				currentReading.sSerialNumber = sSerialNumber;
				currentReading.sHardwareVersion = sHardwareVersion;
				currentReading.sFirmwareVersion = sFirmwareVersion;
				currentReading.dtDateTimeReadingTaken = DateTime.Now;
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
				currentReading.sSerialNumber = sSerialNumber;
				currentReading.sHardwareVersion = sHardwareVersion;
				currentReading.sFirmwareVersion = sFirmwareVersion;
				currentReading.dtDateTimeReadingTaken = DateTime.Now;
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

			// After this the device is no longer ready. The loading dialog stays up through the
			// location lookup and the navigation.
			await StopUpdatesAndTimersAsync();

			await currentReading.GetAndUpdateLocationData();

			currentReading.deviceType = App.SelectedDeviceType;
			currentReading.readingType = App.SelectedReadingType;
			currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;
			currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
			currentReading.sJobID = App.SelectedJobDetails.sJobID;
			// The reference ID is the reading type's description, the same text used for the tab
			// headings.
			currentReading.sReferenceID = App.SelectedReadingType.Description();

			await _navigationService.NavigateToAsync("ViewReportPage", true);
			Messenger.Default.Send<NotificationMessage<ReadingModel>>(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));
			_userDialogs.HideLoading();
		}

		/// <summary>
		/// The battery read follows the counter described at iReadBatteryEveryXRefreshPage. The
		/// velocity and temperature properties are raised before the volume flow ones, because the
		/// flow getter uses the values their getters parse.
		/// </summary>
		public async Task RefreshPage()
		{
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
			iBatteryRefreshPageCount++;
			if (iBatteryRefreshPageCount > iReadBatteryEveryXRefreshPage)
            {
				iBatteryRefreshPageCount = 0;
            }




			RaisePropertyChanged("sDateTime");
			RaisePropertyChanged("sBatteryPercentage");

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

		/// <summary>
		/// Swapping the SimpleIoc registration makes the next resolve build a new view model.
		/// Cleanup, from the MvvmLight base class, removes this instance's Messenger registrations,
		/// so the old instance stops reacting to device and reading messages.
		/// </summary>
		public override void OnPopAsync(Page page)
		{
			GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<SP565ReadingViewModel>();

			//Register again
			GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<SP565ReadingViewModel>();

			Cleanup();
		}
		#endregion
		#endregion
	}
}
