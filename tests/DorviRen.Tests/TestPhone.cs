using System.IO;
using System.Linq;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

// Xamarin.Forms state is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorviRen.Tests
{
    /// <summary>
    /// Starts the phone for a test (the calling thread becomes the main thread) and launches an app on it; what
    /// the phone prints goes to Output.
    /// </summary>
    public static class TestPhone
    {
        public static StringWriter Output;

        /// <summary>
        /// A fresh phone: the queue of the app before is dropped, and the phone's storage is a new folder.
        /// </summary>
        public static void Start()
        {
            Phone.sDataFolder = Path.Combine(Path.GetTempPath(), "DorviRen.Tests", Path.GetRandomFileName());
            Phone.Reset();
            Output = new StringWriter();
            Phone.Log = Output;
            Commands.iSettleMs = 50;
        }

        /// <summary>
        /// DorviRen's App, created and started as the phone does, on a phone it has never run on.
        /// </summary>
        public static Application CreateFreshApp()
        {
            Start();
            return Phone.CreateApp();
        }

        /// <summary>
        /// DorviRen's App started on a fresh phone, past its first screens (What's New, the UK region, no details
        /// now), on the landing page.
        /// </summary>
        public static Application CreateApp()
        {
            Application app = CreateFreshApp();
            Phone.RunUntil(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 1);
            Run("tap OK");
            Phone.RunUntil(() => Phone.ShownPages().Any(page => page is DorviRen.Pages.RegionSelectionPage)
                || Acr.UserDialogs.UserDialogs.OpenDialogs.Count > 0);
            if (Phone.ShownPages().Any(page => page is DorviRen.Pages.RegionSelectionPage))
            {
                Screen.Items().Select(item => item.element).OfType<ImageButton>()
                    .First(button => (button.Source as FileImageSource)?.File == "ukeurope.png").SendClicked();
                Phone.RunUntil(() => Acr.UserDialogs.UserDialogs.OpenDialogs.Count == 1);
            }
            Run("answer No");
            Phone.RunUntil(() => Phone.ShownPages().Any(page => page is DorviRen.Pages.LandingPage));
            return app;
        }

        /// <summary>
        /// Any app, started as the phone does.
        /// </summary>
        public static Application Launch(Application app)
        {
            return Phone.Launch(app);
        }

        /// <summary>
        /// Runs a command as if typed, and answers what it printed.
        /// </summary>
        public static string Run(string sCommand)
        {
            Output.GetStringBuilder().Clear();
            Commands.Run(sCommand);
            return Output.ToString();
        }
    }
}
