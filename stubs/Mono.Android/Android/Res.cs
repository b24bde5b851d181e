// Stand-in for Android.Content.Res.Resources of Mono.Android: display metrics and drawables read from a folder
// on this machine (<folder>/<type>/<name>.<ext>, e.g. res/drawable/ic_arrow_drop_down.png).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resources: the screen's metrics and the files of a resource folder, each given an id on first
    /// look-up.
    /// </summary>
    public class Resources
    {
        #region Fields
        readonly string sFolder;
        readonly List<string> listResourcePaths = new List<string>();
        #endregion

        #region Constants
        /// <summary>
        /// Ids start here, as the app's generated resource ids do; 0 means "no such resource".
        /// </summary>
        const int iFirstId = 0x7f080000;
        #endregion

        #region Constructors
        /// <summary>
        /// folder may be null: then the app has no resource files.
        /// </summary>
        public Resources(string folder, DisplayMetrics displayMetrics)
        {
            sFolder = folder;
            DisplayMetrics = displayMetrics;
        }
        #endregion

        #region Public Properties
        public DisplayMetrics DisplayMetrics { get; }
        #endregion

        #region Public Methods
        /// <summary>
        /// The id of the resource file named name (any extension) in the defType folder, or 0 if there is none.
        /// The package is the app's own, as this folder holds one app only.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (sFolder == null)
            {
                return 0;
            }
            string sTypeFolder = System.IO.Path.Combine(sFolder, defType);
            if (!Directory.Exists(sTypeFolder))
            {
                return 0;
            }
            string sPath = Directory.EnumerateFiles(sTypeFolder)
                .Where(file => System.IO.Path.GetFileNameWithoutExtension(file) == name)
                .OrderBy(file => file)
                .FirstOrDefault();
            if (sPath == null)
            {
                return 0;
            }
            int iIndex = listResourcePaths.IndexOf(sPath);
            if (iIndex < 0)
            {
                listResourcePaths.Add(sPath);
                iIndex = listResourcePaths.Count - 1;
            }
            return iFirstId + iIndex;
        }

        /// <summary>
        /// The image resource of that id, decoded; an unknown id throws, as on Android.
        /// </summary>
        public Drawable GetDrawable(int id)
        {
            int iIndex = id - iFirstId;
            if (iIndex < 0 || iIndex >= listResourcePaths.Count)
            {
                throw new FileNotFoundException("Resource ID #0x" + id.ToString("x") + " not found");
            }
            using (FileStream stream = File.OpenRead(listResourcePaths[iIndex]))
            {
                return new BitmapDrawable(this, BitmapFactory.DecodeStream(stream));
            }
        }
        #endregion
    }
}
