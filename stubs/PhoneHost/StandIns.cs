// Where the phone reaches the stand-ins in stubs/ (Rg.Plugins.Popup, Acr.UserDialogs, Plugin.BLE).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.BLE;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PhoneHost
{
    /// <summary>
    /// The phone's calls into the stand-ins of the popup, dialog and Bluetooth packages.
    /// </summary>
    public static class StandIns
    {
        #region Rg.Plugins.Popup
        /// <summary>
        /// PopupNavigation.Instance.PopupStack, bottom first.
        /// </summary>
        public static IEnumerable<Page> Popups()
        {
            return PopupNavigation.Instance.PopupStack;
        }

        /// <summary>
        /// PopupNavigation.Instance.PopAsync(true): closes the top popup.
        /// </summary>
        public static Task PopPopup()
        {
            return PopupNavigation.Instance.PopAsync(true);
        }
        #endregion

        #region Acr.UserDialogs
        private static int iDialogsPrinted;

        /// <summary>
        /// UserDialogs.OpenDialogs: the dialogs on the screen now, as one line each.
        /// </summary>
        public static List<string> OpenDialogs()
        {
            return UserDialogs.OpenDialogs.Select(dialog => dialog.ToString()).ToList();
        }

        /// <summary>
        /// Prints each dialog, loading mask and toast once, after it is shown.
        /// </summary>
        public static void WatchDialogs()
        {
            IReadOnlyList<PendingDialog> listShown = UserDialogs.ShownDialogs;
            for (; iDialogsPrinted < listShown.Count; iDialogsPrinted++)
            {
                Phone.Log.WriteLine(listShown[iDialogsPrinted]);
            }
        }

        /// <summary>
        /// UserDialogs.AnswerDialog: ok, cancel, a button's label, or the text typed into a prompt.
        /// </summary>
        public static string Answer(string sAnswer)
        {
            if (!UserDialogs.AnswerDialog(sAnswer))
            {
                throw new InvalidOperationException("no open dialog takes \"" + sAnswer + "\" (open: " + string.Join("; ", OpenDialogs()) + ")");
            }
            return "answered " + sAnswer;
        }
        #endregion

        #region Plugin.BLE
        /// <summary>
        /// A device in range by id, else by name.
        /// </summary>
        private static SimulatedDevice Device(string sIdOrName)
        {
            SimulatedDevice objDevice = Guid.TryParse(sIdOrName, out Guid id) ? SimulatedRadio.FindDevice(id) : SimulatedRadio.FindDevice(sIdOrName);
            if (objDevice == null)
            {
                throw new ArgumentException("no device \"" + sIdOrName + "\" in range");
            }
            return objDevice;
        }

        /// <summary>
        /// ble add NAME [ID] | ble push ID|NAME [SERVICE/]CHARACTERISTIC HEX|text:... | ble writes ID|NAME | ble drop ID|NAME
        /// (the connection is lost) | ble remove ID|NAME (out of range) | ble list
        /// </summary>
        public static string Ble(string[] asArgs)
        {
            string sVerb = asArgs.Length > 0 ? asArgs[0] : "";
            switch (sVerb)
            {
                case "add" when asArgs.Length >= 2:
                    // Without an id, one made from the name, so a script can name it again.
                    Guid id = asArgs.Length >= 3 ? Guid.Parse(asArgs[2]) : new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(asArgs[1])));
                    return "in range: " + SimulatedRadio.AddDevice(asArgs[1], id);
                case "push" when asArgs.Length >= 4:
                    SimulatedDevice device = Device(asArgs[1]);
                    string sData = string.Join(" ", asArgs.Skip(3));
                    byte[] abData = sData.StartsWith("text:") ? System.Text.Encoding.UTF8.GetBytes(sData.Substring(5))
                        : Convert.FromHexString(new string(sData.Where(Uri.IsHexDigit).ToArray()));
                    string[] asIds = asArgs[2].Split('/');
                    bool bNotified = asIds.Length == 2 ? device.PushValue(Guid.Parse(asIds[0]), Guid.Parse(asIds[1]), abData) : device.PushValue(Guid.Parse(asIds[0]), abData);
                    return "pushed " + abData.Length + " bytes" + (bNotified ? "" : " (the app is not listening for updates)");
                case "writes" when asArgs.Length >= 2:
                    return string.Join(Environment.NewLine, Device(asArgs[1]).Written.Select(o => o.ToString()).DefaultIfEmpty("(nothing written)"));
                case "drop" when asArgs.Length >= 2:
                    Device(asArgs[1]).DropConnection();
                    return "connection lost";
                case "remove" when asArgs.Length >= 2:
                    SimulatedRadio.RemoveDevice(Device(asArgs[1]).Id);
                    return "out of range";
                case "list":
                    return string.Join(Environment.NewLine, SimulatedRadio.Devices.Select(o => o.ToString()).DefaultIfEmpty("(no devices)"));
                default:
                    throw new ArgumentException("ble add NAME [ID] | ble push ID [SERVICE/]CHARACTERISTIC HEX|text:... | ble writes ID | ble drop ID | ble remove ID | ble list");
            }
        }
        #endregion

        #region Reset
        /// <summary>
        /// For a test that starts afresh: the radio emptied and on, and the dialogs shown so far not printed again.
        /// </summary>
        public static void Reset()
        {
            SimulatedRadio.Reset();
            iDialogsPrinted = UserDialogs.ShownDialogs.Count;
        }
        #endregion
    }
}
