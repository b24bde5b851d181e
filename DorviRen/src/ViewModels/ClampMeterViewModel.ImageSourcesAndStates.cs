/*
 * Keeps the clamp meter screen's image paths and mode states in a view model and pushes them to
 * the bound view in batches. Most image path setters and the REL, REC, HOLD, RNG, INRUSH, FUN and
 * rotary state setters store a new value and raise the ImageSource_Changed or States_Changed flag
 * without notifying the view. Update_ImageSource and Update_State later check those flags, reset
 * them, and raise the notifications or derive the titles. Changing RotaryState first clears the
 * image paths, and several state setters write the same ImageSource_ViewState, so the last one
 * changed decides the segment shown. Select_Item_Command turns a chosen popup entry into a REC,
 * function or range command by substring matching, and Check_Function maps a function text to a
 * function state for the current rotary position.
 */
using System;
using GalaSoft.MvvmLight.Command;
using DorviRen.Models.RecordModels;
using DorviRen.Resources.Enums;
using Xamarin.Forms;
using DorviRen.Models;
using System.Linq;

namespace DorviRen.ViewModels
{
    public partial class ClampMeterViewModel : AutoBaseViewModel
    {
        #region " Field "        

        /// <summary>
        /// 변화가 존재하는지 여부
        /// </summary>
        private bool ImageSource_Changed { get; set; }

        #endregion

        #region " Property "

        #region " 이미지 소스 "

        /// <summary>
        /// OBDELIA285 or OBDELIA287
        /// </summary>
        public string ImageSource_Device
        {
            get
            {
                // Any device type other than OBDELIA285_BT gets the OBDELIA287 image, so there is
                // no separate fallback for an unexpected value.
                if (Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA285_BT)
                {
                    return IMAGE_OBDELIA285;
                }
                else
                {
                    return IMAGE_OBDELIA287;
                }
            }
        }




        /// <summary>
        /// LCD
        /// </summary>
        public string ImageSource_LCD
        {
            // This and the following read-only paths return fixed constants and have no setter;
            // Update_ImageSource raises their notifications only while FirstTry is true.
            get
            {
                return IMAGE_LCD;
            }
        }


        /// <summary>
        /// AT
        /// </summary>
        public string ImageSource_AT
        {
            get
            {
                return IMAGE_SEG_AT;
            }
        }


        /// <summary>
        /// Minus - Main
        /// </summary>
        public string ImageSource_Minus_Main
        {
            get
            {
                return IMAGE_Main_MINUS;
            }
        }

        /// <summary>
        /// Minus - Sub
        /// </summary>
        public string ImageSource_Minus_Sub
        {
            get
            {
                return IMAGE_SUB_MINUS;
            }
        }

        /// <summary>
        /// 위험 전압
        /// </summary>
        public string ImageSource_DengerVolt
        {
            get
            {
                return IMAGE_SEG_DENGERVOLT;
            }
        }


        /// <summary>
        /// 로터리 스위치
        /// </summary>
        public string ImageSource_Rotary_Switch
        {
            get
            {
                return IMAGE_ROTARY_SWITCH;
            }
        }

        /// <summary>
        /// REL버튼 붉게 흐려지는 효과
        /// </summary>
        public string ImageSource_RedBlur_Rel
        {
            get
            {
                return IMAGE_BT_REDBLUR_REL;
            }
        }

        /// <summary>
        /// REC버튼 붉게 흐려지는 효과
        /// </summary>
        public string ImageSource_RedBlur_Rec
        {
            get
            {
                return IMAGE_BT_REDBLUR_REC;
            }
        }

        /// <summary>
        /// HOLD버튼 붉게 흐려지는 효과
        /// </summary>
        public string ImageSource_RedBlur_Hold
        {
            get
            {
                return IMAGE_BT_REDBLUR_HOLD;
            }
        }

        /// <summary>
        /// INRUSH버튼 붉게 흐려지는 효과
        /// </summary>
        public string ImageSource_RedBlur_Inrush
        {
            get
            {
                return IMAGE_BT_REDBLUR_INRUSH;
            }
        }

        /// <summary>
        /// RANGE버튼 붉게 흐려지는 효과
        /// </summary>
        public string ImageSource_RedBlur_Range
        {
            get
            {
                return IMAGE_BT_REDBLUR_RANGE;
            }
        }

        /// <summary>
        /// 기능버튼 붉게 흐려지는 효과
        /// </summary>
        public string ImageSource_RedBlur_Fun
        {
            get
            {
                return IMAGE_BT_REDBLUR_FUNTION;
            }
        }

