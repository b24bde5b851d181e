/*
 * Represents one Bluetooth LE device in a list by wrapping a Plugin.BLE IDevice. Id, connection
 * state and signal strength are read live from that device, while the display name, serial number,
 * "Device ID: " label and picture file name are kept as change-notifying properties. Both the
 * constructor and Update set the name first and then call UpdateDeviceImage with it, so the
 * picture always follows the current name. The live properties raise no notifications of their
 * own, so Update raises them for IsConnected and Rssi on every call. All sizes pass through
 * App.ScaleSize.
 */
using System;
using Plugin.BLE.Abstractions.Contracts;
using GalaSoft.MvvmLight;
using Plugin.BLE.Abstractions;

namespace DorviRen.Models
{
    public class DeviceListItemModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Must be non-null before Id, IsConnected, IsDisconnected or Rssi is read, because each of
        /// them dereferences it directly.
        /// </summary>
        public IDevice Device { get; set; }
        public Guid Id => Device.Id;
        public Guid tempID { get; set; }
        /// <summary>
        /// IsConnected and IsDisconnected can both be false when the device is in another state,
        /// such as connecting.
        /// </summary>
        public bool IsConnected => Device.State == DeviceState.Connected;
        public bool IsDisconnected => Device.State == DeviceState.Disconnected;
        public int Rssi => Device.Rssi;

        public string sName
        {
            // Set stores the value and raises PropertyChanged only when the value differs from the
            // current one. sSN, sDeviceImage and sDeviceID follow the same rule.
            set { Set(ref _sName, value); }
            get { return _sName; }
        }
        private string _sName = "";

        public string sSN
        {
            set { Set(ref _sSN, value); }
            get { return _sSN; }
        }
        private string _sSN = "";

        public string sDeviceImage
        {
            set { Set(ref _sDeviceImage, value); }
            get { return _sDeviceImage; }
        }
        private string _sDeviceImage = "";

        public string sDeviceID
        {
            set { Set(ref _sDeviceID, value); }
            get { return _sDeviceID; }
        }
        private string _sDeviceID = "";

        /// <summary>
        /// Worked out from sName on each read, and a change to sName raises no notification for
        /// this property. Names starting with one of the four listed prefixes get ScaleSize(25);
        /// every other name gets ScaleSize(30). For example, "A741BT-01" gets the 25 size and
        /// "SP620" gets the 30 size.
        /// </summary>
        public int iDeviceNameFontSize
        {
            get
            {
                if ((sName.StartsWith("SGT-B58V")) || (sName.StartsWith("A740BT")) || (sName.StartsWith("A741BT")) || (sName.StartsWith("A711BT")))
                {
                    return App.ScaleSize(25);
                }
                else
                {
                    return App.ScaleSize(30);
                }
            }
        }

        public int iDeviceIDFontSize
        {
            get { return App.ScaleSize(10); }
        }

        public int iCornerRadius
        {
            get { return App.ScaleSize(15); }
        }

        /// <summary>
        /// Stores the device first and then the name and serial. The label is built from the
        /// serial, so serial 12345 gives "Device ID: 12345". The picture is then chosen from the
        /// same name.
        /// </summary>
        public DeviceListItemModel(IDevice adevice, string asName, string asSN) : base(null)
        {
            Device = adevice;
            sName = asName;
            sSN = asSN;
            sDeviceID = "Device ID: " + asSN;
            UpdateDeviceImage(sName);
        }

        /// <summary>
        /// Has three modes. With a new device, it replaces the device, name, serial, label and
        /// picture. Without a device but with both a name and a serial, it keeps the device and
        /// refreshes only the text and picture. With neither, it changes no data and only raises
        /// the two notifications.
        /// </summary>
        public void Update(IDevice newDevice = null, string asName = null, string asSN = null)
        {
            // When newDevice is given, asName must also be non-null, because it is passed on to
            // UpdateDeviceImage, which calls StartsWith on it.
            if (newDevice != null)
            {
                Device = newDevice;
                sName = asName;
                sSN = asSN;
                sDeviceID = "Device ID: " + sSN;
                UpdateDeviceImage(sName);
            }
            else
            {
                // Both values must be present. A name alone or a serial alone is ignored, so no
                // label is ever half updated.
                if ((asName != null) && (asSN != null))
                {
                    sName = asName;
                    sSN = asSN;
                    sDeviceID = "Device ID: " + sSN;
                    UpdateDeviceImage(sName);
                }
            }
            // These two values are read straight from Device and have no setter that could notify,
            // so they are raised on every call, even one with no arguments. Id and IsDisconnected
            // are not raised here.
            RaisePropertyChanged(nameof(IsConnected));
            RaisePropertyChanged(nameof(Rssi));
        }

