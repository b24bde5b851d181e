/*
 * Scans for Bluetooth LE devices, lists only printers whose advertised names match a fixed set,
 * and prints the stored text to the one the user picks. OnAppearing subscribes to adapter events
 * and starts a scan. Each discovered device is merged into currentDeviceList (what this scan round
 * has seen) and displayDeviceList (what the page shows). When a scan times out, shown entries
 * missing from the round are dropped and a new round starts. Picking a device stops scanning,
 * connects, writes the text line by line to one GATT characteristic, disconnects and navigates
 * back. SetPrintText must be called before a device is picked.
 */
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorviRen.Interfaces;
using DorviRen.Models;
using DorviRen.Navigation;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public class PrinterScanPageViewModel : BaseViewModel
    {
        #region private variables

        /// <summary>
        /// Required: the constructor throws ArgumentNullException when this is null, and both
        /// back-navigation paths use it.
        /// </summary>
        private INavigationServiceOBDELIA _navigationService;

        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Token for the scan in progress. It is replaced on every StartScanningforDevices, and
        /// CleanupCancellationToken cancels and disposes it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Text set through SetPrintText and split on '\n' when printing. If it is null, Split
        /// throws inside the print try block, so the user sees the error alert and the page
        /// disconnects and goes back.
        /// </summary>
        private string _sPrintText;
        /// <summary>
        /// The device being printed to. DisconnectAndGoBackXPages reads it, so it is assigned
        /// before any path that can reach that method.
        /// </summary>
        private DeviceListItemModel _selectedDevice;

        /// <summary>
        /// Service and characteristic looked up on the connected printer. The characteristic is the
        /// one the print bytes are written to.
        /// </summary>
        private Guid serviceUUID = new Guid("e7810a71-73ae-499d-8c15-faa9aef0c3f2");
        private Guid characteristicUUID = new Guid("bef8d6c9-9c21-4c9e-b632-bd58c1009f9f");

        /// <summary>
        /// Static with a single permit, so writes from every instance of this view model run one at
        /// a time.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);

        #endregion

        #region public variables

        public string sPageTitle
        {
            get { return "Available OBDELIA Printers"; }
        }

        public int iLocationDisabledTextFontSize
        {
            get
            {
                int iTextSize = 16;

                return App.ScaleSize(iTextSize);
            }
        }

        public int iStateTextFontSize
        {
            get
            {
                int iTextSize = 16;

                return App.ScaleSize(iTextSize);
            }
        }

        public int iTextFontSize
        {
            get
            {
                int iTextSize = 10;

                return App.ScaleSize(iTextSize);
            }
        }

        public Thickness paddingMainGrid
        {
            get
            {
                int iPaddingBottom = 25;

                return new Thickness(App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(0), App.ScaleSize(iPaddingBottom));
            }
        }

        public Thickness paddingCompatibleStackPanel
        {
            get
            {
                int iPadding = 5;

                return new Thickness(App.ScaleSize(iPadding), App.ScaleSize(0), App.ScaleSize(iPadding), App.ScaleSize(0));
            }
        }

        #endregion

        #region constructor, destructor

        /// <summary>
        /// Unregistering and re-registering in SimpleIoc.Default drops the cached instance, so the
        /// next resolve builds a fresh view model instead of reusing this popped one.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<PrinterScanPageViewModel>();
            SimpleIoc.Default.Register<PrinterScanPageViewModel>();

            Cleanup();
        }

        #endregion

        #region public properties    
        /// <summary>
        /// Devices seen in the current scan round only. StartScanningforDevices clears it, and the
        /// timeout handler compares the display list against it.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> currentDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();
        /// <summary>
        /// Bound list shown to the user. It survives between rounds and is pruned only when a scan
        /// times out.
        /// </summary>
        public ObservableCollection<DeviceListItemModel> displayDeviceList { get; set; } = new ObservableCollection<DeviceListItemModel>();
        #endregion

        #region constructor
        public PrinterScanPageViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs) : base(adapter)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _bluetoothLe = bluetoothLe;
            _userDialogs = userDialogs;
        }
        #endregion

        #region public methods
        public void SetPrintText(string sPrintText)
        {
            _sPrintText = sPrintText;
        }


        /// <summary>
        /// Handlers are removed before being added so that repeated appearances never attach a
        /// second copy. Both lists are cleared so the page starts empty before the first scan.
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
        /// Unsubscribing stops later adapter events from changing the lists. Cancelling the token
        /// ends the running scan.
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
        /// Mirrors the adapter's scanning flag. The adapter does not notify bindings, so the code
        /// raises this property by hand when scanning starts, stops or times out.
        /// </summary>
        public bool IsRefreshing
        {
            get { return Adapter.IsScanning; }
        }

        /// <summary>
        /// On Android the platform helper is asked, and any exception it throws is reported as
        /// false. Every other platform reports true.
        /// </summary>
        public bool IsLocationServciesOn
        {
            get
            {
                if (Device.RuntimePlatform == "Android")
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

        public string sLocationDisabledText
        {
            get { return "Location Services Disabled"; }
        }

        public bool IsStateOn
        {
            get { return _bluetoothLe.IsOn; }
        }

        public string StateText => GetStateText();

        /// <summary>
        /// The getter always returns null. Raising the change after a set makes the bound list read
        /// null back and clears the highlight. A null value is ignored apart from that
        /// notification.
        /// </summary>
        public DeviceListItemModel SelectedDevice
        {
            get { return null; }
            set
            {
                if (value != null)
                {
                    // Not awaited here; HandleSelectedDevice awaits its own stop before it
                    // connects.
                    StopScanningForDevicesAsync();
                    HandleSelectedDevice(value);
                }

                RaisePropertyChanged(nameof(SelectedDevice));
            }
        }

        #endregion

        /// <summary>
        /// Refreshes the state bindings and starts a new scan. Starting a scan cancels the previous
        /// scan's token first.
        /// </summary>
        private void OnStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));

            StartScanningforDevices();
        }

        /// <summary>
        /// Maps the adapter state to a status message. Unknown, and any value not listed, gives an
        /// empty string.
        /// </summary>
        string GetStateText()
        {
            switch (_bluetoothLe.State)
            {
                case BluetoothState.Unknown: return "";
                case BluetoothState.Unavailable: return "BLE is not available on this device.";
                case BluetoothState.Unauthorized: return "You are not allowed to use BLE.";
                case BluetoothState.TurningOn: return "BLE is warming up, please wait.";
                case BluetoothState.On: return "BLE is on.";
                case BluetoothState.TurningOff: return "BLE is turning off. That's sad!";
                case BluetoothState.Off: return "BLE is off. Turn it on!";
                default: return "";
            }
        }

        /// <summary>
        /// Drops shown devices that did not advertise during the round that just ended. Example:
        /// the display list holds A, B, C and the round saw A and C, so index 1 is collected and B
        /// is removed. The bindings are then refreshed and a new round starts, which clears
        /// currentDeviceList.
        /// </summary>
        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            List<int> _ToBeRemovedIndexes = new List<int>();
            int i = 0;

            //remove from the list the devices not advertising anymore
            foreach (var displayDevice in displayDeviceList)
            {
                // Matches on device Id, so a renamed device is still treated as the same entry.
                if (currentDeviceList.FirstOrDefault(d => d.Device.Id == displayDevice.Id) == null)
                    _ToBeRemovedIndexes.Add(displayDeviceList.IndexOf(displayDevice));
            }

            i = _ToBeRemovedIndexes.Count() - 1;

            // Removes from the highest index down so that earlier collected indexes still point at
            // the same items. The bound check skips any index past the current end.
            for (; i >= 0; i--)
            {
                if (_ToBeRemovedIndexes[i] < displayDeviceList.Count)
                    displayDeviceList.RemoveAt(_ToBeRemovedIndexes[i]);
            }

            RaisePropertyChanged(nameof(IsRefreshing));
            RaisePropertyChanged(nameof(IsLocationServciesOn));
            RaisePropertyChanged(nameof(IsStateOn));
            RaisePropertyChanged(nameof(StateText));
            RaisePropertyChanged(nameof(displayDeviceList));

            StartScanningforDevices();
        }

        private void OnDeviceDiscovered(object sender, DeviceEventArgs args)
        {
            AddOrUpdateDeviceList(args.Device);
        }

        private void AddOrUpdateDeviceList(IDevice device)
        {
            // The bound collections are changed on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The empty catch drops any failure for this device. For example, a device with a
                // null Name throws inside the name check, and the device is simply not listed.
                try
                {
                    //for OBDELIA ID C66: B58
                    //for OBDELIA LA660: A740
                    if (device.Name.Equals("SGT-B58V") || device.Name.Equals("A740BT") || device.Name.Equals("A711BT") || device.Name.Equals("A741BT"))
                    {
                        //current list
                        DeviceListItemModel _CurrentfoundDevice = currentDeviceList.FirstOrDefault(d => d.Device.Id == device.Id);

                        // A known Id is updated in place, so repeated advertisements never add
                        // duplicates.
                        if (_CurrentfoundDevice != null)
                        {
                            _CurrentfoundDevice.Update(null, device.Name, "");
                            RaisePropertyChanged(nameof(currentDeviceList));
                        }
                        else
                        {
                            currentDeviceList.Add(new DeviceListItemModel(device, device.Name, ""));
                            RaisePropertyChanged(nameof(currentDeviceList));
                        }

                        //display list
                        DeviceListItemModel _foundDevice = displayDeviceList.FirstOrDefault(d => d.Device.Id == device.Id);

                        // Same merge as above, for the list the page shows.
                        if (_foundDevice != null)
                        {
                            _foundDevice.Update(null, device.Name, "");
                            RaisePropertyChanged(nameof(displayDeviceList));
                        }
                        else
                        {
                            displayDeviceList.Add(new DeviceListItemModel(device, device.Name, ""));
                            RaisePropertyChanged(nameof(displayDeviceList));
                        }
                    }
                }
                catch { }
            });
        }

        /// <summary>
        /// Shows a loading overlay while the adapter stops, then refreshes IsRefreshing.
        /// </summary>
        private async Task StopScanningForDevicesAsync()
        {
            _userDialogs.ShowLoading();
            await Adapter.StopScanningForDevicesAsync();
            _userDialogs.HideLoading();
            RaisePropertyChanged(nameof(IsRefreshing));
        }

        /// <summary>
        /// Fire-and-forget. The await only returns when the scan ends by timeout or cancellation.
        /// </summary>
        private async void StartScanningforDevices()
        {
            currentDeviceList.Clear();

            RaisePropertyChanged(nameof(IsRefreshing));
            Adapter.ScanMode = ScanMode.LowLatency;
            // Cancelling and disposing the old token before creating a new one ends any earlier
            // scan, so only one token is live at a time.
            CleanupCancellationToken();
            _cancellationTokenSource = new CancellationTokenSource();
            await Adapter.StartScanningForDevicesAsync(_cancellationTokenSource.Token);
        }

        /// <summary>
        /// Nulling the field makes a second call do nothing.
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
        /// Awaits the stop so that connecting does not overlap scanning. The print step then runs
        /// on its own as an async void.
        /// </summary>
        private async void HandleSelectedDevice(DeviceListItemModel device)
        {
            await StopScanningForDevicesAsync();
            ConnectToDeviceAndPrint(device);
            device = null;
        }

        /// <summary>
        /// Goes back exactly one page after scanning has stopped.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            StopScanningAndGoBackXPages(1); //GO BACK ONE
        }

        /// <summary>
        /// Navigation waits for the scan to stop.
        /// </summary>
        private async void StopScanningAndGoBackXPages(int iNumberofPages)
        {
            await StopScanningForDevicesAsync();
            await _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        #region relay commands

        /// <summary>
        /// Each read of this property returns a new command instance.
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
        /// Opens the system location settings through the platform helper.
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

        /// <summary>
        /// Connects without a confirmation prompt. Every path that gets past a successful connect
        /// reaches the finally block, which disconnects and goes back one page.
        /// </summary>
        private async void ConnectToDeviceAndPrint(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            //connect to the device
            if (await ConnectDeviceAsync(_selectedDevice, false))
            {
                try
                {
                    //service
                    var service = await _selectedDevice.Device.GetServiceAsync(serviceUUID);

                    // The early return still runs the finally block, so a missing service also
                    // disconnects and navigates back.
                    if (service == null)
                    {
                        await _userDialogs.AlertAsync("Error talking to printer please try again!");
                        return;
                    }

                    //Printer Characteristic
                    var printCharacteristic = await service.GetCharacteristicAsync(characteristicUUID);

                    if (printCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Error talking to printer please try again!");
                        return;
                    }

                    //print each line (parsed by \n char) as it comes to not overload the receiving buffer by sending a big string all at once
                    var lines = _sPrintText.Split('\n');
                    // Sends one write per line, each with its newline added back. Example:
                    // "A\nB\n" splits into "A", "B" and "", so the writes are "A\n", "B\n" and a
                    // lone "\n".
                    foreach (var sPrineLine in lines)
                    {
                        string sPrintLine = sPrineLine + "\n";

                        var printBytes = System.Text.Encoding.UTF8.GetBytes(sPrintLine);
                        // The permit is released in the finally below even when the catch returns.
                        await semaphoreSlimBLE.WaitAsync();                        

                        try
                        {
                            await printCharacteristic.WriteAsync(printBytes);
                        }
                        catch
                        {
                            await _userDialogs.AlertAsync("Error talking to printer please try again!");
                            // Stops after the first failed write. The inner finally releases the
                            // semaphore, and the outer finally disconnects.
                            return;
                        }
                        finally
                        {
                            semaphoreSlimBLE.Release();
                        }
                    }
                }
                catch(Exception exc) //in case the service is not found...
                {
                    // Catches failures from the service and characteristic lookups or the split,
                    // then shows the same alert as the null checks.
                    Debug.Write(exc);
                    await _userDialogs.AlertAsync("Error talking to printer please try again!");
                }
                finally
                {
                    //disconnect and go back 1 page (the calc page)
                    DisconnectAndGoBackXPages(1);
                }
            }
            else
            {
                //connection failed
                await _userDialogs.AlertAsync("Error connecting to printer please try again!");

                //disconnect and go back 1 page (the calc page)
                DisconnectAndGoBackXPages(1);
            }
        }

        /// <summary>
        /// Returns true at once if the device is already connected. With showPrompt set, declining
        /// the prompt navigates back and returns false. Any connect failure, including the user
        /// pressing Cancel in the progress dialog, is caught, shown as an alert and returned as
        /// false.
        /// </summary>
        private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            //connected already?
            if (device.IsConnected)
                return true;

            //confirm the connection
            if (showPrompt && !await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?"))
            {
                //disconnect and go back 1 page (the calc page)
                DisconnectAndGoBackXPages(1);

                return false;
            }

            try
            {
                // Wired to the dialog's Cancel button. Cancelling makes the connect call throw,
                // which reaches the catch below.
                var cancellation = new CancellationTokenSource();

                var config = new ProgressDialogConfig
                {
                    Title = $"Connecting to '{device.sName}'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cancellation.Cancel
                };

                // Disposing the dialog closes it whether the connect call completes or throws.
                using (var progress = _userDialogs.Progress(config))
                {
                    progress.Show();
                    await Adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(false, true), cancellation.Token);
                }

                return true;
            }
            catch (Exception)
            {
                //error connecting
                await _userDialogs.AlertAsync("Cannot Connect to the Selected Device");
                return false;
            }
            finally
            {
                // Runs on success and failure alike. It hides any loading overlay and refreshes
                // the item's connection state.
                _userDialogs.HideLoading();
                device.Update();
            }
        }


        /// <summary>
        /// Does nothing if the device is not connected. A disconnect error is shown with its
        /// message, and the item's state is refreshed either way.
        /// </summary>
        private async Task DisconnectDevice(DeviceListItemModel device)
        {
            try
            {
                if (!device.IsConnected)
                    return;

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
        /// Disconnects only while still connected, then hides the overlay and starts navigation
        /// without awaiting it.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            _userDialogs.ShowLoading("Please wait");
            if (_selectedDevice.IsConnected)
                await DisconnectDevice(_selectedDevice);

            _userDialogs.HideLoading();
            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }
    }
}
