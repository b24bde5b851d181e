/*
 * Turns the fields of currentReading into display text and colours for a report: supply-air
 * wet-bulb, dew-point and delta temperatures, an energy figure, and, for rooms 1 to 4, an SP1000
 * serial and CO2 value and an SP700 serial and CO value. Each numeric getter treats an infinite
 * reading as absent and shows "----". Temperatures and energy go through App.SettingsData
 * conversions, and the matching unit text is appended. For each room's CO2 and CO value, a private
 * HTML getter returns a colour name and a PDF getter returns a PdfSharp brush; the two in each
 * pair apply the same tests in the same order. When the page is popped, OnPopAsync replaces the
 * container registration for this view model and then calls Cleanup.
 */
using System;
using Xamarin.Forms;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using System.Resources;
using DorviRen.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using DorviRen.Models;
using DorviRen.Resources.Enums;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Wet-bulb supply-air temperature as text. The stored value is in degrees C and is
        /// converted to the user's chosen scale just before formatting, so the text changes when
        /// the settings change without the reading changing.
        /// </summary>
        public String sSupplyAirWetBulbTemperatureValueCurrentUnits
        {
            get
            {
                string sValue = "";
                // An infinite value is the "no reading" marker. NaN is not caught by IsInfinity;
                // it would pass on to the conversion and formatting.
                if (double.IsInfinity(currentReading.dSupplyAirWetBulbTemperatureReadingDegsC))
                {
                    sValue = "----";
                }
                else
                {
                    string currentUnits = App.SettingsData.sTemperatureUnits;
                    // With bFormatTempForPrinter set, only the degree sign in the unit text is
                    // replaced. For example, a unit string of "°C" would become "DegC", while the
                    // number itself is unchanged.
                    if (bFormatTempForPrinter)
                    {
                        currentUnits = currentUnits.Replace("°", "Deg");
                    }
                    // F1 rounds to one decimal using the current culture, so 21.46 in the chosen
                    // units prints as "21.5" (or "21,5" under a comma-decimal culture), followed
                    // by a space and the unit text.
                    sValue = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dSupplyAirWetBulbTemperatureReadingDegsC));
                    sValue += " " + currentUnits;
                }
                return sValue;
            }
        }

        /// <summary>
        /// Dew-point supply-air temperature as text, read from
        /// dSupplyAirDewBulbTemperatureReadingDegsC. It follows the wet-bulb getter step for step,
        /// including the absolute conversion that applies the offset.
        /// </summary>
        public String sSupplyAirDewPointTemperatureValueCurrentUnits
        {
            get
            {
                string sValue = "";
                if (Double.IsInfinity(currentReading.dSupplyAirDewBulbTemperatureReadingDegsC))
                {
                    sValue = "----";
                }
                else
                {
                    string currentUnits = App.SettingsData.sTemperatureUnits;
                    if (bFormatTempForPrinter)
                    {
                        currentUnits = currentUnits.Replace("°", "Deg");
                    }
                    sValue = String.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(currentReading.dSupplyAirDewBulbTemperatureReadingDegsC));
                    sValue += " " + currentUnits;
                }
                return sValue;
            }
        }

        /// <summary>
        /// Supply-air temperature difference as text. A negative difference keeps its sign, so a
        /// converted value of -3.26 prints as "-3.3" with the unit text after it.
        /// </summary>
        public String sSupplyAirDeltaTemperatureValueCurrentUnits
        {
            get
            {
                string sValue = "";
                if (Double.IsInfinity(currentReading.dSupplyAirDeltaTemperatureReadingDegsC))
                {
                    sValue = "----";
                }
                else
                {
                    string currentUnits = App.SettingsData.sTemperatureUnits;
                    if (bFormatTempForPrinter)
                    {
                        currentUnits = currentUnits.Replace("°", "Deg");
                    }
                    // The delta is a temperature difference, so it goes through the difference
                    // conversion, ConvertDegCDifferenceToCurrentUnits: the scale applies but not
                    // the offset.
                    sValue = String.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(currentReading.dSupplyAirDeltaTemperatureReadingDegsC));
                    sValue += " " + currentUnits;
                }
                return sValue;
            }
        }

        /// <summary>
        /// Energy figure as text. The stored value is in BTU/h and is converted by
        /// ConvertBTUhToCurrentUnits, then suffixed with sCoolAndHeatEnergyUnits.
        /// </summary>
        public String sEnergyValueCurrentUnits
        {
            get
            {
                string sValue = "";
                if (Double.IsInfinity(currentReading.dEnergyValueBTUh))
                {
                    sValue = "----";
                }
                else
                {
                    // The energy units get no printer substitution: bFormatTempForPrinter affects
                    // only the three temperature getters above.
                    sValue = String.Format("{0:F1}", App.SettingsData.ConvertBTUhToCurrentUnits(currentReading.dEnergyValueBTUh));
                    sValue += " " + App.SettingsData.sCoolAndHeatEnergyUnits;
                }
                return sValue;
            }
        }

        /// <summary>
        /// Label plus serial number with no check. A null serial concatenates as an empty string,
        /// giving just "SP1000: ".
        /// </summary>
        public String sRoom1SP1000BLESerialNumberValue
        {
            get
            {
                return "SP1000: " + currentReading.sRoom1SP1000SerialNumber;
            }
        }

        /// <summary>
        /// CO2 text rounded to a whole number by F0, so 799.6 prints as "800 PPM". The colour
        /// getters compare the unrounded value, so text and colour can disagree at a limit: 1499.6
        /// reads "1500 PPM" but is still below a critical level of 1500.
        /// </summary>
        public String sRoom1SP1000CO2ReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom1SP1000CO2ReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dRoom1SP1000CO2ReadingPPM);
                }
            }
        }

        /// <summary>
        /// HTML colour name for room 1's CO2 text, in lower case. The PDF getter below must give
        /// the same result for the same inputs, so change both together.
        /// </summary>
        private string GetHtmlRoom1SP1000CO2ReadingTextColor
        {
            get
            {
                // An absent reading is black everywhere, before the location is checked.
                if (double.IsInfinity(currentReading.dRoom1SP1000CO2ReadingPPM))
                {
                    return "black";
                }

                // CO2 colouring happens only in the UK. In any other location every finite value
                // stays black, whatever the alert levels are.
                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom1SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return "red";
                    }
                }

                // Orange band, UK only: warning level inclusive up to critical level exclusive.
                // With a warning of 1000 and a critical of 1500, 1200 gives orange, 1500 gives red
                // (returned above) and 999 falls through to black. If the warning level is not
                // below the critical level, the band is empty and orange never appears.
                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom1SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM)
                    {
                        if (currentReading.dRoom1SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            return "orange";
                        }
                    }
                }

                return "black";
            }
        }

        /// <summary>
        /// PDF brush for room 1's CO2 text, using the shared static XBrushes brushes. It mirrors
        /// the HTML getter above: red at or above critical in the UK, orange from warning up to
        /// critical in the UK, otherwise black.
        /// </summary>
        private XSolidBrush GetPDFRoom1SP1000CO2ReadingTextColor
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom1SP1000CO2ReadingPPM))
                {
                    return XBrushes.Black;
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom1SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return XBrushes.Red;
                    }
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom1SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM)
                    {
                        if (currentReading.dRoom1SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            return XBrushes.Orange;
                        }
                    }
                }

                return XBrushes.Black;
            }
        }

        /// <summary>
        /// SP700 label plus room 1's SP700 serial, built the same way as the SP1000 label.
        /// </summary>
        public String sRoom1SP700BLESerialNumberValue
        {
            get
            {
                return "SP700: " + currentReading.sRoom1SP700SerialNumber;
            }
        }

        /// <summary>
        /// CO text for room 1, rounded to a whole number by F0, the same as the CO2 text.
        /// </summary>
        public String sRoom1SP700COReadingPPM
        {
            get
            {
                // Infinity shows "----" here. The colour getters keep both a missing CO value and
                // a true zero black, so the two are told apart by the text alone.
                if (Double.IsInfinity(currentReading.dRoom1SP700COReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dRoom1SP700COReadingPPM);
                }
            }
        }

        /// <summary>
        /// HTML colour name for room 1's CO text. These CO getters return capitalised names, unlike
        /// the lower-case CO2 ones.
        /// </summary>
        private string GetHtmlRoom1SP700COReadingTextColor
        {
            get
            {
                // dc711Model belongs to the whole reading, not to a room, so an HCO or NO_HCO
                // model turns the CO colour black in all four rooms at once.
                if (currentReading.dRoom1SP700COReadingPPM == 0 || double.IsInfinity(currentReading.dRoom1SP700COReadingPPM) ||
                    currentReading.dc711Model == DC711MODEL.HCO ||
                    currentReading.dc711Model == DC711MODEL.NO_HCO)
                    return "Black";

                // The high CO alert applies in every location setting, not only in the UK. It is
                // checked before the UK-only orange band, so a value at or above both limits
                // comes out red.
                if (currentReading.dRoom1SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                {
                    return "Red";
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    // The orange limit is the fixed 350, not a setting, and is tested only after
                    // the red test fails. With a high alert level of 400 in the UK: 360 gives
                    // orange, 400 gives red, and 349 gives black. Outside the UK, 360 gives black.
                    // If the high alert level is 350 or lower, red is returned first and orange
                    // never appears.
                    if (currentReading.dRoom1SP700COReadingPPM >= 350)
                    {
                        return "Orange";
                    }
                }

                return "Black";
            }
        }

        /// <summary>
        /// PDF brush for room 1's CO text. It uses the same black cases, the same red test against
        /// iHighCOAlertLevelPPM in any location, and the same UK-only orange at 350 as the HTML
        /// getter.
        /// </summary>
        private XSolidBrush GetPDFRoom1SP700COReadingTextColor
        {
            get
            {
                if (currentReading.dRoom1SP700COReadingPPM == 0 || double.IsInfinity(currentReading.dRoom1SP700COReadingPPM) ||
                    currentReading.dc711Model == DC711MODEL.HCO ||
                    currentReading.dc711Model == DC711MODEL.NO_HCO)
                    return XBrushes.Black;

                if (currentReading.dRoom1SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                {
                    return XBrushes.Red;
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom1SP700COReadingPPM >= 350)
                    {
                        return XBrushes.Orange;
                    }
                }

                return XBrushes.Black;
            }
        }

        /// <summary>
        /// Room 2's SP1000 label, read from sRoom2SP1000SerialNumber.
        /// </summary>
        public String sRoom2SP1000BLESerialNumberValue
        {
            get
            {
                return "SP1000: " + currentReading.sRoom2SP1000SerialNumber;
            }
        }

        /// <summary>
        /// Room 2's CO2 text: "----" when infinite, otherwise rounded with F0 and suffixed " PPM".
        /// </summary>
        public String sRoom2SP1000CO2ReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom2SP1000CO2ReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dRoom2SP1000CO2ReadingPPM);
                }

            }
        }

        /// <summary>
        /// Room 2 CO2 HTML colour. It uses the same UK-only critical and warning tests as room 1,
        /// applied to dRoom2SP1000CO2ReadingPPM.
        /// </summary>
        private string GetHtmlRoom2SP1000CO2ReadingTextColor
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom2SP1000CO2ReadingPPM))
                {
                    return "black";
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom2SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return "red";
                    }
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom2SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM)
                    {
                        if (currentReading.dRoom2SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            return "orange";
                        }
                    }
                }

                return "black";
            }
        }

        /// <summary>
        /// Room 2 CO2 brush. It must stay in step with the room 2 HTML getter above.
        /// </summary>
        private XSolidBrush GetPDFRoom2SP1000CO2ReadingTextColor
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom2SP1000CO2ReadingPPM))
                {
                    return XBrushes.Black;
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom2SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return XBrushes.Red;
                    }
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom2SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM)
                    {
                        if (currentReading.dRoom2SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            return XBrushes.Orange;
                        }
                    }
                }

                return XBrushes.Black;
            }
        }

        /// <summary>
        /// Room 2's SP700 label, read from sRoom2SP700SerialNumber.
        /// </summary>
        public String sRoom2SP700BLESerialNumberValue
        {
            get
            {
                return "SP700: " + currentReading.sRoom2SP700SerialNumber;
            }
        }

        /// <summary>
        /// Room 2's CO text. Infinite values give "----"; a zero value prints "0 PPM".
        /// </summary>
        public String sRoom2SP700COReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentReading.dRoom2SP700COReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dRoom2SP700COReadingPPM);
                }
            }
        }

        /// <summary>
        /// Room 2 CO HTML colour: black for zero, infinity or the HCO and NO_HCO models, red at the
        /// high alert level anywhere, orange from 350 in the UK.
        /// </summary>
        private string GetHtmlRoom2SP700COReadingTextColor
        {
            get
            {
                if (currentReading.dRoom2SP700COReadingPPM == 0 || double.IsInfinity(currentReading.dRoom2SP700COReadingPPM) ||
                    currentReading.dc711Model == DC711MODEL.HCO ||
                    currentReading.dc711Model == DC711MODEL.NO_HCO)
                    return "Black";

                if (currentReading.dRoom2SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                {
                    return "Red";
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom2SP700COReadingPPM >= 350)
                    {

                        return "Orange";
                    }
                }

                return "Black";
            }
        }

        /// <summary>
        /// Room 2 CO brush, mirroring the room 2 HTML getter test for test.
        /// </summary>
        private XSolidBrush GetPDFRoom2SP700COReadingTextColor
        {
            get
            {
                if (currentReading.dRoom2SP700COReadingPPM == 0 || double.IsInfinity(currentReading.dRoom2SP700COReadingPPM) ||
                    currentReading.dc711Model == DC711MODEL.HCO ||
                    currentReading.dc711Model == DC711MODEL.NO_HCO)
                    return XBrushes.Black;

                if (currentReading.dRoom2SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                {
                    return XBrushes.Red;
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom2SP700COReadingPPM >= 350)
                    {
                        return XBrushes.Orange;
                    }
                }

                return XBrushes.Black;
            }
        }

        /// <summary>
        /// Room 3's SP1000 label, read from sRoom3SP1000SerialNumber.
        /// </summary>
        public String sRoom3SP1000BLESerialNumberValue
        {
            get
            {
                return "SP1000: " + currentReading.sRoom3SP1000SerialNumber;
            }
        }

        /// <summary>
        /// Room 3's CO2 text, formatted like the other rooms.
        /// </summary>
        public String sRoom3SP1000CO2ReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom3SP1000CO2ReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dRoom3SP1000CO2ReadingPPM);
                }
            }
        }

        /// <summary>
        /// Room 3 CO2 HTML colour. The alert levels are shared by all rooms, so changing them in
        /// settings shifts every room's colouring together.
        /// </summary>
        private string GetHtmlRoom3SP1000CO2ReadingTextColor
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom3SP1000CO2ReadingPPM))
                {
                    return "black";
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom3SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return "red";
                    }
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom3SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM)
                    {
                        if (currentReading.dRoom3SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            return "orange";
                        }
                    }
                }

                return "black";
            }
        }

        /// <summary>
        /// Room 3 CO2 brush, in step with the room 3 HTML getter.
        /// </summary>
        private XSolidBrush GetPDFRoom3SP1000CO2ReadingTextColor
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom3SP1000CO2ReadingPPM))
                {
                    return XBrushes.Black;
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom3SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return XBrushes.Red;
                    }
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom3SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM)
                    {
                        if (currentReading.dRoom3SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            return XBrushes.Orange;
                        }
                    }
                }

                return XBrushes.Black;
            }
        }
        /// <summary>
        /// Room 3's SP700 label, read from sRoom3SP700SerialNumber.
        /// </summary>
        public String sRoom3SP700BLESerialNumberValue
        {
            get
            {
                return "SP700: " + currentReading.sRoom3SP700SerialNumber;
            }
        }

        /// <summary>
        /// Room 3's CO text, formatted like the other rooms.
        /// </summary>
        public String sRoom3SP700COReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom3SP700COReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dRoom3SP700COReadingPPM);
                }
            }
        }

        /// <summary>
        /// Room 3 CO HTML colour. The black cases are written on two lines here but are the same
        /// four tests as in the other rooms.
        /// </summary>
        private string GetHtmlRoom3SP700COReadingTextColor
        {
            get
            {
                if (currentReading.dRoom3SP700COReadingPPM == 0 || double.IsInfinity(currentReading.dRoom3SP700COReadingPPM)
                    || currentReading.dc711Model == DC711MODEL.HCO || currentReading.dc711Model == DC711MODEL.NO_HCO)
                    return "Black";

                if (currentReading.dRoom3SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                {
                    return "Red";
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom3SP700COReadingPPM >= 350)
                    {
                        return "Orange";
                    }
                }

                return "Black";
            }
        }

        /// <summary>
        /// Room 3 CO brush, matching the room 3 HTML getter.
        /// </summary>
        private XSolidBrush GetPDFRoom3SP700COReadingTextColor
        {
            get
            {
                if (currentReading.dRoom3SP700COReadingPPM == 0 || double.IsInfinity(currentReading.dRoom3SP700COReadingPPM)
                    || currentReading.dc711Model == DC711MODEL.HCO || currentReading.dc711Model == DC711MODEL.NO_HCO)
                    return XBrushes.Black;

                if (currentReading.dRoom3SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                {
                    return XBrushes.Red;
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom3SP700COReadingPPM >= 350)
                    {
                        return XBrushes.Orange;
                    }
                }

                return XBrushes.Black;
            }
        }

        /// <summary>
        /// Room 4's SP1000 label, read from sRoom4SP1000SerialNumber.
        /// </summary>
        public String sRoom4SP1000BLESerialNumberValue
        {
            get
            {
                return "SP1000: " + currentReading.sRoom4SP1000SerialNumber;
            }
        }

        /// <summary>
        /// Room 4's CO2 text, formatted like the other rooms.
        /// </summary>
        public String sRoom4SP1000CO2ReadingPPM
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom4SP1000CO2ReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dRoom4SP1000CO2ReadingPPM);
                }
            }
        }

        /// <summary>
        /// Room 4 CO2 HTML colour, using the same UK-only bands as rooms 1 to 3.
        /// </summary>
        private string GetHtmlRoom4SP1000CO2ReadingTextColor
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom4SP1000CO2ReadingPPM))
                {
                    return "black";
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom4SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return "red";
                    }
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom4SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM)
                    {
                        if (currentReading.dRoom4SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            return "orange";
                        }
                    }
                }

                return "black";
            }
        }

        /// <summary>
        /// Room 4 CO2 brush, in step with the room 4 HTML getter.
        /// </summary>
        private XSolidBrush GetPDFRoom4SP1000CO2ReadingTextColor
        {
            get
            {
                if (double.IsInfinity(currentReading.dRoom4SP1000CO2ReadingPPM))
                {
                    return XBrushes.Black;
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom4SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                    {
                        return XBrushes.Red;
                    }
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom4SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM)
                    {
                        if (currentReading.dRoom4SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            return XBrushes.Orange;
                        }
                    }
                }

                return XBrushes.Black;
            }
        }

        /// <summary>
        /// Room 4's SP700 label, read from sRoom4SP700SerialNumber.
        /// </summary>
        public String sRoom4SP700BLESerialNumberValue
        {
            get
            {
                return "SP700: " + currentReading.sRoom4SP700SerialNumber;
            }
        }

        /// <summary>
        /// Room 4's CO text, formatted like the other rooms.
        /// </summary>
        public String sRoom4SP700COReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentReading.dRoom4SP700COReadingPPM))
                {
                    return "----";
                }
                else
                {
                    return String.Format("{0:F0} PPM", currentReading.dRoom4SP700COReadingPPM);
                }
            }
        }

        /// <summary>
        /// Room 4 CO HTML colour, following the same order of tests as the other rooms: black
        /// cases, then red, then UK orange.
        /// </summary>
        private string GetHtmlRoom4SP700COReadingTextColor
        {
            get
            {
                if (currentReading.dRoom4SP700COReadingPPM == 0 || double.IsInfinity(currentReading.dRoom4SP700COReadingPPM) ||
                    currentReading.dc711Model == DC711MODEL.HCO ||
                    currentReading.dc711Model == DC711MODEL.NO_HCO)
                    return "Black";

                if (currentReading.dRoom4SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                {
                    return "Red";
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom4SP700COReadingPPM >= 350)
                    {
                        return "Orange";
                    }
                }

                return "Black";
            }
        }

        /// <summary>
        /// Room 4 CO brush, matching the room 4 HTML getter.
        /// </summary>
        private XSolidBrush GetPDFRoom4SP700COReadingTextColor
        {
            get
            {
                if (currentReading.dRoom4SP700COReadingPPM == 0 || double.IsInfinity(currentReading.dRoom4SP700COReadingPPM) ||
                    currentReading.dc711Model == DC711MODEL.HCO ||
                    currentReading.dc711Model == DC711MODEL.NO_HCO)
                    return XBrushes.Black;

                if (currentReading.dRoom4SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                {
                    return XBrushes.Red;
                }

                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    if (currentReading.dRoom4SP700COReadingPPM >= 350)
                    {
                        return XBrushes.Orange;
                    }
                }

                return XBrushes.Black;
            }
        }

        /// <summary>
        /// Runs when the report page is popped and resets how the container supplies this view
        /// model.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            // Removing the registration drops the container's cached instance, and registering the
            // type again means the next resolution builds a fresh view model instead of returning
            // the one tied to the popped page.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<ViewReportViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ViewReportViewModel>();
            // Cleanup runs on this instance after the container no longer holds it.
            Cleanup();
        }
    }
}
