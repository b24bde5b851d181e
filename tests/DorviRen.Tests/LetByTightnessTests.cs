using System;
using System.Linq;
using PhoneHost;
using Plugin.BLE;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The manometer's let-by, stabilisation and tightness test on its own tab, timed by the Settings timers, ending
    /// in its report.
    /// </summary>
    public class LetByTightnessTests
    {
        private static bool Shows(string sText)
        {
            return Screen.Items().Any(item => item.sText == sText);
        }

        [Fact]
        public void SP620LetByTightnessTestPassFailAndReport()
        {
            SimulatedDevice device = ManometerTests.ScanAndChoose("SP620-40123");
            device.PushText(ManometerTests.guidSP620Service, ManometerTests.guidSP620Units, "mBar");
            // The timers are seconds; set through the settings view model (below the page minimum of 10) to one second each.
            DorviRen.App.VMLocator.SettingsVM.iLetByManualTimerSecs = 1;
            DorviRen.App.VMLocator.SettingsVM.iLBTStabilisationManualTimerSecs = 1;
            DorviRen.App.VMLocator.SettingsVM.iLBTTightnessManualTimerSecs = 1;
            string sReading = "20.00";
            Action actionSend = () => device.PushText(ManometerTests.guidSP620Service, ManometerTests.guidSP620Reading, sReading);

            TestPhone.Run("tab Let-By Tightness");
            Assert.True(ManometerTests.RunWhileSending(() => Shows("20.00"), actionSend));
            TestPhone.Run("tap Start Test");
            Assert.True(ManometerTests.RunWhileSending(() => Shows("Tightness Test"), actionSend));

            // A 0.5 mBar drop during the tightness stage is more than the permissible 0.25 mBar.
            sReading = "19.50";
            Assert.True(ManometerTests.RunWhileSending(() => Shows("Result: Fail"), actionSend));
            Assert.True(Shows("Let-By: Pass"));
            Assert.True(Shows("Tightness: Fail"));

            TestPhone.Run("tap Create Report");
            string sReport = null;
            Assert.True(ManometerTests.RunWhileSending(() => (sReport = DorviRen.App.VMLocator.ViewReportVM.sHTMLReport).Contains("Let-By Tightness"), actionSend));
            Assert.Contains("(Auto - Permissible Drop: +/- 0.25 mBar)", sReport);
            Assert.Contains("color:red\">-0.50 mBar<", sReport);
            Assert.Contains(">19.50 mBar<", sReport);

            // Back from the report the tab is ready for a new test, and its reading stays a let-by tightness one.
            TestPhone.Run("tap < Back");
            Assert.True(ManometerTests.RunWhileSending(() => Shows("Start Test") && !Shows("Test Complete") && !Shows("Result: Fail"), actionSend));
            Assert.Equal(DorviRen.Resources.Enums.READINGTYPE.LETBYTIGHTNESS, DorviRen.App.SelectedReadingType);
            Assert.Contains("disabled", TestPhone.Run("tap Create Report"));
        }
    }
}
