/*
 * Keeps the live state of a Bluetooth LE clamp meter (rotary position,
 * REL/REC/HOLD/range/INRUSH/function modes, layout and the image resource names for the simulated
 * LCD) and turns its text output into bindable readings. Incoming text fragments go through
 * DataPatternCheck, which buffers them in CheckValues until a CRLF arrives and hands back one
 * complete line. Check_RotaryAndUnit reads that line's leading keyword to set RotaryState and
 * sometimes States_FUN, then Check_Unit picks main and sub units and returns only the numbers.
 * Check_Value clears every reading and routes a line to a helper chosen by the same state fields,
 * so those fields must be current before it runs. Update_Value then raises change notifications
 * for all reading names, appends a graph record point when a graph series exists, and awaits
 * RefreshPage.
 */
#region Using Directives

using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using DorviRen.Models;
using DorviRen.Models.RecordModels;
using DorviRen.Navigation;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;

#endregion

namespace DorviRen.ViewModels
{
    public partial class ClampMeterViewModel : AutoBaseViewModel
    {
        #region Member Variables

        /// <summary>
        /// Liveclampmeter page.
        /// </summary>
        public ClampmeterPage liveClampmeterPage = null;
        /// <summary>
        /// Liveclampmeter device page.
        /// </summary>
        public ClampmeterDevicePage liveClampmeterDevicePage = null;
        /// <summary>
        /// Tabbed pages.
        /// </summary>
        public TabbedPage tabbedPages = null;
        /// <summary>
        /// Flag indicating whether the device is connected and ready for use.
        /// </summary>
        private bool bConnectedAndReady;

        /// <summary>
        /// Navigation service for managing page navigation.
        /// </summary>
        INavigationServiceOBDELIA _navigationService;

        /// <summary>
        /// Adapter for managing Bluetooth LE connections and operations.
        /// </summary>
        private readonly IBluetoothLE _bluetoothLe;

        /// <summary>
        /// Interface for displaying user dialogs.
        /// </summary>
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// The device associated with this ViewModel.
        /// </summary>
        private DeviceListItemModel _selectedDevice;

        /// <summary>
        /// Progress dialog for indicating ongoing operations.
        /// </summary>
        private IProgressDialog progressDialog;

        /// <summary>
        /// Specifies whether the progress cursor should be hidden after the page refreshes.
        /// </summary>
        private bool _bHideProgressCursorAfterPageRefresh;

        /// <summary>
        /// Timer for refreshing the page at specified intervals.
        /// </summary>
        System.Threading.Timer pageRefreshTimer = null;

        /// <summary>
        /// Timer for periodically checking if the device is disconnected.
        /// </summary>
        System.Threading.Timer checkForDisconnectTimer = null;

        /// <summary>
        /// Constant representing a clear value.
        /// </summary>
        const string valueClear = "----";

        /// <summary>
        /// Key identifying the reading for the clamp meter.
        /// </summary>
        const string readingKey = "clampReading";

        /// <summary>
        /// Constant representing the Ohm unit value.
        /// </summary>
        private const string OHM = "Ω";

        /// <summary>
        /// Constant representing the OL value.
        /// </summary>
        private const string OL = "OL";

        /// <summary>
        /// Constant representing the OPEN value.
        /// </summary>
        private const string OPEN = "OPEN";

        //Test Code
        /// <summary>
        /// Flag indicating whether the testing mode is enabled.
        /// </summary>
        private const bool testKey = false;

        #region Image source constants

        //Button blur image
        /// <summary>
        /// Image source for blur images of the button.
        /// </summary>
        public const string IMAGE_BT_BLUR_FUNCTION = "clampmeter_bt_function_blur";
        /// <summary>
        /// These six blur image names are public, unlike the red-blur and segment names below, so
        /// code outside this class can refer to them by name.
        /// </summary>
        public const string IMAGE_BT_BLUR_HOLD = "clampmeter_bt_hold_blur";
        public const string IMAGE_BT_BLUR_INRUSH = "clampmeter_bt_inrush_blur";
        public const string IMAGE_BT_BLUR_RANGE = "clampmeter_bt_range_blur";
        public const string IMAGE_BT_BLUR_REC = "clampmeter_bt_rec_blur";
        public const string IMAGE_BT_BLUR_REL = "clampmeter_bt_rel_blur";

        //Button red blur image
        /// <summary>
        /// Image source for red blur images of the buttons.
        /// </summary>
        //Function
        private const string IMAGE_BT_REDBLUR_FUNTION = "clampmeter_bt_function_redblur";
        //Hold
        private const string IMAGE_BT_REDBLUR_HOLD = "clampmeter_bt_hold_redblur";
        //Inrush
        private const string IMAGE_BT_REDBLUR_INRUSH = "clampmeter_bt_inrush_redblur";
        //Range
        private const string IMAGE_BT_REDBLUR_RANGE = "clampmeter_bt_range_redblur";
        //Rec
        private const string IMAGE_BT_REDBLUR_REC = "clampmeter_bt_rec_redblur";
        //Rel
        private const string IMAGE_BT_REDBLUR_REL = "clampmeter_bt_rel_redblur";

        //Clampmeter device image
        //OBDELIA 285
        /// <summary>
        /// Image source for clampmeter device images.
        /// </summary>
        private const string IMAGE_OBDELIA285 = "clampmeter_obdelia285_device";
        //OBDELIA 287
        private const string IMAGE_OBDELIA287 = "clampmeter_obdelia287_device";

        //OBDELIA LCD image
        /// <summary>
        /// Image source for the OBDELIA LCD.
        /// </summary>
        private const string IMAGE_LCD = "clampmeter_lcd";

