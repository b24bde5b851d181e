// Stand-in for the Microsoft.Identity.Client (MSAL) package: only the members DorviRen calls; it signs in locally, with no network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// The application PublicClientApplicationBuilder makes. Signing in happens here on this
    /// machine: the user is the one logged in to it, and the token is a new random value.
    /// </summary>
    internal class PublicClientApplication : IPublicClientApplication
    {
        #region Fields
        /// <summary>
        /// Token caches by client ID and keychain group: the signed-in accounts.
        /// </summary>
        private static readonly Dictionary<string, List<Account>> dictCaches = new Dictionary<string, List<Account>>();

        private readonly List<Account> listAccounts;
        #endregion

        #region Constructor
        public PublicClientApplication(string sCacheKey)
        {
            lock (dictCaches)
            {
                if (!dictCaches.TryGetValue(sCacheKey, out listAccounts))
                {
                    listAccounts = new List<Account>();
                    dictCaches[sCacheKey] = listAccounts;
                }
            }
        }
        #endregion

        #region IPublicClientApplication
        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            lock (listAccounts)
            {
                return Task.FromResult<IEnumerable<IAccount>>(listAccounts.ToList());
            }
        }

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account)
        {
            return new AcquireTokenSilentParameterBuilder(this, scopes, account);
        }

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes)
        {
            return new AcquireTokenInteractiveParameterBuilder(this, scopes);
        }

        public Task RemoveAsync(IAccount account)
        {
            lock (listAccounts)
            {
                listAccounts.Remove(account as Account);
            }
            return Task.CompletedTask;
        }
        #endregion

        #region Tokens
        /// <summary>
        /// The cached token of a signed-in account that holds all the scopes.
        /// </summary>
        internal AuthenticationResult TokenFromCache(IEnumerable<string> scopes, IAccount account)
        {
            lock (listAccounts)
            {
                Account accountCached = account as Account;
                if (accountCached == null || !listAccounts.Contains(accountCached))
                {
                    throw new MsalUiRequiredException("No account or login hint was passed, or the account is not signed in.");
                }
                if (!scopes.All(sScope => accountCached.setScopes.Contains(sScope)))
                {
                    throw new MsalUiRequiredException("The user has not consented to the scopes asked for.");
                }
                return new AuthenticationResult(accountCached.sAccessToken);
            }
        }

        /// <summary>
        /// Signs the user of this machine in for the scopes: the account already signed in
        /// (with the scopes added), else a new one, and a new token either way.
        /// </summary>
        internal AuthenticationResult SignIn(IEnumerable<string> scopes)
        {
            lock (listAccounts)
            {
                string sUsername = Environment.UserName;
                Account account = listAccounts.FirstOrDefault(a => a.sUsername == sUsername);
                if (account == null)
                {
                    account = new Account { sUsername = sUsername };
                    listAccounts.Add(account);
                }
                account.setScopes.UnionWith(scopes);
                account.sAccessToken = Guid.NewGuid().ToString("N");
                return new AuthenticationResult(account.sAccessToken);
            }
        }
        #endregion

        #region Account
        /// <summary>
        /// An account in the cache: who, the scopes granted and the current token.
        /// </summary>
        private class Account : IAccount
        {
            public string sUsername;
            public string sAccessToken;
            public readonly HashSet<string> setScopes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }
        #endregion
    }
}
