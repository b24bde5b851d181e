/*
 * Defines a single stored instrument reading that sqlite-net maps to the tblReadings table and
 * that also serves as an MvvmLight view model for the screens. The constructor calls ClearDetails,
 * which sets the stored fields back to neutral defaults: empty strings, Guid.Empty,
 * DateTime.MinValue, Double.NegativeInfinity, Int32.MinValue, false, or fixed enum values.
 * GetAndUpdateLocationData runs asynchronously and fills the app-location and GPS text fields from
 * app settings and the device location, and drops a fix that is missing or too coarse. The clamp
 * meter fields are reset by ClampClear and not by ClearDetails. Members marked Ignore are display
 * values or an in-memory sub-reading collection and are not stored as table columns.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using SQLite;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

using static DorviRen.Utilities.Helpers.GeolocationHelper;

//This is a based off the reading and streams format used by the DC710 for DorviRen 1.0 - 3.0
//sql-net is a nuget package that enables use of PrimaryKey and TableAttribute in the front-end so we need to add that knowledge

namespace DorviRen
{
    //Table Name must match that in the presenter


    [Table("tblReadings")]
    public class ReadingModel : ViewModelBase
    {
        /// <summary>
        /// Updates and gets location whilst awaiting the device info
        /// Is non-blocking and will work silently in the background
        /// </summary>
        /// 
        static int iGetLocationDataTimeoutSecs = 5;
        /// <summary>
        /// Fills sAppLocation, sGPSLocation, sGPSLocationForPrinter and sGPSAccuracy for this
        /// reading. It waits up to iGetLocationDataTimeoutSecs (5) seconds for a location from
        /// GeolocationHelper. It then formats the latitude and longitude as two strings, each
        /// ending in a direction letter. A denied permission, a missing or zero fix, accuracy above
        /// 100, or any exception leaves sGPSLocation empty and sGPSAccuracy set to "GPS Data
        /// Unavailable".
        /// </summary>
        public async Task GetAndUpdateLocationData()
        {
            // Set before the try block, so the settings-based app location is recorded even when
            // the GPS part fails or returns early.
            sAppLocation = App.SettingsData.iLocation.Description();

            try
            {
                // Any result other than Granted stops here, before the location request is made.
                if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != PermissionStatus.Granted)
                {
                    sGPSLocation = "";
                    sGPSAccuracy = "GPS Data Unavailable";
                    return;
                }

                double lat;
                double lon;
                string latDirection;
                string longDirection;

                //only Convert to DMS if non zero
                Location location = await GeolocationHelper.GetLocationData(iGetLocationDataTimeoutSecs);

                // A null location is turned into 0,0 so that the single check below rejects it
                // along with a genuine 0,0 fix.
                if (location == null)
                {
                    lat = 0.0;
                    lon = 0.0;
                }
                else
                {
                    lat = location.Latitude;
                    lon = location.Longitude;
                }

                // The || short-circuits, so when location is null the zero test is already true
                // and location.Accuracy is never read. A fix is rejected only when both
                // coordinates are exactly zero, or when the accuracy is above 100 (reported below
                // in metres).
                if (((lat == 0) && (lon == 0)) || (location.Accuracy > 100))
                {
                    sGPSLocation = "";
                    sGPSAccuracy = "GPS Data Unavailable";
                    return;
                }

                // Takes the sign off and keeps it as a letter instead. For example, -51.5 becomes
                // "S" with 51.5. Zero counts as "S"; that only happens here when the longitude is
                // non-zero.
                if (lat <= 0)
                {
                    latDirection = "S";
                    lat = Math.Abs(lat);
                }
                else
                {
                    latDirection = "N";
                }

                // Same rule for longitude: -0.12 becomes "W" with 0.12, 0 becomes "W", and any
                // positive value stays as it is with "E".
                if (lon <= 0)
                {
                    longDirection = "W";
                    lon = Math.Abs(lon);
                }
                else
                {
                    longDirection = "E";
                }

                // Both values are already non-negative, so the hemisphere comes only from the
                // letter appended to each formatted part. The screen string is built from the
                // false form of decimalToDMS.
                string latitude = GeolocationHelper.decimalToDMS(lat, false);
                string longitude = GeolocationHelper.decimalToDMS(lon, false);

                // The layout is latitude, then its letter, then a space, then longitude and its
                // letter.
                sGPSLocation = (latitude + latDirection + " " + longitude + longDirection);

                // The same coordinates are formatted again with the true flag, and that form goes
                // only into sGPSLocationForPrinter.
                latitude = GeolocationHelper.decimalToDMS(lat, true);
                longitude = GeolocationHelper.decimalToDMS(lon, true);

                sGPSLocationForPrinter = (latitude + latDirection + " " + longitude + longDirection);

                // F0 rounds to a whole number, so an accuracy of 12.6 is shown as "Estimated
                // Accuracy 13 metres".
                sGPSAccuracy = string.Format("Estimated Accuracy {0:F0} metres", location.Accuracy);
            }
            catch (Exception)
            {
                // Any exception from the permission check, the location request or the formatting
                // ends up here. This path clears all three GPS strings, including the printer
                // copy.
                sGPSLocation = "";
                sGPSLocationForPrinter = "";
                sGPSAccuracy = "GPS Data Unavailable";
            }
        }

        //These are used to show the appropriate size of the title on the look up screen
        [Ignore]
        public int iDateTimeFontSize
        {
            // Marked Ignore, so it is computed on each read and never stored. Both platform
            // branches pass 10 to App.ScaleSize, so every platform gets the same scaled size.
            get
            {
                if (Device.RuntimePlatform == "iOS")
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
        /// Not stored. Both platform branches scale 12, so the reference ID text is two steps
        /// larger than the date/time and device type text.
        /// </summary>
        [Ignore]
        public int iRefIDFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(12);
                }
                else
                {
                    return App.ScaleSize(12);
                }
            }
        }

        /// <summary>
        /// Not stored. Both platform branches scale 10, the same as iDateTimeFontSize.
        /// </summary>
        [Ignore]
        public int iDeviceTypeFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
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
        /// Backing field for sAppLocation. Because it starts as "", the first read falls back to
        /// the value from settings.
        /// </summary>
        private string _sAppLocation = "";

        /// <summary>
        /// Marked Ignore, so the sub-readings live only in memory and are not a column of
        /// tblReadings. The initializer runs before the constructor body, so the collection already
        /// exists when ClearDetails calls Clear on it.
        /// </summary>
        [Ignore]
        public ObservableCollection<SubReadingModel> subReadings { get; set; } = new ObservableCollection<SubReadingModel>();

        /// <summary>
        /// Every new instance goes through ClearDetails. A fresh object therefore has the same
        /// sentinel defaults as one that has been reset, not the CLR defaults of zero or null.
        /// </summary>
        public ReadingModel()
        {
            ClearDetails();
        }


        /// <summary>
        /// Resets the stored reading fields, grouped by measurement type, and then empties
        /// subReadings. Numeric readings are set to Double.NegativeInfinity and counters or times
        /// to Int32.MinValue rather than 0, so a true zero measurement can be told apart from a
        /// field that was never filled. The clamp meter fields, enumFGAO2CO2DPs,
        /// dPipeSizeCombinations and dPipeSizes are not touched here.
        /// </summary>
        public void ClearDetails()
        {
            // guidItemID is the primary key. After a reset it is Guid.Empty, so each reading needs
            // its own Guid before it is stored; two rows cannot share one key.
            guidItemID = System.Guid.Empty;
            guidParentID = System.Guid.Empty;

            sJobID = "";
            bReadingClosed = false;

            bDemoModeEnabled = false;
            deviceType = DEVICETYPE.DC710;
            readingType = READINGTYPE.FGA;
            gasRateType = GASRATETYPE.METRIC;

            // DateTime.MinValue is the marker for "no time yet" used by all the date fields in
            // this method.
            dtDateTimeReadingTaken = DateTime.MinValue;

            sReferenceID = "";

            sSerialNumber = "";
            sHardwareVersion = "";
            sFirmwareVersion = "";

            // Battery starts at 100 percent, not at an unset marker.
            iBatteryPercent = 100;

            sGPSLocation = "";
            sGPSLocationForPrinter = "";
            // Same text that GetAndUpdateLocationData writes on failure, so a cleared reading
            // looks like one without a GPS fix.
            sGPSAccuracy = "GPS Data Unavailable";

            // Writing "" means the next read of sAppLocation reloads the location description from
            // App.SettingsData.
            sAppLocation = "";

            iSubReadingCount = 0;

            // The default logging interval is 5 seconds (hours 0, minutes 0, seconds 5).
            timeSpanLogInterval = new TimeSpan(0, 0, 5);
            dtLastCalibrationDate = DateTime.MinValue;
            dtNextCalibrationDate = DateTime.MinValue;

            //FGA Specific Details
            iFuelType = 0;
            // The FGA block sets the gas concentrations, temperatures and the second pressure to
            // NegativeInfinity. Titles and values shown as text are set to empty strings.
            sFuelType = "";
            dCOReadingPPM = Double.NegativeInfinity;
            dCO2ReadingPercent = Double.NegativeInfinity;
            sRatioCOAirFreeTitle = "";
            dO2ReadingPercent = Double.NegativeInfinity;
            sTemperature1Title = "";
            dTemp1ReadingDegsC = Double.NegativeInfinity;
            sTemperature2Title = "";
            dTemp2ReadingDegsC = Double.NegativeInfinity;
            dTempDiffReadingDegsC = Double.NegativeInfinity;
            dInternalTempDegsC = Double.NegativeInfinity;
            iEfficiency = 0;
            sEfficiencyTitle = "";
            sEfficiencyValue = "";
            bFGAManometerConnected = false;
            sFGAManometerTypeAndSerialNumber = "";
            sFGAPressureTitle = "";
            bFGAManometer2Connected = false;
            sFGAManometer2TypeAndSerialNumber = "";
            sFGAPressure2Title = "";
            dPressure2ReadingMBar = Double.NegativeInfinity;
            dTotalMinAmbientCOReadingPPM = Double.NegativeInfinity;
            dTotalMaxAmbientCOReadingPPM = Double.NegativeInfinity;
            dTotalAverageAmbientCOReadingPPM = Double.NegativeInfinity;
            // Int32.MinValue marks an integer that has not been set, in the same way
            // NegativeInfinity does for the doubles.
            iAmbientCOTestTotalTimeSecs = Int32.MinValue;
            dc711Model = DC711MODEL.Default;
            bShowNOReading = false;
            dNOReadingPPM = Double.NegativeInfinity;
            dNOxReadingPPM = Double.NegativeInfinity;

            iCOUnits = CO_UNITS.PPM;

            //LBT Specific Details
            lbtTestType = LBTTESTTYPE.UNASSIGNED;
            // The LBT mode enums start as UNASSIGNED. The permissible drop starts at a concrete
            // value, MBAR_PLUSMINUS_0_25, rather than an unassigned one.
            lbtReadingType = LBTREADINGTYPE.UNASSIGNED;
            lbtAutomaticOrManualTests = LBTAUTOORMANUALTESTS.UNASSIGNED;
            lbtAutoTestsPermissibleDrop = LBTAUTOTESTSPERMISSIBLEDROP.MBAR_PLUSMINUS_0_25;

            dPressureReadingMBar = Double.NegativeInfinity;

            //UK Working Pressure Standard
            iWorkingPressureStandard = WORKINGPRESSURESTANDARD.BS6400;

            // Each of the three pressure phases (let-by, stabilisation, tightness) is reset the
            // same way: both times to MinValue, the three pressures to NegativeInfinity, the
            // elapsed seconds to Int32.MinValue, and the outcome to FAILURE.
            dtDateTimeLetByStart = DateTime.MinValue;
            dLetByInitialPressureReadingMBar = Double.NegativeInfinity;
            dLetByFinalPressureReadingMBar = Double.NegativeInfinity;
            dLetByDiffPressureReadingMBar = Double.NegativeInfinity;
            iLetByElapsedTimeSecs = Int32.MinValue;
            dtDateTimeLetByEnd = DateTime.MinValue;
            // Outcomes start as FAILURE. A phase therefore reads as failed until something sets a
            // different outcome.
            outComeLetBy = OUTCOME.FAILURE;

            //StabilisationDetails
            dtDateTimeStabilisationStart = DateTime.MinValue;
            dStabilisationInitialPressureReadingMBar = Double.NegativeInfinity;
            dStabilisationFinalPressureReadingMBar = Double.NegativeInfinity;
            dStabilisationDiffPressureReadingMBar = Double.NegativeInfinity;
            iStabilisationElapsedTimeSecs = Int32.MinValue;
            dtDateTimeStabilisationEnd = DateTime.MinValue;
            outComeStabilisation = OUTCOME.FAILURE;

            //TightnessDetails
            dtDateTimeTightnessStart = DateTime.MinValue;
            dTightnessInitialPressureReadingMBar = Double.NegativeInfinity;
            dTightnessFinalPressureReadingMBar = Double.NegativeInfinity;
            dTightnessDiffPressureReadingMBar = Double.NegativeInfinity;
            iTightnessElapsedTimeSecs = Int32.MinValue;
            dtDateTimeTightnessEnd = DateTime.MinValue;
            outComeTightness = OUTCOME.FAILURE;


            //Overall LBT Outcome
            outComeOverall = OUTCOME.FAILURE;


            //AirQuality / Ambient Specific Details
            dCO2ReadingPPM = Double.NegativeInfinity;

            // The ambient CO2 totals follow the same sentinel pattern as the ambient CO totals in
            // the FGA block.
            dTotalMinAmbientCO2ReadingPPM = Double.NegativeInfinity;
            dTotalMaxAmbientCO2ReadingPPM = Double.NegativeInfinity;
            dTotalAverageAmbientCO2ReadingPPM = Double.NegativeInfinity;
            iAmbientCO2TestTotalTimeSecs = Int32.MinValue;

            dtLoggerMinReadingDateTime = DateTime.MinValue;
            dtLoggerMaxReadingDateTime = DateTime.MinValue;

            dLoggerMinCO2ReadingPPM = Double.NegativeInfinity;
            dLoggerMaxCO2ReadingPPM = Double.NegativeInfinity;
            dLoggerAverageCO2ReadingPPM = Double.NegativeInfinity;
            dLoggerMinCOReadingPPM = Double.NegativeInfinity;
            dLoggerMaxCOReadingPPM = Double.NegativeInfinity;
            dLoggerAverageCOReadingPPM = Double.NegativeInfinity;

            dTemperatureReadingDegsC = Double.NegativeInfinity;
            dLoggerMinTemperatureReadingDegsC = Double.NegativeInfinity;
            dLoggerMaxTemperatureReadingDegsC = Double.NegativeInfinity;
            dLoggerAverageTemperatureReadingDegsC = Double.NegativeInfinity;


            //Air Flow Specific Details
            dAverageVolumeFlowReadingCFM = Double.NegativeInfinity;
            // Only the readings are set to NegativeInfinity. The duct geometry and flow enums get
            // concrete defaults, RECTANGULAR and RETURNAIR.
            dAverageVelocityReadingMS = Double.NegativeInfinity;
            dAverageTemperatureReadingDegsC = Double.NegativeInfinity;
            enumDuctGeometry = DUCTGEOMETRY.RECTANGULAR;
            enumDuctFlow = DUCTFLOW.RETURNAIR;

            //Room Size (ISO 16000-26:2012) Extra Specific Details
            dDuctWidthCM = 0.0;
            // The duct dimensions are reset to 0.0, not to NegativeInfinity like the other
            // doubles. A zero size therefore means "not entered".
            dDuctHeightCM = 0.0;
            dDuctDiameterCM = 0.0;
            dISOMMS = Double.NegativeInfinity;
            dTotalG = Double.NegativeInfinity;
            dBDU = Double.NegativeInfinity;

            //Humidity Specific Details
            dHighPressureReadingPSI = Double.NegativeInfinity;
            // The humidity logger uses its own pair of min/max times (Reading2), separate from the
            // CO/CO2/temperature logger times above.
            dHumidityReadingPercentRH = Double.NegativeInfinity;
            dWetBulbTemperatureReadingDegsC = Double.NegativeInfinity;
            dDewBulbTemperatureReadingDegsC = Double.NegativeInfinity;

            dtLoggerMinReading2DateTime = DateTime.MinValue;
            dtLoggerMaxReading2DateTime = DateTime.MinValue;

            dLoggerMinHumidityReadingPercentRH = Double.NegativeInfinity;
            dLoggerMaxHumidityReadingPercentRH = Double.NegativeInfinity;
            dLoggerAverageHumidityReadingPercentRH = Double.NegativeInfinity;


            //Vacuum Gauge Specific Details
            dVacuumgaugeReadingValue = "";
            // Although their names start with d, the vacuum gauge members are strings, so they are
            // cleared to empty strings.
            dVacuumgaugeRecordStartValue = "";
            dVacuumgaugeRecordEndValue = "";
            dVacuumgaugeRecordTime = "";
            dVacuumgaugeRecordStartTime = "";
            dVacuumgaugeRecordEndTime = "";
            dVacuumgaugeRecordGraphPath = "";
            dVacuumgaugeReadingUnit = "";
            dVacuumgaugeSerialNumber = "";

            //Fuel Gas Flow Specific Details
            iInitialReading = Int32.MinValue;
            // iFuelType and sFuelType are set again below. They are the same properties cleared in
            // the FGA block, and they get the same values.
            iFinalReading = Int32.MinValue;
            dInitialGasRateReading = Double.NegativeInfinity;
            dFinalGasRateReading = Double.NegativeInfinity;
            iFuelType = 0;
            sFuelType = "";
            iDialType = 0;
            sDialType = "";
            iElapsedTimeSecs = Int32.MinValue;
            dGasRateReadingM3H = Double.NegativeInfinity;
            dGasRateReadingFT3H = Double.NegativeInfinity;
            dKWGross = Double.NegativeInfinity;
            dKWNet = Double.NegativeInfinity;

            //RefridrantType
            sSuctionLinePressureSerialNumber = "";
            // The refrigerant block clears four sets of serial, hardware and firmware strings:
            // suction line pressure and temperature, and liquid line pressure and temperature.
            sSuctionLinePressureHardwareVersion = "";
            sSuctionLinePressureFirmwareVersion = "";
            sSuctionLineTemperatureSerialNumber = "";
            sSuctionLineTemperatureHardwareVersion = "";
            sSuctionLineTemperatureFirmwareVersion = "";
            sLiquidLinePressureSerialNumber = "";
            sLiquidLinePressureHardwareVersion = "";
            sLiquidLinePressureFirmwareVersion = "";
            sLiquidLineTemperatureSerialNumber = "";
            sLiquidLineTemperatureHardwareVersion = "";
            sLiquidLineTemperatureFirmwareVersion = "";
            iRefrigerantType = 0;
            sRefrigerantType = "";
            dSuperheatTemperatureDegsC = Double.NegativeInfinity;
            dSuperheatTargetTemperatureDegsC = Double.NegativeInfinity;
            dSuctionLinePressurePSI = Double.NegativeInfinity;
            dSuctionLineTemperatureDegsC = Double.NegativeInfinity;
            dVaporSatuationTemperatureDegsC = Double.NegativeInfinity;
            dSubcoolingTemperatureDegsC = Double.NegativeInfinity;
            dSubcoolingTargetTemperatureDegsC = Double.NegativeInfinity;
            dLiquidLinePressurePSI = Double.NegativeInfinity;
            dLiquidLineTemperatureDegsC = Double.NegativeInfinity;
            dLiquidSatuationTemperatureDegsC = Double.NegativeInfinity;

            //Air Delta T Temp
            sReturnAirSerialNumber = "";
            // The air delta T block clears return and supply air identity strings, then sets their
            // psychrometric readings and the energy value to NegativeInfinity.
            sReturnAirHardwareVersion = "";
            sReturnAirFirmwareVersion = "";
            sSupplyAirSerialNumber = "";
            sSupplyAirHardwareVersion = "";
            sSupplyAirFirmwareVersion = "";
            dReturnAirEnthalpyReadingBTULb = Double.NegativeInfinity;
            dReturnAirRelativeHumidityReadingPercentRH = Double.NegativeInfinity;
            dReturnAirDryBulbTemperatureReadingDegsC = Double.NegativeInfinity;
            dReturnAirWetBulbTemperatureReadingDegsC = Double.NegativeInfinity;
            dReturnAirDewBulbTemperatureReadingDegsC = Double.NegativeInfinity;
            dReturnAirDeltaTemperatureReadingDegsC = Double.NegativeInfinity;
            dSupplyAirEnthalpyReadingBTULb = Double.NegativeInfinity;
            dSupplyAirRelativeHumidityReadingPercentRH = Double.NegativeInfinity;
            dSupplyAirDryBulbTemperatureReadingDegsC = Double.NegativeInfinity;
            dSupplyAirWetBulbTemperatureReadingDegsC = Double.NegativeInfinity;
            dSupplyAirDewBulbTemperatureReadingDegsC = Double.NegativeInfinity;
            dSupplyAirDeltaTemperatureReadingDegsC = Double.NegativeInfinity;
            dEnergyValueBTUh = Double.NegativeInfinity;


            //Ambient air (Data map reading only, don't send packets to device)
            bAmbientAirSP1000Enabled = false;
            // The ambient air enable flags all start as false.
            bAmbientAirSP700Enabled = false;
            bAmbientAirSP597Enabled = false;

            sSP1000SerialNumber = "";
            sSP1000HardwareVersion = "";
            sSP1000FirmwareVersion = "";
            sSP700SerialNumber = "";
            sSP700HardwareVersion = "";
            sSP700FirmwareVersion = "";
            sSP597SerialNumber = "";
            sSP597HardwareVersion = "";
            sSP597FirmwareVersion = "";


            //Typically indoor
            sRoom1Name = string.Empty;

            // Each of the four rooms is reset in the same way: name empty, both connected flags
            // false, identity strings empty, and the SP1000 CO2 and SP700 CO readings set to
            // NegativeInfinity.
            bRoom1SP1000Connected = false;
            sRoom1SP1000SerialNumber = "";
            sRoom1SP1000HardwareVersion = "";
            sRoom1SP1000FirmwareVersion = "";
            dRoom1SP1000CO2ReadingPPM = Double.NegativeInfinity;

            bRoom1SP700Connected = false;
            sRoom1SP700SerialNumber = "";
            sRoom1SP700HardwareVersion = "";
            sRoom1SP700FirmwareVersion = "";
            dRoom1SP700COReadingPPM = Double.NegativeInfinity;


            //Typically outdoor
            sRoom2Name = string.Empty;

            bRoom2SP1000Connected = false;
            sRoom2SP1000SerialNumber = "";
            sRoom2SP1000HardwareVersion = "";
            sRoom2SP1000FirmwareVersion = "";
            dRoom2SP1000CO2ReadingPPM = Double.NegativeInfinity;

            bRoom2SP700Connected = false;
            sRoom2SP700SerialNumber = "";
            sRoom2SP700HardwareVersion = "";
            sRoom2SP700FirmwareVersion = "";
            dRoom2SP700COReadingPPM = Double.NegativeInfinity;


            //Extra Room Details
            //Typically near machinery
            sRoom3Name = string.Empty;

            bRoom3SP1000Connected = false;
            sRoom3SP1000SerialNumber = "";
            sRoom3SP1000HardwareVersion = "";
            sRoom3SP1000FirmwareVersion = "";
            dRoom3SP1000CO2ReadingPPM = Double.NegativeInfinity;

            bRoom3SP700Connected = false;
            sRoom3SP700SerialNumber = "";
            sRoom3SP700HardwareVersion = "";
            sRoom3SP700FirmwareVersion = "";
            dRoom3SP700COReadingPPM = Double.NegativeInfinity;


            //Extra Room Details
            //Typically near materials onsite
            sRoom4Name = string.Empty;

            bRoom4SP1000Connected = false;
            sRoom4SP1000SerialNumber = "";
            sRoom4SP1000HardwareVersion = "";
            sRoom4SP1000FirmwareVersion = "";
            dRoom4SP1000CO2ReadingPPM = Double.NegativeInfinity;

            bRoom4SP700Connected = false;
            sRoom4SP700SerialNumber = "";
            sRoom4SP700HardwareVersion = "";
            sRoom4SP700FirmwareVersion = "";
            dRoom4SP700COReadingPPM = Double.NegativeInfinity;


            // Clear empties the existing collection in place, so anything bound to subReadings
            // keeps the same instance and gets a collection-changed notification.
            subReadings.Clear();
        }

        /// <summary>
        /// sqlite-net uses this Guid as the row key for tblReadings.
        /// </summary>
        [PrimaryKey]
        public System.Guid guidItemID { get; set; }

        public System.Guid guidParentID { get; set; }

        public string sJobID { get; set; }

        public bool bReadingClosed { get; set; }

        public bool bDemoModeEnabled { get; set; }

        public DEVICETYPE deviceType { get; set; }

        public READINGTYPE readingType { get; set; }

        public GASRATETYPE gasRateType { get; set; }

        /// <summary>
        /// Not stored. It is built on each read from deviceType through the Description extension,
        /// so it always follows the current deviceType.
        /// </summary>
        [Ignore]
        public string sDeviceType
        {
            get
            {
                return deviceType.Description();
            }
        }

        public DateTime dtDateTimeReadingTaken { get; set; }

        public string sReferenceID
        { get; set; }

        public string sSerialNumber { get; set; }

        public string sHardwareVersion { get; set; }

        public string sFirmwareVersion { get; set; }

        public int iBatteryPercent { get; set; }

        /// <summary>
        /// The three GPS strings are written by GetAndUpdateLocationData and reset by ClearDetails.
        /// </summary>
        public string sGPSLocation { get; set; }

        public string sGPSLocationForPrinter { get; set; }

        public string sGPSAccuracy { get; set; }

        public int iSubReadingCount { get; set; }

        //Using public string sAppLocation { get; set; } causes double entries to be created in the database hence the get, set
        public string sAppLocation
        {
            // A null or empty backing value is replaced by
            // App.SettingsData.iLocation.Description() and kept, so later reads return the cached
            // text until something assigns a new value.
            get
            {
                if ((_sAppLocation == "") || (_sAppLocation == null))
                {
                    _sAppLocation = App.SettingsData.iLocation.Description();
                }
                return _sAppLocation;
            }
            set
            {
                // Writes only when the value changes. The backing field is plain, so no change
                // notification is raised on assignment.
                if (_sAppLocation != value)
                {
                    _sAppLocation = value;
                }
            }
        }


        public TimeSpan timeSpanLogInterval { get; set; }

        public DateTime dtLastCalibrationDate { get; set; }

        public DateTime dtNextCalibrationDate { get; set; }


        //FGA Specific Details
        public int iFuelType { get; set; }

        /// <summary>
        /// This is the same fuel type pair used by the fuel gas flow readings.
        /// </summary>
        public string sFuelType { get; set; }

        public double dCOReadingPPM { get; set; }

        public double dCO2ReadingPercent { get; set; }

        public string sRatioCOAirFreeTitle { get; set; }

        public double dO2ReadingPercent { get; set; }

        /// <summary>
        /// ClearDetails does not reset this enum, so a reused instance keeps its previous value.
        /// </summary>
        public FGAO2CO2DPS enumFGAO2CO2DPs { get; set; }

        public string sTemperature1Title { get; set; }

        public double dTemp1ReadingDegsC { get; set; }

        public string sTemperature2Title { get; set; }

        public double dTemp2ReadingDegsC { get; set; }

        public double dTempDiffReadingDegsC { get; set; }

        public double dInternalTempDegsC { get; set; }

        public int iEfficiency { get; set; }

        public string sEfficiencyTitle { get; set; }

        public string sEfficiencyValue { get; set; }

        public bool bFGAManometerConnected { get; set; }

        public string sFGAManometerTypeAndSerialNumber { get; set; }

        public string sFGAPressureTitle { get; set; }

        public bool bFGAManometer2Connected { get; set; }

        public string sFGAManometer2TypeAndSerialNumber { get; set; }

        public string sFGAPressure2Title { get; set; }

        public double dPressure2ReadingMBar { get; set; }

        public double dTotalMinAmbientCOReadingPPM { get; set; }

        public double dTotalMaxAmbientCOReadingPPM { get; set; }

        public double dTotalAverageAmbientCOReadingPPM { get; set; }

        public int iAmbientCOTestTotalTimeSecs { get; set; }


        public DC711MODEL dc711Model { get; set; }

        public bool bShowNOReading { get; set; }

        public double dNOReadingPPM { get; set; }

        public double dNOxReadingPPM { get; set; }


        public CO_UNITS iCOUnits { get; set; }

        /// <summary>
        /// The clamp meter values, units, titles and graph path are strings. ClampClear resets
        /// them, but ClearDetails does not.
        /// </summary>
        public string dClampMeterMainValue { get; set; }

        public string dClampMeterSubValue { get; set; }

        public string dClampMeterRecMaxValue { get; set; }

        public string dClampMeterRecMinValue { get; set; }

        public string dClampMeterRecAvgValue { get; set; }

        public string dClampMeterSubUnit { get; set; }

        public string dClampMeterMainUnit { get; set; }

        public string dClampMeterSubTitle { get; set; }

        public string dClampMeterMainTitle { get; set; }

        public string dClampMeterGraphPath { get; set; }

        public bool bRecCheck { get; set; }

        public bool bRelCheck { get; set; }

        public bool bHoldCheck { get; set; }

        public bool bInrushCheck { get; set; }

        public bool bSubCheck { get; set; }

        /// <summary>
        /// Sets the ten clamp meter strings to empty and the five check flags to false. It returns
        /// true every time, so the return value carries no status.
        /// </summary>
        public bool ClampClear()
        {
            dClampMeterMainValue = "";

            dClampMeterSubValue = "";

            dClampMeterRecMaxValue = "";

            dClampMeterRecMinValue = "";

            dClampMeterRecAvgValue = "";

            dClampMeterSubUnit = "";

            dClampMeterMainUnit = "";

            dClampMeterSubTitle = "";

            dClampMeterMainTitle = "";

            dClampMeterGraphPath = "";

            bRecCheck = false;

            bRelCheck = false;

            bHoldCheck = false;

            bInrushCheck = false;

            bSubCheck = false;

            return true;
        }

        /// <summary>
        /// The four LBT setup enums are set to their defaults in ClearDetails: three UNASSIGNED and
        /// the permissible drop MBAR_PLUSMINUS_0_25.
        /// </summary>
        public LBTTESTTYPE lbtTestType { get; set; }

        public LBTREADINGTYPE lbtReadingType { get; set; }

        public LBTAUTOORMANUALTESTS lbtAutomaticOrManualTests { get; set; }

        public LBTAUTOTESTSPERMISSIBLEDROP lbtAutoTestsPermissibleDrop { get; set; }

        public double dPressureReadingMBar { get; set; }

        public WORKINGPRESSURESTANDARD iWorkingPressureStandard { get; set; }

        /// <summary>
        /// The let-by phase stores start and end times, initial, final and difference pressures,
        /// elapsed seconds and an outcome. The stabilisation and tightness phases below use the
        /// same layout.
        /// </summary>
        public DateTime dtDateTimeLetByStart { get; set; }

        public double dLetByInitialPressureReadingMBar { get; set; }

        public double dLetByFinalPressureReadingMBar { get; set; }

        public double dLetByDiffPressureReadingMBar { get; set; }

        public int iLetByElapsedTimeSecs { get; set; }

        public DateTime dtDateTimeLetByEnd { get; set; }


        public OUTCOME outComeLetBy { get; set; }

        /// <summary>
        /// Stabilisation fields, laid out the same way as the let-by phase.
        /// </summary>
        public DateTime dtDateTimeStabilisationStart { get; set; }

        public double dStabilisationInitialPressureReadingMBar { get; set; }

        public double dStabilisationFinalPressureReadingMBar { get; set; }

        public double dStabilisationDiffPressureReadingMBar { get; set; }

        public int iStabilisationElapsedTimeSecs { get; set; }

        public DateTime dtDateTimeStabilisationEnd { get; set; }

        public OUTCOME outComeStabilisation { get; set; }

        /// <summary>
        /// Tightness fields, laid out the same way as the let-by phase.
        /// </summary>
        public DateTime dtDateTimeTightnessStart { get; set; }

        public double dTightnessInitialPressureReadingMBar { get; set; }

        public double dTightnessFinalPressureReadingMBar { get; set; }

        public double dTightnessDiffPressureReadingMBar { get; set; }

        public int iTightnessElapsedTimeSecs { get; set; }

        public DateTime dtDateTimeTightnessEnd { get; set; }

        public OUTCOME outComeTightness { get; set; }

        //Overall Outcome for LBT Test
        public OUTCOME outComeOverall { get; set; }

        //AirQuality / Ambient Specific Details
        public double dCO2ReadingPPM { get; set; }

        /// <summary>
        /// Ambient CO2 totals, the counterpart of the ambient CO totals in the FGA group.
        /// </summary>
        public double dTotalMinAmbientCO2ReadingPPM { get; set; }

        public double dTotalMaxAmbientCO2ReadingPPM { get; set; }

        public double dTotalAverageAmbientCO2ReadingPPM { get; set; }

        public int iAmbientCO2TestTotalTimeSecs { get; set; }

        /// <summary>
        /// Time stamps for the logger's minimum and maximum readings. Humidity has its own pair,
        /// the Reading2 fields.
        /// </summary>
        public DateTime dtLoggerMinReadingDateTime { get; set; }

        public DateTime dtLoggerMaxReadingDateTime { get; set; }

        public double dLoggerMinCO2ReadingPPM { get; set; }

        public double dLoggerMaxCO2ReadingPPM { get; set; }

        public double dLoggerAverageCO2ReadingPPM { get; set; }

        public double dLoggerMinCOReadingPPM { get; set; }

        public double dLoggerMaxCOReadingPPM { get; set; }

        public double dLoggerAverageCOReadingPPM { get; set; }


        public double dTemperatureReadingDegsC { get; set; }

        public double dLoggerMinTemperatureReadingDegsC { get; set; }

        public double dLoggerMaxTemperatureReadingDegsC { get; set; }

        public double dLoggerAverageTemperatureReadingDegsC { get; set; }


        //Air Flow Specific Details
        public double dAverageVolumeFlowReadingCFM { get; set; }

        /// <summary>
        /// Average air flow readings. The volume is stored in CFM and the velocity in m/s, as the
        /// names show.
        /// </summary>
        public double dAverageVelocityReadingMS { get; set; }

        public double dAverageTemperatureReadingDegsC { get; set; }

        public DUCTGEOMETRY enumDuctGeometry { get; set; }

        public DUCTFLOW enumDuctFlow { get; set; }

        //Room Size (ISO 16000-26:2012) Extra Specific Details
        public double dDuctWidthCM { get; set; }

        /// <summary>
        /// Duct sizes in centimetres, reset to 0.0 instead of a sentinel.
        /// </summary>
        public double dDuctHeightCM { get; set; }

        public double dDuctDiameterCM { get; set; }

        public double dISOMMS { get; set; }

        public double dTotalG { get; set; }

        public double dBDU { get; set; }


        //Humidity Specific Details
        public double dHighPressureReadingPSI { get; set; }

        /// <summary>
        /// Humidity readings and the humidity logger summary, with their own Reading2 min/max
        /// times.
        /// </summary>
        public double dHumidityReadingPercentRH { get; set; }

        public double dWetBulbTemperatureReadingDegsC { get; set; }

        public double dDewBulbTemperatureReadingDegsC { get; set; }

        public DateTime dtLoggerMinReading2DateTime { get; set; }

        public DateTime dtLoggerMaxReading2DateTime { get; set; }

        public double dLoggerMinHumidityReadingPercentRH { get; set; }

        public double dLoggerMaxHumidityReadingPercentRH { get; set; }

        public double dLoggerAverageHumidityReadingPercentRH { get; set; }


        //Vacuum Gauge Specific Details
        public string dPipeSizeCombinations { get; set; }

        /// <summary>
        /// dPipeSizeCombinations and dPipeSizes are strings and are not reset by ClearDetails.
        /// </summary>
        public string dPipeSizes { get; set; }

        public string dVacuumgaugeReadingValue { get; set; }

        public string dVacuumgaugeRecordStartValue { get; set; }

        public string dVacuumgaugeRecordEndValue { get; set; }

        public string dVacuumgaugeRecordTime { get; set; }

        public string dVacuumgaugeRecordStartTime { get; set; }

        public string dVacuumgaugeRecordEndTime { get; set; }

        public string dVacuumgaugeRecordGraphPath { get; set; }

        public string dVacuumgaugeReadingUnit { get; set; }

        public string dVacuumgaugeSerialNumber { get; set; }

        //Fuel Gas Flow Specific Details
        public int iInitialReading { get; set; }

        /// <summary>
        /// Start and end values for the fuel gas flow test. ClearDetails sets both integer readings
        /// to Int32.MinValue and both gas rate readings to NegativeInfinity.
        /// </summary>
        public int iFinalReading { get; set; }

        public double dInitialGasRateReading { get; set; }

        public double dFinalGasRateReading { get; set; }

        //iFuelType and sFuelType declared at top for FGA

        public int iDialType { get; set; }

        /// <summary>
        /// Paired with iDialType as a number and its text, like iFuelType and sFuelType.
        /// ClearDetails resets them to 0 and an empty string.
        /// </summary>
        public string sDialType { get; set; }

        public int iElapsedTimeSecs { get; set; }

        public double dGasRateReadingM3H { get; set; }

        public double dGasRateReadingFT3H { get; set; }

        public double dKWGross { get; set; }

        public double dKWNet { get; set; }

        //Refrigrant Details
        public string sSuctionLinePressureSerialNumber { get; set; }

        /// <summary>
        /// Refrigerant sensor identity strings: serial, hardware and firmware for each of the four
        /// line sensors.
        /// </summary>
        public string sSuctionLinePressureHardwareVersion { get; set; }

        public string sSuctionLinePressureFirmwareVersion { get; set; }

        public string sSuctionLineTemperatureSerialNumber { get; set; }

        public string sSuctionLineTemperatureHardwareVersion { get; set; }

        public string sSuctionLineTemperatureFirmwareVersion { get; set; }

        public string sLiquidLinePressureSerialNumber { get; set; }

        public string sLiquidLinePressureHardwareVersion { get; set; }

        public string sLiquidLinePressureFirmwareVersion { get; set; }

        public string sLiquidLineTemperatureSerialNumber { get; set; }

        public string sLiquidLineTemperatureHardwareVersion { get; set; }

        public string sLiquidLineTemperatureFirmwareVersion { get; set; }

        public int iRefrigerantType { get; set; }

        public string sRefrigerantType { get; set; }

        public double dSuperheatTemperatureDegsC { get; set; }

        public double dSuperheatTargetTemperatureDegsC { get; set; }

        public double dSuctionLinePressurePSI { get; set; }

        public double dSuctionLineTemperatureDegsC { get; set; }

        public double dVaporSatuationTemperatureDegsC { get; set; }

        public double dSubcoolingTemperatureDegsC { get; set; }

        public double dSubcoolingTargetTemperatureDegsC { get; set; }

        public double dLiquidLinePressurePSI { get; set; }

        public double dLiquidLineTemperatureDegsC { get; set; }

        public double dLiquidSatuationTemperatureDegsC { get; set; }


        //Air Delta T Temp Details
        public string sReturnAirSerialNumber { get; set; }

        /// <summary>
        /// Identity strings for the return air and supply air sensors, followed by their readings
        /// and the energy value.
        /// </summary>
        public string sReturnAirHardwareVersion { get; set; }

        public string sReturnAirFirmwareVersion { get; set; }

        public string sSupplyAirSerialNumber { get; set; }

        public string sSupplyAirHardwareVersion { get; set; }

        public string sSupplyAirFirmwareVersion { get; set; }

        public double dReturnAirEnthalpyReadingBTULb { get; set; }

        public double dReturnAirRelativeHumidityReadingPercentRH { get; set; }

        public double dReturnAirDryBulbTemperatureReadingDegsC { get; set; }

        public double dReturnAirWetBulbTemperatureReadingDegsC { get; set; }

        public double dReturnAirDewBulbTemperatureReadingDegsC { get; set; }

        public double dReturnAirDeltaTemperatureReadingDegsC { get; set; }

        public double dSupplyAirEnthalpyReadingBTULb { get; set; }

        public double dSupplyAirRelativeHumidityReadingPercentRH { get; set; }

        public double dSupplyAirDryBulbTemperatureReadingDegsC { get; set; }

        public double dSupplyAirWetBulbTemperatureReadingDegsC { get; set; }

        public double dSupplyAirDewBulbTemperatureReadingDegsC { get; set; }

        public double dSupplyAirDeltaTemperatureReadingDegsC { get; set; }

        public double dEnergyValueBTUh { get; set; }


        //Ambient Air Details
        public bool bAmbientAirSP1000Enabled { get; set; }

        /// <summary>
        /// Flags for which ambient air sensors are enabled. The existing comment in ClearDetails
        /// says this data is only mapped and no packets are sent to the device.
        /// </summary>
        public bool bAmbientAirSP700Enabled { get; set; }

        public bool bAmbientAirSP597Enabled { get; set; }

        public string sSP1000SerialNumber { get; set; }

        public string sSP1000HardwareVersion { get; set; }

        public string sSP1000FirmwareVersion { get; set; }

        public string sSP700SerialNumber { get; set; }

        public string sSP700HardwareVersion { get; set; }

        public string sSP700FirmwareVersion { get; set; }

        public string sSP597SerialNumber { get; set; }

        public string sSP597HardwareVersion { get; set; }

        public string sSP597FirmwareVersion { get; set; }


        //Typically indoor
        public string sRoom1Name { get; set; }

        /// <summary>
        /// Room 1. Rooms 2 to 4 use the same layout: a name, then for each of SP1000 and SP700 a
        /// connected flag, three identity strings and one reading.
        /// </summary>
        public bool bRoom1SP1000Connected { get; set; }

        public string sRoom1SP1000SerialNumber { get; set; }

        public string sRoom1SP1000HardwareVersion { get; set; }

        public string sRoom1SP1000FirmwareVersion { get; set; }

        public double dRoom1SP1000CO2ReadingPPM { get; set; }

        public bool bRoom1SP700Connected { get; set; }

        public string sRoom1SP700SerialNumber { get; set; }

        public string sRoom1SP700HardwareVersion { get; set; }

        public string sRoom1SP700FirmwareVersion { get; set; }

        public double dRoom1SP700COReadingPPM { get; set; }


        //Typically outdoor
        public string sRoom2Name { get; set; }

        /// <summary>
        /// Room 2 fields, the same layout as room 1.
        /// </summary>
        public bool bRoom2SP1000Connected { get; set; }

        public string sRoom2SP1000SerialNumber { get; set; }

        public string sRoom2SP1000HardwareVersion { get; set; }

        public string sRoom2SP1000FirmwareVersion { get; set; }

        public double dRoom2SP1000CO2ReadingPPM { get; set; }

        public bool bRoom2SP700Connected { get; set; }

        public string sRoom2SP700SerialNumber { get; set; }

        public string sRoom2SP700HardwareVersion { get; set; }

        public string sRoom2SP700FirmwareVersion { get; set; }

        public double dRoom2SP700COReadingPPM { get; set; }

        //Typically near machinery
        public string sRoom3Name { get; set; }

        /// <summary>
        /// Room 3 fields, the same layout as room 1.
        /// </summary>
        public bool bRoom3SP1000Connected { get; set; }

        public string sRoom3SP1000SerialNumber { get; set; }

        public string sRoom3SP1000HardwareVersion { get; set; }

        public string sRoom3SP1000FirmwareVersion { get; set; }

        public double dRoom3SP1000CO2ReadingPPM { get; set; }

        public bool bRoom3SP700Connected { get; set; }

        public string sRoom3SP700SerialNumber { get; set; }

        public string sRoom3SP700HardwareVersion { get; set; }

        public string sRoom3SP700FirmwareVersion { get; set; }

        public double dRoom3SP700COReadingPPM { get; set; }

        //Typically near materials on-site
        public string sRoom4Name { get; set; }

        /// <summary>
        /// Room 4 fields, the same layout as room 1. ClearDetails resets them last, just before the
        /// sub-readings.
        /// </summary>
        public bool bRoom4SP1000Connected { get; set; }

        public string sRoom4SP1000SerialNumber { get; set; }

        public string sRoom4SP1000HardwareVersion { get; set; }

        public string sRoom4SP1000FirmwareVersion { get; set; }

        public double dRoom4SP1000CO2ReadingPPM { get; set; }

        public bool bRoom4SP700Connected { get; set; }

        public string sRoom4SP700SerialNumber { get; set; }

        public string sRoom4SP700HardwareVersion { get; set; }

        public string sRoom4SP700FirmwareVersion { get; set; }

        public double dRoom4SP700COReadingPPM { get; set; }

    }
}
