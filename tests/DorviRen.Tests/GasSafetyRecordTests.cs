using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using PhoneHost;
using SignaturePad.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// Gas safety records and their appliance inspections, driven on the stand-in phone from a job's page.
    /// </summary>
    public class GasSafetyRecordTests
    {
        #region Screen helpers
        private static string Norm(string sText)
        {
            return Regex.Replace(sText ?? "", @"\s+", " ").Trim();
        }

        /// <summary>
        /// The first item after the label sTitle that fits (choices and entries sit under their question).
        /// </summary>
        private static ScreenItem After(string sTitle, Func<ScreenItem, bool> bFits)
        {
            List<ScreenItem> listItems = Screen.Items();
            int iTitle = listItems.FindIndex(item => Norm(item.sText) == sTitle);
            Assert.True(iTitle >= 0, "no \"" + sTitle + "\" on " + Screen.TopPage().GetType().Name);
            return listItems.Skip(iTitle + 1).First(bFits);
        }

        /// <summary>
        /// Taps the answer sAnswer under the question sQuestion.
        /// </summary>
        private static void Choose(string sQuestion, string sAnswer)
        {
            Element element = After(sQuestion, item => Norm(item.sText) == sAnswer).element;
            View view = element as View;
            while (!view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                view = (View)view.Parent;
            }
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
        }

        /// <summary>
        /// Types into the entry or editor under the label sTitle.
        /// </summary>
        private static void Fill(string sTitle, string sText)
        {
            Element element = After(sTitle, item => item.element is Entry || item.element is Editor).element;
            if (element is Entry entry)
            {
                entry.Text = sText;
                entry.SendCompleted();
            }
            else
            {
                ((Editor)element).Text = sText;
            }
        }

        private static string Text(string sTitle)
        {
            return After(sTitle, item => item.element is Entry).sText;
        }

        private static void Tap(string sText)
        {
            string sOutput = TestPhone.Run("tap " + sText);
            Assert.True(sOutput.IndexOf("tap:", StringComparison.Ordinal) < 0 && sOutput.IndexOf("threw", StringComparison.Ordinal) < 0, sOutput);
        }

        private static string PageName()
        {
            return Screen.TopPage().GetType().Name;
        }

        private static void WaitFor(string sPageName)
        {
            Assert.True(Phone.RunUntil(() => PageName() == sPageName, 5000), "on " + PageName() + ", not " + sPageName);
        }

        /// <summary>
        /// The views of type T on the page on top, in order.
        /// </summary>
        private static List<T> Views<T>() where T : Element
        {
            List<T> listViews = new List<T>();
            Stack<Element> stack = new Stack<Element>(new Element[] { Screen.TopPage() });
            while (stack.Count > 0)
            {
                Element element = stack.Pop();
                if (element is T view)
                {
                    listViews.Add(view);
                }
                foreach (Element child in ((IElementController)element).LogicalChildren.Reverse())
                {
                    stack.Push(child);
                }
            }
            return listViews;
        }

        private static SignaturePadView Pad()
        {
            return Views<SignaturePadView>().Single();
        }

        private static void Sign(params double[] aXY)
        {
            List<Point> listPoints = new List<Point>();
            for (int i = 0; i < aXY.Length; i += 2)
            {
                listPoints.Add(new Point(aXY[i], aXY[i + 1]));
            }
            Pad().AddStroke(listPoints);
        }
        #endregion

        #region Job helpers
        /// <summary>
        /// A fresh app (the database lives as long as the process: each test adds a job of its own); a job for Alice Smith is added from Job Management and opened.
        /// </summary>
        private static JobModel StartWithJob()
        {
            TestPhone.CreateApp();
            ImageButton buttonJobs = Screen.Items().Select(item => item.element).OfType<ImageButton>()
                .First(button => ((FileImageSource)button.Source).File == "jobmanagement.png");
            buttonJobs.SendClicked();
            WaitFor("JobManagementPage");
            Tap("Add New Job");
            WaitFor("CreateEditJobPage");
            string sJobID = "J" + Guid.NewGuid().ToString("N").Substring(0, 8);
            foreach (string sText in new[] { sJobID, "Alice Smith", "1 High St", "Flat 2", "Leeds", "Yorks", "LS1 1AA", "UK", "0113 496 0000", "alice@example.com" })
            {
                TestPhone.Run("type [] " + sText);
            }
            Tap("Save");
            Tap("View Open Jobs");
            Tap(sJobID + " | Alice Smith");
            WaitFor("ViewOpenJobPage");
            return DorviRen.App.JobsDB.GetAllItems().Single(job => job.sJobID == sJobID);
        }

        /// <summary>
        /// The engineer's name and signature, saved on the engineer details page.
        /// </summary>
        private static void SignAsEngineer()
        {
            DorviRen.App.nav.NavigateToAsync("EngineerDetailsPage", true);
            WaitFor("EngineerDetailsPage");
            TestPhone.Run("type [] Eve Fitter");
            Sign(20, 20, 80, 60, 140, 25);
            Tap("Save");
            Assert.True(Phone.RunUntil(() => PageName() == "ViewOpenJobPage", 5000));
        }

        /// <summary>
        /// The four pages of a new inspection, then SAVE; back on the record's inspection list.
        /// </summary>
        private static void AddInspection(string sLocation, string sType)
        {
            Tap("Add New Appliance Inspection");
            WaitFor("ApplianceInspectionApplianceDetailsContentPage");
            Fill("Location", sLocation);
            Fill("Type", sType);
            Fill("Manufacturer", "Acme");
            Fill("Model", "X200");
            Choose("Owned by Landlord?", "Yes");
            Choose("Appliance Inspected?", "Yes");
            Choose("Flue Type?", "RS");
            Tap("NEXT >");
            Choose("INSPECTION DETAILS", "Operating Pressure (mbars)");
            Fill("Operating Pressure (mbars)", "20.5");
            Choose("Safety Devices Operating Correctly?", "Yes");
            Choose("Satisfactory Ventilation?", "Yes");
            Choose("Visual Condition of Flue?", "N/A");
            Choose("Termination Satisfactory?", "Yes");
            Choose("Flue Performance Checks?", "Pass");
            Choose("Was Appliance Serviced?", "Yes");
            Choose("Is Appliance Safe to Use?", "No");
            Tap("NEXT >");
            WaitFor("ApplianceInspectionCombustionAnalysisReadingsContentPage");
            Fill("Carbon Monoxide (CO)(PPM)", "12");
            Fill("Carbon Dioxide (CO2)(%)", "9.4");
            Tap("NEXT >");
            Fill("Defects Identified?", "Loose flue collar");
            Fill("Remedial Action Taken?", "Collar refitted");
            Choose("Has Warning Advice Notice Been Issued?", "Yes");
            Tap("SAVE");
            WaitFor("GasSafetyRecordApplianceInspectionsContentPage");
        }

        /// <summary>
        /// From the job's page: a new record through its six pages with one inspection, signed and saved.
        /// </summary>
        private static void CreateRecord()
        {
            Tap("Add New Gas Safety Record");
            WaitFor("GasSafetyRecordAddressesContentPage");
            Tap("NEXT >");
            AddInspection("Kitchen", "Boiler");
            Tap("NEXT >");
            Choose("Outcome of gas installation pipework visual inspection?", "Pass");
            Choose("Outcome of gas supply pipework visual inspection?", "Fail");
            Choose("Is the Emergency Control Value access satisfactory", "Yes");
            Choose("Outcome of gas tightness test", "Pass");
            Choose("Is the Protective Equipotential bonding satisfactory?", "No");
            Choose("CO alarm present & working?", "Yes");
            Choose("Smoke alarm present & working?", "N/A");
            Tap("NEXT >");
            Views<DatePicker>().Single().Date = new DateTime(2031, 3, 14);
            Tap("NEXT >");
            Fill("Title", "Landlord Gas Safety Record");
            Tap("NEXT >");
            WaitFor("GasSafetyRecordSignOffContentPage");
            Fill("Received By Name", "Bob Jones");
            Sign(10, 10, 60, 40, 120, 15);
            Sign(30, 50, 90, 55);
            Tap("Save");
            WaitFor("ViewOpenJobPage");
        }

        /// <summary>
        /// The job's first report, opened from View Reports.
        /// </summary>
        private static void ViewRecord()
        {
            Tap("View Reports");
            WaitFor("ViewOpenJobReportsPage");
            Tap("list[0]");
            WaitFor("ViewGasSafetyRecordPage");
        }

        private static GasSafetyRecordModel SavedRecord(JobModel job)
        {
            GasSafetyRecordModel record = DorviRen.App.GasSafetyRecordsDB.GetGasSafetyRecordsListForJobID(job.guidItemID).Single();
            return DorviRen.App.GasSafetyRecordsDB.GetItem(record.guidItemID, true);
        }

        private static string PdfText(string sFolder)
        {
            string sPdf = Directory.GetFiles(sFolder, "*.pdf").Single();
            Process process = Process.Start(new ProcessStartInfo("pdftotext", "\"" + sPdf + "\" -") { RedirectStandardOutput = true });
            string sText = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return Norm(sText);
        }
        #endregion

        [Fact]
        public void NewRecordThroughItsSixPagesIsSavedWithItsInspection()
        {
            JobModel job = StartWithJob();
            CreateRecord();

            GasSafetyRecordModel record = SavedRecord(job);
            Assert.Matches("^OBDELIA-LGSR-A-[0-9]{6}$", record.sRecordID);
            Assert.Equal("Landlord Gas Safety Record", record.sGasSafetyRecordTitle);
            Assert.Equal("Alice Smith", record.sCustomerName);
            Assert.Equal(PASSFAILNA.FAIL, record.enumOutcomeOfGasSupplyPipeworkVisualInspection);
            Assert.Equal(YESNO.NO, record.enumIsTheProtectiveEquipotentialBondingSatisfactory);
            Assert.Equal(YESNONA.NA, record.enumSmokeAlarmPresentAndWorking);
            Assert.Equal(new DateTime(2031, 3, 14), record.dtNextSafetyCheckDateTime.Date);
            Assert.Equal("Bob Jones", record.sReceivedByName);
            Assert.Equal(6, Newtonsoft.Json.JsonConvert.DeserializeObject<SignatureModel>(record.sReceivedBySignatureData).pointsArray.Count);
            ApplianceInspectionModel inspection = record.applianceInspections.Single();
            Assert.Equal(new[] { "Kitchen", "Boiler", "Acme", "X200" }, new[] { inspection.sLocation, inspection.sType, inspection.sManufacturer, inspection.sModel });
            Assert.Equal(FLUETYPENA.RS, inspection.enumFlueType);
            Assert.Equal(20.5, inspection.dOperatingPressureOrHeatInputReading);
            Assert.Equal(YESNO.NO, inspection.enumIsApplianceSafeToUse);
            Assert.Equal(12, inspection.dCOMinReadingPPM);
            Assert.Equal(9.4, inspection.dCO2MinReadingPercent);
            Assert.Equal("Loose flue collar", inspection.sDefectsIdentified);
            Assert.Equal(YESNO.YES, inspection.enumHasWarningAdviceNoticeBeenIssued);
        }

        /// <summary>
        /// Ink pixels each signature canvas of the page paints when it is drawn again.
        /// </summary>
        private static List<int> PaintedInk()
        {
            List<int> listInk = new List<int>();
            foreach (SKCanvasView canvasView in Views<SKCanvasView>())
            {
                int iInk = 0;
                canvasView.PaintSurface += (sender, e) =>
                {
                    using (SKImage image = e.Surface.Snapshot())
                    using (SKBitmap bitmap = SKBitmap.FromImage(image))
                    {
                        iInk = bitmap.Pixels.Count(color => color.Alpha > 0);
                    }
                };
                canvasView.InvalidateSurface();
                listInk.Add(iInk);
            }
            return listInk;
        }

        [Fact]
        public void ViewedRecordShowsItsValuesAndPaintsBothSignatures()
        {
            StartWithJob();
            SignAsEngineer();
            CreateRecord();
            ViewRecord();

            string sScreen = TestPhone.Run("show");
            Assert.Contains("Record ID: OBDELIA-LGSR-A-", sScreen);
            Assert.Contains("Location: Kitchen", sScreen);
            Assert.Contains("Outcome of gas supply pipework visual inspection: Fail", sScreen);
            Assert.Contains("NEXT SAFETY CHECK: " + new DateTime(2031, 3, 14).ToLongDateString(), sScreen);
            Assert.Contains("Received By: Bob Jones", sScreen);
            Assert.Contains("Issued By: Eve Fitter", sScreen);
            List<int> listInk = PaintedInk();
            Assert.Equal(2, listInk.Count);
            Assert.All(listInk, iInk => Assert.True(iInk > 100, "ink " + iInk));
        }
    }
}
