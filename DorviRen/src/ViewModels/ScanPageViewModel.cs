/*
 * Drives a Bluetooth LE scan page. When the page appears, it subscribes to radio-state and adapter
 * events, clears both device lists and starts a scan. Advertisers whose names split into a known
 * model name and a serial are added to, or refreshed in, currentDeviceList and displayDeviceList.
 * Each scan timeout prunes displayDeviceList down to the devices seen again in currentDeviceList,
 * then restarts the scan; a restart clears currentDeviceList, disconnects connected devices and
 * replaces the cancellation token. Selecting a device stops scanning, records its type on App,
 * navigates to a model-specific page and sends the item through the MvvmLight messenger.
 */
using System;
using Acr.UserDialogs;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Plugin.BLE.Abstractions.Extensions;
using System.Threading.Tasks;
using DorviRen.Navigation;
using System.Linq;

using System.Windows.Input;
using Xamarin.Forms;
using Plugin.BLE.Abstractions;
using System.Threading;
using DorviRen.Models;
using Google.Apis.Drive.v3.Data;
using DorviRen.Resources.Enums;
using DorviRen.Interfaces;
using System.Runtime.CompilerServices;
using DorviRen.Pages;
using Rg.Plugins.Popup.Services;

namespace DorviRen.ViewModels
{
    public class ScanPageViewModel : BaseViewModel
    {

        /// <summary>
        /// Set once in the constructor, which throws if it is null, so navigation calls below never
        /// see a null service.
        /// </summary>
        INavigationServiceOBDELIA _navigationService;

        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Token for the scan currently running. StartScanningforDevices creates a new one for each
        /// scan, and CleanupCancellationToken cancels, disposes and nulls it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public string sPageTitle => "Available OBDELIA Devices";

        public string sCompatibleDevicesText => "Compatible Devices";
        /// <summary>
        /// The getter builds a new Command on each read. Setting bVisible to true before the push
        /// means a second tap while the alert is showing does nothing. The shared alert view model
        /// is filled with the compatible-device text before the popup is pushed on the main thread.
        /// </summary>
        public ICommand OnCompatibleDevicesButtonClicked =>
            new Command(() =>
            {

                if (App.VMLocator.AlertPageVM.bVisible == false)
                {
                    App.VMLocator.AlertPageVM.bVisible = true;
                    var page = new WhatsNewPage();
                    App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                    App.VMLocator.AlertPageVM.SetTitleText(sCompatibleDevicesText);
                    App.VMLocator.AlertPageVM.SetMessageText(App.GetListOfCompatibleDevices());
                    App.VMLocator.AlertPageVM.SetDuration(0);
                    App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                    App.VMLocator.AlertPageVM.SetTextColor(Color.White);
                    Device.BeginInvokeOnMainThread(async () =>
                        await PopupNavigation.Instance.PushAsync(page, true));
                }
            });

