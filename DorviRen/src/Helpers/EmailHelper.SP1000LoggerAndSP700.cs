/*
 * Lays out four kinds of instrument reading as PDF sections drawn with PdfSharp, and as the same
 * sections in comma-separated text. Each kind has a pair of methods: a PDF method and a CSV
 * method. Each PDF method takes a Y cursor, draws its rows downward from it and returns the Y just
 * below its last rule, so a caller can chain sections on one page. The two logger PDF methods also
 * pass the graphics object, document and cursor by ref to CheckIfNewPageNeeded after each table
 * row, so later rows use whatever that helper leaves behind. Every title and formatted value comes
 * from ReadingHelper. The CSV methods only append lines to a StringBuilder owned by the caller.
 */
using System.Text;
using Xamarin.Forms;
using Xamarin.Essentials;
using DorviRen.Models;
using DorviRen.Interfaces;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {
        /// <summary>
        /// Draws the SP1000 logger CO2 section in this order: serial and date lines, a ruled title
        /// band, three summary rows (minimum, maximum, average), then a two-column table with one
        /// row per sub-reading. Drawing starts at adCurrentYCursorPosition. The document and gfx
        /// parameters are ref because the page-break helper receives them by ref, so the caller's
        /// variables end up holding whatever graphics and document that helper last set.
        /// </summary>
        public static double AddSP1000LoggerCO2ReportToPDF(double adCurrentYCursorPosition, ref PdfDocument document, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // The font family comes from the platform implementation of ISystemHelper, resolved
            // through DependencyService, so every XFont below follows that device default.
            ISystemHelper lSystemHelper = DependencyService.Get<ISystemHelper>();
            string lFontName = lSystemHelper.GetDefaultSystemFont();

            // There are four sizes: 11 regular for table cells, 11 bold for the table header, 13
            // for the summary rows and 14 for the serial, date and title lines. Row heights are
            // taken from the font used on each row.
            XFont labelDateTimeFont = new XFont(lFontName, 11, XFontStyle.Regular);
            XFont headerDateTimeFont = new XFont(lFontName, 11, XFontStyle.Bold);
            XFont readingValueFont = new XFont(lFontName, 13, XFontStyle.Regular);
            XFont lblValueFont = new XFont(lFontName, 14, XFontStyle.Regular);

            // This local copy is the only Y the method advances. Every draw call reads it, and its
            // final value is the return value.
            double lnCurrentYCursorPosition = adCurrentYCursorPosition;

            // The top margin is 3% of page height, and the bottom limit sits at 97% of it. For
            // example, a page 842 high gives 25.26 and 816.74. Both values are used only by the
            // page-break checks in the table loop.
            double lnPageTopMargin = ((double)page.Height / 100) * 3;
            double lnPageBottomMargin = (page.Height - ((double)page.Height / 100) * 3);

            // Ten percent is inset on each side. For a page 600 wide the left edge is 60, the
            // right edge is 540 and the text column is 480 wide.
            double lnLeftMargin = ((double)page.Width / 100) * 10;
            double lnRightMargin = (page.Width - ((double)page.Width / 100) * 10);

            // Every full-width row and every horizontal rule spans this column, from the left
            // margin to the right margin.
            double lnColumnWidth = lnRightMargin - lnLeftMargin;

            double lnLabelSubHeight = 0;

            // These two locals are set only once the two-column table starts. Before that point
            // all text uses the full column width.
            double lnGfxColumnWidth = 0;
            double lnGfxXPosition = 0;

            // dessiner la ligne de serial

            lnLabelSubHeight = lblValueFont.Height;
            // The label and the value below are drawn into the same full-width rectangle.
            // CenterLeft and CenterRight push them to opposite ends of one row, both vertically
            // centred in the font height.
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            // A null serial number is replaced with an empty string, so the row still draws and
            // only the label shows.
            gfx.DrawString(reading.sSerialNumber ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // DateTimeTaken
            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            // The formatted time comes from ReadingHelper. A null result draws as blank.
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;


            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            // Each separator rule has 5 units of space added above and below, so it sits between
            // the date line and the title band.
            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;


            // 0 Report
            lnLabelSubHeight = lblValueFont.Height;
            // The report title is centred across the whole column. A null title draws nothing, but
            // the cursor still moves down by one line height.
            gfx.DrawString(ReadingHelper.sLoggerCO2ReportTitle ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.Center);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;


            // Minimum CO2 Level

            lnLabelSubHeight = readingValueFont.Height;
            // The label carries the time of the minimum in parentheses. A null time is dropped by
            // string concatenation, which gives just the title followed by empty parentheses and a
            // colon.
            gfx.DrawString(ReadingHelper.sLoggerMinCO2ReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMinReadingTaken(reading) + "):", readingValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            // The value is right-aligned in the same rectangle. The row height still comes from
            // the 13-point font set just above.
            gfx.DrawString(ReadingHelper.GetLoggerMinCO2ReadingPPM(reading) ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Maximum CO2 Level
            lnLabelSubHeight = readingValueFont.Height;
            gfx.DrawString(ReadingHelper.sLoggerMaxCO2ReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMaxReadingTaken(reading) + "):", readingValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLoggerMaxCO2ReadingPPM(reading) ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Average CO2 Level
            lnLabelSubHeight = readingValueFont.Height;
            // On the average row the parentheses hold the value from GetLoggerAverageCount rather
            // than a time.
            gfx.DrawString(ReadingHelper.sLoggerAverageCO2ReadingTitle + " (" + ReadingHelper.GetLoggerAverageCount(reading) + "):", readingValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLoggerAverageCO2ReadingPPM(reading) ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            // The rule under the summary rows is followed by 10 units of space instead of 5, which
            // separates it from the table header.
            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 10;

            // two columns: date/time and value
            lnGfxColumnWidth = lnColumnWidth / 2;
            // The header row height comes from the bold 11-point font. Each data row below resets
            // the height to the regular 11-point font.
            lnLabelSubHeight = headerDateTimeFont.Height;

            // The first column starts at the left margin and is half the text column wide. For a
            // 480 column that is 240.
            lnGfxXPosition = lnLeftMargin;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle ?? "", headerDateTimeFont, XBrushes.Black,
                    new XRect(lnGfxXPosition, lnCurrentYCursorPosition, lnGfxColumnWidth, lnLabelSubHeight),
                    XStringFormats.Center);

            // The second column starts halfway across. With a left margin of 60 and columns 240
            // wide it begins at 300, so the two halves tile the text column exactly.
            lnGfxXPosition = lnLeftMargin + lnGfxColumnWidth;
            gfx.DrawString(ReadingHelper.sCarbonDioxideWithUnitsTitle ?? "", headerDateTimeFont, XBrushes.Black,
                    new XRect(lnGfxXPosition, lnCurrentYCursorPosition, lnGfxColumnWidth, lnLabelSubHeight),
                    XStringFormats.Center);

            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;


            // Sub-readings are drawn in the order the list holds them. An empty list leaves only
            // the header row, and a null list throws here at the foreach.
            foreach (SubReadingModel lSubReading in reading.subReadings)
            {
                // The row height is reassigned on every pass because the page-break call below is
                // handed this value.
                lnLabelSubHeight = labelDateTimeFont.Height;

                lnGfxXPosition = lnLeftMargin;
                gfx.DrawString(ReadingHelper.GetSubReadingDateTimeTaken(lSubReading) ?? "", labelDateTimeFont, XBrushes.Black,
                        new XRect(lnGfxXPosition, lnCurrentYCursorPosition, lnGfxColumnWidth, lnLabelSubHeight),
                        XStringFormats.Center);

                lnGfxXPosition = lnLeftMargin + lnGfxColumnWidth;
                gfx.DrawString(ReadingHelper.GetSubReadingCO2NoUnits(lSubReading) ?? "", labelDateTimeFont, XBrushes.Black,
                        new XRect(lnGfxXPosition, lnCurrentYCursorPosition, lnGfxColumnWidth, lnLabelSubHeight),
                        XStringFormats.Center);

                // bump the cursor y coordinate
                lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;


                // This check runs after the row is drawn and the cursor advanced, and it is passed
                // the row height. Because gfx and the cursor are passed by ref, any replacement
                // graphics object or reset Y that the helper sets is what the next row draws with.
                CheckIfNewPageNeeded(ref gfx, ref document, lnLabelSubHeight, lnPageTopMargin, lnPageBottomMargin, ref lnCurrentYCursorPosition);


            }
            // reserve space for the footer bar
            double lnRecordPanelSubHeight = 15;
            // The same check is made once more with a fixed 15 before the closing space and rule.
            // It runs even when the list was empty.
            CheckIfNewPageNeeded(ref gfx, ref document, lnRecordPanelSubHeight, lnPageTopMargin, lnPageBottomMargin, ref lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 10;

            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            // The Y handed back is 5 below the closing rule, ready for the caller's next section.
            return lnCurrentYCursorPosition;
        }

        /// <summary>
        /// Writes the same sections as the PDF method, in the same order, as lines of text. Fields
        /// are joined by a bare comma and are not quoted. Nothing in the builder is cleared, so
        /// reports add on after whatever it already holds.
        /// </summary>
        public static void AddSP1000LoggerCO2ReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            // String concatenation turns a null serial into an empty field, so the line still has
            // its label and a comma.
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            // Each AppendLine call with an empty string writes a blank line. These blank lines
            // stand in for the spacing and rules of the PDF layout.
            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sLoggerCO2ReportTitle ?? "");

            asbOutput.AppendLine("");

            // The label and its parenthesised time make the first field, and the formatted value
            // is the second. This gives the same text as the PDF row, minus the trailing colon.
            asbOutput.AppendLine(ReadingHelper.sLoggerMinCO2ReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMinReadingTaken(reading) + ")," + ReadingHelper.GetLoggerMinCO2ReadingPPM(reading));

            asbOutput.AppendLine(ReadingHelper.sLoggerMaxCO2ReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMaxReadingTaken(reading) + ")," + ReadingHelper.GetLoggerMaxCO2ReadingPPM(reading));

            asbOutput.AppendLine(ReadingHelper.sLoggerAverageCO2ReadingTitle + " (" + ReadingHelper.GetLoggerAverageCount(reading) + ")," + ReadingHelper.GetLoggerAverageCO2ReadingPPM(reading));

            asbOutput.AppendLine("");

            // This header line matches the two bold column titles of the PDF table.
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + ","
                        + ReadingHelper.sCarbonDioxideWithUnitsTitle
                        );

            // Each sub-reading becomes one line holding the time and then the unitless value. An
            // empty list leaves the header line with nothing under it.
            foreach (SubReadingModel lSubReading in reading.subReadings)
            {
                asbOutput.AppendLine(ReadingHelper.GetSubReadingDateTimeTaken(lSubReading) + ","
                                     + ReadingHelper.GetSubReadingCO2NoUnits(lSubReading)
                                    );
            }

            // The trailing blank line separates this report from anything appended to the builder
            // afterwards.
            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the SP700 live CO section: serial and date lines, a title band and a single CO
        /// value row. It takes no document and never checks for a page break, so the whole block is
        /// drawn on the current page starting at whatever Y it is given.
        /// </summary>
        public static double AddSP700LiveCOReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            ISystemHelper lSystemHelper = DependencyService.Get<ISystemHelper>();
            string lFontName = lSystemHelper.GetDefaultSystemFont();

            // Only the 14-point font is needed, because every row in this section uses it.
            XFont lblValueFont = new XFont(lFontName, 14, XFontStyle.Regular);

            double lnCurrentYCursorPosition = adCurrentYCursorPosition;

            // The margins match the logger methods at 10% per side. No vertical margins are
            // computed, because nothing here checks for a page break.
            double lnLeftMargin = ((double)page.Width / 100) * 10;
            double lnRightMargin = (page.Width - ((double)page.Width / 100) * 10);

            double lnColumnWidth = lnRightMargin - lnLeftMargin;

            double lnLabelSubHeight = 0;

            // dessiner la ligne de serial

            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(reading.sSerialNumber ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // DateTimeTaken
            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;


            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;


            // 0 Report
            lnLabelSubHeight = lblValueFont.Height;
            // This is the same centred title band as the logger layout, but with the live CO
            // title.
            gfx.DrawString(ReadingHelper.sLiveCOReportTitle ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.Center);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 10;


            // COx
            lnLabelSubHeight = lblValueFont.Height;

            // The label is drawn in black, while the value that follows uses a brush chosen by
            // ReadingHelper from the reading itself.
            gfx.DrawString(ReadingHelper.sCOTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            // The value colour comes from GetPDFCOReadingTextColor. The CSV output for this report
            // has no equivalent, so the colour appears only in the PDF.
            gfx.DrawString(ReadingHelper.GetCOReadingPPM(reading) ?? "", lblValueFont, ReadingHelper.GetPDFCOReadingTextColor(reading),
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + (lnLabelSubHeight + 10);

            // The CO row moves the cursor by its height plus 10 in a single step, which puts the
            // closing rule 10 below the row text. Traced from a start Y of 100 with line height h:
            // the first rule is at 105+2h, the second at 115+3h, the CO row at 125+3h, this rule
            // at 135+4h, and the return value is 140+4h.
            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            // The returned Y is 5 below the closing rule, as in the other PDF methods.
            return lnCurrentYCursorPosition;
        }

        /// <summary>
        /// The text form of the live CO report has the serial and date lines, the title between
        /// blank lines, then one line with the label and the CO value.
        /// </summary>
        public static void AddSP700LiveCOReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sLiveCOReportTitle ?? "");

            asbOutput.AppendLine("");

            // The value is the same formatted string drawn in the PDF, written without the text
            // colour.
            asbOutput.AppendLine(ReadingHelper.sCOTitle + "," + ReadingHelper.GetCOReadingPPM(reading));

            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the SP700 ambient CO section: serial and date lines, a title band, then four label
        /// and value rows (minimum, maximum, average, total time). Like the live CO method it takes
        /// no document and makes no page-break check.
        /// </summary>
        public static double AddSP700AmbientCOReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            ISystemHelper lSystemHelper = DependencyService.Get<ISystemHelper>();
            string lFontName = lSystemHelper.GetDefaultSystemFont();

            XFont lblValueFont = new XFont(lFontName, 14, XFontStyle.Regular);

            double lnCurrentYCursorPosition = adCurrentYCursorPosition;

            double lnLeftMargin = ((double)page.Width / 100) * 10;
            double lnRightMargin = (page.Width - ((double)page.Width / 100) * 10);

            double lnColumnWidth = lnRightMargin - lnLeftMargin;

            double lnLabelSubHeight = 0;

            // dessiner la ligne de serial

            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(reading.sSerialNumber ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // DateTimeTaken
            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;


            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;


            // 0 Report
            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sAmbientCOReportTitle ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.Center);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            // The rule under the title is followed by 10 units of space, giving the value rows the
            // same gap the live CO layout uses.
            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 10;

            // Minimum CO Level

            lnLabelSubHeight = lblValueFont.Height;
            // Minimum, maximum and average all use the 14-point font, so each of the four rows is
            // one line height tall.
            gfx.DrawString(ReadingHelper.sMinCOLevelTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            // Each of the three level values gets its own brush from a ReadingHelper method for
            // that statistic, so they can be coloured independently. The labels stay black.
            gfx.DrawString(ReadingHelper.GetMinCOReadingPPM(reading) ?? "", lblValueFont, ReadingHelper.GetPDFTotalMinAmbientCOReadingTextColor(reading),
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Maximum CO Level
            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sMaxCOLevelTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetMaxCOReadingPPM(reading) ?? "", lblValueFont, ReadingHelper.GetPDFTotalMaxAmbientCOReadingTextColor(reading),
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Average CO Level
            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sAverageCOLevelTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetAverageCOReadingPPM(reading) ?? "", lblValueFont, ReadingHelper.GetPDFTotalAverageAmbientCOReadingTextColor(reading),
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Total Time
            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sTotalTimeTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            // Total time is drawn in black, and its text is formatted by ReadingHelper.
            gfx.DrawString(ReadingHelper.GetAmbientCOTestTotalTimeMinSecs(reading) ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;


            // The closing rule sits 10 below the last row, matching the gap the live CO row
            // leaves.
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 10;

            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            // The returned Y is 5 below the closing rule.
            return lnCurrentYCursorPosition;
        }

        /// <summary>
        /// The text form of the ambient CO report writes the same four rows as "label,value" lines.
        /// There is no parenthesised detail and no table, and the level colours from the PDF are
        /// not carried over.
        /// </summary>
        public static void AddSP700AmbientCOReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sAmbientCOReportTitle ?? "");

            asbOutput.AppendLine("");

            // These four lines run in the same order as the PDF rows. A null value becomes an
            // empty second field.
            asbOutput.AppendLine(ReadingHelper.sMinCOLevelTitle + "," + ReadingHelper.GetMinCOReadingPPM(reading));
            asbOutput.AppendLine(ReadingHelper.sMaxCOLevelTitle + "," + ReadingHelper.GetMaxCOReadingPPM(reading));
            asbOutput.AppendLine(ReadingHelper.sAverageCOLevelTitle + "," + ReadingHelper.GetAverageCOReadingPPM(reading));
            asbOutput.AppendLine(ReadingHelper.sTotalTimeTitle + "," + ReadingHelper.GetAmbientCOTestTotalTimeMinSecs(reading));
            // The trailing blank line keeps the next report appended to the builder visually
            // separate.
            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the SP700 logger CO section with the same layout and cursor arithmetic as the
        /// SP1000 logger CO2 method, but with CO titles and CO value getters. Its document and gfx
        /// parameters are ref for the same page-break reason.
        /// </summary>
        public static double AddSP700LoggerCOReportToPDF(double adCurrentYCursorPosition, ref PdfDocument document, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            ISystemHelper lSystemHelper = DependencyService.Get<ISystemHelper>();
            string lFontName = lSystemHelper.GetDefaultSystemFont();

            // The four fonts match the SP1000 logger layout: 11 regular for cells, 11 bold for
            // headers, 13 for summary rows and 14 for the top lines.
            XFont labelDateTimeFont = new XFont(lFontName, 11, XFontStyle.Regular);
            XFont headerDateTimeFont = new XFont(lFontName, 11, XFontStyle.Bold);
            XFont readingValueFont = new XFont(lFontName, 13, XFontStyle.Regular);
            XFont lblValueFont = new XFont(lFontName, 14, XFontStyle.Regular);

            double lnCurrentYCursorPosition = adCurrentYCursorPosition;

            // The top and bottom limits are again 3% and 97% of page height. They are used only by
            // the page-break checks in the table loop.
            double lnPageTopMargin = ((double)page.Height / 100) * 3;
            double lnPageBottomMargin = (page.Height - ((double)page.Height / 100) * 3);

            // The same 10% side insets give the same column width as every other section, so the
            // rules line up across reports.
            double lnLeftMargin = ((double)page.Width / 100) * 10;
            double lnRightMargin = (page.Width - ((double)page.Width / 100) * 10);

            double lnColumnWidth = lnRightMargin - lnLeftMargin;

            double lnLabelSubHeight = 0;

            double lnGfxColumnWidth = 0;
            double lnGfxXPosition = 0;

           // dessiner la ligne de serial


            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(reading.sSerialNumber ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // DateTimeTaken
            lnLabelSubHeight = lblValueFont.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;


            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;


            // 0 Report
            lnLabelSubHeight = lblValueFont.Height;
            // This draws the CO logger title centred between two rules, each rule with 5 units of
            // space on either side.
            gfx.DrawString(ReadingHelper.sLoggerCOReportTitle ?? "", lblValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.Center);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;


            // Minimum CO Level

            lnLabelSubHeight = readingValueFont.Height;
            // The minimum row label carries the time of the minimum in parentheses, taken from the
            // same ReadingHelper time getter the CO2 report uses.
            gfx.DrawString(ReadingHelper.sLoggerMinCOReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMinReadingTaken(reading) + "):", readingValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            // In this report the summary value is drawn in the same 13-point font as its label,
            // and the row height comes from that font too.
            gfx.DrawString(ReadingHelper.GetLoggerMinCOReadingPPM(reading) ?? "", readingValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Maximum CO Level
            lnLabelSubHeight = readingValueFont.Height;
            gfx.DrawString(ReadingHelper.sLoggerMaxCOReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMaxReadingTaken(reading) + "):", readingValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLoggerMaxCOReadingPPM(reading) ?? "", readingValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Average CO Level
            lnLabelSubHeight = readingValueFont.Height;
            // The average row shows the value from GetLoggerAverageCount in parentheses, as the
            // CO2 report does.
            gfx.DrawString(ReadingHelper.sLoggerAverageCOReadingTitle + " (" + ReadingHelper.GetLoggerAverageCount(reading) + "):", readingValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLoggerAverageCOReadingPPM(reading) ?? "", readingValueFont, XBrushes.Black,
                    new XRect(lnLeftMargin, lnCurrentYCursorPosition, lnColumnWidth, lnLabelSubHeight),
                    XStringFormats.CenterRight);
            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            // The rule under the summary rows is followed by 10 units of space before the table
            // header.
            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 10;

            // two columns: date/time and value
            lnGfxColumnWidth = lnColumnWidth / 2;
            lnLabelSubHeight = headerDateTimeFont.Height;

            lnGfxXPosition = lnLeftMargin;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle ?? "", headerDateTimeFont, XBrushes.Black,
                    new XRect(lnGfxXPosition, lnCurrentYCursorPosition, lnGfxColumnWidth, lnLabelSubHeight),
                    XStringFormats.Center);

            lnGfxXPosition = lnLeftMargin + lnGfxColumnWidth;
            // The second header uses the CO-with-units title. Data cells below use the unitless CO
            // text, so the unit appears only once, in the header.
            gfx.DrawString(ReadingHelper.sCarbonMonoxideWithUnitsTitle ?? "", headerDateTimeFont, XBrushes.Black,
                    new XRect(lnGfxXPosition, lnCurrentYCursorPosition, lnGfxColumnWidth, lnLabelSubHeight),
                    XStringFormats.Center);

            // bump the cursor y coordinate
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;


            // Rows are drawn in list order. An empty list leaves only the header row, and a null
            // list throws here.
            foreach (SubReadingModel lSubReading in reading.subReadings)
            {
                lnLabelSubHeight = labelDateTimeFont.Height;

                lnGfxXPosition = lnLeftMargin;
                gfx.DrawString(ReadingHelper.GetSubReadingDateTimeTaken(lSubReading) ?? "", labelDateTimeFont, XBrushes.Black,
                        new XRect(lnGfxXPosition, lnCurrentYCursorPosition, lnGfxColumnWidth, lnLabelSubHeight),
                        XStringFormats.Center);

                lnGfxXPosition = lnLeftMargin + lnGfxColumnWidth;
                // Each value cell is centred in the right half, matching its header.
                gfx.DrawString(ReadingHelper.GetSubReadingCONoUnits(lSubReading) ?? "", labelDateTimeFont, XBrushes.Black,
                        new XRect(lnGfxXPosition, lnCurrentYCursorPosition, lnGfxColumnWidth, lnLabelSubHeight),
                        XStringFormats.Center);

                // bump the cursor y coordinate
                lnCurrentYCursorPosition = lnCurrentYCursorPosition + lnLabelSubHeight;


                // The page-break check runs after each row, with that row's height. Any graphics
                // object or Y position it leaves through the ref parameters is what the next row
                // uses.
                CheckIfNewPageNeeded(ref gfx, ref document, lnLabelSubHeight, lnPageTopMargin, lnPageBottomMargin, ref lnCurrentYCursorPosition);


            }
            // reserve space for the footer bar
            double lnRecordPanelSubHeight = 15;
            // This final check with a fixed height of 15 runs before the closing gap and rule,
            // whether or not the table had any rows.
            CheckIfNewPageNeeded(ref gfx, ref document, lnRecordPanelSubHeight, lnPageTopMargin, lnPageBottomMargin, ref lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 10;

            gfx.DrawLine(XPens.Black, lnLeftMargin, lnCurrentYCursorPosition, lnRightMargin, lnCurrentYCursorPosition);

            // Espace vide
            lnCurrentYCursorPosition = lnCurrentYCursorPosition + 5;

            // The returned Y is 5 below the closing rule, so the caller continues from there.
            return lnCurrentYCursorPosition;
        }

        /// <summary>
        /// The text form of the SP700 logger CO report follows the CO2 logger CSV line for line:
        /// header lines, title, three summary lines, a column header, then one "time,value" line
        /// per sub-reading.
        /// </summary>
        public static void AddSP700LoggerCOReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sLoggerCOReportTitle ?? "");

            asbOutput.AppendLine("");

            // The label and the parenthesised time form one field, and the CO value is the second.
            asbOutput.AppendLine(ReadingHelper.sLoggerMinCOReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMinReadingTaken(reading) + ")," + ReadingHelper.GetLoggerMinCOReadingPPM(reading));

            asbOutput.AppendLine(ReadingHelper.sLoggerMaxCOReadingTitle + " (" + ReadingHelper.GetDateTimeLoggerMaxReadingTaken(reading) + ")," + ReadingHelper.GetLoggerMaxCOReadingPPM(reading));

            asbOutput.AppendLine(ReadingHelper.sLoggerAverageCOReadingTitle + " (" + ReadingHelper.GetLoggerAverageCount(reading) + ")," + ReadingHelper.GetLoggerAverageCOReadingPPM(reading));

            asbOutput.AppendLine("");

            // This column header uses the CO-with-units title, the same as the PDF table header.
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + ","
                        + ReadingHelper.sCarbonMonoxideWithUnitsTitle
                        );

            // Sub-readings are written in list order with unitless CO values. A null list throws
            // here, just as in the PDF method.
            foreach (SubReadingModel lSubReading in reading.subReadings)
            {
                asbOutput.AppendLine(ReadingHelper.GetSubReadingDateTimeTaken(lSubReading) + ","
                                     + ReadingHelper.GetSubReadingCONoUnits(lSubReading)
                                    );
            }

            // A blank line ends the report so that later appends start on a separate block.
            asbOutput.AppendLine("");
        }
    }
}
