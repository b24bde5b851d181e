/*
 * Turns taps on the clamp-meter screen into text commands written to the meter over Bluetooth LE,
 * reads the meter's replies back into state, and builds a report from the live values. Most button
 * commands check an Enable_* flag, call ALL_STATE_OFF_Check, and store a target (Set_Rec,
 * Set_Range or Set_Function). They then call SetCommand, which builds the text in CMD and writes
 * it to readingCharacteristic. CMD records the command in CurrentCmd, and GetCommandCheck clears
 * it again when a reply is parsed into the matching States_* field. ShowReportPage copies the live
 * values into currentReading, stops updates, adds location and job data, and opens the report
 * page.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Plugin.BLE.Abstractions;

using Acr.UserDialogs;
using GalaSoft.MvvmLight.Messaging;

using DorviRen.Interfaces;
using DorviRen.Models;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using DorviRen.Navigation;
using System.Threading;
using GalaSoft.MvvmLight.Command;
using Plugin.Media.Abstractions;
using ImageFromXamarinUI;

namespace DorviRen.ViewModels
{
    public partial class ClampMeterViewModel : AutoBaseViewModel
    {
        /// <summary>
        /// Static, so one permit is shared by every instance of this view model; an initial and
        /// maximum count of one make it a mutual-exclusion lock.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);
        #region View Refresh
        /// <summary>
        /// Holds the last text sent, with the CRLF terminator replaced by the literal word "CRLF"
        /// so it can be shown on one line.
        /// </summary>
        public string WriteCommand { get; set; }
        /// <summary>
        /// Set by CMD to the command being sent, and reset to NONE by GetCommandCheck and _Destroy,
        /// so NONE means no command is waiting for a reply.
        /// </summary>
        public ClampMeter_Command CurrentCmd { get; set; }
        /// <summary>
        /// Being async void, callers cannot await the teardown or see its exceptions. CurrentCmd is
        /// cleared before anything else, so no command counts as pending while the device is
        /// released.
        /// </summary>
        public async void _Destroy()
        {
            CurrentCmd = ClampMeter_Command.NONE;
            
            if (_selectedDevice != default)
        {
            // The disconnect runs on a thread-pool task and is awaited, so the connection-lost
            // handler below only runs after the disconnect has finished.
            if (_selectedDevice.IsConnected)
            {
                await Task.Run(async () =>
                {
                    await DisconnectDevice(_selectedDevice);
                });
            }
            // Called directly with this view model as sender, for any selected device, whether or
            // not it was connected; it gets the underlying Plugin.BLE device from the wrapper.
            OnDeviceConnectionLost(this, new Plugin.BLE.Abstractions.EventArgs.DeviceErrorEventArgs { Device = _selectedDevice.Device });
        }
        }
        #endregion
        /// <summary>
        /// Raises change notifications for the title and date-time so bound labels read them again.
        /// The method has no await, so it completes synchronously, and any exception from a handler
        /// is swallowed.
        /// </summary>
        public async Task RefreshPage()
        {
            try
            {
                RaisePropertyChanged(() => sPageTitle);
                RaisePropertyChanged(() => sDateTime);
            }
            catch (Exception)
            { }
        }
        #region Live Command
        /// <summary>
        /// Does nothing while the report button is disabled; otherwise the report type comes from
        /// the app-wide App.SelectedReadingType.
        /// </summary>
        private async void ShowLiveClampMeterReport()
        {
            if (!bReportButtonEnabled)
                return;

            await ShowReportPage(App.SelectedReadingType);
        }
        /// <summary>
        /// The loading dialog opens first and is hidden on both exits: the error branch and the
        /// normal end after navigation.
        /// </summary>
        private async Task ShowReportPage(READINGTYPE reportType)
        {
            _userDialogs.ShowLoading("Getting GPS Location");

            // Device identity, titles, main and sub values, units and the recorded max/min/avg are
            // copied as they are at the moment of the tap.
            currentReading.sSerialNumber = sSerialNumber;
            currentReading.sHardwareVersion = sHardwareVersion;
            currentReading.sFirmwareVersion = sFirmwareVersion;
            currentReading.dtDateTimeReadingTaken = DateTime.Now;
            currentReading.dClampMeterMainTitle = MainValueViewTitle;
            currentReading.dClampMeterSubTitle = SubValueViewTitle;
            currentReading.dClampMeterMainValue = ClampMeter_Main_Reading;
            currentReading.dClampMeterSubValue = ClampMeter_Sub_Reading;
            currentReading.dClampMeterMainUnit = ClampMeter_Main_Unit;
            currentReading.dClampMeterSubUnit = ClampMeter_Sub_Unit;
            currentReading.dClampMeterRecMaxValue = ClampMeter_REC_MAX_Reading;
            currentReading.dClampMeterRecMinValue = ClampMeter_REC_MIN_Reading;
            currentReading.dClampMeterRecAvgValue = ClampMeter_REC_AVG_Reading;

            // bSubCheck is true for any non-empty sub reading. bRecCheck is true for every REC
            // state except OFF. bInrushCheck is true only for ON.
            currentReading.bSubCheck = !string.IsNullOrEmpty(ClampMeter_Sub_Reading);
            currentReading.bRecCheck = States_REC != CLAMP_METER_REC_STATE.OFF;
            currentReading.bInrushCheck = States_INRUSH == CLAMP_METER_INRUSH_STATE.ON;

            // This first test reads App.SelectedReadingType, while the second reads the reportType
            // parameter. A LIVEDEVICECLAMPMETER report goes on without a graph image. Any other
            // type shows an alert and returns before the timers are stopped, so the live view
            // keeps running.
            if (App.SelectedReadingType == READINGTYPE.LIVECLAMPMETER)
            {
                // The live graph view is captured as an image; the platform helper writes it to a
                // file keyed by "liveClampMeterGraph", and the returned path is stored on the
                // reading.
                currentReading.dClampMeterGraphPath = DependencyService.Get<ISystemHelper>().ViewToCreateImageFile("liveClampMeterGraph", await liveClampmeterPage.GetView().CaptureImageAsync());
            }
            else if (reportType == READINGTYPE.LIVEDEVICECLAMPMETER) { }
            else
            {
                await _userDialogs.AlertAsync("Error: no reportType selected!");
                _userDialogs.HideLoading();
                return;
            }

            // Updates stop only after the reading type has been accepted and the graph captured,
            // and before the location lookup is awaited.
            await StopUpdatesAndTimersAsync();

            await currentReading.GetAndUpdateLocationData();

            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;
            currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;
            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            // The reference ID is the Description text of the reading type.
            currentReading.sReferenceID = App.SelectedReadingType.Description();

            // The reading goes out as a message only after the awaited modal navigation. Its
            // notification text "ViewReportPage-New" marks it as a new reading rather than an
            // existing one.
            await _navigationService.NavigateToAsync("ViewReportPage", isModalPage: true);
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

            _userDialogs.HideLoading();
        }
        #endregion
        #region ClampMeter_ViewModels
        #region Write
        public async Task SetCommand(ClampMeter_Command cmd)
        {
            string defstr = CMD(cmd) + "\r\n";

            WriteCommand = defstr.Replace("\r\n", "CRLF");
            byte[] data = Encoding.Default.GetBytes(defstr);

            // There are at most two write attempts, 100 ms apart. The first exception sets retry
            // and falls through to the delay, and the second returns quietly, so no write error
            // ever reaches the caller.
            bool retry = false;
            while (true)
            {
                try
                {
                    await readingCharacteristic.WriteAsync(data);
                    return;
                }
                catch
                {
                    if (retry)
                        return;
                    retry = true;
                }
                await Task.Delay(100);
            }
        }
        /// <summary>
        /// Every branch ends the text with "@", and each call changes CurrentCmd. Some branches
        /// also change state before the meter confirms anything: inrush flags, Set_Rec and
        /// Set_Range.
        /// </summary>
        string CMD(ClampMeter_Command cmd)
        {
            CurrentCmd = cmd;
            switch (cmd)
            {
                // The payload after the command text is whatever Calculate_Function returns at
                // send time.
                case ClampMeter_Command.SET_BT_FUN:
                    return (cmd.Description() + Calculate_Function()) + "@";
                case ClampMeter_Command.SET_BT_INRUSH_ON:
                    // Turning inrush on sets the local state to ON only at the ACA rotary
                    // position; turning it off always sets OFF.
                    if (RotaryState == CLAMPMETER_ROTARY_STATE.ACA)
                        States_INRUSH = CLAMP_METER_INRUSH_STATE.ON;
                    return cmd.Description() + "@";
                case ClampMeter_Command.SET_BT_INRUSH_OFF:
                    States_INRUSH = CLAMP_METER_INRUSH_STATE.OFF;
                    return cmd.Description() + "@";
                case ClampMeter_Command.SET_BT_REC:
                    // When IsUB_ROTCheck is true, the text carries "ON" whatever Set_Rec holds.
                    // Otherwise Set_Rec is recomputed by Calculate_Rec, and its Description
                    // becomes the payload.
                    if (IsUB_ROTCheck) return cmd.Description() + "ON" + "@";
                    Set_Rec = Calculate_Rec();
                    var r = cmd.Description() + Set_Rec.Description() + "@";
                    return r;
                case ClampMeter_Command.SET_BT_RNG_REF:                    
                    // Set_Range is recomputed by Calculate_Range here, so a value stored by
                    // RANGECommand reaches the meter only through that method.
                    Set_Range = Calculate_Range();
                    return cmd.Description() + Set_Range.Description() + "@";
                default:
                    return cmd.Description() + "@";
            }
        }
        #endregion
        #region Read
        /// <summary>
        /// value is the reply text and cmd is the command it answers. A reply containing "UNKNOWN
        /// CMD" anywhere returns false; all other replies return true, including a GET_BT_LIT
        /// reply, which stores nothing. CurrentCmd is cleared in both cases.
        /// </summary>
        private bool GetCommandCheck(string value, ClampMeter_Command cmd)
        {
            // Any reply not starting with "ON" counts as OFF for the on/off states below.
            bool isON = value.StartsWith("ON");
            if (value.Contains("UNKNOWN CMD"))
            {
                CurrentCmd = ClampMeter_Command.NONE;
                return false;
            }
            CurrentCmd = ClampMeter_Command.NONE;
            if (cmd == ClampMeter_Command.GET_BT_REL)
            {
                // The first reply after an Initilise_*_Check flag was raised clears that flag and
                // sets Initilise_Check; later replies only update the state. The same pattern
                // repeats for each GET.
                if (Initilise_REL_Check)
                {
                    Initilise_REL_Check = false;
                    Initilise_Check = true;
                }
                States_REL = isON ? CLAMP_METER_REL_STATE.ON : CLAMP_METER_REL_STATE.OFF;
            }
            else if (cmd == ClampMeter_Command.GET_BT_REC)
            {
                if (Initilise_REC_Check)
                {
                    Initilise_REC_Check = false;
                    Initilise_Check = true;
                }
                // Only the prefixes MAX, MIN and AVG are recognised; any other reply gives OFF.
                States_REC = value.StartsWith("MAX") ? CLAMP_METER_REC_STATE.MAX :
                            value.StartsWith("MIN") ? CLAMP_METER_REC_STATE.MIN :
                            value.StartsWith("AVG") ? CLAMP_METER_REC_STATE.AVG :
                            CLAMP_METER_REC_STATE.OFF;
            }
            else if (cmd == ClampMeter_Command.GET_BT_LIT)
            {
            }
            else if (cmd == ClampMeter_Command.GET_BT_FUN)
            {
                if (Initilise_Fun_Check)
                {
                    Initilise_Fun_Check = false;
                    Initilise_Check = true;
                }
                States_FUN = Check_Function(value);
            }
            else if (cmd == ClampMeter_Command.GET_BT_HOLD)
            {
                if (Initilise_HOLD_Check)
                {
                    Initilise_HOLD_Check = false;
                    Initilise_Check = true;
                }
                States_HOLD = isON ? CLAMP_METER_HOLD_STATE.ON : CLAMP_METER_HOLD_STATE.OFF;
            }
            else if (cmd == ClampMeter_Command.GET_BT_INRUSH)
            {
                if (Initilise_INRUSH_Check)
                {
                    Initilise_INRUSH_Check = false;
                    Initilise_Check = true;
                }
                States_INRUSH = isON ? CLAMP_METER_INRUSH_STATE.ON : CLAMP_METER_INRUSH_STATE.OFF;
            }
            else if (cmd == ClampMeter_Command.GET_BT_RNG)
            {
                if (Initilise_RANGE_Check)
                {
                    Initilise_RANGE_Check = false;
                    Initilise_Check = true;
                }
                // A reply starting with "AUTO" gives AUTO. Otherwise the digits 0 to 8 are
                // searched anywhere in the text, in that order, and the first found picks the
                // range; with none found the result is _10rng. Example: "R2" gives _3rng, while
                // "R12" gives _2rng because "1" is tested before "2".
                States_RNG = value.StartsWith("AUTO") ? CLAMP_METER_RNG_STATE.AUTO :
                            value.Contains("0") ? CLAMP_METER_RNG_STATE._1rng :
                            value.Contains("1") ? CLAMP_METER_RNG_STATE._2rng :
                            value.Contains("2") ? CLAMP_METER_RNG_STATE._3rng :
                            value.Contains("3") ? CLAMP_METER_RNG_STATE._4rng :
                            value.Contains("4") ? CLAMP_METER_RNG_STATE._5rng :
                            value.Contains("5") ? CLAMP_METER_RNG_STATE._6rng :
                            value.Contains("6") ? CLAMP_METER_RNG_STATE._7rng :
                            value.Contains("7") ? CLAMP_METER_RNG_STATE._8rng :
                            value.Contains("8") ? CLAMP_METER_RNG_STATE._9rng :
                            CLAMP_METER_RNG_STATE._10rng;

            }
            return true;
        }
        #endregion
        #endregion
        #region Rotary Command
        #region Command Method
        /// <summary>
        /// Each of these expression-bodied properties returns a new Command object every time it is
        /// read.
        /// </summary>
        public ICommand OnLiveClampMeterReportButtonClicked => new Command(() => ShowLiveClampMeterReport());
        public ICommand PopupPageCloseCommand => new Command(() => ClosePopupPage());
        /// <summary>
        /// The picker popup is pushed, animated, only when the popup stack is empty, so repeated
        /// taps do not stack copies.
        /// </summary>
        public ICommand PopupPageOpenCommand => new Command(async () =>
        {
            if (PopupNavigation.Instance.PopupStack.Count == 0)
            {
                await PopupNavigation.Instance.PushAsync(new ClampSelectPopupPage(), true);
            }
        });
        /// <summary>
        /// Sends the command passed as the parameter; CMD still applies its state changes.
        /// </summary>
        public ICommand SETCommand => new Command<ClampMeter_Command>(async (args) =>
         {
             await SetCommand(args);
         });
        /// <summary>
        /// REL does nothing when disabled or when Check_OverRange is true. The toggle direction
        /// comes from the last known States_REL, which this handler does not change itself.
        /// </summary>
        public ICommand RELCommand => new Command(async () =>
        {
            if (!Enable_REL) return;
            if (Check_OverRange()) return;
            await ALL_STATE_OFF_Check("REL");
            await SetCommand(States_REL == CLAMP_METER_REL_STATE.ON ? ClampMeter_Command.SET_BT_REL_OFF : ClampMeter_Command.SET_BT_REL_ON);
        });
        public ICommand HOLDCommand => new Command(async () =>
        {
            if (!Enable_HOLD) return;
            await ALL_STATE_OFF_Check("HOLD");
            await SetCommand(States_HOLD == CLAMP_METER_HOLD_STATE.ON ? ClampMeter_Command.SET_BT_HOLD_OFF : ClampMeter_Command.SET_BT_HOLD_ON);
        });
        /// <summary>
        /// In the ACA_UBA, ACV_UBV and ACV_ROT function states, the parameter, the over-range check
        /// and ALL_STATE_OFF_Check are all skipped, and SET_BT_REC is sent straight away.
        /// </summary>
        public ICommand RECCommand => new Command<object>(async (value) =>
        {
            if (!Enable_REC) return;
            if (States_FUN == CLAMP_METER_FUN_STATE.ACA_UBA || States_FUN ==  CLAMP_METER_FUN_STATE.ACV_UBV ||
                States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT)
            {
                await SetCommand(ClampMeter_Command.SET_BT_REC);
                return;
            }

            // A null parameter becomes NONE; any other value must be a boxed
            // CLAMP_METER_REC_STATE, or the unboxing cast throws InvalidCastException.
            CLAMP_METER_REC_STATE rec =
            value == default ? CLAMP_METER_REC_STATE.NONE : (CLAMP_METER_REC_STATE)value;
            if (Check_OverRange()) return;

            await ALL_STATE_OFF_Check("REC");
            // OPEN toggles between ON and OFF. A specific mode asked for while recording is OFF
            // becomes ON, so the first request starts recording. Every other value is stored as
            // given, and CMD then recomputes Set_Rec through Calculate_Rec.
            if (rec.Equals(CLAMP_METER_REC_STATE.OPEN))
            {
                Set_Rec = States_REC == CLAMP_METER_REC_STATE.OFF ? CLAMP_METER_REC_STATE.ON : CLAMP_METER_REC_STATE.OFF;
            }
            else if (States_REC == CLAMP_METER_REC_STATE.OFF
            && (rec != CLAMP_METER_REC_STATE.NONE && rec != CLAMP_METER_REC_STATE.OFF))
            {
                Set_Rec = CLAMP_METER_REC_STATE.ON;
            }
            else
                Set_Rec = rec;
            await SetCommand(ClampMeter_Command.SET_BT_REC);
        });
        /// <summary>
        /// There is no over-range check here. A null parameter becomes NONE, and a value of another
        /// boxed type throws on the cast.
        /// </summary>
        public ICommand RANGECommand => new Command<object>(async (value) =>
        {
            if (!Enable_RANGE) return;
            CLAMP_METER_RNG_STATE rng =
            value == default ? CLAMP_METER_RNG_STATE.NONE : (CLAMP_METER_RNG_STATE)value;

            await ALL_STATE_OFF_Check("RANGE");

            if (rng.Equals(CLAMP_METER_RNG_STATE.OPEN))
            {
                // The list is cleared first; a rotary position not matched below leaves it
                // default, and then no popup opens.
                CurrentList = default;
                if (RotaryState == CLAMPMETER_ROTARY_STATE.DCV || RotaryState == CLAMPMETER_ROTARY_STATE.ACV || RotaryState == CLAMPMETER_ROTARY_STATE.VOLT)
                {
                    CurrentListTitle = "Range";
                    CurrentList = List_Ranges_V;
                }
                else if (RotaryState == CLAMPMETER_ROTARY_STATE.uA)
                {
                    CurrentListTitle = "Range";
                    CurrentList = List_Ranges_uA;
                }
                else if (RotaryState == CLAMPMETER_ROTARY_STATE.NONE || RotaryState == CLAMPMETER_ROTARY_STATE.ACA)
                {
                    CurrentListTitle = "Range";
                    CurrentList = List_Ranges_A;
                }
                else if (RotaryState == CLAMPMETER_ROTARY_STATE.TEMP)
                {
                    CurrentListTitle = "Range";
                    CurrentList = List_Ranges_TEMP;
                }
                else if (RotaryState == CLAMPMETER_ROTARY_STATE.OHM)
                {
                    CurrentListTitle = "Range";
                    CurrentList = List_Ranges_OHM;
                }
                else if (RotaryState == CLAMPMETER_ROTARY_STATE.HZ)
                {
                    CurrentListTitle = "Range";
                    CurrentList = List_Ranges_HZ;
                }

                if (CurrentList != default)
                {
                    PopupPageOpenCommand.Execute(null);
                }
            }
            else
            {
                // Any value other than OPEN, including NONE, is stored and sent through
                // SET_BT_RNG_REF.
                Set_Range = rng;
                await SetCommand(ClampMeter_Command.SET_BT_RNG_REF);
            }
        });
        /// <summary>
        /// Toggles from the last known inrush state; CMD then changes States_INRUSH at once, as
        /// described there.
        /// </summary>
        public ICommand INRUSHCommand => new Command(async () =>
        {
            if (!Enable_INRUSH) return;
            await ALL_STATE_OFF_Check("INRUSH");
            await SetCommand(States_INRUSH == CLAMP_METER_INRUSH_STATE.ON ? ClampMeter_Command.SET_BT_INRUSH_OFF : ClampMeter_Command.SET_BT_INRUSH_ON);
        });
        public ICommand FUNCTIONCommand => new Command<object>(async (value) =>
        {
            if (!Enable_FUN) return;
            await ALL_STATE_OFF_Check("FUNCTION");

            var fun_state = value == default ? CLAMP_METER_FUN_STATE.NONE : (CLAMP_METER_FUN_STATE)value;
            // The function picker and the long-press handling apply only to the OBDELIA287 model;
            // on other models OPEN asks for the next function, as no value does, and LONG is sent
            // as a plain function value.
            if (fun_state == CLAMP_METER_FUN_STATE.OPEN && Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA287)
            {
                CurrentListTitle = "Function";
                if (RotaryState == CLAMPMETER_ROTARY_STATE.DC_KW || RotaryState == CLAMPMETER_ROTARY_STATE.AC_KW || RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVA || RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVAr)
                {
                    CurrentList = List_WAT;
                }
                else if (RotaryState == CLAMPMETER_ROTARY_STATE.OHM || RotaryState == CLAMPMETER_ROTARY_STATE.BEEP || RotaryState == CLAMPMETER_ROTARY_STATE.DIODE)
                {
                    CurrentList = List_OHM;
                }
                else if (RotaryState == CLAMPMETER_ROTARY_STATE.DCV || RotaryState == CLAMPMETER_ROTARY_STATE.ACV)
                {
                    CurrentList = List_VOLT;
                }
                else if (RotaryState == CLAMPMETER_ROTARY_STATE.ACA || RotaryState == CLAMPMETER_ROTARY_STATE.DCA || RotaryState == CLAMPMETER_ROTARY_STATE.NONE)
                {
                    CurrentList = List_AMP;
                }
                // Every position the FUNC key asks for the list on has one above.
                PopupPageOpenCommand.Execute(null);
                return;
            }
            if (fun_state == CLAMP_METER_FUN_STATE.OPEN)
            {
                fun_state = CLAMP_METER_FUN_STATE.NONE;
            }

            // A long press on ACV switches ACV_ROT or ACV_UBV back to ACV, and any other ACV
            // function to ACV_ROT. OHM, BEEP and DIODE all go to OHM. At ACA or DCA, ACA_UBA goes
            // to ACA_HZ and anything else to ACA_UBA. At other positions Set_Function is left as
            // it was, and SET_BT_FUN is still sent.
            if (fun_state == CLAMP_METER_FUN_STATE.LONG && Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA287)
            {
                bool st_ACV = RotaryState == CLAMPMETER_ROTARY_STATE.ACV;
                bool st_OHM = RotaryState == CLAMPMETER_ROTARY_STATE.OHM;
                bool st_BEEP = RotaryState == CLAMPMETER_ROTARY_STATE.BEEP;
                bool st_ACA = RotaryState == CLAMPMETER_ROTARY_STATE.ACA;
                bool st_DCA = RotaryState == CLAMPMETER_ROTARY_STATE.DCA;
                bool st_DIODE = RotaryState == CLAMPMETER_ROTARY_STATE.DIODE;
                if (st_ACV)
                {
                    if (States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT || States_FUN == CLAMP_METER_FUN_STATE.ACV_UBV)
                    {
                        Set_Function = CLAMP_METER_FUN_STATE.ACV;
                    }
                    else
                    {
                        Set_Function = CLAMP_METER_FUN_STATE.ACV_ROT;
                    }
                }
                else if (st_OHM || st_BEEP || st_DIODE)
                {
                    Set_Function = CLAMP_METER_FUN_STATE.OHM;
                }
                else if (st_ACA || st_DCA)
                {
                    if (States_FUN == CLAMP_METER_FUN_STATE.ACA_UBA)
                    {
                        Set_Function = CLAMP_METER_FUN_STATE.ACA_HZ;
                    }
                    else
                    {
                        Set_Function = CLAMP_METER_FUN_STATE.ACA_UBA;
                    }
                }
            }
            else if (fun_state != CLAMP_METER_FUN_STATE.NONE)
            {
                Set_Function = fun_state;
            }
            else
            {
                // When IsUB_ROTCheck is true but IsUBV_ROTCheck is false, the handler returns
                // without sending anything.
                if (IsUB_ROTCheck)
                    if (IsUBV_ROTCheck)
                        Set_Function = States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT ? CLAMP_METER_FUN_STATE.ACV_UBV : CLAMP_METER_FUN_STATE.ACV_ROT;
                    else return;
                Set_Function = fun_state;
            }
            // The payload sent is whatever Calculate_Function returns when CMD builds the text.
            await SetCommand(ClampMeter_Command.SET_BT_FUN);
        });

        #region READ ON OFF
        /// <summary>
        /// These four send their command's Description plus "@" with no payload, through CMD's
        /// default branch.
        /// </summary>
        public ICommand READ_ON_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.READ_ON);
        });
        public ICommand READ_OFF_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.READ_OFF);
        });
        public ICommand READ_SINGLE_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.READ_SINGLE);
        });
        public ICommand GET_ROTARY_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.ROTGET);
        });
        #endregion
        #region GET STATE
        /// <summary>
        /// Each GET_BT_* query matches a case that GetCommandCheck uses to set the matching
        /// States_* field from the reply.
        /// </summary>
        public ICommand GET_REL_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.GET_BT_REL);
        });
        public ICommand GET_REC_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.GET_BT_REC);
        });
        public ICommand GET_HOLD_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.GET_BT_HOLD);
        });
        public ICommand GET_RNG_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.GET_BT_RNG);
        });
        public ICommand GET_INRUSH_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.GET_BT_INRUSH);
        });

        public ICommand GET_FUNCTION_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.GET_BT_FUN);
        });
        public ICommand GET_LIT_Command => new Command(async () =>
        {
            await SetCommand(ClampMeter_Command.GET_BT_LIT);
        });
        #endregion
        #endregion
        #endregion
        /// <summary>
        /// An MvvmLight RelayCommand, unlike the Xamarin.Forms Command objects above; it passes the
        /// current serial number, hardware version and firmware version to App.ShowDeviceInfo.
        /// </summary>
        public RelayCommand OnInfoButtonClicked =>
                  new RelayCommand(() => App.ShowDeviceInfo(sSerialNumber, sHardwareVersion, sFirmwareVersion));
    }
}
