/*
 * Wires the readings screen's buttons to pump control, a timed ambient CO test, report creation
 * and exit, and receives Bluetooth characteristic updates from the analyser and up to two
 * manometers. Each value handler only stores the latest raw string or byte array and sets an
 * updated flag, and nothing here parses those values. Pump commands are text strings written to
 * the pump control characteristic. The test runs on a one-second UI timer that folds the current
 * CO reading into a running min, max and average. Creating a report stops every update source,
 * fills currentReading for the selected reading type and passes it to the report page by message.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;


using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Helpers;

using Acr.UserDialogs;
using DorviRen.Resources.Enums;

namespace DorviRen.ViewModels
{
    public partial class DC710DC711ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Detaches the second manometer's handlers, then stops its notifications. The handlers are
        /// removed first and unconditionally, so no further values are stored even if stopping
        /// fails or is skipped. The early return happens only when a device is present and reports
        /// itself disconnected; with _selectedManometer2 null the comparison is false, so the stop
        /// calls still run. Any exception from stopping is swallowed, so callers always continue.
        /// </summary>
        private async Task StopUpdatesAndTimersManometer2Async()
        {
            if (readingCharacteristicManometer2 != null)
            {
                readingCharacteristicManometer2.ValueUpdated -= readingCharacteristicManometer2OnValueUpdated;
            }
            if (unitsCharacteristicManometer2 != null)
            {
                unitsCharacteristicManometer2.ValueUpdated -= unitsCharacteristicManometer2OnValueUpdated;
            }
            if (_selectedManometer2?.IsConnected == false)
            {
                return;
            }
            try
            {
                if (readingCharacteristicManometer2 != null)
                    await readingCharacteristicManometer2.StopUpdatesAsync();
                // The units and battery characteristics are only stopped when the third device is
                // a 608BT.
                if (App.SelectedThirdDeviceType == Resources.Enums.DEVICETYPE.BT608)
                {
                    if (unitsCharacteristicManometer2 != null)
                        await unitsCharacteristicManometer2.StopUpdatesAsync();
                    if (batteryCharacteristicManometer2 != null)
                        await batteryCharacteristicManometer2.StopUpdatesAsync();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each read of this property builds a new RelayCommand around the async handler; the
        /// command's own execute result is not awaited by the caller.
        /// </summary>
        public RelayCommand OnPressureScreenButtonClicked
        {
            get
            {
                return new RelayCommand(async () => { await PressureScreenButton(); });
            }
        }
        /// <summary>
        /// Navigation is awaited before the selected device is broadcast, so the message is sent
        /// only after the tabbed pressure page has been pushed.
        /// </summary>
        public async Task PressureScreenButton()
        {
            await _navigationService.NavigateToAsync("ManometerParentTabbedPage", true);
            Messenger.Default.Send(_selectedDevice);

        }

        public RelayCommand OnStartStopPumpButtonClicked
        {
            get
            {
                return new RelayCommand(async () => { await StartStopPump(); });
            }
        }

        /// <summary>
        /// Does nothing while the pump button is disabled. Resets the flow error counter so a
        /// manual start or stop begins a fresh count. It then toggles the pump and blocks for one
        /// second before refreshing the pump bindings, giving the pump running characteristic time
        /// to report the new state.
        /// </summary>
        public async Task StartStopPump()
        {
            if (bPumpButtonEnabled == false)
                return;
            iFlowErrorCount = 0;
            await SwitchPump(false);
            Task.Delay(1000).Wait();
            RaisePropertyChanged("bIsPumpRunning");
            RaisePropertyChanged("bPumpButtonEnabled");
            RaisePropertyChanged("sStartStopPumpButtonLabel");
        }

        /// <summary>
        /// Sends one pump command based on the current state, retrying on exceptions. The switching
        /// flag is set and announced first, so bindings on bPumpButtonEnabled are refreshed for the
        /// whole attempt and again once it is cleared at the end.
        /// </summary>
        public async Task SwitchPump(bool abFlowError = false)
        {
            int iRetryCount = 0;
            int iMaxRetryCount = 3;
            _bPumpSwitchingOnOrOff = true;
            RaisePropertyChanged("bPumpButtonEnabled");
            while (true)
            {
                try
                {

                    // When the pump is not running the command is always ON, whatever the gas
                    // readings.
                    if (bIsPumpRunning == false)
                    {
                        // The command text is sent as UTF-8 bytes and also kept in _sPumpControl.
                        _sPumpControl = "CMD*PUMP=ON";
                        var bytePumpControl = System.Text.Encoding.UTF8.GetBytes(_sPumpControl);
                        await pumpcontrolCharacteristic.WriteAsync(bytePumpControl);
                    }
                    else if (_dCOReadingPPM < 10.0 && _dO2ReadingPercent > 18.5 || abFlowError == true)
                    {
                        _sPumpControl = "CMD*PUMP=OFF";
                        var bytePumpControl = System.Text.Encoding.UTF8.GetBytes(_sPumpControl);
                        await pumpcontrolCharacteristic.WriteAsync(bytePumpControl);
                    }
                    break;
                }
                catch (Exception e)
                {
                    // Up to three retries follow the first attempt, so at most four writes in
                    // total. Each retry re-reads bIsPumpRunning and the gas values, with no pause
                    // between attempts. After the last failure the loop ends without reporting
                    // anything.
                    if (iRetryCount < iMaxRetryCount)
                    {
                        iRetryCount++;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            _bPumpSwitchingOnOrOff = false;
            RaisePropertyChanged("bPumpButtonEnabled");
        }
        /// <summary>
        /// The exit check is async void and not awaited, so the base handling has already run
        /// before any confirmation dialog appears.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            CheckUserForExitAndExit();
        }


        /// <summary>
        /// With no test running the screen disconnects at once. During a test the user must confirm
        /// cancelling; answering No leaves the test and connection untouched.
        /// </summary>
        private async void CheckUserForExitAndExit()
        {

            if (_bTestRunning == true)
            {
                bool bResult = await _userDialogs.ConfirmAsync("Are you sure?", "Cancel Test", "Yes", "No");
                if (bResult == true)
                {
                    // Setting _bStopTest makes the countdown timer stop itself on its next tick.
                    _bTestRunning = false;
                    _bStopTest = true;
                    // SwitchPump is called with no flow error, so OFF is only sent when the CO and
                    // O2 limits allow it. The one-second wait gives the command time to reach the
                    // device before disconnecting.
                    if (_bPumpButtonEnabled == true && bIsPumpRunning == true)
                    {
                        await SwitchPump();
                        Task.Delay(1000).Wait();
                    }
                    DisconnectAndGoBackXPages(); // go back past readings page
                }
            }
            else
            {
                DisconnectAndGoBackXPages(); // go back past readings page
            }
        }

        public RelayCommand OnStartStopTestButtonClicked
        {
            get
            {
                return new RelayCommand(async () => { await StartOrStopTest(); });
            }
        }
        /// <summary>
        /// Starts the test when none is running, otherwise asks to cancel it.
        /// _bTestStartingOrStopping is set for the duration and announced through
        /// bTestButtonEnabled, and it is cleared at the end on both paths.
        /// </summary>
        public async Task StartOrStopTest()
        {
            if (bTestButtonEnabled == false)
                return;
            _bTestStartingOrStopping = true;
            RaisePropertyChanged("bTestButtonEnabled");
            if (_bTestRunning == false)
            {
                // The pump is started through StartStopPump, which checks bPumpButtonEnabled
                // itself; the test is marked running either way.
                if (bIsPumpRunning == false)
                {
                    await StartStopPump();
                }
                _bTestRunning = true;
                _bStopTest = false;
                RaisePropertyChanged("sStartStopTestButtonLabel");
                UpdateTabbedPages(_bTestRunning);
                // CountdownTimer returns as soon as the timer is scheduled, so this method
                // finishes while the test is still counting down.
                await CountdownTimer();
            }
            else
            {
                // On Yes only the flags change; the running timer notices _bStopTest on its next
                // tick and stops. The pump is left as it is.
                bool bResult = await _userDialogs.ConfirmAsync("Are you sure?", "Cancel Test", "Yes", "No");
                if (bResult == true)
                {
                    _bTestRunning = false;
                    _bStopTest = true;
                    RaisePropertyChanged("bPumpButtonEnabled");
                    UpdateTabbedPages(_bTestRunning);
                }
            }
            RaisePropertyChanged("sStartStopTestButtonLabel");
            _bTestStartingOrStopping = false;
            RaisePropertyChanged("bTestButtonEnabled");
        }
        /// <summary>
        /// Prepares the countdown and schedules a repeating one-second callback that samples
        /// _dCOReadingPPM. Each tick updates the min, max and average until the test is stopped or
        /// the time runs out. Returning false from the callback ends the timer, and returning true
        /// keeps it going.
        /// </summary>
        public async Task CountdownTimer()
        {
            int iAverageCount;
            double dTotalCO;
            try
            {
                RaisePropertyChanged("iAmbientCOTimerMins");
                // Minutes are turned into seconds; for example 15 minutes gives 900 seconds for
                // both the set and the remaining count.
                iSetCountdownTimerSecs = iAmbientCOTimerMins * 60;
                iCurrentCountdownTimerSecs = iSetCountdownTimerSecs;
                RaisePropertyChanged("sCountDownTimerText");

                // NegativeInfinity marks "no sample yet"; the tick checks it with IsInfinity and
                // replaces it with the first reading instead of comparing against it.
                _dTotalMinAmbientCOReadingPPM = _dTotalMaxAmbientCOReadingPPM = _dTotalAverageAmbientCOReadingPPM = double.NegativeInfinity;
                RaisePropertyChanged("sMinCOReadingPPM");
                RaisePropertyChanged("MinAmbientCOBackgroundColor");
                RaisePropertyChanged("sMaxCOReadingPPM");
                RaisePropertyChanged("MaxAmbientCOBackgroundColor");
                RaisePropertyChanged("sAverageCOReadingPPM");
                RaisePropertyChanged("AverageAmbientCOBackgroundColor");


                // The sum and count live in this method and are captured by the timer callback, so
                // each test starts from zero.
                dTotalCO = 0;
                iAverageCount = 0;
                DateTime startDateTime = DateTime.Now;
                // Device.StartTimer runs the callback on the UI thread, which lets it raise
                // property changes directly. Exceptions thrown inside a later tick are not caught
                // by the surrounding try, which only covers setting up the timer.
                Device.StartTimer(TimeSpan.FromSeconds(1), (Func<bool>)(() =>
                {
                    RaisePropertyChanged("sStartStopTestButtonLabel");
                    // A cancel is checked before sampling, so the cancelling tick adds no reading
                    // to the results.
                    if (_bStopTest == true)
                    {
                        RaisePropertyChanged("sCountDownTimerText");
                        return false;
                    }
                    iAverageCount++;
                    // The first sample sets both min and max; later samples only replace them when
                    // lower or higher.
                    if (double.IsInfinity(_dTotalMinAmbientCOReadingPPM))
                    {
                        _dTotalMinAmbientCOReadingPPM = _dCOReadingPPM;
                    }
                    else if (_dCOReadingPPM < _dTotalMinAmbientCOReadingPPM)
                    {
                        _dTotalMinAmbientCOReadingPPM = _dCOReadingPPM;
                    }
                    if (double.IsInfinity(_dTotalMaxAmbientCOReadingPPM))
                    {
                        _dTotalMaxAmbientCOReadingPPM = _dCOReadingPPM;
                    }
                    else if (_dCOReadingPPM > _dTotalMaxAmbientCOReadingPPM)
                    {
                        _dTotalMaxAmbientCOReadingPPM = _dCOReadingPPM;
                    }

                    dTotalCO += _dCOReadingPPM;

                    // The average is recomputed from the running sum on each tick. Example:
                    // readings 2, 4 and 6 ppm give min 2, max 6 and average 12 / 3 = 4.
                    _dTotalAverageAmbientCOReadingPPM = dTotalCO / iAverageCount;
                    RaisePropertyChanged("sMinCOReadingPPM");
                    RaisePropertyChanged("MinAmbientCOBackgroundColor");
                    RaisePropertyChanged("sMaxCOReadingPPM");
                    RaisePropertyChanged("MaxAmbientCOBackgroundColor");
                    RaisePropertyChanged("sAverageCOReadingPPM");
                    RaisePropertyChanged("AverageAmbientCOBackgroundColor");

                    // The zero check comes after sampling, so the tick that ends the test still
                    // contributes one reading. Finishing here clears _bTestRunning but leaves
                    // _bStopTest as it is.
                    if (iCurrentCountdownTimerSecs <= 0)
                    {
                        _bTestRunning = false;
                        RaisePropertyChanged("sStartStopTestButtonLabel");
                        RaisePropertyChanged("bPumpButtonEnabled");
                        RaisePropertyChanged("sCountDownTimerText");
                        UpdateTabbedPages(_bTestRunning);
                        return false;
                    }
                    else
                    {
                        // Remaining time is taken from wall-clock elapsed time rather than
                        // decremented, so late ticks do not slow the countdown. Example: 900
                        // seconds set and 10.7 seconds elapsed truncate to 10, leaving 890. The
                        // result is clamped at zero.
                        iCurrentCountdownTimerSecs = iSetCountdownTimerSecs - (int)(DateTime.Now - startDateTime).TotalSeconds;
                        if (iCurrentCountdownTimerSecs < 0)
                        {
                            iCurrentCountdownTimerSecs = 0;
                        }
                        RaisePropertyChanged("sCountDownTimerText");
                        return true;
                    }
                }));

            }
            catch (Exception e)
            {
                // Only errors raised while preparing or scheduling the timer reach this alert.
                await _userDialogs.AlertAsync(e.Message, "Timer Write Error");
            }
        }

        public RelayCommand OnFGACreateReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () => { await ShowFGAReportScreen(); });
            }
        }
        /// <summary>
        /// The FGA report is only built when the report button is enabled.
        /// </summary>
        private async Task ShowFGAReportScreen()
        {
            if (bReportButtonEnabled == false)
                return;
            await ShowReportPage(App.SelectedReadingType);
        }
        public RelayCommand OnCOCreateReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () => { await ShowCOReportScreen(); });
            }
        }
        /// <summary>
        /// A running test must be ended first: StartOrStopTest asks the user to cancel it. If they
        /// answer No the test is still running and no report is made; on Yes the report uses the
        /// results gathered so far.
        /// </summary>
        private async Task ShowCOReportScreen()
        {
            if (bReportButtonEnabled == false)
                return;
            if (_bTestRunning == true)
            {
                await StartOrStopTest();
                if (_bTestRunning == true)
                    return; // still there so pass

            }
            await ShowReportPage(App.SelectedReadingType);

        }

        public RelayCommand OnDiffTempCreateReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () => { await ShowDiffTempReportScreen(); });
            }
        }
        private async Task ShowDiffTempReportScreen()
        {
            if (bReportButtonEnabled == false)
                return;
            await ShowReportPage(App.SelectedReadingType);
        }

        /// <summary>
        /// Shows a loading indicator, copies device details and the values for the given reading
        /// type into currentReading, then stops every update source before the location lookup so
        /// the readings cannot change. Afterwards it opens the report page and hands over the
        /// reading by message. The indicator is hidden on both the success and error paths.
        /// </summary>
        private async Task ShowReportPage(READINGTYPE reportType)
        {
            _userDialogs.ShowLoading("Getting GPS Location", null);

            currentReading.sSerialNumber = sSerialNumber;
            currentReading.sHardwareVersion = sHardwareVersion;
            currentReading.sFirmwareVersion = sFirmwareVersion;
            currentReading.dtLastCalibrationDate = _dtLastCalibrationDate;
            currentReading.dtNextCalibrationDate = _dtNextCalibrationDate;
            currentReading.dtDateTimeReadingTaken = DateTime.Now;


            // TrimEnd(':') strips trailing colons from the on-screen labels, so a title such as
            // "CO2:" is stored as "CO2".
            if (reportType == READINGTYPE.FGA)
            {
                currentReading.dc711Model = _dc711Model;
                currentReading.bShowNOReading = bShowNOReading;
                currentReading.sFuelType = App.SettingsData.SelectedFuelType.sFuelType;

                currentReading.dCOReadingPPM = _dCOReadingPPM;
                currentReading.iCOUnits = (CO_UNITS)App.SettingsData.iCOUnits;
                currentReading.dCO2ReadingPercent = _dCO2ReadingPercent;
                currentReading.sRatioCOAirFreeTitle = _sRatioLabel.TrimEnd(':');

                currentReading.dO2ReadingPercent = _dO2ReadingPercent;
                currentReading.enumFGAO2CO2DPs = (FGAO2CO2DPS)App.SettingsData.enumFGAO2CO2DPs;
                currentReading.dNOReadingPPM = _dNOReadingPPM;
                currentReading.dNOxReadingPPM = _dNOxReadingPPM;

                currentReading.sTemperature1Title = _sTemperature1Label.TrimEnd(':');
                currentReading.dTemp1ReadingDegsC = _dTemperature1ReadingDegsC;
                currentReading.sTemperature2Title = _sTemperature2Label.TrimEnd(':');
                currentReading.dTemp2ReadingDegsC = _dTemperature2ReadingDegsC;
                currentReading.dTempDiffReadingDegsC = _dTemperatureDifferenceReadingDegsC;

                currentReading.dInternalTempDegsC = _dInternalTemperatureDegsC;

                currentReading.sEfficiencyTitle = sEfficiencyTitle.TrimEnd(':');
                currentReading.sEfficiencyValue = sEfficiencyValue;

                // Both manometer slots are copied, including their connected flags, whether or not
                // a manometer is attached.
                currentReading.bFGAManometerConnected = bManometerConnected;
                currentReading.sFGAManometerTypeAndSerialNumber = sManometerTypeAndSerialNumber;
                currentReading.sFGAPressureTitle = sPressureTitle.TrimEnd(':');
                currentReading.dPressureReadingMBar = _dPressureReadingMBar;
                currentReading.bFGAManometer2Connected = bManometer2Connected;
                currentReading.sFGAPressure2Title = sPressure2Title.TrimEnd(':');
                currentReading.sFGAManometer2TypeAndSerialNumber = sManometer2TypeAndSerialNumber;
                currentReading.dPressure2ReadingMBar = _dPressure2ReadingMBar;
            }
            else if (reportType == READINGTYPE.AMBIENTCO)
            {
                currentReading.dTotalMinAmbientCOReadingPPM = _dTotalMinAmbientCOReadingPPM;
                currentReading.dTotalMaxAmbientCOReadingPPM = _dTotalMaxAmbientCOReadingPPM;
                currentReading.dTotalAverageAmbientCOReadingPPM = _dTotalAverageAmbientCOReadingPPM; ;
                // Elapsed test time is recomputed from the current iAmbientCOTimerMins minus the
                // remaining seconds. Example: 15 minutes with 300 seconds left gives 900 - 300 =
                // 600 seconds.
                currentReading.iAmbientCOTestTotalTimeSecs = (iAmbientCOTimerMins * 60) - iCurrentCountdownTimerSecs;
            }
            else if (reportType == READINGTYPE.DIFFTEMP)
            {
                currentReading.sTemperature1Title = _sTemperature1Label.TrimEnd(':');
                currentReading.dTemp1ReadingDegsC = _dTemperature1ReadingDegsC;
                currentReading.sTemperature2Title = _sTemperature2Label.TrimEnd(':');
                currentReading.dTemp2ReadingDegsC = _dTemperature2ReadingDegsC;
                currentReading.dTempDiffReadingDegsC = _dTemperatureDifferenceReadingDegsC;
                currentReading.dInternalTempDegsC = _dInternalTemperatureDegsC;
            }
            else
            {
                // An unknown reading type returns before any updates are stopped, so the screen
                // keeps receiving values.
                await _userDialogs.AlertAsync("Error: no reportType selected!");
                _userDialogs.HideLoading();
                return;
            }


            // The analyser and both manometers are stopped in turn; each stop method handles a
            // missing device itself.
            await StopUpdatesAndTimersAsync();
            await StopUpdatesAndTimersManometerAsync();
            await StopUpdatesAndTimersManometer2Async();
            await currentReading.GetAndUpdateLocationData();
            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;
            currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;

            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;

            // Differential temperature gets a fixed reference text, while other types use the
            // enum's Description().
            if(App.SelectedReadingType == READINGTYPE.DIFFTEMP)
            {
                currentReading.sReferenceID = "Differential Temperature";
            }
            else
            {
                currentReading.sReferenceID = App.SelectedReadingType.Description();
            }

            // The page is awaited before the message is sent. The "ViewReportPage-New" token lets
            // the report page tell a new reading from other ReadingModel messages.
            await _navigationService.NavigateToAsync("ViewReportPage", true);
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// Stores the second manometer's latest pressure string and flags that it has new data. A
        /// missing characteristic or a failed read leaves an empty string instead of keeping a
        /// stale value.
        /// </summary>
        private void readingCharacteristicManometer2OnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bManometer2ReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sPressure2CharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sPressure2CharacteristicReading = "";
            }
            catch { sPressure2CharacteristicReading = ""; }

        }

        /// <summary>
        /// Unlike the pressure handler, a missing characteristic or a failed read falls back to the
        /// millibar unit text rather than an empty string, so a units string is always present.
        /// </summary>
        private void unitsCharacteristicManometer2OnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sPressure2UnitsCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sPressure2UnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description();
            }
            catch { sPressure2UnitsCharacteristicReading = PRESSUREUNITS.MBAR.Description(); }
        }

        /// <summary>
        /// Raised when the analyser connection drops: shows a three-second toast, stops the
        /// analyser updates and leaves past the readings page.
        /// </summary>
        async void DisconnectAndSendConnectionLost()
        {
            _userDialogs.ToastError(Resources.UITextStrings.ConnectionLostText, null, 3000);
            await StopUpdatesAndTimersAsync();
            DisconnectAndGoBackXPages(); // go back past readings page
        }

        private async void DisconnectAndSendConnectionLostManometer()
        {
            _userDialogs.ToastError(String.Format(Resources.UITextStrings.ConnectionLostPSText, App.SelectedSecondDeviceType.Description()), null, 3000);
            // Only the manometer is stopped and let go. The analyser stays connected and on
            // screen.
            await StopUpdatesAndTimersManometerAsync();
            // Clearing the device, characteristic and display fields makes the screen show no
            // first manometer while the analyser keeps running.
            await DisconnectDevice(_selectedManometer);
            _selectedManometer = null;
            readingCharacteristicManometer = null;
            sPressureCharacteristicReading = "";
            sManometerTypeAndSerialNumber = "";
            bManometerConnected = false;
        }
        /// <summary>
        /// Same as the first manometer's handler, but for the third device. Only the analyser
        /// remains connected, and the first manometer stays connected if it was.
        /// </summary>
        private async void DisconnectAndSendConnectionLostManometer2()
        {
            _userDialogs.ToastError(String.Format(Resources.UITextStrings.ConnectionLostPSText, App.SelectedThirdDeviceType.Description()), null, 3000);
            await StopUpdatesAndTimersManometer2Async();
            await DisconnectDevice(_selectedManometer2);
            _selectedManometer2 = null;
            readingCharacteristicManometer2 = null;
            sPressure2CharacteristicReading = "";
            sManometer2TypeAndSerialNumber = "";
            bManometer2Connected = false;
        }

        /// <summary>
        /// Each analyser handler below sets _bReadingsUpdated and stores the latest raw value. A
        /// null characteristic or a read exception gives an empty string, or null for byte values,
        /// so a failed read never leaves an older value in place.
        /// </summary>
        private void o2readingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sO2CharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sO2CharacteristicReading = "";
            }
            catch { sO2CharacteristicReading = ""; }

        }
        private void coreadingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sCOCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sCOCharacteristicReading = "";
            }
            catch { sCOCharacteristicReading = ""; }

        }
        /// <summary>
        /// Stores the third sensor's string in the NO reading field.
        /// </summary>
        private void sensro3readingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sNOCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sNOCharacteristicReading = "";
            }
            catch { sNOCharacteristicReading = ""; }

        }

        private void pressureCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sPressureCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sPressureCharacteristicReading = "";
            }
            catch { sPressureCharacteristicReading = ""; }

        }
        private void temp1CharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sTemperature1CharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sTemperature1CharacteristicReading = "";
            }
            catch { sTemperature1CharacteristicReading = ""; }
        }
        private void temp2CharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sTemperature2CharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sTemperature2CharacteristicReading = "";
            }
            catch { sTemperature2CharacteristicReading = ""; }

        }
        /// <summary>
        /// When internal temperature is disabled the update is ignored completely, including the
        /// updated flag, so it cannot mark readings as new on its own.
        /// </summary>
        private void internaltempCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            if (bInternalTemperatureEnabled == false)
                return;
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sInternalTemperatureCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sInternalTemperatureCharacteristicReading = "";
            }
            catch { sInternalTemperatureCharacteristicReading = ""; }

        }

        /// <summary>
        /// Pump running, pump flow and battery arrive as raw byte arrays from Value rather than
        /// StringValue; null stands for no usable data.
        /// </summary>
        private void pumprunningCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;

            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    byteArrayPumpRunningCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.Value;
                else
                    byteArrayPumpRunningCharacteristicReading = null;
            }
            catch { byteArrayPumpRunningCharacteristicReading = null; }

        }
        private void pumpflowCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    byteArrayPumpFlowCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.Value;
                else
                    byteArrayPumpFlowCharacteristicReading = null;
            }
            catch { byteArrayPumpFlowCharacteristicReading = null; }
        }
        private void batteryCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    byteArrayBatteryCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.Value;
                else
                    byteArrayBatteryCharacteristicReading = null;
            }
            catch { byteArrayBatteryCharacteristicReading = null; }
        }

        /// <summary>
        /// Passes the characteristic's string to FactoryReadBackTask when one has been set, with an
        /// empty string on a null characteristic or read failure. With none set the value is
        /// dropped, though the updated flag is still raised.
        /// </summary>
        private void factoryCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;

            string sResult = "";
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                    sResult = characteristicUpdatedEventArgs.Characteristic.StringValue;
                else
                    sResult = "";
            }
            catch { sResult = ""; }
            if (FactoryReadBackTask != null)
            {
                FactoryReadBackTask.Set(sResult);
            }

        }
    }

}
