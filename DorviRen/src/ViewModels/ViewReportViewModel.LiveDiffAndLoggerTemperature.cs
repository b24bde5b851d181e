/*
 * Builds the live, differential and logger temperature reports for SP341 or SP323 Mini readings in
 * four output forms: a PDF page drawn with PdfSharp, an HTML fragment, plain text for a 32-column
 * BLE printer, and CSV lines added to a caller's StringBuilder. Every form reads the same string
 * fields of this partial view model (titles and values), so those must be filled before any method
 * is called. The PDF methods move a running Y coordinate down the page by each row's font height
 * plus fixed gaps, and draw rules between sections. The printer methods keep bFormatTempForPrinter
 * true only while their string is built, and the logger reports add one row per entry in
 * currentReading.subReadings.
 */
using Xamarin.Forms;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using DorviRen.Interfaces;
using DorviRen.Models;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        #region Public methods
    #region IR Temperature Reading (SP341 or SP323 Mini)
        //
        // We are given a valid xGraphics to draw on and a valid page.
        //
        // --Draw the header
        // --Draw the raw temperature reading
        // --Draw the footer
        //
        public void CreateSP341OrSP323MiniLiveTempReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // The font family comes from the platform's ISystemHelper implementation, resolved
            // through the Xamarin.Forms DependencyService, so the PDF uses whatever default font
            // each platform reports.
            string sFontName = Xamarin.Forms.DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

            // The 20-point normal font sets the height of every ordinary row: its Height becomes
            // both the row rectangle's height and the amount Y moves after the row.
            XFont xNormalFont = new XFont(sFontName, 20);
            XFont xBoldFont = new XFont(sFontName, 20, XFontStyle.Bold);
            XFont xItalicFont = new XFont(sFontName, 20, XFontStyle.Italic);
            // The 50-point bold font is used only for the device-type heading at the top.
            XFont xEnormousBoldFont = new XFont(sFontName, 50, XFontStyle.Bold);

            //
            // X and Y are coordinates. You start counting at the upper left hand corner of the device, and increase Y as you draw the report
            // Y is incremented as each line of the report is printed. Move it down by the font height after printing the line
            //
            double dCurrentY = 0;

            //
            // Page border is drawn as a pct of the PAGE width.
            //
            double dReportWidthPct = ((double)page.Width / 100.0); // The total margin allowed
            // Each side margin is 10% of the page width. For a 600-point-wide page, left = 60,
            // right = 600 - 60 = 540, and the usable width is 480.
            double dLeftBorder = ((double)page.Width / 100.0) * 10.0; // The start of the printable text
            double dRightBorder = ((double)page.Width) - (((double)page.Width / 100.0) * 10.0); // The end of the printable text
            // Every row is drawn into a rectangle of this width starting at dLeftBorder, so
            // CenterLeft and CenterRight place a title and its value at opposite edges of the same
            // band.
            double dSectionBorderWidth = dRightBorder - dLeftBorder; // The actual width of the white space in the report

            // Holds the height of the row being drawn; it is set before each DrawString and then
            // added to dCurrentY.
            double dSizeHolder = 0;

            //
            // Our reports always have 15px from the top border to the first item
            //
            dCurrentY = dCurrentY + 15;

            {
                //
                // Device type
                //
                dSizeHolder = xEnormousBoldFont.Height;

                // Appending "" turns a null sDeviceType into an empty string before drawing.
                // Center alignment centres the text both across the band and within the
                // rectangle's height.
                gfx.DrawString(sDeviceType + "", xEnormousBoldFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.Center);

                // After the heading, Y = 15 + heading height; the next 15 points of margin put the
                // first rule below the text rather than through it.
                dCurrentY = dCurrentY + dSizeHolder;

                // Device type margins
                dCurrentY = dCurrentY + 15;

                // Line
                gfx.DrawLine(XPens.Black, new XPoint(dLeftBorder, dCurrentY), new XPoint(dRightBorder, dCurrentY));
            }

            //
            // Immediately adjacent lower lines need a reduced measurement of 5px
            //
            dCurrentY = dCurrentY + 5;

            {
                //
                // Job id
                //
                // Run the normal font through to get the height
                //
                if (sJobID != "")
                {
                    //
                    // JobID, SerialNumber, TimeTaken are all  done the same way
                    //
                    dSizeHolder = xNormalFont.Height;

                    // The title and value share one rectangle, one left-aligned and one
                    // right-aligned, so they read as a single label/value row.
                    gfx.DrawString(sJobIDTitle + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);
                    gfx.DrawString(sJobID + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                    // Y advances only when the job row is drawn, so an empty sJobID leaves no
                    // blank gap before the reference row.
                    dCurrentY = dCurrentY + dSizeHolder;
                }
            }

            {
                //
                // Reference id
                //
                dSizeHolder = xNormalFont.Height;

                // Unlike the job id, the reference id row is drawn unconditionally, even when its
                // value is empty.
                gfx.DrawString(sReferenceIDTitle + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);
                gfx.DrawString(sReferenceID + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                dCurrentY = dCurrentY + dSizeHolder;
            }

            {
                //
                // Serial number
                //
                dSizeHolder = xNormalFont.Height;

                // Serial number row: same left-title and right-value pattern, drawn directly below
                // the previous row with no extra gap.
                gfx.DrawString(sSerialNumberTitle + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);
                gfx.DrawString(sSerialNumber + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                dCurrentY = dCurrentY + dSizeHolder;
            }

            {
                //
                // Date and time
                //
                dSizeHolder = xNormalFont.Height;

                // Date/time row. The 5-point gap after it keeps the rule that closes the header
                // block off the text baseline.
                gfx.DrawString(sDateTimeTakenTitle + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);
                gfx.DrawString(sDateTimeReadingTaken + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                dCurrentY = dCurrentY + dSizeHolder;

                // Line
                dCurrentY = dCurrentY + 5;

                // This rule closes the header block. Everything above it follows the same sequence
                // in the differential PDF below.
                gfx.DrawLine(XPens.Black, new XPoint(dLeftBorder, dCurrentY), new XPoint(dRightBorder, dCurrentY));
            }

            //
            // Now the report starts
            //
            dCurrentY = dCurrentY + 15;

            {
                dSizeHolder = xNormalFont.Height;

                // The report title is centred on its own row, with 15 points of space above it and
                // 15 below before the next rule.
                gfx.DrawString(sLiveTemperatureReportTitle + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.Center);

                dCurrentY = dCurrentY + dSizeHolder;

                // Line
                dCurrentY = dCurrentY + 15;

                // Rule under the title. The temperature block that follows starts a further 30
                // points down.
                gfx.DrawLine(XPens.Black, new XPoint(dLeftBorder, dCurrentY), new XPoint(dRightBorder, dCurrentY));
            }

            {
                // Provide more margin for important temperature report
                dCurrentY = dCurrentY + 30;

                //
                // Label
                //
                dSizeHolder = xNormalFont.Height;

                // The temperature row gets 30 points of space above and below. Its value is drawn
                // right-aligned in the same rectangle as the label.
                gfx.DrawString(sTemperatureTitle + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);

                //
                // Temperature taken
                //
                gfx.DrawString(sTemperatureReadingCurrentUnits + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                // Y moves past the temperature row; 30 more points then place the rule that ends
                // the reading block.
                dCurrentY = dCurrentY + dSizeHolder;

                // Line
                dCurrentY = dCurrentY + 30;

                // Rule below the reading. The footer rows start 5 points under it.
                gfx.DrawLine(XPens.Black, new XPoint(dLeftBorder, dCurrentY), new XPoint(dRightBorder, dCurrentY));
            }

            {
                //
                // Immediately adjacent lower lines need a reduced measurement of 5px
                //
                dCurrentY = dCurrentY + 5;

                //
                // Next section is stacked, centered labels with no label/reading format but a value
                //
                if (sGPSLocation != "")
                {
                    // GPS location is drawn only when non-empty, and Y advances only in that case.
                    dSizeHolder = xNormalFont.Height;

                    gfx.DrawString(sGPSLocation + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.Center);

                    dCurrentY = dCurrentY + dSizeHolder;
                }

                {
                    // GPS accuracy is drawn on every call, centred, even when sGPSLocation was
                    // skipped.
                    dSizeHolder = xNormalFont.Height;

                    gfx.DrawString(sGPSAccuracy + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.Center);

                    dCurrentY = dCurrentY + dSizeHolder;
                }

                {
                    dSizeHolder = xNormalFont.Height;

                    // Shows the app-location title and value joined with ": " on one centred row.
                    gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.Center);

                    dCurrentY = dCurrentY + dSizeHolder;
                }
            }

            {
                //
                // At end of report, lines start as normal
                //
                dCurrentY = dCurrentY + 5;

                // Draw the line that ends the report
                gfx.DrawLine(XPens.Black, new XPoint(dLeftBorder, dCurrentY), new XPoint(dRightBorder, dCurrentY));

                dCurrentY = dCurrentY + 5;
            }
        }
        #endregion

    #region Diff Temp Reading (SP341 or SP323 Mini)
        /// <summary>
        /// Returns an HTML fragment for the differential report. Each label/value row is a div with
        /// the value in a right-floated span, sections are split by hr elements, and headings and
        /// footer lines are centred.
        /// </summary>
        public string GetSP341OrSP323MiniDiffTempReadingReportInHtml()
        {
            string sHTMLReportPrinter = "<div style=\"width: 100%\">\n" +
                "<h1><center>" + sDeviceType + "</center></h1>\n" +
                "<hr>\n";
            // The job id div is added only when sJobID is not the empty string, matching the PDF
            // and printer versions.
            if (sJobID != "")
            {
                sHTMLReportPrinter = sHTMLReportPrinter + "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            // The difference value's span gets its CSS colour from GetHtmlDiffTempTextColor, so
            // that value alone can be coloured while the two raw readings stay in the default
            // colour.
            sHTMLReportPrinter = sHTMLReportPrinter + "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n" +
                "<div>" + sSerialNumberTitle + ":<span style=\"float:right\">" + sSerialNumber + "</span></div>\n" +
                "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n" +
                "<hr>\n" +
                "<p><center><b>" + sDiffTempReportTitle + "</b></center></p>\n" +
                "<hr>\n" +
                "<div>" + sTemperature1Title + ":<span style=\"float:right\">" + sTemperature1ReadingCurrentUnits + "</span></div>\n" +
                "<div>" + sTemperature2Title + ":<span style=\"float:right\">" + sTemperature2ReadingCurrentUnits + "</span></div>\n" +
                "<div>" + sTemperatureDifferenceTitle + ":<span style=\"float:right; color:" + GetHtmlDiffTempTextColor + "\">" + sTemperatureDifferenceReadingCurrentUnits + "</span></div>\n" +
                "<hr>\n" +
                "<div><center>" + sGPSLocation + "</center></div>\n" +
                "<div><center>" + sGPSAccuracy + "</center></div>\n" +
                "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +
                "<hr>\n";

            // The footer always includes the GPS location div, even when it is empty, unlike the
            // PDF, which skips an empty location.
            return sHTMLReportPrinter;
        }
        
        /// <summary>
        /// Returns plain text for a 32-column BLE printer. ReturnCenteredString is given a width of
        /// 32 each time, and every line ends with "\n".
        /// </summary>
        public string GetSP341OrSP323MiniDiffTempReadingReportForBLEPrinter()
        {
            // The flag is set before any field is read for the printout, and is cleared again just
            // before the string is returned.
            bFormatTempForPrinter = true;

            // The device type is centred to 32 columns, followed by a dashed rule.
            string sBLEPrinterString = ReturnCenteredString(32, sDeviceType) + "\n" +
                "--------------------------------\n";
            if (sJobID != "")
            {
                sBLEPrinterString = sBLEPrinterString + sJobIDTitle + ": " + sJobID + "\n";
            }
            // Unlike the other rows, the date/time title and its value go on separate lines. The
            // footer uses sGPSLocationForPrinter and sReportProducedWithAppLocation instead of the
            // HTML/PDF fields. The three trailing newlines add blank lines after the last rule.
            sBLEPrinterString = sBLEPrinterString + sReferenceIDTitle + ": " + sReferenceID + "\n" +
                sSerialNumberTitle + ": " + sSerialNumber + "\n" +
                sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n" +
                "--------------------------------\n" +
                ReturnCenteredString(32, sDiffTempReportTitle) + "\n" +
                "--------------------------------\n" +
                sTemperature1Title + ": " + sTemperature1ReadingCurrentUnits + "\n" +
                sTemperature2Title + ": " + sTemperature2ReadingCurrentUnits + "\n" +
                sTemperatureDifferenceTitle + ": " + sTemperatureDifferenceReadingCurrentUnits + "\n" +
                "--------------------------------\n" +
                ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
                ReturnCenteredString(32, sGPSAccuracy) + "\n" +
                ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
                "--------------------------------\n" +
                "\n\n\n";

            // Puts the flag back to false so later reads outside printer output see it unset.
            bFormatTempForPrinter = false;

            return sBLEPrinterString;
        }

        /// <summary>
        /// Appends the differential report to the caller's StringBuilder as CSV. It never clears
        /// the builder, so several reports can be written into one output. Label/value rows are
        /// "title,value", and empty lines separate the sections.
        /// </summary>
        public void CreateSP341OrSP323MiniDiffTempReportCSV(System.Text.StringBuilder asbOutput)
        {
            // The first line holds only the device type. Appending "" turns null into an empty
            // line.
            asbOutput.AppendLine(sDeviceType + "");
            asbOutput.AppendLine("");

            // As in the other forms, the job id row appears only when sJobID is not empty.
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");

            // Report title on its own line, followed by a blank line before the three temperature
            // rows.
            asbOutput.AppendLine(sDiffTempReportTitle + "");
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sTemperature1Title + "," + sTemperature1ReadingCurrentUnits);
            asbOutput.AppendLine(sTemperature2Title + "," + sTemperature2ReadingCurrentUnits);
            // The difference row holds only the value text. The colour used in the HTML and PDF
            // forms has no CSV equivalent.
            asbOutput.AppendLine(sTemperatureDifferenceTitle + "," + sTemperatureDifferenceReadingCurrentUnits);
            asbOutput.AppendLine("");

            // The GPS lines are written on every call, so an empty location still yields an empty
            // line.
            asbOutput.AppendLine(sGPSLocation + "");
            asbOutput.AppendLine(sGPSAccuracy + "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }
        
        //
        // We are given a valid xGraphics to draw on and a valid page.
        //
        // --Draw the header
        // --Draw the raw temperature reading
        // --Draw the footer
        //
        public void CreateSP341OrSP323MiniDiffTempReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // Lays out the page exactly like the live PDF above, except that the single
            // temperature row is replaced by three: first reading, second reading and difference.
            string sFontName = Xamarin.Forms.DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

            XFont xNormalFont = new XFont(sFontName, 20);
            XFont xBoldFont = new XFont(sFontName, 20, XFontStyle.Bold);
            XFont xItalicFont = new XFont(sFontName, 20, XFontStyle.Italic);
            XFont xEnormousBoldFont = new XFont(sFontName, 50, XFontStyle.Bold);

            //
            // X and Y are coordinates. You start counting at the upper left hand corner of the device, and increase Y as you draw the report
            // Y is incremented as each line of the report is printed. Move it down by the font height after printing the line
            //
            double dCurrentY = 0;

            //
            // Page border is drawn as a pct of the PAGE width.
            //
            double dReportWidthPct = ((double)page.Width / 100.0); // The total margin allowed
            // Same 10% margins as the live report. On a 600-point page, text spans 60 to 540.
            double dLeftBorder = ((double)page.Width / 100.0) * 10.0; // The start of the printable text
            double dRightBorder = ((double)page.Width) - (((double)page.Width / 100.0) * 10.0); // The end of the printable text
            // All rows use this band width, so labels align to the left margin and values to the
            // right.
            double dSectionBorderWidth = dRightBorder - dLeftBorder; // The actual width of the white space in the report

            // Reused for each row's height before Y advances.
            double dSizeHolder = 0;

            //
            // Our reports always have 15px from the top border to the first item
            //
            dCurrentY = dCurrentY + 15;

            {
                //
                // Device type
                //
                dSizeHolder = xEnormousBoldFont.Height;

                // The centred device-type heading uses the 50-point font. Y then moves by its
                // height plus 15 before the first rule.
                gfx.DrawString(sDeviceType + "", xEnormousBoldFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.Center);

                dCurrentY = dCurrentY + dSizeHolder;

                // Device type margins
                dCurrentY = dCurrentY + 15;

                // Line
                gfx.DrawLine(XPens.Black, new XPoint(dLeftBorder, dCurrentY), new XPoint(dRightBorder, dCurrentY));
            }

            //
            // Immediately adjacent lower lines need a reduced measurement of 5px
            //
            dCurrentY = dCurrentY + 5;

            {
                //
                // Job id
                //
                // Run the normal font through to get the height
                //
                if (sJobID != "")
                {
                    //
                    // JobID, SerialNumber, TimeTaken are all  done the same way
                    //
                    dSizeHolder = xNormalFont.Height;

                    // The job id row is drawn only when sJobID is non-empty; Y advances only
                    // inside this block.
                    gfx.DrawString(sJobIDTitle + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);
                    gfx.DrawString(sJobID + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                    dCurrentY = dCurrentY + dSizeHolder;
                }
            }

            {
                //
                // Reference id
                //
                dSizeHolder = xNormalFont.Height;

                // The reference, serial and date/time rows follow with no gaps between them, each
                // advancing Y by one normal font height.
                gfx.DrawString(sReferenceIDTitle + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);
                gfx.DrawString(sReferenceID + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                dCurrentY = dCurrentY + dSizeHolder;
            }

            {
                //
                // Serial number
                //
                dSizeHolder = xNormalFont.Height;

                gfx.DrawString(sSerialNumberTitle + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);
                gfx.DrawString(sSerialNumber + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                dCurrentY = dCurrentY + dSizeHolder;
            }

            {
                //
                // Date and time
                //
                dSizeHolder = xNormalFont.Height;

                gfx.DrawString(sDateTimeTakenTitle + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);
                gfx.DrawString(sDateTimeReadingTaken + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                // Y moves past the date/time row, then 5 points more before the rule that closes
                // the header block.
                dCurrentY = dCurrentY + dSizeHolder;

                // Line
                dCurrentY = dCurrentY + 5;

                gfx.DrawLine(XPens.Black, new XPoint(dLeftBorder, dCurrentY), new XPoint(dRightBorder, dCurrentY));
            }

            //
            // Now the report starts
            //
            dCurrentY = dCurrentY + 15;

            {
                dSizeHolder = xNormalFont.Height;

                // Centred differential-report title, with 15 points of space before the rule below
                // it.
                gfx.DrawString(sDiffTempReportTitle + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.Center);

                dCurrentY = dCurrentY + dSizeHolder;

                // Line
                dCurrentY = dCurrentY + 15;

                // Rule under the title. The three reading rows start 30 points below it.
                gfx.DrawLine(XPens.Black, new XPoint(dLeftBorder, dCurrentY), new XPoint(dRightBorder, dCurrentY));
            }

            {
                // Provide more margin for important temperature report
                dCurrentY = dCurrentY + 30;

                //
                // First temperature label
                //
                dSizeHolder = xNormalFont.Height;

                // The three reading rows are stacked with no gaps between them: each advances Y by
                // one normal font height, and only the last is followed by the 30-point gap and
                // rule.
                gfx.DrawString(sTemperature1Title + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);

                //
                // First temperature reading
                //
                gfx.DrawString(sTemperature1ReadingCurrentUnits + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                dCurrentY = dCurrentY + dSizeHolder;
            }

            {
                //
                // Second temperature label
                //
                dSizeHolder = xNormalFont.Height;

                // The second reading row reuses the same rectangle geometry at the new Y.
                gfx.DrawString(sTemperature2Title + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);

                //
                // Second temperature reading
                //
                gfx.DrawString(sTemperature2ReadingCurrentUnits + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                dCurrentY = dCurrentY + dSizeHolder;
            }

            {
                //
                // Third temperature label
                //
                dSizeHolder = xNormalFont.Height;

                // Only the difference value is drawn with GetPDFDiffTempTextColor instead of
                // black, mirroring the coloured span in the HTML version.
                gfx.DrawString(sTemperatureDifferenceTitle + ":", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterLeft);

                //
                // Third temperature reading
                //
                gfx.DrawString(sTemperatureDifferenceReadingCurrentUnits + "", xNormalFont, GetPDFDiffTempTextColor, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.CenterRight);

                // After the difference row, Y moves 30 more points to the rule that ends the
                // reading block.
                dCurrentY = dCurrentY + dSizeHolder;

                // Line
                dCurrentY = dCurrentY + 30;

                gfx.DrawLine(XPens.Black, new XPoint(dLeftBorder, dCurrentY), new XPoint(dRightBorder, dCurrentY));
            }

            {
                //
                // Immediately adjacent lower lines need a reduced measurement of 5px
                //
                dCurrentY = dCurrentY + 5;

                //
                // Next section is stacked, centered labels with no label/reading format but a value
                //
                if (sGPSLocation != "")
                {
                    // GPS location is skipped when empty; accuracy and app location below are
                    // always drawn.
                    dSizeHolder = xNormalFont.Height;

                    gfx.DrawString(sGPSLocation + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.Center);

                    dCurrentY = dCurrentY + dSizeHolder;
                }

                {
                    dSizeHolder = xNormalFont.Height;

                    gfx.DrawString(sGPSAccuracy + "", xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.Center);

                    dCurrentY = dCurrentY + dSizeHolder;
                }

                {
                    dSizeHolder = xNormalFont.Height;

                    // App-location title and value are joined with ": " on one centred row, as in
                    // the live PDF.
                    gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, xNormalFont, XBrushes.Black, new XRect(dLeftBorder, dCurrentY, dSectionBorderWidth, dSizeHolder), XStringFormats.Center);

                    dCurrentY = dCurrentY + dSizeHolder;
                }
            }

            {
                //
                // At end of report, lines start as normal
                //
                dCurrentY = dCurrentY + 5;

                // Draw the line that ends the report
                gfx.DrawLine(XPens.Black, new XPoint(dLeftBorder, dCurrentY), new XPoint(dRightBorder, dCurrentY));

                // Y moves past the closing rule. The value stays in this method and is not
                // returned.
                dCurrentY = dCurrentY + 5;
            }
        }

    #endregion
        #region Logger Temperature Reading (SP341 or SP323 Mini)
        /// <summary>
        /// Returns an HTML fragment for the logger report: the same header as the other reports,
        /// then min, max and average rows, then a table with one row per logged sub-reading, then
        /// the GPS footer.
        /// </summary>
        public string GetSP341OrSP323MiniLoggerTemperatureReadingReportInHtml()
        {
            string sHTMLReportPrinter = "<div style=\"width: 100%\">\n" +
                "<h1><center>" + sDeviceType + "</center></h1>\n" +
                "<hr>\n";
            // The job id div is added only when sJobID is not the empty string.
            if(sJobID != "")
            {
                sHTMLReportPrinter = sHTMLReportPrinter + "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            // The min and max rows show the time of that reading in parentheses after the title,
            // and the average row shows sLoggerAverageCount there. These three rows use
            // iHtmlMediumFontSizePercentage and the table uses iHtmlSmallFontSizePercentage as CSS
            // percentages.
            sHTMLReportPrinter = sHTMLReportPrinter + "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n" +
                "<div>" + sSerialNumberTitle + ":<span style=\"float:right\">" + sSerialNumber + "</span></div>\n" +
                "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n" +
                "<hr>\n" +
                "<p><center><b>" + sLoggerTemperatureReportTitle + "</b></center></p>\n" +
                "<hr>\n" +
                string.Format("<div style=\"font-size:{0}%\">{1} ({2}):<span style=\"float:right\">{3}</span></div>\n",
                        iHtmlMediumFontSizePercentage,
                        sLoggerMinTemperatureReadingTitle,
                        sDateTimeLoggerMinReadingTaken,
                        sLoggerMinTemperatureReadingCurrentUnits) +
                string.Format("<div style=\"font-size:{0}%\">{1} ({2}):<span style=\"float:right\">{3}</span></div>\n",
                        iHtmlMediumFontSizePercentage,
                        sLoggerMaxTemperatureReadingTitle,
                        sDateTimeLoggerMaxReadingTaken,
                        sLoggerMaxTemperatureReadingCurrentUnits) +
                string.Format("<div style=\"font-size:{0}%\">{1} ({2}):<span style=\"float:right\">{3}</span></div>\n",
                        iHtmlMediumFontSizePercentage,
                        sLoggerAverageTemperatureReadingTitle,
                        sLoggerAverageCount,
                        sLoggerAverageTemperatureReadingCurrentUnits) +
                "<hr>\n" +
                string.Format("<table style=\"font-size:{0}%; text-align: center; width: 100%;\"\n", iHtmlSmallFontSizePercentage) +
                "<tr>\n" +
                "<th>" + sDateTimeTakenTitle + "</th>\n" +
                "<th>" + sTemperatureWithUnitsTitle + "</th>\n" +
                "</tr>\n";
            // Adds one table row per sub-reading, in list order, with its date/time and its
            // temperature without units (the header column carries the units). An empty list
            // leaves only the header row.
            foreach (SubReadingModel subreading in currentReading.subReadings)
            {
                sHTMLReportPrinter = sHTMLReportPrinter + "<tr>\n" +
                    "<td>" + GetSubReadingDateTimeTaken(subreading) + "</td>\n" +
                    "<td>" + GetSubReadingTemperatureNoUnits(subreading) + "</td>\n"
                    + "</tr>\n";
            }
            // The footer follows the table and always includes the GPS location div, even when it
            // is empty.
            sHTMLReportPrinter += "</table>\n" +
                "<hr>\n" +
                "<div><center>" + sGPSLocation + "</center></div>\n" +
                "<div><center>" + sGPSAccuracy + "</center></div>\n" +
                "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +
                "<hr>\n";
            // Returns the whole fragment; nothing is cached between calls.
            return sHTMLReportPrinter;
        }

        /// <summary>
        /// Returns BLE printer text for the logger report. The min, max and average lines omit the
        /// dates and count shown in the HTML and CSV forms, and each sub-reading is printed as a
        /// label/value pair rather than as a table row.
        /// </summary>
        public string GetSP341OrSP323MiniLoggerTemperatureReadingReportForBLEPrinter()
        {
            // The flag stays true while every field, including the per-sub-reading values, is read
            // for the printout.
            bFormatTempForPrinter = true;

            string sBLEPrinterString = ReturnCenteredString(32, sDeviceType) + "\n" +
                "--------------------------------\n";
            // The job id line is added only when sJobID is not the empty string.
            if (sJobID != "")
            {
                sBLEPrinterString = sBLEPrinterString + sJobIDTitle + ": " + sJobID + "\n";
            }
            // Header lines, then the centred report title between dashed rules, then one line each
            // for min, max and average.
            sBLEPrinterString = sBLEPrinterString + sReferenceIDTitle + ": " + sReferenceID + "\n" +
                sSerialNumberTitle + ": " + sSerialNumber + "\n" +
                sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n" +
                "--------------------------------\n" +
                ReturnCenteredString(32, sLoggerTemperatureReportTitle) + "\n" +
                "--------------------------------\n" +
                sLoggerMinTemperatureReadingTitle + ": " + sLoggerMinTemperatureReadingCurrentUnits + "\n" +
                sLoggerMaxTemperatureReadingTitle + ": " + sLoggerMaxTemperatureReadingCurrentUnits + "\n" +
                sLoggerAverageTemperatureReadingTitle + ": " + sLoggerAverageTemperatureReadingCurrentUnits + "\n";
            // A dashed rule and a blank line separate the summary from the sub-reading list.
            sBLEPrinterString += "--------------------------------\n\n";
            // Each sub-reading adds three lines: its date/time, its temperature and a blank line.
            // Three sub-readings therefore add nine lines; an empty list adds none.
            foreach (SubReadingModel subreading in currentReading.subReadings)
            {
                sBLEPrinterString = sBLEPrinterString + sDateTimeTakenTitle + ": " + GetSubReadingDateTimeTaken(subreading) + "\n";
                sBLEPrinterString = sBLEPrinterString + sTemperatureWithUnitsTitle + ": " + GetSubReadingTemperatureNoUnits(subreading) + "\n";
                sBLEPrinterString += "\n";
            }
            // The footer matches the differential printout: printer-specific GPS location,
            // accuracy and app location, centred to 32 columns between rules, then three blank
            // lines.
            sBLEPrinterString = sBLEPrinterString + "--------------------------------\n" +
                ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
                ReturnCenteredString(32, sGPSAccuracy) + "\n" +
                ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
                "--------------------------------\n" +
                "\n\n\n";

            // Clears the flag before returning, as the differential printer method does.
            bFormatTempForPrinter = false;

            return sBLEPrinterString;
        }

        /// <summary>
        /// Appends the logger report to the caller's StringBuilder as CSV without clearing it. The
        /// summary rows come first, then a two-column table of sub-readings.
        /// </summary>
        public void CreateSP341OrSP323MiniLoggerTemperatureReportCSV(System.Text.StringBuilder asbOutput)
        {
            asbOutput.AppendLine(sDeviceType + "");
            asbOutput.AppendLine("");

            // The job id row is written only when sJobID is not empty.
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");

            asbOutput.AppendLine(sLoggerTemperatureReportTitle + "");
            asbOutput.AppendLine("");
            // The reading time goes in parentheses inside the first column, so a row reads "<min
            // title> (<time>),<value>". The max row follows the same pattern, and the average row
            // puts sLoggerAverageCount in the parentheses.
            asbOutput.AppendLine(sLoggerMinTemperatureReadingTitle + " (" + sDateTimeLoggerMinReadingTaken + ")" + "," + sLoggerMinTemperatureReadingCurrentUnits);
            asbOutput.AppendLine(sLoggerMaxTemperatureReadingTitle + " (" + sDateTimeLoggerMaxReadingTaken + ")" + "," + sLoggerMaxTemperatureReadingCurrentUnits);
            asbOutput.AppendLine(sLoggerAverageTemperatureReadingTitle + " (" + sLoggerAverageCount + ")" + "," + sLoggerAverageTemperatureReadingCurrentUnits);
            asbOutput.AppendLine("");

            // Header row for the sub-reading table: date/time title in the first column,
            // temperature-with-units title in the second.
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sTemperatureWithUnitsTitle);
            // Writes one "date/time,temperature" line per sub-reading, in list order. The
            // temperature has no units because the header names them.
            foreach (SubReadingModel subreading in currentReading.subReadings)
            {
                asbOutput.AppendLine(GetSubReadingDateTimeTaken(subreading) + "," + GetSubReadingTemperatureNoUnits(subreading));
            }
            // A blank line ends the table before the GPS footer, which is written even when the
            // location is empty.
            asbOutput.AppendLine("");

            asbOutput.AppendLine(sGPSLocation + "");
            asbOutput.AppendLine(sGPSAccuracy + "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }
    #endregion
        #endregion
    }
}
