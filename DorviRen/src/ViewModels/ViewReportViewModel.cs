/*
 * Builds the values a report screen binds to for one stored reading. The report view type in
 * enumReportViewType decides which action buttons show and where they sit in the button grid, and
 * the runtime platform picks paddings and sizes. Fixed caption strings sit beside getters that
 * read straight through to currentReading. The pressure getters turn a millibar value into text
 * using the unit, multiplier and unit label in App.SettingsData. Working pressure gets a pass or
 * fail colour twice from the same limits: once as an HTML colour name and once as a PdfSharp
 * brush. currentReading must be non-null before any getter that reads it, as none of them check
 * it.
 */
using Acr.UserDialogs;
using DorviRen.Navigation;
using DorviRen.Utilities.Helpers;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

using Plugin.Media;
using OxyPlot;
using DorviRen.Resources.Enums;
using PdfSharp.Drawing;
using SignaturePad.Forms;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Both services are readonly, so they can only be assigned in a field initializer or a
        /// constructor, and they keep that instance for the life of the view model.
        /// </summary>
        readonly INavigationServiceOBDELIA _navigationService;
        readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Public flags that start false. They are plain fields rather than properties, so writing
        /// to them raises no property-changed notification.
        /// </summary>
        public bool bReadingHasBeenSaved = false;
        public bool bSeparatorAddedAbove = false;

        /// <summary>
        /// Gives Delete for an OPENJOB view and "&lt; Back" for every other view type.
        /// NEWTESTINGREADING still shows the delete button further down, but it gets the back
        /// caption here. This reads the property while the button getters read the backing field;
        /// both give the same value.
        /// </summary>
        public string sDeleteOrBackTitle
        {
            get
            {
                if(enumReportViewType == Resources.Enums.REPORTVIEWTYPE.OPENJOB)
                {
                    return "Delete";
                }
                else
                {
                    return "< Back";
                }
            }
        }

        /// <summary>
        /// Writes go through Set, which receives the backing field by reference instead of having
        /// it assigned directly.
        /// </summary>
        public string sHTMLReport
        {
            get { return _sHTMLReport; }
            set { Set(ref _sHTMLReport, value); }
        }

        //Buttons
        public bool bSaveButtonVisible
        {
            get
            {
                // Save to Job needs both conditions at once: the view must show a new testing
                // reading and jobs must be enabled in settings. With jobs switched off, a new
                // reading shows no save button, and an open job never gets one. These visibility
                // getters are computed on each read and store nothing, so a binding sees a new
                // result only when it reads them again.
                if(_enumReportViewType == Resources.Enums.REPORTVIEWTYPE.NEWTESTINGREADING && App.SettingsData.bJobsEnabled)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool bEditButtonVisible
        {
            get
            {
                // True only for a new testing reading or an open job. Closed jobs, sign-off jobs
                // and any other view type get false.
                if (_enumReportViewType == Resources.Enums.REPORTVIEWTYPE.NEWTESTINGREADING || _enumReportViewType == Resources.Enums.REPORTVIEWTYPE.OPENJOB)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool bDeleteButtonVisible
        {
            get
            {
                // Uses exactly the same test as the edit button, so edit and delete appear and
                // disappear together. If the list of view types changes in one getter and not the
                // other, the two buttons stop matching.
                if (_enumReportViewType == Resources.Enums.REPORTVIEWTYPE.NEWTESTINGREADING || _enumReportViewType == Resources.Enums.REPORTVIEWTYPE.OPENJOB)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool bPrintButtonVisible
        {
            get
            {
                // Hidden only for PIPESIZE readings. Every other reading type shows the print
                // button, whatever the view type.
                if (readingType == Resources.Enums.READINGTYPE.PIPESIZE)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// When true, sTemperatureWithUnitsTitle swaps the degree sign for text. The field starts
        /// false, so captions keep the symbol unless it is set before the title is read.
        /// </summary>
        bool bFormatTempForPrinter;

        bool bViewHasAppeared = false;
        bool bReportRefSet = false;
        
        
        /// <summary>
        /// Backing field for the view type. The visibility getters read this field directly, and
        /// the layout getters read the property; both see the same value.
        /// </summary>
        Resources.Enums.REPORTVIEWTYPE _enumReportViewType;
        /// <summary>
        /// A new view type is stored through Set. The visibility, caption, column and span getters
        /// are all derived from this value on each read.
        /// </summary>
        public Resources.Enums.REPORTVIEWTYPE enumReportViewType
        {
            get { return _enumReportViewType; }
            set { Set(ref _enumReportViewType, value); }
        }

        /// <summary>
        /// Fixed spans of one column for the edit and delete buttons, whatever the view type.
        /// </summary>
        public int iEditRefButtonColumnSpan
        {
            get
            {
                return 1;
            }
        }

        public int iDeleteButtonColumnSpan
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Closed and sign-off jobs put print in column 0; every other view type puts it in column
        /// 3. With the span below, a closed job's print button covers columns 0 to 3, while a new
        /// reading's print button sits alone in column 3.
        /// </summary>
        public int iPrintButtonColumn
        {
            get
            {
                if (enumReportViewType == Resources.Enums.REPORTVIEWTYPE.CLOSEDJOB || enumReportViewType == Resources.Enums.REPORTVIEWTYPE.SIGNOFFJOB)
                {
                    return 0;
                }
                else
                {
                    return 3;
                }

            }
        }

        /// <summary>
        /// Returns the same column as print for every view type, so print and email start in the
        /// same cell in both layouts.
        /// </summary>
        public int iEmailButtonColumn
        {
            get
            {
                if (enumReportViewType == Resources.Enums.REPORTVIEWTYPE.CLOSEDJOB || enumReportViewType == Resources.Enums.REPORTVIEWTYPE.SIGNOFFJOB)
                {
                    return 0;
                }
                else
                {
                    return 3;
                }

            }
        }

        /// <summary>
        /// Share goes to column 2 for closed and sign-off jobs and to column 1 otherwise. Layout
        /// for a closed job: print at 0 spanning 4, email at 0 spanning 2, share at 2 spanning 2.
        /// For an open job: print and email at 3 spanning 1, share at 1 spanning 2.
        /// </summary>
        public int iShareButtonColumn
        {
            get
            {
                if (enumReportViewType == Resources.Enums.REPORTVIEWTYPE.CLOSEDJOB || enumReportViewType == Resources.Enums.REPORTVIEWTYPE.SIGNOFFJOB)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }

            }
        }

        /// <summary>
        /// One column for NEWTESTINGREADING and OPENJOB and four for any other type, so a closed or
        /// sign-off job stretches print across columns 0 to 3.
        /// </summary>
        public int iPrintButtonColumnSpan
        {
            get
            {
                if (enumReportViewType == Resources.Enums.REPORTVIEWTYPE.NEWTESTINGREADING)
                {
                    return 1;
                }
                else if (enumReportViewType == Resources.Enums.REPORTVIEWTYPE.OPENJOB)
                {
                    return 1;
                }
                else
                {
                    return 4;
                }

            }
        }

        /// <summary>
        /// One column for new readings and open jobs and two otherwise. Combined with
        /// iEmailButtonColumn, a sign-off job's email button covers columns 0 and 1.
        /// </summary>
        public int iEmailButtonColumnSpan
        {
            get
            {
                if (enumReportViewType == Resources.Enums.REPORTVIEWTYPE.NEWTESTINGREADING)
                {
                    return 1;
                }
                else if (enumReportViewType == Resources.Enums.REPORTVIEWTYPE.OPENJOB)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }

            }
        }

        /// <summary>
        /// All three branches return 2, so the share button spans two columns for every view type.
        /// </summary>
        public int iShareButtonColumnSpan
        {
            get
            {
                if (enumReportViewType == Resources.Enums.REPORTVIEWTYPE.NEWTESTINGREADING)
                {
                    return 2;
                }
                else if (enumReportViewType == Resources.Enums.REPORTVIEWTYPE.OPENJOB)
                {
                    return 2;
                }
                else
                {
                    return 2;
                }

            }
        }

        /// <summary>
        /// iOS takes its main grid padding from TPIiOSMainGridPadding. Every other runtime
        /// platform, not only Android, falls through to OBDELIAAndroidMainGridPadding.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return AppResources.TPIiOSMainGridPadding();
                }
                else
                {
                    return AppResources.OBDELIAAndroidMainGridPadding();
                }
            }
        }

        /// <summary>
        /// iOS gets no extra space below the buttons. Other platforms get App.ScaleSize(10).
        /// </summary>
        public int iBelowButtonPadding
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return 0;
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        /// <summary>
        /// Both branches call App.ScaleSize(10), so the font size does not depend on the platform.
        /// </summary>
        public int iButtonFontSize
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        /// <summary>
        /// Margin, padding, corner radius and border width follow the same pattern. Each branch
        /// passes the same base number (4, 15, 15 and 1) to App.ScaleSize, so only the scaling
        /// changes the result, not the platform.
        /// </summary>
        public int iMargin
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(4);
                }
                else
                {
                    return App.ScaleSize(4);
                }
            }
        }

        public int iPadding
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(15);
                }
                else
                {
                    return App.ScaleSize(15);
                }
            }
        }

        public int iCornerRadius
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(15);
                }
                else
                {
                    return App.ScaleSize(15);
                }
            }
        }

        public int iBorderWidth
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    return App.ScaleSize(1);
                }
                else
                {
                    return App.ScaleSize(1);
                }
            }
        }

        /// <summary>
        /// Percentage used for HTML text size. The scaled value of 44 is capped at 100 but has no
        /// lower bound. If App.ScaleSize(44) gave 120, the getter would return 100; a result of 40
        /// passes through unchanged.
        /// </summary>
        public int iHtmlXSmallFontSizePercentage
        {
            get
            {
                int iValue = App.ScaleSize(44);
                if(iValue > 100)
                {
                    iValue = 100;
                }
                return iValue;
            }
        }

        /// <summary>
        /// Same cap of 100, applied to a base of 48. Any of the three HTML sizes that reach the cap
        /// become equal at 100.
        /// </summary>
        public int iHtmlSmallFontSizePercentage
        {
            get
            {
                int iValue = App.ScaleSize(48);
                if (iValue > 100)
                {
                    iValue = 100;
                }
                return iValue;
            }
        }

        /// <summary>
        /// Base of 60 with the same ceiling of 100.
        /// </summary>
        public int iHtmlMediumFontSizePercentage
        {
            get
            {
                int iValue = App.ScaleSize(60);
                if (iValue > 100)
                {
                    iValue = 100;
                }
                return iValue;
            }
        }

        /// <summary>
        /// The captions from here on are fixed English text returned on each read. A caption
        /// depends on the reading or the settings only where it reads currentReading or
        /// App.SettingsData.
        /// </summary>
        public string sReferenceTitle
        {
            get
            {
                return "Reference:";
            }
        }

        public string sEditRefTitle
        {
            get
            {
                return "Edit Ref";
            }
        }

        public string sSavetoJobTitle
        {
            get
            {
                return "Save to Job";
            }
        }

        public string sPrintTitle
        {
            get
            {
                return "Print";
            }
        }

        public string sEmailTitle
        {
            get
            {
                return "Email";
            }
        }

        public string sShareTitle
        {
            get
            {
                return "Share";
            }
        }

        public string sLastCalibrationDateTitle
        {
            get
            {
                return "Last Calibration Date";
            }
        }

        public string sCalibrationDueDateTitle
        {
            get
            {
                return "Calibration Due Date";
            }
        }

        public string sDate
        {
            get
            {
                return "Date";
            }
        }

        public string sTime
        {
            get
            {
                return "Time";
            }
        }

        public string sCarbonMonoxideTitle
        {
            get
            {
                return "Carbon Monoxide (CO)";
            }
        }

        /// <summary>
        /// The with-units captions carry the unit, parts per million, inside the caption text
        /// itself.
        /// </summary>
        public string sCarbonMonoxideWithUnitsTitle
        {
            get { return "Carbon Monoxide (CO)(PPM)"; }
        }

        public string sCarbonDioxideTitle
        {
            get
            {
                return "Carbon Dioxide (CO2)";
            }
        }

        public string sCarbonDioxideWithUnitsTitle
        {
            get { return "Carbon Dioxide (CO2)(PPM)"; }
        }

        public string sOxygenTitle
        {
            get
            {
                return "Oxygen (O2)";
            }
        }

        public string sExcessAirTitle
        {
            get
            {
                return "Excess Air";
            }
        }

        public string sNitricOxideTitle
        {
            get
            {
                return "Nitric Oxide (NO)";
            }
        }

        public string sNitrogenOxideTitle
        {
            get
            {
                return "Nitrogen Oxide (NOx)";
            }
        }

        public string sVolumeFlowTitle
        {
            get
            {
                return "Volume Flow";
            }
        }

        public string sVelocityTitle
        {
            get
            {
                return "Velocity";
            }
        }

        public string sTemperatureTitle
        {
            get
            {
                return "Temperature";
            }
        }

        /// <summary>
        /// The FGA manometer flags and pressure titles come from the reading rather than fixed
        /// text, so they can differ from one reading to the next.
        /// </summary>
        public bool bFGAManometerConnected
        {
            get { return currentReading.bFGAManometerConnected; }
        }

        public string sFGAPressureTitle
        {
            get { return currentReading.sFGAPressureTitle; }
        }

        public bool bFGAManometer2Connected
        {
            get { return currentReading.bFGAManometer2Connected; }
        }

        public string sFGAPressure2Title
        {
            get { return currentReading.sFGAPressure2Title; }
        }

        public string sAverageVolumeFlowTitle
        {
            get
            {
                return "Average Volume Flow";
            }
        }

        public string sAverageVelocityTitle
        {
            get
            {
                return "Average Velocity";
            }
        }

        public string sAverageTemperatureTitle
        {
            get
            {
                return "Average Temperature";
            }
        }

        /// <summary>
        /// Titles for the two temperature channels come from the reading. The difference caption
        /// next to them is fixed.
        /// </summary>
        public string sTemperature1Title
        {
            get { return currentReading.sTemperature1Title; }
        }

        public string sTemperature2Title
        {
            get { return currentReading.sTemperature2Title; }
        }

        public string sTemperatureDifferenceTitle
        {
            get { return "Temperature Difference"; }
        }

        public string sLoggerMinTemperatureReadingTitle
        {
            get
            {
                return "Min Temperature";
            }
        }

        public string sLoggerMaxTemperatureReadingTitle
        {
            get
            {
                return "Max Temperature";
            }
        }

        public string sLoggerAverageTemperatureReadingTitle
        {
            get
            {
                return "Average Temperature";
            }
        }

        public string sVacuumgaugeTitle
        {
            get
            {
                return "Vacuumgauge";
            }
        }

        public string sVacuumgaugeRecordTitle
        {
            get
            {
                return "Vacuumgauge Record";
            }
        }

        public string sVacuumgaugeRecordStartTitle
        {
            get
            {
                return "Start";
            }
        }

        public string sVacuumgaugeRecordTime
        {
            get { return "Record Time"; }
        }

        public string sVacuumgaugeRecordEndTitle
        {
            get
            {
                return "End";
            }
        }

        public string sVacuumgaugeRecordStartTimeTitle
        {
            get
            {
                return "Start Date/Time";
            }
        }

        public string sVacuumgaugeRecordEndTimeTitle
        {
            get
            {
                return "End Date/Time";
            }
        }

        /// <summary>
        /// CO captions come in two sets: level names such as Min CO Level here, and shorter logger
        /// names such as Min CO further down.
        /// </summary>
        public string sCOTitle
        {
            get
            {
                return "CO";
            }
        }

        public string sMinCOLevelTitle
        {
            get
            {
                return "Min CO Level";
            }
        }

        public string sMaxCOLevelTitle
        {
            get
            {
                return "Max CO Level";
            }
        }

        public string sAverageCOLevelTitle
        {
            get
            {
                return "Average CO Level";
            }
        }

        public string sTotalTimeTitle
        {
            get
            {
                return "Total Time";
            }
        }







        public string sLoggerMinCOReadingTitle
        {
            get
            {
                return "Min CO";
            }
        }

        public string sLoggerMaxCOReadingTitle
        {
            get
            {
                return "Max CO";
            }
        }

        public string sLoggerAverageCOReadingTitle
        {
            get
            {
                return "Average CO";
            }
        }

        public string sPressureTitle
        {
            get { return "Pressure"; }
        }

        public string sHighPressureTitle
        {
            get { return "High Pressure"; }
        }

        /// <summary>
        /// Appends the Description() text of the reading's working pressure standard, so this
        /// caption changes with the reading and needs currentReading set.
        /// </summary>
        public string sWorkingPressureStandardsTitle
        {
            get { return "Standards: " + currentReading.iWorkingPressureStandard.Description(); }
        }

        public string sStartDateTimeTitle
        {
            get
            {
                return "Start Date/Time";
            }
        }

        /// <summary>
        /// P1 and P2 captions. The difference caption states its order: finish minus start.
        /// </summary>
        public string sP1StartTitle
        {
            get
            {
                return "P1 Start";
            }
        }

        public string sP2FinishTitle
        {
            get
            {
                return "P2 Finish";
            }
        }

        public string sDiffP2P1Title
        {
            get { return "Diff (P2-P1)"; }
        }

        public string sElapsedTitle
        {
            get
            {
                return "Elapsed";
            }
        }

        public string sEndDateTimeTitle
        {
            get
            {
                return "End Date/Time";
            }
        }

        /// <summary>
        /// Start and end captions for the let-by, stabilisation and tightness stages. These three
        /// pairs have no leading s, unlike the other caption names.
        /// </summary>
        public string LetStartTitle
        {
            get
            {
                return "LetBy Start";
            }
        }

        public string LetEndTitle
        {
            get
            {
                return "LetBy End";
            }
        }

        public string StabilisationStartTitle
        {
            get
            {
                return "Stabilisation Start";
            }
        }

        public string StabilisationEndTitle
        {
            get
            {
                return "Stabilisation End";
            }
        }

        public string TightnessStartTitle
        {
            get
            {
                return "Tightness Start";
            }
        }

        public string TightnessEndTitle
        {
            get
            {
                return "Tightness End";
            }
        }

        /// <summary>
        /// The caption states the sign convention, end minus start, so a fall in pressure shows as
        /// a negative difference.
        /// </summary>
        public string sDifferentialPressureTitle
        {
            get { return "Differential (End-Start)"; }
        }

        public string sCO2Title
        {
            get
            {
                return "CO2";
            }
        }

        public string sMinCO2LevelTitle
        {
            get
            {
                return "Min CO2 Level";
            }
        }

        public string sMaxCO2LevelTitle
        {
            get
            {
                return "Max CO2 Level";
            }
        }

        public string sAverageCO2LevelTitle
        {
            get
            {
                return "Average CO2 Level";
            }
        }

        public string sLoggerMinCO2ReadingTitle
        {
            get
            {
                return "Min CO2";
            }
        }

        public string sLoggerMaxCO2ReadingTitle
        {
            get
            {
                return "Max CO2";
            }
        }

        public string sLoggerAverageCO2ReadingTitle
        {
            get
            {
                return "Average CO2";
            }
        }

        /// <summary>
        /// Captions for the identity rows of the report: job, reference, serial number and time
        /// taken.
        /// </summary>
        public string sJobIDTitle
        {
            get
            {
                return "Job ID";
            }
        }

        public string sReferenceIDTitle
        {
            get
            {
                return "Ref ID";
            }
        }

        public string sSerialNumberTitle
        {
            get
            {
                return "Serial Number";
            }
        }

        public string sDateTimeTakenTitle
        {
            get
            {
                return "Date/Time Taken";
            }
        }

        /// <summary>
        /// These captions are static, so they can be read without an instance of the view model.
        /// They are fixed text, unlike sHumidityWithUnitsTitle, which needs settings.
        /// </summary>
        public static string sKWGrossTitle
        {
            get
            {
                return "kW Gross";
            }
        }

        public static string sKWNetTitle
        {
            get
            {
                return "kW net";
            }
        }

        public static string sISOTitle
        {
            get
            {
                return "ISO";
            }
        }

        public static string sTotalGTitle
        {
            get
            {
                return "Total";
            }
        }

        public static string sBDUTitle
        {
            get
            {
                return "BDU";
            }
        }

        public static string sHumidityTitle
        {
            get
            {
                return "Humidity";
            }
        }

        /// <summary>
        /// Unit captions built from App.SettingsData are read fresh on each access, so a change of
        /// units shows in the next caption read. For example, a humidity unit string of %RH gives
        /// Humidity (%RH).
        /// </summary>
        public string sHumidityWithUnitsTitle
        {
            get { return "Humidity (" + App.SettingsData.sHumidityUnits + ")"; }
        }

        public string sLoggerMinHumidityReadingTitle
        {
            get
            {
                return "Min Humidity";
            }
        }

        public string sLoggerMaxHumidityReadingTitle
        {
            get
            {
                return "Max Humidity";
            }
        }

        public string sLoggerAverageHumidityReadingTitle
        {
            get
            {
                return "Average Humidity";
            }
        }

        /// <summary>
        /// Volume flow and velocity captions take their unit text straight from the settings
        /// strings. They have no printer substitution like the temperature caption.
        /// </summary>
        public string sVolumeFlowWithUnitsTitle
        {
            get { return "Volume Flow (" + App.SettingsData.sVolumeFlowUnits + ")"; }
        }

        public string sVelocityWithUnitsTitle
        {
            get { return "Velocity (" + App.SettingsData.sAirVelocityUnits + ")"; }
        }

        public string sTemperatureWithUnitsTitle
        {
            get
            {
                string sTempUnits = App.SettingsData.sTemperatureUnits;

                // For printer output the degree sign is replaced by the letters Deg, so a unit
                // string such as °C becomes DegC. Replace returns a new string, so only the local
                // copy changes and the setting keeps its symbol.
                if (bFormatTempForPrinter == true)
                {
                    sTempUnits = sTempUnits.Replace("°", "Deg");
                }

                return "Temperature (" + sTempUnits + ")";
            }
        }

        /// <summary>
        /// Width, height and diameter captions all use the same length unit string from settings.
        /// </summary>
        public string sDuctGeomtryTitle
        {
            get { return "Duct Geomtry"; }
        }

        public string sDuctWidthWithUnitsTitle
        {
            get { return "Duct Width (" + App.SettingsData.sLengthUnits + ")"; }
        }

        public string sDuctHeightWithUnitsTitle
        {
            get { return "Duct Height (" + App.SettingsData.sLengthUnits + ")"; }
        }

        public string sDuctDiameterWithUnitsTitle
        {
            get { return "Duct Diameter (" + App.SettingsData.sLengthUnits + ")"; }
        }

        public string sDuctFlowTitle
        {
            get { return "Duct Flow"; }
        }

        public string sReportProducedWithAppLocationSetToTitle
        {
            get { return "App Location"; }
        }

        /// <summary>
        /// Joins the fixed caption with the reading's app location. A location of UK gives App
        /// Location: UK.
        /// </summary>
        public string sReportProducedWithAppLocation
        {
            get { return sReportProducedWithAppLocationSetToTitle + ": " + currentReading.sAppLocation; }
        }

        /// <summary>
        /// Reads and writes go straight to currentReading, so this view model keeps no copy of the
        /// job ID. The setter skips equal values, so assigning the same ID again raises no change
        /// notification.
        /// </summary>
        public string sJobID
        {
            get { return currentReading.sJobID; }
            set {
                if (currentReading.sJobID != value)
                {
                    currentReading.sJobID = value;
                    RaisePropertyChanged(nameof(sJobID));
                }
            }
        }

        /// <summary>
        /// Same write-through as sJobID, for the reference ID. An edited reference is stored on the
        /// reading object itself. A null value compares unequal to any non-null ID, so it is stored
        /// and raises a change.
        /// </summary>
        public string sReferenceID
        {
            get { return currentReading.sReferenceID; }
            set
            {
                if (currentReading.sReferenceID != value)
                {
                    currentReading.sReferenceID = value;
                    RaisePropertyChanged(nameof(sReferenceID));
                }
            }
        }

        /// <summary>
        /// Text form of the device type, taken from the enum's Description() on each read.
        /// </summary>
        public string sDeviceType
        { 
            get { return deviceType.Description(); }
        }

        /// <summary>
        /// Device type and reading type are read-only views of the reading. readingType drives the
        /// print button and the choice of pressure formatting below.
        /// </summary>
        public Resources.Enums.DEVICETYPE deviceType
        {
            get { return currentReading.deviceType; }
        }

        public Resources.Enums.READINGTYPE readingType
        {
            get { return currentReading.readingType; }
        }

        public string sSerialNumber
        {
            get { return currentReading.sSerialNumber; }
        }

        /// <summary>
        /// DateTime.MinValue means no time was recorded and gives an empty string. Any other value
        /// uses DateTime.ToString() with the current culture, so the text format follows the
        /// device's culture.
        /// </summary>
        string sDateTimeReadingTaken

        {
            get
            {
                if(currentReading.dtDateTimeReadingTaken != DateTime.MinValue)
                {
                    return currentReading.dtDateTimeReadingTaken.ToString();
                }
                else
                {
                    return "";
                }
                
            }
        }

        /// <summary>
        /// Battery percentage as a bare integer string with no percent sign, so 85 gives 85.
        /// </summary>
        public string sBattery
        {
            get { return currentReading.iBatteryPercent.ToString(); }
        }

        /// <summary>
        /// The GPS location, its printer variant and the accuracy are passed on exactly as stored
        /// on the reading.
        /// </summary>
        public string sGPSLocation
        {
            get { return currentReading.sGPSLocation; }
        }

        public string sGPSLocationForPrinter
        {
            get { return currentReading.sGPSLocationForPrinter; }
        }

        public string sGPSAccuracy
        {
            get { return currentReading.sGPSAccuracy; }
        }

        public string sAppLocation
        {
            get { return currentReading.sAppLocation; }
        }


        /// <summary>
        /// Let-by test settings read from the reading. The two subtitles below are chosen from
        /// them.
        /// </summary>
        public Resources.Enums.LBTAUTOORMANUALTESTS lbtAutomaticOrManualTests
        {
            get { return currentReading.lbtAutomaticOrManualTests; }
        }

        public Resources.Enums.LBTAUTOTESTSPERMISSIBLEDROP lbtAutoTestsPermissibleDrop
        {
            get { return currentReading.lbtAutoTestsPermissibleDrop; }
        }

        public string sLetByTestSubTitle
        {
            get
            {
                // Auto tests show a fixed drop of +/- 0.25 mBar here, not the stored permissible
                // drop. Manual tests get the pass-fail note, and any other value gives an empty
                // subtitle.
                if (lbtAutomaticOrManualTests == Resources.Enums.LBTAUTOORMANUALTESTS.AUTOMATICTESTS)
                {
                    return "(Auto - Permissible Drop: +/- 0.25 mBar)";
                }
                else if (lbtAutomaticOrManualTests == Resources.Enums.LBTAUTOORMANUALTESTS.MANUALTESTS)
                {
                    return "(Manual Pass-Fail)";
                }
                else
                {
                    return "";
                }
            }
        }

        public string sTightnessTestSubTitle
        {
            get {
                if (lbtAutomaticOrManualTests == Resources.Enums.LBTAUTOORMANUALTESTS.AUTOMATICTESTS)
                {
                    // Unlike the let-by subtitle, the tightness subtitle shows the stored
                    // permissible drop through its Description() text.
                    return "(Auto - Permissible Drop: " + lbtAutoTestsPermissibleDrop.Description() + ")";
                }
                else if (lbtAutomaticOrManualTests == Resources.Enums.LBTAUTOORMANUALTESTS.MANUALTESTS)
                {
                    return "(Manual Pass-Fail)";
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Test type and reading type for the let-by section. An UNASSIGNED test type blanks the
        /// let-by values below.
        /// </summary>
        public Resources.Enums.LBTTESTTYPE SelectedLBTTestType
        {
            get { return currentReading.lbtTestType; }
        }

        public Resources.Enums.LBTREADINGTYPE SelectedLBTReadingType
        {
            get { return currentReading.lbtReadingType; }
        }


        /// <summary>
        /// Formats the first FGA pressure in the unit chosen in settings. An infinite value,
        /// positive or negative, gives ---- in place of a number. Otherwise the millibar value is
        /// converted, and each unit has a threshold at or above which one decimal place is dropped,
        /// so small readings keep more precision.
        /// </summary>
        public string sFGAPressureReadingCurrentUnits
        {
            get
            {
                if (double.IsInfinity(currentReading.dPressureReadingMBar))
                {
                    return "----";
                }
                else
                {
                    string sPressure = "";

                    // Conversion is a single multiplication from millibar. A NaN value passes the
                    // infinity test and reaches the formatting below.
                    double dUnitsReading = currentReading.dPressureReadingMBar * App.SettingsData.fPressureUnitsMultiplierFromMBar;

                    // The threshold compares the absolute converted value, so -25 and 25 both
                    // count as small. In mbar with a multiplier of 1, 25 gives 25.00 and 35 gives
                    // 35.0.
                    if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MBAR)
                    {
                        if (Math.Abs(dUnitsReading) < 30)
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INH2O)
                    {
                        if (Math.Abs(dUnitsReading) < 30)
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMH2O)
                    {
                        // Millimetres of water use a higher cut-off of 300 and one fewer decimal
                        // place: 250.4 gives 250.4 and 312.6 gives 313.
                        if (Math.Abs(dUnitsReading) < 300)
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F0}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MH2O)
                    {
                        // MH2O drops to whole numbers at 30: 12.34 gives 12.3 and 45.6 gives 46.
                        if (Math.Abs(dUnitsReading) < 30)
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F0}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.KPA)
                    {
                        // kPa switches at 3: 2.5 gives 2.500 and 4.137 gives 4.14.
                        if (Math.Abs(dUnitsReading) < 3)
                        {
                            sPressure = string.Format("{0:F3}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.HPA)
                    {
                        if (Math.Abs(dUnitsReading) < 30)
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.PSI)
                    {
                        // PSI has no threshold, so every value gets three decimals: 0.5 gives
                        // 0.500 and 12 gives 12.000.
                        sPressure = string.Format("{0:F3}", dUnitsReading);
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INHG)
                    {
                        // INHG moves from three to two decimals at 1: 0.75 gives 0.750 and 1.5
                        // gives 1.50.
                        if (Math.Abs(dUnitsReading) < 1)
                        {
                            sPressure = string.Format("{0:F3}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMHG)
                    {
                        if (Math.Abs(dUnitsReading) < 30)
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                    }

                    // The unit label is the settings string. If the unit matches none of the
                    // branches, sPressure stays empty and the result is a space followed by the
                    // label.
                    return sPressure + " " + App.SettingsData.sPressureUnits;
                }
            }
        }

        /// <summary>
        /// Same thresholds and decimals as sFGAPressureReadingCurrentUnits, applied to the second
        /// manometer's value. A change to one of these three unit tables has to be copied to the
        /// other two to keep the outputs alike.
        /// </summary>
        public string sFGAPressure2ReadingCurrentUnits
        {
            get
            {
                // An infinite value on the second channel gives ---- on its own, whatever the
                // first channel holds.
                if (double.IsInfinity(currentReading.dPressure2ReadingMBar))
                {
                    return "----";
                }
                else
                {
                    string sPressure = "";

                    double dUnitsReading = currentReading.dPressure2ReadingMBar * App.SettingsData.fPressureUnitsMultiplierFromMBar;

                    if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MBAR)
                    {
                        if (Math.Abs(dUnitsReading) < 30)
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INH2O)
                    {
                        if (Math.Abs(dUnitsReading) < 30)
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMH2O)
                    {
                        if (Math.Abs(dUnitsReading) < 300)
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F0}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MH2O)
                    {
                        if (Math.Abs(dUnitsReading) < 30)
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F0}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.KPA)
                    {
                        if (Math.Abs(dUnitsReading) < 3)
                        {
                            sPressure = string.Format("{0:F3}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.HPA)
                    {
                        if (Math.Abs(dUnitsReading) < 30)
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.PSI)
                    {
                        sPressure = string.Format("{0:F3}", dUnitsReading);
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INHG)
                    {
                        if (Math.Abs(dUnitsReading) < 1)
                        {
                            sPressure = string.Format("{0:F3}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                    }
                    else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMHG)
                    {
                        if (Math.Abs(dUnitsReading) < 30)
                        {
                            sPressure = string.Format("{0:F2}", dUnitsReading);
                        }
                        else
                        {
                            sPressure = string.Format("{0:F1}", dUnitsReading);
                        }
                    }

                    return sPressure + " " + App.SettingsData.sPressureUnits;
                }
            }
        }

        /// <summary>
        /// General pressure text. An infinite value still gives ----, but only LIVEPRESSURE
        /// readings are converted to the unit in settings. Every other reading type is reported in
        /// millibar, whatever the settings say.
        /// </summary>
        public string sPressureReadingCurrentUnits
        {
            get
            {
                if (double.IsInfinity(currentReading.dPressureReadingMBar))
                {
                    return "----";
                }
                else
                {
                    // Live readings reuse the same unit table and thresholds as the FGA getters.
                    if (currentReading.readingType == READINGTYPE.LIVEPRESSURE)
                    {
                        string sPressure = "";

                        double dUnitsReading = currentReading.dPressureReadingMBar * App.SettingsData.fPressureUnitsMultiplierFromMBar;

                        if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MBAR)
                        {
                            if (Math.Abs(dUnitsReading) < 30)
                            {
                                sPressure = string.Format("{0:F2}", dUnitsReading);
                            }
                            else
                            {
                                sPressure = string.Format("{0:F1}", dUnitsReading);
                            }
                        }
                        else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INH2O)
                        {
                            if (Math.Abs(dUnitsReading) < 30)
                            {
                                sPressure = string.Format("{0:F2}", dUnitsReading);
                            }
                            else
                            {
                                sPressure = string.Format("{0:F1}", dUnitsReading);
                            }
                        }
                        else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMH2O)
                        {
                            if (Math.Abs(dUnitsReading) < 300)
                            {
                                sPressure = string.Format("{0:F1}", dUnitsReading);
                            }
                            else
                            {
                                sPressure = string.Format("{0:F0}", dUnitsReading);
                            }
                        }
                        else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MH2O)
                        {
                            if (Math.Abs(dUnitsReading) < 30)
                            {
                                sPressure = string.Format("{0:F1}", dUnitsReading);
                            }
                            else
                            {
                                sPressure = string.Format("{0:F0}", dUnitsReading);
                            }
                        }
                        else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.KPA)
                        {
                            if (Math.Abs(dUnitsReading) < 3)
                            {
                                sPressure = string.Format("{0:F3}", dUnitsReading);
                            }
                            else
                            {
                                sPressure = string.Format("{0:F2}", dUnitsReading);
                            }
                        }
                        else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.HPA)
                        {
                            if (Math.Abs(dUnitsReading) < 30)
                            {
                                sPressure = string.Format("{0:F2}", dUnitsReading);
                            }
                            else
                            {
                                sPressure = string.Format("{0:F1}", dUnitsReading);
                            }
                        }
                        else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.PSI)
                        {
                            sPressure = string.Format("{0:F3}", dUnitsReading);
                        }
                        else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INHG)
                        {
                            if (Math.Abs(dUnitsReading) < 1)
                            {
                                sPressure = string.Format("{0:F3}", dUnitsReading);
                            }
                            else
                            {
                                sPressure = string.Format("{0:F2}", dUnitsReading);
                            }
                        }
                        else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMHG)
                        {
                            if (Math.Abs(dUnitsReading) < 30)
                            {
                                sPressure = string.Format("{0:F2}", dUnitsReading);
                            }
                            else
                            {
                                sPressure = string.Format("{0:F1}", dUnitsReading);
                            }
                        }

                        return sPressure + " " + App.SettingsData.sPressureUnits;
                        
                    }
                    else
                    {
                        // Non-live readings skip the multiplier and show millibar with the MBAR
                        // description. 21.456 gives 21.46, and -31.2 gives -31.2 because the
                        // absolute value is tested against 30.
                        if (Math.Abs(currentReading.dPressureReadingMBar) < 30)
                        {
                            return string.Format("{0:F2} {1}", currentReading.dPressureReadingMBar, Resources.Enums.PRESSUREUNITS.MBAR.Description());
                        }
                        else
                        {
                            return string.Format("{0:F1} {1}", currentReading.dPressureReadingMBar, Resources.Enums.PRESSUREUNITS.MBAR.Description());
                        }
                    } 
                }
            }
        }

        /// <summary>
        /// HTML colour name for the working pressure. It is black for an infinite value, red
        /// outside the selected standard's band, and green inside the band or when the standard is
        /// neither BS6400 nor IGEM13.
        /// </summary>
        string GetHtmlWorkingPressureTextColor
        {
            get
            {
                if (double.IsInfinity(currentReading.dPressureReadingMBar))
                {
                    return "black";
                }
                else
                {
                    // The BS6400 band is 19 to 23 inclusive. It is compared on the raw millibar
                    // value, whatever the display units. So 19.0 and 23.0 are green, while 18.9
                    // and 23.1 are red.
                    if (currentReading.iWorkingPressureStandard == WORKINGPRESSURESTANDARD.BS6400)
                    {
                        if (currentReading.dPressureReadingMBar < 19 || currentReading.dPressureReadingMBar > 23)
                        {
                            return "red";
                        }
                        else
                        {
                            return "green";
                        }
                    }
                    else if (currentReading.iWorkingPressureStandard == WORKINGPRESSURESTANDARD.IGEM13)
                    {
                        // IGEM13 differs only in its lower bound of 18.5, so 18.7 is green under
                        // IGEM13 but red under BS6400.
                        if (currentReading.dPressureReadingMBar < 18.5 || currentReading.dPressureReadingMBar > 23)
                        {
                            return "red";
                        }
                        else
                        {
                            return "green";
                        }
                    }
                    else
                    {
                        // Any other standard has no band and gives green. A NaN pressure also ends
                        // up green under either standard, because both comparisons with NaN are
                        // false.
                        return "green";
                    }
                }
            }
        }

        /// <summary>
        /// PDF counterpart of the HTML colour above, returning PdfSharp brushes from the same
        /// limits. The two getters must change together, or the PDF and HTML reports will colour
        /// the same reading differently.
        /// </summary>
        XSolidBrush GetPDFWorkingPressureTextColor
        {
            get
            {
                if (double.IsInfinity(currentReading.dPressureReadingMBar))
                {
                    return XBrushes.Black;
                }
                else
                {
                    if (currentReading.iWorkingPressureStandard == WORKINGPRESSURESTANDARD.BS6400)
                    {
                        if (currentReading.dPressureReadingMBar < 19 || currentReading.dPressureReadingMBar > 23)
                        {
                            return XBrushes.Red;
                        }
                        else
                        {
                            return XBrushes.Green;
                        }
                    }
                    else if (currentReading.iWorkingPressureStandard == WORKINGPRESSURESTANDARD.IGEM13)
                    {
                        if (currentReading.dPressureReadingMBar < 18.5 || currentReading.dPressureReadingMBar > 23)
                        {
                            return XBrushes.Red;
                        }
                        else
                        {
                            return XBrushes.Green;
                        }
                    }
                    else
                    {
                        return XBrushes.Green;
                    }
                }
            }
        }

        public string sDateTimeLetByStart
        {
            get
            {
                // The test-type check comes before the date check, so a stored start time is
                // hidden when the test type is UNASSIGNED.
                if (SelectedLBTTestType == LBTTESTTYPE.UNASSIGNED)
                {
                    return "";
                }
                else
                {
                    // DateTime.MinValue means no start time is stored and gives an empty string.
                    // Any other value uses current-culture ToString().
                    if (currentReading.dtDateTimeLetByStart != DateTime.MinValue)
                    {
                        return currentReading.dtDateTimeLetByStart.ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
            }
        }

        /// <summary>
        /// Initial let-by pressure, always in millibar and never converted to the unit in settings.
        /// An UNASSIGNED test type gives an empty string and an infinite value gives ----.
        /// Otherwise it shows two decimals below 30 and one from 30 up, so 20.456 gives 20.46.
        /// </summary>
        public string sLetByInitialPressureReadingCurrentUnits
        {
            get
            {
                if (SelectedLBTTestType == LBTTESTTYPE.UNASSIGNED)
                {
                    return "";
                }
                else
                {

                    if (double.IsInfinity(currentReading.dLetByInitialPressureReadingMBar))
                    {
                        return "----";
                    }
                    else
                    {
                        // The cut-off of 30 matches the millibar rule in
                        // sPressureReadingCurrentUnits, so the same value shows alike in both
                        // places.
                        if (Math.Abs(currentReading.dLetByInitialPressureReadingMBar) < 30)
                        {
                            return string.Format("{0:F2} {1}", currentReading.dLetByInitialPressureReadingMBar, Resources.Enums.PRESSUREUNITS.MBAR.Description());
                        }
                        else
                        {
                            return string.Format("{0:F1} {1}", currentReading.dLetByInitialPressureReadingMBar, Resources.Enums.PRESSUREUNITS.MBAR.Description());
                        }
                    }
                }
            }
        }




    }
}
