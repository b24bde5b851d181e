/*
 * Chooses which function, range and record mode to ask the clamp meter for next, using the
 * rotary-switch position (RotaryState), the states the device last reported (States_*) and any
 * request already pending (Set_*). The *_OFF_Check methods turn off hold, inrush, record or
 * relative mode by running SETCommand and then polling the matching States_* property until it
 * changes. Initialise_GetDeviceStates runs the startup handshake: a single read, one GET per
 * enabled feature, then continuous reading and recording. The rest supplies page titles, tab
 * headings and font bindings for the view.
 */
using System ;
using System.Threading.Tasks;
using DorviRen.Models;
using DorviRen.Models.RecordModels;
using DorviRen.Resources.Enums;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;

namespace DorviRen.ViewModels
{
    public partial class ClampMeterViewModel : AutoBaseViewModel
    {
        #region --- Overrided Methods ---

        /// <summary>
        /// Works out the next function to set from the rotary state
        /// </summary>
        public string Calculate_Function(CLAMP_METER_FUN_STATE fun = CLAMP_METER_FUN_STATE.NONE)
        {

            // In TEMP position the answer comes only from the main unit text: "ON" when it
            // contains "C", otherwise "OFF". Set_Function is not changed.
            if (RotaryState == CLAMPMETER_ROTARY_STATE.TEMP)
            {
                if ( !ClampMeter_Main_Unit.Contains("C")) // if C not found in Unit 
                {
                    return "OFF";
                }
                return "ON";
            }

            var DCV = RotaryState == CLAMPMETER_ROTARY_STATE.DCV;
            var ACV = RotaryState == CLAMPMETER_ROTARY_STATE.ACV;
            var OHM = RotaryState == CLAMPMETER_ROTARY_STATE.OHM;
            var BEEP = RotaryState == CLAMPMETER_ROTARY_STATE.BEEP;
            var ACA = RotaryState == CLAMPMETER_ROTARY_STATE.ACA;

            // F902 sets Set_Function for each position and returns a fixed "ON"/"OFF" string
            // rather than a function description. DCV requests DCV with "ON", and ACV requests ACV
            // with "OFF".
            if (Device_Type == CLAMPMETER_DEVICE_TYPE.F902)
            {
                if (DCV || ACV)
                {
                    if (DCV)
                    {
                        Set_Function = CLAMP_METER_FUN_STATE.DCV;
                        return "ON";
                    }
                    else
                    {
                        Set_Function = CLAMP_METER_FUN_STATE.ACV;
                        return "OFF";
                    }
                }
                else if (ACA)
                {
                    // In ACA position the choice depends on the reported function: ACA_HZ leads to
                    // ACA ("OFF"), and any other reported function leads to DCA ("ON").
                    if (States_FUN == CLAMP_METER_FUN_STATE.ACA_HZ)
                    {
                        Set_Function = CLAMP_METER_FUN_STATE.ACA;
                        return "OFF";
                    }
                    else
                    {
                        Set_Function = CLAMP_METER_FUN_STATE.DCA;
                        return "ON";
                    }
                }
                else if (OHM || BEEP)
                {
                    // OHM and BEEP swap: OHM position requests BEEP, and BEEP position requests
                    // OHM.
                    if (OHM)
                    {
                        Set_Function = CLAMP_METER_FUN_STATE.BEEP;
                        return "ON";
                    }
                    else
                    {
                        Set_Function = CLAMP_METER_FUN_STATE.OHM;
                        return "OFF";
                    }
                }
                // On F902, rotary positions outside these groups give null, and Set_Function keeps
                // its previous value.
                return null;
            }
            else
            {
                // For other device types a new function is chosen only while no request is
                // pending. If Set_Function already holds a value, that value's description is
                // returned unchanged.
                if (Set_Function == CLAMP_METER_FUN_STATE.NONE)
                {
                    var DCA = RotaryState == CLAMPMETER_ROTARY_STATE.DCA;
                    var ACV_ROT = RotaryState == CLAMPMETER_ROTARY_STATE.ACV_ROT;
                    var ACV_UBV = RotaryState == CLAMPMETER_ROTARY_STATE.ACV_UB;
                    var ACA_UBV = RotaryState == CLAMPMETER_ROTARY_STATE.ACA_UB;
                    var DIO = RotaryState == CLAMPMETER_ROTARY_STATE.DIODE;
                    var AC_KW = RotaryState == CLAMPMETER_ROTARY_STATE.AC_KW;
                    var AC_KVA = RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVA;
                    var AC_KVAr = RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVAr;
                    var DC_KW = RotaryState == CLAMPMETER_ROTARY_STATE.DC_KW;

                    // Voltage group: DCV position requests ACV. Otherwise the reported function
                    // decides: ACV_ROT gives ACV_UBV, ACV_UBV gives ACV_ROT, and anything else
                    // gives DCV.
                    if (DCV || ACV || ACV_ROT || ACV_UBV)
                    {
                        if (DCV) { Set_Function = CLAMP_METER_FUN_STATE.ACV; }
                        else if (States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT) { Set_Function = CLAMP_METER_FUN_STATE.ACV_UBV; }
                        else if (States_FUN == CLAMP_METER_FUN_STATE.ACV_UBV) { Set_Function = CLAMP_METER_FUN_STATE.ACV_ROT; }
                        else
                        {
                            Set_Function = CLAMP_METER_FUN_STATE.DCV;
                        }

                    }
                    else if (OHM || DIO || BEEP)
                    {
                        // Resistance group cycles on the rotary position: OHM to BEEP, BEEP to
                        // DIODE, and DIODE to OHM.
                        if (OHM) { Set_Function = CLAMP_METER_FUN_STATE.BEEP; }
                        else if (BEEP) { Set_Function = CLAMP_METER_FUN_STATE.DIODE; }
                        else { Set_Function = CLAMP_METER_FUN_STATE.OHM; }
                    }

                    else if (DCA || ACA || ACA_UBV)
                    {
                        // Current group: DCA position requests ACA, while ACA or ACA_UB position
                        // requests DCA.
                        if (DCA) { Set_Function = CLAMP_METER_FUN_STATE.ACA; }
                        else { Set_Function = CLAMP_METER_FUN_STATE.DCA; }

                    }
                    else if (AC_KW || DC_KW || AC_KVA || AC_KVAr)
                    {
                        // Power group cycles AC_KW to AC_KVA, AC_KVA to AC_KVAR, AC_KVAr to DC_KW,
                        // and DC_KW back to AC_KW.
                        if (AC_KW) { Set_Function = CLAMP_METER_FUN_STATE.AC_KVA; }
                        else if (AC_KVA) { Set_Function = CLAMP_METER_FUN_STATE.AC_KVAR; }
                        else if (AC_KVAr) { Set_Function = CLAMP_METER_FUN_STATE.DC_KW; }
                        else { Set_Function = CLAMP_METER_FUN_STATE.AC_KW; }
                    }
                }


            }

          // When no group matched, Set_Function is still NONE, so the description of NONE is
          // returned.
          return Set_Function.Description();

        }



