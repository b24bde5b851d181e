/*
 * View model for a Bluetooth LE scan page that lists nearby SP341 and SP323 devices and hands the
 * chosen one on. OnAppearing subscribes to adapter and Bluetooth state events, clears both lists
 * and starts a timed scan. Each discovered device is parsed from its advertised name, filtered by
 * iType, and recorded in currentDeviceList (seen in this pass) and displayDeviceList (what the
 * page shows). When a scan times out, shown devices missing from the pass are dropped and a new
 * scan starts, giving a continuous refresh loop. Selecting a device stops scanning, sets the App
 * device type and messages or navigates; OnDisappearing unhooks the events and cancels the scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;

using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

using Xamarin.Forms;
using DorviRen.Resources;
using DorviRen.Interfaces;
using DorviRen.Navigation;
using Acr.UserDialogs;
using DorviRen.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Threading;
using Plugin.BLE.Abstractions.Extensions;

namespace DorviRen.ViewModels
{
    public class SP341ScanPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Required; the constructor throws ArgumentNullException if it is null, while the other
        /// services are stored as given.
        /// </summary>
        INavigationServiceOBDELIA _navigationService;

        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;
        CancellationTokenSource _cancellationTokenSource;
        public int iType = 0;   // 0 = second device, 1 = field calibration

        #region ########     Page Text     ########
        public string sPageTitle => "Available OBDELIA Devices";
        public string sCompatibleDevicesText => "Compatible Devices";
        public string sSP341Text => "SP341 - Temperature Thermometer";
        public string sSP323Text => "SP323 - Pipe Clamp Temperature";

        /// <summary>
        /// Read-only to the view; OnAppearing sets the backing field from iType and raises the
        /// change itself.
        /// </summary>
        public bool IsSP323TextVisible => _IsSP323TextVisible;
        private bool _IsSP323TextVisible = true;

        #endregion


        #region #########     Font Sizes     #########

        /// <summary>
        /// Sizes pass through App.ScaleSize so they follow the app's screen scaling.
        /// </summary>
        public int iLocationDisabledTextFontSize => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(16) : App.ScaleSize(16);
        public int iStateTextFontSize => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(16) : App.ScaleSize(16);
        public int iTextFontSize => Device.RuntimePlatform == Device.iOS ? App.ScaleSize(10) : App.ScaleSize(10);

        #endregion


        #region #########     Padding     #########
        public Thickness paddingMainGrid => Device.RuntimePlatform == Device.iOS ? new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(25))
                                                                                 : new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(25));

        public Thickness paddingCompatibleStackPanel => Device.RuntimePlatform == Device.iOS ? new Thickness(App.ScaleSize(5), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(0))
                                                                                             : new Thickness(App.ScaleSize(5), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(0));
        #endregion

        /// <summary>
        /// Devices seen in the current scan pass; StartScanningforDevices empties it at the start
        /// of every pass.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> currentDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();
        /// <summary>
        /// Devices shown to the user; kept across passes and only pruned in
        /// Adapter_ScanTimeoutElapsed, so a device survives until a full pass goes by without
        /// seeing it.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> displayDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();

        /// <summary>
        /// Replaces the container registration with a fresh type registration, so the page gets a
        /// new instance with default state, such as iType 0, the next time it is resolved.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<SP341ScanPageViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<SP341ScanPageViewModel>();

            Cleanup();
        }

        public SP341ScanPageViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _bluetoothLe = bluetoothLe;
            _userDialogs = userDialogs;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // iType 0 accepts SP341 and SP323, so the SP323 line is shown; any other value hides
            // it.
            if (iType == 0)
            {
                _IsSP323TextVisible = true;
            }
            else
            {
                _IsSP323TextVisible = false;
            }

            RaisePropertyChanged(nameof(IsSP323TextVisible));

            // Removing before adding keeps a single handler attached when the page appears more
            // than once.
            _bluetoothLe.StateChanged -= OnStateChanged;
            _bluetoothLe.StateChanged += OnStateChanged;

            Adapter.DeviceDiscovered -= OnDeviceDiscovered;
            Adapter.DeviceDiscovered += OnDeviceDiscovered;  

            Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
            Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
            // The timeout bounds each scan pass; its expiry drives the prune-and-restart cycle in
            // Adapter_ScanTimeoutElapsed.
            Adapter.ScanTimeout = App.SettingsData.iBTScanTimeout;

            RaisePropertyChanged(nameof(IsLocationServciesOn));
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));
            currentDeviceList.Clear();
            displayDeviceList.Clear();

            StartScanningforDevices();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            _bluetoothLe.StateChanged -= OnStateChanged;
            Adapter.DeviceDiscovered -= OnDeviceDiscovered;
            Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
            CleanupCancellationToken();
        }

        public bool IsRefreshing => Adapter.IsScanning;

        public bool IsLocationServciesOn
        {
            get
            {
                // Only Android is queried, through the platform helper, and any exception counts
                // as off; other platforms always report true.
                if (Device.RuntimePlatform == Device.Android)
                {
                    try
                    {
                        return DependencyService.Get<ISystemHelper>().IsLocationServicesOn();
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                    return true;
            }
        }
        public string sLocationDisabledText => "Location Services Disabled";

        public bool IsStateOn => _bluetoothLe.IsOn;
        public string StateText => GetStateText();

        public DeviceListItemModel SelectedDevice
        {
            // Always reads as null, so the bound list never keeps a selection and tapping the same
            // device again still reaches the setter.
            get => default;
            set
            {
                if (value != null)
                {
                    HandleSelectedDevice(value);
                }
                RaisePropertyChanged(nameof(SelectedDevice));
            }
        }

        private void OnStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));
            // Restarts the scan on every Bluetooth state change, for example when the radio is
            // switched back on.
            StartScanningforDevices();
        }

        /// <summary>
        /// Maps the plugin's BluetoothState to the status text bound by the page; Unknown and any
        /// unlisted state give an empty string.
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

        void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            // remove the displayed devices that were not found during the last scan
            List<int> removeIndexes = new List<int>();
            // Indexes are collected first because removing while the foreach enumerates the
            // collection would throw.
            foreach (var displayDevice in displayDeviceList)
            {
                if (currentDeviceList.FirstOrDefault(d => d.Device.Id == displayDevice.Id) == null)
                {
                    removeIndexes.Add(displayDeviceList.IndexOf(displayDevice));
                }
            }

            // Removes from the highest index down so earlier indexes stay valid; for collected
            // indexes [1, 3], item 3 goes first, then item 1 still points at the right entry.
            for (int i = removeIndexes.Count - 1; i >= 0; i--)
            {
                if (removeIndexes[i] < displayDeviceList.Count)
                {
                    displayDeviceList.RemoveAt(removeIndexes[i]);
                }
            }

            RaisePropertyChanged(nameof(IsRefreshing));
            RaisePropertyChanged(nameof(IsLocationServciesOn));
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));
            RaisePropertyChanged(nameof(displayDeviceList));
            // Starting the next pass here clears currentDeviceList, so the following timeout
            // judges only devices seen again.
            StartScanningforDevices();
        }

        void OnDeviceDiscovered(object sender, DeviceEventArgs args)
        {
            AddOrUpdateDeviceList(args.Device);
        }

        void AddOrUpdateDeviceList(IDevice device)
        {
            // Discovery events may arrive off the UI thread, and the bound ObservableCollections
            // must change on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Names are split as "MODEL ORDER" or "MODEL-ORDER": "SP341 1234" gives two
                    // space parts, so sName is SP341 and sOrderNum is 1234; "SP323-5678" gives one
                    // space part, so the hyphen split yields SP323 and 5678.
                    var temp = device?.Name?.Split(' ');
                    var temp2 = device?.Name?.Split('-');
                    string sName;
                    string sOrderNum;
                    if (temp != null && temp.Length == 2)
                    {
                        sName = temp[0];
                        sOrderNum = temp[1];
                    }
                    else
                    {
                        // A name that fits neither form, or a device with no name, throws here and
                        // lands in the empty catch, so that device is not listed.
                        sName = temp2[0];
                        sOrderNum = temp2[1];
                    }


                    // In mode 0 both models qualify; in mode 1 only SP341. Any other iType value
                    // accepts every name.
                    if (iType == 0)
                    {
                        if (!sName.Equals("SP341") && !sName.Equals("SP323"))
                        {
                            return;
                        }
                    }
                    else if (iType == 1)
                    {
                        if (!sName.Equals("SP341"))
                        {
                            return;
                        }
                    }

                    // Devices are matched by Device.Id, so repeated advertisements update one
                    // entry instead of adding duplicates.
                    var knownDevice = currentDeviceList.FirstOrDefault(d => d.Device.Id == device.Id);
                    if (knownDevice != null)
                    {
                        knownDevice.Update(null, sName, sOrderNum);
                        RaisePropertyChanged(nameof(currentDeviceList));
                    }
                    else
                    {
                        currentDeviceList.Add(new DeviceListItemModel(device, sName, sOrderNum));
                        RaisePropertyChanged(nameof(currentDeviceList));
                    }

                    // The same device is added to or updated in the displayed list too, keeping
                    // every device in the current pass visible.
                    var displayDevice = displayDeviceList.FirstOrDefault(d => d.Device.Id == device.Id);
                    if (displayDevice != null)
                    {
                        displayDevice.Update(null, sName, sOrderNum);
                        RaisePropertyChanged(nameof(displayDeviceList));
                    }
                    else
                    {
                        displayDeviceList.Add(new DeviceListItemModel(device, sName, sOrderNum));
                        RaisePropertyChanged(nameof(displayDeviceList));
                    }
                }
                catch
                {
                    // ignore
                }
            });
        }

        /// <summary>
        /// Shows a loading overlay while the adapter stops so the user cannot act in the meantime,
        /// then refreshes IsRefreshing.
        /// </summary>
        private async Task StopScanningForDevicesAsync()
        {
            _userDialogs.ShowLoading("");
            await Adapter.StopScanningForDevicesAsync();
            _userDialogs.HideLoading();
            RaisePropertyChanged(nameof(IsRefreshing));
        }

        /// <summary>
        /// async void because it is started from event handlers and the OnAppearing override; the
        /// awaited scan ends when the adapter's ScanTimeout elapses or its token is cancelled.
        /// </summary>
        private async void StartScanningforDevices()
        {
            currentDeviceList.Clear();

            RaisePropertyChanged(nameof(IsRefreshing));

            Adapter.ScanMode = ScanMode.LowLatency; //LowLatency, Balanced, LowPower

            // Cancels any scan still running under the old token before a new source is made, so
            // only the newest scan holds a live token.
            CleanupCancellationToken();
            _cancellationTokenSource = new CancellationTokenSource();

            await Adapter.StartScanningForDevicesAsync(_cancellationTokenSource.Token);
        }

        /// <summary>
        /// Cancel, dispose and null in that order; the null check makes repeated calls, such as
        /// from OnDisappearing after a restart, do nothing.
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
        /// Scanning is stopped first so no discovery events change the lists while the selection is
        /// handled.
        /// </summary>
        private async void HandleSelectedDevice(DeviceListItemModel device)
        {
            await StopScanningForDevicesAsync();

            // In second-device mode the device is sent with the "SP341ReadingViewModel-Connect"
            // token to whichever view model listens for it, then the page pops back one level.
            if (device.sName.StartsWith("SP341") && iType == 0)
            {
                App.SelectedSecondDeviceType = Resources.Enums.DEVICETYPE.SP341;
                // send message back to main page and go back 1 page
                Messenger.Default.Send(new NotificationMessage<DeviceListItemModel>(device, "SP341ReadingViewModel-Connect"));
                await _navigationService.GoBackXPagesAsync(1);
            }

            else if (device.sName.StartsWith("SP341") && iType == 1)
            {
                App.SelectedDeviceType = Resources.Enums.DEVICETYPE.SP341;
                // In calibration mode the calibration page is opened first and the device is sent
                // afterwards as an untokened message.
                await _navigationService.NavigateToAsync("SP341FieldCalibrationPage", true);
                Messenger.Default.Send(device);
            }

            else if (device.sName.StartsWith("SP323") && iType == 0)
            {
                App.SelectedSecondDeviceType = Resources.Enums.DEVICETYPE.SP323;
                // send message back to main page and go back 1 page
                Messenger.Default.Send(new NotificationMessage<DeviceListItemModel>(device, "SP341ReadingViewModel-Connect"));
                await _navigationService.GoBackXPagesAsync(1);
            }

            else
            {
                // Any other name and mode pair, such as SP323 in calibration mode, only broadcasts
                // this string.
                Messenger.Default.Send<string>("Device Not Recognised");
            }

            device = null;
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            // The override's base behaviour runs first, then scanning stops before navigating
            // back.
            StopScanningAndGoBackXPages(1);     // go back 1 page
        }

        async void StopScanningAndGoBackXPages(int iNumberofPages)
        {
            await StopScanningForDevicesAsync();
            await _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        #region ########    Button Functions   ########

        /// <summary>
        /// Each read of this property builds a new RelayCommand; the command only shows an
        /// explanatory alert.
        /// </summary>
        public RelayCommand OnLocationInfoButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await Application.Current?.MainPage?.DisplayAlert("Location Services", "OBDELIA View needs the Location Services enabled in order to scan for Bluetooth LE devices", "OK");
                });
            }
        }

        /// <summary>
        /// Opens the platform's location settings through the ISystemHelper dependency service.
        /// </summary>
        public RelayCommand OnLocationEnableButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    DependencyService.Get<ISystemHelper>().OpenLocationSettings();
                });
            }
        }

        #endregion
    }
}
