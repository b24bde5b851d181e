/*
 * Turns raw text fields from the connected clamp meter into display state: unit strings become
 * unit text plus indicator image sources, and value strings become padded segment text, signed
 * readings, numeric copies and a minus flag. Check_UB_ROT_Value, Check_REL_HOLD_Value,
 * Check_REC_Value and Check_Inrush_Value each pick fields from an incoming frame and pass them to
 * Check_Minus_MainValue and Check_Minus_SubValue, which pad them with LengthCorrection and then
 * run Check_DangerVolt. While REC, REL or HOLD is active, those two methods write to each other's
 * reading, so the live value lands in the main display and the recorded or held value in the sub
 * display. The selection lists at the end feed the popup bound to CurrentList and SelectItem.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using DorviRen.Models;
using DorviRen.Models.RecordModels;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public partial class ClampMeterViewModel : AutoBaseViewModel
    {
        /// <summary>
        /// Builds the main unit text and sets four image slots: Main for the base unit, Main2 for
        /// the prefix, Main3 for "A" and Main4 for "r". The prefix comes from a case-sensitive
        /// StartsWith, and the base unit from an upper-cased Contains. For example, "kVAr" gives
        /// prefix "k", then "V", "A" and "r", so it returns "kVAr".
        /// </summary>
        String Check_Main_Unit(string unit = null)
        {
            // With no unit, every image slot is blanked, so no stale indicator stays on screen.
            if(string.IsNullOrEmpty(unit))
            {
                ImageSource_Unit_Main = "";
                ImageSource_Unit_Main2 = "";
                ImageSource_Unit_Main3 = "";
                ImageSource_Unit_Main4 = "";
                return "";
            }
            string result = "";
            string check = unit.ToUpper();
            if (unit.StartsWith("u"))
            {
                result = "u";
                ImageSource_Unit_Main2 = IMAGE_MAIN_UNIT_U;
            }
            else if (unit.StartsWith("M"))
            {
                result = "M";
                ImageSource_Unit_Main2 = IMAGE_MAIN_UNIT_MEGA;
            }
            else if (unit.StartsWith("m"))
            {
                result = "m";
                ImageSource_Unit_Main2 = IMAGE_MAIN_UNIT_M;
            }
            else if (unit.StartsWith("k"))
            {
                // "kWh" sets the kW base image here. The Contains("kW") test below then blanks the
                // prefix slot, so no separate "k" prefix image is shown.
                if (unit.Contains("kWh"))
                {
                    result = "kW";
                    ImageSource_Unit_Main = IMAGE_MAIN_UNIT_KW;
                }
                if (!unit.Contains("kW"))
                {
                    result = "k";
                    ImageSource_Unit_Main2 = IMAGE_MAIN_UNIT_K;
                }
                else
                {
                    ImageSource_Unit_Main2 = "";
                }
            }
            else if (unit.StartsWith("n"))
            {
                result = "n";
                ImageSource_Unit_Main2 = IMAGE_MAIN_UNIT_NANO;
            }
            else
            {
                ImageSource_Unit_Main2 = "";
            }

            // Order matters: "DEGF" also contains "F", so both degree checks must run before the
            // bare "F" test. Degrees and "%" replace the result, while Hz, ohm, V and F append to
            // the prefix.
            if (check.Contains("DEGC"))
            {
                result = "ºC";
                ImageSource_Unit_Main = IMAGE_MAIN_UNIT_DEGC;
            }
            else if (check.Contains("DEGF"))
            {
                result = "ºF";
                ImageSource_Unit_Main = IMAGE_MAIN_UNIT_DEGF;
            }
            else if (check.Contains("HZ"))
            {
                result += "Hz";
                ImageSource_Unit_Main = IMAGE_MAIN_UNIT_HZ;
            }
            else if (check.Contains("OHM"))
            {
                result += OHM;
                ImageSource_Unit_Main = IMAGE_MAIN_UNIT_OHM;
            }
            else if (check.Contains("V"))
            {
                result += "V";
                ImageSource_Unit_Main = IMAGE_MAIN_UNIT_V;
            }
            else if (check.Contains("F"))
            {
                result += "F";
                ImageSource_Unit_Main = IMAGE_MAIN_UNIT_F;
            }
            else if(check.Contains("W")) //kW
            {
                if (check.Contains("K"))
                {
                    result = "kW";
                    ImageSource_Unit_Main = IMAGE_MAIN_UNIT_KW;
                }
                else
                {
                    result = "W";
                    ImageSource_Unit_Main = "";
                }
            }
            else if (check.Contains("%"))
            {
                result = "%";
                ImageSource_Unit_Main = IMAGE_MAIN_UNIT_PERSENT;
            }
            else
            {
                ImageSource_Unit_Main = "";
            }



            // "A" and "R" are tested on their own, after the base unit, so combined units such as
            // "VA" and "VAr" pick up both letters in that order.
            if (check.Contains("A"))
            {
                result += "A";
                ImageSource_Unit_Main3 = IMAGE_MAIN_UNIT_A;
            }
            else
            {
                ImageSource_Unit_Main3 = "";
            }

            if (check.Contains("R"))
            {
                result += "r";
                ImageSource_Unit_Main4 = IMAGE_MAIN_UNIT_R;
            }
            else
            {
                ImageSource_Unit_Main4 = "";
            }

            return result;
        }

        /// <summary>
        /// Sub-display unit builder. Unlike the main one, it shows only an Hz image and a "k"
        /// prefix image. The prefix image survives only when the unit also contains Hz: "kHz" sets
        /// Sub2 to the k image and Sub to the Hz image, and returns "Hz".
        /// </summary>
        String Check_Sub_Unit(string unit = null)
        {
            if (string.IsNullOrEmpty(unit))
            {
                
                ImageSource_Unit_Sub = "";
                ImageSource_Unit_Sub2 = "";
                
                // With no sub unit, the sub display borrows the main unit, except when the
                // subtitle contains "PF".
                if(!SubTitle.Contains("PF"))
                sClampMeter_Sub_Unit = ClampMeter_Main_Unit;

                return "";
            }
            string result = "";
            string check = unit.ToUpper();
            if (unit.StartsWith("u"))
            {
                result = "u";
            }
            else if (unit.StartsWith("M"))
            {
                result = "M";
            }
            else if (unit.StartsWith("m"))
            {
                result = "m";
            }
            else if (unit.StartsWith("k"))
            {
                if (unit.Contains("kWh"))
                {
                    result = "kW";
                    ImageSource_Unit_Sub2 = "";
                }
                else
                {
                    result = "k";
                    ImageSource_Unit_Sub2 = IMAGE_SUB_UNIT_K;
                }
            }
            else
            {
                ImageSource_Unit_Sub2 = "";
            }

            string sSubImage = "";
            // V, F, Hz, W and the degree units overwrite the result instead of appending, so a
            // prefix read above is dropped for them. For example, "mV" returns "V". Only ohm keeps
            // the prefix.
            if (check.Contains("V"))
            {
                result = "V";
            }
            else if (check.Contains("F"))
            {
                result = "F";
            }
            else if (check.Contains("HZ"))
            {
                result = "Hz";
                sSubImage = IMAGE_SUB_UNIT_HZ;
            }
            else if (check.Contains("OHM"))
            {
                result += OHM;
            }
            else if (check.Contains("W"))   // kW
            {
                if (check.Contains("K"))
                {
                    result = "kW";
                    ImageSource_Unit_Sub2 = "";
                }
                else
                {
                    result = "W";
                }
            }
            else if (check.Contains("DEGC"))
            {
                result = "ºC";
            }
            else if (check.Contains("DEGF"))
            {
                result = "ºF";
            }
            ImageSource_Unit_Sub = sSubImage;

            if (check.Contains("A"))
            {
                result += "A";
            }

            if (check.Contains("R"))
            {
                result += "r";
            }


            // The Sub2 prefix image is kept only alongside a sub unit image. Since only Hz sets
            // one, every other unit clears the prefix image here.
            if (string.IsNullOrEmpty(ImageSource_Unit_Sub))
            {
                ImageSource_Unit_Sub2 = "";
            }
            return result;
        }


        //MAIN - VALUE RECEIVED FROM CONNECTED PRODUCT
        public bool Check_UB_ROT_Value(DateTime time, String[] array)
        {
            // Expects exactly three fields: the main value first and the status or sub value
            // third. Any other length is ignored, but the method still returns true, as it does on
            // every path.
            if (array.Length == 3)
            {
                string main = array[0];

                // A "W" in the third field marks it as a tagged status. Results such as FAIL,
                // PASS, L3, 123 and 321 are handled the same way, and their tag is stripped on the
                // next line.
                bool spec = array[2].Contains("W");

                if ((!spec && array[2].Contains("FAIL")) || array[2].Contains("PASS") || array[2].Contains("L3") || array[2].Contains("123") || array[2].Contains("321"))
                {
                    IsUB_ROTProgressing = true;
                    spec = true;
                }

                string sub = spec ? array[2].Replace("W_", "").Replace("W-", "") : array[2];

                if (double.TryParse(main, out double result))
                {
                    // Readings below 0.06 are shown as "000.0", and then padded like any other
                    // numeric value.
                    if (result < 0.06)
                    {
                        result = 0;
                        main = "000.0";
                    }
                    main = LengthCorrection(main);
                }

                Check_Minus_MainValue(main);


                // For plain sub values, IsUB_ROTProgressing toggles on each frame. The first frame
                // sets it and skips the sub update, and the next clears it and shows the sub
                // value, so untagged sub values are shown on every second frame.
                if (!spec)
                {
                    if (IsUB_ROTProgressing)
                    {
                        IsUB_ROTProgressing = false;
                        Check_Minus_SubValue(sub);
                    }
                    else
                    {
                        IsUB_ROTProgressing = true;
                        return true;
                    }
                }
                else
                {
                    Check_Minus_SubValue(sub);
                }

                return true;
            }
            return true;
        }

        //SUB - VALUE RECEIVED FROM CONNECTED PRODUCT
        public bool Check_REL_HOLD_Value(DateTime time, String[] array)
        {
            // Acts only while REL is in REF or HOLD is ON. Otherwise it returns false and leaves
            // the display untouched.
            if(States_REL != CLAMP_METER_REL_STATE.REF && States_HOLD != CLAMP_METER_HOLD_STATE.ON)
            {
                return false;
            }
            // Field 0 is the live value and field 1 the stored reference or held value.
            string sub = array[1];
            string rel = array[0];

            // Only a numeric stored value updates the REL or HOLD record. REL takes priority when
            // both modes are active.
            if (double.TryParse(sub, out double result))
            {
                sub = LengthCorrection(sub);
                rel = LengthCorrection(rel);
                
                if (States_REL == CLAMP_METER_REL_STATE.REF)
                {
                    sClampMeter_Rel_Reading = sub;
                    ClampMeter_Rel_DReading = result;
                }
                else
                {
                    sClampMeter_HOLD_Reading = sub;
                    ClampMeter_HOLD_DReading = result;
                }
                
            }

            // With REL or HOLD active, Check_Minus_MainValue writes to the sub reading and
            // Check_Minus_SubValue to the main reading. The stored value therefore shows in the
            // sub display and the live value in the main one.
            Check_Minus_MainValue(sub);
            Check_Minus_SubValue(rel);

            return true;
        }
        public bool Check_REC_Value(DateTime time, String[] array)
        {
            // Needs four fields in the order live, max, min, avg. A missing field raises in the
            // try and returns false, and any non-numeric field also returns false before anything
            // is stored.
            if (States_REC == CLAMP_METER_REC_STATE.OFF)
            {
                return false;
            }

            string main = null, max = null, min = null, avg = null;
            try
            {
                main = array[0]; 
                max = array[1]; 
                min = array[2]; 
                avg = array[3];
            }
            catch
            {
                return false;
            }
            if (array.Length < 4)
            {
                return false;
            }
            if (!double.TryParse(main, out double result)) // ref
            {
                return false;
            }
            if (!double.TryParse(max, out var maxd)) // max
            {
                return false;
            }
            if (!double.TryParse(min, out var mind)) // min
            {
                return false;
            }
            if (!double.TryParse(avg, out var avgd)) //avg
            {
                return false;
            }

            main = LengthCorrection(main);
            max = LengthCorrection(max);
            min = LengthCorrection(min);
            avg = LengthCorrection(avg);

            sClampMeter_REC_MAX_Reading=max;
            sClampMeter_REC_MIN_Reading=min;
            sClampMeter_REC_AVG_Reading=avg;
            
            ClampMeter_REC_MAX_DReading = maxd;
            ClampMeter_REC_MIN_DReading = mind;
            ClampMeter_REC_AVG_DReading = avgd;

            // REC is active here, so the live value passed to the sub method ends up in the main
            // reading, and the statistic chosen below goes to the sub reading.
            Check_Minus_SubValue(main);

            switch (states_REC)
            {
                // ON and MAX both show the maximum, and MIN and AVG show their own statistic.
                case CLAMP_METER_REC_STATE.ON:
                    Check_Minus_MainValue(max);
                    break;
                case CLAMP_METER_REC_STATE.MAX:
                    Check_Minus_MainValue(max);
                    break;
                case CLAMP_METER_REC_STATE.MIN:
                    Check_Minus_MainValue(min);
                    break;
                case CLAMP_METER_REC_STATE.AVG:
                    Check_Minus_MainValue(avg);
                    break;
            }

            return true;
        }


        public bool Check_Inrush_Value(DateTime time, String data)
        {
            // Updates the display only while the INRUSH state is OFF and returns true in that
            // case. In any other state it returns false and changes nothing.
            if (States_INRUSH == CLAMP_METER_INRUSH_STATE.OFF)
            {
                // A non-numeric value, such as an over-range marker, skips the stored inrush
                // reading but is still passed on for display.
                if (double.TryParse(data, out double result))
                {
                    data = LengthCorrection(data);

                    sClampMeter_INRUSH_Reading = data;
                    ClampMeter_INRUSH_DReading = result;
                }

                Check_Minus_MainValue(data);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 주 값이 30V 이상일 때, ACV, DCV만 적용
        /// </summary>
        public void Check_DangerVolt()
        {
            // For any other rotary position the warning flag is left as it was. The threshold is
            // inclusive, so exactly 30 shows it.
            if (RotaryState == CLAMPMETER_ROTARY_STATE.ACV || RotaryState == CLAMPMETER_ROTARY_STATE.DCV)
            {
                // In REC, REL or HOLD the live value is routed through the sub-value method, so
                // ClampMeter_Sub_DReading holds the live number to test.
                if (States_HOLD == CLAMP_METER_HOLD_STATE.ON || States_REC != CLAMP_METER_REC_STATE.OFF || States_REL == CLAMP_METER_REL_STATE.REF)
                {
                    IsVisible_DengerVolt = ClampMeter_Sub_DReading >= 30;
                }
                else
                    IsVisible_DengerVolt = ClampMeter_Main_DReading >= 30;
            }
        }

        //Check OL, OPEN
        public bool Check_OverRange()
        {
            // Returns true after alerting on the first OL, OPEN or NAN marker it finds. The sub
            // reading is checked only when the main reading is non-empty, and an empty main
            // reading returns false without any alert.
            if (!string.IsNullOrEmpty(ClampMeter_Main_Reading))
            {
                if (ClampMeter_Main_Reading.Contains(OL))
                {
                    _userDialogs.Alert("Record and Rel functions do not work when product value is OverRange.");
                    return true;
                }
                else if (ClampMeter_Main_Reading.Contains(OPEN))
                {
                    _userDialogs.Alert("Record and Rel functions do not work when product value is OPEN.");
                    return true;
                }
                else if (ClampMeter_Main_Reading.Contains("NAN"))
                {
                    _userDialogs.Alert("Record and Rel functions do not work when product value is NAN.");
                    return true;
                }
                if (!string.IsNullOrEmpty(ClampMeter_Sub_Reading))
                {
                    if (ClampMeter_Sub_Reading.Contains(OL))
                    {
                        _userDialogs.Alert("Record and Rel functions do not work when product value is OverRange.");
                        return true;
                    }
                    else if (ClampMeter_Sub_Reading.Contains(OPEN))
                    {
                        _userDialogs.Alert("Record and Rel functions do not work when product value is OPEN.");
                        return true;
                    }
                    else if (ClampMeter_Sub_Reading.Contains("NAN"))
                    {
                        _userDialogs.Alert("Record and Rel functions do not work when product value is NAN.");
                        return true;
                    }
                    
                }
            }
            return false;
        }

        /// <summary>
        /// Formats a main value. Numeric input gets a minus flag, an unsigned padded segment string
        /// and a signed display string. For example, "-1.5" gives the value -1.5, the segment
        /// "001.5" and the reading "-001.5". Returns true only for numeric input.
        /// </summary>
        bool Check_Minus_MainValue(string main)
        {
            if (string.IsNullOrEmpty(main))
            {
                IsVisible_Minus_Main = false;
                return false;
            }
            // converseSub is true in REC, REL or HOLD. In those states the main value is written
            // to the sub reading.
            bool converseSub = States_REC != CLAMP_METER_REC_STATE.OFF || States_REL == CLAMP_METER_REL_STATE.REF || States_HOLD == CLAMP_METER_HOLD_STATE.ON;
            // Non-numeric text, such as OPEN or an over-range marker, is shown as is. OPEN is
            // rewritten to "oPEn" for the segment display, and W status tags are stripped. The
            // minus flag keeps its previous state here.
            if (!double.TryParse(main, out double value))
            {
                if (main.ToUpper().Contains(OPEN))
                {
                    sClampMeter_Seg_Main_Reading = "oPEn";
                }
                else if (main.Contains("W-") || main.Contains("W_"))
                {
                    sClampMeter_Seg_Main_Reading = main.Replace("W-", "").Replace("W_", "").Trim();
                }
                else
                {
                    sClampMeter_Seg_Main_Reading = main;
                }

                //main to sub
                if (converseSub)
                {
                    sClampMeter_Sub_Reading = main;
                }
                else
                {
                    sClampMeter_Main_Reading = main;
                }
                return false;
            }
            IsVisible_Minus_Main = main.Contains("-");
            if (IsVisible_Minus_Main)
            {
                main = main.Replace("-", "");
            }
            var l = LengthCorrection(main);

            // The numeric copy keeps the sign from parsing, while the segment text is unsigned
            // because the minus is shown by a separate indicator.
            ClampMeter_Main_DReading = value;
            sClampMeter_Seg_Main_Reading = l;

            var result = IsVisible_Minus_Main ? "-"+l : l;
  
            if (converseSub)
            {
                sClampMeter_Sub_Reading = result;
            }
            else
            {
                sClampMeter_Main_Reading = result;
            }
            
            // The danger check runs only after a numeric update, so the voltage warning is
            // refreshed from the new reading.
            Check_DangerVolt();
            return true;
        }

        /// <summary>
        /// Mirror of Check_Minus_MainValue for the sub value, with the routing reversed: in REC,
        /// REL or HOLD the sub value goes to the main reading.
        /// </summary>
        public bool Check_Minus_SubValue(string sub)
        {
            if (string.IsNullOrEmpty(sub))
            {
                IsVisible_Minus_Sub = false;
                return false;
            }
            bool converseSub = States_REC != CLAMP_METER_REC_STATE.OFF || States_REL == CLAMP_METER_REL_STATE.REF || States_HOLD == CLAMP_METER_HOLD_STATE.ON;
            // Non-numeric sub text always clears the minus flag. Text other than OPEN is first
            // written to both the segment and the sub reading, and then routed to the main reading
            // when converseSub is set.
            if (!double.TryParse(sub, out double value))
            {
                if (sub.ToUpper().Contains(OPEN))
                {
                    sClampMeter_Seg_Sub_Reading = "oPEn";
                }
                else
                {
                    sClampMeter_Seg_Sub_Reading = sub;
                    sClampMeter_Sub_Reading = sub;
                }

                //sub to main
                if (converseSub)
                {
                    sClampMeter_Main_Reading = sub;
                }
                else
                {
                    sClampMeter_Sub_Reading = sub;
                }

                IsVisible_Minus_Sub = false;
                return false;
            }

            IsVisible_Minus_Sub = sub.Contains("-");
            if(IsVisible_Minus_Sub)
            {
                sub = sub.Replace("-", "");
            }
            var l = LengthCorrection(sub);

            ClampMeter_Sub_DReading = value;
            sClampMeter_Seg_Sub_Reading = l;

            var result = IsVisible_Minus_Sub ? "-"+l : l;

            //sub to main
            if (converseSub)
            {
                sClampMeter_Main_Reading = result;
            }
            else
            {
                sClampMeter_Sub_Reading = result;
            }

            // A numeric sub value with no unit of its own inherits the main display unit.
            if (string.IsNullOrEmpty(sClampMeter_Sub_Unit))
            {
                sClampMeter_Sub_Unit = sClampMeter_Main_Unit;
            }

            Check_DangerVolt();
            return true;
        }
        /// <summary>
        /// Left-pads a value with zeros to a fixed width: 5 characters with a decimal point or 4
        /// without, plus 1 for a leading minus. Values starting with valueClear are returned as
        /// valueClear. For example, "1.5" becomes "001.5", "-12" becomes "-0012", and longer values
        /// are not cut.
        /// </summary>
        protected string LengthCorrection(string value)
        {
            if (value.StartsWith(valueClear))
            {
                return valueClear;
            }
            // The length is taken before the minus is removed, which is why the target width adds
            // one for a leading minus.
            var isMinus = value.StartsWith("-");
            int len = value.Length;
            int correct_len = value.Contains(".") ? 5 : 4;
            correct_len += isMinus? 1 : 0;
            value = value.Replace("-", "");
      
            if (len != correct_len && len < correct_len)
            {
                for (int i = 0; i < correct_len - len; i++)
                {
                    value = "0" + value;
                }
            }
            
            return isMinus ? "-" + value : value;
        }



        /// <summary>
        /// Each list is an expression-bodied property, so every read builds a new collection, and
        /// values that depend on current state are re-evaluated each time. The first argument is
        /// shared by every entry in a list.
        /// </summary>
        ObservableCollection<SelectPopupListModel> List_Ranges_A => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("Range A", "Auto"),
            new SelectPopupListModel("Range A", "60.00 A"),
            new SelectPopupListModel("Range A", "600.0 A")
        };

        ObservableCollection<SelectPopupListModel> List_Ranges_uA => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("Range uA", "Auto"),
            new SelectPopupListModel("Range uA", "60.00 uA"),
            new SelectPopupListModel("Range uA", "600.0 uA"),
        };

        /// <summary>
        /// The top voltage range depends on the rotary position at the moment the list is read:
        /// 750.0 V for ACV and 1000 V otherwise.
        /// </summary>
        ObservableCollection<SelectPopupListModel> List_Ranges_V => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("Range Volt", "Auto"),
            new SelectPopupListModel("Range Volt", "6.000 V"),
            new SelectPopupListModel("Range Volt", "60.00 V"),
            new SelectPopupListModel("Range Volt", "600.0 V"),
            new SelectPopupListModel("Range Volt", RotaryState == CLAMPMETER_ROTARY_STATE.ACV? "750.0 V" : "1000 V"),
        };

        ObservableCollection<SelectPopupListModel> List_Ranges_OHM => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("Range OHM", "Auto"),
            new SelectPopupListModel("Range OHM", "600.0 Ω" ),
            new SelectPopupListModel("Range OHM", "6.000 kΩ"),
            new SelectPopupListModel("Range OHM", "60.00 kΩ"),
            new SelectPopupListModel("Range OHM", "600.0 kΩ"),
            new SelectPopupListModel("Range OHM", "6.000 MΩ"),
            new SelectPopupListModel("Range OHM", "60.00 MΩ"),
        };

        ObservableCollection<SelectPopupListModel> List_Ranges_CAP => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("Range CAP", "Auto" ),
            new SelectPopupListModel("Range CAP", "6.000 nF" ),
            new SelectPopupListModel("Range CAP", "60.00 nF" ),
            new SelectPopupListModel("Range CAP", "600.0 nF" ),
            new SelectPopupListModel("Range CAP", "6.000 uF" ),
            new SelectPopupListModel("Range CAP", "60.00 uF" ),
            new SelectPopupListModel("Range CAP", "600.0 uF" ),
            new SelectPopupListModel("Range CAP", "6.000 mF" ),
            new SelectPopupListModel("Range CAP", "60.00 mF" ),
        };

        ObservableCollection<SelectPopupListModel> List_Ranges_HZ => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("Range HZ", "Auto"),
            new SelectPopupListModel("Range HZ", "60.00 Hz" ),
            new SelectPopupListModel("Range HZ", "600.0 Hz" ),
            new SelectPopupListModel("Range HZ", "6.000 kHz" ),
            new SelectPopupListModel("Range HZ", "60.00 kHz" ),
            new SelectPopupListModel("Range HZ", "600.0 kHz" ),
            new SelectPopupListModel("Range HZ", "6.000 MHz" ),
        };

        /// <summary>
        /// Temperature range labels take the current main unit, so the list must be read after the
        /// unit is set.
        /// </summary>
        ObservableCollection<SelectPopupListModel> List_Ranges_TEMP => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("Range TEMP", "Auto"),
            new SelectPopupListModel("Range TEMP", "000.1 " + ClampMeter_Main_Unit),
            new SelectPopupListModel("Range TEMP", "0001 " + ClampMeter_Main_Unit),
        };

        ObservableCollection<SelectPopupListModel> List_REC => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("REC", "MAX"),
            new SelectPopupListModel("REC", "MIN"),
            new SelectPopupListModel("REC", "AVG"),
            new SelectPopupListModel("REC", "OFF"),
        };

        ObservableCollection<SelectPopupListModel> List_WAT => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("FUN WAT", "Active power [ kW ]"),
            new SelectPopupListModel("FUN WAT", "Reactive power [ kVAr ]"),
            new SelectPopupListModel("FUN WAT", "Apparent power [ kVA ]"),
            new SelectPopupListModel("FUN WAT", "DC power [ kW ]"),
        };

        ObservableCollection<SelectPopupListModel> List_OHM => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("FUN OHM", "Ω"),
            new SelectPopupListModel("FUN OHM", "Beep"),
            new SelectPopupListModel("FUN OHM", "Diode")
        };

        ObservableCollection<SelectPopupListModel> List_VOLT => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("FUN VOLT", "DC Volt"),
            new SelectPopupListModel("FUN VOLT", "AC Volt"),
            new SelectPopupListModel("FUN VOLT", "AC Volt Rotate"),
            new SelectPopupListModel("FUN VOLT", "AC Volt Unbalance")
        };

        ObservableCollection<SelectPopupListModel> List_AMP => new ObservableCollection<SelectPopupListModel>
        {
            new SelectPopupListModel("FUN AMP", "DC amp"),
            new SelectPopupListModel("FUN AMP", "AC amp"),
            new SelectPopupListModel("FUN AMP", "AC amp Unbalance"),
        };

        public string CurrentListTitle
        {
            get { return currentListTitle; }
            set { this.AutoSetProperty(ref currentListTitle, value); }
        }

        /// <summary>
        /// A null assignment is ignored, so clearing the selection in the view does nothing. A real
        /// choice is stored, dispatched with its title and value, and then the popup is closed.
        /// </summary>
        public SelectPopupListModel SelectItem
        {
            get { return selectItem; }
            set
            {
                if(value != null)
                {
                    this.AutoSetProperty(ref selectItem, value);
                    Select_Item_Command(value.Title, value.Value1);

                    PopupPageCloseCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// The list shown in the selection popup, normally one of the range or function lists
        /// above, paired with CurrentListTitle.
        /// </summary>
        public ObservableCollection<SelectPopupListModel> CurrentList
        {
            get { return currentList; }
            set { this.AutoSetProperty(ref currentList, value); }
        }

        public RecordGroup Record
        {
            get { return record; }
            set { this.AutoSetProperty(ref record, value); }
        }
    }
}