        /// <summary>
        /// A pending Set_Range always wins, then the Auto flag. Otherwise the next range is found
        /// by adding one to the integer value of States_RNG and wrapping it within a limit that
        /// depends on the rotary position.
        /// </summary>
        public CLAMP_METER_RNG_STATE Calculate_Range( bool Auto = false)
        {
            if (Set_Range != CLAMP_METER_RNG_STATE.NONE) { return Set_Range;}
            if (Auto) { return CLAMP_METER_RNG_STATE.AUTO; }
            int Action = (int)States_RNG;

            // Voltage: AUTO or N_4 goes to N_1. Otherwise the value steps up by one, and anything
            // above 3 becomes 1; for example, a reported value of 2 returns the enum value 3.
            if (RotaryState == CLAMPMETER_ROTARY_STATE.DCV || RotaryState == CLAMPMETER_ROTARY_STATE.ACV)
            {
                if ( States_RNG == CLAMP_METER_RNG_STATE.AUTO || States_RNG == CLAMP_METER_RNG_STATE.N_4)
                {
                    return CLAMP_METER_RNG_STATE.N_1;
                }
                else
                {
                    if (Action > 3) { Action = 1; }
                    else { Action = Action  + 1; }
                    return (CLAMP_METER_RNG_STATE)Action;
                }
            }
            else if (RotaryState == CLAMPMETER_ROTARY_STATE.ACA || RotaryState == CLAMPMETER_ROTARY_STATE.DCA || RotaryState == CLAMPMETER_ROTARY_STATE.uA || RotaryState == CLAMPMETER_ROTARY_STATE.TEMP)
            {
                // Current and temperature: AUTO or N_1 goes to N_0. Any other value above 0 also
                // becomes 0, and only a value of 0 or below is incremented.
                if (States_RNG == CLAMP_METER_RNG_STATE.AUTO || States_RNG == CLAMP_METER_RNG_STATE.N_1)
                {
                    return CLAMP_METER_RNG_STATE.N_0;
                }
                else
                {
                    if (Action > 0) { Action = 0; }
                    else { Action = Action + 1; }
                    return (CLAMP_METER_RNG_STATE)Action;
                }
            }
            else if (RotaryState == CLAMPMETER_ROTARY_STATE.HZ)
            {
                // Frequency: AUTO or N_5 goes to N_0. Otherwise values above 4 wrap to 0, and
                // others step up by one, so 3 returns 4.
                if (States_RNG == CLAMP_METER_RNG_STATE.AUTO || States_RNG == CLAMP_METER_RNG_STATE.N_5 )
                {
                    return CLAMP_METER_RNG_STATE.N_0;
                }
                else if (Action > 4) { Action = 0; }
                else { Action = Action + 1; }
                return (CLAMP_METER_RNG_STATE)Action;
                
            }
            else if (RotaryState == CLAMPMETER_ROTARY_STATE.CAP)
            {
                // Capacitance allows a longer cycle: AUTO or N_7 goes to N_0, values above 6 wrap
                // to 0, and others step up by one.
                if (States_RNG == CLAMP_METER_RNG_STATE.AUTO || States_RNG == CLAMP_METER_RNG_STATE.N_7)
                {
                    return CLAMP_METER_RNG_STATE.N_0;
                }
                else if (Action > 6) { Action = 0; }
                else { Action = Action + 1; }
                return (CLAMP_METER_RNG_STATE)Action;
            }
            else if (RotaryState == CLAMPMETER_ROTARY_STATE.OHM)
            {
                // Resistance uses the same limits as frequency: N_5 or AUTO goes to N_0, and the
                // wrap happens above 4.
                if (States_RNG == CLAMP_METER_RNG_STATE.AUTO || States_RNG == CLAMP_METER_RNG_STATE.N_5)
                {
                    return CLAMP_METER_RNG_STATE.N_0;
                }
                else 
                {
                    if (Action > 4) { Action = 0; }
                    else { Action = Action + 1; }
                    return (CLAMP_METER_RNG_STATE)Action;
                }
            }
            // Rotary positions without a range cycle give NONE.
            return CLAMP_METER_RNG_STATE.NONE;
        }

