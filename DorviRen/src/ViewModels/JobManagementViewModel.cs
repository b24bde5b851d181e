/*
 * Backs the job management menu page, which has three buttons: open the open-jobs list, open the
 * closed-jobs list, or start a blank job in the editor. Each time the page appears, it first
 * leaves if jobs are switched off in settings. It then asks the jobs database whether any open or
 * closed jobs exist and stores the answers in the enabled flags. The row-height properties are
 * computed from those flags, so a button with nothing behind it collapses to zero height, and each
 * click command checks its flag again before navigating. Popping the page swaps the container
 * registration, so the next visit gets a fresh instance.
 */
using System;
using System.Threading.Tasks;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Utilities.Helpers;
using DorviRen.Resources.Enums;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public class JobManagementViewModel : BaseViewModel
    {
        readonly INavigationServiceOBDELIA _navigationService;

        public JobManagementViewModel(INavigationServiceOBDELIA navigationService) : base(null)
        {
            // Fails at construction with ArgumentNullException when no navigation service is
            // given, because every command and the back button depend on it.
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        }

        #region DataBound Properties

        // Page Title
        public string sPageTitle => "Job Management";
        public string sViewOpenJobs => "View Open Jobs";
        public string sViewClosedJobs => "View Closed Jobs";
        public string sAddNewJob => "Add New Job";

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
        /// <summary>
        /// Extra spacing below the buttons is 0 on iOS and a plain 15 elsewhere, not passed through
        /// App.ScaleSize like the sizes below.
        /// </summary>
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
                    return 15;
                }
            }
        }
        public int iButtonFontSize => App.ScaleSize(16);
        public int iMargin => App.ScaleSize(4);
        public int iPadding => App.ScaleSize(15);
        public int iCornerRadius => App.ScaleSize(15);
        public int iBorderWidth => App.ScaleSize(1);
        #endregion

        /// <summary>
        /// All three flags start false, so until OnAppearing runs every button row has zero height
        /// and every click command returns without navigating.
        /// </summary>
        private bool _bViewOpenJobsButtonEnabled;
        public bool bViewOpenJobsButtonEnabled
        {
            get => _bViewOpenJobsButtonEnabled;
            set => Set(ref _bViewOpenJobsButtonEnabled, value);
        }

        private bool _bViewClosedJobsButtonEnabled;
        public bool bViewClosedJobsButtonEnabled
        {
            get => _bViewClosedJobsButtonEnabled;
            set => Set(ref _bViewClosedJobsButtonEnabled, value);
        }

        private bool _bAddNewJobButtonEnabled;
        public bool bAddNewJobButtonEnabled
        {
            get => _bAddNewJobButtonEnabled;
            set => Set(ref _bAddNewJobButtonEnabled, value);
        }

        #region Button RowHeight

        /// <summary>
        /// A star height shares the remaining grid space among the visible rows, and height 0 hides
        /// the row. This getter reads the backing field and has no setter, so the view only rereads
        /// it when OnAppearing raises its name.
        /// </summary>
        public GridLength rowHeightViewOpenJobsButton
        {
            get
            {
                if (_bViewOpenJobsButtonEnabled == true)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(0);
                }

            }
        }

        public GridLength rowHeightViewClosedJobsButton
        {
            get
            {
                if (_bViewClosedJobsButtonEnabled == true)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(0);
                }

            }
        }

        public GridLength rowHeightAddNewJobButton
        {
            get
            {
                if (_bAddNewJobButtonEnabled == true)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(0);
                }

            }
        }

        #endregion

        public override void OnPopAsync(Page page)
        {
            // Unregistering and registering the type again drops the instance SimpleIoc had
            // cached, so the next resolve builds a new view model with default flags instead of
            // reusing this one.
            SimpleIoc.Default.Unregister<JobManagementViewModel>();
            SimpleIoc.Default.Register<JobManagementViewModel>();
            Cleanup();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Check if Jobs are disabled in Settings
            if (App.SettingsData.bJobsEnabled == false)
            {
                // The back navigation is started without being awaited, so the button updates
                // below still run while the page is being left.
                _navigationService.GoBackXPagesAsync(1);
            }

            // Update button visibility settings
            bViewOpenJobsButtonEnabled = App.JobsDB.AnyOpenJobs();
            RaisePropertyChanged("rowHeightViewOpenJobsButton");

            bViewClosedJobsButtonEnabled = App.JobsDB.AnyClosedJobs();
            RaisePropertyChanged("rowHeightViewClosedJobsButton");

            // Adding a job does not depend on existing jobs, so this row is shown on every
            // appearance.
            bAddNewJobButtonEnabled = true;
            RaisePropertyChanged("rowHeightAddNewJobButton");
        }

        public RelayCommand OnViewOpenJobsButtonClicked
        {
            // Each read of this property builds a new command that runs the guarded navigation
            // when the button is tapped.
            get => new RelayCommand(async () => await ShowViewOpenJobsPage());
        }
        private async Task ShowViewOpenJobsPage()
        {
            if (bViewOpenJobsButtonEnabled == false)
            {
                return;
            }
            await _navigationService.NavigateToAsync("OpenJobsPage");
        }

        public RelayCommand OnViewClosedJobsButtonClicked
        {
            get => new RelayCommand(async () => await ShowViewClosedJobsPage());
        }
        private async Task ShowViewClosedJobsPage()
        {
            if (bViewClosedJobsButtonEnabled == false)
            {
                return;
            }
            await _navigationService.NavigateToAsync("ClosedJobsPage");
        }

        public RelayCommand OnAddNewJobButtonClicked
        {
            get => new RelayCommand(async () => await ShowAddNewJobPageAsync());
        }
        private async Task ShowAddNewJobPageAsync()
        {
            // This guard only matters before the first OnAppearing, since the flag is set true on
            // every appearance.
            if (bAddNewJobButtonEnabled == false)
            {
                return;
            }

            // Navigation is awaited before the message is sent, so the empty JobModel tagged
            // 'CreateJobDetails' goes out only after the editor page has been pushed.
            await _navigationService.NavigateToAsync("CreateEditJobPage");
            Messenger.Default.Send(new NotificationMessage<JobModel>(new JobModel(), "CreateJobDetails"));
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            // The navigation task is discarded, so this method returns before the page has
            // actually been popped.
            _ = _navigationService.GoBackXPagesAsync(1);
        }
    }
}
