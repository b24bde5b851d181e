/*
 * Drives the app through its own pages on a simulated phone to check first-start region defaults,
 * the landing and About pages, demo and sleep modes, the settings pages, and the company and
 * engineer details. Each test starts the app in a region through StartInRegion. It then taps,
 * types and picks either with text commands sent by TestPhone.Run or by raising events on the
 * Xamarin.Forms elements found on Screen. Results are checked in what the phone printed, in the
 * shown pages and popups, or in the settings row read back from the settings table. Restart closes
 * the app and creates a new one on the same storage, so a value checked after it must have been
 * saved, not just held in memory.
 */
using System;
using System.IO;
using System.Linq;
using DorviRen.Models;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using PhoneHost;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using static DorviRen.Tests.AppStartTests;

namespace DorviRen.Tests
{
    /// <summary>
    /// First start, landing page, settings, company and engineer details, each through the app's own pages.
    /// </summary>
    public class SettingsTests
    {
        #region Helpers
        /// <summary>
        /// The settings row as stored in the settings table.
        /// </summary>
        private static SettingsModel Stored()
        {
            // Called anew for each check rather than kept, so it reflects the table after the
            // steps that came before.
            return App.SettingsDB.LoadSettings();
        }

        /// <summary>
        /// The app is closed and started again on the same phone storage; answers how many dialogs had been shown.
        /// </summary>
        private static int Restart()
        {
            // The app is put to sleep before the phone is reset, as a phone would do before
            // closing it.
            Phone.Sleep();
            Phone.Reset();
            // The count is taken after the reset but before the new app starts, so it marks where
            // the restarted app's dialogs begin; callers hand it to AnswerDetailsPrompt.
            int iShown = Acr.UserDialogs.UserDialogs.ShownDialogs.Count;
            Phone.CreateApp();
            return iShown;
        }

        /// <summary>
        /// Types into the iEntry-th entry on the screen (the details pages label their entries beside them).
        /// </summary>
        private static void TypeInto(int iEntry, string sText)
        {
            // Entries are counted in screen order and other items are skipped, so on the company
            // page index 3 is the fourth entry whatever labels lie between. ElementAt throws when
            // the screen has fewer entries. SendCompleted follows the new text so that handlers on
            // the Completed event run as they would after the keyboard's return key.
            Entry entry = Screen.Items().Select(item => item.element).OfType<Entry>().ElementAt(iEntry);
            entry.Text = sText;
            entry.SendCompleted();
        }

        private static string[] EntryTexts()
        {
            // Gives the texts of all entries in the same order TypeInto counts them, so an index
            // typed into is the index read back here; a blank entry may come back as null.
            return Screen.Items().Select(item => item.element).OfType<Entry>().Select(entry => entry.Text).ToArray();
        }

        private static Button ButtonNamed(string sText)
        {
            // Single fails the test when no button, or more than one, carries the text. Carriage
            // returns are dropped and line feeds read as spaces, so a button whose text breaks
            // over two lines matches its one-line name. A null text is taken as empty.
            return Screen.Items().Select(item => item.element).OfType<Button>().Single(b => (b.Text ?? "").Replace("\r", "").Replace("\n", " ") == sText);
        }

        /// <summary>
        /// Taps a button by its text (line breaks read as spaces), and answers what the phone printed meanwhile.
        /// </summary>
        private static string TapButton(string sText)
        {
            // The settle wait after the click lets the app's handlers run; what they print, such
            // as a Missing Fields dialog, is handed back to the caller.
            ButtonNamed(sText).SendClicked();
            return TestPhone.Run("wait " + Commands.iSettleMs);
        }

        /// <summary>
        /// Settings, then one of its tiles.
        /// </summary>
        private static void OpenSettings(string sTileImage)
        {
            // The tile image can only be found and tapped once the settings page is shown.
            TapImage("gear.png");
            WaitForPage<SettingsPage>();
            TapImage(sTileImage);
        }

        private static void OpenCompanyDetails()
        {
            // The company page sits one level below the job management tile, so each page is
            // awaited before the next tap.
            OpenSettings("jobmanagement.png");
            WaitForPage<SettingsJobManagementContentPage>();
            TapImage("company.png");
            WaitForPage<CompanyDetailsPage>();
        }