        /// <summary>
        /// Returns the pending Set_Rec when there is one. Otherwise it cycles the reported mode:
        /// OFF or MAX gives MIN, MIN gives AVG, and any other state, such as AVG, gives ON.
        /// </summary>
        public CLAMP_METER_REC_STATE Calculate_Rec()
        {
           
            if (Set_Rec == CLAMP_METER_REC_STATE.NONE)
            {
                if (States_REC == CLAMP_METER_REC_STATE.MAX || States_REC == CLAMP_METER_REC_STATE.OFF)
                {
                    return CLAMP_METER_REC_STATE.MIN;
                }
                else if (States_REC == CLAMP_METER_REC_STATE.MIN)
                {
                    return CLAMP_METER_REC_STATE.AVG;
                }
                return CLAMP_METER_REC_STATE.ON;
            }
            return Set_Rec;
        }


        /// <summary>
        /// Sends the inrush-off command only when inrush is reported on. It then checks the state
        /// every 50 ms for as long as it stays ON, and waits a further 100 ms before returning
        /// true.
        /// </summary>
        public async Task<bool> INRUSH_OFF_Check()
        {
            if (States_INRUSH == CLAMP_METER_INRUSH_STATE.ON)
            {

                SETCommand.Execute(ClampMeter_Command.SET_BT_INRUSH_OFF);
                while (States_INRUSH == CLAMP_METER_INRUSH_STATE.ON)
                {
                    await Task.Delay(50);
                }
                await Task.Delay(100);
            }
            return true;
        }

