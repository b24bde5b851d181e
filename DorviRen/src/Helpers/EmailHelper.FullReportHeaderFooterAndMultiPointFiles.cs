/*
 * Builds the shared header and footer of a full report twice: once as drawing on a PdfSharp page
 * and once as comma-separated text lines. It also saves an SP341 multi-point report as a PDF or
 * CSV file in the external cache directory. The PDF methods take a cursor in points from the page
 * top and return the new cursor, so a caller chains header, body and footer by passing each return
 * value to the next call. Customer and job fields come from JobModel, while company, engineer and
 * location fields are read from App.SettingsData at drawing time. Both save methods pick the first
 * free file name by appending a counter and hand that name back through the ref parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

using PdfSharp.Drawing;
using PdfSharp.Pdf;

using DorviRen.Resources.Enums;

using Xamarin.Forms;
using DorviRen.Interfaces;
using DorviRen.Models;
using Xamarin.Essentials;

using Acr.UserDialogs;
using Newtonsoft.Json;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {
        /// <summary>
        /// Draws, in order, the title row with icon and optional company logo, the customer and
        /// company address block, engineer details, two signature boxes and the job and reference
        /// IDs. Returns the y position just below the last divider. The graphics context is drawn
        /// on in place, and page supplies only the dimensions used for margins and column widths.
        /// </summary>
        public static double AddFullReportHeaderToPDF(ref XGraphics gfx, PdfPage page, ReadingModel reading, JobModel jobDetails, bool abSmallFont = false)
        {
            ISystemHelper systemHelper = DependencyService.Get<ISystemHelper>();
            string fontName = systemHelper.GetDefaultSystemFont();

            // fontSize sets the body text and fontHeight sets the bold title font size.
            // Superheat-and-subcooling readings always get a 25 point title with 14 point body
            // text, even when abSmallFont is set. Otherwise small mode gives 10 and 30, and the
            // default is 14 and 35.
            Int32 fontSize = 14;
            Int32 fontHeight = 35;

            if(reading.readingType == READINGTYPE.SUPERHEATANDSUBCOOLING)
            {
                fontHeight = 25;
            }
            else if (abSmallFont)
            {
                fontSize = 10;
                fontHeight = 30;
            }

            XFont font = new XFont(fontName, fontSize);
            XFont titleFont = new XFont(fontName, fontHeight, XFontStyle.Bold);

            double yCoord = 0;
            // The top margin is one percent of the page height, for example 8.42 points on an 842
            // point tall page.
            double lessTopMarginSpace = (double)page.Height/100*(1);

            if(reading.deviceType == DEVICETYPE.SP620 || reading.deviceType == DEVICETYPE.BT608)
            {
                if (reading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    lessTopMarginSpace = (double)page.Height / 100 * (1);
                }
            }

            // Content is inset ten percent on each side; on a 595 point wide page, xLeft is 59.5,
            // xRight is 535.5 and xWidth is 476.
            double xLeft = (double)page.Width/100*10;
            double xRight = (double)page.Width - ((double)page.Width/100*10);
            double xWidth = xRight - xLeft;

            double fontH = 0;

            double titleFontH = 0;
            double imgH = 0;
            double imgW = 0;
            double wScaleFactor = 0;
            double adFinalTitleImageW = 0;
            double adFinalTitleImageH = 0;
            double ldCompanyImageW = 0;

            titleFontH = titleFont.Height;
            


            // Only the default 35 point title takes this reduction, so the icon and logo are drawn
            // 14 points shorter than the title line height.
            if (!abSmallFont && reading.readingType != READINGTYPE.SUPERHEATANDSUBCOOLING)
            {
                titleFontH -= 14;
            }


            yCoord = lessTopMarginSpace;

            XImage icon = null;
            // The icon is an embedded resource in the App assembly; when the stream is null, no
            // icon is drawn and the rest of the title row is laid out as usual.
            System.IO.Stream imageStream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("DorviRen.Resources.icon.png");
            if (imageStream != null)
	        {
		        icon = XImage.FromStream(imageStream);
	        }

            if (icon != null)
            {
                imgH = icon.PointHeight;
                imgW = icon.PointWidth;

                // The icon is scaled to the title height with its aspect ratio kept: a 64 by 32
                // point image with a 26 point target gets factor 0.8125 and a width of 52.
                adFinalTitleImageH = titleFontH;
                wScaleFactor = adFinalTitleImageH / imgH;
                adFinalTitleImageW = imgW * wScaleFactor;
                
                gfx.DrawImage(icon, new XRect(xLeft, yCoord, adFinalTitleImageW, adFinalTitleImageH));
            }

            

            // The title text box uses the full, unreduced title font height, while the images
            // beside it use the reduced one.
            titleFontH = titleFont.Height;
            yCoord = lessTopMarginSpace;

            

            if (reading.deviceType != DEVICETYPE.REPORT)
            {
                // Ordinary devices are titled by the device description; readings whose device
                // type is REPORT are titled by the reading type description instead.
                gfx.DrawString(reading.deviceType.Description() + " Report", titleFont, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, titleFontH), XStringFormats.Center);
            }
            else
            {
                gfx.DrawString(reading.readingType.Description() + " Report", titleFont, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, titleFontH), XStringFormats.Center);
            }

            if (App.SettingsData.byteArrayCompanyLogoPng != null)
            {
                // The reduced height is recomputed because titleFontH was reset to the full height
                // for the title text; applying the same reduction as the icon gives both images
                // the same height.
                titleFontH = titleFont.Height;

                if (!abSmallFont && reading.readingType != READINGTYPE.SUPERHEATANDSUBCOOLING)
                {
                    titleFontH -= 14;
                }


                yCoord = lessTopMarginSpace;

                icon = XImage.FromStream(new MemoryStream(App.SettingsData.byteArrayCompanyLogoPng));

                imgH = icon.PointHeight;
                imgW = icon.PointWidth;

                adFinalTitleImageH = titleFontH;
                wScaleFactor = adFinalTitleImageH / imgH;
                ldCompanyImageW = imgW * wScaleFactor;

                // The logo is right-aligned so its right edge sits on xRight, mirroring the icon
                // at xLeft.
                gfx.DrawImage(icon, new XRect(xRight - ldCompanyImageW, yCoord, ldCompanyImageW, adFinalTitleImageH));
            }



            // The space moved down here is whatever titleFontH holds last. That is the reduced
            // height when a company logo was drawn and the full title height otherwise, so every
            // row below shifts depending on whether a logo is set.
            yCoord += titleFontH;
            yCoord += 5;
			gfx.DrawLine(XPens.Black, new XPoint(xLeft, yCoord), new XPoint(xRight, yCoord));
			yCoord += 5;

            fontH = font.Height;

            //Customer Name                                    App.SettingsData.sCompanyName
            gfx.DrawString(jobDetails.sCustomerName??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterLeft);
			// Each address row puts the customer value at the left and the company value from
			// settings at the right, inside the same full-width box. The ?? operator turns a null
			// field into an empty string for DrawString.
			gfx.DrawString(App.SettingsData.sCompanyName??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
			yCoord += fontH;

            fontH = font.Height;

            //Customer Address1                                App.SettingsData.sCompanyAddress1
			gfx.DrawString(jobDetails.sCustomerAddress1??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterLeft);
			gfx.DrawString(App.SettingsData.sCompanyAddress1??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
            yCoord += fontH;

            fontH = font.Height;

            //Customer Address2                                App.SettingsData.sCompanyAddress2
			gfx.DrawString(jobDetails.sCustomerAddress2??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterLeft);
			gfx.DrawString(App.SettingsData.sCompanyAddress2??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
            yCoord += fontH;

            fontH = font.Height;

            //Customer Town                                    App.SettingsData.sCompanyTown
			gfx.DrawString(jobDetails.sCustomerTown??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterLeft);
			gfx.DrawString(App.SettingsData.sCompanyTown??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
            yCoord += fontH;

            fontH = font.Height;

            //Customer County                                  App.SettingsData.sCompanyCounty
			gfx.DrawString(jobDetails.sCustomerCounty??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterLeft);
			gfx.DrawString(App.SettingsData.sCompanyCounty??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
            yCoord += fontH;

            fontH = font.Height;

            //Customer Postcode                                App.SettingsData.sCompanyPostcode
			gfx.DrawString(jobDetails.sCustomerPostcode??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterLeft);
			gfx.DrawString(App.SettingsData.sCompanyPostcode??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
            yCoord += fontH;

            fontH = font.Height;

            //Customer Country                                 App.SettingsData.sCompanyCountry
			gfx.DrawString(jobDetails.sCustomerCountry??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterLeft);
			gfx.DrawString(App.SettingsData.sCompanyCountry??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
            yCoord += fontH;

            fontH = font.Height;

            //EngineerName
            gfx.DrawString(ReadingHelper.sEngineerNameTitle + ": " + App.SettingsData.sEngineerName, font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
            yCoord += fontH;

            fontH = font.Height;

            //Gas Safe Reg No
            if ((int)App.SettingsData.iLocation == (int)LOCATION.UNITEDKINGDOM && !string.IsNullOrEmpty(App.SettingsData.sEngineerGasSafeRegNo))
            {
                gfx.DrawString(ReadingHelper.sGasSafeRegNoTitle + ": " + App.SettingsData.sEngineerGasSafeRegNo, font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
                yCoord += fontH;
                fontH = font.Height;
            }

            //IDCard No
            if ((int)App.SettingsData.iLocation == (int)LOCATION.UNITEDKINGDOM && !string.IsNullOrEmpty(App.SettingsData.sEngineerIDCardNo))
            {
                gfx.DrawString(ReadingHelper.sIDCardNoTitle + ": " + App.SettingsData.sEngineerIDCardNo, font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
                yCoord += fontH;
                fontH = font.Height;
            }

            fontH = font.Height;

            //Signed Off By:
            gfx.DrawString(jobDetails.sSignedOffName??"", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterLeft);

            //OFTEC RegNo
            if ((int)App.SettingsData.iLocation == (int)LOCATION.UNITEDKINGDOM && !string.IsNullOrEmpty(App.SettingsData.sEngineerOFTECRegNo))
            {
                gfx.DrawString(ReadingHelper.sOFTECRegNoTitle + ": " + App.SettingsData.sEngineerOFTECRegNo, font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.CenterRight);
            }

            yCoord += fontH;
            yCoord += 5;

            double signatureH;
            // Signature boxes are four rows tall. In the default mode each row is 5 points
            // shorter, so a 20 point font height gives 60 points instead of 80.
            if (abSmallFont)
            {
                signatureH = (fontH * 4);
            }
            else
            {
                signatureH = ((fontH - 5) * 4);
            }
            // Each box is a third of the content width, leaving the middle third empty; a 476
            // point width gives boxes about 158.7 points wide.
            double colWidth = xWidth / 3;
            // Five points trace a closed rectangle because DrawLines joins consecutive points, so
            // the first corner is repeated at the end.
            XPoint[] pts = new XPoint[5];
            pts[0] = new XPoint(xLeft, yCoord);
            pts[1] = new XPoint(xLeft + colWidth , yCoord);
            pts[2] = new XPoint(xLeft + colWidth , yCoord + signatureH);
            pts[3] = new XPoint(xLeft, yCoord + signatureH);
            pts[4] = new XPoint(xLeft, yCoord);
            gfx.DrawLines(XPens.Black, pts);

            if(!string.IsNullOrEmpty(jobDetails.sSignedOffSignatureData))
            {
                // The customer signature is stored as JSON. The ?? operator supplies an empty
                // SignatureModel when the text deserialises to null, such as the literal null; a
                // malformed string makes DeserializeObject throw.
                SignatureModel sigData = JsonConvert.DeserializeObject<SignatureModel>(jobDetails.sSignedOffSignatureData) ?? new SignatureModel();

                // Rectangle here is the Xamarin.Forms type, built from the box just outlined so
                // DrawSignature fits the strokes inside it.
                Rectangle r = new Rectangle(xLeft, yCoord, colWidth, signatureH);
                DrawSignature(ref gfx, sigData, r);
            }

            // The array is reused for the right-hand box, whose right edge is xRight; it holds the
            // engineer signature from settings.
            pts[0] = new XPoint(xRight - colWidth, yCoord);
            pts[1] = new XPoint(xRight, yCoord);
            pts[2] = new XPoint(xRight, yCoord + signatureH);
            pts[3] = new XPoint(xRight - colWidth, yCoord + signatureH);
            pts[4] = new XPoint(xRight - colWidth, yCoord);
            gfx.DrawLines(XPens.Black, pts);

            if(!string.IsNullOrEmpty(App.SettingsData.sEngineerSignatureData))
            {
                SignatureModel sigData = JsonConvert.DeserializeObject<SignatureModel>(App.SettingsData.sEngineerSignatureData) ?? new SignatureModel();

                Rectangle r = new Rectangle(xRight - colWidth, yCoord, colWidth, signatureH);
                DrawSignature(ref gfx, sigData, r);
            }

            // Both boxes share the same top and height, so one advance clears them.
            yCoord += signatureH;
            yCoord += 5;

            gfx.DrawLine(XPens.Black, new XPoint(xLeft, yCoord), new XPoint(xRight, yCoord));
            yCoord += 5;

            fontH = font.Height;

            //JobID
            gfx.DrawString(ReadingHelper.sJobIDTitle + ": " + jobDetails.sJobID, font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.Center);
            yCoord += fontH;

            fontH = font.Height;

            //ReferenceID
            gfx.DrawString(ReadingHelper.sReferenceIDTitle+": " + reading.sReferenceID, font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.Center);
            yCoord += fontH;

            yCoord += 5;
            gfx.DrawLine(XPens.Black, new XPoint(xLeft, yCoord), new XPoint(xRight, yCoord));
            yCoord += 5;

            // The returned value is the y coordinate for the next content on the same page;
            // callers pass it on as their starting cursor.
            return yCoord;
        }

        /// <summary>
        /// Writes the same header as text lines, in the order the PDF draws it, with blank lines
        /// separating the title, address, engineer and ID blocks.
        /// </summary>
        public static void AddFullReportHeaderToCSV(ReadingModel reading, JobModel jobDetails, StringBuilder asbOutput)
        {
            if (reading.deviceType != DEVICETYPE.REPORT)
            {
                asbOutput.AppendLine(reading.deviceType.Description() + " Report");
            }
            else
            {
                asbOutput.AppendLine(reading.readingType.Description() + " Report");
            }

            asbOutput.AppendLine("");
            // The two commas put the customer value in the first column, leave the second empty
            // and put the company value in the third. Null fields become empty text when
            // concatenated.
            asbOutput.AppendLine(jobDetails.sCustomerName + "," + "," + App.SettingsData.sCompanyName);
            asbOutput.AppendLine(jobDetails.sCustomerAddress1 + "," + "," + App.SettingsData.sCompanyAddress1);
            asbOutput.AppendLine(jobDetails.sCustomerAddress2 + "," + "," + App.SettingsData.sCompanyAddress2);
            asbOutput.AppendLine(jobDetails.sCustomerTown + "," + "," + App.SettingsData.sCompanyTown);
            asbOutput.AppendLine(jobDetails.sCustomerCounty + "," + "," + App.SettingsData.sCompanyCounty);
            asbOutput.AppendLine(jobDetails.sCustomerPostcode + "," + "," + App.SettingsData.sCompanyPostcode);
            asbOutput.AppendLine(jobDetails.sCustomerCountry + "," + "," + App.SettingsData.sCompanyCountry);

            asbOutput.AppendLine("");

            //EngineerName
            asbOutput.AppendLine(ReadingHelper.sEngineerNameTitle + "," + App.SettingsData.sEngineerName);

            //Gas Safe Reg No
            if ((int)App.SettingsData.iLocation == (int)LOCATION.UNITEDKINGDOM && !string.IsNullOrEmpty(App.SettingsData.sEngineerGasSafeRegNo))
            {
                asbOutput.AppendLine(ReadingHelper.sGasSafeRegNoTitle + "," + App.SettingsData.sEngineerGasSafeRegNo);
            }

            //IDCard No
            if ((int)App.SettingsData.iLocation == (int)LOCATION.UNITEDKINGDOM && !string.IsNullOrEmpty(App.SettingsData.sEngineerIDCardNo))
            {
                asbOutput.AppendLine(ReadingHelper.sIDCardNoTitle + "," + App.SettingsData.sEngineerIDCardNo);
            }
            //OFTEC RegNo
            if ((int)App.SettingsData.iLocation == (int)LOCATION.UNITEDKINGDOM && !string.IsNullOrEmpty(App.SettingsData.sEngineerOFTECRegNo))
            {
                asbOutput.AppendLine(ReadingHelper.sOFTECRegNoTitle + "," + App.SettingsData.sEngineerOFTECRegNo);
            }

            asbOutput.AppendLine("");

            //JobID
            asbOutput.AppendLine(ReadingHelper.sJobIDTitle + "," + jobDetails.sJobID);

            //ReferenceID
            asbOutput.AppendLine(ReadingHelper.sReferenceIDTitle + "," + reading.sReferenceID);

            asbOutput.AppendLine("");
        }

        /// <summary>
        /// Draws the GPS location, GPS accuracy and app location lines, then a divider, starting at
        /// the given cursor, and returns the cursor below the divider. The document and gfx are
        /// passed by ref so the page-break check can work on them.
        /// </summary>
        public static double AddFullReportFooterToPDF(double adCurrentYCursorPosition, ref PdfDocument document, ref XGraphics gfx, PdfPage page, ReadingModel reading, bool abSmallFont = false)
        {
            ISystemHelper systemHelper = DependencyService.Get<ISystemHelper>();
            string fontName = systemHelper.GetDefaultSystemFont();

            Int32 fontSize = 14;
            if(abSmallFont)
            {
                fontSize = 10;
            }
            XFont font = new XFont(fontName, fontSize);

            double yCoord = adCurrentYCursorPosition;
            // The page-break bounds are three percent from the top and bottom, for example 25.26
            // and 816.74 on an 842 point tall page.
            double topMargin = (double)page.Height/100*3;
            double bottomMargin = (double)page.Height - ((double)page.Height/100*3);
            
            double xLeft = (double)page.Width/100*10;
            double xRight = (double)page.Width - ((double)page.Width/100*10);
            double xWidth = xRight - xLeft;

            double fontH = 0;

            fontH = font.Height;
            // Space for the whole footer is reserved before drawing. It is 35 points plus three
            // text rows plus two 5 point gaps, so with a 20 point row height the block needs 105
            // points.
            double fontHBlockHeight = 35 + fontH + fontH + fontH + 5 + 5;
            // yCoord is passed by ref together with gfx and document, so the cursor used below is
            // whatever value the check leaves in it.
            CheckIfNewPageNeeded(ref gfx, 
                                 ref document, 
                                 fontHBlockHeight, 
                                 topMargin, 
                                 bottomMargin, 
                                 ref yCoord);

            // A null location is not equal to the empty string, so it still enters this branch; ??
            // then draws an empty line that advances the cursor one row. Only an empty string
            // skips the row.
            if (reading.sGPSLocation != "")
            {
                fontH = font.Height;

                gfx.DrawString(reading.sGPSLocation ?? "", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.Center);
                yCoord += fontH;
            }

            fontH = font.Height;

            // The accuracy line is always drawn, even when empty, so the footer always takes at
            // least two text rows.
            gfx.DrawString(reading.sGPSAccuracy ?? "", font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.Center);
            yCoord += fontH;

            fontH = font.Height;

            //ApplicationLocation
            gfx.DrawString(ReadingHelper.sReportProducedWithAppLocationSetToTitle + ": " + reading.sAppLocation, font, XBrushes.Black, new XRect(xLeft, yCoord, xWidth, fontH), XStringFormats.Center);
            yCoord += fontH;

            yCoord += 5;

            gfx.DrawLine(XPens.Black, new XPoint(xLeft, yCoord), new XPoint(xRight, yCoord));

            yCoord += 5;

            return yCoord;
        }

        /// <summary>
        /// Text version of the footer, using the same empty-string rule for the location line; no
        /// blank line or divider follows it.
        /// </summary>
        public static void AddFullReportFooterToCSV(ReadingModel reading, StringBuilder asbOutput)
        {
            if (reading.sGPSLocation != "")
            {
                asbOutput.AppendLine(reading.sGPSLocation ?? "");
            }

            //GPS Info
            asbOutput.AppendLine(reading.sGPSAccuracy ?? "");

            //ApplicationLocation
            asbOutput.AppendLine(ReadingHelper.sReportProducedWithAppLocationSetToTitle + "," + reading.sAppLocation);
        }

        /// <summary>
        /// Lays out a multi-point SP341 report on a new document. The header returns the cursor for
        /// the live temperature section, and that section's return value positions the footer.
        /// Returns the full path written and sets asFileName to the bare file name.
        /// </summary>
        private static string SaveMultiPointSP341TempPDFFileAsync(List<ReadingModel> readings, JobModel jobDetails, ref string asFileName)
        {
            ISystemHelper systemHelper = DependencyService.Get<ISystemHelper>();

            PdfDocument toSaveDocument = new PdfDocument();

            PdfPage page = toSaveDocument.AddPage();
            XGraphics gfx = XGraphics.FromPdfPage(page); 
            
            double drawingHeight = AddSP341OrSP323MultiPointFullReportHeaderToPDF(ref gfx, 
                                                                                  page, 
                                                                                  DEVICETYPE.SP341,
                                                                                  jobDetails);
            double drawingHeightAfter = AddSP341OrSP323MultiPointLiveTempReportToPDF(drawingHeight, 
                                                                          ref gfx, 
                                                                          page, 
                                                                          toSaveDocument,
                                                                          readings);
            // readings[0] supplies the footer's GPS and app location fields, so the list must hold
            // at least one reading; an empty list fails with ArgumentOutOfRangeException at this
            // index.
            AddSP341OrSP323MultiPointFullReportFooterToPDF(drawingHeightAfter, 
                                                ref gfx, 
                                                page, 
                                                toSaveDocument,
                                                readings[0]);

            string fileNameWithoutExt = "SP341MultiPointReport";

            if (fileNameWithoutExt.IndexOfAny(invalidChars) > 0)
            {
                //Is invalid so lets have a reasonable name
                fileNameWithoutExt = fileNameWithoutExt.RemoveAny(invalidChars);
            }

            // The extension is appended separately so a counter can sit between the name and the
            // extension.
            string fullPath = Path.Combine(systemHelper.GetExternalCacheDirectory(), $"{fileNameWithoutExt}");
            Int32 count = 1;

            string fileNameWithExt = fullPath + ".pdf";
            asFileName = fileNameWithoutExt + ".pdf";

            // Probes for the first unused name: if SP341MultiPointReport.pdf and
            // SP341MultiPointReport(1).pdf both exist, the loop ends on (2). asFileName is updated
            // at each step, so it always matches the path without its directory.
            while (systemHelper.FileExists(fileNameWithExt))
            {
                fileNameWithExt = $"{fullPath}({count}).pdf";
                asFileName = $"{fileNameWithoutExt}({count}).pdf";

                count++;
            }

            // A failed save only raises an alert and the method carries on, so the returned path
            // may point to a file that was not written.
            try
            {
                toSaveDocument.Save(fileNameWithExt);
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.AlertAsync("Exception SaveMultiPointSP341TempPDFFileAsync: " + ex.ToString());
            }

            return fileNameWithExt;
        }

        /// <summary>
        /// Builds the same report as CSV text in the order header, live temperature rows, footer.
        /// It saves the text using the PDF naming scheme but with an upper-case .CSV extension.
        /// </summary>
        private static string SaveMultiPointSP341TempCSVFileAsync(List<ReadingModel> readings, JobModel jobDetails, ref string asFileName)
        {
            ISystemHelper systemHelper = DependencyService.Get<ISystemHelper>();

            StringBuilder asbOutput = new StringBuilder();
            string fileNameWithoutExt = "SP341MultiPointReport";

            AddSP341OrSP323MultiPointFullReportHeaderToCSV(DEVICETYPE.SP341,
                                                           jobDetails,
                                                           asbOutput);

            AddSP341OrSP323MultiPointLiveTempReportToCSV(readings,
                                                          asbOutput);

            // As in the PDF version, readings[0] feeds the footer, so the list must not be empty.
            AddSP341OrSP323MultiPointFullReportFooterToCSV(
                                                readings[0],
                                                asbOutput);

            if (fileNameWithoutExt.IndexOfAny(invalidChars) > 0)
            {
                fileNameWithoutExt = fileNameWithoutExt.RemoveAny(invalidChars);
            }

            string fullPath = Path.Combine(systemHelper.GetExternalCacheDirectory(), $"{fileNameWithoutExt}");
            Int32 count = 1;

            string fileNameWithExt = fullPath + $".CSV";
            asFileName = fileNameWithoutExt + $".CSV";

            while (systemHelper.FileExists(fileNameWithExt))
            {
                fileNameWithExt = $"{fullPath}({count}).CSV";
                asFileName = $"{fileNameWithoutExt}({count}).CSV";

                count++;
            }

            try
            {
                // Passing Encoding.UTF8 makes WriteAllText write a byte order mark before the
                // text.
                File.WriteAllText(fileNameWithExt, asbOutput.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // As with the PDF, an error is only shown in an alert, and the path is still
                // returned.
                UserDialogs.Instance.AlertAsync("Exception SaveMultiPointSP341TempCSVFileAsync: " + ex.ToString());
            }

            return fileNameWithExt;
        }
    }
}
