// Stand-in for the Dropbox.Api package (not served here): only the members DorviRen calls, over a folder of this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dropbox.Api.Stone;

namespace Dropbox.Api.Files
{
    /// <summary>
    /// The account's files and folders: list, download and upload, done in the account's
    /// folder of this machine.
    /// </summary>
    public class FilesUserRoutes
    {
        #region Fields
        private readonly DropboxClient client;

        /// <summary>
        /// Most entries in one page of a listing (Dropbox chooses its own, up to about 2,000);
        /// a test may lower it.
        /// </summary>
        public static int iListFolderPageSize = 2000;
        #endregion

        #region Constructor
        internal FilesUserRoutes(DropboxClient dropboxClient)
        {
            client = dropboxClient;
        }
        #endregion

        #region Routes
        /// <summary>
        /// The first page of the files and folders in the folder at sPath ("" for the root), and
        /// with bRecursive everything below it too, ordered by path; while HasMore,
        /// ListFolderContinueAsync with its Cursor gives the next page. There is nothing deleted,
        /// shared or mounted to include or leave out here, and no media info, so those flags
        /// change nothing. Throws DirectoryNotFoundException when there is no such folder.
        /// </summary>
        public Task<ListFolderResult> ListFolderAsync(string sPath, bool bRecursive, bool bIncludeMediaInfo, bool bIncludeDeleted, bool bIncludeHasExplicitSharedMembers, bool bIncludeMountedFolders)
        {
            return ListFolderPageAsync(sPath, bRecursive, 0);
        }

        /// <summary>
        /// The page of a listing after the one that gave sCursor.
        /// </summary>
        public Task<ListFolderResult> ListFolderContinueAsync(string sCursor)
        {
            string[] arrParts = sCursor.Split(new[] { '|' }, 3);
            return ListFolderPageAsync(arrParts[2], arrParts[1] == "1", int.Parse(arrParts[0]));
        }

        /// <summary>
        /// The entries of a listing from iStart on, at most iListFolderPageSize of them; the
        /// cursor holds where the next page starts, whether the listing is recursive and its path.
        /// </summary>
        private Task<ListFolderResult> ListFolderPageAsync(string sPath, bool bRecursive, int iStart)
        {
            return Task.Run(() =>
            {
                string sRoot = client.AccountRoot();
                string sFolder = CloudFolder.LocalPath(sRoot, sPath);
                SearchOption searchOption = bRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                List<Metadata> listEntries = new List<Metadata>();
                foreach (string sDirectory in Directory.GetDirectories(sFolder, "*", searchOption))
                {
                    listEntries.Add(new FolderMetadata(Path.GetFileName(sDirectory), CloudFolder.DropboxPath(sRoot, sDirectory)));
                }
                foreach (string sFile in Directory.GetFiles(sFolder, "*", searchOption))
                {
                    listEntries.Add(new FileMetadata(Path.GetFileName(sFile), CloudFolder.DropboxPath(sRoot, sFile)));
                }
                List<Metadata> listPage = listEntries.OrderBy(entry => entry.PathDisplay, StringComparer.OrdinalIgnoreCase).Skip(iStart).Take(iListFolderPageSize).ToList();
                int iNext = iStart + listPage.Count;
                return new ListFolderResult(listPage, iNext + "|" + (bRecursive ? "1" : "0") + "|" + sPath, iNext < listEntries.Count);
            });
        }

        /// <summary>
        /// Reads the file at sPath. Throws FileNotFoundException when there is none.
        /// </summary>
        public Task<IDownloadResponse<FileMetadata>> DownloadAsync(string sPath)
        {
            return Task.Run(() =>
            {
                string sRoot = client.AccountRoot();
                string sFile = CloudFolder.LocalPath(sRoot, sPath);
                byte[] arrContent = File.ReadAllBytes(sFile);
                return (IDownloadResponse<FileMetadata>)new DownloadResponse(arrContent);
            });
        }

        /// <summary>
        /// Writes what is left of streamBody to the commit's path, creating its folders; an
        /// existing file is replaced (WriteMode.Overwrite). The file's modification time is the
        /// commit's ClientModified.
        /// </summary>
        public async Task<FileMetadata> UploadAsync(CommitInfo commit, Stream streamBody)
        {
            string sRoot = client.AccountRoot();
            string sFile = CloudFolder.LocalPath(sRoot, commit.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(sFile));
            using (FileStream fileStream = new FileStream(sFile, FileMode.Create, FileAccess.Write))
            {
                await streamBody.CopyToAsync(fileStream);
            }
            File.SetLastWriteTime(sFile, commit.ClientModified);
            return new FileMetadata(Path.GetFileName(sFile), CloudFolder.DropboxPath(sRoot, sFile));
        }
        #endregion

        #region Download response
        /// <summary>
        /// The content read by DownloadAsync.
        /// </summary>
        private class DownloadResponse : IDownloadResponse<FileMetadata>
        {
            private readonly byte[] arrContent;

            public DownloadResponse(byte[] arrBytes)
            {
                arrContent = arrBytes;
            }

            public Task<byte[]> GetContentAsByteArrayAsync()
            {
                return Task.FromResult(arrContent);
            }
        }
        #endregion
    }
}