        /// <summary>
        /// Turns off at most one mode per call. Hold is handled first, and inrush is turned off
        /// only when hold was not on; both waits poll every 50 ms and add a 100 ms pause.
        /// </summary>
        public async Task<bool> HOLD_INRUSH_OFF_Check()
        {
           
                if (States_HOLD == CLAMP_METER_HOLD_STATE.ON)
                {

                    SETCommand.Execute(ClampMeter_Command.SET_BT_HOLD_OFF);
                    while (States_HOLD == CLAMP_METER_HOLD_STATE.ON)
                    {
                        await Task.Delay(50);
                    }
                    await Task.Delay(100);
                }
                else if (States_INRUSH == CLAMP_METER_INRUSH_STATE.ON)
                {

                    SETCommand.Execute(ClampMeter_Command.SET_BT_INRUSH_OFF);
                    while (States_INRUSH == CLAMP_METER_INRUSH_STATE.ON)
                    {
                        await Task.Delay(50);
                    }
                    await Task.Delay(100);
                }
            
            return true;
        }


        /// <summary>
        /// path names the modes to leave alone; for example, a path containing "HOLD" keeps hold
        /// on. Only the first active mode not named is turned off, in the order HOLD, INRUSH, REC,
        /// REL, so a caller that needs all of them off must call again.
        /// </summary>
        public async Task<bool> ALL_STATE_OFF_Check(string path)
        {
            if (!path.Contains("HOLD") && States_HOLD == CLAMP_METER_HOLD_STATE.ON)
            {
                SETCommand.Execute(ClampMeter_Command.SET_BT_HOLD_OFF);
                while (States_HOLD == CLAMP_METER_HOLD_STATE.ON)
                {
                    await Task.Delay(50);
                }
                await Task.Delay(100);
            }
            else if (!path.Contains("INRUSH") && States_INRUSH == CLAMP_METER_INRUSH_STATE.ON )
            {
                SETCommand.Execute(ClampMeter_Command.SET_BT_INRUSH_OFF);
                while (States_INRUSH == CLAMP_METER_INRUSH_STATE.ON)
                {
                    await Task.Delay(50);
                }
                await Task.Delay(100);
            }
            else if (!path.Contains("REC") && States_REC != CLAMP_METER_REC_STATE.OFF)
            {
                // Set_Rec is set to OFF before SET_BT_REC runs. Calculate_Rec returns Set_Rec
                // whenever it is not NONE, so a pending request for OFF is in place when the
                // command executes.
                Set_Rec = CLAMP_METER_REC_STATE.OFF;
                SETCommand.Execute(ClampMeter_Command.SET_BT_REC);
                while (States_REC != CLAMP_METER_REC_STATE.OFF)
                {
                    await Task.Delay(50);
                }
                await Task.Delay(100);
            }

            else if (!path.Contains("REL") && States_REL == CLAMP_METER_REL_STATE.ON)
            {
                SETCommand.Execute(ClampMeter_Command.SET_BT_REL_OFF);
                // REL is entered only when reported ON, but the wait lasts until the state reads
                // exactly OFF.
                while (States_REL != CLAMP_METER_REL_STATE.OFF)
                {
                    await Task.Delay(50);
                }
                await Task.Delay(100);
            }

            return true;
        }


        /// <summary>
        /// Step counter of the startup handshake: 0 copies the feature flags, 1 issues GET
        /// commands, and 2 ends the method.
        /// </summary>
        private int Initilise_Index { get; set; }
        /// <summary>
        /// Progress signal for the handshake loop. The loop only moves to the next step while this
        /// is true, and each step sets it back to false.
        /// </summary>
        private bool Initilise_Check { get; set; }

        /// <summary>
        /// One flag per feature, copied from the matching Enable_* value at step 0. While a flag is
        /// true, step 1 keeps requesting that feature's state.
        /// </summary>
        private bool Initilise_Fun_Check { get; set; }

        private bool Initilise_REC_Check { get; set; }

        private bool Initilise_REL_Check { get; set; }

        private bool Initilise_INRUSH_Check { get; set; }

