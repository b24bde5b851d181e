/*
 * Backs the job details page for the job held in App.SelectedJobDetails. Customer fields read and
 * write straight through to that shared JobModel. On appearing, RefreshScreenData re-announces
 * every text field and asks the readings and gas safety record stores whether anything exists for
 * the job's guidItemID; the answers drive the found flags and the iOS padding under the buttons.
 * Commands open the sign-off, scan, gas safety record, reports and edit pages, several of them
 * sending a Messenger notification once navigation has finished. Deleting asks for confirmation,
 * removes the job by its id, then clears the shared job and goes back one page.
 */
using System;

using DorviRen.Models;
using DorviRen.Resources.Enums;
using DorviRen.Utilities;
using DorviRen.Navigation;

using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight;
using Acr.UserDialogs;
using Device = Xamarin.Forms.Device;

using GalaSoft.MvvmLight.Messaging;
using DorviRen.Utilities.Helpers;
using Xamarin.Essentials;

namespace DorviRen.ViewModels
{
    public class ViewOpenJobViewModel : BaseViewModel
    {
        #region Properties

        private readonly INavigationServiceOBDELIA _navigationService;
        /// <summary>
        /// Not null-checked in the constructor and used only by the delete confirmation, so a null
        /// here fails only when Delete is tapped.
        /// </summary>
        private readonly IUserDialogs _userDialogs;


        public string sPageTitle => "Job Details";
        public string sSignOffText => "Sign Off";
        public string sEditTitle => "Edit";
        public string sDeleteTitle => "Delete";
        public string sAddNewReport => "Add New Report";
        public string sAddNewGasSafetyRecord => "Add New Gas Safety Record";
        public string sViewReportsTitle => "View Reports";

