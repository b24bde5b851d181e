// Stand-in for the Microsoft.Identity.Client (MSAL) package: only the members DorviRen calls; it signs in locally, with no network.
using System;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// A token got by a sign-in or from the cache.
    /// </summary>
    public class AuthenticationResult
    {
        internal AuthenticationResult(string sAccessToken)
        {
            AccessToken = sAccessToken;
        }

        /// <summary>
        /// The token to send as "Bearer" with each request.
        /// </summary>
        public string AccessToken { get; }
    }

    /// <summary>
    /// Thrown when a token can't be had without signing in with UI (AcquireTokenInteractive).
    /// </summary>
    public class MsalUiRequiredException : Exception
    {
        internal MsalUiRequiredException(string sMessage) : base(sMessage)
        {
        }
    }
}
