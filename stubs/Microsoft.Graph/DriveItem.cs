// Stand-in for the Microsoft.Graph 4.x package (not served here): only the members DorviRen calls, over a folder of this machine.
namespace Microsoft.Graph
{
    /// <summary>
    /// A file or folder of the drive.
    /// </summary>
    public class DriveItem
    {
        /// <summary>
        /// The item's ID, given by the drive.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The item's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Set for a folder (and, on a new item, asks for a folder); null for a file.
        /// </summary>
        public Folder Folder { get; set; }
    }

    /// <summary>
    /// The folder facet of a DriveItem.
    /// </summary>
    public class Folder
    {
    }

    /// <summary>
    /// A contact of the user (DorviRen's files only name the type).
    /// </summary>
    public class Contact
    {
    }
}
