/*
 * Backs up and restores the local database file through Google Drive. SignIn runs the
 * authorization code flow in the system browser, exchanges the code for a token, stores the token
 * as JSON and builds the shared DriveService that the file methods use. GetAndCheckAccessToken
 * rebuilds that service from storage. Each listing or upload first resolves the backup folder by
 * name, creating it if absent. Restore takes a Drive file ID from GetBackupDorviRenDBFiles, and
 * backup closes the database, uploads a copy and reconnects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Download;
using Google.Apis.Drive.v3;
using Google.Apis.Drive.v3.Data;
using Google.Apis.Services;
using Google.Apis.Upload;
using Newtonsoft.Json;
using DorviRen.BackupRestore;
using DorviRen.Models;
using DorviRen.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using File = Google.Apis.Drive.v3.Data.File;

namespace DorviRen.Google
{
    /// <summary>
    /// Google Drive backend. It keeps the OAuth token in secure storage and builds one Drive client
    /// from it. Backups are files ending in "_db.bak" inside a single Drive folder named "OBDELIA
    /// View".
    /// </summary>
    public class GoogleService
    {
        /// <summary>
        /// Prompt texts and characters for BackupCurrentDorviRenDB. sCannotContain shows the same
        /// characters that invalidChars rejects.
        /// </summary>
        public string sConfirmBackupFilename = "Confirm Backup filename?";
        public string sCannotContain = "cannot contain" + " * $ \\ / ? > < : \" |";
        public string asOkText = "Confirm";
        public char[] invalidChars = new[] { '*', '$', '\\', '/', '?', '>', '<', ':', '"', '|' };
      /// <summary>
      /// Null until InitializeDriveService builds it, and null again after SignOut or
      /// SaveAccessToken(null). The file methods need a successful sign-in or token check first.
      /// </summary>
      private DriveService Service { get; set; }

      // Token Storage Key
      public string sTokenStorageKey = "GoogleToken";

      /// <summary>
      /// Filled either from storage or from the token exchange. InitializeDriveService copies its
      /// fields into the credential.
      /// </summary>
      public OAuthModel googleToken = new OAuthModel();

      /// <summary>
      /// A new random value for each interactive sign-in, checked against the state the redirect
      /// returns.
      /// </summary>
      private string oauth2State;

      /// <summary>
      /// Returns at once if Service already exists, so a changed googleToken only takes effect
      /// after Service has been cleared. The code flow carries the platform's client ID, and the
      /// credential wrapping the token is attached to every Drive request.
      /// </summary>
      void InitializeDriveService()
      {
         if (Service != null)
            return;
         GoogleAuthorizationCodeFlow.Initializer initializer = new GoogleAuthorizationCodeFlow.Initializer
         {
            ClientSecrets = new ClientSecrets
            {
               ClientId = Device.RuntimePlatform == "iOS"
                  ? AuthenticationConfiguration.Google.ClientIdiOS
                  : AuthenticationConfiguration.Google.ClientIdAndroid,
               ClientSecret = AuthenticationConfiguration.Google.ClientSecret
            }
         };
         GoogleAuthorizationCodeFlow flow = new GoogleAuthorizationCodeFlow(initializer);

         TokenResponse responseToken = new TokenResponse();
         // Failures while copying the token fields are logged and rethrown; GetAndCheckAccessToken
         // and SignIn catch them.
         try
         {
            responseToken = new TokenResponse
            {
               AccessToken = googleToken.AccessToken,
               ExpiresInSeconds = Convert.ToInt64(googleToken.ExpiresIn),
               RefreshToken = googleToken.RefreshToken,
               Scope = googleToken.Scope,
               TokenType = googleToken.TokenType
            };
         }
         catch (Exception e)
         {
            Console.WriteLine(e);
            throw;
         }


         UserCredential credential = new UserCredential(flow, "", responseToken);


         Service = new DriveService(new BaseClientService.Initializer
         {
            HttpClientInitializer = credential,
            ApplicationName = AuthenticationConfiguration.ApplicationName,
         });
      }
      public async Task<bool> GetAndCheckAccessToken()
      {
          try
          {
              // Any failure while reading, parsing, building the service or making the About
              // request ends in SignOut, which nulls googleToken, so the method returns false.
              googleToken = JsonConvert.DeserializeObject<OAuthModel>(await SecureStorage.GetAsync(sTokenStorageKey));
              if (googleToken != null)
              {
                  InitializeDriveService();
                  if (this.Service == null)
                     this.SignOut();

                  try
                  {
                     // This is a live request to Drive, so it only succeeds when the token is
                     // accepted.
                     var request = Service.About.Get();
                     request.Fields = "user ";
                     var user = request.Execute();


                  }
                  catch (Exception e)
                  {
                      this.SignOut();
                  }
              }
          }
          catch (Exception e)
          {
              this.SignOut();
          }
         return googleToken != null;
      }
      /// <summary>
      /// A null argument means forget the sign-in: the key is removed and both the token and
      /// Service are cleared. Otherwise the token is stored as JSON. Errors are swallowed.
      /// </summary>
      public async Task SaveAccessToken(OAuthModel aAccessToken)
      {
          try
          {
              if (aAccessToken == null)
              {
                  SecureStorage.Remove(sTokenStorageKey);                  
                  googleToken = null;
                  Service = null;
              }
              else
                  await SecureStorage.SetAsync(sTokenStorageKey, JsonConvert.SerializeObject(aAccessToken));

          }

          catch (Exception e)
          {


          }
      }
      /// <summary>
      /// A stored, working token is reused without opening the browser. Every return path hides the
      /// loading indicator.
      /// </summary>
      public async Task<bool> SignIn()
      {
         UserDialogs.Instance.ShowLoading();
         if (await GetAndCheckAccessToken())
         {
            UserDialogs.Instance.HideLoading();
            return true;
         }

         AuthenticationConfiguration.enumBackupServiceType = DorviRen.Resources.Enums.BACKUPSERVICETYPE.GoogleDrive;

         try
         {
             string[] scopeList = { AuthenticationConfiguration.Google.Scope };
             // The "N" format gives 32 hex digits with no hyphens.
             oauth2State = Guid.NewGuid().ToString("N");
             
             // Asks for an authorization code. The client ID and redirect are chosen by platform,
             // with iOS using RedirectUrliOS.
             Uri authorizeUri = OAuth2Helper.GetAuthorizeUri(AuthenticationConfiguration.Google.AuthorizeUrl,
                 OAuth2Helper.OAuth2ResponseType.Code,
                 Device.RuntimePlatform == "iOS"
                     ? AuthenticationConfiguration.Google.ClientIdiOS
                     : AuthenticationConfiguration.Google.ClientIdAndroid,
                 Device.RuntimePlatform == "iOS"
                     ? AuthenticationConfiguration.RedirectUrliOS
                     : AuthenticationConfiguration.RedirectUrl,
                 scopeList
                 , oauth2State);
             // This must be the same redirect sent in the authorize request, or the browser result
             // is not returned.
             Uri redirectUri =new Uri( Device.RuntimePlatform == "iOS"
                 ? AuthenticationConfiguration.RedirectUrliOS
                 : AuthenticationConfiguration.RedirectUrl) ;
             var authResponse = await WebAuthenticator.AuthenticateAsync(authorizeUri, redirectUri);

             // Continues only when the returned state matches ordinally and a non-empty code came
             // back. The variable named accessToken holds that code.
             if (authResponse.Properties.TryGetValue("state", out var returnedState)
                 && string.Equals(returnedState, oauth2State, StringComparison.Ordinal)
                 && authResponse.Properties.TryGetValue("code", out var accessToken) && !string.IsNullOrEmpty(accessToken))
             {
                 // The exchange repeats the redirect, client ID and scopes of the authorize
                 // request for the same platform.
                 var result =
                     await OAuth2Helper.GetAccessTokenFromCode(accessToken,
                         AuthenticationConfiguration.Google.AcessTokenUrl,
                         Device.RuntimePlatform == "iOS"
                             ? AuthenticationConfiguration.RedirectUrliOS
                             : AuthenticationConfiguration.RedirectUrl,
                         Device.RuntimePlatform == "iOS"
                             ? AuthenticationConfiguration.Google.ClientIdiOS
                             : AuthenticationConfiguration.Google.ClientIdAndroid,
                         AuthenticationConfiguration.Google.ClientSecret,
                         scopeList);
                  googleToken = result;
                  // An answer without an access token fails the sign-in like a refused exchange.
                  if (!string.IsNullOrEmpty(googleToken?.AccessToken))
                  {
                     InitializeDriveService();
                  }
                  else
                  {
                     throw new InvalidOperationException("Token request gave no access token");
                  }
             }
             else
             {
                 // The user canceled or we failed to get it.
                 await SaveAccessToken(null);
                 UserDialogs.Instance.HideLoading();
                 await UserDialogs.Instance.AlertAsync("Login cancelled - Invalid code.");
                 return false;
             }
             // The token is stored only after the Drive service has been built from it.
             await SaveAccessToken(googleToken);

             UserDialogs.Instance.HideLoading();
             return true;
         }
         catch (OperationCanceledException)
         {
             // Cancellation from the web authenticator arrives here as OperationCanceledException.
             await SaveAccessToken(null);
             UserDialogs.Instance.HideLoading();
             await UserDialogs.Instance.AlertAsync("Login cancelled");
             return false;
         }
         catch (Exception ex)
         {
             // This also catches the InvalidOperationException thrown when the exchange returns no
             // access token.
             await SaveAccessToken(null);
             UserDialogs.Instance.HideLoading();
             await UserDialogs.Instance.AlertAsync("Failed: " + ex.Message);
             return false;
         }
      }

      /// <summary>
      /// Clears storage, the token and Service, so the next file call needs a new sign-in. The
      /// selected service type is left unchanged.
      /// </summary>
      public bool SignOut()
      {
         try
         {
             SecureStorage.Remove(sTokenStorageKey);

             googleToken = null;
             this.Service = null;
             return true;
         }
         catch (Exception e)
         {
            return false;
         }
      }
      /// <summary>
      /// First looks for a folder with the exact name that is not in the trash, and returns the
      /// first match's ID. A folder is created only when none is found. There is no catch, so
      /// errors go to the caller. ListFiles and WriteFile both call this on every use.
      /// </summary>
      public string CreateDorviRenFolder()
      {
          var queryFolder = Service.Files.List();
          queryFolder.PageSize = 100;
          queryFolder.Q = "mimeType='application/vnd.google-apps.folder' and trashed = false and name ='OBDELIA View'";
          queryFolder.Fields = "files(id, name)";
          var existingFolder = queryFolder.Execute().Files;

          if (existingFolder.Count > 0)
          {
              return existingFolder[0].Id;
          }

          var folderMetaData = new File
          {
              Name = "OBDELIA View",
              MimeType = "application/vnd.google-apps.folder"
          };

          var request = Service.Files.Create(folderMetaData);
          request.Fields = "id";
          var folder = request.Execute();

          return folder.Id;
      }

      /// <summary>
      /// Lists the direct children of the backup folder, reading every page of up to 100 with the
      /// token each page gives. Returns null, not an empty list, when the folder is empty or any
      /// call fails.
      /// </summary>
      public async Task<IList<File>> ListFiles()
      {
         List<File> files = new List<File>();
         try
         {
             var listRequest = Service.Files.List();
             listRequest.PageSize = 100;
             listRequest.Q = "'" + CreateDorviRenFolder() + "' in parents";
             // nextPageToken has to be named in Fields for the response to carry it; without it,
             // paging would stop after the first page.
             listRequest.Fields = "nextPageToken, files(id, name)";
             FileList results = await listRequest.ExecuteAsync().ConfigureAwait(false);
             if ((results.Files == null) || results.Files?.Count <= 0)
                 return null;
             files = results.Files.ToList();
             // Each later page reuses the same request with the next token, and the loop stops
             // when no token is returned.
             while (results.NextPageToken != null)
             {
                 listRequest.PageToken = results.NextPageToken;
                 results = await listRequest.ExecuteAsync().ConfigureAwait(false);
                 files.AddRange(results.Files);
             }
         }
         catch (Exception e)
         {
            return null;
         }

         return files;
      }

      /// <summary>
      /// fileId must be a Drive ID. Any failure, including a download that does not complete, shows
      /// an alert and returns null, which RestoreSelectedDorviRenDB turns into an IOException.
      /// </summary>
      public async Task<byte[]> ReadFile(string fileId)
      {
          try
          {
              var data = new FileData();
              data.Name = (await Service.Files.Get(fileId).ExecuteAsync()).Name;

              MemoryStream ms = new MemoryStream();
              if ((await Service.Files.Get(fileId).DownloadAsync(ms)).Status != DownloadStatus.Completed)
              {
                  throw new IOException("Download failed: " + fileId);
              }
              // ToArray returns the whole buffer whatever the stream's position.
              return ms.ToArray();
              
          }
          catch (Exception e)
          {
              await UserDialogs.Instance.AlertAsync("Read File Google Drive", "Error");
              return null;
          }

      }

      /// <summary>
      /// Each call creates a new file in the backup folder with the SQLite MIME type; Create never
      /// replaces an existing file of the same name.
      /// </summary>
      public async Task<File> WriteFile(MemoryStream fileContent, string fileName)
      {
          try

          {
              var mainDBFileMetadata = new File
              {
                  Parents = new List<string> { CreateDorviRenFolder() },
                  MimeType = "application/x-sqlite3",
                  Name = fileName
              };

              try
              {
                  var request = Service.Files.Create(
                      mainDBFileMetadata,
                      fileContent,
                      mainDBFileMetadata.MimeType);
                  await request.UploadAsync();
                  // BackupCurrentDorviRenDB treats a null result as a failed backup.
                  return request.ResponseBody;
              }

              catch (Exception e)
              {
                  // Upload errors are only logged, with no alert. The outer catch shows an alert
                  // for failures such as the folder lookup.
                  Console.WriteLine("An error occurred: " + e.Message);
                  return null;
              }
          }
          catch (Exception e)
          {
              await UserDialogs.Instance.AlertAsync("Write File Google Drive", "Error");
              return null;
          }
      }
        /// <summary>
        /// Keeps only names ending in "_db.bak", the suffix BackupCurrentDorviRenDB appends; the
        /// match is case-sensitive. Returns an empty list, never null.
        /// </summary>
        public async Task<List<ListDataModel>> GetBackupDorviRenDBFiles()
        {
            var DorviRenDBFiles = new List<ListDataModel>();
 
            // A null from ListFiles, which happens for an empty folder or a failure, leaves the
            // list empty.
            var files = await ListFiles();

            if (files  != null)
            {
                foreach (var iFile in files )
                {

                    if (iFile.Name.EndsWith("_db.bak"))
                    {

                        var record = new ListDataModel();
                        record.enumBackupServiceType = DorviRen.Resources.Enums.BACKUPSERVICETYPE.GoogleDrive;
                        // The name is for display only.
                        record.sFileName = iFile.Name;
                        // RestoreSelectedDorviRenDB passes this ID to ReadFile.
                        record.sFileID = iFile.Id;
                        DorviRenDBFiles.Add(record);
                    }
                }

            }
            return DorviRenDBFiles;
        }
      /// <summary>
      /// The argument is passed to ReadFile, so it must be a Drive file ID (sFileID). The download
      /// finishes before the connection closes, so the local file is only overwritten once the
      /// bytes are in hand; a failed download closes nothing and throws, and a failed write
      /// reopens the database and throws, so the caller shows the error.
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
            // The connection is closed only once the downloaded bytes are in hand.
            App.Database.database.Close();

            try
            {
                System.IO.File.WriteAllBytes(mainDBPath, result);
            }
            catch (Exception e)
            {
                // The database is opened again before the error goes on to the caller, which
                // shows it instead of the completed text.
                App.Database.ReconnectDatabase();
                App.InitialiseTableDBs();
                await UserDialogs.Instance.AlertAsync("Error restoring Database from ", "Error");
                throw;
                }

                // On the success path the database is reconnected, the tables are set up again and
                // the settings are reloaded.
                App.Database.ReconnectDatabase();
                App.InitialiseTableDBs();
                App.LoadSettingDataAndUpdate();
            


        }

        /// <summary>
        /// Closes the database before copying so the file on disk is not being changed during the
        /// read. Both branches reconnect. True means the user confirmed the name and the upload
        /// succeeded.
        /// </summary>
        public async Task<bool> BackupCurrentDorviRenDB()
        {

            // The connection stays closed while the name prompt is open, until one of the two
            // branches below reconnects.
            App.Database.database.Close();
            var mainDBPath = App.Database.GetDBFileNameAndPath();
            // The whole file is read into memory, so the upload does not depend on the file after
            // the reconnect.
            MemoryStream memoryStream = new MemoryStream(System.IO.File.ReadAllBytes(mainDBPath));
            var date = DateTime.Now;
            // The default name is "DorviRen-" followed by month-day-year and 24-hour time,
            // separated by dashes. It contains none of invalidChars, so the prefilled text is
            // valid.
            string sNewBackupfileName = "DorviRen-"+ date.ToString("MM-dd-yyy_HH-mm-ss");
            PromptConfig sPromptConfig = new PromptConfig();
            sPromptConfig.Title = sConfirmBackupFilename;
            sPromptConfig.Message = sCannotContain;
            sPromptConfig.Text = sNewBackupfileName;
            sPromptConfig.OkText = asOkText;

            // Runs on every edit. OK stays disabled while the text is empty or holds any of
            // invalidChars, so "a|b" is rejected.
            sPromptConfig.OnTextChanged = args =>
            {
                args.IsValid = !string.IsNullOrEmpty(args.Value) && args.Value.IndexOfAny(invalidChars) < 0;
            };
            var results = await UserDialogs.Instance.PromptAsync(sPromptConfig);

            if (results.Ok)
            {

                sNewBackupfileName = results.Text;
                // The suffix is added after the prompt so the user cannot remove it.
                // GetBackupDorviRenDBFiles relies on it to find backups.
                sNewBackupfileName += "_db.bak";
                var result2 = await WriteFile(memoryStream, sNewBackupfileName);
                // Reconnects whether or not the upload succeeded.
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
       
      /// <summary>
      /// A holder for a name and content. ReadFile sets only Name.
      /// </summary>
      public class FileData
      {
         public string Name { get; set; }
         public string Content { get; set; }
      }
   }
}
