/*
 * Renders two report outputs for the view model's current reading: one draws a pressure test
 * report onto a PDF page, the other builds an HTML fragment for an FGA reading. Both read the same
 * titles, formatted value strings, colour properties and GPS and app-location text, which the rest
 * of the class has to fill in before either method is called. The PDF routine moves a vertical
 * cursor down the page and puts each label and its value on one row. The HTML routine loops over
 * layout row indexes from App.SettingsData and uses the bSeparatorAddedAbove field to avoid
 * stacking horizontal rules.
 */
using GalaSoft.MvvmLight.Command;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System.Timers;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Exceptions;
using Xamarin.Forms;
using DorviRen.Resources;
using DorviRen.Resources.Enums;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot.Annotations;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Security;
using Microsoft.Graph;
using System.Net.Http;
using GalaSoft.MvvmLight.Views;
using System.Threading;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using DorviRen.Models;
using DorviRen.Interfaces;
using Google.Apis.Drive.v3.Data;
using Timer = System.Timers.Timer;
using Newtonsoft.Json;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Draws the report top to bottom on the single page it is given: device heading, identity
        /// rows, outcome title, then the let-by, stabilisation and tightness blocks, then location
        /// lines. Each block has a centred caption, a rule, six label/value rows and a closing
        /// rule. The cursor lineY is never checked against page.Height, so all of the content has
        /// to fit on this one page.
        /// </summary>
        public void CreateManometerMiniLBTReportPDF(ref XGraphics gfx, PdfPage page)
        {

            // One font family, taken from the platform helper, is used for every size and style.
            // Only the regular 15 point font and the 50 point bold title font are actually drawn
            // with below.
            string sDefaultSystemFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            XFont smallFont = new XFont(sDefaultSystemFont, 15, XFontStyle.Regular);
            XFont smallFontBold = new XFont(sDefaultSystemFont, 15, XFontStyle.Bold);
            XFont smallFontItalic = new XFont(sDefaultSystemFont, 15, XFontStyle.Italic);
            XFont titleFont = new XFont(sDefaultSystemFont, 50, XFontStyle.Bold);


            // lineY is the top edge of the next row in page units. After each row it grows by that
            // row's height, plus fixed 5 or 15 unit gaps around the rules.
            double lineY = 0;

            double dSmallBorderX = page.Width / 100;

            // Every row and rule spans the middle 80% of the page width, leaving a 10% margin on
            // each side. For example, on a page 600 wide: X1 = 60, X2 = 540 and the row width is
            // 480.
            double dLeftToRightLinePositionX1 = (page.Width / 100) * 10;
            double dLeftToRightLinePositionX2 = page.Width - ((page.Width / 100) * 10);
            double dLeftToRightLineWidth = dLeftToRightLinePositionX2 - dLeftToRightLinePositionX1;

            double lineHeight = 0;

            string sTitle = "";

            string sDemo = "***DEMO***";

            // The outcome title names the failed or incomplete state in brackets. Any other
            // outcome gets a plain report title. The title is built here but only drawn after the
            // identity rows.
            if (_overallOutCome == OUTCOME.FAILURE)
            {
                sTitle = "- " + readingType.Description() + " " + sReportTitle + " (" + sFailedTitle + ") -";
            }
            else if (_overallOutCome == OUTCOME.INCOMPLETE)
            {
                sTitle = "- " + readingType.Description() + " " + sReportTitle + " (" + sIncompleteTitle + ") -";
            }
            else
            {
                sTitle = "- " + readingType.Description() + "  Report -";
            }

            // The heading row is as tall as the 50 point font and is centred across the row width.
            // A null device type is drawn as empty text.
            lineHeight = titleFont.Height;
            gfx.DrawString(sDeviceType ?? "", titleFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
            lineY += lineHeight;
            lineY = lineY + 15;

            gfx.DrawLine(XPens.Black, new XPoint(dLeftToRightLinePositionX1, lineY), new XPoint(dLeftToRightLinePositionX2, lineY));
            lineY = lineY + 5;

          

            #region "Main info, job id, reference id etc"

            // Only an exact empty string hides the job row. A null sJobID is not equal to "", so
            // the row is still drawn, with the value falling back to empty.
            if (sJobID != "")
            {
                lineHeight = smallFont.Height;
                gfx.DrawString(sJobIDTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
                lineY += lineHeight;
            }

            // The label and the value go into the same rectangle, one aligned CenterLeft and the
            // other CenterRight. That way they share a baseline, and the label sits at the left
            // margin while the value sits at the right.
            lineHeight = smallFont.Height;
            gfx.DrawString(sReferenceIDTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sSerialNumberTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sSerialNumber ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineY = lineY + 5;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftToRightLinePositionX1, lineY), new XPoint(dLeftToRightLinePositionX2, lineY));

            #endregion




            // The outcome title is drawn in the regular small font. The demo marker below it adds
            // a row only for readings taken with demo mode on, so every later block shifts down by
            // one row height in that case.
            lineY = lineY + 15;
            lineHeight = smallFont.Height;
            gfx.DrawString(sTitle, smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
            lineY += lineHeight;

            if (currentReading.bDemoModeEnabled)
            {
                lineHeight = smallFont.Height;
                gfx.DrawString(sDemo, smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
                lineY += lineHeight;
            }

            



            lineY = lineY + 15;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftToRightLinePositionX1, lineY), new XPoint(dLeftToRightLinePositionX2, lineY));
            lineY = lineY + 5;
            

            #region "Let By Test"

            // The block caption comes from the enum's Description text for the let-by test. The
            // sub-title row under it is drawn even when it is null, which leaves an empty row of
            // the same height.
            lineHeight = smallFont.Height;
            gfx.DrawString("- " + LBTTESTTYPE.LETBYTEST.Description() + " -", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
            lineY += lineHeight;


            lineHeight = smallFont.Height;
            gfx.DrawString(sLetByTestSubTitle ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
            lineY += lineHeight;

            lineY = lineY + 5;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftToRightLinePositionX1, lineY), new XPoint(dLeftToRightLinePositionX2, lineY));
            lineY = lineY + 5;

            lineHeight = smallFont.Height;
            gfx.DrawString(sStartDateTimeTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeLetByStart ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sP1StartTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLetByInitialPressureReadingCurrentUnits ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sP2FinishTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLetByFinalPressureReadingCurrentUnits ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sDiffP2P1Title + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            // Only the difference value is drawn with a brush from GetPDFLetByDiffTextColor
            // instead of black. Its label, and the other five rows, stay black.
            gfx.DrawString(sLetByDiffPressureReadingCurrentUnits ?? "", smallFont, GetPDFLetByDiffTextColor, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sElapsedTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLetByElapsedTimeSecs ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sEndDateTimeTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeLetByEnd ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;


            lineY = lineY + 5;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftToRightLinePositionX1, lineY), new XPoint(dLeftToRightLinePositionX2, lineY));
            lineY = lineY + 5;

            #endregion




            #region "Stabilisation Period"

            // Unlike the let-by and tightness blocks, the stabilisation block has no sub-title
            // row. Its rule therefore comes one row height sooner.
            lineHeight = smallFont.Height;
            gfx.DrawString("- " + LBTTESTTYPE.STABILISATIONPERIOD.Description() + " -", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
            lineY += lineHeight;

            lineY = lineY + 5;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftToRightLinePositionX1, lineY), new XPoint(dLeftToRightLinePositionX2, lineY));
            lineY = lineY + 5;

            lineHeight = smallFont.Height;
            gfx.DrawString(sStartDateTimeTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeStabilisationStart ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sP1StartTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sStabilisationInitialPressureReadingCurrentUnits ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sP2FinishTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sStabilisationFinalPressureReadingCurrentUnits ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sDiffP2P1Title + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            // The stabilisation difference value takes its brush from
            // GetPDFStabilisationDiffTextColor.
            gfx.DrawString(sStabilisationDiffPressureReadingCurrentUnits ?? "", smallFont, GetPDFStabilisationDiffTextColor, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sElapsedTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sStabilisationElapsedTimeSecs ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sEndDateTimeTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeStabilisationEnd ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;


            lineY = lineY + 5;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftToRightLinePositionX1, lineY), new XPoint(dLeftToRightLinePositionX2, lineY));
            lineY = lineY + 5;

            #endregion



            #region "Tightness Test"
            // The tightness block mirrors the let-by block: caption, sub-title, rule, then start
            // time, P1, P2, difference, elapsed time and end time.
            lineHeight = smallFont.Height;
            gfx.DrawString("- " + LBTTESTTYPE.TIGHTNESSTEST.Description() + " -", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sTightnessTestSubTitle ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
            lineY += lineHeight;

            lineY = lineY + 5;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftToRightLinePositionX1, lineY), new XPoint(dLeftToRightLinePositionX2, lineY));
            lineY = lineY + 5;

            lineHeight = smallFont.Height;
            gfx.DrawString(sStartDateTimeTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeTightnessStart ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sP1StartTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sTightnessInitialPressureReadingCurrentUnits ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sP2FinishTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sTightnessFinalPressureReadingCurrentUnits ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sDiffP2P1Title + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            // The tightness difference value takes its brush from GetPDFTightnessDiffTextColor.
            gfx.DrawString(sTightnessDiffPressureReadingCurrentUnits ?? "", smallFont, GetPDFTightnessDiffTextColor, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sElapsedTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sTightnessElapsedTimeSecs ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sEndDateTimeTitle + ":", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeTightnessEnd ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.CenterRight);
            lineY += lineHeight;



            lineY = lineY + 5;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftToRightLinePositionX1, lineY), new XPoint(dLeftToRightLinePositionX2, lineY));
            lineY = lineY + 5;

            #endregion



            #region "GPS Location and Disclaimer"

            // As with the job id, only an exact empty string skips the GPS location row. The
            // accuracy row and the app-location row that follow are drawn in every case.
            if (sGPSLocation != "")
            {
                lineHeight = smallFont.Height;
                gfx.DrawString(sGPSLocation ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
                lineY += lineHeight;
            }

            lineHeight = smallFont.Height;
            gfx.DrawString(sGPSAccuracy ?? "", smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
            lineY += lineHeight;

            lineHeight = smallFont.Height;
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, smallFont, XBrushes.Black, new XRect(dLeftToRightLinePositionX1, lineY, dLeftToRightLineWidth, lineHeight), XStringFormats.Center);
            lineY += lineHeight;

            #endregion


            // A final rule closes the page content. lineY is not returned, so the caller gets no
            // information about where the drawing ended.
            lineY = lineY + 5;
            gfx.DrawLine(XPens.Black, new XPoint(dLeftToRightLinePositionX1, lineY), new XPoint(dLeftToRightLinePositionX2, lineY));
            lineY = lineY + 5;
        }



        /// <summary>
        /// Returns one HTML string, built by plain concatenation, with layout done through div/span
        /// pairs floated right. Values are inserted exactly as they are held in the view model's
        /// string properties. Colours for the calibration due date, CO, ratio and temperature
        /// difference values come from GetHtml properties placed inside inline style attributes.
        /// </summary>
        public string GetDC710OrDC711MiniFGAReadingReportInHtml()
        {
            // The flag is a field, so it is reset here so that a value left by an earlier call
            // cannot suppress the first rule before a pressure block in this call.
            bSeparatorAddedAbove = false;

            string sTitle = "";

            // Header section: device name, rule, job and reference ids, serial number, calibration
            // dates, time taken, then the report title between two rules.
            sTitle = "<div style=\"width: 100%\">\n";
            sTitle = sTitle + "<h1><center>" + sDeviceType + "</center></h1>\n";
            sTitle = sTitle + "<hr>\n";

            // The job row is left out only when sJobID is exactly "". The other identity rows are
            // always written.
            if (sJobID != "")
            {
                sTitle = sTitle + "<div>" + sJobIDTitle + ":<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }
            sTitle = sTitle + "<div>" + sReferenceIDTitle + ":<span style=\"float:right\">" + sReferenceID + "</span></div>\n";
            sTitle = sTitle + "<div>" + sSerialNumberTitle + ":<span style=\"float:right\">" + sSerialNumber + "</span></div>\n";
            sTitle = sTitle + "<div>" + sLastCalibrationDateTitle + ":<span style=\"float:right\">" + sLastCalibrationDate + "</span></div>\n";
            sTitle = sTitle + "<div>" + sCalibrationDueDateTitle + ":<span style=\"float:right; color:" + GetHtmlCalDueDateTextColor + "\">" + sNextCalibrationDate + "</span></div>\n";
            sTitle = sTitle + "<div>" + sDateTimeTakenTitle + ":<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n";
            sTitle = sTitle + "<hr>\n";
            sTitle = sTitle + "<p><center><b>" + sFGAReportTitle + "</b></center></p>\n";
            sTitle = sTitle + "<hr>\n";

            // The <small> opened here wraps the whole configurable reading list and is closed
            // after the loop.
            sTitle = sTitle + "<small>";







            sTitle = sTitle + "<div>" + sFuelTypeTitle + ":<span style=\"float:right\">" + sFuelType + "</span></div>\n";


            // Each row index from 0 to iFGALayoutItemCount - 1 is matched against the configured
            // position of each reading. Because the tests form an else-if chain, a reading is
            // written only if its position comes first among the matching tests. For example, if
            // iFGALayoutRowCO and iFGALayoutRowO2 were both 3, only the CO line would appear at
            // row 3. Any index that matches no position produces nothing.
            for (int iRow = 0; iRow < App.SettingsData.iFGALayoutItemCount; iRow++)
            {
                // The first pressure reading is always shown for DC711. It is shown for DC710 only
                // when bFGAManometerConnected is true. Only the DC710 case gets its own rules and
                // a device header line.
                if (iRow == App.SettingsData.iFGALayoutRowPressure)
                {
                    if ((currentReading.deviceType == DEVICETYPE.DC711) || ((currentReading.deviceType == DEVICETYPE.DC710) && bFGAManometerConnected))
                    {

                        if (currentReading.deviceType == DEVICETYPE.DC710)
                        {

                            // A rule opens the DC710 pressure block unless the block just before
                            // it already ended with one. This prevents two <hr> lines from
                            // appearing next to each other.
                            if(bSeparatorAddedAbove == false)
                            {
                                sTitle = sTitle + "<hr>\n";
                            }

                            sTitle = sTitle + "<div style=\"font-size:80%\"><center>" + currentReading.sFGAManometerTypeAndSerialNumber + "</center></div>\n";
                            
                        }

                        // For DC711 this single line is all the pressure row outputs. There is no
                        // header and no rules.
                        sTitle = sTitle + "<div>" + sFGAPressureTitle + ":<span style=\"float:right\">" +  sFGAPressureReadingCurrentUnits + "</span></div>\n";

                        if (currentReading.deviceType == DEVICETYPE.DC710)
                        {
                            // The closing rule is left out when the pressure block is the last
                            // layout row, because a rule is always added after the loop. The flag
                            // is set so that a pressure block straight after this one does not
                            // open with a second rule.
                            if (App.SettingsData.iFGALayoutRowPressure != (App.SettingsData.iFGALayoutItemCount - 1))
                            {
                                sTitle = sTitle + "<hr>\n";
                                bSeparatorAddedAbove = true;
                            }
                        }


                    }



                }
                else if (iRow == App.SettingsData.iFGALayoutRowPressure2)
                {
                    // The second pressure reading applies to both device types, but only while
                    // bFGAManometer2Connected is true. It always gets the rules and header line,
                    // using the same separator logic as the DC710 first-pressure block.
                    if (((currentReading.deviceType == DEVICETYPE.DC711) || (currentReading.deviceType == DEVICETYPE.DC710)) && bFGAManometer2Connected)
                    {

                        // Worked case for DC710 with both manometers connected, Pressure at row 0,
                        // Pressure2 at row 1 and five rows in total. Row 0 writes a rule, header,
                        // value and rule, and sets the flag. Row 1 sees the flag, writes no
                        // opening rule, then writes its header, value and closing rule.
                        if (bSeparatorAddedAbove == false)
                        {
                            sTitle = sTitle + "<hr>\n";
                        }

                        sTitle = sTitle + "<div style=\"font-size:80%\"><center>" + currentReading.sFGAManometer2TypeAndSerialNumber + "</center></div>\n";
                        sTitle = sTitle + "<div>" + sFGAPressure2Title + ":<span style=\"float:right\">" + sFGAPressure2ReadingCurrentUnits + "</span></div>\n";


                        // The same rule applies as for the first pressure block: no trailing rule
                        // on the last layout row, and the flag is set otherwise.
                        if (App.SettingsData.iFGALayoutRowPressure2 != (App.SettingsData.iFGALayoutItemCount - 1))
                        {
                            sTitle = sTitle + "<hr>\n";
                            bSeparatorAddedAbove = true;
                        }


                    }


                }
                else if (iRow == App.SettingsData.iFGALayoutRowCO)
                {
                    // The CO value's colour is taken from GetHtmlCOReadingTextColor and inserted
                    // into the span's style.
                    sTitle = sTitle + "<div>" + sCarbonMonoxideTitle + ":<span style=\"float:right; color:" + GetHtmlCOReadingTextColor + "\">" + sCOReadingCurrentUnits + "</span></div>\n";
                }
                else if (iRow == App.SettingsData.iFGALayoutRowCO2)
                {
                    sTitle = sTitle + "<div>" + sCarbonDioxideTitle + ":<span style=\"float:right\">" + sCO2ReadingPercent + "</span></div>\n";
                }
                else if (iRow == App.SettingsData.iFGALayoutRowRatio)
                {
                    sTitle = sTitle + "<div>" + sRatio_COAirFreeLabel + ":<span style=\"float:right; color:" + GetHtmlRatioTextColor + "\">" + sRatio_COAirFree + "</span></div>\n";
                }
                else if (iRow == App.SettingsData.iFGALayoutRowO2)
                {
                    sTitle = sTitle + "<div>" + sOxygenTitle + ":<span style=\"float:right\">" + sO2ReadingPercent + "</span></div>\n";
                }
                else if (iRow == App.SettingsData.iFGALayoutRowXAir)
                {
                    sTitle = sTitle + "<div>" + sExcessAirTitle + ":<span style=\"float:right\">" + sXAir + "</span></div>\n";
                }
                else if (iRow == App.SettingsData.iFGALayoutRowTemp1)
                {
                    sTitle = sTitle + "<div>" + sTemperature1Title + ":<span style=\"float:right\">" + sTemperature1ReadingCurrentUnits + "</span></div>\n";
                }
                else if (iRow == App.SettingsData.iFGALayoutRowTemp2)
                {
                    sTitle = sTitle + "<div>" + sTemperature2Title + ":<span style=\"float:right\">" + sTemperature2ReadingCurrentUnits + "</span></div>\n";
                }
                else if (iRow == App.SettingsData.iFGALayoutRowTempDiff)
                {
                    sTitle = sTitle + "<div>" + sTemperatureDifferenceTitle + ":<span style=\"float:right; color:" + GetHtmlDiffTempTextColor + "\">" + sTemperatureDifferenceReadingCurrentUnits + "</span></div>\n";
                }
                else if (iRow == App.SettingsData.iFGALayoutRowEfficiency)
                {
                    sTitle = sTitle + "<div>" + sEfficiencyLabel + ":<span style=\"float:right\">" + sEfficiencyValue + "</span></div>\n";
                }
                else if (iRow == App.SettingsData.iFGALayoutRowNO)
                {
                    // NO and NOx lines are written only for DC711 readings with bShowNOReading
                    // set. For DC710 these rows always produce no output.
                    if ((currentReading.deviceType == DEVICETYPE.DC711) && (currentReading.bShowNOReading == true))
                    {
                        sTitle = sTitle + "<div>" + sNitricOxideTitle + ":<span style=\"float:right\">" + sNOReadingPPM + "</span></div>\n";
                    }





                }
                else if (iRow == App.SettingsData.iFGALayoutRowNOx)
                {
                    if ((currentReading.deviceType == DEVICETYPE.DC711) && (currentReading.bShowNOReading == true))
                    {
                        sTitle = sTitle + "<div>" + sNitrogenOxideTitle + ":<span style=\"float:right\">" + sNOxReadingPPM + "</span></div>\n";
                    }
                }



                // After any row that is not a pressure row, the separator flag is cleared, but
                // only for DC710. For DC711 the flag is never cleared inside the loop, so once the
                // second pressure block sets it, it stays set.
                if ((iRow != App.SettingsData.iFGALayoutRowPressure) && (iRow != App.SettingsData.iFGALayoutRowPressure2)) //the pressure rows have their own logic for showing and hiding the separator line
                {
                    if (currentReading.deviceType == DEVICETYPE.DC710)
                    {
                        // The NO and NOx rows leave the flag as it is. For DC710 they write
                        // nothing, so a rule written just before them is still the last output,
                        // and a following pressure block must not add another.
                        if ((iRow != App.SettingsData.iFGALayoutRowNO) && (iRow != App.SettingsData.iFGALayoutRowNOx))
                        {
                            bSeparatorAddedAbove = false;
                        }
                    }
                }





            }





          

            // After the reading list, a rule and three centred lines are always added: GPS
            // location, accuracy and app location. Unlike the PDF, the location line is added even
            // when sGPSLocation is empty.
            sTitle = sTitle + "</small>";
            sTitle = sTitle + "<hr>\n";
            sTitle = sTitle + "<div><center>" + sGPSLocation + "</center></div>\n";
            sTitle = sTitle + "<div><center>" + sGPSAccuracy + "</center></div>\n";
            sTitle = sTitle + "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n";

            sTitle = sTitle + "<hr>\n";


            // The caller receives the fragment as it stands. The outer div opened at the start is
            // not closed anywhere in this method.
            return sTitle;

        }
    }
}
