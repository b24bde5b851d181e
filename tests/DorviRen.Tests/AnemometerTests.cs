using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// An instrument in range of a fresh phone, chosen on the scan page as a user does, and kept talking once it
    /// has a reading: the reading goes out again every half second, as a real one keeps notifying (the view
    /// models give up on a device silent for 2 s).
    /// </summary>
    internal sealed class Instrument
    {
        #region Fields
        public static readonly Guid guidReadingService = new Guid("ba2cc24b-9ba4-4316-a285-6687ffc3b6ae");
        public static readonly Guid guidReading = new Guid("f758e745-300f-4f56-9d66-dabce7cc05a3");

        public SimulatedDevice device;
        private Guid guidService;
        private Guid guidCharacteristic;
        private string sReading;
        #endregion

        /// <summary>
        /// Starts the app, adds "NAME-SERIAL", lets prepare set up the device, taps Scan and the device's row, and
        /// waits until the app listens to the reading and has closed its connecting dialogs. A first reading, if
        /// given, then goes out and keeps going out.
        /// </summary>
        public static Instrument Connect(string sName, Guid guidService, Guid guidCharacteristic, string sFirstReading, Action<Instrument> prepare = null)
        {
            TestPhone.CreateApp();
            Instrument instrument = new Instrument { guidService = guidService, guidCharacteristic = guidCharacteristic };
            instrument.device = SimulatedRadio.AddDevice(sName, Guid.NewGuid());
            prepare?.Invoke(instrument);
            List<PendingDialog> listDialogsBefore = UserDialogs.OpenDialogs.ToList();
            TestPhone.Run("tap Tap to start Scanning for OBDELIA Smart Instruments");
            Assert.True(Phone.RunUntil(() => Shows("ListName[0]")));
            TestPhone.Run("tap ListName[0]");
            Assert.True(Phone.RunUntil(() => instrument.device.State == DeviceState.Connected && instrument.device.FindCharacteristic(guidCharacteristic)?.IsUpdating == true));
            if (sFirstReading != null)
            {
                instrument.KeepSending(sFirstReading);
            }
            Assert.True(Phone.RunUntil(() => !UserDialogs.OpenDialogs.Except(listDialogsBefore).Any()), Screen.Show());
            return instrument;
        }

        /// <summary>
        /// Sends the reading now and every half second after, while the device stays connected.
        /// </summary>
        public void KeepSending(string sText)
        {
            Send(sText);
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                device.PushText(guidService, guidCharacteristic, sReading);
                return device.State == DeviceState.Connected;
            });
        }

        /// <summary>
        /// The device's next reading (sent now and then repeated).
        /// </summary>
        public void Send(string sText)
        {
            sReading = sText;
            device.PushText(guidService, guidCharacteristic, sText);
        }

        /// <summary>
        /// True when an item of the screen has this name or this text.
        /// </summary>
        public static bool Shows(string sNameOrText)
        {
            return Screen.Find(sNameOrText, item => true) != null;
        }

        /// <summary>
        /// The text of the item just before the one with this text (a reading before its unit).
        /// </summary>
        public static string ValueBefore(string sUnit)
        {
            List<ScreenItem> listItems = Screen.Items();
            return listItems[listItems.FindIndex(item => item.sText == sUnit) - 1].sText;
        }

        /// <summary>
        /// Waits until the screen shows the text; fails the test if it never does.
        /// </summary>
        public static void WaitFor(string sText, int iTimeoutMs = 5000)
        {
            Assert.True(Phone.RunUntil(() => Shows(sText), iTimeoutMs), "never shown: " + sText + Environment.NewLine + Screen.Show());
        }

        /// <summary>
        /// Taps the report's Email button and answers the CSV report the message carries.
        /// </summary>
        public static string EmailedCsv()
        {
            WaitFor("Email");
            string sBefore = Xamarin.Essentials.Email.LastMessageDirectory;
            TestPhone.Run("tap Email");
            Assert.True(Phone.RunUntil(() => Xamarin.Essentials.Email.LastMessageDirectory != sBefore));
            return File.ReadAllText(Directory.GetFiles(Xamarin.Essentials.Email.LastMessageDirectory, "*.csv").Single());
        }
    }

    /// <summary>
    /// The SP555 and SP565 anemometers: duct, live velocity and volume flow, the log, the averages and their reports.
    /// </summary>
    public class AnemometerTests
    {
        /// <summary>
        /// Taps a duct size button and sets the length in its popup.
        /// </summary>
        private static void EnterLength(string sButton, string sLength)
        {
            TestPhone.Run("tap " + sButton);
            Instrument.WaitFor("InputEntry");
            TestPhone.Run("type InputEntry " + sLength);
            TestPhone.Run("tap Set");
            Assert.True(Phone.RunUntil(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0));
        }

        private static Instrument ConnectWithRectangularDuct(string sName)
        {
            Instrument anemometer = Instrument.Connect(sName, Instrument.guidReadingService, Instrument.guidReading, "5.0,21.5");
            TestPhone.Run("tab 1");
            EnterLength("Width 0.00 cm", "30");
            EnterLength("Height 0.00 cm", "20");
            Instrument.WaitFor("635.66");
            return anemometer;
        }

        [Fact]
        public void LiveVolumeFlowFollowsTheVelocityOfTheSameRefresh()
        {
            Instrument anemometer = ConnectWithRectangularDuct("SP555-1001");
            TestPhone.Run("tab 0");
            anemometer.Send("7.0,22.0");
            Instrument.WaitFor("7.0");

            // 0.06 m² at 7 m/s, in the same refresh as the velocity.
            Assert.True(Instrument.Shows("889.93"), Screen.Show());
            Assert.True(Instrument.Shows("22.0"));
        }

        [Fact]
        public void LiveReportListsTheLoggedReadingsWithTheDuct()
        {
            Instrument anemometer = ConnectWithRectangularDuct("SP555-1002");
            TestPhone.Run("tab 0");
            TestPhone.Run("tap Add To Log");
            anemometer.Send("7.0,22.0");
            Instrument.WaitFor("889.93");
            TestPhone.Run("tap Add To Log (1)");
            TestPhone.Run("tap Create Report");

            string sCsv = Instrument.EmailedCsv();
            Assert.Contains("- Live Anemometer Report -", sCsv);
            Assert.Contains("Duct Width (cm),30.00", sCsv);
            Assert.Contains(",635.66,5.0,21.5", sCsv);
            Assert.Contains(",889.93,7.0,22.0", sCsv);
        }

        /// <summary>
        /// A point logged before the test stays out of the average and its count.
        /// </summary>
        [Theory]
        [InlineData("SP555-1006")]
        [InlineData("SP565-2001")]
        public void MultiAverageReportCarriesTheSupplyAirDuctAndTheAveragesOfItsOwnSamples(string sName)
        {
            Instrument anemometer = ConnectWithRectangularDuct(sName);
            TestPhone.Run("tab 0");
            TestPhone.Run("tap Add To Log");
            TestPhone.Run("tab 1");
            TestPhone.Run("tap Supply Air");
            TestPhone.Run("tap Start Test");
            anemometer.Send("4.0,20.0");
            Instrument.WaitFor("508.53");
            TestPhone.Run("tap Add To Average");
            anemometer.Send("6.0,20.0");
            Instrument.WaitFor("762.80");
            TestPhone.Run("tap Add To Average (1)");
            Instrument.WaitFor("Average Volume Flow (2)");
            TestPhone.Run("tap Stop Test");
            TestPhone.Run("tap Create Report");

            string sCsv = Instrument.EmailedCsv();
            Assert.Contains(sName.Substring(0, 5), sCsv);
            Assert.Contains("Duct Flow,Supply Air", sCsv);
            Assert.Contains("Average Volume Flow,635.66 CFM", sCsv);
            Assert.Contains("Average Velocity,5.0 m/s", sCsv);
            Assert.Contains("Averages calculated from 2 readings", sCsv);
        }

        /// <summary>
        /// Pause then Continue before the next sample is due leaves one sampling timer.
        /// </summary>
        [Theory]
        [InlineData("SP555-1003")]
        [InlineData("SP565-2003")]
        public void TimedAverageSamplesARoundDuctUntilStopped(string sName)
        {
            Instrument anemometer = Instrument.Connect(sName, Instrument.guidReadingService, Instrument.guidReading, "4.0,20.0");
            TestPhone.Run("tab 2");
            TestPhone.Run("tap Round");
            EnterLength("Diameter 0.00 cm", "25");
            Instrument.WaitFor("416.04");
            TestPhone.Run("tap Start Test");
            Instrument.WaitFor("Average Velocity (1)");
            TestPhone.Run("tap Pause");
            TestPhone.Run("tap Continue");
            anemometer.Send("6.0,20.0");
            Instrument.WaitFor("Average Velocity (2)");
            TestPhone.Run("wait 1000");
            Assert.True(Instrument.Shows("Average Velocity (2)"), Screen.Show());
            TestPhone.Run("tap Stop Test");
            TestPhone.Run("tap Create Report");

            string sCsv = Instrument.EmailedCsv();
            Assert.Contains("- Volume Flow (Timed Average) Report -", sCsv);
            Assert.Contains("Duct Geomtry,Round", sCsv);
            Assert.Contains("Duct Diameter (cm),25.00", sCsv);
            Assert.Contains("Average Volume Flow,520.05 CFM", sCsv);
            Assert.Contains("Average Velocity,5.0 m/s", sCsv);
        }

        /// <summary>
        /// Each row shows the duct it was logged with, and "----" for a value the probe did not give.
        /// </summary>
        [Fact]
        public void LoggedReadingsShowTheirOwnDuctAndAreDeletedOneByOneAndAllTogether()
        {
            Instrument anemometer = ConnectWithRectangularDuct("SP565-2002");
            TestPhone.Run("tab 0");
            TestPhone.Run("tap Add To Log");
            anemometer.Send("5.0");
            Assert.True(Phone.RunUntil(() => Instrument.ValueBefore("CFM") == "----"));
            TestPhone.Run("tap Add To Log (1)");
            TestPhone.Run("tab 1");
            // The units button converts the typed length: 40 cm is 0.40 m, and round all four units 40 cm again.
            TestPhone.Run("tap Width 30.00 cm");
            Instrument.WaitFor("InputEntry");
            TestPhone.Run("type InputEntry 40");
            TestPhone.Run("tap UnitsButton");
            Assert.Contains("Entry InputEntry: 0.40", TestPhone.Run("show"));
            TestPhone.Run("tap UnitsButton");
            TestPhone.Run("tap UnitsButton");
            TestPhone.Run("tap UnitsButton");
            TestPhone.Run("tap Set");
            Instrument.WaitFor("Width 40.00 cm");
            TestPhone.Run("tab 0");
            TestPhone.Run("tap Add To Log (2)");
            TestPhone.Run("tap View");
            Instrument.WaitFor("list[2]");
            string sRows = TestPhone.Run("show");
            Assert.Matches(@"list\[0\]: .*\| Width: 30\.00 cm \|", sRows);
            Assert.Contains("| Volume Flow: ---- CFM | Velocity: ---- m/s | Temperature: ---- °C |", sRows);
            TestPhone.Run("tap list[0]");
            TestPhone.Run("answer Yes");
            Assert.False(Instrument.Shows("list[2]"));
            TestPhone.Run("back");
            Instrument.WaitFor("Add To Log (2)");

            TestPhone.Run("tap View");
            TestPhone.Run("tap Delete All");
            TestPhone.Run("answer Yes");
            Instrument.WaitFor("Add To Log");
            Assert.False(Instrument.Shows("list[0]"));
        }

        [Theory]
        [InlineData("5.0", "----", "----")]
        [InlineData("5.0,21.5,3", "----", "----")]
        [InlineData("fast,21.5", "----", "21.5")]
        [InlineData("5.0,warm", "5.0", "----")]
        public void AReadingThatIsNotVelocityAndTemperatureShowsNoVolumeFlow(string sReading, string sVelocity, string sTemperature)
        {
            Instrument anemometer = ConnectWithRectangularDuct("SP555-1004");
            TestPhone.Run("tab 0");
            anemometer.Send(sReading);
            Assert.True(Phone.RunUntil(() => Instrument.ValueBefore("CFM") == "----"));
            Assert.Equal(sVelocity, Instrument.ValueBefore("m/s"));
            Assert.Equal(sTemperature, Instrument.ValueBefore("°C"));
        }

        [Fact]
        public void ExitTestAsksBeforeItDropsTheSamples()
        {
            ConnectWithRectangularDuct("SP555-1005");
            TestPhone.Run("tap Start Test");
            TestPhone.Run("tap Add To Average");
            TestPhone.Run("tap Stop Test");
            TestPhone.Run("tap Exit Test");
            TestPhone.Run("answer No");
            Assert.True(Instrument.Shows("Average Volume Flow (1)"));
            Assert.DoesNotContain("Live Anemometer", TestPhone.Run("show"));

            TestPhone.Run("tap Exit Test");
            TestPhone.Run("answer Yes");
            Instrument.WaitFor("Start Test");
            Assert.True(Instrument.Shows("Average Volume Flow"));
            Assert.Contains("tabs: 0 Live Anemometer | 1* Multi Average | 2 Timed Average", TestPhone.Run("show"));
        }
    }
}
