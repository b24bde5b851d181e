using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using DorviRen.Helpers;
using DorviRen.Interfaces;
using DorviRen.Navigation;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// The core of the report screen: it takes the reading an instrument, a calculator or a job
    /// list hands over by message, shows it as HTML, and saves it to a job, edits its reference,
    /// prints, e-mails, shares or deletes it. The report builders of each device and reading type
    /// live in the other pieces of this class.
    /// </summary>
    public partial class ViewReportViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// The reading on show. It is replaced whole by each "ViewReportPage-..." message, and
        /// every report property reads through it.
        /// </summary>
        public ReadingModel currentReading = new ReadingModel();

        /// <summary>
        /// Backing field of sHTMLReport.
        /// </summary>
        string _sHTMLReport = "";

        /// <summary>
        /// An empty string means no temp file is held. SendReport and OnBackButtonClicked test for
        /// it before deleting.
        /// </summary>
        string sTempPDFFileToAttach = "";
        string sTempCSVFileToAttach = "";

        /// <summary>
        /// This message and invalidChars list the same ten characters, so a change to one must be
        /// made to the other.
        /// </summary>
        public string sCannotContain = "Reference cannot contain * $ \\ / ? > < : \" |";
        /// <summary>
        /// Any of these characters in the reference ID is stripped before the ID is used as the
        /// PDF or CSV file name, and the reference prompt does not accept them.
        /// </summary>
        public char[] invalidChars = { '*', '$', '\\', '/', '?', '>', '<', ':', '\"', '|' };

        #endregion

        #region Construction

        /// <summary>
        /// The reading arrives after the page has been created: "ViewReportPage-New" from the
        /// instruments and calculators, "-OpenJob", "-ClosedJob" and "-SignOffJob" from the job
        /// report lists, and "-SaveAndExit" from OpenJobsToSaveReportToPage once a job has been
        /// chosen. Other ReadingModel messages are ignored.
        /// </summary>
        public ViewReportViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base(null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;

            Messenger.Default.Register<NotificationMessage<ReadingModel>>(this, async (message) =>
            {
                if (message.Notification == "ViewReportPage-New")
                {
                    SetReading(message.Content, REPORTVIEWTYPE.NEWTESTINGREADING);
                }
                else if (message.Notification == "ViewReportPage-OpenJob")
                {
                    SetReading(message.Content, REPORTVIEWTYPE.OPENJOB);
                }
                else if (message.Notification == "ViewReportPage-ClosedJob")
                {
                    SetReading(message.Content, REPORTVIEWTYPE.CLOSEDJOB);
                }
                else if (message.Notification == "ViewReportPage-SignOffJob")
                {
                    SetReading(message.Content, REPORTVIEWTYPE.SIGNOFFJOB);
                }
                else if (message.Notification == "ViewReportPage-SaveAndExit")
                {
                    // The same reading, now carrying the chosen job's ID and guid.
                    currentReading = message.Content;
                    await SaveReadingToJobAndExit();
                }
            });
        }

        #endregion

        #region Screen

        public string sPageTitle { get; set; } = "";

        /// <summary>
        /// The report HTML follows currentReading, so it is rebuilt whenever the reading or its
        /// reference changes.
        /// </summary>
        void SetReading(ReadingModel reading, REPORTVIEWTYPE enumViewType)
        {
            currentReading = reading;
            enumReportViewType = enumViewType;

            // Readings that come from a job are saved already; a new testing reading is not.
            bReadingHasBeenSaved = enumViewType != REPORTVIEWTYPE.NEWTESTINGREADING;
            bReportRefSet = false;

            InitialiseForViewReport();
        }

        public void InitialiseForViewReport()
        {
            sPageTitle = sDeviceType;
            sHTMLReport = GetReadingReportInHtml();

            RefreshScreenData();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            bViewHasAppeared = true;

            // Bindings are raised again each time the page appears, for example on the way back
            // from the printer or the open jobs page.
            RefreshScreenData();
        }

        /// <summary>
        /// The bound properties read through currentReading and the view type, and replacing
        /// either raises no change events of its own, so every bound property is raised here.
        /// </summary>
        public void RefreshScreenData()
        {
            RaisePropertyChanged(() => enumReportViewType);
            RaisePropertyChanged(() => sPageTitle);

            RaisePropertyChanged(() => sReferenceTitle);
            RaisePropertyChanged(() => sReferenceID);
            RaisePropertyChanged(() => sHTMLReport);

            RaisePropertyChanged(() => sEditRefTitle);
            RaisePropertyChanged(() => sSavetoJobTitle);
            RaisePropertyChanged(() => sPrintTitle);
            RaisePropertyChanged(() => sEmailTitle);
            RaisePropertyChanged(() => sShareTitle);
            RaisePropertyChanged(() => sDeleteOrBackTitle);

            RaisePropertyChanged(() => bSaveButtonVisible);
            RaisePropertyChanged(() => bEditButtonVisible);
            RaisePropertyChanged(() => bDeleteButtonVisible);
            RaisePropertyChanged(() => bPrintButtonVisible);

            RaisePropertyChanged(() => iEditRefButtonColumnSpan);
            RaisePropertyChanged(() => iDeleteButtonColumnSpan);
            RaisePropertyChanged(() => iPrintButtonColumn);
            RaisePropertyChanged(() => iPrintButtonColumnSpan);
            RaisePropertyChanged(() => iEmailButtonColumn);
            RaisePropertyChanged(() => iEmailButtonColumnSpan);
            RaisePropertyChanged(() => iShareButtonColumn);
            RaisePropertyChanged(() => iShareButtonColumnSpan);
        }

        /// <summary>
        /// Chooses the HTML report by device type, then by reading type, in the same way as
        /// PrintReport and SaveTempPDFFile. A device and reading pair with no branch shows an empty
        /// report.
        /// </summary>
        public string GetReadingReportInHtml()
        {
            if (currentReading.deviceType == DEVICETYPE.SP620 || currentReading.deviceType == DEVICETYPE.BT608)
            {
                if (currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    return GetManometerMiniLivePressureReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.WORKINGPRESSURE)
                {
                    return GetManometerMiniWorkingPressureReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.LETBYTIGHTNESS)
                {
                    return GetManometerMiniLBTReadingReportInHtml();
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.DC710 || currentReading.deviceType == DEVICETYPE.DC711)
            {
                if (currentReading.readingType == READINGTYPE.FGA)
                {
                    return GetDC710OrDC711MiniFGAReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO)
                {
                    return GetDC710OrDC711MiniAmbientCOReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.DIFFTEMP)
                {
                    return GetDC710OrDC711MiniDiffTempReadingReportInHtml();
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    return GetManometerMiniLivePressureReadingReportInHtml();
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.WORKINGPRESSURE)
                {
                    return GetManometerMiniWorkingPressureReadingReportInHtml();
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.LETBYTIGHTNESS)
                {
                    return GetManometerMiniLBTReadingReportInHtml();
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP1000)
            {
                if (currentReading.readingType == READINGTYPE.LIVECO2)
                {
                    return GetSP1000MiniLiveCO2ReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO2)
                {
                    return GetSP1000MiniAmbientCO2ReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    return GetSP1000MiniLoggerCO2ReadingReportInHtml();
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP700)
            {
                if (currentReading.readingType == READINGTYPE.LIVECO)
                {
                    return GetSP700MiniLiveCOReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO)
                {
                    return GetSP700MiniAmbientCOReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    return GetSP700MiniLoggerCOReadingReportInHtml();
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP341 || currentReading.deviceType == DEVICETYPE.SP323)
            {
                if (currentReading.readingType == READINGTYPE.LIVETEMP)
                {
                    return GetSP341OrSP323MiniLiveTempReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.DIFFTEMP || currentReading.readingType == READINGTYPE.DIFFTEMP2X)
                {
                    return GetSP341OrSP323MiniDiffTempReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    return GetSP341OrSP323MiniLoggerTemperatureReadingReportInHtml();
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP555 || currentReading.deviceType == DEVICETYPE.SP565)
            {
                if (currentReading.readingType == READINGTYPE.LIVEANEMOMETER)
                {
                    return GetSP555OrSP565MiniLiveAnemometerReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.MULTIAVERAGE)
                {
                    return GetSP555OrSP565MiniVolumeFlowMultiAverageReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.TIMEDAVERAGE)
                {
                    return GetSP555OrSP565MiniVolumeFlowTimedAverageReadingReportInHtml();
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP9080)
            {
                if (currentReading.readingType == READINGTYPE.LIVEVIBRATION)
                {
                    return GetSP9080MiniLiveVibrationReadingReportInHtml();
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP670)
            {
                if (currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    return GetSP670MiniLiveHighPressureReadingReportInHtml();
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP597)
            {
                if (currentReading.readingType == READINGTYPE.LIVETHERMOHYGROMETER)
                {
                    return GetSP597MiniLiveThermoHygrometerReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    return GetSP597MiniLoggerThermoHygrometerReadingReportInHtml();
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.BT605)
            {
                // A record from the list tab shows its record fields; every other vacuum reading
                // shows the single value, as in the printer and CSV reports.
                if (currentReading.readingType == READINGTYPE.LISTVACUUMGAUGE)
                {
                    return GetVacuumRecordReportInHtml();
                }
                else
                {
                    return GetVacuumReadingReportInHtml();
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.OBDELIA285 || currentReading.deviceType == DEVICETYPE.OBDELIA287)
            {
                return GetClampMeterReportInHtml();
            }
            else if (currentReading.deviceType == DEVICETYPE.REPORT)
            {
                if (currentReading.readingType == READINGTYPE.GASRATE)
                {
                    return GetGasRateReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.SUPERHEATANDSUBCOOLING)
                {
                    return GetSuperheatAndSubcoolingReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.COOLANDHEAT)
                {
                    return GetCoolAndHeatEnthalpyReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.PIPESIZE)
                {
                    return GetPipeSizeReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTAIR)
                {
                    return GetAmbientAirReadingReportInHtml();
                }
                else if (currentReading.readingType == READINGTYPE.MULTIROOM)
                {
                    return GetMultiRoomReadingReportInHtml();
                }
            }

            return "";
        }

        #endregion

        #region Commands

        #region SaveToJob Command
        public RelayCommand OnSaveToJobButtonClicked => new RelayCommand(SaveToJob);

        /// <summary>
        /// With a job open (one chosen from the jobs list before the reading was taken) the reading
        /// goes straight to it. Otherwise the open jobs page lets the user choose one, and sends
        /// the reading back with "ViewReportPage-SaveAndExit".
        /// </summary>
        private async void SaveToJob()
        {
            if (App.SelectedJobDetails.guidItemID != Guid.Empty && !App.SelectedJobDetails.bJobClosed)
            {
                currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
                currentReading.sJobID = App.SelectedJobDetails.sJobID;

                await SaveReadingToJobAndExit();
            }
            else
            {
                // The reading is sent after navigation, when the page's view model exists to
                // receive it.
                await _navigationService.NavigateToAsync("OpenJobsToSaveReportToPage");
                Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "OpenJobsToSaveReportToPage-CurrentReport"));
            }
        }

        /// <summary>
        /// Saves the reading, with its sub-readings, under the job its guidParentID names, then
        /// leaves the report page. The sub-reading count is stored with the reading because
        /// ReadingsDBHelper loads the sub-readings back only when it is above zero.
        /// </summary>
        private async Task SaveReadingToJobAndExit()
        {
            currentReading.iSubReadingCount = currentReading.subReadings.Count;

            App.ReadingsDB.SaveUpdateItem(currentReading, (value) =>
            {
                currentReading = value;
            });

            bReadingHasBeenSaved = true;

            await GoBackAsync();
        }
        #endregion

        #region EditReference Command
        public RelayCommand OnEditReferenceButtonClicked => new RelayCommand(EditReference);

        /// <summary>
        /// Asks for a new reference. OK stays disabled while the text is empty or holds any of
        /// invalidChars, since the reference becomes the file name of the PDF and CSV. A reading
        /// that is saved already is updated in the database at once.
        /// </summary>
        private async void EditReference()
        {
            PromptConfig promptConfig = new PromptConfig();
            promptConfig.Title = sEditRefTitle;
            promptConfig.Message = sCannotContain;
            promptConfig.Text = sReferenceID;
            promptConfig.OkText = "OK";
            promptConfig.OnTextChanged = args =>
            {
                args.IsValid = !string.IsNullOrEmpty(args.Value) && args.Value.IndexOfAny(invalidChars) < 0;
            };

            PromptResult result = await _userDialogs.PromptAsync(promptConfig);

            if (result.Ok)
            {
                sReferenceID = result.Text;
                bReportRefSet = true;

                if (bReadingHasBeenSaved)
                {
                    App.ReadingsDB.SaveUpdateItem(currentReading, (value) =>
                    {
                        currentReading = value;
                    });
                }

                // The reference is part of the report itself.
                sHTMLReport = GetReadingReportInHtml();
            }
        }
        #endregion

        #region Print Command
        public RelayCommand OnPrintButtonClicked => new RelayCommand(async () => await PrintReport());
        #endregion

        #region DeleteOrBack Command
        /// <summary>
        /// This single button deletes only when the view type is OPENJOB; in every other view type
        /// it acts as Back. Its caption comes from sDeleteOrBackTitle and follows the same rule.
        /// </summary>
        public RelayCommand OnDeleteOrBackButtonClicked => new RelayCommand(() =>
        {
            if (enumReportViewType == REPORTVIEWTYPE.OPENJOB)
            {
                DeleteReadingFromDBAndExit();
            }
            else
            {
                OnBackButtonClicked();
            }
        });

        /// <summary>
        /// If the user answers No, nothing is deleted and the page stays open. Deleting the reading
        /// deletes its sub-readings too.
        /// </summary>
        private async void DeleteReadingFromDBAndExit()
        {
            bool bAnswer = await _userDialogs.ConfirmAsync("Are you sure?", "Delete Report", "Yes", "No");
            if (bAnswer)
            {
                App.ReadingsDB.DeleteItem(currentReading.guidItemID);
                OnBackButtonClicked();
            }
        }
        #endregion

        #region Back
        /// <summary>
        /// Temp files are removed before navigating back one page. The delete path, the save path
        /// and the non-OPENJOB path of OnDeleteOrBackButtonClicked also end here.
        /// </summary>
        public override async void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            await GoBackAsync();
        }

        private async Task GoBackAsync()
        {
            if (sTempPDFFileToAttach != "")
            {
                DeleteTempFile(sTempPDFFileToAttach);
            }

            if (sTempCSVFileToAttach != "")
            {
                DeleteTempFile(sTempCSVFileToAttach);
            }

            await _navigationService.GoBackXPagesAsync(1);

            // The instrument or calculator screen stopped its updates when it opened this report.
            if (enumReportViewType == REPORTVIEWTYPE.NEWTESTINGREADING)
            {
                Messenger.Default.Send("ClearCurrentReadingAndRestartUpdatesAndTimers");
            }
        }
        #endregion

        #endregion

        #region Report files

        /// <summary>
        /// Builds the CSV report for the reading's device and reading type, the same choice as
        /// SaveTempPDFFile makes, and saves it in the external cache directory under the reading's
        /// reference ID. The path is returned even when the save failed.
        /// </summary>
        private string SaveTempCSVFile(ReadingModel currentReading)
        {
            ISystemHelper systemHelper = DependencyService.Get<ISystemHelper>();

            StringBuilder sbOutput = new StringBuilder();

            if (currentReading.deviceType == DEVICETYPE.SP620 || currentReading.deviceType == DEVICETYPE.BT608)
            {
                if (currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    CreateManometerMiniLivePressureReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.WORKINGPRESSURE)
                {
                    CreateManometerMiniWorkingPressureReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.LETBYTIGHTNESS)
                {
                    CreateManometerMiniLBTReadingReportCSV(sbOutput);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.BT605)
            {
                CreateVacuumgaugeReportCSV(sbOutput);
            }
            else if (currentReading.deviceType == DEVICETYPE.DC710 || currentReading.deviceType == DEVICETYPE.DC711)
            {
                if (currentReading.readingType == READINGTYPE.FGA)
                {
                    CreateDC710OrDC711MiniFGAReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO)
                {
                    CreateDC710OrDC711MiniAmbientCOReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.DIFFTEMP)
                {
                    CreateDC710OrDC711MiniDiffTempReportCSV(sbOutput);
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    CreateManometerMiniLivePressureReportCSV(sbOutput);
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.WORKINGPRESSURE)
                {
                    CreateManometerMiniWorkingPressureReportCSV(sbOutput);
                }
                else if (currentReading.deviceType == DEVICETYPE.DC711 && currentReading.readingType == READINGTYPE.LETBYTIGHTNESS)
                {
                    CreateManometerMiniLBTReadingReportCSV(sbOutput);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP1000)
            {
                if (currentReading.readingType == READINGTYPE.LIVECO2)
                {
                    CreateSP1000MiniLiveCO2ReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO2)
                {
                    CreateSP1000MiniAmbientCO2ReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    CreateSP1000MiniLoggerCO2ReportCSV(sbOutput);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP700)
            {
                if (currentReading.readingType == READINGTYPE.LIVECO)
                {
                    CreateSP700MiniLiveCOReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTCO)
                {
                    CreateSP700MiniAmbientCOReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    CreateSP700MiniLoggerCOReportCSV(sbOutput);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP341 || currentReading.deviceType == DEVICETYPE.SP323)
            {
                if (currentReading.readingType == READINGTYPE.LIVETEMP)
                {
                    CreateSP341OrSP323MiniLiveTempReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.DIFFTEMP || currentReading.readingType == READINGTYPE.DIFFTEMP2X)
                {
                    CreateSP341OrSP323MiniDiffTempReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    CreateSP341OrSP323MiniLoggerTemperatureReportCSV(sbOutput);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP555 || currentReading.deviceType == DEVICETYPE.SP565)
            {
                if (currentReading.readingType == READINGTYPE.LIVEANEMOMETER)
                {
                    CreateSP555OrSP565MiniLiveAnemometerReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.MULTIAVERAGE)
                {
                    CreateSP555OrSP565MiniVolumeFlowMultiAverageReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.TIMEDAVERAGE)
                {
                    CreateSP555OrSP565MiniVolumeFlowTimedAverageReportCSV(sbOutput);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP9080)
            {
                if (currentReading.readingType == READINGTYPE.LIVEVIBRATION)
                {
                    CreateSP9080MiniLiveVibrationReportCSV(sbOutput);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP670)
            {
                if (currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                {
                    CreateSP670MiniLiveHighPressureReportCSV(sbOutput);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.SP597)
            {
                if (currentReading.readingType == READINGTYPE.LIVETHERMOHYGROMETER)
                {
                    CreateSP597MiniLiveThermoHygrometerReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.LOGGER)
                {
                    CreateSP597MiniLoggerLiveThermoHygrometerReportCSV(sbOutput);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.OBDELIA285 || currentReading.deviceType == DEVICETYPE.OBDELIA287)
            {
                if (currentReading.readingType == READINGTYPE.LIVECLAMPMETER)
                {
                    CreateClampMeterReportCSV(sbOutput);
                }
            }
            else if (currentReading.deviceType == DEVICETYPE.REPORT)
            {
                if (currentReading.readingType == READINGTYPE.GASRATE)
                {
                    CreateGasRateReadingReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.SUPERHEATANDSUBCOOLING)
                {
                    CreateSuperheatAndSubcoolingReadingReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.COOLANDHEAT)
                {
                    CreateCoolAndHeatEnthalpyReadingReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.PIPESIZE)
                {
                    CreatePipeSizingReadingReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.AMBIENTAIR)
                {
                    CreateAmbientAirReadingReportCSV(sbOutput);
                }
                else if (currentReading.readingType == READINGTYPE.MULTIROOM)
                {
                    CreateMultiRoomReadingReportCSV(sbOutput);
                }
            }

            // The reference ID becomes the file name, so characters in invalidChars are stripped,
            // as SaveTempPDFFile does.
            if (currentReading.sReferenceID.IndexOfAny(invalidChars) >= 0)
            {
                currentReading.sReferenceID = currentReading.sReferenceID.RemoveAny(invalidChars);
            }

            string tempPath = Path.Combine(systemHelper.GetExternalCacheDirectory(), string.Format("{0}.csv", currentReading.sReferenceID));

            try
            {
                File.WriteAllText(tempPath, sbOutput.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // The alert is not awaited, and the path is returned even when the save failed.
                UserDialogs.Instance.AlertAsync("Exception SaveTempCSVFile: " + ex.ToString());
            }

            return tempPath;
        }

        /// <summary>
        /// Moves drawing onto a fresh page when the next block, of height dXRectHeight, would pass
        /// dBottomMargin. gfx and dCurrentYCursorPosition are replaced by ref, so the caller goes
        /// on drawing on the new page from the top margin.
        /// </summary>
        private static void CheckIfNewPageNeeded(ref XGraphics gfx, ref PdfDocument document, double dXRectHeight, double dTopMargin, double dBottomMargin, ref double dCurrentYCursorPosition)
        {
            if (dCurrentYCursorPosition + dXRectHeight > dBottomMargin)
            {
                gfx = XGraphics.FromPdfPage(document.AddPage());
                dCurrentYCursorPosition = dTopMargin;
            }
        }

        /// <summary>
        /// Pads the text on the left so that it sits in the middle of a printer line iWidth
        /// characters wide. Text as wide as the line or wider is returned as it is.
        /// </summary>
        public string ReturnCenteredString(int iWidth, string sText)
        {
            if (sText == null)
            {
                return "";
            }

            if (sText.Length >= iWidth)
            {
                return sText;
            }

            int iPadding = (iWidth - sText.Length) / 2;

            return new string(' ', iPadding) + sText;
        }

        #endregion

        #region Titles

        // Titles held by ReadingHelper, which the e-mailed job reports use as well.
        public string sReportTitle { get { return ReadingHelper.sReportTitle; } }
        public string sFailedTitle { get { return ReadingHelper.sFailedTitle; } }
        public string sIncompleteTitle { get { return ReadingHelper.sIncompleteTitle; } }
        public string sLivePressureReportTitle { get { return ReadingHelper.sLivePressureReportTitle; } }
        public string sWorkingPressureReportTitle { get { return ReadingHelper.sWorkingPressureReportTitle; } }
        public string sFGAReportTitle { get { return ReadingHelper.sFGAReportTitle; } }
        public string sAmbientCOReportTitle { get { return ReadingHelper.sAmbientCOReportTitle; } }
        public string sDiffTempReportTitle { get { return ReadingHelper.sDiffTempReportTitle; } }
        public string sLiveCO2ReportTitle { get { return ReadingHelper.sLiveCO2ReportTitle; } }
        public string sAmbientCO2ReportTitle { get { return ReadingHelper.sAmbientCO2ReportTitle; } }
        public string sLoggerCO2ReportTitle { get { return ReadingHelper.sLoggerCO2ReportTitle; } }
        public string sLiveCOReportTitle { get { return ReadingHelper.sLiveCOReportTitle; } }
        public string sLoggerCOReportTitle { get { return ReadingHelper.sLoggerCOReportTitle; } }
        public string sLiveTemperatureReportTitle { get { return ReadingHelper.sLiveTemperatureReportTitle; } }
        public string sLoggerTemperatureReportTitle { get { return ReadingHelper.sLoggerTemperatureReportTitle; } }
        public string sLiveAnemometerReportTitle { get { return ReadingHelper.sLiveAnemometerReportTitle; } }
        public string sVolumeFlowMultiAverageReportTitle { get { return ReadingHelper.sVolumeFlowMultiAverageReportTitle; } }
        public string sVolumeFlowTimedAverageReportTitle { get { return ReadingHelper.sVolumeFlowTimedAverageReportTitle; } }
        public string sLiveVibrationReportTitle { get { return ReadingHelper.sLiveVibrationReportTitle; } }
        public string sLiveHighPressureReportTitle { get { return ReadingHelper.sLiveHighPressureReportTitle; } }
        public string sLiveThermoHygrometerReportTitle { get { return ReadingHelper.sLiveThermoHygrometerReportTitle; } }
        public string sLoggerThermoHygrometerReportTitle { get { return ReadingHelper.sLoggerThermoHygrometerReportTitle; } }
        public string sGasRateReportTitle { get { return ReadingHelper.sGasRateReportTitle; } }
        public string sSuperheatAndSubcoolingReportTitle { get { return ReadingHelper.sSuperheatAndSubcoolingReportTitle; } }
        public string sCoolAndHeatEnthalpyReportTitle { get { return ReadingHelper.sCoolAndHeatEnthalpyReportTitle; } }
        public string sClampMeterReportTitle { get { return ReadingHelper.sClampMeterReportTitle; } }
        public string sRefrigerantTypeTitle { get { return ReadingHelper.sRefrigerantTypeTitle; } }
        public string sReturnAirTitle { get { return ReadingHelper.sReturnAirTitle; } }
        public string sSupplyAirTitle { get { return ReadingHelper.sSupplyAirTitle; } }
        public string sRelativeHumidityTitle { get { return ReadingHelper.sRelativeHumidityTitle; } }
        public string sDryBulbTemperatureTitle { get { return ReadingHelper.sDryBulbTemperatureTitle; } }
        public string sWetBulbTemperatureTitle { get { return ReadingHelper.sWetBulbTemperatureTitle; } }
        public string sDewPointTemperatureTitle { get { return ReadingHelper.sDewPointTemperatureTitle; } }
        public string sInitialReadingTitle { get { return ReadingHelper.sInitialReadingTitle; } }
        public string sFinalReadingTitle { get { return ReadingHelper.sFinalReadingTitle; } }
        public string sGasRateTitle { get { return ReadingHelper.sGasRateTitle; } }
        public string sNoTempProbe { get { return ReadingHelper.sNoTempProbe; } }
        public string sTargetTitle { get { return ReadingHelper.sTargetTitle; } }
        public string sSuperheatTitle { get { return ReadingHelper.sSuperheatTitle; } }
        public string sSuctionLineTitle { get { return ReadingHelper.sSuctionLineTitle; } }
        public string sLowSidePressureTitle { get { return ReadingHelper.sLowSidePressureTitle; } }
        public string sLowSideTemperatureTitle { get { return ReadingHelper.sLowSideTemperatureTitle; } }
        public string sVaporSaturationTitle { get { return ReadingHelper.sVaporSaturationTitle; } }
        public string sSubcoolingTitle { get { return ReadingHelper.sSubcoolingTitle; } }
        public string sLiquidLineTitle { get { return ReadingHelper.sLiquidLineTitle; } }
        public string sHighSidePressureTitle { get { return ReadingHelper.sHighSidePressureTitle; } }
        public string sHighSideTemperatureTitle { get { return ReadingHelper.sHighSideTemperatureTitle; } }
        public string sLiquidSaturationTitle { get { return ReadingHelper.sLiquidSaturationTitle; } }
        public string sEnthalpyTitle { get { return ReadingHelper.sEnthalpyTitle; } }
        public string sEnergyTitle { get { return ReadingHelper.sEnergyitle; } }
        public string sAmbientAirTitle { get { return ReadingHelper.sAmbientAirTitle; } }
        public string sMultiRoomTitle { get { return ReadingHelper.sMultiRoomTitle; } }

        // Titles only this report screen uses.
        public string sPassedTitle { get { return "Passed"; } }
        public string sAmbientAirReportTitle { get { return "- Ambient Air Report -"; } }
        public string sMultiRoomReportTitle { get { return "- Multi Room Report -"; } }
        public string sPipeSizeReportTitle { get { return "- Pipe Sizing Report -"; } }
        public string sVacuumgaugeReportTitle { get { return "- Vacuumgauge Report -"; } }
        public string sVacuumgaugeRecordReportTitle { get { return "- Vacuumgauge Record Report -"; } }

        // Pipe sizing table headings, as the e-mailed pipe sizing report writes them.
        public string sPipeCombinations { get { return "Pipe Run Combinations"; } }
        public string sPipePressureUnit { get { return "mbar"; } }
        public string sPipeName { get { return "Label"; } }
        public string sPipeGasRate { get { return "Gas Rate"; } }
        public string sPipeSize { get { return "Pipe Size"; } }
        public string sPipeSizePressureDrop { get { return "mbar"; } }

        #endregion
    }
}