        /// <summary>
        /// 유닛 이미지
        /// </summary>
        public string ImageSource_Unit_Main
        {
            get
            {
                return imageSource_Unit_Main;
            }
            // The setter raises no change notification itself: it only marks ImageSource_Changed
            // when the path differs, and the view receives the new path once Update_ImageSource
            // runs. Assigning the same path leaves the flag as it was.
            set
            {
                if(imageSource_Unit_Main != value)
                {
                    ImageSource_Changed = true;
                    imageSource_Unit_Main = value;                    
                }
            }
        }

        /// <summary>
        /// Main2, Main3, Main4, Sub and Sub2 follow the same deferred pattern as
        /// ImageSource_Unit_Main: a differing value sets ImageSource_Changed and the notification
        /// waits for Update_ImageSource.
        /// </summary>
        public string ImageSource_Unit_Main2
        {
            get
            {
                return imageSource_Unit_Main2;
            }
            set
            {
                if (imageSource_Unit_Main2 != value)
                {
                    ImageSource_Changed = true;
                    imageSource_Unit_Main2 = value;
                }
            }
        }
        public string ImageSource_Unit_Main3
        {
            get
            {
                return imageSource_Unit_Main3;
            }
            set
            {
                if (imageSource_Unit_Main3 != value)
                {
                    ImageSource_Changed = true;
                    imageSource_Unit_Main3 = value;
                }
            }
        }

        public string ImageSource_Unit_Main4
        {
            get
            {
                return imageSource_Unit_Main4;
            }
            set
            {
                if (imageSource_Unit_Main4 != value)
                {
                    ImageSource_Changed = true;
                    imageSource_Unit_Main4 = value;
                }
            }
        }

        public string ImageSource_Unit_Sub
        {
            get
            {
                return imageSource_Unit_Sub;
            }
            set
            {
                if (imageSource_Unit_Sub != value)
                {
                    ImageSource_Changed = true;
                    imageSource_Unit_Sub = value;
                }
            }
        }

        public string ImageSource_Unit_Sub2
        {
            get
            {
                return imageSource_Unit_Sub2;
            }
            set
            {
                if (imageSource_Unit_Sub2 != value)
                {
                    ImageSource_Changed = true;
                    imageSource_Unit_Sub2 = value;
                }
            }
        }



        /// <summary>
        /// 상태
        /// </summary>
        public string ImageSource_State
        {
            get
            {
                return imageSource_State;
            }
            // Same deferred pattern; the view only sees the new state image after the next
            // Update_ImageSource.
            set
            {
                if (imageSource_State != value)
                {
                    ImageSource_Changed = true;
                    imageSource_State = value;                    
                }
            }
        }
        /// <summary>
        /// 상태 이미지 (세그먼트 표시)
        /// </summary>
        public string ImageSource_ViewState
        {
            get
            {
                return imageSource_ViewState;
            }
            // The REL, REC, HOLD, INRUSH and FUN setters all write this one path, so whichever of
            // them changed last decides the segment image shown.
            set
            {
                if (imageSource_ViewState != value)
                {
                    ImageSource_Changed = true;
                    imageSource_ViewState = value;                    
                }
            }
        }

        /// <summary>
        /// 기능
        /// </summary>
        public string ImageSource_Function
        {
            get
            {
                return imageSource_Funtion;
            }
            // The flag is set after the field here, unlike the other setters; the order has no
            // effect because neither step notifies the view.
            set
            {
                if (imageSource_Funtion != value)
                {
                    imageSource_Funtion = value;
                    ImageSource_Changed = true;                    
                }
            }
        }


        /// <summary>
        /// Unlike the other changing paths, this one goes through AutoSetProperty, does not set
        /// ImageSource_Changed, and is not among the names Update_ImageSource raises.
        /// </summary>
        public string ImageSource_Blur
        {
            get
            {
                return imageSource_Blur;
            }
            set
            {
                AutoSetProperty(ref imageSource_Blur, value);
            }
        }
        #endregion

        /// <summary>
        /// 이미지 소스 클리어
        /// </summary>
        /// <returns></returns>
        public bool Clear_ImageSource()
        {
            // The flag is set up front so the next Update_ImageSource pushes the cleared paths
            // even when every setter below sees an already empty value and skips setting the flag.
            ImageSource_Changed = true;

            ImageSource_Unit_Main = "";
            ImageSource_Unit_Main2 = "";
            ImageSource_Unit_Main3 = "";
            ImageSource_Unit_Main4 = "";
            ImageSource_Unit_Sub = "";
            ImageSource_Unit_Sub2 = "";
            ImageSource_ViewState = "";
            ImageSource_Function = "";

            ImageSource_State = "";
            ImageSource_Blur = "";

            // The result is always true, so it cannot tell a caller whether any path actually
            // changed.
            return true;
        }

