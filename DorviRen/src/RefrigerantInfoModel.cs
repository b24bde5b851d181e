/*
 * Holds one refrigerant name with two pressure values and two saturation temperatures. The
 * constructor runs ClearDetails, so a new instance starts with an empty name and every number at
 * zero.
 */
using GalaSoft.MvvmLight;

namespace DorviRen
{
    public class RefrigerantInfoModel : ViewModelBase
    {
        #region Constructor
        public RefrigerantInfoModel()
        {
            ClearDetails();
        }

        #region Public Methods
        /// <summary>
        /// Can be called again to reset a reused instance to the same empty state the constructor
        /// gives.
        /// </summary>
        public void ClearDetails()
        {
            sRefrigerantName = "";
            dPSIA = 0;
            dPSIG = 0;
            dLiquidSatuationDegF = 0;
            dVaporSatuationDegF = 0;
        }
        #endregion Public Methods

        #region Getters/Setters
        public string sRefrigerantName { get; set; }
        public double dPSIA { get; set; }
        public double dPSIG { get; set; }
        public double dLiquidSatuationDegF { get; set; }
        public double dVaporSatuationDegF { get; set; }
        #endregion Getters/Setters

        #endregion Constructor
    }
}
