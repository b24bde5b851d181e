/*
 * Drives the app on a simulated phone and radio against instruments that push their readings as
 * text. It checks live readings and reports, the timed ambient tests and the logger. Instruments
 * holds the state the tests share: each live instrument's last reading, which Until pushes again
 * every 300 ms so the instrument stays connected, and a count of the dialogs already shown, so
 * only this test's dialogs are matched. Every test begins with Instruments.Start, which makes a
 * fresh app and clears that state, sets readings with Live before Connect, and then waits through
 * the Until-based helpers. FakeLogger answers logger commands on the device's write event and
 * records them in order for the assertions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DorviRen.Resources.Enums;
using PhoneHost;
using Plugin.BLE;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The instruments of the monitor and thermometer jobs on the simulated radio: added with the firmware they
    /// report, found by the scan page, kept alive with readings while the phone runs, and answering logger
    /// commands as they arrive.
    /// </summary>
    internal static class Instruments
    {
        #region GUIDs
        /// <summary>
        /// The first pair is the reading service and characteristic that Live and Until push to;
        /// the logger pair is where FakeLogger takes commands and sends its replies.
        /// </summary>
        public static readonly Guid guidService = new Guid("BA2CC24B-9BA4-4316-A285-6687FFC3B6AE");
        public static readonly Guid guidReading = new Guid("F758E745-300F-4F56-9D66-DABCE7CC05A3");
        public static readonly Guid guidLoggerService = new Guid("2192ADBD-7735-4EE9-92D6-03D069989544");
        public static readonly Guid guidLogger = new Guid("DAD5FEE7-B949-4CB3-83CA-BCF22C077EDB");
        /// <summary>
        /// These are the serial and firmware characteristics under the device-information service,
        /// both filled by Add before the app connects.
        /// </summary>
        private static readonly Guid guidDeviceInfo = new Guid("0000180A-0000-1000-8000-00805F9B34FB");
        private static readonly Guid guidSerial = new Guid("00002A25-0000-1000-8000-00805F9B34FB");
        private static readonly Guid guidFirmware = new Guid("00002A26-0000-1000-8000-00805F9B34FB");
        #endregion

        /// <summary>
        /// This is static, so it outlives a single test. Start clears it, and each entry Live adds
        /// is pushed again on every round of Until until the next Start.
        /// </summary>
        private static readonly Dictionary<SimulatedDevice, string> dictLive = new Dictionary<SimulatedDevice, string>();
        /// <summary>
        /// This is the shown-dialog count taken at Start. OpenDialog ignores any dialog shown
        /// before it, so a dialog left by an earlier test in the same process is not matched.
        /// </summary>
        private static int iDialogsBefore;

        /// <summary>
        /// A fresh app on a fresh phone, with an instrument "MODEL-SERIAL" in range reporting that firmware.
        /// </summary>
        public static SimulatedDevice Start(string sName, string sFirmware)
        {
            // The app is created first, so the count taken next is the baseline for this app's
            // dialogs.
            TestPhone.CreateApp();
            iDialogsBefore = Acr.UserDialogs.UserDialogs.ShownDialogs.Count;
            dictLive.Clear();
            return Add(sName, sFirmware);
        }

        public static SimulatedDevice Add(string sName, string sFirmware)
        {
            // Each device gets a new random Guid as its id.
            SimulatedDevice device = SimulatedRadio.AddDevice(sName, Guid.NewGuid());
            device.PushText(guidDeviceInfo, guidFirmware, sFirmware);
            // The serial is the part after the first dash and before any second one, so a name
            // ending "-12345" gives "12345", which the first report test expects. A name with no
            // dash throws here.
            device.PushText(guidDeviceInfo, guidSerial, sName.Split('-')[1]);
            return device;
        }

        /// <summary>
        /// Main menu, Scan, then the row of the scan list; the instrument's first tab opens.
        /// </summary>
        public static void Connect(int iRow)
        {
            // This taps the scan prompt on the main menu. Tap then keeps pushing readings until
            // the scan list shows the row.
            TestPhone.Run("tap Tap to start Scanning for OBDELIA Smart Instruments");
            // The row name is built from the index, so Connect(0) taps "ListName[0]".
            Tap("ListName[" + iRow + "]");
        }

        /// <summary>
        /// What the instrument sends from now on, again and again while the phone runs, as a real one does.
        /// </summary>
        public static void Live(SimulatedDevice device, string sText)
        {
            // The reading is stored so that Until keeps repeating it. It is also pushed at once,
            // so the app gets the new value before the next round.
            dictLive[device] = sText;
            device.PushText(guidService, guidReading, sText);
        }

        /// <summary>
        /// Runs the phone until the condition holds, the instruments sending their readings every 300 ms.
        /// </summary>
        public static bool Until(Func<bool> bDone, int iTimeoutMs = 8000)
        {
            // Each round pushes every live reading once, then runs the phone for up to 300 ms.
            // With the default 8000 ms there are 27 rounds (0, 300 … 7800), so up to 8100 ms of
            // phone time pass before false is returned.
            for (int iMs = 0; iMs < iTimeoutMs; iMs += 300)
            {
                // ToList loops over a copy, so a call to Live while the pushes run cannot disturb
                // the loop.
                foreach (KeyValuePair<SimulatedDevice, string> pair in dictLive.ToList())
                {
                    pair.Key.PushText(guidService, guidReading, pair.Value);
                }
                // A true result ends the wait at once; otherwise the next round pushes again.
                if (Phone.RunUntil(bDone, 300))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Waits for a button, tab or row to be on the screen, then taps it.
        /// </summary>
        public static void Tap(string sNameOrText)
        {
            // The failure message carries a dump of the screen. Find matches any kind of item, so
            // buttons, tabs and rows are all waited for the same way.
            Assert.True(Until(() => Find(sNameOrText) != null), "not on the screen: " + sNameOrText + "\n" + Screen.Show());
            TestPhone.Run("tap " + sNameOrText);
        }

        /// <summary>
        /// Waits for a tab of the tabbed page to be there (the logger tab comes once the firmware is read), then
        /// goes to it.
        /// </summary>
        public static void Tab(string sTitle)
        {
            // Any TabbedPage on the page path counts, and a tab matches only when a child's Title
            // equals sTitle exactly.
            Assert.True(Until(() => Phone.PagePath().OfType<Xamarin.Forms.TabbedPage>().Any(tabbed => tabbed.Children.Any(page => page.Title == sTitle))),
                "no tab " + sTitle + "\n" + Screen.Show());
            TestPhone.Run("tab " + sTitle);
        }

        public static ScreenItem Find(string sNameOrText)
        {
            // The predicate accepts every item, so any kind of screen item matches by name or
            // text. Tap waits for a non-null result.
            return Screen.Find(sNameOrText, item => true);
        }

        public static bool Shows(string sText)
        {
            // The whole text is compared, so "812" does not match a label reading "812 PPM".
            return Screen.Items().Any(item => item.sText == sText);
        }

        /// <summary>
        /// Whether a dialog this test brought up is open with that text.
        /// </summary>
        public static bool DialogOpen(string sText)
        {
            return OpenDialog(sText) != null;
        }

        private static Acr.UserDialogs.PendingDialog OpenDialog(string sText)
        {
            // This is a copy of every dialog shown so far, used to find each open dialog's place
            // in the order of showing.
            List<Acr.UserDialogs.PendingDialog> listShown = Acr.UserDialogs.UserDialogs.ShownDialogs.ToList();
            // Only open dialogs shown at or after the Start baseline, whose text contains sText,
            // are kept, and the last of them is returned. A dialog missing from the shown list
            // gets index -1 and is left out.
            return Acr.UserDialogs.UserDialogs.OpenDialogs.LastOrDefault(dialog => listShown.IndexOf(dialog) >= iDialogsBefore && dialog.ToString().Contains(sText));
        }

        /// <summary>
        /// Waits for a dialog of this test with that text, then answers it.
        /// </summary>
        public static void Answer(string sText, string sAnswer)
        {
            Assert.True(Until(() => DialogOpen(sText)), "no dialog: " + sText + "\n" + Screen.Show());
            // The dialog is looked up again after the wait, and the test fails if Answer reports
            // false.
            Assert.True(OpenDialog(sText).Answer(sAnswer));
        }

        public static int Count(string sText)
        {
            // This counts exact matches; the ambient tests use it to tell how many labels show one
            // PPM value.
            return Screen.Items().Count(item => item.sText == sText);
        }

        /// <summary>
        /// Runs the phone until a text is on the screen; fails with the screen if it never comes.
        /// </summary>
        public static void WaitFor(string sText, int iTimeoutMs = 8000)
        {
            Assert.True(Until(() => Shows(sText), iTimeoutMs), "never shown: " + sText + "\n" + Screen.Show());
        }

        /// <summary>
        /// The reading the report page was given, once it shows.
        /// </summary>
        public static ReadingModel Report()
        {
            // The reading is taken from the report view model, not from the screen, once the
            // report page is on top.
            Assert.True(Until(() => Screen.TopPage() is DorviRen.Pages.ViewReportPage), "no report\n" + Screen.Show());
            return App.VMLocator.ViewReportVM.currentReading;
        }
    }

    /// <summary>
    /// The logger of an instrument as the app talks to it: each command on the logger characteristic is answered
    /// at once, GETSTATE with the state, GETINFO with the log info, GETDATA ALL with "OK" and the data lines,
    /// anything else with "OK"; START and STOP change the state.
    /// </summary>
    internal class FakeLogger
    {
        /// <summary>
        /// The logger starts stopped. LOGSTART and LOGSTOP switch it, and GETSTATE replies with it.
        /// </summary>
        public string sState = "logSTOP";
        /// <summary>
        /// This is the reply to GETINFO. Tests change it between steps so that the next query
        /// reports a different log count.
        /// </summary>
        public string sInfo;
        /// <summary>
        /// These lines are pushed after the "OK" of a GETDATA ALL, one notification per entry. The
        /// array is empty by default, so a download then gets only the "OK".
        /// </summary>
        public string[] asData = new string[0];
        /// <summary>
        /// It holds every write to the logger characteristic in arrival order, queries included.
        /// Tests skip to the first LOGSETDATE to check the start sequence.
        /// </summary>
        public readonly List<string> listCommands = new List<string>();

        public FakeLogger(SimulatedDevice device, string sInfo)
        {
            this.sInfo = sInfo;
            // The handler runs for each write to the device. Writes to other characteristics are
            // neither recorded nor answered.
            device.WriteReceived += (sender, write) =>
            {
                if (write.CharacteristicId != Instruments.guidLogger)
                {
                    return;
                }
                string sCommand = write.Text;
                listCommands.Add(sCommand);
                // Commands are matched by prefix, because they end in a space and CRLF, as in
                // "CMD*LOGSTART \r\n".
                if (sCommand.StartsWith("CMD*LOGSTART"))
                {
                    sState = "logSTART";
                }
                else if (sCommand.StartsWith("CMD*LOGSTOP"))
                {
                    sState = "logSTOP";
                }
                // The state changes before the reply is chosen, so a GETSTATE after LOGSTART
                // already answers "logSTART". LOGSET commands, GETDATA and unknown commands all
                // get "OK".
                string sReply = sCommand.StartsWith("CMD*LOGGETSTATE") ? sState : sCommand.StartsWith("CMD*LOGGETINFO") ? this.sInfo : "OK";
                device.PushText(Instruments.guidLoggerService, Instruments.guidLogger, sReply);
                // The "OK" goes out before the data lines, so the app sees the acknowledgement
                // first and then the samples in array order.
                if (sCommand.StartsWith("CMD*LOGGETDATA ALL"))
                {
                    foreach (string sLine in asData)
                    {
                        device.PushText(Instruments.guidLoggerService, Instruments.guidLogger, sLine);
                    }
                }
            };
        }
    }

    /// <summary>
    /// SP1000 CO2 and SP700 CO monitors: live reading and report, the timed ambient test, the logger.
    /// </summary>
    public class MonitorTests
    {
        /// <summary>
        /// This GETINFO reply has L:0. The three-log reply (L:3) in another test makes Start
        /// Logging ask to overwrite first.
        /// </summary>
        private const string sNoLog = "L:0 D:-1/-1/-1 T:-1/-1/-1 I:-1/-1/-1 B:10000 x";

        [Fact]
        public void Sp1000LiveCo2ReportCarriesTheReading()
        {
            SimulatedDevice device = Instruments.Start("SP1000-12345", "FW:1.00");
            // Live is set before Connect, so readings are already arriving when the instrument
            // page opens.
            Instruments.Live(device, "812");
            Instruments.Connect(0);
            Instruments.WaitFor("812");

            Instruments.Tap("Create Report");
            ReadingModel reading = Instruments.Report();
            // The number is parsed from the pushed text "812", and the serial comes from the
            // device name through Add.
            Assert.Equal(812, reading.dCO2ReadingPPM);
            Assert.Equal(READINGTYPE.LIVECO2, reading.readingType);
            Assert.Equal("12345", reading.sSerialNumber);
            Assert.Contains("812", App.VMLocator.ViewReportVM.sHTMLReport);
        }

        [Fact]
        public void ReadingsGoOnAfterBackFromTheReport()
        {
            SimulatedDevice device = Instruments.Start("SP1000-12345", "FW:1.00");
            Instruments.Live(device, "812");
            Instruments.Connect(0);
            Instruments.Tap("Create Report");
            Instruments.Report();

            // This goes back from the report to the instrument page. The new value on screen shows
            // that readings still arrive.
            TestPhone.Run("back");
            Instruments.Live(device, "905");
            Instruments.WaitFor("905");
        }

        [Theory]
        [InlineData("SP1000-12345", "812", "812")]
        [InlineData("SP597-900", "25.0,50.0", "13.9")]
        public void ReadingsThatStopLoseTheConnection(string sName, string sReading, string sShown)
        {
            // The test runs for the CO2 monitor and for the two-value air meter. The meter's
            // pushed pair appears on screen as a single derived figure, not as sent.
            SimulatedDevice device = Instruments.Start(sName, "FW:1.00");
            Instruments.Live(device, sReading);
            Instruments.Connect(0);
            Instruments.WaitFor(sShown);

            // The instrument goes quiet: after 2 s without a reading the app lets it go and offers to reconnect.
            Assert.True(Phone.RunUntil(() => Instruments.DialogOpen("Connection has been lost"), 5000));
            // The wait above uses Phone.RunUntil, which pushes nothing, unlike Instruments.Until;
            // that silence is what ends the connection.
            Assert.Equal(Plugin.BLE.Abstractions.DeviceState.Disconnected, device.State);
            // Declining the reconnect offer takes the app back to the scan page.
            Instruments.Answer("Connection has been lost", "No");
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is DorviRen.Pages.ScanPage));
        }

        [Fact]
        public void Sp1000AmbientTestKeepsMinMaxAndAverageOfTheOneMinuteTimer()
        {
            SimulatedDevice device = Instruments.Start("SP1000-12345", "FW:1.00");
            Instruments.Live(device, "800");
            Instruments.Connect(0);
            Instruments.Tab("Ambient CO2");
            // This picks a one-minute timer; the "1 Min 0 Secs" label confirms it before the test
            // starts.
            TestPhone.Run("pick TimerPicker 1 min");
            Instruments.WaitFor("1 Min 0 Secs");

            // The first tick puts the live value in min, max and average alike.
            Instruments.Tap("Start Test");
            // Four labels read "800 PPM" once the first tick has run.
            Assert.True(Instruments.Until(() => Instruments.Count("800 PPM") == 4));
            Instruments.Live(device, "840");
            // Two labels at 840 and a seconds-only timer label (one without "Min") show that a
            // tick has seen 840 and that the countdown is under a minute.
            Assert.True(Instruments.Until(() => Instruments.Count("840 PPM") == 2 && Screen.Items().Any(item => item.sText != null && item.sText.EndsWith(" Secs") && !item.sText.Contains("Min"))));
            // Ticks while the reading is unreadable add no sample.
            Instruments.Live(device, "Initializing");
            // The condition is never true, so this only runs the phone for 7 rounds (2100 ms),
            // pushing "Initializing" each round.
            Instruments.Until(() => false, 2100);

            // A report while the test runs asks to cancel it; the report then holds what the test has seen.
            Instruments.Tap("Create Report");
            // Tapping Create Report while the test runs brings up the Cancel Test dialog, and Yes
            // lets the report go on.
            Instruments.Answer("Cancel Test", "Yes");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(READINGTYPE.AMBIENTCO2, reading.readingType);
            Assert.Equal(800, reading.dTotalMinAmbientCO2ReadingPPM);
            Assert.Equal(840, reading.dTotalMaxAmbientCO2ReadingPPM);
            // An average strictly between 800 and 840 shows that both values were sampled.
            Assert.InRange(reading.dTotalAverageAmbientCO2ReadingPPM, 800.1, 839.9);
            // The test was cut short of its minute, so its recorded time is 1 to 59 seconds.
            Assert.InRange(reading.iAmbientCO2TestTotalTimeSecs, 1, 59);
        }

        [Theory]
        [InlineData("SP1000-12345", "800", "Ambient CO2")]
        [InlineData("SP700-777", "5", "Ambient CO")]
        public void AmbientTestRunToItsEndOffersStartTestAndTheTimerAgain(string sName, string sReading, string sTab)
        {
            SimulatedDevice device = Instruments.Start(sName, "FW:1.00");
            // A timer of 0 minutes (below the picker's 1) ends on the first tick, as a full one ends on its last.
            App.VMLocator.LandingPageVM.SettingsData.iAmbientCO2TimerMins = 0;
            App.VMLocator.LandingPageVM.SettingsData.iAmbientCOTimerMins = 0;
            Instruments.Live(device, sReading);
            Instruments.Connect(0);
            Instruments.Tab(sTab);
            Instruments.Tap("Start Test");
            // After the first tick four labels show the reading, and with a zero timer the test is
            // already over.
            Assert.True(Instruments.Until(() => Instruments.Count(sReading + " PPM") == 4));

            Assert.True(Instruments.Shows("Completed"));
            // On completion Start Test is back, Stop Test is gone, and the timer picker shows
            // again.
            Assert.True(Instruments.Shows("Start Test") && !Instruments.Shows("Stop Test"));
            Assert.NotNull(Instruments.Find("TimerPicker"));
        }

        [Fact]
        public void Sp1000LoggerStartsWithTheSettingsThenStopsAndDownloadsIntoAReport()
        {
            SimulatedDevice device = Instruments.Start("SP1000-12345", "FW:1.00-LOG");
            // The logger is created before Connect, so its handler is attached before the app's
            // first logger query.
            FakeLogger logger = new FakeLogger(device, sNoLog);
            Instruments.Live(device, "812");
            Instruments.Connect(0);
            Instruments.Tab("Logger");

            // End in an hour, a log every 5 s (the default): 720 logs.
            DateTime dtEnd = DateTime.Now.AddHours(1).AddSeconds(30);
            ScreenItem itemDate = Screen.Items().Single(item => item.sKind == "DatePicker");
            ScreenItem itemTime = Screen.Items().Single(item => item.sKind == "TimePicker");
            // The end is typed as HH:mm, which drops the seconds, so it falls about 3570 to 3630 s
            // from now. That is 714 to 726 logs at 5 s, inside the 710–729 that the LOGSETBOOK
            // pattern below accepts.
            TestPhone.Run("type " + itemDate.sText + " " + dtEnd.ToString("yyyy-MM-dd"));
            TestPhone.Run("type " + itemTime.sText + " " + dtEnd.ToString("HH:mm"));
            Instruments.Tap("Start Logging");
            Instruments.WaitFor("Stop Logging");

            // Queries sent before the start are skipped, so the five start commands can be checked
            // by position.
            List<string> listStart = logger.listCommands.SkipWhile(s => !s.StartsWith("CMD*LOGSETDATE")).ToList();
            // The date is sent as yyyy/MM/dd followed by a slash, a space and CRLF.
            Assert.Equal("CMD*LOGSETDATE=" + DateTime.Now.ToString("yyyy/MM/dd") + "/ \r\n", listStart[0]);
            Assert.StartsWith("CMD*LOGSETTIME=", listStart[1]);
            Assert.Equal("CMD*LOGSETINTERVAL=0/0/5/ \r\n", listStart[2]);
            Assert.Matches(@"^CMD\*LOGSETBOOK=7[12]\d/ \r\n$", listStart[3]);
            Assert.Equal("CMD*LOGSTART \r\n", listStart[4]);

            // Three logs taken; stopping offers the download.
            logger.sInfo = "L:3 D:2026/03/05 T:09/30/00 I:00/00/05 B:720 x";
            // GETINFO now reports three logs, and its start time and 5 s interval give the sample
            // times asserted below. The samples are split over two lines, the second ending in
            // CRLF, and must be joined in order as indices 0, 1 and 2.
            logger.asData = new[] { "0:800 1:820", "2:790 \r\n" };
            Instruments.Tap("Stop Logging");
            Instruments.Answer("download the logged data", "Yes");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(READINGTYPE.LOGGER, reading.readingType);
            Assert.Equal(new double[] { 800, 820, 790 }, reading.subReadings.Select(sub => sub.dCO2ReadingPPM));
            // Each sample's time is the logger start time plus (index + 1) intervals: sample 0 is
            // 5 s after it, and sample 1, the maximum of 820, is 10 s after it.
            Assert.Equal(new DateTime(2026, 3, 5, 9, 30, 5), reading.subReadings[0].dtDateTimeReadingTaken);
            Assert.Equal(790, reading.dLoggerMinCO2ReadingPPM);
            Assert.Equal(820, reading.dLoggerMaxCO2ReadingPPM);
            Assert.Equal(new DateTime(2026, 3, 5, 9, 30, 10), reading.dtLoggerMaxReadingDateTime);
            // (800 + 820 + 790) / 3 = 2410 / 3 ≈ 803.33, compared to 6 decimal places.
            Assert.Equal(2410.0 / 3, reading.dLoggerAverageCO2ReadingPPM, 6);
            // After a complete download the app's last command is GETDATA STOP.
            Assert.Equal("CMD*LOGGETDATA STOP \r\n", logger.listCommands.Last());
        }

        /// <summary>
        /// The logger is set to the phone's date and time as "2026/12/13/" and "10/00/00/" whatever the phone's
        /// separators (a Finnish phone's time separator is ".").
        /// </summary>
        [Theory]
        [InlineData("SP700-777", "5", null)]
        [InlineData("SP323-100", "20.0", null)]
        [InlineData("SP597-900", "25.0,50.0", null)]
        [InlineData("SP323-100", "20.0", "fi-FI")]
        [InlineData("SP341-500", "20.0", "fi-FI")]
        [InlineData("SP700-777", "5", "fi-FI")]
        [InlineData("SP1000-12345", "812", "fi-FI")]
        public void LoggerStartsAndStopsOnTheOtherModels(string sName, string sReading, string sCulture)
        {
            // The culture is saved first. For the fi-FI cases it is also set as the default for
            // new threads, and the finally block restores both.
            CultureInfo cultureBefore = CultureInfo.CurrentCulture;
            if (sCulture != null)
            {
                CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(sCulture);
            }
            try
            {
                // Every logger test reports firmware ending in "-LOG".
                SimulatedDevice device = Instruments.Start(sName, "FW:1.06-LOG");
                new FakeFieldZero(device, "0.0");
                FakeLogger logger = new FakeLogger(device, sNoLog);
                Instruments.Live(device, sReading);
                Instruments.Connect(0);
                Instruments.Tab("Logger");
                DateTime dtEnd = DateTime.Now.AddMinutes(10).AddSeconds(30);
                // Dates and times are typed in invariant form, so the picker input does not depend
                // on the culture under test.
                TestPhone.Run("type " + Screen.Items().Single(item => item.sKind == "DatePicker").sText + " " + dtEnd.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                TestPhone.Run("type " + Screen.Items().Single(item => item.sKind == "TimePicker").sText + " " + dtEnd.ToString("HH:mm", CultureInfo.InvariantCulture));
                Instruments.Tap("Start Logging");
                Instruments.WaitFor("Stop Logging");
                List<string> listStart = logger.listCommands.SkipWhile(s => !s.StartsWith("CMD*LOGSETDATE")).ToList();
                // The date must be sent with slashes in any culture, so the expected value is
                // formatted invariantly too.
                Assert.Equal("CMD*LOGSETDATE=" + DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) + "/ \r\n", listStart[0]);
                // The time must be three two-digit fields joined by slashes, so a "." separator
                // from the culture must not reach the command.
                Assert.Matches(@"^CMD\*LOGSETTIME=\d\d/\d\d/\d\d/ \r\n$", listStart[1]);
                Assert.Equal("CMD*LOGSETINTERVAL=0/0/5/ \r\n", listStart[2]);
                // Ten minutes and 30 s, typed to the minute, give about 570 to 630 s. That is 114
                // to 126 logs at 5 s, within the 110–129 accepted.
                Assert.Matches(@"^CMD\*LOGSETBOOK=1[12]\d/ \r\n$", listStart[3]);
                Assert.Equal("CMD*LOGSTART \r\n", listStart[4]);

                // With one log reported, stopping offers the download. No declines it, and the
                // page returns to Start Logging.
                logger.sInfo = "L:1 D:2026/03/05 T:09/30/00 I:00/00/05 B:120 x";
                Instruments.Tap("Stop Logging");
                Instruments.Answer("download the logged data", "No");
                Instruments.WaitFor("Start Logging");
                Assert.Contains("CMD*LOGSTOP \r\n", logger.listCommands);
            }
            finally
            {
                CultureInfo.CurrentCulture = cultureBefore;
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Theory]
        [InlineData("SP700-777", "5")]
        [InlineData("SP597-900", "25.0,50.0")]
        [InlineData("SP341-500", "20.0")]
        public void LoggerIntervalOfNoTimeIsRefused(string sName, string sReading)
        {
            SimulatedDevice device = Instruments.Start(sName, "FW:1.06-LOG");
            new FakeFieldZero(device, "0.0");
            new FakeLogger(device, sNoLog);
            Instruments.Live(device, sReading);
            Instruments.Connect(0);
            Instruments.Tab("Logger");
            // The end is set a day ahead, so it is in the future. The interval pickers are then
            // set to 0 minutes and 0 seconds.
            TestPhone.Run("type " + Screen.Items().Single(item => item.sKind == "DatePicker").sText + " " + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
            TestPhone.Run("pick -#1 0 mins");
            TestPhone.Run("pick -#2 0 secs");

            // The warning is waited for as a label on the screen.
            Instruments.WaitFor("Please change Logging 'Interval' to a valid number");
        }

        [Theory]
        [InlineData("0:800 2:820")]
        [InlineData("0:800 1:abc")]
        [InlineData("0:800 1:820:5")]
        public void LogDataOutOfOrderOrUnreadableOffersARetryAndNoReport(string sLine)
        {
            // Each case breaks the data in its own way: index 2 follows 0 with no 1, a value is
            // not a number, or a sample has an extra colon field.
            SimulatedDevice device = Instruments.Start("SP1000-12345", "FW:1.00-LOG");
            FakeLogger logger = new FakeLogger(device, "L:3 D:2026/03/05 T:09/30/00 I:00/00/05 B:720 x");
            logger.asData = new[] { sLine };
            Instruments.Live(device, "812");
            Instruments.Connect(0);
            Instruments.Tab("Logger");
            // This button downloads without stopping the logger first, relying on the L:3 info.
            Instruments.Tap("Download Log & Create Report");

            Assert.True(Instruments.Until(() => Instruments.DialogOpen("Would you like to retry?")));
            // Even a failed download ends with GETDATA STOP.
            Assert.Equal("CMD*LOGGETDATA STOP \r\n", logger.listCommands.Last());
            Instruments.Answer("Would you like to retry?", "No");
            // The app gets 600 ms (two rounds) to act on No before the test checks that no report
            // page opened.
            Instruments.Until(() => false, 600);
            Assert.IsNotType<DorviRen.Pages.ViewReportPage>(Screen.TopPage());
        }

        [Theory]
        [InlineData("SP1000-12345", "812")]
        [InlineData("SP323-100", "20.0")]
        [InlineData("SP341-500", "20.0")]
        [InlineData("SP700-777", "5")]
        public void DownloadCancelledThenRepeatedHoldsEachSampleOnce(string sName, string sReading)
        {
            SimulatedDevice device = Instruments.Start(sName, "FW:1.06-LOG");
            new FakeFieldZero(device, "0.0");
            FakeLogger logger = new FakeLogger(device, "L:3 D:2026/03/05 T:09/30/00 I:00/00/05 B:720 x");
            // Only two of the three samples the info promises are sent, so the download is left
            // waiting.
            logger.asData = new[] { "0:800 1:820" };
            Instruments.Live(device, sReading);
            Instruments.Connect(0);
            Instruments.Tab("Logger");

            // Two of three samples come, then Cancel (seen once the next line arrives).
            Instruments.Tap("Download Log & Create Report");
            // Cancel is pressed on the progress dialog while it waits for the third sample.
            Instruments.Answer("Downloading Logged Data", "Cancel");
            // An extra notification lets the waiting download notice the cancel.
            device.PushText(Instruments.guidLoggerService, Instruments.guidLogger, "OK");
            // This waits both for the STOP command and for the progress dialog to close.
            Assert.True(Instruments.Until(() => logger.listCommands.Last() == "CMD*LOGGETDATA STOP \r\n" && !Instruments.DialogOpen("Downloading Logged Data")));

            // The second download gets all three samples. A count of 3, not 5, shows that the two
            // from the cancelled download were dropped.
            logger.asData = new[] { "0:800 1:820 2:790" };
            Instruments.Tap("Download Log & Create Report");
            Assert.Equal(3, Instruments.Report().subReadings.Count);
        }

        [Theory]
        [InlineData("SP1000-12345")]
        [InlineData("SP700-777")]
        public void LogDownloadOnACommaDecimalPhoneKeepsTheSamplesAndTheirTimes(string sName)
        {
            CultureInfo cultureBefore = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, yet the samples sent with a dot must still read
            // as 800.5 and 820.25.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                SimulatedDevice device = Instruments.Start(sName, "FW:1.00-LOG");
                FakeLogger logger = new FakeLogger(device, "L:2 D:2026/03/05 T:09/30/00 I:00/00/05 B:720 x");
                logger.asData = new[] { "0:800.5 1:820.25" };
                Instruments.Live(device, "5");
                Instruments.Connect(0);
                Instruments.Tab("Logger");
                Instruments.Tap("Download Log & Create Report");

                ReadingModel reading = Instruments.Report();
                // The CO2 model stores each sample as a CO2 value and the CO model as a CO value.
                Assert.Equal(new double[] { 800.5, 820.25 }, reading.subReadings.Select(sub => sName.StartsWith("SP1000") ? sub.dCO2ReadingPPM : sub.dCOReadingPPM));
                // Sample 1 is two 5 s intervals after the logger start time.
                Assert.Equal(new DateTime(2026, 3, 5, 9, 30, 10), reading.subReadings[1].dtDateTimeReadingTaken);
            }
            finally
            {
                CultureInfo.CurrentCulture = cultureBefore;
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public void StartingOverAnUndownloadedLogAsksFirstAndNoKeepsIt()
        {
            SimulatedDevice device = Instruments.Start("SP1000-12345", "FW:1.00-LOG");
            // L:3 means data is on the logger, so Start Logging asks before going on.
            FakeLogger logger = new FakeLogger(device, "L:3 D:2026/03/05 T:09/30/00 I:00/00/05 B:720 x");
            Instruments.Live(device, "812");
            Instruments.Connect(0);
            Instruments.Tab("Logger");
            DateTime dtEnd = DateTime.Now.AddHours(1).AddSeconds(30);
            TestPhone.Run("type " + Screen.Items().Single(item => item.sKind == "DatePicker").sText + " " + dtEnd.ToString("yyyy-MM-dd"));
            TestPhone.Run("type " + Screen.Items().Single(item => item.sKind == "TimePicker").sText + " " + dtEnd.ToString("HH:mm"));
            // This is the command count before Start Logging; after No it must not change.
            int iCommands = logger.listCommands.Count;

            Instruments.Tap("Start Logging");
            Instruments.Answer("overwrite any logged data", "No");
            Instruments.Until(() => false, 600);
            Assert.Equal(iCommands, logger.listCommands.Count);
            Assert.True(Instruments.Shows("Start Logging"));
        }

        [Fact]
        public void Sp700InitialisingShowsThePurgeWaitThenTheLiveCoReport()
        {
            SimulatedDevice device = Instruments.Start("SP700-777", "FW:1.00");
            Instruments.Live(device, "Initializing");
            Instruments.Connect(0);
            // Readings of "Initializing" bring up a popup with the wait text.
            Assert.True(Instruments.Until(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any() && Instruments.Shows("Initialising, Please Wait")));

            Instruments.Live(device, "12");
            // A numeric reading closes the popup.
            Assert.True(Instruments.Until(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any()));
            Instruments.WaitFor("12");
            Instruments.Tap("Create Report");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(12, reading.dCOReadingPPM);
            Assert.Equal(READINGTYPE.LIVECO, reading.readingType);
        }

        /// <summary>
        /// Starts a one-minute ambient test on the monitor's tab at 5 PPM, then lets it see 9 PPM; returns the monitor.
        /// </summary>
        private static SimulatedDevice StartAmbientTestFrom5To9PPM(string sName, string sTab)
        {
            SimulatedDevice device = Instruments.Start(sName, "FW:1.00");
            Instruments.Live(device, "5");
            Instruments.Connect(0);
            Instruments.Tab(sTab);
            TestPhone.Run("pick TimerPicker 1 min");
            Instruments.Tap("Start Test");
            // After the first tick four labels read 5. The reading then becomes 9, and the wait
            // lasts until two labels show it.
            Assert.True(Instruments.Until(() => Instruments.Count("5 PPM") == 4));
            Instruments.Live(device, "9");
            Assert.True(Instruments.Until(() => Instruments.Count("9 PPM") == 2));
            return device;
        }

        [Fact]
        public void Sp700AmbientTestKeepsMinMaxAndAverage()
        {
            SimulatedDevice device = StartAmbientTestFrom5To9PPM("SP700-777", "Ambient CO");
            // Ticks while the monitor initialises (its reading unreadable) add no sample.
            Instruments.Live(device, "Initializing");
            // Seven rounds of "Initializing" are pushed while the test runs.
            Instruments.Until(() => false, 2100);
            Instruments.Live(device, "9");
            // This waits until no popup is open before tapping Stop Test.
            Assert.True(Instruments.Until(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any()));

            Instruments.Tap("Stop Test");
            Instruments.Answer("Cancel Test", "Yes");
            // Stop Test asks to cancel. The screen then shows "Cancelled", and Create Report
            // builds an ambient report from what the test saw.
            Instruments.WaitFor("Cancelled");
            Instruments.Tap("Create Report");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(READINGTYPE.AMBIENTCO, reading.readingType);
            Assert.Equal(5, reading.dTotalMinAmbientCOReadingPPM);
            Assert.Equal(9, reading.dTotalMaxAmbientCOReadingPPM);
            // A minimum of 5, a maximum of 9 and an average between them show that the
            // "Initializing" ticks added no sample outside that range.
            Assert.InRange(reading.dTotalAverageAmbientCOReadingPPM, 5.1, 8.9);
        }

        /// <summary>
        /// A test cancelled and started again before the next tick leaves one timer: the average is the new test's alone.
        /// </summary>
        [Theory]
        [InlineData("SP1000-12345", "Ambient CO2")]
        [InlineData("SP700-777", "Ambient CO")]
        public void AmbientTestStartedAgainAtOnceAveragesOnlyItsOwnSamples(string sName, string sTab)
        {
            StartAmbientTestFrom5To9PPM(sName, sTab);

            Instruments.Tap("Stop Test");
            Instruments.Answer("Cancel Test", "Yes");
            // The test is started again at once, before the old test's next tick.
            Instruments.Tap("Start Test");
            // For 4 s no average of 6, 7 or 8 may appear, since a mix of the old 5 samples with
            // new 9 ones would show one. Assert.False passes when Until times out.
            Assert.False(Instruments.Until(() => Instruments.Shows("6 PPM") || Instruments.Shows("7 PPM") || Instruments.Shows("8 PPM"), 4000), Screen.Show());
            // Four labels read 9, as after a first tick.
            Assert.Equal(4, Instruments.Count("9 PPM"));
        }

        [Fact]
        public void Sp700LoggerDownloadMakesAReport()
        {
            SimulatedDevice device = Instruments.Start("SP700-777", "FW:1.00-LOG");
            // The info gives a one-minute interval and two logs.
            FakeLogger logger = new FakeLogger(device, "L:2 D:2026/12/13 T:10/00/00 I:00/01/00 B:5000 x");
            logger.asData = new[] { "0:3 1:4" };
            Instruments.Live(device, "5");
            Instruments.Connect(0);
            Instruments.Tab("Logger");
            Instruments.Tap("Download Log & Create Report");

            ReadingModel reading = Instruments.Report();
            Assert.Equal(new double[] { 3, 4 }, reading.subReadings.Select(sub => sub.dCOReadingPPM));
            // Sample 1 is two one-minute intervals after the logger start time.
            Assert.Equal(new DateTime(2026, 12, 13, 10, 2, 0), reading.subReadings[1].dtDateTimeReadingTaken);
            // (3 + 4) / 2 = 3.5.
            Assert.Equal(3.5, reading.dLoggerAverageCOReadingPPM);
        }
    }
}