        //OBDELIA rotary switch button
        /// <summary>
        /// Image source for the OBDELIA rotary switch button.
        /// </summary>
        private const string IMAGE_ROTARY_SWITCH = "clampmeter_rotary_switch";

        //Device minus image
        //Minus main value
        /// <summary>
        /// Image source for device minus images.
        /// </summary>
        private const string IMAGE_Main_MINUS = "clampmeter_minus_main";

        //Minus sub value
        private const string IMAGE_SUB_MINUS = "clampmeter_minus_sub";

        //Segment image
        //AT
        /// <summary>
        /// Image source for segment images.
        /// </summary>
        private const string IMAGE_SEG_AT = "clampmeter_seg_at";

        //Denger volt
        private const string IMAGE_SEG_DENGERVOLT = "clampmeter_seg_dangervolt";

        //AC
        private const string IMAGE_SEG_AC = "clampmeter_seg_ac";

        //DC
        private const string IMAGE_SEG_DC = "clampmeter_seg_dc";

        //Segment Diode
        private const string IMAGE_SEG_DIODE = "clampmeter_seg_diode";

        //Segment Beep
        private const string IMAGE_SEG_BEEP = "clampmeter_seg_beep";

        //Segment Rec MAX
        private const string IMAGE_SEG_REC_MAX = "clampmeter_seg_rec_max";

        //Segment Rec Min
        private const string IMAGE_SEG_REC_MIN = "clampmeter_seg_rec_min";

        //Segment Rec AVG
        private const string IMAGE_SEG_REC_AVG = "clampmeter_seg_rec_avg";

        //Segment Rel
        private const string IMAGE_SEG_REL = "clampmeter_seg_rel";

        //Segment Hold
        private const string IMAGE_SEG_HOLD = "clampmeter_seg_hold";

        //Segment Inrush
        private const string IMAGE_SEG_INRUSH = "clampmeter_seg_inrush";

        //Segment LPF
        private const string IMAGE_SEG_LPF = "clampmeter_seg_lpf";

        //Segment PF
        private const string IMAGE_SEG_PF = "clampmeter_seg_pf";

        //Segment ZERO.
        private const string IMAGE_SEG_ZERO = "clampmeter_seg_zero";

        //Segment Rotate
        private const string IMAGE_SEG_ROTATE = "clampmeter_seg_rotate";

        //Segment UNBALANCE
        private const string IMAGE_SEG_UNBALANCE = "clampmeter_seg_unbalance";

        //Segment Battery
        private const string IMAGE_SEG_BATTERY = "clampmeter_seg_battery";

        //Unit image
        //Main unit V
        /// <summary>
        /// Image source for unit images.
        /// </summary>
        private const string IMAGE_MAIN_UNIT_V = "clampmeter_unit_main_v";

        //Main unit F
        private const string IMAGE_MAIN_UNIT_F = "clampmeter_unit_main_f";

        //Main unit HZ
        private const string IMAGE_MAIN_UNIT_HZ = "clampmeter_unit_main_hz";

        //Main unit kW
        private const string IMAGE_MAIN_UNIT_KW = "clampmeter_unit_main_kw";

        //Main unit kWh
        private const string IMAGE_MAIN_UNIT_KWH = "clampmeter_unit_main_kwh";

        //Main unit ohm
        private const string IMAGE_MAIN_UNIT_OHM = "clampmeter_unit_main_ohm";

        //Main unit degC
        private const string IMAGE_MAIN_UNIT_DEGC = "clampmeter_unit_main_degc";

        //Main unit degF
        private const string IMAGE_MAIN_UNIT_DEGF = "clampmeter_unit_main_degf";

        //Main unit %
        private const string IMAGE_MAIN_UNIT_PERSENT = "clampmeter_unit_main_persent";

        //Main unit k
        private const string IMAGE_MAIN_UNIT_K = "clampmeter_unit_main_k";

        //Main unit m
        private const string IMAGE_MAIN_UNIT_M = "clampmeter_unit_main_m";

        //Main unit u
        private const string IMAGE_MAIN_UNIT_U = "clampmeter_unit_main_u";

        //Main unit n
        private const string IMAGE_MAIN_UNIT_NANO = "clampmeter_unit_main_nano";

        //Main unit M
        private const string IMAGE_MAIN_UNIT_MEGA = "clampmeter_unit_main_mega";

        //Main unit A
        private const string IMAGE_MAIN_UNIT_A = "clampmeter_unit_main_a";

        //Main unit R
        private const string IMAGE_MAIN_UNIT_R = "clampmeter_unit_main_r";

        //Sub unit k
        private const string IMAGE_SUB_UNIT_K = "clampmeter_unit_sub_k";

        //Sub unit HZ
        private const string IMAGE_SUB_UNIT_HZ = "clampmeter_unit_sub_hz";

        //Sub unit %
        private const string IMAGE_SUB_UNIT_PERSENT = "clampmeter_unit_sub_persent";

        #endregion

        #region Main Grid Menber Variables

        /// <summary>
        /// Indicates whether the main value is long.
        /// </summary>
        bool isLongMainValue = false;

        /// <summary>
        /// Indicates whether the main value is short.
        /// </summary>
        bool isShortMainValue = false;

        /// <summary>
        /// Record data.
        /// </summary>
        private RecordGroup record;

        #endregion

        #region Records Page Member Variables

        /// <summary>
        /// Popup list items.
        /// </summary>
        private ObservableCollection<SelectPopupListModel> currentList;

        /// <summary>
        /// 단일 선택되었을 때
        /// </summary>
        private SelectPopupListModel selectItem;

        #endregion

        /// <summary>
        /// Title for RecordPopup list.
        /// </summary>
        private string currentListTitle;

        #region Rotary State

