namespace DorviRen.Resources
{
    /// <summary>
    /// Texts shown to the user in toasts and alerts.
    /// </summary>
    public static class UITextStrings
    {
        #region Connection
        /// <summary>
        /// Shown when the analyser stops sending readings and the page closes.
        /// </summary>
        public static string ConnectionLostText = "Connection Lost";

        /// <summary>
        /// Shown when a pressure sensor stops sending readings; {0} is the sensor's device
        /// description, for example "SP620".
        /// </summary>
        public static string ConnectionLostPSText = "Connection Lost: {0}";
        #endregion
    }
}
