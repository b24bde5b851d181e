// Stand-in for Java.IO.File of Mono.Android: a path on this machine, as Context.ExternalCacheDir gives it.
namespace Java.IO
{
    /// <summary>
    /// A file or folder path; ToString gives the path, as the Java class does.
    /// </summary>
    public class File
    {
        #region Fields
        readonly string sPath;
        #endregion

        #region Constructors
        public File(string path)
        {
            sPath = path;
        }
        #endregion

        #region Public Methods
        public override string ToString()
        {
            return sPath;
        }
        #endregion
    }
}
