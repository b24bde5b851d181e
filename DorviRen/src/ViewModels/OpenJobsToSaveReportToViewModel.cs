/*
 * Lists open jobs so the user can attach the report being viewed to one of them. Another page
 * hands over that report by sending a ReadingModel tagged
 * 'OpenJobsToSaveReportToPage-CurrentReport', and the constructor's subscription stores it in
 * currentReading. Each appearance reloads the open jobs, and the search command reloads them
 * filtered by its text. Choosing a job stamps the report with that job's identifiers, pops this
 * page and sends the report back tagged 'ViewReportPage-SaveAndExit'. The add button opens a blank
 * job editor instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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

using Acr.UserDialogs;

namespace DorviRen.ViewModels
{
    public class OpenJobsToSaveReportToViewModel : BaseViewModel
    {
        readonly INavigationServiceOBDELIA _navigationService;
        readonly IUserDialogs _userDialogs;

        #region DataBound Properties

        // Page Title
        public string sPageTitle => "Open Jobs";
        public string sAddJobTitle => "Add Job";

        /// <summary>
        /// Starts true so a bound loading indicator shows until the first UpdateJobsList call
        /// finishes.
        /// </summary>
        public bool _bIsLoading = true;
        public bool bIsLoading
        {
            get => _bIsLoading;
            set => Set(ref _bIsLoading, value);
        }

        // InfoTitle
        public string sInfoTitle
        {
            get
            {
                // Uses the count from the last load. The view only rereads this text when
                // 'sInfoTitle' is raised, which OnAppearing does after reloading.
                if (listOpenJobs.Count > 0)
                {
                    return "Tap Job to Save current Report to or Add New Job";
                }
                else
                {
                    return "No Currently Open Jobs";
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
        /// Starts as an empty reading, so a job chosen before any report message arrives still has
        /// an object to stamp and send.
        /// </summary>
        ReadingModel currentReading = new ReadingModel();

        private List<JobModel> _listOpenJobs = new List<JobModel>();
        public List<JobModel> listOpenJobs
        {
            get => _listOpenJobs;
            set => Set(ref _listOpenJobs, value);
        }
        public ICommand PerformSearch => new Command<string>(query =>
        {
            UpdateJobsList(query);
        });
        /// <summary>
        /// OnAppearing passes the default empty query and the search box passes its text. The whole
        /// list is replaced, which lets Set raise the change for the bound list.
        /// </summary>
        public void UpdateJobsList(string sQuery = "")
        {
            bIsLoading = true;
            listOpenJobs = App.JobsDB.GetOpenJobsList(sQuery);
            bIsLoading = false;
        }

        private JobModel _selectedOpenJob = new JobModel();
        public JobModel SelectedOpenJob
        {
            get => _selectedOpenJob;
            set
            {
                // Set returns true only when the new value differs from the stored one, so
                // choosing the job already held here does not send the report again.
                if (Set(ref _selectedOpenJob, value))
                {
                    HandleSelectedDevice(value);
                }
            }
        }

        #endregion


        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<OpenJobsToSaveReportToViewModel>();
            // Re-registering the type in SimpleIoc discards this instance, so the next visit
            // resolves a new one with an empty reading and list.
            SimpleIoc.Default.Register<OpenJobsToSaveReportToViewModel>();
            Cleanup();
        }

        public OpenJobsToSaveReportToViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base(null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;

            // Only messages carrying exactly this notification text replace the current reading;
            // other ReadingModel messages are ignored. The report must arrive before a job is
            // tapped, or the empty starting reading is the one sent.
            Messenger.Default.Register<NotificationMessage<ReadingModel>>(this, message => {
                if (message.Notification == "OpenJobsToSaveReportToPage-CurrentReport")
                {
                    currentReading = message.Content;
                }
            });
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Update sData on this Page
            UpdateJobsList();
            RaisePropertyChanged("sInfoTitle");
        }

        private async Task HandleSelectedDevice(JobModel value)
        {
            // The chosen job is also stored app-wide, and its guidItemID becomes the reading's
            // parent ID, which ties the reading to that job before it is sent for saving.
            App.SelectedJobDetails = value;
            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            
            // Going back is started before the stamped reading is sent. HandleSelectedDevice
            // contains no await, so all of these steps run before the selection setter returns.
            OnBackButtonClicked(); // Go Back to ViewReportPage

            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-SaveAndExit"));
        }

        public RelayCommand OnAddButtonClicked
        {
            get => new RelayCommand(async () =>
            {
                await _navigationService.NavigateToAsync("CreateEditJobPage");
                Messenger.Default.Send(new NotificationMessage<JobModel>(new JobModel(), "CreateJobDetails"));
            });
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            _ = _navigationService.GoBackXPagesAsync(1);
        }
    }
}
