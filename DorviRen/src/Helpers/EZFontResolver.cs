using System;
using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace EZFontResolver1
{
    /// <summary>
    /// Font resolver for PDFsharp that serves fonts from memory. The app adds each style of a
    /// family once (App.AddCustomFontToPDFSharp adds the four Roboto files) and sets the single
    /// instance from Get as GlobalFontSettings.FontResolver, so the PDF reports need no fonts
    /// installed on the phone.
    /// </summary>
    public class EZFontResolver : IFontResolver
    {
        #region Fields

        static readonly EZFontResolver _singleton = new EZFontResolver();

        /// <summary>
        /// Registered faces by their face name (family and style, see GetFaceName).
        /// </summary>
        readonly Dictionary<string, EZFontInfo> _dictFonts = new Dictionary<string, EZFontInfo>();

        readonly object _locker = new object();

        #endregion

        #region Construction

        /// <summary>
        /// The one resolver of the app. PDFsharp keeps a single global resolver, so every caller
        /// adds its fonts to this instance.
        /// </summary>
        public static EZFontResolver Get
        {
            get { return _singleton; }
        }

        EZFontResolver()
        {
        }

        #endregion

        #region Adding fonts

        /// <summary>
        /// Adds the font data of one style of a family. Adding the same family and style again
        /// replaces the earlier data. abSimulateBold and abSimulateItalic ask PDFsharp to embolden
        /// or slant the face, for a family that has no real bold or italic file.
        /// </summary>
        public void AddFont(string asFamilyName, XFontStyle enumStyle, byte[] abyteData, bool abSimulateBold = false, bool abSimulateItalic = false)
        {
            if (String.IsNullOrEmpty(asFamilyName))
            {
                throw new ArgumentNullException(nameof(asFamilyName));
            }

            if (abyteData == null || abyteData.Length == 0)
            {
                throw new ArgumentNullException(nameof(abyteData));
            }

            bool bBold = (enumStyle & XFontStyle.Bold) == XFontStyle.Bold;
            bool bItalic = (enumStyle & XFontStyle.Italic) == XFontStyle.Italic;

            string sFaceName = GetFaceName(asFamilyName, bBold, bItalic);

            lock (_locker)
            {
                _dictFonts[sFaceName] = new EZFontInfo(sFaceName, abyteData, abSimulateBold, abSimulateItalic);
            }
        }

        #endregion

        #region IFontResolver

        /// <summary>
        /// Finds the face added for the family and style. When that style was not added, the
        /// regular face (or the nearest one: bold for bold italic, italic for bold italic) is used
        /// and PDFsharp simulates the missing bold or italic. A family that was never added gives
        /// null, which leaves the choice to PDFsharp.
        /// </summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            if (String.IsNullOrEmpty(familyName))
            {
                return null;
            }

            lock (_locker)
            {
                EZFontInfo fontInfo;

                if (_dictFonts.TryGetValue(GetFaceName(familyName, isBold, isItalic), out fontInfo))
                {
                    return new FontResolverInfo(fontInfo.sFaceName, fontInfo.bSimulateBold, fontInfo.bSimulateItalic);
                }

                // Nearest faces, each with the style it still lacks simulated.
                if (isBold && isItalic)
                {
                    if (_dictFonts.TryGetValue(GetFaceName(familyName, true, false), out fontInfo))
                    {
                        return new FontResolverInfo(fontInfo.sFaceName, fontInfo.bSimulateBold, true);
                    }

                    if (_dictFonts.TryGetValue(GetFaceName(familyName, false, true), out fontInfo))
                    {
                        return new FontResolverInfo(fontInfo.sFaceName, true, fontInfo.bSimulateItalic);
                    }
                }

                if (_dictFonts.TryGetValue(GetFaceName(familyName, false, false), out fontInfo))
                {
                    return new FontResolverInfo(fontInfo.sFaceName, isBold || fontInfo.bSimulateBold, isItalic || fontInfo.bSimulateItalic);
                }
            }

            return null;
        }

        /// <summary>
        /// Gives the bytes added for a face name that ResolveTypeface returned, or null for a name
        /// this resolver does not know.
        /// </summary>
        public byte[] GetFont(string faceName)
        {
            lock (_locker)
            {
                EZFontInfo fontInfo;

                if (faceName != null && _dictFonts.TryGetValue(faceName, out fontInfo))
                {
                    return fontInfo.byteData;
                }
            }

            return null;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The face name is the lower-case family with the style, e.g. "roboto|bi", so family
        /// names match without regard to case.
        /// </summary>
        static string GetFaceName(string asFamilyName, bool abBold, bool abItalic)
        {
            string sStyle = "r";

            if (abBold && abItalic)
            {
                sStyle = "bi";
            }
            else if (abBold)
            {
                sStyle = "b";
            }
            else if (abItalic)
            {
                sStyle = "i";
            }

            return asFamilyName.ToLowerInvariant() + "|" + sStyle;
        }

        /// <summary>
        /// One added face: its name, the font file bytes and the styles PDFsharp must simulate.
        /// </summary>
        class EZFontInfo
        {
            public EZFontInfo(string asFaceName, byte[] abyteData, bool abSimulateBold, bool abSimulateItalic)
            {
                sFaceName = asFaceName;
                byteData = abyteData;
                bSimulateBold = abSimulateBold;
                bSimulateItalic = abSimulateItalic;
            }

            public string sFaceName { get; }

            public byte[] byteData { get; }

            public bool bSimulateBold { get; }

            public bool bSimulateItalic { get; }
        }

        #endregion
    }
}
