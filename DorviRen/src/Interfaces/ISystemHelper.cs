using System.IO;
using DorviRen.Resources.Enums;

namespace DorviRen.Interfaces
{
    /// <summary>
    /// What the shared code asks of the phone: fonts, the cache folder, files, location services,
    /// the screen size and image files. Each platform registers one implementation with
    /// DependencyService.
    /// </summary>
    public interface ISystemHelper
    {
        #region Fonts

        /// <summary>
        /// The family name the PDF reports use for their text.
        /// </summary>
        string GetDefaultSystemFont();

        #endregion

        #region Folders and Files

        string GetTemporaryDirectory();

        /// <summary>
        /// The folder the reports, CSV files and images are written to before they are shared.
        /// </summary>
        string GetExternalCacheDirectory();

        bool FileExists(string sPath);

        void DeleteFile(string sPath);

        /// <summary>
        /// Deletes the PDF files left in the cache folder.
        /// </summary>
        void DeleteAllTempPDFFiles();

        /// <summary>
        /// Deletes the CSV files left in the cache folder.
        /// </summary>
        void DeleteAllTempCSVFiles();

        #endregion

        #region Location Services

        bool IsLocationServicesOn();

        void OpenLocationSettings();

        #endregion

        #region Screen

        double GetScreenWidthInDensityIndependentPixels();

        double GetScreenHeightInDensityIndependentPixels();

        double GetScreenScaleFactor();

        #endregion

        #region Images

        /// <summary>
        /// Writes the image to a file named after the title in the cache folder and returns its
        /// full path. Without a format the file is a PNG; rotation is in degrees.
        /// </summary>
        string ViewToCreateImageFile(string sTitle, Stream image, CreateImageFormat format = CreateImageFormat.Png, int iRotation = 0);

        #endregion
    }
}
