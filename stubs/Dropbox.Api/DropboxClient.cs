// Stand-in for the Dropbox.Api package (not served here): only the members DorviRen calls, over a folder of this machine.
using System;
using Dropbox.Api.Files;

namespace Dropbox.Api
{
    /// <summary>
    /// A client of one Dropbox account, opened with that account's access token. The account
    /// is the folder CloudFolder names; the token is the one sign-in gave.
    /// </summary>
    public class DropboxClient : IDisposable
    {
        #region Fields
        private readonly FilesUserRoutes filesRoutes;
        private bool bDisposed;
        #endregion

        #region Constructor
        /// <summary>
        /// Throws ArgumentNullException for a missing token: no token, no account.
        /// </summary>
        public DropboxClient(string sOauth2AccessToken)
        {
            if (string.IsNullOrEmpty(sOauth2AccessToken))
            {
                throw new ArgumentNullException(nameof(sOauth2AccessToken));
            }
            filesRoutes = new FilesUserRoutes(this);
        }
        #endregion

        #region Routes
        /// <summary>
        /// The account's routes; reading it reaches the account, and throws when the client is
        /// closed or the account's folder can't be reached.
        /// </summary>
        public AccountUserRoutes Account
        {
            get
            {
                AccountRoot();
                return new AccountUserRoutes();
            }
        }

        /// <summary>
        /// The routes to the account's files and folders.
        /// </summary>
        public FilesUserRoutes Files
        {
            get
            {
                ThrowIfDisposed();
                return filesRoutes;
            }
        }
        #endregion

        #region Account
        /// <summary>
        /// Local folder of the account, for the routes.
        /// </summary>
        internal string AccountRoot()
        {
            ThrowIfDisposed();
            return CloudFolder.Root();
        }

        private void ThrowIfDisposed()
        {
            if (bDisposed)
            {
                throw new ObjectDisposedException(nameof(DropboxClient));
            }
        }

        public void Dispose()
        {
            bDisposed = true;
        }
        #endregion
    }

    /// <summary>
    /// The routes of the signed-in account (DorviRen only reads DropboxClient.Account to see
    /// that the account answers).
    /// </summary>
    public class AccountUserRoutes
    {
        internal AccountUserRoutes()
        {
        }
    }
}
