/*
 * Signs a user in with MSAL and moves the app's local database file to and from a OneDrive folder
 * through Microsoft Graph. The constructor builds the shared static client application; SignIn
 * tries a silent token, falls back to interactive login, then builds the static graphClient that
 * every folder and file call uses, so SignIn must succeed first. Backup closes the database,
 * prompts for a name, uploads the file with a "_db.bak" suffix and reopens the database; listing
 * keeps only names with that suffix; restore downloads by drive item ID, overwrites the local
 * file, reopens the database and reloads settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Net.Http.Headers;

using Xamarin.Forms;
using Acr.UserDialogs;
using Microsoft.Identity.Client;
using Microsoft.Graph;

using DorviRen.BackupRestore;
using DorviRen.Models;
using DorviRen.Resources;
using DorviRen.Resources.Enums;

namespace DorviRen.Microsoft
{
    /// <summary>
    /// Signs in through MSAL, builds a Graph client, and keeps backups in a folder named "OBDELIA
    /// View" in the drive root.
    /// </summary>
    public class MicrosoftService
    {
        /// <summary>
        /// Prompt texts for BackupCurrentDorviRenDB; the message lists the same characters that
        /// invalidChars rejects in the name prompt.
        /// </summary>
        public string sConfirmBackupFilename = "Confirm Backup filename?";
        public string sCannotContain = "cannot contain * $ \\ / ? > < : \" |";
        public string asOkText = "Confirm";
        public char[] invalidChars = new char[] { '*', '$', '\\', '/', '?', '>', '<', ':', '"', '|' };

        /// <summary>
        /// Copied from App when the type is initialized; the Android parent is attached only to the
        /// interactive sign-in.
        /// </summary>
        public static object AndroidMSALAuthUIParent = App.AndroidMSALAuthUIParent;
        public static string iOSKeychainSecurityGroup = App.iOSKeychainSecurityGroup;

        private readonly string[] Scopes = { "Files.ReadWrite" };
        /// <summary>
        /// Static and rebuilt by each constructor call, so all instances share whichever client
        /// application was built last.
        /// </summary>
        public static IPublicClientApplication PCA;
        /// <summary>
        /// Stays null until a sign-in reaches InitializegraphClientAsync with a cached account.
        /// </summary>
        public static GraphServiceClient graphClient = null;


        public MicrosoftService()
        {
            var builder = PublicClientApplicationBuilder.Create("YOUR_CLIENT_ID")
                .WithRedirectUri("msauth://com.example.viewer");

            if (!String.IsNullOrEmpty(iOSKeychainSecurityGroup))
            {
                builder = builder.WithIosKeychainSecurityGroup(iOSKeychainSecurityGroup);
            }

            PCA = builder.Build();
        }

        /// <summary>
        /// Returns true when a token can be acquired silently for the first cached account. If MSAL
        /// reports that user interaction is needed, all cached accounts are removed and false is
        /// returned; any other exception escapes to the caller, which in SignIn ends the sign-in
        /// with false.
        /// </summary>
        public async Task<bool> GetAndCheckAccessToken()
        {
            try
            {
                var accounts = await PCA.GetAccountsAsync();
                await PCA.AcquireTokenSilent(Scopes, accounts.FirstOrDefault()).ExecuteAsync();
                return true;
            }
            catch (MsalUiRequiredException)
            {
                await SignOut();
                return false;
            }
        }

        public async Task<bool> SignIn()
        {
            UserDialogs.Instance.ShowLoading();
            // Set the Authentication to OneDrive dynamically
            AuthenticationConfiguration.enumBackupServiceType = BACKUPSERVICETYPE.OneDrive;

            bool bHasToken;
            try
            {
                bHasToken = await GetAndCheckAccessToken();
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                return false;
            }

            // The user is asked to sign in interactively only when no silent token was available.
            if (!bHasToken)
            {
                try
                {
                    var builder = PCA.AcquireTokenInteractive(Scopes);

                    if (AndroidMSALAuthUIParent != null)
                    {
                        builder = builder.WithParentActivityOrWindow(AndroidMSALAuthUIParent);
                    }

                    await builder.ExecuteAsync();
                }
                catch (Exception ex)
                {
                    // Cancelling and any other interactive failure end up here with the same
                    // alert.
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync("Login cancelled - Invalid code.");
                    return false;
                }
            }

            // The sign-in result is whether a Graph client could be built from a cached account,
            // not merely whether a token was obtained.
            bool bReturnResult = await InitializegraphClientAsync();
            UserDialogs.Instance.HideLoading();
            return bReturnResult;
        }

        /// <summary>
        /// Builds the shared Graph client around the account list read here. The authentication
        /// delegate runs on every Graph request and acquires a token silently for the first of
        /// those accounts, so tokens come from the MSAL cache rather than being stored. With no
        /// cached account the client is left unchanged and false is returned.
        /// </summary>
        private async Task<bool> InitializegraphClientAsync()
        {
            var accounts = await PCA.GetAccountsAsync();
            var currentAccounts = accounts;
            

            try
            {   
                if (currentAccounts.Count() > 0)
                {
                    graphClient = new GraphServiceClient(
                        new DelegateAuthenticationProvider(async (requestMessage) =>
                        {
                            var result = await PCA.AcquireTokenSilent(Scopes, currentAccounts.FirstOrDefault()).ExecuteAsync();
                            requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", result.AccessToken);
                        }));
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the first account and re-reads the list until it is empty, so every cached
        /// account is signed out; any failure returns false, possibly with some accounts left.
        /// </summary>
        public async Task<bool> SignOut()
        {
            try
            {
                var accounts = await PCA.GetAccountsAsync();

                while (accounts.Any())
                {
                    await PCA.RemoveAsync(accounts.First());
                    accounts = await PCA.GetAccountsAsync();
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Returns the backup folder in the drive root, creating it when needed. A lookup of a path
        /// that does not exist throws, so the catch branch creates the folder; any other lookup
        /// error also leads there. An error from that creation call is not caught here and reaches
        /// ListFiles or WriteFile, whose own catch turns it into null.
        /// </summary>
        public async Task<DriveItem> CreateDorviRenFolder()
        {
            var dorviRenFolder = (DriveItem)null;
            var folder = new DriveItem
            {
                Name = "OBDELIA View",
                Folder = new Folder()
            };

            try
            {
                dorviRenFolder = await graphClient.Me.Drive.Root.ItemWithPath(folder.Name).Request().GetAsync();

                if (dorviRenFolder == null)
                {
                    dorviRenFolder = await graphClient.Me.Drive.Root.Children.Request().AddAsync(folder);
                }

                if (dorviRenFolder != null)
                {
                    return dorviRenFolder;
                }

                return null;
            }
            catch (Exception ex)
            {

                if (dorviRenFolder == null)
                {
                    dorviRenFolder = await graphClient.Me.Drive.Root.Children.Request().AddAsync(folder);
                }

                if (dorviRenFolder != null)
                {
                    return dorviRenFolder;
                }

                return null;
            }
        }

        /// <summary>
        /// Collects every child of the backup folder, following NextPageRequest until no further
        /// page remains. Returns null on any failure, including when the folder can't be obtained.
        /// </summary>
        public async Task<IList<DriveItem>> ListFiles()
        {
            var filesReturned = new List<DriveItem>();

            try
            {
                var dorviRenFolder = await CreateDorviRenFolder();
                var children = await graphClient.Me.Drive.Items[dorviRenFolder.Id].Children.Request().GetAsync();

                if (children == null)
                {
                    return null;
                }

                filesReturned = children.ToList();
                while (children.NextPageRequest != null)
                {
                    children = await children.NextPageRequest.GetAsync();
                    filesReturned.AddRange(children);
                }
            }
            catch (Exception ex)
            {
                return null;
            }

            return filesReturned;
        }

        /// <summary>
        /// Downloads an item's content by its drive item ID into memory; on failure it shows an
        /// alert and returns null instead of throwing.
        /// </summary>
        public async Task<byte[]> ReadFile(string fileId)
        {
            try
            {
                // Get the file
                var file = await graphClient.Me.Drive.Items[fileId].Content.Request().GetAsync();
                // Read all bytes into a "buffer"
                var memStream = new MemoryStream();
                file.CopyTo(memStream);
                return memStream.ToArray();
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync("Read File OneDrive", "Error");
                return null;
            }
        }

        /// <summary>
        /// Uploads the stream to fileName inside the backup folder, addressed by path, and returns
        /// the resulting item, or null after an alert on failure.
        /// </summary>
        public async Task<DriveItem> WriteFile(Stream stream, string fileName)
        {
            try
            {
                var dorviRenFolder = await CreateDorviRenFolder();
                return await graphClient.Me.Drive.Items[dorviRenFolder.Id].ItemWithPath(fileName).Content.Request().PutAsync<DriveItem>(stream);
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync("Write File OneDrive", "Error");
                return null;
            }
        }
        // Get the list of DorviRen Backups from OneDrive
        public async Task<List<ListDataModel>> GetBackupDorviRenDBFiles()
        {
            // Never null: when listing fails or nothing matches, the list is simply empty.
            List<ListDataModel> DorviRenDBFiles = new List<ListDataModel>();
            IList<DriveItem> filesonMicrosoft = await ListFiles();

            if (filesonMicrosoft != null)
            {
                foreach (DriveItem fileItem in filesonMicrosoft)
                {
                    // Only names with this suffix are listed; BackupCurrentDorviRenDB appends it
                    // to every backup it writes.
                    if (fileItem.Name.EndsWith("_db.bak"))
                    {
                        ListDataModel listDataModel = new ListDataModel();
                        listDataModel.enumBackupServiceType = DorviRen.Resources.Enums.BACKUPSERVICETYPE.OneDrive;
                        listDataModel.sFileName = fileItem.Name;
                        listDataModel.sFileID = fileItem.Id;
                        DorviRenDBFiles.Add(listDataModel);
                    }
                }
            }
            return DorviRenDBFiles;
        }
        /// <summary>
        /// Returns the name of the last item in listing order that ends in "DorviRen_db.bak", or an
        /// empty string if none matches or listing fails. This suffix is narrower than the
        /// "_db.bak" given to backups: "MyDorviRen_db.bak" matches, "DorviRen-abc_db.bak" does not.
        /// </summary>
        public async Task<string> GetBackupDorviRenDBFilePath()
        {
            string DorviRenDBFile = "";
            IList<DriveItem> filesonMicrosoft = await ListFiles();

            if (filesonMicrosoft == null)
            {
                return DorviRenDBFile;
            }

            foreach (DriveItem fileItem in filesonMicrosoft)
            {
                if (fileItem.Name.EndsWith("DorviRen_db.bak"))
                {
                    DorviRenDBFile = fileItem.Name;
                }
            }
            return DorviRenDBFile;
        }

        // Restore old DorviRen DB
        public async Task RestoreSelectedDorviRenDB(string fileName)
        {
            string mainDBPath = App.Database.GetDBFileNameAndPath();

            // fileId refers to OneDrive file identifier of the file or document in OneDrive services.
            byte[] mainDBArray = await ReadFile(fileName);

            // A failed download throws before the database is closed, so the local file stays
            // untouched and the caller shows the error.
            if (mainDBArray == null)
            {
                throw new IOException("Download failed: " + fileName);
            }

            App.Database.database.Close();

            // Write to Main DB; the database is reopened whether the write succeeds or fails, and
            // a failed write's error goes on to the caller.
            try
            {
                System.IO.File.WriteAllBytes(mainDBPath, mainDBArray);
            }
            finally
            {
                App.Database.ReconnectDatabase();

                // Reset the BLE Database Tables
                App.InitialiseTableDBs();
            }

            // Copy the Settings Data from DB to AppVariables          
            App.LoadSettingDataAndUpdate();
        }

        // Save the current DorviRen Files to OneDrive
        public async Task<bool> BackupCurrentDorviRenDB()
        {
            // The database is closed before its file is opened for reading, and stays closed while
            // the name prompt is shown; both branches below reopen it.
            App.Database.database.Close();
            string currentDbPath = App.Database.GetDBFileNameAndPath();

            FileStream fileStream = new FileStream(currentDbPath, FileMode.Open);

            string dateTimeString = DateTime.Now.ToString("MM-dd-yyy_HH-mm-ss"); // underscore instead of ':' >> Apple won't allow the colon

            string sFilename = "DorviRen-" + dateTimeString;

            // The OK button is enabled only for non-empty names free of invalidChars; "My/Backup"
            // is rejected for its slash, while the suggested timestamp name passes.
            PromptResult result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Title = sConfirmBackupFilename,
                Message = sCannotContain,
                Text = sFilename,
                OkText = asOkText,
                OnTextChanged = args => args.IsValid = !string.IsNullOrEmpty(args.Value) && (args.Value.IndexOfAny(invalidChars) < 0)
            });

            if (result.Ok)
            {
                sFilename = result.Text;
                // The suffix is added after the prompt, so the listing filter in
                // GetBackupDorviRenDBFiles finds the file whatever name was typed; "Home" becomes
                // "Home_db.bak".
                sFilename += "_db.bak";
                // Save the Locatl onDeviceDB to your OneDrive
                DriveItem driveItem = await WriteFile(fileStream, sFilename);
                // The stream is disposed and the database reopened whether or not the upload
                // succeeded, because WriteFile reports failure by returning null rather than
                // throwing.
                fileStream.Dispose();
                App.Database.ReconnectDatabase();
                // Reset the BLE Database Tables
                App.InitialiseTableDBs();
                return driveItem != null;
            }

            // Cancelling the prompt uploads nothing, but still releases the file and reopens the
            // database before returning false.
            fileStream.Dispose();
            App.Database.ReconnectDatabase();
            // Reset the BLE Database Tables
            App.InitialiseTableDBs();
            // End If Confirm Save
            return false;
        }


        public class FileData
        {
            public string Name { get; set; }
            public string Content { get; set; }
        }


    }
}