        //Rotary switch state
        private CLAMPMETER_ROTARY_STATE rotaryState;

        //Rel state.
        private CLAMP_METER_REL_STATE states_REL = CLAMP_METER_REL_STATE.OFF;

        //Function state
        private CLAMP_METER_FUN_STATE states_FUN = CLAMP_METER_FUN_STATE.NONE;

        //Rec state.
        private CLAMP_METER_REC_STATE states_REC = CLAMP_METER_REC_STATE.OFF;

        //Hold state.
        private CLAMP_METER_HOLD_STATE states_HOLD = CLAMP_METER_HOLD_STATE.OFF;

        //Rng state.
        private CLAMP_METER_RNG_STATE states_RNG = CLAMP_METER_RNG_STATE.AUTO;

        //Inrush state.
        private CLAMP_METER_INRUSH_STATE states_INRUSH = CLAMP_METER_INRUSH_STATE.OFF;

        //Font for display page
        private int font_DevicePage_Main = 60;

        /// <summary>
        /// Sub-reading font size for the device page; unlike the main page font below, it is the
        /// same on every platform.
        /// </summary>
        private int font_DevicePage_Sub = 20;

        /// <summary>
        /// Negative spacing pulls the LCD digits closer together: -10 on iOS, -1.7 elsewhere.
        /// Update_Value writes these same values to the spacing properties on every update, so a
        /// different value set elsewhere lasts only until the next reading.
        /// </summary>
        private double font_DevicePage_Main_Spacing = Device.RuntimePlatform.Equals("iOS") ? -10 : -1.7;

        private double font_DevicePage_Sub_Spacing = Device.RuntimePlatform.Equals("iOS") ? -8 : -1.7;

        //Font for obdelia page
        private int font_Page_Main = Device.RuntimePlatform.Equals("iOS") ? 40 : 36;

        /// <summary>
        /// Sub-reading font size for the page, fixed at 20 on every platform, while the page main
        /// font is 40 on iOS and 36 elsewhere.
        /// </summary>
        private int font_Page_Sub = 20;

        /// <summary>
        /// The page spacing is -7 on iOS for both main and sub text, milder than the device page's
        /// -10 and -8, and -1.7 elsewhere, as on the device page.
        /// </summary>
        private double font_Page_Main_Spacing = Device.RuntimePlatform.Equals("iOS") ? -7 : -1.7;

        private double font_Page_Sub_Spacing = Device.RuntimePlatform.Equals("iOS") ? -7 : -1.7;

        string _subValueViewTitle;
        string _mainValueViewTitle;

        /// <summary>
        /// Layout LCD
        /// </summary>
        private Rectangle layoutBounds_Display_LCD;

        /// <summary>
        /// Layout Button
        /// </summary>
        private Rectangle layoutBounds_Display_Button;

        /// <summary>
        /// Layout RotarySwicth
        /// </summary>
        private Rectangle layoutBounds_RotarySwicth;

        //Button colors
        private Color buttonColor_Rec;
        private Color buttonColor_Rel;
        private Color buttonColor_Hold;
        private Color buttonColor_Range;
        private Color buttonColor_Function;
        private Color buttonColor_Inrush;

        #endregion

        #endregion

        #region Bluetooth & Clampmeter Properties

        #region Bluetooth Interface

        /// <summary>
        /// Services and characteristics of the connected meter; the setters are private, so only
        /// this class assigns them.
        /// </summary>
        public IList<IService> Services { get; private set; }
        public IService Service { get; private set; }
        public IService BatteryService { get; private set; }
        public IService DeviceService { get; private set; }
        public IService FactoryService { get; private set; }
        public ICharacteristic FactoryCharacteristic { get; private set; }
        public ICharacteristic readingCharacteristic { get; private set; }
        public ICharacteristic batteryCharacteristic { get; private set; }
        public ICharacteristic serialnumberCharacteristic { get; private set; }
        public ICharacteristic firmwareversionCharacteristic { get; private set; }
        public ICharacteristic hardwareversionCharacteristic { get; private set; }

        #endregion

        #region Clampmeter Interface

        /// <summary>
        /// Clampmeter type.
        /// </summary>
        public CLAMPMETER_DEVICE_TYPE Device_Type { get; set; }

        /// <summary>
        /// Clampmeter name.
        /// </summary>
        public string Title
        {
            // Returns an empty string instead of null when no device is selected, so a bound title
            // never receives null.
            get
            {
                if (_selectedDevice != null)
                {
                    return _selectedDevice.sName;
                }
                return "";
            }
        }

        #endregion

        #region Update

        private bool _bReadingsUpdated { get; set; }

        #endregion

        #region Tab Multipager

        /// <summary>
        /// 탭 페이지 선택 색상
        /// </summary>
        public Color clrTabbedPageSelectedTabColor => Device.RuntimePlatform == "iOS" ? Color.Black : Color.White;

        /// <summary>
        /// 탭 페이지 세그멘트 컨트롤 선택 텍스트 색상
        /// </summary>
        public Color clrSegmentedControlSelectedTextColor => Device.RuntimePlatform == "iOS" ? Color.Black : Color.White;

        #endregion

        #region Color

        /// <summary>
        /// Eight-digit hex is read as #AARRGGBB: alpha 0x80 makes the red and white overlays about
        /// half transparent, and Void_Color has zero alpha, so it is fully transparent.
        /// </summary>
        public static Color RedBlur_Color => Color.FromHex("#80FF0000");
        public static Color Blur_Color => Color.FromHex("#80FFFFFF");
        public static Color Void_Color => Color.FromHex("#00000000");
        /// <summary>
        /// Unlike the three static colors, this one is an instance property and fully opaque, since
        /// a six-digit hex has no alpha part.
        /// </summary>
        public Color BT_Function_Color => Color.FromHex("#ACB3AA");

