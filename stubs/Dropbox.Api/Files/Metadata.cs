// Stand-in for the Dropbox.Api package (not served here): only the members DorviRen calls, over a folder of this machine.
namespace Dropbox.Api.Files
{
    /// <summary>
    /// One entry of the account: a file (FileMetadata) or a folder (FolderMetadata).
    /// </summary>
    public abstract class Metadata
    {
        internal Metadata(string sName, string sPathDisplay)
        {
            Name = sName;
            PathDisplay = sPathDisplay;
        }

        /// <summary>
        /// The entry's name, last part of its path.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The entry's full path as the user sees it, e.g. "/Backups/x_db.bak".
        /// </summary>
        public string PathDisplay { get; }

        /// <summary>
        /// True for a file, false for a folder.
        /// </summary>
        public bool IsFile => this is FileMetadata;
    }

    /// <summary>
    /// A file of the account.
    /// </summary>
    public class FileMetadata : Metadata
    {
        internal FileMetadata(string sName, string sPathDisplay) : base(sName, sPathDisplay)
        {
        }
    }

    /// <summary>
    /// A folder of the account.
    /// </summary>
    public class FolderMetadata : Metadata
    {
        internal FolderMetadata(string sName, string sPathDisplay) : base(sName, sPathDisplay)
        {
        }
    }

    /// <summary>
    /// A page of what ListFolderAsync found.
    /// </summary>
    public class ListFolderResult
    {
        internal ListFolderResult(System.Collections.Generic.IList<Metadata> listEntries, string sCursor, bool bHasMore)
        {
            Entries = listEntries;
            Cursor = sCursor;
            HasMore = bHasMore;
        }

        /// <summary>
        /// The files and folders of this page.
        /// </summary>
        public System.Collections.Generic.IList<Metadata> Entries { get; }

        /// <summary>
        /// For ListFolderContinueAsync, to get the next page.
        /// </summary>
        public string Cursor { get; }

        /// <summary>
        /// True when there are entries after this page.
        /// </summary>
        public bool HasMore { get; }
    }
}