        /// <summary>
        /// 값 갱신
        /// </summary>
        public void Update_ImageSource()
        {        
            //변화 없으면 리턴            
            if(FirstTry != true && ImageSource_Changed == false)
            {
                // Nothing is raised when no path changed since the last call, unless FirstTry
                // forces a full push.
                return;
            }

            // The flag is cleared before the notifications go out, so a path changed by a handler
            // during them marks a new change for the next call instead of being lost.
            ImageSource_Changed = false;

            // FirstTry is read but not reset here, so the constant paths are raised again on every
            // call that passes the early return while it stays true.
            if (FirstTry)
            {
                this.RaisePropertyChanged("ImageSource_Device");
                this.RaisePropertyChanged("ImageSource_LCD");
                this.RaisePropertyChanged("ImageSource_AT");
                this.RaisePropertyChanged("ImageSource_Minus_Main");
                this.RaisePropertyChanged("ImageSource_Minus_Sub");
                this.RaisePropertyChanged("ImageSource_DengerVolt");
                this.RaisePropertyChanged("ImageSource_Rotary_Switch");
                this.RaisePropertyChanged("ImageSource_RedBlur_Rel");
                this.RaisePropertyChanged("ImageSource_RedBlur_Rec");
                this.RaisePropertyChanged("ImageSource_RedBlur_Hold");
                this.RaisePropertyChanged("ImageSource_RedBlur_Inrush");
                this.RaisePropertyChanged("ImageSource_RedBlur_Range");
                this.RaisePropertyChanged("ImageSource_RedBlur_Fun");
            }

            // Rotary_Rotation is raised only after a RotaryState change, and Rotary_Changed is
            // consumed here so the next call does not raise it again.
            if(Rotary_Changed)
            {
                this.RaisePropertyChanged("Rotary_Rotation");
                Rotary_Changed = false;
            }

            // All changing paths are raised together whether or not each one changed, because
            // ImageSource_Changed records only that something changed, not which path.
            this.RaisePropertyChanged("ImageSource_Unit_Main");
            this.RaisePropertyChanged("ImageSource_Unit_Main2");
            this.RaisePropertyChanged("ImageSource_Unit_Main3");
            this.RaisePropertyChanged("ImageSource_Unit_Main4");
            this.RaisePropertyChanged("ImageSource_Unit_Sub");
            this.RaisePropertyChanged("ImageSource_Unit_Sub2");
            
            this.RaisePropertyChanged("ImageSource_Function");
            this.RaisePropertyChanged("ImageSource_ViewState");
            this.RaisePropertyChanged("ImageSource_State");
        }

        /// <summary>
        /// 상태 변화 여부
        /// </summary>
        private bool States_Changed { get; set; }

        /// <summary>
        /// Set by RotaryState when the rotary position changes and cleared by Update_ImageSource
        /// after it raises Rotary_Rotation.
        /// </summary>
        private bool Rotary_Changed { get; set; }

        /// <summary>
        /// REL 상태
        /// </summary>
        public CLAMP_METER_REL_STATE States_REL
        {
            get { return states_REL; }
            set
            {
                // Equal values are ignored. ON shows the REL segment and any other value blanks
                // ImageSource_ViewState, so turning REL off also clears a segment that REC, HOLD,
                // INRUSH or FUN left there.
                if (states_REL != value)
                {                    
                    states_REL = value;
                    States_Changed = true;

                    ImageSource_ViewState = (value == CLAMP_METER_REL_STATE.ON) ? IMAGE_SEG_REL : "";
                }
            }
        }
        
