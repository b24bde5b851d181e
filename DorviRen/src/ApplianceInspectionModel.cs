/*
 * Holds one appliance's gas inspection entry, stored as a row of tblApplianceInspections through
 * sqlite-net, and builds the labelled text lines used to present it. The constructor calls
 * ClearDetails, which puts every stored field into its unset state: empty strings, NOTSET enum
 * values, zeros, and negative infinity for the CO, CO2 and O2 readings. The [Ignore] properties
 * are not stored; each is worked out on every read from the stored fields, so it reflects whatever
 * those fields hold at that moment. iOrderBy numbers the section headings, and the CO and CO2
 * readings feed both their own lines and the CO/CO2 ratio line.
 */
using GalaSoft.MvvmLight;
using System;
using SQLite;
using System.ComponentModel;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;

using DorviRen.Resources.Enums;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Microsoft.Identity.Client;
using Microsoft.Identity;
using Dropbox.Api;
using System.Net.Http;
using System.Net.Http.Headers;

namespace DorviRen
{
    /// <summary>
    /// Stored fields are plain auto-properties, so although the class derives from MvvmLight's
    /// ViewModelBase, assigning one raises no PropertyChanged event, and the derived text
    /// properties are not announced as changed either.
    /// </summary>
    [Table("tblApplianceInspections")]
    public class ApplianceInspectionModel: ViewModelBase
    {
        public ApplianceInspectionModel()
        {
            ClearDetails();
        }

        /// <summary>
        /// Resets every stored field to its unset value; the derived properties need no reset
        /// because they are computed on read. guidItemID becomes Guid.Empty, so a caller has to
        /// give the row its own ID before inserting it, since a primary key cannot be shared
        /// between rows.
        /// </summary>
        public void ClearDetails()
        {
            guidItemID = Guid.Empty;
            guidParentID = Guid.Empty;

            iOrderBy = 0;

            sType = "";
            sLocation = "";
            sManufacturer = "";
            sModel = "";
            sGCNumber = "";
            sSerialNumber = "";
            sNotes = "";

            // NOTSET is the unset value for every enum field; its Description() text is what the
            // matching display line shows until a real answer is set.
            enumOwnedByLandlord = YESNO.NOTSET;
            enumApplianceInspected = YESNO.NOTSET;
            enumFlueType = FLUETYPENA.NOTSET;

            enumOperatingPressureOrHeatInput = OPERATINGPRESSUREORHEATINPUT.NOTSET;
            dOperatingPressureOrHeatInputReading = 0;
            enumSafetyDevicesOperatingCorrectly = YESNONA.NOTSET;
            enumSatisfactoryVentilation = YESNONA.NOTSET;
            enumVisualConditionOfFlue = YESNONA.NOTSET;
            enumTerminationSatisfactory = YESNONA.NOTSET;
            enumFluePerformanceChecks = PASSFAILNA.NOTSET;
            enumWasApplianceServiced = YESNO.NOTSET;
            enumIsApplianceSafeToUse = YESNO.NOTSET;

            iFuelType = 0;
            sFuelType = "";

            // Negative infinity marks a gas reading that has not been taken; the display
            // properties test Double.IsInfinity and show ---- instead of a number, so zero stays
            // usable as a real reading.
            dCOMinReadingPPM = double.NegativeInfinity;
            dCO2MinReadingPercent = double.NegativeInfinity;
            sRatioCOAirFreeMinTitle = "";
            sRatioMinReading = "";
            dO2MinReadingPercent = double.NegativeInfinity;
            // Efficiency readings have no such marker and start at 0.
            iEfficiencyMinReading = 0;
            sEfficiencyMinReadingTitle = "";
            sEfficiencyMinReadingValue = "";

            dCOMaxReadingPPM = double.NegativeInfinity;
            dCO2MaxReadingPercent = double.NegativeInfinity;
            sRatioCOAirFreeMaxTitle = "";
            sRatioMaxReading = "";
            dO2MaxReadingPercent = double.NegativeInfinity;
            iEfficiencyMaxReading = 0;
            sEfficiencyMaxReadingTitle = "";
            sEfficiencyMaxReadingValue = "";

            dCONormalReadingPPM = double.NegativeInfinity;
            dCO2NormalReadingPercent = double.NegativeInfinity;
            sRatioCOAirFreeNormalTitle = "";
            sRatioNormalReading = "";
            dO2NormalReadingPercent = double.NegativeInfinity;
            iEfficiencyNormalReading = 0;
            sEfficiencyNormalReadingTitle = "";
            sEfficiencyNormalReadingValue = "";

            // Free-text action fields start empty; their headings, sDefectsIdentifiedTitle and
            // sRemedialActionTakenTitle, are fixed strings.
            sDefectsIdentified = "";
            sRemedialActionTaken = "";
            enumHasWarningAdviceNoticeBeenIssued = YESNO.NOTSET;
        }

