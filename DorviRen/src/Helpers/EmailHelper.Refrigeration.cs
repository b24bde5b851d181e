/*
 * Renders two kinds of reading report, superheat/subcooling and cool/heat enthalpy, each in two
 * forms: rows drawn onto a PdfSharp page, and comma-separated lines appended to a StringBuilder.
 * Every value and serial number comes from ReadingHelper getters given the same ReadingModel, and
 * every label from ReadingHelper's static title strings, so the PDF and CSV forms of a report list
 * the same sections in the same order. The PDF methods share one vertical cursor: the caller
 * passes the Y where drawing starts and gets back the Y just below the last divider. This lets the
 * caller place further content after a report on the same graphics object.
 */
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Xamarin.Forms;

using DorviRen.Interfaces;
using DorviRen.Helpers;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {
        /// <summary>
        /// Draws the superheat/subcooling report top-down from adCurrentYCursorPosition and returns
        /// the Y below the final divider. The Y grows by the font height for each row and by 10 for
        /// each divider, so the total advance is 16 small-font rows, 2 title rows and 11 dividers.
        /// For example, with small height hs and title height ht, a start of 100 returns 100 +
        /// 16·hs + 2·ht + 110. gfx is passed by ref but never reassigned here, so the caller keeps
        /// the same graphics object.
        /// </summary>
        public static double AddSuperheatAndSubcoolingReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            // The font family comes from the platform through DependencyService, so an
            // ISystemHelper implementation must be registered before this runs. Both fonts below
            // use this family.
            string fontFamilyName = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            // Label and value rows use 12-point text. The enthalpy report uses 14 instead, so its
            // rows are taller.
            XFont smallFont = new XFont(fontFamilyName, 12);
            XFont titleFont = new XFont(fontFamilyName, 18, XFontStyle.Bold);

            // Working copy of the starting Y. Each section adds to it, and it is the value
            // returned.
            double currentYCursorPosition = adCurrentYCursorPosition;
            double pointCenter = page.Width / 100;
            // The content column is inset by 10% of the page width on each side. For a
            // 612-point-wide page, left is 61.2, right is 612 − 61.2 = 550.8, and contentWidth
            // below is 489.6.
            double leftXCoordinate = page.Width / 100 * 10;
            double rightXCoordinate = page.Width - page.Width / 100 * 10;
            double contentWidth = rightXCoordinate - leftXCoordinate;
            // Reassigned before every row to the height of the font that row uses. The row's
            // rectangle and the cursor advance both take this value, so rows stack without gaps or
            // overlap.
            double textContentHeight = 0;

            // Add reading date
            textContentHeight = smallFont.Height;
            // Each label/value row is two DrawString calls into the same full-width rectangle. The
            // label is aligned CenterLeft and the value CenterRight, which puts them at opposite
            // margins on one line, both vertically centred in the row.
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            // The ?? "" means a null from the getter draws nothing rather than passing null to
            // DrawString. Labels need no guard because concatenating null with ":" yields ":" in
            // C#.
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            // The cursor moves down only after both halves of the row are drawn, since both must
            // share the same Y.
            currentYCursorPosition += textContentHeight;

            // Add refrigerant type
            textContentHeight = smallFont.Height;
            gfx.DrawString(ReadingHelper.sRefrigerantTypeTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetRefrigerantType(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            // Each divider spends 5 units of space above and 5 below a full-width line, so it
            // advances the cursor by 10 in total. The line sits exactly at the middle of that gap.
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add suction line title
            textContentHeight = titleFont.Height;
            // Section titles use the 18-point bold font, centred across the content width. The
            // cursor then advances by the title font's height rather than the small font's.
            gfx.DrawString(ReadingHelper.sSuctionLineTitle ?? "", titleFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.Center);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add superheat header
            textContentHeight = smallFont.Height;
            gfx.DrawString(ReadingHelper.sSuperheatTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            // Superheat value in whatever units the getter reports as current. The CSV writer
            // calls the same getter, so both outputs show identical text.
            gfx.DrawString(ReadingHelper.GetSuperheatValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Add target header
            textContentHeight = smallFont.Height;
            // sTargetTitle is reused for both the superheat target and the subcooling target rows.
            // Only the value getter differs between the two.
            gfx.DrawString(ReadingHelper.sTargetTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetSuperheatTargetValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add suction line pressure title
            textContentHeight = smallFont.Height;
            // The sensor serial number row has no label, only the getter's text centred on its own
            // line. It heads the pressure row that follows.
            gfx.DrawString(ReadingHelper.GetSuctionLinePressureBLESerialNumberValue(reading) ?? "", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.Center);
            currentYCursorPosition += textContentHeight;

            // Add suction line pressure header
            textContentHeight = smallFont.Height;
            // Low-side pressure label paired with the suction line pressure value, so "low side"
            // and "suction line" name the same reading here.
            gfx.DrawString(ReadingHelper.sLowSidePressureTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetSuctionLinePressureValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add suction line temperature title
            textContentHeight = smallFont.Height;
            // Serial number row for the suction temperature sensor, drawn the same way as the
            // pressure serial row above.
            gfx.DrawString(ReadingHelper.GetSuctionLineTemperatureBLESerialNumberValue(reading) ?? "", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.Center);
            currentYCursorPosition += textContentHeight;

            // Add suction line temperature header
            textContentHeight = smallFont.Height;
            // Low-side temperature label paired with the suction line temperature value.
            gfx.DrawString(ReadingHelper.sLowSideTemperatureTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetSuctionLineTemperatureValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add evap temperature header
            textContentHeight = smallFont.Height;
            // Vapor saturation closes the suction line section, followed by a divider before the
            // liquid line title.
            gfx.DrawString(ReadingHelper.sVaporSaturationTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetVaporSaturationValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add liquid line title
            textContentHeight = titleFont.Height;
            // The liquid line section mirrors the suction line layout: title, subcooling and
            // target, then the pressure and temperature groups with their serial numbers, then
            // saturation.
            gfx.DrawString(ReadingHelper.sLiquidLineTitle ?? "", titleFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.Center);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add subcooling header
            textContentHeight = smallFont.Height;
            // Subcooling value for the liquid line, drawn as a label/value row in the same way as
            // superheat above.
            gfx.DrawString(ReadingHelper.sSubcoolingTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetSubcoolingValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Add target header
            textContentHeight = smallFont.Height;
            // Same target label as in the suction section. This value comes from the subcooling
            // target getter.
            gfx.DrawString(ReadingHelper.sTargetTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetSubcoolingTargetValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add liquid line pressure title
            textContentHeight = smallFont.Height;
            // Serial number row for the liquid line pressure sensor, centred and unlabelled.
            gfx.DrawString(ReadingHelper.GetLiquidLinePressureBLESerialNumberValue(reading) ?? "", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.Center);
            currentYCursorPosition += textContentHeight;

            // Add liquid line pressure header
            textContentHeight = smallFont.Height;
            // High-side pressure label paired with the liquid line pressure value.
            gfx.DrawString(ReadingHelper.sHighSidePressureTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLiquidLinePressureValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add liquid line temperature title
            textContentHeight = smallFont.Height;
            // Serial number row for the liquid line temperature sensor.
            gfx.DrawString(ReadingHelper.GetLiquidLineTemperatureBLESerialNumberValue(reading) ?? "", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.Center);
            currentYCursorPosition += textContentHeight;

            // Add liquid line temperature header
            textContentHeight = smallFont.Height;
            // High-side temperature label paired with the liquid line temperature value.
            gfx.DrawString(ReadingHelper.sHighSideTemperatureTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLiquidLineTemperatureValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add condensing temperature header
            textContentHeight = smallFont.Height;
            // Liquid saturation row, the last data row of the report.
            gfx.DrawString(ReadingHelper.sLiquidSaturationTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetLiquidSaturationValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            // A trailing divider also ends the report, so the returned Y already includes 10 units
            // of space below the last row.
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Returns the Y just below the last divider. A caller that draws more content should
            // start from this value to avoid overlapping the report.
            return currentYCursorPosition;
        }

        /// <summary>
        /// Appends the superheat/subcooling report to asbOutput as "label,value" lines, in the same
        /// order as the PDF version. Each empty AppendLine stands where the PDF draws a divider, so
        /// the blank lines mark the section breaks. Nothing is cleared first, so the text lands
        /// after whatever the builder already holds.
        /// </summary>
        public static void AddSuperheatAndSubcoolingReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            // Label and value are joined with a single comma. A null value concatenates as empty,
            // giving a line such as "label,".
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            asbOutput.AppendLine(ReadingHelper.sRefrigerantTypeTitle + "," + ReadingHelper.GetRefrigerantType(reading));
            // Blank line separating the header rows from the suction line section, matching the
            // first divider in the PDF.
            asbOutput.AppendLine("");
            // The section title is written alone on its line, with no comma or value. ?? "" turns
            // a null title into an empty line.
            asbOutput.AppendLine(ReadingHelper.sSuctionLineTitle ?? "");
            asbOutput.AppendLine("");
            // Superheat and its target follow as two adjacent lines, as they are adjacent rows in
            // the PDF.
            asbOutput.AppendLine(ReadingHelper.sSuperheatTitle + "," + ReadingHelper.GetSuperheatValueCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sTargetTitle + "," + ReadingHelper.GetSuperheatTargetValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            // The serial number sits alone on the line above its pressure reading, mirroring the
            // centred serial row in the PDF.
            asbOutput.AppendLine(ReadingHelper.GetSuctionLinePressureBLESerialNumberValue(reading) ?? "");
            asbOutput.AppendLine(ReadingHelper.sLowSidePressureTitle + "," + ReadingHelper.GetSuctionLinePressureValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            // Serial number line for the suction temperature sensor, followed by its low-side
            // temperature line.
            asbOutput.AppendLine(ReadingHelper.GetSuctionLineTemperatureBLESerialNumberValue(reading) ?? "");
            asbOutput.AppendLine(ReadingHelper.sLowSideTemperatureTitle + "," + ReadingHelper.GetSuctionLineTemperatureValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            // Vapor saturation ends the suction section. The blank line and title that follow open
            // the liquid line section.
            asbOutput.AppendLine(ReadingHelper.sVaporSaturationTitle + "," + ReadingHelper.GetVaporSaturationValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sLiquidLineTitle ?? "");
            asbOutput.AppendLine("");
            // Subcooling and its target, reusing the same target label as the superheat target
            // line above.
            asbOutput.AppendLine(ReadingHelper.sSubcoolingTitle + "," + ReadingHelper.GetSubcoolingValueCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sTargetTitle + "," + ReadingHelper.GetSubcoolingTargetValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            // Liquid line pressure serial number, then the high-side pressure reading.
            asbOutput.AppendLine(ReadingHelper.GetLiquidLinePressureBLESerialNumberValue(reading) ?? "");
            asbOutput.AppendLine(ReadingHelper.sHighSidePressureTitle + "," + ReadingHelper.GetLiquidLinePressureValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            // Liquid line temperature serial number, then the high-side temperature reading.
            asbOutput.AppendLine(ReadingHelper.GetLiquidLineTemperatureBLESerialNumberValue(reading) ?? "");
            asbOutput.AppendLine(ReadingHelper.sHighSideTemperatureTitle + "," + ReadingHelper.GetLiquidLineTemperatureValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sLiquidSaturationTitle + "," + ReadingHelper.GetLiquidSaturationValueCurrentUnits(reading));
            // The report ends with a blank line, as the PDF ends with a divider, so content
            // appended next starts after an empty line.
            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the enthalpy report for return air and supply air from adCurrentYCursorPosition
        /// and returns the Y below the final divider. It uses the same column, row and divider
        /// layout as the superheat report: 14 small-font rows, 2 title rows and 10 dividers. So a
        /// start of 100 returns 100 + 14·hs + 2·ht + 100. Each air section lists enthalpy, then a
        /// serial number, then two pairs of humidity and temperature rows.
        /// </summary>
        public static double AddCoolAndHeatEnthalpyReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            string fontFamilyName = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            // 14-point body text. Every small row here is taller than in the superheat report, and
            // it moves the cursor further down.
            XFont smallFont = new XFont(fontFamilyName, 14);
            XFont titleFont = new XFont(fontFamilyName, 18, XFontStyle.Bold);

            double currentYCursorPosition = adCurrentYCursorPosition;
            double pointCenter = page.Width / 100;
            // The same 10% side margins as the superheat report. On a 612-point-wide page the
            // column runs from 61.2 to 550.8.
            double leftXCoordinate = page.Width / 100 * 10;
            double rightXCoordinate = page.Width - page.Width / 100 * 10;
            double contentWidth = rightXCoordinate - leftXCoordinate;
            double textContentHeight = 0;

            // Add reading date
            textContentHeight = smallFont.Height;
            // The date row heads the report. Unlike the CSV form, this PDF has no refrigerant type
            // row.
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            // Divider between the date and the energy row. Each divider adds 10 to the cursor.
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add energy
            textContentHeight = smallFont.Height;
            // Energy label built from ReadingHelper.sEnergyitle plus a colon, with its value
            // right-aligned on the same line.
            gfx.DrawString(ReadingHelper.sEnergyitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetEnergyValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add return title
            textContentHeight = titleFont.Height;
            // Return air section title in the bold 18-point font, centred. The cursor advances by
            // the title font's height.
            gfx.DrawString(ReadingHelper.sReturnAirTitle ?? "", titleFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.Center);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add enthalpy header
            textContentHeight = smallFont.Height;
            // Return air enthalpy. The same sEnthalpyTitle label is reused in the supply section,
            // and only the getter differs.
            gfx.DrawString(ReadingHelper.sEnthalpyTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetReturnAirEnthalpyValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add humidity BLE title
            textContentHeight = smallFont.Height;
            // Return air sensor serial number, centred and unlabelled, above the four humidity and
            // temperature rows it heads.
            gfx.DrawString(ReadingHelper.GetReturnAirBLESerialNumberValue(reading) ?? "", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.Center);
            currentYCursorPosition += textContentHeight;

            // Add relative humidity header
            textContentHeight = smallFont.Height;
            // Relative humidity and dry bulb rows sit together with no divider between them. A
            // divider then separates them from the wet bulb and dew point pair.
            gfx.DrawString(ReadingHelper.sRelativeHumidityTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetReturnAirRelativeHumidityValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Add dry bulb temperature header
            textContentHeight = smallFont.Height;
            // Dry bulb temperature for return air, in the getter's current units.
            gfx.DrawString(ReadingHelper.sDryBulbTemperatureTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetReturnAirDryBulbTemperatureValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            // This divider splits the four return air readings into two pairs of rows.
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add wet bulb temperature header
            textContentHeight = smallFont.Height;
            // Wet bulb and dew point rows for return air, again with no divider between them.
            gfx.DrawString(ReadingHelper.sWetBulbTemperatureTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetReturnAirWetBulbTemperatureValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Add dew point temperature header
            textContentHeight = smallFont.Height;
            gfx.DrawString(ReadingHelper.sDewPointTemperatureTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetReturnAirDewPointTemperatureValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add supply title
            textContentHeight = titleFont.Height;
            // Supply air section title. Everything below repeats the return air layout row for
            // row, with supply air getters in place of return air ones.
            gfx.DrawString(ReadingHelper.sSupplyAirTitle ?? "", titleFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.Center);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add enthalpy header
            textContentHeight = smallFont.Height;
            // Supply air enthalpy under the shared enthalpy label.
            gfx.DrawString(ReadingHelper.sEnthalpyTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetSupplyAirEnthalpyValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add humidity BLE title
            textContentHeight = smallFont.Height;
            // Supply air sensor serial number row, centred like the return air one.
            gfx.DrawString(ReadingHelper.GetSupplyAirBLESerialNumberValue(reading) ?? "", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.Center);
            currentYCursorPosition += textContentHeight;

            // Add relative humidity header
            textContentHeight = smallFont.Height;
            // Relative humidity for supply air, first of the first pair of readings.
            gfx.DrawString(ReadingHelper.sRelativeHumidityTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetSupplyAirRelativeHumidityValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Add dry bulb temperature header
            textContentHeight = smallFont.Height;
            // Dry bulb temperature for supply air, closing the first pair.
            gfx.DrawString(ReadingHelper.sDryBulbTemperatureTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetSupplyAirDryBulbTemperatureValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Add wet bulb temperature header
            textContentHeight = smallFont.Height;
            // Wet bulb temperature for supply air, first of the second pair.
            gfx.DrawString(ReadingHelper.sWetBulbTemperatureTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetSupplyAirWetBulbTemperatureValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Add dew point temperature header
            textContentHeight = smallFont.Height;
            // Dew point temperature for supply air, the last data row.
            gfx.DrawString(ReadingHelper.sDewPointTemperatureTitle + ":", smallFont, XBrushes.Black,
                          new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetSupplyAirDewPointTemperatureValueCurrentUnits(reading) ?? "", smallFont, XBrushes.Black,
                           new XRect(leftXCoordinate, currentYCursorPosition, contentWidth, textContentHeight), XStringFormats.CenterRight);
            currentYCursorPosition += textContentHeight;

            // Draw divider
            currentYCursorPosition += 5;
            // The trailing divider is included in the returned Y, adding 10 after the last row.
            gfx.DrawLine(XPens.Black, new XPoint(leftXCoordinate, currentYCursorPosition), new XPoint(rightXCoordinate, currentYCursorPosition));
            currentYCursorPosition += 5;

            // Returns the cursor so the caller can continue drawing below this report.
            return currentYCursorPosition;
        }

        /// <summary>
        /// Appends the enthalpy report as CSV lines to asbOutput in the same section order as its
        /// PDF form. Blank lines stand in for the PDF dividers, and title and serial number lines
        /// carry no comma.
        /// </summary>
        public static void AddCoolAndHeatEnthalpyReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));
            // The CSV also writes the refrigerant type line, which the enthalpy PDF does not draw.
            // The two outputs therefore differ by this one row.
            asbOutput.AppendLine(ReadingHelper.sRefrigerantTypeTitle + "," + ReadingHelper.GetRefrigerantType(reading));
            asbOutput.AppendLine("");
            // Energy line, with the label from sEnergyitle and the value after a single comma.
            asbOutput.AppendLine(ReadingHelper.sEnergyitle + "," + ReadingHelper.GetEnergyValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            // Return air title alone on its line. ?? "" makes a null title an empty line.
            asbOutput.AppendLine(ReadingHelper.sReturnAirTitle ?? "");
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sEnthalpyTitle + "," + ReadingHelper.GetReturnAirEnthalpyValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            // Return air serial number line, written as an empty line when the getter returns
            // null.
            asbOutput.AppendLine(ReadingHelper.GetReturnAirBLESerialNumberValue(reading) ?? "");
            asbOutput.AppendLine(ReadingHelper.sRelativeHumidityTitle + "," + ReadingHelper.GetReturnAirRelativeHumidityValueCurrentUnits(reading));
            // Humidity and dry bulb lines are adjacent, as their PDF rows are. The blank line
            // after them matches the divider drawn there.
            asbOutput.AppendLine(ReadingHelper.sDryBulbTemperatureTitle + "," + ReadingHelper.GetReturnAirDryBulbTemperatureValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sWetBulbTemperatureTitle + "," + ReadingHelper.GetReturnAirWetBulbTemperatureValueCurrentUnits(reading));
            // Dew point line for return air. The blank line and supply title that follow start the
            // second section.
            asbOutput.AppendLine(ReadingHelper.sDewPointTemperatureTitle + "," + ReadingHelper.GetReturnAirDewPointTemperatureValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            // Supply air title. The lines below repeat the return air pattern with supply air
            // getters.
            asbOutput.AppendLine(ReadingHelper.sSupplyAirTitle ?? "");
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sEnthalpyTitle + "," + ReadingHelper.GetSupplyAirEnthalpyValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            // Supply air serial number line, placed alone above its four readings.
            asbOutput.AppendLine(ReadingHelper.GetSupplyAirBLESerialNumberValue(reading) ?? "");
            asbOutput.AppendLine(ReadingHelper.sRelativeHumidityTitle + "," + ReadingHelper.GetSupplyAirRelativeHumidityValueCurrentUnits(reading));
            asbOutput.AppendLine(ReadingHelper.sDryBulbTemperatureTitle + "," + ReadingHelper.GetSupplyAirDryBulbTemperatureValueCurrentUnits(reading));
            asbOutput.AppendLine("");
            asbOutput.AppendLine(ReadingHelper.sWetBulbTemperatureTitle + "," + ReadingHelper.GetSupplyAirWetBulbTemperatureValueCurrentUnits(reading));
            // Last reading line. The closing blank line ends the report, as the PDF's final
            // divider does.
            asbOutput.AppendLine(ReadingHelper.sDewPointTemperatureTitle + "," + ReadingHelper.GetSupplyAirDewPointTemperatureValueCurrentUnits(reading));
            asbOutput.AppendLine("");
        }
    }
}
