/*
 * Supplies the About page's bindings: scaled layout sizes, the version string, and vendor name,
 * address, phone, e-mail and website text chosen from App.SettingsData.iLocation. It also supplies
 * commands that open mail, the browser or a What's New popup. The What's New button acts in two
 * ways. A press arms a one-second timer; if it is not cancelled by release, the timer offers to
 * show a log file from the documents folder and marks the following click to be swallowed. A plain
 * click fills the shared AlertPageVM and pushes a WhatsNewPage popup. On pop, the view model is
 * unregistered and registered again in SimpleIoc, so the container builds a new instance on the
 * next request.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using DorviRen.Navigation;
using Acr.UserDialogs;
using Xamarin.Essentials;
using DorviRen.Pages;
using Rg.Plugins.Popup.Services;
using Plugin.BLE.Abstractions.Contracts;
using DorviRen.Utilities.Helpers;

namespace DorviRen.ViewModels
{
    public class AboutPageViewModel : BaseViewModel
    {
        #region Member Variables
        /// <summary>
        /// These read the static defaults declared further down. Static initializers run before any
        /// instance is built, so the values are already set. The units size starts from the label
        /// default.
        /// </summary>
        private int _iFGALabelFontSize = iFGALabelDefaultFontSize;
        private int _iFGAUnitsFontSize = iFGALabelDefaultFontSize;
        private int _iFGAReadingFontSize = iFGAReadingDefaultFontSize;

        private readonly INavigationServiceOBDELIA _navigationService;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Set by OnWhatsNewButtonReleased so that a pending long-press timer body exits without
        /// acting.
        /// </summary>
        private bool bStopLogsCheckTimer;
        /// <summary>
        /// Set by the long-press timer and consumed by the next What's New click, which then does
        /// nothing.
        /// </summary>
        private bool bStopWhatsNewButtonClick;
        #endregion Member Variables

        public AboutPageViewModel(INavigationServiceOBDELIA navigationService,
            IBluetoothLE bluetoothLe,
            IAdapter adapter,
            IUserDialogs userDialogs) : base()
        {
            // Only the navigation service is checked; a null one throws here, at construction,
            // rather than on the first back press.
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;
        }

        #region Getters/Setters
        /// <summary>
        /// These are static, so they are computed once when the type is initialised; later changes
        /// to the scale are not picked up. iOS gets 14 for both sizes. Other platforms get 12 for
        /// labels and 45 for readings, each passed through App.ScaleSize.
        /// </summary>
        public static int iFGALabelDefaultFontSize = (Device.RuntimePlatform == "iOS" ? App.ScaleSize(14) : App.ScaleSize(12));
        public static int iFGAReadingDefaultFontSize = (Device.RuntimePlatform == "iOS" ? App.ScaleSize(14) : App.ScaleSize(45));

        #region Page title
        public String sPageTitle
        {
            get
            {
                return ("About OBDELIA View");
            }
        }
        #endregion Page title

        #region Page UI Settings
        /// <summary>
        /// Each of these size getters scales a fixed base value through App.ScaleSize on every read
        /// and returns the same result on every platform.
        /// </summary>
        public int iOBDELIACompanyNameFontSize
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(28));
            }
        }
        public int iTextFontSize
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(16));
            }
        }
        public int iButtonFontSize
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(10));
            }
        }
        public int iMargin
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(4));
            }
        }
        public int iPadding
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(15));
            }
        }
        public int iCornerRadius
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(15));
            }
        }
        public int iBorderWidth
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(1));
            }
        }
        public int iVersionFontSize
        {
            get
            {
                var tempIsiOS = Device.RuntimePlatform == "iOS";
                return (App.ScaleSize(13));
            }
        }
        public Thickness paddingMainGrid
        {
            get
            {
                // The main grid padding comes from a platform-specific helper in AppResources,
                // chosen by the runtime platform string.
                if (Device.RuntimePlatform == "iOS")
                {
                    return (DorviRen.Utilities.Helpers.AppResources.TPIiOSMainGridPadding());
                }

                return (DorviRen.Utilities.Helpers.AppResources.OBDELIAAndroidMainGridPadding());
            }
        }
        public int iBelowButtonPadding
        {
            get
            {
                // iOS gets no extra space below the buttons; other platforms get 10 scaled.
                if (Device.RuntimePlatform == "iOS")
                {
                    return 0;
                }

                return (App.ScaleSize(10));
            }
        }
        /// <summary>
        /// Unlike the fixed getters, these three go through Set, which raises a change notice only
        /// when the value differs, so runtime updates reach bound views.
        /// </summary>
        public int iFGALabelFontSize
        {
            get { return _iFGALabelFontSize; }
            set { Set(ref _iFGALabelFontSize, value); }
        }
        public int iFGAUnitsFontSize
        {
            get { return _iFGAUnitsFontSize; }
            set { Set(ref _iFGAUnitsFontSize, value); }
        }
        public int iFGAReadingFontSize
        {
            get { return _iFGAReadingFontSize; }
            set { Set(ref _iFGAReadingFontSize, value); }
        }
        #endregion Page UI Settings

        #region Page Controls
        public String sVersionTitleText
        {
            get
            {
                return ("Version:");
            }
        }
        public String sNewLine
        {
            get
            {
                return ("\r\n");
            }
        }
        public String sOBDELIACompanyName
        {
            get
            {
                // The UK and the rest of the world share the Europe details, North America gets
                // the USA details, and any other location falls through to Canada. The contact
                // getters below use the same mapping.
                if ((App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.UNITEDKINGDOM) ||
                    (App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.RESTOFTHEWORLD))
                {
                    // The trailing line break is part of the returned text, so the bound label
                    // ends with an empty line after the name.
                    return ("OBDELIA Europe\r\n");
                }

                if (App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.NORTHAMERICA)
                {
                    return ("OBDELIA USA\r\n");
                }

                return ("OBDELIA Canada\r\n");
            }
        }
        public String sOBDELIAAddressInfo
        {
            get
            {
                if ((App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.UNITEDKINGDOM) ||
                    (App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.RESTOFTHEWORLD))
                {
                    return ("Unit 1\r\n" + "Example Industrial Estate\r\n" + "Example Way\r\n" + "Sampletown\r\n" + "Sample County\r\n" + "AB1 2CD\r\nUK");
                }

                if (App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.NORTHAMERICA)
                {
                    return ("100 Example Avenue Suite 1\r\n" + "Sampleville\r\nOregon 00000\r\nUSA");
                }

                return ("1 Example Street\r\nUnit 1\r\nSampleton\r\nOntario A1A 1A1\r\nCanada");
            }
        }
        public String sOBDELIAPhoneNumber
        {
            get
            {
                if ((App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.UNITEDKINGDOM) ||
                    (App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.RESTOFTHEWORLD))
                {
                    return ("+44 (0) 1632 960000");
                }

                if (App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.NORTHAMERICA)
                {
                    return ("(555) 010-0100");
                }

                return ("(555) 010-0200");
            }
        }
        public String sOBDELIAEmailAddress
        {
            get
            {
                if ((App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.UNITEDKINGDOM) ||
                    (App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.RESTOFTHEWORLD))
                {
                    return ("contact@vendor-eu.example");
                }

                if (App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.NORTHAMERICA)
                {
                    return ("service@vendor-us.example");
                }

                return ("info@vendor-ca.example");
            }
        }
        public System.Windows.Input.ICommand OBDELIAEmailAddressClickCommand
        {
            get
            {
                // A new command is built on every read. It opens a mail composer with an empty
                // subject and body, addressed to the location's e-mail. The first catch covers
                // devices without mail support and the second any other failure; both show the
                // exception message in an alert.
                return new Command(async delegate ()
                {
                    try
                    {
                        await Email.ComposeAsync("", "", sOBDELIAEmailAddress);
                    }
                    catch (FeatureNotSupportedException ex)
                    {
                        await _userDialogs.AlertAsync(ex.Message, "Exception");
                    }
                    catch (Exception ex)
                    {
                        await _userDialogs.AlertAsync(ex.Message, "Exception");
                    }
                });
            }
        }
        public String sOBDELIAWebsite
        {
            get
            {
                if ((App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.UNITEDKINGDOM) ||
                    (App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.RESTOFTHEWORLD))
                {
                    return ("www.vendor-eu.example");
                }

                if (App.SettingsData.iLocation == DorviRen.Resources.Enums.LOCATION.NORTHAMERICA)
                {
                    return ("www.vendor-us.example");
                }

                return ("www.vendor-ca.example");
            }
        }
        public System.Windows.Input.ICommand OBDELIAWebsiteClickCommand
        {
            get
            {
                return new Command(delegate ()
                {
                    _ = Browser.OpenAsync(new Uri(String.Format("https://" + sOBDELIAWebsite)));
                });
            }
        }
        public String sWhatsNew
        {
            get
            {
                return ("What's New");
            }
        }
        public System.Windows.Input.ICommand OnWhatsNewButtonClicked
        {
            get
            {
                return new Command(() =>
                {
                    // A click that follows a completed long press is consumed once here, and the
                    // flag is cleared so the next click behaves normally.
                    if (bStopWhatsNewButtonClick)
                    {
                        bStopWhatsNewButtonClick = false;
                        return;
                    }

                    // AlertPageVM is one shared instance. If any alert is already showing, this
                    // click does nothing rather than overwrite that alert's text.
                    if (App.VMLocator.AlertPageVM.bVisible == true)
                    {
                        return;
                    }

                    // Marked visible before the popup is pushed, so a second quick click is
                    // stopped by the check above.
                    App.VMLocator.AlertPageVM.bVisible = true;

                    WhatsNewPage page = new WhatsNewPage();
                    App.VMLocator.AlertPageVM.enumAlertType = DorviRen.Resources.Enums.ALERTPAGETYPE.REMINDERMESSAGE;
                    App.VMLocator.AlertPageVM.SetTitleText(App.sWhatsNewInThisVersionTitle);
                    App.VMLocator.AlertPageVM.SetMessageText(App.GetWhatsNewInThisVersion());
                    // A duration of 0 makes AlertPageViewModel arm no auto-close timer, so this
                    // popup stays open until it is closed by hand.
                    App.VMLocator.AlertPageVM.SetDuration(0);
                    App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                    App.VMLocator.AlertPageVM.SetTextColor(Color.White);

                    // Every alert field is set before the push is queued on the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(page, true);
                    });
                    return;
                });
            }
        }
        public void OnWhatsNewButtonPressed()
        {
            // Cleared on each press. If the button is released within one second,
            // OnWhatsNewButtonReleased sets it and the timer body below exits at once.
            bStopLogsCheckTimer = false;

            // Every path returns false, so the timer fires at most once per press.
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                if (bStopLogsCheckTimer == true)
                {
                    return false;
                }

                // Once a press lasts a full second, the next click is swallowed, whether or not
                // the log file exists.
                bStopWhatsNewButtonClick = true;

                String localPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string errorFilePath = Path.Combine(localPath, "DorviRen.log");

                if (File.Exists(errorFilePath))
                {
                    // The confirm prompt and the alert holding the whole log text run on a
                    // background task, so the timer callback returns without waiting for the user.
                    _ = Task.Run(async () =>
                    {
                        if (await _userDialogs.ConfirmAsync("", "View DorviRen.log file?", "Yes", "No") == true)
                        {
                            String sDorviRenLogFile = File.ReadAllText(errorFilePath);

                            await _userDialogs.AlertAsync(sDorviRenLogFile, "DorviRen.log");
                        }
                    });
                }

                return false;
            });
        }
        public void OnWhatsNewButtonReleased()
        {
            bStopLogsCheckTimer = true;
        }
        public String sVersionNumber
        {
            get
            {
                return (sVersionTitleText + " " + AppInfo.VersionString);
            }
        }
        #endregion Page Controls

        #region Action Events
        /// <summary>
        /// Unregister then Register drops the cached instance, so the next request for
        /// AboutPageViewModel gets a new one before Cleanup runs on this one.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<AboutPageViewModel>();
            SimpleIoc.Default.Register<AboutPageViewModel>();
            Cleanup();
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            // After the base handling, navigates back exactly one page.
            _ = _navigationService.GoBackXPagesAsync(1);
        }
        #endregion Action Events
        #endregion Getters/Setters
    }
}
