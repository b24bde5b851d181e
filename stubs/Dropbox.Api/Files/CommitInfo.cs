// Stand-in for the Dropbox.Api package (not served here): only the members DorviRen calls, over a folder of this machine.
using System;

namespace Dropbox.Api.Files
{
    /// <summary>
    /// Where and how an upload is written.
    /// </summary>
    public class CommitInfo
    {
        /// <summary>
        /// sPath: the file's Dropbox path ("/name"); mode: what to do when it exists;
        /// bAutorename: rename instead of failing on a conflict; dtClientModified: the time
        /// recorded as the file's modification time.
        /// </summary>
        public CommitInfo(string sPath, WriteMode mode, bool bAutorename, DateTime dtClientModified)
        {
            Path = sPath;
            Mode = mode;
            Autorename = bAutorename;
            ClientModified = dtClientModified;
        }

        internal string Path { get; }

        internal WriteMode Mode { get; }

        internal bool Autorename { get; }

        internal DateTime ClientModified { get; }
    }

    /// <summary>
    /// What an upload does when a file is already at its path.
    /// </summary>
    public abstract class WriteMode
    {
        private WriteMode()
        {
        }

        /// <summary>
        /// Replace the file that is there.
        /// </summary>
        public sealed class Overwrite : WriteMode
        {
            public static readonly Overwrite Instance = new Overwrite();

            private Overwrite()
            {
            }
        }
    }
}
