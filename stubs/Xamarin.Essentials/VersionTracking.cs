// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Tells whether this is the first launch of the current app version. The versions launched
    /// so far are kept in Preferences.
    /// </summary>
    public static class VersionTracking
    {
        #region Fields
        private const string sVersionsKey = "VersionTracking.Versions";
        private static readonly object oLock = new object();
        /// <summary>
        /// Data folder and version the last Track was for; a change to either tracks again.
        /// </summary>
        private static string sTrackedFor;
        private static bool bFirstLaunchForCurrentVersion;
        #endregion

        #region Methods
        /// <summary>
        /// Records the current version as launched. Called once at start-up.
        /// </summary>
        public static void Track()
        {
            lock (oLock)
            {
                string sVersion = AppInfo.VersionString;
                string sFor = FileSystem.AppDataDirectory + "|" + sVersion;
                if (sFor == sTrackedFor)
                {
                    return;
                }
                List<string> listVersions = Preferences.Get(sVersionsKey, "").Split('|').Where(s => s.Length > 0).ToList();
                bFirstLaunchForCurrentVersion = !listVersions.Contains(sVersion);
                if (bFirstLaunchForCurrentVersion)
                {
                    listVersions.Add(sVersion);
                    Preferences.Set(sVersionsKey, string.Join("|", listVersions));
                }
                sTrackedFor = sFor;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// True all through the first launch of this version, false on later launches.
        /// </summary>
        public static bool IsFirstLaunchForCurrentVersion
        {
            get
            {
                Track();
                lock (oLock)
                {
                    return bFirstLaunchForCurrentVersion;
                }
            }
        }
        #endregion

        #region Phone host
        /// <summary>
        /// For a phone host whose app process ends: the next start tracks again, as a new process does.
        /// </summary>
        public static void ForgetTracking()
        {
            lock (oLock)
            {
                sTrackedFor = null;
            }
        }
        #endregion
    }
}