        /// <summary>
        /// Nine values in the company page's entry order. Indexes 2 and 4 stay blank, which the
        /// page must accept, since Save is enabled after this fill. Index 3 is the town, 5 the
        /// postcode, 7 the number and 8 the email, as later checks read them.
        /// </summary>
        private static readonly string[] asCompany = { "Boilers Ltd", "1 High Street", "", "Leeds", "", "LS1 1AA", "UK", "0113 000000", "office@boilers.example" };

        private static void FillCompany()
        {
            // Each value goes through TypeInto, so every entry gets its Completed event as if
            // filled in by hand.
            for (int i = 0; i < asCompany.Length; i++)
            {
                TypeInto(i, asCompany[i]);
            }
        }
        #endregion

        [Theory]
        [InlineData("ukeurope.png", LOCATION.UNITEDKINGDOM, TEMPERATUREUNITS.DegC, PRESSUREUNITS.MBAR, LENGTHUNITS.CM, VIBRATION_VELOCITYUNITS.MMS)]
        [InlineData("usa.png", LOCATION.NORTHAMERICA, TEMPERATUREUNITS.DegF, PRESSUREUNITS.INH2O, LENGTHUNITS.INCH, VIBRATION_VELOCITYUNITS.INCHS)]
        [InlineData("canada.png", LOCATION.CANADA, TEMPERATUREUNITS.DegF, PRESSUREUNITS.INH2O, LENGTHUNITS.INCH, VIBRATION_VELOCITYUNITS.MMS)]
        [InlineData("restoftheworld.png", LOCATION.RESTOFTHEWORLD, TEMPERATUREUNITS.DegC, PRESSUREUNITS.MBAR, LENGTHUNITS.CM, VIBRATION_VELOCITYUNITS.MMS)]
        public void RegionChosenOnFirstLaunchSetsItsDefaultUnits(string sRegion, LOCATION enumLocation, TEMPERATUREUNITS enumTemperature,
            PRESSUREUNITS enumPressure, LENGTHUNITS enumLength, VIBRATION_VELOCITYUNITS enumVibration)
        {
            // All five values are compared as one tuple, so a failure shows them side by side.
            StartInRegion(sRegion);
            SettingsModel settings = Stored();
            Assert.Equal((enumLocation, enumTemperature, enumPressure, enumLength, enumVibration),
                (settings.iLocation, settings.iTemperatureUnits, settings.iPressureUnits, settings.iLengthUnits, settings.iVibrationVelocityUnits));
        }

        [Fact]
        public void NextStartAsksForTheCompanyAndEngineerDetails()
        {
            StartInRegion("ukeurope.png");
            // The restart brings up the details prompt; answering Yes must open the company page,
            // and back from there must return to the landing page.
            AnswerDetailsPrompt(Restart(), "Yes");
            WaitForPage<CompanyDetailsPage>();
            TestPhone.Run("back");
            WaitForPage<LandingPage>();
        }

        [Theory]
        [InlineData("ukeurope.png", "https://www.vendor-europe.example/")]
        [InlineData("usa.png", "https://www.vendor-northamerica.example/")]
        [InlineData("canada.png", "https://www.vendor-canada.example/")]
        [InlineData("restoftheworld.png", "https://www.vendor-europe.example/")]
        public void LandingPageLinksGoToTheRegionsSite(string sRegion, string sSite)
        {
            // Three link images are tapped in turn, and each opens its address in the browser.
            StartInRegion(sRegion);
            TapImage("website.png");
            TapImage("customerportal.png");
            TapImage("userguides.png");
            // TakeLast(3) ignores any address opened before, and the order matches the three taps;
            // the rest-of-world case expects the same site as the UK case.
            Assert.Equal(new[] { sSite, sSite + "customer-portal/", sSite + "smart-devices/smart-device-user-guides/" },
                Xamarin.Essentials.Browser.OpenedUris.TakeLast(3).Select(uri => uri.ToString()));
        }

