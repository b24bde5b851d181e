// Stand-in for the Microsoft.Identity.Client (MSAL) package: only the members DorviRen calls; it signs in locally, with no network.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// A request for a token from the cache, with no UI.
    /// </summary>
    public class AcquireTokenSilentParameterBuilder
    {
        private readonly PublicClientApplication application;
        private readonly List<string> listScopes;
        private readonly IAccount accountWanted;

        internal AcquireTokenSilentParameterBuilder(PublicClientApplication publicClientApplication, IEnumerable<string> scopes, IAccount account)
        {
            application = publicClientApplication;
            listScopes = scopes.ToList();
            accountWanted = account;
        }

        /// <summary>
        /// The account's cached token; throws MsalUiRequiredException when the account isn't
        /// signed in (or is null) or lacks a scope.
        /// </summary>
        public Task<AuthenticationResult> ExecuteAsync()
        {
            return Task.Run(() => application.TokenFromCache(listScopes, accountWanted));
        }
    }

    /// <summary>
    /// A sign-in with UI.
    /// </summary>
    public class AcquireTokenInteractiveParameterBuilder
    {
        private readonly PublicClientApplication application;
        private readonly List<string> listScopes;

        internal AcquireTokenInteractiveParameterBuilder(PublicClientApplication publicClientApplication, IEnumerable<string> scopes)
        {
            application = publicClientApplication;
            listScopes = scopes.ToList();
        }

        /// <summary>
        /// The activity or window the sign-in UI shows over. The local sign-in shows no UI, so
        /// it needs none.
        /// </summary>
        public AcquireTokenInteractiveParameterBuilder WithParentActivityOrWindow(object objParentActivityOrWindow)
        {
            return this;
        }

        /// <summary>
        /// Signs in the user of this machine for the scopes and gives the token.
        /// </summary>
        public Task<AuthenticationResult> ExecuteAsync()
        {
            return Task.Run(() => application.SignIn(listScopes));
        }
    }
}