        #endregion

        #region Display Grid Properties

        /// <summary>
        /// The flag picks the layout of the main reading. For true, the reading starts at row 0,
        /// spans three rows and uses the page main font. For false, it sits alone in row 2 and
        /// takes the current sub font. Font_Data_Main receives a copy of that font value, so a
        /// later change to Font_Data_Sub does not follow it.
        /// </summary>
        public bool IsLongMainValue
        {
            get => isLongMainValue;
            set
            {
                if (value)
                {
                    MainRowSpan = 3;
                    MainRow = 0;
                    Font_Data_Main = Font_Page_Main;
                }
                else
                {
                    MainRowSpan = 1;
                    MainRow = 2;
                    Font_Data_Main = Font_Data_Sub;
                }

                // Keeps IsShortMainValue the inverse of IsLongMainValue; the whole setter body
                // runs even when the new value equals the old one.
                IsShortMainValue = !value;
                // The flag is stored last, so row, span and font already hold their new values
                // when IsLongMainValue is updated.
                this.AutoSetProperty(ref isLongMainValue, value, nameof(IsLongMainValue));
            }
        }
        /// <summary>
        /// Normally written only through the IsLongMainValue setter; setting it directly changes
        /// neither the row, the span nor the font.
        /// </summary>
        public bool IsShortMainValue
        {
            get => isShortMainValue;
            set
            {
                this.AutoSetProperty(ref isShortMainValue, value, nameof(IsShortMainValue));
            }
        }

        /// <summary>
        /// Grid position of the main reading, written by IsLongMainValue: row 0 with span 3 for a
        /// long value, row 2 with span 1 otherwise.
        /// </summary>
        public int MainRowSpan
        {
            get => mainRowSpan;
            set
            {
                this.AutoSetProperty(ref mainRowSpan, value, nameof(MainRowSpan));
            }
        }

        public int MainRow
        {
            get => mainRow;
            set
            {
                this.AutoSetProperty(ref mainRow, value, nameof(MainRow));
            }
        }

        /// <summary>
        /// Holds an image resource name as a string, like the IMAGE_ constants above.
        /// </summary>
        public string LiveINRUSHSource
        {
            get => liveINRUSHSource;
            set
            {
                this.AutoSetProperty(ref liveINRUSHSource, value, nameof(LiveINRUSHSource));
            }
        }

        public string LiveRECSource
        {
            get => liveRECSource;
            set
            {
                this.AutoSetProperty(ref liveRECSource, value, nameof(LiveRECSource));
            }
        }

        /// <summary>
        /// Written by IsLongMainValue with either Font_Page_Main or the current Font_Data_Sub.
        /// </summary>
        public int Font_Data_Main
        {
            get => font_Data_Main;
            set
            {
                this.AutoSetProperty(ref font_Data_Main, value, nameof(Font_Data_Main));
            }
        }

        public int Font_Data_Sub
        {
            get => font_Data_Sub;
            set
            {
                this.AutoSetProperty(ref font_Data_Sub, value, nameof(Font_Data_Sub));
            }
        }

        public int Font_Data_Record
        {
            get => font_Data_Record;
            set
            {
                this.AutoSetProperty(ref font_Data_Record, value, nameof(Font_Data_Record));
            }
        }
        #endregion

        #region UB Check

        /// <summary>
        /// 초기 진입 여부
        /// </summary>
        public bool FirstTry { get; set; } = true;

        /// <summary>
        /// Check UB/ROT is Progressing
        /// </summary>
        public bool IsUB_ROTProgressing { get; set; } = false;

        /// <summary>
        /// Check UB/ROT changed
        /// </summary>
        public bool IsUB_ROTCheck
        {
            // True for any of ACA_UBA, ACV_UBV and ACV_ROT; Check_Value and Check_Unit test the
            // same three states inline.
            get
            {
                return States_FUN == CLAMP_METER_FUN_STATE.ACA_UBA || States_FUN == CLAMP_METER_FUN_STATE.ACV_UBV || States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT;
            }
        }
        /// <summary>
        /// Same as IsUB_ROTCheck without ACA_UBA, so only the two ACV_ states count.
        /// </summary>
        public bool IsUBV_ROTCheck
        {
            get
            {
                return States_FUN == CLAMP_METER_FUN_STATE.ACV_UBV || States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT;
            }
        }
        #endregion

        #region Property for Life cycle method

        /// <summary>
        /// Evaluated on each read, so the padding always follows the current platform.
        /// </summary>
        public Thickness paddingMainGrid => Device.RuntimePlatform == "iOS" ? AppResources.TPIiOSMainGridPadding() : AppResources.OBDELIAAndroidMainGridPadding();

        #endregion

        #region Reading & Unit Member Variables

        /// <summary>
        /// The minus sign is a separate text derived from its visibility flag: "-" when visible,
        /// empty otherwise.
        /// </summary>
        public string ClampMeter_Minus_Main_Reading => IsVisible_Minus_Main ? "-" : "";
        public string ClampMeter_Minus_Sub_Reading => IsVisible_Minus_Sub ? "-" : "";
        /// <summary>
        /// These getters only expose backing strings and raise nothing themselves; the view sees
        /// new text only when Update_Value raises PropertyChanged for each name.
        /// </summary>
        public string ClampMeter_Main_Unit => sClampMeter_Main_Unit;
        public string ClampMeter_Sub_Unit => sClampMeter_Sub_Unit;
        public string ClampMeter_Seg_Main_Reading => sClampMeter_Seg_Main_Reading;
        public string ClampMeter_Seg_Sub_Reading => sClampMeter_Seg_Sub_Reading;
        public string ClampMeter_Main_Reading => sClampMeter_Main_Reading;
        public string ClampMeter_Sub_Reading => sClampMeter_Sub_Reading;
        public string ClampMeter_Rel_Reading => sClampMeter_Rel_Reading;
        public string ClampMeter_REC_MAX_Reading => sClampMeter_REC_MAX_Reading;
        public string ClampMeter_REC_MIN_Reading => sClampMeter_REC_MIN_Reading;
        public string ClampMeter_REC_AVG_Reading => sClampMeter_REC_AVG_Reading;
        public string ClampMeter_INRUSH_Reading => sClampMeter_INRUSH_Reading;
        public string ClampMeter_HOLD_Reading => sClampMeter_HOLD_Reading;

