// Stand-in for the Xamarin.Essentials package (it throws off a phone): where Email and Share
// leave what the app hands them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Writes one message or share into a new folder of its own: a text file that describes it,
    /// and a copy of each file it names.
    /// </summary>
    internal static class SavedFolder
    {
        #region Fields
        private static int iCount;
        #endregion

        #region Methods
        internal static string Save(string sParentFolder, string sTextFileName, string sText, IEnumerable<string> listFilePaths)
        {
            string sName = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Interlocked.Increment(ref iCount);
            string sFolder = Directory.CreateDirectory(Path.Combine(sParentFolder, sName)).FullName;
            foreach (string sFilePath in listFilePaths)
            {
                File.Copy(sFilePath, Path.Combine(sFolder, Path.GetFileName(sFilePath)), true);
            }
            File.WriteAllText(Path.Combine(sFolder, sTextFileName), sText);
            return sFolder;
        }

        internal static string Join(IEnumerable<string> listText)
        {
            return listText == null ? "" : string.Join(", ", listText);
        }
        #endregion
    }
}
