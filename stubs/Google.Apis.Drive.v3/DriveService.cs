// Stand-in for the Google.Apis.Drive.v3 package (not served here): only the members DorviRen calls, over a folder of this machine.
using System.Collections.Generic;
using System.Net;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;

namespace Google.Apis.Drive.v3
{
    /// <summary>
    /// The Drive client. It is a BaseClientService made from the usual Initializer (the
    /// credential and the application name), and does its requests on the drive's folder of
    /// this machine (see DriveFolder). Every request needs the credential's access token.
    /// </summary>
    public class DriveService : BaseClientService
    {
        #region Fields
        private readonly DriveFolder driveFolder = new DriveFolder();
        #endregion

        #region Constructor
        public DriveService(Initializer initializer) : base(initializer)
        {
            Files = new FilesResource(this);
            About = new AboutResource(this);
        }
        #endregion

        #region Service
        public override string Name => "drive";

        public override string BaseUri => "https://www.googleapis.com/drive/v3/";

        public override string BasePath => "drive/v3/";

        public override IList<string> Features => new string[0];
        #endregion

        #region Resources
        /// <summary>
        /// The drive's files and folders.
        /// </summary>
        public virtual FilesResource Files { get; }

        /// <summary>
        /// The signed-in user and their drive.
        /// </summary>
        public virtual AboutResource About { get; }
        #endregion

        #region Requests
        /// <summary>
        /// The drive's folder, for a request that may go ahead: a user credential must hold an
        /// access token, else the request is refused as unauthorized.
        /// </summary>
        internal DriveFolder Authorize()
        {
            if (HttpClientInitializer == null
                || (HttpClientInitializer is UserCredential credential && string.IsNullOrEmpty(credential.Token?.AccessToken)))
            {
                throw new GoogleApiException(Name, "Request had invalid authentication credentials.") { HttpStatusCode = HttpStatusCode.Unauthorized };
            }
            return driveFolder;
        }
        #endregion
    }
}
