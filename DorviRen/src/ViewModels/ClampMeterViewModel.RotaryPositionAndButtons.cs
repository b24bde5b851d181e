/*
 * Maps the clamp meter's rotary switch position to on-screen state and exposes the properties the
 * page binds to for titles, button sizes, colours and visibility. Rotary_Rotation_Get is the core:
 * it reads RotaryState, Device_Type and, for the ACV and ACA positions, the current States_FUN. It
 * then sets the button flags and images, opens and starts a new Record with that position's
 * channel names, and returns an integer chosen per device type. The Enable_* setters keep each
 * button's colour and red blur overlay in step with its enabled flag. IsVisible_SubValueView works
 * out the secondary reading's title as a side effect of being read, and Update_Visible asks the
 * view to read it again. The rest handles disconnecting and navigating back, closing popups, and
 * reading the serial number under the shared BLE semaphore.
 */
using Dropbox.Api;
using DorviRen.Models;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorviRen.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;

using FFImageLoading.Helpers;
using OxyPlot;

namespace DorviRen.ViewModels
{
    public partial class ClampMeterViewModel : AutoBaseViewModel
    {
        /// <summary>
        /// Titles and the inrush button image are reset first, then one switch branch sets
        /// everything for the position and returns a value picked by Device_Type. For example, OHM
        /// returns 45 on OBDELIA282 and 43 on any other type. A position with no case keeps only
        /// the reset titles and falls through to return 0.
        /// </summary>
        public int Rotary_Rotation_Get()
        {
            // SubTitle and Sub2Title start empty, so only the branches that assign SubTitle (ACA
            // on non-OBDELIA282 devices and the three AC power positions) show one.
            MainValueViewTitle = RotaryState.Description();
            SubTitle = "";
            Sub2Title = "";
            // Every position except DCA uses this inrush button image; DCA replaces it with
            // "bt_zero".
            LiveINRUSHSource = "bt_inrush";
            switch (RotaryState)
            {
                case CLAMPMETER_ROTARY_STATE.DCV:
                    {
                        // Record is read with a null check here, but the calls below use it
                        // directly, so each handled position needs Record to be set.
                        Record?.ValueClear();
                        Clear_State();

                        ImageSource_Function = IMAGE_SEG_DC;
                        Enable_REC = true;
                        Enable_REL = true;
                        Enable_HOLD = true;
                        Enable_FUN = true;
                        Enable_INRUSH = false;
                        Enable_RANGE = true;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        States_FUN = CLAMP_METER_FUN_STATE.DCV;
                        // The first argument names the recording and the array lists its channels.
                        // Start(true) follows in every branch that opens a recording.
                        Record.NEW_RECORD("DCV",new string[] { "DCV" });

                        Record.Start(true);

                        // Voltage positions share one layout value: 20 on OBDELIA282 and 21 on
                        // every other device type.
                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 20 : 21;
                    }
                case CLAMPMETER_ROTARY_STATE.ACV:
                    {
                        Record?.ValueClear();

                        // The function chosen before this call decides the path. Rotation or
                        // unbalance mode keeps its function state and skips Clear_State, while any
                        // other function resets to plain ACV.
                        if (States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT || States_FUN == CLAMP_METER_FUN_STATE.ACV_UBV)
                        {

                            // Rotation and unbalance record a single ACV channel, whereas plain
                            // ACV also records a Hz channel.
                            Record.NEW_RECORD("ACV", new string[] { "ACV" });
                            LiveRECSource = "bt_test";
                            // ACV_ROT shows the rotate image and ACV_UBV shows the unbalance
                            // image.
                            ImageSource_ViewState = States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT ? IMAGE_SEG_ROTATE : IMAGE_SEG_UNBALANCE;
                            // In this mode the REC button shows the test image, and REL, HOLD and
                            // RANGE are greyed out. REC and FUN keep whatever state they had
                            // before.
                            IsVisible_AT = false;
                            Enable_REL = false;
                            Enable_HOLD = false;
                            Enable_RANGE = false;

                        }
                        else
                        {
                            // The test branch swaps this image, so plain ACV puts the normal
                            // record image back.
                            LiveRECSource = "bt_rec";
                            Clear_State();

                            Enable_REC = true;
                            Enable_REL = true;
                            Enable_HOLD = true;
                            Enable_FUN = true;
                            Enable_INRUSH = false;
                            Enable_RANGE = true;
                            States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                            States_FUN = CLAMP_METER_FUN_STATE.ACV;

                            Record.NEW_RECORD("ACV", new string[] { "ACV", "Hz" });
                        }

                        Record.Start(true);

                        ImageSource_Function = IMAGE_SEG_AC;

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 20 : 21;
                    }
                // VOLT sets only the button flags and range. It opens and starts no recording and
                // does not assign States_FUN or a function image, yet it returns the same values
                // as DCV and ACV.
                case CLAMPMETER_ROTARY_STATE.VOLT:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        Enable_REC = true;
                        Enable_REL = true;
                        Enable_HOLD = true;
                        Enable_FUN = true;
                        Enable_INRUSH = false;
                        Enable_RANGE = true;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 20 : 21;
                    }
                case CLAMPMETER_ROTARY_STATE.BEEP:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        ImageSource_Function = IMAGE_SEG_BEEP;
                        Enable_REC = true;
                        Enable_REL = true;
                        Enable_HOLD = true;
                        Enable_FUN = true;
                        Enable_INRUSH = false;
                        // BEEP has no ranges, so the RANGE button is disabled and the range state
                        // is NONE. DIODE below does the same.
                        Enable_RANGE = false;
                        States_FUN = CLAMP_METER_FUN_STATE.BEEP;
                        States_RNG = CLAMP_METER_RNG_STATE.NONE;
                        Record.NEW_RECORD("BEEP", new string[] { "BEEP" });

                        Record.Start(true);

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 45 : 43;
                    }
                case CLAMPMETER_ROTARY_STATE.OHM:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        Enable_REC = true;
                        Enable_REL = true;
                        Enable_HOLD = true;
                        Enable_FUN = true;
                        Enable_INRUSH = false;
                        Enable_RANGE = true;
                        States_FUN = CLAMP_METER_FUN_STATE.OHM;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        Record.NEW_RECORD("OHM", new string[] { "OHM" });

