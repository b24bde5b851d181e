// Stand-in for the Microsoft.Identity.Client (MSAL) package: only the members DorviRen calls; it signs in locally, with no network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// The application PublicClientApplicationBuilder makes. Signing in happens here on this
    /// machine: the user is the one logged in to it, and the token is a new random value.
    /// </summary>
    internal class PublicClientApplication : IPublicClientApplication
    {
        #region Fields
        private static readonly object oCacheLock = new object();

        /// <summary>
        /// Key of the token cache (by client ID and keychain group) in the phone's secure storage,
        /// where the signed-in accounts are kept from one start of the app to the next, as MSAL
        /// keeps its token cache on the phone.
        /// </summary>
        private readonly string sCacheKey;
        #endregion

        #region Constructor
        public PublicClientApplication(string sCacheKey)
        {
            this.sCacheKey = "msal.tokencache." + sCacheKey;
        }
        #endregion

        #region IPublicClientApplication
        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            lock (oCacheLock)
            {
                return Task.FromResult<IEnumerable<IAccount>>(LoadAccounts());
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
            lock (oCacheLock)
            {
                List<Account> listAccounts = LoadAccounts();
                listAccounts.RemoveAll(a => a.sUsername == (account as Account)?.sUsername);
                SaveAccounts(listAccounts);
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
            lock (oCacheLock)
            {
                Account accountCached = LoadAccounts().FirstOrDefault(a => a.sUsername == (account as Account)?.sUsername);
                if (accountCached == null)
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
            lock (oCacheLock)
            {
                List<Account> listAccounts = LoadAccounts();
                string sUsername = Environment.UserName;
                Account account = listAccounts.FirstOrDefault(a => a.sUsername == sUsername);
                if (account == null)
                {
                    account = new Account { sUsername = sUsername };
                    listAccounts.Add(account);
                }
                account.setScopes.UnionWith(scopes);
                account.sAccessToken = Guid.NewGuid().ToString("N");
                SaveAccounts(listAccounts);
                return new AuthenticationResult(account.sAccessToken);
            }
        }
        #endregion

        #region Token cache
        /// <summary>
        /// The accounts in the cache, one a line: user, token, then the scopes.
        /// </summary>
        private List<Account> LoadAccounts()
        {
            string sCache = SecureStorage.GetAsync(sCacheKey).Result ?? "";
            return sCache.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(sLine => sLine.Split('\t')).Select(asParts =>
            {
                Account account = new Account { sUsername = asParts[0], sAccessToken = asParts[1] };
                account.setScopes.UnionWith(asParts.Skip(2));
                return account;
            }).ToList();
        }

        private void SaveAccounts(List<Account> listAccounts)
        {
            SecureStorage.SetAsync(sCacheKey, string.Join("\n", listAccounts.Select(a => string.Join("\t", new[] { a.sUsername, a.sAccessToken }.Concat(a.setScopes))))).Wait();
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
