using System;
using System.Collections.Generic;
using DorviRen.Models.RecordModels;

namespace DorviRen.Models.SubModels
{
    /// <summary>
    /// OBDELIA readings Main state per Type , Record state per Type, Graph image
    /// </summary>
    public class RecordSaveModel
    {

        /// <summary>
        /// Key => ReadingType , Value => Tuple : Passed?, Record data, Record date, Help faults Data, Setting faults Data
        /// </summary>
        public Dictionary<string,
            (string bPassed, List<RecordModel> recordItems, string dtOBDELIADateTime, 
            string sHelPFaultCode, string sSettingFaultCode)>
            Data_Pass_Fail_Type { get; set; }

        /// <summary>
        /// Key => ReadingType , Value => Tuple : Reading value, Record data, Reading date, Reading unit, Help faults Data, Setting faults Data
        /// </summary>
        public Dictionary<string,
            (string sReadingValue, List<RecordModel> recordItems, string dtOBDELIAReadingDateTime,
            string sReadingUnit, string sHelPFaultCode, string sSettingFaultCode)> 
            Data_Record_Type { get; set; }

        /// <summary>
        /// Path of the saved graph image
        /// </summary>
        public string GraphImagePath { get; set; }

        /// <summary>
        /// Both dictionaries exist from construction, so callers can add keys and call Clear
        /// without null checks.
        /// </summary>
        public RecordSaveModel()
        {
            Data_Pass_Fail_Type = new Dictionary<string, (string bPassed, List<RecordModel> recordItems, 
            string dtOBDELIADateTime, string sHelPFaultCode, string sSettingFaultCode)>();
            Data_Record_Type = new Dictionary<string,
            (string sReadingValue, List<RecordModel> recordItems, string dtOBDELIAReadingDateTime, string sReadingUnit, 
            string sHelPFaultCode, string sSettingFaultCode)>();
        }

        /// <summary>
        /// Empties both maps and sets the image path to an empty string, not null. The RecordModel
        /// lists are only dropped, not emptied, so a caller still holding one keeps its items.
        /// </summary>
        public void Clear()
        {
            Data_Record_Type.Clear();
            Data_Pass_Fail_Type.Clear();
            this.GraphImagePath = "";
        }
    }

}
