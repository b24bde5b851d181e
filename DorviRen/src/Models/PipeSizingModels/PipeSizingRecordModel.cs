/*
 * Holds one pipe sizing record as a row of an SQLite table: customer details copied from a job,
 * landlord details, company and engineer details copied from App.SettingsData, inspection outcomes
 * and sign-off data. Building one, or calling ClearSetDetails with a job, resets every stored
 * field to a blank state linked to that job. Appliance inspections travel with it in an in-memory
 * collection that is not a column, so they have to be stored and loaded separately.
 */
using SQLite;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using DorviRen.Interfaces;
using DorviRen.Resources.Enums;

namespace DorviRen.Models.PipeSizingModels
{
    /// <summary>
    /// Maps the class to the named table rather than a table named after the class.
    /// </summary>
    [SQLite.Table("tblPipeSizingRecords")]
    public class PipeSizingRecordModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// AUTO GENERATED - Primary Key
        /// </summary>
        [PrimaryKey]
        public Guid guidItemID { get; set; }
        /// <summary>
        /// AUTO GENERATED - To link this PipeSizingRecord to a JobID
        /// </summary>
        public Guid guidParentID { get; set; }
        /// <summary>
        /// AUTO GENERATED - DateTime record was last saved
        /// </summary>
        public DateTime dtLastEditedDateTime { get; set; }

        /// <summary>
        /// AUTO GENERATED - Will be the return to a for what cp12 number is against it.
        /// </summary>
        public string sRecordID { get; set; }
        /// <summary>
        /// FROM JOB SHEET
        /// </summary>
        public string sCustomerName { get; set; }
        /// <summary>
        /// FROM JOB SHEET
        /// </summary>
        public string sCustomerAddress1 { get; set; }
        /// <summary>
        /// FROM JOB SHEET
        /// </summary>
        public string sCustomerAddress2 { get; set; }
        /// <summary>
        /// FROM JOB SHEET
        /// </summary>
        public string sCustomerTown { get; set; }
        /// <summary>
        /// FROM JOB SHEET
        /// </summary>
        public string sCustomerCounty { get; set; }
        /// <summary>
        /// FROM JOB SHEET
        /// </summary>
        public string sCustomerPostcode { get; set; }
        /// <summary>
        /// FROM JOB SHEET
        /// </summary>
        public string sCustomerCountry { get; set; }
        /// <summary>
        /// FROM JOB SHEET
        /// </summary>
        public string sCustomerPhoneNumber { get; set; }
        /// <summary>
        /// FROM JOB SHEET
        /// </summary>
        public string sCustomerEmails { get; set; }

        /// <summary>
        /// ClearSetDetails sets this to SAMEASCUSOMTER and all landlord fields below to empty
        /// strings.
        /// </summary>
        public LANDLORDSADDRESSTYPE enumLandlordsAddressType { get; set; }
        public string sLandlordName { get; set; }
        public string sLandlordAddress1 { get; set; }
        public string sLandlordAddress2 { get; set; }
        public string sLandlordTown { get; set; }
        public string sLandlordCounty { get; set; }
        public string sLandlordPostcode { get; set; }
        public string sLandlordCountry { get; set; }
        public string sLandlordPhoneNumber { get; set; }
        public string sLandlordEmails { get; set; }

        /// <summary>
        /// Company and engineer fields start as empty strings from their initializers;
        /// ClearSetDetails, run from the constructor, then overwrites them with App.SettingsData
        /// values.
        /// </summary>
        public string sCompanyName { get; set; } = "";
        public string sCompanyAddress1 { get; set; } = "";
        public string sCompanyAddress2 { get; set; } = "";
        public string sCompanyTown { get; set; } = "";
        public string sCompanyCounty { get; set; } = "";
        public string sCompanyPostcode { get; set; } = "";
        public string sCompanyCountry { get; set; } = "";
        public string sCompanyPhoneNumber { get; set; } = "";
        public string sCompanyEmails { get; set; } = "";
        public string sEngineerName { get; set; } = "";
        public string sEngineerPhoneNumber { get; set; } = "";
        public string sEngineerGasSafeRegNo { get; set; } = "";
        public string sEngineerIDCardNo { get; set; } = "";
        public string sEngineerSignatureData { get; set; } = "";
        /// <summary>
        /// Stored on its own: ClearSetDetails sets it to 0 and clears applianceInspections, and
        /// nothing in this class keeps the count and the collection in step.
        /// </summary>
        public int iNumberOfAppliances { get; set; }
        /// <summary>
        /// Since one is connected to another, creating a data source collection as per
        /// https://learn.microsoft.com/en-us/xamarin/get-started/quickstarts/database?pivots=windows
        /// </summary>
        [Ignore]
        public ObservableCollection<ApplianceInspectionModel> applianceInspections { get; set; }
            = new ObservableCollection<ApplianceInspectionModel>();

        /// <summary>
        /// Builds the record from a fresh JobModel, so the customer fields and guidParentID take
        /// whatever a new JobModel holds, and App.SettingsData is read on every construction.
        /// </summary>
        public PipeSizingRecordModel()
        {
            JobModel jobData = new JobModel();
            ClearSetDetails(jobData);
        }