        [Fact]
        public void AboutWritesToSupportAndShowsWhatsNew()
        {
            // The version is a static value, so the finally block clears it again to keep it out
            // of later tests, which run one at a time.
            Xamarin.Essentials.AppInfo.VersionString = "5.07";
            try
            {
                StartInRegion("canada.png");
                TapImage("icon.png");
                WaitForPage<AboutPage>();
                Assert.Contains("Label -: Version: 5.07", TestPhone.Run("show"));
                TestPhone.Run("tap info@vendor-ca.example");
                // The support address is tapped as text; the mail composer writes a message.txt
                // whose recipient line is checked.
                Assert.Contains("To: info@vendor-ca.example", File.ReadAllText(Path.Combine(Xamarin.Essentials.Email.LastMessageDirectory, "message.txt")));

                // A long press offers the log and opens nothing else.
                File.WriteAllText(Path.Combine(Phone.sDataFolder, "home", "Documents", "DorviRen.log"), "log line");
                // The log file is written to the phone's Documents folder first so the 1500 ms
                // long press has a log to offer.
                Assert.Contains("[confirm] View DorviRen.log file?", TestPhone.Run("hold What's New 1500"));
                TestPhone.Run("answer No");
                // Answering No must leave no popup open.
                Assert.Empty(PopupNavigation.Instance.PopupStack);

                // A plain tap then opens What's New as the only popup, headed with the version set
                // above.
                TestPhone.Run("tap What's New");
                WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1, "What's New");
                string sScreen = TestPhone.Run("show");
                Assert.Contains("What's New in Version: 5.07", sScreen);
                Assert.Contains("-NEW Setting: to display FGA O2 & CO2 in 1 or 2 DPs added.", sScreen);
            }
            finally
            {
                Xamarin.Essentials.AppInfo.VersionString = null;
            }
        }

        [Fact]
        public void LongPressOnAboutTogglesDemoModeWhichANewStartKeeps()
        {
            StartInRegion("ukeurope.png");
            // Two passes: the first enables demo mode, the second disables it, and each result
            // must survive a restart.
            foreach (string sQuestion in new[] { "Enable Demo Mode?", "Disable Demo Mode?" })
            {
                TestPhone.Run("hold icon.png 1500");
                // The question dialog is awaited by its title before anything is answered.
                WaitFor(() => Acr.UserDialogs.UserDialogs.OpenDialogs.Any(d => d.Title == sQuestion), sQuestion);
                // Only the question: the About page stays shut.
                Assert.IsType<LandingPage>(TopPage());
                TestPhone.Run("answer Yes");
                // The expected state follows from the question: true after Enable, false after
                // Disable.
                bool bDemo = sQuestion.StartsWith("Enable");
                WaitFor(() => App.VMLocator.LandingPageVM.SettingsData.bDemoModeEnabled == bDemo, "demo mode " + bDemo);
                // The restarted app asks for details again; No leads to the landing page, where
                // the reloaded settings are checked.
                AnswerDetailsPrompt(Restart(), "No");
                WaitForPage<LandingPage>();
                Assert.Equal(bDemo, App.VMLocator.LandingPageVM.SettingsData.bDemoModeEnabled);
            }
        }

