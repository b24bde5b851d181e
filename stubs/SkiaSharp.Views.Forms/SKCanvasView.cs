// Stand-in for the SkiaSharp.Views.Forms package (not served here): only the members DorviRen calls.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// A view the page draws on with SkiaSharp in its PaintSurface handler. Each
    /// <see cref="InvalidateSurface"/> (and each new size from layout) draws on a new surface the
    /// size of the view, one pixel a unit, or 360 x 240 while the view has no size.
    /// </summary>
    public class SKCanvasView : View
    {
        #region Constants

        private const int iDefaultWidth = 360;
        private const int iDefaultHeight = 240;

        #endregion

        #region Events

        /// <summary>
        /// Raised to draw the view on the surface in the arguments.
        /// </summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        #endregion

        #region Public Methods

        /// <summary>
        /// Draws the view again: raises PaintSurface with a new surface.
        /// </summary>
        public void InvalidateSurface()
        {
            int iWidth = PixelSize(Width, WidthRequest, iDefaultWidth);
            int iHeight = PixelSize(Height, HeightRequest, iDefaultHeight);
            SKImageInfo info = new SKImageInfo(iWidth, iHeight);

            using (SKSurface surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width > 0 && height > 0)
            {
                InvalidateSurface();
            }
        }

        #endregion

        #region Private Methods

        private static int PixelSize(double dLaidOut, double dRequested, int iDefault)
        {
            double dSize = dLaidOut > 0 ? dLaidOut : dRequested > 0 ? dRequested : iDefault;
            return Math.Max(1, (int)Math.Ceiling(dSize));
        }

        #endregion
    }

    /// <summary>
    /// The surface to draw on and its size.
    /// </summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    /// <summary>
    /// Conversions between Xamarin.Forms and SkiaSharp values.
    /// </summary>
    public static class Extensions
    {
        public static SKPoint ToSKPoint(this Point point)
        {
            return new SKPoint((float)point.X, (float)point.Y);
        }

        public static Rectangle ToFormsRect(this SKRectI rect)
        {
            return new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
        }
    }
}
