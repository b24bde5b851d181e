/*
 * Turns raw text readings from connected instruments into display text for a reading screen: a
 * CO/CO2 ratio or air-free CO figure, excess air, combustion efficiency, two pressure channels,
 * two temperature channels and calibration dates. Each string getter parses its source text with
 * the invariant culture, converts it to a base unit (mbar or degrees C), stores the number in a
 * backing field, and sets a font size and sometimes a background colour as a side effect of being
 * read. Missing or unparsable input is stored as NegativeInfinity and shown as placeholder text.
 * The efficiency, ratio and excess-air getters read those stored numbers and the class's
 * gas-reading fields rather than parsing again, so they reflect the latest evaluation of the
 * temperature and pressure getters.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Globalization;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace DorviRen.ViewModels
{
    public partial class DC710DC711ReadingViewModel : BaseViewModel
    {
        /// <summary>
        /// Builds either a CO/CO2 ratio or an air-free CO figure, chosen by location and ratio
        /// setting, and updates RatioBackgroundColor and the font size along the way;
        /// RaisePropertyChanged is raised for the colour because it is changed from inside a
        /// getter.
        /// </summary>
        public string sRatioReading
        {
            get
            {
                // The ratio is shown for Canada only when the ratio option is chosen, and always
                // for the UK and rest of world. Every other case falls through to air-free CO,
                // which needs O2 rather than CO2.
                if ((App.SettingsData.iLocation == Resources.Enums.LOCATION.CANADA && App.SettingsData.iRatioOrCOAirFree == Resources.Enums.RATIOORCOAIRFREE.RATIO) || App.SettingsData.iLocation == Resources.Enums.LOCATION.RESTOFTHEWORLD || App.SettingsData.iLocation == Resources.Enums.LOCATION.UNITEDKINGDOM)
                {
                    // Zero, infinite or NaN CO or CO2 would give a meaningless or infinite ratio,
                    // so these are rejected before dividing.
                    if (_dCOReadingPPM == 0 || double.IsInfinity(_dCOReadingPPM) || double.IsNaN(_dCOReadingPPM) || _dCO2ReadingPercent == 0 || double.IsInfinity(_dCO2ReadingPercent) || double.IsNaN(_dCO2ReadingPercent))
                    {
                        _sRatioReading = "Incalculable";
                        RatioBackgroundColor = AppResources.TPIFGAReadingBackColor();
                        RaisePropertyChanged("RatioBackgroundColor");
                        iRatioReadingFontSize = iFGAReadingSmallFontSize;
                    }
                    else
                    {
                        // CO is converted from ppm to percent by dividing by 10000 so both terms
                        // are percentages. Example: 100 ppm CO with 10 % CO2 gives 0.01 / 10 =
                        // 0.0010.
                        double dRatioReading = _dCOReadingPPM / 10000.0 / _dCO2ReadingPercent;

                        _sRatioReading = $"{dRatioReading:F4}";

                        // Up to 0.0040 inclusive is green, 0.0080 or more is red, and anything
                        // between uses the fixed RGB colour below. The comparison uses the
                        // unrounded value, not the four-decimal text. Example: 500 ppm CO with 5 %
                        // CO2 gives 0.05 / 5 = 0.0100, which is red.
                        if (dRatioReading <= 0.0040)
                        {
                            RatioBackgroundColor = AppResources.OBDELIAGreenColor();
                            RaisePropertyChanged("RatioBackgroundColor");
                        }
                        else if (dRatioReading >= 0.0080)
                        {
                            RatioBackgroundColor = Color.Red;
                            RaisePropertyChanged("RatioBackgroundColor");
                        }
                        else
                        {
                            RatioBackgroundColor = Color.FromRgb(255, 191, 0);
                            RaisePropertyChanged("RatioBackgroundColor");
                        }
                        iRatioReadingFontSize = iFGAReadingFontSize;
                    }
                }
                else if (_dCOReadingPPM == 0 || double.IsInfinity(_dCOReadingPPM) || double.IsNaN(_dCOReadingPPM) || _dO2ReadingPercent == 0 || double.IsInfinity(_dO2ReadingPercent) || double.IsNaN(_dO2ReadingPercent))
                {
                    // In the air-free branch, zero, infinite or NaN CO or O2 cannot be used, so
                    // the text falls back to Incalculable with the small font.
                    _sRatioReading = "Incalculable";
                    RatioBackgroundColor = AppResources.TPIFGAReadingBackColor();
                    RaisePropertyChanged("RatioBackgroundColor");
                    iRatioReadingFontSize = iFGAReadingSmallFontSize;
                }
                else
                {
                    // The background is reset to the default reading colour in every remaining
                    // air-free case, since no colour bands apply to this figure.
                    RatioBackgroundColor = AppResources.TPIFGAReadingBackColor();
                    RaisePropertyChanged("RatioBackgroundColor");
                    // At 20.9 % O2 or more the denominator below is zero or negative, so no figure
                    // is shown.
                    if (_dO2ReadingPercent >= 20.9)
                    {
                        _sRatioReading = "Incalculable";

                        iRatioReadingFontSize = iFGAReadingSmallFontSize;
                    }
                    else
                    {
                        // Scales CO by 20.9 / (20.9 - O2). Example: O2 10.45 % and CO 100 ppm
                        // gives 20.9 / 10.45 × 100 = 200, shown with no decimals as 200.
                        double dXair = 20.9 / (20.9 - _dO2ReadingPercent) * _dCOReadingPPM;

                        _sRatioReading = $"{dXair:F0}";
                        iRatioReadingFontSize = iFGAReadingFontSize;
                    }
                }

                return _sRatioReading;

            }
        }

        /// <summary>
        /// Each read of this property creates a new command; executing it steps the efficiency
        /// setting to the next enum value and relies on UpdateEfficiencyTitleAndValue to wrap it
        /// round.
        /// </summary>
        public RelayCommand OnEfficiencyGridTapCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The cast can produce an integer past the last defined enum value; it is
                    // stored as is and corrected straight afterwards by
                    // UpdateEfficiencyTitleAndValue.
                    App.SettingsData.iEfficiency = (Resources.Enums.EFFICIENCY)((int)App.SettingsData.iEfficiency + 1);

                    UpdateEfficiencyTitleAndValue();
                });
            }
        }
        public void UpdateEfficiencyTitleAndValue()
        {
            // The count of enum names is the upper bound, so the enum values must run from zero
            // without gaps. Example: with three names, stepping from 2 to 3 meets 3 >= 3 and
            // resets to NET.
            int iMaxIndex = Enum.GetNames(typeof(Resources.Enums.EFFICIENCY)).Length;

            if ((int)App.SettingsData.iEfficiency >= iMaxIndex)
            {
                App.SettingsData.iEfficiency = Resources.Enums.EFFICIENCY.NET;
            }

            // Both dependent properties are raised so the view rereads the title and recomputes
            // the value for the new mode.
            RaisePropertyChanged("sEfficiencyTitle");
            RaisePropertyChanged("sEfficiencyValue");
        }
        /// <summary>
        /// Title text is the Description() of the current efficiency setting.
        /// </summary>
        public string sEfficiencyTitle
        {
            get
            {
                return App.SettingsData.iEfficiency.Description();
            }
        }

        /// <summary>
        /// Computes several efficiency figures from the temperature difference, O2, CO, CO2 and the
        /// selected fuel's constants, then shows one of them according to the efficiency setting.
        /// </summary>
        public string sEfficiencyValue
        {
            get
            {
                try
                {
                    // Temperature fields hold NegativeInfinity when no valid probe reading was
                    // parsed, so the difference becomes infinite or NaN and the result lands in
                    // the Incalculable checks below rather than throwing.
                    double dTempDiff = _dTemperature1ReadingDegsC - _dTemperature2ReadingDegsC;

                    // Double division by zero, such as O2 at 20.9 or dK2 of zero, gives infinity
                    // or NaN rather than an exception; the checks below catch those results.
                    double dEfficiencyGross = 20.9 * App.SettingsData.SelectedFuelType.dK1Gross * dTempDiff / (App.SettingsData.SelectedFuelType.dK2 * (20.9 - _dO2ReadingPercent));

                    double dEfficiencyNet = 20.9 * App.SettingsData.SelectedFuelType.dK1Net * dTempDiff / (App.SettingsData.SelectedFuelType.dK2 * (20.9 - _dO2ReadingPercent));

                    // Fd depends only on dK3 and the temperature difference, and is subtracted
                    // only in dEfficiencyNetApprox.
                    double Fd = App.SettingsData.SelectedFuelType.dK3 * (0.001 * dTempDiff + 1.0);

                    double ReadingCOPercentage = _dCOReadingPPM / 10000.0;

                    // Fa uses CO converted to percent; with CO and CO2 both zero the 0 / 0 gives
                    // NaN, which carries into both approximate figures.
                    double Fa = App.SettingsData.SelectedFuelType.dK4 * ReadingCOPercentage / (ReadingCOPercentage + _dCO2ReadingPercent);

                    // Each approximate figure subtracts its losses from 100:
                    // dEfficiencyGrossApprox removes the net term plus Fa, dEfficiencyNetApprox
                    // removes the gross term plus Fd and Fa.
                    double dEfficiencyGrossApprox = 100.0 - (dEfficiencyNet + Fa);
                    double dEfficiencyNetApprox = 100.0 - (dEfficiencyGross + Fd + Fa);


                    // Stack loss is the temperature difference times (dA2 / (20.9 - O2) + dB).
                    // Example: a 100 degree difference, O2 10.45, dA2 0.66 and dB 0.01 gives 100 ×
                    // (0.0632 + 0.01) ≈ 7.32, so the direct figure shows as 92.68 %.
                    double dStackLoss = dTempDiff * (App.SettingsData.SelectedFuelType.dA2 / (20.9 - _dO2ReadingPercent) + App.SettingsData.SelectedFuelType.dB);
                    double dEfficiencyDirect = 100 - dStackLoss;

                    // Negative, infinite and NaN results all show Incalculable with the small
                    // font; valid results are shown to two decimals followed by a space and a
                    // percent sign.
                    if (App.SettingsData.iEfficiency == Resources.Enums.EFFICIENCY.NET)
                    {
                        if (dEfficiencyGrossApprox < 0 || double.IsInfinity(dEfficiencyGrossApprox) || double.IsNaN(dEfficiencyGrossApprox))
                        {
                            _sEfficiencyValue = "Incalculable";
                            iEfficiencyReadingFontSize = iFGAReadingSmallFontSize;
                        }
                        else
                        {
                            _sEfficiencyValue = $"{dEfficiencyGrossApprox:F2} %";
                            iEfficiencyReadingFontSize = iFGAReadingFontSize;
                        }
                    }
                    else if (App.SettingsData.iEfficiency == Resources.Enums.EFFICIENCY.GROSS)
                    {
                        if (dEfficiencyNetApprox < 0 || double.IsInfinity(dEfficiencyNetApprox) || double.IsNaN(dEfficiencyNetApprox))
                        {
                            _sEfficiencyValue = "Incalculable";
                            iEfficiencyReadingFontSize = iFGAReadingSmallFontSize;
                        }
                        else
                        {
                            _sEfficiencyValue = $"{dEfficiencyNetApprox:F2} %";
                            iEfficiencyReadingFontSize = iFGAReadingFontSize;
                        }

                    }
                    else
                    {
                        // Any efficiency setting other than NET and GROSS uses the direct
                        // stack-loss figure.
                        if (dEfficiencyDirect < 0 || double.IsInfinity(dEfficiencyDirect) || double.IsNaN(dEfficiencyDirect))
                        {
                            _sEfficiencyValue = "Incalculable";
                            iEfficiencyReadingFontSize = iFGAReadingSmallFontSize;
                        }
                        else
                        {
                            _sEfficiencyValue = $"{dEfficiencyDirect:F2} %";
                            iEfficiencyReadingFontSize = iFGAReadingFontSize;
                        }
                    }

                    return _sEfficiencyValue;
                }
                catch (Exception)
                {
                    // An exception raised while computing, for example a member access on a null
                    // SelectedFuelType, shows the dashes placeholder instead of Incalculable.
                    _sEfficiencyValue = "----";
                    iEfficiencyReadingFontSize = iFGAReadingSmallFontSize;
                    return _sEfficiencyValue;
                }

            }
        }

        /// <summary>
        /// Excess air from O2 alone: (100 × 20.9 / (20.9 - O2)) - 100, shown as a whole-number
        /// percentage.
        /// </summary>
        public string sXAirReading
        {
            get
            {
                // An O2 of exactly zero is treated as no reading, even though the formula would
                // give 0 %.
                if (_dO2ReadingPercent == 0 || double.IsInfinity(_dO2ReadingPercent) || double.IsNaN(_dO2ReadingPercent))
                {
                    _sXAirReading = "Incalculable";
                    iXAirReadingFontSize = iFGAReadingSmallFontSize;
                }
                else if (_dO2ReadingPercent < 20.9)
                {
                    // Example: O2 10.45 % gives 100 × 2 - 100 = 100, shown as 100%. O2 at or above
                    // 20.9 would divide by zero or go negative, so the final branch handles it.
                    double dXair = (100.0 * (20.9 / (20.9 - _dO2ReadingPercent))) - 100.0;

                    _sXAirReading = $"{dXair:F0}%";
                    iXAirReadingFontSize = iFGAReadingFontSize;
                }
                else
                {
                    _sXAirReading = "Incalculable";
                    iXAirReadingFontSize = iFGAReadingSmallFontSize;
                }

                return _sXAirReading;
            }
        }

        /// <summary>
        /// DateTime.MinValue marks an unset date and shows as empty text; otherwise the date uses
        /// the current UI culture's short date pattern.
        /// </summary>
        public string sLastCalibrationDate
        {
            get
            {
                if (_dtLastCalibrationDate != DateTime.MinValue)
                {
                    return _dtLastCalibrationDate.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Same rule as sLastCalibrationDate, applied to the next calibration date.
        /// </summary>
        public string sNextCalibrationDate
        {
            get
            {

                if (_dtNextCalibrationDate != DateTime.MinValue)
                {
                    return _dtNextCalibrationDate.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                }
                else
                {
                    return "";
                }
            }
        }


        /// <summary>
        /// Parses the first pressure channel, converts it from the device's reported units to mbar,
        /// applies the zeroing offset, then converts to the chosen display units and formats with a
        /// precision that depends on unit and magnitude.
        /// </summary>
        public string sPressureReadingCurrentUnits
        {
            get
            {
                // Empty or unparsable text shows the dashes placeholder and stores
                // NegativeInfinity in the mbar field as a no-reading marker. Parsing is
                // culture-invariant, so the device text must use a dot as decimal separator.
                if (sPressureCharacteristicReading == "" || !double.TryParse(sPressureCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out double dPressureReading))
                {
                    _sPressureReadingCurrentUnits = "----";
                    _dPressureReadingMBar = double.NegativeInfinity;
                    iPressureReadingFontSize = iFGAReadingFontSize;
                }
                else
                {
                    // Zeroing is applied in mbar, so the offset field must hold mbar whatever
                    // units the device or user uses. Example: if ConvertTomBar returns 2.50 and
                    // the offset is 0.30, the stored value is 2.20 mbar.
                    _dPressureReadingMBar = App.SettingsData.ConvertTomBar(iPressureUnitsFromDevice, dPressureReading);
                    _dPressureReadingMBar -= _dPressureZeroingValueMBar;

                    // The multiplier converts mbar to display units while the branches below read
                    // iPressureUnits, so both settings must describe the same unit for the
                    // precision to suit the value.
                    double dPressureReadingCurrentUnits = _dPressureReadingMBar * App.SettingsData.fPressureUnitsMultiplierFromMBar;

                    // Each unit has its own threshold on the absolute value; at or above it one
                    // fewer decimal is shown. Example for mbar: -12.346 shows as -12.35 and 45.67
                    // shows as 45.7.
                    if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.MBAR)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 30)
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F2}";
                        }
                        else
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F1}";

                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.INH2O)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 30)
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F2}";
                        }
                        else
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F1}";

                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.MH2O)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 30)
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F1}";
                        }
                        else
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F0}";
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.MMH2O)
                    {
                        // mmH2O switches precision at 300 rather than 30, and drops to whole
                        // numbers above it.
                        if (Math.Abs(dPressureReadingCurrentUnits) < 300)
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F1}";
                        }
                        else
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F0}";
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.KPA)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 3)
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F3}";
                        }
                        else
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F2}";
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.HPA)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 30)
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F2}";
                        }
                        else
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F1}";

                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.PSI)
                    {
                        // PSI uses three decimals at every magnitude.
                        _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F3}";
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.INHG)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 1)
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F3}";
                        }
                        else
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F2}";
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.MMHG)
                    {
                        if(Math.Abs(dPressureReadingCurrentUnits) < 30)
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F2}";
                        }
                        else
                        {
                            _sPressureReadingCurrentUnits = $"{dPressureReadingCurrentUnits:F1}";
                        }
                    }

                    // The unit label is appended once after the branch, separated by a space.
                    _sPressureReadingCurrentUnits += " " + sPressureUnits;
                    iPressureReadingFontSize = iFGAReadingFontSize;
                }
                return _sPressureReadingCurrentUnits;
            }
        }
        /// <summary>
        /// Same pipeline as sPressureReadingCurrentUnits for the second channel, with its own
        /// device units, zeroing offset and mbar field; ToString with a format string, like
        /// interpolation, follows the current culture.
        /// </summary>
        public string sPressure2ReadingCurrentUnits
        {
            get
            {
                if (sPressure2CharacteristicReading == "" || !double.TryParse(sPressure2CharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out double dPressure2Reading))
                {
                    _sPressure2ReadingCurrentUnits = "----";
                    _dPressure2ReadingMBar = double.NegativeInfinity;
                    iPressure2ReadingFontSize = iFGAReadingFontSize;
                }
                else
                {
                    _dPressure2ReadingMBar = App.SettingsData.ConvertTomBar(iPressure2UnitsFromDevice, dPressure2Reading);
                    _dPressure2ReadingMBar -= _dPressure2ZeroingValueMBar;

                    double dPressureReadingCurrentUnits = _dPressure2ReadingMBar * App.SettingsData.fPressureUnitsMultiplierFromMBar;

                    if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.MBAR)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 30)
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F2");
                        }
                        else
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F1");

                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.INH2O)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 30)
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F2");
                        }
                        else
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F1");

                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.MH2O)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 30)
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F1");
                        }
                        else
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F0");
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.MMH2O)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 300)
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F1");
                        }
                        else
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F0");

                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.KPA)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 3)
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F3");
                        }
                        else
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F2");

                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.HPA)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 30)
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F2");
                        }
                        else
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F1");

                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.PSI)
                    {
                        _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F3");
                    }

                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.INHG)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 1)
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F3");
                        }
                        else
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F2");
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == Resources.Enums.PRESSUREUNITS.MMHG)
                    {
                        if (Math.Abs(dPressureReadingCurrentUnits) < 30)
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F2");
                        }
                        else
                        {
                            _sPressure2ReadingCurrentUnits = dPressureReadingCurrentUnits.ToString("F1");
                        }
                    }

                    _sPressure2ReadingCurrentUnits += " " + sPressureUnits;
                    iPressure2ReadingFontSize = iFGAReadingFontSize;
                }
                return _sPressure2ReadingCurrentUnits;
            }
        }

        public string sPressureUnits => App.SettingsData.iPressureUnits.Description();
        /// <summary>
        /// Maps the device's unit text to an enum by prefix match against each unit's
        /// Description(), tested in order; the first match wins and unrecognised text falls back to
        /// MBAR.
        /// </summary>
        public Resources.Enums.PRESSUREUNITS iPressureUnitsFromDevice
        {
            get
            {
                if (sPressureUnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.MBAR.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.MBAR;
                }
                else if (sPressureUnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.INH2O.Description()) || sPressureUnitsCharacteristicReading.StartsWith("inH20"))
                {
                    // The water-column units also accept the spelling with a zero digit in place
                    // of the letter O.
                    return Resources.Enums.PRESSUREUNITS.INH2O;
                }
                else if (sPressureUnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.MMH2O.Description()) || sPressureUnitsCharacteristicReading.StartsWith("mmH20"))
                {
                    // MMH2O is tested before MH2O; because matching is by prefix, this order
                    // decides the result whenever text could match both.
                    return Resources.Enums.PRESSUREUNITS.MMH2O;
                }
                else if (sPressureUnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.MH2O.Description()) || sPressureUnitsCharacteristicReading.StartsWith("mH20"))
                {
                    return Resources.Enums.PRESSUREUNITS.MH2O;
                }
                else if (sPressureUnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.KPA.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.KPA;
                }
                else if (sPressureUnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.HPA.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.HPA;
                }
                else if (sPressureUnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.PSI.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.PSI;
                }
                else if (sPressureUnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.INHG.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.INHG;
                }
                else if (sPressureUnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.MMHG.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.MMHG;
                }
                else
                {
                    //Default
                    return Resources.Enums.PRESSUREUNITS.MBAR;
                }
            }
        }

        /// <summary>
        /// Same ordered prefix mapping, read from the second pressure channel's unit text.
        /// </summary>
        public Resources.Enums.PRESSUREUNITS iPressure2UnitsFromDevice
        {
            get
            {
                if (sPressure2UnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.MBAR.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.MBAR;
                }
                else if (sPressure2UnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.INH2O.Description()) || sPressure2UnitsCharacteristicReading.StartsWith("inH20"))
                {
                    return Resources.Enums.PRESSUREUNITS.INH2O;
                }
                else if (sPressure2UnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.MMH2O.Description()) || sPressure2UnitsCharacteristicReading.StartsWith("mmH20"))
                {
                    return Resources.Enums.PRESSUREUNITS.MMH2O;
                }
                else if (sPressure2UnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.MH2O.Description()) || sPressure2UnitsCharacteristicReading.StartsWith("mH20"))
                {
                    return Resources.Enums.PRESSUREUNITS.MH2O;
                }
                else if (sPressure2UnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.KPA.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.KPA;
                }
                else if (sPressure2UnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.HPA.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.HPA;
                }
                else if (sPressure2UnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.PSI.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.PSI;
                }
                else if (sPressure2UnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.INHG.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.INHG;
                }
                else if (sPressure2UnitsCharacteristicReading.StartsWith(Resources.Enums.PRESSUREUNITS.MMHG.Description()))
                {
                    return Resources.Enums.PRESSUREUNITS.MMHG;
                }
                else
                {
                    //Default
                    return Resources.Enums.PRESSUREUNITS.MBAR;
                }
            }
        }
        /// <summary>
        /// On Android the Bluetooth permission must be granted first; if it is not, the command
        /// returns without navigating. iType is set to 0 on the scan page view model before
        /// navigation.
        /// </summary>
        public RelayCommand OnPressureButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        var Permissions = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                        if (Permissions != PermissionStatus.Granted) return;
                    }

                    App.VMLocator.ManometerScanPageVM.iType = 0;
                    await _navigationService.NavigateToAsync("ManometerScanPage", true);
                });
            }
        }
        /// <summary>
        /// Identical to OnPressureButtonClicked except that iType is set to 1.
        /// </summary>
        public RelayCommand OnPressure2ButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        var Permissions = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                        if (Permissions != PermissionStatus.Granted) return;
                    }

                    App.VMLocator.ManometerScanPageVM.iType = 1;
                    await _navigationService.NavigateToAsync("ManometerScanPage", true);
                });
            }
        }
        public string sTemperatureUnits => App.SettingsData.sTemperatureUnits;

        /// <summary>
        /// Prefix match against each temperature unit's Description(); any other text defaults to
        /// DegC.
        /// </summary>
        public Resources.Enums.TEMPERATUREUNITS iTemperatureUnitsFromDevice
        {
            get
            {
                if (sTemperatureUnitsCharacteristicReading.StartsWith(Resources.Enums.TEMPERATUREUNITS.DegC.Description()))
                {
                    return Resources.Enums.TEMPERATUREUNITS.DegC;
                }
                else if (sTemperatureUnitsCharacteristicReading.StartsWith(Resources.Enums.TEMPERATUREUNITS.DegF.Description()))
                {
                    return Resources.Enums.TEMPERATUREUNITS.DegF;
                }
                else
                {
                    //Default
                    return Resources.Enums.TEMPERATUREUNITS.DegC;
                }
            }
        }

        /// <summary>
        /// Parses the first temperature, stores it in degrees C for the efficiency calculation, and
        /// converts it back to the user's units for display with one decimal.
        /// </summary>
        public string sTemperature1ReadingCurrentUnits
        {
            get
            {
                // Text containing nan is rejected before parsing; any failure shows sNoTempProbe,
                // stores NegativeInfinity, and switches both font sizes to their small values.
                if (sTemperature1CharacteristicReading == "" || sTemperature1CharacteristicReading.Contains("nan") || !double.TryParse(sTemperature1CharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out double dTemperature1Reading))
                {
                    _sTemperature1ReadingCurrentUnits = sNoTempProbe;
                    _dTemperature1ReadingDegsC = double.NegativeInfinity;
                    iDiffTemp1ReadingFontSize = iDiffTempFontSizeSmall;
                    iTemp1ReadingFontSize = iFGAReadingSmallFontSize;
                }
                else
                {
                    // Both temperature channels take their device units from the single
                    // iTemperatureUnitsFromDevice reading.
                    _dTemperature1ReadingDegsC = App.SettingsData.ConvertToDegC(iTemperatureUnitsFromDevice, dTemperature1Reading);
                    iDiffTemp1ReadingFontSize = iDiffTempFontSizeLarge;
                    _sTemperature1ReadingCurrentUnits = $"{App.SettingsData.ConvertDegCToCurrentUnits(_dTemperature1ReadingDegsC):F1}";
                    _sTemperature1ReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                    iTemp1ReadingFontSize = iFGAReadingFontSize;

                }

                return _sTemperature1ReadingCurrentUnits;
            }
        }

        /// <summary>
        /// In DIFFTEMP mode the second probe behaves like the first; in FGA mode a missing probe
        /// switches to the internal temperature. For any other reading type neither branch runs and
        /// the previously stored text is returned.
        /// </summary>
        public string sTemperature2ReadingCurrentUnits
        {
            get
            {
                if (App.SelectedReadingType == Resources.Enums.READINGTYPE.DIFFTEMP)
                {
                    if (sTemperature2CharacteristicReading == "" || sTemperature2CharacteristicReading.Contains("nan") || !double.TryParse(sTemperature2CharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out double dTemperature2Reading))
                    {
                        _sTemperature2ReadingCurrentUnits = sNoTempProbe;
                        _dTemperature2ReadingDegsC = double.NegativeInfinity;
                        iDiffTemp2ReadingFontSize = iDiffTempFontSizeSmall;
                        iTemp2ReadingFontSize = iFGAReadingSmallFontSize;

                    }
                    else
                    {
                        _dTemperature2ReadingDegsC = App.SettingsData.ConvertToDegC(iTemperatureUnitsFromDevice, dTemperature2Reading);
                        iDiffTemp2ReadingFontSize = iDiffTempFontSizeLarge;
                        iTemp2ReadingFontSize = iFGAReadingFontSize;

                        _sTemperature2ReadingCurrentUnits = $"{App.SettingsData.ConvertDegCToCurrentUnits(_dTemperature2ReadingDegsC):F1}";
                        _sTemperature2ReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;

                    }
                }
                else if (App.SelectedReadingType == Resources.Enums.READINGTYPE.FGA)
                {
                    // Empty or nan text marks the second probe as absent; sTemperature2Label is
                    // raised only when bInternalTemperatureEnabled actually changes, so repeated
                    // reads in the same state raise nothing.
                    if(sTemperature2CharacteristicReading == "" || sTemperature2CharacteristicReading.Contains("nan"))
                    {
                        _dTemperature2ReadingDegsC = double.NegativeInfinity;

                        if (!bInternalTemperatureEnabled)
                        {
                            bInternalTemperatureEnabled = true;
                            RaisePropertyChanged("sTemperature2Label");
                        }
                    }
                    else
                    {
                        if (bInternalTemperatureEnabled)
                        {
                            bInternalTemperatureEnabled = false;
                            RaisePropertyChanged("sTemperature2Label");
                        }
                    }

                    if (!bInternalTemperatureEnabled)
                    {
                        // Only present-probe text reaches this parse; text that still fails shows
                        // the dashes placeholder rather than sNoTempProbe.
                        if (!double.TryParse(sTemperature2CharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out double dTemperature2Reading))
                        {
                            _sTemperature2ReadingCurrentUnits = "----";
                            _dTemperature2ReadingDegsC = double.NegativeInfinity;
                            iTemp2ReadingFontSize = iFGAReadingFontSize;
                        }
                        else
                        {

                            _dTemperature2ReadingDegsC = App.SettingsData.ConvertToDegC(iTemperatureUnitsFromDevice, dTemperature2Reading);
                            _sTemperature2ReadingCurrentUnits = $"{App.SettingsData.ConvertDegCToCurrentUnits(_dTemperature2ReadingDegsC):F1}";
                            _sTemperature2ReadingCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                            iTemp2ReadingFontSize = iFGAReadingFontSize;
                        }
                    }
                    else
                    {
                        // The internal getter is read first because it refreshes
                        // _dInternalTemperatureDegsC, which is then copied into the temperature
                        // used for efficiency.
                        _sTemperature2ReadingCurrentUnits = sInternalTemperatureCurrentUnits;
                        _dTemperature2ReadingDegsC = _dInternalTemperatureDegsC;

                        iTemp2ReadingFontSize = iFGAReadingFontSize;
                    }
                }

                return _sTemperature2ReadingCurrentUnits;
            }
        }


        /// <summary>
        /// Parses the internal reading straight into _dInternalTemperatureDegsC with no unit
        /// conversion, so the value is treated as degrees C when converted for display.
        /// </summary>
        public string sInternalTemperatureCurrentUnits
        {
            get
            {
                // TryParse writes zero to the field on failure, so the explicit NegativeInfinity
                // afterwards is needed to keep the no-reading marker.
                if (!double.TryParse(sInternalTemperatureCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dInternalTemperatureDegsC))
                {
                    _sInternalTemperatureCurrentUnits = "----";
                    _dInternalTemperatureDegsC = double.NegativeInfinity;
                    iTemp2ReadingFontSize = iFGAReadingFontSize;
                }
                else
                {

                    _sInternalTemperatureCurrentUnits = $"{App.SettingsData.ConvertDegCToCurrentUnits(_dInternalTemperatureDegsC):F1}";
                    _sInternalTemperatureCurrentUnits += " " + App.SettingsData.sTemperatureUnits;
                    iTemp2ReadingFontSize = iFGAReadingFontSize;

                }

                return _sInternalTemperatureCurrentUnits;
            }
        }
    }
}
