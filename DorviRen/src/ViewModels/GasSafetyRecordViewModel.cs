/*
 * Drives a six-page carousel wizard that fills in one GasSafetyRecordModel: landlord address,
 * appliance inspections, final checks, next check date, report title and a customer signature.
 * Every record-backed property reads and writes localGasSafetyRecord directly. Each setter re-runs
 * its page's validator to switch the Next or Save button on or off. A record arrives through the
 * messenger as new or edit, and inspections come back from their own editor through a second
 * message. Saving assigns a record ID when needed, serialises the signature from the pad and
 * stores the record. carouselPages must be assigned and InitialiseCarouselPages called before any
 * navigation, because position changes and page checks index its children directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

using Xamarin.Forms;

using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Ioc;

using DorviRen.Interfaces;
using DorviRen.Navigation;
using DorviRen.Models;
using DorviRen.Resources;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;

using Acr.UserDialogs;
using Dropbox.Api;
using Dropbox.Api.Files;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using DorviRen.Pages;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// Holds the state of one record at a time in localGasSafetyRecord, which is replaced whenever
    /// a new or edit message arrives. Page validity is shared through the bNextButtonEnabled and
    /// bSaveButtonEnabled flags and recomputed as pages are entered.
    /// </summary>
    public class GasSafetyRecordViewModel : BaseViewModel
    {
        /// <summary>
        /// The wizard container. InitialiseCarouselPages fills Children in a fixed order, and
        /// several members compare the current page against Children[0] to Children[5]. Inserting
        /// or reordering pages therefore shifts every one of those checks.
        /// </summary>
        public CarouselPage carouselPages;

        int _currentViewPosition = 0;
        /// <summary>
        /// Index of the visible page. The setter silently ignores values outside 0 to
        /// Children.Count - 1, and this is what stops Previous on the first page and Next on the
        /// last. With six pages, 5 + 1 = 6 is dropped and the page stays put. A valid value also
        /// sets carouselPages.CurrentPage, so the setter reads carouselPages and needs it assigned
        /// first.
        /// </summary>
        public int currentViewPosition
        {
            get
            {
                return _currentViewPosition;
            }
            set
            {
                var numberOfPages = carouselPages.Children.Count;
                if (value < 0 || value >= numberOfPages)
                {
                    return;
                }

                _currentViewPosition = value;
                carouselPages.CurrentPage = carouselPages.Children[_currentViewPosition];
            }
        }

        /// <summary>
        /// Page-side bridge for the signature pad. GetSignaturePoints, GetSignatureBoxRect and
        /// SetSignaturePoints are reached only through it, and every use goes through ?., so a null
        /// page reads as no points and an empty box.
        /// </summary>
        public IViewModelPage viewModelPage { get; set; }


        /// <summary>
        /// The one model behind all record-backed bindings. Incoming messages and the database save
        /// callback replace the whole object. After such a swap, RefreshScreenData has to raise
        /// change notifications, or the views keep showing the previous record's values.
        /// </summary>
        public GasSafetyRecordModel localGasSafetyRecord = new GasSafetyRecordModel();

        /// <summary>
        /// Required: the constructor throws ArgumentNullException without it, because page pushes
        /// and the final go-back all use it.
        /// </summary>
        readonly DorviRen.Navigation.INavigationServiceOBDELIA _navigationService;

        /// <summary>
        /// Shows the exit confirmation and the no-contact alert. It is stored as given, without the
        /// null check applied to the navigation service.
        /// </summary>
        readonly IUserDialogs _userDialogs;


        #region "Bindings"

        bool _bBusy;
        /// <summary>
        /// Set true while a stored signature is being loaded back into the pad on the sign-off
        /// page, and false once that is done.
        /// </summary>
        public bool bBusy
        {
            get
            {
                return _bBusy;
            }
            set
            {
                Set(ref _bBusy, value);
            }
        }

        CREATEOREDITTYPE _createOrEditType;
        /// <summary>
        /// CREATE or EDIT, set by the incoming record message. It picks the wording of the exit
        /// prompt in CheckIfUserWantstoSaveBeforeExitAndExit.
        /// </summary>
        public CREATEOREDITTYPE CreateOrEditType
        {
            get
            {
                return _createOrEditType;
            }
            set
            {
                Set(ref _createOrEditType, value);
            }
        }


        /// <summary>
        /// Fixed English labels for the views. Each getter returns a literal, so these never change
        /// and raise no notifications.
        /// </summary>
        public string sPageTitle
        {
            get
            {
                return "Gas Safety Record";
            }
        }

        public string sRecordIDTitle
        {
            get
            {
                return "Record ID";
            }
        }
        public string sAddressesTitle
        {
            get
            {
                return "LANDLORD ADDRESS";
            }
        }
        public string sSelectFromDeviceContactsText
        {
            get
            {
                return "Choose from Device Contacts";
            }
        }

        public string sLandlordNameTitle
        {
            get
            {
                return "Landlord Name";
            }
        }
        public string sLandlordAddress1Title
        {
            get
            {
                return "Address Line 1";
            }
        }
        public string sLandlordAddress2Title
        {
            get
            {
                return "Address Line 2";
            }
        }
        public string sLandlordTownTitle
        {
            get
            {
                return "Town/City";
            }
        }
        public string sLandlordCountyTitle
        {
            get
            {
                return "County/State/Province";
            }
        }
        public string sLandlordPostcodeTitle
        {
            get
            {
                return "Postcode/Zipcode";
            }
        }
        public string sLandlordCountryTitle
        {
            get
            {
                return "Country/Region";
            }
        }
        public string sLandlordPhoneNumberTitle
        {
            get
            {
                return "Phone Number";
            }
        }
        public string sLandlordEmailsTitle
        {
            get
            {
                return "Email";
            }
        }

        /// <summary>
        /// Prefix shared by the validation messages below, each of which appends a field label
        /// after a space. For example, "Please input" + " " + "Landlord Name" gives "Please input
        /// Landlord Name".
        /// </summary>
        public string sPleaseInput = "Please input";

        public string sNameValidationMessage
        {
            get
            {
                return sPleaseInput + " " + sLandlordNameTitle;
            }
        }
        public string sAddress1ValidationMessage
        {
            get
            {
                return sPleaseInput + " " + sLandlordAddress1Title;
            }
        }
        public string sTownValidationMessage
        {
            get
            {
                return sPleaseInput + " " + sLandlordTownTitle;
            }
        }
        public string sPostcodeValidationMessage
        {
            get
            {
                return sPleaseInput + " " + sLandlordPostcodeTitle;
            }
        }
        public string sEmailValidationMessage
        {
            get
            {
                return sPleaseInput + " " + sLandlordEmailsTitle;
            }
        }




        public string sApplianceInspectionsTitle
        {
            get
            {
                return "APPLIANCE INSPECTIONS";
            }
        }
        public string sAddNewApplianceInspection
        {
            get
            {
                return "Add New Appliance Inspection";
            }
        }

        public string sFinalChecksTitle
        {
            get
            {
                return "FINAL CHECKS";
            }
        }
        public string sOutcomeOfGasInstallationPipeworkVisualInspection
        {
            get
            {
                return "Outcome of gas installation pipework visual inspection?";
            }
        }
        public string sOutcomeOfGasSupplyPipeworkVisualInspection
        {
            get
            {
                return "Outcome of gas supply pipework visual inspection?";
            }
        }
        public string sIsTheEmergencyControlValueAccessSatisfactory
        {
            get
            {
                return "Is the Emergency Control Value access satisfactory";
            }
        }
        public string sOutcomeOfGasTightnessTest
        {
            get
            {
                return "Outcome of gas tightness test";
            }
        }
        public string sIsTheProtectiveEquipotentialBondingSatisfactory
        {
            get
            {
                return "Is the Protective Equipotential bonding satisfactory?";
            }
        }
        public string sCOAlarmPresentAndWorking
        {
            get
            {
                return "CO alarm present & working?";
            }
        }
        public string sSmokeAlarmPresentAndWorking
        {
            get
            {
                return "Smoke alarm present & working?";
            }
        }
        public string sNextSafetyCheckTitle
        {
            get
            {
                return "NEXT SAFETY CHECK";
            }
        }
        public string sReportTitleTitle
        {
            get
            {
                return "REPORT TITLE";
            }
        }
        public string sTitle
        {
            get
            {
                return "Title";
            }
        }


        public string sSignOffTitle
        {
            get
            {
                return "SIGN OFF";
            }
        }
        public string sSignOffInfoTitle
        {
            get
            {
                return "Please Hand Phone to Customer for Signature";
            }
        }
        public string sReceivedByNameTitle
        {
            get
            {
                return "Received By Name";
            }
        }
        /// <summary>
        /// Written out in full rather than built from sPleaseInput, so changing that prefix leaves
        /// this message as it is.
        /// </summary>
        public string sReceivedByNameValidationMessage
        {
            get
            {
                return "Please input Received By Name";
            }
        }
        public string sReceivedBySignatureTitle
        {
            get
            {
                return "Received By Signature:";
            }
        }
        public string sTouchHereToClearTitle
        {
            get
            {
                return "Touch here to Clear";
            }
        }




        /// <summary>
        /// Black text on iOS and white elsewhere for the date and time pickers, decided from
        /// Device.RuntimePlatform on every read.
        /// </summary>
        public Color clrDateTimePickerText
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return Color.Black;
                else
                    return Color.White;
            }
        }

        public string sPreviousButtonLabel
        {
            get
            {
                return "< PREVIOUS";
            }
        }
        public string sNextButtonLabel
        {
            get
            {
                return "NEXT >";
            }
        }
        public string sSaveButtonLabel
        {
            get
            {
                return "Save";
            }
        }

        /// <summary>
        /// Horizontal padding only: 10 on iOS and 15 elsewhere on the left and right, zero top and
        /// bottom, each value passed through App.ScaleSize.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return new Thickness(App.ScaleSize(10), App.ScaleSize(0), App.ScaleSize(10), App.ScaleSize(0));
                }
                else
                {
                    return new Thickness(App.ScaleSize(15), App.ScaleSize(0), App.ScaleSize(15), App.ScaleSize(0));
                }
            }
        }

        /// <summary>
        /// The layout sizes from here on pass their literal through App.ScaleSize on each read, so
        /// the numbers written are values before scaling.
        /// </summary>
        public int iMargin
        {
            get
            {
                return App.ScaleSize(10);
            }
        }

        public int iPadding
        {
            get
            {
                return App.ScaleSize(10);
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



        public int iHeaderFooterTitleFontSize
        {
            get
            {
                return App.ScaleSize(18);
            }
        }

        public int iQuestionFontSize
        {
            get
            {
                return App.ScaleSize(12);
            }
        }

        public int iInfoTitleFontSize
        {
            get
            {
                return App.ScaleSize(14);
            }
        }
        public int iTitleFontSize
        {
            get
            {
                return App.ScaleSize(12);
            }
        }
        public int iEntryFontSize
        {
            get
            {
                return App.ScaleSize(12);
            }
        }
        public int iButtonFontSize
        {
            get
            {
                return App.ScaleSize(10);
            }
        }
        public int iSelectionViewColumnSpacing
        {
            get
            {
                return App.ScaleSize(5);
            }
        }

        /// <summary>
        /// Always false. With swiping off, the only page moves made in this class are the Previous
        /// and Next commands and InitialiseCarouselPages, and the commands check the enabled flags
        /// before moving.
        /// </summary>
        public bool bSwipeEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Grey when the matching button is disabled, theme colour when enabled. These colours are
        /// computed, so they refresh only because the enabled-flag setters raise their change
        /// notification.
        /// </summary>
        public Color clrPreviousButtonBackgroundColor
        {
            get
            {
                if (!bPreviousButtonEnabled)
                {
                    return Color.LightGray;
                }
                else
                {
                    return AppResources.OBDELIAThemeColor();
                }
            }
        }
        public Color clrNextButtonBackgroundColor
        {
            get
            {
                if (!bNextButtonEnabled)
                {
                    return Color.LightGray;
                }
                else
                {
                    return AppResources.OBDELIAThemeColor();
                }
            }
        }
        public Color clrSaveButtonBackgroundColor
        {
            get
            {
                if (!bSaveButtonEnabled)
                {
                    return Color.LightGray;
                }
                else
                {
                    return AppResources.OBDELIAThemeColor();
                }
            }
        }

        /// <summary>
        /// Starts true and is never reassigned in this class, so Previous is always offered. A step
        /// back from page 0 is absorbed by the position setter's range check.
        /// </summary>
        bool _bPreviousButtonEnabled = true;
        public bool bPreviousButtonEnabled
        {
            get
            {
                return _bPreviousButtonEnabled;

            }
            set
            {
                // Set returns true only when the value actually changed. The derived colour is
                // therefore re-announced only on a real change, not on every validator run that
                // yields the same result.
                if (Set(ref _bPreviousButtonEnabled, value))
                {
                    RaisePropertyChanged(nameof(clrPreviousButtonBackgroundColor));
                }
            }
        }

        /// <summary>
        /// Shared by every page: each page's validator writes it, so it holds the result of the
        /// last check that ran. OnCurrentTabbedPageChanged recomputes it for the page being
        /// entered.
        /// </summary>
        bool _bNextButtonEnabled;
        public bool bNextButtonEnabled
        {
            get
            {
                return _bNextButtonEnabled;

            }
            set
            {
                if (Set(ref _bNextButtonEnabled, value))
                {
                    RaisePropertyChanged(nameof(clrNextButtonBackgroundColor));
                }
            }
        }
        /// <summary>
        /// Set only from CheckSignOffDetailsAreValid and starts false. It is recomputed when the
        /// name or the signature data changes, on stroke and clear events, and on entering the
        /// sign-off page.
        /// </summary>
        bool _bSaveButtonEnabled;
        public bool bSaveButtonEnabled
        {
            get
            {
                return _bSaveButtonEnabled;

            }
            set
            {
                if (Set(ref _bSaveButtonEnabled, value))
                {
                    RaisePropertyChanged(nameof(clrSaveButtonBackgroundColor));
                }
            }
        }

        /// <summary>
        /// When the stored ID equals the empty string, SaveGasSafetyRecordData replaces it with the
        /// next numbered ID.
        /// </summary>
        public string sRecordID
        {
            get
            {
                return localGasSafetyRecord.sRecordID;
            }
            set
            {
                if (localGasSafetyRecord.sRecordID != value)
                {
                    localGasSafetyRecord.sRecordID = value;
                    RaisePropertyChanged(nameof(sRecordID));
                }
            }
        }
        /// <summary>
        /// Changing the type wipes every landlord field through ClearSetLandlordsAddress, including
        /// values typed before the switch, and then re-validates against the new type. Setting the
        /// same value again does nothing.
        /// </summary>
        public LANDLORDSADDRESSTYPE enumLandlordsAddressType // Landlord or Different?
        {
            get
            {
                return localGasSafetyRecord.enumLandlordsAddressType;
            }
            set
            {
                if (localGasSafetyRecord.enumLandlordsAddressType != value)
                {
                    localGasSafetyRecord.enumLandlordsAddressType = value;
                    RaisePropertyChanged(nameof(enumLandlordsAddressType));

                    ClearSetLandlordsAddress();
                }
            }
        }

        /// <summary>
        /// Each assignment goes through its property setter, so every field that was non-empty
        /// raises its own change and re-runs the address check. The final line repeats the check so
        /// the flag is right even when all fields were already empty and no setter fired.
        /// </summary>
        public void ClearSetLandlordsAddress()
        {
            // Always Clear the details
            sLandlordName = "";
            sLandlordAddress1 = "";
            sLandlordAddress2 = "";
            sLandlordTown = "";
            sLandlordCounty = "";
            sLandlordPostcode = "";
            sLandlordCountry = "";
            sLandlordPhoneNumber = "";
            sLandlordEmails = "";

            bNextButtonEnabled = CheckLandlordsAddressIsValid();
        }

        public string sLandlordName
        {
            get
            {
                return localGasSafetyRecord.sLandlordName;
            }
            set
            {
                if (localGasSafetyRecord.sLandlordName != value)
                {
                    localGasSafetyRecord.sLandlordName = value;
                    RaisePropertyChanged(nameof(sLandlordName));

                    bNextButtonEnabled = CheckLandlordsAddressIsValid();
                }
            }
        }
        public string sLandlordAddress1
        {
            get
            {
                return localGasSafetyRecord.sLandlordAddress1;
            }
            set
            {
                if (localGasSafetyRecord.sLandlordAddress1 != value)
                {
                    localGasSafetyRecord.sLandlordAddress1 = value;
                    RaisePropertyChanged(nameof(sLandlordAddress1));

                    bNextButtonEnabled = CheckLandlordsAddressIsValid();
                }
            }
        }
        public string sLandlordAddress2
        {
            get
            {
                return localGasSafetyRecord.sLandlordAddress2;
            }
            set
            {
                if (localGasSafetyRecord.sLandlordAddress2 != value)
                {
                    localGasSafetyRecord.sLandlordAddress2 = value;
                    RaisePropertyChanged(nameof(sLandlordAddress2));

                    bNextButtonEnabled = CheckLandlordsAddressIsValid();
                }
            }
        }
        public string sLandlordTown
        {
            get
            {
                return localGasSafetyRecord.sLandlordTown;
            }
            set
            {
                if (localGasSafetyRecord.sLandlordTown != value)
                {
                    localGasSafetyRecord.sLandlordTown = value;
                    RaisePropertyChanged(nameof(sLandlordTown));

                    bNextButtonEnabled = CheckLandlordsAddressIsValid();
                }
            }
        }
        public string sLandlordCounty
        {
            get
            {
                return localGasSafetyRecord.sLandlordCounty;
            }
            set
            {
                if (localGasSafetyRecord.sLandlordCounty != value)
                {
                    localGasSafetyRecord.sLandlordCounty = value;
                    RaisePropertyChanged(nameof(sLandlordCounty));

                    bNextButtonEnabled = CheckLandlordsAddressIsValid();
                }
            }
        }
        public string sLandlordPostcode
        {
            get
            {
                return localGasSafetyRecord.sLandlordPostcode;
            }
            set
            {
                if (localGasSafetyRecord.sLandlordPostcode != value)
                {
                    localGasSafetyRecord.sLandlordPostcode = value;
                    RaisePropertyChanged(nameof(sLandlordPostcode));

                    bNextButtonEnabled = CheckLandlordsAddressIsValid();
                }
            }
        }
        public string sLandlordCountry
        {
            get
            {
                return localGasSafetyRecord.sLandlordCountry;
            }
            set
            {
                if (localGasSafetyRecord.sLandlordCountry != value)
                {
                    localGasSafetyRecord.sLandlordCountry = value;
                    RaisePropertyChanged(nameof(sLandlordCountry));

                    bNextButtonEnabled = CheckLandlordsAddressIsValid();
                }
            }
        }
        public string sLandlordPhoneNumber
        {
            get
            {
                return localGasSafetyRecord.sLandlordPhoneNumber;
            }
            set
            {
                if (localGasSafetyRecord.sLandlordPhoneNumber != value)
                {
                    localGasSafetyRecord.sLandlordPhoneNumber = value;
                    RaisePropertyChanged(nameof(sLandlordPhoneNumber));

                    bNextButtonEnabled = CheckLandlordsAddressIsValid();
                }
            }
        }
        public string sLandlordEmails
        {
            get
            {
                return localGasSafetyRecord.sLandlordEmails;
            }
            set
            {
                if (localGasSafetyRecord.sLandlordEmails != value)
                {
                    localGasSafetyRecord.sLandlordEmails = value;
                    RaisePropertyChanged(nameof(sLandlordEmails));

                    bNextButtonEnabled = CheckLandlordsAddressIsValid();
                }
            }
        }
        private bool CheckLandlordsAddressIsValid()
        {
            if (enumLandlordsAddressType == LANDLORDSADDRESSTYPE.DIFFERENTTHANCUSTOMERS)
            {
                if (string.IsNullOrEmpty(sLandlordName) ||
                    string.IsNullOrEmpty(sLandlordAddress1) ||
                    string.IsNullOrEmpty(sLandlordTown) ||
                    string.IsNullOrEmpty(sLandlordPostcode) ||
                    (string.IsNullOrEmpty(sLandlordEmails)) ||
                    !Regex.IsMatch(sLandlordEmails ?? "", emailRegex, RegexOptions.IgnoreCase,
                                          TimeSpan.FromMilliseconds(250))
                    )
                {
                    return false;
                }
            }

            return true;
        }

        public int iPeekAreaInsets { get; set; } // Cannot set PeekArea background colour in XAML
        /// <summary>
        /// Matches a single address. The local part is either quoted, or starts and ends with a
        /// letter or digit with no two dots in a row. After the @ comes either a bracketed
        /// four-part numeric address or dot-separated labels ending in a label of 2 to 24
        /// characters.
        /// </summary>
        const string emailRegex = @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";


        #region "ApplianceInspectionRecords"
        /// <summary>
        /// Exposes the model's collection itself, so adds, removes and replacements made through it
        /// change the record that gets saved. The extra RaisePropertyChanged calls elsewhere
        /// re-announce the same instance. Item-level changes reach the list view through the
        /// ObservableCollection's own events.
        /// </summary>
        public ObservableCollection<ApplianceInspectionModel> ApplianceInspections
        {
            get
            {
                return localGasSafetyRecord.applianceInspections;
            }
            set
            {
                if (localGasSafetyRecord.applianceInspections != value)
                {
                    localGasSafetyRecord.applianceInspections = value;
                    RaisePropertyChanged("ApplianceInspections");
                }
            }
        }

        /// <summary>
        /// Pushes the inspection editor and only then sends the blank inspection, so the message
        /// goes out after the page push completes. The blank item is linked to this record through
        /// guidParentID and gets a fresh guidItemID, but it is not added here. It joins
        /// ApplianceInspections only when the editor sends it back with the
        /// currentApplianceInspection notification.
        /// </summary>
        public RelayCommand OnAddNewApplianceInspectionButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await _navigationService.NavigateToAsync("ApplianceInspectionParentCarouselPage", true);

                    var emptyApplianceInspectionRecord = new ApplianceInspectionModel();
                    emptyApplianceInspectionRecord.guidParentID = localGasSafetyRecord.guidItemID;
                    emptyApplianceInspectionRecord.guidItemID = Guid.NewGuid();
                    Messenger.Default.Send<NotificationMessage<ApplianceInspectionModel>>(
                        new NotificationMessage<ApplianceInspectionModel>(emptyApplianceInspectionRecord, "ApplianceInspectionViewModel-createApplianceInspection"));
                });
            }
        }

        /// <summary>
        /// Looks the tapped item up by guidItemID and does nothing for an ID that isn't in the
        /// list. The instance held in the collection is sent as is, so the editor receives the very
        /// object this list displays.
        /// </summary>
        public ICommand ApplianceInspectionTapCommand
        {
            get
            {
                return new Xamarin.Forms.Command<Guid>(async (guidItemID) =>
                {
                    var selectedApplianceInspection = localGasSafetyRecord.applianceInspections.Where(applianceInspection => applianceInspection.guidItemID == guidItemID).FirstOrDefault();

                    if (selectedApplianceInspection is null)
                    {
                        return;
                    }

                    await _navigationService.NavigateToAsync("ApplianceInspectionParentCarouselPage", true);
                    Messenger.Default.Send<NotificationMessage<ApplianceInspectionModel>>(
                        new NotificationMessage<ApplianceInspectionModel>(selectedApplianceInspection, "ApplianceInspectionViewModel-editApplianceInspection"));
                });
            }
        }

        /// <summary>
        /// Same lookup, navigation and edit notification as ApplianceInspectionTapCommand; the two
        /// commands behave identically.
        /// </summary>
        public ICommand ApplianceInspectionEditCommand
        {
            get
            {
                return new Xamarin.Forms.Command<Guid>(async (guidItemID) =>
                {
                    var selectedApplianceInspection = localGasSafetyRecord.applianceInspections.Where(applianceInspection => applianceInspection.guidItemID == guidItemID).FirstOrDefault();

                    if (selectedApplianceInspection is null)
                    {
                        return;
                    }

                    await _navigationService.NavigateToAsync("ApplianceInspectionParentCarouselPage", true);
                    Messenger.Default.Send<NotificationMessage<ApplianceInspectionModel>>(
                        new NotificationMessage<ApplianceInspectionModel>(selectedApplianceInspection, "ApplianceInspectionViewModel-editApplianceInspection"));
                });
            }
        }

        /// <summary>
        /// Removes the item found by guidItemID without asking for confirmation; Remove raises the
        /// collection's own change event. Next is then enabled only while at least one inspection
        /// remains, the same rule OnCurrentTabbedPageChanged applies. Deleting the last inspection
        /// therefore blocks moving forward from this page.
        /// </summary>
        public ICommand ApplianceInspectionDeleteCommand
        {
            get
            {
                return new Xamarin.Forms.Command<Guid>(async (guidItemID) =>
                {
                    var selectedApplianceInspection = localGasSafetyRecord.applianceInspections.Where(applianceInspection => applianceInspection.guidItemID == guidItemID).FirstOrDefault();

                    if (selectedApplianceInspection is null)
                    {
                        return;
                    }

                    ApplianceInspections.Remove(selectedApplianceInspection);
                    RaisePropertyChanged("ApplianceInspections");

                    if (ApplianceInspections.Count > 0)
                    {
                        bNextButtonEnabled = true;
                    }
                    else
                    {
                        bNextButtonEnabled = false;
                    }
                    
                });
            }
        }
        #endregion "ApplianceInspectionRecords"

        int _currentApplianceInspectionPosition = 0;
        /// <summary>
        /// Index for the inspection list. It is only stored and announced; nothing in this class
        /// reads it.
        /// </summary>
        public int currentApplianceInspectionPosition
        {
            get
            {
                return _currentApplianceInspectionPosition;
            }
            set
            {
                Set(ref _currentApplianceInspectionPosition, value);
            }
        }


        /// <summary>
        /// Same pattern for all seven final-check answers: store on a real change, announce by
        /// name, then recompute Next from CheckFinalChecksAreValid. The string passed to
        /// RaisePropertyChanged must match the property name exactly, or the bound picker won't
        /// refresh.
        /// </summary>
        public PASSFAILNA enumOutcomeOfGasInstallationPipeworkVisualInspection
        {
            get
            {
                return localGasSafetyRecord.enumOutcomeOfGasInstallationPipeworkVisualInspection;
            }
            set
            {
                if (localGasSafetyRecord.enumOutcomeOfGasInstallationPipeworkVisualInspection != value)
                {
                    localGasSafetyRecord.enumOutcomeOfGasInstallationPipeworkVisualInspection = value;
                    RaisePropertyChanged("enumOutcomeOfGasInstallationPipeworkVisualInspection");

                    bNextButtonEnabled = CheckFinalChecksAreValid();
                }
            }
        }
        public PASSFAILNA enumOutcomeOfGasSupplyPipeworkVisualInspection
        {
            get
            {
                return localGasSafetyRecord.enumOutcomeOfGasSupplyPipeworkVisualInspection;
            }
            set
            {
                if (localGasSafetyRecord.enumOutcomeOfGasSupplyPipeworkVisualInspection != value)
                {
                    localGasSafetyRecord.enumOutcomeOfGasSupplyPipeworkVisualInspection = value;
                    RaisePropertyChanged("enumOutcomeOfGasSupplyPipeworkVisualInspection");

                    bNextButtonEnabled = CheckFinalChecksAreValid();
                }
            }
        }
        public PASSFAILNA enumOutcomeOfGasTightnessTest
        {
            get
            {
                return localGasSafetyRecord.enumOutcomeOfGasTightnessTest;
            }
            set
            {
                if (localGasSafetyRecord.enumOutcomeOfGasTightnessTest != value)
                {
                    localGasSafetyRecord.enumOutcomeOfGasTightnessTest = value;
                    RaisePropertyChanged("enumOutcomeOfGasTightnessTest");

                    bNextButtonEnabled = CheckFinalChecksAreValid();
                }
            }
        }
        public YESNO enumIsTheEmergencyControlValueAccessSatisfactory
        {
            get
            {
                return localGasSafetyRecord.enumIsTheEmergencyControlValueAccessSatisfactory;
            }
            set
            {
                if (localGasSafetyRecord.enumIsTheEmergencyControlValueAccessSatisfactory != value)
                {
                    localGasSafetyRecord.enumIsTheEmergencyControlValueAccessSatisfactory = value;
                    RaisePropertyChanged("enumIsTheEmergencyControlValueAccessSatisfactory");

                    bNextButtonEnabled = CheckFinalChecksAreValid();
                }
            }
        }
        public YESNO enumIsTheProtectiveEquipotentialBondingSatisfactory
        {
            get
            {
                return localGasSafetyRecord.enumIsTheProtectiveEquipotentialBondingSatisfactory;
            }
            set
            {
                if (localGasSafetyRecord.enumIsTheProtectiveEquipotentialBondingSatisfactory != value)
                {
                    localGasSafetyRecord.enumIsTheProtectiveEquipotentialBondingSatisfactory = value;
                    RaisePropertyChanged("enumIsTheProtectiveEquipotentialBondingSatisfactory");

                    bNextButtonEnabled = CheckFinalChecksAreValid();
                }
            }
        }
        public YESNONA enumCOAlarmPresentAndWorking
        {
            get
            {
                return localGasSafetyRecord.enumCOAlarmPresentAndWorking;
            }
            set
            {
                if (localGasSafetyRecord.enumCOAlarmPresentAndWorking != value)
                {
                    localGasSafetyRecord.enumCOAlarmPresentAndWorking = value;
                    RaisePropertyChanged("enumCOAlarmPresentAndWorking");

                    bNextButtonEnabled = CheckFinalChecksAreValid();
                }
            }
        }
        public YESNONA enumSmokeAlarmPresentAndWorking
        {
            get
            {
                return localGasSafetyRecord.enumSmokeAlarmPresentAndWorking;
            }
            set
            {
                if (localGasSafetyRecord.enumSmokeAlarmPresentAndWorking != value)
                {
                    localGasSafetyRecord.enumSmokeAlarmPresentAndWorking = value;
                    RaisePropertyChanged("enumSmokeAlarmPresentAndWorking");

                    bNextButtonEnabled = CheckFinalChecksAreValid();
                }
            }
        }

        /// <summary>
        /// Next on the final checks page needs all seven answers moved off NOTSET. Any other value
        /// counts as answered, whatever the outcome. Example: six answers given and the smoke alarm
        /// still NOTSET gives false.
        /// </summary>
        private bool CheckFinalChecksAreValid()
        {
            if (enumOutcomeOfGasInstallationPipeworkVisualInspection == PASSFAILNA.NOTSET ||
                enumOutcomeOfGasSupplyPipeworkVisualInspection == PASSFAILNA.NOTSET ||
                enumOutcomeOfGasTightnessTest == PASSFAILNA.NOTSET ||
                enumIsTheEmergencyControlValueAccessSatisfactory == YESNO.NOTSET ||
                enumIsTheProtectiveEquipotentialBondingSatisfactory == YESNO.NOTSET ||
                enumCOAlarmPresentAndWorking == YESNONA.NOTSET ||
                enumSmokeAlarmPresentAndWorking == YESNONA.NOTSET
                )
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Reading this has a side effect. When the model still holds DateTime.MinValue, the value
        /// of a never-set DateTime, the getter writes the current local time plus one year into the
        /// model. RefreshScreenData raises this property, so the first binding read can fill in
        /// that default, and it is the value that gets saved.
        /// </summary>
        public DateTime dtNextSafetyCheckDateTime
        {
            get
            {
                if (localGasSafetyRecord.dtNextSafetyCheckDateTime == DateTime.MinValue)
                {
                    // One year from current date
                    localGasSafetyRecord.dtNextSafetyCheckDateTime = System.DateTime.Now.AddYears(1);
                }

                return localGasSafetyRecord.dtNextSafetyCheckDateTime;
            }
            set
            {
                if (localGasSafetyRecord.dtNextSafetyCheckDateTime != value)
                {
                    localGasSafetyRecord.dtNextSafetyCheckDateTime = value;
                    RaisePropertyChanged(nameof(dtNextSafetyCheckDateTime));
                }
            }
        }

        /// <summary>
        /// Drives Next on the report title page through CheckGasSafetyRecordTitleIsValid. That
        /// check uses IsNullOrEmpty, so a title made only of spaces passes.
        /// </summary>
        public string sGasSafetyRecordTitle
        {
            get
            {
                return localGasSafetyRecord.sGasSafetyRecordTitle;
            }
            set
            {
                if (localGasSafetyRecord.sGasSafetyRecordTitle != value)
                {
                    localGasSafetyRecord.sGasSafetyRecordTitle = value;
                    RaisePropertyChanged(nameof(sGasSafetyRecordTitle));

                    bNextButtonEnabled = CheckGasSafetyRecordTitleIsValid();
                }
            }
        }

        private bool CheckGasSafetyRecordTitleIsValid()
        {
            if (string.IsNullOrEmpty(sGasSafetyRecordTitle))
            {
                return false;
            }

            return true;
        }

        // Sign Off Details Start
        public string sReceivedByName
        {
            // The name and signature setters recompute Save rather than Next, because the sign-off
            // page is the last one and finishes with Save.
            get
            {
                return localGasSafetyRecord.sReceivedByName;
            }
            set
            {
                if (localGasSafetyRecord.sReceivedByName != value)
                {
                    localGasSafetyRecord.sReceivedByName = value;
                    RaisePropertyChanged(nameof(sReceivedByName));

                    bSaveButtonEnabled = CheckSignOffDetailsAreValid();
                }
            }
        }
        /// <summary>
        /// Holds the signature as JSON written by SaveLocalReceivedBySignatureData, and is read
        /// back only on entering the sign-off page. The validity check ignores this text, so a
        /// stored signature counts only after its points have been pushed back into the pad.
        /// </summary>
        public string sReceivedBySignatureData
        {
            get
            {
                return localGasSafetyRecord.sReceivedBySignatureData;
            }
            set
            {
                if (localGasSafetyRecord.sReceivedBySignatureData != value)
                {
                    localGasSafetyRecord.sReceivedBySignatureData = value;
                    RaisePropertyChanged(nameof(sReceivedBySignatureData));

                    bSaveButtonEnabled = CheckSignOffDetailsAreValid();
                }
            }
        }

        /// <summary>
        /// Drawing on or clearing the pad changes no bound property. These two commands are
        /// therefore what re-run the sign-off check and keep Save in step with the pad.
        /// </summary>
        public RelayCommand OnStrokeCompleted
        {
            get
            {
                return new RelayCommand(() =>
                {
                    bSaveButtonEnabled = CheckSignOffDetailsAreValid();
                });
            }
        }
        public RelayCommand OnClearedClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    bSaveButtonEnabled = CheckSignOffDetailsAreValid();
                });
            }
        }

        private bool CheckSignOffDetailsAreValid()
        {
            // The points list comes from the live page view, not from sReceivedBySignatureData, so
            // validity reflects what is drawn now. If viewModelPage is null, pointsList is null
            // and is treated as having no points.
            var pointsList = viewModelPage?.GetSignaturePoints().ToList();

            // Example: a typed name with an empty pad gives a Count of 0 and returns false; the
            // same name with any stroke drawn returns true.
            if (string.IsNullOrEmpty(sReceivedByName) ||
                ((pointsList?.Count ?? 0) == 0))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Working holder for the signature. It is replaced on entering the sign-off page, either
        /// from the stored JSON or fresh, and filled from the pad just before serialising.
        /// </summary>
        public SignatureModel signatureDataSignedOff = new SignatureModel();
        /// <summary>
        /// Acts only while the sign-off page is current, because the points must come from the pad
        /// on that page. Called from any other page, it leaves sReceivedBySignatureData as it was.
        /// Reading Children[5] assumes all six pages have been added.
        /// </summary>
        public void SaveLocalReceivedBySignatureData()
        {
            if (carouselPages.CurrentPage == carouselPages.Children[5])
            {
                // 1 = Rect and point array signature transform 
                // 2 = byte[] conversion signature format
                signatureDataSignedOff.iSignatureVersion = 1;

                // Save the Signature after getting the points array
                signatureDataSignedOff.pointsArray = viewModelPage?.GetSignaturePoints().ToList();
                // Without a page, a default Rectangle is stored instead of null, so the serialised
                // object always carries a box value.
                signatureDataSignedOff.rectSignatureBox = viewModelPage?.GetSignatureBoxRect() ?? new Rectangle();

                // Clearing first makes the next assignment count as a change even when the new
                // JSON equals the stored text. The notification and the sign-off check then run
                // again.
                sReceivedBySignatureData = "";
                sReceivedBySignatureData = JsonConvert.SerializeObject(signatureDataSignedOff);
            }
        }

        /// <summary>
        /// Built on first read and cached in _PassFailNAList: one Description() string per enum
        /// value in declaration order, with NOTSET left out so it can't be picked. The other option
        /// lists below follow the same lazy pattern.
        /// </summary>
        public List<string> PassFailNAList
        {
            get
            {
                if (_PassFailNAList is null)
                {
                    _PassFailNAList = new List<string>();

                    foreach (PASSFAILNA enumItem in Enum.GetValues(typeof(PASSFAILNA)))
                    {
                        if (enumItem != PASSFAILNA.NOTSET)
                        {
                            _PassFailNAList.Add(enumItem.Description());
                        }
                    }
                }
                return _PassFailNAList;
            }
        }
        public List<string> PassFailList
        {
            get
            {
                if (_PassFailList is null)
                {
                    _PassFailList = new List<string>();

                    foreach (PASSFAIL enumItem in Enum.GetValues(typeof(PASSFAIL)))
                    {
                        if (enumItem != PASSFAIL.NOTSET)
                        {
                            _PassFailList.Add(enumItem.Description());
                        }
                    }
                }
                return _PassFailList;
            }
        }
        public List<string> YesNoNAList
        {
            get
            {
                if (_YesNoNAList is null)
                {
                    _YesNoNAList = new List<string>();

                    foreach (YESNONA enumItem in Enum.GetValues(typeof(YESNONA)))
                    {
                        if (enumItem != YESNONA.NOTSET)
                        {
                            _YesNoNAList.Add(enumItem.Description());
                        }
                    }
                }
                return _YesNoNAList;
            }
        }
        public List<string> YesNoList
        {
            get
            {
                if (_YesNoList is null)
                {
                    _YesNoList = new List<string>();

                    foreach (YESNO enumItem in Enum.GetValues(typeof(YESNO)))
                    {
                        if (enumItem != YESNO.NOTSET)
                        {
                            _YesNoList.Add(enumItem.Description());
                        }
                    }
                }
                return _YesNoList;
            }
        }
        /// <summary>
        /// Unlike the other lists, this one has no NOTSET filter, so every LANDLORDSADDRESSTYPE
        /// value appears.
        /// </summary>
        public List<string> LandlordsAddressTypeList
        {
            get
            {
                if (_LandlordsAddressTypeList is null)
                {
                    _LandlordsAddressTypeList = new List<string>();

                    foreach (LANDLORDSADDRESSTYPE enumItem in Enum.GetValues(typeof(LANDLORDSADDRESSTYPE)))
                    {
                        _LandlordsAddressTypeList.Add(enumItem.Description());
                    }
                }
                return _LandlordsAddressTypeList;
            }
        }

        #endregion "Bindings"

        #region "Private Variables"
        /// <summary>
        /// Caches for the option lists; null means the list has not been built yet.
        /// </summary>
        private List<string> _PassFailNAList = null;
        private List<string> _PassFailList = null;
        private List<string> _YesNoNAList = null;
        private List<string> _YesNoList = null;
        private List<string> _LandlordsAddressTypeList = null;
        #endregion

        /// <summary>
        /// Unregistering and re-registering the type in SimpleIoc drops the cached instance, so the
        /// next resolve builds a new view model with empty state instead of returning this one with
        /// its record. Cleanup then runs on this instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<GasSafetyRecordViewModel>();
            SimpleIoc.Default.Register<GasSafetyRecordViewModel>();
            Cleanup();
        }

        /// <summary>
        /// Passes null to the base constructor and subscribes to two messages. Each handler
        /// compares the Notification string exactly and ignores any other text.
        /// </summary>
        public GasSafetyRecordViewModel(DorviRen.Navigation.INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base(null)
        {
            _navigationService = navigationService ??
                throw new ArgumentNullException("navigationService");

            _userDialogs = userDialogs;

            Messenger.Default.Register<NotificationMessage<GasSafetyRecordModel>>(
            this, (message) => // gasSafetyRecord
            {
                // A new record clears the saved flag, so leaving without pressing Save brings up
                // the save prompt. The button flags are not recomputed in either branch; they are
                // set when the carousel is initialised or a page is entered.
                if (message.Notification == "GasSafetyRecordViewModel-newGasSafetyRecord")
                {
                    CreateOrEditType = CREATEOREDITTYPE.CREATE;
                    bGasSafetyRecordSaved = false;

                    // New with new ObservableCollection
                    // The received record is used directly rather than copied, so edits made here
                    // also change the sender's object.
                    localGasSafetyRecord = message.Content;

                    // Clear the details as all gsr have been previously populated with data from Appliance Record
                    localGasSafetyRecord.ClearSetDetails(App.SelectedJobDetails);

                    RefreshScreenData();
                }
                else if (message.Notification == "GasSafetyRecordViewModel-editGasSafetyRecord")
                {
                    // Edit overwrites the stored company and engineer details from
                    // App.SettingsData, and the customer details from App.SelectedJobDetails. A
                    // saved edit therefore carries the current settings rather than those captured
                    // when the record was made. These writes go straight to the model and raise no
                    // notifications.
                    CreateOrEditType = CREATEOREDITTYPE.EDIT;
                    bGasSafetyRecordSaved = false;

                    localGasSafetyRecord = message.Content;

                    // As Some data is directly linked from User and Job, we should get that data to replace the data holding variables in the GSR
                    localGasSafetyRecord.sCompanyName = App.SettingsData.sCompanyName;
                    localGasSafetyRecord.sCompanyAddress1 = App.SettingsData.sCompanyAddress1;
                    localGasSafetyRecord.sCompanyAddress2 = App.SettingsData.sCompanyAddress2;
                    localGasSafetyRecord.sCompanyTown = App.SettingsData.sCompanyTown;
                    localGasSafetyRecord.sCompanyCounty = App.SettingsData.sCompanyCounty;
                    localGasSafetyRecord.sCompanyPostcode = App.SettingsData.sCompanyPostcode;
                    localGasSafetyRecord.sCompanyCountry = App.SettingsData.sCompanyCountry;
                    localGasSafetyRecord.sCompanyPhoneNumber = App.SettingsData.sCompanyPhoneNumber;
                    localGasSafetyRecord.sCompanyEmails = App.SettingsData.sCompanyEmails;

                    localGasSafetyRecord.sEngineerName = App.SettingsData.sEngineerName;
                    localGasSafetyRecord.sEngineerPhoneNumber = App.SettingsData.sEngineerPhoneNumber;
                    localGasSafetyRecord.sEngineerGasSafeRegNo = App.SettingsData.sEngineerGasSafeRegNo;
                    localGasSafetyRecord.sEngineerIDCardNo = App.SettingsData.sEngineerIDCardNo;
                    localGasSafetyRecord.sEngineerSignatureData = App.SettingsData.sEngineerSignatureData;

                    localGasSafetyRecord.sCustomerName = App.SelectedJobDetails.sCustomerName;
                    localGasSafetyRecord.sCustomerAddress1 = App.SelectedJobDetails.sCustomerAddress1;
                    localGasSafetyRecord.sCustomerAddress2 = App.SelectedJobDetails.sCustomerAddress2;
                    localGasSafetyRecord.sCustomerTown = App.SelectedJobDetails.sCustomerTown;
                    localGasSafetyRecord.sCustomerCounty = App.SelectedJobDetails.sCustomerCounty;
                    localGasSafetyRecord.sCustomerPostcode = App.SelectedJobDetails.sCustomerPostcode;
                    localGasSafetyRecord.sCustomerCountry = App.SelectedJobDetails.sCustomerCountry;
                    localGasSafetyRecord.sCustomerPhoneNumber = App.SelectedJobDetails.sCustomerPhoneNumber;
                    localGasSafetyRecord.sCustomerEmails = App.SelectedJobDetails.sCustomerEmails;


                    // Needed after the model swap so every bound view reads from the newly
                    // received record.
                    RefreshScreenData();
                }
            });


            // The inspection editor hands its result back here, and AddUpdateApplianceInspections
            // merges it by guidItemID.
            Messenger.Default.Register<NotificationMessage<ApplianceInspectionModel>>(
                            this, (message) =>
                            {
                                if (message.Notification == "GasSafetyRecordViewModel-currentApplianceInspection")
                                {
                                    AddUpdateApplianceInspections(message.Content);
                                }
                            });
        }

        /// <summary>
        /// Matches on guidItemID. An unknown ID is appended; a known one is replaced at its index,
        /// keeping the list order. Example: with A and B in the list, an incoming B' carrying B's
        /// ID goes into position 1, leaving A, B'. Next is then set from the count, the same rule
        /// as the appliance page.
        /// </summary>
        public void AddUpdateApplianceInspections(ApplianceInspectionModel applianceInspectionModel)
        {
            var selectedApplianceInspection = localGasSafetyRecord.applianceInspections.Where(applianceInspection => applianceInspection.guidItemID == applianceInspectionModel.guidItemID).FirstOrDefault();

            if (selectedApplianceInspection is null)
            {
                localGasSafetyRecord.applianceInspections.Add(applianceInspectionModel);
            }
            else
            {
                int index = localGasSafetyRecord.applianceInspections.IndexOf(selectedApplianceInspection);

                if (index != -1)
                {
                    localGasSafetyRecord.applianceInspections[index] = applianceInspectionModel;
                }
            }

            RaisePropertyChanged("ApplianceInspections");

            if (ApplianceInspections.Count > 0)
            {
                bNextButtonEnabled = true;
            }
            else
            {
                bNextButtonEnabled = false;
            }
        }


        /// <summary>
        /// Run once, after carouselPages is assigned and before any navigation. The order of these
        /// Add calls fixes the indexes 0 to 5 that OnCurrentTabbedPageChanged,
        /// SaveLocalReceivedBySignatureData and the Previous command depend on. Each call appends
        /// six more pages.
        /// </summary>
        public void InitialiseCarouselPages()
        {
            carouselPages.Children.Add(new GasSafetyRecordAddressesContentPage());
            carouselPages.Children.Add(new GasSafetyRecordApplianceInspectionsContentPage());
            carouselPages.Children.Add(new GasSafetyRecordFinalChecksContentPage());
            carouselPages.Children.Add(new GasSafetyRecordNextSafetyCheckContentPage());
            carouselPages.Children.Add(new GasSafetyRecordReportTitleContentPage());
            carouselPages.Children.Add(new GasSafetyRecordSignOffContentPage());

            // Position 0 makes the addresses page current, and Next is then set from the address
            // check because that page is shown first.
            currentViewPosition = 0;

            bNextButtonEnabled = CheckLandlordsAddressIsValid();
        }

        /// <summary>
        /// Recomputes the flags for the page being entered, because bNextButtonEnabled is shared
        /// and still holds the previous page's result. Each branch applies the same rule as that
        /// page's setters. A page not found among the six children changes nothing.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            // Monitor the Pages tha have valid Next Buttons and assign them accordingly
            if (currentPage == carouselPages.Children[0])
            {
                bNextButtonEnabled = CheckLandlordsAddressIsValid();
            }
            else if (currentPage == carouselPages.Children[1])
            {
                if (ApplianceInspections.Count > 0)
                {
                    bNextButtonEnabled = true;
                }
                else
                {
                    bNextButtonEnabled = false;
                }
            }
            else if (currentPage == carouselPages.Children[2])
            {
                bNextButtonEnabled = CheckFinalChecksAreValid();
            }
            else if (currentPage == carouselPages.Children[3])
            {
                // No Next Button rule; Next is always allowed
                bNextButtonEnabled = true;
            }
            else if (currentPage == carouselPages.Children[4])
            {
                bNextButtonEnabled = CheckGasSafetyRecordTitleIsValid();
            }
            else if (currentPage == carouselPages.Children[5])
            {
                // Restores a previously saved signature into the pad. The stored JSON is parsed,
                // with a JSON null falling back to an empty SignatureModel, and its points are
                // pushed to the page before Save is checked. The order matters because the check
                // counts points read back from the page.
                bBusy = true;

                if (!string.IsNullOrEmpty(sReceivedBySignatureData))
                {
                    signatureDataSignedOff = JsonConvert.DeserializeObject<SignatureModel>(sReceivedBySignatureData) ?? new SignatureModel();
                }
                else
                {
                    signatureDataSignedOff = new SignatureModel();
                }

                viewModelPage?.SetSignaturePoints(signatureDataSignedOff.pointsArray);

                bBusy = false;

                bSaveButtonEnabled = CheckSignOffDetailsAreValid();
            }
        }

        /// <summary>
        /// Re-announces every record property each time the page appears, so bindings pick up a
        /// record that was replaced while the page was hidden.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            RefreshScreenData();
        }

        /// <summary>
        /// Raises a change for every record-backed property, used after localGasSafetyRecord is
        /// replaced. It leaves bNextButtonEnabled, bSaveButtonEnabled and the button colours alone.
        /// </summary>
        public void RefreshScreenData()
        {
            RaisePropertyChanged(nameof(sRecordID));
            RaisePropertyChanged(nameof(enumLandlordsAddressType));
            RaisePropertyChanged(nameof(sLandlordName));
            RaisePropertyChanged(nameof(sLandlordAddress1));
            RaisePropertyChanged(nameof(sLandlordAddress2));
            RaisePropertyChanged(nameof(sLandlordTown));
            RaisePropertyChanged(nameof(sLandlordCounty));
            RaisePropertyChanged(nameof(sLandlordPostcode));
            RaisePropertyChanged(nameof(sLandlordCountry));
            RaisePropertyChanged(nameof(sLandlordPhoneNumber));
            RaisePropertyChanged(nameof(sLandlordEmails));

            RaisePropertyChanged(nameof(ApplianceInspections));

            RaisePropertyChanged(nameof(enumOutcomeOfGasInstallationPipeworkVisualInspection));
            RaisePropertyChanged(nameof(enumOutcomeOfGasSupplyPipeworkVisualInspection));
            RaisePropertyChanged(nameof(enumOutcomeOfGasTightnessTest));
            RaisePropertyChanged(nameof(enumIsTheEmergencyControlValueAccessSatisfactory));
            RaisePropertyChanged(nameof(enumIsTheProtectiveEquipotentialBondingSatisfactory));
            RaisePropertyChanged(nameof(enumCOAlarmPresentAndWorking));
            RaisePropertyChanged(nameof(enumSmokeAlarmPresentAndWorking));
            RaisePropertyChanged(nameof(dtNextSafetyCheckDateTime));
            RaisePropertyChanged(nameof(sGasSafetyRecordTitle));
            RaisePropertyChanged(nameof(sReceivedByName));
            RaisePropertyChanged(nameof(sReceivedBySignatureData));




        }

        #region "Button Commands"
        /// <summary>
        /// Stops quietly if contacts permission isn't granted, and alerts when no contact is
        /// picked. The landlord name comes from the contact's company name, and only the first
        /// address, phone and email are used. Fields with no matching entry keep their current
        /// values. Each assignment runs its setter, so Next is re-evaluated as fields fill. Any
        /// exception ends the command silently, leaving the fields filled so far in place.
        /// </summary>
        public RelayCommand OnSelectContactButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    try
                    {
                        PermissionStatus status = await PermissionsHelper.CheckAndRequestContactsPermission();

                        if (status != PermissionStatus.Granted)
                        {
                            return;
                        }

                        DeviceContact selectedContact = null;

                        selectedContact = await ContactsHelper.PickDeviceContact();

                        if (selectedContact is null)
                        {
                            await _userDialogs.AlertAsync("No Contact selected", "OK");
                            return;
                        }

                        //Model Data uses Contact
                        sLandlordName = selectedContact?.CompanyName;

                        if (selectedContact.Addresses.Count > 0)
                        {
                            sLandlordAddress1 = selectedContact?.Addresses[0].Street;
                            sLandlordAddress2 = selectedContact?.Addresses[0].Neighborhood;
                            sLandlordTown = selectedContact?.Addresses[0].City;
                            sLandlordCounty = selectedContact?.Addresses[0].Region;
                            sLandlordPostcode = selectedContact?.Addresses[0].Postcode;
                            sLandlordCountry = selectedContact?.Addresses[0].Country;
                        }

                        if (selectedContact.Phones.Count > 0)
                        {
                            sLandlordPhoneNumber = selectedContact?.Phones[0].PhoneNumber;
                        }

                        if (selectedContact.Emails.Count > 0)
                        {
                            sLandlordEmails = selectedContact?.Emails[0].EmailAddress;
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }


        public RelayCommand OnPreviousButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (!bPreviousButtonEnabled)
                    {
                        return;
                    }

                    // Save SignatureData if reverting back from Signature Page
                    if (currentViewPosition is 5)
                    {
                        // Leaving the sign-off page backwards serialises the pad first. Otherwise
                        // the drawn points would not be stored, and re-entering the page would
                        // restore the older JSON or nothing.
                        SaveLocalReceivedBySignatureData();
                    }

                    currentViewPosition--;
                });
            }
        }



        public RelayCommand OnNextButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (!bNextButtonEnabled)
                    {
                        return;
                    }

                    // Moves one page forward when the current page's check allows it. From the
                    // last page the position setter rejects index 6, so nothing happens.
                    currentViewPosition++;
                });
            }
        }
        /// <summary>
        /// Both incoming-record messages reset it to false, and SaveGasSafetyRecordData sets it
        /// true. The exit flow reads it to decide whether to prompt.
        /// </summary>
        public bool bGasSafetyRecordSaved = false; // Used to determine if Record has been saved. Always used for new record
        /// <summary>
        /// Saves, then leaves through the normal exit path. The saved flag is already true, so no
        /// prompt appears and the wizard goes back one page.
        /// </summary>
        public RelayCommand OnSaveButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (!bSaveButtonEnabled)
                    {
                        return;
                    }

                    SaveGasSafetyRecordData();

                    OnBackButtonClicked();
                });
            }
        }

        /// <summary>
        /// The steps run in this order: assign an ID and persist the settings counter, serialise
        /// the signature from the pad, set the timestamps, and only then hand the record to the
        /// database. Only an ID exactly equal to the empty string triggers numbering; any other ID
        /// is kept.
        /// </summary>
        public void SaveGasSafetyRecordData()
        {
            // New Record creates a new GSR ID
            if (localGasSafetyRecord.sRecordID == "")
            {
                // The counter is incremented before formatting so IDs start at 1; with a count of
                // 41 the next record becomes "OBDELIA-LGSR-A-000042". D6 pads to six digits and
                // simply grows longer past 999999.
                App.SettingsData.iGasSafetyRecordIDCount++;
                localGasSafetyRecord.sRecordID =
                    "OBDELIA-LGSR-A-" + String.Format("{0:D6}", App.SettingsData.iGasSafetyRecordIDCount);

                // Writes the updated counter back so the next record continues from it. The
                // callback replaces App.SettingsData with the object the settings store passes
                // back.
                App.SettingsDB.SaveUpdateItem(App.SettingsData, (value) =>
                {
                    App.SettingsData = value;
                }); //Save SettingData with the updated count
            }

            // Serialises the pad only when the sign-off page is current. Saving from another page,
            // for example through the exit prompt, keeps the signature JSON already stored.
            SaveLocalReceivedBySignatureData();

            // All Appliance Records should have been added in associated context
            localGasSafetyRecord.dtSignOffDateTime = localGasSafetyRecord.dtLastEditedDateTime = System.DateTime.Now;
            // The sign-off and last-edited times share a single DateTime.Now read. The callback
            // replaces localGasSafetyRecord with the object the database passes back, without
            // raising property changes.
            App.GasSafetyRecordsDB.SaveUpdateItem(localGasSafetyRecord, (value) =>
            {
                localGasSafetyRecord = value;
            });

            // Set right after SaveUpdateItem is called, so a later exit skips the save prompt.
            bGasSafetyRecordSaved = true;
        }

        public override void OnBackButtonClicked()
        {
            // Runs the base handling first, then the save prompt and exit. The exit work sits in
            // an async void method, so this call returns before the prompt is answered.
            base.OnBackButtonClicked();

            CheckIfUserWantstoSaveBeforeExitAndExit();
        }

        private async void CheckIfUserWantstoSaveBeforeExitAndExit()
        {
            // Prompts only while the record is unsaved since the last incoming message, with Save
            // wording for a new record and Update wording for an edit. Answering No writes nothing
            // to the database, but the in-memory record keeps the edits already made through the
            // bindings.
            if (_createOrEditType is CREATEOREDITTYPE.CREATE &&
                !bGasSafetyRecordSaved)
            {
                var result = await _userDialogs.ConfirmAsync("Save 'Gas Safety Record' before exiting?", "Exit", "Yes", "No");
                if (result)
                {
                    SaveGasSafetyRecordData();
                }
            }
            else if (_createOrEditType is CREATEOREDITTYPE.EDIT &&
                !bGasSafetyRecordSaved)
            {
                var result = await _userDialogs.ConfirmAsync("Update 'Gas Safety Record' before exiting?", "Exit", "Yes", "No");
                if (result)
                {
                    SaveGasSafetyRecordData();
                }
            }

            // Reached after either answer and in the already-saved case, so every exit goes back
            // exactly one page.
            await _navigationService.GoBackXPagesAsync(1);
        }
        #endregion "Button Commands"
    }
}
