/*
 * Builds one report of a three-stage pressure test (let-by, stabilisation, tightness) in three
 * forms: an HTML page, 32-column plain text for a BLE printer, and comma-separated lines appended
 * to a caller's StringBuilder. The three methods take no report data as parameters. They read
 * shared view-model fields (titles, formatted pressures, timestamps, GPS text, _overallOutCome,
 * currentReading), so those fields must be filled before any of them is called. Each method picks
 * a headline from the overall outcome. It then writes a header, an optional demo marker, the three
 * test sections in a fixed order, and the location lines. The printer method sets
 * bFormatTempForPrinter while it builds its text and clears it afterwards.
 */
using System.Text;
using DorviRen.Helpers;
using DorviRen.Resources.Enums;
using Xamarin.Essentials;

namespace DorviRen.ViewModels
{
  public partial class ViewReportViewModel : BaseViewModel
  {
    /// <summary>
    /// Returns the whole report as one HTML string. Each data row is a div with the title on the
    /// left and the value in a span floated right. Centred divs carry the headings, and hr rules
    /// split the sections.
    /// </summary>
    public string GetManometerMiniLBTReadingReportInHtml()
    {
      // Holds the bold headline. Only FAILURE and INCOMPLETE add a bracketed status; any other
      // outcome gets the plain title.
      var reportText = string.Empty;
      var demoModeText = "***DEMO***";

			// For example, with sReportTitle "Report" and sFailedTitle "Failed", a failed reading
			// gives "- <reading type> Report (Failed) -".
			if ( _overallOutCome == OUTCOME.FAILURE )
			{
				reportText = $"- { readingType.Description() } { sReportTitle } ({ sFailedTitle }) -";
			}
			else if ( _overallOutCome == OUTCOME.INCOMPLETE )
			{
				reportText = $"- { readingType.Description() } { sReportTitle } ({ sIncompleteTitle }) -";
			}
			else
			{
				reportText = $"- { readingType.Description() } { sReportTitle } -";
			}

			// The device type is the page heading, centred above the first rule.
			var report = $"<div style=\"width: 100%\">\n<h1><center>{ sDeviceType }</center></h1>\n<hr>\n";

			// The job row is skipped only when sJobID equals the empty string. A null sJobID
			// passes this test and is interpolated as an empty value.
			if ( sJobID != "" )
			{
				report += $"<div>{ sJobIDTitle }:<span style=\"float:right\">{ sJobID }</span></div>\n";
			}

			report += $"<div>{ sReferenceIDTitle }:<span style=\"float:right\">{ sReferenceID }</span></div>\n" +
			$"<div>{ sSerialNumberTitle }:<span style=\"float:right\">{ sSerialNumber }</span></div>\n" +
			$"<div>{ sDateTimeTakenTitle }:<span style=\"float:right\">{ sDateTimeReadingTaken }</span></div>\n" +
			$"<hr>\n<p>\n<div><center><b>{ reportText }</b></center></div>\n";

			// Reads currentReading, so a reading must be loaded. The demo marker goes inside the
			// same paragraph as the headline.
			if ( currentReading.bDemoModeEnabled )
			{
				report += $"<div><center><b>{ demoModeText }</b></center></div>\n";
			}

			// Each of the three sections has the same six rows: start time, P1, P2, difference,
			// elapsed time, end time. Only the difference value gets an inline colour, taken from
			// the matching GetHtml…DiffTextColor member. The stabilisation section has no subtitle
			// row, unlike the other two.
			report +=
        $"</p>\n" +
				 $"<hr>\n" +
				 $"<div><center>- { LBTTESTTYPE.LETBYTEST.Description() } -</center></div>\n" +
        $"<div><center>{ sLetByTestSubTitle }</center></div>\n" +
        $"<hr>\n" +
        $"<div>{ sStartDateTimeTitle }:<span style=\"float:right\">{ sDateTimeLetByStart }</span></div>\n" +
        $"<div>{ sP1StartTitle }:<span style=\"float:right;\">{ sLetByInitialPressureReadingCurrentUnits }</span></div>\n" +
        $"<div>{ sP2FinishTitle }:<span style=\"float:right;\">{ sLetByFinalPressureReadingCurrentUnits }</span></div>\n" +
        $"<div>{ sDiffP2P1Title }:<span style=\"float:right; color:{ GetHtmlLetByDiffTextColor }\">{ sLetByDiffPressureReadingCurrentUnits }</span></div>\n" +
        $"<div>{ sElapsedTitle }:<span style=\"float:right\">{ sLetByElapsedTimeSecs }</span></div>\n" +
        $"<div>{ sEndDateTimeTitle }:<span style=\"float:right\">{ sDateTimeLetByEnd }</span></div>\n" +
        $"<hr>\n" +
				 $"<div><center>- { LBTTESTTYPE.STABILISATIONPERIOD.Description() }  -</center></div>\n" +
        $"<hr>\n" +
        $"<div>{ sStartDateTimeTitle }:<span style=\"float:right\">{ sDateTimeStabilisationStart }</span></div>\n" +
        $"<div>{ sP1StartTitle }:<span style=\"float:right\">{ sStabilisationInitialPressureReadingCurrentUnits }</span></div>\n" +
        $"<div>{ sP2FinishTitle }:<span style=\"float:right\">{ sStabilisationFinalPressureReadingCurrentUnits }</span></div>\n" +
        $"<div>{ sDiffP2P1Title }:<span style=\"float:right; color:{ GetHtmlStabilisationDiffTextColor }\" >{ sStabilisationDiffPressureReadingCurrentUnits }</span></div>\n" +
        $"<div>{ sElapsedTitle }:<span style=\"float:right\">{ sStabilisationElapsedTimeSecs }</span></div>\n" +
        $"<div>{ sEndDateTimeTitle }:<span style=\"float:right\">{ sDateTimeStabilisationEnd }</span></div>\n" +
        $"<hr>\n" +
				 $"<div><center>- { LBTTESTTYPE.TIGHTNESSTEST.Description() } -</center></div>\n" +
        $"<div><center>{ sTightnessTestSubTitle }</center></div>\n" +
        $"<hr>\n" +
        $"<div>{ sStartDateTimeTitle }:<span style=\"float:right\">{ sDateTimeTightnessStart }</span></div>\n" +
        $"<div>{ sP1StartTitle }:<span style=\"float:right;\">{ sTightnessInitialPressureReadingCurrentUnits }</span></div>\n" +
        $"<div>{ sP2FinishTitle }:<span style=\"float:right;\">{ sTightnessFinalPressureReadingCurrentUnits }</span></div>\n" +
        $"<div>{ sDiffP2P1Title }:<span style=\"float:right; color:{ GetHtmlTightnessDiffTextColor }\">{ sTightnessDiffPressureReadingCurrentUnits }</span></div>\n" +
        $"<div>{ sElapsedTitle }:<span style=\"float:right\">{ sTightnessElapsedTimeSecs }</span></div>\n" +
        $"<div>{ sEndDateTimeTitle }:<span style=\"float:right\">{ sDateTimeTightnessEnd }</span></div>\n" +
        $"<hr>\n" +
        $"<div><center>{ sGPSLocation }</center></div>\n" +
        $"<div><center>{ sGPSAccuracy }</center></div>\n" +
        $"<div><center>{ sReportProducedWithAppLocationSetToTitle }: { sAppLocation }</center></div>\n" +
				 $"<hr>\n";


      // The caller gets the string; no field stores the HTML.
      return report;
    }

