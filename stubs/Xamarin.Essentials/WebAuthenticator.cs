// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// What a sign-in page sent back to the app's callback address.
    /// </summary>
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties);
        }

        public Dictionary<string, string> Properties { get; }

        public string AccessToken => Get("access_token");

        public string IdToken => Get("id_token");

        private string Get(string key)
        {
            return Properties.TryGetValue(key, out string sValue) ? sValue : null;
        }
    }

    /// <summary>
    /// Signs in through a web page. The stand-in phone has no browser or network: it signs in
    /// locally at once, answering a new access_token and code, and the state the address carried.
    /// </summary>
    public static class WebAuthenticator
    {
        #region Methods
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            Dictionary<string, string> dictProperties = new Dictionary<string, string>
            {
                ["access_token"] = "local-" + Guid.NewGuid().ToString("N"),
                ["code"] = "local-" + Guid.NewGuid().ToString("N")
            };
            string sState = QueryValue(url, "state");
            if (sState != null)
            {
                dictProperties["state"] = sState;
            }
            Console.WriteLine("WebAuthenticator: signed in locally instead of opening " + url);
            return Task.FromResult(new WebAuthenticatorResult(dictProperties));
        }

        /// <summary>
        /// The decoded value of a query parameter of the address, or null.
        /// </summary>
        private static string QueryValue(Uri url, string sName)
        {
            foreach (string sPart in url.Query.TrimStart('?').Split('&'))
            {
                string[] sPair = sPart.Split(new[] { '=' }, 2);
                if (Uri.UnescapeDataString(sPair[0]) == sName)
                {
                    return sPair.Length > 1 ? Uri.UnescapeDataString(sPair[1].Replace('+', ' ')) : "";
                }
            }
            return null;
        }
        #endregion
    }
}
