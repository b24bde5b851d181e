using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace DorviRen.BackupRestore
{
    /// <summary>
    /// The two steps of an OAuth 2.0 authorization-code sign-in: the address of the provider's
    /// sign-in page, and the exchange of the code it returns for tokens.
    /// </summary>
    public static class OAuth2Helper
    {
        #region Constants
        /// <summary>
        /// When this environment variable is set, the code exchange goes to its address instead
        /// of the token address the caller passes (runs and tests point it at this machine).
        /// </summary>
        public const string sTokenUrlEnvironmentVariable = "DORVIREN_GOOGLE_TOKEN_URL";
        #endregion

        #region Fields
        private static readonly HttpClient httpClient = new HttpClient();
        #endregion

        #region Enums
        /// <summary>
        /// What the sign-in page is asked to return.
        /// </summary>
        public enum OAuth2ResponseType
        {
            Code
        }
        #endregion

        #region Methods
        /// <summary>
        /// The sign-in page address: sAuthorizeUrl with the response type, client ID, redirect
        /// address, the scopes (space separated) and the state in its query.
        /// </summary>
        public static Uri GetAuthorizeUri(string sAuthorizeUrl, OAuth2ResponseType enumResponseType, string sClientId,
            string sRedirectUri, string[] sScopes, string sState)
        {
            Dictionary<string, string> dictQuery = new Dictionary<string, string>
            {
                ["response_type"] = enumResponseType.ToString().ToLowerInvariant(),
                ["client_id"] = sClientId,
                ["redirect_uri"] = sRedirectUri,
                ["scope"] = string.Join(" ", sScopes),
                ["state"] = sState
            };
            string sQuery = string.Join("&", dictQuery.Select(pair => pair.Key + "=" + Uri.EscapeDataString(pair.Value)));
            return new Uri(sAuthorizeUrl + "?" + sQuery);
        }

        /// <summary>
        /// Posts the code to the token address (or the one DORVIREN_GOOGLE_TOKEN_URL names) as a
        /// form with grant_type authorization_code and returns the tokens of the JSON answer.
        /// Throws HttpRequestException when the address refuses the code.
        /// </summary>
        public static async Task<OAuthModel> GetAccessTokenFromCode(string sCode, string sTokenUrl, string sRedirectUri,
            string sClientId, string sClientSecret, string[] sScopes)
        {
            string sOverrideUrl = Environment.GetEnvironmentVariable(sTokenUrlEnvironmentVariable);
            if (!string.IsNullOrEmpty(sOverrideUrl))
            {
                sTokenUrl = sOverrideUrl;
            }

            Dictionary<string, string> dictForm = new Dictionary<string, string>
            {
                ["code"] = sCode,
                ["client_id"] = sClientId,
                ["redirect_uri"] = sRedirectUri,
                ["grant_type"] = "authorization_code",
                ["scope"] = string.Join(" ", sScopes)
            };
            if (!string.IsNullOrEmpty(sClientSecret))
            {
                dictForm["client_secret"] = sClientSecret;
            }

            using (FormUrlEncodedContent content = new FormUrlEncodedContent(dictForm))
            using (HttpResponseMessage response = await httpClient.PostAsync(sTokenUrl, content).ConfigureAwait(false))
            {
                string sBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException("Token request failed (" + (int)response.StatusCode + "): " + sBody);
                }
                return JsonConvert.DeserializeObject<OAuthModel>(sBody);
            }
        }
        #endregion
    }
}
