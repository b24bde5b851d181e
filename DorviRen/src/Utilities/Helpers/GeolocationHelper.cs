using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DorviRen.Utilities.Helpers
{
    /// <summary>
    /// The phone's position for the GPS stamp on a reading, and its degrees, minutes and seconds
    /// text.
    /// </summary>
    public static class GeolocationHelper
    {
        #region Methods
        /// <summary>
        /// Asks for a fix, waiting at most iTimeoutSecs. Null when there is no fix or no location
        /// service.
        /// </summary>
        public static async Task<Location> GetLocationData(int iTimeoutSecs)
        {
            try
            {
                GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(iTimeoutSecs));
                using (CancellationTokenSource cancellation = new CancellationTokenSource(request.Timeout))
                {
                    return await Geolocation.GetLocationAsync(request, cancellation.Token);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Non-negative degrees as degrees, minutes and seconds to one decimal, e.g. 51°30'26.5";
        /// for the printer the degree sign is spelled "Deg", as the reports do for temperatures.
        /// </summary>
        public static string decimalToDMS(double dDegrees, bool bForPrinter)
        {
            int iDegrees = (int)dDegrees;
            double dMinutes = (dDegrees - iDegrees) * 60;
            int iMinutes = (int)dMinutes;
            double dSeconds = Math.Round((dMinutes - iMinutes) * 60, 1);

            // Rounding can give 60.0 seconds, which carries into the minutes and degrees.
            if (dSeconds >= 60)
            {
                dSeconds -= 60;
                iMinutes++;
            }
            if (iMinutes >= 60)
            {
                iMinutes -= 60;
                iDegrees++;
            }
            return string.Format("{0}{1}{2}'{3:F1}\"", iDegrees, bForPrinter ? "Deg" : "°", iMinutes, dSeconds);
        }
        #endregion
    }
}
