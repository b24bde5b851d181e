/*
 * End-to-end tests of the job screens. Each test builds a fresh app, puts any starting jobs and
 * readings straight into App.JobsDB and App.ReadingsDB, and then walks the pages with typed
 * commands. It checks what the screen shows and what the databases and outbox hold afterwards. The
 * step helpers build on one another: Do runs a command, On waits for a page type to reach the top,
 * and the longer helpers are fixed chains of those pairs, each assuming the page it starts from.
 * Mail sent by the app is read back from folders under Email.OutboxDirectory.
 */
using System;
using System.IO;
using System.Linq;
using DorviRen.Models;
using DorviRen.Pages;
using Newtonsoft.Json;
using PhoneHost;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// Jobs: create, edit, search, view and delete; reports added to a job, opened, renamed and deleted; sign-off,
    /// closed jobs and re-sending their reports. Each test drives the app on the stand-in phone with typed commands.
    /// </summary>
    public class JobTests
    {
        #region Steps
        /// <summary>
        /// Runs a typed command and fails on what the phone reports as a fault (a command the screen can't take, or
        /// the app throwing).
        /// </summary>
        internal static string Do(string sCommand)
        {
            string sOutput = TestPhone.Run(sCommand);
            Assert.DoesNotContain("the app threw", sOutput);
            // A reply that starts with the command's first word and a colon, such as "tap: ..."
            // for "tap Save", counts as a refused command; commands starting with back are exempt,
            // so such a reply to them passes, and the assert message carries the whole reply.
            Assert.False(sOutput.StartsWith(sCommand.Split(' ')[0] + ": ") && !sCommand.StartsWith("back"), sOutput);
            return sOutput;
        }

        /// <summary>
        /// Runs the phone until a page of that type is on top.
        /// </summary>
        internal static void On<TPage>() where TPage : Page
        {
            // The failure message includes the current screen dump, so a timeout shows which page
            // was reached instead.
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is TPage), "not on " + typeof(TPage).Name + ":\n" + Screen.Show());
        }

        /// <summary>
        /// The messages in the phone's outbox (message.txt of each), oldest first.
        /// </summary>
        internal static string[] Outbox()
        {
            // No outbox folder means nothing was sent and gives an empty array; folders are read
            // in name order, and carriage returns are dropped so assertions can match "\n" line
            // ends, as the resend test does with its empty To line.
            return Directory.Exists(Email.OutboxDirectory)
                ? Directory.GetDirectories(Email.OutboxDirectory).OrderBy(s => s).Select(s => File.ReadAllText(Path.Combine(s, "message.txt")).Replace("\r", "")).ToArray()
                : new string[0];
        }

        /// <summary>
        /// Only an exact match of an item's whole text counts; a substring of a longer label
        /// returns false.
        /// </summary>
        internal static bool Shows(string sText)
        {
            return Screen.Items().Any(item => item.sText == sText);
        }

        /// <summary>
        /// A job as saved by the job page (the data a test starts from).
        /// </summary>
        internal static JobModel SaveJob(string sJobID, string sCustomerName, bool bClosed = false)
        {
            // Only the fields the tests use are filled; the customer email set here is the address
            // sign-off later mails to.
            JobModel job = new JobModel { sJobID = sJobID, sCustomerName = sCustomerName, sCustomerEmails = "alice@example.com", bJobClosed = bClosed };
            // The job is replaced by the copy the database passes to the callback, so callers get
            // the saved model, whose guidItemID the readings use as their parent.
            App.JobsDB.SaveUpdateItem(job, saved => job = saved);
            return job;
        }

        /// <summary>
        /// An SP1000 live CO2 reading saved to the job, as the report page saves it.
        /// </summary>
        internal static ReadingModel SaveLiveCO2Reading(JobModel job, double dPPM, bool bClosed = false)
        {
            // The reference ID also names the report files, which is why the sign-off tests expect
            // attachments called "Live CO2.pdf" and "Live CO2.CSV".
            ReadingModel reading = new ReadingModel
            {
                deviceType = Resources.Enums.DEVICETYPE.SP1000,
                readingType = Resources.Enums.READINGTYPE.LIVECO2,
                dCO2ReadingPPM = dPPM,
                sReferenceID = "Live CO2",
                dtDateTimeReadingTaken = DateTime.Now,
                guidParentID = job.guidItemID,
                sJobID = job.sJobID,
                bReadingClosed = bClosed
            };
            App.ReadingsDB.SaveUpdateItem(reading, saved => reading = saved);
            return reading;
        }

        /// <summary>
        /// Landing page to the open jobs list.
        /// </summary>
        internal static void OpenJobsList()
        {
            // Starts from the landing page, where the job management tile is tapped by its image
            // file name.
            Do("tap jobmanagement.png");
            On<JobManagementPage>();
            Do("tap View Open Jobs");
            On<OpenJobsPage>();
        }

        /// <summary>
        /// From a scan page: an SP1000 in range is connected, sends a CO2 reading, and its live CO2 report is created.
        /// </summary>
        internal static void TakeLiveCO2Report(string sPPM)
        {
            // The device row only appears once the phone has seen the added device, so its text is
            // waited for before it is tapped.
            On<ScanPage>();
            Do("ble add SP1000-1234");
            Assert.True(Phone.RunUntil(() => Shows("SP1000 | Device ID: 1234")));
            Do("tap SP1000 | Device ID: 1234");
            On<SP1000LiveCO2ContentPage>();
            // The value after "text:" is the reading the live page should show; the next wait
            // holds until exactly that text is on screen.
            Do("ble push SP1000-1234 BA2CC24B-9BA4-4316-A285-6687FFC3B6AE/F758E745-300F-4F56-9D66-DABCE7CC05A3 text:" + sPPM);
            Assert.True(Phone.RunUntil(() => Shows(sPPM)));
            // Creating the report opens ViewReportPage, the page every caller continues from.
            Do("tap Create Report");
            On<ViewReportPage>();
        }

        /// <summary>
        /// The company and engineer details sign-off needs, typed in Settings, back on the landing page.
        /// </summary>
        internal static void EnterCompanyAndEngineer()
        {
            // Must start on the landing page, the same place it returns to.
            Do("tap gear.png");
            On<SettingsPage>();
            Do("tap jobmanagement.png");
            On<SettingsJobManagementContentPage>();
            Do("tap company.png");
            On<CompanyDetailsPage>();
            // A label that contains spaces is quoted; without quotes the first word is the label
            // and the rest is typed, as in the Town/City step.
            Do("type \"Company Name\" Acme Heating");
            Do("type \"Address Line 1\" 2 Mill Lane");
            Do("type Town/City York");
            Do("type Postcode/Zipcode YO1 7AA");
            Do("type Email office@acme.example");
            Do("tap Save");
            // Saving the company details leads straight to the engineer page, with no extra
            // navigation.
            On<EngineerDetailsPage>();
            Do("type Name: Eve Engineer");
            // The drawn points make up the engineer's signature.
            Do("draw 5,5 40,30 80,10");
            Do("tap Save");
            On<SettingsJobManagementContentPage>();
            // Two backs return from the settings sub-page through Settings to the landing page.
            Do("back");
            Do("back");
            On<LandingPage>();
        }

        /// <summary>
        /// Starts on the landing page, picks the job row by its "ID | customer" text, confirms the
        /// alert between report selection and signature, and signs with a name and a three-point
        /// drawing. It ends right after Save, leaving each caller to check where that leads, since
        /// the flow is refused when company details are missing.
        /// </summary>
        internal static void SignOff(JobModel job)
        {
            OpenJobsList();
            Do("tap " + job.sJobID + " | " + job.sCustomerName);
            On<ViewOpenJobPage>();
            Do("tap Sign Off");
            On<SignOffJobReportsPage>();
            Do("tap Sign Off Selected Reports");
            On<AlertPage>();
            Do("tap OK");
            On<SignOffJobSignaturePage>();
            Do("type Name Bob Jones");
            Do("draw 10,10 60,40 120,15");
            Do("tap Save");
        }
        #endregion

        [Fact]
        public void CreateJobCopiesAnExistingJobThenTakesAPhoneContact()
        {
            TestPhone.CreateApp();
            Do("tap jobmanagement.png");
            On<JobManagementPage>();
            Do("tap Add New Job");
            On<CreateEditJobPage>();
            Do("type \"Job ID\" J-100");
            Do("type \"Customer Name\" Alice Smith");
            Do("type \"Address Line 1\" 1 High Street");
            Do("type Email alice@example.com");
            Do("tap Save");
            On<JobManagementPage>();

            Do("tap Add New Job");
            On<CreateEditJobPage>();
            Do("type \"Job ID\" K-200");
            // Picking an existing job copies its fields into the new job's form, while the job ID
            // already typed is kept.
            Do("tap Choose from Existing Jobs");
            On<SelectJobPage>();
            Do("tap J-100 | Alice Smith");
            On<CreateEditJobPage>();
            Assert.Contains("Entry -: 1 High Street", Do("show"));
            // The contact command makes a device contact available; the next tap takes it and
            // overwrites name, phone and email, but not the copied address.
            Do("contact Carol White;01482 000000;carol@example.com");
            Do("tap Choose from Device Contacts");
            Do("tap Save");
            On<JobManagementPage>();

            JobModel jobFirst = App.JobsDB.GetOpenJobsList().Single(job => job.sJobID == "J-100");
            JobModel jobCopy = App.JobsDB.GetOpenJobsList().Single(job => job.sJobID == "K-200");
            Assert.Equal(("Alice Smith", "1 High Street"), (jobFirst.sCustomerName, jobFirst.sCustomerAddress1));
            // The copy is a separate record with its own ID, and the first job keeps its values.
            Assert.NotEqual(jobFirst.guidItemID, jobCopy.guidItemID);
            Assert.Equal(("Carol White", "1 High Street", "01482 000000", "carol@example.com"),
                (jobCopy.sCustomerName, jobCopy.sCustomerAddress1, jobCopy.sCustomerPhoneNumber, jobCopy.sCustomerEmails));
        }

        [Fact]
        public void EditedJobIsSavedAndShown()
        {
            TestPhone.CreateApp();
            JobModel job = SaveJob("J-100", "Alice Smith");
            OpenJobsList();
            Do("tap J-100 | Alice Smith");
            On<ViewOpenJobPage>();
            Do("tap Edit");
            On<CreateEditJobPage>();
            // The edit page opens already filled with the job's values.
            Assert.Contains("Entry -: J-100", Do("show"));
            Do("type \"Address Line 2\" Headingley");
            Do("tap Save");
            On<ViewOpenJobPage>();

            Assert.Contains("Label -: Headingley", Do("show"));
            Assert.Equal("Headingley", App.JobsDB.GetItem(job.guidItemID).sCustomerAddress2);
            // Saving the edit updates the same record instead of adding a second job.
            Assert.Single(App.JobsDB.GetJobsList());
        }

        /// <summary>
        /// The search matches a job ID or a customer name regardless of case, "k-2" finding one job
        /// and "SMITH" two; the closed job never shows, and a query with no match shows no rows.
        /// </summary>
        [Theory]
        [InlineData("k-2", "K-200")]
        [InlineData("SMITH", "K-200 J-100")]
        [InlineData("zzz", "")]
        public void OpenJobsAreSearchedByJobIdAndCustomerName(string sQuery, string sJobsShown)
        {
            TestPhone.CreateApp();
            SaveJob("J-100", "Alice Smith");
            SaveJob("K-200", "Bob Smith");
            SaveJob("L-300", "Carol White", bClosed: true);
            OpenJobsList();

            Do("type searchBar " + sQuery);

            // Only rows count; each row text is cut at " | " to keep the job ID, so the expected
            // string lists IDs in screen order.
            string sShown = string.Join(" ", Screen.Items().Where(item => item.sKind == "Row").Select(item => item.sText.Split(" | ")[0]));
            Assert.Equal(sJobsShown, sShown);
        }

        [Fact]
        public void DeletedJobTakesItsReadingsAndGasSafetyRecordsWithIt()
        {
            TestPhone.CreateApp();
            JobModel job = SaveJob("J-100", "Alice Smith");
            JobModel jobOther = SaveJob("K-200", "Bob Smith");
            ReadingModel reading = SaveLiveCO2Reading(job, 850);
            ReadingModel readingOther = SaveLiveCO2Reading(jobOther, 400);
            GasSafetyRecordModel record = new GasSafetyRecordModel { guidParentID = job.guidItemID, sRecordID = "GSR-1" };
            // One appliance inspection under the record shows that the delete reaches
            // grandchildren too.
            record.applianceInspections.Add(new ApplianceInspectionModel());
            App.GasSafetyRecordsDB.SaveUpdateItem(record, saved => record = saved);
            OpenJobsList();
            Do("tap J-100 | Alice Smith");
            On<ViewOpenJobPage>();
            Assert.Contains("Label -: Alice Smith", Do("show"));

            Do("tap Delete");
            // Delete asks for confirmation, and Yes goes ahead and returns to the open jobs list.
            Do("answer Yes");
            On<OpenJobsPage>();

            Assert.Equal(new[] { "K-200" }, App.JobsDB.GetJobsList().Select(j => j.sJobID));
            Assert.Empty(App.ReadingsDB.GetReadingsListForJobID(job.guidItemID));
            Assert.Empty(App.GasSafetyRecordsDB.GetGasSafetyRecordsListForJobID(job.guidItemID));
            // Only one inspection was ever saved, so an empty table means it went along with its
            // record.
            Assert.Empty(App.ApplianceInspectionsDB.GetAllItems());
            // The delete is limited to the chosen job: the other job's reading is still there.
            Assert.NotNull(App.ReadingsDB.GetItem(readingOther.guidItemID));
            Assert.Null(App.ReadingsDB.GetItem(reading.guidItemID));
        }

        [Fact]
        public void NewReportFromTheJobPageIsSavedToTheJobAndOpensFromItsReports()
        {
            TestPhone.CreateApp();
            JobModel job = SaveJob("J-100", "Alice Smith");
            OpenJobsList();
            Do("tap J-100 | Alice Smith");
            On<ViewOpenJobPage>();
            // Adding a report opens the scan page that TakeLiveCO2Report starts from.
            Do("tap Add New Report");
            TakeLiveCO2Report("850");
            Do("tap Save to Job");
            On<SP1000LiveCO2ContentPage>();

            // Saving from the report page links exactly one reading to the job, carrying its ID
            // and value.
            ReadingModel reading = App.ReadingsDB.GetReadingsListForJobID(job.guidItemID).Single();
            Assert.Equal((850.0, "J-100"), (reading.dCO2ReadingPPM, reading.sJobID));
            // Going back from the live page shows an alert; OK returns to the scan page.
            Do("back");
            Do("tap OK");
            On<ScanPage>();
            Do("back");
            On<ViewOpenJobPage>();
            Do("tap View Reports");
            On<ViewOpenJobReportsPage>();
            // The job has one report, so its only row is tapped, whatever its text.
            Do("tap " + Screen.Items().Single(item => item.sKind == "Row").sText);
            On<ViewReportPage>();
            Assert.Contains("Label -: Live CO2", Do("show"));
            Assert.Equal(850.0, App.VMLocator.ViewReportVM.currentReading.dCO2ReadingPPM);
        }

        [Fact]
        public void JobReportGetsANewReferenceThenIsDeleted()
        {
            TestPhone.CreateApp();
            JobModel job = SaveJob("J-100", "Alice Smith");
            ReadingModel reading = SaveLiveCO2Reading(job, 850);
            OpenJobsList();
            Do("tap J-100 | Alice Smith");
            On<ViewOpenJobPage>();
            Do("tap View Reports");
            On<ViewOpenJobReportsPage>();
            Do("tap " + Screen.Items().Single(item => item.sKind == "Row").sText);
            On<ViewReportPage>();

            Do("tap Edit Ref");
            // The reference names the report's files, so a path character is refused.
            Assert.False(Acr.UserDialogs.UserDialogs.AnswerDialog("Flue/1"));
            Do("answer Boiler flue");
            Assert.Equal("Boiler flue", App.ReadingsDB.GetItem(reading.guidItemID).sReferenceID);
            Do("back");
            On<ViewOpenJobReportsPage>();
            // The new reference shows in the job's report list once the user goes back.
            Assert.Contains("Boiler flue", Screen.Items().Single(item => item.sKind == "Row").sText);

            Do("tap " + Screen.Items().Single(item => item.sKind == "Row").sText);
            On<ViewReportPage>();
            Do("tap Delete");
            Do("answer Yes");
            On<ViewOpenJobPage>();
            // Deleting the report from its page removes the reading and returns to the job page.
            Assert.Empty(App.ReadingsDB.GetAllItems());
        }

        [Fact]
        public void SignedOffJobIsClosedWithItsReadingsAndItsReportsAreEmailed()
        {
            TestPhone.CreateApp();
            // Sign-off needs company and engineer details, so they are entered before the job
            // exists.
            EnterCompanyAndEngineer();
            JobModel job = SaveJob("J-100", "Alice Smith");
            ReadingModel reading = SaveLiveCO2Reading(job, 850);

            SignOff(job);
            On<OpenJobsPage>();

            // Sign-off sends exactly one message, with the customer as recipient and the company
            // name and job ID in the subject.
            string sMessage = Outbox().Single();
            Assert.Contains("To: alice@example.com", sMessage);
            Assert.Contains("Subject: Acme Heating Reports. Job Ref: J-100", sMessage);
            Assert.Contains("Attachments: Live CO2.pdf, Live CO2.CSV", sMessage);
            // The message folder holds the PDF attachment file itself, not just its name in the
            // headers.
            Assert.Contains("Live CO2.pdf", Directory.GetFiles(Directory.GetDirectories(Email.OutboxDirectory).Single()).Select(Path.GetFileName));
            JobModel jobClosed = App.JobsDB.GetItem(job.guidItemID);
            Assert.True(jobClosed.bJobClosed);
            Assert.Equal("Bob Jones", jobClosed.sSignedOffName);
            // The stored signature has three points, one for each point drawn in SignOff.
            Assert.Equal(3, JsonConvert.DeserializeObject<SignatureModel>(jobClosed.sSignedOffSignatureData).pointsArray.Count);
            // Closing the job also closes the readings under it.
            Assert.True(App.ReadingsDB.GetItem(reading.guidItemID).bReadingClosed);
        }

        [Fact]
        public void SignOffWithoutCompanyDetailsIsRefusedAndTheJobStaysOpen()
        {
            TestPhone.CreateApp();
            JobModel job = SaveJob("J-100", "Alice Smith");
            ReadingModel reading = SaveLiveCO2Reading(job, 850);

            // No company details were entered, so sign-off stops with a dialog and neither the job
            // nor its reading is closed.
            SignOff(job);

            Assert.True(Phone.RunUntil(() => Acr.UserDialogs.UserDialogs.ShownDialogs.Any(dialog => dialog.ToString().Contains("Please Enter Your Company Details"))));
            Assert.Empty(Outbox());
            Assert.False(App.JobsDB.GetItem(job.guidItemID).bJobClosed);
            Assert.False(App.ReadingsDB.GetItem(reading.guidItemID).bReadingClosed);
        }

        [Fact]
        public void ClosedJobIsListedViewedAndItsReportsResent()
        {
            TestPhone.CreateApp();
            EnterCompanyAndEngineer();
            // The job and its reading are saved as closed, so they show only under Closed Jobs.
            JobModel job = SaveJob("J-100", "Alice Smith", bClosed: true);
            SaveLiveCO2Reading(job, 850, bClosed: true);
            Do("tap jobmanagement.png");
            On<JobManagementPage>();
            Do("tap View Closed Jobs");
            On<ClosedJobsPage>();
            Do("tap J-100 | Alice Smith");
            On<ViewClosedJobPage>();
            Do("tap View Reports");
            On<ViewClosedJobReportsPage>();
            Do("tap " + Screen.Items().Single(item => item.sKind == "Row").sText);
            On<ViewReportPage>();
            Assert.Equal(850.0, App.VMLocator.ViewReportVM.currentReading.dCO2ReadingPPM);
            // Two backs lead from the report through the reports list to the closed job page.
            Do("back");
            Do("back");
            On<ViewClosedJobPage>();

            Do("tap Send eMail");
            On<SignOffJobReportsPage>();
            Do("tap eMail Selected Reports");
            // The send finishes after the tap, so the test waits for the message to reach the
            // outbox.
            Assert.True(Phone.RunUntil(() => Outbox().Length == 1));

            string sMessage = Outbox().Single();
            // On a resend the To line is empty and the company email is copied in instead.
            Assert.Contains("To: \n", sMessage);
            Assert.Contains("Cc: office@acme.example", sMessage);
            Assert.Contains("Attachments: Live CO2.pdf, Live CO2.CSV", sMessage);
        }
    }
}
