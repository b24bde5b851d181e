/*
 * Turns the reading currently held by this view model into report output for three instrument
 * reports: a timed-average volume flow report as a PdfSharp page, and live vibration and live
 * high-pressure reports as HTML, 32-column text for a BLE printer, CSV and PdfSharp pages. No
 * method computes any measurement; each reads the same shared string fields for header, readings
 * and location, plus currentReading for duct geometry and flow, and lays them out in a fixed
 * order. The PDF methods draw onto a caller-supplied page and graphics object, moving a running
 * vertical cursor down the page, while the text formats build and return a string or append to a
 * caller-owned StringBuilder. The printer methods switch the shared bFormatTempForPrinter flag on
 * while their string is assembled and off again before returning.
 */
using System.Text;
using Xamarin.Forms;

using DorviRen.Models;
using DorviRen.Resources;
using DorviRen.Resources.Enums;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
#region OBDELIA PDF
        /// <summary>
        /// Draws the whole timed-average volume flow report onto the given page from the top: a
        /// device-type banner, the job/reference/serial/date header, the report title, a duct table
        /// whose column count depends on duct geometry, the average flow, velocity and temperature
        /// rows, and a location footer, with horizontal rules between sections. Nothing is returned
        /// and the page is not finalised here, so the caller owns saving or closing the document.
        /// </summary>
        public void CreateSP555OrSP565MiniVolumeFlowTimedAverageReportPDF(ref PdfSharp.Drawing.XGraphics gfx, PdfSharp.Pdf.PdfPage page)
        {
            // Every font on the page is created from the platform's default system font name,
            // fetched through the Xamarin.Forms DependencyService, so the PDF follows whatever the
            // platform helper reports.
            var sDefaultSystemFont = Xamarin.Forms.DependencyService.Get<Interfaces.ISystemHelper>().GetDefaultSystemFont();

            // Body text at size 12 is used only for the duct table and the "averages calculated
            // from" note; headings and header rows use the size 18 display fonts and the banner
            // uses size 48 bold.
            var docFont = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 12, PdfSharp.Drawing.XFontStyleEx.Regular);
            var docFontB = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 12, PdfSharp.Drawing.XFontStyleEx.Bold);
            var docFontI = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 12, PdfSharp.Drawing.XFontStyleEx.Italic);

            var displayFont = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 18, PdfSharp.Drawing.XFontStyleEx.Regular);
            var displayFontB = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 18, PdfSharp.Drawing.XFontStyleEx.Bold);
            var displayFontI = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 18, PdfSharp.Drawing.XFontStyleEx.Italic);

            var deviceTypeFont = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 48, PdfSharp.Drawing.XFontStyleEx.Bold);

            // yValue is the running top edge of the next row in page units; every block adds its
            // own height plus a fixed gap, so reordering blocks only moves them down the page and
            // never overlaps them.
            var yValue = 0.0;
            var xValue = 0.0;
            // Layout is derived from page width only: unit is 1% of the width, xMargin is 10%,
            // sWidth is the right edge at 90%, and usableWidth is the 80% between them. For a
            // 595-wide page that gives unit 5.95, xMargin 59.5, sWidth 535.5 and usableWidth 476.
            var width = (double) page.Width;
            var unit = width / 100;
            var xMargin = unit * 10;
            var sWidth = width - (unit * 10);
            var usableWidth = sWidth - xMargin;

            var sTextHeight = 0.0;
            var nColumnWidth = 0.0;

            // The banner row is exactly as tall as the 48-point font's height, and the rectangle
            // spans the usable width so Center places the device type in the middle of the
            // margins.
            sTextHeight = deviceTypeFont.Height;
            gfx.DrawString(sDeviceType, deviceTypeFont, PdfSharp.Drawing.XBrushes.Black, 
                        new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
            yValue += sTextHeight;

            //blank spacing
            yValue += 15;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 5;

            // The job ID row appears only when sJobID differs from the empty string; reference,
            // serial and date rows that follow are always drawn.
            if (sJobID != "")
            {
                sTextHeight = displayFont.Height;
                // Label and value are drawn into the same full-width rectangle, the label aligned
                // CenterLeft and the value CenterRight, which puts them at opposite ends of one
                // line; the cursor advances once per pair, not per string.
                gfx.DrawString(sJobIDTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                           new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
                gfx.DrawString(sJobID, displayFont, PdfSharp.Drawing.XBrushes.Black,
                           new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
                yValue += sTextHeight;
            }

            sTextHeight = displayFont.Height;
            gfx.DrawString(sReferenceIDTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID, displayFont, PdfSharp.Drawing.XBrushes.Black, 
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            sTextHeight = displayFont.Height;
            gfx.DrawString(sSerialNumberTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sSerialNumber, displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            sTextHeight = displayFont.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken, displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            //blank spacing
            yValue += 5;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 15;

            // Report title row is centred between two rules, each separated from it by a 15-unit
            // gap.
            sTextHeight = displayFont.Height;
            gfx.DrawString(sVolumeFlowTimedAverageReportTitle, displayFont, PdfSharp.Drawing.XBrushes.Black, 
                    new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
            yValue += sTextHeight;

            //blank spacing
            yValue += 15;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 15;

            // Rectangular ducts need width and height columns, so they get a four-column table;
            // any other geometry value falls to the else branch and gets three columns with a
            // diameter instead.
            if(currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                // Each column is a quarter of the usable width, 119 units for a 476-wide area.
                // Titles and values use the same column rectangles, so each value sits centred
                // under its own title.
                nColumnWidth = usableWidth / 4;
                xValue = xMargin;

                sTextHeight = docFontB.Height;

                xValue = xMargin;
                gfx.DrawString(sDuctGeomtryTitle, docFontB, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                // xValue is reset to the margin plus one column for the second cell and then
                // stepped by nColumnWidth, so the four cells start at 59.5, 178.5, 297.5 and 416.5
                // on a 595-wide page.
                xValue = xMargin + nColumnWidth;
                gfx.DrawString(sDuctWidthWithUnitsTitle, docFontB, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                xValue += nColumnWidth;
                gfx.DrawString(sDuctHeightWithUnitsTitle, docFontB, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                xValue += nColumnWidth;
                gfx.DrawString(sDuctFlowTitle, docFontB, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);

                // The header row advances by the bold font's height and the value row by the
                // regular font's height; both are size 12, but each row uses its own font's
                // measure.
                yValue += sTextHeight;

                sTextHeight = docFont.Height;

                xValue = xMargin;
                // Geometry and flow cells show the enum description text through
                // EnumExtensions.Description, while the width and height cells show preformatted
                // strings without units because the titles already carry the units.
                gfx.DrawString(EnumExtensions.Description(currentReading.enumDuctGeometry), docFont, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                xValue = xMargin + nColumnWidth;
                gfx.DrawString(sDuctWidthNoUnits, docFont, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                xValue += nColumnWidth;
                gfx.DrawString(sDuctHeightNoUnits, docFont, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                xValue += nColumnWidth;
                gfx.DrawString(EnumExtensions.Description(currentReading.enumDuctFlow), docFont, PdfSharp.Drawing.XBrushes.Black, 
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);

                yValue += sTextHeight;
            }
            else
            {
                // Non-rectangular ducts use three columns of a third of the usable width each,
                // about 158.67 units for a 476-wide area: geometry, diameter, flow.
                nColumnWidth = usableWidth / 3;
                xValue = xMargin;

                sTextHeight = docFontB.Height;

                xValue = xMargin;
                gfx.DrawString(sDuctGeomtryTitle, docFontB, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                xValue = xMargin + nColumnWidth;
                gfx.DrawString(sDuctDiameterWithUnitsTitle, docFontB, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                xValue += nColumnWidth;
                gfx.DrawString(sDuctFlowTitle, docFontB, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);

                yValue += sTextHeight;

                sTextHeight = docFont.Height;

                xValue = xMargin;
                gfx.DrawString(EnumExtensions.Description(currentReading.enumDuctGeometry), docFont, PdfSharp.Drawing.XBrushes.Black, 
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                xValue = xMargin + nColumnWidth;
                gfx.DrawString(sDuctDiameterNoUnits, docFont, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                xValue += nColumnWidth;
                gfx.DrawString(EnumExtensions.Description(currentReading.enumDuctFlow), docFont, PdfSharp.Drawing.XBrushes.Black,
                            new PdfSharp.Drawing.XRect(xValue, yValue, nColumnWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);

                yValue += sTextHeight;
            }

            // Both table branches rejoin here, so the 15-unit gap and the rule below follow
            // whichever table was drawn.
            yValue += 15;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 30;

            // The three averages rows reuse the label-left, value-right pattern with values
            // already converted to the current units in their strings.
            sTextHeight = displayFont.Height;
            gfx.DrawString(sAverageVolumeFlowTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black, 
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sAverageVolumeFlowReadingCurrentUnits, displayFont, PdfSharp.Drawing.XBrushes.Black, 
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            sTextHeight = displayFont.Height;
            gfx.DrawString(sAverageVelocityTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sAverageVelocityReadingCurrentUnits, displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            sTextHeight = displayFont.Height;
            gfx.DrawString(sAverageTemperatureTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sAverageTemperatureReadingCurrentUnits, displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            //blank spacing
            yValue += 5;

            sTextHeight = docFont.Height;
            // The note under the averages is centred in the smaller body font.
            gfx.DrawString(sAveragesCalculatedFromTitle, docFont, PdfSharp.Drawing.XBrushes.Black, 
                        new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
            // Together with the next step the cursor ends exactly 25 units below the top of this
            // note whatever the font height: for a note height of 14 it adds 14 and then 25 - 14 =
            // 11, so the rule lands 25 below where the note started.
            yValue += sTextHeight;

            //blank spacing
            yValue += 25 - sTextHeight;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 5;

            // The GPS location line is skipped when sGPSLocation is the empty string, but the
            // accuracy and app-location lines below are always drawn, so the footer has two or
            // three rows.
            if (sGPSLocation != "")
            {
                sTextHeight = displayFont.Height;
                gfx.DrawString(sGPSLocation, displayFont, PdfSharp.Drawing.XBrushes.Black, 
                    new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                yValue += sTextHeight;
            }

            sTextHeight = displayFont.Height;
            gfx.DrawString(sGPSAccuracy, displayFont, PdfSharp.Drawing.XBrushes.Black,
                new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
            yValue += sTextHeight;

            sTextHeight = displayFont.Height;
            // The app-location line joins its title and value with ": " into one centred string
            // rather than splitting them left and right like the header rows.
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, displayFont, PdfSharp.Drawing.XBrushes.Black, 
                    new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
            yValue += sTextHeight;

            //blank spacing
            yValue += 5;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 5;
        }

        #endregion OBDELIA PDF


#region OBDELIAMini Vibration
        /// <summary>
        /// Builds the live vibration report as an HTML fragment: a full-width div opened here, a
        /// centred heading, floated-right values beside their titles and hr rules between sections.
        /// The final hr is the last thing written; no closing tag for the outer div follows.
        /// </summary>
        public string GetSP9080MiniLiveVibrationReadingReportInHtml()
        {
           string sContents = "<div style=\"width: 100%\">\n"
                    + "<h1><center>" + sDeviceType + "</center></h1>\n"
                    + "<hr>\n";
            // The job ID div is only added when sJobID differs from the empty string, matching the
            // PDF and printer versions.
            if (sJobID != "") sContents += "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            // Values are concatenated into the markup as they are, without HTML encoding. The ISO
            // and BDU spans take their CSS colour from GetHtmlISOTextColor and
            // GetHtmlBDUTextColor, so those two readings can be coloured while Total G always uses
            // the default text colour. Unlike the PDF, the GPS location div is written even when
            // sGPSLocation is empty.
            sContents += "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n"
                        + "<div>" + sSerialNumberTitle + ":<span style=\"float:right\">" + sSerialNumber + "</span></div>\n"
                        + "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n"
                        + "<hr>\n"
                        + "<p><center><b>" + sLiveVibrationReportTitle + "</b></center></p>\n"
                        + "<hr>\n"
                        + "<div>" + sISOTitle + ":<span style=\"float:right; color:" + GetHtmlISOTextColor + "\" >" + sISOReadingCurrentUnits + "</span></div>\n"
                        + "<div>" + sTotalGTitle + ":<span style=\"float:right\">" + sTotalGReadingCurrentUnits + "</span></div>\n"
                        + "<div>" + sBDUTitle + ":<span style=\"float:right; color:" + GetHtmlBDUTextColor + "\">" + sBDUReadingCurrentUnits + "</span></div>\n"
                        + "<hr>\n"
                        + "<div><center>" + sGPSLocation + "</center></div>\n"
                        + "<div><center>" + sGPSAccuracy + "</center></div>\n"
                        + "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n"
                        + "<hr>\n";
            return sContents;
        }

        /// <summary>
        /// Builds the live vibration report as plain text for a 32-character-wide BLE printer,
        /// centring single-line items with ReturnCenteredString(32, ...) and separating sections
        /// with rules of dashes, and ends with three newlines after the last rule.
        /// </summary>
        public string GetSP9080MiniLiveVibrationReadingReportForBLEPrinter()
        {
            // The flag stays true for the whole concatenation below because every property in the
            // expression is read before it is reset on the return path, so any formatting that
            // depends on bFormatTempForPrinter sees printer mode.
            bFormatTempForPrinter = true;
            string sDoc = ReturnCenteredString(32, sDeviceType) + "\n"
                        + "--------------------------------" + "\n";
            if (sJobID != "") sDoc += sJobIDTitle + ": " + sJobID + "\n";
            // Titled rows are written as "title: value" on one line, except the date, whose value
            // goes on its own line below a title ending in a colon.
            sDoc += sReferenceIDTitle + ": " + sReferenceID + "\n"
                        + sSerialNumberTitle + ": " + sSerialNumber + "\n"
                        + sDateTimeTakenTitle + ":\n"
                        + sDateTimeReadingTaken + "\n"
                        + "--------------------------------" + "\n"
                        + ReturnCenteredString(32, sLiveVibrationReportTitle) + "\n"
                        + "--------------------------------" + "\n"
                        + sISOTitle + ": " + sISOReadingCurrentUnits + "\n"
                        + sTotalGTitle + ": " + sTotalGReadingCurrentUnits + "\n"
                        + sBDUTitle + ": " + sBDUReadingCurrentUnits + "\n"
                        + "--------------------------------" + "\n"
                        + ReturnCenteredString(32, sGPSLocationForPrinter) + "\n"
                        + ReturnCenteredString(32, sGPSAccuracy) + "\n"
                        + ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n"
                        + "--------------------------------" + "\n\n\n";
            // Resetting the flag before returning leaves later HTML, CSV or PDF builds in their
            // normal formatting mode.
            bFormatTempForPrinter = false;
            return sDoc;
        }

        /// <summary>
        /// Appends the live vibration report to the caller's StringBuilder without clearing it, so
        /// output follows anything already present. Each titled value becomes a "title,value" line
        /// joined by a bare comma with no quoting, and empty lines separate the sections.
        /// </summary>
        public void CreateSP9080MiniLiveVibrationReportCSV(StringBuilder asbOutput)
        {
            asbOutput.AppendLine(sDeviceType);
            asbOutput.AppendLine("");
            // The job ID line is omitted when sJobID is the empty string, so later line positions
            // shift by one between reports with and without a job ID.
            if (sJobID != "") asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sLiveVibrationReportTitle);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sISOTitle + "," + sISOReadingCurrentUnits);
            asbOutput.AppendLine(sTotalGTitle + "," + sTotalGReadingCurrentUnits);
            asbOutput.AppendLine(sBDUTitle + "," + sBDUReadingCurrentUnits);
            asbOutput.AppendLine("");
            // GPS location and accuracy are appended as single-cell lines, and the location line
            // is written even when empty.
            asbOutput.AppendLine(sGPSLocation);
            asbOutput.AppendLine(sGPSAccuracy);
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }
#endregion OBDELIAMini Vibration

#region OBDELIAMini Vibration PDF
        /// <summary>
        /// Draws the live vibration report onto the given page using the same 10%/80%/90% width
        /// layout and running cursor as the volume flow PDF, but with larger fonts and no duct
        /// table: header block, title, the ISO, Total G and BDU rows, then the location footer.
        /// </summary>
        public void CreateSP9080MiniLiveVibrationReportPDF(ref PdfSharp.Drawing.XGraphics gfx, PdfSharp.Pdf.PdfPage page)
        {
            var sDefaultSystemFont = Xamarin.Forms.DependencyService.Get<Interfaces.ISystemHelper>().GetDefaultSystemFont();

            // Display rows use size 20 and the banner size 50, so every row here is taller than in
            // the volume flow page and the cursor steps are larger.
            var displayFont = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 20, PdfSharp.Drawing.XFontStyleEx.Regular);
            var displayFontB = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 20, PdfSharp.Drawing.XFontStyleEx.Bold);
            var displayFontI = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 20, PdfSharp.Drawing.XFontStyleEx.Italic);

            var deviceTypeFont = new PdfSharp.Drawing.XFont(sDefaultSystemFont, 50, PdfSharp.Drawing.XFontStyleEx.Bold);

            // yValue starts at the top edge and only ever increases; each block below adds its
            // font height plus the fixed gaps around the rules.
            var yValue = 0.0;
            var width = (double)page.Width;
            var unit = width / 100;
            var xMargin = unit * 10;
            var sWidth = width - (unit * 10);
            var usableWidth = sWidth - xMargin;

            var sTextHeight = 0.0;

            // The banner rectangle is as tall as the 50-point bold font and spans the usable
            // width, so the device type is centred between the margins.
            sTextHeight = deviceTypeFont.Height;
            gfx.DrawString(sDeviceType, deviceTypeFont, PdfSharp.Drawing.XBrushes.Black,
                        new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
            yValue += sTextHeight;

            //blank spacing
            yValue += 15;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 5;

            // The job ID row is skipped when sJobID is the empty string, shifting every later row
            // up by one display-font height.
            if (sJobID != "")
            {
                sTextHeight = displayFont.Height;
                gfx.DrawString(sJobIDTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                           new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
                gfx.DrawString(sJobID, displayFont, PdfSharp.Drawing.XBrushes.Black,
                           new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
                yValue += sTextHeight;
            }

            sTextHeight = displayFont.Height;
            gfx.DrawString(sReferenceIDTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID, displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            sTextHeight = displayFont.Height;
            gfx.DrawString(sSerialNumberTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sSerialNumber, displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            sTextHeight = displayFont.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken, displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            //blank spacing
            yValue += 5;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 15;

            // The report title is centred between two rules, with 15 units of space on each side
            // of it.
            sTextHeight = displayFont.Height;
            gfx.DrawString(sLiveVibrationReportTitle, displayFont, PdfSharp.Drawing.XBrushes.Black, 
                        new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
            yValue += sTextHeight;

            //blank spacing
            yValue += 15;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 30;

            // A 30-unit gap above and below the three reading rows sets them apart from the header
            // and footer.
            sTextHeight = displayFont.Height;
            gfx.DrawString(sISOTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black, 
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            // The ISO value is painted with the brush from GetPDFISOTextColor instead of black,
            // mirroring the coloured span in the HTML version; its label stays black.
            gfx.DrawString(sISOReadingCurrentUnits, displayFont, GetPDFISOTextColor,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            sTextHeight = displayFont.Height;
            gfx.DrawString(sTotalGTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sTotalGReadingCurrentUnits, displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            sTextHeight = displayFont.Height;
            gfx.DrawString(sBDUTitle + ":", displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            // The BDU value likewise takes its brush from GetPDFBDUTextColor, while Total G above
            // is always black.
            gfx.DrawString(sBDUReadingCurrentUnits, displayFont, GetPDFBDUTextColor,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yValue += sTextHeight;

            //blank spacing
            yValue += 30;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 5;

            // The location line is drawn only when sGPSLocation is non-empty; the accuracy and
            // app-location lines always follow, and a closing rule ends the page.
            if (sGPSLocation != "")
            {
                sTextHeight = displayFont.Height;
                gfx.DrawString(sGPSLocation, displayFont, PdfSharp.Drawing.XBrushes.Black, 
                        new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
                yValue += sTextHeight;
            }

            sTextHeight = displayFont.Height;
            gfx.DrawString(sGPSAccuracy, displayFont, PdfSharp.Drawing.XBrushes.Black, 
                new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
            yValue += sTextHeight;

            sTextHeight = displayFont.Height;
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, displayFont, PdfSharp.Drawing.XBrushes.Black,
                       new PdfSharp.Drawing.XRect(xMargin, yValue, usableWidth, sTextHeight), PdfSharp.Drawing.XStringFormats.Center);
            yValue += sTextHeight;

            //blank spacing
            yValue += 5;

            //draw separator
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xMargin, yValue), new PdfSharp.Drawing.XPoint(sWidth, yValue));

            //blank spacing
            yValue += 5;
        }

#endregion OBDELIAMini Vibration PDF


#region OBDELIAMini High Pressure
        /// <summary>
        /// Builds the live high-pressure report as an HTML fragment with the same header and footer
        /// as the vibration version but a single high-pressure reading row, drawn without a colour
        /// style.
        /// </summary>
        public string GetSP670MiniLiveHighPressureReadingReportInHtml()
        {
            string sContents = "<div style=\"width: 100%\">\n"
                        + "<h1><center>" + sDeviceType + "</center></h1>\n"
                        + "<hr>\n";
            // The job ID div is only added when sJobID differs from the empty string.
            if (sJobID != "") sContents += "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            // All values are concatenated directly into the markup, and the GPS location div is
            // written even when sGPSLocation is empty.
            sContents += "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n"
                        + "<div>" + sSerialNumberTitle + ":<span style=\"float:right\">" + sSerialNumber + "</span></div>\n"
                        + "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n"
                        + "<hr>\n"
                        + "<p><center><b>" + sLiveHighPressureReportTitle + "</b></center></p>\n"
                        + "<hr>\n"
                        + "<div>" + sHighPressureTitle + ":<span style=\"float:right\">" + sHighPressureReadingCurrentUnits + "</span></div>\n"
                        + "<hr>\n"
                        + "<div><center>" + sGPSLocation + "</center></div>\n"
                        + "<div><center>" + sGPSAccuracy + "</center></div>\n"
                        + "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n"
                        + "<hr>\n";
            return sContents;
        }

        /// <summary>
        /// Produces the high-pressure report as 32-column BLE printer text, using the same header,
        /// centring and footer as the vibration printer text.
        /// </summary>
        public string GetSP670MiniLiveHighPressureReadingReportForBLEPrinter()
        {
            // bFormatTempForPrinter is on while the string is assembled, so every property read
            // below sees printer mode, and it is switched off again before the method returns.
            bFormatTempForPrinter = true;
            string sDoc = ReturnCenteredString(32, sDeviceType) + "\n"
                        + "--------------------------------" + "\n";
            if(sJobID != "") sDoc += sJobIDTitle + ": " + sJobID + "\n";
            // The single reading is surrounded by blank lines, with an extra newline after the
            // rule before it and after the reading itself, and the footer uses the
            // printer-specific GPS location and app-location strings.
            sDoc += sReferenceIDTitle + ": " + sReferenceID + "\n"
                        + sSerialNumberTitle + ": " + sSerialNumber + "\n"
                        + sDateTimeTakenTitle + ":\n"
                        + sDateTimeReadingTaken + "\n"
                        + "--------------------------------" + "\n"
                        + ReturnCenteredString(32, sLiveHighPressureReportTitle) + "\n"
                        + "--------------------------------" + "\n\n"
                        + sHighPressureTitle + ": " + sHighPressureReadingCurrentUnits + "\n\n"
                        + "--------------------------------" + "\n"
                        + ReturnCenteredString(32, sGPSLocationForPrinter) + "\n"
                        + ReturnCenteredString(32, sGPSAccuracy) + "\n"
                        + ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n"
                        + "--------------------------------" + "\n\n\n";
            bFormatTempForPrinter = false;
            return sDoc;
        }

        /// <summary>
        /// Appends the high-pressure report to the caller's StringBuilder without clearing it,
        /// using the same line layout as the vibration CSV but with one "title,value" reading line.
        /// </summary>
        public void CreateSP670MiniLiveHighPressureReportCSV(StringBuilder asbOutput)
        {
            asbOutput.AppendLine(sDeviceType);
            asbOutput.AppendLine("");
            // The job ID line is omitted when sJobID is the empty string.
            if(sJobID != "") asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sLiveHighPressureReportTitle);
            asbOutput.AppendLine("");
            // The reading string is written as-is after a bare comma, so the value in the current
            // units appears exactly as the view model formatted it.
            asbOutput.AppendLine(sHighPressureTitle + "," + sHighPressureReadingCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sGPSLocation);
            asbOutput.AppendLine(sGPSAccuracy);
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }
#endregion OBDELIAMini High Pressure
    }
}
