/*
 * Shows one gas safety record read-only and lets the user email or share it as a PDF. A messenger
 * handler receives the record together with a notification naming the mode: open job, closed job
 * or sign-off job. It stores both and calls RefreshScreenData. Nearly every bound property is
 * computed from currentGasSafetyRecord or enumReportViewType, so the view sees new values only
 * through that bulk refresh. Email and Share both run SendReport, which renders the record to a
 * temporary PDF in the cache directory and passes it to the email composer or the share sheet.
 * Going back deletes the temporary files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using PdfSharp.Pdf;
using DorviRen.Helpers;
using DorviRen.Interfaces;
using DorviRen.Navigation;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{

    public class ViewGasSafetyRecordViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty model so bindings have something to read before any message arrives.
        /// The messenger handler replaces the whole object, and assigning it raises no
        /// notification, so RefreshScreenData must run afterwards.
        /// </summary>
        public GasSafetyRecordModel currentGasSafetyRecord = new GasSafetyRecordModel();

        readonly INavigationServiceOBDELIA _navigationService;
        readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Lists the same characters as invalidChars. SaveTempPDFFile strips those characters from
        /// the record ID before using it as a file name.
        /// </summary>
        public string sCannotContain = "Name cannot contain * $ \\ / ? > < : \" |";
        public char[] invalidChars = { '*', '$', '\\', '/', '?', '>', '<', ':', '\"', '|' };

        /// <summary>
        /// A plain auto-property with no change notification, so the messenger handler raises
        /// sPageTitle by hand after setting it.
        /// </summary>
        public string sPageTitle { get; set; } = "";

        #region Public Properties	

        REPORTVIEWTYPE _enumReportViewType;

        /// <summary>
        /// Only OPENJOB gets "Delete". OnDeleteOrBackButtonClicked makes the same test, so the
        /// caption and the action stay matched.
        /// </summary>
        public string sDeleteOrBackTitle
        {
            get
            {
                if (enumReportViewType == REPORTVIEWTYPE.OPENJOB)
                {
                    return "Delete";
                }
                else
                {
                    return "< Back";
                }
            }
        }
        public string sEditTitle { get { return "Edit"; } }

        /// <summary>
        /// Save is shown only for NEWTESTINGREADING, and only when jobs are enabled in settings.
        /// </summary>
        public bool bSaveButtonVisible { get { if (enumReportViewType == REPORTVIEWTYPE.NEWTESTINGREADING && App.SettingsData.bJobsEnabled) { return true; } else { return false; } } }
        /// <summary>
        /// In NEWTESTINGREADING, the button shown by bDeleteButtonVisible is captioned "&lt; Back" and
        /// goes back rather than deleting.
        /// </summary>
        public bool bEditButtonVisible { get { if (enumReportViewType == REPORTVIEWTYPE.NEWTESTINGREADING || enumReportViewType == REPORTVIEWTYPE.OPENJOB) { return true; } else { return false; } } }
        /// <summary>
        /// Uses the same two modes as bEditButtonVisible. In CLOSEDJOB and SIGNOFFJOB the edit and
        /// delete buttons are both hidden, and the email and share column properties below widen
        /// those buttons to fill the row.
        /// </summary>
        public bool bDeleteButtonVisible { get { if (enumReportViewType == REPORTVIEWTYPE.NEWTESTINGREADING || enumReportViewType == REPORTVIEWTYPE.OPENJOB) { return true; } else { return false; } } }

        /// <summary>
        /// Set notifies only this property. Getters that depend on the mode, such as
        /// sDeleteOrBackTitle or the visibility flags, update only when RefreshScreenData raises
        /// them.
        /// </summary>
        public REPORTVIEWTYPE enumReportViewType
        {
            get => _enumReportViewType;
            set => Set(ref _enumReportViewType, value);
        }

        /// <summary>
        /// The four column and span properties test the same two modes. CLOSEDJOB or SIGNOFFJOB
        /// gives column 0 with span 2. Every other mode, OPENJOB included, gives column 1 with span
        /// 1.
        /// </summary>
        public int iEmailButtonColumn
        {
            get
            {
                if (enumReportViewType == REPORTVIEWTYPE.CLOSEDJOB || enumReportViewType == REPORTVIEWTYPE.SIGNOFFJOB) { return 0; }
                return 1;
            }
        }
        public int iShareButtonColumn
        {
            get
            {
                if (enumReportViewType == REPORTVIEWTYPE.CLOSEDJOB || enumReportViewType == REPORTVIEWTYPE.SIGNOFFJOB) { return 0; }
                return 1;
            }
        }

        public int iEmailButtonColumnSpan
        {
            get
            {
                if (enumReportViewType == REPORTVIEWTYPE.CLOSEDJOB || enumReportViewType == REPORTVIEWTYPE.SIGNOFFJOB) { return 2; }
                return 1;
            }
        }
        public int iShareButtonColumnSpan
        {
            get
            {
                if (enumReportViewType == REPORTVIEWTYPE.CLOSEDJOB || enumReportViewType == REPORTVIEWTYPE.SIGNOFFJOB) { return 2; }
                return 1;
            }
        }

        /// <summary>
        /// Compares the platform name as a string. Any platform other than "iOS", Android included,
        /// gets the Android padding.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == "iOS" ) { return AppResources.TPIiOSMainGridPadding(); }
                return AppResources.OBDELIAAndroidMainGridPadding();
            }
        }

        /// <summary>
        /// iOS gets no extra space below the buttons. Other platforms get App.ScaleSize(10).
        /// </summary>
        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == "iOS" ) { return 0; }
                return App.ScaleSize(10);
            }
        }

        /// <summary>
        /// Every size here passes a fixed base value through App.ScaleSize, so the layout scales
        /// with the device. RefreshScreenData never raises these properties, so they are read when
        /// the view binds.
        /// </summary>
        public GridLength gridLengthMainTitle { get => new GridLength(App.ScaleSize(55)); }

        public int iMainTitleFontSize { get => App.ScaleSize(12); }
        public int iSubTitleFontSize { get => App.ScaleSize(10); }
        public int iTextFontSize { get => App.ScaleSize(9); }
        public int iButtonFontSize { get => App.ScaleSize(10); }
        public int iMargin { get => App.ScaleSize(4); }
        public int iPadding { get => App.ScaleSize(15); }
        public int iCornerRadius { get => App.ScaleSize(15); }
        public int iBorderWidth { get => App.ScaleSize(1); }

        /// <summary>
        /// Writes straight through to the model, and raises a change only when the new value
        /// differs.
        /// </summary>
        public string sGasSafetyRecordTitle
        {
            get
            {
                return currentGasSafetyRecord.sGasSafetyRecordTitle;
            }
            set
            {
                if (currentGasSafetyRecord.sGasSafetyRecordTitle != value)
                {
                    currentGasSafetyRecord.sGasSafetyRecordTitle = value;
                    RaisePropertyChanged(() => sGasSafetyRecordTitle);
                }
            }
        }

        public string sCompanyDetailsTitle { get => "Company Details"; }

        /// <summary>
        /// The company and address getters turn a null model field into "", so a missing value
        /// shows as a blank label rather than failing.
        /// </summary>
        public string sCompanyName { get => currentGasSafetyRecord.sCompanyName ?? ""; }

        public string sCompanyAddress1 { get => currentGasSafetyRecord.sCompanyAddress1 ?? ""; }

        public string sCompanyAddress2 { get => currentGasSafetyRecord.sCompanyAddress2 ?? ""; }

        public string sCompanyTown { get => currentGasSafetyRecord.sCompanyTown ?? ""; }

        public string sCompanyCounty { get => currentGasSafetyRecord.sCompanyCounty ?? ""; }

        public string sCompanyPostcode { get => currentGasSafetyRecord.sCompanyPostcode ?? ""; }

        public string sCompanyCountry { get => currentGasSafetyRecord.sCompanyCountry ?? ""; }

        /// <summary>
        /// Reads the model's sCompanyPhoneNumber field.
        /// </summary>
        public string sCompanyContactNo { get => currentGasSafetyRecord.sCompanyPhoneNumber ?? ""; }

        /// <summary>
        /// Takes the logo from app settings, not from the record. The stream factory builds a new
        /// MemoryStream each time the image source opens it. When no logo bytes are stored, it
        /// returns null and no image is shown.
        /// </summary>
        public ImageSource imageCompanyLogoPng
        {
            get
            {
                var byteArray = App.SettingsData.byteArrayCompanyLogoPng;
                if (byteArray != null)
                {
                    return ImageSource.FromStream(() => new MemoryStream(byteArray));
                }
                else
                {
                    return null;
                }
            }
        }

        public string sEngineerDetailsTitle { get => "Engineer Details"; }

        /// <summary>
        /// Joins a fixed prefix to the model value. A null value yields the prefix alone, for
        /// example "Name: ".
        /// </summary>
        public string sEngineerName { get => "Name: " + currentGasSafetyRecord.sEngineerName; }

        public string sGasSafeRegisterNo { get => "Gas Safe Reg No: " + currentGasSafetyRecord.sEngineerGasSafeRegNo; }

        public string sIDCardNo { get => "ID Card No: " + currentGasSafetyRecord.sEngineerIDCardNo; }


        /// <summary>
        /// Joins the prefix to the model's sRecordID. SaveTempPDFFile may later remove characters
        /// from that ID.
        /// </summary>
        public string sRecordIDTitleAndValue { get => "Record ID: " + currentGasSafetyRecord.sRecordID; }



        public string sInspectionAddressTitle { get => "Inspection Address"; }

        public string sInspectionAddressName { get => currentGasSafetyRecord.sCustomerName ?? ""; }

        public string sInspectionAddressAddress1 { get => currentGasSafetyRecord.sCustomerAddress1 ?? ""; }

        public string sInspectionAddressAddress2 { get => currentGasSafetyRecord.sCustomerAddress2 ?? ""; }

        public string sInspectionAddressTown { get => currentGasSafetyRecord.sCustomerTown ?? ""; }

        /// <summary>
        /// Prefixes a space instead of using ?? "". A null county therefore shows as " ", and
        /// "Kent" as " Kent".
        /// </summary>
        public string sInspectionAddressCounty { get => " " + currentGasSafetyRecord.sCustomerCounty; }

        public string sInspectionAddressPostcode { get => currentGasSafetyRecord.sCustomerPostcode ?? ""; }

        public string sInspectionAddressCountry { get => currentGasSafetyRecord.sCustomerCountry ?? ""; }

        public string sInspectionAddressContactNo { get => currentGasSafetyRecord.sCustomerPhoneNumber ?? ""; }

        public string sLandlordDetailsTitle { get => "Agent/Landlord Details\r\n(if different)"; }

        public string sLandlordName { get => currentGasSafetyRecord.sLandlordName ?? ""; }

        public string sLandlordAddress1 { get => currentGasSafetyRecord.sLandlordAddress1 ?? ""; }

        public string sLandlordAddress2 { get => currentGasSafetyRecord.sLandlordAddress2 ?? ""; }

        public string sLandlordTown { get => currentGasSafetyRecord.sLandlordTown ?? ""; }

        public string sLandlordCounty { get => currentGasSafetyRecord.sLandlordCounty ?? ""; }

        public string sLandlordPostcode { get => currentGasSafetyRecord.sLandlordPostcode ?? ""; }

        /// <summary>
        /// Like sInspectionAddressCounty, this prefixes a space, so a null country shows as " ".
        /// </summary>
        public string sLandlordCountry { get => " " + currentGasSafetyRecord.sLandlordCountry; }

        public string sLandlordContactNo { get => currentGasSafetyRecord.sLandlordPhoneNumber ?? ""; }

        /// <summary>
        /// Exposes the model's own collection object. The setter replaces the collection on the
        /// model and raises a change only when the reference differs.
        /// </summary>
        public ObservableCollection<ApplianceInspectionModel> ApplianceInspections
        {
            get
            {
                return currentGasSafetyRecord.applianceInspections;
            }
            set
            {
                if (currentGasSafetyRecord.applianceInspections != value)
                {
                    currentGasSafetyRecord.applianceInspections = value;
                    RaisePropertyChanged(() => ApplianceInspections);
                }
            }
        }

        public string sFinalChecksTitle { get => "FINAL CHECKS"; }

        /// <summary>
        /// Each final-check line joins a fixed question to the Description() text of the model's
        /// enum value.
        /// </summary>
        public string sOutcomeOfGasInstallationPipeworkVisualInspection { get => "Outcome of gas installation pipework visual inspection: " + currentGasSafetyRecord.enumOutcomeOfGasInstallationPipeworkVisualInspection.Description(); }

        public string sOutcomeOfGasSupplyPipeworkVisualInspection { get => "Outcome of gas supply pipework visual inspection: " + currentGasSafetyRecord.enumOutcomeOfGasSupplyPipeworkVisualInspection.Description(); }

        public string sOutcomeOfGasTightnessTest { get => "Outcome of gas tightness test: " + currentGasSafetyRecord.enumOutcomeOfGasTightnessTest.Description(); }

        public string sIsTheEmergencyControlValueAccessSatisfactory { get => "Is the Emergency Control Value access satisfactory: " + currentGasSafetyRecord.enumIsTheEmergencyControlValueAccessSatisfactory.Description(); }

        public string sIsTheProtectiveEquipotentialBondingSatisfactory { get => "Is the Protective Equipotential bonding satisfactory: " + currentGasSafetyRecord.enumIsTheProtectiveEquipotentialBondingSatisfactory.Description(); }

        public string sCOAlarmPresentAndWorking { get => "CO alarm present & working: " + currentGasSafetyRecord.enumCOAlarmPresentAndWorking.Description(); }

        public string sSmokeAlarmPresentAndWorking { get => "Smoke alarm present & working: " + currentGasSafetyRecord.enumSmokeAlarmPresentAndWorking.Description(); }

        /// <summary>
        /// The raw enum values are exposed next to the text versions, read straight from the model
        /// without conversion.
        /// </summary>
        public PASSFAILNA enumOutcomeOfGasInstallationPipeworkVisualInspection { get => currentGasSafetyRecord.enumOutcomeOfGasInstallationPipeworkVisualInspection; }

        public PASSFAILNA enumOutcomeOfGasSupplyPipeworkVisualInspection { get => currentGasSafetyRecord.enumOutcomeOfGasSupplyPipeworkVisualInspection; }

        public PASSFAILNA enumOutcomeOfGasTightnessTest { get => currentGasSafetyRecord.enumOutcomeOfGasTightnessTest; }

        public YESNO enumIsTheEmergencyControlValueAccessSatisfactory { get => currentGasSafetyRecord.enumIsTheEmergencyControlValueAccessSatisfactory; }

        public YESNO enumIsTheProtectiveEquipotentialBondingSatisfactory { get => currentGasSafetyRecord.enumIsTheProtectiveEquipotentialBondingSatisfactory; }

        public YESNONA enumCOAlarmPresentAndWorking { get => currentGasSafetyRecord.enumCOAlarmPresentAndWorking; }

        public YESNONA enumSmokeAlarmPresentAndWorking { get => currentGasSafetyRecord.enumSmokeAlarmPresentAndWorking; }


        /// <summary>
        /// DateTime.MinValue means no date was set, and the title then ends with "NEXT SAFETY
        /// CHECK: ". A set date is added with ToLongDateString, which follows the current culture.
        /// </summary>
        public string sNextSafetyCheckTitle
        {
            get
            {
                string titleDate = "NEXT SAFETY CHECK: ";
                if (currentGasSafetyRecord.dtNextSafetyCheckDateTime != DateTime.MinValue)
                {
                    titleDate += currentGasSafetyRecord.dtNextSafetyCheckDateTime.ToLongDateString();
                }
                return titleDate;
            }
        }

        /// <summary>
        /// Uses the same unset-date rule as sNextSafetyCheckTitle, applied to dtSignOffDateTime.
        /// </summary>
        public string sSignOffTitleAndDate
        {
            get
            {
                string titleDate = "SIGN OFF: ";
                if (currentGasSafetyRecord.dtSignOffDateTime != DateTime.MinValue)
                {
                    titleDate += currentGasSafetyRecord.dtSignOffDateTime.ToLongDateString();
                }
                return titleDate;
            }
        }
        public string sReceivedByName { get => "Received By: " + currentGasSafetyRecord.sReceivedByName; }

        /// <summary>
        /// The issuer shown is the record's engineer name.
        /// </summary>
        public string sIssuedByName { get => "Issued By: " + currentGasSafetyRecord.sEngineerName; }


        public string sRecordIDTitle { get => "RecordID:"; }
        public string sEmailTitle { get => "Email"; }
        public string sShareTitle { get => "Share"; }


        /// <summary>
        /// Writes through to the model. SaveTempPDFFile changes the model's sRecordID directly,
        /// bypassing this setter, so no change is raised then.
        /// </summary>
        public string sRecordID
        {
            get
            {
                return currentGasSafetyRecord.sRecordID;
            }
            set
            {
                if (currentGasSafetyRecord.sRecordID != value)
                {
                    currentGasSafetyRecord.sRecordID = value;
                    RaisePropertyChanged(() => sRecordID);
                }
            }
        }

        /// <summary>
        /// Fixed for this screen. Its Description() is used as the page title and inside the email
        /// or share subject.
        /// </summary>
        public DEVICETYPE deviceType { get { return DEVICETYPE.GASSAFETYRECORD; } }


        public string sDeviceType { get => deviceType.Description(); }

        #endregion


        /// <summary>
        /// Replacing the SimpleIoc registration means a later lookup of this type builds a new
        /// instance instead of reusing this one, and its record and mode state.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<ViewGasSafetyRecordViewModel>();
            SimpleIoc.Default.Register<ViewGasSafetyRecordViewModel>();
            Cleanup();
        }


        /// <summary>
        /// The navigation service is required and throws when null. userDialogs is stored
        /// unchecked, and the delete confirmation and SendReport use it.
        /// </summary>
        public ViewGasSafetyRecordViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base()
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;

            // Listens for every NotificationMessage<GasSafetyRecordModel>, including the edit
            // message this class sends itself. Only the three notification strings below act. The
            // other strings are ignored.
            Messenger.Default.Register<NotificationMessage<GasSafetyRecordModel>>(this, async (message) =>
            {
                if (message.Notification == "ViewGasSafetyRecordPage-OpenJob")
                {
                    // The three branches differ only in the mode they set. The record is assigned
                    // before the mode so that, when RefreshScreenData raises every property, the
                    // getters read the new record in the new mode.
                    currentGasSafetyRecord = message.Content;
                    sPageTitle = deviceType.Description();
                    RaisePropertyChanged(() => sPageTitle);
                    enumReportViewType = REPORTVIEWTYPE.OPENJOB;
                    InitialiseForViewReport();
                }
                else if (message.Notification == "ViewGasSafetyRecordPage-ClosedJob")
                {
                    currentGasSafetyRecord = message.Content;
                    sPageTitle = deviceType.Description();
                    RaisePropertyChanged(() => sPageTitle);
                    enumReportViewType = REPORTVIEWTYPE.CLOSEDJOB;
                    InitialiseForViewReport();
                }
                else if (message.Notification == "ViewGasSafetyRecordPage-SignOffJob")
                {
                    currentGasSafetyRecord = message.Content;
                    sPageTitle = deviceType.Description();
                    RaisePropertyChanged(() => sPageTitle);
                    enumReportViewType = REPORTVIEWTYPE.SIGNOFFJOB;
                    InitialiseForViewReport();
                }
            });
        }


        /// <summary>
        /// Just runs RefreshScreenData after the messenger handler has stored the record and mode.
        /// </summary>
        public void InitialiseForViewReport()
        {
            RefreshScreenData();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Refreshing on each appearance means changes made to the same model object while the
            // page was hidden show up on return.
            RefreshScreenData();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Raises a change for each property the getters compute from the record or mode, since
        /// they have no backing fields that notify. A new bound property that depends on the record
        /// needs a line here, or the view keeps its first value. The logo, padding and size
        /// properties are not raised.
        /// </summary>
        public void RefreshScreenData()
        {
            RaisePropertyChanged(() => iEmailButtonColumn);
            RaisePropertyChanged(() => iShareButtonColumn);
            RaisePropertyChanged(() => iEmailButtonColumnSpan);
            RaisePropertyChanged(() => iShareButtonColumnSpan);

            RaisePropertyChanged(() => enumReportViewType);

            RaisePropertyChanged(() => sDeleteOrBackTitle);
            RaisePropertyChanged(() => bSaveButtonVisible);
            RaisePropertyChanged(() => bEditButtonVisible);
            RaisePropertyChanged(() => bDeleteButtonVisible);
            RaisePropertyChanged(() => sPageTitle);

            RaisePropertyChanged(() => sRecordID);
            RaisePropertyChanged(() => sRecordIDTitleAndValue);
            RaisePropertyChanged(() => sGasSafetyRecordTitle);

            RaisePropertyChanged(() => sCompanyName);
            RaisePropertyChanged(() => sCompanyAddress1);
            RaisePropertyChanged(() => sCompanyAddress2);
            RaisePropertyChanged(() => sCompanyTown);
            RaisePropertyChanged(() => sCompanyCounty);
            RaisePropertyChanged(() => sCompanyPostcode);
            RaisePropertyChanged(() => sCompanyCountry);
            RaisePropertyChanged(() => sCompanyContactNo);

            RaisePropertyChanged(() => sEngineerName);
            RaisePropertyChanged(() => sGasSafeRegisterNo);
            RaisePropertyChanged(() => sIDCardNo);

            RaisePropertyChanged(() => sInspectionAddressName);
            RaisePropertyChanged(() => sInspectionAddressAddress1);
            RaisePropertyChanged(() => sInspectionAddressAddress2);
            RaisePropertyChanged(() => sInspectionAddressTown);
            RaisePropertyChanged(() => sInspectionAddressCounty);
            RaisePropertyChanged(() => sInspectionAddressPostcode);
            RaisePropertyChanged(() => sInspectionAddressCountry);
            RaisePropertyChanged(() => sInspectionAddressContactNo);

            RaisePropertyChanged(() => sLandlordName);
            RaisePropertyChanged(() => sLandlordAddress1);
            RaisePropertyChanged(() => sLandlordAddress2);
            RaisePropertyChanged(() => sLandlordTown);
            RaisePropertyChanged(() => sLandlordCounty);
            RaisePropertyChanged(() => sLandlordPostcode);
            RaisePropertyChanged(() => sLandlordCountry);
            RaisePropertyChanged(() => sLandlordContactNo);

            RaisePropertyChanged(() => ApplianceInspections);

            RaisePropertyChanged(() => sOutcomeOfGasInstallationPipeworkVisualInspection);
            RaisePropertyChanged(() => sOutcomeOfGasSupplyPipeworkVisualInspection);
            RaisePropertyChanged(() => sOutcomeOfGasTightnessTest);
            RaisePropertyChanged(() => sIsTheEmergencyControlValueAccessSatisfactory);
            RaisePropertyChanged(() => sIsTheProtectiveEquipotentialBondingSatisfactory);
            RaisePropertyChanged(() => sCOAlarmPresentAndWorking);
            RaisePropertyChanged(() => sSmokeAlarmPresentAndWorking);

            RaisePropertyChanged(() => enumOutcomeOfGasInstallationPipeworkVisualInspection);
            RaisePropertyChanged(() => enumOutcomeOfGasSupplyPipeworkVisualInspection);
            RaisePropertyChanged(() => enumOutcomeOfGasTightnessTest);
            RaisePropertyChanged(() => enumIsTheEmergencyControlValueAccessSatisfactory);
            RaisePropertyChanged(() => enumIsTheProtectiveEquipotentialBondingSatisfactory);
            RaisePropertyChanged(() => enumCOAlarmPresentAndWorking);
            RaisePropertyChanged(() => enumSmokeAlarmPresentAndWorking);

            RaisePropertyChanged(() => sNextSafetyCheckTitle);
            RaisePropertyChanged(() => sSignOffTitleAndDate);
            RaisePropertyChanged(() => sReceivedByName);
            RaisePropertyChanged(() => sIssuedByName);
        }

        /// <summary>
        /// Hold the paths of the last generated attachments, with "" meaning none. SendReport sets
        /// the PDF path, and both paths are deleted on back and before each new send.
        /// </summary>
        private string sTempPDFFileToAttach = "";
        private string sTempCSVFileToAttach = "";
        /// <summary>
        /// Removes the temporary attachments, then pops one page. Both the delete flow and the back
        /// caption reuse this. Deleting a path that is already gone is harmless: DeleteTempFile
        /// swallows errors, and File.Delete does nothing for a missing file.
        /// </summary>
        public override async void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            if (sTempPDFFileToAttach != "")
            {
                DeleteTempFile(sTempPDFFileToAttach);
            }
            if (sTempCSVFileToAttach != "")
            {
                DeleteTempFile(sTempCSVFileToAttach);
            }
            await _navigationService.GoBackXPagesAsync(1);
        }

        /// <summary>
        /// A new RelayCommand is built on every read of the property.
        /// </summary>
        public RelayCommand OnEditButtonClicked { get { return new RelayCommand(EditButtonClicked); } }
        /// <summary>
        /// The record message is sent only after navigation finishes. It carries the same model
        /// object this page shows, not a copy.
        /// </summary>
        async void EditButtonClicked()
        {
            await _navigationService.NavigateToAsync("GasSafetyRecordParentCarouselPage", true);
            Messenger.Default.Send(new NotificationMessage<GasSafetyRecordModel>(currentGasSafetyRecord, "GasSafetyRecordViewModel-editGasSafetyRecord"));
        }


        /// <summary>
        /// Makes the same OPENJOB test as sDeleteOrBackTitle: delete in an open job, otherwise
        /// plain back navigation.
        /// </summary>
        public RelayCommand OnDeleteOrBackButtonClicked
        {
            get { return new RelayCommand(() =>
                    {
                    if (enumReportViewType == REPORTVIEWTYPE.OPENJOB)
                    {
                        DeleteGasSafetyRecordFromDBAndExit();
                    }
                    else
                    {
                        OnBackButtonClicked();
                    }
                }         
            ); }
        }
        /// <summary>
        /// Checks the mode again and asks for confirmation. On "No" nothing happens and the page
        /// stays open. On "Yes" the record is removed from GasSafetyRecordsDB by its guidItemID,
        /// and then the same back path runs, which also clears temporary files.
        /// </summary>
        async void DeleteGasSafetyRecordFromDBAndExit()
        {
            if (enumReportViewType == REPORTVIEWTYPE.OPENJOB)
            {
                bool answer = await _userDialogs.ConfirmAsync("Are you sure?", "Delete Gas Safety Record", "Yes", "No");
                if (answer)
                {
                    App.GasSafetyRecordsDB.DeleteItem(currentGasSafetyRecord.guidItemID);
                    OnBackButtonClicked();
                }
            }
        }


        /// <summary>
        /// Email passes 0 to SendReport and Share passes 1.
        /// </summary>
        public RelayCommand OnEmailButtonClicked { get { return new RelayCommand(EmailReport); } }
        async void EmailReport()
        {
            await SendReport(0);
        }

        public RelayCommand OnShareButtonClicked { get { return new RelayCommand(ShareReport); } }
        async void ShareReport()
        {
            await SendReport(1);
        }

        /// <summary>
        /// Flow: show the loading indicator, delete any earlier attachments, build the PDF, hide
        /// the indicator, then email or share. If PDF creation throws, the exception text is
        /// alerted and the flow still continues to the send step. A null sRecordID also lands in
        /// this catch, because IndexOfAny fails on it.
        /// </summary>
        async Task SendReport(int aiEmailOrShare)
        {
            _userDialogs.ShowLoading();
            if (sTempPDFFileToAttach != "")
            {
                DeleteTempFile(sTempPDFFileToAttach);
            }
            if (sTempCSVFileToAttach != "")
            {
                DeleteTempFile(sTempCSVFileToAttach);
            }
            try
            {
                sTempPDFFileToAttach = SaveTempPDFFile(currentGasSafetyRecord);
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync("Exception saving pdf: " + ex.ToString());
            }

            // For example, this gives "DorviRen " + the DEVICETYPE.GASSAFETYRECORD description + "
            // Report".
            string sSubject = "DorviRen " + sDeviceType + " Report" ;

            // Hidden before the composer or share sheet opens, so the indicator is gone by the
            // time system UI takes over.
            _userDialogs.HideLoading();

            // 0 means email. Any other value means share.
            if (aiEmailOrShare == 0)
            {
                try
                {
                    // Recipients come from the record's customer emails and the copy list from the
                    // company emails in settings, both split by EmailHelper.Split.
                    // Email.ComposeAsync throws when the device cannot send email, and that
                    // exception is shown in an alert.
                    await Xamarin.Essentials.Email.ComposeAsync(new EmailMessage
                    {
                        To = EmailHelper.Split(currentGasSafetyRecord.sCustomerEmails),
                        Cc = EmailHelper.Split(App.SettingsData.sCompanyEmails),
                        Subject = sSubject,
                        Attachments =
                            {
                                new EmailAttachment(sTempPDFFileToAttach)
                            }
                    });
                }
                catch (Exception e1)
                {
                    await _userDialogs.AlertAsync("Exception emailing report: " + e1.ToString());
                }
            }
            else
            {
                try
                {
                    // The share request carries a single file, the PDF, using the same subject as
                    // its title.
                    List<ShareFile> files = new List<ShareFile>();
                    files.Add(new ShareFile(sTempPDFFileToAttach));
                    await Share.RequestAsync(new ShareMultipleFilesRequest
                    {
                        Title = sSubject,
                        Files = files
                    });
                }
                catch (Exception e1)
                {
                    await _userDialogs.AlertAsync("Exception sharing report: " + e1.ToString());
                }
            }
        }

        /// <summary>
        /// Swallows every exception, so a failed delete never interrupts back navigation or a new
        /// send.
        /// </summary>
        void DeleteTempFile(string asFilePathToDelete)
        {
            try
            {
                // Delete the file if it exists.
                File.Delete(asFilePathToDelete);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The parameter has the same name as the field and hides it inside this method. Both
        /// callers pass the field, so the stripping below changes the displayed record's ID in
        /// memory. Example: ID "AB/12?3" becomes "AB123", saved as "AB123.pdf" in the external
        /// cache directory. The path is returned even when saving failed.
        /// </summary>
        string SaveTempPDFFile(GasSafetyRecordModel currentGasSafetyRecord)
        {
            ISystemHelper systemHelper = DependencyService.Get<ISystemHelper>();
            PdfDocument myPdf = new PdfDocument();
            // The helper fills myPdf, passed by ref, with the rendered record before it is written
            // to disk.
            GasSafetyRecordHelper.CreateGasSafetyRecordPDF(ref myPdf, currentGasSafetyRecord);
            //gets rid of illegal characters in filename
            if (currentGasSafetyRecord.sRecordID.IndexOfAny(invalidChars) >= 0)
            {
                currentGasSafetyRecord.sRecordID = StringExtensions.RemoveAny(currentGasSafetyRecord.sRecordID, invalidChars);
            }
            // The file name comes only from the record ID, so two records with the same ID after
            // stripping share one path, and the later save overwrites the earlier file.
            string pdfFilename = Path.Combine(systemHelper.GetExternalCacheDirectory(), $"{currentGasSafetyRecord.sRecordID}.pdf");
            try
            {
                myPdf.Save(pdfFilename);
            }
            catch (Exception ex)
            {
                // Uses the static UserDialogs.Instance rather than the injected service. The alert
                // is not awaited, so the path returns at once.
                UserDialogs.Instance.AlertAsync("Exception SaveTempPDFFile: " + ex.ToString());
            }
            return pdfFilename;
        }

    }
}
