// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
namespace Plugin.BLE.Abstractions.Contracts
{
    /// <summary>
    /// How eagerly the adapter scans. The simulated radio reports its devices the same way in
    /// every mode.
    /// </summary>
    public enum ScanMode
    {
        Passive,
        LowPower,
        Balanced,
        LowLatency
    }
}
