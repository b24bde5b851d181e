// Stand-in for the Microsoft.Graph 4.x package (not served here): only the members DorviRen calls, over a folder of this machine.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    /// <summary>
    /// The Graph client. Its requests act on the folder of this machine that stands for the
    /// user's OneDrive: $DORVIREN_CLOUD_DIR/onedrive, or DorviRenCloud/onedrive in the temp
    /// folder when the variable is not set. Drive folders are folders there and files are
    /// files; an item's ID is its path below that folder ("OBDELIA View/x_db.bak"), the root's
    /// is "root". Each request goes through the authentication provider first and is refused
    /// without a bearer token.
    /// </summary>
    public class GraphServiceClient
    {
        #region Constants
        internal const string sEnvironmentVariable = "DORVIREN_CLOUD_DIR";
        internal const string sBaseUrl = "https://graph.microsoft.com/v1.0";
        #endregion

        #region Fields
        private readonly IAuthenticationProvider authenticationProvider;
        #endregion

        #region Constructor
        public GraphServiceClient(IAuthenticationProvider authProvider)
        {
            authenticationProvider = authProvider;
        }
        #endregion

        #region Builders
        /// <summary>
        /// The signed-in user.
        /// </summary>
        public UserRequestBuilder Me => new UserRequestBuilder(this, sBaseUrl + "/me");
        #endregion

        #region Requests
        /// <summary>
        /// Sends the request's credentials through the authentication provider; a request
        /// without a bearer token is refused. Gives the local folder of the drive.
        /// </summary>
        internal async Task<string> AuthorizeAsync(HttpMethod method, string sRequestUrl)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, sRequestUrl))
            {
                if (authenticationProvider != null)
                {
                    await authenticationProvider.AuthenticateRequestAsync(request);
                }
                if (request.Headers.Authorization == null
                    || !string.Equals(request.Headers.Authorization.Scheme, "Bearer", StringComparison.OrdinalIgnoreCase)
                    || string.IsNullOrEmpty(request.Headers.Authorization.Parameter))
                {
                    throw new UnauthorizedAccessException("InvalidAuthenticationToken: Access token is empty. (" + method + " " + sRequestUrl + ")");
                }
            }
            string sCloudDir = Environment.GetEnvironmentVariable(sEnvironmentVariable);
            if (string.IsNullOrEmpty(sCloudDir))
            {
                sCloudDir = Path.Combine(Path.GetTempPath(), "DorviRenCloud");
            }
            return Directory.CreateDirectory(Path.Combine(sCloudDir, "onedrive")).FullName;
        }
        #endregion
    }
}
