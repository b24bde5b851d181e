using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DorviRen.Pages;
using PhoneHost;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// App on the stand-in phone: its first screen, the landing page's buttons, and every page key it configures.
    /// </summary>
    public class AppStartTests
    {
        #region Helpers
        /// <summary>
        /// The page on top, popups aside: the current page of the top modal, else of the root.
        /// </summary>
        internal static Page TopPage()
        {
            return Phone.PagePath().LastOrDefault();
        }

        /// <summary>
        /// Runs the main thread until the condition holds, failing the test with sWhat if it never does.
        /// </summary>
        internal static void WaitFor(Func<bool> bDone, string sWhat)
        {
            Assert.True(Phone.RunUntil(bDone, 5000), "never came: " + sWhat + "\n" + Screen.Show());
        }

        /// <summary>
        /// Waits until a page of that type is on top (popups aside) and no popup covers it.
        /// </summary>
        internal static T WaitForPage<T>() where T : Page
        {
            WaitFor(() => TopPage() is T && PopupNavigation.Instance.PopupStack.Count == 0, typeof(T).Name);
            return (T)TopPage();
        }

        /// <summary>
        /// Taps the iImage-th image button that shows that image (tiles are labelled beside them, not on them).
        /// </summary>
        internal static void TapImage(string sImage, int iImage = 0)
        {
            ImageButton button = Screen.Items().Select(item => item.element).OfType<ImageButton>()
                .Where(b => (b.Source as FileImageSource)?.File == sImage).ElementAt(iImage);
            button.SendClicked();
            Phone.Pump(Commands.iSettleMs);
        }

        /// <summary>
        /// Starts the app on a fresh phone and answers its first screen.
        /// </summary>
        internal static Application StartInRegion(string sRegionImage)
        {
            Application app = TestPhone.CreateFreshApp();
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1, "What's New");
            TestPhone.Run("tap OK");
            WaitForPage<RegionSelectionPage>();
            int iShown = Acr.UserDialogs.UserDialogs.ShownDialogs.Count;
            TapImage(sRegionImage);
            AnswerDetailsPrompt(iShown, "No");
            WaitForPage<LandingPage>();
            return app;
        }

        /// <summary>
        /// Answers the company and engineer details prompt shown since iShown dialogs had been shown.
        /// </summary>
        internal static void AnswerDetailsPrompt(int iShown, string sAnswer)
        {
            WaitFor(() => Acr.UserDialogs.UserDialogs.ShownDialogs.Skip(iShown).Any(d => d.Title == "Company & Engineer Details"), "details prompt");
            TestPhone.Run("answer " + sAnswer);
        }

        /// <summary>
        /// The keys App's constructor configures on App.nav, with the page types, read from its nav.Configure lines.
        /// </summary>
        private static List<(string sKey, string sType)> ConfiguredKeys()
        {
            string sFolder = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(sFolder, "DorviRen", "src", "App.xaml.cs")))
            {
                sFolder = Path.GetDirectoryName(sFolder.TrimEnd(Path.DirectorySeparatorChar));
            }
            string sSource = File.ReadAllText(Path.Combine(sFolder, "DorviRen", "src", "App.xaml.cs"));
            return Regex.Matches(sSource, @"nav\.Configure\(""(\w+)"", typeof\(([\w.]+)\)\)")
                .Select(m => (m.Groups[1].Value, m.Groups[2].Value.Split('.').Last())).ToList();
        }

        /// <summary>
        /// Closes what a page left open: dialogs, popups, modals.
        /// </summary>
        private static void CloseEverything()
        {
            while (Acr.UserDialogs.UserDialogs.OpenDialogs.Count > 0 && Acr.UserDialogs.UserDialogs.AnswerDialog("cancel"))
            {
                Phone.Pump(5);
            }
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAllAsync(false);
            }
            INavigation navigation = Phone.App.MainPage.Navigation;
            while (navigation.ModalStack.Count > 0)
            {
                navigation.PopModalAsync(false);
            }
            Phone.Pump(Commands.iSettleMs);
        }
        #endregion

        [Fact]
        public void FreshPhoneAsksForTheRegionBeforeTheLandingPage()
        {
            TestPhone.CreateFreshApp();
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1, "What's New");
            // The phone has version 5.08 of the app installed: its notes are shown.
            string sWhatsNew = TestPhone.Run("show");
            Assert.StartsWith("[popup] WhatsNewPage", sWhatsNew);
            Assert.Contains("Label -: What's New in Version: 5.08", sWhatsNew);
            Assert.Contains("-Update: Gas Rate calculator information text has been updated.", sWhatsNew);
            TestPhone.Run("tap OK");
            WaitForPage<RegionSelectionPage>();

            // Back without a choice keeps the region page and reminds.
            TestPhone.Run("back");
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1, "reminder");
            Assert.Contains("Please select a Location/Region", TestPhone.Run("show"));
            TestPhone.Run("tap OK");
            WaitForPage<RegionSelectionPage>();

            TapImage("restoftheworld.png");
            WaitForPage<LandingPage>();
            Assert.Contains("Label -: Job Management", TestPhone.Run("show"));
        }

        [Fact]
        public void EveryLandingPageButtonOpensWhatItNamesAndBackReturns()
        {
            StartInRegion("ukeurope.png");
            (string sImage, int iImage, string sOpens)[] aButtons =
            {
                ("jobmanagement.png", 0, nameof(JobManagementPage)),
                ("website.png", 0, "https://www.vendor-europe.example/"),
                ("customerportal.png", 0, "https://www.vendor-europe.example/customer-portal/"),
                ("gear.png", 0, nameof(SettingsPage)),
                ("userguides.png", 0, "https://www.vendor-europe.example/smart-devices/smart-device-user-guides/"),
                ("gasrate.png", 0, nameof(GasRateParentTabbedPage)),
                ("energy.png", 0, nameof(EnergyPage)),
                ("refrigeration.png", 0, nameof(RefrigerationCoolAndHeatParentTabbedPage)),
                ("coolandheat.png", 0, nameof(RefrigerationCoolAndHeatParentTabbedPage)),
                ("ambientair.png", 0, nameof(AmbientAirParentTabbedPage)),
                ("boilermanuals.png", 0, "https://www.freeboilermanuals.com/"),
                ("pipesizing.png", 0, nameof(PipeSizingParentTabbedPage)),
                ("ambientair.png", 1, nameof(MultiRoomParentTabbedPage)),
                ("icon.png", 0, nameof(AboutPage)),
                (null, 0, nameof(ScanPage))
            };
            List<string> listFailures = new List<string>();
            foreach ((string sImage, int iImage, string sOpens) in aButtons)
            {
                int iOpened = Xamarin.Essentials.Browser.OpenedUris.Count;
                if (sImage == null)
                {
                    Screen.Items().Select(item => item.element).OfType<Button>().Single(b => b.Text.StartsWith("Tap to start Scanning")).SendClicked();
                }
                else
                {
                    TapImage(sImage, iImage);
                }
                if (sOpens.StartsWith("https:"))
                {
                    string sUri = Xamarin.Essentials.Browser.OpenedUris.Skip(iOpened).FirstOrDefault()?.ToString();
                    if (sUri != sOpens)
                    {
                        listFailures.Add(sImage + ": browser got " + sUri);
                    }
                    continue;
                }
                Phone.RunUntil(() => Phone.App.MainPage.Navigation.ModalStack.Count == 1, 2000);
                Page page = (Phone.App.MainPage.Navigation.ModalStack.LastOrDefault() as NavigationPage)?.RootPage;
                if (page?.GetType().Name != sOpens)
                {
                    listFailures.Add((sImage ?? "scan") + ": opened " + page?.GetType().Name);
                }
                TestPhone.Run("back");
                // Device pages disconnect first (a loading mask) and remind to pack the instruments away (a popup).
                Phone.RunUntil(() => Phone.App.MainPage.Navigation.ModalStack.Count == 0 && Acr.UserDialogs.UserDialogs.OpenDialogs.Count == 0, 2000);
                CloseEverything();
                if (!(TopPage() is LandingPage))
                {
                    listFailures.Add((sImage ?? "scan") + ": back left " + TopPage()?.GetType().Name);
                }
            }
            Assert.True(listFailures.Count == 0, string.Join("\n", listFailures));
        }

        [Fact]
        public void EveryConfiguredKeyOpensItsPageWithItsViewModel()
        {
            Application app = StartInRegion("ukeurope.png");
            List<(string sKey, string sType)> listKeys = ConfiguredKeys();
            Assert.True(listKeys.Count > 60, "nav.Configure lines read: " + listKeys.Count);
            // A page that shuts itself at once (an empty list) still counts as opened.
            Page pageOpened = null;
            app.ModalPushed += (sender, e) => pageOpened = pageOpened ?? ((NavigationPage)e.Modal).RootPage;

            List<string> listFailures = new List<string>();
            foreach ((string sKey, string sType) in listKeys)
            {
                pageOpened = null;
                try
                {
                    // The pipe-run pages open on the run their caller (a PipeModel) selects.
                    App.VMLocator.PipeSizingPageVM.SelectSettingModel = new Models.PipeModel("Pipe run 1");
                    System.Threading.Tasks.Task task = App.nav.NavigateToAsync(sKey, true);
                    Phone.RunUntil(() => task.IsCompleted, 2000);
                    if (task.IsFaulted)
                    {
                        throw task.Exception.GetBaseException();
                    }
                    Phone.Pump(Commands.iSettleMs);
                    if (pageOpened?.GetType().Name != sType)
                    {
                        listFailures.Add(sKey + ": opened " + (pageOpened?.GetType().Name ?? "nothing"));
                    }
                    else if (pageOpened.BindingContext == null)
                    {
                        listFailures.Add(sKey + ": no binding context");
                    }
                }
                catch (Exception ex)
                {
                    listFailures.Add(sKey + ": " + ex.GetType().Name + ": " + ex.Message);
                }
                CloseEverything();
            }
            Assert.True(listFailures.Count == 0, string.Join("\n", listFailures));
        }
    }
}
