/*
 * Shows a live dashboard of up to four rooms. Each room has an SP1000 helper whose reading is
 * shown as CO2 and an SP700 helper whose reading is shown as CO. A one-shot timer, re-armed 1000
 * ms after each tick, raises change notifications for every shown value. The bound getters then
 * parse each helper's latest text, cache the number and set an alert colour as a side effect.
 * Connections start from saved device IDs on an "Initialise-MultiRoom" message, or from the scan
 * page through the messenger, and connect events save the device back into App.SettingsData. The
 * report command copies the cached values of connected sensors into currentReading, and back
 * navigation stops the timer and disconnects everything before leaving.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;

using Acr.UserDialogs;

using Plugin.BLE.Abstractions.EventArgs;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using DorviRen.Helpers;
using DorviRen.Models;
using DorviRen.Pages;
using DorviRen.Resources.Enums;

using DorviRen.Navigation;
using DorviRen.Utilities.Helpers;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// Each of the eight sensor slots repeats the same set of members: connection flags read from
    /// its helper, a status title, serial and battery texts, a getter that parses the reading and
    /// sets its colour, a units wrapper, connect and cancel commands, and three event handlers. A
    /// change to one slot usually has to be repeated for the other seven. The names passed to
    /// RaisePropertyChanged are plain strings that must match the property names exactly, or the
    /// bound view stops updating without any error.
    /// </summary>
    public class MultiRoomPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Returns the shared App.SettingsData object itself. Room names, alert levels and
        /// last-used device IDs read or written through it are the same values other pages see.
        /// </summary>
        public SettingsModel SettingsData
        {
            get
            {
                return App.SettingsData;
            }
        }

        #region Defines

        /// <summary>
        /// MultiRoomContentPage is created by InitialiseTabbedPages and added to tabbedPages by the
        /// "Initialise-MultiRoom" handler. Nothing in this class assigns tabbedPages, so both must
        /// be in place before that message arrives. Each such message adds the page again.
        /// </summary>
        public MultiRoomContentPage MultiRoomContentPage;
        public TabbedPage tabbedPages;

        INavigationServiceOBDELIA _navigationService;
        readonly IUserDialogs _userDialogs;

        /// <summary>
        /// currentReading is one object reused for every report. ClearDataReadyForStart and the
        /// clear-reading message reset it. ShowMultiRoomCreateReportScreen fills it and sends this
        /// same instance to the report page.
        /// </summary>
        public ReadingModel currentReading = new ReadingModel(); 

        /// <summary>
        /// Created in the constructor with both due time and period set to Timeout.Infinite, so it
        /// stays idle until StartPageRefreshTimer arms it. It never repeats by itself: each
        /// callback re-arms it.
        /// </summary>
        Timer pageRefreshTimer;

        /// <summary>
        /// One semaphore with a single slot is passed to all eight helpers below. Because the field
        /// is static, every instance of this view model shares it too, so it has at most one holder
        /// at a time across all of them.
        /// </summary>
        private static SemaphoreSlim semaphoreSlimBLE = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Eight helpers, one SP700 and one SP1000 per room. The two in a room differ only by the
        /// DEVICETYPE passed in. Each field name is also the suffix of the sCalledFromViewModel
        /// string set by its connect command and matched by the constructor's messenger handler.
        /// </summary>
        public BLEHelper m_Room1SP700BLE = new BLEHelper(DEVICETYPE.SP700, ref semaphoreSlimBLE);
        public BLEHelper m_Room1SP1000BLE = new BLEHelper(DEVICETYPE.SP1000, ref semaphoreSlimBLE);
        public BLEHelper m_Room2SP700BLE = new BLEHelper(DEVICETYPE.SP700, ref semaphoreSlimBLE);
        public BLEHelper m_Room2SP1000BLE = new BLEHelper(DEVICETYPE.SP1000, ref semaphoreSlimBLE);
        public BLEHelper m_Room3SP700BLE = new BLEHelper(DEVICETYPE.SP700, ref semaphoreSlimBLE);
        public BLEHelper m_Room3SP1000BLE = new BLEHelper(DEVICETYPE.SP1000, ref semaphoreSlimBLE);
        public BLEHelper m_Room4SP700BLE = new BLEHelper(DEVICETYPE.SP700, ref semaphoreSlimBLE);
        public BLEHelper m_Room4SP1000BLE = new BLEHelper(DEVICETYPE.SP1000, ref semaphoreSlimBLE);

        /// <summary>
        /// Each purge flag is set by its room's CO reading getter when the helper's text contains
        /// "Initializing", and is read by CheckForInitialisingPurge. The flags only change when
        /// those getters run, which the notifications raised by RefreshPage cause.
        /// </summary>
        private bool bRoom1SP700COInitialisingPurge;
        private bool bRoom2SP700COInitialisingPurge;
        private bool bRoom3SP700COInitialisingPurge;
        private bool bRoom4SP700COInitialisingPurge;

        public Color clrTabbedPageSelectedTabColor
        {
            get
            {
                // iOS needs Black else Segment Picker Text will be Black on black
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return Color.Black;
                }
                else
                {
                    return Color.White;
                }
            }
        }

        public Color clrSegmentedControlSelectedTextColor
        {
            get
            {
                // iOS needs Black else Segment Picker Text will be Black on black
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return Color.Black;
                }
                else
                {
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// Cached readings start at NegativeInfinity, which stands for no parsed value. Every call
        /// to a reading getter overwrites its field and resets it to NegativeInfinity when the text
        /// does not parse. The report copies these fields as they are, so a connected sensor with
        /// no number gives NegativeInfinity in the report.
        /// </summary>
        private double _dRoom1SP1000CO2ReadingPPM = double.NegativeInfinity;
        private double _dRoom1SP700COReadingPPM = double.NegativeInfinity;
        private double _dRoom2SP1000CO2ReadingPPM = double.NegativeInfinity;
        private double _dRoom2SP700COReadingPPM = double.NegativeInfinity;
        private double _dRoom3SP1000CO2ReadingPPM = double.NegativeInfinity;
        private double _dRoom3SP700COReadingPPM = double.NegativeInfinity;
        private double _dRoom4SP1000CO2ReadingPPM = double.NegativeInfinity;
        private double _dRoom4SP700COReadingPPM = double.NegativeInfinity;
        /// <summary>
        /// The refresh delay is applied after each refresh finishes on the main thread, not as a
        /// fixed period, so refreshes cannot overlap. _pageRefreshTimerRunning starts true, but
        /// nothing fires until StartPageRefreshTimer arms the timer.
        /// </summary>
        private int _pageRefreshmS = 1000;
        private bool _pageRefreshTimerRunning = true;

        /// <summary>
        /// These background colours are plain auto properties with no change notification of their
        /// own. Only the reading getters write them. That is why RefreshPage raises each colour
        /// name after the reading names of the same slot.
        /// </summary>
        public Color LiveRoom1SP1000CO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color LiveRoom1SP700COBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color LiveRoom2SP1000CO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color LiveRoom2SP700COBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color LiveRoom3SP1000CO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color LiveRoom3SP700COBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color LiveRoom4SP1000CO2BackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();
        public Color LiveRoom4SP700COBackgroundColor { get; set; } = AppResources.OBDELIAReadingBackgroundColor();

        /// <summary>
        /// sPageTitle is set by the "Initialise-MultiRoom" handler and announced to the view only
        /// by RefreshPage.
        /// </summary>
        public string sPageTitle { get; set; }
        public string sCreateReportButtonLabel
        {
            get
            {
                return "Create Report";
            }
        }

        public string sZero
        {
            get
            {
                return "Zero";
            }
        }

        public string sAutoConnectingTitle
        {
            get
            {
                return "Auto Connecting:\r\n";
            }
        }

        public string sConnectionLostAutoReconnectingTitle
        {
            get
            {
                return "Connection Lost\r\nAuto Reconnecting:\r\n";
            }
        }

        public string sClickToCancelTitle
        {
            get
            {
                return "Click to Cancel";
            }
        }

        public string sChangeRoomName
        {
            get
            {
                return "Change Room Name";
            }
        }

        public string sUpdateText
        {
            get
            {
                return "Update";
            }
        }
        public string sOutofRangeText = "Out of Range";
        /// <summary>
        /// Builds the room 1 SP1000 status text shown while that slot is not connected. With the
        /// initial-connect flag true and a saved serial S, it reads "Auto Connecting:\r\n
        /// SP1000:S...". Otherwise it reads "Connection Lost\r\nAuto Reconnecting:\r\n
        /// SP1000:S...". The serial comes from settings, so once the cancel command clears it the
        /// text shows no serial.
        /// </summary>
        public string sRoom1SP1000ConnectionLostAutoReconnectingTitle
        {
            get
            {
                if (bRoom1SP1000InitialAutoConnect == true)
                {
                    return sAutoConnectingTitle + " SP1000:" + App.SettingsData.sLastUsedRoom1SP1000SN + "...";
                }
                else
                {
                    return sConnectionLostAutoReconnectingTitle + " SP1000:" + App.SettingsData.sLastUsedRoom1SP1000SN + "...";
                }
            }
        }

        /// <summary>
        /// Follows the room 1 SP1000 rules, but uses the SP700 prefix, the room 1 SP700 flag and
        /// the saved room 1 SP700 serial.
        /// </summary>
        public string sRoom1SP700ConnectionLostAutoReconnectingTitle
        {
            get
            {
                if (bRoom1SP700InitialAutoConnect == true)
                {
                    return sAutoConnectingTitle + " SP700:" + App.SettingsData.sLastUsedRoom1SP700SN + "...";
                }
                else
                {
                    return sConnectionLostAutoReconnectingTitle + " SP700:" + App.SettingsData.sLastUsedRoom1SP700SN + "...";
                }
            }
        }

        /// <summary>
        /// Room 2 SP1000 status text: the auto-connecting wording while
        /// bRoom2SP1000InitialAutoConnect is set, otherwise the reconnecting wording, with the
        /// saved room 2 SP1000 serial appended.
        /// </summary>
        public string sRoom2SP1000ConnectionLostAutoReconnectingTitle
        {
            get
            {
                if (bRoom2SP1000InitialAutoConnect == true)
                {
                    return sAutoConnectingTitle + " SP1000:" + App.SettingsData.sLastUsedRoom2SP1000SN + "...";
                }
                else
                {
                    return sConnectionLostAutoReconnectingTitle + " SP1000:" + App.SettingsData.sLastUsedRoom2SP1000SN + "...";
                }
            }
        }

        /// <summary>
        /// Room 2 SP700 status text, built like the others from the room 2 SP700 flag and the saved
        /// room 2 SP700 serial.
        /// </summary>
        public string sRoom2SP700ConnectionLostAutoReconnectingTitle
        {
            get
            {
                if (bRoom2SP700InitialAutoConnect == true)
                {
                    return sAutoConnectingTitle + " SP700:" + App.SettingsData.sLastUsedRoom2SP700SN + "...";
                }
                else
                {
                    return sConnectionLostAutoReconnectingTitle + " SP700:" + App.SettingsData.sLastUsedRoom2SP700SN + "...";
                }
            }
        }

        /// <summary>
        /// Room 3 SP1000 status text. The flag checked here is only true during the notifications
        /// raised in ClearDataReadyForStart.
        /// </summary>
        public string sRoom3SP1000ConnectionLostAutoReconnectingTitle
        {
            get
            {
                if (bRoom3SP1000InitialAutoConnect == true)
                {
                    return sAutoConnectingTitle + " SP1000:" + App.SettingsData.sLastUsedRoom3SP1000SN + "...";
                }
                else
                {
                    return sConnectionLostAutoReconnectingTitle + " SP1000:" + App.SettingsData.sLastUsedRoom3SP1000SN + "...";
                }
            }
        }

        /// <summary>
        /// Room 3 SP700 status text. It is raised again by the room 3 SP700 error and lost
        /// handlers, which then produce the reconnecting wording.
        /// </summary>
        public string sRoom3SP700ConnectionLostAutoReconnectingTitle
        {
            get
            {
                if (bRoom3SP700InitialAutoConnect == true)
                {
                    return sAutoConnectingTitle + " SP700:" + App.SettingsData.sLastUsedRoom3SP700SN + "...";
                }
                else
                {
                    return sConnectionLostAutoReconnectingTitle + " SP700:" + App.SettingsData.sLastUsedRoom3SP700SN + "...";
                }
            }
        }

        /// <summary>
        /// Room 4 SP1000 status text, built the same way from the room 4 SP1000 flag and saved
        /// serial.
        /// </summary>
        public string sRoom4SP1000ConnectionLostAutoReconnectingTitle
        {
            get
            {
                if (bRoom4SP1000InitialAutoConnect == true)
                {
                    return sAutoConnectingTitle + " SP1000:" + App.SettingsData.sLastUsedRoom4SP1000SN + "...";
                }
                else
                {
                    return sConnectionLostAutoReconnectingTitle + " SP1000:" + App.SettingsData.sLastUsedRoom4SP1000SN + "...";
                }
            }
        }

        /// <summary>
        /// Room 4 SP700 status text, built the same way from the room 4 SP700 flag and saved
        /// serial.
        /// </summary>
        public string sRoom4SP700ConnectionLostAutoReconnectingTitle
        {
            get
            {
                if (bRoom4SP700InitialAutoConnect == true)
                {
                    return sAutoConnectingTitle + " SP700:" + App.SettingsData.sLastUsedRoom4SP700SN + "...";
                }
                else
                {
                    return sConnectionLostAutoReconnectingTitle + " SP700:" + App.SettingsData.sLastUsedRoom4SP700SN + "...";
                }
            }
        }

        /// <summary>
        /// Uses the same READINGTYPE.MULTIROOM description that the Initialise handler puts in
        /// sPageTitle and the report puts in sReferenceID.
        /// </summary>
        public string sMultiRoomTabHeading
        {
            get
            {
                return READINGTYPE.MULTIROOM.Description();
            }
        }

        public string sTaptoChange
        {
            get
            {
                return "Tap to Change";
            }
        }

        public string sCO2Title
        {
            get
            {
                return "Carbon Dioxide (CO2)";
            }
        }

        public string sCO2MeterTitle
        {
            get
            {
                return "CO2 Meter";
            }
        }
        public string sCO2Units
        {
            get
            {
                return "PPM";
            }
        }
        public string sCOTitle
        {
            get
            {
                return "Carbon Monoxide (CO)";
            }
        }
        public string sCOMeterTitle
        {
            get
            {
                return "CO Meter";
            }
        }
        public string sCOUnits
        {
            get
            {
                return "PPM";
            }
        }

        public string sTaptoConnectDevice = "Tap to connect device";

        /// <summary>
        /// Is true in two cases: the reading type is not MULTIROOM, or at least one of the eight
        /// helpers is connected and ready. For example, with MULTIROOM selected and only the room 3
        /// SP700 connected, it is true. Once that link drops, it is false. The connect, error and
        /// lost handlers raise it so the button follows each change.
        /// </summary>
        public bool bReportButtonEnabled
        {
            get
            {
                if (App.SelectedReadingType != READINGTYPE.MULTIROOM)
                {
                    return true;
                }

                if (bRoom1SP1000Connected || bRoom1SP700Connected || bRoom2SP1000Connected || bRoom2SP700Connected || 
                    bRoom3SP1000Connected || bRoom3SP700Connected || bRoom4SP1000Connected || bRoom4SP700Connected)
                {
                    return true;
                }

                return false;
            }
        }

        #region Room1

        /// <summary>
        /// Is true only between the assignments in ClearDataReadyForStart, while the title and
        /// visibility notifications are raised. A binding that reads the title in response gets the
        /// auto-connecting wording. After the reset, later error or lost notifications give the
        /// reconnecting wording.
        /// </summary>
        public bool bRoom1SP1000InitialAutoConnect = false;

        public bool bRoom1SP1000Connected
        {
            get
            {
                return m_Room1SP1000BLE.bConnectedAndReady;
            }
        }

        /// <summary>
        /// For a given helper state, exactly one of three is true: bRoom1SP1000Connected, this
        /// property, or bRoom1SP1000ShowManualConnect. Connected hides both prompts. A lost link
        /// with auto reconnect enabled shows the auto-connecting panel. A lost link with auto
        /// reconnect disabled, for example after cancel, shows the manual connect prompt.
        /// </summary>
        public bool bRoom1SP1000ShowAutoConnecting
        {
            get
            {
                return !m_Room1SP1000BLE.bConnectedAndReady && m_Room1SP1000BLE.bAutoReconnectEnabled;
            }
        }

        public bool bRoom1SP1000ShowManualConnect
        {
            get
            {
                return !m_Room1SP1000BLE.bConnectedAndReady && !m_Room1SP1000BLE.bAutoReconnectEnabled;
            }
        }

        /// <summary>
        /// Same role as the room 1 SP1000 flag, for the SP700 slot. It is set and reset around the
        /// notifications in ClearDataReadyForStart.
        /// </summary>
        public bool bRoom1SP700InitialAutoConnect = false;

        public bool bRoom1SP700Connected
        {
            get
            {
                return m_Room1SP700BLE.bConnectedAndReady;
            }
        }

        /// <summary>
        /// Shows the auto-connecting panel for the room 1 SP700 only while it is not ready and its
        /// helper still has auto reconnect enabled.
        /// </summary>
        public bool bRoom1SP700ShowAutoConnecting
        {
            get
            {
                return !m_Room1SP700BLE.bConnectedAndReady && m_Room1SP700BLE.bAutoReconnectEnabled;
            }
        }

        /// <summary>
        /// Shows the manual connect prompt once the room 1 SP700 is not ready and auto reconnect is
        /// off. The room 1 SP700 cancel command produces that state.
        /// </summary>
        public bool bRoom1SP700ShowManualConnect
        {
            get
            {
                return !m_Room1SP700BLE.bConnectedAndReady && !m_Room1SP700BLE.bAutoReconnectEnabled;
            }
        }

        /// <summary>
        /// The font, margin, padding, radius and border sizes below pass fixed base values through
        /// App.ScaleSize. Several share a base value, for example 20 for title and units and 10 for
        /// labels, buttons and pickers, so changing one base value leaves the others unchanged.
        /// </summary>
        public int iTitleFontSize
        {
            get
            {
                return App.ScaleSize(20);
            }
        }

        public int iTitleFontMediumSize
        {
            get
            {
                return App.ScaleSize(16);
            }
        }

        public int iTitleFontSmallSize
        {
            get
            {
                return App.ScaleSize(12);
            }
        }

        public int iTitleFontXtraSmallSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public int iTitleFontXXtraSmallSize
        {
            get
            {
                return App.ScaleSize(8);
            }
        }

        public int iSNBatteryFontSize
        {
            get
            {
                return App.ScaleSize(9);
            }
        }

        public int iSNBatteryFontSmallSize
        {
            get
            {
                return App.ScaleSize(7);
            }
        }

        public int iSmallReadingFontSize
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public int iReadingFontSize
        {
            get
            {
                return App.ScaleSize(55);
            }
        }

        public int iReadingFontMediumSize
        {
            get
            {
                return App.ScaleSize(35);
            }
        }

        public int iReadingFontSmallSize
        {
            get
            {
                return App.ScaleSize(30);
            }
        }

        public int iReadingFontXtraSmallSize
        {
            get
            {
                return App.ScaleSize(25);
            }
        }

        public int iUnitsFontSize
        {
            get
            {
                return App.ScaleSize(20);
            }
        }

        public int iUnitsFontMediumSize
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public int iUnitsFontSmallSize
        {
            get
            {
                return App.ScaleSize(12);
            }
        }

        public int iUnitsFontXtraSmallSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public int iLabelFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public int iButtonFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public int iPickerLabelFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public int iMargin
        {
            get
            {
                return App.ScaleSize(4);
            }
        }

        public int iPadding
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public int iCornerRadius
        {
            get
            {
                return App.ScaleSize(15);
            }
        }

        public int iBorderWidth
        {
            get
            {
                return App.ScaleSize(1);
            }
        }

        public Color pickerTitleColor
        {
            get
            {
                return AppResources.OBDELIAThemeColor();
            }
        }

        /// <summary>
        /// The literal "iOS" is the same value as Device.iOS used elsewhere. The iOS branch uses
        /// TPIiOSMainGridPadding. Every other platform gets the Android padding.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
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
        /// Adds no space below buttons on iOS, and a scaled 10 on every other platform.
        /// </summary>
        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return 0;
                }
                else
                {
                    return App.ScaleSize(10);
                }
            }
        }

        /// <summary>
        /// Reads and writes the room name straight into App.SettingsData, so the report sees the
        /// new name with no extra copy. The setter raises a notification only when the value
        /// actually changes, so entering the same name again does nothing.
        /// </summary>
        public string sRoom1Name
        {
            get
            {
                return App.SettingsData.sRoom1Name;
            }
            set
            {
                if (App.SettingsData.sRoom1Name != value)
                {
                    App.SettingsData.sRoom1Name = value;
                    RaisePropertyChanged("sRoom1Name");
                }
            }
        }

        /// <summary>
        /// sCannotContain only shows the user the characters listed in invalidChars. Validation
        /// uses only the array, so the two must be edited together.
        /// </summary>
        public string sCannotContain = "Name cannot contain * $ \\ / ? > < : \" |";
        public char[] invalidChars = { '*', '$', '\\', '/', '?', '>', '<', ':', '"', '|' };

        /// <summary>
        /// Each get builds a new command. The prompt opens with the current name. OnTextChanged
        /// marks the text valid only if it is non-empty and contains none of invalidChars: for
        /// example "Kitchen" is valid, while "Lab/2" and an empty entry are not. Only an OK result
        /// writes the name, through the setter.
        /// </summary>
        public RelayCommand Room1NameLabelTapCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    var result = await UserDialogs.Instance.PromptAsync(new PromptConfig() { Title = sChangeRoomName, Message = sCannotContain, Text = sRoom1Name, OkText = sUpdateText, OnTextChanged = args => args.IsValid = !string.IsNullOrEmpty(args.Value) && args.Value.IndexOfAny(invalidChars) < 0 });
                    if (result.Ok)
                    {
                        sRoom1Name = result.Text;
                    }
                });
            }
        }

        /// <summary>
        /// The serial and battery texts are empty whenever the helper is not connected and ready.
        /// The labels therefore blank out on the next refresh after a link drops, instead of
        /// showing old values.
        /// </summary>
        public string sRoom1SP1000BLESerialNumberValue
        {
            get
            {
                if (m_Room1SP1000BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "SP1000: " + m_Room1SP1000BLE.sSerialNumber;
            }
        }

        public string sRoom1SP1000BLEBatteryValue
        {
            get
            {
                if (m_Room1SP1000BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "Battery: " + m_Room1SP1000BLE.sBatteryPercentage;
            }
        }

        /// <summary>
        /// TryParse uses the invariant culture and writes straight into the cached field. For
        /// example, "612.6" caches 612.6 and shows "613", because F0 rounds to no decimals and
        /// string.Format uses the current culture. Text that is not a number, such as a status
        /// message, caches NegativeInfinity, shows "----" and resets the colour.
        /// </summary>
        public string sRoom1SP1000CO2ReadingPPMNoUnits
        {
            get
            {
                if (!double.TryParse(m_Room1SP1000BLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dRoom1SP1000CO2ReadingPPM))
                {
                    _dRoom1SP1000CO2ReadingPPM = double.NegativeInfinity;
                    _sRoom1SP1000CO2ReadingPPMNoUnits = "----";
                    LiveRoom1SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sRoom1SP1000CO2ReadingPPMNoUnits = string.Format("{0:F0}", _dRoom1SP1000CO2ReadingPPM);

                    // check for changes to LiveRoom1SP1000CO2BackgroundColor
                    if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        // Colours apply only when the location is the UK. With a warning level of
                        // 1000 and a critical level of 1500: 1500 or more is red, 1000 to 1499 is
                        // orange, and below 1000 is the default. If the warning level is set at or
                        // above the critical level, orange cannot appear. Every other location
                        // keeps the default colour.
                        if (_dRoom1SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            LiveRoom1SP1000CO2BackgroundColor = Color.Red;
                        }
                        else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                        {
                            if (_dRoom1SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && _dRoom1SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                            {
                                LiveRoom1SP1000CO2BackgroundColor = Color.Orange;
                            }
                            else
                            {
                                LiveRoom1SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                            }
                        }
                        else
                        {
                            LiveRoom1SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        }
                    }
                    else
                    {
                        LiveRoom1SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }

                // Returns the string built on this call. The field keeps it so that the units
                // wrapper can test for "----".
                return _sRoom1SP1000CO2ReadingPPMNoUnits;
            }
        }

        private string _sRoom1SP1000CO2ReadingPPMNoUnits = "----";
        private string _sRoom1SP1000CO2ReadingPPM = "----";
        /// <summary>
        /// First calls the NoUnits getter, so parsing and the colour update run again. It then
        /// formats the cached number with " PPM": 612.6 becomes "613 PPM", while "----" stays
        /// without units. RefreshPage raises both names, so each refresh parses the reading through
        /// each of them.
        /// </summary>
        public string sRoom1SP1000CO2ReadingPPM
        {
            get
            {
                _sRoom1SP1000CO2ReadingPPM = sRoom1SP1000CO2ReadingPPMNoUnits;
                if (_sRoom1SP1000CO2ReadingPPM != "----")
                {
                    _sRoom1SP1000CO2ReadingPPM = string.Format("{0:F0}", _dRoom1SP1000CO2ReadingPPM) + " PPM";
                }
                return _sRoom1SP1000CO2ReadingPPM;
            }
        }

        #endregion

        #region Room1SP700

        public string sRoom1SP700BLESerialNumberValue
        {
            get
            {
                if (m_Room1SP700BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "SP700: " + m_Room1SP700BLE.sSerialNumber;
            }
        }

        public string sRoom1SP700BLEBatteryValue
        {
            get
            {
                if (m_Room1SP700BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "Battery: " + m_Room1SP700BLE.sBatteryPercentage;
            }
        }

        /// <summary>
        /// The purge flag is decided before parsing. A text containing "Initializing"
        /// (case-sensitive) sets the flag, and that text also fails to parse, so the tile shows
        /// "----" while the purge alert is driven from the flag.
        /// </summary>
        public string sRoom1SP700COReadingPPMNoUnits
        {
            get
            {
                if (m_Room1SP700BLE.sCharacteristicReading.Contains("Initializing"))
                {
                    bRoom1SP700COInitialisingPurge = true;
                }
                else
                {
                    bRoom1SP700COInitialisingPurge = false;
                }

                if (!double.TryParse(m_Room1SP700BLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dRoom1SP700COReadingPPM))
                {
                    _dRoom1SP700COReadingPPM = double.NegativeInfinity;
                    _sRoom1SP700COReadingPPMNoUnits = "----";
                    LiveRoom1SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sRoom1SP700COReadingPPMNoUnits = string.Format("{0:F0}", _dRoom1SP700COReadingPPM);

                    // check for changes to LiveRoom1SP700COBackgroundColor
                    if (_dRoom1SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                    {
                        // Red is checked first and applies in every location once the reading
                        // reaches iHighCOAlertLevelPPM. The UK orange rule below applies only when
                        // the reading is below that level.
                        LiveRoom1SP700COBackgroundColor = Color.Red;
                    }
                    else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        // The orange CO threshold is a fixed 350 PPM and applies only in
                        // the UK. For example, with a high level of 400: 349 is default, 350 is
                        // orange and 400 is red. If the high level is 350 or less, orange never
                        // appears.
                        if (_dRoom1SP700COReadingPPM >= 350)
                        {
                            LiveRoom1SP700COBackgroundColor = Color.Orange;
                        }
                        else
                        {
                            LiveRoom1SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        }
                    }
                    else
                    {
                        LiveRoom1SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }

                return _sRoom1SP700COReadingPPMNoUnits;
            }
        }

        private string _sRoom1SP700COReadingPPMNoUnits = "----";
        private string _sRoom1SP700COReadingPPM = "----";
        /// <summary>
        /// Unlike the CO2 wrapper, this one appends " PPM" to the already formatted string. Both
        /// give the same result: 37.2 becomes "37" and then "37 PPM".
        /// </summary>
        public string sRoom1SP700COReadingPPM
        {
            get
            {
                _sRoom1SP700COReadingPPM = sRoom1SP700COReadingPPMNoUnits;
                if (_sRoom1SP700COReadingPPM != "----")
                {
                    _sRoom1SP700COReadingPPM = _sRoom1SP700COReadingPPM + " PPM";
                }
                return _sRoom1SP700COReadingPPM;
            }
        }

        #endregion

        #region Room2

        /// <summary>
        /// Room 2 SP1000 initial-connect flag. It follows the same set-raise-reset use as room 1 in
        /// ClearDataReadyForStart.
        /// </summary>
        public bool bRoom2SP1000InitialAutoConnect = false;

        public bool bRoom2SP1000Connected
        {
            get
            {
                return m_Room2SP1000BLE.bConnectedAndReady;
            }
        }

        /// <summary>
        /// For room 2 SP1000, this property and the manual-connect one below split the disconnected
        /// state on bAutoReconnectEnabled. Both are false while the helper is ready.
        /// </summary>
        public bool bRoom2SP1000ShowAutoConnecting
        {
            get
            {
                return !m_Room2SP1000BLE.bConnectedAndReady && m_Room2SP1000BLE.bAutoReconnectEnabled;
            }
        }

        public bool bRoom2SP1000ShowManualConnect
        {
            get
            {
                return !m_Room2SP1000BLE.bConnectedAndReady && !m_Room2SP1000BLE.bAutoReconnectEnabled;
            }
        }

        /// <summary>
        /// Room 2 SP700 initial-connect flag. It only selects the title wording while
        /// ClearDataReadyForStart raises its notifications.
        /// </summary>
        public bool bRoom2SP700InitialAutoConnect = false;

        public bool bRoom2SP700Connected
        {
            get
            {
                return m_Room2SP700BLE.bConnectedAndReady;
            }
        }

        /// <summary>
        /// The auto-connecting panel for room 2 SP700 is visible only while it is disconnected with
        /// auto reconnect still on.
        /// </summary>
        public bool bRoom2SP700ShowAutoConnecting
        {
            get
            {
                return !m_Room2SP700BLE.bConnectedAndReady && m_Room2SP700BLE.bAutoReconnectEnabled;
            }
        }

        public bool bRoom2SP700ShowManualConnect
        {
            get
            {
                return !m_Room2SP700BLE.bConnectedAndReady && !m_Room2SP700BLE.bAutoReconnectEnabled;
            }
        }

        /// <summary>
        /// The room 2 name is stored in App.SettingsData. The setter raises only on a real change,
        /// and the report copies the name from settings.
        /// </summary>
        public string sRoom2Name
        {
            get
            {
                return App.SettingsData.sRoom2Name;
            }
            set
            {
                if (App.SettingsData.sRoom2Name != value)
                {
                    App.SettingsData.sRoom2Name = value;
                    RaisePropertyChanged("sRoom2Name");
                }
            }
        }

        /// <summary>
        /// Same prompt and validation as the room 1 name command. A cancelled or invalid prompt
        /// leaves sRoom2Name unchanged.
        /// </summary>
        public RelayCommand Room2NameLabelTapCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    var result = await UserDialogs.Instance.PromptAsync(new PromptConfig() { Title = sChangeRoomName, Message = sCannotContain, Text = sRoom2Name, OkText = sUpdateText, OnTextChanged = args => args.IsValid = !string.IsNullOrEmpty(args.Value) && args.Value.IndexOfAny(invalidChars) < 0 });
                    if (result.Ok)
                    {
                        sRoom2Name = result.Text;
                    }
                });
            }
        }

        /// <summary>
        /// The room 2 SP1000 serial and battery texts blank out while the helper is not ready.
        /// </summary>
        public string sRoom2SP1000BLESerialNumberValue
        {
            get
            {
                if (m_Room2SP1000BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "SP1000: " + m_Room2SP1000BLE.sSerialNumber;
            }
        }

        public string sRoom2SP1000BLEBatteryValue
        {
            get
            {
                if (m_Room2SP1000BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "Battery: " + m_Room2SP1000BLE.sBatteryPercentage;
            }
        }

        /// <summary>
        /// Parses the room 2 SP1000 text into _dRoom2SP1000CO2ReadingPPM and colours it with the
        /// UK-only warning and critical rules described for room 1. Text that does not parse gives
        /// "----" and NegativeInfinity.
        /// </summary>
        public string sRoom2SP1000CO2ReadingPPMNoUnits
        {
            get
            {
                if (!double.TryParse(m_Room2SP1000BLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dRoom2SP1000CO2ReadingPPM))
                {
                    _dRoom2SP1000CO2ReadingPPM = double.NegativeInfinity;
                    _sRoom2SP1000CO2ReadingPPMNoUnits = "----";
                    LiveRoom2SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sRoom2SP1000CO2ReadingPPMNoUnits = string.Format("{0:F0}", _dRoom2SP1000CO2ReadingPPM);

                    // check for changes to LiveRoom2SP1000CO2BackgroundColor
                    if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        if (_dRoom2SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            LiveRoom2SP1000CO2BackgroundColor = Color.Red;
                        }
                        else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                        {
                            if (_dRoom2SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && _dRoom2SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                            {
                                LiveRoom2SP1000CO2BackgroundColor = Color.Orange;
                            }
                            else
                            {
                                LiveRoom2SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                            }
                        }
                        else
                        {
                            LiveRoom2SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        }
                    }
                    else
                    {
                        LiveRoom2SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }
                return _sRoom2SP1000CO2ReadingPPMNoUnits;
            }
        }

        private string _sRoom2SP1000CO2ReadingPPMNoUnits = "----";
        private string _sRoom2SP1000CO2ReadingPPM = "----";
        /// <summary>
        /// Re-runs the room 2 parse through the NoUnits getter, then appends " PPM" unless the
        /// value is "----".
        /// </summary>
        public string sRoom2SP1000CO2ReadingPPM
        {
            get
            {
                _sRoom2SP1000CO2ReadingPPM = sRoom2SP1000CO2ReadingPPMNoUnits;
                if (_sRoom2SP1000CO2ReadingPPM != "----")
                {
                    _sRoom2SP1000CO2ReadingPPM = string.Format("{0:F0}", _dRoom2SP1000CO2ReadingPPM) + " PPM";
                }
                return _sRoom2SP1000CO2ReadingPPM;
            }
        }

        #endregion

        #region Room2SP700

        /// <summary>
        /// The room 2 SP700 serial and battery texts are empty until the helper reports connected
        /// and ready.
        /// </summary>
        public string sRoom2SP700BLESerialNumberValue
        {
            get
            {
                if (m_Room2SP700BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "SP700: " + m_Room2SP700BLE.sSerialNumber;
            }
        }

        public string sRoom2SP700BLEBatteryValue
        {
            get
            {
                if (m_Room2SP700BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "Battery: " + m_Room2SP700BLE.sBatteryPercentage;
            }
        }

        /// <summary>
        /// Room 2 CO getter. It sets bRoom2SP700COInitialisingPurge from the "Initializing" text,
        /// then parses, then colours: red at or above the high CO level in any location, orange
        /// from 350 in the UK only, otherwise the default.
        /// </summary>
        public string sRoom2SP700COReadingPPMNoUnits
        {
            get
            {
                if (m_Room2SP700BLE.sCharacteristicReading.Contains("Initializing"))
                {
                    bRoom2SP700COInitialisingPurge = true;
                }
                else
                {
                    bRoom2SP700COInitialisingPurge = false;
                }

                if (!double.TryParse(m_Room2SP700BLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dRoom2SP700COReadingPPM))
                {
                    _dRoom2SP700COReadingPPM = double.NegativeInfinity;
                    _sRoom2SP700COReadingPPMNoUnits = "----";
                    LiveRoom2SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sRoom2SP700COReadingPPMNoUnits = string.Format("{0:F0}", _dRoom2SP700COReadingPPM);

                    // check for changes to LiveRoom2SP700COBackgroundColor
                    if (_dRoom2SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                    {
                        LiveRoom2SP700COBackgroundColor = Color.Red;
                    }
                    else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        if (_dRoom2SP700COReadingPPM >= 350)
                        {
                            LiveRoom2SP700COBackgroundColor = Color.Orange;
                        }
                        else
                        {
                            LiveRoom2SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        }
                    }
                    else
                    {
                        LiveRoom2SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }

                return _sRoom2SP700COReadingPPMNoUnits;
            }
        }

        private string _sRoom2SP700COReadingPPMNoUnits = "----";
        private string _sRoom2SP700COReadingPPM = "----";
        /// <summary>
        /// Room 2 CO display text: for example 12 becomes "12 PPM", and an unparsed reading stays
        /// "----".
        /// </summary>
        public string sRoom2SP700COReadingPPM
        {
            get
            {
                _sRoom2SP700COReadingPPM = sRoom2SP700COReadingPPMNoUnits;
                if (_sRoom2SP700COReadingPPM != "----")
                {
                    _sRoom2SP700COReadingPPM = _sRoom2SP700COReadingPPM + " PPM";
                }
                return _sRoom2SP700COReadingPPM;
            }
        }

        #endregion

        #region Room3

        /// <summary>
        /// Room 3 SP1000 initial-connect flag, true only while the auto-connect notifications are
        /// raised.
        /// </summary>
        public bool bRoom3SP1000InitialAutoConnect = false;

        public bool bRoom3SP1000Connected
        {
            get
            {
                return m_Room3SP1000BLE.bConnectedAndReady;
            }
        }

        /// <summary>
        /// Room 3 SP1000 auto-connecting and manual-connect visibility. Both are false while
        /// connected, and bAutoReconnectEnabled decides between them otherwise.
        /// </summary>
        public bool bRoom3SP1000ShowAutoConnecting
        {
            get
            {
                return !m_Room3SP1000BLE.bConnectedAndReady && m_Room3SP1000BLE.bAutoReconnectEnabled;
            }
        }

        public bool bRoom3SP1000ShowManualConnect
        {
            get
            {
                return !m_Room3SP1000BLE.bConnectedAndReady && !m_Room3SP1000BLE.bAutoReconnectEnabled;
            }
        }

        /// <summary>
        /// Room 3 SP700 initial-connect flag, reset right after its notifications so that lost or
        /// error events show reconnect wording.
        /// </summary>
        public bool bRoom3SP700InitialAutoConnect = false;

        public bool bRoom3SP700Connected
        {
            get
            {
                return m_Room3SP700BLE.bConnectedAndReady;
            }
        }

        /// <summary>
        /// Room 3 SP700 auto-connecting visibility. Cancelling auto reconnect switches the slot to
        /// the manual-connect prompt.
        /// </summary>
        public bool bRoom3SP700ShowAutoConnecting
        {
            get
            {
                return !m_Room3SP700BLE.bConnectedAndReady && m_Room3SP700BLE.bAutoReconnectEnabled;
            }
        }

        public bool bRoom3SP700ShowManualConnect
        {
            get
            {
                return !m_Room3SP700BLE.bConnectedAndReady && !m_Room3SP700BLE.bAutoReconnectEnabled;
            }
        }

        /// <summary>
        /// Room 3 name, kept in App.SettingsData and raised only when it differs from the stored
        /// value.
        /// </summary>
        public string sRoom3Name
        {
            get
            {
                return App.SettingsData.sRoom3Name;
            }
            set
            {
                if (App.SettingsData.sRoom3Name != value)
                {
                    App.SettingsData.sRoom3Name = value;
                    RaisePropertyChanged("sRoom3Name");
                }
            }
        }

        /// <summary>
        /// Room 3 rename prompt. Empty names and names with any of invalidChars are marked invalid.
        /// </summary>
        public RelayCommand Room3NameLabelTapCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    var result = await UserDialogs.Instance.PromptAsync(new PromptConfig() { Title = sChangeRoomName, Message = sCannotContain, Text = sRoom3Name, OkText = sUpdateText, OnTextChanged = args => args.IsValid = !string.IsNullOrEmpty(args.Value) && args.Value.IndexOfAny(invalidChars) < 0 });
                    if (result.Ok)
                    {
                        sRoom3Name = result.Text;
                    }
                });
            }
        }

        /// <summary>
        /// The room 3 SP1000 serial and battery texts depend on bConnectedAndReady, so they update
        /// on the refresh after connect or disconnect.
        /// </summary>
        public string sRoom3SP1000BLESerialNumberValue
        {
            get
            {
                if (m_Room3SP1000BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "SP1000: " + m_Room3SP1000BLE.sSerialNumber;
            }
        }

        public string sRoom3SP1000BLEBatteryValue
        {
            get
            {
                if (m_Room3SP1000BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "Battery: " + m_Room3SP1000BLE.sBatteryPercentage;
            }
        }

        /// <summary>
        /// Room 3 CO2 parse-and-colour getter. In the UK, a reading at or above
        /// iCriticalCO2AlertLevelPPM is red, and one from iWarningCO2AlertLevelPPM up to just below
        /// critical is orange.
        /// </summary>
        public string sRoom3SP1000CO2ReadingPPMNoUnits
        {
            get
            {
                if (!double.TryParse(m_Room3SP1000BLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dRoom3SP1000CO2ReadingPPM))
                {
                    _dRoom3SP1000CO2ReadingPPM = double.NegativeInfinity;
                    _sRoom3SP1000CO2ReadingPPMNoUnits = "----";
                    LiveRoom3SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sRoom3SP1000CO2ReadingPPMNoUnits = string.Format("{0:F0}", _dRoom3SP1000CO2ReadingPPM);

                    // check for changes to LiveRoom3SP1000CO2BackgroundColor
                    if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        if (_dRoom3SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            LiveRoom3SP1000CO2BackgroundColor = Color.Red;
                        }
                        else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                        {
                            if (_dRoom3SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && _dRoom3SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                            {
                                LiveRoom3SP1000CO2BackgroundColor = Color.Orange;
                            }
                            else
                            {
                                LiveRoom3SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                            }
                        }
                        else
                        {
                            LiveRoom3SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        }
                    }
                    else
                    {
                        LiveRoom3SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }
                return _sRoom3SP1000CO2ReadingPPMNoUnits;
            }
        }

        private string _sRoom3SP1000CO2ReadingPPMNoUnits = "----";
        private string _sRoom3SP1000CO2ReadingPPM = "----";
        /// <summary>
        /// Room 3 CO2 display text with units. The number is formatted again from the cached double
        /// after the NoUnits getter refreshed it.
        /// </summary>
        public string sRoom3SP1000CO2ReadingPPM
        {
            get
            {
                _sRoom3SP1000CO2ReadingPPM = sRoom3SP1000CO2ReadingPPMNoUnits;
                if (_sRoom3SP1000CO2ReadingPPM != "----")
                {
                    _sRoom3SP1000CO2ReadingPPM = string.Format("{0:F0}", _dRoom3SP1000CO2ReadingPPM) + " PPM";
                }
                return _sRoom3SP1000CO2ReadingPPM;
            }
        }

        #endregion

        #region Room3SP700

        /// <summary>
        /// The room 3 SP700 serial and battery labels are empty while the helper is not ready.
        /// </summary>
        public string sRoom3SP700BLESerialNumberValue
        {
            get
            {
                if (m_Room3SP700BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "SP700: " + m_Room3SP700BLE.sSerialNumber;
            }
        }

        public string sRoom3SP700BLEBatteryValue
        {
            get
            {
                if (m_Room3SP700BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "Battery: " + m_Room3SP700BLE.sBatteryPercentage;
            }
        }

        /// <summary>
        /// Room 3 CO getter. The purge flag follows the "Initializing" text, and the colour uses
        /// the same high-level and 350 PPM UK rules as the other rooms.
        /// </summary>
        public string sRoom3SP700COReadingPPMNoUnits
        {
            get
            {
                if (m_Room3SP700BLE.sCharacteristicReading.Contains("Initializing"))
                {
                    bRoom3SP700COInitialisingPurge = true;
                }
                else
                {
                    bRoom3SP700COInitialisingPurge = false;
                }

                if (!double.TryParse(m_Room3SP700BLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dRoom3SP700COReadingPPM))
                {
                    _dRoom3SP700COReadingPPM = double.NegativeInfinity;
                    _sRoom3SP700COReadingPPMNoUnits = "----";
                    LiveRoom3SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sRoom3SP700COReadingPPMNoUnits = string.Format("{0:F0}", _dRoom3SP700COReadingPPM);

                    // check for changes to LiveRoom3SP700COBackgroundColor
                    if (_dRoom3SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                    {
                        LiveRoom3SP700COBackgroundColor = Color.Red;
                    }
                    else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        if (_dRoom3SP700COReadingPPM >= 350)
                        {
                            LiveRoom3SP700COBackgroundColor = Color.Orange;
                        }
                        else
                        {
                            LiveRoom3SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        }
                    }
                    else
                    {
                        LiveRoom3SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }
                return _sRoom3SP700COReadingPPMNoUnits;
            }
        }

        private string _sRoom3SP700COReadingPPMNoUnits = "----";
        private string _sRoom3SP700COReadingPPM = "----";
        /// <summary>
        /// Room 3 CO text: the NoUnits result plus " PPM", or "----" when nothing parsed.
        /// </summary>
        public string sRoom3SP700COReadingPPM
        {
            get
            {
                _sRoom3SP700COReadingPPM = sRoom3SP700COReadingPPMNoUnits;
                if (_sRoom3SP700COReadingPPM != "----")
                {
                    _sRoom3SP700COReadingPPM = _sRoom3SP700COReadingPPM + " PPM";
                }
                return _sRoom3SP700COReadingPPM;
            }
        }

        #endregion

        #region Room4

        /// <summary>
        /// Room 4 SP1000 initial-connect flag, following the same pattern as the other rooms.
        /// </summary>
        public bool bRoom4SP1000InitialAutoConnect = false;

        public bool bRoom4SP1000Connected
        {
            get
            {
                return m_Room4SP1000BLE.bConnectedAndReady;
            }
        }

        /// <summary>
        /// Room 4 SP1000 auto-connecting versus manual-connect visibility, decided by readiness and
        /// bAutoReconnectEnabled.
        /// </summary>
        public bool bRoom4SP1000ShowAutoConnecting
        {
            get
            {
                return !m_Room4SP1000BLE.bConnectedAndReady && m_Room4SP1000BLE.bAutoReconnectEnabled;
            }
        }

        public bool bRoom4SP1000ShowManualConnect
        {
            get
            {
                return !m_Room4SP1000BLE.bConnectedAndReady && !m_Room4SP1000BLE.bAutoReconnectEnabled;
            }
        }

        /// <summary>
        /// Room 4 SP700 initial-connect flag.
        /// </summary>
        public bool bRoom4SP700InitialAutoConnect = false;

        public bool bRoom4SP700Connected
        {
            get
            {
                return m_Room4SP700BLE.bConnectedAndReady;
            }
        }

        /// <summary>
        /// Room 4 SP700 auto-connecting visibility. It is raised by the connect, error, lost and
        /// cancel paths for this slot.
        /// </summary>
        public bool bRoom4SP700ShowAutoConnecting
        {
            get
            {
                return !m_Room4SP700BLE.bConnectedAndReady && m_Room4SP700BLE.bAutoReconnectEnabled;
            }
        }

        public bool bRoom4SP700ShowManualConnect
        {
            get
            {
                return !m_Room4SP700BLE.bConnectedAndReady && !m_Room4SP700BLE.bAutoReconnectEnabled;
            }
        }

        /// <summary>
        /// Room 4 name in App.SettingsData. The setter notifies only on a change.
        /// </summary>
        public string sRoom4Name
        {
            get
            {
                return App.SettingsData.sRoom4Name;
            }
            set
            {
                if (App.SettingsData.sRoom4Name != value)
                {
                    App.SettingsData.sRoom4Name = value;
                    RaisePropertyChanged("sRoom4Name");
                }
            }
        }

        /// <summary>
        /// Room 4 rename prompt. It writes back only when the user confirms with OK.
        /// </summary>
        public RelayCommand Room4NameLabelTapCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    var result = await UserDialogs.Instance.PromptAsync(new PromptConfig() { Title = sChangeRoomName, Message = sCannotContain, Text = sRoom4Name, OkText = sUpdateText, OnTextChanged = args => args.IsValid = !string.IsNullOrEmpty(args.Value) && args.Value.IndexOfAny(invalidChars) < 0 });
                    if (result.Ok)
                    {
                        sRoom4Name = result.Text;
                    }
                });
            }
        }

        /// <summary>
        /// The room 4 SP1000 serial and battery texts are empty while the helper is not ready.
        /// </summary>
        public string sRoom4SP1000BLESerialNumberValue
        {
            get
            {
                if (m_Room4SP1000BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "SP1000: " + m_Room4SP1000BLE.sSerialNumber;
            }
        }

        public string sRoom4SP1000BLEBatteryValue
        {
            get
            {
                if (m_Room4SP1000BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "Battery: " + m_Room4SP1000BLE.sBatteryPercentage;
            }
        }

        /// <summary>
        /// Room 4 CO2 parse-and-colour getter. Outside the UK the colour stays the default whatever
        /// the value.
        /// </summary>
        public string sRoom4SP1000CO2ReadingPPMNoUnits
        {
            get
            {
                if (!double.TryParse(m_Room4SP1000BLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dRoom4SP1000CO2ReadingPPM))
                {
                    _dRoom4SP1000CO2ReadingPPM = double.NegativeInfinity;
                    _sRoom4SP1000CO2ReadingPPMNoUnits = "----";
                    LiveRoom4SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sRoom4SP1000CO2ReadingPPMNoUnits = string.Format("{0:F0}", _dRoom4SP1000CO2ReadingPPM);

                    // check for changes to LiveRoom4SP1000CO2BackgroundColor
                    if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        if (_dRoom4SP1000CO2ReadingPPM >= App.SettingsData.iCriticalCO2AlertLevelPPM)
                        {
                            LiveRoom4SP1000CO2BackgroundColor = Color.Red;
                        }
                        else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                        {
                            if (_dRoom4SP1000CO2ReadingPPM >= App.SettingsData.iWarningCO2AlertLevelPPM && _dRoom4SP1000CO2ReadingPPM < App.SettingsData.iCriticalCO2AlertLevelPPM)
                            {
                                LiveRoom4SP1000CO2BackgroundColor = Color.Orange;
                            }
                            else
                            {
                                LiveRoom4SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                            }
                        }
                        else
                        {
                            LiveRoom4SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        }
                    }
                    else
                    {
                        LiveRoom4SP1000CO2BackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }

                return _sRoom4SP1000CO2ReadingPPMNoUnits;
            }
        }

        private string _sRoom4SP1000CO2ReadingPPMNoUnits = "----";
        private string _sRoom4SP1000CO2ReadingPPM = "----";
        /// <summary>
        /// Room 4 CO2 display text. "----" is passed through unchanged, and any number gets " PPM".
        /// </summary>
        public string sRoom4SP1000CO2ReadingPPM
        {
            get
            {
                _sRoom4SP1000CO2ReadingPPM = sRoom4SP1000CO2ReadingPPMNoUnits;
                if (_sRoom4SP1000CO2ReadingPPM != "----")
                {
                    _sRoom4SP1000CO2ReadingPPM = string.Format("{0:F0}", _dRoom4SP1000CO2ReadingPPM) + " PPM";
                }
                return _sRoom4SP1000CO2ReadingPPM;
            }
        }

        #endregion

        #region Room4SP700

        /// <summary>
        /// The room 4 SP700 serial and battery texts are empty while the helper is not ready.
        /// </summary>
        public string sRoom4SP700BLESerialNumberValue
        {
            get
            {
                if (m_Room4SP700BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "SP700: " + m_Room4SP700BLE.sSerialNumber;
            }
        }

        public string sRoom4SP700BLEBatteryValue
        {
            get
            {
                if (m_Room4SP700BLE.bConnectedAndReady == false)
                {
                    return "";
                }
                return "Battery: " + m_Room4SP700BLE.sBatteryPercentage;
            }
        }

        /// <summary>
        /// Room 4 CO getter, with the same purge detection, parse and colour rules as rooms 1 to 3.
        /// </summary>
        public string sRoom4SP700COReadingPPMNoUnits
        {
            get
            {
                if (m_Room4SP700BLE.sCharacteristicReading.Contains("Initializing"))
                {
                    bRoom4SP700COInitialisingPurge = true;
                }
                else
                {
                    bRoom4SP700COInitialisingPurge = false;
                }

                if (!double.TryParse(m_Room4SP700BLE.sCharacteristicReading, NumberStyles.Float, CultureInfo.InvariantCulture, out _dRoom4SP700COReadingPPM))
                {
                    _dRoom4SP700COReadingPPM = double.NegativeInfinity;
                    _sRoom4SP700COReadingPPMNoUnits = "----";
                    LiveRoom4SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                }
                else
                {
                    _sRoom4SP700COReadingPPMNoUnits = string.Format("{0:F0}", _dRoom4SP700COReadingPPM);

                    // check for changes to LiveRoom4SP700COBackgroundColor
                    if (_dRoom4SP700COReadingPPM >= App.SettingsData.iHighCOAlertLevelPPM)
                    {
                        LiveRoom4SP700COBackgroundColor = Color.Red;
                    }
                    else if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        if (_dRoom4SP700COReadingPPM >= 350)
                        {
                            LiveRoom4SP700COBackgroundColor = Color.Orange;
                        }
                        else
                        {
                            LiveRoom4SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                        }
                    }
                    else
                    {
                        LiveRoom4SP700COBackgroundColor = AppResources.OBDELIAReadingBackgroundColor();
                    }
                }

                return _sRoom4SP700COReadingPPMNoUnits;
            }
        }

        private string _sRoom4SP700COReadingPPMNoUnits = "----";
        private string _sRoom4SP700COReadingPPM = "----";
        /// <summary>
        /// Room 4 CO display text with units, or "----".
        /// </summary>
        public string sRoom4SP700COReadingPPM
        {
            get
            {
                _sRoom4SP700COReadingPPM = sRoom4SP700COReadingPPMNoUnits;
                if (_sRoom4SP700COReadingPPM != "----")
                {
                    _sRoom4SP700COReadingPPM = _sRoom4SP700COReadingPPM + " PPM";
                }
                return _sRoom4SP700COReadingPPM;
            }
        }

        #endregion

        #endregion

        #region Creation

        /// <summary>
        /// Runs when the page is popped. For each helper in turn, it detaches the helper's own BLE
        /// subscriptions and then this view model's three handlers, so helper events no longer
        /// reach this instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            m_Room1SP1000BLE.UnsubscribeBLEEvents();
            m_Room1SP1000BLE.ConnectedAndReady -= OnRoom1SP1000ConnectedAndReadyBLEHelper;
            m_Room1SP1000BLE.ConnectionError -= OnRoom1SP1000ConnectionErrorBLEHelper;
            m_Room1SP1000BLE.ConnectionLost -= OnRoom1SP1000ConnectionLostBLEHelper;

            m_Room1SP700BLE.UnsubscribeBLEEvents();
            m_Room1SP700BLE.ConnectedAndReady -= OnRoom1SP700ConnectedAndReadyBLEHelper;
            m_Room1SP700BLE.ConnectionError -= OnRoom1SP700ConnectionErrorBLEHelper;
            m_Room1SP700BLE.ConnectionLost -= OnRoom1SP700ConnectionLostBLEHelper;

            m_Room2SP1000BLE.UnsubscribeBLEEvents();
            m_Room2SP1000BLE.ConnectedAndReady -= OnRoom2SP1000ConnectedAndReadyBLEHelper;
            m_Room2SP1000BLE.ConnectionError -= OnRoom2SP1000ConnectionErrorBLEHelper;
            m_Room2SP1000BLE.ConnectionLost -= OnRoom2SP1000ConnectionLostBLEHelper;

            m_Room2SP700BLE.UnsubscribeBLEEvents();
            m_Room2SP700BLE.ConnectedAndReady -= OnRoom2SP700ConnectedAndReadyBLEHelper;
            m_Room2SP700BLE.ConnectionError -= OnRoom2SP700ConnectionErrorBLEHelper;
            m_Room2SP700BLE.ConnectionLost -= OnRoom2SP700ConnectionLostBLEHelper;

            m_Room3SP1000BLE.UnsubscribeBLEEvents();
            m_Room3SP1000BLE.ConnectedAndReady -= OnRoom3SP1000ConnectedAndReadyBLEHelper;
            m_Room3SP1000BLE.ConnectionError -= OnRoom3SP1000ConnectionErrorBLEHelper;
            m_Room3SP1000BLE.ConnectionLost -= OnRoom3SP1000ConnectionLostBLEHelper;

            m_Room3SP700BLE.UnsubscribeBLEEvents();
            m_Room3SP700BLE.ConnectedAndReady -= OnRoom3SP700ConnectedAndReadyBLEHelper;
            m_Room3SP700BLE.ConnectionError -= OnRoom3SP700ConnectionErrorBLEHelper;
            m_Room3SP700BLE.ConnectionLost -= OnRoom3SP700ConnectionLostBLEHelper;

            m_Room4SP1000BLE.UnsubscribeBLEEvents();
            m_Room4SP1000BLE.ConnectedAndReady -= OnRoom4SP1000ConnectedAndReadyBLEHelper;
            m_Room4SP1000BLE.ConnectionError -= OnRoom4SP1000ConnectionErrorBLEHelper;
            m_Room4SP1000BLE.ConnectionLost -= OnRoom4SP1000ConnectionLostBLEHelper;

            m_Room4SP700BLE.UnsubscribeBLEEvents();
            m_Room4SP700BLE.ConnectedAndReady -= OnRoom4SP700ConnectedAndReadyBLEHelper;
            m_Room4SP700BLE.ConnectionError -= OnRoom4SP700ConnectionErrorBLEHelper;
            m_Room4SP700BLE.ConnectionLost -= OnRoom4SP700ConnectionLostBLEHelper;

            // Unregistering and then registering the type again drops the current instance from
            // the container. The next request for this view model then gets a newly built one.
            SimpleIoc.Default.Unregister<MultiRoomPageViewModel>();

            SimpleIoc.Default.Register<MultiRoomPageViewModel>();

            // Cleanup runs after the handlers are detached and the container is updated.
            Cleanup();

            // Disconnects every device the adapter reports as connected, not only the eight
            // helpers. OnPopAsync is void, so these calls are started without being awaited.
            foreach (var device in Adapter.ConnectedDevices)
            {
                Adapter.DisconnectDeviceAsync(device);
            }
        }

        /// <summary>
        /// The adapter from Plugin.BLE is passed to the base class. A null navigation service
        /// throws ArgumentNullException, while userDialogs is stored as given.
        /// </summary>
        public MultiRoomPageViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base(Plugin.BLE.CrossBluetoothLE.Current.Adapter)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;

            // Removing each handler before adding it leaves exactly one subscription of each
            // handler on each helper. The same pattern repeats for all three events on all eight
            // helpers.
            m_Room1SP1000BLE.ConnectedAndReady -= OnRoom1SP1000ConnectedAndReadyBLEHelper;
            m_Room1SP1000BLE.ConnectedAndReady += OnRoom1SP1000ConnectedAndReadyBLEHelper;

            m_Room1SP1000BLE.ConnectionError -= OnRoom1SP1000ConnectionErrorBLEHelper;
            m_Room1SP1000BLE.ConnectionError += OnRoom1SP1000ConnectionErrorBLEHelper;

            m_Room1SP1000BLE.ConnectionLost -= OnRoom1SP1000ConnectionLostBLEHelper;
            m_Room1SP1000BLE.ConnectionLost += OnRoom1SP1000ConnectionLostBLEHelper;

            m_Room1SP700BLE.ConnectedAndReady -= OnRoom1SP700ConnectedAndReadyBLEHelper;
            m_Room1SP700BLE.ConnectedAndReady += OnRoom1SP700ConnectedAndReadyBLEHelper;

            m_Room1SP700BLE.ConnectionError -= OnRoom1SP700ConnectionErrorBLEHelper;
            m_Room1SP700BLE.ConnectionError += OnRoom1SP700ConnectionErrorBLEHelper;

            m_Room1SP700BLE.ConnectionLost -= OnRoom1SP700ConnectionLostBLEHelper;
            m_Room1SP700BLE.ConnectionLost += OnRoom1SP700ConnectionLostBLEHelper;

            m_Room2SP1000BLE.ConnectedAndReady -= OnRoom2SP1000ConnectedAndReadyBLEHelper;
            m_Room2SP1000BLE.ConnectedAndReady += OnRoom2SP1000ConnectedAndReadyBLEHelper;

            m_Room2SP1000BLE.ConnectionError -= OnRoom2SP1000ConnectionErrorBLEHelper;
            m_Room2SP1000BLE.ConnectionError += OnRoom2SP1000ConnectionErrorBLEHelper;

            m_Room2SP1000BLE.ConnectionLost -= OnRoom2SP1000ConnectionLostBLEHelper;
            m_Room2SP1000BLE.ConnectionLost += OnRoom2SP1000ConnectionLostBLEHelper;

            m_Room2SP700BLE.ConnectedAndReady -= OnRoom2SP700ConnectedAndReadyBLEHelper;
            m_Room2SP700BLE.ConnectedAndReady += OnRoom2SP700ConnectedAndReadyBLEHelper;

            m_Room2SP700BLE.ConnectionError -= OnRoom2SP700ConnectionErrorBLEHelper;
            m_Room2SP700BLE.ConnectionError += OnRoom2SP700ConnectionErrorBLEHelper;

            m_Room2SP700BLE.ConnectionLost -= OnRoom2SP700ConnectionLostBLEHelper;
            m_Room2SP700BLE.ConnectionLost += OnRoom2SP700ConnectionLostBLEHelper;

            m_Room3SP1000BLE.ConnectedAndReady -= OnRoom3SP1000ConnectedAndReadyBLEHelper;
            m_Room3SP1000BLE.ConnectedAndReady += OnRoom3SP1000ConnectedAndReadyBLEHelper;

            m_Room3SP1000BLE.ConnectionError -= OnRoom3SP1000ConnectionErrorBLEHelper;
            m_Room3SP1000BLE.ConnectionError += OnRoom3SP1000ConnectionErrorBLEHelper;

            m_Room3SP1000BLE.ConnectionLost -= OnRoom3SP1000ConnectionLostBLEHelper;
            m_Room3SP1000BLE.ConnectionLost += OnRoom3SP1000ConnectionLostBLEHelper;

            m_Room3SP700BLE.ConnectedAndReady -= OnRoom3SP700ConnectedAndReadyBLEHelper;
            m_Room3SP700BLE.ConnectedAndReady += OnRoom3SP700ConnectedAndReadyBLEHelper;

            m_Room3SP700BLE.ConnectionError -= OnRoom3SP700ConnectionErrorBLEHelper;
            m_Room3SP700BLE.ConnectionError += OnRoom3SP700ConnectionErrorBLEHelper;

            m_Room3SP700BLE.ConnectionLost -= OnRoom3SP700ConnectionLostBLEHelper;
            m_Room3SP700BLE.ConnectionLost += OnRoom3SP700ConnectionLostBLEHelper;

            m_Room4SP1000BLE.ConnectedAndReady -= OnRoom4SP1000ConnectedAndReadyBLEHelper;
            m_Room4SP1000BLE.ConnectedAndReady += OnRoom4SP1000ConnectedAndReadyBLEHelper;

            m_Room4SP1000BLE.ConnectionError -= OnRoom4SP1000ConnectionErrorBLEHelper;
            m_Room4SP1000BLE.ConnectionError += OnRoom4SP1000ConnectionErrorBLEHelper;

            m_Room4SP1000BLE.ConnectionLost -= OnRoom4SP1000ConnectionLostBLEHelper;
            m_Room4SP1000BLE.ConnectionLost += OnRoom4SP1000ConnectionLostBLEHelper;

            m_Room4SP700BLE.ConnectedAndReady -= OnRoom4SP700ConnectedAndReadyBLEHelper;
            m_Room4SP700BLE.ConnectedAndReady += OnRoom4SP700ConnectedAndReadyBLEHelper;

            m_Room4SP700BLE.ConnectionError -= OnRoom4SP700ConnectionErrorBLEHelper;
            m_Room4SP700BLE.ConnectionError += OnRoom4SP700ConnectionErrorBLEHelper;

            m_Room4SP700BLE.ConnectionLost -= OnRoom4SP700ConnectionLostBLEHelper;
            m_Room4SP700BLE.ConnectionLost += OnRoom4SP700ConnectionLostBLEHelper;

            // The timer is created disarmed. Its callback does nothing until StartPageRefreshTimer
            // sets the running flag and a due time.
            pageRefreshTimer = new Timer(PageRefreshTimerCallback, null, Timeout.Infinite, Timeout.Infinite);

            // Routes a device picked on the scan page to the matching helper. Each notification
            // string equals the sCalledFromViewModel value set by a connect command, followed by
            // "-Connect". A string that matches none of the eight is ignored.
            Messenger.Default.Register<NotificationMessage<Models.DeviceListItemModel>>(this, message =>
            {
                if (message.Notification == "MultiRoomPageViewModel-m_Room1SP1000BLE-Connect")
                {
                    m_Room1SP1000BLE.ConnectToDevice(message.Content);
                }
                else if (message.Notification == "MultiRoomPageViewModel-m_Room1SP700BLE-Connect")
                {
                    m_Room1SP700BLE.ConnectToDevice(message.Content);
                }
                else if (message.Notification == "MultiRoomPageViewModel-m_Room2SP1000BLE-Connect")
                {
                    m_Room2SP1000BLE.ConnectToDevice(message.Content);
                }
                else if (message.Notification == "MultiRoomPageViewModel-m_Room2SP700BLE-Connect")
                {
                    m_Room2SP700BLE.ConnectToDevice(message.Content);
                }
                else if (message.Notification == "MultiRoomPageViewModel-m_Room3SP1000BLE-Connect")
                {
                    m_Room3SP1000BLE.ConnectToDevice(message.Content);
                }
                else if (message.Notification == "MultiRoomPageViewModel-m_Room3SP700BLE-Connect")
                {
                    m_Room3SP700BLE.ConnectToDevice(message.Content);
                }
                else if (message.Notification == "MultiRoomPageViewModel-m_Room4SP1000BLE-Connect")
                {
                    m_Room4SP1000BLE.ConnectToDevice(message.Content);
                }
                else if (message.Notification == "MultiRoomPageViewModel-m_Room4SP700BLE-Connect")
                {
                    m_Room4SP700BLE.ConnectToDevice(message.Content);
                }
            });

            // Handles plain string messages. "Initialise-MultiRoom" sets up the page. The clear
            // message only clears currentReading while a MULTIROOM report is selected, which is
            // the state ShowMultiRoomCreateReportScreen sets.
            Messenger.Default.Register<string>(this, message =>
            {
                // Multi Room initialise
                if (message == "Initialise-MultiRoom")
                {
                    sPageTitle = READINGTYPE.MULTIROOM.Description();
                    tabbedPages.Children.Add(MultiRoomContentPage);
                    // The order matters. ClearDataReadyForStart ends by stopping the timer, so
                    // StartPageRefreshTimer must come after it; the other way round, the refresh
                    // would stay stopped.
                    ClearDataReadyForStart();
                    StartPageRefreshTimer();
                }

                if (App.SelectedDeviceType == DEVICETYPE.REPORT && App.SelectedReadingType == READINGTYPE.MULTIROOM)
                {
                    if (message == "ClearCurrentReadingAndRestartUpdatesAndTimers")
                    {
                        currentReading.ClearDetails();
                    }
                }
            });
        }

        /// <summary>
        /// Resets the cached readings, purge flags, currentReading and all helpers. It then starts
        /// auto-connect for every slot that has a saved device and Bluetooth turned on. It ends
        /// with the timer stopped, and the Initialise handler restarts it.
        /// </summary>
        private void ClearDataReadyForStart()
        {
            currentReading.ClearDetails();
            _dRoom1SP1000CO2ReadingPPM = double.NegativeInfinity;
            _dRoom1SP700COReadingPPM = double.NegativeInfinity;
            _dRoom2SP1000CO2ReadingPPM = double.NegativeInfinity;
            _dRoom2SP700COReadingPPM = double.NegativeInfinity;
            _dRoom3SP1000CO2ReadingPPM = double.NegativeInfinity;
            _dRoom3SP700COReadingPPM = double.NegativeInfinity;
            _dRoom4SP1000CO2ReadingPPM = double.NegativeInfinity;
            _dRoom4SP700COReadingPPM = double.NegativeInfinity;

            bRoom1SP700COInitialisingPurge = false;
            bRoom2SP700COInitialisingPurge = false;
            bRoom3SP700COInitialisingPurge = false;
            bRoom4SP700COInitialisingPurge = false;

            // The helpers are cleared before any auto-connect starts, so each attempt begins from
            // an empty helper state.
            m_Room1SP1000BLE.Clear();
            m_Room1SP700BLE.Clear();
            m_Room2SP1000BLE.Clear();
            m_Room2SP700BLE.Clear();
            m_Room3SP1000BLE.Clear();
            m_Room3SP700BLE.Clear();
            m_Room4SP1000BLE.Clear();
            m_Room4SP700BLE.Clear();

            // Auto-connect for room 1 SP1000 needs Bluetooth on and a saved ID other than
            // Guid.Empty. bAutoReconnectEnabled is set before the notifications, so
            // bRoom1SP1000ShowAutoConnecting reads true when they are raised.
            if (m_Room1SP1000BLE.bIsBTTurnedOn == true)
            {
                if (App.SettingsData.guidLastUsedRoom1SP1000ID != Guid.Empty)
                {
                    if (App.SettingsData.guidLastUsedRoom1SP1000ID != Guid.Empty)
                    {
                        m_Room1SP1000BLE.bAutoReconnectEnabled = true;

                        bRoom1SP1000InitialAutoConnect = true;
                        RaisePropertyChanged("sRoom1SP1000ConnectionLostAutoReconnectingTitle");
                        RaisePropertyChanged("bRoom1SP1000ShowAutoConnecting");
                        RaisePropertyChanged("bRoom1SP1000ShowManualConnect");
                        bRoom1SP1000InitialAutoConnect = false;

                        // Connects using the saved ID and serial. This method does not await the
                        // call, so the remaining slots are processed straight away.
                        m_Room1SP1000BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedRoom1SP1000ID, App.SettingsData.sLastUsedRoom1SP1000SN);
                    }
                }
            }

            // Room 1 SP700 auto-connect, with the same Bluetooth and saved-ID conditions and the
            // same flag-raise-reset sequence.
            if (m_Room1SP700BLE.bIsBTTurnedOn == true)
            {
                if (App.SettingsData.guidLastUsedRoom1SP700ID != Guid.Empty)
                {
                    if (App.SettingsData.guidLastUsedRoom1SP700ID != Guid.Empty)
                    {
                        m_Room1SP700BLE.bAutoReconnectEnabled = true;

                        bRoom1SP700InitialAutoConnect = true;
                        RaisePropertyChanged("sRoom1SP700ConnectionLostAutoReconnectingTitle");
                        RaisePropertyChanged("bRoom1SP700ShowAutoConnecting");
                        RaisePropertyChanged("bRoom1SP700ShowManualConnect");
                        bRoom1SP700InitialAutoConnect = false;

                        m_Room1SP700BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedRoom1SP700ID, App.SettingsData.sLastUsedRoom1SP700SN);
                    }
                }
            }

            // Room 2 SP1000 auto-connect from its saved ID and serial.
            if (m_Room2SP1000BLE.bIsBTTurnedOn == true)
            {
                if (App.SettingsData.guidLastUsedRoom2SP1000ID != Guid.Empty)
                {
                    if (App.SettingsData.guidLastUsedRoom2SP1000ID != Guid.Empty)
                    {
                        m_Room2SP1000BLE.bAutoReconnectEnabled = true;

                        bRoom2SP1000InitialAutoConnect = true;
                        RaisePropertyChanged("sRoom2SP1000ConnectionLostAutoReconnectingTitle");
                        RaisePropertyChanged("bRoom2SP1000ShowAutoConnecting");
                        RaisePropertyChanged("bRoom2SP1000ShowManualConnect");
                        bRoom2SP1000InitialAutoConnect = false;

                        m_Room2SP1000BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedRoom2SP1000ID, App.SettingsData.sLastUsedRoom2SP1000SN);
                    }
                }
            }

            // Room 2 SP700 auto-connect. If the cancel command has emptied the saved ID, this slot
            // is skipped and shows the manual prompt.
            if (m_Room2SP700BLE.bIsBTTurnedOn == true)
            {
                if (App.SettingsData.guidLastUsedRoom2SP700ID != Guid.Empty)
                {
                    if (App.SettingsData.guidLastUsedRoom2SP700ID != Guid.Empty)
                    {
                        m_Room2SP700BLE.bAutoReconnectEnabled = true;

                        bRoom2SP700InitialAutoConnect = true;
                        RaisePropertyChanged("sRoom2SP700ConnectionLostAutoReconnectingTitle");
                        RaisePropertyChanged("bRoom2SP700ShowAutoConnecting");
                        RaisePropertyChanged("bRoom2SP700ShowManualConnect");
                        bRoom2SP700InitialAutoConnect = false;

                        m_Room2SP700BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedRoom2SP700ID, App.SettingsData.sLastUsedRoom2SP700SN);
                    }
                }
            }

            // Room 3 SP1000 auto-connect from saved settings.
            if (m_Room3SP1000BLE.bIsBTTurnedOn == true)
            {
                if (App.SettingsData.guidLastUsedRoom3SP1000ID != Guid.Empty)
                {
                    if (App.SettingsData.guidLastUsedRoom3SP1000ID != Guid.Empty)
                    {
                        m_Room3SP1000BLE.bAutoReconnectEnabled = true;

                        bRoom3SP1000InitialAutoConnect = true;
                        RaisePropertyChanged("sRoom3SP1000ConnectionLostAutoReconnectingTitle");
                        RaisePropertyChanged("bRoom3SP1000ShowAutoConnecting");
                        RaisePropertyChanged("bRoom3SP1000ShowManualConnect");
                        bRoom3SP1000InitialAutoConnect = false;

                        m_Room3SP1000BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedRoom3SP1000ID, App.SettingsData.sLastUsedRoom3SP1000SN);
                    }
                }
            }

            // Room 3 SP700 auto-connect from saved settings.
            if (m_Room3SP700BLE.bIsBTTurnedOn == true)
            {
                if (App.SettingsData.guidLastUsedRoom3SP700ID != Guid.Empty)
                {
                    if (App.SettingsData.guidLastUsedRoom3SP700ID != Guid.Empty)
                    {
                        m_Room3SP700BLE.bAutoReconnectEnabled = true;

                        bRoom3SP700InitialAutoConnect = true;
                        RaisePropertyChanged("sRoom3SP700ConnectionLostAutoReconnectingTitle");
                        RaisePropertyChanged("bRoom3SP700ShowAutoConnecting");
                        RaisePropertyChanged("bRoom3SP700ShowManualConnect");
                        bRoom3SP700InitialAutoConnect = false;

                        m_Room3SP700BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedRoom3SP700ID, App.SettingsData.sLastUsedRoom3SP700SN);
                    }
                }
            }

            // Room 4 SP1000 auto-connect from saved settings.
            if (m_Room4SP1000BLE.bIsBTTurnedOn == true)
            {
                if (App.SettingsData.guidLastUsedRoom4SP1000ID != Guid.Empty)
                {
                    if (App.SettingsData.guidLastUsedRoom4SP1000ID != Guid.Empty)
                    {
                        m_Room4SP1000BLE.bAutoReconnectEnabled = true;

                        bRoom4SP1000InitialAutoConnect = true;
                        RaisePropertyChanged("sRoom4SP1000ConnectionLostAutoReconnectingTitle");
                        RaisePropertyChanged("bRoom4SP1000ShowAutoConnecting");
                        RaisePropertyChanged("bRoom4SP1000ShowManualConnect");
                        bRoom4SP1000InitialAutoConnect = false;

                        m_Room4SP1000BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedRoom4SP1000ID, App.SettingsData.sLastUsedRoom4SP1000SN);
                    }
                }
            }

            // Room 4 SP700 auto-connect from saved settings.
            if (m_Room4SP700BLE.bIsBTTurnedOn == true)
            {
                if (App.SettingsData.guidLastUsedRoom4SP700ID != Guid.Empty)
                {
                    if (App.SettingsData.guidLastUsedRoom4SP700ID != Guid.Empty)
                    {
                        m_Room4SP700BLE.bAutoReconnectEnabled = true;

                        bRoom4SP700InitialAutoConnect = true;
                        RaisePropertyChanged("sRoom4SP700ConnectionLostAutoReconnectingTitle");
                        RaisePropertyChanged("bRoom4SP700ShowAutoConnecting");
                        RaisePropertyChanged("bRoom4SP700ShowManualConnect");
                        bRoom4SP700InitialAutoConnect = false;

                        m_Room4SP700BLE.ConnectToKnownDeviceAsync(App.SettingsData.guidLastUsedRoom4SP700ID, App.SettingsData.sLastUsedRoom4SP700SN);
                    }
                }
            }

            // Leaves the timer stopped. Callers that want live updates must call
            // StartPageRefreshTimer afterwards, as the Initialise handler does.
            StopPageRefreshTimer();
        }

        /// <summary>
        /// Must run before the "Initialise-MultiRoom" message, because that handler adds this page
        /// to tabbedPages.
        /// </summary>
        public void InitialiseTabbedPages()
        {
            MultiRoomContentPage = new MultiRoomContentPage();
        }

        #endregion

        #region Actions

        /// <summary>
        /// Switching to the multi-room tab sets the global reading type that bReportButtonEnabled
        /// checks. The page is refreshed for any tab change.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            // Handle Top most Page changes
            if (currentPage is MultiRoomContentPage)
            {
                App.SelectedReadingType = READINGTYPE.MULTIROOM;
            }

            RefreshPage();
        }

        /// <summary>
        /// A due time of 0 with an infinite period fires the callback once, immediately. The
        /// callback then re-arms itself each time.
        /// </summary>
        private void StartPageRefreshTimer()
        {
            _pageRefreshTimerRunning = true;
            pageRefreshTimer.Change(0, Timeout.Infinite);
        }

        /// <summary>
        /// Clearing the flag first means a callback already queued on the main thread neither
        /// refreshes nor re-arms. Changing the timer to Infinite cancels any pending tick.
        /// </summary>
        private void StopPageRefreshTimer()
        {
            _pageRefreshTimerRunning = false;
            pageRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a timer thread and moves the work to the main thread, where the bound getters
        /// and the popup code run. Re-arming only after RefreshPage returns keeps one tick pending
        /// at a time, about 1000 ms after the previous refresh.
        /// </summary>
        public void PageRefreshTimerCallback(object info)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_pageRefreshTimerRunning)
                {
                    RefreshPage();
                    pageRefreshTimer.Change(_pageRefreshmS, Timeout.Infinite);
                }
            });
        }

        /// <summary>
        /// Raises every reading-related property so bindings read them again. The reading getters
        /// parse, cache and colour as they are read. For each slot, serial, battery, reading with
        /// units, reading without units and then colour are raised in that order.
        /// </summary>
        public void RefreshPage()
        {
            RaisePropertyChanged("sPageTitle");

            RaisePropertyChanged("sRoom1SP1000BLESerialNumberValue");
            RaisePropertyChanged("sRoom1SP1000BLEBatteryValue");
            RaisePropertyChanged("sRoom1SP1000CO2ReadingPPM");
            RaisePropertyChanged("sRoom1SP1000CO2ReadingPPMNoUnits");
            RaisePropertyChanged("LiveRoom1SP1000CO2BackgroundColor");

            RaisePropertyChanged("sRoom1SP700BLESerialNumberValue");
            RaisePropertyChanged("sRoom1SP700BLEBatteryValue");
            RaisePropertyChanged("sRoom1SP700COReadingPPM");
            RaisePropertyChanged("sRoom1SP700COReadingPPMNoUnits");
            RaisePropertyChanged("LiveRoom1SP700COBackgroundColor");

            RaisePropertyChanged("sRoom2SP1000BLESerialNumberValue");
            RaisePropertyChanged("sRoom2SP1000BLEBatteryValue");
            RaisePropertyChanged("sRoom2SP1000CO2ReadingPPM");
            RaisePropertyChanged("sRoom2SP1000CO2ReadingPPMNoUnits");
            RaisePropertyChanged("LiveRoom2SP1000CO2BackgroundColor");

            RaisePropertyChanged("sRoom2SP700BLESerialNumberValue");
            RaisePropertyChanged("sRoom2SP700BLEBatteryValue");
            RaisePropertyChanged("sRoom2SP700COReadingPPM");
            RaisePropertyChanged("sRoom2SP700COReadingPPMNoUnits");
            RaisePropertyChanged("LiveRoom2SP700COBackgroundColor");

            RaisePropertyChanged("sRoom3SP1000BLESerialNumberValue");
            RaisePropertyChanged("sRoom3SP1000BLEBatteryValue");
            RaisePropertyChanged("sRoom3SP1000CO2ReadingPPM");
            RaisePropertyChanged("sRoom3SP1000CO2ReadingPPMNoUnits");
            RaisePropertyChanged("LiveRoom3SP1000CO2BackgroundColor");

            RaisePropertyChanged("sRoom3SP700BLESerialNumberValue");
            RaisePropertyChanged("sRoom3SP700BLEBatteryValue");
            RaisePropertyChanged("sRoom3SP700COReadingPPM");
            RaisePropertyChanged("sRoom3SP700COReadingPPMNoUnits");
            RaisePropertyChanged("LiveRoom3SP700COBackgroundColor");

            RaisePropertyChanged("sRoom4SP1000BLESerialNumberValue");
            RaisePropertyChanged("sRoom4SP1000BLEBatteryValue");
            RaisePropertyChanged("sRoom4SP1000CO2ReadingPPM");
            RaisePropertyChanged("sRoom4SP1000CO2ReadingPPMNoUnits");
            RaisePropertyChanged("LiveRoom4SP1000CO2BackgroundColor");

            RaisePropertyChanged("sRoom4SP700BLESerialNumberValue");
            RaisePropertyChanged("sRoom4SP700BLEBatteryValue");
            RaisePropertyChanged("sRoom4SP700COReadingPPM");
            RaisePropertyChanged("sRoom4SP700COReadingPPMNoUnits");
            RaisePropertyChanged("LiveRoom4SP700COBackgroundColor");

            RaisePropertyChanged("bReportButtonEnabled");

            // Runs last because the purge flags it reads are only updated when the CO getters run
            // in response to the notifications above.
            CheckForInitialisingPurge();
        }

        /// <summary>
        /// Opens a green INITPURGE alert while any SP700 reports initialising, and closes it when
        /// none does. The bVisible check stops a new popup being pushed on every one-second
        /// refresh. bVisible is set before the push, so the next tick sees the alert as already
        /// shown.
        /// </summary>
        public void CheckForInitialisingPurge()
        {
            if (bRoom1SP700COInitialisingPurge || bRoom2SP700COInitialisingPurge || bRoom3SP700COInitialisingPurge || bRoom4SP700COInitialisingPurge)
            {
                if (App.VMLocator.AlertPageVM.bVisible == false)
                {
                    App.VMLocator.AlertPageVM.bVisible = true;
                    AlertPage alertPage = new AlertPage();

                    App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.INITPURGE;
                    App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sInitialisingPleaseWait);
                    App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sJustDoingSomeBasicChecks);
                    App.VMLocator.AlertPageVM.SetDuration(0);
                    App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Green);
                    App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPage);
                    });
                }
            }
            else if (App.VMLocator.AlertPageVM.bVisible && App.VMLocator.AlertPageVM.enumAlertType == ALERTPAGETYPE.INITPURGE)
            {
                Messenger.Default.Send("CloseAlertPage");
            }
        }

        /// <summary>
        /// Does nothing if room 1 SP1000 is already ready. On Android, it stops unless Bluetooth
        /// permission is granted. Otherwise it sets up the scan page for SP1000 devices and tags
        /// the request so the messenger handler sends the chosen device to m_Room1SP1000BLE.
        /// </summary>
        public RelayCommand OnConnectRoom1SP1000ButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (!m_Room1SP1000BLE.bConnectedAndReady)
                    {
                        // Apply Location Permission for Android Only
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            PermissionStatus enumPermissionStatus = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                            if (enumPermissionStatus != PermissionStatus.Granted)
                            {
                                return;
                            }
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "MultiRoomPageViewModel-m_Room1SP1000BLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP1000 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        /// <summary>
        /// Stops the room 1 SP1000 reconnect attempt if its token exists. It then forgets the saved
        /// device and turns auto reconnect off, so the slot shows the manual prompt and the next
        /// start skips auto-connect for it.
        /// </summary>
        public RelayCommand OnRoom1SP1000CancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_Room1SP1000BLE.cancellationTokenAttemptReconnect != null)
                    {
                        m_Room1SP1000BLE.cancellationTokenAttemptReconnect.Cancel();
                    }

                    App.SettingsData.guidLastUsedRoom1SP1000ID = Guid.Empty;
                    App.SettingsData.sLastUsedRoom1SP1000SN = "";
                    m_Room1SP1000BLE.bAutoReconnectEnabled = false;

                    RaisePropertyChanged("bRoom1SP1000ShowAutoConnecting");
                    RaisePropertyChanged("bRoom1SP1000ShowManualConnect");
                });
            }
        }

        /// <summary>
        /// Saves the connected device's ID and serial. The next ClearDataReadyForStart reconnects
        /// to this device, and the status title shows this serial.
        /// </summary>
        private void OnRoom1SP1000ConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            App.SettingsData.guidLastUsedRoom1SP1000ID = m_Room1SP1000BLE._selectedDevice.Id;
            App.SettingsData.sLastUsedRoom1SP1000SN = m_Room1SP1000BLE._selectedDevice.sSN;

            RaisePropertyChanged("bRoom1SP1000Connected");
            RaisePropertyChanged("bRoom1SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom1SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Connection errors and losses only refresh the room 1 SP1000 status texts and flags. Any
        /// reconnecting is left to the helper, and the title shows the reconnecting wording because
        /// the initial flag is false by now.
        /// </summary>
        private void OnRoom1SP1000ConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom1SP1000ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom1SP1000Connected");
            RaisePropertyChanged("bRoom1SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom1SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Same notifications as the error handler. bReportButtonEnabled is included because losing
        /// the last connected sensor disables the report.
        /// </summary>
        private void OnRoom1SP1000ConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom1SP1000ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom1SP1000Connected");
            RaisePropertyChanged("bRoom1SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom1SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Room 1 SP700 connect. It has the same permission gate as the SP1000, but the scan page
        /// is set to show SP700 devices and is tagged for m_Room1SP700BLE.
        /// </summary>
        public RelayCommand OnConnectRoom1SP700ButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (!m_Room1SP700BLE.bConnectedAndReady)
                    {
                        // Apply Location Permission for Android Only
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            PermissionStatus enumPermissionStatus = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                            if (enumPermissionStatus != PermissionStatus.Granted)
                            {
                                return;
                            }
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "MultiRoomPageViewModel-m_Room1SP700BLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP700 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        /// <summary>
        /// Room 1 SP700 cancel. It clears the saved ID and serial and disables auto reconnect for
        /// this slot only.
        /// </summary>
        public RelayCommand OnRoom1SP700CancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_Room1SP700BLE.cancellationTokenAttemptReconnect != null)
                    {
                        m_Room1SP700BLE.cancellationTokenAttemptReconnect.Cancel();
                    }

                    App.SettingsData.guidLastUsedRoom1SP700ID = Guid.Empty;
                    App.SettingsData.sLastUsedRoom1SP700SN = "";
                    m_Room1SP700BLE.bAutoReconnectEnabled = false;

                    RaisePropertyChanged("bRoom1SP700ShowAutoConnecting");
                    RaisePropertyChanged("bRoom1SP700ShowManualConnect");
                });
            }
        }

        /// <summary>
        /// Saves the room 1 SP700 device so that it auto-connects on the next start.
        /// </summary>
        private void OnRoom1SP700ConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            App.SettingsData.guidLastUsedRoom1SP700ID = m_Room1SP700BLE._selectedDevice.Id;
            App.SettingsData.sLastUsedRoom1SP700SN = m_Room1SP700BLE._selectedDevice.sSN;

            RaisePropertyChanged("bRoom1SP700Connected");
            RaisePropertyChanged("bRoom1SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom1SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Refreshes the room 1 SP700 status texts and the report button after an error.
        /// </summary>
        private void OnRoom1SP700ConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom1SP700ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom1SP700Connected");
            RaisePropertyChanged("bRoom1SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom1SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Refreshes the room 1 SP700 status texts and the report button after a lost link.
        /// </summary>
        private void OnRoom1SP700ConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom1SP700ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom1SP700Connected");
            RaisePropertyChanged("bRoom1SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom1SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Room 2 SP1000 connect. The tag "MultiRoomPageViewModel-m_Room2SP1000BLE" must match the
        /// messenger branch in the constructor.
        /// </summary>
        public RelayCommand OnConnectRoom2SP1000ButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (!m_Room2SP1000BLE.bConnectedAndReady)
                    {
                        // Apply Location Permission for Android Only
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            PermissionStatus enumPermissionStatus = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                            if (enumPermissionStatus != PermissionStatus.Granted)
                            {
                                return;
                            }
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "MultiRoomPageViewModel-m_Room2SP1000BLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP1000 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        /// <summary>
        /// Room 2 SP1000 cancel. The token is checked for null first, because no reconnect may be
        /// running.
        /// </summary>
        public RelayCommand OnRoom2SP1000CancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_Room2SP1000BLE.cancellationTokenAttemptReconnect != null)
                    {
                        m_Room2SP1000BLE.cancellationTokenAttemptReconnect.Cancel();
                    }

                    App.SettingsData.guidLastUsedRoom2SP1000ID = Guid.Empty;
                    App.SettingsData.sLastUsedRoom2SP1000SN = "";
                    m_Room2SP1000BLE.bAutoReconnectEnabled = false;

                    RaisePropertyChanged("bRoom2SP1000ShowAutoConnecting");
                    RaisePropertyChanged("bRoom2SP1000ShowManualConnect");
                });
            }
        }

        /// <summary>
        /// Saves the room 2 SP1000 device ID and serial when it becomes ready.
        /// </summary>
        private void OnRoom2SP1000ConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            App.SettingsData.guidLastUsedRoom2SP1000ID = m_Room2SP1000BLE._selectedDevice.Id;
            App.SettingsData.sLastUsedRoom2SP1000SN = m_Room2SP1000BLE._selectedDevice.sSN;

            RaisePropertyChanged("bRoom2SP1000Connected");
            RaisePropertyChanged("bRoom2SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom2SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 2 SP1000 status after an error.
        /// </summary>
        private void OnRoom2SP1000ConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom2SP1000ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom2SP1000Connected");
            RaisePropertyChanged("bRoom2SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom2SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 2 SP1000 status after a lost link.
        /// </summary>
        private void OnRoom2SP1000ConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom2SP1000ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom2SP1000Connected");
            RaisePropertyChanged("bRoom2SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom2SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Room 2 SP700 connect. It is skipped when the sensor is already ready or the Android
        /// permission is refused.
        /// </summary>
        public RelayCommand OnConnectRoom2SP700ButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (!m_Room2SP700BLE.bConnectedAndReady)
                    {
                        // Apply Location Permission for Android Only
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            PermissionStatus enumPermissionStatus = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                            if (enumPermissionStatus != PermissionStatus.Granted)
                            {
                                return;
                            }
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "MultiRoomPageViewModel-m_Room2SP700BLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP700 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        /// <summary>
        /// Room 2 SP700 cancel. It forgets the saved device and disables auto reconnect.
        /// </summary>
        public RelayCommand OnRoom2SP700CancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_Room2SP700BLE.cancellationTokenAttemptReconnect != null)
                    {
                        m_Room2SP700BLE.cancellationTokenAttemptReconnect.Cancel();
                    }

                    App.SettingsData.guidLastUsedRoom2SP700ID = Guid.Empty;
                    App.SettingsData.sLastUsedRoom2SP700SN = "";
                    m_Room2SP700BLE.bAutoReconnectEnabled = false;

                    RaisePropertyChanged("bRoom2SP700ShowAutoConnecting");
                    RaisePropertyChanged("bRoom2SP700ShowManualConnect");
                });
            }
        }

        /// <summary>
        /// Saves the room 2 SP700 device when it becomes ready.
        /// </summary>
        private void OnRoom2SP700ConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            App.SettingsData.guidLastUsedRoom2SP700ID = m_Room2SP700BLE._selectedDevice.Id;
            App.SettingsData.sLastUsedRoom2SP700SN = m_Room2SP700BLE._selectedDevice.sSN;

            RaisePropertyChanged("bRoom2SP700Connected");
            RaisePropertyChanged("bRoom2SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom2SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 2 SP700 status after an error.
        /// </summary>
        private void OnRoom2SP700ConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom2SP700ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom2SP700Connected");
            RaisePropertyChanged("bRoom2SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom2SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 2 SP700 status after a lost link.
        /// </summary>
        private void OnRoom2SP700ConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom2SP700ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom2SP700Connected");
            RaisePropertyChanged("bRoom2SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom2SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Room 3 SP1000 connect through the scan page.
        /// </summary>
        public RelayCommand OnConnectRoom3SP1000ButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (!m_Room3SP1000BLE.bConnectedAndReady)
                    {
                        // Apply Location Permission for Android Only
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            PermissionStatus enumPermissionStatus = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                            if (enumPermissionStatus != PermissionStatus.Granted)
                            {
                                return;
                            }
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "MultiRoomPageViewModel-m_Room3SP1000BLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP1000 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        /// <summary>
        /// Room 3 SP1000 cancel.
        /// </summary>
        public RelayCommand OnRoom3SP1000CancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_Room3SP1000BLE.cancellationTokenAttemptReconnect != null)
                    {
                        m_Room3SP1000BLE.cancellationTokenAttemptReconnect.Cancel();
                    }

                    App.SettingsData.guidLastUsedRoom3SP1000ID = Guid.Empty;
                    App.SettingsData.sLastUsedRoom3SP1000SN = "";
                    m_Room3SP1000BLE.bAutoReconnectEnabled = false;

                    RaisePropertyChanged("bRoom3SP1000ShowAutoConnecting");
                    RaisePropertyChanged("bRoom3SP1000ShowManualConnect");
                });
            }
        }

        /// <summary>
        /// Saves the room 3 SP1000 device when it becomes ready.
        /// </summary>
        private void OnRoom3SP1000ConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            App.SettingsData.guidLastUsedRoom3SP1000ID = m_Room3SP1000BLE._selectedDevice.Id;
            App.SettingsData.sLastUsedRoom3SP1000SN = m_Room3SP1000BLE._selectedDevice.sSN;

            RaisePropertyChanged("bRoom3SP1000Connected");
            RaisePropertyChanged("bRoom3SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom3SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 3 SP1000 status after an error.
        /// </summary>
        private void OnRoom3SP1000ConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom3SP1000ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom3SP1000Connected");
            RaisePropertyChanged("bRoom3SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom3SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 3 SP1000 status after a lost link.
        /// </summary>
        private void OnRoom3SP1000ConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom3SP1000ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom3SP1000Connected");
            RaisePropertyChanged("bRoom3SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom3SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Room 3 SP700 connect through the scan page.
        /// </summary>
        public RelayCommand OnConnectRoom3SP700ButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (!m_Room3SP700BLE.bConnectedAndReady)
                    {
                        // Apply Location Permission for Android Only
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            PermissionStatus enumPermissionStatus = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                            if (enumPermissionStatus != PermissionStatus.Granted)
                            {
                                return;
                            }
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "MultiRoomPageViewModel-m_Room3SP700BLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP700 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        /// <summary>
        /// Room 3 SP700 cancel.
        /// </summary>
        public RelayCommand OnRoom3SP700CancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_Room3SP700BLE.cancellationTokenAttemptReconnect != null)
                    {
                        m_Room3SP700BLE.cancellationTokenAttemptReconnect.Cancel();
                    }

                    App.SettingsData.guidLastUsedRoom3SP700ID = Guid.Empty;
                    App.SettingsData.sLastUsedRoom3SP700SN = "";
                    m_Room3SP700BLE.bAutoReconnectEnabled = false;

                    RaisePropertyChanged("bRoom3SP700ShowAutoConnecting");
                    RaisePropertyChanged("bRoom3SP700ShowManualConnect");
                });
            }
        }

        /// <summary>
        /// Saves the room 3 SP700 device when it becomes ready.
        /// </summary>
        private void OnRoom3SP700ConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            App.SettingsData.guidLastUsedRoom3SP700ID = m_Room3SP700BLE._selectedDevice.Id;
            App.SettingsData.sLastUsedRoom3SP700SN = m_Room3SP700BLE._selectedDevice.sSN;

            RaisePropertyChanged("bRoom3SP700Connected");
            RaisePropertyChanged("bRoom3SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom3SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 3 SP700 status after an error.
        /// </summary>
        private void OnRoom3SP700ConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom3SP700ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom3SP700Connected");
            RaisePropertyChanged("bRoom3SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom3SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 3 SP700 status after a lost link.
        /// </summary>
        private void OnRoom3SP700ConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom3SP700ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom3SP700Connected");
            RaisePropertyChanged("bRoom3SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom3SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Room 4 SP1000 connect through the scan page.
        /// </summary>
        public RelayCommand OnConnectRoom4SP1000ButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (!m_Room4SP1000BLE.bConnectedAndReady)
                    {
                        // Apply Location Permission for Android Only
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            PermissionStatus enumPermissionStatus = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                            if (enumPermissionStatus != PermissionStatus.Granted)
                            {
                                return;
                            }
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "MultiRoomPageViewModel-m_Room4SP1000BLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP1000 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        /// <summary>
        /// Room 4 SP1000 cancel.
        /// </summary>
        public RelayCommand OnRoom4SP1000CancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_Room4SP1000BLE.cancellationTokenAttemptReconnect != null)
                    {
                        m_Room4SP1000BLE.cancellationTokenAttemptReconnect.Cancel();
                    }

                    App.SettingsData.guidLastUsedRoom4SP1000ID = Guid.Empty;
                    App.SettingsData.sLastUsedRoom4SP1000SN = "";
                    m_Room4SP1000BLE.bAutoReconnectEnabled = false;

                    RaisePropertyChanged("bRoom4SP1000ShowAutoConnecting");
                    RaisePropertyChanged("bRoom4SP1000ShowManualConnect");
                });
            }
        }

        /// <summary>
        /// Saves the room 4 SP1000 device when it becomes ready.
        /// </summary>
        private void OnRoom4SP1000ConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            App.SettingsData.guidLastUsedRoom4SP1000ID = m_Room4SP1000BLE._selectedDevice.Id;
            App.SettingsData.sLastUsedRoom4SP1000SN = m_Room4SP1000BLE._selectedDevice.sSN;

            RaisePropertyChanged("bRoom4SP1000Connected");
            RaisePropertyChanged("bRoom4SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom4SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 4 SP1000 status after an error.
        /// </summary>
        private void OnRoom4SP1000ConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom4SP1000ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom4SP1000Connected");
            RaisePropertyChanged("bRoom4SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom4SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 4 SP1000 status after a lost link.
        /// </summary>
        private void OnRoom4SP1000ConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom4SP1000ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom4SP1000Connected");
            RaisePropertyChanged("bRoom4SP1000ShowAutoConnecting");
            RaisePropertyChanged("bRoom4SP1000ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Room 4 SP700 connect through the scan page.
        /// </summary>
        public RelayCommand OnConnectRoom4SP700ButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    if (!m_Room4SP700BLE.bConnectedAndReady)
                    {
                        // Apply Location Permission for Android Only
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            PermissionStatus enumPermissionStatus = await PermissionsHelper.CheckAndRequestBluetoothPermissions();
                            if (enumPermissionStatus != PermissionStatus.Granted)
                            {
                                return;
                            }
                        }

                        App.VMLocator.SelectableScanPageVM.Clear();
                        App.VMLocator.SelectableScanPageVM.sCalledFromViewModel = "MultiRoomPageViewModel-m_Room4SP700BLE";
                        App.VMLocator.SelectableScanPageVM.bShowSP700 = true;
                        await _navigationService.NavigateToAsync("SelectableScanPage", true);
                    }
                });
            }
        }

        /// <summary>
        /// Room 4 SP700 cancel.
        /// </summary>
        public RelayCommand OnRoom4SP700CancelAutoReconnectButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (m_Room4SP700BLE.cancellationTokenAttemptReconnect != null)
                    {
                        m_Room4SP700BLE.cancellationTokenAttemptReconnect.Cancel();
                    }

                    App.SettingsData.guidLastUsedRoom4SP700ID = Guid.Empty;
                    App.SettingsData.sLastUsedRoom4SP700SN = "";
                    m_Room4SP700BLE.bAutoReconnectEnabled = false;

                    RaisePropertyChanged("bRoom4SP700ShowAutoConnecting");
                    RaisePropertyChanged("bRoom4SP700ShowManualConnect");
                });
            }
        }

        /// <summary>
        /// Saves the room 4 SP700 device when it becomes ready.
        /// </summary>
        private void OnRoom4SP700ConnectedAndReadyBLEHelper(object sender, EventArgs e)
        {
            App.SettingsData.guidLastUsedRoom4SP700ID = m_Room4SP700BLE._selectedDevice.Id;
            App.SettingsData.sLastUsedRoom4SP700SN = m_Room4SP700BLE._selectedDevice.sSN;

            RaisePropertyChanged("bRoom4SP700Connected");
            RaisePropertyChanged("bRoom4SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom4SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 4 SP700 status after an error.
        /// </summary>
        private void OnRoom4SP700ConnectionErrorBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom4SP700ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom4SP700Connected");
            RaisePropertyChanged("bRoom4SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom4SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Updates the room 4 SP700 status after a lost link.
        /// </summary>
        private void OnRoom4SP700ConnectionLostBLEHelper(object sender, EventArgs e)
        {
            RaisePropertyChanged("sRoom4SP700ConnectionLostAutoReconnectingTitle");
            RaisePropertyChanged("bRoom4SP700Connected");
            RaisePropertyChanged("bRoom4SP700ShowAutoConnecting");
            RaisePropertyChanged("bRoom4SP700ShowManualConnect");
            RaisePropertyChanged("bReportButtonEnabled");
        }

        /// <summary>
        /// Each get returns a new command that awaits the report screen setup.
        /// </summary>
        public RelayCommand OnMultiRoomReportButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowMultiRoomCreateReportScreen();
                });
            }
        }

        /// <summary>
        /// Fills currentReading from the current state and opens the report page. Setting the
        /// device type to REPORT is also what enables the clear-reading branch of the string
        /// message handler.
        /// </summary>
        private async Task ShowMultiRoomCreateReportScreen()
        {
            _userDialogs.ShowLoading("Getting GPS Location");

            App.SelectedDeviceType = DEVICETYPE.REPORT;
            App.SelectedReadingType = READINGTYPE.MULTIROOM;

            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;

            currentReading.dtDateTimeReadingTaken = DateTime.Now;

            currentReading.bDemoModeEnabled = App.SettingsData.bDemoModeEnabled;

            currentReading.sRoom1Name = App.SettingsData.sRoom1Name;

            // A sensor's fields are copied only while it is connected. A sensor that is not
            // connected keeps whatever currentReading already held, which is the cleared state
            // after an Initialise or a clear message. The cached double is the value from the last
            // getter run, so it can be up to one refresh old.
            if (bRoom1SP1000Connected)
            { 
                currentReading.bRoom1SP1000Connected = bRoom1SP1000Connected;
                currentReading.sRoom1SP1000SerialNumber = m_Room1SP1000BLE.sSerialNumber;
                currentReading.sRoom1SP1000HardwareVersion = m_Room1SP1000BLE.sHardwareVersion;
                currentReading.sRoom1SP1000FirmwareVersion = m_Room1SP1000BLE.sFirmwareVersion;
                currentReading.dRoom1SP1000CO2ReadingPPM = _dRoom1SP1000CO2ReadingPPM;
            }
            if (bRoom1SP700Connected)
            {
                currentReading.bRoom1SP700Connected = bRoom1SP700Connected;
                currentReading.sRoom1SP700SerialNumber = m_Room1SP700BLE.sSerialNumber;
                currentReading.sRoom1SP700HardwareVersion = m_Room1SP700BLE.sHardwareVersion;
                currentReading.sRoom1SP700FirmwareVersion = m_Room1SP700BLE.sFirmwareVersion;
                currentReading.dRoom1SP700COReadingPPM = _dRoom1SP700COReadingPPM;
            }

            currentReading.sRoom2Name = App.SettingsData.sRoom2Name;

            if (bRoom2SP1000Connected)
            { 
                currentReading.bRoom2SP1000Connected = bRoom2SP1000Connected;
                currentReading.sRoom2SP1000SerialNumber = m_Room2SP1000BLE.sSerialNumber;
                currentReading.sRoom2SP1000HardwareVersion = m_Room2SP1000BLE.sHardwareVersion;
                currentReading.sRoom2SP1000FirmwareVersion = m_Room2SP1000BLE.sFirmwareVersion;
                currentReading.dRoom2SP1000CO2ReadingPPM = _dRoom2SP1000CO2ReadingPPM;
            }
            if (bRoom2SP700Connected)
            { 
                currentReading.bRoom2SP700Connected = bRoom2SP700Connected;
                currentReading.sRoom2SP700SerialNumber = m_Room2SP700BLE.sSerialNumber;
                currentReading.sRoom2SP700HardwareVersion = m_Room2SP700BLE.sHardwareVersion;
                currentReading.sRoom2SP700FirmwareVersion = m_Room2SP700BLE.sFirmwareVersion;
                currentReading.dRoom2SP700COReadingPPM = _dRoom2SP700COReadingPPM;
            }

            currentReading.sRoom3Name = App.SettingsData.sRoom3Name;

            if (bRoom3SP1000Connected)
            { 
                currentReading.bRoom3SP1000Connected = bRoom3SP1000Connected;
                currentReading.sRoom3SP1000SerialNumber = m_Room3SP1000BLE.sSerialNumber;
                currentReading.sRoom3SP1000HardwareVersion = m_Room3SP1000BLE.sHardwareVersion;
                currentReading.sRoom3SP1000FirmwareVersion = m_Room3SP1000BLE.sFirmwareVersion;
                currentReading.dRoom3SP1000CO2ReadingPPM = _dRoom3SP1000CO2ReadingPPM;
            }
            if (bRoom3SP700Connected)
            {
                currentReading.bRoom3SP700Connected = bRoom3SP700Connected;
                currentReading.sRoom3SP700SerialNumber = m_Room3SP700BLE.sSerialNumber;
                currentReading.sRoom3SP700HardwareVersion = m_Room3SP700BLE.sHardwareVersion;
                currentReading.sRoom3SP700FirmwareVersion = m_Room3SP700BLE.sFirmwareVersion;
                currentReading.dRoom3SP700COReadingPPM = _dRoom3SP700COReadingPPM;
            }

            currentReading.sRoom4Name = App.SettingsData.sRoom4Name;

            if (bRoom4SP1000Connected)
            { 
                currentReading.bRoom4SP1000Connected = bRoom4SP1000Connected;
                currentReading.sRoom4SP1000SerialNumber = m_Room4SP1000BLE.sSerialNumber;
                currentReading.sRoom4SP1000HardwareVersion = m_Room4SP1000BLE.sHardwareVersion;
                currentReading.sRoom4SP1000FirmwareVersion = m_Room4SP1000BLE.sFirmwareVersion;
                currentReading.dRoom4SP1000CO2ReadingPPM = _dRoom4SP1000CO2ReadingPPM;
            }
            if (bRoom4SP700Connected)
            { 
                currentReading.bRoom4SP700Connected = bRoom4SP700Connected;
                currentReading.sRoom4SP700SerialNumber = m_Room4SP700BLE.sSerialNumber;
                currentReading.sRoom4SP700HardwareVersion = m_Room4SP700BLE.sHardwareVersion;
                currentReading.sRoom4SP700FirmwareVersion = m_Room4SP700BLE.sFirmwareVersion;
                currentReading.dRoom4SP700COReadingPPM = _dRoom4SP700COReadingPPM;
            }

            // The location is awaited here, before navigation, as the existing comment below
            // requires.
            await currentReading.GetAndUpdateLocationData();

            // Requires App.SelectedJobDetails to be set before a report is created.
            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            currentReading.sReferenceID = currentReading.readingType.Description();

            // Determine the GPS Location before Navigating to the ViewReport Page due to Pointer to Single Location
            await _navigationService.NavigateToAsync("ViewReportPage", true);

            // New, Send Reading
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

            // The loading dialog shown at the start is hidden only after navigation and the send.
            _userDialogs.HideLoading();
        }

        #endregion

        #region Commands

        /// <summary>
        /// The back button disconnects all sensors and then goes back one page.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            DisconnectAndGoBackXPages(1);
        }

        /// <summary>
        /// Shows a wait dialog and stops the refresh first, so no refresh reads the helpers while
        /// they disconnect. It then awaits each helper's disconnect one after another in room
        /// order, optionally shows the reminder popup, and finally navigates back the requested
        /// number of pages.
        /// </summary>
        private async void DisconnectAndGoBackXPages(int iNumberofPages)
        {
            _userDialogs.ShowLoading("Please wait");

            StopPageRefreshTimer();

            await m_Room1SP1000BLE.DisconnectAndStopUpdatesAndTimersAsync();
            await m_Room1SP700BLE.DisconnectAndStopUpdatesAndTimersAsync();

            await m_Room2SP1000BLE.DisconnectAndStopUpdatesAndTimersAsync();
            await m_Room2SP700BLE.DisconnectAndStopUpdatesAndTimersAsync();

            await m_Room3SP1000BLE.DisconnectAndStopUpdatesAndTimersAsync();
            await m_Room3SP700BLE.DisconnectAndStopUpdatesAndTimersAsync();

            await m_Room4SP1000BLE.DisconnectAndStopUpdatesAndTimersAsync();
            await m_Room4SP700BLE.DisconnectAndStopUpdatesAndTimersAsync();

            _userDialogs.HideLoading();

            // The orange reminder appears only when reminder messages are set to SHOW and no alert
            // is already visible. It is pushed on the main thread.
            if (App.SettingsData.iReminderMessages == SHOWHIDE.SHOW)
            {
                if (App.VMLocator.AlertPageVM.bVisible == false)
                {
                    App.VMLocator.AlertPageVM.bVisible = true;
                    AlertPage alertPage = new AlertPage();

                    App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                    App.VMLocator.AlertPageVM.SetTitleText(TextHelper.sReminderMessage);
                    App.VMLocator.AlertPageVM.SetMessageText(TextHelper.sDontForgetPackUpSmartDevices);
                    App.VMLocator.AlertPageVM.SetDuration(0);
                    App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                    App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPage);
                    });
                }
            }

            // Back navigation is started after all the disconnects have finished and the reminder
            // has been queued.
            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }

        #endregion
    }
}