        /// <summary>
        /// Tests the name against prefixes in a fixed order and takes the first match, using
        /// case-sensitive StartsWith on a name that must not be null. For example, "SP620-7" gives
        /// sp620.png and "smartFGA2" gives dc710.png. None of the listed prefixes begins another,
        /// so reordering the tests would not change any result.
        /// </summary>
        public void UpdateDeviceImage(string asName)
        {
            if (asName.StartsWith("608BT"))
            {
                sDeviceImage = "bt608.png";
            }
            else
            {
                if (asName.StartsWith("SP620"))
                {
                    sDeviceImage = "sp620.png";
                }
                else
                {
                    // Two different name prefixes share the dc710 picture.
                    if ((asName.StartsWith("DC710")) || (asName.StartsWith("smartFGA")))
                    {
                        sDeviceImage = "dc710.png";
                    }
                    else
                    {
                        if (asName.StartsWith("SP1000"))
                        {
                            sDeviceImage = "sp1000.png";
                        }
                        else
                        {
                            if (asName.StartsWith("SP341"))
                            {
                                sDeviceImage = "sp341.png";
                            }
                            else
                            {
                                if (asName.StartsWith("SP565"))
                                {
                                    sDeviceImage = "sp565.png";
                                }
                                else
                                {
                                    if (asName.StartsWith("SP555"))
                                    {
                                        sDeviceImage = "sp555.png";
                                    }
                                    else
                                    {
                                        if (asName.StartsWith("SP700"))
                                        {
                                            sDeviceImage = "sp700.png";
                                        }
                                        else
                                        {
                                            if (asName.StartsWith("SP323"))
                                            {
                                                sDeviceImage = "sp323.png";
                                            }
                                            else
                                            {
                                                if (asName.StartsWith("SP670"))
                                                {
                                                    sDeviceImage = "sp670.png";
                                                }
                                                else
                                                {
                                                    if (asName.StartsWith("SP597"))
                                                    {
                                                        sDeviceImage = "sp597.png";
                                                    }
                                                    else
                                                    {
                                                        // The next four prefixes all map to a740bt.png. They
                                                        // are the same four that get the smaller font in
                                                        // iDeviceNameFontSize, so a new model in this family
                                                        // needs adding in both places.
                                                        if (asName.StartsWith("SGT-B58V"))
                                                        {
                                                            sDeviceImage = "a740bt.png";
                                                        }
                                                        else
                                                        {
                                                            if (asName.StartsWith("A740BT"))
                                                            {
                                                                sDeviceImage = "a740bt.png";
                                                            }
                                                            else
                                                            {
                                                                if (asName.StartsWith("A741BT"))
                                                                {
                                                                    sDeviceImage = "a740bt.png";
                                                                }
                                                                else
                                                                {
                                                                    if (asName.StartsWith("A711BT"))
                                                                    {
                                                                        sDeviceImage = "a740bt.png";
                                                                    }
                                                                    else
                                                                    {
                                                                        if (asName.StartsWith("OBDELIA285"))
                                                                        {
                                                                            sDeviceImage = "obdelia285.png";
                                                                        }
                                                                        else
                                                                        {
                                                                            // OBDELIA287 reuses the OBDELIA285 picture.
                                                                            if (asName.StartsWith("OBDELIA287"))
                                                                            {
                                                                                sDeviceImage = "obdelia285.png";
                                                                            }
                                                                            else
                                                                            {
                                                                                // DC711 is tested separately from DC710, so each
                                                                                // gets its own picture.
                                                                                if (asName.StartsWith("DC711"))
                                                                                {
                                                                                    sDeviceImage = "dc711.png";
                                                                                }
                                                                                else
                                                                                {
                                                                                    // An unmatched name clears the picture instead of
                                                                                    // keeping the previous one, so a renamed entry never
                                                                                    // shows another model's image.
                                                                                    sDeviceImage = "";
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
