// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A position on the earth.
    /// </summary>
    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Horizontal accuracy in metres, when known.
        /// </summary>
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.UtcNow;
    }

    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    /// <summary>
    /// How precise a fix to ask for and how long to wait for it.
    /// </summary>
    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    /// <summary>
    /// The phone's position. The stand-in phone has no GPS: it answers the location a host or a
    /// test set in CurrentLocation, else null (no fix).
    /// </summary>
    public static class Geolocation
    {
        #region Properties
        public static Location CurrentLocation { get; set; }
        #endregion

        #region Methods
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(CurrentLocation);
        }

        public static Task<Location> GetLocationAsync()
        {
            return Task.FromResult(CurrentLocation);
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            return Task.FromResult(CurrentLocation);
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            return Task.FromResult(CurrentLocation);
        }
        #endregion
    }
}
