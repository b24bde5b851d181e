/*
 * Turns selected job readings and gas safety records into temporary PDF and CSV files and opens an
 * email composer with them attached. EmailReports loads each selected item by its id, sorts it
 * into gas safety records, plain readings, or live-temperature readings to merge into one
 * multi-point report, then calls the Save* methods. Each Save* method writes one file into the
 * platform's external cache directory and returns its path; the path goes into a shared attachment
 * list. The file name comes back through a ref string so it can be listed in the email body. Both
 * attachment lists and the temp files on disk are cleared at the start of every EmailReports call,
 * so only files from the current call are attached. DrawSignature rescales a stored signature's
 * strokes into a target box on a PDF page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

using Xamarin.Essentials;

using PdfSharp.Drawing;
using PdfSharp.Pdf;

using DorviRen.Models;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {

        public static List<string> Split(string recipients)
        {
            // A null input gives null rather than an empty list, so the caller's To or Cc can end
            // up null.
            if (recipients == null)
            {
                return null;
            }
            // Separators can be mixed and repeated. RemoveEmptyEntries discards the gaps left by
            // "a, b" or ";;".
            var oStrings1 = recipients.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (oStrings1 == null)
            {
                return null;
            }
            return oStrings1.ToList();
            
        }

        /// <summary>
        /// Draws a stored signature onto the page by fitting its strokes into the given box. The
        /// pass runs in three stages: find the bounding box of the real points, shift the points so
        /// the box starts near the origin, then scale each point into the target box and join
        /// consecutive points with black lines. A point at (0,0) marks a pen-up between strokes.
        /// Worked example with a target width of 170 and points (50,40), (60,45), (0,0), (55,50):
        /// the minimum corner is (50,40) and the extent is 10 by 10. The points shift to (1,1),
        /// (10,5), separator, (5,10). The point (10,5) then lands at Left+170, Top+0.5×Height.
        /// </summary>
        public static void DrawSignature(ref XGraphics gfx, DorviRen.Models.SignatureModel signatureDataEngineer, Xamarin.Forms.Rectangle rectNewSignatureBox)
        {
            var connected = true;
            double x;
            Xamarin.Forms.Rectangle rectStoredSignatureBox;
            XPoint ptNewSignatureStart = new XPoint();
            XPoint ptNewSignatureEnd = new XPoint();
            double xMin = 0, xMax = 0, yMin = 0, yMax = 0;
            bool fFirstPoint = true;
            int i;

            // The box is a struct received by value, so these insets change only this local copy.
            // The box shrinks 10 units in from the left and top and 20 in from the right and
            // bottom. For example, X 0 with width 200 becomes X 10 with its right edge at 180.
            rectNewSignatureBox.Left += 10;
            rectNewSignatureBox.Right -= 20;
            rectNewSignatureBox.Top += 10;
            rectNewSignatureBox.Bottom -= 20;

            //now recalc the new bounding box for the new signature rectangle
            rectStoredSignatureBox = signatureDataEngineer.rectSignatureBox;

            // First pass: track the minimum and maximum X and Y over every point that is not the
            // (0,0) stroke separator.
            foreach (Xamarin.Forms.Point point in signatureDataEngineer.pointsArray)
            {
                // Separator points are skipped here so they do not pull the minimum corner to the
                // origin.
                if (point.X != 0 || point.Y != 0)
                {
                    if (fFirstPoint)
                    {
                        fFirstPoint = false;
                        xMin = xMax = point.X;
                        yMin = yMax = point.Y;
                    }
                    else
                    {
                        if (point.X < xMin) xMin = point.X;
                        if (point.X > xMax) xMax = point.X;
                        if (point.Y < yMin) yMin = point.Y;
                        if (point.Y > yMax) yMax = point.Y;
                    }
                }
            }
            // Only Width and Height of this copied rectangle are used later, as the divisors that
            // normalise each shifted point to a 0..1 fraction of the signature's extent.
            rectStoredSignatureBox.Width = xMax - xMin;
            rectStoredSignatureBox.Height = yMax - yMin;

            //adjust the points to 0,0 as per the calced box
            var ptMin = new Xamarin.Forms.Point(xMin, yMin);
            var ptCalc = new Xamarin.Forms.Point(0, 0);

            // Second pass: shift every real point by the minimum corner. The shifted values are
            // written back into the model's own collection, so the caller's points change too.
            for (i = 0; i < signatureDataEngineer.pointsArray.Count; i++)
            {
                if (signatureDataEngineer.pointsArray[i].X == 0 && signatureDataEngineer.pointsArray[i].Y == 0)
                {
                    continue;
                }
                ptCalc = signatureDataEngineer.pointsArray[i];
                ptCalc.X -= ptMin.X;
                // A shifted coordinate of 0 is bumped to 1. Without this, the point at the minimum
                // corner would become (0,0) and be read as a stroke separator in the drawing pass.
                if (ptCalc.X == 0)
                {
                    ptCalc.X = 1;
                }
                ptCalc.Y -= ptMin.Y;
                if (ptCalc.Y == 0)
                {
                    ptCalc.Y = 1;
                }
                // Point is a struct, so the shifted copy has to be stored back by index for the
                // change to take effect.
                signatureDataEngineer.pointsArray[i] = ptCalc;
            }

            // Drawing pass. The connected flag starts true, which makes the first real point after
            // the start, or after any separator, begin a new stroke instead of drawing a line to
            // it.
            foreach (Xamarin.Forms.Point oPoint in signatureDataEngineer.pointsArray)
            {
                // A separator lifts the pen. The next real point only sets a start position, so
                // strokes are never joined across a gap.
                if (oPoint.Equals(new Xamarin.Forms.Point(0, 0)))
                {
                    connected = true;
                }
                else if (connected)
                {
                    // This is the first point of a stroke. It is scaled and offset into the target
                    // box and kept as the start point; nothing is drawn yet. A stroke with a
                    // single point therefore draws nothing.
                    connected = false;
                    // Scaling is X divided by the stored width, then multiplied by the target
                    // width. A point at 10 of a 10-wide signature maps to the right edge of the
                    // target box.
                    x = oPoint.X / rectStoredSignatureBox.Width;
                    x *= rectNewSignatureBox.Width;
                    ptNewSignatureStart.X = rectNewSignatureBox.Left + x;
                    x = oPoint.Y / rectStoredSignatureBox.Height;
                    x *= rectNewSignatureBox.Height;
                    ptNewSignatureStart.Y = rectNewSignatureBox.Top + x;
                }
                else
                {
                    // Each later point in the same stroke is scaled the same way and becomes the
                    // end of a segment.
                    x = oPoint.X / rectStoredSignatureBox.Width;
                    x *= rectNewSignatureBox.Width;
                    ptNewSignatureEnd.X = rectNewSignatureBox.Left + x;
                    x = oPoint.Y / rectStoredSignatureBox.Height;
                    x *= rectNewSignatureBox.Height;
                    ptNewSignatureEnd.Y = rectNewSignatureBox.Top + x;
                    gfx.DrawLine(XPens.Black, ptNewSignatureStart, ptNewSignatureEnd);
                    // The end becomes the next start, so consecutive points form a connected
                    // polyline.
                    ptNewSignatureStart = ptNewSignatureEnd;
                }
            }
        }

        /// <summary>
        /// Builds and opens an email for the selected reports. It returns false after showing an
        /// alert when company or engineer details are invalid, when nothing loads, or when anything
        /// throws. abCustomerTrueOtherFalse decides whether the mail is addressed to the customer
        /// with a listing body, or sent only to the company addresses with an empty body. The
        /// consolidate flag routes qualifying live-temperature readings into a single multi-point
        /// report instead of one report each. Which files are produced depends on the report save
        /// type setting: PDF, CSV, or both.
        /// </summary>
        public static async Task<bool> EmailReports(List<DisplayReportModel> selectedReports, JobModel jobDetails, bool abCustomerTrueOtherFalse = true, bool abConsolidateMultipleSP341SingleReportsInTo1MultiPointReport = false)
        {
            try
            {
                var readings = new List<ReadingModel>();
                var multipointSP341Readings = new List<ReadingModel>();
                var gasSafetyRecords = new List<GasSafetyRecordModel>();

                // Both checks show the same prompt. Company details are checked first, then
                // engineer details. Nothing is generated unless both pass.
                if(!DorviRen.Utilities.Helpers.DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData))
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Please Enter Your Company Details & Engineer Name and Signature from the Settings Page To continue to use Job Management", null);
                    return false;
                }

                if (!DorviRen.Utilities.Helpers.DetailsCheckHelper.CheckEngineerDetailsAreValid(App.SettingsData))
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Please Enter Your Company Details & Engineer Name and Signature from the Settings Page To continue to use Job Management", null);
                    return false;
                }


                //First get the list of the readings from the guids
                foreach (var item in selectedReports)
                {
                    // Gas safety records and readings come from different stores. The item's
                    // device type alone decides which store is queried with the item's id.
                    if (item.deviceType == Resources.Enums.DEVICETYPE.GASSAFETYRECORD)
                    {
                        //Its a gas safety record
                        var oGasSafetyRecord = new GasSafetyRecordModel();
                        oGasSafetyRecord = App.GasSafetyRecordsDB.GetItem(item.guidItemID, true);
                        gasSafetyRecords.Add(oGasSafetyRecord);


                    }
                    else //its a normal report
                    {
                        ReadingModel reading = new ReadingModel();
                        reading = App.ReadingsDB.GetItem(item.guidItemID);
                        // Only live-temperature readings of the one device type named in the
                        // condition are pulled aside when consolidation is requested. Every other
                        // reading, including other reading types from that device, gets its own
                        // report.
                        if(abConsolidateMultipleSP341SingleReportsInTo1MultiPointReport && item.deviceType == Resources.Enums.DEVICETYPE.SP341 && item.readingType == Resources.Enums.READINGTYPE.LIVETEMP)
                        {
                            multipointSP341Readings.Add(reading);
                        }
                        else
                        {
                            readings.Add(reading);
                        }
                    }
                }
                // An empty selection stops here with an alert before any temp files are deleted or
                // created.
                if (readings.Count == 0 && multipointSP341Readings.Count == 0 && gasSafetyRecords.Count == 0)
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Please select a valid reading", null);
                    return false;
                }

                //Ensure any existing pdf temp files are deleted
                DeleteAllTempPDFFiles();
                // The shared attachment lists are cleared together with the files on disk, so
                // paths from an earlier call are never attached again.
                listTempPDFFilesToAttach.Clear();

                //Ensure any existing csv temp files are deleted
                DeleteAllTempCSVFiles();
                listTempCSVFilesToAttach.Clear();


                // The subject is always set. The body is only filled in for customer emails;
                // otherwise it stays empty.
                var asEmailSubject = App.SettingsData.sCompanyName + " Reports. Job Ref: " + jobDetails.sJobID;
                string asEmailBody = "";
                // The customer body greets by customer name. A "-" line naming each attachment is
                // appended as it is saved, in the order files are generated.
                if (abCustomerTrueOtherFalse)
                {
                    asEmailBody = "Dear " + jobDetails.sCustomerName + ",\r\n\r\nPlease find attached reports from my recent visit:\r\n\r\n";
                }

                // Each save overwrites this name through its ref parameter, so it always holds the
                // latest file's name when the body line is appended.
                string asAttachedFilename = "";

                //First loop through and generate and save the gas safety records - these are always PDF only
                foreach (var item in gasSafetyRecords)
                {
                    // Gas safety records are produced only as PDFs. When the save type is CSV
                    // only, they are skipped entirely and not attached.
                    if (App.SettingsData.enumReportSaveAsType ==  DorviRen.Resources.Enums.REPORTSAVEASTYPE.PDF  ||
                        App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {
                        // The returned full path is stored for attaching. The ref name is just the
                        // file name, used for the body listing.
                        listTempPDFFilesToAttach.Add(SaveTempGasSafetyRecordPDFFileAsync(item, ref asAttachedFilename));
                    
                        if (abCustomerTrueOtherFalse)
                        {
                            asEmailBody += "-" + asAttachedFilename + "\r\n";
                        }
                    }
                }

                asAttachedFilename = "";

                //then all the reports
                foreach (var item in readings)
                {
                    // In both-formats mode each reading yields a PDF and then a CSV. Both start
                    // from the same reference ID, and their extensions keep the two names apart.
                    if (App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.PDF ||
                        App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {

                        // The PDF save strips invalid characters from the reading's reference ID
                        // in place, so in both-formats mode the CSV save that follows already sees
                        // the cleaned ID.
                        listTempPDFFilesToAttach.Add(SaveTempPDFFileAsync(item, jobDetails, ref asAttachedFilename));
                        if(abCustomerTrueOtherFalse)
                        {
                            asEmailBody += "-" + asAttachedFilename + "\r\n";
                        }
                    }

                    if (App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.CSV || 
                        App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {
                        listTempCSVFilesToAttach.Add(SaveTempCSVFileAsync(item, jobDetails, ref asAttachedFilename));
                        if (abCustomerTrueOtherFalse)
                        {
                            asEmailBody += "-" + asAttachedFilename + "\r\n";
                        }
                    }
                }

                //then all the consolidated SP341 reports
                if(multipointSP341Readings.Count > 0)
                {
                    // All consolidated readings go into one PDF and/or one CSV, so this branch
                    // adds at most one file of each kind.
                    if (App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.PDF ||
                        App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {

                        listTempPDFFilesToAttach.Add(SaveMultiPointSP341TempPDFFileAsync(multipointSP341Readings, jobDetails, ref asAttachedFilename));
                        if (abCustomerTrueOtherFalse)
                        {
                            asEmailBody += "-" + asAttachedFilename + "\r\n";
                        }
                    }

                    if (App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.CSV ||
                        App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {
                        listTempCSVFilesToAttach.Add(SaveMultiPointSP341TempCSVFileAsync(multipointSP341Readings, jobDetails, ref asAttachedFilename));
                        if (abCustomerTrueOtherFalse)
                        {
                            asEmailBody += "-" + asAttachedFilename + "\r\n";
                        }
                    }

                }


                // The signature block with the engineer's name is appended only to customer
                // emails, after all attachment lines.
                if (abCustomerTrueOtherFalse)
                {
                    asEmailBody = asEmailBody + "\r\n\r\nKind Regards\r\n\r\n" + App.SettingsData.sEngineerName + "\r\n\r\nGenerated by DorviRen from OBDELIA Instruments (www.obdelia-instruments.example)";
                }

                //Create the email message and send it
                try
                {
                    var message = new EmailMessage();
                    if(abCustomerTrueOtherFalse)
                    {
                        // The To list is set only for customer emails. For other emails only Cc is
                        // filled, from the company email setting.
                        message.To = EmailHelper.Split(jobDetails.sCustomerEmails);
                    }

                     message.Cc = EmailHelper.Split(App.SettingsData.sCompanyEmails);

                    message.Subject = asEmailSubject;
                    message.Body = asEmailBody;

                    // The attachment loops check the same save type as the generation steps, so a
                    // list is only read in the modes where it could have been filled.
                    if (App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.PDF ||
                        App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {
                        foreach (string attachedFilePath in listTempPDFFilesToAttach)
                        {
                            // Entries equal to an empty string are skipped rather than attached.
                            if (attachedFilePath.CompareTo("") != 0)
                            {
                                message.Attachments.Add(new EmailAttachment(attachedFilePath));
                            }
                        }
                    }
                    if (App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.CSV || 
                        App.SettingsData.enumReportSaveAsType == DorviRen.Resources.Enums.REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {
                        foreach (string attachedFilePath in listTempCSVFilesToAttach)
                        {
                            if (attachedFilePath.CompareTo("") != 0)
                            {
                                message.Attachments.Add(new EmailAttachment(attachedFilePath));
                            }
                        }
                    }
                   
                    // Opens the platform email composer with the prepared message. A true result
                    // means the composer was opened, not that any mail was sent.
                    await Email.ComposeAsync(message);
                }
                catch (Exception ex)
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Exception adding reports to email: " + ex.ToString());
                    return false;
                }

                // Reaching here means only that no exception occurred. Files that failed to save
                // inside the Save* methods have already shown their own alert.
                return true;
            }
            catch (Exception ex)
            {
                // The outer catch covers loading, validation and file generation. The inner catch
                // reports only failures while building or opening the message.
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Exception emailing: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Asks the platform helper to remove earlier temp PDFs. Any exception is swallowed, so a
        /// failed cleanup never stops the email from being built.
        /// </summary>
        private static void DeleteAllTempPDFFiles()
        {
            var oDependency = DependencyService.Get<Interfaces.ISystemHelper>();

            try
            {
                oDependency.DeleteAllTempPDFFiles();
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Same as the PDF cleanup, but for temp CSV files. Errors are swallowed in the same way.
        /// </summary>
        private static void DeleteAllTempCSVFiles()
        {
            var oDependency = DependencyService.Get<Interfaces.ISystemHelper>();

            try
            {
                oDependency.DeleteAllTempCSVFiles();
            }
            catch (Exception)
            {
                return;
            }
        }




        /// <summary>
        /// Renders a gas safety record into a new PDF and saves it to the external cache directory.
        /// The file is named after the record's ID, and the full path is returned. Unlike the
        /// reading saves, no counter suffix is added, so saving the same record again targets the
        /// same path. The path is returned whether or not the save threw.
        /// </summary>
        public static string SaveTempGasSafetyRecordPDFFileAsync(GasSafetyRecordModel currentGasSafetyRecord, ref string asFileName)
        {
            var oDependency = DependencyService.Get<Interfaces.ISystemHelper>();



            //Create a PDF document we can save
            PdfDocument doc = new PdfDocument();

            // The record helper fills the document, receiving it by ref. Nothing is drawn in this
            // method itself.
            GasSafetyRecordHelper.CreateGasSafetyRecordPDF(ref doc, currentGasSafetyRecord);
                      

            //get rid of any bad chars
            if (asFileName.IndexOfAny(invalidChars) > 0)
            {
                asFileName = asFileName.RemoveAny(invalidChars);
            }

            // The name returned to the caller is replaced here with the record ID plus ".pdf". Any
            // value passed in does not affect the final file name.
            asFileName = String.Format("{0}.pdf", currentGasSafetyRecord.sRecordID);


            // The platform helper supplies the cache directory, so where the file lives depends on
            // the platform implementation.
            var savePath = Path.Combine(oDependency.GetExternalCacheDirectory(), asFileName);

            try
            {
                //and save
                doc.Save(savePath);
            }
            catch (Exception ex)
            {
                // The alert task is started without waiting for it, so this method returns right
                // after.
                Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Exception SaveTempGasSafetyRecordPDFFileAsync: " + ex.ToString());
            }

            return savePath;
        }







        /// <summary>
        /// Renders one reading as a single-page PDF and saves it under a unique name in the
        /// external cache directory. It returns the full path and passes the file name back through
        /// asFileName. A header is drawn first, then a body chosen by device type and reading type,
        /// then a footer. The running vertical position yExtent is threaded through every step so
        /// each part is drawn below the previous one.
        /// </summary>
        public static string SaveTempPDFFileAsync(ReadingModel reading, JobModel jobDetails, ref string asFileName)
        {
            var oDependency = DependencyService.Get<Interfaces.ISystemHelper>();

          
            //Create a PDF document we can save
            PdfDocument doc = new PdfDocument();

            //Create a PDF page and get an XGraphics object to draw to it
            PdfPage page = doc.AddPage();
            // All drawing goes through this graphics object, passed by ref to each section writer.
            XGraphics gfx = XGraphics.FromPdfPage(page);

            // yExtent holds the current vertical drawing position. Each section writer receives it
            // and returns the position where it stopped.
            double yExtent = 0;

            bool needstoreportsignature = false;

            // Only tightness-test readings set this flag. It is passed to both the header and the
            // footer, so both know the report carries a signature.
            if (reading.readingType == Resources.Enums.READINGTYPE.LETBYTIGHTNESS)
            {
                needstoreportsignature = true;
            }

            yExtent = EmailHelper.AddFullReportHeaderToPDF(ref gfx, page, reading, jobDetails, needstoreportsignature);

            // Dispatch on device type, then on reading type. A combination not listed here gets
            // only the header and footer, with no body.
            if (reading.deviceType == Resources.Enums.DEVICETYPE.SP620 || reading.deviceType == Resources.Enums.DEVICETYPE.BT608)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVEPRESSURE)
                {
                    yExtent = AddManometerLivePressureReportToPDF(yExtent, ref gfx, page, reading);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.WORKINGPRESSURE)
                {
                    yExtent = AddManometerWorkingPressureReportToPDF(yExtent, ref gfx, page, reading);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.LETBYTIGHTNESS)
                {
                    yExtent = AddManometerLBTReportToPDF(yExtent, ref gfx, page, reading, true);
                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.DC710 || reading.deviceType == Resources.Enums.DEVICETYPE.DC711)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.FGA)
                {
                    yExtent = AddDC710OrDC711FGAReportToPDF(yExtent, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.AMBIENTCO)
                {
                    yExtent = AddDC710OrDC711AmbientCOReportToPDF(yExtent, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.DIFFTEMP)
                {
                    yExtent = AddDC710OrDC711DiffTempReportToPDF(yExtent, ref gfx, page, reading);

                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP1000)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVECO2)
                {
                    yExtent = AddSP1000LiveCO2ReportToPDF(yExtent, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.AMBIENTCO2)
                {
                    yExtent = AddSP1000AmbientCO2ReportToPDF(yExtent, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.LOGGER)
                {
                    // Logger report writers also receive the document by ref, not just the page
                    // and graphics.
                    yExtent = AddSP1000LoggerCO2ReportToPDF(yExtent, ref doc, ref gfx, page, reading);

                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP700)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVECO)
                {
                    yExtent = AddSP700LiveCOReportToPDF(yExtent, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.AMBIENTCO)
                {
                    yExtent = AddSP700AmbientCOReportToPDF(yExtent, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.LOGGER)
                {
                    yExtent = AddSP700LoggerCOReportToPDF(yExtent, ref doc, ref gfx, page, reading);

                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP341 || reading.deviceType == Resources.Enums.DEVICETYPE.SP323)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVETEMP)
                {
                    yExtent = AddSP341OrSP323LiveTempReportToPDF(yExtent, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.DIFFTEMP ||
                    reading.readingType == Resources.Enums.READINGTYPE.DIFFTEMP2X)
                {
                    yExtent = AddSP341OrSP323DiffTempReportToPDF(yExtent, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.LOGGER)
                {
                    yExtent = AddSP341OrSP323LoggerTemperatureReportToPDF(yExtent, ref doc, ref gfx, page, reading);

                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP555 || reading.deviceType == Resources.Enums.DEVICETYPE.SP565)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVEANEMOMETER)
                {
                    yExtent = AddSP555OrSP565LiveAnemometerReportToPDF(yExtent, ref doc, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.MULTIAVERAGE)
                {
                    yExtent = AddSP555OrSP565VolumeFlowMultiAverageReportToPDF(yExtent, ref gfx, page, reading);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.TIMEDAVERAGE)
                {
                    yExtent = AddSP555OrSP565VolumeFlowTimedAverageReportToPDF(yExtent, ref gfx, page, reading);
                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP9080)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVEVIBRATION)
                {
                    yExtent = AddSP9080LiveVibrationReportToPDF(yExtent, ref gfx, page, reading);

                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP670)
            {

                if (reading.readingType == Resources.Enums.READINGTYPE.LIVEPRESSURE)
                {
                    yExtent = AddSP670LiveHighPressureReportToPDF(yExtent, ref gfx, page, reading);
                }
            }

            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP597)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVETHERMOHYGROMETER)
                {
                    yExtent = AddSP597LiveThermoHygrometerReportToPDF(yExtent, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.LOGGER)
                {
                    yExtent = AddSP597LoggerThermoHygrometerReportToPDF(yExtent, ref doc, ref gfx, page, reading);
                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.OBDELIA285 || reading.deviceType == Resources.Enums.DEVICETYPE.OBDELIA287)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVECLAMPMETER)
                {
                    yExtent = AddOBDELIA285OrOBDELIA287ClampMeterReportToPDF(yExtent, ref gfx, page, reading);
                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.REPORT)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.GASRATE)
                {
                    yExtent = AddGasRateReportToPDF(yExtent, ref gfx, page, reading);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.SUPERHEATANDSUBCOOLING)
                {
                    yExtent = AddSuperheatAndSubcoolingReportToPDF(yExtent, ref gfx, page, reading);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.COOLANDHEAT)
                {
                    yExtent = AddCoolAndHeatEnthalpyReportToPDF(yExtent, ref gfx, page, reading);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.PIPESIZE)
                {
                    yExtent = AddPipeSizeReportToPDF(yExtent, ref gfx, page, reading);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.AMBIENTAIR)
                {
                    yExtent = AddAmbientAirReportToPDF(yExtent, ref gfx, page, reading);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.MULTIROOM)
                {
                    yExtent = AddMultiRoomReportToPDF(yExtent, ref gfx, page, reading);
                }
            }

            // The footer is drawn after the body at the returned vertical position, for every
            // reading type.
            yExtent = AddFullReportFooterToPDF(yExtent, ref doc, ref gfx, page, reading, needstoreportsignature);

            //get rid of any bad chars
            if (reading.sReferenceID.IndexOfAny(invalidChars) > 0)
            {
                // The reading's reference ID is cleaned in place on the model. Later uses of the
                // same reading, such as the CSV save, see the cleaned value.
                reading.sReferenceID = reading.sReferenceID.RemoveAny(invalidChars);
            }

            // The path is built without an extension, so the uniqueness loop can insert a counter
            // before ".pdf".
            var savePath = Path.Combine(oDependency.GetExternalCacheDirectory(), String.Format("{0}", reading.sReferenceID));

            // The counter starts at 1 for the first duplicate. For example, if "R1.pdf" and
            // "R1(1).pdf" exist, the loop settles on "R1(2).pdf".
            int k = 1;
            String pathname = savePath + ".pdf";
            asFileName = reading.sReferenceID + ".pdf";

            // The full path and the display file name are updated together, so the name listed in
            // the email body always matches the attached file.
            while (true)
            {
                if (oDependency.FileExists(pathname))
                {
                    pathname = String.Format("{0}({1}).pdf", savePath, k);
                    asFileName = String.Format("{0}({1}).pdf",reading.sReferenceID,k);
                    k++;
                }
                else
                {
                    break;
                }
            }

            try
            {
                //and save
                doc.Save(pathname);
            }
            catch (Exception ex)
            {
                // The alert is started without waiting for it, and the chosen path is still
                // returned.
                Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Exception SaveTempPDFFileAsync: " + ex.ToString()); 
            }

            return pathname;
        }


        /// <summary>
        /// save as a csv - kind of short but then we only need to put stuff in it once!
        /// </summary>
        /// <param name="reading"></param>
        /// <param name="jobDetails"></param>
        /// <returns></returns>
        static private string SaveTempCSVFileAsync(ReadingModel reading, JobModel jobDetails, ref string asFileName)
        {
            // Builds the CSV text in memory: header, body chosen by device and reading type, then
            // footer. It then writes the text to a uniquely named ".CSV" file in the external
            // cache directory.
            var oDependency = DependencyService.Get<Interfaces.ISystemHelper>();
            StringBuilder localBuilder = new StringBuilder();

            // The header, each body writer and the footer all append to the same builder, so their
            // call order is the column and row order of the file.
            AddFullReportHeaderToCSV(reading, jobDetails, localBuilder);

            // Same device and reading dispatch as the PDF path. An unlisted combination produces a
            // file with only the header and footer rows.
            if (reading.deviceType == Resources.Enums.DEVICETYPE.SP620 || reading.deviceType == Resources.Enums.DEVICETYPE.BT608)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVEPRESSURE)
                {
                    AddManometerLivePressureReportToCSV(reading, localBuilder);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.WORKINGPRESSURE)
                {
                    AddManometerWorkingPressureReportToCSV(reading, localBuilder);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.LETBYTIGHTNESS)
                {
                    AddManometerLBTReportToCSV(reading, localBuilder);
                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.DC710 || reading.deviceType == Resources.Enums.DEVICETYPE.DC711)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.FGA)
                {
                    AddDC710OrDC711FGAReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.AMBIENTCO)
                {
                    AddDC710OrDC711AmbientCOReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.DIFFTEMP)
                {
                    AddDC710OrDC711DiffTempReportToCSV(reading, localBuilder);

                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP1000)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVECO2)
                {
                    AddSP1000LiveCO2ReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.AMBIENTCO2)
                {
                    AddSP1000AmbientCO2ReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.LOGGER)
                {
                    AddSP1000LoggerCO2ReportToCSV(reading, localBuilder);

                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP700)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVECO)
                {
                    AddSP700LiveCOReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.AMBIENTCO)
                {
                    AddSP700AmbientCOReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.LOGGER)
                {
                    AddSP700LoggerCOReportToCSV(reading, localBuilder);

                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP341 || reading.deviceType == Resources.Enums.DEVICETYPE.SP323)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVETEMP)
                {
                    AddSP341OrSP323LiveTempReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.DIFFTEMP ||
                    reading.readingType == Resources.Enums.READINGTYPE.DIFFTEMP2X)
                {
                    AddSP341OrSP323DiffTempReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.LOGGER)
                {
                    AddSP341OrSP323LoggerTemperatureReportToCSV(reading, localBuilder);

                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP555 || reading.deviceType == Resources.Enums.DEVICETYPE.SP565)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVEANEMOMETER)
                {
                    AddSP555OrSP565LiveAnemometerReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.MULTIAVERAGE)
                {
                    AddSP555OrSP565VolumeFlowMultiAverageReportToCSV(reading, localBuilder);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.TIMEDAVERAGE)
                {
                    AddSP555OrSP565VolumeFlowTimedAverageReportToCSV(reading, localBuilder);
                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP9080)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVEVIBRATION)
                {
                    AddSP9080LiveVibrationpReportToCSV(reading, localBuilder);


                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP670)
            {

                if (reading.readingType == Resources.Enums.READINGTYPE.LIVEPRESSURE)
                {
                    AddSP670LiveHighPressureReportToCSV(reading, localBuilder);
                }
            }

            else if (reading.deviceType == Resources.Enums.DEVICETYPE.SP597)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVETHERMOHYGROMETER)
                {
                    AddSP597LiveThermoHygrometerReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.LOGGER)
                {
                    AddSP597LoggerThermoHygrometerReportToCSV(reading, localBuilder);
                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.OBDELIA285 || reading.deviceType == Resources.Enums.DEVICETYPE.OBDELIA287)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.LIVECLAMPMETER)
                {
                    AddOBDELIA285OrOBDELIA287ClampMeterReportToCSV(reading, localBuilder);
                }
            }
            else if (reading.deviceType == Resources.Enums.DEVICETYPE.REPORT)
            {
                if (reading.readingType == Resources.Enums.READINGTYPE.GASRATE)
                {
                    AddGasRateReportToCSV(reading, localBuilder);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.SUPERHEATANDSUBCOOLING)
                {
                    AddSuperheatAndSubcoolingReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.COOLANDHEAT)
                {
                    AddCoolAndHeatEnthalpyReportToCSV(reading, localBuilder);

                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.PIPESIZE)
                {
                    AddPipeSizeReportToCSV(reading, localBuilder);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.AMBIENTAIR)
                {
                    AddAmbientAirReportToCSV(reading, localBuilder);
                }
                else if (reading.readingType == Resources.Enums.READINGTYPE.MULTIROOM)
                {
                    AddMultiRoomReportToCSV(reading, localBuilder);
                }
            }

            // The footer is appended last for every reading, after any body rows.
            AddFullReportFooterToCSV(reading, localBuilder);

            //get rid of any bad chars
            if (reading.sReferenceID.IndexOfAny(invalidChars) > 0)
            {
                // The reference ID is cleaned on the model itself, the same way as in the PDF
                // save.
                reading.sReferenceID = reading.sReferenceID.RemoveAny(invalidChars);
            }

            var savePath = Path.Combine(oDependency.GetExternalCacheDirectory(), String.Format("{0}", reading.sReferenceID));

            int k = 1;
            // The extension is upper-case ".CSV", while PDF files use ".pdf". Both file types for
            // one reading therefore share a base name without colliding.
            String pathname = savePath + ".CSV";
            asFileName = reading.sReferenceID + ".CSV";

            // Same counter scheme as the PDF save: "R1.CSV", then "R1(1).CSV", "R1(2).CSV" and so
            // on, until a name that does not exist on disk is found.
            while (true)
            {
                if (oDependency.FileExists(pathname))
                {
                    pathname = String.Format("{0}({1}).CSV", savePath, k);
                    asFileName = String.Format("{0}({1}).CSV", reading.sReferenceID, k);
                    k++;
                }
                else
                {
                    break;
                }
            }

            try
            {
                //and save
                File.WriteAllText(pathname, localBuilder.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // A write failure shows an alert that is not waited for. The path is still
                // returned to the caller for attaching.
                Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Exception SaveTempCSVFileAsync: " + ex.ToString());
            }

            //return the full path
            return pathname;
        }


    }
}
