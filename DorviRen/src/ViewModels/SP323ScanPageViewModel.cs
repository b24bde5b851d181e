/*
 * Drives a page that keeps scanning for Bluetooth LE devices and lists only those whose advertised
 * name parses to SP323 or SP341. Each scan runs until the adapter's timeout. Discoveries during
 * the scan go into a per-scan list and a displayed list. When the timeout fires, displayed entries
 * not seen again are dropped and a new scan starts, so the page loops until it disappears. Picking
 * a listed device stops scanning, records its type and sends a connect message with the device,
 * then navigates back one page.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using Plugin.BLE.Abstractions.Contracts;
using System.Collections.ObjectModel;
using DorviRen.Models;
using Plugin.BLE.Abstractions.Exceptions;
using System.Threading;
using Acr.UserDialogs;
using Xamarin.Forms;
using DorviRen.Navigation;
using GalaSoft.MvvmLight.Messaging;
using DorviRen.Resources;
using System.Threading.Tasks;
using System.Linq;
using DorviRen.Interfaces;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// View model bound to the scan page; the Bluetooth adapter comes from the base class via the
    /// constructor.
    /// </summary>
    public class SP323ScanPageViewModel : BaseViewModel
    {
        #region Constructor
        private INavigationServiceOBDELIA _navigationService;

        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Token for the scan in progress, replaced on every scan start and cancelled and disposed
        /// when the page disappears.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Selection only proceeds to connecting when this is 0; any other value makes every
        /// selection report "Device Not Recognised".
        /// </summary>
        public int iType;
        #endregion

        #region Page Text
        public string sPageTitle
        {
            get { return "Available OBDELIA Devices"; }
        }

        public string sCompatibleDevicesText
        {
            get { return "Compatible Devices"; }
        }

        public string sSP323Text
        {
            get { return "SP323 - Pipe Clamp Temperature"; }
        }

        public string sSP341Text
        {
            get { return "SP341 - Temperature Thermometer"; }
        }
        #endregion

        #region Font Size
        public int iLocationDisabledTextFontSize
        {
            get { return Device.RuntimePlatform == Device.iOS ? App.ScaleSize(16) : App.ScaleSize(16); }
        }

        public int iStateTextFontSize
        {
            get { return Device.RuntimePlatform == Device.iOS ? App.ScaleSize(16) : App.ScaleSize(16); }
        }

        public int iTextFontSize
        {
            get { return Device.RuntimePlatform == Device.iOS ? App.ScaleSize(10) : App.ScaleSize(10); }
        }
        #endregion

        #region Height Ajustments
        public Thickness paddingMainGrid
        {
            get { return Device.RuntimePlatform == Device.iOS ? new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(25)) : new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(25)); }
        }
        #endregion

        #region Width Ajustments
        public Thickness paddingCompatibleStackPanel
        {
            get { return Device.RuntimePlatform == Device.iOS ? new Thickness(App.ScaleSize(5), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(0)) : new Thickness(App.ScaleSize(5), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(0)); }
        }
        #endregion

        /// <summary>
        /// Swapping the SimpleIoc registration makes the next lookup build a new view model rather
        /// than reuse this one, whose lists and handlers would otherwise carry over.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<SP323ScanPageViewModel>();
            SimpleIoc.Default.Register<SP323ScanPageViewModel>();
            this.Cleanup();
        }

        /// <summary>
        /// Only the navigation service is null-checked; the Bluetooth and dialog services are used
        /// without checks in the handlers and scan methods.
        /// </summary>
        public SP323ScanPageViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException("navigationService");
            _bluetoothLe = bluetoothLe;
            _userDialogs = userDialogs;
        }

        /// <summary>
        /// Each appearance resets both lists and starts a fresh scan cycle.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            // Removing each handler before adding it keeps repeated appearances from attaching it
            // twice, which would process every event more than once.
            _bluetoothLe.StateChanged -= OnStateChanged;
            _bluetoothLe.StateChanged += OnStateChanged;

            Adapter.DeviceDiscovered -= OnDeviceDiscovered;
            Adapter.DeviceDiscovered += OnDeviceDiscovered;

            Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
            Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;

            // The timeout decides how long one scan runs before the timeout handler prunes the
            // list and restarts scanning.
            Adapter.ScanTimeout = App.SettingsData.iBTScanTimeout;

            RaisePropertyChanged(() => IsLocationServciesOn);
            RaisePropertyChanged(() => IsStateOn);
            RaisePropertyChanged(() => StateText);

            currentDeviceList.Clear();
            displayDeviceList.Clear();

            StartScanningforDevices();
        }

        /// <summary>
        /// Detaching handlers and cancelling the token stops the restart loop, since only the
        /// timeout and state handlers start new scans.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();

            _bluetoothLe.StateChanged -= OnStateChanged;

            Adapter.DeviceDiscovered -= OnDeviceDiscovered;
            Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;

            CleanupCancellationToken();
        }

        #region Combined Device List
        /// <summary>
        /// Devices seen during the current scan only; cleared at every scan start and used at
        /// timeout to decide which displayed devices are still present.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> currentDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();
        #endregion

        #region Device List
        /// <summary>
        /// The bound list, kept across scans so entries do not flicker; it shrinks only at scan
        /// timeout.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> displayDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();
        #endregion

        #region Selected Device & Send to Temperature View
        /// <summary>
        /// Reads the adapter directly, so the page only updates when a change notification is
        /// raised around scan start, stop and timeout.
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                bool isScanning = Adapter.IsScanning;
                return Adapter.IsScanning;
            }
        }

        /// <summary>
        /// Only Android asks the platform helper; a failing lookup counts as off, and every other
        /// platform reports on.
        /// </summary>
        public bool IsLocationServciesOn
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    try
                    {
                        return DependencyService.Get<ISystemHelper>().IsLocationServicesOn();
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public string sLocationDisabledText
        {
            get { return "Location Services Disabled"; }
        }

        public bool IsStateOn
        {
            get { return _bluetoothLe.IsOn; }
        }

        public string StateText
        {
            get { return GetStateText(); }
        }

        /// <summary>
        /// The getter always returns null so the bound list never keeps a highlighted item and the
        /// same device can be tapped again; the setter only passes on non-null picks.
        /// </summary>
        public DeviceListItemModel SelectedDevice
        {
            get { return null; }
            set
            {
                if (value != null)
                {
                    HandleSelectedDevice(value);
                }
                RaisePropertyChanged(() => SelectedDevice);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Any Bluetooth state change refreshes the state bindings and starts a new scan.
        /// </summary>
        void OnStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            RaisePropertyChanged(() => IsStateOn);
            RaisePropertyChanged(() => StateText);

            StartScanningforDevices();
        }
        #endregion
        #region Bluetooth States
        /// <summary>
        /// Maps the plugin's Bluetooth state to the status text shown on the page; Unknown and any
        /// unlisted state give an empty string.
        /// </summary>
        string GetStateText()
        {
            switch (_bluetoothLe.State)
            {
                case BluetoothState.Unknown:
                    return "";
                case BluetoothState.Unavailable:
                    return "BLE is not available on this device.";
                case BluetoothState.Unauthorized:
                    return "You are not allowed to use BLE.";
                case BluetoothState.TurningOn:
                    return "BLE is warming up, please wait.";
                case BluetoothState.On:
                    return "BLE is on.";
                case BluetoothState.TurningOff:
                    return "BLE is turning off. That's sad!";
                case BluetoothState.Off:
                    return "BLE is off. Turn it on!";
                default:
                    return "";
            }
        }
        #endregion

        #region Scan Handling
        /// <summary>
        /// Runs when one scan times out: displayed devices whose Id was not found during this scan
        /// are removed.
        /// </summary>
        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            List<int> indexes = new List<int>();
            var currentIndex = 0;

            foreach (DeviceListItemModel displayDevice in displayDeviceList)
            {
                DeviceListItemModel currentDevice = currentDeviceList.FirstOrDefault(d => d.Device.Id == displayDevice.Id);
                if (currentDevice == null)
                {
                    //Remove from displayDevice List
                    indexes.Add(displayDeviceList.IndexOf(displayDevice));
                }
            }

            // Removing from the highest index down keeps the remaining indexes valid; with indexes
            // [1, 3], item 3 goes first, then item 1, which is still at position 1.
            currentIndex = indexes.Count() - 1;
            for (; currentIndex >= 0; currentIndex--)
            {
                // The bounds check skips an index that no longer fits the list if it shrank after
                // the indexes were gathered.
                if (indexes[currentIndex] < displayDeviceList.Count)
                {
                    displayDeviceList.RemoveAt(indexes[currentIndex]);
                }
            }

            RaisePropertyChanged(() => IsRefreshing);

            RaisePropertyChanged(() => IsLocationServciesOn);
            RaisePropertyChanged(() => IsStateOn);
            RaisePropertyChanged(() => StateText);

            RaisePropertyChanged(() => displayDeviceList);

            // Restarting here is what makes scanning continuous while the page is shown.
            StartScanningforDevices();
        }
        #endregion
        #region Device Discovery Handling
        void OnDeviceDiscovered(object sender, DeviceEventArgs args)
        {
            AddOrUpdateDeviceList(args.Device);
        }

        /// <summary>
        /// Parses the advertised name into a model name and an identifier, then updates or adds the
        /// device in both lists by Id.
        /// </summary>
        void AddOrUpdateDeviceList(Plugin.BLE.Abstractions.Contracts.IDevice device)
        {
            // Discovery events may arrive off the UI thread, and the bound collections must change
            // on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Name parsing example: "SP323 1234" splits on the space into two parts,
                    // giving name SP323 and identifier 1234. "SP341-ABC" has no space, so the
                    // hyphen split gives SP341 and ABC. A null name, or one that fits neither
                    // form, throws inside the try, and the device is skipped.
                    string[] arrDeviceInfo = device?.Name?.Split(' ');
                    string[] arrDeviceInfo2 = device?.Name?.Split('-');

                    string sName;
                    string sManufacturerID;

                    if (arrDeviceInfo != null)
                    {
                        if (arrDeviceInfo.Length == 2)
                        {
                            sName = arrDeviceInfo[0];
                            sManufacturerID = arrDeviceInfo[1];
                        }
                        else
                        {
                            sName = arrDeviceInfo2[0];
                            sManufacturerID = arrDeviceInfo2[1];
                        }
                    }
                    else
                    {
                        sName = arrDeviceInfo2[0];
                        sManufacturerID = arrDeviceInfo2[1];
                    }

                    // Only an exact name match is accepted, so names with any other prefix or
                    // suffix never reach the lists.
                    if (sName.Equals("SP341") || sName.Equals("SP323"))
                    {
                        //Update or Add Current Device List
                        DeviceListItemModel currentDevice = currentDeviceList.FirstOrDefault(d => d.Device.Id == device.Id);
                        // An existing entry is updated in place, so the list holds at most one
                        // item per device Id.
                        if (currentDevice != null)
                        {
                            currentDevice.Update(null, sName, sManufacturerID);
                            RaisePropertyChanged(() => currentDeviceList);
                        }
                        else
                        {
                            currentDeviceList.Add(new DeviceListItemModel(device, sName, sManufacturerID));
                            RaisePropertyChanged(() => currentDeviceList);
                        }

                        //Update or Add Display Device List
                        DeviceListItemModel displayDevice = displayDeviceList.FirstOrDefault(d => d.Device.Id == device.Id);
                        // Updating in place, rather than adding again, keeps the bound row and its
                        // position stable across scans.
                        if (displayDevice != null)
                        {
                            displayDevice.Update(null, sName, sManufacturerID);
                            RaisePropertyChanged(() => displayDeviceList);
                        }
                        else
                        {
                            displayDeviceList.Add(new DeviceListItemModel(device, sName, sManufacturerID));
                            RaisePropertyChanged(() => displayDeviceList);
                        }
                    }
                }
                catch { }
            });
        }
        #endregion

        #region Cancellation Handling
        /// <summary>
        /// A loading indicator blocks the page while the adapter stops, and the refreshing binding
        /// is raised afterwards so it reads the stopped state.
        /// </summary>
        private async Task StopScanningForDevicesAsync()
        {
            _userDialogs.ShowLoading("");
            await Adapter.StopScanningForDevicesAsync();
            _userDialogs.HideLoading();
            RaisePropertyChanged(() => IsRefreshing);
        }

        /// <summary>
        /// Clearing the per-scan list first means only devices rediscovered in this scan survive
        /// the next timeout check.
        /// </summary>
        private async void StartScanningforDevices()
        {
            currentDeviceList.Clear();

            RaisePropertyChanged(() => IsRefreshing);
            Adapter.ScanMode = ScanMode.LowLatency;

            // The previous token is cancelled and disposed before a new one is made, so no earlier
            // scan keeps running on its own token.
            CleanupCancellationToken();

            _cancellationTokenSource = new CancellationTokenSource();
            await Adapter.StartScanningForDevicesAsync(_cancellationTokenSource.Token);
        }

        private void CleanupCancellationToken()
        {
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Stops scanning before acting, so no discovery or timeout handler changes the lists
        /// during navigation.
        /// </summary>
        private async void HandleSelectedDevice(DeviceListItemModel device)
        {
            await StopScanningForDevicesAsync();
            // The type recorded on App must be set before the connect message is sent, so a
            // receiver reading it gets this device's type.
            if (device.sName.StartsWith("SP323") && iType == 0)
            {
                App.SelectedSecondDeviceType = Resources.Enums.DEVICETYPE.SP323;
                Messenger.Default.Send(new NotificationMessage<DeviceListItemModel>(device, "SP323ReadingViewModel-Connect"));
                await _navigationService.GoBackXPagesAsync(1);
            }
            else if (device.sName.StartsWith("SP341") && iType == 0)
            {
                App.SelectedSecondDeviceType = Resources.Enums.DEVICETYPE.SP341;
                Messenger.Default.Send(new NotificationMessage<DeviceListItemModel>(device, "SP323ReadingViewModel-Connect"));
                await _navigationService.GoBackXPagesAsync(1);
            }
            else
            {
                // Any other name, or a non-zero iType, only sends this text message and stays on
                // the page with scanning stopped.
                Messenger.Default.Send<string>("Device Not Recognised");
            }

            device = null;
        }
        #endregion

        #region Navigation Detectors
        /// <summary>
        /// The back button stops the scan before leaving, rather than relying on OnDisappearing
        /// alone.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            StopScanningAndGoBackXPages(1);
        }

        /// <summary>
        /// Awaiting the stop first means navigation only begins once the adapter has stopped
        /// scanning.
        /// </summary>
        private async void StopScanningAndGoBackXPages(int iNumberofPages)
        {
            await StopScanningForDevicesAsync();
            await _navigationService.GoBackXPagesAsync(iNumberofPages);
        }
        #endregion

        #region Command Handling
        /// <summary>
        /// Each read of the property builds a new command; the alert is skipped if there is no
        /// current application or main page.
        /// </summary>
        public RelayCommand OnLocationInfoButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    //Display Warning
                    await Xamarin.Forms.Application.Current?.MainPage?.DisplayAlert("Location Services", "OBDELIA View needs the Location Services enabled in order to scan for Bluetooth LE devices", "OK");
                });
            }

        }

        /// <summary>
        /// Hands off to the platform helper to open the system location settings page.
        /// </summary>
        public RelayCommand OnLocationEnableButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // open System settings
                    DependencyService.Get<ISystemHelper>().OpenLocationSettings();
                });
            }
        }
        #endregion
    }
}
