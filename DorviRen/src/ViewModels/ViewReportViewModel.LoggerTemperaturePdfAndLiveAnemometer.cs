/*
 * Builds four report outputs from the same view-model state: a paged PDF for a logger temperature
 * reading, and HTML, receipt-printer text and CSV for a live anemometer reading. Each output
 * writes the same header fields (device type, optional job ID, reference, serial number, time
 * taken), then a title, then one entry per item in currentReading.subReadings, then a location
 * footer. Per-row values come from the GetSubReading… helpers. The PDF path moves a running
 * vertical offset down the page and hands gfx, document and that offset by ref to
 * CheckIfNewPageNeeded. The printer path sets bFormatTempForPrinter to true only while it builds
 * its text.
 */
using System;
using DorviRen.Models;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using DorviRen.Interfaces;
using Xamarin.Forms;
using System.Text;
using Xamarin.Essentials;
using DorviRen.Resources.Enums;
using DorviRen.Helpers;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Draws onto the page behind gfx from the top down, using dMargin as the y position of the
        /// next item, and adds each block's height after drawing it. All text sits in a band from
        /// 10% to 90% of the page width. document and gfx are passed by ref so that
        /// CheckIfNewPageNeeded can replace them, and later drawing then uses whatever it leaves
        /// behind.
        /// </summary>
        public void CreateSP341OrSP323MiniLoggerTemperatureReportPDF(ref PdfDocument document, ref XGraphics gfx, PdfPage page)
        {
            string systemHelperDefaultSystemFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

            // The names do not match the sizes: gfxFont16 is 12 point, gfxFont18 is 14, gfxFont24
            // is 20 and gfxFont64Bold is 50. Row heights come from each font's Height.
            XFont gfxFont16 = new XFont(systemHelperDefaultSystemFont, 12f);
            XFont gfxFont16Bold = new XFont(systemHelperDefaultSystemFont, 12f, XFontStyle.Bold);
            XFont gfxFont18 = new XFont(systemHelperDefaultSystemFont, 14f);
            XFont gfxFont24 = new XFont(systemHelperDefaultSystemFont, 20f);
            XFont gfxFont24Bold = new XFont(systemHelperDefaultSystemFont, 20f, XFontStyle.Bold);
            XFont gfxFont24Italic = new XFont(systemHelperDefaultSystemFont, 20f, XFontStyle.Italic);
            XFont gfxFont64Bold = new XFont(systemHelperDefaultSystemFont, 50f, XFontStyle.Bold);
            // Starts at 0 rather than at dTopMargin, so the first page's device-type heading sits
            // against the top edge. dTopMargin and dBottomMargin only bound the page-break checks.
            double dMargin = 0;
            // For a page 800 high, the break bounds come out at 24 (3%) and 776 (97%).
            double dTopMargin = ((double)page.Height / 100) * 3;
            double dBottomMargin = page.Height - (((double)page.Height / 100) * 3);
            double HalfColumnWidthLeftMargin = ((double)page.Width / 100) * 10;
            double HalfColumnWidthRightMargin = (double)page.Width - ((double)page.Width / 100) * 10;
            // Despite the name, this is the band width rather than a position. For a page 600 wide
            // the band starts at 60 and ends at 540, so it is 480 wide and every rect below is
            // (60, y, 480, h).
            double CenterColumnLeftMargin = HalfColumnWidthRightMargin - HalfColumnWidthLeftMargin;
            double dWidth = 0;
            double dHeight = 0;
            double dotHalfColumn = 0;

            //Device type

            dHeight = gfxFont64Bold.Height;
            gfx.DrawString(sDeviceType ?? "", gfxFont64Bold, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.Center);
            dMargin = dMargin + dHeight;

            //Top Header Labels

            dMargin = dMargin + 15;
            gfx.DrawLine(XPens.Black, new XPoint(HalfColumnWidthLeftMargin, dMargin), new XPoint(HalfColumnWidthRightMargin, dMargin));
            dMargin = dMargin + 5;
            // The job row is left out only for an exact empty string. A null sJobID passes the
            // test and draws the title with a blank value.
            if (sJobID != "")
            {
                dHeight = gfxFont24.Height;
                // The title and the value share one rect, one aligned left and one aligned right,
                // so they appear on a single line with the gap between them.
                gfx.DrawString(sJobIDTitle + ":", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterRight);
                dMargin = dMargin + dHeight;
            }
            dHeight = gfxFont24.Height;
            gfx.DrawString(sReferenceIDTitle + ":", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterRight);
            dMargin = dMargin + dHeight;
            dHeight = gfxFont24.Height;
            gfx.DrawString(sSerialNumberTitle + ":", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sSerialNumber ?? "", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterRight);
            dMargin = dMargin + dHeight;
            dHeight = gfxFont24.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterRight);
            dMargin = dMargin + dHeight;
            dMargin = dMargin + 5;
            gfx.DrawLine(XPens.Black, new XPoint(HalfColumnWidthLeftMargin, dMargin), new XPoint(HalfColumnWidthRightMargin, dMargin));
            dMargin = dMargin + 15;

            //Report title

            dHeight = gfxFont24.Height;
            gfx.DrawString(sLoggerTemperatureReportTitle ?? "", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.Center);
            dMargin = dMargin + dHeight;
            dMargin = dMargin + 15;
            gfx.DrawLine(XPens.Black, new XPoint(HalfColumnWidthLeftMargin, dMargin), new XPoint(HalfColumnWidthRightMargin, dMargin));

            //Min/Max/Avg temp readings

            dMargin = dMargin + 15;
            dHeight = gfxFont18.Height;
            // The label carries the time of the minimum reading in brackets. A null part
            // concatenates as empty, so the brackets still print.
            gfx.DrawString(sLoggerMinTemperatureReadingTitle + " (" + sDateTimeLoggerMinReadingTaken + "):", gfxFont18, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerMinTemperatureReadingCurrentUnits ?? "", gfxFont18, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterRight);
            dMargin = dMargin + dHeight;
            dHeight = gfxFont18.Height;
            gfx.DrawString(sLoggerMaxTemperatureReadingTitle + " (" + sDateTimeLoggerMaxReadingTaken + "):", gfxFont18, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerMaxTemperatureReadingCurrentUnits ?? "", gfxFont18, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterRight);
            dMargin = dMargin + dHeight;
            dHeight = gfxFont18.Height;
            // For the average row the bracket holds sLoggerAverageCount instead of a time.
            gfx.DrawString(sLoggerAverageTemperatureReadingTitle + " (" + sLoggerAverageCount + "):", gfxFont18, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerAverageTemperatureReadingCurrentUnits ?? "", gfxFont18, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.CenterRight);
            dMargin = dMargin + dHeight;
            dMargin = dMargin + 15;
            gfx.DrawLine(XPens.Black, new XPoint(HalfColumnWidthLeftMargin, dMargin), new XPoint(HalfColumnWidthRightMargin, dMargin));

            //Temperature readings data

            dMargin = dMargin + 30;
            // Splits the band into two equal columns, time on the left and temperature on the
            // right. With a 480-wide band each column is 240, and the second starts at 60 + 240 =
            // 300.
            dotHalfColumn = CenterColumnLeftMargin / 2;
            dWidth = HalfColumnWidthLeftMargin;
            dHeight = gfxFont16Bold.Height;
            // This repeats the assignment two lines above and has no further effect.
            dWidth = HalfColumnWidthLeftMargin;
            gfx.DrawString(sDateTimeTakenTitle ?? "", gfxFont16Bold, XBrushes.Black, new XRect(dWidth, dMargin, dotHalfColumn, dHeight), XStringFormats.Center);
            dWidth = HalfColumnWidthLeftMargin + dotHalfColumn;
            gfx.DrawString(sTemperatureWithUnitsTitle ?? "", gfxFont16Bold, XBrushes.Black, new XRect(dWidth, dMargin, dotHalfColumn, dHeight), XStringFormats.Center);
            dMargin = dMargin + dHeight;
            dHeight = gfxFont16.Height;
            // Draws one row per sub-reading with no cap on the count. The column headers are drawn
            // once, before the loop, and are not repeated when rows continue on a new page.
            foreach (SubReadingModel sr in currentReading.subReadings)
            {
                dWidth = HalfColumnWidthLeftMargin;
                gfx.DrawString(GetSubReadingDateTimeTaken(sr) ?? "", gfxFont16, XBrushes.Black, new XRect(dWidth, dMargin, dotHalfColumn, dHeight), XStringFormats.Center);
                dWidth = HalfColumnWidthLeftMargin + dotHalfColumn;
                gfx.DrawString(GetSubReadingTemperatureNoUnits(sr) ?? "", gfxFont16, XBrushes.Black, new XRect(dWidth, dMargin, dotHalfColumn, dHeight), XStringFormats.Center);
                dMargin = dMargin + dHeight;
                // Runs after each row has been drawn and dMargin advanced, passing one row height
                // as the space needed. Because gfx, document and dMargin are by ref, any page
                // change it makes carries into the next row.
                CheckIfNewPageNeeded(ref gfx, ref document, dHeight, dTopMargin, dBottomMargin, ref dMargin);
            }

            //GPS location & App location etc.

            dHeight = gfxFont24.Height;
            // Reserves room for the whole footer so it is not split across pages. The 35 plus the
            // two 5s cover the 30, 5, 5 and 5 gaps drawn below, plus three 20-point text rows.
            // With a font height of 23 that is 35 + 69 + 10 = 114.
            var dHeightNeeded = 35d + dHeight + dHeight + dHeight + 5 + 5;
            CheckIfNewPageNeeded(ref gfx, ref document, dHeightNeeded, dTopMargin, dBottomMargin, ref dMargin);
            dMargin = dMargin + 30;
            gfx.DrawLine(XPens.Black, new XPoint(HalfColumnWidthLeftMargin, dMargin), new XPoint(HalfColumnWidthRightMargin, dMargin));
            dMargin = dMargin + 5;
            // Only the GPS location line can be skipped, and only for an empty string. The
            // accuracy and app-location lines are always drawn, so the reserved height always
            // counts three rows.
            if (sGPSLocation != "")
            {
                dHeight = gfxFont24.Height;
                gfx.DrawString(sGPSLocation ?? "", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.Center);
                dMargin = dMargin + dHeight;
            }
            dHeight = gfxFont24.Height;
            gfx.DrawString(sGPSAccuracy ?? "", gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.Center);
            dMargin = dMargin + dHeight;
            dHeight = gfxFont24.Height;
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, gfxFont24, XBrushes.Black, new XRect(HalfColumnWidthLeftMargin, dMargin, CenterColumnLeftMargin, dHeight), XStringFormats.Center);
            dMargin = dMargin + dHeight;

            dMargin = dMargin + 5;
            gfx.DrawLine(XPens.Black, new XPoint(HalfColumnWidthLeftMargin, dMargin), new XPoint(HalfColumnWidthRightMargin, dMargin));
            dMargin = dMargin + 5;
        }

        /// <summary>
        /// Builds the HTML by string concatenation, inserting field values and titles as they are.
        /// The layout is a centred heading, float-right header values, a duct table, a sub-reading
        /// table and a centred footer.
        /// </summary>
        public string GetSP555OrSP565MiniLiveAnemometerReadingReportInHtml()
        {
            var sReport = "<div style=\"width: 100%\">\n" +
            "<h1><center>" + sDeviceType + "</center></h1>\n<hr>\n";
            // Uses the same empty-string test as the PDF. A null job ID still yields a row that
            // has a title and nothing after it.
            if (sJobID != "")
            {
                sReport = sReport + "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            sReport = sReport + "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n" +
            "<div>" + sSerialNumberTitle + ":<span style=\"float:right\">" + sSerialNumber + "</span></div>\n" +
            "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken +
                "</span></div>\n<hr>\n" +
                "<p><center><b>" + sLiveAnemometerReportTitle + "</b></center></p>\n<hr>\n";

            // RECTANGULAR gives a four-column table with width and height. Every other geometry
            // value falls to the else branch and gets a three-column table with diameter. The enum
            // cells show the Description text from EnumExtensions.
            if (currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                sReport = sReport +
                    String.Format("<table style=\"font-size:{0}%; text-align: center; width: 100%;\"\n", iHtmlSmallFontSizePercentage) +
                    "<tr>\n<th>" + sDuctGeomtryTitle + "</th>\n<th>" + sDuctWidthWithUnitsTitle +
                    "</th>\n<th>" + sDuctHeightWithUnitsTitle + "</th>\n<th>" + sDuctFlowTitle +
                    "</th>\n</tr>\n<tr>\n<td>" + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctGeometry) +
                    "</td>\n<td>" + sDuctWidthNoUnits + "</td>\n<td>" + sDuctHeightNoUnits +
                     "</td>\n<td>" + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctFlow) +
                     "</td>\n</tr>\n</table>\n<hr>\n";
            }
            else
            {
                sReport = sReport +
                    String.Format("<table style=\"font-size:{0}%; text-align: center; width: 100%;\"\n", iHtmlSmallFontSizePercentage) +
                    "<tr>\n<th>" + sDuctGeomtryTitle + "</th>\n<th>" + sDuctDiameterWithUnitsTitle +
                    "</th>\n<th>" + sDuctFlowTitle +
                    "</th>\n</tr>\n<tr>\n<td>" + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctGeometry) +
                    "</td>\n<td>" + sDuctDiameterNoUnits +
                     "</td>\n<td>" + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctFlow) +
                     "</td>\n</tr>\n</table>\n<hr>\n";
            }
            // The header row's four columns (time, volume flow, velocity, temperature) match the
            // four cells written for each sub-reading below.
            sReport = sReport + String.Format("<table style=\"font-size:{0}%; text-align: center; width: 100%;\"\n", iHtmlSmallFontSizePercentage) +
            "<tr>\n<th>" + sDateTimeTakenTitle + "</th>\n<th>" + sVolumeFlowWithUnitsTitle + "</th>\n<th>" + sVelocityWithUnitsTitle +
            "</th>\n<th>" + sTemperatureWithUnitsTitle + "</th>\n</tr>\n";

            // Adds one table row per sub-reading. Each pass builds a new string, so the work grows
            // with the square of the row count.
            foreach (SubReadingModel sr in currentReading.subReadings)
            {
                sReport = sReport + "<tr>\n<td>" + GetSubReadingDateTimeTaken(sr) + "</td>\n<td>" + GetSubReadingVolumeFlowNoUnits(sr) +
                    "</td>\n<td>" + GetSubReadingVelocityNoUnits(sr) + "</td>\n<td>" + GetSubReadingTemperatureNoUnits(sr) + "</td>\n</tr>\n";
            }
            // Unlike the PDF, the HTML always writes the GPS location block, even when it is
            // empty.
            sReport = sReport + "</table>\n" + "<hr>\n" +
            "<div><center>" + sGPSLocation + "</center></div>\n<div><center>" + sGPSAccuracy + "</center></div>\n" +
            "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation +
            "</center></div>\n<hr>\n";
            return sReport;
        }
        /// <summary>
        /// Produces plain text for a 32-character-wide printer line. Each separator is exactly 32
        /// dashes, and ReturnCenteredString is given the same width. Header values follow their
        /// titles on the same line, except the time taken.
        /// </summary>
        public string GetSP555OrSP565MiniLiveAnemometerReadingReportForBLEPrinter()
        {
            bFormatTempForPrinter = true;
            string sReport = ReturnCenteredString(32, sDeviceType) + "\n--------------------------------\n";
            if (sJobID != "")
            {
                sReport = sReport + sJobIDTitle + ": " + sJobID + "\n";
            }
            // The time-taken value goes on the line after its title, while reference and serial
            // number stay on the same line as their titles.
            sReport = sReport + sReferenceIDTitle + ": " + sReferenceID + "\n" + sSerialNumberTitle + ": " + sSerialNumber + "\n" +
                sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n--------------------------------\n" +
                ReturnCenteredString(32, sLiveAnemometerReportTitle) + "\n--------------------------------\n";
            // Chooses rectangular versus other duct details in the same way as the HTML. Each
            // field is printed as "title: value" on its own line.
            if (currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                sReport = sReport + sDuctGeomtryTitle + ": " + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctGeometry) +
                    " \n" + sDuctWidthWithUnitsTitle + ": " + sDuctWidthNoUnits + "\n" + sDuctHeightWithUnitsTitle + ": " +
                    sDuctHeightNoUnits + "\n" + sDuctFlowTitle + ": " + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctFlow) + "\n";
            }
            else
            {
                sReport = sReport + sDuctGeomtryTitle + ": " + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctGeometry) +
                    "\n" + sDuctDiameterWithUnitsTitle + ": " + sDuctDiameterNoUnits + "\n" + sDuctFlowTitle + ": " +
                    DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctFlow) + "\n";
            }
            sReport = sReport + "--------------------------------\n\n";
            // Prints each sub-reading as four labelled lines followed by a blank line, rather than
            // as a table, so each reading takes five lines.
            foreach (SubReadingModel sr in currentReading.subReadings)
            {
                sReport = sReport + sDateTimeTakenTitle + ": " + GetSubReadingDateTimeTaken(sr) + "\n";
                sReport = sReport + sVolumeFlowWithUnitsTitle + ": " + GetSubReadingVolumeFlowNoUnits(sr) + "\n";
                sReport = sReport + sVelocityWithUnitsTitle + ": " + GetSubReadingVelocityNoUnits(sr) + "\n";
                sReport = sReport + sTemperatureWithUnitsTitle + ": " + GetSubReadingTemperatureNoUnits(sr) + "\n";
                sReport = sReport + "\n";
            }
            // Uses sGPSLocationForPrinter and sReportProducedWithAppLocation instead of the
            // sGPSLocation and title-plus-sAppLocation pair used by the other outputs. The three
            // trailing newlines end the output after the last separator.
            sReport = sReport + "--------------------------------\n" + 
                ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" + ReturnCenteredString(32, sGPSAccuracy) + "\n" +
                ReturnCenteredString(32, sReportProducedWithAppLocation) +
                "\n--------------------------------\n\n\n";
            bFormatTempForPrinter = false;
            return sReport;
        }
        /// <summary>
        /// Appends to the caller's StringBuilder without clearing it, so anything already in it
        /// stays ahead of this report. Fields are joined with bare commas and are not quoted.
        /// </summary>
        public void CreateSP555OrSP565MiniLiveAnemometerReportCSV(StringBuilder asbOutput)
        {
            // The device-type line and the title line use ?? "". The other lines rely on
            // concatenation, which turns a null into empty text.
            asbOutput.AppendLine(sDeviceType ?? "");
            asbOutput.AppendLine("");
            // As in the other outputs, only an empty string leaves out the job line.
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sLiveAnemometerReportTitle ?? "");
            asbOutput.AppendLine("");
            // Writes the duct details as title,value pairs: three pairs for RECTANGULAR and three
            // for any other geometry. Width and height are replaced by diameter in the second
            // case.
            if (currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                asbOutput.AppendLine(sDuctGeomtryTitle + "," + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctGeometry));
                asbOutput.AppendLine(sDuctWidthWithUnitsTitle + "," + sDuctWidthNoUnits);
                asbOutput.AppendLine(sDuctHeightWithUnitsTitle + "," + sDuctHeightNoUnits);
                asbOutput.AppendLine(sDuctFlowTitle + "," + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctFlow));
            }
            else
            {
                asbOutput.AppendLine(sDuctGeomtryTitle + "," + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctGeometry));
                asbOutput.AppendLine(sDuctDiameterWithUnitsTitle + "," + sDuctDiameterNoUnits);
                asbOutput.AppendLine(sDuctFlowTitle + "," + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.enumDuctFlow));
            }
            asbOutput.AppendLine("");
            // The header row and each data row below both have four columns in the same order, so
            // a spreadsheet lines them up.
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sVolumeFlowWithUnitsTitle + "," + sVelocityWithUnitsTitle + "," + sTemperatureWithUnitsTitle);
            foreach (SubReadingModel sr in currentReading.subReadings)
            {
                asbOutput.AppendLine(GetSubReadingDateTimeTaken(sr) + "," + GetSubReadingVolumeFlowNoUnits(sr) + "," +
                    GetSubReadingVelocityNoUnits(sr) + "," + GetSubReadingTemperatureNoUnits(sr));
            }
            asbOutput.AppendLine("");
            // Blank GPS values still write an empty line, so the footer always takes three lines
            // after the blank separator.
            asbOutput.AppendLine(sGPSLocation ?? "");
            asbOutput.AppendLine(sGPSAccuracy ?? "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }
    }
}
