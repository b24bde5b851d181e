/*
 * Shows and edits the details of the job held in App.SelectedJobDetails, and offers buttons to
 * view its reports, delete it, or resend its email. The customer properties read and write
 * straight through to that shared JobModel. RefreshScreenData, run on every OnAppearing, raises a
 * change for each of them and asks the readings and gas safety record databases whether this job
 * has any entries. Going back clears the shared job, so any code that needs App.SelectedJobDetails
 * must run before OnBackButtonClicked. Delete asks for confirmation, removes the job by its ID and
 * then goes back.
 */
using System;
using System.Runtime.ExceptionServices;
using DorviRen.Models;
using Xamarin.Forms;
using DorviRen.Utilities;
using DorviRen.Utilities.Helpers;
using Acr.UserDialogs;
using DorviRen.Navigation;
using GalaSoft.MvvmLight.Messaging;
using DorviRen.Resources;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Command;

namespace DorviRen.ViewModels
{
    public class ViewClosedJobViewModel : BaseViewModel
    {
        #region CONSTRUCTOR

        /// <summary>
        /// Required. The constructor throws ArgumentNullException when it is null.
        /// </summary>
        private readonly INavigationServiceOBDELIA _navigationService;
        /// <summary>
        /// Used by the delete confirmation dialog. It is stored as given.
        /// </summary>
        private readonly IUserDialogs _userDialogs;

        public ViewClosedJobViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base()
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;
        }

