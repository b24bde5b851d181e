// Stand-in for the Plugin.BLE package (not served here): a device of the simulated radio.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    /// <summary>
    /// A device added to the simulated radio. While connected it gives the app any service and
    /// characteristic it asks for by GUID, creating them on first request. A host or a test pushes
    /// bytes to its characteristics and reads what the app wrote in Written.
    /// </summary>
    public class SimulatedDevice : IDevice
    {
        #region Fields
        private readonly object oLock = new object();
        private readonly SimulatedAdapter adapter;
        private readonly List<SimulatedService> listServices = new List<SimulatedService>();
        private readonly List<SimulatedWrite> listWritten = new List<SimulatedWrite>();
        private DeviceState _enumState = DeviceState.Disconnected;
        #endregion

        #region Constructor
        internal SimulatedDevice(string sName, Guid id, SimulatedAdapter adapter)
        {
            Name = sName;
            Id = id;
            this.adapter = adapter;
        }
        #endregion

        #region IDevice
        public Guid Id { get; }

        public string Name { get; }

        /// <summary>
        /// Signal strength the scan reports; 0 unless a host or a test sets it.
        /// </summary>
        public int Rssi { get; set; }

        public DeviceState State
        {
            get
            {
                lock (oLock)
                {
                    return _enumState;
                }
            }
            internal set
            {
                lock (oLock)
                {
                    _enumState = value;
                }
            }
        }

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
        {
            if (State != DeviceState.Connected)
            {
                return Task.FromResult<IService>(null);
            }
            return Task.FromResult<IService>(GetOrAddService(id));
        }

        public Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default)
        {
            if (State != DeviceState.Connected)
            {
                return Task.FromResult<IReadOnlyList<IService>>(new IService[0]);
            }
            return Task.FromResult<IReadOnlyList<IService>>(Services.ToArray<IService>());
        }
        #endregion

        #region Simulation
        /// <summary>
        /// The parameters of the app's last connection request.
        /// </summary>
        public ConnectParameters ConnectParameters { get; internal set; }

        /// <summary>
        /// The services so far, in the order they were first asked for or added.
        /// </summary>
        public IReadOnlyList<SimulatedService> Services
        {
            get
            {
                lock (oLock)
                {
                    return listServices.ToArray();
                }
            }
        }

        /// <summary>
        /// Everything the app wrote to this device's characteristics, oldest first.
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
        /// Raised on each write by the app, so a test can answer a command.
        /// </summary>
        public event EventHandler<SimulatedWrite> WriteReceived;

        public SimulatedService GetOrAddService(Guid serviceId)
        {
            lock (oLock)
            {
                SimulatedService service = listServices.FirstOrDefault(s => s.Id == serviceId);
                if (service == null)
                {
                    service = new SimulatedService(this, serviceId);
                    listServices.Add(service);
                }
                return service;
            }
        }

        public SimulatedCharacteristic GetOrAddCharacteristic(Guid serviceId, Guid characteristicId)
        {
            return GetOrAddService(serviceId).GetOrAddCharacteristic(characteristicId);
        }

        /// <summary>
        /// The first characteristic with this id in any service, or null.
        /// </summary>
        public SimulatedCharacteristic FindCharacteristic(Guid characteristicId)
        {
            return Services.SelectMany(s => s.Characteristics).FirstOrDefault(c => c.Id == characteristicId);
        }

        /// <summary>
        /// Sets the characteristic's value, creating it if needed, and notifies the app if it has
        /// started updates. True when ValueUpdated was raised.
        /// </summary>
        public bool PushValue(Guid serviceId, Guid characteristicId, byte[] byteArrayValue)
        {
            return GetOrAddCharacteristic(serviceId, characteristicId).Push(byteArrayValue);
        }

        /// <summary>
        /// As PushValue with a service, for a characteristic the app has already asked for.
        /// </summary>
        public bool PushValue(Guid characteristicId, byte[] byteArrayValue)
        {
            SimulatedCharacteristic characteristic = FindCharacteristic(characteristicId);
            if (characteristic == null)
            {
                throw new InvalidOperationException("The device has no characteristic " + characteristicId + " yet; name its service too.");
            }
            return characteristic.Push(byteArrayValue);
        }

        public bool PushText(Guid serviceId, Guid characteristicId, string sText)
        {
            return PushValue(serviceId, characteristicId, Encoding.UTF8.GetBytes(sText ?? ""));
        }

        public bool PushText(Guid characteristicId, string sText)
        {
            return PushValue(characteristicId, Encoding.UTF8.GetBytes(sText ?? ""));
        }

        /// <summary>
        /// Drops the connection as if the device had failed: the adapter raises
        /// DeviceConnectionLost. The device stays in range.
        /// </summary>
        public void DropConnection()
        {
            adapter.LoseConnection(this, "The connection to the device was lost.");
        }

        internal void RecordWrite(SimulatedWrite write)
        {
            lock (oLock)
            {
                listWritten.Add(write);
            }
            WriteReceived?.Invoke(this, write);
        }

        internal void OnDisconnected()
        {
            State = DeviceState.Disconnected;
            foreach (SimulatedService service in Services)
            {
                foreach (SimulatedCharacteristic characteristic in service.Characteristics)
                {
                    characteristic.IsUpdating = false;
                }
            }
        }

        public override string ToString()
        {
            return Name + " (" + Id + ", " + State + ")";
        }
        #endregion
    }
}
