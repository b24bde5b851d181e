// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The installed app's version, which a phone reads from the app package.
    /// </summary>
    public static class AppInfo
    {
        #region Fields
        private static string _sVersionString;
        #endregion

        #region Properties
        /// <summary>
        /// Set by a host or a test; unset, it is the environment variable DORVIREN_APP_VERSION, else
        /// the starting program's informational version without its "+build" suffix.
        /// </summary>
        public static string VersionString
        {
            get
            {
                string sVersion = _sVersionString ?? Environment.GetEnvironmentVariable("DORVIREN_APP_VERSION");
                if (string.IsNullOrEmpty(sVersion))
                {
                    Assembly assemblyEntry = Assembly.GetEntryAssembly();
                    sVersion = assemblyEntry?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                        ?? assemblyEntry?.GetName().Version?.ToString()
                        ?? "";
                    sVersion = sVersion.Split('+')[0];
                }
                return sVersion;
            }
            set
            {
                _sVersionString = value;
            }
        }
        #endregion
    }
}
