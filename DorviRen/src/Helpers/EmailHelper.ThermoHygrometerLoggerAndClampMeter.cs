/*
 * Renders instrument readings into two report forms: a section of a PdfSharp page, and a block of
 * comma-separated lines appended to a StringBuilder. Each PDF method starts at the vertical cursor
 * it is given and draws two header rows (serial number and time taken). It then draws a centred
 * report title between horizontal rules, followed by the reading's values, and returns the cursor
 * below its closing rule so the caller can place whatever comes next. The logger report also
 * tabulates every sub-reading and calls CheckIfNewPageNeeded after each row, which receives the
 * graphics, document and cursor by ref. The clamp-meter report instead draws a graph image loaded
 * from a file. All labels and formatted values come from ReadingHelper, so each CSV method writes
 * the same fields in the same order as its PDF method, apart from the clamp-meter graph, which
 * only the PDF contains.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Xml.Serialization;
using System.IO;
using DorviRen.Interfaces;
using Plugin.Media;
using Xamarin.Essentials;
using Plugin.InputKit.Shared.Controls;
using DorviRen.Helpers;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {
        /// <summary>
        /// Sets up fonts and margins from the page, then draws rows downward from
        /// adCurrentYCursorPosition. After each row a local cursor advances by the row's font
        /// height plus fixed gaps of 5 or 10 points. document and gfx are taken by ref so they can
        /// be passed on to CheckIfNewPageNeeded; whatever that call stores in them is seen by later
        /// drawing here and by the caller afterwards. Margins are computed once from page and
        /// reused for the whole method.
        /// </summary>
        public static double AddSP597LoggerThermoHygrometerReportToPDF(double adCurrentYCursorPosition, ref PdfDocument document, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // The font family comes from the platform's ISystemHelper via DependencyService. Sizes
            // are 11 point (regular and bold) for the table, 13 for summary labels, and 14 for
            // header rows and summary values.
            string sFontName = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            XFont fontContent = new XFont(sFontName, 11, XFontStyle.Regular);
            XFont fontContentBold = new XFont(sFontName, 11, XFontStyle.Bold);

            XFont fontItemSubTitle = new XFont(sFontName, 13, XFontStyle.Regular);

            XFont fontItemValue = new XFont(sFontName, 14, XFontStyle.Regular);

            double dCurrentYCursorPosition = adCurrentYCursorPosition;

            // The top margin is 3% of the page height, and the bottom limit sits 3% above the
            // bottom edge. For an 842-point-high page these are about 25.3 and 816.7. Both are
            // used only by the page-break checks.
            double dPageTopMargin = (page.Height / 100D) * 3;
            double dPageBottomMargin = (page.Height - ((page.Height / 100D) * 3));

            double dHorizontalMargin = page.Width / 100D;
            // Text spans the middle 80% of the width, leaving 10% on each side. On a
            // 595-point-wide page the left edge is 59.5, the right edge 535.5 and the content
            // width 476.
            double dHorizontalMarginLeft = (page.Width / 100D) * 10;
            double dHorizontalMarginRight = page.Width - ((page.Width / 100D) * 10);
            double dPageContentWidth = dHorizontalMarginRight - dHorizontalMarginLeft;

            double dContentHeight = 0;
            double dContentWidth = 0;
            double dValue = 0;

            // Each header row draws its label and its value into the same full-width rectangle,
            // one aligned left and one aligned right, so both sit on one line. The cursor then
            // drops by the font height.
            dContentHeight = fontItemValue.Height;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(reading.sSerialNumber ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            dContentHeight = fontItemValue.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            // A 5-point gap above and below each rule keeps it clear of the text.
            dCurrentYCursorPosition += 5;

            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMarginLeft, dCurrentYCursorPosition), new XPoint(dHorizontalMarginRight, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            dContentHeight = fontItemValue.Height;
            // The report title is centred across the content width, between two rules.
            gfx.DrawString(ReadingHelper.sLoggerThermoHygrometerReportTitle ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.Center);
            dCurrentYCursorPosition += dContentHeight;
            dCurrentYCursorPosition += 5;

            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMarginLeft, dCurrentYCursorPosition), new XPoint(dHorizontalMarginRight, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            // Summary labels use the 13-point font and carry a second value in parentheses: the
            // time of the minimum or maximum, or the averaging count. The value beside each label
            // keeps the 14-point font, even though the row height comes from the 13-point font.
            dContentHeight = fontItemSubTitle.Height;
            gfx.DrawString(ReadingHelper.sLoggerMinTemperatureReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMinReadingTaken(reading) + "):", fontItemSubTitle, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLoggerMinTemperatureReadingCurrentUnits(reading) ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            dContentHeight = fontItemSubTitle.Height;
            gfx.DrawString(ReadingHelper.sLoggerMaxTemperatureReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMaxReadingTaken(reading) + "):", fontItemSubTitle, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLoggerMaxTemperatureReadingCurrentUnits(reading) ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            dContentHeight = fontItemSubTitle.Height;
            gfx.DrawString(ReadingHelper.sLoggerAverageTemperatureReadingTitle + " (" + ReadingHelper.GetLoggerAverageCount(reading) + "):", fontItemSubTitle, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLoggerAverageTemperatureReadingCurrentUnits(reading) ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            // A 5-point gap separates the three temperature rows from the three humidity rows.
            dCurrentYCursorPosition += 5;
            dContentHeight = fontItemSubTitle.Height;
            // Humidity minimum and maximum times come from the Reading2 getters, not the getters
            // used for the temperature rows.
            gfx.DrawString(ReadingHelper.sLoggerMinHumidityReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMinReading2Taken(reading) + "):", fontItemSubTitle, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLoggerMinHumidityReadingCurrentUnits(reading) ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            dContentHeight = fontItemSubTitle.Height;
            gfx.DrawString(ReadingHelper.sLoggerMaxHumidityReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMaxReading2Taken(reading) + "):", fontItemSubTitle, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLoggerMaxHumidityReadingCurrentUnits(reading) ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            dContentHeight = fontItemSubTitle.Height;
            gfx.DrawString(ReadingHelper.sLoggerAverageHumidityReadingTitle + " (" + ReadingHelper.GetLoggerAverageCount(reading) + "):", fontItemSubTitle, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLoggerAverageHumidityReadingCurrentUnits(reading) ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            dCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMarginLeft, dCurrentYCursorPosition), new XPoint(dHorizontalMarginRight, dCurrentYCursorPosition));
            // A 10-point gap below the closing rule leaves room before the table header.
            dCurrentYCursorPosition += 10;

            // The table has three columns, each a third of the content width (about 158.7 points
            // on a 595-point page). dValue steps to the left edge of each column in turn, and
            // every cell is centred within its column.
            dContentWidth = (dPageContentWidth / 3);
            dValue = dHorizontalMarginLeft;
            dContentHeight = fontContentBold.Height;
            dValue = dHorizontalMarginLeft;
            // The header cells use the bold 11-point font and match the three values written for
            // each sub-reading below.
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle ?? "", fontContentBold, XBrushes.Black, new XRect(dValue, dCurrentYCursorPosition, dContentWidth, dContentHeight), XStringFormats.Center);
            dValue = dHorizontalMarginLeft + dContentWidth;
            gfx.DrawString(ReadingHelper.sTemperatureWithUnitsTitle ?? "", fontContentBold, XBrushes.Black, new XRect(dValue, dCurrentYCursorPosition, dContentWidth, dContentHeight), XStringFormats.Center);
            dValue += dContentWidth;
            gfx.DrawString(ReadingHelper.sHumidityWithUnitsTitle ?? "", fontContentBold, XBrushes.Black, new XRect(dValue, dCurrentYCursorPosition, dContentWidth, dContentHeight), XStringFormats.Center);
            dCurrentYCursorPosition += dContentHeight;
            // Rows use the regular 11-point font. The height is set once because it does not
            // change inside the loop.
            dContentHeight = fontContent.Height;
            // An empty subReadings list leaves only the header row. A null list throws when
            // foreach starts to enumerate it.
            foreach (SubReadingModel oSubReading in reading.subReadings)
            {
                dValue = dHorizontalMarginLeft;
                gfx.DrawString(ReadingHelper.GetSubReadingDateTimeTaken(oSubReading) ?? "", fontContent, XBrushes.Black, new XRect(dValue, dCurrentYCursorPosition, dContentWidth, dContentHeight), XStringFormats.Center);
                dValue = dHorizontalMarginLeft + dContentWidth;
                gfx.DrawString(ReadingHelper.GetSubReadingTemperatureNoUnits(oSubReading) ?? "", fontContent, XBrushes.Black, new XRect(dValue, dCurrentYCursorPosition, dContentWidth, dContentHeight), XStringFormats.Center);
                dValue += dContentWidth;
                gfx.DrawString(ReadingHelper.GetSubReadingHumidityNoUnits(oSubReading) ?? "", fontContent, XBrushes.Black, new XRect(dValue, dCurrentYCursorPosition, dContentWidth, dContentHeight), XStringFormats.Center);
                dCurrentYCursorPosition += dContentHeight;
                // The cursor has already moved past the row just drawn, so the check is given one
                // row's height measured from where the next row would start. Because gfx, document
                // and the cursor are passed by ref, the next iteration draws with whatever values
                // the check leaves in them.
                CheckIfNewPageNeeded(ref gfx, ref document, dContentHeight, dPageTopMargin, dPageBottomMargin, ref dCurrentYCursorPosition);
            }
            
            // 15 points covers what follows: the 10-point gap, the rule and the 5-point gap after
            // it.
            double dBottomOfReadings = 15;

            // This check decides whether the closing rule fits below the table on the current
            // page.
            CheckIfNewPageNeeded(ref gfx, ref document, dBottomOfReadings, dPageTopMargin, dPageBottomMargin, ref dCurrentYCursorPosition);
            dCurrentYCursorPosition += 10;
            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMarginLeft, dCurrentYCursorPosition), new XPoint(dHorizontalMarginRight, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            // The returned cursor lies 5 points below the closing rule, ready for the caller's
            // next section.
            return dCurrentYCursorPosition;
        }
        /// <summary>
        /// Writes the logger report as comma-separated lines. Summary rows have two columns, label
        /// and value, and blank lines stand where the PDF draws rules. A three-column table
        /// follows, with one line per sub-reading. A null label or value concatenates as an empty
        /// cell rather than failing.
        /// </summary>
        public static void AddSP597LoggerThermoHygrometerReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            // Same two header fields as the PDF, with a comma in place of the colon.
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sLoggerThermoHygrometerReportTitle ?? "");
            asbOutput.AppendLine("");
            // As in the PDF, the time or count goes in parentheses inside the label cell, and the
            // value with its units goes in the second column.
            asbOutput.AppendLine(ReadingHelper.sLoggerMinTemperatureReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMinReadingTaken(reading) + ")," + ReadingHelper.GetLoggerMinTemperatureReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sLoggerMaxTemperatureReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMaxReadingTaken(reading) + ")," + ReadingHelper.GetLoggerMaxTemperatureReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sLoggerAverageTemperatureReadingTitle + " (" + ReadingHelper.GetLoggerAverageCount(reading) + ")," + ReadingHelper.GetLoggerAverageTemperatureReadingCurrentUnits(reading));
            asbOutput.AppendLine("");
            // The humidity rows use the Reading2 time getters, matching the PDF.
            asbOutput.AppendLine(ReadingHelper.sLoggerMinHumidityReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMinReading2Taken(reading) + ")," + ReadingHelper.GetLoggerMinHumidityReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sLoggerMaxHumidityReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMaxReading2Taken(reading) + ")," + ReadingHelper.GetLoggerMaxHumidityReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sLoggerAverageHumidityReadingTitle + " (" + ReadingHelper.GetLoggerAverageCount(reading) + ")," + ReadingHelper.GetLoggerAverageHumidityReadingCurrentUnits(reading));
            asbOutput.AppendLine("");
            // The column heading line matches the PDF table header.
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.sTemperatureWithUnitsTitle + "," + ReadingHelper.sHumidityWithUnitsTitle);
            foreach (SubReadingModel oSubReading in reading.subReadings)
            {
                // Each sub-reading becomes one line of time, temperature and humidity, with no
                // units; the units appear only in the column headings.
                asbOutput.AppendLine(ReadingHelper.GetSubReadingDateTimeTaken(oSubReading) + "," + ReadingHelper.GetSubReadingTemperatureNoUnits(oSubReading) + "," + ReadingHelper.GetSubReadingHumidityNoUnits(oSubReading));
            }
            // The trailing blank line separates this report from whatever the caller appends next.
            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the clamp-meter report at the given cursor and returns the cursor below its final
        /// rule. It takes no document and makes no page-break check, so everything, the graph
        /// included, lands on the page behind gfx. The caller is left to ensure enough room
        /// remains.
        /// </summary>
        public static double AddOBDELIA285OrOBDELIA287ClampMeterReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // Only the 14-point font is used, so every text row in this report has the same
            // height.
            XFont fontItemValue = new XFont(DependencyService.Get<ISystemHelper>().GetDefaultSystemFont(), 14, XFontStyle.Regular);

            double dCurrentYCursorPosition = adCurrentYCursorPosition;

            // Same 10% side margins and 80% content width as the logger report.
            double dHorizontalMargin = page.Width / 100D;
            double dHorizontalMarginLeft = (page.Width / 100D) * 10;
            double dHorizontalMarginRight = page.Width - ((page.Width / 100D) * 10);
            double dPageContentWidth = dHorizontalMarginRight - dHorizontalMarginLeft;

            double dContentHeight = 0;

            dContentHeight = fontItemValue.Height;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(reading.sSerialNumber ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            dContentHeight = fontItemValue.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            dCurrentYCursorPosition += 5;

            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMarginLeft, dCurrentYCursorPosition), new XPoint(dHorizontalMarginRight, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            dContentHeight = fontItemValue.Height;
            gfx.DrawString(ReadingHelper.sClampMeterReportTitle ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.Center);
            dCurrentYCursorPosition += dContentHeight;
            dCurrentYCursorPosition += 5;

            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMarginLeft, dCurrentYCursorPosition), new XPoint(dHorizontalMarginRight, dCurrentYCursorPosition));
            // The 10-point gap after the title rule is larger than the 5-point gap used in the
            // header area.
            dCurrentYCursorPosition += 10;
            dContentHeight = fontItemValue.Height;
            // The first row pairs the rotary label with the main title. The second row labels the
            // main value with "INRUSH" when bInrushCheck is set, or with the main title otherwise,
            // and writes the main unit after a space.
            gfx.DrawString(ReadingHelper.sClampMeterRotary + ":", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(reading.dClampMeterMainTitle ?? "", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            dContentHeight = fontItemValue.Height;
            gfx.DrawString((reading.bInrushCheck ? "INRUSH" : reading.dClampMeterMainTitle) + ":", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(reading.dClampMeterMainValue + " " + reading.dClampMeterMainUnit, fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
            dCurrentYCursorPosition += dContentHeight;
            
            // Extra rows appear only when bSubCheck is set. bRecCheck then chooses between three
            // recorded statistics, all shown in the main unit, and a single sub value with its own
            // title and unit.
            if (reading.bSubCheck)
            {
                if (reading.bRecCheck)
                {
                    // The recorded block gets its own centred heading, framed by dashes, and a
                    // rule below it before the maximum, minimum and average rows.
                    dCurrentYCursorPosition += 5;
                    dContentHeight = fontItemValue.Height;
                    gfx.DrawString("- " + ReadingHelper.sClampMeterRec + " -", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.Center);
                    dCurrentYCursorPosition += dContentHeight;

                    gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMarginLeft, dCurrentYCursorPosition), new XPoint(dHorizontalMarginRight, dCurrentYCursorPosition));
                    dCurrentYCursorPosition += 10;

                    dContentHeight = fontItemValue.Height;
                    gfx.DrawString(ReadingHelper.sClampMeterRecMax + ":", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(reading.dClampMeterRecMaxValue + " " + reading.dClampMeterMainUnit, fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
                    dCurrentYCursorPosition += dContentHeight;
                    dContentHeight = fontItemValue.Height;
                    gfx.DrawString(ReadingHelper.sClampMeterRecMin + ":", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(reading.dClampMeterRecMinValue + " " + reading.dClampMeterMainUnit, fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
                    dCurrentYCursorPosition += dContentHeight;
                    dContentHeight = fontItemValue.Height;
                    gfx.DrawString(ReadingHelper.sClampMeterRecAvg + ":", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(reading.dClampMeterRecAvgValue + " " + reading.dClampMeterMainUnit, fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
                    dCurrentYCursorPosition += dContentHeight;
                }
                else
                {
                    // The sub value keeps its own title and unit, which can differ from the main
                    // reading's.
                    dContentHeight = fontItemValue.Height;
                    gfx.DrawString(reading.dClampMeterSubTitle + ":", fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterLeft);
                    gfx.DrawString(reading.dClampMeterSubValue + " " + reading.dClampMeterSubUnit, fontItemValue, XBrushes.Black, new XRect(dHorizontalMarginLeft, dCurrentYCursorPosition, dPageContentWidth, dContentHeight), XStringFormats.CenterRight);
                    dCurrentYCursorPosition += dContentHeight;
                }
            }

            // A 10-point gap and a rule separate the values from the graph. They appear whether or
            // not any sub rows were drawn.
            dCurrentYCursorPosition += 10;

            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMarginLeft, dCurrentYCursorPosition), new XPoint(dHorizontalMarginRight, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            // The graph is read from the file at dClampMeterGraphPath. File.OpenRead throws if the
            // path is null or the file cannot be opened, so the report cannot be completed without
            // that file.
            XImage image = XImage.FromStream(File.OpenRead(reading.dClampMeterGraphPath));
            // The graph is 16.8 cm wide in both cases. With recorded statistics it is drawn 8 cm
            // tall and the cursor moves 6.7 cm (about 189.9 points). Otherwise it is drawn 11 cm
            // tall and the cursor moves 9.7 cm (about 275 points). The choice depends on bRecCheck
            // even when bSubCheck is not set.
            if (reading.bRecCheck)
            {
                gfx.DrawImage(image, dHorizontalMarginLeft, dCurrentYCursorPosition, Cm(16.8), Cm(8));
                dCurrentYCursorPosition += Cm(6.7);
            }
            else
            {
                gfx.DrawImage(image, dHorizontalMarginLeft, dCurrentYCursorPosition, Cm(16.8), Cm(11));
                dCurrentYCursorPosition += Cm(9.7);
            }
                
            // dContentHeight still holds the 14-point font height from the last text row, so the
            // space below the graph is that height plus 10 points, then the closing rule.
            dCurrentYCursorPosition += dContentHeight;
            dCurrentYCursorPosition += 10;

            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMarginLeft, dCurrentYCursorPosition), new XPoint(dHorizontalMarginRight, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            // The returned cursor lies 5 points below the closing rule.
            return dCurrentYCursorPosition;
        }

        /// <summary>
        /// Converts centimetres to PDF points. A point is 1/72 inch and an inch is 2.54 cm, which
        /// gives about 28.346 points per centimetre. For example, Cm(16.8) is about 476.2 points,
        /// close to the 476-point content width of a 595-point-wide page.
        /// </summary>
        public static double Cm(double CmValue)
        {
            return CmValue * 28.346;
        }

        /// <summary>
        /// Writes the clamp-meter report as comma-separated lines in the same order as the PDF,
        /// without the graph. Unit strings have "º" replaced by "deg" and "Ω" by "ohm"; this
        /// happens only here, and the PDF shows units unchanged. Replace is called on the unit
        /// directly, so a null main unit throws NullReferenceException, as does a null sub unit on
        /// the sub-value branch.
        /// </summary>
        public static void AddOBDELIA285OrOBDELIA287ClampMeterReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sClampMeterReportTitle ?? "");
            asbOutput.AppendLine("");
            // Two blank lines follow the title here, where the logger CSV uses one.
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sClampMeterRotary + "," + reading.dClampMeterMainTitle);
            // Value and unit go in separate columns, unlike the PDF, which joins them with a
            // space. The INRUSH label follows the same rule as the PDF.
            asbOutput.AppendLine((reading.bInrushCheck ? "INRUSH" : reading.dClampMeterMainTitle) + "," + reading.dClampMeterMainValue + "," + reading.dClampMeterMainUnit.Replace("º", "deg").Replace("Ω", "ohm"));
            // The same bSubCheck and bRecCheck branches as the PDF decide which extra lines are
            // written.
            if (reading.bSubCheck)
            {
                if (reading.bRecCheck)
                {
                    // The recorded heading is written as a single cell, without the dashes used in
                    // the PDF.
                    asbOutput.AppendLine(ReadingHelper.sClampMeterRec ?? "");
                    asbOutput.AppendLine(ReadingHelper.sClampMeterRecMax + "," + reading.dClampMeterRecMaxValue + "," + reading.dClampMeterMainUnit.Replace("º", "deg").Replace("Ω", "ohm"));
                    asbOutput.AppendLine(ReadingHelper.sClampMeterRecMin + "," + reading.dClampMeterRecMinValue + "," + reading.dClampMeterMainUnit.Replace("º", "deg").Replace("Ω", "ohm"));
                    asbOutput.AppendLine(ReadingHelper.sClampMeterRecAvg + "," + reading.dClampMeterRecAvgValue + "," + reading.dClampMeterMainUnit.Replace("º", "deg").Replace("Ω", "ohm"));
                }
                else
                {
                    // The sub value keeps its own title and unit, with the same unit substitutions
                    // applied.
                    asbOutput.AppendLine(reading.dClampMeterSubTitle + "," + reading.dClampMeterSubValue + "," + reading.dClampMeterSubUnit.Replace("º", "deg").Replace("Ω", "ohm"));
                }
            }
            // The trailing blank line separates this report from the next block appended to the
            // builder.
            asbOutput.AppendLine("");
        }
    }
}
