/*
 * Builds report output for three kinds of reading from string fields the view model already holds:
 * a logged CO2 series drawn as a PDF, and a live CO reading and an ambient CO summary. The live
 * and ambient readings are each produced as HTML, as plain text for a narrow printer, and as CSV;
 * the live reading also has a PDF. Every output follows the same order: device type heading,
 * optional job ID, reference ID, serial number and time taken, then the report title and values,
 * then GPS location, accuracy and app location. The PDF methods draw onto a graphics context and
 * page that the caller supplies. Each one moves a single running vertical position down the page
 * after every row and rule.
 */
using System;
using System.Linq;


using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Xamarin.Forms;

using DorviRen.Database;
using DorviRen.Interfaces;

using CommonServiceLocator;
using System.Text;
using System.Net.Http;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        #region SP1000Mini CO2 PDF Output

        /// <summary>
        /// Draws the CO2 logger report from the top of the page downward and pages through the
        /// subreading table. The document and the graphics context are passed by ref, so the
        /// page-break helper can replace them. Every later draw call then goes to whatever gfx
        /// holds at that moment.
        /// </summary>
        public void CreateSP1000MiniLoggerCO2ReportPDF(ref PdfSharp.Pdf.PdfDocument document, ref PdfSharp.Drawing.XGraphics gfx, PdfSharp.Pdf.PdfPage page)
        {
            #region Determine Fonts
            // Every font uses the platform default family returned by the ISystemHelper dependency
            // service, at point sizes from 12 to 50.
            string devicefont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            PdfSharp.Drawing.XFont font12 = new PdfSharp.Drawing.XFont(devicefont, 12);
            PdfSharp.Drawing.XFont font12B = new PdfSharp.Drawing.XFont(devicefont, 12, PdfSharp.Drawing.XFontStyleEx.Bold);
            PdfSharp.Drawing.XFont font14 = new PdfSharp.Drawing.XFont(devicefont, 14);
            PdfSharp.Drawing.XFont font20 = new PdfSharp.Drawing.XFont(devicefont, 20);
            PdfSharp.Drawing.XFont font20B = new PdfSharp.Drawing.XFont(devicefont, 20, PdfSharp.Drawing.XFontStyleEx.Bold);
            PdfSharp.Drawing.XFont font20I = new PdfSharp.Drawing.XFont(devicefont, 20, PdfSharp.Drawing.XFontStyleEx.Italic);

            PdfSharp.Drawing.XFont font50B = new PdfSharp.Drawing.XFont(devicefont, 50, PdfSharp.Drawing.XFontStyleEx.Bold);
            #endregion

            // yPoint is the top edge of the next row. Each block draws at yPoint and then adds its
            // own height plus fixed gaps, so every draw below depends on the additions made above
            // it.
            double yPoint = 0;
            // These two limits are only passed on to CheckIfNewPageNeeded. For a page 842 points
            // tall they come to 25.26 and 816.74.
            double yPdfBottomFirstPage = page.Height * 3 / 100;
            double yPdfBottomNotFirstPages = page.Height - page.Height * 3 / 100;
            double lineSpacing = page.Width * 0.01;

            // Each side margin is 10% of the page width. On a page 595 points wide the rows run
            // from 59.5 to 535.5, a usable width of 476.
            double xRowMarginLeft = page.Width * 0.1;
            double xRowMarginRight = page.Width - page.Width * 0.1;
            double xRowWidth = xRowMarginRight - xRowMarginLeft;

            double xRowCurrenthPos = 0;
            double yRowCurrentHeight = 0;
            double yRowCurrentWidth = 0;



            #region Report Header Date/Time, Device, Serial Number, Reference ID (optional), Job ID (optional)


            #region Header Device Type, Job ID, Reference ID, Serial Number and Date Time

            // Each row sets its height from its font before drawing. XRect needs that height to
            // centre the text vertically, and yPoint then advances by the same amount.
            yRowCurrentHeight = font50B.Height;
            gfx.DrawString(sDeviceType ?? "", font50B, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
            yPoint += yRowCurrentHeight;

            // This 15-point gap puts the first rule below the large device-type heading instead of
            // through it.
            yPoint += 15;

            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));
            yPoint += 5;
            // A null sJobID is not equal to "", so it still gets a row, drawn with an empty value
            // through the ?? fallback. Only an exactly empty ID drops the row and shifts
            // everything below it up by one font20 height.
            if (sJobID != "")
            {
                yRowCurrentHeight = font20.Height;
                // The title and the value share one rectangle that spans the whole row, one
                // left-aligned and one right-aligned. This gives a label on the left and a value
                // on the right without measuring either string.
                gfx.DrawString(sJobIDTitle + ":", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
                yPoint += yRowCurrentHeight;
            }
            yRowCurrentHeight = font20.Height;
            // The reference ID, serial number and time taken rows are always drawn, each advancing
            // yPoint by font20.Height.
            gfx.DrawString(sReferenceIDTitle + ":", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yPoint += yRowCurrentHeight;
            yRowCurrentHeight = font20.Height;
            gfx.DrawString(sSerialNumberTitle + ":", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sSerialNumber ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yPoint += yRowCurrentHeight;
            yRowCurrentHeight = font20.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yPoint += yRowCurrentHeight;

            yPoint += 5;

            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));
            yPoint += 15;
            #endregion

            // Draw Centered Title Header
            yRowCurrentHeight = font20.Height;
            // The report title is centred across the full row width between two horizontal rules.
            gfx.DrawString(sLoggerCO2ReportTitle ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
            yPoint += yRowCurrentHeight;

            yPoint += 15;

            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));
            yPoint += 15;

            #endregion



            #region Minimum, Maximum and Average Readings

            yRowCurrentHeight = font14.Height;

            // The minimum and maximum labels carry the time of that reading in parentheses, while
            // the average label carries sLoggerAverageCount instead. Each value is right-aligned
            // on the same row.
            gfx.DrawString(sLoggerMinCO2ReadingTitle + " (" + sDateTimeLoggerMinReadingTaken + "):", font14, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerMinCO2ReadingPPM ?? "", font14, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yPoint += yRowCurrentHeight;

            yRowCurrentHeight = font14.Height;
            gfx.DrawString(sLoggerMaxCO2ReadingTitle + " (" + sDateTimeLoggerMaxReadingTaken + "):", font14, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerMaxCO2ReadingPPM ?? "", font14, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yPoint += yRowCurrentHeight;

            yRowCurrentHeight = font14.Height;
            gfx.DrawString(sLoggerAverageCO2ReadingTitle + " (" + sLoggerAverageCount + "):", font14, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerAverageCO2ReadingPPM ?? "", font14, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yPoint += yRowCurrentHeight;
            // This gap is added before the rule below, and the rule itself does not advance
            // yPoint.
            yPoint += 15;


            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));

            #endregion

            #region Subreading Date Time Taken and CO2
            // The rule above left yPoint on its own line, so this single 30-point step sets the
            // full distance from that rule to the table header.
            yPoint += 30;

            // Draw the table header
            yRowCurrentWidth = xRowWidth / 2;
            // The table has two equal columns, date-time and CO2, each half the row width. With a
            // 476-point row each column is 238 wide, and the second starts at xRowMarginLeft +
            // 238.
            xRowCurrenthPos = xRowMarginLeft;
            // The header row uses the bold 12-point font, while the data rows below switch to the
            // regular 12-point font and its height.
            yRowCurrentHeight = font12B.Height;

            // Date Time
            xRowCurrenthPos = xRowMarginLeft;
            gfx.DrawString(sDateTimeTakenTitle ?? "", font12B, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowCurrenthPos, yPoint, yRowCurrentWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
            // CO2
            xRowCurrenthPos = xRowMarginLeft + yRowCurrentWidth;
            gfx.DrawString(sCarbonDioxideWithUnitsTitle ?? "", font12B, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowCurrenthPos, yPoint, yRowCurrentWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
            yPoint += yRowCurrentHeight;


            // Each row
            yRowCurrentHeight = font12.Height;
            // Draws one row per entry in currentReading.subReadings, in list order; an empty list
            // leaves only the header row. The page check runs after each row is drawn and yPoint
            // advanced, with the row height as the space required.
            foreach (var item in currentReading.subReadings)
            {
                // Date Time
                xRowCurrenthPos = xRowMarginLeft;
                // Both cells are filled per subreading by helper methods, and each falls back to
                // an empty string when its helper returns null.
                gfx.DrawString(GetSubReadingDateTimeTaken(item) ?? "", font12, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowCurrenthPos, yPoint, yRowCurrentWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
                // CO2
                xRowCurrenthPos = xRowMarginLeft + yRowCurrentWidth;
                gfx.DrawString(GetSubReadingCO2NoUnits(item) ?? "", font12, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowCurrenthPos, yPoint, yRowCurrentWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);

                // yPoint must advance before the page check, because the check compares the
                // updated position against the bottom limits.
                yPoint += yRowCurrentHeight;


                // New Page Needed Check
                CheckIfNewPageNeeded(ref gfx,
                                     ref document,
                                     yRowCurrentHeight,
                                     yPdfBottomFirstPage,
                                     yPdfBottomNotFirstPages,
                                     ref yPoint);
            }

            // rowSize reserves room for the whole footer block in a single check, so the block can
            // move to a new page as a unit. The 35 covers the 30-point gap plus the 5 after the
            // top rule. With a font20 height of 20 the total is 35 + 60 + 10 = 105. The GPS
            // location line is counted even when it is skipped.
            yRowCurrentHeight = font20.Height;
            double rowSize = 35 +                 // Spacing and Line Above
                             yRowCurrentHeight +  // Draw the GPS Location (optional)
                             yRowCurrentHeight +  // Draw the GPS Location Accuracy
                             yRowCurrentHeight +  // Draw the App location
                             5 +                  // Spacing Before Line Below
                             5;                   // Spacing After Line Below

            // New Page Needed Check
            CheckIfNewPageNeeded(ref gfx,
                                 ref document,
                                 rowSize,
                                 yPdfBottomFirstPage,
                                 yPdfBottomNotFirstPages,
                                 ref yPoint);

            // This gap comes after the check and is part of the 35 reserved above, so the footer's
            // top rule lands 30 points below the last table row or the new page position.
            yPoint += 30;
            #endregion



            #region GPS Location, Accuracy and App Location

            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));
            yPoint += 5;
            // The GPS location line is skipped only when sGPSLocation is exactly empty. The
            // accuracy and app location lines are always drawn.
            if (sGPSLocation != "")
            {
                yRowCurrentHeight = font20.Height;
                gfx.DrawString(sGPSLocation ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
                yPoint += yRowCurrentHeight;
            }

            yRowCurrentHeight = font20.Height;
            gfx.DrawString(sGPSAccuracy ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
            yPoint += yRowCurrentHeight;

            yRowCurrentHeight = font20.Height;
            // sAppLocation has no ?? fallback here, but C# string concatenation turns a null into
            // an empty string, so the label and colon still appear.
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
            yPoint += yRowCurrentHeight;
            yPoint += 5;

            // The closing rule gets a final 5-point advance, and yPoint is then left unused.
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));

            yPoint += 5;

            #endregion


        }

        #endregion SP1000Mini CO2 PDF Output

        #region SP700Mini Live CO Reading Strings

        #region SP700Mini Live CO Reading HTML
        /// <summary>
        /// Returns an HTML fragment for a live CO reading. Each row uses a floated span to push its
        /// value to the right edge, matching the label-left, value-right layout of the PDF rows.
        /// </summary>
        public string GetSP700MiniLiveCOReadingReportInHtml()
        {
            #region Report Header Date/Time, Device, Serial Number, Reference ID (optional), Job ID (optional)
            string sbuf;

            // The same header block is built in the ambient HTML report, so a layout change here
            // needs the matching change there.
            sbuf = "<div style=\"width: 100%\">\n" +
                   "<h1><center>" + sDeviceType + "</center></h1>\n" +
                   "<hr>\n";

            // The same rule applies as in the PDF: the job row is left out only for an empty
            // string, and concatenation renders a null field as empty text.
            if (sJobID != "")
            {
                sbuf += "<div>" + sJobIDTitle + ":" +
                                     "<span style=\"float:right\">" + sJobID + "</span>" + "</div>\n";
            }
            sbuf += "<div>" + sReferenceIDTitle + ":" +
                                      "<span style=\"float:right\">" + sReferenceID + "</span>" + "</div>\n" +
                    "<div>" + sSerialNumberTitle + ":" +
                                        "<span style=\"float:right\">" + sSerialNumber + "</span>" + "</div>\n" +
                    "<div>" + sDateTimeTakenTitle + ":" +
                                        "<span style=\"float:right\">" + sDateTimeReadingTaken + "</span>" + "</div>\n" +
                    "<hr>\n";
            #endregion

            #region Live CO Title, CO Level, GPS Location, GPS Location Accuracy and App Location 
            // The CO value's inline colour comes from GetHtmlCOReadingTextColor, so only the
            // reading is coloured while every other value keeps the default text colour.
            sbuf += "<p><center><b>" + sLiveCOReportTitle + "</b></center></p>\n"+
                    "<hr>\n" +
                    "<div>" + sCOTitle + ":" +
                        "<span style=\"float:right; color:" + GetHtmlCOReadingTextColor + "\">" + sCOReadingPPM + "</span>" + "</div>\n" +
                    "<hr>\n" +
                    "<div><center>" + sGPSLocation + "</center></div>\n" +
                    "<div><center>" + sGPSAccuracy + "</center></div>\n" +
                    "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +
                    "<hr>\n";
            #endregion

            // The fragment is returned as a single string, and nothing is stored on the view
            // model.
            return (sbuf);
        }


        #endregion SP700Mini Live CO Reading HTML

        #region SP700Mini Live CO Reading BLE Printer
        // Code based off information from https://reference.epson-biz.com/modules/ref_escpos/index.php?content_id=54#no_2
        public string GetSP700MiniLiveCOReadingReportForBLEPrinter()
        {
            // bFormatTempForPrinter is raised before any field is concatenated and lowered just
            // before returning. Members read while the string is being built see the printer
            // setting, and later callers see it cleared again.
            bFormatTempForPrinter = true;

            #region Report Header Date/Time, Device, Serial Number, Reference ID (optional), Job ID (optional)

            // The output is plain text for a narrow printer. The headings and footer lines go
            // through ReturnCenteredString with a width of 32, and dashed lines separate the
            // sections.
            string sbuf = "";
            // Draw Centered Title and Line 
            sbuf += ReturnCenteredString(32, sDeviceType) + "\n" +
                    "--------------------------------\n";

            // A job line is added only when sJobID is not an exact empty string, as in the other
            // outputs.
            if (sJobID != "")
            {
                sbuf += sJobIDTitle + ": " + sJobID + "\n";
            }
            // The time taken goes on its own line after its label, while the other label and value
            // pairs share one line.
            sbuf += sReferenceIDTitle + ": " + sReferenceID + "\n" +
                    sSerialNumberTitle + ": " + sSerialNumber + "\n" +
                    sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n" +
                    "--------------------------------\n";
            #endregion
            #region Live CO Title, CO Level, GPS Location, GPS Location Accuracy and App Location 
            // Blank lines follow the rules after the title and after the CO value. The footer uses
            // sGPSLocationForPrinter and sReportProducedWithAppLocation rather than the fields the
            // HTML and PDF outputs use, and trailing newlines add space after the last rule.
            sbuf += ReturnCenteredString(32, sLiveCOReportTitle) + "\n" +
                    "--------------------------------\n\n" +
                    sCOTitle + ": " + sCOReadingPPM + "\n" +
                    "--------------------------------\n\n" +
                    ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
                    ReturnCenteredString(32, sGPSAccuracy) + "\n" +
                    ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
                    "--------------------------------\n\n\n";
            #endregion


            // The flag is reset here, after the final concatenation, so it covers every field read
            // above.
            bFormatTempForPrinter = false;

            return sbuf;
        }

        #endregion SP700Mini Live CO Reading BLE Printer

        #region SP700Mini Live CO Reading CSV

        /// <summary>
        /// Appends the live CO report to asbOutput as label,value lines, with blank lines between
        /// the header, title, reading and footer. The caller owns the builder, and anything already
        /// in it stays ahead of these lines.
        /// </summary>
        public void CreateSP700MiniLiveCOReportCSV(StringBuilder asbOutput)
        {
            // Report Header Date/Time, Device, Serial Number, Reference ID (optional), Job ID (optional)
            asbOutput.AppendLine(sDeviceType ?? "");
            // The blank line separates the device-type heading from the label,value header rows.
            asbOutput.AppendLine("");
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            // The reference ID, serial number and time taken rows are always written, even when
            // their values are empty.
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");

            // SP700Mini Live CO Reading Report Title
            asbOutput.AppendLine(sLiveCOReportTitle ?? "");
            asbOutput.AppendLine("");

            // Live CO Level
            asbOutput.AppendLine(sCOTitle + "," + sCOReadingPPM);
            asbOutput.AppendLine("");

            // Live CO Report GPS Location, Accuracy and the Location the App is Set to
            asbOutput.AppendLine(sGPSLocation ?? "");
            asbOutput.AppendLine(sGPSAccuracy ?? "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }

        /// <summary>
        /// Draws the live CO report onto the single page given, using the same header as the logger
        /// report. It takes no document and runs no page-break check, so all of its content is
        /// placed on that page.
        /// </summary>
        public void CreateSP700MiniLiveCOReportPDF(ref PdfSharp.Drawing.XGraphics gfx, PdfSharp.Pdf.PdfPage page)
        {
            // Determine Fonts
            string devicefont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            PdfSharp.Drawing.XFont font20 = new PdfSharp.Drawing.XFont(devicefont, 20);
            PdfSharp.Drawing.XFont font20B = new PdfSharp.Drawing.XFont(devicefont, 20, PdfSharp.Drawing.XFontStyleEx.Bold);
            PdfSharp.Drawing.XFont font20I = new PdfSharp.Drawing.XFont(devicefont, 20, PdfSharp.Drawing.XFontStyleEx.Italic);
            PdfSharp.Drawing.XFont font50B = new PdfSharp.Drawing.XFont(devicefont, 50, PdfSharp.Drawing.XFontStyleEx.Bold);


            // yPoint starts at the very top of the page and only ever increases as rows are added.
            double yPoint = 0;

            double lineSpacing = page.Width / 100;


            // These margins use the same 10% rule as the logger report, so both PDFs line up on
            // equal page sizes.
            double xRowMarginLeft = page.Width * 0.1;
            double xRowMarginRight = page.Width - page.Width * 0.1;
            double xRowWidth = xRowMarginRight - xRowMarginLeft;

            double yRowCurrentHeight = 0;
            double xRowCurrenthPos = 0;

            #region Report Header Date/Time, Device, Serial Number, Reference ID (optional), Job ID (optional)


            #region Header Device Type, Job ID, Reference ID, Serial Number and Date Time

            yRowCurrentHeight = font50B.Height;
            gfx.DrawString(sDeviceType ?? "", font50B, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
            yPoint += yRowCurrentHeight;

            yPoint += 15;

            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));
            yPoint += 5;
            // A null sJobID still produces a job row with an empty value; only an exactly empty ID
            // skips it.
            if (sJobID != "")
            {
                yRowCurrentHeight = font20.Height;
                gfx.DrawString(sJobIDTitle + ":", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
                yPoint += yRowCurrentHeight;
            }

            yRowCurrentHeight = font20.Height;
            gfx.DrawString(sReferenceIDTitle + ":", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yPoint += yRowCurrentHeight;
            yRowCurrentHeight = font20.Height;
            gfx.DrawString(sSerialNumberTitle + ":", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sSerialNumber ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yPoint += yRowCurrentHeight;
            yRowCurrentHeight = font20.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);

            yPoint += yRowCurrentHeight;

            yPoint += 5;

            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));
            yPoint += 15;
            #endregion

            // Draw Centered Title Header
            yRowCurrentHeight = font20.Height;
            // This is the title row. The rule below it is drawn without advancing yPoint, so the
            // 30-point gap that follows sets the whole distance to the CO row.
            gfx.DrawString(sLiveCOReportTitle ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
            yPoint += yRowCurrentHeight;

            yPoint += 15;

            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));

            #endregion

            #region Live CO Reading Report Level and GPS Location

            #region Live CO
            yPoint += 30;


            yRowCurrentHeight = font20.Height;
            xRowCurrenthPos = xRowMarginLeft;


            gfx.DrawString(sCOTitle + ":", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowCurrenthPos, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterLeft);
            // Only the value is drawn with the brush from GetPDFCOReadingTextColor, so the reading
            // carries its colour while the label stays black.
            gfx.DrawString(sCOReadingPPM ?? "", font20, GetPDFCOReadingTextColor, new PdfSharp.Drawing.XRect(xRowCurrenthPos, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.CenterRight);
            yPoint += yRowCurrentHeight;

            // This 30-point gap sits between the CO row and the footer's top rule, mirroring the
            // gap above the row.
            yPoint += 30;

            #endregion

            #region GPS Location, Accuracy and App Location

            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));
            yPoint += 5;
            // The location line is left out only when sGPSLocation is exactly empty, which moves
            // the accuracy and app location lines up by one row.
            if (sGPSLocation != "")
            {
                yRowCurrentHeight = font20.Height;
                gfx.DrawString(sGPSLocation ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
                yPoint += yRowCurrentHeight;
            }

            yRowCurrentHeight = font20.Height;
            gfx.DrawString(sGPSAccuracy ?? "", font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
            yPoint += yRowCurrentHeight;

            yRowCurrentHeight = font20.Height;
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, font20, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(xRowMarginLeft, yPoint, xRowWidth, yRowCurrentHeight), PdfSharp.Drawing.XStringFormats.Center);
            yPoint += yRowCurrentHeight;

            yPoint += 5;
            // The closing rule ends the report, and the final 5-point advance leaves yPoint
            // unused.
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(xRowMarginLeft, yPoint), new PdfSharp.Drawing.XPoint(xRowMarginRight, yPoint));
            yPoint += 5;

            #endregion

            #endregion
        }

        #endregion

        #endregion SP700Mini Live CO

        #region SP700Mini Ambient CO Reading Strings

        #region SP700Mini Ambient CO Reading HTML
        /// <summary>
        /// Returns an HTML fragment for an ambient CO test: the shared header, then the minimum,
        /// maximum and average levels, the total test time, and the GPS and app location footer.
        /// </summary>
        public string GetSP700MiniAmbientCOReadingReportInHtml()
        {
            #region Report Header Date/Time, Device, Serial Number, Reference ID (optional), Job ID (optional)
            string sbuf;

            sbuf = "<div style=\"width: 100%\">\n" +
                   "<h1><center>" + sDeviceType + "</center></h1>\n" +
                   "<hr>\n";

            if (sJobID != "")
            {
                sbuf += "<div>" + sJobIDTitle + ":" +
                                     "<span style=\"float:right\">" + sJobID + "</span>" + "</div>\n";
            }
            sbuf += "<div>" + sReferenceIDTitle + ":" +
                                      "<span style=\"float:right\">" + sReferenceID + "</span>" + "</div>\n" +
                    "<div>" + sSerialNumberTitle + ":" +
                                        "<span style=\"float:right\">" + sSerialNumber + "</span>" + "</div>\n" +
                    "<div>" + sDateTimeTakenTitle + ":" +
                                        "<span style=\"float:right\">" + sDateTimeReadingTaken + "</span>" + "</div>\n" +
                    "<hr>\n";
            #endregion

            #region Ambient CO Reading Report Title, Min, Max and Average Readings, Test Durations
            // Each of the three levels reads its own colour property, so the minimum, maximum and
            // average can each be shown in a different colour. The total time row has no colour.
            sbuf += "<p><center><b>" + sAmbientCOReportTitle + "</b></center></p>\n" +
                    "<hr>\n" +
                    "<div>" + sMinCOLevelTitle + ":" +
                                        "<span style=\"float:right; color:" + GetHtmlMinCOReadingTextColor + "\">" + sMinCOReadingPPM + "</span>" + "</div>\n" +
                    "<div>" + sMaxCOLevelTitle + ":" +
                                        "<span style=\"float:right; color:" + GetHtmlMaxCOReadingTextColor + "\">" + sMaxCOReadingPPM + "</span>" + "</div>\n" +
                    "<div>" + sAverageCOLevelTitle + ":" +
                                        "<span style=\"float:right; color:" + GetHtmlAverageCOReadingTextColor + "\">" + sAverageCOReadingPPM + "</span>" + "</div>\n" +
                    "<div>" + sTotalTimeTitle + ":" +
                                        "<span style=\"float:right\">" + sAmbientCOTestTotalTimeMinSecs + "</span>" + "</div>\n" +
                    "<hr>\n";
            #endregion

            #region GPS Location, Location Accuracy and App Location
            // Unlike the live report, this footer begins directly after the levels' closing rule,
            // with no separate CO value row in between.
            sbuf += "<div><center>" + sGPSLocation + "</center></div>\n" +
                    "<div><center>" + sGPSAccuracy + "</center></div>\n" +
                    "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +
                    "<hr>\n";
            #endregion

            return (sbuf);
        }


        #endregion SP700Mini Ambient CO Reading HTML

        #region SP700Mini Ambient CO Reading BLE Printer
        // Code based off information from https://reference.epson-biz.com/modules/ref_escpos/index.php?content_id=54#no_2
        public string GetSP700MiniAmbientCOReadingReportForBLEPrinter()
        {
            // The printer flag is held high for the whole build and cleared before returning, in
            // the same way as the live printer report.
            bFormatTempForPrinter = true;

            #region Report Header Date/Time, Device, Serial Number, Reference ID (optional), Job ID (optional)

            // The text is laid out for the same 32-width centering as the live printer report,
            // with the same header lines.
            string sbuf = "";
            // Draw Centered Title and Line 
            sbuf += ReturnCenteredString(32, sDeviceType) + "\n" +
                    "--------------------------------\n";

            if (sJobID != "")
            {
                sbuf += sJobIDTitle + ": " + sJobID + "\n";
            }
            sbuf += sReferenceIDTitle + ": " + sReferenceID + "\n" +
                    sSerialNumberTitle + ": " + sSerialNumber + "\n" +
                    sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n" +
                    "--------------------------------\n";
            #endregion

            #region Ambient CO Reading Report Title, Min, Max and Average Readings, Test Duration
            // No blank lines follow these rules, unlike the live printer report. Each level and
            // the total time go on a single "label: value" line.
            sbuf += ReturnCenteredString(32, sAmbientCOReportTitle) + "\n" +
                    "--------------------------------\n" +
                    sMinCOLevelTitle + ": " + sMinCOReadingPPM + "\n" +
                    sMaxCOLevelTitle + ": " + sMaxCOReadingPPM + "\n" +
                    sAverageCOLevelTitle + ": " + sAverageCOReadingPPM + "\n" +
                    sTotalTimeTitle + ": " + sAmbientCOTestTotalTimeMinSecs + "\n" +
                    "--------------------------------\n";
            #endregion

            #region GPS Location, Location Accuracy and App Location
            // The footer uses the printer-specific GPS and app location fields, then trailing
            // newlines add space after the final rule.
            sbuf += ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
                    ReturnCenteredString(32, sGPSAccuracy) + "\n" +
                    ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
                    "--------------------------------\n\n\n";
            #endregion

            bFormatTempForPrinter = false;

            return sbuf;
        }

        #endregion SP700Mini Ambient CO Reading BLE Printer

        #region SP700Mini Ambient CO Reading CSV

        /// <summary>
        /// Appends the ambient report in the same layout as the live CSV. Four label,value rows for
        /// minimum, maximum, average and total time replace the single CO row.
        /// </summary>
        public void CreateSP700MiniAmbientCOReportCSV(StringBuilder asbOutput)
        {
            // Report Header Date/Time, Device, Serial Number, Reference ID (optional), Job ID (optional)
            asbOutput.AppendLine(sDeviceType ?? "");
            asbOutput.AppendLine("");
            // The job row is written only when sJobID is not an exact empty string.
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");

            // Ambient CO Reading Report Title
            asbOutput.AppendLine(sAmbientCOReportTitle ?? "");
            asbOutput.AppendLine("");

            // Minimum, Maximum and Average Readings
            asbOutput.AppendLine(sMinCOLevelTitle + "," + sMinCOReadingPPM);
            asbOutput.AppendLine(sMaxCOLevelTitle + "," + sMaxCOReadingPPM);
            asbOutput.AppendLine(sAverageCOLevelTitle + "," + sAverageCOReadingPPM);
            asbOutput.AppendLine(sTotalTimeTitle + "," + sAmbientCOTestTotalTimeMinSecs);
            asbOutput.AppendLine("");

            // Ambient CO Report GPS Location, Accuracy and the Location the App is Set to
            asbOutput.AppendLine(sGPSLocation ?? "");
            asbOutput.AppendLine(sGPSAccuracy ?? "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }

        #endregion
        #endregion SP700Mini Ambient CO Reading Strings
    }
}
