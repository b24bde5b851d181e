// Stand-in for the Dropbox.Api package (not served here): only the members DorviRen calls, over a folder of this machine.
using System;

namespace Dropbox.Api
{
    /// <summary>
    /// What the authorize page sends back to the redirect URI.
    /// </summary>
    public enum OAuthResponseType
    {
        /// <summary>
        /// The access token itself, in the redirect (no code to exchange).
        /// </summary>
        Token
    }

    /// <summary>
    /// Builds the address of Dropbox's authorize page for the sign-in browser.
    /// </summary>
    public static class DropboxOAuth2Helper
    {
        private const string sAuthorizeUrl = "https://www.dropbox.com/oauth2/authorize";

        /// <summary>
        /// The authorize page's address with response_type, client_id, redirect_uri and, when
        /// given, state in its query; the sign-in page hands state back unchanged.
        /// </summary>
        public static Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string sClientId, string sRedirectUri, string state = null)
        {
            string sQuery = "response_type=" + oauthResponseType.ToString().ToLowerInvariant()
                + "&client_id=" + Uri.EscapeDataString(sClientId ?? "")
                + "&redirect_uri=" + Uri.EscapeDataString(sRedirectUri ?? "");
            if (!string.IsNullOrEmpty(state))
            {
                sQuery += "&state=" + Uri.EscapeDataString(state);
            }
            return new Uri(sAuthorizeUrl + "?" + sQuery);
        }
    }
}
