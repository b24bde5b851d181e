/*
 * Produces the let-by, stabilisation and tightness report for one manometer reading, in two forms:
 * rows drawn onto a PDFsharp page, or lines appended to a CSV text buffer. Both methods build the
 * same three-way title from the reading's overall outcome. They emit the same sequence of labelled
 * rows, taking every label and formatted value from ReadingHelper. The PDF method moves a local
 * vertical cursor down the page and returns it, so the caller can keep drawing below the report.
 * The CSV method writes into a StringBuilder the caller owns and returns nothing.
 */
using GalaSoft.MvvmLight.Messaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using DorviRen.Interfaces;
using Dropbox.Api;
using Dropbox.Api.Files;
using POCO = global::DorviRen;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using DorviRen.Resources.Enums;
using Xamarin.Essentials;

namespace DorviRen.Helpers
{
    public static partial class EmailHelper
    {

        #region PDF Manometer //

        /// <summary>
        /// Draws the whole report on gfx, starting at adCurrentYCursorPosition, and returns the Y
        /// just below the final separator. Each text row advances the cursor by font.Height, and
        /// each of the eight separators advances it by 10. Without demo mode that is 26 rows, so
        /// the total advance is 26 × font.Height + 80. With demo mode there is one more row.
        /// </summary>
        public static double AddManometerLBTReportToPDF(double adCurrentYCursorPosition, ref XGraphics gfx, PdfPage page, POCO.ReadingModel reading
            , bool abSmallFont = false)
        {
            // The font family name comes from the platform's ISystemHelper registered with the
            // Xamarin DependencyService; GlobalInstance asks for the shared instance rather than a
            // new one. Only the name is taken here; the size is chosen below.
            var sFont = DependencyService.Get<ISystemHelper>(DependencyFetchTarget.GlobalInstance).GetDefaultSystemFont();

            // The size is 14 by default and 10 when abSmallFont is set. Every row height below is
            // read from font.Height, so the smaller font also makes the whole report shorter on
            // the page.
            int iFontSize = 14;
            if (abSmallFont)
            {
                iFontSize = 10;
            }
            XFont font = new XFont(sFont, iFontSize);
            // The method moves only this local copy, so the caller learns where drawing ended
            // solely from the returned value.
            double dblYCursorPosition = adCurrentYCursorPosition;

            //MARGIN
            double dblLeftLineXPosition = (page.Width / 100) * 10;
            // The margins are 10% of the page width on each side. For a page 600 wide, the left
            // edge is 60 and the right edge is 600 − 60 = 540; separator lines run between these
            // two points.
            double dblRightLineFinalEXPosition = page.Width - ((page.Width / 100) * 10);
            // Despite its name, this is a width, not an X position. It is right edge minus left
            // margin, which is 80% of the page (540 − 60 = 480 in the example above). It is the
            // width of every text rectangle, so left-aligned and right-aligned strings land
            // exactly on the two margins.
            double dblLeftLineFinalXPosition = dblRightLineFinalEXPosition - dblLeftLineXPosition;

            // The row height is set to font.Height before each row. The font never changes within
            // a call, so every text row has the same height.
            double dblRowHeight = 0;
            string sTitle = "";
			string sDemoMode = "***DEMO***";

			// There are three title forms. FAILURE and INCOMPLETE insert their status label in
			// brackets after the report title, and any other outcome gets the plain form. The CSV
			// method builds the same strings with the same branches, so a change here needs the
			// matching change there.
			if (reading.outComeOverall == OUTCOME.FAILURE)
            {
                sTitle = "- " + reading.readingType.Description() + " " + ReadingHelper.sReportTitle + " (" + ReadingHelper.sFailedTitle + ") " + "-";
            }
            else if(reading.outComeOverall == OUTCOME.INCOMPLETE)
            {
                sTitle = "- " + reading.readingType.Description() + " " + ReadingHelper.sReportTitle + " (" + ReadingHelper.sIncompleteTitle + ") " + "-";
            }
            else
            {
                sTitle = "- " + reading.readingType.Description() + " " +  " Report -";
            }

            //1
            dblRowHeight = font.Height;
            // Each data row draws the label and the value into the same rectangle: the label is
            // anchored CenterLeft and the value CenterRight. They share one line at opposite
            // margins, and the cursor moves only once, after both are drawn.
            gfx.DrawString(ReadingHelper.sSerialNumberTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            // A null serial number is drawn as an empty string, so the row still takes its full
            // height and the rows below stay in place.
            gfx.DrawString(reading.sSerialNumber ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //2    
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            // The date text is formatted by ReadingHelper; a null result becomes an empty value on
            // the right-hand side.
            gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //3 
            dblYCursorPosition += 5;
            // Separators follow a fixed pattern: the cursor moves 5 down, a line is drawn across
            // the full margin span, then the cursor moves 5 more. Each separator adds 10 units of
            // height and no text.
            gfx.DrawLine(XPens.Black, new XPoint(dblLeftLineXPosition, dblYCursorPosition), new XPoint(dblRightLineFinalEXPosition, dblYCursorPosition));
            dblYCursorPosition += 5;

            //4    
            dblRowHeight = font.Height;
            // The title is centred across the full 80% width rather than split into label and
            // value.
            gfx.DrawString(sTitle ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.Center);

            dblYCursorPosition += dblRowHeight;

            //4.5    
            if (reading.bDemoModeEnabled)
			{
                // The demo marker row is drawn only when the reading's demo flag is set. It adds
                // one font.Height, so everything below it shifts down by one row.
                dblRowHeight = font.Height;
                gfx.DrawString(sDemoMode ?? "", font, XBrushes.Black,
                    new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.Center);

                dblYCursorPosition += dblRowHeight;
            }

            //5 
            dblYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(dblLeftLineXPosition, dblYCursorPosition), new XPoint(dblRightLineFinalEXPosition, dblYCursorPosition));
            dblYCursorPosition += 5;

            //6  
            dblRowHeight = font.Height;
            // This heading opens the let-by block. Its text is the enum's Description(), wrapped
            // in dashes to match the title style.
            gfx.DrawString("- " + LBTTESTTYPE.LETBYTEST.Description() + " -", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.Center);

            dblYCursorPosition += dblRowHeight;

            dblRowHeight = font.Height;
            // The let-by block has a subtitle row from ReadingHelper. The stabilisation block
            // below has none, so it is one row shorter.
            gfx.DrawString(ReadingHelper.GetLetByTestSubTitle(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.Center);

            dblYCursorPosition += dblRowHeight;

            dblYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(dblLeftLineXPosition, dblYCursorPosition), new XPoint(dblRightLineFinalEXPosition, dblYCursorPosition));
            dblYCursorPosition += 5;

            //7 
            dblRowHeight = font.Height;
            // Six label/value rows follow: start time, P1, P2, difference, elapsed time and end
            // time. The stabilisation and tightness blocks repeat the same six labels and differ
            // only in the getter used for each value.
            gfx.DrawString(ReadingHelper.sStartDateTimeTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetDateTimeLetByStart(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //8   
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sP1StartTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            // Pressure values arrive already formatted in the current units from ReadingHelper;
            // this method does no unit conversion or rounding.
            gfx.DrawString(ReadingHelper.GetLetByInitialPressureReadingCurrentUnits(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //9   
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sP2FinishTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetLetByFinalPressureReadingCurrentUnits(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //10  
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sDiffP2P1Title + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            // The difference value is the only kind of value not drawn in black. Its brush is
            // chosen from the reading by ReadingHelper, and the stabilisation and tightness
            // difference rows use their own colour getters.
            gfx.DrawString(ReadingHelper.GetLetByDiffPressureReadingCurrentUnits(reading) ?? "", font, ReadingHelper.GetPDFLetByDiffTextColor(reading),
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //11  
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sElapsedTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            // The elapsed-time text is produced entirely by ReadingHelper; this method only places
            // it.
            gfx.DrawString(ReadingHelper.GetLetByElapsedTimeSecs(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //12 
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sEndDateTimeTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetDateTimeLetByEnd(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //13
            dblYCursorPosition += 5;
            // This separator closes the let-by block and opens the stabilisation block.
            gfx.DrawLine(XPens.Black, new XPoint(dblLeftLineXPosition, dblYCursorPosition), new XPoint(dblRightLineFinalEXPosition, dblYCursorPosition));
            dblYCursorPosition += 5;
            //14
            dblRowHeight = font.Height;
            // The stabilisation heading is followed directly by a separator, with no subtitle row
            // in between.
            gfx.DrawString("- " + LBTTESTTYPE.STABILISATIONPERIOD.Description() + " -", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.Center);

            dblYCursorPosition += dblRowHeight;
            //15
            dblYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(dblLeftLineXPosition, dblYCursorPosition), new XPoint(dblRightLineFinalEXPosition, dblYCursorPosition));
            dblYCursorPosition += 5;

            //16 
            dblRowHeight = font.Height;
            // The same start-time label is reused, but the value comes from the stabilisation
            // getters, not the let-by ones.
            gfx.DrawString(ReadingHelper.sStartDateTimeTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetDateTimeStabilisationStart(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //17  
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sP1StartTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetStabilisationInitialPressureReadingCurrentUnits(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;


            //18 
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sP2FinishTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetStabilisationFinalPressureReadingCurrentUnits(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //19 
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sDiffP2P1Title + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            // The stabilisation difference uses its own colour getter, so each block's difference
            // can be coloured independently.
            gfx.DrawString(ReadingHelper.GetStabilisationDiffPressureReadingCurrentUnits(reading) ?? "", font, ReadingHelper.GetPDFStabilisationDiffTextColor(reading),
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //20 
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sElapsedTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetStabilisationElapsedTimeSecs(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //21 
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sEndDateTimeTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetDateTimeStabilisationEnd(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //22
            dblYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(dblLeftLineXPosition, dblYCursorPosition), new XPoint(dblRightLineFinalEXPosition, dblYCursorPosition));
            dblYCursorPosition += 5;
            //23
            dblRowHeight = font.Height;
            // The tightness block repeats the let-by layout: heading, subtitle, separator, then
            // the six rows.
            gfx.DrawString("- " + LBTTESTTYPE.TIGHTNESSTEST.Description() + " -", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.Center);

            dblYCursorPosition += dblRowHeight;

            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.GetTightnessTestSubTitle(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.Center);

            dblYCursorPosition += dblRowHeight;

            dblYCursorPosition += 5;
            gfx.DrawLine(XPens.Black, new XPoint(dblLeftLineXPosition, dblYCursorPosition), new XPoint(dblRightLineFinalEXPosition, dblYCursorPosition));
            dblYCursorPosition += 5;

            //24 
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sStartDateTimeTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            // Tightness values come from the Tightness getters. The labels are shared with the two
            // earlier blocks.
            gfx.DrawString(ReadingHelper.GetDateTimeTightnessStart(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //25 
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sP1StartTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetTightnessInitialPressureReadingCurrentUnits(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //26
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sP2FinishTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetTightnessFinalPressureReadingCurrentUnits(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //27  
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sDiffP2P1Title + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            // The tightness difference colour is chosen by ReadingHelper from the reading, like
            // the other two difference rows.
            gfx.DrawString(ReadingHelper.GetTightnessDiffPressureReadingCurrentUnits(reading) ?? "", font, ReadingHelper.GetPDFTightnessDiffTextColor(reading),
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //28
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sElapsedTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetTightnessElapsedTimeSecs(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //29 
            dblRowHeight = font.Height;
            gfx.DrawString(ReadingHelper.sEndDateTimeTitle + ":", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterLeft);

            gfx.DrawString(ReadingHelper.GetDateTimeTightnessEnd(reading) ?? "", font, XBrushes.Black,
                new XRect(dblLeftLineXPosition,
                          dblYCursorPosition,
                          dblLeftLineFinalXPosition,
                          dblRowHeight), XStringFormats.CenterRight);

            dblYCursorPosition += dblRowHeight;

            //30
            dblYCursorPosition += 5;
            // The report ends with a separator, so the returned cursor already includes its
            // trailing 10 units of spacing.
            gfx.DrawLine(XPens.Black, new XPoint(dblLeftLineXPosition, dblYCursorPosition), new XPoint(dblRightLineFinalEXPosition, dblYCursorPosition));
            dblYCursorPosition += 5;
            
            // Worked example: starting at 100 with font.Height of 16 and no demo row, the result
            // is 100 + 26 × 16 + 80 = 596. With demo mode it is 612.
            return dblYCursorPosition;

        }

        #endregion






        #region CSV Manometer //

        /// <summary>
        /// Writes the report as CSV text into asbOutput using one AppendLine per row. Data rows are
        /// written as label, comma, value. Rows come in the same order and with the same labels as
        /// the PDF method, and blank lines stand where the PDF draws separators. Without demo mode
        /// the output is 34 lines (26 text lines and 8 blank lines); with it, 35.
        /// </summary>
        public static void AddManometerLBTReportToCSV(POCO.ReadingModel reading
            , StringBuilder asbOutput)
        {

            // The title is built with the same three outcome branches as the PDF method, so both
            // exports head the report identically.
            string sTitle = "";
			// This is the same marker text the PDF method draws, written as its own line when demo
			// mode is on.
			string sDemoMode = "***DEMO***";

			// A FAILURE outcome puts the failed label in brackets after the report title.
			if (reading.outComeOverall == OUTCOME.FAILURE)
            {
                sTitle = "- " + reading.readingType.Description() + " " + ReadingHelper.sReportTitle + " (" + ReadingHelper.sFailedTitle + ") " + "-";
            }
            else if (reading.outComeOverall == OUTCOME.INCOMPLETE)
            {
                // An INCOMPLETE outcome uses the incomplete label in the same bracketed position.
                sTitle = "- " + reading.readingType.Description() + " " + ReadingHelper.sReportTitle + " (" + ReadingHelper.sIncompleteTitle + ") " + "-";
            }
            else
            {
                // Every other outcome produces the plain title without a status label.
                sTitle = "- " + reading.readingType.Description() + " " + " Report -";
            }
            //1
            asbOutput.AppendLine(ReadingHelper.sSerialNumberTitle + "," + reading.sSerialNumber);

            //2
            asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + ReadingHelper.GetDateTimeReadingTaken(reading));

            //3
            asbOutput.AppendLine("");

            //4
            asbOutput.AppendLine(sTitle ?? "");

            //4.5
            if (reading.bDemoModeEnabled)
			{
                // The demo line adds one line to the output, directly after the title.
                asbOutput.AppendLine(sDemoMode ?? "");
            }

            //5
            asbOutput.AppendLine("");

            //6
            asbOutput.AppendLine("- " + LBTTESTTYPE.LETBYTEST.Description() + " -");

            // The subtitle is coalesced to an empty string, so a null still produces its line and
            // the line count stays fixed. The label/value rows are not coalesced, but C# string
            // concatenation turns a null value into empty text, giving "label," with an empty
            // second column.
            asbOutput.AppendLine(ReadingHelper.GetLetByTestSubTitle(reading) ?? "");

            // This blank line stands in for the PDF separator after the let-by subtitle; the eight
            // blank lines in total match the eight PDF separators one for one.
            asbOutput.AppendLine("");

            //7
            asbOutput.AppendLine(ReadingHelper.sStartDateTimeTitle + "," + ReadingHelper.GetDateTimeLetByStart(reading));

            //8
            asbOutput.AppendLine(ReadingHelper.sP1StartTitle + "," + ReadingHelper.GetLetByInitialPressureReadingCurrentUnits(reading));

            //9
            asbOutput.AppendLine(ReadingHelper.sP2FinishTitle + "," + ReadingHelper.GetLetByFinalPressureReadingCurrentUnits(reading));

            //10
            asbOutput.AppendLine(ReadingHelper.sDiffP2P1Title + "," + ReadingHelper.GetLetByDiffPressureReadingCurrentUnits(reading));

            //11
            asbOutput.AppendLine(ReadingHelper.sElapsedTitle + "," + ReadingHelper.GetLetByElapsedTimeSecs(reading));

            //12
            asbOutput.AppendLine(ReadingHelper.sEndDateTimeTitle + "," + ReadingHelper.GetDateTimeLetByEnd(reading));

            //13
            asbOutput.AppendLine("");
            //14
            asbOutput.AppendLine("- " + LBTTESTTYPE.STABILISATIONPERIOD.Description() + " -");
            //15
            asbOutput.AppendLine("");

            //16
            asbOutput.AppendLine(ReadingHelper.sStartDateTimeTitle + "," + ReadingHelper.GetDateTimeStabilisationStart(reading));

            //17
            asbOutput.AppendLine(ReadingHelper.sP1StartTitle + "," + ReadingHelper.GetStabilisationInitialPressureReadingCurrentUnits(reading));

            //18
            asbOutput.AppendLine(ReadingHelper.sP2FinishTitle + "," + ReadingHelper.GetStabilisationFinalPressureReadingCurrentUnits(reading));

            //19
            asbOutput.AppendLine(ReadingHelper.sDiffP2P1Title + "," + ReadingHelper.GetStabilisationDiffPressureReadingCurrentUnits(reading));

            //20
            asbOutput.AppendLine(ReadingHelper.sElapsedTitle + "," + ReadingHelper.GetStabilisationElapsedTimeSecs(reading));

            //21
            asbOutput.AppendLine(ReadingHelper.sEndDateTimeTitle + "," + ReadingHelper.GetDateTimeStabilisationEnd(reading));

            //22
            asbOutput.AppendLine("");
            //23
            asbOutput.AppendLine("- " + LBTTESTTYPE.TIGHTNESSTEST.Description() + " -");

            // Like the let-by block, the tightness block has a subtitle line; the stabilisation
            // block has none, matching the PDF layout.
            asbOutput.AppendLine(ReadingHelper.GetTightnessTestSubTitle(reading) ?? "");

            // This blank line separates the tightness heading from its six rows. The final blank
            // line at the end mirrors the PDF's closing separator.
            asbOutput.AppendLine("");

            //24
            asbOutput.AppendLine(ReadingHelper.sStartDateTimeTitle + "," + ReadingHelper.GetDateTimeTightnessStart(reading));

            //25
            asbOutput.AppendLine(ReadingHelper.sP1StartTitle + "," + ReadingHelper.GetTightnessInitialPressureReadingCurrentUnits(reading));

            //26
            asbOutput.AppendLine(ReadingHelper.sP2FinishTitle + "," + ReadingHelper.GetTightnessFinalPressureReadingCurrentUnits(reading));

            //27
            asbOutput.AppendLine(ReadingHelper.sDiffP2P1Title + "," + ReadingHelper.GetTightnessDiffPressureReadingCurrentUnits(reading));

            //28
            asbOutput.AppendLine(ReadingHelper.sElapsedTitle + "," + ReadingHelper.GetTightnessElapsedTimeSecs(reading));

            //29
            asbOutput.AppendLine(ReadingHelper.sEndDateTimeTitle + "," + ReadingHelper.GetDateTimeTightnessEnd(reading));

            //30
            asbOutput.AppendLine("");
            
        }
        #endregion

    }
}
