/*
 * Tests drive a simulated flue gas analyser through the phone app and check what the screens and
 * HTML reports show. The nested Analyser holds the text of each reading and pushes it again on
 * every tick of a wait loop, so tests change a field and then wait for the screen to catch up.
 * Connect scans, chooses the analyser and waits for its first O2 reading; Shows, Cell and Report
 * then read the visible items, a reading's grid cell and the latest report. Tests that also use
 * manometers, dialogs or a comma-decimal culture add their own send actions or restore shared
 * state afterwards.
 */
using System;
using System.Globalization;
using System.Linq;
using PhoneHost;
using Plugin.BLE;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The DC710/DC711 flue gas analyser: live flue gas readings, the pump, ambient CO, temperature difference,
    /// manometers on the FGA screen, the DC711 model query, and the reports.
    /// </summary>
    public class FlueGasAnalyserTests
    {
        #region GUIDs
        /// <summary>
        /// Service and characteristic ids the simulated analyser pushes readings on and the app
        /// writes commands to; they must match the ids the app subscribes to, or no reading reaches
        /// the screen.
        /// </summary>
        private static readonly Guid guidService = new Guid("fa4935cf-3b82-44b6-bd4f-575ea5294300");
        private static readonly Guid guidO2 = new Guid("cb8fed4c-1c37-4245-81b4-ddf6953034ff");
        private static readonly Guid guidCO = new Guid("4a61b9c4-cf0d-4910-90f4-58727949c64a");
        private static readonly Guid guidNO = new Guid("1e454a94-1b99-4e83-88ea-6ec59644818b");
        private static readonly Guid guidPressure = new Guid("bc5c00db-4c53-4cc8-ac63-d7a694603b38");
        private static readonly Guid guidT1 = new Guid("64ecb722-d523-4ed5-8460-a40a6ae3981e");
        private static readonly Guid guidT2 = new Guid("5f0c3328-b29e-4633-ac75-f07099dca600");
        private static readonly Guid guidNextCalibration = new Guid("5558181f-c281-4c0a-8dec-9f18e3a597fd");
        private static readonly Guid guidPumpControl = new Guid("89b5f6f6-35b8-43d9-8c75-a45f3a28cab2");
        private static readonly Guid guidPumpRunning = new Guid("53427144-ba66-4307-ba31-616ba296d26f");
        private static readonly Guid guidPumpFlow = new Guid("63e3783f-1bdb-42a7-834d-319f0a33ac90");
        /// <summary>
        /// The model query and its reply use this separate service, not the readings service above.
        /// </summary>
        private static readonly Guid guidFactoryService = new Guid("ec3bcf6b-0a4d-4aa3-b2b6-fb803a8f5b10");
        private static readonly Guid guidFactory = new Guid("98bf25f7-f196-458a-8bf9-c2fb8fb168be");
        #endregion

        #region Helpers
        /// <summary>
        /// The analyser's gas and temperature values, sent again on every Send as the device does.
        /// </summary>
        private class Analyser
        {
            /// <summary>
            /// Set once on creation, from the scan that chose the analyser; Send and every test
            /// push and read through it.
            /// </summary>
            public SimulatedDevice device;
            public string sO2 = "3.5";
            public string sCO = "45";
            public string sT1 = "180.5";
            public string sT2 = "20.0";
            /// <summary>
            /// The DC711's own pressure sensor, in mBar.
            /// </summary>
            public string sPressure = null;

            /// <summary>
            /// Pushes every reading again, so a field changed between waits shows up on the next
            /// tick with no other call.
            /// </summary>
            public void Send()
            {
                if (sPressure != null)
                {
                    device.PushText(guidService, guidPressure, sPressure);
                }
                device.PushText(guidService, guidO2, sO2);
                device.PushText(guidService, guidCO, sCO);
                device.PushText(guidService, guidT1, sT1);
                device.PushText(guidService, guidT2, sT2);
            }

            /// <summary>
            /// Hands Send to ManometerTests.RunWhileSending as the action repeated while bDone is
            /// polled, and returns that helper's result. Tests wrap it in Assert.True when the
            /// condition must come true, and ignore it when they only need time to pass.
            /// </summary>
            public bool RunUntil(Func<bool> bDone, int iTimeoutMs = 5000)
            {
                return ManometerTests.RunWhileSending(bDone, Send, iTimeoutMs);
            }
        }

        /// <summary>
        /// Scans, chooses the analyser and waits for the FGA tab to show its readings.
        /// </summary>
        private static Analyser Connect(string sAdvertisedName = "DC710-5555", Action<SimulatedDevice> actionBeforeChoosing = null)
        {
            // actionBeforeChoosing runs on the simulated device before the app picks it, so
            // handlers such as a model-query reply are in place before the first command arrives.
            Analyser analyser = new Analyser { device = ManometerTests.ScanAndChoose(sAdvertisedName, actionBeforeChoosing) };
            // "3.5 %" is the default sO2, so this waits until the analyser's first readings reach
            // the FGA screen.
            Assert.True(analyser.RunUntil(() => Shows("3.5 %")));
            return analyser;
        }

        private static bool Shows(string sText)
        {
            // Matches the whole text of an item, so "20%" and "20 %" are different readings.
            return Screen.Items().Any(item => item.sText == sText);
        }

        /// <summary>
        /// Row and column of the reading's place in the FGA grid.
        /// </summary>
        private static (int, int) Cell(string sReading)
        {
            // Single throws if the text is missing or shown more than once, so the test fails
            // rather than checking the wrong element.
            Element element = Screen.Items().Single(item => item.sText == sReading).element;
            // Climbs from the label until its parent is a grid with exactly two columns and more
            // than two rows, taken as the readings grid; the row and column read below belong to
            // that grid's direct child, not to the label.
            while (!(element.Parent is Grid grid && grid.ColumnDefinitions.Count == 2 && grid.RowDefinitions.Count > 2))
            {
                element = element.Parent;
            }
            return (Grid.GetRow((BindableObject)element), Grid.GetColumn((BindableObject)element));
        }

        /// <summary>
        /// Reads the HTML the report view model holds, so a test polls it after tapping Create
        /// Report until the expected heading appears.
        /// </summary>
        private static string Report => DorviRen.App.VMLocator.ViewReportVM.sHTMLReport;
        #endregion

        [Fact]
        public void FlueGasReadingsAndReport()
        {
            Analyser analyser = Connect();
            // 93.66 % is the net efficiency from the default readings. The net temperature 160.5
            // °C is T1 minus T2 (180.5 − 20.0), and the ratio 0.0005 is CO over CO2 (45 ppm / 9.9
            // % ≈ 0.00045, rounded to four places).
            Assert.True(analyser.RunUntil(() => Shows("93.66 %")));
            Assert.True(Shows("45 PPM") && Shows("9.9 %") && Shows("0.0005") && Shows("20%") && Shows("160.5 °C"));

            // LPG (propane) takes its own K1 (net 0.45) and K2 (13.79), then natural gas again.
            TestPhone.Run("pick -#1 LPG");
            Assert.True(analyser.RunUntil(() => Shows("93.70 %") && Shows("11.5 %")), Screen.Show());
            TestPhone.Run("pick -#1 0");
            // Returns to natural gas, so the taps below start from the 93.66 % figure again.
            Assert.True(analyser.RunUntil(() => Shows("93.66 %")));

            // Taps: gross efficiency, temperatures in °F.
            TestPhone.Run("tap 93.66 %");
            // 180.5 °C × 9/5 + 32 = 356.9 °F.
            TestPhone.Run("tap 180.5 °C");
            Assert.True(analyser.RunUntil(() => Shows("Gross Efficiency") && Shows("82.90 %") && Shows("356.9 °F")));

            TestPhone.Run("tap Create Report");
            // The report's temperatures stay in °F: T2 20.0 °C is 68.0 °F, and it keeps the gross
            // efficiency label chosen by the tap.
            Assert.True(analyser.RunUntil(() => Report.Contains("Flue Gas Analysis Report")));
            foreach (string sLine in new[] { ">45 PPM<", ">9.9 %<", ">0.0005<", ">3.5 %<", ">20 %<", ">356.9 °F<", ">68.0 °F<", "Gross Efficiency:", ">82.90 %<" })
            {
                // The >…< pairs check the value as a whole element's text, not part of a longer
                // number.
                Assert.Contains(sLine, Report);
            }
        }

        [Fact]
        public void PumpStartsAndStopsOnlyInCleanAir()
        {
            Analyser analyser = Connect();
            // Returns only the text written to the pump control characteristic, in order, so the
            // asserts below check both the commands sent and their count.
            Func<string[]> pumpCommands = () => analyser.device.Written.Where(write => write.CharacteristicId == guidPumpControl).Select(write => write.Text).ToArray();

            TestPhone.Run("tap Start Pump");
            Assert.Equal(new[] { "CMD*PUMP=ON" }, pumpCommands());
            // Reports the pump as running, which is what turns the button into Stop Pump.
            analyser.device.PushValue(guidService, guidPumpRunning, new byte[] { 1 });
            Assert.True(analyser.RunUntil(() => Shows("Stop Pump")));

            // Still in flue gas (CO 45 ppm, O2 3.5 %): the pump can't be stopped.
            Assert.Contains("disabled", TestPhone.Run("tap Stop Pump"));
            // The refused tap wrote nothing, so the only command is still the first ON.
            Assert.Single(pumpCommands());

            analyser.sCO = "4";
            analyser.sO2 = "20.8";
            // CO 4 ppm with O2 at 20.8 % is taken as clean air; the wait on "4 PPM" makes sure the
            // new values arrived before Stop is tried.
            Assert.True(analyser.RunUntil(() => Shows("4 PPM")));
            TestPhone.Run("tap Stop Pump");
            Assert.Equal(new[] { "CMD*PUMP=ON", "CMD*PUMP=OFF" }, pumpCommands());
        }

        [Fact]
        public void AmbientCOTestKeepsMinMaxAverageForItsReport()
        {
            Analyser analyser = Connect();
            analyser.sCO = "2";
            TestPhone.Run("tab Ambient CO");
            Assert.True(analyser.RunUntil(() => Shows("2 PPM")));
            TestPhone.Run("tap Start Test");
            // The test runs with the pump on, and shows only its own tab until it ends.
            Assert.Contains(analyser.device.Written, write => write.CharacteristicId == guidPumpControl && write.Text == "CMD*PUMP=ON");
            // Only one tab is left on the tabbed page while the test runs.
            Assert.Equal(new[] { "Ambient CO" }, Phone.PagePath().OfType<TabbedPage>().Single().Children.Select(page => page.Title));
            // Live, minimum, maximum and average.
            Assert.True(analyser.RunUntil(() => Screen.Items().Count(item => item.sText == "2 PPM") == 4));
            analyser.sCO = "8";
            // After the change to 8 ppm the minimum stays at 2, so only two items are expected to
            // read "8 PPM".
            Assert.True(analyser.RunUntil(() => Screen.Items().Count(item => item.sText == "8 PPM") == 2));

            TestPhone.Run("tap Create Report");
            // Asked to cancel the running test first.
            Assert.StartsWith("answered Yes", TestPhone.Run("answer Yes"));
            // The report keeps both the 2 ppm minimum and the 8 ppm maximum that were seen.
            Assert.True(analyser.RunUntil(() => Report.Contains("Ambient CO")));
            Assert.Contains(">2 PPM<", Report);
            Assert.Contains(">8 PPM<", Report);
        }

        [Fact]
        public void DifferentialTemperatureReport()
        {
            Analyser analyser = Connect();
            analyser.sT1 = "65.0";
            analyser.sT2 = "41.5";
            TestPhone.Run("tab Differential Temperature");
            // 65.0 − 41.5 = 23.5 °C, T1 minus T2.
            Assert.True(analyser.RunUntil(() => Shows("23.5 °C")));

            TestPhone.Run("tap Create Report");
            Assert.True(analyser.RunUntil(() => Report.Contains("23.5 °C")));
            Assert.Contains("65.0 °C", Report);
            Assert.Contains("41.5 °C", Report);
        }

        [Theory]
        [InlineData("1", true)]
        [InlineData("2", false)]
        [InlineData("NO", false)]
        public void DC711ModelQueryShowsNitricOxideOnlyForNOModels(string sModelReply, bool bShowsNO)
        {
            // The DC711 answers the model query on the factory characteristic as the command arrives.
            Analyser analyser = Connect("DC711-7777", device => device.WriteReceived += (sender, write) =>
            {
                // Only the model query is answered, and the reply is pushed from within the write
                // handler, as soon as the command arrives.
                if (write.CharacteristicId == guidFactory && write.Text == "CMD*GETMODEL")
                {
                    device.PushText(guidFactoryService, guidFactory, sModelReply);
                }
            });
            // NO is pushed once, outside Send, so it is not repeated on each tick.
            analyser.device.PushText(guidService, guidNO, "12");
            // Makes sure the model query was written before checking what the screen does with the
            // reply.
            Assert.True(analyser.RunUntil(() => analyser.device.Written.Any(write => write.CharacteristicId == guidFactory)));
            // The result is ignored: a short wait is enough when NO must stay hidden, and the
            // assert below decides.
            analyser.RunUntil(() => Shows("12 PPM"), bShowsNO ? 5000 : 1500);
            // Both the label and the value must be shown for the NO reading to count.
            Assert.Equal(bShowsNO, Shows("Nitric Oxide (NO):") && Shows("12 PPM"));
        }

        [Fact]
        public void DC711NitricOxideIsReadTheSameOnACommaDecimalPhone()
        {
            // Answers the model query with "1", the reply the theory above expects to show NO.
            Analyser analyser = Connect("DC711-7777", device => device.WriteReceived += (sender, write) =>
            {
                if (write.CharacteristicId == guidFactory && write.Text == "CMD*GETMODEL")
                {
                    device.PushText(guidFactoryService, guidFactory, "1");
                }
            });
            CultureInfo cultureBefore = CultureInfo.CurrentCulture;
            // DefaultThreadCurrentCulture is set as well, so threads that have not set their own
            // culture use the German format too.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                analyser.device.PushText(guidService, guidNO, "12.4");
                // NO 12.4 ppm and NOx 5 % more, as the O2 and CO readings are read on any phone.
                Assert.True(analyser.RunUntil(() => Shows("12 PPM") && Shows("13 PPM")), Screen.Show());
            }
            finally
            {
                CultureInfo.CurrentCulture = cultureBefore;
                // Both culture settings are put back so other tests in the run keep their own
                // number format.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public void COInPercentIsReadTheSameOnACommaDecimalPhone()
        {
            Analyser analyser = Connect();
            CultureInfo cultureBefore = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                // 0.07 % is 700.0000000000001 ppm once converted.
                analyser.sCO = "0.07 %";
                // The percent form is shown back with the German decimal comma.
                Assert.True(analyser.RunUntil(() => Shows("0,07 %")), Screen.Show());
            }
            finally
            {
                CultureInfo.CurrentCulture = cultureBefore;
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public void TwoManometersOnTheFlueGasScreenAndInItsReport()
        {
            Analyser analyser = Connect();
            // Two manometers join the same simulated radio; each gets a new random id.
            SimulatedDevice deviceSP620 = SimulatedRadio.AddDevice("SP620-40123", Guid.NewGuid());
            SimulatedDevice device608 = SimulatedRadio.AddDevice("608BT-60811", Guid.NewGuid());
            // Every tick pushes the analyser and both manometers, so all three stay live while the
            // test waits.
            Action actionSend = () =>
            {
                analyser.Send();
                deviceSP620.PushText(ManometerTests.guidSP620Service, ManometerTests.guidSP620Reading, "19.25");
                device608.PushText(ManometerTests.guid608Service, ManometerTests.guid608Reading, "0.5");
            };

            TestPhone.Run("tap Tap to connect Manometer");
            Assert.True(ManometerTests.RunWhileSending(() => Shows("SP620 | Device ID: 40123"), actionSend));
            TestPhone.Run("tap SP620 | Device ID: 40123");
            Assert.True(ManometerTests.RunWhileSending(() => Shows("19.25 mBar"), actionSend));
            // Pushed once, so the zero is taken from 0.25, after which 19.25 reads 19.25 − 0.25 =
            // 19.00 mBar.
            deviceSP620.PushText(ManometerTests.guidSP620Service, ManometerTests.guidSP620Reading, "0.25");
            TestPhone.Run("tap Zero Reading");
            Assert.True(ManometerTests.RunWhileSending(() => Shows("19.00 mBar"), actionSend));

            TestPhone.Run("tap Tap to connect Manometer");
            Assert.True(ManometerTests.RunWhileSending(() => Shows("608BT | Device ID: 60811"), actionSend));
            TestPhone.Run("tap 608BT | Device ID: 60811");
            // The second manometer reports in kPa: 0.5 kPa × 10 = 5.00 mBar.
            device608.PushText(ManometerTests.guid608Service, ManometerTests.guid608Units, "kPa");
            Assert.True(ManometerTests.RunWhileSending(() => Shows("5.00 mBar"), actionSend));

            TestPhone.Run("tap Create Report");
            Assert.True(ManometerTests.RunWhileSending(() => Report.Contains("Flue Gas"), actionSend));
            // The report keeps the zeroed value of the first manometer and the converted value of
            // the second.
            Assert.Contains("19.00 mBar", Report);
            Assert.Contains("5.00 mBar", Report);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LostOrSilentManometerIsLetGoAloneAndTheAnalyserStays(bool bDropped)
        {
            Analyser analyser = Connect();
            SimulatedDevice deviceSP620 = SimulatedRadio.AddDevice("SP620-40123", Guid.NewGuid());
            // Captured by actionSend, so setting it to false silences the manometer from the next
            // tick onward.
            bool bManometerSends = true;
            Action actionSend = () =>
            {
                analyser.Send();
                if (bManometerSends)
                {
                    deviceSP620.PushText(ManometerTests.guidSP620Service, ManometerTests.guidSP620Reading, "19.25");
                }
            };
            TestPhone.Run("tap Tap to connect Manometer");
            Assert.True(ManometerTests.RunWhileSending(() => Shows("SP620 | Device ID: 40123"), actionSend));
            TestPhone.Run("tap SP620 | Device ID: 40123");
            Assert.True(ManometerTests.RunWhileSending(() => Shows("19.25 mBar"), actionSend));
            // The count taken here lets the checks below look only at dialogs shown after the
            // manometer is lost.
            int iDialogsBefore = Acr.UserDialogs.UserDialogs.ShownDialogs.Count;

            // The manometer's link is lost, or it falls silent (2 s without a reading).
            bManometerSends = false;
            if (bDropped)
            {
                TestPhone.Run("ble drop SP620-40123");
            }
            analyser.sT1 = "150.0";
            // The changed T1 proves the analyser's readings still update once the manometer's
            // value is gone; the 8 s wait allows for the silence timeout.
            Assert.True(ManometerTests.RunWhileSending(() => !Shows("19.25 mBar") && Shows("150.0 °C"), actionSend, 8000), Screen.Show());
            Assert.Equal(Plugin.BLE.Abstractions.DeviceState.Connected, analyser.device.State);
            Assert.Equal(Plugin.BLE.Abstractions.DeviceState.Disconnected, deviceSP620.State);
            string[] asDialogs = Acr.UserDialogs.UserDialogs.ShownDialogs.Skip(iDialogsBefore).Select(dialog => dialog.ToString()).ToArray();
            // A dialog names the manometer and none names the analyser, so only the manometer was
            // reported as lost.
            Assert.Contains(asDialogs, sDialog => sDialog.Contains("Manometer") || sDialog.Contains("SP620"));
            Assert.DoesNotContain(asDialogs, sDialog => sDialog.Contains("DC710"));
        }

        [Fact]
        public void FailedManometerConnectLeavesTheAnalyserLive()
        {
            Analyser analyser = Connect();
            SimulatedRadio.AddDevice("SP620-40123", Guid.NewGuid());
            TestPhone.Run("tap Tap to connect Manometer");
            // The analyser's own readings are kept coming while the manometer list fills.
            Assert.True(analyser.RunUntil(() => Shows("SP620 | Device ID: 40123")));
            // Out of range by the time it is chosen: "Cannot Connect".
            TestPhone.Run("ble remove SP620-40123");
            TestPhone.Run("tap SP620 | Device ID: 40123");

            analyser.sT1 = "150.0";
            // Waits until the analyser is still updating and no dialog is left open from the
            // failed connect.
            Assert.True(analyser.RunUntil(() => Shows("150.0 °C") && !Acr.UserDialogs.UserDialogs.OpenDialogs.Any()), Screen.Show());
            TestPhone.Run("tap Create Report");
            Assert.True(analyser.RunUntil(() => Report.Contains("Flue Gas Analysis Report")));
        }

        [Theory]
        [InlineData("purge error", "Initialisation Error")]
        [InlineData("low flow", "WARNING - Flow Error")]
        [InlineData("high CO", "ALERT!! High CO Levels")]
        [InlineData("calibration overdue", "URGENT")]
        public void WarningsShowTheirAlert(string sCase, string sTitle)
        {
            // The next calibration date is pushed before choosing, in the past only for the
            // overdue case; the far-future date keeps the other cases free of that alert.
            Analyser analyser = new Analyser
            {
                device = ManometerTests.ScanAndChoose("DC710-5555", device => device.PushText(guidService, guidNextCalibration, sCase == "calibration overdue" ? "2020/01/31" : "2099/01/31"))
            };
            Func<string[]> pumpCommands = () => analyser.device.Written.Where(write => write.CharacteristicId == guidPumpControl).Select(write => write.Text).ToArray();
            switch (sCase)
            {
                case "purge error":
                    // An O2 text that is not a number makes the analyser report a purge error.
                    analyser.sO2 = "PurgeError";
                    break;
                case "low flow":
                    // Waits for readings before the pump running and flow flags are pushed.
                    Assert.True(analyser.RunUntil(() => Shows("3.5 %")));
                    analyser.device.PushValue(guidService, guidPumpRunning, new byte[] { 1 });
                    analyser.device.PushValue(guidService, guidPumpFlow, new byte[] { 1 });
                    break;
                case "high CO":
                    analyser.sCO = "2500";
                    break;
            }
            // Every case ends with its alert title shown as a screen item.
            Assert.True(analyser.RunUntil(() => Screen.Items().Any(item => item.sText == sTitle)));
            switch (sCase)
            {
                case "purge error":
                case "calibration overdue":
                    // The readings can't be trusted (UK: nor an instrument overdue calibration): the analyser is
                    // let go.
                    Assert.True(analyser.RunUntil(() => analyser.device.State == Plugin.BLE.Abstractions.DeviceState.Disconnected));
                    break;
                case "low flow":
                    // The pump is stopped though there is gas in the probe; closing the alert starts it again.
                    Assert.True(analyser.RunUntil(() => pumpCommands().SequenceEqual(new[] { "CMD*PUMP=OFF" })));
                    // The analyser reports the pump stopped with no low flow before the alert is
                    // closed.
                    analyser.device.PushValue(guidService, guidPumpRunning, new byte[] { 0 });
                    analyser.device.PushValue(guidService, guidPumpFlow, new byte[] { 0 });
                    TestPhone.Run("tap OK");
                    // Closing the alert sends ON after the earlier OFF.
                    Assert.True(analyser.RunUntil(() => pumpCommands().SequenceEqual(new[] { "CMD*PUMP=OFF", "CMD*PUMP=ON" })));
                    break;
                case "high CO":
                    // The pump is started to draw the gas out of the sensor.
                    Assert.True(analyser.RunUntil(() => pumpCommands().SequenceEqual(new[] { "CMD*PUMP=ON" })));
                    break;
            }
        }

        [Fact]
        public void ShortLowFlowBlipsRaiseNoFlowWarning()
        {
            Analyser analyser = Connect();
            // Three low-flow blips, each seen by one or two refreshes (a second apart), with good flow between them.
            for (int i = 0; i < 3; i++)
            {
                analyser.device.PushValue(guidService, guidPumpFlow, new byte[] { 1 });
                analyser.RunUntil(() => false, 1000);
                analyser.device.PushValue(guidService, guidPumpFlow, new byte[] { 0 });
                analyser.RunUntil(() => false, 1500);
            }
            Assert.False(Shows("WARNING - Flow Error"));
            // No pump command at all was written, so the blips neither stopped nor restarted the
            // pump.
            Assert.DoesNotContain(analyser.device.Written, write => write.CharacteristicId == guidPumpControl);
        }

        [Fact]
        public void CustomLayoutFromSettingsPutsReadingsSideBySide()
        {
            // A fresh app is created so the layout setting is chosen before any analyser connects.
            TestPhone.CreateApp();
            AppStartTests.TapImage("gear.png");
            AppStartTests.TapImage("dragimage.png");
            TestPhone.Run("pick pickerFGALayoutType Custom TPI");
            TestPhone.Run("back");
            TestPhone.Run("back");

            // The scan page is already open on return from settings, so the analyser is chosen
            // there rather than through Connect.
            Analyser analyser = new Analyser { device = ManometerTests.ChooseOnScanPage("DC710-5555") };
            // Waits for the ratio, the last of the four readings placed below.
            Assert.True(analyser.RunUntil(() => Shows("0.0005")));
            // CO and CO2 share the first row of readings, O2 and the ratio the next.
            Assert.Equal((2, 0), Cell("45 PPM"));
            Assert.Equal((2, 1), Cell("9.9 %"));
            Assert.Equal((3, 0), Cell("3.5 %"));
            Assert.Equal((3, 1), Cell("0.0005"));
        }

        [Fact]
        public void DC711PressureScreenReportsAndGoesBackToTheFlueGas()
        {
            // Every write to this model, not just the model query, gets the reply "0".
            Analyser analyser = Connect("DC711-7777", device => device.WriteReceived += (sender, write) => device.PushText(guidFactoryService, guidFactory, "0"));
            analyser.sPressure = "20.50";
            // Once sPressure is set, the FGA screen shows the model's own pressure sensor in mBar.
            Assert.True(analyser.RunUntil(() => Shows("20.50 mBar")));

            TestPhone.Run("tap Live & Working Pressure + Let-by Tightness");
            // The pressure page shows the value without its unit.
            Assert.True(analyser.RunUntil(() => Screen.TopPage() is DorviRen.Pages.ManometerLivePressureContentPage && Shows("20.50")));
            TestPhone.Run("tab Working Pressure");
            TestPhone.Run("tap Create Report");
            Assert.True(analyser.RunUntil(() => Report.Contains("Working Pressure Report")));
            Assert.Contains("<center>DC711</center>", Report);
            // The reading is shown in green in the working pressure report.
            Assert.Contains("color:green\">20.50 mBar<", Report);

            // Back from the report the pressure goes on; back from the pressure screen the analyser is still
            // connected and its FGA screen reports flue gas again.
            TestPhone.Run("tap < Back");
            analyser.sPressure = "22.00";
            // The pressure keeps updating after leaving the report.
            Assert.True(analyser.RunUntil(() => Shows("22.00")));
            TestPhone.Run("back");
            // Leaving the pressure screen raises a dialog with an OK button, which must be closed
            // before the FGA screen is back.
            Assert.True(analyser.RunUntil(() => Screen.Items().Any(item => item.sText == "OK")));
            TestPhone.Run("tap OK");
            Assert.True(analyser.RunUntil(() => Shows("22.00 mBar")));
            TestPhone.Run("tap Create Report");
            Assert.True(analyser.RunUntil(() => Report.Contains("Flue Gas Analysis Report")));
            // The analyser stayed connected through the pressure screen and both reports.
            Assert.Equal(Plugin.BLE.Abstractions.DeviceState.Connected, analyser.device.State);
        }
    }
}