        /// <summary>
        /// Primary key of the row; ClearDetails leaves it as Guid.Empty.
        /// </summary>
        [PrimaryKey]
        public Guid guidItemID
        {
            get;
            set;
        }
        /// <summary>
        /// Refers to an owning record; within this class it is only stored and cleared, never read.
        /// </summary>
        public Guid guidParentID
        {
            get;
            set;
        }

        /// <summary>
        /// Zero-based position of the appliance; every section heading shows it plus one, so
        /// iOrderBy 0 gives APPLIANCE DETAILS (1).
        /// </summary>
        public int iOrderBy
        { 
            get; 
            set; 
        }

        public string sType
        { 
            get; 
            set; 
        }
        public string sLocation
        {
            get;
            set;
        }
        public string sManufacturer
        {
            get;
            set;
        }
        public string sModel
        {
            get;
            set;
        }
        public string sGCNumber
        {
            get;
            set;
        }
        public string sSerialNumber
        {
            get;
            set;
        }
        public string sNotes
        {
            get;
            set;
        }

        public YESNO enumOwnedByLandlord
        {
            get;
            set;
        }
        public YESNO enumApplianceInspected
        {
            get;
            set;
        }
        public FLUETYPENA enumFlueType
        {
            get;
            set;
        }

        public OPERATINGPRESSUREORHEATINPUT enumOperatingPressureOrHeatInput 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// Its unit depends on enumOperatingPressureOrHeatInput: mbar when that is
        /// OPERATINGPRESSURE, kW/h when HEATINPUT, as sOperatingPressureOrHeatInput formats it.
        /// </summary>
        public double dOperatingPressureOrHeatInputReading 
        { 
            get; 
            set; 
        }
        public YESNONA enumSafetyDevicesOperatingCorrectly
        {
            get;
            set;
        }
        public YESNONA enumSatisfactoryVentilation
        {
            get;
            set;
        }
        public YESNONA enumVisualConditionOfFlue
        {
            get;
            set;
        }
        public YESNONA enumTerminationSatisfactory
        {
            get;
            set;
        }
        public PASSFAILNA enumFluePerformanceChecks
        {
            get;
            set;
        }
        public YESNO enumWasApplianceServiced 
        { 
            get; 
            set; 
        }

        public YESNO enumIsApplianceSafeToUse 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// iFuelType and sFuelType are stored side by side; only sFuelType is shown, through
        /// sFuelTypeTitle.
        /// </summary>
        public int iFuelType
        {
            get;
            set;
        }
        public string sFuelType
        {
            get;
            set;
        }
        public double dCOMinReadingPPM
        {
            get;
            set;
        }
        public double dCO2MinReadingPercent
        {
            get;
            set;
        }
        /// <summary>
        /// The ratio title and reading strings are stored as given; the ratio lines built below are
        /// recomputed from the CO and CO2 doubles rather than read from these strings.
        /// </summary>
        public string sRatioCOAirFreeMinTitle
        {
            get;
            set;
        }
        public string sRatioMinReading
        {
            get;
            set;
        }
        public double dO2MinReadingPercent
        {
            get;
            set;
        }
        public int iEfficiencyMinReading
        {
            get;
            set;
        }
        public string sEfficiencyMinReadingTitle
        {
            get;
            set;
        }
        public string sEfficiencyMinReadingValue
        {
            get;
            set;
        }

        public double dCOMaxReadingPPM
        {
            get;
            set;
        }
        public double dCO2MaxReadingPercent
        {
            get;
            set;
        }
        public string sRatioCOAirFreeMaxTitle
        {
            get;
            set;
        }
        public string sRatioMaxReading
        {
            get;
            set;
        }
        public double dO2MaxReadingPercent
        {
            get;
            set;
        }
        public int iEfficiencyMaxReading
        {
            get;
            set;
        }
        public string sEfficiencyMaxReadingTitle
        {
            get;
            set;
        }
        public string sEfficiencyMaxReadingValue
        {
            get;
            set;
        }
        public double dCONormalReadingPPM
        {
            get;
            set;
        }
        public double dCO2NormalReadingPercent
        {
            get;
            set;
        }
        public string sRatioCOAirFreeNormalTitle
        {
            get;
            set;
        }
        public string sRatioNormalReading
        {
            get;
            set;
        }
        public double dO2NormalReadingPercent
        {
            get;
            set;
        }
        public int iEfficiencyNormalReading
        {
            get;
            set;
        }
        public string sEfficiencyNormalReadingTitle
        {
            get;
            set;
        }
        public string sEfficiencyNormalReadingValue
        {
            get;
            set;
        }

