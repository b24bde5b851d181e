/*
 * Provides two lazily built, cached lookup tables of fuel constants, each entry tagged with a
 * FUELTYPE and its description. All lists eleven fuels with gross and net K1, K2, K3, K4, A2 and B
 * values. GasRateAllFuels holds only natural gas, with the same constants plus calorific values.
 * Each table is created once on its first read and then shared by every caller, and the two tables
 * hold separate objects.
 */
using System.Collections.Generic;
using DorviRen.Resources.Enums;

namespace DorviRen.Models
{
    public class FuelTypeModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Backing caches for All and GasRateAllFuels. Each stays null until the matching property
        /// is read for the first time.
        /// </summary>
        static private List<FuelTypeModel> _AllFuelList = null;
        static private List<FuelTypeModel> _GasRateFuelList = null;
        public FUELTYPE enumFuelType { get; set; }
        public string sFuelType { get; set; }
        public double dK1Gross { get; set; }
        public double dK1Net { get; set; }
        public double dK2 { get; set; }
        public double dK3 { get; set; }
        public double dK4 { get; set; }
        public double dA2 { get; set; }
        public double dB { get; set; }
        /// <summary>
        /// Only the GasRateAllFuels entry sets these two values, so every entry of All leaves them
        /// at 0.0.
        /// </summary>
        public double dCalorificValuekWm3 { get; set; }
        public double dCalorificValueBTUft3 { get; set; }

        static public List<FuelTypeModel> All
        {
            get
            {
                // Built only once, and later reads return the same list. Edits a caller makes to
                // the list or to any entry are therefore seen everywhere All is used.
                if (_AllFuelList == null)
                {
                    // Heavy oil, bituminous coal, anthracite coal and bagasse have A2 and B both
                    // 0.00. The other seven fuels have nonzero values for both.
                    _AllFuelList = new List<FuelTypeModel>()
                    {
                       new FuelTypeModel() {enumFuelType = FUELTYPE.NATURALGAS,      sFuelType=FUELTYPE.NATURALGAS.Description(),        dK1Gross=0.35,  dK1Net=0.39,    dK2=11.89, dK3=  9.83, dK4=  32,dA2=0.66, dB=0.009},
                       new FuelTypeModel() {enumFuelType = FUELTYPE.LIGHTOIL,        sFuelType=FUELTYPE.LIGHTOIL.Description(),          dK1Gross=0.48,  dK1Net=0.51,    dK2=15.51, dK3=  6.10, dK4=  48,dA2=0.68, dB=0.007},
                       new FuelTypeModel() {enumFuelType = FUELTYPE.HEAVYOIL,        sFuelType=FUELTYPE.HEAVYOIL.Description(),          dK1Gross=0.51,  dK1Net=0.54,    dK2=15.80, dK3=  5.70, dK4=  48,dA2=0.00, dB=0.000},
                       new FuelTypeModel() {enumFuelType = FUELTYPE.LPG,             sFuelType=FUELTYPE.LPG.Description(),               dK1Gross=0.42,  dK1Net=0.45,    dK2=13.79, dK3=  7.70, dK4=  32,dA2=0.63, dB=0.008},                                                     
                       new FuelTypeModel() {enumFuelType = FUELTYPE.BITUMINOUSCOAL,  sFuelType=FUELTYPE.BITUMINOUSCOAL.Description(),    dK1Gross=0.62,  dK1Net=0.65,    dK2=18.39, dK3=  2.20, dK4=  63, dA2=0.00, dB=0.000},
                       new FuelTypeModel() {enumFuelType = FUELTYPE.ANTHRACITECOAL,  sFuelType=FUELTYPE.ANTHRACITECOAL.Description(),    dK1Gross=0.67,  dK1Net=0.69,    dK2=19.10, dK3=  1.80, dK4=  65,dA2=0.00, dB=0.000},
                       new FuelTypeModel() {enumFuelType = FUELTYPE.COKE,            sFuelType=FUELTYPE.COKE.Description(),              dK1Gross=0.75,  dK1Net=0.76,    dK2=20.61, dK3=  0.30, dK4=  70, dA2=0.65, dB=0.008},
                       new FuelTypeModel() {enumFuelType = FUELTYPE.BUTANE,          sFuelType=FUELTYPE.BUTANE.Description(),            dK1Gross=0.43,  dK1Net=0.46,    dK2=14.11, dK3=  7.40, dK4=  32, dA2=0.63, dB=0.008},
                       new FuelTypeModel() {enumFuelType = FUELTYPE.WOODDRY,         sFuelType=FUELTYPE.WOODDRY.Description(),           dK1Gross=0.622, dK1Net=0.657,   dK2=19.10, dK3=  6.47, dK4=  65, dA2=0.65, dB=0.008},
                       new FuelTypeModel() {enumFuelType = FUELTYPE.BAGASSE,         sFuelType=FUELTYPE.BAGASSE.Description(),           dK1Gross=0.434, dK1Net=0.453,   dK2=20.60, dK3= 19.22, dK4=  65, dA2=0.00, dB=0.000},
                       new FuelTypeModel() {enumFuelType = FUELTYPE.WOODPELLET,      sFuelType=FUELTYPE.WOODPELLET.Description(),        dK1Gross=0.629, dK1Net=0.67,    dK2=20.10, dK3=  6.97, dK4=  65, dA2=0.65, dB=0.008},

                    };
                }
                return _AllFuelList;
            }
        }

        /// <summary>
        /// The natural gas entry here is a separate object from the one in All, even though its K,
        /// A2 and B values are identical. Changing one does not change the other, and only this one
        /// carries calorific values.
        /// </summary>
        static public List<FuelTypeModel> GasRateAllFuels
        {
            get
            {
                if (_GasRateFuelList == null)
                {
                    _GasRateFuelList = new List<FuelTypeModel>()
                    {
                        //https://www.engineeringtoolbox.com/gross--net-calorific-value-d_420.html
                        new FuelTypeModel() {enumFuelType = FUELTYPE.NATURALGAS, sFuelType=FUELTYPE.NATURALGAS.Description(), dK1Gross=0.35,  dK1Net=0.39,   dK2=11.89, dK3=  9.83, dK4=  32,dA2=0.66, dB=0.009, dCalorificValuekWm3=10.76, dCalorificValueBTUft3=1040  },

                    };
                }
                return _GasRateFuelList;
            }
        }

    }
}