    /// <summary>
    /// Returns fixed-width text for a BLE printer. Headings are centred by ReturnCenteredString
    /// against the line width, and the data rows are plain "Title: value" lines.
    /// </summary>
    public string GetManometerMiniLBTReadingReportForBLEPrinter()
    {
      // Stays true until the reset near the end of the method. If anything in between throws, the
      // flag is not cleared.
      bFormatTempForPrinter = true;

      // The line width passed to every ReturnCenteredString call in this method.
      var sNoOfCharsPerLine = 32;

      var reportText = string.Empty;
      var demoModeText = "***DEMO***";

			if ( _overallOutCome == OUTCOME.FAILURE )
			{
				reportText = $"- { readingType.Description() } { sReportTitle } ({ sFailedTitle }) -";
			}
			else if ( _overallOutCome == OUTCOME.INCOMPLETE )
			{
				reportText = $"- { readingType.Description() } { sReportTitle } ({ sIncompleteTitle }) -";
			}
			else
			{
				// On success this headline uses the literal word "Report", not sReportTitle as the
				// HTML version does.
				reportText = $"- { readingType.Description() } Report -";
			}

			// Section titles get the same "- … -" wrapping as the headline, so they are centred
			// the same way.
			var sLetByTitle = "- " + LBTTESTTYPE.LETBYTEST.Description() + " -";
			var sStabPeriodTitle = "- " + LBTTESTTYPE.STABILISATIONPERIOD.Description() + " -";
			var sTightnessTestTitle = "- " + LBTTESTTYPE.TIGHTNESSTEST.Description() + " -";

			// The device type is centred on the first line, with a dashed rule under it.
			var sTemp = $"{ ReturnCenteredString(sNoOfCharsPerLine, sDeviceType) }\n--------------------------------\n";

			// The same empty-string test as in the HTML version decides whether a job line is
			// printed.
			if ( sJobID != "" )
			{
				sTemp += $"{ sJobIDTitle }: { sJobID }\n";
			}

			// Date/time rows put the value on its own line after "Title:". The other rows keep
			// title and value on one line.
			sTemp += $"{ sReferenceIDTitle }: { sReferenceID }\n" +
			$"{ sSerialNumberTitle }: { sSerialNumber }\n" +
			$"{ sDateTimeTakenTitle }:\n{ sDateTimeReadingTaken }\n" +
			$"--------------------------------\n" +
			 $"{ ReturnCenteredString(sNoOfCharsPerLine, reportText)}\n";
      // The demo marker is centred directly under the headline, before the rule.
      if (currentReading.bDemoModeEnabled )
			{
				sTemp += $"{ ReturnCenteredString(sNoOfCharsPerLine, demoModeText) }\n";
			}

			// The section order matches the HTML: let-by with subtitle, stabilisation without one,
			// tightness with subtitle. The footer uses sGPSLocationForPrinter and
			// sReportProducedWithAppLocation, not the HTML's sGPSLocation and
			// title-plus-sAppLocation pair. Three trailing newlines end the text.
			sTemp += $"--------------------------------\n" +
			 $"{ ReturnCenteredString(sNoOfCharsPerLine, sLetByTitle) }\n" +
			 $"{ ReturnCenteredString(sNoOfCharsPerLine, sLetByTestSubTitle) }\n" +
			$"--------------------------------\n" +
			$"{ sStartDateTimeTitle }:\n{ sDateTimeLetByStart }\n" +
			$"{ sP1StartTitle }: { sLetByInitialPressureReadingCurrentUnits }\n" +
			$"{ sP2FinishTitle }: { sLetByFinalPressureReadingCurrentUnits }\n" +
			$"{ sDiffP2P1Title }: { sLetByDiffPressureReadingCurrentUnits }\n" +
			$"{ sElapsedTitle }: { sLetByElapsedTimeSecs }\n" +
			$"{ sEndDateTimeTitle }:\n{ sDateTimeLetByEnd }\n" +
			$"--------------------------------\n" +
			$"{ ReturnCenteredString(sNoOfCharsPerLine, sStabPeriodTitle) }\n" +
			$"--------------------------------\n" +
			$"{ sStartDateTimeTitle }:\n{ sDateTimeStabilisationStart }\n" +
			$"{ sP1StartTitle }: { sStabilisationInitialPressureReadingCurrentUnits }\n" +
			$"{ sP2FinishTitle }: { sStabilisationFinalPressureReadingCurrentUnits }\n" +
			$"{ sDiffP2P1Title }: { sStabilisationDiffPressureReadingCurrentUnits }\n" +
			$"{ sElapsedTitle }: { sStabilisationElapsedTimeSecs }\n" +
			$"{ sEndDateTimeTitle }:\n{ sDateTimeStabilisationEnd }\n" +
			$"--------------------------------\n" +
			$"{ ReturnCenteredString(sNoOfCharsPerLine, sTightnessTestTitle) }\n" +
			$"{ ReturnCenteredString(sNoOfCharsPerLine, sTightnessTestSubTitle) }\n" +
			$"--------------------------------\n" +
			$"{ sStartDateTimeTitle }:\n{ sDateTimeTightnessStart }\n" +
			$"{ sP1StartTitle }: { sTightnessInitialPressureReadingCurrentUnits }\n" +
			$"{ sP2FinishTitle }: { sTightnessFinalPressureReadingCurrentUnits }\n" +
			$"{ sDiffP2P1Title }: { sTightnessDiffPressureReadingCurrentUnits }\n" +
			$"{ sElapsedTitle }: { sTightnessElapsedTimeSecs }\n" +
			$"{ sEndDateTimeTitle }:\n{ sDateTimeTightnessEnd }\n" +
			$"--------------------------------\n" +
			$"{ ReturnCenteredString(sNoOfCharsPerLine, sGPSLocationForPrinter) }\n" +
			$"{ ReturnCenteredString(sNoOfCharsPerLine, sGPSAccuracy) }\n" +
			 $"{ ReturnCenteredString(sNoOfCharsPerLine, sReportProducedWithAppLocation) }\n" +
			 $"--------------------------------\n\n\n";

      // Cleared only after all printer fields have been read into sTemp.
      bFormatTempForPrinter = false;

      return sTemp;
    }

