/*
 * Turns the current DC710 or DC711 flue-gas reading into two outputs: a 32-column text block for a
 * Bluetooth printer, and CSV lines appended to a caller's StringBuilder. Both write the same
 * header of job, reference, serial, calibration and timestamp fields. Both then walk layout
 * positions 0 to iFGALayoutItemCount-1 and write whichever measurement is configured for each
 * position, then a GPS and app-location footer. Both share the bSeparatorAddedAbove flag, which
 * stops a manometer block from getting a doubled separator. Values come from the view-model's
 * preformatted string fields as they stand when called.
 */
using System.Text;

using DorviRen.Resources;
using DorviRen.Resources.Enums;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        #region methods

        /// <summary>
        /// Builds the printer text in one string. Every separator is 32 dashes, matching the width
        /// passed to ReturnCenteredString, so rules and centred lines line up on the paper.
        /// </summary>
        public string GetDC710OrDC711MiniFGAReadingReportForBLEPrinter()
        {
            // The flag is a shared field, so it is reset here; otherwise a true left over from an
            // earlier report would suppress the first manometer separator.
            bSeparatorAddedAbove = false;
            // Held true while the report is assembled and set back to false just before returning,
            // so anything read during the build sees printer mode.
            bFormatTempForPrinter = true;

            string sFGAReportBLEPrinter = ReturnCenteredString(32, sDeviceType) + "\n--------------------------------\n";
            // Only the job ID line is optional; every other header field is printed even when its
            // value is empty.
            if(sJobID != "")
            {
                sFGAReportBLEPrinter += sJobIDTitle + ": " + sJobID + "\n";
            }
            // The calibration and timestamp titles end with a newline so their longer values start
            // on a line of their own, while reference and serial stay on the title line.
            sFGAReportBLEPrinter += sReferenceIDTitle + ": " + sReferenceID + "\n" + sSerialNumberTitle + ": " + sSerialNumber + "\n" + sLastCalibrationDateTitle + ":\n" + sLastCalibrationDate + "\n" + sCalibrationDueDateTitle + ":\n" + sNextCalibrationDate + "\n" + sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n--------------------------------\n" + ReturnCenteredString(32, sFGAReportTitle) + "\n--------------------------------\n" + sFuelTypeTitle + ": " + sFuelType + "\n";

            // Each position is matched against the row setting of each measurement. The first
            // matching branch wins, so if two settings share an index only the earlier one prints,
            // and a position matching no setting prints nothing. Example: CO row 0 and O2 row 1
            // print CO above O2.
            for (int i = 0; i < App.SettingsData.iFGALayoutItemCount; i++)
            {
                if(i == App.SettingsData.iFGALayoutRowPressure)
                {
                    // A DC711 always prints the first pressure; a DC710 prints it only when its
                    // manometer is connected.
                    if (currentReading.deviceType == DEVICETYPE.DC711 || (currentReading.deviceType == DEVICETYPE.DC710 && bFGAManometerConnected))
                    {
                        // On a DC710 the pressure is headed by the manometer's identity line,
                        // fenced off by a separator unless one was just written by the block
                        // before.
                        if(currentReading.deviceType == DEVICETYPE.DC710)
                        {
                            if(!bSeparatorAddedAbove)
                            {
                                sFGAReportBLEPrinter += "--------------------------------\n";
                            }
                            sFGAReportBLEPrinter += ReturnCenteredString(32, currentReading.sFGAManometerTypeAndSerialNumber) + "\n";
                        }
                        sFGAReportBLEPrinter += sFGAPressureTitle + ": " + sFGAPressureReadingCurrentUnits + "\n";

                        // The closing separator is skipped when pressure is the last layout
                        // position, because the footer writes its own separator after the loop.
                        // Example: with 12 items and pressure at 11, no rule is added here.
                        if (currentReading.deviceType == DEVICETYPE.DC710 && App.SettingsData.iFGALayoutRowPressure != App.SettingsData.iFGALayoutItemCount - 1)
                        {
                            sFGAReportBLEPrinter += "--------------------------------\n";
                            // Tells a directly following manometer block that a separator is
                            // already above it.
                            bSeparatorAddedAbove = true;
                        }

                    }
                }
                else if (i == App.SettingsData.iFGALayoutRowPressure2)
                {
                    // The second manometer block prints for either device type, but only while
                    // that manometer is connected.
                    if ((currentReading.deviceType == DEVICETYPE.DC711 || currentReading.deviceType == DEVICETYPE.DC710) && bFGAManometer2Connected)
                    {
                        if (!bSeparatorAddedAbove)
                        {
                            sFGAReportBLEPrinter += "--------------------------------\n";
                        }

                        sFGAReportBLEPrinter += ReturnCenteredString(32, currentReading.sFGAManometer2TypeAndSerialNumber) + "\n";

                        sFGAReportBLEPrinter += sFGAPressure2Title + ": " + sFGAPressure2ReadingCurrentUnits + "\n";

                        // Same last-position rule as the first pressure, for the same reason.
                        if (App.SettingsData.iFGALayoutRowPressure2 != App.SettingsData.iFGALayoutItemCount - 1)
                        {
                            sFGAReportBLEPrinter += "--------------------------------\n";
                            bSeparatorAddedAbove = true;
                        }
                    }
                }
                else if (i == App.SettingsData.iFGALayoutRowCO)
                {
                    sFGAReportBLEPrinter += sCarbonMonoxideTitle + ": " + sCOReadingCurrentUnits + "\n";
                }
                else if (i == App.SettingsData.iFGALayoutRowCO2)
                {
                    sFGAReportBLEPrinter += sCarbonDioxideTitle + ": " + sCO2ReadingPercent + "\n";
                }
                else if (i == App.SettingsData.iFGALayoutRowRatio)
                {
                    sFGAReportBLEPrinter += sRatio_COAirFreeLabel + ": " + sRatio_COAirFree + "\n";
                }
                else if (i == App.SettingsData.iFGALayoutRowO2)
                {
                    sFGAReportBLEPrinter += sOxygenTitle + ": " + sO2ReadingPercent + "\n";
                }
                else if (i == App.SettingsData.iFGALayoutRowXAir)
                {
                    sFGAReportBLEPrinter += sExcessAirTitle + ": " + sXAir + "\n";
                }
                else if (i == App.SettingsData.iFGALayoutRowTemp1)
                {
                    sFGAReportBLEPrinter += sTemperature1Title + ": " + sTemperature1ReadingCurrentUnits + "\n";
                }
                else if (i == App.SettingsData.iFGALayoutRowTemp2)
                {
                    sFGAReportBLEPrinter += sTemperature2Title + ": " + sTemperature2ReadingCurrentUnits + "\n";
                }
                else if (i == App.SettingsData.iFGALayoutRowTempDiff)
                {
                    sFGAReportBLEPrinter += sTemperatureDifferenceTitle + ": " + sTemperatureDifferenceReadingCurrentUnits + "\n";
                }
                else if (i == App.SettingsData.iFGALayoutRowEfficiency)
                {
                    sFGAReportBLEPrinter += sEfficiencyLabel + ": " + sEfficiencyValue + "\n";
                }
                else if(i == App.SettingsData.iFGALayoutRowNO)
                {
                    // NO and NOx lines appear only on a DC711 whose reading has bShowNOReading
                    // set.
                    if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.bShowNOReading)
                    {
                        sFGAReportBLEPrinter += sNitricOxideTitle + ": " + sNOReadingPPM + "\n";
                    }
                }
                else if (i == App.SettingsData.iFGALayoutRowNOx)
                {
                    if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.bShowNOReading)
                    {
                        sFGAReportBLEPrinter += sNitrogenOxideTitle + ": " + sNOxReadingPPM + "\n";
                    }
                }

                // After any DC710 row except the two pressures, NO and NOx, a separator is no
                // longer directly above, so the flag is cleared. The pressure rows manage the flag
                // themselves, and NO and NOx print nothing on a DC710, so a separator set just
                // before them still counts. Example: pressure, NO, pressure2 on a DC710 gives one
                // rule between the blocks, not two.
                if (i != App.SettingsData.iFGALayoutRowPressure && i != App.SettingsData.iFGALayoutRowPressure2 && currentReading.deviceType == DEVICETYPE.DC710 && i != App.SettingsData.iFGALayoutRowNO && i != App.SettingsData.iFGALayoutRowNOx)
                {
                    bSeparatorAddedAbove = false;
                }
            }

            // The footer is always fenced by a separator even when a manometer block was last.
            sFGAReportBLEPrinter += "--------------------------------\n";
            sFGAReportBLEPrinter += ReturnCenteredString(32, sGPSLocationForPrinter) + "\n";
            sFGAReportBLEPrinter += ReturnCenteredString(32,sGPSAccuracy) + "\n";
            sFGAReportBLEPrinter += ReturnCenteredString(32,sReportProducedWithAppLocation) + "\n";
            // The report ends with blank lines after the final rule.
            sFGAReportBLEPrinter += "--------------------------------\n\n\n";
            
            // Back to normal formatting for the rest of the view.
            bFormatTempForPrinter = false;

            return sFGAReportBLEPrinter;
        }

        /// <summary>
        /// Writes the same report as title,value rows. Blank lines take the place of the printer's
        /// dashed separators, and the same flag logic prevents two blank lines in a row around
        /// manometer blocks. bFormatTempForPrinter is not changed here, so temperatures use
        /// whatever mode it is currently in.
        /// </summary>
        public void CreateDC710OrDC711MiniFGAReportCSV(StringBuilder asbOutput)
        {
            bSeparatorAddedAbove = false;

            // Concatenating an empty string gives AppendLine a string even when the field is null.
            asbOutput.AppendLine(sDeviceType + "");
            asbOutput.AppendLine("");

            if(sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," +  sJobID);
            }

            // Serial number comes after the calibration dates here, a different order from the
            // printed header.
            asbOutput.AppendLine(sReferenceIDTitle + "," +  sReferenceID);
            asbOutput.AppendLine(sLastCalibrationDateTitle + "," + sLastCalibrationDate);
            asbOutput.AppendLine(sCalibrationDueDateTitle + "," + sNextCalibrationDate);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");

            asbOutput.AppendLine(sFGAReportTitle + "");
            asbOutput.AppendLine("");

            asbOutput.AppendLine(sFuelTypeTitle + "," + sFuelType);

            for (int i = 0; i < App.SettingsData.iFGALayoutItemCount; i++)
            {
                if (i == App.SettingsData.iFGALayoutRowPressure)
                {
                    // Same device and connection rules as the printer version, with a blank line
                    // in place of a dashed rule.
                    if (currentReading.deviceType == DEVICETYPE.DC711 || ( currentReading.deviceType == DEVICETYPE.DC710 && bFGAManometerConnected))
                    {
                        if(currentReading.deviceType == DEVICETYPE.DC710)
                        {
                            if(!bSeparatorAddedAbove)
                            {
                                asbOutput.AppendLine("");
                            }
                            asbOutput.AppendLine(currentReading.sFGAManometerTypeAndSerialNumber + ""); 
                        }
                        asbOutput.AppendLine(sFGAPressureTitle + "," + sFGAPressureReadingCurrentUnits);

                        // No trailing blank line when pressure is the final position, because a
                        // blank line always follows the loop.
                        if (currentReading.deviceType == DEVICETYPE.DC710 && App.SettingsData.iFGALayoutRowPressure != App.SettingsData.iFGALayoutItemCount - 1)
                        {
                            asbOutput.AppendLine("");
                            bSeparatorAddedAbove = true;
                        }
                    }
                }
                else if (i == App.SettingsData.iFGALayoutRowPressure2)
                {
                    // The second manometer writes its identity line and its pressure only when
                    // connected, on either device type.
                    if ((currentReading.deviceType == DEVICETYPE.DC711 || currentReading.deviceType == DEVICETYPE.DC710) && bFGAManometer2Connected)
                    {
                        if (!bSeparatorAddedAbove)
                        {
                            asbOutput.AppendLine("");
                        }
                        asbOutput.AppendLine(currentReading.sFGAManometer2TypeAndSerialNumber + "");
                        asbOutput.AppendLine(sFGAPressure2Title + "," + sFGAPressure2ReadingCurrentUnits);

                        if (App.SettingsData.iFGALayoutRowPressure2 != App.SettingsData.iFGALayoutItemCount - 1)
                        {
                            asbOutput.AppendLine("");
                            bSeparatorAddedAbove = true;
                        }
                    }
                }
                else if (i == App.SettingsData.iFGALayoutRowCO)
                {
                    asbOutput.AppendLine(sCarbonMonoxideTitle + "," + sCOReadingCurrentUnits);
                }
                else if (i == App.SettingsData.iFGALayoutRowCO2)
                {
                    asbOutput.AppendLine(sCarbonDioxideTitle + "," + sCO2ReadingPercent);
                }
                else if (i == App.SettingsData.iFGALayoutRowRatio)
                {
                    asbOutput.AppendLine(sRatio_COAirFreeLabel + "," + sRatio_COAirFree);
                }
                else if (i == App.SettingsData.iFGALayoutRowO2)
                {
                    asbOutput.AppendLine(sOxygenTitle + "," + sO2ReadingPercent);
                }
                else if (i == App.SettingsData.iFGALayoutRowXAir)
                {
                    asbOutput.AppendLine(sExcessAirTitle + "," + sXAir);
                }
                else if (i == App.SettingsData.iFGALayoutRowTemp1)
                {
                    asbOutput.AppendLine(sTemperature1Title + "," + sTemperature1ReadingCurrentUnits);
                }
                else if (i == App.SettingsData.iFGALayoutRowTemp2)
                {
                    asbOutput.AppendLine(sTemperature2Title + "," + sTemperature2ReadingCurrentUnits);
                }
                else if (i == App.SettingsData.iFGALayoutRowTempDiff)
                {
                    asbOutput.AppendLine(sTemperatureDifferenceTitle + "," + sTemperatureDifferenceReadingCurrentUnits);
                }
                else if (i == App.SettingsData.iFGALayoutRowEfficiency)
                {
                    asbOutput.AppendLine(sEfficiencyLabel + "," + sEfficiencyValue);
                }
                else if(i == App.SettingsData.iFGALayoutRowNO)
                {
                    // Unlike the printer version, NO and NOx are written for every device type
                    // whenever their position comes up, without checking bShowNOReading.
                    asbOutput.AppendLine(sNitricOxideTitle + "," + sNOReadingPPM);
                }
                else if (i == App.SettingsData.iFGALayoutRowNOx)
                {
                    asbOutput.AppendLine(sNitrogenOxideTitle + "," + sNOxReadingPPM);
                }

                // Same clearing rule as the printer loop, so the blank-line spacing matches the
                // printed separators.
                if (i != App.SettingsData.iFGALayoutRowPressure && i != App.SettingsData.iFGALayoutRowPressure2 && currentReading.deviceType == DEVICETYPE.DC710 && i != App.SettingsData.iFGALayoutRowNO && i != App.SettingsData.iFGALayoutRowNOx)
                {
                    bSeparatorAddedAbove = false;
                }
            }
            // Separates the measurements from the location footer.
            asbOutput.AppendLine("");

            // Uses sGPSLocation rather than the printer's location text. The app location is
            // written as a title,value pair instead of a centred line, and no closing separator
            // follows.
            asbOutput.AppendLine(sGPSLocation + "");
            asbOutput.AppendLine(sGPSAccuracy + "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation );
        }

        #endregion methods
    }
}
