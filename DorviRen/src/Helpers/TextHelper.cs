/*
 * Holds the user-facing text for pop-up reminders and for status and warning titles as public
 * static strings. Multi-line messages use CRLF breaks, and most reminders end with one so they can
 * be shown one after another.
 */
namespace DorviRen.Helpers
{
    public static class TextHelper
    {
        //Pop Up Self Check
        public static string sReminderMessage = "Reminder Message";

        /// <summary>
        /// Ends with a space and no line break, so any appended text follows on the same line.
        /// </summary>
        public static string sDeviceReminderMessage = "Please don’t forget to pack up all your ";
        public static string sDontForgetPackUpSmartDevices = "Please don’t forget to pack up all your Smart Devices" + "\r\n";
        public static string sManometerReminderMessage = "Have you replaced the test Nipple" + "\r\n" + "Have you sprayed LDF or Used a Gas Sniffer" + "\r\n";
        /// <summary>
        /// The DC711 text below is identical to this one, but changing one does not change the
        /// other.
        /// </summary>
        public static string sDC710ReminderMessage = "Please don’t forget to replace the FGA Test Cap" + "\r\n" + "(if necessary)" + "\r\n";
        public static string sDC711ReminderMessage = "Please don’t forget to replace the FGA Test Cap" + "\r\n" + "(if necessary)" + "\r\n";
        /// <summary>
        /// Same text as sDontForgetPackUpSmartDevices and sSignOffReminderMessage, held separately.
        /// </summary>
        public static string sSP670ReminderMessage = "Please don’t forget to pack up all your Smart Devices" + "\r\n";
        public static string sOBDELIA605BTReminderMessage = "Please don’t forget to pack up all your OBDELIA605BT Device" + "\r\n";
        public static string sSignOffReminderMessage = "Please don’t forget to pack up all your Smart Devices" + "\r\n";

        public static string sInitialisingPleaseWait = "Initialising, Please Wait";

        /// <summary>
        /// Ends with CRLF, unlike the short titles around it.
        /// </summary>
        public static string sJustDoingSomeBasicChecks = "Just doing some basic checks, shouldn’t be more than 30 seconds, 1 minute max." + "\r\n";
        public static string sInitialisationError = "Initialisation Error";
        public static string sWarning = "WARNING";
        public static string sUrgent = "URGENT";
        public static string sWarningFlowError = "WARNING - Flow Error";
        public static string sAlertHighCOLevels = "ALERT!! High CO Levels";
    }
}
