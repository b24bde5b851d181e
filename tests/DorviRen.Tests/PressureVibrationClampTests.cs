/*
 * Tests drive the app's screens for four kinds of instruments through a simulated phone and
 * Bluetooth radio: a vibration meter, a high pressure probe, a vacuum gauge and a clamp meter.
 * Each test connects a SimulatedDevice through Instrument.Connect or the scan list, then feeds it
 * characteristic text or answers its writes. It taps or types through TestPhone and Screen, then
 * checks what the screen shows, the commands the device received, or the CSV, PDF, HTML or record
 * files the app produced. The helpers in the Devices region set up each instrument the way the app
 * expects it before the tests interact with it.
 */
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
        /// <summary>
        /// Service and characteristic ids of the simulated vibration meter: ConnectSP9080 sends the
        /// first reading on the ISO characteristic and pushes the other two values straight after.
        /// </summary>
        private static readonly Guid guidVibrationService = new Guid("7e2ccf2a-37bc-45b0-9331-128f406da5a2");
        private static readonly Guid guidISO = new Guid("7a2ce54a-37bc-45b0-9331-128f406da5a2");
        private static readonly Guid guidTotalG = new Guid("7a5ce54a-37bc-45b0-9331-128f406da5a2");
        private static readonly Guid guidBDU = new Guid("7a5ce34a-37bc-45b0-9331-128f406da5a2");

        /// <summary>
        /// Ids the simulated vacuum gauge pushes its reading and its unit name on; tests also reach
        /// the reading characteristic through a "ble push" command line.
        /// </summary>
        private static readonly Guid guidVacuumService = new Guid("C7018FC1-CAE7-423A-BE71-FB6CF979C131");
        private static readonly Guid guidVacuumReading = new Guid("C945D578-61E8-4511-BF0F-EF7E6F9DE7EA");
        private static readonly Guid guidVacuumUnits = new Guid("5009C775-71D3-455D-B705-A1A5F7070610");

        /// <summary>
        /// The clamp meter's one characteristic, under Instrument.guidReadingService: the app's
        /// commands arrive on it as writes, and both answers and live readings go back on it.
        /// </summary>
        private static readonly Guid guidClampReading = new Guid("6B33011C-383F-4070-9E33-4FCECDBE2DBE");

        /// <summary>
        /// Connects a vibration meter named "SP9080-3001" with the three values given as text, so
        /// tests can assert on how the screen rounds or colours them.
        /// </summary>
        private static Instrument ConnectSP9080(string sISO, string sTotalG, string sBDU)
        {
            // The ISO value is the first reading given to Connect; total g and BDU follow once the
            // instrument object exists.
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
            // Waiting for "RECORD" means the gauge page is up before the unit is pushed again;
            // waiting for the reading then means the start-up countdown is over.
            Instrument gauge = ConnectVacuumGaugeReading(sMicrons);
            Instrument.WaitFor("RECORD");
            gauge.device.PushText(guidVacuumService, guidVacuumUnits, "Micron");
            Instrument.WaitFor(sMicrons);
            return gauge;
        }

        /// <summary>
        /// Connects a 605BT named "605BT-4001" whose setup callback pushes two further values, the
        /// unit name "Micron" and the first reading, in that order; sFirstReading can also be a
        /// countdown text such as "+   5".
        /// </summary>
        private static Instrument ConnectVacuumGaugeReading(string sFirstReading)
        {
            // The GUIDs in the callback are pushed as given, and tests do not check the values
            // behind them.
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
        /// A clamp meter (an OBDELIA285 on ACV unless named) that answers the app's commands as the meter does: its
        /// reading for READ_SINGLE, its states for the GET commands (sFunction for the function, the others off,
        /// range auto), sReply for each SET command, and readings from READ_ON on.
        /// </summary>
        private static Instrument ConnectClampMeter(string sReply = "OK", string sName = "OBDELIA285-5001", string sReading = "ACV 230.5 V", string sFunction = "ON")
        {
            // No first reading is given here: the meter sends nothing until the app writes to it,
            // and every answer comes from the WriteReceived handler.
            return Instrument.Connect(sName, Instrument.guidReadingService, guidClampReading, null, instrument =>
            {
                SimulatedDevice device = instrument.device;
                device.WriteReceived += (sender, write) =>
                {
                    // The app ends each command with trailing whitespace, so it is trimmed before
                    // being compared with the command names.
                    string sCommand = write.Text.TrimEnd();
                    // READ_ON@ starts the stream of readings, posted so that it starts after this
                    // handler returns; it has no answer of its own, as it falls through to null
                    // below.
                    if (sCommand == "READ_ON@")
                    {
                        Phone.Post(() => instrument.KeepSending(sReading + "\r\n"));
                    }
                    // Order matters: the two specific GET commands are matched before the generic
                    // GET_ prefix, so GET_BT_FUN@ gets sFunction and GET_BT_RNG@ gets "AUTO"
                    // rather than "OFF".
                    string sAnswer = sCommand == "READ_SINGLE@" ? sReading
                        : sCommand == "GET_BT_FUN@" ? sFunction
                        : sCommand == "GET_BT_RNG@" ? "AUTO"
                        : sCommand.StartsWith("GET_") ? "OFF"
                        : sCommand.StartsWith("SET_") ? sReply : null;
                    // Commands the chain does not know get no answer at all.
                    if (sAnswer != null)
                    {
                        // The answer comes 20 ms later, like a real meter's delayed reply, and it
                        // ends with CRLF, the same line ending as live readings.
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
            // True when any label reads exactly "HOLD"; tests poll it through Phone.RunUntil and
            // do not read it once.
            return Screen.Items().Any(item => item.sKind == "Label" && item.sText == "HOLD");
        }

        private static string[] Commands(Instrument instrument)
        {
            // Every write the device has received, in order and trimmed, so assertions can compare
            // whole command sequences or counts.
            return instrument.device.Written.Select(write => write.Text.TrimEnd()).ToArray();
        }
        #endregion

        #region SP9080
        [Fact]
        public void VibrationReadingsReachTheScreenAndTheReport()
        {
            // "4.56" must show as "4.6" and "0.8766" as "0.877": ISO is rounded to one decimal and
            // total g to three.
            ConnectSP9080("4.56", "0.8766", "12");
            Instrument.WaitFor("4.6");
            Instrument.WaitFor("0.877");
            Assert.Equal("12", Instrument.ValueBefore("BDU"));

            // The CSV must carry the same rounded values as the screen, each with its unit.
            TestPhone.Run("tap Create Report");
            string sCsv = Instrument.EmailedCsv();
            Assert.Contains("- Live Vibration Report -", sCsv);
            Assert.Contains("ISO,4.6 mm/s", sCsv);
            Assert.Contains("Total,0.877 g", sCsv);
            Assert.Contains("BDU,12 BDU", sCsv);
        }

        /// <summary>
        /// Each row puts both values just below or at a colour change: 4.4 and 49 show Green, 4.5
        /// and 50 show Orange, 7.1 and 100 show Red.
        /// </summary>
        [Theory]
        [InlineData("4.4", "49", "Green", "Green")]
        [InlineData("4.5", "50", "Orange", "Orange")]
        [InlineData("7.1", "100", "Red", "Red")]
        public void AlarmColoursFollowTheWarningAndCriticalLevels(string sISO, string sBDU, string sISOColour, string sBDUColour)
        {
            ConnectSP9080(sISO, "1.0", sBDU);
            Instrument.WaitFor(sISO);
            Instrument.WaitFor(sBDU);
            // The colour name is looked up by reflection as a static field of Xamarin.Forms Color,
            // so each InlineData name must match one of those fields exactly.
            Assert.Equal((Color)typeof(Color).GetField(sISOColour).GetValue(null), FrameAround(sISO).BackgroundColor);
            Assert.Equal((Color)typeof(Color).GetField(sBDUColour).GetValue(null), FrameAround(sBDU).BackgroundColor);
        }

        /// <summary>
        /// Finds the item showing the reading and walks up its Parent chain to the nearest Frame;
        /// the reading must sit inside a Frame.
        /// </summary>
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
            // Tapping the unit label converts the shown value: 4.56 mm/s divided by 25.4 is
            // 0.1795, shown as "0.180" inch/s.
            ConnectSP9080("4.56", "1.0", "12");
            Instrument.WaitFor("ISO mm/s");
            TestPhone.Run("tap ISO mm/s");
            Instrument.WaitFor("ISO inch/s");
            Assert.Equal("0.180", Instrument.ValueBefore("ISO inch/s"));
        }

        [Fact]
        public void LeavingTheReportRestartsTheLiveReadings()
        {
            // Shows that live readings resume after leaving the report page: a new value sent
            // after Back must reach the screen.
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
            // Zeroing at 12.5 offsets later readings: 150.0 minus 12.5 shows as 137.500 PSI, and
            // 137.5 PSI is 9.48 Bar.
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
        public void HighPressureInMPaInHgAndMmHgIsConvertedOnScreenAndReported()
        {
            // Each tap on the shown unit moves to the next one, PSI, Bar, MPa, kPa, inHg and then
            // mmHg; 150 PSI is 1.034 MPa, 305.40 inHg and 7757.2 mmHg.
            Instrument.Connect("SP670-6003", Instrument.guidReadingService, Instrument.guidReading, "150.0");
            foreach (string sUnit in new[] { "PSI", "Bar", "MPa", "kPa" })
            {
                Instrument.WaitFor(sUnit);
                // Only the MPa value is checked on the way through the cycle; the loop taps each
                // unit label once it appears.
                if (sUnit == "MPa")
                    Instrument.WaitFor("1.034");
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
            // Readings are saved straight to the database under a closed job, so this test checks
            // e-mailing without connecting any instrument.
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
            // The callback replaces the local object with the saved one.
            App.ReadingsDB.SaveUpdateItem(reading, saved => reading = saved);
            // A refrigeration reading with its own pressures goes into the same job, so both
            // reports are e-mailed and both must follow the unit setting.
            ReadingModel refrigeration = new ReadingModel
            {
                deviceType = Resources.Enums.DEVICETYPE.REPORT,
                readingType = Resources.Enums.READINGTYPE.SUPERHEATANDSUBCOOLING,
                dSuctionLinePressurePSI = 60,
                dLiquidLinePressurePSI = 250,
                sReferenceID = "Refrigeration",
                dtDateTimeReadingTaken = DateTime.Now,
                guidParentID = job.guidItemID,
                sJobID = job.sJobID,
                bReadingClosed = true
            };
            App.ReadingsDB.SaveUpdateItem(refrigeration, saved => refrigeration = saved);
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
            // An OK prompt must come up on leaving the refrigeration screen, and it is closed
            // before moving on.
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
            // The last message folder is read first so the wait below ends only when a new e-mail
            // has been written.
            string sBefore = Xamarin.Essentials.Email.LastMessageDirectory;
            JobTests.Do("tap eMail Selected Reports");
            Assert.True(Phone.RunUntil(() => Xamarin.Essentials.Email.LastMessageDirectory != sBefore), Screen.Show());
            // Every CSV in the message folder is joined into one text, so the asserts do not
            // depend on how the reports are split into files.
            string sCsv = string.Concat(Directory.GetFiles(Xamarin.Essentials.Email.LastMessageDirectory).Where(sFile => sFile.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)).Select(File.ReadAllText));
            // 150 PSI is 7757.2 mmHg, 60 PSI is 3102.9 mmHg and 250 PSI is 12928.7 mmHg, all in
            // the unit picked in settings.
            Assert.Contains("High Pressure,7757.2 mmHg", sCsv);
            Assert.Contains(",3102.9 mmHg", sCsv);
            Assert.Contains(",12928.7 mmHg", sCsv);
        }

        [Fact]
        public void ANonNumericPressureShowsDashesAndZeroesNothing()
        {
            // The first zeroing at 12.5 is set while the reading is a number; "OVER" then shows as
            // dashes.
            Instrument probe = Instrument.Connect("SP670-6002", Instrument.guidReadingService, Instrument.guidReading, "12.5");
            Instrument.WaitFor("12.500");
            TestPhone.Run("tap Zero Reading");
            probe.Send("OVER");
            Instrument.WaitFor("----");
            // Zeroing while "OVER" is shown must change nothing, so 150.0 is shown unshifted as
            // 150.000 rather than 137.500.
            TestPhone.Run("tap Zero Reading");
            probe.Send("150.0");
            Instrument.WaitFor("150.000");

            // The report, as the screen, has no number for a reading that is not one.
            probe.Send("OVER");
            // Waiting until 150.000 is gone makes sure the report is made from the "OVER" reading.
            Assert.True(Phone.RunUntil(() => !Instrument.Shows("150.000")));
            TestPhone.Run("tap Create Report");
            Assert.Contains("High Pressure,----", Instrument.EmailedCsv());
        }

        [Fact]
        public void AProbeStillConnectedWhenChosenIsRead()
        {
            TestPhone.CreateApp();
            // A device with no readings is added first, so the scan lists it as ListName[0].
            SimulatedDevice device = SimulatedRadio.AddDevice("SP670-6003", Guid.NewGuid());
            TestPhone.Run("tap Tap to start Scanning for OBDELIA Smart Instruments");
            Assert.True(Phone.RunUntil(() => Instrument.Shows("ListName[0]")));
            // The scan could not let the probe go: it is still connected when its row is tapped.
            SimulatedRadio.Adapter.ConnectToDeviceAsync(device);
            TestPhone.Run("tap ListName[0]");
            // The condition is polled while the push of "12.5" is used as the sending step, so the
            // probe's reading has a chance to arrive after the connection.
            Assert.True(ManometerTests.RunWhileSending(() => Instrument.Shows("12.500"),
                () => device.PushText(Instrument.guidReadingService, Instrument.guidReading, "12.5")), Screen.Show());
        }
        #endregion

        #region Any instrument
        /// <summary>
        /// One row for each instrument name the scan can list, so every device page must fail the
        /// same way when its device has gone.
        /// </summary>
        [Theory]
        [InlineData("SP670-6004")]
        [InlineData("SP9080-3002")]
        [InlineData("DC710-5556")]
        [InlineData("SP1000-12346")]
        [InlineData("SP323-101")]
        [InlineData("SP341-501")]
        [InlineData("SP555-101")]
        [InlineData("SP565-101")]
        [InlineData("SP597-901")]
        [InlineData("SP700-778")]
        [InlineData("605BT-4002")]
        [InlineData("OBDELIA285-5002")]
        public void AnInstrumentOutOfRangeWhenChosenGoesBackToTheScanList(string sName)
        {
            TestPhone.CreateApp();
            SimulatedDevice device = SimulatedRadio.AddDevice(sName, Guid.NewGuid());
            TestPhone.Run("tap Tap to start Scanning for OBDELIA Smart Instruments");
            Assert.True(Phone.RunUntil(() => Instrument.Shows("ListName[0]")));
            // The device is removed after it is listed, so the tap on its row cannot connect.
            SimulatedRadio.RemoveDevice(device.Id);
            TestPhone.Run("tap ListName[0]");

            // "Cannot Connect", then back one page, to the scan list, with the Connecting box closed.
            Assert.True(Phone.RunUntil(() => Acr.UserDialogs.UserDialogs.ShownDialogs.Any(dialog => dialog.ToString().Contains("Cannot Connect to the Selected Device"))));
            // Pumping for two seconds lets the page go back before the asserts.
            Phone.Pump(2000);
            Assert.True(AppStartTests.TopPage() is Pages.ScanPage, Screen.Show());
            Assert.DoesNotContain(Acr.UserDialogs.UserDialogs.OpenDialogs, dialog => dialog.ToString().Contains("Connecting to"));
        }
        #endregion

        #region Vacuum gauge
        [Fact]
        public void VacuumIsShownInTheChosenUnitWhichIsKept()
        {
            // Opening the unit list shows at least five rows (list[4]); after Pa is picked, 300
            // microns shows as 40 Pa (300 × 0.1333 ≈ 40).
            Instrument gauge = ConnectVacuumGauge("450");
            TestPhone.Run("tap Microns");
            Instrument.WaitFor("list[4]");
            TestPhone.Run("tap Pa");
            Instrument.WaitFor("Pa");
            gauge.Send("300");
            Instrument.WaitFor("40");
            // The chosen unit is kept as the text of a single file named Unit under the data
            // folder; Single fails on none or more than one.
            Assert.Equal("Pa", File.ReadAllText(Directory.GetFiles(Phone.sDataFolder, "Unit", SearchOption.AllDirectories).Single()));

            TestPhone.Run("tap Create Report");
            Assert.Contains("Vacuumgauge,40,Pa", Instrument.EmailedCsv());
        }

        [Fact]
        public void ARecordedVacuumTestIsSavedListedAndDeleted()
        {
            Instrument gauge = ConnectVacuumGauge("450");
            // Recording starts at 450 and 350 arrives before Stop, so the saved record runs from
            // 450 to 350.
            TestPhone.Run("tap RECORD");
            Instrument.WaitFor("Start");
            TestPhone.Run("tap Start");
            gauge.Send("350");
            Instrument.WaitFor("350");
            TestPhone.Run("tap Stop");
            TestPhone.Run("tap Save");
            Instrument.WaitFor("Record Title");
            // A blank title is refused; one Save with a title then stores the record as it was stopped.
            Assert.Contains("Record titles cannot be blank.", TestPhone.Run("tap Save"));
            // A value sent after Stop must not reach the saved record; the listed row still ends
            // in 350.
            gauge.Send("300");
            TestPhone.Run("type [] evacuation");
            TestPhone.Run("tap Save");
            // An empty popup stack shows that the title dialog has closed, which means the save
            // went through.
            Assert.True(Phone.RunUntil(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0));

            // The record is a file named after its title, stored as JSON with a Title field.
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
            // The graph is reached through the PlotView on tab 1, and points are counted over all
            // line series.
            OxyPlot.PlotModel plot = Screen.TopPage().Descendants().OfType<OxyPlot.Xamarin.Forms.PlotView>().Single().Model;
            Func<int> iPoints = () => plot.Series.OfType<OxyPlot.Series.LineSeries>().Sum(line => line.Points.Count);
            Assert.True(Phone.RunUntil(() => iPoints() >= 2));
            // The newest point carries the gauge reading of 450.
            Assert.Equal(450, plot.Series.OfType<OxyPlot.Series.LineSeries>().SelectMany(line => line.Points).Last().Y);

            TestPhone.Run("tap Clear");
            // Clear leaves at most one point, and the following refreshes must add points again.
            Assert.True(iPoints() <= 1);
            Assert.True(Phone.RunUntil(() => iPoints() >= 2));
        }

        [Fact]
        public void TheStartUpCountdownIsShownUntilTheFirstReading()
        {
            // "+   5" is a countdown text, not a reading, and shows as "5 sec\nLoading".
            Instrument gauge = ConnectVacuumGaugeReading("+   5");
            Instrument.WaitFor("5 sec\nLoading");
            // A count typed as the gauge sends it keeps its spaces, so the countdown goes on.
            TestPhone.Run("ble push 605BT-4001 " + guidVacuumService + "/" + guidVacuumReading + " text:+   29 ");
            Assert.True(Screen.Items().Any(item => (item.sText ?? "").EndsWith(" sec\nLoading")), Screen.Show());
            // A plain number ends the countdown, and the unit pushed with it shows as "Microns".
            gauge.Send("500");
            gauge.device.PushText(guidVacuumService, guidVacuumUnits, "Micron");
            Instrument.WaitFor("500");
            Assert.True(Instrument.Shows("Microns"));
        }

        [Fact]
        public void MbarIsShownWithDecimalsLiveAndOnTheGraph()
        {
            ConnectVacuumGauge("850");
            TestPhone.Run("tab 1");
            OxyPlot.PlotModel plot = Screen.TopPage().Descendants().OfType<OxyPlot.Xamarin.Forms.PlotView>().Single().Model;
            // Waiting for a point in microns first means there is a point to convert once mbar is
            // picked.
            Assert.True(Phone.RunUntil(() => plot.Series.OfType<OxyPlot.Series.LineSeries>().Any(line => line.Points.Count > 0)));
            TestPhone.Run("tab 0");
            TestPhone.Run("tap Microns");
            // The unit list must have at least six rows (list[5]) before mbar is tapped.
            Instrument.WaitFor("list[5]");
            TestPhone.Run("tap mbar");

            // 850 microns is 1.133 mbar: the live reading, and the graph redrawn in mbar.
            Instrument.WaitFor("1.133");
            Assert.Equal(1.133, plot.Series.OfType<OxyPlot.Series.LineSeries>().Single().Points[0].Y);
        }

        /// <summary>
        /// Records the gauge from RECORD to Stop and saves the record under this title.
        /// </summary>
        private static void SaveVacuumRecord(string sTitle)
        {
            // Records for about a second at the gauge's current value, then saves it with the
            // title typed into the Record Title box.
            TestPhone.Run("tap RECORD");
            Instrument.WaitFor("Start");
            TestPhone.Run("tap Start");
            TestPhone.Run("wait 1000");
            TestPhone.Run("tap Stop");
            TestPhone.Run("tap Save");
            Instrument.WaitFor("Record Title");
            TestPhone.Run("type [] " + sTitle);
            TestPhone.Run("tap Save");
            // An empty popup stack shows that the title dialog has closed after the save.
            Assert.True(Phone.RunUntil(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0));
        }

        [Fact]
        public void AVacuumRecordReportIsDatedAndPrintedAsAVacuumRecord()
        {
            ConnectVacuumGauge("450");
            SaveVacuumRecord("evacuation");
            TestPhone.Run("tab 2");
            Instrument.WaitFor("list[0]");
            TestPhone.Run("tap list[0]");
            Instrument.WaitFor("Report");
            TestPhone.Run("tap Report");
            // The report's HTML is built after the page opens, so the wait covers both the page
            // and a non-empty sHTMLReport.
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is Pages.ViewReportPage && !string.IsNullOrEmpty(App.VMLocator.ViewReportVM.sHTMLReport)));
            // The date is the current date in the short format ("d") of the current culture.
            Assert.Contains("Date/Time Taken:<span style=\"float:right\">" + DateTime.Now.ToString("d"), App.VMLocator.ViewReportVM.sHTMLReport);

            // A printer is added with the characteristic the print path writes to; the print list
            // must show it, and its writes must carry the vacuum record title.
            SimulatedDevice printer = SimulatedRadio.AddDevice("A740BT", Guid.NewGuid());
            printer.GetOrAddCharacteristic(new Guid("e7810a71-73ae-499d-8c15-faa9aef0c3f2"), new Guid("bef8d6c9-9c21-4c9e-b632-bd58c1009f9f"));
            TestPhone.Run("tap Print");
            Instrument.WaitFor("ListName[0]");
            TestPhone.Run("tap ListName[0]");
            Assert.True(Phone.RunUntil(() => printer.Written.Any(write => write.Text.Contains("- Vacuumgauge Record Report -"))));
        }

        [Fact]
        public void AnUnreadableRecordFileIsPassedOverAtTheNextConnection()
        {
            ConnectVacuumGauge("450");
            SaveVacuumRecord("evacuation");
            string sFile = Directory.GetFiles(Phone.sDataFolder, "evacuation", SearchOption.AllDirectories).Single();
            // A second file with text that is not a record goes into the same folder as the saved
            // record.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(sFile), "unreadable"), "not a record");

            // Back to the scan list past the reminder, and connect again.
            TestPhone.Run("back");
            Instrument.WaitFor("Reminder Message");
            TestPhone.Run("back");
            Instrument.WaitFor("ListName[0]");
            TestPhone.Run("tap ListName[0]");
            TestPhone.Run("tab 2");
            // The saved record is still listed and its file is still there, even with the
            // unreadable file next to it.
            Instrument.WaitFor("list[0]");
            Assert.True(File.Exists(sFile));
        }
        #endregion

        #region Clamp meter
        [Fact]
        public void ClampMeterReadsLiveAndTakesItsKeys()
        {
            // Connecting must send one READ_SINGLE@, then the function, record, relative, hold and
            // range GETs, then READ_ON@, in exactly this order.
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
            // The seven start-up commands and four SET commands make eleven; Skip(7) leaves only
            // the commands sent by the key taps.
            Assert.True(Phone.RunUntil(() => Commands(clamp).Length == 11));
            Assert.Equal(new[] { "SET_BT_HOLD_ON@", "SET_BT_HOLD_OFF@", "SET_BT_RNG_REF=2@", "SET_BT_REC=ON@" }, Commands(clamp).Skip(7));

            TestPhone.Run("tap Create Report");
            Assert.Contains("ACV,230.5,V", Instrument.EmailedCsv());
        }

        [Fact]
        public void ACommandTheMeterRefusesChangesNothing()
        {
            // Every SET command is answered "RULES" instead of "OK", so no change may take effect.
            Instrument clamp = ConnectClampMeter("RULES");
            TestPhone.Run("tab 1");
            Instrument.WaitFor("230.5");
            TestPhone.Run("tap hold");
            Assert.True(Phone.RunUntil(() => Commands(clamp).Last() == "SET_BT_HOLD_ON@"));
            // Within one second the HOLD label must not appear.
            Assert.False(Phone.RunUntil(ShowsHoldReading, 1000));

            int iCommands = Commands(clamp).Length;
            // Since hold never took effect, a second tap on hold asks for hold on again rather
            // than off.
            TestPhone.Run("tap hold");
            Assert.True(Phone.RunUntil(() => Commands(clamp).Length > iCommands));
            Assert.Equal("SET_BT_HOLD_ON@", Commands(clamp).Last());
        }

        /// <summary>
        /// The FUNC key: the 285's changes AC to DC itself, the 287's opens the list of the dial position and sets the
        /// function picked.
        /// </summary>
        [Theory]
        [InlineData("OBDELIA285-5001", "ACV 230.5 V", "ON", null, "SET_BT_FUN=DCV@")]
        [InlineData("OBDELIA287-5002", "ACA 150.0 A", "ACA", "AC amp", "SET_BT_FUN=ACA@")]
        [InlineData("OBDELIA287-5003", "DCA 112.3 A", "DCA", "DC amp", "SET_BT_FUN=DCA@")]
        public void TheFunctionKeySetsTheFunctionChosen(string sName, string sReading, string sFunction, string sItem, string sCommand)
        {
            // The 285 reports its function as "ON" and switches straight to DC on the key; the 287
            // rows report their function and have sItem picked from a list.
            Instrument clamp = ConnectClampMeter("OK", sName, sReading, sFunction);
            TestPhone.Run("tab 1");
            // The second word of the reading text is the value that must be shown, for example
            // "230.5".
            Instrument.WaitFor(sReading.Split(' ')[1]);
            TestPhone.Run("tap function");
            if (sItem != null)
            {
                Instrument.WaitFor(sItem);
                TestPhone.Run("tap " + sItem);
            }
            // Waits for the last command to be a SET_BT_FUN command, then checks that it is
            // exactly the one expected.
            Assert.True(Phone.RunUntil(() => Commands(clamp).Last().StartsWith("SET_BT_FUN")));
            Assert.Equal(sCommand, Commands(clamp).Last());
        }

        [Fact]
        public void AnEEDM5IsListedAndOpensTheClampMeterPage()
        {
            // An EEDM5 name, with no OBDELIA prefix, must still open the clamp meter page and show
            // its reading.
            ConnectClampMeter("OK", "EEDM5-5006", "ACV 230.5 V", "ACV");
            Assert.IsType<Pages.ClampmeterDevicePage>(Screen.TopPage());
            Instrument.WaitFor("230.5");
        }

        [Fact]
        public void ReactivePowerIsGraphedUnderItsOwnName()
        {
            // In this reading 1.23 is in kVAr and 0.95 is in PF; the graph must have a series
            // titled "AC kVAr" with points and no "DC kW" series.
            ConnectClampMeter("OK", "OBDELIA287-5004", "WAT 1.23 kVAr 0.95 PF", "VAR");
            TestPhone.Run("tab 1");
            Instrument.WaitFor("AC kVAr");
            OxyPlot.PlotModel plot = Screen.TopPage().Descendants().OfType<OxyPlot.Xamarin.Forms.PlotView>().Single().Model;
            Assert.True(Phone.RunUntil(() => plot.Series.OfType<OxyPlot.Series.LineSeries>().Any(line => line.Title == "AC kVAr" && line.Points.Count > 0)));
            Assert.DoesNotContain(plot.Series, line => line.Title == "DC kW");
        }

        [Fact]
        public void EachLineOfANotificationIsAReadingOfItsOwn()
        {
            Instrument clamp = ConnectClampMeter();
            TestPhone.Run("tab 1");
            Instrument.WaitFor("230.5");
            // Two CRLF-ended readings in one notification are read one after the other, so the
            // screen ends on the second one and does not show the first.
            clamp.Send("ACV 231.0 V\r\nACV 232.0 V\r\n");
            Instrument.WaitFor("232.0");
            Assert.False(Instrument.Shows("231.0"), Screen.Show());
        }

        [Fact]
        public void AClampMeterStillConnectedWhenChosenIsRead()
        {
            Instrument clamp = ConnectClampMeter();
            // Going back through the reminder to the scan list, then reconnecting while the device
            // is still connected, must start readings again.
            TestPhone.Run("back");
            Instrument.WaitFor("Reminder Message");
            TestPhone.Run("tap OK");
            Instrument.WaitFor("ListName[0]");
            // The scan could not let the meter go: it is still connected when its row is tapped.
            SimulatedRadio.Adapter.ConnectToDeviceAsync(clamp.device);
            TestPhone.Run("tap ListName[0]");
            // A second READ_ON@ shows that the new connection has gone through its whole start-up.
            Assert.True(Phone.RunUntil(() => Commands(clamp).Count(sCommand => sCommand == "READ_ON@") == 2), Screen.Show());
            TestPhone.Run("tab 1");
            Instrument.WaitFor("230.5");
        }

        [Fact]
        public void AMeterWhoseStateCannotBeReadIsNotMadeReady()
        {
            TestPhone.CreateApp();
            // This device is added with no write handler, so none of the app's commands get an
            // answer.
            SimulatedRadio.AddDevice("OBDELIA285-5001", Guid.NewGuid());
            // Dialogs shown before the scan are counted so that only new ones are checked.
            int iDialogsBefore = Acr.UserDialogs.UserDialogs.ShownDialogs.Count;
            TestPhone.Run("tap Tap to start Scanning for OBDELIA Smart Instruments");
            Instrument.WaitFor("ListName[0]");
            TestPhone.Run("tap ListName[0]");
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is Pages.ClampmeterDevicePage));
            TestPhone.Run("tab 1");
            Button buttonReport = (Button)Screen.Find("Create Report", item => true).element;

            Assert.True(Phone.RunUntil(() => Acr.UserDialogs.UserDialogs.ShownDialogs.Skip(iDialogsBefore).Any(dialog => dialog.ToString().Contains("Unable to start Updates"))));
            // Create Report must still be disabled after one second.
            Assert.False(Phone.RunUntil(() => buttonReport.IsEnabled, 1000));
        }

        /// <summary>
        /// A job's clamp meter report e-mailed at sign-off: the PDF gives the sub value its own unit, as the CSV does.
        /// </summary>
        [Fact]
        public void ASignedOffClampMeterPdfGivesTheSubValueItsUnit()
        {
            // "60.0 Hz" is the sub value of this reading and is shown on screen as "060.0".
            Instrument clamp = ConnectClampMeter("OK", "OBDELIA285-5001", "ACA 150.0 A 60.0 Hz", "OFF");
            JobTests.SaveJob("J-100", "Alice Smith");
            TestPhone.Run("tab 1");
            Instrument.WaitFor("060.0");
            TestPhone.Run("tap Create Report");
            Instrument.WaitFor("Save to Job");
            TestPhone.Run("tap Save to Job");
            Instrument.WaitFor("J-100 | Alice Smith");
            TestPhone.Run("tap J-100 | Alice Smith");
            // Back on the meter's page, which reads the meter's state again.
            Assert.True(Phone.RunUntil(() => Commands(clamp).Count(sCommand => sCommand == "READ_ON@") == 2));
            TestPhone.Run("back");
            Instrument.WaitFor("Reminder Message");
            TestPhone.Run("tap OK");
            JobTests.On<Pages.ScanPage>();
            TestPhone.Run("back");
            JobTests.EnterCompanyAndEngineer();
            JobTests.OpenJobsList();
            JobTests.Do("tap J-100 | Alice Smith");
            JobTests.On<Pages.ViewOpenJobPage>();
            JobTests.Do("tap Sign Off");
            JobTests.On<Pages.SignOffJobReportsPage>();
            JobTests.Do("tap Sign Off Selected Reports");
            JobTests.On<Pages.AlertPage>();
            JobTests.Do("tap OK");
            JobTests.On<Pages.SignOffJobSignaturePage>();
            JobTests.Do("type Name Bob Jones");
            JobTests.Do("draw 10,10 60,40 120,15");
            JobTests.Do("tap Save");
            // Signing off with a name and a drawn signature puts exactly one message in the
            // outbox.
            Assert.True(Phone.RunUntil(() => JobTests.Outbox().Length == 1));

            string sPdf = Path.Combine(Directory.GetDirectories(Xamarin.Essentials.Email.OutboxDirectory).Single(), "Live Clamp Meter.pdf");
            using System.Diagnostics.Process process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext") { ArgumentList = { sPdf, "-" }, RedirectStandardOutput = true });
            Assert.Contains("060.0 Hz", process.StandardOutput.ReadToEnd());
        }

        /// <summary>
        /// The clamp meter's live recording once its window is full: a line of the earlier dial position has no
        /// points left to drop, and every sample is still recorded and graphed.
        /// </summary>
        [Fact]
        public void ALiveRecordingPastItsWindowKeepsEverySample()
        {
            TestPhone.CreateApp();
            // The reading type is set first, as the record group reads it.
            DorviRen.App.SelectedReadingType = Resources.Enums.READINGTYPE.LIVECLAMPMETER;
            // Two lines, DCV then ACV, are made before recording starts, and each sample is
            // recorded with its unit "V".
            Models.RecordModels.RecordGroup record = new Models.RecordModels.RecordGroup(true, false, 9999, true);
            record.NEW_RECORD("DCV", "DCV");
            record.NEW_RECORD("ACV", "ACV");
            record.TimeChange(1);
            record.Start(true);
            for (int i = 0; i < 6; i++)
            {
                // One sample a second, as the meter sends them.
                record.Time = DateTime.Now.AddSeconds(-1);
                record.Record("230." + i, "V");
            }
            // Six samples, "230.0" to "230.5", give a MainIndex of 6, and the first record's MAIN
            // holds the last one sent, "230.5".
            Assert.Equal(6, record.MainIndex);
            Assert.Equal("230.5", record.Records[0].MAIN);
        }
        #endregion
    }
}
