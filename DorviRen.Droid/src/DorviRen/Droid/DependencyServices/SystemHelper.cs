/*
 * Android implementation of ISystemHelper, registered with the Xamarin.Forms dependency service,
 * giving shared code font, directory, location, file and screen facts. Init must run first with a
 * Context: the cache, location, settings, temp-file and image methods all read it from a static
 * field. Screen metrics come instead from the current activity through CrossCurrentActivity.
 * ViewToCreateImageFile decodes an image stream, optionally rotates it, writes it under an Img
 * folder in the external cache and returns the new path.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Locations;
using static System.String;
using Plugin.CurrentActivity;
using DorviRen.Interfaces;
using DorviRen.Resources.Enums;

[assembly: Xamarin.Forms.Dependency(typeof(DorviRen.Droid.DependencyServices.SystemHelper))]
namespace DorviRen.Droid.DependencyServices
{
    public class SystemHelper : ISystemHelper
    {
        /// <summary>
        /// Static, so the one Context set by Init serves every instance; it is null until Init
        /// runs.
        /// </summary>
        static Context _context;

        public static void Init(Context context)
        {
            _context = context;
        }

        public string GetDefaultSystemFont()
        {
            return "Roboto";
        }

        public string GetTemporaryDirectory()
        {
            return Path.GetTempPath();
        }

        public string GetExternalCacheDirectory()
        {
            return _context.ExternalCacheDir.ToString();
        }

        public bool IsLocationServicesOn()
        {
            var service = (LocationManager)_context.GetSystemService(Context.LocationService);
            // True when either the GPS or the network provider is enabled.
            return service.IsProviderEnabled(LocationManager.GpsProvider) ||
                   service.IsProviderEnabled(LocationManager.NetworkProvider);
        }

        public void OpenLocationSettings()
        {
            _context.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public void DeleteAllTempPDFFiles()
        {
            // Matches ".pdf" anywhere in the lowercased full path, not only at the end, and looks
            // only in the top folder of the external cache; e.g. "a.PDF.txt" is deleted too.
            string[] files = Directory.EnumerateFiles(GetExternalCacheDirectory()).Where(file => file.ToLower().Contains(".pdf")).ToArray();
            foreach (var file in files)
            {
                File.Delete(file.ToString());
            }
        }

        public void DeleteAllTempCSVFiles()
        {
            string[] files = Directory.EnumerateFiles(GetExternalCacheDirectory()).Where(file => file.ToLower().Contains(".csv")).ToArray();
            foreach (var file in files)
            {
                File.Delete(file.ToString());
            }
        }

        public double GetScreenWidthInDensityIndependentPixels()
        {
            // Pixel width divided by density; e.g. 1080 pixels at density 2.625 gives about 411.4.
            return (double)CrossCurrentActivity.Current.Activity.ApplicationContext.Resources.DisplayMetrics.WidthPixels / (double)CrossCurrentActivity.Current.Activity.ApplicationContext.Resources.DisplayMetrics.Density;
        }

        public double GetScreenHeightInDensityIndependentPixels()
        {
            return (double)CrossCurrentActivity.Current.Activity.ApplicationContext.Resources.DisplayMetrics.HeightPixels / (double)CrossCurrentActivity.Current.Activity.ApplicationContext.Resources.DisplayMetrics.Density;
        }

        public double GetScreenScaleFactor()
        {
            return CrossCurrentActivity.Current.Activity.ApplicationContext.Resources.DisplayMetrics.Density;
        }

        public string ViewToCreateImageFile(string title, Stream image, CreateImageFormat format, int rotation = 0)
        {

           var bitmap = Android.Graphics.BitmapFactory.DecodeStream(image);

            // The file is named title plus the extension from format.Description(), and an
            // existing file of that name is replaced.
            string dir = Path.Combine(GetExternalCacheDirectory(), "Img");
            string newFile = Path.Combine(dir, title + "." + format.Description());

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            if (File.Exists(newFile))
            {
                File.Delete(newFile);
            }


            using (var stream = new FileStream(newFile, FileMode.Create)) 
            {

                if (rotation != 0)
                {
                    var matrix = new Android.Graphics.Matrix();
                    // Both ratios divide a size by itself, so each is 1 and PreScale leaves the
                    // size unchanged; only the rotation alters the image.
                    var scaleHeight = (float)bitmap.Height / bitmap.Height;
                    var scaleWidth = (float)bitmap.Width / bitmap.Width;
                    matrix.PostRotate(rotation);
                    matrix.PreScale(scaleHeight, scaleWidth);

                    // The rotated copy takes the rotated bounds, so a 90 degree turn of a 400 by
                    // 300 image yields 300 by 400.
                    bitmap = Android.Graphics.Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                }

                // Png selects PNG; every other format value selects JPEG at quality 100.
                bitmap.Compress(
                    (format == CreateImageFormat.Png ? 
                        Android.Graphics.Bitmap.CompressFormat.Png :
                        Android.Graphics.Bitmap.CompressFormat.Jpeg), 
                    100, 
                    stream);
                stream.Close();
                return newFile;
            }
        }
    }
}
