// Stand-in for Google's OAuth 2.0 token address (no run may leave this machine): a small listener on 127.0.0.1
// that exchanges a sign-in code for tokens, for DorviRen's OAuth2Helper (DORVIREN_GOOGLE_TOKEN_URL names it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace PhoneHost
{
    /// <summary>
    /// The token address: a POSTed form with grant_type authorization_code and a code is answered with a new
    /// access token, expires_in, a refresh token, the scope asked for and the token type; anything else with
    /// 400 invalid_grant. It listens on a free port until disposed.
    /// </summary>
    public sealed class TokenEndpoint : IDisposable
    {
        #region Constants
        public const string sEnvironmentVariable = "DORVIREN_GOOGLE_TOKEN_URL";
        #endregion

        #region Fields
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread threadListen;

        /// <summary>
        /// The codes exchanged so far.
        /// </summary>
        public readonly List<string> listCodes = new List<string>();
        #endregion

        #region Constructor
        public TokenEndpoint()
        {
            TcpListener tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            int iPort = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
            sUrl = "http://127.0.0.1:" + iPort + "/token/";
            listener.Prefixes.Add(sUrl);
            listener.Start();
            threadListen = new Thread(Listen) { IsBackground = true, Name = "TokenEndpoint" };
            threadListen.Start();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The address to POST the code to.
        /// </summary>
        public string sUrl { get; }
        #endregion

        #region Methods
        /// <summary>
        /// For the start: when DORVIREN_GOOGLE_TOKEN_URL is not set, a token address on this machine is started
        /// and the variable names it (for the rest of the run). Answers the address started, else null.
        /// </summary>
        public static TokenEndpoint StartIfUnset()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable(sEnvironmentVariable)))
            {
                return null;
            }
            TokenEndpoint endpoint = new TokenEndpoint();
            Environment.SetEnvironmentVariable(sEnvironmentVariable, endpoint.sUrl);
            return endpoint;
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Dictionary<string, string> dictForm;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                dictForm = reader.ReadToEnd().Split('&').Where(s => s.Length > 0).Select(s => s.Split(new[] { '=' }, 2))
                    .ToDictionary(a => WebUtility.UrlDecode(a[0]), a => a.Length > 1 ? WebUtility.UrlDecode(a[1]) : "");
            }
            object objAnswer;
            if (context.Request.HttpMethod == "POST"
                && dictForm.TryGetValue("grant_type", out string sGrantType) && sGrantType == "authorization_code"
                && dictForm.TryGetValue("code", out string sCode) && !string.IsNullOrEmpty(sCode))
            {
                lock (listCodes)
                {
                    listCodes.Add(sCode);
                }
                objAnswer = new Dictionary<string, object>
                {
                    ["access_token"] = "local-" + Guid.NewGuid().ToString("N"),
                    ["expires_in"] = 3599,
                    ["refresh_token"] = "local-" + Guid.NewGuid().ToString("N"),
                    ["scope"] = dictForm.TryGetValue("scope", out string sScope) ? sScope : "",
                    ["token_type"] = "Bearer"
                };
                context.Response.StatusCode = 200;
            }
            else
            {
                objAnswer = new Dictionary<string, object> { ["error"] = "invalid_grant" };
                context.Response.StatusCode = 400;
            }
            byte[] abyBody = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(objAnswer));
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = abyBody.Length;
            context.Response.OutputStream.Write(abyBody, 0, abyBody.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
            threadListen.Join(1000);
        }
        #endregion
    }
}
