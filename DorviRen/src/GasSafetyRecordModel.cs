/*
 * Holds one gas safety record, stored as a row of tblGasSafetyRecords through sqlite-net, bringing
 * together company and engineer details, customer and landlord details, pipework and alarm check
 * outcomes, sign-off data and the record's appliance inspections. ClearSetDetails fills a record
 * for a job: company and engineer fields are copied from App.SettingsData, customer fields from
 * the given JobModel, and the remaining fields get fixed defaults, mostly empty or unset. The
 * constructor runs it with a freshly made JobModel. The appliance list lives only in memory;
 * iNumberOfAppliances is the stored count, and both are reset together.
 */
using GalaSoft.MvvmLight;
using System;
using SQLite;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;

using DorviRen.Models;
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
    [Table("tblGasSafetyRecords")]
    public class GasSafetyRecordModel: ViewModelBase
    {
        /// <summary>
        /// These empty-string initializers run before the constructor body, then ClearSetDetails
        /// overwrites the fields with the settings values.
        /// </summary>
        public string sCompanyName { get; set; } = "";
        public string sCompanyAddress1 { get; set; }  = "";
        public string sCompanyAddress2 { get; set; }  = "";
        public string sCompanyTown { get; set; }  = "";
        public string sCompanyCounty { get; set; }  = "";
        public string sCompanyPostcode { get; set; }  = "";
        public string sCompanyCountry { get; set; }  = "";
        public string sCompanyPhoneNumber { get; set; }  = "";
        public string sCompanyEmails { get; set; }  = "";

        public string sEngineerName { get; set; }  = "";
        public string sEngineerPhoneNumber { get; set; }  = "";
        public string sEngineerGasSafeRegNo { get; set; }  = "";
        public string sEngineerIDCardNo { get; set; }  = "";
        public string sEngineerSignatureData { get; set; }  = "";

        /// <summary>
        /// [Ignore] keeps the collection out of the table, so its items are not saved or loaded
        /// with this row. The initializer has to run before ClearSetDetails calls Clear, and it
        /// does, since property initializers run before the constructor body.
        /// </summary>
        [Ignore]
        public ObservableCollection<ApplianceInspectionModel> applianceInspections { get; set; } = new ObservableCollection<ApplianceInspectionModel>();

        public GasSafetyRecordModel()
        {
            // A new JobModel supplies the customer fields and guidParentID, so a record made this
            // way holds whatever a default JobModel carries.
            JobModel jobData = new JobModel();
            ClearSetDetails(jobData);
        }

        /// <summary>
        /// Values copied here are snapshots: later changes to App.SettingsData or jobData do not
        /// reach this record until ClearSetDetails runs again.
        /// </summary>
        public void ClearSetDetails(JobModel jobData)
        {
            guidItemID = Guid.Empty;
            // Links the record to its job through the job's guidItemID, while the record's own key
            // is left as Guid.Empty for the caller to set.
            guidParentID = jobData.guidItemID;
            // DateTime.MinValue is the unset value for this date and for the sign-off and
            // next-check dates.
            dtLastEditedDateTime = DateTime.MinValue;

            sRecordID = "";
            // The \r\n splits the title over two lines where it is shown.
            sGasSafetyRecordTitle = "Landlord/Homeowner\r\nGas Safety Record";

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

            sCustomerName = jobData.sCustomerName;
            sCustomerAddress1 = jobData.sCustomerAddress1;
            sCustomerAddress2 = jobData.sCustomerAddress2;
            sCustomerTown = jobData.sCustomerTown;
            sCustomerCounty = jobData.sCustomerCounty;
            sCustomerPostcode = jobData.sCustomerPostcode;
            sCustomerCountry = jobData.sCustomerCountry;
            sCustomerPhoneNumber = jobData.sCustomerPhoneNumber;
            sCustomerEmails = jobData.sCustomerEmails;

            // Landlord address type defaults to the same-as-customer value, and the landlord
            // fields start empty.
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

            // Count and list are reset together so they agree.
            iNumberOfAppliances = 0;
            applianceInspections.Clear();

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
        /// Primary key; ClearSetDetails leaves it at Guid.Empty, and two rows cannot share one key
        /// value.
        /// </summary>
        [PrimaryKey]
        public Guid guidItemID { get; set; }
        public Guid guidParentID { get; set; }
        public DateTime dtLastEditedDateTime { get; set; }

        public string sRecordID { get; set; }
        public string sGasSafetyRecordTitle { get; set; }
        public string sCustomerName { get; set; }
        public string sCustomerAddress1 { get; set; }
        public string sCustomerAddress2 { get; set; }
        public string sCustomerTown { get; set; }
        public string sCustomerCounty { get; set; }
        public string sCustomerPostcode { get; set; }
        public string sCustomerCountry { get; set; }
        public string sCustomerPhoneNumber { get; set; }
        public string sCustomerEmails { get; set; }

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

        public int iNumberOfAppliances { get; set; }

        public PASSFAILNA enumOutcomeOfGasInstallationPipeworkVisualInspection { get; set; }
        public PASSFAILNA enumOutcomeOfGasSupplyPipeworkVisualInspection { get; set; }
        public PASSFAILNA enumOutcomeOfGasTightnessTest { get; set; }
        public YESNO enumIsTheEmergencyControlValueAccessSatisfactory { get; set; }
        public YESNO enumIsTheProtectiveEquipotentialBondingSatisfactory { get; set; }

        public YESNONA enumCOAlarmPresentAndWorking { get; set; }
        public YESNONA enumSmokeAlarmPresentAndWorking { get; set; }

        public DateTime dtSignOffDateTime { get; set; }
        public DateTime dtNextSafetyCheckDateTime { get; set; }

        /// <summary>
        /// Recipient details start empty; sReceivedBySignatureData, like sEngineerSignatureData, is
        /// stored as a plain string.
        /// </summary>
        public string sReceivedByName { get; set; }
        public string sReceivedByPosition { get; set; }
        public string sReceivedBySignatureData { get; set; }
    }
}
