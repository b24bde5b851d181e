/*
 * Shows the open jobs so the user can pick one to view or start a new one. Each appearance reloads
 * the list from the jobs database and re-announces the info text, and the search command reloads
 * it with the typed query. Selecting a job stores it in App.SelectedJobDetails and navigates to
 * the open-job page, while the add button opens the job editor with a blank job. Popping the page
 * swaps the container registration so the next visit starts fresh.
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

namespace DorviRen.ViewModels
{
    public class OpenJobsViewModel : BaseViewModel
    {
        readonly INavigationServiceOBDELIA _navigationService;

        public OpenJobsViewModel(INavigationServiceOBDELIA navigationService) : base(null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        }

        #region DataBound Properties

        // Page Title
        public string sPageTitle => "Open Jobs";
        public string sAddJobTitle => "Add Job";
        public string sDeleteSelectedTitle => "Delete Selected";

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
                if (listOpenJobs.Count > 0)
                {
                    // The two instruction lines are joined with a carriage return and line feed so
                    // the label shows them on separate lines.
                    return "Tap to View/Edit/Delete or SignOff Job" + "\r\n" + "or to Add/View Job Reports";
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
        /// bIsLoading is set around the database call so a bound indicator can show while the query
        /// runs. With the default empty query, the list is fetched without a search filter.
        /// </summary>
        public void UpdateJobsList(string sQuery = "")
        {
            bIsLoading = true;
            listOpenJobs = App.JobsDB.GetOpenJobsList(sQuery);
            bIsLoading = false;
        }

        /// <summary>
        /// Starts as a new JobModel rather than null. Because Set only reports a change when the
        /// value differs, selecting the same job again does not navigate again.
        /// </summary>
        private JobModel _selectedOpenJob = new JobModel();
        public JobModel SelectedOpenJob
        {
            get => _selectedOpenJob;
            set
            {
                if (Set(ref _selectedOpenJob, value))
                {
                    HandleSelectedDevice(value);
                }
            }
        }

        #endregion


        public override void OnPopAsync(Page page)
        {
            // Re-registering in SimpleIoc discards this instance, so the next resolve creates a
            // new one with an empty list and loading set.
            SimpleIoc.Default.Unregister<OpenJobsViewModel>();
            SimpleIoc.Default.Register<OpenJobsViewModel>();
            Cleanup();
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
            // The selected job is stored app-wide before navigating, so it is already in place
            // when the open-job page loads.
            App.SelectedJobDetails = value;
            await _navigationService.NavigateToAsync("ViewOpenJobPage");
        }

        public RelayCommand OnAddButtonClicked
        {
            get => new RelayCommand(async () =>
            {
                // Navigation finishes before the blank JobModel is sent tagged 'CreateJobDetails',
                // the same order the job management page uses.
                await _navigationService.NavigateToAsync("CreateEditJobPage");
                Messenger.Default.Send(new NotificationMessage<JobModel>(new JobModel(), "CreateJobDetails"));
            });
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            // The navigation task is discarded, so the back press returns before the pop
            // completes.
            _ = _navigationService.GoBackXPagesAsync(1);
        }
    }
}
