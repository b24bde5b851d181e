/*
 * Maps one row of the tblRefrigerantTypes table through the SQLite attributes. Each row holds a
 * refrigerant name, low and high limits for the two pressure values, and a favourite flag, keyed
 * on iIndex.
 */
using System;
using GalaSoft.MvvmLight;
using SQLite;

namespace DorviRen
{
    [Table("tblRefrigerantTypes")]
    public class RefrigerantTypeModel : ViewModelBase
    {
        #region Constructor
        public RefrigerantTypeModel()
        {
            ClearDetails();
        }

        #region Public Methods
        public void ClearDetails()
        {
            // The primary key is also reset to 0, so every cleared instance shares the same key
            // until a real index is assigned before it is stored beside other rows.
            iIndex = 0;
            sRefrigerantName = "";
            dPSIALowLimit = 0F;
            dPSIAHighLimit = 0F;
            dPSIGLowLimit = 0F;
            dPSIGHighLimit = 0F;
            bFavorite = false;
        }
        #endregion Public Methods

        #region Getters/Setters
        [PrimaryKey] public int iIndex { get; set; }
        public string sRefrigerantName { get; set; }
        public double dPSIALowLimit { get; set; }
        public double dPSIAHighLimit { get; set; }
        public double dPSIGLowLimit { get; set; }
        public double dPSIGHighLimit { get; set; }
        public Boolean bFavorite { get; set; }
        #endregion Getters/Setters

        #endregion Constructor
    }
}
