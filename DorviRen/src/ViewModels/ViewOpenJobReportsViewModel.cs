/*
 * Lists every reading and gas safety record of the job held in App.SelectedJobDetails, merged into
 * one DisplayReportModel list with the newest first, and opens a chosen entry on its view page.
 * OnAppearing rebuilds the list without a filter and goes back one page if it is empty.
 * PerformSearch rebuilds it with the typed query. The SelectedDisplayReport setter loads the full
 * record, navigates, and then sends it through the MvvmLight Messenger with an "-OpenJob" token.
 * That token lets the receiving page tell these messages apart from the "-ClosedJob" ones sent by
 * the closed-job reports screen.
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
    public class ViewOpenJobReportsViewModel : BaseViewModel
    {
        #region VARIABLES

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Required. The constructor throws ArgumentNullException when it is null.
        /// </summary>
        private readonly INavigationServiceOBDELIA _navigationService;

        public ViewOpenJobReportsViewModel(INavigationServiceOBDELIA navigationService) : base()
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        }

        /// <summary>
        /// Rebuilds the list on every appearance, so reports added on other pages are included.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            UpdateDisplayReportList();

            // Raises "sInfoTitle" again, although UpdateDisplayReportList has already raised it
            // after the rebuild.
            RaisePropertyChanged("sInfoTitle");

            // With no readings and no records for the job, the page leaves at once.
            if (listDisplayReport.Count == 0)
            {
                OnBackButtonClicked();
            }
        }

        #endregion

        #region Intialize ViewModel Information

        /// <summary>
        /// True until the first rebuild finishes. It is set to true again at the start of each
        /// rebuild.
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
            SimpleIoc.Default.Unregister<ViewOpenJobReportsViewModel>();
            SimpleIoc.Default.Register<ViewOpenJobReportsViewModel>();
            Cleanup();
        }

        #endregion

        #region Screen Content

        public string sPageTitle
        {
            get
            {
                // For example, a job ID of "J200" shows "J200 Reports".
                return App.SelectedJobDetails.sJobID + " Reports";
            }
        }

        public string sInfoTitle
        {
            get
            {
                // The list count raises no change by itself, so the rebuild raises this name after
                // each run.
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
                // 0 on iOS, scaled 10 elsewhere.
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
                // This size and the ones below scale a fixed base value through App.ScaleSize.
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
        /// Item changes are not observed. Only assigning a new list through the setter notifies the
        /// view.
        /// </summary>
        private List<DisplayReportModel> _listDisplayReport = new List<DisplayReportModel>();
        public List<DisplayReportModel> listDisplayReport
        {
            get => _listDisplayReport;
            set => Set(ref _listDisplayReport, value);
        }

        #region Search

        /// <summary>
        /// Creates a new Command each time the property is read, forwarding the search text as the
        /// query.
        /// </summary>
        public ICommand PerformSearch => new Command<string>((string query) =>
        {
            UpdateDisplayReportList(query);
        });

        #endregion

        /// <summary>
        /// Readings are added first, then gas safety records, and the whole list is then sorted by
        /// time. The default empty query is passed to both database lookups.
        /// </summary>
        public void UpdateDisplayReportList(string sQuery = "")
        {
            bIsLoading = true;

            // Clears in place with no notification. The sort below assigns a new list, and that
            // assignment raises the change.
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

            List<GasSafetyRecordModel> listGasSafetyRecords = App.GasSafetyRecordsDB.GetGasSafetyRecordsListForJobID(App.SelectedJobDetails.guidItemID, sQuery);

            foreach (GasSafetyRecordModel gasSafetyRecordToAdd in listGasSafetyRecords)
            {
                DisplayReportModel displayReportModelToAdd = new DisplayReportModel();
                displayReportModelToAdd.guidItemID = gasSafetyRecordToAdd.guidItemID;
                // Gas safety records are tagged with the GASSAFETYRECORD type.
                // HandleSelectedDisplayReport relies on that tag to choose the gas safety
                // database.
                displayReportModelToAdd.deviceType = Resources.Enums.DEVICETYPE.GASSAFETYRECORD;
                displayReportModelToAdd.sReferenceID = gasSafetyRecordToAdd.sRecordID;
                // The last-edited time is used as the sort key for records.
                displayReportModelToAdd.dtDateTimeReadingTaken = gasSafetyRecordToAdd.dtLastEditedDateTime;

                listDisplayReport.Add(displayReportModelToAdd);
            }

            // Newest first, for example 11:00 before 10:00. Ties keep readings ahead of records
            // because OrderByDescending is stable.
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
                // Navigates only when the selection actually changes. Re-selecting the current
                // entry does nothing.
                if (Set(ref _selectedDisplayReport, value))
                {
                    HandleSelectedDisplayReport(value);
                }
            }
        }

        /// <summary>
        /// An entry whose ID no longer finds a record in its database is ignored, with no
        /// navigation.
        /// </summary>
        private async Task HandleSelectedDisplayReport(DisplayReportModel value)
        {
            if (value.deviceType == Resources.Enums.DEVICETYPE.GASSAFETYRECORD)
            {
                GasSafetyRecordModel selectedGasSafetyRecord = App.GasSafetyRecordsDB.GetItem(value.guidItemID, true);

                if(selectedGasSafetyRecord == null)
                    return;

                await _navigationService.NavigateToAsync("ViewGasSafetyRecordPage");

                Messenger.Default.Send(new NotificationMessage<GasSafetyRecordModel>(selectedGasSafetyRecord, "ViewGasSafetyRecordPage-OpenJob"));
            }
            else
            {
                ReadingModel selectedReading = App.ReadingsDB.GetItem(value.guidItemID);

                if (selectedReading == null)
                    return;

                await _navigationService.NavigateToAsync("ViewReportPage");

                // Sent after navigation completes, tagged with the page name and the open-job
                // source.
                Messenger.Default.Send(new NotificationMessage<ReadingModel>(selectedReading, "ViewReportPage-OpenJob"));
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
        /// Starts going back one page without awaiting it. Unlike the job detail screen, it leaves
        /// App.SelectedJobDetails set.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            _ = _navigationService.GoBackXPagesAsync(1);
        }

        #endregion
    }
}