        #endregion

        #region Display Grid Member Vairables

        //Visible property

        //Is visible AT
        private bool isVisible_AT;

        //Is visible minus main reading
        private bool isVisible_Minus_Main;

        //Is visible minus sub reading
        private bool isVisible_Minus_Sub;

        //Is visible denger vlt
        private bool isVisible_DengerVolt;

        //Is visible sub value view
        private bool isVisible_SubValueView;

        //Is enable rel button
        private bool enable_REL;

        //Is enable rec button
        private bool enable_REC;

        //Is enable hold button
        private bool enable_HOLD;

        //Is enable inrush button
        private bool enable_INRUSH;

        //Is enable range button
        private bool enable_RANGE;

        //Is enable function button
        private bool enable_FUN;

        //Is visible red blur rel
        private bool isVisible_RedBlur_Rel;

        //Is visible red blur rec
        private bool isVisible_RedBlur_Rec;

        //Is visible red blur hold
        private bool isVisible_RedBlur_Hold;

        //Is visible red blur inrush
        private bool isVisible_RedBlur_Inrush;

        //Is visible red blur range
        private bool isVisible_RedBlur_Range;

        //Is visible red blur function
        private bool isVisible_RedBlur_Function;

        #endregion

        #endregion

        #region Reading Clamp Meter Value

        /// <summary>
        /// Clear values.
        /// </summary>
        /// <returns></returns>
        public bool Clear_Value()
        {
            // Segment texts and the sub reading clear to empty. The main reading and the REL, REC,
            // INRUSH and HOLD readings reset to the "----" placeholder, so the display shows
            // dashes rather than a stale number.
            sClampMeter_Seg_Main_Reading = "";
            sClampMeter_Seg_Sub_Reading = "";

            sClampMeter_Main_Reading = valueClear;
            sClampMeter_Sub_Reading = "";

            sClampMeter_Rel_Reading = valueClear;
            sClampMeter_REC_MAX_Reading = valueClear;
            sClampMeter_REC_MIN_Reading = valueClear;
            sClampMeter_REC_AVG_Reading = valueClear;
            sClampMeter_INRUSH_Reading = valueClear;
            sClampMeter_HOLD_Reading = valueClear;
            //Clear double value.
            ClampMeter_Main_DReading = double.NaN;
            // NaN marks "no numeric value". NaN is unequal to every value, itself included, so
            // code that reads these must test with double.IsNaN rather than ==.
            ClampMeter_Sub_DReading = double.NaN;
            ClampMeter_Rel_DReading = double.NaN;
            ClampMeter_REC_MAX_DReading = double.NaN;
            ClampMeter_REC_MIN_DReading = double.NaN;
            ClampMeter_REC_AVG_DReading = double.NaN;
            ClampMeter_INRUSH_DReading = double.NaN;
            ClampMeter_HOLD_DReading = double.NaN;

            // The result is always true; Check_Value calls this and ignores it.
            return true;
        }

        /// <summary>
        /// Plain auto-property with no notification of its own; Update_Value raises "Data_" by its
        /// string name.
        /// </summary>
        public string Data_
        {
            get; set;
        }

