/*
 * Holds the settings for signing in to the backup services: client IDs, scopes, OAuth endpoints
 * and redirect URIs, plus a static value naming which backup service is active. The Dropbox and
 * Google services read these constants to build their authorize and token requests. Each service
 * writes enumBackupServiceType when its interactive sign-in begins.
 */
namespace DorviRen.BackupRestore
{
    public static class AuthenticationConfiguration
    {
        public const string ApplicationName = "OBDELIA View";

        public const string DataScheme = "com.peldator.www.dorviren";
        public const string DataHost = "/oauth2redirect";

        /// <summary>
        /// The scheme and host are joined with a single ":", and DataHost already starts with "/",
        /// so the result is the scheme followed by ":/oauth2redirect".
        /// </summary>
        public static readonly string RedirectUrl = DataScheme + ":" + DataHost;
        /// <summary>
        /// Used instead of RedirectUrl when Device.RuntimePlatform is "iOS"; the Google sign-in
        /// picks between the two.
        /// </summary>
        public static readonly string RedirectUrliOS = "com.tpieurope.dorviren:/oauth2redirect";

        /// <summary>
        /// The setter only stores a value that differs from the current one. The field starts as
        /// Dropbox.
        /// </summary>
        public static DorviRen.Resources.Enums.BACKUPSERVICETYPE enumBackupServiceType
        {
            get => _enumiBackupServiceType;
            set
            {
                if (value != _enumiBackupServiceType)
                {
                    _enumiBackupServiceType = value;
                }
            }
        }

        private static DorviRen.Resources.Enums.BACKUPSERVICETYPE _enumiBackupServiceType =
            Resources.Enums.BACKUPSERVICETYPE.Dropbox;

        public static class Google
        {
            // The Client ID is used by the application to uniquely identify itself to Google
            public static readonly string ClientIdAndroid =
                "YOUR_GOOGLE_ANDROID_CLIENT_ID";
            public static readonly string ClientIdiOS =
                "YOUR_GOOGLE_IOS_CLIENT_ID";

            // The scope is a parameter the app sends to Google with login authorization. 
            // It specifies the desired permissions for the app,
            public static readonly string Scope = "https://www.googleapis.com/auth/drive.file";

            public static readonly string ClientSecret = "";
            // Authorization Endpoint
            public static readonly string AuthorizeUrl = "https://accounts.google.com/o/oauth2/auth";

            //  Access Token Endpoint
            public static readonly string AcessTokenUrl = "https://www.googleapis.com/oauth2/v4/token";
        }

        public static class Dropbox
        {
            public const string ClientId = "YOUR_DROPBOX_APP_KEY";
        }

        public static class Microsoft
        {
            public const string ApplicationId = "YOUR_MICROSOFT_APPLICATION_ID";
            public const string Scopes = "Files.ReadWrite";

            /// <summary>
            /// These nested DataHost and DataScheme constants hide the outer ones, so this joins
            /// "msauth" and the nested host with "://". Constant declaration order does not matter
            /// here.
            /// </summary>
            public const string RedirectUri = DataScheme + "://" + DataHost;
            public const string DataHost = "com.peldator.www.dorviren";
            public const string DataScheme = "msauth";
        }
    }
}