        [Fact]
        public void ScanPageListsTheCompatibleDevices()
        {
            StartInRegion("ukeurope.png");
            // The scan button is matched by the start of its text, so only the leading words need
            // agree.
            Screen.Items().Select(item => item.element).OfType<Button>().Single(b => b.Text.StartsWith("Tap to start Scanning")).SendClicked();
            WaitForPage<ScanPage>();
            TestPhone.Run("tap Compatible Devices");
            // The list is a popup; once it is the only one on the stack, the printed screen is
            // searched for the heading and two entries.
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1, "compatible devices");
            string sScreen = TestPhone.Run("show");
            Assert.Contains("Compatible Devices", sScreen);
            Assert.Contains("DC710 & DC711 - Flue Gas Analyser", sScreen);
            Assert.Contains("OBDELIA287 - Clamp On Meter", sScreen);
        }

        [Fact]
        public void DeviceInfoShowsWhatTheDeviceTellsAboutItself()
        {
            StartInRegion("ukeurope.png");
            // The device is added to the simulated radio before scanning so it is listed. The
            // three texts on guidInfo's characteristics are what Device Info must show, and a
            // units text is pushed on the service ManometerTests uses.
            Guid guidInfo = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
            Plugin.BLE.SimulatedDevice device = Plugin.BLE.SimulatedRadio.AddDevice("SP620-40123", Guid.NewGuid());
            device.PushText(guidInfo, new Guid("00002a25-0000-1000-8000-00805f9b34fb"), "SN40123");
            device.PushText(guidInfo, new Guid("00002a27-0000-1000-8000-00805f9b34fb"), "HW2");
            device.PushText(guidInfo, new Guid("00002a26-0000-1000-8000-00805f9b34fb"), "FW1.7");
            device.PushText(ManometerTests.guidSP620Service, ManometerTests.guidSP620Units, "mBar");
            Screen.Items().Select(item => item.element).OfType<Button>().Single(b => b.Text.StartsWith("Tap to start Scanning")).SendClicked();
            // ListName[0] is the row of the first listed device.
            WaitFor(() => Screen.Items().Any(item => item.sName == "ListName[0]"), "SP620 listed");
            TestPhone.Run("tap ListName[0]");
            // actionSend pushes one reading; RunWhileSending gets it so readings keep coming from
            // the device while the condition is awaited.
            Action actionSend = () => device.PushText(ManometerTests.guidSP620Service, ManometerTests.guidSP620Reading, "1.50");
            Assert.True(ManometerTests.RunWhileSending(() => Screen.Items().Any(item => item.sText == "1.50"), actionSend));

            ((IMenuItemController)Screen.Items().Single(item => item.sKind == "Toolbar").element).Activate();
            // After the single toolbar item is activated, the Device Info popup is awaited while
            // readings still flow.
            Assert.True(ManometerTests.RunWhileSending(() => PopupNavigation.Instance.PopupStack.Count == 1, actionSend));
            string sScreen = TestPhone.Run("show");
            Assert.Contains("Device Info", sScreen);
            // No model text is pushed, yet the model name line is expected along with the three
            // pushed values.
            foreach (string sLine in new[] { "Model Name: SP620", "Serial Number: SN40123", "Hardware Version: HW2", "Firmware Version: FW1.7" })
            {
                Assert.Contains(sLine, sScreen);
            }
        }

        [Fact]
        public void SleepModeFromSettingsOtherKeepsTheScreenAwake()
        {
            StartInRegion("ukeurope.png");
            // The screen is kept on straight after start, before any setting is touched.
            Assert.True(Xamarin.Essentials.DeviceDisplay.KeepScreenOn);
            OpenSettings("other.png");
            WaitForPage<SettingsOtherContentPage>();
            // Picking Enabled lets the screen sleep; picking Disabled keeps it on again and prints
            // that.
            TestPhone.Run("pick pickerSleepMode Enabled");
            Assert.False(Xamarin.Essentials.DeviceDisplay.KeepScreenOn);
            Assert.Contains("screen kept on: True", TestPhone.Run("pick pickerSleepMode Disabled"));
            Assert.True(Xamarin.Essentials.DeviceDisplay.KeepScreenOn);
            // In the background the screen may always sleep; back in the foreground the setting applies again.
            TestPhone.Run("back");
            TestPhone.Run("back");
            WaitForPage<LandingPage>();
            // Back on the landing page sends the app to the background, which prints that the
            // screen is no longer kept on.
            Assert.Contains("screen kept on: False", TestPhone.Run("back"));
            Assert.False(Xamarin.Essentials.DeviceDisplay.KeepScreenOn);
            Assert.Contains("screen kept on: True", TestPhone.Run("resume"));
            Assert.True(Xamarin.Essentials.DeviceDisplay.KeepScreenOn);
            // A second resume while already in the foreground only prints that the app is not in
            // the background.
            Assert.Equal("resume: the app is not in the background", TestPhone.Run("resume").Trim());
            // With sleep mode enabled the screen stays free to sleep after the resume.
            OpenSettings("other.png");
            WaitForPage<SettingsOtherContentPage>();
            // Sleep mode is set to Enabled this time, so the screen is released straight away.
            Assert.Contains("screen kept on: False", TestPhone.Run("pick pickerSleepMode Enabled"));
            TestPhone.Run("back");
            TestPhone.Run("back");
            WaitForPage<LandingPage>();
            TestPhone.Run("back");
            // With Enabled saved, resuming prints nothing about the screen, and the screen stays
            // free to sleep.
            Assert.DoesNotContain("screen kept on", TestPhone.Run("resume"));
            Assert.False(Xamarin.Essentials.DeviceDisplay.KeepScreenOn);
        }

        [Fact]
        public void SettingsAreSavedAndStillThereAfterARestart()
        {
            StartInRegion("ukeurope.png");
            OpenSettings("units.png");
            WaitForPage<SettingsUnitsContentPage>();
            TestPhone.Run("pick pickerTemperatureUnits °F");
            TestPhone.Run("pick pickerPressureUnits kPa");
            TestPhone.Run("back");
            TapImage("alertlevels.png");
            WaitForPage<SettingsAlertLevelsContentPage>();
            // The type command takes the value an entry shows and the new one: 2000 becomes 2500
            // and 20 becomes 30, as asserted after the restart.
            TestPhone.Run("type 2000 2500");
            TestPhone.Run("type 20 30");
            TestPhone.Run("back");
            TapImage("timer.png");
            WaitForPage<SettingsTimersContentPage>();
            // The timer entry's 120 becomes 300, checked as iLBTTightnessManualTimerSecs.
            TestPhone.Run("type 120 300");
            TestPhone.Run("back");
            TapImage("other.png");
            WaitForPage<SettingsOtherContentPage>();
            TestPhone.Run("pick pickerReportSaveAsType PDF Only");
            TestPhone.Run("pick pickerInitialStartScreen Scan");
            TestPhone.Run("back");
            TapImage("dragimage.png");
            WaitForPage<SettingsLayoutsContentPage>();
            TestPhone.Run("pick pickerFGALayoutFontSize Large");
            // Dragging the CO row onto Pressure reorders the FGA rows; after the restart CO is row
            // 0, Pressure 1, Pressure2 2 and CO2 3.
            TestPhone.Run("drag \"Carbon Monoxide (CO)\" Pressure");
            TestPhone.Run("back");
            WaitForPage<SettingsPage>();
            // Settings' own back saves the FGA order again, from the view model the pages share.
            TestPhone.Run("back");
            WaitForPage<LandingPage>();

            // Everything below is read only after the restart, so each asserted value had to reach
            // the settings table.
            Restart();
            SettingsModel settings = Stored();
            Assert.Equal((TEMPERATUREUNITS.DegF, PRESSUREUNITS.KPA), (settings.iTemperatureUnits, settings.iPressureUnits));
            Assert.Equal((2500, 30), (settings.iHighCOAlertLevelPPM, settings.iAmbientCOAlertLevelPPM));
            Assert.Equal(300, settings.iLBTTightnessManualTimerSecs);
            Assert.Equal((REPORTSAVEASTYPE.PDF, INITIALSTARTPAGE.SCAN), (settings.enumReportSaveAsType, settings.iInitialStartPage));
            Assert.Equal(FGALAYOUTFONTSIZE.LARGE, settings.enumFGALayoutFontSize);
            Assert.Equal((0, 1, 2, 3), (settings.iFGALayoutRowCO, settings.iFGALayoutRowPressure, settings.iFGALayoutRowPressure2, settings.iFGALayoutRowCO2));

            // The restarted app opens on the scan page, as set.
            WaitForPage<ScanPage>();
            // Back from the scan page leaves the gear reachable; the units picker must show kPa,
            // now taken from the saved settings.
            TestPhone.Run("back");
            OpenSettings("units.png");
            WaitForPage<SettingsUnitsContentPage>();
            Assert.Contains("Picker pickerPressureUnits: kPa", TestPhone.Run("show"));
        }

        [Fact]
        public void ThemeColourChosenInSettingsOtherColoursTheAppAfterARestart()
        {
            StartInRegion("ukeurope.png");
            OpenSettings("other.png");
            WaitForPage<SettingsOtherContentPage>();
            // The swatch opens the hidden picker's list of colours; the colour is chosen there.
            Assert.Contains("[picker pickerColorPicker] Select Theme Colour: OBDELIAGreen, Renlemex Beck Blue", TestPhone.Run("tap #1"));
            // The picker is then set by command to the second colour it offered.
            TestPhone.Run("pick pickerColorPicker \"Renlemex Beck Blue\"");
            // Choosing the colour must raise no dialog.
            Assert.DoesNotContain("dialog:", TestPhone.Run("show"));
            TestPhone.Run("back");
            WaitForPage<SettingsPage>();

            Restart();
            // After the restart, the stored name and the new App's theme colour resource must both
            // match the chosen colour.
            Assert.Equal("Renlemex Beck Blue", Stored().sThemeColourName);
            Assert.Equal(Color.FromHex("#005EB8"), (Color)Phone.App.Resources["OBDELIAThemeColor"]);
        }

        [Theory]
        [InlineData("alertlevels.png", "2000", "1999", "High CO Alert Level (PPM):")]
        [InlineData("alertlevels.png", "20", "0", "Ambient CO Alert Level (PPM):")]
        [InlineData("timer.png", "60", "5000", "LetBy Manual Timer (Secs):")]
        public void ValueOutOfRangeKeepsTheSettingsPageOpen(string sTile, string sEntry, string sValue, string sLabel)
        {
            StartInRegion("ukeurope.png");
            OpenSettings(sTile);
            // Any of the settings subpages is awaited as BaseContentPage and kept, so the test can
            // check later that back left the same page on top.
            Page page = WaitForPage<BaseContentPage>();
            // Each case types a value outside its entry's allowed range, for example 1999 in place
            // of 2000 for the high CO level.
            TestPhone.Run("type " + sEntry + " " + sValue);
            string sBack = TestPhone.Run("back");
            // Back is refused, and its printout names the field's label under Range Error.
            Assert.Contains("Range Error: " + sLabel, sBack);
            Assert.Same(page, TopPage());
        }

        [Theory]
        [InlineData("MES0821", "Calriria Energy Services", CUSTOMID.CALRIRIAENERGYSERVICES, "659001", "Exampletown")]
        [InlineData("LB1220", "Renlemex Beck", CUSTOMID.LOWRIBECK, "", ".")]
        public void CompanyCodeFillsTheCompanyDetails(string sCode, string sCompanyName, CUSTOMID enumCustomID, string sGasSafeRegNo, string sTown)
        {
            StartInRegion("ukeurope.png");
            OpenSettings("jobmanagement.png");
            WaitForPage<SettingsJobManagementContentPage>();
            TapImage("passcode.png");
            // The company code prompt is a popup, typed into through its InputEntry.
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1, "company code");
            TestPhone.Run("type InputEntry " + sCode);
            // A double tap: the second comes before the popup is gone.
            Button buttonSet = ButtonNamed("Set");
            buttonSet.SendClicked();
            buttonSet.SendClicked();
            // The view model taking the company name shows that the code was applied despite the
            // second click.
            WaitFor(() => App.VMLocator.CompanyDetailsVM.sCompanyName == sCompanyName, "company details from the code");
            TestPhone.Run("back");
            WaitForPage<SettingsPage>();
            // The name, custom ID and gas safe number must be in the table by the time Settings is
            // shown again.
            Assert.Equal((sCompanyName, enumCustomID, sGasSafeRegNo), (Stored().sCompanyName, Stored().iCustomID, Stored().sEngineerGasSafeRegNo));
            if (enumCustomID == CUSTOMID.LOWRIBECK)
            {
                // This code sets its company's logo from the app's resources.
                Assert.NotEmpty(Stored().byteArrayCompanyLogoPng ?? new byte[0]);
            }

            // The details prompt is refused after the restart; the town entry, fourth on the
            // company page, must hold the value the code set, "." for the second code.
            AnswerDetailsPrompt(Restart(), "No");
            OpenCompanyDetails();
            Assert.Equal(sTown, EntryTexts()[3]);
        }

        [Fact]
        public void CompanyDetailsWithALogoAreSavedAndShownAgain()
        {
            StartInRegion("ukeurope.png");
            OpenCompanyDetails();
            FillCompany();
            // A small file is written to the phone's storage and queued with the photo command for
            // Set Logo to pick up.
            string sLogo = Path.Combine(Phone.sDataFolder, "logo.png");
            byte[] abyteLogo = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
            File.WriteAllBytes(sLogo, abyteLogo);
            TestPhone.Run("photo " + sLogo);
            TestPhone.Run("tap Set Logo");
            // The test waits until the stored logo has the file's length, then compares it byte
            // for byte.
            WaitFor(() => Stored().byteArrayCompanyLogoPng?.Length == abyteLogo.Length, "logo stored");
            Assert.Equal(abyteLogo, Stored().byteArrayCompanyLogoPng);

            // Saved without an engineer, the app goes on to the engineer's details.
            TestPhone.Run("tap Save");
            WaitForPage<EngineerDetailsPage>();
            TestPhone.Run("back");
            WaitForPage<CompanyDetailsPage>();
            TestPhone.Run("back");
            WaitForPage<SettingsJobManagementContentPage>();
            // The postcode, index 5 of the fill, is in the table once the pages have been left.
            Assert.Equal("LS1 1AA", Stored().sCompanyPostcode);

            TapImage("company.png");
            WaitForPage<CompanyDetailsPage>();
            // Reopened, the page shows all nine values in order, blanks included, and the logo as
            // an image built from a stream.
            Assert.Equal(asCompany, EntryTexts());
            Image imageLogo = TopPage().Descendants().OfType<Image>().Single(image => image.Source is StreamImageSource);
            Assert.NotNull(imageLogo);
        }

        [Fact]
        public void PersonFromTheContactsGivesTheNumberAndEMailAndKeepsTheCompanyName()
        {
            StartInRegion("ukeurope.png");
            OpenCompanyDetails();
            FillCompany();
            // The contact command queues one person, as name, number and email separated by
            // semicolons, for the contacts picker.
            TestPhone.Run("contact Sam Fitter;0113 496 0000;sam@boilers.example");
            TestPhone.Run("tap Choose from Device Contacts");
            // Index 0 is the company name, which must stay as typed; indexes 7 and 8 take the
            // contact's number and email.
            Assert.Equal(new[] { "Boilers Ltd", "0113 496 0000", "sam@boilers.example" }, EntryTexts().Where((s, i) => i == 0 || i >= 7));
        }

        [Fact]
        public void EngineerDetailsWithASignatureAreSavedAndShownAgain()
        {
            StartInRegion("ukeurope.png");
            OpenSettings("jobmanagement.png");
            WaitForPage<SettingsJobManagementContentPage>();
            TapImage("engineer.png");
            EngineerDetailsPage page = WaitForPage<EngineerDetailsPage>();
            // Entries 0 and 2 are filled and 1 is left blank; Save stays disabled until the
            // signature pad has strokes.
            TypeInto(0, "Sam Fitter");
            TypeInto(2, "123456");
            Button buttonSave = ButtonNamed("Save");
            Assert.False(buttonSave.IsEnabled);
            SignaturePad.Forms.SignaturePadView pad = page.Descendants().OfType<SignaturePad.Forms.SignaturePadView>().Single();
            // Two strokes go straight to the pad, of three points and two; the last point's X of
            // 120 is looked for in the stored signature data.
            pad.AddStroke(new[] { new Point(10, 10), new Point(40, 25), new Point(80, 12) });
            pad.AddStroke(new[] { new Point(90, 30), new Point(120, 35) });
            Assert.True(buttonSave.IsEnabled);
            TestPhone.Run("tap Save");
            WaitForPage<SettingsJobManagementContentPage>();
            Assert.Contains("\"X\":120.0", Stored().sEngineerSignatureData);

            TapImage("engineer.png");
            page = WaitForPage<EngineerDetailsPage>();
            // Blank entries may read back as null, so they are compared as empty strings; the
            // restored pad is expected to hold six points.
            Assert.Equal(new[] { "Sam Fitter", "", "123456" }, EntryTexts().Take(3).Select(s => s ?? ""));
            Assert.Equal(6, page.Descendants().OfType<SignaturePad.Forms.SignaturePadView>().Single().Points.Count());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(3)]
        [InlineData(5)]
        [InlineData(8)]
        public void CompanyDetailsCheckRefusesAnEmptyRequiredField(int iEmpty)
        {
            StartInRegion("ukeurope.png");
            OpenCompanyDetails();
            FillCompany();
            // Save is enabled after a full fill and disabled again once the one required field is
            // emptied.
            Assert.True(ButtonNamed("Save").IsEnabled);
            TypeInto(iEmpty, "");
            Assert.False(ButtonNamed("Save").IsEnabled);
            // No photo path is queued for Set Logo. Its printout must be the missing fields
            // message, and the company name must not have reached the table.
            Plugin.Media.CrossMedia.NextPhotoPath = null;
            string sTapped = TapButton("Set Logo");
            Assert.Contains("Missing Fields: Please fill in the missing fields", sTapped);
            Assert.True(string.IsNullOrEmpty(Stored().sCompanyName));
        }
    }
}
