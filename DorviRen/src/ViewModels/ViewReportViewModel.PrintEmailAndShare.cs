/*
 * Produces report output for the reading on screen in one of three ways: it sets printer text on
 * the printer scan page view model and navigates there, or it writes temporary PDF and/or CSV
 * files and hands them to the platform email composer or share sheet. Every path branches on
 * currentReading.deviceType and then on readingType to pick the matching report builder.
 * SendReport deletes the files named in sTempPDFFileToAttach and sTempCSVFileToAttach before
 * writing new ones, so those fields point at the latest pair. The enumReportSaveAsType setting
 * decides both which files are written and which are attached.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using DorviRen.Navigation;
using Xamarin.Forms;
using Xamarin.Essentials;
using DorviRen.Models;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using System.Collections.Generic;
using DorviRen.Resources.Enums;
using DorviRen.Interfaces;
using CommonServiceLocator;
using DorviRen.Utilities.Helpers;
using DorviRen.Helpers;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Sets the print text first and navigates afterwards, so the printer page opens with the
        /// text for this reading already handed over. If a device and reading type pair matches no
        /// branch, SetPrintText is not called here and navigation still goes ahead. The one early
        /// exit before navigation is the pipe size report, which has no printer layout.
        /// </summary>
        async Task PrintReport()
        {

            // Dispatch is two-level: device family first, then reading type. SP620 and BT608 share
            // the manometer printer layouts.
            if (currentReading.deviceType == DEVICETYPE.SP620 || currentReading.deviceType == DEVICETYPE.BT608)
            {
                if (currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetManometerMiniLivePressureReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.WORKINGPRESSURE)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetManometerMiniWorkingPressureReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.LETBYTIGHTNESS)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetManometerMiniLBTReadingReportForBLEPrinter());
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.DC710 || currentReading.deviceType == DEVICETYPE.DC711)
            {
                // The first three reading types apply to both DC710 and DC711. The pressure
                // branches below also test for DC711, so a DC710 pressure reading matches nothing
                // and sets no print text.
                if (currentReading.readingType == READINGTYPE.FGA)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetDC710OrDC711MiniFGAReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetDC710OrDC711MiniAmbientCOReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.DIFFTEMP)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetDC710OrDC711MiniDiffTempReadingReportForBLEPrinter());
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    // DC711 pressure readings reuse the same manometer builders as SP620 and
                    // BT608.
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetManometerMiniLivePressureReadingReportForBLEPrinter());
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.WORKINGPRESSURE)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetManometerMiniWorkingPressureReadingReportForBLEPrinter());
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.LETBYTIGHTNESS)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetManometerMiniLBTReadingReportForBLEPrinter());
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP1000)
            {
                // Logger readings on SP1000, SP700, SP341/SP323 and SP597 each have their own
                // logger layout, chosen by device family.
                if (currentReading.readingType == READINGTYPE.LIVECO2)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP1000MiniLiveCO2ReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO2)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP1000MiniAmbientCO2ReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP1000MiniLoggerCO2ReadingReportForBLEPrinter());
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP700)
            {
                if (currentReading.readingType == READINGTYPE.LIVECO)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP700MiniLiveCOReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP700MiniAmbientCOReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP700MiniLoggerCOReadingReportForBLEPrinter());
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP341 || currentReading.deviceType == DEVICETYPE.SP323)
            {
                if (currentReading.readingType == READINGTYPE.LIVETEMP)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP341OrSP323MiniLiveTempReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.DIFFTEMP || currentReading.readingType == READINGTYPE.DIFFTEMP2X)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP341OrSP323MiniDiffTempReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP341OrSP323MiniLoggerTemperatureReadingReportForBLEPrinter());
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP555 || currentReading.deviceType == DEVICETYPE.SP565)
            {
                if (currentReading.readingType == READINGTYPE.LIVEANEMOMETER)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP555OrSP565MiniLiveAnemometerReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.MULTIAVERAGE)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP555OrSP565MiniVolumeFlowMultiAverageReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.TIMEDAVERAGE)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP555OrSP565MiniVolumeFlowTimedAverageReadingReportForBLEPrinter());
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP9080)
            {
                if (currentReading.readingType == READINGTYPE.LIVEVIBRATION)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP9080MiniLiveVibrationReadingReportForBLEPrinter());
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP670)
            {
                if (currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP670MiniLiveHighPressureReadingReportForBLEPrinter());
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP597)
            {
                if (currentReading.readingType == READINGTYPE.LIVETHERMOHYGROMETER)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP597MiniLiveThermoHygrometerReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSP597MiniLoggerThermoHygrometerReadingReportForBLEPrinter());
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.BT605)
            {
                // BT605 and the two clamp meter models get a single layout each, whatever their
                // reading type.
                App.VMLocator.PrinterScanPageVM.SetPrintText(GetVacuumgaugeReportForBLEPrinter());
            }
            else if (currentReading.deviceType == DEVICETYPE.OBDELIA285 || currentReading.deviceType == DEVICETYPE.OBDELIA287)
            {
                App.VMLocator.PrinterScanPageVM.SetPrintText(GetClampMeterReportForBLEPrinter());
            }
            else if (currentReading.deviceType == DEVICETYPE.REPORT)
            {
                // REPORT marks readings built in the app rather than read from an instrument, and
                // these are told apart only by readingType.
                if (currentReading.readingType == READINGTYPE.GASRATE)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetGasRateReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.SUPERHEATANDSUBCOOLING)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetSuperheatAndSubcoolingReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.COOLANDHEAT)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetCoolAndHeatEnthalpyReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.PIPESIZE)
                {
                    // Pipe size reports cannot be printed. The method shows a toast and returns
                    // before the permission check and before navigation, so the printer page is
                    // not opened.
                    _userDialogs.Toast("This feature is not available on the printer.");
                    return;
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTAIR)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetAmbientAirReadingReportForBLEPrinter());
                }
                else if (currentReading.readingType == READINGTYPE.MULTIROOM)
                {
                    App.VMLocator.PrinterScanPageVM.SetPrintText(GetMultiRoomReadingReportForBLEPrinter());
                }
            }

            // Bluetooth permissions are checked only on Android, before the scanner page opens. If
            // they are refused, the method returns without a message, and the print text set above
            // stays on the printer view model.
            if (Device.RuntimePlatform == Device.Android)
            {
                PermissionStatus permissionStatus = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                if (permissionStatus != PermissionStatus.Granted)
                {
                    return;
                }
            }

            await _navigationService.NavigateToAsync("PrinterScanPage", true);
        }

        #region EmailReport Command
        /// <summary>
        /// Each read of the property builds a new RelayCommand. RelayCommand takes a plain Action,
        /// so the handler is async void, and SendReport catches its own send failures.
        /// </summary>
        public RelayCommand OnEmailButtonClicked => new RelayCommand(EmailReport);
        private async void EmailReport()
        {
            // Mode 0 selects the email path in SendReport.
            await SendReport(0);
        }
        #endregion

        #region ShareReport Command
        /// <summary>
        /// Works like the email command, except that it passes mode 1 to choose the share sheet.
        /// </summary>
        public RelayCommand OnShareButtonClicked => new RelayCommand(ShareReport);
        private async void ShareReport()
        {
            // Any value other than 0 takes the share path in SendReport.
            await SendReport(1);
        }
        #endregion

        /// <summary>
        /// aiEmailOrShare is 0 for email, and every other value means share. The order is: show
        /// loading, choose recipients, delete old temp files, write new files, build the subject,
        /// hide loading, then hand off. The loading indicator must be hidden before the composer or
        /// share sheet opens.
        /// </summary>
        private async Task SendReport(int aiEmailOrShare)
        {
            _userDialogs.ShowLoading();
            // Only a report viewed from an open job takes its recipients from
            // App.SelectedJobDetails. Every other view uses a fresh JobModel with an empty
            // customer email string, so the To list is built from "".
            JobModel jobDetails = new JobModel();
            if (enumReportViewType == REPORTVIEWTYPE.OPENJOB)
            {
                jobDetails = App.SelectedJobDetails;
            }
            else
            {
                jobDetails.sCustomerEmails = "";
            }

            // Removes the previous files before new ones are written under the same fields. The
            // check is against "" only. DeleteTempFile swallows any exception, so a failed delete
            // does not stop the send.
            if (sTempPDFFileToAttach != "")
            {
                DeleteTempFile(sTempPDFFileToAttach);
            }

            if (sTempCSVFileToAttach != "")
            {
                DeleteTempFile(sTempCSVFileToAttach);
            }

            // A PDF is written for the PDF and BOTH_PDF_AND_CSV settings. If writing throws, the
            // alert is shown and the method goes on with sTempPDFFileToAttach unchanged.
            if (App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.PDF || App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
            {
                try
                {
                    sTempPDFFileToAttach = SaveTempPDFFile(currentReading);
                }
                catch (Exception ex)
                {
                    await _userDialogs.AlertAsync("Exception saving pdf: " + ex.ToString());
                }
            }

            // A CSV is written for the CSV and BOTH_PDF_AND_CSV settings. As with the PDF, a
            // failure shows an alert and leaves sTempCSVFileToAttach unchanged.
            if (App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.CSV || App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
            {
                try
                {
                    sTempCSVFileToAttach = SaveTempCSVFile(currentReading);
                }
                catch (Exception ex)
                {
                    await _userDialogs.AlertAsync("Exception saving csv: " + ex.ToString());
                }
            }

            // The subject is used both as the email subject and as the share sheet title.
            string lsEmailSubject = "";

            // DC710/DC711 differential temperature readings get a fixed subject. This test comes
            // first, so it wins over the generic form in the final else.
            if ((currentReading.deviceType == DEVICETYPE.DC710 || currentReading.deviceType == DEVICETYPE.DC711) && currentReading.readingType == READINGTYPE.DIFFTEMP)
            {
                lsEmailSubject = "DorviRen Differential Temperature Report";
            }
            else if (currentReading.deviceType == DEVICETYPE.SP620 || currentReading.deviceType == DEVICETYPE.BT608)
            {
                // LBT subjects carry the overall outcome, for example "DorviRen - <type> <title>
                // (<failed title>) -". FAILURE and INCOMPLETE are checked explicitly, and every
                // other outcome is labelled as passed.
                if (currentReading.readingType == READINGTYPE.LETBYTIGHTNESS)
                {
                    if (currentReading.outComeOverall == OUTCOME.FAILURE)
                    {
                        lsEmailSubject = "DorviRen - " + DorviRen.Resources.Enums.EnumExtensions.Description(readingType) + " " + sReportTitle + " (" + sFailedTitle + ") -";

                    }
                    else if (currentReading.outComeOverall == OUTCOME.INCOMPLETE)
                    {
                        lsEmailSubject = "DorviRen - " + DorviRen.Resources.Enums.EnumExtensions.Description(readingType) + " " + sReportTitle + " (" + sIncompleteTitle + ") -";
                    }
                    else
                    {
                        lsEmailSubject = "DorviRen - " + DorviRen.Resources.Enums.EnumExtensions.Description(readingType) + "  " + sReportTitle + " (" + sPassedTitle + ") -";
                    }
                }
                else
                {
                    // Readings from SP620/BT608 other than LBT use the generic form: a reading
                    // type description D gives "DorviRen D Report".
                    lsEmailSubject = "DorviRen " + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.readingType) + " Report";
                }
            }
            else
            {
                // Every remaining device uses the same generic form, built from the Description of
                // currentReading.readingType.
                lsEmailSubject = "DorviRen " + DorviRen.Resources.Enums.EnumExtensions.Description(currentReading.readingType) + " Report";
            }

            // Hidden before the awaited hand-off, because the composer or share sheet takes over
            // the screen and may stay open for a long time.
            _userDialogs.HideLoading();

            // Email path: build an EmailMessage and open the platform composer. The user still
            // chooses whether to send it.
            if (aiEmailOrShare == 0)
            { //email
                try
                {
                    EmailMessage message = new EmailMessage();
                    // To comes from the job's customer emails and Cc from the company emails in
                    // settings. Both strings pass through EmailHelper.Split to become address
                    // lists.
                    message.To = EmailHelper.Split(jobDetails.sCustomerEmails);
                    message.Cc = EmailHelper.Split(App.SettingsData.sCompanyEmails);
                    message.Subject = lsEmailSubject;

                    // Attachments are chosen by the same setting test used when writing the files,
                    // so each attached path is the one written above, unless that write threw.
                    if (App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.PDF || App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {
                        message.Attachments.Add(new EmailAttachment(sTempPDFFileToAttach));
                    }

                    if (App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.CSV || App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {
                        message.Attachments.Add(new EmailAttachment(sTempCSVFileToAttach));
                    }

                    // Xamarin.Essentials opens the device's email composer. The catch below turns
                    // any exception raised here into an alert.
                    await Email.ComposeAsync(message);
                }
                catch (Exception ex)
                {
                    await _userDialogs.AlertAsync("Exception emailing report: " + ex.ToString());
                }
            }
            else
            {

                try
                {
                    // Share path: the same setting test chooses which files go into one multi-file
                    // share request.
                    List<ShareFile> lsList = new List<ShareFile>();

                    if (App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.PDF || App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {
                        lsList.Add(new ShareFile(sTempPDFFileToAttach));
                    }

                    if (App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.CSV || App.SettingsData.enumReportSaveAsType == REPORTSAVEASTYPE.BOTH_PDF_AND_CSV)
                    {
                        lsList.Add(new ShareFile(sTempCSVFileToAttach));
                    }

                    // All files go out in a single share sheet, with the subject as its title.
                    await Share.RequestAsync(new ShareMultipleFilesRequest
                    {
                        Title = lsEmailSubject,
                        Files = lsList
                    });
                }
                catch (Exception ex)
                {
                    await _userDialogs.AlertAsync("Exception sharing report: " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Any exception from File.Delete is absorbed, so a locked or bad path does not block
        /// writing the new report. File.Delete does not throw for a file that does not exist.
        /// </summary>
        private void DeleteTempFile(string asFilePathToDelete)
        {
            try
            {
                File.Delete(asFilePathToDelete);
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        /// <summary>
        /// Creates a one-page PdfDocument and passes its XGraphics to the builder chosen by device
        /// and reading type. Logger builders and the live anemometer builder also get the document
        /// by ref. The file is named after sReferenceID and saved in the external cache directory,
        /// and the method returns that path.
        /// </summary>
        private string SaveTempPDFFile(ReadingModel currentReading)
        {
            // Gets the platform-specific helper that supplies the external cache directory used
            // for the file path below.
            ISystemHelper systemHelper = DependencyService.Get<ISystemHelper>();

            // Create a new PDF document.
            PdfDocument document = new PdfDocument();

            // Create a new PDF page.
            PdfPage page = document.AddPage();
            // Builders receive the graphics by ref, so one of them may replace it. The PDF is
            // drawn through this context on the first page.
            XGraphics gfx = XGraphics.FromPdfPage(page);

            if (currentReading.deviceType == DEVICETYPE.SP620 || currentReading.deviceType == DEVICETYPE.BT608)
            {
                if (currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    CreateManometerMiniLivePressureReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.WORKINGPRESSURE)
                {
                    CreateManometerMiniWorkingPressureReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.LETBYTIGHTNESS)
                {
                    CreateManometerMiniLBTReportPDF(ref gfx, page);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.BT605)
            {
                // BT605 needs no reading-type check. It always uses the vacuum gauge layout.
                CreateVacuumgaugeReportPDF(ref gfx, page);
            }
            else if (currentReading.deviceType == DEVICETYPE.DC710 || currentReading.deviceType == DEVICETYPE.DC711)
            {
                if (currentReading.readingType == READINGTYPE.FGA)
                {
                    CreateDC710OrDC711MiniFGAReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO)
                {
                    CreateDC710OrDC711MiniAmbientCOReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.DIFFTEMP)
                {
                    CreateDC710OrDC711MiniDiffTempReportPDF(ref gfx, page);
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    // DC711 pressure readings reuse the manometer PDF builders, matching the
                    // printer dispatch above.
                    CreateManometerMiniLivePressureReportPDF(ref gfx, page);
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.WORKINGPRESSURE)
                {
                    CreateManometerMiniWorkingPressureReportPDF(ref gfx, page);
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.LETBYTIGHTNESS)
                {
                    CreateManometerMiniLBTReportPDF(ref gfx, page);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP1000)
            {
                if (currentReading.readingType == READINGTYPE.LIVECO2)
                {
                    CreateSP1000MiniLiveCO2ReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO2)
                {
                    CreateSP1000MiniAmbientCO2ReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    // Logger reports get the document by ref as well as the graphics, unlike the
                    // single-reading builders.
                    CreateSP1000MiniLoggerCO2ReportPDF(ref document, ref gfx, page);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP700)
            {
                if (currentReading.readingType == READINGTYPE.LIVECO)
                {
                    CreateSP700MiniLiveCOReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO)
                {
                    CreateSP700MiniAmbientCOReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    CreateSP700MiniLoggerCOReportPDF(ref document, ref gfx, page);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP341 || currentReading.deviceType == DEVICETYPE.SP323)
            {
                if (currentReading.readingType == READINGTYPE.LIVETEMP)
                {
                    CreateSP341OrSP323MiniLiveTempReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.DIFFTEMP || currentReading.readingType == READINGTYPE.DIFFTEMP2X)
                {
                    CreateSP341OrSP323MiniDiffTempReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    CreateSP341OrSP323MiniLoggerTemperatureReportPDF(ref document, ref gfx, page);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP555 || currentReading.deviceType == DEVICETYPE.SP565)
            {
                if (currentReading.readingType == READINGTYPE.LIVEANEMOMETER)
                {
                    // For SP555/SP565, only the live anemometer builder gets the document. The two
                    // volume flow average builders get only the graphics and page.
                    CreateSP555OrSP565MiniLiveAnemometerReportPDF(ref document, ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.MULTIAVERAGE)
                {
                    CreateSP555OrSP565MiniVolumeFlowMultiAverageReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.TIMEDAVERAGE)
                {
                    CreateSP555OrSP565MiniVolumeFlowTimedAverageReportPDF(ref gfx, page);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP9080)
            {
                if (currentReading.readingType == READINGTYPE.LIVEVIBRATION)
                {
                    CreateSP9080MiniLiveVibrationReportPDF(ref gfx, page);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP670)
            {
                if (currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    CreateSP670MiniLiveHighPressureReportPDF(ref gfx, page);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP597)
            {
                if (currentReading.readingType == READINGTYPE.LIVETHERMOHYGROMETER)
                {
                    CreateSP597MiniLiveThermoHygrometerReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    CreateSP597MiniLoggerThermoHygrometerReportPDF(ref document, ref gfx, page);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.OBDELIA285 || currentReading.deviceType == DEVICETYPE.OBDELIA287)
            {
                // Unlike the printer path, clamp meter PDFs are drawn only for LIVECLAMPMETER
                // readings. Any other reading type leaves the page blank.
                if (currentReading.readingType == READINGTYPE.LIVECLAMPMETER)
                {
                    CreateClampMeterReportPDF(ref gfx, page);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.REPORT)
            {
                if (currentReading.readingType == READINGTYPE.GASRATE)
                {
                    CreateGasRateReadingReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.SUPERHEATANDSUBCOOLING)
                {
                    CreateSuperheatAndSubcoolingReadingReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.COOLANDHEAT)
                {
                    CreateCoolAndHeatEnthalpyReadingReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.PIPESIZE)
                {
                    // Pipe size reports do get a PDF, even though the printer path refuses them.
                    CreatePipeSizeReadingReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTAIR)
                {
                    CreateAmbientAirReadingReportPDF(ref gfx, page);
                }
                else if (currentReading.readingType == READINGTYPE.MULTIROOM)
                {
                    CreateMultiRoomReadingReportPDF(ref gfx, page);
                }
            }
            // Strips the characters in invalidChars from the reference ID so it can be used as a
            // file name. This changes sReferenceID on the ReadingModel passed in, not on a copy. A
            // null sReferenceID makes IndexOfAny throw, and SendReport's catch turns that into an
            // alert.
            if (currentReading.sReferenceID.IndexOfAny(invalidChars) >= 0)
            {
                currentReading.sReferenceID = currentReading.sReferenceID.RemoveAny(invalidChars);
            }

            // The file name is the cleaned reference ID plus ".pdf". For example, "R:1" becomes
            // "R1.pdf" if ':' is in invalidChars. Two readings with the same ID therefore write to
            // the same cache file.
            string tempPath = Path.Combine(systemHelper.GetExternalCacheDirectory(), string.Format("{0}.pdf", currentReading.sReferenceID));

            try
            {
                // The save happens only after every builder has drawn, so pages added by logger
                // builders are included.
                document.Save(tempPath);
            }
            catch (Exception ex)
            {
                // The alert is not awaited, and the exception is not rethrown, so the caller
                // carries on as if the save had worked.
                UserDialogs.Instance.AlertAsync("Exception SaveTempPDFFile: " + ex.ToString());
            }


            // The path is returned whether or not the save succeeded, and SendReport attaches it
            // as given.
            return tempPath;
        }
    }
}
