/*
 * Builds the mini reports in four forms from one set of shared parts: an HTML string for the
 * on-screen view, a string of 32-character lines for the Bluetooth printer, "title,value" lines
 * appended to a caller's StringBuilder, and a drawing on a PDF page. The values come from state
 * the partial class shares, chiefly currentReading and the title and value string members. Each
 * PDF builder makes a MiniReportPDFLayout from its page and threads a running height through the
 * header, row, graph and footer calls, each of which returns the height below what it drew. The
 * printer builders set bFormatTempForPrinter to true before composing and back to false before
 * returning, so any member that reads the flag during that composition sees true.
 */
using System;
using System.IO;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using DorviRen.Helpers;
using DorviRen.Interfaces;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// The report builders PrintReport, SaveTempPDFFile, SaveTempCSVFile and the HTML view call
    /// for the device and reading types the other pieces do not cover: manometer live and working
    /// pressure, DC710/DC711 differential temperature (and the ambient CO PDF), SP1000 live CO2,
    /// SP555/SP565 timed average (and the multi average PDF), the vacuum gauge PDF and the clamp
    /// meter. Each has the layout of its siblings: a header with the device type, IDs and time
    /// taken, the report title between two rules, the readings, and a footer with the location.
    /// </summary>
    public partial class ViewReportViewModel : BaseViewModel
    {
        #region Manometer Mini Live Pressure

        /// <summary>
        /// No calibration dates are asked for, so the header runs straight from the serial number
        /// to the time taken; the single pressure value floats to the right of its title.
        /// </summary>
        public string GetManometerMiniLivePressureReadingReportInHtml()
        {
            return GetMiniReportHeaderInHtml(sLivePressureReportTitle, false) +
                "<div>" + sPressureTitle + ":<span style=\"float:right\">" + sPressureReadingCurrentUnits + "</span></div>\n" +
                GetMiniReportFooterInHtml();
        }

        /// <summary>
        /// Same content as the HTML form, laid out as plain lines for the printer.
        /// </summary>
        public string GetManometerMiniLivePressureReadingReportForBLEPrinter()
        {
            // Must be set before the header and rows are concatenated, since members read inside
            // that expression see the flag as it stands when they are read.
            bFormatTempForPrinter = true;

            // The blank lines before and after the pressure row set it apart from the header's
            // closing rule and the footer's opening rule.
            string sReport = GetMiniReportHeaderForBLEPrinter(sLivePressureReportTitle, false) +
                "\n" +
                sPressureTitle + ": " + sPressureReadingCurrentUnits + "\n" +
                "\n" +
                GetMiniReportFooterForBLEPrinter();

            // Set back before returning, so HTML, CSV and PDF builds that follow read the flag as
            // false.
            bFormatTempForPrinter = false;

            return sReport;
        }

        /// <summary>
        /// Appends to the caller's builder rather than returning a string, so the header, rows and
        /// footer land in order in one output; the comma puts title and value in separate cells.
        /// </summary>
        public void CreateManometerMiniLivePressureReportCSV(StringBuilder asbOutput)
        {
            CreateMiniReportHeaderCSV(asbOutput, sLivePressureReportTitle, false);
            asbOutput.AppendLine(sPressureTitle + "," + sPressureReadingCurrentUnits);
            CreateMiniReportFooterCSV(asbOutput);
        }

        /// <summary>
        /// The layout is rebuilt from this page, so margins and text width follow the page's own
        /// size in points.
        /// </summary>
        public void CreateManometerMiniLivePressureReportPDF(ref XGraphics gfx, PdfPage page)
        {
            MiniReportPDFLayout layout = new MiniReportPDFLayout(page);

            // The header returns the height 30 points below its last rule; every row call returns
            // the height below itself, and the footer starts from the last of these.
            double dHeightOffset = DrawMiniReportHeaderPDF(gfx, layout, sLivePressureReportTitle, false);

            // Black brush: live pressure has no colour rule, unlike the working pressure report.
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sPressureTitle, sPressureReadingCurrentUnits, XBrushes.Black);

            DrawMiniReportFooterPDF(gfx, layout, dHeightOffset);
        }

        #endregion

        #region Manometer Mini Working Pressure

        /// <summary>
        /// Like the live pressure report, with the pressure coloured against the chosen working
        /// pressure standard and that standard named below it.
        /// </summary>
        public string GetManometerMiniWorkingPressureReadingReportInHtml()
        {
            // GetHtmlWorkingPressureTextColor goes straight into the span's CSS color, so it must
            // yield a CSS colour string; only the value is coloured, not its title.
            return GetMiniReportHeaderInHtml(sWorkingPressureReportTitle, false) +
                "<div>" + sPressureTitle + ":<span style=\"float:right; color:" + GetHtmlWorkingPressureTextColor + "\">" + sPressureReadingCurrentUnits + "</span></div>\n" +
                "<div><center>" + sWorkingPressureStandardsTitle + "</center></div>\n" +
                GetMiniReportFooterInHtml();
        }

        public string GetManometerMiniWorkingPressureReadingReportForBLEPrinter()
        {
            // Flag on only while this string is composed, as in the other printer builders.
            bFormatTempForPrinter = true;

            // The printer has no colour, so the value is plain text and the standard's name is
            // centred within the 32-character line.
            string sReport = GetMiniReportHeaderForBLEPrinter(sWorkingPressureReportTitle, false) +
                "\n" +
                sPressureTitle + ": " + sPressureReadingCurrentUnits + "\n" +
                ReturnCenteredString(32, sWorkingPressureStandardsTitle) + "\n" +
                "\n" +
                GetMiniReportFooterForBLEPrinter();

            bFormatTempForPrinter = false;

            return sReport;
        }

        /// <summary>
        /// The standard's title goes on a line with no comma, so it fills one cell beneath the
        /// pressure row.
        /// </summary>
        public void CreateManometerMiniWorkingPressureReportCSV(StringBuilder asbOutput)
        {
            CreateMiniReportHeaderCSV(asbOutput, sWorkingPressureReportTitle, false);
            asbOutput.AppendLine(sPressureTitle + "," + sPressureReadingCurrentUnits);
            asbOutput.AppendLine(sWorkingPressureStandardsTitle);
            CreateMiniReportFooterCSV(asbOutput);
        }

        public void CreateManometerMiniWorkingPressureReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // Layout from this page's size, as in every PDF builder here.
            MiniReportPDFLayout layout = new MiniReportPDFLayout(page);

            double dHeightOffset = DrawMiniReportHeaderPDF(gfx, layout, sWorkingPressureReportTitle, false);

            // The brush colours only the value; DrawMiniReportRowPDF always draws the title in
            // black.
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sPressureTitle, sPressureReadingCurrentUnits, GetPDFWorkingPressureTextColor);

            // Five points of space so the centred standard line clears the pressure row.
            dHeightOffset += 5;
            dHeightOffset = DrawMiniReportCentredLinePDF(gfx, layout, dHeightOffset, sWorkingPressureStandardsTitle);

            DrawMiniReportFooterPDF(gfx, layout, dHeightOffset);
        }

        #endregion

        #region DC710 Or DC711 Mini Diff Temp

        /// <summary>
        /// The analyser's two probes with their own titles and the difference, coloured like the
        /// SP341/SP323 report. Like the analyser's other reports it shows the calibration dates.
        /// </summary>
        public string GetDC710OrDC711MiniDiffTempReadingReportInHtml()
        {
            // true makes the header add the last and next calibration dates; only the difference
            // row carries a colour, from GetHtmlDiffTempTextColor.
            return GetMiniReportHeaderInHtml(sDiffTempReportTitle, true) +
                "<div>" + sTemperature1Title + ":<span style=\"float:right\">" + sTemperature1ReadingCurrentUnits + "</span></div>\n" +
                "<div>" + sTemperature2Title + ":<span style=\"float:right\">" + sTemperature2ReadingCurrentUnits + "</span></div>\n" +
                "<div>" + sTemperatureDifferenceTitle + ":<span style=\"float:right; color:" + GetHtmlDiffTempTextColor + "\">" + sTemperatureDifferenceReadingCurrentUnits + "</span></div>\n" +
                GetMiniReportFooterInHtml();
        }

        public string GetDC710OrDC711MiniDiffTempReadingReportForBLEPrinter()
        {
            // Flag on only while this string is composed.
            bFormatTempForPrinter = true;

            // Unlike the pressure reports, no blank lines are put between the readings and the
            // header and footer rules.
            string sReport = GetMiniReportHeaderForBLEPrinter(sDiffTempReportTitle, true) +
                sTemperature1Title + ": " + sTemperature1ReadingCurrentUnits + "\n" +
                sTemperature2Title + ": " + sTemperature2ReadingCurrentUnits + "\n" +
                sTemperatureDifferenceTitle + ": " + sTemperatureDifferenceReadingCurrentUnits + "\n" +
                GetMiniReportFooterForBLEPrinter();

            bFormatTempForPrinter = false;

            return sReport;
        }

        public void CreateDC710OrDC711MiniDiffTempReportCSV(StringBuilder asbOutput)
        {
            // true writes the two calibration date lines into the CSV header as well.
            CreateMiniReportHeaderCSV(asbOutput, sDiffTempReportTitle, true);
            asbOutput.AppendLine(sTemperature1Title + "," + sTemperature1ReadingCurrentUnits);
            asbOutput.AppendLine(sTemperature2Title + "," + sTemperature2ReadingCurrentUnits);
            asbOutput.AppendLine(sTemperatureDifferenceTitle + "," + sTemperatureDifferenceReadingCurrentUnits);
            CreateMiniReportFooterCSV(asbOutput);
        }

        public void CreateDC710OrDC711MiniDiffTempReportPDF(ref XGraphics gfx, PdfPage page)
        {
            MiniReportPDFLayout layout = new MiniReportPDFLayout(page);

            // true draws the calibration dates, with the due date in its own brush.
            double dHeightOffset = DrawMiniReportHeaderPDF(gfx, layout, sDiffTempReportTitle, true);

            // Both probe readings are drawn black; only the difference row below takes
            // GetPDFDiffTempTextColor.
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sTemperature1Title, sTemperature1ReadingCurrentUnits, XBrushes.Black);
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sTemperature2Title, sTemperature2ReadingCurrentUnits, XBrushes.Black);
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sTemperatureDifferenceTitle, sTemperatureDifferenceReadingCurrentUnits, GetPDFDiffTempTextColor);

            DrawMiniReportFooterPDF(gfx, layout, dHeightOffset);
        }

        #endregion

        #region DC710 Or DC711 Mini Ambient CO PDF

        /// <summary>
        /// PDF form of GetDC710OrDC711MiniAmbientCOReadingReportInHtml: the calibration dates, the
        /// coloured minimum, maximum and average CO and the test time.
        /// </summary>
        public void CreateDC710OrDC711MiniAmbientCOReportPDF(ref XGraphics gfx, PdfPage page)
        {
            MiniReportPDFLayout layout = new MiniReportPDFLayout(page);

            // true: the calibration dates are part of this report's header.
            double dHeightOffset = DrawMiniReportHeaderPDF(gfx, layout, sAmbientCOReportTitle, true);

            // Each CO level has its own brush getter, so minimum, maximum and average can be
            // coloured apart; the total test time below stays black.
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sMinCOLevelTitle, sMinCOReadingPPM, GetPDFMinCOReadingTextColor);
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sMaxCOLevelTitle, sMaxCOReadingPPM, GetPDFMaxCOReadingTextColor);
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sAverageCOLevelTitle, sAverageCOReadingPPM, GetPDFAverageCOReadingTextColor);
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sTotalTimeTitle, sAmbientCOTestTotalTimeMinSecs, XBrushes.Black);

            DrawMiniReportFooterPDF(gfx, layout, dHeightOffset);
        }

        #endregion

        #region SP1000 Mini Live CO2

        /// <summary>
        /// HTML, printer and CSV forms of CreateSP1000MiniLiveCO2ReportPDF: one CO2 reading,
        /// coloured by its level.
        /// </summary>
        public string GetSP1000MiniLiveCO2ReadingReportInHtml()
        {
            // GetHtmlCO2ReadingTextColor is set as the value span's CSS color.
            return GetMiniReportHeaderInHtml(sLiveCO2ReportTitle, false) +
                "<div>" + sCO2Title + ":<span style=\"float:right; color:" + GetHtmlCO2ReadingTextColor + "\">" + sCO2ReadingPPM + "</span></div>\n" +
                GetMiniReportFooterInHtml();
        }

        public string GetSP1000MiniLiveCO2ReadingReportForBLEPrinter()
        {
            // Flag on only while this string is composed.
            bFormatTempForPrinter = true;

            string sReport = GetMiniReportHeaderForBLEPrinter(sLiveCO2ReportTitle, false) +
                sCO2Title + ": " + sCO2ReadingPPM + "\n" +
                GetMiniReportFooterForBLEPrinter();

            bFormatTempForPrinter = false;

            return sReport;
        }

        /// <summary>
        /// One "title,value" row between the shared header and footer.
        /// </summary>
        public void CreateSP1000MiniLiveCO2ReportCSV(StringBuilder asbOutput)
        {
            CreateMiniReportHeaderCSV(asbOutput, sLiveCO2ReportTitle, false);
            asbOutput.AppendLine(sCO2Title + "," + sCO2ReadingPPM);
            CreateMiniReportFooterCSV(asbOutput);
        }

        #endregion

        #region SP555 Or SP565 Mini Volume Flow Timed Average

        /// <summary>
        /// HTML, printer and CSV forms of CreateSP555OrSP565MiniVolumeFlowTimedAverageReportPDF: the
        /// duct, the three averages and how many readings they come from. They are laid out like
        /// the multi average reports.
        /// </summary>
        public string GetSP555OrSP565MiniVolumeFlowTimedAverageReadingReportInHtml()
        {
            // The duct table and averages come from GetDuctAndAveragesInHtml; the printer and CSV
            // builders write the same content themselves.
            return GetMiniReportHeaderInHtml(sVolumeFlowTimedAverageReportTitle, false) +
                GetDuctAndAveragesInHtml() +
                GetMiniReportFooterInHtml();
        }

        public string GetSP555OrSP565MiniVolumeFlowTimedAverageReadingReportForBLEPrinter()
        {
            // Flag on only while this string is built up over the statements below.
            bFormatTempForPrinter = true;

            string sReport = GetMiniReportHeaderForBLEPrinter(sVolumeFlowTimedAverageReportTitle, false);

            // Rectangular ducts print width and height; any other geometry value takes the
            // diameter branch.
            if (currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                sReport += sDuctGeomtryTitle + ": " + currentReading.enumDuctGeometry.Description() + "\n" +
                    sDuctWidthWithUnitsTitle + ": " + sDuctWidthNoUnits + "\n" +
                    sDuctHeightWithUnitsTitle + ": " + sDuctHeightNoUnits + "\n";
            }
            else
            {
                sReport += sDuctGeomtryTitle + ": " + currentReading.enumDuctGeometry.Description() + "\n" +
                    sDuctDiameterWithUnitsTitle + ": " + sDuctDiameterNoUnits + "\n";
            }

            // The 32 dashes match the printer width that ReturnCenteredString(32, …) centres to;
            // the blank lines set the averages apart from the duct details and the readings count
            // line.
            sReport += sDuctFlowTitle + ": " + currentReading.enumDuctFlow.Description() + "\n" +
                "--------------------------------\n" +
                "\n" +
                sAverageVolumeFlowTitle + ": " + sAverageVolumeFlowReadingCurrentUnits + "\n" +
                sAverageVelocityTitle + ": " + sAverageVelocityReadingCurrentUnits + "\n" +
                sAverageTemperatureTitle + ": " + sAverageTemperatureReadingCurrentUnits + "\n" +
                "\n" +
                ReturnCenteredString(32, sAveragesCalculatedFromTitle) + "\n" +
                GetMiniReportFooterForBLEPrinter();

            // Reset after the footer has been appended, the last read of shared members in this
            // build.
            bFormatTempForPrinter = false;

            return sReport;
        }

        public void CreateSP555OrSP565MiniVolumeFlowTimedAverageReportCSV(StringBuilder asbOutput)
        {
            CreateMiniReportHeaderCSV(asbOutput, sVolumeFlowTimedAverageReportTitle, false);

            // The geometry line is written before the branch, so both shapes share it; only the
            // size lines differ.
            asbOutput.AppendLine(sDuctGeomtryTitle + "," + currentReading.enumDuctGeometry.Description());
            if (currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                asbOutput.AppendLine(sDuctWidthWithUnitsTitle + "," + sDuctWidthNoUnits);
                asbOutput.AppendLine(sDuctHeightWithUnitsTitle + "," + sDuctHeightNoUnits);
            }
            else
            {
                asbOutput.AppendLine(sDuctDiameterWithUnitsTitle + "," + sDuctDiameterNoUnits);
            }
            asbOutput.AppendLine(sDuctFlowTitle + "," + currentReading.enumDuctFlow.Description());
            // Blank lines divide the duct block, the three averages and the readings count line
            // into groups.
            asbOutput.AppendLine("");

            // Averages are written in the current units, as the other forms show them.
            asbOutput.AppendLine(sAverageVolumeFlowTitle + "," + sAverageVolumeFlowReadingCurrentUnits);
            asbOutput.AppendLine(sAverageVelocityTitle + "," + sAverageVelocityReadingCurrentUnits);
            asbOutput.AppendLine(sAverageTemperatureTitle + "," + sAverageTemperatureReadingCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sAveragesCalculatedFromTitle ?? "");

            CreateMiniReportFooterCSV(asbOutput);
        }

        /// <summary>
        /// The duct table and the averages, as GetSP555OrSP565MiniVolumeFlowMultiAverageReadingReportInHtml
        /// writes them.
        /// </summary>
        string GetDuctAndAveragesInHtml()
        {
            // The table spans the full width with centred cells at the small font percentage; the
            // geometry column heads it in both branches.
            string sHtml = "<table style=\"font-size:" + iHtmlSmallFontSizePercentage + "%; text-align: center; width: 100%;\">\n<tr>\n<th>" + sDuctGeomtryTitle + "</th>\n";

            // Header cells and data cells are written in the same branch, so their counts match:
            // four against four for a rectangular duct, three against three otherwise.
            if (currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                sHtml += "<th>" + sDuctWidthWithUnitsTitle + "</th>\n<th>" + sDuctHeightWithUnitsTitle + "</th>\n<th>" + sDuctFlowTitle + "</th>\n</tr>\n" +
                    "<tr>\n<td>" + currentReading.enumDuctGeometry.Description() + "</td>\n<td>" + sDuctWidthNoUnits + "</td>\n<td>" + sDuctHeightNoUnits + "</td>\n";
            }
            else
            {
                sHtml += "<th>" + sDuctDiameterWithUnitsTitle + "</th>\n<th>" + sDuctFlowTitle + "</th>\n</tr>\n" +
                    "<tr>\n<td>" + currentReading.enumDuctGeometry.Description() + "</td>\n<td>" + sDuctDiameterNoUnits + "</td>\n";
            }

            // The flow cell closes the data row, then the table and a rule follow; the readings
            // count line is set in the extra small font percentage.
            sHtml += "<td>" + currentReading.enumDuctFlow.Description() + "</td>\n</tr>\n</table>\n<hr>\n" +
                "<p>" +
                "<div>" + sAverageVolumeFlowTitle + ":<span style=\"float:right\">" + sAverageVolumeFlowReadingCurrentUnits + "</span></div>\n" +
                "<div>" + sAverageVelocityTitle + ":<span style=\"float:right\">" + sAverageVelocityReadingCurrentUnits + "</span></div>\n" +
                "<div>" + sAverageTemperatureTitle + ":<span style=\"float:right\">" + sAverageTemperatureReadingCurrentUnits + "</span></div>\n" +
                "</p>" +
                "<div><center style=\"font-size:" + iHtmlXSmallFontSizePercentage + "%\">" + sAveragesCalculatedFromTitle + "</center></div>\n";

            return sHtml;
        }

        #endregion

        #region SP555 Or SP565 Mini Volume Flow Multi Average PDF

        /// <summary>
        /// PDF form of GetSP555OrSP565MiniVolumeFlowMultiAverageReadingReportInHtml: the duct
        /// table, the three averages and how many readings they come from, on one page.
        /// </summary>
        public void CreateSP555OrSP565MiniVolumeFlowMultiAverageReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // Layout from this page's size.
            MiniReportPDFLayout layout = new MiniReportPDFLayout(page);

            // false: this report shows no calibration dates.
            double dHeightOffset = DrawMiniReportHeaderPDF(gfx, layout, sVolumeFlowMultiAverageReportTitle, false);

            // Rectangular ducts need width and height columns (4 columns), round ones a diameter
            // column (3 columns).
            string[] asTitles;
            string[] asValues;

            // Titles and values are built in the same branch, so each title sits above its value
            // in the same column index.
            if (currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                asTitles = new string[] { sDuctGeomtryTitle, sDuctWidthWithUnitsTitle, sDuctHeightWithUnitsTitle, sDuctFlowTitle };
                asValues = new string[] { currentReading.enumDuctGeometry.Description(), sDuctWidthNoUnits, sDuctHeightNoUnits, currentReading.enumDuctFlow.Description() };
            }
            else
            {
                asTitles = new string[] { sDuctGeomtryTitle, sDuctDiameterWithUnitsTitle, sDuctFlowTitle };
                asValues = new string[] { currentReading.enumDuctGeometry.Description(), sDuctDiameterNoUnits, currentReading.enumDuctFlow.Description() };
            }

            // Columns share the text width equally: for a page 595 points wide the text width is
            // 476, giving 119 points each for four columns or about 158.7 for three.
            double dColumnWidth = layout.dTextBoxRectWidth / asTitles.Length;

            // The title row takes the bold table font's height; the value row below switches to
            // the regular font's height, so the offsets stay right if the fonts differ.
            double dTableRowHeight = layout.tableBoldFont.Height;
            for (int iColumn = 0; iColumn < asTitles.Length; iColumn++)
            {
                // Each cell is a rectangle starting at the left margin plus the column index times
                // the column width, with its text centred; a null title is drawn as empty.
                gfx.DrawString(asTitles[iColumn] ?? "", layout.tableBoldFont, XBrushes.Black, new XRect(layout.dLeftPos + (dColumnWidth * iColumn), dHeightOffset, dColumnWidth, dTableRowHeight), XStringFormats.Center);
            }
            dHeightOffset += dTableRowHeight;

            dTableRowHeight = layout.tableFont.Height;
            for (int iColumn = 0; iColumn < asValues.Length; iColumn++)
            {
                gfx.DrawString(asValues[iColumn] ?? "", layout.tableFont, XBrushes.Black, new XRect(layout.dLeftPos + (dColumnWidth * iColumn), dHeightOffset, dColumnWidth, dTableRowHeight), XStringFormats.Center);
            }
            dHeightOffset += dTableRowHeight;

            // 15 points below the values, a rule, then 30 points of space, the same gap the header
            // leaves below its last rule.
            dHeightOffset += 15;
            gfx.DrawLine(XPens.Black, new XPoint(layout.dLeftPos, dHeightOffset), new XPoint(layout.dRightPos, dHeightOffset));
            dHeightOffset += 30;

            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sAverageVolumeFlowTitle, sAverageVolumeFlowReadingCurrentUnits, XBrushes.Black);
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sAverageVelocityTitle, sAverageVelocityReadingCurrentUnits, XBrushes.Black);
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sAverageTemperatureTitle, sAverageTemperatureReadingCurrentUnits, XBrushes.Black);

            // Five points of space, then the readings count line centred in the table font across
            // the text width.
            dHeightOffset += 5;
            double dAveragesFromHeight = layout.tableFont.Height;
            gfx.DrawString(sAveragesCalculatedFromTitle ?? "", layout.tableFont, XBrushes.Black, new XRect(layout.dLeftPos, dHeightOffset, layout.dTextBoxRectWidth, dAveragesFromHeight), XStringFormats.Center);
            dHeightOffset += dAveragesFromHeight;

            // The footer starts below the count line, from the height reached here.
            DrawMiniReportFooterPDF(gfx, layout, dHeightOffset);
        }

        #endregion

        #region Vacuumgauge PDF

        /// <summary>
        /// A record from the list tab shows its recording time, start and end values and times, and
        /// the picture of its graph taken when the report was opened; every other vacuum reading
        /// shows its single value. The printer and CSV reports make the same choice.
        /// </summary>
        public void CreateVacuumgaugeReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // Layout from this page's size.
            MiniReportPDFLayout layout = new MiniReportPDFLayout(page);

            // The choice rests on the view model's readingType: only LISTVACUUMGAUGE takes the
            // record layout, every other value the single reading.
            if (readingType == READINGTYPE.LISTVACUUMGAUGE)
            {
                double dHeightOffset = DrawMiniReportHeaderPDF(gfx, layout, sVacuumgaugeRecordReportTitle, false);

                // The record and start and end times are drawn as stored; start and end values get
                // the reading unit after a space.
                dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sVacuumgaugeRecordTime, currentReading.dVacuumgaugeRecordTime, XBrushes.Black);
                dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sVacuumgaugeRecordStartTitle, currentReading.dVacuumgaugeRecordStartValue + " " + currentReading.dVacuumgaugeReadingUnit, XBrushes.Black);
                dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sVacuumgaugeRecordEndTitle, currentReading.dVacuumgaugeRecordEndValue + " " + currentReading.dVacuumgaugeReadingUnit, XBrushes.Black);
                dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sVacuumgaugeRecordStartTimeTitle, currentReading.dVacuumgaugeRecordStartTime, XBrushes.Black);
                dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sVacuumgaugeRecordEndTimeTitle, currentReading.dVacuumgaugeRecordEndTime, XBrushes.Black);

                // The footer starts at the height the picture call returns, which is the unchanged
                // height when there is no picture.
                dHeightOffset = DrawMiniReportGraphPDF(gfx, layout, dHeightOffset, currentReading.dVacuumgaugeRecordGraphPath);

                DrawMiniReportFooterPDF(gfx, layout, dHeightOffset);
            }
            else
            {
                // The single-reading form uses its own report title and one row.
                double dHeightOffset = DrawMiniReportHeaderPDF(gfx, layout, sVacuumgaugeReportTitle, false);

                dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sVacuumgaugeTitle, currentReading.dVacuumgaugeReadingValue + " " + currentReading.dVacuumgaugeReadingUnit, XBrushes.Black);

                DrawMiniReportFooterPDF(gfx, layout, dHeightOffset);
            }
        }

        #endregion

        #region Clamp Meter

        /// <summary>
        /// The rotary position, the main value and, when the meter shows a second line, either the
        /// recorded maximum, minimum and average (recording on) or the secondary value. With the
        /// inrush function on, the main value is titled INRUSH. The PDF adds the picture of the
        /// live graph taken when the report was opened.
        /// </summary>
        public string GetClampMeterReportInHtml()
        {
            // The rotary row shows dClampMeterMainTitle as its value; the main value's title comes
            // from sClampMeterMainValueTitle.
            string sHtml = GetMiniReportHeaderInHtml(sClampMeterReportTitle, false) +
                "<div>" + ReadingHelper.sClampMeterRotary + ":<span style=\"float:right\">" + currentReading.dClampMeterMainTitle + "</span></div>\n" +
                "<div>" + sClampMeterMainValueTitle + ":<span style=\"float:right\">" + currentReading.dClampMeterMainValue + " " + currentReading.dClampMeterMainUnit + "</span></div>\n";

            // bSubCheck decides whether any second block is written; only inside it does bRecCheck
            // choose between the recorded values and the secondary value.
            if (currentReading.bSubCheck)
            {
                if (currentReading.bRecCheck)
                {
                    // The recording label is centred between two rules, and all three recorded
                    // values take the main unit.
                    sHtml += "<hr>\n<div><center>- " + ReadingHelper.sClampMeterRec + " -</center></div>\n<hr>\n" +
                        "<div>" + ReadingHelper.sClampMeterRecMax + ":<span style=\"float:right\">" + currentReading.dClampMeterRecMaxValue + " " + currentReading.dClampMeterMainUnit + "</span></div>\n" +
                        "<div>" + ReadingHelper.sClampMeterRecMin + ":<span style=\"float:right\">" + currentReading.dClampMeterRecMinValue + " " + currentReading.dClampMeterMainUnit + "</span></div>\n" +
                        "<div>" + ReadingHelper.sClampMeterRecAvg + ":<span style=\"float:right\">" + currentReading.dClampMeterRecAvgValue + " " + currentReading.dClampMeterMainUnit + "</span></div>\n";
                }
                else
                {
                    // The secondary value has its own title and unit, read from the reading rather
                    // than from ReadingHelper.
                    sHtml += "<div>" + currentReading.dClampMeterSubTitle + ":<span style=\"float:right\">" + currentReading.dClampMeterSubValue + " " + currentReading.dClampMeterSubUnit + "</span></div>\n";
                }
            }

            // The footer is added in every branch, after whichever block was written.
            return sHtml + GetMiniReportFooterInHtml();
        }

        public string GetClampMeterReportForBLEPrinter()
        {
            // Flag on only while this string is built up over the statements below.
            bFormatTempForPrinter = true;

            // Units go through GetClampMeterUnitForPrinter here, while the HTML and PDF forms keep
            // the raw symbols.
            string sReport = GetMiniReportHeaderForBLEPrinter(sClampMeterReportTitle, false) +
                ReadingHelper.sClampMeterRotary + ": " + currentReading.dClampMeterMainTitle + "\n" +
                sClampMeterMainValueTitle + ": " + currentReading.dClampMeterMainValue + " " + GetClampMeterUnitForPrinter(currentReading.dClampMeterMainUnit) + "\n";

            if (currentReading.bSubCheck)
            {
                if (currentReading.bRecCheck)
                {
                    // The recording label is centred in the 32-character width, set off by dashes.
                    sReport += ReturnCenteredString(32, "- " + ReadingHelper.sClampMeterRec + " -") + "\n" +
                        ReadingHelper.sClampMeterRecMax + ": " + currentReading.dClampMeterRecMaxValue + " " + GetClampMeterUnitForPrinter(currentReading.dClampMeterMainUnit) + "\n" +
                        ReadingHelper.sClampMeterRecMin + ": " + currentReading.dClampMeterRecMinValue + " " + GetClampMeterUnitForPrinter(currentReading.dClampMeterMainUnit) + "\n" +
                        ReadingHelper.sClampMeterRecAvg + ": " + currentReading.dClampMeterRecAvgValue + " " + GetClampMeterUnitForPrinter(currentReading.dClampMeterMainUnit) + "\n";
                }
                else
                {
                    sReport += currentReading.dClampMeterSubTitle + ": " + currentReading.dClampMeterSubValue + " " + GetClampMeterUnitForPrinter(currentReading.dClampMeterSubUnit) + "\n";
                }
            }

            sReport += GetMiniReportFooterForBLEPrinter();

            // Reset after the footer, the last part read from shared members.
            bFormatTempForPrinter = false;

            return sReport;
        }

        /// <summary>
        /// Values and units go in separate cells, and the unit symbols º and Ω are written as
        /// "deg" and "ohm", as in the e-mailed clamp meter report.
        /// </summary>
        public void CreateClampMeterReportCSV(StringBuilder asbOutput)
        {
            // false: no calibration dates in the clamp meter header.
            CreateMiniReportHeaderCSV(asbOutput, sClampMeterReportTitle, false);

            asbOutput.AppendLine(ReadingHelper.sClampMeterRotary + "," + currentReading.dClampMeterMainTitle);
            // Value and unit are separate cells, so the row reads title, value, unit, for example
            // "title,12.5,ohm".
            asbOutput.AppendLine(sClampMeterMainValueTitle + "," + currentReading.dClampMeterMainValue + "," + GetClampMeterUnitForPrinter(currentReading.dClampMeterMainUnit));

            if (currentReading.bSubCheck)
            {
                if (currentReading.bRecCheck)
                {
                    // The recording label fills one cell on its own line above the three recorded
                    // rows.
                    asbOutput.AppendLine(ReadingHelper.sClampMeterRec ?? "");
                    asbOutput.AppendLine(ReadingHelper.sClampMeterRecMax + "," + currentReading.dClampMeterRecMaxValue + "," + GetClampMeterUnitForPrinter(currentReading.dClampMeterMainUnit));
                    asbOutput.AppendLine(ReadingHelper.sClampMeterRecMin + "," + currentReading.dClampMeterRecMinValue + "," + GetClampMeterUnitForPrinter(currentReading.dClampMeterMainUnit));
                    asbOutput.AppendLine(ReadingHelper.sClampMeterRecAvg + "," + currentReading.dClampMeterRecAvgValue + "," + GetClampMeterUnitForPrinter(currentReading.dClampMeterMainUnit));
                }
                else
                {
                    asbOutput.AppendLine(currentReading.dClampMeterSubTitle + "," + currentReading.dClampMeterSubValue + "," + GetClampMeterUnitForPrinter(currentReading.dClampMeterSubUnit));
                }
            }

            CreateMiniReportFooterCSV(asbOutput);
        }

        public void CreateClampMeterReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // Layout from this page's size.
            MiniReportPDFLayout layout = new MiniReportPDFLayout(page);

            double dHeightOffset = DrawMiniReportHeaderPDF(gfx, layout, sClampMeterReportTitle, false);

            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, ReadingHelper.sClampMeterRotary, currentReading.dClampMeterMainTitle, XBrushes.Black);
            // The PDF keeps the meter's unit symbols as they are, joined to the value by a space.
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sClampMeterMainValueTitle, currentReading.dClampMeterMainValue + " " + currentReading.dClampMeterMainUnit, XBrushes.Black);

            if (currentReading.bSubCheck)
            {
                if (currentReading.bRecCheck)
                {
                    // Five points of space before the centred recording label.
                    dHeightOffset += 5;
                    dHeightOffset = DrawMiniReportCentredLinePDF(gfx, layout, dHeightOffset, "- " + ReadingHelper.sClampMeterRec + " -");
                    dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, ReadingHelper.sClampMeterRecMax, currentReading.dClampMeterRecMaxValue + " " + currentReading.dClampMeterMainUnit, XBrushes.Black);
                    dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, ReadingHelper.sClampMeterRecMin, currentReading.dClampMeterRecMinValue + " " + currentReading.dClampMeterMainUnit, XBrushes.Black);
                    dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, ReadingHelper.sClampMeterRecAvg, currentReading.dClampMeterRecAvgValue + " " + currentReading.dClampMeterMainUnit, XBrushes.Black);
                }
                else
                {
                    dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, currentReading.dClampMeterSubTitle, currentReading.dClampMeterSubValue + " " + currentReading.dClampMeterSubUnit, XBrushes.Black);
                }
            }

            // The graph follows the last reading row; with no saved picture the height is
            // unchanged and the footer follows the rows directly.
            dHeightOffset = DrawMiniReportGraphPDF(gfx, layout, dHeightOffset, currentReading.dClampMeterGraphPath);

            DrawMiniReportFooterPDF(gfx, layout, dHeightOffset);
        }

        /// <summary>
        /// With the inrush function on, the main value is titled INRUSH in place of the rotary
        /// position's title.
        /// </summary>
        string sClampMeterMainValueTitle
        {
            // The rotary position's title is replaced only when bInrushCheck is set; the rotary
            // row still shows that title.
            get { return currentReading.bInrushCheck ? "INRUSH" : currentReading.dClampMeterMainTitle; }
        }

        /// <summary>
        /// The printer and the CSV take plain ASCII units: º becomes "deg" and Ω "ohm".
        /// </summary>
        static string GetClampMeterUnitForPrinter(string sUnit)
        {
            // A null unit becomes "" before replacing; each º and Ω in the string is replaced, so
            // "kΩ" becomes "kohm" and "ºC" "degC".
            return (sUnit ?? "").Replace("º", "deg").Replace("Ω", "ohm");
        }

        #endregion

        #region Mini report parts

        /// <summary>
        /// Page measures and fonts of a one-page mini report: 10% side margins, 20 point text and
        /// the device type in 50 point bold, like the other mini report PDFs.
        /// </summary>
        class MiniReportPDFLayout
        {
            /// <summary>
            /// Measures and fonts are taken once per report, so each builder's helpers share one
            /// set.
            /// </summary>
            public MiniReportPDFLayout(PdfPage page)
            {
                // The font family name comes from the ISystemHelper dependency service, so every
                // font here follows the device's default.
                string sSystemDefaultFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

                // 20 points for rows and centred lines, 50 bold for the device type, 12 regular
                // and bold for the duct table.
                smallerFont = new XFont(sSystemDefaultFont, 20, XFontStyle.Regular);
                deviceTypeFont = new XFont(sSystemDefaultFont, 50, XFontStyle.Bold);
                tableFont = new XFont(sSystemDefaultFont, 12, XFontStyle.Regular);
                tableBoldFont = new XFont(sSystemDefaultFont, 12, XFontStyle.Bold);

                // PdfSharp gives the page size in points.
                dPageWidth = page.Width.Point;
                dPageHeight = page.Height.Point;

                // One hundredth of the page width; ten of them make each side margin. For a
                // 595-point page: left 59.5, right 535.5, text width 476.
                double dBorderSize = dPageWidth / 100;

                dLeftPos = dBorderSize * 10;
                dRightPos = dPageWidth - (dBorderSize * 10);
                dTextBoxRectWidth = dRightPos - dLeftPos;
            }

            public XFont smallerFont { get; }
            public XFont deviceTypeFont { get; }
            public XFont tableFont { get; }
            public XFont tableBoldFont { get; }

            public double dPageWidth { get; }
            public double dPageHeight { get; }
            public double dLeftPos { get; }
            public double dRightPos { get; }
            public double dTextBoxRectWidth { get; }
        }

        /// <summary>
        /// Draws the device type, the job ID (left out when empty), reference ID, serial number,
        /// the calibration dates when asked, the time taken and the report title between two
        /// rules. Returns the height reached, 30 points below the second rule.
        /// </summary>
        double DrawMiniReportHeaderPDF(XGraphics gfx, MiniReportPDFLayout layout, string sReportTitle, bool abShowCalibrationDates)
        {
            // The device type starts 15 points below the top of the page.
            double dHeightOffset = 15;

            double dDeviceTypeHeight = layout.deviceTypeFont.Height;
            // Centred across the text width in the 50-point bold font; a null device type is drawn
            // as empty.
            gfx.DrawString(sDeviceType ?? "", layout.deviceTypeFont, XBrushes.Black, new XRect(layout.dLeftPos, dHeightOffset, layout.dTextBoxRectWidth, dDeviceTypeHeight), XStringFormats.Center);
            dHeightOffset += dDeviceTypeHeight;

            // Fifteen points below the device type, the first rule, then five points before the
            // rows.
            dHeightOffset += 15;
            gfx.DrawLine(XPens.Black, new XPoint(layout.dLeftPos, dHeightOffset), new XPoint(layout.dRightPos, dHeightOffset));
            dHeightOffset += 5;

            // Only an empty string skips the row; a null job ID still draws its title, with an
            // empty value.
            if (sJobID != "")
            {
                dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sJobIDTitle, sJobID, XBrushes.Black);
            }

            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sReferenceIDTitle, sReferenceID, XBrushes.Black);
            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sSerialNumberTitle, sSerialNumber, XBrushes.Black);

            if (abShowCalibrationDates)
            {
                dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sLastCalibrationDateTitle, sLastCalibrationDate, XBrushes.Black);
                // Only the due date carries a colour, from GetPDFCalDueDateTextColor.
                dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sCalibrationDueDateTitle, sNextCalibrationDate, GetPDFCalDueDateTextColor);
            }

            dHeightOffset = DrawMiniReportRowPDF(gfx, layout, dHeightOffset, sDateTimeTakenTitle, sDateTimeReadingTaken, XBrushes.Black);

            // Five points below the time row, the second rule, 15 points, the centred title, 15
            // points, the closing rule, then 30 points before the first reading.
            dHeightOffset += 5;
            gfx.DrawLine(XPens.Black, new XPoint(layout.dLeftPos, dHeightOffset), new XPoint(layout.dRightPos, dHeightOffset));
            dHeightOffset += 15;

            dHeightOffset = DrawMiniReportCentredLinePDF(gfx, layout, dHeightOffset, sReportTitle);

            dHeightOffset += 15;
            gfx.DrawLine(XPens.Black, new XPoint(layout.dLeftPos, dHeightOffset), new XPoint(layout.dRightPos, dHeightOffset));
            dHeightOffset += 30;

            return dHeightOffset;
        }

        /// <summary>
        /// One "title: value" row, the title on the left margin and the value on the right, in the
        /// given brush. Returns the height below the row.
        /// </summary>
        double DrawMiniReportRowPDF(XGraphics gfx, MiniReportPDFLayout layout, double dHeightOffset, string sTitle, string sValue, XBrush brushValue)
        {
            // Each row is one line of the 20-point font high.
            double dRowHeight = layout.smallerFont.Height;

            // Title and value share one rectangle across the text width, the title aligned left
            // and the value right, so no column width is fixed.
            gfx.DrawString(sTitle + ":", layout.smallerFont, XBrushes.Black, new XRect(layout.dLeftPos, dHeightOffset, layout.dTextBoxRectWidth, dRowHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sValue ?? "", layout.smallerFont, brushValue, new XRect(layout.dLeftPos, dHeightOffset, layout.dTextBoxRectWidth, dRowHeight), XStringFormats.CenterRight);

            return dHeightOffset + dRowHeight;
        }

        double DrawMiniReportCentredLinePDF(XGraphics gfx, MiniReportPDFLayout layout, double dHeightOffset, string sText)
        {
            // One line of the 20-point font, centred across the text width; null text is drawn as
            // empty.
            double dRowHeight = layout.smallerFont.Height;

            gfx.DrawString(sText ?? "", layout.smallerFont, XBrushes.Black, new XRect(layout.dLeftPos, dHeightOffset, layout.dTextBoxRectWidth, dRowHeight), XStringFormats.Center);

            return dHeightOffset + dRowHeight;
        }

        /// <summary>
        /// Draws the graph picture saved at sImagePath across the width between the margins,
        /// scaled to keep its shape and to end above the footer. No path, no picture.
        /// </summary>
        double DrawMiniReportGraphPDF(XGraphics gfx, MiniReportPDFLayout layout, double dHeightOffset, string sImagePath)
        {
            // With no path or no file at it, nothing is drawn and the height comes back unchanged.
            if (String.IsNullOrEmpty(sImagePath) || !File.Exists(sImagePath))
            {
                return dHeightOffset;
            }

            // Fifteen points of space between the last row and the picture.
            dHeightOffset += 15;

            XImage image = XImage.FromFile(sImagePath);

            double dImageWidth = layout.dTextBoxRectWidth;
            // The height keeps the picture's shape: 800 by 400 pixels across a 476-point width
            // gives 238 points.
            double dImageHeight = dImageWidth * image.PixelHeight / image.PixelWidth;

            // The footer needs about four rows below the picture.
            double dMaxImageHeight = layout.dPageHeight - dHeightOffset - (layout.smallerFont.Height * 4) - 60;
            // When the room left is zero or less, the picture keeps its full-width size; otherwise
            // width and height shrink by the same ratio, e.g. 238 wanted and 200 free gives about
            // 400 by 200.
            if (dImageHeight > dMaxImageHeight && dMaxImageHeight > 0)
            {
                dImageWidth = dImageWidth * dMaxImageHeight / dImageHeight;
                dImageHeight = dMaxImageHeight;
            }

            // Centred: the left edge moves right by half the width given up when the picture was
            // shrunk.
            gfx.DrawImage(image, layout.dLeftPos + ((layout.dTextBoxRectWidth - dImageWidth) / 2), dHeightOffset, dImageWidth, dImageHeight);

            // Returns the height below the picture, where the footer's 30-point gap begins.
            return dHeightOffset + dImageHeight;
        }

        /// <summary>
        /// A rule 30 points below the readings, then the GPS location (left out when empty), its
        /// accuracy and the app location, and a closing rule.
        /// </summary>
        void DrawMiniReportFooterPDF(XGraphics gfx, MiniReportPDFLayout layout, double dHeightOffset)
        {
            // Thirty points below the last reading, the footer's opening rule, then five points
            // before the text.
            dHeightOffset += 30;
            gfx.DrawLine(XPens.Black, new XPoint(layout.dLeftPos, dHeightOffset), new XPoint(layout.dRightPos, dHeightOffset));
            dHeightOffset += 5;

            // Only an empty GPS location is skipped; the accuracy and app location lines are
            // always drawn.
            if (sGPSLocation != "")
            {
                dHeightOffset = DrawMiniReportCentredLinePDF(gfx, layout, dHeightOffset, sGPSLocation);
            }

            dHeightOffset = DrawMiniReportCentredLinePDF(gfx, layout, dHeightOffset, sGPSAccuracy);
            // The app location line joins its title and value with ": " on one centred line.
            dHeightOffset = DrawMiniReportCentredLinePDF(gfx, layout, dHeightOffset, sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation);

            dHeightOffset += 5;
            gfx.DrawLine(XPens.Black, new XPoint(layout.dLeftPos, dHeightOffset), new XPoint(layout.dRightPos, dHeightOffset));
        }

        /// <summary>
        /// The opening of a mini report in HTML, up to and including the rule below the report
        /// title.
        /// </summary>
        string GetMiniReportHeaderInHtml(string sReportTitle, bool abShowCalibrationDates)
        {
            // The header opens a full-width div and puts the device type in a centred h1 above a
            // rule.
            string sHtml = "<div style=\"width: 100%\">\n" +
                "<h1><center>" + sDeviceType + "</center></h1>\n" +
                "<hr>\n";

            // Skipped only for an empty job ID, as in the PDF and printer headers.
            if (sJobID != "")
            {
                sHtml += "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }

            sHtml += "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n" +
                "<div>" + sSerialNumberTitle + ":<span style=\"float:right\">" + sSerialNumber + "</span></div>\n";

            if (abShowCalibrationDates)
            {
                // The due date span takes GetHtmlCalDueDateTextColor as its CSS colour; the last
                // calibration date is plain.
                sHtml += "<div>" + sLastCalibrationDateTitle + ":<span style=\"float:right\">" + sLastCalibrationDate + "</span></div>\n" +
                    "<div>" + sCalibrationDueDateTitle + ":<span style=\"float:right; color:" + GetHtmlCalDueDateTextColor + "\">" + sNextCalibrationDate + "</span></div>\n";
            }

            // The report title is bold and centred between two rules, which end the header.
            sHtml += "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n" +
                "<hr>\n" +
                "<p><center><b>" + sReportTitle + "</b></center></p>\n" +
                "<hr>\n";

            return sHtml;
        }

        string GetMiniReportFooterInHtml()
        {
            // Unlike the PDF footer, the GPS location line is written even when it is empty.
            return "<hr>\n" +
                "<div><center>" + sGPSLocation + "</center></div>\n" +
                "<div><center>" + sGPSAccuracy + "</center></div>\n" +
                "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +
                "<hr>\n";
        }

        /// <summary>
        /// The opening of a mini report for the 32-character printer line, up to and including the
        /// rule below the report title.
        /// </summary>
        string GetMiniReportHeaderForBLEPrinter(string sReportTitle, bool abShowCalibrationDates)
        {
            // Lines are 32 characters wide: each rule is 32 dashes and centred text is padded to
            // that width by ReturnCenteredString.
            string sReport = ReturnCenteredString(32, sDeviceType) + "\n" +
                "--------------------------------\n";

            if (sJobID != "")
            {
                sReport += sJobIDTitle + ": " + sJobID + "\n";
            }

            sReport += sReferenceIDTitle + ": " + sReferenceID + "\n" +
                sSerialNumberTitle + ": " + sSerialNumber + "\n";

            if (abShowCalibrationDates)
            {
                // Each date sits on the line under its title, so a long date is not pushed past
                // the 32-character line.
                sReport += sLastCalibrationDateTitle + ":\n" + sLastCalibrationDate + "\n" +
                    sCalibrationDueDateTitle + ":\n" + sNextCalibrationDate + "\n";
            }

            // The time taken also goes on its own line, then the centred report title between two
            // rules.
            sReport += sDateTimeTakenTitle + ":\n" +
                sDateTimeReadingTaken + "\n" +
                "--------------------------------\n" +
                ReturnCenteredString(32, sReportTitle) + "\n" +
                "--------------------------------\n";

            return sReport;
        }

        string GetMiniReportFooterForBLEPrinter()
        {
            // The printer footer uses sGPSLocationForPrinter and sReportProducedWithAppLocation in
            // place of the HTML and PDF strings, and ends with three newlines.
            return "--------------------------------\n" +
                ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
                ReturnCenteredString(32, sGPSAccuracy) + "\n" +
                ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
                "--------------------------------\n\n\n";
        }

        /// <summary>
        /// The opening of a mini report as "title,value" lines, up to and including the blank line
        /// below the report title.
        /// </summary>
        void CreateMiniReportHeaderCSV(StringBuilder asbOutput, string sReportTitle, bool abShowCalibrationDates)
        {
            // The device type stands alone on the first line, followed by a blank line.
            asbOutput.AppendLine(sDeviceType ?? "");
            asbOutput.AppendLine("");

            // Skipped only for an empty job ID.
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }

            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);

            if (abShowCalibrationDates)
            {
                asbOutput.AppendLine(sLastCalibrationDateTitle + "," + sLastCalibrationDate);
                asbOutput.AppendLine(sCalibrationDueDateTitle + "," + sNextCalibrationDate);
            }

            // After the time taken, a blank line, the report title on its own line and another
            // blank line come before the readings.
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sReportTitle ?? "");
            asbOutput.AppendLine("");
        }

        void CreateMiniReportFooterCSV(StringBuilder asbOutput)
        {
            // A blank line separates the readings from the GPS location, its accuracy and the app
            // location row.
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sGPSLocation ?? "");
            asbOutput.AppendLine(sGPSAccuracy ?? "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }

        #endregion
    }
}
