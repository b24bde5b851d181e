/*
 * Draws a mini flue gas analyser report onto a PdfSharp page, and builds the matching ambient CO
 * report as HTML, as fixed-width printer text and as CSV. Every output reads the same view-model
 * string fields (titles, values, GPS and app location), so each format lists the same header rows
 * in the same order. The PDF drawing moves a running Y cursor down the page and follows the row
 * order in App.SettingsData. While the FGA rows are drawn, the bSeparatorAddedAbove field is
 * carried from one row to the next so pressure blocks don't get two rules in a row. The printer
 * text raises bFormatTempForPrinter only while its string is built. Warning 612, which flags use
 * of members marked Obsolete, is turned off for the rest of the file.
 */
#pragma warning disable 612

using System;
using System.Collections.Generic;
using DorviRen.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Text;
using System.Runtime.CompilerServices;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Extensions;
using DorviRen.Resources.Enums;
using OxyPlot.Xamarin.Forms;
using DorviRen.Interfaces;
using Stream = System.IO.Stream;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        #region CreatePDF Methods

        /// <summary>
        /// Draws a Mini FGA PDF: the device header, the sample details, the readings in the configured
        /// layout order and the location footer.
        /// 
        /// PDF units are 1/72 of an inch
        /// </summary>
        /// <param name="gfx">The graphics to draw on</param>
        /// <param name="page">The page being drawn</param>
        public void CreateDC710OrDC711MiniFGAReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // This field outlives a single call, so it is cleared here. Otherwise a value left
            // from the last report could stop the rule above the first pressure block.
            bSeparatorAddedAbove = false;

            XFont font = null;
            // The font family comes from the platform ISystemHelper service, and every XFont below
            // is built from it, so the PDF matches the device's default font.
            string sCurrentSystemFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            #region Variable Assignments

            #region 10 Item Text Sizes
            // DC710 reports use 19 pt for normal, bold and underlined text. The DC711 branch below
            // swaps all three for 18 pt.
            font = new XFont(sCurrentSystemFont, 19, XFontStyle.Regular);

            XFont bold = new XFont(sCurrentSystemFont, 19, XFontStyle.Bold);

            XFont underline = new XFont(sCurrentSystemFont, 19, XFontStyle.Underline);

            // Each of the three fonts is replaced on a DC711, so later drawing calls don't need to
            // check the device.
            if (deviceType == DorviRen.Resources.Enums.DEVICETYPE.DC711)
            {
                // 1 Column
                font = new XFont(sCurrentSystemFont, 18, XFontStyle.Regular);

                bold = new XFont(sCurrentSystemFont, 18, XFontStyle.Bold);

                underline = new XFont(sCurrentSystemFont, 18, XFontStyle.Underline);
            }
            #endregion

            // The title font is used only for the device-type heading at the top.
            XFont titleFont = new XFont(sCurrentSystemFont, 50, XFontStyle.Bold);

            // This is the cursor in PDF points from the top of the page. Each row is drawn at this
            // Y and then adds its own height, so the order of the steps below is the vertical
            // order on the page.
            double iYPosition = 0;
            double iYDifference = 0;

            double iXWidthPerCharacter = page.Width / 100;

            // A margin of 10% of the page width is left on each side. For a 595 pt wide page,
            // drawing starts at 59.5, ends at 535.5 and spans 476 pt.
            double iXPositionBegin = page.Width / 100 * 10;
            double iXPositionEnd = page.Width - (page.Width / 100 * 10);

            double iXLength = iXPositionEnd - iXPositionBegin;

            #endregion

            #region Reading
            #region Reading Title Section
            // Draw the string - the title is drawn in the larger title font
            iYDifference = titleFont.Height;
            // The heading is centred in a box one title-font line tall across the usable width. A
            // null device type draws as empty text but still uses the space.
            gfx.DrawString(sDeviceType ?? "", titleFont, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.Center);

            iYPosition += iYDifference;

            // Step down 
            iYPosition += 15;

            // Draw the lines
            gfx.DrawLine(XPens.Black, new XPoint(iXPositionBegin, iYPosition), new XPoint(iXPositionEnd, iYPosition));
            iYPosition += 5;
            #endregion

            #region Sample Data List

            // The job row is drawn only when sJobID differs from the empty string. A null sJobID
            // also passes this test and draws the label with an empty value.
            if (sJobID != "")
            {
                iYDifference = font.Height;
                // Each row draws its label and its value into the same rectangle, with the label
                // aligned left and the value aligned right. The pair ends up on one line at the
                // two margins.
                gfx.DrawString(sJobIDTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                iYPosition += iYDifference;
            }

            iYDifference = font.Height;
            gfx.DrawString(sReferenceIDTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
            iYPosition += iYDifference;

            iYDifference = font.Height;
            gfx.DrawString(sSerialNumberTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
            gfx.DrawString(sSerialNumber ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
            iYPosition += iYDifference;

            iYDifference = font.Height;
            gfx.DrawString(sLastCalibrationDateTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
            gfx.DrawString(sLastCalibrationDate ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
            iYPosition += iYDifference;

            iYDifference = font.Height;
            gfx.DrawString(sCalibrationDueDateTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
            // Only the value on this row uses the brush from GetPDFCalDueDateTextColor. The label
            // and the other header values are black.
            gfx.DrawString(sNextCalibrationDate ?? "", font, GetPDFCalDueDateTextColor, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
            iYPosition += iYDifference;

            iYDifference = font.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
            iYPosition += iYDifference;
            #endregion

            #region Primary Reading Data Section

            // Step down 
            iYPosition += 5;

            // Draw the lines
            gfx.DrawLine(XPens.Black, new XPoint(iXPositionBegin, iYPosition), new XPoint(iXPositionEnd, iYPosition));
            iYPosition += 15;
            #endregion
            #endregion

            #region FGA Readings
            // The report heading is centred, then a 14 pt gap and a rule follow, and 30 pt is left
            // before the fuel type row.
            iYDifference = font.Height;
            gfx.DrawString(sFGAReportTitle ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.Center);
            iYPosition += iYDifference;
            iYPosition += 14;

            // Draw the lines
            gfx.DrawLine(XPens.Black, new XPoint(iXPositionBegin, iYPosition), new XPoint(iXPositionEnd, iYPosition));
            iYPosition += 30;

            #region Fuel Type
            iYDifference = font.Height;
            gfx.DrawString(sFuelTypeTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
            gfx.DrawString(sFuelType ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
            iYPosition += iYDifference;
            #endregion

            // Each slot from 0 to iFGALayoutItemCount - 1 is checked against the configured row
            // index of each reading, in the order of the else-if chain. Only the first match is
            // drawn, so two settings that share a slot draw only the earlier one. A slot that
            // matches no setting draws nothing.
            for (int i = 0; i < App.SettingsData.iFGALayoutItemCount; i++)
            {
                // Pressure can be split by 2
                if (i == App.SettingsData.iFGALayoutRowPressure)
                {
                    // Pressure 1 is always shown on a DC711. On a DC710 it is shown only when the
                    // manometer is connected, and only a DC710 gets the manometer header and the
                    // rules around it.
                    if ((currentReading.deviceType == DEVICETYPE.DC711) ||
                        (currentReading.deviceType == DEVICETYPE.DC710 && bFGAManometerConnected))
                    {
                        // Reset the separator in case the 2nd pressure is before the first
                        if (currentReading.deviceType == DEVICETYPE.DC710)
                        {
                            // On a DC710 a rule goes above the manometer block, unless the
                            // pressure 2 block drew one just below itself in the slot before. This
                            // keeps two adjacent pressure blocks from having two rules between
                            // them.
                            if (bSeparatorAddedAbove == false)
                            {
                                iYPosition += 10;
                                gfx.DrawLine(XPens.Black, new XPoint(iXPositionBegin, iYPosition), new XPoint(iXPositionEnd, iYPosition));
                                iYPosition += 10;
                            }

                            iYDifference = font.Height;
                            // The manometer type and serial number form a centred header line
                            // above the pressure value.
                            gfx.DrawString(currentReading.sFGAManometerTypeAndSerialNumber ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.Center);
                            iYPosition += iYDifference;
                        }

                        iYDifference = font.Height;
                        gfx.DrawString(sFGAPressureTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                        gfx.DrawString(sFGAPressureReadingCurrentUnits ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                        iYPosition += iYDifference;

                        // Separate our value with a separator if it is between the two
                        if (currentReading.deviceType == DEVICETYPE.DC710)
                        {
                            // A rule goes below the block only when pressure is not in the last
                            // layout slot. With 12 slots and pressure in slot 11 none is drawn,
                            // because the 30 pt gap and the footer rule follow straight after.
                            if (App.SettingsData.iFGALayoutRowPressure < App.SettingsData.iFGALayoutItemCount - 1)
                            {
                                iYPosition += 10;
                                gfx.DrawLine(XPens.Black, new XPoint(iXPositionBegin, iYPosition), new XPoint(iXPositionEnd, iYPosition));
                                iYPosition += 10;

                                // The next slot reads this flag. If that slot is the other
                                // pressure block, it skips its top rule. Any other DC710 row
                                // clears the flag again at the end of its iteration.
                                bSeparatorAddedAbove = true;
                            }
                        }
                    }
                }
                else if (i == App.SettingsData.iFGALayoutRowPressure2)
                {
                    // Pressure 2 needs the second manometer to be connected on both device types.
                    // This block then always gets its header and rules, whatever the device.
                    if ((currentReading.deviceType == DEVICETYPE.DC711 || currentReading.deviceType == DEVICETYPE.DC710) &&
                        bFGAManometer2Connected)
                    {
                        // This follows the same rule as pressure 1. The top rule is left out when
                        // a pressure block in the slot before already drew one below itself.
                        if (bSeparatorAddedAbove == false)
                        {
                            iYPosition += 10;
                            gfx.DrawLine(XPens.Black, new XPoint(iXPositionBegin, iYPosition), new XPoint(iXPositionEnd, iYPosition));
                            iYPosition += 10;
                        }

                        iYDifference = font.Height;
                        gfx.DrawString(currentReading.sFGAManometer2TypeAndSerialNumber ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.Center);
                        iYPosition += iYDifference;

                        iYDifference = font.Height;
                        gfx.DrawString(sFGAPressure2Title + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                        gfx.DrawString(sFGAPressure2ReadingCurrentUnits ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                        iYPosition += iYDifference;

                        // Separate our value with a separator if it is between the two
                        if (App.SettingsData.iFGALayoutRowPressure2 < App.SettingsData.iFGALayoutItemCount - 1)
                        {
                            iYPosition += 10;
                            gfx.DrawLine(XPens.Black, new XPoint(iXPositionBegin, iYPosition), new XPoint(iXPositionEnd, iYPosition));
                            iYPosition += 10;

                            // Setting the flag stops a following pressure 1 block on a DC710 from
                            // drawing another rule. On a DC711 pressure 1 never reads the flag.
                            bSeparatorAddedAbove = true;
                        }
                    }
                }
                else if (i == App.SettingsData.iFGALayoutRowCO)
                {
                    iYDifference = font.Height;
                    gfx.DrawString(sCarbonMonoxideTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                    // The CO value is drawn with the brush from GetPDFCOReadingTextColor, so its
                    // colour can differ from the black label.
                    gfx.DrawString(sCOReadingCurrentUnits ?? "", font, GetPDFCOReadingTextColor, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                    iYPosition += iYDifference;
                }
                else if (i == App.SettingsData.iFGALayoutRowCO2)
                {
                    iYDifference = font.Height;
                    gfx.DrawString(sCarbonDioxideTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                    gfx.DrawString(sCO2ReadingPercent ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                    iYPosition += iYDifference;
                }
                else if (i == App.SettingsData.iFGALayoutRowRatio)
                {
                    iYDifference = font.Height;
                    gfx.DrawString(sRatio_COAirFreeLabel + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                    // The CO/air-free ratio value takes its colour from GetPDFRatioTextColor,
                    // which works like the CO row.
                    gfx.DrawString(sRatio_COAirFree ?? "", font, GetPDFRatioTextColor, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                    iYPosition += iYDifference;
                }
                else if (i == App.SettingsData.iFGALayoutRowO2)
                {
                    iYDifference = font.Height;
                    gfx.DrawString(sOxygenTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                    gfx.DrawString(sO2ReadingPercent ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                    iYPosition += iYDifference;
                }
                else if (i == App.SettingsData.iFGALayoutRowXAir)
                {
                    iYDifference = font.Height;
                    gfx.DrawString(sExcessAirTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                    gfx.DrawString(sXAir ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                    iYPosition += iYDifference;
                }
                else if (i == App.SettingsData.iFGALayoutRowTemp1)
                {
                    iYDifference = font.Height;
                    gfx.DrawString(sTemperature1Title + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                    gfx.DrawString(sTemperature1ReadingCurrentUnits ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                    iYPosition += iYDifference;
                }
                else if (i == App.SettingsData.iFGALayoutRowTemp2)
                {
                    iYDifference = font.Height;
                    gfx.DrawString(sTemperature2Title + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                    gfx.DrawString(sTemperature2ReadingCurrentUnits ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                    iYPosition += iYDifference;
                }
                else if (i == App.SettingsData.iFGALayoutRowTempDiff)
                {
                    iYDifference = font.Height;
                    gfx.DrawString(sTemperatureDifferenceTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                    // The temperature-difference value is the only temperature row with its own
                    // brush, from GetPDFDiffTempTextColor.
                    gfx.DrawString(sTemperatureDifferenceReadingCurrentUnits ?? "", font, GetPDFDiffTempTextColor, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                    iYPosition += iYDifference;
                }
                else if (i == App.SettingsData.iFGALayoutRowEfficiency)
                {
                    iYDifference = font.Height;
                    gfx.DrawString(sEfficiencyLabel + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                    gfx.DrawString(sEfficiencyValue ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                    iYPosition += iYDifference;
                }
                else if (i == App.SettingsData.iFGALayoutRowNO)
                {
                    // Nitric oxide appears only on a DC711 whose reading has bShowNOReading set.
                    // Otherwise the slot is skipped and the cursor doesn't move, so no blank gap
                    // is left.
                    if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.bShowNOReading)
                    {
                        iYDifference = font.Height;
                        gfx.DrawString(sNitricOxideTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                        gfx.DrawString(sNOReadingPPM ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                        iYPosition += iYDifference;
                    }
                }
                else if (i == App.SettingsData.iFGALayoutRowNOx)
                {
                    // NOx uses the same flag as NO, so the two rows always appear or disappear
                    // together. Neither slot clears bSeparatorAddedAbove, so a flag set by a
                    // pressure block carries across them.
                    if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.bShowNOReading)
                    {
                        iYDifference = font.Height;
                        gfx.DrawString(sNitrogenOxideTitle + ":", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterLeft);
                        gfx.DrawString(sNOxReadingPPM ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.CenterRight);
                        iYPosition += iYDifference;
                    }
                }

                // Reset the separator after any other row on a DC710
                if (i != App.SettingsData.iFGALayoutRowPressure)
                    if (i != App.SettingsData.iFGALayoutRowPressure2)
                        if (currentReading.deviceType == DEVICETYPE.DC710)
                            if (i != App.SettingsData.iFGALayoutRowNO)
                                if (i != App.SettingsData.iFGALayoutRowNOx)
                                    bSeparatorAddedAbove = false;
            }
            #endregion

            #region FGA Footer
            // A 30 pt gap follows the last FGA row, whichever slot it was in, and then the footer
            // rule.
            iYPosition += 30;

            // Draw the lines
            gfx.DrawLine(XPens.Black, new XPoint(iXPositionBegin, iYPosition), new XPoint(iXPositionEnd, iYPosition));
            iYPosition += 5;

            // The GPS location line is drawn only when it isn't the empty string. The accuracy
            // line and the app location line below are always drawn.
            if (sGPSLocation != "")
            {
                iYDifference = font.Height;
                gfx.DrawString(sGPSLocation ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.Center);
                iYPosition += iYDifference;
            }

            iYDifference = font.Height;
            gfx.DrawString(sGPSAccuracy ?? "", font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.Center);
            iYPosition += iYDifference;

            iYDifference = font.Height;
            // The app location line joins its title and the value with ": " into one centred
            // string, rather than splitting them left and right like the header rows.
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, font, XBrushes.Black, new XRect(iXPositionBegin, iYPosition, iXLength, iYDifference), XStringFormats.Center);
            iYPosition += iYDifference;
            #endregion

            #region Bottom Footer
            // The last rule closes the report. The final cursor value is not returned, so this
            // method doesn't tell callers how much of the page it used.
            iYPosition += 5;

            // Draw the lines
            gfx.DrawLine(XPens.Black, new XPoint(iXPositionBegin, iYPosition), new XPoint(iXPositionEnd, iYPosition));
            iYPosition += 5;
            #endregion
        }
        #endregion

        #region OTHER REPORTS

        #region Ambient CO Mini Custom By Sensor
        /// <summary>
        /// Will return either DC711 or DC710 mini report code.  Trying to not duplicate code that me as well just do the same conversions in two places.
        /// </summary>
        /// <returns>The report as HTML</returns>
        public string GetDC710OrDC711MiniAmbientCOReadingReportInHtml()
        {
            // The HTML is built by string concatenation. Each header row is a div holding the
            // label, followed by the value in a span floated right, which matches the left and
            // right layout of the PDF rows.
            string htmlBuilder =
                "<div style=\"width: 100%\">\n" +
                    "<h1><center>" + sDeviceType + "</center></h1>\n" +
                    "<hr>\n";

            // As in the PDF, the job row depends on sJobID not being the empty string.
            if (sJobID != "")
            {
                htmlBuilder += "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }

            // The calibration due date and the minimum, maximum and average CO values get an
            // inline CSS colour from their GetHtml getters. Unlike in the PDF, the GPS location
            // line is always written, even when it is empty.
            htmlBuilder +=
                    "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n" +
                    "<div>" + sSerialNumberTitle + ":<span style=\"float:right\">" + sSerialNumber + "</span></div>\n" +
                    "<div>" + sLastCalibrationDateTitle + ":<span style=\"float:right\">" + sLastCalibrationDate + "</span></div>\n" +
                    "<div>" + sCalibrationDueDateTitle + ":<span style=\"float:right; color:" + GetHtmlCalDueDateTextColor + "\">" + sNextCalibrationDate + "</span></div>\n" +
                    "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n" +
                    "<hr>\n" +
                    "<p><center><b>" + sAmbientCOReportTitle + "</b></center></p>\n" +
                    "<hr>\n" +
                    "<div>" + sMinCOLevelTitle + ":<span style=\"float:right; color:" + GetHtmlMinCOReadingTextColor + "\">" + sMinCOReadingPPM + "</span></div>\n" +
                    "<div>" + sMaxCOLevelTitle + ":<span style=\"float:right; color:" + GetHtmlMaxCOReadingTextColor + "\">" + sMaxCOReadingPPM + "</span></div>\n" +
                    "<div>" + sAverageCOLevelTitle + ":<span style=\"float:right; color:" + GetHtmlAverageCOReadingTextColor + "\">" + sAverageCOReadingPPM + "</span></div>\n" +
                    "<div>" + sTotalTimeTitle + ":<span style=\"float:right\">" + sAmbientCOTestTotalTimeMinSecs + "</span></div>\n" +
                    "<hr>\n" +
                    "<div><center>" + sGPSLocation + "</center></div>\n" +
                    "<div><center>" + sGPSAccuracy + "</center></div>\n" +
                    "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +
                "<hr>\n";

            // The page is returned as one string that starts with an opening div. The closing tag
            // of that div is not added here.
            return htmlBuilder;
        }
        /// <summary>
        /// Will return either DC711 or DC710 mini report code.  Trying to not duplicate code that me as well just do the same conversions in two places.
        /// </summary>
        /// <returns>The report as text for the printer</returns>
        public string GetDC710OrDC711MiniAmbientCOReadingReportForBLEPrinter()
        {
            // The flag stays true only while the string below is built and is cleared just before
            // the return. Any property read during the build that checks it sees true.
            bFormatTempForPrinter = true;

            // The rules of dashes match the 32-character width passed to ReturnCenteredString, so
            // the centred lines and the rules line up on the printer.
            string htmlBuilder =
                ReturnCenteredString(32, sDeviceType) + "\n" +
                "--------------------------------\n";

            if (sJobID != "")
            {
                htmlBuilder += sJobIDTitle + ": " + sJobID + "\n";
            }

            // The dates go on a separate line below their label, while shorter values share the
            // label's line after ": ". Here the GPS and app location lines use
            // sGPSLocationForPrinter and sReportProducedWithAppLocation in place of the fields
            // used by the HTML and PDF.
            htmlBuilder +=
                    sReferenceIDTitle + ": " + sReferenceID + "\n" +
                    sSerialNumberTitle + ": " + sSerialNumber + "\n" +
                    sLastCalibrationDateTitle + ":\n" + sLastCalibrationDate + "\n" +
                    sCalibrationDueDateTitle + ":\n" + sNextCalibrationDate + "\n" +
                    sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n" +
                    "--------------------------------\n" +
                    ReturnCenteredString(32, sAmbientCOReportTitle) + "\n" +
                    "--------------------------------\n" +
                    sMinCOLevelTitle + ": " + sMinCOReadingPPM + "\n" +
                    sMaxCOLevelTitle + ": " + sMaxCOReadingPPM + "\n" +
                    sAverageCOLevelTitle + ": " + sAverageCOReadingPPM + "\n" +
                    sTotalTimeTitle + ": " + sAmbientCOTestTotalTimeMinSecs + "\n" +
                    "--------------------------------\n" +
                    ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
                    ReturnCenteredString(32, sGPSAccuracy) + "\n" +
                    ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
                "--------------------------------\n\n\n";

            // The flag is lowered before returning, so later reads of the value fields see it
            // false again.
            bFormatTempForPrinter = false;

            // The text ends with three line breaks after the last rule.
            return htmlBuilder;
        }
        /// <summary>
        /// A CSV Report for sending to others.
        /// </summary>
        /// <param name="asbOutput">The builder the report is appended to</param>
        public void CreateDC710OrDC711MiniAmbientCOReportCSV(StringBuilder asbOutput)
        {
            // Each data row is written as "label,value", one per line. The device type line and
            // the section title line are single cells.
            asbOutput.AppendLine(sDeviceType);
            // Empty lines separate the header, the sample details, the ambient CO section and the
            // location lines.
            asbOutput.AppendLine("");

            // The job row follows the same empty-string check as the HTML and PDF versions.
            if (sJobID != "")
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);

            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sLastCalibrationDateTitle + "," + sLastCalibrationDate);
            asbOutput.AppendLine(sCalibrationDueDateTitle + "," + sNextCalibrationDate);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);

            asbOutput.AppendLine("");
            // The ambient CO section title sits alone between two blank lines, ahead of the
            // minimum, maximum, average and total-time rows.
            asbOutput.AppendLine(sAmbientCOReportTitle);
            asbOutput.AppendLine("");

            asbOutput.AppendLine(sMinCOLevelTitle + "," + sMinCOReadingPPM);
            asbOutput.AppendLine(sMaxCOLevelTitle + "," + sMaxCOReadingPPM);
            asbOutput.AppendLine(sAverageCOLevelTitle + "," + sAverageCOReadingPPM);
            asbOutput.AppendLine(sTotalTimeTitle + "," + sAmbientCOTestTotalTimeMinSecs);
            asbOutput.AppendLine("");
            // The GPS location and accuracy are each written on their own as single cells, with no
            // title and no emptiness check.
            asbOutput.AppendLine(sGPSLocation);
            asbOutput.AppendLine(sGPSAccuracy);

            // The app location row uses a comma in place of the ": " used by the other formats, so
            // its title and value fall into two columns.
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }
        #endregion

        #endregion
    }
}
