/*
 * Turns the fields of currentReading into report text and colours: let-by, stabilisation and
 * tightness pressures and times, calibration dates, flue gas values and ambient and logger CO
 * figures. Each member is computed afresh on every read from currentReading, SelectedLBTTestType
 * and App.SettingsData, so results follow whatever those hold at call time. Missing values are
 * recognised by sentinels (infinity for doubles, Int32.MinValue for integers, DateTime.MinValue
 * for dates) and shown as an empty string or "----". Where a value is coloured, an HTML colour
 * name getter and a PdfSharp brush getter apply the same test and must be changed together. One
 * getter, sO2ReadingPercent, writes back into the reading, so the order in which these members are
 * read can change later results.
 */
using System;
using DorviRen.Resources;
using DorviRen.Resources.Enums;

using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Formats the let-by final pressure, stored in mbar, followed by the mbar unit
        /// description. It returns an empty string when the test type's numeric value is below 1,
        /// or when the reading is positive or negative infinity, which marks a missing value. A
        /// magnitude under 30 gets two decimals and anything else one, so 12.345 gives "12.35" and
        /// 45.67 gives "45.7", each followed by the unit text.
        /// </summary>
        public string sLetByFinalPressureReadingCurrentUnits
        {
            get
            {
                // Let-by fields apply from test type value 1 upward, stabilisation fields need at
                // least 2 and tightness fields at least 3. A higher test type therefore also fills
                // in every lower section.
                if ((int)SelectedLBTTestType < 1)
                {
                    return "";
                }
                else if (double.IsInfinity(currentReading.dLetByFinalPressureReadingMBar))
                {
                    return "";
                }
                else if (Math.Abs(currentReading.dLetByFinalPressureReadingMBar) < 30)
                {
                    return String.Format("{0:F2} {1}", currentReading.dLetByFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
                else
                {
                    return String.Format("{0:F1} {1}", currentReading.dLetByFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
            }
        }
        
        /// <summary>
        /// Applies the same test type gate, infinity check and 30 mbar precision switch as the
        /// final pressure above, here to the let-by pressure difference. If the threshold changes,
        /// change it in every pressure getter so that all columns round alike.
        /// </summary>
        public string sLetByDiffPressureReadingCurrentUnits
        {
            get
            {
                if ((int)SelectedLBTTestType < 1)
                {
                    return "";
                }
                else if (double.IsInfinity(currentReading.dLetByDiffPressureReadingMBar))
                {
                    return "";
                }
                else if (Math.Abs(currentReading.dLetByDiffPressureReadingMBar) < 30)
                {
                    return String.Format("{0:F2} {1}", currentReading.dLetByDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
                else
                {
                    return String.Format("{0:F1} {1}", currentReading.dLetByDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
            }
        }
        
        /// <summary>
        /// Shows the let-by duration as whole seconds with an "s" suffix, so 90 becomes "90 s".
        /// Int32.MinValue marks an unrecorded time and gives an empty string, as does a test type
        /// below 1.
        /// </summary>
        public string sLetByElapsedTimeSecs
        {
            get
            {
                if ((int)SelectedLBTTestType < 1)
                {
                    return "";
                }
                else if (currentReading.iLetByElapsedTimeSecs == Int32.MinValue)
                {
                    return "";
                }
                else
                    return string.Format("{0} s", currentReading.iLetByElapsedTimeSecs);
            }
        }
        
        /// <summary>
        /// DateTime.MinValue marks an unset end time and gives an empty string. Other values use
        /// the parameterless DateTime.ToString, so the date and time layout follows the current
        /// culture.
        /// </summary>
        public string sDateTimeLetByEnd
        {
            get
            {
                if ((int)SelectedLBTTestType < 1)
                {
                    return "";
                }
                else if (currentReading.dtDateTimeLetByEnd != DateTime.MinValue)
                {
                    return currentReading.dtDateTimeLetByEnd.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
        
        /// <summary>
        /// Picks the HTML colour name for the let-by difference. It is black when the let-by
        /// section does not apply, red only when outComeLetBy is FAILURE, and green for every other
        /// outcome value. GetPDFLetByDiffTextColor applies the same rule so that the HTML and PDF
        /// reports agree.
        /// </summary>
        String GetHtmlLetByDiffTextColor
        {
            get
            {
                if ((int)SelectedLBTTestType < 1)
                {
                    return "black";
                }
                else if (currentReading.outComeLetBy == OUTCOME.FAILURE)
                    return "red";
                else
                    return "green";
            }
        }
        
        /// <summary>
        /// PdfSharp counterpart of GetHtmlLetByDiffTextColor, with the same test type gate and
        /// outcome test, returning brushes from XBrushes.
        /// </summary>
        PdfSharp.Drawing.XSolidBrush GetPDFLetByDiffTextColor
        {
            get
            {
                if ((int)SelectedLBTTestType < 1)
                {
                    return PdfSharp.Drawing.XBrushes.Black;
                }
                else if (currentReading.outComeLetBy == OUTCOME.FAILURE)
                    return PdfSharp.Drawing.XBrushes.Red;
                else
                    return PdfSharp.Drawing.XBrushes.Green;
            }
        }
        /// <summary>
        /// Stabilisation start time, shown only when the test type value is at least 2 and the time
        /// is not the DateTime.MinValue sentinel. It is formatted with the culture like the other
        /// timestamps.
        /// </summary>
        public string sDateTimeStabilisationStart
        {
            get
            {
                if ((int)SelectedLBTTestType < 2)
                {
                    return "";
                }
                else if (currentReading.dtDateTimeStabilisationStart != DateTime.MinValue)
                {
                    return currentReading.dtDateTimeStabilisationStart.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
        
        /// <summary>
        /// Stabilisation initial pressure in mbar. It is empty below test type 2 or for an infinite
        /// reading, has two decimals for a magnitude under 30 and one otherwise, so -29.994 prints
        /// as "-29.99" and 30.04 as "30.0".
        /// </summary>
        public string sStabilisationInitialPressureReadingCurrentUnits
        {
            get
            {
                if ((int)SelectedLBTTestType < 2)
                {
                    return "";
                }
                else if (double.IsInfinity(currentReading.dStabilisationInitialPressureReadingMBar))
                {
                    return "";
                }
                else if (Math.Abs(currentReading.dStabilisationInitialPressureReadingMBar) < 30)
                {
                    return String.Format("{0:F2} {1}", currentReading.dStabilisationInitialPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
                else
                {
                    return String.Format("{0:F1} {1}", currentReading.dStabilisationInitialPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
            }
        }
        
        /// <summary>
        /// Stabilisation final pressure, using the same gate at test type 2, the same infinity
        /// sentinel and the same two-or-one decimal switch at 30 mbar.
        /// </summary>
        public string sStabilisationFinalPressureReadingCurrentUnits
        {
            get
            {
                if ((int)SelectedLBTTestType < 2)
                {
                    return "";
                }
                else if (double.IsInfinity(currentReading.dStabilisationFinalPressureReadingMBar))
                {
                    return "";
                }
                else if (Math.Abs(currentReading.dStabilisationFinalPressureReadingMBar) < 30)
                {
                    return String.Format("{0:F2} {1}", currentReading.dStabilisationFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
                else
                {
                    return String.Format("{0:F1} {1}", currentReading.dStabilisationFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
            }
        }
        
        /// <summary>
        /// Stabilisation pressure difference, with the same test type 2 gate and 30 mbar precision
        /// rule; a negative difference keeps its sign and is judged by its magnitude.
        /// </summary>
        public string sStabilisationDiffPressureReadingCurrentUnits
        {
            get
            {
                if ((int)SelectedLBTTestType < 2)
                {
                    return "";
                }
                else if (double.IsInfinity(currentReading.dStabilisationDiffPressureReadingMBar))
                {
                    return "";
                }
                else if (Math.Abs(currentReading.dStabilisationDiffPressureReadingMBar) < 30)
                {
                    return String.Format("{0:F2} {1}", currentReading.dStabilisationDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
                else
                {
                    return String.Format("{0:F1} {1}", currentReading.dStabilisationDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
            }
        }
        
        /// <summary>
        /// Stabilisation duration in whole seconds with an "s" suffix. It is empty below test type
        /// 2 or when the stored value is the Int32.MinValue sentinel.
        /// </summary>
        public string sStabilisationElapsedTimeSecs
        {
            get
            {
                if ((int)SelectedLBTTestType < 2)
                {
                    return "";
                }
                else if (currentReading.iStabilisationElapsedTimeSecs == Int32.MinValue)
                {
                    return "";
                }
                else
                    return string.Format("{0} s", currentReading.iStabilisationElapsedTimeSecs);
            }
        }
        
        /// <summary>
        /// Stabilisation end time, culture-formatted, empty below test type 2 or when unset.
        /// </summary>
        public string sDateTimeStabilisationEnd
        {
            get
            {
                if ((int)SelectedLBTTestType < 2)
                {
                    return "";
                }
                else if (currentReading.dtDateTimeStabilisationEnd != DateTime.MinValue)
                {
                    return currentReading.dtDateTimeStabilisationEnd.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// The stabilisation difference is drawn black whatever the test type or outcome, unlike
        /// the let-by and tightness differences. The PDF brush below returns the matching black so
        /// both reports look the same.
        /// </summary>
        String GetHtmlStabilisationDiffTextColor
        {
            get
            {
                return "black";
            }
        }
        
        PdfSharp.Drawing.XSolidBrush GetPDFStabilisationDiffTextColor
        {
            get
            {
                return PdfSharp.Drawing.XBrushes.Black;
            }
        }
        
        #region Tightness
        
        /// <summary>
        /// Tightness start time. It needs a test type value of at least 3 and a time other than
        /// DateTime.MinValue, and is culture-formatted otherwise.
        /// </summary>
        public string sDateTimeTightnessStart
        {
            get
            {
                if ((int)SelectedLBTTestType < 3)
                {
                    return "";
                }
                else if (currentReading.dtDateTimeTightnessStart != DateTime.MinValue)
                {
                    return currentReading.dtDateTimeTightnessStart.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
        
        /// <summary>
        /// Tightness initial pressure in mbar. It is empty below test type 3 or when infinite, has
        /// two decimals under 30 in magnitude and one decimal from 30 up.
        /// </summary>
        public string sTightnessInitialPressureReadingCurrentUnits
        {
            get
            {
                if ((int)SelectedLBTTestType < 3)
                {
                    return "";
                }
                else if (double.IsInfinity(currentReading.dTightnessInitialPressureReadingMBar))
                {
                    return "";
                }
                else if (Math.Abs(currentReading.dTightnessInitialPressureReadingMBar) < 30)
                {
                    return String.Format("{0:F2} {1}", currentReading.dTightnessInitialPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
                else
                {
                    return String.Format("{0:F1} {1}", currentReading.dTightnessInitialPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
            }
        }
        
        /// <summary>
        /// Tightness final pressure, with the same test type 3 gate, infinity sentinel and 30 mbar
        /// precision switch.
        /// </summary>
        public string sTightnessFinalPressureReadingCurrentUnits
        {
            get
            {
                if ((int)SelectedLBTTestType < 3)
                {
                    return "";
                }
                else if (double.IsInfinity(currentReading.dTightnessFinalPressureReadingMBar))
                {
                    return "";
                }
                else if (Math.Abs(currentReading.dTightnessFinalPressureReadingMBar) < 30)
                {
                    return String.Format("{0:F2} {1}", currentReading.dTightnessFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
                else
                {
                    return String.Format("{0:F1} {1}", currentReading.dTightnessFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
            }
        }
        
        /// <summary>
        /// Tightness pressure difference, formatted by the same rules; its colour comes from
        /// GetHtmlTightnessDiffTextColor and GetPDFTightnessDiffTextColor.
        /// </summary>
        public string sTightnessDiffPressureReadingCurrentUnits
        {
            get
            {
                if ((int)SelectedLBTTestType < 3)
                {
                    return "";
                }
                else if (double.IsInfinity(currentReading.dTightnessDiffPressureReadingMBar))
                {
                    return "";
                }
                else if (Math.Abs(currentReading.dTightnessDiffPressureReadingMBar) < 30)
                {
                    return String.Format("{0:F2} {1}", currentReading.dTightnessDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
                else
                {
                    return String.Format("{0:F1} {1}", currentReading.dTightnessDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
                }
            }
        }
        
        /// <summary>
        /// Tightness duration in whole seconds, empty below test type 3 or for the Int32.MinValue
        /// sentinel.
        /// </summary>
        public string sTightnessElapsedTimeSecs
        {
            get
            {
                if ((int)SelectedLBTTestType < 3)
                {
                    return "";
                }
                else if (currentReading.iTightnessElapsedTimeSecs == Int32.MinValue)
                {
                    return "";
                }
                else
                    return string.Format("{0} s", currentReading.iTightnessElapsedTimeSecs);
            }
        }
        
        /// <summary>
        /// Tightness end time, culture-formatted, empty below test type 3 or when unset.
        /// </summary>
        public string sDateTimeTightnessEnd
        {
            get
            {
                if ((int)SelectedLBTTestType < 3)
                {
                    return "";
                }
                else if (currentReading.dtDateTimeTightnessEnd != DateTime.MinValue)
                {
                    return currentReading.dtDateTimeTightnessEnd.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
        
        /// <summary>
        /// The tightness difference is black when the tightness section does not apply, red only
        /// when outComeTightness is FAILURE, and green for any other outcome. Keep it in step with
        /// GetPDFTightnessDiffTextColor.
        /// </summary>
        String GetHtmlTightnessDiffTextColor
        {
            get
            {
                if ((int)SelectedLBTTestType < 3)
                {
                    return "black";
                }
                else if (currentReading.outComeTightness == OUTCOME.FAILURE)
                    return "red";
                else
                    return "green";
            }
        }
        
        /// <summary>
        /// Brush version of the tightness colour rule, with the same test type 3 gate and the same
        /// outcome test.
        /// </summary>
        PdfSharp.Drawing.XSolidBrush GetPDFTightnessDiffTextColor
        {
            get
            {
                if ((int)SelectedLBTTestType < 3)
                {
                    return PdfSharp.Drawing.XBrushes.Black;
                }
                else if (currentReading.outComeTightness == OUTCOME.FAILURE)
                    return PdfSharp.Drawing.XBrushes.Red;
                else
                    return PdfSharp.Drawing.XBrushes.Green;
            }
        }

        /// <summary>
        /// Passes the stored overall outcome through unchanged; nothing here derives it from the
        /// let-by or tightness outcomes.
        /// </summary>
        public OUTCOME _overallOutCome { get { return currentReading.outComeOverall; } }
        #endregion//Tightness

        /// <summary>
        /// The last calibration date is shown with the short date pattern of the current UI
        /// culture, so only the date part appears. DateTime.MinValue gives an empty string.
        /// </summary>
        String sLastCalibrationDate
        {
            get
            {
                if (currentReading.dtLastCalibrationDate != DateTime.MinValue)
                {
                    return currentReading.dtLastCalibrationDate.ToString(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                }
                else
                {
                    return "";
                }
            }
        }
        
        /// <summary>
        /// Formats the next calibration date the same way. When the date is the sentinel the if
        /// body is skipped and control reaches the following block, which returns an empty string.
        /// </summary>
        String sNextCalibrationDate
        {
            get
            {
                if (currentReading.dtNextCalibrationDate != DateTime.MinValue)
                {
                    return currentReading.dtNextCalibrationDate.ToString(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                }
                {
                    return "";
                }
            }
        }
        
        /// <summary>
        /// The caption is a literal, so it reads the same whatever the culture.
        /// </summary>
        public string sFuelTypeTitle { get { return "Fuel Type"; } }
        public string sFuelType { get { return currentReading.sFuelType; } }
        
        /// <summary>
        /// CO reading in whole ppm, or "----" when infinite. It always shows ppm and ignores the
        /// reading's CO unit, unlike sCOReadingCurrentUnits.
        /// </summary>
        public string sCOReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dCOReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dCOReadingPPM);
                }
            }
        }
        
        public string sCOReadingCurrentUnits
        {
            get
            {
                if (double.IsInfinity(currentReading.dCOReadingPPM))
                {
                    return "----";
                }
                else
                {
                    // PPM stays a whole number. Any other unit is converted from the stored ppm by
                    // App.SettingsData.ConvertPPMToCurrentUnits and shown to two decimals. The
                    // unit label and conversion target come from the reading's own iCOUnits, not
                    // from an app-wide setting.
                    if (currentReading.iCOUnits == CO_UNITS.PPM)
                        return String.Format("{0:F0} {1}", currentReading.dCOReadingPPM, currentReading.iCOUnits.Description());
                    else
                        return String.Format("{0:F2} {1}", App.SettingsData.ConvertPPMToCurrentUnits(currentReading.dCOReadingPPM, currentReading.iCOUnits), currentReading.iCOUnits.Description());
                }
            }
        }
        
        /// <summary>
        /// HTML colour name for the flue CO reading; the rule below must match
        /// GetPDFCOReadingTextColor. For example, with a high alert level of 400 ppm, 360 ppm is
        /// Orange in the UK and Black elsewhere, while 400 ppm is Red in any location.
        /// </summary>
        String GetHtmlCOReadingTextColor
        {
            get
            {
                String sRetVal = "Black";
                
                // A zero or missing CO reading, or the HCO and NO_HCO models, always stay black.
                // Red takes priority over orange. The fixed 350 ppm orange band applies only in
                // the UK and only below the configured high alert level.
                if (currentReading.dCOReadingPPM != 0 && !double.IsInfinity(currentReading.dCOReadingPPM) && currentReading.dc711Model != DC711MODEL.HCO && currentReading.dc711Model != DC711MODEL.NO_HCO)
                {
                    // The test is >=, so a reading exactly at the high alert level is already red.
                    if (currentReading.dCOReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                    {
                        sRetVal = "Red";
                    }
                    else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && currentReading.dCOReadingPPM >= 350)
                    {
                        sRetVal = "Orange";
                    }
                }
                
                return sRetVal;
            }
        }

        /// <summary>
        /// Brush version of the same CO thresholds. Both getters read the alert level and location
        /// from App.SettingsData on every call, so the colour follows the settings in force when
        /// the report is built.
        /// </summary>
        PdfSharp.Drawing.XSolidBrush GetPDFCOReadingTextColor
        {
            get
            {
                PdfSharp.Drawing.XSolidBrush xsbRetVal = PdfSharp.Drawing.XBrushes.Black;
                
                if (currentReading.dCOReadingPPM != 0 && !double.IsInfinity(currentReading.dCOReadingPPM) && currentReading.dc711Model != DC711MODEL.HCO && currentReading.dc711Model != DC711MODEL.NO_HCO)
                {
                    if (currentReading.dCOReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                    {
                        xsbRetVal = PdfSharp.Drawing.XBrushes.Red;
                    }
                    else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && currentReading.dCOReadingPPM >= 350)
                    {
                        xsbRetVal = PdfSharp.Drawing.XBrushes.Orange;
                    }
                }
                
                return xsbRetVal;
            }
        }
        
        /// <summary>
        /// Minimum ambient CO over the test, in whole ppm, or "----" when infinite.
        /// </summary>
        public string sMinCOReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dTotalMinAmbientCOReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dTotalMinAmbientCOReadingPPM);
                }
            }
        }
        
        /// <summary>
        /// Red when the minimum reaches the ambient alert level, otherwise black. The infinity
        /// check matters because positive infinity would pass the &gt;= test and turn red.
        /// </summary>
        String GetHtmlMinCOReadingTextColor
        {
            get
            {
                String sRetVal = "black";
                
                if (!double.IsInfinity(currentReading.dTotalMinAmbientCOReadingPPM) &&
                    currentReading.dTotalMinAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                {
                    sRetVal = "red";
                }
                
                return sRetVal;
            }
        }
        
        /// <summary>
        /// PDF match for the minimum ambient CO colour, with the same infinity guard and &gt;=
        /// comparison.
        /// </summary>
        PdfSharp.Drawing.XSolidBrush GetPDFMinCOReadingTextColor
        {
            get
            {
                PdfSharp.Drawing.XSolidBrush xsbRetVal = PdfSharp.Drawing.XBrushes.Black;
                
                if (!double.IsInfinity(currentReading.dTotalMinAmbientCOReadingPPM) &&
                    currentReading.dTotalMinAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                {
                    xsbRetVal = PdfSharp.Drawing.XBrushes.Red;
                }
                
                return xsbRetVal;
            }
        }
        
        /// <summary>
        /// Maximum ambient CO over the test in whole ppm, "----" when infinite.
        /// </summary>
        public string sMaxCOReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dTotalMaxAmbientCOReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dTotalMaxAmbientCOReadingPPM);
                }
            }
        }
        
        /// <summary>
        /// Red once the maximum reaches the ambient alert level, black otherwise or when the value
        /// is infinite.
        /// </summary>
        String GetHtmlMaxCOReadingTextColor
        {
            get
            {
                String sRetVal = "black";
                
                if (!double.IsInfinity(currentReading.dTotalMaxAmbientCOReadingPPM) &&
                    currentReading.dTotalMaxAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                {
                    sRetVal = "red";
                }
                
                return sRetVal;
            }
        }
        
        /// <summary>
        /// PDF match for the maximum ambient CO colour.
        /// </summary>
        PdfSharp.Drawing.XSolidBrush GetPDFMaxCOReadingTextColor
        {
            get
            {
                PdfSharp.Drawing.XSolidBrush xsbRetVal = PdfSharp.Drawing.XBrushes.Black;
                
                if (!double.IsInfinity(currentReading.dTotalMaxAmbientCOReadingPPM) &&
                    currentReading.dTotalMaxAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                {
                    xsbRetVal = PdfSharp.Drawing.XBrushes.Red;
                }
                
                return xsbRetVal;
            }
        }
        
        /// <summary>
        /// Average ambient CO in whole ppm, "----" when infinite; 12.5 rounds to "13" under the F0
        /// format, which rounds halves away from zero.
        /// </summary>
        public string sAverageCOReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dTotalAverageAmbientCOReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dTotalAverageAmbientCOReadingPPM);
                }
            }
        }
        
        /// <summary>
        /// Red once the average reaches the ambient alert level, black otherwise or when infinite.
        /// </summary>
        String GetHtmlAverageCOReadingTextColor
        {
            get
            {
                String sRetVal = "black";
                
                if (!double.IsInfinity(currentReading.dTotalAverageAmbientCOReadingPPM) &&
                    currentReading.dTotalAverageAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                {
                    sRetVal = "red";
                }
                
                return sRetVal;
            }
        }
        
        /// <summary>
        /// PDF match for the average ambient CO colour.
        /// </summary>
        PdfSharp.Drawing.XSolidBrush GetPDFAverageCOReadingTextColor
        {
            get
            {
                PdfSharp.Drawing.XSolidBrush xsbRetVal = PdfSharp.Drawing.XBrushes.Black;
                
                if (!double.IsInfinity(currentReading.dTotalAverageAmbientCOReadingPPM) &&
                    currentReading.dTotalAverageAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
                {
                    xsbRetVal = PdfSharp.Drawing.XBrushes.Red;
                }
                
                return xsbRetVal;
            }
        }

        /// <summary>
        /// Total ambient test time as minutes and seconds with singular or plural words: 125 gives
        /// "2 Mins 5 Secs", 61 gives "1 Min 1 Sec", 60 gives "1 Min 0 Secs" and 45 gives "45 Secs".
        /// Int32.MinValue marks no time and gives "----".
        /// </summary>
        public string sAmbientCOTestTotalTimeMinSecs
        {
            get
            {
                if (currentReading.iAmbientCOTestTotalTimeSecs == Int32.MinValue)
                {
                    return "----";
                }
                else
                {
                    int iMins = currentReading.iAmbientCOTestTotalTimeSecs / 60;
                    String sMin = (iMins == 1) ? "Min" : "Mins";

                    int iSecs = currentReading.iAmbientCOTestTotalTimeSecs % 60;
                    String sSec = (iSecs == 1) ? "Sec" : "Secs";

                    // Under a minute the minute part is dropped. Integer division truncates toward
                    // zero, so a negative total above -60, such as -30, also lands here and prints
                    // "-30 Secs".
                    if (iMins <= 0)
                    {
                        return string.Format("{0} {1}", iSecs, sSec);
                    }
                    else
                    {
                        return string.Format("{0} {1} {2} {3}", iMins, sMin, iSecs, sSec);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the "of N readings" suffix from the number of entries in subReadings, so it
        /// changes as that list grows or shrinks.
        /// </summary>
        String sLoggerAverageCount
        {
            get
            {
                return String.Format("of {0} readings", currentReading.subReadings.Count);
            }
        }
        
        /// <summary>
        /// Time of the logger minimum reading, culture-formatted, empty for DateTime.MinValue.
        /// </summary>
        String sDateTimeLoggerMinReadingTaken
        {
            get
            {
                if (currentReading.dtLoggerMinReadingDateTime != DateTime.MinValue)
                {
                    return currentReading.dtLoggerMinReadingDateTime.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
        
        /// <summary>
        /// Time of the logger maximum reading, culture-formatted, empty for DateTime.MinValue.
        /// </summary>
        String sDateTimeLoggerMaxReadingTaken
        {
            get
            {
                if (currentReading.dtLoggerMaxReadingDateTime != DateTime.MinValue)
                {
                    return currentReading.dtLoggerMaxReadingDateTime.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Time of the second logger minimum reading, kept in its own field and formatted like the
        /// first.
        /// </summary>
        String sDateTimeLoggerMinReading2Taken
        {
            get
            {
                if (currentReading.dtLoggerMinReading2DateTime != DateTime.MinValue)
                {
                    return currentReading.dtLoggerMinReading2DateTime.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
        
        /// <summary>
        /// Time of the second logger maximum reading, empty when unset.
        /// </summary>
        String sDateTimeLoggerMaxReading2Taken
        {
            get
            {
                if (currentReading.dtLoggerMaxReading2DateTime != DateTime.MinValue)
                {
                    return currentReading.dtLoggerMaxReading2DateTime.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
        
        #region Interpretation ( Logger)
        /// <summary>
        /// Logger minimum CO in whole ppm, "----" when infinite. These logger fields are read
        /// separately from the ambient totals above and have no colour getters here.
        /// </summary>
        public string sLoggerMinCOReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dLoggerMinCOReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dLoggerMinCOReadingPPM);
                }
            }
        }
        
        /// <summary>
        /// Logger maximum CO in whole ppm, "----" when infinite.
        /// </summary>
        public string sLoggerMaxCOReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dLoggerMaxCOReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dLoggerMaxCOReadingPPM);
                }
            }
        }
        
        /// <summary>
        /// Logger average CO in whole ppm, "----" when infinite.
        /// </summary>
        public string sLoggerAverageCOReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dLoggerAverageCOReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dLoggerAverageCOReadingPPM);
                }
            }
        }
        
        /// <summary>
        /// Formats the sub reading it is given, not currentReading, as a bare whole number with no
        /// unit suffix. An infinite value gives "----", so 7.6 ppm prints as "8".
        /// </summary>
        public string GetSubReadingCONoUnits(SubReadingModel subReading)
        {
            if (double.IsInfinity(subReading.dCOReadingPPM))
            {
                return "----";
            }
            else
            {
                return String.Format("{0:F0}", subReading.dCOReadingPPM);
            }
        }
        #endregion//Interpretation (logger)
        
        /// <summary>
        /// CO2 percentage, with one decimal when the reading's enumFGAO2CO2DPs is DP1 and two for
        /// any other value, so 9.456 gives "9.5 %" or "9.46 %".
        /// </summary>
        public string sCO2ReadingPercent
        {
            get
            {
                if (double.IsInfinity(currentReading.dCO2ReadingPercent))
                {
                    return "----";
                }
                else if (currentReading.enumFGAO2CO2DPs == FGAO2CO2DPS.DP1)
                {
                    return String.Format("{0:F1} %", currentReading.dCO2ReadingPercent);
                }
                else
                {
                    return String.Format("{0:F2} %", currentReading.dCO2ReadingPercent);
                }
            }
        }
        
        /// <summary>
        /// The label is whatever title was stored with the reading, read independently of the mode
        /// sRatio_COAirFree chooses from the current settings.
        /// </summary>
        public string sRatio_COAirFreeLabel { get { return currentReading.sRatioCOAirFreeTitle; } }
        /// <summary>
        /// Chooses its result from the location settings. Ratio mode applies in the UK, the rest of
        /// the world, or Canada with RATIO selected. There CO is turned from ppm into a percentage
        /// by dividing by 10000, then divided by the CO2 percentage and shown to four decimals, so
        /// 100 ppm with 10 % CO2 gives 0.01 / 10 = "0.0010". Every other combination gives the CO
        /// air-free value instead.
        /// </summary>
        public string sRatio_COAirFree
        {
            get
            {
                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM ||
                    App.SettingsData.iLocation == LOCATION.RESTOFTHEWORLD ||
                    (App.SettingsData.iLocation == LOCATION.CANADA && App.SettingsData.iRatioOrCOAirFree == RATIOORCOAIRFREE.RATIO))
                {
                    // A zero or infinite CO or CO2 reading cannot give a ratio. Checking CO2 for
                    // zero keeps it out of the divisor, and a zero CO would only give 0.
                    if (currentReading.dCOReadingPPM == 0 ||
                        double.IsInfinity(currentReading.dCOReadingPPM) ||
                        currentReading.dCO2ReadingPercent == 0 ||
                        double.IsInfinity(currentReading.dCO2ReadingPercent))
                    {
                        return "Incalculable";
                    }
                    else
                    {
                        double dRet = (currentReading.dCOReadingPPM / 10000) / (currentReading.dCO2ReadingPercent);
                        
                        return String.Format("{0:F4}", dRet);
                    }
                }
                else //COAirFree
                {
                    // Air-free mode also needs O2 below 20.9: at 20.9 the divisor below becomes
                    // zero, and above it the result would change sign.
                    if (currentReading.dCOReadingPPM == 0 ||
                        double.IsInfinity(currentReading.dCOReadingPPM) ||
                        currentReading.dCO2ReadingPercent == 0 ||
                        double.IsInfinity(currentReading.dCO2ReadingPercent) ||
                        currentReading.dO2ReadingPercent >= 20.9)
                    {
                        return "Incalculable";
                    }
                    else
                    {
                        // Scales CO by 20.9 / (20.9 − O2): with O2 at 5.9 % and CO at 100 ppm that
                        // is 20.9 / 15 × 100 = 139.33, shown as "139". If sO2ReadingPercent was
                        // read first, any O2 above 20.7 has already become 20.9 and this returns
                        // "Incalculable".
                        double dRet = (20.9 / (20.9 - currentReading.dO2ReadingPercent)) * currentReading.dCOReadingPPM;
                        
                        return String.Format("{0:F0}", dRet);
                    }
                }
            }
        }
        
        
        /// <summary>
        /// Uses the same mode test and ratio formula as sRatio_COAirFree, so changes to either must
        /// be repeated here and in GetPDFRatioTextColor. A ratio at or below 0.004 is Green, at or
        /// above 0.008 Red, and in between Orange; over 10 % CO2, 300 ppm gives 0.003 (Green), 600
        /// ppm 0.006 (Orange) and 1000 ppm 0.01 (Red).
        /// </summary>
        String GetHtmlRatioTextColor
        {
            get
            {
                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM ||
                    App.SettingsData.iLocation == LOCATION.RESTOFTHEWORLD ||
                    (App.SettingsData.iLocation == LOCATION.CANADA && App.SettingsData.iRatioOrCOAirFree == RATIOORCOAIRFREE.RATIO))
                {
                    if (currentReading.dCOReadingPPM == 0 ||
                        double.IsInfinity(currentReading.dCOReadingPPM) ||
                        currentReading.dCO2ReadingPercent == 0 ||
                        double.IsInfinity(currentReading.dCO2ReadingPercent))
                    {
                        return "Black";
                    }
                    else
                    {
                        double dRet = (currentReading.dCOReadingPPM / 10000) / (currentReading.dCO2ReadingPercent);
                        
                        if (dRet <= 0.004)
                        {
                            return "Green";
                        }
                        else if (dRet >= 0.008)
                        {
                            return "Red";
                        }
                        else
                        {
                            return "Orange";
                        }
                    }
                }
                else //COAirFree
                {
                    // In CO air-free mode no thresholds apply and the value stays black.
                    return "Black";
                }
            }
        }
        
        /// <summary>
        /// PDF match for the ratio colour, with the same zero and infinity guards and the same
        /// 0.004 and 0.008 bounds.
        /// </summary>
        PdfSharp.Drawing.XSolidBrush GetPDFRatioTextColor
        {
            get
            {
                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM ||
                    App.SettingsData.iLocation == LOCATION.RESTOFTHEWORLD ||
                    (App.SettingsData.iLocation == LOCATION.CANADA && App.SettingsData.iRatioOrCOAirFree == RATIOORCOAIRFREE.RATIO))
                {
                    if (currentReading.dCOReadingPPM == 0 ||
                        double.IsInfinity(currentReading.dCOReadingPPM) ||
                        currentReading.dCO2ReadingPercent == 0 ||
                        double.IsInfinity(currentReading.dCO2ReadingPercent))
                    {
                        return PdfSharp.Drawing.XBrushes.Black;
                    }
                    else
                    {
                        double dRet = (currentReading.dCOReadingPPM / 10000) / (currentReading.dCO2ReadingPercent);
                        
                        if (dRet <= 0.004)
                        {
                            return PdfSharp.Drawing.XBrushes.Green;
                        }
                        else if (dRet >= 0.008)
                        {
                            return PdfSharp.Drawing.XBrushes.Red;
                        }
                        else
                        {
                            return PdfSharp.Drawing.XBrushes.Orange;
                        }
                    }
                }
                else //COAirFree
                {
                    return PdfSharp.Drawing.XBrushes.Black;
                }
            }
        }
        
        /// <summary>
        /// O2 percentage, with one decimal for DP1 and two otherwise, or "----" when infinite.
        /// </summary>
        public string sO2ReadingPercent
        {
            get
            {
                if (double.IsInfinity(currentReading.dO2ReadingPercent))
                {
                    return "----";
                }
                else if (currentReading.dO2ReadingPercent > 20.7)
                {
                    currentReading.dO2ReadingPercent = 20.9;
                }
                
                if (currentReading.enumFGAO2CO2DPs == FGAO2CO2DPS.DP1)
                {
                    return String.Format("{0:F1} %", currentReading.dO2ReadingPercent);
                }
                else
                {
                    return String.Format("{0:F2} %", currentReading.dO2ReadingPercent);
                }
            }
        }
        
        /// <summary>
        /// NO reading in whole ppm, "----" when infinite.
        /// </summary>
        public string sNOReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dNOReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dNOReadingPPM);
                }
            }
        }
        
        /// <summary>
        /// NOx reading in whole ppm, "----" when infinite.
        /// </summary>
        public string sNOxReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dNOxReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dNOxReadingPPM);
                }
            }
        }
        
        /// <summary>
        /// sXAir computes 100 × 20.9 / (20.9 − O2) − 100 as a whole percentage, so O2 at 6.9 gives
        /// 149.29 − 100 = "49 %". Zero or infinite O2 gives "Incalculable", as does O2 at or above
        /// 20.9, which would make the divisor zero or negative.
        /// </summary>
        public string sXAir
        {
            get
            {
                if (currentReading.dO2ReadingPercent == 0 ||
                    double.IsInfinity(currentReading.dO2ReadingPercent))
                {
                    return "Incalculable";
                }
                else if (currentReading.dO2ReadingPercent < 20.9)
                {
                    double dRet = (100 * (20.9 / (20.9 - currentReading.dO2ReadingPercent))) - 100.0;
                    
                    return String.Format("{0:F0} %", dRet);
                }
                else
                {
                    return "Incalculable";
                }
            }
        }


        /// <summary>
        /// The count comes from iSubReadingCount, while sLoggerAverageCount counts the entries of
        /// subReadings; the two captions read different fields.
        /// </summary>
        public String sAveragesCalculatedFromTitle
        {
            get
            {
                return String.Format("Averages calculated from {0} readings", currentReading.iSubReadingCount);
            }
        }
        
        /// <summary>
        /// The stored average flow is in CFM. Multiplying by fVolumeFlowUnitsMultiplierFromCFM
        /// gives the unit named by sVolumeFlowUnits, shown to two decimals, so with a multiplier of
        /// 2, 10 CFM prints as "20.00" and then the unit label.
        /// </summary>
        public string sAverageVolumeFlowReadingCurrentUnits
        {
            get
            {
                String sRetVal = "";
                
                // An infinite stored flow gives "----" without a unit; the initial empty string is
                // always overwritten by one of the two branches.
                if (double.IsInfinity(currentReading.dAverageVolumeFlowReadingCFM))
                {
                    sRetVal = "----";
                }
                else
                {
                    sRetVal = String.Format("{0:F2}", currentReading.dAverageVolumeFlowReadingCFM * App.SettingsData.fVolumeFlowUnitsMultiplierFromCFM);
                    sRetVal = sRetVal + " " + App.SettingsData.sVolumeFlowUnits;
                }
                
                return sRetVal;
            }
        }
        
        /// <summary>
        /// The stored average velocity is in m/s and is converted with
        /// fAirVelocityUnitsMultiplierFromMS. FPM is shown as a whole number and any other unit to
        /// one decimal, so 1.26 with a multiplier of 1 gives "1.3", followed by sAirVelocityUnits.
        /// </summary>
        public string sAverageVelocityReadingCurrentUnits
        {
            get
            {
                String sRetVal = "";
                
                if (double.IsInfinity(currentReading.dAverageVelocityReadingMS))
                {
                    sRetVal = "----";
                }
                else
                {
                    if (App.SettingsData.iAirVelocityUnits == AIR_VELOCITYUNITS.FPM)
                    {
                        sRetVal = String.Format("{0:F0}", currentReading.dAverageVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
                    }
                    else
                    {
                        sRetVal = String.Format("{0:F1}", currentReading.dAverageVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
                    }
                    
                    sRetVal = sRetVal + " " + App.SettingsData.sAirVelocityUnits;
                }
                
                return sRetVal;
            }
        }
    }
}
