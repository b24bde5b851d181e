/*
 * Lays out ambient-air and multi-room readings from a ReadingModel in two forms: as rows drawn on
 * a PdfSharp page and as lines appended to a CSV StringBuilder. ReadingHelper supplies every
 * title, formatted value and value colour. The PDF methods take the caller's Y cursor and draw
 * each row between margins set at 10% of the page width. They close each section with a rule
 * padded 5 points above and below, then return the advanced cursor. A sensor or room block is
 * emitted only when its flag on the reading is true, in the same order in both formats.
 * CheckIfNewPageNeeded adds a page and resets the cursor through ref parameters.
 */
using System.Text;
using System.Collections.Generic;

using Xamarin.Forms;

using DorviRen.Interfaces;
using DorviRen.Models;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace DorviRen.Helpers
{
  public static partial class EmailHelper
  {
    /// <summary>
    /// Public mutable static flag, initialised to false and shared process-wide by all code using
    /// EmailHelper, so a change made by one caller is seen by every other.
    /// </summary>
    public static bool
      bSeparatorAddedAbove = false;

    /// <summary>
    /// Ten characters held in a public mutable array. The declared size 10 must match the
    /// initializer count or the compiler rejects it, so adding a character means raising the size
    /// too. Because the array is public, any caller can overwrite its elements for everyone.
    /// </summary>
    public static char[]
      invalidChars = new char[10] { '*', '$', '\\', '/', '?', '>', '<', ':', '"', '|' };

    /// <summary>
    /// Private static list of strings, created empty once per process and kept across calls, so
    /// entries persist until code in this class removes them.
    /// </summary>
    private static List<string>
      listTempPDFFilesToAttach = new List<string>();

    /// <summary>
    /// A separate static list from the PDF one, with the same lifetime: created empty once and kept
    /// across calls.
    /// </summary>
    private static List<string>
      listTempCSVFilesToAttach = new List<string>();

    /// <summary>
    /// Draws the ambient-air section starting at adCurrentYCursorPosition and returns the Y just
    /// below the last drawn rule. A fixed header is always drawn first: date/time row, rule, bold
    /// title, rule. Up to three sensor blocks then follow, so the cursor advances by at least two
    /// row heights plus 20 points. gfx must already be drawing on page, because page only supplies
    /// the width used for the margins.
    /// </summary>
    public static double AddAmbientAirReportToPDF(double adCurrentYCursorPosition,
      ref XGraphics gfx, PdfPage page, ReadingModel reading)
    {
      string defaultFontName;

      // The font family comes from the platform implementation of ISystemHelper resolved through
      // DependencyService, so one must be registered for the running platform before this is
      // called.
      defaultFontName = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

      // Fonts are built on every call: 12-point regular for label/value rows and 18-point bold for
      // the section title. Row heights below come from these fonts' Height, so changing a size
      // changes the spacing too.
      XFont normalFont = new XFont(defaultFontName, 12);
      XFont boldFont = new XFont(defaultFontName, 18, XFontStyle.Bold);

      double dXCurrentRectYPos;
      double dXRectHeight;
      double dXRectLeftMargin, dXRectWidth, dXRectRightMargin;


      dXCurrentRectYPos = adCurrentYCursorPosition;

      // The left edge sits at 10% of the page width; for a 612-point-wide page that is 61.2
      // points.
      dXRectLeftMargin = (page.Width / 100) * 10;

      // The right edge mirrors the left margin: 612 - 61.2 = 550.8 for the same page.
      dXRectRightMargin = page.Width - ((page.Width / 100) * 10);


      // Usable row width, 489.6 points in that example. Every rectangle below spans this full
      // width, so left and right alignments land exactly on the margins.
      dXRectWidth = dXRectRightMargin - dXRectLeftMargin;


      dXRectHeight = 0;


      //ambient air report

      dXRectHeight = normalFont.Height;

      // Label and value share one rectangle. The label is aligned CenterLeft and the value
      // CenterRight, which puts them on the same line at opposite margins.
      gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", normalFont, XBrushes.Black,
        new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


      // A null date string is drawn as empty text, so DrawString never receives null.
      gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", normalFont, XBrushes.Black,
        new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


      // Advance past the row, then add 5 points of padding before the rule and 5 after it.
      // Starting at Y=72 with font height h, the rule is drawn at 72 + h + 5 and the next row
      // begins at 72 + h + 10.
      dXCurrentRectYPos += dXRectHeight;

      dXCurrentRectYPos += 5;

      gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
        new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 1

      dXCurrentRectYPos += 5;



      // The title row uses the taller bold font's height so its rectangle fits the larger text,
      // which is centred both horizontally and vertically.
      dXRectHeight = boldFont.Height;

      gfx.DrawString((ReadingHelper.sAmbientAirTitle ?? ""), boldFont, XBrushes.Black,
        new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


      dXCurrentRectYPos += dXRectHeight;

      dXCurrentRectYPos += 5;

      gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
        new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 2

      dXCurrentRectYPos += 5;



      //Output SP1000 enabled

      if (reading.bAmbientAirSP1000Enabled == true)
      {
        // The CO2 block prints the sensor serial centred on its own row, then the CO2 label/value
        // row, then one closing rule.
        dXRectHeight = normalFont.Height;

        gfx.DrawString((ReadingHelper.GetSP1000BLESerialNumberValue(reading) ?? ""), normalFont, XBrushes.Black,
          new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


        dXCurrentRectYPos += dXRectHeight;


        dXRectHeight = normalFont.Height;


        gfx.DrawString(ReadingHelper.sCarbonDioxideTitle + ":", normalFont, XBrushes.Black,
          new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


        // Only the gas value uses a brush chosen by ReadingHelper from the reading; labels and the
        // other values stay black.
        gfx.DrawString(ReadingHelper.GetCO2ReadingPPM(reading) ?? "", normalFont, ReadingHelper.GetPDFCO2ReadingTextColor(reading),
          new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


        dXCurrentRectYPos += dXRectHeight;

        dXCurrentRectYPos += 5;

        gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
          new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 3

        dXCurrentRectYPos += 5;
      }


      //Output SP700 enabled

      if (reading.bAmbientAirSP700Enabled == true)
      {
          // The CO block uses the same layout as the CO2 block: serial row, label/value row, then
          // a rule with 5 points of padding on each side.
          dXRectHeight = normalFont.Height;

          gfx.DrawString(ReadingHelper.GetSP700BLESerialNumberValue(reading) ?? "", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


          dXCurrentRectYPos += dXRectHeight;


          dXRectHeight = normalFont.Height;


          gfx.DrawString(ReadingHelper.sCarbonMonoxideTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetCOReadingPPM(reading) ?? "", normalFont, ReadingHelper.GetPDFCOReadingTextColor(reading),
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;

        dXCurrentRectYPos += 5;

        gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
          new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 4

        dXCurrentRectYPos += 5;
      }


      //Output SP597 enabled

      if (reading.bAmbientAirSP597Enabled == true)
      {
          // This block is the longest: serial, humidity and dry-bulb rows, a rule, then wet-bulb
          // and dew-point rows and a second rule. That adds five row heights plus 20 points. With
          // all three blocks on, the section has six rules in total.
          dXRectHeight = normalFont.Height;

          gfx.DrawString(ReadingHelper.GetSP597BLESerialNumberValue(reading) ?? "", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


          dXCurrentRectYPos += dXRectHeight;
          

          dXRectHeight = normalFont.Height;

          
          gfx.DrawString(ReadingHelper.sRelativeHumidityTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          // Humidity and temperature values are drawn in black, unlike the gas readings, and each
          // falls back to empty text when null.
          gfx.DrawString(ReadingHelper.GetHumidityReadingCurrentUnits(reading) ?? "", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;
        

          dXRectHeight = normalFont.Height;

          
          gfx.DrawString(ReadingHelper.sDryBulbTemperatureTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetTemperatureReadingCurrentUnits(reading) ?? "", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;


          dXCurrentRectYPos += 5;


          gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
            new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 5

          dXCurrentRectYPos += 5;


          // The second half of the block starts after its own rule, so the wet-bulb and dew-point
          // rows form a separate group.
          dXRectHeight = normalFont.Height;

          
          gfx.DrawString(ReadingHelper.sWetBulbTemperatureTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetWetBulbTemperatureReadingCurrentUnits(reading) ?? "", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;


          dXRectHeight = normalFont.Height;

          
          gfx.DrawString(ReadingHelper.sDewPointTemperatureTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetDewPointTemperatureReadingCurrentUnits(reading) ?? "", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;


          dXCurrentRectYPos += 5;


          gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
            new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 6

          dXCurrentRectYPos += 5;
      }


      // The returned cursor already includes the 5-point padding after the last rule, so the
      // caller can draw straight away at this Y.
      return(dXCurrentRectYPos);
    }

    /// <summary>
    /// Writes the same ambient-air content as the PDF method into asbOutput, in the same order, as
    /// comma-separated label,value lines. An empty line stands in for each PDF rule. Nothing is
    /// cleared, so this section is appended after any text already in the builder.
    /// </summary>
    public static void AddAmbientAirReportToCSV(ReadingModel reading, StringBuilder asbOutput)
    {
      // There is no ?? here, but C# string concatenation treats a null operand as empty, so a null
      // date yields a line ending in the comma.
      asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + (ReadingHelper.GetDateTimeReadingTaken(reading)));

      // Blank lines separate the header, the title and each sensor block, matching where the rules
      // fall in the PDF layout.
      asbOutput.AppendLine("");

      asbOutput.AppendLine(ReadingHelper.sAmbientAirTitle ?? "");

      asbOutput.AppendLine("");


      //Output SP1000 enabled

      if (reading.bAmbientAirSP1000Enabled == true)
      {
        // The serial line has no comma, so in a spreadsheet it fills a single cell above its
        // reading.
        asbOutput.AppendLine(ReadingHelper.GetSP1000BLESerialNumberValue(reading) ?? "");

        asbOutput.AppendLine(ReadingHelper.sCarbonDioxideTitle + "," + (ReadingHelper.GetCO2ReadingPPM(reading)));

        asbOutput.AppendLine("");
      }


      //Output SP700 enabled

      if (reading.bAmbientAirSP700Enabled == true)
      {
          asbOutput.AppendLine(ReadingHelper.GetSP700BLESerialNumberValue(reading) ?? "");

          asbOutput.AppendLine(ReadingHelper.sCarbonMonoxideTitle + "," + (ReadingHelper.GetCOReadingPPM(reading)));

          asbOutput.AppendLine("");
      }


      //Output SP597 enabled

      if (reading.bAmbientAirSP597Enabled == true)
      {
          // As in the PDF, the humidity and dry-bulb pair is separated from the wet-bulb and
          // dew-point pair by a blank line.
          asbOutput.AppendLine(ReadingHelper.GetSP597BLESerialNumberValue(reading) ?? "");

          asbOutput.AppendLine(ReadingHelper.sRelativeHumidityTitle + "," + (ReadingHelper.GetHumidityReadingCurrentUnits(reading)));

          asbOutput.AppendLine(ReadingHelper.sDryBulbTemperatureTitle + "," + (ReadingHelper.GetTemperatureReadingCurrentUnits(reading)));

          asbOutput.AppendLine("");


          asbOutput.AppendLine(ReadingHelper.sWetBulbTemperatureTitle + "," + (ReadingHelper.GetWetBulbTemperatureReadingCurrentUnits(reading)));

          asbOutput.AppendLine(ReadingHelper.sDewPointTemperatureTitle + "," + (ReadingHelper.GetDewPointTemperatureReadingCurrentUnits(reading)));

          asbOutput.AppendLine("");
      }
    }

    /// <summary>
    /// Draws the multi-room section from adCurrentYCursorPosition and returns the advanced Y. It
    /// uses the same header, margins and 5-point rule padding as the ambient-air method. Four room
    /// blocks follow in fixed order, 1 to 4. A room appears only when its SP1000 or SP700 flag is
    /// true, and either or both sensor sub-blocks can appear inside it.
    /// </summary>
    public static double AddMultiRoomReportToPDF(double adCurrentYCursorPosition,
      ref XGraphics gfx, PdfPage page, ReadingModel reading)
    {
      string defaultFontName;

      defaultFontName = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();

      XFont normalFont = new XFont(defaultFontName, 12);
      XFont boldFont = new XFont(defaultFontName, 18, XFontStyle.Bold);
      // A 16-point bold font for room headings sits between the 12-point rows and the 18-point
      // section title.
      XFont boldRoomFont = new XFont(defaultFontName, 16, XFontStyle.Bold);

      double dXCurrentRectYPos;
      double dXRectHeight;
      double dXRectLeftMargin, dXRectWidth, dXRectRightMargin;


      dXCurrentRectYPos = adCurrentYCursorPosition;

      dXRectLeftMargin = (page.Width / 100) * 10;

      dXRectRightMargin = page.Width - ((page.Width / 100) * 10);


      dXRectWidth = dXRectRightMargin - dXRectLeftMargin;


      dXRectHeight = 0;


      //Multi-Room report

      dXRectHeight = normalFont.Height;


      gfx.DrawString(ReadingHelper.sDateTimeTakenTitle + ":", normalFont, XBrushes.Black,
        new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


      gfx.DrawString(ReadingHelper.GetDateTimeReadingTaken(reading) ?? "", normalFont, XBrushes.Black,
        new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


      dXCurrentRectYPos += dXRectHeight;

      dXCurrentRectYPos += 5;

      gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
        new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 1

      dXCurrentRectYPos += 5;


      dXRectHeight = boldFont.Height;

      // Section title; a null title is drawn as empty text but still takes a full bold-font row.
      gfx.DrawString(ReadingHelper.sMultiRoomTitle ?? "", boldFont, XBrushes.Black,
        new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


      dXCurrentRectYPos += dXRectHeight;

      dXCurrentRectYPos += 5;

      gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
        new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 2

      dXCurrentRectYPos += 5;


      //Output Room1 enabled

      if (reading.bRoom1SP1000Connected == true || reading.bRoom1SP700Connected == true)
      {
        // The room heading row uses the room-font height and shows the room's name from the
        // reading, or empty text when the name is null.
        dXRectHeight = boldRoomFont.Height;


        gfx.DrawString((reading.sRoom1Name ?? ""), boldRoomFont, XBrushes.Black,
          new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


        dXCurrentRectYPos += dXRectHeight;


        // CO2 sub-block: a centred serial row, then a label/value row, with no rule after it. If
        // the CO sub-block follows, both sit under one heading with no separator between them.
        if (reading.bRoom1SP1000Connected == true)
        {
          dXRectHeight = normalFont.Height;


          gfx.DrawString((ReadingHelper.GetRoom1SP1000BLESerialNumberValue(reading) ?? ""), normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


          dXCurrentRectYPos += dXRectHeight;


          dXRectHeight = normalFont.Height;


          gfx.DrawString(ReadingHelper.sCarbonDioxideTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetRoom1SP1000CO2ReadingPPM(reading) ?? "", normalFont, ReadingHelper.GetPDFRoom1SP1000CO2ReadingTextColor(reading),
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;
        }


        // CO sub-block, drawn after CO2 when both are connected; its value colour comes from the
        // room-specific ReadingHelper method.
        if (reading.bRoom1SP700Connected == true)
        {
          dXRectHeight = normalFont.Height;


          gfx.DrawString((ReadingHelper.GetRoom1SP700BLESerialNumberValue(reading) ?? ""), normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


          dXCurrentRectYPos += dXRectHeight;


          dXRectHeight = normalFont.Height;


          gfx.DrawString(ReadingHelper.sCarbonMonoxideTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetRoom1SP700COReadingPPM(reading) ?? "", normalFont, ReadingHelper.GetPDFRoom1SP700COReadingTextColor(reading),
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;
        }


        // One rule closes the room whatever sensors it had. A room with both sensors adds the
        // heading row, four normal rows and 10 points of padding.
        dXCurrentRectYPos += 5;


        gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
          new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 3

        dXCurrentRectYPos += 5;
      }


      //Output Room2 enabled

      if (reading.bRoom2SP1000Connected == true || reading.bRoom2SP700Connected == true)
      {
        // Room 2 repeats the Room 1 layout, reading only its own name, flags and ReadingHelper
        // getters.
        dXRectHeight = boldRoomFont.Height;


        gfx.DrawString((reading.sRoom2Name ?? ""), boldRoomFont, XBrushes.Black,
          new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


        dXCurrentRectYPos += dXRectHeight;


        if (reading.bRoom2SP1000Connected == true)
        {
          dXRectHeight = normalFont.Height;


          gfx.DrawString((ReadingHelper.GetRoom2SP1000BLESerialNumberValue(reading) ?? ""), normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


          dXCurrentRectYPos += dXRectHeight;


          dXRectHeight = normalFont.Height;


          gfx.DrawString(ReadingHelper.sCarbonDioxideTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetRoom2SP1000CO2ReadingPPM(reading) ?? "", normalFont, ReadingHelper.GetPDFRoom2SP1000CO2ReadingTextColor(reading),
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;
        }


        if (reading.bRoom2SP700Connected == true)
        {
          dXRectHeight = normalFont.Height;


          gfx.DrawString((ReadingHelper.GetRoom2SP700BLESerialNumberValue(reading) ?? ""), normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


          dXCurrentRectYPos += dXRectHeight;


          dXRectHeight = normalFont.Height;


          gfx.DrawString(ReadingHelper.sCarbonMonoxideTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetRoom2SP700COReadingPPM(reading) ?? "", normalFont, ReadingHelper.GetPDFRoom2SP700COReadingTextColor(reading),
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;
        }


        dXCurrentRectYPos += 5;


        gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
          new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 4

        dXCurrentRectYPos += 5;
      }


      //Output Room3 enabled

      if (reading.bRoom3SP1000Connected == true || reading.bRoom3SP700Connected == true)
      {
        // Room 3 uses the same layout. The room blocks are independent, so a disconnected room
        // leaves no gap or rule.
        dXRectHeight = boldRoomFont.Height;


        gfx.DrawString((reading.sRoom3Name ?? ""), boldRoomFont, XBrushes.Black,
          new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


        dXCurrentRectYPos += dXRectHeight;


        if (reading.bRoom3SP1000Connected == true)
        {
          dXRectHeight = normalFont.Height;


          gfx.DrawString((ReadingHelper.GetRoom3SP1000BLESerialNumberValue(reading) ?? ""), normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


          dXCurrentRectYPos += dXRectHeight;


          dXRectHeight = normalFont.Height;


          gfx.DrawString(ReadingHelper.sCarbonDioxideTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetRoom3SP1000CO2ReadingPPM(reading) ?? "", normalFont, ReadingHelper.GetPDFRoom3SP1000CO2ReadingTextColor(reading),
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;
        }


        if (reading.bRoom3SP700Connected == true)
        {
          dXRectHeight = normalFont.Height;


          gfx.DrawString((ReadingHelper.GetRoom3SP700BLESerialNumberValue(reading) ?? ""), normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


          dXCurrentRectYPos += dXRectHeight;


          dXRectHeight = normalFont.Height;


          gfx.DrawString(ReadingHelper.sCarbonMonoxideTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetRoom3SP700COReadingPPM(reading) ?? "", normalFont, ReadingHelper.GetPDFRoom3SP700COReadingTextColor(reading),
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;
        }


        dXCurrentRectYPos += 5;


        gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
          new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 5

        dXCurrentRectYPos += 5;
      }


      //Output Room4 enabled

      if (reading.bRoom4SP1000Connected == true || reading.bRoom4SP700Connected == true)
      {
        // Room 4 is the last block; with every room connected the section ends up with six rules
        // in total.
        dXRectHeight = boldRoomFont.Height;


        gfx.DrawString((reading.sRoom4Name ?? ""), boldRoomFont, XBrushes.Black,
          new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


        dXCurrentRectYPos += dXRectHeight;


        if (reading.bRoom4SP1000Connected == true)
        {
          dXRectHeight = normalFont.Height;


          gfx.DrawString((ReadingHelper.GetRoom4SP1000BLESerialNumberValue(reading) ?? ""), normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


          dXCurrentRectYPos += dXRectHeight;


          dXRectHeight = normalFont.Height;


          gfx.DrawString(ReadingHelper.sCarbonDioxideTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetRoom4SP1000CO2ReadingPPM(reading) ?? "", normalFont, ReadingHelper.GetPDFRoom4SP1000CO2ReadingTextColor(reading),
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;
        }


        if (reading.bRoom4SP700Connected == true)
        {
          dXRectHeight = normalFont.Height;


          gfx.DrawString((ReadingHelper.GetRoom4SP700BLESerialNumberValue(reading) ?? ""), normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.Center);


          dXCurrentRectYPos += dXRectHeight;


          dXRectHeight = normalFont.Height;


          gfx.DrawString(ReadingHelper.sCarbonMonoxideTitle + ":", normalFont, XBrushes.Black,
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterLeft);


          gfx.DrawString(ReadingHelper.GetRoom4SP700COReadingPPM(reading) ?? "", normalFont, ReadingHelper.GetPDFRoom4SP700COReadingTextColor(reading),
            new XRect(dXRectLeftMargin, dXCurrentRectYPos, dXRectWidth, dXRectHeight), XStringFormats.CenterRight);


          dXCurrentRectYPos += dXRectHeight;
        }


        dXCurrentRectYPos += 5;


        gfx.DrawLine(XPens.Black, new XPoint(dXRectLeftMargin, dXCurrentRectYPos),
          new XPoint(dXRectRightMargin, dXCurrentRectYPos));//row 6

        dXCurrentRectYPos += 5;
      }


      // The returned Y includes the padding after the last rule, or after the header rule when no
      // room is connected.
      return (dXCurrentRectYPos);
    }

    /// <summary>
    /// Appends the multi-room section to asbOutput in the same order as the PDF method: date line,
    /// title, then each connected room's name followed by its serial and label,value lines.
    /// </summary>
    public static void AddMultiRoomReportToCSV(ReadingModel reading, StringBuilder asbOutput)
    {
      // The header lines match the ambient-air CSV, so both sections start with the date/time row
      // followed by a blank line.
      asbOutput.AppendLine(ReadingHelper.sDateTimeTakenTitle + "," + (ReadingHelper.GetDateTimeReadingTaken(reading)));

      asbOutput.AppendLine("");

      asbOutput.AppendLine(ReadingHelper.sMultiRoomTitle ?? "");

      asbOutput.AppendLine("");


      //Output Room1 enabled

      if (reading.bRoom1SP1000Connected == true || reading.bRoom1SP700Connected == true)
      {
        // The room name is a line of its own with no comma; a null name gives an empty line that
        // looks the same as a separator.
        asbOutput.AppendLine(reading.sRoom1Name ?? "");


        if (reading.bRoom1SP1000Connected == true)
        {
          asbOutput.AppendLine(ReadingHelper.GetRoom1SP1000BLESerialNumberValue(reading) ?? "");

          asbOutput.AppendLine(ReadingHelper.sCarbonDioxideTitle + "," + (ReadingHelper.GetRoom1SP1000CO2ReadingPPM(reading)));
        }


        if (reading.bRoom1SP700Connected == true)
        {
          asbOutput.AppendLine(ReadingHelper.GetRoom1SP700BLESerialNumberValue(reading) ?? "");

          asbOutput.AppendLine(ReadingHelper.sCarbonMonoxideTitle + "," + (ReadingHelper.GetRoom1SP700COReadingPPM(reading)));
        }


        // One blank line ends each room block where the PDF draws the room's closing rule. No
        // blank line separates the CO2 and CO lines inside a room.
        asbOutput.AppendLine("");
      }


      //Output Room2 enabled

      if (reading.bRoom2SP1000Connected == true || reading.bRoom2SP700Connected == true)
      {
        asbOutput.AppendLine(reading.sRoom2Name ?? "");


        if (reading.bRoom2SP1000Connected == true)
        {
          asbOutput.AppendLine(ReadingHelper.GetRoom2SP1000BLESerialNumberValue(reading) ?? "");

          asbOutput.AppendLine(ReadingHelper.sCarbonDioxideTitle + "," + (ReadingHelper.GetRoom2SP1000CO2ReadingPPM(reading)));
        }


        if (reading.bRoom2SP700Connected == true)
        {
          asbOutput.AppendLine(ReadingHelper.GetRoom2SP700BLESerialNumberValue(reading) ?? "");

          asbOutput.AppendLine(ReadingHelper.sCarbonMonoxideTitle + "," + (ReadingHelper.GetRoom2SP700COReadingPPM(reading)));
        }


        asbOutput.AppendLine("");
      }


      //Output Room3 enabled

      if (reading.bRoom3SP1000Connected == true || reading.bRoom3SP700Connected == true)
      {
        asbOutput.AppendLine(reading.sRoom3Name ?? "");


        if (reading.bRoom3SP1000Connected == true)
        {
          asbOutput.AppendLine(ReadingHelper.GetRoom3SP1000BLESerialNumberValue(reading) ?? "");

          asbOutput.AppendLine(ReadingHelper.sCarbonDioxideTitle + "," + (ReadingHelper.GetRoom3SP1000CO2ReadingPPM(reading)));
        }


        if (reading.bRoom3SP700Connected == true)
        {
          asbOutput.AppendLine(ReadingHelper.GetRoom3SP700BLESerialNumberValue(reading) ?? "");

          asbOutput.AppendLine(ReadingHelper.sCarbonMonoxideTitle + "," + (ReadingHelper.GetRoom3SP700COReadingPPM(reading)));
        }


        asbOutput.AppendLine("");
      }


      //Output Room4 enabled

      if (reading.bRoom4SP1000Connected == true || reading.bRoom4SP700Connected == true)
      {
        asbOutput.AppendLine(reading.sRoom4Name ?? "");


        if (reading.bRoom4SP1000Connected == true)
        {
          asbOutput.AppendLine(ReadingHelper.GetRoom4SP1000BLESerialNumberValue(reading) ?? "");

          asbOutput.AppendLine(ReadingHelper.sCarbonDioxideTitle + "," + (ReadingHelper.GetRoom4SP1000CO2ReadingPPM(reading)));
        }


        if (reading.bRoom4SP700Connected == true)
        {
          asbOutput.AppendLine(ReadingHelper.GetRoom4SP700BLESerialNumberValue(reading) ?? "");

          asbOutput.AppendLine(ReadingHelper.sCarbonMonoxideTitle + "," + (ReadingHelper.GetRoom4SP700COReadingPPM(reading)));
        }


        asbOutput.AppendLine("");
      }
    }

    /// <summary>
    /// Starts a new page when a row of height dXRectHeight placed at the current cursor would reach
    /// past dBottomMargin. dBottomMargin is an absolute Y limit measured from the top of the page,
    /// not a margin width. gfx and dCurrentYCursorPosition are updated through ref, so the caller
    /// must keep using the passed variables afterwards. When the row fits, nothing changes.
    /// </summary>
    private static void CheckIfNewPageNeeded(ref XGraphics gfx, ref PdfDocument document, double dXRectHeight,
      double dTopMargin, double dBottomMargin, ref double dCurrentYCursorPosition)
    {
      // The double converts implicitly to an XUnit in points, so the sum and comparison below stay
      // in points.
      XUnit xRectHeight = dXRectHeight;

      // Example: cursor 760, row height 14 and limit 770 give 774 > 770, so a page is added. A row
      // ending exactly at the limit still fits, because the test is strictly greater.
      if (dCurrentYCursorPosition + xRectHeight > dBottomMargin)
      {
        // The new page is appended to document and gfx is replaced by a graphics object for it, so
        // later drawing goes to the new page while earlier pages keep what was already drawn on
        // them.
        gfx = XGraphics.FromPdfPage(document.AddPage());

        // The cursor is reset to dTopMargin, so the pending row is drawn at the top of the new
        // page.
        dCurrentYCursorPosition = dTopMargin;
      }
    }
  }
}
