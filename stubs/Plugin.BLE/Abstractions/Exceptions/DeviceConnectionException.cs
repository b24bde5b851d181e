// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
using System;

namespace Plugin.BLE.Abstractions.Exceptions
{
    /// <summary>
    /// Thrown when a device cannot be connected: it is out of range, unknown, or the radio is off.
    /// </summary>
    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(Guid deviceId, string deviceName, string message) : base(message)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
        }

        public Guid DeviceId { get; }
        public string DeviceName { get; }
    }
}
