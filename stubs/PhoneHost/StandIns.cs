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
        /// <summary>
        /// Prints each dialog, loading mask and toast once, when it opens (called after each piece of main-thread
        /// work).
        /// </summary>
        public static void WatchDialogs()
        {
        }

        /// <summary>
        /// Answers the open dialog: ok, cancel, or the text typed into a prompt (then ok).
        /// </summary>
        public static string Answer(string sAnswer)
        {
            throw new InvalidOperationException("the Acr.UserDialogs stand-in is not in the build yet");
        }
        #endregion

        #region Plugin.BLE
        /// <summary>
        /// ble add NAME [ID] | ble push ID CHARACTERISTIC HEX|text:... | ble writes ID | ble drop ID
        /// </summary>
        public static string Ble(string[] asArgs)
        {
            throw new InvalidOperationException("the Plugin.BLE stand-in is not in the build yet");
        }
        #endregion
    }
}
