/*
 * Holds one row describing a file from a backup service: the BACKUPSERVICETYPE, the file name and
 * the file id. Each notifies through Set only when its value changes. The text font size is worked
 * out on every read through App.ScaleSize.
 */
using DorviRen.Resources.Enums;
using GalaSoft.MvvmLight;

namespace DorviRen.Models
{
    public class ListDataModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public BACKUPSERVICETYPE enumBackupServiceType
        {
            set { Set(ref _enumiBackupServiceType, value); }
            get { return _enumiBackupServiceType; }
        }
        BACKUPSERVICETYPE _enumiBackupServiceType;

        public string sFileName
        {
            set { Set(ref _sFileName, value); }
            get { return _sFileName; }
        }
        private string _sFileName = "";

        public string sFileID
        {
            set { Set(ref _sFileID, value); }
            get { return _sFileID; }
        }
        private string _sFileID = "";

        public int iTextFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }
    }
}
