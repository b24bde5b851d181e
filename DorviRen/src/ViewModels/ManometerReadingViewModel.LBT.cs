/*
 * Runs the automatic let-by, stabilisation and tightness sequence as a small state machine kept in
 * enumLBTState and driven by a one-second Device.StartTimer callback. StartLetByTightnessTest
 * resets the end times and opens the let-by stage. Each tick counts down the current stage; at
 * zero it stores the stage's pressures and outcome, then calls StartLBTStage for the next stage.
 * After tightness it sets FINISH and the timer stops. The stages share currentReading,
 * bConnectedAndReady and the zeroed pressure kept by the main part of the view model, and
 * RefreshPage calls RaiseLBTProperties on every page refresh.
 */
using System;
using GalaSoft.MvvmLight.Command;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// The let-by, stabilisation and tightness test on the manometer: three timed stages with the
    /// durations from Settings (seconds), each recording its start and end pressure in mBar into the
    /// reading. Let-by and tightness pass while the pressure change stays within the permissible
    /// drop; the report page shows the result.
    /// </summary>
    public partial class ManometerReadingViewModel
    {
        #region Pages
        public ManometerLetByTightnessContentPage letByTightnessPage;
        #endregion

        #region Private Fields
        /// <summary>
        /// NONE means no test has run and FINISH means the last one ended; any other value counts
        /// as running through bLBTRunning. The clear-and-restart message in the main file sets
        /// NONE, and the next tick then returns false and stops the timer.
        /// </summary>
        private TIGHTNESS_TEST_STATES enumLBTState = TIGHTNESS_TEST_STATES.NONE;
        /// <summary>
        /// Seconds left in the current stage, loaded from Settings by StartLBTStage and decremented
        /// by each tick.
        /// </summary>
        private int _iLBTSecsRemaining = 0;
        /// <summary>
        /// The let-by stage always allows +/- 0.25 mBar (see ReadingHelper.GetLetByTestSubTitle).
        /// </summary>
        private const double dLetByPermissibleDropMBar = 0.25;
        /// <summary>
        /// Drop in mBar for each LBTAUTOTESTSPERMISSIBLEDROP ordinal.
        /// </summary>
        private static readonly double[] dPermissibleDropsMBar = { 0.25, 1, 2.5, 4, 8 };
        #endregion

        #region Titles and Labels
        public string sLetByTightnessTabHeading => READINGTYPE.LETBYTIGHTNESS.Description();
        public string sLBTStartButtonLabel => "Start Test";
        /// <summary>
        /// Blank before a test, "Test Complete" after one, otherwise the running stage's
        /// Description.
        /// </summary>
        public string sLBTStateLabel => enumLBTState == TIGHTNESS_TEST_STATES.NONE ? "" : enumLBTState == TIGHTNESS_TEST_STATES.FINISH ? "Test Complete" : enumLBTState.Description();
        public string sLBTTimeRemaining => bLBTRunning ? string.Format("{0} s", _iLBTSecsRemaining) : "";
        /// <summary>
        /// A MinValue end time means let-by has not ended in this run, so the outcome line stays
        /// blank until the stage finishes.
        /// </summary>
        public string sLBTLetByOutcome => currentReading.dtDateTimeLetByEnd == DateTime.MinValue ? "" : "Let-By: " + OutcomeText(currentReading.outComeLetBy);
        public string sLBTTightnessOutcome => currentReading.dtDateTimeTightnessEnd == DateTime.MinValue ? "" : "Tightness: " + OutcomeText(currentReading.outComeTightness);
        public string sLBTOverallOutcome => enumLBTState == TIGHTNESS_TEST_STATES.FINISH ? "Result: " + OutcomeText(currentReading.outComeOverall) : "";
        #endregion

        #region Buttons
        public bool bLBTRunning => enumLBTState != TIGHTNESS_TEST_STATES.NONE && enumLBTState != TIGHTNESS_TEST_STATES.FINISH;
        /// <summary>
        /// Disabled while a test runs, so a second timer cannot be started alongside the first.
        /// </summary>
        public bool bLBTStartButtonEnabled => bConnectedAndReady && !bLBTRunning;
        public bool bLBTReportButtonEnabled => bReportButtonEnabled && enumLBTState == TIGHTNESS_TEST_STATES.FINISH;

        public RelayCommand OnLetByTightnessStartButtonClicked => new RelayCommand(StartLetByTightnessTest);

        public RelayCommand OnLetByTightnessReportButtonClicked => new RelayCommand(async () =>
        {
            if (bLBTReportButtonEnabled)
            {
                await ShowReportPage(READINGTYPE.LETBYTIGHTNESS);
            }
        });
        #endregion

        #region Let-By Tightness Test
        /// <summary>
        /// Starts the let-by stage and a one-second timer that moves through the stages.
        /// </summary>
        private void StartLetByTightnessTest()
        {
            // The command runs even if the bound button state is stale, so the same check is
            // repeated here.
            if (!bLBTStartButtonEnabled)
            {
                return;
            }
            // A test started here is always recorded as an automatic tightness test.
            currentReading.lbtTestType = LBTTESTTYPE.TIGHTNESSTEST;
            currentReading.lbtAutomaticOrManualTests = LBTAUTOORMANUALTESTS.AUTOMATICTESTS;
            // Both end times are cleared so that outcomes from an earlier run do not show while
            // the new one runs.
            currentReading.dtDateTimeLetByEnd = DateTime.MinValue;
            currentReading.dtDateTimeTightnessEnd = DateTime.MinValue;
            StartLBTStage(TIGHTNESS_TEST_STATES.LETBYTEST_PROGRESS);
            // Device.StartTimer repeats while the callback returns true; the first tick comes one
            // second after the start.
            Device.StartTimer(TimeSpan.FromSeconds(1), OnLBTTimerTick);
        }

        /// <summary>
        /// Records the stage's start time and pressure and loads its duration from Settings.
        /// </summary>
        private void StartLBTStage(TIGHTNESS_TEST_STATES enumStage)
        {
            enumLBTState = enumStage;
            double dPressureMBar = ReadLBTPressureMBar();
            if (enumStage == TIGHTNESS_TEST_STATES.LETBYTEST_PROGRESS)
            {
                currentReading.dtDateTimeLetByStart = DateTime.Now;
                currentReading.dLetByInitialPressureReadingMBar = dPressureMBar;
                _iLBTSecsRemaining = App.SettingsData.iLetByManualTimerSecs.Value;
            }
            else if (enumStage == TIGHTNESS_TEST_STATES.STABILISATIONPERIOD_PROGRESS)
            {
                currentReading.dtDateTimeStabilisationStart = DateTime.Now;
                currentReading.dStabilisationInitialPressureReadingMBar = dPressureMBar;
                _iLBTSecsRemaining = App.SettingsData.iLBTStabilisationManualTimerSecs.Value;
            }
            else
            {
                currentReading.dtDateTimeTightnessStart = DateTime.Now;
                currentReading.dTightnessInitialPressureReadingMBar = dPressureMBar;
                _iLBTSecsRemaining = App.SettingsData.iLBTTightnessManualTimerSecs.Value;
            }
            RaiseLBTProperties();
        }

        /// <summary>
        /// Counts down the current stage; at zero records its end and starts the next one. Returns
        /// false, stopping the timer, once the tightness stage has ended.
        /// </summary>
        private bool OnLBTTimerTick()
        {
            if (!bLBTRunning)
            {
                return false;
            }
            // The decrement comes before the test, so a 120 s stage ends on its 120th tick, and a
            // setting of 1, 0 or less ends on the first tick.
            if (--_iLBTSecsRemaining > 0)
            {
                RaiseLBTProperties();
                return true;
            }

            // One reading serves both as this stage's final pressure and, through StartLBTStage,
            // as the next stage's initial pressure.
            double dPressureMBar = ReadLBTPressureMBar();
            if (enumLBTState == TIGHTNESS_TEST_STATES.LETBYTEST_PROGRESS)
            {
                currentReading.dLetByFinalPressureReadingMBar = dPressureMBar;
                // Final minus initial, so a fall is negative. Math.Abs below treats rises and
                // falls alike: for example, 20.00 then 19.80 gives -0.20, and 0.20 ≤ 0.25 passes.
                currentReading.dLetByDiffPressureReadingMBar = dPressureMBar - currentReading.dLetByInitialPressureReadingMBar;
                currentReading.dtDateTimeLetByEnd = DateTime.Now;
                // Wall-clock time rounded to whole seconds, so it can differ slightly from the
                // configured duration.
                currentReading.iLetByElapsedTimeSecs = (int)Math.Round((currentReading.dtDateTimeLetByEnd - currentReading.dtDateTimeLetByStart).TotalSeconds);
                currentReading.outComeLetBy = Math.Abs(currentReading.dLetByDiffPressureReadingMBar) <= dLetByPermissibleDropMBar ? OUTCOME.SUCCESS : OUTCOME.FAILURE;
                StartLBTStage(TIGHTNESS_TEST_STATES.STABILISATIONPERIOD_PROGRESS);
                return true;
            }
            else if (enumLBTState == TIGHTNESS_TEST_STATES.STABILISATIONPERIOD_PROGRESS)
            {
                currentReading.dStabilisationFinalPressureReadingMBar = dPressureMBar;
                currentReading.dStabilisationDiffPressureReadingMBar = dPressureMBar - currentReading.dStabilisationInitialPressureReadingMBar;
                currentReading.dtDateTimeStabilisationEnd = DateTime.Now;
                currentReading.iStabilisationElapsedTimeSecs = (int)Math.Round((currentReading.dtDateTimeStabilisationEnd - currentReading.dtDateTimeStabilisationStart).TotalSeconds);
                // Stabilisation has no limit to check; it only records its pressures and always
                // passes.
                currentReading.outComeStabilisation = OUTCOME.SUCCESS;
                StartLBTStage(TIGHTNESS_TEST_STATES.TIGHTNESSTEST_PROGRESS);
                return true;
            }

            currentReading.dTightnessFinalPressureReadingMBar = dPressureMBar;
            currentReading.dTightnessDiffPressureReadingMBar = dPressureMBar - currentReading.dTightnessInitialPressureReadingMBar;
            currentReading.dtDateTimeTightnessEnd = DateTime.Now;
            currentReading.iTightnessElapsedTimeSecs = (int)Math.Round((currentReading.dtDateTimeTightnessEnd - currentReading.dtDateTimeTightnessStart).TotalSeconds);
            // The drop setting's ordinal indexes the five-entry table. Ordinal 2 allows 2.5 mBar,
            // so a change of -3.0 mBar fails. The setting is taken from the reading as it stands
            // and is not set by StartLetByTightnessTest.
            currentReading.outComeTightness = Math.Abs(currentReading.dTightnessDiffPressureReadingMBar) <= dPermissibleDropsMBar[(int)currentReading.lbtAutoTestsPermissibleDrop] ? OUTCOME.SUCCESS : OUTCOME.FAILURE;
            // The overall result depends on let-by and tightness only; stabilisation does not
            // count.
            currentReading.outComeOverall = currentReading.outComeLetBy == OUTCOME.SUCCESS && currentReading.outComeTightness == OUTCOME.SUCCESS ? OUTCOME.SUCCESS : OUTCOME.FAILURE;
            // FINISH ends bLBTRunning and enables the report button.
            enumLBTState = TIGHTNESS_TEST_STATES.FINISH;
            RaiseLBTProperties();
            return false;
        }

        /// <summary>
        /// The current zeroed reading in mBar (the formatting getter updates it).
        /// </summary>
        private double ReadLBTPressureMBar()
        {
            // The getter is read for its side effect: it re-parses the latest characteristic text
            // and stores the zeroed mBar value. When the text does not parse, that value becomes
            // NegativeInfinity.
            string sReading = sPressureReadingCurrentUnits;
            return _dPressureReadingMBar;
        }

        private static string OutcomeText(OUTCOME enumOutcome)
        {
            return enumOutcome == OUTCOME.SUCCESS ? "Pass" : "Fail";
        }

        /// <summary>
        /// Called when a stage changes and on every page refresh, so the countdown and the outcomes
        /// stay current on screen.
        /// </summary>
        private void RaiseLBTProperties()
        {
            RaisePropertyChanged(nameof(sLBTStateLabel));
            RaisePropertyChanged(nameof(sLBTTimeRemaining));
            RaisePropertyChanged(nameof(sLBTLetByOutcome));
            RaisePropertyChanged(nameof(sLBTTightnessOutcome));
            RaisePropertyChanged(nameof(sLBTOverallOutcome));
            RaisePropertyChanged(nameof(bLBTStartButtonEnabled));
            RaisePropertyChanged(nameof(bLBTReportButtonEnabled));
        }
        #endregion
    }
}
