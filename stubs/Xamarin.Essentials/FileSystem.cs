// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The app's own folders, here folders on this machine under DataRoot.
    /// </summary>
    public static class FileSystem
    {
        #region Fields
        private static string _sDataRoot;
        #endregion

        #region Properties
        /// <summary>
        /// Folder that holds the app's data, cache, outbox and shared folders. Set by a host or a
        /// test; unset, it is the environment variable DORVIREN_DATA_DIR, else DorviRenPhone in the
        /// temp folder.
        /// </summary>
        public static string DataRoot
        {
            get
            {
                string sRoot = _sDataRoot ?? Environment.GetEnvironmentVariable("DORVIREN_DATA_DIR");
                return string.IsNullOrEmpty(sRoot) ? Path.Combine(Path.GetTempPath(), "DorviRenPhone") : sRoot;
            }
            set
            {
                _sDataRoot = value;
            }
        }

        public static string AppDataDirectory => Folder("data");

        public static string CacheDirectory => Folder("cache");
        #endregion

        #region Methods
        /// <summary>
        /// A folder under DataRoot, created if missing.
        /// </summary>
        internal static string Folder(string sName)
        {
            return Directory.CreateDirectory(Path.Combine(DataRoot, sName)).FullName;
        }

        /// <summary>
        /// The folder a host or a test set, else the one an environment variable names, else the
        /// named folder under DataRoot; created if missing.
        /// </summary>
        internal static string Folder(string sSetFolder, string sEnvironmentVariable, string sName)
        {
            string sFolder = sSetFolder ?? Environment.GetEnvironmentVariable(sEnvironmentVariable);
            return string.IsNullOrEmpty(sFolder) ? Folder(sName) : Directory.CreateDirectory(sFolder).FullName;
        }
        #endregion
    }
}
