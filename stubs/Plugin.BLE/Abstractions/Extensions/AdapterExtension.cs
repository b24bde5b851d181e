// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Abstractions.Extensions
{
    /// <summary>
    /// Short forms of the adapter's calls.
    /// </summary>
    public static class AdapterExtension
    {
        /// <summary>
        /// Scans for every device until the scan timeout runs out or the token is cancelled.
        /// </summary>
        public static Task StartScanningForDevicesAsync(this IAdapter adapter, CancellationToken cancellationToken)
        {
            return adapter.StartScanningForDevicesAsync(null, cancellationToken);
        }
    }
}
