/*
 * Tests the app's data layer through the App table helpers, each on a freshly created app.
 * Settings must survive a database reconnect. Job and reading queries must filter by open state
 * and by text in any letter case, and sub-readings must be stored under their reading. Refrigerant
 * lookups must return a row near 40 °F for a known pressure and null outside the tables. The
 * refrigerant test repeats its lookup under de-DE and puts the previous culture back in finally.
 */
using System;
using System.Globalization;
using System.Linq;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The app's SQLite data: settings, jobs with their readings, and the refrigerant tables.
    /// </summary>
    public class DataTests
    {
        [Fact]
        public void SettingsSavedThroughTheTableHelpersAreReadBackAfterTheDatabaseIsOpenedAgain()
        {
            TestPhone.CreateApp();
            SettingsModel settings = App.SettingsDB.LoadSettings();
            settings.sCompanyName = "Heat & Gas Ltd";
            settings.iPressureUnits = PRESSUREUNITS.KPA;
            // SaveUpdateItem gets an empty callback here, so only the stored row matters.
            App.SettingsDB.SaveUpdateItem(settings, item => { });

            // Reconnecting and setting up the table helpers again means the settings read below
            // must have come back through the database.
            App.Database.ReconnectDatabase();
            App.InitialiseTableDBs();
            SettingsModel settingsRead = App.SettingsDB.LoadSettings();
            Assert.Equal(settings.guidItemID, settingsRead.guidItemID);
            Assert.Equal("Heat & Gas Ltd", settingsRead.sCompanyName);
            Assert.Equal(PRESSUREUNITS.KPA, settingsRead.iPressureUnits);
            // Only one row after saving and reloading means the save updated the loaded settings
            // row rather than adding a second one.
            Assert.Equal(1, App.SettingsDB.GetItemCount());
        }

        [Fact]
        public void JobWithItsReadingsIsFoundByTheOpenJobsQueryAndAClosedOneIsNot()
        {
            TestPhone.CreateApp();
            JobModel job = new JobModel { sJobID = "J-100", sCustomerName = "Acme Heating", bJobClosed = false };
            // Two jobs are saved, one open and one closed, so each list query has something to
            // leave out.
            App.JobsDB.SaveUpdateItem(job, item => { });
            JobModel jobClosed = new JobModel { sJobID = "J-200", sCustomerName = "Acme Cooling", bJobClosed = true };
            App.JobsDB.SaveUpdateItem(jobClosed, item => { });
            ReadingModel reading = new ReadingModel { guidParentID = job.guidItemID, sReferenceID = "Kitchen duct", deviceType = DEVICETYPE.SP555, iSubReadingCount = 2 };
            reading.subReadings.Add(new SubReadingModel { dTemperatureReadingDegsC = 21.5, dtDateTimeReadingTaken = new DateTime(2026, 1, 5, 9, 0, 0) });
            reading.subReadings.Add(new SubReadingModel { dTemperatureReadingDegsC = 22.5, dtDateTimeReadingTaken = new DateTime(2026, 1, 5, 9, 1, 0) });
            // The reading is saved with its two sub-readings in the order they were added.
            App.ReadingsDB.SaveUpdateItem(reading, item => { });

            // Search text matches regardless of letter case: "ACME" and "acme" both find the
            // customer names. "J-200" finds nothing among open jobs because that job is closed.
            Assert.Equal(new[] { "J-100" }, App.JobsDB.GetOpenJobsList("ACME").Select(item => item.sJobID));
            Assert.Equal(new[] { "J-200" }, App.JobsDB.GetClosedJobsList("acme").Select(item => item.sJobID));
            Assert.Empty(App.JobsDB.GetOpenJobsList("J-200"));
            // "j-1" finds the open job by part of its job ID in lower case. "kitchen" matches the
            // reading whose reference is "Kitchen duct".
            ReadingModel readingFound = Assert.Single(App.ReadingsDB.GetReadingsListForJobID(App.JobsDB.GetOpenJobsList("j-1")[0].guidItemID, "kitchen"));
            Assert.Equal(new[] { 21.5, 22.5 }, readingFound.subReadings.Select(item => item.dTemperatureReadingDegsC));
            // The sub-readings come back in the order they were added, each with guidParentID set
            // to its reading's ID.
            Assert.All(readingFound.subReadings, item => Assert.Equal(reading.guidItemID, item.guidParentID));
            // The closed job was given no reading, so the check is false for it.
            Assert.False(App.ReadingsDB.AnyReadingsForJobID(jobClosed.guidItemID));
        }

        /// <summary>
        /// Each name is looked for in its own table (R1_R99, R100_R199, R200_R299, R300_R499, or All); the pressures
        /// are those at which a pressure-temperature chart gives 40 °F.
        /// </summary>
        [Theory]
        [InlineData("R22", 68.5)]
        [InlineData("R134a", 35.0)]
        [InlineData("R290", 64.5)]
        [InlineData("R410A", 118.04)]
        [InlineData("R1234yf", 37.0)]
        [InlineData("R600a", 12.0)]
        public void RefrigerantSaturationTemperatureIsLookedUpForAPressure(string sRefrigerant, double dPSIG)
        {
            TestPhone.CreateApp();
            // Each row names a refrigerant and a gauge pressure in psig.
            RefrigerantInfoModel info = App.refrigerantDatabase.GetRefrigerantInfo(sRefrigerant, dPSIG);
            Assert.NotNull(info);
            Assert.Equal(sRefrigerant, info.sRefrigerantName);
            // The returned row's pressure equals the requested one rounded to one decimal. For
            // example, 118.04 is found as 118.0.
            Assert.Equal(Math.Round(dPSIG, 1), info.dPSIG, 3);
            // Liquid saturation must be within 2 °F of 40 °F, and vapour saturation must lie
            // between the liquid figure and 42 °F.
            Assert.InRange(info.dLiquidSatuationDegF, 38.0, 42.0);
            Assert.InRange(info.dVaporSatuationDegF, info.dLiquidSatuationDegF, 42.0);

            // A comma-decimal phone finds the same row.
            CultureInfo cultureBefore = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Under a comma-decimal culture the lookup must find the same liquid temperature.
                // The ?. makes a null result a failed comparison rather than an exception.
                Assert.Equal(info.dLiquidSatuationDegF, App.refrigerantDatabase.GetRefrigerantInfo(sRefrigerant, dPSIG)?.dLiquidSatuationDegF);
            }
            finally
            {
                CultureInfo.CurrentCulture = cultureBefore;
            }
        }

        [Theory]
        [InlineData("R22", 900.0)]
        [InlineData("Rxyz", 30.0)]
        public void RefrigerantLookupOutsideTheTablesGivesNothing(string sRefrigerant, double dPSIG)
        {
            TestPhone.CreateApp();
            // 900 psig is beyond the R22 table and "Rxyz" fits no table, so both lookups must give
            // null rather than throw.
            Assert.Null(App.refrigerantDatabase.GetRefrigerantInfo(sRefrigerant, dPSIG));
        }
    }
}
