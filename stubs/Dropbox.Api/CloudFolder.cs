// Stand-in for the Dropbox.Api package (not served here): only the members DorviRen calls, over a folder of this machine.
using System;
using System.IO;

namespace Dropbox.Api
{
    /// <summary>
    /// The folder of this machine that stands for the Dropbox account:
    /// $DORVIREN_CLOUD_DIR/dropbox, or DorviRenCloud/dropbox in the temp folder when the
    /// variable is not set.
    /// </summary>
    internal static class CloudFolder
    {
        public const string sEnvironmentVariable = "DORVIREN_CLOUD_DIR";

        /// <summary>
        /// Full path of the account's root, created when missing.
        /// </summary>
        public static string Root()
        {
            string sCloudDir = Environment.GetEnvironmentVariable(sEnvironmentVariable);
            if (string.IsNullOrEmpty(sCloudDir))
            {
                sCloudDir = Path.Combine(Path.GetTempPath(), "DorviRenCloud");
            }
            return Directory.CreateDirectory(Path.Combine(sCloudDir, "dropbox")).FullName;
        }

        /// <summary>
        /// Full local path of a Dropbox path ("" is the root, "/a/b.txt" a file in folder a).
        /// </summary>
        public static string LocalPath(string sRoot, string sDropboxPath)
        {
            string sRelative = (sDropboxPath ?? "").Trim('/').Replace('/', Path.DirectorySeparatorChar);
            return sRelative.Length == 0 ? sRoot : Path.Combine(sRoot, sRelative);
        }

        /// <summary>
        /// Dropbox path ("/a/b.txt") of a local path under the root.
        /// </summary>
        public static string DropboxPath(string sRoot, string sLocalPath)
        {
            return "/" + sLocalPath.Substring(sRoot.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
        }
    }
}
