// Stand-in for the Microsoft.Identity.Client (MSAL) package: only the members DorviRen calls; it signs in locally, with no network.
namespace Microsoft.Identity.Client
{
    /// <summary>
    /// Makes a public client application (an app that signs its user in) for one client ID.
    /// </summary>
    public class PublicClientApplicationBuilder
    {
        #region Fields
        private readonly string sClientId;
        private string sKeychainSecurityGroup;
        #endregion

        private PublicClientApplicationBuilder(string sId)
        {
            sClientId = sId;
        }

        #region Builder
        /// <summary>
        /// A builder for the application registered with sClientId.
        /// </summary>
        public static PublicClientApplicationBuilder Create(string sClientId)
        {
            return new PublicClientApplicationBuilder(sClientId);
        }

        /// <summary>
        /// The address the sign-in page returns to. The local sign-in shows no page, so there
        /// is nothing to return to and the address is not needed.
        /// </summary>
        public PublicClientApplicationBuilder WithRedirectUri(string sUri)
        {
            return this;
        }

        /// <summary>
        /// The iOS keychain group the sign-ins are kept in; applications of the same client ID
        /// and group share their signed-in accounts.
        /// </summary>
        public PublicClientApplicationBuilder WithIosKeychainSecurityGroup(string sGroup)
        {
            sKeychainSecurityGroup = sGroup;
            return this;
        }

        /// <summary>
        /// The application. Its accounts live in a cache shared by every application built for
        /// the same client ID and keychain group, kept on the phone from one start to the next.
        /// </summary>
        public IPublicClientApplication Build()
        {
            return new PublicClientApplication(sClientId + "|" + sKeychainSecurityGroup);
        }
        #endregion
    }
}