                        Record.Start(true);

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 45 : 43;
                    }
                case CLAMPMETER_ROTARY_STATE.DIODE:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        ImageSource_Function = IMAGE_SEG_DIODE;
                        Enable_REC = true;
                        Enable_REL = true;
                        Enable_HOLD = true;
                        // The function button is enabled for diode mode only on OBDELIA287; every
                        // other device type gets it disabled.
                        Enable_FUN = Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA287;
                        Enable_INRUSH = false;
                        Enable_RANGE = false;
                        States_RNG = CLAMP_METER_RNG_STATE.NONE;
                        States_FUN = CLAMP_METER_FUN_STATE.DIODE;
                        Record.NEW_RECORD("DIODE", new string[] { "DIODE" });

                        Record.Start(true);

                        // On OBDELIA282, diode mode uses its own layout value of 66, while other
                        // devices share 43 with BEEP and OHM.
                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 66 : 43;
                    }
                case CLAMPMETER_ROTARY_STATE.CAP:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        Enable_REC = true;
                        Enable_REL = true;
                        Enable_HOLD = true;
                        // CAP and HZ disable the function button and do not assign States_FUN
                        // here.
                        Enable_FUN = false;
                        Enable_INRUSH = false;
                        Enable_RANGE = true;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        Record.NEW_RECORD("CAP", new string[] { "CAP" });

                        Record.Start(true);

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 84 : 62;
                    }
                case CLAMPMETER_ROTARY_STATE.HZ:
                    {
                        Record?.ValueClear();
                        Clear_State();

                        // HZ is the only position that sets the sub-unit image, and it sets it to
                        // the percent image.
                        ImageSource_Unit_Sub = IMAGE_SUB_UNIT_PERSENT;
                        Enable_REC = true;
                        Enable_REL = true;
                        Enable_HOLD = true;
                        Enable_FUN = false;
                        Enable_INRUSH = false;
                        Enable_RANGE = true;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        Record.NEW_RECORD("Hz", new string[] { "Hz" });

                        Record.Start(true);

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 102 : 82;
                    }
                case CLAMPMETER_ROTARY_STATE.TEMP:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        Enable_REC = true;
                        Enable_REL = true;
                        Enable_HOLD = true;
                        Enable_FUN = true;
                        Enable_INRUSH = false;
                        Enable_RANGE = true;
                        States_FUN = CLAMP_METER_FUN_STATE.DEGC;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        Record.NEW_RECORD("Temp", new string[] { "Temp" });

                        Record.Start(true);

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 124 : 103;
                    }
                // The uA position reuses the DC segment image, the same as DCV and DCA.
                case CLAMPMETER_ROTARY_STATE.uA:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        ImageSource_Function = IMAGE_SEG_DC;
                        Enable_REC = true;
                        Enable_REL = true;
                        Enable_HOLD = true;
                        Enable_FUN = false;
                        Enable_INRUSH = false;
                        Enable_RANGE = true;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        Record.NEW_RECORD("uA", new string[] { "uA" });

                        Record.Start(true);

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 148 : 125;
                    }
                case CLAMPMETER_ROTARY_STATE.ACA:
                    {
                        // The AC image is set before the branch, so both the unbalance path and
                        // the normal path show it.
                        ImageSource_Function = IMAGE_SEG_AC;
                        Record?.ValueClear();
                        // As with ACV, unbalance mode keeps its function state and skips
                        // Clear_State. It also disables inrush along with REL, HOLD and RANGE, and
                        // records one ACA channel.
                        if (States_FUN == CLAMP_METER_FUN_STATE.ACA_UBA)
                        {

                            LiveRECSource = "bt_test";
                            ImageSource_ViewState = IMAGE_SEG_UNBALANCE;
                            IsVisible_AT = false;
                            Enable_REL = false;
                            Enable_HOLD = false;
                            Enable_RANGE = false;
                            Enable_INRUSH = false;
                            Record.NEW_RECORD("ACA", new string[] { "ACA" });

                        }
                        else
                        {
                            // The unbalance branch swaps this image, so the normal ACA path puts
                            // the record image back.
                            LiveRECSource = "bt_rec";
                            Clear_State();
                            Enable_REC = true;
                            Enable_REL = true;
                            Enable_HOLD = true;
                            Enable_FUN = true;
                            Enable_INRUSH = true;
                            Enable_RANGE = true;
                            States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                            // OBDELIA282 has no inrush or current frequency reading here, so
                            // inrush is turned off again right after being enabled, and only one
                            // channel is recorded.
                            if (Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282)
                            {
                                States_FUN = CLAMP_METER_FUN_STATE.ACA;
                                Record.NEW_RECORD("ACA", new string[] { "ACA" });
                                Enable_INRUSH = false;
                            }
                            else
                            {
                                // Other devices use the ACA_HZ function and record two channels.
                                // SubTitle names the second channel so the view can label it.
                                States_FUN = CLAMP_METER_FUN_STATE.ACA_HZ;
                                Record.NEW_RECORD("ACA", new string[] { "ACA", "ACA Hz" });
                                SubTitle = "ACA Hz";

                            }
                        }

                        Record.Start(true);

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 167 : 147;
                    }
                case CLAMPMETER_ROTARY_STATE.DCA:
                    {
                        Record?.ValueClear();
                        Clear_State();

                        ImageSource_Function = IMAGE_SEG_DC;
                        // DCA is the only position that swaps the inrush button image. It also
                        // enables INRUSH, as ACA does on non-OBDELIA282 devices.
                        LiveINRUSHSource = "bt_zero";

                        Enable_REC = true;
                        Enable_REL = true;
                        Enable_HOLD = true;
                        Enable_FUN = true;
                        Enable_INRUSH = true;
                        Enable_RANGE = true;
                        States_FUN = CLAMP_METER_FUN_STATE.DCA;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        Record.NEW_RECORD("DCA", new string[] { "DCA" });

                        Record.Start(true);

                        // For DCA and the power positions, OBDELIA282 returns 0, the same value
                        // as an unhandled position.
                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 0 : 147;
                    }
                case CLAMPMETER_ROTARY_STATE.DC_KW:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        ImageSource_Function = IMAGE_SEG_DC;
                        // All three power positions disable REC, REL, HOLD, INRUSH and RANGE and
                        // leave only FUN enabled. The range state is still set to AUTO even though
                        // the RANGE button is disabled.
                        Enable_REC = false;
                        Enable_REL = false;
                        Enable_HOLD = false;
                        Enable_FUN = true;
                        Enable_INRUSH = false;
                        Enable_RANGE = false;
                        States_FUN = CLAMP_METER_FUN_STATE.DC_KW;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        Record.NEW_RECORD("DC kW", new string[] { "DC kW" });

                        Record.Start(true);

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 0 : 165;
                    }
                case CLAMPMETER_ROTARY_STATE.AC_KW:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        // The AC power positions show the PF state image and record a second PF
                        // channel. DC kW records only one channel and sets no SubTitle.
                        ImageSource_State = IMAGE_SEG_PF;
                        ImageSource_Function = IMAGE_SEG_AC;
                        Enable_REC = false;
                        Enable_REL = false;
                        Enable_HOLD = false;
                        Enable_FUN = true;
                        Enable_INRUSH = false;
                        Enable_RANGE = false;
                        States_FUN = CLAMP_METER_FUN_STATE.AC_KW;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        Record.NEW_RECORD("AC kW", new string[] { "AC kW", "PF" });

                        Record.Start(true);

                        // SubTitle is assigned after Start, but the recording's channel list was
                        // already fixed by NEW_RECORD above.
                        SubTitle = "PF";

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 0 : 165;
                    }
                case CLAMPMETER_ROTARY_STATE.AC_KVA:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        ImageSource_State = IMAGE_SEG_PF;
                        ImageSource_Function = IMAGE_SEG_AC;
                        Enable_REC = false;
                        Enable_REL = false;
                        Enable_HOLD = false;
                        Enable_FUN = true;
                        Enable_INRUSH = false;
                        Enable_RANGE = false;
                        States_FUN = CLAMP_METER_FUN_STATE.AC_KVA;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        Record.NEW_RECORD("AC kVA", new string[] { "AC kVA", "PF" });

                        Record.Start(true);

                        SubTitle = "PF";

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 0 : 165;
                    }
                case CLAMPMETER_ROTARY_STATE.AC_KVAr:
                    {
                        Record?.ValueClear();
                        Clear_State();
                        ImageSource_State = IMAGE_SEG_PF;
                        ImageSource_Function = IMAGE_SEG_AC;
                        Enable_REC = false;
                        Enable_REL = false;
                        Enable_HOLD = false;
                        Enable_FUN = true;
                        Enable_INRUSH = false;
                        Enable_RANGE = false;
                        States_FUN = CLAMP_METER_FUN_STATE.AC_KVAR;
                        States_RNG = CLAMP_METER_RNG_STATE.AUTO;
                        Record.NEW_RECORD("AC kVAr", new string[] { "AC kVAr", "PF" });

                        Record.Start(true);

                        SubTitle = "PF";

                        return Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA282 ? 0 : 165;
                    }
            }

            // Reached only for a RotaryState with no case. Nothing is enabled or recorded in that
            // case, and only the title reset above has run.
            return 0;
        }

        /// <summary>
        /// These label getters return fixed English text and never raise change notifications.
        /// </summary>
        public string sCreateReportButtonLabel { get { return "Create Report"; } }
        public string sGraphButtonLabel { get { return "Graph"; } }
        public string sListButtonLabel { get { return "Report"; } }
        /// <summary>
        /// The iOS layout, which has no padding below the buttons.
        /// </summary>
        private bool bIsIOS => Device.RuntimePlatform == Device.iOS;

        /// <summary>
        /// On iOS the padding below the buttons is 0; otherwise it is 10 scaled.
        /// </summary>
        public int iBelowButtonPadding { get { return !(bIsIOS) ? App.ScaleSize(10) : 0; } }
        /// <summary>
        /// Both branches of this condition and the size getters below give the same scaled value,
        /// so they size the same on iOS and elsewhere. For example, the margin is App.ScaleSize(4)
        /// on every platform.
        /// </summary>
        public int iButtonMargin { get { return !(bIsIOS) ? App.ScaleSize(4) : App.ScaleSize(4); } }
        public int iButtonPadding { get { return !(bIsIOS) ? App.ScaleSize(15) : App.ScaleSize(15); } }
        public int iButtonCornerRadius { get { return !(bIsIOS) ? App.ScaleSize(15) : App.ScaleSize(15); } }
        public int iButtonBorderWidth { get { return !(bIsIOS) ? App.ScaleSize(1) : App.ScaleSize(1); } }
        /// <summary>
        /// Unlike iButtonCornerRadius, this radius has no platform check, but it gives the same
        /// scaled 15.
        /// </summary>
        public int iCornerRadius { get { return App.ScaleSize(15); } }

        /// <summary>
        /// These colour properties are written by the Enable_* setters below, which set them to
        /// Void_Color when enabled and RedBlur_Color when disabled. AutoSetProperty handles storing
        /// the value and notifying the view.
        /// </summary>
        public Color i_ButtonColor_Rec { get => buttonColor_Rec; set => AutoSetProperty(ref buttonColor_Rec, value); }
        public Color i_ButtonColor_Rel { get => buttonColor_Rel; set => AutoSetProperty(ref buttonColor_Rel, value); }
        public Color i_ButtonColor_Hold { get => buttonColor_Hold; set => AutoSetProperty(ref buttonColor_Hold, value); }
        public Color i_ButtonColor_Range { get => buttonColor_Range; set => AutoSetProperty(ref buttonColor_Range, value); }
        public Color i_ButtonColor_Function { get => buttonColor_Function; set => AutoSetProperty(ref buttonColor_Function, value); }
        public Color i_ButtonColor_Inrush { get => buttonColor_Inrush; set => AutoSetProperty(ref buttonColor_Inrush, value); }
        public int iButtonFontSize { get { return !(bIsIOS) ? App.ScaleSize(10) : App.ScaleSize(10); } }
        public int iLiveClampmeterTitleFontSize { get => !(bIsIOS) ? App.ScaleSize(15) : App.ScaleSize(15); }
        public int iClampMeterValueTitleFontSize { get => !(bIsIOS) ? App.ScaleSize(17) : App.ScaleSize(17); }
        public int iClampMeterUnitFontSize { get => !(bIsIOS) ? App.ScaleSize(12) : App.ScaleSize(12); }
        public int iClampMeterValueFontSize { get => !(bIsIOS) ? App.ScaleSize(28) : App.ScaleSize(28); }

        /// <summary>
        /// These are layout rectangles for the LCD area, the button area and the rotary switch,
        /// each stored through AutoSetProperty.
        /// </summary>
        public Rectangle LayoutBounds_Display_LCD { get => layoutBounds_Display_LCD; set => AutoSetProperty(ref layoutBounds_Display_LCD, value); }
        public Rectangle LayoutBounds_Display_Button { get => layoutBounds_Display_Button; set => AutoSetProperty(ref layoutBounds_Display_Button, value); }
        public Rectangle LayoutBounds_RotarySwicth { get => layoutBounds_RotarySwicth; set => AutoSetProperty(ref layoutBounds_RotarySwicth, value); }
        /// <summary>
        /// The report button is enabled only while bConnectedAndReady is true. This getter raises
        /// no notification of its own, so the view picks up a change only when something else
        /// signals it.
        /// </summary>
        public bool bReportButtonEnabled
        {
            get
            {
                return bConnectedAndReady;
            }
        }
        /// <summary>
        /// Enable_LIT is a plain auto-property: setting it raises no change notification.
        /// </summary>
        public bool Enable_LIT { get; set; } = false;

        /// <summary>
        /// The getter checks states in priority order: REL on, then recording active, then HOLD on,
        /// then the AC positions, then HZ, then the AC power positions. The first match sets
        /// SubValueViewTitle and the result. For example, with REL on in ACV the title is "REL"
        /// even when a Hz reading exists. With recording active and REL off, the sub view is hidden
        /// whatever position is selected.
        /// </summary>
        public bool IsVisible_SubValueView
        {
            get
            {
                bool bValue = false;
                if (States_REL == CLAMP_METER_REL_STATE.ON)
                {
                    SubValueViewTitle = "REL"; bValue = true;
                }
                else if (States_REC != CLAMP_METER_REC_STATE.OFF)
                {
                    SubValueViewTitle = ""; bValue = false;
                }
                else if (States_HOLD == CLAMP_METER_HOLD_STATE.ON)
                {
                    SubValueViewTitle = "HOLD"; bValue = true;
                }
                else if (States_INRUSH == CLAMP_METER_INRUSH_STATE.OFF && RotaryState == CLAMPMETER_ROTARY_STATE.ACA || RotaryState == CLAMPMETER_ROTARY_STATE.ACV)
                {
                    // The sub view stays hidden only when IsUB_ROTCheck is false and there is no
                    // sub reading. Otherwise the title follows the function: the unbalance
                    // functions give "Unbalance", rotation gives "Rotate", and anything else gives
                    // "Hz".
                    if (!IsUB_ROTCheck && string.IsNullOrEmpty(ClampMeter_Sub_Reading)) { SubValueViewTitle = ""; bValue = false; }
                    else
                    {
                        if (States_FUN == CLAMP_METER_FUN_STATE.ACA_UBA || States_FUN == CLAMP_METER_FUN_STATE.ACV_UBV)
                            SubValueViewTitle = "Unbalance";
                        else if (States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT)
                            SubValueViewTitle = "Rotate";
                        else
                            SubValueViewTitle = "Hz";

                        bValue = true;
                    }
                }
                else if (RotaryState == CLAMPMETER_ROTARY_STATE.HZ)
                {
                    SubValueViewTitle = "";
                    bValue = true;
                }
                else if (RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVA || RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVAr || RotaryState == CLAMPMETER_ROTARY_STATE.AC_KW)
                {
                    SubValueViewTitle = "PF";
                    bValue = true;
                }

                // This writes the backing field directly and raises no notification. The bound
                // value is the one this getter returns.
                if (isVisible_SubValueView != bValue) isVisible_SubValueView = bValue;
                // The main value gets the long layout only when there is no sub view and no
                // recording. For example, DCV with REL, HOLD and REC all off gives bValue false
                // and IsLongMainValue true.
                IsLongMainValue = (!bValue && !IsVisible_REC);

                return bValue;
            }
        }
        /// <summary>
        /// These two getters are derived from the current inrush and record states and store no
        /// value of their own.
        /// </summary>
        public bool IsVisible_INRUSH { get { return States_INRUSH == CLAMP_METER_INRUSH_STATE.ON; } }
        public bool IsVisible_REC { get { return States_REC != CLAMP_METER_REC_STATE.OFF; } }
        /// <summary>
        /// Each of these setters stores the value and raises a notification only when it changes,
        /// so setting the same value twice notifies once.
        /// </summary>
        public bool IsVisible_AT { get => isVisible_AT; set { if (isVisible_AT != value) { isVisible_AT = value; RaisePropertyChanged("IsVisible_AT"); } } }
        public bool IsVisible_DengerVolt { get => isVisible_DengerVolt; set { if (isVisible_DengerVolt != value) { isVisible_DengerVolt = value; RaisePropertyChanged("IsVisible_DengerVolt"); } } }

        public bool IsVisible_Minus_Main { get => isVisible_Minus_Main; set { if (isVisible_Minus_Main != value) { isVisible_Minus_Main = value; RaisePropertyChanged("IsVisible_Minus_Main"); } } }
        public bool IsVisible_Minus_Sub { get => isVisible_Minus_Sub; set { if (isVisible_Minus_Sub != value) { isVisible_Minus_Sub = value; RaisePropertyChanged("IsVisible_Minus_Sub"); } } }

        /// <summary>
        /// The notification is raised only on a real change, but the blur overlay and button colour
        /// are rewritten on every set. A disabled button shows RedBlur_Color with its blur visible;
        /// an enabled button shows Void_Color with no blur.
        /// </summary>
        public bool Enable_REL { get => enable_REL;
            set {if (enable_REL != value) { enable_REL = value; RaisePropertyChanged("Enable_REL"); }
                IsVisible_RedBlur_REL = !value;
                i_ButtonColor_Rel = value ? Void_Color : RedBlur_Color;
            }
        }
        /// <summary>
        /// REC follows the same pattern as REL: the colour and blur are refreshed on every set, and
        /// the view is notified only on a change.
        /// </summary>
        public bool Enable_REC { get => enable_REC; set {if (enable_REC != value) { enable_REC = value; RaisePropertyChanged("Enable_REC"); }
                i_ButtonColor_Rec = value ? Void_Color : RedBlur_Color;
                IsVisible_RedBlur_REC = !value;
            }
        }
        /// <summary>
        /// HOLD follows the same pattern, so re-applying a position in Rotary_Rotation_Get repaints
        /// it even when the flag is unchanged.
        /// </summary>
        public bool Enable_HOLD { get => enable_HOLD; set {if (enable_HOLD != value) { enable_HOLD = value; RaisePropertyChanged("Enable_HOLD"); }
                i_ButtonColor_Hold = value ? Void_Color : RedBlur_Color;
                IsVisible_RedBlur_HOLD = !value;
            }
        }
        /// <summary>
        /// INRUSH follows the same pattern. For example, the OBDELIA282 ACA path enables it and
        /// then disables it, which ends with RedBlur_Color and the blur visible.
        /// </summary>
        public bool Enable_INRUSH { get => enable_INRUSH; set {if (enable_INRUSH != value) { enable_INRUSH = value; RaisePropertyChanged("Enable_INRUSH"); }
                i_ButtonColor_Inrush = value ? Void_Color : RedBlur_Color;
                IsVisible_RedBlur_INRUSH = !value;
            }
        }
        /// <summary>
        /// FUN follows the same pattern. In DIODE mode its value comes from the device type, so
        /// only OBDELIA287 shows it without the blur.
        /// </summary>
        public bool Enable_FUN { get => enable_FUN; set {if (enable_FUN != value) { enable_FUN = value; RaisePropertyChanged("Enable_FUN"); }
                i_ButtonColor_Function = value ? Void_Color : RedBlur_Color;
                IsVisible_RedBlur_FUN = !value;
            }
        }
        /// <summary>
        /// RANGE follows the same pattern. The positions that disable it (BEEP, DIODE, power, and
        /// the unbalance and rotation modes) show its blur.
        /// </summary>
        public bool Enable_RANGE { get => enable_RANGE; set {if (enable_RANGE != value) { enable_RANGE = value; RaisePropertyChanged("Enable_RANGE"); }
                i_ButtonColor_Range = value ? Void_Color : RedBlur_Color;
                IsVisible_RedBlur_RANGE = !value;
            }
        }

        /// <summary>
        /// The blur overlays are written mainly by the Enable_* setters above. Clear_Visible_Enable
        /// also writes them directly.
        /// </summary>
        public bool IsVisible_RedBlur_REL { get => isVisible_RedBlur_Rel; set { if (isVisible_RedBlur_Rel != value) { isVisible_RedBlur_Rel = value; RaisePropertyChanged("IsVisible_RedBlur_REL"); } } }
        public bool IsVisible_RedBlur_REC { get => isVisible_RedBlur_Rec; set { if (isVisible_RedBlur_Rec != value) { isVisible_RedBlur_Rec = value; RaisePropertyChanged("IsVisible_RedBlur_REC"); } } }
        public bool IsVisible_RedBlur_HOLD { get => isVisible_RedBlur_Hold; set { if (isVisible_RedBlur_Hold != value) { isVisible_RedBlur_Hold = value; RaisePropertyChanged("IsVisible_RedBlur_HOLD"); } } }
        public bool IsVisible_RedBlur_INRUSH { get => isVisible_RedBlur_Inrush; set { if (isVisible_RedBlur_Inrush != value) { isVisible_RedBlur_Inrush = value; RaisePropertyChanged("IsVisible_RedBlur_INRUSH"); } } }
        public bool IsVisible_RedBlur_FUN { get => isVisible_RedBlur_Function; set { if (isVisible_RedBlur_Function != value) { isVisible_RedBlur_Function = value; RaisePropertyChanged("IsVisible_RedBlur_FUN"); } } }
        public bool IsVisible_RedBlur_RANGE { get => isVisible_RedBlur_Range; set { if (isVisible_RedBlur_Range != value) { isVisible_RedBlur_Range = value; RaisePropertyChanged("IsVisible_RedBlur_RANGE"); } } }


        /// <summary>
        /// Check_AT runs first, and then the notification makes the view read
        /// IsVisible_SubValueView again. That read re-runs its priority checks and updates
        /// SubValueViewTitle and IsLongMainValue.
        /// </summary>
        public void Update_Visible()
        {
            Check_AT();
            RaisePropertyChanged("IsVisible_SubValueView");
        }
        /// <summary>
        /// The order matters here. Setting each Enable_* to false first turns its blur on and its
        /// colour to RedBlur_Color, and the lines after it turn every blur off again. The end state
        /// is all buttons disabled with no overlay, while the colours stay RedBlur_Color.
        /// </summary>
        public void Clear_Visible_Enable()
        {
            IsVisible_AT = false;
            IsVisible_DengerVolt = false;
            Enable_LIT = false;
            Enable_REC = false;
            Enable_REL = false;
            Enable_HOLD = false;
            Enable_FUN = false;
            Enable_INRUSH = false;
            Enable_RANGE = false;
            IsVisible_RedBlur_FUN = false;
            IsVisible_RedBlur_REC = false;
            IsVisible_RedBlur_REL = false;
            IsVisible_RedBlur_HOLD = false;
            IsVisible_RedBlur_RANGE = false;
            IsVisible_RedBlur_INRUSH = false;
        }

        /// <summary>
        /// The steps run in order: show a loading dialog, stop updates and timers, clear the
        /// message, mark the device not ready (which disables the report button), disconnect only
        /// if still connected, and hide the dialog. After that it may show a reminder, then goes
        /// back the given number of pages. Because it is async void, callers cannot await it or
        /// catch its exceptions.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            progressDialog?.Hide();
            _userDialogs.ShowLoading("Please wait");
            await StopUpdatesAndTimersAsync();
            ClearMessage();
            bConnectedAndReady = false;
            if (_selectedDevice.IsConnected) await DisconnectDevice(_selectedDevice);
            _userDialogs.HideLoading();

            // The reminder appears only when reminder messages are set to SHOW and the alert page
            // is not already flagged visible. bVisible is set before the push so that a second
            // call does not build another one.
            if (App.SettingsData.iReminderMessages == SHOWHIDE.SHOW && !App.VMLocator.AlertPageVM.bVisible)
            {
                App.VMLocator.AlertPageVM.bVisible = true;
                AlertPage alertPage = new AlertPage();
                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDeviceReminderMessage + Title);
                // The reminder is configured with a duration of 0, an orange background and white
                // text. Its message is the device reminder text followed by this page's Title.
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                // The push runs on the main thread and only when no popup is open, so an existing
                // popup blocks the reminder even though bVisible was already set.
                await Device.InvokeOnMainThreadAsync(async () => { if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count <= 0 ) await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPage,true); });

            }
            // Navigation back starts only after the disconnect and the optional reminder push have
            // finished. The returned task is not awaited.
            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        /// <summary>
        /// The pop is posted to the main thread and the method returns at once, before the popups
        /// are closed. With an empty popup stack nothing happens.
        /// </summary>
        public void ClosePopupPage()
        {
            Device.BeginInvokeOnMainThread(async () => {
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                }
            });
        }

        /// <summary>
        /// Waiting on semaphoreSlimBLE keeps this read from overlapping other BLE work that uses
        /// the same semaphore. The finally block releases it even if the read throws.
        /// </summary>
        public async Task ReadSerialNumber()
        {
            await semaphoreSlimBLE.WaitAsync();
            try
            {
                // The serial number is cleared first, so a missing characteristic or a failed read
                // leaves it empty rather than keeping a stale value.
                sSerialNumber = "";
                if (serialnumberCharacteristic != null)
                {
                    await serialnumberCharacteristic.ReadAsync();
                    sSerialNumber = serialnumberCharacteristic?.StringValue;
                }
            }
            catch { sSerialNumber = ""; }
            finally { semaphoreSlimBLE.Release(); }

        }
    }
}
