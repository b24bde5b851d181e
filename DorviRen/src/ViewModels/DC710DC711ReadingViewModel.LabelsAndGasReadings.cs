/*
 * Turns raw sensor reading strings and stored settings into the display text, flags and colours a
 * gas-reading screen binds to, alongside a set of fixed label strings. Most reading getters parse
 * their raw characteristic string with the invariant culture and store the number in a backing
 * field. They also set font sizes, purge flags and background colours as side effects, so reading
 * a property also updates other bound state. Some derived values read fields that another getter
 * leaves behind: sCO2ReadingPercent uses the O2 value stored by sO2ReadingPercent, and
 * sNOxReadingPPM calls sNOReadingPPM itself. The tap commands step unit and display choices held
 * in App.SettingsData, wrapping at the end of each enum, and the zero buttons record the current
 * pressure, converted to mBar, as an offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Threading;
using OxyPlot;
using System.Collections.Concurrent;
using DorviRen.Utilities.Helpers;
using DorviRen.Resources.Enums;
using DorviRen.Models;

namespace DorviRen.ViewModels
{
    public partial class DC710DC711ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Plain notifying flag. Set raises PropertyChanged only when the value actually differs,
        /// and the NO and NOx getters below compute their text whatever this flag holds.
        /// </summary>
        public bool bShowNOReading
        {
            get { return _bShowNOReading; }
            set
            {
                Set(ref _bShowNOReading, value);
            }
        }

        /// <summary>
        /// Computed from the stored layout type on every get. Nothing here raises a change
        /// notification for it, so the view only picks up a new layout when the property is read
        /// again.
        /// </summary>
        public bool bFGALayoutCompactListVisible
        {
            get
            {
                return App.SettingsData.enumFGALayoutType == FGALAYOUTTYPE.COMPACTLIST;
            }
        }

        /// <summary>
        /// True only for CUSTOMTPI. For any layout type other than this and COMPACTLIST, both
        /// layout flags are false.
        /// </summary>
        public bool bFGALayoutCustomVisible
        {
            get
            {
                return App.SettingsData.enumFGALayoutType == FGALAYOUTTYPE.CUSTOMTPI;
            }
        }

        public string sTaptoConnectManometerDevice
        {
            get
            {
                return "Tap to connect Manometer";
            }
        }

        public string sTaptoConnect
        {
            get
            {
                return "Tap to connect";
            }
        }

        /// <summary>
        /// The \r\n breaks the label over two lines. sZeroReadingButtonLabel2 is the single-line
        /// form of the same text.
        /// </summary>
        public string sZeroReadingButtonLabel
        {
            get
            {
                return "Zero\r\nReading";
            }
        }

        public string sZeroReadingButtonLabel2
        {
            get
            {
                return "Zero Reading";
            }
        }
        /// <summary>
        /// Plain notifying property; Set skips the notification when the new title equals the
        /// current one.
        /// </summary>
        public string sPressureTitle
        {
            get
            {
                return _sPressureTitle;
            }
            set
            {
                Set(ref _sPressureTitle, value);
            }
        }

        public string sPressure2Title
        {
            get
            {
                return _sPressure2Title;
            }
            set
            {
                Set(ref _sPressure2Title, value);
            }
        }

        /// <summary>
        /// On DC711 the getter ignores the backing field and always returns true. A false assigned
        /// there still updates the field and can still raise the zero-button notification, but
        /// readers keep seeing true.
        /// </summary>
        public bool bManometerConnected
        {
            get
            {
                //Force true as DC711 always has Pressure connected.
                if (App.SelectedDeviceType == DEVICETYPE.DC711)
                    return true;

                return _bManometerConnected;
            }
            set
            {
                // Zero-button visibility is derived from this flag. Set returns true only on a
                // real change, so repeated assignments of the same value raise nothing.
                if (Set(ref _bManometerConnected, value))
                {
                    RaisePropertyChanged(nameof(bManometerZeroButtonVisible));
                }
            }
        }
        /// <summary>
        /// Unlike the first manometer, there is no DC711 override here: the stored field is
        /// returned as is.
        /// </summary>
        public bool bManometer2Connected
        {
            get
            {
                return _bManometer2Connected;
            }
            set
            {
                if (Set(ref _bManometer2Connected, value))
                {
                    RaisePropertyChanged(nameof(bManometer2ZeroButtonVisible));
                }
            }
        }

        /// <summary>
        /// Goes through the bManometerConnected getter, so on DC711 this is true whenever the font
        /// size setting is XLARGE. No notification is raised here when either input changes.
        /// </summary>
        public bool bXLargeFontSelectedAndManometerConnected
        {
            get
            {
                if (App.SettingsData.enumFGALayoutFontSize == FGALAYOUTFONTSIZE.XLARGE
                    && bManometerConnected)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Same rule as the first manometer, using bManometer2Connected, which has no DC711
        /// override.
        /// </summary>
        public bool bXLargeFontSelectedAndManometer2Connected
        {
            get
            {
                if (App.SettingsData.enumFGALayoutFontSize == FGALAYOUTFONTSIZE.XLARGE
                    && bManometer2Connected)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Notifying text property; Set only raises a change when the string differs.
        /// </summary>
        public string sManometerTypeAndSerialNumber
        {
            get { return _sManometerTypeAndSerialNumber; }
            set
            {
                Set(ref _sManometerTypeAndSerialNumber, value);
            }
        }

        public string sManometer2TypeAndSerialNumber
        {
            get { return _sManometer2TypeAndSerialNumber; }
            set
            {
                Set(ref _sManometer2TypeAndSerialNumber, value);
            }
        }

        /// <summary>
        /// The checks run in order. DC711 returns true before the second device type is looked at.
        /// Otherwise the button shows only when the second device is SP620 and the first manometer
        /// reports connected. The backing field is overwritten on every get, so it only holds the
        /// last computed answer.
        /// </summary>
        public bool bManometerZeroButtonVisible
        {
            get
            {
                //Force true as DC711 always has Zero button.
                if (App.SelectedDeviceType == DEVICETYPE.DC711)
                {
                    return true;
                }
                if (App.SelectedSecondDeviceType == DEVICETYPE.SP620)
                {
                    if (bManometerConnected)
                    {
                        _bManometerZeroButtonVisible = true;
                    }
                    else
                    {
                        _bManometerZeroButtonVisible = false;
                    }
                }
                else
                {
                    _bManometerZeroButtonVisible = false;
                }
                return _bManometerZeroButtonVisible;
            }
        }
        /// <summary>
        /// Same rule for the second manometer, keyed to the third device type and
        /// bManometer2Connected, with no DC711 shortcut.
        /// </summary>
        public bool bManometer2ZeroButtonVisible
        {
            get
            {
                if (App.SelectedThirdDeviceType == DEVICETYPE.SP620)
                {
                    if (bManometer2Connected)
                    {
                        _bManometer2ZeroButtonVisible = true;
                    }
                    else
                    {
                        _bManometer2ZeroButtonVisible = false;
                    }
                }
                else
                {
                    _bManometer2ZeroButtonVisible = false;
                }
                return _bManometer2ZeroButtonVisible;
            }
        }

        /// <summary>
        /// Each get builds a new RelayCommand. Its action advances the pressure unit to the next
        /// enum value and wraps back to MBAR. The wrap compares against the number of enum names,
        /// which relies on the members being numbered 0 to n-1; with four names, stepping from 3 to
        /// 4 resets to MBAR.
        /// </summary>
        public RelayCommand OnPressureUnitsTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {

                    int UnitsCount = Enum.GetNames(typeof(PRESSUREUNITS)).Length;

                    App.SettingsData.iPressureUnits++;
                    if (App.SettingsData.iPressureUnits >= (PRESSUREUNITS)UnitsCount)
                    {
                        App.SettingsData.iPressureUnits = PRESSUREUNITS.MBAR;
                    }

                    // Runs after the wrap, so the update always sees a unit inside the enum's
                    // range rather than the one-past-the-end value.
                    App.SettingsData.UpdatePressureUnits();
                });
            }
        }

        /// <summary>
        /// Same cycling scheme as pressure units: increment, wrap to DegC once the value reaches
        /// the count of TEMPERATUREUNITS names, then apply the update.
        /// </summary>
        public RelayCommand OnTemperatureUnitsTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {

                    int UnitsCount = Enum.GetNames(typeof(TEMPERATUREUNITS)).Length;

                    App.SettingsData.iTemperatureUnits++;
                    if (App.SettingsData.iTemperatureUnits >= (TEMPERATUREUNITS)UnitsCount)
                    {
                        App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegC;
                    }

                    App.SettingsData.UpdateTemperatureUnits();
                });
            }
        }

        /// <summary>
        /// Each get wraps ZeroPressureButtonClicked in a new command.
        /// </summary>
        public RelayCommand OnZeroPressureButtonClicked
        {
            get
            {
                return new RelayCommand(ZeroPressureButtonClicked);
            }
        }
        /// <summary>
        /// Records the pressure shown at this moment as the zero offset, in mBar. It converts from
        /// the units the device reported (iPressureUnitsFromDevice) so that offsets taken in
        /// different units agree.
        /// </summary>
        private void ZeroPressureButtonClicked()
        {
            double dPressureCharacteristicReadingValue = 0;

            // Invariant culture with NumberStyles.Float: "12.5" parses on any device locale, while
            // "12,5", "----" or an empty string fail. A failure sets the offset to 0, so tapping
            // zero with no valid reading clears any earlier zero.
            if (!double.TryParse(sPressureCharacteristicReading, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dPressureCharacteristicReadingValue))
            {
                _dPressureZeroingValueMBar = 0;
                return;
            }

            //Turn Pressure Reading into mBar.
            _dPressureZeroingValueMBar = App.SettingsData.ConvertTomBar(iPressureUnitsFromDevice, dPressureCharacteristicReadingValue);
        }

        public RelayCommand OnZeroPressure2ButtonClicked
        {
            get
            {
                return new RelayCommand(ZeroPressure2ButtonClicked);
            }
        }
        /// <summary>
        /// Same zeroing for the second manometer, using its own raw reading and
        /// iPressure2UnitsFromDevice. A parse failure likewise resets its offset to 0.
        /// </summary>
        private void ZeroPressure2ButtonClicked()
        {
            double dPressure2CharacteristicReadingValue = 0;

            if (!double.TryParse(sPressure2CharacteristicReading, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dPressure2CharacteristicReadingValue))
            {
                _dPressure2ZeroingValueMBar = 0;
                return;
            }

            //Turn Pressure Reading into mBar.
            _dPressure2ZeroingValueMBar = App.SettingsData.ConvertTomBar(iPressure2UnitsFromDevice, dPressure2CharacteristicReadingValue);
        }

        /// <summary>
        /// Reads and writes the stored fuel type directly. The efficiency refresh runs only when
        /// the value really changes, and no PropertyChanged for iFuelType itself is raised here.
        /// </summary>
        public int iFuelType
        {
            get
            {
                return App.SettingsData.iFuelType;
            }
            set
            {
                if (App.SettingsData.iFuelType != value)
                {
                    App.SettingsData.iFuelType = value;
                    UpdateEfficiencyTitleAndValue();
                }
            }
        }

        /// <summary>
        /// Built once on the first get, in the order of FuelTypeModel.All, so entry i is the
        /// sFuelType of the i-th model. Later changes to that collection are not reflected because
        /// the cached list is reused.
        /// </summary>
        public List<string> listFuelType
        {
            get
            {
                if (_fuelTypeList == null)
                {
                    _fuelTypeList = new List<string>();
                    foreach (var g in FuelTypeModel.All)
                    {
                        _fuelTypeList.Add(g.sFuelType);
                    }
                }
                return _fuelTypeList;
            }
        }

        public string sLastCalibrationLabel
        {
            get
            {
                return "Last Cal. Date:";
            }
        }
        public string sNextCalibrationLabel
        {
            get
            {
                return "Cal. Due Date:";
            }
        }

        public string sCalibrationDueLabel
        {
            get
            {
                return "Calibration Due";
            }
        }

        public string sFuelTypeLabel
        {
            get
            {
                return "Fuel Type:";
            }
        }

        public string sCOLabel
        {
            get
            {
                return "Carbon Monoxide (CO):";
            }
        }

        public string sHighCOLabel
        {
            get
            {
                return "Carbon Monoxide (High CO):";
            }
        }

        public string sCO2Label
        {
            get
            {
                return "Carbon Dioxide (CO2):";
            }
        }

        public string sO2Label
        {
            get
            {
                return "Oxygen (O2):";
            }
        }

        public string sXAirLabel
        {
            get
            {
                return "Excess Air:";
            }
        }

        public string sNitricOxideTitle
        {
            get
            {
                return "Nitric Oxide (NO):";
            }
        }

        public string sNitrogenOxideTitle
        {
            get
            {
                return "Nitrogen Oxide (NOx):";
            }
        }

        public string sSelectFuelType
        {
            get
            {
                return "Select Fuel Type";
            }
        }

        public string sSelectEfficiency
        {
            get
            {
                return "Select Efficiency";
            }
        }

        public string sBatteryLabel
        {
            get
            {
                return "Battery:";
            }
        }

        /// <summary>
        /// Returns "T1 (Probe):" for every reading type, and rewrites the backing field each time.
        /// </summary>
        public string sTemperature1Label
        {
            get
            {
                if (App.SelectedReadingType == READINGTYPE.DIFFTEMP)
                {
                    _sTemperature1Label = "T1 (Probe):";
                }
                else
                {
                    _sTemperature1Label = "T1 (Probe):";
                }

                return _sTemperature1Label;

            }
        }

        /// <summary>
        /// Differential-temperature readings always label T2 as ambient. Other reading types show
        /// Internal or Ambient according to bInternalTemperatureEnabled. The value is computed per
        /// get, so a change of that flag appears only when this property is re-read.
        /// </summary>
        public string sTemperature2Label
        {
            get
            {
                if (App.SelectedReadingType == READINGTYPE.DIFFTEMP)
                {
                    _sTemperature2Label = "T2 (Ambient):";
                }
                else
                {
                    if (bInternalTemperatureEnabled)
                    {
                        _sTemperature2Label = "T2 (Internal):";
                    }
                    else
                    {
                        _sTemperature2Label = "T2 (Ambient):";
                    }
                }

                return _sTemperature2Label;
            }
        }

        public string sTemperatureDifferenceLabel
        {
            get
            {
                return "Difference (T1-T2):";
            }
        }

        public string sDifferentialTemperatureDifferenceLabel
        {
            get
            {
                return "Difference (T1-T2)";
            }
        }

        public string sAmbientCOTimerLabel
        {
            get
            {
                return "Countdown Timer";
            }
        }
        public string sCreateReportButtonLabel
        {
            get
            {
                return "Create Report";
            }
        }

        public string sPressureScreenButtonLabel
        {
            get
            {
                return "Live & Working Pressure + Let-by Tightness";
            }
        }


        /// <summary>
        /// The text follows bIsPumpRunning at the moment of the get; the backing field only caches
        /// the last result.
        /// </summary>
        public string sStartStopPumpButtonLabel
        {
            get
            {
                if (bIsPumpRunning)
                {
                    _sStartStopPumpButtonLabel = "Stop Pump";
                }
                else
                {
                    _sStartStopPumpButtonLabel = "Start Pump";
                }
                return _sStartStopPumpButtonLabel;
            }
        }
        /// <summary>
        /// Besides choosing the text, this getter hides the countdown picker and centres the timer
        /// label while a test runs, and restores both when it does not. These layout changes happen
        /// only when the view reads this property, so it has to be re-notified after _bTestRunning
        /// changes for the picker to follow.
        /// </summary>
        public string sStartStopTestButtonLabel
        {
            get
            {
                if (_bTestRunning)
                {
                    _sStartStopTestButtonLabel = "Stop Test";
                    bCountdownTimerPickerVisible = false;
                    LayoutAmbientCOTimerLabelHorizontalOptions = LayoutOptions.Center;
                }
                else
                {
                    _sStartStopTestButtonLabel = "Start Test";
                    bCountdownTimerPickerVisible = true;
                    LayoutAmbientCOTimerLabelHorizontalOptions = LayoutOptions.Start;
                }
                return _sStartStopTestButtonLabel;
            }
        }

        /// <summary>
        /// Shows "UnHold" while _bHeld is set and "Hold" otherwise.
        /// </summary>
        public string sHoldLabel
        {
            get
            {
                if (_bHeld)
                {
                    _sHoldLabel = "UnHold";
                }
                else
                {
                    _sHoldLabel = "Hold";
                }
                return _sHoldLabel;
            }
        }

        /// <summary>
        /// Formats the current time with the current culture on each read. The value does not tick
        /// by itself; it changes only when the view re-reads it.
        /// </summary>
        public string sDateTime
        {
            get
            {
                return DateTime.Now.ToString();
            }
        }

        #region O2 Live Reading
        /// <summary>
        /// Parses the raw O2 text and, as side effects, sets both purge flags and stores the number
        /// in _dO2ReadingPercent. sCO2ReadingPercent reuses that stored number, so CO2 is only
        /// current after this getter has run for the same reading.
        /// </summary>
        public string sO2ReadingPercent
        {
            get
            {
                // Matched with Contains, so the status word may sit inside other text.
                // Initializing is tested first and wins if both words appear.
                // sO2CharacteristicReading must be non-null here, since Contains is called on it
                // directly.
                if (sO2CharacteristicReading.Contains("Initializing"))
                {
                    bO2InitialisingPurge = true;
                    bO2PurgeError = false;
                }
                else if (sO2CharacteristicReading.Contains("PurgeError"))
                {
                    bO2InitialisingPurge = false;
                    bO2PurgeError = true;
                }
                else
                {
                    bO2InitialisingPurge = false;
                    bO2PurgeError = false;
                }

                //Parse DC711 O2 Reading as double
                if (!double.TryParse(sO2CharacteristicReading, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,
                    out _dO2ReadingPercent))
                {
                    // Status words and "----" never parse as numbers and end here.
                    // NegativeInfinity is the "no reading" marker that sCO2ReadingPercent tests
                    // for to show "----" as well.
                    _dO2ReadingPercent = Double.NegativeInfinity;
                    _sO2ReadingPercent = "----";
                    iO2ReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;
                }
                else
                {
                    //Readings above 20.7% are shown as 20.9%
                    if (_dO2ReadingPercent > 20.7)
                    {
                        // Clamp: 20.8 becomes 20.9 while 20.7 is kept. Since CO2 is computed from
                        // 20.9 minus O2, a clamped reading gives exactly 0 % CO2.
                        _dO2ReadingPercent = 20.9;
                    }

                    // DP1 shows one decimal, any other setting two: 5.27 becomes "5.3 %" or "5.27
                    // %".
                    if (App.SettingsData.enumFGAO2CO2DPs == FGAO2CO2DPS.DP1)
                    {
                        _sO2ReadingPercent = string.Format("{0:F1} %", _dO2ReadingPercent);
                    }
                    else
                    {
                        _sO2ReadingPercent = string.Format("{0:F2} %", _dO2ReadingPercent);
                    }
                    iO2ReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;
                }

                return _sO2ReadingPercent;
            }
        }
        #endregion

        #region CO Live Reading
        /// <summary>
        /// Parses raw CO text that is either a bare number or "value unit". It normalises the value
        /// to ppm in _dCOReadingPPM, switches the stored CO unit setting to whatever the device
        /// sent, and colours the live and ambient CO backgrounds against the user's alarm levels.
        /// </summary>
        public string sCOReadingCurrentUnits
        {
            get
            {
                // Same status detection as for O2: both flags are set before any parsing, and
                // Initializing takes precedence over PurgeError.
                if (sCOCharacteristicReading.Contains("Initializing"))
                {
                    bCOInitialisingPurge = true;
                    bCOPurgeError = false;
                }
                else if (sCOCharacteristicReading.Contains("PurgeError"))
                {
                    bCOInitialisingPurge = false;
                    bCOPurgeError = true;
                }
                else
                {
                    bCOInitialisingPurge = false;
                    bCOPurgeError = false;
                }

                // Splits on single spaces. Exactly two parts means number plus unit. Any other
                // count (a bare value, a status word, or text with extra spaces) is handled as one
                // bare ppm string and then has to survive the parse below.
                string[] separatedCOValueStrings = sCOCharacteristicReading.Split(' ');
                string sCharacteristicReadingNumber = "";
                string sCharacteristicReadingWithoutUnits = "";
                double dPercentReading = 0;

                if (separatedCOValueStrings.Length != 2)
                {
                    sCharacteristicReadingNumber = sCOCharacteristicReading;

                    // Text without units is taken as ppm and the unit setting is forced to PPM.
                    // UpdateCOUnits runs only when the setting actually changes, not on every
                    // reading.
                    if (App.SettingsData.iCOUnits != CO_UNITS.PPM)
                    {
                        App.SettingsData.iCOUnits = CO_UNITS.PPM;
                        App.SettingsData.UpdateCOUnits();
                    }
                }
                else
                {
                    sCharacteristicReadingWithoutUnits = separatedCOValueStrings[0];

                    if (separatedCOValueStrings[1].Contains("ppm"))
                    {
                        sCharacteristicReadingNumber = sCharacteristicReadingWithoutUnits;

                        if (App.SettingsData.iCOUnits != CO_UNITS.PPM)
                        {
                            App.SettingsData.iCOUnits = CO_UNITS.PPM;
                            App.SettingsData.UpdateCOUnits();
                        }
                    }
                    else
                    {
                        // A unit part that does not contain "ppm" is treated as percent and
                        // converted with ConvertPercentToPPM. If the number fails to parse, the
                        // empty string makes the shared parse below fail and show "----". The unit
                        // setting still switches to PERCENT in that case.
                        if (!double.TryParse(sCharacteristicReadingWithoutUnits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,
                           out dPercentReading))
                        {
                            sCharacteristicReadingNumber = "";
                        }
                        else
                        {
                            // Written back as invariant-culture text so the shared parse below
                            // reads it the same way on every device locale.
                            sCharacteristicReadingNumber = App.SettingsData.ConvertPercentToPPM(dPercentReading).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }

                        if (App.SettingsData.iCOUnits != CO_UNITS.PERCENT)
                        {
                            App.SettingsData.iCOUnits = CO_UNITS.PERCENT;
                            App.SettingsData.UpdateCOUnits();
                        }
                    }


                }

                // One parse serves every branch. On failure it stores the NegativeInfinity marker,
                // shows "----", and resets both CO backgrounds to the normal reading colour.
                if (!double.TryParse(sCharacteristicReadingNumber, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,
                   out _dCOReadingPPM))
                {
                    _dCOReadingPPM = Double.NegativeInfinity;
                    _sCOReadingCurrentUnits = "----";
                    LiveFGACOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    LiveAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    iCOReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;
                }
                else
                {
                    // PPM shows a whole number, so 37.6 becomes "38". Other units show two
                    // decimals of the value converted back from ppm. The unit text from settings
                    // is appended in both cases.
                    if (App.SettingsData.iCOUnits == CO_UNITS.PPM)
                    {
                        _sCOReadingCurrentUnits = string.Format("{0:F0}", _dCOReadingPPM);
                    }
                    else
                    {
                        _sCOReadingCurrentUnits = string.Format("{0:F2}", App.SettingsData.ConvertPPMToCurrentUnits(_dCOReadingPPM, App.SettingsData.iCOUnits.Value));
                    }

                    _sCOReadingCurrentUnits = _sCOReadingCurrentUnits + " " + App.SettingsData.sCOUnits;

                    iCOReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;

                    //Change Background Color of Page if CO is above user set alarm.
                    if (_dc711Model == DC711MODEL.HCO
                        || _dc711Model == DC711MODEL.NO_HCO)
                    {
                        // For the HCO and NO_HCO models the live CO background always keeps the
                        // normal colour, whatever the reading.
                        LiveFGACOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                    else
                    {
                        //Change Background Color of Page if CO is above user set alarm.
                        if (_dCOReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                        {
                            // Order matters: the user's high CO level is tested first, so red wins
                            // over orange. With a high level of 1000, a 400 ppm reading is orange
                            // only for the UK location and plain elsewhere, while 1000 ppm is red
                            // everywhere.
                            LiveFGACOBackgroundColor = Color.Red;
                        }
                        else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && _dCOReadingPPM >= 350)
                        {
                            LiveFGACOBackgroundColor = Color.Orange;
                        }
                        else
                        {
                            LiveFGACOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        }
                    }

                    //Amb CO Reading
                    if (_dCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                    {
                        // The ambient background uses its own alarm level and is set for every
                        // model, including HCO and NO_HCO.
                        LiveAmbientCOBackgroundColor = Color.Red;
                    }
                    else
                    {
                        LiveAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }

                return _sCOReadingCurrentUnits;
            }
        }
        #endregion
        /// <summary>
        /// Null, empty and unparsable raw text all give "----". On a failed TryParse,
        /// _dNOReadingPPM is left at 0; sNOxReadingPPM never uses that value because it checks for
        /// "----" first. The font size is set to the shared reading size in every branch.
        /// </summary>
        public string sNOReadingPPM
        {
            get
            {
                if (!string.IsNullOrEmpty(sNOCharacteristicReading))
                {
                    // Parsed with the invariant culture, as the O2, CO and pressure readings are.
                    if (double.TryParse(sNOCharacteristicReading, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _dNOReadingPPM))
                    {
                        _sNOReadingPPM = string.Format("{0:F0} PPM", _dNOReadingPPM);
                        iNOReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;
                    }
                    else
                    {
                        _sNOReadingPPM = "----";
                        iNOReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;
                    }
                }
                else
                {
                    _sNOReadingPPM = "----";
                    iNOReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;
                }

                return _sNOReadingPPM;
            }
        }
        public string sNOxReadingPPM
        {
            get
            {
                // Reads sNOReadingPPM twice, and each read reparses the NO text and refreshes
                // _dNOReadingPPM. The value used below therefore always belongs to the same raw
                // reading as the check.
                if (!string.IsNullOrEmpty(sNOReadingPPM) && !sNOReadingPPM.Contains("----"))
                {
                    // NOx is NO plus 5 percent, truncated toward zero: 47 ppm gives 47 + 2.35 =
                    // 49.35, shown as "49 PPM".
                    _dNOxReadingPPM = Math.Truncate(5 * _dNOReadingPPM / 100 + _dNOReadingPPM);
                    _sNOxReadingPPM = string.Format("{0:F0} PPM", _dNOxReadingPPM);
                    iNOxReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;
                }
                else
                {
                    _sNOxReadingPPM = "----";
                    iNOxReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;
                }

                return _sNOxReadingPPM;
            }
        }

        /// <summary>
        /// Derived, not measured: it uses the O2 value left by the last sO2ReadingPercent get and
        /// the selected fuel's dK2. If dK2 were 11.7 and O2 were 5.0, CO2 = (20.9 - 5.0) * 11.7 /
        /// 20.9 ≈ 8.90 %. It uses the same decimal-place setting as O2.
        /// </summary>
        public string sCO2ReadingPercent
        {
            get
            {
                if (double.IsInfinity(_dO2ReadingPercent))
                {
                    _sCO2ReadingPercent = "----";
                    iCO2ReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;
                }
                else
                {
                    _dCO2ReadingPercent = ((20.9 - _dO2ReadingPercent) * App.SettingsData.SelectedFuelType.dK2) / 20.9;
                    if (App.SettingsData.enumFGAO2CO2DPs == FGAO2CO2DPS.DP1)
                    {
                        _sCO2ReadingPercent = string.Format("{0:F1} %", _dCO2ReadingPercent);
                    }
                    else
                    {
                        _sCO2ReadingPercent = string.Format("{0:F2} %", _dCO2ReadingPercent);
                    }
                    iCO2ReadingFontSize = DC710DC711ReadingViewModel.iFGAReadingFontSize;
                }

                return _sCO2ReadingPercent;
            }
        }

        /// <summary>
        /// Increments the stored choice, then lets RatioOrCOAirFreeTitleAndValue wrap it and
        /// notify. The increment has to come first so an out-of-range value is wrapped before the
        /// label getters read it.
        /// </summary>
        public RelayCommand OnRatioOrCOAirFreeGridTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    App.SettingsData.iRatioOrCOAirFree++;

                    RatioOrCOAirFreeTitleAndValue();
                });
            }
        }

        /// <summary>
        /// Wraps the stored choice back to RATIO once it reaches the number of RATIOORCOAIRFREE
        /// names, which relies on 0 to n-1 numbering. It then raises notifications so the label and
        /// sRatioReading are re-evaluated together.
        /// </summary>
        public void RatioOrCOAirFreeTitleAndValue()
        {
            int UnitsCount = Enum.GetNames(typeof(RATIOORCOAIRFREE)).Length;

            if (App.SettingsData.iRatioOrCOAirFree >= (RATIOORCOAIRFREE)UnitsCount)
            {
                App.SettingsData.iRatioOrCOAirFree = RATIOORCOAIRFREE.RATIO;
            }

            RaisePropertyChanged(nameof(sRatioLabel));
            RaisePropertyChanged(nameof(sRatioReading));
        }

        public string sRatioLabel
        {
            get
            {
                // The UK and other locations always show Ratio. North America always
                // shows CO Air Free. Only Canada follows the user toggle.
                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    _sRatioLabel = "Ratio (CO/CO2):";
                }
                else if (App.SettingsData.iLocation == LOCATION.NORTHAMERICA)
                {
                    _sRatioLabel = "CO Air Free:";
                }
                else if (App.SettingsData.iLocation == LOCATION.CANADA)
                {
                    if (App.SettingsData.iRatioOrCOAirFree == RATIOORCOAIRFREE.RATIO)
                    {
                        _sRatioLabel = "Ratio (CO/CO2):";
                    }
                    else
                    {
                        _sRatioLabel = "CO Air Free:";
                    }
                }
                else
                {
                    _sRatioLabel = "Ratio (CO/CO2):";
                }

                return _sRatioLabel;
            }

        }

        public string sMinTitle
        {
            get
            {
                return "Min";
            }

        }
        public string sMaxTitle
        {
            get
            {
                return "Max";
            }

        }
        public string sAverageTitle
        {
            get
            {
                return "Average";
            }
        }

        /// <summary>
        /// Infinity of either sign means no ambient minimum exists yet and shows "----" with the
        /// normal background. Otherwise the value is shown as whole ppm, and the background turns
        /// red at or above the ambient alarm level: with a level of 35, a minimum of exactly 35 is
        /// red.
        /// </summary>
        public string sMinCOReadingPPM
        {
            get
            {
                if (double.IsInfinity(_dTotalMinAmbientCOReadingPPM))
                {
                    _sMinCOReadingPPM = "----";
                    MinAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sMinCOReadingPPM = string.Format("{0:F0} PPM", _dTotalMinAmbientCOReadingPPM);

                    //Change Background Color of Page if CO is above user set alarm.
                    if (_dTotalMinAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                    {
                        MinAmbientCOBackgroundColor = Color.Red;
                    }
                    else
                    {
                        MinAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }

                return _sMinCOReadingPPM;
            }
        }

        /// <summary>
        /// Same display and alarm rule as the minimum, applied to the ambient maximum.
        /// </summary>
        public string sMaxCOReadingPPM
        {
            get
            {
                if (double.IsInfinity(_dTotalMaxAmbientCOReadingPPM))
                {
                    _sMaxCOReadingPPM = "----";
                    MaxAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sMaxCOReadingPPM = string.Format("{0:F0} PPM", _dTotalMaxAmbientCOReadingPPM);

                    //Change Background Color of Page if CO is above user set alarm.
                    if (_dTotalMaxAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                    {
                        MaxAmbientCOBackgroundColor = Color.Red;
                    }
                    else
                    {
                        MaxAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }

                return _sMaxCOReadingPPM;
            }
        }

        /// <summary>
        /// Same display and alarm rule, applied to the ambient average. The average is rounded to
        /// whole ppm for display, but the alarm compares the unrounded value.
        /// </summary>
        public string sAverageCOReadingPPM
        {
            get
            {
                if (double.IsInfinity(_dTotalAverageAmbientCOReadingPPM))
                {
                    _sAverageCOReadingPPM = "----";
                    AverageAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sAverageCOReadingPPM = string.Format("{0:F0} PPM", _dTotalAverageAmbientCOReadingPPM);

                    //Change Background Color of Page if CO is above user set alarm.
                    if (_dTotalAverageAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                    {
                        AverageAmbientCOBackgroundColor = Color.Red;
                    }
                    else
                    {
                        AverageAmbientCOBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }

                return _sAverageCOReadingPPM;
            }
        }

        /// <summary>
        /// Used to set an ambient timer by user - only used when starting timer.
        /// Timer value is converted to seconds to be used for countdown.
        /// </summary>
        public int iAmbientCOTimerMins
        {
            get { return App.SettingsData.iAmbientCOTimerMins; }
            // A new value also resets the live countdown to the full duration, for example 15
            // minutes to 900 seconds, and notifies sCountDownTimerText so the display follows.
            // Setting the same value does nothing.
            set
            {
                if (App.SettingsData.iAmbientCOTimerMins != value)
                {
                    App.SettingsData.iAmbientCOTimerMins = value;
                    RaisePropertyChanged("iAmbientCOTimerMins");

                    //Update DisplayedCountdown Value
                    iCurrentCountdownTimerSecs = App.SettingsData.iAmbientCOTimerMins * 60;
                    RaisePropertyChanged("sCountDownTimerText");
                }
            }
        }

        /// <summary>
        /// Built once: 60 entries from "1 min" to "60 mins", so index i stands for i + 1 minutes.
        /// Only the first entry uses the singular.
        /// </summary>
        public List<string> listTimer60
        {
            get
            {
                if (_listTimer60 == null)
                {
                    _listTimer60 = new List<string>();

                    for (int i = 0; i < 60; i++)
                    {
                        if (i == 0)
                        {
                            _listTimer60.Add(string.Format("{0} min", ((i + 1))));
                        }
                        else
                        {
                            _listTimer60.Add(string.Format("{0} mins", ((i + 1))));
                        }
                    }
                }
                return _listTimer60;
            }
        }

        /// <summary>
        /// The checks run in order. A stopped test shows "Cancelled" only while time remains, so a
        /// countdown that reached zero reads "Completed" even if the test was stopped. Otherwise it
        /// shows minutes and seconds with singular or plural units: 125 becomes "2 Mins 5 Secs" and
        /// 61 becomes "1 Min 1 Sec".
        /// </summary>
        public string sCountDownTimerText
        {
            get
            {
                if (_bStopTest && iCurrentCountdownTimerSecs != 0)
                {
                    return "Cancelled";
                }
                else if (iCurrentCountdownTimerSecs == 0)
                {
                    return "Completed";
                }
                else
                {
                    int iTimeMins = iCurrentCountdownTimerSecs / 60;
                    string sMinsUnits = iTimeMins == 1 ? "Min" : "Mins";
                    int iTimeSecs = iCurrentCountdownTimerSecs % 60;
                    string sSecsUnits = iTimeSecs == 1 ? "Sec" : "Secs";

                    // Under one minute the minutes part is dropped, so 45 shows as "45 Secs" and 1
                    // as "1 Sec".
                    if (iTimeMins <= 0)
                    {
                        return $"{iTimeSecs} {sSecsUnits}";
                    }
                    else
                    {
                        return $"{iTimeMins} {sMinsUnits} {iTimeSecs} {sSecsUnits}";
                    }

                }

            }
        }
    }
}