        public string sDefectsIdentified
        {
            get;
            set;
        }
        public string sRemedialActionTaken
        {
            get;
            set;
        }
        public YESNO enumHasWarningAdviceNoticeBeenIssued
        {
            get;
            set;
        }

        /// <summary>
        /// [Ignore] keeps sqlite-net from creating a column for this property, as it does for each
        /// computed property marked with it below.
        /// </summary>
        [Ignore]
        public string sApplianceDetailsTitle
        {
            get { return "APPLIANCE DETAILS (" + (iOrderBy + 1) + ")"; }
        }
        [Ignore]
        public string sApplianceLocation
        {
            get { return "Location: " + sLocation; }
        }
        [Ignore]
        public string sApplianceType
        {
            get { return "Type: " + sType; }
        }
        [Ignore]
        public string sApplianceManufacturer
        {
            get { return "Manufacturer: " + sManufacturer; }
        }
        [Ignore]
        public string sApplianceModel
        {
            get { return "Model: " + sModel; }
        }
        [Ignore]
        public string sApplianceOwnedByLandlord
        {
            // Enum-backed lines append the value's Description() text after a fixed label.
            get { return "Owned by Landlord: " + enumOwnedByLandlord.Description(); }
        }
        [Ignore]
        public string sApplianceInspected
        {
            get { return "Appliance Inspected: " + enumApplianceInspected.Description(); }
        }
        [Ignore]
        public string sApplianceFlueType
        {
            get { return "Flue Type: " + enumFlueType.Description(); }
        }

        [Ignore]
        public string sInspectionDetailsTitle
        {
            // The inspection, combustion and actions headings carry the same one-based number, so
            // all sections of one appliance match.
            get { return "INSPECTION DETAILS (" + (iOrderBy + 1) + ")"; }
        }
        [Ignore]
        public string sOperatingPressureOrHeatInput
        {
            get
            {
                // Picks the label and unit from the reading type. Operating pressure under 30 in
                // magnitude gets two decimals, so 20.456 shows as 20.46 mbars, while 30 and above
                // gets one, so 35 shows as 35.0 mbars. Heat input always gets one decimal; any
                // other enum value, NOTSET included, gives the Not Set text and ignores the
                // reading.
                switch(enumOperatingPressureOrHeatInput)
                {
                    case OPERATINGPRESSUREORHEATINPUT.OPERATINGPRESSURE:
                        if (Math.Abs(dOperatingPressureOrHeatInputReading) < 30) return string.Format("Operating Pressure: {0:F2} mbars", dOperatingPressureOrHeatInputReading);
                        else return string.Format("Operating Pressure: {0:F1} mbars", dOperatingPressureOrHeatInputReading);
                    case OPERATINGPRESSUREORHEATINPUT.HEATINPUT:
                        return string.Format("Heat Input: {0:F1} kW/h", dOperatingPressureOrHeatInputReading);
                    default:
                        return "Operating Pressure/HeatInput: Not Set";
                }
            }
        }
        [Ignore]
        public string sSafetyDevicesOperatingCorrectlyTitle
        {
            get { return "Safety Devices Operating Correctly: " + enumSafetyDevicesOperatingCorrectly.Description(); }
        }
        [Ignore]
        public string sSatisfactoryVentilationTitle
        {
            get { return "Satisfactory Ventilation: " + enumSatisfactoryVentilation.Description(); }
        }
        [Ignore]
        public string sVisualConditionOfFlueTitle
        {
            get { return "Visual Condition of Flue: " + enumVisualConditionOfFlue.Description(); }
        }
        [Ignore]
        public string sTerminationSatisfactoryTitle
        {
            get { return "Termination Satisfactory: " + enumTerminationSatisfactory.Description(); }
        }
        [Ignore]
        public string sFluePerformanceChecksTitle
        {
            get { return "Flue Performance Checks: " + enumFluePerformanceChecks.Description(); }
        }
        [Ignore]
        public string sWasApplianceServicedTitle
        {
            get { return "Was Appliance Serviced: " + enumWasApplianceServiced.Description(); }
        }
        [Ignore]
        public string sIsApplianceSafeToUseTitle
        {
            get { return "Is Appliance Safe to Use: " + enumIsApplianceSafeToUse.Description(); }
        }

