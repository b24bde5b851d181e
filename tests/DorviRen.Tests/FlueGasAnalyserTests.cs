using System;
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
        private static readonly Guid guidService = new Guid("fa4935cf-3b82-44b6-bd4f-575ea5294300");
        private static readonly Guid guidO2 = new Guid("cb8fed4c-1c37-4245-81b4-ddf6953034ff");
        private static readonly Guid guidCO = new Guid("4a61b9c4-cf0d-4910-90f4-58727949c64a");
        private static readonly Guid guidNO = new Guid("1e454a94-1b99-4e83-88ea-6ec59644818b");
        private static readonly Guid guidPressure = new Guid("bc5c00db-4c53-4cc8-ac63-d7a694603b38");
        private static readonly Guid guidT1 = new Guid("64ecb722-d523-4ed5-8460-a40a6ae3981e");
        private static readonly Guid guidT2 = new Guid("5f0c3328-b29e-4633-ac75-f07099dca600");
        private static readonly Guid guidPumpControl = new Guid("89b5f6f6-35b8-43d9-8c75-a45f3a28cab2");
        private static readonly Guid guidPumpRunning = new Guid("53427144-ba66-4307-ba31-616ba296d26f");
        private static readonly Guid guidPumpFlow = new Guid("63e3783f-1bdb-42a7-834d-319f0a33ac90");
        private static readonly Guid guidFactoryService = new Guid("ec3bcf6b-0a4d-4aa3-b2b6-fb803a8f5b10");
        private static readonly Guid guidFactory = new Guid("98bf25f7-f196-458a-8bf9-c2fb8fb168be");
        #endregion

        #region Helpers
        /// <summary>
        /// The analyser's gas and temperature values, sent again on every Send as the device does.
        /// </summary>
        private class Analyser
        {
            public SimulatedDevice device;
            public string sO2 = "3.5";
            public string sCO = "45";
            public string sT1 = "180.5";
            public string sT2 = "20.0";

            public void Send()
            {
                device.PushText(guidService, guidO2, sO2);
                device.PushText(guidService, guidCO, sCO);
                device.PushText(guidService, guidT1, sT1);
                device.PushText(guidService, guidT2, sT2);
            }

            public bool RunUntil(Func<bool> bDone, int iTimeoutMs = 5000)
            {
                return ManometerTests.RunWhileSending(bDone, Send, iTimeoutMs);
            }
        }

        /// <summary>
        /// Scans, chooses the analyser and waits for the FGA tab to show its readings.
        /// </summary>
        private static Analyser Connect(string sAdvertisedName = "DC710-5555")
        {
            Analyser analyser = new Analyser { device = ManometerTests.ScanAndChoose(sAdvertisedName) };
            Assert.True(analyser.RunUntil(() => Shows("3.5 %")));
            return analyser;
        }

        private static bool Shows(string sText)
        {
            return Screen.Items().Any(item => item.sText == sText);
        }

        private static string Report => DorviRen.App.VMLocator.ViewReportVM.sHTMLReport;
        #endregion

        [Fact]
        public void FlueGasReadingsAndReport()
        {
            Analyser analyser = Connect();
            Assert.True(analyser.RunUntil(() => Shows("93.66 %")));
            Assert.True(Shows("45 PPM") && Shows("9.9 %") && Shows("0.0005") && Shows("20%") && Shows("160.5 °C"));

            TestPhone.Run("tap Create Report");
            Assert.True(analyser.RunUntil(() => Report.Contains("Flue Gas")));
            Console.WriteLine(Report);
        }
            [Fact]
        public void PumpStartsAndStopsOnlyInCleanAir()
        {
            Analyser analyser = Connect();
            Func<string[]> pumpCommands = () => analyser.device.Written.Where(write => write.CharacteristicId == guidPumpControl).Select(write => write.Text).ToArray();

            TestPhone.Run("tap Start Pump");
            Assert.Equal(new[] { "CMD*PUMP=ON" }, pumpCommands());
            analyser.device.PushValue(guidService, guidPumpRunning, new byte[] { 1 });
            Assert.True(analyser.RunUntil(() => Shows("Stop Pump")));

            // Still in flue gas (CO 45 ppm, O2 3.5 %): the pump keeps running.
            TestPhone.Run("tap Stop Pump");
            Assert.Single(pumpCommands());

            analyser.sCO = "4";
            analyser.sO2 = "20.8";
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
            TestPhone.Run("tap Start Test");
            // The test runs with the pump on, and shows only its own tab until it ends.
            Assert.Contains(analyser.device.Written, write => write.CharacteristicId == guidPumpControl && write.Text == "CMD*PUMP=ON");
            Assert.Equal("0* Ambient CO", TestPhone.Run("show").Split('\n')[1].Substring("tabs: ".Length).Trim());
            Assert.True(analyser.RunUntil(() => Shows("2 PPM") && Screen.Items().Count(item => item.sText == "2 PPM") == 4));
            analyser.sCO = "8";
            Assert.True(analyser.RunUntil(() => Shows("8 PPM") && Screen.Items().Any(item => item.sText == "5 PPM" || item.sText == "4 PPM")));

            TestPhone.Run("tap Create Report");
            Assert.Equal("answered Yes", TestPhone.Run("answer Yes").Trim().Split('\n')[0].Trim());
            Assert.True(analyser.RunUntil(() => Report.Contains("Ambient CO")));
            Console.WriteLine(Report);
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
            Assert.True(analyser.RunUntil(() => Shows("23.5 °C")));

            TestPhone.Run("tap Create Report");
            Assert.True(analyser.RunUntil(() => Report.Contains("23.5 °C")));
            Console.WriteLine(Report);
            Assert.Contains("65.0 °C", Report);
            Assert.Contains("41.5 °C", Report);
        }
    }
}
