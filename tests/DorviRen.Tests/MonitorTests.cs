using System;
using System.Collections.Generic;
using System.Linq;
using DorviRen.Models;
using PhoneHost;
using Plugin.BLE;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The instruments of the monitor and thermometer jobs on the simulated radio: added with the firmware they
    /// report, found by the scan page, kept alive with readings while the phone runs, and answering logger
    /// commands as they arrive.
    /// </summary>
    internal static class Instruments
    {
        #region GUIDs
        public static readonly Guid guidService = new Guid("BA2CC24B-9BA4-4316-A285-6687FFC3B6AE");
        public static readonly Guid guidReading = new Guid("F758E745-300F-4F56-9D66-DABCE7CC05A3");
        public static readonly Guid guidLoggerService = new Guid("2192ADBD-7735-4EE9-92D6-03D069989544");
        public static readonly Guid guidLogger = new Guid("DAD5FEE7-B949-4CB3-83CA-BCF22C077EDB");
        private static readonly Guid guidDeviceInfo = new Guid("0000180A-0000-1000-8000-00805F9B34FB");
        private static readonly Guid guidSerial = new Guid("00002A25-0000-1000-8000-00805F9B34FB");
        private static readonly Guid guidFirmware = new Guid("00002A26-0000-1000-8000-00805F9B34FB");
        #endregion

        private static readonly Dictionary<SimulatedDevice, string> dictLive = new Dictionary<SimulatedDevice, string>();

        /// <summary>
        /// A fresh app on a fresh phone, with an instrument "MODEL-SERIAL" in range reporting that firmware.
        /// </summary>
        public static SimulatedDevice Start(string sName, string sFirmware)
        {
            TestPhone.CreateApp();
            dictLive.Clear();
            return Add(sName, sFirmware);
        }

        public static SimulatedDevice Add(string sName, string sFirmware)
        {
            SimulatedDevice device = SimulatedRadio.AddDevice(sName, Guid.NewGuid());
            device.PushText(guidDeviceInfo, guidFirmware, sFirmware);
            device.PushText(guidDeviceInfo, guidSerial, sName.Split('-')[1]);
            return device;
        }

        /// <summary>
        /// Main menu, Scan, then the row of the scan list; the instrument's first tab opens.
        /// </summary>
        public static void Connect(int iRow)
        {
            TestPhone.Run("tap Tap to start Scanning for OBDELIA Smart Instruments");
            Tap("ListName[" + iRow + "]");
        }

        /// <summary>
        /// What the instrument sends from now on, again and again while the phone runs, as a real one does.
        /// </summary>
        public static void Live(SimulatedDevice device, string sText)
        {
            dictLive[device] = sText;
            device.PushText(guidService, guidReading, sText);
        }

        /// <summary>
        /// Runs the phone until the condition holds, the instruments sending their readings every 300 ms.
        /// </summary>
        public static bool Until(Func<bool> bDone, int iTimeoutMs = 8000)
        {
            for (int iMs = 0; iMs < iTimeoutMs; iMs += 300)
            {
                foreach (KeyValuePair<SimulatedDevice, string> pair in dictLive.ToList())
                {
                    pair.Key.PushText(guidService, guidReading, pair.Value);
                }
                if (Phone.RunUntil(bDone, 300))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Waits for a button, tab or row to be on the screen, then taps it.
        /// </summary>
        public static void Tap(string sNameOrText)
        {
            Assert.True(Until(() => Find(sNameOrText) != null), "not on the screen: " + sNameOrText + "\n" + Screen.Show());
            TestPhone.Run("tap " + sNameOrText);
        }

        /// <summary>
        /// Waits for a tab of the tabbed page to be there (the logger tab comes once the firmware is read), then
        /// goes to it.
        /// </summary>
        public static void Tab(string sTitle)
        {
            Assert.True(Until(() => Phone.PagePath().OfType<Xamarin.Forms.TabbedPage>().Any(tabbed => tabbed.Children.Any(page => page.Title == sTitle))),
                "no tab " + sTitle + "\n" + Screen.Show());
            TestPhone.Run("tab " + sTitle);
        }

        public static ScreenItem Find(string sNameOrText)
        {
            return Screen.Find(sNameOrText, item => true);
        }

        public static bool Shows(string sText)
        {
            return Screen.Items().Any(item => item.sText == sText);
        }

        /// <summary>
        /// Runs the phone until a text is on the screen; fails with the screen if it never comes.
        /// </summary>
        public static void WaitFor(string sText, int iTimeoutMs = 8000)
        {
            Assert.True(Until(() => Shows(sText), iTimeoutMs), "never shown: " + sText + "\n" + Screen.Show());
        }

        /// <summary>
        /// The reading the report page was given, once it shows.
        /// </summary>
        public static ReadingModel Report()
        {
            Assert.True(Until(() => Screen.TopPage() is DorviRen.Pages.ViewReportPage), "no report\n" + Screen.Show());
            return App.VMLocator.ViewReportVM.currentReading;
        }
    }

    /// <summary>
    /// The logger of an instrument as the app talks to it: each command on the logger characteristic is answered
    /// at once, GETSTATE with the state, GETINFO with the log info, GETDATA ALL with "OK" and the data lines,
    /// anything else with "OK"; START and STOP change the state.
    /// </summary>
    internal class FakeLogger
    {
        public string sState = "logSTOP";
        public string sInfo;
        public string[] asData = new string[0];
        public readonly List<string> listCommands = new List<string>();

        public FakeLogger(SimulatedDevice device, string sInfo)
        {
            this.sInfo = sInfo;
            device.WriteReceived += (sender, write) =>
            {
                if (write.CharacteristicId != Instruments.guidLogger)
                {
                    return;
                }
                string sCommand = write.Text;
                listCommands.Add(sCommand);
                if (sCommand.StartsWith("CMD*LOGSTART"))
                {
                    sState = "logSTART";
                }
                else if (sCommand.StartsWith("CMD*LOGSTOP"))
                {
                    sState = "logSTOP";
                }
                string sReply = sCommand.StartsWith("CMD*LOGGETSTATE") ? sState : sCommand.StartsWith("CMD*LOGGETINFO") ? this.sInfo : "OK";
                device.PushText(Instruments.guidLoggerService, Instruments.guidLogger, sReply);
                if (sCommand.StartsWith("CMD*LOGGETDATA ALL"))
                {
                    foreach (string sLine in asData)
                    {
                        device.PushText(Instruments.guidLoggerService, Instruments.guidLogger, sLine);
                    }
                }
            };
        }
    }

    /// <summary>
    /// SP1000 CO2 and SP700 CO monitors: live reading and report, the timed ambient test, the logger.
    /// </summary>
    public class MonitorTests
    {
    }
}
