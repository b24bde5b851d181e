// Stand-in for Android.Graphics (Color, Rect, RectF, PointF, Paint, Typeface, Canvas, Matrix, Bitmap, BitmapFactory)
// of Mono.Android: drawing, measuring and image coding done by SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    #region Color
    /// <summary>
    /// A colour as one ARGB int.
    /// </summary>
    public struct Color
    {
        #region Fields
        readonly int iArgb;
        #endregion

        #region Constructors
        public Color(int r, int g, int b, int a)
        {
            iArgb = ((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF);
        }

        Color(uint argb)
        {
            iArgb = unchecked((int)argb);
        }
        #endregion

        #region Public Properties
        public static Color Transparent
        {
            get { return new Color(0x00000000u); }
        }

        public static Color Gray
        {
            get { return new Color(0xFF888888u); }
        }
        #endregion

        #region Operators
        public static explicit operator int(Color color)
        {
            return color.iArgb;
        }
        #endregion

        #region Internal Methods
        internal SKColor ToSKColor()
        {
            return new SKColor(unchecked((uint)iArgb));
        }
        #endregion
    }
    #endregion

    #region Rect, RectF, PointF
    /// <summary>
    /// A rectangle of whole pixels.
    /// </summary>
    public class Rect
    {
        #region Fields
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        #endregion

        #region Public Methods
        /// <summary>
        /// Moves each side inwards by dx (left and right) and dy (top and bottom).
        /// </summary>
        public void Inset(int dx, int dy)
        {
            Left += dx;
            Top += dy;
            Right -= dx;
            Bottom -= dy;
        }

        public int Height()
        {
            return Bottom - Top;
        }
        #endregion
    }

    /// <summary>
    /// A rectangle in fractional pixels.
    /// </summary>
    public class RectF
    {
        #region Fields
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;
        #endregion

        #region Constructors
        public RectF(Rect r)
        {
            Left = r.Left;
            Top = r.Top;
            Right = r.Right;
            Bottom = r.Bottom;
        }
        #endregion

        #region Internal Methods
        internal SKRect ToSKRect()
        {
            return new SKRect(Left, Top, Right, Bottom);
        }
        #endregion
    }

    /// <summary>
    /// A point (named by an alias in SelectableEntryRenderer, no member used).
    /// </summary>
    public class PointF
    {
    }
    #endregion

    #region Typeface
    /// <summary>
    /// A font face.
    /// </summary>
    public class Typeface
    {
        #region Fields
        static Typeface oDefaultBold;
        #endregion

        #region Constructors
        Typeface(SKTypeface typeface)
        {
            SKTypeface = typeface;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The system's default font in bold.
        /// </summary>
        public static Typeface DefaultBold
        {
            get
            {
                if (oDefaultBold == null)
                {
                    oDefaultBold = new Typeface(SKTypeface.FromFamilyName(null, SKFontStyle.Bold));
                }
                return oDefaultBold;
            }
        }
        #endregion

        #region Internal Properties
        internal SKTypeface SKTypeface { get; }
        #endregion
    }
    #endregion

    #region Paint
    /// <summary>
    /// How to draw: colour, fill or stroke, stroke width, text size and face; it also measures text.
    /// </summary>
    public class Paint
    {
        #region Enums
        public enum Style
        {
            Fill = 0,
            Stroke = 1
        }
        #endregion

        #region Constructors
        public Paint()
        {
            SKPaint = new SKPaint();
        }

        /// <summary>
        /// A copy of paint's settings.
        /// </summary>
        public Paint(Paint paint)
        {
            SKPaint = paint.SKPaint.Clone();
        }
        #endregion

        #region Public Properties
        public Color Color
        {
            get { return new Color(SKPaint.Color.Red, SKPaint.Color.Green, SKPaint.Color.Blue, SKPaint.Color.Alpha); }
            set { SKPaint.Color = value.ToSKColor(); }
        }

        public bool AntiAlias
        {
            get { return SKPaint.IsAntialias; }
            set { SKPaint.IsAntialias = value; }
        }

        public float StrokeWidth
        {
            get { return SKPaint.StrokeWidth; }
            set { SKPaint.StrokeWidth = value; }
        }

        /// <summary>
        /// Text size in pixels.
        /// </summary>
        public float TextSize
        {
            get { return SKPaint.TextSize; }
            set { SKPaint.TextSize = value; }
        }
        #endregion

        #region Internal Properties
        internal SKPaint SKPaint { get; }
        #endregion

        #region Public Methods
        public void SetStyle(Style style)
        {
            SKPaint.Style = style == Style.Stroke ? SKPaintStyle.Stroke : SKPaintStyle.Fill;
        }

        /// <summary>
        /// The width of text in pixels at this paint's size and face.
        /// </summary>
        public float MeasureText(string text)
        {
            return SKPaint.MeasureText(text);
        }

        /// <summary>
        /// The smallest whole-pixel box around the characters start to end - 1 of text, relative to the baseline
        /// origin.
        /// </summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            SKRect rectBounds = new SKRect();
            SKPaint.MeasureText(text.Substring(start, end - start), ref rectBounds);
            bounds.Left = (int)Math.Floor(rectBounds.Left);
            bounds.Top = (int)Math.Floor(rectBounds.Top);
            bounds.Right = (int)Math.Ceiling(rectBounds.Right);
            bounds.Bottom = (int)Math.Ceiling(rectBounds.Bottom);
        }
        #endregion

        #region Internal Methods
        internal void SetTypeface(Typeface typeface)
        {
            SKPaint.Typeface = typeface?.SKTypeface;
        }
        #endregion
    }
    #endregion

    #region Canvas
    /// <summary>
    /// Draws into a bitmap.
    /// </summary>
    public class Canvas
    {
        #region Fields
        readonly SKCanvas oCanvas;
        #endregion

        #region Constructors
        public Canvas(Bitmap bitmap)
        {
            oCanvas = new SKCanvas(bitmap.SKBitmap);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A rectangle with corners of radius rx by ry, filled or stroked as paint says.
        /// </summary>
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint)
        {
            oCanvas.DrawRoundRect(rect.ToSKRect(), rx, ry, paint.SKPaint);
            oCanvas.Flush();
        }
        #endregion
    }
    #endregion

    #region Matrix
    /// <summary>
    /// A 2D transform, built from rotations and scales.
    /// </summary>
    public class Matrix
    {
        #region Public Methods
        /// <summary>
        /// Rotates by degrees (about the origin) after the current transform.
        /// </summary>
        public bool PostRotate(float degrees)
        {
            SKMatrix = SKMatrix.Concat(SKMatrix.CreateRotationDegrees(degrees), SKMatrix);
            return true;
        }

        /// <summary>
        /// Scales by sx, sy before the current transform.
        /// </summary>
        public bool PreScale(float sx, float sy)
        {
            SKMatrix = SKMatrix.Concat(SKMatrix, SKMatrix.CreateScale(sx, sy));
            return true;
        }
        #endregion

        #region Internal Properties
        internal SKMatrix SKMatrix { get; private set; } = SKMatrix.Identity;
        #endregion
    }
    #endregion

    #region Bitmap, BitmapFactory
    /// <summary>
    /// An image in memory.
    /// </summary>
    public class Bitmap
    {
        #region Enums
        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1
        }
        #endregion

        #region Constructors
        internal Bitmap(SKBitmap bitmap)
        {
            SKBitmap = bitmap;
        }
        #endregion

        #region Public Properties
        public int Width
        {
            get { return SKBitmap.Width; }
        }

        public int Height
        {
            get { return SKBitmap.Height; }
        }
        #endregion

        #region Internal Properties
        internal SKBitmap SKBitmap { get; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Writes the image to stream as PNG or JPEG (quality 0 to 100, ignored by PNG); false if it can't be
        /// encoded.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (SKImage image = SKImage.FromBitmap(SKBitmap))
            using (SKData data = image.Encode(format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality))
            {
                if (data == null)
                {
                    return false;
                }
                data.SaveTo(stream);
                return true;
            }
        }

        /// <summary>
        /// The part x, y, width, height of source transformed by m; the new bitmap is as big as the transformed
        /// part's bounds (a quarter turn swaps width and height). filter smooths the resampling.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            SKRect rectDestination = SKRect.Create(0, 0, width, height);
            SKMatrix matrix = m.SKMatrix;
            SKRect rectBounds = matrix.MapRect(rectDestination);

            SKBitmap bitmap = new SKBitmap(new SKImageInfo((int)Math.Round(rectBounds.Width), (int)Math.Round(rectBounds.Height)));
            using (SKCanvas canvas = new SKCanvas(bitmap))
            using (SKPaint paint = new SKPaint { FilterQuality = filter ? SKFilterQuality.Low : SKFilterQuality.None, IsAntialias = filter })
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(-rectBounds.Left, -rectBounds.Top);
                canvas.Concat(ref matrix);
                canvas.DrawBitmap(source.SKBitmap, SKRect.Create(x, y, width, height), rectDestination, paint);
            }
            return new Bitmap(bitmap);
        }

        /// <summary>
        /// A copy of src resized to dstWidth by dstHeight; filter smooths the resampling.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            SKImageInfo info = new SKImageInfo(dstWidth, dstHeight, src.SKBitmap.ColorType, src.SKBitmap.AlphaType);
            return new Bitmap(src.SKBitmap.Resize(info, filter ? SKFilterQuality.Medium : SKFilterQuality.None));
        }
        #endregion
    }

    public static class BitmapFactory
    {
        #region Public Methods
        /// <summary>
        /// The image coded in stream (PNG, JPEG, ...), or null if it isn't one; the stream is read to its end and
        /// left open.
        /// </summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            using (SKData data = SKData.Create(stream))
            {
                SKBitmap bitmap = data == null ? null : SKBitmap.Decode(data);
                return bitmap == null ? null : new Bitmap(bitmap);
            }
        }
        #endregion
    }
    #endregion
}
