/*
 * Connects the view model to a main Bluetooth LE device of type DC710 or DC711 and to up to two
 * manometers of type BT608 or SP620, and tears those connections down again. For the main device,
 * services and characteristics are looked up into shared fields, identity values are read, and
 * then the update loops and the disconnect check timer are started. Any failure along the way
 * leaves through DisconnectAndGoBackXPages. Each manometer connect resets that manometer's fields
 * and stops all three update loops before connecting. On success its setup restarts every loop; on
 * failure the caller restarts the loops that are not its own. The connection-lost handlers compare
 * the event's device with the selected device fields, then either offer a reconnect, clear that
 * manometer's state, or leave the page.
 */
using Acr.UserDialogs;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using DorviRen.Helpers;
using DorviRen.Models;
using DorviRen.Pages;
using DorviRen.Resources;
using DorviRen.Resources.Enums;
using DorviRen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public partial class DC710DC711ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolves every service and characteristic the main device needs, reads its identity
        /// values, then starts polling. Each step has its own try block, so a failure in any stage
        /// disconnects and goes back one page. A characteristic that comes back null shows an alert
        /// naming it before doing the same. The method returns nothing, so callers learn of a
        /// failure only through that navigation.
        /// </summary>
        async Task GetServicesAndCharacteristics(DeviceListItemModel device)
        {
            // The outer catch only sees exceptions thrown outside the three inner blocks. It is
            // the only path here that shows the generic communication-problem alert.
            try
            {
        
                // Services are fetched first because every characteristic below is looked up
                // through one of these four references.
                try
                {
                    // If a lookup here returns null rather than throwing, the later
                    // GetCharacteristicAsync call on that reference throws, and the second catch
                    // block disconnects.
                    Service = await device.Device.GetServiceAsync(serviceUUID);
                    BatteryService = await device.Device.GetServiceAsync(batteryserviceUUID);
                    DeviceService = await device.Device.GetServiceAsync(deviceserviceUUID);
                    // For DC710 the factory service stays unfetched; the factory characteristic
                    // lookup below checks the same device type, so it is never used for that type.
                    if (App.SelectedDeviceType == DEVICETYPE.DC711)
                        FactoryService = await device.Device.GetServiceAsync(factoryServiceUUID);
                }
                catch (Exception ex)
                {
                    // DisconnectAndGoBackXPages is async void, so control comes back at its first
                    // await and the return ends setup while the teardown carries on.
                    DisconnectAndGoBackXPages(1);
                    return;
                }

                try
                {
                    // For DC711 the factory characteristic is required first; a null result stops
                    // setup before any other characteristic is resolved.
                    if (App.SelectedDeviceType == DEVICETYPE.DC711)
                    {
                        FactoryCharacteristic = await FactoryService.GetCharacteristicAsync(factoryUUID);
                        if (FactoryCharacteristic == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Factory", null, null, null);
                            DisconnectAndGoBackXPages(1);
                            return;
                        }
                    }


                    // Serial number, hardware and firmware version come from the device
                    // information service. The calibration, reading, temperature and pump
                    // characteristics come from the main Service, and the battery comes from
                    // BatteryService.
                    serialnumberCharacteristic = await DeviceService.GetCharacteristicAsync(serialnumberUUID);
                    if (serialnumberCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Serial Number", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    hardwareversionCharacteristic = await DeviceService.GetCharacteristicAsync(hardwareversionUUID);
                    if (hardwareversionCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Hardware Version", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    firmwareversionCharacteristic = await DeviceService.GetCharacteristicAsync(firmwareversionUUID);
                    if (firmwareversionCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Firmware Version", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    // From here on, lookups use the main Service. The two calibration
                    // characteristics back the ReadLastCalib and ReadNextCalib calls made further
                    // down.
                    lastcalibCharacteristic = await Service.GetCharacteristicAsync(lastcalibUUID);
                    if (lastcalibCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Last Calib", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    nextcalibCharacteristic = await Service.GetCharacteristicAsync(nextcalibUUID);
                    if (nextcalibCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Next Calib", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }


                    // O2 and CO are required for both device types, while the third sensor,
                    // pressure and information characteristics are required only for DC711.
                    o2readingCharacteristic = await Service.GetCharacteristicAsync(o2readingUUID);
                    if (o2readingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: O2", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    coreadingCharacteristic = await Service.GetCharacteristicAsync(coreadingUUID);
                    if (coreadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: CO", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    if (App.SelectedDeviceType == DEVICETYPE.DC711)
                    {
                        sensor3readingCharacteristic = await Service.GetCharacteristicAsync(sensor3readingUUID);
                        if (sensor3readingCharacteristic == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Sensor3", null, null, null);
                            DisconnectAndGoBackXPages(1);
                            return;
                        }

                        pressurereadingCharacteristic = await Service.GetCharacteristicAsync(pressureUUID);
                        if (pressurereadingCharacteristic == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Pressure", null, null, null);
                            DisconnectAndGoBackXPages(1);
                            return;
                        }

                        // The information characteristic's alert text says "Units", not
                        // "Information"; ReadInformation below is called only for DC711, matching
                        // this lookup.
                        informationCharacteristic = await Service.GetCharacteristicAsync(informationUUID);
                        if (informationCharacteristic == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Units", null, null, null);
                            DisconnectAndGoBackXPages(1);
                            return;
                        }
                    }

                    // Temperature and pump characteristics are required for both types, so a DC710
                    // that lacks one is rejected as well.
                    temp1Characteristic = await Service.GetCharacteristicAsync(temp1UUID);
                    if (temp1Characteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Temp1", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    temp2Characteristic = await Service.GetCharacteristicAsync(temp2UUID);
                    if (temp2Characteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Temp2", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    internaltempCharacteristic = await Service.GetCharacteristicAsync(internaltempUUID);
                    if (internaltempCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Internal Temp", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    pumpcontrolCharacteristic = await Service.GetCharacteristicAsync(pumpcontrolUUID);
                    if (pumpcontrolCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Pump Control", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    // Battery is the only characteristic taken from BatteryService; it is looked
                    // up between the pump control and pump running ones.
                    batteryCharacteristic = await BatteryService.GetCharacteristicAsync(batteryUUID);
                    if (batteryCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Battery", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }


                    pumprunningCharacteristic = await Service.GetCharacteristicAsync(pumprunningUUID);
                    if (pumprunningCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Pump Running", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    pumpflowCharacteristic = await Service.GetCharacteristicAsync(pumpflowUUID);
                    if (pumpflowCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Pump Flow", null, null, null);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }



                // Identity reads come only after every lookup has passed, so each Read call below
                // runs with its characteristic field already set.
                try
                {
                    // The reads are awaited one after another, so at most one request is
                    // outstanding at a time. A throw in any of them skips the rest and the loop
                    // start.
                    await ReadSerialNumber();
                    await ReadHardwareVersion();
                    await ReadFirmwareVersion();
                    await ReadLastCalib();
                    await ReadNextCalib();
                    // ReadInformation depends on informationCharacteristic, which is only set for
                    // DC711.
                    if (App.SelectedDeviceType == DEVICETYPE.DC711)
                        await ReadInformation();


                    // The update loops start only after the one-off reads, so those reads finish
                    // before any polling begins.
                    await StartUpdatesAndTimersAsync();

                    // The disconnect check timer is started here. OnDeviceConnectionLost and the
                    // manometer handlers only prompt or clear state while
                    // _checkForDisconnectTimerRunning is true.
                    StartCheckForDisconnectTimer();

                    // DC711 continues with its model check. For DC710, bShowNOReading is set to
                    // false directly.
                    if (App.SelectedDeviceType == DEVICETYPE.DC711)
                        await GetDC711ModelAndUpdate();
                    else
                        bShowNOReading = false;

                }
                catch (Exception ex)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }


            }
            catch (Exception ex)
            {
                // The alert is in its own try block. If showing it throws, the nested catch still
                // disconnects, so the page is left in either case.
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
        /// async void: the caller cannot await this or see its exceptions. Only a second device of
        /// type BT608 or SP620 is handled; any other type leaves everything unchanged.
        /// </summary>
        async void ConnectToManometerDevice(DeviceListItemModel selectedDevice)
        {
           
            if ((App.SelectedSecondDeviceType == DEVICETYPE.BT608)||(App.SelectedSecondDeviceType == DEVICETYPE.SP620))
            {

                //need to initalize the fields

                sPressureCharacteristicReading = "";
                // Reading text, units, zeroing offset and labels are cleared before connecting, so
                // nothing from a previously connected manometer stays visible if this connect
                // fails.
                sPressureUnitsCharacteristicReading = "";
                // The pressure reading starts at negative infinity and the zeroing offset at 0, so
                // no value from an earlier device carries over.
                _dPressureReadingMBar = double.NegativeInfinity;
                _dPressureZeroingValueMBar = 0;
                sManometerTypeAndSerialNumber = "";
                // bManometerConnected stays false until GetServicesAndCharacteristicsManometer
                // reaches its last step.
                bManometerConnected = false;
                _bHideManometerProgressCursorAfterPageRefresh = false;
                _bManometerReadingsUpdated = false;


                // Every service and characteristic reference for this manometer is cleared. A
                // setup that fails part way therefore leaves only what it resolved itself, not
                // references from an older device.
                ServiceManometer = null;
                BatteryServiceManometer = null;
                DeviceServiceManometer = null;
                readingCharacteristicManometer = null;
                unitsCharacteristicManometer = null;
                batteryCharacteristicManometer = null;
                serialnumberCharacteristicManometer = null;
                hardwareversionCharacteristicManometer = null;
                firmwareversionCharacteristicManometer = null;
                _selectedManometer = selectedDevice;
                // For type BT608 the serial number comes from the scan list entry. For SP620 it
                // stays empty until ReadSP620Serial reads it from the device.
                if (App.SelectedSecondDeviceType == DEVICETYPE.BT608)
                    sSerialNumberManometer = selectedDevice.sSN;
                else
                    sSerialNumberManometer = "";

                // All three update loops are stopped here. They are started again together at the
                // end of GetServicesAndCharacteristicsManometer, or here when the connect fails or
                // is cancelled.
                await StopUpdatesAndTimersAsync();
                // The second manometer's loop is stopped too, so no update loop runs during this
                // connect.
                await StopUpdatesAndTimersManometerAsync();
                await StopUpdatesAndTimersManometer2Async();

                // The || short-circuits: services are resolved only when the connect returned
                // true. Passing false skips the confirm prompt. A device that is already connected
                // goes straight to setup.
                if (!await ConnectManometerAsync(_selectedManometer, false) || !await GetServicesAndCharacteristicsManometer(_selectedManometer))
                {
                    // The progress dialog was opened by ConnectManometerAsync; it is hidden here
                    // only on this failure path.
                    progressManometerDialog?.Hide();
                    // On failure, the main loop, the second manometer's loop and the disconnect
                    // timer are restarted. This manometer's own loop is left stopped because it
                    // has no usable characteristics.
                    await StartUpdatesAndTimersAsync();
                    await StartUpdatesAndTimersManometer2Async();
                    StartCheckForDisconnectTimer();
                    await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nPlease try again.");
                }

            }

        }

        /// <summary>
        /// Returns true without connecting or showing a dialog when the device is already
        /// connected. It returns false when the user declines the prompt or the connect throws, and
        /// true once ConnectToDeviceAsync completes.
        /// </summary>
        async Task<bool> ConnectManometerAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
                return true;

            // With showPrompt false, as ConnectToManometerDevice passes, the confirm dialog is
            // skipped.
            if (showPrompt && !await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?"))
                return false;

            try
            {

                // The Cancel button on the progress dialog calls cts.Cancel. The token is passed
                // to ConnectToDeviceAsync, so cancelling ends up in the catch and returns false.
                CancellationTokenSource cts = new CancellationTokenSource();
                ProgressDialogConfig progressConfig = new ProgressDialogConfig
                {
                    Title = $"Connecting to '{device.sName} {device.sSN}'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cts.Cancel

                };
                // The dialog is kept in progressManometerDialog so that ConnectToManometerDevice
                // can hide it after a failed connect.
                progressManometerDialog = _userDialogs.Progress(progressConfig);
                progressManometerDialog?.Show();


                // This one-second wait runs after the dialog shows and before the connect starts.
                // ConnectManometer2Async has no such wait.
                await Task.Delay(1000);
                await Adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(), cts.Token);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                // Update runs after success, failure or cancel alike, so the list item is
                // refreshed with the device's current state each time.
                device.Update();
            }
        }

        /// <summary>
        /// Returns true only when every lookup, read and loop restart succeeded. Any exception
        /// returns false, and so does a null characteristic on the SP620 path. On false,
        /// ConnectToManometerDevice restarts the other loops and shows its alert.
        /// </summary>
        async Task<bool> GetServicesAndCharacteristicsManometer(DeviceListItemModel device)
        {
            try
            {

                // Any second device type other than BT608 takes the SP620 branch;
                // ConnectToManometerDevice only calls this for those two types.
                if (App.SelectedSecondDeviceType == DEVICETYPE.BT608)
                {
                    try
                    {
                        
                        // For type BT608, the reading and units characteristics are not
                        // null-checked. Only an exception from these calls ends the setup here.
                        ServiceManometer = await device.Device.GetServiceAsync(OBDELIA608serviceUUID);

                        // If the service lookup returned null, this call throws and the catch
                        // returns false.
                        readingCharacteristicManometer = await ServiceManometer.GetCharacteristicAsync(OBDELIA608readingUUID);
                        unitsCharacteristicManometer = await ServiceManometer.GetCharacteristicAsync(OBDELIA608unitsUUID);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        // SP620 uses three services: readings and units, battery, and device
                        // information. All three must resolve before the characteristic lookups
                        // start.
                        ServiceManometer = await device.Device.GetServiceAsync(SP620serviceUUID);
                        BatteryServiceManometer = await device.Device.GetServiceAsync(SP620batteryserviceUUID);
                        DeviceServiceManometer = await device.Device.GetServiceAsync(SP620deviceserviceUUID);

                    }
                    catch (Exception ex)
                    {
                        return false;
                    }


                    try
                    {
                        // Each SP620 characteristic is checked in turn. The first null shows an
                        // alert naming it and returns false, without touching later fields.
                        readingCharacteristicManometer = await ServiceManometer.GetCharacteristicAsync(SP620readingUUID);
                        if (readingCharacteristicManometer == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: reading", null, null, null);
                            return false;
                        }

                        unitsCharacteristicManometer = await ServiceManometer.GetCharacteristicAsync(SP620unitsUUID);
                        if (unitsCharacteristicManometer == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Units", null, null, null);
                            return false;
                        }
                        // Units are read as soon as the units characteristic is found, before the
                        // battery and device information lookups.
                        await ReadManometerUnits();

                        batteryCharacteristicManometer = await BatteryServiceManometer.GetCharacteristicAsync(SP620batteryUUID);
                        if (batteryCharacteristicManometer == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Battery", null, null, null);
                            return false;
                        }

                        serialnumberCharacteristicManometer = await DeviceServiceManometer.GetCharacteristicAsync(SP620SNUUID);
                        if (serialnumberCharacteristicManometer == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Serial Number", null, null, null);
                            return false;
                        }

                        hardwareversionCharacteristicManometer = await DeviceServiceManometer.GetCharacteristicAsync(SP620hardwareversionUUID);
                        if (hardwareversionCharacteristicManometer == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Hardware Version", null, null, null);
                            return false;
                        }

                        firmwareversionCharacteristicManometer = await DeviceServiceManometer.GetCharacteristicAsync(SP620firmwareversionUUID);
                        if (firmwareversionCharacteristicManometer == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Firmware Version", null, null, null);
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }

                }




                try
                {

                    // Only SP620 provides hardware and firmware versions. For type BT608 they are
                    // blanked so values from an earlier device do not show.
                    if (App.SelectedSecondDeviceType == DEVICETYPE.SP620)
                    {
                        // ReadSP620Serial fills sSerialNumberManometer, which is used in the label
                        // set at the end of this block.
                        await ReadSP620Serial();
                        await ReadSP620HardwareVersion();
                        await ReadSP620FirmwareVersion();
                    }
                    else
                    {
                        sHardwareVersionManometer = "";
                        sFirmwareVersionManometer = "";
                    }
                      


                    // All three loops and the disconnect timer restart only after setup and the
                    // identity reads, reversing the stops done in ConnectToManometerDevice.
                    await StartUpdatesAndTimersAsync();

                    await StartUpdatesAndTimersManometerAsync();
                    await StartUpdatesAndTimersManometer2Async();

                    StartCheckForDisconnectTimer();

                    // The connected flag and label are set last, so a throw while restarting loops
                    // leaves the manometer marked as not connected.
                    bManometerConnected = true;
                    // The label is the device type's Description() text, then ": ", then the
                    // serial. For BT608 that serial is the one taken from the scan entry.
                    sManometerTypeAndSerialNumber = App.SelectedSecondDeviceType.Description() + ": " + sSerialNumberManometer;
                }
                catch (Exception ex)
                {
                    return false;
                }



            }
            catch (Exception ex)
            {
      
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors ConnectToManometerDevice for the third device slot, using its own fields, dialog
        /// and App.SelectedThirdDeviceType. Any type other than BT608 or SP620 leaves everything
        /// unchanged, and being async void, the caller cannot await it.
        /// </summary>
        async void ConnectToManometer2Device(DeviceListItemModel selectedDevice)
        {

            if ((App.SelectedThirdDeviceType == DEVICETYPE.BT608) || (App.SelectedThirdDeviceType == DEVICETYPE.SP620))
            {

                //need to initalize the fields

                sPressure2CharacteristicReading = "";
                sPressure2UnitsCharacteristicReading = "";
                // As for the first manometer, the reading is reset to negative infinity and the
                // zeroing offset to 0 before connecting.
                _dPressure2ReadingMBar = double.NegativeInfinity;
                _dPressure2ZeroingValueMBar = 0;
                sManometer2TypeAndSerialNumber = "";
                bManometer2Connected = false;
                _bHideManometer2ProgressCursorAfterPageRefresh = false;
                _bManometer2ReadingsUpdated = false;


                // Clearing every reference for this slot means a failed setup cannot leave a
                // characteristic from a previous second-slot device.
                ServiceManometer2 = null;
                BatteryServiceManometer2 = null;
                DeviceServiceManometer2 = null;
                readingCharacteristicManometer2 = null;
                unitsCharacteristicManometer2 = null;
                batteryCharacteristicManometer2 = null;
                serialnumberCharacteristicManometer2 = null;
                hardwareversionCharacteristicManometer2 = null;
                firmwareversionCharacteristicManometer2 = null;
                // For type BT608 the serial number comes from the scan list entry. For SP620 it is
                // read from the device later.
                _selectedManometer2 = selectedDevice;
                if (App.SelectedThirdDeviceType == DEVICETYPE.BT608)
                    sSerialNumberManometer2 = selectedDevice.sSN;
                else
                    sSerialNumberManometer2 = "";

                // All three update loops are stopped. They restart at the end of
                // GetServicesAndCharacteristicsManometer2, or here when the connect fails or is
                // cancelled.
                await StopUpdatesAndTimersAsync();
                await StopUpdatesAndTimersManometerAsync();
                await StopUpdatesAndTimersManometer2Async();

                // The service lookup runs only when the connect succeeded. False suppresses the
                // confirm prompt.
                if (!await ConnectManometer2Async(_selectedManometer2, false) || !await GetServicesAndCharacteristicsManometer2(_selectedManometer2))
                {
                    // On failure, the main loop and the first manometer's loop restart. This
                    // slot's loop stays stopped.
                    progressManometer2Dialog?.Hide();
                    await StartUpdatesAndTimersAsync();
                    await StartUpdatesAndTimersManometerAsync();
                    StartCheckForDisconnectTimer();
                    await _userDialogs.AlertAsync("Cannot Connect to the Selected Device\r\n\r\nPlease try again.");
                }

            }

        }

        /// <summary>
        /// Same contract as ConnectManometerAsync: true when already connected or connected now,
        /// false on decline, exception or cancel. The dialog goes to progressManometer2Dialog.
        /// </summary>
        async Task<bool> ConnectManometer2Async(DeviceListItemModel device, bool showPrompt = true)
        {
            if (device.IsConnected)
                return true;

            if (showPrompt && !await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?"))
                return false;

            try
            {

                CancellationTokenSource cts = new CancellationTokenSource();
                ProgressDialogConfig progressConfig = new ProgressDialogConfig
                {
                    Title = $"Connecting to '{device.sName} {device.sSN}'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cts.Cancel

                };
                progressManometer2Dialog = _userDialogs.Progress(progressConfig);
                progressManometer2Dialog?.Show();


                // Unlike ConnectManometerAsync, there is no one-second wait before connecting
                // here.
                await Adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(), cts.Token);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                // The list item is refreshed whether the connect succeeded, failed or was
                // cancelled.
                device.Update();
            }
        }

        /// <summary>
        /// Mirrors GetServicesAndCharacteristicsManometer for the third slot, using the Manometer2
        /// fields and App.SelectedThirdDeviceType, with the same true/false contract.
        /// </summary>
        async Task<bool> GetServicesAndCharacteristicsManometer2(DeviceListItemModel device)
        {
            try
            {

                if (App.SelectedThirdDeviceType == DEVICETYPE.BT608)
                {
                    try
                    {

                        // For type BT608, only exceptions end setup here. The characteristics are
                        // not null-checked.
                        ServiceManometer2 = await device.Device.GetServiceAsync(OBDELIA608serviceUUID);         

                        // A null service makes this call throw, which returns false.
                        readingCharacteristicManometer2 = await ServiceManometer2.GetCharacteristicAsync(OBDELIA608readingUUID);
                        unitsCharacteristicManometer2 = await ServiceManometer2.GetCharacteristicAsync(OBDELIA608unitsUUID);

                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        // All three SP620 services must resolve before any characteristic is
                        // looked up.
                        ServiceManometer2 = await device.Device.GetServiceAsync(SP620serviceUUID);
                        BatteryServiceManometer2 = await device.Device.GetServiceAsync(SP620batteryserviceUUID);
                        DeviceServiceManometer2 = await device.Device.GetServiceAsync(SP620deviceserviceUUID);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }


                    try
                    {
                        // The first missing characteristic shows a named alert and returns false.
                        // Units are read right after their lookup, as in the first slot.
                        readingCharacteristicManometer2 = await ServiceManometer2.GetCharacteristicAsync(SP620readingUUID);
                        if (readingCharacteristicManometer2 == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: reading", null, null, null);
                            return false;
                        }

                        unitsCharacteristicManometer2 = await ServiceManometer2.GetCharacteristicAsync(SP620unitsUUID);
                        if (unitsCharacteristicManometer2 == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Units", null, null, null);
                            return false;
                        }
                        await ReadManometer2Units();

                        batteryCharacteristicManometer2 = await BatteryServiceManometer2.GetCharacteristicAsync(SP620batteryUUID);
                        if (batteryCharacteristicManometer2 == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Battery", null, null, null);
                            return false;
                        }

                        serialnumberCharacteristicManometer2 = await DeviceServiceManometer2.GetCharacteristicAsync(SP620SNUUID);
                        if (serialnumberCharacteristicManometer2 == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Serial Number", null, null, null);
                            return false;
                        }

                        hardwareversionCharacteristicManometer2 = await DeviceServiceManometer2.GetCharacteristicAsync(SP620hardwareversionUUID);
                        if (hardwareversionCharacteristicManometer2 == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Hardware Version", null, null, null);
                            return false;
                        }

                        firmwareversionCharacteristicManometer2 = await DeviceServiceManometer2.GetCharacteristicAsync(SP620firmwareversionUUID);
                        if (firmwareversionCharacteristicManometer2 == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Firmware Version", null, null, null);
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }

                }




                try
                {

                    // Only SP620 provides versions. For type BT608 they are cleared so stale values
                    // do not show.
                    if (App.SelectedThirdDeviceType == DEVICETYPE.SP620)
                    {
                        // ReadSP620Serial2 fills sSerialNumberManometer2 for the label set below.
                        await ReadSP620Serial2();
                        await ReadSP620HardwareVersion2();
                        await ReadSP620FirmwareVersion2();
                    }
                    else
                    {
                        sHardwareVersionManometer2 = "";
                        sFirmwareVersionManometer2 = "";
                    }

                  
                    
                    // Every loop and the disconnect timer restart, undoing the stops made in
                    // ConnectToManometer2Device.
                    await StartUpdatesAndTimersAsync();

                    await StartUpdatesAndTimersManometerAsync();
                    await StartUpdatesAndTimersManometer2Async();

                    StartCheckForDisconnectTimer();

                    // Marked connected only after the loops restarted without throwing.
                    bManometer2Connected = true;
                    sManometer2TypeAndSerialNumber = App.SelectedThirdDeviceType.Description() + ": " + sSerialNumberManometer2;
                }
                catch (Exception ex)
                {
                    return false;
                }



            }
            catch (Exception ex)
            {

                return false;
            }

            return true;
        }


        /// <summary>
        /// Leaves the reading page. It hides dialogs, stops all three update loops, switches off a
        /// running pump, disconnects each connected device, may show the reminder popup, then
        /// navigates back iNumberofPages. The loops stop before any disconnect, so polling is not
        /// left talking to a device as it goes away.
        /// </summary>
        async void DisconnectAndGoBackXPages(int iNumberofPages = 1)
        {
            progressDialog?.Hide();
            // The loading overlay stays up across the disconnects. DisconnectDevice also hides it
            // in its finally block, so it can disappear before the last device is done.
            _userDialogs.ShowLoading("Please Wait");

            await StopUpdatesAndTimersAsync();
            await StopUpdatesAndTimersManometerAsync();
            await StopUpdatesAndTimersManometer2Async();

            if (_selectedDevice?.IsConnected ?? false)  //using null conditional operators
            {
                // The pump is switched off only while the main device is still connected. The
                // one-second wait follows before that device is disconnected.
                if (bIsPumpRunning)
                {
                    await SwitchPump(false);
                    await Task.Delay(1000);
                }
                await DisconnectDevice(_selectedDevice);
               
            }

            // Each manometer is disconnected only when its selected item is non-null and reports a
            // connection; a null selection is skipped.
            if (_selectedManometer?.IsConnected ?? false)  //using null conditional operators
            {
                await DisconnectDevice(_selectedManometer);
            }

            if (_selectedManometer2?.IsConnected ?? false)  //using null conditional operators
            {
                await DisconnectDevice(_selectedManometer2);
            }
            
            
            _userDialogs.HideLoading();

            // bConnectedAndReady is cleared after all disconnects and before the reminder and
            // navigation.
            bConnectedAndReady = false;


            // The reminder shows only when the setting is SHOW and no alert page is visible.
            // bVisible is set true before the push, so a second call made while it is showing does
            // not push another.
            if ((App.SettingsData.iReminderMessages == SHOWHIDE.SHOW) && (!App.VMLocator.AlertPageVM.bVisible))
            {
            
                App.VMLocator.AlertPageVM.bVisible = true;
                var alert = new AlertPage();
                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDC711ReminderMessage);
                // The duration is set to 0, and the alert uses orange background and white text.
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);
                // The popup push is marshalled to the main thread, because this method may resume
                // on another thread after its awaits.
                Device.BeginInvokeOnMainThread(async () => await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alert, true));
            }


            _navigationService.GoBackXPagesAsync(iNumberofPages);

        }

      

        /// <summary>
        /// Handles a lost link for the main device only. It notifies the manometer tabbed page when
        /// that page is current. While the disconnect timer runs, it asks whether to reconnect: Yes
        /// calls ConnectToDevice, No leaves the page.
        /// </summary>
        async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            // A lost manometer is left to its own handler.
            if (e.Device.Id != _selectedDevice?.Id)
                return;

            // The message is sent before the timer check, so the tabbed page hears of the loss
            // even when no prompt follows.
            if (_navigationService.CurrentPageKey == "ManometerParentTabbedPage")
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("DC711DeviceConnectionLost");
            }
                

            // If the disconnect timer is not running, nothing more happens: no prompt and no
            // navigation.
            if (!_checkForDisconnectTimerRunning)
                return;

            if (await _userDialogs.ConfirmAsync($"Connection has been lost would you like to reconnect to device:\r\n\r\n'{_selectedDevice.sName} {_selectedDevice.sSN}'?", "", "Yes", "No", null))
            {
                ConnectToDevice(_selectedDevice);
            }
            else
            {
                DisconnectAndGoBackXPages(1);
            }

        }

        /// <summary>
        /// Only hides the loading overlay; any other cleanup on disconnect happens in
        /// DisconnectAndGoBackXPages or the connection-lost handlers.
        /// </summary>
        void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// Handles a lost link for the first manometer. It alerts the user and clears only the
        /// selection, the reading characteristic, the reading text, the label and the connected
        /// flag. The other service and characteristic fields keep their references until the next
        /// ConnectToManometerDevice resets them.
        /// </summary>
        async void OnDeviceConnectionLostManometer(object sender, DeviceErrorEventArgs e)
        {
            // Events for any other device, including the main device and the second manometer, are
            // ignored here.
            if (e.Device.Id != _selectedManometer?.Id)
                return;

            if (_navigationService.CurrentPageKey == "ManometerParentTabbedPage")
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("DC711DeviceConnectionLost");
            }
               

            // As in the main handler, the message is sent first and the alert and clearing happen
            // only while the disconnect timer runs.
            if (!_checkForDisconnectTimerRunning)
                return;

            await _userDialogs.AlertAsync("Connection has been lost to the Manometer, please try again.", "Info");
 
            // With _selectedManometer null, DisconnectAndGoBackXPages later skips disconnecting
            // this manometer.
            _selectedManometer = null;
            readingCharacteristicManometer = null;
            sPressureCharacteristicReading = "";
            sManometerTypeAndSerialNumber = "";
            bManometerConnected = false;

        }

        void OnDeviceDisconnectedManometer(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// Same handling as OnDeviceConnectionLostManometer, applied to the third slot's selection,
        /// reading characteristic, text, label and connected flag.
        /// </summary>
        async void OnDeviceConnectionLostManometer2(object sender, DeviceErrorEventArgs e)
        {
            if (e.Device.Id != _selectedManometer2?.Id)
                return;

            if (_navigationService.CurrentPageKey == "ManometerParentTabbedPage")
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("DC711DeviceConnectionLost");
            }
              

            if (!_checkForDisconnectTimerRunning)
                return;

            await _userDialogs.AlertAsync("Connection has been lost to the Manometer, please try again.", "Info");

            // Clearing _selectedManometer2 also makes later lost-link events for this device fail
            // the id match above.
            _selectedManometer2 = null;
            readingCharacteristicManometer2 = null;
            sPressure2CharacteristicReading = "";
            sManometer2TypeAndSerialNumber = "";
            bManometer2Connected = false;

        }

        void OnDeviceDisconnectedManometer2(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// Disconnects one device through the adapter. Any exception is shown as an alert titled
        /// "Disconnect error" rather than rethrown, so callers carry on with their next steps.
        /// </summary>
        async Task DisconnectDevice(DeviceListItemModel device)
        {
            try
            {
                // The early return for a device that is not connected still runs the finally
                // block, so the item is refreshed and the overlay hidden in that case too.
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
                // Update and HideLoading run after success, error or the early return, keeping the
                // list item's state current.
                device.Update();
                _userDialogs.HideLoading();
            }
        }



    }
}
