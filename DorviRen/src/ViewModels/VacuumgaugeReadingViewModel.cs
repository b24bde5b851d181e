/*
 * Drives a Bluetooth LE vacuum gauge screen with three tabs: live reading, live graph and a list
 * of saved recordings. A DeviceListItemModel sent through the MvvmLight Messenger resets state in
 * ClearData, connects, and looks up the gauge's service and characteristics by fixed GUIDs. It
 * then starts notifications on the reading and units characteristics. Each reading goes through
 * MessagingCenter to ReadingCallBack, which converts it to millibar and then to the chosen display
 * unit. Two one-shot timers, re-armed from their own callbacks, refresh the page every second and
 * treat two seconds without readings as a lost connection. Recordings pass through a Ready, START,
 * STOP, SAVE state machine and are stored as one JSON file per title; the chosen display unit is
 * kept in a separate file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using ImageFromXamarinUI;
using Newtonsoft.Json;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using DorviRen.Helpers;
using DorviRen.Interfaces;
using DorviRen.Models;
using DorviRen.Models.VacuumgaugeModels;
using DorviRen.Navigation;
using DorviRen.Pages;
using DorviRen.Pages.Vacuum_gauge_Pages;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
	public class VacuumgaugeReadingViewModel : AutoBaseViewModel
	{

		#region Constants 

		/// <summary>
		/// Placeholder reading text. Many checks use Contains(valueEmpty) on the reading text to
		/// decide that the gauge is not reading: refresh, record start and stop, and the
		/// empty-value flag.
		/// </summary>
		private const string valueEmpty = "-----";
		/// <summary>
		/// Message name that links readingCharacteristicOnValueUpdated to ReadingCallBack.
		/// initializeMessage and ClearMessage must use the same key, or readings keep arriving
		/// after a disconnect.
		/// </summary>
		private const string readingKey = "reading";
		private const string unitKey = "unit";

		#endregion

		#region View

		/// <summary>
		/// Created by InitialiseTabbedPages. The record commands call liveVacuumgaugePage directly,
		/// so it must exist before any of them runs.
		/// </summary>
		public VacuumgaugeLiveVacuumgaugePage liveVacuumgaugePage;
		public VacuumgaugeDataListPage dataListPage;
		public VacuumgaugeLiveGraphPage liveGraphPage;
		public ListView dataList { get; set; }
		public TabbedPage tabbedPages;

		#endregion

		/// <summary>
		/// Runs on the main thread because RecordList is bound to the UI. The file name is the
		/// record Title, as written by RecordStopCommand. A model that is not in the list is
		/// ignored. A missing file still lets the list entry be removed.
		/// </summary>
		public void DeleteRecord(VacuumDataListModel vacuumDataListModel)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				if ((RecordList != null) && RecordList.Contains(vacuumDataListModel))
				{
					var recordFile = Path.Combine(directory, vacuumDataListModel.Title);
					if (Directory.Exists(directory) && File.Exists(recordFile))
					{
						File.Delete(recordFile);
					}
					RecordList.Remove(vacuumDataListModel);
				}
			});
		}

		#region Properties

		/// <summary>
		/// Raises a change through Set. ClearData puts it back to 5 for each new device.
		/// </summary>
		public int iInitialReadingRowSpan
		{
			get => _iInitialReadingRowSpan;
			set => Set(ref _iInitialReadingRowSpan, value);
		}

		/// <summary>
		/// Filled by GetServicesAndCharacteristics when a characteristic's Id matches a GUID below.
		/// Each stays null if the gauge lacks it, and ClearData sets all four back to null.
		/// </summary>
		public ICharacteristic readingCharacteristic { get; private set; }
		public ICharacteristic unitsCharacteristic { get; private set; }
		public ICharacteristic batteryCharacteristic { get; private set; }
		public ICharacteristic serialnumberCharacteristic { get; private set; }

		/// <summary>
		/// Heartbeat flag. Each reading notification sets it and every disconnect-check tick clears
		/// it, so a tick that still finds it false means no reading arrived within the timeout.
		/// </summary>
		private bool _bReadingsUpdated { get; set; }

		#region Ui

		public Color clrTabbedPageSelectedTabColor
		{
			get
			{
				if (Device.RuntimePlatform == Device.iOS)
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
				if (Device.RuntimePlatform == Device.iOS)
				{
					return Color.Black;
				}

				return Color.White;
			}
		}


		/// <summary>
		/// PlatformCheck is true only on iOS, so the first branch serves Android and every other
		/// non-iOS platform.
		/// </summary>
		public Thickness paddingMainGrid
		{
			get
			{
				if (!PlatformCheck)
				{
					return AppResources.OBDELIAAndroidMainGridPadding2();
				}

				return AppResources.TPIiOSMainGridPadding();
			}
		}

		public Thickness marginTitles
		{
			get => ThicknessValue(4, 0, 0, 0);
		}

		public Thickness marginCountDownText
		{
			get => ThicknessValue(5, 0, 0, 0);
		}

		public Thickness iTwoBTLeftMargin
		{
			get => ThicknessValue(-10, 10, 0, 0);
		}

		public Thickness iTwoBTRightMargin
		{
			get => ThicknessValue(0, 10, -10, 0);
		}

		public Thickness iRecordFrameMargin
		{
			get => ThicknessValue(-20, -20, -20, -20);
		}

		public Thickness iRecordValueFramePadding
		{
			get => ThicknessValue(0, 0, 0, 0);
		}

		public int iBelowButtonPadding
		{
			get
			{
				if (!PlatformCheck)
				{
					return App.ScaleSize(10);
				}
				else
				{
					return 0;
				}
			}
		}

		public int iMargin
		{
			get
			{
				if (!PlatformCheck)
				{
					return App.ScaleSize(4);
				}
				else
				{
					return App.ScaleSize(4);
				}
			}
		}
		public int iPadding
		{
			get
			{
				if (!PlatformCheck)
				{
					return App.ScaleSize(15);
				}
				else
				{
					return App.ScaleSize(15);
				}
			}
		}

		public Color iRecordFrameBackgroundColor
		{
			get => Color.FromHex("#EEEEEE");
		}

		public Color iRecordFrameValueBackgroundColor
		{
			get => Color.FromHex("#FCFCFC");
		}

		public Color iFrameBorderColor
		{
			get => Color.FromHex("#55999999");
		}

		public Color iRecordTwoBTBackgroundColor
		{
			get => Color.FromHex("#10999999");
		}

		public Color ColorPressureReading
		{
			get => Color.Aqua;
		}

		public int iCornerRadius
		{
			get
			{
				if (!PlatformCheck)
				{
					return App.ScaleSize(15);
				}
				else
				{
					return App.ScaleSize(15);
				}
			}
		}

		public int iBorderWidth
		{
			get
			{
				if (!PlatformCheck)
				{
					return App.ScaleSize(1);
				}
				else
				{
					return App.ScaleSize(1);
				}
			}
		}

		public int iRecordTwoBTBorderWidth
		{
			get
			{
				if (!PlatformCheck)
				{
					return App.ScaleSize(1);
				}
				else
				{
					return App.ScaleSize(1);
				}
			}
		}

		public TextAlignment iRecordSubTitleVerticalTextAlignment
		{
			get
			{
				return TextAlignment.Center;
			}
		}

		public TextAlignment iRecordSubTitleHoriziontalTextAlignment
		{
			get => TextAlignment.Start;
		}

		public TextAlignment iRecordValueVerticalTextAlignment
		{
			get
			{
				return TextAlignment.Center;
			}
		}

		public TextAlignment iRecordValueHoriziontalTextAlignment
		{
			get => TextAlignment.Center;
		}

		public TextAlignment iRecordUnitVerticalTextAlignment
		{
			get
			{
				return TextAlignment.End;
			}
		}

		public TextAlignment iRecordUnitHoriziontalTextAlignment
		{
			get => TextAlignment.Start;
		}

		public bool iRecordFrameHasShadow
		{
			get => false;
		}

		/// <summary>
		/// Mirrors bConnectedAndReady. Start and StopUpdatesAndTimersAsync raise its change because
		/// the property has no setter of its own.
		/// </summary>
		public bool bReportButtonEnabled
		{
			get => bConnectedAndReady;
		}

		public int iHeaderLabelFontSize
		{
			get
			{
				if (!PlatformCheck)
				{
					return App.ScaleSize(10);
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
				if (!PlatformCheck)
				{
					return App.ScaleSize(10);
				}
				else
				{
					return App.ScaleSize(10);
				}
			}
		}

		public int iLivePressureTitleFontSize
		{
			get
			{
				if (!PlatformCheck)
				{
					return App.ScaleSize(28);
				}
				else
				{
					return App.ScaleSize(28);
				}
			}
		}

		public int iWorkingPressureTitleFontSize
		{
			get
			{
				if (!PlatformCheck)
				{
					return App.ScaleSize(28);
				}
				else
				{
					return App.ScaleSize(28);
				}
			}
		}

		public int iRecordValueFontSize
		{
			get
			{
				if (!PlatformCheck)
				{
					return App.ScaleSize(18);
				}
				else
				{
					return App.ScaleSize(18);
				}
			}
		}

		/// <summary>
		/// ReadingCallBack sets ReadingFontsize: scaled 50 while the gauge counts down at start-up,
		/// and scaled 75 once real readings begin.
		/// </summary>
		public int iReadingFontSize
		{
			get => ReadingFontsize;
		}

		public int iUnitsFontSize
		{
			get => App.ScaleSize(40);
		}

		/// <summary>
		/// Hides the unit label while InitializeCheck is true. ClearData and ReadingCallBack raise
		/// its change whenever InitializeCheck changes.
		/// </summary>
		public bool iUnitVisible
		{
			get => !InitializeCheck;
		}

		private readonly bool PlatformCheck = Device.RuntimePlatform == Device.iOS;

		/// <summary>
		/// When check is false the I_ values are used on every platform. When check is true,
		/// non-iOS platforms take the A_ values and iOS takes the I_ values. Each side goes through
		/// App.ScaleSize.
		/// </summary>
		public Thickness ThicknessValue(int I_left, int I_top, int I_right, int I_low, bool check = false, int A_left = 0, int A_top = 0, int A_right = 0, int A_low = 0)
		{
			if (!check)
			{
				return new Thickness(App.ScaleSize(I_left), App.ScaleSize(I_top), App.ScaleSize(I_right), App.ScaleSize(I_low));
			}

			if (!PlatformCheck)
			{
				return new Thickness(App.ScaleSize(A_left), App.ScaleSize(A_top), App.ScaleSize(A_right), App.ScaleSize(A_low));
			}
			else
			{
				return new Thickness(App.ScaleSize(I_left), App.ScaleSize(I_top), App.ScaleSize(I_right), App.ScaleSize(I_low));
			}
		}
		/// <summary>
		/// Read fresh on every get. RefreshPage raises its change each tick, so a bound clock
		/// advances about once a second.
		/// </summary>
		public string sDateTime
		{
			get
			{
				return DateTime.Now.ToString();
			}
		}

		/// <summary>
		/// Row height is twice the header font size, so it follows any change to
		/// iHeaderLabelFontSize.
		/// </summary>
		public GridLength gridlengthHeaderLabelFontSize
		{
			get
			{
				return new GridLength(2 * iHeaderLabelFontSize);
			}
		}


		/// <summary>
		/// Rebuilt on each get and empty until a serial number is known. If _selectedDevice is
		/// still null the name part is null, so serial "123" gives " : 123".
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

		public string sSerialNumber { get; private set; } = "";

		public string sLiveVacuumTabHeading
		{
			get => READINGTYPE.LIVEVACUUMGAUGE.Description();
		}

		public string sGraphTabHeading
		{
			get => READINGTYPE.GRAPHVACUUMGAUGE.Description();
		}

		public string sListTabHeading
		{
			get => READINGTYPE.LISTVACUUMGAUGE.Description();
		}
		public string sRecordTitleLabel
		{
			get => "RECORD";
		}
		public string sRecordTimeLabel
		{
			get => "Time";
		}
		public string sRecordStartLabel
		{
			get => "Start";
		}
		public string sRecordEndLabel
		{
			get => "End";
		}
		public string sCreateReportButtonLabel
		{
			get => "Create Report";
		}
		public string sRecordStartButtonLabel
		{
			get => "Record";
		}
		public string sAutomaticTestsButtonLabel
		{
			get => "Automatic Tests";
		}

		public string sManualTestsButtonLabel
		{
			get => "Manual Tests";
		}

		public string sBatteryLabel
		{
			get => "Battery:";
		}

		/// <summary>
		/// ReadOBDELIA605Battery writes the backing field without raising a change. The label
		/// updates when RefreshPage raises sBatteryPercentage on its next tick.
		/// </summary>
		public string sBatteryPercentage
		{
			get => _sBatteryPercentage;
		}

		public Color ColorBatteryPercentage
		{
			get => _colorBatteryPercentage;
			set => Set(ref _colorBatteryPercentage, value);
		}

		#endregion

		/// <summary>
		/// Filled by ShowReportPage and passed to the report page. The Messenger restart message
		/// and ClearData call ClearDetails to empty it.
		/// </summary>
		public ReadingModel currentReading = new ReadingModel();

		#endregion

		#region Private Members

		/// <summary>
		/// Set true only at the end of StartUpdatesAndTimersAsync, after both notification
		/// subscriptions succeed. It gates the report button.
		/// </summary>
		private bool bConnectedAndReady;
		/// <summary>
		/// Last reading in the display unit, already rounded. It is the y value added to the live
		/// graph.
		/// </summary>
		private double dVacuumGraphValue;
		/// <summary>
		/// Last reading in millibar. It goes into Values and RecordValues so that later unit
		/// changes can reconvert from a common base.
		/// </summary>
		private double dvacuumReadingCharacteristicValue;
		private byte[] byteArrayBatteryCharacteristicReading;
		private bool VacuumReadingValueChange;
		private bool VacuumUnitValueChange;

		private INavigationServiceOBDELIA _navigationService;
		private readonly IBluetoothLE _bluetoothLe;
		private readonly IUserDialogs _userDialogs;
		private DeviceListItemModel _selectedDevice;
		private IProgressDialog progressDialog;
		private bool _bHideProgressCursorAfterPageRefresh;

		/// <summary>
		/// Both timers are created disarmed. They are started with a due time of 0 and no period,
		/// and each callback re-arms its own timer, so one tick never overlaps the next.
		/// </summary>
		private Timer pageRefreshTimer;
		private Timer checkForDisconnectTimer;

		private int ReadingFontsize;
		/// <summary>
		/// Counts refresh calls. With iReadBatteryEveryXRefreshPage at 5 it runs 1, 2, 3, 4, 5 and
		/// is set back to 0 when it reaches 6.
		/// </summary>
		public int iBatteryRefreshPageCount;

		/// <summary>
		/// Text shown as the reading. It can hold the start-up countdown, the placeholder or a
		/// number. ClearData empties it.
		/// </summary>
		private string sVacuumReadingCharacteristicReading = "Initializing";
		private string sVacuumUnitsCharacteristicReading = "";

		/// <summary>
		/// Fixed service and characteristic ids that GetServicesAndCharacteristics compares against
		/// the values the gauge reports.
		/// </summary>
		private Guid OBDELIA605serviceUUID = new Guid("C7018FC1-CAE7-423A-BE71-FB6CF979C131");
		private Guid OBDELIA605readingUUID = new Guid("C945D578-61E8-4511-BF0F-EF7E6F9DE7EA");
		private Guid OBDELIA605unitsUUID = new Guid("5009C775-71D3-455D-B705-A1A5F7070610");
		private Guid OBDELIA605batteryUUID = new Guid("75C48BA5-2560-4CF8-9C6C-D218A3937D15");
		private Guid OBDELIA605serialUUID = new Guid("E41960BC-90BC-4079-8C91-DEBBB7B95648");

		private int _iInitialReadingRowSpan = 5;

		/// <summary>
		/// Delay between the end of one RefreshPage and the next tick. While recording, each tick
		/// also adds one second to the elapsed time.
		/// </summary>
		private int _pageRefreshmS = 1000;
		/// <summary>
		/// The callbacks check this flag because a tick already queued on the main thread can run
		/// after StopPageRefreshTimer.
		/// </summary>
		private bool _pageRefreshTimerRunning = true;

		/// <summary>
		/// Heartbeat window. After a passing tick the timer fires again in 2000 ms, and if no
		/// reading came in that time the device is treated as lost.
		/// </summary>
		private int _checkForDisconnectTimeoutmS = 2000;
		/// <summary>
		/// OnDeviceConnectionLost returns early while this is false, so stopping updates on purpose
		/// does not open a reconnect prompt.
		/// </summary>
		private bool _checkForDisconnectTimerRunning = true;
		private string _sPageTitle = "";
		public int iReadBatteryEveryXRefreshPage = 5;

		private string
			_sBatteryPercentage = "";

		private Color _colorBatteryPercentage = Color.Green;

		#endregion

		#region Data_Status

		/// <summary>
		/// Samples stored as (time, millibar), added by ReadingCallBack only while Record_State is
		/// START. RecordStartCommand clears them and RecordStopCommand passes them to
		/// RecordModel.Stop.
		/// </summary>
		private List<(DateTime, double)> RecordValues { get; set; } = new List<(DateTime, double)>();

		/// <summary>
		/// Descriptions of the selectable units. UnitSelectCommand builds the popup list from them,
		/// and SelectUnit matches the chosen text against fixed strings.
		/// </summary>
		public string[] Units = new string[] {
			Resources.Enums.VACUUMGAUGE_UNIT.Microns.Description(),
		Resources.Enums.VACUUMGAUGE_UNIT.mTorr.Description(),
		Resources.Enums.VACUUMGAUGE_UNIT.Torr.Description(),
		Resources.Enums.VACUUMGAUGE_UNIT.PSIA.Description(),
		Resources.Enums.VACUUMGAUGE_UNIT.Pa.Description(),
		Resources.Enums.VACUUMGAUGE_UNIT.mbar.Description(),
		Resources.Enums.VACUUMGAUGE_UNIT.inhg.Description()};

		public double dTargetValue { get; set; } = double.NaN;

		public List<VacuumDataListModel> bVacuumDataList { get; set; } = new List<VacuumDataListModel>();
		private ObservableCollection<VacuumDataListModel> vacuumDataList = new ObservableCollection<VacuumDataListModel>();
		#endregion

		/// <summary>
		/// Drives the recording state machine in RecordStopCommand. ClearData sets STOP, and
		/// RecordStartCommand moves it to Ready.
		/// </summary>
		public VACUUMRECORD_STATE Record_State { get; set; } = VACUUMRECORD_STATE.NONE;

		/// <summary>
		/// Both timers start disarmed. The Messenger handlers are what set things going: a
		/// DeviceListItemModel starts a connection, and the string message clears the current
		/// reading and restarts notifications and timers without awaiting them.
		/// </summary>
		public VacuumgaugeReadingViewModel(INavigationServiceOBDELIA navigationService,
			IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
		{
			checkForDisconnectTimer = new Timer(CheckForDisconnectTimerCallback, null, System.Threading.Timeout.Infinite,
				System.Threading.Timeout.Infinite);
			pageRefreshTimer = new Timer(PageRefreshTimerCallback, null, System.Threading.Timeout.Infinite,
				System.Threading.Timeout.Infinite);

			_navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
			_bluetoothLe = bluetoothLe;
			_userDialogs = userDialogs;

			// Only DeviceConnectionLost leads to a reconnect prompt; DeviceDisconnected just hides
			// the loading dialog.
			adapter.DeviceDisconnected += OnDeviceDisconnected;
			adapter.DeviceConnectionLost += OnDeviceConnectionLost;
			bVacuumDataList = new List<VacuumDataListModel>();
			VacuumDatas = new ObservableCollection<VacuumDataListModel>();

			GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<DeviceListItemModel>(
				this, selectedDevice =>
				{
					InitialiseForFirstRunAndConnectToDevice(selectedDevice);
				});

			GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, message =>
			{
				if ((App.SelectedDeviceType == DEVICETYPE.BT605))
				{
					if ((message == "ClearCurrentReadingAndRestartUpdatesAndTimers"))
					{
						currentReading.ClearDetails();

						StartUpdatesAndTimersAsync();
					}
				}
			});
		}

		/// <summary>
		/// Acts only for the BT605 device type. ClearMessage runs before ClearData so stale
		/// readings cannot reach the reset state. The RefreshPage call puts the new serial number
		/// into the title. An already connected device skips the connect step and goes straight to
		/// the characteristic lookup, whose task is not awaited.
		/// </summary>
		private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
		{
			if (App.SelectedDeviceType == DEVICETYPE.BT605)
			{
				ClearMessage();
				ClearData();

				sSerialNumber = selectedDevice.sSN;

				RefreshPage();

				App.SelectedReadingType = READINGTYPE.LIVEVACUUMGAUGE;

				if (!selectedDevice.IsConnected) { ConnectToDevice(selectedDevice); }
				else { _selectedDevice = selectedDevice; _ = GetServicesAndCharacteristics(selectedDevice); }
			}
		}

		/// <summary>
		/// Resets the view model for a new device. Saved records are loaded from one JSON line per
		/// file; a file that fails to load is passed over and the other records are still listed.
		/// </summary>
		private bool ClearData()
		{
			// Empties the report data and marks the page not ready, so the report button stays
			// disabled until notifications restart.
			currentReading.ClearDetails();
			bConnectedAndReady = false;

			// Values and the graph start empty for the new device. The new series title uses the
			// Microns text until a unit is known.
			Values = new List<(DateTime, double)>();
			GraphModel = new PlotGraphModel(3, null);
			GraphLineItem = new OxyPlot.Series.LineSeries
			{
				Title = $"{VACUUMGAUGE_UNIT.Microns.Description()}  "
			};
			if (Directory.Exists(directory))
			{
				var Files = Directory.GetFiles(directory);
				if (Files != null && Files != null && Files.Length != 0)
				{
					List<VacuumDataListModel> records = new List<VacuumDataListModel>();
					for (int i = 0; i < Files.Length; i++)
					{
						try
						{
							var sr = File.OpenText(Files[i]);
							// Only the first line of each file is read. RecordStopCommand writes
							// the whole JSON object as a single line.
							records.Add(new VacuumDataListModel(JsonConvert.DeserializeObject<VacuumRecordSaveModel>(sr.ReadLine())));
						}
						catch
						{
						}
					}
					RecordList = new ObservableCollection<VacuumDataListModel>(records);
					RaisePropertyChanged("RecordList");
				}
				else
				{
					RecordList = new ObservableCollection<VacuumDataListModel>();
				}
			}
			else
			{
				RecordList = new ObservableCollection<VacuumDataListModel>();
			}
			isListGraphVisible = false;
			byteArrayBatteryCharacteristicReading = null;
			sVacuumUnitsCharacteristicReading = "";
			sVacuumReadingCharacteristicReading = "";
			VacuumReadingValueChange = false;
			VacuumUnitValueChange = false;
			viewUnit = "";
			// Both units start as Initilize. RefreshPage adds no graph points while View_Unit is
			// Initilize, so no points are plotted before the gauge finishes starting up.
			Device_Unit = VACUUMGAUGE_UNIT.Initilize;
			View_Unit = VACUUMGAUGE_UNIT.Initilize;
			Record_State = VACUUMRECORD_STATE.STOP;
			isRecordVisible = false;
			// The first readings are treated as the start-up countdown until ReadingCallBack sees
			// one without the countdown marker.
			InitializeCheck = true;
			RaisePropertyChanged("iUnitVisible");
			iInitialReadingRowSpan = 5;

			readingCharacteristic = null;
			unitsCharacteristic = null;
			batteryCharacteristic = null;
			serialnumberCharacteristic = null;

			// Both timers are stopped, so a tick from the previous device cannot refresh the page
			// or trigger a disconnect for the new one.
			StopCheckForDisconnectTimer();
			StopPageRefreshTimer();

			_bHideProgressCursorAfterPageRefresh = false;

			_bReadingsUpdated = false;

			iBatteryRefreshPageCount = 0;

			return true;

		}

		/// <summary>
		/// Subscribes ReadingCallBack to the reading message. GetServicesAndCharacteristics calls
		/// it before starting notifications, so no early reading goes unhandled.
		/// </summary>
		public void initializeMessage()
		{
			MessagingCenter.Instance.Subscribe<VacuumgaugeReadingViewModel, string>(this, readingKey,
				(sender, args) =>
				{
					ReadingCallBack(args);
				});
		}

		public void ClearMessage()
		{
			MessagingCenter.Instance.Unsubscribe<VacuumgaugeReadingViewModel, string>(this, readingKey);
		}

		#region BluetoothCharacteristicCallbacks


		private bool InitializeCheck { get; set; } = false;

		//ReadingCallBack　値が送られてくる
		public bool ReadingCallBack(string value)
		{
			// Returns false when nothing should change: empty input, a countdown value, or a
			// repeated empty reading. Otherwise it returns true. The first non-countdown value
			// only switches the screen to reading mode and is not parsed.
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			_bReadingsUpdated = true;

			//初期動作か確認
			if (InitializeCheck)
			{
				//初期動作終了　+ + + が元に戻る。
				InitializeCheck = value.Contains("+   ");
				// A value containing "+" followed by three spaces means the gauge is still
				// counting down. For example "+   5" is shown as "5 sec\nLoading" at the smaller
				// font.
				RaisePropertyChanged("iUnitVisible");

				if (InitializeCheck)
				{
					Device_Unit = VACUUMGAUGE_UNIT.Initilize;
					View_Unit = VACUUMGAUGE_UNIT.Initilize;

					viewUnit = "";

					sVacuumReadingCharacteristicReading = value.Replace("+", "").Replace(" ", "") + " sec\nLoading";
					//case the number display style. 
					if (ReadingFontsize != App.ScaleSize(50))
					{
						ReadingFontsize = App.ScaleSize(50);
						RaisePropertyChanged(nameof(sViewUnit));
						RaisePropertyChanged(nameof(sReadingValue));
						RaisePropertyChanged(nameof(iReadingFontSize));
					}

					return false;
				}
				else
				{
					// The font-size check makes this branch run only once after the countdown. It
					// shows the placeholder, loads the saved display unit with Unit_Get and
					// reconverts records and the graph through UnitChange.
					if (ReadingFontsize != App.ScaleSize(75))
					{
						sVacuumReadingCharacteristicReading = valueEmpty;
						ReadingFontsize = App.ScaleSize(75);


						View_Unit = Unit_Get();

						UnitChange();
						RaisePropertyChanged(nameof(sReadingValue));
						RaisePropertyChanged(nameof(iReadingFontSize));

						return true;
					}
				}
			}

			var b = value.StartsWith("-");

			// Removes every "+", "-" and space, so a value such as "- 12.5" is parsed as 12.5.
			value = value.Replace("+", "").Replace("-", "").Replace(" ", "");

			//エラー表示　何も表示なしの時の処理
			if (string.IsNullOrEmpty(value))
			{
				// Once the placeholder is showing, further empty readings return false and leave
				// the zeroed values as they are.
				if (sVacuumReadingCharacteristicReading.Contains(valueEmpty))
				{
					return false;
				}

				sVacuumReadingCharacteristicReading = valueEmpty;
				dvacuumReadingCharacteristicValue = 0;
				dVacuumGraphValue = 0;
			}
			else
			{
				//Convert値の状態を
				if (double.TryParse(value, out double result))
				{
					var (readingValue, viewValue) = ValueChange(result);
					dvacuumReadingCharacteristicValue = readingValue;
					dVacuumGraphValue = viewValue;
					sVacuumReadingCharacteristicReading = viewValue.ToString();

					if (Record_State == VACUUMRECORD_STATE.START)
					{
						// The millibar value is stored, not the display value, so a saved record
						// can be shown in any unit later.
						RecordValues.Add((DateTime.Now, readingValue));
					}
				}
			}
			return true;
		}


		PlotGraphModel graphmodel;

		//グラフのModel設定
		public PlotGraphModel GraphModel
		{
			get => graphmodel;
			set
			{
				this.AutoSetProperty(ref graphmodel, value, "GraphModel");
				RaisePropertyChanged("GraphModel");
			}
		}

		OxyPlot.Series.LineSeries graphLineItems;

		public OxyPlot.Series.LineSeries GraphLineItem
		{
			get => graphLineItems;
			set
			{
				this.AutoSetProperty(ref graphLineItems, value, "GraphLineItem");
				RaisePropertyChanged("GraphLineItem");
			}
		}

		#endregion

		#region Ui Methods

		/// <summary>
		/// tabbedPages must be set first. The tabs are added in the order live, graph, list.
		/// </summary>
		public void InitialiseTabbedPages()
		{
			liveVacuumgaugePage = new VacuumgaugeLiveVacuumgaugePage();
			tabbedPages.Children.Add(liveVacuumgaugePage);

			liveGraphPage = new VacuumgaugeLiveGraphPage();
			tabbedPages.Children.Add(liveGraphPage);

			dataListPage = new VacuumgaugeDataListPage();
			tabbedPages.Children.Add(dataListPage);
		}

		public void UpdateTabbedPages()
		{
			var topPage = tabbedPages;
		}

		/// <summary>
		/// App.SelectedReadingType chooses what RefreshPage updates and what ShowReportPage
		/// reports. The graph is resized when its tab is shown.
		/// </summary>
		public override void OnCurrentTabbedPageChanged(Page currentPage)
		{
			if (currentPage is VacuumgaugeLiveVacuumgaugePage)
			{
				App.SelectedReadingType = READINGTYPE.LIVEVACUUMGAUGE;
			}
			else if (currentPage is VacuumgaugeLiveGraphPage)
			{
				App.SelectedReadingType = READINGTYPE.GRAPHVACUUMGAUGE;
				GraphModel.ChartResize();
			}
			else if (currentPage is VacuumgaugeDataListPage)
			{
				App.SelectedReadingType = READINGTYPE.LISTVACUUMGAUGE;
			}
			RefreshPage();
		}

		#endregion

		#region OnAppearing / OnDisappearing

		/// <summary>
		/// If a popup is open, the back button only closes it. Otherwise it disconnects from the
		/// gauge and goes back one page.
		/// </summary>
		public override void OnBackButtonClicked()
		{
			/*実質ではPage遷移
			実機の処理では、popuppop用に利用*/
			base.OnBackButtonClicked();
			if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
			{
				try
				{
					Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
				}
				catch { }
			}
			else
			{
				CheckUserForExitAndExit();
			}
		}

		private async void CheckUserForExitAndExit()
		{
			DisconnectAndGoBackXPages(1);
		}

		/// <summary>
		/// Replaces the IoC registration so the next resolve builds a fresh view model, then calls
		/// Cleanup on this instance.
		/// </summary>
		public override void OnPopAsync(Page page)
		{
			GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<VacuumgaugeReadingViewModel>();
			GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<VacuumgaugeReadingViewModel>();
			Cleanup();
		}

		#endregion Private Members

		#region Connection to BTE BT605

		/// <summary>
		/// Disconnects every device the adapter holds first, so only the chosen gauge stays
		/// connected. The connect runs without a confirmation prompt.
		/// </summary>
		private async void ConnectToDevice(DeviceListItemModel selectedDevice)
		{
			_selectedDevice = selectedDevice;

			foreach (var device in Adapter.ConnectedDevices)
			{
				await Adapter.DisconnectDeviceAsync(device);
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

		/// <summary>
		/// An already connected device returns true at once. The dialog's Cancel cancels the token,
		/// which makes ConnectToDeviceAsync throw and leads to the alert and going back. The dialog
		/// stays open on success and is hidden after the first timed refresh.
		/// </summary>
		private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
		{
			if (device.IsConnected)
			{
				return true;
			}

			if (showPrompt)
			{
				var connect =
					await _userDialogs.ConfirmAsync("Connect to device '" + device.sName + "'?");
				if (!connect)
				{
					DisconnectAndGoBackXPages(1);
					return false;
				}
			}

			try
			{
				var cancellationTokenSource = new CancellationTokenSource();

				var config = new ProgressDialogConfig()
				{
					Title = "Connecting to '" + device.sName + " " + device.sSN + "'",
					CancelText = "Cancel",
					IsDeterministic = false,
					OnCancel = cancellationTokenSource.Cancel
				};

				progressDialog = _userDialogs.Progress(config);
				progressDialog?.Show();

				await Adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(), cancellationTokenSource.Token);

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
				// Runs on success and on failure, so the list item always reflects the adapter's
				// connection state.
				device.Update();
			}
		}

		/// <summary>
		/// Matches the service by GUID, then assigns each characteristic by GUID; an unmatched
		/// characteristic stays null. A failure during lookup goes back without an alert. A failure
		/// while starting goes back after unsubscribing. Anything else shows an alert first.
		/// </summary>
		private async Task GetServicesAndCharacteristics(DeviceListItemModel device)
		{
			try
			{
				if (App.SelectedDeviceType == DEVICETYPE.BT605)
				{
					try
					{
						var services = await device.Device.GetServicesAsync();

						foreach (var service in services)
						{
							if (service.Id.Equals(OBDELIA605serviceUUID))
							{
								var characteristics = await service.GetCharacteristicsAsync();

								foreach (var characteristic in characteristics)
								{
									if (characteristic.Id.Equals(OBDELIA605readingUUID))
									{
										readingCharacteristic = characteristic;
									}
									else if (characteristic.Id.Equals(OBDELIA605unitsUUID))
									{
										unitsCharacteristic = characteristic;
									}
									else if (characteristic.Id.Equals(OBDELIA605batteryUUID))
									{
										batteryCharacteristic = characteristic;
									}
									else if (characteristic.Id.Equals(OBDELIA605serialUUID))
									{
										serialnumberCharacteristic = characteristic;
									}
								}
							}
						}
					}
					catch (Exception)
					{
						DisconnectAndGoBackXPages(1);
						return;
					}
				}

				try
				{
					if (App.SelectedDeviceType == DEVICETYPE.BT605)
					{
						// Not awaited. The battery text arrives later and shows up when
						// RefreshPage raises sBatteryPercentage.
						ReadOBDELIA605Battery("");
					}

					initializeMessage();

					await StartUpdatesAndTimersAsync();

				}
				catch (Exception)
				{
					ClearMessage();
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

				return;
			}
		}

		/// <summary>
		/// Order matters: notifications and timers stop and the reading message is unsubscribed
		/// before the disconnect, so no handler runs against a device being torn down. The reminder
		/// popup appears only when reminders are set to SHOW and no alert is visible. bVisible is
		/// set first so a second call does not stack another popup.
		/// </summary>
		private async void DisconnectAndGoBackXPages(int iNumberofPages)
		{
			progressDialog?.Hide();
			_userDialogs.ShowLoading("Please wait");

			await StopUpdatesAndTimersAsync();

			ClearMessage();
			bConnectedAndReady = false;

			if (_selectedDevice.IsConnected)
			{
				await DisconnectDevice(_selectedDevice);

			}

			_userDialogs.HideLoading();

			if (App.SettingsData.iReminderMessages == Resources.Enums.SHOWHIDE.SHOW)
			{
				if (!App.VMLocator.AlertPageVM.bVisible)
				{
					App.VMLocator.AlertPageVM.bVisible = true;
					AlertPage ReminderMassage = new AlertPage();
					App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
					App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
					App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sOBDELIA605BTReminderMessage);
					App.VMLocator.AlertPageVM.SetDuration(0); //0秒
					App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
					App.VMLocator.AlertPageVM.SetTextColor(Color.White);
					Device.BeginInvokeOnMainThread(async () =>
					{
						await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(ReminderMassage);
					});
				}
			}
			_navigationService.GoBackXPagesAsync(iNumberofPages);
		}

		/// <summary>
		/// Reached from the adapter's event and from the heartbeat timeout. Answering Yes calls
		/// ConnectToDevice, which looks up the characteristics again and restarts notifications and
		/// timers.
		/// </summary>
		private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
		{
			if (!_checkForDisconnectTimerRunning)
			{
				return;
			}

			if (await _userDialogs.ConfirmAsync(
				"Connection has been lost would you like to reconnect to device:\r\n\r\n'" + _selectedDevice.sName + " " + _selectedDevice.sSN + "'?",
					"", "Yes", "No"))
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
		/// Does nothing if the device is already disconnected. A disconnect error is shown in an
		/// alert instead of being thrown. The device state is refreshed and the loading dialog
		/// hidden either way.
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

		#endregion

		#region Data and timers

		/// <summary>
		/// For each characteristic the handler is attached before StartUpdatesAsync and detached on
		/// failure, so a retry does not subscribe it twice. Four attempts are made, 100 ms apart:
		/// the first plus three retries. A null characteristic counts as started. After both
		/// succeed the page is marked ready and the heartbeat and refresh timers start.
		/// </summary>
		private async Task StartUpdatesAndTimersAsync()
		{
			int iRetryCount = 0;
			bool bUpdatesStarted = false;

			iRetryCount = 0;
			while (true)
			{
				try
				{
					if (readingCharacteristic != null)
					{
						readingCharacteristic.ValueUpdated += readingCharacteristicOnValueUpdated;
						await readingCharacteristic.StartUpdatesAsync();
					}

					bUpdatesStarted = true;
					break;
				}
				catch
				{
					if (readingCharacteristic != null)
					{
						readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
					}

					if (iRetryCount >= 3) { break; }

					iRetryCount++;
					await Task.Delay(100);
				}
			}

			if (!bUpdatesStarted)
			{
				await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
				DisconnectAndGoBackXPages(1);
				return;
			}



			if (App.SelectedDeviceType == DEVICETYPE.BT605)
			{
				iRetryCount = 0;
				bUpdatesStarted = false;
				while (true)
				{
					try
					{
						if (unitsCharacteristic != null)
						{
							unitsCharacteristic.ValueUpdated += unitsCharacteristicOnValueUpdated;
							await unitsCharacteristic.StartUpdatesAsync();
						}

						bUpdatesStarted = true;
						break;
					}
					catch
					{
						if (unitsCharacteristic != null)
						{
							unitsCharacteristic.ValueUpdated -= unitsCharacteristicOnValueUpdated;
						}
						if (iRetryCount >= 3) { break; }
						iRetryCount++;
						await Task.Delay(100);
					}
				}

				if (!bUpdatesStarted)
				{
					await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");
					DisconnectAndGoBackXPages(1);
					return;
				}
			}

			bConnectedAndReady = true;
			RaisePropertyChanged("bReportButtonEnabled");

			StartCheckForDisconnectTimer();

			await RefreshPage();

			_bHideProgressCursorAfterPageRefresh = true;
			StartPageRefreshTimer();
		}

		/// <summary>
		/// Sets the heartbeat flag so the immediate first tick passes and arms the first two-second
		/// window.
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

			checkForDisconnectTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
		}

		/// <summary>
		/// Runs on a timer thread and moves its work to the main thread. Example: a reading at 0.5
		/// s lets the tick at 2 s pass; with no reading between 2 s and 4 s, the tick at 4 s
		/// disconnects. The timer is not re-armed when the device is already disconnected or the
		/// check is stopped.
		/// </summary>
		public void CheckForDisconnectTimerCallback(object info)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				if (_checkForDisconnectTimerRunning)
				{
					if (_selectedDevice?.IsConnected == true)
					{
						if (_bReadingsUpdated)
						{
							//Connected
							_bReadingsUpdated = false;
							checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, System.Threading.Timeout.Infinite);
						}
						else
						{
							//Force Disconnect
							DisconnectAndSendConnectionLost();
						}
					}
				}
			});
		}

		/// <summary>
		/// _checkForDisconnectTimerRunning is still true here, so OnDeviceConnectionLost goes on to
		/// show the reconnect prompt.
		/// </summary>
		private async void DisconnectAndSendConnectionLost()
		{
			if (_selectedDevice.IsConnected)
			{
				await DisconnectDevice(_selectedDevice);
			}

			OnDeviceConnectionLost(this, new DeviceErrorEventArgs() { Device = _selectedDevice.Device });
		}

		private void StartPageRefreshTimer()
		{
			_pageRefreshTimerRunning = true;
			pageRefreshTimer.Change(0, System.Threading.Timeout.Infinite);
		}

		private void StopPageRefreshTimer()
		{
			_pageRefreshTimerRunning = false;
			pageRefreshTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
		}

		/// <summary>
		/// Re-armed only after RefreshPage completes, so ticks are 1000 ms apart plus the refresh
		/// time, and they stop once the device disconnects. The first tick after notifications
		/// start hides the connect progress dialog.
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

						if (_bHideProgressCursorAfterPageRefresh == true)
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

						pageRefreshTimer.Change(_pageRefreshmS, System.Threading.Timeout.Infinite);
					}
				}
			});
		}

		/// <summary>
		/// Stops the timers first, then always detaches the handlers. Notifications are stopped
		/// only while the device is still connected, and errors from that are ignored.
		/// </summary>
		private async Task StopUpdatesAndTimersAsync()
		{
			StopPageRefreshTimer();
			StopCheckForDisconnectTimer();

			bConnectedAndReady = false;
			RaisePropertyChanged("bReportButtonEnabled");

			if (readingCharacteristic != null)
			{
				readingCharacteristic.ValueUpdated -= readingCharacteristicOnValueUpdated;
			}
			if (unitsCharacteristic != null)
			{
				unitsCharacteristic.ValueUpdated -= unitsCharacteristicOnValueUpdated;
			}

			if (!_selectedDevice.IsConnected) { return; }

			try
			{
				if (readingCharacteristic != null)
				{
					await readingCharacteristic.StopUpdatesAsync();
				}


				if (App.SelectedDeviceType == DEVICETYPE.BT605)
				{
					if (unitsCharacteristic != null)
					{
						await unitsCharacteristic.StopUpdatesAsync();
					}

					if (batteryCharacteristic != null)
					{
						await batteryCharacteristic.StopUpdatesAsync();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion

		#region Update Characteristics

		/// <summary>
		/// Runs on the Bluetooth callback thread. It marks the heartbeat and forwards the raw
		/// string through MessagingCenter to ReadingCallBack.
		/// </summary>
		private void readingCharacteristicOnValueUpdated(object sender,
			CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
		{
			_bReadingsUpdated = true;

			MessagingCenter.Instance.Send(this, readingKey, characteristicUpdatedEventArgs.Characteristic.StringValue);
		}

		private void unitsCharacteristicOnValueUpdated(object sender,
			CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
		{
			// Spaces are removed before matching. Units are ignored during the countdown, and
			// unknown text leaves Device_Unit unchanged. The gauge's "Micron" maps to Microns
			// here, while the unit file and popup use the text "Microns".
			string value = characteristicUpdatedEventArgs.Characteristic.StringValue.Replace(" ", "");
			if (string.IsNullOrEmpty(value) == true)
			{
				return;
			}

			if (InitializeCheck)
			{
				return;
			}
			switch (value)
			{
				case "inHg":
					Device_Unit = VACUUMGAUGE_UNIT.inhg;
					break;
				case "Pa":
					Device_Unit = VACUUMGAUGE_UNIT.Pa;
					break;
				case "PSIA":
					Device_Unit = VACUUMGAUGE_UNIT.PSIA;
					break;
				case "Micron":
					Device_Unit = VACUUMGAUGE_UNIT.Microns;
					break;
				case "mTorr":
					Device_Unit = VACUUMGAUGE_UNIT.mTorr;
					break;
				case "Torr":
					Device_Unit = VACUUMGAUGE_UNIT.Torr;
					break;
				case "mbar":
					Device_Unit = VACUUMGAUGE_UNIT.mbar;
					break;
			}
		}

		#endregion

		#region Button Actions

		public RelayCommand OnLiveVacuumgaugeButtonClicked
		{
			get { return new RelayCommand(ShowLivePressureReport); }
		}

		/// <summary>
		/// Does nothing until notifications are running.
		/// </summary>
		private async void ShowLivePressureReport()
		{
			if (bReportButtonEnabled == false) { return; }

			await ShowReportPage(App.SelectedReadingType);
		}

		/// <summary>
		/// On the list tab it reports the selected saved record and captures the detail view as a
		/// JPEG; other tabs use live data. Notifications stop before the location lookup. The
		/// NotificationMessage is sent after navigating, so the report page receives
		/// "ViewReportPage-New".
		/// </summary>
		private async Task ShowReportPage(READINGTYPE reportType)
		{
			_userDialogs.ShowLoading("Getting GPS Location");
			if (App.SelectedReadingType == READINGTYPE.LISTVACUUMGAUGE)
			{
				if (VacuumSelectModel != null)
				{
					ISystemHelper systemHelper = DependencyService.Get<ISystemHelper>();
					currentReading.dVacuumgaugeRecordStartValue = VacuumSelectModel.StartValue;
					currentReading.dVacuumgaugeRecordEndValue = VacuumSelectModel.EndValue;
					currentReading.dVacuumgaugeRecordTime = VacuumSelectModel.Time;
					currentReading.dVacuumgaugeRecordStartTime = VacuumSelectModel.StartTimeStr;
					currentReading.dVacuumgaugeRecordEndTime = VacuumSelectModel.EndTimeStr;
					currentReading.dVacuumgaugeRecordGraphPath =
					systemHelper.ViewToCreateImageFile(VacuumSelectModel.Title, await VacuumgaugeDetailPage.Current.GetView().CaptureImageAsync(), Resources.Enums.CreateImageFormat.JPEG);

					PopupPageCloseCommand.Execute(null);
				}
			}
			else
			{
				UpdateReadingWithCurrentData();
			}

			await StopUpdatesAndTimersAsync();

			await currentReading.GetAndUpdateLocationData();

			currentReading.dtDateTimeReadingTaken = DateTime.Now;

			//Updata Values
			currentReading.dVacuumgaugeReadingValue = sReadingValue;
			currentReading.dVacuumgaugeReadingUnit = sViewUnit;

			currentReading.deviceType = App.SelectedDeviceType;

			currentReading.readingType = App.SelectedReadingType;


			currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;


			currentReading.guidParentID = App.SelectedJobDetails.guidItemID;

			currentReading.sJobID = App.SelectedJobDetails.sJobID;
			currentReading.sReferenceID = App.SelectedReadingType.Description();

			await _navigationService.NavigateToAsync("ViewReportPage", true);

			GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));
			_userDialogs.HideLoading();
		}

		#endregion

		/// <summary>
		/// Returns the factor that turns a value in the given unit into millibar. mbar and
		/// Initilize fall through to 0.
		/// </summary>
		private double mbarValueChange(VACUUMGAUGE_UNIT unit)
		{
			switch (unit)
			{
				case VACUUMGAUGE_UNIT.Pa:
					return 0.01;
				case VACUUMGAUGE_UNIT.inhg:
					return 33.8639;
				case VACUUMGAUGE_UNIT.Microns:
					return 0.0013332239;
				case VACUUMGAUGE_UNIT.mTorr:
					return 0.00133322;
				case VACUUMGAUGE_UNIT.Torr:
					return 1.33322;
				case VACUUMGAUGE_UNIT.PSIA:
					return 68.9476;
			}
			return 0;
		}

		/// <summary>
		/// Returns the factor that turns millibar into View_Unit, matching the second step of
		/// ValueChange. mbar and Initilize give 0.
		/// </summary>
		private double CalValue()
		{
			switch (View_Unit)
			{
				case VACUUMGAUGE_UNIT.Pa:
					return 100;
				case VACUUMGAUGE_UNIT.inhg:
					return 0.02953;
				case VACUUMGAUGE_UNIT.Microns:
					return 750.06156130264;
				case VACUUMGAUGE_UNIT.mTorr:
					return 750.06167382113;
				case VACUUMGAUGE_UNIT.Torr:
					return 0.750062;
				case VACUUMGAUGE_UNIT.PSIA:
					return 0.0145038;
			}
			return 0;
		}

		// Value_Unit => View_Unit View_UnitのUnitに変更
		public (double, double) ValueChange(double value, VACUUMGAUGE_UNIT unit)
		{
			// Same two steps as the one-argument overload, but the source unit is passed in and
			// nothing is rounded. Example: 2 Torr → 2.66644 mbar → View_Unit Pa gives 266.644. A
			// source of mbar is left as it is.
			switch (unit)
			{
				case VACUUMGAUGE_UNIT.Pa:
					value = value * 0.01;
					break;
				case VACUUMGAUGE_UNIT.inhg:
					value = value * 33.8639;
					break;
				case VACUUMGAUGE_UNIT.Microns:
					value = value * 0.0013332239;
					break;
				case VACUUMGAUGE_UNIT.mTorr:
					value = value * 0.00133322;
					break;
				case VACUUMGAUGE_UNIT.Torr:
					value = value * 1.33322;
					break;
				case VACUUMGAUGE_UNIT.PSIA:
					value = value * 68.9476;
					break;
			}
			var mbarvalue = value;
			switch (View_Unit)
			{
				case VACUUMGAUGE_UNIT.Pa:
					value = value * 100;
					break;
				case VACUUMGAUGE_UNIT.inhg:
					value = value * 0.02953;
					break;
				case VACUUMGAUGE_UNIT.Microns:
					value = value * 750.06156130264;
					break;
				case VACUUMGAUGE_UNIT.mTorr:
					value = value * 750.06167382113;
					break;
				case VACUUMGAUGE_UNIT.Torr:
					value = value * 0.750062;
					break;
				case VACUUMGAUGE_UNIT.PSIA:
					value = value * 0.0145038;
					break;
			}
			return (mbarvalue, value);
		}

		public (double, double) ValueChange(double value)
		{
			// The first step turns the gauge's own unit into millibar; mbar input passes through
			// unchanged.
			switch (Device_Unit)
			{
				case VACUUMGAUGE_UNIT.Pa:
					value = value * 0.01;
					break;
				case VACUUMGAUGE_UNIT.inhg:
					value = value * 33.8639;
					break;
				case VACUUMGAUGE_UNIT.Microns:
					value = value * 0.0013332239;
					break;
				case VACUUMGAUGE_UNIT.mTorr:
					value = value * 0.00133322;
					break;
				case VACUUMGAUGE_UNIT.Torr:
					value = value * 1.33322;
					break;
				case VACUUMGAUGE_UNIT.PSIA:
					value = value * 68.9476;
					break;
			}
			var mbarvalue = value;
			var decimalPoint = 0;
			// The second step turns millibar into the unit the user picked, with a number of
			// decimals for each unit. A View_Unit of mbar keeps the millibar value.
			switch (View_Unit)
			{
				case VACUUMGAUGE_UNIT.mbar:
					decimalPoint = 3;
					break;
				case VACUUMGAUGE_UNIT.Pa:
					value = value * 100;
					decimalPoint = 1;
					break;
				case VACUUMGAUGE_UNIT.inhg:
					value = value * 0.02953;
					decimalPoint = 3;
					break;
				case VACUUMGAUGE_UNIT.Microns:
					value = value * 750.06156130264;
					decimalPoint = 0;
					break;
				case VACUUMGAUGE_UNIT.mTorr:
					value = value * 750.06167382113;
					decimalPoint = 0;
					break;
				case VACUUMGAUGE_UNIT.Torr:
					value = value * 0.750062;
					decimalPoint = 3;
					break;
				case VACUUMGAUGE_UNIT.PSIA:
					value = value * 0.0145038;
					decimalPoint = 3;
					break;
			}

			// Example: Device_Unit Pa, value 1500 → 15 mbar. With View_Unit inHg, 15 × 0.02953 =
			// 0.44295, shown as 0.443.
			return (mbarvalue, System.Math.Round(value, decimalPoint));
		}

		//設定を変更したときの計算　View_Unit(今設定されているUnit)=>Unit(変更するUnit)
		public double UnitChange(double value)
		{
			// Input must be in millibar, as stored in Values. Microns and mTorr round to whole
			// numbers, and Initilize leaves the value only rounded. Example: 0.66661195 mbar with
			// View_Unit Torr gives 0.5.
			var decimalPoint = 0;
			switch (View_Unit)
			{
				case VACUUMGAUGE_UNIT.mbar:
					decimalPoint = 3;
					break;
				case VACUUMGAUGE_UNIT.Pa:
					value = value * 100;
					decimalPoint = 1;
					break;
				case VACUUMGAUGE_UNIT.inhg:
					value = value * 0.02953;
					decimalPoint = 3;
					break;
				case VACUUMGAUGE_UNIT.Microns:
					value = value * 750.06156130264;
					break;
				case VACUUMGAUGE_UNIT.mTorr:
					value = value * 750.06167382113;
					break;
				case VACUUMGAUGE_UNIT.Torr:
					value = value * 0.750062;
					decimalPoint = 3;
					break;
				case VACUUMGAUGE_UNIT.PSIA:
					value = value * 0.0145038;
					decimalPoint = 3;
					break;
			}
			return Math.Round(value, decimalPoint);
		}

		/// <summary>
		/// Hardware and firmware versions are left empty because the gauge's values for them are
		/// never read.
		/// </summary>
		private void UpdateReadingWithCurrentData()
		{
			currentReading.sSerialNumber = sSerialNumber;

			currentReading.sHardwareVersion = "";
			currentReading.sFirmwareVersion = "";

			currentReading.dtDateTimeReadingTaken = DateTime.Now;
		}

		private List<(DateTime, double)> Values { get; set; }

		/// <summary>
		/// Called every refresh tick and on connect and tab change. A graph point is added only
		/// when a numeric reading exists, the unit is known and the graph exists. Values gets
		/// millibar and the line gets the display value, and graph errors are swallowed.
		/// </summary>
		public async Task RefreshPage()
		{
			RaisePropertyChanged("sPageTitle");

			// Counts refresh calls in the 1 to 5 cycle described at the field.
			iBatteryRefreshPageCount++;

			if (iBatteryRefreshPageCount > iReadBatteryEveryXRefreshPage)
			{
				iBatteryRefreshPageCount = 0;
			}

			RaisePropertyChanged("sDateTime");
			RaisePropertyChanged("sBatteryPercentage");

			try
			{
				if ((string.IsNullOrEmpty(sVacuumReadingCharacteristicReading) == false) &&
								(View_Unit != VACUUMGAUGE_UNIT.Initilize) &&
								!sVacuumReadingCharacteristicReading.Contains(valueEmpty) &&
								(GraphModel != null) && (GraphLineItem != null))
				{
					DateTime dtNow = DateTime.Now;


					try
					{
						//チャート上の値追加
						Values.Add((dtNow, dvacuumReadingCharacteristicValue));
						GraphModel.ChartUpdata(dtNow, GraphLineItem, _selectedDevice.sName, dVacuumGraphValue);
						RaisePropertyChanged("GraphModel");
						RaisePropertyChanged("GraphLineItem");
					}
					catch (Exception)
					{
					}
				}
			}
			catch (Exception)
			{
			}

			if (App.SelectedReadingType == READINGTYPE.LIVEVACUUMGAUGE)
			{
				if (Record_State == VACUUMRECORD_STATE.START)
				{
					// Elapsed time counts refresh ticks, not the clock: 90 ticks show 00:01:30.
					Time = Time.AddSeconds(1);
					recordTime = Time.ToString("HH:mm:ss");
					RaisePropertyChanged(nameof(sRecordTime));
				}
				else
				{
					// True whenever the reading text is not the placeholder.
					isEmptyValueVisible = !sReadingValue.Contains(valueEmpty);
					RaisePropertyChanged("IsEmptyValueVisible");
				}

				RaisePropertyChanged("sReadingValue");
				RaisePropertyChanged("sViewUnit");
			}
			else if (App.SelectedReadingType == READINGTYPE.GRAPHVACUUMGAUGE)
			{
				// The clear button appears only once the line has at least one point.
				if (GraphLineItem.Points.Count < 1)
				{
					isGraphClearVisible = false;
				}
				else
				{
					isGraphClearVisible = true;
				}
				if (GraphModel != null)
				{
					GraphModel.ChartResize();
				}
				RaisePropertyChanged("GraphModel");
				RaisePropertyChanged("GraphLineItem");
				RaisePropertyChanged("IsGraphClearVisible");
			}
			else if (App.SelectedReadingType == READINGTYPE.LISTVACUUMGAUGE)
			{
				RaisePropertyChanged("VacuumDatas");
			}
		}

		#region Info

		public RelayCommand OnInfoButtonClicked
		{
			get
			{
				return new RelayCommand(() => { App.ShowDeviceInfo(sSerialNumber, "", ""); });
			}
		}
		#endregion

		#region popup

		public ObservableCollection<UnitListModel> UnitLists { get; set; }
		UnitListModel selectUnit;

		/// <summary>
		/// Maps the chosen text to View_Unit, saves it with Unit_Set and reconverts records and the
		/// graph. selectUnit always goes back to null, so picking the same unit again still fires.
		/// </summary>
		public UnitListModel SelectUnit
		{
			get => selectUnit;
			set
			{
				if (selectUnit != value)
				{
					if (!value.Equals(sViewUnit))
					{
						switch (value.Unit)
						{
							case "Pa":
								View_Unit = VACUUMGAUGE_UNIT.Pa;
								break;
							case "PSIA":
								View_Unit = VACUUMGAUGE_UNIT.PSIA;
								break;
							case "Microns":
								View_Unit = VACUUMGAUGE_UNIT.Microns;
								break;
							case "mTorr":
								View_Unit = VACUUMGAUGE_UNIT.mTorr;
								break;
							case "Torr":
								View_Unit = VACUUMGAUGE_UNIT.Torr;
								break;
							case "mbar":
								View_Unit = VACUUMGAUGE_UNIT.mbar;
								break;
							case "inHg":
								View_Unit = VACUUMGAUGE_UNIT.inhg;
								break;
						}
						Unit_Set();
						UnitChange();
					}

					ClosePopupPage();
				}
				selectUnit = null;
			}
		}

		/// <summary>
		/// Runs on the main thread. Each saved record reconverts itself. The graph is rebuilt from
		/// the millibar Values: the old line is removed and every point is redrawn through
		/// UnitChange(double) under the new title. With no points only the title changes.
		/// </summary>
		public void UnitChange()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				if ((RecordList != null) && (RecordList.Count > 0))
				{

					foreach (var model in RecordList)
					{
						model.UnitChange();
					}
					RaisePropertyChanged("RecordList");
				}

				if ((Values != null) && (Values.Count > 0))
				{
					GraphModel.RemoveLine(GraphLineItem);
					GraphLineItem = new OxyPlot.Series.LineSeries
					{
						Title = $"{sViewUnit}  "
					};

					for (int i = 0; i < this.Values.Count; i++)
					{
						var (time, value) = this.Values[i];

						var temValue = UnitChange(value);

						GraphModel.ChartUpdata(time, GraphLineItem, sViewUnit, temValue);
					}
				}
				else
				{
					GraphLineItem.Title = $"{sViewUnit}  ";
					RaisePropertyChanged("Title");
				}
				RaisePropertyChanged("GraphLineItem");
				RaisePropertyChanged("GraphModel");
				RaisePropertyChanged("VacuumDatas");
			});
		}
		/// <summary>
		/// Pops every open popup; an empty stack is left alone.
		/// </summary>
		public void ClosePopupPage()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
				{
					await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
				}
			});
		}
		#endregion

		#region SetPoint

		/// <summary>
		/// Pads an axis maximum by a step that depends on its size. Examples: 1500 → 1700, 50 → 60,
		/// 150000 → 170000. Exactly 1000 falls to the last branch and gives 1010.
		/// </summary>
		public double MaximumValue(double y)
		{
			if (y > 100000)
			{
				y += 20000;
			}
			else if (y > 10000)
			{
				y += 2000;
			}
			else if (y > 1000)
			{
				y += 200;
			}
			else
			{
				y += 10;
			}

			return y;
		}

		/// <summary>
		/// Lowers an axis minimum by a step that depends on its size. Examples: 1000 → 800, 99 →
		/// 89. Small values can go negative: 5 → −5.
		/// </summary>
		public double MinimunValue(double y)
		{
			if (y >= 10000)
			{
				y -= 2000;
			}
			else if (y >= 1000)
			{
				y -= 200;
			}
			else if (y >= 100)
			{
				y -= 20;
			}
			else
			{
				y -= 10;
			}

			return y;
		}

		public VACUUMGAUGE_UNIT Zeroring_Unit { get; set; }

		public double ZeroingValue { get; set; }

		public VACUUMGAUGE_UNIT Device_Unit { get; set; }

		VACUUMGAUGE_UNIT vacuumgauge_Unit;

		/// <summary>
		/// Also assigns when the label text is empty, so after ClearData the same unit is applied
		/// again and its label restored. Initilize is stored but leaves the label as it was.
		/// </summary>
		public VACUUMGAUGE_UNIT View_Unit
		{
			get => vacuumgauge_Unit;
			set
			{
				if ((vacuumgauge_Unit != value) || (string.IsNullOrEmpty(viewUnit)))
				{
					vacuumgauge_Unit = value;
					if (value != VACUUMGAUGE_UNIT.Initilize)
					{
						viewUnit = value.Description();
						RaisePropertyChanged("sViewUnit");
					}
				}
			}
		}

		#endregion


		#region mydata.vacuumgauge

		VacuumDataListModel vacuumSelectModel;
		/// <summary>
		/// Selecting a record whose DetailCheck is false runs its ViewDetailCommand.
		/// </summary>
		public VacuumDataListModel VacuumSelectModel
		{
			get => vacuumSelectModel;
			set
			{
				this.AutoSetProperty(ref vacuumSelectModel, value, nameof(VacuumSelectModel));
				if ((value != null) && (!value.DetailCheck))
				{
					value.ViewDetailCommand.Execute(null);
				}
			}
		}

		PlotGraphModel detailGraphModel;
		public PlotGraphModel DetailGraphModel
		{
			get => detailGraphModel;
			set
			{
				this.AutoSetProperty(ref detailGraphModel, value, nameof(DetailGraphModel));
			}
		}

		public string sCancelButtonLabel
		{
			get => "Cancel";
		}

		string recordBTName;
		public string sRecordBTName
		{
			get => recordBTName;
		}

		public bool TargetValueCheck { get; set; }

		/// <summary>
		/// The displayed text. It can be the countdown, the placeholder or a number, and the record
		/// commands test it for the placeholder.
		/// </summary>
		public string sReadingValue
		{
			get => sVacuumReadingCharacteristicReading;
		}

		string viewUnit;
		public string sViewUnit
		{
			get => viewUnit;
		}


		public ObservableCollection<VacuumDataListModel> VacuumDatas
		{
			get => vacuumDataList;
			set => this.AutoSetProperty(ref vacuumDataList, value, nameof(VacuumDatas));
		}

		bool isRecordVisible;
		public bool IsRecordVisible
		{
			get => isRecordVisible;
		}

		bool isEmptyValueVisible;
		public bool IsEmptyValueVisible
		{
			get => isEmptyValueVisible;
		}

		bool isGraphClearVisible;
		public bool IsGraphClearVisible
		{
			get => isGraphClearVisible;
		}

		bool isListGraphVisible;
		public bool IsListGraphVisible
		{
			get => isListGraphVisible;
		}

		private int Count { get; set; }

		/// <summary>
		/// Elapsed recording time held as a DateTime set to midnight by RecordStartCommand, so
		/// "HH:mm:ss" formats it directly. Only hours up to 23 are shown.
		/// </summary>
		public DateTime Time { get; set; }

		public string RecordTitle { get; set; }

		string recordTime;
		public string sRecordTime
		{
			get => recordTime;
		}
		public VacuumDataListModel TempModel { get; set; }

		public VacuumDataListModel RecordModel { get; set; }

		public ObservableCollection<VacuumDataListModel> RecordList { get; set; }
		/// <summary>
		/// Reads the first line of the file written by Unit_Set. A missing folder or file gives
		/// Microns. Unknown text gives Initilize. A file that cannot be read is deleted and Microns
		/// returned.
		/// </summary>
		public VACUUMGAUGE_UNIT Unit_Get()
		{
			if (!Directory.Exists(Unitdirectory))
			{
				return VACUUMGAUGE_UNIT.Microns;
			}
			var File = Path.Combine(Unitdirectory, "Unit");
			if (System.IO.File.Exists(File))
			{
				try
				{
					string str = System.IO.File.OpenText(File).ReadLine();
					switch (str)
					{
						case "Pa":
							return VACUUMGAUGE_UNIT.Pa;
						case "PSIA":
							return VACUUMGAUGE_UNIT.PSIA;
						case "Microns":
							return VACUUMGAUGE_UNIT.Microns;
						case "mTorr":
							return VACUUMGAUGE_UNIT.mTorr;
						case "Torr":
							return VACUUMGAUGE_UNIT.Torr;
						case "mbar":
							return VACUUMGAUGE_UNIT.mbar;
						case "inHg":
							return VACUUMGAUGE_UNIT.inhg;
						default:
							return VACUUMGAUGE_UNIT.Initilize;
					}
				}
				catch
				{
					System.IO.File.Delete(File);
					return VACUUMGAUGE_UNIT.Microns;
				}

			}
			return VACUUMGAUGE_UNIT.Microns;
		}
		/// <summary>
		/// Writes the label text of View_Unit. The round trip through Unit_Get works only when that
		/// text equals one of the strings Unit_Get matches.
		/// </summary>
		public void Unit_Set()
		{
			if (!Directory.Exists(Unitdirectory))
			{
				Directory.CreateDirectory(Unitdirectory);
			}

			var File = Path.Combine(Unitdirectory, "Unit");

			if (System.IO.File.Exists(File))
			{
				System.IO.File.Delete(File);
			}
			System.IO.File.WriteAllText(File, sViewUnit);
		}

		/// <summary>
		/// Refuses while the gauge shows the placeholder. It resets the record data and moves to
		/// Ready, which records nothing yet; the next press of the stop command starts sampling.
		/// </summary>
		public ICommand RecordStartCommand
		{
			get
			{
				return new Xamarin.Forms.Command(async () =>
				{

					if (sReadingValue.Contains(valueEmpty))
					{
						_userDialogs.Toast($"The vacuum gauge is not reading.\nCheck the vacuum gauge.");
					}
					else
					{

						Count = 0;
						RecordModel = null;
						dTargetValue = double.NaN;
						TargetValueCheck = false;
						Record_State = VACUUMRECORD_STATE.Ready;

						RecordValues.Clear();
						Time = new DateTime(2000, 1, 1, 0, 0, 0);
						recordTime = Time.ToString("HH:mm:ss");
						recordBTName = Record_State.Description();
						liveVacuumgaugePage.RecordFadeOff();
						isRecordVisible = true;

						await liveVacuumgaugePage.ViewOn();

						RaisePropertyChanged(nameof(RecordModel));
						RaisePropertyChanged(nameof(sRecordTime));
						RaisePropertyChanged(nameof(sRecordBTName));
						RaisePropertyChanged(nameof(IsRecordVisible));
						RaisePropertyChanged(nameof(RecordList));
						RaisePropertyChanged(nameof(RecordTitle));
					}
				});
			}
		}

		#region Time Save

		/// <summary>
		/// Each saved recording is one file here named by its Title. ClearData loads this folder
		/// and DeleteRecord removes from it.
		/// </summary>
		string directory
		{
			get => Path.Combine(DependencyService.Get<ISystemHelper>().GetExternalCacheDirectory(), "VacuumRecords");
		}

		private string Unitdirectory
		{
			get => Path.Combine(DependencyService.Get<ISystemHelper>().GetExternalCacheDirectory(), "Units");
		}

		#endregion

		/// <summary>
		/// State machine: Ready → START creates the model with the start value. START → STOP ends
		/// sampling. STOP → SAVE opens the title popup. SAVE → NONE stores the record. The last
		/// branch handles START.
		/// </summary>
		public ICommand RecordStopCommand
		{
			get
			{
				return new Xamarin.Forms.Command(async () =>
				{

					if (sReadingValue.Contains(valueEmpty))
					{
						_userDialogs.Toast($"The vacuum gauge is not reading.\nCheck the vacuum gauge.");
					}
					else
					{
						//ready
						if (Record_State == VACUUMRECORD_STATE.Ready)
						{
							Record_State = VACUUMRECORD_STATE.START;
							RecordModel = new VacuumDataListModel("", sReadingValue, dvacuumReadingCharacteristicValue);
						}
						else if (Record_State == VACUUMRECORD_STATE.STOP)
						{
							Record_State = VACUUMRECORD_STATE.SAVE;
							await liveVacuumgaugePage.ViewOff();
							//不要とは思うが一応
							isRecordVisible = false;
							//popup表示
							if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0)
							{
								await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new VacuumgaugePopupPage());
							}
						}
						else if (Record_State == VACUUMRECORD_STATE.SAVE)
						{
							if (string.IsNullOrEmpty(RecordTitle))
							{
								_userDialogs.Toast("Record titles cannot be blank.");
								return;
							}
							else
							{
								if (RecordList.Count != 0)
								{
									// Titles are compared exactly. Since a title is also the file
									// name, this check is what stops one record from replacing
									// another's file.
									if (RecordList.Where(ex => ex.Title.Equals(RecordTitle)).FirstOrDefault() != null)
									{
										_userDialogs.Toast($"Please change the name is duplicate");
										return;
									}
								}
								// The state stays SAVE until the title is accepted, so after a blank or
								// duplicate name the next Save stores the record as it was stopped.
								Record_State = VACUUMRECORD_STATE.NONE;
								RecordModel.Title = RecordTitle;

								RecordList.Add(RecordModel);

								// Times are stored as Ticks in an array parallel to the values,
								// matching the VacuumRecordSaveModel that ClearData reads back.
								int count = RecordModel.dValues.Count;

								long[] dtTime = new long[count];
								double[] dValue = new double[count];

								for (int i = 0; i < RecordModel.dValues.Count; i++)
								{
									var (time, value) = RecordModel.dValues[i];
									dtTime[i] = time.Ticks;
									dValue[i] = value;
								}

								var data = JsonConvert.SerializeObject(new VacuumRecordSaveModel
								{
									Times = dtTime,
									Values = dValue,
									Time = RecordModel.Time,
									Title = RecordModel.Title,
									StartTime = RecordModel.StartTime,
									StartValue = RecordModel.dStartValue,
									StartTimeStr = RecordModel.StartTimeStr,
									EndValue = RecordModel.dEndValue,
									EndTimeStr = RecordModel.EndTimeStr
								});

								if (!Directory.Exists(directory))
								{
									Directory.CreateDirectory(directory);
								}

								var File = Path.Combine(directory, RecordModel.Title);

								if (System.IO.File.Exists(File))
								{
									System.IO.File.Delete(File);
								}

								System.IO.File.WriteAllText(File, data);

								RecordModel = null;
								PopupPageCloseCommand.Execute(null);

								_userDialogs.Toast($"Saved in List tab.");
							}
						}
						else
						{
							Record_State = VACUUMRECORD_STATE.STOP;

							// The end value is the current reading. If the placeholder is showing,
							// the millibar value of the last recorded sample is used instead.
							RecordModel.Stop(Time.ToString("HH:mm:ss"),
								!sReadingValue.Contains(valueEmpty) ? sReadingValue : RecordValues[RecordValues.Count - 1].Item2.ToString(),
								dvacuumReadingCharacteristicValue, RecordValues);
						}
						recordBTName = Record_State.Description();
						RaisePropertyChanged(nameof(RecordModel));
						RaisePropertyChanged(nameof(RecordList));
						RaisePropertyChanged(nameof(RecordTitle));
						RaisePropertyChanged(nameof(sRecordBTName));
						RaisePropertyChanged(nameof(IsRecordVisible));
					}
				});
			}
		}

		/// <summary>
		/// Clears only the in-memory list. The files stay in the records folder, so ClearData lists
		/// them again for the next device.
		/// </summary>
		public ICommand RecordClearCommand
		{
			get
			{
				return new Xamarin.Forms.Command(() =>
				{
					RecordList.Clear();
					RaisePropertyChanged("RecordList");
				});
			}
		}

		/// <summary>
		/// Values is cleared with the points so a later unit change does not redraw old data.
		/// </summary>
		public ICommand GraphClearCommand
		{
			get
			{
				return new Xamarin.Forms.Command(() =>
				{
					Values.Clear();
					GraphLineItem.Points.Clear();
					GraphModel.DefaultValue();
				});
			}
		}

		public ICommand LiveVacuumReportCommand
		{
			get
			{
				return new Xamarin.Forms.Command(() =>
				{

				});
			}
		}

		public ICommand LiveGraphReportCommand
		{
			get
			{
				return new Xamarin.Forms.Command(() =>
				{

				});
			}
		}

		/// <summary>
		/// Builds the unit list once from Units with fixed color and size, then opens the selection
		/// popup.
		/// </summary>
		public ICommand UnitSelectCommand
		{
			get
			{
				return new Xamarin.Forms.Command(async () =>
				{
					if (UnitLists == null)
					{
						List<UnitListModel> units = new List<UnitListModel>();
						for (int i = 0; i < Units.Length; i++)
						{
							units.Add(new UnitListModel(Units[i], Color.Black, 20));
						}
						UnitLists = new ObservableCollection<UnitListModel>(units);
					}

					RaisePropertyChanged(nameof(UnitLists));
					await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new VacuumgaugeUnitSelectPopupPage());
				});
			}
		}

		/// <summary>
		/// Hides the record panel and drops the model. RecordValues is kept until the next start
		/// clears it.
		/// </summary>
		public ICommand RecordCancelCommand
		{
			get
			{
				return new Xamarin.Forms.Command(async () =>
				{
					await liveVacuumgaugePage.ViewOff();

					Record_State = VACUUMRECORD_STATE.NONE;
					isRecordVisible = false;

					RecordModel = null;
					RaisePropertyChanged(nameof(RecordList));
					RaisePropertyChanged(nameof(RecordTitle));
					RaisePropertyChanged(nameof(IsRecordVisible));
				});
			}
		}

		//Popup Cancel
		public ICommand PopupPageCloseCommand
		{
			get
			{
				return new Xamarin.Forms.Command(() =>
				{
					ClosePopupPage();
				});
			}
		}
		#endregion

		/// <summary>
		/// Static, so battery reads from any instance of this view model run one at a time.
		/// </summary>
		private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);

		/// <summary>
		/// An empty argument reads the characteristic. Above 50 shows green, 26 to 50 dark orange,
		/// and 25 or less red. Example: "40" → dark orange, "40%". Text that is not a number shows
		/// "----" in black.
		/// </summary>
		private async void ReadOBDELIA605Battery(string bat = "")
		{
			await semaphoreSlimBLE.WaitAsync();
			try
			{
				if (String.IsNullOrEmpty(bat))
				{
					await batteryCharacteristic.ReadAsync();

					bat = batteryCharacteristic.StringValue;
				}
				if (int.TryParse(bat, out var value))
				{
					if (value > 50)
					{
						ColorBatteryPercentage = Color.Green;
					}
					else if (value <= 50 && value > 25)
					{
						ColorBatteryPercentage = Color.DarkOrange;
					}
					else
					{
						ColorBatteryPercentage = Color.Red;
					}

					_sBatteryPercentage = value + "%";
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
	}
}