        /// <summary>
        /// REC 상태
        /// </summary>
        public CLAMP_METER_REC_STATE States_REC
        {
            get { return states_REC; }
            set
            {
                if (states_REC != value)
                {
                   
                    states_REC = value;
                    States_Changed = true;

                    // The switch reads the state just stored. ON and MAX both show the MAX
                    // segment; a value outside these cases leaves ImageSource_ViewState as it was.
                    switch (States_REC)
                    {
                        case CLAMP_METER_REC_STATE.ON:
                            ImageSource_ViewState = IMAGE_SEG_REC_MAX;
                            value = CLAMP_METER_REC_STATE.MAX;
                            break;
                        case CLAMP_METER_REC_STATE.MAX:
                            ImageSource_ViewState = IMAGE_SEG_REC_MAX;
                            break;
                        case CLAMP_METER_REC_STATE.MIN:
                            ImageSource_ViewState = IMAGE_SEG_REC_MIN;
                            break;
                        case CLAMP_METER_REC_STATE.AVG:
                            ImageSource_ViewState = IMAGE_SEG_REC_AVG;
                            break;                        
                        case CLAMP_METER_REC_STATE.OFF:
                            ImageSource_ViewState = "";
                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Hold 상태
        /// </summary>
        public CLAMP_METER_HOLD_STATE States_HOLD
        {
            get { return states_HOLD; }
            set
            {
                if (states_HOLD != value)
                {
                    states_HOLD = value;

                    // ON shows the HOLD segment and any other value blanks the shared segment
                    // path; this setter writes the path before States_Changed, which has no effect
                    // since neither notifies the view.
                    ImageSource_ViewState = (value == CLAMP_METER_HOLD_STATE.ON) ? IMAGE_SEG_HOLD : "";
                    States_Changed = true;
                }
            }
        }
        
        /// <summary>
        /// 레인지
        /// </summary>
        public CLAMP_METER_RNG_STATE States_RNG
        {
            get { return states_RNG; }
            set
            {
                if (states_RNG != value)
                {
                    states_RNG = value;
                    States_Changed = true;
                    // A new range resets Set_Range to NONE.
                    Set_Range = CLAMP_METER_RNG_STATE.NONE;
                }

                // This line runs on every assignment, even an unchanged one, so setting the same
                // range still re-evaluates the AT indicator; AUTO shows it and any other range
                // hides it.
                IsVisible_AT = value == CLAMP_METER_RNG_STATE.AUTO;
            }
        }

        /// <summary>
        /// 인러쉬
        /// </summary>
        public CLAMP_METER_INRUSH_STATE States_INRUSH
        {
            get { return states_INRUSH; }
            set
            {
                if (states_INRUSH != value)
                {
                    states_INRUSH = value;                    

                    // ON shows the INRUSH segment and any other value blanks the shared segment
                    // path.
                    ImageSource_ViewState = (value == CLAMP_METER_INRUSH_STATE.ON) ? IMAGE_SEG_INRUSH : "";
                    States_Changed = true;
                }
            }
        }

        /// <summary>
        /// 기능 상태
        /// </summary>
        public CLAMP_METER_FUN_STATE States_FUN
        {
            get { return states_FUN; }
            set
            {
                if (states_FUN != value)
                {
                    // The block is queued to the main thread, so it can run after states_FUN and
                    // States_Changed below are updated; it uses the captured value and reads
                    // RotaryState at the time it runs, not at assignment.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // At the voltage positions the record values are cleared and a new record
                        // is started whose layout matches the selected function.
                        if (RotaryState == CLAMPMETER_ROTARY_STATE.ACV || RotaryState == CLAMPMETER_ROTARY_STATE.DCV)
                        {
                            Record.ValueClear(true);

                            //불평형, 회전인경우
                            if (value == CLAMP_METER_FUN_STATE.ACV_ROT || value == CLAMP_METER_FUN_STATE.ACV_UBV)
                            {
                                // Rotation and unbalance switch the REC button source, hide AT and
                                // disable REL, HOLD and RANGE, then record one ACV column; ACV_ROT
                                // shows the rotate segment and ACV_UBV the unbalance segment.
                                LiveRECSource = "bt_test";
                                ImageSource_ViewState = (value == CLAMP_METER_FUN_STATE.ACV_ROT) ? IMAGE_SEG_ROTATE : IMAGE_SEG_UNBALANCE;
                                IsVisible_AT = false;                                
                                Enable_REL = false;
                                Enable_HOLD = false;
                                Enable_RANGE = false;
                                Record.NEW_RECORD("ACV", "ACV");
                                Record.Start(true);
                            }
                            else
                            {
                                // Any other function restores the REC button source and re-enables
                                // those controls; the DCV position calls NEW_RECORD with DCV
                                // names, and ACV adds an ACV Hz name.
                                LiveRECSource = "bt_rec";
                                ImageSource_ViewState = "";
                                Enable_REL = true;
                                Enable_HOLD = true;
                                Enable_RANGE = true;
                                IsVisible_AT = true;

                                if (RotaryState == CLAMPMETER_ROTARY_STATE.DCV)
                                {
                                    Record.NEW_RECORD("DCV", "DCV");
                                }
                                else
                                {
                                    Record.NEW_RECORD("ACV", "ACV", "ACV Hz");
                                }

                                Record.Start(true);
                            }
                        }
                        else if (RotaryState == CLAMPMETER_ROTARY_STATE.ACA || RotaryState == CLAMPMETER_ROTARY_STATE.DCA)
                        {
                            // At the current positions the record values are cleared the same way
                            // before the function is applied.
                            Record.ValueClear(true);

                            if (value == CLAMP_METER_FUN_STATE.ACA_UBA)
                            {
                                // Unbalance also disables INRUSH, beyond what the voltage
                                // unbalance case disables.
                                LiveRECSource = "bt_test";
                                ImageSource_ViewState = IMAGE_SEG_UNBALANCE;
                                IsVisible_AT = false;
                                
                                Enable_REL = false;
                                Enable_HOLD = false;
                                Enable_RANGE = false;
                                Enable_INRUSH = false;
                                Record.NEW_RECORD("ACA", "ACA");
                                Record.Start(true);
                            }
                            else
                            {
                                LiveRECSource = "bt_rec";
                                ImageSource_ViewState = "";
                                Enable_REL = true;
                                Enable_HOLD = true;
                                Enable_RANGE = true;
                                
                                // INRUSH is enabled only for the plain ACA function, so DCA or
                                // ACA_HZ leave it disabled.
                                if(value == CLAMP_METER_FUN_STATE.ACA)
                                {
                                    Enable_INRUSH = true;
                                }
                                else
                                {
                                    Enable_INRUSH = false;
                                }

                                IsVisible_AT = true;

                                // The ACA position records an extra ACA Hz name; DCA records only
                                // DCA.
                                if(RotaryState == CLAMPMETER_ROTARY_STATE.ACA)
                                {
                                    Record.NEW_RECORD("ACA", "ACA", "ACA Hz");
                                }
                                else
                                {
                                    Record.NEW_RECORD("DCA", "DCA");
                                }
                                
                                Record.Start(true);
                            }
                        }
                        else if (RotaryState == CLAMPMETER_ROTARY_STATE.TEMP)
                        {
                            if (Record != null)
                            {
                                Record.ValueClear(true);
                            }

                            // The temperature position enables every control except INRUSH and
                            // always starts a new Temp record.
                            Enable_REC = true;
                            Enable_REL = true;
                            Enable_HOLD = true;
                            Enable_FUN = true;
                            Enable_INRUSH = false;
                            Enable_RANGE = true;
                            Record.NEW_RECORD("Temp", "Temp");                            
                            Record.Start(true);
                        }
                        else
                        {
                            // Positions other than voltage, current and temperature only restore
                            // the REC button source and leave the record untouched.
                            LiveRECSource = "bt_rec";
                        }
                    });

                    states_FUN = value;
                    States_Changed = true;
                }
            }
        }

        /// <summary>
        /// 로터리 값 상태
        /// </summary>
        public CLAMPMETER_ROTARY_STATE RotaryState
        {
            get
            {
                return rotaryState;
            }
            set
            {
                if (rotaryState != value)
                {
                    // Image paths are cleared before the new position is stored, which also sets
                    // ImageSource_Changed, so the next Update_ImageSource pushes empty paths until
                    // new ones are set.
                    Clear_ImageSource();

                    rotaryState = value;
                    States_Changed = true;
                    Rotary_Changed = true;

                    // Rotary_Rotation_Get is called after rotaryState is assigned, so it computes
                    // from the new position.
                    Rotary_Rotation = Rotary_Rotation_Get();                    
                }
            }
        }

        /// <summary>
        /// AT 가능 여부 확인
        /// </summary>
        /// <returns></returns>
        private bool Check_AT()
        {
            // AT is shown only when REC is off, REL and INRUSH are off, the position is neither
            // DIODE nor BEEP, the function is neither voltage unbalance nor rotation, and the
            // range is AUTO. HOLD is not checked, so HOLD on with AUTO range still shows it. The
            // result is always true.
            if (States_REC != CLAMP_METER_REC_STATE.OFF || States_REL == CLAMP_METER_REL_STATE.ON ||
                States_INRUSH == CLAMP_METER_INRUSH_STATE.ON ||
                RotaryState == CLAMPMETER_ROTARY_STATE.DIODE || RotaryState == CLAMPMETER_ROTARY_STATE.BEEP ||
                States_FUN == CLAMP_METER_FUN_STATE.ACV_UBV || States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT ||
                States_RNG != CLAMP_METER_RNG_STATE.AUTO)
            {
                IsVisible_AT = false;
            }
            else
            {
                IsVisible_AT = true;
            }

            return true;
        }

        public string MainTitle
        {
            get
            {
                // Derived from RotaryState on each read; RotaryState's setter raises no
                // notification for this name.
                return RotaryState.Description();
            }
        }

        /// <summary>
        /// 상태 갱신
        /// </summary>
        public void Update_State()
        {
            //변화 없으면 리턴            
            if (States_Changed == false)
            {
                return;
            }

            // The flag is reset first, and the checks below read the current states rather than
            // which one changed.
            States_Changed = false;

            // REL, INRUSH and HOLD are applied in this order, each moving the current SubTitle
            // into Sub2Title before replacing it, so the last active one wins. For example, with
            // REL and HOLD on and SubTitle empty: REL gives Sub2Title empty and SubTitle REL, then
            // HOLD gives Sub2Title REL and SubTitle Hold. With none on, both titles keep their
            // earlier values.
            if (States_REL == CLAMP_METER_REL_STATE.ON)
            {
                // A null SubTitle also becomes an empty Sub2Title.
                if (!string.IsNullOrEmpty(SubTitle))
                {
                    Sub2Title = SubTitle;
                }
                else
                {
                    Sub2Title = "";
                }

                SubTitle = "REL";
                
                
            }

            
            if (States_INRUSH == CLAMP_METER_INRUSH_STATE.ON)
            {
                if (!string.IsNullOrEmpty(SubTitle))
                {
                    Sub2Title = SubTitle;
                }
                else
                {
                    Sub2Title = "";
                }

                SubTitle = "Inrush";               
            }

            if (States_HOLD == CLAMP_METER_HOLD_STATE.ON)
            {
                if (!string.IsNullOrEmpty(SubTitle))
                {
                    Sub2Title = SubTitle;
                }
                else
                {
                    Sub2Title = "";
                }

                SubTitle = "Hold";
               
            }

            // On the 285 at the ACA position the function overrides the title set above: plain ACA
            // empties SubTitle and ACA_HZ shows ACA Hz, while Sub2Title keeps whatever the checks
            // above set.
            if(Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA285_BT && RotaryState == CLAMPMETER_ROTARY_STATE.ACA)
            {
                if(States_FUN == CLAMP_METER_FUN_STATE.ACA)
                {
                    SubTitle = "";
                }
                else if(States_FUN == CLAMP_METER_FUN_STATE.ACA_HZ)
                {
                    SubTitle = "ACA Hz";
                }  
            }

            // Only these two visibility names are raised here; the titles are assigned through
            // their own properties.
            this.RaisePropertyChanged("IsVisible_REC");            
            this.RaisePropertyChanged("IsVisible_INRUSH");            
        }

        /// <summary>
        /// 상태 모두 초기화
        /// </summary>
        public void Clear_State()
        {
            // Each setter acts only on a changed value, except States_RNG, which always shows AT
            // for AUTO. Several of them write ImageSource_ViewState, so the final segment comes
            // from the last changed setter in this order, and setting FUN to NONE also queues the
            // main-thread record work when the function was different.
            States_REL = CLAMP_METER_REL_STATE.OFF; //REL상태
            States_FUN = CLAMP_METER_FUN_STATE.NONE; //기능상태
            States_REC = CLAMP_METER_REC_STATE.OFF; //REC상태
            States_HOLD = CLAMP_METER_HOLD_STATE.OFF; //HOLD상태
            States_RNG = CLAMP_METER_RNG_STATE.AUTO; //레인지상태
            States_INRUSH = CLAMP_METER_INRUSH_STATE.OFF; //인러쉬상태
        }
        #endregion

        /// <summary>
        /// 선택된 값으로 동작
        /// </summary>
        /// <param name="title"></param>
        /// <param name="value"></param>
        public void Select_Item_Command(string title, string value)
        {
            var currList = CurrentList; //popup 닫히면 초기화되므로 임시 저장

            // Title checks are case-sensitive substring tests in the order REC, FUN, Range, so a
            // title matching more than one goes to the first, and a title matching none does
            // nothing. Under REC, a value with none of MAX, MIN or AVG turns recording off.
            if (title.Contains("REC"))
            {
                if (value.Contains("MAX"))
                {
                    RECCommand.Execute(CLAMP_METER_REC_STATE.MAX);
                }
                else if(value.Contains("MIN"))
                {
                    RECCommand.Execute(CLAMP_METER_REC_STATE.MIN);
                }
                else if(value.Contains("AVG"))
                {
                    RECCommand.Execute(CLAMP_METER_REC_STATE.AVG);
                }
                else
                {
                    RECCommand.Execute(CLAMP_METER_REC_STATE.OFF);
                }
            }
            else if(title.Contains("FUN"))
            {
                #region " 기능 설정 "

                // NONE stays if the title names no known group, and FUNCTIONCommand is still
                // executed with it.
                CLAMP_METER_FUN_STATE state = CLAMP_METER_FUN_STATE.NONE;

                if (title.Contains("WAT")) //파워
                {
                    // Any value that is not one of the three AC power labels is treated as DC kW.
                    if (value.Contains("Active power [ kW ]"))
                    {
                        state = CLAMP_METER_FUN_STATE.AC_KW;
                    }
                    else if (value.Contains("Reactive power [ kVAr ]"))
                    {
                        state = CLAMP_METER_FUN_STATE.AC_KVAR;
                    }
                    else if (value.Contains("Apparent power [ kVA ]"))
                    {
                        state = CLAMP_METER_FUN_STATE.AC_KVA;
                    }
                    else
                    {
                        state = CLAMP_METER_FUN_STATE.DC_KW;
                    }
                }
                else if (title.Contains("OHM")) //옴계열
                {
                    // Values containing neither the OHM symbol nor Beep map to DIODE.
                    if (value.Contains(OHM))
                    {
                        state = CLAMP_METER_FUN_STATE.OHM;
                    }
                    else if (value.Contains("Beep"))
                    {
                        state = CLAMP_METER_FUN_STATE.BEEP;
                    }
                    else
                    {
                        state = CLAMP_METER_FUN_STATE.DIODE;
                    }
                }
                else if (title.Contains("VOLT"))
                {
                    // DC V, Unbalance and Rotate are tested first, and any other value falls back
                    // to ACV.
                    if (value.Contains("DC V"))
                    {
                        state = CLAMP_METER_FUN_STATE.DCV;
                    }
                    else if (value.Contains("Unbalance"))
                    {
                        state = CLAMP_METER_FUN_STATE.ACV_UBV;
                    }
                    else if (value.Contains("Rotate"))
                    {
                        state = CLAMP_METER_FUN_STATE.ACV_ROT;
                    }
                    else
                    {
                        state = CLAMP_METER_FUN_STATE.ACV;
                    }
                }
                else if (title.Contains("AMP"))
                {
                    // Any value that is neither DC amp nor Unbalance falls back to ACA.
                    if (value.Contains("DC amp"))
                    {
                        state = CLAMP_METER_FUN_STATE.DCA;
                    }
                    else if (value.Contains("Unbalance"))
                    {
                        state = CLAMP_METER_FUN_STATE.ACA_UBA;
                    }
                    else
                    {
                        state = CLAMP_METER_FUN_STATE.ACA;
                    }
                }

                FUNCTIONCommand.Execute(state);

                #endregion
            }
            else if(title.Contains("Range"))
            {
                // NONE here means no range command is sent.
                CLAMP_METER_RNG_STATE state = CLAMP_METER_RNG_STATE.NONE;

                // Auto is tested first, so it wins over any numeric label in the same value.
                if (value.Contains("Auto"))
                {
                    state = CLAMP_METER_RNG_STATE.AUTO;
                }
                else if ((title.Contains("A") && !title.Contains("CAP")) || title.Contains("TEMP")) //전류  또는 온도
                {
                    // This branch catches any title with an uppercase A that is not a capacitance
                    // title, or a TEMP title, and it is tested before the Volt, OHM and HZ
                    // branches. For example 600.0 maps to N_1 and 60.00 to N_0; a value matching
                    // neither leaves NONE.
                    if (value.Contains("60.00") || value.Contains("000.1"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_0;
                    }
                    else if (value.Contains("600.0") || value.Contains("0001"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_1;
                    }
                }
                else if (title.Contains("Volt")) //전압
                {
                    // Voltage labels start at N_1, not N_0, and 750.0 V and 1000 V share N_4.
                    if (value.Contains("6.000 V"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_1;
                    }
                    else if (value.Contains("60.00 V"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_2;
                    }
                    else if (value.Contains("600.0 V"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_3;
                    }
                    else if (value.Contains("750.0 V") || value.Contains("1000 V"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_4;
                    }
                }
                else if (title.Contains("OHM")) //옴
                {
                    // Each resistance label must include the OHM symbol, so a label written with a
                    // different symbol matches no range.
                    if (value.Contains("600.0 " + OHM))
                    {
                        state = CLAMP_METER_RNG_STATE.N_0;
                    }
                    else if (value.Contains("6.000 k" + OHM))
                    {
                        state = CLAMP_METER_RNG_STATE.N_1;
                    }
                    else if (value.Contains("60.00 k" + OHM))
                    {
                        state = CLAMP_METER_RNG_STATE.N_2;
                    }
                    else if (value.Contains("600.0 k" + OHM))
                    {
                        state = CLAMP_METER_RNG_STATE.N_3;
                    }
                    else if (value.Contains("6.000 M" + OHM))
                    {
                        state = CLAMP_METER_RNG_STATE.N_4;
                    }
                    else if (value.Contains("60.00 M" + OHM))
                    {
                        state = CLAMP_METER_RNG_STATE.N_5;
                    }
                }
                else if (title.Contains("CAP")) //정전용량
                {
                    // The eight capacitance labels map in rising order to N_0 through N_7.
                    if (value.Contains("6.000 nF"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_0;
                    }
                    else if (value.Contains("60.00 nF"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_1;
                    }
                    else if (value.Contains("600.0 nF"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_2;
                    }
                    else if (value.Contains("6.000 uF"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_3;
                    }
                    else if (value.Contains("60.00 uF"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_4;
                    }
                    else if (value.Contains("600.0 uF"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_5;
                    }
                    else if (value.Contains("6.000 mF"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_6;
                    }
                    else if (value.Contains("60.00 mF"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_7;
                    }
                }
                else if (title.Contains("HZ")) //주파수
                {
                    // The six frequency labels map in rising order to N_0 through N_5.
                    if (value.Contains("60.00 Hz"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_0;
                    }
                    else if (value.Contains("600.0 Hz"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_1;
                    }
                    else if (value.Contains("6.000 kHz"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_2;
                    }
                    else if (value.Contains("60.00 kHz"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_3;
                    }
                    else if (value.Contains("600.0 kHz"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_4;
                    }
                    else if (value.Contains("6.000 MHz"))
                    {
                        state = CLAMP_METER_RNG_STATE.N_5;
                    }
                }


                if (state != CLAMP_METER_RNG_STATE.NONE)
                {
                    RANGECommand.Execute(state);
                }
            }
        }


        /// <summary>
        /// 유효한 펑션인지 체크 (정상이면 적용된 펑션 리턴, 아니면 None 리턴)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public CLAMP_METER_FUN_STATE Check_Function(string value)
        {
            // isOn is taken before upper-casing, so only an exact upper-case ON prefix counts; OFF
            // or any other text acts as the not-on choice in the 285 branches.
            bool isOn = value.StartsWith("ON"); 
            bool isOff = value.StartsWith("OFF");

            // Upper-casing makes the Contains tests below case-insensitive; for example dcv
            // becomes DCV and matches the DCV test.
            value = value.ToUpper();

            var state = CLAMP_METER_FUN_STATE.NONE;

            if(RotaryState == CLAMPMETER_ROTARY_STATE.AC_KW || RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVA ||
                RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVAr || RotaryState == CLAMPMETER_ROTARY_STATE.DC_KW)
            {
                // DCW, ACW and VAR are tested in that order and anything else becomes AC_KVA, so a
                // power text never yields NONE.
                state = value.Contains("DCW") ? CLAMP_METER_FUN_STATE.DC_KW : 
                   value.Contains("ACW") ? CLAMP_METER_FUN_STATE.AC_KW :
                   value.Contains("VAR") ? CLAMP_METER_FUN_STATE.AC_KVAR : CLAMP_METER_FUN_STATE.AC_KVA;
            }
            else if(RotaryState == CLAMPMETER_ROTARY_STATE.DCV || RotaryState == CLAMPMETER_ROTARY_STATE.ACV)
            {
                //285
                if (Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA285_BT)
                {
                    // The 285 has only an on/off choice here: ON means ACV and anything else DCV.
                    state = isOn ? CLAMP_METER_FUN_STATE.ACV : CLAMP_METER_FUN_STATE.DCV;
                }
                else //287
                {
                    // ACV is tested first, so a text containing both ACV and UBV gives ACV; text
                    // with none of ACV, DCV or UBV falls back to ACV_ROT.
                    state = value.Contains("ACV") ? CLAMP_METER_FUN_STATE.ACV :
                                value.Contains("DCV") ? CLAMP_METER_FUN_STATE.DCV :
                                value.Contains("UBV") ? CLAMP_METER_FUN_STATE.ACV_UBV : CLAMP_METER_FUN_STATE.ACV_ROT;
                }
            }
            else if(RotaryState == CLAMPMETER_ROTARY_STATE.TEMP)
            {
                // ON gives TEMP_C and anything else TEMP_F, for either device type.
                state = isOn ? CLAMP_METER_FUN_STATE.TEMP_C : CLAMP_METER_FUN_STATE.TEMP_F;
            }
            else if(RotaryState == CLAMPMETER_ROTARY_STATE.OHM || RotaryState == CLAMPMETER_ROTARY_STATE.BEEP ||
                        RotaryState == CLAMPMETER_ROTARY_STATE.DIODE)
            {
                //285
                if (Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA285_BT)
                {
                    // ON gives BEEP and anything else OHM; DIODE cannot be chosen on the 285.
                    state = isOn ? CLAMP_METER_FUN_STATE.BEEP : CLAMP_METER_FUN_STATE.OHM;
                }
                else //다이오드 | 비프
                {
                    // OHM is tested before DIO, and text with neither falls back to BEEP.
                    state = value.Contains("OHM") ? CLAMP_METER_FUN_STATE.OHM : 
                                value.Contains("DIO") ? CLAMP_METER_FUN_STATE.DIODE : CLAMP_METER_FUN_STATE.BEEP;
                }
            }
            else if(RotaryState == CLAMPMETER_ROTARY_STATE.ACA || RotaryState == CLAMPMETER_ROTARY_STATE.DCA)
            {
                //285
                if (Device_Type == CLAMPMETER_DEVICE_TYPE.OBDELIA285_BT)
                {
                    // ON gives ACA and anything else ACA_HZ.
                    state = isOn ? CLAMP_METER_FUN_STATE.ACA : CLAMP_METER_FUN_STATE.ACA_HZ;
                }
                else //287
                {
                    // Text with neither ACA nor DCA falls back to ACA_UBA.
                    state = value.Contains("ACA") ? CLAMP_METER_FUN_STATE.ACA :
                                value.Contains("DCA") ? CLAMP_METER_FUN_STATE.DCA : CLAMP_METER_FUN_STATE.ACA_UBA;
                }
            }
                

            // NONE is returned only when RotaryState is none of the listed positions; within a
            // listed position some function is always chosen, whatever the text says.
            return state;
        }
    }
}
