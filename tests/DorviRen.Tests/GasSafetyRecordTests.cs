/*
 * Tests gas safety records from start to finish through the app's UI. StartWithJob creates a job
 * on screen and opens it. CreateRecord walks the record's pages and adds one inspection through
 * AddInspection, and ViewRecord opens the saved record from the job's report list. The screen
 * helpers find controls by the label text shown above them and act on the Xamarin.Forms elements
 * directly. Results are checked in the records database, in the screen text, in the ink each
 * signature canvas paints, and in e-mailed or shared PDFs read with pdftotext, pdftoppm and
 * PdfSharp. The helpers expect to be called in that order, because each one starts on the page the
 * previous one left on top.
 */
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
            // Turns every run of whitespace, line breaks included, into one space and trims the
            // ends. Labels and PDF text can then be compared as single-line strings; null gives
            // "".
            return Regex.Replace(sText ?? "", @"\s+", " ").Trim();
        }

        /// <summary>
        /// The first item after the label sTitle that fits (choices and entries sit under their question).
        /// </summary>
        private static ScreenItem After(string sTitle, Func<ScreenItem, bool> bFits)
        {
            List<ScreenItem> listItems = Screen.Items();
            // The label is compared after normalising, and only its first occurrence counts. When
            // a label appears twice, the search always starts from the first.
            int iTitle = listItems.FindIndex(item => Norm(item.sText) == sTitle);
            Assert.True(iTitle >= 0, "no \"" + sTitle + "\" on " + Screen.TopPage().GetType().Name);
            // First throws when no later item fits, so a missing control fails the test there.
            return listItems.Skip(iTitle + 1).First(bFits);
        }

        /// <summary>
        /// Taps the answer sAnswer under the question sQuestion.
        /// </summary>
        private static void Choose(string sQuestion, string sAnswer)
        {
            Element element = After(sQuestion, item => Norm(item.sText) == sAnswer).element;
            View view = element as View;
            // The matched item can be a label inside a tappable layout. The loop climbs Parent
            // until a view with a TapGestureRecognizer is found, and the tap is sent through that
            // recognizer.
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
                // An Entry also gets SendCompleted, so handlers on its Completed event run as
                // after a keyboard return. An Editor only has its Text set.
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
            // Reads the text of the first Entry under the label.
            return After(sTitle, item => item.element is Entry).sText;
        }

        private static void Tap(string sText)
        {
            string sOutput = TestPhone.Run("tap " + sText);
            // The TestPhone reply is counted as a failure when it contains "tap:" or "threw". The
            // reply itself becomes the assertion message.
            Assert.True(sOutput.IndexOf("tap:", StringComparison.Ordinal) < 0 && sOutput.IndexOf("threw", StringComparison.Ordinal) < 0, sOutput);
        }

        private static string PageName()
        {
            return Screen.TopPage().GetType().Name;
        }

        private static void WaitFor(string sPageName)
        {
            // Polls for up to 5000 ms. On failure, the message names the page actually on top,
            // which shows where navigation stopped.
            Assert.True(Phone.RunUntil(() => PageName() == sPageName, 5000), "on " + PageName() + ", not " + sPageName);
        }

        /// <summary>
        /// The views of type T on the page on top, in order.
        /// </summary>
        private static List<T> Views<T>() where T : Element
        {
            List<T> listViews = new List<T>();
            // Walks the logical tree depth first from the top page, keeping every element that is
            // a T.
            Stack<Element> stack = new Stack<Element>(new Element[] { Screen.TopPage() });
            while (stack.Count > 0)
            {
                Element element = stack.Pop();
                if (element is T view)
                {
                    listViews.Add(view);
                }
                // Children are pushed in reverse so that they come off the stack, and into the
                // list, in their own order.
                foreach (Element child in ((IElementController)element).LogicalChildren.Reverse())
                {
                    stack.Push(child);
                }
            }
            return listViews;
        }

        private static SignaturePadView Pad()
        {
            // Single fails when the page has no signature pad or more than one.
            return Views<SignaturePadView>().Single();
        }

        private static void Sign(params double[] aXY)
        {
            List<Point> listPoints = new List<Point>();
            // aXY holds x, y pairs. For example, Sign(10, 10, 60, 40) is one stroke from (10,10)
            // to (60,40). Each call adds one stroke to the page's only pad.
            for (int i = 0; i < aXY.Length; i += 2)
            {
                listPoints.Add(new Point(aXY[i], aXY[i + 1]));
            }
            Pad().AddStroke(listPoints);
        }
        #endregion

        #region Job helpers
        /// <summary>
        /// A fresh app; a job for Alice Smith is added from Job Management and opened.
        /// </summary>
        private static JobModel StartWithJob()
        {
            TestPhone.CreateApp();
            Tap("jobmanagement.png");
            WaitFor("JobManagementPage");
            Tap("Add New Job");
            WaitFor("CreateEditJobPage");
            // The ten values are typed in order into the new job form, from job ID to e-mail
            // address. That address later becomes the recipient of e-mailed records.
            foreach (string sText in new[] { "J100", "Alice Smith", "1 High St", "Flat 2", "Leeds", "Yorks", "LS1 1AA", "UK", "0113 496 0000", "alice@example.com" })
            {
                TestPhone.Run("type [] " + sText);
            }
            Tap("Save");
            Tap("View Open Jobs");
            // The open job list labels each job as "ID | customer".
            Tap("J100 | Alice Smith");
            WaitFor("ViewOpenJobPage");
            // The app was just created, so Single holds exactly when the save above stored one
            // job.
            return DorviRen.App.JobsDB.GetAllItems().Single();
        }

        /// <summary>
        /// The engineer's name and signature, saved on the engineer details page.
        /// </summary>
        private static void SignAsEngineer()
        {
            // NavigateToAsync is not awaited. WaitFor polls until the page is actually on top.
            DorviRen.App.nav.NavigateToAsync("EngineerDetailsPage", true);
            WaitFor("EngineerDetailsPage");
            TestPhone.Run("type [] Eve Fitter");
            // One three-point stroke is enough to leave ink for the engineer's signature.
            Sign(20, 20, 80, 60, 140, 25);
            Tap("Save");
            // Saving the engineer details returns to the job page.
            Assert.True(Phone.RunUntil(() => PageName() == "ViewOpenJobPage", 5000));
        }

        /// <summary>
        /// The four pages of a new inspection, then SAVE; back on the record's inspection list.
        /// </summary>
        private static void AddInspection(string sLocation, string sType, string sDefects = "Loose flue collar", string sRemedial = "Collar refitted")
        {
            Tap("Add New Appliance Inspection");
            WaitFor("ApplianceInspectionApplianceDetailsContentPage");
            Fill("Location", sLocation);
            Fill("Type", sType);
            Fill("Manufacturer", "Acme");
            Fill("Model", "X200");
            // The choices are tapped by their answer text under each question, so a renamed
            // question or answer fails in After.
            Choose("Owned by Landlord?", "Yes");
            Choose("Appliance Inspected?", "Yes");
            Choose("Flue Type?", "RS");
            Tap("NEXT >");
            // The option under the section heading selects Operating Pressure. Its entry is the
            // one filled next.
            Choose("INSPECTION DETAILS", "Operating Pressure (mbars)");
            Fill("Operating Pressure (mbars)", "20.5");
            Choose("Safety Devices Operating Correctly?", "Yes");
            Choose("Satisfactory Ventilation?", "Yes");
            Choose("Visual Condition of Flue?", "N/A");
            Choose("Termination Satisfactory?", "Yes");
            Choose("Flue Performance Checks?", "Pass");
            Choose("Was Appliance Serviced?", "Yes");
            // The saved inspection is expected to hold NO for enumIsApplianceSafeToUse.
            Choose("Is Appliance Safe to Use?", "No");
            Tap("NEXT >");
            WaitFor("ApplianceInspectionCombustionAnalysisReadingsContentPage");
            Fill("Carbon Monoxide (CO)(PPM)", "12");
            Fill("Carbon Dioxide (CO2)(%)", "9.4");
            Tap("NEXT >");
            Fill("Defects Identified?", sDefects);
            Fill("Remedial Action Taken?", sRemedial);
            Choose("Has Warning Advice Notice Been Issued?", "Yes");
            // SAVE goes back to the record's list of inspections, which the wait below confirms.
            Tap("SAVE");
            WaitFor("GasSafetyRecordApplianceInspectionsContentPage");
        }

        /// <summary>
        /// From the job's page: a new record through its six pages with one inspection, signed and saved.
        /// </summary>
        private static void CreateRecord(string sDefects = "Loose flue collar", string sRemedial = "Collar refitted")
        {
            Tap("Add New Gas Safety Record");
            WaitFor("GasSafetyRecordAddressesContentPage");
            // The addresses page is passed without changes before the inspection is added.
            Tap("NEXT >");
            AddInspection("Kitchen", "Boiler", sDefects, sRemedial);
            Tap("NEXT >");
            Choose("Outcome of gas installation pipework visual inspection?", "Pass");
            Choose("Outcome of gas supply pipework visual inspection?", "Fail");
            Choose("Is the Emergency Control Value access satisfactory", "Yes");
            Choose("Outcome of gas tightness test", "Pass");
            Choose("Is the Protective Equipotential bonding satisfactory?", "No");
            Choose("CO alarm present & working?", "Yes");
            Choose("Smoke alarm present & working?", "N/A");
            Tap("NEXT >");
            // The next check date is set directly on the page's only DatePicker.
            Views<DatePicker>().Single().Date = new DateTime(2031, 3, 14);
            Tap("NEXT >");
            Fill("Title", "Landlord Gas Safety Record");
            Tap("NEXT >");
            WaitFor("GasSafetyRecordSignOffContentPage");
            Fill("Received By Name", "Bob Jones");
            Sign(10, 10, 60, 40, 120, 15);
            // The second stroke means the receiver's signature holds two strokes.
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
            // The job must have exactly one record. Its ID is then loaded again through GetItem,
            // and the tests read applianceInspections from that result.
            GasSafetyRecordModel record = DorviRen.App.GasSafetyRecordsDB.GetGasSafetyRecordsListForJobID(job.guidItemID).Single();
            return DorviRen.App.GasSafetyRecordsDB.GetItem(record.guidItemID, true);
        }

        private static string PdfText(string sFolder)
        {
            string sPdf = Directory.GetFiles(sFolder, "*.pdf").Single();
            // With "-" as the output, pdftotext writes the text to standard output.
            Process process = Process.Start(new ProcessStartInfo("pdftotext", "\"" + sPdf + "\" -") { RedirectStandardOutput = true });
            // Standard output is read to the end before WaitForExit, so the tool cannot stall on a
            // full pipe.
            string sText = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // The text is normalised like screen labels, so line breaks in the PDF compare as
            // single spaces.
            return Norm(sText);
        }

        /// <summary>
        /// The viewed record e-mailed, and its PDF's first page as a picture (greyscale, from pdftoppm).
        /// </summary>
        private static byte[] EmailedPdfPicture()
        {
            // The last message folder is noted first, so the wait can tell when the new e-mail has
            // been written.
            string sLastEmail = Email.LastMessageDirectory;
            Tap("Email");
            Assert.True(Phone.RunUntil(() => Email.LastMessageDirectory != sLastEmail, 10000));
            string sPdf = Directory.GetFiles(Email.LastMessageDirectory, "*.pdf").Single();
            // With no output name, pdftoppm writes page 1 at 50 dpi in greyscale to standard
            // output. The bytes then stand for the whole picture.
            Process process = Process.Start(new ProcessStartInfo("pdftoppm", "-r 50 -gray -f 1 -l 1 \"" + sPdf + "\"") { RedirectStandardOutput = true });
            MemoryStream stream = new MemoryStream();
            process.StandardOutput.BaseStream.CopyTo(stream);
            process.WaitForExit();
            return stream.ToArray();
        }
        #endregion

        /// <summary>
        /// Creates a record and reads it back from the database, field by field and inspection by
        /// inspection.
        /// </summary>
        [Fact]
        public void NewRecordThroughItsSixPagesIsSavedWithItsInspection()
        {
            JobModel job = StartWithJob();
            CreateRecord();

            GasSafetyRecordModel record = SavedRecord(job);
            Assert.Equal("OBDELIA-LGSR-A-000001", record.sRecordID);
            Assert.Equal("Landlord Gas Safety Record", record.sGasSafetyRecordTitle);
            Assert.Equal("Alice Smith", record.sCustomerName);
            Assert.Equal(PASSFAILNA.FAIL, record.enumOutcomeOfGasSupplyPipeworkVisualInspection);
            Assert.Equal(YESNO.NO, record.enumIsTheProtectiveEquipotentialBondingSatisfactory);
            Assert.Equal(YESNONA.NA, record.enumSmokeAlarmPresentAndWorking);
            Assert.Equal(new DateTime(2031, 3, 14), record.dtNextSafetyCheckDateTime.Date);
            Assert.Equal("Bob Jones", record.sReceivedByName);
            // The receiver's signature is stored as JSON, and its pointsArray is expected to hold
            // six entries after the two strokes.
            Assert.Equal(6, Newtonsoft.Json.JsonConvert.DeserializeObject<SignatureModel>(record.sReceivedBySignatureData).pointsArray.Count);
            ApplianceInspectionModel inspection = record.applianceInspections.Single();
            // The four typed details are compared as one array, in order.
            Assert.Equal(new[] { "Kitchen", "Boiler", "Acme", "X200" }, new[] { inspection.sLocation, inspection.sType, inspection.sManufacturer, inspection.sModel });
            Assert.Equal(FLUETYPENA.RS, inspection.enumFlueType);
            Assert.Equal(20.5, inspection.dOperatingPressureOrHeatInputReading);
            Assert.Equal(YESNO.NO, inspection.enumIsApplianceSafeToUse);
            Assert.Equal(12, inspection.dCOMinReadingPPM);
            Assert.Equal(9.4, inspection.dCO2MinReadingPercent);
            Assert.Equal("Loose flue collar", inspection.sDefectsIdentified);
            Assert.Equal(YESNO.YES, inspection.enumHasWarningAdviceNoticeBeenIssued);

            // The next record takes the next number.
            CreateRecord();
            // In the job's list the newer record comes first, and its ID takes the next number in
            // the sequence.
            Assert.Equal("OBDELIA-LGSR-A-000002", DorviRen.App.GasSafetyRecordsDB.GetGasSafetyRecordsListForJobID(job.guidItemID)[0].sRecordID);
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
                // The handler counts pixels with non-zero alpha each time the canvas paints. An
                // empty canvas gives 0.
                canvasView.PaintSurface += (sender, e) =>
                {
                    using (SKImage image = e.Surface.Snapshot())
                    using (SKBitmap bitmap = SKBitmap.FromImage(image))
                    {
                        iInk = bitmap.Pixels.Count(color => color.Alpha > 0);
                    }
                };
                // iInk is read straight after InvalidateSurface. The count is therefore only right
                // when painting happens during that call, as it must on this host.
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
            Assert.Contains("Record ID: OBDELIA-LGSR-A-000001", sScreen);
            Assert.Contains("Location: Kitchen", sScreen);
            Assert.Contains("Outcome of gas supply pipework visual inspection: Fail", sScreen);
            // The date is shown in the current culture's long form, so the expected text is built
            // with ToLongDateString.
            Assert.Contains("NEXT SAFETY CHECK: " + new DateTime(2031, 3, 14).ToLongDateString(), sScreen);
            Assert.Contains("Received By: Bob Jones", sScreen);
            Assert.Contains("Issued By: Eve Fitter", sScreen);
            List<int> listInk = PaintedInk();
            // The page has exactly two signature canvases, and each must paint more than 100 ink
            // pixels.
            Assert.Equal(2, listInk.Count);
            Assert.All(listInk, iInk => Assert.True(iInk > 100, "ink " + iInk));
        }

        [Fact]
        public void EmailedAndSharedPdfHoldsTheRecordsValues()
        {
            StartWithJob();
            SignAsEngineer();
            CreateRecord();
            ViewRecord();
            // Both folders are noted first, so the waits can tell when new output has been
            // written.
            string sLastEmail = Email.LastMessageDirectory;
            string sLastShare = Share.LastShareDirectory;

            Tap("Email");
            Assert.True(Phone.RunUntil(() => Email.LastMessageDirectory != sLastEmail, 10000));
            string sMessage = File.ReadAllText(Path.Combine(Email.LastMessageDirectory, "message.txt"));
            // The e-mail goes to the address typed for the job.
            Assert.Contains("To: alice@example.com", sMessage);
            Assert.Contains("Subject: DorviRen Gas Safety Record Report", sMessage);
            string sPdf = PdfText(Email.LastMessageDirectory);
            foreach (string sValue in new[] { "Landlord Gas Safety Record", "Name: Eve Fitter", "Alice Smith", "LS1 1AA",
                "Location: Kitchen", "Operating Pressure: 20.50 mbars", "Is Appliance Safe to Use: No", "Carbon Monoxide (CO): 12 PPM",
                "Loose flue collar", "Collar refitted", "Has Warning Advice Notice Been Issued: Yes",
                "Outcome of gas supply pipework visual inspection: Fail", "Smoke alarm present & working: N/A",
                "NEXT SAFETY CHECK: " + new DateTime(2031, 3, 14).ToLongDateString(), "Received By: Bob Jones", "Issued By: Eve Fitter" })
            {
                // Each expected value must appear somewhere in the normalised PDF text.
                Assert.Contains(sValue, sPdf);
            }
            Assert.Contains("Record ID: OBDELIA-LGSR-A-000001", sPdf);
            // The heading's image is drawn (no company logo is set here, so it is the only one).
            PdfSharp.Pdf.PdfPage page = PdfSharp.Pdf.IO.PdfReader.Open(Directory.GetFiles(Email.LastMessageDirectory, "*.pdf").Single(), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).Pages[0];
            // The first page's XObject dictionary must hold exactly one entry. A null dictionary
            // also fails the test, because null does not equal 1.
            Assert.Equal(1, page.Resources.Elements.GetDictionary("/XObject")?.Elements.Count);

            Tap("Share");
            Assert.True(Phone.RunUntil(() => Share.LastShareDirectory != sLastShare, 10000));
            // The shared PDF must carry exactly the same text as the e-mailed one.
            Assert.Equal(sPdf, PdfText(Share.LastShareDirectory));
        }

        [Fact]
        public void RecordKeepsTheEngineersSignatureItWasSignedOffWith()
        {
            StartWithJob();
            SignAsEngineer();
            CreateRecord();
            ViewRecord();
            // The ink counts and the PDF picture are captured before the engineer signs again, for
            // comparison afterwards.
            List<int> listInk = PaintedInk();
            byte[] abytePicture = EmailedPdfPicture();

            // The engineer signs again, differently; the record keeps the signature it was signed off with.
            TestPhone.Run("back");
            // The two backs leave the record page and then the report list.
            TestPhone.Run("back");
            WaitFor("ViewOpenJobPage");
            DorviRen.App.nav.NavigateToAsync("EngineerDetailsPage", true);
            WaitFor("EngineerDetailsPage");
            // The pad is cleared before the new stroke, so the engineer's stored signature really
            // changes.
            Tap("Touch here to Clear");
            Sign(20, 80, 140, 20);
            Tap("Save");
            WaitFor("ViewOpenJobPage");
            ViewRecord();
            // The painted ink counts and the PDF's first-page picture must equal those taken
            // before the new signature.
            Assert.Equal(listInk, PaintedInk());
            Assert.Equal(abytePicture, EmailedPdfPicture());
        }

        [Fact]
        public void DeletedRecordGoesWithItsInspections()
        {
            JobModel job = StartWithJob();
            CreateRecord();
            Guid guidRecord = SavedRecord(job).guidItemID;
            ViewRecord();

            Tap("Delete");
            // Deleting asks through a dialog with this title, and answering Yes goes ahead.
            Assert.Equal("Delete Gas Safety Record", UserDialogs.OpenDialogs.Single().Title);
            TestPhone.Run("answer Yes");
            // The job's report list, now empty, goes back to the job.
            WaitFor("ViewOpenJobPage");
            // With no reports left, the job page no longer shows the View Reports button.
            Assert.DoesNotContain("View Reports", TestPhone.Run("show"));
            Assert.Null(DorviRen.App.GasSafetyRecordsDB.GetItem(guidRecord));
            // No inspection remains under the deleted record's ID.
            Assert.Empty(DorviRen.App.ApplianceInspectionsDB.GetApplianceInspectionsListForGasSafetyRecord(guidRecord));
        }

        [Fact]
        public void EditedRecordIsSavedWithTheInspectionsLeftOnIt()
        {
            JobModel job = StartWithJob();
            CreateRecord();
            string sRecordID = SavedRecord(job).sRecordID;
            ViewRecord();

            // Edit reopens the record's pages, and a second inspection is added to the one saved
            // with it.
            Tap("Edit");
            WaitFor("GasSafetyRecordAddressesContentPage");
            Tap("NEXT >");
            AddInspection("Lounge", "Fire");
            // Row 0 is the kitchen boiler saved with the record.
            Tap("Delete");
            // After the delete, only the inspection just added is left, as the Location check
            // below confirms.
            Tap("Edit");
            WaitFor("ApplianceInspectionApplianceDetailsContentPage");
            Assert.Equal("Lounge", Text("Location"));
            Fill("Location", "Living room");
            // The three NEXT taps pass the other inspection pages unchanged before SAVE.
            Tap("NEXT >");
            Tap("NEXT >");
            Tap("NEXT >");
            Tap("SAVE");
            WaitFor("GasSafetyRecordApplianceInspectionsContentPage");
            Tap("NEXT >");
            Tap("NEXT >");
            Tap("NEXT >");
            Fill("Title", "Gas Safety Record (revised)");
            Tap("NEXT >");
            Tap("Save");
            WaitFor("ViewGasSafetyRecordPage");

            Assert.Contains("Location: Living room", TestPhone.Run("show"));
            GasSafetyRecordModel record = SavedRecord(job);
            Assert.Equal("Gas Safety Record (revised)", record.sGasSafetyRecordTitle);
            // Editing keeps the record's ID.
            Assert.Equal(sRecordID, record.sRecordID);
            // Only the edited inspection remains on the saved record.
            Assert.Equal(new[] { "Living room" }, record.applianceInspections.Select(inspection => inspection.sLocation));
        }

        [Fact]
        public void SavedFlueGasAndPressureReadingsAreImportedIntoTheInspection()
        {
            JobModel job = StartWithJob();
            // One reading of each type is saved under the job before the record is started.
            foreach (READINGTYPE readingType in new[] { READINGTYPE.FGA, READINGTYPE.LIVEPRESSURE })
            {
                ReadingModel reading = new ReadingModel
                {
                    guidParentID = job.guidItemID,
                    deviceType = DEVICETYPE.DC710,
                    readingType = readingType,
                    sReferenceID = "Flue " + readingType,
                    dtDateTimeReadingTaken = DateTime.Now,
                    dCOReadingPPM = 25,
                    dCO2ReadingPercent = 9.1,
                    dPressureReadingMBar = 19.8
                };
                DorviRen.App.ReadingsDB.SaveUpdateItem(reading, item => { });
            }
            Tap("Add New Gas Safety Record");
            Tap("NEXT >");
            Tap("Add New Appliance Inspection");
            // The view model is taken while the details page is on top, so its values can still be
            // read after the tabs change.
            DorviRen.ViewModels.ApplianceInspectionViewModel viewModel = (DorviRen.ViewModels.ApplianceInspectionViewModel)Screen.TopPage().BindingContext;
            TestPhone.Run("tab 2");

            ((Button)After("Reading 2/Max", item => item.sText == "Select Reading").element).SendClicked();
            WaitFor("SelectReportPage");
            string sScreen = TestPhone.Run("show");
            // The list opened from a combustion reading field offers only flue gas readings, not
            // the pressure one.
            Assert.Contains("Flue FGA", sScreen);
            Assert.DoesNotContain("Flue LIVEPRESSURE", sScreen);
            Tap("list[0]");
            WaitFor("ApplianceInspectionCombustionAnalysisReadingsContentPage");

            // CO, CO2 and their ratio under each reading.
            Assert.Equal(new[] { "[]", "[]", "Incalculable", "25", "9.1", "0.0003" }, Screen.Items().Where(item => item.element is Entry).Select(item => item.sText));
            // The chosen reading's CO goes into the maximum CO value. The ratio shown above is CO
            // over CO2 in the same units: 25 / (9.1 × 10000) = 0.00027, shown as 0.0003. The empty
            // first reading shows "Incalculable".
            Assert.Equal(25, viewModel.currentApplianceInspection.dCOMaxReadingPPM);

            TestPhone.Run("tab 1");
            Choose("INSPECTION DETAILS", "Operating Pressure (mbars)");
            ((Button)After("Operating Pressure (mbars)", item => item.sText == "Select Reading").element).SendClicked();
            WaitFor("SelectReportPage");
            // The list opened from the pressure field does offer the live pressure reading.
            Assert.Contains("Flue LIVEPRESSURE", TestPhone.Run("show"));
            Tap("list[0]");
            WaitFor("ApplianceInspectionInspectionDetailsContentPage");
            // The pressure reading's 19.8 is copied into the operating pressure entry.
            Assert.Equal("19.8", Text("Operating Pressure (mbars)"));
        }

        [Fact]
        public void LongDefectsTextIsWrappedIntoThePdf()
        {
            // 150 short words, a CRLF, then one word too long to fit on a line.
            string sDefects = string.Join(" ", Enumerable.Range(1, 150).Select(i => "defect" + i)) + "\r\nFlueterminalobstructedbyclimbingplantsandneedsclearing";
            StartWithJob();
            CreateRecord(sDefects);
            ViewRecord();
            string sLastEmail = Email.LastMessageDirectory;

            Tap("Email");
            Assert.True(Phone.RunUntil(() => Email.LastMessageDirectory != sLastEmail, 10000));
            string sPdf = PdfText(Email.LastMessageDirectory);
            // After Norm, the CRLF reads as a single space and the words keep their order.
            Assert.Contains(string.Join(" ", Enumerable.Range(1, 150).Select(i => "defect" + i)) + " Flueterminal", sPdf);
            // The long word may be broken across lines, which Norm turns into spaces, so spaces
            // are removed before searching.
            Assert.Contains("Flueterminalobstructedbyclimbingplantsandneedsclearing", sPdf.Replace(" ", ""));
            // The long text must push the record past one page.
            Assert.True(PdfSharp.Pdf.IO.PdfReader.Open(Directory.GetFiles(Email.LastMessageDirectory, "*.pdf").Single(), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).PageCount > 1);
        }

        /// <summary>
        /// Defects taller than a whole page go on over the next page; remedial action that does not fit at the foot
        /// of a page moves both blocks to the next page. Each word is in the PDF once, in its order.
        /// </summary>
        [Theory]
        [InlineData(700, 0)]
        [InlineData(0, 150)]
        public void DefectsAndRemedialActionAreEachDrawnOnceWhateverTheirLength(int iDefectWords, int iActionWords)
        {
            // Zero words means that field keeps its short default text.
            string sDefects = iDefectWords == 0 ? "Loose flue collar" : string.Join(" ", Enumerable.Range(1, iDefectWords).Select(i => "defect" + i));
            string sRemedial = iActionWords == 0 ? "Collar refitted" : string.Join(" ", Enumerable.Range(1, iActionWords).Select(i => "action" + i));
            StartWithJob();
            CreateRecord(sDefects, sRemedial);
            ViewRecord();
            string sLastEmail = Email.LastMessageDirectory;

            Tap("Email");
            Assert.True(Phone.RunUntil(() => Email.LastMessageDirectory != sLastEmail, 10000));
            string sPdf = PdfText(Email.LastMessageDirectory);
            foreach ((string sText, string sPrefix) in new[] { (sDefects, "defect"), (sRemedial, "action") })
            {
                if (sText.StartsWith(sPrefix))
                {
                    // The PDF's words that look like the prefix plus digits must equal the typed
                    // words exactly. For example, 700 defect words must appear as defect1 to
                    // defect700, none repeated and none missing.
                    Assert.Equal(sText.Split(' '), sPdf.Split(' ').Where(sWord => Regex.IsMatch(sWord, "^" + sPrefix + @"\d+$")));
                }
                else
                {
                    // The short text contains no regex special characters, so it must match
                    // exactly once.
                    Assert.Single(Regex.Matches(sPdf, sText));
                }
            }
        }

        [Theory]
        [InlineData("landlord@example.com", true)]
        [InlineData("landlord@example", false)]
        [InlineData("", false)]
        public void DifferentLandlordNeedsAValidEmailBeforeNext(string sEmail, bool bNextEnabled)
        {
            StartWithJob();
            Tap("Add New Gas Safety Record");
            WaitFor("GasSafetyRecordAddressesContentPage");
            Choose("LANDLORD ADDRESS", "Different than Customers");
            // Choosing a different landlord disables NEXT until the landlord fields are valid.
            Assert.False(((Button)Screen.Find("NEXT >", item => item.element is Button).element).IsEnabled);
            Fill("Landlord Name", "Carl Lord");
            Fill("Address Line 1", "9 Low Rd");
            Fill("Town/City", "York");
            Fill("Postcode/Zipcode", "YO1 2AB");
            Fill("Email", sEmail);

            // An address without a part after the domain's dot, and an empty address, both leave
            // NEXT disabled.
            Assert.Equal(bNextEnabled, ((Button)Screen.Find("NEXT >", item => item.element is Button).element).IsEnabled);
        }

        [Fact]
        public void NextSafetyCheckPageLetsNextOnAfterBackFromAnEmptyTitle()
        {
            StartWithJob();
            Tap("Add New Gas Safety Record");
            WaitFor("GasSafetyRecordAddressesContentPage");
            // "tab 4" goes straight to the title page, where an empty title disables NEXT.
            TestPhone.Run("tab 4");
            Fill("Title", "");
            Assert.False(((Button)Screen.Find("NEXT >", item => item.element is Button).element).IsEnabled);

            TestPhone.Run("tab 3");
            WaitFor("GasSafetyRecordNextSafetyCheckContentPage");
            // NEXT on the next safety check page is enabled again, so the empty title only blocks
            // its own page.
            Assert.True(((Button)Screen.Find("NEXT >", item => item.element is Button).element).IsEnabled);
        }

        [Theory]
        [InlineData("Yes", 1)]
        [InlineData("No", 0)]
        public void LeavingANewRecordAsksWhetherToSaveIt(string sAnswer, int iRecordsSaved)
        {
            JobModel job = StartWithJob();
            Tap("Add New Gas Safety Record");
            WaitFor("GasSafetyRecordAddressesContentPage");
            Tap("NEXT >");
            AddInspection("Hall", "Meter");

            TestPhone.Run("back");
            // Going back from a new record that has an inspection asks whether to save it first.
            Assert.Equal("Save 'Gas Safety Record' before exiting?", UserDialogs.OpenDialogs.Single().Message);
            TestPhone.Run("answer " + sAnswer);
            WaitFor("ViewOpenJobPage");
            // Yes stores one record for the job, and No stores none.
            Assert.Equal(iRecordsSaved, DorviRen.App.GasSafetyRecordsDB.GetGasSafetyRecordsListForJobID(job.guidItemID).Count);
        }

        [Fact]
        public void SignOffSavesOnlyWithANameAndASignature()
        {
            JobModel job = StartWithJob();
            Tap("Add New Gas Safety Record");
            WaitFor("GasSafetyRecordAddressesContentPage");
            // "tab 5" opens the sign-off page directly.
            TestPhone.Run("tab 5");

            Fill("Received By Name", "Bob Jones");
            Tap("Save");
            // With a name but no signature, Save leaves the sign-off page on top and stores
            // nothing.
            Assert.Equal("GasSafetyRecordSignOffContentPage", PageName());
            Assert.Empty(DorviRen.App.GasSafetyRecordsDB.GetGasSafetyRecordsListForJobID(job.guidItemID));
            Sign(10, 10, 60, 40);
            Tap("Touch here to Clear");
            // Clearing the pad removes its only stroke, and Save is disabled again.
            Assert.False(((Button)Screen.Find("Save", item => item.element is Button).element).IsEnabled);

            Sign(10, 10, 60, 40);
            Tap("Save");
            WaitFor("ViewOpenJobPage");
            // A name and one stroke are enough to save, and the saved record carries the typed
            // name.
            Assert.Equal("Bob Jones", SavedRecord(job).sReceivedByName);
        }
    }
}
