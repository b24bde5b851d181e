/*
 * Lists closed jobs and opens a selected one. OnAppearing and the PerformSearch command reload
 * listClosedJobs from App.JobsDB.GetClosedJobsList, with the query narrowing the result and
 * bIsLoading set around the call. Assigning SelectedClosedJob copies the job into
 * App.SelectedJobDetails and navigates to "ViewClosedJobPage". sInfoTitle is computed from the
 * list count but has no setter, so callers raise its change notification themselves. On pop, the
 * type is unregistered and registered again in SimpleIoc, so a later lookup builds a fresh
 * instance instead of reusing this one's list and selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    public class ClosedJobsViewModel : BaseViewModel
    {                      
        /// <summary>
        /// Starts true, so a bound loading indicator is on until the first UpdateJobsList finishes.
        /// </summary>
        public bool _bIsLoading = true;
        public string sPageTitle { get { return "Closed Jobs"; } }        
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
        /// <summary>
        /// Chooses the hint text from the current list: one or more jobs gives the tap
        /// instructions, zero gives the empty message.
        /// </summary>
        public string sInfoTitle
        {
            get
            {
                if (listClosedJobs.Count > 0)
                {
                    return "Tap to View/Delete or Resend eMail for Closed Job\r\nor to View Closed Job Reports";
                }
                else
                {
                    return "No Currently Closed Jobs";
                }
            }            
        }



        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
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
        /// Android and other platforms get scaled extra padding under buttons; iOS gets none.
        /// </summary>
        public int iBelowButtonPadding { get { if (Device.RuntimePlatform == "iOS") { return 0; } else { return App.ScaleSize(10); } } }
        public int iButtonFontSize { get { return App.ScaleSize(10); } }
        public int iInfoTitleFontSize { get { return App.ScaleSize(12); } }
        public int iMargin { get { return App.ScaleSize(4); } }
        public int iPadding { get { return App.ScaleSize(15); } }
        public int iCornerRadius { get { return App.ScaleSize(15); } }
        public int iBorderWidth { get { return App.ScaleSize(1); } }



        List<JobModel> _listClosedJobs = new List<JobModel>();
        public List<JobModel> listClosedJobs { get { return _listClosedJobs; } set { Set(ref _listClosedJobs, value); } }
        /// <summary>
        /// A new Command is built each time this property is read; the search text goes unchanged
        /// to UpdateJobsList.
        /// </summary>
        public ICommand PerformSearch => new Command<string>((string query) =>
        {
            UpdateJobsList(query);
        });

        /// <summary>
        /// An empty query is the default, which is what OnAppearing passes. The database call is
        /// synchronous, so bIsLoading is true only while it runs, and the list setter raises a
        /// change only when Set sees a different list.
        /// </summary>
        public void UpdateJobsList(string sQuery = "")
        {
            bIsLoading = true;
            listClosedJobs = App.JobsDB.GetClosedJobsList(sQuery);
            bIsLoading = false;
        }

        /// <summary>
        /// Starts as an empty JobModel rather than null. The setter only navigates when Set reports
        /// a change, so assigning the job that is already selected does nothing; the navigation
        /// task is discarded and not awaited.
        /// </summary>
        JobModel _selectedClosedJob = new JobModel();
        public JobModel SelectedClosedJob { get { return _selectedClosedJob; } set { if (Set(ref _selectedClosedJob, value)) { _ = HandleSelectedDeviceAsync(value); } } }


        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<ClosedJobsViewModel>();
            SimpleIoc.Default.Register<ClosedJobsViewModel>();
            Cleanup();
        }        


        private readonly INavigationServiceOBDELIA _navigationService;
        /// <summary>
        /// Throws if no navigation service is given; the base receives null.
        /// </summary>
        public ClosedJobsViewModel(INavigationServiceOBDELIA navigationService) : base(null)
        {            
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));                        
        }



        /// <summary>
        /// Reloads on every appearance, so jobs closed elsewhere show up on return, then refreshes
        /// sInfoTitle for the new count.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            UpdateJobsList();
            RaisePropertyChanged("sInfoTitle");            
        }





        /// <summary>
        /// The job is stored in App.SelectedJobDetails before navigating. The title is raised only
        /// after the navigation task completes.
        /// </summary>
        private async System.Threading.Tasks.Task HandleSelectedDeviceAsync(JobModel value)
        {                               
            App.SelectedJobDetails = value;                        
            await _navigationService.NavigateToAsync("ViewClosedJobPage", true);
            RaisePropertyChanged("sInfoTitle");
        }

       



        bool _bIsDeleteSelectedButtonVisible;
        public bool bIsDeleteSelectedButtonVisible { get { return _bIsDeleteSelectedButtonVisible; } set { Set(ref _bIsDeleteSelectedButtonVisible, value); } }
        public RelayCommand OnDeleteButtonClicked => new RelayCommand(() => 
        {
                         
        });



        /// <summary>
        /// After the base handling, pops exactly one page.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            
            _navigationService.GoBackXPagesAsync(1);
        }

    }
}
