// Stand-in for Android.Locations.LocationManager and Android.Provider.Settings of Mono.Android: location
// providers the host switches on or off.
using System.Collections.Generic;

namespace Android.Locations
{
    /// <summary>
    /// Which location providers are on; all are off until switched on with SetTestProviderEnabled.
    /// </summary>
    public class LocationManager
    {
        #region Constants
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        #endregion

        #region Fields
        readonly HashSet<string> hashEnabledProviders = new HashSet<string>();
        #endregion

        #region Public Methods
        public bool IsProviderEnabled(string provider)
        {
            return hashEnabledProviders.Contains(provider);
        }

        public void SetTestProviderEnabled(string provider, bool enabled)
        {
            if (enabled)
            {
                hashEnabledProviders.Add(provider);
            }
            else
            {
                hashEnabledProviders.Remove(provider);
            }
        }
        #endregion
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        #region Constants
        /// <summary>
        /// Intent action that opens the phone's location settings.
        /// </summary>
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        #endregion
    }
}
