/*
 * Builds the output forms of three report kinds from the reading held in this view model's fields:
 * an ambient carbon monoxide PDF page, a carbon monoxide logger report as HTML, printer text, CSV
 * and PDF, and a live temperature report as HTML, printer text and CSV. Every builder reads the
 * same shared title, identifier and GPS fields and lays them out in one order: device type,
 * optional job ID, reference, serial number, date, report title, the values, then the location
 * lines. The logger builders also walk currentReading.subReadings and emit one row or block per
 * sub reading. The PDF methods draw at a running y position on the XGraphics they are given. The
 * printer methods set bFormatTempForPrinter while they read fields and clear it before returning.
 * The CSV methods append lines to the caller's StringBuilder.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Rg.Plugins.Popup.Services;
using System.Text;
using DorviRen.Interfaces;
using PdfSharp.Pdf;
using PdfSharp.Drawing;

namespace DorviRen.ViewModels
{
	public partial class ViewReportViewModel : BaseViewModel
	{
		/// <summary>
		/// Draws the ambient report onto the single page it is given, top to bottom. Each row moves
		/// dYPosition down by its font's Height, so the next row starts just below it. The method
		/// never calls CheckIfNewPageNeeded, so every row lands on this page however far down it
		/// reaches. gfx is passed by ref but is not reassigned here.
		/// </summary>
		public void CreateSP700MiniAmbientCOReportPDF(ref XGraphics gfx, PdfPage page)
		{
			// Make fonts
			string sDefaultFontFamily = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

			// The family name comes from the ISystemHelper service registered with
			// DependencyService, and every font below is built from that family at a fixed point
			// size.
			XFont xfReportFontSmaller = new XFont(sDefaultFontFamily, 20);
			XFont xfReportFontHeaderBold = new XFont(sDefaultFontFamily, 20, XFontStyle.Bold);
			XFont xfReportFontHeaderBoldUnderlined = new XFont(sDefaultFontFamily, 20, XFontStyle.Italic);
			// The title font's Height sets the height of the first row, so a larger size pushes
			// every later row down the page.
			XFont xfReportFontTitleBold = new XFont(sDefaultFontFamily, 50, XFontStyle.Bold);

			// Draw the text vertically 
			double dYPosition = 0;

			// Both x limits are derived from the page width. For a 612-point wide page,
			// dRightMargin is 612 / 100 * 10 = 61.2 and dBottomMargin is 612 - 61.2 = 550.8,
			// giving a printable width of 489.6. Every row starts at dRightMargin, and every
			// separator runs from dRightMargin to dBottomMargin.
			double dRightMargin = (page.Width.Point / 100) * 10;
			double dBottomMargin = page.Width.Point - (page.Width.Point / 100) * 10;

			// Size of print area
			double dPrintableWidth = dBottomMargin - dRightMargin;

			// Name of device at top of page in big letters
			double dTextHeight = xfReportFontTitleBold.Height;
			// Appending "" turns a null string into an empty one before it reaches DrawString.
			// XStringFormats.Center centers the name both ways inside a rectangle one title line
			// tall.
			gfx.DrawString(sDeviceType + "", xfReportFontTitleBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.Center);
			dYPosition += dTextHeight;
			// Advance down a line or two
			dYPosition += 15;

			// Separator line
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));
			// The 15 points above and the 5 points below keep the separator clear of the title and
			// of the first detail row.
			dYPosition += 5;

			// Reference ID
			dTextHeight = xfReportFontSmaller.Height;
			// The job row is drawn only when sJobID differs from "". When it is skipped, every
			// later row sits one text height higher. A null sJobID is not equal to "", so the row
			// is still drawn and the null concatenates as empty text.
			if (sJobID != "")
			{
				// The label and the value share one full-width rectangle. CenterLeft and
				// CenterRight put them at its two ends on the same line, and the y advance comes
				// only after both are drawn.
				gfx.DrawString(sJobIDTitle + ":", xfReportFontSmaller, XBrushes.Black,
					new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
				gfx.DrawString(sJobID + "", xfReportFontSmaller, XBrushes.Black,
					new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
				dYPosition += dTextHeight;
			}

			dTextHeight = xfReportFontSmaller.Height;
			gfx.DrawString(sReferenceIDTitle + ":", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sReferenceID + "", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			// Device serial number
			dTextHeight = xfReportFontSmaller.Height;
			gfx.DrawString(sSerialNumberTitle + ":", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sSerialNumber + "", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			// Date/Time reading taken
			dTextHeight = xfReportFontSmaller.Height;
			gfx.DrawString(sDateTimeTakenTitle + ":", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sDateTimeReadingTaken + "", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			// Separator line
			dYPosition += 5;
			// The separator sits 5 points below the date row, and the 15 added after it gives the
			// centered report title room above.
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));
			dYPosition += 15;

			// Type of report
			dTextHeight = xfReportFontSmaller.Height;
			gfx.DrawString(sAmbientCOReportTitle + "", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.Center);
			dYPosition += dTextHeight;

			// Separator line
			dYPosition += 15;
			// The 30-point gap after this rule is larger than the gaps after the earlier
			// separators, which sets the value block apart.
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));
			dYPosition += 30;

			dTextHeight = xfReportFontSmaller.Height;
			// The min, max and average values take their brushes from the GetPDF...TextColor
			// properties of this class, while their labels and every other value in this report
			// are drawn in black.
			gfx.DrawString(sMinCOLevelTitle + ":", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sMinCOReadingPPM + "", xfReportFontSmaller, GetPDFMinCOReadingTextColor,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			dTextHeight = xfReportFontSmaller.Height;
			gfx.DrawString(sMaxCOLevelTitle + ":", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sMaxCOReadingPPM + "", xfReportFontSmaller, GetPDFMaxCOReadingTextColor,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			dTextHeight = xfReportFontSmaller.Height;
			gfx.DrawString(sAverageCOLevelTitle + ":", xfReportFontSmaller, XBrushes.Black,
							   new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sAverageCOReadingPPM + "", xfReportFontSmaller, GetPDFAverageCOReadingTextColor,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			dTextHeight = xfReportFontSmaller.Height;
			// The total time row uses a black brush for its value, unlike the three CO level rows
			// above it.
			gfx.DrawString(sTotalTimeTitle + ":", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sAmbientCOTestTotalTimeMinSecs + "", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			// Separator line
			dYPosition += 30;
			// This separator is drawn 30 points below the last value. dYPosition is not advanced
			// right after it; the 5 added next sets the gap before the location text.
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));

			// GPS
			dYPosition += 5;

			// Only the location row depends on sGPSLocation being non-empty. The accuracy row and
			// the app location row are drawn every time.
			if (sGPSLocation != "")
			{
				dTextHeight = xfReportFontSmaller.Height;
				gfx.DrawString(sGPSLocation + "", xfReportFontSmaller, XBrushes.Black,
					new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.Center);
				dYPosition += dTextHeight;
			}
			dTextHeight = xfReportFontSmaller.Height;
			gfx.DrawString(sGPSAccuracy + "", xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.Center);
			dYPosition += dTextHeight;

			dTextHeight = xfReportFontSmaller.Height;
			// The label and sAppLocation are joined into one centered string, unlike the split
			// left and right rows above.
			gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, xfReportFontSmaller, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.Center);
			dYPosition += dTextHeight;

			// Separator line
			dYPosition += 5;
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));
			// This last advance leaves dYPosition below the final rule, but the value is local and
			// is not returned to the caller.
			dYPosition += 5;
		}

		/// <summary>
		/// Returns the logger report as one HTML string for the view report page. The rows follow
		/// the same order as the printer, CSV and PDF versions. Each label and value pair is a div
		/// whose value span floats right, and the sub readings become a two-column table.
		/// </summary>
		public string GetSP700MiniLoggerCOReadingReportInHtml()
		{
			// This is how we display this report in html on the viewreport.xaml page.

			// Device type at top
			string sReport = "<div style=\"width: 100%\">" +
				"\n" +
				"<h1><center>" +
				sDeviceType +
				"</center></h1>" +
				"\n" +
				"<hr>" +
				"\n";
			// Reference ID
			if (sJobID != "")
			{
				// The job row uses the same emptiness test as the PDF builders, so the HTML and
				// PDF forms include or omit it together.
				sReport += "<div>" + sJobIDTitle + ":" + "<span style=\"float:right\">" + sJobID + "</span></div>" +
					"\n";
			}
			// This row and the serial and date rows below it are written every time. The logger
			// min and max rows add their reading times in parentheses, and the average row adds
			// sLoggerAverageCount in parentheses.
			sReport += "<div>" + sReferenceIDTitle + ":" + "<span style=\"float:right\">" + sReferenceID + "</span></div>" +
				"\n";
			// Serial number
			sReport += "<div>" + sSerialNumberTitle + ":" + "<span style=\"float:right\">" + sSerialNumber + "</span></div>" +
				"\n";
			// Reading time
			sReport += "<div>" + sDateTimeTakenTitle + ":" + "<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>" +
				"\n" +
				"<hr>" +
				"\n" +
				"<p><center><b>" + sLoggerCOReportTitle + "</b></center></p>" +
				"\n" +
				"<hr>" +
				"\n";
			// Logger Min
			sReport += string.Format("<div style=\"font-size:{0}%\">{1} ({2}):<span style=\"float:right\">{3}</span></div>", iHtmlMediumFontSizePercentage, sLoggerMinCOReadingTitle,
				sDateTimeLoggerMinReadingTaken, sLoggerMinCOReadingPPM) +
				"\n";
			// Logger Max
			sReport += string.Format("<div style=\"font-size:{0}%\">{1} ({2}):<span style=\"float:right\">{3}</span></div>", iHtmlMediumFontSizePercentage, sLoggerMaxCOReadingTitle,
				sDateTimeLoggerMaxReadingTaken, sLoggerMaxCOReadingPPM) +
				"\n";
			// Logger Average
			sReport += string.Format("<div style=\"font-size:{0}%\">{1} ({2}):<span style=\"float:right\">{3}</span></div>", iHtmlMediumFontSizePercentage, sLoggerAverageCOReadingTitle,
				sLoggerAverageCount, sLoggerAverageCOReadingPPM) +
				"\n" +
				"<hr>" +
				"\n";

			// Table for sub readings
			sReport += string.Format("<table style=\"font-size:{0}%; text-align: center; width: 100%;\"", iHtmlSmallFontSizePercentage) +
				"\n" +
				"<tr>" +
				"\n";

			// Headers:
			// Time
			sReport += "<th>" + sDateTimeTakenTitle + "</th>" +
				"\n";

			// Levels "PPM"
			sReport += "<th>" + sCarbonMonoxideWithUnitsTitle + "</th>" +
				"\n";

			// The header cells are written in time-then-CO order, and each data row below must add
			// its cells in that same order to stay under the right headings.
			sReport += "</tr>" +
				"\n";

			// Table Data
			foreach (SubReadingModel asrm in currentReading.subReadings)
			{
				// Adds one table row per entry in currentReading.subReadings, in list order,
				// formatted by GetSubReadingDateTimeTaken and GetSubReadingCONoUnits. With no sub
				// readings, the table keeps only its header row.
				sReport += "<tr>" +
					"\n";

				// Time
				sReport += "<td>" + GetSubReadingDateTimeTaken(asrm) + "</td>" +
					"\n";

				// Levels "number unit" eg "30 PPM"
				sReport += "<td>" + GetSubReadingCONoUnits(asrm) + "</td>" +
					"\n";

				sReport += "</tr>" +
					"\n";
			}
			// A horizontal rule follows the table, separating the readings from the location
			// block.
			sReport += "</table>" +
				"\n" +
				"<hr>" +
				"\n";

			// GPS
			sReport += "<div><center>" + sGPSLocation + "</center></div>" +
				"\n";
			// Unlike the PDF builders, the HTML writes the location and accuracy divs even when
			// their strings are empty, which leaves a blank centered line.
			sReport += "<div><center>" + sGPSAccuracy + "</center></div>" +
				"\n";
			sReport += "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>" +
				"\n" +
				"<hr>" +
				"\n";
			// The caller receives the finished markup; nothing is stored on the instance.
			return sReport;
		}

		/// <summary>
		/// Builds plain text for the BLE printer. Centered lines are padded by ReturnCenteredString
		/// to a width of 32, the same width used for every centered line in this method, and dashed
		/// rules separate the sections.
		/// </summary>
		public string GetSP700MiniLoggerCOReadingReportForBLEPrinter()
		{
			// The flag is shared instance state. It is set before any field is read, so every
			// property read while the text is built sees it set.
			bFormatTempForPrinter = true;
			// This is how we display this report for the BLE printer

			// Device type at top
			string sReport = ReturnCenteredString(32, sDeviceType) +
				"\n" +
				"--------------------------------" +
				"\n";
			// Reference ID
			if (sJobID != "")
			{
				// Printer pairs use ": " on a single line, with no column alignment.
				sReport += sJobIDTitle + ": " + sJobID + "\n";
			}

			// The date label and its value go on separate lines, while the reference and serial
			// pairs each stay on one line. The report title is centered between two dashed rules.
			sReport += sReferenceIDTitle + ": " + sReferenceID + "\n" + sSerialNumberTitle + ": " + sSerialNumber + "\n" +
				sDateTimeTakenTitle + ":" + "\n" + sDateTimeReadingTaken + "\n" +
				"--------------------------------" +
				"\n" + ReturnCenteredString(32, sLoggerCOReportTitle) + "\n" +
				"--------------------------------" +
				"\n";
			// These summary lines omit the reading times and average count that the HTML, CSV and
			// PDF versions add in parentheses.
			sReport += sLoggerMinCOReadingTitle + ": " + sLoggerMinCOReadingPPM + "\n" +
				sLoggerMaxCOReadingTitle + ": " + sLoggerMaxCOReadingPPM + "\n" +
				sLoggerAverageCOReadingTitle + ": " + sLoggerAverageCOReadingPPM + "\n";

			// The extra "\n" leaves a blank line between the rule and the first sub reading.
			sReport += "--------------------------------" +
				"\n" +
				"\n";
			// Table Data
			foreach (SubReadingModel asrm in currentReading.subReadings)
			{
				// Time
				sReport += sDateTimeTakenTitle + ": " + GetSubReadingDateTimeTaken(asrm) + "\n";

				// Levels "number unit" eg "30 PPM"
				sReport += sCarbonMonoxideWithUnitsTitle + ": " + GetSubReadingCONoUnits(asrm) + "\n";

				// Each sub reading prints as a two-line block, time then CO, followed by this
				// blank line that separates it from the next.
				sReport += "\n";
			}

			// GPS
			sReport += "--------------------------------" +
				"\n" + ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
				ReturnCenteredString(32, sGPSAccuracy) + "\n" +
				ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
				"--------------------------------" +
				"\n" +
				"\n" +
				"\n";
			// The flag is cleared just before returning, so reads made after this method see the
			// flag unset again.
			bFormatTempForPrinter = false;
			return sReport;
		}

		/// <summary>
		/// Appends the logger report to the caller's StringBuilder as comma-separated lines. Labels
		/// go in the first column and values in the second, with empty lines between sections.
		/// </summary>
		public void CreateSP700MiniLoggerCOReportCSV(StringBuilder asbOutput)
		{
			// Write out all of the data into strings with MINIMUM column positions.  After that, 
			// we will adjust the column outputs for readability

			// Device type 
			asbOutput.AppendLine(sDeviceType + "");
			// An empty AppendLine writes a bare line break, which yields a blank row between the
			// device name and the identifier rows.
			asbOutput.AppendLine("");

			// Reference ID
			if (sJobID != "")
			{
				// The job row follows the same sJobID test as the other forms.
				asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
			}

			asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);

			// Serial Number
			asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);

			// Date and time
			asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
			// These blank lines surround the report title so that it stands as its own block.
			asbOutput.AppendLine("");
			asbOutput.AppendLine(sLoggerCOReportTitle + "");
			asbOutput.AppendLine("");

			// Logger Min
			asbOutput.AppendLine(sLoggerMinCOReadingTitle + " (" + sDateTimeLoggerMinReadingTaken + ")" + "," + sLoggerMinCOReadingPPM);

			// Logger Max
			asbOutput.AppendLine(sLoggerMaxCOReadingTitle + " (" + sDateTimeLoggerMaxReadingTaken + ")" + "," + sLoggerMaxCOReadingPPM);

			// Logger Average
			asbOutput.AppendLine(sLoggerAverageCOReadingTitle + " (" + sLoggerAverageCount + ")" + "," + sLoggerAverageCOReadingPPM);

			// After the blank line, the header row names the two columns that every sub reading
			// line fills in the same order.
			asbOutput.AppendLine("");

			// Headers:
			// Time
			asbOutput.AppendLine(sDateTimeTakenTitle + "," + sCarbonMonoxideWithUnitsTitle);
			// Levels
			// Sub readings
			foreach (SubReadingModel asrm in currentReading.subReadings)
			{
				// "number unit" eg "30 PPM"
				asbOutput.AppendLine(GetSubReadingDateTimeTaken(asrm) + "," + GetSubReadingCONoUnits(asrm));
			}

			// A blank line separates the sub reading rows from the location lines.
			asbOutput.AppendLine("");

			// GPS
			asbOutput.AppendLine(sGPSLocation + "");
			asbOutput.AppendLine(sGPSAccuracy + "");
			// sGPSLocation and sGPSAccuracy are written as single-column lines even when empty,
			// while the app location is a label and value pair.
			asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
		}

		/// <summary>
		/// Draws the logger report, starting on the given page, with the same header and footer
		/// layout as the ambient report plus a two-column sub reading table. After each table row
		/// and before the footer, CheckIfNewPageNeeded receives gfx, document and dYPosition by
		/// ref. Drawing may therefore continue on whatever graphics and y position that call leaves
		/// behind.
		/// </summary>
		public void CreateSP700MiniLoggerCOReportPDF(ref PdfDocument document, ref XGraphics gfx, PdfPage page)
		{
			// Make fonts
			string sDefaultFontFamily = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

			// The 12-point fonts serve the table, the 14-point font serves the summary rows, the
			// 20-point header font serves the detail and location rows, and the 50-point font
			// serves the device name.
			XFont xfReportFontSmall = new XFont(sDefaultFontFamily, 12);
			XFont xfReportFontSmallBold = new XFont(sDefaultFontFamily, 12, XFontStyle.Bold);
			XFont xfReportFontMedium = new XFont(sDefaultFontFamily, 14);
            XFont xfReportFontHeaderBold = new XFont(sDefaultFontFamily, 20);
			XFont xfReportFontHeaderBoldUnderlined = new XFont(sDefaultFontFamily, 20, XFontStyle.Italic);
			XFont xfReportFontTitleBold = new XFont(sDefaultFontFamily, 50, XFontStyle.Bold);

			// Draw the text vertically 
			double dYPosition = 0;

			// Both values are 3 percent measures of the page height: for a 792-point tall page,
			// dLeftMargin is 23.76 and dTopMargin is 792 - 23.76 = 768.24. They are used only as
			// arguments to CheckIfNewPageNeeded.
			double dLeftMargin = page.Height.Point / 100 * 3;
			double dTopMargin = page.Height.Point - (page.Height.Point / 100 * 3);

			// These x limits follow the ambient report's formula, so both reports share the same
			// horizontal frame.
			double dRightMargin = (page.Width.Point / 100) * 10;
			double dBottomMargin = page.Width.Point - (page.Width.Point / 100) * 10;

			// Size of print area
			double dPrintableWidth = dBottomMargin - dRightMargin;

			// Name of device at top of page in big letters
			double dTextHeight = xfReportFontTitleBold.Height;
			gfx.DrawString(sDeviceType + "", xfReportFontTitleBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.Center);
			dYPosition += dTextHeight;
			// Advance down a line or two
			dYPosition += 15;

			// Separator line
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));
			dYPosition += 5;

			// Reference ID
			dTextHeight = xfReportFontHeaderBold.Height;
			// When sJobID is empty the job row is skipped, and the rows below move up by one
			// header-font line.
			if (sJobID != "")
			{
				gfx.DrawString(sJobIDTitle + ":", xfReportFontHeaderBold, XBrushes.Black,
					new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
				gfx.DrawString(sJobID + "", xfReportFontHeaderBold, XBrushes.Black,
					new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
				dYPosition += dTextHeight;
			}

			dTextHeight = xfReportFontHeaderBold.Height;
			gfx.DrawString(sReferenceIDTitle + ":", xfReportFontHeaderBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sReferenceID + "", xfReportFontHeaderBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			// Device serial number
			dTextHeight = xfReportFontHeaderBold.Height;
			gfx.DrawString(sSerialNumberTitle + ":", xfReportFontHeaderBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sSerialNumber + "", xfReportFontHeaderBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			// Date/Time reading taken
			dTextHeight = xfReportFontHeaderBold.Height;
			gfx.DrawString(sDateTimeTakenTitle + ":", xfReportFontHeaderBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sDateTimeReadingTaken + "", xfReportFontHeaderBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			// Separator line
			dYPosition += 5;
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));
			dYPosition += 15;

			// Type of report
			dTextHeight = xfReportFontHeaderBold.Height;
			gfx.DrawString(sLoggerCOReportTitle + "", xfReportFontHeaderBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.Center);
			dYPosition += dTextHeight;

			// Separator line
			dYPosition += 15;
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));
			dYPosition += 15;

			// Logger Min
			dTextHeight = xfReportFontMedium.Height;
			// The label carries the min reading time in parentheses, and the value stays
			// right-aligned on the same line.
			gfx.DrawString(sLoggerMinCOReadingTitle + " (" + sDateTimeLoggerMinReadingTaken + ")" + ":", xfReportFontMedium, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sLoggerMinCOReadingPPM + "", xfReportFontMedium, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			// Logger Max
			dTextHeight = xfReportFontMedium.Height;
			gfx.DrawString(sLoggerMaxCOReadingTitle + " (" + sDateTimeLoggerMaxReadingTaken + ")" + ":", xfReportFontMedium, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sLoggerMaxCOReadingPPM + "", xfReportFontMedium, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			// Logger Average
			dTextHeight = xfReportFontMedium.Height;
			// The average label carries sLoggerAverageCount in parentheses rather than a time.
			gfx.DrawString(sLoggerAverageCOReadingTitle + " (" + sLoggerAverageCount + ")" + ":", xfReportFontMedium, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sLoggerAverageCOReadingPPM + "", xfReportFontMedium, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.CenterRight);
			dYPosition += dTextHeight;

			// Separator line
			dYPosition += 15;
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));
			dYPosition += 30;

			// Headers:
			double dHalfColumn = dPrintableWidth / 2;
			// The table uses two equal columns. With a 489.6 printable width, dHalfColumn is
			// 244.8, so time cells span 61.2 to 306 and CO cells span 306 to 550.8, each centered
			// in its half.
			double dXPosition = dRightMargin;

			// Time
			dTextHeight = xfReportFontSmallBold.Height;
			dXPosition = dRightMargin;
			gfx.DrawString(sDateTimeTakenTitle + "", xfReportFontSmallBold, XBrushes.Black,
				new XRect(dXPosition, dYPosition, dHalfColumn, dTextHeight), XStringFormats.Center);

			// Levels "number unit" eg "30 PPM"
			dXPosition = dRightMargin + dHalfColumn;
			gfx.DrawString(sCarbonMonoxideWithUnitsTitle + "", xfReportFontSmallBold, XBrushes.Black,
				new XRect(dXPosition, dYPosition, dHalfColumn, dTextHeight), XStringFormats.Center);

			// Both header cells share one y position, so dYPosition advances only once, after the
			// second cell.
			dYPosition += dTextHeight;

			// Sub readings
			dTextHeight = xfReportFontSmall.Height;
			// Each sub reading is drawn at the current y, then y advances by one small-font line
			// before the page check.
			foreach (SubReadingModel asrm in currentReading.subReadings)
			{

				dXPosition = dRightMargin;
				gfx.DrawString(GetSubReadingDateTimeTaken(asrm) + "", xfReportFontSmall, XBrushes.Black,
					new XRect(dXPosition, dYPosition, dHalfColumn, dTextHeight), XStringFormats.Center);
				dXPosition = dRightMargin + dHalfColumn;

				// Levels "number unit" eg "30 PPM"
				gfx.DrawString(GetSubReadingCONoUnits(asrm) + "", xfReportFontSmall, XBrushes.Black,
					new XRect(dXPosition, dYPosition, dHalfColumn, dTextHeight), XStringFormats.Center);

				dYPosition += dTextHeight;


				// The check is given the height of one table row, along with the two
				// height-derived values, and can change gfx, document and dYPosition. Any drawing
				// after it must use the values it leaves.
				CheckIfNewPageNeeded(ref gfx, ref document, dTextHeight, dLeftMargin, dTopMargin, ref dYPosition);
			}

			// GPS
			dTextHeight = xfReportFontHeaderBold.Height;

			// Calculate space needed:  space for Separator + sGPSLocation + sGPSAccuracy + sReportProducedWithAppLocationSet + Separator.
			double dBottomInformationHeight =
				30 + 5 +
				xfReportFontHeaderBold.Height /*GPS Location*/ + xfReportFontHeaderBold.Height /*GPS Accuracy*/ + xfReportFontHeaderBold.Height /*Report location*/ + 5 + 5;

			// The check covers the whole footer at once, so the footer block is not split across
			// pages. Its height is 30 + 5 + three header-font lines + 5 + 5; with a font Height of
			// 23 that is 45 + 69 = 114. The location line is counted even when the location row is
			// skipped below.
			CheckIfNewPageNeeded(ref gfx, ref document, dBottomInformationHeight, dLeftMargin, dTopMargin, ref dYPosition);

			// The 30-point gap before the footer rule is the first term of
			// dBottomInformationHeight, and it is added only after the page check.
			dYPosition += 30;
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));

			dYPosition += 5;
			// As in the ambient report, only the location row is conditional, and the accuracy and
			// app location rows always follow.
			if (sGPSLocation != "")
			{
				dTextHeight = xfReportFontHeaderBold.Height;
				gfx.DrawString(sGPSLocation + "", xfReportFontHeaderBold, XBrushes.Black,
					new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.Center);
				dYPosition += dTextHeight;
			}
			dTextHeight = xfReportFontHeaderBold.Height;
			gfx.DrawString(sGPSAccuracy + "", xfReportFontHeaderBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.Center);
			dYPosition += dTextHeight;


			dTextHeight = xfReportFontHeaderBold.Height;
			gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, xfReportFontHeaderBold, XBrushes.Black,
				new XRect(dRightMargin, dYPosition, dPrintableWidth, dTextHeight), XStringFormats.Center);
			dYPosition += dTextHeight;

			// Separator line
			dYPosition += 5;
			gfx.DrawLine(XPens.Black, new XPoint(dRightMargin, dYPosition), new XPoint(dBottomMargin, dYPosition));
			// The final advance leaves dYPosition below the closing rule. Like the rest of the
			// drawing state, it is not handed back through this method's parameters.
			dYPosition += 5;
		}

		/// <summary>
		/// Returns the live temperature report as HTML for the view report page. It has the same
		/// header and footer as the logger HTML, and the sub reading table is replaced by one
		/// temperature row.
		/// </summary>
		public string GetSP341OrSP323MiniLiveTempReadingReportInHtml()
		{
			// This is how we display this report in html on the viewreport.xaml page.

			// Device type at top
			string sReport = "<div style=\"width: 100%\">" +
				"\n" +
				"<h1><center>" +
				sDeviceType +
				"</center></h1>" +
				"\n" +
				"<hr>" +
				"\n";
			// Reference ID
			if (sJobID != "")
			{
				sReport += "<div>" + sJobIDTitle + ":" + "<span style=\"float:right\">" + sJobID + "</span></div>" +
					"\n";
			}

			// The reference, serial and date rows are written every time, and the job row only
			// when sJobID is not "".
			sReport += "<div>" + sReferenceIDTitle + ":" + "<span style=\"float:right\">" + sReferenceID + "</span></div>" +
				"\n";

			// Serial number
			sReport += "<div>" + sSerialNumberTitle + ":" + "<span style=\"float:right\">" + sSerialNumber + "</span></div>" +
				"\n";

			// Reading time
			sReport += "<div>" + sDateTimeTakenTitle + ":" + "<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>" +
				"\n" +

				"<hr>" +
				"\n" +
				"<p><center><b>" + sLiveTemperatureReportTitle + "</b></center></p>" +
				"\n" +
				"<hr>" +
				"\n";
			// Temperature
			sReport += "<div>" + sTemperatureTitle + ":" + "<span style=\"float:right\">" +
				"" + sTemperatureReadingCurrentUnits + "</span></div>" +
				"\n";

			// The rule closes the single temperature row before the location block.
			sReport += "<hr>" +
				"\n";

			// GPS
			sReport += "<div><center>" + sGPSLocation + "</center></div>" +
				"\n";
			// The accuracy div is written even when sGPSAccuracy is empty, just as the location
			// div above is.
			sReport += "<div><center>" + sGPSAccuracy + "</center></div>" +
				"\n";
			sReport += "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>" +
				"\n" +
				"<hr>" +
				"\n";

			// The caller receives the markup; the method changes no fields.
			return sReport;
		}

		/// <summary>
		/// Builds BLE printer text for the live temperature report. The header and footer layout
		/// matches the logger printer text, with one temperature line between them.
		/// </summary>
		public string GetSP341OrSP323MiniLiveTempReadingReportForBLEPrinter()
		{
			// The flag is set before sTemperatureReadingCurrentUnits or any other field is read,
			// so every value read while the text is built sees it set.
			bFormatTempForPrinter = true;
			// This is how we display this report for the BLE printer

			// Device type at top
			string sReport = ReturnCenteredString(32, sDeviceType) +
				"\n" +
				"--------------------------------" +
				"\n";

			// Reference ID
			if (sJobID != "")
			{
				// The job line is included under the same emptiness test as every other form.
				sReport += sJobIDTitle + ": " + sJobID + "\n";
			}

			// As in the logger printer text, the date value goes on its own line beneath its
			// label, and the report title is centered to a width of 32 between dashed rules.
			sReport += sReferenceIDTitle + ": " + sReferenceID + "\n" + sSerialNumberTitle + ": " + sSerialNumber + "\n" +
				sDateTimeTakenTitle + ":" + "\n" + sDateTimeReadingTaken + "\n" +
				"--------------------------------" +
				"\n" + ReturnCenteredString(32, sLiveTemperatureReportTitle) + "\n" +
				"--------------------------------" +
				"\n";
			// Temperature
			sReport += sTemperatureTitle + ": " + sTemperatureReadingCurrentUnits + "\n";
			// GPS
			sReport += "--------------------------------" +
				"\n" + ReturnCenteredString(32, sGPSLocationForPrinter) + "\n" +
				ReturnCenteredString(32, sGPSAccuracy) + "\n" +
				ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n" +
				"--------------------------------" +
				"\n" +
				"\n" +
				"\n";
			// The flag is cleared before returning, so later reads see it unset.
			bFormatTempForPrinter = false;
			return sReport;
		}

		/// <summary>
		/// Appends the live temperature report to the caller's StringBuilder as comma-separated
		/// label and value lines, with blank lines between sections.
		/// </summary>
		public void CreateSP341OrSP323MiniLiveTempReportCSV(StringBuilder asbOutput)
		{
			// Write out all of the data into strings with MINIMUM column positions.  After that, 
			// we will adjust the column outputs for readability

			// Device type 
			asbOutput.AppendLine(sDeviceType + "");
			// The blank line separates the device name from the identifier rows, matching the
			// logger CSV layout.
			asbOutput.AppendLine("");
			// Reference ID
			if (sJobID != "")
			{
				asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
			}

			asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);

			// Serial Number
			asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);

			// Date and time
			asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
			asbOutput.AppendLine("");

			// The report title stands alone between blank lines, with no value column.
			asbOutput.AppendLine(sLiveTemperatureReportTitle + "");
			asbOutput.AppendLine("");

			// The temperature string is written as the second column exactly as the property
			// returns it. No bFormatTempForPrinter toggle happens here, unlike the printer method.
			asbOutput.AppendLine(sTemperatureTitle + "," + sTemperatureReadingCurrentUnits);
			asbOutput.AppendLine("");

			// GPS
			asbOutput.AppendLine(sGPSLocation + "");
			asbOutput.AppendLine(sGPSAccuracy + "");
			// This is the last line appended. The final location lines match the logger CSV:
			// location and accuracy as single-column lines, then the app location as a label and
			// value pair.
			asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
		}
	}
}
