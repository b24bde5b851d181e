/*
 * Holds the app's persisted settings as one SQLite row: alert thresholds, manual timers, feature
 * switches, unit choices, flue-gas-reading row order, last-used probe IDs and company and engineer
 * details, each with a starting default. A unit choice is stored as an enum. The matching
 * Update...Units method turns it into a display label and into multiplier or adder fields, and the
 * Convert... methods read those fields, so conversions follow whatever Update last ran. The labels
 * and lookup helpers carry [Ignore] and are kept out of the table. Labels go through the MvvmLight
 * Set call, so bound views are notified when they change. After a row is loaded, callers run
 * UpdateDefaultsIfNotSet to replace null or zero values, then UpdateAllUnits, because the
 * constructor only sets base-unit labels with factors of 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Newtonsoft.Json;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;

namespace DorviRen.Models
{
    /// <summary>
    /// Mapped by SQLite-net to the tblSettings table. Public auto-properties become columns. The
    /// plain public fields below are not properties, so the property-based mapping does not store
    /// them; they keep their initialiser values on every instance.
    /// </summary>
    [Table("tblSettings")]
    public class SettingsModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// The primary key defaults to Guid.Empty, so a new instance needs an ID set before it is
        /// stored as a distinct row. Otherwise it shares that key with any other unassigned
        /// instance.
        /// </summary>
        [PrimaryKey]
        public Guid guidItemID { get; set; } = Guid.Empty;

        /// <summary>
        /// These initialisers give a new settings object its defaults. A row read back from the
        /// database overwrites them with the stored column values.
        /// </summary>
        public REPORTSAVEASTYPE enumReportSaveAsType { get; set; } = REPORTSAVEASTYPE.BOTH_PDF_AND_CSV;
        public SHOWHIDE iReminderMessages { get; set; } = SHOWHIDE.SHOW;
        public CUSTOMID? iCustomID { get; set; } = CUSTOMID.OBDELIA;
        public string sThemeColourName { get; set; } = "OBDELIAGreen";
        public int iBTScanTimeout { get; set; } = 10000;
        public bool bJobsEnabled { get; set; } = true;
        public bool bWebsiteEnabled { get; set; } = true;
        public bool bSettingsEnabled { get; set; } = true;
        public bool bBoilerManualsEnabled { get; set; } = true;
        public bool bAboutEnabled { get; set; } = true;
        public int iAmbientCOTimerMins { get; set; } = 15;
        public int iAmbientCO2TimerMins { get; set; } = 15;
        /// <summary>
        /// Nullable so that a column added to an existing table can read back as null.
        /// UpdateDefaultsIfNotSet then puts 2000 back in, and it does the same for 0.
        /// </summary>
        public int? iHighCOAlertLevelPPM { get; set; } = 2000;
        /// <summary>
        /// The Min and Max fields beside each alert level and timer hold the allowed bounds, for
        /// example 10 to 150 ppm for the ambient CO level. Nothing in this class clamps or checks
        /// the values against these bounds.
        /// </summary>
        public int iHighCOAlertLevelPPMMin = 2000;
        public int iHighCOAlertLevelPPMMax = 5000;
        public int? iAmbientCOAlertLevelPPM { get; set; } = 20;
        public int iAmbientCOAlertLevelPPMMin = 10;
        public int iAmbientCOAlertLevelPPMMax = 150;
        public int? iWarningCO2AlertLevelPPM { get; set; } = 2400;
        public int iWarningCO2AlertLevelPPMMin = 2000;
        public int iWarningCO2AlertLevelPPMMax = 3000;
        public int? iCriticalCO2AlertLevelPPM {get; set;} = 5000;
        public int iCriticalCO2AlertLevelPPMMin = 4000;
        public int iCriticalCO2AlertLevelPPMMax = 6000;
        /// <summary>
        /// Manual timer lengths in seconds, each bounded by the Min/Max fields that follow. For
        /// example, the tightness timer defaults to 120 and may range from 10 to 3600.
        /// </summary>
        public int? iLetByManualTimerSecs { get; set; } = 60;
        public int iLetByManualTimerSecsMin = 10;
        public int iLetByManualTimerSecsMax = 3600;
        public int? iLBTStabilisationManualTimerSecs { get; set; } = 60;
        public int iLBTStabilisationManualTimerSecsMin = 10;
        public int iLBTStabilisationManualTimerSecsMax = 3600;
        public int? iLBTTightnessManualTimerSecs { get; set; } = 120;
        public int iLBTTightnessManualTimerSecsMin = 10;
        public int iLBTTightnessManualTimerSecsMax = 3600;
        /// <summary>
        /// Settings for the vibration run speed, plus alarm switches and warning and critical
        /// thresholds. UpdateDefaultsIfNotSet refills each threshold when it is null or 0, and each
        /// switch only when it is null, so a stored false is kept.
        /// </summary>
        public float? fSP9080RunSpeedHz { get; set; } = 25;
        public bool? bSP9080ISOAlarmsOn { get; set; } = true;
        public float? fSP9080ISOWarningMMS { get; set; } = 4.5f;
        public float? fSP9080ISOCriticalMMS { get; set; } = 7.1f;
        public bool? bSP9080BDUAlarmsOn { get; set; } = true;
        public float? fSP9080BDUWarning { get; set; } = 50;
        public float? fSP9080BDUCritical { get; set; } = 100;

        #region FGA Layout

        public int iFGALayoutItemCount = 13;   // This always needs to be updated to be the total number of readings incase other items are added in the future
        /// <summary>
        /// Selects how many decimal places the O2 and CO2 values get. It is nullable so that
        /// UpdateDefaultsIfNotSet can give older rows DP1.
        /// </summary>
        public FGAO2CO2DPS? enumFGAO2CO2DPs { get; set; } = FGAO2CO2DPS.DP1;

        #endregion


        /// <summary>
        /// Unit selections. The non-nullable ones default to the first enum member unless an
        /// initialiser gives another value. The nullable ones (CO, high pressure, enthalpy, cooling
        /// and heating energy, working-pressure standard) are filled by UpdateDefaultsIfNotSet.
        /// Changing any of them has no effect on conversions until the matching Update...Units
        /// method runs.
        /// </summary>
        public INITIALSTARTPAGE iInitialStartPage { get; set; }
        public LOCATION iLocation { get; set; }
        public TEMPERATUREUNITS iTemperatureUnits { get; set; } = TEMPERATUREUNITS.DegC;
        public CO_UNITS? iCOUnits { get; set; }
        public PRESSUREUNITS iPressureUnits { get; set; } = PRESSUREUNITS.MBAR;
        public HIGHPRESSUREUNITS? iHighPressureUnits { get; set; }
        public ENTHALPYUNITS? iEnthalpyUnits { get; set; }
        public COOLANDHEAT_ENERGYUNITS? iCoolAndHeatEnergyUnits { get; set; }
        public LENGTHUNITS iLengthUnits { get; set; } = LENGTHUNITS.CM;
        public VOLUMEFLOWUNITS iVolumeFlowUnits { get; set; } = VOLUMEFLOWUNITS.CFM;
        public AIR_VELOCITYUNITS iAirVelocityUnits { get; set; } = AIR_VELOCITYUNITS.MS;

        public VIBRATION_VELOCITYUNITS iVibrationVelocityUnits { get; set; } = VIBRATION_VELOCITYUNITS.MMS;
        public ENABLEDISABLE2 iDeviceSleepMode { get; set; }
        public ENABLEDISABLE iSP341MultiPointReportQuestion { get; set; }
        public WORKINGPRESSURESTANDARD? iWorkingPressureStandard { get; set; }

        /// <summary>
        /// Feature switches with no initialiser, so they start false. The five switches further up
        /// (jobs, website, settings, manuals, about) start true instead.
        /// </summary>
        public bool bDemoModeEnabled { get; set; }
        public bool bCustomerPortalEnabled { get; set; }
        public bool bUserGuidesEnabled { get; set; }
        public bool bGasRateEnabled { get; set; }
        public bool bPipeSizingEnabled { get; set; }
        public bool bEnergyEnabled { get; set; }
        public bool bVentilationEnabled { get; set; }
        public bool bRadiatorEnabled { get; set; }
        public bool bRefrigerationEnabled { get; set; }
        public bool bCoolAndHeatEnabled { get; set; }
        public bool bAmbientAirEnabled { get; set; }
        public bool bMultiRoomEnabled { get; set; }

        /// <summary>
        /// Used as a position in FuelTypeModel.All by SelectedFuelType, so it must be a valid index
        /// into that collection.
        /// </summary>
        public int iFuelType { get; set; }
        public EFFICIENCY iEfficiency { get; set; }
        public RATIOORCOAIRFREE iRatioOrCOAirFree { get; set; }
        /// <summary>
        /// Duct shape, its measurements in centimetres and the flow type. Height and width, or the
        /// diameter, each start at 0 until they are set.
        /// </summary>
        public DUCTGEOMETRY enumDuctGeometry { get; set; }
        public double dDuctHeightCM { get; set; }
        public double dDuctWidthCM { get; set; }
        public double dDuctDiameterCM { get; set; }
        public DUCTFLOW enumDuctFlow { get; set; }

        #region FGA Layout

        /// <summary>
        /// Row positions on the flue-gas reading screen, one per reading, 13 in all to match
        /// iFGALayoutItemCount. UpdateDefaultsIfNotSet gives any null row its default position from
        /// 0 to 12, and ReOrderFGALayout then renumbers all of them.
        /// </summary>
        public FGALAYOUTTYPE? enumFGALayoutType { get; set; }
        public FGALAYOUTFONTSIZE? enumFGALayoutFontSize { get; set; }
        public int? iFGALayoutRowPressure { get; set; }
        public int? iFGALayoutRowPressure2 { get; set; }
        public int? iFGALayoutRowCO { get; set; }
        public int? iFGALayoutRowCO2 { get; set; }
        public int? iFGALayoutRowRatio { get; set; }
        public int? iFGALayoutRowO2 { get; set; }
        public int? iFGALayoutRowNO { get; set; }
        public int? iFGALayoutRowNOx { get; set; }
        public int? iFGALayoutRowXAir { get; set; }
        public int? iFGALayoutRowTemp1 { get; set; }
        public int? iFGALayoutRowTemp2 { get; set; }
        public int? iFGALayoutRowTempDiff { get; set; }
        public int? iFGALayoutRowEfficiency { get; set; }

        #endregion

        /// <summary>
        /// A fixed label. No Update method changes it and no conversion factor goes with it.
        /// </summary>
        public string sHumidityUnits = "% RH";

        /// <summary>
        /// Each private label backing field is paired with public factor fields. A
        /// Multiplier...From X field turns a value in base unit X into the selected unit. Where an
        /// Adder field exists, it supplies the offset for non-proportional scales such as
        /// temperature and enthalpy.
        /// </summary>
        private string _sCoolAndHeatEnergyUnits = EnumExtensions.Description(COOLANDHEAT_ENERGYUNITS.BTUH);
        public float fCoolAndHeatEnergyUnitsMultiplierFromBTUh = 1;

        private string _sEnthalpyUnits = EnumExtensions.Description(ENTHALPYUNITS.BTU_lb);
        public float fEnthalpyUnitsMultiplierFromBTUlb = 1;
        public float fEnthalpyUnitsAdderFromBTUlb = 0;

        /// <summary>
        /// Celsius to display unit: value * multiplier + adder. The factors are 1 and 0 for
        /// Celsius, and 1.8 and 32 for Fahrenheit.
        /// </summary>
        private string _sTemperatureUnits = EnumExtensions.Description(TEMPERATUREUNITS.DegC);
        public float fTemperatureUnitsMultiplierFromDegC = 1;
        public float fTemperatureUnitsAdderFromDegC = 0;
        /// <summary>
        /// fPressureUnitsMultiplierFromMBar converts mbar to the display unit. The fixed factors
        /// below go the other way, from a device's unit to mbar; ConvertTomBar uses them, and
        /// UpdatePressureUnits takes their inverse.
        /// </summary>
        private string _sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.MBAR);
        public float fPressureUnitsMultiplierFromMBar = 1;
        /// <summary>
        /// Each fixed factor gives the number of mbar in one unit of the named scale; for example,
        /// 1 psi is 68.9475708 mbar.
        /// </summary>
        public float fPressureUnitsMultiplierFromINH20toMBar = 2.49088898f;
        public float fPressureUnitsMultiplierFromMMH20toMBar = 0.0980665f;
        public float fPressureUnitsMultiplierFromMH20toMBar = 98.0665f;
        public float fPressureUnitsMultiplierFromKPAtoMBar = 10.0f;
        public float fPressureUnitsMultiplierFromHPAtoMBar = 1f;
        public float fPressureUnitsMultiplierFromPSItoMBar = 68.9475708f;
        public float fPressureUnitsMultiplierFromINHGtoMBar = 33.863888f;
        public float fPressureUnitsMultiplierFromMMHGtoMBar = 1.3332238f;
        /// <summary>
        /// The high-pressure scale uses psi as its base unit, not mbar. UpdateHighPressureUnits
        /// sets the multiplier.
        /// </summary>
        private string _sHighPressureUnits = EnumExtensions.Description(HIGHPRESSUREUNITS.PSI);
        public float fHighPressureUnitsMultiplierFromPSI = 1;
        private string _sLengthUnits = EnumExtensions.Description(LENGTHUNITS.CM);
        public float fLengthUnitsMultiplierFromCM = 1;
        private string _sVolumeFlowUnits = EnumExtensions.Description(VOLUMEFLOWUNITS.CFM);
        public float fVolumeFlowUnitsMultiplierFromCFM = 1;
        private string _sAirVelocityUnits = EnumExtensions.Description(AIR_VELOCITYUNITS.MS);
        public float fAirVelocityUnitsMultiplierFromMS = 1;

        private string _sVibrationVelocityUnits = EnumExtensions.Description(AIR_VELOCITYUNITS.MS);
        public float fVibrationVelocityUnitsMultiplierFromMMS = 1;
        /// <summary>
        /// A stored column despite the i prefix; it is a double with a default of 9999.0.
        /// </summary>
        public double iTightnessAlertValue { get; set; } = 9999.0;
        private string _sCOUnits = EnumExtensions.Description(CO_UNITS.PPM);
        public float fCOUnitsMultiplierFromPPM = 1;


        /// <summary>
        /// Stored as a BLOB column by SQLite-net. It stays null until a logo is set.
        /// </summary>
        public byte[] byteArrayCompanyLogoPng { get; set; }

        /// <summary>
        /// A count stored along with the settings. Nothing in this class changes it.
        /// </summary>
        public int iGasSafetyRecordIDCount { get; set; }

        /// <summary>
        /// The refrigerant ID that SelectedRefrigerantType looks up, and the superheat and
        /// subcooling targets in degrees Celsius. A null target becomes negative infinity in
        /// UpdateDefaultsIfNotSet.
        /// </summary>
        public int iRefrigerantType { get; set; }
        public double? dSuperheatTargetTemperatureDegsC { get; set; }
        public double? dSubcoolingTargetTemperatureDegsC { get; set; }

        /// <summary>
        /// The probe last used for each refrigeration and air position, stored as a device ID and
        /// serial number pair. With no probe recorded, the Guid columns stay Guid.Empty and the
        /// strings stay null.
        /// </summary>
        public Guid guidLastUsedSuctionLinePressureID { get; set; }
        public String sLastUsedSuctionLinePressureSN { get; set; }
        public Guid guidLastUsedSuctionLineTemperatureID { get; set; }
        public String sLastUsedSuctionLineTemperatureSN { get; set; }
        public Guid guidLastUsedLiquidLinePressureID { get; set; }
        public String sLastUsedLiquidLinePressureSN { get; set; }
        public Guid guidLastUsedLiquidLineTemperatureID { get; set; }
        public String sLastUsedLiquidLineTemperatureSN { get; set; }
        public Guid guidLastUsedReturnAirID { get; set; }
        public String sLastUsedReturnAirSN { get; set; }
        public Guid guidLastUsedSupplyAirID { get; set; }
        public String sLastUsedSupplyAirSN { get; set; }

        /// <summary>
        /// The last-used ambient-air probe for each device model, with switches for whether each
        /// model is in use. A null switch is set to false in UpdateDefaultsIfNotSet.
        /// </summary>
        public Guid guidLastUsedAmbientAirSP1000ID { get; set; }
        public String sLastUsedAmbientAirSP1000SN { get; set; }
        public Guid guidLastUsedAmbientAirSP700ID { get; set; }
        public String sLastUsedAmbientAirSP700SN { get; set; }
        public Guid guidLastUsedAmbientAirSP597ID { get; set; }
        public String sLastUsedAmbientAirSP597SN { get; set; }
        public bool? bAmbientAirSP1000Enabled { get; set; }
        public bool? bAmbientAirSP700Enabled { get; set; }
        public bool? bAmbientAirSP597Enabled { get; set; }

        /// <summary>
        /// The last-used probe ID and serial for each of the four rooms. They pair with the room
        /// names further down.
        /// </summary>
        public Guid guidLastUsedRoom1SP1000ID { get; set; }
        public String sLastUsedRoom1SP1000SN { get; set; }
        public Guid guidLastUsedRoom1SP700ID { get; set; }
        public String sLastUsedRoom1SP700SN { get; set; }
        public Guid guidLastUsedRoom2SP1000ID { get; set; }
        public String sLastUsedRoom2SP1000SN { get; set; }
        public Guid guidLastUsedRoom2SP700ID { get; set; }
        public String sLastUsedRoom2SP700SN { get; set; }
        public Guid guidLastUsedRoom3SP1000ID { get; set; }
        public String sLastUsedRoom3SP1000SN { get; set; }
        public Guid guidLastUsedRoom3SP700ID { get; set; }
        public String sLastUsedRoom3SP700SN { get; set; }
        public Guid guidLastUsedRoom4SP1000ID { get; set; }
        public String sLastUsedRoom4SP1000SN { get; set; }
        public Guid guidLastUsedRoom4SP700ID { get; set; }
        public String sLastUsedRoom4SP700SN { get; set; }

        #region Company
        /// <summary>
        /// Company details start as empty strings rather than null, so reading them needs no null
        /// check unless a stored null comes back from the database.
        /// </summary>
        public String sCompanyName { get; set; } = "";
        public String sCompanyAddress1 { get; set; } = "";
        public String sCompanyAddress2 { get; set; } = "";
        public String sCompanyTown { get; set; } = "";
        public String sCompanyCounty { get; set; } = "";
        public String sCompanyPostcode { get; set; } = "";
        public String sCompanyCountry { get; set; } = "";
        public String sCompanyPhoneNumber { get; set; } = "";
        public String sCompanyEmails { get; set; } = "";
        #endregion

        #region Engineer

        /// <summary>
        /// Engineer details, stored as text and starting as empty strings. The signature data is
        /// kept as a single string.
        /// </summary>
        public String sEngineerName { get; set; } = "";
        public String sEngineerPhoneNumber { get; set; } = "";
        public String sEngineerGasSafeRegNo { get; set; } = "";
        public String sEngineerIDCardNo { get; set; } = "";
        public String sEngineerOFTECRegNo { get; set; } = "";
        public String sEngineerSignatureData { get; set; } = "";

        // MultiRoom
        public string sRoom1Name { get; set; } = "";
        public string sRoom2Name { get; set; } = "";
        public string sRoom3Name { get; set; } = "";
        public string sRoom4Name { get; set; } = "";

        #endregion



        #endregion

        /// <summary>
        /// Sets every unit label through its property, which raises a change notification, to the
        /// base unit's description with a factor of 1. It does not read the stored unit enums. A
        /// loaded row therefore keeps these base-unit factors until UpdateAllUnits or the single
        /// Update methods run. The enthalpy adder and the cooling and heating energy factor keep
        /// their field initialisers.
        /// </summary>
        public SettingsModel()
        {
            sTemperatureUnits = EnumExtensions.Description(TEMPERATUREUNITS.DegC);
            fTemperatureUnitsMultiplierFromDegC = 1;
            fTemperatureUnitsAdderFromDegC = 0;
            sEnthalpyUnits = EnumExtensions.Description(ENTHALPYUNITS.BTU_lb);
            fEnthalpyUnitsMultiplierFromBTUlb = 1;
            sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.MBAR);
            fPressureUnitsMultiplierFromMBar = 1;
            sHighPressureUnits = EnumExtensions.Description(PRESSUREUNITS.PSI);
            fHighPressureUnitsMultiplierFromPSI = 1;
            sLengthUnits = EnumExtensions.Description(LENGTHUNITS.CM);
            fLengthUnitsMultiplierFromCM = 1;
            sVolumeFlowUnits = EnumExtensions.Description(VOLUMEFLOWUNITS.CFM);
            fVolumeFlowUnitsMultiplierFromCFM = 1;
            sAirVelocityUnits = EnumExtensions.Description(AIR_VELOCITYUNITS.MS);
            fAirVelocityUnitsMultiplierFromMS = 1;
            sVibrationVelocityUnits = EnumExtensions.Description(VIBRATION_VELOCITYUNITS.MMS);
            fVibrationVelocityUnitsMultiplierFromMMS = 1;
            sCOUnits = EnumExtensions.Description(CO_UNITS.PPM);
            fCOUnitsMultiplierFromPPM = 1;
        }

        /// <summary>
        /// Repairs a loaded row by filling gaps. Numeric settings count as unset when they are null
        /// or 0; booleans and enums only when null; strings when null or empty. The method also
        /// writes the theme colour into the application's resource dictionary, so it needs
        /// Application.Current to exist, and it ends its layout section by compacting the row
        /// order.
        /// </summary>
        public void UpdateDefaultsIfNotSet()
        {

            #region Ambient CO and CO2 Alert

            // A stored 0 is treated the same as null, so a user cannot keep a threshold of zero;
            // it comes back as the default the next time this runs.
            if (iHighCOAlertLevelPPM == null || iHighCOAlertLevelPPM == 0)
            {
                iHighCOAlertLevelPPM = 2000;
            }

            if (iAmbientCOAlertLevelPPM == null || iAmbientCOAlertLevelPPM == 0)
            {
                iAmbientCOAlertLevelPPM = 20;
            }

            if (iWarningCO2AlertLevelPPM == null || iWarningCO2AlertLevelPPM == 0)
            {
                iWarningCO2AlertLevelPPM = 2400;
            }

            if (iCriticalCO2AlertLevelPPM == null || iCriticalCO2AlertLevelPPM == 0)
            {
                iCriticalCO2AlertLevelPPM = 5000;
            }

            #endregion

            #region Let By

            if (iLetByManualTimerSecs == null || iLetByManualTimerSecs == 0)
            {
                iLetByManualTimerSecs = 60;
            }

            if (iLBTStabilisationManualTimerSecs == null || iLBTStabilisationManualTimerSecs == 0)
            {
                iLBTStabilisationManualTimerSecs = 60; ;
            }

            if (iLBTTightnessManualTimerSecs == null || iLBTTightnessManualTimerSecs == 0)
            {
                iLBTTightnessManualTimerSecs = 120; ;
            }

            #endregion

            #region SP9080

            if (fSP9080RunSpeedHz == null || fSP9080RunSpeedHz == 0)
            {
                fSP9080RunSpeedHz = 25;
            }

            // The alarm switches are checked only against null. A stored false survives, unlike
            // the numeric thresholds, where 0 is replaced.
            if (bSP9080ISOAlarmsOn == null)
            {
                bSP9080ISOAlarmsOn = true;
            }

            if (fSP9080ISOWarningMMS == null || fSP9080ISOWarningMMS == 0)
            {
                fSP9080ISOWarningMMS = 4.5f;
            }

            if (fSP9080ISOCriticalMMS == null || fSP9080ISOCriticalMMS == 0)
            {
                fSP9080ISOCriticalMMS = 7.1f;
            }

            if (bSP9080BDUAlarmsOn == null)
            {
                bSP9080BDUAlarmsOn = true;
            }

            if (fSP9080BDUWarning == null || fSP9080BDUWarning == 0)
            {
                fSP9080BDUWarning = 50.0f;
            }

            if (fSP9080BDUCritical == null || fSP9080BDUCritical == 0)
            {
                fSP9080BDUCritical = 100.0f;
            }

            #endregion


            if (iCustomID == null)
            {
                iCustomID = CUSTOMID.OBDELIA;
            }

            // Both null and the empty string fall back to the default theme name, so the colour
            // lookup below never receives an empty name.
            if (sThemeColourName == null || sThemeColourName == "")
            {
                sThemeColourName = "OBDELIAGreen";
            }

            // The two built-in names map to fixed colours from AppResources. Any other name is
            // treated as a colour string and parsed.
            if (sThemeColourName == "OBDELIAGreen")
            {
                Application.Current.Resources["OBDELIAThemeColor"] = AppResources.OBDELIAGreenColor();
            }
            else if (sThemeColourName == "Renlemex Beck Blue")
            {
                Application.Current.Resources["OBDELIAThemeColor"] = AppResources.LorlaNiaBlueColor();
            }
            else
            {
                // ColorTypeConverter parses the invariant colour formats Xamarin.Forms accepts,
                // such as hex or a named colour. The value comes from App.SettingsData, not from
                // this instance, and a string it cannot parse raises an exception from the
                // converter.
                var colorConvertor = new ColorTypeConverter();
                Application.Current.Resources["OBDELIAThemeColor"] = colorConvertor.ConvertFromInvariantString(App.SettingsData.sThemeColourName);
            }

            #region FGA Layout Update Defaults
            // These defaults give the 13 readings positions 0 to 12 in a fixed order, starting
            // with Pressure and ending with Efficiency. Only rows that are null are filled, so
            // stored positions are kept.
            if (enumFGALayoutType == null)
            {
                enumFGALayoutType = FGALAYOUTTYPE.LIST;
            }
            if (enumFGALayoutFontSize == null)
            {
                enumFGALayoutFontSize = FGALAYOUTFONTSIZE.MEDIUM;
            }
            if (iFGALayoutRowPressure == null)
            {
                iFGALayoutRowPressure = 0;
            }
            if (iFGALayoutRowPressure2 == null)
            {
                iFGALayoutRowPressure2 = 1;
            }
            if (iFGALayoutRowCO == null)
            {
                iFGALayoutRowCO = 2;
            }
            if (iFGALayoutRowCO2 == null)
            {
                iFGALayoutRowCO2 = 3;
            }
            if (iFGALayoutRowRatio == null)
            {
                iFGALayoutRowRatio = 4;
            }
            if (iFGALayoutRowO2 == null)
            {
                iFGALayoutRowO2 = 5;
            }
            if (iFGALayoutRowNO == null)
            {
                iFGALayoutRowNO = 6;
            }
            if (iFGALayoutRowNOx == null)
            {
                iFGALayoutRowNOx = 7;
            }
            if (iFGALayoutRowXAir == null)
            {
                iFGALayoutRowXAir = 8;
            }
            if (iFGALayoutRowTemp1 == null)
            {
                iFGALayoutRowTemp1 = 9;
            }
            if (iFGALayoutRowTemp2 == null)
            {
                iFGALayoutRowTemp2 = 10;
            }
            if (iFGALayoutRowTempDiff == null)
            {
                iFGALayoutRowTempDiff = 11;
            }
            if (iFGALayoutRowEfficiency == null)
            {
                iFGALayoutRowEfficiency = 12;
            }
            // Must run after the null checks above, because ReOrderFGALayout casts each nullable
            // row to int, and a null row would throw InvalidOperationException.
            ReOrderFGALayout();

            // fga o2 and co2 dps
            if (enumFGAO2CO2DPs == null)
            {
                enumFGAO2CO2DPs = FGAO2CO2DPS.DP1;
            }

            #endregion
            if (iHighPressureUnits == null)
            {
                iHighPressureUnits = HIGHPRESSUREUNITS.PSI;
            }

            if (iCOUnits == null)
            {
                iCOUnits = CO_UNITS.PPM;
            }

            if (iEnthalpyUnits == null)
            {
                iEnthalpyUnits = ENTHALPYUNITS.BTU_lb;
            }

            if (iCoolAndHeatEnergyUnits == null)
            {
                iCoolAndHeatEnergyUnits = COOLANDHEAT_ENERGYUNITS.BTUH;
            }

            // Negative infinity, not 0, marks a target that was never set, since it is below every
            // finite temperature.
            if (dSuperheatTargetTemperatureDegsC == null)
            {
                dSuperheatTargetTemperatureDegsC = double.NegativeInfinity;
            }
            if (dSubcoolingTargetTemperatureDegsC == null)
            {
                dSubcoolingTargetTemperatureDegsC = double.NegativeInfinity;
            }

            if (iWorkingPressureStandard == null)
            {
                iWorkingPressureStandard = WORKINGPRESSURESTANDARD.BS6400;
            }

            // Null switches become false, so the ambient-air models start disabled on older rows.
            if (bAmbientAirSP1000Enabled == null)
            {
                bAmbientAirSP1000Enabled = false;
            }

            if (bAmbientAirSP700Enabled == null)
            {
                bAmbientAirSP700Enabled = false;
            }

            if (bAmbientAirSP597Enabled == null)
            {
                bAmbientAirSP597Enabled = false;
            }

            // MultiRoom

            if (sRoom1Name == "" || sRoom1Name == null)
            {
                sRoom1Name = "Room1";
            }

            if (sRoom2Name == "" || sRoom2Name == null)
            {
                sRoom2Name = "Room2";
            }

            if (sRoom3Name == "" || sRoom3Name == null)
            {
                sRoom3Name = "Room3";
            }

            if (sRoom4Name == "" || sRoom4Name == null)
            {
                sRoom4Name = "Room4";
            }
        }

        /// <summary>
        /// Renumbers the 13 reading rows to consecutive positions 0 to 12 and keeps their relative
        /// order. The method pairs each reading type with its current position, sorts by position,
        /// then hands out 0, 1, 2 in sorted order. OrderBy is a stable sort, so readings that share
        /// a position keep the order they were added in. For example, if Pressure and CO both sit
        /// at 0, Pressure stays 0, CO becomes 1, and the rest move down by one. Every row must be
        /// non-null before the call.
        /// </summary>
        public void ReOrderFGALayout()
        {
            FGALayoutModel fgaLayoutModel = new FGALayoutModel();
            // The list is filled in a fixed order. That order breaks ties between equal positions.
            List<FGALayoutModel> list = new List<FGALayoutModel>();
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.Pressure;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowPressure;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.Pressure2;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowPressure2;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.CO;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowCO;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.CO2;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowCO2;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.Ratio;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowRatio;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.O2;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowO2;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.NO;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowNO;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.NOx;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowNOx;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.XAir;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowXAir;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.Temp1;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowTemp1;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.Temp2;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowTemp2;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.TempDiff;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowTempDiff;
            list.Add(fgaLayoutModel);
            fgaLayoutModel = new FGALayoutModel();
            fgaLayoutModel.enumID = FGAREADINGTYPE.Efficiency;
            fgaLayoutModel.iOrder = (int)iFGALayoutRowEfficiency;
            list.Add(fgaLayoutModel);
            // The next position to hand out. It goes up once per item, so the results are exactly
            // 0 to 12.
            int iNewOrderVal = 0;
            // Each sorted item writes its new position back to the row property for its reading
            // type.
            foreach (var item in list.OrderBy(n => n.iOrder))
            {
                if (item.enumID == FGAREADINGTYPE.Pressure)
                {
                    iFGALayoutRowPressure = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.Pressure2)
                {
                    iFGALayoutRowPressure2 = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.CO)
                {
                    iFGALayoutRowCO = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.CO2)
                {
                    iFGALayoutRowCO2 = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.Ratio)
                {
                    iFGALayoutRowRatio = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.O2)
                {
                    iFGALayoutRowO2 = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.NO)
                {
                    iFGALayoutRowNO = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.NOx)
                {
                    iFGALayoutRowNOx = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.XAir)
                {
                    iFGALayoutRowXAir = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.Temp1)
                {
                    iFGALayoutRowTemp1 = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.Temp2)
                {
                    iFGALayoutRowTemp2 = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.TempDiff)
                {
                    iFGALayoutRowTempDiff = iNewOrderVal;
                }
                else if (item.enumID == FGAREADINGTYPE.Efficiency)
                {
                    iFGALayoutRowEfficiency = iNewOrderVal;
                }

                iNewOrderVal += 1;
            }
        }


        #region Helper Methods

        /// <summary>
        /// Not stored. It indexes FuelTypeModel.All with iFuelType each time it is read.
        /// </summary>
        [Ignore]
        public FuelTypeModel SelectedFuelType
        {
            get
            {
                return FuelTypeModel.All[iFuelType];
            }
        }

        /// <summary>
        /// Not stored. It looks the refrigerant up by iRefrigerantType on every read and returns a
        /// new default RefrigerantTypeModel when the lookup gives null, so callers never get null.
        /// </summary>
        [Ignore]
        public RefrigerantTypeModel SelectedRefrigerantType
        {
            get
            {
                RefrigerantTypeModel refTypeModel = App.RefrigerantsDB.GetItem(iRefrigerantType);
                if(refTypeModel == null)
                {
                    refTypeModel = new RefrigerantTypeModel();
                }
                return refTypeModel;
            }
        }

        /// <summary>
        /// The label bound in views. Set only raises PropertyChanged when the value actually
        /// changes.
        /// </summary>
        [Ignore]
        public string sCoolAndHeatEnergyUnits
        {
            get
            {
                return _sCoolAndHeatEnergyUnits;
            }
            set
            {
                Set(ref _sCoolAndHeatEnergyUnits, value);
            }
        }

        /// <summary>
        /// A BTU/h choice gives a factor of 1. Any other value, including null, gives the kW label
        /// and 3412.142, the number of BTU/h in 1 kW.
        /// </summary>
        public void UpdateCoolAndHeatEnergyUnits()
        {
            if (iCoolAndHeatEnergyUnits == COOLANDHEAT_ENERGYUNITS.BTUH)
            {
                sCoolAndHeatEnergyUnits = EnumExtensions.Description(COOLANDHEAT_ENERGYUNITS.BTUH);
                fCoolAndHeatEnergyUnitsMultiplierFromBTUh = 1;
            }
            else
            {
                sCoolAndHeatEnergyUnits = EnumExtensions.Description(COOLANDHEAT_ENERGYUNITS.KW);
                fCoolAndHeatEnergyUnitsMultiplierFromBTUh = 3412.142f;
            }
        }

        /// <summary>
        /// Divides rather than multiplies, because the factor holds BTU/h per kW. Example with kW
        /// selected: 34121.42 / 3412.142 = 10 kW. With BTU/h selected the value passes through
        /// unchanged.
        /// </summary>
        public double ConvertBTUhToCurrentUnits(double adBTUh)
        {
            return adBTUh / fCoolAndHeatEnergyUnitsMultiplierFromBTUh;
        }


        [Ignore]
        public string sEnthalpyUnits
        {
            get
            {
                return _sEnthalpyUnits;
            }
            set
            {
                Set(ref _sEnthalpyUnits, value);
            }
        }

        /// <summary>
        /// Any choice other than BTU/lb, null included, selects kJ/kg. That choice sets both a
        /// scale of 2.326 and an offset of 7.686, which ConvertBTUlbToCurrentUnits subtracts before
        /// scaling.
        /// </summary>
        public void UpdateEnthalpyUnits()
        {
            if (iEnthalpyUnits == ENTHALPYUNITS.BTU_lb)
            {
                sEnthalpyUnits = EnumExtensions.Description(ENTHALPYUNITS.BTU_lb);
                fEnthalpyUnitsMultiplierFromBTUlb = 1;
                fEnthalpyUnitsAdderFromBTUlb = 0;
            }
            else
            {
                sEnthalpyUnits = EnumExtensions.Description(ENTHALPYUNITS.kJ_kg);
                fEnthalpyUnitsMultiplierFromBTUlb = 2.326f;
                fEnthalpyUnitsAdderFromBTUlb = 7.686f;
            }
        }

        /// <summary>
        /// Subtracts the offset first and then scales. Example: (20 - 7.686) * 2.326 gives about
        /// 28.64 kJ/kg. With BTU/lb selected, the value passes through unchanged.
        /// </summary>
        public double ConvertBTUlbToCurrentUnits(double adBTUlb)
        {
            return (adBTUlb - fEnthalpyUnitsAdderFromBTUlb) * fEnthalpyUnitsMultiplierFromBTUlb;
        }

        /// <summary>
        /// Reverses ConvertBTUlbToCurrentUnits by dividing first and then adding the offset: 28.64
        /// / 2.326 + 7.686 gives about 20 BTU/lb. With BTU/lb selected it passes the value through
        /// unchanged, so it only converts when kJ/kg is the current unit.
        /// </summary>
        public double ConvertKJKGToBTUlb(double adKJKG)
        {
            return (adKJKG / fEnthalpyUnitsMultiplierFromBTUlb) + fEnthalpyUnitsAdderFromBTUlb;
        }








        [Ignore]
        public string sTemperatureUnits
        {
            get
            {
                return _sTemperatureUnits;
            }
            set
            {
                Set(ref _sTemperatureUnits, value);
            }
        }

        /// <summary>
        /// Anything other than DegC selects Fahrenheit, with 1.8 and 32.
        /// </summary>
        public void UpdateTemperatureUnits()
        {
            if (iTemperatureUnits == TEMPERATUREUNITS.DegC)
            {
                sTemperatureUnits = EnumExtensions.Description(TEMPERATUREUNITS.DegC);
                fTemperatureUnitsMultiplierFromDegC = 1;
                fTemperatureUnitsAdderFromDegC = 0;
            }
            else
            {
                sTemperatureUnits = EnumExtensions.Description(TEMPERATUREUNITS.DegF);
                fTemperatureUnitsMultiplierFromDegC = 1.8f;
                fTemperatureUnitsAdderFromDegC = 32;
            }
        }

        /// <summary>
        /// Example: 20 °C with Fahrenheit selected gives 20 * 1.8 + 32 = 68 °F.
        /// </summary>
        public double ConvertDegCToCurrentUnits(double adDegC)
        {
            return (adDegC * fTemperatureUnitsMultiplierFromDegC) + fTemperatureUnitsAdderFromDegC;
        }
        /// <summary>
        /// Use this for temperature differences, which only scale and skip the 32 offset. A 10 °C
        /// difference becomes 18 °F, not 50.
        /// </summary>
        public double ConvertDegCDifferenceToCurrentUnits(double adDegCDifference)
        {
            return (adDegCDifference * fTemperatureUnitsMultiplierFromDegC);
        }

        /// <summary>
        /// Uses fixed constants and does not read the selected unit. For example, 68 °F gives 20
        /// °C.
        /// </summary>
        public double ConvertDegFToDegC(double adDegF)
        {
            return (adDegF - 32.0) / 1.8;
        }

        /// <summary>
        /// The difference version with no offset: an 18 °F difference becomes 10 °C.
        /// </summary>
        public double ConvertDegFToDegCDifference(double adDegF)
        {
            return adDegF / 1.8;
        }

        /// <summary>
        /// Normalises a device reading to Celsius. Celsius readings pass through, Fahrenheit
        /// readings go through ConvertDegFToDegC, and any other unit gives 0.
        /// </summary>
        public double ConvertToDegC(TEMPERATUREUNITS aiTemperatureUnitsFromDevice, double adTemperatureValueinDeviceUnits)
        {
            if (aiTemperatureUnitsFromDevice == TEMPERATUREUNITS.DegC)
            {
                return adTemperatureValueinDeviceUnits;
            }
            else if (aiTemperatureUnitsFromDevice == TEMPERATUREUNITS.DegF)
            {
                return ConvertDegFToDegC(adTemperatureValueinDeviceUnits);
            }
            return 0;
        }

        [Ignore]
        public string sPressureUnits
        {
            get
            {
                return _sPressureUnits;
            }
            set
            {
                Set(ref _sPressureUnits, value);
            }
        }
        /// <summary>
        /// Converts a device reading to mbar with the fixed to-mbar factor for its unit. For
        /// example, 10 inH2O gives about 24.91 mbar. A unit not listed gives 0. The stored display
        /// unit is not used here.
        /// </summary>
        public double ConvertTomBar(PRESSUREUNITS aiPressureUnitsFromDevice, double adPressureValueinDeviceUnits)
        {
            if (aiPressureUnitsFromDevice == PRESSUREUNITS.MBAR)
            {
                return adPressureValueinDeviceUnits;
            }
            else if (aiPressureUnitsFromDevice == PRESSUREUNITS.INH2O)
            {
                return adPressureValueinDeviceUnits * fPressureUnitsMultiplierFromINH20toMBar;
            }
            else if (aiPressureUnitsFromDevice == PRESSUREUNITS.MMH2O)
            {
                return adPressureValueinDeviceUnits * fPressureUnitsMultiplierFromMMH20toMBar;
            }
            else if (aiPressureUnitsFromDevice == PRESSUREUNITS.MH2O)
            {
                return adPressureValueinDeviceUnits * fPressureUnitsMultiplierFromMH20toMBar;
            }
            else if (aiPressureUnitsFromDevice == PRESSUREUNITS.KPA)
            {
                return adPressureValueinDeviceUnits * fPressureUnitsMultiplierFromKPAtoMBar;
            }
            else if (aiPressureUnitsFromDevice == PRESSUREUNITS.HPA)
            {
                return adPressureValueinDeviceUnits * fPressureUnitsMultiplierFromHPAtoMBar;
            }
            else if (aiPressureUnitsFromDevice == PRESSUREUNITS.PSI)
            {
                return adPressureValueinDeviceUnits * fPressureUnitsMultiplierFromPSItoMBar;
            }
            else if (aiPressureUnitsFromDevice == PRESSUREUNITS.INHG)
            {
                return adPressureValueinDeviceUnits * fPressureUnitsMultiplierFromINHGtoMBar;
            }
            else if (aiPressureUnitsFromDevice == PRESSUREUNITS.MMHG)
            {
                return adPressureValueinDeviceUnits * fPressureUnitsMultiplierFromMMHGtoMBar;
            }
            return 0;
        }
        /// <summary>
        /// Stores the inverse of the to-mBar factor, so mBar times this factor gives the chosen
        /// unit.
        /// </summary>
        public void UpdatePressureUnits()
        {
            // Example: with PSI selected the factor is 1 / 68.9475708 ≈ 0.0145, so 1013.25 mbar
            // shows as about 14.70 psi.
            if (iPressureUnits == PRESSUREUNITS.MBAR)
            {
                sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.MBAR);
                fPressureUnitsMultiplierFromMBar = 1;
            }
            else if (iPressureUnits == PRESSUREUNITS.INH2O)
            {
                sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.INH2O);
                fPressureUnitsMultiplierFromMBar = (1 / fPressureUnitsMultiplierFromINH20toMBar);
            }
            else if (iPressureUnits == PRESSUREUNITS.MMH2O)
            {
                sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.MMH2O);
                fPressureUnitsMultiplierFromMBar = (1 / fPressureUnitsMultiplierFromMMH20toMBar);
            }
            else if (iPressureUnits == PRESSUREUNITS.MH2O)
            {
                sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.MH2O);
                fPressureUnitsMultiplierFromMBar = (1 / fPressureUnitsMultiplierFromMH20toMBar);
            }
            else if (iPressureUnits == PRESSUREUNITS.KPA)
            {
                sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.KPA);
                fPressureUnitsMultiplierFromMBar = (1 / fPressureUnitsMultiplierFromKPAtoMBar);
            }
            else if (iPressureUnits == PRESSUREUNITS.HPA)
            {
                sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.HPA);
                fPressureUnitsMultiplierFromMBar = (1 / fPressureUnitsMultiplierFromHPAtoMBar);
            }
            else if (iPressureUnits == PRESSUREUNITS.PSI)
            {
                sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.PSI);
                fPressureUnitsMultiplierFromMBar = (1 / fPressureUnitsMultiplierFromPSItoMBar);
            }
            else if (iPressureUnits == PRESSUREUNITS.INHG)
            {
                sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.INHG);
                fPressureUnitsMultiplierFromMBar = (1 / fPressureUnitsMultiplierFromINHGtoMBar);
            }
            else
            {
                // The else branch covers MMHG and any value not matched above.
                sPressureUnits = EnumExtensions.Description(PRESSUREUNITS.MMHG);
                fPressureUnitsMultiplierFromMBar = (1 / fPressureUnitsMultiplierFromMMHGtoMBar);
            }
        }

        [Ignore]
        public string sHighPressureUnits
        {
            get
            {
                return _sHighPressureUnits;
            }
            set
            {
                Set(ref _sHighPressureUnits, value);
            }
        }
        /// <summary>
        /// The factor turns psi into the selected high-pressure unit. For example, 100 psi is about
        /// 6.895 bar, 689.5 kPa or 0.6895 MPa. Any value not matched, null included, falls through
        /// to mmHg.
        /// </summary>
        public void UpdateHighPressureUnits()
        {
            if (iHighPressureUnits == HIGHPRESSUREUNITS.PSI)
            {
                sHighPressureUnits = EnumExtensions.Description(HIGHPRESSUREUNITS.PSI);
                fHighPressureUnitsMultiplierFromPSI = 1;
            }
            else if (iHighPressureUnits == HIGHPRESSUREUNITS.BAR)
            {
                sHighPressureUnits = EnumExtensions.Description(HIGHPRESSUREUNITS.BAR);
                fHighPressureUnitsMultiplierFromPSI = (1.0f / 14.503774f);  // conversion multiplier 1psi = 0.0689475729bar, hence inverse
            }
            else if (iHighPressureUnits == HIGHPRESSUREUNITS.MPA)
            {
                sHighPressureUnits = EnumExtensions.Description(HIGHPRESSUREUNITS.MPA);
                fHighPressureUnitsMultiplierFromPSI = (0.0068947575f);  // conversion multiplier 1psi = 0.0068947575Mpa
            }
            else if (iHighPressureUnits == HIGHPRESSUREUNITS.KPA)
            {
                sHighPressureUnits = EnumExtensions.Description(HIGHPRESSUREUNITS.KPA);
                fHighPressureUnitsMultiplierFromPSI = (6.8947573f);  // conversion multiplier 1psi = 6.89475729Kpa
            }
            else if (iHighPressureUnits == HIGHPRESSUREUNITS.INHG)
            {
                sHighPressureUnits = EnumExtensions.Description(HIGHPRESSUREUNITS.INHG);
                fHighPressureUnitsMultiplierFromPSI = (2.0360208f);  // conversion multiplier 1inHg = 0.491154064psi, hence inverse
            }
            else
            {
                // Example: 10 psi * 51.714924 ≈ 517.15 mmHg.
                sHighPressureUnits = EnumExtensions.Description(HIGHPRESSUREUNITS.MMHG);
                fHighPressureUnitsMultiplierFromPSI = (51.714924f);  // conversion multiplier 1psi = 51.714924 mmHg
            }
        }

        [Ignore]
        public string sLengthUnits
        {
            get
            {
                return _sLengthUnits;
            }
            set
            {
                Set(ref _sLengthUnits, value);
            }
        }

        /// <summary>
        /// The factor turns centimetres into the selected unit. For example, 254 cm * 0.3937008 =
        /// 100 in, and 250 cm gives 2.5 m. Any unmatched value is treated as feet, where 30.48 cm
        /// gives about 1 ft.
        /// </summary>
        public void UpdateLengthUnits()
        {
            if (iLengthUnits == LENGTHUNITS.CM)
            {
                sLengthUnits = EnumExtensions.Description(LENGTHUNITS.CM);
                fLengthUnitsMultiplierFromCM = 1;
            }
            else if (iLengthUnits == LENGTHUNITS.M)
            {
                sLengthUnits = EnumExtensions.Description(LENGTHUNITS.M);
                fLengthUnitsMultiplierFromCM = (0.010000001f);
            }
            else if (iLengthUnits == LENGTHUNITS.INCH)
            {
                sLengthUnits = EnumExtensions.Description(LENGTHUNITS.INCH);
                fLengthUnitsMultiplierFromCM = (0.3937008f);
            }
            else
            {
                sLengthUnits = EnumExtensions.Description(LENGTHUNITS.FEET);
                fLengthUnitsMultiplierFromCM = (0.0328084f);
            }
        }

        [Ignore]
        public string sVolumeFlowUnits
        {
            get
            {
                return _sVolumeFlowUnits;
            }
            set
            {
                Set(ref _sVolumeFlowUnits, value);
            }
        }

        /// <summary>
        /// There are only two branches. Any other value leaves the label and factor as they were
        /// before the call.
        /// </summary>
        public void UpdateVolumeFlowUnits()
        {
            if (iVolumeFlowUnits == VOLUMEFLOWUNITS.CFM)
            {
                sVolumeFlowUnits = EnumExtensions.Description(VOLUMEFLOWUNITS.CFM);
                fVolumeFlowUnitsMultiplierFromCFM = 1;
            }
            else if (iVolumeFlowUnits == VOLUMEFLOWUNITS.CMM)
            {
                sVolumeFlowUnits = EnumExtensions.Description(VOLUMEFLOWUNITS.CMM);
                // Multiplying by this factor turns ft³/min into m³/min: 100 CFM gives about 2.83.
                fVolumeFlowUnitsMultiplierFromCFM = (0.028316846f);
            }
        }

        [Ignore]
        public string sAirVelocityUnits
        {
            get
            {
                return _sAirVelocityUnits;
            }
            set
            {
                Set(ref _sAirVelocityUnits, value);
            }
        }

        /// <summary>
        /// The factor turns m/s into the selected unit. For example, 5 m/s gives 18 km/h, about
        /// 11.18 mph or about 984 ft/min. Any unmatched value selects knots, about 9.72 for the
        /// same 5 m/s.
        /// </summary>
        public void UpdateAirVelocityUnits()
        {
            if (iAirVelocityUnits == AIR_VELOCITYUNITS.MS)
            {
                sAirVelocityUnits = EnumExtensions.Description(AIR_VELOCITYUNITS.MS);
                fAirVelocityUnitsMultiplierFromMS = 1;
            }
            else if (iAirVelocityUnits == AIR_VELOCITYUNITS.KPH)
            {
                sAirVelocityUnits = EnumExtensions.Description(AIR_VELOCITYUNITS.KPH);
                fAirVelocityUnitsMultiplierFromMS = (3.6f);
            }
            else if (iAirVelocityUnits == AIR_VELOCITYUNITS.MPH)
            {
                sAirVelocityUnits = EnumExtensions.Description(AIR_VELOCITYUNITS.MPH);
                fAirVelocityUnitsMultiplierFromMS = (2.2369363f);
            }
            else if (iAirVelocityUnits == AIR_VELOCITYUNITS.FPM)
            {
                sAirVelocityUnits = EnumExtensions.Description(AIR_VELOCITYUNITS.FPM);
                fAirVelocityUnitsMultiplierFromMS = (196.85039f);
            }
            else
            {
                sAirVelocityUnits = EnumExtensions.Description(AIR_VELOCITYUNITS.KNOTS);
                fAirVelocityUnitsMultiplierFromMS = (1.9438444f);
            }
        }

        [Ignore]
        public string sVibrationVelocityUnits
        {
            get
            {
                return _sVibrationVelocityUnits;
            }
            set
            {
                Set(ref _sVibrationVelocityUnits, value);
            }
        }

        /// <summary>
        /// Any choice other than mm/s selects in/s.
        /// </summary>
        public void UpdateVibrationVelocityUnits()
        {
            if (iVibrationVelocityUnits == VIBRATION_VELOCITYUNITS.MMS)
            {
                sVibrationVelocityUnits = EnumExtensions.Description(VIBRATION_VELOCITYUNITS.MMS);
                fVibrationVelocityUnitsMultiplierFromMMS = 1;
            }
            else
            {
                sVibrationVelocityUnits = EnumExtensions.Description(VIBRATION_VELOCITYUNITS.INCHS);
                // 1000 / 25400 ≈ 0.03937 in/s per mm/s, so 4.5 mm/s shows as about 0.177 in/s.
                fVibrationVelocityUnitsMultiplierFromMMS = (1000.0f / 25400.0f);
            }
        }


        [Ignore]
        public string sCOUnits
        {
            get
            {
                return _sCOUnits;
            }
            set
            {
                Set(ref _sCOUnits, value);
            }
        }
        /// <summary>
        /// Any choice other than PPM, null included, selects percent with a factor of 0.0001.
        /// </summary>
        public void UpdateCOUnits()
        {
            if (iCOUnits == CO_UNITS.PPM)
            {
                sCOUnits = EnumExtensions.Description(CO_UNITS.PPM);
                fCOUnitsMultiplierFromPPM = 1;
            }
            else
            {
                sCOUnits = EnumExtensions.Description(CO_UNITS.PERCENT);
                fCOUnitsMultiplierFromPPM = (100.0f / 1000000.0f);
            }
        }
        /// <summary>
        /// Reads the unit from its argument, not from iCOUnits or the stored factor, so the caller
        /// decides the output unit. Example: 2000 ppm as percent gives 0.2.
        /// </summary>
        public double ConvertPPMToCurrentUnits(double adPPM, CO_UNITS aPassedInCOUnits)
        {
            if (aPassedInCOUnits == CO_UNITS.PPM)
            {
                return adPPM;
            }
            else
            {
                return adPPM * (100.0f / 1000000.0f);
            }
        }

        /// <summary>
        /// The inverse of the percent conversion: 0.2 % gives 2000 ppm. It does not depend on the
        /// selected unit.
        /// </summary>
        public double ConvertPercentToPPM(double adPercent)
        {
            return adPercent * 10000.0;
        }

        /// <summary>
        /// Refreshes every label and factor from the stored unit enums. Call it after loading or
        /// changing units, since conversions read the factors and not the enums. Volume flow keeps
        /// its previous factor when the stored value matches neither of its two branches.
        /// </summary>
        public void UpdateAllUnits()
        {
            UpdateTemperatureUnits();
            UpdateEnthalpyUnits();
            UpdateCoolAndHeatEnergyUnits();
            UpdatePressureUnits();
            UpdateHighPressureUnits();
            UpdateLengthUnits();
            UpdateVolumeFlowUnits();
            UpdateAirVelocityUnits();
            UpdateVibrationVelocityUnits();
            UpdateCOUnits();
        }
        #endregion
    }
}
