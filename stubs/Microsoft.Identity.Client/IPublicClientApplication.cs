// Stand-in for the Microsoft.Identity.Client (MSAL) package: only the members DorviRen calls; it signs in locally, with no network.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// An app that signs its user in and gets access tokens for them.
    /// </summary>
    public interface IPublicClientApplication
    {
        /// <summary>
        /// The accounts signed in (kept in the token cache).
        /// </summary>
        Task<IEnumerable<IAccount>> GetAccountsAsync();

        /// <summary>
        /// A token for the account from the cache, with no UI; ExecuteAsync throws
        /// MsalUiRequiredException when the account isn't signed in for those scopes.
        /// </summary>
        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);

        /// <summary>
        /// Signs the user in and gets a token for the scopes.
        /// </summary>
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);

        /// <summary>
        /// Signs the account out (drops it from the cache).
        /// </summary>
        Task RemoveAsync(IAccount account);
    }

    /// <summary>
    /// A signed-in account, as the application's methods take and give it.
    /// </summary>
    public interface IAccount
    {
    }
}
