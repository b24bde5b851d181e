// PDFsharp 6 names the font style enum XFontStyleEx (its XFontStyle is a struct without
// Regular/Bold/Italic); the report code writes XFontStyle.Bold and so on under using PdfSharp.Drawing.
global using XFontStyle = PdfSharp.Drawing.XFontStyleEx;
