// Stand-in for the Google.Apis.Drive.v3 package (not served here): only the members DorviRen calls, over a folder of this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using DriveFile = Google.Apis.Drive.v3.Data.File;

namespace Google.Apis.Drive.v3
{
    /// <summary>
    /// The folder of this machine that stands for the drive: $DORVIREN_CLOUD_DIR/googledrive,
    /// or DorviRenCloud/googledrive in the temp folder when the variable is not set. Drive
    /// folders are folders there and files are files; an item's ID is its path below the
    /// drive's folder ("OBDELIA View/x_db.bak"), and the root's ID is "root". A name is
    /// unique within its folder here, so creating an item with a name already there gives
    /// that item (a folder) or replaces its content (a file).
    /// </summary>
    internal class DriveFolder
    {
        #region Constants
        public const string sEnvironmentVariable = "DORVIREN_CLOUD_DIR";
        public const string sRootId = "root";
        public const string sFolderMimeType = "application/vnd.google-apps.folder";
        public const string sFileMimeType = "application/octet-stream";
        #endregion

        #region Fields
        private readonly string sRoot;
        #endregion

        #region Constructor
        public DriveFolder()
        {
            string sCloudDir = Environment.GetEnvironmentVariable(sEnvironmentVariable);
            if (string.IsNullOrEmpty(sCloudDir))
            {
                sCloudDir = Path.Combine(Path.GetTempPath(), "DorviRenCloud");
            }
            sRoot = Directory.CreateDirectory(Path.Combine(sCloudDir, "googledrive")).FullName;
        }
        #endregion

        #region Paths and items
        /// <summary>
        /// Local path of an item ID; throws a not-found GoogleApiException when nothing is there.
        /// </summary>
        public string LocalPath(string sId)
        {
            string sPath = sId == sRootId || string.IsNullOrEmpty(sId) ? sRoot : Path.Combine(sRoot, sId.Replace('/', Path.DirectorySeparatorChar));
            if (!System.IO.File.Exists(sPath) && !Directory.Exists(sPath))
            {
                throw new GoogleApiException("drive", "File not found: " + sId) { HttpStatusCode = HttpStatusCode.NotFound };
            }
            return sPath;
        }

        /// <summary>
        /// The item at a local path below the drive's folder.
        /// </summary>
        public DriveFile Item(string sPath)
        {
            string sParent = Path.GetDirectoryName(sPath);
            return new DriveFile
            {
                Id = Id(sPath),
                Name = Path.GetFileName(sPath),
                MimeType = Directory.Exists(sPath) ? sFolderMimeType : sFileMimeType,
                Parents = new List<string> { Id(sParent) }
            };
        }

        private string Id(string sPath)
        {
            string sRelative = sPath.Length > sRoot.Length ? sPath.Substring(sRoot.Length).TrimStart(Path.DirectorySeparatorChar) : "";
            return sRelative.Length == 0 ? sRootId : sRelative.Replace(Path.DirectorySeparatorChar, '/');
        }

        /// <summary>
        /// Local path for a new item: its name in its first parent (the root without one).
        /// </summary>
        public string NewItemPath(DriveFile file)
        {
            string sParentId = file.Parents != null && file.Parents.Count > 0 ? file.Parents[0] : sRootId;
            return Path.Combine(LocalPath(sParentId), file.Name);
        }
        #endregion

        #region Search
        /// <summary>
        /// Every item of the drive that the query sQ takes (all when it is empty), ordered by
        /// path. The query is clauses joined by "and", each one of
        /// name = '...', mimeType = '...', trashed = true|false or '...' in parents. Nothing is
        /// ever in the trash here.
        /// </summary>
        public IList<DriveFile> Search(string sQ)
        {
            List<Func<DriveFile, bool>> listTests = ParseQuery(sQ);
            return Directory.GetFileSystemEntries(sRoot, "*", SearchOption.AllDirectories)
                .OrderBy(sPath => sPath, StringComparer.Ordinal)
                .Select(Item)
                .Where(file => listTests.All(bTest => bTest(file)))
                .ToList();
        }

        private static List<Func<DriveFile, bool>> ParseQuery(string sQ)
        {
            List<Func<DriveFile, bool>> listTests = new List<Func<DriveFile, bool>>();
            if (string.IsNullOrWhiteSpace(sQ))
            {
                return listTests;
            }
            foreach (string sClause in Regex.Split(sQ, @"\s+and\s+(?=(?:[^']*'[^']*')*[^']*$)", RegexOptions.IgnoreCase))
            {
                Match matchParents = Regex.Match(sClause, @"^\s*'((?:[^'\\]|\\.)*)'\s+in\s+parents\s*$", RegexOptions.IgnoreCase);
                Match matchField = Regex.Match(sClause, @"^\s*(name|mimeType)\s*=\s*'((?:[^'\\]|\\.)*)'\s*$");
                Match matchTrashed = Regex.Match(sClause, @"^\s*trashed\s*=\s*(true|false)\s*$", RegexOptions.IgnoreCase);
                if (matchParents.Success)
                {
                    string sParentId = Unescape(matchParents.Groups[1].Value);
                    listTests.Add(file => file.Parents.Contains(sParentId));
                }
                else if (matchField.Success && matchField.Groups[1].Value == "name")
                {
                    string sName = Unescape(matchField.Groups[2].Value);
                    listTests.Add(file => file.Name == sName);
                }
                else if (matchField.Success)
                {
                    string sMimeType = Unescape(matchField.Groups[2].Value);
                    listTests.Add(file => file.MimeType == sMimeType);
                }
                else if (matchTrashed.Success)
                {
                    bool bTrashed = string.Equals(matchTrashed.Groups[1].Value, "true", StringComparison.OrdinalIgnoreCase);
                    listTests.Add(file => !bTrashed);
                }
                else
                {
                    throw new GoogleApiException("drive", "Invalid Value: q " + sQ) { HttpStatusCode = HttpStatusCode.BadRequest };
                }
            }
            return listTests;
        }

        private static string Unescape(string sValue)
        {
            return Regex.Replace(sValue, @"\\(.)", "$1");
        }
        #endregion
    }
}
