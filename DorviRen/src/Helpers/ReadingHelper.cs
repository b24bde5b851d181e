using System;
using System.Globalization;
using PdfSharp.Drawing;
using DorviRen.Resources.Enums;

namespace DorviRen.Helpers
{
	/// <summary>
	/// Static formatting helpers shared by screen and PDF output. Every method reads global
	/// App.SettingsData, so output changes whenever units, location or alert levels change.
	/// Readings use double infinity to mean "no value"; date fields use MinValue, and
	/// integer times use int.MinValue.
	/// </summary>
	public static class ReadingHelper
	{
		#region Titles

		// App

		public static string sFuelTypeTitle { get { return "Fuel Type"; } }
		public static string sCarbonMonoxideTitle { get { return "Carbon Monoxide (CO)"; } }
		public static string sCarbonMonoxideWithUnitsTitle { get { return "Carbon Monoxide (CO)(PPM)"; } }
        public static string sCarbonDioxideTitle { get { return "Carbon Dioxide (CO2)"; } }
		public static string sCarbonDioxideWithUnitsTitle { get { return "Carbon Dioxide (CO2)(PPM)"; } }
        public static string sOxygenTitle { get { return "Oxygen (O2)"; } }
		public static string sExcessAirTitle { get { return "Excess Air"; } }
		public static string sNitricOxideTitle { get { return "Nitric Oxide (NO)"; } }
		public static string sNitrogenOxideTitle { get { return "Nitrogen Oxide (NOx)"; } }
		public static string sVolumeFlowTitle { get { return "Volume Flow"; } }
		public static string sVelocityTitle { get { return "Velocity"; } }
		public static string sTemperatureTitle { get { return "Temperature"; } }
		public static string sAverageVolumeFlowTitle{ get { return "Average Volume Flow"; } }
		public static string sAverageVelocityTitle { get { return "Average Velocity"; } }
		public static string sAverageTemperatureTitle { get { return "Average Temperature"; } }
		public static string sTemperature1Title { get { return "Temperature 1"; } }
		public static string sTemperature2Title { get { return "Temperature 2"; } }
		public static string sTemperatureDifferenceTitle { get { return "Temperature Difference"; } }
		public static string sLoggerMinTemperatureReadingTitle { get { return "Min Temperature"; } }
		public static string sLoggerMaxTemperatureReadingTitle { get { return "Max Temperature"; } }
		public static string sLoggerAverageTemperatureReadingTitle { get { return "Average Temperature"; } }
		public static string sCOTitle { get { return "CO"; } }
		public static string sMinCOLevelTitle { get { return "Min CO Level"; } }
		public static string sMaxCOLevelTitle { get { return "Max CO Level"; } }
		public static string sAverageCOLevelTitle { get { return "Average CO Level"; } }
		public static string sTotalTimeTitle { get { return "Total Time"; } }
		public static string sLoggerMinCOReadingTitle { get { return "Min CO"; } }
		public static string sLoggerMaxCOReadingTitle { get { return "Max CO"; } }
		public static string sLoggerAverageCOReadingTitle { get { return "Average CO"; } }
		public static string sPressureTitle { get { return "Pressure"; } }
		public static string sHighPressureTitle { get { return "High Pressure"; } }
		public static string sStartDateTimeTitle { get { return "Start Date/Time"; } }
		public static string sP1StartTitle { get { return "P1 Start"; } }
		public static string sP2FinishTitle {  get { return "P2 Finish"; } }
		public static string sDiffP2P1Title { get { return "Diff (P2-P1)"; } }
        public static string sElapsedTitle { get { return "Elapsed"; } }
		public static string sEndDateTimeTitle { get { return "End Date/Time"; } }
		public static string sCO2Title { get { return "CO2"; } }
		public static string sMinCO2LevelTitle { get { return "Min CO2 Level"; } }
		public static string sMaxCO2LevelTitle { get { return "Max CO2 Level"; } }
		public static string sAverageCO2LevelTitle { get { return "Average CO2 Level"; } }
		public static string sLoggerMinCO2ReadingTitle { get { return "Min CO2"; } }
		public static string sLoggerMaxCO2ReadingTitle { get { return "Max CO2"; } }
		public static string sLoggerAverageCO2ReadingTitle { get { return "Average CO2"; } }
		public static string sJobIDTitle { get { return "Job ID"; } }
		public static string sReferenceIDTitle { get { return "Ref ID"; } }
		public static string sSerialNumberTitle { get { return "Serial Number"; } }
		public static string sLastCalibrationDateTitle { get { return "Last Calibration Date"; } }
		public static string sCalibrationDueDateTitle { get { return "Calibration Due Date"; } }
		public static string sDateTimeTakenTitle { get { return "Date/Time Taken"; } }
		public static string sEngineerNameTitle { get { return "Engineer Name"; } }
		public static string sGasSafeRegNoTitle { get { return "Gas Safe Reg No"; } }
		public static string sIDCardNoTitle { get { return "ID Card No"; } }
		public static string sOFTECRegNoTitle { get { return "OFTEC Reg No"; } }
		public static string sDialTypeTitle { get { return "Dial Type"; } }
		public static string sKWGrossTitle { get { return "kW Gross"; } }
        public static string sKWNetTitle { get { return "kW net"; } }
        public static string sISOTitle { get { return "ISO"; } }
        public static string sTotalGTitle { get { return "Total"; } }
        public static string sBDUTitle { get { return "BDU"; } }
        public static string sHumidityTitle { get { return "Humidity"; } }
        /// <summary>
        /// Each access rebuilds the title from the current settings, so changing the unit changes
        /// the header text at once.
        /// </summary>
        public static string sHumidityWithUnitsTitle { get { return "Humidity (" + App.SettingsData.sHumidityUnits + ")"; } }
        public static string sLoggerMinHumidityReadingTitle { get { return "Min Humidity"; } }
		public static string sLoggerMaxHumidityReadingTitle { get { return "Max Humidity"; } }
		public static string sLoggerAverageHumidityReadingTitle { get { return "Average Humidity"; } }
		public static string sReportProducedWithAppLocationSetToTitle { get { return "App Location"; } }
		public static string sVolumeFlowWithUnitsTitle { get { return "Volume Flow (" + App.SettingsData.sVolumeFlowUnits + ")"; } }
		public static string sVelocityWithUnitsTitle { get { return "Velocity (" + App.SettingsData.sAirVelocityUnits + ")"; } }
		public static string sTemperatureWithUnitsTitle { get { return "Temperature (" + App.SettingsData.sTemperatureUnits + ")"; } }
		public static string sDuctGeomtryTitle { get { return "Duct Geomtry"; } }
		public static string sDuctWidthWithUnitsTitle { get { return "Duct Width ("+ App.SettingsData.sLengthUnits+")"; } }
		public static string sDuctHeightWithUnitsTitle { get { return "Duct Height (" + App.SettingsData.sLengthUnits + ")"; } }
		public static string sDuctDiameterWithUnitsTitle { get { return "Duct Diameter (" + App.SettingsData.sLengthUnits + ")"; } }
        public static string sDuctFlowTitle { get { return "Duct Flow"; } }
        public static string sRefrigerantTypeTitle { get { return "Refrigerant Type"; } }

        // ReadingModel

        public static string sLivePressureReportTitle = "- Live Pressure Report -";
        public static string sWorkingPressureReportTitle = "- Working Pressure Report -";
        public static string sReportTitle = "Report";
        public static string sFailedTitle = "Failed";
        public static string sIncompleteTitle = "Incomplete";
        public static string sFGAReportTitle = "- Flue Gas Analysis Report -";
        public static string sAmbientCOReportTitle = "- Ambient Carbon Monoxide Report (CO) -";
        public static string sDiffTempReportTitle = "- Differential Temperature Report -";
        public static string sLiveCO2ReportTitle = "- Live Carbon Dioxide Report (CO2) -";
        public static string sAmbientCO2ReportTitle = "- Ambient Carbon Dioxide Report (CO2) -";
        public static string sLoggerCO2ReportTitle = "- Logger Carbon Dioxide Report (CO2) -";
        public static string sLiveCOReportTitle = "- Live Carbon Monoxide Report (CO) -";
        public static string sLoggerCOReportTitle = "- Logger Carbon Monoxide Report (CO) -";
        public static string sLiveTemperatureReportTitle = "- Live Temperature Report -";
        public static string sLoggerTemperatureReportTitle = "- Logger Temperature Report -";
        public static string sLiveAnemometerReportTitle = "- Live Anemometer Report -";
        public static string sVolumeFlowMultiAverageReportTitle = "- Volume Flow (Multi Average) Report -";
        public static string sVolumeFlowTimedAverageReportTitle = "- Volume Flow (Timed Average) Report -";
        public static string sLiveVibrationReportTitle = "- Live Vibration Report -";
        public static string sLiveHighPressureReportTitle = "- Live High Pressure Report -";
        public static string sLiveThermoHygrometerReportTitle = "- Live Thermo Hygrometer Report -";
		public static string sLoggerThermoHygrometerReportTitle = "- Logger Thermo Hygrometer Report -";
        public static string sGasRateReportTitle = "- Gas Rate Report -";
        public static string sSuperheatAndSubcoolingReportTitle = "- Superheat & Subcooling Report -";
		public static string sCoolAndHeatEnthalpyReportTitle = "- Cool & Heat Report -";
		public static string sClampMeterReportTitle = "- Live Clamp Meter Report -";

        public static string GetLastCalibrationDate(ReadingModel reading)
        {
			// DateTime.MinValue marks a date that was never set, and it yields an empty cell. The
			// date is formatted with the UI culture's short date pattern, so its layout varies by
			// device language.
			if (reading.dtLastCalibrationDate != DateTime.MinValue)
				return reading.dtLastCalibrationDate.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
			return "";
		}

        public static string GetNextCalibrationDate(ReadingModel reading)
        {
			if (reading.dtNextCalibrationDate != DateTime.MinValue)
				return reading.dtNextCalibrationDate.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
			return "";
        }

