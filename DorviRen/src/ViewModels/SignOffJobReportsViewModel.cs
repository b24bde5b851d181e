/*
 * Lists the selected job's readings and gas safety records so the user can tick which ones to sign
 * off or to email. A string message sets the mode and ticks every report, and
 * bSignOffThenEmailTrueJustEmailFalse then drives the titles and what the action button does. Each
 * time the page appears, the list is rebuilt from App.ReadingsDB and App.GasSafetyRecordsDB,
 * earlier ticks are kept by guidItemID, and the page goes back if nothing is found. The action
 * either navigates to the signature page and sends it the ticked reports by message, or emails
 * them directly; in both cases the list is then cleared.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Acr.UserDialogs;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DorviRen.Controls.MultiSelectListView;
using DorviRen.Interfaces;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Pages;
using DorviRen.Resources;
using DorviRen.Utilities.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public class SignOffJobReportsViewModel : BaseViewModel
    {
        #region Global Properties

        private readonly INavigationServiceOBDELIA _navigationService;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Mode flag: true means the chosen reports go through customer sign-off before emailing,
        /// false means they are emailed straight away. Only the Messenger handlers in the
        /// constructor change it; sPageTitle, sInfoTitle, sSignOffButtonText and the action command
        /// all read it.
        /// </summary>
        private bool bSignOffThenEmailTrueJustEmailFalse = true;

        #region UI Properties

        public string sUnselectAllButtonText => "Unselect All";

        public string sSelectAllButtonText => "Select All";

        /// <summary>
        /// Starts true; UpdateDisplayReportList sets it true while rebuilding and false when done.
        /// </summary>
        public bool _bIsLoading = true;
        public bool bIsLoading
        {
            get
            {
                return _bIsLoading;
            }
            set
            {
                Set(ref _bIsLoading, value);
            }
        }

        public string sPageTitle
        {
            get
            {
                if(bSignOffThenEmailTrueJustEmailFalse == true)
                    return "Select Reports to Sign Off";

                return "Select Reports to eMail";
            }
        }

        /// <summary>
        /// Computed from the list count and the mode, so it does not notify by itself; callers
        /// raise sInfoTitle after rebuilding the list or switching mode. An empty list shows "No
        /// Reports Found" in either mode.
        /// </summary>
        public string sInfoTitle
        {
            get
            {
                if ((listDisplayReport.Count > 0))
                {
                    if (bSignOffThenEmailTrueJustEmailFalse == true)
                        return "Select Reports to include in Sign Off eMail";

                    return "Select Reports to include in eMail";
                }

                return "No Reports Found";

            }
        }

        public string sSignOffButtonText
        {
            get
            {
                if (bSignOffThenEmailTrueJustEmailFalse == true)
                    return "Sign Off Selected Reports";

                return "eMail Selected Reports";
            }
        }

        /// <summary>
        /// Uses the iOS padding resource when the runtime platform is iOS, and the Android one on
        /// every other platform.
        /// </summary>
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

        public int iMargin => App.ScaleSize(4);

        public int iPadding => App.ScaleSize(15);

        public int iCornerRadius => App.ScaleSize(15);

        public int iBorderWidth => App.ScaleSize(1);

        /// <summary>
        /// Collection of selectable wrappers: indexing gives an item whose Data is the report, and
        /// SelectedItems yields the ticked DisplayReportModel objects. GetDisplayReportList
        /// replaces this instance, so bound views follow the setter's change notification.
        /// </summary>
        private MultiSelectObservableCollection<DisplayReportModel> _listDisplayReport = new MultiSelectObservableCollection<DisplayReportModel>();
        public MultiSelectObservableCollection<DisplayReportModel> listDisplayReport
        {
            get
            {
                return _listDisplayReport;
            }
            set
            {
                Set(ref _listDisplayReport, value);
            }
        }

        /// <summary>
        /// The search text becomes the filter passed through to both database queries, and current
        /// ticks are carried over.
        /// </summary>
        public ICommand PerformSearch => new Command<string>((query) =>
        {
            UpdateDisplayReportList(query);
        });

        /// <summary>
        /// Rebuilds the list for a filter while keeping ticks. Ticked reports are copied before
        /// GetDisplayReportList empties and replaces the collection, then each new row whose
        /// guidItemID matches a copied report is ticked again. Example: rows A, B and C with B
        /// ticked, then a search returns B and C; B comes back ticked, C stays unticked, and A
        /// leaves the selection because it is no longer listed.
        /// </summary>
        public void UpdateDisplayReportList(string sQuery = "")
        {
            bIsLoading = true;

            List<DisplayReportModel> tempselectedSyncItems = new List<DisplayReportModel>();
            tempselectedSyncItems = listDisplayReport.SelectedItems.ToList();

            GetDisplayReportList(sQuery);

            // Update Current Selected Sync items to show as previously selected
            for (int i = 0; i < listDisplayReport.Count; i++)
            {
                foreach (DisplayReportModel bindableObject in tempselectedSyncItems)
                {

                    if (listDisplayReport[i].Data.guidItemID == bindableObject.guidItemID)
                    {
                        listDisplayReport[i].UpdateSelected(true);
                    }
                }

            }

            // These are computed properties with no notification of their own, so they are raised
            // after the rebuild.
            RaisePropertyChanged("bAreAnyReportsTicked");

            RaisePropertyChanged("sInfoTitle");

            bIsLoading = false;
        }

        /// <summary>
        /// Row the user tapped; when the setter sees a new value, it opens that report's detail
        /// page through HandleSelectedDisplayReport.
        /// </summary>
        private SelectableItem<DisplayReportModel> _selectedDisplayReport;

        public SelectableItem<DisplayReportModel> SelectedDisplayReport
        {
            get
            {
                return _selectedDisplayReport;
            }
            set
            {
                if (Set(ref _selectedDisplayReport, value)) HandleSelectedDisplayReport(value);
            }
        }

        /// <summary>
        /// True when at least one row is ticked. It is raised after every tick change made in this
        /// class and whenever a "SelectableItem-Changed" message arrives.
        /// </summary>
        public bool bAreAnyReportsTicked
        {
            get
            {
                if (listDisplayReport.SelectedItems.Count() > 0)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        #endregion

        #region OnPopAsync

        /// <summary>
        /// The type is unregistered and registered again in SimpleIoc, so the next resolve creates
        /// a new view model instead of returning this one; Cleanup then runs on this instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<SignOffJobReportsViewModel>();
            SimpleIoc.Default.Register<SignOffJobReportsViewModel>();
            Cleanup();
        }

        #endregion

        #region Constructor

        /// <summary>
        /// navigationService is required and throws ArgumentNullException when null; userDialogs is
        /// stored without a check.
        /// </summary>
        public SignOffJobReportsViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base()
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;

            // Each InitTickAll message rebuilds the unfiltered list, ticks every row, sets the
            // mode flag and raises the titles that depend on it. Because UpdateDisplayReportList
            // keeps ticks by guidItemID, the tick-all state survives a later rebuild such as the
            // one in OnAppearing.
            Messenger.Default.Register<string>(this, (message) =>
            {
                if (message == "SignOffJobReportsViewModel-InitTickAll-SignOff")
                {
                    GetDisplayReportList("");

                    for (int i = 0; i < listDisplayReport.Count; i++)
                    {
                        listDisplayReport[i].UpdateSelected(true);
                    }

                    RaisePropertyChanged("bAreAnyReportsTicked");

                    bSignOffThenEmailTrueJustEmailFalse = true;

                    RaisePropertyChanged("sPageTitle");
                    RaisePropertyChanged("sInfoTitle");
                    RaisePropertyChanged("sSignOffButtonText");
                }
                else if (message == "SignOffJobReportsViewModel-InitTickAll-JustEmail")
                {
                    GetDisplayReportList("");

                    for (int i = 0; i < listDisplayReport.Count; i++)
                    {
                        listDisplayReport[i].UpdateSelected(true);
                    }
                    RaisePropertyChanged("bAreAnyReportsTicked");

                    bSignOffThenEmailTrueJustEmailFalse = false;

                    RaisePropertyChanged("sPageTitle");
                    RaisePropertyChanged("sInfoTitle");
                    RaisePropertyChanged("sSignOffButtonText");
                }
                else if (message == "SelectableItem-Changed")
                {
                    // Refreshes only the tick state; the list and mode are left unchanged.
                    RaisePropertyChanged("bAreAnyReportsTicked");
                }
            }, false);
        }

        #endregion

        #region Page Appearing Code 

        /// <summary>
        /// Each appearance rebuilds the unfiltered list, keeping ticks, and leaves the page at once
        /// if the job has no readings or gas safety records.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            UpdateDisplayReportList("");

            if((listDisplayReport.Count == 0))
            {
                //Navigate back
                OnBackButtonClicked();
            }
        }

        /// <summary>
        /// Empties the current list, loads readings and then gas safety records for
        /// App.SelectedJobDetails with the same query, and maps both into DisplayReportModel rows.
        /// Finally it swaps in a new collection sorted newest first by dtDateTimeReadingTaken, so
        /// the two kinds are interleaved by date. Ticks are not restored here;
        /// UpdateDisplayReportList does that.
        /// </summary>
        public void GetDisplayReportList(string sQuery = "")
        {
            listDisplayReport.Clear();

            // Get Readings for Job
            List<ReadingModel> tempReadingsList = App.ReadingsDB.GetReadingsListForJobID(App.SelectedJobDetails.guidItemID, sQuery);
            foreach (ReadingModel tempReading in tempReadingsList)
            {
                DisplayReportModel tempReport = new DisplayReportModel();
                tempReport.guidItemID = tempReading.guidItemID;
                tempReport.deviceType = tempReading.deviceType;
                tempReport.readingType = tempReading.readingType;
                tempReport.sReferenceID = tempReading.sReferenceID;
                tempReport.dtDateTimeReadingTaken = tempReading.dtDateTimeReadingTaken;

                listDisplayReport.Add(tempReport);
            }

            // Get GasSafetyRecords for Job
            List<GasSafetyRecordModel> tempGasSafetyRecordsList = App.GasSafetyRecordsDB.GetGasSafetyRecordsListForJobID(App.SelectedJobDetails.guidItemID, sQuery);
            // Gas safety records are tagged GASSAFETYRECORD, which both the tap handler and the
            // signature page check to tell them from readings. Their reference is sRecordID, their
            // date is the last edit time, and readingType is left unset.
            foreach (GasSafetyRecordModel tempGasSafetyRecord in tempGasSafetyRecordsList)
            {
                DisplayReportModel tempReport = new DisplayReportModel();
                tempReport.guidItemID = tempGasSafetyRecord.guidItemID;
                tempReport.deviceType = Resources.Enums.DEVICETYPE.GASSAFETYRECORD;
                tempReport.sReferenceID = tempGasSafetyRecord.sRecordID;
                tempReport.dtDateTimeReadingTaken = tempGasSafetyRecord.dtLastEditedDateTime;

                listDisplayReport.Add(tempReport);
            }

            // Order By Date
            listDisplayReport = new MultiSelectObservableCollection<DisplayReportModel>(listDisplayReport.OrderByDescending(c => c.Data.dtDateTimeReadingTaken));
        }

        #endregion

        #region Show / Hide Reports Data 

        //Selected DisplayReport
        private async Task HandleSelectedDisplayReport(SelectableItem<DisplayReportModel> value)
        {
            // Gas safety records open ViewGasSafetyRecordPage and every other row opens
            // ViewReportPage; if the item is no longer in its database, nothing happens.
            // Navigation is awaited before the loaded item is sent by message with a "-SignOffJob"
            // notification.
            if (value.Data.deviceType == Resources.Enums.DEVICETYPE.GASSAFETYRECORD)
            {
                GasSafetyRecordModel selectedGasSafetyRecord = App.GasSafetyRecordsDB.GetItem(value.Data.guidItemID, true);

                if (selectedGasSafetyRecord == null)
                {
                    return;
                }

                await _navigationService.NavigateToAsync("ViewGasSafetyRecordPage", true);
                Messenger.Default.Send<NotificationMessage<GasSafetyRecordModel>>(new NotificationMessage<GasSafetyRecordModel>(selectedGasSafetyRecord, "ViewGasSafetyRecordPage-SignOffJob"));
            }
            else
            {
                ReadingModel selectedReading = App.ReadingsDB.GetItem(value.Data.guidItemID);

                if (selectedReading == null)
                {
                    return;
                }

                await _navigationService.NavigateToAsync("ViewReportPage", true);
                Messenger.Default.Send<NotificationMessage<ReadingModel>>(new NotificationMessage<ReadingModel>(selectedReading, "ViewReportPage-SignOffJob"));
            }
        }

        /// <summary>
        /// Clears every row's tick, then raises bAreAnyReportsTicked because that computed property
        /// does not notify by itself.
        /// </summary>
        public RelayCommand OnUnselectAllReportsClicked => new RelayCommand(async () =>
        {
            for (int i = 0; i < listDisplayReport.Count; i++)
            {
                listDisplayReport[i].UpdateSelected(false);
            }

            RaisePropertyChanged("bAreAnyReportsTicked");

        }, false);

        public RelayCommand OnSelectAllReportsClicked => new RelayCommand(() =>
        {
            for (int i = 0; i < listDisplayReport.Count; i++)
            {
                listDisplayReport[i].UpdateSelected(true);
            }

            RaisePropertyChanged("bAreAnyReportsTicked");

        }, false);

        /// <summary>
        /// Action button. It works on a copied list of the ticked reports, so the Clear at the end
        /// does not empty what was handed on. With none ticked it alerts and stops. When more than
        /// one ticked report is an SP341 live temperature reading and the multi-point question
        /// setting is ENABLED, the user is asked whether to consolidate them; otherwise
        /// consolidation stays false.
        /// </summary>
        public RelayCommand OnSignOffSelectedReportsClicked => new RelayCommand(async () =>
        {
            bool bConsolidateMultipleSP341SingleReportsInTo1MultiPointReport = false;

            List<DisplayReportModel> selectedReports = listDisplayReport.SelectedItems.ToList();

            // Check How many Reports Selected
            if (selectedReports.Count < 1)
            {
                await _userDialogs.AlertAsync("Please select at least 1 Report to eMail");
                return;
            }
            else if (selectedReports.Count(reports => reports.deviceType == Resources.Enums.DEVICETYPE.SP341 && reports.readingType == Resources.Enums.READINGTYPE.LIVETEMP) > 1)
            {
                // More than 1 single SP341 report selected - See if they want to consolidate these in to 1 Multi Point Report
                if(App.SettingsData.iSP341MultiPointReportQuestion == Resources.Enums.ENABLEDISABLE.ENABLED)
                {
                    // Example: ticking two SP341 LIVETEMP readings and one gas safety record gives
                    // a count of 2, so this question is asked; a single such reading never
                    // triggers it.
                    if (await _userDialogs.ConfirmAsync("Multiple SP341 Single Reports have been selected.  Would you like to consolidate these in to 1 Multi Point Report?", "SP341 Multi Point Report", "Yes", "No"))
                    {
                        bConsolidateMultipleSP341SingleReportsInTo1MultiPointReport = true;
                    }
                    else
                    {
                        bConsolidateMultipleSP341SingleReportsInTo1MultiPointReport = false;
                    }
                }

            }

            // Do I need to Sign Off ?
            if (bSignOffThenEmailTrueJustEmailFalse == true)
            {
                // Navigate to Sign Off Job Signature Page

                await _navigationService.NavigateToAsync("SignOffJobSignaturePage", true);
                // The signature view model registers for these notifications in its constructor,
                // so navigation comes first and the list is sent afterwards; the notification text
                // carries the consolidation choice.
                if(bConsolidateMultipleSP341SingleReportsInTo1MultiPointReport == true)
                {
                    Messenger.Default.Send<NotificationMessage<List<DisplayReportModel>>>(new NotificationMessage<List<DisplayReportModel>>(selectedReports, "SelectedReportsSignOffJobSignaturePage-ConsolidateSP341Single"));
                }
                else
                {
                    Messenger.Default.Send<NotificationMessage<List<DisplayReportModel>>>(new NotificationMessage<List<DisplayReportModel>>(selectedReports, "SelectedReportsSignOffJobSignaturePage"));
                }
                
            }
            else
            {
                // Just eMail the Reports now

                _userDialogs.ShowLoading("");
                // The loading dialog is shown and given half a second before emailing starts. The
                // third argument is false here, whereas the signature page passes true after
                // sign-off.
                await Task.Delay(500);

                await DorviRen.Helpers.EmailHelper.EmailReports(selectedReports, App.SelectedJobDetails, false, bConsolidateMultipleSP341SingleReportsInTo1MultiPointReport);

                _userDialogs.HideLoading();
            }

            // Reset List
            listDisplayReport.Clear();

        }, false);

        /// <summary>
        /// Clears the list before going back one page; the list is rebuilt on the next OnAppearing.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            listDisplayReport.Clear();

            _navigationService.GoBackXPagesAsync(1);
        }

        #endregion
    }
}
