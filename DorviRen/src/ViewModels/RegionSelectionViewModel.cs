/*
 * Runs a region picker page that stores the chosen location in the shared App.SettingsData and
 * then leaves the page. Each region command writes a LOCATION value, sets bSelectionMade and calls
 * OnBackButtonClicked. That handler shows a reminder popup while no region has been chosen; once
 * one has, it applies the region's default units, saves the settings and pops one page.
 * OnAppearing clears the flag and may show a what's-new popup. AlertPageVM.bVisible keeps this
 * page from pushing a second popup while one is already marked visible.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using DorviRen.Utilities.Helpers;
using GalaSoft.MvvmLight.Command;
using DorviRen.Navigation;
using DorviRen.Resources;
using DorviRen.Resources.Enums;
using DorviRen.Pages;
using DorviRen.Models;
using Xamarin.Essentials;
using System.Xml.Serialization;
using DorviRen.Controls;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// View model for the region page; the view binds to its fixed label strings, layout sizes and
    /// four region commands.
    /// </summary>
    public class RegionSelectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Used only in SaveDataAndGoBackXPages to pop pages after the settings are saved.
        /// </summary>
        private readonly INavigationServiceOBDELIA _navigationService;

        /// <summary>
        /// Decides what a back press does: false shows the reminder popup, true saves and
        /// navigates. OnAppearing sets it to false and every region command sets it to true.
        /// </summary>
        public bool bSelectionMade;

        /// <summary>
        /// Fixed English strings for the title and the four buttons; each getter returns the same
        /// literal on every read.
        /// </summary>
        public string sPageTitle =>
                                   "Location/Region Selection";
        public string sUKLabel =>
                                "UK/Europe";
        public string sUSALabel =>
                                 "USA";
        public string sCanadaLabel =>
                                  "Canada";
        public string sRestOfWorldLabel =>
                                         "Rest of the World";

        /// <summary>
        /// The platform check does not change the result here, because both branches pass 10 to
        /// App.ScaleSize.
        /// </summary>
        public int iLabelFontSize
        {
            get
            {
                bool IsiOS = Device.RuntimePlatform == Device.iOS;
                if (IsiOS)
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
        /// Unlike the sizes around it, the padding really differs by platform, since each branch
        /// reads a different AppResources helper.
        /// </summary>
        public Thickness paddingMainGrid
        {
            get
            {
                bool IsiOS = Device.RuntimePlatform == Device.iOS;
                if (IsiOS)
                {
                    return AppResources.TPIiOSMainGridPadding();
                }
                else
                {
                    return AppResources.OBDELIAAndroidMainGridPadding();
                }
            }
        }
        
        public int iMargin
        {
            get
            {
                bool IsiOS = Device.RuntimePlatform == Device.iOS;
                if (IsiOS)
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
                bool IsiOS = Device.RuntimePlatform == Device.iOS;
                if (IsiOS)
                {
                    return App.ScaleSize(15);

                }
                else
                {
                    return App.ScaleSize(15);
                }
            }
        }
        /// <summary>
        /// Like iMargin, iPadding and iBorderWidth, this returns the same scaled value on iOS and
        /// Android.
        /// </summary>
        public int iCornerRadius
        {
            get
            {
                bool IsiOS = Device.RuntimePlatform == Device.iOS;
                if (IsiOS)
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
                bool IsiOS = Device.RuntimePlatform == Device.iOS;
                if (IsiOS)
                {
                    return App.ScaleSize(1);

                }
                else
                {
                    return App.ScaleSize(1);
                }
            }
        }

        /// <summary>
        /// Removes this view model from the SimpleIoc container and registers the type again, so
        /// the next lookup builds a new instance, then runs Cleanup.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            SimpleIoc.Default.Unregister<RegionSelectionViewModel>();
            SimpleIoc.Default.Register<RegionSelectionViewModel>();
            Cleanup();
        }

        /// <summary>
        /// The navigation service is required and a null one throws at once, because the save path
        /// depends on it.
        /// </summary>
        public RegionSelectionViewModel(INavigationServiceOBDELIA navigationService) : base()
        {
            // Check the injected values are not null and store them locally
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Reset on every appearance, so a back press before any button is tapped shows the
            // reminder, even if this instance is shown again.
            bSelectionMade = false;
            // The shared alert view model acts as a one-popup guard. It is marked visible before
            // the push, so a second call made before the popup opens skips this block.
            if (!App.VMLocator.AlertPageVM.bVisible)
            {
                App.VMLocator.AlertPageVM.bVisible = true;
                WhatsNewPage page = new WhatsNewPage();
                App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                App.VMLocator.AlertPageVM.SetTitleText($"{App.sWhatsNewInThisVersionTitle}");
                App.VMLocator.AlertPageVM.SetMessageText($"{App.GetWhatsNewInThisVersion()}");
                App.VMLocator.AlertPageVM.SetDuration(0);
                App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                App.VMLocator.AlertPageVM.SetTextColor(Color.White);
                // The push is queued on the main thread and not awaited, so OnAppearing returns
                // before the popup is on screen.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(page, true);
                });
            }
        }

        /// <summary>
        /// Each read of the property builds a new RelayCommand. The flag is set before
        /// OnBackButtonClicked runs, so that call takes the save-and-leave branch and not the
        /// reminder.
        /// </summary>
        public RelayCommand OnUKClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    App.SettingsData.iLocation = LOCATION.UNITEDKINGDOM;
                    bSelectionMade = true;
                    OnBackButtonClicked();
                });
            }
        }

        public RelayCommand OnUSAClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The USA button stores NORTHAMERICA, which sets the US unit set in
                    // SaveDataAndGoBackXPages.
                    App.SettingsData.iLocation = LOCATION.NORTHAMERICA;
                    bSelectionMade = true;
                    OnBackButtonClicked();
                });
            }
        }

        public RelayCommand OnCanadaClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    App.SettingsData.iLocation = LOCATION.CANADA;
                    bSelectionMade = true;
                    OnBackButtonClicked();
                });
            }
        }

        public RelayCommand OnROWClicked
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // RESTOFTHEWORLD has no branch of its own in SaveDataAndGoBackXPages and
                    // reaches the default one.
                    App.SettingsData.iLocation = LOCATION.RESTOFTHEWORLD;
                    bSelectionMade = true;
                    OnBackButtonClicked();
                });
            }
        }

        /// <summary>
        /// Handles both the hardware back press and the end of each region command. It does not
        /// leave the page until a region has been chosen.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            if (!bSelectionMade)
            {
                // The same bVisible guard used in OnAppearing, so the reminder is not pushed over
                // a popup that is already marked visible.
                if (!App.VMLocator.AlertPageVM.bVisible)
                {
                    App.VMLocator.AlertPageVM.bVisible = true;
                    AlertPage page = new AlertPage();
                    App.VMLocator.AlertPageVM.enumAlertType = ALERTPAGETYPE.REMINDERMESSAGE;
                    App.VMLocator.AlertPageVM.SetTitleText($"Information Message");
                    App.VMLocator.AlertPageVM.SetMessageText($"Please select a Location/Region\r\n");
                    App.VMLocator.AlertPageVM.SetDuration(0);
                    App.VMLocator.AlertPageVM.SetBackgroundColor(Color.Orange);
                    App.VMLocator.AlertPageVM.SetTextColor(Color.White);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(page, true);
                    });
                }
            }
            else
            {
                // One page is popped after the save, which returns to the page that opened the
                // picker.
                SaveDataAndGoBackXPages(1);
            }
        }
        /// <summary>
        /// Maps the stored location to a fixed set of unit settings, saves them and navigates back.
        /// For example, CANADA gets DegF, INH2O and INCH like NORTHAMERICA, but keeps MMS for
        /// vibration where NORTHAMERICA gets INCHS.
        /// </summary>
        private void SaveDataAndGoBackXPages(int iNumberofPages)
        {
            if (App.SettingsData.iLocation == LOCATION.UNITEDKINGDOM)
            {
                App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegC;
                App.SettingsData.iPressureUnits = PRESSUREUNITS.MBAR;
                App.SettingsData.iHighPressureUnits = HIGHPRESSUREUNITS.PSI;
                App.SettingsData.iLengthUnits = LENGTHUNITS.CM;
                App.SettingsData.iVolumeFlowUnits = VOLUMEFLOWUNITS.CFM;
                App.SettingsData.iAirVelocityUnits = AIR_VELOCITYUNITS.MS;
                App.SettingsData.iVibrationVelocityUnits = VIBRATION_VELOCITYUNITS.MMS;
            }
            else if (App.SettingsData.iLocation == LOCATION.NORTHAMERICA)
            {
                App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegF;
                App.SettingsData.iPressureUnits = PRESSUREUNITS.INH2O;
                App.SettingsData.iHighPressureUnits = HIGHPRESSUREUNITS.PSI;
                App.SettingsData.iLengthUnits = LENGTHUNITS.INCH;
                App.SettingsData.iVolumeFlowUnits = VOLUMEFLOWUNITS.CFM;
                App.SettingsData.iAirVelocityUnits = AIR_VELOCITYUNITS.MS;
                App.SettingsData.iVibrationVelocityUnits = VIBRATION_VELOCITYUNITS.INCHS;
            }
            else if (App.SettingsData.iLocation == LOCATION.CANADA)
            {
                App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegF;
                App.SettingsData.iPressureUnits = PRESSUREUNITS.INH2O;
                App.SettingsData.iHighPressureUnits = HIGHPRESSUREUNITS.PSI;
                App.SettingsData.iLengthUnits = LENGTHUNITS.INCH;
                App.SettingsData.iVolumeFlowUnits = VOLUMEFLOWUNITS.CFM;
                App.SettingsData.iAirVelocityUnits = AIR_VELOCITYUNITS.MS;
                App.SettingsData.iVibrationVelocityUnits = VIBRATION_VELOCITYUNITS.MMS;
            }
            else // default
            {
                App.SettingsData.iTemperatureUnits = TEMPERATUREUNITS.DegC;
                App.SettingsData.iPressureUnits = PRESSUREUNITS.MBAR;
                App.SettingsData.iHighPressureUnits = HIGHPRESSUREUNITS.PSI;
                App.SettingsData.iLengthUnits = LENGTHUNITS.CM;
                App.SettingsData.iVolumeFlowUnits = VOLUMEFLOWUNITS.CFM;
                App.SettingsData.iAirVelocityUnits = AIR_VELOCITYUNITS.MS;
                App.SettingsData.iVibrationVelocityUnits = VIBRATION_VELOCITYUNITS.MMS;
            }
            // Called only after every unit field has been assigned, so it sees the whole set, and
            // before the save, so the saved object includes its changes.
            App.SettingsData.UpdateAllUnits();
            // The callback replaces App.SettingsData with the object the store passes back, so
            // later reads use the saved copy.
            App.SettingsDB.SaveUpdateItem(App.SettingsData, value =>
            {
                App.SettingsData = value;
            });
            // The returned task is not awaited, so this method returns before the navigation
            // finishes.
            _navigationService.GoBackXPagesAsync(iNumberofPages);
        }
    }
}