        public static XSolidBrush GetPDFCalDueDateTextColor(ReadingModel reading)
        {
			// Rest-of-the-world reports never colour the calibration due date.
			if (App.SettingsData.iLocation == LOCATION.RESTOFTHEWORLD)
				return XBrushes.Black;

			// When the due date equals the reading time (this includes both being
			// DateTime.MinValue when unset), no judgement is made and the text stays black.
			if (reading.dtNextCalibrationDate != reading.dtDateTimeReadingTaken)
			{
				// Red as soon as the current clock time reaches the due date, whatever the reading
				// date was. Orange is tested against the reading date, not today: it applies when
				// the due date falls 30 whole days or fewer after the reading was taken.
				if (DateTime.Now >= reading.dtNextCalibrationDate)
					return XBrushes.Red;
				else if (reading.dtNextCalibrationDate.Subtract(reading.dtDateTimeReadingTaken).Days <= 30)
					return XBrushes.Orange;
				else
					return XBrushes.Green;
			}
			else
				return XBrushes.Black;
        }

        public static string GetDateTimeReadingTaken(ReadingModel reading)
        {
			// DateTime.MinValue is the "not taken" marker. The parameterless ToString uses the
			// current culture's general date and time format.
			if (reading.dtDateTimeReadingTaken != DateTime.MinValue)
       			return reading.dtDateTimeReadingTaken.ToString();
			return "";
        }

