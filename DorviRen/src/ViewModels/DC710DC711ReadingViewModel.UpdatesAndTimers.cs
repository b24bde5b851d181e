/*
 * Starts and stops BLE notification subscriptions for the main device and up to two manometers. It
 * also runs two one-shot timers that re-arm themselves: one refreshes the page and one detects
 * lost connections. StartUpdatesAndTimersAsync subscribes each main characteristic in a fixed
 * order, allowing up to four attempts each, then marks the view ready and starts the page refresh
 * timer; the manometer start methods subscribe their own characteristics and only set flags that
 * the refresh callback uses to hide their progress dialogs. Both timer callbacks run on the main
 * thread, do nothing once their running flag is cleared, and re-arm only while the main device is
 * connected. Each stop method detaches its handlers, then asks a device not known to be
 * disconnected to stop notifying, swallowing any failure.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

using DorviRen.Models;
using DorviRen.Resources.Enums;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Contracts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public partial class DC710DC711ReadingViewModel : BaseViewModel
    {
        #region Command Helpers and Event Reporting

        /// <summary>
        /// Subscribes the main device's characteristics one after another and finishes by enabling
        /// the page. It returns at once, with nothing subscribed and the page not marked ready,
        /// when no device is selected. A characteristic field that is null is skipped without
        /// error: the try block does nothing, bError stays false and the loop breaks. It does not
        /// start the disconnect timer; that is left to StartCheckForDisconnectTimer.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            if (_selectedDevice == null)
            {
                return;
            }

            // The retry counter is per characteristic and is reset before each loop, so every
            // characteristic gets its own four attempts.
            int iRetryCount = 0;
            iRetryCount = 0;
            // Each loop runs until the subscription succeeds (break) or the fourth failure ends
            // the whole method (return). Later characteristics are then never started, while those
            // already started keep notifying.
            while ((true))
            {
                Boolean bError = false;
                try
                {
                    if (o2readingCharacteristic != null)
                    {
                        // The handler is attached before StartUpdatesAsync so that the first
                        // notification after updates begin already reaches it.
                        o2readingCharacteristic.ValueUpdated += o2readingCharacteristicOnValueUpdated;
                        await o2readingCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    // Any exception from StartUpdatesAsync counts as a failed attempt; its details
                    // are discarded.
                    bError = true;
                }
                if (bError)
                {
                    if (o2readingCharacteristic != null)
                    {
                        // Detaching on failure balances the += above. Without it each retry would
                        // add another subscription, and the handler would run once per successful
                        // and failed attempt for every notification.
                        o2readingCharacteristic.ValueUpdated -= o2readingCharacteristicOnValueUpdated;
                    }

                    // Worked count: failures with iRetryCount 0, 1 and 2 each increment and retry,
                    // and the failure seen with iRetryCount 3 gives up. That makes four attempts
                    // in all, with three 100 ms pauses between them.
                    if (iRetryCount >= 3)
                    {
                        // The alert is awaited, so the disconnect and navigation back one page
                        // happen only after the user dismisses it.
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    // A short pause before the next attempt gives the BLE stack time between
                    // requests.
                    await Task.Delay(100);
                }
                else
                {
                    break;
                }
            }

            // Same pattern for the CO reading characteristic. It is reached only after the O2
            // subscription succeeded or was skipped as null.
            iRetryCount = 0;
            while ((true))
            {
                Boolean bError = false;
                try
                {
                    if (coreadingCharacteristic != null)
                    {
                        coreadingCharacteristic.ValueUpdated += coreadingCharacteristicOnValueUpdated;
                        await coreadingCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (bError)
                {
                    if (coreadingCharacteristic != null)
                    {
                        coreadingCharacteristic.ValueUpdated -= coreadingCharacteristicOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                {
                    break;
                }
            }

            // Same pattern for the first temperature characteristic.
            iRetryCount = 0;
            while ((true))
            {
                Boolean bError = false;
                try
                {
                    if (temp1Characteristic != null)
                    {
                        temp1Characteristic.ValueUpdated += temp1CharacteristicOnValueUpdated;
                        await temp1Characteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (bError)
                {
                    if (temp1Characteristic != null)
                    {
                        temp1Characteristic.ValueUpdated -= temp1CharacteristicOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                {
                    break;
                }
            }

            // Same pattern for the second temperature characteristic.
            iRetryCount = 0;
            while ((true))
            {
                Boolean bError = false;
                try
                {
                    if (temp2Characteristic != null)
                    {
                        temp2Characteristic.ValueUpdated += temp2CharacteristicOnValueUpdated;
                        await temp2Characteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (bError)
                {
                    if (temp2Characteristic != null)
                    {
                        temp2Characteristic.ValueUpdated -= temp2CharacteristicOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                {
                    break;
                }
            }

            // Same pattern for the internal temperature characteristic.
            iRetryCount = 0;
            while ((true))
            {
                Boolean bError = false;
                try
                {
                    if (internaltempCharacteristic != null)
                    {
                        internaltempCharacteristic.ValueUpdated += internaltempCharacteristicOnValueUpdated;
                        await internaltempCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (bError)
                {
                    if (internaltempCharacteristic != null)
                    {
                        internaltempCharacteristic.ValueUpdated -= internaltempCharacteristicOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                {
                    break;
                }
            }

            // Same pattern for the pump running characteristic.
            iRetryCount = 0;
            while ((true))
            {
                Boolean bError = false;
                try
                {
                    if (pumprunningCharacteristic != null)
                    {
                        pumprunningCharacteristic.ValueUpdated += pumprunningCharacteristicOnValueUpdated;
                        await pumprunningCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (bError)
                {
                    if (pumprunningCharacteristic != null)
                    {
                        pumprunningCharacteristic.ValueUpdated -= pumprunningCharacteristicOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                {
                    break;
                }
            }

            // Same pattern for the pump flow characteristic.
            iRetryCount = 0;
            while ((true))
            {
                Boolean bError = false;
                try
                {
                    if (pumpflowCharacteristic != null)
                    {
                        pumpflowCharacteristic.ValueUpdated += pumpflowCharacteristicOnValueUpdated;
                        await pumpflowCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (bError)
                {
                    if (pumpflowCharacteristic != null)
                    {
                        pumpflowCharacteristic.ValueUpdated -= pumpflowCharacteristicOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                {
                    break;
                }
            }

            // Same pattern for the battery characteristic, the last one shared by both device
            // types.
            iRetryCount = 0;
            while ((true))
            {
                Boolean bError = false;
                try
                {
                    if (batteryCharacteristic != null)
                    {
                        batteryCharacteristic.ValueUpdated += batteryCharacteristicOnValueUpdated;
                        await batteryCharacteristic.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (bError)
                {
                    if (batteryCharacteristic != null)
                    {
                        batteryCharacteristic.ValueUpdated -= batteryCharacteristicOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                {
                    break;
                }
            }

            // A DC711 also subscribes three more characteristics. The device type is read from App
            // at this moment, and StopUpdatesAndTimersAsync checks the same value to decide which
            // characteristics to detach.
            if (App.SelectedDeviceType == DEVICETYPE.DC711)
            {
                iRetryCount = 0;
                while ((true))
                {
                    Boolean bError = false;
                    try
                    {
                        if (FactoryCharacteristic != null)
                        {
                            // The handler name is spelled with a lower-case f. The same spelling
                            // is used when detaching, so both must change together.
                            FactoryCharacteristic.ValueUpdated += factoryCharacteristicOnValueUpdated;
                            await FactoryCharacteristic.StartUpdatesAsync();
                        }
                    }
                    catch
                    {
                        bError = true;
                    }
                    if (bError)
                    {
                        if (FactoryCharacteristic != null)
                        {
                            FactoryCharacteristic.ValueUpdated -= factoryCharacteristicOnValueUpdated;
                        }

                        if (iRetryCount >= 3)
                        {
                            await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                            DisconnectAndGoBackXPages(1);
                            return;
                        }
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                    else
                    {
                        break;
                    }
                }

                iRetryCount = 0;
                while ((true))
                {
                    Boolean bError = false;
                    try
                    {
                        if (sensor3readingCharacteristic != null)
                        {
                            // The handler is spelled sensro3; the += and -= here and in
                            // StopUpdatesAndTimersAsync must keep using the same name.
                            sensor3readingCharacteristic.ValueUpdated += sensro3readingCharacteristicOnValueUpdated;
                            await sensor3readingCharacteristic.StartUpdatesAsync();
                        }
                    }
                    catch
                    {
                        bError = true;
                    }
                    if (bError)
                    {
                        if (sensor3readingCharacteristic != null)
                        {
                            sensor3readingCharacteristic.ValueUpdated -= sensro3readingCharacteristicOnValueUpdated;
                        }

                        if (iRetryCount >= 3)
                        {
                            await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                            DisconnectAndGoBackXPages(1);
                            return;
                        }
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                    else
                    {
                        break;
                    }
                }

                iRetryCount = 0;
                while ((true))
                {
                    Boolean bError = false;
                    try
                    {
                        if (pressurereadingCharacteristic != null)
                        {
                            pressurereadingCharacteristic.ValueUpdated += pressureCharacteristicOnValueUpdated;
                            await pressurereadingCharacteristic.StartUpdatesAsync();
                        }
                    }
                    catch
                    {
                        bError = true;
                    }
                    if (bError)
                    {
                        if (pressurereadingCharacteristic != null)
                        {
                            pressurereadingCharacteristic.ValueUpdated -= pressureCharacteristicOnValueUpdated;
                        }

                        if (iRetryCount >= 3)
                        {
                            await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                            DisconnectAndGoBackXPages(1);
                            return;
                        }
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Reached only when every characteristic was subscribed or skipped. Setting the ready
            // flag before raising the changes means the bindings read the new button states.
            bConnectedAndReady = true;
            RaisePropertyChanged("bIsPumpRunning");
            RaisePropertyChanged("bPumpButtonEnabled");
            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bTestButtonEnabled");
            // The page is refreshed once right away. The flag set next lets the first timer tick
            // hide the main progress dialog, after which the timer fires immediately and then
            // repeats.
            RefreshPage();
            _bHideProgressCursorAfterPageRefresh = true;
            StartPageRefreshTimer();
        }

        /// <summary>
        /// All three reading flags are set to true before the first tick. The immediate check
        /// therefore sees "updated" and only re-arms, which gives each device a full interval to
        /// deliver its first notification.
        /// </summary>
        private void StartCheckForDisconnectTimer()
        {
            _bReadingsUpdated = true;
            _bManometerReadingsUpdated = true;
            _bManometer2ReadingsUpdated = true;
            _checkForDisconnectTimerRunning = true;
            // Due time 0 with period Infinite makes a single immediate callback; the callback
            // re-arms the timer itself.
            checkForDisconnectTimer.Change(0, Timeout.Infinite);
        }

        /// <summary>
        /// Clearing the running flag matters as well as stopping the timer. A callback already
        /// queued through BeginInvokeOnMainThread still runs, and the flag turns it into a no-op.
        /// </summary>
        private void StopCheckForDisconnectTimer()
        {
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Each tick requires _bReadingsUpdated to have been set back to true since the previous
        /// tick. If it was not, the main device is treated as lost and the timer is not re-armed.
        /// Example: with a timeout of 5000 ms, a main device that sends nothing for one whole
        /// interval after a tick is disconnected at the next tick. If the main device is null or
        /// already disconnected, nothing happens and the timer simply stops.
        /// </summary>
        public void CheckForDisconnectTimerCallback(object info)
        {
            // Flags and timers are read and changed on the main thread, the same thread that runs
            // the stop methods' flag changes.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_checkForDisconnectTimerRunning)
                {
                    if (_selectedDevice?.IsConnected == true)
                    {
                        // The flag is cleared here, so the main device must report again before
                        // the next tick.
                        if (_bReadingsUpdated)
                        {
                            _bReadingsUpdated = false;

                            // Manometers are checked only on a tick where the main device passed.
                            // A manometer that is selected but no longer connected is not checked
                            // at all.
                            if (_selectedManometer?.IsConnected == true)
                            {
                                if (_bManometerReadingsUpdated)
                                {
                                    _bManometerReadingsUpdated = false;
                                }
                                else
                                {
                                    // Losing a manometer does not stop the timer; the re-arm below
                                    // still happens, and the main device keeps being checked.
                                    DisconnectAndSendConnectionLostManometer();
                                }
                            }

                            if (_selectedManometer2?.IsConnected == true)
                            {
                                if (_bManometer2ReadingsUpdated)
                                {
                                    _bManometer2ReadingsUpdated = false;
                                }
                                else
                                {
                                    DisconnectAndSendConnectionLostManometer2();
                                }
                            }

                            // Re-arming as a one-shot each time means ticks never overlap, even if
                            // a check takes longer than the interval.
                            checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, Timeout.Infinite);
                            return;
                        }

                        DisconnectAndSendConnectionLost();
                    }
                }
            });
        }

        /// <summary>
        /// Fires immediately once; PageRefreshTimerCallback re-arms it with _pageRefreshmS after
        /// each refresh.
        /// </summary>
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

        /// <summary>
        /// Refreshes the page and re-arms itself only while the main device is connected. Once that
        /// device is gone the refresh stops until StartPageRefreshTimer is called again.
        /// </summary>
        public void PageRefreshTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_pageRefreshTimerRunning)
                {
                    if (_selectedDevice?.IsConnected == true)
                    {
                        RefreshPage();
                        // Each hide flag is one-shot: it is set by a start method, cleared here,
                        // and hides its dialog at most once per start.
                        if (_bHideProgressCursorAfterPageRefresh)
                        {
                            _bHideProgressCursorAfterPageRefresh = false;
                            if ((progressDialog != null) && (progressDialog.IsShowing))
                            {
                                progressDialog.Hide();
                            }
                        }
                        // If the manometer is not yet connected, its flag stays set. The dialog is
                        // then hidden on the first refresh after the manometer connects.
                        if ((_selectedManometer?.IsConnected == true) && (_bHideManometerProgressCursorAfterPageRefresh))
                        {
                            _bHideManometerProgressCursorAfterPageRefresh = false;
                            if ((progressManometerDialog != null) && (progressManometerDialog.IsShowing))
                            {
                                progressManometerDialog.Hide();
                            }
                        }
                        if ((_selectedManometer2?.IsConnected == true) && (_bHideManometer2ProgressCursorAfterPageRefresh))
                        {
                            _bHideManometer2ProgressCursorAfterPageRefresh = false;
                            if ((progressManometer2Dialog != null) && (progressManometer2Dialog.IsShowing))
                            {
                                progressManometer2Dialog.Hide();
                            }
                        }
                        // The re-arm is placed after the dialog handling, so the next tick starts
                        // counting from the end of this refresh.
                        pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
                    }
                }
            });
        }

        /// <summary>
        /// Tears down the main device's updates. The timers are stopped and the ready flag cleared
        /// first, so no refresh or disconnect check runs while the characteristics are being
        /// released.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            StopPageRefreshTimer();
            StopCheckForDisconnectTimer();
            bConnectedAndReady = false;
            RaisePropertyChanged("bIsPumpRunning");
            RaisePropertyChanged("bPumpButtonEnabled");
            RaisePropertyChanged("bReportButtonEnabled");
            RaisePropertyChanged("bTestButtonEnabled");

            // All handlers are detached before any stop request, so notifications that arrive
            // while updates are stopping no longer reach the view model. This part runs even when
            // the device is already disconnected.
            if (o2readingCharacteristic != null)
            {
                o2readingCharacteristic.ValueUpdated -= o2readingCharacteristicOnValueUpdated;
            }
            if (coreadingCharacteristic != null)
            {
                coreadingCharacteristic.ValueUpdated -= coreadingCharacteristicOnValueUpdated;
            }
            if (temp1Characteristic != null)
            {
                temp1Characteristic.ValueUpdated -= temp1CharacteristicOnValueUpdated;
            }
            if (temp2Characteristic != null)
            {
                temp2Characteristic.ValueUpdated -= temp2CharacteristicOnValueUpdated;
            }
            if (internaltempCharacteristic != null)
            {
                internaltempCharacteristic.ValueUpdated -= internaltempCharacteristicOnValueUpdated;
            }
            if (pumprunningCharacteristic != null)
            {
                pumprunningCharacteristic.ValueUpdated -= pumprunningCharacteristicOnValueUpdated;
            }
            if (pumpflowCharacteristic != null)
            {
                pumpflowCharacteristic.ValueUpdated -= pumpflowCharacteristicOnValueUpdated;
            }
            if (batteryCharacteristic != null)
            {
                batteryCharacteristic.ValueUpdated -= batteryCharacteristicOnValueUpdated;
            }
            if (App.SelectedDeviceType == DEVICETYPE.DC711)
            {
                if (FactoryCharacteristic != null)
                {
                    FactoryCharacteristic.ValueUpdated -= factoryCharacteristicOnValueUpdated;
                }
                if (sensor3readingCharacteristic != null)
                {
                    sensor3readingCharacteristic.ValueUpdated -= sensro3readingCharacteristicOnValueUpdated;
                }
                if (pressurereadingCharacteristic != null)
                {
                    pressurereadingCharacteristic.ValueUpdated -= pressureCharacteristicOnValueUpdated;
                }
            }

            // A device known to be disconnected cannot take stop requests, so only the detaching
            // above is done. A null device gives null, which is not equal to false, so the stop
            // requests below are still attempted.
            if (_selectedDevice?.IsConnected == false)
            {
                return;
            }

            // All stop requests share one try block; the first one that throws skips the rest, and
            // the exception is discarded.
            try
            {
                if (o2readingCharacteristic != null)
                {
                    await o2readingCharacteristic.StopUpdatesAsync();
                }
                if (coreadingCharacteristic != null)
                {
                    await coreadingCharacteristic.StopUpdatesAsync();
                }
                if (temp1Characteristic != null)
                {
                    await temp1Characteristic.StopUpdatesAsync();
                }
                if (temp2Characteristic != null)
                {
                    await temp2Characteristic.StopUpdatesAsync();
                }
                if (internaltempCharacteristic != null)
                {
                    await internaltempCharacteristic.StopUpdatesAsync();
                }
                if (pumprunningCharacteristic != null)
                {
                    await pumprunningCharacteristic.StopUpdatesAsync();
                }
                if (pumpflowCharacteristic != null)
                {
                    await pumpflowCharacteristic.StopUpdatesAsync();
                }
                if (batteryCharacteristic != null)
                {
                    await batteryCharacteristic.StopUpdatesAsync();
                }
                // The device type is read again here, so it should still match the type used when
                // the updates were started.
                if (App.SelectedDeviceType == DEVICETYPE.DC711)
                {
                    if (FactoryCharacteristic != null)
                    {
                        await FactoryCharacteristic.StopUpdatesAsync();
                    }
                    if (sensor3readingCharacteristic != null)
                    {
                        await sensor3readingCharacteristic.StopUpdatesAsync();
                    }
                    if (pressurereadingCharacteristic != null)
                    {
                        await pressurereadingCharacteristic.StopUpdatesAsync();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Subscribes the first manometer using the same four-attempt pattern as the main device.
        /// On final failure it also disconnects and goes back one page. It returns without doing
        /// anything when no manometer is selected and starts no timer of its own.
        /// </summary>
        private async Task StartUpdatesAndTimersManometerAsync()
        {
            if (_selectedManometer == null)
            {
                return;
            }

            int iRetryCount = 0;
            iRetryCount = 0;
            while ((true))
            {
                Boolean bError = false;
                try
                {
                    if (readingCharacteristicManometer != null)
                    {
                        // The handler is attached first so that the first pressure notification is
                        // recorded and marks the manometer alive for the disconnect check.
                        readingCharacteristicManometer.ValueUpdated += readingCharacteristicManometerOnValueUpdated;
                        await readingCharacteristicManometer.StartUpdatesAsync();
                    }
                }
                catch
                {
                    bError = true;
                }
                if (bError)
                {
                    if (readingCharacteristicManometer != null)
                    {
                        readingCharacteristicManometer.ValueUpdated -= readingCharacteristicManometerOnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                {
                    break;
                }
            }

            // Only a 608BT in the second slot reports its pressure units. Other gauges keep
            // whatever sPressureUnitsCharacteristicReading already holds.
            if (App.SelectedSecondDeviceType == DEVICETYPE.BT608)
            {
                // The units subscription has its own four attempts; reaching it means the reading
                // subscription succeeded or was skipped.
                iRetryCount = 0;
                while ((true))
                {
                    Boolean bError = false;
                    try
                    {
                        if (unitsCharacteristicManometer != null)
                        {
                            unitsCharacteristicManometer.ValueUpdated += unitsCharacteristicManometerOnValueUpdated;
                            await unitsCharacteristicManometer.StartUpdatesAsync();
                        }
                    }
                    catch
                    {
                        bError = true;
                    }
                    if (bError)
                    {
                        if (unitsCharacteristicManometer != null)
                        {
                            unitsCharacteristicManometer.ValueUpdated -= unitsCharacteristicManometerOnValueUpdated;
                        }

                        if (iRetryCount >= 3)
                        {
                            await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                            DisconnectAndGoBackXPages(1);
                            return;
                        }
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Lets the next page refresh hide the manometer progress dialog. This is set only when
            // every subscription above succeeded or was skipped.
            _bHideManometerProgressCursorAfterPageRefresh = true;
        }

        /// <summary>
        /// Detaches both manometer handlers unconditionally, then sends stop requests only if the
        /// manometer is not known to be disconnected.
        /// </summary>
        private async Task StopUpdatesAndTimersManometerAsync()
        {
            if (readingCharacteristicManometer != null)
            {
                readingCharacteristicManometer.ValueUpdated -= readingCharacteristicManometerOnValueUpdated;
            }
            if (unitsCharacteristicManometer != null)
            {
                unitsCharacteristicManometer.ValueUpdated -= unitsCharacteristicManometerOnValueUpdated;
            }

            // As with the main device, a null manometer gives null rather than false, so the stop
            // requests are still attempted.
            if (_selectedManometer?.IsConnected == false)
            {
                return;
            }

            // A failing stop request skips the rest and is discarded.
            try
            {
                if (readingCharacteristicManometer != null)
                {
                    await readingCharacteristicManometer.StopUpdatesAsync();
                }

                // Stop calls for the units and battery characteristics are made only for a 608BT
                // in the second slot.
                if (App.SelectedSecondDeviceType == DEVICETYPE.BT608)
                {
                    if (unitsCharacteristicManometer != null)
                    {
                        await unitsCharacteristicManometer.StopUpdatesAsync();
                    }
                    if (batteryCharacteristicManometer != null)
                    {
                        await batteryCharacteristicManometer.StopUpdatesAsync();
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Marks the manometer alive before anything else, so even a notification whose value
        /// cannot be read counts as activity for CheckForDisconnectTimerCallback.
        /// </summary>
        private void readingCharacteristicManometerOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bManometerReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    // The raw characteristic string is stored as it arrives; any parsing is left
                    // to whatever reads sPressureCharacteristicReading.
                    sPressureCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sPressureCharacteristicReading = "";
                }
            }
            catch
            {
                // A failed read leaves an empty string, the same value used when no characteristic
                // is attached to the event.
                sPressureCharacteristicReading = "";
            }
        }

        /// <summary>
        /// Stores the units string reported by the gauge. This handler does not update any liveness
        /// flag, so only pressure readings keep the manometer counted as connected.
        /// </summary>
        private void unitsCharacteristicManometerOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sPressureUnitsCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    // A missing characteristic or a failed read falls back to the MBAR
                    // description, so the units string is never left empty by this handler.
                    sPressureUnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
                }
            }
            catch
            {
                sPressureUnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
            }
        }


        /// <summary>
        /// The second manometer's counterpart of StartUpdatesAndTimersManometerAsync, using the
        /// same four-attempt pattern and the same alert, disconnect and navigate-back on final
        /// failure. It returns at once when no second manometer is selected.
        /// </summary>
        private async Task StartUpdatesAndTimersManometer2Async()
        {
            if (_selectedManometer2 == null)
            {
                return;
            }

            int iRetryCount = 0;
            iRetryCount = 0;
            while ((true))
            {
                Boolean bError = false;
                try
                {
                    if (readingCharacteristicManometer2 != null)
                    {
                        // Attached before StartUpdatesAsync so the first reading from the second
                        // manometer is not missed.
                        readingCharacteristicManometer2.ValueUpdated += readingCharacteristicManometer2OnValueUpdated;
                        await readingCharacteristicManometer2.StartUpdatesAsync();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is caught into a variable but only marks the attempt as
                    // failed.
                    bError = true;
                }
                if (bError)
                {
                    if (readingCharacteristicManometer2 != null)
                    {
                        readingCharacteristicManometer2.ValueUpdated -= readingCharacteristicManometer2OnValueUpdated;
                    }

                    if (iRetryCount >= 3)
                    {
                        await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                        DisconnectAndGoBackXPages(1);
                        return;
                    }
                    iRetryCount++;
                    await Task.Delay(100);
                }
                else
                {
                    break;
                }
            }

            // Only a 608BT in the third slot reports units for the second manometer.
            if (App.SelectedThirdDeviceType == DEVICETYPE.BT608)
            {
                // The units retry counter is reset so that this characteristic gets its own four
                // attempts.
                iRetryCount = 0;
                while ((true))
                {
                    Boolean bError = false;
                    try
                    {
                        if (unitsCharacteristicManometer2 != null)
                        {
                            unitsCharacteristicManometer2.ValueUpdated += unitsCharacteristicManometer2OnValueUpdated;
                            await unitsCharacteristicManometer2.StartUpdatesAsync();
                        }
                    }
                    catch
                    {
                        bError = true;
                    }
                    if (bError)
                    {
                        if (unitsCharacteristicManometer2 != null)
                        {
                            unitsCharacteristicManometer2.ValueUpdated -= unitsCharacteristicManometer2OnValueUpdated;
                        }

                        if (iRetryCount >= 3)
                        {
                            await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info", null, default);
                            DisconnectAndGoBackXPages(1);
                            return;
                        }
                        iRetryCount++;
                        await Task.Delay(100);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Set only after both subscriptions succeeded or were skipped. The refresh callback
            // hides the second manometer's dialog once this manometer reports as connected.
            _bHideManometer2ProgressCursorAfterPageRefresh = true;
        }
        #endregion
    }
}
