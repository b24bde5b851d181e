// Stand-in for the ImageFromXamarinUI package (not served here): only the members DorviRen calls.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace ImageFromXamarinUI
{
    /// <summary>
    /// Takes a picture of a view. Drawing a view's content is its renderer's work, which this
    /// machine has not, so the picture is a PNG of the view's size filled with its background.
    /// </summary>
    public static class VisualElementExtension
    {
        #region Constants

        private const int iDefaultWidth = 360;
        private const int iDefaultHeight = 240;

        #endregion

        #region Public Methods

        /// <summary>
        /// A PNG stream of the view's size (one pixel a unit; 360 x 240 while it has no size),
        /// filled with the given background, else the view's BackgroundColor, else transparent.
        /// </summary>
        public static Task<Stream> CaptureImageAsync(this VisualElement view, Color? background = null)
        {
            int iWidth = PixelSize(view.Width, view.WidthRequest, iDefaultWidth);
            int iHeight = PixelSize(view.Height, view.HeightRequest, iDefaultHeight);
            Color clrFill = background ?? (view.BackgroundColor.IsDefault ? Color.Transparent : view.BackgroundColor);

            using (SKSurface surface = SKSurface.Create(new SKImageInfo(iWidth, iHeight)))
            {
                surface.Canvas.Clear(new SKColor((byte)(clrFill.R * 255), (byte)(clrFill.G * 255), (byte)(clrFill.B * 255), (byte)(clrFill.A * 255)));

                using (SKImage image = surface.Snapshot())
                using (SKData data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    MemoryStream stream = new MemoryStream(data.ToArray());
                    return Task.FromResult<Stream>(stream);
                }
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
}
