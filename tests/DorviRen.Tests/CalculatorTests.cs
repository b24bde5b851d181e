/*
 * Drives the calculator screens of a freshly created app through TestPhone text commands and
 * checks what they show, the HTML reports they build, and some view-model values read directly
 * through App.VMLocator. The gas rate tests do not wait out the meter test: TimerRanFor moves a
 * private start time back through reflection. The pipe sizing tests check the drops on screen
 * against PoleDrop. Each test starts with TestPhone.CreateApp, so it begins from a new app. Nearly
 * every step waits with Phone.RunUntil before asserting, because pages, popups and reports appear
 * asynchronously.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Acr.UserDialogs;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using DorviRen.ViewModels;
using PhoneHost;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The calculators (gas rate, energy conversion, pipe sizing) and the company details check.
    /// </summary>
    public class CalculatorTests
    {
        #region Helpers
        /// <summary>
        /// Moves the gas rate timer's start back, as if the test had run that long (the meter test runs whole
        /// minutes).
        /// </summary>
        private static void TimerRanFor(double dSeconds)
        {
            // The field is private, so it is read by reflection from the view model held by
            // App.VMLocator. If it is renamed, GetField returns null and the SetValue call below
            // throws, which fails every gas rate test.
            FieldInfo field = typeof(GasRatePageViewModel).GetField("startDateTime", BindingFlags.Instance | BindingFlags.NonPublic);
            // Setting the start dSeconds into the past makes the view model's next elapsed-time
            // figure come out as that many seconds, without the test having to wait for them.
            field.SetValue(App.VMLocator.GasRatePageVM, DateTime.Now - TimeSpan.FromSeconds(dSeconds));
        }

        private static void EnterReading(string sReading)
        {
            // The reading entry is only typed into once an Entry named InputEntry is on screen,
            // waiting up to 2000 ms. Tapping Set then hands the typed text to the view model.
            Assert.True(Phone.RunUntil(() => Screen.Find("InputEntry", item => item.sKind == "Entry") != null, 2000));
            TestPhone.Run("type InputEntry " + sReading);
            TestPhone.Run("tap Set");
        }

        private static string Report()
        {
            // The report is produced asynchronously. This waits up to 5000 ms until the report
            // page is on top and its HTML string is non-empty; an empty string counts as not ready
            // yet.
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is Pages.ViewReportPage && !string.IsNullOrEmpty(App.VMLocator.ViewReportVM.sHTMLReport), 5000));
            return App.VMLocator.ViewReportVM.sHTMLReport;
        }

        /// <summary>
        /// On the Multi Pipe tab, the iRun-th pipe run from, to, kW and metres (asRun[0] to [3]), set to the size
        /// asRun[4].
        /// </summary>
        private static void AddPipeRun(int iRun, string[] asRun)
        {
            // The new run's row is opened by its shown number, iRun + 1. Runs must therefore be
            // added in order, starting from 0.
            TestPhone.Run("tap +");
            TestPhone.Run("tap #" + (iRun + 1));
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is Pages.PipeSizingMultiPipeModelSettingPopupPage, 2000));
            // Only asRun[0] to asRun[3] are typed on the popup. asRun[4] is the size row label
            // picked once the result is confirmed.
            for (int i = 0; i < 4; i++)
            {
                TestPhone.Run("type []#1 " + asRun[i]);
            }
            // The dialog count is taken before the tap. The wait below then only looks at dialogs
            // opened by this tap, not at a confirm left over from an earlier run.
            int iShown = UserDialogs.ShownDialogs.Count;
            TestPhone.Run("tap Result & Set");
            Assert.True(Phone.RunUntil(() => UserDialogs.ShownDialogs.Skip(iShown).Any(dialog => dialog.Kind == DialogKind.Confirm), 2000));
            TestPhone.Run("answer ok");
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is Pages.PipeSizingMultiPipeSettingSelectPage, 2000));
            // asRun[4] is the whole label of a size row, such as "15 mm = 1.5948 mbar". The wait
            // checks that the view model took exactly that text as its SelectPipe.
            TestPhone.Run("tap " + asRun[4]);
            Assert.True(Phone.RunUntil(() => App.VMLocator.PipeSizingPageVM.SelectSettingModel.SelectPipe == asRun[4], 2000));
            TestPhone.Run("tap Select");
            // Waiting until the select page has gone lets the next AddPipeRun start from the multi
            // pipe tab.
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is not Pages.PipeSizingMultiPipeSettingSelectPage, 2000));
        }

        /// <summary>
        /// Pole's formula solved for the drop: h = s·L·(Q/0.0071)²/d⁵ (mbar, m, m³/h, mm).
        /// </summary>
        private static string PoleDrop(double dRelativeDensity, double dLengthM, double dGasRateM3H, double dBoreMM)
        {
            // Worked example: 24 kW of natural gas at 10.76 gives Q = 2.2305 m³/h, and (2.2305 /
            // 0.0071)² ≈ 98692. Multiplying by 0.6 × 10 m and dividing by 13⁵ = 371293 gives
            // 1.5948. The F4 format in the invariant culture gives the four-decimal, dot-separated
            // text the tests compare against.
            return (dRelativeDensity * dLengthM * Math.Pow(dGasRateM3H / 0.0071, 2) / Math.Pow(dBoreMM, 5)).ToString("F4", CultureInfo.InvariantCulture);
        }
        #endregion

        /// <summary>
        /// Times a metric meter over 90 s and checks that a final reading below the initial one is
        /// refused. It then checks the derived rate and kW figures and the report HTML, and finally
        /// repeats the timing under a comma-decimal culture.
        /// </summary>
        [Fact]
        public void GasRateMetricTimesTheMeterAndGivesRateKwAndReport()
        {
            TestPhone.CreateApp();
            TestPhone.Run("tap gasrate.png");
            // The meter from 1234.500, timed for 90.2 s and stopped.
            void TimeTheMeter()
            {
                // Start Test is followed by the initial reading. The wait on dInitialReading ==
                // 1234.5 confirms the reading was parsed before the timer is moved back, so the
                // elapsed time is measured from a set reading.
                TestPhone.Run("tap Start Test");
                EnterReading("1234.500");
                Assert.True(Phone.RunUntil(() => App.VMLocator.GasRatePageVM.dInitialReading == 1234.5, 2000));
                TimerRanFor(90.2);
                // Stop Test is only tapped once the view model reports bStartStopButtonEnabled,
                // after the start has been moved back.
                Assert.True(Phone.RunUntil(() => App.VMLocator.GasRatePageVM.bStartStopButtonEnabled, 2000));
                TestPhone.Run("tap Stop Test");
            }

            TimeTheMeter();

            // A final reading below the initial one is refused.
            EnterReading("1234.400");
            // The refused reading leaves the message in ValidationLabel. The next EnterReading
            // finds the entry again and types the valid final reading.
            Assert.Equal("Final Reading must be greater than Initial Reading!", Screen.Find("ValidationLabel", item => true).sText);
            EnterReading("1234.620");
            // Only when both hold, elapsed seconds above zero and an empty popup stack, is the
            // timing finished and are the results on screen. The values are read after that.
            Assert.True(Phone.RunUntil(() => App.VMLocator.GasRatePageVM.iElapsedTimeSecs > 0 && PopupNavigation.Instance.PopupStack.Count == 0, 2000));

            // 0.12 m³ in 90 s: 4.80 m³/h; natural gas 10.76 kWh/m³ gross, net = gross / 1.11.
            Assert.Equal("1 Min 30 Secs", MultiDeviceTests.ValueAfter("Measurement Time:", 0, 2));
            Assert.Equal("4.80 m3/h", MultiDeviceTests.ValueAfter("Gas Rate:"));
            // The same rate is also shown in ft³/h, as the second value after the "Gas Rate:"
            // label.
            Assert.Equal("169.61 ft3/h", MultiDeviceTests.ValueAfter("Gas Rate:", 1));
            // 4.80 m³/h × 10.76 = 51.648, shown rounded as 51.65 kW gross.
            Assert.Equal("51.65 kW", MultiDeviceTests.ValueAfter("kW Gross:"));
            // 51.648 / 1.11 = 46.529, shown as 46.53 kW net.
            Assert.Equal("46.53 kW", MultiDeviceTests.ValueAfter("kW net:"));

            TestPhone.Run("tap Create Report");
            string sHtml = Report();
            Assert.Contains("4.80", sHtml);
            Assert.Contains("51.65", sHtml);
            // The final reading appears in the report with two decimals, as 1234.62.
            Assert.Contains("1234.62", sHtml);

            // A comma phone (de-DE) reads the readings with their decimal point too, and shows the rate its own way.
            CultureInfo cultureBefore = CultureInfo.CurrentCulture;
            // The previous culture is put back in finally. A failed assertion below then does not
            // leave later code on this thread running under de-DE.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // "back" leaves the report page, and Restart begins a second timing from the same
                // initial reading.
                TestPhone.Run("back");
                TestPhone.Run("tap Restart");
                TimeTheMeter();
                EnterReading("1234.620");
                Assert.True(Phone.RunUntil(() => App.VMLocator.GasRatePageVM.iElapsedTimeSecs > 0 && PopupNavigation.Instance.PopupStack.Count == 0, 2000));
                // The readings are still typed with a dot. Only the shown rate changes to the
                // culture's decimal comma, 4,80.
                Assert.Equal("4,80 m3/h", MultiDeviceTests.ValueAfter("Gas Rate:"));
            }
            finally
            {
                CultureInfo.CurrentCulture = cultureBefore;
            }
        }

        /// <summary>
        /// The imperial tab takes no readings here; the rate comes from the timing alone. The timer
        /// is moved back 60.2 s before stopping.
        /// </summary>
        [Fact]
        public void GasRateImperialTimesOneDialRevolution()
        {
            TestPhone.CreateApp();
            TestPhone.Run("tap gasrate.png");
            TestPhone.Run("tab 2");
            TestPhone.Run("tap Start Test");
            TimerRanFor(60.2);
            Assert.True(Phone.RunUntil(() => App.VMLocator.GasRatePageVM.bStartStopButtonEnabled, 2000));
            TestPhone.Run("tap Stop Test");

            // 1 ft³ in 60 s: 60 ft³/h, 1.70 m³/h; 1040 BTU/ft³ at 3412 BTU per kWh.
            Assert.True(Phone.RunUntil(() => App.VMLocator.GasRatePageVM.iElapsedTimeSecs > 0, 2000));
            // 60 ft³/h is shown as 1.70 m³/h on the first rate line, and the ft³/h figure comes
            // second.
            Assert.Equal("1.70 m3/h", MultiDeviceTests.ValueAfter("Gas Rate:"));
            Assert.Equal("60.00 ft3/h", MultiDeviceTests.ValueAfter("Gas Rate:", 1));
            // 60 ft³/h × 1040 = 62400 BTU/h, and 62400 / 3412 = 18.288, shown as 18.29 kW gross.
            Assert.Equal("18.29 kW", MultiDeviceTests.ValueAfter("kW Gross:"));
            // 18.288 / 1.11 = 16.476, shown as 16.48 kW net. This is the same net divisor as in
            // the metric test.
            Assert.Equal("16.48 kW", MultiDeviceTests.ValueAfter("kW net:"));
        }

        /// <summary>
        /// Uses the converter screen's entry and two pickers by name. The result text is compared
        /// exactly, so any change in the shown rounding changes this test.
        /// </summary>
        [Fact]
        public void EnergyConverterConvertsTheTypedValueBetweenThePickedUnits()
        {
            TestPhone.CreateApp();
            TestPhone.Run("tap energy.png");
            TestPhone.Run("type entryEnergyValueFrom 25");
            TestPhone.Run("pick pickerEnergyUnitsFrom kWh");
            TestPhone.Run("pick pickerEnergyUnitsTo m3");
            // 1 m³ of natural gas is 38.5 MJ, 10.694 kWh.
            Assert.Equal("2.3376625", MultiDeviceTests.ValueAfter("To:"));
        }

        [Fact]
        public void EnergyConversionsAgreeBothWaysAndThroughKWh()
        {
            TestPhone.CreateApp();
            EnergyPageViewModel viewModel = App.VMLocator.EnergyPageVM;
            // Every ordered pair of units is checked, including each unit with itself. A new
            // ENERGYUNITS member is therefore covered without changing the test.
            foreach (ENERGYUNITS enumFrom in Enum.GetValues(typeof(ENERGYUNITS)))
            {
                foreach (ENERGYUNITS enumTo in Enum.GetValues(typeof(ENERGYUNITS)))
                {
                    // 1000 is converted straight from one unit to the other.
                    double dThere = viewModel.ConvertEnergy(1000, enumFrom, enumTo);
                    double dViaKWh = viewModel.ConvertEnergy(viewModel.ConvertEnergy(1000, enumFrom, ENERGYUNITS.KWH), ENERGYUNITS.KWH, enumTo);
                    // Converting back must return 1000 within 0.2 %. For example, 998.5 or 1001.9
                    // still passes, while 1002.5 fails.
                    Assert.True(Math.Abs(viewModel.ConvertEnergy(dThere, enumTo, enumFrom) / 1000 - 1) < 0.002, enumFrom + " <-> " + enumTo);
                    // The direct conversion must also agree within 0.2 % with going through kWh.
                    // This catches a pair whose direct factor disagrees with the two kWh factors.
                    Assert.True(Math.Abs(dThere / dViaKWh - 1) < 0.002, enumFrom + " -> " + enumTo + " against kWh");
                }
            }
        }

        /// <summary>
        /// Each row gives the gas type index, kW, metres, the expected minimum size (empty when
        /// none fits), and the density and calorific value PoleDrop uses. dBoreMM is the bore
        /// behind the "15 mm" or "35 mm" row that is checked.
        /// </summary>
        [Theory]
        [InlineData(0, "24", "10", "15 mm", 0.6, 10.76, 13)]
        [InlineData(1, "24", "10", "15 mm", 1.5, 25.89, 13)]
        [InlineData(0, "200", "50", "", 0.6, 10.76, 32)]
        public void SinglePipeRunGivesEachSizesDropAndTheSmallestWithinTheLimit(int iGasType, string sKW, string sMetres, string sMinSize,
            double dRelativeDensity, double dCalorificValue, double dBoreMM)
        {
            TestPhone.CreateApp();
            TestPhone.Run("tap pipesizing.png");
            // The gas type is picked by its index in the first picker. The two "1" values typed
            // after kW and metres are the fittings, which add 1 m to the length checked below.
            TestPhone.Run("pick -#1 " + iGasType);
            TestPhone.Run("type []#1 " + sKW);
            TestPhone.Run("type []#1 " + sMetres);
            TestPhone.Run("type []#1 1");
            TestPhone.Run("type []#2 1");
            TestPhone.Run("tap Result");
            // The results appear on a popup page, which is on top before anything is read.
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is Pages.PipeSizingSingleResultPopupPage, 2000));

            // A tee and an elbow add 0.5 m each.
            double dLength = double.Parse(sMetres) + 1;
            // Worked example: 10 typed metres become a total length of 11 m in the heading.
            Assert.Equal("Pipe Size [Total Length " + dLength + " m]", MultiDeviceTests.ValueAfter("Gas Rate", 1));
            // The gas rate in m³/h is kW over the calorific value. For the first row, 24 / 10.76 =
            // 2.2305 m³/h over 11 m with a 13 mm bore gives about 1.7543 mbar.
            string sDrop = PoleDrop(dRelativeDensity, dLength, double.Parse(sKW) / dCalorificValue, dBoreMM);
            // The rows use only two bores: 13 for the "15 mm" line and 32 for the "35 mm" line.
            string sSize = dBoreMM == 13 ? "15 mm" : "35 mm";
            Assert.Contains(Screen.Items(), item => item.sText == sSize + " = " + sDrop + " mbar");
            // The limit is 1 mbar for gas type 1 and 2.5 mbar otherwise. In the last row no size
            // stays under it, so the no-size message is expected instead of a minimum.
            string sLimit = iGasType == 1 ? "1" : "2.5";
            Assert.Contains(Screen.Items(), item => item.sText == (sMinSize == "" ? "No size keeps the drop below " + sLimit + " mbar" : "Minimum Pipe Size: " + sMinSize));
        }

        /// <summary>
        /// Builds two runs, sums them in a combination, and checks that the combined drop is
        /// flagged and appears in the pipe sizing report.
        /// </summary>
        [Fact]
        public void MultiPipeRunsCombineTheirDropsAndACombinationOverTheLimitIsFlagged()
        {
            TestPhone.CreateApp();
            TestPhone.Run("tap pipesizing.png");
            TestPhone.Run("tab 1");
            // Each run holds from, to, kW, metres and the size row to pick. The drops are what
            // PoleDrop gives for natural gas with no fittings, for example 24 kW over 10 m in 15
            // mm is 1.5948 mbar.
            string[][] aasRuns = { new[] { "Meter", "Boiler", "24", "10", "15 mm = 1.5948 mbar" }, new[] { "Boiler", "Hob", "8", "4", "8 mm = 3.3845 mbar" } };
            for (int iRun = 0; iRun < aasRuns.Length; iRun++)
            {
                AddPipeRun(iRun, aasRuns[iRun]);
            }

            // Two combinations; the first one's X takes that one away and leaves the second with its picks.
            TestPhone.Run("tap Pipe Run Combinations & Calculations  +");
            TestPhone.Run("tap Pipe Run Combinations & Calculations  +");
            TestPhone.Run("pick -#6 1");
            TestPhone.Run("pick -#8 0");
            TestPhone.Run("pick -#9 1");
            // X#1 removes the first combination. The single result left comes from the picks made
            // above.
            TestPhone.Run("tap X#1");
            PipeResultModel result = App.VMLocator.PipeSizingPageVM.PipeResults.Single();
            // The combination's drop is the sum of its runs: 1.5948 + 3.3845 = 4.9793 mbar,
            // compared to four decimals.
            Assert.Equal(1.5948 + 3.3845, result.dPipePressure, 4);
            // Over the limit, the result's Check is false and its frame gets a red border.
            Assert.False(result.Check);
            Assert.Equal(Color.Red, result.V_Frame.BorderColor);

            TestPhone.Run("tap Complete");
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is Pages.PipeSizingReportPage, 2000));
            TestPhone.Run("tap Create Report");
            string sHtml = Report();
            // Runs are written into the report HTML as "from TO to".
            Assert.Contains("Meter TO Boiler", sHtml);
            Assert.Contains("3.3845", sHtml);
        }

        /// <summary>
        /// A combination of six runs is six pipe columns and its drop in the mbar column.
        /// </summary>
        [Fact]
        public void PipeReportTakesACombinationOfSixRuns()
        {
            // Six identical runs of 24 kW over 10 m are added, each set to the 15 mm row.
            TestPhone.CreateApp();
            TestPhone.Run("tap pipesizing.png");
            TestPhone.Run("tab 1");
            for (int iRun = 0; iRun < 6; iRun++)
            {
                AddPipeRun(iRun, new[] { "P" + iRun, "Q" + iRun, "24", "10", "15 mm = 1.5948 mbar" });
            }
            TestPhone.Run("tap Pipe Run Combinations & Calculations  +");
            // Four taps on the second "+" add pipe columns to the single combination, so it has
            // room for all six runs.
            for (int i = 0; i < 4; i++)
            {
                TestPhone.Run("tap +#2");
            }
            for (int i = 0; i < 6; i++)
            {
                // Pickers 6 to 11 are given run indices 0 to 5, so each run is used once.
                TestPhone.Run("pick -#" + (6 + i) + " " + i);
            }
            // 6 × 1.5948 = 9.5688 mbar. The report is then searched for this value.
            Assert.Equal(6 * 1.5948, App.VMLocator.PipeSizingPageVM.PipeResults.Single().dPipePressure, 4);

            TestPhone.Run("tap Complete");
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is Pages.PipeSizingReportPage, 2000));
            TestPhone.Run("tap Create Report");
            string sHtml = Report();
            // The angle brackets make each match a whole cell. The last run's name and the total
            // must each fill a cell of their own.
            Assert.Contains(">P5 TO Q5<", sHtml);
            Assert.Contains(">9.5688<", sHtml);
        }

        /// <summary>
        /// Of the two fields tested, only an empty postcode makes the save fail. An empty county
        /// still saves.
        /// </summary>
        [Theory]
        [InlineData("sCompanyPostcode", true)]
        [InlineData("sCompanyCounty", false)]
        public void CompanyDetailsAreRefusedOnlyWithARequiredFieldEmpty(string sEmptyField, bool bRefused)
        {
            TestPhone.CreateApp();
            CompanyDetailsViewModel viewModel = App.VMLocator.CompanyDetailsVM;
            foreach (string sField in new[] { "sCompanyName", "sCompanyAddress1", "sCompanyTown", "sCompanyCounty", "sCompanyPostcode", "sCompanyEmails" })
            {
                // Each property is set by name through reflection. The field under test gets ""
                // and every other field gets a non-empty "A " + name value.
                typeof(CompanyDetailsViewModel).GetProperty(sField).SetValue(viewModel, sField == sEmptyField ? "" : "A " + sField);
            }
            // The dialog count is taken before saving, so only dialogs opened by this save are
            // checked.
            int iShown = UserDialogs.ShownDialogs.Count;
            viewModel.OnSaveButtonClicked.Execute(null);
            // The result is not asserted. When no dialog appears, the wait just ends after 1000
            // ms.
            Phone.RunUntil(() => UserDialogs.ShownDialogs.Count > iShown, 1000);
            Assert.Equal(bRefused, UserDialogs.ShownDialogs.Skip(iShown).Any(dialog => dialog.Title == "Missing Fields"));
            // When the save is refused, no settings row may carry the company name. That wait then
            // runs its full 1000 ms and returns false.
            Assert.Equal(!bRefused, Phone.RunUntil(() => App.SettingsDB.GetAllItems().Any(settings => settings.sCompanyName == "A sCompanyName"), 1000));
        }
    }
}
