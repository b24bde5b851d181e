using System;
using System.IO;
using System.Linq;
using Plugin.BLE;
using PhoneHost;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The SP9080 vibration meter, the SP670 high pressure probe, the 605BT vacuum gauge and the clamp meter.
    /// </summary>
    public class PressureVibrationClampTests
    {
        #region Devices
        private static readonly Guid guidVibrationService = new Guid("7e2ccf2a-37bc-45b0-9331-128f406da5a2");
        private static readonly Guid guidISO = new Guid("7a2ce54a-37bc-45b0-9331-128f406da5a2");
        private static readonly Guid guidTotalG = new Guid("7a5ce54a-37bc-45b0-9331-128f406da5a2");
        private static readonly Guid guidBDU = new Guid("7a5ce34a-37bc-45b0-9331-128f406da5a2");

        private static readonly Guid guidVacuumService = new Guid("C7018FC1-CAE7-423A-BE71-FB6CF979C131");
        private static readonly Guid guidVacuumReading = new Guid("C945D578-61E8-4511-BF0F-EF7E6F9DE7EA");
        private static readonly Guid guidVacuumUnits = new Guid("5009C775-71D3-455D-B705-A1A5F7070610");

        private static readonly Guid guidClampReading = new Guid("6B33011C-383F-4070-9E33-4FCECDBE2DBE");

        private static Instrument ConnectSP9080(string sISO, string sTotalG, string sBDU)
        {
            Instrument meter = Instrument.Connect("SP9080-3001", guidVibrationService, guidISO, sISO);
            meter.device.PushText(guidVibrationService, guidTotalG, sTotalG);
            meter.device.PushText(guidVibrationService, guidBDU, sBDU);
            return meter;
        }

        /// <summary>
        /// A 605BT that has finished its start-up and reads in microns.
        /// </summary>
        private static Instrument ConnectVacuumGauge(string sMicrons)
        {
            Instrument gauge = ConnectVacuumGaugeReading(sMicrons);
            Instrument.WaitFor("RECORD");
            gauge.device.PushText(guidVacuumService, guidVacuumUnits, "Micron");
            Instrument.WaitFor(sMicrons);
            return gauge;
        }

        private static Instrument ConnectVacuumGaugeReading(string sFirstReading)
        {
            return Instrument.Connect("605BT-4001", guidVacuumService, guidVacuumReading, sFirstReading, instrument =>
            {
                SimulatedDevice device = instrument.device;
                device.PushText(guidVacuumService, new Guid("75C48BA5-2560-4CF8-9C6C-D218A3937D15"), "80");
                device.PushText(guidVacuumService, new Guid("E41960BC-90BC-4079-8C91-DEBBB7B95648"), "4001");
                device.PushText(guidVacuumService, guidVacuumUnits, "Micron");
                device.PushText(guidVacuumService, guidVacuumReading, sFirstReading);
            });
        }

        /// <summary>
        /// An OBDELIA285 on ACV that answers the app's commands as the meter does: a reading for READ_SINGLE, its
        /// states for the GET commands (function on, the others off, range auto), sReply for each SET command, and
        /// readings from READ_ON on.
        /// </summary>
        private static Instrument ConnectClampMeter(string sReply = "OK")
        {
            return Instrument.Connect("OBDELIA285-5001", Instrument.guidReadingService, guidClampReading, null, instrument =>
            {
                SimulatedDevice device = instrument.device;
                device.WriteReceived += (sender, write) =>
                {
                    string sCommand = write.Text.TrimEnd();
                    if (sCommand == "READ_ON@")
                    {
                        Phone.Post(() => instrument.KeepSending("ACV 230.5 V\r\n"));
                    }
                    string sAnswer = sCommand == "READ_SINGLE@" ? "ACV 230.5 V"
                        : sCommand == "GET_BT_FUN@" ? "ON"
                        : sCommand == "GET_BT_RNG@" ? "AUTO"
                        : sCommand.StartsWith("GET_") ? "OFF"
                        : sCommand.StartsWith("SET_") ? sReply : null;
                    if (sAnswer != null)
                    {
                        Phone.PostAfter(TimeSpan.FromMilliseconds(20), () => device.PushText(Instrument.guidReadingService, guidClampReading, sAnswer + "\r\n"));
                    }
                };
            });
        }

        /// <summary>
        /// The meter holds: its held reading is shown under a HOLD label.
        /// </summary>
        private static bool ShowsHoldReading()
        {
            return Screen.Items().Any(item => item.sKind == "Label" && item.sText == "HOLD");
        }

        private static string[] Commands(Instrument instrument)
        {
            return instrument.device.Written.Select(write => write.Text.TrimEnd()).ToArray();
        }
        #endregion

        #region SP9080
        [Fact]
        public void VibrationReadingsReachTheScreenAndTheReport()
        {
            ConnectSP9080("4.56", "0.8766", "12");
            Instrument.WaitFor("4.6");
            Instrument.WaitFor("0.877");
            Assert.Equal("12", Instrument.ValueBefore("BDU"));

            TestPhone.Run("tap Create Report");
            string sCsv = Instrument.EmailedCsv();
            Assert.Contains("- Live Vibration Report -", sCsv);
            Assert.Contains("ISO,4.6 mm/s", sCsv);
            Assert.Contains("Total,0.877 g", sCsv);
            Assert.Contains("BDU,12 BDU", sCsv);
        }

        [Theory]
        [InlineData("4.4", "49", "Green", "Green")]
        [InlineData("4.5", "50", "Orange", "Orange")]
        [InlineData("7.1", "100", "Red", "Red")]
        public void AlarmColoursFollowTheWarningAndCriticalLevels(string sISO, string sBDU, string sISOColour, string sBDUColour)
        {
            ConnectSP9080(sISO, "1.0", sBDU);
            Instrument.WaitFor(sISO);
            Instrument.WaitFor(sBDU);
            Assert.Equal((Color)typeof(Color).GetField(sISOColour).GetValue(null), FrameAround(sISO).BackgroundColor);
            Assert.Equal((Color)typeof(Color).GetField(sBDUColour).GetValue(null), FrameAround(sBDU).BackgroundColor);
        }

        private static Frame FrameAround(string sReading)
        {
            Element element = Screen.Find(sReading, item => true).element;
            while (!(element is Frame))
            {
                element = element.Parent;
            }
            return (Frame)element;
        }

        [Fact]
        public void TappingTheISOReadingChangesItsUnit()
        {
            ConnectSP9080("4.56", "1.0", "12");
            Instrument.WaitFor("ISO mm/s");
            TestPhone.Run("tap ISO mm/s");
            Instrument.WaitFor("ISO inch/s");
            Assert.Equal("0.180", Instrument.ValueBefore("ISO inch/s"));
        }

        [Fact]
        public void LeavingTheReportRestartsTheLiveReadings()
        {
            Instrument meter = ConnectSP9080("4.56", "1.0", "12");
            Instrument.WaitFor("4.6");
            TestPhone.Run("tap Create Report");
            Instrument.WaitFor("< Back");
            TestPhone.Run("tap < Back");
            meter.Send("8.0");
            Instrument.WaitFor("8.0");
        }
        #endregion

        #region SP670
        [Fact]
        public void HighPressureIsZeroedShownInBarAndReported()
        {
            Instrument probe = Instrument.Connect("SP670-6001", Instrument.guidReadingService, Instrument.guidReading, "12.5");
            Instrument.WaitFor("12.500");
            TestPhone.Run("tap Zero Reading");
            probe.Send("150.0");
            Instrument.WaitFor("137.500");
            TestPhone.Run("tap PSI");
            Instrument.WaitFor("Bar");
            Instrument.WaitFor("9.48");

            TestPhone.Run("tap Create Report");
            Assert.Contains("High Pressure,9.48 Bar", Instrument.EmailedCsv());
        }

        [Fact]
        public void HighPressureInInHgAndMmHgIsConvertedOnScreenAndReported()
        {
            Instrument.Connect("SP670-6003", Instrument.guidReadingService, Instrument.guidReading, "150.0");
            foreach (string sUnit in new[] { "PSI", "Bar", "MPa", "kPa" })
            {
                Instrument.WaitFor(sUnit);
                TestPhone.Run("tap " + sUnit);
            }
            Instrument.WaitFor("inHg");
            Instrument.WaitFor("305.40");
            TestPhone.Run("tap inHg");
            Instrument.WaitFor("mmHg");
            Instrument.WaitFor("7757.2");

            TestPhone.Run("tap Create Report");
            Assert.Contains("High Pressure,7757.2 mmHg", Instrument.EmailedCsv());
        }

        [Fact]
        public void ASavedHighPressureIsEmailedFromItsJobAfterAnotherScreen()
        {
            TestPhone.CreateApp();
            JobTests.EnterCompanyAndEngineer();
            Models.JobModel job = JobTests.SaveJob("J-100", "Alice Smith", bClosed: true);
            ReadingModel reading = new ReadingModel
            {
                deviceType = Resources.Enums.DEVICETYPE.SP670,
                readingType = Resources.Enums.READINGTYPE.LIVEPRESSURE,
                dHighPressureReadingPSI = 150,
                sReferenceID = "Live Pressure",
                dtDateTimeReadingTaken = DateTime.Now,
                guidParentID = job.guidItemID,
                sJobID = job.sJobID,
                bReadingClosed = true
            };
            App.ReadingsDB.SaveUpdateItem(reading, saved => reading = saved);
            // Pressure in mmHg; the refrigeration screen sets a reading type of its own.
            JobTests.Do("tap gear.png");
            JobTests.Do("tap units.png");
            JobTests.On<Pages.SettingsUnitsContentPage>();
            JobTests.Do("pick pickerHighPressureUnits mmHg");
            JobTests.Do("back");
            JobTests.Do("back");
            JobTests.On<Pages.LandingPage>();
            JobTests.Do("tap refrigeration.png");
            JobTests.On<Pages.RefrigerationSuperheatSubcoolingContentPage>();
            JobTests.Do("back");
            Assert.True(Phone.RunUntil(() => JobTests.Shows("OK")));
            JobTests.Do("tap OK");

            JobTests.Do("tap jobmanagement.png");
            JobTests.On<Pages.JobManagementPage>();
            JobTests.Do("tap View Closed Jobs");
            JobTests.On<Pages.ClosedJobsPage>();
            JobTests.Do("tap J-100 | Alice Smith");
            JobTests.On<Pages.ViewClosedJobPage>();
            JobTests.Do("tap Send eMail");
            JobTests.On<Pages.SignOffJobReportsPage>();
            string sBefore = Xamarin.Essentials.Email.LastMessageDirectory;
            JobTests.Do("tap eMail Selected Reports");
            Assert.True(Phone.RunUntil(() => Xamarin.Essentials.Email.LastMessageDirectory != sBefore), Screen.Show());
            string sCsv = File.ReadAllText(Directory.GetFiles(Xamarin.Essentials.Email.LastMessageDirectory).Single(sFile => sFile.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)));
            Assert.Contains("High Pressure,7757.2 mmHg", sCsv);
        }

        [Fact]
        public void ANonNumericPressureShowsDashesAndZeroesNothing()
        {
            Instrument probe = Instrument.Connect("SP670-6002", Instrument.guidReadingService, Instrument.guidReading, "12.5");
            Instrument.WaitFor("12.500");
            TestPhone.Run("tap Zero Reading");
            probe.Send("OVER");
            Instrument.WaitFor("----");
            TestPhone.Run("tap Zero Reading");
            probe.Send("150.0");
            Instrument.WaitFor("150.000");

            // The report, as the screen, has no number for a reading that is not one.
            probe.Send("OVER");
            Assert.True(Phone.RunUntil(() => !Instrument.Shows("150.000")));
            TestPhone.Run("tap Create Report");
            Assert.Contains("High Pressure,----", Instrument.EmailedCsv());
        }
        #endregion

        #region Vacuum gauge
        [Fact]
        public void VacuumIsShownInTheChosenUnitWhichIsKept()
        {
            Instrument gauge = ConnectVacuumGauge("450");
            TestPhone.Run("tap Microns");
            Instrument.WaitFor("list[4]");
            TestPhone.Run("tap Pa");
            Instrument.WaitFor("Pa");
            gauge.Send("300");
            Instrument.WaitFor("40");
            Assert.Equal("Pa", File.ReadAllText(Directory.GetFiles(Phone.sDataFolder, "Unit", SearchOption.AllDirectories).Single()));

            TestPhone.Run("tap Create Report");
            Assert.Contains("Vacuumgauge,40,Pa", Instrument.EmailedCsv());
        }

        [Fact]
        public void ARecordedVacuumTestIsSavedListedAndDeleted()
        {
            Instrument gauge = ConnectVacuumGauge("450");
            TestPhone.Run("tap RECORD");
            Instrument.WaitFor("Start");
            TestPhone.Run("tap Start");
            gauge.Send("350");
            Instrument.WaitFor("350");
            TestPhone.Run("tap Stop");
            TestPhone.Run("tap Save");
            Instrument.WaitFor("Record Title");
            TestPhone.Run("type [] evacuation");
            TestPhone.Run("tap Save");
            Assert.True(Phone.RunUntil(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0));

            string sFile = Directory.GetFiles(Phone.sDataFolder, "evacuation", SearchOption.AllDirectories).Single();
            Assert.Contains("\"Title\":\"evacuation\"", File.ReadAllText(sFile));
            TestPhone.Run("tab 2");
            Instrument.WaitFor("list[0]");
            Assert.Contains("| evacuation | 450 | 350", TestPhone.Run("show"));

            // The row's second button is the delete one.
            ((ImageButton)Screen.Items().Where(item => item.itemRow?.sName == "list[0]" && item.element is ImageButton).ElementAt(1).element).SendClicked();
            TestPhone.Run("answer ok");
            Assert.True(Phone.RunUntil(() => !File.Exists(sFile) && !Instrument.Shows("list[0]")));
        }

        [Fact]
        public void TheGraphGainsAPointEachRefreshUntilCleared()
        {
            ConnectVacuumGauge("450");
            TestPhone.Run("tab 1");
            OxyPlot.PlotModel plot = Screen.TopPage().Descendants().OfType<OxyPlot.Xamarin.Forms.PlotView>().Single().Model;
            Func<int> iPoints = () => plot.Series.OfType<OxyPlot.Series.LineSeries>().Sum(line => line.Points.Count);
            Assert.True(Phone.RunUntil(() => iPoints() >= 2));
            Assert.Equal(450, plot.Series.OfType<OxyPlot.Series.LineSeries>().SelectMany(line => line.Points).Last().Y);

            TestPhone.Run("tap Clear");
            Assert.True(iPoints() <= 1);
            Assert.True(Phone.RunUntil(() => iPoints() >= 2));
        }

        [Fact]
        public void TheStartUpCountdownIsShownUntilTheFirstReading()
        {
            Instrument gauge = ConnectVacuumGaugeReading("+   5");
            Instrument.WaitFor("5 sec\nLoading");
            gauge.Send("500");
            gauge.device.PushText(guidVacuumService, guidVacuumUnits, "Micron");
            Instrument.WaitFor("500");
            Assert.True(Instrument.Shows("Microns"));
        }
        #endregion

        #region Clamp meter
        [Fact]
        public void ClampMeterReadsLiveAndTakesItsKeys()
        {
            Instrument clamp = ConnectClampMeter();
            TestPhone.Run("tab 1");
            Instrument.WaitFor("230.5");
            Assert.True(Instrument.Shows("ACV"));
            Assert.Equal(new[] { "READ_SINGLE@", "GET_BT_FUN@", "GET_BT_REC@", "GET_BT_REL@", "GET_BT_HOLD@", "GET_BT_RNG@", "READ_ON@" }, Commands(clamp));

            TestPhone.Run("tap hold");
            Assert.True(Phone.RunUntil(ShowsHoldReading));
            // Any other key lets go of hold first.
            TestPhone.Run("tap range");
            Instrument.WaitFor("60.00 V");
            TestPhone.Run("tap 60.00 V");
            TestPhone.Run("tap rec");
            Assert.True(Phone.RunUntil(() => Commands(clamp).Length == 11));
            Assert.Equal(new[] { "SET_BT_HOLD_ON@", "SET_BT_HOLD_OFF@", "SET_BT_RNG_REF=2@", "SET_BT_REC=ON@" }, Commands(clamp).Skip(7));

            TestPhone.Run("tap Create Report");
            Assert.Contains("ACV,230.5,V", Instrument.EmailedCsv());
        }

        [Fact]
        public void ACommandTheMeterRefusesChangesNothing()
        {
            Instrument clamp = ConnectClampMeter("RULES");
            TestPhone.Run("tab 1");
            Instrument.WaitFor("230.5");
            TestPhone.Run("tap hold");
            Assert.True(Phone.RunUntil(() => Commands(clamp).Last() == "SET_BT_HOLD_ON@"));
            Assert.False(Phone.RunUntil(ShowsHoldReading, 1000));

            int iCommands = Commands(clamp).Length;
            TestPhone.Run("tap hold");
            Assert.True(Phone.RunUntil(() => Commands(clamp).Length > iCommands));
            Assert.Equal("SET_BT_HOLD_ON@", Commands(clamp).Last());
        }
        #endregion
    }
}
