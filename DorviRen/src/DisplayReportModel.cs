/*
 * Holds the summary of one saved reading for display: its ID, device and reading types, reference
 * and time, plus the text and font sizes a list row needs. The constructor calls ClearDetails,
 * which sets the defaults DC710 and FGA, an empty reference and DateTime.MinValue as the unset
 * time.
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
    public class DisplayReportModel : ViewModelBase
    {
        public DisplayReportModel()
        {
            ClearDetails();
        }

        public void ClearDetails()
        {
            guidItemID = Guid.Empty;

            deviceType = DEVICETYPE.DC710;
            readingType = READINGTYPE.FGA;

            sReferenceID = "";
            dtDateTimeReadingTaken = DateTime.MinValue;
        }

        public Guid guidItemID { get; set; }

        public DEVICETYPE deviceType { get; set; }
        public READINGTYPE readingType { get; set; }
        /// <summary>
        /// Enum text is read through Description() on every get, so it follows the current enum
        /// values.
        /// </summary>
        public string sDeviceType { get { return deviceType.Description(); } }
        public string sReadingType { get { return readingType.Description(); } }

        public string sReferenceID { get; set; }
        public DateTime dtDateTimeReadingTaken { get; set; }

        /// <summary>
        /// Each font size is App.ScaleSize of a fixed base: 10 for the date, 12 for the reference,
        /// 10 for the device type.
        /// </summary>
        public int iDateTimeFontSize
        {
            get
            {
                var isIOS = Device.RuntimePlatform == Device.iOS ? true : false;
                return App.ScaleSize(10);
            }
        }
        public int iRefIDFontSize
        {
            get
            {
                var isIOS = Device.RuntimePlatform == Device.iOS ? true : false;
                return App.ScaleSize(12);
            }
        }
        public int iDeviceTypeFontSize
        {
            get
            {
                var isIOS = Device.RuntimePlatform == Device.iOS ? true : false;
                return App.ScaleSize(10);
            }
        }
    }
}
