/*
 * Builds reading reports from string fields already set elsewhere in the view model. A
 * cool-and-heat enthalpy reading can be written as CSV rows or drawn on a PDF page. An ambient air
 * reading can be returned as an HTML fragment or as plain text for a BLE printer, or written as
 * CSV rows. No method computes a measurement: each one places titles, IDs and formatted values in
 * a fixed order. The ambient air methods include a sensor block only when the matching flag on
 * currentReading is set. The printer method sets bFormatTempForPrinter to true while it builds its
 * text and sets it back to false before returning.
 */
using Plugin.BLE;
using PdfSharp.Drawing;
using System.Text;
using Xamarin.Forms;
using DorviRen.Interfaces;
using DorviRen.Converters;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Appends to the caller's StringBuilder and returns nothing, so the caller owns the
        /// builder and can put other content before or after this report. A label and its value
        /// joined by one comma form two cells. Lines with no comma, such as titles and serial
        /// numbers, become single-cell rows. Each AppendLine("") adds an empty row between groups.
        /// </summary>
        public void CreateCoolAndHeatEnthalpyReadingReportCSV(StringBuilder asbOutput)
        {
            asbOutput.AppendLine(sCoolAndHeatEnthalpyReportTitle);
            asbOutput.AppendLine("");
            // The Job ID row is skipped only when sJobID is exactly the empty string. A null
            // sJobID is not equal to "", so the row is still written, and its value concatenates
            // as empty, giving "label,".
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle+","+sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle+","+sReferenceID);
            asbOutput.AppendLine(sDateTimeTakenTitle+","+sDateTimeReadingTaken);
            asbOutput.AppendLine("");
            // The energy row has its own group, between the identity rows and the two air
            // sections.
            asbOutput.AppendLine(sEnergyTitle + "," + sEnergyValueCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sReturnAirTitle);
            asbOutput.AppendLine("");

            // BLE Return Air
            asbOutput.AppendLine(sEnthalpyTitle + ","+ sReturnAirEnthalpyValueCurrentUnits);
            asbOutput.AppendLine("");
            // The sensor serial number is written on its own, with no label cell.
            asbOutput.AppendLine(sReturnAirBLESerialNumberValue);
            asbOutput.AppendLine(sRelativeHumidityTitle+","+ sReturnAirRelativeHumidityValueCurrentUnits);
            asbOutput.AppendLine(sDryBulbTemperatureTitle+","+ sReturnAirDryBulbTemperatureValueCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sWetBulbTemperatureTitle+","+ sReturnAirWetBulbTemperatureValueCurrentUnits);
            asbOutput.AppendLine(sDewPointTemperatureTitle+","+ sReturnAirDewPointTemperatureValueCurrentUnits);
            asbOutput.AppendLine("");

            // The supply air block repeats the return air layout row for row and reads only the
            // supply air fields.
            asbOutput.AppendLine(sSupplyAirTitle);
            asbOutput.AppendLine("");

            // BLE Supply Air
            asbOutput.AppendLine(sEnthalpyTitle + "," + sSupplyAirEnthalpyValueCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sSupplyAirBLESerialNumberValue);
            asbOutput.AppendLine(sRelativeHumidityTitle + "," + sSupplyAirRelativeHumidityValueCurrentUnits);
            asbOutput.AppendLine(sDryBulbTemperatureTitle + ","+ sSupplyAirDryBulbTemperatureValueCurrentUnits);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sWetBulbTemperatureTitle+","+ sSupplyAirWetBulbTemperatureValueCurrentUnits);
            asbOutput.AppendLine(sDewPointTemperatureTitle+","+ sSupplyAirDewPointTemperatureValueCurrentUnits);
            asbOutput.AppendLine("");

            // GPS Location
            asbOutput.AppendLine(sGPSLocation);
            asbOutput.AppendLine(sGPSAccuracy);

            // App Location
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }

        /// <summary>
        /// Draws top-down onto gfx, using a running vertical position in points that starts near
        /// the top of the page. gfx is passed by ref but is never reassigned here. page is used
        /// only for its width. Everything is drawn on this one page: the code adds no page break,
        /// whatever the total height.
        /// </summary>
        public void CreateCoolAndHeatEnthalpyReadingReportPDF(ref XGraphics gfx, PdfSharp.Pdf.PdfPage page)
        {
            // The font family comes from the platform's ISystemHelper, resolved through
            // DependencyService, so an implementation must be registered for the running platform.
            // All five fonts share this family and differ only in size and style.
            string sFontFamily = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            XFont xfontVerySmall = new XFont(sFontFamily, 20, XFontStyle.Regular);
            XFont xfontVerySmallBold = new XFont(sFontFamily, 20, XFontStyle.Bold);
            XFont xfontVerySmallItalic = new XFont(sFontFamily, 20, XFontStyle.Italic);
            XFont xfontLarge = new XFont(sFontFamily, 30, XFontStyle.Bold);
            XFont xfontSmallerLarge = new XFont(sFontFamily, 25, XFontStyle.Bold);

            // This vertical cursor is advanced after every drawn row by that row's font height.
            // Fixed padding is also added: 5 around each rule and 15 around titles.
            double dMarginForPDFY = 0;

            // Begin at line break before title
            dMarginForPDFY += 15;

            // Each side margin is one tenth of the page width. For a 612-point page,
            // dMarginForPDFX is 6.12, dOutsideWhiteSpace is 61.2, dLeft is 61.2, dRight is 550.8
            // and dWidth is 489.6.
            double dMarginForPDFX = (double)page.Width / 100;
            double dOutsideWhiteSpace = dMarginForPDFX * 10;
            double dLeft = dOutsideWhiteSpace;
            double dRight = (double)page.Width - dOutsideWhiteSpace;
            double dWidth = dRight - dLeft;
            double dHeight = 0;

            // Draw the report title
            dHeight = xfontLarge.Height;
            // Each string passed to DrawString is null-coalesced to "", so a missing value draws
            // as nothing instead of passing null to the library.
            gfx.DrawString(sCoolAndHeatEnthalpyReportTitle ?? "", xfontLarge, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.Center);
            dMarginForPDFY += dHeight;

            // Add Padding
            dMarginForPDFY += 15;

            // Draw the Top Line
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
            dMarginForPDFY += 5;

            // The same exact empty-string check as in the CSV, so both outputs include or omit the
            // Job ID row alike.
            if (sJobID != "")
            {
                // Display Job ID
                dHeight = xfontVerySmall.Height;
                // The label and the value are drawn into the same rectangle. CenterLeft puts the
                // label at the left edge and CenterRight puts the value at the right edge, so each
                // pair shares one row. A very long label and value could meet in the middle.
                gfx.DrawString(sJobIDTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;
            }

            // Display Reference ID
            dHeight = xfontVerySmall.Height;
            gfx.DrawString(sReferenceIDTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
            dMarginForPDFY += dHeight;

            // Display Date Time Taken
            dHeight = xfontVerySmall.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
            dMarginForPDFY += dHeight;

            // Adding 5 before and 5 after each rule keeps the line clear of the text above and
            // below it.
            dMarginForPDFY += 5;

            // Draw the Middle Lines
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
            dMarginForPDFY += 5;

            // Display Energy
            dHeight = xfontVerySmall.Height;
            gfx.DrawString(sEnergyTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sEnergyValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
            dMarginForPDFY += dHeight;

            dMarginForPDFY += 5;

            // Draw the Middle Lines
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
            // The larger gap of 15 separates the header part from the return air section heading
            // below.
            dMarginForPDFY += 15;


            
            // BLE Return Air
            
                // Display Return Air Title
                dHeight = xfontSmallerLarge.Height;
                // Section headings use the 25-point bold font, centred across the full content
                // width.
                gfx.DrawString(sReturnAirTitle ?? "", xfontSmallerLarge, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.Center);
                dMarginForPDFY += dHeight;
                dMarginForPDFY += 15; // Add Padding

                // Draw the Middle Lines
                gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
                dMarginForPDFY += 5;

                // Display Enthalpy
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sEnthalpyTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sReturnAirEnthalpyValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;

                dMarginForPDFY += 5;

                // Draw the Middle Lines
                gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
                dMarginForPDFY += 5;

                // Display Serial
                dHeight = xfontVerySmall.Height;
                // The serial number is centred with no label, the same as the single serial-number
                // row in the CSV.
                gfx.DrawString(sReturnAirBLESerialNumberValue ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.Center);
                dMarginForPDFY += dHeight;

                // Display Humidity
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sRelativeHumidityTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sReturnAirRelativeHumidityValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;

                // Display Temp
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sDryBulbTemperatureTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sReturnAirDryBulbTemperatureValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;

                dMarginForPDFY += 5;

                // Draw the Middle Lines
                gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
                dMarginForPDFY += 5;

                // Display Wet Bulb Temp
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sWetBulbTemperatureTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sReturnAirWetBulbTemperatureValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;

                // Display Dew Point
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sDewPointTemperatureTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sReturnAirDewPointTemperatureValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;

                dMarginForPDFY += 5;

                // Draw the Middle Lines
                gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
                // A 15-point gap follows the last rule of return air, matching the gap before the
                // return air heading.
                dMarginForPDFY += 15;


            // BLE Supply Air
                
                // Display Supply Air Title
                dHeight = xfontSmallerLarge.Height;
                // The supply air section mirrors the return air section above: the same order,
                // spacing and fonts, reading only the supply air fields.
                gfx.DrawString(sSupplyAirTitle ?? "", xfontSmallerLarge, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.Center);
                dMarginForPDFY += dHeight;
                dMarginForPDFY += 15; // Add Padding

                // Draw the Middle Lines
                gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
                dMarginForPDFY += 5;

                // Display Enthalpy
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sEnthalpyTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sSupplyAirEnthalpyValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;

                dMarginForPDFY += 5;

                // Draw the Middle Lines
                gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
                dMarginForPDFY += 5;

                // Display Serial
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sSupplyAirBLESerialNumberValue ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.Center);
                dMarginForPDFY += dHeight;

                // Display Humidity
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sRelativeHumidityTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sSupplyAirRelativeHumidityValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;

                // Display Temp
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sDryBulbTemperatureTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sSupplyAirDryBulbTemperatureValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;

                dMarginForPDFY += 5;

                // Draw the Middle Lines
                gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
                dMarginForPDFY += 5;

                // Display Wet Bulb Temp
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sWetBulbTemperatureTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sSupplyAirWetBulbTemperatureValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;

                // Display Dew Point
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sDewPointTemperatureTitle + ":", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sSupplyAirDewPointTemperatureValueCurrentUnits ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.CenterRight);
                dMarginForPDFY += dHeight;

                dMarginForPDFY += 5;

                // Draw the Middle Lines
                gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
                dMarginForPDFY += 5;
            
            // GPS Location
            if (sGPSLocation != "")
            {
                // Display GPS
                dHeight = xfontVerySmall.Height;
                gfx.DrawString(sGPSLocation ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.Center);
                dMarginForPDFY += dHeight;
            }

            // Display Accuracy
            dHeight = xfontVerySmall.Height;
            gfx.DrawString(sGPSAccuracy ?? "", xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.Center);
            dMarginForPDFY += dHeight;

            // Show App Location               
            // Display Location
            dHeight = xfontVerySmall.Height;
            // This string is built by concatenation, so a null sAppLocation appears as nothing
            // after ": ".
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, xfontVerySmall, XBrushes.Black, new XRect(dLeft, dMarginForPDFY, dWidth, dHeight), XStringFormats.Center);
            dMarginForPDFY += dHeight;

            dMarginForPDFY += 5;

            // Draw the Bottom Line
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dMarginForPDFY), new XPoint(dRight, dMarginForPDFY));
            dMarginForPDFY += 5;
        }

        /// <summary>
        /// Returns an HTML fragment built by string concatenation, not a full document. Each
        /// element ends with "\n", and hr rules separate the groups.
        /// </summary>
        public string GetAmbientAirReadingReportInHtml()
        {
            string sHTML = "<div style=\"width: 100%\">\n";
            sHTML += "<h2><center>" + sAmbientAirReportTitle + "</center></h2>\n";
            sHTML += "<hr>\n";
            if (sJobID != "")
            {
                // A span floated right puts the value at the right edge of the same div as its
                // label. This matches the label-left, value-right rows of the PDF.
                sHTML += "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            sHTML += "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n";
            sHTML += "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n";
            sHTML += "<hr>\n";
            sHTML += "<h2><center>" + sAmbientAirTitle + "</center></h2>\n";
            sHTML += "<hr>\n";

            // SP1000
            if (currentReading.bAmbientAirSP1000Enabled)
            {
                sHTML += "<div style=\"font-size:80%\"><center>" + sSP1000BLESerialNumberValue + "</center></div>\n";
                // The CO2 value's text colour comes from GetHtmlCO2ReadingTextColor, placed in the
                // span's inline style. The CO block below uses GetHtmlCOReadingTextColor in the
                // same way.
                sHTML += "<div>"+ sCarbonDioxideTitle+":<span style=\"float:right; color:"+GetHtmlCO2ReadingTextColor+"\">"+ sCO2ReadingPPM+"</span></div>\n";
                sHTML += "<hr>\n";
            }

            // SP700
            if (currentReading.bAmbientAirSP700Enabled)
            {
                sHTML += "<div style=\"font-size:80%\"><center>" + sSP700BLESerialNumberValue + "</center></div>\n";
                sHTML += "<div>" + sCarbonMonoxideTitle + ":<span style=\"float:right; color:"+GetHtmlCOReadingTextColor+"\">" + sCOReadingPPM + "</span></div>\n";
                sHTML += "<hr>\n";
            }

            // SP597
            if (currentReading.bAmbientAirSP597Enabled)
            {
                sHTML += "<div style=\"font-size:80%\"><center>" + sSP597BLESerialNumberValue + "</center></div>\n";
                sHTML += "<div>" + sRelativeHumidityTitle + ":<span style=\"float:right\">" + sHumidityReadingCurrentUnits + "</span></div>\n";
                // The dry bulb row ends with an hr, which splits the two directly read values from
                // the wet bulb and dew point rows that follow.
                sHTML += "<div>" + sDryBulbTemperatureTitle + ":<span style=\"float:right\">" + sTemperatureReadingCurrentUnits + "</span></div>\n<hr>\n";
                sHTML += "<div>" + sWetBulbTemperatureTitle + ":<span style=\"float:right\">" + sWetBulbTemperatureReadingCurrentUnits + "</span></div>\n";
                sHTML += "<div>" + sDewPointTemperatureTitle + ":<span style=\"float:right\">" + sDewPointTemperatureReadingCurrentUnits + "</span></div>\n";
                sHTML += "<hr>\n";
            }

            // GPS LOCATION
            sHTML += "<div><center>" + sGPSLocation + "</center></div>\n";
            sHTML += "<div><center>" + sGPSAccuracy + "</center></div>\n";
            sHTML += "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n";
            sHTML += "<hr>\n";

            return sHTML;
        }

        /// <summary>
        /// Returns plain text laid out for a 32-column printer. Centred lines go through
        /// ReturnCenteredString with a width of 32, and sections are separated by rows of dashes.
        /// The CSV and HTML versions use the same sensor flags, so all three show the same blocks.
        /// </summary>
        public string GetAmbientAirReadingReportForBLEPrinter()
        {
            // The flag stays true only while this report text is being built. It is set back to
            // false just before the return.
            bFormatTempForPrinter = true;
            string sReport = "";
            sReport += ReturnCenteredString(32, sAmbientAirReportTitle) + "\n";
            sReport += "--------------------------------\n";
            if (sJobID != "")
            {
                sReport += sJobIDTitle + ": " + sJobID + "\n";
            }
            sReport += sReferenceIDTitle + ": " + sReferenceID + "\n";
            // Unlike the other rows, the date and time go on their own line under the label, not
            // after ": ".
            sReport += sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n";
            sReport += "--------------------------------\n";
            sReport += ReturnCenteredString(32, sAmbientAirTitle) + "\n";
            sReport += "--------------------------------\n";

            // SP1000
            if (currentReading.bAmbientAirSP1000Enabled)
            {
                // The serial number is centred at the 32-column width. Value rows are written as
                // "label: value" with no padding.
                sReport += ReturnCenteredString(32, sSP1000BLESerialNumberValue) + "\n";
                sReport += sCarbonDioxideTitle + ": "+ sCO2ReadingPPM + "\n";
                sReport += "--------------------------------\n";
            }

            // SP700
            if (currentReading.bAmbientAirSP700Enabled)
            {
                sReport += ReturnCenteredString(32, sSP700BLESerialNumberValue) + "\n";
                sReport += sCarbonMonoxideTitle + ": "+ sCOReadingPPM +"\n";
                sReport += "--------------------------------\n";
            }

            // SP597
            if (currentReading.bAmbientAirSP597Enabled)
            {
                sReport += ReturnCenteredString(32, sSP597BLESerialNumberValue) + "\n";
                sReport += sRelativeHumidityTitle + ": " + sHumidityReadingCurrentUnits + "\n";
                sReport += sDryBulbTemperatureTitle + ": " + sTemperatureReadingCurrentUnits + "\n";
                sReport += "--------------------------------\n";
                sReport += sWetBulbTemperatureTitle + ": " + sWetBulbTemperatureReadingCurrentUnits + "\n";
                sReport += sDewPointTemperatureTitle + ": " + sDewPointTemperatureReadingCurrentUnits + "\n";
                sReport += "--------------------------------\n";
            }

            // GPS LOCATION
            sReport += ReturnCenteredString(32, sGPSLocationForPrinter) + "\n";
            sReport += ReturnCenteredString(32, sGPSAccuracy) + "\n";
            // App Location    
            sReport += ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n";
            // Two extra newlines after the last rule add blank lines at the end of the printout.
            sReport += "--------------------------------\n\n\n";
            bFormatTempForPrinter = false;
            return sReport;
        }

        /// <summary>
        /// Follows the same CSV layout as the enthalpy report, appending to the caller's builder. A
        /// sensor block is written only when its flag on currentReading is set, in the same order
        /// as the HTML and printer versions.
        /// </summary>
        public void CreateAmbientAirReadingReportCSV(StringBuilder asbOutput)
        {
            asbOutput.AppendLine(sAmbientAirReportTitle);
            asbOutput.AppendLine("");
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle+","+sReferenceID);
            asbOutput.AppendLine(sDateTimeTakenTitle+","+sDateTimeReadingTaken);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sAmbientAirTitle);
            asbOutput.AppendLine("");

            // SP1000
            if (currentReading.bAmbientAirSP1000Enabled)
            {
                // The serial row is a single cell. The measurement row is a label and value pair,
                // followed by an empty row.
                asbOutput.AppendLine(sSP1000BLESerialNumberValue);
                asbOutput.AppendLine(sCarbonDioxideTitle+","+sCO2ReadingPPM);
                asbOutput.AppendLine("");
            }

            // SP700
            if (currentReading.bAmbientAirSP700Enabled)
            {
                asbOutput.AppendLine(sSP700BLESerialNumberValue);
                asbOutput.AppendLine(sCarbonMonoxideTitle+","+sCOReadingPPM);
                asbOutput.AppendLine("");
            }

            // SP597
            if (currentReading.bAmbientAirSP597Enabled)
            {
                // The humidity sensor block is split by an empty row between the dry bulb row and
                // the wet bulb and dew point rows, just as an hr splits them in the HTML.
                asbOutput.AppendLine(sSP597BLESerialNumberValue);
                asbOutput.AppendLine(sRelativeHumidityTitle+","+  sHumidityReadingCurrentUnits);
                asbOutput.AppendLine(sDryBulbTemperatureTitle+","+ sTemperatureReadingCurrentUnits);
                asbOutput.AppendLine("");
                asbOutput.AppendLine(sWetBulbTemperatureTitle+","+ sWetBulbTemperatureReadingCurrentUnits);
                asbOutput.AppendLine(sDewPointTemperatureTitle+","+ sDewPointTemperatureReadingCurrentUnits);
                asbOutput.AppendLine("");
            }

            // GPS Location
            asbOutput.AppendLine(sGPSLocation);
            asbOutput.AppendLine(sGPSAccuracy);

            // App Location
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);

        }
    }
}
