/*
 * Captures the customer's name and signature for the selected job, then emails the reports handed
 * over from the report selection page and closes the job. The report list and the consolidation
 * choice arrive by message, which the constructor registers for. OnAppearing may show a reminder
 * popup, loads any stored signature JSON from the job into the page through viewModelPage, and
 * validates. Saving serializes the drawn points into the job and emails with sign-off; only when
 * that succeeds are the job and its readings marked closed and the app goes back three pages.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Acr.UserDialogs;
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Plugin.BLE.Abstractions;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using DorviRen.Interfaces;
using DorviRen.Pages;
using DorviRen.Resources;
using DorviRen.Utilities;
using DorviRen.Utilities.Helpers;
using Rectangle = Xamarin.Forms.Rectangle;
using DorviRen.Models;
using DorviRen.Helpers;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Newtonsoft.Json;
using DorviRen.Navigation;
using Newtonsoft.Json.Linq;
using Plugin.InputKit;

namespace DorviRen.ViewModels
{
    public class SignOffJobSignatureViewModel : BaseViewModel
    {
        #region Global Properties

        private readonly INavigationServiceOBDELIA _navigationService;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Page-side hook for the signature pad, assigned from outside. While it is null,
        /// validation finds no points and loading a stored signature has nothing to draw on.
        /// </summary>
        public IViewModelPage viewModelPage { get; set; }

        /// <summary>
        /// Set by the incoming notification: true for the "-ConsolidateSP341Single" variant and
        /// false for the plain one, then passed on to EmailReports.
        /// </summary>
        public bool bConsolidateMultipleSP341SingleReportsInTo1MultiPointReport = false;

        #region UI Properties

        public string sPageTitle
        {
            get { return "Sign Off: " + App.SelectedJobDetails.sJobID; }
        }

        public string sInfoTitle
        {
            get { return "Please Hand Phone to Customer for Signature"; }
        }

        public string sNameText
        {
            get { return "Name"; }
        }

        public string sSignatureText
        {
            get { return "Signature:"; }
        }

        public string sTouchHereToClearTitle => "Touch here to Clear";

        public string sSaveText => "Save";

        public string sNameValidationMessage => "Please input Customer Name";

        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return AppResources.TPIiOSMainGridPadding();

                return AppResources.OBDELIAAndroidMainGridPadding();
            }
        }

        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                    return 0;

                return App.ScaleSize(10);
            }
        }

        public int iButtonFontSize => App.ScaleSize(10);

        public int iInfoTitleFontSize => App.ScaleSize(12);

        public int iTitleFontSize => App.ScaleSize(10);

        public int iEntryFontSize => App.ScaleSize(12);

        public int iMargin => App.ScaleSize(4);

        public int iPadding => App.ScaleSize(15);

        public int iCornerRadius => App.ScaleSize(15);

        public int iBorderWidth => App.ScaleSize(1);

        /// <summary>
        /// Reads App.SelectedJobDetails on every access, so the name and signature properties below
        /// edit the shared job object in place.
        /// </summary>
        public JobModel currentJobDetails { get => App.SelectedJobDetails; }

        /// <summary>
        /// The setter writes straight to the job, raises its own change and revalidates; assigning
        /// the current value does nothing.
        /// </summary>
        public string sSignedOffName
        {
            get { return currentJobDetails.sSignedOffName; }
            set
            {
                if (currentJobDetails.sSignedOffName != value)
                {
                    currentJobDetails.sSignedOffName = value;
                    RaisePropertyChanged("sSignedOffName");

                    // Check if details are valid
                    bAreSignOffDetailsValid = CheckSignOffDetailsAreValid();
                }
            }
        }

        public string sSignedOffSignatureData
        {
            get { return currentJobDetails.sSignedOffSignatureData; }
            set
            {
                if (currentJobDetails.sSignedOffSignatureData != value)
                {
                    currentJobDetails.sSignedOffSignatureData = value;
                    RaisePropertyChanged("sSignedOffSignatureData");

                    // Check if details are valid
                    bAreSignOffDetailsValid = CheckSignOffDetailsAreValid();
                }
            }
        }

        private bool _bAreSignOffDetailsValid = false;

        public bool bAreSignOffDetailsValid
        {
            get { return _bAreSignOffDetailsValid; }
            set { Set(ref _bAreSignOffDetailsValid, value); }
        }

        /// <summary>
        /// Valid only when a name is present and the page reports at least one signature point.
        /// Example: a name of "A" with no strokes gives 0 points and returns false; with no page
        /// attached, points is null and counts as 0.
        /// </summary>
        private bool CheckSignOffDetailsAreValid()
        {
            // Check Name Exists
            // Check Signature Exists
            var points = viewModelPage?.GetSignaturePoints().ToList();

            if (string.IsNullOrEmpty(sSignedOffName) || (points?.Count ?? 0) == 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        #endregion

        #region OnPopAsync

        /// <summary>
        /// As on the report page, the type is re-registered so the next resolve builds a new
        /// instance, and Cleanup is called on this one.
        /// </summary>
        public override void OnPopAsync(Xamarin.Forms.Page page)
        {
            SimpleIoc.Default.Unregister<SignOffJobSignatureViewModel>();
            SimpleIoc.Default.Register<SignOffJobSignatureViewModel>();
            Cleanup();
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Reports to email and close; stays empty until one of the notifications below replaces
        /// it.
        /// </summary>
        private List<DisplayReportModel> selectedReports = new List<DisplayReportModel>();
        public SignatureModel signatureDataSignedOff = new SignatureModel();

        public SignOffJobSignatureViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base()
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;

            // Both notifications replace the report list, and only the notification text decides
            // consolidation; any other text is ignored.
            Messenger.Default.Register<NotificationMessage<List<DisplayReportModel>>>(this, (message) =>
            {
                if (message.Notification == "SelectedReportsSignOffJobSignaturePage-ConsolidateSP341Single")
                {
                    selectedReports = message.Content;
                    bConsolidateMultipleSP341SingleReportsInTo1MultiPointReport = true;
                }
                else if (message.Notification == "SelectedReportsSignOffJobSignaturePage")
                {
                    selectedReports = message.Content;
                    bConsolidateMultipleSP341SingleReportsInTo1MultiPointReport = false;
                }
            }, false);
        }

        #endregion

        #region Page Appearing Code 

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Check and Show Reminders / Alerts

            // Reminder Message

            if (App.SettingsData.iReminderMessages == Resources.Enums.SHOWHIDE.SHOW && !App.VMLocator.AlertPageVM.bVisible)
            {
                // The shared AlertPageVM is marked visible before the popup is built, so a later
                // appearance while it is still visible skips the reminder. The push itself runs on
                // the main thread.
                App.VMLocator.AlertPageVM.bVisible = true;

                AlertPage page = new AlertPage();

                App.VMLocator.AlertPageVM.enumAlertType = Resources.Enums.ALERTPAGETYPE.REMINDERMESSAGE;

                App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sSignOffReminderMessage);
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(page, true);
                });
            }

            // Load Signature 
            bBusy = true;
            // Stored JSON is deserialized back into a SignatureModel; blank data or a null result
            // starts a new empty model, whose points are then handed to the page. bBusy is true
            // only while this load runs.
            if (!String.IsNullOrEmpty(sSignedOffSignatureData))
            {
                // Signature Data Available
                signatureDataSignedOff = JsonConvert.DeserializeObject<SignatureModel>(sSignedOffSignatureData) ?? new SignatureModel();

            }
            else
            {
                // Signature Data Blank
                signatureDataSignedOff = new SignatureModel();
            }

            viewModelPage?.SetSignaturePoints(signatureDataSignedOff.pointsArray);
            bBusy = false;

            // Check if details are valid
            bAreSignOffDetailsValid = CheckSignOffDetailsAreValid();
        }

        private bool _bBusy = false;
        public bool bBusy
        {
            get { return _bBusy; }
            set { Set(ref _bBusy, value); }
        }

        #endregion

        #region Save Sign Off Details 

        /// <summary>
        /// Returns true only when validation passes and EmailReports reports success. Invalid
        /// details trigger an alert and return false before anything is written.
        /// </summary>
        public async Task<bool> SaveSignOffDetails()
        {
            // Check Sign off Details
            if (CheckSignOffDetailsAreValid() == false)
            {
                await _userDialogs.AlertAsync("Please fill in the missing fields", "Missing Fields");
                return false;
            }

            // Save Customer Details

            _userDialogs.ShowLoading("");
            await Task.Delay(500);

            // Save Signature Data
            signatureDataSignedOff.iSignatureVersion = 1;
            // Points, box rectangle and version 1 go into signatureDataSignedOff; with no page
            // attached, the rectangle falls back to an empty Rectangle.
            signatureDataSignedOff.pointsArray = viewModelPage?.GetSignaturePoints().ToList();
            signatureDataSignedOff.rectSignatureBox = viewModelPage?.GetSignatureBoxRect() ?? new Rectangle();

            // Clearing first makes the setter see a change even when the new JSON equals the
            // stored text, so it always raises change and revalidates.
            sSignedOffSignatureData = "";
            sSignedOffSignatureData = JsonConvert.SerializeObject(signatureDataSignedOff);

            // Signature Stored in Job - need to save 
            // This will be saved just prior to closing the Job - see later in code

            if (await DorviRen.Helpers.EmailHelper.EmailReports(selectedReports, currentJobDetails, true, bConsolidateMultipleSP341SingleReportsInTo1MultiPointReport) == true)
            {
                // Close the Job / Readings Off

                _userDialogs.ShowLoading("");

                // Change Job Details to Closed Job
                currentJobDetails.bJobClosed = true;
                // Only at this point is the job, carrying the signature and the closed flag,
                // written to App.JobsDB.
                App.JobsDB.SaveUpdateItem(currentJobDetails, null);

                //Set the Current Job to the Closed Job Details
                App.SelectedJobDetails = currentJobDetails;

                // Close the Readings
                for (int i = 0; i < selectedReports.Count; i++)
                {
                    // Gas safety records are skipped; every other report is reloaded from
                    // App.ReadingsDB by guidItemID, marked closed and saved.
                    if (selectedReports[i].deviceType != Resources.Enums.DEVICETYPE.GASSAFETYRECORD)
                    {
                        ReadingModel reading = new ReadingModel();
                        reading = App.ReadingsDB.GetItem(selectedReports[i].guidItemID);
                        reading.bReadingClosed = true;
                        App.ReadingsDB.SaveUpdateItem(reading, (value) =>
                        {
                            reading = value;
                        });
                    }
                }

                _userDialogs.HideLoading();

                return true;
            }
            else
            {
                // Didnt Email Complete
                _userDialogs.HideLoading();
                // On failure the job stays open and is not written here, although the name and
                // signature remain on the in-memory job.
                return false;
            }
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Goes back three pages only after a successful save; a failed save keeps the user on this
        /// page.
        /// </summary>
        public RelayCommand OnSaveButtonClicked => new RelayCommand(async () =>
        {
            if (await SaveSignOffDetails())
                await _navigationService.GoBackXPagesAsync(3);

        }, false);

        /// <summary>
        /// Drawing and clearing change the page's points without going through any property here,
        /// so these commands revalidate explicitly.
        /// </summary>
        public RelayCommand OnStrokeCompleted => new RelayCommand(() =>
        {
            // Check if details are valid
            bAreSignOffDetailsValid = CheckSignOffDetailsAreValid();

        }, false);

        public RelayCommand OnClearedClicked => new RelayCommand(() =>
        {
            // Check if details are valid
            bAreSignOffDetailsValid = CheckSignOffDetailsAreValid();

        }, false);

        #endregion

        #region Back Button Logic

        /// <summary>
        /// Goes back one page without saving to the database; name and signature edits stay on the
        /// shared job object.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            _navigationService.GoBackXPagesAsync(1);
        }

        #endregion
    }
}
