/*
 * Maps one job record to the SQLite table tblJobs, keyed by guidItemID. It holds customer contact
 * fields, a closed flag, a sign-off name with signature data, and a saved timestamp. The
 * constructor runs ClearDetails, so a new instance starts with empty strings rather than nulls.
 * The two font-size properties are marked Ignore, so they never become columns.
 */
using System;
using SQLite;

namespace DorviRen.Models
{
    [TableAttribute("tblJobs")]
    public class JobModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public JobModel()
        {
            ClearDetails();
        }

        /// <summary>
        /// Can be called on an existing instance to reset every stored field at once. It leaves the
        /// computed font sizes alone.
        /// </summary>
        public void ClearDetails()
        {
            // new Guid() gives the same value for every cleared job, so a distinct key must be
            // assigned before saving more than one job.
            guidItemID = new Guid();
            sJobID = "";
            bJobClosed = false;
            sCustomerName = "";
            sCustomerAddress1 = "";
            sCustomerAddress2 = "";
            sCustomerTown = "";
            sCustomerCounty = "";
            sCustomerPostcode = "";
            sCustomerCountry = "";
            sCustomerPhoneNumber = "";
            sCustomerEmails = "";
            sSignedOffName = "";
            sSignedOffSignatureData = "";
            // new DateTime() is DateTime.MinValue, so this value stays until a real save time is
            // assigned.
            dtDateTimeSaved = new DateTime();
        }

        [PrimaryKey]
        public Guid guidItemID { get; set; }

        public string sJobID { get; set; }

        public bool bJobClosed { get; set; }

        public string sCustomerName { get; set; }

        public string sCustomerAddress1 { get; set; }

        public string sCustomerAddress2 { get; set; }

        public string sCustomerTown { get; set; }

        public string sCustomerCounty { get; set; }

        public string sCustomerPostcode { get; set; }

        public string sCustomerCountry { get; set; }

        public string sCustomerPhoneNumber { get; set; }

        public string sCustomerEmails { get; set; }

        public string sSignedOffName { get; set; }

        public string sSignedOffSignatureData { get; set; }

        public DateTime dtDateTimeSaved { get; set; }

        /// <summary>
        /// Ignore keeps sqlite-net from mapping this computed, screen-scaled size to a table
        /// column.
        /// </summary>
        [Ignore]
        public int iJobIDFontSize
        {
            get
            {
                return App.ScaleSize(14); 
            }
        }

        [Ignore]
        public int iCustomerNameFontSize
        {
            get
            {
                return App.ScaleSize(12);
            }
        }
    }
}
