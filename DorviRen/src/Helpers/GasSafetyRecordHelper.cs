/*
 * Builds a gas safety record as PDF pages with PdfSharp: company, engineer, inspection-address and
 * landlord details, then a block of sections for each appliance inspection, then the final checks,
 * the next-check and sign-off lines, and two signature boxes. CreateGasSafetyRecordPDF first
 * stores the record in the shared static field. The static properties read that field to build the
 * label-and-value strings it draws, so they reflect only the record from the latest call. Layout
 * runs top to bottom on one Y cursor, and before most rows CheckIfNewPageNeeded adds a page when
 * the row would cross the bottom margin. Colour helpers turn outcome enums into green, red or
 * black brushes, and DrawSignature scales stored stroke points into a box on the page.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using DorviRen.Helpers;
using DorviRen.Interfaces;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.Helpers
{
    /// <summary>
    /// Has no instance state. Its only field is the public current record, and every property is a
    /// read-only view over that record, computed again on each get.
    /// </summary>
    public static class GasSafetyRecordHelper
    {
        /// <summary>
        /// Starts as an empty model, so the properties can be read before any PDF is built.
        /// CreateGasSafetyRecordPDF overwrites it with the record passed in, and nothing in this
        /// class resets it afterwards.
        /// </summary>
        public static GasSafetyRecordModel currentGasSafetyRecord = new GasSafetyRecordModel();



        /// <summary>
        /// Null-coalesces to an empty string, as most plain value properties below do, so callers
        /// always receive a non-null string.
        /// </summary>
        public static String sGasSafetyRecordTitle
        {
            get { return currentGasSafetyRecord.sGasSafetyRecordTitle ?? ""; }
        }
        /// <summary>
        /// Fixed heading drawn bold on the left above the company block, on the same row as the
        /// engineer heading on the right.
        /// </summary>
        public static String sCompanyDetailsTitle
        {
            get { return "Company Details"; }
        }
        public static String sCompanyName
        {
            get { return currentGasSafetyRecord.sCompanyName ?? ""; }
        }
        public static string sCompanyAddress1
        {
            get { return currentGasSafetyRecord.sCompanyAddress1 ?? ""; }
        }
        public static string sCompanyAddress2
        {
            get { return currentGasSafetyRecord.sCompanyAddress2 ?? ""; }
        }
        public static string sCompanyTown
        {
            get { return currentGasSafetyRecord.sCompanyTown ?? ""; }
        }
        public static string sCompanyCounty
        {
            get { return currentGasSafetyRecord.sCompanyCounty ?? ""; }
        }
        public static string sCompanyPostcode
        {
            get { return currentGasSafetyRecord.sCompanyPostcode ?? ""; }
        }
        public static string sCompanyCountry
        {
            get { return currentGasSafetyRecord.sCompanyCountry ?? ""; }
        }
        public static string sCompanyContactNo
        {
            get { return currentGasSafetyRecord.sCompanyPhoneNumber ?? ""; }
        }
        public static String sEngineerDetailsTitle
        {
            get { return "Engineer Details"; }
        }
        /// <summary>
        /// Label-prefixed values are joined without a fallback. A null name yields just the label,
        /// because C# treats a null operand of string concatenation as empty.
        /// </summary>
        public static String sEngineerName
        {
            get { return "Name: " + currentGasSafetyRecord.sEngineerName; }
        }
        public static String sGasSafeRegisterNo
        {
            get { return "Gas Safe Reg No: " + currentGasSafetyRecord.sEngineerGasSafeRegNo; }
        }
        public static String sIDCardNo
        {
            get { return "ID Card No: " + currentGasSafetyRecord.sEngineerIDCardNo; }
        }
        /// <summary>
        /// Drawn on the right of the company county row, as the last entry in the engineer column.
        /// </summary>
        public static String sRecordIDTitleAndValue
        {
            get { return "Record ID: " + currentGasSafetyRecord.sRecordID; }
        }
        public static String sInspectionAddressTitle
        {
            get { return "Inspection Address"; }
        }
        public static String sInspectionAddressName
        {
            // The inspection address block is filled from the record's customer fields, not from
            // separate address fields.
            get { return currentGasSafetyRecord.sCustomerName ?? ""; }
        }
        public static string sInspectionAddressAddress1
        {
            get { return currentGasSafetyRecord.sCustomerAddress1 ?? ""; }
        }
        public static string sInspectionAddressAddress2
        {
            get { return currentGasSafetyRecord.sCustomerAddress2 ?? ""; }
        }
        public static string sInspectionAddressTown
        {
            get { return currentGasSafetyRecord.sCustomerTown ?? ""; }
        }
        public static string sInspectionAddressCounty
        {
            // Unlike its neighbours, this prepends a single space and has no ?? fallback. A null
            // county renders as one space, and a set county is shifted one space to the right in
            // the left column.
            get { return " " + currentGasSafetyRecord.sCustomerCounty; }
        }
        public static string sInspectionAddressPostcode
        {
            get { return currentGasSafetyRecord.sCustomerPostcode ?? ""; }
        }
        public static string sInspectionAddressCountry
        {
            get { return currentGasSafetyRecord.sCustomerCountry ?? ""; }
        }
        public static string sInspectionAddressContactNo
        {
            get { return currentGasSafetyRecord.sCustomerPhoneNumber ?? ""; }
        }
        public static String sLandlordDetailsTitle
        {
            // Contains a CRLF, so the title spans two lines. The caller draws it with the text
            // formatter in a box two bold lines tall.
            get { return "Agent/Landlord Details\r\n(if different)"; }
        }
        public static String sLandlordName
        {
            get { return currentGasSafetyRecord.sLandlordName ?? ""; }
        }
        public static string sLandlordAddress1
        {
            get { return currentGasSafetyRecord.sLandlordAddress1 ?? ""; }
        }
        public static string sLandlordAddress2
        {
            get { return currentGasSafetyRecord.sLandlordAddress2 ?? ""; }
        }
        public static string sLandlordTown
        {
            get { return currentGasSafetyRecord.sLandlordTown ?? ""; }
        }
        public static string sLandlordCounty
        {
            get { return currentGasSafetyRecord.sLandlordCounty ?? ""; }
        }
        public static string sLandlordPostcode
        {
            get { return currentGasSafetyRecord.sLandlordPostcode ?? ""; }
        }
        public static string sLandlordCountry
        {
            // Also prepends a space instead of null-coalescing. Because it is drawn right-aligned,
            // the leading space only shows as a lone space when the country is null.
            get { return " " + currentGasSafetyRecord.sLandlordCountry; }
        }
        public static string sLandlordContactNo
        {
            get { return currentGasSafetyRecord.sLandlordPhoneNumber ?? ""; }
        }
        public static String sFinalChecksTitle
        {
            get { return "FINAL CHECKS"; }
        }
        /// <summary>
        /// Description() on the enum supplies the text after the label. The same enum, read through
        /// the matching enum property below, picks the text colour.
        /// </summary>
        public static String sOutcomeOfGasInstallationPipeworkVisualInspection
        {
            get { return "Outcome of gas installation pipework visual inspection: " + currentGasSafetyRecord.enumOutcomeOfGasInstallationPipeworkVisualInspection.Description(); }
        }
        public static String sOutcomeOfGasSupplyPipeworkVisualInspection
        {
            get { return "Outcome of gas supply pipework visual inspection: " + currentGasSafetyRecord.enumOutcomeOfGasSupplyPipeworkVisualInspection.Description(); }
        }
        public static String sOutcomeOfGasTightnessTest
        {
            get { return "Outcome of gas tightness test: " + currentGasSafetyRecord.enumOutcomeOfGasTightnessTest.Description(); }
        }
        public static String sIsTheEmergencyControlValueAccessSatisfactory
        {
            get { return "Is the Emergency Control Value access satisfactory: " + currentGasSafetyRecord.enumIsTheEmergencyControlValueAccessSatisfactory.Description(); }
        }
        public static String sIsTheProtectiveEquipotentialBondingSatisfactory
        {
            get { return "Is the Protective Equipotential bonding satisfactory: " + currentGasSafetyRecord.enumIsTheProtectiveEquipotentialBondingSatisfactory.Description(); }
        }
        public static String sCOAlarmPresentAndWorking
        {
            get { return "CO alarm present & working: " + currentGasSafetyRecord.enumCOAlarmPresentAndWorking.Description(); }
        }
        public static String sSmokeAlarmPresentAndWorking
        {
            get { return "Smoke alarm present & working: " + currentGasSafetyRecord.enumSmokeAlarmPresentAndWorking.Description(); }
        }
        /// <summary>
        /// These raw enum views let the PDF code pick a brush with PASSFAILNAToColor, YESNOToColor
        /// or YESNONAToColor for the matching label line.
        /// </summary>
        public static PASSFAILNA enumOutcomeOfGasInstallationPipeworkVisualInspection
        {
            get { return currentGasSafetyRecord.enumOutcomeOfGasInstallationPipeworkVisualInspection; }
        }
        public static PASSFAILNA enumOutcomeOfGasSupplyPipeworkVisualInspection
        {
            get { return currentGasSafetyRecord.enumOutcomeOfGasSupplyPipeworkVisualInspection; }
        }
        public static PASSFAILNA enumOutcomeOfGasTightnessTest
        {
            get { return currentGasSafetyRecord.enumOutcomeOfGasTightnessTest; }
        }
        public static YESNO enumIsTheEmergencyControlValueAccessSatisfactory
        {
            get { return currentGasSafetyRecord.enumIsTheEmergencyControlValueAccessSatisfactory; }
        }
        public static YESNO enumIsTheProtectiveEquipotentialBondingSatisfactory
        {
            get { return currentGasSafetyRecord.enumIsTheProtectiveEquipotentialBondingSatisfactory; }
        }
        public static YESNONA enumCOAlarmPresentAndWorking
        {
            get { return currentGasSafetyRecord.enumCOAlarmPresentAndWorking; }
        }
        public static YESNONA enumSmokeAlarmPresentAndWorking
        {
            get { return currentGasSafetyRecord.enumSmokeAlarmPresentAndWorking; }
        }
        public static String sNextSafetyCheckTitle
        {
            get
            {
                String sRetVal = "NEXT SAFETY CHECK: ";
                // DateTime.MinValue is the default for an unset DateTime and means no date, so
                // only the label is returned. Otherwise ToLongDateString formats the date with the
                // current culture.
                if (currentGasSafetyRecord.dtNextSafetyCheckDateTime != DateTime.MinValue)
                {
                    sRetVal += currentGasSafetyRecord.dtNextSafetyCheckDateTime.ToLongDateString();
                }
                return sRetVal;
            }
        }
        public static String sSignOffTitleAndDate
        {
            get
            {
                String sRetVal = "SIGN OFF: ";
                // Follows the same MinValue rule as the next-check title, so an unset sign-off
                // date leaves just the label.
                if (currentGasSafetyRecord.dtSignOffDateTime != DateTime.MinValue)
                {
                    sRetVal += currentGasSafetyRecord.dtSignOffDateTime.ToLongDateString();
                }
                return sRetVal;
            }
        }
        public static String sReceivedByName
        {
            get { return "Received By: " + currentGasSafetyRecord.sReceivedByName; }
        }
        /// <summary>
        /// Issued By uses the engineer's name, the same field as the Name line in the engineer
        /// block.
        /// </summary>
        public static String sIssuedByName
        {
            get { return "Issued By: " + currentGasSafetyRecord.sEngineerName; }
        }


        /// <summary>
        /// Appends pages to the caller's document and draws the whole record on them; it neither
        /// creates nor saves the document. The first page is always added. Later pages come from
        /// CheckIfNewPageNeeded or from the defects loop, and each one replaces gfx so that later
        /// drawing lands on the newest page.
        /// </summary>
        public static void CreateGasSafetyRecordPDF(ref PdfDocument document, GasSafetyRecordModel aGasSafetyRecord)
        {
            // Must come first, because every property read later in this method reads this field.
            currentGasSafetyRecord = aGasSafetyRecord;

            // The first page is added unconditionally, so each call adds at least one page, even
            // for a record with no appliances.
            PdfPage page = document.AddPage();

            // Graphics for the first page. It is reassigned whenever a new page is added, so all
            // drawing must go through the current gfx.
            XGraphics gfx = XGraphics.FromPdfPage(page);

            // The font family name comes from the platform's ISystemHelper, resolved through
            // Xamarin's DependencyService. All three fonts below share it.
            string sDefaultFont = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();


            // Body text is 8 points and the main heading 14. Row heights below come from these
            // fonts' Height values, not from these numbers directly.
            int iSizeSmallText = 8;
            int iSizeMainHeadingText = 14;

            // Shared by all appliances as ref outputs of PrepareDrawString: the index of the last
            // character laid out, and the measured height of a text block. maxHeight2 keeps the
            // defects height while the remedial block is being measured.
            int iLargeIterator = 0;
            double maxHeight = 0.0;
            double maxHeight2 = 0.0;
            XRect r;

            XFont fontNormal = new XFont(sDefaultFont, iSizeSmallText);
            XFont fontBold = new XFont(sDefaultFont, iSizeSmallText, XFontStyle.Bold);
            XFont fontMainHeading = new XFont(sDefaultFont, iSizeMainHeadingText, XFontStyle.Bold);

            // Used for the centred title and the two-line address headings, where text must wrap
            // inside a box. Single-line rows use gfx.DrawString with an alignment instead.
            XTextFormatter tf = new XTextFormatter(gfx);

            // Margins are percentages of the page: 3% at top and bottom, 10% at left and right. A
            // page 842 points tall and 595 wide gives Y 25.26 and 816.74, X 59.5 and 535.5, and
            // 476 points of content width.
            double dTopMargin = (page.Height / 100) * 3;
            double dBottomMargin = (page.Height - ((page.Height / 100) * 3));

            double dLeftMargin = (page.Width / 100) * 10;
            double dRightMargin = (page.Width - ((page.Width / 100) * 10));

            double dAllContentSpace = dRightMargin - dLeftMargin;

            // Height of the row being drawn. Each row advances the cursor by it before the next
            // row sets it again.
            double dXRectHeight = 0;

            // The single Y cursor, in points from the page top. Everything below is positioned
            // from it, and it is reset to the top margin on every new page.
            double dCurrentYCursorPosition = 0;

            double dRightSideHeadingXRectHeight = 0;

            XImage image = null;
            Stream stream = null;

            double iNewImageX = 0;
            double iNewImageY = 0;
            double iNewImageWidth = 0;
            double iNewImageHeight = 0;

            // When the settings hold a company logo, it is drawn at the top-left of the content
            // area, on the same row as the centred title.
            if (App.SettingsData.byteArrayCompanyLogoPng != null)
            {
                dXRectHeight = fontMainHeading.Height * 2;
                dCurrentYCursorPosition = dTopMargin;

                // The logo bytes are wrapped in a MemoryStream, and PdfSharp reads the image from
                // that stream.
                image = XImage.FromStream(new MemoryStream(App.SettingsData.byteArrayCompanyLogoPng));

                double dPointHeight = image.PointHeight;
                double dPointWidth = image.PointWidth;

                // Scales the logo to the title row height while keeping its aspect: the ratio of
                // target height to native height multiplies the width. An image 200 by 100 points
                // with a 30-point row gives a ratio of 0.3 and a 60 by 30 box.
                iNewImageHeight = dXRectHeight;
                dPointHeight = iNewImageHeight / dPointHeight;
                iNewImageWidth = dPointWidth * dPointHeight;
                iNewImageY = dCurrentYCursorPosition;
                iNewImageX = dLeftMargin;

                gfx.DrawImage(image, new XRect(iNewImageX, iNewImageY, iNewImageWidth, iNewImageHeight));
            }

            // Reset because the logo branch may be skipped. The title row is two heading lines
            // tall whether or not a logo was drawn.
            dXRectHeight = fontMainHeading.Height * 2;
            dCurrentYCursorPosition = dTopMargin;

            tf.Alignment = XParagraphAlignment.Center;
            // The formatter wraps the title inside the full-width box and centres each line.
            // Overlap with the logo or the badge depends only on the title's length.
            tf.DrawString(sGasSafetyRecordTitle, fontMainHeading, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight));


            image = null;

            // Reads an embedded resource from the assembly that holds App.
            // GetManifestResourceStream returns null when no resource has that name, and then no
            // right-hand image is drawn.
            stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("DorviRen.Resources.gassafe.png");
            if (stream != null)
            {
                image = XImage.FromStream(stream);
            }

            if (image != null)
            {
                // Uses the same two-heading-line height as the logo, so both images and the title
                // share one row.
                dXRectHeight = fontMainHeading.Height * 2;
                dCurrentYCursorPosition = dTopMargin;

                double dPointHeight = image.PointHeight;
                double dPointWidth = image.PointWidth;

                iNewImageHeight = dXRectHeight;
                dPointHeight = iNewImageHeight / dPointHeight;
                iNewImageWidth = dPointWidth * dPointHeight;
                iNewImageY = dCurrentYCursorPosition;
                // Right-aligned: the scaled width is subtracted from the right margin, so the
                // image ends on it.
                iNewImageX = dRightMargin - iNewImageWidth;
                gfx.DrawImage(image, new XRect(iNewImageX, iNewImageY, iNewImageWidth, iNewImageHeight));
            }

            // Moves below the title row, then draws a blue rule with 5 points of space above and
            // below. The same 5, rule, 5 pattern separates every section.
            dCurrentYCursorPosition += dXRectHeight;
            dCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;



            // No page check is made before the appliance loop, so the header blocks are drawn on
            // the first page at fixed offsets from the top margin.
            dXRectHeight = fontBold.Height;
            // Both columns share one full-width rectangle and differ only by CenterLeft and
            // CenterRight alignment. Each row's left and right texts are therefore drawn at the
            // same Y.
            gfx.DrawString(sCompanyDetailsTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sEngineerDetailsTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sCompanyName, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sEngineerName, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sCompanyAddress1, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sGasSafeRegisterNo, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sCompanyAddress2, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sIDCardNo, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            // The town row has nothing on the right, so the engineer column skips a line before
            // the Record ID.
            gfx.DrawString(sCompanyTown, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sCompanyCounty, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            // The Record ID shares the county row, after which the company address continues alone
            // on the left.
            gfx.DrawString(sRecordIDTitleAndValue, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sCompanyPostcode, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sCompanyCountry, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);

            dCurrentYCursorPosition += dXRectHeight;
            dCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;


            // Two bold lines tall to fit the landlord title's two lines. The text formatter is
            // used here because it lays out multiple lines inside the box.
            dXRectHeight = fontBold.Height * 2;

            // Alignment is set before each formatter call, so the inspection title sits on the
            // left and the landlord title on the right in the same box.
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(sInspectionAddressTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight));

            tf.Alignment = XParagraphAlignment.Right;
            tf.DrawString(sLandlordDetailsTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight));

            // The customer and landlord rows then pair field by field: name, two address lines,
            // town, county, postcode, country and phone.
            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sInspectionAddressName, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLandlordName, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sInspectionAddressAddress1, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLandlordAddress1, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sInspectionAddressAddress2, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLandlordAddress2, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sInspectionAddressTown, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLandlordTown, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sInspectionAddressCounty, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLandlordCounty, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sInspectionAddressPostcode, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLandlordPostcode, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sInspectionAddressCountry, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLandlordCountry, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;
            dXRectHeight = fontNormal.Height;
            gfx.DrawString(sInspectionAddressContactNo, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sLandlordContactNo, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;

            // Each appliance inspection produces five parts in order: appliance details,
            // inspection details, combustion readings, actions with wrapped defects and remedial
            // text, and the warning-notice line. Unlike the header, each row here checks for room
            // first, so one appliance can run across pages.
            foreach (ApplianceInspectionModel applianceInspection in currentGasSafetyRecord.applianceInspections)
            {
                // Reserves the whole heading band before the first rule. The band is 5 + rule + 5
                // + bold line + 5 + rule + 5, which is the bold height plus 20, so a heading and
                // its two rules never split across pages.
                CheckIfNewPageNeeded(ref gfx, ref document, fontBold.Height + 20, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                dCurrentYCursorPosition += 5;
                gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5;
                dXRectHeight = fontBold.Height;
                // Headings come from the appliance model and are centred across the content width.
                gfx.DrawString(applianceInspection.sApplianceDetailsTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);
                dCurrentYCursorPosition += dXRectHeight;
                dCurrentYCursorPosition += 5;
                gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5;


                dXRectHeight = fontNormal.Height;
                // Each two-column row checks only its own height before drawing, and the cursor
                // advances after both columns are drawn.
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sApplianceLocation, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                gfx.DrawString(applianceInspection.sApplianceOwnedByLandlord, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;
                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sApplianceType, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                gfx.DrawString(applianceInspection.sApplianceInspected, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;
                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sApplianceManufacturer, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                gfx.DrawString(applianceInspection.sApplianceFlueType, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;
                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sApplianceModel, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);

                dCurrentYCursorPosition += dXRectHeight;

                // The inspection-details heading reserves the same band as the appliance heading,
                // so it can start a new page on its own.
                CheckIfNewPageNeeded(ref gfx, ref document, fontBold.Height + 20, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                dCurrentYCursorPosition += 5;
                gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5;
                dXRectHeight = fontBold.Height;
                gfx.DrawString(applianceInspection.sInspectionDetailsTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);
                dCurrentYCursorPosition += dXRectHeight;
                dCurrentYCursorPosition += 5;
                gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5;

                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sOperatingPressureOrHeatInput, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                // The right column is coloured by outcome through YESNONAToColor: YES green, NO
                // red, any other value black.
                gfx.DrawString(applianceInspection.sTerminationSatisfactoryTitle, fontNormal, YESNONAToColor(applianceInspection.enumTerminationSatisfactory), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;
                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sSafetyDevicesOperatingCorrectlyTitle, fontNormal, YESNONAToColor(applianceInspection.enumSafetyDevicesOperatingCorrectly), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                // Flue performance uses the pass/fail/NA helper, so PASS is green and FAIL red.
                gfx.DrawString(applianceInspection.sFluePerformanceChecksTitle, fontNormal, PASSFAILNAToColor(applianceInspection.enumFluePerformanceChecks), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;
                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sSatisfactoryVentilationTitle, fontNormal, YESNONAToColor(applianceInspection.enumSatisfactoryVentilation), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                // Servicing and safe-to-use are YESNO outcomes with no NA, coloured by
                // YESNOToColor.
                gfx.DrawString(applianceInspection.sWasApplianceServicedTitle, fontNormal, YESNOToColor(applianceInspection.enumWasApplianceServiced), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;
                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sVisualConditionOfFlueTitle, fontNormal, YESNONAToColor(applianceInspection.enumVisualConditionOfFlue), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                gfx.DrawString(applianceInspection.sIsApplianceSafeToUseTitle, fontNormal, YESNOToColor(applianceInspection.enumIsApplianceSafeToUse), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;

                // Starts the combustion-analysis section with the same reserved heading band.
                CheckIfNewPageNeeded(ref gfx, ref document, fontBold.Height + 20, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                dCurrentYCursorPosition += 5;
                gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5;
                dXRectHeight = fontBold.Height;
                gfx.DrawString(applianceInspection.sCombustionAnalysisReadingTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);
                dCurrentYCursorPosition += dXRectHeight;
                dCurrentYCursorPosition += 5;
                gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5;

                // Column titles for the minimum and maximum readings are bold, so this row's
                // height and page check use the bold height.
                dXRectHeight = fontBold.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sReading1MinTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                gfx.DrawString(applianceInspection.sReading2MaxTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;
                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                // Reading values are drawn as stored strings, in black, with the first reading on
                // the left and the second on the right.
                gfx.DrawString(applianceInspection.sCOReading1, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                gfx.DrawString(applianceInspection.sCOReading2, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;
                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sCO2Reading1, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                gfx.DrawString(applianceInspection.sCO2Reading2, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;
                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sRatioReading1, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                gfx.DrawString(applianceInspection.sRatioReading2, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;


                // Starts the actions section, which holds the only text in the appliance block
                // that can wrap.
                CheckIfNewPageNeeded(ref gfx, ref document, fontBold.Height + 20, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                dCurrentYCursorPosition += 5;
                gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5;
                dXRectHeight = fontBold.Height;
                gfx.DrawString(applianceInspection.sActionsTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);
                dCurrentYCursorPosition += dXRectHeight;
                dCurrentYCursorPosition += 5;
                gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
                dCurrentYCursorPosition += 5;


                dXRectHeight = fontBold.Height;
                // Bold column titles for defects and remedial action sit above the wrapped blocks
                // on the same two sides.
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                gfx.DrawString(applianceInspection.sDefectsIdentifiedTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
                gfx.DrawString(applianceInspection.sRemedialActionTakenTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

                dCurrentYCursorPosition += dXRectHeight;
                dXRectHeight = fontNormal.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);

                string sDefectsIdentified = "";
                // Empty or null defects print as None, so the left block is never blank.
                if (String.IsNullOrEmpty(applianceInspection.sDefectsIdentified))
                {
                    sDefectsIdentified = "None";
                }
                else
                {
                    sDefectsIdentified = applianceInspection.sDefectsIdentified;
                }

                string sRemedialActionTaken = "";
                // The same None fallback applies to the remedial action text on the right.
                if (String.IsNullOrEmpty(applianceInspection.sRemedialActionTaken))
                {
                    sRemedialActionTaken = "None";
                }
                else
                {
                    sRemedialActionTaken = applianceInspection.sRemedialActionTaken;
                }

                // Defects (left third) and remedial action (right third) are wrapped text of any
                // length. The loop repeats until both measured blocks fit below the same cursor Y
                // on the current page. Each time a block does not fit below the top margin, a new
                // page is added and measuring starts again from the top margin. Blocks that do not
                // fit on a page of their own are drawn down to the bottom margin, and the rest of
                // each goes on the next page.
                XTextFormatterEx2 xtf;
                XTextFormatterEx2 xtfDefects;
                // Formatters are built from the current gfx on each pass, so after a page is added
                // they lay out and draw on the new page.
                while (true)
                {
                    xtfDefects = new XTextFormatterEx2(gfx);
                    // A height of double.MaxValue leaves the box unbounded, so all the text is
                    // laid out and maxHeight returns its full height.
                    r = new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace / 3, double.MaxValue);
                    xtfDefects.Alignment = XParagraphAlignment.Left;
                    xtfDefects.PrepareDrawString(sDefectsIdentified, fontNormal, r, ref iLargeIterator, ref maxHeight);
                    // With the cursor at 700, a bottom margin of 816.74 and defects measuring 150,
                    // the block would end at 850 while the cursor is below the top margin. A page
                    // is added and both blocks are measured again from 25.26. At the top margin a
                    // taller block falls through to be split.
                    if (dCurrentYCursorPosition + maxHeight > dBottomMargin && dCurrentYCursorPosition > dTopMargin)
                    {
                        gfx = XGraphics.FromPdfPage(document.AddPage());
                        dCurrentYCursorPosition = dTopMargin;
                    }
                    else
                    {
                        xtf = new XTextFormatterEx2(gfx);

                        // Keeps the defects height, because the next PrepareDrawString call
                        // overwrites maxHeight with the remedial height.
                        maxHeight2 = maxHeight;

                        // Covers the right third of the content width and ends on the right
                        // margin, leaving the middle third empty between the two blocks.
                        r = new XRect(dRightMargin - dAllContentSpace / 3, dCurrentYCursorPosition, dAllContentSpace / 3, double.MaxValue);
                        xtf.Alignment = XParagraphAlignment.Right;
                        xtf.PrepareDrawString(sRemedialActionTaken, fontNormal, r, ref iLargeIterator, ref maxHeight);
                        // If only the remedial block is too tall for the rest of the page, both
                        // blocks move to a new page together, so they always start at the same Y.
                        if (dCurrentYCursorPosition + maxHeight > dBottomMargin && dCurrentYCursorPosition > dTopMargin)
                        {
                            gfx = XGraphics.FromPdfPage(document.AddPage());
                            dCurrentYCursorPosition = dTopMargin;
                        }
                        else if (dCurrentYCursorPosition + Math.Max(maxHeight, maxHeight2) > dBottomMargin)
                        {
                            // Measured down to the bottom margin only, each formatter keeps the
                            // lines that fit and gives the last character they hold.
                            int iDefectsLastFittingChar = 0;
                            // Reached only at the top margin, with one block taller than the page.
                            // The formatter is given the height that is left, so it lays out only
                            // what fits. With margins of 25.26 and 816.74, each block gets a box
                            // 791.48 tall.
                            r = new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace / 3, dBottomMargin - dCurrentYCursorPosition);
                            xtfDefects.PrepareDrawString(sDefectsIdentified, fontNormal, r, ref iDefectsLastFittingChar, ref maxHeight);
                            // Draws the fitted part now, before gfx is replaced by the next page's
                            // graphics.
                            xtfDefects.DrawString(XBrushes.Black, XStringFormats.TopLeft);
                            r = new XRect(dRightMargin - dAllContentSpace / 3, dCurrentYCursorPosition, dAllContentSpace / 3, dBottomMargin - dCurrentYCursorPosition);
                            xtf.PrepareDrawString(sRemedialActionTaken, fontNormal, r, ref iLargeIterator, ref maxHeight);
                            xtf.DrawString(XBrushes.Black, XStringFormats.TopLeft);

                            // Each string's remainder starts one character after the last one that
                            // fit. The loop then measures the remainders on the new page, so a
                            // very long text can continue over several pages.
                            sDefectsIdentified = sDefectsIdentified.Substring(iDefectsLastFittingChar + 1);
                            // iLargeIterator here holds the value from the bounded remedial
                            // PrepareDrawString call just above, not the earlier unbounded one.
                            sRemedialActionTaken = sRemedialActionTaken.Substring(iLargeIterator + 1);
                            gfx = XGraphics.FromPdfPage(document.AddPage());
                            dCurrentYCursorPosition = dTopMargin;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // Draws the defects and remedial-action blocks that were last prepared.
                xtfDefects.DrawString(XBrushes.Black, XStringFormats.TopLeft);
                xtf.DrawString(XBrushes.Black, XStringFormats.TopLeft);

                // After the loop, maxHeight is the remedial height and maxHeight2 the defects
                // height. The cursor moves down by the taller of the two, so the next row clears
                // both blocks: defects of 40 and remedial of 64 advance it by 64.
                if (maxHeight > maxHeight2)
                {
                    maxHeight2 = maxHeight;
                }

                dCurrentYCursorPosition += maxHeight2;

                dXRectHeight = fontBold.Height;
                CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
                // The warning notice uses the inverse colours: YES, meaning a notice was issued,
                // is red and NO is green.
                gfx.DrawString(applianceInspection.sHasWarningAdviceNoticeBeenIssued, fontBold, InverseYESNOToColor(applianceInspection.enumHasWarningAdviceNoticeBeenIssued), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

                dCurrentYCursorPosition += dXRectHeight;
            }

            // The final-checks heading reserves the same heading band as the appliance headings.
            CheckIfNewPageNeeded(ref gfx, ref document, fontBold.Height + 20, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            dCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            dXRectHeight = fontBold.Height;
            gfx.DrawString(sFinalChecksTitle, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

            dCurrentYCursorPosition += dXRectHeight;
            dCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            dXRectHeight = fontNormal.Height;
            // dXRectHeight stays at the normal line height for the next seven rows, so each page
            // check reuses it.
            CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            // Each outcome line is centred and coloured by its own enum through the matching
            // helper. Its text comes from the label-and-description properties above.
            gfx.DrawString(sOutcomeOfGasInstallationPipeworkVisualInspection, fontNormal, PASSFAILNAToColor(enumOutcomeOfGasInstallationPipeworkVisualInspection), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

            dCurrentYCursorPosition += dXRectHeight;

            CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            gfx.DrawString(sOutcomeOfGasSupplyPipeworkVisualInspection, fontNormal, PASSFAILNAToColor(enumOutcomeOfGasSupplyPipeworkVisualInspection), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

            dCurrentYCursorPosition += dXRectHeight;

            CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            gfx.DrawString(sOutcomeOfGasTightnessTest, fontNormal, PASSFAILNAToColor(enumOutcomeOfGasTightnessTest), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

            dCurrentYCursorPosition += dXRectHeight;

            CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            gfx.DrawString(sIsTheEmergencyControlValueAccessSatisfactory, fontNormal, YESNOToColor(enumIsTheEmergencyControlValueAccessSatisfactory), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

            dCurrentYCursorPosition += dXRectHeight;

            CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            gfx.DrawString(sIsTheProtectiveEquipotentialBondingSatisfactory, fontNormal, YESNOToColor(enumIsTheProtectiveEquipotentialBondingSatisfactory), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

            dCurrentYCursorPosition += dXRectHeight;

            CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            gfx.DrawString(sCOAlarmPresentAndWorking, fontNormal, YESNONAToColor(enumCOAlarmPresentAndWorking), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

            dCurrentYCursorPosition += dXRectHeight;

            CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            gfx.DrawString(sSmokeAlarmPresentAndWorking, fontNormal, YESNONAToColor(enumSmokeAlarmPresentAndWorking), new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

            dCurrentYCursorPosition += dXRectHeight;



            // The next-check line has a rule above it only; the sign-off band's opening rule then
            // follows directly below.
            CheckIfNewPageNeeded(ref gfx, ref document, fontBold.Height + 20, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            dCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;
            dXRectHeight = fontBold.Height;
            // The next-check line is always red, whatever the date.
            gfx.DrawString(sNextSafetyCheckTitle, fontBold, XBrushes.Red, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

            dCurrentYCursorPosition += dXRectHeight;




            CheckIfNewPageNeeded(ref gfx, ref document, fontBold.Height + 20, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            dCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;
            dXRectHeight = fontBold.Height;
            // The sign-off heading shows the date when one is set, between two rules.
            gfx.DrawString(sSignOffTitleAndDate, fontBold, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.Center);

            dCurrentYCursorPosition += dXRectHeight;
            dCurrentYCursorPosition += 5;
            gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;

            dXRectHeight = fontNormal.Height;
            CheckIfNewPageNeeded(ref gfx, ref document, dXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);
            // Received By on the left and Issued By on the right sit above the customer and
            // engineer signature boxes drawn below.
            gfx.DrawString(sReceivedByName, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterLeft);
            gfx.DrawString(sIssuedByName, fontNormal, XBrushes.Black, new XRect(dLeftMargin, dCurrentYCursorPosition, dAllContentSpace, dXRectHeight), XStringFormats.CenterRight);

            dCurrentYCursorPosition += dXRectHeight;




            dCurrentYCursorPosition += 5;
            // Signature boxes are four normal lines tall, since dXRectHeight still holds the
            // normal font height from the names row. The page check reserves that height so both
            // boxes stay on one page.
            dRightSideHeadingXRectHeight = dXRectHeight * 4;

            CheckIfNewPageNeeded(ref gfx, ref document, dRightSideHeadingXRectHeight, dTopMargin, dBottomMargin, ref dCurrentYCursorPosition);

            // Each box is one third of the content width, one at each side, leaving the middle
            // third empty.
            double dAdd = dAllContentSpace / 3;

            var all = new XPoint[] { new XPoint(dLeftMargin, dCurrentYCursorPosition), //topLeft
                                   new XPoint(dLeftMargin + dAdd, dCurrentYCursorPosition), //topRight
                                   new XPoint(dLeftMargin + dAdd, dCurrentYCursorPosition + dRightSideHeadingXRectHeight), //bottomRight
                                   new XPoint(dLeftMargin, dCurrentYCursorPosition + dRightSideHeadingXRectHeight), //bottomLeft
                                   new XPoint(dLeftMargin, dCurrentYCursorPosition)}; //back where we started
            // The fifth point repeats the first, so DrawLines strokes all four sides as a closed
            // outline.
            gfx.DrawLines(XPens.Black, all);

            // The customer and engineer signatures are each stored on the record as JSON.
            if (!String.IsNullOrEmpty(currentGasSafetyRecord.sReceivedBySignatureData))
            {
                // A JSON null deserializes to null, so it is replaced with an empty model before
                // drawing.
                SignatureModel signatureDataCustomer = JsonConvert.DeserializeObject<SignatureModel>(currentGasSafetyRecord.sReceivedBySignatureData) ?? new SignatureModel();
                // The target box matches the outline just drawn, and DrawSignature insets it
                // further.
                Rectangle rectNewSignatureBox = new Rectangle(dLeftMargin, dCurrentYCursorPosition, dAdd, dRightSideHeadingXRectHeight);
                DrawSignature(ref gfx, signatureDataCustomer, rectNewSignatureBox);
            }

            all = new XPoint[] { new XPoint(dRightMargin - dAdd, dCurrentYCursorPosition), //topLeft
                                   new XPoint(dRightMargin, dCurrentYCursorPosition), //topRight
                                   new XPoint(dRightMargin, dCurrentYCursorPosition + dRightSideHeadingXRectHeight), //bottomRight
                                   new XPoint(dRightMargin - dAdd, dCurrentYCursorPosition + dRightSideHeadingXRectHeight), //bottomLeft
                                   new XPoint(dRightMargin - dAdd, dCurrentYCursorPosition)}; //back where we started
            // The engineer's outline mirrors the customer's box against the right margin.
            gfx.DrawLines(XPens.Black, all);

            //DRAW Engineers Signature
            if (!String.IsNullOrEmpty(currentGasSafetyRecord.sEngineerSignatureData))
            {
                // Deserialized from its own JSON field, in the same way as the customer signature.
                SignatureModel signatureDataEngineer = JsonConvert.DeserializeObject<SignatureModel>(currentGasSafetyRecord.sEngineerSignatureData) ?? new SignatureModel();
                Rectangle rectNewSignatureBox = new Rectangle(dRightMargin - dAdd, dCurrentYCursorPosition, dAdd, dRightSideHeadingXRectHeight);
                DrawSignature(ref gfx, signatureDataEngineer, rectNewSignatureBox);
            }


            // Moves past the boxes, adds 15 points of space and a closing rule. The cursor is not
            // used after this.
            dCurrentYCursorPosition += dRightSideHeadingXRectHeight;
            dCurrentYCursorPosition += 15;
            gfx.DrawLine(XPens.Blue, new XPoint(dLeftMargin, dCurrentYCursorPosition), new XPoint(dRightMargin, dCurrentYCursorPosition));
            dCurrentYCursorPosition += 5;




        }
        /// <summary>
        /// Draws one signature by scaling its stored points into the given box. Points equal to
        /// (0,0) separate strokes, and every other point extends the current stroke with a line
        /// from the previous point. The model's pointsArray is rewritten in place with the shifted
        /// points.
        /// </summary>
        public static void DrawSignature(ref XGraphics gfx, SignatureModel signatureDataEngineer, Rectangle rectNewSignatureBox)
        {
            bool bFirstPoint = true;
            double dCompareSize = 0;
            // A copy of the stored box. Only its Width and Height are replaced, with the bounds of
            // the points, and then used as the source size for scaling.
            Rectangle rectCurrentSignatureBox = signatureDataEngineer.rectSignatureBox;

            XPoint firstPoint = new XPoint();
            XPoint secondPoint = new XPoint();

            // Bounds stay 0 when there are no real points. The drawing pass then meets only
            // separators and draws nothing.
            double xMin = 0;
            double xMax = 0;
            double yMin = 0;
            double yMax = 0;

            bool bFirstIteration = true;

            // Insets the target box: the left and top edges move in by 10 points and the right and
            // bottom edges by 20, so strokes stay inside the drawn outline.
            rectNewSignatureBox.Left += 10;
            rectNewSignatureBox.Right -= 20;

            rectNewSignatureBox.Top += 10;
            rectNewSignatureBox.Bottom -= 20;

            // The first pass finds the bounding box of all non-separator points. The first real
            // point seeds all four bounds and is skipped by continue, because it cannot change
            // them.
            foreach (var p in signatureDataEngineer.pointsArray)
            {
                if (p.X != 0 || p.Y != 0)
                {
                    if (bFirstIteration)
                    {
                        bFirstIteration = false;
                        xMin = xMax = p.X;
                        yMin = yMax = p.Y;
                        continue;
                    }

                    if (p.X < xMin)
                    {
                        xMin = p.X;
                    }
                    if (p.X > xMax)
                    {
                        xMax = p.X;
                    }
                    if (p.Y < yMin)
                    {
                        yMin = p.Y;
                    }
                    if (p.Y > yMax)
                    {
                        yMax = p.Y;
                    }
                }
            }

            // The source size is the extent of the strokes, not the capture area, so a signature
            // is stretched to fill the inset box. Points spanning X 40 to 240 and Y 10 to 70 give
            // a 200 by 60 source.
            rectCurrentSignatureBox.Width = xMax - xMin;
            rectCurrentSignatureBox.Height = yMax - yMin;

            Point ofSetPoint = new Point();

            // The offset is the top-left corner of the bounds. Subtracting it makes the
            // signature's extent start at zero on both axes.
            ofSetPoint.X = xMin;
            ofSetPoint.Y = yMin;
            Point resultPoint = new Point(0, 0);

            for (int numberLoop = 0; numberLoop < signatureDataEngineer.pointsArray.Count; numberLoop++)
            {
                // Separators are left unchanged, so stroke breaks survive the shift.
                if (signatureDataEngineer.pointsArray[numberLoop].X == 0)
                {
                    if (signatureDataEngineer.pointsArray[numberLoop].Y == 0)
                    {
                        continue;
                    }
                }

                resultPoint = signatureDataEngineer.pointsArray[numberLoop];
                resultPoint.X -= ofSetPoint.X;
                // A shifted coordinate of zero becomes 1. The leftmost and topmost points,
                // including one at the very corner, can then never turn into (0,0) and be read as
                // a separator in the drawing pass.
                if (resultPoint.X == 0)
                {
                    resultPoint.X = 1;
                }

                resultPoint.Y -= ofSetPoint.Y;
                if (resultPoint.Y == 0)
                {
                    resultPoint.Y = 1;
                }

                // Point is a struct, so the shifted copy must be written back into the list for
                // the drawing pass to see it.
                signatureDataEngineer.pointsArray[numberLoop] = resultPoint;
            }

            foreach (var p in signatureDataEngineer.pointsArray)
            {
                // A separator ends the stroke, and the next real point starts a new one without a
                // connecting line.
                if (p.Equals(new Point(0, 0)))
                {
                    bFirstPoint = true;
                    continue;
                }

                if (bFirstPoint)
                {
                    bFirstPoint = false;
                    // Scales by proportion: the coordinate over the source extent, times the
                    // target extent, added to the target's edge. With a 200-wide source and an
                    // 80-wide target whose left edge is 100, a shifted X of 50 gives 50/200 =
                    // 0.25, times 80 is 20, so X is 120.
                    dCompareSize = p.X / rectCurrentSignatureBox.Width;
                    dCompareSize *= rectNewSignatureBox.Width;
                    firstPoint.X = rectNewSignatureBox.Left + dCompareSize;

                    dCompareSize = p.Y / rectCurrentSignatureBox.Height;
                    dCompareSize *= rectNewSignatureBox.Height;
                    firstPoint.Y = rectNewSignatureBox.Top + dCompareSize;
                }
                else
                {
                    dCompareSize = p.X / rectCurrentSignatureBox.Width;
                    dCompareSize *= rectNewSignatureBox.Width;
                    secondPoint.X = rectNewSignatureBox.Left + dCompareSize;

                    dCompareSize = p.Y / rectCurrentSignatureBox.Height;
                    dCompareSize *= rectNewSignatureBox.Height;
                    secondPoint.Y = rectNewSignatureBox.Top + dCompareSize;

                    // Each following point draws a segment from the previous one and then becomes
                    // the start of the next segment.
                    gfx.DrawLine(XPens.Black, firstPoint, secondPoint);
                    firstPoint = secondPoint;
                }
            }
        }
        /// <summary>
        /// Adds a page only when the row would end strictly below the bottom margin, so a row
        /// ending exactly on the margin stays. On a new page, both gfx and the cursor are replaced
        /// through ref, so the caller's next draw goes to the new page at the top margin.
        /// </summary>
        static void CheckIfNewPageNeeded(ref XGraphics gfx, ref PdfDocument document, double dXRectHeight, double dTopMargin, double dBottomMargin, ref double dCurrentYCursorPosition)
        {
            // XUnit converts implicitly from and to double, so the sum and the comparison are in
            // points.
            XUnit iYCursorPositionWithHeight = (XUnit)(dXRectHeight);
            if ((dCurrentYCursorPosition + iYCursorPositionWithHeight) > dBottomMargin)
            {
                gfx = XGraphics.FromPdfPage(document.AddPage());
                dCurrentYCursorPosition = dTopMargin;
            }
        }
        /// <summary>
        /// Brush for a yes/no/NA outcome: YES green, NO red, and NA or any other value black.
        /// </summary>
        public static XSolidBrush YESNONAToColor(YESNONA yesNoNA)
        {
            switch (yesNoNA)
            {
                case YESNONA.YES:
                    return XBrushes.Green;
                case YESNONA.NO:
                    return XBrushes.Red;
            }

            return XBrushes.Black;
        }
        /// <summary>
        /// The same mapping for outcomes without NA. A value outside YES and NO still falls through
        /// to black.
        /// </summary>
        public static XSolidBrush YESNOToColor(YESNO yesNo)
        {
            switch (yesNo)
            {
                case YESNO.YES:
                    return XBrushes.Green;
                case YESNO.NO:
                    return XBrushes.Red;
            }

            return XBrushes.Black;
        }
        /// <summary>
        /// Reverses the colours for questions where YES is the bad answer. The PDF uses it for
        /// whether a warning advice notice was issued.
        /// </summary>
        public static XSolidBrush InverseYESNOToColor(YESNO yesNo)
        {
            switch (yesNo)
            {
                case YESNO.YES:
                    return XBrushes.Red;
                case YESNO.NO:
                    return XBrushes.Green;
            }

            return XBrushes.Black;
        }
        /// <summary>
        /// PASS is green, FAIL red, and NA or anything else black.
        /// </summary>
        public static XSolidBrush PASSFAILNAToColor(PASSFAILNA passFailNA)
        {
            switch (passFailNA)
            {
                case PASSFAILNA.PASS:
                    return XBrushes.Green;
                case PASSFAILNA.FAIL:
                    return XBrushes.Red;
            }

            return XBrushes.Black;
        }
        /// <summary>
        /// The same colours for the two-valued PASSFAIL enum, with black for any other value.
        /// </summary>
        public static XSolidBrush PASSFAILToColor(PASSFAIL passFail)
        {
            switch (passFail)
            {
                case PASSFAIL.PASS:
                    return XBrushes.Green;
                case PASSFAIL.FAIL:
                    return XBrushes.Red;
            }

            return XBrushes.Black;
        }
    }
}