        /// <summary>
        /// Update value method.
        /// </summary>
        public async void Update_Value()
        {
            //Update spacing
            Font_DevicePage_Main_Spacing = (Device.RuntimePlatform).Equals("iOS") ? -10 : -1.7;
            // Re-applies the same platform spacing values as the field initializers on every
            // update.
            Font_DevicePage_Sub_Spacing = (Device.RuntimePlatform).Equals("iOS") ? -8 : -1.7;

            Font_Page_Main_Spacing = (Device.RuntimePlatform).Equals("iOS") ? -7 : -1.7;
            Font_Page_Sub_Spacing = (Device.RuntimePlatform).Equals("iOS") ? -7 : -1.7;

            //Update seg reading
            RaisePropertyChanged("Data_");
            // The main and sub reading names are raised before the sub unit is adjusted below;
            // ClampMeter_Sub_Unit is raised only after that adjustment.
            RaisePropertyChanged(nameof(ClampMeter_Seg_Main_Reading));

            //Update main reading
            RaisePropertyChanged(nameof(ClampMeter_Main_Reading));
            // Raising the minus-sign name makes bindings re-read IsVisible_Minus_Main through the
            // computed getter.
            RaisePropertyChanged(nameof(ClampMeter_Minus_Main_Reading));
            RaisePropertyChanged(nameof(ClampMeter_Main_Unit));

            //Update sub reading
            RaisePropertyChanged(nameof(ClampMeter_Seg_Sub_Reading));
            RaisePropertyChanged(nameof(ClampMeter_Sub_Reading));
            RaisePropertyChanged(nameof(ClampMeter_Minus_Sub_Reading));

            // In the four power positions (AC_KW, DC_KW, AC_KVA, AC_KVAr) the sub reading shows no
            // unit, so the unit is blanked before its notification goes out. Check_Unit blanks it
            // for the same four states.
            if ((RotaryState == CLAMPMETER_ROTARY_STATE.AC_KW) ||
                       (RotaryState == CLAMPMETER_ROTARY_STATE.DC_KW) ||
                       (RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVA) ||
                       (RotaryState == CLAMPMETER_ROTARY_STATE.AC_KVAr))
            {
                sClampMeter_Sub_Unit = "";
            }

            RaisePropertyChanged(nameof(ClampMeter_Sub_Unit));


            //Update rest reading.
            RaisePropertyChanged(nameof(ClampMeter_Rel_Reading));
            // These are raised on every update, so after Clear_Value they show "----" unless a
            // Check_ helper filled them in again.
            RaisePropertyChanged(nameof(ClampMeter_REC_MAX_Reading));
            RaisePropertyChanged(nameof(ClampMeter_REC_MIN_Reading));
            RaisePropertyChanged(nameof(ClampMeter_REC_AVG_Reading));
            RaisePropertyChanged(nameof(ClampMeter_INRUSH_Reading));
            RaisePropertyChanged(nameof(ClampMeter_HOLD_Reading));

            //Record Data
            if (Record != null)
            {
                // Each level is checked in turn, and a point is appended only when a graph exists
                // with at least one series.
                if (Record.GraphModel != null)
                {
                    if (Record.GraphModel.Graph.Series.Count > 0)
                    {
                        // Record receives the display strings, which can be placeholders such as
                        // "----", not the double readings; the constant 10 is passed as the third
                        // argument, and ChartResize follows each appended point.
                        Record.Record(ClampMeter_Main_Reading, ClampMeter_Main_Unit, 10, ClampMeter_Sub_Reading, ClampMeter_Sub_Unit);
                        Record.GraphModel.ChartResize();
                    }
                }
            }

            // Because the method is async void, no caller can await it, and an exception from
            // RefreshPage does not reach the caller.
            await RefreshPage();
        }
        #endregion

        #region Parse

        /// <summary>
        /// Buffer shared across DataPatternCheck calls. It starts as null, and appending to null in
        /// C# gives just the appended string, so the first fragment needs no special case.
        /// </summary>
        private string CheckValues { get; set; }

        /// <summary>
        /// Returns the first complete CRLF-terminated line, trimmed, and writes it back through
        /// value; it returns null while no terminator has arrived. Example: "DCV 1.2" returns null;
        /// then "3 V\r\nAC" makes the buffer "DCV 1.23 V\r\nAC", returns "DCV 1.23 V" and keeps
        /// "AC" for the next call.
        /// </summary>
        private string DataPatternCheck(ref string value)
        {
            // While CurrentCmd is not NONE, a fragment containing that command's description text
            // is dropped: it is not added to the buffer and null is returned.
            if (CurrentCmd != ClampMeter_Command.NONE)
                if (!string.IsNullOrEmpty(value)) if (value.Contains(CurrentCmd.Description())) return null;
            CheckValues += value;
            // Covers a first call whose fragment is null or empty, when the buffer is still empty.
            if (string.IsNullOrEmpty(CheckValues)) return null;
            if (!CheckValues.Contains("\r\n")) return null;
            var result = CheckValues.Replace("\r\n", "^").Split('^');
            // Everything after the first terminator stays buffered, further full lines included.
            CheckValues = CheckValues.Substring(CheckValues.IndexOf("\r\n") + 2);
            // Only one line comes back per call. If the buffer holds several complete lines, each
            // later call, even with an empty fragment, returns the next one.
            value = result[0].Trim();

            return value;
        }

        /// <summary>
        /// Resets all readings, then routes the line by its shape and the meter's modes. A line
        /// without a space is a single main value and is tried as an inrush value first. Otherwise
        /// the ACV_ROT, ACV_UBV and ACA_UBA function states come before REL or HOLD, and those come
        /// before REC. With none of them active, the first two tokens are the main and sub values.
        /// The result is always true, whatever the helpers report.
        /// </summary>
        public bool Check_Value(DateTime time, string value)
        {
            //Clear value.
            Clear_Value();

            if (!value.Contains(" "))
            {
                // Check_Minus_MainValue runs only when Check_Inrush_Value returns false for the
                // line.
                if (!Check_Inrush_Value(time, value))
                    Check_Minus_MainValue(value);
                return true;
            }

            // Splits on every single space; two spaces in a row give an empty token between them.
            string[] valueSet = value.Split(' ');

            if ((States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT) ||
                (States_FUN == CLAMP_METER_FUN_STATE.ACV_UBV) ||
                (States_FUN == CLAMP_METER_FUN_STATE.ACA_UBA))
            {
                Check_UB_ROT_Value(time, valueSet);
            }
            else if ((States_REL == CLAMP_METER_REL_STATE.ON) || (States_HOLD == CLAMP_METER_HOLD_STATE.ON))
            {
                if (Check_REL_HOLD_Value(time, valueSet))
                {
                    //Normal Value.
                }
                else
                {
                    //Nothing.
                }
            }
            else if (States_REC != CLAMP_METER_REC_STATE.OFF)
            {
                if (Check_REC_Value(time, valueSet))
                {
                    //Record values.
                }
                else
                {
                    //Nothing.
                }
            }
            else
            {
                // At least two tokens exist here because value contains a space, though the second
                // may be empty, as in "1.23 " → ["1.23", ""]. The sub token is parsed only when
                // the main token succeeds.
                if (Check_Minus_MainValue(valueSet[0]))
                    Check_Minus_SubValue(valueSet[1]);
            }
            return true;
        }