        /// <summary>
        /// Runs on every appearance, so the page picks up job changes made on other pages and the
        /// current report flags.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            RefreshScreenData();
        }



        #endregion

        #region Intialize ViewModel Information
        /// <summary>
        /// Removes this view model's SimpleIoc registration and adds it again before calling
        /// Cleanup, so any later resolve from the container builds a new instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<ViewClosedJobViewModel>();
            SimpleIoc.Default.Register<ViewClosedJobViewModel>();
            Cleanup();
        }

        #endregion

        #region Screen Content

        public string sPageTitle
        {
            get
            {
                return "Closed Job Details";
            }
        }

        public string sViewReportsTitle
        {
            get
            {
                // The "\r\n" splits the button label over two lines.
                return "View\r\nReports";
            }
        }

        public string sDeleteTitle
        {
            get
            {
                return "Delete";
            }
        }

        public string sResendEmailTitle
        {
            get
            {
                // Also split over two lines for the button.
                return "Send\r\neMail";
            }
        }

        #endregion

        #region Positioning

        public Thickness paddingMainGrid
        {
            get
            {
                // Grid padding comes from a separate AppResources helper for iOS and for all other
                // platforms.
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

        public int iButtonFontSize
        {
            get
            {
                // Both branches return App.ScaleSize(10), so the button font size is the same on
                // every platform.
                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        public int iBelowButtonPadding
        {
            get
            {
                // 0 on iOS. Other platforms get a scaled value of 10 below the buttons.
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

        public int iJobIDFontSize
        {
            get
            {
                // This size and the ones below return the same scaled base value on both branches.
                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(18);
                }
                else
                {
                    return App.ScaleSize(18);
                }
            }
        }

        public int iAddressFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(12);
                }
                else
                {
                    return App.ScaleSize(12);
                }
            }
        }

        public int iMargin
        {
            get
            {
                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(4);
                }
                else
                {
                    return App.ScaleSize(4);
                }
            }
        }

        public int iPadding
        {
            get
            {
                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(15);
                }
                else
                {
                    return App.ScaleSize(15);
                }
            }
        }

        public int iCornerRadius
        {
            get
            {
                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(15);
                }
                else
                {
                    return App.ScaleSize(15);
                }
            }
        }

        public int iBorderWidth
        {
            get
            {
                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(1);
                }
                else
                {
                    return App.ScaleSize(1);
                }
            }
        }

        #endregion

        #region Details ->Properties (Accessors)

        /// <summary>
        /// Returns the shared App.SelectedJobDetails object on every read. The setters below assign
        /// its fields in place, so JobModel is a reference type, and any code reading
        /// App.SelectedJobDetails sees those edits.
        /// </summary>
        public JobModel currentJobDetails
        {
            get
            {
                return App.SelectedJobDetails;
            }
        }

        public string sJobID
        {
            get
            {
                // Each setter writes only when the new value differs, and only then raises a
                // change. Setting an ID equal to the current one does nothing.
                return currentJobDetails.sJobID;
            }
            set
            {
                if (currentJobDetails.sJobID != value)
                {
                    currentJobDetails.sJobID = value;
                    RaisePropertyChanged("sJobID");
                }
            }
        }

        public string sCustomerName
        {
            get
            {
                // Like every customer field below, this reads and writes straight through to the
                // shared job, with no local copy.
                return currentJobDetails.sCustomerName;
            }
            set
            {
                if (currentJobDetails.sCustomerName != value)
                {
                    currentJobDetails.sCustomerName = value;
                    RaisePropertyChanged("sCustomerName");
                }
            }
        }

        public string sCustomerAddress1
        {
            get
            {
                return currentJobDetails.sCustomerAddress1;
            }
            set
            {
                if (currentJobDetails.sCustomerAddress1 != value)
                {
                    currentJobDetails.sCustomerAddress1 = value;
                    RaisePropertyChanged("sCustomerAddress1");
                }
            }
        }

        public string sCustomerAddress2
        {
            get
            {
                return currentJobDetails.sCustomerAddress2;
            }
            set
            {
                if (currentJobDetails.sCustomerAddress2 != value)
                {
                    currentJobDetails.sCustomerAddress2 = value;
                    RaisePropertyChanged("sCustomerAddress2");
                }
            }
        }

        public string sCustomerTown
        {
            get
            {
                return currentJobDetails.sCustomerTown;
            }
            set
            {
                if (currentJobDetails.sCustomerTown != value)
                {
                    currentJobDetails.sCustomerTown = value;
                    RaisePropertyChanged("sCustomerTown");
                }
            }
        }

        public string sCustomerCounty
        {
            get
            {
                return currentJobDetails.sCustomerCounty;
            }
            set
            {
                if (currentJobDetails.sCustomerCounty != value)
                {
                    currentJobDetails.sCustomerCounty = value;
                    RaisePropertyChanged("sCustomerCounty");
                }
            }
        }

        public string sCustomerPostcode
        {
            get
            {
                return currentJobDetails.sCustomerPostcode;
            }
            set
            {
                if (currentJobDetails.sCustomerPostcode != value)
                {
                    currentJobDetails.sCustomerPostcode = value;
                    RaisePropertyChanged("sCustomerPostcode");
                }
            }
        }

        public string sCustomerCountry
        {
            get
            {
                return currentJobDetails.sCustomerCountry;
            }
            set
            {
                if (currentJobDetails.sCustomerCountry != value)
                {
                    currentJobDetails.sCustomerCountry = value;
                    RaisePropertyChanged("sCustomerCountry");
                }
            }
        }

        public string sCustomerPhoneNumber
        {
            get
            {
                return currentJobDetails.sCustomerPhoneNumber;
            }
            set
            {
                if (currentJobDetails.sCustomerPhoneNumber != value)
                {
                    currentJobDetails.sCustomerPhoneNumber = value;
                    RaisePropertyChanged("sCustomerPhoneNumber");
                }
            }
        }

        public string sCustomerEmails
        {
            get
            {
                return currentJobDetails.sCustomerEmails;
            }
            set
            {
                if (currentJobDetails.sCustomerEmails != value)
                {
                    currentJobDetails.sCustomerEmails = value;
                    RaisePropertyChanged("sCustomerEmails");
                }
            }
        }
        #endregion

        #region Make Item Selection/Navigation

        /// <summary>
        /// Set by RefreshScreenData when ReadingsDB reports at least one reading for the job.
        /// </summary>
        private bool _bReportsFound = false;
        public bool bReportsFound
        {
            get => _bReportsFound;
            set => Set(ref _bReportsFound, value);
        }

        /// <summary>
        /// Set by RefreshScreenData when GasSafetyRecordsDB reports at least one record for the
        /// job.
        /// </summary>
        private bool _bGasSafetyRecordsFound = false;
        public bool bGasSafetyRecordsFound
        {
            get => _bGasSafetyRecordsFound;
            set => Set(ref _bGasSafetyRecordsFound, value);
        }

        /// <summary>
        /// True when either kind of report exists, for bindings that care only whether there is
        /// something to show.
        /// </summary>
        private bool _bReportsOrGasSafetyRecordFound = false;
        public bool bReportsOrGasSafetyRecordFound
        {
            get => _bReportsOrGasSafetyRecordFound;
            set => Set(ref _bReportsOrGasSafetyRecordFound, value);
        }

        /// <summary>
        /// The customer properties have no backing fields here, so changes to the shared job are
        /// not observed. Raising each name makes the bindings read the current values again.
        /// </summary>
        public void RefreshScreenData()
        {
            RaisePropertyChanged("sPageTitle");
            RaisePropertyChanged("sJobID");
            RaisePropertyChanged("sCustomerName");
            RaisePropertyChanged("sCustomerAddress1");
            RaisePropertyChanged("sCustomerAddress2");
            RaisePropertyChanged("sCustomerTown");
            RaisePropertyChanged("sCustomerCounty");
            RaisePropertyChanged("sCustomerPostcode");
            RaisePropertyChanged("sCustomerCountry");
            RaisePropertyChanged("sCustomerPhoneNumber");
            RaisePropertyChanged("sCustomerEmails");

            // Both lookups use the job's guidItemID, not its displayed sJobID.
            bReportsFound = App.ReadingsDB.AnyReadingsForJobID(currentJobDetails.guidItemID);
            bGasSafetyRecordsFound = App.GasSafetyRecordsDB.AnyGasSafetyRecordsForJobID(currentJobDetails.guidItemID);
            // For example, no readings but one gas safety record gives false and true, so this
            // becomes true.
            bReportsOrGasSafetyRecordFound = bReportsFound || bGasSafetyRecordsFound ? true : false;
        }

        #endregion

        #region Currently Selected Job Information

        //Delete button functionality
        public RelayCommand OnDeleteButtonClicked
        {
            get
            {
                // Built again on each read. The false is passed as RelayCommand's second argument.
                return new RelayCommand(DeleteJobDetailsFile, false);
            }
        }

        /// <summary>
        /// async void, so the command does not wait for the dialog. Choosing "No" leaves the job
        /// and the page untouched.
        /// </summary>
        private async void DeleteJobDetailsFile()
        {
            bool bConfirmed = await _userDialogs.ConfirmAsync("This will also delete ALL reports for this Job.\r\nAre you sure you want to Delete Job?", "Delete Job", "Yes", "No");

            if (bConfirmed)
            {
                // Deletes the job by its ID before going back. Going back clears the shared job
                // details, so the ID must be read first.
                App.JobsDB.DeleteItem(currentJobDetails.guidItemID);


                OnBackButtonClicked();
            }
        }

        //View button functionality
        public RelayCommand OnViewReportsButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // The reports page builds its list from App.SelectedJobDetails, which stays
                    // set because this does not go back.
                    await _navigationService.NavigateToAsync("ViewClosedJobReportsPage");
                }, false);
            }
        }

        //Resend Email button functionality
        public RelayCommand OnResendEmailButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Navigates first and then sends a plain string message. The sign-off page
                    // must be reached before it receives the message.
                    await _navigationService.NavigateToAsync("SignOffJobReportsPage");

                    Messenger.Default.Send("SignOffJobReportsViewModel-InitTickAll-JustEmail");
                }
                , false);
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Clears App.SelectedJobDetails in place before leaving. Every screen sharing that object
        /// then sees an empty job.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            //Clear details from current selected job
            App.SelectedJobDetails.ClearDetails();

            // The back navigation is started but not awaited.
            _ = _navigationService.GoBackXPagesAsync(1);
        }

        #endregion
    }
}
