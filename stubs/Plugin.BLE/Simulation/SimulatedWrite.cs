// Stand-in for the Plugin.BLE package (not served here): one write by the app to a simulated
// device.
using System;
using System.Text;

namespace Plugin.BLE
{
    /// <summary>
    /// One write by the app: the characteristic written to and the bytes.
    /// </summary>
    public class SimulatedWrite
    {
        #region Constructor
        internal SimulatedWrite(Guid serviceId, Guid characteristicId, byte[] byteArrayBytes)
        {
            ServiceId = serviceId;
            CharacteristicId = characteristicId;
            Bytes = byteArrayBytes;
        }
        #endregion

        #region Properties
        public Guid ServiceId { get; }
        public Guid CharacteristicId { get; }
        public byte[] Bytes { get; }

        /// <summary>
        /// The bytes read as UTF-8 text.
        /// </summary>
        public string Text => Encoding.UTF8.GetString(Bytes);
        #endregion

        #region Methods
        public void Deconstruct(out Guid characteristicId, out byte[] byteArrayBytes)
        {
            characteristicId = CharacteristicId;
            byteArrayBytes = Bytes;
        }

        public override string ToString()
        {
            return CharacteristicId + ": " + BitConverter.ToString(Bytes);
        }
        #endregion
    }
}
