// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    /// <summary>
    /// A GATT characteristic: its last value, reads, writes and notifications.
    /// </summary>
    public interface ICharacteristic
    {
        /// <summary>
        /// Raised for each notification while updates are started.
        /// </summary>
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        Guid Id { get; }
        byte[] Value { get; }
        /// <summary>
        /// Value as UTF-8 text; "" when there is no value.
        /// </summary>
        string StringValue { get; }

        Task<byte[]> ReadAsync(CancellationToken cancellationToken = default);
        Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default);
        Task StartUpdatesAsync(CancellationToken cancellationToken = default);
        Task StopUpdatesAsync(CancellationToken cancellationToken = default);
    }
}
