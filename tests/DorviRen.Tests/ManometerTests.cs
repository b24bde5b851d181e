/*
 * Drives the app through a simulated phone and radio to check manometer behaviour: a simulated
 * device is added and chosen on the scan page, then it pushes text to its characteristics while
 * the phone runs until a condition on the screen or the report holds. ScanAndChoose starts a new
 * app and hands over to ChooseOnScanPage, which a test that first changed settings calls directly.
 * RunWhileSending mixes pushes with short runs of the phone, so the device never stays silent long
 * enough to count as lost. The send lambdas capture the reading variable, so reassigning it
 * changes what later pushes carry.
 */
using System;
using System.Linq;
using PhoneHost;
using Plugin.BLE;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The 608BT and SP620 manometers, chosen on the scan page: live pressure, working pressure and their reports.
    /// </summary>
    public class ManometerTests
    {
        #region GUIDs
        /// <summary>
        /// Service and characteristic identifiers the simulated devices push units, readings and
        /// battery level through; each push pairs a characteristic with its own device's service.
        /// </summary>
        public static readonly Guid guidSP620Service = new Guid("BA2CC24B-9BA4-4316-A285-6687FFC3B6AE");
        public static readonly Guid guidSP620Reading = new Guid("F758E745-300F-4F56-9D66-DABCE7CC05A3");
        public static readonly Guid guidSP620Units = new Guid("D9987261-696F-4C67-B325-0EF17529BB2B");
        public static readonly Guid guid608Service = new Guid("C7018FC1-CAE7-423A-BE71-FB6CF979C131");
        public static readonly Guid guid608Reading = new Guid("C945D578-61E8-4511-BF0F-EF7E6F9DE7EA");
        public static readonly Guid guid608Units = new Guid("5009C775-71D3-455D-B705-A1A5F7070610");
        public static readonly Guid guid608Battery = new Guid("75C48BA5-2560-4CF8-9C6C-D218A3937D15");
        #endregion

        #region Helpers
        /// <summary>
        /// Starts the app with one device in range, scans and chooses it.
        /// </summary>
        public static SimulatedDevice ScanAndChoose(string sAdvertisedName, Action<SimulatedDevice> actionBeforeChoosing = null)
        {
            // A new app on each call, so device lists and state from an earlier test do not carry
            // over.
            TestPhone.CreateApp();
            return ChooseOnScanPage(sAdvertisedName, actionBeforeChoosing);
        }

        /// <summary>
        /// From the main menu: brings one device in range, scans and chooses it.
        /// </summary>
        public static SimulatedDevice ChooseOnScanPage(string sAdvertisedName, Action<SimulatedDevice> actionBeforeChoosing = null)
        {
            // Each call gives the device a new random Guid alongside its advertised name.
            SimulatedDevice device = SimulatedRadio.AddDevice(sAdvertisedName, Guid.NewGuid());
            // The hook runs before scanning, so values pushed here are already in place when the
            // device is chosen.
            actionBeforeChoosing?.Invoke(device);
            TestPhone.Run("tap Tap to start Scanning for OBDELIA Smart Instruments");
            // Waits up to 3000 ms for the first scan row; the test fails here if no device shows
            // up.
            Assert.True(Phone.RunUntil(() => Screen.Items().Any(item => item.sName == "ListName[0]"), 3000));
            TestPhone.Run("tap ListName[0]");
            return device;
        }

        /// <summary>
        /// Runs the phone until bDone, with the device sending its reading every 300 ms the way a manometer does (a
        /// silent device counts as lost after 2 s).
        /// </summary>
        public static bool RunWhileSending(Func<bool> bDone, Action actionSend, int iTimeoutMs = 5000)
        {
            // Steps in 300 ms slices: with the default 5000 ms that is 17 slices (0, 300 … 4800),
            // so the phone runs up to 5100 ms in all.
            for (int iMs = 0; iMs < iTimeoutMs; iMs += 300)
            {
                // A reading goes out before each slice, so one arrives about every 300 ms, well
                // inside the 2 s silence limit.
                actionSend();
                // Returns as soon as bDone holds within the slice; otherwise the next slice sends
                // again.
                if (Phone.RunUntil(bDone, 300))
                {
                    return true;
                }
            }
            // bDone never held in time; callers wrap this in Assert.True.
            return false;
        }

        private static bool Shows(string sText)
        {
            return Screen.Items().Any(item => item.sText == sText);
        }

        /// <summary>
        /// Read afresh on each access, so polling loops see the report once the view model has
        /// built it.
        /// </summary>
        private static string Report => DorviRen.App.VMLocator.ViewReportVM.sHTMLReport;

        /// <summary>
        /// The colour of the frame the reading sits in.
        /// </summary>
        private static Color ReadingBackground(string sReading)
        {
            // First throws if no item shows exactly this text.
            Element element = Screen.Items().First(item => item.sText == sReading).element;
            // Walks up the parents to the enclosing Frame, whose background is the colour the
            // tests assert.
            while (!(element is Frame))
            {
                element = element.Parent;
            }
            return ((Frame)element).BackgroundColor;
        }
        #endregion

        [Fact]
        public void SP620LivePressureZeroUnitsAndReport()
        {
            SimulatedDevice device = ScanAndChoose("SP620-40123");
            device.PushText(guidSP620Service, guidSP620Units, "mBar");
            string sReading = "1.50";
            Action actionSend = () => device.PushText(guidSP620Service, guidSP620Reading, sReading);
            Assert.True(RunWhileSending(() => Shows("1.50"), actionSend));

            TestPhone.Run("tap Zero Reading");
            sReading = "21.50";
            // Zeroed at 1.50, a sent 21.50 shows as 20.00: the 1.50 offset is taken off.
            Assert.True(RunWhileSending(() => Shows("20.00"), actionSend));

            // Tapping the reading moves on to the next unit, here inH2O.
            TestPhone.Run("tap 20.00");
            Assert.True(RunWhileSending(() => Shows("inH2O"), actionSend));

            TestPhone.Run("tap Create Report");
            Assert.True(Phone.RunUntil(() => Report.Contains("Live Pressure Report")));
            // The zeroed 20.00 mBar appears in the report as 8.03 inH2O.
            Assert.Contains(">8.03 inH2O<", Report);

            // Back on the manometer the readings go on.
            TestPhone.Run("tap < Back");
            sReading = "26.50";
            // 26.50 less the 1.50 offset is 25.00 mBar, shown as 10.04 inH2O, so both the zero and
            // the unit survive the trip to the report.
            Assert.True(RunWhileSending(() => Shows("10.04"), actionSend));
        }

        [Fact]
        public void UnitTapAfterMH2OGoesOnToHPa()
        {
            TestPhone.CreateApp();
            AppStartTests.TapImage("gear.png");
            AppStartTests.TapImage("units.png");
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is DorviRen.Pages.SettingsUnitsContentPage));
            TestPhone.Run("pick pickerPressureUnits mH2O");
            TestPhone.Run("back");
            TestPhone.Run("back");
            // ChooseOnScanPage rather than ScanAndChoose, which would start a new app after the
            // unit was picked.
            SimulatedDevice device = ChooseOnScanPage("SP620-40123");
            device.PushText(guidSP620Service, guidSP620Units, "mBar");
            Action actionSend = () => device.PushText(guidSP620Service, guidSP620Reading, "21.15");
            // 21.15 mBar shows as 0.2 in mH2O.
            Assert.True(RunWhileSending(() => Shows("0.2") && Shows("mH2O"), actionSend));

            // The last unit of the cycle: hPa, the same number as mBar.
            TestPhone.Run("tap 0.2");
            Assert.True(RunWhileSending(() => Shows("21.15") && Shows("hPa"), actionSend));
        }

        [Fact]
        public void WorkingPressureAgainstTheChosenStandardAndReport()
        {
            SimulatedDevice device = ScanAndChoose("SP620-40123");
            Action actionSend = () => device.PushText(guidSP620Service, guidSP620Reading, "18.70");
            TestPhone.Run("tab Working Pressure");
            Assert.True(RunWhileSending(() => Shows("18.70"), actionSend));
            Assert.True(Shows("Standard: BS6400 (19 to 23 mBar)"));
            // 18.70 is below the BS6400 range of 19 to 23 mBar, so its frame is red.
            Assert.Equal(Color.Red, ReadingBackground("18.70"));

            TestPhone.Run("tap Standard: BS6400 (19 to 23 mBar)");
            // Tapping the standard moves on to IGEM 13, whose 18.5 lower bound takes in 18.70;
            // polled while sending because the colour changes on the screen only after it is
            // re-rendered.
            Assert.True(RunWhileSending(() => Shows("Standard: IGEM 13 (18.5 to 23 mBar)") && ReadingBackground("18.70") == Color.Green, actionSend));

            TestPhone.Run("tap Create Report");
            Assert.True(RunWhileSending(() => Report.Contains("Working Pressure Report"), actionSend));
            Assert.Contains("color:green\">18.70 mBar<", Report);
            Assert.Contains("IGEM 13", Report);
        }

        [Fact]
        public void BT608ReadingInItsOwnUnitsWithBatteryAndAdvertisedSerial()
        {
            SimulatedDevice device = ScanAndChoose("608BT-60811", deviceChosen =>
            {
                // The units text keeps the device's own spelling, which the screen is expected to
                // show unchanged.
                deviceChosen.PushText(guid608Service, guid608Units, "inH20");
                deviceChosen.PushText(guid608Service, guid608Battery, "40");
            });
            Action actionSend = () => device.PushText(guid608Service, guid608Reading, "8.00");
            // 8 inH2O is 19.93 mBar: shown in mBar, and as the device sends it.
            Assert.True(RunWhileSending(() => Shows("19.93") && Shows("8.00 inH20"), actionSend));
            Assert.True(Shows("40%"));
            // This device gets no Zero Reading button.
            Assert.False(Shows("Zero Reading"));

            TestPhone.Run("tap Create Report");
            Assert.True(RunWhileSending(() => Report.Contains("Live Pressure Report"), actionSend));
            // The number after the dash in the advertised name appears in the report.
            Assert.Contains(">60811<", Report);
        }

        [Theory]
        [InlineData("Yes")]
        [InlineData("No")]
        public void LostManometerReconnectsOrGoesBack(string sAnswer)
        {
            SimulatedDevice device = ScanAndChoose("SP620-40123");
            // Readings stop after this wait, so the device falls silent for the lost-link check
            // below.
            Assert.True(RunWhileSending(() => Shows("20.00"), () => device.PushText(guidSP620Service, guidSP620Reading, "20.00")));

            // The manometer falls silent: after 2 s without a reading the link counts as lost.
            Assert.True(Phone.RunUntil(() => StandIns.OpenDialogs().Any(sDialog => sDialog.Contains("Connection has been lost")), 5000));
            TestPhone.Run("answer " + sAnswer);
            if (sAnswer == "Yes")
            {
                // On Yes the device reconnects and a new reading reaches the screen.
                Assert.True(RunWhileSending(() => device.State == Plugin.BLE.Abstractions.DeviceState.Connected && Shows("21.00"), () => device.PushText(guidSP620Service, guidSP620Reading, "21.00")));
            }
            else
            {
                // On No the app returns to the scan page and leaves the device disconnected.
                Assert.True(Phone.RunUntil(() => Phone.PagePath().Last() is DorviRen.Pages.ScanPage));
                Assert.Equal(Plugin.BLE.Abstractions.DeviceState.Disconnected, device.State);
            }
        }
    }
}
