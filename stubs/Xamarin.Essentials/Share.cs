// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A file to share.
    /// </summary>
    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);
    }

    /// <summary>
    /// Files to share under one title.
    /// </summary>
    public class ShareMultipleFilesRequest
    {
        public string Title { get; set; }
        public List<ShareFile> Files { get; set; } = new List<ShareFile>();
    }

    /// <summary>
    /// Hands files to the phone's share sheet. Here each request is saved in a folder of its own
    /// in the shared folder: share.txt with the title and file names, and a copy of each file.
    /// </summary>
    public static class Share
    {
        #region Fields
        private static string _sSharedDirectory;
        #endregion

        #region Properties
        /// <summary>
        /// Set by a host or a test; unset, it is the environment variable DORVIREN_SHARE_DIR, else
        /// "shared" under FileSystem.DataRoot.
        /// </summary>
        public static string SharedDirectory
        {
            get
            {
                return FileSystem.Folder(_sSharedDirectory, "DORVIREN_SHARE_DIR", "shared");
            }
            set
            {
                _sSharedDirectory = value;
            }
        }

        /// <summary>
        /// The folder of the last request saved, or null.
        /// </summary>
        public static string LastShareDirectory { get; private set; }
        #endregion

        #region Methods
        public static Task RequestAsync(ShareMultipleFilesRequest request)
        {
            List<ShareFile> listFiles = request.Files ?? new List<ShareFile>();
            string sText = "Title: " + request.Title + "\n" + "Files: " + SavedFolder.Join(listFiles.Select(f => f.FileName)) + "\n";
            LastShareDirectory = SavedFolder.Save(SharedDirectory, "share.txt", sText, listFiles.Select(f => f.FullPath));
            System.Console.WriteLine("Share: files saved in " + LastShareDirectory);
            return Task.CompletedTask;
        }
        #endregion
    }
}
