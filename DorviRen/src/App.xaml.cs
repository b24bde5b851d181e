/*
 * Starts the Xamarin.Forms application and holds static state shared across the whole process. The
 * constructor registers the PDF fonts and builds the database helpers. It then maps page keys to
 * page types on the shared navigation service, registers navigation, Bluetooth and dialog services
 * in SimpleIoc, and shows LandingPage inside a navigation page. Settings are loaded last because
 * loading needs the helpers to exist, are kept in the static SettingsData, are saved when the app
 * sleeps, and decide whether the screen stays on. Static helpers build device-information and
 * release-note text, show the device-info popup through the shared alert view model, and scale
 * sizes by a screen-width ratio.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE;
using DorviRen.Database;
using Acr.UserDialogs;
using DorviRen.Resources.Enums;
using Microsoft.Identity.Client;
using DorviRen.Models;
using DorviRen.Navigation;
using DorviRen.Pages;
using DorviRen.ViewModels;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using EZFontResolver1;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using DorviRen.Interfaces;
using Rg.Plugins.Popup.Services;
using System.Reflection;
using System.Resources;

namespace DorviRen
{
    public partial class App : Application
    {
        #region DorviRenDatabase
        /// <summary>
        /// Backing field for Database. It stays null until the first read of Database and is then
        /// reused for the life of the process.
        /// </summary>
        private static DorviRenDatabase _database;
        /// <summary>
        /// Backing field for refrigerantDatabase. It is kept apart from _database, so refrigerant
        /// data lives in its own database object.
        /// </summary>
        private static RefrigerantDatabase _refrigerantDatabase;

        #region Properties
        public static DorviRenDatabase Database
        {
            get
            {
                // Lazy creation: the first caller builds the instance and every later caller gets
                // that same object. InitialiseTableDBs depends on this, because it reads Database
                // six times and expects one shared instance.
                if (_database == null)
                {
                    _database = new DorviRenDatabase();
                }
                return _database;
            }
        }
        /// <summary>
        /// Same lazy pattern as Database, but for the refrigerant store. Only RefrigerantsDBHelper
        /// is built on it.
        /// </summary>
        public static RefrigerantDatabase refrigerantDatabase
        {
            get
            {
                if (_refrigerantDatabase == null)
                {
                    _refrigerantDatabase = new RefrigerantDatabase();
                }
                return _refrigerantDatabase;
            }
        }
        #endregion
        #endregion

        #region Private Variables
        /// <summary>
        /// All the helper fields below stay null until InitialiseTableDBs runs. Any code that
        /// touches them earlier, including LoadSettingDataAndUpdate, would get a
        /// NullReferenceException.
        /// </summary>
        public static SettingsDBHelper SettingsDB = null;
        public static JobsDBHelper JobsDB = null;
        public static ReadingsDBHelper ReadingsDB = null;
        public static SubReadingsDBHelper SubReadingsDB = null;
        public static GasSafetyRecordsDBHelper GasSafetyRecordsDB = null;
        public static ApplianceInspectionsDBHelper ApplianceInspectionsDB = null;
        /// <summary>
        /// Unlike the other helpers, this one wraps refrigerantDatabase and not Database.
        /// </summary>
        public static RefrigerantsDBHelper RefrigerantsDB = null;

        /// <summary>
        /// Lazily filled by VMLocator, so every caller shares one ViewModelLocator and the same
        /// AlertPageVM state.
        /// </summary>
        private static ViewModelLocator _locator;
        #endregion

        #region Public Variables
        /// <summary>
        /// Starts as a blank model. LoadSettingDataAndUpdate replaces it with the stored settings,
        /// and OnSleep may replace it again with the values returned from saving.
        /// </summary>
        internal static SettingsModel SettingsData = new SettingsModel();

        internal static bool bScanStartedFromJobManagementPage = false;
        /// <summary>
        /// Starts as an empty JobModel, so readers never see null unless someone assigns null.
        /// </summary>
        internal static JobModel SelectedJobDetails = new JobModel();
        /// <summary>
        /// GetDeviceInfoText and GetDeviceInfoTextDC711 read this for the "Model Name" line. It
        /// must be set to the connected device before either is called, or the popup shows BT608.
        /// </summary>
        public static DEVICETYPE SelectedDeviceType = DEVICETYPE.BT608;
        public static DEVICETYPE SelectedSecondDeviceType = DEVICETYPE.BT608;
        public static DEVICETYPE SelectedThirdDeviceType = DEVICETYPE.BT608;
        /// <summary>
        /// Defaults to live pressure until a page picks another reading type.
        /// </summary>
        public static READINGTYPE SelectedReadingType = READINGTYPE.LIVEPRESSURE;

        /// <summary>
        /// Set to true in OnStart and never reset to false in this class.
        /// </summary>
        public static bool bStartup = false;
        /// <summary>
        /// Multiplier used by ScaleSize. It stays 1.0, meaning no scaling, until something assigns
        /// it. GetFontRatio only returns a value and does not set this field.
        /// </summary>
        internal static double dFontRatio = 1.0;

        #region Platform Specific
        /// <summary>
        /// Created once and registered as the INavigationServiceOBDELIA instance, so code using
        /// App.nav and code resolving the interface share the same navigation state.
        /// </summary>
        public static NavigationServiceOBDELIA nav { get; } = new NavigationServiceOBDELIA();

        // =================================
        // ANDROID: Keep track of the running the context, which is only available 
        //          in OnActivityResult
        public static object AndroidMSALAuthUIParent = null;

        // =================================
        // iOS:     You must set the iOSKeychainSecurityGroup to the appropriate value
        //          that matches the value set in Product->Info.plist
        public static string iOSKeychainSecurityGroup = null;
        #endregion

        #endregion

        #region Application
        /// <summary>
        /// Order matters here. Fonts are registered before any PDF can be built, the DB helpers
        /// exist before settings are loaded, services are registered before pages that may resolve
        /// them are shown, and nav is initialised with the root page before it becomes MainPage.
        /// </summary>
        public App()
        {
            // Runs before InitializeComponent. A missing font resource throws from
            // GetFontResourceBytes, which stops App construction before any UI exists.
            AddCustomFontToPDFSharp();

            InitializeComponent();

            //Adding this to enable new features with Xamarin.forms V5.
            Device.SetFlags(new[] { "CarouselView_Experimental", "IndicatorView_Experimental" });

            //Update to prevent crash when scrolling ListViews
            Sharpnado.HorizontalListView.Initializer.Initialize(true, true);

            // Records the current version in Xamarin.Essentials VersionTracking, which supports
            // first-launch and version-change checks.
            VersionTracking.Track();

            // Must come before LoadSettingDataAndUpdate at the end of the constructor, which reads
            // SettingsDB.
            InitialiseTableDBs();

            // Now we have we get hold of the adapter, lets tell the rest of the application
            SimpleIoc.Default.Unregister<INavigationServiceOBDELIA>();
            // Clearing earlier registrations first means the Register calls below replace any left
            // by a previous App instance in the same process instead of stacking on them.
            SimpleIoc.Default.Unregister<IBluetoothLE>();
            SimpleIoc.Default.Unregister<IAdapter>();
            SimpleIoc.Default.Unregister<IUserDialogs>();

            //Set up the navigation, change the start page here. Make a new xaml page under pages directory and add a line here maing it's key to its class name in the Pages directory
            //You can then navigate to the page with the following from any cs file.
            //App.nav.OpenPageFromPage(typeof(LandingPage).Name);

            //Main Navigation
            nav.Configure("LandingPage", typeof(LandingPage));
            // Each key is the page class name. The key passed to nav, e.g.
            // App.nav.OpenPageFromPage("AboutPage"), must match one of these strings exactly,
            // because a misspelled key has no page type mapped.
            nav.Configure("RegionSelectionPage", typeof(RegionSelectionPage));
            nav.Configure("AboutPage", typeof(AboutPage));
            nav.Configure("SettingsPage", typeof(SettingsPage));
            nav.Configure("SettingsUnitsContentPage", typeof(SettingsUnitsContentPage));
            nav.Configure("SettingsAlertLevelsContentPage", typeof(SettingsAlertLevelsContentPage));
            nav.Configure("SettingsTimersContentPage", typeof(SettingsTimersContentPage));
            nav.Configure("SettingsOtherContentPage", typeof(SettingsOtherContentPage));
            nav.Configure("SettingsCalibrationContentPage", typeof(SettingsCalibrationContentPage));
            nav.Configure("SettingsJobManagementContentPage", typeof(SettingsJobManagementContentPage));
            nav.Configure("SettingsLayoutsContentPage", typeof(SettingsLayoutsContentPage));
            nav.Configure("CompanyDetailsPage", typeof(CompanyDetailsPage));
            nav.Configure("CompanyPromptPage", typeof(CompanyPromptPage));
            nav.Configure("EngineerDetailsPage", typeof(EngineerDetailsPage));
            nav.Configure("EngineerPromptPage", typeof(EngineerPromptPage));
            nav.Configure("JobManagementPage", typeof(JobManagementPage));
            nav.Configure("CreateEditJobPage", typeof(CreateEditJobPage));
            nav.Configure("SelectJobPage", typeof(SelectJobPage));
            nav.Configure("OpenJobsPage", typeof(OpenJobsPage));
            nav.Configure("OpenJobsToSaveReportToPage", typeof(OpenJobsToSaveReportToPage));
            nav.Configure("ViewOpenJobPage", typeof(ViewOpenJobPage));
            nav.Configure("ViewOpenJobReportsPage", typeof(ViewOpenJobReportsPage));
            nav.Configure("SelectReportPage", typeof(SelectReportPage));
            nav.Configure("ClosedJobsPage", typeof(ClosedJobsPage));
            nav.Configure("ViewClosedJobPage", typeof(ViewClosedJobPage));
            nav.Configure("ViewClosedJobReportsPage", typeof(ViewClosedJobReportsPage));
            nav.Configure("SignOffJobReportsPage", typeof(SignOffJobReportsPage));
            nav.Configure("SignOffJobSignaturePage", typeof(SignOffJobSignaturePage));

            //Device Specific Pages
            nav.Configure("GasSafetyRecordParentCarouselPage", typeof(GasSafetyRecordParentCarouselPage));
            nav.Configure("ApplianceInspectionParentCarouselPage", typeof(ApplianceInspectionParentCarouselPage));
            nav.Configure("ViewGasSafetyRecordPage", typeof(ViewGasSafetyRecordPage));

            //Single Reading Scanning
            nav.Configure("ScanPage", typeof(ScanPage));
            nav.Configure("SelectableScanPage", typeof(SelectableScanPage));
            nav.Configure("SP341ScanPage", typeof(SP341ScanPage));
            nav.Configure("SP323ScanPage", typeof(SP323ScanPage));
            // The single-reading pages above and the tabbed multi-reading pages below are separate
            // keys per device family, so a new device needs its own entry.
            nav.Configure("ManometerScanPage", typeof(ManometerScanPage));
            //Multiple Reading Scanning Pages
            nav.Configure("DC710DC711ParentTabbedPage", typeof(DC710DC711ParentTabbedPage));
            nav.Configure("ManometerParentTabbedPage", typeof(ManometerParentTabbedPage));
            nav.Configure("SP1000ParentTabbedPage", typeof(SP1000ParentTabbedPage));
            nav.Configure("SP341ParentTabbedPage", typeof(SP341ParentTabbedPage));
            nav.Configure("SP323ParentTabbedPage", typeof(SP323ParentTabbedPage));
            nav.Configure("SP565ParentTabbedPage", typeof(SP565ParentTabbedPage));
            nav.Configure("SP555ParentTabbedPage", typeof(SP555ParentTabbedPage));
            nav.Configure("SP700ParentTabbedPage", typeof(SP700ParentTabbedPage));
            nav.Configure("SP9080ParentTabbedPage", typeof(SP9080ParentTabbedPage));
            nav.Configure("SP670ParentTabbedPage", typeof(SP670ParentTabbedPage));
            nav.Configure("SP597ParentTabbedPage", typeof(SP597ParentTabbedPage));
            // This type lives in the Pages.Vacuum_gauge_Pages sub-namespace, so it is qualified
            // here. Its key still uses the bare class name.
            nav.Configure("VacuumgaugeParentTabbedPage", typeof(Pages.Vacuum_gauge_Pages.VacuumgaugeParentTabbedPage));
            nav.Configure("SP341FieldCalibrationPage", typeof(SP341FieldCalibrationPage));
            nav.Configure("ClampmeterParentTabbedPage", typeof(ClampmeterParentTabbedPage));
            nav.Configure("RefrigerationCoolAndHeatParentTabbedPage", typeof(RefrigerationCoolAndHeatParentTabbedPage));
            nav.Configure("AmbientAirParentTabbedPage", typeof(AmbientAirParentTabbedPage));
            nav.Configure("MultiRoomParentTabbedPage", typeof(MultiRoomParentTabbedPage));

            //Misc Pages.
            nav.Configure("ViewReportPage", typeof(ViewReportPage));
            nav.Configure("PrinterScanPage", typeof(PrinterScanPage));
            nav.Configure("EnergyPage", typeof(EnergyPage));
            nav.Configure("GasRateParentTabbedPage", typeof(GasRateParentTabbedPage));
            nav.Configure("PipeSizingReportPage", typeof(PipeSizingReportPage));
            nav.Configure("PipeSizingParentTabbedPage", typeof(PipeSizingParentTabbedPage));
            nav.Configure("PipeSizingMultiPipeSettingSelectPage", typeof(PipeSizingMultiPipeSettingSelectPage));
            // This key maps a popup page type, registered on the same navigation service as the
            // full pages.
            nav.Configure("PipeSizingMultiPipeModelSettingPopupPage", typeof(PipeSizingMultiPipeModelSettingPopupPage));
            nav.Configure("ViewReportSubReadingsPage", typeof(ViewReportSubReadingsPage));

            //Backup Restore Pages
            nav.Configure("BackupRestorePage", typeof(BackupRestorePage));
            // Backup and restore has one key per cloud provider in addition to the
            // BackupRestorePage hub.
            nav.Configure("BackupRestoreDropboxPage", typeof(BackupRestoreDropboxPage));
            nav.Configure("BackupRestoreGoogleDrivePage", typeof(BackupRestoreGoogleDrivePage));
            nav.Configure("BackupRestoreOneDrivePage", typeof(BackupRestoreOneDrivePage));

            //Register our services
            SimpleIoc.Default.Register<INavigationServiceOBDELIA>(() => nav);

            //Register the BT adapter here!
            SimpleIoc.Default.Register<IBluetoothLE>(() => CrossBluetoothLE.Current);
            // These registrations are factories, so nothing is read at this point.
            // CrossBluetoothLE.Current and its Adapter are obtained only when IAdapter is first
            // resolved, and that resolve goes through ServiceLocator.Current, so it needs the
            // IBluetoothLE registration above.
            SimpleIoc.Default.Register<IAdapter>(() => ServiceLocator.Current.GetInstance<IBluetoothLE>().Adapter);

            //Register the Dialog service
            SimpleIoc.Default.Register<IUserDialogs>(() => UserDialogs.Instance);

            // LandingPage is the root of the navigation stack. The bar colours set here apply to
            // every page pushed onto this navigation page.
            NavigationPageOBDELIA contentPage = new NavigationPageOBDELIA(new LandingPage())
            {
                BarBackgroundColor = Color.Gray,
                BarTextColor = Color.White
            };

            // The navigation service is given the root page before it is shown, so later nav calls
            // push onto this same stack.
            nav.Initialize(contentPage);

            MainPage = contentPage;

            // Runs last, once the settings helper exists. It also applies the stored screen-sleep
            // setting right away.
            LoadSettingDataAndUpdate();
        }

        /// <summary>
        /// Every helper except RefrigerantsDB shares the one DorviRenDatabase instance. Calling
        /// this again replaces the helpers but not the databases.
        /// </summary>
        public static void InitialiseTableDBs()
        {
            // Each helper wraps the lazily created database. Calling this method again creates
            // fresh helpers but keeps the same database objects.
            SettingsDB = new SettingsDBHelper(Database);
            JobsDB = new JobsDBHelper(Database);
            ReadingsDB = new ReadingsDBHelper(Database);
            SubReadingsDB = new SubReadingsDBHelper(Database);
            GasSafetyRecordsDB = new GasSafetyRecordsDBHelper(Database);
            ApplianceInspectionsDB = new ApplianceInspectionsDBHelper(Database);
            RefrigerantsDB = new RefrigerantsDBHelper(refrigerantDatabase);
        }

        /// <summary>
        /// Loads the stored settings, fills unset values with defaults, then overwrites the feature
        /// flags. It recalculates units and applies the screen-sleep choice.
        /// </summary>
        public static void LoadSettingDataAndUpdate()
        {
            // Replaces the whole SettingsData object, so any reference to the old model held
            // elsewhere no longer matches App.SettingsData.
            SettingsData = SettingsDB.LoadSettings();

            // Defaults are filled before the flags below are written. This way the forced true
            // values win over both stored and default values.
            SettingsData.UpdateDefaultsIfNotSet();

            //Update the AppSettings that can change between releases.
            SettingsData.bJobsEnabled = true;
            // These flags are set to true on every load whatever was stored, so turning one off in
            // saved settings has no effect after the next launch.
            SettingsData.bCustomerPortalEnabled = true;
            SettingsData.bBoilerManualsEnabled = true;
            SettingsData.bUserGuidesEnabled = true;

            SettingsData.bRefrigerationEnabled = true;
            SettingsData.bCoolAndHeatEnabled = true;
            SettingsData.bAmbientAirEnabled = true;
            SettingsData.bMultiRoomEnabled = true;
            SettingsData.bPipeSizingEnabled = true;
            SettingsData.bEnergyEnabled = true;
            SettingsData.bGasRateEnabled = true;

            // Called after all values are final, so unit-dependent state comes from the completed
            // settings.
            SettingsData.UpdateAllUnits();

            //Set device sleep mode
            DeviceSleepMode(SettingsData.iDeviceSleepMode);
        }


        #region Lifecycle

        /// <summary>
        /// Marks that the platform has started the app. Nothing else in this class reads the flag.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
            bStartup = true;
        }

        /// <summary>
        /// Saves settings on every trip to the background. The callback assigns whatever model the
        /// save hands back to SettingsData, so later code sees the saved copy.
        /// </summary>
        protected override void OnSleep()
        {
            // Handle when your app sleeps

            //Hold onto the settings when we sleep...
            SettingsDB.SaveUpdateItem(SettingsData, updatedValues => SettingsData = updatedValues);

            // The screen may sleep while the app is in the background; OnResume applies the
            // stored setting in SettingsData again.
            DeviceSleepMode(ENABLEDISABLE2.ENABLED);
        }

        /// <summary>
        /// Re-applies the user's stored choice, undoing the screen-sleep override made in OnSleep.
        /// </summary>
        protected override void OnResume()
        {
            DeviceSleepMode(SettingsData.iDeviceSleepMode);
        }
        #endregion
        #region Screen Size
        /// <summary>
        /// Returns the screen width in density-independent pixels divided by a 343 reference width.
        /// For example, a 411-wide screen gives about 1.198. Both branches use 343, so phones and
        /// tablets are treated the same.
        /// </summary>
        public static double GetFontRatio()
        {
            double width = 0;
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                width = 343;
            }
            else//Tablet Posible Tablets could be large enough to need different size.
            {
                width = 343;
            }

            // Resolves the platform ISystemHelper through DependencyService on each call. If no
            // platform registers it, Get returns null and this line throws.
            return DependencyService.Get<ISystemHelper>().GetScreenWidthInDensityIndependentPixels() / width;
        }
        /// <summary>
        /// Multiplies a size by dFontRatio and truncates toward zero, with a floor of 1. With a
        /// ratio of 1.2, size 14 gives 16.8, truncated to 16. With a ratio of 0.05, size 10 gives
        /// 0.5, truncated to 0, then raised to 1.
        /// </summary>
        public static int ScaleSize(int iSize)
        {
            int scaled = (int)(dFontRatio * iSize);
            // The floor also catches zero and negative inputs, so the result is never below 1.
            if (scaled < 1) scaled = 1; //dont want size less than high so make 1.

            return scaled;
        }
        #endregion Screen Size
        #endregion

        #region Accessable Methods

        #region Device Sleep Mode
        /// <summary>
        /// Keeps the screen on when the setting's ToBool() is false and lets it sleep when it is
        /// true. The value is the reverse of the flag.
        /// </summary>
        public static void DeviceSleepMode(ENABLEDISABLE2 iDeviceSleepMode)
        {
            DeviceDisplay.KeepScreenOn = !iDeviceSleepMode.ToBool();
        }

        #endregion

        public static ViewModelLocator VMLocator
        {
            get
            {
                // Creates the locator on first use and returns the same instance afterwards.
                return _locator ?? (_locator = new ViewModelLocator());
            }
        }

        /// <summary>
        /// Shows an OK-style popup with the device details. The bVisible check means a call made
        /// while the alert is already showing does nothing, so popups never stack.
        /// </summary>
        public static void ShowDeviceInfo(string asSerialNumber, string asHardwareVersion, string asFirmwareVersion)
        {
            if (!(VMLocator.AlertPageVM.bVisible))
            {
                // The flag is set before the popup is pushed, so a second call arriving before the
                // push completes is also turned away.
                VMLocator.AlertPageVM.bVisible = true;

                AlertPage alertPage = new AlertPage();
                VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.OKMESSAGE;
                VMLocator.AlertPageVM.SetTitleText("Device Info");
                VMLocator.AlertPageVM.SetMessageText(GetDeviceInfoText(asSerialNumber, asHardwareVersion, asFirmwareVersion));
                // The alert view model is configured before the push, so the page shows these
                // values when it appears.
                VMLocator.AlertPageVM.SetDuration(0); //Never close
                VMLocator.AlertPageVM.SetBackgroundColor(Color.Green);
                VMLocator.AlertPageVM.SetTextColor(Color.White);

                //To stop crashes calling backthread
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The push goes through BeginInvokeOnMainThread and is not awaited by the
                    // caller, so this method returns before the popup is on screen.
                    await PopupNavigation.Instance.PushAsync(alertPage);
                });
            }
        }

        /// <summary>
        /// Builds the popup text from lines that each end in CRLF. An empty hardware or firmware
        /// string drops that line. For example, serial "A1" with an empty hardware value and
        /// firmware "2.0" gives Model Name, Serial Number, Firmware Version and App Version lines.
        /// </summary>
        public static string GetDeviceInfoText(string asSerialNumber, string asHardwareVersion, string asFirmwareVersion)
        {
            // The model name comes from the static SelectedDeviceType, not from a parameter, so it
            // reflects whichever device was last selected.
            string sDisplay = "Model Name: " + SelectedDeviceType.Description() + "\r\n";
            sDisplay += "Serial Number: " + asSerialNumber + "\r\n";

            // Only an exact empty string skips the line. A null value passes this check, and
            // concatenation then gives "Hardware Version: " with nothing after it.
            if (asHardwareVersion != "")
            {
                sDisplay += "Hardware Version: " + asHardwareVersion + "\r\n";
            }

            if (asFirmwareVersion != "")
            {
                sDisplay += "Firmware Version: " + asFirmwareVersion + "\r\n";
            }

            // The app version from Xamarin.Essentials is always the last line.
            sDisplay += "App Version: " + AppInfo.VersionString + "\r\n";

            return sDisplay;
        }

        /// <summary>
        /// Same flow and bVisible guard as ShowDeviceInfo, but the text comes from the DC711
        /// builder so the model variant can appear in it.
        /// </summary>
        public static void ShowDeviceInfoDC711(DC711MODEL dc711Model, string asSerialNumber, string asHardwareVersion, string asFirmwareVersion)
        {
            if (!(VMLocator.AlertPageVM.bVisible))
            {
                VMLocator.AlertPageVM.bVisible = true;

                AlertPage alertPage = new AlertPage();
                VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.OKMESSAGE;
                VMLocator.AlertPageVM.SetTitleText("Device Info");
                VMLocator.AlertPageVM.SetMessageText(GetDeviceInfoTextDC711(dc711Model, asSerialNumber, asHardwareVersion, asFirmwareVersion));
                VMLocator.AlertPageVM.SetDuration(0); //Never close
                VMLocator.AlertPageVM.SetBackgroundColor(Color.Green);
                VMLocator.AlertPageVM.SetTextColor(Color.White);

                //To stop crashes calling backthread
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(alertPage);
                });
            }
        }

        /// <summary>
        /// Same layout as GetDeviceInfoText, except that a DC711 variant description is added to
        /// the model name line before its line break.
        /// </summary>
        public static string GetDeviceInfoTextDC711(DC711MODEL dc711Model, string asSerialNumber, string asHardwareVersion, string asFirmwareVersion)
        {
            string sDisplay = "Model Name: " + SelectedDeviceType.Description();

            //Append model type when not default
            switch (dc711Model)
            {
                // None and Default both leave the model name alone. Any other enum value is shown
                // in brackets.
                case DC711MODEL.None:
                case DC711MODEL.Default:
                    break;
                default:
                    // The bracketed variant follows the name with no space between them.
                    sDisplay += "(" + dc711Model.Description() + ")";
                    break;
            }

            // The line break is added only after the optional suffix, so the name and variant stay
            // on one line.
            sDisplay += "\r\n";

            sDisplay += "Serial Number: " + asSerialNumber + "\r\n";

            // Same rule as in GetDeviceInfoText: only an exact empty string drops the line.
            if (asHardwareVersion != "")
            {
                sDisplay += "Hardware Version: " + asHardwareVersion + "\r\n";
            }

            if (asFirmwareVersion != "")
            {
                sDisplay += "Firmware Version: " + asFirmwareVersion + "\r\n";
            }

            sDisplay += "App Version: " + AppInfo.VersionString + "\r\n";

            return sDisplay;
        }

        public static string sWhatsNewInThisVersionTitle
        {
            get
            {
                // Built on each read, so it always matches the running build's version string.
                return "What's New in Version: " + AppInfo.VersionString;
            }
        }

        /// <summary>
        /// Picks the release notes by exact string equality on AppInfo.VersionString. "4.14.3" and
        /// "4.14" are separate entries, and any version not listed returns an empty string.
        /// </summary>
        public static string GetWhatsNewInThisVersion()
        {
            string sDisplay = "";

            // The newest versions are checked first. Order does not change the result, because
            // each test is an exact match.
            if (AppInfo.VersionString == "5.08")
            {
                sDisplay = "-Update: Gas Rate calculator information text has been updated.";
            }
            else if (AppInfo.VersionString == "5.07")
            {
                // Multi-line entries join items with CRLF. The last item usually has no trailing
                // break, but the 5.02, 5.01 and 3.7 entries do end with one.
                sDisplay = "-NEW Feature: 'Multi Room' added.\r\n";
                sDisplay += "-NEW Setting: to display FGA O2 & CO2 in 1 or 2 DPs added.\r\n";
                sDisplay += "-Update: Gas Rate calculator has been updated.";
            }
            else if (AppInfo.VersionString == "5.06")
            {
                sDisplay = "-NEW Feature: 'Multi Room' added.";
            }
            else if (AppInfo.VersionString == "5.05")
            {
                sDisplay = "-Update: Detection of DC711 High CO & NO models added.";
            }
            else if (AppInfo.VersionString == "5.04")
            {
                sDisplay = "-Fix: Connection issue when adding a Manometer in the DC710/DC711 screen has been resolved.";
            }
            else if (AppInfo.VersionString == "5.03")
            {
                sDisplay = "-Update: OBDELIA285 screens & reports have been updated.\r\n";
                sDisplay += "-Fix: DC711 Temperature & Pressure units issue has been resolved.";
            }
            else if (AppInfo.VersionString == "5.02")
            {
                sDisplay = "-Fixed: minor FGA layout issue.\r\n";
                sDisplay += "-Fixed: minor FGA report issue.\r\n";
            }
            else if (AppInfo.VersionString == "5.01")
            {
                sDisplay = "-NEW Feature: DC711 (FGA) & OBDELIA285 (Clamp Meter) added.\r\n";
                sDisplay += "-NEW Feature: Second Manometer option added to DC710/DC711 FGA screen.\r\n";
                sDisplay += "-Update: New FGA Layout options have been added.\r\n";
                sDisplay += "-Update: ‘A741BT’ added as a BT printer option.\r\n";
            }
            else if (AppInfo.VersionString == "4.16")
            {
                sDisplay = "-Fix: Adding Company Logo is now working again.\r\n";
                sDisplay += "-Fix: Text issue with LGSR report has been resolved.\r\n";
                sDisplay += "-Fix: minor text format changes.";
            }
            else if (AppInfo.VersionString == "4.15")
            {
                sDisplay = "-NEW Feature: 'Ambient Air' added.\r\n";
                sDisplay += "-Update: 'Working Pressure' levels can now been switched between Standards 'BS6400' & 'IGEM 13'.\r\n";
                sDisplay += "-Update: User can now change the Title of the LGSR report.\r\n";
                sDisplay += "-Fix: an issue with some reports not saving has been resolved.";
            }
            else if (AppInfo.VersionString == "4.14.3")
            {
                sDisplay = "-Fix: Superheat & Subcooling are now displaying correctly in °F.";
            }
            else if (AppInfo.VersionString == "4.14.2")
            {
                sDisplay = "-Fix: minor changes/fixes";
            }
            else if (AppInfo.VersionString == "4.14")
            {
                sDisplay = "-Fix: Superheat & Subcooling are now displaying correctly.";
            }
            else if (AppInfo.VersionString == "4.13")
            {
                sDisplay = "-NEW Feature: 'Refrigeration' & 'Cool & Heat' are now available on each other's screens.\r\n";
                sDisplay += "-NEW Feature: 'Refrigeration' & 'Cool & Heat' will now Auto Connect & Auto Reconnect to the last used device.\r\n";
                sDisplay += "-Update: The Compatible Devices list is now accessed by the 'Compatible Devices' button.";
            }
            else if (AppInfo.VersionString == "4.12.2")
            {
                sDisplay = "-Fix: 605BT Readings are now displaying correctly";
            }
            else if (AppInfo.VersionString == "4.12")
            {
                sDisplay = "-Fix: LGSR - Actions notes now displays multiline";
            }
            else if (AppInfo.VersionString == "4.11.6")
            {
                sDisplay = "-Fix: share feature is now working on iPad's.";
            }
            else if (AppInfo.VersionString == "4.11.5")
            {
                sDisplay = "-Fix: issue with Add New Job from Existing has been fixed.";
            }
            else if (AppInfo.VersionString == "4.11.4")
            {
                sDisplay = "-Fix: Search issue in Jobs has been fixed.";
            }
            else if (AppInfo.VersionString == "4.11.3")
            {
                sDisplay = "-Fixes: Bluetooth Permissions issue has been fixed.";
            }
            else if (AppInfo.VersionString == "4.11.2")
            {
                sDisplay = "-NEW Feature: 'Search' has been added to Job and Reading lists.\r\n";
                sDisplay += "-NEW Feature: 'Share' button has been added to the readings view page.\r\n";
                sDisplay += "-NEW Feature: added 605BT\r\n";
                sDisplay += "-Updates: SP620/BT608 Left by Tightness Test now has 'Passed' or 'Failed' in the subject line of the email for single reports.\r\n";
                sDisplay += "-Updates: to DC710 Ambient CO test.\r\n";
                sDisplay += "-Updates: ‘A711BT’ added as a BT printer option.\r\n";
                sDisplay += "-Fixes: changed ‘High Pressure’ units text to ‘Refrigeration Pressure’.\r\n";
                sDisplay += "-Fixes: ‘inmg’ and ‘mmhg’ added to ‘Refrigeration Pressure Units’.\r\n";
                sDisplay += "-Fixes: customer portal button now goes to the correct region website.\r\n";
                sDisplay += "-Fixes: units settings page is now working correctly.";
            }
            else if (AppInfo.VersionString == "4.9.3")
            {
                sDisplay = "-Fixes: to Backup/Restore.\r\n";
                sDisplay += "-Fixes: minor text changes.";
            }
            else if (AppInfo.VersionString == "4.9")
            {
                sDisplay = "-Updates: 'Working Pressure' minimum check has been lowered to 18.5 mbar inline with OFGEM recommendations.\r\n";
                sDisplay += "-Fixes: User now has more freedom when creating Pipe Run combinations.\r\n";
                sDisplay += "-Fixes: All countdown timers have been updated to work in a better way (including Gas Rate Timers).";
            }
            else if (AppInfo.VersionString == "4.8.2")
            {
                sDisplay = "-Fixes: minor text changes.";
            }
            else if (AppInfo.VersionString == "4.8")
            {
                sDisplay = "-NEW Feature: Refrigeration - Superheat & Subcooling.\r\n";
                sDisplay += "-NEW Feature: Cool & Heat - Enthalpy.\r\n";
                sDisplay += "-NEW Feature: Pipe Sizing.\r\n";
                sDisplay += "-Updates: Wet Bulb and Dew Bulb values have been added to the SP597 screen.\r\n";
                sDisplay += "-Fixes: minor changes/fixes.";
            }
            else if (AppInfo.VersionString == "4.7.5")
            {
                sDisplay = "-Fixed: Issue with font not being found when creating PDFs has been fixed.";
            }
            else if (AppInfo.VersionString == "4.7.4")
            {
                sDisplay = "-Fixed: minor changes/fixes.";
            }
            else if (AppInfo.VersionString == "4.7.3")
            {
                sDisplay = "-Fixed: First download of the logged data is now working correctly.";
            }
            else if (AppInfo.VersionString == "4.7.2")
            {
                sDisplay = "-Fixed: Manometer is now connecting ok via the DC710 screen.";
            }
            else if (AppInfo.VersionString == "4.7")
            {
                sDisplay = "-NEW Feature: added SP323 (Temperature Clamp)\r\n";
                sDisplay += "-NEW Feature: added SP670 (High Pressure)\r\n";
                sDisplay += "-NEW Feature: added SP597 (Temperature & Humidity)\r\n";
                sDisplay += "-NEW Feature: added Remote Logging when available on a device\r\n";
                sDisplay += "-Updates: refreshed the Theme across the app\r\n";
                sDisplay += "-Fixes: other minor changes/fixes";
            }
            else if (AppInfo.VersionString == "4.6.4")
            {
                sDisplay = "-Fixed: The 'Fuel Type' list is now displaying correctly";

            }
            else if (AppInfo.VersionString == "4.6.3")
            {
                sDisplay = "-Fixed: Gas Rate results are now displaying correctly";

            }
            else if (AppInfo.VersionString == "4.6.2")
            {
                sDisplay = "-Fix: the correct Permissible Drop for the 'Let-By Test' is now being used. The user selectable Permissible Drop is ONLY used for the 'Tightness Test'";

            }
            else if (AppInfo.VersionString == "4.6")
            {
                sDisplay = "-New Feature: Let-by Tightness Test now has a choice for Permissible Drop when using Automatic Tests\r\n";
                sDisplay += "-Fixes: Some Reports causing app to crash when trying to email has been fixed. Report names now cannot contain certain characters\r\n";
                sDisplay += "-Fixes: Gas Rate results are now displaying correctly";

            }
            else if (AppInfo.VersionString == "4.5")
            {
                sDisplay = "-New Feature: Database Backup & Restore\r\n";
                sDisplay += "-New Feature: Change order of DC710 FGA screen (Settings->FGA Layout)\r\n";
                sDisplay += "-New Feature: Add Manometer reading to DC710 FGA screen\r\n";
                sDisplay += "-Fixes: Other minor fixes";
            }
            else if (AppInfo.VersionString == "4.4")
            {
                sDisplay = "-Fixes: Set Company Logo is now working again";
            }
            else if (AppInfo.VersionString == "4.3")
            {
                sDisplay = "-Updates: defaulting to light mode on both Android and iOS due to some issues with the Dark mode theme\r\n";
                sDisplay += "-Updates: to the way we use email\r\n";
                sDisplay += "-Fixed: Job Details 'Choose from device contacts' now brings in the Customer Name correctly\r\n";
                sDisplay += "-Fixes: Other minor fixes";

            }
            else if (AppInfo.VersionString == "4.2")
            {
                sDisplay = "-New Feature: Allow user to consolidate multiple single reading SP341 reports into one SP341 Multi Point Report (Enable from 'Settings->Other' screen)\r\n";
                sDisplay += "-New Feature: Disable the screen going into sleep mode while the app is running (Disable from 'Settings->Other' screen)\r\n";
                sDisplay += "-New Feature: 'Choose from Device Contacts' added to screens that include address input\r\n";
                sDisplay += "-Updates: Icons to data entry fields Person, location, phone & email updated\r\n";
                sDisplay += "-Updates: 'Select All' and 'Unselect All' buttons added to select reports\r\n";
                sDisplay += "-Updates: 'OFTEC Reg No' added to Engineer details & reports (UK ONLY)\r\n";
                sDisplay += "-Fixes: Auto 'Select All' reports now working\r\n";
                sDisplay += "-Fixes: Other minor fixes";
            }
            else if (AppInfo.VersionString == "4.0")
            {
                sDisplay = "-NEW Feature: added Company Code input\r\n";
                sDisplay += "-Update: SP700 (CO smart probe) report is now displaying correctly";
            }
            else if (AppInfo.VersionString == "3.9")
            {
                sDisplay = "-Additions: Ambient CO2(SP1000) coloured warning(2400PPM) and alert(5000PPM) levels have been added(UK ONLY)\r\n";
                sDisplay += "-Update: User can now edit the Job ID\r\n";
                sDisplay += "-Update: UI tweaks to Company and Job details screens\r\n";
                sDisplay += "-Fix: Some report text and colour fixes\r\n";
                sDisplay += "-Fix: Some tweaks to the Gas Safety Record";
            }
            else if (AppInfo.VersionString == "3.8")
            {
                sDisplay = "-NEW Feature: added SP555 (Vane Airflow)\r\n";
                sDisplay += "-NEW Feature: added SP700 (CO smart probe)\r\n";
                sDisplay += "-NEW Feature: ‘Gas Safety Record’ has been added\r\n";
                sDisplay += "-NEW Feature: 'Theme Colour’ has been added\r\n";
                sDisplay += "-Update: Splash screen has been updated\r\n";
                sDisplay += "-Update: All images have been updated to look better on different DPI screens\r\n";
                sDisplay += "-Update: Settings screen has been completely updated\r\n";
                sDisplay += "-Update: Scan screen now shows available devices by image as well as name\r\n";
                sDisplay += "-Update: All text input boxes have been updated\r\n";
                sDisplay += "-Fix: DC710 Initialising and Purge Error messages have been updated to work better\r\n";
                sDisplay += "-Fix: other minor changes / fixes";
            }
            else if (AppInfo.VersionString == "3.7")
            {
                sDisplay = "-NEW Feature: from the settings screen you can now select to save reports as PDF, CSV or Both PDF & CSV\r\n";
                sDisplay += "-NEW Feature: Device Info button added to device screens\r\n";
                sDisplay += "-Update: SP565 updated to include 3 tabs-'Volume Flow Single', 'Volume Flow Multi Average' & 'Volume Flow Timed Average'\r\n";
                sDisplay += "-Update: Some enchantments to the report layouts\r\n";
                sDisplay += "-Fix: Location Services status now being detected correctly\r\n";
                sDisplay += "-Fix: DC710 Efficiency now displaying correctly\r\n";
                sDisplay += "-Fix: Scrolling now working correctly in the View Report Screen\r\n";
                sDisplay += "-Fix: other minor changes/fixes\r\n";
            }

            // Empty when the running version has no entry, so callers should be ready for blank
            // text.
            return sDisplay;
        }

        /// <summary>
        /// Returns a fixed device list, one "model - description" entry per CRLF-terminated line,
        /// including a final break after the last entry.
        /// </summary>
        public static string GetListOfCompatibleDevices()
        {
            // Starts empty and is built up by concatenation, so the order written here is the
            // order shown.
            string sBTDeviceCompatibilityList = "";

            sBTDeviceCompatibilityList += "DC710 & DC711 - Flue Gas Analyser\r\n";
            sBTDeviceCompatibilityList += "SP620 - Dual Input Digital Manometer\r\n";
            sBTDeviceCompatibilityList += "608BT - Single Input Digital Manometer\r\n";
            sBTDeviceCompatibilityList += "605BT - Digital Vacuum Gauge\r\n";
            sBTDeviceCompatibilityList += "SP1000 - CO2 Ambient Air Monitor\r\n";
            sBTDeviceCompatibilityList += "SP323 - Pipe Clamp Temperature\r\n";
            sBTDeviceCompatibilityList += "SP341 - Temperature Thermometer\r\n";
            sBTDeviceCompatibilityList += "SP565 - Hot Wire Anemometer\r\n";
            sBTDeviceCompatibilityList += "SP555 - Vane Anemometer\r\n";
            sBTDeviceCompatibilityList += "SP700 - CO Ambient Air Monitor\r\n";
            sBTDeviceCompatibilityList += "SP670- High Pressure Meter\r\n";
            sBTDeviceCompatibilityList += "SP597 - Thermo Hygrometer\r\n";
            // The two clamp-meter models are listed as separate entries even though their
            // description is the same.
            sBTDeviceCompatibilityList += "OBDELIA285 - Clamp On Meter\r\n";
            sBTDeviceCompatibilityList += "OBDELIA287 - Clamp On Meter\r\n";

            // The list does not depend on region, settings or the selected device.
            return sBTDeviceCompatibilityList;
        }

        #endregion

        #region PDFSharp Font Resolver Setup

        /// <summary>
        /// Registers four Roboto faces under the single family name "Roboto" so PDFsharp can choose
        /// regular, italic, bold or bold-italic by style. The resolver is assigned globally before
        /// the fonts are added, and all of it must finish before any PDF text is measured or drawn.
        /// </summary>
        public void AddCustomFontToPDFSharp()
        {
            // Get support for PDFSharp fonts
            var fontResolver = EZFontResolver.Get;

            //Seems that this stops the errors being seen.
            GlobalFontSettings.FontResolver = fontResolver;

            //Add all font styles
            fontResolver.AddFont("Roboto", XFontStyle.Regular, GetFontResourceBytes(typeof(App).Assembly, "DorviRen.Resources.Fonts.Roboto-Regular.ttf"), false, false);
            // Resource names follow the embedded-resource naming of assembly namespace plus folder
            // path plus file name. Moving or renaming a font file changes the name, and this call
            // then throws.
            fontResolver.AddFont("Roboto", XFontStyle.Italic, GetFontResourceBytes(typeof(App).Assembly, "DorviRen.Resources.Fonts.Roboto-Italic.ttf"), false, false);
            // Each style needs its own font file. Without the Bold entry, PDFsharp would have no
            // bold face registered under Roboto.
            fontResolver.AddFont("Roboto", XFontStyle.Bold, GetFontResourceBytes(typeof(App).Assembly, "DorviRen.Resources.Fonts.Roboto-Bold.ttf"), false, false);
            fontResolver.AddFont("Roboto", XFontStyle.BoldItalic, GetFontResourceBytes(typeof(App).Assembly, "DorviRen.Resources.Fonts.Roboto-BoldItalic.ttf"), false, false);
        }

        /// <summary>
        /// Reads an embedded resource from the given assembly fully into memory and returns its
        /// bytes.
        /// </summary>
        private static byte[] GetFontResourceBytes(Assembly assembly, string fontResourceName)
        {
            // Returns null, rather than throwing, when no resource has that exact name. The check
            // below turns that into an exception that names the missing font.
            var fontStream = assembly.GetManifestResourceStream(fontResourceName);

            if (fontStream == null)
            {
                // Thrown from inside the App constructor, so a missing font stops startup instead
                // of failing later during PDF creation.
                throw new Exception(string.Format("Unable to find font '{0}' in embedded resources.", fontResourceName));
            }

            // Copy font from resource stream to byte array
            var fontBytes = new byte[fontStream.Length];
            // The buffer is sized from the stream's Length, so the stream must be seekable. The
            // cast to int limits the size to int.MaxValue bytes.
            fontStream.Read(fontBytes, 0, (int)fontStream.Length);
            // Closes the resource stream once its bytes have been copied into the array.
            fontStream.Close();
            // The caller owns the returned array, and PDFsharp keeps it through AddFont.
            return fontBytes;
        }
        #endregion

    }
}
