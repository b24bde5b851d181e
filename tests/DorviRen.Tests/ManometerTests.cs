using System;
using System.Linq;
using System.Reflection;
using DorviRen.ViewModels;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using PhoneHost;
using Plugin.BLE;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// The 608BT and SP620 manometers, chosen on the scan page: live pressure, working pressure and their reports.
    /// </summary>
    public class ManometerTests
    {
        #region GUIDs
        public static readonly Guid guidSP620Service = new Guid("BA2CC24B-9BA4-4316-A285-6687FFC3B6AE");
        public static readonly Guid guidSP620Reading = new Guid("F758E745-300F-4F56-9D66-DABCE7CC05A3");
        public static readonly Guid guidSP620Units = new Guid("D9987261-696F-4C67-B325-0EF17529BB2B");
        public static readonly Guid guid608Service = new Guid("C7018FC1-CAE7-423A-BE71-FB6CF979C131");
        public static readonly Guid guid608Reading = new Guid("C945D578-61E8-4511-BF0F-EF7E6F9DE7EA");
        public static readonly Guid guid608Units = new Guid("5009C775-71D3-455D-B705-A1A5F7070610");
        public static readonly Guid guid608Battery = new Guid("75C48BA5-2560-4CF8-9C6C-D218A3937D15");
        #endregion

        #region Helpers
        /// <summary>
        /// TestPhone.CreateApp with what DorviRen keeps in statics made fresh too, as on a phone where the app starts
        /// anew: the view models created again (their messages dropped), no popup left open, the database in the new
        /// data folder. (The same as FreshApp on the infrastructure branch.)
        /// </summary>
        public static void StartFreshApp()
        {
            TestPhone.Start();
            while (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PopAsync(false);
            }
            Messenger.Reset();
            MethodInfo methodUnregister = typeof(SimpleIoc).GetMethods().Single(m => m.Name == "Unregister" && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0);
            MethodInfo methodRegister = typeof(SimpleIoc).GetMethods().Single(m => m.Name == "Register" && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0);
            foreach (Type typeViewModel in typeof(ViewModelLocator).GetProperties().Select(p => p.PropertyType).Distinct())
            {
                methodUnregister.MakeGenericMethod(typeViewModel).Invoke(SimpleIoc.Default, null);
                methodRegister.MakeGenericMethod(typeViewModel).Invoke(SimpleIoc.Default, null);
            }
            DorviRen.App.Database.ReconnectDatabase();
            Phone.CreateApp();
        }

        /// <summary>
        /// Starts the app with one device in range, scans and chooses it.
        /// </summary>
        public static SimulatedDevice ScanAndChoose(string sAdvertisedName)
        {
            StartFreshApp();
            SimulatedDevice device = SimulatedRadio.AddDevice(sAdvertisedName, Guid.NewGuid());
            TestPhone.Run("tap Tap to start Scanning for OBDELIA Smart Instruments");
            Assert.True(Phone.RunUntil(() => Screen.Items().Any(item => item.sName == "ListName[0]"), 3000));
            TestPhone.Run("tap ListName[0]");
            return device;
        }

        /// <summary>
        /// Runs the phone until bDone, with the device sending its reading every 300 ms the way a manometer does (a
        /// silent device counts as lost after 2 s).
        /// </summary>
        public static bool RunWhileSending(Func<bool> bDone, Action actionSend, int iTimeoutMs = 5000)
        {
            for (int iMs = 0; iMs < iTimeoutMs; iMs += 300)
            {
                actionSend();
                if (Phone.RunUntil(bDone, 300))
                {
                    return true;
                }
            }
            return false;
        }

        public static string Label(string sText)
        {
            return Screen.Items().FirstOrDefault(item => item.sKind == "Label" && item.sText == sText)?.sText;
        }

        private static bool Shows(string sText)
        {
            return Screen.Items().Any(item => item.sText == sText);
        }
        #endregion

        [Fact]
        public void SP620LivePressureZeroUnitsAndReport()
        {
            SimulatedDevice device = ScanAndChoose("SP620-40123");
            device.PushText(ManometerTests.guidSP620Service, guidSP620Units, "mBar");
            string sReading = "1.50";
            Action actionSend = () => device.PushText(guidSP620Service, guidSP620Reading, sReading);
            Assert.True(RunWhileSending(() => Shows("1.50"), actionSend));

            TestPhone.Run("tap Zero Reading");
            sReading = "21.50";
            Assert.True(RunWhileSending(() => Shows("20.00"), actionSend));

            TestPhone.Run("tap 20.00");
            Assert.True(RunWhileSending(() => Shows("inH2O"), actionSend));

            TestPhone.Run("tap Create Report");
            Assert.True(RunWhileSending(() => Screen.TopPage() is DorviRen.Pages.ViewReportPage, actionSend));
            Phone.Pump(200);
            Console.WriteLine(DorviRen.App.VMLocator.ViewReportVM.sHTMLReport);
            Assert.Contains("8.03", DorviRen.App.VMLocator.ViewReportVM.sHTMLReport);
        }
    }
}
