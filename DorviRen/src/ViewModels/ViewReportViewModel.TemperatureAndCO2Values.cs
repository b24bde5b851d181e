using System;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Acr.UserDialogs;
using PdfSharp.Pdf;
using PdfSharp.Drawing;

#if IOS
using UIKit;
#endif

using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using ImageFromXamarinUI;

using DorviRen.Resources.Enums;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        public string sAverageTemperatureReadingCurrentUnits
        {
            get
            {
                string sTempReading = "";

                if (Double.IsInfinity(currentReading.dAverageTemperatureReadingDegsC))
                {
                    if (!bFormatTempForPrinter)
                    {
                        sTempReading = sNoTempProbe;
                    }
                    else
                    {
                        sTempReading = "----";
                    }
                }
                else
                {
                    string sUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter)
                    {
                        // Change '°' to 'Deg'
                        sUnits = sUnits.Replace("°", "Deg");
                    }

                    sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dAverageTemperatureReadingDegsC));
                    sTempReading = sTempReading + " " + sUnits;
                }

                return (sTempReading);
            }
        }

        public string sTemperatureReadingCurrentUnits
        {
            get
            {
                string sTempReading = "";

                if (Double.IsInfinity(currentReading.dTemperatureReadingDegsC))
                {
                    if (!bFormatTempForPrinter)
                    {
                        sTempReading = sNoTempProbe;
                    }
                    else
                    {
                        sTempReading = "----";
                    }
                }
                else
                {
                    string sUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter)
                    {
                        // Change '°' to 'Deg'
                        sUnits = sUnits.Replace("°", "Deg");
                    }

                    sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dTemperatureReadingDegsC));

                    sTempReading = sTempReading + " " + sUnits;
                }

                return (sTempReading);
            }
        }

        public string sTemperature1ReadingCurrentUnits
        {
            get
            {
                string sTempReading = "";

                if (Double.IsInfinity(currentReading.dTemp1ReadingDegsC))
                {
                    if (!bFormatTempForPrinter)
                    {
                        sTempReading = sNoTempProbe;
                    }
                    else
                    {
                        sTempReading = "----";
                    }
                }
                else
                {
                    string sUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter)
                    {
                        // Change '°' to 'Deg'
                        sUnits = sUnits.Replace("°", "Deg");
                    }

                    sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dTemp1ReadingDegsC));

                    sTempReading = sTempReading + " " + sUnits;
                }

                return (sTempReading);
            }
        }

        public string sTemperature2ReadingCurrentUnits
        {
            get
            {
                string sTempReading = "";

                string sUnits = App.SettingsData.sTemperatureUnits;

                if (bFormatTempForPrinter)
                {
                    // Change '°' to 'Deg'
                    sUnits = sUnits.Replace("°", "Deg");
                }

                if (currentReading.readingType == READINGTYPE.DIFFTEMP ||
                    currentReading.readingType == READINGTYPE.DIFFTEMP2X)
                {
                    if (Double.IsInfinity(currentReading.dTemp2ReadingDegsC))
                    {
                        if (!bFormatTempForPrinter)
                        {
                            sTempReading = sNoTempProbe;
                        }
                        else
                        {
                            sTempReading = "----";
                        }
                    }
                    else
                    {
                        sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dTemp2ReadingDegsC));
                        sTempReading = sTempReading + " " + sUnits;
                    }
                }
                else if (currentReading.readingType == READINGTYPE.FGA)
                {
                    if (Double.IsInfinity(currentReading.dTemp2ReadingDegsC))
                    {
                        if (!bFormatTempForPrinter)
                        {
                            sTempReading = sNoTempProbe;
                        }
                        else
                        {
                            sTempReading = "----";
                        }

                        if (Double.IsInfinity(currentReading.dInternalTempDegsC))
                        {
                            sTempReading = "----";
                        }
                        else
                        {
                            sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dInternalTempDegsC));
                            sTempReading = sTempReading + " " + sUnits;
                        }
                    }
                    else
                    {
                        sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dTemp2ReadingDegsC));
                        sTempReading = sTempReading + " " + sUnits;
                    }
                }

                return (sTempReading);
            }
        }

        public string sTemperatureDifferenceReadingCurrentUnits
        {
            get
            {
                string sTempReading = "";

                string sUnits = App.SettingsData.sTemperatureUnits;

                if (bFormatTempForPrinter)
                {
                    // Change '°' to 'Deg'
                    sUnits = sUnits.Replace("°", "Deg");
                }

                if (currentReading.readingType == READINGTYPE.DIFFTEMP ||
                    currentReading.readingType == READINGTYPE.DIFFTEMP2X)
                {
                    if (Double.IsInfinity(currentReading.dTemp1ReadingDegsC) ||
                        Double.IsInfinity(currentReading.dTemp2ReadingDegsC) ||
                        Double.IsInfinity(currentReading.dTempDiffReadingDegsC))
                    {
                        sTempReading = "----";
                        return (sTempReading);
                    }

                    sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(currentReading.dTempDiffReadingDegsC));
                    sTempReading = sTempReading + " " + sUnits;
                }
                else if (currentReading.readingType == READINGTYPE.FGA)
                {
                    if (Double.IsInfinity(currentReading.dTempDiffReadingDegsC))
                    {
                        sTempReading = "----";
                    }
                    else
                    {
                        sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(currentReading.dTempDiffReadingDegsC));
                        sTempReading = sTempReading + " " + sUnits;
                    }
                }

                return (sTempReading);
            }
        }

        String GetHtmlDiffTempTextColor
        {
            get
            {
                if (currentReading.readingType == READINGTYPE.DIFFTEMP ||
                    currentReading.readingType == READINGTYPE.DIFFTEMP2X)
                {
                    if (Double.IsInfinity(currentReading.dTemp1ReadingDegsC) ||
                        Double.IsInfinity(currentReading.dTemp2ReadingDegsC) ||
                        Double.IsInfinity(currentReading.dTempDiffReadingDegsC))
                    {
                        return ("Black");
                    }

                    if (Double.IsInfinity(currentReading.dTempDiffReadingDegsC) || currentReading.dTempDiffReadingDegsC < 0.0)
                    {
                        return ("red");
                    }
                    else
                    {
                        return ("Black");
                    }
                }
                else if (currentReading.readingType == READINGTYPE.FGA)
                {
                    if (Double.IsInfinity(currentReading.dTempDiffReadingDegsC) || currentReading.dTempDiffReadingDegsC < 0.0)
                    {
                        return ("red");
                    }
                    else
                    {
                        return ("Black");
                    }
                }

                return ("Black");
            }
        }

        XSolidBrush GetPDFDiffTempTextColor
        {
            get
            {
                if (currentReading.readingType == READINGTYPE.DIFFTEMP ||
                    currentReading.readingType == READINGTYPE.DIFFTEMP2X)
                {
                    if (Double.IsInfinity(currentReading.dTemp1ReadingDegsC) ||
                        Double.IsInfinity(currentReading.dTemp2ReadingDegsC) ||
                        Double.IsInfinity(currentReading.dTempDiffReadingDegsC))
                    {
                        return (XBrushes.Black);
                    }

                    if (Double.IsInfinity(currentReading.dTempDiffReadingDegsC) || currentReading.dTempDiffReadingDegsC < 0.0)
                    {
                        return (XBrushes.Red);
                    }
                    else
                    {
                        return (XBrushes.Black);
                    }
                }
                else if (currentReading.readingType == READINGTYPE.FGA)
                {
                    if (Double.IsInfinity(currentReading.dTempDiffReadingDegsC) || currentReading.dTempDiffReadingDegsC < 0.0)
                    {
                        return (XBrushes.Red);
                    }
                    else
                    {
                        return (XBrushes.Black);
                    }
                }

                return (XBrushes.Black);
            }
        }

        String GetHtmlCalDueDateTextColor
        {
            get
            {
                if (App.SettingsData.iLocation == LOCATION.RESTOFTHEWORLD)
                {
                    return ("Black");
                }

                if (currentReading.dtNextCalibrationDate != DateTime.MinValue)
                {
                    if (currentReading.dtDateTimeReadingTaken >= currentReading.dtNextCalibrationDate)
                    {
                        return ("Red");
                    }
                    else if (currentReading.dtNextCalibrationDate.Subtract(currentReading.dtDateTimeReadingTaken).Days <= 30)
                    {
                        return ("Orange");
                    }
                    else
                    {
                        return ("Green");
                    }
                }

                return ("Black");
            }
        }

        public string sEfficiencyLabel
        {
            get
            {
                return (currentReading.sEfficiencyTitle);
            }
        }

        public string sEfficiencyValue
        {
            get
            {
                return (currentReading.sEfficiencyValue);
            }
        }

        public string sSP1000BLESerialNumberValue
        {
            get
            {
                return ("SP1000: " + currentReading.sSP1000SerialNumber);
            }
        }

        public string sSP700BLESerialNumberValue
        {
            get
            {
                return ("SP700: " + currentReading.sSP700SerialNumber);
            }
        }

        public string sSP597BLESerialNumberValue
        {
            get
            {
                return ("SP597: " + currentReading.sSP597SerialNumber);
            }
        }
        
        XSolidBrush GetPDFCalDueDateTextColor
        {
            get
            {
                if (App.SettingsData.iLocation == LOCATION.RESTOFTHEWORLD)
                {
                    return (XBrushes.Black);
                }

                if (currentReading.dtNextCalibrationDate != DateTime.MinValue)
                {
                    if (currentReading.dtDateTimeReadingTaken >= currentReading.dtNextCalibrationDate)
                    {
                        return(XBrushes.Red);
                    }
                    else if (currentReading.dtNextCalibrationDate.Subtract(currentReading.dtDateTimeReadingTaken).Days <= 30)
                    {
                        return (XBrushes.Orange);
                    }
                    else
                    {
                        return (XBrushes.Green);
                    }
                }

                return(XBrushes.Black);
            }
        }

        public string sCO2ReadingPPM
        {
            get
            {
                if(Double.IsInfinity(currentReading.dCO2ReadingPPM))
                {
                    return("----");
                }

                return (String.Format("{0:F0} PPM", currentReading.dCO2ReadingPPM));
            }
        }

        String GetHtmlCO2ReadingTextColor
        {
            get
            {
                if(Double.IsInfinity(currentReading.dCO2ReadingPPM))
                {
                    return ("black");
                }
                else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return ("red");
                    }
                    else if (currentReading.dCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && currentReading.dCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return ("orange");
                    }
                    else
                    {
                        return ("black");
                    }
                }
                else
                {
                    return ("black");
                }
            }
        }

        XSolidBrush GetPDFCO2ReadingTextColor
        {
            get
            {
                if(Double.IsInfinity(currentReading.dCO2ReadingPPM))
                {
                    return(XBrushes.Black);
                }
                else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return (XBrushes.Red);
                    }
                    else if (currentReading.dCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && currentReading.dCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return (XBrushes.Orange);
                    }
                    else
                    {
                        return (XBrushes.Black);
                    }
                }
                else
                {
                    return (XBrushes.Black);
                }

            }
        }

        public string sMinCO2ReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentReading.dTotalMinAmbientCO2ReadingPPM))
                {
                    return ("----");
                }

                return (String.Format("{0:F0} PPM", currentReading.dTotalMinAmbientCO2ReadingPPM));
            }
        }

        String GetHtmlMinCO2ReadingTextColor
        {
            get
            {
                if (Double.IsInfinity(currentReading.dTotalMinAmbientCO2ReadingPPM))
                {
                    return ("black");
                }
                else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dTotalMinAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return ("red");
                    }
                    else if (currentReading.dTotalMinAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && currentReading.dTotalMinAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return ("orange");
                    }
                    else
                    {
                        return ("black");
                    }
                }
                else
                {
                    return ("black");
                }
            }
        }

        XSolidBrush GetPDFMinCO2ReadingTextColor
        {
            get
            {
                if (Double.IsInfinity(currentReading.dTotalMinAmbientCO2ReadingPPM))
                {
                    return (XBrushes.Black);
                }
                else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dTotalMinAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return (XBrushes.Red);
                    }
                    else if (currentReading.dTotalMinAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && currentReading.dTotalMinAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return (XBrushes.Orange);
                    }
                    else
                    {
                        return (XBrushes.Black);
                    }
                }
                else
                {
                    return (XBrushes.Black);
                }

            }
        }

        public string sMaxCO2ReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentReading.dTotalMaxAmbientCO2ReadingPPM))
                {
                    return ("----");
                }

                return (String.Format("{0:F0} PPM", currentReading.dTotalMaxAmbientCO2ReadingPPM));
            }
        }

        String GetHtmlMaxCO2ReadingTextColor
        {
            get
            {
                if (Double.IsInfinity(currentReading.dTotalMaxAmbientCO2ReadingPPM))
                {
                    return ("black");
                }
                else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dTotalMaxAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return ("red");
                    }
                    else if (currentReading.dTotalMaxAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && currentReading.dTotalMaxAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return ("orange");
                    }
                    else
                    {
                        return ("black");
                    }
                }
                else
                {
                    return ("black");
                }
            }
        }

        XSolidBrush GetPDFMaxCO2ReadingTextColor
        {
            get
            {
                if (Double.IsInfinity(currentReading.dTotalMaxAmbientCO2ReadingPPM))
                {
                    return (XBrushes.Black);
                }
                else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dTotalMaxAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return (XBrushes.Red);
                    }
                    else if (currentReading.dTotalMaxAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && currentReading.dTotalMaxAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return (XBrushes.Orange);
                    }
                    else
                    {
                        return (XBrushes.Black);
                    }
                }
                else
                {
                    return (XBrushes.Black);
                }

            }
        }

        public string sAverageCO2ReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentReading.dTotalAverageAmbientCO2ReadingPPM))
                {
                    return ("----");
                }

                return (String.Format("{0:F0} PPM", currentReading.dTotalAverageAmbientCO2ReadingPPM));
            }
        }

        String GetHtmlAverageCO2ReadingTextColor
        {
            get
            {
                if (Double.IsInfinity(currentReading.dTotalAverageAmbientCO2ReadingPPM))
                {
                    return ("black");
                }
                else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dTotalAverageAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return ("red");
                    }
                    else if (currentReading.dTotalAverageAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && currentReading.dTotalAverageAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return ("orange");
                    }
                    else
                    {
                        return ("black");
                    }
                }
                else
                {
                    return ("black");
                }
            }
        }

        XSolidBrush GetPDFAverageCO2ReadingTextColor
        {
            get
            {
                if (Double.IsInfinity(currentReading.dTotalAverageAmbientCO2ReadingPPM))
                {
                    return (XBrushes.Black);
                }
                else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dTotalAverageAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return (XBrushes.Red);
                    }
                    else if (currentReading.dTotalAverageAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && currentReading.dTotalAverageAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return (XBrushes.Orange);
                    }
                    else
                    {
                        return (XBrushes.Black);
                    }
                }
                else
                {
                    return (XBrushes.Black);
                }

            }
        }

        public string sAmbientCO2TestTotalTimeMinSecs
        {
            get
            {
                if(currentReading.iAmbientCO2TestTotalTimeSecs == Int32.MinValue)
                {
                    return ("----");
                }

                int iMins = currentReading.iAmbientCO2TestTotalTimeSecs / 60;
                string sMins = iMins == 1 ? "Min" : "Mins";
                int iSecs = currentReading.iAmbientCO2TestTotalTimeSecs % 60;
                string sSecs = iSecs == 1 ? "Sec" : "Secs";

                if (iMins > 0)
                {
                    return (String.Format("{0} {1} {2} {3}", iMins, sMins, iSecs, sSecs));
                }
                else
                {
                    return (String.Format("{0} {1}", iSecs, sSecs));
                }
            }
        }

        public string sLoggerMinCO2ReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentReading.dLoggerMinCO2ReadingPPM))
                {
                    return ("----");
                }

                return (String.Format("{0:F0} PPM", currentReading.dLoggerMinCO2ReadingPPM));
            }
        }

        public string sLoggerMaxCO2ReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentReading.dLoggerMaxCO2ReadingPPM))
                {
                    return ("----");
                }

                return (String.Format("{0:F0} PPM", currentReading.dLoggerMaxCO2ReadingPPM));
            }
        }
        public string sLoggerAverageCO2ReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentReading.dLoggerAverageCO2ReadingPPM))
                {
                    return ("----");
                }

                return (String.Format("{0:F0} PPM", currentReading.dLoggerAverageCO2ReadingPPM));
            }
        }

        public String GetSubReadingCO2NoUnits(SubReadingModel subReading)
        {
            if (Double.IsInfinity(subReading.dCO2ReadingPPM))
            {
                return ("----");
            }

            return (String.Format("{0:F0}", subReading.dCO2ReadingPPM));
        }

        public string sLoggerMinTemperatureReadingCurrentUnits
        {
            get
            {
                string sTempReading = "";

                if (Double.IsInfinity(currentReading.dLoggerMinTemperatureReadingDegsC))
                {
                    if (!bFormatTempForPrinter)
                    {
                        sTempReading = sNoTempProbe;
                    }
                    else
                    {
                        sTempReading = "----";
                    }
                }
                else
                {
                    string sUnits = App.SettingsData.sTemperatureUnits;

                    if(bFormatTempForPrinter)
                    {
                        // Change '°' to 'Deg'
                        sUnits = sUnits.Replace("°", "Deg");
                    }

                    sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dLoggerMinTemperatureReadingDegsC));
                    sTempReading = sTempReading + " " + sUnits;
                }

                return (sTempReading);
            }
        }

        public string sLoggerMaxTemperatureReadingCurrentUnits
        {
            get
            {
                string sTempReading = "";

                if (Double.IsInfinity(currentReading.dLoggerMaxTemperatureReadingDegsC))
                {
                    if (!bFormatTempForPrinter)
                    {
                        sTempReading = sNoTempProbe;
                    }
                    else
                    {
                        sTempReading = "----";
                    }
                }
                else
                {
                    string sUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter)
                    {
                        // Change '°' to 'Deg'
                        sUnits = sUnits.Replace("°", "Deg");
                    }

                    sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dLoggerMaxTemperatureReadingDegsC));
                    sTempReading = sTempReading + " " + sUnits;
                }

                return (sTempReading);
            }
        }

        public string sLoggerAverageTemperatureReadingCurrentUnits
        {
            get
            {
                string sTempReading = "";

                if (Double.IsInfinity(currentReading.dLoggerAverageTemperatureReadingDegsC))
                {
                    if (!bFormatTempForPrinter)
                    {
                        sTempReading = sNoTempProbe;
                    }
                    else
                    {
                        sTempReading = "----";
                    }
                }
                else
                {
                    string sUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter)
                    {
                        // Change '°' to 'Deg'
                        sUnits = sUnits.Replace("°", "Deg");
                    }

                    sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dLoggerAverageTemperatureReadingDegsC));
                    sTempReading = sTempReading + " " + sUnits;
                }

                return (sTempReading);
            }
        }

        public string sHumidityReadingCurrentUnits
        {
            get
            {
                string sTempReading = "";

                if (Double.IsInfinity(currentReading.dHumidityReadingPercentRH))
                {
                    sTempReading = "----";
                }
                else
                {
                    string sUnits = App.SettingsData.sHumidityUnits;
                    sTempReading = String.Format("{0:F1}", currentReading.dHumidityReadingPercentRH);
                    sTempReading = sTempReading + " " + sUnits;
                }

                return (sTempReading);
            }
        }

        public string sWetBulbTemperatureReadingCurrentUnits
        {
            get
            {
                string sTempReading = "";

                if (Double.IsInfinity(currentReading.dWetBulbTemperatureReadingDegsC))
                {
                    if (!bFormatTempForPrinter)
                    {
                        sTempReading = sNoTempProbe;
                    }
                    else
                    {
                        sTempReading = "----";
                    }
                }
                else
                {
                    string sUnits = App.SettingsData.sTemperatureUnits;

                    if (bFormatTempForPrinter)
                    {
                        // Change '°' to 'Deg'
                        sUnits = sUnits.Replace("°", "Deg");
                    }

                    sTempReading = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dWetBulbTemperatureReadingDegsC));
                    sTempReading = sTempReading + " " + sUnits;
                }

                return (sTempReading);
            }
        }
    }
}
