/*
 * Turns the fields of currentReading, and of sub-readings passed in, into the text shown in a
 * report, with one read-only property or helper per value. Each getter first checks for a marker
 * of no reading, usually an infinite double, and returns "----" or a blank in that case. Otherwise
 * it scales the stored base-unit value (PSI, °C, CFM, m/s, mm/s, cm, BTU/lb) through a multiplier
 * or conversion in App.SettingsData, formats it to a fixed number of decimals and appends the unit
 * label from the same settings. Nothing is cached, so each read reflects the settings and reading
 * of that moment. The temperature getters share the bFormatTempForPrinter flag, and the color
 * getters come in pairs that apply the same warning and critical thresholds, one returning an HTML
 * color name and the other a PdfSharp brush.
 */
using System;
using DorviRen.Resources.Enums;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel
        : BaseViewModel
    {

        /// <summary>
        /// Absolute dew-point temperature. Unlike the other temperature getters here, its
        /// no-reading text depends on bFormatTempForPrinter: sNoTempProbe on screen and "----" for
        /// the printer.
        /// </summary>
        public string sDewPointTemperatureReadingCurrentUnits
        {
            get
            {
                string temp = "";

                // Double.IsInfinity is true for both positive and negative infinity, so either one
                // counts as no reading.
                if (Double.IsInfinity(currentReading.dDewBulbTemperatureReadingDegsC))
                {
                    if (bFormatTempForPrinter == false)
                        temp = sNoTempProbe;
                    else
                        temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    // Only the unit label changes for the printer and the number is formatted the
                    // same way. A label such as "°C" prints as "DegC".
                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    // The conversion runs before F1 rounding, so the single decimal is in the
                    // display unit. For example, a converted value of 12.46 shows as "12.5".
                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dDewBulbTemperatureReadingDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        /// <summary>
        /// Humidity is stored and shown as percent RH with no conversion: one decimal plus
        /// sHumidityUnits, so 45.27 gives "45.3" followed by the label.
        /// </summary>
        public string sLoggerMinHumidityReadingCurrentUnits
        {
            get
            {
                if (Double.IsInfinity(currentReading.dLoggerMinHumidityReadingPercentRH))
                {
                    return "----";
                }
                else
                {
                    return string.Format("{0:F1} {1}", currentReading.dLoggerMinHumidityReadingPercentRH, App.SettingsData.sHumidityUnits);
                }

            }
        }

        /// <summary>
        /// Same pattern as the minimum: infinite means "----", otherwise the raw percent with one
        /// decimal and the humidity label.
        /// </summary>
        public string sLoggerMaxHumidityReadingCurrentUnits
        {
            get
            {
                if (Double.IsInfinity(currentReading.dLoggerMaxHumidityReadingPercentRH))
                {
                    return "----";
                }
                else
                {
                    return string.Format("{0:F1} {1}", currentReading.dLoggerMaxHumidityReadingPercentRH, App.SettingsData.sHumidityUnits);
                }

            }
        }

        /// <summary>
        /// Same pattern again for the logger average humidity.
        /// </summary>
        public string sLoggerAverageHumidityReadingCurrentUnits
        {
            get
            {
                if (Double.IsInfinity(currentReading.dLoggerAverageHumidityReadingPercentRH))
                {
                    return "----";
                }
                else
                {
                    return string.Format("{0:F1} {1}", currentReading.dLoggerAverageHumidityReadingPercentRH, App.SettingsData.sHumidityUnits);
                }
            }
        }

        // We need to just return the number with no units as we need to add colors for SP9080 readings        
        public string GetSubReadingHumidityNoUnits(SubReadingModel subReading)
        {
            // Works on the given sub-reading rather than currentReading and returns no units, so
            // the caller can colour the number and add the label itself. An infinite value still
            // yields "----" as a placeholder.
            if (Double.IsInfinity(subReading.dHumidityReadingPercentRH))
            {
                return "----";
            }
            else
            {
                return string.Format("{0:F1}", subReading.dHumidityReadingPercentRH);
            }
        }

        /// <summary>
        /// Shown only for readings whose readingType is LIVEPRESSURE. Any other type gives "----"
        /// even when the stored value is finite.
        /// </summary>
        public string sHighPressureReadingCurrentUnits
        {
            get
            {
                if (Double.IsInfinity(currentReading.dHighPressureReadingPSI))
                {
                    return "----";
                }
                else
                {
                    // This gate is the only thing that separates a non-live reading with a finite
                    // pressure from a live one.
                    if (currentReading.readingType == DorviRen.Resources.Enums.READINGTYPE.LIVEPRESSURE)
                    {
                        string sPressureString = "";
                        // The stored PSI value is scaled into the selected unit before any decimal
                        // rule is applied, so the thresholds below are in the display unit.
                        double pressure = currentReading.dHighPressureReadingPSI * App.SettingsData.fHighPressureUnitsMultiplierFromPSI;

                        // The number of decimals depends on the unit and, for most units, on the
                        // size of the value. PSI here always gets three decimals, while the
                        // suction and liquid line pressures use one.
                        if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.PSI)
                        {
                            sPressureString = String.Format("{0:F3}", pressure);
                        }
                        else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.BAR)
                        {
                            // if this is close to zero adjust so more decimal places added to match controller reading
                            if (Math.Abs(pressure) < 30.0)
                            {
                                // For example, 12.347 bar gives "12.35", while 31.26 bar takes the
                                // else branch and gives "31.3". Math.Abs makes the rule symmetric,
                                // so -12.347 also keeps two decimals.
                                sPressureString = String.Format("{0:F2}", pressure);
                            }
                            else
                            {
                                sPressureString = String.Format("{0:F1}", pressure);
                            }
                        }
                        else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.MPA)
                        {
                            // if this is close to zero adjust so more decimal places added to match controller reading
                            if (Math.Abs(pressure) < 3.0)
                            {
                                // The MPA threshold is 3.0, so 0.8764 gives "0.876" and 3.5 gives
                                // "3.50".
                                sPressureString = String.Format("{0:F3}", pressure);
                            }
                            else
                            {
                                sPressureString = String.Format("{0:F2}", pressure);
                            }
                        }
                        else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.KPA)
                        {
                            // if this is close to zero adjust so more decimal places added to match controller reading
                            if (Math.Abs(pressure) < 3.0)
                            {
                                // KPA uses the same 3.0 threshold and the same three-or-two
                                // decimal split as MPA.
                                sPressureString = String.Format("{0:F3}", pressure);
                            }
                            else
                            {
                                sPressureString = String.Format("{0:F2}", pressure);
                            }
                        }
                        else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.INHG)
                        {
                            // The INHG threshold is 1.0, so 0.4567 gives "0.457" and 29.921 gives
                            // "29.92".
                            if (Math.Abs(pressure) < 1.0)
                            {
                                sPressureString = String.Format("{0:F3}", pressure);
                            }
                            else
                            {
                                sPressureString = String.Format("{0:F2}", pressure);
                            }
                        }
                        else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.MMHG)
                        {
                            // MMHG mirrors the BAR rule: two decimals below 30 in magnitude, one
                            // decimal at 30 or above.
                            if (Math.Abs(pressure) < 30.0)
                            {
                                sPressureString = String.Format("{0:F2}", pressure);
                            }
                            else
                            {
                                sPressureString = String.Format("{0:F1}", pressure);
                            }
                        }

                        // The label comes from sHighPressureUnits whichever branch ran. If
                        // iHighPressureUnits matches none of the six branches, sPressureString
                        // stays empty and the result is just a space followed by the label.
                        return sPressureString + " " + App.SettingsData.sHighPressureUnits;
                    }
                    else
                    {
                        // Pressure stored on a non-live reading is not displayed by this property.
                        return "----";
                    }
                }
            }
        }

        // we need to just return the number with no units as we can change the font 
        // between the number and the units
        public string sDuctWidthNoUnits
        {
            get
            {
                // The test is > 0 rather than an infinity check, so a zero or negative size counts
                // as not measured and shows "----". Otherwise the cm value times the length
                // multiplier gets two decimals; for example, 25 with a multiplier of 0.01 gives
                // "0.25".
                if (currentReading.dDuctWidthCM > 0)
                {
                    return string.Format("{0:F2}", currentReading.dDuctWidthCM * App.SettingsData.fLengthUnitsMultiplierFromCM);
                }
                else
                {
                    return "----";
                }
            }
        }

        /// <summary>
        /// Same rule as the duct width, applied to the height.
        /// </summary>
        public string sDuctHeightNoUnits
        {
            get
            {
                if (currentReading.dDuctHeightCM > 0)
                {
                    return string.Format("{0:F2}", currentReading.dDuctHeightCM * App.SettingsData.fLengthUnitsMultiplierFromCM);
                }
                else
                {
                    return "----";
                }
            }
        }
        /// <summary>
        /// Same rule as the duct width, applied to the diameter.
        /// </summary>
        public string sDuctDiameterNoUnits
        {
            get
            {
                if (currentReading.dDuctDiameterCM > 0)
                {
                    return string.Format("{0:F2}", currentReading.dDuctDiameterCM * App.SettingsData.fLengthUnitsMultiplierFromCM);
                }
                else
                {
                    return "----";
                }
            }
        }

        /// <summary>
        /// DateTime.MinValue marks a sub-reading with no timestamp, which gives an empty string
        /// rather than "----".
        /// </summary>
        private string GetSubReadingDateTimeTaken(SubReadingModel subReading)
        {
            if (subReading.dtDateTimeReadingTaken != DateTime.MinValue)
            {
                // The parameterless ToString uses the general date and long time pattern of the
                // current culture, so the text varies with device locale.
                string sTimeTaken = subReading.dtDateTimeReadingTaken.ToString();
                return sTimeTaken;
            }
            else
            {
                return "";
            }
        }

        // We need to just return the number with no units as we need to add colors for SP9080 readings
        private string GetSubReadingVolumeFlowNoUnits(SubReadingModel subReading)
        {
            // The CFM value is scaled by the volume flow multiplier and shown with two decimals
            // and no unit label.
            if (Double.IsInfinity(subReading.dVolumeFlowReadingCFM))
            {
                return "----";
            }
            else
            {
                return String.Format("{0:F2}", subReading.dVolumeFlowReadingCFM * App.SettingsData.fVolumeFlowUnitsMultiplierFromCFM);
            }
        }

        // We need to just return the number with no units as we need to add colors for SP9080 readings
        // FPM and Knots don't have decimals, but MPS has 1 decimal place
        private string GetSubReadingVelocityNoUnits(SubReadingModel subReading)
        {
            // An infinite velocity gives "----" before any unit check.
            if (Double.IsInfinity(subReading.dVelocityReadingMS))
            {
                return "----";
            }
            else
            {
                // see if FPM as there are no decimals
                if (App.SettingsData.iAirVelocityUnits == DorviRen.Resources.Enums.AIR_VELOCITYUNITS.FPM)
                {
                    // FPM gets no decimals, so a product of 492.13 shows as "492". Every other
                    // unit takes the F1 branch below, so 9.0 shows as "9.0".
                    return String.Format("{0:F0}", subReading.dVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
                }
                else
                {
                    return String.Format("{0:F1}", subReading.dVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
                }
            }
        }

        // We need to just return the number with no units as we need to add colors for SP9080 readings
        private string GetSubReadingTemperatureNoUnits(SubReadingModel subReading)
        {
            // This is an absolute conversion, and there is no printer substitution because no unit
            // label is attached here.
            if (Double.IsInfinity(subReading.dTemperatureReadingDegsC))
            {
                return "----";
            }
            else
            {
                return String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(subReading.dTemperatureReadingDegsC));
            }
        }

        private string GetSubReadingDuctFlow(SubReadingModel subReading)
        {
            // Whatever Description() returns for the duct flow value is passed through, and a null
            // becomes an empty string so the report never shows a null.
            return subReading.enumDuctFlow.Description() ?? "";
        }

        /// <summary>
        /// When the vibration unit is mm/s, one decimal is shown; any other unit gets three. For
        /// example, 4.56 mm/s gives "4.6", and a scaled 0.17963 gives "0.180". The unit label from
        /// settings is appended in both cases.
        /// </summary>
        public string sISOReadingCurrentUnits
        {
            get
            {
                string isoString = "";
                if (Double.IsInfinity(currentReading.dISOMMS))
                {
                    return "----";
                }
                else
                {
                    if (App.SettingsData.iVibrationVelocityUnits == DorviRen.Resources.Enums.VIBRATION_VELOCITYUNITS.MMS)
                    {
                        isoString = String.Format("{0:F1}", currentReading.dISOMMS * App.SettingsData.fVibrationVelocityUnitsMultiplierFromMMS);
                    }
                    else
                    {
                        isoString = String.Format("{0:F3}", currentReading.dISOMMS * App.SettingsData.fVibrationVelocityUnitsMultiplierFromMMS);
                    }
                    isoString = isoString + " " + App.SettingsData.sVibrationVelocityUnits;
                    return isoString;
                }
            }
        }

        /// <summary>
        /// get ISO text color
        /// </summary>
        string GetHtmlISOTextColor
        {
            get
            {                
                // This guard keeps the threshold comparisons below from running on an infinite
                // value.
                if (Double.IsInfinity(currentReading.dISOMMS))
                {
                    // just return Black -- we don't care as this will not display
                    return "Black";
                }
                else
                {
                    // With ISO alarms off, every finite value is Black and the thresholds are not
                    // consulted.
                    if (App.SettingsData.bSP9080ISOAlarmsOn == true)
                    {
                        // The raw mm/s value is compared with mm/s thresholds, with no multiplier
                        // applied. Below warning is Green, from warning up to but not including
                        // critical is Orange, and the rest is Red. With warning 4.5 and critical
                        // 7.1: 3.0 gives Green, 4.5 gives Orange and 7.1 gives Red. The (double?)
                        // casts make these lifted comparisons, which are false if either side is
                        // null.
                        if (currentReading.dISOMMS < (double?)App.SettingsData.fSP9080ISOWarningMMS)
                        {
                            return "Green";
                        }
                        else
                        {
                            // For ordinary numbers, reaching this else already means the value is
                            // at or above warning. A NaN reading fails both comparisons and so
                            // ends up Red. If critical is not above warning, Orange can never be
                            // returned.
                            if (currentReading.dISOMMS >= (double?)App.SettingsData.fSP9080ISOWarningMMS)
                            {
                                if (currentReading.dISOMMS < (double?)App.SettingsData.fSP9080ISOCriticalMMS)
                                {
                                    return "Orange";
                                }
                            }
                            // Red covers values at or above critical and any case where the
                            // comparisons above are all false.
                            return "Red";
                        }
                    }
                    else
                    {
                        return "Black";
                    }
                }
            }
        }

        /// <summary>
        /// get ISO color color
        /// </summary>
        PdfSharp.Drawing.XSolidBrush GetPDFISOTextColor
        {
            get
            {
                // PdfSharp brush version of GetHtmlISOTextColor. The two must keep the same bands,
                // or screen and PDF colors will disagree for the same reading.
                if (Double.IsInfinity(currentReading.dISOMMS))
                {
                    return PdfSharp.Drawing.XBrushes.Black;
                }
                else
                {
                    // Alarms off gives Black for every finite value, as in the HTML getter.
                    if (App.SettingsData.bSP9080ISOAlarmsOn == true)
                    {
                        // Same bands as the HTML getter, with the XBrushes Green, Orange and Red
                        // in the same order.
                        if (currentReading.dISOMMS < (double?)App.SettingsData.fSP9080ISOWarningMMS)
                        {
                            return PdfSharp.Drawing.XBrushes.Green;
                        }
                        else
                        {
                            if (currentReading.dISOMMS >= (double?)App.SettingsData.fSP9080ISOWarningMMS)
                            {
                                if (currentReading.dISOMMS < (double?)App.SettingsData.fSP9080ISOCriticalMMS)
                                {
                                    return PdfSharp.Drawing.XBrushes.Orange;
                                }
                            }
                            return PdfSharp.Drawing.XBrushes.Red;
                        }
                    }
                    else
                    {
                        return PdfSharp.Drawing.XBrushes.Black;
                    }
                }
            }
        }

        public string sTotalGReadingCurrentUnits
        {
            get
            {
                // Total G is shown as stored, with no unit conversion: three decimals and a
                // literal " g", so 0.5 gives "0.500 g".
                if (Double.IsInfinity(currentReading.dTotalG))
                {
                    return "----";
                }
                else
                {
                    string totalGString = String.Format("{0:F3} g", currentReading.dTotalG);
                    return totalGString;
                }
            }
        }

        public string sBDUReadingCurrentUnits
        {
            get
            {
                // BDU is shown as stored with no decimals and a literal " BDU", so 12.7 gives "13
                // BDU".
                if (Double.IsInfinity(currentReading.dBDU))
                {
                    return "----";
                }
                else
                {
                    string bduString = String.Format("{0:F0} BDU", currentReading.dBDU);
                    return bduString;
                }
            }
        }

        /// <summary>
        /// get bdu text color
        /// </summary>
        string GetHtmlBDUTextColor
        {
            get
            {
                if (Double.IsInfinity(currentReading.dBDU))
                {
                    // just return Black -- we don't care as this will not display
                    return "Black";
                }
                else
                {
                    // With BDU alarms off, every finite value is Black.
                    if (App.SettingsData.bSP9080BDUAlarmsOn == true)
                    {
                        // Same banding as ISO, but against the BDU thresholds: below warning is
                        // Green, from warning up to but not including critical is Orange, and all
                        // else is Red. With warning 20 and critical 40, a reading of 25 gives
                        // Orange.
                        if (currentReading.dBDU < (double?)App.SettingsData.fSP9080BDUWarning)
                        {
                            return "Green";
                        }
                        else
                        {
                            if (currentReading.dBDU >= (double?)App.SettingsData.fSP9080BDUWarning)
                            {
                                if (currentReading.dBDU < (double?)App.SettingsData.fSP9080BDUCritical)
                                {
                                    return "Orange";
                                }
                            }
                            return "Red";
                        }
                    }
                    else
                    {
                        return "Black";
                    }
                }
            }
        }

        /// <summary>
        /// get bdu color
        /// </summary>
        PdfSharp.Drawing.XSolidBrush GetPDFBDUTextColor
        {
            get
            {
                // PdfSharp brush counterpart of GetHtmlBDUTextColor. Keep the thresholds and band
                // order identical in both.
                if (Double.IsInfinity(currentReading.dBDU))
                {
                    // just return Black -- we don't care as this will not display
                    return PdfSharp.Drawing.XBrushes.Black;
                }
                else
                {
                    if (App.SettingsData.bSP9080BDUAlarmsOn == true)
                    {
                        // Below warning gives Green, the warning-to-critical range gives Orange,
                        // and everything else, including a NaN reading, falls through to Red.
                        if (currentReading.dBDU < (double?)App.SettingsData.fSP9080BDUWarning)
                        {
                            return PdfSharp.Drawing.XBrushes.Green;
                        }
                        else
                        {
                            if (currentReading.dBDU >= (double?)App.SettingsData.fSP9080BDUWarning)
                            {
                                if (currentReading.dBDU < (double?)App.SettingsData.fSP9080BDUCritical)
                                {
                                    return PdfSharp.Drawing.XBrushes.Orange;
                                }
                            }
                            return PdfSharp.Drawing.XBrushes.Red;
                        }
                    }
                    else
                    {
                        return PdfSharp.Drawing.XBrushes.Black;
                    }
                }
            }
        }

        // We need to just return the number with no units as we need the number to format the color text
        // so we will add units in the formatting section on the webview
        // we should never get infinity for this, as we will not send out a sub reading unless we sucessfully got a sub reading
        public string sInitialReading
        {
            get
            {
                // If either gas-rate double is infinite, the integer iInitialReading is shown with
                // a leading dot, so 123 gives ".123". sFinalReading checks the same pair of
                // values, so both readings always switch format together.
                if ((Double.IsInfinity(currentReading.dInitialGasRateReading)) || (Double.IsInfinity(currentReading.dFinalGasRateReading)))
                {
                    return string.Format(".{0}", currentReading.iInitialReading);	// no infinity option
                }
                else
                {
                    // The custom format keeps at least one integer digit and up to three decimals,
                    // drops trailing zeros and adds no grouping. So 1234.5 gives "1234.5", 7.0
                    // gives "7" and 2.34567 gives "2.346".
                    return string.Format("{0:####0.###}", currentReading.dInitialGasRateReading);
                }
            }
        }

        // We need to just return the number with no units as we need the number to format the color text
        // so we will add units in the formatting section on the webview
        // we should never get infinity for this, as we will not send out a sub reading unless we sucessfully got a sub reading
        public string sFinalReading
        {
            get
            {
                if ((Double.IsInfinity(currentReading.dInitialGasRateReading)) || (Double.IsInfinity(currentReading.dFinalGasRateReading)))
                {
                    // Fallback for the final reading, chosen by the same two-value check as
                    // sInitialReading: 45 gives ".45".
                    return string.Format(".{0}", currentReading.iFinalReading);	// no infinity option
                }
                else
                {
                    // Same "####0.###" format as the initial reading, so both numbers line up in
                    // the report.
                    return string.Format("{0:####0.###}", currentReading.dFinalGasRateReading);
                }
            }
        }

        /// <summary>
        /// Fixed caption, shown next to the value of sDialType.
        /// </summary>
        public string sDialTypeTitle
        {
            get
            {
                return "Dial Type";
            }
        }

        public string sDialType
        {
            get
            {
                // Passed through unformatted from the reading.
                return currentReading.sDialType;
            }
        }

        public string sElapsedTimeSecs
        {
            get
            {
                string sunit1;
                string sunit2;
                // Integer division gives whole minutes and the % below gives the remainder: 125 s
                // gives 2 and 5.
                int iMinutes = currentReading.iElapsedTimeSecs / 60;
                // The singular form is used only for exactly 1, so 61 s gives "1 Min 1 Sec" and 60
                // s gives "1 Min 0 Secs".
                if (iMinutes == 1)
                {
                    sunit1 = "Min"; // Format if by itself time               
                }
                else
                {
                    sunit1 = "Mins";
                }
                int iSeconds = currentReading.iElapsedTimeSecs % 60;
                if (iSeconds == 1)
                {
                    sunit2 = "Sec";
                }
                else
                {
                    sunit2 = "Secs";
                }

                // The minutes part is dropped when it is zero, so 45 s gives "45 Secs" and 0 gives
                // "0 Secs". C# / and % truncate toward zero, so a negative total such as -90 gives
                // minutes -1, takes this branch and shows "-30 Secs".
                if (iMinutes <= 0)
                {
                    return string.Format("{0} {1}", iSeconds, sunit2);    //do not show minutes if less than a minute                    
                }
                else
                {
                    return string.Format("{0} {1} {2} {3}", iMinutes, sunit1, iSeconds, sunit2);
                }
            }
        }

        public string sGasRateReadingM3H
        {
            get
            {

                // No infinity check and no unit setting. The m3/h and ft3/h values are separate
                // stored fields, each shown with two decimals and a fixed label.
                return string.Format("{0:F2} m3/h", currentReading.dGasRateReadingM3H);

            }
        }

        public string sGasRateReadingFT3H
        {
            get
            {
                // The ft3/h value is not derived from the m3/h one here and is shown as stored.
                return string.Format("{0:F2} ft3/h", currentReading.dGasRateReadingFT3H);
            }
        }

        public string sKWGross
        {
            get
            {
                // Gross and net kW are shown as stored, with two decimals and a fixed " kW".
                return string.Format("{0:F2} kW", currentReading.dKWGross);
            }
        }

        public string sKWNet
        {
            get
            {
                return string.Format("{0:F2} kW", currentReading.dKWNet);
            }
        }

        public string sRefrigerantType
        {
            get
            {
                // Passed through as stored, with no formatting or empty check.
                return currentReading.sRefrigerantType;
            }
        }

        public string sSuperheatValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Superheat is a temperature difference, so it goes through
                // ConvertDegCDifferenceToCurrentUnits rather than the absolute conversion, while
                // using the same unit label.
                if (Double.IsInfinity(currentReading.dSuperheatTemperatureDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(currentReading.dSuperheatTemperatureDegsC));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sSuperheatTargetValueCurrentUnits
        {
            get
            {
                string temp = "";

                // The target goes through the same difference conversion as
                // sSuperheatValueCurrentUnits, so the value and its target are displayed on the
                // same basis.
                if (Double.IsInfinity(currentReading.dSuperheatTargetTemperatureDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(currentReading.dSuperheatTargetTemperatureDegsC));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sSuctionLinePressureBLESerialNumberValue
        {
            get
            {
                // A fixed prefix followed by the stored serial number. C# concatenation treats a
                // null serial as empty, which leaves just the prefix.
                return "SP670: " + currentReading.sSuctionLinePressureSerialNumber;
            }
        }

        public string sSuctionLinePressureValueCurrentUnits
        {
            get
            {
                // Uses the same decimal table as sHighPressureReadingCurrentUnits, but without the
                // LIVEPRESSURE gate.
                if (Double.IsInfinity(currentReading.dSuctionLinePressurePSI))
                {
                    return "----";
                }
                else
                {
                    string sPressureString = "";
                    double pressure = currentReading.dSuctionLinePressurePSI * App.SettingsData.fHighPressureUnitsMultiplierFromPSI;

                    // Here PSI gets one decimal rather than three; the other five units follow the
                    // same thresholds as the high-pressure getter.
                    if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.PSI)
                    {
                        sPressureString = String.Format("{0:F1}", pressure);
                    }
                    else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.BAR)
                    {
                        // if this is close to zero adjust so more decimal places added to match controller reading
                        if (Math.Abs(pressure) < 30.0)
                        {
                            sPressureString = String.Format("{0:F2}", pressure);
                        }
                        else
                        {
                            sPressureString = String.Format("{0:F1}", pressure);
                        }
                    }
                    else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.MPA)
                    {
                        // if this is close to zero adjust so more decimal places added to match controller reading
                        if (Math.Abs(pressure) < 3.0)
                        {
                            sPressureString = String.Format("{0:F3}", pressure);
                        }
                        else
                        {
                            sPressureString = String.Format("{0:F2}", pressure);
                        }
                    }
                    else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.KPA)
                    {
                        // if this is close to zero adjust so more decimal places added to match controller reading
                        if (Math.Abs(pressure) < 3.0)
                        {
                            sPressureString = String.Format("{0:F3}", pressure);
                        }
                        else
                        {
                            sPressureString = String.Format("{0:F2}", pressure);
                        }
                    }
                    else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.INHG)
                    {
                        if (Math.Abs(pressure) < 1.0)
                        {
                            sPressureString = String.Format("{0:F3}", pressure);
                        }
                        else
                        {
                            sPressureString = String.Format("{0:F2}", pressure);
                        }
                    }
                    else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.MMHG)
                    {
                        if (Math.Abs(pressure) < 30.0)
                        {
                            sPressureString = String.Format("{0:F2}", pressure);
                        }
                        else
                        {
                            sPressureString = String.Format("{0:F1}", pressure);
                        }
                    }

                    // As in the high-pressure getter, an unmatched unit leaves an empty number
                    // before the label.
                    return sPressureString + " " + App.SettingsData.sHighPressureUnits;
                }
            }
        }

        public string sSuctionLineTemperatureBLESerialNumberValue
        {
            get
            {
                // Same prefix-plus-serial pattern as the suction pressure sensor, with its own
                // fixed prefix.
                return "SP323: " + currentReading.sSuctionLineTemperatureSerialNumber;
            }
        }

        public string sSuctionLineTemperatureValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Absolute temperature, so the plain ConvertDegCToCurrentUnits conversion is used.
                if (Double.IsInfinity(currentReading.dSuctionLineTemperatureDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dSuctionLineTemperatureDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sVaporSaturationValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Saturation is an absolute temperature, so it uses the absolute conversion even
                // though it sits beside superheat.
                if (Double.IsInfinity(currentReading.dVaporSatuationTemperatureDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dVaporSatuationTemperatureDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sSubcoolingValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Subcooling is a difference, so, like superheat, it goes through
                // ConvertDegCDifferenceToCurrentUnits.
                if (Double.IsInfinity(currentReading.dSubcoolingTemperatureDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCDifferenceToCurrentUnits(currentReading.dSubcoolingTemperatureDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sSubcoolingTargetValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Same difference conversion as the subcooling value it is paired with.
                if (Double.IsInfinity(currentReading.dSubcoolingTargetTemperatureDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCDifferenceToCurrentUnits(currentReading.dSubcoolingTargetTemperatureDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sLiquidLinePressureBLESerialNumberValue
        {
            get
            {
                // Same prefix-plus-serial pattern as sSuctionLinePressureBLESerialNumberValue.
                return "SP670: " + currentReading.sLiquidLinePressureSerialNumber;
            }
        }

        public string sLiquidLinePressureValueCurrentUnits
        {
            get
            {
                // The decimal rules are a copy of the suction line version, PSI with one decimal
                // included. A change to one of the three pressure getters has to be repeated in
                // the others.
                if (Double.IsInfinity(currentReading.dLiquidLinePressurePSI))
                {
                    return "----";
                }
                else
                {
                    string sPressureString = "";
                    double pressure = currentReading.dLiquidLinePressurePSI * App.SettingsData.fHighPressureUnitsMultiplierFromPSI;

                    if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.PSI)
                    {
                        sPressureString = String.Format("{0:F1}", pressure);
                    }
                    else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.BAR)
                    {
                        // if this is close to zero adjust so more decimal places added to match controller reading
                        if (Math.Abs(pressure) < 30.0)
                        {
                            sPressureString = String.Format("{0:F2}", pressure);
                        }
                        else
                        {
                            sPressureString = String.Format("{0:F1}", pressure);
                        }
                    }
                    else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.MPA)
                    {
                        // if this is close to zero adjust so more decimal places added to match controller reading
                        if (Math.Abs(pressure) < 3.0)
                        {
                            sPressureString = String.Format("{0:F3}", pressure);
                        }
                        else
                        {
                            sPressureString = String.Format("{0:F2}", pressure);
                        }
                    }
                    else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.KPA)
                    {
                        // if this is close to zero adjust so more decimal places added to match controller reading
                        if (Math.Abs(pressure) < 3.0)
                        {
                            sPressureString = String.Format("{0:F3}", pressure);
                        }
                        else
                        {
                            sPressureString = String.Format("{0:F2}", pressure);
                        }
                    }
                    else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.INHG)
                    {
                        if (Math.Abs(pressure) < 1.0)
                        {
                            sPressureString = String.Format("{0:F3}", pressure);
                        }
                        else
                        {
                            sPressureString = String.Format("{0:F2}", pressure);
                        }
                    }
                    else if (App.SettingsData.iHighPressureUnits == DorviRen.Resources.Enums.HIGHPRESSUREUNITS.MMHG)
                    {
                        if (Math.Abs(pressure) < 30.0)
                        {
                            sPressureString = String.Format("{0:F2}", pressure);
                        }
                        else
                        {
                            sPressureString = String.Format("{0:F1}", pressure);
                        }
                    }

                    return sPressureString + " " + App.SettingsData.sHighPressureUnits;
                }
            }
        }

        public string sLiquidLineTemperatureBLESerialNumberValue
        {
            get
            {
                // Same prefix-plus-serial pattern as the suction line temperature sensor.
                return "SP323: " + currentReading.sLiquidLineTemperatureSerialNumber;
            }
        }

        public string sLiquidLineTemperatureValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Absolute liquid line temperature, converted and labelled like the suction line
                // temperature.
                if (Double.IsInfinity(currentReading.dLiquidLineTemperatureDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dLiquidLineTemperatureDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sLiquidSaturationValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Absolute temperature, converted with ConvertDegCToCurrentUnits like the vapor
                // saturation value.
                if (Double.IsInfinity(currentReading.dLiquidSatuationTemperatureDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dLiquidSatuationTemperatureDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sReturnAirEnthalpyValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Enthalpy is stored in BTU/lb and converted by ConvertBTUlbToCurrentUnits. It has
                // no printer substitution because its label is sEnthalpyUnits, not a temperature
                // unit.
                if (Double.IsInfinity(currentReading.dReturnAirEnthalpyReadingBTULb))
                {
                    temp = "----";
                }
                else
                {
                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertBTUlbToCurrentUnits(currentReading.dReturnAirEnthalpyReadingBTULb)));
                    temp = temp + " " + App.SettingsData.sEnthalpyUnits;
                }
                return temp;
            }
        }

        public string sReturnAirBLESerialNumberValue
        {
            get
            {
                // Return air sensor serial with its fixed prefix; the same prefix is used for the
                // supply air sensor.
                return "SP597: " + currentReading.sReturnAirSerialNumber;
            }
        }

        public string sReturnAirRelativeHumidityValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Raw percent RH with one decimal and the humidity label, as in the logger
                // humidity getters.
                if (Double.IsInfinity(currentReading.dReturnAirRelativeHumidityReadingPercentRH))
                {
                    temp = "----";
                }
                else
                {
                    temp = string.Format("{0:F1}", (currentReading.dReturnAirRelativeHumidityReadingPercentRH));
                    temp = temp + " " + App.SettingsData.sHumidityUnits;
                }
                return temp;
            }
        }

        public string sReturnAirDryBulbTemperatureValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Absolute dry-bulb temperature, with the printer substitution on the label only.
                if (Double.IsInfinity(currentReading.dReturnAirDryBulbTemperatureReadingDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dReturnAirDryBulbTemperatureReadingDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sReturnAirWetBulbTemperatureValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Absolute wet-bulb temperature, handled the same way as the dry bulb.
                if (Double.IsInfinity(currentReading.dReturnAirWetBulbTemperatureReadingDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dReturnAirWetBulbTemperatureReadingDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sReturnAirDewPointTemperatureValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Unlike sDewPointTemperatureReadingCurrentUnits, this getter shows "----" for no
                // reading whatever bFormatTempForPrinter is set to.
                if (Double.IsInfinity(currentReading.dReturnAirDewBulbTemperatureReadingDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dReturnAirDewBulbTemperatureReadingDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        public string sReturnAirDeltaTemperatureValueCurrentUnits
        {
            get
            {
                string temp = "";

                // An infinite delta gives "----" like the other return air values.
                if (Double.IsInfinity(currentReading.dReturnAirDeltaTemperatureReadingDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    // This value is a temperature difference, so it goes through the difference
                    // conversion, ConvertDegCDifferenceToCurrentUnits, in the same way as
                    // superheat and subcooling.
                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCDifferenceToCurrentUnits(currentReading.dReturnAirDeltaTemperatureReadingDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }

        // Supply Air Reading

        public string sSupplyAirEnthalpyValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Supply air enthalpy uses the same conversion and label as the return air
                // enthalpy, so the two can be compared side by side.
                if (Double.IsInfinity(currentReading.dSupplyAirEnthalpyReadingBTULb))
                {
                    temp = "----";
                }
                else
                {
                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertBTUlbToCurrentUnits(currentReading.dSupplyAirEnthalpyReadingBTULb)));
                    temp = temp + " " + App.SettingsData.sEnthalpyUnits;
                }
                return temp;
            }
        }

        public string sSupplyAirBLESerialNumberValue
        {
            get
            {
                // Uses the same fixed prefix as the return air serial.
                return "SP597: " + currentReading.sSupplyAirSerialNumber;
            }
        }

        public string sSupplyAirRelativeHumidityValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Raw percent RH with one decimal, matching the return air humidity.
                if (Double.IsInfinity(currentReading.dSupplyAirRelativeHumidityReadingPercentRH))
                {
                    temp = "----";
                }
                else
                {
                    temp = string.Format("{0:F1}", (currentReading.dSupplyAirRelativeHumidityReadingPercentRH));
                    temp = temp + " " + App.SettingsData.sHumidityUnits;
                }
                return temp;
            }
        }

        public string sSupplyAirDryBulbTemperatureValueCurrentUnits
        {
            get
            {
                string temp = "";

                // Absolute dry-bulb temperature, formatted exactly like the return air dry bulb.
                if (Double.IsInfinity(currentReading.dSupplyAirDryBulbTemperatureReadingDegsC))
                {
                    temp = "----";
                }
                else
                {
                    string sTempUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter == true)
                        sTempUnits = sTempUnits.Replace("°", "Deg");

                    temp = string.Format("{0:F1}", (App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dSupplyAirDryBulbTemperatureReadingDegsC)));
                    temp = temp + " " + sTempUnits;
                }
                return temp;
            }
        }
    }
}
