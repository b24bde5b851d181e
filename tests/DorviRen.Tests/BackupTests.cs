/*
 * Each test starts an app on the phone host, moves through the pages with typed commands (or calls
 * a backup service directly), answers the backup-name prompt, and pumps the main thread with
 * Phone.RunUntil until a file appears under the cloud folder or a dialog shows. The constructor
 * points DORVIREN_CLOUD_DIR at a fresh folder and the token variable at a local TokenEndpoint, and
 * Dispose puts both back. Dialogs are judged only from iDialogsBefore on, which StartApp sets, so
 * dialogs left from earlier apps in the shared list are ignored. Finish waits for tasks that can
 * complete off the main thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DorviRen.Resources.Enums;
using DorviRen.ViewModels;
using PhoneHost;
using Xunit;
using GoogleService = DorviRen.Google.GoogleService;
using MicrosoftService = DorviRen.Microsoft.MicrosoftService;

namespace DorviRen.Tests
{
    /// <summary>
    /// Backup of the database to the three cloud drives (folders of this machine) and its restore.
    /// </summary>
    public class BackupTests : IDisposable
    {
        #region Set-up
        /// <summary>
        /// xUnit builds a new instance for each test, so the random name gives every test its own
        /// empty cloud folder.
        /// </summary>
        private readonly string sCloudFolder = Path.Combine(Path.GetTempPath(), "DorviRen.Tests", "cloud-" + Path.GetRandomFileName());
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the value from before
        /// the test overwrites it, and Dispose can restore it.
        /// </summary>
        private readonly string sCloudBefore = Environment.GetEnvironmentVariable("DORVIREN_CLOUD_DIR");
        private readonly string sTokenUrlBefore = Environment.GetEnvironmentVariable(TokenEndpoint.sEnvironmentVariable);
        private readonly TokenEndpoint tokenEndpoint = new TokenEndpoint();
        /// <summary>
        /// The count of dialogs already shown when this test's app started. For example, with 3
        /// shown before, Skip(3) yields only dialogs of this test.
        /// </summary>
        private int iDialogsBefore;

        /// <summary>
        /// Runs before any app of the test starts, so the app's backups and token requests go to
        /// this test's folder and endpoint.
        /// </summary>
        public BackupTests()
        {
            Environment.SetEnvironmentVariable("DORVIREN_CLOUD_DIR", sCloudFolder);
            Environment.SetEnvironmentVariable(TokenEndpoint.sEnvironmentVariable, tokenEndpoint.sUrl);
        }

        /// <summary>
        /// Restores the variables before deleting the folder. The Exists check is needed because
        /// Directory.Delete throws on a missing folder, and a test may never create one.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DORVIREN_CLOUD_DIR", sCloudBefore);
            Environment.SetEnvironmentVariable(TokenEndpoint.sEnvironmentVariable, sTokenUrlBefore);
            tokenEndpoint.Dispose();
            if (Directory.Exists(sCloudFolder))
            {
                Directory.Delete(sCloudFolder, true);
            }
        }

        /// <summary>
        /// The app on a new phone, on its landing page; the dialogs from here on are this test's.
        /// </summary>
        private void StartApp()
        {
            // The count is taken after the app is created, so dialogs shown while it starts count
            // as before this test.
            TestPhone.CreateApp();
            iDialogsBefore = UserDialogs.ShownDialogs.Count;
        }

        /// <summary>
        /// The backup-name prompt of this test, once it is open.
        /// </summary>
        private PendingDialog WaitForNamePrompt()
        {
            PendingDialog prompt = null;
            // The lambda assigns prompt as it tests it, so the dialog found is what is returned.
            // It must be open, be a prompt, and have been shown since iDialogsBefore.
            // LastOrDefault takes the newest. RunUntil gives up after its default 10 seconds, and
            // the assert fails with the message.
            Assert.True(Phone.RunUntil(() => (prompt = UserDialogs.OpenDialogs.LastOrDefault(d => d.Kind == DialogKind.Prompt
                && UserDialogs.ShownDialogs.Skip(iDialogsBefore).Contains(d))) != null), "no backup name asked for");
            return prompt;
        }

        private static BackupRestoreViewModel ScreenViewModel()
        {
            // Throws InvalidCastException if the top page is not bound to a
            // BackupRestoreViewModel. Several callers ignore the result and call this only to set
            // iCompletedShowTime to 0 on the page now shown.
            BackupRestoreViewModel viewModel = (BackupRestoreViewModel)Screen.TopPage().BindingContext;
            viewModel.iCompletedShowTime = 0;
            return viewModel;
        }

        /// <summary>
        /// Writes a marker into the saved settings. Tests read it back to see whether a restore
        /// replaced the database or left it, and save again to see that it still accepts writes.
        /// </summary>
        private static void SaveCompanyName(string sCompanyName)
        {
            Models.SettingsModel settings = App.SettingsDB.LoadSettings();
            settings.sCompanyName = sCompanyName;
            App.SettingsDB.SaveUpdateItem(settings, item => { });
        }

        /// <summary>
        /// Runs the main thread until the task is done (a task that ends off the main thread wakes it).
        /// </summary>
        private static void Finish(Task task)
        {
            // The empty Post wakes TakeDue, which waits on the queue's monitor. Without it, a task
            // ending on another thread would leave RunUntil asleep until its timeout, and
            // IsCompleted would not be checked again.
            task.ContinueWith(taskDone => Phone.Post(() => { }));
            Assert.True(Phone.RunUntil(() => task.IsCompleted), "the service did not finish");
            // Rethrows a failed task's own exception, not an AggregateException, so a service
            // error fails the test with its real type.
            task.GetAwaiter().GetResult();
        }

        private static T Finish<T>(Task<T> task)
        {
            Finish((Task)task);
            // Safe to read without blocking, since the overload above has already waited for
            // completion.
            return task.Result;
        }
        #endregion

        [Fact]
        public void DropboxBackupFromTheStartIsListedAndItsRestoreBringsBackTheSetting()
        {
            // The first tap on dropbox.png opens the Dropbox page, still signed out. The second
            // tap on the same image signs in.
            StartApp();
            TestPhone.Run("tap gear.png");
            TestPhone.Run("tap backuprestore.png");
            TestPhone.Run("tap dropbox.png");
            Assert.Contains("Label -: Sign in to Dropbox", TestPhone.Run("show"));
            ScreenViewModel();
            TestPhone.Run("tap dropbox.png");
            Assert.True(ScreenViewModel().bDropboxSignedIn);
            TestPhone.Run("tap backup.png");
            WaitForNamePrompt();
            TestPhone.Run("answer Before the change");
            // Dropbox backups lie at the drive's root as the typed name plus "_db.bak".
            string sBackup = Path.Combine(sCloudFolder, "dropbox", "Before the change_db.bak");
            // Waits for the file and for every loading dialog to close, so the backup has finished
            // before the settings change.
            Assert.True(Phone.RunUntil(() => File.Exists(sBackup) && UserDialogs.OpenDialogs.All(d => d.Kind != DialogKind.Loading)));

            // Changes temperature units to °F after the backup, so a correct restore must bring
            // back °C.
            TestPhone.Run("back");
            TestPhone.Run("back");
            TestPhone.Run("tap units.png");
            TestPhone.Run("pick pickerTemperatureUnits °F");
            TestPhone.Run("back");
            Assert.Equal(TEMPERATUREUNITS.DegF, App.SettingsDB.LoadSettings().iTemperatureUnits);

            TestPhone.Run("tap backuprestore.png");
            TestPhone.Run("tap dropbox.png");
            ScreenViewModel();
            TestPhone.Run("tap restore.png");
            // The list fills asynchronously, so the test waits for a row before reading it.
            Assert.True(Phone.RunUntil(() => Screen.Items().Any(item => item.sKind == "Row")));
            Assert.Contains("Row listView[0]: /Before the change_db.bak", TestPhone.Run("show"));
            TestPhone.Run("tap listView[0]");
            Assert.True(Phone.RunUntil(() => UserDialogs.ShownDialogs.Skip(iDialogsBefore).Any(d => d.Title == "Restore Completed Successfully")));
            // The value saved in the backup comes back, not the °F set after it.
            Assert.Equal(TEMPERATUREUNITS.DegC, App.SettingsDB.LoadSettings().iTemperatureUnits);
            TestPhone.Run("back");
            TestPhone.Run("back");
            TestPhone.Run("tap units.png");
            // Checks the picker too, so the page reads the restored setting, not only the
            // database.
            Assert.Contains("Picker pickerTemperatureUnits: °C", TestPhone.Run("show"));
        }

        /// <summary>
        /// From the landing page to the service's backup page, signed in there.
        /// </summary>
        private static void SignInOnThePageOf(string sService)
        {
            TestPhone.Run("tap gear.png");
            TestPhone.Run("tap backuprestore.png");
            TestPhone.Run("tap " + sService + ".png");
            TestPhone.Run("tap " + sService + ".png");
            // Waits until backup.png shows, which the test takes to mean the sign-in has finished.
            Assert.True(Phone.RunUntil(() => Instrument.Shows("backup.png")), "not signed in to " + sService);
            ScreenViewModel();
        }

        /// <summary>
        /// Dropbox keeps backups at the drive's root. The other two services keep them in a named
        /// subfolder, so the blocking folder is made where each service writes.
        /// </summary>
        [Theory]
        [InlineData("dropbox", "")]
        [InlineData("googledrive", "OBDELIA View")]
        [InlineData("onedrive", "OBDELIA View")]
        public void BackupThatCannotBeWrittenIsNotReportedAsCompleted(string sService, string sBackupFolder)
        {
            StartApp();
            // A folder on the drive already has the backup's name, so the file can't be written.
            Directory.CreateDirectory(Path.Combine(sCloudFolder, sService, sBackupFolder, "Monday_db.bak"));
            SignInOnThePageOf(sService);
            TestPhone.Run("tap backup.png");
            WaitForNamePrompt();
            TestPhone.Run("answer Monday");
            // Waits for loading dialogs to close, so the absence of a success dialog is checked
            // after the backup has ended.
            Assert.True(Phone.RunUntil(() => UserDialogs.OpenDialogs.All(d => d.Kind != DialogKind.Loading)));
            Assert.DoesNotContain(UserDialogs.ShownDialogs.Skip(iDialogsBefore), d => d.Title == "Backup Completed Successfully");
        }

        /// <summary>
        /// The folder-in-its-place case is tried only for Google Drive. The other rows test a
        /// missing file.
        /// </summary>
        [Theory]
        [InlineData("dropbox", "", false)]
        [InlineData("googledrive", "OBDELIA View", false)]
        [InlineData("googledrive", "OBDELIA View", true)]
        [InlineData("onedrive", "OBDELIA View", false)]
        public void RestoreWhoseDownloadFailsLeavesTheDatabaseOpen(string sService, string sBackupFolder, bool bFolderInItsPlace)
        {
            StartApp();
            SignInOnThePageOf(sService);
            TestPhone.Run("tap backup.png");
            WaitForNamePrompt();
            TestPhone.Run("answer Monday");
            string sBackup = Path.Combine(sCloudFolder, sService, sBackupFolder, "Monday_db.bak");
            Assert.True(Phone.RunUntil(() => File.Exists(sBackup) && UserDialogs.OpenDialogs.All(d => d.Kind != DialogKind.Loading)));
            TestPhone.Run("tap restore.png");
            // The restore list is read while the backup still exists, so its row is listed before
            // the file goes.
            Assert.True(Phone.RunUntil(() => Screen.Items().Any(item => item.sKind == "Row")));

            // The backup goes from the drive before it is chosen, or a folder of its name takes its place.
            File.Delete(sBackup);
            if (bFolderInItsPlace)
            {
                Directory.CreateDirectory(sBackup);
            }
            // The marker is saved after the list is shown and before the restore starts. It must
            // survive the failed restore.
            SaveCompanyName("Before the restore Ltd");
            TestPhone.Run("tap listView[0]");
            Assert.True(Phone.RunUntil(() => UserDialogs.ShownDialogs.Skip(iDialogsBefore).Any(d => d.Message == "Error restoring Database")));
            Assert.DoesNotContain(UserDialogs.ShownDialogs.Skip(iDialogsBefore), d => d.Title == "Restore Completed Successfully");
            Assert.Equal("Before the restore Ltd", App.SettingsDB.LoadSettings().sCompanyName);
            // A second save checks that the database still takes writes after the failed restore.
            SaveCompanyName("After the restore Ltd");
            Assert.Equal("After the restore Ltd", App.SettingsDB.LoadSettings().sCompanyName);
        }

        [Theory]
        [InlineData(BACKUPSERVICETYPE.GoogleDrive)]
        [InlineData(BACKUPSERVICETYPE.OneDrive)]
        public void BackupOfTheServiceIsListedAndRestored(BACKUPSERVICETYPE enumService)
        {
            // Uses the services without the pages: sign-in, backup, listing and restore are
            // awaited through Finish.
            StartApp();
            GoogleService googleService = new GoogleService();
            MicrosoftService microsoftService = new MicrosoftService();
            bool bGoogle = enumService == BACKUPSERVICETYPE.GoogleDrive;
            Assert.True(Finish(bGoogle ? googleService.SignIn() : microsoftService.SignIn()));
            SaveCompanyName("Backed up Ltd");

            Task<bool> taskBackup = bGoogle ? googleService.BackupCurrentDorviRenDB() : microsoftService.BackupCurrentDorviRenDB();
            // BackupCurrentDorviRenDB opens the name prompt and waits for it. WaitForNamePrompt
            // pumps the main thread until the prompt is open, and answering it lets the task go
            // on.
            WaitForNamePrompt().Answer("Monday");
            Assert.True(Finish(taskBackup));
            var listBackups = Finish(bGoogle ? googleService.GetBackupDorviRenDBFiles() : microsoftService.GetBackupDorviRenDBFiles());
            Assert.Equal(new[] { "Monday_db.bak" }, listBackups.Select(item => item.sFileName));
            Assert.Equal(enumService, listBackups[0].enumBackupServiceType);

            SaveCompanyName("Changed Ltd");
            // Restores by the file id the listing returned. The marker set after the backup must
            // be replaced by the backed-up one.
            Finish(bGoogle ? googleService.RestoreSelectedDorviRenDB(listBackups[0].sFileID) : microsoftService.RestoreSelectedDorviRenDB(listBackups[0].sFileID));
            Assert.Equal("Backed up Ltd", App.SettingsDB.LoadSettings().sCompanyName);
        }
    
        [Theory]
        [InlineData(BACKUPSERVICETYPE.Dropbox)]
        [InlineData(BACKUPSERVICETYPE.GoogleDrive)]
        [InlineData(BACKUPSERVICETYPE.OneDrive)]
        public void BackupsPastTheFirstPageOfTheListingAreListed(BACKUPSERVICETYPE enumService)
        {
            StartApp();
            bool bGoogle = enumService == BACKUPSERVICETYPE.GoogleDrive;
            bool bDropbox = enumService == BACKUPSERVICETYPE.Dropbox;
            // 201 backups: more than a page of the listing holds (the app asks Google for 100, OneDrive gives 200).
            string sFolder = Directory.CreateDirectory(Path.Combine(sCloudFolder, bDropbox ? "dropbox" : bGoogle ? "googledrive/OBDELIA View" : "onedrive/OBDELIA View")).FullName;
            // i runs from 0 through 200, so 201 empty files named Day 0 to Day 200 are written.
            for (int i = 0; i <= 200; i++)
            {
                File.WriteAllBytes(Path.Combine(sFolder, "Day " + i + "_db.bak"), new byte[0]);
            }
            GoogleService googleService = new GoogleService();
            DorviRen.Dropbox.DropBoxService dropBoxService = new DorviRen.Dropbox.DropBoxService();
            MicrosoftService microsoftService = new MicrosoftService();
            // With a page of 100, the Dropbox listing takes three pages (100, 100, 1). The finally
            // block puts back 2000, so later tests are not affected.
            global::Dropbox.Api.Files.FilesUserRoutes.iListFolderPageSize = 100;
            try
            {
                Assert.True(Finish(bDropbox ? dropBoxService.SignIn() : bGoogle ? googleService.SignIn() : microsoftService.SignIn()));
                Assert.Equal(201, Finish(bDropbox ? dropBoxService.GetBackupDorviRenDBFiles() : bGoogle ? googleService.GetBackupDorviRenDBFiles() : microsoftService.GetBackupDorviRenDBFiles()).Count);
            }
            finally
            {
                global::Dropbox.Api.Files.FilesUserRoutes.iListFolderPageSize = 2000;
            }
        }

        [Theory]
        [InlineData("Site 4", true)]
        [InlineData("Site/4", false)]
        [InlineData("", false)]
        public void BackupNameWithAnInvalidCharacterIsRefusedAndCancelLeavesTheDatabaseOpen(string sName, bool bTaken)
        {
            StartApp();
            DorviRen.Dropbox.DropBoxService dropBoxService = new DorviRen.Dropbox.DropBoxService();
            Assert.True(Finish(dropBoxService.SignIn()));
            Task<bool> taskBackup = dropBoxService.BackupCurrentDorviRenDB();
            PendingDialog prompt = WaitForNamePrompt();
            // Answer returns whether the prompt took the name. "Site 4" is taken. "Site/4" and the
            // empty name are refused, and the prompt stays open.
            Assert.Equal(bTaken, prompt.Answer(sName));
            if (!bTaken)
            {
                // After a refused name, only cancel ends the prompt, and the task then returns
                // false.
                Assert.True(prompt.Answer("cancel"));
            }
            Assert.Equal(bTaken, Finish(taskBackup));
            Assert.Equal(bTaken ? new[] { sName + "_db.bak" } : new string[0],
                Directory.CreateDirectory(Path.Combine(sCloudFolder, "dropbox")).GetFiles().Select(file => file.Name));
            // Saving after the backup or the cancel shows the database is still open and writable.
            SaveCompanyName("After the backup Ltd");
            Assert.Equal("After the backup Ltd", App.SettingsDB.LoadSettings().sCompanyName);
        }

        [Fact]
        public void GoogleSignInThatTheTokenAddressRefusesLeavesTheUserSignedOut()
        {
            StartApp();
            // Only the path part changes, from /token/ to /revoked/, so the request reaches the
            // same local endpoint and gets a 404.
            Environment.SetEnvironmentVariable(TokenEndpoint.sEnvironmentVariable, tokenEndpoint.sUrl.Replace("/token/", "/revoked/"));
            TestPhone.Run("tap gear.png");
            TestPhone.Run("tap backuprestore.png");
            TestPhone.Run("tap googledrive.png");
            TestPhone.Run("tap googledrive.png");
            Assert.True(Phone.RunUntil(() => UserDialogs.ShownDialogs.Skip(iDialogsBefore).Any(d => d.Kind == DialogKind.Alert)));
            Assert.StartsWith("Failed: Token request failed (404)", UserDialogs.ShownDialogs.Skip(iDialogsBefore).Last(d => d.Kind == DialogKind.Alert).Message);
            Assert.False(ScreenViewModel().bGoogleSignedIn);
            Assert.Contains("Label -: Sign in to Google", TestPhone.Run("show"));
            // No token may be kept in secure storage after the failed sign-in.
            Assert.Null(Finish(Xamarin.Essentials.SecureStorage.GetAsync(new GoogleService().sTokenStorageKey)));
        }

        [Fact]
        public void GoogleSignInWhoseTokenAnswerHoldsNoTokenLeavesTheUserSignedOut()
        {
            StartApp();
            // The token address answers OK with an empty body.
            string sEmptyUrl = tokenEndpoint.sUrl.Replace("/token/", "/empty/");
            using (System.Net.HttpListener listener = new System.Net.HttpListener())
            {
                listener.Prefixes.Add(sEmptyUrl);
                listener.Start();
                // Handles only the first request. Closing the response unwritten gives the default
                // 200 status with an empty body. The variable stays pointed here until Dispose
                // restores it.
                listener.GetContextAsync().ContinueWith(task => task.Result.Response.Close());
                Environment.SetEnvironmentVariable(TokenEndpoint.sEnvironmentVariable, sEmptyUrl);
                TestPhone.Run("tap gear.png");
                TestPhone.Run("tap backuprestore.png");
                TestPhone.Run("tap googledrive.png");
                TestPhone.Run("tap googledrive.png");
                Assert.True(Phone.RunUntil(() => UserDialogs.ShownDialogs.Skip(iDialogsBefore).Any(d => d.Kind == DialogKind.Alert)), "no error shown");
            }
            Assert.StartsWith("Failed: ", UserDialogs.ShownDialogs.Skip(iDialogsBefore).Last(d => d.Kind == DialogKind.Alert).Message);
            TestPhone.Run("answer ok");
            Assert.False(ScreenViewModel().bGoogleSignedIn);
            Assert.Contains("Label -: Sign in to Google", TestPhone.Run("show"));
        }

        [Fact]
        public void MicrosoftSignInIsKeptOnThePhoneForItsNextStart()
        {
            StartApp();
            OpenOneDrive();
            TestPhone.Run("tap onedrive.png");
            Assert.True(Phone.RunUntil(() => Instrument.Shows("Sign out from Microsoft")));

            // Sleep, Reset and Phone.CreateApp start a new process on the same phone storage, so
            // anything the sign-in saved there carries over.
            Phone.Sleep();
            Phone.Reset();
            Phone.CreateApp();
            // Exactly one dialog is open after the restart. It is answered No before going on.
            Assert.True(Phone.RunUntil(() => UserDialogs.OpenDialogs.Count == 1));
            TestPhone.Run("answer No");
            OpenOneDrive();
            Assert.True(Phone.RunUntil(() => Instrument.Shows("Sign out from Microsoft")));

            // Another phone has no one signed in.
            StartApp();
            OpenOneDrive();
            Assert.Contains("Label -: Sign in to Microsoft", TestPhone.Run("show"));

            // A token cache that can't be read fails the silent check with an error that asks for no sign-in page.
            Finish(Xamarin.Essentials.SecureStorage.SetAsync("msal.tokencache.YOUR_CLIENT_ID|", "root"));
            TestPhone.Run("back");
            TestPhone.Run("back");
            // TestPhone.Run returns what the phone wrote. The taps must not report an exception
            // from the app.
            Assert.DoesNotContain("the app threw", TestPhone.Run("tap backuprestore.png"));
            Assert.DoesNotContain("the app threw", TestPhone.Run("tap onedrive.png") + TestPhone.Run("tap onedrive.png"));
            // Waits for the silent check's loading dialog to close before reading the label.
            Assert.True(Phone.RunUntil(() => UserDialogs.OpenDialogs.All(d => d.Kind != DialogKind.Loading)));
            Assert.Contains("Label -: Sign in to Microsoft", TestPhone.Run("show"));
        }

        private static void OpenOneDrive()
        {
            // Waits for the landing page, since a new app may not show it at once.
            Assert.True(Phone.RunUntil(() => Screen.TopPage() is Pages.LandingPage));
            TestPhone.Run("tap gear.png");
            TestPhone.Run("tap backuprestore.png");
            TestPhone.Run("tap onedrive.png");
            // Pumps 500 ms so work queued when the page opens runs before the caller checks the
            // screen.
            Phone.Pump(500);
        }
    }
}
