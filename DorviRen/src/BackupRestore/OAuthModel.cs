using Newtonsoft.Json;

namespace DorviRen.BackupRestore
{
    /// <summary>
    /// The tokens an OAuth 2.0 token address answers for an authorization code. The JSON names
    /// are the ones of the token answer, and the same names are used when the model is kept in
    /// secure storage.
    /// </summary>
    public class OAuthModel
    {
        #region Properties
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Seconds the access token lives, as the answer gives it.
        /// </summary>
        [JsonProperty("expires_in")]
        public string ExpiresIn { get; set; }
        #endregion
    }
}
