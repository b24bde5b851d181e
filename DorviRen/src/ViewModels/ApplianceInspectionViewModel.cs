/*
 * Drives a four-page appliance inspection wizard (appliance details, inspection details,
 * combustion readings, actions) shown in a CarouselPage, and keeps every answer in one
 * ApplianceInspectionModel held in currentApplianceInspection. The record arrives through an MVVM
 * Light message for create or edit. Readings picked on the select-report screen arrive through a
 * second message, and Save navigates back one page and sends the record out in a third message.
 * Each bound property reads and writes a model field, then reruns the validity check for its own
 * page; that check sets the shared Next flag, or the Save flag on the last page, and
 * OnCurrentTabbedPageChanged reruns the check for whichever page becomes current. The page must
 * assign carouselPages and call InitialiseCarouselViews before any position change, and
 * RefreshScreenData must run after the record is replaced so bindings reread it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using Xamarin.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using DorviRen.Navigation;
using Acr.UserDialogs;
using System.Globalization;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// One bNextButtonEnabled flag serves the first three pages, so whichever validity check ran
    /// last decides it; page changes rerun the matching check to bring it back in line with the
    /// page on show.
    /// </summary>
    public class ApplianceInspectionViewModel : BaseViewModel
    {
        #region Private Members
        /// <summary>
        /// The record that every data-binding property reads and writes. It starts as an empty
        /// model and is replaced whole by the create/edit message, after which RefreshScreenData
        /// has to run so the controls show the new values.
        /// </summary>
        public ApplianceInspectionModel currentApplianceInspection = new ApplianceInspectionModel();

        /// <summary>
        /// Records whether the record came through the create message or the edit message; exposed
        /// to bindings through CreateOrEditType.
        /// </summary>
        CREATEOREDITTYPE _createOrEditType;
        /// <summary>
        /// Carousel that is assigned from outside this class. It must be set before
        /// InitialiseCarouselViews or the currentViewPosition setter runs, because both dereference
        /// it straight away.
        /// </summary>
        public CarouselPage carouselPages;
        /// <summary>
        /// Index of the carousel child on show. Only the currentViewPosition setter changes it, and
        /// that setter keeps it within 0 to Children.Count - 1.
        /// </summary>
        int _currentViewPosition;
        readonly INavigationServiceOBDELIA _navigationService;
        readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Which FGA slot, min or max, the next FGA reading from the select-report screen fills.
        /// The min and max select commands set it just before navigating, and the reading handler
        /// reads it when the reading comes back. It starts at MIN.
        /// </summary>
        public MINMAX fGAMinOrMax = MINMAX.MIN;
        bool _bBusy;

        /// <summary>
        /// Prefix joined to a field title to build the validation messages; for example "Please
        /// input" + " " + "Location" gives "Please input Location".
        /// </summary>
        public string sPleaseInput = "Please input";

        /// <summary>
        /// Previous and Save start enabled, while Next starts disabled until a check has run. Each
        /// flag's setter also raises the matching colour property so the button background follows
        /// the flag.
        /// </summary>
        bool _bPreviousButtonEnabled = true;
        bool _bNextButtonEnabled;
        bool _bSaveButtonEnabled = true;

        /// <summary>
        /// Text backing fields for the nine gas readings. The getters rebuild them from the model
        /// on every read, and the setters compare against them to detect a change, so each one
        /// holds whichever text was last read or written.
        /// </summary>
        string _sCOMinReadingPPM = "";
        string _sCO2MinReadingPercent = "";
        string _sO2MinReadingPercent = "";

        string _sCOMaxReadingPPM = "";
        string _sCO2MaxReadingPercent = "";
        string _sO2MaxReadingPercent = "";

        string _sCONormalReadingPPM = "";
        string _sCO2NormalReadingPercent = "";
        string _sO2NormalReadingPercent = "";

        /// <summary>
        /// Picker item lists, each built on first read and reused after that.
        /// </summary>
        List<string> _PassFailNAList;
        List<string> _PassFailList;
        List<string> _YesNoNAList;
        List<string> _YesNoList;
        List<string> _OperatingPressureOrHeatInputList;
        List<string> _FlueTypeNAList;
        #endregion

        #region Constructor
        /// <summary>
        /// Only navigationService is required: a null value throws ArgumentNullException, while
        /// userDialogs is stored as given. Both messenger handlers are registered here, so they
        /// receive messages from construction onward, even before the page appears.
        /// </summary>
        public ApplianceInspectionViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base(null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;

            // Create and edit follow the same path and differ only in the CreateOrEditType they
            // record. The handler swaps in the incoming record, recomputes Next for the first
            // page, then raises every data property so the bound controls reread the new record.
            Messenger.Default.Register<NotificationMessage<ApplianceInspectionModel>>(this, message =>
            {
                if (message.Notification == "ApplianceInspectionViewModel-createApplianceInspection")
                {
                    CreateOrEditType = CREATEOREDITTYPE.CREATE;
                    currentApplianceInspection = message.Content;
                    // Next is judged by the appliance-details check because the wizard opens on
                    // that page; the checks for the other pages run later through
                    // OnCurrentTabbedPageChanged.
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                    RefreshScreenData();
                }
                else if (message.Notification == "ApplianceInspectionViewModel-editApplianceInspection")
                {
                    CreateOrEditType = CREATEOREDITTYPE.EDIT;
                    currentApplianceInspection = message.Content;
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                    RefreshScreenData();
                }
            });

            // Receives the reading chosen on the select-report screen and copies the values it
            // needs into the record, writing the model fields directly rather than going through
            // the bound setters.
            Messenger.Default.Register<NotificationMessage<ReadingModel>>(this, message =>
            {
                if (message.Notification == "ApplianceInspectionViewModel-selectedReading")
                {
                    ReadingModel readingModel = message.Content;

                    // Live pressure and working pressure readings both fill the single
                    // operating-pressure/heat-input value with their mbar reading.
                    if(readingModel.readingType == READINGTYPE.LIVEPRESSURE | readingModel.readingType == READINGTYPE.WORKINGPRESSURE)
                    {
                        currentApplianceInspection.dOperatingPressureOrHeatInputReading = readingModel.dPressureReadingMBar;
                    }
                    else if (readingModel.readingType == READINGTYPE.FGA)
                    {

                        // fGAMinOrMax was set by whichever select command opened the picker, so a
                        // reading requested from the Max button lands in the max slots. Only CO2
                        // and CO are copied; the O2 fields keep their values.
                        if(fGAMinOrMax == MINMAX.MIN)
                        {
                            currentApplianceInspection.dCO2MinReadingPercent = readingModel.dCO2ReadingPercent;
                            currentApplianceInspection.dCOMinReadingPPM = readingModel.dCOReadingPPM;
                        }
                        else
                        {
                            currentApplianceInspection.dCO2MaxReadingPercent = readingModel.dCO2ReadingPercent;
                            currentApplianceInspection.dCOMaxReadingPPM = readingModel.dCOReadingPPM;
                        }
                    }

                    // The refresh makes the reading texts and the ratio strings recompute from the
                    // updated record. The Next flag is not re-evaluated here.
                    RefreshScreenData();
                }
            });
        }
        #endregion



        #region Properties

        /// <summary>
        /// Set raises the change only when the value differs.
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

        public int currentViewPosition
        {
            get
            {
                return _currentViewPosition;
            }

            // Moves the carousel to the page at value. Negative values, and values at or past the
            // child count, are ignored and leave both the position and the page unchanged. For
            // example, with four pages, pressing Next on index 3 asks for 4, which is dropped.
            set
            {
                // The count is read before the negative test, so carouselPages must already be set
                // even when value is negative.
                int maxNumberOfElements = carouselPages.Children.Count;

                if (value < 0)
                {
                    return;
                }

                // An index past the last page falls through here without effect.
                if (value >= maxNumberOfElements)
                {
                }
                else
                {
                    _currentViewPosition = value;
                    // Setting CurrentPage is what switches the visible page; the stored index
                    // alone does not.
                    carouselPages.CurrentPage = carouselPages.Children[_currentViewPosition];
                }
            }
        }

        #region Titles
        /// <summary>
        /// Constant label text for the pages.
        /// </summary>
        public string sPageTitle
        {
            get
            {
                return "Appliance Inspection";
            }
        }

        public string sApplianceDetailsTitle
        {
            get
            {
                return "APPLIANCE DETAILS";
            }
        }

        public string sLocationTitle
        {
            get
            {
                return "Location";
            }
        }

        public string sTypeTitle
        {
            get
            {
                return "Type";
            }
        }

        public string sManufacturerTitle
        {
            get
            {
                return "Manufacturer";
            }
        }

        public string sModelTitle
        {
            get
            {
                return "Model";
            }
        }

        public string sOwnedByLandlordTitle
        {
            get
            {
                return "Owned by Landlord?";
            }
        }

        public string sApplianceInspectedTitle
        {
            get
            {
                return "Appliance Inspected?";
            }
        }

        public string sFlueTypeTitle
        {
            get
            {
                return "Flue Type?";
            }
        }

        /// <summary>
        /// Built from sPleaseInput and the matching title, so changing either one changes the
        /// message.
        /// </summary>
        public string sLocationValidationMessage
        {
            get
            {
                return sPleaseInput + " " + sLocationTitle;
            }
        }

        public string sTypeValidationMessage
        {
            get
            {
                return sPleaseInput + " " + sTypeTitle;
            }
        }

        public string sManufacturerValidationMessage
        {
            get
            {
                return sPleaseInput + " " + sManufacturerTitle;
            }
        }

        public string sModelValidationMessage
        {
            get
            {
                return sPleaseInput + " " + sModelTitle;
            }
        }

        public string sInspectionDetailsTitle
        {
            get
            {
                return "INSPECTION DETAILS";
            }
        }

        /// <summary>
        /// The label follows the chosen measure: OPERATINGPRESSURE gives the mbar label, HEATINPUT
        /// gives the kW/h label, and NOTSET or any other value gives an empty label. The enum
        /// setter raises this property so the label changes together with the picker.
        /// </summary>
        public string sOperatingPressureOrHeatInputTitle
        {
            get
            {
                if (enumOperatingPressureOrHeatInput == OPERATINGPRESSUREORHEATINPUT.OPERATINGPRESSURE)
                {
                    return "Operating Pressure (mbars)";
                }
                else if (enumOperatingPressureOrHeatInput == OPERATINGPRESSUREORHEATINPUT.HEATINPUT)
                {
                    return "Heat Input (kW/h)";
                }
                else
                {
                    return "";
                }
            }
        }

        public string sSelectOperatingPressureReadingTitle
        {
            get
            {
                return "Select Reading";
            }
        }

        public string sSafetyDevicesOperatingCorrectlyTitle
        {
            get
            {
                return "Safety Devices Operating Correctly?";
            }
        }

        public string sSatisfactoryVentilationTitle
        {
            get
            {
                return "Satisfactory Ventilation?";
            }
        }

        public string sVisualConditionOfFlueTitle
        {
            get
            {
                return "Visual Condition of Flue?";
            }
        }

        public string sTerminationSatisfactoryTitle
        {
            get
            {
                return "Termination Satisfactory?";
            }
        }

        public string sFluePerformanceChecksTitle
        {
            get
            {
                return "Flue Performance Checks?";
            }
        }

        public string sWasApplianceServicedTitle
        {
            get
            {
                return "Was Appliance Serviced?";
            }
        }

        public string sIsApplianceSafeToUseTitle
        {
            get
            {
                return "Is Appliance Safe to Use?";
            }
        }

        public string sCombustionAnalysisReadingTitle
        {
            get
            {
                return "COMBUSTION ANALYSIS READING";
            }
        }

        public string sReading1MinTitle
        {
            get
            {
                return "Reading 1/Min";
            }
        }

        public string sReading2MaxTitle
        {
            get
            {
                return "Reading 2/Max";
            }
        }

        public string sReading3IgnTitle
        {
            get
            {
                return "Reading 3/Ign";
            }
        }

        public string sCOTitle
        {
            get
            {
                return "Carbon Monoxide (CO)(PPM)";
            }
        }

        public string sCO2Title
        {
            get
            {
                return "Carbon Dioxide (CO2)(%)";
            }
        }

        public string sRatioTitle
        {
            get
            {
                return "Ratio (CO/CO2)";
            }
        }

        /// <summary>
        /// The min and max select titles have the same text. The command that runs, not the title,
        /// decides which slot the reading fills.
        /// </summary>
        public string sSelectMinFGAReadingTitle
        {
            get
            {
                return "Select Reading";
            }
        }

        public string sSelectMaxFGAReadingTitle
        {
            get
            {
                return "Select Reading";
            }
        }

        public string sActionsTitle
        {
            get
            {
                return "ACTIONS";
            }
        }

        public string sDefectsIdentifiedTitle
        {
            get
            {
                return "Defects Identified?";
            }
        }

        public string sRemedialActionTakenTitle
        {
            get
            {
                return "Remedial Action Taken?";
            }
        }

        public string sHasWarningAdviceNoticeBeenIssuedTitle
        {
            get
            {
                return "Has Warning Advice Notice Been Issued?";
            }
        }
        #endregion


        /// <summary>
        /// Busy flag for bindings; Set notifies listeners only when the value changes.
        /// </summary>
        public bool bBusy
        {
            get { return _bBusy; }
            set { Set(ref _bBusy, value); }
        }


        #region Button labels
        /// <summary>
        /// Fixed button captions; whether a button is active comes from the enabled flags and
        /// colours further down.
        /// </summary>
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
                return "SAVE";
            }
        }
        #endregion

        #region Screen layout properties

        #region Padding and Margin
        /// <summary>
        /// iOS gets 10 on the left and right and other platforms get 15, with zero top and bottom;
        /// each side is passed through App.ScaleSize.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return new Thickness(App.ScaleSize(10), App.ScaleSize(0), App.ScaleSize(10), App.ScaleSize(0));
                }

                return new Thickness(App.ScaleSize(15), App.ScaleSize(0), App.ScaleSize(15), App.ScaleSize(0));
            }
        }

        /// <summary>
        /// These sizes are fixed numbers passed through App.ScaleSize, so they all move together
        /// with whatever that call returns.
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
        #endregion

        #region Font size
        /// <summary>
        /// Font sizes go through the same App.ScaleSize call; the question, title, entry and picker
        /// sizes share 12.
        /// </summary>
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

        public int iPickerLabelFontSize
        {
            get
            {
                return App.ScaleSize(12);
            }
        }
        #endregion

        #region Colours
        /// <summary>
        /// Theme colour from the shared app resources; the enabled button backgrounds use the same
        /// call.
        /// </summary>
        public Color pickerTitleColor
        {
            get
            {
                return Utilities.Helpers.AppResources.OBDELIAThemeColor();
            }
        }
        #endregion

        #region Spacing
        /// <summary>
        /// Column spacing for the selection rows, passed through App.ScaleSize like the other
        /// sizes.
        /// </summary>
        public int iSelectionViewColumnSpacing
        {
            get
            {
                return App.ScaleSize(5);
            }
        }

        /// <summary>
        /// Returns false on every read; page moves in this class go only through
        /// currentViewPosition, driven by the Previous and Next commands.
        /// </summary>
        public bool bSwipeEnabled
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Button colours
        /// <summary>
        /// Light grey while the button is disabled, theme colour otherwise. The enabled-flag setter
        /// raises this property by its string name, so renaming it without changing that string
        /// would stop the colour from updating.
        /// </summary>
        public Color clrPreviousButtonBackgroundColor
        {
            get
            {
                if (bPreviousButtonEnabled == false)
                {
                    return Color.LightGray;
                }

                return Utilities.Helpers.AppResources.OBDELIAThemeColor();

            }
        }

        /// <summary>
        /// Follows bNextButtonEnabled, which is rewritten by every check on the first three pages.
        /// </summary>
        public Color clrNextButtonBackgroundColor
        {
            get
            {
                if (bNextButtonEnabled == false)
                {
                    return Color.LightGray;
                }

                return Utilities.Helpers.AppResources.OBDELIAThemeColor();

            }

        }

        /// <summary>
        /// Follows bSaveButtonEnabled, which only the actions check writes.
        /// </summary>
        public Color clrSaveButtonBackgroundColor
        {
            get
            {
                if (bSaveButtonEnabled == false)
                {
                    return Color.LightGray;
                }

                return Utilities.Helpers.AppResources.OBDELIAThemeColor();

            }

        }

        /// <summary>
        /// Set returns true only when the value actually changed, so the colour notification is
        /// raised only then.
        /// </summary>
        public bool bPreviousButtonEnabled
        {
            get
            {
                return _bPreviousButtonEnabled;
            }

            set
            {
                if(Set(ref _bPreviousButtonEnabled, value))
                    RaisePropertyChanged("clrPreviousButtonBackgroundColor");
            }
        }

        /// <summary>
        /// Written by each setter on the first three pages, by the create/edit handler, by
        /// InitialiseCarouselViews and by OnCurrentTabbedPageChanged, each time with the result of
        /// one page's check. The Next command will not move while it is false.
        /// </summary>
        public bool bNextButtonEnabled
        {
            get
            {
                return _bNextButtonEnabled;
            }

            set
            {
                if (Set(ref _bNextButtonEnabled, value))
                    RaisePropertyChanged("clrNextButtonBackgroundColor");
            }
        }

        /// <summary>
        /// Only CheckActionsAreValid results are written here. Because the flag starts true, Save
        /// works before the actions page has been visited.
        /// </summary>
        public bool bSaveButtonEnabled
        {
            get
            {
                return _bSaveButtonEnabled;
            }

            set
            {
                if (Set(ref _bSaveButtonEnabled, value))
                    RaisePropertyChanged("clrSaveButtonBackgroundColor");
            }
        }
        #endregion

        #endregion

        #endregion

        #region Data Bindings


        #region Appliance Details
        /// <summary>
        /// The appliance-details setters share one pattern: skip an equal value, write the model
        /// field, raise the change by name, then rerun CheckApplianceDetailsAreValid to set Next.
        /// </summary>
        public string sLocation
        {
            get
            {
                return currentApplianceInspection.sLocation;
            }

            set
            {
                if (currentApplianceInspection.sLocation != value)
                {
                    currentApplianceInspection.sLocation = value;
                    RaisePropertyChanged("sLocation");
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                }
            }
        }

        /// <summary>
        /// Type is one of the four texts the check requires to be non-empty, together with
        /// location, manufacturer and model.
        /// </summary>
        public string sType
        {
            get
            {
                return currentApplianceInspection.sType;
            }

            set
            {
                if (currentApplianceInspection.sType != value)
                {
                    currentApplianceInspection.sType = value;
                    RaisePropertyChanged("sType");
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                }
            }
        }

        public string sManufacturer
        {
            get
            {
                return currentApplianceInspection.sManufacturer;
            }

            set
            {
                if (currentApplianceInspection.sManufacturer != value)
                {
                    currentApplianceInspection.sManufacturer = value;
                    RaisePropertyChanged("sManufacturer");
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                }
            }
        }

        public string sModel
        {
            get
            {
                return currentApplianceInspection.sModel;
            }

            set
            {
                if (currentApplianceInspection.sModel != value)
                {
                    currentApplianceInspection.sModel = value;
                    RaisePropertyChanged("sModel");
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                }
            }
        }

        /// <summary>
        /// GC number, serial number and notes are not part of the check, but their setters still
        /// rerun it, so editing them also sets Next by the first page's rule.
        /// </summary>
        public string sGCNumber
        {
            get
            {
                return currentApplianceInspection.sGCNumber;
            }

            set
            {
                if (currentApplianceInspection.sGCNumber != value)
                {
                    currentApplianceInspection.sGCNumber = value;
                    RaisePropertyChanged("sGCNumber");
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                }
            }
        }

        public string sSerialNumber
        {
            get
            {
                return currentApplianceInspection.sSerialNumber;
            }

            set
            {
                if (currentApplianceInspection.sSerialNumber != value)
                {
                    currentApplianceInspection.sSerialNumber = value;
                    RaisePropertyChanged("sSerialNumber");
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                }
            }
        }

        public string sNotes
        {
            get
            {
                return currentApplianceInspection.sNotes;
            }

            set
            {
                if (currentApplianceInspection.sNotes != value)
                {
                    currentApplianceInspection.sNotes = value;
                    RaisePropertyChanged("sNotes");
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                }
            }
        }

        /// <summary>
        /// NOTSET is the unanswered state that the check rejects. The picker lists built below
        /// leave it out, so it cannot be chosen from the list.
        /// </summary>
        public YESNO enumOwnedByLandlord
        {
            get
            {
                return currentApplianceInspection.enumOwnedByLandlord;
            }

            set
            {
                if (currentApplianceInspection.enumOwnedByLandlord != value)
                {
                    currentApplianceInspection.enumOwnedByLandlord = value;
                    RaisePropertyChanged("enumOwnedByLandlord");
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                }
            }
        }

        public YESNO enumApplianceInspected
        {
            get
            {
                return currentApplianceInspection.enumApplianceInspected;
            }

            set
            {
                if (currentApplianceInspection.enumApplianceInspected != value)
                {
                    currentApplianceInspection.enumApplianceInspected = value;
                    RaisePropertyChanged("enumApplianceInspected");
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                }
            }
        }

        public FLUETYPENA enumFlueType
        {
            get
            {
                return currentApplianceInspection.enumFlueType;
            }

            set
            {
                if (currentApplianceInspection.enumFlueType != value)
                {
                    currentApplianceInspection.enumFlueType = value;
                    RaisePropertyChanged("enumFlueType");
                    bNextButtonEnabled = CheckApplianceDetailsAreValid();
                }
            }
        }

        /// <summary>
        /// Next is allowed on the details page only when location, type, manufacturer and model are
        /// non-empty and the landlord, inspected and flue-type answers are all set. For example,
        /// with everything filled in except flue type, which is still NOTSET, the result is false
        /// and Next stays grey.
        /// </summary>
        private bool CheckApplianceDetailsAreValid()
        {
            if( String.IsNullOrEmpty(sLocation) ||
                String.IsNullOrEmpty(sType) ||
                String.IsNullOrEmpty(sManufacturer) ||
                String.IsNullOrEmpty(sModel) ||
                enumOwnedByLandlord == YESNO.NOTSET ||
                enumApplianceInspected == YESNO.NOTSET ||
                enumFlueType == FLUETYPENA.NOTSET)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Inspection Details
        /// <summary>
        /// As well as its own change, this setter raises the title so the reading label switches
        /// between mbar and kW/h.
        /// </summary>
        public OPERATINGPRESSUREORHEATINPUT enumOperatingPressureOrHeatInput
        {
            get
            {
                return currentApplianceInspection.enumOperatingPressureOrHeatInput;
            }

            set
            {
                if (currentApplianceInspection.enumOperatingPressureOrHeatInput != value)
                {
                    currentApplianceInspection.enumOperatingPressureOrHeatInput = value;
                    RaisePropertyChanged("enumOperatingPressureOrHeatInput");
                    RaisePropertyChanged("sOperatingPressureOrHeatInputTitle");
                    bNextButtonEnabled = CheckInspectionDetailsAreValid();
                }
            }
        }

        /// <summary>
        /// The numeric reading is not part of the inspection check, so zero or any other value
        /// passes. The pressure-reading message writes the model field directly and does not go
        /// through this setter.
        /// </summary>
        public double dOperatingPressureOrHeatInputReading
        {
            get
            {
                return currentApplianceInspection.dOperatingPressureOrHeatInputReading;
            }

            set
            {
                if (currentApplianceInspection.dOperatingPressureOrHeatInputReading != value)
                {
                    currentApplianceInspection.dOperatingPressureOrHeatInputReading = value;
                    RaisePropertyChanged("dOperatingPressureOrHeatInputReading");
                    bNextButtonEnabled = CheckInspectionDetailsAreValid();
                }
            }
        }

        /// <summary>
        /// Same pattern as the appliance details, but each setter on this page reruns
        /// CheckInspectionDetailsAreValid.
        /// </summary>
        public YESNONA enumSafetyDevicesOperatingCorrectly
        {
            get
            {
                return currentApplianceInspection.enumSafetyDevicesOperatingCorrectly;
            }

            set
            {
                if (currentApplianceInspection.enumSafetyDevicesOperatingCorrectly != value)
                {
                    currentApplianceInspection.enumSafetyDevicesOperatingCorrectly = value;
                    RaisePropertyChanged("enumSafetyDevicesOperatingCorrectly");
                    bNextButtonEnabled = CheckInspectionDetailsAreValid();
                }
            }
        }

        public YESNONA enumSatisfactoryVentilation
        {
            get
            {
                return currentApplianceInspection.enumSatisfactoryVentilation;
            }

            set
            {
                if (currentApplianceInspection.enumSatisfactoryVentilation != value)
                {
                    currentApplianceInspection.enumSatisfactoryVentilation = value;
                    RaisePropertyChanged("enumSatisfactoryVentilation");
                    bNextButtonEnabled = CheckInspectionDetailsAreValid();
                }
            }
        }

        public YESNONA enumVisualConditionOfFlue
        {
            get
            {
                return currentApplianceInspection.enumVisualConditionOfFlue;
            }

            set
            {
                if (currentApplianceInspection.enumVisualConditionOfFlue != value)
                {
                    currentApplianceInspection.enumVisualConditionOfFlue = value;
                    RaisePropertyChanged("enumVisualConditionOfFlue");
                    bNextButtonEnabled = CheckInspectionDetailsAreValid();
                }
            }
        }

        public YESNONA enumTerminationSatisfactory
        {
            get
            {
                return currentApplianceInspection.enumTerminationSatisfactory;
            }

            set
            {
                if (currentApplianceInspection.enumTerminationSatisfactory != value)
                {
                    currentApplianceInspection.enumTerminationSatisfactory = value;
                    RaisePropertyChanged("enumTerminationSatisfactory");
                    bNextButtonEnabled = CheckInspectionDetailsAreValid();
                }
            }
        }

        /// <summary>
        /// Pass/fail/NA answer; NA counts as answered for the check.
        /// </summary>
        public PASSFAILNA enumFluePerformanceChecks
        {
            get
            {
                return currentApplianceInspection.enumFluePerformanceChecks;
            }

            set
            {
                if (currentApplianceInspection.enumFluePerformanceChecks != value)
                {
                    currentApplianceInspection.enumFluePerformanceChecks = value;
                    RaisePropertyChanged("enumFluePerformanceChecks");
                    bNextButtonEnabled = CheckInspectionDetailsAreValid();
                }
            }
        }

        /// <summary>
        /// Yes/no answers have no NA option, so the only unanswered value is NOTSET.
        /// </summary>
        public YESNO enumWasApplianceServiced
        {
            get
            {
                return currentApplianceInspection.enumWasApplianceServiced;
            }

            set
            {
                if (currentApplianceInspection.enumWasApplianceServiced != value)
                {
                    currentApplianceInspection.enumWasApplianceServiced = value;
                    RaisePropertyChanged("enumWasApplianceServiced");
                    bNextButtonEnabled = CheckInspectionDetailsAreValid();
                }
            }
        }

        public YESNO enumIsApplianceSafeToUse
        {
            get
            {
                return currentApplianceInspection.enumIsApplianceSafeToUse;
            }

            set
            {
                if (currentApplianceInspection.enumIsApplianceSafeToUse != value)
                {
                    currentApplianceInspection.enumIsApplianceSafeToUse = value;
                    RaisePropertyChanged("enumIsApplianceSafeToUse");
                    bNextButtonEnabled = CheckInspectionDetailsAreValid();
                }
            }
        }

        /// <summary>
        /// Requires the measure choice and all seven yes/no, yes/no/NA and pass/fail/NA answers to
        /// be something other than NOTSET; NA counts as an answer. The numeric pressure or
        /// heat-input value is not checked.
        /// </summary>
        private bool CheckInspectionDetailsAreValid()
        {
            if (enumOperatingPressureOrHeatInput == OPERATINGPRESSUREORHEATINPUT.NOTSET ||
                enumSafetyDevicesOperatingCorrectly == YESNONA.NOTSET ||
                enumSatisfactoryVentilation == YESNONA.NOTSET ||
                enumVisualConditionOfFlue == YESNONA.NOTSET ||
                enumTerminationSatisfactory == YESNONA.NOTSET ||
                enumFluePerformanceChecks == PASSFAILNA.NOTSET ||
                enumWasApplianceServiced == YESNO.NOTSET ||
                enumIsApplianceSafeToUse == YESNO.NOTSET)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Combustion Analysis Reading
        /// <summary>
        /// CO reading as text. The getter rounds the model value to a whole number with F0, so 12.6
        /// ppm shows as "13", and shows infinity as an empty box. The setter parses with the
        /// invariant culture, so text such as "12,5" fails to parse, and any failing or empty text
        /// is stored as negative infinity.
        /// </summary>
        public string sCOMinReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentApplianceInspection.dCOMinReadingPPM))
                {
                    _sCOMinReadingPPM = "";
                }
                else
                {
                    _sCOMinReadingPPM = String.Format("{0:F0}", currentApplianceInspection.dCOMinReadingPPM);
                }
                return _sCOMinReadingPPM;
            }

            set
            {
                if (_sCOMinReadingPPM != value)
                {
                    // The raw text is kept even when it fails to parse, so the next set compares
                    // against what was typed.
                    _sCOMinReadingPPM = value;

                    double val = 0;

                    if (double.TryParse(_sCOMinReadingPPM, NumberStyles.Float, CultureInfo.InvariantCulture, out val) == false)
                    {
                        // Negative infinity marks the reading as absent: the getter shows it as
                        // empty and the ratio getter reports "Incalculable".
                        currentApplianceInspection.dCOMinReadingPPM = Double.NegativeInfinity;
                    }
                    else
                    {
                        currentApplianceInspection.dCOMinReadingPPM = val;
                    }

                    //update the COMinRatioPPM model value
                    RaisePropertyChanged("sRatioMinReading");
                    // The ratio text depends on this value, which is why its change is raised just
                    // above; the CO text itself is not raised again.
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// CO2 uses the same parse-and-infinity rules as CO but shows one decimal place with F1, so
        /// 9.46 shows as 9.5.
        /// </summary>
        public string sCO2MinReadingPercent
        {
            get
            {
                if (Double.IsInfinity(currentApplianceInspection.dCO2MinReadingPercent))
                {
                    _sCO2MinReadingPercent = "";
                }
                else
                {
                    _sCO2MinReadingPercent = String.Format("{0:F1}", currentApplianceInspection.dCO2MinReadingPercent);
                }
                return _sCO2MinReadingPercent;
            }

            set
            {
                if (_sCO2MinReadingPercent != value)
                {
                    _sCO2MinReadingPercent = value;

                    double val = 0;

                    if (double.TryParse(_sCO2MinReadingPercent, NumberStyles.Float, CultureInfo.InvariantCulture, out val) == false)
                    {
                        currentApplianceInspection.dCO2MinReadingPercent = Double.NegativeInfinity;
                    }
                    else
                    {
                        currentApplianceInspection.dCO2MinReadingPercent = val;
                    }

                    //update the min ratio COPPM model value
                    RaisePropertyChanged("sRatioMinReading");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Ratio titles, efficiency titles and efficiency values are stored exactly as given, with
        /// no parsing.
        /// </summary>
        public string sRatioCOAirFreeMinTitle
        {
            get
            {
                return currentApplianceInspection.sRatioCOAirFreeMinTitle;
            } 
            
            set
            {
                if (currentApplianceInspection.sRatioCOAirFreeMinTitle != value)
                {
                    currentApplianceInspection.sRatioCOAirFreeMinTitle = value;
                    RaisePropertyChanged("sRatioCOAirFreeMinTitle");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Read-only ratio, recomputed on every read from the min CO and CO2 values and written
        /// back into the record's sRatioMinReading. The record therefore holds the current text
        /// only after something has read this property; RefreshScreenData and the min CO/CO2
        /// setters raise it so that bindings read it.
        /// </summary>
        public string sRatioMinReading
        {
            
            get
            {
                // A zero or missing (infinite) value on either side gives "Incalculable", which
                // also keeps the division below from dividing by zero.
                if(currentApplianceInspection.dCOMinReadingPPM == 0 || 
                    Double.IsInfinity(currentApplianceInspection.dCOMinReadingPPM) ||
                    currentApplianceInspection.dCO2MinReadingPercent == 0 || 
                    Double.IsInfinity(currentApplianceInspection.dCO2MinReadingPercent))
                {
                    currentApplianceInspection.sRatioMinReading = "Incalculable";
                }
                else
                {
                    // CO in ppm divided by 10000 gives a percentage, which is then divided by the
                    // CO2 percentage. Example: 100 ppm and 9.5% give 0.01 / 9.5 = 0.00105...,
                    // shown with F4 as "0.0011".
                    double dRatio = (currentApplianceInspection.dCOMinReadingPPM / 10000) / currentApplianceInspection.dCO2MinReadingPercent;
                    currentApplianceInspection.sRatioMinReading = String.Format("{0:F4}", dRatio);
                }

                return currentApplianceInspection.sRatioMinReading;
            }
            
        }

        /// <summary>
        /// O2 follows the CO2 text rules but feeds no ratio, so its setter raises no other
        /// property.
        /// </summary>
        public string sO2MinReadingPercent
        {
            get
            {
                if (Double.IsInfinity(currentApplianceInspection.dO2MinReadingPercent))
                {
                    _sO2MinReadingPercent = "";
                }
                else
                {
                    _sO2MinReadingPercent = String.Format("{0:F1}", currentApplianceInspection.dO2MinReadingPercent);
                }
                return _sO2MinReadingPercent;
            }

            set
            {
                if (_sO2MinReadingPercent != value)
                {
                    _sO2MinReadingPercent = value;

                    double val = 0;

                    if (double.TryParse(_sO2MinReadingPercent, NumberStyles.Float, CultureInfo.InvariantCulture, out val) == false)
                    {
                        currentApplianceInspection.dO2MinReadingPercent = Double.NegativeInfinity;
                    }
                    else
                    {
                        currentApplianceInspection.dO2MinReadingPercent = val;
                    }

                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Efficiency values pass straight through to the record; nothing in this class derives
        /// them from the gas readings.
        /// </summary>
        public int iEfficiencyMinReading
        {
            get
            {
                return currentApplianceInspection.iEfficiencyMinReading;
            }

            set
            {
                if (currentApplianceInspection.iEfficiencyMinReading != value)
                {
                    currentApplianceInspection.iEfficiencyMinReading = value;
                    RaisePropertyChanged("iEfficiencyMinReading");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        public string sEfficiencyMinReadingTitle
        {
            get 
            { 
                return currentApplianceInspection.sEfficiencyMinReadingTitle; 
            } 
            set 
            { 
                if(currentApplianceInspection.sEfficiencyMinReadingTitle != value)
                {
                    currentApplianceInspection.sEfficiencyMinReadingTitle = value;
                    RaisePropertyChanged("sEfficiencyMinReadingTitle");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Efficiency text stored as given, separate from the integer efficiency above.
        /// </summary>
        public string  sEfficiencyMinReadingValue
        {
            get 
            { 
                return currentApplianceInspection.sEfficiencyMinReadingValue; 
            } 
            
            set 
            { 
                if(currentApplianceInspection.sEfficiencyMinReadingValue != value)
                {
                    currentApplianceInspection.sEfficiencyMinReadingValue = value;
                    RaisePropertyChanged("sEfficiencyMinReadingValue");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }



        /// <summary>
        /// Max CO mirrors min CO (F0 display, invariant parse, negative infinity when the text
        /// fails) but raises sRatioMaxReading.
        /// </summary>
        public string sCOMaxReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentApplianceInspection.dCOMaxReadingPPM))
                {
                    _sCOMaxReadingPPM = "";
                }
                else
                {
                    _sCOMaxReadingPPM = String.Format("{0:F0}", currentApplianceInspection.dCOMaxReadingPPM);
                }
                return _sCOMaxReadingPPM;
            }

            set
            {
                if (_sCOMaxReadingPPM != value)
                {
                    _sCOMaxReadingPPM = value;

                    double val = 0;

                    if (double.TryParse(_sCOMaxReadingPPM, NumberStyles.Float, CultureInfo.InvariantCulture, out val) == false)
                    {
                        currentApplianceInspection.dCOMaxReadingPPM = Double.NegativeInfinity;
                    }
                    else
                    {
                        currentApplianceInspection.dCOMaxReadingPPM = val;
                    }

                    //update the COMaxRatioPPM model value
                    RaisePropertyChanged("sRatioMaxReading");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Max CO2 mirrors min CO2 and also raises the max ratio.
        /// </summary>
        public string sCO2MaxReadingPercent
        {
            get
            {
                if (Double.IsInfinity(currentApplianceInspection.dCO2MaxReadingPercent))
                {
                    _sCO2MaxReadingPercent = "";
                }
                else
                {
                    _sCO2MaxReadingPercent = String.Format("{0:F1}", currentApplianceInspection.dCO2MaxReadingPercent);
                }
                return _sCO2MaxReadingPercent;
            }

            set
            {
                if (_sCO2MaxReadingPercent != value)
                {
                    _sCO2MaxReadingPercent = value;

                    double val = 0;

                    if (double.TryParse(_sCO2MaxReadingPercent, NumberStyles.Float, CultureInfo.InvariantCulture, out val) == false)
                    {
                        currentApplianceInspection.dCO2MaxReadingPercent = Double.NegativeInfinity;
                    }
                    else
                    {
                        currentApplianceInspection.dCO2MaxReadingPercent = val;
                    }

                    //update the max ratio COPPM model value
                    RaisePropertyChanged("sRatioMaxReading");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Stored as given, like the min ratio title.
        /// </summary>
        public string sRatioCOAirFreeMaxTitle
        {
            get
            {
                return currentApplianceInspection.sRatioCOAirFreeMaxTitle;
            }

            set
            {
                if (currentApplianceInspection.sRatioCOAirFreeMaxTitle != value)
                {
                    currentApplianceInspection.sRatioCOAirFreeMaxTitle = value;
                    RaisePropertyChanged("sRatioCOAirFreeMaxTitle");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Same rule as the min ratio, applied to the max values; for example 200 ppm and 10.0%
        /// give 0.02 / 10 = "0.0020".
        /// </summary>
        public string sRatioMaxReading
        {

            get
            {
                if (currentApplianceInspection.dCOMaxReadingPPM == 0 ||
                    Double.IsInfinity(currentApplianceInspection.dCOMaxReadingPPM) ||
                    currentApplianceInspection.dCO2MaxReadingPercent == 0 ||
                    Double.IsInfinity(currentApplianceInspection.dCO2MaxReadingPercent))
                {
                    currentApplianceInspection.sRatioMaxReading = "Incalculable";
                }
                else
                {
                    double dRatio = (currentApplianceInspection.dCOMaxReadingPPM / 10000) / currentApplianceInspection.dCO2MaxReadingPercent;
                    currentApplianceInspection.sRatioMaxReading = String.Format("{0:F4}", dRatio);
                }

                return currentApplianceInspection.sRatioMaxReading;
            }

        }

        /// <summary>
        /// Max O2 follows the min O2 rules.
        /// </summary>
        public string sO2MaxReadingPercent
        {
            get
            {
                if (Double.IsInfinity(currentApplianceInspection.dO2MaxReadingPercent))
                {
                    _sO2MaxReadingPercent = "";
                }
                else
                {
                    _sO2MaxReadingPercent = String.Format("{0:F1}", currentApplianceInspection.dO2MaxReadingPercent);
                }
                return _sO2MaxReadingPercent;
            }

            set
            {
                if (_sO2MaxReadingPercent != value)
                {
                    _sO2MaxReadingPercent = value;

                    double val = 0;

                    if (double.TryParse(_sO2MaxReadingPercent, NumberStyles.Float, CultureInfo.InvariantCulture, out val) == false)
                    {
                        currentApplianceInspection.dO2MaxReadingPercent = Double.NegativeInfinity;
                    }
                    else
                    {
                        currentApplianceInspection.dO2MaxReadingPercent = val;
                    }

                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Max efficiency passes straight through, like the min value.
        /// </summary>
        public int iEfficiencyMaxReading
        {
            get
            {
                return currentApplianceInspection.iEfficiencyMaxReading;
            }

            set
            {
                if (currentApplianceInspection.iEfficiencyMaxReading != value)
                {
                    currentApplianceInspection.iEfficiencyMaxReading = value;
                    RaisePropertyChanged("iEfficiencyMaxReading");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        public string sEfficiencyMaxReadingTitle
        {
            get
            {
                return currentApplianceInspection.sEfficiencyMaxReadingTitle;
            }
            set
            {
                if (currentApplianceInspection.sEfficiencyMaxReadingTitle != value)
                {
                    currentApplianceInspection.sEfficiencyMaxReadingTitle = value;
                    RaisePropertyChanged("sEfficiencyMaxReadingTitle");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Stored as given, like its min counterpart.
        /// </summary>
        public string sEfficiencyMaxReadingValue
        {
            get
            {
                return currentApplianceInspection.sEfficiencyMaxReadingValue;
            }

            set
            {
                if (currentApplianceInspection.sEfficiencyMaxReadingValue != value)
                {
                    currentApplianceInspection.sEfficiencyMaxReadingValue = value;
                    RaisePropertyChanged("sEfficiencyMaxReadingValue");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }



        /// <summary>
        /// The normal CO and CO2 setters raise no ratio change, because the normal ratio is not
        /// computed here; it is stored as text through sRatioNormalReading.
        /// </summary>
        public string sCONormalReadingPPM
        {
            get
            {
                if (Double.IsInfinity(currentApplianceInspection.dCONormalReadingPPM))
                {
                    _sCONormalReadingPPM = "";
                }
                else
                {
                    _sCONormalReadingPPM = String.Format("{0:F0}", currentApplianceInspection.dCONormalReadingPPM);
                }
                return _sCONormalReadingPPM;
            }

            set
            {
                if (_sCONormalReadingPPM != value)
                {
                    _sCONormalReadingPPM = value;

                    double val = 0;

                    if (double.TryParse(_sCONormalReadingPPM, NumberStyles.Float, CultureInfo.InvariantCulture, out val) == false)
                    {
                        currentApplianceInspection.dCONormalReadingPPM = Double.NegativeInfinity;
                    }
                    else
                    {
                        currentApplianceInspection.dCONormalReadingPPM = val;
                    }

                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Same parse and F1 display rules as the min and max CO2.
        /// </summary>
        public string sCO2NormalReadingPercent
        {
            get
            {
                if (Double.IsInfinity(currentApplianceInspection.dCO2NormalReadingPercent))
                {
                    _sCO2NormalReadingPercent = "";
                }
                else
                {
                    _sCO2NormalReadingPercent = String.Format("{0:F1}", currentApplianceInspection.dCO2NormalReadingPercent);
                }
                return _sCO2NormalReadingPercent;
            }

            set
            {
                if (_sCO2NormalReadingPercent != value)
                {
                    _sCO2NormalReadingPercent = value;

                    double val = 0;

                    if (double.TryParse(_sCO2NormalReadingPercent, NumberStyles.Float, CultureInfo.InvariantCulture, out val) == false)
                    {
                        currentApplianceInspection.dCO2NormalReadingPercent = Double.NegativeInfinity;
                    }
                    else
                    {
                        currentApplianceInspection.dCO2NormalReadingPercent = val;
                    }

                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Stored as given, like the other ratio titles.
        /// </summary>
        public string sRatioCOAirFreeNormalTitle
        {
            get
            {
                return currentApplianceInspection.sRatioCOAirFreeNormalTitle;
            }

            set
            {
                if (currentApplianceInspection.sRatioCOAirFreeNormalTitle != value)
                {
                    currentApplianceInspection.sRatioCOAirFreeNormalTitle = value;
                    RaisePropertyChanged("sRatioCOAirFreeNormalTitle");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// A plain stored string, unlike the min and max ratios: whatever is set here is what the
        /// record keeps, and RefreshScreenData only rereads it.
        /// </summary>
        public string sRatioNormalReading
        {
            get 
            { 
                return currentApplianceInspection.sRatioNormalReading; 
            } 

            set
            {
                if (currentApplianceInspection.sRatioNormalReading != value)
                {
                    currentApplianceInspection.sRatioNormalReading = value;
                    RaisePropertyChanged("sRatioNormalReading");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Normal O2 follows the same text rules as the other O2 readings.
        /// </summary>
        public string sO2NormalReadingPercent
        {
            get
            {
                if (Double.IsInfinity(currentApplianceInspection.dO2NormalReadingPercent))
                {
                    _sO2NormalReadingPercent = "";
                }
                else
                {
                    _sO2NormalReadingPercent = String.Format("{0:F1}", currentApplianceInspection.dO2NormalReadingPercent);
                }
                return _sO2NormalReadingPercent;
            }

            set
            {
                if (_sO2NormalReadingPercent != value)
                {
                    _sO2NormalReadingPercent = value;

                    double val = 0;

                    if (double.TryParse(_sO2NormalReadingPercent, NumberStyles.Float, CultureInfo.InvariantCulture, out val) == false)
                    {
                        currentApplianceInspection.dO2NormalReadingPercent = Double.NegativeInfinity;
                    }
                    else
                    {
                        currentApplianceInspection.dO2NormalReadingPercent = val;
                    }

                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Normal efficiency passes straight through, like the min and max values.
        /// </summary>
        public int iEfficiencyNormalReading
        {
            get
            {
                return currentApplianceInspection.iEfficiencyNormalReading;
            }

            set
            {
                if (currentApplianceInspection.iEfficiencyNormalReading != value)
                {
                    currentApplianceInspection.iEfficiencyNormalReading = value;
                    RaisePropertyChanged("iEfficiencyNormalReading");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Stored as given.
        /// </summary>
        public string sEfficiencyNormalReadingTitle
        {
            get
            {
                return currentApplianceInspection.sEfficiencyNormalReadingTitle;
            }

            set
            {
                if (currentApplianceInspection.sEfficiencyNormalReadingTitle != value)
                {
                    currentApplianceInspection.sEfficiencyNormalReadingTitle = value;
                    RaisePropertyChanged("sEfficiencyNormalReadingTitle");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }

        /// <summary>
        /// Stored as given.
        /// </summary>
        public string sEfficiencyNormalReadingValue
        {
            get
            {
                return currentApplianceInspection.sEfficiencyNormalReadingValue;
            }

            set
            {
                if (currentApplianceInspection.sEfficiencyNormalReadingValue != value)
                {
                    currentApplianceInspection.sEfficiencyNormalReadingValue = value;
                    RaisePropertyChanged("sEfficiencyNormalReadingValue");
                    bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
                }
            }
        }



        /// <summary>
        /// Returns true for every state, so the readings page never blocks Next, and empty or
        /// unparsable readings are accepted.
        /// </summary>
        private bool CheckCombustionAnalysisReadingsAreValid()
        {
            return true;
        }
        #endregion

        #region Actions
        /// <summary>
        /// The action setters update the Save flag rather than Next, through CheckActionsAreValid.
        /// </summary>
        public string sDefectsIdentified
        {
            get
            {
                return currentApplianceInspection.sDefectsIdentified;
            }

            set
            {
                if (currentApplianceInspection.sDefectsIdentified != value)
                {
                    currentApplianceInspection.sDefectsIdentified = value;
                    RaisePropertyChanged("sDefectsIdentified");
                    bSaveButtonEnabled = CheckActionsAreValid();
                }
            }
        }

        /// <summary>
        /// Free text; it does not affect the Save check, but its setter still reruns it.
        /// </summary>
        public string sRemedialActionTaken
        {
            get
            {
                return currentApplianceInspection.sRemedialActionTaken;
            }

            set
            {
                if (currentApplianceInspection.sRemedialActionTaken != value)
                {
                    currentApplianceInspection.sRemedialActionTaken = value;
                    RaisePropertyChanged("sRemedialActionTaken");
                    bSaveButtonEnabled = CheckActionsAreValid();
                }
            }
        }

        /// <summary>
        /// The one answer the actions check requires.
        /// </summary>
        public YESNO enumHasWarningAdviceNoticeBeenIssued
        {
            get
            {
                return currentApplianceInspection.enumHasWarningAdviceNoticeBeenIssued;
            }

            set
            {
                if (currentApplianceInspection.enumHasWarningAdviceNoticeBeenIssued != value)
                {
                    currentApplianceInspection.enumHasWarningAdviceNoticeBeenIssued = value;
                    RaisePropertyChanged("enumHasWarningAdviceNoticeBeenIssued");
                    bSaveButtonEnabled = CheckActionsAreValid();
                }
            }
        }

        /// <summary>
        /// Only the warning-notice answer is required; the defects and remedial-action texts may be
        /// empty.
        /// </summary>
        private bool CheckActionsAreValid()
        {
            if (enumHasWarningAdviceNoticeBeenIssued == YESNO.NOTSET)
            {
                return false;
            }

            return true;
        }
        #endregion
        #endregion

        #region Dropdown List Properties
        /// <summary>
        /// Built once, on first read, from the enum values in the order Enum.GetValues returns
        /// them, skipping NOTSET and mapping each value to its Description() text. Later reads
        /// return the same list instance.
        /// </summary>
        public List<string> PassFailNAList
        {
            get
            {
                if (_PassFailNAList == null)
                {
                    _PassFailNAList = new List<string>();

                    foreach(PASSFAILNA passFailNA in Enum.GetValues(typeof(PASSFAILNA)))
                    {
                        if (passFailNA != PASSFAILNA.NOTSET)
                        {
                            _PassFailNAList.Add(passFailNA.Description());
                        }
                    }
                }

                return _PassFailNAList;
            }
        }

        /// <summary>
        /// Same one-time build for the PASSFAIL values, without NOTSET.
        /// </summary>
        public List<string> PassFailList
        {
            get
            {
                if (_PassFailList == null)
                {
                    _PassFailList = new List<string>();

                    foreach (PASSFAIL passFail in Enum.GetValues(typeof(PASSFAIL)))
                    {
                        if (passFail != PASSFAIL.NOTSET)
                        {
                            _PassFailList.Add(passFail.Description());
                        }
                    }
                }

                return _PassFailList;
            }
        }

        /// <summary>
        /// Same one-time build for YESNONA, so the list offers the NA option but not NOTSET.
        /// </summary>
        public List<string> YesNoNAList
        {
            get
            {
                if (_YesNoNAList == null)
                {
                    _YesNoNAList = new List<string>();

                    foreach (YESNONA yesNoNA in Enum.GetValues(typeof(YESNONA)))
                    {
                        if (yesNoNA != YESNONA.NOTSET)
                        {
                            _YesNoNAList.Add(yesNoNA.Description());
                        }
                    }
                }

                return _YesNoNAList;
            }
        }

        /// <summary>
        /// Same one-time build for YESNO.
        /// </summary>
        public List<string> YesNoList
        {
            get
            {
                if (_YesNoList == null)
                {
                    _YesNoList = new List<string>();

                    foreach (YESNO yesNo in Enum.GetValues(typeof(YESNO)))
                    {
                        if (yesNo != YESNO.NOTSET)
                        {
                            _YesNoList.Add(yesNo.Description());
                        }
                    }
                }

                return _YesNoList;
            }
        }

        /// <summary>
        /// Same one-time build for the measure choice; picking an item eventually drives the title
        /// through enumOperatingPressureOrHeatInput.
        /// </summary>
        public List<string> OperatingPressureOrHeatInputList
        {
            get
            {
                if (_OperatingPressureOrHeatInputList == null)
                {
                    _OperatingPressureOrHeatInputList = new List<string>();

                    foreach (OPERATINGPRESSUREORHEATINPUT operatingPressureOrHeatInput in Enum.GetValues(typeof(OPERATINGPRESSUREORHEATINPUT)))
                    {
                        if (operatingPressureOrHeatInput != OPERATINGPRESSUREORHEATINPUT.NOTSET)
                        {
                            _OperatingPressureOrHeatInputList.Add(operatingPressureOrHeatInput.Description());
                        }
                    }
                }

                return _OperatingPressureOrHeatInputList;
            }
        }

        /// <summary>
        /// Same one-time build for the flue types.
        /// </summary>
        public List<string> FlueTypeNAList
        {
            get
            {
                if (_FlueTypeNAList == null)
                {
                    _FlueTypeNAList = new List<string>();

                    foreach (FLUETYPENA flueTypeNA in Enum.GetValues(typeof(FLUETYPENA)))
                    {
                        if (flueTypeNA != FLUETYPENA.NOTSET)
                        {
                            _FlueTypeNAList.Add(flueTypeNA.Description());
                        }
                    }
                }

                return _FlueTypeNAList;
            }
        }
        #endregion

        #region Button Commands

        /// <summary>
        /// Each read of a command property builds a new RelayCommand. This one tells the shared
        /// select-report view model to offer an operating-pressure reading, then opens the
        /// select-report page; the reading handler registered in the constructor takes the result
        /// when the selectedReading message arrives.
        /// </summary>
        public RelayCommand OnSelectOperatingPressureReadingButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    App.VMLocator.SelectReportVM.readingType = READINGTYPE.OPERATINGPRESSURE;
                    //navigate to Select Report Screen
                    await _navigationService.NavigateToAsync("SelectReportPage", true);
                });
            }
        }

        /// <summary>
        /// The chained assignment stores MIN both on this view model and on the select-report view
        /// model, so the reading handler fills the min slots when the reading returns.
        /// </summary>
        public RelayCommand OnSelectMinFGAReadingButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    App.VMLocator.SelectReportVM.readingType = READINGTYPE.FGA;
                    App.VMLocator.SelectReportVM.fGAMinOrMax = fGAMinOrMax = MINMAX.MIN;

                    //navigate to Select Report Screen
                    await _navigationService.NavigateToAsync("SelectReportPage", true);
                });
            }
        }

        /// <summary>
        /// Same as the min command, but with MAX, so the returned CO and CO2 go to the max slots.
        /// </summary>
        public RelayCommand OnSelectMaxFGAReadingButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    App.VMLocator.SelectReportVM.readingType = READINGTYPE.FGA;
                    App.VMLocator.SelectReportVM.fGAMinOrMax = fGAMinOrMax = MINMAX.MAX;

                    //navigate to Select Report Screen
                    await _navigationService.NavigateToAsync("SelectReportPage", true);
                });
            }
        }



        /// <summary>
        /// The flag is checked here because the RelayCommand has no CanExecute of its own. A step
        /// below 0 is then dropped by the position setter.
        /// </summary>
        public RelayCommand OnPreviousButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if(bPreviousButtonEnabled == false)
                    {
                        return;
                    }
                    currentViewPosition--;
                });
            }
        }
        

        /// <summary>
        /// Moves forward only when the current page's check has passed; a step past the last page
        /// is ignored by the position setter.
        /// </summary>
        public RelayCommand OnNextButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (bNextButtonEnabled == false)
                    {
                        return;
                    }
                    currentViewPosition++;
                });
            }
        }
        
        /// <summary>
        /// Navigates back one page first, then sends the record under the GasSafetyRecordViewModel
        /// notification. OnBackButtonClicked does not await its navigation, so the message goes out
        /// without waiting for it to finish.
        /// </summary>
        public RelayCommand OnSaveButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (bSaveButtonEnabled == false)
                    {
                        return;
                    }

                    OnBackButtonClicked();
                    
                    // The receiver is identified only by this notification string, so changing it
                    // breaks the hand-off.
                    Messenger.Default.Send(new NotificationMessage<ApplianceInspectionModel>(currentApplianceInspection, "GasSafetyRecordViewModel-currentApplianceInspection"));
                });
            }
        }
        #endregion

        #region Page Lifecycle methods
        /// <summary>
        /// Adds the four step pages in wizard order; their indices 0 to 3 are what
        /// OnCurrentTabbedPageChanged compares against. Position 0 is set after the pages are added
        /// because the position setter ignores any index at or beyond the child count.
        /// </summary>
        public void InitialiseCarouselViews()
        {
            carouselPages.Children.Add(new ApplianceInspectionApplianceDetailsContentPage());
            carouselPages.Children.Add(new ApplianceInspectionInspectionDetailsContentPage());
            carouselPages.Children.Add(new ApplianceInspectionCombustionAnalysisReadingsContentPage());
            carouselPages.Children.Add(new ApplianceInspectionActionsContentPage());
            

            currentViewPosition = 0;
            // The first page is on show, so Next starts from the appliance-details check.
            bNextButtonEnabled = CheckApplianceDetailsAreValid();
        }

        /// <summary>
        /// Reruns the check for whichever page became current, because bNextButtonEnabled is shared
        /// and may still hold another page's result. Pages are matched by reference against the
        /// first four children, so InitialiseCarouselViews must have run first; a page that is not
        /// among them changes nothing.
        /// </summary>
        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            if (currentPage == carouselPages.Children[0])
            {
                bNextButtonEnabled = CheckApplianceDetailsAreValid();
            }
            else if (currentPage == carouselPages.Children[1])
            {
                bNextButtonEnabled = CheckInspectionDetailsAreValid();
            }
            else if (currentPage == carouselPages.Children[2])
            {
                bNextButtonEnabled = CheckCombustionAnalysisReadingsAreValid();
            }
            else if (currentPage == carouselPages.Children[3])
            {
                // On the last page only Save is recomputed; Next keeps its previous value.
                bSaveButtonEnabled = CheckActionsAreValid();
            }
        }

        /// <summary>
        /// Rereads every data property each time the page appears, such as after coming back from
        /// another page, so values written straight into the record show up.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            RefreshScreenData();
        }

        /// <summary>
        /// Replaces the container registration with a fresh one, so the next lookup of this view
        /// model type creates a new instance instead of reusing this one with its old record, then
        /// runs Cleanup on this instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<ApplianceInspectionViewModel>();
            SimpleIoc.Default.Register<ApplianceInspectionViewModel>();

            Cleanup();
        }

        /// <summary>
        /// Raises change notifications for the data properties of all four pages so bindings reread
        /// the record. The computed getters (reading texts, ratios and the pressure title) rebuild
        /// their values as they are read. The button flags are not raised here.
        /// </summary>
        public void RefreshScreenData()
        {
            RaisePropertyChanged("sLocation");
            RaisePropertyChanged("sType");
            RaisePropertyChanged("sManufacturer");
            RaisePropertyChanged("sModel");
            RaisePropertyChanged("sGCNumber");
            RaisePropertyChanged("sSerialNumber");
            RaisePropertyChanged("sNotes");
            RaisePropertyChanged("enumOwnedByLandlord");
            RaisePropertyChanged("enumApplianceInspected");
            RaisePropertyChanged("enumFlueType");

            RaisePropertyChanged("enumOperatingPressureOrHeatInput");
            RaisePropertyChanged("sOperatingPressureOrHeatInputTitle");
            RaisePropertyChanged("dOperatingPressureOrHeatInputReading");
            RaisePropertyChanged("enumSafetyDevicesOperatingCorrectly");
            RaisePropertyChanged("enumSatisfactoryVentilation");
            RaisePropertyChanged("enumVisualConditionOfFlue");
            RaisePropertyChanged("enumTerminationSatisfactory");
            RaisePropertyChanged("enumFluePerformanceChecks");
            RaisePropertyChanged("enumWasApplianceServiced");
            RaisePropertyChanged("enumIsApplianceSafeToUse");

            // Reading these text properties rebuilds their backing strings from the record, which
            // also resets the change test their setters use.
            RaisePropertyChanged("sCOMinReadingPPM");
            RaisePropertyChanged("sCO2MinReadingPercent");
            RaisePropertyChanged("sRatioCOAirFreeMinTitle");
            RaisePropertyChanged("sRatioMinReading");
            RaisePropertyChanged("sCOMaxReadingPPM");
            RaisePropertyChanged("sCO2MaxReadingPercent");
            RaisePropertyChanged("sRatioCOAirFreeMaxTitle");
            RaisePropertyChanged("sRatioMaxReading");
            RaisePropertyChanged("sO2MinReadingPercent");
            RaisePropertyChanged("iEfficiencyMinReading");
            RaisePropertyChanged("sEfficiencyMinReadingTitle");
            RaisePropertyChanged("sEfficiencyMinReadingValue");
            RaisePropertyChanged("sO2MaxReadingPercent");
            RaisePropertyChanged("iEfficiencyMaxReading");
            RaisePropertyChanged("sEfficiencyMaxReadingTitle");
            RaisePropertyChanged("sEfficiencyMaxReadingValue");
            RaisePropertyChanged("sCONormalReadingPPM");
            RaisePropertyChanged("sCO2NormalReadingPercent");
            RaisePropertyChanged("sRatioCOAirFreeNormalTitle");
            RaisePropertyChanged("sRatioNormalReading");
            RaisePropertyChanged("sO2NormalReadingPercent");
            RaisePropertyChanged("iEfficiencyNormalReading");
            RaisePropertyChanged("sEfficiencyNormalReadingTitle");
            RaisePropertyChanged("sEfficiencyNormalReadingValue");


            RaisePropertyChanged("sDefectsIdentified");
            RaisePropertyChanged("sRemedialActionTaken");
            RaisePropertyChanged("enumHasWarningAdviceNoticeBeenIssued");
        }

        /// <summary>
        /// Runs the base handling, then pops one page; the task returned by the navigation call is
        /// not awaited.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            _navigationService.GoBackXPagesAsync(1);
        }





        #endregion
    }
}
