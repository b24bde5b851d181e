// Stand-in for the Xam.Plugin.Media package (not served here): only the members DorviRen calls.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// A photo file. Each GetStream opens the file afresh, and a stream taken before Dispose
    /// stays readable after it.
    /// </summary>
    public class MediaFile : IDisposable
    {
        #region Fields
        private bool bDisposed;
        #endregion

        #region Constructor
        public MediaFile(string path)
        {
            Path = path;
        }
        #endregion

        #region Properties
        public string Path { get; }
        #endregion

        #region Methods
        public Stream GetStream()
        {
            if (bDisposed)
            {
                throw new ObjectDisposedException(nameof(MediaFile));
            }
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
            bDisposed = true;
        }
        #endregion
    }
}
