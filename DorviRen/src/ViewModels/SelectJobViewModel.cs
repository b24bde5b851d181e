/*
 * Lets the user pick a job from the list returned by GetJobsList and hands it back to the page
 * underneath. The list is reloaded on each appearance and on each search. Tapping a job pops this
 * page and sends the chosen JobModel tagged 'FromExistingJobDetails'. Popping the page
 * re-registers the type, so the next visit gets a new instance.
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
    public class SelectJobViewModel : BaseViewModel
    {
        readonly INavigationServiceOBDELIA _navigationService;
        readonly IUserDialogs _userDialogs;

        #region DataBound Properties

        // Page Title
        public string sPageTitle => "Select Job";

        /// <summary>
        /// Stays true until the first load finishes, so a bound loading indicator covers the empty
        /// start.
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
                // Uses the count from the last load. OnAppearing raises 'sInfoTitle' after loading
                // so that this text matches the list.
                if (listJobs.Count > 0)
                {
                    return "Tap item to select the Job";
                }
                else
                {
                    return "No Jobs";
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

        ReadingModel currentReading = new ReadingModel();

        private List<JobModel> _listJobs = new List<JobModel>();
        public List<JobModel> listJobs
        {
            get => _listJobs;
            set => Set(ref _listJobs, value);
        }
        public ICommand PerformSearch => new Command<string>(query =>
        {
            UpdateJobsList(query);
        });
        public void UpdateJobsList(string sQuery = "")
        {
            // Loading is flagged around the query, and replacing the whole list lets Set notify
            // the bound list view.
            bIsLoading = true;
            listJobs = App.JobsDB.GetJobsList(sQuery);
            bIsLoading = false;
        }

        private JobModel _selectedJob = new JobModel();
        public JobModel SelectedJob
        {
            get => _selectedJob;
            set
            {
                // Set only reports a change for a different job, so tapping the job already held
                // here sends nothing.
                if (Set(ref _selectedJob, value))
                {
                    HandleSelectedDevice(value);
                }
            }
        }

        #endregion


        public override void OnPopAsync(Page page)
        {
            // Unregistering and registering again drops the cached instance, so a later visit
            // starts with an empty list and no held selection.
            SimpleIoc.Default.Unregister<SelectJobViewModel>();
            SimpleIoc.Default.Register<SelectJobViewModel>();
            Cleanup();
        }

        public SelectJobViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base(null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;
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
            // Going back is started, without being awaited, before the selected JobModel object is
            // sent to the page being returned to.
            OnBackButtonClicked(); // Go Back ExistingJobDetailsPage

            Messenger.Default.Send(new NotificationMessage<JobModel>(value, "FromExistingJobDetails"));
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            // The navigation task is discarded, so this returns before the page is popped.
            _ = _navigationService.GoBackXPagesAsync(1);
        }
    }
}
