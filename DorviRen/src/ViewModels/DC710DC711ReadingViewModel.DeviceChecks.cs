/*
 * Refreshes every bound display property of the DC710/DC711 reading page, then runs a fixed chain
 * of device checks that can raise one popup alert through the shared App.VMLocator.AlertPageVM.
 * That view model's bVisible flag acts as a one-alert-at-a-time guard: each check tests it before
 * building an alert, and sets it to true before the push is queued. Some checks keep state across
 * refreshes: iFlowErrorCount, iHighCOAlertLevelCount and bCheckOverdueCalDateAndShowMessage, so
 * their outcome depends on earlier calls as well as the current reading. Alerts are closed by
 * sending the "CloseAlertPage" message rather than by popping the page directly.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Xamarin.Forms;
using DorviRen.Helpers;
using DorviRen.Resources.Enums;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using DorviRen.Pages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using OxyPlot.Axes;
using System.Runtime.InteropServices.ComTypes;
using DorviRen.Utilities.Helpers;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Annotations;
using Plugin.Media.Abstractions;

namespace DorviRen.ViewModels
{
    public partial class DC710DC711ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Static, so one semaphore with an initial and maximum count of 1 is shared by every
        /// instance of this view model and admits one holder at a time.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Static, so App.ScaleSize runs once when the type is first used, not once per page.
        /// </summary>
        private static int iDiffTempFontSizeLarge = App.ScaleSize(45);
        private static int iDiffTempFontSizeSmall = App.ScaleSize(15);

        /// <summary>
        /// Raises change notifications for every value the page binds to, then runs the alert
        /// checks, so each refresh both redraws the readings and re-evaluates the device state.
        /// </summary>
        public void RefreshPage()
        {
            RaisePropertyChanged(() => sPageTitle);
            RaisePropertyChanged(() => sDateTime);
            RaisePropertyChanged(() => sBatteryPercentage);
            RaisePropertyChanged(() => sLastCalibrationDate);
            RaisePropertyChanged(() => sNextCalibrationDate);
            RaisePropertyChanged(() => bManometerConnected);
            RaisePropertyChanged(() => bXLargeFontSelectedAndManometerConnected);
            RaisePropertyChanged(() => sPressureTitle);
            RaisePropertyChanged(() => sManometerTypeAndSerialNumber);
            RaisePropertyChanged(() => iPressureReadingFontSize);
            RaisePropertyChanged(() => sPressureReadingCurrentUnits);
            RaisePropertyChanged(() => bManometer2Connected);
            RaisePropertyChanged(() => bXLargeFontSelectedAndManometer2Connected);
            RaisePropertyChanged(() => sPressure2Title);
            RaisePropertyChanged(() => sManometer2TypeAndSerialNumber);
            RaisePropertyChanged(() => iPressure2ReadingFontSize);
            RaisePropertyChanged(() => sPressure2ReadingCurrentUnits);
            RaisePropertyChanged(() => sCOReadingCurrentUnits);
            RaisePropertyChanged(() => LiveFGACOBackgroundColor);
            RaisePropertyChanged(() => LiveAmbientCOBackgroundColor);
            RaisePropertyChanged(() => sNOReadingPPM);
            RaisePropertyChanged(() => sNOxReadingPPM);
            RaisePropertyChanged(() => sRatioReading);
            RaisePropertyChanged(() => sO2ReadingPercent);
            RaisePropertyChanged(() => sXAirReading);
            RaisePropertyChanged(() => sCO2ReadingPercent);
            RaisePropertyChanged(() => sEfficiencyValue);
            RaisePropertyChanged(() => sTemperature1Label);
            RaisePropertyChanged(() => sTemperature1ReadingCurrentUnits);
            RaisePropertyChanged(() => Temperature1BackgroundColor);
            RaisePropertyChanged(() => sTemperature2Label);
            RaisePropertyChanged(() => sTemperature2ReadingCurrentUnits);
            RaisePropertyChanged(() => sTemperatureDifferenceReadingCurrentUnits);
            RaisePropertyChanged(() => sStartStopPumpButtonLabel);
            RaisePropertyChanged(() => bPumpButtonEnabled);
            RaisePropertyChanged(() => bReportButtonEnabled);
            RaisePropertyChanged(() => bTestButtonEnabled);
            // Order matters: whichever check shows a popup first sets bVisible, and the later
            // checks in the same pass that need a free alert slot then do nothing until a later
            // refresh. The calibration check therefore has first claim, and the high CO check has
            // the last.
            CheckForOverDueCalAndInformUser();
            CheckForInitialisingPurge();
            CheckForPurgeError();
            CheckPumpFlowAndInformUserIfIssue();
            CheckForHighCOLevelndInformUserIfIssue();
        }

        #region Commands
        /// <summary>
        /// The getter builds a new RelayCommand on every read, and the handler opens the device
        /// info view with the model, serial number and version strings held by this view model.
        /// </summary>
        public RelayCommand OnInfoButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    App.ShowDeviceInfoDC711(_dc711Model, sSerialNumber, sHardwareVersion, sFirmwareVersion);
                });
            }
        }
        # endregion
        #region Methods
        /// <summary>
        /// Shows a green initialising alert while either the O2 or the CO purge flag is set, and
        /// closes that alert once both flags have cleared.
        /// </summary>
        public void CheckForInitialisingPurge()
        {
            if (bO2InitialisingPurge || bCOInitialisingPurge)
            {
                // Only if there is not an alert page already visible
                if (!App.VMLocator.AlertPageVM.bVisible)
                {
                    // bVisible is set before the page is built and the push is queued, so the
                    // later checks in this same refresh already see the slot as taken, even though
                    // the popup only appears once the main thread runs the push.
                    App.VMLocator.AlertPageVM.bVisible = true;
                    DorviRen.Pages.AlertPage alertPage = new DorviRen.Pages.AlertPage();
                    App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.INITPURGE;
                    App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sInitialisingPleaseWait);
                    App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sJustDoingSomeBasicChecks);
                    App.VMLocator.AlertPageVM.SetDuration(0);
                    App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Green);
                    App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                    // The push goes through Device.BeginInvokeOnMainThread, so the popup is added
                    // on the UI thread from whatever thread this check runs on.
                    Device.BeginInvokeOnMainThread(async () => { await PopupNavigation.Instance.PushAsync(alertPage, true); });
                }
            }
            // And this bit if the alert is still visible but it should not be i.e. the purge was completed
            else
            { 
                // The alert type is checked so that only the initialising alert is closed here. An
                // alert of any other type stays on screen after the purge ends.
                if (App.VMLocator.AlertPageVM.bVisible && App.VMLocator.AlertPageVM.enumAlertType == ALERTPAGETYPE.INITPURGE)
                {
                    // Closing goes through the messenger. Whatever handles "CloseAlertPage"
                    // removes the page, and this method does not clear bVisible itself.
                    Messenger.Default.Send<string>("CloseAlertPage");
                }
            }
        }
        /// <summary>
        /// Shows a red initialisation error when either purge error flag is set. It never closes an
        /// error alert it has shown.
        /// </summary>
        public void CheckForPurgeError()
        {
            // First delete an initialise purge error page if it is on screen
            if ((bO2PurgeError || bCOPurgeError))
            {
                // If the initialising alert is still up, this call only asks for it to close and
                // returns. The error alert is then shown on a later refresh, once bVisible reads
                // false.
                if (App.VMLocator.AlertPageVM.bVisible && App.VMLocator.AlertPageVM.enumAlertType == ALERTPAGETYPE.INITPURGE)
                {
                    Messenger.Default.Send<string>("CloseAlertPage");
                    return;
                }
                // Only if there is not an alert page already visible
                if (!App.VMLocator.AlertPageVM.bVisible)
                {
                    App.VMLocator.AlertPageVM.bVisible = true;
                    DorviRen.Pages.AlertPage alertPage = new DorviRen.Pages.AlertPage();
                    App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.PURGEERROR;
                    App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sInitialisationError);
                    // The location setting only selects which contact line ends the message. The
                    // rest of the text and the device name from EnumExtensions.Description are the
                    // same in every branch, and any location other than the three listed gets the
                    // supplier wording.
                    if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        App.VMLocator.AlertPageVM.SetMessageText($"Ooops, it looks like some checks failed.\r\n\r\nPlease remove the sampling probe and turn the {EnumExtensions.Description(App.SelectedDeviceType)} off then back on again in clean air and try again.\r\n\r\nIf this error persists please CALL 01632 960196 OPT 2 for further assistance.\r\n");
                    }
                    else if (App.SettingsData.iLocation == LOCATION.NORTHAMERICA)
                    {
                        App.VMLocator.AlertPageVM.SetMessageText($"Ooops, it looks like some checks failed.\r\n\r\nPlease remove the sampling probe and turn the {EnumExtensions.Description(App.SelectedDeviceType)} off then back on again in clean air and try again.\r\n\r\nIf this error persists please CALL 555-555-0100 for further assistance.\r\n");
                    }
                    else if(App.SettingsData.iLocation == LOCATION.CANADA)
                    {
                        App.VMLocator.AlertPageVM.SetMessageText($"Ooops, it looks like some checks failed.\r\n\r\nPlease remove the sampling probe and turn the {EnumExtensions.Description(App.SelectedDeviceType)} off then back on again in clean air and try again.\r\n\r\nIf this error persists please CALL 555-555-0199 for further assistance.\r\n");
                    }
                    else
                    {
                        App.VMLocator.AlertPageVM.SetMessageText($"Ooops, it looks like some checks failed.\r\n\r\nPlease remove the sampling probe and turn the {EnumExtensions.Description(App.SelectedDeviceType)} off then back on again in clean air and try again.\r\n\r\nIf this error persists please contact you supplier for further assistance.\r\n");
                    }
                    App.VMLocator.AlertPageVM.SetDuration(0);
                    App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Red);
                    App.VMLocator.AlertPageVM.SetTextColor(Color.White);
                    // OnBackButtonClicked is inside the main-thread callback, after the awaited
                    // push, so it runs only once the error popup has been pushed.
                    Device.BeginInvokeOnMainThread(async () => {
                        await PopupNavigation.Instance.PushAsync(alertPage, true);
                        OnBackButtonClicked();
                    });
                }
            }
        }
        /// <summary>
        /// Colours the calibration due date and may warn once about it. Rest-of-world always gets
        /// black text with no alert. A date equal to DateTime.MinValue leaves the colours
        /// untouched. Otherwise the colour is red when the date has passed, orange when it is 30
        /// days or fewer away, and green otherwise.
        /// </summary>
        public void CheckForOverDueCalAndInformUser()
        {
            if (App.SettingsData.iLocation == LOCATION.RESTOFTHEWORLD)
            {
                CalDueDateValueTextColor = Color.Black;
                RaisePropertyChanged(() => CalDueDateValueTextColor);
                CalDueDateValueBkColor = AppResources.OBDELIABackgroundColor();
                RaisePropertyChanged(() => CalDueDateValueBkColor);
                return;
            }
            // DateTime.MinValue is treated as no date, so nothing is recoloured or announced until
            // a real date is set.
            if (_dtNextCalibrationDate != DateTime.MinValue)
            {
                if (DateTime.Now >= _dtNextCalibrationDate)
                {
                    CalDueDateValueTextColor = Color.Red;
                    RaisePropertyChanged(() => CalDueDateValueTextColor);
                    CalDueDateValueBkColor = AppResources.OBDELIABackgroundColor();
                    RaisePropertyChanged(() => CalDueDateValueBkColor);
                    if (bCheckOverdueCalDateAndShowMessage == true)
                    {
                        // Only if there is not an alert page already visible
                        if (!App.VMLocator.AlertPageVM.bVisible)
                        {
                            App.VMLocator.AlertPageVM.bVisible = true;
                            // The flag is cleared only when the popup is actually shown. If
                            // another alert holds the slot, the calibration warning is tried again
                            // on the next refresh.
                            bCheckOverdueCalDateAndShowMessage = false;
                            AlertPage page = new AlertPage();
                            App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.CALDATEOVERDUE;
                            App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sUrgent);
                            if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                            {
                                App.VMLocator.AlertPageVM.bEnableHyperLinkTest = true;
                                App.VMLocator.AlertPageVM.SetMessageText($"Annual FACTORY Calibration is Overdue.\r\nYou are trying to connect an instrument that is OVERDUE calibration/re-certification. Please contact OBDELIA Europe on 01632 960196 Opt. 2 to return the instrument for calibration or click here");
                                App.VMLocator.AlertPageVM.SetHyperLinkText("www.instrument-service.example/annual-service-warranty-procedure/");
                            }
                            else
                            {
                                App.VMLocator.AlertPageVM.SetMessageText($"Annual FACTORY Calibration is Overdue.");
                            }
                            App.VMLocator.AlertPageVM.SetDuration(0);
                            App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Red);
                            App.VMLocator.AlertPageVM.SetTextColor(Color.White);
                            Device.BeginInvokeOnMainThread(async () => {
                                await PopupNavigation.Instance.PushAsync(page, true);
                                // Only UK users are sent back by OnBackButtonClicked after the
                                // overdue popup. Other locations stay on the page.
                                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                                {
                                    OnBackButtonClicked();
                                }
                            });
                        }
                    }

                }
                else if (_dtNextCalibrationDate.Subtract(DateTime.Now).Days <= 30)
                {
                    CalDueDateValueTextColor = Color.Orange;
                    RaisePropertyChanged(() => CalDueDateValueTextColor);
                    CalDueDateValueBkColor = AppResources.OBDELIABackgroundColor();
                    RaisePropertyChanged(() => CalDueDateValueBkColor);
                    if (bCheckOverdueCalDateAndShowMessage == true)
                    {
                        // Only if there is not an alert page already visible
                        if (!App.VMLocator.AlertPageVM.bVisible)
                        {
                            App.VMLocator.AlertPageVM.bVisible = true;
                            bCheckOverdueCalDateAndShowMessage = false;
                            AlertPage page = new AlertPage();
                            App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.CALDATEOVERDUE;
                            App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sWarning);
                            if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                            {
                                App.VMLocator.AlertPageVM.bEnableHyperLinkTest = true;
                                // The day count is computed again here, so it can differ from the
                                // value tested above if midnight-relative time passes between the
                                // two calls. For example, a date 10 days away shows "due in 10
                                // days".
                                App.VMLocator.AlertPageVM.SetMessageText($"Annual FACTORY Calibration is due in {_dtNextCalibrationDate.Subtract(DateTime.Now).Days} days.\r\nPlease contact OBDELIA Europe on 01632 960196 Opt. 2 to return the instrument for calibration or click here");
                                App.VMLocator.AlertPageVM.SetHyperLinkText("www.instrument-service.example/annual-service-warranty-procedure/");
                            }
                            else
                            {
                                App.VMLocator.AlertPageVM.SetMessageText($"Annual FACTORY Calibration is due in {_dtNextCalibrationDate.Subtract(DateTime.Now).Days} days.");
                            }
                            App.VMLocator.AlertPageVM.SetDuration(0);
                            App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                            App.VMLocator.AlertPageVM.SetTextColor(Color.White);
                            Device.BeginInvokeOnMainThread(async () => { await PopupNavigation.Instance.PushAsync(page, true); });
                        }
                    }
                }
                else
                {
                    CalDueDateValueTextColor = Color.Green;
                    RaisePropertyChanged(() => CalDueDateValueTextColor);
                    CalDueDateValueBkColor = AppResources.OBDELIABackgroundColor();
                    RaisePropertyChanged(() => CalDueDateValueBkColor);
                }

            }
        }
        /// <summary>
        /// Takes the first byte of the pump flow characteristic as the flow code. A null or empty
        /// array gives 0.
        /// </summary>
        public void CheckPumpFlowAndInformUserIfIssue()
        {
            int pumpFlowReading = 0;
            if (byteArrayPumpFlowCharacteristicReading != null)
            {
                // The loop breaks after one pass, so only element zero is read, and an empty array
                // leaves pumpFlowReading at 0.
                foreach (byte readingByte in byteArrayPumpFlowCharacteristicReading)
                {
                    pumpFlowReading = Convert.ToInt32(readingByte);
                    break;
                }
            }
            else pumpFlowReading = 0;
            // Any other flow value sets iFlowErrorCount back to zero, so only three bad readings
            // in a row count.
            if (pumpFlowReading == (int)DC710DC711_PUMP_FLOW_RB_VALUE.LOW_FLOW || pumpFlowReading == (int)DC710DC711_PUMP_FLOW_RB_VALUE.LEAK)
            {
                iFlowErrorCount++;
                // Example: LOW_FLOW, LEAK, LOW_FLOW on three refreshes makes the count 1, 2 and 3,
                // and the third resets it to 0 and raises the alert. The reset happens even when
                // another alert blocks the popup, so three more bad readings are then needed.
                if (iFlowErrorCount >= 3)
                {
                    iFlowErrorCount = 0;
                    // Only if there is not an alert page already visible
                    if (!App.VMLocator.AlertPageVM.bVisible)
                    {
                        App.VMLocator.AlertPageVM.bVisible = true;
                        // The pump call runs on a worker thread and is not awaited, so the alert
                        // is built and queued while SwitchPump and the one-second wait run in
                        // parallel.
                        Task.Run(async () =>
						{ 
							await SwitchPump(true);
							Task.Delay(1000).Wait(); 
						});
                        DorviRen.Pages.AlertPage alertPage = new DorviRen.Pages.AlertPage();
                        App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.FLOWERROR;
                        // The flag is stored on the alert view model for its close handling.
                        // Nothing in this method reads it.
                        App.VMLocator.AlertPageVM.bRestartPumpAfterClose = true;
                        App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sWarningFlowError);
                        App.VMLocator.AlertPageVM.SetMessageText($"It looks like you might have a blockage or wet/dirty filters in your supply line. Please remove your sampling probe and replace any dirty/wet filters or remove the potential blockage”");
                        App.VMLocator.AlertPageVM.SetDuration(0);
                        App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Red);
                        App.VMLocator.AlertPageVM.SetTextColor(Color.White);
                        Device.BeginInvokeOnMainThread(async () => { await PopupNavigation.Instance.PushAsync(alertPage, true); });
                    }
                }
            }
            else
            {
                iFlowErrorCount = 0;
            }
        }

        /// <summary>
        /// Warns when the CO reading reaches the configured alert level. The check is skipped
        /// entirely for the HCO and NO_HCO models.
        /// </summary>
        public void CheckForHighCOLevelndInformUserIfIssue()
        {
            if ((_dc711Model == DC711MODEL.HCO) || (_dc711Model == DC711MODEL.NO_HCO))
                return;
            // The comparison is >=, so a reading equal to iHighCOAlertLevelPPM already counts as
            // high.
            if (_dCOReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
            {
                // An alert is raised only when the counter is 0, that is on the first high reading
                // or after the counter wraps, and only if the alert slot is free.
                if (iHighCOAlertLevelCount == 0 && !App.VMLocator.AlertPageVM.bVisible)
                {
					App.VMLocator.AlertPageVM.bVisible = true;
					Task.Run(async () =>
					{
						// SwitchPump is called only when bIsPumpRunning is false, and, as in the
						// flow check, it is not awaited by this method.
						if (!bIsPumpRunning)
						{
							await SwitchPump(false);
							Task.Delay(1000).Wait();
						}
					});
					AlertPage page = new AlertPage();
					App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.HIGHCOLEVELALERT;
					App.VMLocator.AlertPageVM.bRestartPumpAfterClose = true;
					App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sAlertHighCOLevels);
					App.VMLocator.AlertPageVM.SetMessageText($"High CO levels are being experienced. For the safety of yourself and the DC711 remove the probe from the source and allow CLEAN AIR to be pulled through the probe. Running with High Levels of CO may shorten the life or cause permanent damage to the CO sensor.");
					App.VMLocator.AlertPageVM.SetDuration(0);
					App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Red);
					App.VMLocator.AlertPageVM.SetTextColor(Color.White);
					Device.BeginInvokeOnMainThread(async () => { await PopupNavigation.Instance.PushAsync(page, true); });
				}

                // The counter rises on every high reading, whether or not an alert was shown.
                // Example: with CO held high, call 1 alerts and leaves the count at 1. Call 30
                // takes it to 30, which wraps it to 0, so call 31 can alert again if no popup is
                // visible. A single normal reading sets it back to 0, so the next high reading
                // alerts at once.
                iHighCOAlertLevelCount++;
                if (iHighCOAlertLevelCount >= 30)
                {
                    iHighCOAlertLevelCount = 0;
                }
            }
            else
                iHighCOAlertLevelCount = 0;
        }
        #endregion
    }
}
