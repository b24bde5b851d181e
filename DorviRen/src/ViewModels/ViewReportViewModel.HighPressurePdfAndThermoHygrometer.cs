/*
 * Turns the readings held in this view model's string fields into report output in four forms: a
 * PDF page drawn with PdfSharp, an HTML fragment, plain text for a 32-column BLE printer, and CSV
 * lines appended to a caller's StringBuilder. It covers three report kinds: a live high-pressure
 * reading (PDF only in this file), a live thermo-hygrometer reading, and a logger
 * thermo-hygrometer reading that adds min, max and average summaries plus one entry per
 * sub-reading. The methods do not call each other. Each one reads titles, identifiers and already
 * formatted values from shared fields set elsewhere in the class. Only the two printer builders
 * change state: they set bFormatTempForPrinter to true before building the text and back to false
 * just before returning.
 */
using System.Text;
using DorviRen.Interfaces;
using DorviRen.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Identity.Client;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SQLite;
using DorviRen.Pages;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Data.Common;
using System.Resources;
using DorviRen.Resources;
using SignaturePad.Forms;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
		/// <summary>
		/// Lays the report out from top to bottom on one page using a running vertical offset,
		/// dHeightOffset. It starts at 0 and is pushed down after each block by that block's font
		/// height plus a fixed gap, so every row's position depends on the rows drawn before it.
		/// The gfx parameter is passed by ref, but the method only draws with it and never replaces
		/// it.
		/// </summary>
		public void CreateSP670MiniLiveHighPressureReportPDF(ref XGraphics gfx, PdfPage page)
		{
			// The font family comes from the platform helper service, so the glyph metrics, and
			// therefore every row height taken from Font.Height below, can differ between devices.
			string sSystemDefaultFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

			// Just leave a little top margin...

			double dHeightOffset = 0;

			// Prepare the fonts...

			XFont smallerFont = new XFont(sSystemDefaultFont, 20, XFontStyle.Regular);
			XFont smallerBoldFont = new XFont(sSystemDefaultFont, 20, XFontStyle.Bold);
			XFont smallerItalicFont = new XFont(sSystemDefaultFont, 20, XFontStyle.Italic);
			XFont deviceTypeFont = new XFont(sSystemDefaultFont, 50, XFontStyle.Bold);

			// Prepare border around the complete page...

			double dBorderSize = (double)page.Width / 100;

			// One percent of the page width times ten gives each side margin, which leaves the
			// middle 80 percent for text. For a 600-point-wide page: border 6, left 60, right 540,
			// box width 480.
			double dLeftPos = dBorderSize * 10;
			double dRightPos = (double)page.Width - (dBorderSize * 10);

			double dTextBoxRectWidth = dRightPos - dLeftPos;

			// Print device type in the center...

			double dDeviceTypeHeight = 0;

			dHeightOffset += 15;

			// Band heights come from the font's line height, so the 50-point device-type line
			// takes a taller band than the 20-point rows that follow.
			dDeviceTypeHeight = deviceTypeFont.Height;

			// A null field is drawn as an empty string. XStringFormats.Center centres the text
			// both across and down the rectangle.
			gfx.DrawString(sDeviceType == null ? "" : sDeviceType, deviceTypeFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dDeviceTypeHeight), XStringFormats.Center);

			dHeightOffset += dDeviceTypeHeight;

			dHeightOffset += 15;

			// Each rule is drawn at the current offset. The gaps added before and after it keep
			// the rule clear of the text above and below.
			gfx.DrawLine(XPens.Black, new XPoint(dLeftPos, dHeightOffset), new XPoint(dRightPos, dHeightOffset));

			dHeightOffset += 5;

			// The Job ID row is skipped only when sJobID is exactly the empty string. A null
			// sJobID passes this test, so the row is drawn with its title and an empty value.
			if (sJobID != "")
			{
				double dJobIDHeight = smallerFont.Height;

				// The title and the value share one full-width rectangle. CenterLeft pins the
				// title to the left margin and CenterRight pins the value to the right margin,
				// which gives a label/value row without measuring either string.
				gfx.DrawString(sJobIDTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dJobIDHeight), XStringFormats.CenterLeft);
				gfx.DrawString(sJobID == null ? "" : sJobID, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dJobIDHeight), XStringFormats.CenterRight);

				// The offset advances only inside the branch, so when the Job ID row is omitted
				// every later row moves up by one row height.
				dHeightOffset += dJobIDHeight;
			}

			double dReferenceIDHeight = smallerFont.Height;

			gfx.DrawString(sReferenceIDTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dReferenceIDHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sReferenceID == null ? "" : sReferenceID, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dReferenceIDHeight), XStringFormats.CenterRight);

			dHeightOffset += dReferenceIDHeight;

			double dSerialNumberHeight = smallerFont.Height;

			gfx.DrawString(sSerialNumberTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dSerialNumberHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sSerialNumber == null ? "" : sSerialNumber, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dSerialNumberHeight), XStringFormats.CenterRight);

			dHeightOffset += dSerialNumberHeight;

			double dDateTimeTakenHeight = smallerFont.Height;

			gfx.DrawString(sDateTimeTakenTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dDateTimeTakenHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sDateTimeReadingTaken == null ? "" : sDateTimeReadingTaken, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dDateTimeTakenHeight), XStringFormats.CenterRight);

			dHeightOffset += dDateTimeTakenHeight;

			dHeightOffset += 5;

			gfx.DrawLine(XPens.Black, new XPoint(dLeftPos, dHeightOffset), new XPoint(dRightPos, dHeightOffset));

			dHeightOffset += 15;

			double dReportTitleHeight = smallerFont.Height;

			// The report title sits centred between two rules, with 15 points of space on each
			// side.
			gfx.DrawString(sLiveHighPressureReportTitle == null ? "" : sLiveHighPressureReportTitle, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dReportTitleHeight), XStringFormats.Center);

			dHeightOffset += dReportTitleHeight;

			dHeightOffset += 15;

			gfx.DrawLine(XPens.Black, new XPoint(dLeftPos, dHeightOffset), new XPoint(dRightPos, dHeightOffset));

			// The larger 30-point gaps before and after the reading row set the measurement apart
			// from the header and footer blocks.
			dHeightOffset += 30;

			double dPointsHeight = smallerFont.Height;

			gfx.DrawString(sHighPressureTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dPointsHeight), XStringFormats.CenterLeft);
			// The value field is drawn as is, so any units must already be part of the string.
			gfx.DrawString(sHighPressureReadingCurrentUnits == null ? "" : sHighPressureReadingCurrentUnits, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dPointsHeight), XStringFormats.CenterRight);

			dHeightOffset += dPointsHeight;

			dHeightOffset += 30;

			gfx.DrawLine(XPens.Black, new XPoint(dLeftPos, dHeightOffset), new XPoint(dRightPos, dHeightOffset));

			dHeightOffset += 5;

			// Only the GPS location line depends on a test. The accuracy line and the app-location
			// line are always drawn, even when their text is empty.
			if (sGPSLocation != "")
			{
				double dGPSReadingHeight = smallerFont.Height;

				gfx.DrawString(sGPSLocation == null ? "" : sGPSLocation, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dGPSReadingHeight), XStringFormats.Center);

				dHeightOffset += dGPSReadingHeight;
			}

			double dGPSAccuracyHeight = smallerFont.Height;

			gfx.DrawString(sGPSAccuracy == null ? "" : sGPSAccuracy, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dGPSAccuracyHeight), XStringFormats.Center);

			dHeightOffset += dGPSAccuracyHeight;

			double dmCAccuracyHeight = smallerFont.Height;

			// sAppLocation has no null test, but C# string concatenation treats null as empty, so
			// a null location prints as the title followed by ": ".
			gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dmCAccuracyHeight), XStringFormats.Center);

			dHeightOffset += dmCAccuracyHeight;

			// A closing rule with 5 points above and below ends the page block.
			dHeightOffset += 5;
			gfx.DrawLine(XPens.Black, new XPoint(dLeftPos, dHeightOffset), new XPoint(dRightPos, dHeightOffset));
			dHeightOffset += 5;
		}

		/// <summary>
		/// Builds an HTML fragment with the same section order as the PDF: device type, identifier
		/// rows, report title, the four thermo-hygrometer readings, then the location footer. Each
		/// label/value row puts the value in a span floated right so it lines up at the right edge.
		/// Null fields concatenate as empty text.
		/// </summary>
		public string GetSP597MiniLiveThermoHygrometerReadingReportInHtml()
		{
			string sHtml = "";

			sHtml += "<div style=\"width: 100%\">\n";
			sHtml += "<h1><center>" + sDeviceType + "</center></h1>\n";
			sHtml += "<hr>\n";
			// This uses the same exact-empty test as the PDF, so a null sJobID still produces a
			// Job ID row.
			if (sJobID != "") { sHtml += "<div>" + sJobIDTitle + ":" + "<span style=\"float:right\">" + sJobID + "</span></div>\n"; }
			sHtml += "<div>" + sReferenceIDTitle + ":" + "<span style=\"float:right\">" + sReferenceID + "</span></div>\n";
			sHtml += "<div>" + sSerialNumberTitle + ":" + "<span style=\"float:right\">" + sSerialNumber + "</span></div>\n";
			sHtml += "<div>" + sDateTimeTakenTitle + ":" + "<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n";
			sHtml += "<hr>\n";

			// The report title is bold and centred between two horizontal rules.
			sHtml += "<p><center><b>" + sLiveThermoHygrometerReportTitle + "</b></center></p>\n";

			sHtml += "<hr>\n";
			sHtml += "<div>" + sHumidityTitle + ":" + "<span style=\"float:right\">" + sHumidityReadingCurrentUnits + "</span></div>\n";
			sHtml += "<div>" + sDryBulbTemperatureTitle + ":" + "<span style=\"float:right\">" + sTemperatureReadingCurrentUnits + "</span></div>\n";
			sHtml += "<div>" + sWetBulbTemperatureTitle + ":" + "<span style=\"float:right\">" + sWetBulbTemperatureReadingCurrentUnits + "</span></div>\n";
			sHtml += "<div>" + sDewPointTemperatureTitle + ":" + "<span style=\"float:right\">" + sDewPointTemperatureReadingCurrentUnits + "</span></div>\n";
			sHtml += "<hr>\n";

			// Unlike the PDF, the GPS location div is always emitted, even when sGPSLocation is
			// empty.
			sHtml += "<div><center>" + sGPSLocation + "</center></div>\n";
			sHtml += "<div><center>" + sGPSAccuracy + "</center></div>\n";
			sHtml += "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n";
			sHtml += "<hr>\n";

			return sHtml;
		}

		/// <summary>
		/// Builds text for a 32-column printer. Dividers are exactly 32 dashes, and centred lines
		/// are padded by ReturnCenteredString with a width of 32. Rows are joined with ": " and
		/// carry no alignment.
		/// </summary>
		public string GetSP597MiniLiveThermoHygrometerReadingReportForBLEPrinter()
		{
			// The flag stays true for the whole time the text is built and is set back to false
			// only just before returning.
			bFormatTempForPrinter = true;

			string sResult = "";

			sResult +=										ReturnCenteredString(32, sDeviceType) + "\n";
			sResult +=										"--------------------------------" + "\n";
			if (sJobID != "") { sResult +=					sJobIDTitle + ": " + sJobID + "\n"; }
			sResult += 										sReferenceIDTitle + ": " + sReferenceID + "\n";
			sResult +=										sSerialNumberTitle + ": " + sSerialNumber + "\n";
			// Unlike the other rows, the date-time value goes on the line after its title.
			sResult +=										sDateTimeTakenTitle + ":" + "\n" + sDateTimeReadingTaken + "\n";
			sResult +=										"--------------------------------" + "\n";

			sResult +=										ReturnCenteredString(32, sLiveThermoHygrometerReportTitle) + "\n";

			// A blank line after this divider, and another before the next one, set the reading
			// block apart.
			sResult +=										"--------------------------------" + "\n\n";

			sResult +=										sHumidityTitle + ": " + sHumidityReadingCurrentUnits + "\n";
			sResult +=										sDryBulbTemperatureTitle + ": " + sTemperatureReadingCurrentUnits + "\n";
			sResult +=										sWetBulbTemperatureTitle + ": " + sWetBulbTemperatureReadingCurrentUnits + "\n";
			sResult +=										sDewPointTemperatureTitle + ": " + sDewPointTemperatureReadingCurrentUnits + "\n";
			
			sResult +=										"\n--------------------------------" + "\n";

			// The printer footer uses sGPSLocationForPrinter and sReportProducedWithAppLocation,
			// not the sGPSLocation and title-plus-sAppLocation pair used by the PDF, HTML and CSV
			// forms.
			sResult +=										ReturnCenteredString(32, sGPSLocationForPrinter) + "\n";
			sResult +=										ReturnCenteredString(32, sGPSAccuracy) + "\n";
			sResult +=										ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n";
			sResult +=										"--------------------------------" + "\n";

			// Three trailing newlines end the printed text.
			sResult +=										"\n\n\n";

			bFormatTempForPrinter = false;

			return sResult;
		}

		/// <summary>
		/// Appends CSV lines to the caller's builder without clearing it, so earlier content is
		/// kept and repeated calls add more copies. Fields are joined with a bare comma and are not
		/// quoted, so a comma inside a title or value becomes an extra column.
		/// </summary>
		public void CreateSP597MiniLiveThermoHygrometerReportCSV(StringBuilder asbOutput)
		{
			asbOutput.AppendLine(sDeviceType);
			asbOutput.AppendLine("");
			// Same exact-empty rule: a null sJobID writes the title followed by a comma and
			// nothing after it.
			if (sJobID != "") { asbOutput.AppendLine(sJobIDTitle + "," + sJobID); }
			asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
			asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
			asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
			asbOutput.AppendLine("");
			
			// Empty AppendLine calls here and below write blank lines that separate the header,
			// title, readings and footer sections.
			asbOutput.AppendLine(sLiveThermoHygrometerReportTitle == null ? "" : sLiveThermoHygrometerReportTitle);
			
			asbOutput.AppendLine("");
			
			// Each reading becomes one two-column line, title then value, in the same order as the
			// PDF and HTML forms.
			asbOutput.AppendLine(sHumidityTitle + "," + sHumidityReadingCurrentUnits);
			asbOutput.AppendLine(sDryBulbTemperatureTitle + "," + sTemperatureReadingCurrentUnits);
			asbOutput.AppendLine(sWetBulbTemperatureTitle + "," + sWetBulbTemperatureReadingCurrentUnits);
			asbOutput.AppendLine(sDewPointTemperatureTitle + "," + sDewPointTemperatureReadingCurrentUnits);
			
			asbOutput.AppendLine("");

			// Only the title and the two GPS lines are null-guarded. The concatenated lines are
			// safe anyway, because concatenating null yields empty text.
			asbOutput.AppendLine(sGPSLocation == null ? "" : sGPSLocation);
			asbOutput.AppendLine(sGPSAccuracy == null ? "" : sGPSAccuracy);
			asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
		}

		/// <summary>
		/// Uses the same layout and offset arithmetic as the high-pressure page, but the reading
		/// block has four rows (humidity, dry bulb, wet bulb, dew point) stacked with no gap
		/// between them.
		/// </summary>
		public void CreateSP597MiniLiveThermoHygrometerReportPDF(ref XGraphics gfx, PdfPage page)
		{
			string sSystemDefaultFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

			// Just leave a little top margin...

			double dHeightOffset = 0;

			// Prepare the fonts...

			XFont smallerFont = new XFont(sSystemDefaultFont, 20, XFontStyle.Regular);
			XFont smallerBoldFont = new XFont(sSystemDefaultFont, 20, XFontStyle.Bold);
			XFont smallerItalicFont = new XFont(sSystemDefaultFont, 20, XFontStyle.Italic);
			XFont deviceTypeFont = new XFont(sSystemDefaultFont, 50, XFontStyle.Bold);

			// Prepare border around the complete page...

			double dBorderSize = (double)page.Width / 100;

			// Same margin rule: 10 percent of the page width on each side.
			double dLeftPos = dBorderSize * 10;
			double dRightPos = (double)page.Width - (dBorderSize * 10);

			double dTextBoxRectWidth = dRightPos - dLeftPos;

			// Print device type in the center...

			double dDeviceTypeHeight = 0;

			dHeightOffset += 15;

			dDeviceTypeHeight = deviceTypeFont.Height;

			gfx.DrawString(sDeviceType == null ? "" : sDeviceType, deviceTypeFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dDeviceTypeHeight), XStringFormats.Center);

			dHeightOffset += dDeviceTypeHeight;

			dHeightOffset += 15;

			gfx.DrawLine(XPens.Black, new XPoint(dLeftPos, dHeightOffset), new XPoint(dRightPos, dHeightOffset));

			dHeightOffset += 5;

			// The Job ID row again depends on sJobID being exactly "". When it is skipped, all
			// later rows move up by one row height.
			if (sJobID != "")
			{
				double dJobIDHeight = smallerFont.Height;

				gfx.DrawString(sJobIDTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dJobIDHeight), XStringFormats.CenterLeft);
				gfx.DrawString(sJobID == null ? "" : sJobID, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dJobIDHeight), XStringFormats.CenterRight);

				dHeightOffset += dJobIDHeight;
			}

			double dReferenceIDHeight = smallerFont.Height;

			gfx.DrawString(sReferenceIDTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dReferenceIDHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sReferenceID == null ? "" : sReferenceID, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dReferenceIDHeight), XStringFormats.CenterRight);

			dHeightOffset += dReferenceIDHeight;

			double dSerialNumberHeight = smallerFont.Height;

			gfx.DrawString(sSerialNumberTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dSerialNumberHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sSerialNumber == null ? "" : sSerialNumber, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dSerialNumberHeight), XStringFormats.CenterRight);

			dHeightOffset += dSerialNumberHeight;

			double dDateTimeTakenHeight = smallerFont.Height;

			gfx.DrawString(sDateTimeTakenTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dDateTimeTakenHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sDateTimeReadingTaken == null ? "" : sDateTimeReadingTaken, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dDateTimeTakenHeight), XStringFormats.CenterRight);

			dHeightOffset += dDateTimeTakenHeight;

			dHeightOffset += 5;

			gfx.DrawLine(XPens.Black, new XPoint(dLeftPos, dHeightOffset), new XPoint(dRightPos, dHeightOffset));

			dHeightOffset += 15;

			double dReportTitleHeight = smallerFont.Height;

			gfx.DrawString(sLiveThermoHygrometerReportTitle == null ? "" : sLiveThermoHygrometerReportTitle, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dReportTitleHeight), XStringFormats.Center);

			dHeightOffset += dReportTitleHeight;

			dHeightOffset += 15;

			gfx.DrawLine(XPens.Black, new XPoint(dLeftPos, dHeightOffset), new XPoint(dRightPos, dHeightOffset));

			// The 30-point gaps here and after the dew point row frame the four reading rows as a
			// single group.
			dHeightOffset += 30;
			
			double dHumidityHeight = smallerFont.Height;

			gfx.DrawString(sHumidityTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dHumidityHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sHumidityReadingCurrentUnits == null ? "" : sHumidityReadingCurrentUnits, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dHumidityHeight), XStringFormats.CenterRight);

			dHeightOffset += dHumidityHeight;

			double dDryBulbTemperatureHeight = smallerFont.Height;

			gfx.DrawString(sDryBulbTemperatureTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dDryBulbTemperatureHeight), XStringFormats.CenterLeft);
			// The dry-bulb row shows sTemperatureReadingCurrentUnits; no field has a dry-bulb
			// name.
			gfx.DrawString(sTemperatureReadingCurrentUnits == null ? "" : sTemperatureReadingCurrentUnits, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dDryBulbTemperatureHeight), XStringFormats.CenterRight);

			dHeightOffset += dDryBulbTemperatureHeight;

			double dWetBulbTemperatureHeight = smallerFont.Height;

			gfx.DrawString(sWetBulbTemperatureTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dWetBulbTemperatureHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sWetBulbTemperatureReadingCurrentUnits == null ? "" : sWetBulbTemperatureReadingCurrentUnits, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dWetBulbTemperatureHeight), XStringFormats.CenterRight);

			dHeightOffset += dWetBulbTemperatureHeight;

			double dDewPointTemperatureHeight = smallerFont.Height;

			gfx.DrawString(sDewPointTemperatureTitle + ":", smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dDewPointTemperatureHeight), XStringFormats.CenterLeft);
			gfx.DrawString(sDewPointTemperatureReadingCurrentUnits == null ? "" : sDewPointTemperatureReadingCurrentUnits, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dDewPointTemperatureHeight), XStringFormats.CenterRight);

			dHeightOffset += dDewPointTemperatureHeight;

			dHeightOffset += 30;

			gfx.DrawLine(XPens.Black, new XPoint(dLeftPos, dHeightOffset), new XPoint(dRightPos, dHeightOffset));

			dHeightOffset += 5;

			// As on the high-pressure page, only the GPS location line can be left out. Accuracy
			// and app location are always drawn.
			if (sGPSLocation != "")
			{
				double dGPSReadingHeight = smallerFont.Height;

				gfx.DrawString(sGPSLocation == null ? "" : sGPSLocation, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dGPSReadingHeight), XStringFormats.Center);

				dHeightOffset += dGPSReadingHeight;
			}

			double dGPSAccuracyHeight = smallerFont.Height;

			gfx.DrawString(sGPSAccuracy == null ? "" : sGPSAccuracy, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dGPSAccuracyHeight), XStringFormats.Center);

			dHeightOffset += dGPSAccuracyHeight;

			double dmCAccuracyHeight = smallerFont.Height;

			gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, smallerFont, XBrushes.Black, new XRect(dLeftPos, dHeightOffset, dTextBoxRectWidth, dmCAccuracyHeight), XStringFormats.Center);

			dHeightOffset += dmCAccuracyHeight;

			dHeightOffset += 5;
			gfx.DrawLine(XPens.Black, new XPoint(dLeftPos, dHeightOffset), new XPoint(dRightPos, dHeightOffset));
			dHeightOffset += 5;
		}

		/// <summary>
		/// Builds the logger HTML fragment: the common header, then temperature and humidity
		/// summary rows, then a table of every sub-reading, then the location footer.
		/// </summary>
		public string GetSP597MiniLoggerThermoHygrometerReadingReportInHtml()
		{
			string sHtml = "";

			sHtml += "<div style=\"width: 100%\">\n";
			sHtml += "<h1><center>" + sDeviceType + "</center></h1>\n";
			sHtml += "<hr>\n";
			if (sJobID != "") { sHtml += "<div>" + sJobIDTitle + ":" + "<span style=\"float:right\">" + sJobID + "</span></div>\n"; }
			sHtml += "<div>" + sReferenceIDTitle + ":" + "<span style=\"float:right\">" + sReferenceID + "</span></div>\n";
			sHtml += "<div>" + sSerialNumberTitle + ":" + "<span style=\"float:right\">" + sSerialNumber + "</span></div>\n";
			sHtml += "<div>" + sDateTimeTakenTitle + ":" + "<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n";
			sHtml += "<hr>\n";

			sHtml += "<p><center><b>" + sLoggerThermoHygrometerReportTitle + "</b></center></p>\n";

			sHtml += "<hr>\n";

			// The font size is given as a percentage from iHtmlMediumFontSizePercentage. The
			// bracketed part after each min or max title is the time that extreme was taken.
			sHtml +=		string.Format("<div style=\"font-size:{0}%\">{1} ({2}):", iHtmlMediumFontSizePercentage, sLoggerMinTemperatureReadingTitle, sDateTimeLoggerMinReadingTaken) +
							"<span style=\"float:right\">" + sLoggerMinTemperatureReadingCurrentUnits + "</span></div>\n";

			sHtml +=		string.Format("<div style=\"font-size:{0}%\">{1} ({2}):", iHtmlMediumFontSizePercentage, sLoggerMaxTemperatureReadingTitle, sDateTimeLoggerMaxReadingTaken) +
							"<span style=\"float:right\">" + sLoggerMaxTemperatureReadingCurrentUnits + "</span></div>\n";

			// The average rows show sLoggerAverageCount in brackets instead of a time. The rule
			// after this row closes the temperature group.
			sHtml +=		string.Format("<div style=\"font-size:{0}%\">{1} ({2}):", iHtmlMediumFontSizePercentage, sLoggerAverageTemperatureReadingTitle, sLoggerAverageCount) +
							"<span style=\"float:right\">" + sLoggerAverageTemperatureReadingCurrentUnits + "</span></div>\n" + "<hr>\n\n";

			// The humidity extremes use the separate Reading2 timestamps, so humidity min and max
			// can show times that differ from the temperature ones.
			sHtml +=		string.Format("<div style=\"font-size:{0}%\">{1} ({2}):", iHtmlMediumFontSizePercentage, sLoggerMinHumidityReadingTitle, sDateTimeLoggerMinReading2Taken) +
							"<span style=\"float:right\">" + sLoggerMinHumidityReadingCurrentUnits + "</span></div>\n";

			sHtml +=		string.Format("<div style=\"font-size:{0}%\">{1} ({2}):", iHtmlMediumFontSizePercentage, sLoggerMaxHumidityReadingTitle, sDateTimeLoggerMaxReading2Taken) +
							"<span style=\"float:right\">" + sLoggerMaxHumidityReadingCurrentUnits + "</span></div>\n";

			sHtml +=		string.Format("<div style=\"font-size:{0}%\">{1} ({2}):", iHtmlMediumFontSizePercentage, sLoggerAverageHumidityReadingTitle, sLoggerAverageCount) +
							"<span style=\"float:right\">" + sLoggerAverageHumidityReadingCurrentUnits + "</span></div>\n" + "<hr>\n";

			// The table uses the smaller font-size percentage. Its headers are date-time,
			// temperature and humidity, and the two measurement headers carry the units, which is
			// why the cells use the NoUnits helpers.
			sHtml +=		string.Format("<table style=\"font-size:{0}%; text-align: center; width: 100%;\"\n", iHtmlSmallFontSizePercentage) +
							"<tr>\n" +
							"<th>" + sDateTimeTakenTitle + "</th>\n" +
							"<th>" + sTemperatureWithUnitsTitle + "</th>\n" +
							"<th>" + sHumidityWithUnitsTitle + "</th>\n" +
							"</tr>\n";

			// Writes one row per sub-reading in list order. An empty list leaves a header-only
			// table. A null currentReading or a null subReadings list makes the foreach throw.
			foreach (SubReadingModel thisSubReading in currentReading.subReadings)
			{
				sHtml +=		"<tr>\n" +
								"<td>" + GetSubReadingDateTimeTaken(thisSubReading) + "</td>\n" +
								"<td>" + GetSubReadingTemperatureNoUnits(thisSubReading) + "</td>\n" +
								"<td>" + GetSubReadingHumidityNoUnits(thisSubReading) + "</td>\n" +
								"</tr>\n";
			}

			sHtml +=		"</table>\n" + "<hr>\n";

			sHtml += "<div><center>" + sGPSLocation + "</center></div>\n";
			sHtml += "<div><center>" + sGPSAccuracy + "</center></div>\n";
			sHtml += "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n";
			sHtml += "<hr>\n";

			return sHtml;
		}

		/// <summary>
		/// Printer form of the logger report. The summary lines go first, then each sub-reading
		/// prints as three label lines followed by a blank line rather than as a table row.
		/// </summary>
		public string GetSP597MiniLoggerThermoHygrometerReadingReportForBLEPrinter()
		{
			bFormatTempForPrinter = true;

			string sResult = "";

			sResult +=										ReturnCenteredString(32, sDeviceType) + "\n";
			sResult +=										"--------------------------------" + "\n";

			// Same exact-empty Job ID test as the other forms.
			if (sJobID != "")								{ sResult += sJobIDTitle + ": " + sJobID + "\n"; }

			sResult +=				sReferenceIDTitle + ": " + sReferenceID + "\n" +
				sSerialNumberTitle + ": " + sSerialNumber + "\n" +
					sDateTimeTakenTitle + ":" + "\n" + sDateTimeReadingTaken + "\n";

			sResult +=						"--------------------------------\n";

			sResult += ReturnCenteredString(32, sLoggerThermoHygrometerReportTitle) + "\n";

			sResult +=						"--------------------------------\n";

			// A single expression builds all six summary lines. The doubled newline after the
			// temperature average puts a blank line between the temperature and humidity groups.
			sResult +=			sLoggerMinTemperatureReadingTitle + " (" + sDateTimeLoggerMinReadingTaken + ")" + ": " + sLoggerMinTemperatureReadingCurrentUnits + "\n" +
				sLoggerMaxTemperatureReadingTitle + " (" + sDateTimeLoggerMaxReadingTaken + ")" + ": " + sLoggerMaxTemperatureReadingCurrentUnits + "\n" +
				sLoggerAverageTemperatureReadingTitle + " (" + sLoggerAverageCount + ")" + ": " + sLoggerAverageTemperatureReadingCurrentUnits + "\n\n" +
				
				sLoggerMinHumidityReadingTitle + " (" + sDateTimeLoggerMinReading2Taken + ")" + ": " + sLoggerMinHumidityReadingCurrentUnits + "\n" +
				sLoggerMaxHumidityReadingTitle + " (" + sDateTimeLoggerMaxReading2Taken + ")" + ": " + sLoggerMaxHumidityReadingCurrentUnits + "\n" +
				sLoggerAverageHumidityReadingTitle + " (" + sLoggerAverageCount + ")" + ": " + sLoggerAverageHumidityReadingCurrentUnits + "\n";

			sResult +=			"--------------------------------\n\n";

			// The printout grows by four lines per sub-reading. For example, 10 logged readings
			// add 40 lines before the footer.
			foreach (SubReadingModel thisSubReading in currentReading.subReadings)
			{
				sResult +=      sDateTimeTakenTitle + ": " + GetSubReadingDateTimeTaken(thisSubReading) + "\n";
				sResult +=      sTemperatureWithUnitsTitle + ": " + GetSubReadingTemperatureNoUnits(thisSubReading) + "\n";
				sResult +=      sHumidityWithUnitsTitle + ": " + GetSubReadingHumidityNoUnits(thisSubReading) + "\n";

				sResult +=		"\n";
			}

			sResult +=			"--------------------------------\n";
			sResult +=			ReturnCenteredString(32, sGPSLocationForPrinter) + "\n";
			sResult +=			ReturnCenteredString(32, sGPSAccuracy) + "\n";
			sResult +=			ReturnCenteredString(32, sReportProducedWithAppLocation) + "\n";
			sResult +=			"--------------------------------\n";
			sResult +=			"\n\n\n";

			// The flag is set back to false only here, after the sub-reading helpers have run
			// while it was still true.
			bFormatTempForPrinter = false;

			return sResult;
		}

		/// <summary>
		/// Appends the logger CSV to the caller's builder. The summary lines come first, then a
		/// three-column header line, then one line per sub-reading, then the location footer.
		/// </summary>
		public void CreateSP597MiniLoggerLiveThermoHygrometerReportCSV(StringBuilder asbOutput)
		{
			asbOutput.AppendLine(sDeviceType);
			asbOutput.AppendLine("");
			if (sJobID != "") { asbOutput.AppendLine(sJobIDTitle + "," + sJobID); }
			asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
			asbOutput.AppendLine(sSerialNumberTitle + "," + sSerialNumber);
			asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
			asbOutput.AppendLine("");
			
			asbOutput.AppendLine(sLoggerThermoHygrometerReportTitle == null ? "" : sLoggerThermoHygrometerReportTitle);
			
			asbOutput.AppendLine("");

			// Each summary line puts the title and its bracketed time or count in the first column
			// and the value in the second.
			asbOutput.AppendLine(sLoggerMinTemperatureReadingTitle + " (" + sDateTimeLoggerMinReadingTaken + ")" + "," + sLoggerMinTemperatureReadingCurrentUnits);
			asbOutput.AppendLine(sLoggerMaxTemperatureReadingTitle + " (" + sDateTimeLoggerMaxReadingTaken + ")" + "," + sLoggerMaxTemperatureReadingCurrentUnits);
			asbOutput.AppendLine(sLoggerAverageTemperatureReadingTitle + " (" + sLoggerAverageCount + ")" + "," + sLoggerAverageTemperatureReadingCurrentUnits);

			asbOutput.AppendLine("");

			asbOutput.AppendLine(sLoggerMinHumidityReadingTitle + " (" + sDateTimeLoggerMinReading2Taken + ")" + "," + sLoggerMinHumidityReadingCurrentUnits);
			asbOutput.AppendLine(sLoggerMaxHumidityReadingTitle + " (" + sDateTimeLoggerMaxReading2Taken + ")" + "," + sLoggerMaxHumidityReadingCurrentUnits);
			asbOutput.AppendLine(sLoggerAverageHumidityReadingTitle + " (" + sLoggerAverageCount + ")" + "," + sLoggerAverageHumidityReadingCurrentUnits);

			asbOutput.AppendLine("");

			// The header order (date-time, temperature, humidity) must match the field order
			// written for each sub-reading below.
			asbOutput.AppendLine(sDateTimeTakenTitle + "," + sTemperatureWithUnitsTitle + "," + sHumidityWithUnitsTitle);

			foreach (SubReadingModel thisSubReading in currentReading.subReadings)
			{
				// Each line joins the three helper results with bare commas. If any formatted
				// value contains a comma, that row ends up with more than three columns.
				asbOutput.AppendLine(GetSubReadingDateTimeTaken(thisSubReading) + "," + GetSubReadingTemperatureNoUnits(thisSubReading) + "," + GetSubReadingHumidityNoUnits(thisSubReading));
			}

			asbOutput.AppendLine("");

			// The footer matches the live CSV: location, accuracy, then the app-location title and
			// value as two columns.
			asbOutput.AppendLine(sGPSLocation == null ? "" : sGPSLocation);
			asbOutput.AppendLine(sGPSAccuracy == null ? "" : sGPSAccuracy);
			asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
		}
	}
}
