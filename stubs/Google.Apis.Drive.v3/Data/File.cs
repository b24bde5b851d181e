// Stand-in for the Google.Apis.Drive.v3 package (not served here): only the members DorviRen calls, over a folder of this machine.
using System.Collections.Generic;

namespace Google.Apis.Drive.v3.Data
{
    /// <summary>
    /// A file or folder of the drive (a folder has the folder MIME type).
    /// </summary>
    public class File
    {
        /// <summary>
        /// The item's ID, given by the drive.
        /// </summary>
        public virtual string Id { get; set; }

        /// <summary>
        /// The item's name.
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// The item's MIME type; "application/vnd.google-apps.folder" for a folder.
        /// </summary>
        public virtual string MimeType { get; set; }

        /// <summary>
        /// IDs of the folders the item is in (the first is used; none means the drive's root).
        /// </summary>
        public virtual IList<string> Parents { get; set; }
    }

    /// <summary>
    /// The answer to a files list request.
    /// </summary>
    public class FileList
    {
        /// <summary>
        /// The items found (one page of them).
        /// </summary>
        public virtual IList<File> Files { get; set; }

        /// <summary>
        /// For the request's PageToken to get the next page; null on the last page.
        /// </summary>
        public virtual string NextPageToken { get; set; }
    }

    /// <summary>
    /// The answer to an about request (DorviRen sends it only to see that its sign-in holds).
    /// </summary>
    public class About
    {
    }
}
