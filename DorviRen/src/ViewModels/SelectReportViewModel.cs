/*
 * Lists the saved readings of the job in App.SelectedJobDetails that match readingType, newest
 * first, so one can be chosen. Each appearance or search fetches that job's readings, keeps those
 * of the wanted type and copies a few fields of each into a DisplayReportModel row. Tapping a row
 * loads the full reading by its ID, pops this page and sends the reading tagged
 * 'ApplianceInspectionViewModel-selectedReading'. App.SelectedJobDetails must be set before the
 * page is shown, because both the title and the query read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Utilities.Helpers;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using Xamarin.Forms;
using DorviRen.Resources.Enums;

namespace DorviRen.ViewModels
{
    public class SelectReportViewModel : BaseViewModel
    {
        readonly INavigationServiceOBDELIA _navigationService;

        public SelectReportViewModel(INavigationServiceOBDELIA navigationService) : base(null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        }

        #region DataBound Properties

        public bool _bIsLoading = true;
        public bool bIsLoading
        {
            get => _bIsLoading;
            set => Set(ref _bIsLoading, value);
        }

        // Page Title
        public string sPageTitle => App.SelectedJobDetails.sJobID + " Report";

        // InfoTitle
        public string sInfoTitle
        {
            get
            {
                // Description() supplies the display text for the reading type, and the wording
                // depends on whether the last load found any rows.
                if (listDisplayReport.Count > 0)
                {
                    return "Tap item to Select '" + readingType.Description() + "' Report";
                }
                else
                {
                    return "No '" + readingType.Description() + "' Reports Found";
                }
            }
        }

        // MainGrid padding
        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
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
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return 0;
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }
        public int iButtonFontSize => App.ScaleSize(10);
        public int iInfoTitleFontSize => App.ScaleSize(12);
        public int iMargin => App.ScaleSize(4);
        public int iPadding => App.ScaleSize(15);
        public int iCornerRadius => App.ScaleSize(15);
        public int iBorderWidth => App.ScaleSize(1);
        #endregion

        #region Device Rows

        /// <summary>
        /// A public field, not a notifying property. It decides which readings the list keeps, so a
        /// new value only shows after the list is reloaded.
        /// </summary>
        public READINGTYPE readingType = READINGTYPE.OPERATINGPRESSURE;

        public MINMAX fGAMinOrMax;

        private List<DisplayReportModel> _listDisplayReport = new List<DisplayReportModel>();
        public List<DisplayReportModel> listDisplayReport
        {
            get => _listDisplayReport;
            set => Set(ref _listDisplayReport, value);
        }
        public ICommand PerformSearch => new Command<string>(query =>
        {
            UpdateDisplayReportList(query);
        });
        public void UpdateDisplayReportList(string sQuery = "")
        {
            bIsLoading = true;
            // The existing list is emptied and refilled in place. List<T> raises no change events
            // for this, so the view only updates at the reassignment after sorting.
            listDisplayReport.Clear();

            // Readings List
            List<ReadingModel> listReadings = App.ReadingsDB.GetReadingsListForJobID(App.SelectedJobDetails.guidItemID, sQuery);
            foreach (ReadingModel thisReading in listReadings)
            {
                // OPERATINGPRESSURE acts as a group that keeps LIVEPRESSURE and WORKINGPRESSURE
                // readings, and it does not keep readings whose own type is OPERATINGPRESSURE. For
                // example, readings of types LIVEPRESSURE, WORKINGPRESSURE and OPERATINGPRESSURE
                // give two rows under the default filter.
                if(readingType == READINGTYPE.OPERATINGPRESSURE)
                {
                    if (thisReading.readingType == READINGTYPE.LIVEPRESSURE || thisReading.readingType == READINGTYPE.WORKINGPRESSURE)
                    {
                        // Only the ID, device type, reading type, reference ID and time taken are
                        // copied. The ID is what a later tap uses to load the full reading.
                        DisplayReportModel thisDisplayReport = new DisplayReportModel();
                        thisDisplayReport.guidItemID = thisReading.guidItemID;
                        thisDisplayReport.deviceType = thisReading.deviceType;
                        thisDisplayReport.readingType = thisReading.readingType;
                        thisDisplayReport.sReferenceID = thisReading.sReferenceID;
                        thisDisplayReport.dtDateTimeReadingTaken = thisReading.dtDateTimeReadingTaken;
                        listDisplayReport.Add(thisDisplayReport);
                    }
                }
                else
                {
                    // Any other filter keeps only exact type matches.
                    if (thisReading.readingType == readingType)
                    {
                        DisplayReportModel thisDisplayReport = new DisplayReportModel();
                        thisDisplayReport.guidItemID = thisReading.guidItemID;
                        thisDisplayReport.deviceType = thisReading.deviceType;
                        thisDisplayReport.readingType = thisReading.readingType;
                        thisDisplayReport.sReferenceID = thisReading.sReferenceID;
                        thisDisplayReport.dtDateTimeReadingTaken = thisReading.dtDateTimeReadingTaken;
                        listDisplayReport.Add(thisDisplayReport);
                    }
                }
            }
            
            // OrderByDescending builds a new list with the newest reading first. Assigning it
            // through the setter replaces the reference, so Set raises the change and the view
            // refreshes.
            listDisplayReport = listDisplayReport.OrderByDescending(c => c.dtDateTimeReadingTaken).ToList();

            // Raised after the final list is in place so the info text sees its count.
            RaisePropertyChanged("sInfoTitle");
            bIsLoading = false;
        }

        private DisplayReportModel _selectedDisplayReport = new DisplayReportModel();
        public DisplayReportModel SelectedDisplayReport
        {
            get => _selectedDisplayReport;
            set
            {
                // Set only calls the handler when a different row is chosen, so tapping the row
                // already held does nothing.
                if (Set(ref _selectedDisplayReport, value))
                {
                    HandleSelectedDisplayReport(value);
                }
            }
        }

        #endregion


        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<SelectReportViewModel>();
            SimpleIoc.Default.Register<SelectReportViewModel>();
            // Re-registration drops this instance, so the next visit builds a new one with
            // readingType back at its default.
            Cleanup();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Update sData on this Page
            UpdateDisplayReportList();
        }

        private void HandleSelectedDisplayReport(DisplayReportModel value)
        {
            // A row holds only summary fields, so the full reading is fetched by ID. If no reading
            // comes back, the tap does nothing and the page stays open.
            ReadingModel thisReading = App.ReadingsDB.GetItem(value.guidItemID);
            if (thisReading == null)
            {
                return;
            }
            // The page is popped first, and the full reading is sent afterwards for the inspection
            // page to receive.
            OnBackButtonClicked();
            
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(thisReading, "ApplianceInspectionViewModel-selectedReading"));
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            _ = _navigationService.GoBackXPagesAsync(1);
        }
    }
}
