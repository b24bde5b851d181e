/*
 * Builds the pipe-sizing and gas-rate reading reports in four forms: PDF pages drawn with
 * PdfSharp, HTML, plain text for a BLE printer and CSV. The values come from the view model's
 * string fields and from two delimited strings on currentReading. GetPipeSizeCombinations and
 * GetPipesInfomation parse those strings, and their Mode argument picks the output: 0 gives HTML
 * markup, 1 appends CSV lines to the supplied StringBuilder, 2 gives a jagged string array for the
 * PDF tables, and 3 gives printer text. Each PDF method draws top-down on one page, moving a
 * running y position by font heights and fixed gaps inside a band from 10% to 90% of the page
 * width.
 */
using System;
using System.Drawing;
using System.Text;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using DorviRen.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SignaturePad;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace DorviRen.ViewModels
{
    public partial class ViewReportViewModel : BaseViewModel
    {
        /// <summary>
        /// Draws the gas rate report on the given page from the top down. Each row sets dNextLine
        /// to the font height, draws into a rectangle of that height at dCurrentPosition, then adds
        /// that height to dCurrentPosition. Fixed gaps of 5, 15 or 30 points separate the ruled
        /// sections.
        /// </summary>
        public void CreateGasRateReadingReportPDF(ref XGraphics gfx, PdfPage page)
        {
            // The font family comes from the platform implementation of ISystemHelper through
            // DependencyService, so the same family is used for the normal text and the bold
            // header.
            string sFontStyleResult = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            XFont xNormal = new XFont(sFontStyleResult, 20);
            XFont xHeader = new XFont(sFontStyleResult, 40, XFontStyle.Bold);

            // dLeft is 10% of the page width and dMiddle is 90%. dRight is the width of the band
            // between them, not an x coordinate. For a page 600 points wide that gives dLeft 60,
            // dMiddle 540 and dRight 480.
            double dLeft = (double)page.Width / 100 * 10;
            double dMiddle = (double)page.Width - ((double)page.Width / 100 * 10);
            double dRight = dMiddle - dLeft;
            double dCurrentPosition = 0.0;
            double dNextLine = 0.0;

            dNextLine = xHeader.Height;
            // The header rectangle is exactly one font height tall and is centred across the band.
            // The 15-point gap that follows keeps the rule from touching the title.
            gfx.DrawString(sGasRateReportTitle ?? "", xHeader, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.Center);
            dCurrentPosition += dNextLine;

            // Add a bit of a gap here
            dCurrentPosition += 15.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dCurrentPosition), new XPoint(dMiddle, dCurrentPosition));
            dCurrentPosition += 5.0;

            // The job row is skipped only when sJobID is exactly empty. A null sJobID still draws
            // the row, with a blank value from the ?? fallback.
            if (sJobID != "")
            {
                dNextLine = xNormal.Height;
                // The label and the value share one rectangle. The label is aligned left and the
                // value right, which gives a two-column row without measuring either string.
                gfx.DrawString(sJobIDTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
                dCurrentPosition += dNextLine;
            }

            dNextLine = xNormal.Height;
            gfx.DrawString(sReferenceIDTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
            dCurrentPosition += dNextLine;

            dNextLine = xNormal.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
            dCurrentPosition += dNextLine;

            dCurrentPosition += 5.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dCurrentPosition), new XPoint(dMiddle, dCurrentPosition));

            dCurrentPosition += 30.0;

            // METRIC and METRIC2 readings list the initial and final readings. Every other gas
            // rate type shows a single dial type row in their place.
            if (currentReading.gasRateType == GASRATETYPE.METRIC || currentReading.gasRateType == GASRATETYPE.METRIC2)
            {
                dNextLine = xNormal.Height;
                gfx.DrawString(sInitialReadingTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
                gfx.DrawString(sInitialReading ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
                dCurrentPosition += dNextLine;

                dNextLine = xNormal.Height;
                gfx.DrawString(sFinalReadingTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
                gfx.DrawString(sFinalReading ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
                dCurrentPosition += dNextLine;
            }
            else
            {
                dNextLine = xNormal.Height;
                gfx.DrawString(sDialTypeTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
                gfx.DrawString(sDialType ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
                dCurrentPosition += dNextLine;
            }

            dNextLine = xNormal.Height;
            gfx.DrawString(sFuelTypeTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawString(sFuelType ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
            dCurrentPosition += dNextLine;

            dNextLine = xNormal.Height;
            gfx.DrawString(sElapsedTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawString(sElapsedTimeSecs ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
            dCurrentPosition += dNextLine;

            dCurrentPosition += 30.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dCurrentPosition), new XPoint(dMiddle, dCurrentPosition));

            dCurrentPosition += 30.0;

            // Both rate rows use sGasRateTitle as the label. Only the values differ, one taken
            // from the M3H field and one from the FT3H field.
            dNextLine = xNormal.Height;
            gfx.DrawString(sGasRateTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawString(sGasRateReadingM3H ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
            dCurrentPosition += dNextLine;

            dNextLine = xNormal.Height;
            gfx.DrawString(sGasRateTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawString(sGasRateReadingFT3H ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
            dCurrentPosition += dNextLine;

            dNextLine = xNormal.Height;
            gfx.DrawString(sKWGrossTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawString(sKWGross ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
            dCurrentPosition += dNextLine;

            dNextLine = xNormal.Height;
            gfx.DrawString(sKWNetTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawString(sKWNet ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
            dCurrentPosition += dNextLine;

            dCurrentPosition += 30.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dCurrentPosition), new XPoint(dMiddle, dCurrentPosition));

            dCurrentPosition += 5.0;

            // The location row is dropped only when sGPSLocation is exactly empty. The accuracy
            // and app-location rows below are always drawn.
            if (sGPSLocation != "")
            {
                dNextLine = xNormal.Height;
                gfx.DrawString(sGPSLocation ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.Center);
                dCurrentPosition += dNextLine;
            }

            dNextLine = xNormal.Height;
            gfx.DrawString(sGPSAccuracy ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.Center);
            dCurrentPosition += dNextLine;

            dNextLine = xNormal.Height;
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.Center);
            dCurrentPosition += dNextLine;

            dCurrentPosition += 5.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dCurrentPosition), new XPoint(dMiddle, dCurrentPosition));

            dCurrentPosition += 5.0;
        }

        /// <summary>
        /// Parses the '-'-separated runs of dPipeSizeCombinations into rows of exactly eight
        /// columns. When a run has fewer than eight comma fields, its last field is moved into
        /// column 7, the mbar column, and the positions in between are padded. The row is then
        /// emitted in the form that Mode selects. Mode 1 writes into csv, so the caller must pass a
        /// builder in that mode.
        /// </summary>
        public object GetPipeSizeCombinations(ReadingModel model, int Mode = 0, StringBuilder csv = null)
        {
            // Only strings holding both separators are parsed: '-' splits runs and ',' splits
            // columns. Anything else returns null, so callers that cast the result get an empty
            // string in HTML and text, while the PDF path treats it as no rows.
            if (string.IsNullOrEmpty(model.dPipeSizeCombinations) || !(model.dPipeSizeCombinations.Contains("-") && model.dPipeSizeCombinations.Contains(",")))
            {
                return null;
            }

            // These numbers are HTML font size attributes: 1 on phones and 3 on other idioms. They
            // apply to the Mode 0 markup only.
            int fontSize = Device.Idiom == TargetIdiom.Phone ? 1 : 3;
            // A leading, trailing or doubled '-' produces an empty element. The loop stops at the
            // first empty run, so any runs after it are ignored.
            string[] pipes = model.dPipeSizeCombinations.Split(new char[] { '-' });
            int colWidth = 0;
            // Only Mode 0 wraps rows and cells in table tags. In the other modes the row end is a
            // 32-dash rule, but only Mode 3 appends it. Mode 1 flushes each row to csv and Mode 2
            // returns arrays, so neither uses it.
            string startTable = Mode == 0 ? "<tr align =\"center\">\n" : "";
            string endTable = Mode == 0 ? "</tr>\n" : "--------------------------------\n";
            string endCell = Mode == 0 ? "</font ></td >\n" : "\n";
            string fuel = "";
            string tableStr = "";
            // The array is only allocated for modes other than 0, 1 and 3. Slots past an early
            // break stay null, and the PDF drawing skips null rows.
            string[][] tables = null;

            if (Mode == 0)
            {
                // The HTML header has a title cell spanning seven columns and one mbar cell, which
                // matches the eight cells written for each run.
                tableStr = "<body>\n" +
                "<table border=\"1\" width = 100%>\n" +
                string.Format("<th colspan = \"7\" align=\"start\"><font size =\"{0}\">Pipe Run Combinations</font size></th>\n", fontSize) +
                string.Format("<th><font size =\"{0}\">mbar</font size></th>\n", fontSize);
            }
            else if (Mode == 1)
            {
                // Seven commas give the header eight CSV columns, the same count that each run
                // line produces below.
                csv.AppendLine("Pipe Run Combinations,,,,,,,mbar");
            }
            else if (Mode != 3)
            {
                tables = new string[pipes.Length][];
            }

            for (int j = 0; j < pipes.Length; j++)
            {
                if (string.IsNullOrEmpty(pipes[j]))
                {
                    break;
                }

                // sTableLine always has eight slots whatever the field count. fuel is reset for
                // each run so that a previous run's last field cannot leak into this row.
                string[] pipe = pipes[j].Split(new char[] { ',' });
                string[] sTableLine = new string[8];
                int iLength = pipe.Length;
                fuel = "";

                tableStr += startTable;

                for (int i = 0; i < 8; i++)
                {
                    if (Mode == 0)
                    {
                        // Seven columns of 12% plus the mbar column of 16% add up to exactly 100%
                        // of the table width.
                        colWidth = 7 == i ? 16 : 12;
                        tableStr += string.Format("<td width = {0}%><font size =\"{1}\">", colWidth, fontSize);
                    }
                    // With eight or more fields, pipe[i] is read for i up to 7; shorter runs
                    // take the branches below.
                    if (iLength >= 8)
                    {
                        // all columns are there
                        tableStr += (Mode == 3 && !string.IsNullOrEmpty(pipe[i])) ? (pipe[i] + ", ") : pipe[i] + (Mode == 1 ? "," : "");
                        sTableLine[i] = pipe[i];
                    }
                    else if (iLength - 1 == i)
                    {
                        // last column
                        fuel = pipe[i];
                        // The last field is only remembered here and written later at column 7.
                        // Its own slot in sTableLine stays null, and only Mode 1 writes a comma to
                        // hold its place.
                        if (Mode == 1)
                        {
                            tableStr += ",";
                        }
                    }
                    else if (i == 7)
                    {
                        // fuel
                        tableStr += Mode != 3 ? fuel ?? "" : " : ";
                        // This branch is reached only for runs of fewer than eight fields. Trace
                        // "a,b,c" in Mode 1: a, then b, then a comma for the captured c, then four
                        // padding commas, and finally c here. The line is "a,b,,,,,,c", eight
                        // columns under the header. In Mode 3 this position gets the text " : "
                        // instead of the captured value.
                        sTableLine[i] = fuel;
                    }
                    else if (i < iLength)
                    {
                        // add columns in between
                        if (string.IsNullOrEmpty(pipe[i]))
                        {
                            // An empty field keeps its column. Mode 1 writes a bare comma and Mode
                            // 2 stores an empty string.
                            tableStr += Mode == 1 ? "," : "";
                            sTableLine[i] = "";
                        }
                        else
                        {
                            tableStr += (Mode == 3 && !string.IsNullOrEmpty(pipe[i])) ? (pipe[i] + ", ") : pipe[i] + (Mode == 1 ? "," : "");
                            sTableLine[i] = pipe[i];
                        }
                    }
                    else if (Mode == 2)
                    {
                        // Positions past the last field but before column 7 are padded. Mode 2
                        // stores an empty string, Mode 1 writes a comma, and Mode 0 leaves an
                        // empty cell between its tags.
                        sTableLine[i] = "";
                    }
                    else if (Mode == 1)
                    {
                        tableStr += ",";
                    }

                    if (Mode == 0)
                    {
                        tableStr += endCell;
                    }
                }

                // Each run becomes one CSV line. tableStr is cleared afterwards so the next run
                // starts fresh, which also means Mode 1 returns an empty string.
                if (Mode == 1)
                {
                    csv.AppendLine(tableStr);
                    tableStr = "";
                }
                else if (Mode == 0 || Mode == 3)
                {
                    tableStr += endTable;
                }
                else
                {
                    // Rows are stored at their run index, so the array has one row per run up to
                    // the first empty one.
                    tables[j] = sTableLine;
                }
            }

            if (Mode == 0)
            {
                tableStr += "</table>\n</body>\n";
            }

            if (Mode == 2)
            {
                return tables;
            }

            // Modes 0 and 3 return the markup or text built above. Mode 1 returns an empty string
            // because every row has already been sent to csv.
            return tableStr;
        }

        /// <summary>
        /// Parses the '-'-separated runs of dPipeSizes. Each comma-split run is read as label, gas
        /// rate, pipe size and mbar, and the result is emitted in the form that Mode selects. It
        /// returns null for Mode 1 and for data that lacks either separator. Unlike the combination
        /// parser, empty runs are skipped rather than ending the loop.
        /// </summary>
        public object GetPipesInfomation(ReadingModel model, int Mode = 0, StringBuilder csv = null)
        {
            if (string.IsNullOrEmpty(model.dPipeSizes) || !(model.dPipeSizes.Contains("-") && model.dPipeSizes.Contains(",")))
            {
                return null;
            }

            int fontSize = Device.Idiom == TargetIdiom.Phone ? 1 : 3;
            // A trailing '-' leaves an empty last element. It is skipped, so its slot in tables
            // stays null.
            string[] listPipe = model.dPipeSizes.Split(new char[] { '-' });
            string strTable = Mode == 0 ? "<body>\n" +
                "<table border=\"1\" width = 100%>\n" +
                string.Format("<th><font size = \"{0}\">Label</font size></th>\n", fontSize) +
                string.Format("<th><font size = \"{0}\">GasRate</font size></th>\n", fontSize) +
                string.Format("<th><font size = \"{0}\">PipeSize</font size></th>\n", fontSize) +
                string.Format("<th><font size = \"{0}\">mbar</font size></th>\n", fontSize) : "";

            if (Mode == 1)
            {
                csv.AppendLine("Label,GasRate,PipeSize,[ mbar ]");
            }

            // There is one slot per run, including empty runs, which stay null. The PDF table
            // stops at the first null slot, so an empty run in the middle hides every run after it
            // there.
            string[][] tables = new string[listPipe.Length][];

            try
            {
                for (int i = 0; i < listPipe.Length; i++)
                {
                    if (!string.IsNullOrEmpty(listPipe[i]))
                    {
                        string[] parameters = listPipe[i].Split(new char[] { ',' });

                        // Mode 1 writes each run's raw text as a CSV line without re-splitting it.
                        // Its comma-separated fields line up under the four-column header.
                        if (Mode == 1)
                        {
                            csv.AppendLine($"{listPipe[i]}");
                        }
                        else if (Mode == 0)
                        {
                            // Indexing parameters[3] throws when a run has fewer than four fields.
                            // Because the row string is built before the += assignment, that
                            // partial row is never appended. The empty catch then ends the loop,
                            // keeping the rows built so far.
                            strTable +=
                                "<tr align =\"center\">\n" +
                                string.Format("<td width = 20%><font size =\"{0}\">{1}</font size></td>\n", fontSize, parameters[0]) +
                                string.Format("<td width = 30%><font size =\"{0}\">{1}</font size></td>\n", fontSize, parameters[1]) +
                                string.Format("<td width = 20%><font size =\"{0}\">{1}</font size></td>\n", fontSize, parameters[2]) +
                                string.Format("<td width = 30%><font size =\"{0}\">{1}</font size></td>\n", fontSize, parameters[3]) +
                                "</tr>\n";
                        }
                        else if (Mode == 3)
                        {
                            // In the printer text, the sequence "TO" in the label is printed as
                            // "-". The four fields are separated by single spaces, with a 32-dash
                            // rule after each run.
                            strTable += $"{parameters[0].Replace("TO", "-")} {parameters[1]} {parameters[2]} {parameters[3]}" +
                                $"\n--------------------------------\n";
                        }
                        else
                        {
                            // Mode 2 stores the split fields without checking how many there are.
                            tables[i] = parameters;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            // Mode 0 closes the table here. Mode 1 has already written everything to csv, and
            // every mode other than 0, 1 and 3 returns the array.
            switch (Mode)
            {
                case 1:
                    return null;
                case 0:
                    strTable += "</table>\n</body>\n";
                    return strTable;
                case 3:
                    return strTable;
                default:
                    return tables;
            }
        }

        /// <summary>
        /// The HTML report reuses the Mode 0 tables. A cast of a null result gives null, and string
        /// concatenation treats null as empty, so a reading with no pipe data leaves an empty
        /// section between the hr rules.
        /// </summary>
        public string GetPipeSizeReadingReportInHtml()
        {
            string strHTML = "" +
                   "<div style=\"width: 100%\">\n" +
                    string.Format("<h1><center>{0}</center></h1>\n", sPipeSizeReportTitle) +
                   "<hr>\n";

            // This check uses IsNullOrEmpty, unlike the other report forms, so a null job ID also
            // drops the row here.
            if (!string.IsNullOrEmpty(sJobID))
            {
                strHTML += "" +
                   "<div>" + sJobIDTitle + ":" + "<span style=\"float:right\">" + sJobID + "</span></div>\n";
            }

            strHTML +=
                    "<div>" + sReferenceIDTitle + ":" + "<span style=\"float:right\">" + sReferenceID + "</span></div>\n" +
                    "<div>" + sDateTimeTakenTitle + ":" + "<span style=\"float:right\">" + sDateTimeReadingTaken + "</span></div>\n" +
                    "<hr>\n" + (string)GetPipeSizeCombinations(currentReading) + "<hr>\n" +
                    (string)GetPipesInfomation(currentReading) + "<hr>\n" +
                    "<div><center>" + sGPSLocation + "</center></div>\n" +
                    "<div><center>" + sGPSAccuracy + "</center></div>\n" +
                    "<div><center>" + sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation + "</center></div>\n" +
                    "<hr>\n";

            return strHTML;
        }

        /// <summary>
        /// The printer text is 32 characters wide: centred lines come from ReturnCenteredString(32,
        /// ...) and rules are 32 dashes. bFormatTempForPrinter stays true while the string is built
        /// and is reset to false before returning.
        /// </summary>
        public string GetPipeSizeReadingReportForBLEPrinter()
        {
            bFormatTempForPrinter = true;
            string strText =
                ReturnCenteredString(32, sPipeSizeReportTitle) + $"\n" +
                $"--------------------------------\n";

            if (sJobID != "")
            {
                strText += sJobIDTitle + $": {sJobID}\n";
            }

            // The column headings are placed between the combinations text and the pipe list, so
            // they sit directly above the pipe rows. The location and app-location lines use their
            // printer-specific fields.
            strText +=
                sReferenceIDTitle + $": {sReferenceID}\n" +
                sDateTimeTakenTitle + ":\n" +
                $"{sDateTimeReadingTaken}\n" +
                $"--------------------------------\n" +
                sPipeCombinations + $": {sPipePressureUnit}\n" +
                $"--------------------------------\n" +
                $"{(string)GetPipeSizeCombinations(currentReading, 3)}\n" +
                $"{sPipeName} {sPipeGasRate} {sPipeSize} {sPipeSizePressureDrop}\n" +
                $"{(string)GetPipesInfomation(currentReading, 3)}\n" +
                $"--------------------------------\n" +
                ReturnCenteredString(32, sGPSLocationForPrinter) + $"\n" +
                ReturnCenteredString(32, sGPSAccuracy) + $"\n" +
                ReturnCenteredString(32, sReportProducedWithAppLocation) + $"\n" +
                $"--------------------------------\n" + $"\n\n";

            bFormatTempForPrinter = false;
            return strText;
        }

        /// <summary>
        /// Appends the pipe sizing report to asbOutput as CSV rows of the form title,value. The two
        /// parsers are called in Mode 1 so they write their rows straight into the same builder,
        /// and their return values are not needed. A blank line separates each section.
        /// </summary>
        public void CreatePipeSizingReadingReportCSV(StringBuilder asbOutput)
        {
            asbOutput.AppendLine(sPipeSizeReportTitle ?? "");
            asbOutput.AppendLine("");

            if (sJobID != "")
            {
                asbOutput.AppendLine(sJobIDTitle + "," + sJobID);
            }
            asbOutput.AppendLine(sReferenceIDTitle + "," + sReferenceID);
            asbOutput.AppendLine(sDateTimeTakenTitle + "," + sDateTimeReadingTaken);
            asbOutput.AppendLine("");

            // If the reading has no valid combination data, this call returns null before writing
            // anything, and the section is just the blank line that follows.
            GetPipeSizeCombinations(currentReading, 1, asbOutput);
            asbOutput.AppendLine("");

            GetPipesInfomation(currentReading, 1, asbOutput);
            asbOutput.AppendLine("");

            asbOutput.AppendLine(sGPSLocation ?? "");
            asbOutput.AppendLine(sGPSAccuracy ?? "");
            asbOutput.AppendLine(sReportProducedWithAppLocationSetToTitle + "," + sAppLocation);
        }

        /// <summary>
        /// Draws the pipe sizing report on one page: header rows, the eight-column combinations
        /// table, the four-column pipe table, then the location lines. Table rows are fixed at 30
        /// points and the text is offset down inside each box. The column widths are fractions of
        /// the 80% band.
        /// </summary>
        public void CreatePipeSizeReadingReportPDF(ref XGraphics gfx, PdfPage page)
        {
            string sFontStyleResult = DependencyService.Get<ISystemHelper>().GetDefaultSystemFont();
            XFont xNormal = new XFont(sFontStyleResult, 14);
            XFont xBold = new XFont(sFontStyleResult, 17, XFontStyle.Bold);
            XFont xHeader = new XFont(sFontStyleResult, 40, XFontStyle.Bold);

            double dLeft = (double)page.Width / 100 * 10;
            double dMiddle = (double)page.Width - ((double)page.Width / 100 * 10);
            // The bracketed expression reduces to dMiddle - dLeft, the band width W. For a
            // 600-point page W is 480, so column 0 is 57.6 points, column 1 is 76.8 and column 2
            // is 403.2, which is 84% of W. The pipe table columns are 96, 144, 96 and 144, adding
            // up to 480.
            double dColWidth0 = ((double)page.Width - dLeft - ((double)page.Width - dMiddle)) * 0.12;
            double dColWidth1 = ((double)page.Width - dLeft - ((double)page.Width - dMiddle)) * 0.16;
            double dColWidth2 = ((double)page.Width - dLeft - ((double)page.Width - dMiddle)) - dColWidth1;
            double dColWidth35 = ((double)page.Width - dLeft - ((double)page.Width - dMiddle)) * 0.2;
            double dColWidth3 = ((double)page.Width - dLeft - ((double)page.Width - dMiddle)) * 0.3;
            double dColWidth4 = ((double)page.Width - dLeft - ((double)page.Width - dMiddle)) * 0.2;
            double dColWidth5 = ((double)page.Width - dLeft - ((double)page.Width - dMiddle)) * 0.3;

            double dThisColWidth = 0.0;
            double dRight = dMiddle - dLeft;
            double dCurrentPosition = 0.0;
            double dNextLine = 0.0;
            double dCenter = 0.0;
            // Mode 2 returns string[][], but it returns null when the reading has no valid pipe
            // data, so the counts below fall back to zero in that case.
            string[][] csvCombination = (string[][])GetPipeSizeCombinations(currentReading, 2);
            string[][] csvInfo = (string[][])GetPipesInfomation(currentReading, 2);
            int iCombinationCount = csvCombination?.Length ?? 0;
            int iPipesCount = csvInfo?.Length ?? 0;

            dNextLine = xHeader.Height;
            gfx.DrawString(sPipeSizeReportTitle ?? "", xHeader, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.Center);
            dCurrentPosition += dNextLine;

            // Add a bit of a gap here
            dCurrentPosition += 15.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dCurrentPosition), new XPoint(dMiddle, dCurrentPosition));
            dCurrentPosition += 5.0;

            if (sJobID != "")
            {
                dNextLine = xNormal.Height;
                gfx.DrawString(sJobIDTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
                gfx.DrawString(sJobID ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
                dCurrentPosition += dNextLine;
            }
            dNextLine = xNormal.Height;
            gfx.DrawString(sReferenceIDTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawString(sReferenceID ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
            dCurrentPosition += dNextLine;

            dNextLine = xNormal.Height;
            gfx.DrawString(sDateTimeTakenTitle + ":", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawString(sDateTimeReadingTaken ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.CenterRight);
            dCurrentPosition += dNextLine;

            dCurrentPosition += 5.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dCurrentPosition), new XPoint(dMiddle, dCurrentPosition));
            dCurrentPosition += 30.0;

            // The combinations header splits the band into an 84% title box and a 16% unit box.
            // That puts the unit box exactly above column 7 of the rows, because seven 12% cells
            // make up 84%.
            dThisColWidth = dLeft;
            dNextLine = xBold.Height;
            gfx.DrawString(sPipeCombinations, xBold, XBrushes.Black, new XRect(dThisColWidth + 7.5, dCurrentPosition + 3.25, dRight, dNextLine), XStringFormats.CenterLeft);
            gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dColWidth2, 30));

            dThisColWidth += dColWidth2;
            gfx.DrawString(sPipePressureUnit, xBold, XBrushes.Black, new XRect(dThisColWidth, dCurrentPosition + 3.25, dColWidth1, dNextLine), XStringFormats.Center);
            gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dColWidth1, 30));

            dNextLine = xNormal.Height;
            dThisColWidth = dLeft;
            dCurrentPosition += 30.0;

            // Every row index advances the position by 30 points, including null rows that draw
            // nothing, so a null row leaves a blank gap.
            for (int i = 0; i < iCombinationCount; i++)
            {
                if (csvCombination[i] != null)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        // Column 7 uses the 16% width so it lines up under the unit header. The
                        // other seven columns each take 12%.
                        dCenter = j == 7 ? dColWidth1 : dColWidth0;

                        if (csvCombination[i] != null)
                        {
                            if (csvCombination[i][j] != null && !string.IsNullOrEmpty(csvCombination[i][j]))
                            {
                                gfx.DrawString(csvCombination[i][j], xNormal, XBrushes.Black, new XRect(dThisColWidth, dCurrentPosition + 5.0, dCenter, dNextLine), XStringFormats.Center);
                            }
                        }

                        gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dCenter, 30));
                        dThisColWidth += dCenter;
                    }
                }
                dNextLine = xNormal.Height;
                dThisColWidth = dLeft;
                dCurrentPosition += 30.0;
            }

            // This rule sits at the bottom edge of the last combination row. It is then followed
            // by a 30-point gap before the pipe table header.
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dCurrentPosition), new XPoint(dMiddle, dCurrentPosition));
            dCurrentPosition += 30.0;

            // The pipe table header labels are fixed English text, not view-model fields. The
            // 20/30/20/30 widths match the Mode 0 HTML table.
            dThisColWidth = dLeft;
            dNextLine = xBold.Height;
            gfx.DrawString("Label", xBold, XBrushes.Black, new XRect(dThisColWidth, dCurrentPosition + 4.0, dColWidth35, dNextLine), XStringFormats.Center);
            gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dColWidth35, 30));
            dThisColWidth += dColWidth35;
            gfx.DrawString("Gas Rate", xBold, XBrushes.Black, new XRect(dThisColWidth, dCurrentPosition + 4.0, dColWidth3, dNextLine), XStringFormats.Center);
            gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dColWidth3, 30));
            dThisColWidth += dColWidth3;
            gfx.DrawString("Pipe Size", xBold, XBrushes.Black, new XRect(dThisColWidth, dCurrentPosition + 4.0, dColWidth4, dNextLine), XStringFormats.Center);
            gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dColWidth4, 30));
            dThisColWidth += dColWidth4;
            gfx.DrawString("mbar", xBold, XBrushes.Black, new XRect(dThisColWidth, dCurrentPosition + 4.0, dColWidth5, dNextLine), XStringFormats.Center);
            gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dColWidth5, 30));
            dThisColWidth = dLeft;
            dCurrentPosition += 30.0;

            dNextLine = xNormal.Height;
            // Each row reads four entries from the stored fields and is drawn as four 30-point
            // boxes.
            for (int i = 0; i < iPipesCount; i++)
            {
                if (csvInfo[i] != null)
                {
                    dThisColWidth = dLeft;
                    gfx.DrawString(csvInfo[i][0], xNormal, XBrushes.Black, new XRect(dThisColWidth, dCurrentPosition + 5.0, dColWidth35, dNextLine), XStringFormats.Center);
                    gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dColWidth35, 30));
                    dThisColWidth += dColWidth35;
                    gfx.DrawString(csvInfo[i][1], xNormal, XBrushes.Black, new XRect(dThisColWidth, dCurrentPosition + 5.0, dColWidth3, dNextLine), XStringFormats.Center);
                    gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dColWidth3, 30));
                    dThisColWidth += dColWidth3;
                    gfx.DrawString(csvInfo[i][2], xNormal, XBrushes.Black, new XRect(dThisColWidth, dCurrentPosition + 5.0, dColWidth4, dNextLine), XStringFormats.Center);
                    gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dColWidth4, 30));
                    dThisColWidth += dColWidth4;
                    gfx.DrawString(csvInfo[i][3], xNormal, XBrushes.Black, new XRect(dThisColWidth, dCurrentPosition + 5.0, dColWidth5, dNextLine), XStringFormats.Center);
                    gfx.DrawRectangle(XPens.Black, new XRect(dThisColWidth, dCurrentPosition, dColWidth5, 30));
                    dCurrentPosition += 30.0;
                }
                else
                {
                    // The first null slot, left by an empty run, ends the pipe table. Later rows
                    // are not drawn.
                    break;
                }
            }
            dCurrentPosition += 30.0;

            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dCurrentPosition), new XPoint(dMiddle, dCurrentPosition));
            dCurrentPosition += 5.0;

            // As in the gas rate report, only an exactly empty location string drops this row. The
            // accuracy and app-location rows below are always drawn.
            if (sGPSLocation != "")
            {
                dNextLine = xNormal.Height;
                gfx.DrawString(sGPSLocation ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.Center);
                dCurrentPosition += dNextLine;
            }

            dNextLine = xNormal.Height;
            gfx.DrawString(sGPSAccuracy ?? "", xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.Center);
            dCurrentPosition += dNextLine;

            dNextLine = xNormal.Height;
            gfx.DrawString(sReportProducedWithAppLocationSetToTitle + ": " + sAppLocation, xNormal, XBrushes.Black, new XRect(dLeft, dCurrentPosition, dRight, dNextLine), XStringFormats.Center);
            dCurrentPosition += dNextLine;

            dCurrentPosition += 5.0;
            gfx.DrawLine(XPens.Black, new XPoint(dLeft, dCurrentPosition), new XPoint(dMiddle, dCurrentPosition));

            dCurrentPosition += 5.0;
        }
    }
}
