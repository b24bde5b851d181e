// Where the phone reaches the stand-ins in stubs/ (Rg.Plugins.Popup, Acr.UserDialogs, Plugin.BLE): the only
// place that knows their members. They are reached by name, so the phone runs before they are in the build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PhoneHost
{
    /// <summary>
    /// The phone's calls into the stand-ins of the popup, dialog and Bluetooth packages.
    /// </summary>
    public static class StandIns
    {
        #region Helpers
        private static object StaticValue(string sType, string sProperty)
        {
            Type type = Type.GetType(sType);
            return type?.GetProperty(sProperty, BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
        }

        private static object Value(object objTarget, string sProperty)
        {
            if (objTarget == null)
            {
                return null;
            }
            PropertyInfo property = objTarget.GetType().GetProperty(sProperty)
                ?? objTarget.GetType().GetInterfaces().Select(i => i.GetProperty(sProperty)).FirstOrDefault(p => p != null);
            return property?.GetValue(objTarget);
        }

        private static object Call(object objTarget, string sMethod, params object[] aobjArgs)
        {
            MethodInfo method = objTarget.GetType().GetMethods().Concat(objTarget.GetType().GetInterfaces().SelectMany(i => i.GetMethods()))
                .First(m => m.Name == sMethod && m.GetParameters().Length == aobjArgs.Length);
            return method.Invoke(objTarget, aobjArgs);
        }
        #endregion

        #region Rg.Plugins.Popup
        private static object PopupNavigation()
        {
            return StaticValue("Rg.Plugins.Popup.Services.PopupNavigation, Rg.Plugins.Popup", "Instance");
        }

        /// <summary>
        /// PopupNavigation.Instance.PopupStack, bottom first (none while the popup stand-in is not in the build).
        /// </summary>
        public static IEnumerable<Page> Popups()
        {
            return (Value(PopupNavigation(), "PopupStack") as IEnumerable)?.Cast<Page>() ?? Enumerable.Empty<Page>();
        }

        /// <summary>
        /// PopupNavigation.Instance.PopAsync(true): closes the top popup.
        /// </summary>
        public static Task PopPopup()
        {
            return (Task)Call(PopupNavigation(), "PopAsync", true);
        }
        #endregion

        #region Acr.UserDialogs
        private const string sUserDialogs = "Acr.UserDialogs.UserDialogs, Acr.UserDialogs";
        private static int iDialogsPrinted;

        /// <summary>
        /// UserDialogs.ShownDialogs: every dialog, loading mask and toast shown so far, oldest first.
        /// </summary>
        private static List<object> ShownDialogs()
        {
            return (StaticValue(sUserDialogs, "ShownDialogs") as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
        }

        /// <summary>
        /// UserDialogs.OpenDialogs: the dialogs on the screen now, as one line each.
        /// </summary>
        public static List<string> OpenDialogs()
        {
            return (StaticValue(sUserDialogs, "OpenDialogs") as IEnumerable)?.Cast<object>().Select(o => o.ToString()).ToList() ?? new List<string>();
        }

        /// <summary>
        /// Prints each dialog, loading mask and toast once, after it is shown.
        /// </summary>
        public static void WatchDialogs()
        {
            List<object> listShown = ShownDialogs();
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
            MethodInfo method = Type.GetType(sUserDialogs)?.GetMethod("AnswerDialog");
            if (method == null)
            {
                throw new InvalidOperationException("the Acr.UserDialogs stand-in is not in the build yet");
            }
            if (!(bool)method.Invoke(null, new object[] { sAnswer }))
            {
                throw new InvalidOperationException("no open dialog takes \"" + sAnswer + "\" (open: " + string.Join("; ", OpenDialogs()) + ")");
            }
            return "answered " + sAnswer;
        }
        #endregion

        #region Plugin.BLE
        private const string sRadio = "Plugin.BLE.SimulatedRadio, Plugin.BLE";

        private static object CallRadio(string sMethod, params object[] aobjArgs)
        {
            Type typeRadio = Type.GetType(sRadio);
            if (typeRadio == null)
            {
                throw new InvalidOperationException("the Plugin.BLE stand-in is not in the build yet");
            }
            return typeRadio.GetMethods().First(m => m.Name == sMethod && m.GetParameters().Length == aobjArgs.Length
                && (aobjArgs.Length == 0 || m.GetParameters()[0].ParameterType == aobjArgs[0].GetType())).Invoke(null, aobjArgs);
        }

        /// <summary>
        /// A device in range by id, else by name.
        /// </summary>
        private static dynamic Device(string sIdOrName)
        {
            object objDevice = Guid.TryParse(sIdOrName, out Guid id) ? CallRadio("FindDevice", id) : CallRadio("FindDevice", sIdOrName);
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
                    return "in range: " + CallRadio("AddDevice", asArgs[1], id);
                case "push" when asArgs.Length >= 4:
                    dynamic device = Device(asArgs[1]);
                    string sData = string.Join(" ", asArgs.Skip(3));
                    byte[] abData = sData.StartsWith("text:") ? System.Text.Encoding.UTF8.GetBytes(sData.Substring(5))
                        : Convert.FromHexString(new string(sData.Where(Uri.IsHexDigit).ToArray()));
                    string[] asIds = asArgs[2].Split('/');
                    bool bNotified = asIds.Length == 2 ? device.PushValue(Guid.Parse(asIds[0]), Guid.Parse(asIds[1]), abData) : device.PushValue(Guid.Parse(asIds[0]), abData);
                    return "pushed " + abData.Length + " bytes" + (bNotified ? "" : " (the app is not listening for updates)");
                case "writes" when asArgs.Length >= 2:
                    IEnumerable listWrites = Device(asArgs[1]).Written;
                    return string.Join(Environment.NewLine, listWrites.Cast<object>().Select(o => o.ToString()).DefaultIfEmpty("(nothing written)"));
                case "drop" when asArgs.Length >= 2:
                    Device(asArgs[1]).DropConnection();
                    return "connection lost";
                case "remove" when asArgs.Length >= 2:
                    CallRadio("RemoveDevice", (Guid)Device(asArgs[1]).Id);
                    return "out of range";
                case "list":
                    IEnumerable listDevices = (IEnumerable)Type.GetType(sRadio)?.GetProperty("Devices").GetValue(null) ?? new object[0];
                    return string.Join(Environment.NewLine, listDevices.Cast<object>().Select(o => o.ToString()).DefaultIfEmpty("(no devices)"));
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
            if (Type.GetType(sRadio) != null)
            {
                CallRadio("Reset");
            }
            iDialogsPrinted = ShownDialogs().Count;
        }
        #endregion
    }
}
