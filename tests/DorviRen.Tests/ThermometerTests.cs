/*
 * Drives the app through a simulated phone and Bluetooth radio to check the SP323, SP341 and SP597
 * screens and reports: live readings, differential temperature with one or two probes, logger
 * downloads, and SP341 field-zero calibration. Each test starts one or more SimulatedDevice
 * instances, sets their live values, connects or opens the calibration page, taps through the UI
 * and then checks the ReadingModel of the report. FakeFieldZero subscribes to a device's write
 * event, answers the field-zero and calibration-date characteristics, and records each command so
 * tests can check their order. Tests that switch CurrentCulture to German restore it in a finally
 * block, so later tests keep the culture they started with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorviRen.Resources.Enums;
using PhoneHost;
using Plugin.BLE;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The field zero of an SP341 as the app talks to it: "CMD*T0=READ" is answered with the offset, "CMD*T0=STORE"
    /// takes the probe's present reading as the new offset, "CMD*T0=DEFAULT" clears it, and "CMD*SCD=date" stores
    /// the calibration date where the app reads it back; each answered at once, or iReplyMs later.
    /// </summary>
    internal class FakeFieldZero
    {
        /// <summary>
        /// Writes to guidFieldZero and guidCalDateWrite are handled below; guidCalDateRead only
        /// receives the echoed date.
        /// </summary>
        public static readonly Guid guidFieldZero = new Guid("f91f6428-ae7c-458f-a8f0-be1ceaa957d9");
        public static readonly Guid guidCalDateWrite = new Guid("f5d02f2d-4e43-45b4-874d-c6f5543fb7db");
        public static readonly Guid guidCalDateRead = new Guid("728f5d14-45b2-41e0-9e70-35de1260d20b");

        /// <summary>
        /// The offset text the fake answers to READ with. STORE replaces it with the reading
        /// characteristic's value and DEFAULT sets it to "0.0". Tests read it afterwards to see
        /// what was stored.
        /// </summary>
        public string sOffset;
        /// <summary>
        /// The reply to STORE. Only "OK" moves the reading into sOffset, so a test that sets
        /// "Error" keeps the old offset.
        /// </summary>
        public string sStoreReply = "OK";
        /// <summary>
        /// With 0, replies are pushed synchronously inside the write handler. Any other value posts
        /// them that many milliseconds later.
        /// </summary>
        public int iReplyMs;
        /// <summary>
        /// Every text written to either handled characteristic, in arrival order, including the
        /// READ sent on connect.
        /// </summary>
        public readonly List<string> listCommands = new List<string>();

        /// <summary>
        /// The handler closes over this instance, so tests that discard the new FakeFieldZero still
        /// get the answers.
        /// </summary>
        public FakeFieldZero(SimulatedDevice device, string sOffset)
        {
            this.sOffset = sOffset;
            // Sends each reply as a notification under Instruments.guidService on the given
            // characteristic.
            Action<Guid, string> push = (guid, sText) =>
            {
                if (iReplyMs == 0)
                {
                    device.PushText(Instruments.guidService, guid, sText);
                }
                else
                {
                    // For example, iReplyMs = 800 delivers the reply 0.8 s after the write. The
                    // date and its "OK" are both posted with the same delay.
                    Phone.PostAfter(TimeSpan.FromMilliseconds(iReplyMs), () => device.PushText(Instruments.guidService, guid, sText));
                }
            };
            device.WriteReceived += (sender, write) =>
            {
                // Writes to any other characteristic, such as logger commands, are left to other
                // listeners.
                if (write.CharacteristicId == guidFieldZero)
                {
                    listCommands.Add(write.Text);
                    // Any other field-zero text, DEFAULT included, is answered "OK".
                    string sReply = "OK";
                    if (write.Text == "CMD*T0=READ")
                    {
                        sReply = this.sOffset;
                    }
                    else if (write.Text == "CMD*T0=STORE")
                    {
                        sReply = sStoreReply;
                        if (sReply == "OK")
                        {
                            // Takes the present live value, so after Live(device, "1.5") a
                            // successful STORE leaves sOffset at "1.5".
                            this.sOffset = device.FindCharacteristic(Instruments.guidReading).StringValue;
                        }
                    }
                    else if (write.Text == "CMD*T0=DEFAULT")
                    {
                        this.sOffset = "0.0";
                    }
                    push(guidFieldZero, sReply);
                }
                else if (write.CharacteristicId == guidCalDateWrite)
                {
                    listCommands.Add(write.Text);
                    // Pushes the date text without its "CMD*SCD=" prefix to the read
                    // characteristic first, then acknowledges the write with "OK".
                    push(guidCalDateRead, write.Text.Replace("CMD*SCD=", ""));
                    push(guidCalDateWrite, "OK");
                }
            };
        }
    }

    /// <summary>
    /// SP323 and SP341 thermometers and the SP597 thermo-hygrometer.
    /// </summary>
    public class ThermometerTests
    {
        #region SP323
        /// <summary>
        /// SP323 has no field zero, so the live 21.5 goes unchanged into a LIVETEMP report and its
        /// HTML.
        /// </summary>
        [Fact]
        public void Sp323LiveTemperatureReport()
        {
            SimulatedDevice device = Instruments.Start("SP323-100", "FW:1.05");
            Instruments.Live(device, "21.5");
            Instruments.Connect(0);
            Instruments.WaitFor("21.5");

            Instruments.Tap("Create Report");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(READINGTYPE.LIVETEMP, reading.readingType);
            Assert.Equal(21.5, reading.dTemperatureReadingDegsC);
            Assert.Contains("21.5", App.VMLocator.ViewReportVM.sHTMLReport);
        }

        /// <summary>
        /// The first two text values in each row are sent as the live reading, and the screen must
        /// show the given placeholder instead. Waiting for 21.5 first makes sure the placeholder
        /// replaces a shown reading. FakeFieldZero gives the SP341 rows an offset of 0.0 and only
        /// listens on the SP323 rows.
        /// </summary>
        [Theory]
        [InlineData("SP323-100", "8999.00", "----")]
        [InlineData("SP323-100", "nan", "No Temp Probe")]
        [InlineData("SP341-500", "-8999.00", "----")]
        [InlineData("SP341-500", "probe?", "No Temp Probe")]
        public void NoProbeValuesShowNoReading(string sName, string sSent, string sShown)
        {
            SimulatedDevice device = Instruments.Start(sName, "FW:1.05");
            new FakeFieldZero(device, "0.0");
            Instruments.Live(device, "21.5");
            Instruments.Connect(0);
            Instruments.WaitFor("21.5");

            Instruments.Live(device, sSent);
            Instruments.WaitFor(sShown);
        }

        /// <summary>
        /// Tapping a shown reading holds it. Holding 21.5 and then 18.0 gives a difference of 21.5
        /// − 18.0 = 3.5.
        /// </summary>
        [Fact]
        public void Sp323DiffTempOneDeviceHoldsTheFirstThenTheSecondReading()
        {
            SimulatedDevice device = Instruments.Start("SP323-100", "FW:1.05");
            Instruments.Live(device, "21.5");
            Instruments.Connect(0);
            Instruments.Tab("Diff Temp (1 Device)");
            Instruments.Tap("21.5 °C");
            Instruments.Live(device, "18.0");
            Instruments.Tap("18.0 °C");
            Instruments.WaitFor("3.5 °C");

            // Held readings stay as the probe moves on.
            Instruments.Live(device, "30.0");
            // The condition never becomes true, so this only gives the screen 600 ms to take the
            // 30.0 before the held values are checked.
            Instruments.Until(() => false, 600);
            Assert.True(Instruments.Shows("3.5 °C") && Instruments.Shows("21.5 °C") && Instruments.Shows("18.0 °C"));
            Instruments.Tap("Create Report");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(READINGTYPE.DIFFTEMP, reading.readingType);
            Assert.Equal(new[] { 21.5, 18.0, 3.5 }, new[] { reading.dTemp1ReadingDegsC, reading.dTemp2ReadingDegsC, reading.dTempDiffReadingDegsC });
        }

        /// <summary>
        /// With readings of 21.5 and 17.0 the difference is 4.5. Each title ends with the number
        /// after the dash in its device's name.
        /// </summary>
        [Fact]
        public void Sp323DiffTempTwoDevicesTheSecondFoundThroughItsScanPage()
        {
            SimulatedDevice device = Instruments.Start("SP323-100", "FW:1.05");
            SimulatedDevice deviceSecond = Instruments.Add("SP323-200", "FW:1.05");
            Instruments.Live(device, "21.5");
            Instruments.Live(deviceSecond, "17.0");
            Instruments.Connect(0);
            Instruments.Tab("Diff Temp (2 Devices)");
            Instruments.Tap("Tap to connect second device");
            Assert.True(Instruments.Until(() => Screen.TopPage() is DorviRen.Pages.SP323ScanPage));
            // ListName[1] is the second entry on the scan page, the SP323-200.
            Instruments.Tap("ListName[1]");
            Instruments.WaitFor("4.5 °C");

            Instruments.Tap("Create Report");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(READINGTYPE.DIFFTEMP2X, reading.readingType);
            Assert.Equal(4.5, reading.dTempDiffReadingDegsC);
            Assert.EndsWith("(100)", reading.sTemperature1Title);
            Assert.EndsWith("(200)", reading.sTemperature2Title);
        }

        [Fact]
        public void Sp323LoggerDownloadMakesAReport()
        {
            SimulatedDevice device = Instruments.Start("SP323-100", "FW:1.06-LOG");
            FakeLogger logger = new FakeLogger(device, "L:3 D:2026/12/13 T:10/00/00 I:00/01/00 B:5000 x");
            logger.asData = new[] { "0:20.5 1:21.0 2:19.5" };
            Instruments.Live(device, "20.0");
            Instruments.Connect(0);
            Instruments.Tab("Logger");
            Instruments.Tap("Download Log & Create Report");

            ReadingModel reading = Instruments.Report();
            Assert.Equal(new[] { 20.5, 21.0, 19.5 }, reading.subReadings.Select(sub => sub.dTemperatureReadingDegsC));
            Assert.Equal(19.5, reading.dLoggerMinTemperatureReadingDegsC);
            Assert.Equal(new DateTime(2026, 12, 13, 10, 3, 0), reading.dtLoggerMinReadingDateTime);
            Assert.Equal(21.0, reading.dLoggerMaxTemperatureReadingDegsC);
        }
        #endregion

        #region SP341
        /// <summary>
        /// The offset read on connect is subtracted from the reading: 21.5 − 0.5 = 21.0, both on
        /// screen and in the report.
        /// </summary>
        [Fact]
        public void Sp341LiveReadingIsLessTheFieldZeroOffsetReadOnConnect()
        {
            SimulatedDevice device = Instruments.Start("SP341-500", "FW:1.06");
            FakeFieldZero fieldZero = new FakeFieldZero(device, "0.5");
            Instruments.Live(device, "21.5");
            Instruments.Connect(0);
            Instruments.WaitFor("21.0");
            Assert.Equal("CMD*T0=READ", fieldZero.listCommands.First());

            Instruments.Tap("Create Report");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(21.0, reading.dTemperatureReadingDegsC);
        }

        /// <summary>
        /// The offsets come from the probe in its own format ("0.9"), as the readings do, whatever the phone's language;
        /// so does the firmware version ("FW:1.02" is below 1.06, so the calibration page has no date).
        /// </summary>
        [Fact]
        public void Sp341FieldZeroOffsetsAreReadAsTheReadingsOnAGermanPhone()
        {
            // Both the readings and the offsets use a dot. The first probe shows 21.5 − 0.9 = 20.6
            // as "20,6". The second shows 18.0 − 0.4 = 17.6, and their difference 3.0 is shown as
            // "3,0 °C".
            System.Globalization.CultureInfo cultureBefore = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                SimulatedDevice device = Instruments.Start("SP341-500", "FW:1.02");
                SimulatedDevice deviceSecond = Instruments.Add("SP341-501", "FW:1.06");
                new FakeFieldZero(device, "0.9");
                new FakeFieldZero(deviceSecond, "0.4");
                Instruments.Live(device, "21.5");
                Instruments.Live(deviceSecond, "18.0");
                Instruments.Connect(0);
                Instruments.WaitFor("20,6");
                Instruments.Tab("Diff Temp (2 Devices)");
                Instruments.Tap("Tap to connect second device");
                Instruments.Tap("ListName[1]");
                Instruments.WaitFor("3,0 °C");

                // Back on the main menu (past the reminder to pack up), the calibration page reads its offset too.
                TestPhone.Run("back");
                Instruments.Tap("OK");
                Assert.True(Instruments.Until(() => Screen.TopPage() is DorviRen.Pages.ScanPage));
                TestPhone.Run("back");
                Instruments.Tap("gear.png");
                Instruments.Tap("calibration.png");
                Instruments.Tap("sp341.png");
                // ListName[0] is the SP341-500 with offset 0.9, so the calibration page shows the
                // same 20,6 as the live screen.
                Instruments.Tap("ListName[0]");
                Instruments.WaitFor("20,6");
                Assert.False(Instruments.Shows("Last Cal. Date:"));
            }
            finally
            {
                // Restored even when an assertion fails, so no other test runs under de-DE.
                System.Globalization.CultureInfo.CurrentCulture = cultureBefore;
            }
        }

        /// <summary>
        /// Logged samples come in the probe's own format ("-4.5"), as the live readings do, whatever the phone's language.
        /// </summary>
        [Theory]
        [InlineData("SP323-100")]
        [InlineData("SP341-500")]
        public void LoggerSamplesAreReadAsTheReadingsOnAGermanPhone(string sName)
        {
            // The samples include a negative value and two decimals, and all of them use a dot.
            System.Globalization.CultureInfo cultureBefore = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                SimulatedDevice device = Instruments.Start(sName, "FW:1.06-LOG");
                // An offset of 0.0 keeps the SP341 row's expected samples equal to the values
                // sent.
                new FakeFieldZero(device, "0.0");
                FakeLogger logger = new FakeLogger(device, "L:3 D:2026/12/13 T:10/00/00 I:00/01/00 B:5000 x");
                logger.asData = new[] { "0:-4.5 1:2.25 2:7.0" };
                Instruments.Live(device, "20.0");
                Instruments.Connect(0);
                Instruments.Tab("Logger");
                Instruments.Tap("Download Log & Create Report");

                Assert.Equal(new[] { -4.5, 2.25, 7.0 }, Instruments.Report().subReadings.Select(sub => sub.dTemperatureReadingDegsC));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = cultureBefore;
            }
        }

        /// <summary>
        /// The first probe is an SP341, so the second is picked through SP341ScanPage even though
        /// it is an SP323. With readings of 30.0 and 22.5 the difference is 7.5. Because the two
        /// models differ, the second title names its model as well as its number.
        /// </summary>
        [Fact]
        public void Sp341DiffTempTwoDevicesAnSp323FoundThroughTheSp341ScanPage()
        {
            SimulatedDevice device = Instruments.Start("SP341-500", "FW:1.05");
            SimulatedDevice deviceSecond = Instruments.Add("SP323-600", "FW:1.05");
            new FakeFieldZero(device, "0.0");
            Instruments.Live(device, "30.0");
            Instruments.Live(deviceSecond, "22.5");
            Instruments.Connect(0);
            Instruments.Tab("Diff Temp (2 Devices)");
            Instruments.Tap("Tap to connect second device");
            Assert.True(Instruments.Until(() => Screen.TopPage() is DorviRen.Pages.SP341ScanPage));
            Instruments.Tap("ListName[1]");
            Instruments.WaitFor("7.5 °C");

            Instruments.Tap("Create Report");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(7.5, reading.dTempDiffReadingDegsC);
            Assert.EndsWith("(SP323 : 600)", reading.sTemperature2Title);
        }

        /// <summary>
        /// Each row pairs a first probe with a second one that disappears after it is listed.
        /// </summary>
        [Theory]
        [InlineData("SP323-100", "SP323-200")]
        [InlineData("SP341-500", "SP323-600")]
        public void SecondDeviceThatCannotConnectLeavesTheFirstLive(string sName, string sSecond)
        {
            SimulatedDevice device = Instruments.Start(sName, "FW:1.05");
            SimulatedDevice deviceSecond = Instruments.Add(sSecond, "FW:1.05");
            new FakeFieldZero(device, "0.0");
            Instruments.Live(device, "30.0");
            Instruments.Connect(0);
            Instruments.Tab("Diff Temp (2 Devices)");
            Instruments.Tap("Tap to connect second device");
            Assert.True(Instruments.Until(() => Instruments.Find("ListName[1]") != null));
            // Removed after it shows in the list but before it is tapped, so the connection
            // attempt fails and the error dialog appears.
            SimulatedRadio.RemoveDevice(deviceSecond.Id);
            Instruments.Tap("ListName[1]");
            Assert.True(Instruments.Until(() => Acr.UserDialogs.UserDialogs.ShownDialogs.Any(dialog => dialog.ToString().Contains("Cannot Connect to the Selected Device"))));

            // The first probe carries on, and the "Connecting to" box is closed.
            Instruments.Live(device, "32.5");
            Instruments.WaitFor("32.5 °C");
            // The live value and the report both come from the first probe, which proves its
            // connection survived the failed one.
            Assert.DoesNotContain(Acr.UserDialogs.UserDialogs.OpenDialogs, dialog => dialog.ToString().Contains("Connecting to"));
            Instruments.Tap("Create Report");
            Assert.Equal(32.5, Instruments.Report().dTemp1ReadingDegsC);
        }

        /// <summary>
        /// Each logger command the view model writes is answered as it arrives; the answer reaches the waiting
        /// command through the read-back event, in order, however fast the answers come.
        /// </summary>
        [Fact]
        public void Sp341LoggerCommandsAreAnsweredThroughTheReadBackEvent()
        {
            SimulatedDevice device = Instruments.Start("SP341-500", "FW:1.06-LOG");
            new FakeFieldZero(device, "0.0");
            FakeLogger logger = new FakeLogger(device, "L:2 D:2026/03/05 T:08/00/00 I:00/10/00 B:100 x");
            Instruments.Live(device, "21.5");
            Instruments.Connect(0);
            Instruments.Tab("Logger");
            Instruments.WaitFor("Download Available: " + new DateTime(2026, 3, 5, 8, 0, 0).ToString("F"));
            // Each command ends with a space, a carriage return and a line feed. Reading the state
            // and then the info happens on opening the tab, before any user action.
            Assert.Equal(new[] { "CMD*LOGGETSTATE \r\n", "CMD*LOGGETINFO \r\n" }, logger.listCommands.Take(2));

            // Only the date and the HH:mm are typed, so the seconds of the chosen end time are
            // dropped.
            DateTime dtEnd = DateTime.Now.AddHours(2).AddSeconds(30);
            // Each picker is addressed by its present text and typed over with the new value.
            TestPhone.Run("type " + Screen.Items().Single(item => item.sKind == "DatePicker").sText + " " + dtEnd.ToString("yyyy-MM-dd"));
            TestPhone.Run("type " + Screen.Items().Single(item => item.sKind == "TimePicker").sText + " " + dtEnd.ToString("HH:mm"));
            Instruments.Tap("Start Logging");
            Instruments.Answer("overwrite any logged data", "Yes");
            Instruments.WaitFor("Stop Logging");
            Assert.Contains("CMD*LOGSTART \r\n", logger.listCommands);

            logger.sInfo = "L:2 D:2026/03/05 T:08/00/00 I:00/10/00 B:100 x";
            // The samples come in two chunks, the second with a trailing CRLF, and both must be
            // joined into two samples.
            logger.asData = new[] { "0:21.5", "1:22.0 \r\n" };
            Instruments.Tap("Stop Logging");
            Instruments.Answer("download the logged data", "Yes");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(READINGTYPE.LOGGER, reading.readingType);
            Assert.Equal(new[] { 21.5, 22.0 }, reading.subReadings.Select(sub => sub.dTemperatureReadingDegsC));
            Assert.Equal(new DateTime(2026, 3, 5, 8, 20, 0), reading.subReadings[1].dtDateTimeReadingTaken);
        }

        /// <summary>
        /// A probe that takes 0.8 s or 1.2 s to answer each command still has its date written and its offset read
        /// back after the zero: each exchange waits its own 2 s from its own command.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(800)]
        [InlineData(1200)]
        public void Sp341FieldCalibrationFromSettingsWritesTheZeroAndTheDateAndReadsThemBack(int iReplyMs)
        {
            // With an offset of 0.5 and a reading of 1.5, the page shows 1.0. The stored date is
            // shown in the phone's short date pattern. After zeroing, the offset becomes 1.5 and
            // the page shows 1.5 − 1.5 = 0.0.
            SimulatedDevice device = Instruments.Start("SP341-500", "FW:1.06");
            FakeFieldZero fieldZero = new FakeFieldZero(device, "0.5") { iReplyMs = iReplyMs };
            // Pushed before the page opens, so the page must read the stored value rather than
            // wait for a new notification.
            device.PushText(Instruments.guidService, FakeFieldZero.guidCalDateRead, "2025/01/15");
            Instruments.Live(device, "1.5");
            Instruments.Tap("gear.png");
            Instruments.Tap("calibration.png");
            Instruments.Tap("sp341.png");
            Instruments.Tap("ListName[0]");
            Instruments.WaitFor("1.0");
            Assert.True(Instruments.Shows(new DateTime(2025, 1, 15).ToString(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern)));

            Instruments.Tap("Zero Calibrate");
            Instruments.WaitFor("Calibration completed OK");
            // Skip(1) passes over the READ sent when the page opened. STORE must come before the
            // date, and the date is today's in the probe's format.
            Assert.Equal(new[] { "CMD*T0=STORE", "CMD*SCD=" + DateTime.Now.ToString("yyyy/MM/dd") }, fieldZero.listCommands.Skip(1).Take(2));
            TestPhone.Run("tap OK");
            Instruments.WaitFor("0.0");
            Assert.Equal("1.5", fieldZero.sOffset);
            Assert.True(Instruments.Shows(DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern)));
        }

        /// <summary>
        /// At 3.5 the reading is too far from zero, so nothing is stored and no message is
        /// expected. At 1.5 one STORE is sent, the probe answers "Error", and the failure message
        /// is shown. In neither case is a date written or the offset changed.
        /// </summary>
        [Theory]
        [InlineData("3.5", "OK", "", 0)]
        [InlineData("1.5", "Error", "Set Zero Cal failed, please try again!", 1)]
        public void FieldCalibrationNeedsAReadingNearZeroAndTheDevicesOk(string sReading, string sReply, string sMessage, int iStores)
        {
            SimulatedDevice device = Instruments.Start("SP341-500", "FW:1.06");
            FakeFieldZero fieldZero = new FakeFieldZero(device, "0.0") { sStoreReply = sReply };
            Instruments.Live(device, sReading);
            Instruments.Tap("gear.png");
            Instruments.Tap("calibration.png");
            Instruments.Tap("sp341.png");
            Instruments.Tap("ListName[0]");
            Instruments.WaitFor(sReading);

            Instruments.Tap("Zero Calibrate");
            // With an empty message the condition is never true, so this waits the full 1500 ms
            // before the commands are counted.
            Instruments.Until(() => sMessage != "" && Instruments.Shows(sMessage), 1500);
            Assert.Equal(iStores, fieldZero.listCommands.Count(s => s == "CMD*T0=STORE"));
            Assert.DoesNotContain(fieldZero.listCommands, s => s.StartsWith("CMD*SCD="));
            Assert.Equal("0.0", fieldZero.sOffset);
            if (sMessage != "")
            {
                Assert.True(Instruments.Shows(sMessage));
                TestPhone.Run("tap OK");
            }
        }
        #endregion

        #region SP597
        [Fact]
        public void Sp597LiveDryBulbAndHumidityGiveWetBulbAndDewPoint()
        {
            // The live value is dry bulb, then relative humidity. From 25.0 °C and 50 %RH the app
            // derives a wet bulb of 18.0 and a dew point of 13.9, checked to one decimal place.
            SimulatedDevice device = Instruments.Start("SP597-900", "FW:1.00");
            Instruments.Live(device, "25.0,50.0");
            Instruments.Connect(0);
            Instruments.WaitFor("13.9");
            Assert.True(Instruments.Shows("50.0") && Instruments.Shows("25.0") && Instruments.Shows("18.0"));

            Instruments.Tap("Create Report");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(READINGTYPE.LIVETHERMOHYGROMETER, reading.readingType);
            Assert.Equal(25.0, reading.dTemperatureReadingDegsC);
            Assert.Equal(50.0, reading.dHumidityReadingPercentRH);
            Assert.Equal(18.0, reading.dWetBulbTemperatureReadingDegsC, 1);
            Assert.Equal(13.9, reading.dDewBulbTemperatureReadingDegsC, 1);
        }

        [Fact]
        public void Sp597DryBulbItCannotReadLeavesNoWetBulbOrDewPoint()
        {
            SimulatedDevice device = Instruments.Start("SP597-900", "FW:1.00");
            Instruments.Live(device, "25.0,50.0");
            Instruments.Connect(0);
            Instruments.WaitFor("13.9");

            // A dry bulb of "Err" with a valid humidity must clear the temperature. Screen.Show()
            // is the failure message, so a failed assertion prints the screen.
            Instruments.Live(device, "Err,50.0");
            Assert.True(Instruments.Until(() => !Instruments.Shows("25.0")));
            Assert.False(Instruments.Shows("18.0") || Instruments.Shows("13.9"), Screen.Show());
        }

        [Fact]
        public void Sp597LoggerDownloadMakesAReportOfTemperatureAndHumidity()
        {
            SimulatedDevice device = Instruments.Start("SP597-900", "FW:1.00-LOG");
            FakeLogger logger = new FakeLogger(device, "L:2 D:2026/12/13 T:10/00/00 I:00/01/00 B:5000 x");
            // The second sample has a space after its comma, and its humidity must still read as
            // 45.0. The average humidity is (40.0 + 45.0) / 2 = 42.5.
            logger.asData = new[] { "0:20.0,40.0 1:21.0, 45.0" };
            Instruments.Live(device, "25.0,50.0");
            Instruments.Connect(0);
            Instruments.Tab("Logger");
            Instruments.Tap("Download Log & Create Report");

            ReadingModel reading = Instruments.Report();
            Assert.Equal(new[] { 20.0, 21.0 }, reading.subReadings.Select(sub => sub.dTemperatureReadingDegsC));
            Assert.Equal(new[] { 40.0, 45.0 }, reading.subReadings.Select(sub => sub.dHumidityReadingPercentRH));
            Assert.Equal(42.5, reading.dLoggerAverageHumidityReadingPercentRH);
            Assert.Equal(21.0, reading.dLoggerMaxTemperatureReadingDegsC);
        }

        /// <summary>
        /// A second download in the same connection with no valid sample has no max time, not the first download's.
        /// </summary>
        [Theory]
        [InlineData("SP323-100", "20.0", "0:20.5 1:21.0", "0:-Infinity 1:-Infinity")]
        [InlineData("SP597-900", "25.0,50.0", "0:20.0,40.0 1:21.0,45.0", "0:-Infinity,40.0 1:-Infinity,45.0")]
        public void LoggerSecondDownloadOfNoValidSampleHasNoMaxTimeOfTheFirst(string sName, string sReading, string sFirst, string sSecond)
        {
            // The first download's maximum is 21.0 at sample 1, stamped 10:00 + 2 min = 10:02. In
            // the second download every temperature is -Infinity, so both max times must be
            // DateTime.MinValue.
            SimulatedDevice device = Instruments.Start(sName, "FW:1.06-LOG");
            FakeLogger logger = new FakeLogger(device, "L:2 D:2026/12/13 T:10/00/00 I:00/01/00 B:5000 x");
            logger.asData = new[] { sFirst };
            Instruments.Live(device, sReading);
            Instruments.Connect(0);
            Instruments.Tab("Logger");
            Instruments.Tap("Download Log & Create Report");
            Assert.Equal(new DateTime(2026, 12, 13, 10, 2, 0), Instruments.Report().dtLoggerMaxReadingDateTime);

            // Returns to the logger tab on the same connection, so the second download runs in the
            // view model that already holds the first one's results.
            TestPhone.Run("tap < Back");
            logger.asData = new[] { sSecond };
            Instruments.Tap("Download Log & Create Report");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(DateTime.MinValue, reading.dtLoggerMaxReadingDateTime);
            Assert.Equal(DateTime.MinValue, reading.dtLoggerMaxReading2DateTime);
        }
        #endregion
    }
}
