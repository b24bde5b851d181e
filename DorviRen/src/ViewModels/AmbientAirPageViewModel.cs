/*
 * Drives an ambient-air page that shows live CO2, CO, humidity and temperature readings from three
 * Bluetooth LE meters. Each meter is wrapped in its own BLEHelper, and all three share one static
 * semaphore. The constructor wires connection events and Messenger handlers; the
 * 'Initialise-AmbientAir' message adds the content page, resets all values, auto-connects enabled
 * meters that have a saved device ID, and starts a one-shot timer that re-arms itself every
 * second. Each tick calls RefreshPage, which parses the thermo-hygrometer text into fields and
 * then raises change notifications, so bound getters re-parse the CO2 and CO text and set alert
 * colours as a side effect. Double.NegativeInfinity marks a missing value and is shown as '----';
 * the report command copies enabled meters' values into currentReading, and the back button stops
 * the timer, disconnects and navigates back.
 */
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions.Contracts;
using Rg.Plugins.Popup.Services;
using System;
using System.Diagnostics;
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
	/// Whether each meter is enabled lives in App.SettingsData and is shared app-wide, while
	/// connection state lives in the three BLEHelper fields below; most display properties combine
	/// the two.
	/// </summary>
	public class AmbientAirPageViewModel : BaseViewModel
	{
		#region Public Fields
		/// <summary>
		/// Created by InitialiseTabbedPages and added to tabbedPages when 'Initialise-AmbientAir'
		/// arrives; tabbedPages must also be assigned before that message, since the handler
		/// dereferences it.
		/// </summary>
		public AmbientAirContentPage ambientAirContentPage;
		public TabbedPage tabbedPages;
		#endregion

		#region Private Fields
		private INavigationServiceOBDELIA _navigationService;
		private readonly IUserDialogs _userDialogs;
		/// <summary>
		/// Static, so this single-slot semaphore is shared by all three helpers here and by every
		/// instance of this view model; each helper receives this same object.
		/// </summary>
		private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);
		/// <summary>
		/// One helper per meter type: the display getters read CO2 text from the SP1000 helper, CO
		/// text from the SP700 helper and 'temperature,humidity' text from the SP597 helper.
		/// </summary>
		public BLEHelper m_SP1000BLE = new BLEHelper(DEVICETYPE.SP1000, ref semaphoreSlimBLE);
		public BLEHelper m_SP700BLE = new BLEHelper(DEVICETYPE.SP700, ref semaphoreSlimBLE);
		public BLEHelper m_SP597BLE = new BLEHelper(DEVICETYPE.SP597, ref semaphoreSlimBLE);
		/// <summary>
		/// Cleared when the page starts and filled by ShowAmbientAirCreateReportScreen just before
		/// it is handed to the report page.
		/// </summary>
		public ReadingModel currentReading = new ReadingModel();
		/// <summary>
		/// One-shot timer: created disarmed in the constructor, armed by StartPageRefreshTimer, and
		/// re-armed by its own callback only after the refresh has run, so the next tick is always
		/// scheduled from the end of the previous one.
		/// </summary>
		private Timer pageRefreshTimer;
		/// <summary>
		/// Delay in milliseconds between the end of one refresh and the next tick.
		/// </summary>
		int _pageRefreshmS = 1000;
		/// <summary>
		/// Checked inside the callback on the main thread; a callback already queued when
		/// StopPageRefreshTimer runs sees false and neither refreshes nor re-arms.
		/// </summary>
		bool _pageRefreshTimerRunning = true;
		/// <summary>
		/// These colours are plain auto-properties with no change notification of their own; the
		/// reading getters assign them, and RefreshPage raises their names after the matching
		/// reading names.
		/// </summary>
		public Color LiveCO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public Color MinCO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public Color MaxCO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public Color AverageCO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public Color LiveCOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public Color LiveAmbientCOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public Color MinAmbientCOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public Color MaxAmbientCOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public Color AverageAmbientCOBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public Color LiveHumidityBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public Color LiveTemperatureBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
		public string sOutofRangeText = "Out of Range";
		public string sTaptoConnectDevice = "Tap to connect device";
		/// <summary>
		/// Set by the sCOReadingPPMNoUnits getter whenever the SP700 text contains 'Initializing',
		/// and read by CheckForInitialisingPurge to show or close the purge alert.
		/// </summary>
		bool bCOInitialisingPurge;
		/// <summary>
		/// Held true only while the notifications that start an auto-connect are raised, which
		/// makes the matching title getter return the 'Auto Connecting' wording instead of
		/// 'Connection Lost'.
		/// </summary>
		public bool bSP1000InitialAutoConnect;
		public bool bSP700InitialAutoConnect;
		public bool bSP597InitialAutoConnect;
		#endregion

		#region Private Fields - Calculated
		/// <summary>
		/// NegativeInfinity is the 'no value' sentinel for every double below; display getters turn
		/// any infinity into '----', and the string fields cache the last text produced.
		/// </summary>
		double _dCO2ReadingPPM = Double.NegativeInfinity;
		string _sCO2ReadingPPMNoUnits = "----";
		string _sCO2ReadingPPM = "----";
		double _dTotalMinAmbientCO2ReadingPPM = Double.NegativeInfinity;
		double _dTotalMaxAmbientCO2ReadingPPM = Double.NegativeInfinity;
		double _dTotalAverageAmbientCO2ReadingPPM = Double.NegativeInfinity;
		double _dCOReadingPPM = Double.NegativeInfinity;
		string _sCOReadingPPMNoUnits = "----";
		string _sCOReadingPPM = "----";
		double _dTotalMinAmbientCOReadingPPM = Double.NegativeInfinity;
		double _dTotalMaxAmbientCOReadingPPM = Double.NegativeInfinity;
		double _dTotalAverageAmbientCOReadingPPM = Double.NegativeInfinity;
		double _dRelativeHumidityReadingPercentRH = Double.NegativeInfinity;
		string _sRelativeHumidityValueCurrentUnitsNoUnits = "----";
		string _sRelativeHumidityReadingCurrentUnits = "----";
		double _dDryBulbTemperatureReadingDegsC = Double.NegativeInfinity;
		string _sDryBulbTemperatureReadingCurrentUnitsNoUnits = "----";
		string _sDryBulbTemperatureReadingCurrentUnits = "----";
		double _dWetBulbTemperatureReadingDegsC = Double.NegativeInfinity;
		string _sWetBulbTemperatureReadingCurrentUnitsNoUnits = "----";
		string _sWetBulbTemperatureReadingCurrentUnits = "----";
		double _dDewPointTemperatureReadingDegsC = Double.NegativeInfinity;
		string _sDewPointTemperatureReadingCurrentUnitsNoUnits = "----";
		string _sDewPointTemperatureReadingCurrentUnits = "----";
		#endregion

		#region Constructor
		/// <summary>
		/// The Plugin.BLE adapter passed to the base is the one OnPopAsync later walks to
		/// disconnect devices. A null navigation service throws ArgumentNullException; userDialogs
		/// is not checked, so callers must supply one because the enable setters and commands call
		/// it.
		/// </summary>
		public AmbientAirPageViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base(Plugin.BLE.CrossBluetoothLE.Current.Adapter)
		{
			_navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
			_userDialogs = userDialogs;

			// Removing each handler before adding it keeps every handler attached at most once.
			m_SP1000BLE.ConnectedAndReady -= OnSP1000ConnectedAndReadyBLEHelper;
			m_SP1000BLE.ConnectedAndReady += OnSP1000ConnectedAndReadyBLEHelper;
			m_SP1000BLE.ConnectionError -= OnSP1000ConnectionErrorBLEHelper;
			m_SP1000BLE.ConnectionError += OnSP1000ConnectionErrorBLEHelper;
			m_SP1000BLE.ConnectionLost -= OnSP1000ConnectionLostBLEHelper;
			m_SP1000BLE.ConnectionLost += OnSP1000ConnectionLostBLEHelper;

			m_SP700BLE.ConnectedAndReady -= OnSP700ConnectedAndReadyBLEHelper;
			m_SP700BLE.ConnectedAndReady += OnSP700ConnectedAndReadyBLEHelper;
			m_SP700BLE.ConnectionError -= OnSP700ConnectionErrorBLEHelper;
			m_SP700BLE.ConnectionError += OnSP700ConnectionErrorBLEHelper;
			m_SP700BLE.ConnectionLost -= OnSP700ConnectionLostBLEHelper;
			m_SP700BLE.ConnectionLost += OnSP700ConnectionLostBLEHelper;

			m_SP597BLE.ConnectedAndReady -= OnSP597ConnectedAndReadyBLEHelper;
			m_SP597BLE.ConnectedAndReady += OnSP597ConnectedAndReadyBLEHelper;
			m_SP597BLE.ConnectionError -= OnSP597ConnectionErrorBLEHelper;
			m_SP597BLE.ConnectionError += OnSP597ConnectionErrorBLEHelper;
			m_SP597BLE.ConnectionLost -= OnSP597ConnectionLostBLEHelper;
			m_SP597BLE.ConnectionLost += OnSP597ConnectionLostBLEHelper;

			// Due time and period are both Infinite, so the timer stays idle until
			// StartPageRefreshTimer arms it.
			pageRefreshTimer = new Timer(PageRefreshTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

			// These tags are the value the connect commands store in
			// SelectableScanPageVM.sCalledFromViewModel with '-Connect' appended; the content is
			// the chosen device, which the matching helper connects to. Any other tag is ignored.
			Messenger.Default.Register<NotificationMessage<DeviceListItemModel>>(this, (message) =>
			{
				if (message.Notification == "RefrigerationPageViewModel-m_SP1000BLE-Connect")
				{
					m_SP1000BLE.ConnectToDevice(message.Content);
				}
				else if (message.Notification == "RefrigerationPageViewModel-m_SP700BLE-Connect")
				{
					m_SP700BLE.ConnectToDevice(message.Content);
				}
				else if (message.Notification == "RefrigerationPageViewModel-m_SP597BLE-Connect")
				{
					m_SP597BLE.ConnectToDevice(message.Content);
				}
			});

			// Plain string messages: one starts the page, the other clears the pending reading
			// only while a report for ambient air is the current selection.
			Messenger.Default.Register<string>(this, (message) =>
			{
				if (message == "Initialise-AmbientAir")
				{
					// Order matters: ClearDataReadyForStart stops the refresh timer as its last
					// step, so StartPageRefreshTimer must come after it for updates to run.
					sPageTitle = READINGTYPE.AMBIENTAIR.Description();
					tabbedPages.Children.Add(ambientAirContentPage);
					ClearDataReadyForStart();
					StartPageRefreshTimer();
				}
				// Checked independently of the first message, and both App selections must match,
				// so a pending reading of another type is left alone.
				if (App.SelectedDeviceType == DEVICETYPE.REPORT && App.SelectedReadingType == READINGTYPE.AMBIENTAIR && message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
				{
					currentReading.ClearDetails();
				}
			});
		}
		#endregion

		#region Public Properties - Settings data
		public SettingsModel SettingsData
		{
			get
			{
				return App.SettingsData;
			}
		}
		#endregion

		#region Public Properties - General
		/// <summary>
		/// The getter reads .Value, so the setting must already hold a value. The setter acts only
		/// on a real change: it stores the flag, then either starts an auto-connect to the last
		/// used SP1000 or tears its connection down, and finally refreshes every layout property.
		/// </summary>
		public bool bAmbientAirSP1000Enabled
		{
			get
			{
				return App.SettingsData.bAmbientAirSP1000Enabled.Value;
			}
			set
			{
				if (App.SettingsData.bAmbientAirSP1000Enabled != value)
				{
					App.SettingsData.bAmbientAirSP1000Enabled = value;

					RaisePropertyChanged(nameof(bAmbientAirSP1000Enabled));

					// Auto-connect needs Bluetooth on, the meter enabled and a saved device ID.
					// The else branch runs on disable and also on enable while Bluetooth is off;
					// enabling with no saved ID does nothing here, and UpdateScreenLayout then
					// shows the manual button when auto-reconnect is off.
					if (m_SP1000BLE.bIsBTTurnedOn && App.SettingsData.bAmbientAirSP1000Enabled == true)
					{
						if (!Equals(App.SettingsData.guidLastUsedAmbientAirSP1000ID, Guid.Empty))
						{
							m_SP1000BLE.bAutoReconnectEnabled = true;
							// The flag is true only while these notifications are raised, so
							// bindings read the 'Auto Connecting' title; later title refreshes,
							// such as on connection loss, see it reset and read 'Connection Lost'.
							bSP1000InitialAutoConnect = true;
							RaisePropertyChanged(nameof(sSP1000ConnectionLostAutoReconnectingTitle));
							RaisePropertyChanged(nameof(bSP1000ShowAutoConnecting));
							RaisePropertyChanged(nameof(bSP1000ShowManualConnect));

							bSP1000InitialAutoConnect = false;

							// Not awaited: the setter returns while the connection is still being
							// made, and the ConnectedAndReady handler updates the view when the
							// helper raises it.
							m_SP1000BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedAmbientAirSP1000ID, App.SettingsData.sLastUsedAmbientAirSP1000SN);
						}
					}
					else
					{
						_userDialogs.ShowLoading("Please wait");
						// Cancelling the reconnect token and clearing bAutoReconnectEnabled come
						// first, so bSP1000ShowAutoConnecting is already false when
						// UpdateScreenLayout raises it.
						if (m_SP1000BLE.cancellationTokenAttemptReconnect != null)
						{
							m_SP1000BLE.cancellationTokenAttemptReconnect.Cancel();
						}
						m_SP1000BLE.bAutoReconnectEnabled = false;
						// The disconnect is not awaited, so HideLoading runs as soon as it has
						// started.
						m_SP1000BLE.DisconnectAndStopUpdatesAndTimersAsync();
						_userDialogs.HideLoading();
					}
					UpdateScreenLayout();
				}
			}
		}

		/// <summary>
		/// Same flow as bAmbientAirSP1000Enabled, using the SP700 helper and its saved ID and
		/// serial.
		/// </summary>
		public bool bAmbientAirSP700Enabled
		{
			get
			{
				return App.SettingsData.bAmbientAirSP700Enabled.Value;
			}
			set
			{
				if (App.SettingsData.bAmbientAirSP700Enabled != value)
				{
					App.SettingsData.bAmbientAirSP700Enabled = value;

					RaisePropertyChanged(nameof(bAmbientAirSP700Enabled));

					if (m_SP700BLE.bIsBTTurnedOn && App.SettingsData.bAmbientAirSP700Enabled == true)
					{
						if (!Equals(App.SettingsData.guidLastUsedAmbientAirSP700ID, Guid.Empty))
						{
							m_SP700BLE.bAutoReconnectEnabled = true;
							bSP700InitialAutoConnect = true;
							RaisePropertyChanged(nameof(sSP700ConnectionLostAutoReconnectingTitle));
							RaisePropertyChanged(nameof(bSP700ShowAutoConnecting));
							RaisePropertyChanged(nameof(bSP700ShowManualConnect));

							bSP700InitialAutoConnect = false;

							m_SP700BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedAmbientAirSP700ID, App.SettingsData.sLastUsedAmbientAirSP700SN);
						}
					}
					else
					{
						_userDialogs.ShowLoading("Please wait");
						if (m_SP700BLE.cancellationTokenAttemptReconnect != null)
						{
							m_SP700BLE.cancellationTokenAttemptReconnect.Cancel();
						}
						m_SP700BLE.bAutoReconnectEnabled = false;
						m_SP700BLE.DisconnectAndStopUpdatesAndTimersAsync();
						_userDialogs.HideLoading();
					}
					UpdateScreenLayout();
				}
			}
		}

		/// <summary>
		/// Same flow as bAmbientAirSP1000Enabled, using the SP597 helper and its saved ID and
		/// serial.
		/// </summary>
		public bool bAmbientAirSP597Enabled
		{
			get
			{
				return App.SettingsData.bAmbientAirSP597Enabled.Value;
			}
			set
			{
				if (App.SettingsData.bAmbientAirSP597Enabled != value)
				{
					App.SettingsData.bAmbientAirSP597Enabled = value;

					RaisePropertyChanged(nameof(bAmbientAirSP597Enabled));

					if (m_SP597BLE.bIsBTTurnedOn && App.SettingsData.bAmbientAirSP597Enabled == true)
					{
						if (!Equals(App.SettingsData.guidLastUsedAmbientAirSP597ID, Guid.Empty))
						{
							m_SP597BLE.bAutoReconnectEnabled = true;
							bSP597InitialAutoConnect = true;
							RaisePropertyChanged(nameof(sSP597ConnectionLostAutoReconnectingTitle));
							RaisePropertyChanged(nameof(bSP597ShowAutoConnecting));
							RaisePropertyChanged(nameof(bSP597ShowManualConnect));

							bSP597InitialAutoConnect = false;

							m_SP597BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedAmbientAirSP597ID, App.SettingsData.sLastUsedAmbientAirSP597SN);
						}
					}
					else
					{
						_userDialogs.ShowLoading("Please wait");
						if (m_SP597BLE.cancellationTokenAttemptReconnect != null)
						{
							m_SP597BLE.cancellationTokenAttemptReconnect.Cancel();
						}
						m_SP597BLE.bAutoReconnectEnabled = false;
						m_SP597BLE.DisconnectAndStopUpdatesAndTimersAsync();
						_userDialogs.HideLoading();
					}
					UpdateScreenLayout();
				}
			}
		}

		/// <summary>
		/// Raises every property derived from the enabled flags and connection states, so the
		/// layout combinations, row height, connect panels and report button are re-read together;
		/// the three enable setters call it after each change.
		/// </summary>
		public void UpdateScreenLayout()
		{
			//Gridlength and color updates
			//---
			RaisePropertyChanged(nameof(bNoDevicesEnabled));
			RaisePropertyChanged(nameof(bAllDevicesEnabled));
			RaisePropertyChanged(nameof(bSP1000OnlyEnabled));
			RaisePropertyChanged(nameof(bSP700OnlyEnabled));
			RaisePropertyChanged(nameof(bSP597OnlyEnabled));
			RaisePropertyChanged(nameof(bSP1000AndSP700OnlyEnabled));
			RaisePropertyChanged(nameof(bSP1000AndSP597OnlyEnabled));
			RaisePropertyChanged(nameof(bSP700AndSP597OnlyEnabled));
			RaisePropertyChanged(nameof(rowHeightBottomDevice));

			RaisePropertyChanged(nameof(bSP1000Connected));
			RaisePropertyChanged(nameof(bSP1000ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP1000ShowManualConnect));
			RaisePropertyChanged(nameof(bSP700Connected));
			RaisePropertyChanged(nameof(bSP700ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP700ShowManualConnect));
			RaisePropertyChanged(nameof(bSP597Connected));
			RaisePropertyChanged(nameof(bSP597ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP597ShowManualConnect));
			RaisePropertyChanged(nameof(bReportButtonEnabled));
			//---
		}

		/// <summary>
		/// With the seven properties below, this splits the three enabled flags into all eight
		/// combinations; exactly one of the eight is true at any time, which lets the view show one
		/// layout per combination.
		/// </summary>
		public bool bNoDevicesEnabled
		{
			get
			{
				return !bAmbientAirSP1000Enabled && !bAmbientAirSP700Enabled && !bAmbientAirSP597Enabled;
			}
		}

		//Single device enabled properties
		//---
		public bool bSP1000OnlyEnabled
		{
			get
			{
				return bAmbientAirSP1000Enabled && !bAmbientAirSP700Enabled && !bAmbientAirSP597Enabled;
			}
		}
		public bool bSP700OnlyEnabled
		{
			get
			{
				return !bAmbientAirSP1000Enabled && bAmbientAirSP700Enabled && !bAmbientAirSP597Enabled;
			}
		}
		public bool bSP597OnlyEnabled
		{
			get
			{
				return !bAmbientAirSP1000Enabled && !bAmbientAirSP700Enabled && bAmbientAirSP597Enabled;
			}
		}
		//---

		//Two device enabled properties
		//---
		public bool bSP1000AndSP700OnlyEnabled
		{
			get
			{
				return bAmbientAirSP1000Enabled && bAmbientAirSP700Enabled && !bAmbientAirSP597Enabled;
			}
		}
		public bool bSP1000AndSP597OnlyEnabled
		{
			get
			{
				return bAmbientAirSP1000Enabled && !bAmbientAirSP700Enabled && bAmbientAirSP597Enabled;
			}
		}
		public bool bSP700AndSP597OnlyEnabled
		{
			get
			{
				return !bAmbientAirSP1000Enabled && bAmbientAirSP700Enabled && bAmbientAirSP597Enabled;
			}
		}
		//---

		//Three device enabled properties
		//---
		public bool bAllDevicesEnabled
		{
			get
			{
				return bAmbientAirSP1000Enabled && bAmbientAirSP700Enabled && bAmbientAirSP597Enabled;
			}
		}
		//---

		public GridLength rowHeightBottomDevice
		{
			get
			{
				// Star sizes are relative, so an enabled SP597 row at 1.5 star gets half as much
				// space again as a 1-star row.
				if (bAmbientAirSP597Enabled)
					return new GridLength(1.5, GridUnitType.Star);

				return new GridLength(1, GridUnitType.Star);
			}
		}

		public Color clrTabbedPageSelectedTabColor
		{
			get
			{
				// Black on iOS, white on every other platform.
				if (Device.RuntimePlatform == "iOS")
				{
					return Color.Black;
				}

				return Color.White;
			}
		}

		public Color clrSegmentedControlSelectedTextColor
		{
			get
			{
				if (Device.RuntimePlatform == "iOS")
				{
					return Color.Black;
				}

				return Color.White;
			}
		}

		public string sPageTitle { get; set; }

		public string sCreateReportButtonLabel
		{
			get
			{
				return "Create Report";
			}
		}

		public string sZero
		{
			get
			{
				return "Zero";
			}
		}

		public string sAutoConnectingTitle
		{
			get
			{
				return "Auto Connecting:\r\n";
			}
		}

		public string sConnectionLostAutoReconnectingTitle
		{
			get
			{
				return "Connection Lost\r\nAuto Reconnecting:\r\n";
			}
		}

		public string sClickToCancelTitle
		{
			get
			{
				return "Click to Cancel";
			}
		}

		/// <summary>
		/// Built from the saved serial, so it names the last connected SP1000 even while
		/// disconnected; with serial 'X' and the initial flag set it reads 'Auto Connecting:\r\n
		/// SP1000:X...'.
		/// </summary>
		public string sSP1000ConnectionLostAutoReconnectingTitle
		{
			get
			{
				if (bSP1000InitialAutoConnect)
				{
					return sAutoConnectingTitle + " SP1000:" + App.SettingsData.sLastUsedAmbientAirSP1000SN + "...";
				}
				return sConnectionLostAutoReconnectingTitle + " SP1000:" + App.SettingsData.sLastUsedAmbientAirSP1000SN + "...";
			}
		}

		public string sSP700ConnectionLostAutoReconnectingTitle
		{
			get
			{
				if (bSP700InitialAutoConnect)
				{
					return sAutoConnectingTitle + " SP700:" + App.SettingsData.sLastUsedAmbientAirSP700SN + "...";
				}
				return sConnectionLostAutoReconnectingTitle + " SP700:" + App.SettingsData.sLastUsedAmbientAirSP700SN + "...";
			}
		}

		public string sSP597ConnectionLostAutoReconnectingTitle
		{
			get
			{
				if (bSP597InitialAutoConnect)
				{
					return sAutoConnectingTitle + " SP597:" + App.SettingsData.sLastUsedAmbientAirSP597SN + "...";
				}
				return sConnectionLostAutoReconnectingTitle + " SP597:" + App.SettingsData.sLastUsedAmbientAirSP597SN + "...";
			}
		}
		#endregion

		#region Public Properties - Headings and Titles
		public string sAmbientAirTabHeading
		{
			get
			{
				return READINGTYPE.AMBIENTAIR.Description();
			}
		}

		public string sCO2Title { get { return "Carbon Dioxide (CO2)"; } }
		public string sCO2MeterTitle { get { return "CO2 Ambient Air Monitor"; } }
		public string sCO2Units { get { return "PPM"; } }
		public string sCOTitle { get { return "Carbon Monoxide (CO)"; } }
		public string sCOMeterTitle { get { return "CO Ambient Air Monitor"; } }
		public string sCOUnits { get { return "PPM"; } }
		public string sSP597Title { get { return "Thermo Hygrometer"; } }
		public string sSP597MeterTitle { get { return "Thermo Hygrometer"; } }
		public string sRelativeHumidityTitle { get { return "Humidity"; } }
		public string sDryBulbTemperatureTitle { get { return "Dry Bulb"; } }
		public string sWetBulbTemperatureTitle { get { return "Wet Bulb"; } }
		public string sDewPointTemperatureTitle { get { return "Dew Point"; } }
		public string sHumidityUnits { get { return App.SettingsData.sHumidityUnits; } }
		public string sTemperatureUnits { get { return App.SettingsData.sTemperatureUnits; } }
		#endregion

		#region Public Properties - Layout and Design
		/// <summary>
		/// Each get returns a new command. A tap steps iTemperatureUnits to the next enum value and
		/// wraps to DegC once the index reaches the number of enum names, then calls
		/// UpdateTemperatureUnits and refreshes the page so every temperature is re-converted from
		/// its stored °C value.
		/// </summary>
		public RelayCommand TemperatureReadingGridTapCommand
		{
			get
			{
				return new RelayCommand(() =>
				{
					int enumMax = Enum.GetNames(typeof(TEMPERATUREUNITS)).Length;
					App.SettingsData.iTemperatureUnits = App.SettingsData.iTemperatureUnits + 1;
					if ((int)App.SettingsData.iTemperatureUnits >= enumMax)
					{
						App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegC;
					}

					App.SettingsData.UpdateTemperatureUnits();

					RefreshPage();
				});
			}
		}

		/// <summary>
		/// True whenever another reading type is selected; on the ambient-air tab at least one
		/// meter must be connected and ready.
		/// </summary>
		public bool bReportButtonEnabled
		{
			get
			{
				if (App.SelectedReadingType != READINGTYPE.AMBIENTAIR || bSP1000Connected || bSP700Connected || bSP597Connected)
				{
					return true;
				}
				return false;
			}
		}

		public bool bSP1000Connected
		{
			get { return m_SP1000BLE.bConnectedAndReady; }
		}

		/// <summary>
		/// The auto-connecting and manual-connect panels never show together: both need the meter
		/// enabled and not ready, and they differ only on bAutoReconnectEnabled. A connected or
		/// disabled meter shows neither.
		/// </summary>
		public bool bSP1000ShowAutoConnecting
		{
			get { return bAmbientAirSP1000Enabled && !m_SP1000BLE.bConnectedAndReady && m_SP1000BLE.bAutoReconnectEnabled; }
		}

		public bool bSP1000ShowManualConnect
		{
			get { return bAmbientAirSP1000Enabled && !m_SP1000BLE.bConnectedAndReady && !m_SP1000BLE.bAutoReconnectEnabled; }
		}

		public bool bSP700Connected
		{
			get { return m_SP700BLE.bConnectedAndReady; }
		}

		public bool bSP700ShowAutoConnecting
		{
			get { return bAmbientAirSP700Enabled && !m_SP700BLE.bConnectedAndReady && m_SP700BLE.bAutoReconnectEnabled; }
		}

		public bool bSP700ShowManualConnect
		{
			get { return bAmbientAirSP700Enabled && !m_SP700BLE.bConnectedAndReady && !m_SP700BLE.bAutoReconnectEnabled; }
		}

		public bool bSP597Connected
		{
			get { return m_SP597BLE.bConnectedAndReady; }
		}

		public bool bSP597ShowAutoConnecting
		{
			get { return bAmbientAirSP597Enabled && !m_SP597BLE.bConnectedAndReady && m_SP597BLE.bAutoReconnectEnabled; }
		}

		public bool bSP597ShowManualConnect
		{
			get { return bAmbientAirSP597Enabled && !m_SP597BLE.bConnectedAndReady && !m_SP597BLE.bAutoReconnectEnabled; }
		}

		/// <summary>
		/// These are unscaled base sizes; each is passed through App.ScaleSize on every read.
		/// </summary>
		public int iTitleFontSize
		{
			get
			{
				return App.ScaleSize(20);
			}
		}
		public int iTitleFontMediumSize
		{
			get
			{
				return App.ScaleSize(16);
			}
		}
		public int iTitleFontSmallSize
		{
			get
			{
				return App.ScaleSize(12);
			}
		}
		public int iTitleFontXtraSmallSize
		{
			get
			{
				return App.ScaleSize(10);
			}
		}
		public int iSNBatteryFontSize
		{
			get
			{
				return App.ScaleSize(9);
			}
		}
		public int iSNBatteryFontSmallSize
		{
			get
			{
				return App.ScaleSize(7);
			}
		}
		public int iSmallReadingFontSize
		{
			get
			{
				return App.ScaleSize(15);
			}
		}
		public int iReadingFontSize
		{
			get
			{
				return App.ScaleSize(55);
			}
		}
		public int iReadingFontMediumSize
		{
			get
			{
				return App.ScaleSize(35);
			}
		}
		public int iReadingFontSmallSize
		{
			get
			{
				return App.ScaleSize(30);
			}
		}
		public int iReadingFontXtraSmallSize
		{
			get
			{
				return App.ScaleSize(25);
			}
		}
		public int iUnitsFontSize
		{
			get
			{
				return App.ScaleSize(20);
			}
		}
		public int iUnitsFontMediumSize
		{
			get
			{
				return App.ScaleSize(15);
			}
		}
		public int iUnitsFontSmallSize
		{
			get
			{
				return App.ScaleSize(12);
			}
		}
		public int iUnitsFontXtraSmallSize
		{
			get
			{
				return App.ScaleSize(10);
			}
		}
		public int iLabelFontSize
		{
			get
			{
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
		public int iPickerLabelFontSize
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
		public Color pickerTitleColor
		{
			get
			{
				return AppResources.OBDELIAThemeColor();
			}
		}
		/// <summary>
		/// iOS takes the TPI padding resource, every other platform the Android one.
		/// </summary>
		public Thickness paddingMainGrid
		{
			get
			{
				if (Device.RuntimePlatform == "iOS")
				{
					return AppResources.TPIiOSMainGridPadding();
				}
				return AppResources.OBDELIAAndroidMainGridPadding();
			}
		}

		/// <summary>
		/// No extra gap below buttons on iOS; other platforms get a scaled 10.
		/// </summary>
		public int iBelowButtonPadding
		{
			get
			{
				if (Device.RuntimePlatform == "iOS")
				{
					return 0;
				}
				return App.ScaleSize(10);
			}
		}
		#endregion

		#region Public Properties - Displayed info
		/// <summary>
		/// Serial and battery texts stay empty until the helper reports connected and ready, so
		/// nothing shows while the meter is disconnected.
		/// </summary>
		public string sSP1000BLESerialNumberValue
		{
			get
			{
				if (!m_SP1000BLE.bConnectedAndReady)
				{
					return "";
				}

				return "SP1000: " + m_SP1000BLE.sSerialNumber;
			}
		}
		public string sSP1000BLEBatteryValue
		{
			get
			{
				if (!m_SP1000BLE.bConnectedAndReady)
				{
					return "";
				}

				return "Battery: " + m_SP1000BLE.sBatteryPercentage;
			}
		}
		/// <summary>
		/// A getter with side effects: it parses the SP1000 text with invariant culture into
		/// _dCO2ReadingPPM, caches the rounded text and sets LiveCO2BackgroundColor. Text that is
		/// not a number gives NegativeInfinity, '----' and the default colour.
		/// </summary>
		public string sCO2ReadingPPMNoUnits
		{
			get
			{
				if (!Double.TryParse(m_SP1000BLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dCO2ReadingPPM))
				{
					//Value is not a double...
					_dCO2ReadingPPM = Double.NegativeInfinity;
					_sCO2ReadingPPMNoUnits = "----";
					LiveCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				else
				{
				// F0 rounds to a whole number, so a reading of '412.6' shows as '413'.
				_sCO2ReadingPPMNoUnits = String.Format("{0:F0}", _dCO2ReadingPPM);
				// CO2 alert colours apply only in the UK. Orange covers [warning, critical)
				// and red covers critical and above.
				if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && _dCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
				{
					LiveCO2BackgroundColor = Color.Red;
				}
				else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && _dCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && _dCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
				{
					LiveCO2BackgroundColor = Color.Orange;
				}
				else
				{
					LiveCO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				}
				return _sCO2ReadingPPMNoUnits;
			}
		}
		/// <summary>
		/// Calls the NoUnits getter first, which refreshes _dCO2ReadingPPM and the colour, then
		/// formats that double with ' PPM'; '----' passes through without units.
		/// </summary>
		public string sCO2ReadingPPM
		{
			get
			{
				_sCO2ReadingPPM = sCO2ReadingPPMNoUnits;
				if (_sCO2ReadingPPM != "----")
				{
					_sCO2ReadingPPM = String.Format("{0:F0} PPM", _dCO2ReadingPPM);
				}
				return _sCO2ReadingPPM;
			}
		}

		public string sSP700BLESerialNumberValue
		{
			get
			{
				if (!m_SP700BLE.bConnectedAndReady)
				{
					return "";
				}

				return "SP700: " + m_SP700BLE.sSerialNumber;
			}
		}
		public string sSP700BLEBatteryValue
		{
			get
			{
				if (!m_SP700BLE.bConnectedAndReady)
				{
					return "";
				}

				return "Battery: " + m_SP700BLE.sBatteryPercentage;
			}
		}
		/// <summary>
		/// Parses the SP700 text like the CO2 getter and also sets bCOInitialisingPurge from it.
		/// Contains is called on the helper's text, so that text must not be null. If the purge
		/// text does not parse, CO shows '----' and both colours return to default.
		/// </summary>
		public string sCOReadingPPMNoUnits
		{
			get
			{
				if (m_SP700BLE.sCharacteristicReading.Contains("Initializing"))
				{
					bCOInitialisingPurge = true;
				}
				else
				{
					bCOInitialisingPurge = false;
				}

				if (!Double.TryParse(m_SP700BLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dCOReadingPPM))
				{
					//Value is not a double...
					_dCOReadingPPM = Double.NegativeInfinity;
					_sCOReadingPPMNoUnits = "----";
					LiveCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
					LiveAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				else
				{
					_sCOReadingPPMNoUnits = String.Format("{0:F0}", _dCOReadingPPM);
					// Red is checked first so it wins over orange. The high level applies at every
					// location, while the fixed 350 PPM orange band applies only in the UK.
					if (_dCOReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM) //High level occotioned by confined spaces
					{
						LiveCOBackgroundColor = Color.Red;
					}
					else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && _dCOReadingPPM >= 350)
					{
						LiveCOBackgroundColor = Color.Orange;
					}
					else
					{
						LiveCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
					}
					if (_dCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM) //Localised General Ambient Air above normal range (CO can be lethal)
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
		/// <summary>
		/// Formats the cached text rather than the double; that text is already rounded, so the
		/// result is the same digits followed by ' PPM'.
		/// </summary>
		public string sCOReadingPPM
		{
			get
			{
				_sCOReadingPPM = sCOReadingPPMNoUnits;
				if (_sCOReadingPPM != "----")
				{
					_sCOReadingPPM = String.Format("{0:F0} PPM", _sCOReadingPPM);
				}
				return _sCOReadingPPM;
			}
		}

		public string sSP597BLESerialNumberValue
		{
			get
			{
				if (!m_SP597BLE.bConnectedAndReady)
				{
					return "";
				}

				return "SP597: " + m_SP597BLE.sSerialNumber;
			}
		}
		public string sSP597BLEBatteryValue
		{
			get
			{
				if (!m_SP597BLE.bConnectedAndReady)
				{
					return "";
				}

				return "Battery: " + m_SP597BLE.sBatteryPercentage;
			}
		}
		/// <summary>
		/// Only formats the value already parsed by GetSP597DataAndCalcualteOtheValues and does not
		/// read the helper. One decimal place, so 45.27 shows '45.3'; the colour is always the
		/// default.
		/// </summary>
		public string sRelativeHumidityReadingCurrentUnitsNoUnits
		{
			get
			{
				if (Double.IsInfinity(_dRelativeHumidityReadingPercentRH))
				{
					_dRelativeHumidityReadingPercentRH = Double.NegativeInfinity;
					_sRelativeHumidityValueCurrentUnitsNoUnits = "----";
					LiveHumidityBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				else
				{
					_sRelativeHumidityValueCurrentUnitsNoUnits = String.Format("{0:F1}", _dRelativeHumidityReadingPercentRH);
					LiveHumidityBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}

				return _sRelativeHumidityValueCurrentUnitsNoUnits;
			}
		}
		/// <summary>
		/// Rebuilds the text from the double instead of reusing the NoUnits text, then appends the
		/// humidity unit text from settings.
		/// </summary>
		public string sRelativeHumidityReadingCurrentUnits
		{
			get
			{
				_sRelativeHumidityReadingCurrentUnits = sRelativeHumidityReadingCurrentUnitsNoUnits;
				if (_sRelativeHumidityReadingCurrentUnits != "----")
				{
					_sRelativeHumidityReadingCurrentUnits = String.Format("{0:F1}", _dRelativeHumidityReadingPercentRH);
					_sRelativeHumidityReadingCurrentUnits = _sRelativeHumidityReadingCurrentUnits + " " + sHumidityUnits;
				}
				return _sRelativeHumidityReadingCurrentUnits;
			}
		}
		/// <summary>
		/// The value is stored in °C and converted through SettingsData on every read, so a unit
		/// change from the tap command appears on the next refresh without re-reading the meter.
		/// </summary>
		public string sDryBulbTemperatureReadingCurrentUnitsNoUnits
		{
			get
			{
				if (Double.IsInfinity(_dDryBulbTemperatureReadingDegsC))
				{
					_dDryBulbTemperatureReadingDegsC = Double.NegativeInfinity;
					_sDryBulbTemperatureReadingCurrentUnitsNoUnits = "----";
					LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				else
				{
					_sDryBulbTemperatureReadingCurrentUnitsNoUnits = String.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dDryBulbTemperatureReadingDegsC));
					LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
				}
				return _sDryBulbTemperatureReadingCurrentUnitsNoUnits;
			}
		}
		public string sDryBulbTemperatureReadingCurrentUnits
		{
			get
			{
				_sDryBulbTemperatureReadingCurrentUnits = sDryBulbTemperatureReadingCurrentUnitsNoUnits;
				if (_sDryBulbTemperatureReadingCurrentUnits != "----")
				{
					_sDryBulbTemperatureReadingCurrentUnits = String.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dDryBulbTemperatureReadingDegsC));
					_sDryBulbTemperatureReadingCurrentUnits = _sDryBulbTemperatureReadingCurrentUnits + " " + sTemperatureUnits;
				}
				return _sDryBulbTemperatureReadingCurrentUnits;
			}
		}
		/// <summary>
		/// Same pattern as dry bulb, but sets no background colour.
		/// </summary>
		public string sWetBulbTemperatureReadingCurrentUnitsNoUnits
		{
			get
			{
				if (Double.IsInfinity(_dWetBulbTemperatureReadingDegsC))
				{
					_dWetBulbTemperatureReadingDegsC = Double.NegativeInfinity;
					_sWetBulbTemperatureReadingCurrentUnitsNoUnits = "----";
				}
				else
				{
					_sWetBulbTemperatureReadingCurrentUnitsNoUnits = String.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dWetBulbTemperatureReadingDegsC));
				}

				return _sWetBulbTemperatureReadingCurrentUnitsNoUnits;
			}
		}
		public string sWetBulbTemperatureReadingCurrentUnits
		{
			get
			{
				_sWetBulbTemperatureReadingCurrentUnits = sWetBulbTemperatureReadingCurrentUnitsNoUnits;
				if (_sWetBulbTemperatureReadingCurrentUnits != "----")
				{
					_sWetBulbTemperatureReadingCurrentUnits = String.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dWetBulbTemperatureReadingDegsC));
					_sWetBulbTemperatureReadingCurrentUnits = _sWetBulbTemperatureReadingCurrentUnits + " " + sTemperatureUnits;
				}
				return _sWetBulbTemperatureReadingCurrentUnits;
			}
		}
		/// <summary>
		/// Same pattern as wet bulb, converted from °C to the chosen unit on every read.
		/// </summary>
		public string sDewPointTemperatureReadingCurrentUnitsNoUnits
		{
			get
			{
				if (Double.IsInfinity(_dDewPointTemperatureReadingDegsC))
				{
					_dDewPointTemperatureReadingDegsC = Double.NegativeInfinity;
					_sDewPointTemperatureReadingCurrentUnitsNoUnits = "----";
				}
				else
				{
					_sDewPointTemperatureReadingCurrentUnitsNoUnits = String.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dDewPointTemperatureReadingDegsC));
				}
				return _sDewPointTemperatureReadingCurrentUnitsNoUnits;
			}
		}
		public string sDewPointTemperatureReadingCurrentUnits
		{
			get
			{
				_sDewPointTemperatureReadingCurrentUnits = sDewPointTemperatureReadingCurrentUnitsNoUnits;
				if (_sDewPointTemperatureReadingCurrentUnits != "----")
				{
					_sDewPointTemperatureReadingCurrentUnits = String.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dDewPointTemperatureReadingDegsC));
					_sDewPointTemperatureReadingCurrentUnits = _sDewPointTemperatureReadingCurrentUnits + " " + sTemperatureUnits;
				}
				return _sDewPointTemperatureReadingCurrentUnits;
			}
		}
		#endregion

		#region Public Methods
		#region Standard Overrides
		/// <summary>
		/// Detaches this instance from all three helpers, replaces its container registration,
		/// calls Cleanup, and starts a disconnect for every device the adapter lists as connected;
		/// those disconnects are not awaited.
		/// </summary>
		public override void OnPopAsync(Page page)
		{
			m_SP1000BLE.UnsubscribeBLEEvents();
			m_SP1000BLE.ConnectedAndReady -= OnSP1000ConnectedAndReadyBLEHelper;
			m_SP1000BLE.ConnectionError -= OnSP1000ConnectionErrorBLEHelper;
			m_SP1000BLE.ConnectionLost -= OnSP1000ConnectionLostBLEHelper;

			m_SP700BLE.UnsubscribeBLEEvents();
			m_SP700BLE.ConnectedAndReady -= OnSP700ConnectedAndReadyBLEHelper;
			m_SP700BLE.ConnectionError -= OnSP700ConnectionErrorBLEHelper;
			m_SP700BLE.ConnectionLost -= OnSP700ConnectionLostBLEHelper;

			m_SP597BLE.UnsubscribeBLEEvents();
			m_SP597BLE.ConnectedAndReady -= OnSP597ConnectedAndReadyBLEHelper;
			m_SP597BLE.ConnectionError -= OnSP597ConnectionErrorBLEHelper;
			m_SP597BLE.ConnectionLost -= OnSP597ConnectionLostBLEHelper;

			// Unregister then Register drops the current instance from SimpleIoc, so a later
			// request builds a new view model with new helpers and a new timer.
			SimpleIoc.Default.Unregister<AmbientAirPageViewModel>();
			SimpleIoc.Default.Register<AmbientAirPageViewModel>();
			Cleanup();

			// Uses the adapter from the base class, so this disconnects every connected BLE device
			// it lists, not only the three meters.
			foreach (IDevice d in Adapter.ConnectedDevices)
			{
				Adapter.DisconnectDeviceAsync(d);
			}
		}
		#endregion

		#region Execute Functions
		/// <summary>
		/// Resets the pending reading, every sentinel value and the three helpers, then starts an
		/// auto-connect for each meter that has Bluetooth on, is enabled and has a saved device ID.
		/// It ends by stopping the refresh timer, so callers that want updates must start it
		/// afterwards.
		/// </summary>
		private void ClearDataReadyForStart()
		{
			currentReading.ClearDetails();
			_dCO2ReadingPPM = Double.NegativeInfinity;
			_dTotalMinAmbientCO2ReadingPPM = Double.NegativeInfinity;
			_dTotalMaxAmbientCO2ReadingPPM = Double.NegativeInfinity;
			_dTotalAverageAmbientCO2ReadingPPM = Double.NegativeInfinity;
			_dCOReadingPPM = Double.NegativeInfinity;
			_dTotalMinAmbientCOReadingPPM = Double.NegativeInfinity;
			_dTotalMaxAmbientCOReadingPPM = Double.NegativeInfinity;
			_dTotalAverageAmbientCOReadingPPM = Double.NegativeInfinity;
			_dRelativeHumidityReadingPercentRH = Double.NegativeInfinity;
			_dDryBulbTemperatureReadingDegsC = Double.NegativeInfinity;
			_dWetBulbTemperatureReadingDegsC = Double.NegativeInfinity;
			_dDewPointTemperatureReadingDegsC = Double.NegativeInfinity;
			bCOInitialisingPurge = false;

			m_SP1000BLE.Clear();
			m_SP700BLE.Clear();
			m_SP597BLE.Clear();
			if (m_SP1000BLE.bIsBTTurnedOn && bAmbientAirSP1000Enabled && !Equals(App.SettingsData.guidLastUsedAmbientAirSP1000ID, Guid.Empty))
			{
				m_SP1000BLE.bAutoReconnectEnabled = true;
				// Same flag pulse as in the enable setter: the title reads 'Auto Connecting' only
				// while these notifications are raised.
				bSP1000InitialAutoConnect = true;
				RaisePropertyChanged(nameof(sSP1000ConnectionLostAutoReconnectingTitle));
				RaisePropertyChanged(nameof(bSP1000ShowAutoConnecting));
				RaisePropertyChanged(nameof(bSP1000ShowManualConnect));
				bSP1000InitialAutoConnect = false;

				m_SP1000BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedAmbientAirSP1000ID, App.SettingsData.sLastUsedAmbientAirSP1000SN);
			}

			// SP700 and SP597 are checked independently with the same three conditions, so any
			// combination of meters can auto-connect at once.
			if (m_SP700BLE.bIsBTTurnedOn && bAmbientAirSP700Enabled && !Equals(App.SettingsData.guidLastUsedAmbientAirSP700ID, Guid.Empty))
			{
				m_SP700BLE.bAutoReconnectEnabled = true;
				bSP700InitialAutoConnect = true;
				RaisePropertyChanged(nameof(sSP700ConnectionLostAutoReconnectingTitle));
				RaisePropertyChanged(nameof(bSP700ShowAutoConnecting));
				RaisePropertyChanged(nameof(bSP700ShowManualConnect));
				bSP700InitialAutoConnect = false;

				m_SP700BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedAmbientAirSP700ID, App.SettingsData.sLastUsedAmbientAirSP700SN);
			}

			if (m_SP597BLE.bIsBTTurnedOn && bAmbientAirSP597Enabled && !Equals(App.SettingsData.guidLastUsedAmbientAirSP597ID, Guid.Empty))
			{
				m_SP597BLE.bAutoReconnectEnabled = true;
				bSP597InitialAutoConnect = true;
				RaisePropertyChanged(nameof(sSP597ConnectionLostAutoReconnectingTitle));
				RaisePropertyChanged(nameof(bSP597ShowAutoConnecting));
				RaisePropertyChanged(nameof(bSP597ShowManualConnect));
				bSP597InitialAutoConnect = false;

				m_SP597BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedAmbientAirSP597ID, App.SettingsData.sLastUsedAmbientAirSP597SN);
			}

			StopPageRefreshTimer();
		}

		/// <summary>
		/// Must run before 'Initialise-AmbientAir' arrives, since that handler adds this page to
		/// tabbedPages.
		/// </summary>
		public void InitialiseTabbedPages()
		{
			//Set up tabbed pages
			//---
			ambientAirContentPage = new AmbientAirContentPage();
			//---
		}

		/// <summary>
		/// Every tab change refreshes the page; only the ambient-air content page sets the selected
		/// reading type, which bReportButtonEnabled also reads.
		/// </summary>
		public override void OnCurrentTabbedPageChanged(Page currentPage)
		{
			if (currentPage is AmbientAirContentPage t)
			{
				App.SelectedReadingType = READINGTYPE.AMBIENTAIR;
			}
			RefreshPage();
		}

		private void StartPageRefreshTimer()
		{
			_pageRefreshTimerRunning = true;
			pageRefreshTimer.Change(0, Timeout.Infinite); //Start immediately as timer not set so wont be stopped by stop timer command
		}
		/// <summary>
		/// Clears the flag before disarming, so a callback already queued on the main thread does
		/// nothing.
		/// </summary>
		private void StopPageRefreshTimer()
		{
			_pageRefreshTimerRunning = false;
			pageRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
		}
		/// <summary>
		/// Runs on a timer thread and posts its work to the main thread, so RefreshPage and its
		/// property notifications run there. The timer is re-armed only after that refresh,
		/// _pageRefreshmS later.
		/// </summary>
		public void PageRefreshTimerCallback(object info)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				if (_pageRefreshTimerRunning) //Needed to stop false running after page is closed due to mulithreading issues.
				{
					RefreshPage();
					// Re-armed as a one-shot again, with the period left Infinite.
					pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
				}
			});
		}

		/// <summary>
		/// Parses the SP597 values first, because its getters only read fields. The CO2 and CO
		/// getters run when bindings re-read the names raised here; CheckForInitialisingPurge comes
		/// last so it sees the purge flag the CO getter has just set. Colour names follow their
		/// reading names, so bindings read the colour the reading getter has just assigned.
		/// </summary>
		public void RefreshPage()
		{
			GetSP597DataAndCalcualteOtheValues();
			
			//Label updates
			//---
			RaisePropertyChanged(nameof(sPageTitle));
			RaisePropertyChanged(nameof(sSP1000BLESerialNumberValue));
			RaisePropertyChanged(nameof(sSP1000BLEBatteryValue));
			RaisePropertyChanged(nameof(sCO2ReadingPPM));
			RaisePropertyChanged(nameof(sCO2ReadingPPMNoUnits));
			RaisePropertyChanged(nameof(LiveCO2BackgroundColor));

			RaisePropertyChanged(nameof(sSP700BLESerialNumberValue));
			RaisePropertyChanged(nameof(sSP700BLEBatteryValue));
			RaisePropertyChanged(nameof(sCOReadingPPM));
			RaisePropertyChanged(nameof(sCOReadingPPMNoUnits));
			RaisePropertyChanged(nameof(LiveCOBackgroundColor));
			RaisePropertyChanged(nameof(LiveAmbientCOBackgroundColor));

			RaisePropertyChanged(nameof(sSP597BLESerialNumberValue));
			RaisePropertyChanged(nameof(sSP597BLEBatteryValue));
			RaisePropertyChanged(nameof(sRelativeHumidityReadingCurrentUnitsNoUnits));
			RaisePropertyChanged(nameof(sHumidityUnits));
			RaisePropertyChanged(nameof(LiveHumidityBackgroundColor));
			RaisePropertyChanged(nameof(sDryBulbTemperatureReadingCurrentUnitsNoUnits));
			RaisePropertyChanged(nameof(LiveTemperatureBackgroundColor));
			RaisePropertyChanged(nameof(sWetBulbTemperatureReadingCurrentUnitsNoUnits));
			RaisePropertyChanged(nameof(sDewPointTemperatureReadingCurrentUnitsNoUnits));
			RaisePropertyChanged(nameof(sTemperatureUnits));

			RaisePropertyChanged(nameof(bReportButtonEnabled));

			CheckForInitialisingPurge();
		}

		/// <summary>
		/// Expects the SP597 text as 'temperature,humidity'; '21.5,45.0' gives 21.5 °C dry bulb and
		/// 45.0 %RH. Any other comma count leaves both strings empty, so both parses fail and every
		/// SP597 value becomes NegativeInfinity. Split is called on the helper's text, so that text
		/// must not be null.
		/// </summary>
		public void GetSP597DataAndCalcualteOtheValues()
		{
			string sDryBulbTemperatureCurrentUnits = "";
			string sRelativeHumidityCurrentUnits = "";
			//Process current characteristic reading
			string[] reading;
			reading = m_SP597BLE.sCharacteristicReading.Split(',');
			if (reading.Length != 2)
			{
				_dRelativeHumidityReadingPercentRH = Double.NegativeInfinity;
				_dDryBulbTemperatureReadingDegsC = Double.NegativeInfinity;
				_dWetBulbTemperatureReadingDegsC = Double.NegativeInfinity;
				_dDewPointTemperatureReadingDegsC = Double.NegativeInfinity;
			}
			else
			{
				sDryBulbTemperatureCurrentUnits = reading[0];
				sRelativeHumidityCurrentUnits = reading[1];
			}
			// A single field such as '21.5' also ends here with empty strings, so no partial value
			// is kept.
			if (!Double.TryParse(sRelativeHumidityCurrentUnits, NumberStyles.Float, CultureInfo.InvariantCulture, out _dRelativeHumidityReadingPercentRH))
			{
				_dRelativeHumidityReadingPercentRH = Double.NegativeInfinity;
			}
			if (!Double.TryParse(sDryBulbTemperatureCurrentUnits, NumberStyles.Float, CultureInfo.InvariantCulture, out _dDryBulbTemperatureReadingDegsC))
			{
				_dDryBulbTemperatureReadingDegsC = Double.NegativeInfinity;
			}
			// Wet bulb and dew point are calculated only when both inputs parsed; otherwise they
			// have no value either.
			if (!Double.IsInfinity(_dRelativeHumidityReadingPercentRH) && !Double.IsInfinity(_dDryBulbTemperatureReadingDegsC))
			{
				(double dWetBulbC, double dDewPointC, _) = GlobalHelper.CalculateWetDewAndEnthalpy(_dDryBulbTemperatureReadingDegsC, _dRelativeHumidityReadingPercentRH);
				// Both results stay in °C, like the dry bulb, and are converted only for display;
				// the helper's third result is discarded.
				_dWetBulbTemperatureReadingDegsC = dWetBulbC;
				_dDewPointTemperatureReadingDegsC = dDewPointC;
			}
			else
			{
				_dWetBulbTemperatureReadingDegsC = Double.NegativeInfinity;
				_dDewPointTemperatureReadingDegsC = Double.NegativeInfinity;
			}
		}

		public void CheckForInitialisingPurge()
		{
			//Check if any portamon is running an initial warmup, if it is, ensure the alert page is visible, and if it isn't and the alert page is visible because of it, hide it.
			if (bCOInitialisingPurge)
			{
				// bVisible is set before the popup is pushed, so the next one-second tick sees it
				// and does not push a second purge alert.
				if (!App.VMLocator.AlertPageVM.bVisible)
				{
					App.VMLocator.AlertPageVM.bVisible = true;

					AlertPage page = new AlertPage();

					App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.INITPURGE;
					App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sInitialisingPleaseWait);
					App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sJustDoingSomeBasicChecks);
					App.VMLocator.AlertPageVM.SetDuration(0);
					App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Green);
					App.VMLocator.AlertPageVM.SetTextColor(Color.White);

					Device.BeginInvokeOnMainThread(async () =>
					{
						await PopupNavigation.Instance.PushAsync(page);
					});
				}
			}
			else if (App.VMLocator.AlertPageVM.bVisible && App.VMLocator.AlertPageVM.enumAlertType == ALERTPAGETYPE.INITPURGE)
			{
				// Only an alert of type INITPURGE is closed, by message; any other visible alert
				// is left open.
				Messenger.Default.Send<string>("CloseAlertPage");
			}
		}
		#endregion
		#endregion

		#region Relay Commands
		/// <summary>
		/// Does nothing when already connected. On Android it first checks Bluetooth permissions
		/// and stops if they are not granted; otherwise it resets the scan page, tags it and shows
		/// only SP1000 devices. That tag plus '-Connect' must match the constructor's Messenger
		/// handler for the chosen device to reach m_SP1000BLE.
		/// </summary>
		public RelayCommand OnConnectSP1000ButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					if (!m_SP1000BLE.bConnectedAndReady)
					{
						if (Device.RuntimePlatform == Device.Android)
						{
							if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
							{
								return;
							}
						}

						//Move to selectable scanning page
						App.VMLocator.SelectableScanPageVM.Clear();
						App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "RefrigerationPageViewModel-m_SP1000BLE";
						App.VMLocator.SelectableScanPageVM.bShowSP1000 = true;
						await _navigationService.NavigateToAsync("SelectableScanPage");	
					}
				});
			}
		}

		/// <summary>
		/// Stops any pending reconnect and forgets the saved SP1000 ID and serial, so later enables
		/// and page starts skip the auto-connect and the view falls back to the manual connect
		/// button.
		/// </summary>
		public RelayCommand OnSP1000CancelAutoReconnectButtonClicked
		{
			get
			{
				return new RelayCommand(() =>
				{
					if (m_SP1000BLE.cancellationTokenAttemptReconnect != null)
					{
						m_SP1000BLE.cancellationTokenAttemptReconnect.Cancel();
					}
					App.SettingsData.guidLastUsedAmbientAirSP1000ID = Guid.Empty;
					App.SettingsData.sLastUsedAmbientAirSP1000SN = "";
					m_SP1000BLE.bAutoReconnectEnabled = false;
					RaisePropertyChanged(nameof(bSP1000ShowAutoConnecting));
					RaisePropertyChanged(nameof(bSP1000ShowManualConnect));
				});
			}
		}

		/// <summary>
		/// Saves the device just connected as the last used SP1000, which later auto-connects read,
		/// then refreshes the connection-dependent properties.
		/// </summary>
		private void OnSP1000ConnectedAndReadyBLEHelper(object sender, EventArgs e)
		{
			App.SettingsData.guidLastUsedAmbientAirSP1000ID = m_SP1000BLE._selectedDevice.Id;
			App.SettingsData.sLastUsedAmbientAirSP1000SN = m_SP1000BLE._selectedDevice.sSN;
			RaisePropertyChanged(nameof(bSP1000Connected));
			RaisePropertyChanged(nameof(bSP1000ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP1000ShowManualConnect));
			RaisePropertyChanged(nameof(bReportButtonEnabled));
		}

		/// <summary>
		/// Errors and lost connections refresh the same properties; the title reads 'Connection
		/// Lost' here because the initial auto-connect flag is already false.
		/// </summary>
		private void OnSP1000ConnectionErrorBLEHelper(object sender, EventArgs e)
		{
			RaisePropertyChanged(nameof(sSP1000ConnectionLostAutoReconnectingTitle));
			RaisePropertyChanged(nameof(bSP1000Connected));
			RaisePropertyChanged(nameof(bSP1000ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP1000ShowManualConnect));
			RaisePropertyChanged(nameof(bReportButtonEnabled));
		}

		private void OnSP1000ConnectionLostBLEHelper(object sender, EventArgs e)
		{
			RaisePropertyChanged(nameof(sSP1000ConnectionLostAutoReconnectingTitle));
			RaisePropertyChanged(nameof(bSP1000Connected));
			RaisePropertyChanged(nameof(bSP1000ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP1000ShowManualConnect));
			RaisePropertyChanged(nameof(bReportButtonEnabled));
		}

		/// <summary>
		/// Same flow as the SP1000 connect command, tagging the scan page for the SP700 and showing
		/// only SP700 devices.
		/// </summary>
		public RelayCommand OnConnectSP700ButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					if (!m_SP700BLE.bConnectedAndReady)
					{
						if (Device.RuntimePlatform == Device.Android)
						{
							if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
							{
								return;
							}
						}

						//Move to selectable scanning page
						App.VMLocator.SelectableScanPageVM.Clear();
						App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "RefrigerationPageViewModel-m_SP700BLE";
						App.VMLocator.SelectableScanPageVM.bShowSP700 = true;
						await _navigationService.NavigateToAsync("SelectableScanPage");
					}
				});
			}
		}

		/// <summary>
		/// Same as the SP1000 cancel command, forgetting the saved SP700 ID and serial.
		/// </summary>
		public RelayCommand OnSP700CancelAutoReconnectButtonClicked
		{
			get
			{
				return new RelayCommand(() =>
				{
					if (m_SP700BLE.cancellationTokenAttemptReconnect != null)
					{
						m_SP700BLE.cancellationTokenAttemptReconnect.Cancel();
					}
					App.SettingsData.guidLastUsedAmbientAirSP700ID = Guid.Empty;
					App.SettingsData.sLastUsedAmbientAirSP700SN = "";
					m_SP700BLE.bAutoReconnectEnabled = false;
					RaisePropertyChanged(nameof(bSP700ShowAutoConnecting));
					RaisePropertyChanged(nameof(bSP700ShowManualConnect));
				});
			}
		}

		/// <summary>
		/// Saves the connected device as the last used SP700 for later auto-connects.
		/// </summary>
		private void OnSP700ConnectedAndReadyBLEHelper(object sender, EventArgs e)
		{
			App.SettingsData.guidLastUsedAmbientAirSP700ID = m_SP700BLE._selectedDevice.Id;
			App.SettingsData.sLastUsedAmbientAirSP700SN = m_SP700BLE._selectedDevice.sSN;
			RaisePropertyChanged(nameof(bSP700Connected));
			RaisePropertyChanged(nameof(bSP700ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP700ShowManualConnect));
			RaisePropertyChanged(nameof(bReportButtonEnabled));
		}

		private void OnSP700ConnectionErrorBLEHelper(object sender, EventArgs e)
		{
			RaisePropertyChanged(nameof(sSP700ConnectionLostAutoReconnectingTitle));
			RaisePropertyChanged(nameof(bSP700Connected));
			RaisePropertyChanged(nameof(bSP700ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP700ShowManualConnect));
			RaisePropertyChanged(nameof(bReportButtonEnabled));
		}

		private void OnSP700ConnectionLostBLEHelper(object sender, EventArgs e)
		{
			RaisePropertyChanged(nameof(sSP700ConnectionLostAutoReconnectingTitle));
			RaisePropertyChanged(nameof(bSP700Connected));
			RaisePropertyChanged(nameof(bSP700ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP700ShowManualConnect));
			RaisePropertyChanged(nameof(bReportButtonEnabled));
		}

		/// <summary>
		/// Same flow as the SP1000 connect command, tagging the scan page for the SP597 and showing
		/// only SP597 devices.
		/// </summary>
		public RelayCommand OnConnectSP597ButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					if (!m_SP597BLE.bConnectedAndReady)
					{
						if (Device.RuntimePlatform == Device.Android)
						{
							if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
							{
								return;
							}
						}

						//Move to selectable scanning page
						App.VMLocator.SelectableScanPageVM.Clear();
						App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "RefrigerationPageViewModel-m_SP597BLE";
						App.VMLocator.SelectableScanPageVM.bShowSP597 = true;
						await _navigationService.NavigateToAsync("SelectableScanPage");
					}
				});
			}
		}

		/// <summary>
		/// Same as the SP1000 cancel command, forgetting the saved SP597 ID and serial.
		/// </summary>
		public RelayCommand OnSP597CancelAutoReconnectButtonClicked
		{
			get
			{
				return new RelayCommand(() =>
				{
					if (m_SP597BLE.cancellationTokenAttemptReconnect != null)
					{
						m_SP597BLE.cancellationTokenAttemptReconnect.Cancel();
					}
					App.SettingsData.guidLastUsedAmbientAirSP597ID = Guid.Empty;
					App.SettingsData.sLastUsedAmbientAirSP597SN = "";
					m_SP597BLE.bAutoReconnectEnabled = false;
					RaisePropertyChanged(nameof(bSP597ShowAutoConnecting));
					RaisePropertyChanged(nameof(bSP597ShowManualConnect));
				});
			}
		}

		/// <summary>
		/// Saves the connected device as the last used SP597 for later auto-connects.
		/// </summary>
		private void OnSP597ConnectedAndReadyBLEHelper(object sender, EventArgs e)
		{
			App.SettingsData.guidLastUsedAmbientAirSP597ID = m_SP597BLE._selectedDevice.Id;
			App.SettingsData.sLastUsedAmbientAirSP597SN = m_SP597BLE._selectedDevice.sSN;
			RaisePropertyChanged(nameof(bSP597Connected));
			RaisePropertyChanged(nameof(bSP597ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP597ShowManualConnect));
			RaisePropertyChanged(nameof(bReportButtonEnabled));
		}

		private void OnSP597ConnectionErrorBLEHelper(object sender, EventArgs e)
		{
			RaisePropertyChanged(nameof(sSP597ConnectionLostAutoReconnectingTitle));
			RaisePropertyChanged(nameof(bSP597Connected));
			RaisePropertyChanged(nameof(bSP597ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP597ShowManualConnect));
			RaisePropertyChanged(nameof(bReportButtonEnabled));
		}

		private void OnSP597ConnectionLostBLEHelper(object sender, EventArgs e)
		{
			RaisePropertyChanged(nameof(sSP597ConnectionLostAutoReconnectingTitle));
			RaisePropertyChanged(nameof(bSP597Connected));
			RaisePropertyChanged(nameof(bSP597ShowAutoConnecting));
			RaisePropertyChanged(nameof(bSP597ShowManualConnect));
			RaisePropertyChanged(nameof(bReportButtonEnabled));
		}

		/// <summary>
		/// Each get returns a new command that awaits the report flow.
		/// </summary>
		public RelayCommand OnAmbientAirReportButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowAmbientAirCreateReportScreen();
				});
			}
		}
		/// <summary>
		/// Fills currentReading from the current state and opens the report page. Serials and
		/// versions are copied from all three helpers, but measured values only for enabled meters,
		/// so a disabled meter keeps whatever ClearDetails left. The loading dialog stays up
		/// through the location lookup and navigation.
		/// </summary>
		private async Task ShowAmbientAirCreateReportScreen()
		{
			_userDialogs.ShowLoading("Getting GPS Location");

			// With the device type set to REPORT, a later
			// 'ClearCurrentReadingAndRestartUpdatesAndTimers' message clears this reading.
			App.SelectedDeviceType = DEVICETYPE.REPORT;
			App.SelectedReadingType = READINGTYPE.AMBIENTAIR;
			currentReading.deviceType = App.SelectedDeviceType;
			currentReading.readingType = App.SelectedReadingType;
			currentReading.dtDateTimeReadingTaken = DateTime.Now;
			currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;

			currentReading.sSP1000SerialNumber = m_SP1000BLE.sSerialNumber;
			currentReading.sSP1000HardwareVersion = m_SP1000BLE.sHardwareVersion;
			currentReading.sSP1000FirmwareVersion = m_SP1000BLE.sFirmwareVersion;
			currentReading.sSP700SerialNumber = m_SP700BLE.sSerialNumber;
			currentReading.sSP700HardwareVersion = m_SP700BLE.sHardwareVersion;
			currentReading.sSP700FirmwareVersion = m_SP700BLE.sFirmwareVersion;
			currentReading.sSP597SerialNumber = m_SP597BLE.sSerialNumber;
			currentReading.sSP597HardwareVersion = m_SP597BLE.sHardwareVersion;
			currentReading.sSP597FirmwareVersion = m_SP597BLE.sFirmwareVersion;
			currentReading.bAmbientAirSP1000Enabled = bAmbientAirSP1000Enabled;
			currentReading.bAmbientAirSP700Enabled = bAmbientAirSP700Enabled;
			currentReading.bAmbientAirSP597Enabled = bAmbientAirSP597Enabled;

			if (bAmbientAirSP1000Enabled)
			{
				// Copied as is, so a meter with no parsed value passes NegativeInfinity to the
				// report.
				currentReading.dCO2ReadingPPM = _dCO2ReadingPPM;
			}
			if (bAmbientAirSP700Enabled)
			{
				currentReading.dCOReadingPPM = _dCOReadingPPM;
			}
			if (bAmbientAirSP597Enabled)
			{
				currentReading.dHumidityReadingPercentRH = _dRelativeHumidityReadingPercentRH;
				currentReading.dTemperatureReadingDegsC = _dDryBulbTemperatureReadingDegsC;
				currentReading.dWetBulbTemperatureReadingDegsC = _dWetBulbTemperatureReadingDegsC;
				currentReading.dDewBulbTemperatureReadingDegsC = _dDewPointTemperatureReadingDegsC;
			}

			// The location lookup comes first; job details are then taken from
			// App.SelectedJobDetails, which must be set.
			await currentReading.GetAndUpdateLocationData();
			currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
			currentReading.sJobID = App.SelectedJobDetails.sJobID;
			currentReading.sReferenceID = currentReading.readingType.Description();
			await _navigationService.NavigateToAsync("ViewReportPage");
			// Sent after navigation completes and carries this same ReadingModel instance under
			// the 'ViewReportPage-New' tag.
			Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

			_userDialogs.HideLoading();
		}
		#endregion

		#region Commands
		/// <summary>
		/// Runs the base handling, then the disconnect-and-return flow for one page.
		/// </summary>
		public override void OnBackButtonClicked()
		{
			base.OnBackButtonClicked();

			DisconnectAndGoBackXPages(1);
		}

		/// <summary>
		/// async void, so the back handler returns before this finishes. The timer stops first so
		/// no refresh runs during the disconnects, which are awaited one after another. If
		/// reminders are on and no alert is showing, a reminder popup is queued before going back.
		/// </summary>
		private async void DisconnectAndGoBackXPages(int iNumberofPages)
		{
			_userDialogs.ShowLoading("Please wait");

			StopPageRefreshTimer();
			await m_SP1000BLE.DisconnectAndStopUpdatesAndTimersAsync();
			await m_SP700BLE.DisconnectAndStopUpdatesAndTimersAsync();
			await m_SP597BLE.DisconnectAndStopUpdatesAndTimersAsync();

			_userDialogs.HideLoading();

			if (App.SettingsData.iReminderMessages == SHOWHIDE.SHOW && !App.VMLocator.AlertPageVM.bVisible)
			{
				// Set before the push, so other code that checks bVisible does not open a second
				// alert.
				App.VMLocator.AlertPageVM.bVisible = true;

				AlertPage page = new AlertPage();

				App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
				App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
				App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
				App.VMLocator.AlertPageVM.SetDuration(0);
				App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
				App.VMLocator.AlertPageVM.SetTextColor(Color.White);

				Device.BeginInvokeOnMainThread(async () =>
				{
					await PopupNavigation.Instance.PushAsync(page);
				});
			}

			// Not awaited; navigation back is the last step.
			_navigationService.GoBackXPagesAsync(iNumberofPages);
		}
		#endregion
	}
}