        /// <summary>
        /// Can be called on an existing instance to reuse it for another job; every stored field is
        /// overwritten, so nothing from the previous contents survives.
        /// </summary>
        public void ClearSetDetails(JobModel jobData)
        {
            // Guid.Empty is the value the SaveUpdateItem helpers in this code test for before
            // assigning a new Guid and inserting.
            guidItemID = Guid.Empty;
            // Links the record to the job passed in; from the constructor this is the fresh
            // JobModel's id.
            guidParentID = jobData.guidItemID;
            // Edit time starts at DateTime.MinValue, as do the sign-off and next check dates
            // further down.
            dtLastEditedDateTime = DateTime.MinValue;
            sRecordID = "";
            // Company and engineer details are copied from the settings at reset time; later
            // changes to the settings do not reach this record.
            sCompanyName = App.SettingsData.sCompanyName;
            sCompanyAddress1 = App.SettingsData.sCompanyAddress1;
            sCompanyAddress2 = App.SettingsData.sCompanyAddress2;
            sCompanyTown = App.SettingsData.sCompanyTown;
            sCompanyCounty = App.SettingsData.sCompanyCounty;
            sCompanyPostcode = App.SettingsData.sCompanyPostcode;
            sCompanyCountry = App.SettingsData.sCompanyCountry;
            sCompanyPhoneNumber = App.SettingsData.sCompanyPhoneNumber;
            sCompanyEmails = App.SettingsData.sCompanyEmails;
            sEngineerName = App.SettingsData.sEngineerName;
            sEngineerPhoneNumber = App.SettingsData.sEngineerPhoneNumber;
            sEngineerGasSafeRegNo = App.SettingsData.sEngineerGasSafeRegNo;
            sEngineerIDCardNo = App.SettingsData.sEngineerIDCardNo;
            sEngineerSignatureData = App.SettingsData.sEngineerSignatureData;
            // Customer fields are copied from the job at reset time, not linked to it.
            sCustomerName = jobData.sCustomerName;
            sCustomerAddress1 = jobData.sCustomerAddress1;
            sCustomerAddress2 = jobData.sCustomerAddress2;
            sCustomerTown = jobData.sCustomerTown;
            sCustomerCounty = jobData.sCustomerCounty;
            sCustomerPostcode = jobData.sCustomerPostcode;
            sCustomerCountry = jobData.sCustomerCountry;
            sCustomerPhoneNumber = jobData.sCustomerPhoneNumber;
            sCustomerEmails = jobData.sCustomerEmails;
            enumLandlordsAddressType = LANDLORDSADDRESSTYPE.SAMEASCUSOMTER;
            sLandlordName = "";
            sLandlordAddress1 = "";
            sLandlordAddress2 = "";
            sLandlordTown = "";
            sLandlordCounty = "";
            sLandlordPostcode = "";
            sLandlordCountry = "";
            sLandlordPhoneNumber = "";
            sLandlordEmails = "";
            iNumberOfAppliances = 0;
            // Clear keeps the same collection object, so anything bound to applianceInspections
            // stays attached; it works in the constructor because the property initializer runs
            // before the constructor body.
            applianceInspections.Clear();
            // All outcome and yes/no answers go back to NOTSET.
            enumOutcomeOfGasInstallationPipeworkVisualInspection = PASSFAILNA.NOTSET;
            enumOutcomeOfGasSupplyPipeworkVisualInspection = PASSFAILNA.NOTSET;
            enumOutcomeOfGasTightnessTest = PASSFAILNA.NOTSET;
            enumIsTheEmergencyControlValueAccessSatisfactory = YESNO.NOTSET;
            enumIsTheProtectiveEquipotentialBondingSatisfactory = YESNO.NOTSET;
            enumCOAlarmPresentAndWorking = YESNONA.NOTSET;
            enumSmokeAlarmPresentAndWorking = YESNONA.NOTSET;
            dtSignOffDateTime = DateTime.MinValue;
            dtNextSafetyCheckDateTime = DateTime.MinValue;
            sReceivedByName = "";
            sReceivedByPosition = "";
            sReceivedBySignatureData = "";
        }

        /// <summary>
        /// These public get/set properties are mapped as columns like the rest, even though they
        /// are declared after ClearSetDetails.
        /// </summary>
        public PASSFAILNA enumOutcomeOfGasInstallationPipeworkVisualInspection {  get; set; }
        public PASSFAILNA enumOutcomeOfGasSupplyPipeworkVisualInspection { get; set; }
        public PASSFAILNA enumOutcomeOfGasTightnessTest { get; set; }
        public YESNO enumIsTheEmergencyControlValueAccessSatisfactory {  get; set; }
        public YESNO enumIsTheProtectiveEquipotentialBondingSatisfactory { get; set; }
        public YESNONA enumCOAlarmPresentAndWorking { get; set; }
        public YESNONA enumSmokeAlarmPresentAndWorking { get; set; }

        /// <summary>
        /// ClearSetDetails puts both dates back to DateTime.MinValue.
        /// </summary>
        public DateTime dtSignOffDateTime { get; set; }
        public DateTime dtNextSafetyCheckDateTime { get; set; }
        /// <summary>
        /// Name, position and signature data are all emptied by ClearSetDetails.
        /// </summary>
        public string sReceivedByName { get; set; }
        public string sReceivedByPosition { get; set; }
        public string sReceivedBySignatureData { get; set; }

    }
}