  		public static string GetCOReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dCOReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dCOReadingPPM);  
		}

		public static string GetCOReadingCurrentUnits(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dCOReadingPPM))
				return "----";
			// PPM is shown as a whole number. Converted units get 2 decimals, because they are far
			// smaller numbers.
			if (reading.iCOUnits == CO_UNITS.PPM)
				return string.Format("{0:F0} {1}", reading.dCOReadingPPM, reading.iCOUnits.Description());
			else
				return string.Format("{0:F2} {1}", App.SettingsData.ConvertPPMToCurrentUnits(reading.dCOReadingPPM, reading.iCOUnits), reading.iCOUnits.Description());
		}

		public static XSolidBrush GetPDFCOReadingTextColor(ReadingModel reading)
		{
			// HCO and NO_HCO instrument models are never colour-graded for CO.
			if (double.IsInfinity(reading.dCOReadingPPM) || reading.dc711Model == DC711MODEL.HCO || reading.dc711Model == DC711MODEL.NO_HCO)
				return XBrushes.Black;
			// The configurable high alert level is checked first and applies in every location.
			// The fixed 350 PPM orange band applies to the UK only, and only below the alert
			// level. If the alert level is set at or below 350, orange can never occur.
			if (reading.dCOReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dCOReadingPPM >= 350)
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

  		public static string GetMinCOReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalMinAmbientCOReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dTotalMinAmbientCOReadingPPM);  
		}

		public static XSolidBrush GetPDFTotalMinAmbientCOReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalMinAmbientCOReadingPPM))
				return XBrushes.Black;
			// Ambient CO is either red at or above the ambient alert level, or black. There is no
			// orange band.
			if (reading.dTotalMinAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
				return XBrushes.Red;
			else
				return XBrushes.Black;
		}

  		public static string GetMaxCOReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalMaxAmbientCOReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dTotalMaxAmbientCOReadingPPM);  
		}

		public static XSolidBrush GetPDFTotalMaxAmbientCOReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalMaxAmbientCOReadingPPM))
				return XBrushes.Black;
			if (reading.dTotalMaxAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
				return XBrushes.Red;
			else
				return XBrushes.Black;
		}

  		public static string GetAverageCOReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalAverageAmbientCOReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dTotalAverageAmbientCOReadingPPM);  
		}

		public static XSolidBrush GetPDFTotalAverageAmbientCOReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalAverageAmbientCOReadingPPM))
				return XBrushes.Black;
			if (reading.dTotalAverageAmbientCOReadingPPM >= App.SettingsData.iAmbientCOAlertLevelPPM)
				return XBrushes.Red;
			else
				return XBrushes.Black;
		}

		public static string GetAmbientCOTestTotalTimeMinSecs(ReadingModel reading)
		{
			// int.MinValue means the test time was not recorded.
			if (reading.iAmbientCOTestTotalTimeSecs == int.MinValue)
				return "----";
			// Splits seconds into minutes and seconds, using the singular for exactly 1. For
			// example, 125 shows "2 Mins 5 Secs", 61 shows "1 Min 1 Sec", and 59 shows just "59
			// Secs".
			int iTotalMins = reading.iAmbientCOTestTotalTimeSecs / 60;
			string sMinsPart = "Mins";
			if (iTotalMins == 1)
				sMinsPart = "Min";
			int iSecs = reading.iAmbientCOTestTotalTimeSecs % 60;
			string sSecsPart = "Secs";
			if (iSecs == 1)
				sSecsPart = "Sec";
			if (iTotalMins > 0)
				return string.Format("{0} {1} {2} {3}", iTotalMins, sMinsPart, iSecs, sSecsPart);
			return string.Format("{0} {1}", iSecs, sSecsPart);
		}

        public static string GetLoggerAverageCount(ReadingModel reading)
        {
			// Counts the sub-reading list as it is, whereas GetAveragesCalculatedFromTitle uses
			// the stored iSubReadingCount.
			return string.Format("of {0} readings", reading.subReadings.Count);
        }

        public static string GetDateTimeLoggerMinReadingTaken(ReadingModel reading)
        {
			if (reading.dtLoggerMinReadingDateTime != DateTime.MinValue)
       			return reading.dtLoggerMinReadingDateTime.ToString();
			return "";
        }

        public static string GetDateTimeLoggerMaxReadingTaken(ReadingModel reading)
        {
			if (reading.dtLoggerMaxReadingDateTime != DateTime.MinValue)
       			return reading.dtLoggerMaxReadingDateTime.ToString();
			return "";
        }

		public static string GetDateTimeLoggerMinReading2Taken(ReadingModel reading)
		{
			if (reading.dtLoggerMinReading2DateTime != DateTime.MinValue)
				return reading.dtLoggerMinReading2DateTime.ToString();
			return "";
		}

		public static string GetDateTimeLoggerMaxReading2Taken(ReadingModel reading)
		{
			if (reading.dtLoggerMaxReading2DateTime != DateTime.MinValue)
				return reading.dtLoggerMaxReading2DateTime.ToString();
			return "";
		}

		public static string GetLoggerMinCOReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dLoggerMinCOReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dLoggerMinCOReadingPPM);  
		}

		public static string GetLoggerMaxCOReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dLoggerMaxCOReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dLoggerMaxCOReadingPPM);  
		}

		public static string GetLoggerAverageCOReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dLoggerAverageCOReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dLoggerAverageCOReadingPPM);  
		}

  		public static string GetSubReadingCONoUnits(SubReadingModel subReading)
		{
			if (double.IsInfinity(subReading.dCOReadingPPM))
				return "----";
			return string.Format("{0:F0}", subReading.dCOReadingPPM);
		}	  

 		public static string GetCO2ReadingPercent(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dCO2ReadingPercent))
				return "----";
			// The decimal setting for O2 and CO2 percentages applies only to ONE. Every other
			// value gives 2 decimals.
			if (reading.enumFGAO2CO2DPs == FGAO2CO2DPS.DP1)
				return string.Format("{0:F1} %", reading.dCO2ReadingPercent);  
			else
				return string.Format("{0:F2} %", reading.dCO2ReadingPercent);  
		}

		public static string GetNOReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dNOReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dNOReadingPPM);
		}

		public static string GetNOxReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dNOxReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dNOxReadingPPM);
		}

  		public static string GetRatioCOAirFree(ReadingModel reading)
		{
			// The ratio is shown for UK, rest of the world, and Canada only when it is set to
			// ratio. Every other case shows CO air-free. GetPDFRatioTextColor must use this same
			// location test so the colour matches the figure printed.
			if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM || App.SettingsData.iLocation == LOCATION.RESTOFTHEWORLD ||
			    (App.SettingsData.iLocation == LOCATION.CANADA && App.SettingsData.iRatioOrCOAirFree == RATIOORCOAIRFREE.RATIO))
			{
				// A CO of zero also counts as "Incalculable" here, not as a ratio of 0.
				if (reading.dCOReadingPPM == 0 || double.IsInfinity(reading.dCOReadingPPM) || reading.dCO2ReadingPercent == 0 || double.IsInfinity(reading.dCO2ReadingPercent))
					return String.Format("Incalculable");
				// dCOReadingPPM / 10000 turns PPM into percent, so both sides of the ratio are
				// percentages. For example, 100 PPM CO with 10 % CO2 gives 0.01 / 10 = 0.0010,
				// shown as "0.0010". The zero and infinity checks above stop a divide by zero and
				// a meaningless ratio.
				double dRatio = reading.dCOReadingPPM/10000/reading.dCO2ReadingPercent;
				return string.Format("{0:F4}", dRatio);
			}
			else
			{
				if (reading.dCOReadingPPM == 0 || double.IsInfinity(reading.dCOReadingPPM) || reading.dCO2ReadingPercent == 0 || double.IsInfinity(reading.dCO2ReadingPercent))
					return String.Format("Incalculable");
				if (reading.dO2ReadingPercent >= 20.9)
					return String.Format("Incalculable");
				// Scales CO to an air-free (0 % O2) basis. For example, 50 PPM at 10.45 % O2 gives
				// 20.9 / 10.45 = 2, times 50 = 100 PPM. The ">= 20.9" guard above keeps the
				// divisor positive and non-zero.
				double dCOAirFree = 20.9 / (20.9 - reading.dO2ReadingPercent) * reading.dCOReadingPPM;
				return string.Format("{0:F0}", dCOAirFree);
			}
		}

		public static XSolidBrush GetPDFRatioTextColor(ReadingModel reading)
		{
			// This location test must stay in step with GetRatioCOAirFree. CO air-free values are
			// never coloured.
			if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM || App.SettingsData.iLocation == LOCATION.RESTOFTHEWORLD ||
			    (App.SettingsData.iLocation == LOCATION.CANADA && App.SettingsData.iRatioOrCOAirFree == RATIOORCOAIRFREE.RATIO))
			{
				if (reading.dCOReadingPPM == 0 || double.IsInfinity(reading.dCOReadingPPM) || reading.dCO2ReadingPercent == 0 || double.IsInfinity(reading.dCO2ReadingPercent))
					return XBrushes.Black;
					// Recomputes the same ratio as GetRatioCOAirFree, so the colour follows the
					// displayed figure.
					double dRatio = reading.dCOReadingPPM/10000/reading.dCO2ReadingPercent;
				// Green at 0.004 or below, red at 0.008 or above, orange strictly between them.
				// For example, 0.0050 is orange.
				if (dRatio <= 0.004 )
				    return XBrushes.Green;
				else if (dRatio >= 0.008)
				    return XBrushes.Red;
				else
				    return XBrushes.Orange;
			}
			else
				return XBrushes.Black;
		}

  		public static string GetO2ReadingPercent(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dO2ReadingPercent))
				return "----";
			// Side effect: any O2 value above 20.7 is written back to the reading as 20.9 before
			// it is formatted, so later readers of dO2ReadingPercent see the clamped value too.
			// For example, 20.8 is stored and shown as "20.9 %". Once clamped, GetXAir and the CO
			// air-free branch of GetRatioCOAirFree both return "Incalculable", because 20.9 fails
			// their "< 20.9" test.
			if (reading.dO2ReadingPercent > 20.7)
				reading.dO2ReadingPercent = 20.9;
			if (reading.enumFGAO2CO2DPs == FGAO2CO2DPS.DP1)
				return string.Format("{0:F1} %", reading.dO2ReadingPercent);  
			else
				return string.Format("{0:F2} %", reading.dO2ReadingPercent);  
		}

  		public static string GetXAir(ReadingModel reading)
		{
			// Zero O2 is treated as "no reading" rather than as 0 % excess air.
			if (reading.dO2ReadingPercent == 0 || double.IsInfinity(reading.dO2ReadingPercent))
				return String.Format("Incalculable");
			if (reading.dO2ReadingPercent < 20.9)
			{
				// Excess air percentage from O2. For example, 10.45 % O2 gives 100 × 2 − 100 = 100
				// %. At 0 % O2 it would give 0, but zero is reported as "Incalculable" above.
				double dXAir = 100 * (20.9 / (20.9 - reading.dO2ReadingPercent)) - 100;
				return string.Format("{0:F0} %", dXAir);
			}
			else
				return string.Format("Incalculable");
		}

		public static string sReturnAirTitle = "Return Air";
		public static string sSupplyAirTitle = "Supply Air";
		public static string sThermoHygrometerTitle = "Thermo Hygrometer";
		public static string sRelativeHumidityTitle = "Relative Humidity";
		public static string sDryBulbTemperatureTitle = "Dry Bulb";
		public static string sWetBulbTemperatureTitle = "Wet Bulb";
		public static string sDewPointTemperatureTitle = "Dew Point";
		public static string sDeltaTemperatureTitle = "Delta Temperature";
		public static string sOutofRangeText = "Out of Range";
        public static string sEnergyitle = "Energy";

		public static string GetDuctWidthNoUnits(ReadingModel reading)
		{
			// A width of zero or less counts as "not entered" and shows "----". The centimetre
			// value is scaled into the chosen length unit.
			if (reading.dDuctWidthCM > 0)
				return string.Format("{0:F2}", reading.dDuctWidthCM * App.SettingsData.fLengthUnitsMultiplierFromCM);
			else
				return string.Format("----");
		}

		public static string GetDuctHeightNoUnits(ReadingModel reading)
		{
			if (reading.dDuctHeightCM > 0)
    			return string.Format("{0:F2}", reading.dDuctHeightCM * App.SettingsData.fLengthUnitsMultiplierFromCM);
			else
				return string.Format("----");
		}

		public static string GetDuctDiameterNoUnits(ReadingModel reading)
		{
			if (reading.dDuctDiameterCM > 0)
    			return string.Format("{0:F2}", reading.dDuctDiameterCM * App.SettingsData.fLengthUnitsMultiplierFromCM);
			else
				return string.Format("----");
		}

		public static string GetSubReadingDateTimeTaken(SubReadingModel subReading)
		{
			if (subReading.dtDateTimeReadingTaken != DateTime.MinValue)
       			return subReading.dtDateTimeReadingTaken.ToString();
			return "";
		}

		public static string GetSubReadingVolumeFlowNoUnits(SubReadingModel subReading)
		{
			string sWorkingReading = "";

			// The value is stored in CFM and scaled by the unit multiplier from settings.
			if (double.IsInfinity(subReading.dVolumeFlowReadingCFM))
				sWorkingReading = "----";
			else
				sWorkingReading = string.Format("{0:F2}", subReading.dVolumeFlowReadingCFM * App.SettingsData.fVolumeFlowUnitsMultiplierFromCFM);
			return sWorkingReading;
		}

		public static string GetSubReadingVelocityNoUnits(SubReadingModel subReading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(subReading.dVelocityReadingMS))
				sWorkingReading = "----";
			else
			{
				// Feet per minute gives large numbers, so it shows as whole numbers. Other
				// velocity units show 1 decimal.
				if (App.SettingsData.iAirVelocityUnits == AIR_VELOCITYUNITS.FPM)
    				sWorkingReading = string.Format("{0:F0}", subReading.dVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
				else
    				sWorkingReading = string.Format("{0:F1}", subReading.dVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
			}
			return sWorkingReading;
		}

		public static string GetSubReadingTemperatureNoUnits(SubReadingModel subReading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(subReading.dTemperatureReadingDegsC))
				sWorkingReading = "----";
			else
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(subReading.dTemperatureReadingDegsC));
			return sWorkingReading;
		}

        public static string GetAveragesCalculatedFromTitle(ReadingModel reading)
        {
			return string.Format("Averages calculated from {0} readings", reading.iSubReadingCount);
        }

        public static string GetAverageVolumeFlowReadingCurrentUnits(ReadingModel reading)
        {
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dAverageVolumeFlowReadingCFM))
				sWorkingReading = "----";
			else
			{
				sWorkingReading = string.Format("{0:F2}", reading.dAverageVolumeFlowReadingCFM * App.SettingsData.fVolumeFlowUnitsMultiplierFromCFM);
				sWorkingReading = sWorkingReading + " " + App.SettingsData.sVolumeFlowUnits;
			}
			return sWorkingReading;
        }

        public static string GetAverageVelocityReadingCurrentUnits(ReadingModel reading)
        {
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dAverageVelocityReadingMS))
				sWorkingReading = "----";
			else
			{
				if (App.SettingsData.iAirVelocityUnits == AIR_VELOCITYUNITS.FPM)
    				sWorkingReading = string.Format("{0:F0}", reading.dAverageVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
				else
    				sWorkingReading = string.Format("{0:F1}", reading.dAverageVelocityReadingMS * App.SettingsData.fAirVelocityUnitsMultiplierFromMS);
				sWorkingReading = sWorkingReading + " " + App.SettingsData.sAirVelocityUnits;
			}
			return sWorkingReading;
        }

        public static string GetAverageTemperatureReadingCurrentUnits(ReadingModel reading)
        {
			string sWorkingReading = "";

			// A missing probe reads "No Temp Probe" on screen, but "----" when
			// bFormatTempForPrinter is set. The nested if/else has no braces, so the inner else
			// binds to the inner if.
			if (double.IsInfinity(reading.dAverageTemperatureReadingDegsC))
				if (!bFormatTempForPrinter)
					sWorkingReading = sNoTempProbe;
				else
					sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				// For printer output the degree sign is replaced by "Deg". For example, "°C"
				// becomes "DegC". Only the unit text changes, never the number.
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dAverageTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
        }

		public static string GetTemperatureReadingNoUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dTemperatureReadingDegsC))
				if (!bFormatTempForPrinter)
					sWorkingReading = sNoTempProbe;
				else
					sWorkingReading = "----";
			else
			    sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dTemperatureReadingDegsC));
			return sWorkingReading;
		}

		public static string GetTemperatureReadingCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dTemperatureReadingDegsC))
				if (!bFormatTempForPrinter)
					sWorkingReading = sNoTempProbe;
				else
					sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

		public static string GetTemperature1ReadingCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dTemp1ReadingDegsC))
				if (!bFormatTempForPrinter)
					sWorkingReading = sNoTempProbe;
				else
					sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
			    sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dTemp1ReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

		public static string GetTemperature2ReadingCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";
			string sTempUnits = App.SettingsData.sTemperatureUnits;
			if (bFormatTempForPrinter)
				sTempUnits = sTempUnits.Replace("°", "Deg");
			
			// Temperature 2 is produced only for DIFFTEMP, DIFFTEMP2X and FGA readings. Any other
			// reading type returns an empty string.
			if (reading.readingType == READINGTYPE.DIFFTEMP || reading.readingType == READINGTYPE.DIFFTEMP2X)
			{
				if (double.IsInfinity(reading.dTemp2ReadingDegsC))
					if (!bFormatTempForPrinter)
						sWorkingReading = sNoTempProbe;
					else
						sWorkingReading = "----";
				else
				{
			    	sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dTemp2ReadingDegsC));
					sWorkingReading = sWorkingReading + " " + sTempUnits;
				}
			}
			else if (reading.readingType == READINGTYPE.FGA)
			{
				// For FGA, a missing probe 2 falls back to the instrument's internal temperature.
				// The "No Temp Probe" text assigned first is always overwritten below, by either
				// "----" or the internal value.
				if (double.IsInfinity(reading.dTemp2ReadingDegsC))
				{
					if (!bFormatTempForPrinter)
						sWorkingReading = sNoTempProbe;
					else
						sWorkingReading = "----";
					if (double.IsInfinity(reading.dInternalTempDegsC))
						sWorkingReading = "----";
					else
					{
		    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dInternalTempDegsC));
						sWorkingReading = sWorkingReading + " " + sTempUnits;
					}
				}
				else
				{
			    	sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dTemp2ReadingDegsC));
					sWorkingReading = sWorkingReading + " " + sTempUnits;
				}
			}
			return sWorkingReading;
		}

		public static string GetTemperatureDifferenceReadingCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";
			string sTempUnits = App.SettingsData.sTemperatureUnits;
			if (bFormatTempForPrinter)
				sTempUnits = sTempUnits.Replace("°", "Deg");

			if (reading.readingType == READINGTYPE.DIFFTEMP || reading.readingType == READINGTYPE.DIFFTEMP2X)
			{
				// In differential modes, the difference is blanked if either source temperature is
				// missing, even when a difference value is present.
				if (double.IsInfinity(reading.dTemp1ReadingDegsC) || double.IsInfinity(reading.dTemp2ReadingDegsC) || double.IsInfinity(reading.dTempDiffReadingDegsC))
					sWorkingReading = "----";
				else
				{
			    	// Uses the difference conversion, with no offset, because a temperature span
			    	// must not be shifted. For example, a 10 °C difference shows as 18 °F, not 50
			    	// °F. The unit label is still the absolute-temperature unit.
			    	sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(reading.dTempDiffReadingDegsC));
					sWorkingReading = sWorkingReading + " " + sTempUnits;
				}
			}
			else if (reading.readingType == READINGTYPE.FGA)
			{
				// FGA checks only the difference value itself, not the two source temperatures.
				if (double.IsInfinity(reading.dTempDiffReadingDegsC))
					sWorkingReading = "----";
				else
				{
			    	sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(reading.dTempDiffReadingDegsC));
					sWorkingReading = sWorkingReading + " " + sTempUnits;
				}
			}

			return sWorkingReading;
		}

		public static XSolidBrush GetPDFDiffTempTextColor(ReadingModel reading)
		{
			if (reading.readingType == READINGTYPE.DIFFTEMP || reading.readingType == READINGTYPE.DIFFTEMP2X)
			{
				if (double.IsInfinity(reading.dTemp1ReadingDegsC) || double.IsInfinity(reading.dTemp2ReadingDegsC) || double.IsInfinity(reading.dTempDiffReadingDegsC))
					return XBrushes.Black;
				// A negative difference is flagged red. The infinity test in this line can never
				// be true, because the check above has already returned black for that case.
				if (double.IsInfinity(reading.dTempDiffReadingDegsC) || reading.dTempDiffReadingDegsC < 0)
					return XBrushes.Red;
				else
					return XBrushes.Black;
			}
			else if (reading.readingType == READINGTYPE.FGA)
			{
				// For FGA, a missing difference is red rather than black, which differs from the
				// differential branch.
				if (double.IsInfinity(reading.dTempDiffReadingDegsC) || reading.dTempDiffReadingDegsC < 0)
					return XBrushes.Red;
				else
					return XBrushes.Black;
			}
			else
				return XBrushes.Black;
		}

  		public static string GetFGAPressureReadingCurrentUnits(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dPressureReadingMBar))
				return "----";
			string sReading = "";
			double dCalcReading = reading.dPressureReadingMBar * App.SettingsData.fPressureUnitsMultiplierFromMBar;
			if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MBAR)
			{
				// Decimals depend on magnitude, so small pressures keep resolution without long
				// figures for large ones. For example, 12.345 mbar shows "12.35" and 45.67 shows
				// "45.7". The thresholds and decimal places per unit must stay identical in the
				// three pressure formatters that repeat this table.
				if (Math.Abs(dCalcReading) < 30)
    				sReading = string.Format("{0:F2}", dCalcReading);
				else
    				sReading = string.Format("{0:F1}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INH2O)
			{
				if (Math.Abs(dCalcReading) < 30)
    				sReading = string.Format("{0:F2}", dCalcReading);
				else
    				sReading = string.Format("{0:F1}", dCalcReading);
            }
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMH2O)
			{
				if (Math.Abs(dCalcReading) < 300)
    				sReading = string.Format("{0:F1}", dCalcReading);
				else
    				sReading = string.Format("{0:F0}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MH2O)
			{
				if (Math.Abs(dCalcReading) < 30)
    				sReading = string.Format("{0:F1}", dCalcReading);
				else
    				sReading = string.Format("{0:F0}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.KPA)
			{
				// kPa is roughly a hundredth of mbar, hence the lower threshold of 3 and the extra
				// decimal. For example, 1.2345 shows as "1.235".
				if (Math.Abs(dCalcReading) < 3)
    				sReading = string.Format("{0:F3}", dCalcReading);
				else
    				sReading = string.Format("{0:F2}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.HPA)
			{
				if (Math.Abs(dCalcReading) < 30)
    				sReading = string.Format("{0:F2}", dCalcReading);
				else
    				sReading = string.Format("{0:F1}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.PSI)
			{
    			// PSI always uses 3 decimals, whatever the size.
    			sReading = string.Format("{0:F3}", dCalcReading);
            }
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INHG)
			{
				if (Math.Abs(dCalcReading) < 1)
    				sReading = string.Format("{0:F3}", dCalcReading);
				else
    				sReading = string.Format("{0:F2}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMHG)
			{
				if (Math.Abs(dCalcReading) < 30)
    				sReading = string.Format("{0:F2}", dCalcReading);
				else
    				sReading = string.Format("{0:F1}", dCalcReading);
            }
			// If iPressureUnits matches none of the branches, sReading stays empty and only the
			// unit text is returned.
			return sReading + " " + App.SettingsData.sPressureUnits;
		}

  		public static string GetFGAPressure2ReadingCurrentUnits(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dPressure2ReadingMBar))
				return "----";
			string sReading = "";
			double dCalcReading = reading.dPressure2ReadingMBar * App.SettingsData.fPressureUnitsMultiplierFromMBar;
			if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MBAR)
			{
				if (Math.Abs(dCalcReading) < 30)
    				sReading = string.Format("{0:F2}", dCalcReading);
				else
    				sReading = string.Format("{0:F1}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INH2O)
			{
				if (Math.Abs(dCalcReading) < 30)
    				sReading = string.Format("{0:F2}", dCalcReading);
				else
    				sReading = string.Format("{0:F1}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMH2O)
			{
				if (Math.Abs(dCalcReading) < 300)
    				sReading = string.Format("{0:F1}", dCalcReading);
				else
    				sReading = string.Format("{0:F0}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MH2O)
			{
				if (Math.Abs(dCalcReading) < 30)
    				sReading = string.Format("{0:F1}", dCalcReading);
				else
    				sReading = string.Format("{0:F0}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.KPA)
			{
				if (Math.Abs(dCalcReading) < 3)
    				sReading = string.Format("{0:F3}", dCalcReading);
				else
   	 				sReading = string.Format("{0:F2}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.HPA)
			{
				if (Math.Abs(dCalcReading) < 30)
    				sReading = string.Format("{0:F2}", dCalcReading);
				else
    				sReading = string.Format("{0:F1}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.PSI)
			{
    			sReading = string.Format("{0:F3}", dCalcReading);
            }
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INHG)
			{
				if (Math.Abs(dCalcReading) < 1)
    				sReading = string.Format("{0:F3}", dCalcReading);
				else
    				sReading = string.Format("{0:F2}", dCalcReading);
			}
			else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMHG)
			{
				if (Math.Abs(dCalcReading) < 30)
    				sReading = string.Format("{0:F2}", dCalcReading);
				else
    				sReading = string.Format("{0:F1}", dCalcReading);
            }
			return sReading + " " + App.SettingsData.sPressureUnits;
		}

        public static string GetWorkingPressureStandardsTitle(ReadingModel reading)
        {
			return "Standards: " + reading.iWorkingPressureStandard.Description();
        }

		public static string GetPressureReadingCurrentUnits(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dPressureReadingMBar))
				return "----";
			// Only live pressure readings are converted to the user's unit. Every other reading
			// type is always shown in mbar, so saved reports keep their original unit.
			if (App.SelectedReadingType == READINGTYPE.LIVEPRESSURE)
			{
				string sReading = "";
				double dCalcReading = reading.dPressureReadingMBar * App.SettingsData.fPressureUnitsMultiplierFromMBar;
				if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MBAR)
				{
					if (Math.Abs(dCalcReading) < 30)
    					sReading = string.Format("{0:F2}", dCalcReading);
					else
    					sReading = string.Format("{0:F1}", dCalcReading);
				}
				else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INH2O)
				{
					if (Math.Abs(dCalcReading) < 30)
    					sReading = string.Format("{0:F2}", dCalcReading);
					else
    					sReading = string.Format("{0:F1}", dCalcReading);
				}
				else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMH2O)
				{
					if (Math.Abs(dCalcReading) < 300)
    					sReading = string.Format("{0:F1}", dCalcReading);
					else
    					sReading = string.Format("{0:F0}", dCalcReading);
				}
				else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MH2O)
				{
					if (Math.Abs(dCalcReading) < 30)
    					sReading = string.Format("{0:F1}", dCalcReading);
					else
    					sReading = string.Format("{0:F0}", dCalcReading);
				}
				else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.KPA)
				{
					if (Math.Abs(dCalcReading) < 3)
    					sReading = string.Format("{0:F3}", dCalcReading);
					else
    					sReading = string.Format("{0:F2}", dCalcReading);
				}
				else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.HPA)
				{
					if (Math.Abs(dCalcReading) < 30)
    					sReading = string.Format("{0:F2}", dCalcReading);
					else
    					sReading = string.Format("{0:F1}", dCalcReading);
				}
				else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.PSI)
				{
    				sReading = string.Format("{0:F3}", dCalcReading);
                }
				else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.INHG)
				{
					if (Math.Abs(dCalcReading) < 1)
    					sReading = string.Format("{0:F3}", dCalcReading);
					else
    					sReading = string.Format("{0:F2}", dCalcReading);
				}
				else if (App.SettingsData.iPressureUnits == PRESSUREUNITS.MMHG)
				{
					if (Math.Abs(dCalcReading) < 30)
    					sReading = string.Format("{0:F2}", dCalcReading);
					else
    					sReading = string.Format("{0:F1}", dCalcReading);
                }
				return sReading + " " + App.SettingsData.sPressureUnits;
			}
			else
			{
				// Fixed mbar output uses the same 30 mbar threshold between 2 and 1 decimals.
				if (Math.Abs(reading.dPressureReadingMBar) < 30)
					return string.Format("{0:F2} {1}", reading.dPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
				else
					return string.Format("{0:F1} {1}", reading.dPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
			}
		}

		public static XSolidBrush GetPDFWorkingPressureTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dPressureReadingMBar))
				return XBrushes.Black;
			// The pass bands are inclusive. BS6400 accepts 19–23 mbar and IGEM 13 accepts
			// 18.5–23 mbar, so 18.7 is red under BS6400 but green under IGEM 13. Any other standard
			// is always green.
			if (reading.iWorkingPressureStandard == WORKINGPRESSURESTANDARD.BS6400)
			{
				if (reading.dPressureReadingMBar < 19 || reading.dPressureReadingMBar > 23)
					return XBrushes.Red;
				else
					return XBrushes.Green;
			}
			else if (reading.iWorkingPressureStandard == WORKINGPRESSURESTANDARD.IGEM13)
			{
				if (reading.dPressureReadingMBar < 18.5 || reading.dPressureReadingMBar > 23)
					return XBrushes.Red;
				else
					return XBrushes.Green;
			}
			else
				return XBrushes.Green;
		}

        public static string GetLetByTestSubTitle(ReadingModel reading)
        {
            // The auto let-by subtitle always quotes ±0.25 mBar. The tightness subtitle takes its
            // figure from the reading's permissible-drop setting.
            if (reading.lbtAutomaticOrManualTests == LBTAUTOORMANUALTESTS.AUTOMATICTESTS)
                return "(Auto - Permissible Drop: +/- 0.25 mBar)";
            else if (reading.lbtAutomaticOrManualTests == LBTAUTOORMANUALTESTS.MANUALTESTS)
                return "(Manual Pass-Fail)";
            return "";
        }

        public static string GetTightnessTestSubTitle(ReadingModel reading)
        {
            if (reading.lbtAutomaticOrManualTests == LBTAUTOORMANUALTESTS.AUTOMATICTESTS)
                return "(Auto - Permissible Drop: " + reading.lbtAutoTestsPermissibleDrop.Description() + ")";
            else if (reading.lbtAutomaticOrManualTests == LBTAUTOORMANUALTESTS.MANUALTESTS)
                return "(Manual Pass-Fail)";
            return "";
        }

        public static string GetDateTimeLetByStart(ReadingModel reading)
        {
			if (reading.dtDateTimeLetByStart != DateTime.MinValue)
       			return reading.dtDateTimeLetByStart.ToString();
			return "";
        }

        public static string GetLetByInitialPressureReadingCurrentUnits(ReadingModel reading)
        {
			// These comparisons rely on the declared order of LBTTESTTYPE values. Stages the
			// chosen test type does not include print as empty. Reordering the enum changes which
			// rows appear.
			if (reading.lbtTestType < LBTTESTTYPE.LETBYTEST)
				return "";
			// A missing initial pressure shows "----", but a missing final or diff pressure below
			// shows an empty string.
			if (double.IsInfinity(reading.dLetByInitialPressureReadingMBar))
				return "----";
			if (Math.Abs(reading.dLetByInitialPressureReadingMBar) < 30)
				return string.Format("{0:F2} {1}", reading.dLetByInitialPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
			else
				return string.Format("{0:F1} {1}", reading.dLetByInitialPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
        }

        public static string GetLetByFinalPressureReadingCurrentUnits(ReadingModel reading)
        {
			if (reading.lbtTestType < LBTTESTTYPE.LETBYTEST)
				return "";
			if (double.IsInfinity(reading.dLetByFinalPressureReadingMBar))
				return "";
			if (Math.Abs(reading.dLetByFinalPressureReadingMBar) < 30)
				return string.Format("{0:F2} {1}", reading.dLetByFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
			else
				return string.Format("{0:F1} {1}", reading.dLetByFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
        }

		public static string GetLetByDiffPressureReadingCurrentUnits(ReadingModel reading)
		{
			if (reading.lbtTestType < LBTTESTTYPE.LETBYTEST)
				return "";
			if (double.IsInfinity(reading.dLetByDiffPressureReadingMBar))
				return "";
			if (Math.Abs(reading.dLetByDiffPressureReadingMBar) < 30)
				return string.Format("{0:F2} {1}", reading.dLetByDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
			else
				return string.Format("{0:F1} {1}", reading.dLetByDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
        }

        public static string GetLetByElapsedTimeSecs(ReadingModel reading)
        {
			if (reading.lbtTestType < LBTTESTTYPE.LETBYTEST)
				return "";
			// int.MinValue marks an elapsed time that was not recorded.
			if (reading.iLetByElapsedTimeSecs == int.MinValue)
				return "";
			return string.Format("{0} s", reading.iLetByElapsedTimeSecs);
        }

        public static string GetDateTimeLetByEnd(ReadingModel reading)
        {
			if (reading.dtDateTimeLetByEnd != DateTime.MinValue)
				return reading.dtDateTimeLetByEnd.ToString();
			return "";
        }

        public static XSolidBrush GetPDFLetByDiffTextColor(ReadingModel reading)
        {
			if (reading.lbtTestType < LBTTESTTYPE.LETBYTEST)
				return XBrushes.Black;
			// Only an explicit FAILURE is red. Any other outcome, including one not yet set, is
			// green.
			if (reading.outComeLetBy == OUTCOME.FAILURE)
				return XBrushes.Red;
			else
				return XBrushes.Green;
        }

        public static string GetDateTimeStabilisationStart(ReadingModel reading)
        {
			if (reading.dtDateTimeStabilisationStart != DateTime.MinValue)
       			return reading.dtDateTimeStabilisationStart.ToString();
			return "";
        }

        public static string GetStabilisationInitialPressureReadingCurrentUnits(ReadingModel reading)
        {
			// Stabilisation rows require at least STABILISATIONPERIOD, a later stage in the enum
			// order than the let-by rows.
			if (reading.lbtTestType < LBTTESTTYPE.STABILISATIONPERIOD)
				return "";
			if (double.IsInfinity(reading.dStabilisationInitialPressureReadingMBar))
				return "----";
			if (Math.Abs(reading.dStabilisationInitialPressureReadingMBar) < 30)
				return string.Format("{0:F2} {1}", reading.dStabilisationInitialPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
			else
				return string.Format("{0:F1} {1}", reading.dStabilisationInitialPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
        }

        public static string GetStabilisationFinalPressureReadingCurrentUnits(ReadingModel reading)
        {
			if (reading.lbtTestType < LBTTESTTYPE.STABILISATIONPERIOD)
				return "";
			if (double.IsInfinity(reading.dStabilisationFinalPressureReadingMBar))
				return "";
			if (Math.Abs(reading.dStabilisationFinalPressureReadingMBar) < 30)
				return string.Format("{0:F2} {1}", reading.dStabilisationFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
			else
				return string.Format("{0:F1} {1}", reading.dStabilisationFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
        }

		public static string GetStabilisationDiffPressureReadingCurrentUnits(ReadingModel reading)
		{
			if (reading.lbtTestType < LBTTESTTYPE.STABILISATIONPERIOD)
				return "";
			if (double.IsInfinity(reading.dStabilisationDiffPressureReadingMBar))
				return "";
			if (Math.Abs(reading.dStabilisationDiffPressureReadingMBar) < 30)
				return string.Format("{0:F2} {1}", reading.dStabilisationDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
			else
				return string.Format("{0:F1} {1}", reading.dStabilisationDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
        }

        public static string GetStabilisationElapsedTimeSecs(ReadingModel reading)
        {
			if (reading.lbtTestType < LBTTESTTYPE.STABILISATIONPERIOD)
				return "";
			if (reading.iStabilisationElapsedTimeSecs == int.MinValue)
				return "";
			return string.Format("{0} s", reading.iStabilisationElapsedTimeSecs);
        }

        public static string GetDateTimeStabilisationEnd(ReadingModel reading)
        {
			if (reading.dtDateTimeStabilisationEnd != DateTime.MinValue)
				return reading.dtDateTimeStabilisationEnd.ToString();
			return "";
        }

		public static XSolidBrush GetPDFStabilisationDiffTextColor(ReadingModel reading)
		{
			// Stabilisation difference is never colour-graded.
			return XBrushes.Black;
		}

  		public static string GetDateTimeTightnessStart(ReadingModel reading)
		{
			if (reading.dtDateTimeTightnessStart != DateTime.MinValue)
       			return reading.dtDateTimeTightnessStart.ToString();
			return "";
		}

  		public static string GetTightnessInitialPressureReadingCurrentUnits(ReadingModel reading)
		{
			// Tightness rows require at least TIGHTNESSTEST in the enum order.
			if (reading.lbtTestType < LBTTESTTYPE.TIGHTNESSTEST)
				return "";
			if (double.IsInfinity(reading.dTightnessInitialPressureReadingMBar))
				return "----";
			if (Math.Abs(reading.dTightnessInitialPressureReadingMBar) < 30)
				return string.Format("{0:F2} {1}", reading.dTightnessInitialPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
			else
				return string.Format("{0:F1} {1}", reading.dTightnessInitialPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
		}

  		public static string GetTightnessFinalPressureReadingCurrentUnits(ReadingModel reading)
		{
			if (reading.lbtTestType < LBTTESTTYPE.TIGHTNESSTEST)
				return "";
			if (double.IsInfinity(reading.dTightnessFinalPressureReadingMBar))
				return "";
			if (Math.Abs(reading.dTightnessFinalPressureReadingMBar) < 30)
				return string.Format("{0:F2} {1}", reading.dTightnessFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
			else
				return string.Format("{0:F1} {1}", reading.dTightnessFinalPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
		}

  		public static string GetTightnessDiffPressureReadingCurrentUnits(ReadingModel reading)
		{
			if (reading.lbtTestType < LBTTESTTYPE.TIGHTNESSTEST)
				return "";
			if (double.IsInfinity(reading.dTightnessDiffPressureReadingMBar))
				return "";
			if (Math.Abs(reading.dTightnessDiffPressureReadingMBar) < 30)
				return string.Format("{0:F2} {1}", reading.dTightnessDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
			else
				return string.Format("{0:F1} {1}", reading.dTightnessDiffPressureReadingMBar, PRESSUREUNITS.MBAR.Description());
		}

  		public static string GetTightnessElapsedTimeSecs(ReadingModel reading)
		{
			if (reading.lbtTestType < LBTTESTTYPE.TIGHTNESSTEST)
				return "";
			if (reading.iTightnessElapsedTimeSecs == int.MinValue)
				return "";
			return string.Format("{0} s", reading.iTightnessElapsedTimeSecs);
		}

  		public static string GetDateTimeTightnessEnd(ReadingModel reading)
		{
			if (reading.dtDateTimeTightnessEnd != DateTime.MinValue)
				return reading.dtDateTimeTightnessEnd.ToString();
			return "";
		}

		public static XSolidBrush GetPDFTightnessDiffTextColor(ReadingModel reading)
		{
			if (reading.lbtTestType < LBTTESTTYPE.TIGHTNESSTEST)
				return XBrushes.Black;
			if (reading.outComeTightness == OUTCOME.FAILURE)
				return XBrushes.Red;
			else
				return XBrushes.Green;
		}

  		public static string GetSP1000BLESerialNumberValue(ReadingModel reading)
		{
			// Serial labels are prefixed with the model name of the probe the value came from. A
			// null serial leaves just the prefix.
			return "SP1000: " + reading.sSP1000SerialNumber;
		}

  		public static string GetSP700BLESerialNumberValue(ReadingModel reading)
		{
			return "SP700: " + reading.sSP700SerialNumber;
		}

  		public static string GetSP597BLESerialNumberValue(ReadingModel reading)
		{
			return "SP597: " + reading.sSP597SerialNumber;
		}

		public static string GetCO2ReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dCO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dCO2ReadingPPM);  
		}

		public static XSolidBrush GetPDFCO2ReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dCO2ReadingPPM))
				return XBrushes.Black;
			// CO2 is colour-graded only for the UK: red at or above the critical level, orange
			// from the warning level up to just below it. The explicit "< critical" test keeps
			// orange and red exclusive, even if warning is set above critical.
			if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && (reading.dCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && reading.dCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

  		public static string GetMinCO2ReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalMinAmbientCO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dTotalMinAmbientCO2ReadingPPM);  
		}

		public static XSolidBrush GetPDFTotalMinAmbientCO2ReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalMinAmbientCO2ReadingPPM))
				return XBrushes.Black;
			if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dTotalMinAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && (reading.dTotalMinAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && reading.dTotalMinAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

  		public static string GetMaxCO2ReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalMaxAmbientCO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dTotalMaxAmbientCO2ReadingPPM);  
		}

		public static XSolidBrush GetPDFTotalMaxAmbientCO2ReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalMaxAmbientCO2ReadingPPM))
				return XBrushes.Black;
			if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dTotalMaxAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && (reading.dTotalMaxAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && reading.dTotalMaxAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

  		public static string GetAverageCO2ReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalAverageAmbientCO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dTotalAverageAmbientCO2ReadingPPM);  
		}

		public static XSolidBrush GetPDFTotalAverageAmbientCO2ReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalAverageAmbientCO2ReadingPPM))
				return XBrushes.Black;
			if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dTotalAverageAmbientCO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && (reading.dTotalAverageAmbientCO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && reading.dTotalAverageAmbientCO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

        public static string GetAmbientCO2TestTotalTimeMinSecs(ReadingModel reading)
        {
			if (reading.iAmbientCO2TestTotalTimeSecs == int.MinValue)
				return "----";
			// Same minutes-and-seconds split as the CO test time. For example, 60 shows "1 Min 0
			// Secs".
			int iTotalMins = reading.iAmbientCO2TestTotalTimeSecs / 60;
			string sMinsPart = "Mins";
			if (iTotalMins == 1)
				sMinsPart = "Min";
			int iSecs = reading.iAmbientCO2TestTotalTimeSecs % 60;
			string sSecsPart = "Secs";
			if (iSecs == 1)
				sSecsPart = "Sec";
			if (iTotalMins > 0)
				return string.Format("{0} {1} {2} {3}", iTotalMins, sMinsPart, iSecs, sSecsPart);
			return string.Format("{0} {1}", iSecs, sSecsPart);
        }

        public static string GetLoggerMinCO2ReadingPPM(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dLoggerMinCO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dLoggerMinCO2ReadingPPM);  
        }

        public static string GetLoggerMaxCO2ReadingPPM(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dLoggerMaxCO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dLoggerMaxCO2ReadingPPM);  
        }

        public static string GetLoggerAverageCO2ReadingPPM(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dLoggerAverageCO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dLoggerAverageCO2ReadingPPM);  
        }

  		public static string GetSubReadingCO2NoUnits(SubReadingModel subReading)
		{
			if (double.IsInfinity(subReading.dCO2ReadingPPM))
				return "----";
			return string.Format("{0:F0}", subReading.dCO2ReadingPPM);
		}	 
 
		public static string GetLoggerMinTemperatureReadingCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dLoggerMinTemperatureReadingDegsC))
				if (!bFormatTempForPrinter)
					sWorkingReading = sNoTempProbe;
				else
					sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dLoggerMinTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

		public static string GetLoggerMaxTemperatureReadingCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dLoggerMaxTemperatureReadingDegsC))
				if (!bFormatTempForPrinter)
					sWorkingReading = sNoTempProbe;
				else
					sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dLoggerMaxTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

		public static string GetLoggerAverageTemperatureReadingCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dLoggerAverageTemperatureReadingDegsC))
				if (!bFormatTempForPrinter)
					sWorkingReading = sNoTempProbe;
				else
					sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dLoggerAverageTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

		public static string GetHumidityReadingCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dHumidityReadingPercentRH))
				sWorkingReading = "----";
			else
			{
				string sHumidityUnits = App.SettingsData.sHumidityUnits;
    			// The percentage is shown as stored. Only the unit label comes from settings.
    			sWorkingReading = string.Format("{0:F1}", reading.dHumidityReadingPercentRH);
				sWorkingReading = sWorkingReading + " " + sHumidityUnits;
			}
			return sWorkingReading;
		}

        public static string GetWetBulbTemperatureReadingCurrentUnits(ReadingModel reading)
        {
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dWetBulbTemperatureReadingDegsC))
				if (!bFormatTempForPrinter)
					sWorkingReading = sNoTempProbe;
				else
					sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
			    sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dWetBulbTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
        }

		public static string GetDewPointTemperatureReadingCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dDewBulbTemperatureReadingDegsC))
				if (!bFormatTempForPrinter)
					sWorkingReading = sNoTempProbe;
				else
					sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dDewBulbTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

        public static string GetLoggerMinHumidityReadingCurrentUnits(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dLoggerMinHumidityReadingPercentRH))
				return "----";
			return string.Format("{0:F1} {1}", reading.dLoggerMinHumidityReadingPercentRH, App.SettingsData.sHumidityUnits);
        }

        public static string GetLoggerMaxHumidityReadingCurrentUnits(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dLoggerMaxHumidityReadingPercentRH))
				return "----";
			return string.Format("{0:F1} {1}", reading.dLoggerMaxHumidityReadingPercentRH, App.SettingsData.sHumidityUnits);
        }

        public static string GetLoggerAverageHumidityReadingCurrentUnits(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dLoggerAverageHumidityReadingPercentRH))
				return "----";
			return string.Format("{0:F1} {1}", reading.dLoggerAverageHumidityReadingPercentRH, App.SettingsData.sHumidityUnits);
        }

  		public static string GetSubReadingHumidityNoUnits(SubReadingModel subReading)
		{
			if (double.IsInfinity(subReading.dHumidityReadingPercentRH))
				return "----";
			return string.Format("{0:F1}", subReading.dHumidityReadingPercentRH);
		}	 

		public static string GetHighPressureReadingCurrentUnits(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dHighPressureReadingPSI))
				return "----";
			if (reading.readingType == READINGTYPE.LIVEPRESSURE)
			{
				string sReading = "";
				double dCalcReading = reading.dHighPressureReadingPSI * App.SettingsData.fHighPressureUnitsMultiplierFromPSI;
				// Here PSI uses 3 decimals. The suction and liquid line formatters use 1 decimal
				// for PSI and different MPa rules, so the same pressure can print differently.
				if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.PSI)
    				sReading = string.Format("{0:F3}", dCalcReading);
				else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.BAR)
				{
					if (Math.Abs(dCalcReading) < 30)
    					sReading = string.Format("{0:F2}", dCalcReading);
					else
    					sReading = string.Format("{0:F1}", dCalcReading);
				}
				else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MPA)
				{
					if (Math.Abs(dCalcReading) < 30)
    					sReading = string.Format("{0:F2}", dCalcReading);
					else
    					sReading = string.Format("{0:F1}", dCalcReading);
				}
				else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.KPA)
				{
					if (Math.Abs(dCalcReading) < 3)
    					sReading = string.Format("{0:F3}", dCalcReading);
					else
    					sReading = string.Format("{0:F2}", dCalcReading);
				}
				else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.INHG)
				{
					if (Math.Abs(dCalcReading) < 1)
    					sReading = string.Format("{0:F3}", dCalcReading);
					else
    					sReading = string.Format("{0:F2}", dCalcReading);
				}
				else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MMHG)
				{
					if (Math.Abs(dCalcReading) < 30)
    					sReading = string.Format("{0:F2}", dCalcReading);
					else
    					sReading = string.Format("{0:F1}", dCalcReading);
				}
				return sReading + " " + App.SettingsData.sHighPressureUnits;
			}
			return "----";
		}

  		public static string GetISOReadingCurrentUnits(ReadingModel reading)
		{
			// Stored in mm/s and scaled by the vibration unit multiplier.
			if (double.IsInfinity(reading.dISOMMS))
				return "----";
			string sReading = "";
			// mm/s shows 1 decimal. Any other vibration unit shows 3, since its values are
			// smaller.
			if (App.SettingsData.iVibrationVelocityUnits == VIBRATION_VELOCITYUNITS.MMS)
				sReading = string.Format("{0:F1}", reading.dISOMMS * App.SettingsData.fVibrationVelocityUnitsMultiplierFromMMS);
			else
				sReading = string.Format("{0:F3}", reading.dISOMMS * App.SettingsData.fVibrationVelocityUnitsMultiplierFromMMS);
			sReading = sReading + " " + App.SettingsData.sVibrationVelocityUnits;
			return sReading;
		}

		public static XSolidBrush GetPDFISOTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dISOMMS))
				return XBrushes.Black;
			if (App.SettingsData.bSP9080ISOAlarmsOn == true)
			{
				// The ISO colour bands are checked against the raw mm/s value, not the converted
				// display unit. Green is below the warning level, orange from warning up to just
				// below critical, and red at or above critical.
				if (reading.dISOMMS < App.SettingsData.fSP9080ISOWarningMMS)
					return XBrushes.Green;
				else if (reading.dISOMMS >= App.SettingsData.fSP9080ISOWarningMMS && reading.dISOMMS < App.SettingsData.fSP9080ISOCriticalMMS)
					return XBrushes.Orange;
				else
					return XBrushes.Red;
			}
			else
				return XBrushes.Black;
		}

  		public static string GetTotalGReadingCurrentUnits(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dTotalG))
				return "----";
			// Total acceleration is shown in g with 3 decimals, with no unit conversion.
			return string.Format("{0:F3} g", reading.dTotalG);
		}

  		public static string GetBDUReadingCurrentUnits(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dBDU))
				return "----";
			return string.Format("{0:F0} BDU", reading.dBDU);
		}

		public static XSolidBrush GetPDFBDUTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dBDU))
				return XBrushes.Black;
			if (App.SettingsData.bSP9080BDUAlarmsOn == true)
			{
				// Same three bands as ISO, using the BDU warning and critical settings. They are
				// compared only when the alarms are turned on.
				if (reading.dBDU < App.SettingsData.fSP9080BDUWarning)
					return XBrushes.Green;
				else if (reading.dBDU >= App.SettingsData.fSP9080BDUWarning && reading.dBDU < App.SettingsData.fSP9080BDUCritical)
					return XBrushes.Orange;
				else
					return XBrushes.Red;
			}
			else
				return XBrushes.Black;
		}

        public static string GetGasRateInitialReading(ReadingModel reading)
        {
			// If either gas meter value is missing, both fields fall back to the raw integer
			// readings after a leading dot. For example, 123 shows ".123".
			if (double.IsInfinity(reading.dInitialGasRateReading) || double.IsInfinity(reading.dFinalGasRateReading))
				return string.Format(".{0}", reading.iInitialReading);
			// "####0.###" drops trailing zeros and keeps at least one integer digit. For example,
			// 12.5 shows "12.5", and 0.1234 shows "0.123".
			return string.Format("{0:####0.###}", reading.dInitialGasRateReading);
		}

        public static string GetGasRateFinalReading(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dInitialGasRateReading) || double.IsInfinity(reading.dFinalGasRateReading))
				return string.Format(".{0}", reading.iFinalReading);
			return string.Format("{0:####0.###}", reading.dFinalGasRateReading);
		}

        public static string GetGasRateElapsedTimeSecs(ReadingModel reading)
        {
			// The gas rate has no int.MinValue guard, so every value is formatted. For example, 0
			// shows "0 Secs".
			int iTotalMins = reading.iElapsedTimeSecs / 60;
			string sMinsPart = "Mins";
			if (iTotalMins == 1)
				sMinsPart = "Min";
			int iSecs = reading.iElapsedTimeSecs % 60;
			string sSecsPart = "Secs";
			if (iSecs == 1)
				sSecsPart = "Sec";
			if (iTotalMins > 0)
				return string.Format("{0} {1} {2} {3}", iTotalMins, sMinsPart, iSecs, sSecsPart);
			return string.Format("{0} {1}", iSecs, sSecsPart);
        }

        public static string GetGasRateReadingM3H(ReadingModel reading)
        {
			// The gas rate is not checked for infinity, so a missing value prints as the culture's
			// infinity symbol.
			return string.Format("{0:F2} m3/h", reading.dGasRateReadingM3H);       
        }

        public static string GetGasRateReadingFT3H(ReadingModel reading)
        {
			return string.Format("{0:F2} ft3/h", reading.dGasRateReadingFT3H);       
        }

        public static string GetGasRateKWGross(ReadingModel reading)
        {
			return string.Format("{0:F2} kW", reading.dKWGross);       
        }

        public static string GetGasRateKWNet(ReadingModel reading)
        {
			return string.Format("{0:F2} kW", reading.dKWNet);       
        }

        public static string GetRefrigerantType(ReadingModel reading)
        {
			return reading.sRefrigerantType;       
        }

  		public static string GetSuperheatValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSuperheatTemperatureDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			// Superheat is a temperature span, so it uses the difference conversion (no
    			// offset) while keeping the absolute unit label.
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(reading.dSuperheatTemperatureDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetSuperheatTargetValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSuperheatTargetTemperatureDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(reading.dSuperheatTargetTemperatureDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetSuctionLinePressureBLESerialNumberValue(ReadingModel reading)
		{
			return "SP670: " + reading.sSuctionLinePressureSerialNumber;
		}

		public static string GetSuctionLinePressureValueCurrentUnits(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dSuctionLinePressurePSI))
				return "----";
			string sReading = "";
			double dCalcReading = reading.dSuctionLinePressurePSI * App.SettingsData.fHighPressureUnitsMultiplierFromPSI;
			if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.PSI)
				sReading = string.Format("{0:F1}", dCalcReading);
			else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.BAR)
			{
				if (Math.Abs(dCalcReading) < 30)
					sReading = string.Format("{0:F2}", dCalcReading);
				else
					sReading = string.Format("{0:F1}", dCalcReading);
            }
			else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MPA)
			{
				// MPa uses a 3 threshold with 3 or 2 decimals, unlike the 30 threshold with 2 or
				// 1 decimals used in GetHighPressureReadingCurrentUnits.
				if (Math.Abs(dCalcReading) < 3)
					sReading = string.Format("{0:F3}", dCalcReading);
				else
					sReading = string.Format("{0:F2}", dCalcReading);
            }
			else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.KPA)
			{
				if (Math.Abs(dCalcReading) < 3)
					sReading = string.Format("{0:F3}", dCalcReading);
				else
					sReading = string.Format("{0:F2}", dCalcReading);
            }
			else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.INHG)
			{
				if (Math.Abs(dCalcReading) < 1)
					sReading = string.Format("{0:F3}", dCalcReading);
				else
					sReading = string.Format("{0:F2}", dCalcReading);
            }
			else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MMHG)
			{
				if (Math.Abs(dCalcReading) < 30)
					sReading = string.Format("{0:F2}", dCalcReading);
				else
					sReading = string.Format("{0:F1}", dCalcReading);
            }
			return sReading + " " + App.SettingsData.sHighPressureUnits;
		}

  		public static string GetSuctionLineTemperatureBLESerialNumberValue(ReadingModel reading)
		{
			return "SP323: " + reading.sSuctionLineTemperatureSerialNumber;
		}

  		public static string GetSuctionLineTemperatureValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSuctionLineTemperatureDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dSuctionLineTemperatureDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetVaporSaturationValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dVaporSatuationTemperatureDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			// Saturation temperatures are absolute values, so they use the ordinary
    			// conversion, with an offset.
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dVaporSatuationTemperatureDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetSubcoolingValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSubcoolingTemperatureDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				// Subcooling is a span, so it uses the difference conversion, like superheat.
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(reading.dSubcoolingTemperatureDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetSubcoolingTargetValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSubcoolingTargetTemperatureDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
    			sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(reading.dSubcoolingTargetTemperatureDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetLiquidLinePressureBLESerialNumberValue(ReadingModel reading)
		{
			return "SP670: " + reading.sLiquidLinePressureSerialNumber;
		}

		public static string GetLiquidLinePressureValueCurrentUnits(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dLiquidLinePressurePSI))
				return "----";
			string sReading = "";
			double dCalcReading = reading.dLiquidLinePressurePSI * App.SettingsData.fHighPressureUnitsMultiplierFromPSI;
			if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.PSI)
				sReading = string.Format("{0:F1}", dCalcReading);
			else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.BAR)
			{
				if (Math.Abs(dCalcReading) < 30)
					sReading = string.Format("{0:F2}", dCalcReading);
				else
					sReading = string.Format("{0:F1}", dCalcReading);
            }
			else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MPA)
			{
				if (Math.Abs(dCalcReading) < 3)
					sReading = string.Format("{0:F3}", dCalcReading);
				else
					sReading = string.Format("{0:F2}", dCalcReading);
            }
			else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.KPA)
			{
				if (Math.Abs(dCalcReading) < 3)
					sReading = string.Format("{0:F3}", dCalcReading);
				else
					sReading = string.Format("{0:F2}", dCalcReading);
            }
			else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.INHG)
			{
				if (Math.Abs(dCalcReading) < 1)
					sReading = string.Format("{0:F3}", dCalcReading);
				else
					sReading = string.Format("{0:F2}", dCalcReading);
            }
			else if (App.SettingsData.iHighPressureUnits == HIGHPRESSUREUNITS.MMHG)
			{
				if (Math.Abs(dCalcReading) < 30)
					sReading = string.Format("{0:F2}", dCalcReading);
				else
					sReading = string.Format("{0:F1}", dCalcReading);
            }
			return sReading + " " + App.SettingsData.sHighPressureUnits;
		}

  		public static string GetLiquidLineTemperatureBLESerialNumberValue(ReadingModel reading)
		{
			return "SP323: " + reading.sLiquidLineTemperatureSerialNumber;
		}

  		public static string GetLiquidLineTemperatureValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dLiquidLineTemperatureDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dLiquidLineTemperatureDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetLiquidSaturationValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dLiquidSatuationTemperatureDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dLiquidSatuationTemperatureDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetReturnAirEnthalpyValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dReturnAirEnthalpyReadingBTULb))
				sWorkingReading = "----";
			else
			{
				// Stored in BTU/lb and converted to the chosen enthalpy unit, always with 1
				// decimal.
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertBTUlbToCurrentUnits(reading.dReturnAirEnthalpyReadingBTULb));
				sWorkingReading = sWorkingReading + " " + App.SettingsData.sEnthalpyUnits;
			}
			return sWorkingReading;
		}

        public static string GetReturnAirBLESerialNumberValue(ReadingModel reading)
        {
			return "SP597: " + reading.sReturnAirSerialNumber;
        }

        public static string GetReturnAirRelativeHumidityValueCurrentUnits(ReadingModel reading)
        {
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dReturnAirRelativeHumidityReadingPercentRH))
				sWorkingReading = "----";
			else
			{
				sWorkingReading = string.Format("{0:F1}", reading.dReturnAirRelativeHumidityReadingPercentRH);
				sWorkingReading = sWorkingReading + " " + App.SettingsData.sHumidityUnits;
			}
			return sWorkingReading;
        }

        public static string GetReturnAirDryBulbTemperatureValueCurrentUnits(ReadingModel reading)
        {
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dReturnAirDryBulbTemperatureReadingDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dReturnAirDryBulbTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetReturnAirWetBulbTemperatureValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dReturnAirWetBulbTemperatureReadingDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dReturnAirWetBulbTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetReturnAirDewPointTemperatureValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dReturnAirDewBulbTemperatureReadingDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dReturnAirDewBulbTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetReturnAirDeltaTemperatureValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dReturnAirDeltaTemperatureReadingDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				// The delta temperature is a span, so it goes through the difference conversion
				// (no offset), like superheat and subcooling.
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(reading.dReturnAirDeltaTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetSupplyAirEnthalpyValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSupplyAirEnthalpyReadingBTULb))
				sWorkingReading = "----";
			else
			{
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertBTUlbToCurrentUnits(reading.dSupplyAirEnthalpyReadingBTULb));
				sWorkingReading = sWorkingReading + " " + App.SettingsData.sEnthalpyUnits;
			}
			return sWorkingReading;
		}

        public static string GetSupplyAirBLESerialNumberValue(ReadingModel reading)
        {
			return "SP597: " + reading.sSupplyAirSerialNumber;
        }

        public static string GetSupplyAirRelativeHumidityValueCurrentUnits(ReadingModel reading)
        {
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSupplyAirRelativeHumidityReadingPercentRH))
				sWorkingReading = "----";
			else
			{
				sWorkingReading = string.Format("{0:F1}", reading.dSupplyAirRelativeHumidityReadingPercentRH);
				sWorkingReading = sWorkingReading + " " + App.SettingsData.sHumidityUnits;
			}
			return sWorkingReading;
        }

  		public static string GetSupplyAirDryBulbTemperatureValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSupplyAirDryBulbTemperatureReadingDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dSupplyAirDryBulbTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetSupplyAirWetBulbTemperatureValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSupplyAirWetBulbTemperatureReadingDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dSupplyAirWetBulbTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetSupplyAirDewPointTemperatureValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSupplyAirDewBulbTemperatureReadingDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCToCurrentUnits(reading.dSupplyAirDewBulbTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetSupplyAirDeltaTemperatureValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dSupplyAirDeltaTemperatureReadingDegsC))
				sWorkingReading = "----";
			else
			{
				string sTempUnits = App.SettingsData.sTemperatureUnits;
				if (bFormatTempForPrinter)
					sTempUnits = sTempUnits.Replace("°", "Deg");
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertDegCDifferenceToCurrentUnits(reading.dSupplyAirDeltaTemperatureReadingDegsC));
				sWorkingReading = sWorkingReading + " " + sTempUnits;
			}
			return sWorkingReading;
		}

  		public static string GetEnergyValueCurrentUnits(ReadingModel reading)
		{
			string sWorkingReading = "";

			if (double.IsInfinity(reading.dEnergyValueBTUh))
				sWorkingReading = "----";
			else
			{
				// Stored in BTU/h and converted to the chosen cool and heat energy unit.
				sWorkingReading = string.Format("{0:F1}", App.SettingsData.ConvertBTUhToCurrentUnits(reading.dEnergyValueBTUh));
				sWorkingReading = sWorkingReading + " " + App.SettingsData.sCoolAndHeatEnergyUnits;
			}
			return sWorkingReading;
		}
        
        public static string sClampMeterRec = "Record";
        public static string sClampMeterRecMax = "Max";
        public static string sClampMeterRecMin = "Min";
        public static string sClampMeterRecAvg = "Avg";
        public static string sClampMeterRel = "Relative";
        public static string sClampMeterHold = "HOLD";
        public static string sClampMeterRotary = "Rotary";
        
		// MultiRoom Reports

		public static string sInitialReadingTitle = "Initial Reading";
		public static string sFinalReadingTitle = "Final Reading";
        public static string sGasRateTitle = "Gas Rate";
        /// <summary>
        /// Screen placeholder for a missing temperature. In printer mode the formatters use "----"
        /// instead.
        /// </summary>
        public static string sNoTempProbe = "No Temp Probe";
		/// <summary>
		/// This is process-wide static state. Every temperature formatter reads it at call time, so
		/// it must be set before a printer pass and cleared after it, or screen text will pick up
		/// the "Deg" units and the "----" placeholders.
		/// </summary>
		public static bool bFormatTempForPrinter = false;
		public static string sTargetTitle = "Target";
		public static string sSuperheatTitle = "Superheat";
		public static string sSuctionLineTitle = "Suction Line";
		public static string sLowSidePressureTitle = "Low Side Pressure";
		public static string sLowSideTemperatureTitle = "Low Side Temperature";
		public static string sVaporSaturationTitle = "Vapor Saturation";
		public static string sSubcoolingTitle = "Subcooling";
		public static string sLiquidLineTitle = "Liquid Line";
		public static string sHighSidePressureTitle = "High Side Pressure";
		public static string sHighSideTemperatureTitle = "High Side Temperature";
		public static string sLiquidSaturationTitle = "Liquid Saturation";
		public static string sEnthalpyTitle = "Enthalpy";
		public static string sAmbientAirTitle = "Ambient Air";
		public static string sMultiRoomTitle = "Multi Room";

		public static string GetRoom1SP1000BLESerialNumberValue(ReadingModel reading)
		{
			return "SP1000: " + reading.sRoom1SP1000SerialNumber;
		}

		public static string GetRoom1SP1000CO2ReadingPPM(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dRoom1SP1000CO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dRoom1SP1000CO2ReadingPPM);
		}

		public static XSolidBrush GetPDFRoom1SP1000CO2ReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dRoom1SP1000CO2ReadingPPM))
				return XBrushes.Black;
			// Room CO2 colouring uses the same UK-only warning and critical bands as the single
			// CO2 reading.
			if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dRoom1SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && (reading.dRoom1SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && reading.dRoom1SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

        public static string GetRoom1SP700BLESerialNumberValue(ReadingModel reading)
        {
			return "SP700: " + reading.sRoom1SP700SerialNumber;  
        }

        public static string GetRoom1SP700COReadingPPM(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dRoom1SP700COReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dRoom1SP700COReadingPPM);  
        }

		public static XSolidBrush GetPDFRoom1SP700COReadingTextColor(ReadingModel reading)
		{
			// Room CO colouring follows the same rules as GetPDFCOReadingTextColor: it skips the
			// two models, reds at the alert level, and applies the fixed 350 PPM orange band in
			// the UK only.
			if (double.IsInfinity(reading.dRoom1SP700COReadingPPM) || reading.dc711Model == DC711MODEL.HCO || reading.dc711Model == DC711MODEL.NO_HCO)
				return XBrushes.Black;
			if (reading.dRoom1SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dRoom1SP700COReadingPPM >= 350)
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

        public static string GetRoom2SP1000BLESerialNumberValue(ReadingModel reading)
        {
			return "SP1000: " + reading.sRoom2SP1000SerialNumber;
        }

        public static string GetRoom2SP1000CO2ReadingPPM(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dRoom2SP1000CO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dRoom2SP1000CO2ReadingPPM);
        }

		public static XSolidBrush GetPDFRoom2SP1000CO2ReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dRoom2SP1000CO2ReadingPPM))
				return XBrushes.Black;
			if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dRoom2SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && (reading.dRoom2SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && reading.dRoom2SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

        public static string GetRoom2SP700BLESerialNumberValue(ReadingModel reading)
        {
			return "SP700: " + reading.sRoom2SP700SerialNumber;
        }

        public static string GetRoom2SP700COReadingPPM(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dRoom2SP700COReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dRoom2SP700COReadingPPM);  
        }

		public static XSolidBrush GetPDFRoom2SP700COReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dRoom2SP700COReadingPPM) || reading.dc711Model == DC711MODEL.HCO || reading.dc711Model == DC711MODEL.NO_HCO)
				return XBrushes.Black;
			if (reading.dRoom2SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dRoom2SP700COReadingPPM >= 350)
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

        public static string GetRoom3SP1000BLESerialNumberValue(ReadingModel reading)
        {
			return "SP1000: " + reading.sRoom3SP1000SerialNumber;  
        }

        public static string GetRoom3SP1000CO2ReadingPPM(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dRoom3SP1000CO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dRoom3SP1000CO2ReadingPPM);
        }

		public static XSolidBrush GetPDFRoom3SP1000CO2ReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dRoom3SP1000CO2ReadingPPM))
				return XBrushes.Black;
			if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dRoom3SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && (reading.dRoom3SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && reading.dRoom3SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

        public static string GetRoom3SP700BLESerialNumberValue(ReadingModel reading)
        {
			return "SP700: " + reading.sRoom3SP700SerialNumber;
        }

        public static string GetRoom3SP700COReadingPPM(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dRoom3SP700COReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dRoom3SP700COReadingPPM);
        }

		public static XSolidBrush GetPDFRoom3SP700COReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dRoom3SP700COReadingPPM) || reading.dc711Model == DC711MODEL.HCO || reading.dc711Model == DC711MODEL.NO_HCO)
				return XBrushes.Black;
			if (reading.dRoom3SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dRoom3SP700COReadingPPM >= 350)
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

        public static string GetRoom4SP1000BLESerialNumberValue(ReadingModel reading)
        {
			return "SP1000: " + reading.sRoom4SP1000SerialNumber;  
        }

        public static string GetRoom4SP1000CO2ReadingPPM(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dRoom4SP1000CO2ReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dRoom4SP1000CO2ReadingPPM);
        }

		public static XSolidBrush GetPDFRoom4SP1000CO2ReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dRoom4SP1000CO2ReadingPPM))
				return XBrushes.Black;
			if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dRoom4SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && (reading.dRoom4SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && reading.dRoom4SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM))
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}

        public static string GetRoom4SP700BLESerialNumberValue(ReadingModel reading)
        {
			return "SP700: " + reading.sRoom4SP700SerialNumber;
        }

        public static string GetRoom4SP700COReadingPPM(ReadingModel reading)
        {
			if (double.IsInfinity(reading.dRoom4SP700COReadingPPM))
				return "----";
			return string.Format("{0:F0} PPM", reading.dRoom4SP700COReadingPPM);  
        }

		public static XSolidBrush GetPDFRoom4SP700COReadingTextColor(ReadingModel reading)
		{
			if (double.IsInfinity(reading.dRoom4SP700COReadingPPM) || reading.dc711Model == DC711MODEL.HCO || reading.dc711Model == DC711MODEL.NO_HCO)
				return XBrushes.Black;
			if (reading.dRoom4SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
				return XBrushes.Red;
			else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM && reading.dRoom4SP700COReadingPPM >= 350)
				return XBrushes.Orange;
			else
				return XBrushes.Black;
		}
        
        #endregion Report PDF
    }
}
