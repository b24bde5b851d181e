// Where the phone reaches the stand-ins in stubs/ (Rg.Plugins.Popup, Acr.UserDialogs, Plugin.BLE, Plugin.Media, Xamarin.Essentials).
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
    /// The phone's calls into the stand-ins of the popup, dialog, Bluetooth, photo, contact and location packages.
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
        public static string Ble(string sArguments)
        {
            string[] asArgs = sArguments.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string sVerb = asArgs.Length > 0 ? asArgs[0] : "";
            switch (sVerb)
            {
                case "add" when asArgs.Length >= 2:
                    // Without an id, one made from the name, so a script can name it again.
                    Guid id = asArgs.Length >= 3 ? Guid.Parse(asArgs[2]) : new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(asArgs[1])));
                    return "in range: " + SimulatedRadio.AddDevice(asArgs[1], id);
                case "push" when asArgs.Length >= 4:
                    SimulatedDevice device = Device(asArgs[1]);
                    // Text as typed, spaces and all (a vacuum gauge counts down "+   29 ").
                    string sData = asArgs[3].StartsWith("text:") ? sArguments.Substring(sArguments.IndexOf("text:")) : string.Join(" ", asArgs.Skip(3));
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

        #region Plugin.Media, Xamarin.Essentials and the Android part
        /// <summary>
        /// photo FILE|cancel: the file the next photo pick answers (CrossMedia.NextPhotoPath), or a cancelled pick.
        /// </summary>
        public static string Photo(string sFile)
        {
            if (sFile == "cancel")
            {
                Plugin.Media.CrossMedia.NextPhotoPath = null;
                return "the next photo pick is cancelled";
            }
            if (!System.IO.File.Exists(sFile))
            {
                throw new ArgumentException("photo FILE|cancel: no file \"" + sFile + "\"");
            }
            Plugin.Media.CrossMedia.NextPhotoPath = System.IO.Path.GetFullPath(sFile);
            return "the next photo picked: " + Plugin.Media.CrossMedia.NextPhotoPath;
        }

        /// <summary>
        /// contact NAME;PHONE;EMAIL: the contact the next pick answers (Contacts.NextContact); an empty part is left out.
        /// </summary>
        public static string Contact(string sContact)
        {
            string[] asParts = (sContact + ";;").Split(';').Select(s => s.Trim()).ToArray();
            Xamarin.Essentials.Contact contact = new Xamarin.Essentials.Contact { DisplayName = asParts[0] };
            if (asParts[1].Length > 0)
            {
                contact.Phones.Add(new Xamarin.Essentials.ContactPhone(asParts[1]));
            }
            if (asParts[2].Length > 0)
            {
                contact.Emails.Add(new Xamarin.Essentials.ContactEmail(asParts[2]));
            }
            Xamarin.Essentials.Contacts.NextContact = contact;
            return "the next contact picked: " + string.Join("; ", asParts.Take(3));
        }

        /// <summary>
        /// location LAT,LON[,METRES]|off: the phone's location services on with that fix (and accuracy), or off. The
        /// Android part's check (the GPS provider) and the Geolocation stand-in both follow it.
        /// </summary>
        public static string Location(string sFix)
        {
            Xamarin.Essentials.Location location = null;
            if (sFix != "off")
            {
                double[] adValues = sFix.Split(',').Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                if (adValues.Length < 2 || adValues.Length > 3)
                {
                    throw new ArgumentException("location LAT,LON[,METRES]|off");
                }
                location = new Xamarin.Essentials.Location(adValues[0], adValues[1]) { Accuracy = adValues.Length == 3 ? adValues[2] : (double?)null };
            }
            Xamarin.Essentials.Geolocation.CurrentLocation = location;
            SwitchLocationProvider();
            return location == null ? "location services off" : "location services on at " + sFix;
        }

        private static bool bScreenKeptOnPrinted;

        /// <summary>
        /// Prints DeviceDisplay.KeepScreenOn once the app has turned it on or off, as the screen stays lit or may sleep.
        /// </summary>
        public static void WatchScreen()
        {
            if (Xamarin.Essentials.DeviceDisplay.KeepScreenOn != bScreenKeptOnPrinted)
            {
                bScreenKeptOnPrinted = Xamarin.Essentials.DeviceDisplay.KeepScreenOn;
                Phone.Log.WriteLine("screen kept on: " + bScreenKeptOnPrinted);
            }
        }

        /// <summary>
        /// The GPS provider of the Android part's location manager on while the phone has a fix.
        /// </summary>
        public static void SwitchLocationProvider()
        {
            Android.Locations.LocationManager manager = (Android.Locations.LocationManager)Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity
                .GetSystemService(Android.Content.Context.LocationService);
            manager.SetTestProviderEnabled(Android.Locations.LocationManager.GpsProvider, Xamarin.Essentials.Geolocation.CurrentLocation != null);
        }
        #endregion

        #region Reset
        /// <summary>
        /// For a test that starts afresh: the radio emptied and on, and the dialogs shown so far not printed again.
        /// </summary>
        public static void Reset()
        {
            SimulatedRadio.Reset();
            Plugin.Media.CrossMedia.NextPhotoPath = null;
            Xamarin.Essentials.Contacts.NextContact = null;
            Xamarin.Essentials.Geolocation.CurrentLocation = null;
            iDialogsPrinted = UserDialogs.ShownDialogs.Count;
        }
        #endregion
    }
}
