/*
 * Drives the screens that read several meters at once on a simulated phone and radio. The tests
 * check derived values such as superheat, subcooling, enthalpy and energy, both on screen and in
 * reports. A test taps a screen's image, connects meters one at a time with ConnectNext, then uses
 * PushUntil, which pushes every meter's reading each time it checks its condition, so the meters
 * stay connected while it waits. ValueAfter finds a value by its position among the labels after a
 * caption, so the tests depend on each screen's label order. The last tests use BLEHelper and the
 * refrigerant tables directly, without a screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DorviRen.Helpers;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using PhoneHost;
using Plugin.BLE;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The screens that read several meters at once (Refrigeration, Cool &amp; Heat, Ambient Air, Multi Room), each
    /// meter reached through SelectableScanPage and read through BLEHelper.
    /// </summary>
    public class MultiDeviceTests
    {
        #region Helpers
        /// <summary>
        /// This is the reading characteristic the monitor tests use, written in lower case; Guid
        /// parsing ignores case, so both give the same id.
        /// </summary>
        private static readonly Guid guidReading = new Guid("f758e745-300f-4f56-9d66-dabce7cc05a3");

        /// <summary>
        /// Taps the first "Tap to connect device" on the screen and picks the first meter the scan page lists.
        /// </summary>
        internal static void ConnectNext()
        {
            TestPhone.Run("tap Tap to connect device");
            // Only a Row counts, so a label with the same name does not end the wait. If no row
            // comes within 5 s, the failure message is the text returned by the show command.
            Assert.True(Phone.RunUntil(() => Screen.Find("ListName[0]", item => item.sKind == "Row") != null, 5000), TestPhone.Run("show"));
            TestPhone.Run("tap ListName[0]");
            // The scan page closing shows that the pick was taken.
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is not Pages.SelectableScanPage, 5000));
        }

        /// <summary>
        /// Pushes each meter's reading until bDone (the meters stay "alive" for BLEHelper's 2 s watchdog).
        /// </summary>
        internal static bool PushUntil(Dictionary<SimulatedDevice, string> dictReadings, Func<bool> bDone, int iTimeoutMs = 8000)
        {
            // The pushes run inside the condition, so they happen each time Phone.RunUntil checks
            // it, not on a fixed 300 ms cycle as in Instruments.Until.
            return Phone.RunUntil(() =>
            {
                foreach (KeyValuePair<SimulatedDevice, string> pair in dictReadings)
                {
                    // This overload names only the characteristic, with no service.
                    pair.Key.PushText(guidReading, pair.Value);
                }
                return bDone();
            }, iTimeoutMs);
        }

        /// <summary>
        /// The text of the label after the iOccurrence-th one reading sCaption (its value on these screens), iSkip
        /// labels further on.
        /// </summary>
        internal static string ValueAfter(string sCaption, int iSkip = 0, int iOccurrence = 1)
        {
            // Only labels count toward the positions; buttons, rows and other items are left out.
            List<ScreenItem> listItems = Screen.Items().Where(item => item.sKind == "Label").ToList();
            // This is the index of the iOccurrence-th label equal to sCaption, or -1 when there
            // are fewer. For example, ValueAfter("Enthalpy", 0, 2) finds the second Enthalpy label
            // and returns the one after it.
            int iIndex = Enumerable.Range(0, listItems.Count).Where(i => listItems[i].sText == sCaption).Skip(iOccurrence - 1).DefaultIfEmpty(-1).First();
            Assert.True(iIndex >= 0, "no label " + sCaption);
            // iSkip may be negative: ValueAfter("Tap to Change", -2) reads index + 1 − 2, the
            // label just before the caption. A position past the end throws.
            return listItems[iIndex + 1 + iSkip].sText;
        }

        private static SimulatedDevice Add(string sName)
        {
            return SimulatedRadio.AddDevice(sName, Guid.NewGuid());
        }

        private static string Report()
        {
            // The wait also covers the HTML being set, not only the page being on top.
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is Pages.ViewReportPage && !string.IsNullOrEmpty(App.VMLocator.ViewReportVM.sHTMLReport), 5000));
            return App.VMLocator.ViewReportVM.sHTMLReport;
        }
        #endregion

        [Fact]
        public void RefrigerationGivesSuperheatAndSubcoolingFromFourMetersAndReportsThem()
        {
            TestPhone.CreateApp();
            // There are two pressure meters and two temperature meters, and each ConnectNext takes
            // whichever one the scan page lists first.
            SimulatedDevice suctionPressure = Add("SP670-1001");
            SimulatedDevice suctionTemperature = Add("SP323-2002");
            SimulatedDevice liquidPressure = Add("SP670-1003");
            SimulatedDevice liquidTemperature = Add("SP323-2004");
            TestPhone.Run("tap refrigeration.png");
            // The refrigerant is picked before any meter is connected.
            TestPhone.Run("pick -#1 R407C");
            for (int i = 0; i < 4; i++)
            {
                ConnectNext();
            }

            // R407C, a blend: 60.0 psig has its dew point at 36.9 °F (2.7 °C), 250.0 psig its bubble point at
            // 108.34 °F (42.4 °C); superheat is taken from the dew point, subcooling from the bubble point.
            Dictionary<SimulatedDevice, string> dictReadings = new Dictionary<SimulatedDevice, string>
            {
                { suctionPressure, "60.0" }, { suctionTemperature, "8.0" }, { liquidPressure, "250.0" }, { liquidTemperature, "38.0" },
            };
            // Both values read "----" until all four readings are in.
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Superheat") != "----" && ValueAfter("Subcooling") != "----"));
            Assert.Equal("2.7 °C", ValueAfter("Vapor Saturation"));
            Assert.Equal("42.4 °C", ValueAfter("Liquid Saturation"));
            // Superheat = suction temperature − dew point = 8.0 − 2.7 = 5.3 °C; subcooling =
            // bubble point − liquid temperature = 42.4 − 38.0 = 4.4 °C.
            Assert.Equal("5.3 °C", ValueAfter("Superheat"));
            Assert.Equal("4.4 °C", ValueAfter("Subcooling"));

            // New line temperatures: superheat and subcooling follow in the same refresh that shows them.
            dictReadings[suctionTemperature] = "12.0";
            dictReadings[liquidTemperature] = "36.0";
            // The wait is only for the new temperature, and the results are asserted at once: 12.0
            // − 2.7 = 9.3 and 42.4 − 36.0 = 6.4.
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Low Side Temperature", 2) == "12.0 °C"));
            Assert.Equal("36.0 °C", ValueAfter("High Side Temperature", 2));
            Assert.Equal("9.3 °C", ValueAfter("Superheat"));
            Assert.Equal("6.4 °C", ValueAfter("Subcooling"));

            TestPhone.Run("tap Create Report");
            string sHtml = Report();
            // The report HTML holds the values as element text, hence the angle brackets.
            Assert.Contains(">9.3 °C<", sHtml);
            Assert.Contains(">6.4 °C<", sHtml);
            Assert.Contains("R407C", sHtml);
        }

        [Theory]
        [InlineData(2, "0.414 MPa", "1.724 MPa")]
        [InlineData(4, "122.16 inHg", "509.01 inHg")]
        [InlineData(5, "3102.9 mmHg", "12928.7 mmHg")]
        public void RefrigerationPressuresInMPaInHgAndMmHgAreConvertedOnScreenAndInTheReport(int iTaps, string sSuction, string sLiquid)
        {
            TestPhone.CreateApp();
            SimulatedDevice suctionPressure = Add("SP670-1001");
            SimulatedDevice suctionTemperature = Add("SP323-2002");
            SimulatedDevice liquidPressure = Add("SP670-1003");
            SimulatedDevice liquidTemperature = Add("SP323-2004");
            TestPhone.Run("tap refrigeration.png");
            for (int i = 0; i < 4; i++)
            {
                ConnectNext();
            }

            // 60.0 and 250.0 PSI; a tap on a pressure goes on to the next unit: Bar, MPa, kPa, inHg, mmHg.
            Dictionary<SimulatedDevice, string> dictReadings = new Dictionary<SimulatedDevice, string>
            {
                { suctionPressure, "60.0" }, { suctionTemperature, "8.0" }, { liquidPressure, "250.0" }, { liquidTemperature, "38.0" },
            };
            // The pressure starts in PSI. An iSkip of 2 passes two labels after the caption to
            // reach the value.
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Low Side Pressure", 2) == "60.0 PSI"));
            // Each tap uses the current text, which changes with the unit: 2 taps reach MPa, 4
            // inHg and 5 mmHg. For example, 60 PSI × 0.006895 ≈ 0.414 MPa and 250 PSI ≈ 1.724 MPa.
            for (int i = 0; i < iTaps; i++)
            {
                TestPhone.Run("tap " + ValueAfter("Low Side Pressure", 2));
            }
            // The wait is on the liquid pressure, so the unit chosen on the suction pressure
            // applies to both lines.
            Assert.True(PushUntil(dictReadings, () => ValueAfter("High Side Pressure", 2) == sLiquid));
            Assert.Equal(sSuction, ValueAfter("Low Side Pressure", 2));

            TestPhone.Run("tap Create Report");
            string sHtml = Report();
            Assert.Contains(">" + sSuction + "<", sHtml);
            Assert.Contains(">" + sLiquid + "<", sHtml);
            // The e-mailed CSV and PDF take the same values.
            Assert.Equal(sSuction, ReadingHelper.GetSuctionLinePressureValueCurrentUnits(App.VMLocator.ViewReportVM.currentReading));
            Assert.Equal(sLiquid, ReadingHelper.GetLiquidLinePressureValueCurrentUnits(App.VMLocator.ViewReportVM.currentReading));
        }

        [Theory]
        [InlineData("8999.00")]
        [InlineData("nan")]
        [InlineData("-9999.00")]
        public void RefrigerationTakesANoProbeReadingAsNoValue(string sNoProbe)
        {
            TestPhone.CreateApp();
            SimulatedDevice suctionPressure = Add("SP670-1001");
            SimulatedDevice suctionTemperature = Add("SP323-2002");
            TestPhone.Run("tap refrigeration.png");
            ConnectNext();
            ConnectNext();

            Dictionary<SimulatedDevice, string> dictReadings = new Dictionary<SimulatedDevice, string> { { suctionPressure, "68.5" }, { suctionTemperature, "12.0" } };
            // A superheat of 7.4 °C over a 12.0 °C line means a vapor saturation of 4.6 °C at
            // 68.5.
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Superheat") == "7.4 °C"));
            // Each no-probe value must turn the temperature and superheat into "----".
            dictReadings[suctionTemperature] = sNoProbe;
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Low Side Temperature", 2) == "----" && ValueAfter("Superheat") == "----"));
            // Vapor saturation is cleared as well, although the pressure reading is still valid.
            Assert.Equal("----", ValueAfter("Vapor Saturation"));
        }

        [Fact]
        public void CoolAndHeatGivesEnthalpiesAndCoolingEnergyAndReportsThem()
        {
            TestPhone.CreateApp();
            SimulatedDevice returnAir = Add("SP597-3001");
            SimulatedDevice supplyAir = Add("SP597-3002");
            TestPhone.Run("tap coolandheat.png");
            ConnectNext();
            ConnectNext();

            // Return air comes first and supply second, each as "dry bulb,RH".
            Dictionary<SimulatedDevice, string> dictReadings = new Dictionary<SimulatedDevice, string> { { returnAir, "24.0,50.0" }, { supplyAir, "14.0,85.0" } };
            // The first Enthalpy label carries the energy; the second and third carry the return
            // and supply air enthalpies.
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Enthalpy") != "----"));
            // 24 °C 50 % RH: 47.81 kJ/kg, 28.24 BTU/lb (0 °F datum, 1 BTU/lb = 2.326 kJ/kg); 14 °C 85 %: 35.45 kJ/kg,
            // 22.93 BTU/lb. Cooling at the assumed 400 cfm: 4.5 × 400 × Δh.
            Assert.Equal("28.2 BTU/lb", ValueAfter("Enthalpy", 0, 2));
            Assert.Equal("22.9 BTU/lb", ValueAfter("Enthalpy", 0, 3));
            Assert.Equal("17.1 °C", ValueAfter("Wet Bulb"));
            Assert.Equal("13.0 °C", ValueAfter("Dew Point"));
            // 4.5 × 400 = 1800 BTU/h for each BTU/lb of difference, and 1800 × (28.24 − 22.93) ≈
            // 9558. The shown 9565.7 comes from the enthalpies before rounding.
            Assert.Equal("9565.7 BTU/h", ValueAfter("Enthalpy"));

            TestPhone.Run("tap Create Report");
            string sHtml = Report();
            Assert.Contains("Enthalpy:<span style=\"float:right\">28.2 BTU/lb", sHtml);
            Assert.Contains("Enthalpy:<span style=\"float:right\">22.9 BTU/lb", sHtml);
            // The deltas go with the reading: the supply delta is the return less the supply dry bulb, the return delta
            // the target split of 75.2 °F dry, 62.8 °F wet bulb air, 18.9 °F.
            Assert.Equal("10.0 °C", App.VMLocator.ViewReportVM.sSupplyAirDeltaTemperatureValueCurrentUnits);
            // The supply delta is 24.0 − 14.0 = 10.0 °C; the return delta of 18.9 °F is 10.5 °C.
            Assert.Equal("10.5 °C", App.VMLocator.ViewReportVM.sReturnAirDeltaTemperatureValueCurrentUnits);
        }
    
        [Fact]
        public void CoolAndHeatHeatingEnergyTakesTheRiseInFahrenheit()
        {
            TestPhone.CreateApp();
            SimulatedDevice returnAir = Add("SP597-3001");
            SimulatedDevice supplyAir = Add("SP597-3002");
            TestPhone.Run("tap coolandheat.png");
            ConnectNext();
            ConnectNext();

            // Heating: 1.08 × 400 cfm × the rise in °F, here 12 °C = 21.6 °F.
            Dictionary<SimulatedDevice, string> dictReadings = new Dictionary<SimulatedDevice, string> { { returnAir, "18.0,50.0" }, { supplyAir, "30.0,30.0" } };
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Enthalpy") != "----"));
            // 1.08 × 400 = 432, and 432 × 21.6 = 9331.2 BTU/h.
            Assert.Equal("9331.2 BTU/h", ValueAfter("Enthalpy"));
        }

        [Fact]
        public void CoolAndHeatReportsCarryTheEnergyInTheUsersUnits()
        {
            TestPhone.CreateApp();
            // A company, an engineer and a job are set up first, so that the report can be saved
            // to the job later.
            JobTests.EnterCompanyAndEngineer();
            JobTests.SaveJob("J-100", "Alice Smith");
            SimulatedDevice returnAir = Add("SP597-3001");
            SimulatedDevice supplyAir = Add("SP597-3002");
            // The printer is put on the radio before the screen opens, so the print list can find
            // it.
            SimulatedDevice printer = Add("A740BT");
            TestPhone.Run("tap coolandheat.png");
            ConnectNext();
            ConnectNext();

            // 26.0 °C 50 % RH over 14.0 °C 85 %: 13509.9 BTU/h, 4.0 kW after a tap on the energy.
            Dictionary<SimulatedDevice, string> dictReadings = new Dictionary<SimulatedDevice, string> { { returnAir, "26.0,50.0" }, { supplyAir, "14.0,85.0" } };
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Enthalpy") == "13509.9 BTU/h"));
            // The tap switches the energy unit: 13509.9 BTU/h ÷ 3412 ≈ 3.96, shown as 4.0 kW.
            TestPhone.Run("tap 13509.9 BTU/h");
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Enthalpy") == "4.0 kW"));

            TestPhone.Run("tap Create Report");
            Assert.Contains("Energy:<span style=\"float:right\">4.0 kW</span>", Report());
            JobTests.Do("tap Email");
            // Email leaves one message in the outbox, and its directory holds the CSV and PDF that
            // are read next.
            Assert.True(Phone.RunUntil(() => JobTests.Outbox().Length == 1));
            Assert.Contains("Energy,4.0 kW", File.ReadAllLines(Path.Combine(Email.LastMessageDirectory, "Cool & Heat.csv")));
            Assert.Contains("4.0 kW", ReportTests.PdfText(Path.Combine(Email.LastMessageDirectory, "Cool & Heat.pdf")));
            JobTests.Do("tap Print");
            Assert.True(Phone.RunUntil(() => JobTests.Shows("A740BT"), 5000));
            JobTests.Do("tap A740BT");
            // The printer receives the energy line as text ending in a newline.
            Assert.True(Phone.RunUntil(() => printer.Written.Any(write => write.Text == "Energy: 4.0 kW\n"), 5000));

            // Saved to the job and e-mailed when it is signed off.
            JobTests.Do("tap Save to Job");
            // Saving goes through the open-jobs page and back to the screen; leaving the screen
            // then shows an alert, which is dismissed.
            JobTests.On<Pages.OpenJobsToSaveReportToPage>();
            JobTests.Do("tap J-100 | Alice Smith");
            JobTests.On<Pages.CoolAndHeatEnthalpyContentPage>();
            JobTests.Do("back");
            JobTests.On<Pages.AlertPage>();
            JobTests.Do("tap OK");
            // Signing off the only job sends a second message, whose CSV file has an upper-case
            // extension.
            JobTests.SignOff(App.JobsDB.GetAllItems().Single());
            Assert.True(Phone.RunUntil(() => JobTests.Outbox().Length == 2));
            Assert.Contains("Energy,4.0 kW", File.ReadAllLines(Path.Combine(Email.LastMessageDirectory, "Cool & Heat.CSV")));
            Assert.Contains("4.0 kW", ReportTests.PdfText(Path.Combine(Email.LastMessageDirectory, "Cool & Heat.pdf")));
        }

        [Fact]
        public void CoolAndHeatUnitsChosenStayAfterARestart()
        {
            TestPhone.CreateApp();
            Guid guidReturnAir = Guid.NewGuid();
            // The Guid is kept so the meter can be added again after the restart under the same
            // id.
            SimulatedDevice returnAir = SimulatedRadio.AddDevice("SP597-3001", guidReturnAir);
            TestPhone.Run("tap coolandheat.png");
            ConnectNext();
            Dictionary<SimulatedDevice, string> dictReadings = new Dictionary<SimulatedDevice, string> { { returnAir, "26.0,50.0" } };
            // The value shows 30.4 BTU/lb, and a tap switches it to 52.9 kJ/kg.
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Enthalpy", 0, 2) == "30.4 BTU/lb"));
            TestPhone.Run("tap 30.4 BTU/lb");
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Enthalpy", 0, 2) == "52.9 kJ/kg"));

            // The app is closed and started again on the same phone, with the same meter in range.
            Phone.Sleep();
            Phone.Reset();
            Phone.CreateApp();
            // One dialog opens when the app starts again, and it is declined.
            Assert.True(Phone.RunUntil(() => Acr.UserDialogs.UserDialogs.OpenDialogs.Count == 1));
            TestPhone.Run("answer No");
            // The meter is added again with the same name and Guid as before.
            returnAir = SimulatedRadio.AddDevice("SP597-3001", guidReturnAir);
            TestPhone.Run("tap coolandheat.png");
            dictReadings = new Dictionary<SimulatedDevice, string> { { returnAir, "26.0,50.0" } };
            // Kilojoules appearing with no tap shows that the chosen unit was kept; the wait
            // allows up to 15 s.
            Assert.True(PushUntil(dictReadings, () => Screen.Items().Any(item => item.sText == "52.9 kJ/kg"), 15000), Screen.Show());
        }

        [Theory]
        [InlineData("coolandheat.png", null)]
        [InlineData("ambientair.png", "switchSP597")]
        public void AirMeterWithoutADryBulbGivesNoWetBulbDewPointOrEnthalpy(string sScreen, string sSwitch)
        {
            TestPhone.CreateApp();
            SimulatedDevice sp597 = Add("SP597-3001");
            TestPhone.Run("tap " + sScreen);
            if (sSwitch != null)
            {
                // On Ambient Air the air meter's switch must be on before it can be connected.
                TestPhone.Run("toggle " + sSwitch);
            }
            ConnectNext();

            Dictionary<SimulatedDevice, string> dictReadings = new Dictionary<SimulatedDevice, string> { { sp597, "21.5,45.0" } };
            // A dew point starting with 9.1 shows the meter is being read.
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Dew Point").StartsWith("9.1")));
            // An unreadable dry bulb next to a valid RH must clear the dry bulb and every value
            // derived from it.
            dictReadings[sp597] = "Err,45.0";
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Dry Bulb") == "----"));
            Assert.Equal("----", ValueAfter("Wet Bulb"));
            Assert.Equal("----", ValueAfter("Dew Point"));
            // No enthalpy is shown at all.
            Assert.DoesNotContain(Screen.Items(), item => item.sText.EndsWith("BTU/lb"));
        }

        [Fact]
        public void AmbientAirShowsCO2COAndAirAndReportsThem()
        {
            TestPhone.CreateApp();
            SimulatedDevice sp1000 = Add("SP1000-4001");
            SimulatedDevice sp700 = Add("SP700-5001");
            SimulatedDevice sp597 = Add("SP597-3001");
            TestPhone.Run("tap ambientair.png");
            // Each switch adds one meter slot, three in all, matched by the three connects.
            TestPhone.Run("toggle switchSP1000");
            TestPhone.Run("toggle switchSP700");
            TestPhone.Run("toggle switchSP597");
            for (int i = 0; i < 3; i++)
            {
                ConnectNext();
            }

            Dictionary<SimulatedDevice, string> dictReadings = new Dictionary<SimulatedDevice, string> { { sp1000, "850" }, { sp700, "3" }, { sp597, "21.5,45.0" } };
            // This waits until all three meters have been read.
            Assert.True(PushUntil(dictReadings, () => ValueAfter("Dew Point") != "----" && ValueAfter("Carbon Dioxide (CO2)") == "850" && ValueAfter("Carbon Monoxide (CO)") == "3"));
            // 21.5 °C at 45 % RH: wet bulb 14.3 °C, dew point 9.1 °C.
            Assert.Equal("14.3", ValueAfter("Wet Bulb"));
            Assert.Equal("9.1", ValueAfter("Dew Point"));

            TestPhone.Run("tap Create Report");
            string sHtml = Report();
            Assert.Contains("850", sHtml);
            Assert.Contains("9.1", sHtml);
        }

        [Fact]
        public void MultiRoomShowsEachRoomsMetersUnderItsNameAndReportsThem()
        {
            TestPhone.CreateApp();
            SimulatedDevice room1CO2 = Add("SP1000-4001");
            SimulatedDevice room1CO = Add("SP700-5001");
            SimulatedDevice room2CO2 = Add("SP1000-4002");
            // The "#2" selects the second item of that image, which opens Multi Room.
            TestPhone.Run("tap ambientair.png#2");
            // Dialogs shown before the tap are skipped, so only a new prompt counts.
            int iShown = Acr.UserDialogs.UserDialogs.ShownDialogs.Count;
            TestPhone.Run("tap Room1");
            Assert.True(Phone.RunUntil(() => Acr.UserDialogs.UserDialogs.ShownDialogs.Skip(iShown).Any(dialog => dialog.Kind == Acr.UserDialogs.DialogKind.Prompt), 2000));
            // The prompt's answer becomes the first room's name.
            TestPhone.Run("answer Kitchen");
            for (int i = 0; i < 3; i++)
            {
                ConnectNext();
            }

            Dictionary<SimulatedDevice, string> dictReadings = new Dictionary<SimulatedDevice, string> { { room1CO2, "900" }, { room1CO, "2" }, { room2CO2, "1200" } };
            // The second "CO2 Meter" caption belongs to the second room, and the wait is for its
            // reading.
            Assert.True(PushUntil(dictReadings, () => ValueAfter("CO2 Meter", 2, 2) == "1200"));
            // The room name is the label just before "Tap to Change" (index + 1 − 2).
            Assert.Equal("Kitchen", ValueAfter("Tap to Change", -2));
            Assert.Equal("900", ValueAfter("CO2 Meter", 2));
            Assert.Equal("2", ValueAfter("CO Meter", 2));

            TestPhone.Run("tap Create Report");
            string sHtml = Report();
            Assert.Contains("Kitchen", sHtml);
            Assert.Contains("1200", sHtml);
        }

        [Fact]
        public void BLEHelperGivesAnSP323sPushedReadingAndReconnectsAfterALoss()
        {
            TestPhone.CreateApp();
            SimulatedDevice sp323 = Add("SP323-2002");
            // The serial and battery level are pushed before connecting, so the helper finds them
            // when it connects.
            sp323.PushText(new Guid("0000180a-0000-1000-8000-00805f9b34fb"), new Guid("00002a25-0000-1000-8000-00805f9b34fb"), "2002");
            sp323.PushValue(new Guid("0000180f-0000-1000-8000-00805f9b34fb"), new Guid("00002a19-0000-1000-8000-00805f9b34fb"), new byte[] { 40 });
            // The helper is handed a one-slot semaphore by reference.
            SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);
            BLEHelper helper = new BLEHelper(DEVICETYPE.SP323, ref semaphoreSlimBLE);
            int iLost = 0;
            helper.ConnectionLost += (sender, e) => iLost++;

            helper.ConnectToDevice(new DeviceListItemModel(sp323, "SP323", "2002"));
            // Within 3 s the helper must be connected and ready.
            Assert.True(Phone.RunUntil(() => helper.bConnectedAndReady, 3000));
            Assert.Equal("2002", helper.sSerialNumber);
            // The one-byte level 40 becomes "40%".
            Assert.Equal("40%", helper.sBatteryPercentage);
            sp323.PushText(guidReading, "21.50");
            // The reading is checked straight after the push, without running the phone.
            Assert.Equal("21.50", helper.sCharacteristicReading);

            sp323.DropConnection();
            Assert.True(Phone.RunUntil(() => iLost == 1, 3000));
            // The lost connection clears the reading to an empty string.
            Assert.Equal("", helper.sCharacteristicReading);
            // Still in range: it is connected again on its own.
            Assert.True(Phone.RunUntil(() => helper.bConnectedAndReady, 5000));
            sp323.PushText(guidReading, "22.00");
            Assert.Equal("22.00", helper.sCharacteristicReading);

            // Auto-reconnect is turned off first, so the disconnect that follows is not undone.
            helper.bAutoReconnectEnabled = false;
            helper.DisconnectAndStopUpdatesAndTimersAsync();
            Assert.True(Phone.RunUntil(() => sp323.State == Plugin.BLE.Abstractions.DeviceState.Disconnected, 2000));
        }

        [Theory]
        [InlineData("R22", 68.5, 40.34)]
        [InlineData("R134a", 35.0, 40.13)]
        [InlineData("R290", 68.6, 43.78)]
        [InlineData("R410A", 118.0, 39.35)]
        [InlineData("R1234yf", 37.04, 38.56)]
        public void RefrigerantTablesGiveTheSaturationAtAPressure(string sRefrigerant, double dPSIG, double dLiquidDegF)
        {
            TestPhone.CreateApp();
            // This looks up a refrigerant's saturation data at a gauge pressure in psig.
            RefrigerantInfoModel info = App.refrigerantDatabase.GetRefrigerantInfo(sRefrigerant, dPSIG);
            Assert.NotNull(info);
            // The liquid saturation in °F is compared to two decimal places.
            Assert.Equal(dLiquidDegF, info.dLiquidSatuationDegF, 2);
            // A pressure beyond the table gives null.
            Assert.Null(App.refrigerantDatabase.GetRefrigerantInfo(sRefrigerant, 9999.0));
        }
    }
}