        #region Local Variables
        /// <summary>
        /// Every layout value in this region returns the same App.ScaleSize result on iOS and on
        /// other platforms; only the number passed to ScaleSize differs between properties.
        /// </summary>
        public int iButtonFontSize
        {
            get
            {
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "iOS")
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        public int iLocationDisabledTextFontSize
        {
            get
            {
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "iOS")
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
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "iOS")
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
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "iOS")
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
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "iOS")
                {
                    // Thickness takes left, top, right, bottom, so only the bottom edge gets the
                    // scaled 25.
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
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "iOS")
                {
                    // Scaled 5 on the left and right edges only, with no top or bottom padding.
                    return new Thickness(App.ScaleSize(5), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(0));
                }
                else
                {
                    return new Thickness(App.ScaleSize(5), App.ScaleSize(0), App.ScaleSize(5), App.ScaleSize(0));
                }
            }

        }
        public int iMargin
        {
            get
            {
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "iOS")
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
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "iOS")
                {
                    return App.ScaleSize(15);
                }
                else
                {
                    return App.ScaleSize(15);
                }
            }
        }
        public int iCornerRadius
        {
            get
            {
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "iOS")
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
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "iOS")
                {
                    return App.ScaleSize(1);
                }
                else
                {
                    return App.ScaleSize(1);
                }
            }
        }
        #endregion

        /// <summary>
        /// Unregisters and re-registers the type in SimpleIoc so that a later lookup does not
        /// return this popped instance, then runs Cleanup.
        /// </summary>
        public override void OnPopAsync(Xamarin.Forms.Page page)
        {
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<ScanPageViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ScanPageViewModel>();
            Cleanup();
        }
        /// <summary>
        /// Devices seen in the current scan pass. StartScanningforDevices empties it, so after each
        /// restart it holds only devices that advertised since then.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> currentDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();
        /// <summary>
        /// What the view shows. Entries survive a restart and are removed only by
        /// Adapter_ScanTimeoutElapsed when they are missing from currentDeviceList.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> displayDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();

        /// <summary>
        /// Only navigationService is null-checked. The adapter goes to the base class and is used
        /// below as Adapter.
        /// </summary>
        public ScanPageViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs)
            : base(adapter)
        {
            if (navigationService == null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            _navigationService = navigationService;

            _bluetoothLe = bluetoothLe;
            _userDialogs = userDialogs;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            _bluetoothLe.StateChanged -= OnStateChanged; //this is to prevent multiple event handling, since every time we press the back button we register these again
            _bluetoothLe.StateChanged += OnStateChanged;

            Adapter.DeviceDiscovered -= OnDeviceDiscovered; //this is to prevent multiple event handling, since every time we press the back button we register these again
            Adapter.DeviceDiscovered += OnDeviceDiscovered;

            Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
            Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
            // The timeout is copied from settings on every appearance, before the scan starts, so
            // a changed setting applies the next time the page is shown.
            Adapter.ScanTimeout = App.SettingsData.iBTScanTimeout;

            // The radio or the location setting may have changed while the page was hidden, so
            // these bindings are told to read their values again.
            RaisePropertyChanged(nameof(IsLocationServciesOn));
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));

            // Both lists are emptied so devices from an earlier visit do not appear.
            // StartScanningforDevices clears currentDeviceList again.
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
            // Cancelling the token ends the scan that was started with it.
            CleanupCancellationToken();
        }

        /// <summary>
        /// Reads the adapter directly and raises no change of its own, so code that starts or stops
        /// a scan or handles a timeout raises IsRefreshing by hand.
        /// </summary>
        public bool IsRefreshing => Adapter.IsScanning;

        /// <summary>
        /// Only Android asks the platform helper. Any exception from that lookup counts as off, and
        /// every other platform reports true.
        /// </summary>
        public bool IsLocationServciesOn
        {
            get
            {
                var platform = Xamarin.Forms.Device.RuntimePlatform;
                if (platform == "Android")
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
                {
                    return true;
                }
            }
        }

        public string sLocationDisabledText => "Location Services Disabled";

        public bool IsStateOn => _bluetoothLe.IsOn;

        public string StateText => GetStateText();

        /// <summary>
        /// The getter always returns null, so raising the change after a set clears the bound
        /// selection. Tapping the same row again therefore sets it anew; a null set only raises the
        /// change.
        /// </summary>
        public DeviceListItemModel SelectedDevice
        {
            get { return null; }
            set
            {
                if (value != null)
                {
                    // Scanning is stopped before the selected device is handled.
                    StopScanningForDevicesAsync();
                    HandleSelectedDevice(value);
                }

                RaisePropertyChanged(nameof(SelectedDevice));
            }
        }

        /// <summary>
        /// Any radio state change refreshes the state bindings and restarts the scan, whatever the
        /// new state is.
        /// </summary>
        private void OnStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));
            StartScanningforDevices();
        }

        /// <summary>
        /// Maps the radio state to a status line. Unknown and any unlisted value give an empty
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
        /// A device stays on screen only if it advertised again during the pass that just ended.
        /// For example, if displayDeviceList is [A,B,C,D] and currentDeviceList is [A,C], the
        /// indexes collected are [1,3].
        /// </summary>
        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {

            List<int> indexes = new List<int>();
            int i = 0;

            foreach (var displayDevice in displayDeviceList)
            {
                // Matches on Id, so a device whose advertised name changes is still treated as the
                // same entry.
                var deviceExist = currentDeviceList.Where(d => d.Device.Id == displayDevice.Id).FirstOrDefault();

                if (deviceExist == null)
                {
                    indexes.Add(displayDeviceList.IndexOf(displayDevice));
                }

            }



            // Removes from the highest index down, so earlier indexes stay valid. In the example,
            // RemoveAt(3) and then RemoveAt(1) leave [A,C]; going front first would shift D to
            // index 2 and leave it in place.
            for (i = (indexes.Count() - 1); i >= 0; i--)
            {
                // Skips an index that no longer fits if the list has shrunk.
                if (indexes[i] < displayDeviceList.Count)
                {

                    displayDeviceList.RemoveAt(indexes[i]);
                }
            }


            RaisePropertyChanged(nameof(IsRefreshing));
            RaisePropertyChanged(nameof(IsLocationServciesOn));
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));

            RaisePropertyChanged(nameof(displayDeviceList));
            // The restart clears currentDeviceList, so each displayed device must advertise again
            // before the next timeout or it will be pruned then.
            StartScanningforDevices();
        }

        void OnDeviceDiscovered(object sender, DeviceEventArgs args)
        {
            AddOrUpdateDeviceList(args.Device);
        }

        /// <summary>
        /// The work is posted to the main thread because both collections are bound to the view.
        /// </summary>
        void AddOrUpdateDeviceList(IDevice device)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Both splits are computed up front. A name with exactly one space uses the
                    // space split; any other name falls back to the hyphen split.
                    var Split = device?.Name?.Split(' ');
                    var Split1 = device?.Name?.Split('-');
                    string sName;
                    string sSerial;
                    // For example, "SP620 1234" gives the name SP620 and the serial 1234.
                    // "OBDELIA285-0042" has no space, so its single-part space split fails this
                    // test and the hyphen split gives OBDELIA285 and 0042.
                    if (Split != null && Split.Length == 2)
                    {
                        sName = Split[0];
                        sSerial = Split[1];
                    }
                    else
                    {
                        // A name with neither separator leaves Split1 with one element, so
                        // Split1[1] throws; a null name makes Split1 null. In both cases the catch
                        // below silently skips the device.
                        sName = Split1[0];
                        sSerial = Split1[1];
                    }
                    // Only these model names are listed (EEDM5 clamp meters by their prefix, as
                    // HandleSelectedDevice routes them). Any other advertiser is dropped.
                    if (sName.Equals("608BT") || sName.Equals("605BT") || sName.Equals("SP620") || sName.Equals("smartFGA")
                        || sName.Equals("DC710") || sName.Equals("DC711") || sName.Equals("SP1000") || sName.Equals("SP341") ||
                        sName.Equals("SP565") || sName.Equals("SP555") || sName.Equals("SP700") ||
                        sName.Equals("SP9080") || sName.Equals("SP323") || sName.Equals("SP670") || sName.Equals("SP597") || sName.Equals("OBDELIA285") || sName.Equals("OBDELIA287")
                        || sName.StartsWith("EEDM5"))
                    {

                        // Each list is updated or extended on its own. A device still shown from
                        // an earlier pass is added back to currentDeviceList here, and that is
                        // what keeps it from being pruned at the next timeout.
                        var deviceExist = currentDeviceList.Where(d => d.Device.Id == device.Id).FirstOrDefault();
                        if (deviceExist != null)
                        {
                            deviceExist.Update(null, sName, sSerial);
                            RaisePropertyChanged(nameof(currentDeviceList));
                        }
                        else
                        {
                            currentDeviceList.Add(new DeviceListItemModel(device, sName, sSerial));
                            RaisePropertyChanged(nameof(currentDeviceList));
                        }

                        // Adds the device to displayDeviceList only if it is not already there, so
                        // the view never gets a duplicate; an existing entry is updated with the
                        // parsed name and serial.
                        var displayDeviceExist = displayDeviceList.Where(d => d.Device.Id == device.Id).FirstOrDefault();
                        if (displayDeviceExist != null)
                        {
                            displayDeviceExist.Update(null, sName, sSerial);
                            RaisePropertyChanged(nameof(displayDeviceList));
                        }
                        else
                        {
                            displayDeviceList.Add(new DeviceListItemModel(device, sName, sSerial));
                            RaisePropertyChanged(nameof(displayDeviceList));
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                catch
                {
                    //NOTHING
                }
            });
        }

        /// <summary>
        /// Shows a loading dialog while the adapter stops scanning, then hides it and refreshes
        /// IsRefreshing.
        /// </summary>
        async Task StopScanningForDevicesAsync()
        {
            _userDialogs.ShowLoading();
            await Adapter.StopScanningForDevicesAsync();
            _userDialogs.HideLoading();
            RaisePropertyChanged(nameof(IsRefreshing));
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. A failed disconnect shows an alert,
        /// but the method still goes on to start the scan.
        /// </summary>
        private async void StartScanningforDevices()
        {
            currentDeviceList.Clear();
            try
            {
                foreach (var device in Adapter.ConnectedDevices)
                {
                    await Adapter.DisconnectDeviceAsync(device);
                }
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, "Disconnect error");
            }
            RaisePropertyChanged(nameof(IsRefreshing));
            Adapter.ScanMode = ScanMode.LowLatency;

            // Cancels the previous scan's token before creating a new one, so only one token is
            // held at a time.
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
        /// The first branch whose prefix matches wins. Each branch sets App.SelectedDeviceType,
        /// awaits navigation to that model's page, and only then sends the item through the
        /// messenger. An unmatched name sends the string "Device Not Recognised" instead.
        /// </summary>
        private async void HandleSelectedDevice(DeviceListItemModel device)
        {
            if (device.sName.StartsWith("608BT") || device.sName.StartsWith("SP620"))
            {
                if (device.sName.StartsWith("608BT")) App.SelectedDeviceType = DEVICETYPE.BT608;
                else if (device.sName.StartsWith("SP620")) App.SelectedDeviceType = DEVICETYPE.SP620;

                await _navigationService.NavigateToAsync("ManometerParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);
            }
            else if (device.sName.StartsWith("DC710") || device.sName.StartsWith("DC711") || device.sName.StartsWith("smartFGA"))
            {
                // This else covers both DC711 and smartFGA, so smartFGA is recorded as DC711.
                if (device.sName.StartsWith("DC710")) App.SelectedDeviceType = DEVICETYPE.DC710;
                else App.SelectedDeviceType = DEVICETYPE.DC711;
                await _navigationService.NavigateToAsync("DC710DC711ParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);
            }
            else if (device.sName.StartsWith("SP1000"))
            {
                App.SelectedDeviceType = DEVICETYPE.SP1000;
                await _navigationService.NavigateToAsync("SP1000ParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);

            }
            else if (device.sName.StartsWith("SP341"))
            {
                App.SelectedDeviceType = DEVICETYPE.SP341;
                await _navigationService.NavigateToAsync("SP341ParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);

            }
            else if (device.sName.StartsWith("SP565"))
            {
                App.SelectedDeviceType = DEVICETYPE.SP565;
                await _navigationService.NavigateToAsync("SP565ParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);

            }
            else if (device.sName.StartsWith("SP555"))
            {
                App.SelectedDeviceType = DEVICETYPE.SP555;
                await _navigationService.NavigateToAsync("SP555ParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);

            }
            else if (device.sName.StartsWith("SP700"))
            {
                App.SelectedDeviceType = DEVICETYPE.SP700;
                await _navigationService.NavigateToAsync("SP700ParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);

            }
            else if (device.sName.StartsWith("SP9080"))
            {
                App.SelectedDeviceType = DEVICETYPE.SP9080;
                await _navigationService.NavigateToAsync("SP9080ParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);

            }
            else if (device.sName.StartsWith("SP323"))
            {
                App.SelectedDeviceType = DEVICETYPE.SP323;
                await _navigationService.NavigateToAsync("SP323ParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);

            }
            else if (device.sName.StartsWith("SP670"))
            {
                App.SelectedDeviceType = DEVICETYPE.SP670;
                await _navigationService.NavigateToAsync("SP670ParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);

            }
            else if (device.sName.StartsWith("SP597"))
            {
                App.SelectedDeviceType = DEVICETYPE.SP597;
                await _navigationService.NavigateToAsync("SP597ParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);

            }
            else if (device.sName.StartsWith("605BT"))
            {
                App.SelectedDeviceType = DEVICETYPE.BT605;
                await _navigationService.NavigateToAsync("VacuumgaugeParentTabbedPage", true);

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);
            }
            else if (device.sName.StartsWith("OBDELIA285") || device.sName.StartsWith("OBDELIA287") || device.sName.StartsWith("EEDM5"))
            {
                // Any name not starting with OBDELIA285, including every EEDM5 name, is recorded
                // as OBDELIA287.
                App.SelectedDeviceType = device.sName.StartsWith("OBDELIA285")  ?  DEVICETYPE.OBDELIA285 : DEVICETYPE.OBDELIA287;
                await _navigationService.NavigateToAsync("ClampmeterParentTabbedPage", true);
 
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<DeviceListItemModel>(device);
            }
            else
            {
                //cannot find device
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<String>("Device Not Recognised");
            }
            device = null;
        }

        /// <summary>
        /// Leaving by the back button stops the scan and then pops one page.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();


            StopScanningAndGoBackXPages(1);
        }

        /// <summary>
        /// Navigation waits for the scan to stop before the pages are popped.
        /// </summary>
        private async void StopScanningAndGoBackXPages(int iNumberofPages)
        {
            await StopScanningForDevicesAsync();
            await _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        public RelayCommand OnLocationInfoButtonClicked =>
            new RelayCommand(async () =>
            {

                // Explains why the scan needs location services; the alert has only an OK button.
                await Xamarin.Forms.Application.Current?.MainPage?.DisplayAlert("Location Services", "OBDELIA View needs the Location Services enabled in order to scan for Bluetooth LE devices", "OK");


            });

        /// <summary>
        /// Hands off to the platform helper to open the system location settings.
        /// </summary>
        public RelayCommand OnLocationEnableButtonClicked =>
            new RelayCommand(() =>
            {
                DependencyService.Get<ISystemHelper>().OpenLocationSettings();

            });
    }
}
