/*
 * Renders two reports for one reading, a live report that lists its sub-readings and a
 * multi-reading average report, each as PDF drawing through PdfSharp's XGraphics and as CSV lines
 * appended to a StringBuilder. The PDF methods start at a vertical cursor supplied by the caller,
 * move it down after every text row, gap and rule, and return the final cursor so later content
 * can be drawn below. All four methods follow the same section order: serial number and date
 * header, report title, duct configuration chosen by the duct geometry, then either the
 * sub-reading table or the averages. Only the live PDF method passes the graphics, document and
 * cursor by reference to CheckIfNewPageNeeded, which is why it is the only one taking the
 * document; the average PDF method never calls it.
 */
using DorviRen.Interfaces;
using DorviRen.Resources.Enums;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Text;
using Xamarin.Forms;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {
        #region Live Anemometer Report
        //*******************************************************************
        public static double AddSP555OrSP565LiveAnemometerReportToPDF(double adCurrentYCursorPosition,
                                                                      ref PdfDocument document,
                                                                      ref XGraphics gfx,
                                                                      PdfPage page,
                                                                      ReadingModel reading)
        {

            #region Variable Declarations

            // The font family comes from the platform's ISystemHelper resolved through Xamarin's
            // DependencyService, and all three fonts below share it, so only their size and weight
            // differ.
            string sFontFamily = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

            // The 14-point font is used for header label/value lines and titles, the 11-point
            // regular font for data rows, and the 11-point bold font for column headings; each
            // row's height is taken from the font drawn in it.
            XFont largeFont = new XFont(sFontFamily, 14, XFontStyle.Regular);
            XFont smallFont = new XFont(sFontFamily, 11, XFontStyle.Regular);
            XFont smallBoldFont = new XFont(sFontFamily, 11, XFontStyle.Bold);

            var YCursorPosition = adCurrentYCursorPosition;
            // Top and bottom limits sit 3% in from each page edge and exist only to be passed to
            // CheckIfNewPageNeeded; for a page 842 units tall the top is 25.26 and the bottom is
            // 816.74.
            var lTopMargin = page.Height.Value / 100 * 3;
            var LBottomMargin = page.Height.Value - page.Height.Value / 100 * 3;
            var lLeftAlign = page.Width.Value / 100;
            // Content spans the middle 80% of the page width; for a page 595 units wide the left
            // margin is 59.5, the right margin 535.5 and lWidth 476.
            var lLeftMargin = page.Width.Value / 100 * 10;
            var lRightMargin = page.Width.Value - page.Width.Value / 100 * 10;
            var lWidth = lRightMargin - lLeftMargin;
            var lHeight = 0.0;
            var lVerticalPadding = 0.0;

            var lColumn1Size = 0.0;
            var lColumnStart = 0.0;

            #endregion

            #region Report Header

            // Each header row uses the large font's height as its row height, so the cursor moves
            // by exactly one line of that font per row.
            lHeight = largeFont.Height;

            // Label and value are drawn into the same full-width rectangle, the label aligned left
            // and the value aligned right, so they end up at opposite ends of a single row and the
            // cursor advances only once for both.
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", largeFont, XBrushes.Black,
                            new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                            XStringFormats.CenterLeft);

            // A null serial number is drawn as an empty string so DrawString is never given null.
            gfx.DrawString(reading.sSerialNumber ?? "", largeFont,
                    XBrushes.Black, new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                    XStringFormats.CenterRight);

            YCursorPosition += lHeight;

            lHeight = largeFont.Height;

            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", largeFont, XBrushes.Black,
                            new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                            XStringFormats.CenterLeft);

            // The date text comes from ReadingHelper.GetDateTimeReadingTaken, with null replaced
            // by an empty string like the other values.
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", largeFont,
                    XBrushes.Black, new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                    XStringFormats.CenterRight);

            YCursorPosition += lHeight;

            // The rule is drawn 5 units below the last text row and followed by another 5 units,
            // so text never touches the line on either side.
            YCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(lLeftMargin, YCursorPosition), new XPoint(lRightMargin, YCursorPosition));
            YCursorPosition += 5;

            lHeight = largeFont.Height;

            // The report title is centred both horizontally and vertically across the full content
            // width.
            gfx.DrawString(ReadingHelper.sLiveAnemometerReportTitle ?? "", largeFont, XBrushes.Black,
                            new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                            XStringFormats.Center);

            YCursorPosition += lHeight;

            YCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(lLeftMargin, YCursorPosition), new XPoint(lRightMargin, YCursorPosition));
            YCursorPosition += 5;


            #endregion

            #region Model settings and configuration

            // Rectangular ducts get four equal columns (geometry, width, height, flow); every
            // other geometry gets three (geometry, diameter, flow). With lWidth 476, four columns
            // are 119 wide starting at 59.5, 178.5, 297.5 and 416.5.
            if (reading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                lColumn1Size = lWidth / 4;
                lColumnStart = lLeftMargin;

                // The heading row advances the cursor by the bold font's height and the value row
                // below it by the regular font's height.
                lHeight = smallBoldFont.Height;

                lColumnStart = lLeftMargin;
                gfx.DrawString(ReadingHelper.sDuctGeomtryTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                // Column starts are built by adding lColumn1Size to the previous start, so the x
                // position of each cell depends on the one before; reordering these blocks moves
                // the columns.
                lColumnStart = lLeftMargin + lColumn1Size;
                gfx.DrawString(ReadingHelper.sDuctWidthWithUnitsTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(ReadingHelper.sDuctHeightWithUnitsTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(ReadingHelper.sDuctFlowTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                YCursorPosition += lHeight;

                lHeight = smallFont.Height;

                lColumnStart = lLeftMargin;
                // Each value is drawn in the same column rectangle as its heading, so headings and
                // values line up vertically.
                gfx.DrawString(reading.enumDuctGeometry.Description() ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lLeftMargin + lColumn1Size;
                gfx.DrawString(ReadingHelper.GetDuctWidthNoUnits(reading) ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(ReadingHelper.GetDuctHeightNoUnits(reading) ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(reading.enumDuctFlow.Description() ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                YCursorPosition += lHeight;

            }
            else
            {
                // Three columns split the content width into thirds; with lWidth 476 each is about
                // 158.67 wide, starting at 59.5, 218.17 and 376.83.
                lColumn1Size = lWidth / 3;
                lColumnStart = lLeftMargin;

                lHeight = smallBoldFont.Height;

                lColumnStart = lLeftMargin;
                gfx.DrawString(ReadingHelper.sDuctGeomtryTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lLeftMargin + lColumn1Size;
                gfx.DrawString(ReadingHelper.sDuctDiameterWithUnitsTitle ?? "", smallBoldFont, XBrushes.Black,
                            new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(ReadingHelper.sDuctFlowTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                YCursorPosition += lHeight;

                lHeight = smallFont.Height;

                lColumnStart = lLeftMargin;
                gfx.DrawString(reading.enumDuctGeometry.Description() ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

                lColumnStart = lLeftMargin + lColumn1Size;
                gfx.DrawString(ReadingHelper.GetDuctDiameterNoUnits(reading) ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(reading.enumDuctFlow.Description() ?? "", smallFont, XBrushes.Black,
                            new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

                YCursorPosition += lHeight;
            }

            // This rule closes the configuration block with 5 units above it and 10 below before
            // the sub-reading table starts.
            YCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(lLeftMargin, YCursorPosition), new XPoint(lRightMargin, YCursorPosition));
            YCursorPosition += 10;

            #endregion

            #region Subreading table

            // The sub-reading table always uses four equal columns (date, volume flow, velocity,
            // temperature), whatever the duct geometry, overwriting the width set in the branch
            // above.
            lColumn1Size = lWidth / 4;
            lColumnStart = lLeftMargin;

            lHeight = smallBoldFont.Height;

            lColumnStart = lLeftMargin;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle ?? "", smallBoldFont, XBrushes.Black,
                            new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

            lColumnStart = lLeftMargin + lColumn1Size;
            gfx.DrawString(ReadingHelper.sVolumeFlowWithUnitsTitle ?? "", smallBoldFont, XBrushes.Black,
                            new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

            lColumnStart = lColumnStart + lColumn1Size;
            gfx.DrawString(ReadingHelper.sVelocityWithUnitsTitle ?? "", smallBoldFont, XBrushes.Black,
                            new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

            lColumnStart = lColumnStart + lColumn1Size;
            gfx.DrawString(ReadingHelper.sTemperatureWithUnitsTitle ?? "", smallBoldFont, XBrushes.Black,
                            new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

            YCursorPosition += lHeight;

            lHeight = smallFont.Height;

            // Rows are drawn one per sub-reading in the collection's order; an empty collection
            // leaves only the heading row, and a null collection would throw when enumerated.
            foreach (var subReading in reading.subReadings)
            {
                lColumnStart = lLeftMargin;
                // Each cell is filled from a ReadingHelper getter for the sub-reading, with null
                // replaced by an empty string so every row draws four cells.
                gfx.DrawString(ReadingHelper.GetSubReadingDateTimeTaken(subReading) ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lLeftMargin + lColumn1Size;
                gfx.DrawString(ReadingHelper.GetSubReadingVolumeFlowNoUnits(subReading) ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(ReadingHelper.GetSubReadingVelocityNoUnits(subReading) ?? "", smallFont, XBrushes.Black,
                            new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(ReadingHelper.GetSubReadingTemperatureNoUnits(subReading) ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                YCursorPosition += lHeight;

                // After each row the graphics, document and cursor go by reference to
                // CheckIfNewPageNeeded along with the row height and margins, so any later row is
                // drawn through whatever graphics object and cursor position it leaves.
                CheckIfNewPageNeeded(ref gfx, ref document, lHeight, lTopMargin, LBottomMargin, ref YCursorPosition);
            }

            // A further 15 units is checked against the page limits before the closing rule, so
            // the rule and the gap above it are measured against the bottom margin too.
            lVerticalPadding = 15;
            CheckIfNewPageNeeded(ref gfx, ref document, lVerticalPadding, lTopMargin, LBottomMargin, ref YCursorPosition);

            #endregion

            // The closing rule sits 10 units below the table and is followed by 5 units, and that
            // final position is the cursor handed back to the caller.
            YCursorPosition += 10;
            gfx.DrawLine(XPens.Black, new XPoint(lLeftMargin, YCursorPosition), new XPoint(lRightMargin, YCursorPosition));
            YCursorPosition += 5;

            return YCursorPosition;
        }
        //*******************************************************************
        public static void AddSP555OrSP565LiveAnemometerReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            #region Report Header
            // Each configuration line is written as a title, a bare comma and a value, with no
            // quoting; concatenating a null value gives an empty field, so no null guard is needed
            // here.
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber); 
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            // Blank lines separate the sections in the same places where the PDF draws rules.
            asbOutput.AppendLine("");

            // The title is guarded with ?? because it stands alone on the line rather than being
            // concatenated.
            asbOutput.AppendLine(ReadingHelper.sLiveAnemometerReportTitle ?? "");

            asbOutput.AppendLine("");
            #endregion

            #region Model settings and configuration

            // The same geometry test as the PDF version picks between width and height rows and a
            // single diameter row, but here each setting becomes its own title,value line rather
            // than a column.
            if (reading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                asbOutput.AppendLine(ReadingHelper.sDuctGeomtryTitle + "," + reading.enumDuctGeometry.Description());
                asbOutput.AppendLine(ReadingHelper.sDuctWidthWithUnitsTitle + "," + ReadingHelper.GetDuctWidthNoUnits(reading));
                asbOutput.AppendLine(ReadingHelper.sDuctHeightWithUnitsTitle + "," + ReadingHelper.GetDuctHeightNoUnits(reading));
                asbOutput.AppendLine(ReadingHelper.sDuctFlowTitle + "," + reading.enumDuctFlow.Description());
            }
            else
            {
                asbOutput.AppendLine(ReadingHelper.sDuctGeomtryTitle + "," + reading.enumDuctGeometry.Description());
                asbOutput.AppendLine(ReadingHelper.sDuctDiameterWithUnitsTitle + "," + ReadingHelper.GetDuctDiameterNoUnits(reading));
                asbOutput.AppendLine(ReadingHelper.sDuctFlowTitle + "," + reading.enumDuctFlow.Description());
            }

            asbOutput.AppendLine("");



            #endregion

            #region Subreading table

            // The table heading has four comma-separated titles in the same order as the PDF
            // columns, and each row below follows that order.
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," +
                            ReadingHelper.sVolumeFlowWithUnitsTitle + "," +
                            ReadingHelper.sVelocityWithUnitsTitle + "," +
                            ReadingHelper.sTemperatureWithUnitsTitle);

            // One line per sub-reading in collection order; with no sub-readings only the heading
            // line is written.
            foreach (var subReading in reading.subReadings)
            {
                asbOutput.AppendLine(ReadingHelper.GetSubReadingDateTimeTaken(subReading) + "," +
                                ReadingHelper.GetSubReadingVolumeFlowNoUnits(subReading) + "," +
                                ReadingHelper.GetSubReadingVelocityNoUnits(subReading) + "," +
                                ReadingHelper.GetSubReadingTemperatureNoUnits(subReading));

            }

            #endregion

            // The trailing blank line separates this report from anything later appended to the
            // same builder.
            asbOutput.AppendLine("");

        }
        //*******************************************************************
        #endregion

        #region Volume Flow Multi Reading Average Report
        //*******************************************************************
        public static double AddSP555OrSP565VolumeFlowMultiAverageReportToPDF(double adCurrentYCursorPosition,
                                                                              ref XGraphics gfx,
                                                                              PdfPage page,
                                                                              ReadingModel reading)
        {

            #region Variable Declarations

            // Setup matches the live report except that no top or bottom limit is computed,
            // because this report never checks for a page break and draws all its content on the
            // current graphics object.
            string sFontFamily = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

            XFont largeFont = new XFont(sFontFamily, 14, XFontStyle.Regular);
            XFont smallFont = new XFont(sFontFamily, 11, XFontStyle.Regular);
            XFont smallBoldFont = new XFont(sFontFamily, 11, XFontStyle.Bold);

            // The returned cursor starts from this value and grows by every row height, gap and
            // rule drawn below.
            var YCursorPosition = adCurrentYCursorPosition;
            var lLeftAlign = page.Width.Value / 100;
            var lLeftMargin = page.Width.Value / 100 * 10;
            var lRightMargin = page.Width.Value - page.Width.Value / 100 * 10;
            var lWidth = lRightMargin - lLeftMargin;
            var lHeight = 0.0;

            var lColumn1Size = 0.0;
            var lColumnStart = 0.0;

            #endregion

            #region Report Header

            // The header block is the same as in the live report: two label/value rows in the
            // large font, then the report title between two rules.
            lHeight = largeFont.Height;

            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", largeFont, XBrushes.Black,
                            new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                            XStringFormats.CenterLeft);

            gfx.DrawString(reading.sSerialNumber ?? "", largeFont,
                    XBrushes.Black, new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                    XStringFormats.CenterRight);

            YCursorPosition += lHeight;

            lHeight = largeFont.Height;

            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", largeFont, XBrushes.Black,
                            new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                            XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", largeFont,
                    XBrushes.Black, new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                    XStringFormats.CenterRight);

            YCursorPosition += lHeight;

            YCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(lLeftMargin, YCursorPosition), new XPoint(lRightMargin, YCursorPosition));
            YCursorPosition += 5;

            lHeight = largeFont.Height;

            // Only the title string differs from the live report's header; the rest of the header
            // layout is the same.
            gfx.DrawString(ReadingHelper.sVolumeFlowMultiAverageReportTitle ?? "", largeFont, XBrushes.Black,
                            new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                            XStringFormats.Center);

            YCursorPosition += lHeight;

            YCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(lLeftMargin, YCursorPosition), new XPoint(lRightMargin, YCursorPosition));
            YCursorPosition += 5;


            #endregion

            #region Model settings and configuration

            // The same four-column or three-column configuration layout is chosen by the duct
            // geometry as in the live report.
            if (reading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                lColumn1Size = lWidth / 4;
                lColumnStart = lLeftMargin;

                lHeight = smallBoldFont.Height;

                lColumnStart = lLeftMargin;
                gfx.DrawString(ReadingHelper.sDuctGeomtryTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lLeftMargin + lColumn1Size;
                gfx.DrawString(ReadingHelper.sDuctWidthWithUnitsTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(ReadingHelper.sDuctHeightWithUnitsTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(ReadingHelper.sDuctFlowTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                YCursorPosition += lHeight;

                lHeight = smallFont.Height;

                lColumnStart = lLeftMargin;
                gfx.DrawString(reading.enumDuctGeometry.Description() ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lLeftMargin + lColumn1Size;
                gfx.DrawString(ReadingHelper.GetDuctWidthNoUnits(reading) ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(ReadingHelper.GetDuctHeightNoUnits(reading) ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(reading.enumDuctFlow.Description() ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                YCursorPosition += lHeight;

            }
            else
            {
                // Non-rectangular ducts show three columns, geometry, diameter and flow, each a
                // third of the content width.
                lColumn1Size = lWidth / 3;
                lColumnStart = lLeftMargin;

                lHeight = smallBoldFont.Height;

                lColumnStart = lLeftMargin;
                gfx.DrawString(ReadingHelper.sDuctGeomtryTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lLeftMargin + lColumn1Size;
                gfx.DrawString(ReadingHelper.sDuctDiameterWithUnitsTitle ?? "", smallBoldFont, XBrushes.Black,
                            new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(ReadingHelper.sDuctFlowTitle ?? "", smallBoldFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                YCursorPosition += lHeight;

                lHeight = smallFont.Height;

                lColumnStart = lLeftMargin;
                gfx.DrawString(reading.enumDuctGeometry.Description() ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

                lColumnStart = lLeftMargin + lColumn1Size;
                gfx.DrawString(ReadingHelper.GetDuctDiameterNoUnits(reading) ?? "", smallFont, XBrushes.Black,
                                new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                                XStringFormats.Center);

                lColumnStart = lColumnStart + lColumn1Size;
                gfx.DrawString(reading.enumDuctFlow.Description() ?? "", smallFont, XBrushes.Black,
                            new XRect(lColumnStart, YCursorPosition, lColumn1Size, lHeight),
                            XStringFormats.Center);

                YCursorPosition += lHeight;
            }

            // The configuration block ends with a rule 5 units below the last row and 10 units of
            // space before the averages.
            YCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(lLeftMargin, YCursorPosition), new XPoint(lRightMargin, YCursorPosition));

            YCursorPosition += 10;
            #endregion

            #region Average table
            // Each average is a full-width row in the large font, with the title on the left and
            // the value from the matching ReadingHelper getter on the right.
            lHeight = largeFont.Height;

            gfx.DrawString(ReadingHelper.sAverageVolumeFlowTitle + ":", largeFont, XBrushes.Black,
                            new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                            XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetAverageVolumeFlowReadingCurrentUnits(reading) ?? "", largeFont,
                    XBrushes.Black, new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                    XStringFormats.CenterRight);

            YCursorPosition += lHeight;

            lHeight = largeFont.Height;

            gfx.DrawString(ReadingHelper.sAverageVelocityTitle + ":", largeFont, XBrushes.Black,
                        new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                        XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetAverageVelocityReadingCurrentUnits(reading) ?? "", largeFont,
                    XBrushes.Black, new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                    XStringFormats.CenterRight);

            YCursorPosition += lHeight;

            lHeight = largeFont.Height;

            gfx.DrawString(ReadingHelper.sAverageTemperatureTitle + ":", largeFont, XBrushes.Black,
                        new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                        XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetAverageTemperatureReadingCurrentUnits(reading) ?? "", largeFont,
                    XBrushes.Black, new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                    XStringFormats.CenterRight);

            YCursorPosition += lHeight;

            // A 5-unit gap separates the three averages from the smaller centred line built by
            // GetAveragesCalculatedFromTitle from the reading.
            YCursorPosition += 5;
            lHeight = smallFont.Height;

            gfx.DrawString(ReadingHelper.GetAveragesCalculatedFromTitle(reading) ?? "", smallFont, XBrushes.Black,
                            new XRect(lLeftMargin, YCursorPosition, lWidth, lHeight),
                            XStringFormats.Center);

            #endregion

            // The cursor moves past that last text line before the closing rule, so the rule is
            // drawn below it rather than through it.
            YCursorPosition += lHeight;

            YCursorPosition += 10;
            gfx.DrawLine(XPens.Black, new XPoint(lLeftMargin, YCursorPosition), new XPoint(lRightMargin, YCursorPosition));
            YCursorPosition += 5;

            // The returned cursor is 5 units below the closing rule, ready for the caller's next
            // content.
            return YCursorPosition;
        }
        //*******************************************************************
        public static void AddSP555OrSP565VolumeFlowMultiAverageReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            #region Report Header
            // The CSV header repeats the serial number and date as title,value lines, followed by
            // a blank line and the report title.
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sVolumeFlowMultiAverageReportTitle ?? "");

            asbOutput.AppendLine("");

            #endregion

            #region Model settings and configuration

            // Duct settings are written one per line, with width and height for rectangular ducts
            // and diameter for every other geometry, matching the PDF branch.
            if (reading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                asbOutput.AppendLine(ReadingHelper.sDuctGeomtryTitle + "," + reading.enumDuctGeometry.Description());
                asbOutput.AppendLine(ReadingHelper.sDuctWidthWithUnitsTitle + "," + ReadingHelper.GetDuctWidthNoUnits(reading));
                asbOutput.AppendLine(ReadingHelper.sDuctHeightWithUnitsTitle + "," + ReadingHelper.GetDuctHeightNoUnits(reading));
                asbOutput.AppendLine(ReadingHelper.sDuctFlowTitle + "," + reading.enumDuctFlow.Description());
            }
            else
            {
                asbOutput.AppendLine(ReadingHelper.sDuctGeomtryTitle + "," + reading.enumDuctGeometry.Description());
                asbOutput.AppendLine(ReadingHelper.sDuctDiameterWithUnitsTitle + "," + ReadingHelper.GetDuctDiameterNoUnits(reading));
                asbOutput.AppendLine(ReadingHelper.sDuctFlowTitle + "," + reading.enumDuctFlow.Description());
            }

            asbOutput.AppendLine("");
            #endregion

            #region Average table
            // Each average is written as its title, a comma and the value from the same getter the
            // PDF uses, so both outputs show identical text.
            asbOutput.AppendLine(ReadingHelper.sAverageVolumeFlowTitle + "," + ReadingHelper.GetAverageVolumeFlowReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sAverageVelocityTitle + "," + ReadingHelper.GetAverageVelocityReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sAverageTemperatureTitle + "," + ReadingHelper.GetAverageTemperatureReadingCurrentUnits(reading));

            asbOutput.AppendLine("");

            // The line from GetAveragesCalculatedFromTitle is kept on its own line after a blank
            // line, mirroring its separate, smaller line in the PDF.
            asbOutput.AppendLine(ReadingHelper.GetAveragesCalculatedFromTitle(reading) ?? "");


            #endregion

            // A closing blank line keeps this report apart from whatever is appended next to the
            // shared builder.
            asbOutput.AppendLine("");

        }
        //*******************************************************************
        #endregion
    }
}