        /// <summary>
        /// Reads the leading keyword to set RotaryState, and for TEMP, uA and AC current also
        /// States_FUN, then strips the keyword and one separator and passes the rest to Check_Unit.
        /// Order matters: ACV is tested before the AC branch because "ACV" also starts with "AC".
        /// An unknown keyword, or a bare keyword with nothing after it, ends in null.
        /// </summary>
        private string Check_RotaryAndUnit(string value)
        {
            string _value = value;
            // Empty input returns null at once, without touching RotaryState.
            if (string.IsNullOrEmpty(value)) return null;

            try
            {
                if (value.StartsWith("VOLT"))
                {
                    // Removes the keyword plus one separator when more text follows: "VOLT 1.2 V"
                    // has 10 characters, so 4+1=5 are removed and "1.2 V" is left. A bare "VOLT"
                    // becomes "", which Check_Unit turns into null. VOLT maps to the same DCV
                    // state as "DCV".
                    var length = "VOLT".Length + (value.Length == "VOLT".Length ? 0 : 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.DCV;
                }
                else if (value.StartsWith("DCV"))
                {
                    var length = "DCV".Length + (value.Length == "DCV".Length ? 0 : 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.DCV;
                }
                else if (value.StartsWith("ACV"))
                {
                    var length = "ACV".Length + (value.Length == "ACV".Length ? 0 : 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.ACV;
                }
                else if (value.StartsWith("OHM"))
                {
                    var length = "OHM".Length + (value.Length == "OHM".Length ? 0 : 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.OHM;
                }
                else if (value.StartsWith("BEEP") || value.StartsWith("BEP"))
                {
                    // Both spellings are needed because "BEEP" does not start with "BEP". The
                    // ternary computes the strip length for whichever one matched, for example 4
                    // characters for "BEP 0.5 Ω".
                    var length = value.StartsWith("BEEP") ? (value.Length == "BEEP".Length ? "BEEP".Length : "BEEP".Length + 1) : (value.Length == "BEP".Length ? "BEP".Length : "BEP".Length + 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.BEEP;
                }
                else if (value.StartsWith("DIO"))
                {
                    var length = "DIO".Length + (value.Length == "DIO".Length ? 0 : 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.DIODE;
                }
                else if (value.StartsWith("CAP"))
                {
                    var length = "CAP".Length + (value.Length == "CAP".Length ? 0 : 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.CAP;
                }

                else if (value.StartsWith("HZ"))
                {
                    var length = "HZ".Length + (value.Length == "HZ".Length ? 0 : 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.HZ;
                }
                else if (value.StartsWith("TEMP"))
                {
                    var length = "TEMP".Length + (value.Length == "TEMP".Length ? 0 : 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.TEMP;

                    //Check degc or degf
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Remaining text containing DEGC in any case selects TEMP_DEGC, and any
                        // other non-empty text selects TEMP_DEGF. With nothing after TEMP,
                        // States_FUN keeps its previous value.
                        States_FUN = value.ToUpper().Contains("DEGC") ? CLAMP_METER_FUN_STATE.TEMP_DEGC : CLAMP_METER_FUN_STATE.TEMP_DEGF;
                    }
                }
                else if (value.StartsWith("uA"))
                {
                    var length = "uA".Length + (value.Length == "uA".Length ? 0 : 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.uA;
                    // Resetting to NONE also takes later Check_Value calls out of the
                    // ACV_ROT/ACV_UBV/ACA_UBA branch.
                    States_FUN = CLAMP_METER_FUN_STATE.NONE;
                }
                else if (value.StartsWith("ACA") || value.StartsWith("AC"))
                {
                    var lengthAca = "ACA".Length;
                    var lengthAc = "AC".Length;

                    // "ACA 5.0 A" removes 4 characters and "AC 5.0 A" removes 3; ACA is tested
                    // first because every ACA line also starts with AC.
                    var length = value.StartsWith("ACA") ? (value.Length == lengthAca ? lengthAca : lengthAca + 1) : (value.Length == lengthAc ? lengthAc : lengthAc + 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.ACA;

                    //Check HZ
                    if (!string.IsNullOrEmpty(value))
                        if (Device_Type != CLAMPMETER_DEVICE_TYPE.OBDELIA287 && value.ToUpper().Contains("HZ"))
                        {
                            // Only models other than OBDELIA287 switch to ACA_HZ when the
                            // remainder mentions HZ in any case. Otherwise States_FUN is not
                            // touched here, so an earlier ACA_HZ stays in place.
                            States_FUN = CLAMP_METER_FUN_STATE.ACA_HZ;
                        }

                }
                else if (value.StartsWith("DCA"))
                {
                    var length = "DCA".Length + (value.Length == "DCA".Length ? 0 : 1);
                    value = value.Substring(length);
                    RotaryState = CLAMPMETER_ROTARY_STATE.DCA;
                }
                else if (value.StartsWith("WAT"))
                {
                    var length = "WAT".Length + (value.Length == "WAT".Length ? 0 : 1);
                    value = value.Substring(length);

                    // kVAr is checked inside the kVA test because "kVAr" contains "kVA". For kW, a
                    // remainder with exactly two space-separated tokens gives AC_KW and any other
                    // count gives DC_KW. A kW remainder without a space, or a WAT line with
                    // neither unit, leaves RotaryState unchanged.
                    if (value.Contains("kVA"))
                        RotaryState = value.Contains("kVAr") ? CLAMPMETER_ROTARY_STATE.AC_KVAr : CLAMPMETER_ROTARY_STATE.AC_KVA;
                    else if (value.Contains("kW"))
                    {
                        if (value.Contains(" "))
                        {
                            string[] rotaryValue = value.Split(' ');
                            if (rotaryValue != null)
                                RotaryState = rotaryValue.Length == 2 ? CLAMPMETER_ROTARY_STATE.AC_KW : CLAMPMETER_ROTARY_STATE.DC_KW;
                        }
                    }
                }
                else
                {
                    // An unrecognized keyword sets value to null, which makes Check_Unit return
                    // null.
                    value = null;
                }
            }
            catch (Exception ex)
            {
                var message = String.Format("1046 Error\nError : {0}\nValue : {1}\nOrigianl Value : {2}\nCmd : {3}", ex.Message, value, _value, WriteCommand);
            }

            // Reached after a normal strip or after a caught exception; in the second case value
            // holds whatever the branch had made of it before the exception.
            return Check_Unit(value);
        }

        /// <summary>
        /// Check unit
        /// </summary>
        /// <param name="value">value string</param>
        /// <returns></returns>
        private string Check_Unit(string value)
        {
            // Splits "number unit [sub-number sub-unit]" on spaces, sets the main and sub unit
            // strings and returns only the numbers for the value parsers. It returns null for
            // empty input, for input without a space, or when an exception occurs. In ACA_UBA,
            // ACV_UBV and ACV_ROT it returns the input unchanged.
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (value.Contains(" "))
                    {
                        string[] valueSet = value.Split(' ');
                        if (valueSet != null)
                        {
                            // Token 1 always exists because value contains a space, but it can be
                            // empty.
                            string _MainValue_Unit = valueSet[1];

                            string sSubValue = valueSet.Length == 4 ? valueSet[3] : null;
                            // Four tokens: "1.2 V 50 Hz" gives sub unit "Hz" and result "1.2 50".
                            // Three tokens: "1.2 V 50" gives "1.2 50". Five tokens keep everything
                            // but token 1. Two tokens, or six or more, keep only token 0.
                            string _result = string.IsNullOrEmpty(sSubValue) ? (valueSet.Length == 3 ? valueSet[0] + " " + valueSet[2] : (valueSet.Length == 5 ? valueSet[0] + " " + valueSet[2] + " " + valueSet[3] + " " + valueSet[4] : valueSet[0])) : valueSet[0] + " " + valueSet[2];

                            // Under HOLD with a sub unit present, the roles swap: token 3 becomes
                            // the main unit and token 1 the sub unit. Without a sub unit,
                            // Check_Sub_Unit(null) is still called, but its result is discarded,
                            // so sClampMeter_Sub_Unit keeps its earlier text.
                            if (States_HOLD == CLAMP_METER_HOLD_STATE.ON)
                            {
                                if (string.IsNullOrEmpty(sSubValue))
                                {
                                    sClampMeter_Main_Unit = Check_Main_Unit(_MainValue_Unit);
                                    Check_Sub_Unit(null);
                                }
                                else
                                {
                                    sClampMeter_Main_Unit = Check_Main_Unit(sSubValue);
                                    sClampMeter_Sub_Unit = Check_Sub_Unit(_MainValue_Unit);
                                }
                            }
                            else
                            {
                                sClampMeter_Main_Unit = Check_Main_Unit(_MainValue_Unit);
                                sClampMeter_Sub_Unit = Check_Sub_Unit(sSubValue);
                            }

                            // Position-specific overrides applied after the general unit
                            // assignment. In HZ with HOLD, REC and REL all off, the sub unit is
                            // forced to "%" along with its image. The four power positions blank
                            // the sub unit, and the remaining listed cases change nothing.
                            switch (RotaryState)
                            {
                                case CLAMPMETER_ROTARY_STATE.HZ:
                                    if ((States_HOLD == CLAMP_METER_HOLD_STATE.OFF) && (States_REC == CLAMP_METER_REC_STATE.OFF) &&
                                        (States_REL == CLAMP_METER_REL_STATE.OFF))
                                    {
                                        sClampMeter_Sub_Unit = "%";
                                        ImageSource_Unit_Sub = IMAGE_SUB_UNIT_PERSENT;
                                    }
                                    else
                                    {
                                        //Nothing.
                                    }
                                    break;
                                case CLAMPMETER_ROTARY_STATE.DC_KW:
                                    sClampMeter_Sub_Unit = "";
                                    break;
                                case CLAMPMETER_ROTARY_STATE.AC_KW:
                                    sClampMeter_Sub_Unit = "";
                                    break;
                                case CLAMPMETER_ROTARY_STATE.AC_KVA:
                                    sClampMeter_Sub_Unit = "";
                                    break;
                                case CLAMPMETER_ROTARY_STATE.AC_KVAr:
                                    sClampMeter_Sub_Unit = "";
                                    break;
                                case CLAMPMETER_ROTARY_STATE.DCA:

                                    break;
                                case CLAMPMETER_ROTARY_STATE.ACA:

                                    break;
                                case CLAMPMETER_ROTARY_STATE.ACA_UB:

                                    break;
                                case CLAMPMETER_ROTARY_STATE.uA:

                                    break;
                                case CLAMPMETER_ROTARY_STATE.TEMP:

                                    break;
                                default:
                                    break;
                            }

                            // In these three function states the caller gets the whole input,
                            // units included, instead of _result; the unit fields have still been
                            // updated above.
                            if ((States_FUN == CLAMP_METER_FUN_STATE.ACA_UBA) || (States_FUN == CLAMP_METER_FUN_STATE.ACV_UBV) || (States_FUN == CLAMP_METER_FUN_STATE.ACV_ROT))
                                return value;
                            return _result;
                        }
                    }
                }
                else
                {
                    return null;
                }

                // Reached when value has no space, so a bare number such as "1.23" with no unit
                // gives null.
                return null;
            }
            catch (Exception)
            {
                // Any exception here, including one from the unit helpers, gives null, the same as
                // an unparsable line.
                return null;
            }
        }
        #endregion
    }
}
