// Stand-in for the Plugin.BLE package (not served here): a characteristic of a simulated device.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Utils;

namespace Plugin.BLE
{
    /// <summary>
    /// A characteristic of a simulated device. Push sets its value and, while the app has
    /// started updates on a connected device, raises ValueUpdated; ReadAsync answers the bytes
    /// last pushed; WriteAsync keeps what the app wrote, in order.
    /// </summary>
    public class SimulatedCharacteristic : ICharacteristic
    {
        #region Fields
        private readonly object oLock = new object();
        private readonly List<SimulatedWrite> listWritten = new List<SimulatedWrite>();
        private byte[] _byteArrayValue = new byte[0];
        private bool _bUpdating;
        #endregion

        #region Constructor
        internal SimulatedCharacteristic(SimulatedService service, Guid id)
        {
            Service = service;
            Id = id;
        }
        #endregion

        #region ICharacteristic
        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Guid Id { get; }

        public byte[] Value
        {
            get
            {
                lock (oLock)
                {
                    return _byteArrayValue;
                }
            }
        }

        public string StringValue => Encoding.UTF8.GetString(Value);

        public Task<byte[]> ReadAsync(CancellationToken cancellationToken = default)
        {
            if (!IsConnected)
            {
                return Task.FromException<byte[]>(NotConnected());
            }
            return Task.FromResult(ByteArray.Copy(Value));
        }

        public Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            if (!IsConnected)
            {
                return Task.FromException<bool>(NotConnected());
            }
            SimulatedWrite write = new SimulatedWrite(Service.Id, Id, ByteArray.Copy(data));
            lock (oLock)
            {
                listWritten.Add(write);
            }
            Service.Device.RecordWrite(write);
            return Task.FromResult(true);
        }

        public Task StartUpdatesAsync(CancellationToken cancellationToken = default)
        {
            if (!IsConnected)
            {
                return Task.FromException(NotConnected());
            }
            IsUpdating = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync(CancellationToken cancellationToken = default)
        {
            IsUpdating = false;
            return Task.CompletedTask;
        }
        #endregion

        #region Simulation
        public SimulatedService Service { get; }

        /// <summary>
        /// True between the app's StartUpdatesAsync and its StopUpdatesAsync or a disconnection.
        /// </summary>
        public bool IsUpdating
        {
            get
            {
                lock (oLock)
                {
                    return _bUpdating;
                }
            }
            internal set
            {
                lock (oLock)
                {
                    _bUpdating = value;
                }
            }
        }

        /// <summary>
        /// What the app wrote to this characteristic, oldest first.
        /// </summary>
        public IReadOnlyList<SimulatedWrite> Written
        {
            get
            {
                lock (oLock)
                {
                    return listWritten.ToArray();
                }
            }
        }

        /// <summary>
        /// Sets the value the device holds. True when the app was notified through ValueUpdated.
        /// </summary>
        public bool Push(byte[] byteArrayValue)
        {
            lock (oLock)
            {
                _byteArrayValue = ByteArray.Copy(byteArrayValue);
            }
            if (!IsUpdating || !IsConnected)
            {
                return false;
            }
            ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            return true;
        }

        private bool IsConnected => Service.Device.State == DeviceState.Connected;

        private InvalidOperationException NotConnected()
        {
            return new InvalidOperationException("The device " + Service.Device.Name + " is not connected.");
        }
        #endregion
    }
}
