/*
 * Connects to one selected Bluetooth LE probe, shows its live temperature with a stored zero
 * offset applied, and lets the user zero it or reset it to default. A device-list message starts
 * setup: it connects or reuses the link, resolves the custom, battery and device information
 * services and their characteristics, reads firmware version, battery, serial, last calibration
 * date and the stored offset, and then starts temperature notifications. Two self re-arming
 * one-shot timers share the page state. One refreshes the bound properties every second. The other
 * treats two seconds without a temperature notification as a lost link. Each calibration command
 * pauses the temperature stream, writes a text command and waits up to two seconds for a reply
 * delivered through a TaskCompletionSource, and a static semaphore serialises each characteristic
 * ReadAsync and WriteAsync.
 */
using System;
using System.Collections.Generic;
using System.Text;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Acr.UserDialogs;

using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Threading.Tasks;
using DorviRen.Pages;
using DorviRen.Models;
using DorviRen.Resources.Enums;
using DorviRen.Navigation;
using GalaSoft.MvvmLight.Messaging;
using DorviRen.Controls;
using DorviRen.Utilities;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using System.Threading;
using SkiaSharp;
using OxyPlot;
using System.Globalization;
using DorviRen.Resources;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// Holds all state for one device session. OnPopAsync swaps the container registration, so a
    /// new instance with no leftover state is built the next time the page is used.
    /// </summary>
    public class SP341FieldCalibrationViewModel : BaseViewModel
    {
        public IList<IService> Services { get; private set; } = null;

        /// <summary>
        /// Set in GetServicesAndCharacteristics and nulled in ClearDataReadyForNextDevice. Service
        /// carries the temperature, field zero and last calibration characteristics, so all three
        /// are looked up on it.
        /// </summary>
        public IService Service { get; private set; } = null;

        public IService BatteryService { get; private set; } = null;

        public IService DeviceService { get; private set; } = null;

        /// <summary>
        /// These handles stay null until GetServicesAndCharacteristics finds them. Every reader and
        /// sender checks for null first, so a missing handle yields placeholders or a false send
        /// result rather than a call on null.
        /// </summary>
        public ICharacteristic temperaturereadingCharacteristic { get; private set; } = null;
        public ICharacteristic fieldzerowriteCharacteristic { get; private set; } = null;
        public ICharacteristic lastcalibwriteCharacteristic { get; private set; } = null;
        public ICharacteristic lastcalibreadCharacteristic { get; private set; } = null;
        public ICharacteristic batteryCharacteristic { get; private set; } = null;

        public ICharacteristic serialnumberCharacteristic { get; private set; } = null;

        public ICharacteristic fwversionCharacteristic { get; private set; } = null;

        /// <summary>
        /// Static, so every instance shares one lock admitting a single read or write at a time.
        /// Every holder releases it in a finally block, so a failed transfer never leaves it taken.
        /// </summary>
        static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);

        //Service: ba2cc24b-9ba4-4316-a285-6687ffc3b6ae
        //Temperature Reading Char: f758e745-300f-4f56-9d66-dabce7cc05a3
        //Field Zero Write Char: f91f6428-ae7c-458f-a8f0-be1ceaa957d9
        //Field Zero Read Char: defd095e-0126-4164-be11-5a2bbbf79325
        Guid serviceUUID = new Guid("ba2cc24b-9ba4-4316-a285-6687ffc3b6ae");

        //Device Info Service: 0x180A
        //Serial Number: 0x2A25
        //Firmware Version: 0x2A26
        Guid deviceserviceUUID = new Guid("0000180a-0000-1000-8000-00805f9b34fb");
        Guid serialnumberUUID = new Guid("00002a25-0000-1000-8000-00805f9b34fb");
        Guid fwversionUUID = new Guid("00002a26-0000-1000-8000-00805f9b34fb");

        //Battery Service: 0x180F
        //Battery Level: 0x2A19 
        Guid batteryserviceUUID = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        Guid batteryUUID = new Guid("00002a19-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// The two last calibration characteristics are only looked up, and only required, when the
        /// firmware version is 1.06 or later.
        /// </summary>
        Guid lastcalibreadUUID = new Guid("728f5d14-45b2-41e0-9e70-35de1260d20b");
        Guid lastcalibwriteUUID = new Guid("f5d02f2d-4e43-45b4-874d-c6f5543fb7db");
        Guid temperaturereadingUUID = new Guid("f758e745-300f-4f56-9d66-dabce7cc05a3");
        Guid fieldzerowriteUUID = new Guid("f91f6428-ae7c-458f-a8f0-be1ceaa957d9");
        Guid fieldzeroreadUUID = new Guid("defd095e-0126-4164-be11-5a2bbbf79325");

        /// <summary>
        /// Latest raw text from a temperature notification. An empty string means no reading, and
        /// the display getter parses this text afresh each time it is read.
        /// </summary>
        string sTemperatureDegCCharacteristicReading = "";
        /// <summary>
        /// NegativeInfinity marks no valid reading. bTemperatureBetweenPlusMinus3DegC tests for
        /// infinity, so a missing or unparseable reading never allows a zero calibration.
        /// </summary>
        private double _dTemperatureReadingDegsC = double.NegativeInfinity;
        private double _dTemperatureReadingCompensatedDegsC = double.NegativeInfinity;

        /// <summary>
        /// Offset in °C read back from the probe and subtracted from each raw reading. It is 0.0
        /// when no offset could be read or parsed.
        /// </summary>
        private double _dFieldZeroOffsetDegC;

        private INavigationServiceOBDELIA _navigationService;

        private readonly IBluetoothLE _bluetoothLe;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// True only while temperature notifications are running. bButtonsEnabled exposes it, so
        /// the buttons stay disabled during setup and while a calibration exchange has the stream
        /// stopped.
        /// </summary>
        private bool bConnectedAndReady = false;

        /// <summary>
        /// Set by every temperature notification and cleared by each watchdog tick. Finding it
        /// still false on the next tick means a full 2000 ms window passed with no reading.
        /// </summary>
        private bool _bReadingsUpdated = false;

        private DeviceListItemModel _selectedDevice;

        /// <summary>
        /// Guard that makes starting and stopping the temperature stream idempotent, so the
        /// notification handler is never attached twice and a stop without a start does nothing.
        /// </summary>
        private bool _bUpdatesAndTimersStarted = false;

        /// <summary>
        /// Connection progress dialog. It stays shown through setup and is hidden by the first
        /// timed refresh after the stream starts, or by DisconnectAndGoBackXPages.
        /// </summary>
        IProgressDialog progressDialog = null;
        /// <summary>
        /// Tells the refresh timer to hide the progress dialog once, on its first tick after
        /// StartUpdatesAndTimersAsync.
        /// </summary>
        private bool _bHideProgressCursorAfterPageRefresh = false;


        /// <summary>
        /// Both timers are one-shot and their callbacks re-arm them with these periods, so a slow
        /// refresh never overlaps the next one. The running flags are checked inside the callbacks
        /// because a tick already queued to the main thread can still run after the timer is
        /// stopped.
        /// </summary>
        private int _pageRefreshmS = 1000;
        private System.Threading.Timer pageRefreshTimer;
        private bool _pageRefreshTimerRunning = true;

        private int _checkForDisconnectTimeoutmS = 2000;
        private System.Threading.Timer checkForDisconnectTimer;
        private bool _checkForDisconnectTimerRunning = true;

        private string _sTemperatureReadingCurrentUnitsNoUnits = "----";
        /// <summary>
        /// Reassigned by the reading getter on each evaluation. RefreshPage raises it right after
        /// the reading itself.
        /// </summary>
        public Xamarin.Forms.Color LiveTemperatureBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        /// <summary>
        /// Computed once for all instances through App.ScaleSize. The reading font starts at the
        /// large size.
        /// </summary>
        private static int iReadingFontSizeLarge = App.ScaleSize(85);
        private static int iReadingFontSizeSmall = App.ScaleSize(35);
        private int _iReadingFontSize = iReadingFontSizeLarge;

        /// <summary>
        /// Counts page refreshes between battery reads. RefreshPage reads the battery only when
        /// this is 0, and ClearDataReadyForNextDevice resets it so a new device gets a read on its
        /// first refresh.
        /// </summary>
        public int iBatteryRefreshPageCount = 0;


        /// <summary>
        /// Selected tab text is black on iOS and white on other platforms. The segmented control
        /// colour below follows the same rule.
        /// </summary>
        public Xamarin.Forms.Color clrTabbedPageSelectedTabColor
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return Color.Black;
                }
                else
                {
                    return Color.White;
                }
            }
        }

        public Xamarin.Forms.Color clrSegmentedControlSelectedTextColor
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return Color.Black;
                }
                else
                {
                    return Color.White;
                }
            }
        }

        private string _sPageTitle = "";

        /// <summary>
        /// Padding comes from the resources: the iOS value on iOS and the Android value on every
        /// other platform.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return AppResources.TPIiOSMainGridPadding();
                }
                else
                {
                    return AppResources.OBDELIAAndroidMainGridPadding();
                }
            }
        }

        /// <summary>
        /// Extra space below the buttons is added only on platforms other than iOS.
        /// </summary>
        public int iBelowButtonPadding
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return 0;
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        public int iButtonFontSize
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        public int iFieldCalibrationTitleFontSize
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(25);
                }
                else
                {
                    return App.ScaleSize(28);
                }
            }
        }



        public int iReadingFontSize
        {
            get => _iReadingFontSize;
            set => Set(ref _iReadingFontSize, value);
        }

        public int iUnitsFontSize
        {
            get
            {
                return App.ScaleSize(30);
            }
        }

        private bool _bUnitsTextVisible = false;
        public bool bUnitsTextVisible
        {
            get => _bUnitsTextVisible;
            set => Set(ref _bUnitsTextVisible, value);
        }


        public int iHeaderLabelFontSize
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        /// <summary>
        /// Header row height is twice the header font size, e.g. 2 × App.ScaleSize(10).
        /// </summary>
        public GridLength gridlengthHeaderLabelFontSize
        {
            get
            { return new GridLength(2 * iHeaderLabelFontSize); }
        }

        public int iLabelFontSize
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        public int iMargin
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(4);
                }
                else
                {
                    return App.ScaleSize(4);
                }
            }
        }

        public int iPadding
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(15);
                }
                else
                {
                    return App.ScaleSize(15);
                }
            }
        }

        public int iCornerRadius
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(15);
                }
                else
                {
                    return App.ScaleSize(15);
                }
            }
        }

        public int iBorderWidth
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(1);
                }
                else
                {
                    return App.ScaleSize(1);
                }
            }
        }

        public int iInformationLabelFontSize
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(12);
                }
                else
                {
                    return App.ScaleSize(12);
                }
            }
        }



        public string sSerialNumber { get; private set; } = "";

        public string sFWVersion { get; private set; } = "";
        /// <summary>
        /// Parsed from sFWVersion by ReadFWVersion. The default 1.0 makes the page behave as if the
        /// firmware were below 1.06 until a version has been read.
        /// </summary>
        public double dFWVersion = 1.0;



        /// <summary>
        /// Zero width hides the reset-to-default button's column when the firmware is below 1.06.
        /// GetServicesAndCharacteristics raises this property once the version is known.
        /// </summary>
        public GridLength gridWidthDefaultCalibrateButtonColumn
        {
            get
            {
                if (bFWVersionGreaterOrEqualToV1_06)
                {
                    return GridLength.Star;
                }
                else
                {
                    return 0;
                }
            }
        }


        /// <summary>
        /// Empty until ReadSerial succeeds, then "device name : serial". It is rebuilt each time
        /// RefreshPage raises it.
        /// </summary>
        public string sPageTitle
        {
            get
            {
                if (sSerialNumber != "")
                {
                    _sPageTitle = _selectedDevice?.sName + " : " + this.sSerialNumber;
                }
                else
                {
                    _sPageTitle = "";
                }
                return _sPageTitle;
            }
        }


        /// <summary>
        /// Follows bConnectedAndReady, so binding code sees a change only when
        /// StartUpdatesAndTimersAsync, StopUpdatesAndTimersAsync or RefreshPage raise it.
        /// </summary>
        public bool bButtonsEnabled
        {
            get => bConnectedAndReady;
        }






        public string sFieldCalibrationTitle
        {
            get
            {
                return "SP341 Field Calibration";
            }
        }


        private DateTime _dtLastCalibrationDate = DateTime.MinValue;

        public string sLastCalibrationLabel
        {
            get
            {
                return "Last Cal. Date:";
            }
        }

        /// <summary>
        /// Set red or green by ReadLastCalib, depending on whether a date could be read and parsed.
        /// </summary>
        public Xamarin.Forms.Color CalDueDateValueTextColor { get; set; } = Xamarin.Forms.Color.Black;

        public Xamarin.Forms.Color CalDueDateValueBkColor { get; set; } = AppResources.OBDELIABackgroundColor();



        public string sZeroCalibrateButtonLabel
        {
            get
            {
                return "Zero Calibrate";
            }
        }

        public string sResetToDefaultButtonLabel
        {
            get
            {
                return "Reset Calibration" + "\r\n" + "to Default";
            }
        }

        /// <summary>
        /// Builds the allowed range text from the same −3 to 3 °C limits that
        /// bTemperatureBetweenPlusMinus3DegC tests, converted to the user's units. Degrees C are
        /// shown with no decimals and other units with one, since converted limits need not be
        /// whole numbers.
        /// </summary>
        public string sInformationLabel
        {
            get
            {
                string sLabel = "";
                double dLowTemperatureAllowedDegC = -3.0;
                double dHighTemperatureAllowedDegC = 3.0;

                dLowTemperatureAllowedDegC = App.SettingsData.ConvertDegCToCurrentUnits(dLowTemperatureAllowedDegC);
                dHighTemperatureAllowedDegC = App.SettingsData.ConvertDegCToCurrentUnits(dHighTemperatureAllowedDegC);

                if (App.SettingsData.iTemperatureUnits == TEMPERATUREUNITS.DegC)
                {
                    sLabel = string.Format("To Zero Calibrate." + "\r\n" +
                       "Reading must be between {0:F0}{1} and {2:F0}{3}", dLowTemperatureAllowedDegC, sTemperatureUnits,
                        dHighTemperatureAllowedDegC, sTemperatureUnits);
                }
                else
                {
                    sLabel = string.Format("To Zero Calibrate." + "\r\n" +
                       "Reading must be between {0:F1}{1} and {2:F1}{3}", dLowTemperatureAllowedDegC, sTemperatureUnits,
                        dHighTemperatureAllowedDegC, sTemperatureUnits);
                }
                return sLabel;
            }
        }

        public string sBatteryLabel
        {
            get
            {
                return "Battery:";
            }
        }

        /// <summary>
        /// Version 1.06 or later turns on the last calibration characteristics, the date write
        /// after a calibration and the reset button. For example, 1.05 gives false and 1.06 gives
        /// true.
        /// </summary>
        public bool bFWVersionGreaterOrEqualToV1_06
        {
            get
            {
                if (dFWVersion >= 1.06)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Compares the offset-corrected value in °C whatever the display units. For example, raw
        /// 2.4 with offset −1.0 gives 3.4 and returns false. The value only changes when
        /// sTemperatureReadingCurrentUnitsNoUnits is read, which RefreshPage raises before this
        /// property.
        /// </summary>
        public bool bTemperatureBetweenPlusMinus3DegC
        {
            get
            {
                if (double.IsInfinity(_dTemperatureReadingCompensatedDegsC)) 
                {
                    return false;
                }

                if ((_dTemperatureReadingCompensatedDegsC >= -3.0) && (_dTemperatureReadingCompensatedDegsC <= 3.0))
                {
                    return true;
                }
                return false;
            }
        }


        public string sDateTime
        {
            get
            {
                return DateTime.Now.ToString();
            }
        }

        /// <summary>
        /// DateTime.MinValue stands for an unknown date and shows dashes. A known date is formatted
        /// with the current UI culture's short date pattern.
        /// </summary>
        public string sLastCalibrationDate
        {
            get
            {
                if (_dtLastCalibrationDate != DateTime.MinValue)
                {
                    return _dtLastCalibrationDate.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                }
                else
                {
                    return ("-------");
                }
            }
        }


























        public string sTemperatureUnits
        {
            get
            {
                return App.SettingsData.sTemperatureUnits;
            }
        }


        public string sNoTempProbe = "No Temp Probe";



        /// <summary>
        /// Maps the raw notification text to display text and refreshes both cached doubles as a
        /// side effect. Empty text gives "----", and text containing "nan" or failing to parse
        /// gives the no-probe text. Otherwise the raw value minus the offset is converted with one
        /// decimal: "21.34" with offset 0.5 gives 20.84 °C, shown as "20.8".
        /// </summary>
        public string sTemperatureReadingCurrentUnitsNoUnits
        {
            get
            {
                if (sTemperatureDegCCharacteristicReading == "")
                {
                    _sTemperatureReadingCurrentUnitsNoUnits = "----";
                    _dTemperatureReadingDegsC = double.NegativeInfinity;
                    _dTemperatureReadingCompensatedDegsC = double.NegativeInfinity;
                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else if (sTemperatureDegCCharacteristicReading.Contains("nan"))
                {
                    _sTemperatureReadingCurrentUnitsNoUnits = sNoTempProbe;
                    _dTemperatureReadingDegsC = double.NegativeInfinity;
                    _dTemperatureReadingCompensatedDegsC = double.NegativeInfinity;
                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else if (!double.TryParse(sTemperatureDegCCharacteristicReading,
                       NumberStyles.Float, CultureInfo.InvariantCulture, out _dTemperatureReadingDegsC))
                {
                    _sTemperatureReadingCurrentUnitsNoUnits = sNoTempProbe;
                    _dTemperatureReadingDegsC = double.NegativeInfinity;
                    _dTemperatureReadingCompensatedDegsC = double.NegativeInfinity;
                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    // The offset is subtracted in °C before unit conversion, matching the units
                    // the offset is stored in.
                    _dTemperatureReadingCompensatedDegsC = _dTemperatureReadingDegsC - _dFieldZeroOffsetDegC;

                    _sTemperatureReadingCurrentUnitsNoUnits = string.Format("{0:F1}", (App.SettingsData.ConvertDegCToCurrentUnits(_dTemperatureReadingCompensatedDegsC)));
                    LiveTemperatureBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                return _sTemperatureReadingCurrentUnitsNoUnits;
            }
        }






        /// <summary>
        /// Written by ReadBattery and RefreshPage without a change notification. RefreshPage raises
        /// sBatteryPercentage after each possible update.
        /// </summary>
        private string _sBatteryPercentage = "";
        public string sBatteryPercentage
        {
            get
            {
                return _sBatteryPercentage;
            }
        }




        private Xamarin.Forms.Color _colorBatteryPercentage = Xamarin.Forms.Color.Green;

        public Xamarin.Forms.Color ColorBatteryPercentage
        {
            get { return _colorBatteryPercentage; }
            set { Set(ref _colorBatteryPercentage, value); }
        }



        /// <summary>
        /// Reads the Device Information serial string under the lock. Any failure leaves an empty
        /// serial, which also blanks sPageTitle.
        /// </summary>
        public async Task ReadSerial()
        {
            await semaphoreSlimBLE.WaitAsync();

            try
            {
                sSerialNumber = "";
                if (serialnumberCharacteristic != null)
                {
                    await serialnumberCharacteristic.ReadAsync();
                    sSerialNumber = serialnumberCharacteristic?.StringValue;
                }
            }
            catch
            {
                sSerialNumber = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }


        /// <summary>
        /// Only the first byte of the reply counts as a percentage: above 50 is green, 26–50 dark
        /// orange, and 25 or below red. For example, byte 42 gives "42%" in dark orange. A null
        /// reply, a missing characteristic or an exception shows "----" in black, while an empty
        /// array leaves the previous text and colour.
        /// </summary>
        private async Task ReadBattery()
        {
            await semaphoreSlimBLE.WaitAsync();

            try
            {
                byte[] yy = new byte[0];
                if (batteryCharacteristic != null)
                {
                    yy = await batteryCharacteristic.ReadAsync();

                    if (yy != null)
                    {
                        foreach (var jj in yy)
                        {
                            int iPercentage = Convert.ToInt32(jj);

                            if (iPercentage > 50)
                            {
                                ColorBatteryPercentage = Xamarin.Forms.Color.Green;
                            }
                            else if ((iPercentage > 25) && (iPercentage <= 50))
                            {
                                ColorBatteryPercentage = Xamarin.Forms.Color.DarkOrange;
                            }
                            else
                            {
                                ColorBatteryPercentage = Xamarin.Forms.Color.Red;
                            }

                            _sBatteryPercentage = iPercentage.ToString();
                            _sBatteryPercentage += "%";
                            break;
                        }
                    }
                    else
                    {
                        ColorBatteryPercentage = Xamarin.Forms.Color.Black;
                        _sBatteryPercentage = "----";
                    }
                }
                else
                {
                    ColorBatteryPercentage = Xamarin.Forms.Color.Black;
                    _sBatteryPercentage = "----";
                }
            }
            catch
            {
                ColorBatteryPercentage = Xamarin.Forms.Color.Black;
                _sBatteryPercentage = "----";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }
        }

        /// <summary>
        /// With 5, RefreshPage reads the battery on refreshes 1, 7, 13 and so on, because the
        /// counter runs 0 through 5 and resets once it passes 5. At 1000 ms per refresh that is
        /// about every six seconds.
        /// </summary>
        public int iReadBatteryEveryXRefreshPage = 5;






        /// <summary>
        /// Reads the firmware revision string under the lock, releases the lock, then parses the
        /// number outside it. An empty or unparseable string leaves the version at 1.0.
        /// </summary>
        public async Task ReadFWVersion()
        {
            await semaphoreSlimBLE.WaitAsync();

            try
            {
                sFWVersion = "";
                if (fwversionCharacteristic != null)
                {
                    await fwversionCharacteristic.ReadAsync();
                    sFWVersion = fwversionCharacteristic?.StringValue;
                }
            }
            catch
            {
                sFWVersion = "";
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }

            if (sFWVersion == "")
            {
                dFWVersion = 1.0;
            }
            else
            {
                // Four characters from index 3 are parsed in the invariant culture, as the probe writes them.
                if (!double.TryParse(sFWVersion.Substring(3,4), NumberStyles.Float, CultureInfo.InvariantCulture, out dFWVersion))
                {
                    dFWVersion = 1.0;
                }
            }

        }

        /// <summary>
        /// Starts from an unknown date and red text. It then parses the reply with the same
        /// yyyy/MM/dd layout that SendCalibrateDate writes. Only a successful parse sets the date
        /// and turns the text green; below 1.06 the handle is null, so the date stays unknown and
        /// red.
        /// </summary>
        public async Task ReadLastCalib()
        {
            await semaphoreSlimBLE.WaitAsync();

            try
            {
                _dtLastCalibrationDate = DateTime.MinValue;

                CalDueDateValueTextColor = Xamarin.Forms.Color.Red;

                if (lastcalibreadCharacteristic != null)
                {
                    await lastcalibreadCharacteristic.ReadAsync();

                    var sCalibrationDateText = lastcalibreadCharacteristic?.StringValue;
                    _dtLastCalibrationDate = DateTime.ParseExact(sCalibrationDateText, "yyyy/MM/dd", CultureInfo.InvariantCulture);

                    CalDueDateValueTextColor = Xamarin.Forms.Color.Green;
                }
            }
            catch
            {
                _dtLastCalibrationDate = DateTime.MinValue;

                CalDueDateValueTextColor = Xamarin.Forms.Color.Red;
            }
            finally
            {
                semaphoreSlimBLE.Release();
            }

            // Only the colour is raised here. The date text is raised by RefreshPage and after a
            // successful calibration.
            RaisePropertyChanged("CalDueDateValueTextColor");
        }




        /// <summary>
        /// Reply text of the latest READ exchange, filled in by WriteReadFieldZeroCharacteristic
        /// and parsed by ReadFieldZeroValue.
        /// </summary>
        private string _sFieldZeroValue = "";
        /// <summary>
        /// Runs a full READ exchange, which pauses and then restarts the temperature stream, and
        /// parses its reply as the offset. The lock is taken inside the send, not here. An
        /// exception, a timeout or an empty reply all give an offset of 0.0.
        /// </summary>
        public async Task ReadFieldZeroValue()
        {
            _sFieldZeroValue = "";
            try
            {
                await WriteReadFieldZeroCharacteristic(FIELDZEROTYPE.READ);
            }
            catch(Exception e)
            {
                e.ToString();
            }

            if (_sFieldZeroValue == "")
            {
                _dFieldZeroOffsetDegC = 0.0;
            }
            else
            {
                // Parsed invariantly, as the temperature reading is. A bad reply falls back to 0.0.
                if (!double.TryParse(_sFieldZeroValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _dFieldZeroOffsetDegC))
                {
                    _dFieldZeroOffsetDegC = 0.0;
                }
            }
        }

        /// <summary>
        /// Awaited by WriteReadFieldZeroCharacteristic. It is completed by the field zero
        /// notification handler or cancelled by the 2000 ms timeout. A source must be assigned
        /// before this is read, which that method does first.
        /// </summary>
        public Task<string> FieldCalReadBackTask =>
            FieldCalReadBackTaskCompletionSource.Task;

        public TaskCompletionSource<string> FieldCalReadBackTaskCompletionSource
        { get; set; }


        /// <summary>
        /// The date-write counterpart: completed by the last calibration notification handler or by
        /// its own timeout.
        /// </summary>
        public Task<string> CalDateReadBackTask =>
            CalDateReadBackTaskCompletionSource.Task;

        public TaskCompletionSource<string> CalDateReadBackTaskCompletionSource
        { get; set; }


        /// <summary>
        /// Both timers are created disarmed with an infinite due time, so no callback fires until a
        /// Start…Timer method runs. Only the navigation service is required; the dialog and BLE
        /// services are stored as given.
        /// </summary>
        public SP341FieldCalibrationViewModel(INavigationServiceOBDELIA navigationService, IBluetoothLE bluetoothLe, IAdapter adapter, IUserDialogs userDialogs)
            : base(adapter)
        {
            checkForDisconnectTimer = new System.Threading.Timer(CheckForDisconnectTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            pageRefreshTimer = new System.Threading.Timer(PageRefreshTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;
            _bluetoothLe = bluetoothLe;

            // These adapter events stay subscribed for the life of the instance.
            Adapter.DeviceDisconnected += OnDeviceDisconnected;
            Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

            // A DeviceListItemModel message starts the whole connect-and-setup sequence for that
            // device.
            Messenger.Default.Register<DeviceListItemModel>(this, (selectedDevice) =>
            {
                InitialiseForFirstRunAndConnectToDevice(selectedDevice);
            });


            // Every string message arrives here, but only the restart message acts, and only while
            // this page's device type is selected. The start runs on the thread pool, so the
            // synchronous messenger callback returns without waiting for it.
            Messenger.Default.Register<string>(this, (message) =>
            {
                if (App.SelectedDeviceType == DEVICETYPE.SP341)
                {
                    if (message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
                    {
                        Task.Run(async () =>
                        {
                            await StartUpdatesAndTimersAsync();
                        });
                    }
                }
            });
        }


        /// <summary>
        /// Clears all per-device state and shows placeholders, then either connects or, for a
        /// device that is already connected, goes straight to the service lookup. Neither path is
        /// awaited, so this returns before setup finishes.
        /// </summary>
        private void InitialiseForFirstRunAndConnectToDevice(DeviceListItemModel selectedDevice)
        {
            if (App.SelectedDeviceType == DEVICETYPE.SP341)
            {
                ClearDataReadyForNextDevice();

                _selectedDevice = selectedDevice;

                // RefreshPage reads _selectedDevice.IsConnected, so the device is assigned before
                // the first refresh.
                RefreshPage();

                // When the device is already connected, only its services are looked up.
                if (!selectedDevice.IsConnected)
                {
                    ConnectToDevice(selectedDevice);
                }
                else
                {
                    _ = GetServicesAndCharacteristics(selectedDevice);
                }
            }
        }



        /// <summary>
        /// Returns the instance to its pre-connection state. Readings and offset are cleared, every
        /// handle is nulled and both timers are stopped, so nothing from a previous device is shown
        /// or written.
        /// </summary>
        private void ClearDataReadyForNextDevice()
        {
            bConnectedAndReady = false;

            _selectedDevice = null;

            sTemperatureDegCCharacteristicReading = "";

            _dTemperatureReadingDegsC = double.NegativeInfinity;
            _dTemperatureReadingCompensatedDegsC = double.NegativeInfinity;

            _dFieldZeroOffsetDegC = 0.0;


            Service = null;

            BatteryService = null;

            DeviceService = null;

            temperaturereadingCharacteristic = null;
            fieldzerowriteCharacteristic = null;
            lastcalibwriteCharacteristic = null;
            lastcalibreadCharacteristic = null;
            batteryCharacteristic = null;

            serialnumberCharacteristic = null;
            fwversionCharacteristic = null;


            StopCheckForDisconnectTimer();
            StopPageRefreshTimer();

            _bHideProgressCursorAfterPageRefresh = false;

            _bReadingsUpdated = false;

            iBatteryRefreshPageCount = 0;
        }





        /// <summary>
        /// Because this is async void, callers cannot await it. It disconnects every device the
        /// adapter reports as connected, connects to the chosen one without a prompt, and on
        /// success runs the setup sequence.
        /// </summary>
        private async void ConnectToDevice(DeviceListItemModel selectedDevice)
        {
            _selectedDevice = selectedDevice;

            var DisconnectAllDevicesList = Adapter.ConnectedDevices;

            foreach (var deviceDisconnecting in DisconnectAllDevicesList)
            {
                await this.Adapter.DisconnectDeviceAsync(deviceDisconnecting);
            }

            if (await ConnectDeviceAsync(_selectedDevice, false))
            {
                await GetServicesAndCharacteristics(_selectedDevice);
            }
            else
            {
                // ConnectDeviceAsync has already gone back.
            }
        }

        // return true if connected
        private async Task<bool> ConnectDeviceAsync(DeviceListItemModel device, bool showPrompt = true)
        {
            // An already connected device returns true at once with no dialog. Otherwise a
            // cancellable progress dialog is shown, and its Cancel button cancels the token. The
            // connect call then throws, and the catch alerts and goes back. On success the dialog
            // is left showing for the first timed refresh to hide.
            if (device.IsConnected)
                return true;

            if (showPrompt && !await _userDialogs.ConfirmAsync($"Connect to device '{device.sName}'?"))
            {
                DisconnectAndGoBackXPages(1);
                return false;
            }

            try
            {
                var cancellationTokenSource = new CancellationTokenSource();

                var config = new ProgressDialogConfig()
                {
                    Title = "Connecting to '" + device.sName + " " + device.sSN + "'",
                    CancelText = "Cancel",
                    IsDeterministic = false,
                    OnCancel = cancellationTokenSource.Cancel
                };

                progressDialog = _userDialogs.Progress(config);

                if (progressDialog != null)
                {
                    progressDialog.Show();
                }


                await Adapter.ConnectToDeviceAsync(device.Device, new ConnectParameters(), cancellationTokenSource.Token);

                return true;
            }
            catch (Exception ex)
            {
                // Any connect failure, including a user cancel, takes this path.
                ex.ToString();

                await _userDialogs.AlertAsync("Cannot Connect to the Selected Device" + "\r\n\r\n" +
                    "Returning to Scan Screen");

                DisconnectAndGoBackXPages(1);

                return false;
            }
            finally
            {
                // Refreshes the list item's state whether the connection succeeded or failed.
                device.Update();
            }
        }

        /// <summary>
        /// Resolves the three services, then each required characteristic in turn. A null
        /// characteristic alerts with its name, disconnects and goes back one page. After that it
        /// reads battery, serial, last calibration date and the stored offset, and starts the
        /// temperature stream.
        /// </summary>
        private async Task GetServicesAndCharacteristics(DeviceListItemModel device)
        {
            try
            {
                //Service Information -----------------------------------------------

                //Service: ba2cc24b-9ba4-4316-a285-6687ffc3b6ae
                //Temperature Reading Char: f758e745-300f-4f56-9d66-dabce7cc05a3
                //Field Zero Write Char: f91f6428-ae7c-458f-a8f0-be1ceaa957d9
                //Field Zero Read Char: defd095e-0126-4164-be11-5a2bbbf79325

                //Device Info Service: 0x180A
                //Serial Number: 0x2A25
                //Firmware Version: 0x2A26

                //Battery Service: 0x180F
                //Battery Level: 0x2A19

                try
                {
                    // A failure to obtain any of the three services disconnects and goes back
                    // without an alert.
                    Service = await device.Device.GetServiceAsync(serviceUUID);

                    BatteryService = await device.Device.GetServiceAsync(batteryserviceUUID);

                    DeviceService = await device.Device.GetServiceAsync(deviceserviceUUID);
                }
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }





                try
                {
                    temperaturereadingCharacteristic = await Service.GetCharacteristicAsync(temperaturereadingUUID);

                    if (temperaturereadingCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Temperature");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    fieldzerowriteCharacteristic = await Service.GetCharacteristicAsync(fieldzerowriteUUID);
                    if (fieldzerowriteCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Field Zero Write");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    batteryCharacteristic = await BatteryService.GetCharacteristicAsync(batteryUUID);

                    if (batteryCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Battery");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    serialnumberCharacteristic = await DeviceService.GetCharacteristicAsync(serialnumberUUID);

                    if (serialnumberCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Serial Number");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    fwversionCharacteristic = await DeviceService.GetCharacteristicAsync(fwversionUUID);

                    if (fwversionCharacteristic == null)
                    {
                        await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: FW Version");
                        DisconnectAndGoBackXPages(1);
                        return;
                    }

                    // The 1.06 check below reads dFWVersion, so the version must be read first.
                    await ReadFWVersion();


                    // IF FWVersion = 1.06 or greater then get the LastCalib characteristics otherwise skip...
                    if (bFWVersionGreaterOrEqualToV1_06)
                    {
                        lastcalibwriteCharacteristic = await Service.GetCharacteristicAsync(lastcalibwriteUUID);

                        
                        if (lastcalibwriteCharacteristic == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Last Calib write");
                            DisconnectAndGoBackXPages(1);
                            return;
                        }


                        lastcalibreadCharacteristic = await Service.GetCharacteristicAsync(lastcalibreadUUID);


                        if (lastcalibreadCharacteristic == null)
                        {
                            await _userDialogs.AlertAsync("Bluetooth Setup Incomplete: Last Calib read");
                            DisconnectAndGoBackXPages(1);
                            return;
                        }
                    }

                    // The button column width depends on the version, so the view is told only
                    // now, once the version is known.
                    RaisePropertyChanged("bFWVersionGreaterOrEqualToV1_06");
                    RaisePropertyChanged("gridWidthDefaultCalibrateButtonColumn");
                }
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }



                // ReadFieldZeroValue ends by calling StartUpdatesAndTimersAsync itself through its
                // exchange. The explicit call after it therefore normally returns at the started
                // guard.
                try
                {
                    await ReadBattery();

                    await ReadSerial();

                    await ReadLastCalib();

                    await ReadFieldZeroValue();

                    await StartUpdatesAndTimersAsync();

                }
                catch (Exception)
                {
                    DisconnectAndGoBackXPages(1);
                    return;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();

                try
                {
                    await _userDialogs.AlertAsync("Sorry, Bluetooth Communication Problem With Selected Device");

                    DisconnectAndGoBackXPages(1);
                }
                catch
                {
                    DisconnectAndGoBackXPages(1);
                }
            }
        }









        /// <summary>
        /// Because this is async void, callers return straight after calling it. Behind a loading
        /// indicator it stops the temperature stream and timers, detaches the calibration handlers,
        /// disconnects if still connected, then navigates back the given number of pages.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            progressDialog?.Hide();
            _userDialogs.ShowLoading("Please wait");

            await StopUpdatesAndTimersAsync();

            await StopFieldZeroCalUpdatesAsync();

            bConnectedAndReady = false;

            if (_selectedDevice?.IsConnected == true)
            {
                await DisconnectDevice(_selectedDevice);
            }

            _userDialogs.HideLoading();

            bConnectedAndReady = false;

            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        /// <summary>
        /// Ignored while the watchdog is stopped, which covers setup (after
        /// ClearDataReadyForNextDevice) and every calibration exchange. "Yes" reconnects to the
        /// same device and reruns setup; "No" disconnects and goes back.
        /// </summary>
        private async void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            if (!_checkForDisconnectTimerRunning)
                return;

            if (await _userDialogs.ConfirmAsync($"Connection has been lost would you like to reconnect to device:\r\n\r\n'{_selectedDevice.sName + " " + _selectedDevice.sSN}'?", "", "Yes", "No"))
            {
                ConnectToDevice(_selectedDevice);
            }
            else
            {
                DisconnectAndGoBackXPages(1);
            }
        }

        /// <summary>
        /// Only hides a loading indicator. Connection loss is handled by OnDeviceConnectionLost and
        /// the watchdog.
        /// </summary>
        private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            _userDialogs.HideLoading();
        }

        /// <summary>
        /// Disconnect errors are shown to the user rather than thrown. The list item is updated and
        /// loading is hidden in every case.
        /// </summary>
        private async Task DisconnectDevice(DeviceListItemModel device)
        {
            try
            {
                if (!device.IsConnected)
                    return;

                await Adapter.DisconnectDeviceAsync(device.Device);
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, "Disconnect error");
            }
            finally
            {
                device.Update();
                _userDialogs.HideLoading();
            }
        }


        /// <summary>
        /// Starts the temperature stream with up to four attempts, 100 ms apart. Failure alerts and
        /// goes back. Success enables the buttons, starts the watchdog, refreshes once and then
        /// starts the 1000 ms refresh timer, whose first tick hides the progress dialog.
        /// </summary>
        private async Task StartUpdatesAndTimersAsync()
        {
            if (_selectedDevice == null || _bUpdatesAndTimersStarted)
                return;

            // Set before any await, so a second caller arriving during the start returns at the
            // guard instead of attaching the handler again.
            _bUpdatesAndTimersStarted = true;


            int iRetryCount = 0;
            bool bUpdatesStarted = false;

            iRetryCount = 0;

            while (true)
            {
                try
                {
                    if (temperaturereadingCharacteristic != null)
                    {
                        // The handler is attached before StartUpdatesAsync and detached in the
                        // catch, so a retry never leaves it attached twice.
                        temperaturereadingCharacteristic.ValueUpdated += temperaturereadingCharacteristicOnValueUpdated;

                        await temperaturereadingCharacteristic.StartUpdatesAsync();
                    }

                    bUpdatesStarted = true;
                    break;
                }
                catch
                {
                    if (temperaturereadingCharacteristic != null)
                    {
                        temperaturereadingCharacteristic.ValueUpdated -= temperaturereadingCharacteristicOnValueUpdated;
                    }
                    // The retry count goes 0→1→2→3 on the first three failures. The fourth failure
                    // finds it at 3 and stops trying.
                    if (iRetryCount >= 3)
                    {
                        break;
                    }
                    else
                    {
                        iRetryCount++;

                        await Task.Delay(100);
                    }
                }
            }

            if (!bUpdatesStarted)
            {
                await _userDialogs.AlertAsync("Unable to start Updates please check you device is turned on and try again.", "Info");

                DisconnectAndGoBackXPages(1);
                return;
            }

            bConnectedAndReady = true;

            RaisePropertyChanged("bButtonsEnabled");

            StartCheckForDisconnectTimer();

            await RefreshPage();

            _bHideProgressCursorAfterPageRefresh = true;

            StartPageRefreshTimer();
        }

        /// <summary>
        /// Clears the guard, stops both timers and disables the buttons first, so no tick or button
        /// acts on a stream being torn down. The handler is detached even when disconnected. The
        /// device is only asked to stop notifying unless it is known to be disconnected, and errors
        /// from that request are ignored.
        /// </summary>
        private async Task StopUpdatesAndTimersAsync()
        {
            if (!_bUpdatesAndTimersStarted)
                return;

            _bUpdatesAndTimersStarted = false;

            StopPageRefreshTimer();
            StopCheckForDisconnectTimer();

            bConnectedAndReady = false;
            RaisePropertyChanged("bButtonsEnabled");

            if ((temperaturereadingCharacteristic != null))
            {
                temperaturereadingCharacteristic.ValueUpdated -= temperaturereadingCharacteristicOnValueUpdated;
            }

            if (_selectedDevice?.IsConnected == false)
                return;

            try
            {
                if ((temperaturereadingCharacteristic != null))
                    await temperaturereadingCharacteristic.StopUpdatesAsync();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Marks readings as fresh, so the first tick at 0 ms passes and arms the first 2000 ms
        /// window.
        /// </summary>
        private void StartCheckForDisconnectTimer()
        {
            _bReadingsUpdated = true;

            _checkForDisconnectTimerRunning = true;
            checkForDisconnectTimer.Change(0, Timeout.Infinite);
        }

        private void StopCheckForDisconnectTimer()
        {
            _checkForDisconnectTimerRunning = false;
            checkForDisconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Each tick runs on the main thread. If the watchdog is running and the device connected,
        /// fresh readings clear the flag and re-arm for 2000 ms, while no reading since the last
        /// tick forces a disconnect and the lost-connection prompt. A device already reported as
        /// disconnected leaves the timer unarmed.
        /// </summary>
        public void CheckForDisconnectTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_checkForDisconnectTimerRunning)
                {
                    if (_selectedDevice?.IsConnected == true)
                    {
                        if (_bReadingsUpdated)
                        {
                            _bReadingsUpdated = false;

                            checkForDisconnectTimer.Change(_checkForDisconnectTimeoutmS, Timeout.Infinite);
                        }
                        else
                        {
                            DisconnectAndSendConnectionLost();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Disconnects first, then reuses OnDeviceConnectionLost, so a stalled stream gets the same
        /// reconnect prompt as a dropped link. The watchdog flag is still set at this point, so the
        /// prompt is shown.
        /// </summary>
        private async void DisconnectAndSendConnectionLost()
        {
            if (_selectedDevice?.IsConnected == true)
            {
                await DisconnectDevice(_selectedDevice);
            }

            OnDeviceConnectionLost(this, new DeviceErrorEventArgs { Device = _selectedDevice?.Device });
        }




        /// <summary>
        /// The first refresh fires at once; later ones are armed by the callback.
        /// </summary>
        private void StartPageRefreshTimer()
        {
            _pageRefreshTimerRunning = true;
            pageRefreshTimer.Change(0, Timeout.Infinite);
        }

        private void StopPageRefreshTimer()
        {
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Refreshes the page, hides the connection progress dialog once after a start, and re-arms
        /// for 1000 ms. While the device reports as not connected the timer is not re-armed until
        /// it is started again.
        /// </summary>
        public void PageRefreshTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_pageRefreshTimerRunning)
                {
                    if (_selectedDevice?.IsConnected == true)
                    {
                        await RefreshPage();

                        if (_bHideProgressCursorAfterPageRefresh)
                        {
                            _bHideProgressCursorAfterPageRefresh = false;

                            if (progressDialog != null)
                            {
                                if (progressDialog.IsShowing)
                                {
                                    progressDialog.Hide();
                                }
                            }
                        }

                        pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
                    }
                }
            });
        }

        






        /// <summary>
        /// Uses the same four-attempt scheme as the temperature stream, first for the field zero
        /// characteristic and then, on 1.06 or later, for the last calibration write
        /// characteristic. Their handlers complete the pending reply sources.
        /// </summary>
        private async Task StartFieldZeroCalUpdatesAsync()
        {
            if (_selectedDevice == null)
                return;


            int iRetryCount = 0;
            bool bUpdatesStarted = false;

            iRetryCount = 0;

            while (true)
            {
                try
                {
                    if (fieldzerowriteCharacteristic != null)
                    {
                        fieldzerowriteCharacteristic.ValueUpdated += fieldzerowriteCharacteristicOnValueUpdated;

                        await fieldzerowriteCharacteristic.StartUpdatesAsync();
                    }

                    bUpdatesStarted = true;
                    break;
                }
                catch
                {
                    if (fieldzerowriteCharacteristic != null)
                    {
                        fieldzerowriteCharacteristic.ValueUpdated -= fieldzerowriteCharacteristicOnValueUpdated;
                    }
                    if (iRetryCount >= 3)
                    {
                        break;
                    }
                    else
                    {
                        iRetryCount++;

                        await Task.Delay(100);
                    }
                }
            }

            if (!bUpdatesStarted)
            {
                await _userDialogs.AlertAsync("Unable to start Field Zero Cal Updates please check you device is turned on and try again.", "Info");

                DisconnectAndGoBackXPages(1);
                return;
            }

            // IF FWVersion = 1.06 or greater then get the LastCalib characteristics otherwise skip...
            if (bFWVersionGreaterOrEqualToV1_06)
            {
                // Counters are reset, so the second characteristic gets its own four attempts.
                iRetryCount = 0;
                bUpdatesStarted = false;

                while (true)
                {
                    try
                    {
                        if (lastcalibwriteCharacteristic != null)
                        {
                            lastcalibwriteCharacteristic.ValueUpdated += lastcalibwriteCharacteristicOnValueUpdated;

                            await lastcalibwriteCharacteristic.StartUpdatesAsync();
                        }

                        bUpdatesStarted = true;
                        break;
                    }
                    catch
                    {
                        if (lastcalibwriteCharacteristic != null)
                        {
                            lastcalibwriteCharacteristic.ValueUpdated -= lastcalibwriteCharacteristicOnValueUpdated;
                        }
                        if (iRetryCount >= 3)
                        {
                            break;
                        }
                        else
                        {
                            iRetryCount++;

                            await Task.Delay(100);
                        }
                    }
                }

                if (!bUpdatesStarted)
                {
                    await _userDialogs.AlertAsync("Unable to start Field Zero Cal Updates please check you device is turned on and try again.", "Info");

                    DisconnectAndGoBackXPages(1);
                    return;
                }
            }

        }

        /// <summary>
        /// Detaches both handlers so later notifications no longer reach the reply sources. It then
        /// asks the device to stop notifying unless the device is known to be disconnected, and
        /// errors from that request are ignored.
        /// </summary>
        private async Task StopFieldZeroCalUpdatesAsync()
        {
            if (fieldzerowriteCharacteristic != null)
            {
                fieldzerowriteCharacteristic.ValueUpdated -= fieldzerowriteCharacteristicOnValueUpdated;
            }
            if (bFWVersionGreaterOrEqualToV1_06)
            {
                if (lastcalibwriteCharacteristic != null)
                {
                    lastcalibwriteCharacteristic.ValueUpdated -= lastcalibwriteCharacteristicOnValueUpdated;
                }
            }

            if (_selectedDevice?.IsConnected == false)
                return;

            try
            {
                if (fieldzerowriteCharacteristic != null)
                    await fieldzerowriteCharacteristic.StopUpdatesAsync();

                if (bFWVersionGreaterOrEqualToV1_06)
                {
                    if (lastcalibwriteCharacteristic != null)
                        await lastcalibwriteCharacteristic.StopUpdatesAsync();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Runs for each temperature notification. It marks the stream alive for the watchdog and
        /// only stores the raw text; parsing waits until the display property is next read.
        /// </summary>
        private void temperaturereadingCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            _bReadingsUpdated = true;

            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null) 
                {
                    sTemperatureDegCCharacteristicReading = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sTemperatureDegCCharacteristicReading = "";
                }
            }
            catch
            {
                sTemperatureDegCCharacteristicReading = "";
            }
        }

        /// <summary>
        /// Hands the reply text to the pending field zero source. TrySetResult has no effect once
        /// the source has completed or been cancelled, so a late or duplicate notification changes
        /// nothing.
        /// </summary>
        private void fieldzerowriteCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            String sCalData = "";
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sCalData = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sCalData = "";
                }
            }
            catch
            {
                sCalData = "";
            }

            if (FieldCalReadBackTaskCompletionSource != null)
            {
                FieldCalReadBackTaskCompletionSource.TrySetResult(sCalData);
            }
        }

        /// <summary>
        /// Same as the field zero handler, but completes the calibration date source.
        /// </summary>
        private void lastcalibwriteCharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            String sCalData = "";
            try
            {
                if (characteristicUpdatedEventArgs.Characteristic != null)
                {
                    sCalData = characteristicUpdatedEventArgs.Characteristic.StringValue;
                }
                else
                {
                    sCalData = "";
                }
            }
            catch
            {
                sCalData = "";
            }

            if (CalDateReadBackTaskCompletionSource != null)
            {
                CalDateReadBackTaskCompletionSource.TrySetResult(sCalData);
            }
        }





        /// <summary>
        /// Back navigation always tears down the connection and leaves exactly one page.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            DisconnectAndGoBackXPages(1);
        }







        /// <summary>
        /// A new command object is built on each get. The button acts only when the last computed
        /// compensated reading is within −3 to 3 °C. It then sends the zero command and rereads the
        /// offset, so later readings use the new value.
        /// </summary>
        public RelayCommand OnZeroCalibrateButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (bTemperatureBetweenPlusMinus3DegC)
                    {
                        _userDialogs.ShowLoading("Please wait");
                        await WriteReadFieldZeroCharacteristic(FIELDZEROTYPE.ZEROCAL);
                        await ReadFieldZeroValue();
                        _userDialogs.HideLoading();
                    }

                });
            }
        }


        public string sResetCalibration = "Reset Calibration";
        public string sResetCalibrationQuestion = "Are you sure you want to Reset Calibration back to Default?";

        /// <summary>
        /// Acts only on firmware 1.06 or later, and only after the user confirms.
        /// </summary>
        public RelayCommand OnResetToDefaultButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (bFWVersionGreaterOrEqualToV1_06)
                    {
                        if (await _userDialogs.ConfirmAsync(sResetCalibrationQuestion, sResetCalibration, "Yes", "No") == true)
                        {
                            _userDialogs.ShowLoading("Please wait");
                            await WriteReadFieldZeroCharacteristic(FIELDZEROTYPE.RESETTODEFAULT);
                            await ReadFieldZeroValue();
                            _userDialogs.HideLoading();
                        }
                    }

                });
            }
        }


        /// <summary>
        /// Runs one request and reply exchange on the field zero characteristic, with the
        /// temperature stream and watchdog stopped throughout and restarted at the end. ZEROCAL and
        /// RESETTODEFAULT need a reply containing "OK" and, on 1.06 or later, a second "OK" for the
        /// date write. READ just stores its reply for ReadFieldZeroValue.
        /// </summary>
        public async Task WriteReadFieldZeroCharacteristic(FIELDZEROTYPE fieldZeroType)
        {
            // Both sources are published before notifications start, so any reply that arrives has
            // a pending source to complete.
            var fieldCalReadBackTaskCompletionSource = new TaskCompletionSource<string>();
            FieldCalReadBackTaskCompletionSource = fieldCalReadBackTaskCompletionSource;

            {
                // If no reply arrives within 2000 ms this call's source is cancelled, and awaiting
                // FieldCalReadBackTask then throws TaskCanceledException, which is caught below.
                // The token source is not kept, so this timeout cannot be called off early, but it
                // cancels only this call's source, never that of a later exchange.
                var cts = new CancellationTokenSource();
                cts.CancelAfter(2000);
                cts.Token.Register(() => fieldCalReadBackTaskCompletionSource.TrySetCanceled());
            }



            // This is set up on every call, including READ and firmware below 1.06. For those it
            // is never awaited; its 2 s timeout starts only when the date is written below.
            var calDateReadBackTaskCompletionSource = new TaskCompletionSource<string>();
            CalDateReadBackTaskCompletionSource = calDateReadBackTaskCompletionSource;


            // Stopping the watchdog also means a quiet temperature stream during the exchange
            // cannot raise the lost-connection prompt.
            await StopUpdatesAndTimersAsync();


            await StartFieldZeroCalUpdatesAsync();



            bool bSendOK = false;
            // Each sender writes a different text command to the same field zero characteristic.
            // The reply for any of them arrives through the same handler.
            if (fieldZeroType == FIELDZEROTYPE.RESETTODEFAULT)
            {
                bSendOK = await SendDefaultCalibrate();
            }
            else if (fieldZeroType == FIELDZEROTYPE.ZEROCAL)
            {
                bSendOK = await SendZeroCalibrate();
            }
            else if (fieldZeroType == FIELDZEROTYPE.READ)
            {
                bSendOK = await SendReadCalibration();
            }
            else
            {
                return;
            }


            // False means the write threw or the characteristic was null. The reply source is then
            // left to its own timeout.
            if (bSendOK == true)
            {
                try
                {
                    // Yields the notification text, or throws TaskCanceledException once the 2000
                    // ms timeout has fired first.
                    string sFieldCalReadOk = await FieldCalReadBackTask;

                    if ((fieldZeroType == FIELDZEROTYPE.ZEROCAL) ||
                        (fieldZeroType == FIELDZEROTYPE.RESETTODEFAULT))
                    {
                        // Readback OK write cal date if bFWVersionGreaterOrEqualToV1_06
                        if (sFieldCalReadOk.Contains("OK"))
                        {
                            if (bFWVersionGreaterOrEqualToV1_06)
                            {
                                // The date's reply gets its own 2 s from here, however long the
                                // zero's reply took.
                                {
                                    var cts = new CancellationTokenSource();
                                    cts.CancelAfter(2000);
                                    cts.Token.Register(() => calDateReadBackTaskCompletionSource.TrySetCanceled());
                                }

                                bSendOK = await SendCalibrateDate();

                                if (bSendOK == true)
                                {
                                    try
                                    {
                                        string sCalDateReadOk = await CalDateReadBackTask;

                                        if (sCalDateReadOk.Contains("OK"))
                                        {
                                            // Rereads the date from the probe, so the date shown
                                            // is the one read back from the device rather than the
                                            // local clock.
                                            await ReadLastCalib();
                                            RaisePropertyChanged("sLastCalibrationDate");

                                            await FieldCalibrationPopup("Calibration completed OK", Xamarin.Forms.Color.Green);
                                        }
                                        else
                                        {
                                            await FieldCalibrationPopup("Set Cal Date failed, please try again!", Xamarin.Forms.Color.Red);
                                        }
                                    }
                                    catch(TaskCanceledException)
                                    {
                                        await FieldCalibrationPopup("Set Cal Date failed, please try again!", Xamarin.Forms.Color.Red);
                                    }
                                }
                                else
                                {
                                    await FieldCalibrationPopup("Unable to Write Cal Date Command", Xamarin.Forms.Color.Red);
                                }
                            }
                            else
                            {
                                await FieldCalibrationPopup("Calibration completed OK", Xamarin.Forms.Color.Green);
                            }
                        }
                        else
                        {
                            await FieldCalibrationPopup("Set Zero Cal failed, please try again!", Xamarin.Forms.Color.Red);
                        }
                    }
                    else
                    {
                        // READ replies are passed back through this field, and no "OK" check
                        // applies to them.
                        _sFieldZeroValue = sFieldCalReadOk;
                    }
                }
                catch (TaskCanceledException)
                {
                    await FieldCalibrationPopup("Set Zero Cal failed, please try again!", Xamarin.Forms.Color.Red);
                }
            }
            else
            {
                await FieldCalibrationPopup("Unable to Write Zero Cal Command", Xamarin.Forms.Color.Red);
            }


            // Handlers are detached before the temperature stream resumes, so no stray reply
            // reaches a completed source.
            await StopFieldZeroCalUpdatesAsync();

            await StartUpdatesAndTimersAsync();
        }


        /// <summary>
        /// Writes the command as UTF-8 under the lock. True only means the write call completed;
        /// acceptance is judged from the notification reply. A null characteristic returns false
        /// without taking the lock.
        /// </summary>
        private async Task<bool> SendZeroCalibrate()
        {
            bool bCharOK = false;

            if (fieldzerowriteCharacteristic != null)
            {
                await semaphoreSlimBLE.WaitAsync();

                try
                {
                    string sTimeNumberNoSpaces = "CMD*T0=STORE";

                    byte[] bReadbackData = System.Text.Encoding.UTF8.GetBytes(sTimeNumberNoSpaces);
                    await fieldzerowriteCharacteristic.WriteAsync(bReadbackData);
                    bCharOK = true;
                }
                catch (Exception)
                {
                    bCharOK = false;
                }
                finally
                {
                    semaphoreSlimBLE.Release();
                }
            }

            return (bCharOK);
        }



        /// <summary>
        /// Shows at most one alert at a time through the shared alert view model, and a message
        /// arriving while one is visible is not shown. The visible flag is set before the push, so
        /// a second call made during the push sees it.
        /// </summary>
        public async Task FieldCalibrationPopup(string sMessage, Xamarin.Forms.Color clrBackColor)
        {
            if (App.VMLocator.AlertPageVM.bVisible == false)
            {
                App.VMLocator.AlertPageVM.bVisible = true;

                AlertPage alertPage = new AlertPage();

                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.OKMESSAGE;

                App.VMLocator.AlertPageVM.SetTitleText(this.sFieldCalibrationTitle);

                App.VMLocator.AlertPageVM.SetMessageText(sMessage);

                App.VMLocator.AlertPageVM.SetDuration(0);

                App.VMLocator.AlertPageVM.SetBackgroundColor(clrBackColor);

                App.VMLocator.AlertPageVM.SetTextColor(Xamarin.Forms.Color.White);

                await PopupNavigation.Instance.PushAsync(alertPage);
            }
        }

        /// <summary>
        /// Same pattern as SendZeroCalibrate, sending the read command instead.
        /// </summary>
        private async Task<bool> SendReadCalibration()
        {
            bool bCharOK = false;

            if (fieldzerowriteCharacteristic != null)
            {
                await semaphoreSlimBLE.WaitAsync();

                try
                {
                    string sTimeNumberNoSpaces = "CMD*T0=READ";

                    byte[] bReadbackData = System.Text.Encoding.UTF8.GetBytes(sTimeNumberNoSpaces);
                    await fieldzerowriteCharacteristic.WriteAsync(bReadbackData);
                    bCharOK = true;
                }
                catch (Exception)
                {
                    bCharOK = false;
                }
                finally
                {
                    semaphoreSlimBLE.Release();
                }
            }

            return (bCharOK);
        }

        /// <summary>
        /// Same pattern as SendZeroCalibrate, sending the default command instead.
        /// </summary>
        private async Task<bool> SendDefaultCalibrate()
        {
            bool bCharOK = false;

            if (fieldzerowriteCharacteristic != null)
            {
                await semaphoreSlimBLE.WaitAsync();

                try
                {
                    string sTimeNumberNoSpaces = "CMD*T0=DEFAULT";

                    byte[] bReadbackData = System.Text.Encoding.UTF8.GetBytes(sTimeNumberNoSpaces);
                    await fieldzerowriteCharacteristic.WriteAsync(bReadbackData);
                    bCharOK = true;
                }
                catch (Exception)
                {
                    bCharOK = false;
                }
                finally
                {
                    semaphoreSlimBLE.Release();
                }
            }

            return (bCharOK);
        }

        /// <summary>
        /// Returns false without writing below 1.06 or when the handle is null.
        /// </summary>
        private async Task<bool> SendCalibrateDate()
        {
            bool bCharOK = false;

            if (bFWVersionGreaterOrEqualToV1_06)
            {
                if (lastcalibwriteCharacteristic != null)
                {
                    await semaphoreSlimBLE.WaitAsync();

                    try
                    {
                        //Ready to write calibration date

                        DateTime dtCalib = DateTime.Now;

                        // Writes the local date as a zero-padded year/month/day, e.g. month 3, day
                        // 5 ends in "/03/05". This is the layout ReadLastCalib parses back.
                        string sTimeNumberNoSpaces = "CMD*SCD=" + dtCalib.Year.ToString("0000") + "/" + dtCalib.Month.ToString("00") + "/" + dtCalib.Day.ToString("00");

                        byte[] bReadbackData = System.Text.Encoding.UTF8.GetBytes(sTimeNumberNoSpaces);
                        await lastcalibwriteCharacteristic.WriteAsync(bReadbackData);
                        bCharOK = true;
                    }
                    catch (Exception)
                    {
                        bCharOK = false;
                    }
                    finally
                    {
                        semaphoreSlimBLE.Release();
                    }
                }
            }

            return (bCharOK);
        }













        /// <summary>
        /// Raises every time-varying property in one pass. sTemperatureReadingCurrentUnitsNoUnits
        /// is raised before bTemperatureBetweenPlusMinus3DegC because its getter updates the
        /// compensated value that the range check reads.
        /// </summary>
        public async Task RefreshPage()
        {
            RaisePropertyChanged("sPageTitle");


            if (iBatteryRefreshPageCount == 0)
            {
                // _selectedDevice must already be set. InitialiseForFirstRunAndConnectToDevice
                // assigns it before the first refresh, and a disconnected device shows "----"
                // instead of a read.
                if (_selectedDevice.IsConnected == true)
                {
                    await ReadBattery();
                }
                else
                {
                    _sBatteryPercentage = "----";
                    ColorBatteryPercentage = Xamarin.Forms.Color.Black;
                }
            }

            iBatteryRefreshPageCount++;
            // With 5 the counter runs 0 through 5 and resets at 6, giving one battery read every
            // six refreshes.
            if (iBatteryRefreshPageCount > iReadBatteryEveryXRefreshPage)
            {
                iBatteryRefreshPageCount = 0;
            }

            RaisePropertyChanged("sDateTime");
            RaisePropertyChanged("sBatteryPercentage");

            RaisePropertyChanged("sLastCalibrationDate");

            // This read is what parses the latest notification and updates the cached readings.
            RaisePropertyChanged("sTemperatureReadingCurrentUnitsNoUnits");
            RaisePropertyChanged("sTemperatureUnits");
            RaisePropertyChanged("LiveTemperatureBackgroundColor");

            RaisePropertyChanged("bTemperatureBetweenPlusMinus3DegC");

            RaisePropertyChanged("bButtonsEnabled");
        }

        /// <summary>
        /// Replaces the container registration, so the next resolve builds a fresh view model with
        /// no device state, and then calls Cleanup on this instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<SP341FieldCalibrationViewModel>();
            SimpleIoc.Default.Register<SP341FieldCalibrationViewModel>();
            Cleanup();
        }
    }
}
