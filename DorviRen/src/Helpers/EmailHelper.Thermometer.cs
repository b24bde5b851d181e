/*
 * Writes a reading's temperature report sections in two forms: drawn onto PDFsharp pages through
 * an XGraphics, or appended as comma-separated lines to a StringBuilder. Each PDF method takes the
 * vertical cursor where its section should start. It draws label/value rows, centred titles and
 * horizontal rules between side margins of 10% of the page width, then returns the cursor below
 * what it drew, so a caller can chain sections down the page. The multi-point and logger variants
 * can run past one page; they reassign the by-reference graphics when pages are added, so callers
 * must keep drawing with the gfx they get back. Each CSV method writes the same texts as its PDF
 * counterpart, uses blank lines in place of the PDF's rules, and ends with a blank line.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DorviRen.Helpers;
using DorviRen.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamarinImage = Xamarin.Forms.Image;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {
        /// <summary>
        /// Draws the single-reading live temperature section in this order: serial number and time
        /// taken, a rule, the centred report title, a rule, the temperature in current units, and a
        /// closing rule. gfx is passed by reference but never reassigned here, so everything lands
        /// on the page the caller passed.
        /// </summary>
        public static double AddSP341OrSP323LiveTempReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // The font family comes from the platform's ISystemHelper implementation resolved
            // through Xamarin.Forms DependencyService. Every string in this method uses it at 14
            // points, so each row is one line-height of that font tall.
            string sDefaultFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            XFont fontTitle = new XFont(sDefaultFont, 14);

            double dCurrentYCursorPosition = adCurrentYCursorPosition;
            // Worked example: a page 600 points wide gives 6 points per percent, a left margin at
            // 60, a right margin at 540 and a section width of 480.
            double dOnePercentWidth = page.Width / 100;
            double lineLeftOffset = dOnePercentWidth * 10;
            double lineRightOffset = page.Width - (dOnePercentWidth * 10);
            double sectionWidth = lineRightOffset - lineLeftOffset;
            double dSectionHeight = 0;
            dSectionHeight = fontTitle.Height;

            //Serial Number:
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            // The value is drawn into the same rectangle as the label but aligned right, so label
            // and value share one line at opposite edges. ?? "" turns a null serial number into an
            // empty string before DrawString sees it.
            gfx.DrawString(reading.sSerialNumber ?? "", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            // The cursor moves by exactly one line height, so the next row sits directly under
            // this one with no gap.
            dCurrentYCursorPosition += dSectionHeight;
            //Date/Time taken:
            dSectionHeight = fontTitle.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;
            // A 5-point gap above the rule and another 5 points below it keep the text on both
            // sides from touching the line.
            dCurrentYCursorPosition += 5;

            //--------------------------------------------------------

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            //--------------------------------------------------------

            //Live Temperature Report:
            dSectionHeight = fontTitle.Height;
            // The title is centred both ways across the full section width, so it sits between the
            // two rules.
            gfx.DrawString(ReadingHelper.sLiveTemperatureReportTitle ?? "", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.Center);
            dCurrentYCursorPosition += dSectionHeight;
            dCurrentYCursorPosition += 5;

            //--------------------------------------------------------

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            // A wider 10-point gap sets off the value row, matched by the 10 points added after
            // it.
            dCurrentYCursorPosition += 10;

            //--------------------------------------------------------

            dSectionHeight = fontTitle.Height;
            gfx.DrawString(ReadingHelper.sTemperatureTitle + ":", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            // The text, including its unit, comes entirely from ReadingHelper; this method only
            // places it.
            gfx.DrawString(ReadingHelper.GetTemperatureReadingCurrentUnits(reading) ?? "", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;
            dCurrentYCursorPosition += 10;

            //--------------------------------------------------------

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            // The returned position is 5 points below the closing rule, which is where the
            // caller's next section begins.
            dCurrentYCursorPosition += 5;

            //--------------------------------------------------------

            return dCurrentYCursorPosition;
        }

        /// <summary>
        /// CSV form of the live section, with one "title,value" line per row. Concatenating a null
        /// value in C# yields an empty string, so a missing serial number leaves the title followed
        /// by a bare comma. Titles carry no colon here, unlike the PDF labels.
        /// </summary>
        public static void AddSP341OrSP323LiveTempReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            asbOutput.AppendLine("");
            // The report title gets a line of its own, with blank lines on both sides standing in
            // for the PDF's rules.
            asbOutput.AppendLine(ReadingHelper.sLiveTemperatureReportTitle ?? "");
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sTemperatureTitle + "," + ReadingHelper.GetTemperatureReadingCurrentUnits(reading));
            asbOutput.AppendLine("");
        }
        /// <summary>
        /// Draws a four-column table (reference ID, time taken, serial number, temperature) with
        /// one row per reading, sorted by the time each was taken. When rows reach the lower limit,
        /// the method adds a page to document, switches gfx to it, repeats the column header and
        /// continues. The returned cursor belongs to whichever page was drawn last. The page
        /// parameter is only a local copy, so the caller learns of a new page only through gfx.
        /// </summary>
        public static double AddSP341OrSP323MultiPointLiveTempReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, PdfDocument document, List<ReadingModel> readings)
        {
            string sDefaultFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            XFont fontTitle = new XFont(sDefaultFont, 14);
            // Rows use 11-point regular text, the column header uses 11-point bold, and the
            // section title uses 14 points.
            XFont fontLineTitle = new XFont(sDefaultFont, 11);
            XFont fontLineTitleBold = new XFont(sDefaultFont, 11, XFontStyle.Bold);
            double dCurrentYCursorPosition = adCurrentYCursorPosition;
            double dOnePercentWidth = page.Width / 100;
            // topOffset is 5% of the page width, not the height, and serves as the top margin on
            // continuation pages. A 600-wide page gives 30.
            double topOffset = dOnePercentWidth * 5;
            double lineLeftOffset = dOnePercentWidth * 10;
            double lineRightOffset = page.Width - (dOnePercentWidth * 10);
            double sectionWidth = lineRightOffset - lineLeftOffset;
            double dSectionHeight = 0;
            double dColumnWidth = 0;
            double dColumnLeftOffset = 0;
            // 66 points are kept clear at the bottom of every page the table uses.
            double dBottomFooter = 66;
            // Lower limit for rows. For example, with a page height of 842, topOffset 30 and a
            // title-font height of 16, the limit is 842 - 30 - 66 - 16 = 730.
            double dTestPageHeight = (page.Height - topOffset - dBottomFooter) - (fontTitle.Height);

            //Live Temperature Report:
            dSectionHeight = fontTitle.Height;
            gfx.DrawString(ReadingHelper.sLiveTemperatureReportTitle ?? "", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.Center);
            dCurrentYCursorPosition += dSectionHeight;
            dCurrentYCursorPosition += 5;

            //--------

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 10;

            //--------

            //Reference ID | Date/Time Taken | Serial Number | Temperature: 
            //  column header
            dColumnWidth = sectionWidth / 4;
            // Each column is a quarter of the section width. With 480 points that is 120 each,
            // with the columns starting at 60, 180, 300 and 420.
            dColumnLeftOffset = lineLeftOffset;
            dSectionHeight = fontLineTitleBold.Height;
            dColumnLeftOffset = lineLeftOffset;
            gfx.DrawString(ReadingHelper.sReferenceIDTitle ?? "", fontLineTitleBold, XBrushes.Black,
                new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                XStringFormats.Center);

            // The second column is measured again from the left margin; the third and fourth each
            // add one more column width.
            dColumnLeftOffset = lineLeftOffset + dColumnWidth;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle ?? "", fontLineTitleBold, XBrushes.Black,
                new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                XStringFormats.Center);

            dColumnLeftOffset += dColumnWidth;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle ?? "", fontLineTitleBold, XBrushes.Black,
                new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                XStringFormats.Center);

            dColumnLeftOffset += dColumnWidth;
            // The header carries the temperature unit, so the rows can show bare numbers.
            gfx.DrawString(ReadingHelper.sTemperatureWithUnitsTitle ?? "", fontLineTitleBold, XBrushes.Black,
                new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                XStringFormats.Center);

            // No gap is added, so the first data row sits directly under the header.
            dCurrentYCursorPosition += dSectionHeight;

            //--------

            int iLineCount = 0;
            int iLineCountMax = 0;
            dSectionHeight = fontLineTitle.Height;
            // The total row count lets the loop recognise the last reading when deciding about a
            // page break.
            iLineCountMax = readings.Count;
            // Rows are ordered by dtDateTimeReadingTaken, earliest first. LINQ's OrderBy is
            // stable, so readings with equal times keep their list order, and the list itself is
            // not reordered.
            foreach (ReadingModel item in readings.OrderBy(item => item.dtDateTimeReadingTaken))
            { 
                //Reference ID | Date/Time Taken | Serial Number | Temperature: 
                //  value        
                dColumnLeftOffset = lineLeftOffset;
                gfx.DrawString(item.sReferenceID ?? "", fontLineTitle, XBrushes.Black,
                    new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                    XStringFormats.Center);

                dColumnLeftOffset = lineLeftOffset + dColumnWidth;
                gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(item) ?? "", fontLineTitle, XBrushes.Black,
                    new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                    XStringFormats.Center);

                dColumnLeftOffset += dColumnWidth;
                gfx.DrawString(item.sSerialNumber ?? "", fontLineTitle, XBrushes.Black,
                    new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                    XStringFormats.Center);

                dColumnLeftOffset += dColumnWidth;
                // The value is taken without units because the column header already shows them.
                gfx.DrawString(ReadingHelper.GetTemperatureReadingNoUnits(item) ?? "", fontLineTitle, XBrushes.Black,
                    new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                    XStringFormats.Center);

                // Every row advances the cursor by one line-height of the 11-point regular font.
                dCurrentYCursorPosition += dSectionHeight;

                // The test runs after the row is drawn, so one row may end past the limit.
                // iLineCount still holds the index of the row just drawn. For 3 readings the last
                // row has index 2 = 3 - 1, so no trailing page holding only a header is ever
                // created.
                if (dCurrentYCursorPosition >= dTestPageHeight && iLineCount != iLineCountMax - 1)
                {
                    // The new page is added to the same document. Reassigning gfx through ref
                    // makes the caller's variable point at this page's graphics as well.
                    page = document.AddPage();
                    gfx = XGraphics.FromPdfPage(page);

                    // dSectionHeight still holds the row height here, so the header starts two
                    // rows below the top margin. For example, with a 30-point margin and 13-point
                    // rows, it starts at 30 + 13 + 13 = 56.
                    dCurrentYCursorPosition = topOffset + dSectionHeight + dSectionHeight;

                    // The height switches to the bold font for the repeated header and back to the
                    // row font at the end of the block. Rows after the break therefore keep their
                    // normal spacing.
                    dSectionHeight = fontLineTitleBold.Height;
                    dColumnLeftOffset = lineLeftOffset;
                    gfx.DrawString(ReadingHelper.sReferenceIDTitle ?? "", fontLineTitleBold, XBrushes.Black,
                        new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                        XStringFormats.Center);

                    dColumnLeftOffset = lineLeftOffset + dColumnWidth;
                    gfx.DrawString(ReadingHelper.sDateTimeTakenTitle ?? "", fontLineTitleBold, XBrushes.Black,
                        new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                        XStringFormats.Center);

                    dColumnLeftOffset += dColumnWidth;
                    gfx.DrawString(ReadingHelper.sSerialNumberTitle ?? "", fontLineTitleBold, XBrushes.Black,
                        new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                        XStringFormats.Center);

                    dColumnLeftOffset += dColumnWidth;
                    gfx.DrawString(ReadingHelper.sTemperatureWithUnitsTitle ?? "", fontLineTitleBold, XBrushes.Black,
                        new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                        XStringFormats.Center);

                    dCurrentYCursorPosition += dSectionHeight;
                    dSectionHeight = fontLineTitle.Height;
                }

                // The counter advances for every row, including one that caused a page break.
                iLineCount += 1;
            }

            // After the last row come a 10-point gap, a rule and 5 more points. With no readings
            // the loop never runs, and the header is followed directly by this rule.
            dCurrentYCursorPosition += 10;

            //--------

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            //--------

            return dCurrentYCursorPosition;
        }

        /// <summary>
        /// CSV form of the multi-point table: the title, a blank line, a header line, then one
        /// comma-separated line per reading. Rows follow the list's own order, not the time order
        /// used in the PDF, and there is no paging.
        /// </summary>
        public static void AddSP341OrSP323MultiPointLiveTempReportToCSV(List<ReadingModel> readings, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sLiveTemperatureReportTitle ?? "");
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sReferenceIDTitle + "," + 
                ReadingHelper.sDateTimeTakenTitle + "," + 
                ReadingHelper.sSerialNumberTitle + "," + 
                ReadingHelper.sTemperatureWithUnitsTitle);

             foreach (ReadingModel item in readings)
            {
                // The reference ID, time taken, serial number and unitless temperature fill the
                // four fields in the same order as the header; null parts become empty fields.
                asbOutput.AppendLine(item.sReferenceID + "," + ReadingHelper.GetDateTimeReadingTaken(item) + "," + item.sSerialNumber + "," + ReadingHelper.GetTemperatureReadingNoUnits(item));
            }
            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the differential temperature section. It uses the same header block and rules as
        /// the live section but three value rows: the first temperature, the second temperature and
        /// their difference. Everything is drawn on the caller's page, and the cursor below the
        /// closing rule is returned.
        /// </summary>
        public static double AddSP341OrSP323DiffTempReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            string sDefaultFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            XFont fontTitle = new XFont(sDefaultFont, 14);

            double dCurrentYCursorPosition = adCurrentYCursorPosition;
            double dOnePercentWidth = page.Width / 100;
            double lineLeftOffset = dOnePercentWidth * 10;
            double lineRightOffset = page.Width - (dOnePercentWidth * 10);
            double sectionWidth = lineRightOffset - lineLeftOffset;
            double dSectionHeight = 0;
            dSectionHeight = fontTitle.Height;

            //Serial Number:
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            gfx.DrawString(reading.sSerialNumber ?? "", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;
            //Date/Time taken:
            dSectionHeight = fontTitle.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;
            dCurrentYCursorPosition += 5;

            //--------------------------------------------------------

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            //--------------------------------------------------------

            //Differential Temperature Report:
            dSectionHeight = fontTitle.Height;
            // The centred title here is the differential report title, framed by rules exactly as
            // in the live section.
            gfx.DrawString(ReadingHelper.sDiffTempReportTitle ?? "", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.Center);
            dCurrentYCursorPosition += dSectionHeight;
            dCurrentYCursorPosition += 5;

            //--------------------------------------------------------

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 10;

            //--------------------------------------------------------

            dSectionHeight = fontTitle.Height;
            // The labels of the first two rows come from the reading itself, not from
            // ReadingHelper constants, so each reading can name its two temperatures.
            gfx.DrawString(reading.sTemperature1Title + ":", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetTemperature1ReadingCurrentUnits(reading) ?? "", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            // The three value rows are stacked with no gaps between them.
            dCurrentYCursorPosition += dSectionHeight;

            dSectionHeight = fontTitle.Height;
            gfx.DrawString(reading.sTemperature2Title + ":", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetTemperature2ReadingCurrentUnits(reading) ?? "", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;

            dSectionHeight = fontTitle.Height;
            gfx.DrawString(ReadingHelper.sTemperatureDifferenceTitle + ":", fontTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            // The difference value is drawn with a brush chosen per reading by
            // GetPDFDiffTempTextColor rather than plain black. It is the only text in the section
            // whose colour varies.
            gfx.DrawString(ReadingHelper.GetTemperatureDifferenceReadingCurrentUnits(reading) ?? "",
                fontTitle, ReadingHelper.GetPDFDiffTempTextColor(reading),
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;
            // The 10-point gap after the last value row matches the one before the first.
            dCurrentYCursorPosition += 10;

            //--------------------------------------------------------

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            //--------------------------------------------------------

            return dCurrentYCursorPosition;
        }

        /// <summary>
        /// CSV form of the differential section, with the same rows as the PDF. The colour used for
        /// the difference in the PDF has no counterpart here.
        /// </summary>
        public static void AddSP341OrSP323DiffTempReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sDiffTempReportTitle ?? "");
            asbOutput.AppendLine("");
            // The first field is the reading's own title for each temperature, matching the PDF
            // labels without the colon.
            asbOutput.AppendLine(reading.sTemperature1Title + "," + ReadingHelper.GetTemperature1ReadingCurrentUnits(reading));
            asbOutput.AppendLine(reading.sTemperature2Title + "," + ReadingHelper.GetTemperature2ReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sTemperatureDifferenceTitle + "," + ReadingHelper.GetTemperatureDifferenceReadingCurrentUnits(reading));
            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the logger section: a serial number and time header, the report title, minimum,
        /// maximum and average rows, then a two-column table of the logged sub-readings. After each
        /// table row, CheckIfNewPageNeeded is called with the document, graphics and cursor by
        /// reference, so later drawing uses whatever graphics and cursor it leaves. All
        /// measurements come from the page passed in at the start.
        /// </summary>
        public static double AddSP341OrSP323LoggerTemperatureReportToPDF(double adCurrentYCursorPosition, ref PdfDocument document, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            string sDefaultFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            // Table rows use 11-point text, the table header uses 11-point bold, the statistic
            // labels use 13 points, and the header block, title and statistic values use 14
            // points.
            XFont font = new XFont(sDefaultFont, 11f);
            XFont fontTitle = new XFont(sDefaultFont, 11f, XFontStyle.Bold);
            XFont fontSubTitle = new XFont(sDefaultFont, 13f);
            XFont fontMajorTitle = new XFont(sDefaultFont, 14f);

            double dCurrentYCursorPosition = adCurrentYCursorPosition;
            // Both the top value and the bottom limit are 3% of the page height. For a page 842
            // points high, that is 25.26 points, with the bottom limit at 816.74. Both are passed
            // on to CheckIfNewPageNeeded.
            double dThreePercentHeight = (page.Height / 100) * 3;
            double bottom = page.Height - (page.Height / 100) * 3;
            double dOnePercentWidth = page.Width / 100;
            double lineLeftOffset = dOnePercentWidth * 10;
            double lineRightOffset = page.Width - (dOnePercentWidth * 10);
            double sectionWidth = lineRightOffset - lineLeftOffset;
            double dSectionHeight = 0;
            double dColumnWidth = 0;
            double dColumnLeftOffset = 0;

            //Serial Number:
            dSectionHeight = fontMajorTitle.Height;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", fontMajorTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            gfx.DrawString(reading.sSerialNumber ?? "", fontMajorTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;

            //Date/Time taken:
            dSectionHeight = fontMajorTitle.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", fontMajorTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", fontMajorTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;
            dCurrentYCursorPosition += 5;

            //----

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            //----

            //Logger Temperature Report:
            dSectionHeight = fontMajorTitle.Height;
            gfx.DrawString(ReadingHelper.sLoggerTemperatureReportTitle ?? "", fontMajorTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.Center);
            dCurrentYCursorPosition += dSectionHeight;
            dCurrentYCursorPosition += 5;

            //----

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            //----

            dSectionHeight = fontSubTitle.Height;

            //min:
            gfx.DrawString(ReadingHelper.sLoggerMinTemperatureReadingTitle +
                " (" + ReadingHelper.GetDateTimeLoggerMinReadingTaken(reading) + "):",
                fontSubTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            // The minimum's label includes the time it was taken in parentheses. Its value is
            // drawn in the 14-point font inside a rectangle only as tall as the 13-point label
            // font, and CenterRight centres it vertically in that height.
            gfx.DrawString(ReadingHelper.GetLoggerMinTemperatureReadingCurrentUnits(reading) ?? "",
                fontMajorTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;

            //max:
            gfx.DrawString(ReadingHelper.sLoggerMaxTemperatureReadingTitle +
                " (" + ReadingHelper.GetDateTimeLoggerMaxReadingTaken(reading) + "):",
                fontSubTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            // The maximum row follows the minimum directly, built the same way with its own time
            // in the label.
            gfx.DrawString(ReadingHelper.GetLoggerMaxTemperatureReadingCurrentUnits(reading) ?? "",
                fontMajorTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;

            //avg:
            gfx.DrawString(ReadingHelper.sLoggerAverageTemperatureReadingTitle +
                " (" + ReadingHelper.GetLoggerAverageCount(reading) + "):",
                fontSubTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterLeft);
            // The average row puts the count returned by GetLoggerAverageCount in the parentheses
            // instead of a time.
            gfx.DrawString(ReadingHelper.GetLoggerAverageTemperatureReadingCurrentUnits(reading) ?? "",
                fontMajorTitle, XBrushes.Black,
                new XRect(lineLeftOffset, dCurrentYCursorPosition, sectionWidth, dSectionHeight),
                XStringFormats.CenterRight);
            dCurrentYCursorPosition += dSectionHeight;
            // After the three statistic rows come a 5-point gap, a rule and 10 points before the
            // table header.
            dCurrentYCursorPosition += 5;

            //----

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 10;
            
            //----

            //Date / Time Taken	Temperature
            dColumnWidth = sectionWidth / 2;
            // The table has two columns, each half the section width. With 480 points each column
            // is 240 wide, and the second starts at 300.
            dColumnLeftOffset = lineLeftOffset;
            dSectionHeight = fontTitle.Height;
            dColumnLeftOffset = lineLeftOffset;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle ?? "", fontTitle, XBrushes.Black,
                new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                XStringFormats.Center);

            dColumnLeftOffset = lineLeftOffset + dColumnWidth;
            gfx.DrawString(ReadingHelper.sTemperatureWithUnitsTitle ?? "", fontTitle, XBrushes.Black,
                new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                XStringFormats.Center);

            // Data rows begin directly under the bold header, each one line-height of the 11-point
            // regular font.
            dCurrentYCursorPosition += dSectionHeight;

            //----

            dSectionHeight = font.Height;
         
            // Sub-readings are drawn in their stored order without sorting. A foreach over a null
            // collection throws a NullReferenceException, so subReadings must be non-null.
            foreach (SubReadingModel item in reading.subReadings)
            { 
                dColumnLeftOffset = lineLeftOffset;
                gfx.DrawString(ReadingHelper.GetSubReadingDateTimeTaken(item) ?? "", font, XBrushes.Black,
                    new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                    XStringFormats.Center);

                dColumnLeftOffset = lineLeftOffset + dColumnWidth;
                gfx.DrawString(ReadingHelper.GetSubReadingTemperatureNoUnits(item) ?? "", font, XBrushes.Black,
                    new XRect(dColumnLeftOffset, dCurrentYCursorPosition, dColumnWidth, dSectionHeight),
                    XStringFormats.Center);

                dCurrentYCursorPosition += dSectionHeight;
                // The check runs after every row, taking the row height as the space needed, so a
                // page break can only fall between rows.
                CheckIfNewPageNeeded(ref gfx, ref document, dSectionHeight, dThreePercentHeight, bottom, ref dCurrentYCursorPosition);
            }


            // 15 points covers the 10-point gap plus the 5 points after the closing rule. The
            // check therefore runs before the rule is drawn, so the rule and its spacing can end
            // up together on a fresh page.
            double dSampleBottomLineHeight = 15;
            CheckIfNewPageNeeded(ref gfx, ref document, dSampleBottomLineHeight, dThreePercentHeight, bottom, ref dCurrentYCursorPosition);

            dCurrentYCursorPosition += 10;

            //----

            gfx.DrawLine(XPens.Black,
                new XPoint(lineLeftOffset, dCurrentYCursorPosition),
                new XPoint(lineRightOffset, dCurrentYCursorPosition));
            // The returned cursor is 5 points below the closing rule, on whichever page gfx now
            // refers to.
            dCurrentYCursorPosition += 5;

            //----

            return dCurrentYCursorPosition;
        }

        /// <summary>
        /// CSV form of the logger section: the header lines, the title, three statistic lines, a
        /// blank line, the table header, then one line per sub-reading in stored order.
        /// </summary>
        public static void AddSP341OrSP323LoggerTemperatureReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sLoggerTemperatureReportTitle ?? "");
            asbOutput.AppendLine("");
            // The time in parentheses stays part of the first field; the comma after the closing
            // parenthesis separates the value.
            asbOutput.AppendLine(ReadingHelper.sLoggerMinTemperatureReadingTitle +
                " (" + ReadingHelper.GetDateTimeLoggerMinReadingTaken(reading) + ")," + ReadingHelper.GetLoggerMinTemperatureReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sLoggerMaxTemperatureReadingTitle +
                " (" + ReadingHelper.GetDateTimeLoggerMaxReadingTaken(reading) + ")," + ReadingHelper.GetLoggerMaxTemperatureReadingCurrentUnits(reading));
            // For the average line, the parentheses hold the count rather than a time, just as in
            // the PDF.
            asbOutput.AppendLine(ReadingHelper.sLoggerAverageTemperatureReadingTitle +
                " (" + ReadingHelper.GetLoggerAverageCount(reading) + ")," + ReadingHelper.GetLoggerAverageTemperatureReadingCurrentUnits(reading));
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.sTemperatureWithUnitsTitle);

            foreach (SubReadingModel item in reading.subReadings)
            {
                // Each sub-reading becomes "time,temperature" with no unit, since the header line
                // carries it.
                asbOutput.AppendLine(ReadingHelper.GetSubReadingDateTimeTaken(item) +
                    "," + ReadingHelper.GetSubReadingTemperatureNoUnits(item));
            }
            asbOutput.AppendLine("");
        }
    }
}
