/*
 * Exercises report output end to end: jobs and readings are made through the JobTests helpers
 * imported with using static, the app writes PDF and CSV files, e-mails them into an outbox
 * folder, and the tests read those files back. PDF text is extracted with the external pdftotext
 * tool, so that tool must be installed where the tests run. Other tests check what lands in the
 * cache folder and how an image of a view is rotated there.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using DorviRen.Interfaces;
using DorviRen.Models;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using PhoneHost;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static DorviRen.Tests.JobTests;

namespace DorviRen.Tests
{
    /// <summary>
    /// The report page: a reading's PDF and CSV, e-mailing them, saving the report to an open job; the report files in
    /// the phone's cache folder, and images written there.
    /// </summary>
    public class ReportTests
    {
        #region Steps
        /// <summary>
        /// The cache folder inside the phone's data folder, where report files and images are
        /// written.
        /// </summary>
        private static string CacheFolder => Path.Combine(Phone.sDataFolder, "cache");

        /// <summary>
        /// The text of a PDF, read back with pdftotext (poppler-utils).
        /// </summary>
        internal static string PdfText(string sPath)
        {
            // ArgumentList passes each argument whole, so paths with spaces such as "Live CO2.pdf"
            // stay intact, and "-" sends the text to standard output.
            ProcessStartInfo start = new ProcessStartInfo("pdftotext") { ArgumentList = { sPath, "-" }, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit so the child never blocks on a full
                // pipe.
                string sText = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return sText;
            }
        }

        /// <summary>
        /// From a closed job's page, e-mails the selected reports and waits until the outbox holds
        /// exactly one more message than before.
        /// </summary>
        private static void ResendClosedJobReports()
        {
            Do("tap Send eMail");
            On<SignOffJobReportsPage>();
            int iMessages = Outbox().Length;
            Do("tap eMail Selected Reports");
            Assert.True(Phone.RunUntil(() => Outbox().Length == iMessages + 1));
        }
        #endregion

        [Fact]
        public void LiveCO2ReportGivesAPdfAndACsvWithTheReadingAndEmailsBoth()
        {
            TestPhone.CreateApp();
            // Sets latitude, longitude and a 12 m accuracy before scanning, so no location warning
            // appears.
            Do("location 53.7457,-0.3367,12");
            Do("tap Tap to start Scanning for OBDELIA Smart Instruments");
            Assert.DoesNotContain("Location Services Disabled", Do("show"));
            TakeLiveCO2Report("850");
            // The report on the screen, with the phone's position.
            string sReport = Do("show");
            Assert.Contains("CO2: 850 PPM", sReport);
            // 53.7457° is 53° 44.742', that is 44' 44.5"; 0.3367° W is 20.202', that is 20' 12.1".
            Assert.Contains("53°44'44.5\"N 0°20'12.1\"W" + System.Environment.NewLine + "Estimated Accuracy 12 metres", sReport);

            Do("tap Email");
            Assert.True(Phone.RunUntil(() => Outbox().Length == 1));

            Assert.Contains("Attachments: Live CO2.pdf, Live CO2.csv", Outbox().Single());
            // Single: exactly one message folder is expected in the outbox.
            string sFolder = Directory.GetDirectories(Email.OutboxDirectory).Single();
            string sPdf = PdfText(Path.Combine(sFolder, "Live CO2.pdf"));
            Assert.Contains("SP1000", sPdf);
            Assert.Contains("Live Carbon Dioxide Report", sPdf);
            Assert.Contains("850 PPM", sPdf);
            string[] asCsv = File.ReadAllLines(Path.Combine(sFolder, "Live CO2.csv"));
            Assert.Contains("CO2,850 PPM", asCsv);
            Assert.Contains("Ref ID,Live CO2", asCsv);
        }

        [Fact]
        public void ReportSavedFromTheReportPageGoesToTheOpenJobChosen()
        {
            TestPhone.CreateApp();
            JobModel job = SaveJob("J-100", "Alice Smith");
            SaveJob("K-200", "Bob Smith");
            SaveJob("L-300", "Carol White", bClosed: true);
            Do("tap Tap to start Scanning for OBDELIA Smart Instruments");
            TakeLiveCO2Report("612");

            Do("tap Save to Job");
            On<OpenJobsToSaveReportToPage>();
            // Only the open jobs are offered, K-200 above J-100, the reverse of the order saved;
            // L-300 is closed and absent.
            Assert.Equal(new[] { "K-200 | Bob Smith", "J-100 | Alice Smith" }, Screen.Items().Where(item => item.sKind == "Row").Select(item => item.sText));
            Do("tap J-100 | Alice Smith");
            On<SP1000LiveCO2ContentPage>();

            ReadingModel reading = App.ReadingsDB.GetAllItems().Single();
            // The reading is tied to the chosen job by both its Guid and its job ID, with the CO2
            // value 612.
            Assert.Equal((job.guidItemID, "J-100", 612.0), (reading.guidParentID, reading.sJobID, reading.dCO2ReadingPPM));
            Assert.Single(App.ReadingsDB.GetReadingsListForJobID(job.guidItemID));
        }

        [Fact]
        public void EmailedJobReportsAreWrittenToTheCacheFolderAndTheNextEmailSweepsTheOldOnes()
        {
            TestPhone.CreateApp();
            EnterCompanyAndEngineer();
            JobModel job = SaveJob("J-100", "Alice Smith", bClosed: true);
            ReadingModel reading = SaveLiveCO2Reading(job, 850, bClosed: true);
            Do("tap jobmanagement.png");
            Do("tap View Closed Jobs");
            Do("tap J-100 | Alice Smith");
            On<ViewClosedJobPage>();

            ResendClosedJobReports();
            // The file names come from the reading's reference ID, the CSV with an upper-case
            // extension.
            Assert.Equal(new[] { "Live CO2.CSV", "Live CO2.pdf" }, Directory.GetFiles(CacheFolder).Select(Path.GetFileName).OrderBy(s => s));

            reading.sReferenceID = "Flue";
            // The callback swaps the local copy for the saved one.
            App.ReadingsDB.SaveUpdateItem(reading, saved => reading = saved);
            Do("back");
            On<ViewClosedJobPage>();
            ResendClosedJobReports();
            // After the reference ID changes to Flue, only the Flue files remain, so the second
            // e-mail removed the earlier ones.
            Assert.Equal(new[] { "Flue.CSV", "Flue.pdf" }, Directory.GetFiles(CacheFolder).Select(Path.GetFileName).OrderBy(s => s));
        }

        [Fact]
        public void JobLoggerReportWithNoValidSamplesLeavesTheMaxTimesBlankAsTheMin()
        {
            TestPhone.CreateApp();
            EnterCompanyAndEngineer();
            JobModel job = SaveJob("J-100", "Alice Smith", bClosed: true);
            // An SP597 log whose samples were all invalid, as the logger saves it: min and max 0, their times unset.
            ReadingModel reading = new ReadingModel { deviceType = DEVICETYPE.SP597, readingType = READINGTYPE.LOGGER, sReferenceID = "Logger", dtDateTimeReadingTaken = System.DateTime.Now,
                guidParentID = job.guidItemID, sJobID = job.sJobID, bReadingClosed = true, dLoggerMinTemperatureReadingDegsC = 0, dLoggerMaxTemperatureReadingDegsC = 0 };
            App.ReadingsDB.SaveUpdateItem(reading, saved => reading = saved);
            Do("tap jobmanagement.png");
            Do("tap View Closed Jobs");
            Do("tap J-100 | Alice Smith");
            On<ViewClosedJobPage>();
            ResendClosedJobReports();

            string[] asCsv = File.ReadAllLines(Path.Combine(Directory.GetDirectories(Email.OutboxDirectory).Single(), "Logger.CSV"));
            // Each row is present with empty brackets where a unit would be.
            Assert.Contains(asCsv, s => s.StartsWith("Min Temperature (),"));
            Assert.Contains(asCsv, s => s.StartsWith("Max Temperature (),"));
            Assert.Contains(asCsv, s => s.StartsWith("Max Humidity (),"));
        }

        [Fact]
        public void ImageOfAViewIsWrittenRotatedToTheCacheFolder()
        {
            TestPhone.CreateApp();
            byte[] abPng;
            using (SKBitmap bitmap = new SKBitmap(40, 20))
            using (SKCanvas canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Blue);
                // A 40 by 20 image whose left half is red and right half blue.
                canvas.DrawRect(0, 0, 20, 20, new SKPaint { Color = SKColors.Red });
                canvas.Flush();
                abPng = bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }

            // Rotated by 90 degrees on writing.
            string sPath = DependencyService.Get<ISystemHelper>().ViewToCreateImageFile("liveGraph", new MemoryStream(abPng), CreateImageFormat.Png, 90);

            // Written under cache/Img, named after the view with a .png extension.
            Assert.Equal(Path.Combine(CacheFolder, "Img", "liveGraph.png"), sPath);
            using (SKBitmap bitmapRotated = SKBitmap.Decode(sPath))
            {
                // The quarter turn swaps the sides to 20 by 40, and the red half ends up on top,
                // as a clockwise turn puts the left edge there.
                Assert.Equal((20, 40), (bitmapRotated.Width, bitmapRotated.Height));
                Assert.Equal(SKColors.Red, bitmapRotated.GetPixel(10, 5));
                Assert.Equal(SKColors.Blue, bitmapRotated.GetPixel(10, 35));
            }
        }
    }
}
