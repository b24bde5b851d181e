// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
namespace Plugin.BLE.Abstractions.Utils
{
    /// <summary>
    /// Copies byte arrays, so what a device keeps cannot be changed by whoever handed it over.
    /// </summary>
    internal static class ByteArray
    {
        internal static byte[] Copy(byte[] byteArraySource)
        {
            return byteArraySource == null ? new byte[0] : (byte[])byteArraySource.Clone();
        }
    }
}
