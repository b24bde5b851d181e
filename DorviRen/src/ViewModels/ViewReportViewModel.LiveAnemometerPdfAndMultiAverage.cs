/*
 * Builds one reading's report in four forms: a PdfSharp page for live anemometer readings, and
 * HTML, 32-column printer text and CSV for volume-flow multi-average readings. Every method reads
 * shared view-model state: header strings such as sDeviceType, sJobID and the title strings, plus
 * currentReading with its duct geometry and flow enums. That state must be filled in before any of
 * them is called. The PDF method moves a running vertical cursor down the page and hands gfx,
 * document and the cursor by ref to CheckIfNewPageNeeded, so the callee can change all three. All
 * four forms show width and height for rectangular ducts and diameter for any other geometry.
 */
using System.Text;
using System.Linq;
using Xamarin.Forms;
using System.ComponentModel;

using GalaSoft.MvvmLight.Command;

using SkiaSharp;
using Dropbox.Api.Files;

using System.IO.Compression;

using PdfSharp.Pdf;
using PdfSharp.Drawing;

using DorviRen.Resources.Enums;

using DorviRen.Interfaces;
using DorviRen.Models;

namespace DorviRen.ViewModels {
	public partial class ViewReportViewModel : BaseViewModel {
		//https://forums.xamarin.com/discussion/48836/pdfsharp-is-pdfsharp-supported-by-xamarin
		public void CreateSP555OrSP565MiniLiveAnemometerReportPDF( ref PdfDocument document, ref XGraphics gfx, PdfPage page ) {
			// All fonts share the platform's default family from the dependency service. Sizes are
			// 12 for table text, 18 for header and footer rows and 48 bold for the title; each
			// row's height comes from its font's Height.
			string sFontFamilyName = Xamarin.Forms.DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
			XFont normalFont = new XFont( sFontFamilyName, 12 );
			XFont normalFontBold = new XFont( sFontFamilyName, 12, XFontStyle.Bold );
			XFont normalFontItalic = new XFont( sFontFamilyName, 12, XFontStyle.Italic );
			XFont headerFont = new XFont( sFontFamilyName, 18 );
			XFont headerFontBold = new XFont( sFontFamilyName, 18, XFontStyle.Bold );
			XFont headerFontItalic = new XFont( sFontFamilyName, 18, XFontStyle.Italic );
			XFont titleFont = new XFont( sFontFamilyName, 48, XFontStyle.Bold );

			// constants for calculating page layout
			double yPoint = 0, PAGE_X = 0, PAGE_Y = ((double)page.Height / 100) * 3, PAGE_MAX_Y = (double)page.Height - ((double)page.Height / 100) * 3,
				HEIGHT_BUFFER = (double)page.Height / 100, WIDTH_BUFFER = (double)page.Width / 100, PAGE_X_BUFFER = ((double)page.Width / 100) * 10, PAGE_MAX_X = (double)page.Width - ((double)page.Width / 100) * 10,
				CONTENT_WIDTH = PAGE_MAX_X - PAGE_X_BUFFER, defaultReportFont_Height = 0, headerFont_Height = 0, CONTENT_COLUMN_WIDTH = 0,
				yPointForBackgroundRect = 0, xPointForBackgroundRect = 0, ScaleFactor = 0;

			// page header: device type, job ID (if present), reference ID, serial number and date/time
			defaultReportFont_Height = titleFont.Height;
			// PAGE_X is used as the y coordinate of every row, so it acts as the vertical cursor.
			// It starts at 0, so the title sits at the very top rather than at PAGE_Y. Margins are
			// 10% of page width: a 612-point page gives PAGE_X_BUFFER 61.2, PAGE_MAX_X 550.8 and
			// CONTENT_WIDTH 489.6.
			gfx.DrawString( sDeviceType ?? "", titleFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
			// Moves the cursor below the title, then leaves a 15-point gap before the rule.
			PAGE_X += defaultReportFont_Height;
			PAGE_X += 15;

			// Rules span the content width at the current cursor and take no height themselves, so
			// a fixed gap is added after each one.
			gfx.DrawLine( XPens.Black, new XPoint( PAGE_X_BUFFER, PAGE_X ), new XPoint( PAGE_MAX_X, PAGE_X ) );
			PAGE_X += 5;

			// A null sJobID still passes this check, and the ?? below then draws an empty value
			// beside the label.
			if( sJobID != "" ) {
				defaultReportFont_Height = headerFont.Height;
				// Label and value share one rectangle, left- and right-aligned, so they appear on
				// the same line at opposite margins.
				gfx.DrawString( sJobIDTitle + ":", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.CenterLeft );
				gfx.DrawString( sJobID ?? "", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.CenterRight );
				PAGE_X += defaultReportFont_Height;
			}

			// The height is re-read before every row, because the previous block may have left a
			// different font's height in this variable.
			defaultReportFont_Height = headerFont.Height;
			gfx.DrawString( sReferenceIDTitle + ":", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.CenterLeft );
			gfx.DrawString( sReferenceID ?? "", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.CenterRight );
			PAGE_X += defaultReportFont_Height;

			defaultReportFont_Height = headerFont.Height;
			gfx.DrawString( sSerialNumberTitle + ":", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.CenterLeft );
			gfx.DrawString( sSerialNumber ?? "", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.CenterRight );
			PAGE_X += defaultReportFont_Height;

			defaultReportFont_Height = headerFont.Height;
			gfx.DrawString( sDateTimeTakenTitle + ":", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.CenterLeft );
			gfx.DrawString( sDateTimeReadingTaken ?? "", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.CenterRight );
			PAGE_X += defaultReportFont_Height;

			// Small gap and a horizontal rule to divide top section from the report data
			PAGE_X += 5;
			gfx.DrawLine( XPens.Black, new XPoint( PAGE_X_BUFFER, PAGE_X ), new XPoint( PAGE_MAX_X, PAGE_X ) );
			PAGE_X += 15;

			defaultReportFont_Height = headerFont.Height;
			// Report title, centred between two rules, each with 15-point gaps around it.
			gfx.DrawString( sLiveAnemometerReportTitle ?? "", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
			PAGE_X += defaultReportFont_Height;

			// Small gap and a horizontal rule to end the header content
			PAGE_X += 15;
			gfx.DrawLine( XPens.Black, new XPoint( PAGE_X_BUFFER, PAGE_X ), new XPoint( PAGE_MAX_X, PAGE_X ) );
			PAGE_X += 15;

			// rectangular ducts use width & height instead of diameter
			if( currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR ) {
				// Rectangular ducts need four columns (shape, width, height, flow). With
				// CONTENT_WIDTH 489.6, each column is 122.4 points wide.
				CONTENT_COLUMN_WIDTH = CONTENT_WIDTH / 4;

				yPointForBackgroundRect = PAGE_X;
				defaultReportFont_Height = normalFontBold.Height;

				// xPointForBackgroundRect is the running column x: it is reset to the left margin,
				// then stepped by one column width per cell.
				xPointForBackgroundRect = PAGE_X_BUFFER;
				gfx.DrawString( sDuctGeomtryTitle ?? "", normalFontBold, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect = PAGE_X_BUFFER + CONTENT_COLUMN_WIDTH;
				gfx.DrawString( sDuctWidthWithUnitsTitle ?? "", normalFontBold, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect += CONTENT_COLUMN_WIDTH;
				gfx.DrawString( sDuctHeightWithUnitsTitle ?? "", normalFontBold, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect += CONTENT_COLUMN_WIDTH;
				gfx.DrawString( sDuctFlowTitle ?? "", normalFontBold, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				// The cursor moves only after a full row, because all cells in a row share the
				// same y.
				PAGE_X += defaultReportFont_Height;

				// The value row uses the regular font under the bold headings. The enum cells come
				// from Description() on the reading's geometry and flow.
				defaultReportFont_Height = normalFont.Height;
				xPointForBackgroundRect = PAGE_X_BUFFER;
				gfx.DrawString( currentReading.enumDuctGeometry.Description() ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect = PAGE_X_BUFFER + CONTENT_COLUMN_WIDTH;
				gfx.DrawString( sDuctWidthNoUnits ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect += CONTENT_COLUMN_WIDTH;
				gfx.DrawString( sDuctHeightNoUnits ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect += CONTENT_COLUMN_WIDTH;
				gfx.DrawString( currentReading.enumDuctFlow.Description() ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				PAGE_X += defaultReportFont_Height;
			} else {
				// Any geometry other than rectangular gets three columns (shape, diameter, flow).
				// With CONTENT_WIDTH 489.6, each is 163.2 points wide.
				CONTENT_COLUMN_WIDTH = CONTENT_WIDTH / 3;

				yPointForBackgroundRect = PAGE_X;
				defaultReportFont_Height = normalFontBold.Height;

				xPointForBackgroundRect = PAGE_X_BUFFER;
				gfx.DrawString( sDuctGeomtryTitle ?? "", normalFontBold, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect = PAGE_X_BUFFER + CONTENT_COLUMN_WIDTH;
				gfx.DrawString( sDuctDiameterWithUnitsTitle ?? "", normalFontBold, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect += CONTENT_COLUMN_WIDTH;
				gfx.DrawString( sDuctFlowTitle ?? "", normalFontBold, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				PAGE_X += defaultReportFont_Height;

				defaultReportFont_Height = normalFont.Height;
				xPointForBackgroundRect = PAGE_X_BUFFER;
				gfx.DrawString( currentReading.enumDuctGeometry.Description() ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect = PAGE_X_BUFFER + CONTENT_COLUMN_WIDTH;
				gfx.DrawString( sDuctDiameterNoUnits ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect += CONTENT_COLUMN_WIDTH;
				gfx.DrawString( currentReading.enumDuctFlow.Description() ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				PAGE_X += defaultReportFont_Height;
			}

			// Closes the duct block with a rule and leaves a larger 30-point gap before the
			// readings table.
			PAGE_X += 15;
			gfx.DrawLine( XPens.Black, new XPoint( PAGE_X_BUFFER, PAGE_X ), new XPoint( PAGE_MAX_X, PAGE_X ) );
			PAGE_X += 30;

			// The readings table always has four columns, whatever the duct shape, so the width is
			// reset here after the duct block changed it.
			CONTENT_COLUMN_WIDTH = CONTENT_WIDTH / 4;

			yPointForBackgroundRect = PAGE_X;
			defaultReportFont_Height = normalFontBold.Height;

			xPointForBackgroundRect = PAGE_X_BUFFER;
			gfx.DrawString( sDateTimeTakenTitle ?? "", normalFontBold, XBrushes.Black,
				new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
			xPointForBackgroundRect = PAGE_X_BUFFER + CONTENT_COLUMN_WIDTH;
			gfx.DrawString( sVolumeFlowWithUnitsTitle ?? "", normalFontBold, XBrushes.Black,
				new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
			xPointForBackgroundRect += CONTENT_COLUMN_WIDTH;
			gfx.DrawString( sVelocityWithUnitsTitle ?? "", normalFontBold, XBrushes.Black,
				new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
			xPointForBackgroundRect += CONTENT_COLUMN_WIDTH;
			gfx.DrawString( sTemperatureWithUnitsTitle ?? "", normalFontBold, XBrushes.Black,
				new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
			PAGE_X += defaultReportFont_Height;

			// The row height is set once before the loop. It is both the cursor step for each row
			// and the space passed to the page check.
			defaultReportFont_Height = normalFont.Height;

			// one row per sub-reading, starting a new page when needed
			foreach( SubReadingModel subReading in currentReading.subReadings ) {
				// Cell text comes from the GetSubReading helpers for each sub-reading; a null
				// result is drawn as empty. If there are no sub-readings, only the heading row is
				// drawn.
				xPointForBackgroundRect = PAGE_X_BUFFER;
				gfx.DrawString( this.GetSubReadingDateTimeTaken( subReading ) ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect = PAGE_X_BUFFER + CONTENT_COLUMN_WIDTH;
				gfx.DrawString( this.GetSubReadingVolumeFlowNoUnits( subReading ) ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect += CONTENT_COLUMN_WIDTH;
				gfx.DrawString( this.GetSubReadingVelocityNoUnits( subReading ) ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				xPointForBackgroundRect += CONTENT_COLUMN_WIDTH;
				gfx.DrawString( this.GetSubReadingTemperatureNoUnits( subReading ) ?? "", normalFont, XBrushes.Black,
					new XRect( xPointForBackgroundRect, PAGE_X, CONTENT_COLUMN_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				PAGE_X += defaultReportFont_Height;

				// Runs after each row is drawn, with that row's height, the page's top and bottom
				// limits and the cursor by ref. The next row then uses whatever gfx and cursor the
				// call leaves behind.
				CheckIfNewPageNeeded( ref gfx, ref document, defaultReportFont_Height, PAGE_Y, PAGE_MAX_Y, ref PAGE_X );
			}

			defaultReportFont_Height = headerFont.Height;

			double dTotalHeaderAndBufferHeight;
			// Space reserved for the whole footer so it is not split across pages: 30 + 5 + 5 + 5
			// plus three header-row heights. With a header height of 20 that is 105 points. All
			// three rows are counted even when the GPS location row is skipped.
			dTotalHeaderAndBufferHeight = 30 /* the space between the table and the footer line */ + 5 /* the gap below the footer line */ + defaultReportFont_Height /* the GPS location value */
				+ defaultReportFont_Height /* the GPS accuracy value */ + defaultReportFont_Height /* the app location value */ + 5 /* the gap between the value above and the line below it */
				+ 5;                                                                                                                                                                                                 /* the gap between the line and the bottom of the page */

			// check to see if a new page is needed to fit the footer on the report
			CheckIfNewPageNeeded( ref gfx, ref document, dTotalHeaderAndBufferHeight, PAGE_Y, PAGE_MAX_Y, ref PAGE_X );

			// This 30-point gap is the first term of the reserved footer height, so the two must
			// change together.
			PAGE_X += 30;
			gfx.DrawLine( XPens.Black, new XPoint( PAGE_X_BUFFER, PAGE_X ), new XPoint( PAGE_MAX_X, PAGE_X ) );
			PAGE_X += 5;

			// add footer content to report
			if( sGPSLocation != "" ) {
				// The GPS location row is drawn only when the string isn't empty. The accuracy and
				// app-location rows below are always drawn.
				defaultReportFont_Height = headerFont.Height;
				gfx.DrawString( sGPSLocation ?? "", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
				PAGE_X += defaultReportFont_Height;
			}

			defaultReportFont_Height = headerFont.Height;
			gfx.DrawString( sGPSAccuracy ?? "", headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ), XStringFormats.Center );
			PAGE_X += defaultReportFont_Height;

			defaultReportFont_Height = headerFont.Height;
			// Concatenating a null sAppLocation yields just the title and ": ", so no ?? is needed
			// here.
			gfx.DrawString( sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, headerFont, XBrushes.Black, new XRect( PAGE_X_BUFFER, PAGE_X, CONTENT_WIDTH, defaultReportFont_Height ),
				XStringFormats.Center );
			PAGE_X += defaultReportFont_Height;

			// The closing rule matches the final 5 + 5 points counted in the reserved footer
			// height.
			PAGE_X += 5;
			gfx.DrawLine( XPens.Black, new XPoint( PAGE_X_BUFFER, PAGE_X ), new XPoint( PAGE_MAX_X, PAGE_X ) );
			PAGE_X += 5;
			// end footer content for report
		}

		/// <summary>
		/// Returns an HTML fragment built by concatenation. Unlike the PDF, it shows the three
		/// averages and a note rather than one row per sub-reading.
		/// </summary>
		public string GetSP555OrSP565MiniVolumeFlowMultiAverageReadingReportInHtml() {
			string sReportText = "<div style=\"width: 100%\">\n" + "<h1><center>" + sDeviceType + "</center></h1>\n" + "<hr>\n";

			// get Job ID if present
			if( sJobID != "" ) {
				// Job ID row only when sJobID isn't empty. The float:right span pushes the value
				// to the right edge, as the PDF does with right alignment.
				sReportText += "<div>" + sJobIDTitle + ":" + "<span style=\"float:right\">" + sJobID + "</span>" + "</div>\n";
			}

			sReportText += "<div>" + sReferenceIDTitle + ":" + "<span style=\"float:right\">" + sReferenceID + "</span>" + "</div>\n" + "<div>" + sSerialNumberTitle + ":" + "<span style=\"float:right\">" + sSerialNumber +
				"</span>" + "</div>\n" + "<div>" + sDateTimeTakenTitle + ":" + "<span style=\"float:right\">" + sDateTimeReadingTaken + "</span>" + "</div>\n" + "<hr>\n" + "<p>" + "<center>" +
				"<b>" + sVolumeFlowMultiAverageReportTitle + "</b>" + "</center>" + "</p>\n" + "<hr>\n";

			// duct shape column
			if( currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR ) {
				// Rectangular ducts get a four-column table with width and height; other shapes
				// get three columns with diameter. Font size is iHtmlSmallFontSizePercentage
				// percent.
				sReportText += "<table style=\"font-size:" + iHtmlSmallFontSizePercentage + "%; text-align: center; width: 100%;\">\n" + "<tr>\n" + "<th>" + sDuctGeomtryTitle + "</th>\n" + "<th>" +
					sDuctWidthWithUnitsTitle + "</th>\n" + "<th>" + sDuctHeightWithUnitsTitle + "</th>\n" + "<th>" + sDuctFlowTitle + "</th>\n" + "</tr>\n" + "<tr>\n" + "<td>" +
					currentReading.enumDuctGeometry.Description() + "</td>\n" + "<td>" + sDuctWidthNoUnits + "</td>\n" + "<td>" + sDuctHeightNoUnits + "</td>\n" + "<td>" + currentReading.enumDuctFlow.Description() +
					"</td>\n" + "</tr>\n" + "</table>\n" + "<hr>\n";
			} else {
				sReportText += "<table style=\"font-size:" + iHtmlSmallFontSizePercentage + "%; text-align: center; width: 100%;\">\n" + "<tr>\n" + "<th>" + sDuctGeomtryTitle + "</th>\n" + "<th>" +
					sDuctDiameterWithUnitsTitle + "</th>\n" + "<th>" + sDuctFlowTitle + "</th>\n" + "</tr>\n" + "<tr>\n" + "<td>" + currentReading.enumDuctGeometry.Description() + "</td>\n" + "<td>" +
					sDuctDiameterNoUnits + "</td>\n" + "<td>" + currentReading.enumDuctFlow.Description() + "</td>\n" + "</tr>\n" + "</table>\n" + "<hr>\n";
			}

			// Averages in current units, each label on the left and value floated right. A centred
			// note at iHtmlXSmallFontSizePercentage percent follows.
			sReportText += "<p>" + "<div>" + sAverageVolumeFlowTitle + ":" + "<span style=\"float:right\">" + sAverageVolumeFlowReadingCurrentUnits + "</span>" + "</div>\n" + "<div>" + sAverageVelocityTitle +
				":" + "<span style=\"float:right\">" + sAverageVelocityReadingCurrentUnits + "</span>" + "</div>\n" + "<div>" + sAverageTemperatureTitle + ":" + "<span style=\"float:right\">" +
				sAverageTemperatureReadingCurrentUnits + "</span>" + "</div>\n" + "</p>" + "<div>" + "<center style=\"font-size:" + iHtmlXSmallFontSizePercentage + "%\">" + sAveragesCalculatedFromTitle +
				"</center>" + "</div>\n" + "<hr>\n";
			// Unlike the PDF, the GPS location line is always written here, even when empty.
			sReportText += "<div><center>" + sGPSLocation + "</center></div>\n" + "<div><center>" + sGPSAccuracy + "</center></div>\n" + "<div><center>" + sReportProducedWithAppLocationSetToTitle +
				": " + sAppLocation + "</center></div>\n" + "<hr>\n";

			return sReportText;
		}

		public string GetSP555OrSP565MiniVolumeFlowMultiAverageReadingReportForBLEPrinter() {
			// The flag is set for the whole build and cleared before returning, so it does not
			// stay set for later calls.
			bFormatTempForPrinter = true;
			// Lines are laid out for a 32-character printer width. ReturnCenteredString is given
			// that width for every centred line, and dashed lines separate the sections.
			string sReportText = ReturnCenteredString( 32, sDeviceType ) + "\n" + "--------------------------------\n";

			// get Job ID if present
			if( sJobID != "" ) {
				sReportText += sJobIDTitle + ": " + sJobID + "\n";
			}

			// The date label and its value are on separate lines, unlike the other label rows,
			// which keep label and value on one line.
			sReportText += sReferenceIDTitle + ": " + sReferenceID + "\n" + sSerialNumberTitle + ": " + sSerialNumber + "\n" + sDateTimeTakenTitle + ":\n" + sDateTimeReadingTaken + "\n" +
				"--------------------------------\n" + ReturnCenteredString( 32, sVolumeFlowMultiAverageReportTitle ) + "\n" + "--------------------------------\n";

			// Same geometry split as the other formats, written as one "label: value" line per
			// field.
			if( currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR ) {
				sReportText += sDuctGeomtryTitle + ": " + currentReading.enumDuctGeometry.Description() + " \n" + sDuctWidthWithUnitsTitle + ": " + sDuctWidthNoUnits + "\n" + sDuctHeightWithUnitsTitle +
				               ": " + sDuctHeightNoUnits + "\n" + sDuctFlowTitle + ": " + currentReading.enumDuctFlow.Description() + "\n";
			} else {
				sReportText += sDuctGeomtryTitle + ": " + currentReading.enumDuctGeometry.Description() + "\n" + sDuctDiameterWithUnitsTitle + ": " + sDuctDiameterNoUnits + "\n" + sDuctFlowTitle + ": " +
				               currentReading.enumDuctFlow.Description() + "\n";
			}

			// The footer uses sGPSLocationForPrinter and sReportProducedWithAppLocation, not the
			// sGPSLocation and title-plus-sAppLocation used in the PDF, HTML and CSV forms. Two
			// trailing blank lines end the text.
			sReportText += "--------------------------------\n" + "\n" + sAverageVolumeFlowTitle + ": " + sAverageVolumeFlowReadingCurrentUnits + "\n" + sAverageVelocityTitle + ": " +
				sAverageVelocityReadingCurrentUnits + "\n" + sAverageTemperatureTitle + ": " + sAverageTemperatureReadingCurrentUnits + "\n" + "\n" + ReturnCenteredString( 32, sAveragesCalculatedFromTitle ) +
				"\n" + "--------------------------------\n" + ReturnCenteredString( 32, sGPSLocationForPrinter ) + "\n" + ReturnCenteredString( 32, sGPSAccuracy ) + "\n" + ReturnCenteredString( 32, sReportProducedWithAppLocation ) +
				"\n" + "--------------------------------\n" + "\n\n";


			// Cleared before returning so the flag doesn't stay set after this report is built.
			bFormatTempForPrinter = false;

			return sReportText;
		}

		/// <summary>
		/// Appends rows to the caller's StringBuilder and returns nothing, so the caller owns the
		/// buffer and any content already in it. Rows are label,value pairs with blank lines
		/// between sections.
		/// </summary>
		public void CreateSP555OrSP565MiniVolumeFlowMultiAverageReportCSV( StringBuilder asbOutput ) {
			asbOutput.AppendLine( sDeviceType ?? "" );
			asbOutput.AppendLine( "" );

			// Job ID row only when sJobID isn't empty, matching the other formats.
			if( sJobID != "" ) {
				asbOutput.AppendLine( sJobIDTitle + "," + sJobID );
			}

			asbOutput.AppendLine( sReferenceIDTitle + "," + sReferenceID );
			asbOutput.AppendLine( sSerialNumberTitle + "," + sSerialNumber );

			asbOutput.AppendLine( sDateTimeTakenTitle + "," + sDateTimeReadingTaken );
			asbOutput.AppendLine( "" );
			asbOutput.AppendLine( sVolumeFlowMultiAverageReportTitle ?? "" );
			asbOutput.AppendLine( "" );

			// The geometry split gives rectangular ducts four rows (shape, width, height, flow)
			// and others three (shape, diameter, flow).
			if( currentReading.enumDuctGeometry == DUCTGEOMETRY.RECTANGULAR ) {
				asbOutput.AppendLine( sDuctGeomtryTitle + "," + currentReading.enumDuctGeometry.Description() );
				asbOutput.AppendLine( sDuctWidthWithUnitsTitle + "," + sDuctWidthNoUnits );
				asbOutput.AppendLine( sDuctHeightWithUnitsTitle + "," + sDuctHeightNoUnits );
				asbOutput.AppendLine( sDuctFlowTitle + "," + currentReading.enumDuctFlow.Description() );
			} else {
				asbOutput.AppendLine( sDuctGeomtryTitle + "," + currentReading.enumDuctGeometry.Description() );
				asbOutput.AppendLine( sDuctDiameterWithUnitsTitle + "," + sDuctDiameterNoUnits );
				asbOutput.AppendLine( sDuctFlowTitle + "," + currentReading.enumDuctFlow.Description() );
			}

			asbOutput.AppendLine( "" );

			// The three averages are written as label,value pairs in current units.
			asbOutput.AppendLine( sAverageVolumeFlowTitle + "," + sAverageVolumeFlowReadingCurrentUnits );
			asbOutput.AppendLine( sAverageVelocityTitle + "," + sAverageVelocityReadingCurrentUnits );
			asbOutput.AppendLine( sAverageTemperatureTitle + "," + sAverageTemperatureReadingCurrentUnits );

			asbOutput.AppendLine( "" );
			// The note is written as a single cell with no label, set off by blank lines.
			asbOutput.AppendLine( sAveragesCalculatedFromTitle ?? "" );
			asbOutput.AppendLine( "" );


			// The footer writes GPS location and accuracy as single cells, even when empty, then
			// the app-location title and value as a pair.
			asbOutput.AppendLine( sGPSLocation ?? "" );
			asbOutput.AppendLine( sGPSAccuracy ?? "" );
			asbOutput.AppendLine( sReportProducedWithAppLocationSetToTitle + "," + sAppLocation );
		}
	}
}
