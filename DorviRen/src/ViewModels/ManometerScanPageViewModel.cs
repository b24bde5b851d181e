/*
 * View model for a page that scans for Bluetooth LE manometers and lets the user pick one.
 * Discovered devices are kept only if their advertised name parses to 608BT or SP620, and they go
 * into two lists. currentDeviceList collects what the current scan window has seen.
 * displayDeviceList is what the page shows, and at each scan timeout it is pruned to match
 * currentDeviceList before a new scan starts. Picking a device stops the scan, records its type in
 * the App slot chosen by iType, broadcasts it through the MvvmLight Messenger and navigates back
 * one page. OnAppearing subscribes the Bluetooth handlers and starts scanning; OnDisappearing
 * unsubscribes them and cancels the scan token.
 */
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorviRen.Interfaces;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public class ManometerScanPageViewModel : BaseViewModel
    {
        INavigationServiceOBDELIA _navigationService;
        readonly IBluetoothLE _bluetoothLe;
        readonly IUserDialogs _userDialogs;
        CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Chooses the slot a selected device fills: 0 sets App.SelectedSecondDeviceType and sends
        /// the "ManometerConnect" message, 1 sets App.SelectedThirdDeviceType and sends
        /// "Manometer2Connect". Any other value sets nothing and sends nothing, but the page still
        /// navigates back.
        /// </summary>
        public int iType = 0;

        //===================================================================================================

        #region - Page UI Objects -

        public string sPageTitle
        {
            get { return "Available Manometer Devices"; }
        }
        public string sCompatibleDevicesText
        {
            get { return "Compatible Devices"; }
        }
        public string sSP620Text
        {
            get { return "SP620 - Dual Input Digital Manometer"; }
        }
        public string s608BTText
        {
            get { return "608BT - Single Input Digital Manometer"; }
        }
        public int iLocationDisabledTextFontSize
        {
            get
            {
                // Both branches return the same scaled size, so the value is App.ScaleSize(16) on
                // every platform.
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(16);
                }
                else
                {
                    return App.ScaleSize(16);
                }
            }
        }
        public int iStateTextFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(16);
                }
                else
                {
                    return App.ScaleSize(16);
                }
            }
        }
        public int iTextFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }
        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(25));
                }
                else
                {
                    return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(25));
                }
            }
        }
        public Thickness paddingCompatibleStackPanel
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return new Thickness(App.ScaleSize(5), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(0));
                }
                else
                {
                    return new Thickness(App.ScaleSize(5), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(0));
                }
            }
        }

        #endregion

        /// <summary>
        /// Unregistering and re-registering the type with SimpleIoc drops the cached instance, so
        /// the next lookup builds a fresh view model with empty lists. Cleanup then runs the
        /// MvvmLight cleanup on this instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<ManometerScanPageViewModel>();
            SimpleIoc.Default.Register<ManometerScanPageViewModel>();
            Cleanup();
        }
        /// <summary>
        /// Devices seen in the current scan window only; StartScanningforDevices clears it each
        /// time a scan begins.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> currentDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();
        /// <summary>
        /// The list the page binds to. It survives across scans, and a device stays in it until a
        /// timeout finds it missing from currentDeviceList.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> displayDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();

        //===================================================================================================

        public ManometerScanPageViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs)
            : base(adapter)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _bluetoothLe = bluetoothLe;
            _userDialogs = userDialogs;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Removing each handler before adding it keeps a repeated OnAppearing from subscribing
            // twice and running every handler twice per event.
            _bluetoothLe.StateChanged -= OnStateChanged;
            _bluetoothLe.StateChanged += OnStateChanged;

            Adapter.DeviceDiscovered -= OnDeviceDiscovered;
            Adapter.DeviceDiscovered += OnDeviceDiscovered;
            Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
            Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
            // The scan timeout comes from app settings; when it elapses,
            // Adapter_ScanTimeoutElapsed prunes the list and starts the next scan.
            Adapter.ScanTimeout = App.SettingsData.iBTScanTimeout;

            // These properties are computed on read, so they are re-raised to refresh the page
            // state shown on arrival.
            RaisePropertyChanged("IsLocationServciesOn");
            RaisePropertyChanged("IsStateOn");
            RaisePropertyChanged("StateText");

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

            // Cancels the token handed to the running scan, so scanning is stopped when the page
            // leaves.
            CleanupCancellationToken();
        }

        //===================================================================================================

        public bool IsRefreshing => Adapter.IsScanning;
        public bool IsLocationServciesOn
        {
            get
            {
                // Only Android asks the platform helper; any exception from it reads as location
                // off. Other platforms always report true.
                if (Device.RuntimePlatform == "Android")
                {
                    try { return DependencyService.Get<ISystemHelper>().IsLocationServicesOn(); }
                    catch { return false; }
                }
                else
                {
                    return true;
                }
            }
        }
        public string sLocationDisabledText
        {
            get { return "Location Services Disabled"; }
        }

        public bool IsStateOn => _bluetoothLe.IsOn;
        public string StateText => GetStateText();

        /// <summary>
        /// The getter always returns null, so after the setter raises the change the list shows no
        /// selection, and tapping the same device again sets it anew.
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
                RaisePropertyChanged("SelectedDevice");
            }
        }

        //===================================================================================================

        void OnStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            RaisePropertyChanged("IsStateOn");
            RaisePropertyChanged("StateText");

            // Every Bluetooth state change restarts scanning, including changes to off or turning
            // off.
            StartScanningforDevices();
        }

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

        /// <summary>
        /// Runs at the end of each scan window: display entries whose Id is absent from
        /// currentDeviceList are removed, then a new scan starts.
        /// </summary>
        void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            List<int> listIRemove = new List<int>();
            int iTemp = 0;
            foreach (DeviceListItemModel displayDevice in displayDeviceList)
            {
                DeviceListItemModel listDevice = currentDeviceList.FirstOrDefault(d => d.Device.Id == displayDevice.Id);
                if (listDevice == null)
                {
                    // Records the index of each stale entry; removing it here would change the
                    // collection being enumerated.
                    listIRemove.Add(displayDeviceList.IndexOf(displayDevice));
                }
            }
            // Indices are removed from the last to the first so earlier ones stay valid. Example:
            // stale indices [1, 3] in a five-item list remove index 3, then 1; removing 1 first
            // would shift the item at 3 down to 2.
            iTemp = listIRemove.Count() - 1;
            while (iTemp >= 0)
            {
                // Skips any recorded index that is no longer inside the list.
                if (listIRemove[iTemp] < displayDeviceList.Count)
                {
                    displayDeviceList.RemoveAt(listIRemove[iTemp]);
                }
                iTemp--;
            }

            RaisePropertyChanged("IsRefreshing");
            RaisePropertyChanged("IsLocationServciesOn");
            RaisePropertyChanged("IsStateOn");
            RaisePropertyChanged("StateText");
            RaisePropertyChanged("displayDeviceList");

            // Restarting clears currentDeviceList, so the next timeout judges only the devices
            // seen in the new window.
            StartScanningforDevices();
        }
        void OnDeviceDiscovered(object sender, DeviceEventArgs args)
        {
            AddOrUpdateDeviceList(args.Device);
        }

        void AddOrUpdateDeviceList(IDevice device)
        {
            // The parse and list updates run on the UI thread, the thread the bound collections
            // are changed on.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // A name of two space-separated words splits as name and version, e.g. "608BT
                    // 1.2" gives "608BT" and "1.2". Any other name is split on '-' instead, e.g.
                    // "SP620-A1" gives "SP620" and "A1".
                    string[] name = device?.Name?.Split(' ');
                    string[] nameSP620 = device?.Name?.Split('-');

                    string sName = "";
                    string sVersion = "";

                    if ((name != null) && (name.Length == 2))
                    {
                        sName = name[0];
                        sVersion = name[1];
                    }
                    else
                    {
                        // A null name, or a name with no '-' that is not two words, throws here;
                        // the catch below drops that device.
                        sName = nameSP620[0];
                        sVersion = nameSP620[1];
                    }

                    // Only names that parse to exactly 608BT or SP620 go on; every other device is
                    // ignored.
                    if (!(sName.Equals("608BT") || sName.Equals("SP620")))
                    {
                        return;
                    }

                    // An existing entry with the same device Id is updated in place rather than
                    // added again, so repeated advertisements do not duplicate it.
                    DeviceListItemModel matchingDevice = currentDeviceList.FirstOrDefault(d => d.Device.Id == device.Id);
                    if (matchingDevice != null)
                    {
                        matchingDevice.Update(null, sName, sVersion);
                        RaisePropertyChanged("currentDeviceList");
                    }
                    else
                    {
                        currentDeviceList.Add(new DeviceListItemModel(device, sName, sVersion));
                        RaisePropertyChanged("currentDeviceList");
                    }

                    // The display list gets the same add-or-update step with its own item objects,
                    // separate from the ones in currentDeviceList.
                    DeviceListItemModel matchingDisplayDevice = displayDeviceList.FirstOrDefault(d => d.Device.Id == device.Id);
                    if (matchingDisplayDevice != null)
                    {
                        matchingDisplayDevice.Update(null, sName, sVersion);
                        RaisePropertyChanged("displayDeviceList");
                    }
                    else
                    {
                        displayDeviceList.Add(new DeviceListItemModel(device, sName, sVersion));
                        RaisePropertyChanged("displayDeviceList");
                    }
                }
                catch
                {
                    return;
                }
            });
        }

        async Task StopScanningForDevicesAsync()
        {
            // Shows a loading indicator with no text while the adapter stops scanning, then hides
            // it.
            _userDialogs.ShowLoading("");
            await Adapter.StopScanningForDevicesAsync();
            _userDialogs.HideLoading();
            RaisePropertyChanged("IsRefreshing");
        }

        async void StartScanningforDevices()
        {
            // Starts a fresh scan window; displayDeviceList is left intact so the page does not
            // flicker empty.
            currentDeviceList.Clear();
            RaisePropertyChanged("IsRefreshing");

            Adapter.ScanMode = ScanMode.LowLatency;

            // The previous token is cancelled and disposed before a new one is made, so only the
            // latest scan holds a live token.
            CleanupCancellationToken();
            _cancellationTokenSource = new CancellationTokenSource();
            await Adapter.StartScanningForDevicesAsync(_cancellationTokenSource.Token);
        }

        /// <summary>
        /// Cancel, dispose and clear the token. It does nothing when there is no token, so it can
        /// be called repeatedly.
        /// </summary>
        void CleanupCancellationToken()
        {
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }

        private async void HandleSelectedDevice(DeviceListItemModel device)
        {
            // Scanning is stopped before the choice is handled, so no discovery events change the
            // lists while the page navigates away.
            await StopScanningForDevicesAsync();

            // Listed devices already passed the name filter, so this branch normally applies;
            // anything else sends the "Device Not Recognised" string message.
            if (device.sName.StartsWith("608BT") || device.sName.StartsWith("SP620"))
            {

                if (iType == 0)
                {
                    if (device.sName.StartsWith("608BT"))
                    {
                        App.SelectedSecondDeviceType = DEVICETYPE.BT608;
                    }
                    else if (device.sName.StartsWith("SP620"))
                    {
                        App.SelectedSecondDeviceType = DEVICETYPE.SP620;
                    }
                    // Sends the chosen device through the MvvmLight Messenger with the token for
                    // the second slot.
                    Messenger.Default.Send(new NotificationMessage<DeviceListItemModel>(device, "DC710DC711ReadingViewModel-ManometerConnect"));
                }
                else if (iType == 1)
                {
                    if (device.sName.StartsWith("608BT"))
                    {
                        App.SelectedThirdDeviceType = DEVICETYPE.BT608;
                    }
                    else if (device.sName.StartsWith("SP620"))
                    {
                        App.SelectedThirdDeviceType = DEVICETYPE.SP620;
                    }
                    // Sends the chosen device with the token for the third slot.
                    Messenger.Default.Send(new NotificationMessage<DeviceListItemModel>(device, "DC710DC711ReadingViewModel-Manometer2Connect"));
                }

                // Navigates back one page after any recognized device, whatever the value of
                // iType.
                await _navigationService.GoBackXPagesAsync(1);
            }
            else
            {
                Messenger.Default.Send("Device Not Recognised");
            }
            // Only clears the local parameter; the caller's reference and the list entries are
            // unchanged.
            device = null;
        }

        //===================================================================================================

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            // Back navigation goes through the same stop-scan path before popping one page.
            StopScanningAndGoBackXPages(1);
        }
        private async void StopScanningAndGoBackXPages(int iNumberofPages)
        {
            await StopScanningForDevicesAsync();
            await _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        //===================================================================================================

        public RelayCommand OnLocationInfoButtonClicked
        {
            get
            {
                // The getter builds a new command on every read; it shows an alert explaining why
                // location services are needed for the BLE scan.
                return new RelayCommand(async () =>
                {
                    await Application.Current?.MainPage?.DisplayAlert("Location Services", "OBDELIA View needs the Location Services enabled in order to scan for Bluetooth LE devices", "OK");
                });
            }
        }
        public RelayCommand OnLocationEnableButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Opens the system location settings through the platform helper, so the user
                    // can turn location on and let scanning work.
                    DependencyService.Get<ISystemHelper>().OpenLocationSettings();
                });
            }
        }

        //===================================================================================================
    }
}
