/*
 * Backs the Settings page and the sub-pages it opens. It exposes fixed label text, platform-scaled
 * sizes, and read/write properties that pass straight through to the shared App.SettingsData
 * object; each setter writes only when the value differs and then raises its own change
 * notification. Picker lists are built lazily from enum descriptions. The FGA reading order is
 * copied into an observable list when the page appears and written back as row indexes when the
 * user leaves. Leaving through the back button range-checks the CO alert levels and manual timers,
 * then saves the layout, persists App.SettingsData through App.SettingsDB and navigates back; a
 * range failure shows an alert and keeps the page open. Closing the Settings page re-registers the
 * type, so the next visit starts with a fresh instance and empty caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using DorviRen.Navigation;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;
using System.Threading.Tasks;

using Acr.UserDialogs;
using System.Reflection;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Essentials;
using System.IO;
using DorviRen.Pages;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;
using DorviRen.Models;

namespace DorviRen.ViewModels
{
	/// <summary>
	/// Holds little state of its own: two injected services, the FGA layout list, the lazily built
	/// picker lists, a scratch string for the ratio title and a colour converter. Every other value
	/// lives in App.SettingsData, so any two instances read and write the same settings.
	/// </summary>
	public class SettingsViewModel : BaseViewModel
	{
        /// <summary>
        /// Required, and the constructor rejects null, because every page-opening command and the
        /// save-and-go-back path navigate through it.
        /// </summary>
        private readonly INavigationServiceOBDELIA _navigationService;
		/// <summary>
		/// Used only by the range alerts in SaveDataAndGoBackXPagesAsync. The constructor stores it
		/// without a null check, so those alerts need a real instance.
		/// </summary>
		private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Passes null to BaseViewModel and guards only the navigation service.
        /// </summary>
        public SettingsViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) : base(null)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _userDialogs = userDialogs;
        }

        /// <summary>
        /// iOS gets black for the selected tab, every other platform white. The value is worked out
        /// on each read and never raises a change, so it is fixed for the life of the binding.
        /// </summary>
        public Color clrTabbedPageSelectedTabColor
        {
            get
            {
                return (Device.RuntimePlatform == "iOS") ? Color.Black : Color.White;
            }
        }
        /// <summary>
        /// Same platform split as the tab colour: black text on iOS, white elsewhere.
        /// </summary>
        public Color clrSegmentedControlSelectedTextColor
        {
            get
            {
                return (Device.RuntimePlatform == "iOS") ? Color.Black : Color.White;
            }
        }
        /// <summary>
        /// The title and label properties from here down return fixed English text and never raise
        /// a change, so a view reads each of them once.
        /// </summary>
        public string sPageTitle
        {
            get { return "Settings"; }
        }
		public string sUnitsTitle
		{
			get { return "Units"; }
		}
		public string sAlertLevelsTitle
		{
			get { return "Alert Levels"; }
		}
		public string sTimersTitle
		{
			get { return "Timers"; }
		}
		public string sOtherTitle
		{
			get { return "Other"; }
		}
		public string sCalibrationTitle
		{
			get { return "Calibration"; }
		}
        public string sJobManagementTitle
        {
            get { return "Job Management"; }
        }
        public string sLayoutsTitle
        {
            get { return "FGA Layout"; }
        }
        public string sLayoutsInfoTitle
        {
            get { return "Drag and Drop to reorder FGA Layout"; }
        }
        public string sBackupRestoreTitle
        {
            get { return "Backup & Restore"; }
        }
        public string sInitialStartScreenLabel
        {
            get { return "Initial Start Screen:"; }
        }
        public string sSelectInitialStartScreenLabel
        {
            get { return "Select Initial Start Screen"; }
        }
        public string sLocationLabel
        {
            get { return "Location/Region:"; }
        }
        public string sSelectLocationLabel
        {
            get { return "Select Location/Region"; }
        }
        public string sTemperatureUnitsLabel
        {
			get { return "Temperature Units:"; }
		}
		public string sSelectTemperatureUnitsLabel
		{
			get { return "Select Temperature Units"; }
		}
		public string sPressureUnitsLabel
		{
			get { return "Pressure Units:"; }
		}
		public string sSelectPressureUnitsLabel
		{
			get { return "Select Pressure Units"; }
		}
		public string sHighPressureUnitsLabel
		{
			get { return "Refrigeration Pressure Units:"; }
		}
		public string sSelectHighPressureUnitsLabel
		{
			get { return "Select Refrigeration Pressure Units"; }
		}
		public string sLengthUnitsLabel
		{
			get { return "Length Units:"; }
		}
		public string sSelectLengthUnitsLabel
		{
			get { return "Select Length Units"; }
		}
		public string sVolumeFlowUnitsLabel
		{
			get { return "Volume Flow Units:"; }
		}
		public string sSelectVolumeFlowUnitsLabel
		{
			get { return "Select Volume Flow Units"; }
		}
		public string sAirVelocityUnitsLabel
		{
			get { return "Velocity Units (Air):"; }
		}
		public string sSelectAirVelocityUnitsLabel
		{
			get { return "Select Velocity Units (Air)"; }
		}
		public string sVibrationVelocityUnitsLabel
		{
			get { return "Velocity Units (Vibration):"; }
		}
		public string sSelectVibrationVelocityUnitsLabel
		{
			get { return "Select Velocity Units (Vibration)"; }
		}
        public string sFGAO2CO2DPsLabel
        {
			get { return "FGA O2 & CO2 DPs:"; }
		}
		public string sSelectFGAO2CO2DPsLabel
		{
			get { return "Select FGA O2 & CO2 DPs"; }
		}
        public string sReportSaveAsTypeLabel
        {
            get { return "Report Save As File Type:"; }
        }
        public string sReminderMessagesLabel
		{
            get { return "Reminder Messages:"; }
        }
        public string sSelectLabel
		{
            get { return "Select"; }
        }
        public string sThemeColorLabel
        {
            get { return "Theme Colour:"; }
        }
        public string sSelectThemeColourLabel
        {
            get { return "Select Theme Colour"; }
        }
        public string sDeviceSleepModeLabel
        {
            get { return "Device Sleep Mode:"; }
        }
        public string sSP341MultiPointReportQuestionLabel
		{
            get { return "SP341 MultiPoint Report Question:"; }
        }
        public string sHighCOAlertLevelLabel
        {
            get { return "High CO Alert Level (PPM):"; }
        }
        public string sAmbientCOAlertLevelLabel
		{
            get { return "Ambient CO Alert Level (PPM):"; }
        }
        public string sLBTLetByManualTimerLabel
		{
            get { return "LetBy Manual Timer (Secs):"; }
        }
        public string sLBTStabilisationManualTimerLabel
		{
            get { return "Stabilisation Manual Timer (Secs):"; }
        }
        public string sLBTTightnessManualTimerLabel
		{
            get { return "Tightness Manual Timer (Secs):"; }
        }
        public string sSP341FieldCalibrationButtonLabel
        {
			get { return "SP341 Field Calibration"; }
		}
        public string sCustomerPortalLabel
        {
			get { return "Customer Portal"; }
		}
        public string sCompanyDetailsLabel
        {
            get { return "Company Details"; }
        }
        public string sEngineerDetailsLabel
        {
            get { return "Engineer Details"; }
        }
        /// <summary>
        /// The popup title, placeholder, the two button captions and the validation message are
        /// handed together to InputCompanyCodeDialog by OnEditCompanyCodeButtonClicked.
        /// </summary>
        public string sCompanyCodeLabel
        {
            get { return "Enter Company Code"; }
        }
        public string sCodeLabel
        {
            get { return "Code"; }
        }
        public string sSetLabel
        {
            get { return "Set"; }
        }
        public string sCancelLabel
        {
            get { return "Cancel"; }
        }
        /// <summary>
        /// Shown inside the code popup when Set is tapped while the entry is empty; the popup then
        /// stays open.
        /// </summary>
        public string sInputErrorLabel
        {
            get { return "Please input a valid Company Code!"; }
        }
        public string sFGALayoutTypeTitle
        {
            get { return "FGA Layout Type:"; }
        }
        public string sSelectFGALayoutTypeTitle
        {
            get { return "Select FGA Layout Type"; }
        }
        public string sFGALayoutFontSizeTitle
        {
            get { return "FGA Layout Font Size:"; }
        }
        public string sSelectFGALayoutFontSizeTitle
        {
            get { return "Select FGA Layout Font Size"; }
        }
        /// <summary>
        /// The names from here down label the rows of the FGA layout list.
        /// LoadFGALayoutFromSettings copies each one into an item's sName when it builds the list,
        /// so a changed name shows only after the list is rebuilt.
        /// </summary>
        public string sPressureTitle
        {
            get { return "Pressure"; }
        }
        public string sPressure2Title
        {
            get { return "Pressure (2)"; }
        }
        public string sCarbonMonoxideTitle
        {
            get { return "Carbon Monoxide (CO)"; }
        }
        public string sCarbonDioxideTitle
        {
            get { return "Carbon Dioxide (CO2)"; }
        }
        public string sOxygenTitle
        {
            get { return "Oxygen (O2)"; }
        }
        public string sNOTitle
        {
            get { return "Nitrogen Monoxide (NO)"; }
        }
        public string sNOxTitle
        {
            get { return "Nitrogen Oxides (NOx)"; }
        }
        public string sExcessAirTitle
        {
            get { return "Excess Air"; }
        }
        public string sTemperature1Title
        {
            get { return "T1 (Probe)"; }
        }
        public string sTemperature2Title
        {
            get { return "T2 (Ambient/Internal)"; }
        }
        public string sTemperatureDifferenceTitle
        {
            get { return "Difference (T1-T2)"; }
        }
        /// <summary>
        /// Not a fixed string. It follows the Description text of the stored efficiency setting, so
        /// changing iEfficiency changes the name given to the efficiency row the next time the
        /// layout list is built.
        /// </summary>
        public string sEfficiencyTitle
        {
            get { return App.SettingsData.iEfficiency.Description(); }
        }
        /// <summary>
        /// Scratch store only: the getter below overwrites it on every read before returning it, so
        /// a value written here from outside does not survive the next read.
        /// </summary>
        public string _sRatioTitle;
        /// <summary>
        /// Chooses the ratio row name by location. United Kingdom gets "Ratio (CO/CO2)" and North
        /// America "CO Air Free". Canada follows iRatioOrCOAirFree: RATIO gives the ratio text and
        /// any other value the air-free text. Every other location falls back to the ratio text.
        /// Example: CANADA with iRatioOrCOAirFree set to RATIO returns "Ratio (CO/CO2)".
        /// </summary>
        public string sRatioTitle
        {
            get {
                if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                {
                    _sRatioTitle = "Ratio (CO/CO2)";
                }
                else if (App.SettingsData.iLocation == LOCATION.NORTHAMERICA)
                {
                    _sRatioTitle = "CO Air Free";
                }
                else if (App.SettingsData.iLocation == LOCATION.CANADA)
                {
                    if (App.SettingsData.iRatioOrCOAirFree == RATIOORCOAIRFREE.RATIO)
                    {
                        _sRatioTitle = "Ratio (CO/CO2)";
                    }
                    else
                    {
                        _sRatioTitle = "CO Air Free";
                    }
                }
                else
                {
                    _sRatioTitle = "Ratio (CO/CO2)";
                }

                return _sRatioTitle;
            }
        }
        /// <summary>
        /// Fixed at true, so the field calibration button is enabled for every platform and
        /// location; the Bluetooth permission check happens only when it is tapped.
        /// </summary>
        public bool bSP341FieldCalibrationButtonEnabled
        {
			get { return true; }
		}
        /// <summary>
        /// Working copy of the reading order shown in the drag-and-drop list.
        /// LoadFGALayoutFromSettings fills it, the view reorders it, and SaveFGALayoutToSettings
        /// empties it. OnAppearing reloads it only while it is empty, so an unsaved reorder
        /// survives trips to the child pages that use this same instance.
        /// </summary>
        public ObservableCollection<FGALayoutModel> listDisplayFGALayout { get; set; } = new ObservableCollection<FGALayoutModel>();

        /// <summary>
        /// Reads the nullable stored setting through .Value, so the stored setting must hold a
        /// value; when it is null the getter throws InvalidOperationException.
        /// </summary>
        public FGALAYOUTTYPE enumFGALayoutType
        {
            get { return App.SettingsData.enumFGALayoutType.Value; }
            set 
            {
                if (App.SettingsData.enumFGALayoutType != value)
                {
                    App.SettingsData.enumFGALayoutType = value;
                    RaisePropertyChanged(() => enumFGALayoutType);
                    // bLayoutListVisible is computed from this value, so its change is raised here
                    // as well; without it the reorder list would not show or hide when the layout
                    // type changes.
                    RaisePropertyChanged(() => bLayoutListVisible);
                }
            }
        }
        /// <summary>
        /// Same nullable pass-through as the layout type. No other property depends on the font
        /// size, so only its own change is raised.
        /// </summary>
        public FGALAYOUTFONTSIZE enumFGALayoutFontSize
        {
            get { return App.SettingsData.enumFGALayoutFontSize.Value; }
            set 
            {
                if (App.SettingsData.enumFGALayoutFontSize != value)
                {
                    App.SettingsData.enumFGALayoutFontSize = value;
                    RaisePropertyChanged(() => enumFGALayoutFontSize);
                }
            }
        }
        /// <summary>
        /// The reorder list is hidden only for the CUSTOMTPI layout type; every other type shows
        /// it.
        /// </summary>
        public bool bLayoutListVisible
        {
            get { return enumFGALayoutType != FGALAYOUTTYPE.CUSTOMTPI; }
        }

        /// <summary>
        /// Builds one item for each of the thirteen reading types, pairing its enum id and display
        /// name with the row number stored in App.SettingsData. It then sorts by that row number
        /// and copies the result into listDisplayFGALayout. Each stored row is read through .Value,
        /// so a missing row value throws. OrderBy is stable, so items with equal row numbers keep
        /// the build order: if Pressure and CO both store 0, Pressure stays ahead of CO.
        /// </summary>
        public void LoadFGALayoutFromSettings()
        {
            FGALayoutModel item = new FGALayoutModel();
            List<FGALayoutModel> pulledList = new List<FGALayoutModel>();

            // Each block allocates a fresh model. Reusing one instance would add the same object
            // thirteen times, and every row would show the last name and order.
            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.Pressure;
            item.sName = sPressureTitle;
            item.iOrder = App.SettingsData.iFGALayoutRowPressure.Value;
            pulledList.Add(item);

            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.Pressure2;
            item.sName = sPressure2Title;
            item.iOrder = App.SettingsData.iFGALayoutRowPressure2.Value;
            pulledList.Add(item);

            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.CO;
            item.sName = sCarbonMonoxideTitle;
            item.iOrder = App.SettingsData.iFGALayoutRowCO.Value;
            pulledList.Add(item);

            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.CO2;
            item.sName = sCarbonDioxideTitle;
            item.iOrder = App.SettingsData.iFGALayoutRowCO2.Value;
            pulledList.Add(item);

            // The ratio name depends on the location when the list is built. Changing location
            // while the list is loaded leaves the old name on this row until the next load.
            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.Ratio;
            item.sName = sRatioTitle;
            item.iOrder = App.SettingsData.iFGALayoutRowRatio.Value;
            pulledList.Add(item);

            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.O2;
            item.sName = sOxygenTitle;
            item.iOrder = App.SettingsData.iFGALayoutRowO2.Value;
            pulledList.Add(item);

            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.NO;
            item.sName = sNOTitle;
            item.iOrder = App.SettingsData.iFGALayoutRowNO.Value;
            pulledList.Add(item);

            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.NOx;
            item.sName = sNOxTitle;
            item.iOrder = App.SettingsData.iFGALayoutRowNOx.Value;
            pulledList.Add(item);

            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.XAir;
            item.sName = sExcessAirTitle;
            item.iOrder = App.SettingsData.iFGALayoutRowXAir.Value;
            pulledList.Add(item);

            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.Temp1;
            item.sName = sTemperature1Title;
            item.iOrder = App.SettingsData.iFGALayoutRowTemp1.Value;
            pulledList.Add(item);

            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.Temp2;
            item.sName = sTemperature2Title;
            item.iOrder = App.SettingsData.iFGALayoutRowTemp2.Value;
            pulledList.Add(item);

            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.TempDiff;
            item.sName = sTemperatureDifferenceTitle;
            item.iOrder = App.SettingsData.iFGALayoutRowTempDiff.Value;
            pulledList.Add(item);

            // Built last, with its name taken from the current efficiency setting rather than a
            // fixed string.
            item = new FGALayoutModel();
            item.enumID = FGAREADINGTYPE.Efficiency;
            item.sName = sEfficiencyTitle;
            item.iOrder = App.SettingsData.iFGALayoutRowEfficiency.Value;
            pulledList.Add(item);

            //order list before adding to display list
            listDisplayFGALayout.Clear();
            // Sorts ascending by iOrder. Stored rows 3, 0 and 1 for Pressure, Pressure2 and CO
            // give the display order Pressure2, CO, Pressure. Sorting before filling lets the
            // observable collection be filled in one pass in final order.
            List<FGALayoutModel> tempList = pulledList.OrderBy(p => p.iOrder).ToList();
            foreach (var item2 in tempList)
            {
                listDisplayFGALayout.Add(item2);
            }
        }

        /// <summary>
        /// Writes each item's current list position back as its row number, so rows are renumbered
        /// 0 to Count-1 in displayed order whatever gaps or ties the stored values had. Example:
        /// stored rows 5, 9 and 2 load in the order 2, 5, 9 and save as 0, 1, 2. A reading type
        /// missing from the list keeps its previous stored row. Only App.SettingsData is changed;
        /// within this class, persisting it is left to SaveDataAndGoBackXPagesAsync.
        /// </summary>
        public void SaveFGALayoutToSettings()
        {
            for (int i = 0; i < listDisplayFGALayout.Count; i++)
            {
                // Matches by enumID rather than position, because the drag-and-drop reorder moves
                // items freely; an item whose id is none of the thirteen listed types is skipped.
                if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.Pressure)
                {
                    App.SettingsData.iFGALayoutRowPressure = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.Pressure2)
                {
                    App.SettingsData.iFGALayoutRowPressure2 = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.CO)
                {
                    App.SettingsData.iFGALayoutRowCO = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.CO2)
                {
                    App.SettingsData.iFGALayoutRowCO2 = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.Ratio)
                {
                    App.SettingsData.iFGALayoutRowRatio = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.O2)
                {
                    App.SettingsData.iFGALayoutRowO2 = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.NO)
                {
                    App.SettingsData.iFGALayoutRowNO = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.NOx)
                {
                    App.SettingsData.iFGALayoutRowNOx = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.XAir)
                {
                    App.SettingsData.iFGALayoutRowXAir = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.Temp1)
                {
                    App.SettingsData.iFGALayoutRowTemp1 = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.Temp2)
                {
                    App.SettingsData.iFGALayoutRowTemp2 = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.TempDiff)
                {
                    App.SettingsData.iFGALayoutRowTempDiff = i;
                }
                else if (listDisplayFGALayout[i].enumID == FGAREADINGTYPE.Efficiency)
                {
                    App.SettingsData.iFGALayoutRowEfficiency = i;  
                }
            }

            // Emptying the list makes the next OnAppearing rebuild it from the rows just written,
            // so the list and the stored rows start from the same order on the next visit.
            listDisplayFGALayout.Clear();
        }

        /// <summary>
        /// Base size 10, passed through App.ScaleSize and recomputed on each read; the button and
        /// picker-label sizes below use the same base.
        /// </summary>
        public int iLabelFontSize
        {
            get 
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(10);
                }

                return App.ScaleSize(10);
            }
        }
        public int iButtonFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(10);
                }

                return App.ScaleSize(10);
            }
        }
        public int iPickerLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(10);
                }
                
                return App.ScaleSize(10);
            }
        }
        /// <summary>
        /// Entry text uses a base of 12, slightly larger than the labels and buttons at 10.
        /// </summary>
        public int iEntryFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(12);
                }
                
                return App.ScaleSize(12);
            }
        }
        /// <summary>
        /// Padding comes from AppResources: one method for iOS, another for every other platform.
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
        /// Spacing values are scaled from fixed bases through App.ScaleSize: margin 4, padding and
        /// corner radius 15, border width 1.
        /// </summary>
        public int iMargin
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(4);
                }

                return App.ScaleSize(4);
            }
        }
        public int iPadding
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(15);
                }

                return App.ScaleSize(15);
            }
        }
        public int iCornerRadius
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(15);
                }

                return App.ScaleSize(15);
            }
        }
        public int iBorderWidth
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(1);
                }

                return App.ScaleSize(1);
            }
        }
        /// <summary>
        /// Row height for the FGA layout list items, scaled from a base of 80.
        /// </summary>
        public int iFGAListItemHeightSize
        {
            get
            {
                return App.ScaleSize(80);
            }
        }

        /// <summary>
        /// Re-registering gives the locator a fresh instance next time the page opens, so cached
        /// lists and the FGA list are not carried over. Only the Settings page's own close does it:
        /// the pages it opens share this instance, and the Settings page stays open on it.
        /// </summary>
        public override void OnPopAsync(Page page)
		{
            // Pops of any other page return here without touching the registration or the
            // instance's state.
            if (!(page is SettingsPage))
            {
                return;
            }
            // Unregistering drops the cached instance; registering again makes the type
            // resolvable, so the next request builds a new instance.
            SimpleIoc.Default.Unregister<SettingsViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
            Cleanup();
		}

        /// <summary>
        /// The pass-through setters from here down write to App.SettingsData only when the value
        /// differs and then raise their own change, so writing the current value again does
        /// nothing. Within this class App.SettingsData is persisted only in
        /// SaveDataAndGoBackXPagesAsync.
        /// </summary>
        public bool bJobsEnabled
        {
            get 
            {
                return App.SettingsData.bJobsEnabled;
            }
            set 
            {
                if (App.SettingsData.bJobsEnabled != value) 
				{
					App.SettingsData.bJobsEnabled = value;
					RaisePropertyChanged(()=> bJobsEnabled);	
				}
            }
        }
		public INITIALSTARTPAGE iInitialStartPage
        {
            get 
            {
                return App.SettingsData.iInitialStartPage;
            }
            set 
            {
                if (App.SettingsData.iInitialStartPage != value) 
				{
					App.SettingsData.iInitialStartPage = value;
					RaisePropertyChanged(()=> iInitialStartPage);	
				}
            }
        }
        /// <summary>
        /// True only for UNITEDKINGDOM. The iLocation setter raises this, so controls bound to it
        /// update as soon as the region changes.
        /// </summary>
        public bool bOnlyForUK
        {
            get
            {
                return App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM;
            }
        }
        /// <summary>
        /// Changing region resets all seven unit settings to that region's defaults, overwriting
        /// any units the user picked earlier.
        /// </summary>
        public LOCATION iLocation
        {
            get 
            {
                return App.SettingsData.iLocation;
            }
            set 
            {
                if (App.SettingsData.iLocation != value) 
				{
					App.SettingsData.iLocation = value;
					RaisePropertyChanged(()=> iLocation);
                    // sRatioTitle also depends on location but is not raised here; the ratio row
                    // name changes only when the layout list is rebuilt.
                    RaisePropertyChanged(() => bOnlyForUK);

                    // The units are assigned through this class's own properties, not straight to
                    // App.SettingsData, so each raises its change and calls its Update method; a
                    // unit already at the target value is left alone by its setter's guard.
                    // Example: United Kingdom to North America changes temperature DegC to DegF,
                    // pressure MBAR to INH2O, length CM to INCH and vibration MMS to INCHS, while
                    // high pressure, volume flow and air velocity already match and do nothing.
                    if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        this.iTemperatureUnits = TEMPERATUREUNITS.DegC;
                        this.iPressureUnits = PRESSUREUNITS.MBAR;
                        this.iHighPressureUnits = HIGHPRESSUREUNITS.PSI;
                        this.iLengthUnits = LENGTHUNITS.CM;
                        this.iVolumeFlowUnits = VOLUMEFLOWUNITS.CFM;
                        this.iAirVelocityUnits = AIR_VELOCITYUNITS.MS;
                        this.iVibrationVelocityUnits = VIBRATION_VELOCITYUNITS.MMS;
                    }
                    else if (App.SettingsData.iLocation == LOCATION.NORTHAMERICA)
                    {
                        this.iTemperatureUnits = TEMPERATUREUNITS.DegF;
                        this.iPressureUnits = PRESSUREUNITS.INH2O;
                        this.iHighPressureUnits = HIGHPRESSUREUNITS.PSI;
                        this.iLengthUnits = LENGTHUNITS.INCH;
                        this.iVolumeFlowUnits = VOLUMEFLOWUNITS.CFM;
                        this.iAirVelocityUnits = AIR_VELOCITYUNITS.MS;
                        this.iVibrationVelocityUnits = VIBRATION_VELOCITYUNITS.INCHS;
                    }
                    else if (App.SettingsData.iLocation == LOCATION.CANADA)
                    {
                        this.iTemperatureUnits = TEMPERATUREUNITS.DegF;
                        this.iPressureUnits = PRESSUREUNITS.INH2O;
                        this.iHighPressureUnits = HIGHPRESSUREUNITS.PSI;
                        this.iLengthUnits = LENGTHUNITS.INCH;
                        this.iVolumeFlowUnits = VOLUMEFLOWUNITS.CFM;
                        this.iAirVelocityUnits = AIR_VELOCITYUNITS.MS;
                        this.iVibrationVelocityUnits = VIBRATION_VELOCITYUNITS.MMS;
                    }
                    else 
                    {
                        this.iTemperatureUnits = TEMPERATUREUNITS.DegC;
                        this.iPressureUnits = PRESSUREUNITS.MBAR;
                        this.iHighPressureUnits = HIGHPRESSUREUNITS.PSI;
                        this.iLengthUnits = LENGTHUNITS.CM;
                        this.iVolumeFlowUnits = VOLUMEFLOWUNITS.CFM;
					    this.iAirVelocityUnits = AIR_VELOCITYUNITS.MS;
					    this.iVibrationVelocityUnits = VIBRATION_VELOCITYUNITS.MMS;
                    }
				}
            }
        }
        /// <summary>
        /// Each unit setter stores the new value and raises its change before calling its
        /// App.SettingsData Update method, so that method runs with the new unit already stored.
        /// </summary>
        public TEMPERATUREUNITS iTemperatureUnits	
        {
            get 
            {
                return App.SettingsData.iTemperatureUnits;
            }
            set 
            {
                if (App.SettingsData.iTemperatureUnits != value) 
				{
					App.SettingsData.iTemperatureUnits = value;
					RaisePropertyChanged(()=> iTemperatureUnits);
					App.SettingsData.UpdateTemperatureUnits();
				}
            }
        }
        public PRESSUREUNITS iPressureUnits
        {
            get 
            {
                return App.SettingsData.iPressureUnits;
            }
            set 
            {
                if (App.SettingsData.iPressureUnits != value) 
				{
					App.SettingsData.iPressureUnits = value;
					RaisePropertyChanged(()=> iPressureUnits);	
					App.SettingsData.UpdatePressureUnits();
				}
            }
        }
        /// <summary>
        /// Unlike the other unit settings, the stored value is nullable and read through .Value, so
        /// a stored null throws here.
        /// </summary>
        public HIGHPRESSUREUNITS iHighPressureUnits
        {
            get
            {
                return App.SettingsData.iHighPressureUnits.Value;
            }
            set 
            {
                if (App.SettingsData.iHighPressureUnits != value) 
				{
					App.SettingsData.iHighPressureUnits = value;
					RaisePropertyChanged(()=> iHighPressureUnits);	
					App.SettingsData.UpdateHighPressureUnits();
				}
            }
        }
        public LENGTHUNITS iLengthUnits
        {
            get 
            {
                return App.SettingsData.iLengthUnits;
            }
            set 
            {
                if (App.SettingsData.iLengthUnits != value) 
				{
					App.SettingsData.iLengthUnits = value;
					RaisePropertyChanged(()=> iLengthUnits);	
					App.SettingsData.UpdateLengthUnits();
				}
            }
        }
        public VOLUMEFLOWUNITS iVolumeFlowUnits
        {
            get 
            {
                return App.SettingsData.iVolumeFlowUnits;
            }
            set 
            {
                if (App.SettingsData.iVolumeFlowUnits != value) 
				{
					App.SettingsData.iVolumeFlowUnits = value;
					RaisePropertyChanged(()=> iVolumeFlowUnits);	
					App.SettingsData.UpdateVolumeFlowUnits();
				}
            }
        }
		public AIR_VELOCITYUNITS iAirVelocityUnits
		{
			get 
            {
                return App.SettingsData.iAirVelocityUnits;
            }
			set 
			{
                if (App.SettingsData.iAirVelocityUnits != value) 
				{
					App.SettingsData.iAirVelocityUnits = value;
					RaisePropertyChanged(()=> iAirVelocityUnits);	
					App.SettingsData.UpdateAirVelocityUnits();
				}
            }
		}
		public VIBRATION_VELOCITYUNITS iVibrationVelocityUnits
		{
			get 
            {
                return App.SettingsData.iVibrationVelocityUnits;
            }
			set 
			{
                if (App.SettingsData.iVibrationVelocityUnits != value) 
				{
					App.SettingsData.iVibrationVelocityUnits = value;
					RaisePropertyChanged(()=> iVibrationVelocityUnits);	
					App.SettingsData.UpdateVibrationVelocityUnits();
				}
            }
		}
        public REPORTSAVEASTYPE enumReportSaveAsType
        {
            get
            {
                return App.SettingsData.enumReportSaveAsType;
            }
            set
            {
                if (App.SettingsData.enumReportSaveAsType != value)
                {
                    App.SettingsData.enumReportSaveAsType = value;
                    RaisePropertyChanged(() => enumReportSaveAsType);
                }
            }
        }
        public SHOWHIDE iReminderMessages
		{
            get 
			{
				return App.SettingsData.iReminderMessages;
			}
            set 
			{
                if (App.SettingsData.iReminderMessages != value) 
				{
					App.SettingsData.iReminderMessages = value;
					RaisePropertyChanged(()=> iReminderMessages);	
				}
			}
        }
        /// <summary>
        /// Besides storing the choice, passes the newly stored value to App.DeviceSleepMode on
        /// every real change; picking the current value again calls nothing.
        /// </summary>
        public ENABLEDISABLE2 iDeviceSleepMode
        {
            get
            {
                return App.SettingsData.iDeviceSleepMode;
            }
            set
            {
                if (App.SettingsData.iDeviceSleepMode != value)
                {
                    App.SettingsData.iDeviceSleepMode = value;
                    RaisePropertyChanged(() => iDeviceSleepMode);
                    App.DeviceSleepMode(App.SettingsData.iDeviceSleepMode);
                }
            }
        }
        public ENABLEDISABLE iSP341MultiPointReportQuestion
		{
            get 
			{
                return App.SettingsData.iSP341MultiPointReportQuestion;
			}
            set 
			{
                if (App.SettingsData.iSP341MultiPointReportQuestion != value) 
				{
					App.SettingsData.iSP341MultiPointReportQuestion = value;
					RaisePropertyChanged(()=> iSP341MultiPointReportQuestion);	
				}
			}
        }
        /// <summary>
        /// Nullable like the layout settings and read through .Value, so the stored setting must
        /// hold a value.
        /// </summary>
        public FGAO2CO2DPS enumFGAO2CO2DPs
        {
            get { return App.SettingsData.enumFGAO2CO2DPs.Value; }
            set
            {
                if (App.SettingsData.enumFGAO2CO2DPs != value)
                {
                    App.SettingsData.enumFGAO2CO2DPs = value;
                    RaisePropertyChanged(() => enumFGAO2CO2DPs);
                }
            }
        }
        /// <summary>
        /// Has no range check on leaving, unlike the CO alert levels and the manual timers.
        /// </summary>
        public int iBTScanTimeout
        {
            get
            {
                return App.SettingsData.iBTScanTimeout;
            }
            set
            {
                if (App.SettingsData.iBTScanTimeout != value)
                {
                    App.SettingsData.iBTScanTimeout = value;
                    RaisePropertyChanged(() => iBTScanTimeout);
                }
            }
        }
        /// <summary>
        /// The level and its Min and Max bounds are all settings. SaveDataAndGoBackXPagesAsync
        /// checks the level against bounds read straight from App.SettingsData, inclusive at both
        /// ends. The stored level is nullable and read through .Value.
        /// </summary>
        public int iHighCOAlertLevelPPM
        {
            get
            {
                return App.SettingsData.iHighCOAlertLevelPPM.Value;
            }
            set
            {
                if (App.SettingsData.iHighCOAlertLevelPPM != value)
                {
                    App.SettingsData.iHighCOAlertLevelPPM = value;
                    RaisePropertyChanged(() => iHighCOAlertLevelPPM);
                }
            }
        }
        public int iHighCOAlertLevelPPMMin
        {
            get
            {
                return App.SettingsData.iHighCOAlertLevelPPMMin;
            }
            set
            {
                if (App.SettingsData.iHighCOAlertLevelPPMMin != value)
                {
                    App.SettingsData.iHighCOAlertLevelPPMMin = value;
                    RaisePropertyChanged(() => iHighCOAlertLevelPPMMin);
                }
            }
        }
        public int iHighCOAlertLevelPPMMax
        {
            get
            {
                return App.SettingsData.iHighCOAlertLevelPPMMax;
            }
            set
            {
                if (App.SettingsData.iHighCOAlertLevelPPMMax != value)
                {
                    App.SettingsData.iHighCOAlertLevelPPMMax = value;
                    RaisePropertyChanged(() => iHighCOAlertLevelPPMMax);
                }
            }
        }
        /// <summary>
        /// Builds the range hint from the current bounds, recomputed on each read. Min 10 and Max
        /// 1000 give "Please input a number between 10 &amp; 1000".
        /// </summary>
        public string sHighCOAlertLevelValidationMessage
        {
            get
            {
                return string.Format("Please input a number between {0} & {1}", iHighCOAlertLevelPPMMin, iHighCOAlertLevelPPMMax);
            }
        }
        /// <summary>
        /// Same pattern as the high CO level: a nullable level read through .Value, editable Min
        /// and Max bounds, and a hint built from them.
        /// </summary>
        public int iAmbientCOAlertLevelPPM
        {
            get
            {
                return App.SettingsData.iAmbientCOAlertLevelPPM.Value;
            }
            set
            {
                if (App.SettingsData.iAmbientCOAlertLevelPPM != value)
                {
                    App.SettingsData.iAmbientCOAlertLevelPPM = value;
                    RaisePropertyChanged(() => iAmbientCOAlertLevelPPM);
                }
            }
        }
        public int iAmbientCOAlertLevelPPMMin
        {
            get
            {
                return App.SettingsData.iAmbientCOAlertLevelPPMMin;
            }
            set
            {
                if (App.SettingsData.iAmbientCOAlertLevelPPMMin != value)
                {
                    App.SettingsData.iAmbientCOAlertLevelPPMMin = value;
                    RaisePropertyChanged(() => iAmbientCOAlertLevelPPMMin);
                }
            }
        }
        public int iAmbientCOAlertLevelPPMMax
        {
            get
            {
                return App.SettingsData.iAmbientCOAlertLevelPPMMax;
            }
            set
            {
                if (App.SettingsData.iAmbientCOAlertLevelPPMMax != value)
                {
                    App.SettingsData.iAmbientCOAlertLevelPPMMax = value;
                    RaisePropertyChanged(() => iAmbientCOAlertLevelPPMMax);
                }
            }
        }
        public string sAmbientCOAlertLevelValidationMessage
        {
            get
            {
                return string.Format("Please input a number between {0} & {1}", iAmbientCOAlertLevelPPMMin, iAmbientCOAlertLevelPPMMax);
            }
        }
        /// <summary>
        /// Manual timer lengths in seconds. Each has editable Min and Max bounds and a hint string,
        /// and each is range-checked on leaving, in the order let-by, stabilisation, tightness.
        /// </summary>
        public int iLetByManualTimerSecs
        {
            get
            {
                return App.SettingsData.iLetByManualTimerSecs.Value;
            }
            set
            {
                if (App.SettingsData.iLetByManualTimerSecs != value)
                {
                    App.SettingsData.iLetByManualTimerSecs = value;
                    RaisePropertyChanged(() => iLetByManualTimerSecs);
                }
            }
        }
        public int iLetByManualTimerSecsMin
        {
            get
            {
                return App.SettingsData.iLetByManualTimerSecsMin;
            }
            set
            {
                if (App.SettingsData.iLetByManualTimerSecsMin != value)
                {
                    App.SettingsData.iLetByManualTimerSecsMin = value;
                    RaisePropertyChanged(() => iLetByManualTimerSecsMin);
                }
            }
        }
        public int iLetByManualTimerSecsMax
        {
            get
            {
                return App.SettingsData.iLetByManualTimerSecsMax;
            }
            set
            {
                if (App.SettingsData.iLetByManualTimerSecsMax != value)
                {
                    App.SettingsData.iLetByManualTimerSecsMax = value;
                    RaisePropertyChanged(() => iLetByManualTimerSecsMax);
                }
            }
        }
        /// <summary>
        /// Same hint format as the alert levels, filled with this timer's bounds.
        /// </summary>
        public string sLetByManualTimerValidationMessage
        {
            get
            {
                return string.Format("Please input a number between {0} & {1}", iLetByManualTimerSecsMin, iLetByManualTimerSecsMax);
            }
        }
        public int iLBTStabilisationManualTimerSecs
        {
            get
            {
                return App.SettingsData.iLBTStabilisationManualTimerSecs.Value;
            }
            set
            {
                if (App.SettingsData.iLBTStabilisationManualTimerSecs != value)
                {
                    App.SettingsData.iLBTStabilisationManualTimerSecs = value;
                    RaisePropertyChanged(() => iLBTStabilisationManualTimerSecs);
                }
            }
        }
        public int iLBTStabilisationManualTimerSecsMin
        {
            get
            {
                return App.SettingsData.iLBTStabilisationManualTimerSecsMin;
            }
            set
            {
                if (App.SettingsData.iLBTStabilisationManualTimerSecsMin != value)
                {
                    App.SettingsData.iLBTStabilisationManualTimerSecsMin = value;
                    RaisePropertyChanged(() => iLBTStabilisationManualTimerSecsMin);
                }
            }
        }
        public int iLBTStabilisationManualTimerSecsMax
        {
            get
            {
                return App.SettingsData.iLBTStabilisationManualTimerSecsMax;
            }
            set
            {
                if (App.SettingsData.iLBTStabilisationManualTimerSecsMax != value)
                {
                    App.SettingsData.iLBTStabilisationManualTimerSecsMax = value;
                    RaisePropertyChanged(() => iLBTStabilisationManualTimerSecsMax);
                }
            }
        }
        public string sLBTStabilisationManualValidationMessage
        {
            get
            {
                return string.Format("Please input a number between {0} & {1}", iLBTStabilisationManualTimerSecsMin, iLBTStabilisationManualTimerSecsMax);
            }
        }
        public int iLBTTightnessManualTimerSecs
        {
            get
            {
                return App.SettingsData.iLBTTightnessManualTimerSecs.Value;
            }
            set
            {
                if (App.SettingsData.iLBTTightnessManualTimerSecs != value)
                {
                    App.SettingsData.iLBTTightnessManualTimerSecs = value;
                    RaisePropertyChanged(() => iLBTTightnessManualTimerSecs);
                }
            }
        }
        public int iLBTTightnessManualTimerSecsMin
        {
            get
            {
                return App.SettingsData.iLBTTightnessManualTimerSecsMin;
            }
            set
            {
                if (App.SettingsData.iLBTTightnessManualTimerSecsMin != value)
                {
                    App.SettingsData.iLBTTightnessManualTimerSecsMin = value;
                    RaisePropertyChanged(() => iLBTTightnessManualTimerSecsMin);
                }
            }
        }
        public int iLBTTightnessManualTimerSecsMax
        {
            get
            {
                return App.SettingsData.iLBTTightnessManualTimerSecsMax;
            }
            set
            {
                if (App.SettingsData.iLBTTightnessManualTimerSecsMax != value)
                {
                    App.SettingsData.iLBTTightnessManualTimerSecsMax = value;
                    RaisePropertyChanged(() => iLBTTightnessManualTimerSecsMax);
                }
            }
        }
        public string sLBTTightnessManualTimerValidationMessage
        {
            get
            {
                return string.Format("Please input a number between {0} & {1}", iLBTTightnessManualTimerSecsMin, iLBTTightnessManualTimerSecsMax);
            }
        }
        /// <summary>
        /// The switches from here to iAboutEnabled only store their flag and raise their own
        /// change; no other property here depends on them.
        /// </summary>
        public bool bDemoModeEnabled
        {
            get
            {
                return App.SettingsData.bDemoModeEnabled;
            }
            set
            {
                if (App.SettingsData.bDemoModeEnabled != value)
                {
                    App.SettingsData.bDemoModeEnabled = value;
                    RaisePropertyChanged(() => bDemoModeEnabled);
                }
            }
        }
		public bool bWebsiteEnabled
        {
            get 
            {
                return App.SettingsData.bWebsiteEnabled;
            }
            set 
            {
                if (App.SettingsData.bWebsiteEnabled != value) 
				{
					App.SettingsData.bWebsiteEnabled = value;
					RaisePropertyChanged(()=> bWebsiteEnabled);	
				}
            }
        }
		public bool bCustomerPortalEnabled
        {
            get 
            {
                return App.SettingsData.bCustomerPortalEnabled;
            }
            set 
            {
                if (App.SettingsData.bCustomerPortalEnabled != value) 
				{
					App.SettingsData.bCustomerPortalEnabled = value;
					RaisePropertyChanged(()=> bCustomerPortalEnabled);	
				}
            }
        }
		public bool bSettingsEnabled
        {
            get 
            {
                return App.SettingsData.bSettingsEnabled;
            }
            set 
            {
                if (App.SettingsData.bSettingsEnabled != value) 
				{
					App.SettingsData.bSettingsEnabled = value;
					RaisePropertyChanged(()=> bSettingsEnabled);	
				}
            }
        }
		public bool bUserGuidesEnabled
        {
            get 
            {
                return App.SettingsData.bUserGuidesEnabled;
            }
            set 
            {
                if (App.SettingsData.bUserGuidesEnabled != value) 
				{
					App.SettingsData.bUserGuidesEnabled = value;
					RaisePropertyChanged(()=> bUserGuidesEnabled);
				}
            }
        }
        public bool bBoilerManualsEnabled
        {
            get 
            {
                return App.SettingsData.bBoilerManualsEnabled;
            }
            set 
            {
                if (App.SettingsData.bBoilerManualsEnabled != value) 
				{
					App.SettingsData.bBoilerManualsEnabled = value;
					RaisePropertyChanged(()=> bBoilerManualsEnabled);	
				}
            }
        }
        public bool bGasRateEnabled
        {
            get 
            {
                return App.SettingsData.bGasRateEnabled;
            }
            set 
            {
                if (App.SettingsData.bGasRateEnabled != value) 
				{
					App.SettingsData.bGasRateEnabled = value;
					RaisePropertyChanged(()=> bGasRateEnabled);	
				}
            }
        }
        public bool bPipeSizingEnabled
        {
            get 
            {
                return App.SettingsData.bPipeSizingEnabled;
            }
            set 
            {
                if (App.SettingsData.bPipeSizingEnabled != value) 
				{
					App.SettingsData.bPipeSizingEnabled = value;
					RaisePropertyChanged(()=> bPipeSizingEnabled);	
				}
            }
        }
        public bool bVentilationEnabled
        {
            get 
            {
                return App.SettingsData.bVentilationEnabled;
            }
            set 
            {
                if (App.SettingsData.bVentilationEnabled != value) 
				{
					App.SettingsData.bVentilationEnabled = value;
					RaisePropertyChanged(()=> bVentilationEnabled);	
				}
            }
        }
        public bool bRadiatorEnabled
        {
            get 
            {
                return App.SettingsData.bRadiatorEnabled;
            }
            set 
            {
                if (App.SettingsData.bRadiatorEnabled != value) 
				{
					App.SettingsData.bRadiatorEnabled = value;
					RaisePropertyChanged(()=> bRadiatorEnabled);	
				}
            }
        }
        public bool bRefrigerationEnabled
        {
            get 
            {
                return App.SettingsData.bRefrigerationEnabled;
            }
            set 
            {
                if (App.SettingsData.bRefrigerationEnabled != value) 
				{
					App.SettingsData.bRefrigerationEnabled = value;
					RaisePropertyChanged(()=> bRefrigerationEnabled);	
				}
            }
        }
		public bool bCoolAndHeatEnabled
        {
            get 
            {
                return App.SettingsData.bCoolAndHeatEnabled;
            }
            set 
            {
                if (App.SettingsData.bCoolAndHeatEnabled != value) 
				{
					App.SettingsData.bCoolAndHeatEnabled = value;
					RaisePropertyChanged(()=> bCoolAndHeatEnabled);	
				}
            }
        }
		public bool bEnergyEnabled
        {
            get 
            {
                return App.SettingsData.bEnergyEnabled;
            }
            set 
            {
                if (App.SettingsData.bEnergyEnabled != value) 
				{
					App.SettingsData.bEnergyEnabled = value;
					RaisePropertyChanged(()=> bEnergyEnabled);	
				}
            }
        }
		public bool bAboutEnabled
        {
            get 
            {
                return App.SettingsData.bAboutEnabled;
            }
            set 
            {
                if (App.SettingsData.bAboutEnabled != value) 
				{
					App.SettingsData.bAboutEnabled = value;
					RaisePropertyChanged(()=> bAboutEnabled);	
				}
            }
        }
		/// <summary>
		/// Stored as a plain int rather than an enum, so no picker list is built for it below.
		/// </summary>
		public int iFuelType
        {
            get 
            {
                return App.SettingsData.iFuelType;
            }
            set 
            {
                if (App.SettingsData.iFuelType != value) 
				{
					App.SettingsData.iFuelType = value;
					RaisePropertyChanged(()=> iFuelType);	
				}
            }
        }
        /// <summary>
        /// Changing efficiency also changes the text sEfficiencyTitle returns, but no change for
        /// that title is raised here; the efficiency row name follows at the next layout load.
        /// </summary>
        public EFFICIENCY iEfficiency
        {
            get
            {
                return App.SettingsData.iEfficiency;
            }
            set 
            {
                if (App.SettingsData.iEfficiency != value) 
				{
					App.SettingsData.iEfficiency = value;
					RaisePropertyChanged(()=> iEfficiency);	
				}
            }
        }
        /// <summary>
        /// The picker lists are built on first read and cached in this instance, so they last until
        /// the Settings page closes and the instance is replaced. Entries follow Enum.GetValues
        /// order, which is ascending by underlying value, and each holds the member's Description
        /// text. A list position therefore matches an enum member only through that sorted order.
        /// </summary>
        private List<string> _enabledDisabledList;
		public List<string> EnabledDisabledList
		{
			get 
			{
                if (_enabledDisabledList == null)
                {
					_enabledDisabledList = new List<string>();
                    // Boxed enum values are cast back to the enum type so Description can be
                    // called on each.
                    foreach(var item in Enum.GetValues(typeof(ENABLEDISABLE)))
                    {
                        _enabledDisabledList.Add(((ENABLEDISABLE)item).Description());
                    }
                }
                return _enabledDisabledList;
			}
		}
        /// <summary>
        /// Same cached pattern for the second enable/disable enum, the type iDeviceSleepMode takes.
        /// </summary>
        private List<string> _enabledDisabled2List;
        public List<string> EnabledDisabled2List
        {
            get
            {
                if (_enabledDisabled2List == null)
                {
                    _enabledDisabled2List = new List<string>();
                    foreach (var item in Enum.GetValues(typeof(ENABLEDISABLE2)))
                    {
                        _enabledDisabled2List.Add(((ENABLEDISABLE2)item).Description());
                    }
                }
                return _enabledDisabled2List;
            }
        }
		private List<string> _showHideList;
		public List<string> ShowHideList
		{
			get 
			{
				if (_showHideList == null)
                {
					_showHideList = new List<string>();
                    foreach(var item in Enum.GetValues(typeof(SHOWHIDE)))
                    {
                        _showHideList.Add(((SHOWHIDE)item).Description());
                    }
                }
                return _showHideList;
			}
        }
        private List<string> _initialStartPageList;
        public List<string> InitialStartPageList
        {
            get
            {
                if (_initialStartPageList == null)
                {
                    _initialStartPageList = new List<string>();
                    foreach (var item in Enum.GetValues(typeof(INITIALSTARTPAGE)))
                    {
                        _initialStartPageList.Add(((INITIALSTARTPAGE)item).Description());
                    }
                }
                return _initialStartPageList;
            }
        }
        /// <summary>
        /// Region names in enum order for the region picker, whose choice drives the iLocation
        /// setter and its unit resets.
        /// </summary>
        private List<string> _locationList;
        public List<string> LocationList
        {
            get
            {
                if (_locationList == null)
                {
                    _locationList = new List<string>();
                    foreach (var item in Enum.GetValues(typeof(LOCATION)))
                    {
                        _locationList.Add(((LOCATION)item).Description());
                    }
                }
                return _locationList;
            }
        }
		/// <summary>
		/// One cached list per unit enum, built the same way; each matches the enum type of the
		/// unit property with the same name stem above.
		/// </summary>
		private List<string> _temperatureUnitsList;
		public List<string> TemperatureUnitsList
		{
			get 
			{
                if (_temperatureUnitsList == null)
                {
					_temperatureUnitsList = new List<string>();
                    foreach(var item in Enum.GetValues(typeof(TEMPERATUREUNITS)))
                    {
                        _temperatureUnitsList.Add(((TEMPERATUREUNITS)item).Description());
                    }
                }
                return _temperatureUnitsList;
			}
        }
        private List<string> _pressureUnitsList;
        public List<string> PressureUnitsList
        {
            get
            {
                if (_pressureUnitsList == null)
                {
                    _pressureUnitsList = new List<string>();
                    foreach (var item in Enum.GetValues(typeof(PRESSUREUNITS)))
                    {
                        _pressureUnitsList.Add(((PRESSUREUNITS)item).Description());
                    }
                }
                return _pressureUnitsList;
            }
        }
		private List<string> _highPressureUnitsList;
		public List<string> HighPressureUnitsList
		{
			get 
			{
                if (_highPressureUnitsList == null)
                {
					_highPressureUnitsList = new List<string>();
                    foreach(var item in Enum.GetValues(typeof(HIGHPRESSUREUNITS)))
                    {
                        _highPressureUnitsList.Add(((HIGHPRESSUREUNITS)item).Description());
                    }
                }
                return _highPressureUnitsList;
			}
        }
        private List<string> _LengthUnitsList;
        public List<string> LengthUnitsList
        {
            get
            {
                if (_LengthUnitsList == null)
                {
                    _LengthUnitsList = new List<string>();
                    foreach (var item in Enum.GetValues(typeof(LENGTHUNITS)))
                    {
                        _LengthUnitsList.Add(((LENGTHUNITS)item).Description());
                    }
                }
                return _LengthUnitsList;
            }
        }
		private List<string> _VolumeFlowUnitsList;
		public List<string> VolumeFlowUnitsList
		{
			get 
			{
                if (_VolumeFlowUnitsList == null)
                {
					_VolumeFlowUnitsList = new List<string>();
                    foreach(var item in Enum.GetValues(typeof(VOLUMEFLOWUNITS)))
                    {
                        _VolumeFlowUnitsList.Add(((VOLUMEFLOWUNITS)item).Description());
                    }
                }
                return _VolumeFlowUnitsList;
			}
        }
		private List<string> _AirVelocityUnitsList;
		public List<string> AirVelocityUnitsList
		{
			get 
			{
				if (_AirVelocityUnitsList == null)
				{
					_AirVelocityUnitsList = new List<string>();
					foreach(var item in Enum.GetValues(typeof(AIR_VELOCITYUNITS)))
					{
						_AirVelocityUnitsList.Add(((AIR_VELOCITYUNITS)item).Description());
					}
				}
				return _AirVelocityUnitsList;
			}
		}
        private List<string> _VibrationVelocityUnitsList;
        public List<string> VibrationVelocityUnitsList
        {
            get
            {
                if (_VibrationVelocityUnitsList == null)
                {
                    _VibrationVelocityUnitsList = new List<string>();
                    foreach (var item in Enum.GetValues(typeof(VIBRATION_VELOCITYUNITS)))
                    {
                        _VibrationVelocityUnitsList.Add(((VIBRATION_VELOCITYUNITS)item).Description());
                    }
                }
                return _VibrationVelocityUnitsList;
            }
        }

        /// <summary>
        /// Save-as file type names in enum order, for enumReportSaveAsType.
        /// </summary>
        private List<string> _ReportSaveAsTypeList;
        public List<string> ReportSaveAsTypeList
        {
            get
            {
                if (_ReportSaveAsTypeList == null)
                {
                    _ReportSaveAsTypeList = new List<string>();
                    foreach (var item in Enum.GetValues(typeof(REPORTSAVEASTYPE)))
                    {
                        _ReportSaveAsTypeList.Add(((REPORTSAVEASTYPE)item).Description());
                    }
                }
                return _ReportSaveAsTypeList;
            }
        }
		private List<string> _efficiencyList;
		public List<string> EfficiencyList
		{
			get 
			{
				if (_efficiencyList == null)
				{
					_efficiencyList = new List<string>();
					foreach(var item in Enum.GetValues(typeof(EFFICIENCY)))
					{
						_efficiencyList.Add(((EFFICIENCY)item).Description());
					}
				}
				return _efficiencyList;
			}
		}
        private List<string> _fGAO2CO2DPsList;
        public List<string> FGAO2CO2DPsList
        {
            get
            {
                if (_fGAO2CO2DPsList == null)
                {
                    _fGAO2CO2DPsList = new List<string>();
                    foreach (var item in Enum.GetValues(typeof(FGAO2CO2DPS)))
                    {
                        _fGAO2CO2DPsList.Add(((FGAO2CO2DPS)item).Description());
                    }
                }
                return _fGAO2CO2DPsList;
            }
        }

        /// <summary>
        /// Layout type and font size names in enum order. Choosing CUSTOMTPI from the type list
        /// hides the reorder list through bLayoutListVisible.
        /// </summary>
        private List<string> _fGALayoutTypeList;
        public List<string> FGALayoutTypeList
        {
            get
            {
                if (_fGALayoutTypeList == null)
                {
                    _fGALayoutTypeList = new List<string>();
                    foreach (var item in Enum.GetValues(typeof(FGALAYOUTTYPE)))
                    {
                        _fGALayoutTypeList.Add(((FGALAYOUTTYPE)item).Description());
                    }
                }
                return _fGALayoutTypeList;
            }
        }

        private List<string> _fGALayoutFontSizeList;
        public List<string> FGALayoutFontSizeList
        {
            get
            {
                if (_fGALayoutFontSizeList == null)
                {
                    _fGALayoutFontSizeList = new List<string>();
                    foreach (var item in Enum.GetValues(typeof(FGALAYOUTFONTSIZE)))
                    {
                        _fGALayoutFontSizeList.Add(((FGALAYOUTFONTSIZE)item).Description());
                    }
                }
                return _fGALayoutFontSizeList;
            }
        }
        /// <summary>
        /// One converter per instance, reused each time SelectedThemeColor turns a stored name into
        /// a Color.
        /// </summary>
        private ColorTypeConverter colorTypeConverter = new ColorTypeConverter();

        /// <summary>
        /// Rebuilt on every read. The two custom names come first, then the name of each public
        /// static field on the Xamarin.Forms Color type found by reflection, in whatever order
        /// GetRuntimeFields returns them.
        /// </summary>
        public IList<string> ThemeColorNames
        {
            get
            {
                var ret = new List<string>
                {
                    "OBDELIAGreen",
                    "Renlemex Beck Blue"
                };

                ret.AddRange(typeof(Color).GetRuntimeFields().Where(f => f.IsPublic && f.IsStatic).Select(f => f.Name).ToList());
                return ret;
            }
        }

        /// <summary>
        /// Setting a new name also raises SelectedThemeColor, so a view bound to the colour
        /// re-reads it, and that getter reapplies the app-wide theme resource.
        /// </summary>
        public string SelectedThemeColorName
        {
            get { return App.SettingsData.sThemeColourName; }
            set 
            {
                if (App.SettingsData.sThemeColourName != value)
                {
                    App.SettingsData.sThemeColourName = value;
                    RaisePropertyChanged(() => SelectedThemeColorName);
                    RaisePropertyChanged(() => SelectedThemeColor);
                }
            } 
        }

        /// <summary>
        /// Reading this property has side effects: a blank name is stored back as "OBDELIAGreen"
        /// and the app-wide "OBDELIAThemeColor" resource is replaced on every get. Any name other
        /// than the two custom ones must be a Xamarin.Forms colour name the converter accepts,
        /// otherwise the conversion throws.
        /// </summary>
        public Color SelectedThemeColor
        {
            get
			{
				Color color = new Color();
                // A blank name is treated the same as the first custom name; writing it back means
                // later reads and a later save see the name rather than a blank.
                if (String.IsNullOrWhiteSpace(App.SettingsData.sThemeColourName) || App.SettingsData.sThemeColourName == "OBDELIAGreen")
                {
					App.SettingsData.sThemeColourName = "OBDELIAGreen";
					color = AppResources.OBDELIAGreenColor();
                }
                else if (App.SettingsData.sThemeColourName == "Renlemex Beck Blue")
                {
					App.SettingsData.sThemeColourName = "Renlemex Beck Blue";
					color = AppResources.LorlaNiaBlueColor();
                }
                else
                {
                    // Any name other than the two custom ones is parsed by the converter using the
                    // invariant culture.
                    color = (Color)colorTypeConverter.ConvertFromInvariantString(App.SettingsData.sThemeColourName);
                }

                // Writing the resource on each read makes elements that use the theme colour
                // resource follow the current choice without a separate apply step.
                Application.Current.Resources["OBDELIAThemeColor"] = color;

				return color;
			}
        }

        /// <summary>
        /// Reading this also runs SelectedThemeColor's getter with its side effects. No change is
        /// raised for this property when the theme name changes, so it is read once per binding.
        /// </summary>
        public Color pickerTitleColor
        {
            get { return SelectedThemeColor; }
        }

        /// <summary>
        /// Returns a new command object on each read. On Android the scan page opens only if the
        /// Bluetooth permission check ends Granted; other platforms skip the check. iType is set on
        /// the locator's scan page view model before navigating, so that page already has it when
        /// it opens.
        /// </summary>
        public RelayCommand OnSP341FieldCalibrationButtonClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
                    //Bluetooth Check
                    if (Device.RuntimePlatform == "Android")
                    {
                        if (await PermissionsHelper.CheckAndRequestBluetoothPermissions() != Xamarin.Essentials.PermissionStatus.Granted)
                        {
                            return;
                        }
                    }

                    App.VMLocator.SP341ScanPageVM.iType = 1;
                    await _navigationService.NavigateToAsync("SP341ScanPage");
				});
			}
		}
        /// <summary>
        /// Opens the customer portal for the stored region in the browser. United Kingdom, North
        /// America and Canada each have their own address, and any other region uses the United
        /// Kingdom address.
        /// </summary>
        public RelayCommand OnCustomerPortalButtonClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
                    {
                        Browser.OpenAsync(new Uri("https://portal-uk.example/customer-portal/"));
                    }
                    else if (App.SettingsData.iLocation == LOCATION.NORTHAMERICA)
                    {
                        Browser.OpenAsync(new Uri("https://portal-us.example/customer-portal/"));
                    }
                    else if (App.SettingsData.iLocation == LOCATION.CANADA)
                    {
                        Browser.OpenAsync(new Uri("https://portal-ca.example/service-calibration/"));
                    }
                    else
                    {
                        Browser.OpenAsync(new Uri("https://portal-uk.example/customer-portal/"));
                    }
                });
            }
        }
        public RelayCommand OnEditCompanyDetailsButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await _navigationService.NavigateToAsync("CompanyDetailsPage");
                });
            }
        }
        public RelayCommand OnEditEngineerDetailsButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await _navigationService.NavigateToAsync("EngineerDetailsPage");
                });
            }
        }
        /// <summary>
        /// Runs the code popup; a null result means Cancel and changes nothing. Three codes are
        /// recognised by exact, case-sensitive comparison; any other code closes the popup with no
        /// change and no message. Each recognised code sets iCustomID, clears all company and
        /// engineer details, then fills in that code's details and theme.
        /// </summary>
        public RelayCommand OnEditCompanyCodeButtonClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    string result = await InputCompanyCodeDialog(sCompanyCodeLabel, sCodeLabel, sSetLabel, sCancelLabel, sInputErrorLabel);
                    if (result != null)
                    {
                        if (result == "LB1220")
                        {
                            App.SettingsData.iCustomID = CUSTOMID.LOWRIBECK;

                            // Clearing first means any field this branch does not set is left
                            // empty rather than keeping the previous company's data; here the
                            // company fields get placeholder dots and one email address.
                            ClearAllCompanyAndEngineerDetails();
                            App.SettingsData.sCompanyName = "Renlemex Beck";
                            App.SettingsData.sCompanyAddress1 = ".";
                            App.SettingsData.sCompanyAddress2 = ".";
                            App.SettingsData.sCompanyTown = ".";
                            App.SettingsData.sCompanyCounty = ".";
                            App.SettingsData.sCompanyPostcode = ".";
                            App.SettingsData.sCompanyCountry = ".";
                            App.SettingsData.sCompanyPhoneNumber = ".";
                            App.SettingsData.sCompanyEmails = "manometerresults@partner-one.example";
                            // The logo comes from an embedded resource; if the stream is null, the
                            // logo stays null from the clear above.
                            Stream pngStream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("DorviRen.Resources.lowribeck.png");
                            if (pngStream != null)
                            {
                                App.SettingsData.byteArrayCompanyLogoPng = StreamToByteArray(pngStream);
                            }

                            // The theme is written to App.SettingsData and the resource directly,
                            // bypassing SelectedThemeColorName, so no change is raised for the
                            // theme name or colour properties.
                            App.SettingsData.sThemeColourName = "Renlemex Beck Blue";
                            Application.Current.Resources["OBDELIAThemeColor"] = AppResources.LorlaNiaBlueColor();
                        }
                        else if (result == "MES0821")
                        {
                            App.SettingsData.iCustomID = CUSTOMID.CALRIRIAENERGYSERVICES;

                            // Same clear-then-fill order as the first code, with a full company
                            // address and phone number.
                            ClearAllCompanyAndEngineerDetails();
                            App.SettingsData.sCompanyName = "Calriria Energy Services";
                            App.SettingsData.sCompanyAddress1 = "1 Example House";
                            App.SettingsData.sCompanyAddress2 = "Example Road";
                            App.SettingsData.sCompanyTown = "Exampletown";
                            App.SettingsData.sCompanyCounty = "Examplecounty";
                            App.SettingsData.sCompanyPostcode = "EX1 1AA";
                            App.SettingsData.sCompanyCountry = "UK";
                            App.SettingsData.sCompanyPhoneNumber = "01000 000000";
                            App.SettingsData.sCompanyEmails = "manometerresults@partner-two.example";
                            Stream pngStream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("DorviRen.Resources.calriria_energy_services.png");
                            if (pngStream != null)
                            {
                                App.SettingsData.byteArrayCompanyLogoPng = StreamToByteArray(pngStream);
                            }

                            // This branch also fills one engineer field, which the clear above has
                            // just blanked.
                            App.SettingsData.sEngineerGasSafeRegNo = "659001";

                            App.SettingsData.sThemeColourName = "OBDELIAGreen";
                            Application.Current.Resources["OBDELIAThemeColor"] = AppResources.OBDELIAGreenColor();
                        }
                        else if (result == "OBDELIA1220")
                        {
                            // The third code only resets: all details stay blank, and the theme
                            // name and resource return to the OBDELIAGreen colour.
                            App.SettingsData.iCustomID = CUSTOMID.OBDELIA;

                            ClearAllCompanyAndEngineerDetails();
                            App.SettingsData.sThemeColourName = "OBDELIAGreen";
                            Application.Current.Resources["OBDELIAThemeColor"] = AppResources.OBDELIAGreenColor();
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Sets every company and engineer text field to an empty string and the logo to null.
        /// Within this class it is called only at the start of each recognised company-code branch.
        /// </summary>
        public void ClearAllCompanyAndEngineerDetails()
        {
            //Company Details
            App.SettingsData.sCompanyName = "";
            App.SettingsData.sCompanyAddress1 = "";
            App.SettingsData.sCompanyAddress2 = "";
            App.SettingsData.sCompanyTown = "";
            App.SettingsData.sCompanyCounty = "";
            App.SettingsData.sCompanyPostcode = "";
            App.SettingsData.sCompanyCountry = "";
            App.SettingsData.sCompanyPhoneNumber = "";
            App.SettingsData.sCompanyEmails = "";
            App.SettingsData.byteArrayCompanyLogoPng = null;

            //Engineer Details
            App.SettingsData.sEngineerName = "";
            App.SettingsData.sEngineerPhoneNumber = "";
            App.SettingsData.sEngineerGasSafeRegNo = "";
            App.SettingsData.sEngineerIDCardNo = "";
            App.SettingsData.sEngineerOFTECRegNo = "";
            App.SettingsData.sEngineerSignatureData = "";
        }
        /// <summary>
        /// Copies from the stream's current position to its end into a new array. The input stream
        /// is not disposed here; only the MemoryStream is.
        /// </summary>
        public static byte[] StreamToByteArray(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Shows the code entry popup and completes with the entered text, or null when Cancel is
        /// tapped. Tapping Set with an empty entry shows the validation text and leaves the popup
        /// open. The popup is pushed, the method waits on its completion task, then pops it, so
        /// callers act only after the popup has gone.
        /// </summary>
        private async Task<string> InputCompanyCodeDialog(string titleText, string placeHolderText, string saveButtonText, string cancelButtonText, string validationText)
        {
            // Create the popup
            var innerPage = new CodeInputCancellableView(titleText, placeHolderText, saveButtonText, cancelButtonText, validationText);
            var popup = new InputAlertDialogBase<string>(innerPage);

            // Event handlers to close the popup
            innerPage.SaveButtonEventHandler += (sender, obj) =>
            {
                string enteredString = (sender as CodeInputCancellableView).TextInputResult;
                // Only an empty or null entry is refused; whitespace or any other text is passed
                // back for the caller to compare.
                if (!string.IsNullOrEmpty(enteredString))
                {
                    (sender as CodeInputCancellableView).IsValidationLabelVisible = false;
                    // Only the first result is kept; a second Set or Cancel tap before the popup
                    // is popped, after the await below resumes, is ignored.
                    popup.PageClosedTaskCompletionSource.TrySetResult(enteredString);
                }
                else
                {
                    (sender as CodeInputCancellableView).sValidationLabelText = validationText;
                    (sender as CodeInputCancellableView).IsValidationLabelVisible = true;
                }
            };
            // Cancel completes with null, which the caller takes as no change.
            innerPage.CancelButtonEventHandler += (sender, obj) =>
            {
                popup.PageClosedTaskCompletionSource.TrySetResult(null);
            };

            // Show the popup
            await PopupNavigation.Instance.PushAsync(popup);

            // Wait for the popup to close, then reset the state
            var result = await popup.PageClosedTask;
            await PopupNavigation.Instance.PopAsync();

            return result;
        }

        /// <summary>
        /// Loads the layout only when the list is empty. That happens on the first appearance of a
        /// fresh instance and after a save; returning from a child page keeps the order the user
        /// dragged.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            if (listDisplayFGALayout.Count() == 0)
            {
                LoadFGALayoutFromSettings();
            }
        }
        /// <summary>
        /// Starts SaveDataAndGoBackXPagesAsync without awaiting it, so this method returns before
        /// validation, saving or navigation finish, and the true or false result is not used.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            SaveDataAndGoBackXPagesAsync(1);
        }
        /// <summary>
        /// Checks five settings against their stored bounds, inclusive at both ends, in a fixed
        /// order: high CO, ambient CO, then the let-by, stabilisation and tightness timers. The
        /// first value out of range shows a Range Error alert and returns false, with nothing
        /// saved, no navigation and the layout list untouched. Example: Min 0 and Max 500 accept
        /// 500 and reject 501. Only when all five pass are the layout rows written,
        /// App.SettingsData persisted and iNumberofPages pages popped.
        /// </summary>
        private async Task<bool> SaveDataAndGoBackXPagesAsync(int iNumberofPages)
		{
            //Verify High CO Alert Level PPM
            if (iHighCOAlertLevelPPM < App.SettingsData.iHighCOAlertLevelPPMMin || iHighCOAlertLevelPPM > App.SettingsData.iHighCOAlertLevelPPMMax)
            {
                // The alert joins the field's label with its bounds after a blank line, for
                // example the high CO label followed by "Should be between 0 PPM and 500 PPM".
                await _userDialogs.AlertAsync(String.Format("{0}\r\n\r\nShould be between {1} PPM and {2} PPM", sHighCOAlertLevelLabel, App.SettingsData.iHighCOAlertLevelPPMMin, App.SettingsData.iHighCOAlertLevelPPMMax), "Range Error");
                return false;
            }
            //Verify Ambient CO Alert Level PPM
            if (iAmbientCOAlertLevelPPM < App.SettingsData.iAmbientCOAlertLevelPPMMin || iAmbientCOAlertLevelPPM > App.SettingsData.iAmbientCOAlertLevelPPMMax)
            {
                await _userDialogs.AlertAsync(String.Format("{0}\r\n\r\nShould be between {1} PPM and {2} PPM", sAmbientCOAlertLevelLabel, App.SettingsData.iAmbientCOAlertLevelPPMMin, App.SettingsData.iAmbientCOAlertLevelPPMMax), "Range Error");
                return false;
            }
            //Verify LetBy Manual Timer Secs
            if (iLetByManualTimerSecs < App.SettingsData.iLetByManualTimerSecsMin || iLetByManualTimerSecs > App.SettingsData.iLetByManualTimerSecsMax)
            {
                // Timer alerts use the same layout with Secs in place of PPM.
                await _userDialogs.AlertAsync(String.Format("{0}\r\n\r\nShould be between {1} Secs and {2} Secs", sLBTLetByManualTimerLabel, App.SettingsData.iLetByManualTimerSecsMin, App.SettingsData.iLetByManualTimerSecsMax), "Range Error");
                return false;
            }
            //Verify LetBy Stabilisation Timer Secs
            if (iLBTStabilisationManualTimerSecs < App.SettingsData.iLBTStabilisationManualTimerSecsMin || iLBTStabilisationManualTimerSecs > App.SettingsData.iLBTStabilisationManualTimerSecsMax)
            {
                await _userDialogs.AlertAsync(String.Format("{0}\r\n\r\nShould be between {1} Secs and {2} Secs", sLBTStabilisationManualTimerLabel, App.SettingsData.iLBTStabilisationManualTimerSecsMin, App.SettingsData.iLBTStabilisationManualTimerSecsMax), "Range Error");
                return false;
            }
            //Verify LetBy Tightness Timer Secs
            if (iLBTTightnessManualTimerSecs < App.SettingsData.iLBTTightnessManualTimerSecsMin || iLBTTightnessManualTimerSecs > App.SettingsData.iLBTTightnessManualTimerSecsMax)
            {
                await _userDialogs.AlertAsync(String.Format("{0}\r\n\r\nShould be between {1} Secs and {2} Secs", sLBTTightnessManualTimerLabel, App.SettingsData.iLBTTightnessManualTimerSecsMin, App.SettingsData.iLBTTightnessManualTimerSecsMax), "Range Error");
                return false;
            }

            // The layout is written into App.SettingsData before persisting, so the save includes
            // the new rows; this call also empties the list for the next visit.
            SaveFGALayoutToSettings();
            // The callback replaces App.SettingsData with the object the database passes back, so
            // later reads in the app use that object.
            App.SettingsDB.SaveUpdateItem(App.SettingsData, (value) =>
            {
                App.SettingsData = value;
            });

			// Navigation comes last, after the settings have been handed to the database.
			await _navigationService.GoBackXPagesAsync(iNumberofPages);

            return true;
        }
		#region Navigate To Functions
		/// <summary>
		/// Navigation commands from here down: each read returns a new RelayCommand that awaits the
		/// matching Show method, which navigates by a page key string.
		/// </summary>
		public RelayCommand OnUnitsClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowUnitsPage();
				});
			}
		}
		/// <summary>
		/// Page keys are plain strings resolved by the navigation service, so renaming a page means
		/// changing its key here as well.
		/// </summary>
		public async Task ShowUnitsPage()
		{
			await _navigationService.NavigateToAsync("SettingsUnitsContentPage");
		}
		public RelayCommand OnAlertLevelsClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowAlertLevelsPage();
				});
			}
		}
		public async Task ShowAlertLevelsPage()
		{
			await _navigationService.NavigateToAsync("SettingsAlertLevelsContentPage");
		}
		public RelayCommand OnTimersClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowTimersPage();
				});
			}
		}
		public async Task ShowTimersPage()
		{
			await _navigationService.NavigateToAsync("SettingsTimersContentPage");
		}
        /// <summary>
        /// The layout page edits listDisplayFGALayout on this instance; within this class the new
        /// order is written back only when the Settings page is left through the back button and
        /// all range checks pass.
        /// </summary>
        public RelayCommand OnLayoutClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowLayoutPage();
                });
            }
        }
        public async Task ShowLayoutPage()
        {
            await _navigationService.NavigateToAsync("SettingsLayoutsContentPage");
        }
        public RelayCommand OnBackupRestoreClicked
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    await ShowBackupRestorePage();
                });
            }
        }
        /// <summary>
        /// Opens the backup and restore page through the same navigation service as the settings
        /// content pages.
        /// </summary>
        public async Task ShowBackupRestorePage()
        {
            await _navigationService.NavigateToAsync("BackupRestorePage");
        }
        public RelayCommand OnOtherClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowOtherPage();
				});
			}
		}
		public async Task ShowOtherPage()
		{
			await _navigationService.NavigateToAsync("SettingsOtherContentPage");
		}
		public RelayCommand OnCalibrationClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowCalibrationPage();
				});
			}
		}
		/// <summary>
		/// Opens the calibration content page by key; the SP341 field calibration command above
		/// uses the scan page key instead.
		/// </summary>
		public async Task ShowCalibrationPage()
		{
			await _navigationService.NavigateToAsync("SettingsCalibrationContentPage");
		}
		public RelayCommand OnJobManagementClicked
		{
			get
			{
				return new RelayCommand(async () =>
				{
					await ShowJobManagementPage();
				});
			}
		}
		public async Task ShowJobManagementPage()
		{
			await _navigationService.NavigateToAsync("SettingsJobManagementContentPage");
		}
		#endregion
    }
}
