/*
 * Turns the current reading and the view model's title and value strings into report output in
 * four forms: a PDF page drawn with PdfSharp for multi-room carbon dioxide and carbon monoxide
 * readings, HTML for single and record vacuum gauge readings, plain text for a 32-column BLE
 * printer, and CSV lines for export. Every method reads the same shared state: currentReading,
 * readingType and the localized title fields. The PDF method draws onto a caller-supplied
 * XGraphics, and the CSV method appends to a caller-supplied StringBuilder. The HTML and printer
 * methods return new strings. The only field any of them sets is bFormatTempForPrinter, which the
 * printer method turns on for the length of its own call.
 */
using System.Text;
using Xamarin.Forms;
using DorviRen.Resources;
using DorviRen.Interfaces;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        #region Multi Room Report

        /// <summary>
        /// Lays out the page top to bottom with one running vertical offset. Each row sets
        /// dHeightOfItem to its font's height, draws into a full-width rectangle at the current
        /// offset, then adds that height to the offset. Horizontal rules get small fixed gaps above
        /// and below. Rows are drawn only for data that is present, so every later row moves up
        /// when an earlier one is skipped.
        /// </summary>
        public void CreateMultiRoomReadingReportPDF(ref XGraphics gfx, PdfPage page)
        {
            //get our system helper we use it to get a font that is default to the system.
            string strFontForDefaultSystemFont = Xamarin.Forms.DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

            //Set up our fonts need we need.
            XFont normalTitleFont = new XFont(strFontForDefaultSystemFont, 20);
            // The fonts go from largest to smallest: report title (30 bold), multi-room title (25
            // bold), room name (22 bold), and labels and values (20 regular).
            XFont multiRoomReportTitleFont = new XFont(strFontForDefaultSystemFont, 30, XFontStyle.Bold);
            XFont multiRoomTitleFont = new XFont(strFontForDefaultSystemFont, 25, XFontStyle.Bold);
            XFont roomTitleFont = new XFont(strFontForDefaultSystemFont, 22, XFontStyle.Bold);

            // Margins scale with page width. For a page 600 points wide, dMargin is 6, the
            // horizontal margin is 60, the right edge is 540 and every row is 480 wide.
            double dMargin = (page.Width / 100);
            //Setup our offsets to keep track of where to draw out next items
            double dHorizontalMargin = dMargin * 10;
            double dRightEdge = page.Width - dHorizontalMargin;
            double dYOffset = 0;
            double dHeightOfItem = 0;
            double dWidthOfItem = dRightEdge - dHorizontalMargin;

            dYOffset += 15;
            // The font height is narrowed to float and then stored back as a double. Only that
            // height, never measured text, decides how far the offset advances.
            dHeightOfItem = (float)multiRoomReportTitleFont.Height;
            // A null title is drawn as empty text, and the row still takes up its full height.
            gfx.DrawString(sMultiRoomReportTitle ?? "", multiRoomReportTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
            dYOffset += dHeightOfItem;
            dYOffset += 15;

            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMargin, dYOffset), new XPoint(dRightEdge, dYOffset));
            dYOffset += 5;

            // Only an empty string skips the job row. A null sJobID passes this test and is drawn
            // as an empty value next to its label.
            if (sJobID != "")
            {
                dHeightOfItem = (float)normalTitleFont.Height;
                // The label and the value share one rectangle: CenterLeft pins the label to the
                // left margin and CenterRight pins the value to the right edge on the same line.
                gfx.DrawString(sJobIDTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
                dYOffset += dHeightOfItem;
            }

            dHeightOfItem = (float)normalTitleFont.Height;
            gfx.DrawString(sReferenceIDTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
            dYOffset += dHeightOfItem;

            dHeightOfItem = (float)normalTitleFont.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
            dYOffset += dHeightOfItem;

            dYOffset += 5;
            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMargin, dYOffset), new XPoint(dRightEdge, dYOffset));
            // Leaves a wider gap before the centred multi-room title than the 5 points used after
            // ordinary rules.
            dYOffset += 15;

            dHeightOfItem = (float)multiRoomTitleFont.Height;
            gfx.DrawString(sMultiRoomTitle ?? "", multiRoomTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
            dYOffset += dHeightOfItem;
            dYOffset += 15;

            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMargin, dYOffset), new XPoint(dRightEdge, dYOffset));
            dYOffset += 5;

            // A room block is drawn only when at least one of its two sensors is connected. Inside
            // it, the SP1000 adds a serial row and a carbon dioxide row, and the SP700 adds a
            // serial row and a carbon monoxide row. When both are connected, the SP1000 rows come
            // first, and the block ends with a rule.
            if (currentReading.bRoom1SP1000Connected || currentReading.bRoom1SP700Connected)
            {
                dHeightOfItem = (float)roomTitleFont.Height;
                gfx.DrawString(currentReading.sRoom1Name ?? "", roomTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                dYOffset += dHeightOfItem;

                if (currentReading.bRoom1SP1000Connected)
                {
                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sRoom1SP1000BLESerialNumberValue ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                    dYOffset += dHeightOfItem;

                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sCarbonDioxideTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
                    // Only the reading value takes its brush from a per-room colour getter, so the
                    // value can be coloured while its label stays black.
                    gfx.DrawString(sRoom1SP1000CO2ReadingPPM ?? "", normalTitleFont, GetPDFRoom1SP1000CO2ReadingTextColor, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
                    dYOffset += dHeightOfItem;
                }
                if (currentReading.bRoom1SP700Connected)
                {
                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sRoom1SP700BLESerialNumberValue ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                    dYOffset += dHeightOfItem;

                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sCarbonMonoxideTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
                    gfx.DrawString(sRoom1SP700COReadingPPM ?? "", normalTitleFont, GetPDFRoom1SP700COReadingTextColor, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
                    dYOffset += dHeightOfItem;
                }

                dYOffset += 5;
                gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMargin, dYOffset), new XPoint(dRightEdge, dYOffset));
                dYOffset += 5;
            }

            // Room 2 follows the same pattern as room 1, using its own flags, name, serial
            // numbers, readings and colour getters. If room 1 has no connected sensor, room 2
            // starts directly below the multi-room rule.
            if (currentReading.bRoom2SP1000Connected || currentReading.bRoom2SP700Connected)
            {
                dHeightOfItem = (float)roomTitleFont.Height;
                gfx.DrawString(currentReading.sRoom2Name ?? "", roomTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                dYOffset += dHeightOfItem;

                if (currentReading.bRoom2SP1000Connected)
                {
                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sRoom2SP1000BLESerialNumberValue ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                    dYOffset += dHeightOfItem;

                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sCarbonDioxideTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
                    gfx.DrawString(sRoom2SP1000CO2ReadingPPM ?? "", normalTitleFont, GetPDFRoom2SP1000CO2ReadingTextColor, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
                    dYOffset += dHeightOfItem;
                }
                if (currentReading.bRoom2SP700Connected)
                {
                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sRoom2SP700BLESerialNumberValue ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                    dYOffset += dHeightOfItem;

                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sCarbonMonoxideTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
                    gfx.DrawString(sRoom2SP700COReadingPPM ?? "", normalTitleFont, GetPDFRoom2SP700COReadingTextColor, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
                    dYOffset += dHeightOfItem;
                }

                dYOffset += 5;
                gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMargin, dYOffset), new XPoint(dRightEdge, dYOffset));
                dYOffset += 5;
            }

            // Room 3 repeats the same pattern. For example, if only room 3 is connected, its name
            // is the first row under the multi-room rule, and rooms 1, 2 and 4 take no space.
            if (currentReading.bRoom3SP1000Connected || currentReading.bRoom3SP700Connected)
            {
                dHeightOfItem = (float)roomTitleFont.Height;
                gfx.DrawString(currentReading.sRoom3Name ?? "", roomTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                dYOffset += dHeightOfItem;

                if (currentReading.bRoom3SP1000Connected)
                {
                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sRoom3SP1000BLESerialNumberValue ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                    dYOffset += dHeightOfItem;

                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sCarbonDioxideTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
                    gfx.DrawString(sRoom3SP1000CO2ReadingPPM ?? "", normalTitleFont, GetPDFRoom3SP1000CO2ReadingTextColor, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
                    dYOffset += dHeightOfItem;
                }
                if (currentReading.bRoom3SP700Connected)
                {
                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sRoom3SP700BLESerialNumberValue ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                    dYOffset += dHeightOfItem;

                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sCarbonMonoxideTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
                    gfx.DrawString(sRoom3SP700COReadingPPM ?? "", normalTitleFont, GetPDFRoom3SP700COReadingTextColor, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
                    dYOffset += dHeightOfItem;
                }

                dYOffset += 5;
                gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMargin, dYOffset), new XPoint(dRightEdge, dYOffset));
                dYOffset += 5;
            }

            // Room 4 is the last of the four fixed room slots. This method draws no further rooms.
            if (currentReading.bRoom4SP1000Connected || currentReading.bRoom4SP700Connected)
            {
                dHeightOfItem = (float)roomTitleFont.Height;
                gfx.DrawString(currentReading.sRoom4Name ?? "", roomTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                dYOffset += dHeightOfItem;

                if (currentReading.bRoom4SP1000Connected)
                {
                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sRoom4SP1000BLESerialNumberValue ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                    dYOffset += dHeightOfItem;

                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sCarbonDioxideTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
                    gfx.DrawString(sRoom4SP1000CO2ReadingPPM ?? "", normalTitleFont, GetPDFRoom4SP1000CO2ReadingTextColor, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
                    dYOffset += dHeightOfItem;
                }
                if (currentReading.bRoom4SP700Connected)
                {
                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sRoom4SP700BLESerialNumberValue ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                    dYOffset += dHeightOfItem;

                    dHeightOfItem = (float)normalTitleFont.Height;
                    gfx.DrawString(sCarbonMonoxideTitle + ":", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterLeft);
                    gfx.DrawString(sRoom4SP700COReadingPPM ?? "", normalTitleFont, GetPDFRoom4SP700COReadingTextColor, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.CenterRight);
                    dYOffset += dHeightOfItem;
                }

                dYOffset += 5;
                gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMargin, dYOffset), new XPoint(dRightEdge, dYOffset));
                dYOffset += 5;
            }

            #region Location Title
            // The GPS location row is skipped when it is empty. The accuracy row and the
            // app-location row below are always drawn, even when their text is empty.
            if (sGPSLocation != "")
            {
                dHeightOfItem = (float)normalTitleFont.Height;
                gfx.DrawString(sGPSLocation ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
                dYOffset += dHeightOfItem;
            }
            dHeightOfItem = (float)normalTitleFont.Height;
            gfx.DrawString(sGPSAccuracy ?? "", normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
            dYOffset += dHeightOfItem;
            dHeightOfItem = (float)normalTitleFont.Height;
            // sAppLocation has no null fallback. C# string concatenation turns a null into empty
            // text, so the row still reads as the title followed by a colon.
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, normalTitleFont, XBrushes.Black, new XRect(dHorizontalMargin, dYOffset, dWidthOfItem, dHeightOfItem), XStringFormats.Center);
            dYOffset += dHeightOfItem;
            #endregion

            // Closes the page with a final rule. The last offset stays local, so a caller that
            // draws more content has to work out its own position.
            dYOffset += 5;
            gfx.DrawLine(XPens.Black, new XPoint(dHorizontalMargin, dYOffset), new XPoint(dRightEdge, dYOffset));
            dYOffset += 5;
        }

        #endregion

        #region Vacuumgauge Report

        /// <summary>
        /// Builds one HTML fragment. Each label is a div, and its value sits in a right-floated
        /// span on the same line, matching the left and right alignment of the PDF rows. Hr
        /// elements separate the header, the reading and the location footer.
        /// </summary>
        public string GetVacuumReadingReportInHtml()
        {
            string html = "<div style=\"width: 100%\">\n" +
                "<h1><center>" + sDeviceType + "</center></h1>\n" +
                "<hr>\n";
            // As in the PDF, only an empty job ID drops its row. A null one produces a label
            // followed by an empty span.
            if (sJobID != "")
            {
                html += "<div>" + sJobIDTitle + ":" + "<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            // The single reading shows one value followed by a space and the unit. The footer
            // always writes the location, accuracy and app-location rows, with no empty check.
            html += "<div>" + sReferenceIDTitle + ":" + "<span style=\"float:right\">" + sReferenceID + "</span></div>\n" +
            "<div>" + sSerialNumberTitle + ":" + "<span style=\"float:right\">" + sSerialNumber + "</span></div>\n" +
            "<div>" + sDateTimeTakenTitle + ":" + "<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n" +
            "<hr>\n" +
            "<p><center><b>" + sVacuumgaugeRecordReportTitle + "</b></center></p>\n" +
            "<hr>\n" +
            "<div>" + sVacuumgaugeTitle + ":<span style=\"float:right; \"> " + currentReading.dVacuumgaugeReadingValue + " " + currentReading.dVacuumgaugeReadingUnit + "</span></div>\n" +
            "<hr>\n" +
            "<div><center>" + sGPSLocation + "</center></div>\n" +
            "<div><center>" + sGPSAccuracy + "</center></div>\n" +
            "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +
            "<hr>\n";
            return html;
        }

        #endregion

        #region Vacuumgauge Record Report

        /// <summary>
        /// Same layout as the single-reading report, but it shows the record time and the start and
        /// end values, each with the reading unit.
        /// </summary>
        public string GetVacuumRecordReportInHtml()
        {
            // Uses the same header as the single-reading HTML, but without the outer div's style
            // differing. The record time row has no unit appended, while the start and end rows
            // each do.
            string html = "<div style=\"width: 100%\">\n" +
                "<h1><center>" + sDeviceType + "</center></h1>\n" +
                "<hr>\n";
            // An empty job ID leaves out its row. Any other value, including null, writes the row.
            if (sJobID != "")
            {
                html += "<div>" + sJobIDTitle + ":" + "<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            // The date row uses an interpolated string, but it yields the same markup as the
            // concatenated rows around it.
            html += "<div>" + sReferenceIDTitle + ":" + "<span style=\"float:right\">" + sReferenceID + "</span></div>\n" +
            "<div>" + sSerialNumberTitle + ":" + "<span style=\"float:right\">" + sSerialNumber + "</span></div>\n" +
            $"<div>{sDateTimeTakenTitle}:<span style=\"float:right\">{sDateTimeReadingTaken}</span></div>\n" +
            "<hr>\n" +
            "<p><center><b>" + sVacuumgaugeRecordReportTitle + "</b></center></p>\n" +
            "<hr>\n" +
            "<div>" + sVacuumgaugeRecordTime + ":<span style=\"float:right; \"> " + currentReading.dVacuumgaugeRecordTime + "</span></div>\n" +
            "<div>" + sVacuumgaugeRecordStartTitle + ":<span style=\"float:right; \"> " + currentReading.dVacuumgaugeRecordStartValue + " " + currentReading.dVacuumgaugeReadingUnit + "</span></div>\n" +
            "<div>" + sVacuumgaugeRecordEndTitle + ":<span style=\"float:right; \"> " + currentReading.dVacuumgaugeRecordEndValue + " " + currentReading.dVacuumgaugeReadingUnit + "</span></div>\n" +
            "<hr>\n" +
            "<hr>\n" +
            "<div><center>" + sGPSLocation + "</center></div>\n" +
            "<div><center>" + sGPSAccuracy + "</center></div>\n" +
            "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +
            "<hr>\n";
            return html;
        }

        #endregion

        #region Vacuumgauge Report for BLE Printer

        /// <summary>
        /// Produces plain text for a 32-character-wide printer. The dashed separators are 32
        /// characters long, and every centred line passes 32 as its width. The same readingType
        /// test both chooses the section title and decides whether the record rows or the single
        /// value row is written.
        /// </summary>
        public string GetVacuumgaugeReportForBLEPrinter()
        {
            // bFormatTempForPrinter is set for the whole time the report text is built, and
            // cleared just before it is returned. Keep every piece of string building between
            // these two assignments.
            bFormatTempForPrinter = true;
            string report = "";
            // The device type goes on its own centred line, followed by a blank line and a
            // full-width separator.
            report += ReturnCenteredString(32, sDeviceType) +
            "\n" +
            "--------------------------------\n";
            // The job row is written only for a non-empty job ID, with a space after the colon as
            // in the other rows.
            if (sJobID != "")
            {
                report += sJobIDTitle + ": " + sJobID + "\n";
            }
            // The date title and the date value go on separate lines instead of one label-value
            // line.
            report += sReferenceIDTitle + ": " + sReferenceID + "\n" +
            sSerialNumberTitle + ": " + sSerialNumber + "\n" +
            sDateTimeTakenTitle + ":\n" +
            sDateTimeReadingTaken + "\n" +
            "--------------------------------\n" +
            ReturnCenteredString(32, Resources.Enums.READINGTYPE.LISTVACUUMGAUGE == readingType ? sVacuumgaugeRecordReportTitle : sVacuumgaugeReportTitle) + "\n" +
            "--------------------------------\n" +
            "\n";
            // The same test as the title above, so the heading and the body always match. A record
            // prints time, start and end lines, and anything else prints one value line.
            if (Resources.Enums.READINGTYPE.LISTVACUUMGAUGE == readingType)
            {
                report += sVacuumgaugeRecordTime + ": " + currentReading.dVacuumgaugeRecordTime + "\n" +
                sVacuumgaugeRecordStartTitle + ": " + currentReading.dVacuumgaugeRecordStartValue + " " + currentReading.dVacuumgaugeReadingUnit + "\n" +
                sVacuumgaugeRecordEndTitle + ": " + currentReading.dVacuumgaugeRecordEndValue + " " + currentReading.dVacuumgaugeReadingUnit + "\n";
            }
            else
            {
                report += sVacuumgaugeTitle + ": " + currentReading.dVacuumgaugeReadingValue + " " + currentReading.dVacuumgaugeReadingUnit + "\n";
            }
            // The footer uses sGPSLocationForPrinter and sReportProducedWithAppLocation, not the
            // location and the title-plus-location pair used by the HTML reports. Two trailing
            // blank lines end the report.
            report += "\n" +
            "--------------------------------\n" +
            ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
            ReturnCenteredString(32, sGPSAccuracy) + "\n" +
            ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
            "--------------------------------\n" +
            "\n" +
            "\n";
            bFormatTempForPrinter = false;
            return report;
        }

        #endregion

        #region Vacuumgauge Report for CSV Exporter

        /// <summary>
        /// Appends to whatever the caller's builder already holds and never clears it, so this
        /// report can follow other output. Each row joins its fields with commas, and
        /// AppendLine("") writes an empty row between sections.
        /// </summary>
        public void CreateVacuumgaugeReportCSV(StringBuilder asbOutput)
        {
            asbOutput.AppendLine(sDeviceType);
            asbOutput.AppendLine("");
            // The job row is left out only when the job ID is an empty string.
            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");
            // LISTVACUUMGAUGE chooses the record section, the same test the printer report uses.
            // Start and end rows have three columns (title, value, unit), and the time row has
            // two.
            if (Resources.Enums.READINGTYPE.LISTVACUUMGAUGE == readingType)
            {
                // The record section heading here is sVacuumgaugeRecordTitle, not the
                // sVacuumgaugeRecordReportTitle used by the printer and HTML reports.
                asbOutput.AppendLine(sVacuumgaugeRecordTitle);
                asbOutput.AppendLine("");
                asbOutput.AppendLine(sVacuumgaugeRecordTime + "," + currentReading.dVacuumgaugeRecordTime);
                asbOutput.AppendLine(sVacuumgaugeRecordStartTitle + "," + currentReading.dVacuumgaugeRecordStartValue + "," + currentReading.dVacuumgaugeReadingUnit);
                asbOutput.AppendLine(sVacuumgaugeRecordEndTitle + "," + currentReading.dVacuumgaugeRecordEndValue + "," + currentReading.dVacuumgaugeReadingUnit);
            }
            else
            {
                // A non-record reading writes one row: title, value and unit in three columns.
                asbOutput.AppendLine(sVacuumgaugeReportTitle);
                asbOutput.AppendLine("");
                asbOutput.AppendLine(sVacuumgaugeTitle + "," + currentReading.dVacuumgaugeReadingValue + "," + currentReading.dVacuumgaugeReadingUnit);
            }
            asbOutput.AppendLine("");
            // The location and accuracy are written as single-column rows with no empty check, so
            // an empty value still adds a blank line. The last row pairs the app-location title
            // with its value.
            asbOutput.AppendLine(sGPSLocation);
            asbOutput.AppendLine(sGPSAccuracy);
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }

        #endregion
    }
}
