/*
 * Renders one flue-gas report for a reading in two forms: as rows drawn on a PDF page, and as
 * comma-separated lines in a StringBuilder. Both methods write the same header block (serial
 * number, calibration dates, time taken, report title, fuel type). They then walk row indices 0 to
 * App.SettingsData.iFGALayoutItemCount - 1 and match each index against the iFGALayoutRow*
 * settings, so those settings decide which measurement appears and in what order. Pressure blocks
 * for the manometers are framed by separators: rules on the PDF, blank lines in the CSV. The
 * static flag bSeparatorAddedAbove, shared by both methods and cleared on entry to each, stops two
 * adjoining blocks from producing a doubled separator.
 */
using OxyPlot;
using OxyPlot.Axes;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Collections.Generic;
using System.Text;
using DorviRen.Interfaces;
using DorviRen.Resources;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {
        /// <summary>
        /// Called to add a page of FGA data to a PDF object
        /// </summary>
        /// <param name="adCurrentYCursorPosition">The current vertical cursor position</param>
        /// <param name="gfx">The graphics object</param>
        /// <param name="page">The PDF page</param>
        /// <param name="reading">The reading</param>
        public static double AddDC710OrDC711FGAReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // The flag is static class state, so it is cleared first. Otherwise a value left over
            // from an earlier report could suppress the rule above this report's first pressure
            // block.
            bSeparatorAddedAbove = false;
            // Every row is placed by moving this local cursor downward. The method returns its
            // final value so the caller can keep drawing below the report.
            double ldCurrentYCursorPosition = adCurrentYCursorPosition;    
            // Both margins sit 10% in from the page edges. For example, a 600-point-wide page
            // gives left 60, right 540 and a usable width of 480.
            double ldLeftMargin = (page.Width / 100) * 10;
            double ldRightMargin = page.Width - (page.Width / 100) * 10;
            // One font, the platform's default system font at size 12, serves every row, and its
            // Height is the step used for each line of text.
            XFont lxfont = new XFont(DependencyService.Get<ISystemHelper>().GetDefaultSystemFont(), 12);
            double ldWidth = ldRightMargin - ldLeftMargin;
            double ldHeight = 0;
            ldHeight = lxfont.Height;
            // Each row draws its label and its value into the same rectangle, the label aligned
            // CenterLeft and the value CenterRight, so both sit on one line at opposite margins.
            // Null values fall back to an empty string.
            gfx.DrawString(DorviRen.Helpers.ReadingHelper.sSerialNumberTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(reading.sSerialNumber ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
            // Advancing by exactly the font height after each label/value pair stacks consecutive
            // rows without overlap.
            ldCurrentYCursorPosition += ldHeight;
            ldHeight = lxfont.Height;
            gfx.DrawString(DorviRen.Helpers.ReadingHelper.sLastCalibrationDateTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLastCalibrationDate(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;
            ldHeight = lxfont.Height;
            gfx.DrawString(DorviRen.Helpers.ReadingHelper.sCalibrationDueDateTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
            // Unlike the other header rows, the calibration due date's brush comes from
            // ReadingHelper and depends on the reading, so it can be drawn in a colour other than
            // black.
            gfx.DrawString(ReadingHelper.GetNextCalibrationDate(reading) ?? "", lxfont, ReadingHelper.GetPDFCalDueDateTextColor(reading), new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;
            ldHeight = lxfont.Height;
            gfx.DrawString(DorviRen.Helpers.ReadingHelper.sDateTimeTakenTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;
            // Each rule gets 5 points of space above and 5 below, so every separator in this
            // method adds 10 to the cursor besides the line itself.
            ldCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(ldLeftMargin, ldCurrentYCursorPosition), new XPoint(ldRightMargin, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 5;
            ldHeight = lxfont.Height;
            // The report title is centred across the full width between the two rules.
            gfx.DrawString(DorviRen.Helpers.ReadingHelper.sFGAReportTitle ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.Center);
            ldCurrentYCursorPosition += ldHeight;
            ldCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(ldLeftMargin, ldCurrentYCursorPosition), new XPoint(ldRightMargin, ldCurrentYCursorPosition));
            // A larger gap of 10 follows the title's lower rule before the fuel type row.
            ldCurrentYCursorPosition += 10;
            ldHeight = lxfont.Height;
            gfx.DrawString(DorviRen.Helpers.ReadingHelper.sFuelTypeTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(reading.sFuelType ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;
            // Row order comes from settings. For each index from 0 up to iFGALayoutItemCount - 1,
            // the else-if chain finds the measurement whose iFGALayoutRow* setting equals that
            // index. An index matching no setting draws nothing, and a row whose setting is at or
            // beyond the count is never drawn. If two settings share an index, only the first
            // branch in the chain is used.
            for (int liIndex = 0; liIndex < App.SettingsData.iFGALayoutItemCount; liIndex++)
            {
                //Stack Pressure
                if (liIndex == App.SettingsData.iFGALayoutRowPressure)
                {
                    // The first pressure row appears for every DC711 reading, but for DC710 only
                    // when bFGAManometerConnected is true. In any other case this row index draws
                    // nothing.
                    if (reading.deviceType == DEVICETYPE.DC711 || (reading.deviceType == DEVICETYPE.DC710 && reading.bFGAManometerConnected == true))
                    {

                        // Only DC710 gets a framed block with the manometer's type and serial
                        // number centred above the pressure value. DC711 shows just the label and
                        // value row.
                        if (reading.deviceType == DorviRen.Resources.Enums.DEVICETYPE.DC710)
                        {
                            // The upper rule is skipped when the block just above already ended
                            // with one, so two adjacent blocks are divided by a single line.
                            if (bSeparatorAddedAbove == false)
                            {
                                ldCurrentYCursorPosition += 5;
                                gfx.DrawLine(XPens.Black, new XPoint(ldLeftMargin, ldCurrentYCursorPosition), new XPoint(ldRightMargin, ldCurrentYCursorPosition));
                                ldCurrentYCursorPosition += 5;
                            }
                            ldHeight = lxfont.Height;
                            gfx.DrawString(reading.sFGAManometerTypeAndSerialNumber ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.Center);
                            ldCurrentYCursorPosition += ldHeight;
                        }
                        ldHeight = lxfont.Height;
                        // This label is read from the reading itself rather than from
                        // ReadingHelper's fixed titles, as are the second pressure, ratio,
                        // temperature and efficiency labels.
                        gfx.DrawString(reading.sFGAPressureTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                        gfx.DrawString(ReadingHelper.GetFGAPressureReadingCurrentUnits(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                        ldCurrentYCursorPosition += ldHeight;
                        // After a DC710 pressure block, a closing rule is drawn and the flag set.
                        // This is skipped on the last layout row, because the rule at the end of
                        // the method follows there anyway.
                        if (reading.deviceType == DorviRen.Resources.Enums.DEVICETYPE.DC710)
                        {
                            if (App.SettingsData.iFGALayoutRowPressure != App.SettingsData.iFGALayoutItemCount - 1)
                            {
                                ldCurrentYCursorPosition += 5;
                                gfx.DrawLine(XPens.Black, new XPoint(ldLeftMargin, ldCurrentYCursorPosition), new XPoint(ldRightMargin, ldCurrentYCursorPosition));
                                ldCurrentYCursorPosition += 5;
                                bSeparatorAddedAbove = true;
                            }
                        }
                    }
                }
                //Stack Pressure 2
                else if (liIndex == App.SettingsData.iFGALayoutRowPressure2)
                {
                    // The second pressure block appears for either device type, but only when
                    // bFGAManometer2Connected is true. Unlike the first pressure row, it is always
                    // framed and always shows the second manometer's details.
                    if ((reading.deviceType == DEVICETYPE.DC711 || reading.deviceType == DEVICETYPE.DC710) &&
                        (reading.bFGAManometer2Connected == true))
                    {
                        if (bSeparatorAddedAbove == false)
                        {
                            ldCurrentYCursorPosition += 5;
                            gfx.DrawLine(XPens.Black, new XPoint(ldLeftMargin, ldCurrentYCursorPosition), new XPoint(ldRightMargin, ldCurrentYCursorPosition));
                            ldCurrentYCursorPosition += 5;
                        }
                        ldHeight = lxfont.Height;
                        gfx.DrawString(reading.sFGAManometer2TypeAndSerialNumber ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.Center);
                        ldCurrentYCursorPosition += ldHeight;
                        ldHeight = lxfont.Height;
                        gfx.DrawString(reading.sFGAPressure2Title + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                        gfx.DrawString(ReadingHelper.GetFGAPressure2ReadingCurrentUnits(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                        ldCurrentYCursorPosition += ldHeight;
                        // Worked case for DC710 with pressure on row 0 and pressure2 on row 1. Row
                        // 0 draws a rule, its block and a rule, then sets the flag. Row 1 sees the
                        // flag and skips its upper rule, so the two blocks share one divider.
                        // After row 1's own closing rule, the flag stays true until a later
                        // ordinary row clears it.
                        if (App.SettingsData.iFGALayoutRowPressure2 != App.SettingsData.iFGALayoutItemCount - 1)
                        {
                            ldCurrentYCursorPosition += 5;
                            gfx.DrawLine(XPens.Black, new XPoint(ldLeftMargin, ldCurrentYCursorPosition), new XPoint(ldRightMargin, ldCurrentYCursorPosition));
                            ldCurrentYCursorPosition += 5;
                            bSeparatorAddedAbove = true;
                        }
                    }
                }
                //CO
                else if (liIndex == App.SettingsData.iFGALayoutRowCO)
                {
                    ldHeight = lxfont.Height;
                    gfx.DrawString(ReadingHelper.sCarbonMonoxideTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                    // The CO value's brush is chosen per reading by ReadingHelper, as are the
                    // ratio and temperature-difference brushes below. The remaining measurement
                    // values are drawn in black.
                    gfx.DrawString(ReadingHelper.GetCOReadingCurrentUnits(reading) ?? "", lxfont, ReadingHelper.GetPDFCOReadingTextColor(reading), new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                    ldCurrentYCursorPosition += ldHeight;
                }
                //CO2
                else if (liIndex == App.SettingsData.iFGALayoutRowCO2)
                {
                    ldHeight = lxfont.Height;
                    gfx.DrawString(ReadingHelper.sCarbonDioxideTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(ReadingHelper.GetCO2ReadingPercent(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                    ldCurrentYCursorPosition += ldHeight;
                }
                //Ratio
                else if (liIndex == App.SettingsData.iFGALayoutRowRatio)
                {
                    ldHeight = lxfont.Height;
                    gfx.DrawString(reading.sRatioCOAirFreeTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(ReadingHelper.GetRatioCOAirFree(reading) ?? "", lxfont, ReadingHelper.GetPDFRatioTextColor(reading), new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                    ldCurrentYCursorPosition += ldHeight;
                }
                //O2
                else if (liIndex == App.SettingsData.iFGALayoutRowO2)
                {
                    ldHeight = lxfont.Height;
                    gfx.DrawString(ReadingHelper.sOxygenTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(ReadingHelper.GetO2ReadingPercent(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                    ldCurrentYCursorPosition += ldHeight;
                }
                //XAir
                else if (liIndex == App.SettingsData.iFGALayoutRowXAir)
                {
                    ldHeight = lxfont.Height;
                    gfx.DrawString(ReadingHelper.sExcessAirTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(ReadingHelper.GetXAir(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                    ldCurrentYCursorPosition += ldHeight;
                }
                //Temp1
                else if (liIndex == App.SettingsData.iFGALayoutRowTemp1)
                {
                    ldHeight = lxfont.Height;
                    gfx.DrawString(reading.sTemperature1Title + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(ReadingHelper.GetTemperature1ReadingCurrentUnits(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                    ldCurrentYCursorPosition += ldHeight;
                }
                //Temp2
                else if (liIndex == App.SettingsData.iFGALayoutRowTemp2)
                {
                    ldHeight = lxfont.Height;
                    gfx.DrawString(reading.sTemperature2Title + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(ReadingHelper.GetTemperature2ReadingCurrentUnits(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                    ldCurrentYCursorPosition += ldHeight;
                }
                //TempDiff
                else if (liIndex == App.SettingsData.iFGALayoutRowTempDiff)
                {
                    ldHeight = lxfont.Height;
                    gfx.DrawString(ReadingHelper.sTemperatureDifferenceTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(ReadingHelper.GetTemperatureDifferenceReadingCurrentUnits(reading) ?? "", lxfont, ReadingHelper.GetPDFDiffTempTextColor(reading), new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                    ldCurrentYCursorPosition += ldHeight;
                }
                //Efficiency
                else if (liIndex == App.SettingsData.iFGALayoutRowEfficiency)
                {
                    ldHeight = lxfont.Height;
                    gfx.DrawString(reading.sEfficiencyTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                    // Efficiency is taken straight from the reading's stored string rather than
                    // produced by a ReadingHelper method.
                    gfx.DrawString(reading.sEfficiencyValue ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                    ldCurrentYCursorPosition += ldHeight;
                }
                //NO
                else if (liIndex == App.SettingsData.iFGALayoutRowNO)
                {
                    // NO, and NOx below, appear only for DC711 readings with bShowNOReading set.
                    // For DC710 these rows always stay empty.
                    if (reading.deviceType == DorviRen.Resources.Enums.DEVICETYPE.DC711 && reading.bShowNOReading)
                    {
                        ldHeight = lxfont.Height;
                        gfx.DrawString(ReadingHelper.sNitricOxideTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                        gfx.DrawString(ReadingHelper.GetNOReadingPPM(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                        ldCurrentYCursorPosition += ldHeight;
                    }
                }
                //NOx
                else if (liIndex == App.SettingsData.iFGALayoutRowNOx)
                {
                    if (reading.deviceType == DorviRen.Resources.Enums.DEVICETYPE.DC711 && reading.bShowNOReading)
                    {
                        ldHeight = lxfont.Height;
                        gfx.DrawString(ReadingHelper.sNitrogenOxideTitle + ":", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterLeft);
                        gfx.DrawString(ReadingHelper.GetNOxReadingPPM(reading) ?? "", lxfont, XBrushes.Black, new XRect(ldLeftMargin, ldCurrentYCursorPosition, ldWidth, ldHeight), XStringFormats.CenterRight);
                        ldCurrentYCursorPosition += ldHeight;
                    }
                }

                // For DC710, any row other than the two pressure rows and the NO and NOx rows
                // clears the flag, so a pressure block placed after an ordinary row gets its own
                // upper rule again. NO and NOx draw nothing on DC710, so leaving the flag
                // untouched there keeps an empty row between two pressure blocks from causing a
                // doubled divider. For DC711 the flag is not cleared inside the loop.
                if (liIndex != App.SettingsData.iFGALayoutRowPressure &&
                    liIndex != App.SettingsData.iFGALayoutRowPressure2 &&
                    reading.deviceType == DEVICETYPE.DC710 &&
                    liIndex != App.SettingsData.iFGALayoutRowNO &&
                    liIndex != App.SettingsData.iFGALayoutRowNOx)
                {
                    bSeparatorAddedAbove = false;
                }
            }
            // The report is closed by a final rule 10 points below the last row, and the returned
            // cursor sits 5 points under that rule.
            ldCurrentYCursorPosition += 10;
            gfx.DrawLine(XPens.Black, new XPoint(ldLeftMargin, ldCurrentYCursorPosition), new XPoint(ldRightMargin, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 5;
            return ldCurrentYCursorPosition;
        }
        /// <summary>
        /// Called to add a FGA report CSV to a string builder
        /// </summary>
        /// <param name="reading">The reading</param>
        /// <param name="asbOutput">The string builder</param>
        public static void AddDC710OrDC711FGAReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            // The CSV writer mirrors the PDF layout line for line: label,value pairs replace the
            // left/right text and blank lines replace the rules. The same static flag is reset
            // here for the same reason as in the PDF method.
            bSeparatorAddedAbove = false;
            // A null value concatenates as an empty string, so a missing serial number gives a
            // line with the title, a comma and nothing after it.
            asbOutput.AppendLine(DorviRen.Helpers.ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);
            asbOutput.AppendLine(ReadingHelper.sLastCalibrationDateTitle + "," + ReadingHelper.GetLastCalibrationDate(reading));
            // The CSV carries no colour, so the due date is written as plain text here.
            asbOutput.AppendLine(ReadingHelper.sCalibrationDueDateTitle + "," + ReadingHelper.GetNextCalibrationDate(reading));
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            // These blank lines stand where the PDF draws its two rules around the report title.
            asbOutput.AppendLine("");
            asbOutput.AppendLine(DorviRen.Helpers.ReadingHelper.sFGAReportTitle ?? "");
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sFuelTypeTitle + "," + reading.sFuelType);
            // This is the same row-index walk as the PDF version. Any change to row selection or
            // ordering there needs the matching change here so both outputs list the same rows.
            for (int liIndex = 0; liIndex < App.SettingsData.iFGALayoutItemCount; liIndex++)
            {
                //Stack Pressure
                if (liIndex == App.SettingsData.iFGALayoutRowPressure)
                {
                    // The visibility rule matches the PDF pressure row: always for DC711, and for
                    // DC710 only with the first manometer connected.
                    if (reading.deviceType == DEVICETYPE.DC711 || (reading.deviceType == DEVICETYPE.DC710 && reading.bFGAManometerConnected == true))
                    {
                        if (reading.deviceType == DorviRen.Resources.Enums.DEVICETYPE.DC710)
                        {
                            // A blank line stands in for the upper rule and is skipped when the
                            // previous block already ended with one.
                            if (bSeparatorAddedAbove == false)
                            {
                                asbOutput.AppendLine("");
                            }
                            // The manometer's type and serial number get a line of their own,
                            // without a comma, as in the centred PDF text.
                            asbOutput.AppendLine(reading.sFGAManometerTypeAndSerialNumber ?? "");
                        }
                        asbOutput.AppendLine(reading.sFGAPressureTitle + "," + ReadingHelper.GetFGAPressureReadingCurrentUnits(reading));
                        if (reading.deviceType == DorviRen.Resources.Enums.DEVICETYPE.DC710)
                        {
                            // The closing blank line and the flag are omitted when pressure is the
                            // last layout row, because the method ends with its own blank line.
                            if (App.SettingsData.iFGALayoutRowPressure != App.SettingsData.iFGALayoutItemCount - 1)
                            {
                                asbOutput.AppendLine("");
                                bSeparatorAddedAbove = true;
                            }
                        }
                    }
                }
                // Stack Pressure2
                else if (liIndex == App.SettingsData.iFGALayoutRowPressure2)
                {
                    // The second pressure block is written for either device type, only with
                    // bFGAManometer2Connected, and always preceded by the second manometer's type
                    // and serial number line.
                    if ((reading.deviceType == DEVICETYPE.DC711 || reading.deviceType == DEVICETYPE.DC710) &&
                        (reading.bFGAManometer2Connected == true))
                    {
                        // The upper blank line is dropped when the first pressure block directly
                        // above already supplied one.
                        if (bSeparatorAddedAbove == false)
                        {
                            asbOutput.AppendLine("");
                        }
                        asbOutput.AppendLine(reading.sFGAManometer2TypeAndSerialNumber ?? "");
                        asbOutput.AppendLine(reading.sFGAPressure2Title + "," + ReadingHelper.GetFGAPressure2ReadingCurrentUnits(reading));
                        // As in the PDF, the closing blank line is dropped on the last layout row.
                        if (App.SettingsData.iFGALayoutRowPressure2 != App.SettingsData.iFGALayoutItemCount - 1)
                        {
                            asbOutput.AppendLine("");
                            bSeparatorAddedAbove = true;
                        }
                    }
                }
                //CO
                else if (liIndex == App.SettingsData.iFGALayoutRowCO)
                {
                    asbOutput.AppendLine(ReadingHelper.sCarbonMonoxideTitle + "," + ReadingHelper.GetCOReadingCurrentUnits(reading));
                }
                //CO2
                else if (liIndex == App.SettingsData.iFGALayoutRowCO2)
                {
                    asbOutput.AppendLine(ReadingHelper.sCarbonDioxideTitle + "," + ReadingHelper.GetCO2ReadingPercent(reading));
                }
                //Ratio
                else if (liIndex == App.SettingsData.iFGALayoutRowRatio)
                {
                    asbOutput.AppendLine(reading.sRatioCOAirFreeTitle + "," + ReadingHelper.GetRatioCOAirFree(reading));
                }
                //O2
                else if (liIndex == App.SettingsData.iFGALayoutRowO2)
                {
                    asbOutput.AppendLine(ReadingHelper.sOxygenTitle + "," + ReadingHelper.GetO2ReadingPercent(reading));
                }
                //XAir
                else if (liIndex == App.SettingsData.iFGALayoutRowXAir)
                {
                    asbOutput.AppendLine(ReadingHelper.sExcessAirTitle + "," + ReadingHelper.GetXAir(reading));
                }
                //Temp1
                else if (liIndex == App.SettingsData.iFGALayoutRowTemp1)
                {
                    asbOutput.AppendLine(reading.sTemperature1Title + "," + ReadingHelper.GetTemperature1ReadingCurrentUnits(reading));
                }
                //Temp2
                else if (liIndex == App.SettingsData.iFGALayoutRowTemp2)
                {
                    asbOutput.AppendLine(reading.sTemperature2Title + "," + ReadingHelper.GetTemperature2ReadingCurrentUnits(reading));
                }
                //TempDiff
                else if (liIndex == App.SettingsData.iFGALayoutRowTempDiff)
                {
                    asbOutput.AppendLine(ReadingHelper.sTemperatureDifferenceTitle + "," + ReadingHelper.GetTemperatureDifferenceReadingCurrentUnits(reading));
                }
                //Efficiency
                else if (liIndex == App.SettingsData.iFGALayoutRowEfficiency)
                {
                    // Efficiency is written from the stored string as it is.
                    asbOutput.AppendLine(reading.sEfficiencyTitle + "," + reading.sEfficiencyValue);
                }
                //NO
                else if (liIndex == App.SettingsData.iFGALayoutRowNO)
                {
                    // NO and NOx lines are written only for DC711 with bShowNOReading set.
                    if (reading.deviceType == DorviRen.Resources.Enums.DEVICETYPE.DC711 && reading.bShowNOReading)
                    {
                        asbOutput.AppendLine(ReadingHelper.sNitricOxideTitle + "," + ReadingHelper.GetNOReadingPPM(reading));
                    }
                }
                //NOx
                else if (liIndex == App.SettingsData.iFGALayoutRowNOx)
                {
                    if (reading.deviceType == DorviRen.Resources.Enums.DEVICETYPE.DC711 && reading.bShowNOReading)
                    {
                        asbOutput.AppendLine(ReadingHelper.sNitrogenOxideTitle + "," + ReadingHelper.GetNOxReadingPPM(reading));
                    }
                }

                // Flag clearing follows exactly the PDF rule, so blank-line separators fall where
                // the PDF draws rules.
                if (liIndex != App.SettingsData.iFGALayoutRowPressure &&
                    liIndex != App.SettingsData.iFGALayoutRowPressure2 &&
                    reading.deviceType == DEVICETYPE.DC710 &&
                    liIndex != App.SettingsData.iFGALayoutRowNO &&
                    liIndex != App.SettingsData.iFGALayoutRowNOx)
                {
                    bSeparatorAddedAbove = false;
                }
            }
            // A trailing blank line ends the report section, matching the closing rule of the PDF
            // version.
            asbOutput.AppendLine("");
        }
    }
}
