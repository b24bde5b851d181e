/*
 * Stores one sub-reading as a row of tblSubReadings, keyed on guidItemID and linked to a parent
 * record by guidParentID. It holds CO2, CO, temperature, humidity, volume-flow and velocity
 * values, plus the duct's geometry, flow and size. Values are kept in fixed base units (CFM, m/s,
 * °C, cm). The string getters convert them on every read, using multipliers, unit labels and a
 * temperature converter from App.SettingsData. Because of this, a change of display settings shows
 * on the next read without rewriting stored rows.
 */
using System;
using GalaSoft.MvvmLight;
using SQLite;
using DorviRen.Resources.Enums;

namespace DorviRen
{
    [Table("tblSubReadings")]
    public class SubReadingModel : ViewModelBase
    {
        #region Constructor
        public SubReadingModel()
        {
            ClearDetails();
        }

        #region Public Methods
        /// <summary>
        /// Negative infinity marks a reading not taken, so it stays apart from a real zero. The
        /// getters below show it as "----".
        /// </summary>
        public void ClearDetails()
        {
            // guidItemID is the primary key, so it needs a real value before the row is stored
            // next to another cleared one.
            guidItemID = Guid.Empty;
            guidParentID = Guid.Empty;
            dtDateTimeReadingTaken = DateTime.MinValue;
            dVolumeFlowReadingCFM = double.NegativeInfinity;
            dVelocityReadingMS = double.NegativeInfinity;
            dTemperatureReadingDegsC = double.NegativeInfinity;
            // A cleared record is a rectangular return-air duct with every size at 0. The size
            // getters therefore show 0.00 values rather than dashes.
            enumDuctGeometry = DorviRen.Resources.Enums.DUCTGEOMETRY.RECTANGULAR;
            enumDuctFlow = DorviRen.Resources.Enums.DUCTFLOW.RETURNAIR;
            dDuctWidthCM = 0;
            dDuctHeightCM = 0;
            dDuctDiameterCM = 0;
            dCO2ReadingPPM = double.NegativeInfinity;
            dCOReadingPPM = double.NegativeInfinity;
            dTemperatureReadingDegsC = double.NegativeInfinity;
            dHumidityReadingPercentRH = double.NegativeInfinity;
        }
        #endregion Public Methods

        #region Getters/Setters
        [PrimaryKey] public Guid guidItemID { get; set; }
        public Guid guidParentID { get; set; }
        public DateTime dtDateTimeReadingTaken { get; set; }
        public double dCO2ReadingPPM { get; set; }
        public double dCOReadingPPM { get; set; }
        public double dTemperatureReadingDegsC { get; set; }
        public double dHumidityReadingPercentRH { get; set; }
        public double dVolumeFlowReadingCFM { get; set; }
        public double dVelocityReadingMS { get; set; }
        public DorviRen.Resources.Enums.DUCTGEOMETRY enumDuctGeometry { get; set; }
        public DorviRen.Resources.Enums.DUCTFLOW enumDuctFlow { get; set; }
        public double dDuctWidthCM { get; set; }
        public double dDuctHeightCM { get; set; }
        public double dDuctDiameterCM { get; set; }

        /// <summary>
        /// The Ignore attribute keeps these layout values out of the table. Each one passes a fixed
        /// base size through App.ScaleSize on every read.
        /// </summary>
        [Ignore]
        public int iDateTimeFontSize
        {
            get
            {
                return (App.ScaleSize(10));
            }
        }

        [Ignore]
        public int iReadingFontSize
        {
            get
            {
                return (App.ScaleSize(8));
            }
        }

        public String sVolumeFlowReading
        {
            get
            {
                // Any infinity, not only the negative one set by ClearDetails, prints as dashes.
                // Otherwise the CFM value is scaled and shown to two decimals. For example, 100
                // CFM with a multiplier of 2 gives "Volume Flow: 200.00" followed by the unit
                // label. The label is appended even when dashes are shown.
                return (String.Format("Volume Flow: {0} {1}", double.IsInfinity(dVolumeFlowReadingCFM) ? "----" : String.Format("{0:F2}", dVolumeFlowReadingCFM * App.SettingsData.fVolumeFlowUnitsMultiplierFromCFM), App.SettingsData.sVolumeFlowUnits));
            }
        }
        public String sVelocityReading
        {
            get
            {
                // Same pattern as volume flow, with the stored value in m/s scaled by the
                // air-velocity multiplier.
                return (String.Format("Velocity: {0} {1}", double.IsInfinity(dVelocityReadingMS) ? "----" : String.Format("{0:F2}", dVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS), App.SettingsData.sAirVelocityUnits));
            }
        }
        public String sTemperatureReading
        {
            get
            {
                // Temperature goes through ConvertDegCToCurrentUnits rather than a plain
                // multiplier, and is shown to one decimal place.
                return (String.Format("Temperature: {0} {1}", double.IsInfinity(dTemperatureReadingDegsC) ? "----" : String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(dTemperatureReadingDegsC)), App.SettingsData.sTemperatureUnits));
            }
        }
        public String sDuctDetailsReading
        {
            get
            {
                return ("Duct Details:");
            }
        }
        public String sDuctGeometryReading
        {
            get
            {
                // The label text comes from the enum's Description() extension, so it follows
                // whatever text that extension gives for the value.
                return ("Geometry: " + enumDuctGeometry.Description());
            }
        }
        public String sDuctFlowReading
        {
            get
            {
                return ("Flow: " + enumDuctFlow.Description());
            }
        }
        /// <summary>
        /// Rectangular ducts show width here; every other geometry shows diameter. The size is this
        /// record's own, shown in the current length units.
        /// </summary>
        public String sDuctSizeColumn1Reading
        {
            get
            {
                String sData;

                if (enumDuctGeometry == DorviRen.Resources.Enums.DUCTGEOMETRY.RECTANGULAR)
                {
                    sData = String.Format("Width: {0:F2} {1}", dDuctWidthCM * App.SettingsData.fLengthUnitsMultiplierFromCM, App.SettingsData.sLengthUnits);
                }
                else
                {
                    sData = String.Format("Diameter: {0:F2} {1}", dDuctDiameterCM * App.SettingsData.fLengthUnitsMultiplierFromCM, App.SettingsData.sLengthUnits);
                }

                return (sData);
            }
        }

        public String sDuctSizeColumn2Reading
        {
            get
            {
                // Only rectangular ducts have a second dimension. Every other geometry returns an
                // empty string, so the column stays blank instead of showing a zero height.
                if (enumDuctGeometry == DorviRen.Resources.Enums.DUCTGEOMETRY.RECTANGULAR)
                {
                    return (String.Format("Height: {0:F2} {1}", dDuctHeightCM * App.SettingsData.fLengthUnitsMultiplierFromCM, App.SettingsData.sLengthUnits));
                }

                return ("");
            }
        }
        #endregion Getters/Setters

        #endregion Constructor
    }
}
