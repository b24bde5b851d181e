// Stand-in for the Sharpnado HorizontalListView package (not served here): only the members DorviRen calls and its XAML sets.
using System.Diagnostics;

namespace Sharpnado.HorizontalListView
{
    /// <summary>
    /// Set-up the app runs once at start (App's constructor).
    /// </summary>
    public static class Initializer
    {
        #region Fields
        private static bool bLoggerEnabled;
        private static bool bDebugLoggerEnabled;
        #endregion

        /// <summary>
        /// Turns the list's own log on or off: bEnableInternalLogger writes what the lists do
        /// (how many items they laid out) to the trace, bEnableInternalDebugLogger to the debug
        /// output as well.
        /// </summary>
        public static void Initialize(bool bEnableInternalLogger, bool bEnableInternalDebugLogger)
        {
            bLoggerEnabled = bEnableInternalLogger;
            bDebugLoggerEnabled = bEnableInternalDebugLogger;
            Log("initialized");
        }

        /// <summary>
        /// Writes a line to the list's log when it is on.
        /// </summary>
        internal static void Log(string sMessage)
        {
            if (bLoggerEnabled)
            {
                Trace.WriteLine("HorizontalListView | " + sMessage);
            }
            if (bDebugLoggerEnabled)
            {
                Debug.WriteLine("HorizontalListView | " + sMessage);
            }
        }
    }
}