        /// <summary>
        /// True only when the configured location is the United Kingdom;
        /// rowHeightAddNewGasSafetyRecordButton reads it on every get.
        /// </summary>
        public bool bOnlyForUK => App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM;
        /// <summary>
        /// A 3-star row shares the grid's space in proportion with the other star rows, while a
        /// height of 0 collapses the gas safety record button row entirely outside the UK.
        /// </summary>
        public GridLength rowHeightAddNewGasSafetyRecordButton
        {
            get
            {
                if (bOnlyForUK)
                {
                    return new GridLength(3, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(0);
                }
            }
        }        

        /// <summary>
        /// Padding comes from AppResources per platform: the iOS helper on iOS, the Android helper
        /// on every other platform.
        /// </summary>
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
        /// Both branches return ScaleSize(10), so the font size is the same on iOS and Android; the
        /// font sizes, margin, padding, corner radius and border width below follow the same
        /// pattern with their own base values.
        /// </summary>
        public int iButtonFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }
        /// <summary>
        /// On iOS the gap below the buttons appears only when the job has a report or gas safety
        /// record (ScaleSize(15)), otherwise 0; other platforms always get ScaleSize(10). Being
        /// computed, it raises no change by itself, which is why RefreshScreenData re-raises it.
        /// </summary>
        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // extra padding set on iOS devices as button is higher
                    if (bReportsOrGasSafetyRecordFound)
                    {
                        return App.ScaleSize(15);
                    }
                    else
                    {
                        return 0;
                    }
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
                if (Device.RuntimePlatform == Device.iOS)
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
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(12);
                }
                else
                {
                    return App.ScaleSize(12);
                }
            }
        }
        public int iAddNewReportFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(16);
                }
                else
                {
                    return App.ScaleSize(16);
                }
            }
        }
        public int iAddNewGasSafetyRecordFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(16);
                }
                else
                {
                    return App.ScaleSize(16);
                }
            }
        }
        public int iMargin
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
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
                if (Device.RuntimePlatform == Device.iOS)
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
                if (Device.RuntimePlatform == Device.iOS)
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
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return App.ScaleSize(1);
                }
                else
                {
                    return App.ScaleSize(1);
                }
            }
        }

        // reference to saved job details
        public JobModel currentJobDetails => App.SelectedJobDetails;

        // and separate strings to do updates to components
        public string sJobID
        {
            // Reads through to App.SelectedJobDetails, so that must be non-null before the page
            // binds; a write changes the shared object itself, not a copy held by this view model.
            get { return currentJobDetails.sJobID; }
            set
            {
                // PropertyChanged is raised only on a real change, so assigning the same value
                // again does not re-trigger bindings; every customer field below follows this
                // pattern.
                if (currentJobDetails.sJobID != value)
                {
                    currentJobDetails.sJobID = value;
                    RaisePropertyChanged("sJobID");
                }
            }
        }
        public string sCustomerName
        {
            get { return currentJobDetails.sCustomerName; }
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
            get { return currentJobDetails.sCustomerAddress1; }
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
            get { return currentJobDetails.sCustomerAddress2; }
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
            get { return currentJobDetails.sCustomerTown; }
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
            get { return currentJobDetails.sCustomerCounty; }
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
            get { return currentJobDetails.sCustomerPostcode; }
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
            get { return currentJobDetails.sCustomerCountry; }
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
            get { return currentJobDetails.sCustomerPhoneNumber; }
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
            get { return currentJobDetails.sCustomerEmails; }
            set
            {
                if (currentJobDetails.sCustomerEmails != value)
                {
                    currentJobDetails.sCustomerEmails = value;
                    RaisePropertyChanged("sCustomerEmails");
                }
            }
        }

        /// <summary>
        /// Set by RefreshScreenData from the readings store; Set raises PropertyChanged only when
        /// the value changes.
        /// </summary>
        private bool _bReportsFound;
        public bool bReportsFound
        {
            get { return _bReportsFound; }
            set { Set(ref _bReportsFound, value); }
        }

        private bool _bGasSafetyRecordsFound;
        public bool bGasSafetyRecordsFound
        {
            get { return _bGasSafetyRecordsFound; }
            set { Set(ref _bGasSafetyRecordsFound, value); }
        }

        /// <summary>
        /// Stored, not computed, so it is only current after RefreshScreenData has run;
        /// iBelowButtonPadding depends on it.
        /// </summary>
        private bool _bReportsOrGasSafetyRecordFound;
        public bool bReportsOrGasSafetyRecordFound
        {
            get { return _bReportsOrGasSafetyRecordFound; }
            set { Set(ref _bReportsOrGasSafetyRecordFound, value); }
        }

        #endregion


        /// <summary>
        /// Unregistering and re-registering the type in SimpleIoc drops the cached instance, so the
        /// next resolution builds a fresh view model instead of reusing this one; Cleanup then runs
        /// on the old instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            //setting up lazy singleton
            SimpleIoc.Default.Unregister<ViewOpenJobViewModel>();
            SimpleIoc.Default.Register<ViewOpenJobViewModel>();
            Cleanup();
        }

        /// <summary>
        /// The base class receives null here.
        /// </summary>
        public ViewOpenJobViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs)
            : base(null)
        {
            // A null navigation service fails at construction rather than on the first button tap.
            _navigationService = navigationService ?? throw new ArgumentNullException("navigationService");
            this._userDialogs = userDialogs;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning from the edit, scan or reports pages picks up
            // new data.
            RefreshScreenData();
        }

        public void RefreshScreenData()
        {
            // Changes made directly on App.SelectedJobDetails bypass these setters and raise
            // nothing, so every bound text property is re-announced to make the bindings read the
            // shared object again.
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

            // Both lookups key on the job's guidItemID; for example, if readings exist but no gas
            // safety records, bReportsFound is true, bGasSafetyRecordsFound false and the combined
            // flag true.
            bReportsFound = App.ReadingsDB.AnyReadingsForJobID(currentJobDetails.guidItemID);
            bGasSafetyRecordsFound = App.GasSafetyRecordsDB.AnyGasSafetyRecordsForJobID(currentJobDetails.guidItemID);

            // The conditional gives the same result as a plain logical OR of the two flags.
            bReportsOrGasSafetyRecordFound = (bReportsFound || bGasSafetyRecordsFound) ? true : false;

            // required to force binding recalculation
            RaisePropertyChanged("iBelowButtonPadding");
        }

        /// <summary>
        /// Each read of this property builds a new RelayCommand, as do the other command properties
        /// in this class.
        /// </summary>
        public RelayCommand OnSignOffButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await _navigationService.NavigateToAsync("SignOffJobReportsPage", true);
                    // The message is sent only after the navigation task has completed.
                    Messenger.Default.Send("SignOffJobReportsViewModel-InitTickAll-SignOff");
                });
            }
        }

        public RelayCommand OnAddNewReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // Bluetooth permission is checked and requested only on Android; other
                    // platforms go straight to the scan page.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        var stat = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                        // Any status other than Granted ends the command without setting the scan
                        // flag or navigating.
                        if (stat != PermissionStatus.Granted)
                        {
                            return;
                        }
                    }

                    // pass to Scan Page for use on Connect button that device has been selected from Job Management Page
                    App.bScanStartedFromJobManagementPage = true;

                    await _navigationService.NavigateToAsync("ScanPage", true);
                });
            }
        }

        public RelayCommand OnAddGasSafetyRecordButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    // The gas safety record page is opened first, and a new empty
                    // GasSafetyRecordModel is sent once navigation finishes.
                    await _navigationService.NavigateToAsync("GasSafetyRecordParentCarouselPage", true);

                    GasSafetyRecordModel gasSafetyRecord = new GasSafetyRecordModel();
                    Messenger.Default.Send(new NotificationMessage<GasSafetyRecordModel>(gasSafetyRecord, "GasSafetyRecordViewModel-newGasSafetyRecord"));
                });
            }
        }

        public RelayCommand OnViewReportsButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await _navigationService.NavigateToAsync("ViewOpenJobReportsPage", true);
                });
            }
        }

        public RelayCommand OnEditButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await _navigationService.NavigateToAsync("CreateEditJobPage", true);

                    // The job object shown on this page is sent, not a separate copy, so edits
                    // made through it reach App.SelectedJobDetails.
                    Messenger.Default.Send(new NotificationMessage<JobModel>(currentJobDetails, "EditJobDetails"));
                });
            }
        }

        public RelayCommand OnDeleteButtonClicked
        {
            get
            {
                // The command wraps the method group; DeleteJobDetailsFile is async void, so the
                // command returns before the confirmation is answered.
                return new RelayCommand(DeleteJobDetailsFile);
            }
        }

        private async void DeleteJobDetailsFile()
        {
            // ConfirmAsync gives true only for the Yes button; No leaves the job untouched.
            if (await _userDialogs.ConfirmAsync("This will also delete ALL reports for this Job.\r\nAre you sure you want to Delete Job?", "Delete Job", "Yes", "No"))
            {
                // DeleteItem removes the job's readings and gas safety records with it.
                App.JobsDB.DeleteItem(currentJobDetails.guidItemID);
                // Leaving through OnBackButtonClicked also clears the shared job, so no deleted
                // job stays selected.
                OnBackButtonClicked();
            }
        }

        /// <summary>
        /// The base handling runs first, then the shared job is cleared before going back.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            // After this call currentJobDetails still returns the same object, now cleared,
            // because the property reads App.SelectedJobDetails.
            App.SelectedJobDetails.ClearDetails();

            // The returned task is not awaited, so this method finishes before the navigation
            // does.
            _navigationService.GoBackXPagesAsync(1);
        }
    }
}
