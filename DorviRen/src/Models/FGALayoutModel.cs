/*
 * Describes one orderable layout item, made of an FGAREADINGTYPE identifier, a display name and a
 * position. Each of these notifies through Set only when its value changes.
 */
using DorviRen.Resources.Enums;

namespace DorviRen.Models
{
    public class FGALayoutModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public FGAREADINGTYPE enumID
        {
            set { Set(ref _enumID, value); }
            get { return _enumID; }
        }
        FGAREADINGTYPE _enumID;

        public string sName
        {
            set { Set(ref _sName, value); }
            get { return _sName; }
        }
        private string _sName = "";

        public int iOrder
        {
            set { Set(ref _iOrder, value); }
            get { return _iOrder; }
        }
        private int _iOrder;

        /// <summary>
        /// These sizes are fixed numbers (15 and 80) and, unlike the other models' sizes, are not
        /// passed through App.ScaleSize.
        /// </summary>
        public int iNameFontSize
        {
            get { return 15; }
        }

        public int iItemHeightSize
        {
            get { return 80; }
        }
    }
}
