/*
 * Lays out one kind of instrument reading per method, either as rows drawn on a PdfSharp page or
 * as comma-separated lines in a StringBuilder, as part of the static EmailHelper class. Each PDF
 * method takes the Y position to start at and draws a header block. That block holds the serial
 * number, the calibration dates for the DC710 or DC711 reports, and the time taken. A centred
 * report title between two rules, the report's value rows and a closing rule follow, and the
 * method returns the Y position below them so the caller can keep drawing from there. Each CSV
 * method appends the same items in the same order as title,value lines, with blank lines between
 * the blocks. The methods keep no state between calls, so they can be called in any order.
 */
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Text;
using DorviRen.Interfaces;
using Xamarin.Forms;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {
        /// <summary>
        /// Draws the ambient CO report for a reading starting at adCurrentYCursorPosition and
        /// returns the Y just below its closing rule. Every row puts its label and its value into
        /// the same rectangle, the label aligned left and the value aligned right, so the two sit
        /// on one line at the outer edges of the content area. The page is read only for its width.
        /// </summary>
        public static double AddDC710OrDC711AmbientCOReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            string lsReportText;

            // A new font of size 14, in the face ISystemHelper reports as the platform default, is
            // made on each call through the Xamarin.Forms DependencyService; its height sets the
            // height of every row below, so changing the size changes the spacing of the whole
            // block.
            XFont font = new XFont(DependencyService.Get<ISystemHelper>().GetDefaultSystemFont(), 14);

            double ldCurrentYCursorPosition = adCurrentYCursorPosition;
            // Left edge of the content area is 10% of the page width in from the left; for a page
            // 600 units wide that is 600 / 100 * 10 = 60.
            double ldReportItemStartXCursorPosition = (double)page.Width / 100 * 10;
            // Right edge mirrors the left one, 10% in from the right: 600 - 60 = 540 in the same
            // example.
            double ldReportItemEndXCursorPosition = (double)page.Width - ((double)page.Width / 100 * 10);
            // Rows are 540 - 60 = 480 units wide in that example, and both left- and right-aligned
            // text stay inside the same margins.
            double ldReportItemWidth = ldReportItemEndXCursorPosition - ldReportItemStartXCursorPosition;

            // Set to font.Height before each row; it is both the height of that row's rectangle
            // and the amount the cursor moves down after the row.
            double ldLineHeignt = 0;

            // Serial Number
            ldLineHeignt = font.Height;
            // In the PDF each label is the ReadingHelper title with a colon appended; the CSV
            // methods use the bare title followed by a comma instead.
            lsReportText = ReadingHelper.sSerialNumberTitle + ":";
            // CenterLeft and CenterRight centre the text vertically in the rectangle, so label and
            // value share a line even though they are drawn by separate calls.
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            // A null serial number is drawn as an empty string, leaving the label with nothing on
            // the right.
            lsReportText = reading.sSerialNumber ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Last Cal Date
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sLastCalibrationDateTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            // The date text comes already formatted from ReadingHelper; a null result becomes an
            // empty value rather than being passed to DrawString.
            lsReportText = ReadingHelper.GetLastCalibrationDate(reading) ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Cal Due Date
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sCalibrationDueDateTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetNextCalibrationDate(reading) ?? "";
            // Only the due date value takes its brush from
            // ReadingHelper.GetPDFCalDueDateTextColor, so its colour can vary with the reading
            // while the label stays black.
            gfx.DrawString(lsReportText, font, ReadingHelper.GetPDFCalDueDateTextColor(reading), new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Date Time Taken
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sDateTimeTakenTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetDateTimeReadingTaken(reading) ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 5;
            // The cursor moves 5 down, the rule is drawn across the content width at that height,
            // and the cursor then moves 5 further, leaving a gap on both sides of the rule.
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 5;

            // DC710AmbientCOReport
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sAmbientCOReportTitle ?? "";
            // XStringFormats.Center centres the report title across the full content width; a null
            // title is drawn as empty text, so the rules and spacing stay the same.
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.Center);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            // A 10-unit gap follows the rule under the title instead of 5, giving the value rows
            // more room than the header block.
            ldCurrentYCursorPosition += 10;

            // Min CO Level
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sMinCOLevelTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetMinCOReadingPPM(reading) ?? "";
            // The min, max and average values each have their own colour method, so each is
            // coloured from the reading independently of the others.
            gfx.DrawString(lsReportText, font, ReadingHelper.GetPDFTotalMinAmbientCOReadingTextColor(reading), new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Max CO Level
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sMaxCOLevelTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetMaxCOReadingPPM(reading) ?? "";
            gfx.DrawString(lsReportText, font, ReadingHelper.GetPDFTotalMaxAmbientCOReadingTextColor(reading), new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Average CO Level
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sAverageCOLevelTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetAverageCOReadingPPM(reading) ?? "";
            gfx.DrawString(lsReportText, font, ReadingHelper.GetPDFTotalAverageAmbientCOReadingTextColor(reading), new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Total Time
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sTotalTimeTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            // Total time is formatted by ReadingHelper and drawn in black like the labels.
            lsReportText = ReadingHelper.GetAmbientCOTestTotalTimeMinSecs(reading) ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 10;
            // The closing rule has 10 units above it and 5 below, the reverse of the rule under
            // the title.
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 5;

            // Returned Y is the start plus nine rows of font.Height (four header rows, the title,
            // four values) plus 40 units of rule spacing (5+5, 5+10, 10+5). Starting at 100 with a
            // font height of 16, this is 100 + 144 + 40 = 284.
            return ldCurrentYCursorPosition;
        }

        /// <summary>
        /// Appends the ambient CO report to asbOutput as title,value lines, in the same order as
        /// the PDF version. The builder is left ending with a blank line, so a section appended
        /// after it starts apart from it.
        /// </summary>
        public static void AddDC710OrDC711AmbientCOReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            // Concatenating a null string in C# yields the other parts alone, so a null serial
            // number gives the title followed by a bare comma, and the CSV lines need no ?? guards
            // on values. Fields are joined with a plain comma and are not quoted.
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            asbOutput.AppendLine(ReadingHelper.sLastCalibrationDateTitle + "," + ReadingHelper.GetLastCalibrationDate(reading));

            asbOutput.AppendLine(ReadingHelper.sCalibrationDueDateTitle + "," + ReadingHelper.GetNextCalibrationDate(reading));

            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            // Blank lines separate the header block, the report title and the value rows, in the
            // places where the PDF draws rules.
            asbOutput.AppendLine("");

            // The title stands alone on its line with no comma or value.
            asbOutput.AppendLine(ReadingHelper.sAmbientCOReportTitle ?? "");

            asbOutput.AppendLine("");

            // The data rows use the same ReadingHelper formatting as the PDF, so both outputs show
            // the same text; the PDF colours have no counterpart here.
            asbOutput.AppendLine(ReadingHelper.sMinCOLevelTitle + "," + ReadingHelper.GetMinCOReadingPPM(reading));
            asbOutput.AppendLine(ReadingHelper.sMaxCOLevelTitle + "," + ReadingHelper.GetMaxCOReadingPPM(reading));
            asbOutput.AppendLine(ReadingHelper.sAverageCOLevelTitle + "," + ReadingHelper.GetAverageCOReadingPPM(reading));
            asbOutput.AppendLine(ReadingHelper.sTotalTimeTitle + "," + ReadingHelper.GetAmbientCOTestTotalTimeMinSecs(reading));

            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the differential temperature report with the same header, rules, spacing and
        /// margins as the ambient CO method. Its value rows are two temperatures and their
        /// difference.
        /// </summary>
        public static double AddDC710OrDC711DiffTempReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            string lsReportText;


            // As in the other PDF methods, the font is built per call rather than shared; all four
            // methods use the same face and size, so their rows have the same height.
            XFont font = new XFont(DependencyService.Get<ISystemHelper>().GetDefaultSystemFont(), 14);

            double ldCurrentYCursorPosition = adCurrentYCursorPosition;
            // Margins are the same 10% on each side as in the other PDF methods, so reports drawn
            // one after another share the same edges.
            double ldReportItemStartXCursorPosition = (double)page.Width / 100 * 10;
            double ldReportItemEndXCursorPosition = (double)page.Width - ((double)page.Width / 100 * 10);
            double ldReportItemWidth = ldReportItemEndXCursorPosition - ldReportItemStartXCursorPosition;

            double ldLineHeignt = 0;

            // Serial Number
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sSerialNumberTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = reading.sSerialNumber ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Last Cal Date
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sLastCalibrationDateTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetLastCalibrationDate(reading) ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Cal Due Date
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sCalibrationDueDateTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetNextCalibrationDate(reading) ?? "";
            gfx.DrawString(lsReportText, font, ReadingHelper.GetPDFCalDueDateTextColor(reading), new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Date Time Taken
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sDateTimeTakenTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetDateTimeReadingTaken(reading) ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 5;

            // DC710DiffTempReport
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sDiffTempReportTitle ?? "";
            // Same centred title row as in the other reports, using the differential temperature
            // title.
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.Center);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 10;

            // Temp1
            ldLineHeignt = font.Height;
            // The two temperature labels come from the reading itself rather than from
            // ReadingHelper, so each reading supplies its own names for the two temperatures; a
            // null title leaves just the colon.
            lsReportText = reading.sTemperature1Title + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            // The value is formatted by ReadingHelper.GetTemperature1ReadingCurrentUnits; both
            // temperature values are drawn in black.
            lsReportText = ReadingHelper.GetTemperature1ReadingCurrentUnits(reading) ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Temp 2
            ldLineHeignt = font.Height;
            lsReportText = reading.sTemperature2Title + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetTemperature2ReadingCurrentUnits(reading) ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Temp D
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sTemperatureDifferenceTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetTemperatureDifferenceReadingCurrentUnits(reading) ?? "";
            // Only the difference value is coloured, through GetPDFDiffTempTextColor; the two
            // temperatures above it stay black.
            gfx.DrawString(lsReportText, font, ReadingHelper.GetPDFDiffTempTextColor(reading), new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 10;
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 5;

            // Returned Y is the start plus eight rows of font.Height (four header rows, the title,
            // three values) plus 40 units of rule spacing. Starting at 100 with a font height of
            // 16, this is 100 + 128 + 40 = 268.
            return ldCurrentYCursorPosition;
        }

        /// <summary>
        /// Appends the differential temperature report as CSV in the same order as its PDF version,
        /// ending with a blank line.
        /// </summary>
        public static void AddDC710OrDC711DiffTempReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            asbOutput.AppendLine(ReadingHelper.sLastCalibrationDateTitle + "," + ReadingHelper.GetLastCalibrationDate(reading));

            asbOutput.AppendLine(ReadingHelper.sCalibrationDueDateTitle + "," + ReadingHelper.GetNextCalibrationDate(reading));

            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sDiffTempReportTitle ?? "");

            asbOutput.AppendLine("");

            // The temperature titles come from the reading, as in the PDF; a null title gives a
            // line that starts with the comma.
            asbOutput.AppendLine(reading.sTemperature1Title + "," + ReadingHelper.GetTemperature1ReadingCurrentUnits(reading));
            asbOutput.AppendLine(reading.sTemperature2Title + "," + ReadingHelper.GetTemperature2ReadingCurrentUnits(reading));
            // The difference row uses the shared ReadingHelper title, unlike the two rows above
            // it.
            asbOutput.AppendLine(ReadingHelper.sTemperatureDifferenceTitle + "," + ReadingHelper.GetTemperatureDifferenceReadingCurrentUnits(reading));

            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the SP1000 live CO2 report. Its header holds only the serial number and the time
        /// taken, without the two calibration date rows the DC710 or DC711 methods draw. The title
        /// between rules and a single CO2 row follow.
        /// </summary>
        public static double AddSP1000LiveCO2ReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            string lsReportText;

            XFont font = new XFont(DependencyService.Get<ISystemHelper>().GetDefaultSystemFont(), 14);

            double ldCurrentYCursorPosition = adCurrentYCursorPosition;
            double ldReportItemStartXCursorPosition = (double)page.Width / 100 * 10;
            double ldReportItemEndXCursorPosition = (double)page.Width - ((double)page.Width / 100 * 10);
            double ldReportItemWidth = ldReportItemEndXCursorPosition - ldReportItemStartXCursorPosition;

            double ldLineHeignt = 0;

            // Serial Number
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sSerialNumberTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = reading.sSerialNumber ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Date Time Taken
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sDateTimeTakenTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            // Time taken is the last header row here and is followed directly by the first rule.
            lsReportText = ReadingHelper.GetDateTimeReadingTaken(reading) ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 5;

            // SP1000LiveCO2Report
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sLiveCO2ReportTitle ?? "";
            // Centred title row, with the same layout as the other reports.
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.Center);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 10;

            // CO2 Level
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sCO2Title + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetCO2ReadingPPM(reading) ?? "";
            // The CO2 value is the only coloured text in this report, with its brush chosen from
            // the reading by GetPDFCO2ReadingTextColor.
            gfx.DrawString(lsReportText, font, ReadingHelper.GetPDFCO2ReadingTextColor(reading), new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 10;
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 5;

            // Returned Y is the start plus four rows (two header rows, the title, one value) plus
            // 40. Starting at 100 with a font height of 16, this is 100 + 64 + 40 = 204.
            return ldCurrentYCursorPosition;
        }

        /// <summary>
        /// CSV form of the live CO2 report: two header lines, the title, and one value line, with
        /// blank lines between the blocks and after the last one.
        /// </summary>
        public static void AddSP1000LiveCO2ReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sLiveCO2ReportTitle ?? "");

            asbOutput.AppendLine("");

            // The single data row holds the CO2 value as formatted by ReadingHelper; the PDF
            // colour is not carried over.
            asbOutput.AppendLine(ReadingHelper.sCO2Title + "," + ReadingHelper.GetCO2ReadingPPM(reading));

            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the SP1000 ambient CO2 report: the short two-row header, the title between rules,
        /// then minimum, maximum, average and total time rows. The layout matches the ambient CO
        /// method, but with CO2 titles and the ReadingHelper CO2 methods.
        /// </summary>
        public static double AddSP1000AmbientCO2ReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            string lsReportText;

            XFont font = new XFont(DependencyService.Get<ISystemHelper>().GetDefaultSystemFont(), 14);

            double ldCurrentYCursorPosition = adCurrentYCursorPosition;
            double ldReportItemStartXCursorPosition = (double)page.Width / 100 * 10;
            double ldReportItemEndXCursorPosition = (double)page.Width - ((double)page.Width / 100 * 10);
            double ldReportItemWidth = ldReportItemEndXCursorPosition - ldReportItemStartXCursorPosition;

            double ldLineHeignt = 0;

            // Serial Number
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sSerialNumberTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = reading.sSerialNumber ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Date Time Taken
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sDateTimeTakenTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetDateTimeReadingTaken(reading) ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 5;

            // SP1000AmbientCO2Report
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sAmbientCO2ReportTitle ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.Center);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 10;

            // Min CO2 Level
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sMinCO2LevelTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetMinCO2ReadingPPM(reading) ?? "";
            // The min, max and average CO2 values each get a brush from their own ReadingHelper
            // colour method, while the labels stay black.
            gfx.DrawString(lsReportText, font, ReadingHelper.GetPDFTotalMinAmbientCO2ReadingTextColor(reading), new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Max CO2 Level
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sMaxCO2LevelTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetMaxCO2ReadingPPM(reading) ?? "";
            gfx.DrawString(lsReportText, font, ReadingHelper.GetPDFTotalMaxAmbientCO2ReadingTextColor(reading), new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Average CO2 Level
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sAverageCO2LevelTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            lsReportText = ReadingHelper.GetAverageCO2ReadingPPM(reading) ?? "";
            gfx.DrawString(lsReportText, font, ReadingHelper.GetPDFTotalAverageAmbientCO2ReadingTextColor(reading), new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Total Time
            ldLineHeignt = font.Height;
            lsReportText = ReadingHelper.sTotalTimeTitle + ":";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterLeft);
            // Total time comes from the CO2 variant of the time formatter and is drawn in black.
            lsReportText = ReadingHelper.GetAmbientCO2TestTotalTimeMinSecs(reading) ?? "";
            gfx.DrawString(lsReportText, font, XBrushes.Black, new XRect(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition, ldReportItemWidth, ldLineHeignt), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldLineHeignt;

            // Line
            ldCurrentYCursorPosition += 10;
            gfx.DrawLine(XPens.Black, new XPoint(ldReportItemStartXCursorPosition, ldCurrentYCursorPosition), new XPoint(ldReportItemEndXCursorPosition, ldCurrentYCursorPosition));
            ldCurrentYCursorPosition += 5;

            // Returned Y is the start plus seven rows (two header rows, the title, four values)
            // plus 40. Starting at 100 with a font height of 16, this is 100 + 112 + 40 = 252.
            return ldCurrentYCursorPosition;
        }

        /// <summary>
        /// CSV form of the ambient CO2 report, matching the PDF order and ending with a blank line
        /// like the other CSV methods.
        /// </summary>
        public static void AddSP1000AmbientCO2ReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sAmbientCO2ReportTitle ?? "");

            asbOutput.AppendLine("");

            // Four value rows in the PDF order: minimum, maximum, average, then total time.
            asbOutput.AppendLine(ReadingHelper.sMinCO2LevelTitle + "," + ReadingHelper.GetMinCO2ReadingPPM(reading));
            asbOutput.AppendLine(ReadingHelper.sMaxCO2LevelTitle + "," + ReadingHelper.GetMaxCO2ReadingPPM(reading));
            asbOutput.AppendLine(ReadingHelper.sAverageCO2LevelTitle + "," + ReadingHelper.GetAverageCO2ReadingPPM(reading));
            asbOutput.AppendLine(ReadingHelper.sTotalTimeTitle + "," + ReadingHelper.GetAmbientCO2TestTotalTimeMinSecs(reading));

            asbOutput.AppendLine("");
        }
    }
}
