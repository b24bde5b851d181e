/*
 * Turns the view model's report strings into SP1000 Mini carbon dioxide reports in four output
 * forms: PdfSharp drawing onto a page, an HTML fragment, plain text for a Bluetooth LE printer,
 * and CSV rows added to a caller's StringBuilder. The live reading has only a PDF builder here;
 * the ambient test has all four forms, and the logger report has HTML, printer and CSV. Every
 * builder reads the same header fields (device type, job, reference, serial number, time taken)
 * and footer fields (GPS location, accuracy, app location), so the sections line up across
 * formats. Logger builders also walk currentReading.subReadings in order, one row or block per sub
 * reading. The printer builders set bFormatTempForPrinter before building the text and clear it
 * after.
 */
using System.Text;
using DorviRen.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Draws a live CO2 report down one PDF page from the top edge, using a running yPosition
        /// that each row moves down by its font height plus fixed gaps of 5, 15 or 30 points. The
        /// caller supplies the page and its graphics context and must fit the page around the
        /// result, since nothing here checks for running past the page bottom.
        /// </summary>
        public void CreateSP1000MiniLiveCO2ReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // The font family comes from the platform helper, so the PDF uses the device's default
            // system font at sizes 20 and 50.
            string testType = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

            XFont mediumRegularFont = new XFont(testType, 20);
            XFont mediumBoldFont = new XFont(testType, 20, XFontStyle.Bold);
            XFont mediumItalicFont = new XFont(testType, 20, XFontStyle.Italic);
            XFont largeBoldFont = new XFont(testType, 50, XFontStyle.Bold);

            double yPosition = 0;
            double pageMarginPercent = page.Width / 100.0f;

            // Margins are 10% of the page width on each side; for a 600-point page that gives left
            // 60, right 540 and a usable width of 480.
            double marginLeftPoints = page.Width / 100.0f * 10.0f;
            double marginRightPoints = page.Width - (page.Width / 100.0f * 10.0f);
            double pageWidthWithinMargins = marginRightPoints - marginLeftPoints;

            double headerHeight = 0;

            headerHeight = largeBoldFont.Height;
            // The device type heading is centred in a box as tall as the 50-point bold font, which
            // sets how far the first separator sits below the top.
            gfx.DrawString(sDeviceType ?? "", largeBoldFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.Center);
            yPosition += headerHeight;

            yPosition += 15;

            gfx.DrawLine(XPens.Black, new XPoint(marginLeftPoints, yPosition), new XPoint(marginRightPoints, yPosition));
            yPosition += 5;

            // A null sJobID is not equal to the empty string, so it still draws a job row, with
            // the "??" giving an empty value on the right.
            if (sJobID != "")
            {
                headerHeight = mediumRegularFont.Height;
                // The label and its value share one rectangle, left-aligned and right-aligned, so
                // they land on the same row at opposite margins.
                gfx.DrawString(sJobIDTitle + ":", mediumRegularFont,
                       XBrushes.Black,
                       new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", mediumRegularFont,
                       XBrushes.Black,
                       new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
                yPosition += headerHeight;
            }

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sReferenceIDTitle + ":", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sSerialNumberTitle + ":", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sSerialNumber ?? "", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            yPosition += 5;

            gfx.DrawLine(XPens.Black, new XPoint(marginLeftPoints, yPosition), new XPoint(marginRightPoints, yPosition));

            yPosition += 15;

            headerHeight = mediumRegularFont.Height;
            // The report title is centred between two rules, with 15 points above it and 15 points
            // below it before the second line.
            gfx.DrawString(sLiveCO2ReportTitle ?? "", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.Center);
            yPosition += headerHeight;

            yPosition += 15;

            gfx.DrawLine(XPens.Black, new XPoint(marginLeftPoints, yPosition), new XPoint(marginRightPoints, yPosition));

            yPosition += 30;

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sCO2Title + ":", mediumRegularFont,
                XBrushes.Black,
                new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            // Only the reading value takes its colour from GetPDFCO2ReadingTextColor; its label
            // stays black, so the colour marks just the number.
            gfx.DrawString(sCO2ReadingPPM ?? "", mediumRegularFont,
                GetPDFCO2ReadingTextColor,
                new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            yPosition += 30;

            gfx.DrawLine(XPens.Black, new XPoint(marginLeftPoints, yPosition), new XPoint(marginRightPoints, yPosition));

            yPosition += 5;

            // The GPS location row is drawn only when the string is not empty, and the accuracy
            // and app location rows then move up to fill its place.
            if (sGPSLocation != "")
            {
                headerHeight = mediumRegularFont.Height;
                gfx.DrawString(sGPSLocation ?? "", mediumRegularFont,
                       XBrushes.Black,
                       new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.Center);
                yPosition += headerHeight;
            }

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sGPSAccuracy ?? "", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.Center);
            yPosition += headerHeight;

            headerHeight = mediumRegularFont.Height;
            // String concatenation turns a null sAppLocation into nothing, so this row still shows
            // the title and the colon.
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.Center);
            yPosition += headerHeight;

            yPosition += 5;

            // The last rule closes the footer, and yPosition is then left 5 points below it.
            gfx.DrawLine(XPens.Black, new XPoint(marginLeftPoints, yPosition), new XPoint(marginRightPoints, yPosition));
            yPosition += 5;
        }


        /// <summary>
        /// Builds the ambient CO2 report as an HTML fragment whose sections match the ambient PDF
        /// and CSV: header, title, min/max/average readings with total time, then location lines.
        /// </summary>
        public string GetSP1000MiniAmbientCO2ReadingReportInHtml()
        {
            // The outer div is opened here, but this method never closes it, so any caller that
            // wraps the fragment gets an open div.
            string HTMLFormattedString = "<div style=\"width: 100%\">\n" +
                        "<h1><center>" + sDeviceType + "</center></h1>\n" +
                        "<hr>\n";

            // Same job row rule as the PDF: an empty sJobID leaves the row out, while a null one
            // still produces a row with nothing after the colon.
            if (sJobID != "")
            {
                HTMLFormattedString += "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            // The float:right spans push each value to the right edge of its div, giving the same
            // label-left, value-right rows as the PDF.
            HTMLFormattedString += "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n" +
                "<div>" + sSerialNumberTitle + ":<span style=\"float:right\">" + sSerialNumber + "</span></div>\n" +
                "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n" +
            "<hr>\n" +
            "<p><center><b>" + sAmbientCO2ReportTitle + "</b></center></p>\n" +
            "<hr>\n" +
            "<div>" + sMinCO2LevelTitle + ":<span style=\"float:right; color:" + GetHtmlMinCO2ReadingTextColor + "\">" + sMinCO2ReadingPPM + "</span></div>\n" +
            "<div>" + sMaxCO2LevelTitle + ":<span style=\"float:right; color:" + GetHtmlMaxCO2ReadingTextColor + "\">" + sMaxCO2ReadingPPM + "</span></div>\n" +
            "<div>" + sAverageCO2LevelTitle + ":<span style=\"float:right; color:" + GetHtmlAverageCO2ReadingTextColor + "\">" + sAverageCO2ReadingPPM + "</span></div>\n" +
            "<div>" + sTotalTimeTitle + ":<span style=\"float:right\">" + sAmbientCO2TestTotalTimeMinSecs + "</span></div>\n" +
            "<hr>\n" +
            "<div><center>" + sGPSLocation + "</center></div>\n" +
            "<div><center>" + sGPSAccuracy + "</center></div>\n" +
            "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +

            "<hr>\n";

            // Null fields are simply left out of the concatenated markup, and text values are
            // inserted as they are, with no HTML encoding.
            return HTMLFormattedString;

        }

        /// <summary>
        /// Builds the ambient report as fixed-width text for the BLE printer: each centred line is
        /// padded within 32 columns, and the label: value lines are joined with no padding.
        /// </summary>
        public string GetSP1000MiniAmbientCO2ReadingReportForBLEPrinter()
        {
            // The flag is raised before any field is read, so any value read while it is set can
            // format itself for the printer.
            bFormatTempForPrinter = true;

            // ReturnCenteredString is given the 32-column line width each time it centres the
            // device type, the title and the footer lines.
            string TSPL2BitmapString = ReturnCenteredString(32, sDeviceType) + "\n" +
            "--------------------------------\n";

            if (sJobID != "")
            {
                TSPL2BitmapString += sJobIDTitle + ": " + sJobID + "\n";
            }
            // The date label and its value go on separate lines here, while the other fields share
            // one line with their label.
            TSPL2BitmapString += sReferenceIDTitle + ": " + sReferenceID + "\n" +
            sSerialNumberTitle + ": " + sSerialNumber + "\n" +
            sDateTimeTakenTitle + ":\n" +
            sDateTimeReadingTaken + "\n" +
            "--------------------------------\n" +
            ReturnCenteredString(32, sAmbientCO2ReportTitle) + "\n" +
            "--------------------------------\n" +
            sMinCO2LevelTitle + ": " + sMinCO2ReadingPPM + "\n" +
            sMaxCO2LevelTitle + ": " + sMaxCO2ReadingPPM + "\n" +
            sAverageCO2LevelTitle + ": " + sAverageCO2ReadingPPM + "\n" +
            sTotalTimeTitle + ": " + sAmbientCO2TestTotalTimeMinSecs + "\n" +
            "--------------------------------\n" +
            ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
            ReturnCenteredString(32, sGPSAccuracy) + "\n" +
            ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
            "--------------------------------\n\n\n";

            // The flag is cleared once the string is finished; if building throws before this
            // line, it stays set.
            bFormatTempForPrinter = false;

            return TSPL2BitmapString;
        }

        /// <summary>
        /// Appends the ambient report to the caller's StringBuilder as label,value rows in the same
        /// section order as the HTML and PDF, so several reports can be written into one buffer one
        /// after another.
        /// </summary>
        public void CreateSP1000MiniAmbientCO2ReportCSV(StringBuilder asbOutput)
        {
            // Only single fields on their own line get "??"; rows built by concatenation already
            // turn null into empty text.
            asbOutput.AppendLine(sDeviceType ?? "");
            asbOutput.AppendLine("");

            // With an empty job ID the job row is left out, so the reference row comes straight
            // after the blank line.
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);

            asbOutput.AppendLine("");
            // Empty lines from AppendLine("") mark off the header, the title and the readings
            // blocks as blank CSV rows.
            asbOutput.AppendLine(sAmbientCO2ReportTitle ?? "");
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sMinCO2LevelTitle + "," + sMinCO2ReadingPPM);
            asbOutput.AppendLine(sMaxCO2LevelTitle + "," + sMaxCO2ReadingPPM);
            asbOutput.AppendLine(sAverageCO2LevelTitle + "," + sAverageCO2ReadingPPM);
            asbOutput.AppendLine(sTotalTimeTitle + "," + sAmbientCO2TestTotalTimeMinSecs);
            asbOutput.AppendLine("");
            // Unlike the PDF, the CSV writes the GPS location line even when it is empty, so the
            // footer always has three rows.
            asbOutput.AppendLine(sGPSLocation ?? "");
            asbOutput.AppendLine(sGPSAccuracy ?? "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }

        /// <summary>
        /// Same page layout as the live PDF, but with four reading rows (minimum, maximum, average,
        /// total time) where the live PDF has one. Each row adds one font height, so yPosition ends
        /// lower on the page.
        /// </summary>
        public void CreateSP1000MiniAmbientCO2ReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // The platform font is looked up again on each call, not shared with the live PDF
            // method.
            string testType = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

            XFont mediumRegularFont = new XFont(testType, 20);
            XFont mediumBoldFont = new XFont(testType, 20, XFontStyle.Bold);
            XFont mediumItalicFont = new XFont(testType, 20, XFontStyle.Italic);
            XFont largeBoldFont = new XFont(testType, 50, XFontStyle.Bold);

            double yPosition = 0;
            double pageMarginPercent = page.Width / 100.0f;

            double marginLeftPoints = page.Width / 100.0f * 10.0f;
            double marginRightPoints = page.Width - (page.Width / 100.0f * 10.0f);
            double pageWidthWithinMargins = marginRightPoints - marginLeftPoints;

            double headerHeight = 0;

            // Heading height is the large bold font's height, and the first rule sits 15 points
            // below that box.
            headerHeight = largeBoldFont.Height;
            gfx.DrawString(sDeviceType ?? "", largeBoldFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.Center);
            yPosition += headerHeight;

            yPosition += 15;

            gfx.DrawLine(XPens.Black, new XPoint(marginLeftPoints, yPosition), new XPoint(marginRightPoints, yPosition));
            yPosition += 5;

            // A null job ID also passes this check, so a null value draws the job label with an
            // empty value.
            if (sJobID != "")
            {
                headerHeight = mediumRegularFont.Height;
                gfx.DrawString(sJobIDTitle + ":", mediumRegularFont,
                       XBrushes.Black,
                       new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", mediumRegularFont,
                       XBrushes.Black,
                       new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
                yPosition += headerHeight;
            }

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sReferenceIDTitle + ":", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sSerialNumberTitle + ":", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sSerialNumber ?? "", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            yPosition += 5;

            gfx.DrawLine(XPens.Black, new XPoint(marginLeftPoints, yPosition), new XPoint(marginRightPoints, yPosition));

            yPosition += 15;

            headerHeight = mediumRegularFont.Height;
            // sAmbientCO2ReportTitle is the centred title here, the same one used by the ambient
            // HTML, printer and CSV builders.
            gfx.DrawString(sAmbientCO2ReportTitle ?? "", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.Center);
            yPosition += headerHeight;

            yPosition += 15;

            gfx.DrawLine(XPens.Black, new XPoint(marginLeftPoints, yPosition), new XPoint(marginRightPoints, yPosition));

            // The 30-point gap before the readings, and the matching one after them, sets the
            // readings block apart from the rules above and below.
            yPosition += 30;

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sMinCO2LevelTitle + ":", mediumRegularFont,
                XBrushes.Black,
                new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            // Minimum, maximum and average values each get their own PDF brush getter, so each
            // number can be coloured on its own terms, separately from the others.
            gfx.DrawString(sMinCO2ReadingPPM ?? "", mediumRegularFont,
                GetPDFMinCO2ReadingTextColor,
                new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sMaxCO2LevelTitle + ":", mediumRegularFont,
                XBrushes.Black,
                new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sMaxCO2ReadingPPM ?? "", mediumRegularFont,
                GetPDFMaxCO2ReadingTextColor,
                new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sAverageCO2LevelTitle + ":", mediumRegularFont,
                XBrushes.Black,
                new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sAverageCO2ReadingPPM ?? "", mediumRegularFont,
                GetPDFAverageCO2ReadingTextColor,
                new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sTotalTimeTitle + ":", mediumRegularFont,
                XBrushes.Black,
                new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterLeft);
            // Total time is drawn in black, because unlike the three readings it has no colour
            // getter.
            gfx.DrawString(sAmbientCO2TestTotalTimeMinSecs ?? "", mediumRegularFont,
                XBrushes.Black,
                new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.CenterRight);
            yPosition += headerHeight;

            yPosition += 30;

            gfx.DrawLine(XPens.Black, new XPoint(marginLeftPoints, yPosition), new XPoint(marginRightPoints, yPosition));

            yPosition += 5;

            // As in the live report, only the location line is optional; accuracy and app location
            // are drawn every time.
            if (sGPSLocation != "")
            {
                headerHeight = mediumRegularFont.Height;
                gfx.DrawString(sGPSLocation ?? "", mediumRegularFont,
                       XBrushes.Black,
                       new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.Center);
                yPosition += headerHeight;
            }

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sGPSAccuracy ?? "", mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.Center);
            yPosition += headerHeight;

            headerHeight = mediumRegularFont.Height;
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, mediumRegularFont,
                   XBrushes.Black,
                   new XRect(marginLeftPoints, yPosition, pageWidthWithinMargins, headerHeight), XStringFormats.Center);
            yPosition += headerHeight;

            yPosition += 5;

            gfx.DrawLine(XPens.Black, new XPoint(marginLeftPoints, yPosition), new XPoint(marginRightPoints, yPosition));
            // yPosition is a local, so this last 5-point step is not returned to the caller and
            // does not move anything drawn later.
            yPosition += 5;
        }

        /// <summary>
        /// Builds the logger CO2 report as HTML: header, title, min/max/average summary with their
        /// times or count, a table of every sub reading, then the location footer.
        /// </summary>
        public string GetSP1000MiniLoggerCO2ReadingReportInHtml()
        {
            // As in the ambient HTML, the outer div is opened but never closed within this method.
            string HTMLFormattedString = "<div style=\"width: 100%\">\n" +
            "<h1><center>" + sDeviceType + "</center></h1>\n" +
            "<hr>\n";

            if (sJobID != "")
            {
                HTMLFormattedString += "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            HTMLFormattedString += "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n" +
                    "<div>" + sSerialNumberTitle + ":<span style=\"float:right\">" + sSerialNumber + "</span></div>\n" +
                    "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n" +
            "<hr>\n" +
            "<p><center><b>" + sLoggerCO2ReportTitle + "</b></center></p>\n" +
            "<hr>\n";

            // string.Format places the font-size percentage, title, time taken and value in that
            // order; with a percentage of 90 the div starts with style="font-size:90%".
            HTMLFormattedString += string.Format("<div style=\"font-size:{0}%\">{1} ({2}):<span style=\"float:right\">{3}</span></div>\n", iHtmlMediumFontSizePercentage, sLoggerMinCO2ReadingTitle, sDateTimeLoggerMinReadingTaken, sLoggerMinCO2ReadingPPM);
            HTMLFormattedString += string.Format("<div style=\"font-size:{0}%\">{1} ({2}):<span style=\"float:right\">{3}</span></div>\n", iHtmlMediumFontSizePercentage, sLoggerMaxCO2ReadingTitle, sDateTimeLoggerMaxReadingTaken, sLoggerMaxCO2ReadingPPM);
            // The average row shows sLoggerAverageCount in parentheses where the min and max rows
            // show the time of that reading.
            HTMLFormattedString += string.Format("<div style=\"font-size:{0}%\">{1} ({2}):<span style=\"float:right\">{3}</span></div>\n", iHtmlMediumFontSizePercentage, sLoggerAverageCO2ReadingTitle, sLoggerAverageCount, sLoggerAverageCO2ReadingPPM);

            // The table uses the smaller font percentage, and its header row names the two columns
            // each sub reading fills below.
            HTMLFormattedString += "<hr>\n" +
            string.Format("<table style=\"font-size:{0}%; text-align: center; width: 100%;\"\n", iHtmlSmallFontSizePercentage) +
            "<tr>\n" +
            "<th>" + sDateTimeTakenTitle + "</th>\n" +
            "<th>" + sCarbonDioxideWithUnitsTitle + "</th>\n" +
            "</tr>\n";

            // One table row per sub reading in list order, so the table lists them in the order
            // the list holds them. An empty list leaves just the header, and a null currentReading
            // or subReadings throws here.
            foreach (SubReadingModel subReading in currentReading.subReadings)
            {
                HTMLFormattedString += "<tr>\n" +
                "<td>" + GetSubReadingDateTimeTaken(subReading) + "</td>\n" +
                "<td>" + GetSubReadingCO2NoUnits(subReading) + "</td>\n" +
                "</tr>\n";
            }

            // The table is closed before the footer lines, which are written without regard to
            // whether the location text is empty.
            HTMLFormattedString += "</table>\n" +
            "<hr>\n" +
            "<div><center>" + sGPSLocation + "</center></div>\n" +
            "<div><center>" + sGPSAccuracy + "</center></div>\n" +
            "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +

            "<hr>\n";

            return HTMLFormattedString;
        }

        /// <summary>
        /// Builds the logger report as printer text, with the same 32-column centring and flag
        /// handling as the ambient printer method plus one block per sub reading.
        /// </summary>
        public string GetSP1000MiniLoggerCO2ReadingReportForBLEPrinter()
        {
            // Set before the header so that every field read below, including the per sub reading
            // values, is read while the flag is on.
            bFormatTempForPrinter = true;

            string TSPL2BitmapString = ReturnCenteredString(32, sDeviceType) + "\n" +
            "--------------------------------\n";

            if (sJobID != "")
            {
                TSPL2BitmapString += sJobIDTitle + ": " + sJobID + "\n";
            }
            // The summary lines here leave out the times and count that the HTML and CSV show in
            // parentheses, so each line has only its label and value.
            TSPL2BitmapString += sReferenceIDTitle + ": " + sReferenceID + "\n" +
                        sSerialNumberTitle + ": " + sSerialNumber + "\n" +
                        sDateTimeTakenTitle + ":\n" +
                        sDateTimeReadingTaken + "\n" +
            "--------------------------------\n" +
            ReturnCenteredString(32, sLoggerCO2ReportTitle) + "\n" +
            "--------------------------------\n" +
            sLoggerMinCO2ReadingTitle + ": " + sLoggerMinCO2ReadingPPM + "\n" +
            sLoggerMaxCO2ReadingTitle + ": " + sLoggerMaxCO2ReadingPPM + "\n" +
            sLoggerAverageCO2ReadingTitle + ": " + sLoggerAverageCO2ReadingPPM + "\n";


            // The extra newline leaves a blank line between the rule and the first sub reading
            // block.
            TSPL2BitmapString += "--------------------------------\n\n";
            // Each sub reading prints as two label: value lines followed by a blank line, so a
            // long log makes the printout longer in proportion.
            foreach (SubReadingModel subReading in currentReading.subReadings)
            {
                TSPL2BitmapString += sDateTimeTakenTitle + ": " + GetSubReadingDateTimeTaken(subReading) + "\n" +
                sCarbonDioxideWithUnitsTitle + ": " + GetSubReadingCO2NoUnits(subReading) + "\n";

                TSPL2BitmapString += "\n";
            }

            // The footer uses the printer-specific GPS and app location strings, each centred
            // within 32 columns, and ends with blank lines after the last rule.
            TSPL2BitmapString += "--------------------------------\n" +
            ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
            ReturnCenteredString(32, sGPSAccuracy) + "\n" +
            ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
            "--------------------------------\n\n\n";

            // Cleared only after the sub reading loop, since the loop's values are read while the
            // flag is on.
            bFormatTempForPrinter = false;

            return TSPL2BitmapString;
        }

        /// <summary>
        /// Appends the logger report to the caller's StringBuilder in the same order as the logger
        /// HTML, with a two-column block listing each sub reading's time and CO2 value.
        /// </summary>
        public void CreateSP1000MiniLoggerCO2ReportCSV(StringBuilder asbOutput)
        {
            asbOutput.AppendLine(sDeviceType ?? "");
            asbOutput.AppendLine("");

            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);

            asbOutput.AppendLine("");
            asbOutput.AppendLine(sLoggerCO2ReportTitle ?? "");
            asbOutput.AppendLine("");
            // The time of the minimum reading goes in parentheses inside the label cell, so each
            // summary row still has just two comma-separated fields.
            asbOutput.AppendLine(sLoggerMinCO2ReadingTitle + " (" + sDateTimeLoggerMinReadingTaken + ")" + "," + sLoggerMinCO2ReadingPPM);
            asbOutput.AppendLine(sLoggerMaxCO2ReadingTitle + " (" + sDateTimeLoggerMaxReadingTaken + ")" + "," + sLoggerMaxCO2ReadingPPM);
            // The average row puts the sample count, not a time, in its parentheses.
            asbOutput.AppendLine(sLoggerAverageCO2ReadingTitle + " (" + sLoggerAverageCount + ")" + "," + sLoggerAverageCO2ReadingPPM);
            asbOutput.AppendLine("");

            // This header row names the two columns written for each sub reading below.
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sCarbonDioxideWithUnitsTitle);
            // Sub readings are written in list order, one line each; an empty list leaves just the
            // header row, and a null list throws.
            foreach (SubReadingModel subReading in currentReading.subReadings)
            {
                asbOutput.AppendLine(GetSubReadingDateTimeTaken(subReading) + "," +
                                        GetSubReadingCO2NoUnits(subReading));
            }

            asbOutput.AppendLine("");
            // The footer lines are appended even when empty, matching the ambient CSV layout.
            asbOutput.AppendLine(sGPSLocation ?? "");
            asbOutput.AppendLine(sGPSAccuracy ?? "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }
    }
}