        private bool Initilise_RANGE_Check { get; set; }

        private bool Initilise_HOLD_Check { get; set; }

        /// <summary>
        /// Puts the handshake back to step 0 with every flag cleared, and reads the current rotary
        /// rotation.
        /// </summary>
        private bool Clear_IntiliseCheck()
        {
            Initilise_Index = 0;
            Initilise_Check = false;

            Initilise_Fun_Check = false;
            Initilise_REC_Check = false;
            Initilise_REL_Check = false;
            Initilise_HOLD_Check = false;
            Initilise_RANGE_Check = false;
            Initilise_INRUSH_Check = false;
            Rotary_Rotation = Rotary_Rotation_Get();
            return true;
        }



        #region --- GetStates ---
        private async Task<bool> Initialise_GetDeviceStates()
        {
            // Counts 200 ms waits without progress. The check runs before the increment, so 16
            // idle waits (about 3.2 s) pass before the seventeenth idle pass disconnects and
            // returns false.
            int TotalTries = 0;


            Clear_IntiliseCheck();
            Rotary_Rotation = Rotary_Rotation_Get();
            Record = new RecordGroup(true, false, 9999, true);
            FirstTry = true;
            // A single read is sent before the loop; the first progress signal is awaited from
            // here.
            READ_SINGLE_Command.Execute(null);
            // FirstTry keeps the loop running. Every exit path clears it or returns.
            while (FirstTry)
            {
                // No progress yet: count the attempt and wait instead of running a step.
                if (Initilise_Check == false)
                {
                    if (TotalTries > 15)
                    {
                        FirstTry = false;
                        DisconnectAndSendConnectionLost();
                        return false;
                    }
                    TotalTries ++;
                    await Task.Delay(200);

                    continue;
                }
                // Consumes the signal and resets the timeout, so the 16-wait limit applies to each
                // step separately.
                Initilise_Check = false;
                TotalTries = 0;


                switch (Initilise_Index)
                {
                    // Step 0 records which features are enabled. It raises the signal itself, so
                    // step 1 runs on the next pass after the 200 ms pause without waiting for the
                    // device.
                    case 0:
                        Initilise_Index = 1;

                        _ = Rotary_Rotation;

                        Initilise_Fun_Check = Enable_FUN;
                        Initilise_REC_Check = Enable_REC;
                        Initilise_REL_Check = Enable_REL;
                        Initilise_HOLD_Check = Enable_HOLD;
                        Initilise_RANGE_Check = Enable_RANGE;
                        Initilise_INRUSH_Check = Enable_INRUSH;
                        Initilise_Check = true;

                        break;
                    case 1:
                        // Each pass requests only the first feature whose flag is still true, in
                        // the order FUN, INRUSH, REC, REL, HOLD, RANGE. It moves to the next
                        // feature only after that flag has been set to false.
                        if (Initilise_Fun_Check) { SETCommand.Execute(ClampMeter_Command.GET_BT_FUN); }
                        else if (Initilise_INRUSH_Check) { SETCommand.Execute(ClampMeter_Command.GET_BT_INRUSH); }
                        else if (Initilise_REC_Check) { SETCommand.Execute(ClampMeter_Command.GET_BT_REC); }
                        else if (Initilise_REL_Check) { SETCommand.Execute(ClampMeter_Command.GET_BT_REL);}
                        else if (Initilise_HOLD_Check) { SETCommand.Execute(ClampMeter_Command.GET_BT_HOLD); }
                        else if (Initilise_RANGE_Check) { SETCommand.Execute(ClampMeter_Command.GET_BT_RNG); }
                        else
                        {
                            // With every flag false, the view is refreshed. The loop then stops,
                            // continuous reading starts, and recording begins before success is
                            // returned.
                            Initilise_Check = true;
                            Update_ImageSource();
                            Update_State();
                            Update_Value();
                            Update_Visible();

                            FirstTry = false;
                            READ_ON_Command.Execute(null);

                            Record.Start(true, double.NaN);
                            return true;
                        };
                        break;
                    case 2:
                        return true;
                }
                // Paces the steps so each GET has 200 ms before the next check.
                await Task.Delay(200);
            }
            return true;
        }



        #endregion


