/*
 * Lays out parts of a multi point or manometer report in two forms: drawn onto a PdfSharp page,
 * and written as comma separated lines into a StringBuilder. Each ...ToPDF method has a ...ToCSV
 * partner that writes the same fields in the same order. The PDF methods share one layout: text
 * runs between 10% and 90% of the page width, each method draws downward from a Y cursor, and each
 * returns the advanced cursor. The caller passes the header's return value into a pressure section
 * and then into the footer. Customer and reading values come from the models passed in, while
 * company, engineer and location values are read from App.SettingsData.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SkiaSharp;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DorviRen.Interfaces;
using DorviRen.Models;
using DorviRen.Resources;
using Xamarin.Forms;
using static System.Net.Mime.MediaTypeNames;
using Xamarin.Essentials;
using Application = Xamarin.Forms.Application;
using DorviRen.Resources.Enums;
using Microsoft.Graph;
using Newtonsoft.Json;
namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {
        /// <summary>
        /// Draws the shared report header from the page top and returns the Y position where the
        /// next section should start, so callers must chain that value into the next Add...ToPDF
        /// call. The title names the device from its description, as the CSV header does.
        /// </summary>
        public static double AddSP341OrSP323MultiPointFullReportHeaderToPDF(ref XGraphics gfx, PdfPage page, DEVICETYPE deviceType, JobModel jobDetails)
        {
            string sReportTitle = deviceType.Description() + " Multi Point Report";
            // The font family is supplied per platform through DependencyService, and every font
            // in this method uses it, so title and body text stay in the same family.
            string sDefaultSystemFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            int iDefaultFontSize = 14;
            int iReportTitleFontSize = 25;

            XFont xFontDefault = new XFont(sDefaultSystemFont, iDefaultFontSize);
            XFont xFontReportTitle = new XFont(sDefaultSystemFont, iReportTitleFontSize, XFontStyle.Bold);

            // Only xOffset, ldImagePositionX, ldTextWidth and ldColumnWidth affect the drawing
            // below; the cursor starts at xOffset, so the top margin equals 5% of the page width.
            var ldCurrentYCursorPosition = 0.0;
            // Worked example for a page 600 points wide: xOffset is 30, the left edge
            // ldImagePositionX is 60, the right edge ldTextWidth is 540, and ldColumnWidth is 480.
            // Every rectangle in this method spans 60 to 540.
            var xOffset = page.Width * 0.05;
            var ldImagePositionX = page.Width * 0.10;
            var ldTextWidth = page.Width - (page.Width * 0.10);
            var ldColumnWidth = ldTextWidth - ldImagePositionX;
            var ldRemainingTextWidth = 0.0;
            var ldRemainingTextHeight = 0.0;
            var ldImageHeight = 0.0;

            // The title font height sets the height of the whole top row, and both logos are
            // scaled to exactly this height.
            var ldHeight = xFontReportTitle.Height;
            ldCurrentYCursorPosition = xOffset;

            //The custom company logo
            XImage image = null;
            Stream stream;
            // The bundled icon is read from the assembly that holds App. If the resource name
            // doesn't match, the stream is null and no left logo is drawn.
            var assembly = typeof(App).GetTypeInfo().Assembly;

            //Company Logo (top left)
            stream = assembly.GetManifestResourceStream("DorviRen.Resources.icon.png");
            if (stream != null)
            {
                image = XImage.FromStream(stream);
            }
            if (image != null)
            {
                //get image scale
                ldImageHeight = image.PointHeight;
                var ldImageWidth = image.PointWidth;

                var ldImageColumnHeight = ldHeight;
                var ldImageColumnWidth = ldColumnWidth / 3;//max 1/3rd of page for Image

                // The image is scaled by height alone, keeping its aspect ratio. Example: a title
                // height of 30 and an image 100 points high and 200 wide give a scale of 0.3, so
                // it is drawn 30 high and 60 wide.
                var ldScale = ldImageColumnHeight / ldImageHeight;

                var ldActualImageHeight = ldImageColumnHeight;
                var ldActualImageWidth = ldImageWidth * ldScale;

                var ldImagePositionY = ldCurrentYCursorPosition;
                // The bundled logo is drawn with its left edge on the left text margin.
                var ldImageXOffset = ldImagePositionX;
                if (image != null)
                    gfx.DrawImage(image, new XRect(ldImageXOffset, ldImagePositionY, ldActualImageWidth, ldActualImageHeight));
            }

            // The cursor is set back to the top, so the title is drawn on the same row as the
            // logos. It is centred across the full column, and the logos sit at its left and right
            // ends.
            ldHeight = xFontReportTitle.Height;
            ldCurrentYCursorPosition = xOffset;

            gfx.DrawString(sReportTitle, xFontReportTitle, XBrushes.Black,
            new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight),
            XStringFormats.Center);

            //The custom company logo
            if (App.SettingsData.byteArrayCompanyLogoPng != null)
            {
                // The custom logo also starts at the top row, so it shares the row with the title
                // rather than taking a new line.
                ldHeight = xFontReportTitle.Height;
                ldCurrentYCursorPosition = xOffset;

                // The logo is kept in settings as PNG bytes and read through a MemoryStream; the
                // scaling below matches the bundled icon's.
                image = XImage.FromStream(new MemoryStream(App.SettingsData.byteArrayCompanyLogoPng));


                //get image scale
                ldImageHeight = image.PointHeight;
                var ldImageWidth = image.PointWidth;

                var ldImageColumnHeight = ldHeight;
                var ldImageColumnWidth = ldColumnWidth / 3;//max 1/3rd of page for Image

                var ldScale = ldImageColumnHeight / ldImageHeight;

                var ldActualImageHeight = ldImageColumnHeight;
                var ldActualImageWidth = ldImageWidth * ldScale;

                var ldImagePositionY = ldCurrentYCursorPosition;
                // The custom logo is right aligned: subtracting its scaled width from ldTextWidth
                // puts its right edge on the 90% margin. Example: a right edge of 540 and a width
                // of 60 give an x of 480.
                var ldImageXOffset = ldTextWidth - ldActualImageWidth;
                gfx.DrawImage(image, new XRect(ldImageXOffset, ldImagePositionY, ldActualImageWidth, ldActualImageHeight));
            }

            // The cursor moves down one title height whether or not any logo was drawn, so the
            // layout below never depends on the logos.
            ldCurrentYCursorPosition += ldHeight;

            ldCurrentYCursorPosition += 15;

            //draw a large line from left to right
            gfx.DrawLine(XPens.Black, ldImagePositionX, ldCurrentYCursorPosition, ldTextWidth, ldCurrentYCursorPosition);

            //after the big thick line draw a small gap
            ldCurrentYCursorPosition += 15;

            // All address rows use the body font height. Customer fields go in the left half and
            // company fields in the right half of the same rectangle, aligned CenterLeft and
            // CenterRight.
            ldHeight = xFontDefault.Height;

            // A null field is drawn as an empty string, and the cursor still moves down, so every
            // address row takes its line even when both sides are blank.
            gfx.DrawString(jobDetails.sCustomerName ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(App.SettingsData.sCompanyName ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            gfx.DrawString(jobDetails.sCustomerAddress1 ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(App.SettingsData.sCompanyAddress1 ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            gfx.DrawString(jobDetails.sCustomerAddress2 ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(App.SettingsData.sCompanyAddress2 ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            gfx.DrawString(jobDetails.sCustomerTown ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(App.SettingsData.sCompanyTown ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            gfx.DrawString(jobDetails.sCustomerCounty ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(App.SettingsData.sCompanyCounty ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            gfx.DrawString(jobDetails.sCustomerPostcode ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(App.SettingsData.sCompanyPostcode ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            gfx.DrawString(jobDetails.sCustomerCountry ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(App.SettingsData.sCompanyCountry ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            //for company we will draw this identical
            gfx.DrawString(ReadingHelper.sEngineerNameTitle + ": " + App.SettingsData.sEngineerName, xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            // The engineer line has no ?? fallback because string concatenation turns a null name
            // into empty text; only the right column is used on this row.
            ldCurrentYCursorPosition += ldHeight;

            //draw Gas Safe and ID card in engineer column (right)
            ldHeight = xFontDefault.Height;
            // The Gas Safe row is written only when the location is the United Kingdom and a
            // number is set. Otherwise the cursor doesn't move, and everything below shifts up one
            // line.
            if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && !String.IsNullOrEmpty(App.SettingsData.sEngineerGasSafeRegNo))
            {
                gfx.DrawString(ReadingHelper.sGasSafeRegNoTitle + ": " + App.SettingsData.sEngineerGasSafeRegNo, xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
                ldCurrentYCursorPosition += ldHeight;
            }
            ldHeight = xFontDefault.Height;
            // The ID card row follows the same rule as the Gas Safe row, so zero, one or two
            // engineer registration rows may appear.
            if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && !String.IsNullOrEmpty(App.SettingsData.sEngineerIDCardNo))
            {
                gfx.DrawString(ReadingHelper.sIDCardNoTitle + ": " + App.SettingsData.sEngineerIDCardNo, xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
                ldCurrentYCursorPosition += ldHeight;
            }

            //draw Name and OFTEC stuff under name signature legend (above)
            ldHeight = xFontDefault.Height;
            // The signed-off name is always drawn on the left. The OFTEC number shares this row on
            // the right, and the cursor advances once for the row whether or not OFTEC was drawn.
            gfx.DrawString(jobDetails.sSignedOffName ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && !String.IsNullOrEmpty(App.SettingsData.sEngineerOFTECRegNo))
            {
                gfx.DrawString(ReadingHelper.sOFTECRegNoTitle + ": " + App.SettingsData.sEngineerOFTECRegNo, xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            }
            ldCurrentYCursorPosition += ldHeight;

            //add some gap inbetween sections
            ldCurrentYCursorPosition += 5;

            //should all be one signature box but not, long-winded reason for this
            //but just because lines are the same height when printing differently for some reason
            //decreasing height by 5 here fixes that
            var ldHeightFAT = ldHeight - 5;

            //internal signature here so 4 lines
            var ldSignatureBoxHeight = ldHeightFAT * 4;
            // Each signature box is one third of the column wide and four reduced lines high.
            // Example: a body font height of 16 gives (16 - 5) * 4 = 44 points of height, and a
            // 480 column gives a box 160 wide.
            var ldSignatureBoxWidth = ldColumnWidth / 3;
            var ldSignatureBoxX = ldImagePositionX;
            var ldSignatureBoxY = ldCurrentYCursorPosition;

            // Five points are used, the last repeating the first, so DrawLines closes the outline
            // back to its start corner.
            var signatureBoxPoints = new XPoint[5];
            signatureBoxPoints[0] = new XPoint(ldSignatureBoxX, ldSignatureBoxY);
            signatureBoxPoints[1] = new XPoint(ldSignatureBoxX + ldSignatureBoxWidth, ldSignatureBoxY);
            signatureBoxPoints[2] = new XPoint(ldSignatureBoxX + ldSignatureBoxWidth, ldSignatureBoxY + ldSignatureBoxHeight);
            signatureBoxPoints[3] = new XPoint(ldSignatureBoxX, ldSignatureBoxY + ldSignatureBoxHeight);
            signatureBoxPoints[4] = new XPoint(ldSignatureBoxX, ldSignatureBoxY);

            // The outline is drawn whether or not there is signature data, so an unsigned report
            // still shows an empty box.
            gfx.DrawLines(XPens.Black, signatureBoxPoints);

            if (!String.IsNullOrEmpty(jobDetails.sSignedOffSignatureData))
            {
                // The signature is stored as JSON. A JSON null gives a null result, which is
                // replaced with an empty SignatureModel so DrawSignature always gets an object.
                var signature = JsonConvert.DeserializeObject<SignatureModel>(jobDetails.sSignedOffSignatureData) ?? new SignatureModel();

                // DrawSignature gets the same rectangle as the outline, so the strokes are fitted
                // inside the box just drawn.
                var signatureArea = new Rectangle(ldSignatureBoxX, ldSignatureBoxY, ldSignatureBoxWidth, ldSignatureBoxHeight);
                DrawSignature(ref gfx, signature, signatureArea);
            }

            //COMPANY signature to the right
            signatureBoxPoints[0] = new XPoint(ldTextWidth - ldSignatureBoxWidth, ldSignatureBoxY);
            // The same point array is reused for the company box, which is right aligned so that
            // its right side lies on ldTextWidth; both boxes share the same Y and size.
            signatureBoxPoints[1] = new XPoint(ldTextWidth, ldSignatureBoxY);
            signatureBoxPoints[2] = new XPoint(ldTextWidth, ldSignatureBoxY + ldSignatureBoxHeight);
            signatureBoxPoints[3] = new XPoint(ldTextWidth - ldSignatureBoxWidth, ldSignatureBoxY + ldSignatureBoxHeight);
            signatureBoxPoints[4] = new XPoint(ldTextWidth - ldSignatureBoxWidth, ldSignatureBoxY);

            gfx.DrawLines(XPens.Black, signatureBoxPoints);

            if (!String.IsNullOrEmpty(App.SettingsData.sEngineerSignatureData))
            {
                // The engineer's signature comes from settings, not from the job, so the same
                // stored signature appears on every report.
                var signature = JsonConvert.DeserializeObject<SignatureModel>(App.SettingsData.sEngineerSignatureData) ?? new SignatureModel();

                var signatureArea = new Rectangle(ldTextWidth - ldSignatureBoxWidth, ldSignatureBoxY, ldSignatureBoxWidth, ldSignatureBoxHeight);
                DrawSignature(ref gfx, signature, signatureArea);
            }
           
            //extend this depending on number of lines required
            ldCurrentYCursorPosition += ldSignatureBoxHeight;

            // The cursor has already moved past the boxes by their height; this adds a gap before
            // the separator line.
            ldCurrentYCursorPosition += 15;

            //draw a large line from left to right
            gfx.DrawLine(XPens.Black, ldImagePositionX, ldCurrentYCursorPosition, ldTextWidth, ldCurrentYCursorPosition);
           
            ldCurrentYCursorPosition += 5;

            //jobid centred
            ldHeight = xFontDefault.Height;
            // The job ID line has no ?? fallback because concatenation turns null into empty text;
            // only the title is shown if there is no ID.
            gfx.DrawString(ReadingHelper.sJobIDTitle + ": " + jobDetails.sJobID, xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.Center);
            ldCurrentYCursorPosition += ldHeight;

            ldCurrentYCursorPosition += 5;

            //draw a large line from left to right
            gfx.DrawLine(XPens.Black, ldImagePositionX, ldCurrentYCursorPosition, ldTextWidth, ldCurrentYCursorPosition);

            ldCurrentYCursorPosition += 5;

            // The returned Y is below the last separator and its 5 point gap, and the next section
            // must start drawing there.
            return ldCurrentYCursorPosition;
        }

        /// <summary>
        /// Writes the CSV form of the header. Each row places the customer value in column one and
        /// the company value in column three, leaving column two empty.
        /// </summary>
        public static void AddSP341OrSP323MultiPointFullReportHeaderToCSV(DEVICETYPE deviceType, JobModel jobDetails, StringBuilder asbOutput)
        {
            // The CSV title ends in " Report", while the PDF title ends in " Multi Point Report".
            asbOutput.AppendLine(deviceType.Description() + " Report");
            //report blank line
            asbOutput.AppendLine("");

            //these should always be same
            asbOutput.AppendLine(jobDetails.sCustomerName + ",," + App.SettingsData.sCompanyName);
            // Commas inside any field aren't escaped, so an address holding a comma spreads over
            // extra columns.
            asbOutput.AppendLine(jobDetails.sCustomerAddress1 + ",," + App.SettingsData.sCompanyAddress1);
            asbOutput.AppendLine(jobDetails.sCustomerAddress2 + ",," + App.SettingsData.sCompanyAddress2);
            asbOutput.AppendLine(jobDetails.sCustomerTown + ",," + App.SettingsData.sCompanyTown);
            asbOutput.AppendLine(jobDetails.sCustomerCounty + ",," + App.SettingsData.sCompanyCounty);
            asbOutput.AppendLine(jobDetails.sCustomerPostcode + ",," + App.SettingsData.sCompanyPostcode);
            asbOutput.AppendLine(jobDetails.sCustomerCountry + ",," + App.SettingsData.sCompanyCountry);

            //report blank line
            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sEngineerNameTitle + "," + App.SettingsData.sEngineerName);
            // Unlike the PDF, these two UK rows are written whenever the location is the United
            // Kingdom, even if the number is empty, leaving a title with a blank value.
            if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                asbOutput.AppendLine(ReadingHelper.sGasSafeRegNoTitle + "," + App.SettingsData.sEngineerGasSafeRegNo);
            if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                asbOutput.AppendLine(ReadingHelper.sIDCardNoTitle + "," + App.SettingsData.sEngineerIDCardNo);

            //report blank line
            asbOutput.AppendLine("");

            // The job ID is the last header row, followed by a blank line that separates it from
            // the reading section appended next.
            asbOutput.AppendLine(ReadingHelper.sJobIDTitle + "," + jobDetails.sJobID);

            //report blank line
            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the closing location lines and a final separator starting at the given Y, and
        /// returns the Y below them in the same way as the header.
        /// </summary>
        public static double AddSP341OrSP323MultiPointFullReportFooterToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, PdfDocument document, ReadingModel reading)
        {
            var sDefaultSystemFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            var iDefaultFontSize = 14;

            XFont xFontDefault = new XFont(sDefaultSystemFont, iDefaultFontSize);

            double ldCurrentYCursorPosition = adCurrentYCursorPosition;
            var xOffset = (page.Width) * 0.05;
            var ldImagePositionX = page.Width * 0.10;
            var ldTextWidth = page.Width - (page.Width * 0.10);
            var ldColumnWidth = ldTextWidth - ldImagePositionX;
            var ldRemainingTextWidth = 0.0;
            var ldRemainingTextHeight = 0.0;
            var ldHeight = ldRemainingTextHeight;
            var ldImageHeight = 0.0;

            // Only an empty string skips this row. A null location passes the test and is drawn as
            // empty text, and the cursor still advances by one line.
            if (reading.sGPSLocation != "")
            {
                ldHeight = xFontDefault.Height;
                gfx.DrawString(reading.sGPSLocation ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.Center);
                ldCurrentYCursorPosition += ldHeight;
            }

            ldHeight = xFontDefault.Height;
            // The accuracy row is always drawn, even when empty, so the footer is at least two
            // rows plus the separator.
            gfx.DrawString(reading.sGPSAccuracy ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.Center);
            ldCurrentYCursorPosition += ldHeight;

            ldHeight = xFontDefault.Height;
            // The app location is shown together with its title, centred, like the other footer
            // rows.
            gfx.DrawString(ReadingHelper.sReportProducedWithAppLocationSetToTitle + ": " + reading.sAppLocation, xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.Center);
            ldCurrentYCursorPosition += ldHeight;

            ldCurrentYCursorPosition += 5;

            //draw a large line from left to right
            gfx.DrawLine(XPens.Black, ldImagePositionX, ldCurrentYCursorPosition, ldTextWidth, ldCurrentYCursorPosition);

            ldCurrentYCursorPosition += 5;

            // Example: from a start Y of 500 with a body font height of 16 and all three rows
            // drawn, the return value is 500 + 48 + 5 + 5 = 558.
            return ldCurrentYCursorPosition;
        }

        /// <summary>
        /// The CSV footer follows the PDF footer's rules: a location row is skipped only for an
        /// empty string, and the accuracy and app location rows are always written.
        /// </summary>
        public static void AddSP341OrSP323MultiPointFullReportFooterToCSV(ReadingModel reading, StringBuilder asbOutput)
        {

            if (reading.sGPSLocation != "")
                asbOutput.AppendLine(reading.sGPSLocation ?? "");
            asbOutput.AppendLine(reading.sGPSAccuracy ?? "");
            asbOutput.AppendLine(ReadingHelper.sReportProducedWithAppLocationSetToTitle + "," + reading.sAppLocation);
        }

        /// <summary>
        /// Draws a live pressure block: serial number and time taken, a centred title between two
        /// separators, then the pressure value with 10 point gaps above and below it. Returns the Y
        /// to continue from.
        /// </summary>
        public static double AddManometerLivePressureReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            XFont xFontDefault = new XFont(DependencyService.Get<ISystemHelper>().GetDefaultSystemFont(), 14);

            double ldCurrentYCursorPosition = adCurrentYCursorPosition;
            var xOffset = (page.Width) * 0.05;
            var ldImagePositionX = page.Width * 0.10;
            var ldTextWidth = page.Width - (page.Width * 0.10);
            var ldColumnWidth = ldTextWidth - ldImagePositionX;
            var ldRemainingTextWidth = 0.0;
            var ldRemainingTextHeight = 0.0;
            var ldHeight = ldRemainingTextHeight;
            var ldImageHeight = 0.0;
            
            ldHeight = xFontDefault.Height;
            // Label and value share one rectangle: the label is drawn CenterLeft and the value
            // CenterRight, so they sit at opposite margins on the same row.
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(reading.sSerialNumber ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            ldHeight = xFontDefault.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            // ReadingHelper formats the time taken from the reading, and a null result is drawn as
            // empty text.
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            ldCurrentYCursorPosition += 5;

            //draw a large line from left to right
            gfx.DrawLine(XPens.Black, ldImagePositionX, ldCurrentYCursorPosition, ldTextWidth, ldCurrentYCursorPosition);

            ldCurrentYCursorPosition += 5;

            ldHeight = xFontDefault.Height;
            gfx.DrawString(ReadingHelper.sLivePressureReportTitle ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.Center);
            ldCurrentYCursorPosition += ldHeight;

            ldCurrentYCursorPosition += 5;

            //draw a large line from left to right
            gfx.DrawLine(XPens.Black, ldImagePositionX, ldCurrentYCursorPosition, ldTextWidth, ldCurrentYCursorPosition);

            // The pressure row gets 10 points of space above and below it, double the 5 point gaps
            // used around the other separators, which sets it apart inside its lines.
            ldCurrentYCursorPosition += 10;

            ldHeight = xFontDefault.Height;
            gfx.DrawString(ReadingHelper.sPressureTitle + ":", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            // The pressure is formatted by ReadingHelper in the units currently chosen, so the
            // same reading may read differently depending on that setting; it is drawn in black
            // here.
            gfx.DrawString(ReadingHelper.GetPressureReadingCurrentUnits(reading) ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            ldCurrentYCursorPosition += 10;

            //draw a large line from left to right
            gfx.DrawLine(XPens.Black, ldImagePositionX, ldCurrentYCursorPosition, ldTextWidth, ldCurrentYCursorPosition);

            ldCurrentYCursorPosition += 5;

            // Example: from Y 300 with a font height of 16, the return value is 300 + 32 + 5 + 5 +
            // 16 + 5 + 10 + 16 + 10 + 5 = 404.
            return ldCurrentYCursorPosition;
        }

        /// <summary>
        /// Writes the same fields as the live pressure PDF block: label and value become two comma
        /// separated columns, and blank lines stand in for the separators.
        /// </summary>
        public static void AddManometerLivePressureReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {

            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            //report blank line
            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sLivePressureReportTitle ?? "");

            //report blank line
            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sPressureTitle +  "," + ReadingHelper.GetPressureReadingCurrentUnits(reading));

            //report blank line
            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws a working pressure block with the same layout as the live pressure block, plus a
        /// coloured pressure value and a centred standards line below it before the closing
        /// separator.
        /// </summary>
        public static double AddManometerWorkingPressureReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, ReadingModel reading)
        {
            XFont xFontDefault = new XFont(DependencyService.Get<ISystemHelper>().GetDefaultSystemFont(), 14);

            double ldCurrentYCursorPosition = adCurrentYCursorPosition;
            var xOffset = (page.Width) * 0.05;
            var ldImagePositionX = page.Width * 0.10;
            var ldTextWidth = page.Width - (page.Width * 0.10);
            var ldColumnWidth = ldTextWidth - ldImagePositionX;
            var ldRemainingTextWidth = 0.0;
            var ldRemainingTextHeight = 0.0;
            var ldHeight = ldRemainingTextHeight;
            var ldImageHeight = 0.0;

            ldHeight = xFontDefault.Height;
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(reading.sSerialNumber ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            ldHeight = xFontDefault.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            ldCurrentYCursorPosition += 5;

            //draw a large line from left to right
            gfx.DrawLine(XPens.Black, ldImagePositionX, ldCurrentYCursorPosition, ldTextWidth, ldCurrentYCursorPosition);

            ldCurrentYCursorPosition += 5;

            ldHeight = xFontDefault.Height;
            gfx.DrawString(ReadingHelper.sWorkingPressureReportTitle ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.Center);
            ldCurrentYCursorPosition += ldHeight;

            ldCurrentYCursorPosition += 5;

            //draw a large line from left to right
            gfx.DrawLine(XPens.Black, ldImagePositionX, ldCurrentYCursorPosition, ldTextWidth, ldCurrentYCursorPosition);

            ldCurrentYCursorPosition += 10;

            ldHeight = xFontDefault.Height;

            gfx.DrawString(ReadingHelper.sPressureTitle + ":", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterLeft);
            // Unlike every other value in this file, the pressure is drawn with a brush chosen by
            // ReadingHelper for this reading, so its colour can change from reading to reading.
            gfx.DrawString(ReadingHelper.GetPressureReadingCurrentUnits(reading) ?? "", xFontDefault, ReadingHelper.GetPDFWorkingPressureTextColor(reading), new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.CenterRight);
            ldCurrentYCursorPosition += ldHeight;

            // Only 5 points separate the pressure row from the standards line, so the two read as
            // one group inside the separators.
            ldCurrentYCursorPosition += 5;

            ldHeight = xFontDefault.Height;
            // The standards line text depends on the reading, and a null result is drawn as empty
            // text while still taking up a row.
            gfx.DrawString(ReadingHelper.GetWorkingPressureStandardsTitle(reading) ?? "", xFontDefault, XBrushes.Black, new XRect(ldImagePositionX, ldCurrentYCursorPosition, ldColumnWidth, ldHeight), XStringFormats.Center);
            ldCurrentYCursorPosition += ldHeight;

            ldCurrentYCursorPosition += 10;

            //draw a large line from left to right
            gfx.DrawLine(XPens.Black, ldImagePositionX, ldCurrentYCursorPosition, ldTextWidth, ldCurrentYCursorPosition);

            ldCurrentYCursorPosition += 5;

            // Example: from Y 300 with a font height of 16, the return value is 300 + 32 + 10 + 16
            // + 10 + 16 + 5 + 16 + 10 + 5 = 420.
            return ldCurrentYCursorPosition;
        }


        /// <summary>
        /// Mirrors the working pressure PDF block. The colour can't be carried into CSV, so only
        /// the pressure text and the standards line are written.
        /// </summary>
        public static void AddManometerWorkingPressureReportToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            //report blank line
            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sWorkingPressureReportTitle ?? "");

            //report blank line
            asbOutput.AppendLine("");

            asbOutput.AppendLine(ReadingHelper.sPressureTitle + "," + ReadingHelper.GetPressureReadingCurrentUnits(reading));
            // The standards line is written as a single column row directly under the pressure
            // row, with no blank line between them.
            asbOutput.AppendLine(ReadingHelper.GetWorkingPressureStandardsTitle(reading) ?? "");

            //report blank line
            asbOutput.AppendLine("");
        }
    }
}
