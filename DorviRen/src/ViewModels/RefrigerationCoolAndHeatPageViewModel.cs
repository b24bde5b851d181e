/*
 * Drives a two-tab screen fed by six Bluetooth probes: pressure and temperature on the suction and
 * liquid lines, plus return and supply air. An 'Initialise-…' message sets the title and tab
 * order, resets values, auto-connects saved probes and arms a one-shot timer that calls
 * RefreshPage about once a second on the UI thread. RefreshPage computes air values into fields,
 * then raises change events whose getters parse line readings and derive saturation, superheat and
 * subcooling. Values stay in PSI, °C, BTU/lb and BTUh, with negative infinity meaning missing, and
 * only display strings use the chosen units. Report commands copy the fields into currentReading,
 * and the back command disconnects all six helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using Xamarin.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Rg.Plugins.Popup.Services;
using Plugin.BLE.Abstractions.Contracts;
using System.Threading;
using System.Globalization;
using Acr.UserDialogs;

using DorviRen.Navigation;
using DorviRen.Pages;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using DorviRen.Helpers;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// Each instance owns its own six BLEHelper objects, but all of them are built with the one
    /// static semaphore. The refrigeration tab and the cool and heat tab share this single view
    /// model, so both tabs read the same fields. OnPopAsync resets the container registration, so a
    /// later visit gets a fresh instance with fresh helpers and freshly reset values.
    /// </summary>
    public class RefrigerationCoolAndHeatPageViewModel : BaseViewModel
    {

        // object to cross BLE class banks.
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);

        /// <summary>
        /// These two page fields are null until InitialiseTabbedPages runs. The 'Initialise-…'
        /// message handler adds both of them to tabbedPages, so both need to be set before that
        /// message arrives.
        /// </summary>
        public RefrigerationSuperheatSubcoolingContentPage superheatSubcoolingPage;
        public CoolAndHeatEnthalpyContentPage enthalpyPage;
        /// <summary>
        /// Nothing in this class assigns tabbedPages. It has to be set from outside before an
        /// 'Initialise-…' message, because the handler adds children to it straight away.
        /// </summary>
        public TabbedPage tabbedPages;

        /// <summary>
        /// A pass-through to the app-wide settings object. Unit choices, unit labels, conversion
        /// methods, the two targets, the selected refrigerant and the saved probe ids and serials
        /// all come from here, so anything written through it is seen by every other reader of
        /// App.SettingsData.
        /// </summary>
        public SettingsModel SettingsData { get { return App.SettingsData; } }

        #region  BLE Devices

        /// <summary>
        /// Each line has a pressure helper of model SP670 and a temperature helper of model SP323.
        /// The matching connect command asks the scan page to show that same model, so each slot is
        /// offered devices of its own kind.
        /// </summary>
        public BLEHelper       m_SuctionLinePressureBLE = new BLEHelper(DEVICETYPE.SP670, ref semaphoreSlimBLE);
        public BLEHelper       m_SuctionLineTemperatureBLE = new BLEHelper(DEVICETYPE.SP323, ref semaphoreSlimBLE);

        /// <summary>
        /// The liquid line repeats the suction line pattern: one SP670 pressure helper and one
        /// SP323 temperature helper, each with its own zero offset, parse fields and event handlers
        /// further down.
        /// </summary>
        public BLEHelper       m_LiquidLinePressureBLE = new BLEHelper(DEVICETYPE.SP670, ref semaphoreSlimBLE);
        public BLEHelper       m_LiquidLineTemperatureBLE = new BLEHelper(DEVICETYPE.SP323, ref semaphoreSlimBLE);

        /// <summary>
        /// Both air slots use the same SP597 model. Which helper becomes return and which becomes
        /// supply depends only on the slot name the scan page sends back in its '-Connect'
        /// notification.
        /// </summary>
        public BLEHelper       m_ReturnAirBLE = new BLEHelper(DEVICETYPE.SP597, ref semaphoreSlimBLE);
        public BLEHelper       m_SupplyAirBLE = new BLEHelper(DEVICETYPE.SP597, ref semaphoreSlimBLE);

        #endregion
        /// <summary>
        /// The reading handed to the report page. It is filled in place and the messenger carries
        /// this same object, so report-mode clears from the string message handler act on it
        /// directly.
        /// </summary>
        public ReadingModel currentReading = new ReadingModel();

        /// <summary>
        /// These six flags pick between the two prefixes in the reconnect title getters below. True
        /// selects 'Auto Connecting', false selects 'Connection Lost … Auto Reconnecting'.
        /// </summary>
        public bool bSuctionLinePressureInitialAutoConnect;
        public bool bSuctionLineTemperatureInitialAutoConnect;
        public bool bLiquidLinePressureInitialAutoConnect;
        public bool bLiquidLineTemperatureInitialAutoConnect;
        public bool bReturnAirInitialAutoConnect;
        public bool bSupplyAirInitialAutoConnect;

        /// <summary>
        /// Black on iOS, white on every other platform. The segmented control text below uses the
        /// same rule.
        /// </summary>
        public Color clrTabbedPageSelectedTabColor
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return Color.Black;

                return Color.White;
            }
        }
        /// <summary>
        /// Same platform rule as the selected tab colour above.
        /// </summary>
        public Color clrSegmentedControlSelectedTextColor
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return Color.Black;

                return Color.White;
            }
        }
        /// <summary>
        /// The title has no change notification of its own. The 'Initialise-…' handler writes it
        /// and RefreshPage raises its change, so it appears on the first refresh, which
        /// StartPageRefreshTimer schedules with no delay.
        /// </summary>
        public string sPageTitle { get; set; }
        public string sCreateReportButtonLabel { get { return "Create Report"; } }

        /// <summary>
        /// Both title prefixes contain \r\n, so the label breaks the prefix and the probe serial
        /// onto separate lines.
        /// </summary>
        public string sAutoConnectingTitle { get { return "Auto Connecting:\r\n"; } }
        public string sConnectionLostAutoReconnectingTitle { get { return "Connection Lost\r\nAuto Reconnecting:\r\n"; } }
        /// <summary>
        /// Worked example: with the initial flag false and a saved serial of 1234, this yields
        /// 'Connection Lost\r\nAuto Reconnecting:\r\n SP670:1234...'. The serial comes from
        /// settings and not from the helper, so it names the saved probe even while nothing is
        /// connected.
        /// </summary>
        public string sSuctionLinePressureConnectionLostAutoReconnectingTitle { get { return (bSuctionLinePressureInitialAutoConnect == true ? sAutoConnectingTitle : sConnectionLostAutoReconnectingTitle) + " SP670:" + App.SettingsData.sLastUsedSuctionLinePressureSN + "..."; } }
        public string sSuctionLineTemperatureConnectionLostAutoReconnectingTitle { get { return (bSuctionLineTemperatureInitialAutoConnect == true ? sAutoConnectingTitle : sConnectionLostAutoReconnectingTitle) + " SP323:" + App.SettingsData.sLastUsedSuctionLineTemperatureSN + "..."; } }
        public string sLiquidLinePressureConnectionLostAutoReconnectingTitle { get { return (bLiquidLinePressureInitialAutoConnect == true ? sAutoConnectingTitle : sConnectionLostAutoReconnectingTitle) + " SP670:" + App.SettingsData.sLastUsedLiquidLinePressureSN + "..."; } }
        public string sLiquidLineTemperatureConnectionLostAutoReconnectingTitle { get { return (bLiquidLineTemperatureInitialAutoConnect == true ? sAutoConnectingTitle : sConnectionLostAutoReconnectingTitle) + " SP323:" + App.SettingsData.sLastUsedLiquidLineTemperatureSN + "..."; } }
        public string sReturnAirConnectionLostAutoReconnectingTitle { get { return (bReturnAirInitialAutoConnect == true ? sAutoConnectingTitle : sConnectionLostAutoReconnectingTitle) + " SP597:" + App.SettingsData.sLastUsedReturnAirSN + "..."; } }
        public string sSupplyAirConnectionLostAutoReconnectingTitle { get { return (bSupplyAirInitialAutoConnect == true ? sAutoConnectingTitle : sConnectionLostAutoReconnectingTitle) + " SP597:" + App.SettingsData.sLastUsedSupplyAirSN + "..."; } }
        /// <summary>
        /// The remaining titles and labels are fixed English strings, returned fresh on each read.
        /// </summary>
        public string sClickToCancelTitle { get { return "Click to Cancel"; } }
        public string sSuperheatSubcoolingTabHeading { get { return "Superheat and Subcooling"; ; } }
        public string sRefrigerantTypeTitle { get { return "Refrigerant Type:"; } }
        public string sSelectRefrigerantType { get { return "Select Refrigerant Type"; } }
       
        /// <summary>
        /// Superheat is drawn in royal blue and subcooling in red. The enthalpy tab reuses the same
        /// pair for return air and supply air.
        /// </summary>
        public Color clrSuperheat { get { return Color.RoyalBlue; } }
        public string sSuperheatTitle { get { return "Superheat"; } }
        public string sSuctionLineTitle { get { return "Suction Line"; } }
        public string sLowSidePressureTitle { get { return "Low Side Pressure"; } }
        public string sLowSideTemperatureTitle { get { return "Low Side Temperature"; } }
        public string sVaporSaturationTitle { get { return "Vapor Saturation"; } }

        public Color clrSubcooling { get { return Color.Red; } }
        public string sSubcoolingTitle { get { return "Subcooling"; } }
        public string sLiquidLineTitle { get { return "Liquid Line"; } }
        public string sHighSidePressureTitle { get { return "High Side Pressure"; } }
        public string sHighSideTemperatureTitle { get { return "High Side Temperature"; } }
        public string sLiquidSaturationTitle { get { return "Liquid Saturation"; } }
        public string sZero { get { return "Zero"; } }

        public string sEnthalpyTabHeading { get { return "Enthalpy"; }}
        public Color clrReturnAir { get { return Color.RoyalBlue; } }
        public Color clrSupplyAir { get { return Color.Red; } }
        public string sEnthalpyTitle { get { return "Enthalpy"; } }
        public string sReturnAirTitle { get { return "Return Air"; } }
        public string sSupplyAirTitle { get { return "Supply Air"; } }
        public string sThermoHygrometerTitle { get { return "Thermo Hygrometer"; } }
        public string sRelativeHumidityTitle { get { return "Relative Humidity"; } }
        public string sDryBulbTemperatureTitle { get { return "Dry Bulb"; } }
        public string sWetBulbTemperatureTitle { get { return "Wet Bulb"; } }
        public string sDewPointTemperatureTitle { get { return "Dew Point"; } }

        /// <summary>
        /// The report button needs every probe for the active tab. Superheat/subcooling needs all
        /// four line probes. Any other reading type needs both air probes.
        /// </summary>
        public bool bReportButtonEnabled
        {
            get 
            { 
                // App.SelectedReadingType follows the visible tab through
                // OnCurrentTabbedPageChanged, and the report commands also set it. Worked example:
                // on the enthalpy tab with all four line probes ready but the supply air probe
                // down, this returns false.
                if (App.SelectedReadingType == READINGTYPE.SUPERHEATANDSUBCOOLING)
                    return (bSuctionLinePressureConnected && bSuctionLineTemperatureConnected && bLiquidLinePressureConnected && bLiquidLineTemperatureConnected); 
                

                return (bReturnAirBLEConnected && bSupplyAirBLEConnected);
            }
        }
        /// <summary>
        /// Readiness is read live from the helper each time. Views learn of a change only when the
        /// connection handlers or RefreshPage raise this name.
        /// </summary>
        public bool bSuctionLinePressureConnected { get { return m_SuctionLinePressureBLE.bConnectedAndReady; } }
        /// <summary>
        /// "Auto connecting" and "manual connect" are shown only while the probe is not ready. Of
        /// the two, the auto-reconnect flag chooses which one.
        /// </summary>
        public bool bSuctionLinePressureShowAutoConnecting { get { return (!m_SuctionLinePressureBLE.bConnectedAndReady && m_SuctionLinePressureBLE.bAutoReconnectEnabled); } }
        /// <summary>
        /// Together with the connected flag, these split the state three ways: ready, not ready
        /// with auto-reconnect on, not ready with it off. Exactly one of the three is true at any
        /// moment.
        /// </summary>
        public bool bSuctionLinePressureShowManualConnect { get { return (!m_SuctionLinePressureBLE.bConnectedAndReady && !m_SuctionLinePressureBLE.bAutoReconnectEnabled); } }

        /// <summary>
        /// The suction temperature probe uses the same three-state split.
        /// </summary>
        public bool bSuctionLineTemperatureConnected { get { return m_SuctionLineTemperatureBLE.bConnectedAndReady; } }
        public bool bSuctionLineTemperatureShowAutoConnecting { get { return (!m_SuctionLineTemperatureBLE.bConnectedAndReady && m_SuctionLineTemperatureBLE.bAutoReconnectEnabled); } }
        public bool bSuctionLineTemperatureShowManualConnect { get { return (!m_SuctionLineTemperatureBLE.bConnectedAndReady && !m_SuctionLineTemperatureBLE.bAutoReconnectEnabled); } }

        /// <summary>
        /// Both liquid line probes follow the same three-state rule as the suction line probes.
        /// </summary>
        public bool bLiquidLinePressureConnected { get { return m_LiquidLinePressureBLE.bConnectedAndReady; } }
        public bool bLiquidLinePressureShowAutoConnecting { get { return (!m_LiquidLinePressureBLE.bConnectedAndReady && m_LiquidLinePressureBLE.bAutoReconnectEnabled); } }
        public bool bLiquidLinePressureShowManualConnect { get { return (!m_LiquidLinePressureBLE.bConnectedAndReady && !m_LiquidLinePressureBLE.bAutoReconnectEnabled); } }

        public bool bLiquidLineTemperatureConnected { get { return m_LiquidLineTemperatureBLE.bConnectedAndReady; } }
        public bool bLiquidLineTemperatureShowAutoConnecting { get { return (!m_LiquidLineTemperatureBLE.bConnectedAndReady && m_LiquidLineTemperatureBLE.bAutoReconnectEnabled); } }
        public bool bLiquidLineTemperatureShowManualConnect { get { return (!m_LiquidLineTemperatureBLE.bConnectedAndReady && !m_LiquidLineTemperatureBLE.bAutoReconnectEnabled); } }

        /// <summary>
        /// Read from settings on each call and not cached here, so it follows the unit chosen by
        /// the tap command at the next raise.
        /// </summary>
        public string sPressureUnits { get { return SettingsData.sHighPressureUnits; } }
        /// <summary>
        /// A new command object is created on every read of this property. All of them run the same
        /// action, which changes a shared setting rather than any state of the command.
        /// </summary>
        public RelayCommand PressureValueLabelTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Tapping the unit cycles it forward through the enum. Past the last member it
                    // wraps to the first. This assumes the enum members run from 0 with no gaps.
                    int iNoofUnitTypes = Enum.GetNames(typeof(HIGHPRESSUREUNITS)).Length;
                    // Adding 1 to the enum value moves to the next underlying integer. If the enum
                    // has N names, reaching the value N triggers the wrap. Worked example with six
                    // names: stepping from value 5 gives 6, which is not below 6, so it wraps to
                    // PSI.
                    App.SettingsData.iHighPressureUnits = (App.SettingsData.iHighPressureUnits + 1);
                    if ((int)App.SettingsData.iHighPressureUnits >= iNoofUnitTypes)
                        App.SettingsData.iHighPressureUnits = HIGHPRESSUREUNITS.PSI;

                    // Called before RefreshPage, so anything it updates from the new unit is
                    // already in place when the display getters are read again.
                    App.SettingsData.UpdateHighPressureUnits();

                    // Every displayed value is re-read, so the new unit shows at once without
                    // waiting for the next timer tick.
                    RefreshPage();
                });
            }
        }

        /// <summary>
        /// The return air helper uses the same three-state split as the line probes. Its connected
        /// property is the one the report button and the air handlers raise.
        /// </summary>
        public bool bReturnAirBLEConnected { get { return m_ReturnAirBLE.bConnectedAndReady; } }
        public bool bReturnAirShowAutoConnecting { get { return (!m_ReturnAirBLE.bConnectedAndReady && m_ReturnAirBLE.bAutoReconnectEnabled); } }
        public bool bReturnAirShowManualConnect { get { return (!m_ReturnAirBLE.bConnectedAndReady && !m_ReturnAirBLE.bAutoReconnectEnabled); } }

        public bool bSupplyAirBLEConnected { get { return m_SupplyAirBLE.bConnectedAndReady; } }
        public bool bSupplyAirShowAutoConnecting { get { return (!m_SupplyAirBLE.bConnectedAndReady && m_SupplyAirBLE.bAutoReconnectEnabled); } }
        public bool bSupplyAirShowManualConnect { get { return (!m_SupplyAirBLE.bConnectedAndReady && !m_SupplyAirBLE.bAutoReconnectEnabled); } }

        /// <summary>
        /// Humidity has a unit label but no tap command, and the RH value is shown exactly as
        /// received, with no conversion.
        /// </summary>
        public string sHumidityUnits { get { return SettingsData.sHumidityUnits; } }
        public string sTemperatureUnits { get { return SettingsData.sTemperatureUnits; } }
        public RelayCommand TemperatureValueLabelTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same cycle-and-wrap rule as pressure, written with explicit casts. Past the
                    // last name it goes back to DegC.
                    int iNoofUnitTypes = Enum.GetNames(typeof(TEMPERATUREUNITS)).Length;
                    App.SettingsData.iTemperatureUnits = (TEMPERATUREUNITS)((int)App.SettingsData.iTemperatureUnits + 1);
                    if ((int)App.SettingsData.iTemperatureUnits >= iNoofUnitTypes)
                        App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegC;

                    App.SettingsData.UpdateTemperatureUnits();

                    // One refresh re-renders every temperature-based label: line temperatures,
                    // both saturations, superheat, subcooling, both targets, air bulbs and the two
                    // deltas.
                    RefreshPage();
                });
            }
        }

        /// <summary>
        /// Enthalpy values stay in BTU/lb. Only this label and the number produced by
        /// ConvertBTUlbToCurrentUnits change with the unit.
        /// </summary>
        public string sEnthalpyUnits { get { return SettingsData.sEnthalpyUnits; } }
        public RelayCommand EnthalpyValueTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same cycle-and-wrap rule. Past the last name it returns to BTU_lb.
                    int iNoofUnitTypes = Enum.GetNames(typeof(ENTHALPYUNITS)).Length;
                    App.SettingsData.iEnthalpyUnits = (App.SettingsData.iEnthalpyUnits + 1);
                    if ((int)App.SettingsData.iEnthalpyUnits >= iNoofUnitTypes)
                        App.SettingsData.iEnthalpyUnits = ENTHALPYUNITS.BTU_lb;

                    App.SettingsData.UpdateEnthalpyUnits();

                    RefreshPage();
                });
            }
        }

        /// <summary>
        /// The label for the single energy value that CalcualteEnergyBTU computes in BTUh.
        /// </summary>
        public string sEnergyUnits { get { return SettingsData.sCoolAndHeatEnergyUnits; } }
        public RelayCommand EnergyValueTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same cycle-and-wrap rule. Past the last name it returns to BTUH.
                    int iNoofUnitTypes = Enum.GetNames(typeof(COOLANDHEAT_ENERGYUNITS)).Length;
                    App.SettingsData.iCoolAndHeatEnergyUnits = (App.SettingsData.iCoolAndHeatEnergyUnits + 1);
                    if ((int)App.SettingsData.iCoolAndHeatEnergyUnits >= iNoofUnitTypes)
                        App.SettingsData.iCoolAndHeatEnergyUnits = COOLANDHEAT_ENERGYUNITS.BTUH;

                    App.SettingsData.UpdateCoolAndHeatEnergyUnits();

                    RefreshPage();
                });
            }
        }

        /// <summary>
        /// These sizes go through App.ScaleSize on every read, so each binding gets the scaled
        /// value at the time it reads.
        /// </summary>
        public int iTitleFontSize { get { return App.ScaleSize(16); } }
        public int iTitleFontMediumSize { get { return App.ScaleSize(13); } }
        public int iTitleFontSmallSize { get { return App.ScaleSize(12); } }
        public int iTitleFontXtraSmallSize { get { return App.ScaleSize(10); } }
        public int iSNBatteryFontSize { get { return App.ScaleSize(7); } }
        public int iSmallReadingFontSize { get { return App.ScaleSize(15); } }

        /// <summary>
        /// Static initializers run once, when the type is first used, so these three sizes are
        /// fixed from then on. This differs from the instance getters above, which are recomputed
        /// on each read.
        /// </summary>
        private static int iReadingFontSmallSize = App.ScaleSize(10);
        private static int iReadingFontMeduimSize = App.ScaleSize(15);
        private static int iReadingFontLargeSize = App.ScaleSize(20);


        /// <summary>
        /// The reading font starts large. The superheat getter sets it back to large on every
        /// evaluation.
        /// </summary>
        private int _iReadingFontSize = iReadingFontLargeSize;
        /// <summary>
        /// Set raises a change only when the value differs. The field starts at the large size, so
        /// the superheat getter's reset to large raises nothing unless something else has set
        /// another size.
        /// </summary>
        public int iReadingFontSize
        {
            get
            {
                return _iReadingFontSize;
            }
            set { Set(ref _iReadingFontSize, value); }
        }

#region UI Variable For Nice Looking Screen

        /// <summary>
        /// Layout constants for the view, all scaled the same way through App.ScaleSize.
        /// </summary>
        public int iLabelFontSize { get { return App.ScaleSize(10); } }
        public int iButtonFontSize { get { return App.ScaleSize(10); } }
        public int iPickerLabelFontSize { get { return App.ScaleSize(10); } }
        public int iMargin { get { return App.ScaleSize(4); } }
        public int iPadding { get { return App.ScaleSize(15); } }
        public int iCornerRadius { get { return App.ScaleSize(15); } }
        public int iBorderWidth { get { return App.ScaleSize(1); } }

        public Color pickerTitleColor { get { return AppResources.OBDELIAThemeColor(); } }
        /// <summary>
        /// iOS and the other platforms take their main grid padding from two different resource
        /// methods.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return AppResources.TPIiOSMainGridPadding();

                return AppResources.OBDELIAAndroidMainGridPadding();
            }
        }
        /// <summary>
        /// iOS gets no extra space below buttons, and other platforms get a scaled 10.
        /// </summary>
        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return 0;

                return App.ScaleSize(10);
            }
        }

#endregion



        #region Superheat And Subcooling Variables

        /// <summary>
        /// The setter raises no change events of its own. A new refrigerant therefore appears in
        /// the pressure limits and saturation values at the next RefreshPage, when those getters
        /// read SettingsData.SelectedRefrigerantType again.
        /// </summary>
        public int iRefrigerantType
        {
            get { return App.SettingsData.iRefrigerantType; }
            set 
            { 
                // The setting is written only on a real change, so settings logic is not triggered
                // when the value is the same.
                if (App.SettingsData.iRefrigerantType != value)
                    App.SettingsData.iRefrigerantType = value;
            }
        }

        private List<RefrigerantTypeModel> _listRefrigerantType;
        public List<RefrigerantTypeModel> listRefrigerantType
        {
            get
            {
                // The refrigerant list is loaded from the database once, on first access, and then
                // reused for the life of this view model.
                if (_listRefrigerantType == null)
                {
                    // The empty list created here is replaced by the database result on the next
                    // line. If that result is null, the field stays null and the next read queries
                    // the database again.
                    _listRefrigerantType = new List<RefrigerantTypeModel>();
                    _listRefrigerantType = App.RefrigerantsDB.GetAllRefrigerantsList();
                }

                return _listRefrigerantType;
            }
        }

        /// <summary>
        /// The numeric fields use negative infinity to mean "no value". Every getter and
        /// calculation checks double.IsInfinity before using a number, and such a value is shown as
        /// "----".
        /// </summary>
        private double _dSuperheatTemperatureDegsC = double.NegativeInfinity;
        private string _sSuperheatValueCurrentUnits = "----";
        public string sSuperheatValueCurrentUnits
        {
            // Display getters do more than format. They also write the numeric fields that other
            // getters and the report read. Values therefore depend on each getter having run
            // during a refresh.
            get
            {
                // Writing through the property setter means that reading this display value can
                // itself raise a change for iReadingFontSize.
                iReadingFontSize = iReadingFontLargeSize;

                // This reads the vapor saturation and suction temperature fields, which other
                // getters write. If it runs before those getters in a refresh, it uses the values
                // from their previous run.
                if (double.IsInfinity(_dVaporSaturationTemperatureDegsC) || double.IsInfinity(_dSuctionLineTemperatureDegsC))
                {
                    _dSuperheatTemperatureDegsC = double.NegativeInfinity;
                    _sSuperheatValueCurrentUnits = "----";
                }
                else
                {
                    // A saturation temperature above the suction line temperature gives no
                    // superheat. The value is shown as "----" rather than as a negative.
                    if (_dVaporSaturationTemperatureDegsC > _dSuctionLineTemperatureDegsC)
                    {
                        _dSuperheatTemperatureDegsC = double.NegativeInfinity;
                        _sSuperheatValueCurrentUnits = "----";
                    }
                    else
                    {
                        // Worked example: suction line 10.0 °C and vapor saturation 4.0 °C give a
                        // superheat of 6.0 °C difference, which is then converted as a difference
                        // and not as an absolute temperature.
                        _dSuperheatTemperatureDegsC = _dSuctionLineTemperatureDegsC - _dVaporSaturationTemperatureDegsC;
                        // In °F the difference is scaled without the offset. Worked example: a 6.0
                        // °C superheat shows as 10.8 with the °F label.
                        _sSuperheatValueCurrentUnits = string.Format("{0:F1} {1}", SettingsData.ConvertDegCDifferenceToCurrentUnits(_dSuperheatTemperatureDegsC), sTemperatureUnits);
                    }

                }

                return _sSuperheatValueCurrentUnits;
            }
        }
        public string sSuperheatTargetValueCurrentUnits
        {
            get
            {
                // A target of negative infinity means "not set" and is shown as "Target: ----".
                // The getter reads .Value, so the setting must hold a value.
                if (double.IsInfinity(SettingsData.dSuperheatTargetTemperatureDegsC.Value))
                {
                    return "Target: ----";
                }
                else
                {
                    // The target is a temperature difference, so it is converted as a difference.
                    // Worked example: 5 °C is shown as 9 °F, not 41 °F.
                    return string.Format("Target: {0:F1} {1}", SettingsData.ConvertDegCDifferenceToCurrentUnits(SettingsData.dSuperheatTargetTemperatureDegsC.Value), sTemperatureUnits);
                }
            }
        }
        /// <summary>
        /// Like the other commands, a new command object is built on each read. Its action opens a
        /// text prompt and writes the result into settings.
        /// </summary>
        public RelayCommand SuperheatTargetValueTapCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // dValue is captured by the validator lambda and overwritten on every
                    // keystroke. The OK branch then parses into the same variable again.
                    double dValue = 0;
                    // The prompt starts from the stored °C difference converted into the current
                    // unit, or from empty text when no target is set, so the user edits in their
                    // own unit.
                    var promptConfig = new PromptConfig
                    {
                        Title = "Superheat Target (" + sTemperatureUnits +  ")",
                        Message = "(Value must be a number)",
                        Text = double.IsNegativeInfinity(SettingsData.dSuperheatTargetTemperatureDegsC.Value) ? "" : string.Format("{0:F1}", SettingsData.ConvertDegCDifferenceToCurrentUnits(SettingsData.dSuperheatTargetTemperatureDegsC.Value)),
                        OkText = "Set",
                        OnTextChanged = args =>
                        {
                            // This blocks OK while the text is empty or not a number. The parse
                            // uses the current culture, unlike the invariant parse used for probe
                            // readings.
                            args.IsValid = !string.IsNullOrEmpty(args.Value) && Double.TryParse(args.Value, out dValue);
                        }
                    };


                    // Awaiting the prompt hands control back to the UI loop. The target is written
                    // only after the dialog closes.
                    var result = await _userDialogs.PromptAsync(promptConfig);
                    if (result.Ok)
                    {
                        // The text is parsed again, with the current culture, because the
                        // validator's output is not kept.
                        if (Double.TryParse(result.Text, out dValue))
                        {
                            // Targets are stored as °C differences. A value typed in °F is
                            // converted as a difference, so the offset is not applied.
                            if (App.SettingsData.iTemperatureUnits == TEMPERATUREUNITS.DegF)
                                dValue = SettingsData.ConvertDegFToDegCDifference(dValue);


                            // Worked example in °F mode: typing 9 stores a 5 °C difference, and
                            // the target label shows 'Target: 9.0' again on the next refresh.
                            App.SettingsData.dSuperheatTargetTemperatureDegsC = dValue;
                        }
                        else
                        {
                            // If the text cannot be parsed, the target is cleared to "not set".
                            App.SettingsData.dSuperheatTargetTemperatureDegsC = double.NegativeInfinity;
                        }
                    }
                    else
                    {
                        // Cancelling the prompt clears the target and does not keep the old value.
                        App.SettingsData.dSuperheatTargetTemperatureDegsC = double.NegativeInfinity;
                    }

                   

                });
            }
        }

        /// <summary>
        /// Both texts are empty strings while the helper is not ready, so the serial and battery
        /// labels show nothing then.
        /// </summary>
        public string sSuctionLinePressureBLESerialNumberValue { get { return m_SuctionLinePressureBLE.bConnectedAndReady ? "SP670: " + m_SuctionLinePressureBLE.sSerialNumber : ""; } }
        public string sSuctionLinePressureBLEBatteryValue { get { return m_SuctionLinePressureBLE.bConnectedAndReady ? "Battery: " + m_SuctionLinePressureBLE.sBatteryPercentage : ""; } }

        /// <summary>
        /// Shown in place of a value when a pressure falls outside the selected refrigerant's
        /// limits. Both pressure getters use it.
        /// </summary>
        public string sOutofRangeText = "Out of Range";
        /// <summary>
        /// The zeroed suction pressure in PSI, or negative infinity. The vapor saturation getter
        /// and the superheat report both read this field.
        /// </summary>
        private double _dSuctionLinePressurePSI = double.NegativeInfinity;
        private string _sSuctionLinePressureValueCurrentUnits = "----";
        public string sSuctionLinePressureValueCurrentUnits
        {
            get
            {
                // The probe can send the text "nan" or nothing at all. Both are treated as no
                // reading before any parse is tried.
                if (m_SuctionLinePressureBLE.sCharacteristicReading == "" || m_SuctionLinePressureBLE.sCharacteristicReading.Contains("nan"))
                {
                    _sSuctionLinePressureValueCurrentUnits = "----";
                    _dSuctionLinePressurePSI = double.NegativeInfinity;
                }
                else
                {
                    // The probe text is parsed with the invariant culture, so a '.' decimal point
                    // parses the same whatever the phone's region.
                    if (!Double.TryParse(m_SuctionLinePressureBLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dSuctionLinePressurePSI))
                    {
                        _sSuctionLinePressureValueCurrentUnits = "----";
                        _dSuctionLinePressurePSI = double.NegativeInfinity;
                    }
                    else
                    {
                        // The zero offset is taken off before the range check. Worked example: a
                        // raw 5.2 PSI with a stored zero of 0.4 PSI gives 4.8 PSI, and the range
                        // is tested on 4.8.
                        _dSuctionLinePressurePSI = _dSuctionLinePressurePSI - _dSuctionLinePressureZeroingValuePSI;
                        // Readings outside the selected refrigerant's PSIG limits show "Out of
                        // Range". The numeric value is cleared, so saturation, superheat and the
                        // report treat it as missing.
                        if (_dSuctionLinePressurePSI < SettingsData.SelectedRefrigerantType.dPSIGLowLimit || _dSuctionLinePressurePSI > SettingsData.SelectedRefrigerantType.dPSIGHighLimit)
                        {
                            // Worked example with a refrigerant whose limits were 0 and 500 PSIG:
                            // a zeroed reading of -1.0 shows 'Out of Range', and saturation and
                            // superheat then show '----'.
                            _sSuctionLinePressureValueCurrentUnits = sOutofRangeText;
                            _dSuctionLinePressurePSI = double.NegativeInfinity;
                        }
                        else
                        {
                            // The pressure is kept in PSI. Only the displayed number is multiplied
                            // into the selected unit.
                            var convertedValue = _dSuctionLinePressurePSI * SettingsData.fHighPressureUnitsMultiplierFromPSI;
                            // Each unit has its own precision, and it switches at a size
                            // threshold. Worked example for BAR: 12.345 shows as "12.35", while
                            // 45.67 shows as "45.7".
                            if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.PSI)
                            {
                                // PSI always uses one decimal, whatever its size.
                                _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F1}", convertedValue);
                            }
                            else if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.BAR)
                            {
                                if (Math.Abs(convertedValue) < 30)
                                    _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F2}", convertedValue);
                                else
                                    _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F1}", convertedValue);
                            }
                            else if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MPA)
                            {
                                // MPA switches at 3. Worked example: 0.8512 shows '0.851', and
                                // 3.456 shows '3.46'.
                                if (Math.Abs(convertedValue) < 3)
                                    _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F3}", convertedValue);
                                else
                                    _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F2}", convertedValue);
                            }
                            else if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.KPA)
                            {
                                // KPA uses the same threshold and precision as MPA.
                                if (Math.Abs(convertedValue) < 3)
                                {
                                    _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F3}", convertedValue);
                                }
                                else
                                {
                                    _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F2}", convertedValue);
                                }
                            }
                            else if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.INHG)
                            {
                                // INHG switches at 1. Worked example: 0.5 shows '0.500', and 12.3
                                // shows '12.30'.
                                if (Math.Abs(convertedValue) < 1)
                                    _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F3}", convertedValue);
                                else
                                    _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F2}", convertedValue);
                            }
                            else if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MMHG)
                            {
                                // MMHG uses the same threshold of 30 and the same precision as
                                // BAR.
                                if (Math.Abs(convertedValue) < 30)
                                    _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F2}", convertedValue);
                                else
                                    _sSuctionLinePressureValueCurrentUnits = string.Format("{0:F1}", convertedValue);
                            }


                            // The unit label is appended after a space. Worked example: 45.67 in
                            // BAR becomes '45.7' followed by the BAR label.
                            _sSuctionLinePressureValueCurrentUnits = _sSuctionLinePressureValueCurrentUnits + " " + sPressureUnits;
                        }
                    }
                }
                return _sSuctionLinePressureValueCurrentUnits;
            }
        }

        /// <summary>
        /// The offset is held in raw PSI and subtracted in the getter above. A value of 0 leaves
        /// readings as the probe sends them.
        /// </summary>
        private double _dSuctionLinePressureZeroingValuePSI = 0;
        /// <summary>
        /// An expression-bodied property, so each read also returns a new command bound to the same
        /// method.
        /// </summary>
        public RelayCommand OnSuctionLinePressureZeroButtonClicked => new RelayCommand(SuctionLinePressureZeroButtonClicked);
        /// <summary>
        /// Zeroing stores the current raw reading as the offset, so the pressure shown right after
        /// zeroing is 0. If there is no reading, or it cannot be parsed, the offset resets to 0
        /// instead.
        /// </summary>
        private void SuctionLinePressureZeroButtonClicked()
        {
            if (m_SuctionLinePressureBLE.sCharacteristicReading == "" || m_SuctionLinePressureBLE.sCharacteristicReading.Contains("nan"))
            {
                _dSuctionLinePressureZeroingValuePSI = 0;
                return;
            }


            //Get Raw PSI reading
            double dRawPSIReading = 0;
            // The raw reading is stored, not the zeroed value, so zeroing twice in a row does not
            // stack. Worked example: a raw 0.4 gives an offset of 0.4, and pressing again with the
            // raw value still 0.4 keeps 0.4.
            if (!Double.TryParse(m_SuctionLinePressureBLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out dRawPSIReading))
            {
                _dSuctionLinePressureZeroingValuePSI = 0;
                return;
            }

            //Store
            _dSuctionLinePressureZeroingValuePSI = dRawPSIReading;

        }

        public string sSuctionLineTemperatureBLESerialNumberValue { get { return m_SuctionLineTemperatureBLE.bConnectedAndReady ? "SP323: " + m_SuctionLineTemperatureBLE.sSerialNumber : ""; } }
        public string sSuctionLineTemperatureBLEBatteryValue { get { return m_SuctionLineTemperatureBLE.bConnectedAndReady ? "Battery: " + m_SuctionLineTemperatureBLE.sBatteryPercentage : ""; } }
        public string sTaptoConnectDevice = "Tap to connect device";

        /// <summary>
        /// The suction temperature in °C as parsed from the probe. Unlike pressure, it has no
        /// zeroing and no range check.
        /// </summary>
        private double _dSuctionLineTemperatureDegsC = double.NegativeInfinity;
        private string _sSuctionLineTemperatureValueCurrentUnits = "----";
        public string sSuctionLineTemperatureValueCurrentUnits
        {
            get
            {
                // These exact strings from the temperature probe count as no reading, along with
                // "" and "nan". They are compared as text, so they only match in this exact
                // format.
                if (m_SuctionLineTemperatureBLE.sCharacteristicReading == "" || m_SuctionLineTemperatureBLE.sCharacteristicReading.Contains("nan") ||
                    m_SuctionLineTemperatureBLE.sCharacteristicReading == "8999.00" || m_SuctionLineTemperatureBLE.sCharacteristicReading == "-8999.00" ||
                    m_SuctionLineTemperatureBLE.sCharacteristicReading == "9999.00" || m_SuctionLineTemperatureBLE.sCharacteristicReading == "-9999.00")
                {
                    _sSuctionLineTemperatureValueCurrentUnits = "----";
                    _dSuctionLineTemperatureDegsC = double.NegativeInfinity;
                }
                else
                {
                    // Parsed with the invariant culture, like the pressure readings.
                    if (!Double.TryParse(m_SuctionLineTemperatureBLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dSuctionLineTemperatureDegsC))
                    {
                        _sSuctionLineTemperatureValueCurrentUnits = "----";
                        _dSuctionLineTemperatureDegsC = double.NegativeInfinity;
                    }
                    else
                    {
                        // This is converted as an absolute temperature and not as a difference.
                        // Worked example: 10.0 °C shows as 50.0 with the °F label.
                        _sSuctionLineTemperatureValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dSuctionLineTemperatureDegsC));
                        _sSuctionLineTemperatureValueCurrentUnits = _sSuctionLineTemperatureValueCurrentUnits + " " + sTemperatureUnits;
                    }
                }

                return _sSuctionLineTemperatureValueCurrentUnits;
            }
        }

        /// <summary>
        /// The vapor saturation in °C, looked up from the refrigerant table at the zeroed suction
        /// pressure.
        /// </summary>
        private double _dVaporSaturationTemperatureDegsC = double.NegativeInfinity;
        private string _sVaporSaturationValueCurrentUnits = "----";
        public string sVaporSaturationValueCurrentUnits
        {
            get
            {
                // The saturation lookup uses only the pressure. It still needs a valid line
                // temperature too, so no saturation is shown while the temperature probe has no
                // reading.
                if (double.IsInfinity(_dSuctionLinePressurePSI) || double.IsInfinity(_dSuctionLineTemperatureDegsC))
                {
                    _sVaporSaturationValueCurrentUnits = "----";
                    _dVaporSaturationTemperatureDegsC = double.NegativeInfinity;
                }
                else
                {
                    RefrigerantInfoModel refrigerantInfo = null;
                    try
                    {
                        double dTempFValue = 0;
                        // The lookup takes a pressure in PSI after zeroing and returns
                        // temperatures in °F. Null or an exception both mean that no table entry
                        // applies, and the value is shown as "----".
                        refrigerantInfo = App.refrigerantDatabase.GetRefrigerantInfo(SettingsData.SelectedRefrigerantType.sRefrigerantName, _dSuctionLinePressurePSI);

                        if (refrigerantInfo == null)
                        {
                            _sVaporSaturationValueCurrentUnits = "----";
                            _dVaporSaturationTemperatureDegsC = double.NegativeInfinity;
                        }
                        else
                        {
                            // The column is chosen by refrigerant name. A name equal to "R40"
                            // takes the liquid column. Names starting with "R4" or "R5" take the
                            // vapor column. All other names take the liquid column.
                            if (SettingsData.SelectedRefrigerantType.sRefrigerantName == "R40" || SettingsData.SelectedRefrigerantType.sRefrigerantName == "R40")
                                dTempFValue = refrigerantInfo.dLiquidSatuationDegF;
                            else if (SettingsData.SelectedRefrigerantType.sRefrigerantName.StartsWith("R4") || SettingsData.SelectedRefrigerantType.sRefrigerantName.StartsWith("R5"))
                                dTempFValue = refrigerantInfo.dVaporSatuationDegF;
                            else
                                dTempFValue = refrigerantInfo.dLiquidSatuationDegF;

                            // The table value is in °F and is stored in °C. All internal
                            // temperatures are °C, and only the display converts them to the
                            // user's unit.
                            _dVaporSaturationTemperatureDegsC = SettingsData.ConvertDegFToDegC(dTempFValue);

                            // Worked example: a table value of 41 °F is stored as 5.0 °C. It then
                            // shows as 5.0 or 41.0 depending on the selected unit.
                            _sVaporSaturationValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dVaporSaturationTemperatureDegsC));
                            _sVaporSaturationValueCurrentUnits = _sVaporSaturationValueCurrentUnits + " " + sTemperatureUnits;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from the lookup or the conversion leaves saturation
                        // missing. The superheat getter then shows '----' too.
                        _sVaporSaturationValueCurrentUnits = "----";
                        _dVaporSaturationTemperatureDegsC = double.NegativeInfinity;
                    }
                }

                return _sVaporSaturationValueCurrentUnits;
            }
        }

        /// <summary>
        /// Subcooling as a °C difference, or negative infinity when an input is missing or when the
        /// liquid line is warmer than saturation.
        /// </summary>
        private double _dSubcoolingTemperatureDegsC = double.NegativeInfinity;
        private string _sSubcoolingValueCurrentUnits = "----";
        public string sSubcoolingValueCurrentUnits
        {
            get
            {
                // This reads the liquid saturation and liquid line temperature fields. RefreshPage
                // raises both of their getters before this one.
                if (double.IsInfinity(_dLiquidSaturationTemperatureDegsC) || double.IsInfinity(_dLiquidLineTemperatureDegsC))
                {
                    _dSubcoolingTemperatureDegsC = double.NegativeInfinity;
                    _sSubcoolingValueCurrentUnits = "----";
                }
                else
                {
                    // A liquid line warmer than liquid saturation gives no subcooling. The value
                    // is shown as "----" rather than as a negative.
                    if (_dLiquidSaturationTemperatureDegsC < _dLiquidLineTemperatureDegsC)
                    {
                        _dSubcoolingTemperatureDegsC = double.NegativeInfinity;
                        _sSubcoolingValueCurrentUnits = "----";
                    }
                    else
                    {
                        // Worked example: liquid saturation 40.0 °C and liquid line 35.0 °C give a
                        // subcooling of 5.0 °C difference.
                        _dSubcoolingTemperatureDegsC = _dLiquidSaturationTemperatureDegsC - _dLiquidLineTemperatureDegsC;
                        _sSubcoolingValueCurrentUnits = string.Format("{0:F1} {1}", SettingsData.ConvertDegCDifferenceToCurrentUnits(_dSubcoolingTemperatureDegsC), sTemperatureUnits);
                    }


                }

                return _sSubcoolingValueCurrentUnits;
            }
        }
        /// <summary>
        /// Same rule as the superheat target label. The value is a difference and is converted as
        /// one.
        /// </summary>
        public string sSubcoolingTargetValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(SettingsData.dSubcoolingTargetTemperatureDegsC.Value))
                {
                    return "Target: ----";
                }
                else
                {
                    return string.Format("Target: {0:F1} {1}", SettingsData.ConvertDegCDifferenceToCurrentUnits(SettingsData.dSubcoolingTargetTemperatureDegsC.Value), sTemperatureUnits);
                }
            }
        }
        /// <summary>
        /// Mirrors the superheat target command, but reads and writes
        /// dSubcoolingTargetTemperatureDegsC.
        /// </summary>
        public RelayCommand SubcoolingTargetValueTapCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    double dValue = 0;
                    var promptConfig = new PromptConfig
                    {
                        Title = "Subcooling Target (" + sTemperatureUnits + ")",
                        Message = "(Value must be a number)",
                        Text = double.IsNegativeInfinity(SettingsData.dSubcoolingTargetTemperatureDegsC.Value) ? "" : string.Format("{0:F1}", SettingsData.ConvertDegCDifferenceToCurrentUnits(SettingsData.dSubcoolingTargetTemperatureDegsC.Value)),
                        OkText = "Set",
                        OnTextChanged = args =>
                        {
                            // Same current-culture validation as the superheat prompt.
                            args.IsValid = !string.IsNullOrEmpty(args.Value) && Double.TryParse(args.Value, out dValue);
                        }
                    };


                    var result = await _userDialogs.PromptAsync(promptConfig);
                    if (result.Ok)
                    {
                        // The parse and unit rules are the same as for the superheat target.
                        if (Double.TryParse(result.Text, out dValue))
                        {
                            if (App.SettingsData.iTemperatureUnits == TEMPERATUREUNITS.DegF)
                                dValue = SettingsData.ConvertDegFToDegCDifference(dValue);


                            App.SettingsData.dSubcoolingTargetTemperatureDegsC = dValue;
                        }
                        else
                        {
                            App.SettingsData.dSubcoolingTargetTemperatureDegsC = double.NegativeInfinity;
                        }
                    }
                    else
                    {
                        // As with superheat, cancelling clears the subcooling target.
                        App.SettingsData.dSubcoolingTargetTemperatureDegsC = double.NegativeInfinity;
                    }



                });
            }
        }

        public string sLiquidLinePressureBLESerialNumberValue { get { return m_LiquidLinePressureBLE.bConnectedAndReady ? "SP670: " + m_LiquidLinePressureBLE.sSerialNumber : ""; } }
        public string sLiquidLinePressureBLEBatteryValue { get { return m_LiquidLinePressureBLE.bConnectedAndReady ? "Battery: " + m_LiquidLinePressureBLE.sBatteryPercentage : ""; } }

        /// <summary>
        /// The zeroed liquid line pressure in PSI, read by the liquid saturation getter and copied
        /// into the report.
        /// </summary>
        private double _dLiquidLinePressurePSI = double.NegativeInfinity;
        private string _sLiquidLinePressureValueCurrentUnits = "----";
        public string sLiquidLinePressureValueCurrentUnits
        {
            get
            {
                // Same no-reading, parse, zero and range rules as the suction getter, but with the
                // liquid line's own offset.
                if (m_LiquidLinePressureBLE.sCharacteristicReading == "" || m_LiquidLinePressureBLE.sCharacteristicReading.Contains("nan"))
                {
                    _sLiquidLinePressureValueCurrentUnits = "----";
                    _dLiquidLinePressurePSI = double.NegativeInfinity;
                }
                else
                {
                    if (!Double.TryParse(m_LiquidLinePressureBLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dLiquidLinePressurePSI))
                    {
                        _sLiquidLinePressureValueCurrentUnits = "----";
                        _dLiquidLinePressurePSI = double.NegativeInfinity;
                    }
                    else
                    {
                        _dLiquidLinePressurePSI = _dLiquidLinePressurePSI - _dLiquidLinePressureZeroingValuePSI;
                        if (_dLiquidLinePressurePSI < SettingsData.SelectedRefrigerantType.dPSIGLowLimit || _dLiquidLinePressurePSI > SettingsData.SelectedRefrigerantType.dPSIGHighLimit)
                        {
                            _sLiquidLinePressureValueCurrentUnits = sOutofRangeText;
                            _dLiquidLinePressurePSI = double.NegativeInfinity;
                        }
                        else 
                        { 
                            // The precision branches below match those in the suction getter, so
                            // both lines display a given pressure the same way.
                            var convertedValue = _dLiquidLinePressurePSI * SettingsData.fHighPressureUnitsMultiplierFromPSI;
                            if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.PSI)
                            {
                                _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F1}", convertedValue);
                            }
                            else if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.BAR)
                            {
                                if (Math.Abs(convertedValue) < 30)
                                    _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F2}", convertedValue);
                                else
                                    _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F1}", convertedValue);

                            }
                            else if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MPA)
                            {
                                if (Math.Abs(convertedValue) < 3)
                                    _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F3}", convertedValue);
                                else
                                    _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F2}", convertedValue);
                            }
                            else if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.KPA)
                            {
                                if (Math.Abs(convertedValue) < 3)
                                {
                                    _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F3}", convertedValue);
                                }
                                else
                                {
                                    _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F2}", convertedValue);
                                }
                            }
                            else if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.INHG)
                            {
                                if (Math.Abs(convertedValue) < 1)
                                    _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F3}", convertedValue);
                                else
                                    _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F2}", convertedValue);
                            }
                            else if (SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MMHG)
                            {
                                if (Math.Abs(convertedValue) < 30)
                                    _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F2}", convertedValue);
                                else
                                    _sLiquidLinePressureValueCurrentUnits = string.Format("{0:F1}", convertedValue);
                            }

                            _sLiquidLinePressureValueCurrentUnits = _sLiquidLinePressureValueCurrentUnits + " " + sPressureUnits;
                        }
                    }
                }
                return _sLiquidLinePressureValueCurrentUnits;
            }
        }

        private double _dLiquidLinePressureZeroingValuePSI = 0;
        public RelayCommand OnLiquidLinePressureZeroButtonClicked => new RelayCommand(LiquidLinePressureZeroButtonClicked);
        /// <summary>
        /// The same rule applies as suction zeroing: the raw reading becomes the offset, or the
        /// offset is 0 when there is no usable reading.
        /// </summary>
        private void LiquidLinePressureZeroButtonClicked()
        {
            if (m_LiquidLinePressureBLE.sCharacteristicReading == "" || m_LiquidLinePressureBLE.sCharacteristicReading.Contains("nan"))
            {
                _dLiquidLinePressureZeroingValuePSI = 0;
                return;
            }


            //Get Raw PSI reading
            double dRawPSIReading = 0;
            if (!Double.TryParse(m_LiquidLinePressureBLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out dRawPSIReading))
            {
                _dLiquidLinePressureZeroingValuePSI = 0;
                return;
            }

            //Store
            _dLiquidLinePressureZeroingValuePSI = dRawPSIReading;

        }

        public string sLiquidLineTemperatureBLESerialNumberValue { get { return m_LiquidLineTemperatureBLE.bConnectedAndReady ? "SP323: " + m_LiquidLineTemperatureBLE.sSerialNumber : ""; } }
        public string sLiquidLineTemperatureBLEBatteryValue { get { return m_LiquidLineTemperatureBLE.bConnectedAndReady ? "Battery: " + m_LiquidLineTemperatureBLE.sBatteryPercentage : ""; } }

        /// <summary>
        /// The liquid line temperature in °C, with the same sentinel strings treated as no reading
        /// as on the suction line.
        /// </summary>
        private double _dLiquidLineTemperatureDegsC = double.NegativeInfinity;
        private string _sLiquidLineTemperatureValueCurrentUnits = "----";
        public string sLiquidLineTemperatureValueCurrentUnits
        {
            get
            {
                if (m_LiquidLineTemperatureBLE.sCharacteristicReading == "" || m_LiquidLineTemperatureBLE.sCharacteristicReading.Contains("nan") ||
                    m_LiquidLineTemperatureBLE.sCharacteristicReading == "8999.00" || m_LiquidLineTemperatureBLE.sCharacteristicReading == "-8999.00" ||
                    m_LiquidLineTemperatureBLE.sCharacteristicReading == "9999.00" || m_LiquidLineTemperatureBLE.sCharacteristicReading == "-9999.00")
                {
                    _sLiquidLineTemperatureValueCurrentUnits = "----";
                    _dLiquidLineTemperatureDegsC = double.NegativeInfinity;
                }
                else
                {
                    if (!Double.TryParse(m_LiquidLineTemperatureBLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dLiquidLineTemperatureDegsC))
                    {
                        _sLiquidLineTemperatureValueCurrentUnits = "----";
                        _dLiquidLineTemperatureDegsC = double.NegativeInfinity;
                    }
                    else
                    {
                        _sLiquidLineTemperatureValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dLiquidLineTemperatureDegsC));
                        _sLiquidLineTemperatureValueCurrentUnits = _sLiquidLineTemperatureValueCurrentUnits + " " + sTemperatureUnits;
                    }
                }

                return _sLiquidLineTemperatureValueCurrentUnits;
            }
        }

        /// <summary>
        /// The liquid saturation in °C, looked up from the refrigerant table at the zeroed liquid
        /// line pressure.
        /// </summary>
        private double _dLiquidSaturationTemperatureDegsC = double.NegativeInfinity;
        private string _sLiquidSaturationValueCurrentUnits = "----";
        public string sLiquidSaturationValueCurrentUnits
        {
            get
            {
                // Worked example: with the pressure valid but the line temperature missing, this
                // shows '----', and subcooling then shows '----' as well.
                if (double.IsInfinity(_dLiquidLinePressurePSI) || double.IsInfinity(_dLiquidLineTemperatureDegsC))
                {
                    _sLiquidSaturationValueCurrentUnits = "----";
                    _dLiquidSaturationTemperatureDegsC = double.NegativeInfinity;
                }
                else
                {
                    RefrigerantInfoModel refrigerantInfo = null;
                    try
                    {
                        double dTempFValue = 0;
                        // Same lookup as vapor saturation, called with the liquid line's zeroed
                        // PSI.
                        refrigerantInfo = App.refrigerantDatabase.GetRefrigerantInfo(SettingsData.SelectedRefrigerantType.sRefrigerantName, _dLiquidLinePressurePSI);


                        if (refrigerantInfo == null)
                        {
                            _sLiquidSaturationValueCurrentUnits = "----";
                            _dLiquidSaturationTemperatureDegsC = double.NegativeInfinity;
                        }
                        else 
                        { 

                            // Liquid saturation always uses the liquid column, whatever the
                            // refrigerant.
                            dTempFValue = refrigerantInfo.dLiquidSatuationDegF;

                            _dLiquidSaturationTemperatureDegsC = SettingsData.ConvertDegFToDegC(dTempFValue);

                            _sLiquidSaturationValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dLiquidSaturationTemperatureDegsC));
                            _sLiquidSaturationValueCurrentUnits = _sLiquidSaturationValueCurrentUnits + " " + sTemperatureUnits;
                        }
                    }
                    catch (Exception)
                    {
                        _sLiquidSaturationValueCurrentUnits = "----";
                        _dLiquidSaturationTemperatureDegsC = double.NegativeInfinity;
                    }
                }

                return _sLiquidSaturationValueCurrentUnits;
            }
        }

        #endregion


        #region Enthalpy Variables

        public string sReturnAirBLESerialNumberValue { get { return m_ReturnAirBLE.bConnectedAndReady ? "SP597: " + m_ReturnAirBLE.sSerialNumber : ""; } }
        public string sReturnAirBLEBatteryValue { get { return m_ReturnAirBLE.bConnectedAndReady ? "Battery: " + m_ReturnAirBLE.sBatteryPercentage : ""; } }

        /// <summary>
        /// The return enthalpy in BTU/lb. GetReturnAirBLEDataAndCalcualteOtheValues writes it at
        /// the start of RefreshPage, before any change is raised.
        /// </summary>
        private double _dReturnAirEnthalpyReadingBTULb = double.NegativeInfinity;
        private string _sReturnAirEnthalpyValueCurrentUnits = "----";
        public string sReturnAirEnthalpyValueCurrentUnits
        {
            get
            {
                // The air getters do no parsing. They only format fields that RefreshPage has
                // already computed.
                if (double.IsInfinity(_dReturnAirEnthalpyReadingBTULb))
                {
                    _dReturnAirEnthalpyReadingBTULb = double.NegativeInfinity;
                    _sReturnAirEnthalpyValueCurrentUnits = "----";
                }
                else
                {

                    // Enthalpy is kept in BTU/lb and converted only for display.
                    _sReturnAirEnthalpyValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertBTUlbToCurrentUnits(_dReturnAirEnthalpyReadingBTULb));
                    _sReturnAirEnthalpyValueCurrentUnits = _sReturnAirEnthalpyValueCurrentUnits + " " + sEnthalpyUnits;
                }
                return _sReturnAirEnthalpyValueCurrentUnits;
            }
        }

        /// <summary>
        /// The return RH in percent, parsed from the second part of the probe string.
        /// </summary>
        private double _dReturnAirRelativeHumidityReadingPercentRH = double.NegativeInfinity;
        private string _sReturnAirRelativeHumidityValueCurrentUnits = "----";
        public string sReturnAirRelativeHumidityValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dReturnAirRelativeHumidityReadingPercentRH))
                {
                    _dReturnAirRelativeHumidityReadingPercentRH = double.NegativeInfinity;
                    _sReturnAirRelativeHumidityValueCurrentUnits = "----";
                }
                else
                {
                    // Relative humidity is shown in percent as received, with no unit conversion.
                    _sReturnAirRelativeHumidityValueCurrentUnits = string.Format("{0:F1}", _dReturnAirRelativeHumidityReadingPercentRH);
                    _sReturnAirRelativeHumidityValueCurrentUnits = _sReturnAirRelativeHumidityValueCurrentUnits + " " + sHumidityUnits;
                }

                return _sReturnAirRelativeHumidityValueCurrentUnits;
            }
        }

        /// <summary>
        /// The return dry bulb in °C, taken from the first part of the probe string.
        /// </summary>
        private double _dReturnAirDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sReturnAirDryBulbTemperatureValueCurrentUnits = "----";
        public string sReturnAirDryBulbTemperatureValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dReturnAirDryBulbTemperatureReadingDegsC))
                {
                    _dReturnAirDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
                    _sReturnAirDryBulbTemperatureValueCurrentUnits = "----";
                }
                else
                {
                    _sReturnAirDryBulbTemperatureValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dReturnAirDryBulbTemperatureReadingDegsC));
                    _sReturnAirDryBulbTemperatureValueCurrentUnits = _sReturnAirDryBulbTemperatureValueCurrentUnits + " " + sTemperatureUnits;
                }

                return _sReturnAirDryBulbTemperatureValueCurrentUnits;
            }
        }

        /// <summary>
        /// Wet bulb and dew point come from the psychrometric helper. They are missing whenever dry
        /// bulb or RH is missing.
        /// </summary>
        private double _dReturnAirWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sReturnAirWetBulbTemperatureValueCurrentUnits = "----";
        public string sReturnAirWetBulbTemperatureValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dReturnAirWetBulbTemperatureReadingDegsC))
                {
                    _dReturnAirWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
                    _sReturnAirWetBulbTemperatureValueCurrentUnits = "----";
                }
                else
                {
                    _sReturnAirWetBulbTemperatureValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dReturnAirWetBulbTemperatureReadingDegsC));
                    _sReturnAirWetBulbTemperatureValueCurrentUnits = _sReturnAirWetBulbTemperatureValueCurrentUnits + " " + sTemperatureUnits;
                }

                return _sReturnAirWetBulbTemperatureValueCurrentUnits;
            }
        }

        private double _dReturnAirDewPointTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sReturnAirDewPointTemperatureValueCurrentUnits = "----";
        public string sReturnAirDewPointTemperatureValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dReturnAirDewPointTemperatureReadingDegsC))
                {
                    _dReturnAirDewPointTemperatureReadingDegsC = double.NegativeInfinity;
                    _sReturnAirDewPointTemperatureValueCurrentUnits = "----";
                }
                else
                {
                    _sReturnAirDewPointTemperatureValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dReturnAirDewPointTemperatureReadingDegsC));
                    _sReturnAirDewPointTemperatureValueCurrentUnits = _sReturnAirDewPointTemperatureValueCurrentUnits + " " + sTemperatureUnits;
                }

                return _sReturnAirDewPointTemperatureValueCurrentUnits;
            }
        }

        /// <summary>
        /// Set by CalcualteDeletaTemperaturesDegC from the return wet and dry bulbs and held as a
        /// °C difference.
        /// </summary>
        private double _dReturnAirDeltaTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sReturnAirDeltaTemperatureValueCurrentUnits = "----";
        public string sReturnAirDeltaTemperatureValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dReturnAirDeltaTemperatureReadingDegsC))
                {
                    _dReturnAirDeltaTemperatureReadingDegsC = double.NegativeInfinity;
                    _sReturnAirDeltaTemperatureValueCurrentUnits = "----";
                }
                else
                {
                    // Converted as a difference. Worked example: 5 °C shows as 9.0 with the °F
                    // label.
                    _sReturnAirDeltaTemperatureValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCDifferenceToCurrentUnits(_dReturnAirDeltaTemperatureReadingDegsC));
                    _sReturnAirDeltaTemperatureValueCurrentUnits = _sReturnAirDeltaTemperatureValueCurrentUnits + " " + sTemperatureUnits;
                }

                return _sReturnAirDeltaTemperatureValueCurrentUnits;
            }
        }

        public string sSupplyAirBLESerialNumberValue { get { return m_SupplyAirBLE.bConnectedAndReady ? "SP597: " + m_SupplyAirBLE.sSerialNumber : ""; } }
        public string sSupplyAirBLEBatteryValue { get { return m_SupplyAirBLE.bConnectedAndReady ? "Battery: " + m_SupplyAirBLE.sBatteryPercentage : ""; } }

        /// <summary>
        /// The supply fields mirror the return side and are filled by
        /// GetSupplyAirBLEDataAndCalcualteOtheValues.
        /// </summary>
        private double _dSupplyAirEnthalpyReadingBTULb = double.NegativeInfinity;
        private string _sSupplyAirEnthalpyValueCurrentUnits = "----";
        public string sSupplyAirEnthalpyValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dSupplyAirEnthalpyReadingBTULb))
                {
                    _dSupplyAirEnthalpyReadingBTULb = double.NegativeInfinity;
                    _sSupplyAirEnthalpyValueCurrentUnits = "----";
                }
                else
                {
                    _sSupplyAirEnthalpyValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertBTUlbToCurrentUnits(_dSupplyAirEnthalpyReadingBTULb));
                    _sSupplyAirEnthalpyValueCurrentUnits = _sSupplyAirEnthalpyValueCurrentUnits + " " + sEnthalpyUnits;
                }
                return _sSupplyAirEnthalpyValueCurrentUnits;
            }
        }

        private double _dSupplyAirRelativeHumidityReadingPercentRH = double.NegativeInfinity;
        private string _sSupplyAirRelativeHumidityValueCurrentUnits = "----";
        public string sSupplyAirRelativeHumidityValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dSupplyAirRelativeHumidityReadingPercentRH))
                {
                    _dSupplyAirRelativeHumidityReadingPercentRH = double.NegativeInfinity;
                    _sSupplyAirRelativeHumidityValueCurrentUnits = "----";
                }
                else
                {
                    _sSupplyAirRelativeHumidityValueCurrentUnits = string.Format("{0:F1}", _dSupplyAirRelativeHumidityReadingPercentRH);
                    _sSupplyAirRelativeHumidityValueCurrentUnits = _sSupplyAirRelativeHumidityValueCurrentUnits + " " + sHumidityUnits;
                }

                return _sSupplyAirRelativeHumidityValueCurrentUnits;
            }
        }

        private double _dSupplyAirDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sSupplyAirDryBulbTemperatureValueCurrentUnits = "----";
        public string sSupplyAirDryBulbTemperatureValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dSupplyAirDryBulbTemperatureReadingDegsC))
                {
                    _dSupplyAirDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
                    _sSupplyAirDryBulbTemperatureValueCurrentUnits = "----";
                }
                else
                {
                    _sSupplyAirDryBulbTemperatureValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dSupplyAirDryBulbTemperatureReadingDegsC));
                    _sSupplyAirDryBulbTemperatureValueCurrentUnits = _sSupplyAirDryBulbTemperatureValueCurrentUnits + " " + sTemperatureUnits;
                }

                return _sSupplyAirDryBulbTemperatureValueCurrentUnits;
            }
        }

        private double _dSupplyAirWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sSupplyAirWetBulbTemperatureValueCurrentUnits = "----";
        public string sSupplyAirWetBulbTemperatureValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dSupplyAirWetBulbTemperatureReadingDegsC))
                {
                    _dSupplyAirWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
                    _sSupplyAirWetBulbTemperatureValueCurrentUnits = "----";
                }
                else
                {
                    _sSupplyAirWetBulbTemperatureValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dSupplyAirWetBulbTemperatureReadingDegsC));
                    _sSupplyAirWetBulbTemperatureValueCurrentUnits = _sSupplyAirWetBulbTemperatureValueCurrentUnits + " " + sTemperatureUnits;
                }

                return _sSupplyAirWetBulbTemperatureValueCurrentUnits;
            }
        }

        private double _dSupplyAirDewPointTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sSupplyAirDewPointTemperatureValueCurrentUnits = "----";
        public string sSupplyAirDewPointTemperatureValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dSupplyAirDewPointTemperatureReadingDegsC))
                {
                    _dSupplyAirDewPointTemperatureReadingDegsC = double.NegativeInfinity;
                    _sSupplyAirDewPointTemperatureValueCurrentUnits = "----";
                }
                else
                {
                    _sSupplyAirDewPointTemperatureValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCToCurrentUnits(_dSupplyAirDewPointTemperatureReadingDegsC));
                    _sSupplyAirDewPointTemperatureValueCurrentUnits = _sSupplyAirDewPointTemperatureValueCurrentUnits + " " + sTemperatureUnits;
                }

                return _sSupplyAirDewPointTemperatureValueCurrentUnits;
            }
        }

        /// <summary>
        /// This is return dry bulb minus supply dry bulb, so a positive value means the supply air
        /// is cooler.
        /// </summary>
        private double _dSupplyAirDeltaTemperatureReadingDegsC = double.NegativeInfinity;
        private string _sSupplyAirDeltaTemperatureValueCurrentUnits = "----";
        public string sSupplyAirDeltaTemperatureValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dSupplyAirDeltaTemperatureReadingDegsC))
                {
                    _dSupplyAirDeltaTemperatureReadingDegsC = double.NegativeInfinity;
                    _sSupplyAirDeltaTemperatureValueCurrentUnits = "----";
                }
                else
                {
                    // Worked example: return 24 °C and supply 13 °C give 11.0, or 19.8 with the °F
                    // label. A negative delta is shown as it is, unlike a negative energy value.
                    _sSupplyAirDeltaTemperatureValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertDegCDifferenceToCurrentUnits(_dSupplyAirDeltaTemperatureReadingDegsC));
                    _sSupplyAirDeltaTemperatureValueCurrentUnits = _sSupplyAirDeltaTemperatureValueCurrentUnits + " " + sTemperatureUnits;
                }

                return _sSupplyAirDeltaTemperatureValueCurrentUnits;
            }
        }

        /// <summary>
        /// Energy in BTUh from CalcualteEnergyBTU. A negative result is replaced there by the
        /// missing marker.
        /// </summary>
        private double _dEnergyValueBTUh = double.NegativeInfinity;
        private string _sEnergyValueCurrentUnits = "----";
        public string sEnergyValueCurrentUnits
        {
            get
            {
                if (double.IsInfinity(_dEnergyValueBTUh))
                {
                    _dEnergyValueBTUh = double.NegativeInfinity;
                    _sEnergyValueCurrentUnits = "----";
                }
                else
                {
                    // Energy is kept in BTUh and converted only for display.
                    _sEnergyValueCurrentUnits = string.Format("{0:F1}", SettingsData.ConvertBTUhToCurrentUnits(_dEnergyValueBTUh));
                    _sEnergyValueCurrentUnits = _sEnergyValueCurrentUnits + " " + sEnergyUnits;
                }

                return _sEnergyValueCurrentUnits;
            }
        }

        #endregion

        #region  Initialise

        /// <summary>
        /// Runs when this page is popped. The steps go in order: detach every helper, reset the
        /// container registration, call Cleanup, then disconnect whatever the adapter still lists
        /// as connected.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            // Every helper drops its Bluetooth subscriptions and this page's handlers. A popped
            // page then no longer receives events or refreshes from probes.
            m_SuctionLinePressureBLE.UnsubscribeBLEEvents();
            m_SuctionLinePressureBLE.ConnectedAndReady -= OnSuctionLinePressureConnectedAndReadyBLEHelper;
            m_SuctionLinePressureBLE.ConnectionError -= OnSuctionLinePressureConnectionErrorBLEHelper;
            m_SuctionLinePressureBLE.ConnectionLost -= OnSuctionLinePressureConnectionLostBLEHelper;

            m_SuctionLineTemperatureBLE.UnsubscribeBLEEvents();
            m_SuctionLineTemperatureBLE.ConnectedAndReady -= OnSuctionLineTemperatureConnectedAndReadyBLEHelper;
            m_SuctionLineTemperatureBLE.ConnectionError -= OnSuctionLineTemperatureConnectionErrorBLEHelper;
            m_SuctionLineTemperatureBLE.ConnectionLost -= OnSuctionLineTemperatureConnectionLostBLEHelper;

            m_LiquidLinePressureBLE.UnsubscribeBLEEvents();
            m_LiquidLinePressureBLE.ConnectedAndReady -= OnLiquidLinePressureConnectedAndReadyBLEHelper;
            m_LiquidLinePressureBLE.ConnectionError -= OnLiquidLinePressureConnectionErrorBLEHelper;
            m_LiquidLinePressureBLE.ConnectionLost -= OnLiquidLinePressureConnectionLostBLEHelper;

            m_LiquidLineTemperatureBLE.UnsubscribeBLEEvents();
            m_LiquidLineTemperatureBLE.ConnectedAndReady -= OnLiquidLineTemperatureConnectedAndReadyBLEHelper;
            m_LiquidLineTemperatureBLE.ConnectionError -= OnLiquidLineTemperatureConnectionErrorBLEHelper;
            m_LiquidLineTemperatureBLE.ConnectionLost -= OnLiquidLineTemperatureConnectionLostBLEHelper;

            m_ReturnAirBLE.UnsubscribeBLEEvents();
            m_ReturnAirBLE.ConnectedAndReady -= OnReturnAirConnectedAndReadyBLEHelper;
            m_ReturnAirBLE.ConnectionError -= OnReturnAirConnectionErrorBLEHelper;
            m_ReturnAirBLE.ConnectionLost -= OnReturnAirConnectionLostBLEHelper;

            m_SupplyAirBLE.UnsubscribeBLEEvents();
            m_SupplyAirBLE.ConnectedAndReady -= OnSupplyAirConnectedAndReadyBLEHelper;
            m_SupplyAirBLE.ConnectionError -= OnSupplyAirConnectionErrorBLEHelper;
            m_SupplyAirBLE.ConnectionLost -= OnSupplyAirConnectionLostBLEHelper;

            // The view model is unregistered and registered again in the container. The next
            // navigation to this page therefore gets a new instance and not this one, whose
            // subscriptions were just removed.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<RefrigerationCoolAndHeatPageViewModel>();
            // Registering again right after unregistering leaves the type registered with no
            // instance created. The container builds a new one on the next request.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<RefrigerationCoolAndHeatPageViewModel>();
            Cleanup();

            // Any device still connected through the adapter is also disconnected. This covers
            // devices this page's helpers may not hold. The disconnect calls are started but not
            // awaited.
            foreach (IDevice device in Adapter.ConnectedDevices)
            {
                Adapter.DisconnectDeviceAsync(device);
            }
        }

        /// <summary>
        /// Required: the constructor throws ArgumentNullException if it is null. Connect commands,
        /// report screens and the back sequence all navigate through it.
        /// </summary>
        private INavigationServiceOBDELIA _navigationService;
        /// <summary>
        /// Not checked for null. The target prompts, loading dialogs and report screens all call
        /// it.
        /// </summary>
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// A one-shot timer. PageRefreshTimerCallback re-arms it after each refresh.
        /// </summary>
        private Timer pageRefreshTimer;

        /// <summary>
        /// The gap in milliseconds after each refresh. Worked example: with 1000 and a refresh
        /// taking 50 ms, refreshes start about 1050 ms apart.
        /// </summary>
        private int _pageRefreshmS = 1000;
        /// <summary>
        /// Starts true, but the timer itself is disarmed until StartPageRefreshTimer arms it.
        /// </summary>
        private bool _pageRefreshTimerRunning = true;

        /// <summary>
        /// The base constructor is given the Plugin.BLE adapter. OnPopAsync goes through Adapter to
        /// disconnect leftover devices.
        /// </summary>
        public RefrigerationCoolAndHeatPageViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base(Plugin.BLE.CrossBluetoothLE.Current.Adapter)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));

            _userDialogs = userDialogs;

            // Each handler is removed before it is added. If the same helper already holds this
            // handler, it still ends up subscribed only once and does not fire twice.
            m_SuctionLinePressureBLE.ConnectedAndReady -= OnSuctionLinePressureConnectedAndReadyBLEHelper;
            m_SuctionLinePressureBLE.ConnectedAndReady += OnSuctionLinePressureConnectedAndReadyBLEHelper;
            m_SuctionLinePressureBLE.ConnectionError -= OnSuctionLinePressureConnectionErrorBLEHelper;
            m_SuctionLinePressureBLE.ConnectionError += OnSuctionLinePressureConnectionErrorBLEHelper;
            m_SuctionLinePressureBLE.ConnectionLost -= OnSuctionLinePressureConnectionLostBLEHelper;
            m_SuctionLinePressureBLE.ConnectionLost += OnSuctionLinePressureConnectionLostBLEHelper;


            // The same remove-then-add step repeats for each remaining helper and each of its
            // three events.
            m_SuctionLineTemperatureBLE.ConnectedAndReady -= OnSuctionLineTemperatureConnectedAndReadyBLEHelper;
            m_SuctionLineTemperatureBLE.ConnectedAndReady += OnSuctionLineTemperatureConnectedAndReadyBLEHelper;
            m_SuctionLineTemperatureBLE.ConnectionError -= OnSuctionLineTemperatureConnectionErrorBLEHelper;
            m_SuctionLineTemperatureBLE.ConnectionError += OnSuctionLineTemperatureConnectionErrorBLEHelper;
            m_SuctionLineTemperatureBLE.ConnectionLost -= OnSuctionLineTemperatureConnectionLostBLEHelper;
            m_SuctionLineTemperatureBLE.ConnectionLost += OnSuctionLineTemperatureConnectionLostBLEHelper;

            
            m_LiquidLinePressureBLE.ConnectedAndReady -= OnLiquidLinePressureConnectedAndReadyBLEHelper;
            m_LiquidLinePressureBLE.ConnectedAndReady += OnLiquidLinePressureConnectedAndReadyBLEHelper;
            m_LiquidLinePressureBLE.ConnectionError -= OnLiquidLinePressureConnectionErrorBLEHelper;
            m_LiquidLinePressureBLE.ConnectionError += OnLiquidLinePressureConnectionErrorBLEHelper;
            m_LiquidLinePressureBLE.ConnectionLost -= OnLiquidLinePressureConnectionLostBLEHelper;
            m_LiquidLinePressureBLE.ConnectionLost += OnLiquidLinePressureConnectionLostBLEHelper;

            m_LiquidLineTemperatureBLE.ConnectedAndReady -= OnLiquidLineTemperatureConnectedAndReadyBLEHelper;
            m_LiquidLineTemperatureBLE.ConnectedAndReady += OnLiquidLineTemperatureConnectedAndReadyBLEHelper;
            m_LiquidLineTemperatureBLE.ConnectionError -= OnLiquidLineTemperatureConnectionErrorBLEHelper;
            m_LiquidLineTemperatureBLE.ConnectionError += OnLiquidLineTemperatureConnectionErrorBLEHelper;
            m_LiquidLineTemperatureBLE.ConnectionLost -= OnLiquidLineTemperatureConnectionLostBLEHelper;
            m_LiquidLineTemperatureBLE.ConnectionLost += OnLiquidLineTemperatureConnectionLostBLEHelper;

            m_ReturnAirBLE.ConnectedAndReady -= OnReturnAirConnectedAndReadyBLEHelper;
            m_ReturnAirBLE.ConnectedAndReady += OnReturnAirConnectedAndReadyBLEHelper;
            m_ReturnAirBLE.ConnectionError -= OnReturnAirConnectionErrorBLEHelper;
            m_ReturnAirBLE.ConnectionError += OnReturnAirConnectionErrorBLEHelper;
            m_ReturnAirBLE.ConnectionLost -= OnReturnAirConnectionLostBLEHelper;
            m_ReturnAirBLE.ConnectionLost += OnReturnAirConnectionLostBLEHelper;

            m_SupplyAirBLE.ConnectedAndReady -= OnSupplyAirConnectedAndReadyBLEHelper;
            m_SupplyAirBLE.ConnectedAndReady += OnSupplyAirConnectedAndReadyBLEHelper;
            m_SupplyAirBLE.ConnectionError -= OnSupplyAirConnectionErrorBLEHelper;
            m_SupplyAirBLE.ConnectionError += OnSupplyAirConnectionErrorBLEHelper;
            m_SupplyAirBLE.ConnectionLost -= OnSupplyAirConnectionLostBLEHelper;
            m_SupplyAirBLE.ConnectionLost += OnSupplyAirConnectionLostBLEHelper;

            // The timer is created disarmed. It only starts ticking once an "Initialise-…" message
            // calls StartPageRefreshTimer.
            pageRefreshTimer  = new Timer(new TimerCallback(PageRefreshTimerCallback), null, Timeout.Infinite, Timeout.Infinite);

            #region Register for Scan Page SelectedDevice

            // The notification text must match the sCalledFromViewModel value set by the connect
            // commands, followed by "-Connect". A mismatch means the device picked on the scan
            // page is never connected to any slot.
            Messenger.Default.Register<NotificationMessage<DeviceListItemModel>>(this, (message) =>
            {
                // One message connects at most one slot, and a notification matching none of the
                // six strings is ignored. Line slots use the 'RefrigerationPageViewModel' prefix
                // and air slots use 'CoolAndHeatPageViewModel', even though this one class handles
                // both.
                if (message.Notification == "RefrigerationPageViewModel-m_SuctionLinePressureBLE-Connect")
                    m_SuctionLinePressureBLE.ConnectToDevice(message.Content);
                else if (message.Notification == "RefrigerationPageViewModel-m_SuctionLineTemperatureBLE-Connect")
                    m_SuctionLineTemperatureBLE.ConnectToDevice(message.Content);
                else if (message.Notification == "RefrigerationPageViewModel-m_LiquidLinePressureBLE-Connect")
                    m_LiquidLinePressureBLE.ConnectToDevice(message.Content);
                else if (message.Notification == "RefrigerationPageViewModel-m_LiquidLineTemperatureBLE-Connect")
                    m_LiquidLineTemperatureBLE.ConnectToDevice(message.Content);

                else if (message.Notification == "CoolAndHeatPageViewModel-m_ReturnAirBLE-Connect")
                    m_ReturnAirBLE.ConnectToDevice(message.Content);
                else if (message.Notification == "CoolAndHeatPageViewModel-m_SupplyAirBLE-Connect")
                    m_SupplyAirBLE.ConnectToDevice(message.Content);
            });

            #endregion

            // Plain string messages drive page start-up. They choose the mode, the tab order and
            // whether the current reading is cleared.
            Messenger.Default.Register<string>(this, (message) =>
            {
                if (message == "Initialise-Refrigeration")
                {
                    // The title appears on the first refresh, which StartPageRefreshTimer
                    // schedules with no delay.
                    sPageTitle = "Refrigeration";
                    
                    // In refrigeration mode the superheat/subcooling tab is added first, so it is
                    // the first tab. The cool and heat branch adds the same two pages in the
                    // opposite order.
                    tabbedPages.Children.Add(superheatSubcoolingPage);
                    // Pages are appended to whatever tabbedPages already holds. Nothing here
                    // removes earlier children.
                    tabbedPages.Children.Add(enthalpyPage);
                   
                    // ClearDataReadyForStart ends by stopping the refresh timer.
                    // StartPageRefreshTimer must therefore come after it, or the page would never
                    // refresh.
                    ClearDataReadyForStart();

                    StartPageRefreshTimer();
                }
                else if (message == "Initialise-CoolHeat")
                {
                    // The title differs per mode, and the rest of the branch only swaps the tab
                    // order.
                    sPageTitle = "Cool & Heat";


                    // In cool and heat mode the enthalpy tab is added first, so it is the first
                    // tab.
                    tabbedPages.Children.Add(enthalpyPage);
                    tabbedPages.Children.Add(superheatSubcoolingPage);

                    // The call order is the same as in the refrigeration branch: clear first,
                    // because the clear stops the timer, then start the timer.
                    ClearDataReadyForStart();

                    StartPageRefreshTimer();
                }
                else if (App.SelectedDeviceType == DEVICETYPE.REPORT)
                {
                    // In report mode the message clears currentReading, but only for the two
                    // reading types this page produces. Other strings fall through and are
                    // ignored.
                    if (App.SelectedReadingType == READINGTYPE.SUPERHEATANDSUBCOOLING || App.SelectedReadingType == READINGTYPE.COOLANDHEAT)
                    {
                        if (message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
                            currentReading.ClearDetails();
                    }
                }
            });
            
        }

        /// <summary>
        /// Shared by both 'Initialise-…' branches. It resets every value to missing, clears the
        /// helper readings and zero offsets, and starts auto-connect for saved probes.
        /// </summary>
        private void ClearDataReadyForStart()
        {
            // The report reading is cleared first, so values from an earlier report do not carry
            // into this session.
            currentReading.ClearDetails();

            #region Superheat & Subcooling

            _dSuperheatTemperatureDegsC = double.NegativeInfinity;

            _dSuctionLinePressurePSI = double.NegativeInfinity;
            // A zero offset of 0 means the raw probe pressure is shown unchanged. Each new session
            // starts without the previous session's zeroing.
            _dSuctionLinePressureZeroingValuePSI = 0;

            _dSuctionLineTemperatureDegsC = double.NegativeInfinity;

            _dVaporSaturationTemperatureDegsC = double.NegativeInfinity;

            _dSubcoolingTemperatureDegsC = double.NegativeInfinity;

            _dLiquidLinePressurePSI = double.NegativeInfinity;
            _dLiquidLinePressureZeroingValuePSI = 0;

            _dLiquidLineTemperatureDegsC = double.NegativeInfinity;

            _dLiquidSaturationTemperatureDegsC = double.NegativeInfinity;

            // Clearing each helper empties its reading string. The display getters then fall back
            // to "----" until fresh data arrives.
            m_SuctionLinePressureBLE.Clear();
            m_SuctionLineTemperatureBLE.Clear();
            m_LiquidLinePressureBLE.Clear();
            m_LiquidLineTemperatureBLE.Clear();
           
            // Auto-connect on start happens only when Bluetooth is on and a probe was saved
            // earlier. Guid.Empty means none is saved, which is the state the cancel command
            // leaves behind.
            if (m_SuctionLinePressureBLE.bIsBTTurnedOn && App.SettingsData.guidLastUsedSuctionLinePressureID != Guid.Empty)
            {
                // Set before the title is raised, so ShowAutoConnecting reads true while the probe
                // is not yet ready.
                m_SuctionLinePressureBLE.bAutoReconnectEnabled = true;

                // The initial-connect flag is true only while the title change is raised. During
                // that time the bound title reads "Auto Connecting". It is set back to false at
                // once, so later connection-lost events show the "Connection Lost" wording.
                bSuctionLinePressureInitialAutoConnect = true;
                RaisePropertyChanged("sSuctionLinePressureConnectionLostAutoReconnectingTitle");
                RaisePropertyChanged("bSuctionLinePressureShowAutoConnecting");
                RaisePropertyChanged("bSuctionLinePressureShowManualConnect");
                bSuctionLinePressureInitialAutoConnect = false;

                // The connect call is not awaited. All saved probes start connecting one after
                // another without blocking page setup, and results come back through the
                // ConnectedAndReady, ConnectionError and ConnectionLost events.
                m_SuctionLinePressureBLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedSuctionLinePressureID, App.SettingsData.sLastUsedSuctionLinePressureSN);
            }

            // The same auto-connect sequence repeats for each remaining line probe, each with its
            // own saved id and serial.
            if (m_SuctionLineTemperatureBLE.bIsBTTurnedOn && App.SettingsData.guidLastUsedSuctionLineTemperatureID != Guid.Empty)
            {
                m_SuctionLineTemperatureBLE.bAutoReconnectEnabled = true;

                bSuctionLineTemperatureInitialAutoConnect = true;
                RaisePropertyChanged("sSuctionLineTemperatureConnectionLostAutoReconnectingTitle");
                RaisePropertyChanged("bSuctionLineTemperatureShowAutoConnecting");
                RaisePropertyChanged("bSuctionLineTemperatureShowManualConnect");
                bSuctionLineTemperatureInitialAutoConnect = false;


                m_SuctionLineTemperatureBLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedSuctionLineTemperatureID, App.SettingsData.sLastUsedSuctionLineTemperatureSN);
            }

            if (m_LiquidLinePressureBLE.bIsBTTurnedOn && App.SettingsData.guidLastUsedLiquidLinePressureID != Guid.Empty)
            {
                m_LiquidLinePressureBLE.bAutoReconnectEnabled = true;

                bLiquidLinePressureInitialAutoConnect = true;
                RaisePropertyChanged("sLiquidLinePressureConnectionLostAutoReconnectingTitle");
                RaisePropertyChanged("bLiquidLinePressureShowAutoConnecting");
                RaisePropertyChanged("bLiquidLinePressureShowManualConnect");
                bLiquidLinePressureInitialAutoConnect = false;
                
                m_LiquidLinePressureBLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedLiquidLinePressureID, App.SettingsData.sLastUsedLiquidLinePressureSN);
            }

            if (m_LiquidLineTemperatureBLE.bIsBTTurnedOn && App.SettingsData.guidLastUsedLiquidLineTemperatureID != Guid.Empty)
            {
                m_LiquidLineTemperatureBLE.bAutoReconnectEnabled = true;

                bLiquidLineTemperatureInitialAutoConnect = true;
                RaisePropertyChanged("sLiquidLineTemperatureConnectionLostAutoReconnectingTitle");
                RaisePropertyChanged("bLiquidLineTemperatureShowAutoConnecting");
                RaisePropertyChanged("bLiquidLineTemperatureShowManualConnect");
                bLiquidLineTemperatureInitialAutoConnect = false;


                m_LiquidLineTemperatureBLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedLiquidLineTemperatureID, App.SettingsData.sLastUsedLiquidLineTemperatureSN);
            }

            #endregion

            #region Enthalpy

            // Air values are reset the same way. Worked example: an empty helper reading splits
            // into a single part, so the next refresh keeps every air value missing.
            _dReturnAirEnthalpyReadingBTULb = double.NegativeInfinity;

            _dReturnAirRelativeHumidityReadingPercentRH = double.NegativeInfinity;

            _dReturnAirDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
            _dReturnAirWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
            _dReturnAirDewPointTemperatureReadingDegsC = double.NegativeInfinity;

            _dReturnAirDeltaTemperatureReadingDegsC = double.NegativeInfinity;


            _dSupplyAirEnthalpyReadingBTULb = double.NegativeInfinity;

            _dSupplyAirRelativeHumidityReadingPercentRH = double.NegativeInfinity;

            _dSupplyAirDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
            _dSupplyAirWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
            _dSupplyAirDewPointTemperatureReadingDegsC = double.NegativeInfinity;
            
            _dSupplyAirDeltaTemperatureReadingDegsC = double.NegativeInfinity;

            _dEnergyValueBTUh = double.NegativeInfinity;

            m_ReturnAirBLE.Clear();
            m_SupplyAirBLE.Clear();

            // Air probes auto-connect under the same conditions as the line probes: Bluetooth on
            // and a saved id that is not Guid.Empty.
            if (m_ReturnAirBLE.bIsBTTurnedOn && App.SettingsData.guidLastUsedReturnAirID != Guid.Empty)
            {
                m_ReturnAirBLE.bAutoReconnectEnabled = true;

                bReturnAirInitialAutoConnect = true;
                RaisePropertyChanged("sReturnAirConnectionLostAutoReconnectingTitle");
                RaisePropertyChanged("bReturnAirShowAutoConnecting");
                RaisePropertyChanged("bReturnAirShowManualConnect");
                bReturnAirInitialAutoConnect = false;

                m_ReturnAirBLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedReturnAirID, App.SettingsData.sLastUsedReturnAirSN);
            }

            if (m_SupplyAirBLE.bIsBTTurnedOn && App.SettingsData.guidLastUsedSupplyAirID != Guid.Empty)
            {
                m_SupplyAirBLE.bAutoReconnectEnabled = true;

                bSupplyAirInitialAutoConnect = true;
                RaisePropertyChanged("sSupplyAirConnectionLostAutoReconnectingTitle");
                RaisePropertyChanged("bSupplyAirShowAutoConnecting");
                RaisePropertyChanged("bSupplyAirShowManualConnect");
                bSupplyAirInitialAutoConnect = false;

                m_SupplyAirBLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedSupplyAirID, App.SettingsData.sLastUsedSupplyAirSN);
            }
            #endregion 

            // The refresh timer is stopped here as the last step of the reset. Callers that want
            // live updates must start it again afterwards.
            StopPageRefreshTimer();
        }

        /// <summary>
        /// Creates the two tab pages. The 'Initialise-…' handler adds these fields to tabbedPages,
        /// so this needs to run before that message.
        /// </summary>
        public void InitialiseTabbedPages()
        {
            superheatSubcoolingPage = new RefrigerationSuperheatSubcoolingContentPage();
            enthalpyPage = new CoolAndHeatEnthalpyContentPage();
        }

        /// <summary>
        /// Changing tabs sets the global reading type. That type controls which probes the report
        /// button needs and what a report clears.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            // Pages of any other type leave App.SelectedReadingType unchanged but still trigger a
            // refresh.
            if (currentPage is RefrigerationSuperheatSubcoolingContentPage)
                App.SelectedReadingType = READINGTYPE.SUPERHEATANDSUBCOOLING;
            else if (currentPage is CoolAndHeatEnthalpyContentPage)
                App.SelectedReadingType = READINGTYPE.COOLANDHEAT;

            // The refresh raises bReportButtonEnabled, so the button switches to the new tab's
            // probe rule at once.
            RefreshPage();
        }
        #endregion 

        #region Page Refresh Timer

        private void StartPageRefreshTimer()
        {
            // The flag is set before the timer is armed, so the immediate callback finds it true.
            _pageRefreshTimerRunning = true;
            // A due time of 0 gives the first refresh at once. The callback then re-arms itself
            // every _pageRefreshmS.
            pageRefreshTimer.Change(0, Timeout.Infinite);
        }
        private void StopPageRefreshTimer()
        {
            // The flag is cleared first. Change then disarms the timer, and a callback already
            // posted to the UI thread finds the flag false.
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void PageRefreshTimerCallback(object info)
        {
            // The timer is one-shot. It is re-armed only after RefreshPage finishes on the UI
            // thread, so two refreshes never run at once. The interval runs from the end of one
            // refresh to the start of the next.
            Device.BeginInvokeOnMainThread(() =>
            {
                // A callback can already be queued when StopPageRefreshTimer runs. This flag check
                // makes that late callback do nothing and stops it from re-arming the timer.
                if (_pageRefreshTimerRunning)
                {
                    RefreshPage();

                    // Timeout.Infinite as the period keeps the timer one-shot, so the next tick
                    // exists only because this line ran.
                    pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
                }
            });
        }

        #endregion

        /// <summary>
        /// Air values, deltas and energy are computed into fields before any change is raised,
        /// because their getters only format. The line getters compute while they are being raised,
        /// so the order of the raises below matters.
        /// </summary>
        public void RefreshPage()
        {
            // Return and supply both run before the delta and energy steps, which read values from
            // both sides.
            GetReturnAirBLEDataAndCalcualteOtheValues();
            GetSupplyAirBLEDataAndCalcualteOtheValues();
            // The delta step reads the return wet bulb written by the return step just above.
            CalcualteDeletaTemperaturesDegC();
            CalcualteEnergyBTU();

            RaisePropertyChanged("sPageTitle");

            #region Superheat & Subcoold
            RaisePropertyChanged("sSuctionLinePressureBLESerialNumberValue");
            RaisePropertyChanged("sSuctionLinePressureBLEBatteryValue");
            // Raised before vapor saturation, whose getter reads the PSI that this getter writes.
            RaisePropertyChanged("sSuctionLinePressureValueCurrentUnits");
            
            RaisePropertyChanged("sSuctionLineTemperatureBLESerialNumberValue");
            RaisePropertyChanged("sSuctionLineTemperatureBLEBatteryValue");
            // The temperature is raised before saturation and superheat, which both read the °C
            // value this getter writes.
            RaisePropertyChanged("sSuctionLineTemperatureValueCurrentUnits");

            RaisePropertyChanged("sVaporSaturationValueCurrentUnits");

            // Superheat and subcooling are worked out from their line's pressure, temperature and saturation,
            // so each is raised after those getters have updated them.
            RaisePropertyChanged("sSuperheatValueCurrentUnits");
            RaisePropertyChanged("sSuperheatTargetValueCurrentUnits");

            RaisePropertyChanged("sLiquidLinePressureBLESerialNumberValue");
            RaisePropertyChanged("sLiquidLinePressureBLEBatteryValue");
            RaisePropertyChanged("sLiquidLinePressureValueCurrentUnits");

            RaisePropertyChanged("sLiquidLineTemperatureBLESerialNumberValue");
            RaisePropertyChanged("sLiquidLineTemperatureBLEBatteryValue");
            RaisePropertyChanged("sLiquidLineTemperatureValueCurrentUnits");

            // Raised after both liquid line getters, for the same reason as on the suction side.
            RaisePropertyChanged("sLiquidSaturationValueCurrentUnits");

            RaisePropertyChanged("sSubcoolingValueCurrentUnits");
            RaisePropertyChanged("sSubcoolingTargetValueCurrentUnits");
            #endregion

            #region Cool & Heat
            RaisePropertyChanged("sReturnAirBLESerialNumberValue");
            RaisePropertyChanged("sReturnAirBLEBatteryValue");
            // The air getters below only format fields that were computed at the top of this
            // method.
            RaisePropertyChanged("sReturnAirEnthalpyValueCurrentUnits");
            RaisePropertyChanged("sReturnAirRelativeHumidityValueCurrentUnits");
            RaisePropertyChanged("sReturnAirDryBulbTemperatureValueCurrentUnits");
            RaisePropertyChanged("sReturnAirWetBulbTemperatureValueCurrentUnits");
            RaisePropertyChanged("sReturnAirDewPointTemperatureValueCurrentUnits");
            RaisePropertyChanged("sReturnAirDeltaTemperatureValueCurrentUnits");

            RaisePropertyChanged("sSupplyAirBLESerialNumberValue");
            RaisePropertyChanged("sSupplyAirBLEBatteryValue");
            RaisePropertyChanged("sSupplyAirEnthalpyValueCurrentUnits");
            RaisePropertyChanged("sSupplyAirRelativeHumidityValueCurrentUnits");
            RaisePropertyChanged("sSupplyAirDryBulbTemperatureValueCurrentUnits");
            RaisePropertyChanged("sSupplyAirWetBulbTemperatureValueCurrentUnits");
            RaisePropertyChanged("sSupplyAirDewPointTemperatureValueCurrentUnits");
            RaisePropertyChanged("sSupplyAirDeltaTemperatureValueCurrentUnits");

            RaisePropertyChanged("sEnergyValueCurrentUnits");
            #endregion

            // Raised last. It depends only on helper readiness and the selected reading type.
            RaisePropertyChanged("bReportButtonEnabled");
        }


        /// <summary>
        /// Parses the return probe's two-part string into RH and dry bulb, then derives wet bulb,
        /// dew point and enthalpy. The delta field is cleared here only on a bad split, and
        /// CalcualteDeletaTemperaturesDegC sets it afterwards.
        /// </summary>
        public void GetReturnAirBLEDataAndCalcualteOtheValues()
        {
            string sReadingDryBulbTemperature = "";
            string sReadingRelativeHumidity = "";

            // The air probe sends "drybulb,humidity" as one comma-separated string. Any other
            // number of parts clears every air value for that probe.
            var strReadings = m_ReturnAirBLE.sCharacteristicReading.Split(',');

            // Worked example: '23.5,45.0' splits into two parts and is accepted. '23.5' alone, or
            // an empty string, splits into one part and is rejected.
            if (strReadings.Length != 2)
            {
                _dReturnAirEnthalpyReadingBTULb = double.NegativeInfinity;

                _dReturnAirRelativeHumidityReadingPercentRH = double.NegativeInfinity;

                _dReturnAirDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
                _dReturnAirWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
                _dReturnAirDewPointTemperatureReadingDegsC = double.NegativeInfinity;

                _dReturnAirDeltaTemperatureReadingDegsC = double.NegativeInfinity;
            }
            else
            {
                // Part 0 is the dry bulb in °C and part 1 is relative humidity in percent.
                // Swapping them would feed humidity into the psychrometric calculation as a
                // temperature.
                sReadingDryBulbTemperature = strReadings[0];
                sReadingRelativeHumidity = strReadings[1];
            }

          
            // When the split failed, both strings are still "". The parses then fail, and both
            // inputs become the "no value" marker.
            if (!double.TryParse(sReadingRelativeHumidity, NumberStyles.Float, CultureInfo.InvariantCulture, out _dReturnAirRelativeHumidityReadingPercentRH))
            {
                _dReturnAirRelativeHumidityReadingPercentRH = double.NegativeInfinity;
            }

            if (!double.TryParse(sReadingDryBulbTemperature, NumberStyles.Float, CultureInfo.InvariantCulture, out _dReturnAirDryBulbTemperatureReadingDegsC))
            {
                _dReturnAirDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
            }

            // Wet bulb, dew point and enthalpy are calculated only when both dry bulb and humidity
            // are valid; otherwise they have no value either.
            if (double.IsInfinity(_dReturnAirRelativeHumidityReadingPercentRH) || double.IsInfinity(_dReturnAirDryBulbTemperatureReadingDegsC))
            {
                _dReturnAirWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
                _dReturnAirDewPointTemperatureReadingDegsC = double.NegativeInfinity;
                _dReturnAirEnthalpyReadingBTULb = double.NegativeInfinity;
                return;
            }

            // Wet bulb, dew point and enthalpy all come from one calculation based on dry bulb and
            // RH. The enthalpy is in BTU/lb, and the two temperatures are in °C.
            var dWetDewEnthalpy = GlobalHelper.CalculateWetDewAndEnthalpy(_dReturnAirDryBulbTemperatureReadingDegsC, _dReturnAirRelativeHumidityReadingPercentRH);

            _dReturnAirWetBulbTemperatureReadingDegsC = dWetDewEnthalpy.dWETBulbTemperatureDegsC;
            _dReturnAirDewPointTemperatureReadingDegsC = dWetDewEnthalpy.dDewbulbTemperatureDegsC;
            _dReturnAirEnthalpyReadingBTULb = dWetDewEnthalpy.dEnthalpyBTULb;
        }
        /// <summary>
        /// Same as the return side, for the supply probe. It does not touch the supply delta, which
        /// CalcualteDeletaTemperaturesDegC recomputes on each refresh.
        /// </summary>
        public void GetSupplyAirBLEDataAndCalcualteOtheValues()
        {
            string sReadingDryBulbTemperature = "";
            string sReadingRelativeHumidity = "";

            var strReadings = m_SupplyAirBLE.sCharacteristicReading.Split(',');
            
            if (strReadings.Length != 2)
            {
                _dSupplyAirEnthalpyReadingBTULb = double.NegativeInfinity;

                _dSupplyAirRelativeHumidityReadingPercentRH = double.NegativeInfinity;

                _dSupplyAirDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
                _dSupplyAirWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
                _dSupplyAirDewPointTemperatureReadingDegsC = double.NegativeInfinity;
            }
            else
            {
                sReadingDryBulbTemperature = strReadings[0];
                sReadingRelativeHumidity = strReadings[1];
            }
            
            // This follows the same parse and fallback rules as the return air probe.
            if (!double.TryParse(sReadingRelativeHumidity, NumberStyles.Float, CultureInfo.InvariantCulture, out _dSupplyAirRelativeHumidityReadingPercentRH))
            {
                _dSupplyAirRelativeHumidityReadingPercentRH = double.NegativeInfinity;
            }

            if (!double.TryParse(sReadingDryBulbTemperature, NumberStyles.Float, CultureInfo.InvariantCulture, out _dSupplyAirDryBulbTemperatureReadingDegsC))
            {
                _dSupplyAirDryBulbTemperatureReadingDegsC = double.NegativeInfinity;
            }

            if (double.IsInfinity(_dSupplyAirRelativeHumidityReadingPercentRH) || double.IsInfinity(_dSupplyAirDryBulbTemperatureReadingDegsC))
            {
                _dSupplyAirWetBulbTemperatureReadingDegsC = double.NegativeInfinity;
                _dSupplyAirDewPointTemperatureReadingDegsC = double.NegativeInfinity;
                _dSupplyAirEnthalpyReadingBTULb = double.NegativeInfinity;
                return;
            }

            // The same psychrometric helper as the return side. Only the inputs differ.
            var dWetDewEnthalpy = GlobalHelper.CalculateWetDewAndEnthalpy(_dSupplyAirDryBulbTemperatureReadingDegsC, _dSupplyAirRelativeHumidityReadingPercentRH);

            _dSupplyAirWetBulbTemperatureReadingDegsC = dWetDewEnthalpy.dWETBulbTemperatureDegsC;
            _dSupplyAirDewPointTemperatureReadingDegsC = dWetDewEnthalpy.dDewbulbTemperatureDegsC;
            _dSupplyAirEnthalpyReadingBTULb = dWetDewEnthalpy.dEnthalpyBTULb;
        }

        /// <summary>
        /// Estimates the heat moved by the air stream in BTUh, using a fixed 400 airflow. The dry
        /// bulbs choose between an enthalpy formula for cooling and a sensible heat formula for
        /// heating.
        /// </summary>
        public void CalcualteEnergyBTU()
        {
            //Assumed airflow 400cfm
            double dAssumedAirflow = 400;

            // Check for values we need
            if (double.IsInfinity(_dReturnAirDryBulbTemperatureReadingDegsC) || double.IsInfinity(_dSupplyAirDryBulbTemperatureReadingDegsC) || double.IsInfinity(_dReturnAirEnthalpyReadingBTULb) || double.IsInfinity(_dSupplyAirEnthalpyReadingBTULb))
            {
                // Any one missing input makes energy missing. Worked example: with the supply
                // probe disconnected, energy shows '----' even while the return values show.
                _dEnergyValueBTUh = double.NegativeInfinity;
                // Worked cooling case: return 28.0 and supply 22.0 BTU/lb give 400 × 4.5 × 6.0 =
                // 10800. Worked heating case: supply 35 °C and return 20 °C give 15 × 1.8 = 27 °F,
                // and 400 × 1.08 × 27 = 11664. Equal dry bulbs take the heating branch and give 0.
                // A cooling case whose supply enthalpy is above the return enthalpy comes out
                // negative and ends as missing.
                return;
            }

            //First check to see if cooling or heating is happening to get the correct formula.
            //Return dry bulb greater than supply dry bulb means cooling needs to take place.
            //Return dry bulb lower than supply dry bulb means heating needs to take place.
            if (_dReturnAirDryBulbTemperatureReadingDegsC > _dSupplyAirDryBulbTemperatureReadingDegsC)
            {
                //Cooling Needs to Occur (Return Air Enthalpy - Supply Air Enthalpy) * (Assumed Airflow) * (Air Density) * (60 Minutes) 
                //                       (Return Air Enthalpy - Supply Air Enthalpy) * (Assumed Airflow) * (4.5 assumed density factored into 1 number) = BTU/hr
                _dEnergyValueBTUh = dAssumedAirflow * 4.5 * (_dReturnAirEnthalpyReadingBTULb - _dSupplyAirEnthalpyReadingBTULb);
            }
            else
            {
                //Heating Needs to Occur (Air Sensible Heat Factor) * (Assumed Airflow) * (Supply Air Temperature - Return Air Temperature)
                //                       (1.08) * (Assumed Airflow) * (Supply Air Temperature - Return Air Temperature) = BTU/hr
                _dEnergyValueBTUh = dAssumedAirflow * 1.08 * (_dSupplyAirDryBulbTemperatureReadingDegsC - _dReturnAirDryBulbTemperatureReadingDegsC) * 1.8;
            }


            //Just in case. No negatives.
            if (_dEnergyValueBTUh < 0)
                _dEnergyValueBTUh = double.NegativeInfinity;
        }

        /// <summary>
        /// Both values need return dry bulb, supply dry bulb and return wet bulb. If any one is
        /// missing, both deltas are cleared.
        /// </summary>
        public void CalcualteDeletaTemperaturesDegC()
        {
            // Check for values we need
            if (double.IsInfinity(_dReturnAirDryBulbTemperatureReadingDegsC) || double.IsInfinity(_dSupplyAirDryBulbTemperatureReadingDegsC) ||
                double.IsInfinity(_dReturnAirWetBulbTemperatureReadingDegsC))
            {
                // Missing supply wet bulb does not matter, because only the return wet bulb feeds
                // the formula.
                _dReturnAirDeltaTemperatureReadingDegsC = double.NegativeInfinity;
                _dSupplyAirDeltaTemperatureReadingDegsC = double.NegativeInfinity;
                return;
            }


            //Polynomial Formula, in °F: the bulbs go in as °F and the result is a °F difference
            // - (0.02284 * (Return Wet Bulb * Return Wet Bulb) ) + (2.199505 * Return Wet Bulb) + (0.543892 * Return Dry Bulb) 
            double dReturnAirWetBulbDegF = _dReturnAirWetBulbTemperatureReadingDegsC * 1.8 + 32;
            // Both bulbs are converted to °F with ×1.8 + 32 before the polynomial. Worked example:
            // a wet bulb of 17 °C becomes 62.6 °F, and a dry bulb of 24 °C becomes 75.2 °F.
            double dReturnAirDryBulbDegF = _dReturnAirDryBulbTemperatureReadingDegsC * 1.8 + 32;
            // With those inputs the sum is −70.1036 − 89.5045 + 137.6890 + 40.9007 ≈ 18.98 °F.
            // That is stored as about 10.55 °C difference and shows 19.0 in °F.
            _dReturnAirDeltaTemperatureReadingDegsC = SettingsData.ConvertDegFToDegCDifference(-70.1036 - (Math.Pow(dReturnAirWetBulbDegF, 2) * 0.02284) + (dReturnAirWetBulbDegF * 2.199505) + (dReturnAirDryBulbDegF * 0.543892));


            //Distance value
            _dSupplyAirDeltaTemperatureReadingDegsC = _dReturnAirDryBulbTemperatureReadingDegsC - _dSupplyAirDryBulbTemperatureReadingDegsC;
        }

        #region Superheat And Subcooling

        #region Suction Pressure

        public RelayCommand OnConnectSuctionLinePressureButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // If the probe is already ready, the command does nothing.
                    if (!m_SuctionLinePressureBLE.bConnectedAndReady)
                    {
                        // The scan page opens only if Bluetooth permission is granted on Android.
                        // On other platforms no check is made here.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            // A denied permission ends the command before the shared scan page is
                            // touched.
                            if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
                                return;
                        }

                        // The scan page is shared. It is reset, told which slot called it, and
                        // filtered to this probe model. The chosen device comes back as a
                        // "-Connect" message.
                        App.VMLocator.SelectableScanPageVM.Clear();
                        // Paired with the
                        // 'RefrigerationPageViewModel-m_SuctionLinePressureBLE-Connect' test in
                        // the constructor's handler.
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "RefrigerationPageViewModel-m_SuctionLinePressureBLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP670 = true;
                        // The command ends once navigation completes. The chosen device arrives
                        // later through the messenger and is not returned here.
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        public RelayCommand OnSuctionLinePressureCancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Cancelling also forgets the saved probe. Guid.Empty stops the next start
                    // from auto-connecting to it.
                    if (m_SuctionLinePressureBLE.cancellationTokenAttemptReconnect != null)
                        m_SuctionLinePressureBLE.cancellationTokenAttemptReconnect.Cancel();


                    // With the serial cleared, the reconnect title for this slot ends with
                    // 'SP670:' and no number until a probe connects again.
                    App.SettingsData.guidLastUsedSuctionLinePressureID = Guid.Empty;
                    App.SettingsData.sLastUsedSuctionLinePressureSN = "";

                    // Turning auto-reconnect off moves the UI from the auto-connecting state to
                    // the manual-connect state while the probe is not ready.
                    m_SuctionLinePressureBLE.bAutoReconnectEnabled = false;
                    RaisePropertyChanged("bSuctionLinePressureShowAutoConnecting");
                    RaisePropertyChanged("bSuctionLinePressureShowManualConnect");
                });
            }
        }
        /// <summary>
        /// The connected probe's id and serial are saved. The next session's start-up then
        /// auto-connects to it, and the reconnect title shows its serial.
        /// </summary>
        private void OnSuctionLinePressureConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            // _selectedDevice is read directly. The handler relies on the helper holding a
            // selected device whenever it reports ready.
            App.SettingsData.guidLastUsedSuctionLinePressureID = m_SuctionLinePressureBLE._selectedDevice.Id;
            App.SettingsData.sLastUsedSuctionLinePressureSN = m_SuctionLinePressureBLE._selectedDevice.sSN;

            RaisePropertyChanged("bSuctionLinePressureConnected");
            RaisePropertyChanged("bSuctionLinePressureShowAutoConnecting");
            RaisePropertyChanged("bSuctionLinePressureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Error and loss events raise the title too. The title switches wording once the
        /// initial-connect flag has been reset.
        /// </summary>
        private void OnSuctionLinePressureConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sSuctionLinePressureConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bSuctionLinePressureConnected");
            RaisePropertyChanged("bSuctionLinePressureShowAutoConnecting");
            RaisePropertyChanged("bSuctionLinePressureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Same raises as the error handler, including the title, so both events refresh the same
        /// set of bindings.
        /// </summary>
        private void OnSuctionLinePressureConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sSuctionLinePressureConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bSuctionLinePressureConnected");
            RaisePropertyChanged("bSuctionLinePressureShowAutoConnecting");
            RaisePropertyChanged("bSuctionLinePressureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }
        #endregion

        #region Suction Temperature

        public RelayCommand OnConnectSuctionLineTemperatureButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Same steps as the suction pressure command, filtered to SP323.
                    if (!m_SuctionLineTemperatureBLE.bConnectedAndReady)
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
                                return;
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        // Paired with the
                        // 'RefrigerationPageViewModel-m_SuctionLineTemperatureBLE-Connect' test in
                        // the constructor's handler.
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "RefrigerationPageViewModel-m_SuctionLineTemperatureBLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP323 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        public RelayCommand OnSuctionLineTemperatureCancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_SuctionLineTemperatureBLE.cancellationTokenAttemptReconnect != null)
                        m_SuctionLineTemperatureBLE.cancellationTokenAttemptReconnect.Cancel();

                    // Forgets the saved probe, as the pressure cancel does, so the next start does
                    // not auto-connect this slot.
                    App.SettingsData.guidLastUsedSuctionLineTemperatureID = Guid.Empty;
                    App.SettingsData.sLastUsedSuctionLineTemperatureSN = "";

                    m_SuctionLineTemperatureBLE.bAutoReconnectEnabled = false;
                    RaisePropertyChanged("bSuctionLineTemperatureShowAutoConnecting");
                    RaisePropertyChanged("bSuctionLineTemperatureShowManualConnect");
                });
            }
        }

        private void OnSuctionLineTemperatureConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            // Saves the id and serial for the next session's auto-connect and for this slot's
            // title.
            App.SettingsData.guidLastUsedSuctionLineTemperatureID = m_SuctionLineTemperatureBLE._selectedDevice.Id;
            App.SettingsData.sLastUsedSuctionLineTemperatureSN = m_SuctionLineTemperatureBLE._selectedDevice.sSN;

            RaisePropertyChanged("bSuctionLineTemperatureConnected");
            RaisePropertyChanged("bSuctionLineTemperatureShowAutoConnecting");
            RaisePropertyChanged("bSuctionLineTemperatureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        private void OnSuctionLineTemperatureConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sSuctionLineTemperatureConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bSuctionLineTemperatureConnected");
            RaisePropertyChanged("bSuctionLineTemperatureShowAutoConnecting");
            RaisePropertyChanged("bSuctionLineTemperatureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        private void OnSuctionLineTemperatureConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sSuctionLineTemperatureConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bSuctionLineTemperatureConnected");
            RaisePropertyChanged("bSuctionLineTemperatureShowAutoConnecting");
            RaisePropertyChanged("bSuctionLineTemperatureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        #endregion

        #region Liquid Line Pressure

        public RelayCommand OnConnectLiquidLinePressureButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Same steps, filtered to SP670, for the liquid line pressure slot.
                    if (!m_LiquidLinePressureBLE.bConnectedAndReady)
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
                                return;
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        // Paired with the
                        // 'RefrigerationPageViewModel-m_LiquidLinePressureBLE-Connect' test in the
                        // constructor's handler.
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "RefrigerationPageViewModel-m_LiquidLinePressureBLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP670 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        public RelayCommand OnLiquidLinePressureCancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_LiquidLinePressureBLE.cancellationTokenAttemptReconnect != null)
                        m_LiquidLinePressureBLE.cancellationTokenAttemptReconnect.Cancel();

                    // Forgets the saved liquid line pressure probe.
                    App.SettingsData.guidLastUsedLiquidLinePressureID = Guid.Empty;
                    App.SettingsData.sLastUsedLiquidLinePressureSN = "";

                    m_LiquidLinePressureBLE.bAutoReconnectEnabled = false;
                    RaisePropertyChanged("bLiquidLinePressureShowAutoConnecting");
                    RaisePropertyChanged("bLiquidLinePressureShowManualConnect");
                });
            }
        }
        private void OnLiquidLinePressureConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            // Saves the liquid pressure probe's id and serial.
            App.SettingsData.guidLastUsedLiquidLinePressureID = m_LiquidLinePressureBLE._selectedDevice.Id;
            App.SettingsData.sLastUsedLiquidLinePressureSN = m_LiquidLinePressureBLE._selectedDevice.sSN;

            RaisePropertyChanged("bLiquidLinePressureConnected");
            RaisePropertyChanged("bLiquidLinePressureShowAutoConnecting");
            RaisePropertyChanged("bLiquidLinePressureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        private void OnLiquidLinePressureConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sLiquidLinePressureConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bLiquidLinePressureConnected");
            RaisePropertyChanged("bLiquidLinePressureShowAutoConnecting");
            RaisePropertyChanged("bLiquidLinePressureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        private void OnLiquidLinePressureConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sLiquidLinePressureConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bLiquidLinePressureConnected");
            RaisePropertyChanged("bLiquidLinePressureShowAutoConnecting");
            RaisePropertyChanged("bLiquidLinePressureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }
        #endregion

        #region Liquid Line Temperature

        public RelayCommand OnConnectLiquidLineTemperatureButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Same steps, filtered to SP323, for the liquid line temperature slot.
                    if (!m_LiquidLineTemperatureBLE.bConnectedAndReady)
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
                                return;
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        // Paired with the
                        // 'RefrigerationPageViewModel-m_LiquidLineTemperatureBLE-Connect' test in
                        // the constructor's handler.
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "RefrigerationPageViewModel-m_LiquidLineTemperatureBLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP323 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        public RelayCommand OnLiquidLineTemperatureCancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_LiquidLineTemperatureBLE.cancellationTokenAttemptReconnect != null)
                        m_LiquidLineTemperatureBLE.cancellationTokenAttemptReconnect.Cancel();

                    // Forgets the saved liquid line temperature probe.
                    App.SettingsData.guidLastUsedLiquidLineTemperatureID = Guid.Empty;
                    App.SettingsData.sLastUsedLiquidLineTemperatureSN = "";

                    m_LiquidLineTemperatureBLE.bAutoReconnectEnabled = false;
                    RaisePropertyChanged("bLiquidLineTemperatureShowAutoConnecting");
                    RaisePropertyChanged("bLiquidLineTemperatureShowManualConnect");
                });
            }
        }
        private void OnLiquidLineTemperatureConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            // Saves the liquid temperature probe's id and serial.
            App.SettingsData.guidLastUsedLiquidLineTemperatureID = m_LiquidLineTemperatureBLE._selectedDevice.Id;
            App.SettingsData.sLastUsedLiquidLineTemperatureSN = m_LiquidLineTemperatureBLE._selectedDevice.sSN;

            RaisePropertyChanged("bLiquidLineTemperatureConnected");
            RaisePropertyChanged("bLiquidLineTemperatureShowAutoConnecting");
            RaisePropertyChanged("bLiquidLineTemperatureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        private void OnLiquidLineTemperatureConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sLiquidLineTemperatureConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bLiquidLineTemperatureConnected");
            RaisePropertyChanged("bLiquidLineTemperatureShowAutoConnecting");
            RaisePropertyChanged("bLiquidLineTemperatureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        private void OnLiquidLineTemperatureConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sLiquidLineTemperatureConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bLiquidLineTemperatureConnected");
            RaisePropertyChanged("bLiquidLineTemperatureShowAutoConnecting");
            RaisePropertyChanged("bLiquidLineTemperatureShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }
        #endregion

        #region Superheat & Subcooling PDF Report Button

        public RelayCommand OnSuperheatSubcoolingReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // The command just awaits the report screen method, so an exception there
                    // surfaces inside this command.
                    await ShowSuperheatSubcoolingCreateReportScreen();
                });
            }
        }

        /// <summary>
        /// The loading dialog stays up while the location is fetched and while navigation runs. It
        /// is hidden only after the report page has been sent the reading.
        /// </summary>
        private async Task ShowSuperheatSubcoolingCreateReportScreen()
        {
            // The loading text mentions GPS because GetAndUpdateLocationData is awaited further
            // down.
            _userDialogs.ShowLoading("Getting GPS Location");

            // The app is switched into report mode. String messages then clear this reading rather
            // than restart the page.
            App.SelectedDeviceType = DEVICETYPE.REPORT;
            // This also moves bReportButtonEnabled onto the superheat rule, whichever tab is
            // visible.
            App.SelectedReadingType = READINGTYPE.SUPERHEATANDSUBCOOLING;

            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;
            // Values are copied at this moment. Readings that arrive while the location is being
            // fetched do not change the report.
            currentReading.dtDateTimeReadingTaken = DateTime.Now;

            // Serial, hardware and firmware strings are copied from each helper as they stand
            // right now.
            currentReading.sSuctionLinePressureSerialNumber = m_SuctionLinePressureBLE.sSerialNumber;
            currentReading.sSuctionLinePressureHardwareVersion = m_SuctionLinePressureBLE.sHardwareVersion;
            currentReading.sSuctionLinePressureFirmwareVersion = m_SuctionLinePressureBLE.sFirmwareVersion;

            currentReading.sSuctionLineTemperatureSerialNumber = m_SuctionLineTemperatureBLE.sSerialNumber;
            currentReading.sSuctionLineTemperatureHardwareVersion = m_SuctionLineTemperatureBLE.sHardwareVersion;
            currentReading.sSuctionLineTemperatureFirmwareVersion = m_SuctionLineTemperatureBLE.sFirmwareVersion;

            currentReading.sRefrigerantType = App.SettingsData.SelectedRefrigerantType.sRefrigerantName;
            // The report stores the same negative-infinity marker for values not available, for
            // example superheat when the saturation is above the line temperature.
            currentReading.dSuperheatTemperatureDegsC = _dSuperheatTemperatureDegsC;
            // The target is copied as its stored °C difference, or as negative infinity when
            // unset.
            currentReading.dSuperheatTargetTemperatureDegsC = SettingsData.dSuperheatTargetTemperatureDegsC.Value;


            // Pressures go into the report as zeroed PSI and not in the display unit.
            currentReading.dSuctionLinePressurePSI = _dSuctionLinePressurePSI;
            currentReading.dSuctionLineTemperatureDegsC = _dSuctionLineTemperatureDegsC;
            currentReading.dVaporSatuationTemperatureDegsC = _dVaporSaturationTemperatureDegsC;

            currentReading.sLiquidLinePressureSerialNumber = m_LiquidLinePressureBLE.sSerialNumber;
            currentReading.sLiquidLinePressureHardwareVersion = m_LiquidLinePressureBLE.sHardwareVersion;
            currentReading.sLiquidLinePressureFirmwareVersion = m_LiquidLinePressureBLE.sFirmwareVersion;

            currentReading.sLiquidLineTemperatureSerialNumber = m_LiquidLineTemperatureBLE.sSerialNumber;
            currentReading.sLiquidLineTemperatureHardwareVersion = m_LiquidLineTemperatureBLE.sHardwareVersion;
            currentReading.sLiquidLineTemperatureFirmwareVersion = m_LiquidLineTemperatureBLE.sFirmwareVersion;

            currentReading.dSubcoolingTemperatureDegsC = _dSubcoolingTemperatureDegsC;
            currentReading.dSubcoolingTargetTemperatureDegsC = SettingsData.dSubcoolingTargetTemperatureDegsC.Value;

            currentReading.dLiquidLinePressurePSI = _dLiquidLinePressurePSI;
            currentReading.dLiquidLineTemperatureDegsC = _dLiquidLineTemperatureDegsC;
            currentReading.dLiquidSatuationTemperatureDegsC = _dLiquidSaturationTemperatureDegsC;


            // The location must be fetched before the job link is set and before navigation, so
            // the report page gets a reading that already holds its location.
            await currentReading.GetAndUpdateLocationData();

            // Read after the await. App.SelectedJobDetails needs to be set before a report is
            // made, because it is dereferenced here.
            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            // The reference id is the reading type's description text.
            currentReading.sReferenceID = currentReading.readingType.Description();

            await _navigationService.NavigateToAsync("ViewReportPage", true);
            // The reading is sent after navigation completes, so the new report page's view model
            // is there to receive "ViewReportPage-New".
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

            // If any awaited step above throws, this line is not reached and the loading dialog
            // stays up.
            _userDialogs.HideLoading();
        }

        #endregion

        #endregion

        #region Cool And Heat

        #region Return Battery

        public RelayCommand OnConnectReturnAirButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Same connect steps as the line probes, filtered to SP597 for the return air
                    // slot.
                    if (!m_ReturnAirBLE.bConnectedAndReady)
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
                                return;
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        // Paired with the 'CoolAndHeatPageViewModel-m_ReturnAirBLE-Connect' test
                        // in the constructor's handler.
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "CoolAndHeatPageViewModel-m_ReturnAirBLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP597 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }
        public RelayCommand OnReturnAirCancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_ReturnAirBLE.cancellationTokenAttemptReconnect != null)
                        m_ReturnAirBLE.cancellationTokenAttemptReconnect.Cancel();

                    // Forgets the saved return air probe.
                    App.SettingsData.guidLastUsedReturnAirID = Guid.Empty;
                    App.SettingsData.sLastUsedReturnAirSN = "";

                    m_ReturnAirBLE.bAutoReconnectEnabled = false;
                    RaisePropertyChanged("bReturnAirShowAutoConnecting");
                    RaisePropertyChanged("bReturnAirShowManualConnect");
                });
            }
        }
        private void OnReturnAirConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            // Saves the return probe's id and serial for the next auto-connect.
            App.SettingsData.guidLastUsedReturnAirID = m_ReturnAirBLE._selectedDevice.Id;
            App.SettingsData.sLastUsedReturnAirSN = m_ReturnAirBLE._selectedDevice.sSN;

            RaisePropertyChanged("bReturnAirBLEConnected");
            RaisePropertyChanged("bReturnAirShowAutoConnecting");
            RaisePropertyChanged("bReturnAirShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }
        private void OnReturnAirConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sReturnAirConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bReturnAirBLEConnected");
            RaisePropertyChanged("bReturnAirShowAutoConnecting");
            RaisePropertyChanged("bReturnAirShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        private void OnReturnAirConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sReturnAirConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bReturnAirBLEConnected");
            RaisePropertyChanged("bReturnAirShowAutoConnecting");
            RaisePropertyChanged("bReturnAirShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }
        #endregion

        #region Supply Battery

        public RelayCommand OnConnectSupplyAirButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Same connect steps for the supply air slot.
                    if (!m_SupplyAirBLE.bConnectedAndReady)
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
                                return;
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        // Paired with the 'CoolAndHeatPageViewModel-m_SupplyAirBLE-Connect' test
                        // in the constructor's handler.
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "CoolAndHeatPageViewModel-m_SupplyAirBLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP597 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        public RelayCommand OnSupplyAirCancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_SupplyAirBLE.cancellationTokenAttemptReconnect != null)
                        m_SupplyAirBLE.cancellationTokenAttemptReconnect.Cancel();

                    // Forgets the saved supply air probe.
                    App.SettingsData.guidLastUsedSupplyAirID = Guid.Empty;
                    App.SettingsData.sLastUsedSupplyAirSN = "";

                    m_SupplyAirBLE.bAutoReconnectEnabled = false;
                    RaisePropertyChanged("bSupplyAirShowAutoConnecting");
                    RaisePropertyChanged("bSupplyAirShowManualConnect");
                });
            }
        }
        private void OnSupplyAirConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            // Saves the supply probe's id and serial.
            App.SettingsData.guidLastUsedSupplyAirID = m_SupplyAirBLE._selectedDevice.Id;
            App.SettingsData.sLastUsedSupplyAirSN = m_SupplyAirBLE._selectedDevice.sSN;

            RaisePropertyChanged("bSupplyAirBLEConnected");
            RaisePropertyChanged("bSupplyAirShowAutoConnecting");
            RaisePropertyChanged("bSupplyAirShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }
        private void OnSupplyAirConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sSupplyAirConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bSupplyAirBLEConnected");
            RaisePropertyChanged("bSupplyAirShowAutoConnecting");
            RaisePropertyChanged("bSupplyAirShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        private void OnSupplyAirConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sSupplyAirConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bSupplyAirBLEConnected");
            RaisePropertyChanged("bSupplyAirShowAutoConnecting");
            RaisePropertyChanged("bSupplyAirShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        #endregion

        #region Cool & Heat PDF Report Button

        public RelayCommand OnCoolAndHeatEnthalpyReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowCoolAndHeatEnthalpyCreateReportScreen();
                });
            }
        }

        /// <summary>
        /// Same flow as the superheat report: show loading, switch to report mode, copy values,
        /// fetch location, attach the job, navigate, send, then hide loading.
        /// </summary>
        private async Task ShowCoolAndHeatEnthalpyCreateReportScreen()
        {
            _userDialogs.ShowLoading("Getting GPS Location");

            App.SelectedDeviceType = DEVICETYPE.REPORT;
            // The reading type here switches the report button onto the two-air-probe rule.
            App.SelectedReadingType = READINGTYPE.COOLANDHEAT;

            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;
            // The timestamp is taken before the location await, so it marks when the values were
            // copied.
            currentReading.dtDateTimeReadingTaken = DateTime.Now;

            currentReading.sReturnAirSerialNumber = m_ReturnAirBLE.sSerialNumber;
            currentReading.sReturnAirHardwareVersion = m_ReturnAirBLE.sHardwareVersion;
            currentReading.sReturnAirFirmwareVersion = m_ReturnAirBLE.sFirmwareVersion;

            currentReading.sSupplyAirSerialNumber = m_SupplyAirBLE.sSerialNumber;
            currentReading.sSupplyAirHardwareVersion = m_SupplyAirBLE.sHardwareVersion;
            currentReading.sSupplyAirFirmwareVersion = m_SupplyAirBLE.sFirmwareVersion;

            // Enthalpy and temperatures go into the report in their internal units: BTU/lb and °C.
            currentReading.dReturnAirEnthalpyReadingBTULb = _dReturnAirEnthalpyReadingBTULb;
            currentReading.dReturnAirRelativeHumidityReadingPercentRH = _dReturnAirRelativeHumidityReadingPercentRH;
            currentReading.dReturnAirDryBulbTemperatureReadingDegsC = _dReturnAirDryBulbTemperatureReadingDegsC;
            currentReading.dReturnAirWetBulbTemperatureReadingDegsC = _dReturnAirWetBulbTemperatureReadingDegsC;
            currentReading.dReturnAirDewBulbTemperatureReadingDegsC = _dReturnAirDewPointTemperatureReadingDegsC;
            currentReading.dReturnAirDeltaTemperatureReadingDegsC = _dReturnAirDeltaTemperatureReadingDegsC;

            currentReading.dSupplyAirEnthalpyReadingBTULb = _dSupplyAirEnthalpyReadingBTULb;
            currentReading.dSupplyAirRelativeHumidityReadingPercentRH = _dSupplyAirRelativeHumidityReadingPercentRH;
            currentReading.dSupplyAirDryBulbTemperatureReadingDegsC = _dSupplyAirDryBulbTemperatureReadingDegsC;
            currentReading.dSupplyAirWetBulbTemperatureReadingDegsC = _dSupplyAirWetBulbTemperatureReadingDegsC;
            currentReading.dSupplyAirDewBulbTemperatureReadingDegsC = _dSupplyAirDewPointTemperatureReadingDegsC;
            currentReading.dSupplyAirDeltaTemperatureReadingDegsC = _dSupplyAirDeltaTemperatureReadingDegsC;

            // Energy is copied in BTUh. It is negative infinity when inputs were missing or the
            // result came out negative.
            currentReading.dEnergyValueBTUh = _dEnergyValueBTUh;

            // Awaited before the job fields and navigation, as in the superheat report.
            await currentReading.GetAndUpdateLocationData();

            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            currentReading.sReferenceID = currentReading.readingType.Description();
            

            // The reading is sent only after navigation completes, so the report page can receive
            // 'ViewReportPage-New'.
            await _navigationService.NavigateToAsync("ViewReportPage", true);
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

            _userDialogs.HideLoading();
        }

        #endregion

        #endregion

        #region Disconnect and go back

        /// <summary>
        /// The base handler runs first, then the disconnect sequence, which goes back one page.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            // DisconnectAndGoBackXPages is async void, so this call returns while the disconnects
            // are still running.
            DisconnectAndGoBackXPages(1);
        }


        /// <summary>
        /// The timer is stopped before disconnecting, so no refresh reads from a probe part-way
        /// through its disconnect.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            // The loading dialog stays up through all six sequential disconnects.
            _userDialogs.ShowLoading("Please wait");
            StopPageRefreshTimer();

            // The probes disconnect one after another. Each await finishes before the next starts,
            // and all six are done before the loading dialog closes.
            await m_SuctionLinePressureBLE.DisconnectAndStopUpdatesAndTimersAsync();
            await m_SuctionLineTemperatureBLE.DisconnectAndStopUpdatesAndTimersAsync();

            await m_LiquidLinePressureBLE.DisconnectAndStopUpdatesAndTimersAsync();
            await m_LiquidLineTemperatureBLE.DisconnectAndStopUpdatesAndTimersAsync();

            await m_ReturnAirBLE.DisconnectAndStopUpdatesAndTimersAsync();
            await m_SupplyAirBLE.DisconnectAndStopUpdatesAndTimersAsync();

            // Hidden before the reminder and the navigation, so the popup is not drawn under the
            // loading dialog.
            _userDialogs.HideLoading();


            // The reminder appears only when the setting is SHOW.
            if (App.SettingsData.iReminderMessages == SHOWHIDE.SHOW)
            {
                // The reminder popup is raised only when no alert is already visible. The flag is
                // set before pushing, so a second back press does not stack a second popup.
                if (!App.VMLocator.AlertPageVM.bVisible)
                {
                    App.VMLocator.AlertPageVM.bVisible = true;

                    var popup = new AlertPage();
                    // The alert is set up as a reminder with a duration of 0, an orange background
                    // and white text, then pushed below.
                    App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                    App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                    App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
                    App.VMLocator.AlertPageVM.SetDuration(0);
                    App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                    App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                    // The popup push is posted to the UI thread and is not awaited here.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Pushed on the UI thread, and the navigation back that follows does not
                        // wait for it.
                        await PopupNavigation.Instance.PushAsync(popup);
                    });
                }
            }

            // Navigation back is started without waiting, so this method ends before the page has
            // left.
            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        #endregion
    }
}
