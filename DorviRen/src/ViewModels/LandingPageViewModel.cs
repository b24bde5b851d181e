/*
 * Backs the main menu page by exposing button colours, fixed labels, screen-scaled sizes and
 * RelayCommands that either navigate through the injected navigation service or open a browser
 * page chosen by the configured location. Most button colours follow feature flags in
 * App.SettingsData; the Website, Scan and About buttons always use the enabled colour. Because the
 * colours are only computed in getters, OnAppearing re-raises their change notifications every
 * time the page shows. On the first appearance after startup it may push region selection and the
 * scan page, and two static flags carry state across appearances so that company and engineer
 * details are checked once. The About button doubles as a press-and-hold demo-mode toggle: a
 * one-second timer starts on press, release cancels it, and once it fires the following click is
 * swallowed.
 */
using System;
using System.Threading.Tasks;
using DorviRen.Models;
using DorviRen.Navigation;
using GalaSoft.MvvmLight.Command;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;
using Xamarin.Essentials;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Ioc;
using DorviRen.Utilities.Helpers;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// View model for the main menu page; almost every getter reads live values from
    /// App.SettingsData, so the only state this instance keeps is the navigation service, the
    /// dialog service and the two About-button hold flags.
    /// </summary>
    public class LandingPageViewModel : BaseViewModel
    {
        #region Fields & Constructors
        /// <summary>
        /// Never null after construction, because the constructor throws ArgumentNullException when
        /// none is supplied.
        /// </summary>
        private INavigationServiceOBDELIA _navigationService;
        /// <summary>
        /// Set by OnAboutButtonReleased and read by the one-second timer callback; if it is true
        /// when the timer fires, the hold is treated as a plain tap.
        /// </summary>
        private bool bStopDemoCheckTimer = false;
        /// <summary>
        /// Set by the timer when a hold reaches one second and consumed by ShowAboutPage, which
        /// clears it and skips navigation exactly once.
        /// </summary>
        private bool bStopAboutButtonClick = false;
        private readonly Acr.UserDialogs.IUserDialogs _userDialogs;
        /// <summary>
        /// Static so the value survives when the view model is re-registered on pop; it tells the
        /// next OnAppearing to validate company and engineer details.
        /// </summary>
        private static bool bCheckCompanyEngineerDetails;
        /// <summary>
        /// Static marker that region selection was pushed at startup; the next appearance, normally
        /// the return from that page, turns it into a details check.
        /// </summary>
        private static bool bRegionScreenShown;

        /// <summary>
        /// Only the navigation service is null-checked; the dialog service is stored as given and
        /// is used by the details prompt and the demo-mode dialogs.
        /// </summary>
        public LandingPageViewModel(INavigationServiceOBDELIA navigationService, Acr.UserDialogs.IUserDialogs userDialogs) : base(null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;

            // Recomputes App.dFontRatio each time a landing view model is constructed.
            App.dFontRatio = App.GetFontRatio();
        }

        //Register & deregister page things
        public override void OnPopAsync(Page page)
        {
            //Ensure Mutliple Pages of this kind of ViewModel can be called
            SimpleIoc.Default.Unregister<LandingPageViewModel>();
            // Unregistering and then registering again leaves the type registered with no cached
            // instance, so the next resolve builds a fresh view model.
            SimpleIoc.Default.Register<LandingPageViewModel>();
            // Called after the container reset, once this instance is no longer the registered
            // one.
            Cleanup();
        }
        #endregion Fields & Constructors

        // Buttons Colours //
        #region Colours
        public Color EnabledColor
        {
            get
            {
                // Re-read on every get, so a theme change is picked up the next time the bindings
                // are refreshed.
                return AppResources.OBDELIAThemeColor();
            }
        }

        /// <summary>
        /// Used by every flag-driven button whose feature is switched off.
        /// </summary>
        public Color DisabledColor = Color.Gray;

        /// <summary>
        /// Only the Jobs command also checks its flag, in ShowJobsManagementPage; the other
        /// commands run whatever colour their button shows.
        /// </summary>
        public Color JobsButtonBackground
        {
            get
            {
                if (App.SettingsData.bJobsEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        /// <summary>
        /// Website, Scan and About have no flag and always return the enabled colour.
        /// </summary>
        public Color WebsiteButtonBackground
        {
            get
            {
                return EnabledColor;
            }
        }

        public Color CustomerPortalButtonBackground
        {
            get
            {
                if (App.SettingsData.bCustomerPortalEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color SettingsButtonBackground
        {
            get
            {
                if (App.SettingsData.bSettingsEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color UserGuidesButtonBackground
        {
            get
            {
                if (App.SettingsData.bUserGuidesEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color ScanButtonBackground
        {
            get
            {
                return EnabledColor;
            }
        }

        public Color BoilerManualsButtonBackground
        {
            get
            {
                if (App.SettingsData.bBoilerManualsEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color GasRateButtonBackground
        {
            get
            {
                if (App.SettingsData.bGasRateEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color PipeSizingButtonBackground
        {
            get
            {
                if (App.SettingsData.bPipeSizingEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color EnergyButtonBackground
        {
            get
            {
                if (App.SettingsData.bEnergyEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color RefrigerationButtonBackground
        {
            get
            {
                if (App.SettingsData.bRefrigerationEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color CoolAndHeatButtonBackground
        {
            get
            {
                if (App.SettingsData.bCoolAndHeatEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color AmbientAirButtonBackground
        {
            get
            {
                if (App.SettingsData.bAmbientAirEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color MultiRoomButtonBackground
        {
            get
            {
                if (App.SettingsData.bMultiRoomEnabled)
                    return EnabledColor;
                else
                    return DisabledColor;
            }
        }

        public Color AboutButtonBackground
        {
            get
            {
                return EnabledColor;
            }
        }
        #endregion Colours
        //

        //MAIN page events//
        #region Main Events
        public override void OnAppearing()
        {
            base.OnAppearing();

            //Refresh Colours
            RaisePropertyChanged("sPageTitle");
            // The getters raise no notifications when settings change, so every colour is
            // re-announced here; returning from the settings page then shows the current flags.
            RaisePropertyChanged("JobsButtonBackground");
            RaisePropertyChanged("WebsiteButtonBackground");
            RaisePropertyChanged("CustomerPortalButtonBackground");
            RaisePropertyChanged("SettingsButtonBackground");
            RaisePropertyChanged("ScanButtonBackground");
            RaisePropertyChanged("UserGuidesButtonBackground");
            RaisePropertyChanged("BoilerManualsButtonBackground");
            RaisePropertyChanged("GasRateButtonBackground");
            RaisePropertyChanged("PipeSizingButtonBackground");
            RaisePropertyChanged("EnergyButtonBackground");
            RaisePropertyChanged("RefrigerationButtonBackground");
            RaisePropertyChanged("CoolAndHeatButtonBackground");
            RaisePropertyChanged("AmbientAirButtonBackground");
            RaisePropertyChanged("MultiRoomButtonBackground");
            RaisePropertyChanged("AboutButtonBackground");

            //Always check this page is showing
            if (App.bStartup)
            {
                // Cleared first so that this startup branch runs only on the first appearance of
                // the app's run.
                App.bStartup = false;

                // True on the first launch after an install or an update, in which case region
                // selection is shown before anything else.
                if (VersionTracking.IsFirstLaunchForCurrentVersion)
                {
                    // The details check is postponed to the appearance after region selection, so
                    // the two screens are not stacked at once.
                    bRegionScreenShown = true;
                    bCheckCompanyEngineerDetails = false;
                    // The call is not awaited, so control continues straight on to the start-page
                    // check while the navigation runs.
                    ShowRegionScreenAsync();
                }
                else
                {
                    // Not a first launch, so the details check runs further down during this same
                    // appearance.
                    bRegionScreenShown = false;
                    bCheckCompanyEngineerDetails = true;
                }

                // When the start page is Scan, the scan navigation is also issued, even right
                // after the region screen push.
                if (App.SettingsData.iInitialStartPage == Resources.Enums.INITIALSTARTPAGE.SCAN)
                {
                    ShowScanScreenAsync();
                }
            }
            else
            {
                // App.bStartup is already false in this branch, so only bRegionScreenShown
                // decides; it is true on the first appearance after the startup push.
                if (!App.bStartup && bRegionScreenShown)
                {
                    // Arms the details check for this appearance and clears the marker so it
                    // cannot fire again.
                    bCheckCompanyEngineerDetails = true;
                    bRegionScreenShown = false;
                }
            }

            if (bCheckCompanyEngineerDetails)
            {
                // Cleared before validating, so the prompt is offered at most once per trigger,
                // whether the user answers Yes or No.
                bCheckCompanyEngineerDetails = false;

                // Either invalid set of details is enough to prompt.
                if (!DetailsCheckHelper.CheckCompanyDetailsAreValid(App.SettingsData) || !DetailsCheckHelper.CheckEngineerDetailsAreValid(App.SettingsData))
                    ShowCompanyScreenAsync();
            }

        }// OnAppearing-Update

        /// <summary>
        /// Declared async void, so callers cannot await it or observe a navigation failure.
        /// </summary>
        public async void ShowRegionScreenAsync()
        {
            await _navigationService.NavigateToAsync("RegionSelectionPage", true);
        }

        public async void ShowCompanyScreenAsync()
        {
            // Navigates only on Yes; on No nothing happens, and the user is not asked again until
            // the flag is re-armed by a later startup path.
            if (await _userDialogs.ConfirmAsync("To be able to Sign Off a Job you will need your Company and Engineer Details completed.  Would you like to complete these now?", "Company & Engineer Details", "Yes", "No"))
            {
                await _navigationService.NavigateToAsync("CompanyDetailsPage", true);
            }
        }

        #endregion Main Events
        //

        // MAIN page button events //
        #region Main Buttons

        #region 1. JOBS

        public RelayCommand OnScanButtonClicked
        {
            get
            {
                // A fresh RelayCommand is built on every get, so the binding receives a new
                // instance each time it reads the property.
                return new RelayCommand(ShowScanScreenAsync);
            }
        }

        public async void ShowScanScreenAsync()
        {
            // The selected job is cleared before the permission check, so it stays cleared even if
            // scanning is then abandoned.
            App.SelectedJobDetails.ClearDetails();

            //2. Check Permissions
            if (Device.RuntimePlatform == Device.Android)
            {
                //  ANDROID
                var status = await PermissionsHelper.CheckAndRequestBluetoothPermissions();

                // On Android, any status other than Granted ends here without navigating or
                // touching the scan-origin flag; other platforms skip the check entirely.
                if (status != PermissionStatus.Granted)
                    return;
            }

            // Marks this scan as started from the main menu rather than from job management.
            App.bScanStartedFromJobManagementPage = false;

            await _navigationService.NavigateToAsync("ScanPage", true);
        }

        public RelayCommand OnJobsButtonClicked
        {
            get
            {
                return new RelayCommand(async () => await ShowJobsManagementPage());
            }
        }

        public async Task ShowJobsManagementPage()
        {
            // When Jobs is disabled the tap does nothing, which matches the grey button.
            if (App.SettingsData.bJobsEnabled)
            {
                await _navigationService.NavigateToAsync("JobManagementPage", true);
            }
        }
        #endregion 1. JOBS

        #region 2. WEBSITE
        public RelayCommand OnWebsiteButtonClicked
        {
            get
            {
                return new RelayCommand(Website);
            }
        }

        /// <summary>
        /// UnitedKingdom and RestOfTheWorld share the first site, NorthAmerica has its own, and
        /// every other location value falls through to the last branch; the browser task is not
        /// awaited.
        /// </summary>
        public void Website()
        {
            if ((App.SettingsData.iLocation == Resources.Enums.LOCATION.UNITEDKINGDOM) || (App.SettingsData.iLocation == Resources.Enums.LOCATION.RESTOFTHEWORLD))
                Browser.OpenAsync(new Uri("https://www.vendor-europe.example/"));
            else if (App.SettingsData.iLocation == Resources.Enums.LOCATION.NORTHAMERICA)
                Browser.OpenAsync(new Uri("https://www.vendor-northamerica.example/"));
            else
                Browser.OpenAsync(new Uri("https://www.vendor-canada.example/"));
        }
        #endregion 2. WEBSITE

        #region 3. CUSTOMER PORTAL
        public RelayCommand OnCustomerPortalButtonClicked
        {
            get
            {
                // Uses the same location-to-site mapping as Website, with the customer-portal path
                // added.
                return new RelayCommand(() =>
                {
                    if ((App.SettingsData.iLocation == Resources.Enums.LOCATION.UNITEDKINGDOM) || (App.SettingsData.iLocation == Resources.Enums.LOCATION.RESTOFTHEWORLD))
                        Browser.OpenAsync(new Uri("https://www.vendor-europe.example/customer-portal/"));
                    else if (App.SettingsData.iLocation == Resources.Enums.LOCATION.NORTHAMERICA)
                        Browser.OpenAsync(new Uri("https://www.vendor-northamerica.example/customer-portal/"));
                    else
                        Browser.OpenAsync(new Uri("https://www.vendor-canada.example/customer-portal/"));
                });
            }
        }
        #endregion 3. CUSTOMER PORTAL

        #region 4. SETTINGS
        public RelayCommand OnSettingsButtonClicked
        {
            get
            {
                return new RelayCommand(async () => await ShowSettingsPage());
            }
        }

        public async Task ShowSettingsPage()
        {
            await _navigationService.NavigateToAsync("SettingsPage", true);
        }
        #endregion 4. SETTINGS



        #region 5. USER GUIDES
        public RelayCommand OnUserGuidesButtonClicked
        {
            get
            {
                // Uses the same three-way location mapping, pointing at the user guides path.
                return new RelayCommand(() =>
                {
                    if ((App.SettingsData.iLocation == Resources.Enums.LOCATION.UNITEDKINGDOM) || (App.SettingsData.iLocation == Resources.Enums.LOCATION.RESTOFTHEWORLD))
                        Browser.OpenAsync(new Uri("https://www.vendor-europe.example/smart-devices/smart-device-user-guides/"));
                    else if (App.SettingsData.iLocation == Resources.Enums.LOCATION.NORTHAMERICA)
                        Browser.OpenAsync(new Uri("https://www.vendor-northamerica.example/smart-devices/smart-device-user-guides/"));
                    else
                        Browser.OpenAsync(new Uri("https://www.vendor-canada.example/smart-devices/smart-device-user-guides/"));
                });
            }
        }
        #endregion 5. USER GUIDES



        #region 6. BOILER MANUALS
        public RelayCommand OnBoilerManualsButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The only browser link that does not depend on location.
                    Browser.OpenAsync(new Uri("https://www.freeboilermanuals.com/"));
                });
            }
        }
        #endregion 6. BOILER MANUALS



        #region 7. GAS RATE
        public RelayCommand OnGasRateButtonClicked
        {
            get
            {
                return new RelayCommand(async () => await ShowGasRatePage());
            }
        }

        public async Task ShowGasRatePage()
        {
            // The button flag is not checked here, so the page opens even when the Gas Rate colour
            // is grey.
            await _navigationService.NavigateToAsync("GasRateParentTabbedPage", true);
        }
        #endregion 7. GAS RATE



        #region 9. PIPE SIZING
        public RelayCommand OnPipeSizingButtonClicked
        {
            get
            {
                return new RelayCommand(async () => await ShowPipeSizingPage());
            }
        }

        public async Task ShowPipeSizingPage()
        {
            await _navigationService.NavigateToAsync("PipeSizingParentTabbedPage", true);
        }
        #endregion 9. PIPE SIZING



        #region 10. ENERGY
        public RelayCommand OnEnergyButtonClicked
        {
            get
            {
                return new RelayCommand(async () => await ShowEnergyPage());
            }
        }

        public async Task ShowEnergyPage()
        {
            await _navigationService.NavigateToAsync("EnergyPage", true);
            // Sent only after the awaited navigation returns, as a plain string message to every
            // Messenger recipient registered for strings.
            Messenger.Default.Send("EnergyPageRefreshToValue");
        }
        #endregion 10. ENERGY



        #region 11. REFRIGERATION
        public RelayCommand OnRefrigerationButtonClicked
        {
            get
            {
                return new RelayCommand(async () => await ShowRefrigerationPage());
            }
        }

        public async Task ShowRefrigerationPage()
        {
            // Refrigeration and Cool & Heat navigate to the same tabbed page; the string sent
            // afterwards is what separates the two modes.
            await _navigationService.NavigateToAsync("RefrigerationCoolAndHeatParentTabbedPage", true);
            Messenger.Default.Send("Initialise-Refrigeration");
        }
        #endregion 11. REFRIGERATION



        #region 12. COOL & HEAT
        public RelayCommand OnCoolAndHeatButtonClicked
        {
            get
            {
                return new RelayCommand(async () => await ShowCoolAndHeatPage());
            }
        }

        public async Task ShowCoolAndHeatPage()
        {
            // The same page as Refrigeration, told to set up for Cool & Heat instead.
            await _navigationService.NavigateToAsync("RefrigerationCoolAndHeatParentTabbedPage", true);
            Messenger.Default.Send("Initialise-CoolHeat");
        }
        #endregion 12. COOL & HEAT

        #region 13. AMBIENT AIR
        public RelayCommand OnAmbientAirButtonClicked
        {
            get
            {
                return new RelayCommand(async () => await ShowAmbientAirPage());
            }
        }

        public async Task ShowAmbientAirPage()
        {
            await _navigationService.NavigateToAsync("AmbientAirParentTabbedPage", true);
            // The same pattern of navigate first, then broadcast an initialise string, as the
            // other tabbed tools use.
            Messenger.Default.Send("Initialise-AmbientAir");
        }
        #endregion 13. AMBIENT AIR

        #region 14. MULTI ROOM
        public RelayCommand OnMultiRoomButtonClicked
        {
            get
            {
                return new RelayCommand(async () => await ShowMultiRoomPage());
            }
        }

        public async Task ShowMultiRoomPage()
        {
            await _navigationService.NavigateToAsync("MultiRoomParentTabbedPage", true);
            Messenger.Default.Send("Initialise-MultiRoom");
        }
        #endregion 14. MULTI ROOM



        #region 16. ABOUT
        public RelayCommand OnAboutButtonClicked
        {
            get
            {
                return new RelayCommand(async () => await ShowAboutPage());
            }
        }

        public async Task ShowAboutPage()
        {
            // If the hold timer fired during the press that produced this click, the click is
            // swallowed once and the flag is reset for the next tap.
            if (bStopAboutButtonClick)
            {
                bStopAboutButtonClick = false;
                return;
            }

            await _navigationService.NavigateToAsync("AboutPage", true);
        }

        public void OnAboutButtonPressed()
        {
            // Reset on every press, so a release from an earlier hold cannot cancel this one.
            bStopDemoCheckTimer = false;

            // Single-shot: both paths return false, which stops Device.StartTimer from repeating.
            // For example, a release at 400 ms sets the stop flag, the 1000 ms tick does nothing
            // and the click navigates; a release at 1200 ms comes after the tick, so the dialog is
            // shown and the click is swallowed.
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                if (!bStopDemoCheckTimer)
                {
                    // Set before the dialog appears so the click raised on release is suppressed
                    // whatever the user answers.
                    bStopAboutButtonClick = true;

                    if (App.SettingsData.bDemoModeEnabled)
                    {
                        // The dialog runs on a thread-pool task; only Yes changes the flag, and No
                        // leaves demo mode as it was.
                        Task.Run(async () =>
                        {
                            bool answer = await _userDialogs.ConfirmAsync("", "Disable Demo Mode?", "Yes", "No");

                            if (answer)
                            {
                                App.SettingsData.bDemoModeEnabled = false;
                            }
                        });
                    }
                    else
                    {
                        // Mirror of the branch above: offers to switch demo mode on when it is
                        // currently off.
                        Task.Run(async () =>
                        {
                            bool answer = await _userDialogs.ConfirmAsync("", "Enable Demo Mode?", "Yes", "No");

                            if (answer)
                            {
                                App.SettingsData.bDemoModeEnabled = true;
                            }
                        });
                    }

                    return false;
                }
                return false;
            });
        }

        public void OnAboutButtonReleased()
        {
            // Only stops a timer that has not fired yet; after the one-second tick this has no
            // effect.
            bStopDemoCheckTimer = true;
        }
        #endregion 16. ABOUT

        #endregion Main Buttons
        //

        #region Properties
        public SettingsModel SettingsData
        {
            // Gives bindings access to the shared settings object, not a copy owned by this view
            // model.
            get { return App.SettingsData; }
        }

        /// <summary>
        /// The empty override means pressing back on this page runs none of the base class
        /// handling.
        /// </summary>
        public override async void OnBackButtonClicked()
        {
        }
        #endregion

        #region Titles


        public string sPageTitle
        {
            // Constant title; OnAppearing still raises a change notification for it along with the
            // colours.
            get { return ("OBDELIA View Main Menu"); }
        }

        public string sJobManagementLabel
        {
            get { return ("Job Management"); }
        }

        public string sWebsiteLabel
        {
            get { return ("Website"); }
        }

        public string sCustomerPortalLabel
        {
            get { return ("Customer Portal"); }
        }

        public string sSettingsLabel
        {
            get { return ("Settings"); }
        }

        public string sUserGuidesLabel
        {
            get { return ("User Guides"); }
        }

        public string sScanButtonLabel
        {
            // The CRLF pairs split the scan prompt over three lines.
            get { return ("Tap to start Scanning\r\nfor\r\nOBDELIA Smart Instruments"); }
        }

        public string sBoilerManualsLabel
        {
            get { return ("Boiler Manuals"); }
        }

        public string sGasRateLabel
        {
            get { return ("Gas Rate"); }
        }

        public string sPipeSizingLabel
        {
            get { return ("Pipe Sizing"); }
        }

        public string sEnergyLabel
        {
            get { return ("Energy Converter"); }
        }

        public string sRefrigerationLabel
        {
            get { return ("Refrigeration"); }
        }

        public string sCoolAndHeatLabel
        {
            get { return ("Cool & Heat"); }
        }

        public string sAmbientAirLabel
        {
            get { return ("Ambient Air"); }
        }

        public string sMultiRoomLabel
        {
            get { return ("Multi Room"); }
        }

        public string sAboutLabel
        {
            get { return ("About"); }
        }

        #endregion
        //

        #region Optimise for Screen size
        public int iLabelFontSize
        {
            // All sizes are fixed base values passed through App.ScaleSize, for example 10 for
            // label text and 14 for the scan prompt.
            get { return (App.ScaleSize(10)); }
        }

        public int iScanFontSize
        {
            get { return (App.ScaleSize(14)); }
        }

        public int iMargin
        {
            get { return (App.ScaleSize(4)); }
        }

        public int iPadding
        {
            get { return (App.ScaleSize(10)); }
        }

        public int iCornerRadius
        {
            get { return (App.ScaleSize(15)); }
        }

        public int iBorderWidth
        {
            get { return (App.ScaleSize(1)); }
        }

        public Thickness paddingMainGrid
        {
            get
            {
                // Compared against the literal "iOS". iOS gets left 5, top 2, right 2, bottom 0
                // before scaling, while every other platform gets 5, 5, 5, 0.
                if (Device.RuntimePlatform == "iOS")
                    return (new Thickness(App.ScaleSize(5), App.ScaleSize(2), App.ScaleSize(2), App.ScaleSize(0)));
                else
                    return (new Thickness(App.ScaleSize(5), App.ScaleSize(5), App.ScaleSize(5), App.ScaleSize(0)));
            }
        }
        #endregion Optimise for Screen size
    }
}
