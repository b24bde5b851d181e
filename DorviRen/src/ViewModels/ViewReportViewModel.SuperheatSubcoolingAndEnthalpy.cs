/*
 * Turns the reading loaded into this view model into reports for two kinds of reading: superheat
 * and subcooling, and cool and heat enthalpy. The superheat report comes out in four forms: an
 * HTML fragment, plain text laid out on 32 columns for a BLE printer, CSV lines appended to a
 * caller's StringBuilder, and a PDF page drawn with PdfSharp. The enthalpy report has only the
 * HTML and printer forms. Every method only reads the view model's string fields for titles and
 * values, so each report reflects whatever those fields hold when it is called. The printer
 * methods are the only ones that write shared state: they raise bFormatTempForPrinter while the
 * text is built and lower it before returning. All forms of a report lay out the same sections in
 * the same order.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using DorviRen.Models;
using DorviRen.Helpers;
using DorviRen.Interfaces;
using System.Text;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        #region Get Report Methods

        /// <summary>
        /// Builds the superheat and subcooling report as one HTML fragment by string concatenation.
        /// It has a centered heading, the identifying rows and the refrigerant, then a suction line
        /// block, a liquid line block and a location footer. Each field is inserted exactly as the
        /// view model holds it, with no formatting here.
        /// </summary>
        public string GetSuperheatAndSubcoolingReadingReportInHtml()
        {
            string sReport = "";
            // The outer div is set to full width so that the float:right values reach the right
            // edge of the container.
            sReport = "<div style=\"width: 100%\">\n<h2><center>" + sSuperheatAndSubcoolingReportTitle + "</center></h2>\n<hr>\n";
            // The job row appears only when sJobID is not the empty string. A null job ID also
            // passes this test and yields a row with a blank value, because concatenating null
            // adds nothing.
            if (sJobID != "")
            {
                sReport += "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            // Each data row is a div with the title on the left and the value in a float:right
            // span, so both share one line at opposite edges. A probe serial number gets its own
            // smaller, centered div directly above the reading it produced. The hr rules
            // separating the groups match the dashed rules of the printer text and the drawn lines
            // of the PDF.
            sReport += "<div>" + sReferenceIDTitle+":<span style=\"float:right\">" + sReferenceID + "</span></div>\n<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n<hr>\n<div>" + sRefrigerantTypeTitle + ":<span style=\"float:right\">" + sRefrigerantType + "</span></div>\n<hr>\n<h2><center>" + sSuctionLineTitle + "</center></h2>\n<hr>\n<div>" + sSuperheatTitle + ":<span style=\"float:right\">" + sSuperheatValueCurrentUnits + "</span></div>\n<div>" + sTargetTitle + ":<span style=\"float:right\">" + sSuperheatTargetValueCurrentUnits + "</span></div>\n<hr>\n<div style=\"font-size:80%\"><center>" + sSuctionLinePressureBLESerialNumberValue + "</center></div>\n<div>" + sLowSidePressureTitle + ":<span style=\"float:right\">" + sSuctionLinePressureValueCurrentUnits + "</span></div>\n<hr>\n<div style=\"font-size:80%\"><center>" + sSuctionLineTemperatureBLESerialNumberValue + "</center></div>\n<div>" + sLowSideTemperatureTitle + ":<span style=\"float:right\">" + sSuctionLineTemperatureValueCurrentUnits + "</span></div>\n<hr>\n<div>" + sVaporSaturationTitle + ":<span style=\"float:right\">" + sVaporSaturationValueCurrentUnits + "</span></div>\n<hr>\n<h2><center>" + sLiquidLineTitle + "</center></h2>\n<hr>\n<div>" + sSubcoolingTitle + ":<span style=\"float:right\">" + sSubcoolingValueCurrentUnits + "</span></div>\n<div>" + sTargetTitle + ":<span style=\"float:right\">" + sSubcoolingTargetValueCurrentUnits + "</span></div>\n<hr>\n<div style=\"font-size:80%\"><center>" + sLiquidLinePressureBLESerialNumberValue + "</center></div>\n<div>" + sHighSidePressureTitle + ":<span style=\"float:right\">" + sLiquidLinePressureValueCurrentUnits + "</span></div>\n<hr>\n<div style=\"font-size:80%\"><center>" + sLiquidLineTemperatureBLESerialNumberValue + "</center></div>\n<div>" + sHighSideTemperatureTitle + ":<span style=\"float:right\">" + sLiquidLineTemperatureValueCurrentUnits + "</span></div>\n<hr>\n<div>" + sLiquidSaturationTitle + ":<span style=\"float:right\">" + sLiquidSaturationValueCurrentUnits + "</span></div>\n<hr>\n";
            // GPS location and accuracy are always written, so an empty value still leaves an
            // empty centered div. The PDF instead skips an empty location.
            sReport += "<div><center>" + sGPSLocation + "</center></div>\n<div><center>" + sGPSAccuracy + "</center></div>\n";
            // The app location line is built here from its title and sAppLocation, whereas the
            // printer text uses the prebuilt sReportProducedWithAppLocation.
            sReport += "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n";
            sReport += "<hr>\n";
            // Only the fragment is returned; no html or body element is added here.
            return sReport;
        }

        /// <summary>
        /// Builds the same report as plain text for the BLE printer, with one field or rule per
        /// line. Width 32 is used for every centered line and matches the 32 dashes of each rule,
        /// so layout changes should keep the two in step.
        /// </summary>
        public string GetSuperheatAndSubcoolingReadingReportForBLEPrinter()
        {
            // Set before any field below is read and cleared at the end. Whatever reads this
            // shared flag while the text is assembled therefore sees printer mode, and later
            // calls, such as the HTML build, do not.
            bFormatTempForPrinter = true;

            // Only titles, serial numbers and footer lines are centered to 32 columns. Title and
            // value rows are written as they are, and nothing here pads, wraps or truncates them.
            string sReport = ReturnCenteredString(32, sSuperheatAndSubcoolingReportTitle) + "\n";
            sReport += "--------------------------------" + "\n";
            // This follows the same rule as the HTML: an empty job ID drops the row, while a null
            // one prints the title with nothing after it.
            if (sJobID != "")
            {
                sReport += sJobIDTitle + ": " + sJobID + "\n";
            }
            sReport += sReferenceIDTitle+": " + sReferenceID + "\n";
            // The date value goes on its own line under its title rather than after it, so it has
            // the whole line to itself.
            sReport += sDateTimeTakenTitle + ":" + "\n" + sDateTimeReadingTaken + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += sRefrigerantTypeTitle + ": " + sRefrigerantType + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += ReturnCenteredString(32, sSuctionLineTitle) + "\n";
            sReport += "--------------------------------" + "\n";
            // The suction line readings come first: superheat and its target, then each probe's
            // serial and reading, then vapor saturation.
            sReport += sSuperheatTitle + ": " + sSuperheatValueCurrentUnits + "\n";
            sReport += sTargetTitle + ": " + sSuperheatTargetValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            // The probe serial number is centered on its own line just above the reading it
            // belongs to, as in the other formats.
            sReport += ReturnCenteredString(32, sSuctionLinePressureBLESerialNumberValue) + "\n";
            sReport += sLowSidePressureTitle + ": " + sSuctionLinePressureValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += ReturnCenteredString(32, sSuctionLineTemperatureBLESerialNumberValue) + "\n";
            sReport += sLowSideTemperatureTitle + ": " + sSuctionLineTemperatureValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += sVaporSaturationTitle + ": " + sVaporSaturationValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            // The liquid line block mirrors the suction block, with subcooling, high side pressure
            // and temperature, and liquid saturation.
            sReport += ReturnCenteredString(32, sLiquidLineTitle) + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += sSubcoolingTitle + ": " + sSubcoolingValueCurrentUnits + "\n";
            sReport += sTargetTitle + ": " + sSubcoolingTargetValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += ReturnCenteredString(32, sLiquidLinePressureBLESerialNumberValue) + "\n";
            sReport += sHighSidePressureTitle + ": " + sLiquidLinePressureValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += ReturnCenteredString(32, sLiquidLineTemperatureBLESerialNumberValue) + "\n";
            sReport += sHighSideTemperatureTitle + ": " + sLiquidLineTemperatureValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += sLiquidSaturationTitle + ": " + sLiquidSaturationValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            // The printer reads sGPSLocationForPrinter here, not the sGPSLocation used by the
            // HTML, CSV and PDF.
            sReport += ReturnCenteredString(32, sGPSLocationForPrinter) + "\n";
            sReport += ReturnCenteredString(32, sGPSAccuracy) + "\n";
            // Unlike the HTML and CSV, the app location line is a single prebuilt string rather
            // than a title joined with sAppLocation.
            sReport += ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n";
            sReport += "--------------------------------" + "\n";
            // Three blank lines follow the closing rule, leaving empty lines after the last rule
            // of the text.
            sReport += "\n\n\n";

            // Lowered only after the last field has been read, just before the text is returned.
            bFormatTempForPrinter = false;
            return sReport;
        }
        /// <summary>
        /// Appends the report to the caller's StringBuilder without clearing it, so text the caller
        /// already wrote stays in front and more can follow. A row with a title and a value becomes
        /// two comma-separated cells. Headings, serial numbers and GPS lines become one-cell rows,
        /// and empty lines take the place of the rules used in the other formats.
        /// </summary>
        public void CreateSuperheatAndSubcoolingReadingReportCSV(StringBuilder asbOutput)
        {
            // Joining with an empty string makes the argument a string even when the field is
            // null, so that case simply writes an empty cell.
            asbOutput.AppendLine("" + sSuperheatAndSubcoolingReportTitle);
            asbOutput.AppendLine("");
            // As in the other formats, only a non-empty job ID gets a row; a null one still writes
            // the title with an empty second cell.
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            // Title and value are joined with a bare comma and are not quoted. A title or value
            // that itself contains a comma therefore adds a column when the file is read.
            asbOutput.AppendLine(sReferenceIDTitle+"," + sReferenceID);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sRefrigerantTypeTitle + "," + sRefrigerantType);
            asbOutput.AppendLine("");
            asbOutput.AppendLine("" + sSuctionLineTitle);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sSuperheatTitle + "," + sSuperheatValueCurrentUnits);
            asbOutput.AppendLine(sTargetTitle + "," + sSuperheatTargetValueCurrentUnits);
            asbOutput.AppendLine("");
            // The serial number row has one cell and comes just before the pressure row it labels.
            asbOutput.AppendLine("" + sSuctionLinePressureBLESerialNumberValue);
            asbOutput.AppendLine(sLowSidePressureTitle + "," + sSuctionLinePressureValueCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine("" + sSuctionLineTemperatureBLESerialNumberValue);
            asbOutput.AppendLine(sLowSideTemperatureTitle + "," + sSuctionLineTemperatureValueCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sVaporSaturationTitle + "," + sVaporSaturationValueCurrentUnits);
            asbOutput.AppendLine("");
            // The liquid line heading is a one-cell row set between empty lines, the same as the
            // suction line heading.
            asbOutput.AppendLine("" + sLiquidLineTitle);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sSubcoolingTitle + "," + sSubcoolingValueCurrentUnits);
            asbOutput.AppendLine(sTargetTitle + "," + sSubcoolingTargetValueCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine("" + sLiquidLinePressureBLESerialNumberValue);
            asbOutput.AppendLine(sHighSidePressureTitle + "," + sLiquidLinePressureValueCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine("" + sLiquidLineTemperatureBLESerialNumberValue);
            asbOutput.AppendLine(sHighSideTemperatureTitle + "," + sLiquidLineTemperatureValueCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sLiquidSaturationTitle + "," + sLiquidSaturationValueCurrentUnits);
            asbOutput.AppendLine("");
            // GPS location and accuracy are written even when empty, giving blank lines; the app
            // location row that follows has two cells.
            asbOutput.AppendLine("" + sGPSLocation);
            asbOutput.AppendLine("" + sGPSAccuracy);
            asbOutput.AppendLine("" + sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }
        /// <summary>
        /// Draws the superheat and subcooling report top to bottom onto the given page through gfx,
        /// keeping everything on that one page. fLinesDrawn is the running y position: each element
        /// is drawn at it, and it then grows by that element's height. Fixed gaps of 5 or 15 units
        /// sit around the horizontal rules. Title-and-value rows draw two strings into the same
        /// rectangle, one aligned CenterLeft and one CenterRight, so they sit at the left and right
        /// margins on one line.
        /// </summary>
        public void CreateSuperheatAndSubcoolingReadingReportPDF(ref PdfSharp.Drawing.XGraphics gfx, PdfSharp.Pdf.PdfPage page)
        {
            // The font family comes from the platform's ISystemHelper, resolved through the
            // Xamarin.Forms DependencyService, so the PDF uses that platform's default system
            // font.
            string sFontName = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            // Rows use size 20, the report title 30 and the section headings 25, all in the same
            // family.
            PdfSharp.Drawing.XFont fontPlain = new PdfSharp.Drawing.XFont(sFontName, 20, PdfSharp.Drawing.XFontStyleEx.Regular);
            PdfSharp.Drawing.XFont fontBold = new PdfSharp.Drawing.XFont(sFontName, 20, PdfSharp.Drawing.XFontStyleEx.Bold);
            PdfSharp.Drawing.XFont fontItalic = new PdfSharp.Drawing.XFont(sFontName, 20, PdfSharp.Drawing.XFontStyleEx.Italic);
            PdfSharp.Drawing.XFont fontTitle = new PdfSharp.Drawing.XFont(sFontName, 30, PdfSharp.Drawing.XFontStyleEx.Bold);
            PdfSharp.Drawing.XFont fontTitle2 = new PdfSharp.Drawing.XFont(sFontName, 25, PdfSharp.Drawing.XFontStyleEx.Bold);

            // The running y coordinate measured from the top of the page; it only grows as
            // elements are placed.
            double fLinesDrawn = 0;
            double centerX = page.Width / 100;
            // The text column spans 10% to 90% of the page width. For a page 612 wide, leftXAxis
            // is 61.2, rightXAxis is 550.8 and width is 489.6, and every string and rule uses
            // these bounds.
            double leftXAxis = (page.Width / 100) * 10;
            double rightXAxis = page.Width - ((page.Width / 100) * 10);
            double width = rightXAxis - leftXAxis;
            // Set from the font of each element just before it is drawn, and used both as the
            // rectangle height and as the step down afterwards.
            double height = 0;

            //  Move down 15
            fLinesDrawn += 15;
            

            // The first element starts at y 15. With a title font height of H, the title fills 15
            // to 15+H and the first rule lands at 15+H+15.
            height = fontTitle.Height;
            // Center alignment in the full-width rectangle centers the title between the margins
            // and vertically within its line height.
            gfx.DrawString("" + sSuperheatAndSubcoolingReportTitle, fontTitle, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.Center);
            // Every drawn element is followed by this same step, which keeps the rows from
            // overlapping.
            fLinesDrawn += height;

            //  Move down 15
            fLinesDrawn += 15;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            // The job ID follows the same rule as in the other formats. When the row is skipped,
            // everything below moves up by one row height.
            if (sJobID != "")
            {
                height = fontPlain.Height;
                // Title and value share one rectangle, and CenterLeft and CenterRight place them
                // at opposite margins of the column.
                gfx.DrawString(sJobIDTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
                gfx.DrawString("" + sJobID, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
                // Advancing only after both strings are drawn keeps them on the same line and puts
                // the next row directly beneath.
                fLinesDrawn += height;

            }

            // The reference ID and date rows are always drawn, even when their values are empty.
            height = fontPlain.Height;
            gfx.DrawString(sReferenceIDTitle+":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sReferenceID, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            height = fontPlain.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sDateTimeReadingTaken, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            height = fontPlain.Height;
            gfx.DrawString(sRefrigerantTypeTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sRefrigerantType, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 15
            fLinesDrawn += 15;

            // Section headings use the bold size-25 font and get 15 units of space above and
            // below, wider than the 5-unit gaps around ordinary rows.
            height = fontTitle2.Height;
            gfx.DrawString("" + sSuctionLineTitle, fontTitle2, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.Center);
            fLinesDrawn += height;

            //  Move down 15
            fLinesDrawn += 15;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            height = fontPlain.Height;
            gfx.DrawString(sSuperheatTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sSuperheatValueCurrentUnits, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            height = fontPlain.Height;
            gfx.DrawString(sTargetTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sSuperheatTargetValueCurrentUnits, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            height = fontPlain.Height;
            // The probe serial number is centered on a line of its own, directly above the
            // pressure row it belongs to.
            gfx.DrawString("" + sSuctionLinePressureBLESerialNumberValue, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.Center);
            fLinesDrawn += height;

            height = fontPlain.Height;
            gfx.DrawString(sLowSidePressureTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sSuctionLinePressureValueCurrentUnits, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            height = fontPlain.Height;
            gfx.DrawString("" + sSuctionLineTemperatureBLESerialNumberValue, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.Center);
            fLinesDrawn += height;

            height = fontPlain.Height;
            gfx.DrawString(sLowSideTemperatureTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sSuctionLineTemperatureValueCurrentUnits, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            height = fontPlain.Height;
            gfx.DrawString(sVaporSaturationTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sVaporSaturationValueCurrentUnits, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 15
            fLinesDrawn += 15;

            // The second section heading, spaced the same way as the suction line heading.
            height = fontTitle2.Height;
            gfx.DrawString("" + sLiquidLineTitle, fontTitle2, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.Center);
            fLinesDrawn += height;

            //  Move down 15
            fLinesDrawn += 15;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            height = fontPlain.Height;
            gfx.DrawString(sSubcoolingTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sSubcoolingValueCurrentUnits, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            height = fontPlain.Height;
            gfx.DrawString(sTargetTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sSubcoolingTargetValueCurrentUnits, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            height = fontPlain.Height;
            gfx.DrawString("" + sLiquidLinePressureBLESerialNumberValue, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.Center);
            fLinesDrawn += height;

            height = fontPlain.Height;
            gfx.DrawString(sHighSidePressureTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sLiquidLinePressureValueCurrentUnits, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            height = fontPlain.Height;
            gfx.DrawString("" + sLiquidLineTemperatureBLESerialNumberValue, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.Center);
            fLinesDrawn += height;

            height = fontPlain.Height;
            gfx.DrawString(sHighSideTemperatureTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sLiquidLineTemperatureValueCurrentUnits, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            height = fontPlain.Height;
            gfx.DrawString(sLiquidSaturationTitle + ":", fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterLeft);
            gfx.DrawString("" + sLiquidSaturationValueCurrentUnits, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.CenterRight);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;

            // An empty GPS location is skipped and takes no vertical space, unlike in the HTML and
            // CSV output. A null location is not equal to "", so it still draws an empty line.
            if (sGPSLocation != "")
            {
                height = fontPlain.Height;
                gfx.DrawString("" + sGPSLocation, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.Center);
                fLinesDrawn += height;
            }

            // Accuracy is drawn whether or not the location line was.
            height = fontPlain.Height;
            gfx.DrawString("" + sGPSAccuracy, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.Center);
            fLinesDrawn += height;

            height = fontPlain.Height;
            // The app location line is built from its title and sAppLocation, as in the HTML.
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle+": " + sAppLocation, fontPlain, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XRect(leftXAxis, fLinesDrawn, width, height), PdfSharp.Drawing.XStringFormats.Center);
            fLinesDrawn += height;

            //  Move down 5
            fLinesDrawn += 5;

            //  Draw line
            gfx.DrawLine(PdfSharp.Drawing.XPens.Black, new PdfSharp.Drawing.XPoint(leftXAxis, fLinesDrawn), new PdfSharp.Drawing.XPoint(rightXAxis, fLinesDrawn));

            //  Move down 5
            fLinesDrawn += 5;
        }
        /// <summary>
        /// Builds the cool and heat enthalpy report as an HTML fragment in the same style as the
        /// superheat one. It has a heading, the identifying rows and the energy, then return air
        /// and supply air blocks, and the same location footer.
        /// </summary>
        public string GetCoolAndHeatEnthalpyReadingReportInHtml()
        {
            string sReport = "";
            sReport = "<div style=\"width: 100%\">\n<h2><center>" + sCoolAndHeatEnthalpyReportTitle + "</center></h2>\n<hr>\n";
            // Job ID handling is the same as in the other reports: the row is left out only when
            // the value is exactly empty.
            if (sJobID != "")
            {
                sReport += "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            // The energy comes first, as on the screen. Return air comes before supply air. Each
            // block shows enthalpy first, then the instrument serial number, relative humidity and
            // dry bulb, then wet bulb and dew point.
            sReport += "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n<hr>\n<div>" + sEnergyTitle + ":<span style=\"float:right\">" + sEnergyValueCurrentUnits + "</span></div>\n<hr>\n<h2><center>"+sReturnAirTitle+"</center></h2>\n<hr>\n<div>"+sEnthalpyTitle+":<span style=\"float:right\">" + sReturnAirEnthalpyValueCurrentUnits + "</span></div>\n<hr>\n<div style=\"font-size:80%\"><center>" + sReturnAirBLESerialNumberValue + "</center></div>\n<div>"+sRelativeHumidityTitle+":<span style=\"float:right\">" + sReturnAirRelativeHumidityValueCurrentUnits + "</span></div>\n<div>"+sDryBulbTemperatureTitle+":<span style=\"float:right\">" + sReturnAirDryBulbTemperatureValueCurrentUnits + "</span></div>\n<hr>\n<div>"+sWetBulbTemperatureTitle+":<span style=\"float:right\">" + sReturnAirWetBulbTemperatureValueCurrentUnits + "</span></div>\n<div>"+sDewPointTemperatureTitle+":<span style=\"float:right\">" + sReturnAirDewPointTemperatureValueCurrentUnits + "</span></div>\n<hr>\n<h2><center>"+sSupplyAirTitle +"</center></h2>\n<hr>\n<div>"+sEnthalpyTitle+":<span style=\"float:right\">" + sSupplyAirEnthalpyValueCurrentUnits + "</span></div>\n<hr>\n<div style=\"font-size:80%\"><center>" + sSupplyAirBLESerialNumberValue + "</center></div>\n<div>"+sRelativeHumidityTitle+":<span style=\"float:right\">" + sSupplyAirRelativeHumidityValueCurrentUnits + "</span></div>\n<div>"+sDryBulbTemperatureTitle+":<span style=\"float:right\">" + sSupplyAirDryBulbTemperatureValueCurrentUnits + "</span></div>\n<hr>\n<div>"+sWetBulbTemperatureTitle+":<span style=\"float:right\">" + sSupplyAirWetBulbTemperatureValueCurrentUnits + "</span></div>\n<div>"+sDewPointTemperatureTitle+":<span style=\"float:right\">" + sSupplyAirDewPointTemperatureValueCurrentUnits + "</span></div>\n<hr>\n";
            
            // The footer matches the superheat HTML, so an empty GPS location still leaves an
            // empty centered div.
            sReport += "<div><center>" + sGPSLocation + "</center></div>\n<div><center>" + sGPSAccuracy + "</center></div>\n";
            sReport += "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n";
            sReport += "<hr>\n";
            
            return sReport;
        }

        /// <summary>
        /// Printer text for the enthalpy report, using the same 32-column centering and dashed
        /// rules and the same section order as its HTML form.
        /// </summary>
        public string GetCoolAndHeatEnthalpyReadingReportForBLEPrinter()
        {
            // The printer-mode flag is handled as in the superheat printer text: on for the whole
            // build and off before returning.
            bFormatTempForPrinter = true;

            string sReport = ReturnCenteredString(32, sCoolAndHeatEnthalpyReportTitle) + "\n";
            sReport += "--------------------------------" + "\n";
            if (sJobID != "")
            {
                sReport += sJobIDTitle + ": " + sJobID + "\n";
            }
            sReport += sReferenceIDTitle + ": " + sReferenceID + "\n";
            // The date again goes on its own line below its title.
            sReport += sDateTimeTakenTitle + ":" + "\n" + sDateTimeReadingTaken + "\n";
            sReport += "--------------------------------" + "\n";
            // The energy is printed once, before either air block, as in the HTML.
            sReport += sEnergyTitle + ": " + sEnergyValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            // Return air is listed before supply air, matching the HTML order.
            sReport += ReturnCenteredString(32, sReturnAirTitle) + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += sEnthalpyTitle + ": " + sReturnAirEnthalpyValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            // Each air block's single probe serial number is centered above both its relative
            // humidity row and its dry bulb row.
            sReport += ReturnCenteredString(32, sReturnAirBLESerialNumberValue) + "\n";
            sReport += sRelativeHumidityTitle + ": " + sReturnAirRelativeHumidityValueCurrentUnits + "\n";
            sReport += sDryBulbTemperatureTitle + ": " + sReturnAirDryBulbTemperatureValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += sWetBulbTemperatureTitle + ": " + sReturnAirWetBulbTemperatureValueCurrentUnits + "\n";
            sReport += sDewPointTemperatureTitle + ": " + sReturnAirDewPointTemperatureValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += ReturnCenteredString(32, sSupplyAirTitle) + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += sEnthalpyTitle + ": " + sSupplyAirEnthalpyValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += ReturnCenteredString(32, sSupplyAirBLESerialNumberValue) + "\n";
            sReport += sRelativeHumidityTitle + ": " + sSupplyAirRelativeHumidityValueCurrentUnits + "\n";
            sReport += sDryBulbTemperatureTitle + ": " + sSupplyAirDryBulbTemperatureValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            sReport += sWetBulbTemperatureTitle + ": " + sSupplyAirWetBulbTemperatureValueCurrentUnits + "\n";
            sReport += sDewPointTemperatureTitle + ": " + sSupplyAirDewPointTemperatureValueCurrentUnits + "\n";
            sReport += "--------------------------------" + "\n";
            // The footer matches the superheat printer text, including the printer-specific GPS
            // field and the prebuilt app location line.
            sReport += ReturnCenteredString(32, sGPSLocationForPrinter) + "\n";
            sReport += ReturnCenteredString(32, sGPSAccuracy) + "\n";
            sReport += ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n";
            sReport += "--------------------------------" + "\n";
            // Three blank lines follow the closing rule, as in the superheat printer text.
            sReport += "\n\n\n";

            // Cleared only after the last field has been read, just before returning.
            bFormatTempForPrinter = false;

            return sReport;
        }
        #endregion Get Report Methods
    }
}
