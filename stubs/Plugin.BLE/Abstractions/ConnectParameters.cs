// Stand-in for the Plugin.BLE package (not served here): only the members DorviRen calls.
namespace Plugin.BLE.Abstractions
{
    /// <summary>
    /// Options the app passes with a connection request. The simulated radio connects the same
    /// way whatever they say; they are kept so a test can see what was asked for.
    /// </summary>
    public struct ConnectParameters
    {
        #region Constructor
        public ConnectParameters(bool autoConnect = false, bool forceBleTransport = false)
        {
            AutoConnect = autoConnect;
            ForceBleTransport = forceBleTransport;
        }
        #endregion

        #region Properties
        public bool AutoConnect { get; }
        public bool ForceBleTransport { get; }
        #endregion
    }
}