    /// <summary>
    /// Appends the report to asbOutput instead of returning it, so anything already in the builder
    /// is kept ahead of it. Each row is a "title,value" pair, and headings take a single cell.
    /// </summary>
    public void CreateManometerMiniLBTReadingReportCSV(StringBuilder asbOutput)
    {
      // The headline follows the same outcome rules as the printer version, with the literal
      // "Report" on success.
      var reportText = string.Empty;
      var demoModeText = "***DEMO***";

      if (_overallOutCome == OUTCOME.FAILURE)
      {
				reportText = $"- { readingType.Description() } { sReportTitle } ({ sFailedTitle }) -";
			}
      else if (_overallOutCome == OUTCOME.INCOMPLETE)
      {
				reportText = $"- { readingType.Description() } { sReportTitle } ({ sIncompleteTitle }) -";
			}
      else
      {
				reportText = $"- { readingType.Description() } Report -";
			}

      // These titles are built the same way as in the printer method but are written as
      // single-cell lines.
      var sLetByTitle = "- " + LBTTESTTYPE.LETBYTEST.Description() + " -";
      var sStabPeriodTitle = "- " + LBTTESTTYPE.STABILISATIONPERIOD.Description() + " -";
      var sTightnessTestTitle = "- " + LBTTESTTYPE.TIGHTNESSTEST.Description() + " -";

      // The device type line is followed by a blank separator line.
      asbOutput.AppendLine( $"{sDeviceType}");

      asbOutput.AppendLine("");

      // The job row appears only for a non-empty sJobID, as in the other two forms.
      if (sJobID != "")
      {
        asbOutput.AppendLine($"{ sJobIDTitle },{ sJobID }");
      }
			
      asbOutput.AppendLine($"{ sReferenceIDTitle },{ sReferenceID }");
      asbOutput.AppendLine($"{ sSerialNumberTitle },{ sSerialNumber }");
      asbOutput.AppendLine($"{ sDateTimeTakenTitle },{ sDateTimeReadingTaken }");
      asbOutput.AppendLine("");
      // The headline and the optional demo marker each go on their own line with no comma.
      asbOutput.AppendLine( $"{ reportText }");
			if ( currentReading.bDemoModeEnabled )
			{
				asbOutput.AppendLine( $"{ demoModeText }");
			}
				 asbOutput.AppendLine("");
      // The let-by section: a title, a subtitle, a blank line, then six title/value rows.
      asbOutput.AppendLine( $"{ sLetByTitle }");
      asbOutput.AppendLine($"{ sLetByTestSubTitle }");
      asbOutput.AppendLine("");
      asbOutput.AppendLine($"{sStartDateTimeTitle },{ sDateTimeLetByStart }");
      asbOutput.AppendLine($"{ sP1StartTitle },{ sLetByInitialPressureReadingCurrentUnits }");
      asbOutput.AppendLine($"{ sP2FinishTitle },{ sLetByFinalPressureReadingCurrentUnits }");
      asbOutput.AppendLine($"{ sDiffP2P1Title },{ sLetByDiffPressureReadingCurrentUnits }");
      asbOutput.AppendLine($"{ sElapsedTitle },{ sLetByElapsedTimeSecs }");
      asbOutput.AppendLine($"{ sEndDateTimeTitle },{ sDateTimeLetByEnd }");
      asbOutput.AppendLine("");
      // The stabilisation section has no subtitle line, matching the other two forms.
      asbOutput.AppendLine( $"{ sStabPeriodTitle }");
      asbOutput.AppendLine("");
      asbOutput.AppendLine($"{ sStartDateTimeTitle },{ sDateTimeStabilisationStart }");
      asbOutput.AppendLine($"{ sP1StartTitle },{ sStabilisationInitialPressureReadingCurrentUnits }");
      asbOutput.AppendLine($"{ sP2FinishTitle },{ sStabilisationFinalPressureReadingCurrentUnits }");
      asbOutput.AppendLine($"{ sDiffP2P1Title },{ sStabilisationDiffPressureReadingCurrentUnits }");
      asbOutput.AppendLine($"{ sElapsedTitle },{ sStabilisationElapsedTimeSecs }");
      asbOutput.AppendLine($"{ sEndDateTimeTitle },{ sDateTimeStabilisationEnd }");
      asbOutput.AppendLine("");
      // The tightness section uses the same layout as let-by.
      asbOutput.AppendLine($"{ sTightnessTestTitle }");
      asbOutput.AppendLine($"{ sTightnessTestSubTitle }");
      asbOutput.AppendLine("");
      asbOutput.AppendLine($"{ sStartDateTimeTitle },{ sDateTimeTightnessStart }");
      asbOutput.AppendLine($"{ sP1StartTitle },{ sTightnessInitialPressureReadingCurrentUnits }");
      asbOutput.AppendLine($"{ sP2FinishTitle },{ sTightnessFinalPressureReadingCurrentUnits }");
      asbOutput.AppendLine($"{ sDiffP2P1Title },{ sTightnessDiffPressureReadingCurrentUnits }");
      asbOutput.AppendLine($"{ sElapsedTitle },{ sTightnessElapsedTimeSecs }");
      asbOutput.AppendLine($"{ sEndDateTimeTitle },{ sDateTimeTightnessEnd }");
      asbOutput.AppendLine("");
      // The GPS text is written as single cells. The last line is the only footer row with a
      // title,value pair, and no trailing blank line follows it.
      asbOutput.AppendLine($"{ sGPSLocation }");
      asbOutput.AppendLine($"{ sGPSAccuracy }");
      asbOutput.AppendLine($"{ sReportProducedWithAppLocationSetToTitle },{ sAppLocation }");
    }


  }
}
