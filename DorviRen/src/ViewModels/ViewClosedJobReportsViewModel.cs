/*
 * Lists every reading and gas safety record stored for the job held in App.SelectedJobDetails,
 * merged into one list of DisplayReportModel entries with the newest first. OnAppearing rebuilds
 * the list with no filter and goes straight back one page if nothing is found. PerformSearch
 * rebuilds the list with the typed query. Choosing an entry through SelectedDisplayReport loads
 * the full record from its database, navigates to the matching view page and then sends the record
 * through the MvvmLight Messenger with a "-ClosedJob" token. OnPopAsync swaps the SimpleIoc
 * registration for this type and calls Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using DorviRen.Models;
using Xamarin.Forms;
using DorviRen.Utilities;
using DorviRen.Utilities.Helpers;
using Acr.UserDialogs;
using System.Windows.Input;

using DorviRen.Navigation;
using GalaSoft.MvvmLight.Messaging;
using DorviRen.Resources;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Command;

namespace DorviRen.ViewModels
{
    public class ViewClosedJobReportsViewModel : BaseViewModel
    {
        #region VARIABLES

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Used for page navigation. The constructor rejects a null service with
        /// ArgumentNullException.
        /// </summary>
        private readonly INavigationServiceOBDELIA _navigationService;

        public ViewClosedJobReportsViewModel(INavigationServiceOBDELIA navigationService) : base()
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        }

        /// <summary>
        /// Rebuilds the list each time the page appears, so reports added or removed elsewhere show
        /// up here.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            UpdateDisplayReportList();

            // A job with no readings and no gas safety records sends the user back one page at
            // once.
            if (listDisplayReport.Count == 0)
            {
                OnBackButtonClicked();
            }
        }

        #endregion

        #region Intialize ViewModel Information

        /// <summary>
        /// Starts true. UpdateDisplayReportList sets it to true while it rebuilds and back to false
        /// when done.
        /// </summary>
        public bool _bIsLoading = true;
        public bool bIsLoading
        {
            get => _bIsLoading;
            set => Set(ref _bIsLoading, value);
        }

        /// <summary>
        /// Unregisters this view model from SimpleIoc and registers it again, then calls Cleanup,
        /// so any later resolve from the container builds a new instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<ViewClosedJobReportsViewModel>();
            SimpleIoc.Default.Register<ViewClosedJobReportsViewModel>();
            Cleanup();
        }

        #endregion

        #region Screen Content

        public string sPageTitle
        {
            get
            {
                // Read from the shared selected job each time. For example, a job ID of "J100"
                // gives "J100 Reports".
                return App.SelectedJobDetails.sJobID + " Reports";
            }
        }

        public string sInfoTitle
        {
            get
            {
                // Depends on the list count, which does not raise a change by itself, so
                // UpdateDisplayReportList raises "sInfoTitle" after each rebuild.
                if (listDisplayReport.Count > 0)
                {
                    return "Tap item to View Report";
                }

                return "No Reports Found";
            }
        }

        public string sDeleteAllText
        {
            get
            {
                return "Delete All";
            }
        }

        private bool _bIsDeleteSelectedButtonVisible = false;
        public bool bIsDeleteSelectedButtonVisible
        {
            get => _bIsDeleteSelectedButtonVisible;
            set => Set(ref _bIsDeleteSelectedButtonVisible, value);
        }
        #endregion

        #region Positioning

        public Thickness paddingMainGrid
        {
            get
            {
                // iOS and every other platform get their grid padding from separate AppResources
                // helpers.
                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return AppResources.TPIiOSMainGridPadding();
                }
                else
                {
                    return AppResources.OBDELIAAndroidMainGridPadding();
                }
            }
        }

        public int iBelowButtonPadding
        {
            get
            {
                // No extra space below the buttons on iOS. Other platforms get a scaled value of
                // 10.
                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return 0;
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        public int iButtonFontSize
        {
            get
            {
                // This size and the ones below pass a fixed base value through App.ScaleSize.
                return App.ScaleSize(10);
            }
        }

        public int iInfoTitleFontSize
        {
            get
            {
                return App.ScaleSize(12);
            }
        }

        public int iMargin
        {
            get
            {
                return App.ScaleSize(4);
            }
        }

        public int iPadding
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public int iCornerRadius
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public int iBorderWidth
        {
            get
            {
                return App.ScaleSize(1);
            }
        }
        #endregion

        /// <summary>
        /// A plain List, so adding or clearing items does not notify the view. Only assigning a new
        /// list through the setter raises a change.
        /// </summary>
        private List<DisplayReportModel> _listDisplayReport = new List<DisplayReportModel>();
        public List<DisplayReportModel> listDisplayReport
        {
            get => _listDisplayReport;
            set => Set(ref _listDisplayReport, value);
        }

        #region Search

        /// <summary>
        /// A new Command is built on each read. It passes the search text straight on as the query.
        /// </summary>
        public ICommand PerformSearch => new Command<string>((string query) =>
        {
            UpdateDisplayReportList(query);
        });

        #endregion

        /// <summary>
        /// Collects readings first, then gas safety records, maps both into DisplayReportModel and
        /// sorts them. An empty query is passed when no search text is given.
        /// </summary>
        public void UpdateDisplayReportList(string sQuery = "")
        {
            bIsLoading = true;

            // Empties the current list in place, with no notification, before the new entries are
            // added.
            listDisplayReport.Clear();

            List<ReadingModel> listReadings = App.ReadingsDB.GetReadingsListForJobID(App.SelectedJobDetails.guidItemID, sQuery);

            foreach (ReadingModel readingToAdd in listReadings)
            {
                DisplayReportModel displayReportModelToAdd = new DisplayReportModel();
                displayReportModelToAdd.guidItemID = readingToAdd.guidItemID;
                displayReportModelToAdd.deviceType = readingToAdd.deviceType;
                displayReportModelToAdd.readingType = readingToAdd.readingType;
                displayReportModelToAdd.sReferenceID = readingToAdd.sReferenceID;
                displayReportModelToAdd.dtDateTimeReadingTaken = readingToAdd.dtDateTimeReadingTaken;

                listDisplayReport.Add(displayReportModelToAdd);
            }

            // Gas safety records have no device type of their own, so each entry is tagged
            // GASSAFETYRECORD. Its record ID becomes the reference and its last-edited time stands
            // in for the reading time. readingType is left at its default.
            List<GasSafetyRecordModel> listGasSafetyRecords = App.GasSafetyRecordsDB.GetGasSafetyRecordsListForJobID(App.SelectedJobDetails.guidItemID, sQuery);

            foreach (GasSafetyRecordModel gasSafetyRecordToAdd in listGasSafetyRecords)
            {
                DisplayReportModel displayReportModelToAdd = new DisplayReportModel();
                displayReportModelToAdd.guidItemID = gasSafetyRecordToAdd.guidItemID;
                displayReportModelToAdd.deviceType = Resources.Enums.DEVICETYPE.GASSAFETYRECORD;
                displayReportModelToAdd.sReferenceID = gasSafetyRecordToAdd.sRecordID;
                displayReportModelToAdd.dtDateTimeReadingTaken = gasSafetyRecordToAdd.dtLastEditedDateTime;

                listDisplayReport.Add(displayReportModelToAdd);
            }

            // Puts the newest entries first and assigns a new list, which raises the change the
            // view needs. For example, a reading taken at 10:00 and a record edited at 11:00 come
            // out as record, then reading. OrderByDescending is stable, so on equal times readings
            // stay ahead of records.
            listDisplayReport = listDisplayReport.OrderByDescending(c => c.dtDateTimeReadingTaken).ToList();

            RaisePropertyChanged("sInfoTitle");

            bIsLoading = false;
        }

        private DisplayReportModel _selectedDisplayReport = new DisplayReportModel();
        public DisplayReportModel SelectedDisplayReport
        {
            get => _selectedDisplayReport;
            set
            {
                // Set returns true only when the value differs, so picking the entry that is
                // already selected does not open it again.
                if (Set(ref _selectedDisplayReport, value))
                {
                    HandleSelectedDisplayReport(value);
                }
            }
        }

        /// <summary>
        /// Branches on deviceType. GASSAFETYRECORD entries load from GasSafetyRecordsDB and all
        /// other types load from ReadingsDB. If the lookup returns null, nothing happens.
        /// </summary>
        private async Task HandleSelectedDisplayReport(DisplayReportModel value)
        {
            if (value.deviceType == Resources.Enums.DEVICETYPE.GASSAFETYRECORD)
            {
                GasSafetyRecordModel selectedGasSafetyRecord = App.GasSafetyRecordsDB.GetItem(value.guidItemID, true);

                if(selectedGasSafetyRecord == null)
                    return;

                await _navigationService.NavigateToAsync("ViewGasSafetyRecordPage");

                // Sent only after navigation completes. The token names the target page and the
                // closed-job source.
                Messenger.Default.Send(new NotificationMessage<GasSafetyRecordModel>(selectedGasSafetyRecord, "ViewGasSafetyRecordPage-ClosedJob"));
            }
            else
            {
                ReadingModel selectedReading = App.ReadingsDB.GetItem(value.guidItemID);

                if (selectedReading == null)
                    return;

                await _navigationService.NavigateToAsync("ViewReportPage");

                Messenger.Default.Send(new NotificationMessage<ReadingModel>(selectedReading, "ViewReportPage-ClosedJob"));
            }
        }

        #region Delete All

        public RelayCommand OnDeleteAllButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                }, false);
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Navigation to the previous page is started but not awaited, so this method returns
        /// before the page is gone.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            _ = _navigationService.GoBackXPagesAsync(1);
        }

        #endregion
    }
}