        /// <summary>
        /// Manages when the back button has been clicked
        /// </summary>
        public override void OnBackButtonClicked()
        {
            // Closes the topmost popup when one is open. Otherwise it disconnects and leaves the
            // page; the empty catch ignores any exception raised when starting the pop.
            base.OnBackButtonClicked();

            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                try
                {
                    PopupNavigation.Instance.PopAsync();
                }
                catch { }
            }
            else
            {
                // ... Check User For Exit ViewModel
                CheckUserForExitAndExit(); 
            }
        }

        /// <summary>
        /// Disconnects and goes back one page.
        /// </summary>
        private void CheckUserForExitAndExit()
        {
            // Disconnects first and then navigates back exactly one page.
            DisconnectAndGoBackXPages(1);
        }



        /// <summary>
        /// Device Clamp Meter Tab Heading
        /// </summary>

        public string sDeviceClampMeterTabHeading 
        {
            // Tab headings come from the Description of the READINGTYPE values, not from literal
            // text.
            get { return READINGTYPE.LIVEDEVICECLAMPMETER.Description(); }
        } 
        

        /// <summary>
        /// Live Clamp Meter Tab Heading
        /// </summary>

        public string sLiveClampMeterTabHeading 
        {
            get { return READINGTYPE.LIVECLAMPMETER.Description(); }
        }


        public  string sPageTitle
        {
            get
            {
                // Builds "name : serial" only when a serial number is present, and stores it in
                // the backing field on each read. A null selected device gives " : " followed by
                // the serial.
                if (sSerialNumber != "")
                {
                    _sPageTitle = _selectedDevice?.sName + " : " + sSerialNumber;
                }
                else
                {
                    _sPageTitle = "";
                }
                return _sPageTitle;
            }
        }

        public string MainValueViewTitle
        {
            get
            {
                return _mainValueViewTitle;
            }
            set
            {
                // The change notification fires only when the text really differs, so setting the
                // same title again does not refresh bound views.
                if (_mainValueViewTitle != value)
                {
                    _mainValueViewTitle = value;
                    RaisePropertyChanged(nameof(MainValueViewTitle));
                }
            }
        }

        public string SubValueViewTitle
        {
            get
            {
                return _subValueViewTitle;
            }
            set
            {
                // Same guard as the main title: an unchanged value raises no notification.
                if (_subValueViewTitle != value)
                {
                    _subValueViewTitle = value;
                    RaisePropertyChanged(nameof(SubValueViewTitle));
                }
            }
        }

        /// <summary>
        /// Read fresh on each access, formatted with the current culture's default date and time
        /// format.
        /// </summary>
        public string sDateTime => DateTime.Now.ToString();


        /// <summary>
        /// Font sizes and spacings for the device page and the page go through AutoSetProperty so
        /// that bound views receive updates.
        /// </summary>
        public double Font_DevicePage_Main_Spacing { get => font_DevicePage_Main_Spacing; set => this.AutoSetProperty(ref font_DevicePage_Main_Spacing, value); }
        public double Font_DevicePage_Sub_Spacing { get => font_DevicePage_Sub_Spacing; set => this.AutoSetProperty(ref font_DevicePage_Sub_Spacing, value); }

        public int Font_DevicePage_Main { get => font_DevicePage_Main; set => this.AutoSetProperty(ref font_DevicePage_Main, value); }
        public int Font_DevicePage_Sub { get => font_DevicePage_Sub; set => this.AutoSetProperty(ref font_DevicePage_Sub, value); }

        public double Font_Page_Main_Spacing { get => font_Page_Main_Spacing; set => this.AutoSetProperty(ref font_Page_Main_Spacing, value); }
        public double Font_Page_Sub_Spacing { get => font_Page_Sub_Spacing; set => this.AutoSetProperty(ref font_Page_Sub_Spacing, value); }

        public int Font_Page_Main { get => font_Page_Main; set => this.AutoSetProperty(ref font_Page_Main, value); }
        public int Font_Page_Sub { get => font_Page_Sub; set => this.AutoSetProperty(ref font_Page_Sub, value); }

        #endregion


        /// <summary>
        /// Filled from Rotary_Rotation_Get whenever the handshake state is cleared.
        /// </summary>
        public int Rotary_Rotation { get; set; }


    }
}
