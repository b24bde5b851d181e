using System.IO;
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
        /// DorviRen's App, created and started as the phone does.
        /// </summary>
        public static Application CreateApp()
        {
            Start();
            return Phone.CreateApp();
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
