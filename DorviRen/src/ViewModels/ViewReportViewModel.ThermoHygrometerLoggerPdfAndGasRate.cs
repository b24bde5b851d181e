/*
 * Lays out and formats the current reading as reports, using shared view-model fields for titles
 * and values plus currentReading. The thermo-hygrometer logger report is drawn with PdfSharp onto
 * a caller-supplied XGraphics, moving a Y cursor down the page. It has a header, min/max/average
 * summaries, a three-column table of sub-readings that can spill onto new pages, and a GPS footer.
 * The gas rate report is built three ways: an HTML string, 32-column text for a BLE printer, and
 * CSV lines appended to a caller's StringBuilder. All three branch on currentReading.gasRateType,
 * so METRIC and METRIC2 readings show initial and final readings, while every other type shows the
 * dial type instead.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Text;
using DorviRen.Interfaces;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Draws the whole logger report from the top of the given page. Margins are measured once
        /// from that page. Every block advances dedataFieldStartY by the height it used, so the
        /// order of blocks is the order they appear. The document and gfx are taken by ref because
        /// the table loop and the footer check hand them by ref to CheckIfNewPageNeeded, so any
        /// page change made there reaches the caller too.
        /// </summary>
        public void CreateSP597MiniLoggerThermoHygrometerReportPDF(ref PdfDocument document, ref XGraphics gfx, PdfPage page)
        {
            // Get the default font from the device system settings so the same font can be produced cross devices
            var sDefaultFontNameXamarin = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont(); // Used so we we don't have to specify a specific ttf to load
            // Five fonts, all in the system default family: 12 normal and bold for the table, 14
            // for the summary rows, 20 for header and footer rows, and 50 bold for the title. Each
            // row's height is taken from its font's Height.
            var defaultDocFontNormalSmall = new XFont(sDefaultFontNameXamarin, 12);
            var defaultDocFontBoldSmall = new XFont(sDefaultFontNameXamarin, 12, XFontStyle.Bold);
            var defaultDocFontNormalMedium = new XFont(sDefaultFontNameXamarin, 14);
            var defaultDocFontNormalLarge = new XFont(sDefaultFontNameXamarin, 20);
            var defaultDocFontNormalHugeBold = new XFont(sDefaultFontNameXamarin, 50, XFontStyle.Bold);

            // Set the starting positions
            double dedataFieldStartY = 0;
            double dedataFieldStartX = 0;

            double dedataFieldWidth = 0;
            double dedataFieldHeight = 0;
            // Header and footer limits are 3% in from the top and bottom of the page. On an
            // 842-point-high page they come to about 25.26 and 816.74. They are only passed to
            // CheckIfNewPageNeeded; the title itself starts at Y 0.
            var yposHeaderMargin = ((double)page.Height / 100.0) * 3.0;
            var yposFooterMargin = (double)page.Height - ((double)page.Height / 100.0) * 3.0;
            // Left and right limits are 10% in from each side. On a 595-point-wide page they are
            // 59.5 and 535.5, which gives a field width of 476.
            var xposOffsetMargin = ((double)page.Width / 100.0) * 10.0;
            var xposOffsetMarginRight = (double)page.Width - ((double)page.Width / 100.0) * 10.0;

            // This full width is shared by every label/value row. The label and the value are
            // drawn into the same rectangle, with CenterLeft and CenterRight alignment, so the
            // label hugs the left margin and the value the right.
            dedataFieldWidth = xposOffsetMarginRight - xposOffsetMargin;

            // Create the report PDF

            // SP-597-LT VIEW REPORT TITLE

            dedataFieldStartY = 0;
            dedataFieldStartX = 0;
            dedataFieldHeight = 0;
            // Start Some Report Specific Configurations
            dedataFieldHeight = defaultDocFontNormalHugeBold.Height;
            // The device type title is centred across the content width at the very top. The ?? ""
            // lets a null value draw as blank instead of being passed as null.
            gfx.DrawString(sDeviceType ?? "", defaultDocFontNormalHugeBold, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;

            // Separator pattern: a 15-point gap, a rule across the margins, then a 5-point gap
            // before the next row.
            dedataFieldStartY = dedataFieldStartY + 15;
            gfx.DrawLine(XPens.Black, xposOffsetMargin, (double)dedataFieldStartY, xposOffsetMarginRight, (double)dedataFieldStartY);
            dedataFieldStartY = dedataFieldStartY + 5;

            // ---
            if (sJobID != "")
            {
                // Start Job ID Title, Data
                dedataFieldHeight = defaultDocFontNormalLarge.Height;
                gfx.DrawString(sJobIDTitle + ":", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterRight);
                dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;
            }

            // ---
            // Start Reference ID Title, Data
            dedataFieldHeight = defaultDocFontNormalLarge.Height;
            gfx.DrawString(sReferenceIDTitle + ":", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterRight);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;
            // ---
            // Start Serial Number Title, Data
            dedataFieldHeight = defaultDocFontNormalLarge.Height;
            gfx.DrawString(sSerialNumberTitle + ":", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sSerialNumber ?? "", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterRight);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;
            // ---
            // Start Data Taken Title, Data
            dedataFieldHeight = defaultDocFontNormalLarge.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterRight);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;
            // ---

            dedataFieldStartY = dedataFieldStartY + 5;
            gfx.DrawLine(XPens.Black, xposOffsetMargin, (double)dedataFieldStartY, xposOffsetMarginRight, (double)dedataFieldStartY);
            dedataFieldStartY = dedataFieldStartY + 15;

            // SP-597-LT REPORT TITLE
            dedataFieldHeight = defaultDocFontNormalLarge.Height;
            gfx.DrawString(sLoggerThermoHygrometerReportTitle ?? "", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;

            dedataFieldStartY = dedataFieldStartY + 15;
            gfx.DrawLine(XPens.Black, xposOffsetMargin, (double)dedataFieldStartY, xposOffsetMarginRight, (double)dedataFieldStartY);
            dedataFieldStartY = dedataFieldStartY + 15;

            // ---
            // Start Temperature Title, Data
            dedataFieldHeight = defaultDocFontNormalMedium.Height;
            // Summary rows put the time of the minimum reading in parentheses after the title. The
            // value, already in the current units, sits at the right.
            gfx.DrawString(sLoggerMinTemperatureReadingTitle + " (" + sDateTimeLoggerMinReadingTaken + "):", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerMinTemperatureReadingCurrentUnits ?? "", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterRight);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;

            // ---
            // Start Temperature Title, Data
            dedataFieldHeight = defaultDocFontNormalMedium.Height;
            gfx.DrawString(sLoggerMaxTemperatureReadingTitle + " (" + sDateTimeLoggerMaxReadingTaken + "):", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerMaxTemperatureReadingCurrentUnits ?? "", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterRight);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;

            // Start Temperature Title, Data
            dedataFieldHeight = defaultDocFontNormalMedium.Height;
            // The average row shows sLoggerAverageCount in parentheses where the min and max rows
            // show a time.
            gfx.DrawString(sLoggerAverageTemperatureReadingTitle + " (" + sLoggerAverageCount + "):", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerAverageTemperatureReadingCurrentUnits ?? "", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterRight);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;

            // An extra 15-point gap sets the humidity summary apart from the temperature summary.
            dedataFieldStartY = dedataFieldStartY + 15;
            // Start Humidity Title, Data
            dedataFieldHeight = defaultDocFontNormalMedium.Height;
            // Humidity rows take their times from the Reading2 fields, not from the temperature
            // times.
            gfx.DrawString(sLoggerMinHumidityReadingTitle + " (" + sDateTimeLoggerMinReading2Taken + "):", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerMinHumidityReadingCurrentUnits ?? "", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterRight);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;

            // ---
            // Start Humidity Title, Data
            dedataFieldHeight = defaultDocFontNormalMedium.Height;
            gfx.DrawString(sLoggerMaxHumidityReadingTitle + " (" + sDateTimeLoggerMaxReading2Taken + "):", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerMaxHumidityReadingCurrentUnits ?? "", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterRight);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;

            // Start Humidity Title, Data
            dedataFieldHeight = defaultDocFontNormalMedium.Height;
            // The humidity average shows the same sLoggerAverageCount as the temperature average.
            gfx.DrawString(sLoggerAverageHumidityReadingTitle + " (" + sLoggerAverageCount + "):", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLoggerAverageHumidityReadingCurrentUnits ?? "", defaultDocFontNormalMedium, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.CenterRight);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;
            // END SUCCESSFUL TIME READING SECTION

            dedataFieldStartY = dedataFieldStartY + 15;
            gfx.DrawLine(XPens.Black, xposOffsetMargin, (double)dedataFieldStartY, xposOffsetMarginRight, (double)dedataFieldStartY);
            // A 30-point gap comes before the table header.
            dedataFieldStartY = dedataFieldStartY + 30;

            // Column Titles
            dedataFieldWidth = dedataFieldWidth / 3;
            dedataFieldStartX = xposOffsetMargin;

            // ---
            dedataFieldHeight = defaultDocFontBoldSmall.Height;
            dedataFieldStartX = xposOffsetMargin;
            // Column headers use the bold 12-point font, each centred in its own column.
            gfx.DrawString(sDateTimeTakenTitle ?? "", defaultDocFontBoldSmall, XBrushes.Black, new XRect(dedataFieldStartX, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
            dedataFieldStartX = xposOffsetMargin + dedataFieldWidth;
            gfx.DrawString(sTemperatureWithUnitsTitle ?? "", defaultDocFontBoldSmall, XBrushes.Black, new XRect(dedataFieldStartX, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
            dedataFieldStartX = dedataFieldStartX + dedataFieldWidth;
            gfx.DrawString(sHumidityWithUnitsTitle ?? "", defaultDocFontBoldSmall, XBrushes.Black, new XRect(dedataFieldStartX, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;
            // ---

            dedataFieldHeight = defaultDocFontNormalSmall.Height;
            // One table row per sub-reading, in list order. With an empty list only the header row
            // is drawn.
            foreach (var subreading in currentReading.subReadings)
            {
                //Start New Time, Temperature Humidity
                dedataFieldStartX = xposOffsetMargin; // Reset this for each new time, Temp Data Row
                // Each cell's text comes from a helper method given the sub-reading. A null result
                // draws as blank.
                gfx.DrawString(GetSubReadingDateTimeTaken(subreading) ?? "", defaultDocFontNormalSmall, XBrushes.Black, new XRect(dedataFieldStartX, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
                dedataFieldStartX = xposOffsetMargin + dedataFieldWidth;
                gfx.DrawString(GetSubReadingTemperatureNoUnits(subreading) ?? "", defaultDocFontNormalSmall, XBrushes.Black, new XRect(dedataFieldStartX, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
                dedataFieldStartX = dedataFieldStartX + dedataFieldWidth;
                gfx.DrawString(GetSubReadingHumidityNoUnits(subreading) ?? "", defaultDocFontNormalSmall, XBrushes.Black, new XRect(dedataFieldStartX, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
                //End Time, Temperature Humidity
                dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;
                // The check runs after the cursor moves past the row, with one row's height as the
                // space needed. dedataFieldStartY is passed by ref, so it can be moved when a new
                // page is begun.
                CheckIfNewPageNeeded(ref gfx, ref document, dedataFieldHeight, yposHeaderMargin, yposFooterMargin, ref dedataFieldStartY);
            }

            // Restores the full content width that was divided by three for the table.
            dedataFieldWidth = xposOffsetMarginRight - xposOffsetMargin;
            dedataFieldHeight = defaultDocFontNormalLarge.Height;
            // This matches the footer exactly: 35 covers the 30-point gap plus the 5 after the
            // rule, then three 20-point rows, then the final 5 and the 5 after the last rule. If
            // the font height were 23, that makes 35 + 69 + 10 = 114 points. This keeps the whole
            // footer on one page.
            var fCalcNeededDocumentSpaceFooter = 35 + dedataFieldHeight * 3 + 5 + 5; // Adding in some more spacing between bottom temperature grid and Device, GPS Location, Accuracy data, some constants added for padding
            // Checked once before the footer's first gap, so the rows after it don't need their
            // own page checks.
            CheckIfNewPageNeeded(ref gfx, ref document, fCalcNeededDocumentSpaceFooter, yposHeaderMargin, yposFooterMargin, ref dedataFieldStartY);

            dedataFieldStartY = dedataFieldStartY + 30;
            gfx.DrawLine(XPens.Black, xposOffsetMargin, (double)dedataFieldStartY, xposOffsetMarginRight, (double)dedataFieldStartY);
            dedataFieldStartY = dedataFieldStartY + 5;

            // ------------------
            // START GPS LOCATION

            // ------------
            // Start Device GPS Location, Accuracy Fields
            if (sGPSLocation != "")
            { // Don't print it if it doesn't exist
                // Only the GPS location row can be left out. The accuracy and app location rows
                // below are always drawn, even when empty.
                dedataFieldHeight = defaultDocFontNormalLarge.Height;
                gfx.DrawString(sGPSLocation ?? "", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
                dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;
            }

            dedataFieldHeight = defaultDocFontNormalLarge.Height;
            gfx.DrawString(sGPSAccuracy ?? "", defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;

            // ------------
            // Start Report Generated Location Field

            dedataFieldHeight = defaultDocFontNormalLarge.Height;
            // String concatenation turns a null sAppLocation into nothing, so no ?? guard is
            // needed here.
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, defaultDocFontNormalLarge, XBrushes.Black, new XRect(xposOffsetMargin, dedataFieldStartY, dedataFieldWidth, dedataFieldHeight), XStringFormats.Center);
            dedataFieldStartY = dedataFieldStartY + dedataFieldHeight;

            // --

            dedataFieldStartY = dedataFieldStartY + 5;
            // The closing rule ends the footer. Nothing more is drawn after it.
            gfx.DrawLine(XPens.Black, xposOffsetMargin, (double)dedataFieldStartY, xposOffsetMarginRight, (double)dedataFieldStartY);
            dedataFieldStartY = dedataFieldStartY + 5;

            // END GPS LOCATION
            // ------------------
        }

        /// <summary>
        /// Builds the gas rate report as one HTML string by concatenation, inserting field values
        /// as they stand. Rows are div elements with the title at the left and the value in a span
        /// floated right.
        /// </summary>
        public string GetGasRateReadingReportInHtml()
        {
            string sResult = "<div style=\"width: 100%\">\n";

            // The report title is a centred h1, followed by a horizontal rule.
            sResult = sResult + "<h1><center>" + sGasRateReportTitle + "</center></h1>\n";
            sResult = sResult + "<hr>\n";

            // As in the other outputs, the job row is left out only when sJobID is the empty
            // string.
            if (sJobID != "")
                sResult = sResult + "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";

            // The METRIC and METRIC2 branch lists initial and final readings; the other branch
            // lists the dial type in their place. All other rows are the same in both branches, so
            // a change to a shared row has to be made in both.
            if (currentReading.gasRateType == GASRATETYPE.METRIC ||
                currentReading.gasRateType == GASRATETYPE.METRIC2)
            {
                sResult = sResult + "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n";
                sResult = sResult + "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n";
                sResult = sResult + "<hr>\n";
                sResult = sResult + "<div>" + sInitialReadingTitle + ":<span style=\"float:right\">" + sInitialReading + "</span></div>\n";
                sResult = sResult + "<div>" + sFinalReadingTitle + ":<span style=\"float:right\">" + sFinalReading + "</span></div>\n";
                sResult = sResult + "<div>" + sFuelTypeTitle + ":<span style=\"float:right\">" + sFuelType + "</span></div>\n";
                sResult = sResult + "<div>" + sElapsedTitle + ":<span style=\"float:right\">" + sElapsedTimeSecs + "</span></div>\n";
                sResult = sResult + "<hr>\n";
                // Two rows share sGasRateTitle. They differ only in their value fields,
                // sGasRateReadingM3H and sGasRateReadingFT3H.
                sResult = sResult + "<div>" + sGasRateTitle + ":<span style=\"float:right\">" + sGasRateReadingM3H + "</span></div>\n";
                sResult = sResult + "<div>" + sGasRateTitle + ":<span style=\"float:right\">" + sGasRateReadingFT3H + "</span></div>\n";
                sResult = sResult + "<div>" + sKWGrossTitle + ":<span style=\"float:right\">" + sKWGross + "</span></div>\n";
                sResult = sResult + "<div>" + sKWNetTitle + ":<span style=\"float:right\">" + sKWNet + "</span></div>\n";
                sResult = sResult + "<hr>\n";
                // Footer rows are centred and always written here, even when the GPS location is
                // empty, unlike the PDF report.
                sResult = sResult + "<div><center>" + sGPSLocation + "</center></div>\n";
                sResult = sResult + "<div><center>" + sGPSAccuracy + "</center></div>\n";
                sResult = sResult + "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n";
                sResult = sResult + "<hr>\n";
            }
            else
            {
                sResult = sResult + "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n";
                sResult = sResult + "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n";
                sResult = sResult + "<hr>\n";
                // Only this branch shows the dial type, in place of the initial and final
                // readings.
                sResult = sResult + "<div>" + sDialTypeTitle + ":<span style=\"float:right\">" + sDialType + "</span></div>\n";
                sResult = sResult + "<div>" + sFuelTypeTitle + ":<span style=\"float:right\">" + sFuelType + "</span></div>\n";
                sResult = sResult + "<div>" + sElapsedTitle + ":<span style=\"float:right\">" + sElapsedTimeSecs + "</span></div>\n";
                sResult = sResult + "<hr>\n";
                sResult = sResult + "<div>" + sGasRateTitle + ":<span style=\"float:right\">" + sGasRateReadingM3H + "</span></div>\n";
                sResult = sResult + "<div>" + sGasRateTitle + ":<span style=\"float:right\">" + sGasRateReadingFT3H + "</span></div>\n";
                sResult = sResult + "<div>" + sKWGrossTitle + ":<span style=\"float:right\">" + sKWGross + "</span></div>\n";
                sResult = sResult + "<div>" + sKWNetTitle + ":<span style=\"float:right\">" + sKWNet + "</span></div>\n";
                sResult = sResult + "<hr>\n";
                sResult = sResult + "<div><center>" + sGPSLocation + "</center></div>\n";
                sResult = sResult + "<div><center>" + sGPSAccuracy + "</center></div>\n";
                sResult = sResult + "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n";
                sResult = sResult + "<hr>\n";
            }

            return sResult;
        }

        /// <summary>
        /// Builds plain text for a BLE printer line by line. ReturnCenteredString is given a width
        /// of 32 for centred lines, and other rows are written as "title: value" without padding.
        /// </summary>
        public string GetGasRateReadingReportForBLEPrinter()
        {
            // The flag is raised before any report field is read and lowered just before
            // returning, so it holds only while this text is built.
            bFormatTempForPrinter = true; // Set flag to TRUE so it formats the reading labels and data for how our printer expects it vers the normal sNormalText for iOS

            string sResult = ReturnCenteredString(32, sGasRateReportTitle) + "\n";
            sResult = sResult + "--------------------------------\n";

            if (sJobID != "")
                sResult = sResult + sJobIDTitle + ": " + sJobID + "\n";

            if (currentReading.gasRateType == GASRATETYPE.METRIC ||
                currentReading.gasRateType == GASRATETYPE.METRIC2)
            {
                sResult = sResult + sReferenceIDTitle + ": " + sReferenceID + "\n";
                // The date and time goes on its own line under its title instead of after a colon
                // on the same line.
                sResult = sResult + sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n";
                sResult = sResult + "--------------------------------\n";
                sResult = sResult + sInitialReadingTitle + ": " + sInitialReading + "\n";
                sResult = sResult + sFinalReadingTitle + ": " + sFinalReading + "\n";
                sResult = sResult + sFuelTypeTitle + ": " + sFuelType + "\n";
                sResult = sResult + sElapsedTitle + ": " + sElapsedTimeSecs + "\n";

                sResult = sResult + "--------------------------------\n";
                sResult = sResult + sGasRateTitle + ": " + sGasRateReadingM3H + "\n";
                sResult = sResult + sGasRateTitle + ": " + sGasRateReadingFT3H + "\n";
                sResult = sResult + sKWGrossTitle + ": " + sKWGross + "\n";
                sResult = sResult + sKWNetTitle + ": " + sKWNet + "\n";
                sResult = sResult + "--------------------------------\n";
                // The footer uses sGPSLocationForPrinter and sReportProducedWithAppLocation, not
                // the sGPSLocation and title-plus-sAppLocation pair used in the HTML and CSV
                // reports. The location line is always printed.
                sResult = sResult + ReturnCenteredString(32, sGPSLocationForPrinter) + "\n";
                sResult = sResult + ReturnCenteredString(32, sGPSAccuracy) + "\n";
                sResult = sResult + ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n";
                sResult = sResult + "--------------------------------\n";
                // Three trailing newlines feed blank paper after the last rule.
                sResult = sResult + "\n\n\n"; // A little bump on the receipt at the end
            }
            else
            {
                sResult = sResult + sReferenceIDTitle + ": " + sReferenceID + "\n";
                sResult = sResult + sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n";
                sResult = sResult + "--------------------------------\n";
                // This branch prints the dial type where the metric branch prints initial and
                // final readings.
                sResult = sResult + sDialTypeTitle + ": " + sDialType + "\n";
                sResult = sResult + sFuelTypeTitle + ": " + sFuelType + "\n";
                sResult = sResult + sElapsedTitle + ": " + sElapsedTimeSecs + "\n";

                sResult = sResult + "--------------------------------\n";
                sResult = sResult + sGasRateTitle + ": " + sGasRateReadingM3H + "\n";
                sResult = sResult + sGasRateTitle + ": " + sGasRateReadingFT3H + "\n";
                sResult = sResult + sKWGrossTitle + ": " + sKWGross + "\n";
                sResult = sResult + sKWNetTitle + ": " + sKWNet + "\n";
                sResult = sResult + "--------------------------------\n";
                sResult = sResult + ReturnCenteredString(32, sGPSLocationForPrinter) + "\n";
                sResult = sResult + ReturnCenteredString(32, sGPSAccuracy) + "\n";
                sResult = sResult + ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n";
                sResult = sResult + "--------------------------------\n";
                sResult = sResult + "\n\n\n"; // A little bump on the receipt at the end
            }

            // Clearing the flag returns later reads of the fields to their normal formatting.
            bFormatTempForPrinter = false;

            return sResult;
        }

        /// <summary>
        /// Appends the gas rate report to the caller's builder and does not clear it first, so any
        /// existing content stays in front. Rows are written as "title,value", with blank lines
        /// between sections.
        /// </summary>
        public void CreateGasRateReadingReportCSV(StringBuilder asbOutput)
        {
            // Report Title
            asbOutput.AppendLine(sGasRateReportTitle);
            // The blank line after the title splits the CSV into sections. Each later section
            // boundary is another empty AppendLine.
            asbOutput.AppendLine("");

            if (sJobID != "")
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);

            // The branches follow the same split as the HTML and printer reports: initial and
            // final readings for METRIC and METRIC2, dial type otherwise.
            if (currentReading.gasRateType == GASRATETYPE.METRIC ||
                currentReading.gasRateType == GASRATETYPE.METRIC2)
            {
                asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
                asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
                asbOutput.AppendLine("");
                asbOutput.AppendLine(sInitialReadingTitle + "," + sInitialReading);
                asbOutput.AppendLine(sFinalReadingTitle + "," + sFinalReading);
                asbOutput.AppendLine(sFuelTypeTitle + "," + sFuelType);
                asbOutput.AppendLine(sElapsedTitle + "," + sElapsedTimeSecs);

                asbOutput.AppendLine("");
                // The two gas rate rows carry the same title in the first column; only the value
                // column tells them apart.
                asbOutput.AppendLine(sGasRateTitle + "," + sGasRateReadingM3H);
                asbOutput.AppendLine(sGasRateTitle + "," + sGasRateReadingFT3H);
                asbOutput.AppendLine(sKWGrossTitle + "," + sKWGross);
                asbOutput.AppendLine(sKWNetTitle + "," + sKWNet);
                asbOutput.AppendLine("");
                // GPS location and accuracy are written as single-cell lines, while the app
                // location is written as a title,value pair.
                asbOutput.AppendLine(sGPSLocation);
                asbOutput.AppendLine(sGPSAccuracy);
                asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
            }
            else
            {
                asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
                asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
                asbOutput.AppendLine("");
                // Only the non-metric branch writes the dial type row.
                asbOutput.AppendLine(sDialTypeTitle + "," + sDialType);
                asbOutput.AppendLine(sFuelTypeTitle + "," + sFuelType);
                asbOutput.AppendLine(sElapsedTitle + "," + sElapsedTimeSecs);

                asbOutput.AppendLine("");
                asbOutput.AppendLine(sGasRateTitle + "," + sGasRateReadingM3H);
                asbOutput.AppendLine(sGasRateTitle + "," + sGasRateReadingFT3H);
                asbOutput.AppendLine(sKWGrossTitle + "," + sKWGross);
                asbOutput.AppendLine(sKWNetTitle + "," + sKWNet);
                asbOutput.AppendLine("");
                asbOutput.AppendLine(sGPSLocation);
                asbOutput.AppendLine(sGPSAccuracy);
                asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
            }
        }
    }
}
