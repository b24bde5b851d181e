/*
 * Backs a Bluetooth LE scan page that lists nearby disconnected devices whose advertised name
 * matches a model enabled by one of the bShow flags. On appearing it subscribes to adapter-state,
 * discovery and scan-timeout events and starts a scan. Each discovered name is split into model
 * and serial number, filtered, and merged into currentDeviceList (refilled every scan cycle) and
 * displayDeviceList (kept across cycles). When a scan times out, display entries not seen in the
 * finished cycle are pruned and a new scan starts, so the list follows devices still advertising.
 * Selecting a device stops scanning, broadcasts it with a "-Connect" tag and navigates back one
 * page.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Threading;

using Xamarin.Forms;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using Acr.UserDialogs;

using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Extensions;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Utils;

using DorviRen.Models;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// The bShow flags and sCalledFromViewModel are public and are read during discovery and
    /// selection, so they take effect only if set before scanning produces results.
    /// </summary>
    public class SelectableScanPageViewModel : BaseViewModel
    {
        private Navigation.INavigationServiceOBDELIA _navigationService;

        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Replaced on every scan start and cancelled on disappearing; cancelling it stops the scan
        /// it was passed to.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Each flag admits one model in AddOrUpdateDeviceList's filter; with all flags false every
        /// discovered device is dropped.
        /// </summary>
        private bool _bShowDC710;
        private bool _bShowSP620;
        private bool _bShow608BT;
        private bool _bShow605BT;
        private bool _bShowSP1000;
        private bool _bShowSP323;
        private bool _bShowSP341;
        private bool _bShowSP565;
        private bool _bShowSP555;
        private bool _bShowSP700;
        private bool _bShowSP670;
        private bool _bShowSP597;

        public string sPageTitle { get { return "Available OBDELIA Devices"; } }
        public string sCompatibleDevicesText { get { return "Compatible Devices"; } }
        public string sDC710Text { get { return "DC710 - Flue Gas Analyser"; } }
        public string sSP620Text { get { return "SP620 - Dual Input Digital Manometer"; }  }
        public string s608BTText { get { return "608BT - Single Input Digital Manometer"; } }
        public string s605BTText { get { return "605BT - Digital Vacuum Gauge"; } }
        public string sSP1000Text { get { return "SP1000 - CO2 Ambient Air Monitor"; } }

        public string sSP323Text { get { return "SP323 - Pipe Clamp Temperature"; } }
        public string sSP341Text { get { return "SP341 - Temperature Thermometer"; } }
        public string sSP565Text { get { return "SP565 - Hot Wire Anemometer"; } }
        public string sSP555Text { get { return "SP555 - Vane Anemometer"; } }
        public string sSP700Text { get { return "SP700 - CO Ambient Air Monitor"; } }
        public string sSP670Text { get { return "SP670- High Pressure Meter"; } }
        public string sSP597Text { get { return "SP597 - Thermo Hygrometer"; } }

        /// <summary>
        /// Set stores the value and raises a property change for the view.
        /// </summary>
        public bool bShowDC710 { get { return _bShowDC710; } set { Set(ref _bShowDC710, value); } }
        public bool bShowSP620 { get { return _bShowSP620; } set { Set(ref _bShowSP620, value); } }
        public bool bShow608BT { get { return _bShow608BT; } set { Set(ref _bShow608BT, value); } }
        public bool bShow605BT { get { return _bShow605BT; } set { Set(ref _bShow605BT, value); } }
        public bool bShowSP1000 { get { return _bShowSP1000; } set { Set(ref _bShowSP1000, value); } }

        public bool bShowSP323 { get { return _bShowSP323; } set { Set(ref _bShowSP323, value); } }
        public bool bShowSP341 { get { return _bShowSP341; } set { Set(ref _bShowSP341, value); } }
        public bool bShowSP565 { get { return _bShowSP565; } set { Set(ref _bShowSP565, value); } }
        public bool bShowSP555 { get { return _bShowSP555; } set { Set(ref _bShowSP555, value); } }
        public bool bShowSP700 { get { return _bShowSP700; } set { Set(ref _bShowSP700, value); } }
        public bool bShowSP670 { get { return _bShowSP670; } set { Set(ref _bShowSP670, value); } }
        public bool bShowSP597 { get { return _bShowSP597; } set { Set(ref _bShowSP597, value); } }


        /// <summary>
        /// Sizes go through App.ScaleSize so text scales with the screen.
        /// </summary>
        public int iLocationDisabledTextFontSize { get { return App.ScaleSize(16); } }
        public int iStateTextFontSize { get { return App.ScaleSize(16); } }
        public int iTextFontSize { get { return App.ScaleSize(10); } }
        public Thickness paddingMainGrid { get { if (Device.RuntimePlatform == Device.iOS) return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(25)); else return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(25)); } }
        public Thickness paddingCompatibleStackPanel { get { if (Device.RuntimePlatform == Device.iOS) return new Thickness(App.ScaleSize(5), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(0)); else return new Thickness(App.ScaleSize(5), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(0)); } }


        /// <summary>
        /// Re-registering the type with SimpleIoc drops the cached instance, so the next resolve
        /// creates a fresh view model. Cleanup then runs on this instance.
        /// </summary>
        public override void OnPopAsync(Xamarin.Forms.Page page)
        {
            SimpleIoc.Default.Unregister<SelectableScanPageViewModel>();
            SimpleIoc.Default.Register<SelectableScanPageViewModel>();
            Cleanup();
        }

        /// <summary>
        /// Resets the caller tag and hides every model. The device lists and any running scan are
        /// left as they are.
        /// </summary>
        public void Clear()
        {
            sCalledFromViewModel = "";

            bShowDC710 = false;
            bShowSP620 = false;
            bShow608BT = false;
            bShow605BT = false;
            bShowSP1000 = false;

            bShowSP323 = false;
            bShowSP341 = false;
            bShowSP565 = false;
            bShowSP555 = false;
            bShowSP700 = false;
            bShowSP670 = false;
            bShowSP597 = false;

    }

        /// <summary>
        /// Prefix of the selection message, for example "Foo" gives the notification "Foo-Connect".
        /// </summary>
        public string sCalledFromViewModel = "";
        /// <summary>
        /// Devices seen in the current scan cycle; emptied at each scan start and used on timeout
        /// to decide which display entries are stale.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> currentDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();
        /// <summary>
        /// The list shown to the user; entries persist across cycles until a timeout finds them
        /// missing from currentDeviceList.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> displayDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();

        /// <summary>
        /// Only navigationService is null-checked; the adapter is handed to the base class and used
        /// here as Adapter.
        /// </summary>
        public SelectableScanPageViewModel(Navigation.INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));

            _bluetoothLe = bluetoothLe;
            _userDialogs = userDialogs;
        }

        /// <summary>
        /// Each handler is removed before being added, so repeated appearances keep exactly one
        /// subscription per event. The scan timeout comes from the app settings.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            _bluetoothLe.StateChanged -= OnStateChanged;
            _bluetoothLe.StateChanged += OnStateChanged;

            Adapter.DeviceDiscovered -= OnDeviceDiscovered;
            Adapter.DeviceDiscovered += OnDeviceDiscovered;
            Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
            Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
            Adapter.ScanTimeout = App.SettingsData.iBTScanTimeout;

            RaisePropertyChanged(nameof(IsLocationServciesOn));
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));
            currentDeviceList.Clear();
            displayDeviceList.Clear();

            StartScanningforDevices();
        }
        /// <summary>
        /// Detaching handlers and cancelling the token stops the running scan and keeps a hidden
        /// page from reacting to events.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();

            _bluetoothLe.StateChanged -= OnStateChanged;
            Adapter.DeviceDiscovered -= OnDeviceDiscovered;
            Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
            CleanupCancellationToken();
        }

        /// <summary>
        /// Not notified automatically; the scan start and stop paths raise its change explicitly.
        /// </summary>
        public bool IsRefreshing => Adapter.IsScanning;
        /// <summary>
        /// On Android the platform helper is asked, and any exception counts as off; other
        /// platforms always report true.
        /// </summary>
        public bool IsLocationServciesOn
        {
            get
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    try { return DependencyService.Get<Interfaces.ISystemHelper>().IsLocationServicesOn(); }
                    catch (Exception) { return false; }
                }
                else
                    return true;
            }
        }
        public string sLocationDisabledText { get { return "Location Services Disabled"; } }
        public bool IsStateOn => _bluetoothLe.IsOn;

        public string StateText => GetStateText();

        /// <summary>
        /// The getter always returns null, so the list never keeps a highlighted row; the setter
        /// handles a non-null choice and then raises a change so the view drops its selection.
        /// </summary>
        public DeviceListItemModel SelectedDevice
        {
            get
            {
                return null;
            }
            set
            {
                if (value != null)
                {
                    HandleSelectedDevice(value);
                }
                RaisePropertyChanged(nameof(SelectedDevice));
            }
        }

        /// <summary>
        /// Any adapter state change, including turning off, starts a new scan after refreshing the
        /// state properties.
        /// </summary>
        private void OnStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));

            StartScanningforDevices();
        }

        /// <summary>
        /// Maps the adapter state to a status line; Unknown and unlisted states give an empty
        /// string.
        /// </summary>
        private string GetStateText()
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

        /// <summary>
        /// Prunes display entries that were not rediscovered in the finished cycle. Indices are
        /// gathered first and removed from highest to lowest so earlier ones stay valid. Example:
        /// display [A,B,C] and current [B] give indices [0,2]; removing 2 then 0 leaves [B].
        /// </summary>
        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            int i;
            List<int> indices = new List<int>();
            int iCount = 0;
            foreach (DeviceListItemModel displayDevice in displayDeviceList)
            {
                DeviceListItemModel currentDevice = currentDeviceList.FirstOrDefault(d => d.Device.Id == displayDevice.Id);
                if (currentDevice == null)
                    indices.Add(displayDeviceList.IndexOf(displayDevice));
            }
            iCount = indices.Count() - 1;
            for (i = iCount; i >= 0; i--)
            {
                // Skips any index no longer inside the list rather than throwing.
                if (indices[i] < displayDeviceList.Count)
                    displayDeviceList.RemoveAt(indices[i]);
            }
            RaisePropertyChanged(nameof(IsRefreshing));
            RaisePropertyChanged(nameof(IsLocationServciesOn));
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));
            RaisePropertyChanged(nameof(displayDeviceList));
            // Restarting clears currentDeviceList, so the next timeout compares against devices
            // found in the new cycle only.
            StartScanningforDevices();
        }
        /// <summary>
        /// Discovery events are only forwarded; all filtering happens in AddOrUpdateDeviceList.
        /// </summary>
        private void OnDeviceDiscovered(object sender, DeviceEventArgs args)
        {
            AddOrUpdateDeviceList(args.Device);
        }

        /// <summary>
        /// Runs on the main thread so both collections are changed there. Any exception inside,
        /// such as from an unparsable name, is swallowed and the device is ignored.
        /// </summary>
        private void AddOrUpdateDeviceList(IDevice device)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    if (device == null)
                        return;

                    // Only disconnected devices are listed.
                    if (device.State != Plugin.BLE.Abstractions.DeviceState.Disconnected)
                        return;

                    // A name splitting into exactly two parts on a space gives model and serial,
                    // "SP620 12345" giving SP620 and 12345; otherwise the hyphen split is used,
                    // "SP620-12345" giving the same. A name without a hyphen has no second
                    // element, and a null name has no array, so the index access throws and the
                    // catch drops the device.
                    string[] sRemoved = device?.Name?.Split(' ');
                    string[] sPathRemoved = device?.Name?.Split('-');

                    string sModel;
                    string sSerialNumber;
                    if ((sRemoved!= null) && (sRemoved.Length == 2))
                    {
                        sModel = sRemoved[0];
                        sSerialNumber = sRemoved[1];
                    }
                    else
                    {
                        sModel = sPathRemoved[0];
                        sSerialNumber = sPathRemoved[1];
                    }

                    // String comparison is exact and case-sensitive. The DC710 flag admits both
                    // "smartFGA" and "DC710" names.
                    if (!((bShow608BT && sModel.Equals("608BT")) ||
                          (bShow605BT && sModel.Equals("605BT")) ||
                          (bShowSP620 && sModel.Equals("SP620")) ||
                          (bShowDC710 && sModel.Equals("smartFGA")) ||
                          (bShowDC710 && sModel.Equals("DC710")) ||
                          (bShowSP1000 && (sModel.Equals("SP1000"))) ||
                          (bShowSP341 && (sModel.Equals("SP341"))) ||
                          (bShowSP565 && (sModel.Equals("SP565"))) || 
                          (bShowSP555 && (sModel.Equals("SP555"))) ||
                          (bShowSP700 && (sModel.Equals("SP700"))) ||
                          (bShowSP323 && (sModel.Equals("SP323"))) ||
                          (bShowSP670 && (sModel.Equals("SP670"))) ||
                          (bShowSP597 && (sModel.Equals("SP597"))) 
                          ))
                        return;

                    //Update Device List   
                    DeviceListItemModel deviceFound = currentDeviceList.FirstOrDefault(d => d.Device.Id == device.Id);
                    // Entries are matched by device Id, so a device advertising repeatedly is
                    // updated in place instead of duplicated.
                    if (deviceFound != null)
                    {
                        deviceFound.Update(null, sModel, sSerialNumber);
                        RaisePropertyChanged(nameof(currentDeviceList));
                    }
                    else
                    {
                        currentDeviceList.Add(new DeviceListItemModel(device, sModel, sSerialNumber));
                        RaisePropertyChanged(nameof(currentDeviceList));
                    }

                    // The display list is matched the same way, so a device already shown from an
                    // earlier cycle keeps its row.
                    DeviceListItemModel deviceDisplayFound = displayDeviceList.FirstOrDefault(d => d.Device.Id == device.Id);

                    if (deviceDisplayFound != null)
                    {
                        deviceDisplayFound.Update(null, sModel, sSerialNumber);
                        RaisePropertyChanged(nameof(displayDeviceList));
                    }
                    else
                    {
                        displayDeviceList.Add(new DeviceListItemModel(device, sModel, sSerialNumber));
                        RaisePropertyChanged(nameof(displayDeviceList));
                    }
                }

                catch { }
            });

        }

        /// <summary>
        /// Shows a loading dialog for as long as the adapter takes to stop.
        /// </summary>
        private async Task StopScanningForDevicesAsync()
        {
            _userDialogs.ShowLoading();
            await Adapter.StopScanningForDevicesAsync();
            _userDialogs.HideLoading();

            RaisePropertyChanged(nameof(IsRefreshing));
        }

        /// <summary>
        /// Clearing currentDeviceList first makes each cycle rebuild it from scratch. The previous
        /// token is cancelled and disposed before a new one is made, so only one token exists at a
        /// time. Low-latency mode is set on every start.
        /// </summary>
        private async void StartScanningforDevices()
        {
            currentDeviceList.Clear();

            RaisePropertyChanged(nameof(IsRefreshing));
            Adapter.ScanMode = Plugin.BLE.Abstractions.Contracts.ScanMode.LowLatency;
            CleanupCancellationToken();
            _cancellationTokenSource = new CancellationTokenSource();
            await Adapter.StartScanningForDevicesAsync(_cancellationTokenSource.Token);
        }
        /// <summary>
        /// Cancel, dispose and null in that order; after the field is null a further call does
        /// nothing.
        /// </summary>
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
        /// Scanning is stopped before the message is sent, so no discovery updates arrive while the
        /// receiver handles the device. The message carries the chosen item and the caller tag,
        /// then the page navigates back one level.
        /// </summary>
        private async void HandleSelectedDevice(DeviceListItemModel device)
        {
            await StopScanningForDevicesAsync();

            Messenger.Default.Send<NotificationMessage<DeviceListItemModel>>(new NotificationMessage<DeviceListItemModel>(device, sCalledFromViewModel+ "-Connect"));
            await _navigationService.GoBackXPagesAsync(1);

            device = null;
        }

        /// <summary>
        /// Stops the scan before leaving so the adapter is not left scanning after the page is
        /// gone.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            StopScanningAndGoBackXPages(1);
        }
        private async void StopScanningAndGoBackXPages(int iNumberofPages)
        {
            await StopScanningForDevicesAsync();
            await _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        /// <summary>
        /// Shows a fixed alert explaining why Location Services are needed for BLE scanning.
        /// </summary>
        public RelayCommand OnLocationInfoButtonClicked => new RelayCommand(async () => await Application.Current?.MainPage?.DisplayAlert("Location Services", "OBDELIA View needs the Location Services enabled in order to scan for Bluetooth LE devices", "OK"));
        /// <summary>
        /// Asks the platform helper to open the device's location settings.
        /// </summary>
        public RelayCommand OnLocationEnableButtonClicked => new RelayCommand(() => DependencyService.Get<Interfaces.ISystemHelper>().OpenLocationSettings());

    }

}