        [Ignore]
        public string sCombustionAnalysisReadingTitle
        {
            get { return "COMBUSTION ANALYSIS READING (" + (iOrderBy + 1) + ")"; }
        }
        /// <summary>
        /// Fixed headings for the Min, Max and Ign reading columns; they do not depend on any
        /// field.
        /// </summary>
        [Ignore]
        public string sReading1MinTitle
        {
            get { return "Reading 1/Min"; }
        }
        [Ignore]
        public string sReading2MaxTitle
        {
            get { return "Reading 2/Max"; }
        }
        [Ignore]
        public string sReading3IgnTitle
        {
            get { return "Reading 3/Ign"; }
        }
        [Ignore]
        public string sFuelTypeTitle
        {
            // Shows sFuelType as stored; an empty string leaves just the label.
            get { return "Fuel Type: " + sFuelType; }
        }
        [Ignore]
        public string sCOReading1
        {
            get 
            {
                // IsInfinity is true for the negative infinity set by ClearDetails, and for
                // positive infinity too, giving ----; any finite value, zero included, is printed
                // rounded to whole PPM, so 49.6 shows as 50 PPM.
                if (Double.IsInfinity(dCOMinReadingPPM)) return "Carbon Monoxide (CO): ----";
                else return string.Format("Carbon Monoxide (CO): {0:F0} PPM", dCOMinReadingPPM); 
            }
        }
        [Ignore]
        public string sCO2Reading1
        {
            get 
            {
                // CO2 is printed to one decimal with a percent sign, so 9.46 shows as 9.5 %.
                if (Double.IsInfinity(dCO2MinReadingPercent)) return "Carbon Dioxide (CO2): ----";
                else return string.Format("Carbon Dioxide (CO2): {0:F1} %", dCO2MinReadingPercent);
            }
        }
        [Ignore]
        public string sRatioReading1
        {
            get 
            {
                // Either reading at zero or unset gives Incalculable, so the division below never
                // runs with a zero or infinite operand.
                if ((dCOMinReadingPPM == 0) ||
                    Double.IsInfinity(dCOMinReadingPPM) ||
                    (dCO2MinReadingPercent == 0) ||
                    Double.IsInfinity(dCO2MinReadingPercent)) return "Ratio (CO/CO2): Incalculable";
                else
                {
                    // Dividing CO by 10000 turns PPM into percent, matching CO2's unit: 50 PPM and
                    // 9.5 % give 0.005 / 9.5 = 0.000526, shown as 0.0005.
                    var ratio = (dCOMinReadingPPM / 10000) / dCO2MinReadingPercent;
                    return string.Format("Ratio (CO/CO2): {0:F4}", ratio);
                }
            }
        }
        [Ignore]
        public string sCOReading2
        {
            get
            {
                // Same rules as reading 1, applied to the Max fields.
                if (Double.IsInfinity(dCOMaxReadingPPM)) return "Carbon Monoxide (CO): ----";
                else return string.Format("Carbon Monoxide (CO): {0:F0} PPM", dCOMaxReadingPPM);
            }
        }
        [Ignore]
        public string sCO2Reading2
        {
            get
            {
                if (Double.IsInfinity(dCO2MaxReadingPercent)) return "Carbon Dioxide (CO2): ----";
                else return string.Format("Carbon Dioxide (CO2): {0:F1} %", dCO2MaxReadingPercent);
            }
        }
        [Ignore]
        public string sRatioReading2
        {
            get
            {
                // Same guard as sRatioReading1, on the Max readings.
                if ((dCOMaxReadingPPM == 0) ||
                    Double.IsInfinity(dCOMaxReadingPPM) ||
                    (dCO2MaxReadingPercent == 0) ||
                    Double.IsInfinity(dCO2MaxReadingPercent)) return "Ratio (CO/CO2): Incalculable";
                else
                {
                    // Same PPM to percent conversion as reading 1: 100 PPM and 10 % give 0.01 / 10
                    // = 0.0010.
                    var ratio = (dCOMaxReadingPPM / 10000) / dCO2MaxReadingPercent;
                    return string.Format("Ratio (CO/CO2): {0:F4}", ratio);
                }
            }
        }

        [Ignore]
        public string sActionsTitle
        {
            // ACTIONS heading, numbered the same way as the other section headings.
            get { return "ACTIONS (" + (iOrderBy + 1) + ")"; }
        }
        [Ignore]
        public string sDefectsIdentifiedTitle
        {
            get { return "Defects Identified"; }
        }
        [Ignore]
        public string sRemedialActionTakenTitle
        {
            get { return "Remedial Action Taken"; }
        }
        [Ignore]
        public string sHasWarningAdviceNoticeBeenIssued
        {
            get { return "Has Warning Advice Notice Been Issued: " + enumHasWarningAdviceNoticeBeenIssued.Description(); }
        }

        [Ignore]
        public int iMainTitleFontSize
        {
            // Font sizes pass fixed base sizes of 16, 10 and 9 through App.ScaleSize on each read.
            get { return App.ScaleSize(16); }
        }
        [Ignore]
        public int iSubTitleFontSize
        {
            get { return App.ScaleSize(10); }
        }
        [Ignore]
        public int iTextFontSize
        {
            get { return App.ScaleSize(9); }
        }
    }
}
