// Stand-in for the Plugin.BLE package (not served here): a service of a simulated device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    /// <summary>
    /// A service of a simulated device; it creates each characteristic the first time it is
    /// asked for.
    /// </summary>
    public class SimulatedService : IService
    {
        #region Fields
        private readonly object oLock = new object();
        private readonly List<SimulatedCharacteristic> listCharacteristics = new List<SimulatedCharacteristic>();
        #endregion

        #region Constructor
        internal SimulatedService(SimulatedDevice device, Guid id)
        {
            Device = device;
            Id = id;
        }
        #endregion

        #region IService
        public Guid Id { get; }

        /// <summary>
        /// In this stub, any id gives a characteristic, which is made and kept the first time it is
        /// asked for; a real Plugin.BLE service answers null for an id the device does not offer.
        /// </summary>
        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            return Task.FromResult<ICharacteristic>(GetOrAddCharacteristic(id));
        }

        public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync()
        {
            return Task.FromResult<IReadOnlyList<ICharacteristic>>(Characteristics.ToArray<ICharacteristic>());
        }
        #endregion

        #region Simulation
        public SimulatedDevice Device { get; }

        public IReadOnlyList<SimulatedCharacteristic> Characteristics
        {
            get
            {
                lock (oLock)
                {
                    return listCharacteristics.ToArray();
                }
            }
        }

        public SimulatedCharacteristic GetOrAddCharacteristic(Guid characteristicId)
        {
            lock (oLock)
            {
                SimulatedCharacteristic characteristic = listCharacteristics.FirstOrDefault(c => c.Id == characteristicId);
                if (characteristic == null)
                {
                    characteristic = new SimulatedCharacteristic(this, characteristicId);
                    listCharacteristics.Add(characteristic);
                }
                return characteristic;
            }
        }
        #endregion
    }
}
