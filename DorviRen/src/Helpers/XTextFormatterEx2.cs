using System;
using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace DorviRen.Helpers
{
    /// <summary>
    /// Text formatter that works in two steps: PrepareDrawString breaks a text into lines that fit
    /// the width of a layout rectangle and reports the height they need, so the caller can move to
    /// a new page before anything is drawn; DrawString then draws the prepared lines. Line breaks
    /// in the text start new lines, and a word wider than the rectangle is split.
    /// </summary>
    public class XTextFormatterEx2
    {
        #region Fields

        readonly XGraphics _gfx;

        XFont _font;
        XRect _layoutRectangle;
        double _dLineSpace;

        /// <summary>
        /// The lines prepared by the last PrepareDrawString that fit the layout rectangle, with
        /// their measured widths.
        /// </summary>
        readonly List<string> _listLines = new List<string>();
        readonly List<double> _listLineWidths = new List<double>();

        #endregion

        #region Construction

        public XTextFormatterEx2(XGraphics gfx)
        {
            _gfx = gfx ?? throw new ArgumentNullException(nameof(gfx));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Horizontal alignment of the lines in the layout rectangle. Default and Justify place the
        /// lines on the left like Left.
        /// </summary>
        public XParagraphAlignment Alignment { get; set; } = XParagraphAlignment.Left;

        #endregion

        #region Methods

        /// <summary>
        /// Breaks asText into lines of the font that fit arectLayout's width, keeping as many as fit
        /// its height. iLastFittingChar is set to the index in asText of the last character that
        /// fits (-1 when none does), and dNeededHeight to the height of the lines kept.
        /// </summary>
        public void PrepareDrawString(string asText, XFont font, XRect arectLayout, ref int iLastFittingChar, ref double dNeededHeight)
        {
            _font = font ?? throw new ArgumentNullException(nameof(font));
            _layoutRectangle = arectLayout;
            _dLineSpace = font.GetHeight();

            _listLines.Clear();
            _listLineWidths.Clear();

            iLastFittingChar = -1;
            dNeededHeight = 0;

            if (String.IsNullOrEmpty(asText))
            {
                return;
            }

            // Each entry is one line and the index in asText of its last character.
            List<KeyValuePair<string, int>> listBrokenLines = BreakIntoLines(asText);

            foreach (KeyValuePair<string, int> line in listBrokenLines)
            {
                if (dNeededHeight + _dLineSpace > _layoutRectangle.Height)
                {
                    break;
                }

                _listLines.Add(line.Key);
                _listLineWidths.Add(_gfx.MeasureString(line.Key, _font).Width);

                dNeededHeight += _dLineSpace;
                iLastFittingChar = line.Value;
            }
        }

        /// <summary>
        /// Draws the lines of the last PrepareDrawString from the top of the layout rectangle.
        /// Only a top-left string format is taken, as with PDFsharp's XTextFormatter.
        /// </summary>
        public void DrawString(XBrush brush, XStringFormat format)
        {
            if (format == null || format.Alignment != XStringAlignment.Near || format.LineAlignment != XLineAlignment.Near)
            {
                throw new ArgumentException("Only TopLeft alignment is supported", nameof(format));
            }

            double dY = _layoutRectangle.Y;

            for (int iLine = 0; iLine < _listLines.Count; iLine++)
            {
                double dX = _layoutRectangle.X;

                if (Alignment == XParagraphAlignment.Right)
                {
                    dX = _layoutRectangle.X + _layoutRectangle.Width - _listLineWidths[iLine];
                }
                else if (Alignment == XParagraphAlignment.Center)
                {
                    dX = _layoutRectangle.X + (_layoutRectangle.Width - _listLineWidths[iLine]) / 2;
                }

                if (_listLines[iLine].Length > 0)
                {
                    _gfx.DrawString(_listLines[iLine], _font, brush, new XRect(dX, dY, _listLineWidths[iLine], _dLineSpace), XStringFormats.TopLeft);
                }

                dY += _dLineSpace;
            }
        }

        /// <summary>
        /// Splits the text at its line breaks and then word by word at the rectangle's width. A
        /// word that is wider than the rectangle on its own is split between characters.
        /// </summary>
        List<KeyValuePair<string, int>> BreakIntoLines(string asText)
        {
            List<KeyValuePair<string, int>> listLines = new List<KeyValuePair<string, int>>();
            double dMaxWidth = _layoutRectangle.Width;

            string sLine = "";
            int iLineEnd = -1;
            int iPos = 0;

            while (iPos < asText.Length)
            {
                char cChar = asText[iPos];

                if (cChar == '\r' || cChar == '\n')
                {
                    // "\r\n" counts as one break.
                    if (cChar == '\r' && iPos + 1 < asText.Length && asText[iPos + 1] == '\n')
                    {
                        iPos++;
                    }

                    listLines.Add(new KeyValuePair<string, int>(sLine, iPos));
                    sLine = "";
                    iLineEnd = iPos;
                    iPos++;
                    continue;
                }

                if (cChar == ' ')
                {
                    // Spaces at the start of a wrapped line are dropped.
                    if (sLine.Length > 0)
                    {
                        sLine += " ";
                    }
                    iLineEnd = iPos;
                    iPos++;
                    continue;
                }

                // The next word runs up to the next space or line break.
                int iWordEnd = iPos;
                while (iWordEnd < asText.Length && asText[iWordEnd] != ' ' && asText[iWordEnd] != '\r' && asText[iWordEnd] != '\n')
                {
                    iWordEnd++;
                }
                string sWord = asText.Substring(iPos, iWordEnd - iPos);

                if (_gfx.MeasureString(sLine + sWord, _font).Width <= dMaxWidth)
                {
                    sLine += sWord;
                    iLineEnd = iWordEnd - 1;
                    iPos = iWordEnd;
                    continue;
                }

                if (sLine.Trim().Length > 0)
                {
                    // The word goes to the next line.
                    listLines.Add(new KeyValuePair<string, int>(sLine.TrimEnd(' '), iLineEnd));
                    sLine = "";
                    continue;
                }

                // A word too wide for a line of its own: as many characters as fit (at least one).
                int iChars = 1;
                while (iChars < sWord.Length && _gfx.MeasureString(sWord.Substring(0, iChars + 1), _font).Width <= dMaxWidth)
                {
                    iChars++;
                }
                listLines.Add(new KeyValuePair<string, int>(sWord.Substring(0, iChars), iPos + iChars - 1));
                sLine = "";
                iLineEnd = iPos + iChars - 1;
                iPos += iChars;
            }

            if (sLine.Length > 0)
            {
                listLines.Add(new KeyValuePair<string, int>(sLine.TrimEnd(' '), iLineEnd));
            }

            return listLines;
        }

        #endregion
    }
}
