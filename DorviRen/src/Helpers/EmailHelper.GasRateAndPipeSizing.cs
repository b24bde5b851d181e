/*
 * Lays out one gas-rate or pipe-sizing reading as a report section. The output is either drawn
 * onto a PDF page with PdfSharp or appended to a StringBuilder as comma-separated label/value
 * lines. The PDF methods start at the caller's vertical cursor and draw rows inside a band between
 * 10% side margins. They return the advanced cursor so the caller can place further content
 * directly below. Pipe-size rows come from the view-report view model: argument 2 with no builder
 * yields jagged string arrays for drawing, while argument 1 with the builder lets it write CSV
 * text itself.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Text;
using DorviRen.Resources.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorviRen.Helpers
{
	public static partial class EmailHelper
    {
        // METHODS

        #region public
        public static double AddGasRateReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // The font family is whatever the platform's ISystemHelper implementation reports as
            // its default system font. Every row in this section uses this font at size 14, and
            // each row's height equals the font height.
            XFont xGasReadingFont = new XFont(DependencyService.Get<DorviRen.Interfaces.ISystemHelper>().GetDefaultSystemFont(), 14);

            double dYCurrentCursorPosition = adCurrentYCursorPosition;
            double dMarginSize = page.Width / 100;
            // Padding is 10% of the page width and dMaxMargin mirrors it from the right, so the
            // table covers the middle 80%. For a 595-point-wide page, the left edge is 59.5, the
            // right edge is 535.5 and dTableWidth is 476.
            double dPadding = (page.Width / 100) * 10;
            double dMaxMargin = page.Width - ((page.Width / 100) * 10);
            double dTableWidth = dMaxMargin - dPadding;

            #region date time taken
            double dRowHeight = 0;
            dRowHeight = xGasReadingFont.Height;

            // Label and value are drawn into the same full-width rectangle, the label aligned left
            // and the value aligned right. The two therefore share one line without any column
            // widths being computed. A null value becomes an empty string, so the row still shows
            // its label.
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
            dYCurrentCursorPosition += dRowHeight;

            // The section opens with a 5-point gap, a horizontal rule across the table width, and
            // then a 30-point gap before the next block of rows.
            dYCurrentCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(dPadding, dYCurrentCursorPosition), new XPoint(dMaxMargin, dYCurrentCursorPosition));
            dYCurrentCursorPosition += 30;
            #endregion

            #region initial, final readings or dial type
            // Both metric gas-rate types report a pair of meter readings, initial and final. Every
            // other type shows only the dial type, so this block adds one or two rows depending on
            // the type.
            if (reading.gasRateType == GASRATETYPE.METRIC || reading.gasRateType == GASRATETYPE.METRIC2)
            {
                dRowHeight = xGasReadingFont.Height;

                gfx.DrawString(ReadingHelper.sInitialReadingTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
                gfx.DrawString(ReadingHelper.GetGasRateInitialReading(reading) ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
                dYCurrentCursorPosition += dRowHeight;

                dRowHeight = xGasReadingFont.Height;

                gfx.DrawString(ReadingHelper.sFinalReadingTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
                gfx.DrawString(ReadingHelper.GetGasRateFinalReading(reading) ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
                dYCurrentCursorPosition += dRowHeight;
            }
            else
            {
                dRowHeight = xGasReadingFont.Height;

                gfx.DrawString(ReadingHelper.sDialTypeTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
                gfx.DrawString(reading.sDialType ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
                dYCurrentCursorPosition += dRowHeight;
            }
            #endregion

            #region fuel, elapsed
            // Fuel type and elapsed time follow the meter or dial rows whichever branch ran. They
            // are therefore always drawn immediately below that block.
            dRowHeight = xGasReadingFont.Height;

            gfx.DrawString(ReadingHelper.sFuelTypeTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
            gfx.DrawString(reading.sFuelType ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
            dYCurrentCursorPosition += dRowHeight;

            dRowHeight = xGasReadingFont.Height;

            gfx.DrawString(ReadingHelper.sElapsedTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetGasRateElapsedTimeSecs(reading) ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
            dYCurrentCursorPosition += dRowHeight;
            #endregion

            #region rate
            // The computed results are set off by a rule with 30 points of space on each side.
            dYCurrentCursorPosition += 30;
            gfx.DrawLine(XPens.Black, new XPoint(dPadding, dYCurrentCursorPosition), new XPoint(dMaxMargin, dYCurrentCursorPosition));
            dYCurrentCursorPosition += 30;

            dRowHeight = xGasReadingFont.Height;

            // This row and the next share the same title and differ only in the value getter (M3H
            // versus FT3H). Their order here matches the order of the matching CSV lines.
            gfx.DrawString(ReadingHelper.sGasRateTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetGasRateReadingM3H(reading) ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
            dYCurrentCursorPosition += dRowHeight;

            dRowHeight = xGasReadingFont.Height;

            gfx.DrawString(ReadingHelper.sGasRateTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetGasRateReadingFT3H(reading) ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
            dYCurrentCursorPosition += dRowHeight;

            dRowHeight = xGasReadingFont.Height;

            gfx.DrawString(ReadingHelper.sKWGrossTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetGasRateKWGross(reading) ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
            dYCurrentCursorPosition += dRowHeight;

            dRowHeight = xGasReadingFont.Height;

            gfx.DrawString(ReadingHelper.sKWNetTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetGasRateKWNet(reading) ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
            dYCurrentCursorPosition += dRowHeight;

            // The section closes with a 30-point gap and a rule, then leaves a 5-point gap below
            // it. The returned cursor already includes that gap.
            dYCurrentCursorPosition += 30;
            gfx.DrawLine(XPens.Black, new XPoint(dPadding, dYCurrentCursorPosition), new XPoint(dMaxMargin, dYCurrentCursorPosition));
            dYCurrentCursorPosition += 5;
            #endregion

            return dYCurrentCursorPosition;
        }

        /// <summary>
        /// Writes the same rows as the PDF gas-rate section, in the same order, as "label,value"
        /// lines into the caller's builder. Empty lines separate the groups. Values are not
        /// null-coalesced, but C# string concatenation treats null as empty, so a missing value
        /// produces just "label,".
        /// </summary>
        public static void AddGasRateReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            asbOutput.AppendLine("");

            if (reading.gasRateType == GASRATETYPE.METRIC || reading.gasRateType == GASRATETYPE.METRIC2)
            {
                asbOutput.AppendLine(ReadingHelper.sInitialReadingTitle + "," + ReadingHelper.GetGasRateInitialReading(reading));
                asbOutput.AppendLine(ReadingHelper.sFinalReadingTitle + "," + ReadingHelper.GetGasRateFinalReading(reading));
            }
            else
            {
                asbOutput.AppendLine(ReadingHelper.sDialTypeTitle + "," + reading.sDialType);
            }

            asbOutput.AppendLine(ReadingHelper.sFuelTypeTitle + "," + reading.sFuelType);
            asbOutput.AppendLine(ReadingHelper.sElapsedTitle + "," + ReadingHelper.GetGasRateElapsedTimeSecs(reading));
            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sGasRateTitle + "," + ReadingHelper.GetGasRateReadingM3H(reading));
            asbOutput.AppendLine(ReadingHelper.sGasRateTitle + "," + ReadingHelper.GetGasRateReadingFT3H(reading));
            asbOutput.AppendLine(ReadingHelper.sKWGrossTitle + "," + ReadingHelper.GetGasRateKWGross(reading));
            asbOutput.AppendLine(ReadingHelper.sKWNetTitle + "," + ReadingHelper.GetGasRateKWNet(reading));
            asbOutput.AppendLine("");
        }
        
        /// <summary>
        /// Draws a pipe-sizing section: the date row, then a combinations table with a heading row,
        /// then a four-column pipe table. It returns the cursor below the closing rule. Every table
        /// row, heading rows included, is a fixed 30 points tall whatever the font height.
        /// </summary>
        public static double AddPipeSizeReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            string sDefaultSKSystemFont = DependencyService.Get<DorviRen.Interfaces.ISystemHelper>().GetDefaultSystemFont();
            XFont xGasReadingFont = new XFont(sDefaultSKSystemFont, 14);
            XFont xGasReadingHeadingFont = new XFont(sDefaultSKSystemFont, 17, XFontStyle.Bold);

            double dYCurrentCursorPosition = adCurrentYCursorPosition;
            double dMarginSize = page.Width / 100;
            double dPadding = (page.Width / 100) * 10;
            double dMaxMargin = page.Width - ((page.Width / 100) * 10);

            // Each expression first reduces to the table width (dMaxMargin - dPadding). A
            // combination row is seven 12% cells plus one 16% mbar cell, which adds up to 100%.
            // The heading's title cell spans the remaining 84% so that its mbar heading lines up
            // over the last column. With a 476-point table width, a cell is 57.12, the mbar column
            // 76.16 and the title cell 399.84.
            double dComboRightPadding = ((page.Width - dPadding - (page.Width - dMaxMargin)) * 0.12);
            double dComboMbarPadding = ((page.Width - dPadding - (page.Width - dMaxMargin)) * 0.16);
            double dComboTitleCellWidth = (page.Width - dPadding - (page.Width - dMaxMargin)) - dComboMbarPadding;

            // Pipe table columns take 20%, 30%, 20% and 30% of the table width, which also adds up
            // to the full width.
            double dPipeLengthPadding = ((page.Width - dPadding - (page.Width - dMaxMargin)) * 0.2);
            double dPipeReadingPadding = ((page.Width - dPadding - (page.Width - dMaxMargin)) * 0.3);
            double dPipeSizePadding = ((page.Width - dPadding - (page.Width - dMaxMargin)) * 0.2);
            double dPipePressurePadding = ((page.Width - dPadding - (page.Width - dMaxMargin)) * 0.3);

            int iIteratorCell;
            double dCellPadding = 0;
            // Passing 2 and a null builder asks the view model for row data rather than CSV
            // output, and the result is cast to a jagged string array. A null result passes the
            // cast and is counted as zero rows below. A result of any other type makes the cast
            // throw.
            string[][] asbComboData = (string[][])App.VMLocator.ViewReportVM.GetPipeSizeCombinations(reading, 2, null);
            string[][] asbPipeData = (string[][])App.VMLocator.ViewReportVM.GetPipesInfomation(reading, 2, null);

            // A null array gives zero rows, so the tables are drawn with headings only.
            int iComboRows = asbComboData?.Length ?? 0;
            int iPipeRows = asbPipeData?.Length ?? 0;

            double dTableWidth = dMaxMargin - dPadding;

            #region date time taken
            double dRowHeight = 0;
            double dStartX = 0;

            dRowHeight = xGasReadingFont.Height;

            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", xGasReadingFont, XBrushes.Black, new XRect(dPadding, dYCurrentCursorPosition, dTableWidth, dRowHeight), XStringFormats.CenterRight);
            dYCurrentCursorPosition += dRowHeight;

            dYCurrentCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(dPadding, dYCurrentCursorPosition), new XPoint(dMaxMargin, dYCurrentCursorPosition));
            dYCurrentCursorPosition += 30;
            #endregion

            #region combinations
            dStartX = dPadding;
            dRowHeight = xGasReadingHeadingFont.Height;
            // The heading text is inset 7.5 points right and 3.25 points down so that it sits
            // inside the 30-point box drawn next.
            gfx.DrawString("Pipe Run Combinations", xGasReadingHeadingFont, XBrushes.Black, new XRect(dStartX + 7.5, dYCurrentCursorPosition + 3.25, dTableWidth, dRowHeight), XStringFormats.CenterLeft);
            gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dComboTitleCellWidth, 30));
            dStartX += dComboTitleCellWidth;
            gfx.DrawString("mbar", xGasReadingHeadingFont, XBrushes.Black, new XRect(dStartX, dYCurrentCursorPosition + 3.25, dComboMbarPadding, dRowHeight), XStringFormats.Center);
            gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dComboMbarPadding, 30));

            dRowHeight = xGasReadingFont.Height;
            dStartX = dPadding;
            dYCurrentCursorPosition += 30;
            // Every non-null row is drawn as exactly eight cells: indices 0 to 6 use the 12% width
            // and index 7 uses the mbar width. Each row array therefore needs at least eight
            // entries, or indexing throws. A null row draws nothing, but the cursor still moves
            // down 30 points, leaving a blank band.
            for (int iCurrentRow = 0; iCurrentRow < iComboRows; iCurrentRow++)
            {
                if (asbComboData[iCurrentRow] != null)
                {
                    for (iIteratorCell = 0; iIteratorCell < 8; iIteratorCell++)
                    {
                        // Only the eighth cell (index 7) takes the wider mbar width, so that it
                        // lines up under the mbar heading.
                        dCellPadding = iIteratorCell == 7 ? dComboMbarPadding : dComboRightPadding;

                        if (asbComboData[iCurrentRow] != null)
                        {
                            string sCell = asbComboData[iCurrentRow][iIteratorCell];

                            if (sCell != null)
                            {
                                // A null or empty cell still gets its border drawn below, so the
                                // grid stays intact, but no text is drawn in it.
                                if (!string.IsNullOrEmpty(sCell))
                                {
                                    gfx.DrawString(sCell, xGasReadingFont, XBrushes.Black, new XRect(dStartX, dYCurrentCursorPosition + 5, dCellPadding, dRowHeight), XStringFormats.Center);
                                }
                            }
                        }

                        // The border is drawn for every one of the eight cells, whether or not
                        // text was drawn, and dStartX advances by that cell's width.
                        gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dCellPadding, 30));
                        dStartX += dCellPadding;
                    }
                }
                dRowHeight = xGasReadingFont.Height;
                // The x position is reset and the cursor is moved down one fixed 30-point row,
                // whatever happened in the row.
                dStartX = dPadding;
                dYCurrentCursorPosition += 30;
            }

            // The rule sits right at the bottom of the last row, or directly under the heading if
            // there are no rows.
            gfx.DrawLine(XPens.Black, new XPoint(dPadding, dYCurrentCursorPosition), new XPoint(dMaxMargin, dYCurrentCursorPosition));
            dYCurrentCursorPosition += 30;
            #endregion

            #region pipe table
            dStartX = dPadding;
            dRowHeight = xGasReadingHeadingFont.Height;

            // Header cells use the same column widths and advance dStartX in the same way as the
            // data rows below, so headings and values stay aligned. The cursor moves down only
            // after all four headings are drawn.
            gfx.DrawString("Label", xGasReadingHeadingFont, XBrushes.Black, new XRect(dStartX, dYCurrentCursorPosition + 4, dPipeLengthPadding, dRowHeight), XStringFormats.Center);
            gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dPipeLengthPadding, 30));
            dStartX += dPipeLengthPadding;

            gfx.DrawString("Gas Rate", xGasReadingHeadingFont, XBrushes.Black, new XRect(dStartX, dYCurrentCursorPosition + 4, dPipeReadingPadding, dRowHeight), XStringFormats.Center);
            gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dPipeReadingPadding, 30));
            dStartX += dPipeReadingPadding;

            gfx.DrawString("Pipe Size", xGasReadingHeadingFont, XBrushes.Black, new XRect(dStartX, dYCurrentCursorPosition + 4, dPipeSizePadding, dRowHeight), XStringFormats.Center);
            gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dPipeSizePadding, 30));
            dStartX += dPipeSizePadding;

            gfx.DrawString("mbar", xGasReadingHeadingFont, XBrushes.Black, new XRect(dStartX, dYCurrentCursorPosition + 4, dPipePressurePadding, dRowHeight), XStringFormats.Center);
            gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dPipePressurePadding, 30));
            dYCurrentCursorPosition += 30;

            dRowHeight = xGasReadingFont.Height;
            for (int iCurrentRow = 0; iCurrentRow < iPipeRows; iCurrentRow++)
            {
                // Unlike the combinations table, a null pipe row ends the table. Any rows after it
                // are not drawn.
                if (asbPipeData[iCurrentRow] == null)
                {
                    break;
                }

                dStartX = dPadding;
                // Each pipe row reads fixed indices 0 to 3, so each row array needs at least four
                // entries. Every cell gets a bordered 30-point box, with text centred 5 points
                // below the row top.
                gfx.DrawString(asbPipeData[iCurrentRow][0], xGasReadingFont, XBrushes.Black, new XRect(dStartX, dYCurrentCursorPosition + 5, dPipeLengthPadding, dRowHeight), XStringFormats.Center);
                gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dPipeLengthPadding, 30));
                dStartX += dPipeLengthPadding;

                gfx.DrawString(asbPipeData[iCurrentRow][1], xGasReadingFont, XBrushes.Black, new XRect(dStartX, dYCurrentCursorPosition + 5, dPipeReadingPadding, dRowHeight), XStringFormats.Center);
                gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dPipeReadingPadding, 30));
                dStartX += dPipeReadingPadding;

                gfx.DrawString(asbPipeData[iCurrentRow][2], xGasReadingFont, XBrushes.Black, new XRect(dStartX, dYCurrentCursorPosition + 5, dPipeSizePadding, dRowHeight), XStringFormats.Center);
                gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dPipeSizePadding, 30));
                dStartX += dPipeSizePadding;

                gfx.DrawString(asbPipeData[iCurrentRow][3], xGasReadingFont, XBrushes.Black, new XRect(dStartX, dYCurrentCursorPosition + 5, dPipePressurePadding, dRowHeight), XStringFormats.Center);
                gfx.DrawRectangle(XPens.Black, new XRect(dStartX, dYCurrentCursorPosition, dPipePressurePadding, 30));

                dYCurrentCursorPosition += 30;
            }

            // The pipe table ends with a 30-point gap, a rule and a 5-point trailing gap, the same
            // closing as the gas-rate section.
            dYCurrentCursorPosition += 30;
            gfx.DrawLine(XPens.Black, new XPoint(dPadding, dYCurrentCursorPosition), new XPoint(dMaxMargin, dYCurrentCursorPosition));
            dYCurrentCursorPosition += 5;
            #endregion

            return dYCurrentCursorPosition;
        }

        /// <summary>
        /// CSV form of the pipe-sizing section. After the date line and two empty lines, the view
        /// model is called with 1 and the builder, so it writes the combinations and the pipe rows
        /// itself. Each of those calls is followed by an empty line, and any value the calls return
        /// is ignored.
        /// </summary>
        public static void AddPipeSizeReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            asbOutput.AppendLine("");
            asbOutput.AppendLine("");

            App.VMLocator.ViewReportVM.GetPipeSizeCombinations(reading, 1, asbOutput);

            asbOutput.AppendLine("");

            App.VMLocator.ViewReportVM.GetPipesInfomation(reading, 1, asbOutput);

            asbOutput.AppendLine("");
        }
        #endregion
    }
}
