// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.BLE.Abstractions.Contracts
{
    /// <summary>
    /// A Bluetooth LE device found by a scan.
    /// </summary>
    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        int Rssi { get; }
        DeviceState State { get; }

        /// <summary>
        /// The service with this id, or null when the device is not connected.
        /// </summary>
        Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default);
        Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default);
    }
}
