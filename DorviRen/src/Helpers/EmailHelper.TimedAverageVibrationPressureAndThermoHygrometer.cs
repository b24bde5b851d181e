/*
 * Renders four kinds of instrument reading report, each in two forms: a PDF section drawn onto the
 * caller's XGraphics page and a CSV block appended to the caller's StringBuilder. Each PDF method
 * takes the current vertical cursor and draws rows downward inside a band that spans the middle
 * 80% of the page width. It returns the advanced cursor, so the caller can place the next section
 * directly beneath. Row heights come from font heights, and fixed gaps of 5 or 10 points surround
 * the horizontal separator lines. Each CSV method writes the same labels and values in the same
 * order as label,value lines, with blank lines standing in for the PDF separators.
 */
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using DorviRen.Interfaces;
using DorviRen.Resources.Enums;
using Xamarin.Forms;
using static DorviRen.Resources.Enums.EnumExtensions;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {
        // Volume flow timed average reports
        public static double AddSP555OrSP565VolumeFlowTimedAverageReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // The font family comes from the platform's ISystemHelper, resolved through
            // Xamarin.Forms DependencyService. An implementation must be registered before a
            // report is built, because DependencyService.Get returns null when none is registered.
            string fsSystemFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

            // The 14-point font is used for the full-width label/value rows and the title. The
            // 11-point regular and bold fonts are used only by the duct table and the averages
            // counter line.
            XFont labelFont = new XFont(fsSystemFont, 14);
            XFont labelFontSmall = new XFont(fsSystemFont, 11);
            // The bold variant is reserved for the duct table heading row. Its height can differ
            // from the regular 11-point font, so the heading row and the value row advance the
            // cursor by different amounts.
            XFont labelFontSmallBold = new XFont(fsSystemFont, 11, XFontStyle.Bold);

            // Main cursor positions
            double PDF_CURRENT_Y_CURSOUR_END_POSIION = adCurrentYCursorPosition;

            // Section cursor positions
            double PDF_CURRENT_X_CURSOR_START_POSIION = (double)page.Width / 100 * 10;
            // Margins are 10% of the page width on each side. For a 595-point-wide page the start
            // is 59.5, the end is 535.5 and the section width is 476. Every row and separator in
            // this method is bounded by these two x values.
            double PDF_CURRENT_X_CURSOR_END_POSIION = (double)page.Width - ((double)page.Width / 100 * 10);
            double PDF_CURRENT_X_CURSOR_SECTION_WIDTH = PDF_CURRENT_X_CURSOR_END_POSIION - PDF_CURRENT_X_CURSOR_START_POSIION;

            // These locals are overwritten before each use. The row height is reassigned before
            // every row, because rows alternate between the three fonts.
            double PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = 0;
            // Despite its name, this holds the width of one duct table column. It is set to a
            // quarter of the section width for rectangular ducts and to a third otherwise.
            double PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH = 0;
            double PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = 0;

            // Draw the serial number
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            // The label and the value are drawn into the same full-width rectangle, one aligned
            // CenterLeft and one CenterRight. They therefore sit at opposite ends of a single row
            // without a separate column calculation.
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // A null serial number is replaced with an empty string, so the row still renders with
            // the label alone.
            gfx.DrawString(reading.sSerialNumber ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            // The cursor advances only after both strings are drawn, so the label and the value
            // share the same vertical position.
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the date taken
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // The date text is formatted by ReadingHelper from the reading. Only the null case is
            // handled here, and it leaves the right side of the row blank.
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;
            // The separator follows a pad, line, pad pattern. With 5 points on each side, it
            // consumes 10 points of vertical space and is drawn at the midpoint of that space.
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;

            // Draw the report title
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            // The title is centered across the whole section width rather than split into label
            // and value. A null title draws nothing but still advances the cursor by one row.
            gfx.DrawString((ReadingHelper.sVolumeFlowTimedAverageReportTitle ?? "") + "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            // After this separator the cursor sits 5 points below the line, where the first duct
            // table row starts.
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;

            // Draw the duct geometry headings
            if (reading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                // Rectangular ducts need four columns: geometry, width, height and flow. With a
                // 476-point section each column is 119 points wide.
                PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH = PDF_CURRENT_X_CURSOR_SECTION_WIDTH / 4;
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = PDF_CURRENT_X_CURSOR_START_POSIION;

                PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFontSmallBold.Height;
                // Column n starts at the left margin plus n column widths. For the 476-point
                // example the four columns start at 59.5, 178.5, 297.5 and 416.5.
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = PDF_CURRENT_X_CURSOR_START_POSIION;
                gfx.DrawString(ReadingHelper.sDuctGeomtryTitle ?? "", labelFontSmallBold, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                // The second column is computed from the margin, and the later columns step
                // forward from it. Any added column must follow the same stepping, or its text
                // will overlap a neighbour.
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = PDF_CURRENT_X_CURSOR_START_POSIION + PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH;
                // The width and height headings carry their units. The values below them come from
                // the NoUnits getters, so the unit appears only once, in the heading.
                gfx.DrawString(ReadingHelper.sDuctWidthWithUnitsTitle ?? "", labelFontSmallBold, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION += PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH;
                gfx.DrawString(ReadingHelper.sDuctHeightWithUnitsTitle ?? "", labelFontSmallBold, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION += PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH;
                gfx.DrawString(ReadingHelper.sDuctFlowTitle ?? "", labelFontSmallBold, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                // The heading row advances by the bold font height. The value row below then
                // switches to the regular small font height.
                PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

                // Draw the duct geometry readings
                PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFontSmall.Height;
                // The segment position is reset to the margin so the value row lines up under the
                // headings column by column.
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = PDF_CURRENT_X_CURSOR_START_POSIION;
                // Description() comes from the statically imported EnumExtensions and turns the
                // geometry enum value into display text. A null result is replaced with an empty
                // string.
                gfx.DrawString(reading.enumDuctGeometry.Description() ?? "", labelFontSmall, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = PDF_CURRENT_X_CURSOR_START_POSIION + PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH;
                gfx.DrawString(ReadingHelper.GetDuctWidthNoUnits(reading) ?? "", labelFontSmall, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION += PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH;
                gfx.DrawString(ReadingHelper.GetDuctHeightNoUnits(reading) ?? "", labelFontSmall, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION += PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH;
                // The flow direction text also comes from an enum Description(). It fills the
                // fourth column, which ends exactly at the right margin.
                gfx.DrawString(reading.enumDuctFlow.Description() ?? "", labelFontSmall, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;
            }
            else
            {
                // Any geometry other than RECTANGULAR takes this branch. It draws three columns
                // with a single diameter value instead of width and height. With a 476-point
                // section each column is about 158.67 points wide.
                PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH = PDF_CURRENT_X_CURSOR_SECTION_WIDTH / 3;
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = PDF_CURRENT_X_CURSOR_START_POSIION;

                PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFontSmallBold.Height;
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = PDF_CURRENT_X_CURSOR_START_POSIION;
                gfx.DrawString(ReadingHelper.sDuctGeomtryTitle ?? "", labelFontSmallBold, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = PDF_CURRENT_X_CURSOR_START_POSIION + PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH;
                // The diameter heading carries the units, and the value below it is drawn without
                // them, matching the rectangular branch's convention.
                gfx.DrawString(ReadingHelper.sDuctDiameterWithUnitsTitle ?? "", labelFontSmallBold, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION += PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH;
                gfx.DrawString(ReadingHelper.sDuctFlowTitle ?? "", labelFontSmallBold, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

                // Draw the duct geometry readings
                PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFontSmall.Height;
                // The value row starts again at the margin so each value centers under its heading
                // in the same third of the section.
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = PDF_CURRENT_X_CURSOR_START_POSIION;
                gfx.DrawString(reading.enumDuctGeometry.Description() ?? "", labelFontSmall, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION = PDF_CURRENT_X_CURSOR_START_POSIION + PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH;
                gfx.DrawString(ReadingHelper.GetDuctDiameterNoUnits(reading) ?? "", labelFontSmall, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                PDF_CURRENT_X_CURSOR_SEGMENT_POSITION += PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH;
                gfx.DrawString(reading.enumDuctFlow.Description() ?? "", labelFontSmall, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_SEGMENT_POSITION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_Y_CURSOR_3SEGMENT_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
                // Both branches advance the cursor by the same two row heights, so the code after
                // the branch does not depend on which geometry was drawn.
                PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;
            }

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;
            // This separator has 5 points above it but 10 below, which gives the averages block
            // more space than the table above it.
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 10;

            // Draw the flow reading
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            // The three average rows use the same left/right split as the serial number row. Their
            // values come from ReadingHelper already formatted in the currently selected units.
            gfx.DrawString(ReadingHelper.sAverageVolumeFlowTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetAverageVolumeFlowReadingCurrentUnits(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the velocity reading
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sAverageVelocityTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetAverageVelocityReadingCurrentUnits(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the temperature reading
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sAverageTemperatureTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // The temperature row is the last 14-point row. The counter line below switches to the
            // small font and is centered on its own.
            gfx.DrawString(ReadingHelper.GetAverageTemperatureReadingCurrentUnits(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Add the calculated from reading counter
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFontSmall.Height;
            // The counter text is built by ReadingHelper from the reading itself. It is centered
            // because there is no label half to pair it with.
            gfx.DrawString(ReadingHelper.GetAveragesCalculatedFromTitle(reading) ?? "", labelFontSmall, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 10;
            // The closing separator has 10 points above it and 5 below. The caller's next section
            // therefore starts 5 points under this line.
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;

            // The total advance is 6 rows of the 14-point font, one bold 11-point row, two regular
            // 11-point rows and 55 points of fixed gaps. If each font height were h, hb and hs, a
            // section starting at y ends at y + 6h + hb + 2hs + 55.
            return PDF_CURRENT_Y_CURSOUR_END_POSIION;
        }

        /// <summary>
        /// Appends one block to the caller's builder and returns nothing, so blocks accumulate in
        /// call order. Each line is a label, a comma and the value exactly as returned. Nothing is
        /// quoted, so a comma inside any value becomes an extra column.
        /// </summary>
        public static void AddSP555OrSP565VolumeFlowTimedAverageReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            // Output the serial number
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            // Output the date taken
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            // Add separator blank line
            asbOutput.AppendLine("");

            // Add report title
            asbOutput.AppendLine((ReadingHelper.sVolumeFlowTimedAverageReportTitle ?? "") + "");
            // A blank line follows the title, standing in for the separator line in the PDF.
            asbOutput.AppendLine("");

            // The same geometry test as the PDF method chooses the rows. The CSV keeps the same
            // layout: width and height for rectangular ducts, and a diameter for any other
            // geometry.
            if (reading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR)
            {
                // In CSV the duct table becomes one label,value line per column rather than a
                // heading row over a value row.
                asbOutput.AppendLine(ReadingHelper.sDuctGeomtryTitle + "," + reading.enumDuctGeometry.Description());
                asbOutput.AppendLine(ReadingHelper.sDuctWidthWithUnitsTitle + "," + ReadingHelper.GetDuctWidthNoUnits(reading));
                asbOutput.AppendLine(ReadingHelper.sDuctHeightWithUnitsTitle + "," + ReadingHelper.GetDuctHeightNoUnits(reading));
                asbOutput.AppendLine(ReadingHelper.sDuctFlowTitle + "," + reading.enumDuctFlow.Description());
            }
            else
            {
                // The non-rectangular branch writes three lines, matching the three columns drawn
                // in the PDF.
                asbOutput.AppendLine(ReadingHelper.sDuctGeomtryTitle + "," + reading.enumDuctGeometry.Description());
                asbOutput.AppendLine(ReadingHelper.sDuctDiameterWithUnitsTitle + "," + ReadingHelper.GetDuctDiameterNoUnits(reading));
                asbOutput.AppendLine(ReadingHelper.sDuctFlowTitle + "," + reading.enumDuctFlow.Description());
            }

            // Add separator blank line
            asbOutput.AppendLine("");

            // The averages are written in the same order as in the PDF: volume flow, velocity,
            // then temperature.
            asbOutput.AppendLine(ReadingHelper.sAverageVolumeFlowTitle + "," + ReadingHelper.GetAverageVolumeFlowReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sAverageVelocityTitle + "," + ReadingHelper.GetAverageVelocityReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sAverageTemperatureTitle + "," + ReadingHelper.GetAverageTemperatureReadingCurrentUnits(reading));
            asbOutput.AppendLine("");

            // Add the calculated from reading counter
            asbOutput.AppendLine(ReadingHelper.GetAveragesCalculatedFromTitle(reading) ?? "");
            // A trailing blank line ends the block, so a following block appended to the same
            // builder starts after a gap.
            asbOutput.AppendLine("");
        }

        // Live vibration reports
        public static double AddSP9080LiveVibrationReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // Create fonts
            XFont labelFont = new XFont(Xamarin.Forms.DependencyService.Get<DorviRen.Interfaces.ISystemHelper>().GetDefaultSystemFont(), 14);

            // Main cursor positions
            double PDF_CURRENT_Y_CURSOUR_END_POSIION = adCurrentYCursorPosition;

            // Section cursor positions
            double PDF_CURRENT_X_CURSOR_START_POSIION = (double)page.Width / 100 * 10;
            // The margins are recomputed here, the same 10% on each side as in the volume flow
            // section. Each PDF method is self-contained and shares no state with the others
            // beyond the graphics context and the cursor.
            double PDF_CURRENT_X_CURSOR_END_POSIION = (double)page.Width - ((double)page.Width / 100 * 10);
            double PDF_CURRENT_X_CURSOR_SECTION_WIDTH = PDF_CURRENT_X_CURSOR_END_POSIION - PDF_CURRENT_X_CURSOR_START_POSIION;

            // This method uses only the 14-point font, so every row advances by the same height.
            double PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = 0;

            // Draw the serial number
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // The row pattern matches the volume flow report: label left, value right, in one
            // rectangle the full width of the section.
            gfx.DrawString(reading.sSerialNumber ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the date taken
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;

            // Draw the report title
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            // The live vibration title is centered across the section. A null title draws nothing
            // but still consumes one row height.
            gfx.DrawString((ReadingHelper.sLiveVibrationReportTitle ?? "") + "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            // The title separator has 5 points above it and 10 below, leaving more space before
            // the readings than after the header rows.
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 10;

            // Draw the ISO reading
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sISOTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // Unlike the other rows, the ISO value's brush comes from GetPDFISOTextColor. Its
            // colour depends on the reading, while the label stays black.
            gfx.DrawString(ReadingHelper.GetISOReadingCurrentUnits(reading) ?? "", labelFont, ReadingHelper.GetPDFISOTextColor(reading), new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the Total G reading
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sTotalGTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // The Total G value is drawn in black. Only the ISO and BDU values receive a
            // reading-dependent colour.
            gfx.DrawString(ReadingHelper.GetTotalGReadingCurrentUnits(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the BDU reading
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sBDUTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // The BDU value is coloured by GetPDFBDUTextColor in the same way as the ISO value.
            gfx.DrawString(ReadingHelper.GetBDUReadingCurrentUnits(reading) ?? "", labelFont, ReadingHelper.GetPDFBDUTextColor(reading), new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 10;
            // The closing separator uses the same 10-above, 5-below spacing as the volume flow
            // report, so the sections stack with consistent gaps.
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;

            // The total advance is 6 rows plus 40 points of gaps. If the font height were h, a
            // section starting at y ends at y + 6h + 40.
            return PDF_CURRENT_Y_CURSOUR_END_POSIION;
        }

        /// <summary>
        /// Writes the same three vibration readings as the PDF. The colour the PDF applies to the
        /// ISO and BDU values has no CSV equivalent and is not written.
        /// </summary>
        public static void AddSP9080LiveVibrationpReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            // Output the serial number
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            // Output the date taken
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            // Add separator blank line
            asbOutput.AppendLine("");

            // Add report title
            asbOutput.AppendLine((ReadingHelper.sLiveVibrationReportTitle ?? "") + "");

            // Add separator blank line
            asbOutput.AppendLine("");

            // The readings follow the PDF order: ISO, Total G, then BDU. Null values leave an
            // empty cell after the comma.
            asbOutput.AppendLine(ReadingHelper.sISOTitle + "," + ReadingHelper.GetISOReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sTotalGTitle + "," + ReadingHelper.GetTotalGReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sBDUTitle + "," + ReadingHelper.GetBDUReadingCurrentUnits(reading));

            // Add separator blank line
            asbOutput.AppendLine("");
        }

        // Live high pressure reports
        public static double AddSP670LiveHighPressureReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // Create fonts
            XFont labelFont = new XFont(Xamarin.Forms.DependencyService.Get<DorviRen.Interfaces.ISystemHelper>().GetDefaultSystemFont(), 14);

            // Main cursor positions
            double PDF_CURRENT_Y_CURSOUR_END_POSIION = adCurrentYCursorPosition;

            // Section cursor positions
            double PDF_CURRENT_X_CURSOR_START_POSIION = (double)page.Width / 100 * 10;
            // The margins are again 10% of the page width on each side and are recomputed locally.
            double PDF_CURRENT_X_CURSOR_END_POSIION = (double)page.Width - ((double)page.Width / 100 * 10);
            double PDF_CURRENT_X_CURSOR_SECTION_WIDTH = PDF_CURRENT_X_CURSOR_END_POSIION - PDF_CURRENT_X_CURSOR_START_POSIION;

            // A single 14-point font sets every row height in this section.
            double PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = 0;

            // Draw the serial number
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // A null serial number draws an empty right side, and the row still advances.
            gfx.DrawString(reading.sSerialNumber ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the date taken
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;

            // Draw the report title
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            // The live high pressure title is centered across the section, with the same spacing
            // before and after as in the other live reports.
            gfx.DrawString((ReadingHelper.sLiveHighPressureReportTitle ?? "") + "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            // After the title separator the cursor moves down 10 points, leaving more space before
            // the single reading row.
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 10;

            // Draw the high pressure reading
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sHighPressureTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // The pressure value is formatted by ReadingHelper in the current units and drawn in
            // black.
            gfx.DrawString(ReadingHelper.GetHighPressureReadingCurrentUnits(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 10;
            // The closing separator has 10 points above it and 5 below, the same as the other
            // sections.
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;

            // The total advance is 4 rows plus 40 points of gaps. If the font height were h, a
            // section starting at y ends at y + 4h + 40.
            return PDF_CURRENT_Y_CURSOUR_END_POSIION;
        }

        /// <summary>
        /// Produces a header, a title and one reading line, each group followed by a blank line,
        /// and appends them in that order to the caller's builder.
        /// </summary>
        public static void AddSP670LiveHighPressureReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            // Output the serial number
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            // Output the date taken
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            // Add separator blank line
            asbOutput.AppendLine("");

            // Add report title
            asbOutput.AppendLine((ReadingHelper.sLiveHighPressureReportTitle ?? "") + "");

            // Add separator blank line
            asbOutput.AppendLine("");

            // The only data line in this block. A null value yields the label followed by a bare
            // comma.
            asbOutput.AppendLine(ReadingHelper.sHighPressureTitle + "," + ReadingHelper.GetHighPressureReadingCurrentUnits(reading));

            // Add separator blank line
            asbOutput.AppendLine("");
        }

        // Live thermo hygrometer reports
        public static double AddSP597LiveThermoHygrometerReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // Create fonts
            XFont labelFont = new XFont(Xamarin.Forms.DependencyService.Get<DorviRen.Interfaces.ISystemHelper>().GetDefaultSystemFont(), 14);

            // Main cursor positions
            double PDF_CURRENT_Y_CURSOUR_END_POSIION = adCurrentYCursorPosition;

            // Section cursor positions
            double PDF_CURRENT_X_CURSOR_START_POSIION = (double)page.Width / 100 * 10;
            // The margins are 10% on each side, computed the same way as in every other PDF method
            // here.
            double PDF_CURRENT_X_CURSOR_END_POSIION = (double)page.Width - ((double)page.Width / 100 * 10);
            double PDF_CURRENT_X_CURSOR_SECTION_WIDTH = PDF_CURRENT_X_CURSOR_END_POSIION - PDF_CURRENT_X_CURSOR_START_POSIION;

            // All rows in this section use the 14-point font height.
            double PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = 0;

            // Draw the serial number
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // A null serial number is replaced with an empty string before it is drawn.
            gfx.DrawString(reading.sSerialNumber ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the date taken
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;

            // Draw the report title
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            // The live thermo hygrometer title is centered, with 5 points above its separator and
            // 10 below.
            gfx.DrawString((ReadingHelper.sLiveThermoHygrometerReportTitle ?? "") + "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.Center);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 10;

            // Draw the humidity reading
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            // The humidity row comes first, followed by three temperature rows that share the same
            // left/right layout.
            gfx.DrawString(ReadingHelper.sHumidityTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetHumidityReadingCurrentUnits(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the dry bulb temperature
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sDryBulbTemperatureTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // The dry bulb row uses the general GetTemperatureReadingCurrentUnits getter, while
            // wet bulb and dew point have their own getters.
            gfx.DrawString(ReadingHelper.GetTemperatureReadingCurrentUnits(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the wet bulb temperature
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sWetBulbTemperatureTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // The wet bulb value comes from its own ReadingHelper getter, in the current units.
            gfx.DrawString(ReadingHelper.GetWetBulbTemperatureReadingCurrentUnits(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the dew point temperature
            PDF_CURRENT_Y_CURSOR_ROW_HEIGHT = labelFont.Height;
            gfx.DrawString(ReadingHelper.sDewPointTemperatureTitle + ":", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterLeft);
            // The dew point is the fourth and last reading row before the closing separator.
            gfx.DrawString(ReadingHelper.GetDewPointTemperatureReadingCurrentUnits(reading) ?? "", labelFont, XBrushes.Black, new XRect(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION, PDF_CURRENT_X_CURSOR_SECTION_WIDTH, PDF_CURRENT_Y_CURSOR_ROW_HEIGHT), XStringFormats.CenterRight);
            PDF_CURRENT_Y_CURSOUR_END_POSIION += PDF_CURRENT_Y_CURSOR_ROW_HEIGHT;

            // Draw the separator line
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 10;
            // The closing separator has 10 points above it and 5 below, matching the other
            // sections.
            gfx.DrawLine(XPens.Black, new XPoint(PDF_CURRENT_X_CURSOR_START_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION), new XPoint(PDF_CURRENT_X_CURSOR_END_POSIION, PDF_CURRENT_Y_CURSOUR_END_POSIION));
            PDF_CURRENT_Y_CURSOUR_END_POSIION += 5;

            // The total advance is 7 rows plus 40 points of gaps. If the font height were h, a
            // section starting at y ends at y + 7h + 40.
            return PDF_CURRENT_Y_CURSOUR_END_POSIION;
        }

        /// <summary>
        /// Writes the thermo hygrometer readings as label,value lines in the same order as the PDF
        /// rows, appended after whatever the caller's builder already holds.
        /// </summary>
        public static void AddSP597LiveThermoHygrometerReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            // Output the serial number
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            // Output the date taken
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            // Add separator blank line
            asbOutput.AppendLine("");

            // Add report title
            asbOutput.AppendLine((ReadingHelper.sLiveThermoHygrometerReportTitle ?? "") + "");

            // Add separator blank line
            asbOutput.AppendLine("");

            // Humidity comes first, then the three temperatures, matching the PDF order.
            asbOutput.AppendLine(ReadingHelper.sHumidityTitle + "," + ReadingHelper.GetHumidityReadingCurrentUnits(reading));
            // The dry bulb line uses the same general temperature getter as the PDF, so the two
            // outputs always show the same value.
            asbOutput.AppendLine(ReadingHelper.sDryBulbTemperatureTitle + "," + ReadingHelper.GetTemperatureReadingCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sWetBulbTemperatureTitle + "," + ReadingHelper.GetWetBulbTemperatureReadingCurrentUnits(reading));
            // Dew point is the last data line, followed by the block's trailing blank line.
            asbOutput.AppendLine(ReadingHelper.sDewPointTemperatureTitle + "," + ReadingHelper.GetDewPointTemperatureReadingCurrentUnits(reading));

            // Add separator blank line
            asbOutput.AppendLine("");
        }
    }
}
