/*
 * Builds the ambient-air reading report as a drawn PDF page, and the multi-room reading report in
 * three text forms: an HTML fragment, plain text for a 32-column BLE printer, and CSV lines. Every
 * method reads the same view-model strings (section titles, labels, sensor serial numbers and
 * formatted readings) plus the sensor flags on currentReading. In each multi-room form, a room
 * section appears only when that room's SP1000 or SP700 flag is true, and the four rooms are
 * handled in the same fixed order. The PDF method lays rows out top-down with one running Y
 * cursor. The printer method raises bFormatTempForPrinter only while it builds its text, and the
 * CSV method appends to a builder that the caller owns instead of returning a string.
 */
using System.Text;
using Xamarin.Forms;
using DorviRen.Interfaces;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Draws every row onto the single page passed in, using gfx, which the caller has already
        /// bound to that page. The layout is purely cumulative: dCurrentYCursorPosition starts at 0
        /// and is advanced by each row's font height and by fixed gaps. Inserting, removing or
        /// resizing any row therefore shifts everything below it.
        /// </summary>
        public void CreateAmbientAirReadingReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // The font family comes from the platform implementation of ISystemHelper, resolved
            // through the Xamarin.Forms DependencyService. An implementation must be registered on
            // each platform for this call to work.
            string defaultSystemFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            XFont textFont = new XFont(defaultSystemFont, 20.0);
            new XFont(defaultSystemFont, 20.0, XFontStyle.Bold);
            new XFont(defaultSystemFont, 20.0, XFontStyle.Italic);
            XFont titleFont = new XFont(defaultSystemFont, 30.0, XFontStyle.Bold);
            XFont subtitleFont = new XFont(defaultSystemFont, 25.0, XFontStyle.Bold);
            double dCurrentYCursorPosition = 0.0;
            // Margins are 10% of the page width on each side. For example, a 612-point-wide page
            // gives dLeftEdge 61.2, dRightEdge 550.8 and a usable width of 489.6. Every rectangle
            // and rule below spans exactly this band.
            double dLeftEdge = (double)page.Width / 100.0 * 10.0;
            double dRightEdge = (double)page.Width - (double)page.Width / 100.0 * 10.0;
            double width = dRightEdge - dLeftEdge;
            double height = 0.0;
            // A 15-point gap above the title keeps it off the top edge of the page.
            dCurrentYCursorPosition += 15.0;
            height = titleFont.Height;
            // The title is centred in a full-width rectangle one title-font line high. The `?? ""`
            // guard makes a null title draw as empty text.
            gfx.DrawString(sAmbientAirReportTitle ?? "", titleFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.Center);
            dCurrentYCursorPosition += height;
            dCurrentYCursorPosition += 15.0;
            // Separator pattern used throughout: advance the cursor by a gap, draw a full-width
            // rule at the cursor, then advance again so the next row starts below the line.
            gfx.DrawLine(XPens.Black, new XPoint(dLeftEdge, dCurrentYCursorPosition), new XPoint(dRightEdge, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5.0;
            // The job ID row is drawn only when sJobID is non-empty. Without it, the reference ID
            // moves up one text line.
            if (sJobID != "")
            {
                height = textFont.Height;
                // The label and the value are drawn into the same rectangle, one aligned
                // CenterLeft and the other CenterRight. This places them at opposite margins on a
                // single row, and the cursor then advances only once.
                gfx.DrawString(sJobIDTitle + ":", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterRight);
                dCurrentYCursorPosition += height;
            }
            height = textFont.Height;
            gfx.DrawString(sReferenceIDTitle + ":", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterRight);
            dCurrentYCursorPosition += height;
            height = textFont.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterRight);
            dCurrentYCursorPosition += height;
            dCurrentYCursorPosition += 5.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftEdge, dCurrentYCursorPosition), new XPoint(dRightEdge, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 15.0;
            // The section heading uses the 25-point bold font and gets the same 15-point gap and
            // rule treatment as the report title.
            height = subtitleFont.Height;
            gfx.DrawString(sAmbientAirTitle ?? "", subtitleFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.Center);
            dCurrentYCursorPosition += height;
            dCurrentYCursorPosition += 15.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftEdge, dCurrentYCursorPosition), new XPoint(dRightEdge, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5.0;
            // Each sensor block is drawn only if its enabled flag is set on currentReading. The
            // blocks stack in the order SP1000, SP700, SP597, and each ends with its own rule. If
            // no flag is set, the GPS lines follow the heading rule directly.
            if (currentReading.bAmbientAirSP1000Enabled)
            {
                height = textFont.Height;
                // The sensor's serial number is centred on a line of its own above that sensor's
                // readings.
                gfx.DrawString(sSP1000BLESerialNumberValue ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.Center);
                dCurrentYCursorPosition += height;
                height = textFont.Height;
                gfx.DrawString(sCarbonDioxideTitle + ":", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterLeft);
                // Only the value is coloured, using the brush returned by
                // GetPDFCO2ReadingTextColor; the label stays black. The SP700 block below follows
                // the same pattern, using GetPDFCOReadingTextColor.
                gfx.DrawString(sCO2ReadingPPM ?? "", textFont, GetPDFCO2ReadingTextColor, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterRight);
                dCurrentYCursorPosition += height;
                dCurrentYCursorPosition += 5.0;
                gfx.DrawLine(XPens.Black, new XPoint(dLeftEdge, dCurrentYCursorPosition), new XPoint(dRightEdge, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5.0;
            }
            if (currentReading.bAmbientAirSP700Enabled)
            {
                height = textFont.Height;
                gfx.DrawString(sSP700BLESerialNumberValue ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.Center);
                dCurrentYCursorPosition += height;
                height = textFont.Height;
                gfx.DrawString(sCarbonMonoxideTitle + ":", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterLeft);
                gfx.DrawString(sCOReadingPPM ?? "", textFont, GetPDFCOReadingTextColor, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterRight);
                dCurrentYCursorPosition += height;
                dCurrentYCursorPosition += 5.0;
                gfx.DrawLine(XPens.Black, new XPoint(dLeftEdge, dCurrentYCursorPosition), new XPoint(dRightEdge, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5.0;
            }
            // The SP597 block has four rows split by an internal rule: relative humidity and
            // dry-bulb temperature come first, then wet-bulb and dew-point temperature. All four
            // values are drawn in black.
            if (currentReading.bAmbientAirSP597Enabled)
            {
                height = textFont.Height;
                gfx.DrawString(sSP597BLESerialNumberValue ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.Center);
                dCurrentYCursorPosition += height;
                height = textFont.Height;
                gfx.DrawString(sRelativeHumidityTitle + ":", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterLeft);
                gfx.DrawString(sHumidityReadingCurrentUnits ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterRight);
                dCurrentYCursorPosition += height;
                height = textFont.Height;
                gfx.DrawString(sDryBulbTemperatureTitle + ":", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterLeft);
                gfx.DrawString(sTemperatureReadingCurrentUnits ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterRight);
                dCurrentYCursorPosition += height;
                dCurrentYCursorPosition += 5.0;
                gfx.DrawLine(XPens.Black, new XPoint(dLeftEdge, dCurrentYCursorPosition), new XPoint(dRightEdge, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5.0;
                height = textFont.Height;
                gfx.DrawString(sWetBulbTemperatureTitle + ":", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterLeft);
                gfx.DrawString(sWetBulbTemperatureReadingCurrentUnits ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterRight);
                dCurrentYCursorPosition += height;
                height = textFont.Height;
                gfx.DrawString(sDewPointTemperatureTitle + ":", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterLeft);
                gfx.DrawString(sDewPointTemperatureReadingCurrentUnits ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.CenterRight);
                dCurrentYCursorPosition += height;
                dCurrentYCursorPosition += 5.0;
                gfx.DrawLine(XPens.Black, new XPoint(dLeftEdge, dCurrentYCursorPosition), new XPoint(dRightEdge, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5.0;
            }
            // The GPS location line is skipped when empty, but the accuracy line and the
            // app-location line below are always drawn.
            if (sGPSLocation != "")
            {
                height = textFont.Height;
                gfx.DrawString(sGPSLocation ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.Center);
                dCurrentYCursorPosition += height;
            }
            height = textFont.Height;
            gfx.DrawString(sGPSAccuracy ?? "", textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.Center);
            dCurrentYCursorPosition += height;
            height = textFont.Height;
            // No `?? ""` guard is needed here, because C# string concatenation treats a null
            // operand as empty text.
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, textFont, XBrushes.Black, new XRect(dLeftEdge, dCurrentYCursorPosition, width, height), XStringFormats.Center);
            dCurrentYCursorPosition += height;
            dCurrentYCursorPosition += 5.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftEdge, dCurrentYCursorPosition), new XPoint(dRightEdge, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5.0;
        }

        /// <summary>
        /// Returns an HTML fragment whose content and order mirror the PDF layout. Label/value rows
        /// are written as a div holding the label, followed by a span floated right, which puts the
        /// value at the right edge the way the PDF's CenterRight alignment does. Every value is
        /// inserted into the markup exactly as stored.
        /// </summary>
        public string GetMultiRoomReadingReportInHtml()
        {
            string text = "<div style=\"width: 100%\">\n<h2><center>" + sMultiRoomReportTitle + "</center></h2>\n<hr>\n";
            // As in the PDF, the job ID row is emitted only when sJobID is non-empty.
            if (sJobID != "")
            {
                text = text + "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            text = text + "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n";
            // One statement closes the header with a rule and opens the multi-room section with
            // its own centred heading and rule.
            text = text + "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n<hr>\n" + "<h2><center>" + sMultiRoomTitle + "</center></h2>\n<hr>\n";
            // A room section is written when at least one of its two sensors is connected. Inside
            // it, each connected sensor adds a serial-number line and a reading row, so a room
            // with both sensors lists SP1000 (CO2) before SP700 (CO). The four room blocks are
            // identical apart from their field names, so any change must be repeated in each.
            if (currentReading.bRoom1SP1000Connected || currentReading.bRoom1SP700Connected)
            {
                text = text + "<h3><center>" + currentReading.sRoom1Name + "</center></h3>\n";
                if (currentReading.bRoom1SP1000Connected)
                {
                    text = text + "<div style=\"font-size:80%\"><center>" + sRoom1SP1000BLESerialNumberValue + "</center></div>\n";
                    // The colour property's result is placed directly inside the CSS style
                    // attribute, so it must produce a valid CSS colour value.
                    text = text + "<div>" + sCarbonDioxideTitle + ":<span style=\"float:right; color:" + GetHtmlRoom1SP1000CO2ReadingTextColor + "\">" + sRoom1SP1000CO2ReadingPPM + "</span></div>\n";
                }
                if (currentReading.bRoom1SP700Connected)
                {
                    text = text + "<div style=\"font-size:80%\"><center>" + sRoom1SP700BLESerialNumberValue + "</center></div>\n";
                    text = text + "<div>" + sCarbonMonoxideTitle + ":<span style=\"float:right; color:" + GetHtmlRoom1SP700COReadingTextColor + "\">" + sRoom1SP700COReadingPPM + "</span></div>\n";
                }
                // Each room section that is shown closes with its own horizontal rule.
                text += "<hr>\n";
            }
            if (currentReading.bRoom2SP1000Connected || currentReading.bRoom2SP700Connected)
            {
                text = text + "<h3><center>" + currentReading.sRoom2Name + "</center></h3>\n";
                if (currentReading.bRoom2SP1000Connected)
                {
                    text = text + "<div style=\"font-size:80%\"><center>" + sRoom2SP1000BLESerialNumberValue + "</center></div>\n";
                    text = text + "<div>" + sCarbonDioxideTitle + ":<span style=\"float:right; color:" + GetHtmlRoom2SP1000CO2ReadingTextColor + "\">" + sRoom2SP1000CO2ReadingPPM + "</span></div>\n";
                }
                if (currentReading.bRoom2SP700Connected)
                {
                    text = text + "<div style=\"font-size:80%\"><center>" + sRoom2SP700BLESerialNumberValue + "</center></div>\n";
                    text = text + "<div>" + sCarbonMonoxideTitle + ":<span style=\"float:right; color:" + GetHtmlRoom2SP700COReadingTextColor + "\">" + sRoom2SP700COReadingPPM + "</span></div>\n";
                }
                text += "<hr>\n";
            }
            if (currentReading.bRoom3SP1000Connected || currentReading.bRoom3SP700Connected)
            {
                text = text + "<h3><center>" + currentReading.sRoom3Name + "</center></h3>\n";
                if (currentReading.bRoom3SP1000Connected)
                {
                    text = text + "<div style=\"font-size:80%\"><center>" + sRoom3SP1000BLESerialNumberValue + "</center></div>\n";
                    text = text + "<div>" + sCarbonDioxideTitle + ":<span style=\"float:right; color:" + GetHtmlRoom3SP1000CO2ReadingTextColor + "\">" + sRoom3SP1000CO2ReadingPPM + "</span></div>\n";
                }
                if (currentReading.bRoom3SP700Connected)
                {
                    text = text + "<div style=\"font-size:80%\"><center>" + sRoom3SP700BLESerialNumberValue + "</center></div>\n";
                    text = text + "<div>" + sCarbonMonoxideTitle + ":<span style=\"float:right; color:" + GetHtmlRoom3SP700COReadingTextColor + "\">" + sRoom3SP700COReadingPPM + "</span></div>\n";
                }
                text += "<hr>\n";
            }
            if (currentReading.bRoom4SP1000Connected || currentReading.bRoom4SP700Connected)
            {
                text = text + "<h3><center>" + currentReading.sRoom4Name + "</center></h3>\n";
                if (currentReading.bRoom4SP1000Connected)
                {
                    text = text + "<div style=\"font-size:80%\"><center>" + sRoom4SP1000BLESerialNumberValue + "</center></div>\n";
                    text = text + "<div>" + sCarbonDioxideTitle + ":<span style=\"float:right; color:" + GetHtmlRoom4SP1000CO2ReadingTextColor + "\">" + sRoom4SP1000CO2ReadingPPM + "</span></div>\n";
                }
                if (currentReading.bRoom4SP700Connected)
                {
                    text = text + "<div style=\"font-size:80%\"><center>" + sRoom4SP700BLESerialNumberValue + "</center></div>\n";
                    text = text + "<div>" + sCarbonMonoxideTitle + ":<span style=\"float:right; color:" + GetHtmlRoom4SP700COReadingTextColor + "\">" + sRoom4SP700COReadingPPM + "</span></div>\n";
                }
                text += "<hr>\n";
            }
            // Unlike the PDF, the footer writes the GPS location line even when it is empty,
            // leaving an empty centred div.
            return text + "<div><center>" + sGPSLocation + "</center></div>\n<div><center>" + sGPSAccuracy + "</center></div>\n<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n<hr>\n";
        }

        /// <summary>
        /// Produces fixed-width plain text: headings and serial numbers are passed through
        /// ReturnCenteredString with a width of 32, and dashed rule lines separate the sections.
        /// Label/value pairs are written as "label: value" on a single line, with no padding to a
        /// column.
        /// </summary>
        public string GetMultiRoomReadingReportForBLEPrinter()
        {
            // The flag is raised before any text is built and cleared just before the return, so
            // it is true only while this report is being assembled. Any early return added in
            // between would leave it set.
            bFormatTempForPrinter = true;
            string text = ReturnCenteredString(32, sMultiRoomReportTitle) + "\n--------------------------------\n";
            if (sJobID != "")
            {
                text = text + sJobIDTitle + ": " + sJobID + "\n";
            }
            text = text + sReferenceIDTitle + ": " + sReferenceID + "\n";
            // Unlike the job ID and reference ID, the date label and its value are written on
            // separate lines.
            text = text + sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n--------------------------------\n" + ReturnCenteredString(32, sMultiRoomTitle) + "\n--------------------------------\n";
            if (currentReading.bRoom1SP1000Connected || currentReading.bRoom1SP700Connected)
            {
                // Room blocks follow the same connection rules and sensor order as the HTML form,
                // but carry no colour information.
                text = text + ReturnCenteredString(32, currentReading.sRoom1Name) + "\n";
                if (currentReading.bRoom1SP1000Connected)
                {
                    text = text + ReturnCenteredString(32, sRoom1SP1000BLESerialNumberValue) + "\n";
                    text = text + sCarbonDioxideTitle + ": " + sRoom1SP1000CO2ReadingPPM + "\n";
                }
                if (currentReading.bRoom1SP700Connected)
                {
                    text = text + ReturnCenteredString(32, sRoom1SP700BLESerialNumberValue) + "\n";
                    text = text + sCarbonMonoxideTitle + ": " + sRoom1SP700COReadingPPM + "\n";
                }
                text += "--------------------------------\n";
            }
            if (currentReading.bRoom2SP1000Connected || currentReading.bRoom2SP700Connected)
            {
                text = text + ReturnCenteredString(32, currentReading.sRoom2Name) + "\n";
                if (currentReading.bRoom2SP1000Connected)
                {
                    text = text + ReturnCenteredString(32, sRoom2SP1000BLESerialNumberValue) + "\n";
                    text = text + sCarbonDioxideTitle + ": " + sRoom2SP1000CO2ReadingPPM + "\n";
                }
                if (currentReading.bRoom2SP700Connected)
                {
                    text = text + ReturnCenteredString(32, sRoom2SP700BLESerialNumberValue) + "\n";
                    text = text + sCarbonMonoxideTitle + ": " + sRoom2SP700COReadingPPM + "\n";
                }
                text += "--------------------------------\n";
            }
            if (currentReading.bRoom3SP1000Connected || currentReading.bRoom3SP700Connected)
            {
                text = text + ReturnCenteredString(32, currentReading.sRoom3Name) + "\n";
                if (currentReading.bRoom3SP1000Connected)
                {
                    text = text + ReturnCenteredString(32, sRoom3SP1000BLESerialNumberValue) + "\n";
                    text = text + sCarbonDioxideTitle + ": " + sRoom3SP1000CO2ReadingPPM + "\n";
                }
                if (currentReading.bRoom3SP700Connected)
                {
                    text = text + ReturnCenteredString(32, sRoom3SP700BLESerialNumberValue) + "\n";
                    text = text + sCarbonMonoxideTitle + ": " + sRoom3SP700COReadingPPM + "\n";
                }
                text += "--------------------------------\n";
            }
            if (currentReading.bRoom4SP1000Connected || currentReading.bRoom4SP700Connected)
            {
                text = text + ReturnCenteredString(32, currentReading.sRoom4Name) + "\n";
                if (currentReading.bRoom4SP1000Connected)
                {
                    text = text + ReturnCenteredString(32, sRoom4SP1000BLESerialNumberValue) + "\n";
                    text = text + sCarbonDioxideTitle + ": " + sRoom4SP1000CO2ReadingPPM + "\n";
                }
                if (currentReading.bRoom4SP700Connected)
                {
                    text = text + ReturnCenteredString(32, sRoom4SP700BLESerialNumberValue) + "\n";
                    text = text + sCarbonMonoxideTitle + ": " + sRoom4SP700COReadingPPM + "\n";
                }
                text += "--------------------------------\n";
            }
            // The footer uses sGPSLocationForPrinter and sReportProducedWithAppLocation rather
            // than the fields used by the HTML and CSV forms. It ends with a rule followed by two
            // empty lines.
            text = text + ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" + ReturnCenteredString(32, sGPSAccuracy) + "\n" + ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n--------------------------------\n\n\n";
            // Cleared here so that later formatting outside printer output no longer sees the
            // printer setting.
            bFormatTempForPrinter = false;
            return text;
        }

        /// <summary>
        /// Appends the multi-room report to the caller's StringBuilder instead of returning a
        /// string, so the caller chooses where it goes and what comes before or after it.
        /// Label/value pairs become two comma-separated fields on one line, and `AppendLine("")`
        /// adds an empty line used as a section break.
        /// </summary>
        public void CreateMultiRoomReadingReportCSV(StringBuilder asbOutput)
        {
            asbOutput.AppendLine(sMultiRoomReportTitle ?? "");
            asbOutput.AppendLine("");
            // The job ID line is skipped when empty, matching the HTML and printer forms.
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");
            asbOutput.AppendLine(sMultiRoomTitle ?? "");
            asbOutput.AppendLine("");
            // Each shown room writes its name and an empty line. Each connected sensor then adds
            // its serial number, a label,value reading line and a trailing empty line, instead of
            // the rule used by the other forms.
            if (currentReading.bRoom1SP1000Connected || currentReading.bRoom1SP700Connected)
            {
                asbOutput.AppendLine(currentReading.sRoom1Name ?? "");
                asbOutput.AppendLine("");
                if (currentReading.bRoom1SP1000Connected)
                {
                    asbOutput.AppendLine(sRoom1SP1000BLESerialNumberValue ?? "");
                    asbOutput.AppendLine(sCarbonDioxideTitle + "," + sRoom1SP1000CO2ReadingPPM);
                    asbOutput.AppendLine("");
                }
                if (currentReading.bRoom1SP700Connected)
                {
                    asbOutput.AppendLine(sRoom1SP700BLESerialNumberValue ?? "");
                    asbOutput.AppendLine(sCarbonMonoxideTitle + "," + sRoom1SP700COReadingPPM);
                    asbOutput.AppendLine("");
                }
            }
            if (currentReading.bRoom2SP1000Connected || currentReading.bRoom2SP700Connected)
            {
                asbOutput.AppendLine(currentReading.sRoom2Name ?? "");
                asbOutput.AppendLine("");
                if (currentReading.bRoom2SP1000Connected)
                {
                    asbOutput.AppendLine(sRoom2SP1000BLESerialNumberValue ?? "");
                    asbOutput.AppendLine(sCarbonDioxideTitle + "," + sRoom2SP1000CO2ReadingPPM);
                    asbOutput.AppendLine("");
                }
                if (currentReading.bRoom2SP700Connected)
                {
                    asbOutput.AppendLine(sRoom2SP700BLESerialNumberValue ?? "");
                    asbOutput.AppendLine(sCarbonMonoxideTitle + "," + sRoom2SP700COReadingPPM);
                    asbOutput.AppendLine("");
                }
            }
            if (currentReading.bRoom3SP1000Connected || currentReading.bRoom3SP700Connected)
            {
                asbOutput.AppendLine(currentReading.sRoom3Name ?? "");
                asbOutput.AppendLine("");
                if (currentReading.bRoom3SP1000Connected)
                {
                    asbOutput.AppendLine(sRoom3SP1000BLESerialNumberValue ?? "");
                    asbOutput.AppendLine(sCarbonDioxideTitle + "," + sRoom3SP1000CO2ReadingPPM);
                    asbOutput.AppendLine("");
                }
                if (currentReading.bRoom3SP700Connected)
                {
                    asbOutput.AppendLine(sRoom3SP700BLESerialNumberValue ?? "");
                    asbOutput.AppendLine(sCarbonMonoxideTitle + "," + sRoom3SP700COReadingPPM);
                    asbOutput.AppendLine("");
                }
            }
            if (currentReading.bRoom4SP1000Connected || currentReading.bRoom4SP700Connected)
            {
                asbOutput.AppendLine(currentReading.sRoom4Name ?? "");
                asbOutput.AppendLine("");
                if (currentReading.bRoom4SP1000Connected)
                {
                    asbOutput.AppendLine(sRoom4SP1000BLESerialNumberValue ?? "");
                    asbOutput.AppendLine(sCarbonDioxideTitle + "," + sRoom4SP1000CO2ReadingPPM);
                    asbOutput.AppendLine("");
                }
                if (currentReading.bRoom4SP700Connected)
                {
                    asbOutput.AppendLine(sRoom4SP700BLESerialNumberValue ?? "");
                    asbOutput.AppendLine(sCarbonMonoxideTitle + "," + sRoom4SP700COReadingPPM);
                    asbOutput.AppendLine("");
                }
            }
            // The footer lines are written unconditionally. An empty or null GPS location still
            // produces an empty line, and the app location becomes a label,value pair.
            asbOutput.AppendLine(sGPSLocation ?? "");
            asbOutput.AppendLine(sGPSAccuracy ?? "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }
    }
}
