/*
 * Backs up and restores the app's local database file through the Dropbox API. SignIn runs an
 * OAuth token flow in the system browser, checks the returned state, and keeps the result both in
 * sAccessToken and in secure storage under sTokenStorageKey; GetAndCheckAccessToken reloads it
 * later. Every file call builds a fresh client from sAccessToken, so a sign-in or token check must
 * come first. Backups are uploaded to the account root with a "_db.bak" suffix and found by a
 * recursive listing. A restore closes the database, overwrites its file and reconnects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Dropbox.Api;
using Dropbox.Api.Files;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DorviRen.BackupRestore;
using DorviRen.Models;
using DorviRen.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DorviRen.Dropbox
{
    public class DropBoxService
    {
        /// <summary>
        /// This is the value every client is built from. An empty string means there is no usable
        /// sign-in.
        /// </summary>
        public string sAccessToken { get; set; }

        // Token Storage Key
        public string sTokenStorageKey = "DropboxAccessToken";


        /// <summary>
        /// Set to a fresh random value by each interactive sign-in, then compared with the state
        /// the redirect returns.
        /// </summary>
        private string oauth2State;

        /// <summary>
        /// A null read from storage becomes "". A non-empty value is tested only by building a
        /// client and reading its Account property. Any exception, from that test or from the
        /// storage read, clears the token. The result is true only when a non-empty token remains.
        /// </summary>
        public async Task<bool> GetAndCheckAccessToken()
        {
            try
            {
                sAccessToken = await SecureStorage.GetAsync(sTokenStorageKey);
                if (sAccessToken == null)
                {
                    sAccessToken = "";
                }
                if (!string.IsNullOrEmpty(sAccessToken))
                {
                    try
                    {
                        using (var dbx = GetClient(sAccessToken))
                        {
                            var acc = dbx.Account;
                        }
                    }
                    catch (Exception e)
                    {
                        sAccessToken = "";
                    }
                }
            }
            catch (Exception e)
            {
                sAccessToken = "";
            }

            return !string.IsNullOrEmpty(sAccessToken);
        }

        /// <summary>
        /// Errors are swallowed. The failure paths in SignIn store "", which GetAndCheckAccessToken
        /// later reads as no token.
        /// </summary>
        public async Task SaveAccessToken(string asAccessToken)
        {
            try
            {
                await SecureStorage.SetAsync(sTokenStorageKey, asAccessToken);
            }

            catch (Exception e)
            {


            }

        }

        /// <summary>
        /// A stored token is reused without opening the browser. Every return path hides the
        /// loading indicator that was shown first.
        /// </summary>
        public async Task<bool> SignIn()
        {
            UserDialogs.Instance.ShowLoading();
            if (await GetAndCheckAccessToken())
            {
                UserDialogs.Instance.HideLoading();

                return true;
            }

            // Set before the browser opens, so it stays Dropbox even when the sign-in then fails.
            AuthenticationConfiguration.enumBackupServiceType = DorviRen.Resources.Enums.BACKUPSERVICETYPE.Dropbox;
            try
            {
                WebAuthenticatorResult authResult = null;
                // Generate a random state string to provide protection against attacks such as CSRF.
                oauth2State = Guid.NewGuid().ToString("N");

                // The Token response type returns the token directly in the redirect, so no code
                // exchange follows. The same RedirectUrl is passed here and to WebAuthenticator.
                Uri authorizeUri = DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Token,
                    AuthenticationConfiguration.Dropbox.ClientId,
                    AuthenticationConfiguration.RedirectUrl
                    ,
                    state: oauth2State
                );


                Uri redirectUri = new Uri(AuthenticationConfiguration.RedirectUrl);

                authResult = await WebAuthenticator.AuthenticateAsync(authorizeUri, redirectUri);

                // A missing result, a missing state or a state that differs (compared ordinally)
                // counts as a cancelled sign-in, and the stored value is overwritten with "".
                if (authResult == null
                    || !authResult.Properties.TryGetValue("state", out var returnedState)
                    || !string.Equals(returnedState, oauth2State, StringComparison.Ordinal))
                {
                    await SaveAccessToken("");
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync("Login cancelled - Invalid state.");

                    return false;
                }

                // The stored value is built as optional "Name:" and "Email:" lines, followed by
                // the access token, or the ID token when there is no access token.
                sAccessToken = string.Empty;

                if (authResult.Properties.TryGetValue("name", out var name) && !string.IsNullOrEmpty(name))
                    sAccessToken += $"Name: {name}{Environment.NewLine}";

                if (authResult.Properties.TryGetValue("email", out var email) && !string.IsNullOrEmpty(email))
                    sAccessToken += $"Email: {email}{Environment.NewLine}";

                sAccessToken += authResult?.AccessToken ?? authResult?.IdToken;

                await SaveAccessToken(sAccessToken);

                UserDialogs.Instance.HideLoading();

                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation from the web authenticator arrives here as
                // OperationCanceledException.
                await SaveAccessToken("");
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync("Login cancelled");

                return false;
            }
            catch (Exception ex)
            {
                await SaveAccessToken("");
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync("Failed: " + ex.Message);

                return false;
            }

        }

        /// <summary>
        /// Removes only the stored key and the in-memory token; the selected service type is left
        /// unchanged.
        /// </summary>
        public bool SignOut()
        {
            try
            {
                SecureStorage.Remove(sTokenStorageKey);
                sAccessToken = "";
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the whole account recursively from the root, including mounted folders and
        /// excluding deleted entries. Every page of entries is read, following the cursor while
        /// there are more. Returns null on any failure.
        /// </summary>
        public async Task<IList<Metadata>> ListFiles()
        {
            try
            {
                using (var client = GetClient(sAccessToken))
                {
                    var files =
                        await client.Files.ListFolderAsync(string.Empty, true, false, false, false, true);
                    // Copied to a list so the later pages can be appended to it.
                    var entries = files.Entries.ToList();
                    while (files.HasMore)
                    {
                        files = await client.Files.ListFolderContinueAsync(files.Cursor);
                        entries.AddRange(files.Entries);
                    }

                    return entries;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Downloads by Dropbox path, such as the PathDisplay from GetBackupDorviRenDBFiles.
        /// Returns null on failure, with no alert.
        /// </summary>
        public async Task<byte[]> ReadFile(string filePath)
        {
            try
            {
                using (var client = GetClient(sAccessToken))
                {
                    // filePath is a full Dropbox path. The whole body is read into memory as a
                    // byte array.
                    var x = await client.Files.DownloadAsync(filePath);
                    var content = await x?.GetContentAsByteArrayAsync();
                    return content;
                }
            }
            catch (Exception e)
            {
                return null;
            }

        }

        public async Task<FileMetadata> WriteFile(MemoryStream fileContent, string fileName)
        {
            try
            {
                // The file goes to the account root, for example "x_db.bak" becomes "/x_db.bak".
                // Overwrite mode replaces an existing file of the same name, autorename is off,
                // and the modified time is the local clock.
                var commit = new CommitInfo("/" + fileName, WriteMode.Overwrite.Instance, false, DateTime.Now);
                using (var client = GetClient(sAccessToken))
                {
                    // The stream is uploaded from its current position. BackupCurrentDorviRenDB
                    // passes a new stream, so that position is 0.
                    var result = await client.Files.UploadAsync(commit, fileContent);
                    return result;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// A new client is made on each call, and each caller disposes it with using.
        /// </summary>
        private DropboxClient GetClient(string asAccessToken)
        {
            return new DropboxClient(asAccessToken);
        }

        /// <summary>
        /// Keeps only file entries whose name ends in "_db.bak", matched case-sensitively. Because
        /// the listing is recursive, matches in any folder count. A failed listing gives an empty
        /// list.
        /// </summary>
        public async Task<List<ListDataModel>> GetBackupDorviRenDBFiles()
        {
            var DorviRenDBFiles = new List<ListDataModel>();

            var files = await ListFiles();

            if (files  != null)
            {
                foreach (var iFile in files.Where(i => i.IsFile))
                {

                    if (iFile.Name.EndsWith("_db.bak"))
                    {

                        var record = new ListDataModel();
                        record.enumBackupServiceType = DorviRen.Resources.Enums.BACKUPSERVICETYPE.Dropbox;
                        // The full display path is stored, and RestoreSelectedDorviRenDB later
                        // downloads by that path.
                        record.sFileName = iFile.PathDisplay;
                        DorviRenDBFiles.Add(record);
                    }
                }

            }
            return DorviRenDBFiles;
        }
        /// <summary>
        /// The argument must be a Dropbox path. The database is closed only after the download,
        /// then overwritten, reopened and reloaded. A failed download closes nothing and throws,
        /// and a failed write reopens the database and throws, so the caller shows the error.
        /// </summary>
        public async Task RestoreSelectedDorviRenDB(string fileName)
        {
            
            // The database path is read while the connection is still open.
            var mainDBPath =App.Database.GetDBFileNameAndPath();
                var result = await ReadFile(fileName);
                if (result == null)
                {
                    throw new IOException("Download failed: " + fileName);
                }
                // The connection is closed only after the download, so the file is not replaced
                // while it is in use.
                App.Database.database.Close();
                try
                {
                    System.IO.File.WriteAllBytes(mainDBPath, result);
                }
                finally
                {
                    // Runs whether or not the write succeeded, so the app is never left with a
                    // closed database.
                    App.Database.ReconnectDatabase();
                    App.InitialiseTableDBs();
                }
                // Settings are reloaded only after a successful write, because a write exception
                // skips this line.
                App.LoadSettingDataAndUpdate();
           

        }

        /// <summary>
        /// Closes the database before copying it. Both branches reconnect, and true means the user
        /// confirmed the name and the file was written.
        /// </summary>
        public async Task<bool> BackupCurrentDorviRenDB()
        {

            // The connection stays closed while the name prompt is open, until one of the two
            // branches below reconnects.
            App.Database.database.Close();
            var mainDBPath = App.Database.GetDBFileNameAndPath();
            // The whole file is read into memory, so the upload does not touch the file on disk
            // after the reconnect.
            MemoryStream memoryStream = new MemoryStream(System.IO.File.ReadAllBytes(mainDBPath));
            var date = DateTime.Now;
            // The default name is "DorviRen-" followed by month-day-year and 24-hour time,
            // separated by dashes. It contains none of invalidChars, so the prefilled text passes
            // validation.
            string sNewBackupfileName = "DorviRen-"+ date.ToString("MM-dd-yyy_HH-mm-ss");
            PromptConfig sPromptConfig = new PromptConfig();
            sPromptConfig.Title = sConfirmBackupFilename;
            sPromptConfig.Message = sCannotContain;
            sPromptConfig.Text = sNewBackupfileName;
            sPromptConfig.OkText = asOkText;

            // Runs on every edit. OK stays disabled while the text is empty or holds any character
            // in invalidChars, so "a:b" is rejected.
            sPromptConfig.OnTextChanged = args =>
            {
                args.IsValid = !string.IsNullOrEmpty(args.Value) && args.Value.IndexOfAny(invalidChars) < 0;
            };
            var results = await UserDialogs.Instance.PromptAsync(sPromptConfig);

            if (results.Ok)
            {

                sNewBackupfileName = results.Text;
                // The suffix GetBackupDorviRenDBFiles filters on, added after the prompt so the
                // user cannot drop it.
                sNewBackupfileName += "_db.bak";
                var result2 = await WriteFile(memoryStream, sNewBackupfileName);
                // Reconnects whether or not the upload succeeded. A null result from WriteFile
                // becomes false.
                App.Database.ReconnectDatabase();
                App.InitialiseTableDBs();
                return result2 != null;

            }
            else
            {
                App.Database.ReconnectDatabase();
                App.InitialiseTableDBs();
                return false;
            }
        }

        public string sConfirmBackupFilename = "Confirm Backup filename?";
        /// <summary>
        /// Lists the same characters as invalidChars, for display in the prompt.
        /// </summary>
        public string sCannotContain = "cannot contain" + " * $ \\ / ? > < : \" |";
        public string asOkText = "Confirm";
        public char[] invalidChars = new[] { '*', '$', '\\', '/', '?', '>', '<', ':', '"', '|' };
    }
}
