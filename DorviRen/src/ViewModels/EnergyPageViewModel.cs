/*
 * Backs an energy unit converter page: the user enters a value and picks a From unit and a To
 * unit, and the converted number is written into the To value and announced to the view. The entry
 * command, both picker commands and a messenger message all lead to UpdateToValue. UpdateToValue
 * reads the From value and both unit selections, then calls ConvertEnergy, a fixed table of
 * pairwise factors. The property setters raise no change notice, so the view learns of a new
 * result only through the PropertyChanged raised in UpdateToValue. A shared flag,
 * bConvertingFromTo, lets the To-picker command skip its recompute while another command is
 * mid-conversion, and popping the page resets the container registration so the next visit gets a
 * new instance.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using DorviRen.Navigation;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using DorviRen.Utilities;
using System.Threading.Tasks;
using System.Windows.Input;

using GalaSoft.MvvmLight.Messaging;

using GalaSoft.MvvmLight.Ioc;
using Acr.UserDialogs;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// Passes null to the base constructor. Conversion state lives in the instance fields, so it
    /// returns to its initial values only when a new instance replaces this one; see OnPopAsync.
    /// </summary>
    public class EnergyPageViewModel : BaseViewModel
    {
        #region PRIVATECOMMANDS
        private readonly INavigationServiceOBDELIA _navigationService;

        private readonly IUserDialogs _userDialogs;

        private Double _dEnergyValueFrom = 1; //Allows an initial value for the RaisePropertyChanged on initial page load

        private Double _dEnergyValueTo = 1; //Allows an initial value for the RaisePropertyChanged on initial page load

        private ENERGYUNITS _iEnergyToUnits = ENERGYUNITS.KWH; //Sets the default 'To' units to KWh

        #endregion
        #region CONSTRUCTOR
        public EnergyPageViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs) :
            base(null)
        {
            // A missing navigation service fails here, at construction, not later in
            // OnBackButtonClicked. The dialogs service gets no such check and is stored as given.
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));

            _userDialogs = userDialogs;

            // Registers this instance on the process-wide default messenger for string messages.
            // Every string sent there reaches this handler, but only the exact text
            // EnergyPageRefreshToValue triggers a recompute; any other text falls to the empty
            // default.
            Messenger.Default.Register<string>(this, message =>
            {

                switch (message)
                {
                    case "EnergyPageRefreshToValue":
                        UpdateToValue();
                        break;
                    default:
                        break;
                }
            });
        }
        #endregion
        #region BINDABLEPROPERTIES

        /// <summary>
        /// Label texts are fixed English strings returned by expression bodies, not read from a
        /// resource lookup.
        /// </summary>
        public string sPageTitle => "Energy Converter";

        public string sEnergyUnitsLabel => "Units:";

        public string sSelectEnergyUnitsLabel => "Select Units";

        public string sFromLabel => "From:";

        public string sToLabel => "To:";

        /// <summary>
        /// Both branches return App.ScaleSize(10), so the result is the same on every platform; the
        /// branch matters only if one side's number changes. ScaleSize is called again on every
        /// read.
        /// </summary>
        public int iLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(10);
                }
                else
                {
                    return App.ScaleSize(10);
                }

            }
        }

        public int iLabelFontLargeSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(30);
                }
                else
                {
                    return App.ScaleSize(30);
                }

            }
        }

        public int iPickerLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(16);
                }
                else
                {
                    return App.ScaleSize(16);
                }

            }
        }

        /// <summary>
        /// Re-reads the theme colour from AppResources on each access.
        /// </summary>
        public Color pickerTitleColor => AppResources.OBDELIAThemeColor();

        public int iEntryFontSize
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return App.ScaleSize(30);
                }
                else
                {
                    return App.ScaleSize(30);
                }
            }
        }

        /// <summary>
        /// This is the only sizing property whose branches differ; every other one in this class
        /// returns the same scaled number on both sides. Any non-iOS platform, not just Android,
        /// takes the second branch.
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

        public int iMargin
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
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
                if (Device.RuntimePlatform == "iOS")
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
                if (Device.RuntimePlatform == "iOS")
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
                if (Device.RuntimePlatform == "iOS")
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
        /// Stores the new From value without converting and without raising PropertyChanged. The To
        /// value changes only when a command or the refresh message runs UpdateToValue afterward.
        /// The inequality test is an exact double comparison.
        /// </summary>
        public double dEnergyValueFrom
        {
            get
            {
                return this._dEnergyValueFrom;
            }

            set
            {
                if (_dEnergyValueFrom != value)
                {
                    _dEnergyValueFrom = value;
                }
            }
        }

        /// <summary>
        /// Backed by the field declared near the end of the class, which starts at
        /// default(ENERGYUNITS), while the To units start at KWH.
        /// </summary>
        public ENERGYUNITS iEnergyFromUnits
        {
            get
            {
                return this._iEnergyFromUnits;
            }

            set
            {
                if (_iEnergyFromUnits != value)
                {
                    _iEnergyFromUnits = value;
                }
            }
        }

        /// <summary>
        /// UpdateToValue bypasses this setter and writes the backing field directly, so any value
        /// set here is overwritten at the next recompute.
        /// </summary>
        public double dEnergyValueTo
        {
            get
            {
                return this._dEnergyValueTo;
            }

            set
            {
                if (_dEnergyValueTo != value)
                {
                    _dEnergyValueTo = value;
                }
            }
        }

        public ENERGYUNITS iEnergyToUnits
        {
            get
            {
                return this._iEnergyToUnits;
            }

            set
            {
                if (_iEnergyToUnits != value)
                {
                    _iEnergyToUnits = value;
                }
            }
        }
        /// <summary>
        /// Reads the From value and both units through their getters, writes the result straight
        /// into the backing field, then raises PropertyChanged so the bound To entry refreshes.
        /// Example: From 2 with From units KWH and To units KJ gives 2 * 3600 = 7200.
        /// </summary>
        public void UpdateToValue()
        {
            this._dEnergyValueTo = this.ConvertEnergy(this.dEnergyValueFrom, this.iEnergyFromUnits, this.iEnergyToUnits);
            this.RaisePropertyChanged(nameof(this.dEnergyValueTo));
        }

        /// <summary>
        /// Because this property is expression-bodied, each read builds a new Command, and the
        /// binding uses whichever instance it read. The recompute runs synchronously before the
        /// yield.
        /// </summary>
        public ICommand EntryEnergyValueFromTextChangedCommand =>
        new Command(
        async () =>
        {
            this.bConvertingFromTo = true;
            UpdateToValue();
            // Task.Yield posts the rest of the lambda back to the current context, so work already
            // queued there runs while the flag is still true; the flag is cleared only after that.
            await Task.Yield();
            this.bConvertingFromTo = false;
        });

        /// <summary>
        /// Like the entry command, this one never checks the flag, so a From-unit change always
        /// recomputes.
        /// </summary>
        public ICommand CustomPickerEnergyUnitsFromSelectedIndexChangedCommand =>
        new Command(
        async () =>
        {
            this.bConvertingFromTo = true;
            UpdateToValue();
            await Task.Yield();
            this.bConvertingFromTo = false;
        });

        public ICommand CustomPickerEnergyUnitsToSelectedIndexChangedCommand =>
        new Command(
        async () =>
        {
            // Returns without recomputing if any command, including another run of this one, has
            // set the flag and not yet resumed after its yield.
            if (this.bConvertingFromTo)
            {
                return;
            }

            this.bConvertingFromTo = true;
            UpdateToValue();
            await Task.Yield();
            this.bConvertingFromTo = false;
        });


        #endregion
        #region BINDABLEMETHODS

        /// <summary>
        /// Looks up a direct factor for each of the 25 from/to pairs of the five units handled, and
        /// same-unit pairs return the input unchanged. A member outside these five, in either
        /// argument, leaves the result at its starting 0.
        /// </summary>
        public double ConvertEnergy(double adValueFrom, ENERGYUNITS aiEnergyUnitsFrom, ENERGYUNITS aiEnergyUnitsTo)
        {
            // A caller cannot tell a 0 from an unmatched pair apart from a real zero result.
            double dReturnValue = 0;
            switch (aiEnergyUnitsFrom)
            {
                // Each pair carries its own literal factor rather than going through one base
                // unit, so editing one direction does not change its reverse. For example, BTU to
                // KJ multiplies by 1.0550559 while KJ to BTU multiplies by 0.9478171.
                case ENERGYUNITS.BTU: //If converting from a value in BTU units
                    {
                        switch (aiEnergyUnitsTo)
                        {
                            case ENERGYUNITS.BTU: //...to a value in BTU units
                                {
                                    dReturnValue = adValueFrom;
                                    break;
                                }
                            case ENERGYUNITS.JOULES: //...to a value in JOULE units
                                {
                                    dReturnValue = (adValueFrom * 1055.0558526);
                                    break;
                                }
                            case ENERGYUNITS.KJ: //...to a value in KJ units
                                {
                                    dReturnValue = (adValueFrom * 1.0550559);
                                    break;
                                }
                            case ENERGYUNITS.KWH: //...to a value in KWH units
                                {
                                    dReturnValue = (adValueFrom * 0.000293071);
                                    break;
                                }
                            case ENERGYUNITS.M3: //...to a value in M3 units
                                {
                                    dReturnValue = (adValueFrom * 0.0000274);
                                    break;
                                }
                        }
                        break;
                    }
                case ENERGYUNITS.JOULES: //If converting from a value in JOULES units
                    {
                        switch (aiEnergyUnitsTo)
                        {
                            case ENERGYUNITS.BTU: //...to a value in BTU units
                                {
                                    dReturnValue = (adValueFrom * 0.0009478);
                                    break;
                                }
                            case ENERGYUNITS.JOULES: //...to a value in JOULE units
                                {
                                    dReturnValue = adValueFrom;
                                    break;
                                }
                            case ENERGYUNITS.KJ: //...to a value in KJ units
                                {
                                    dReturnValue = (adValueFrom * 0.001);
                                    break;
                                }
                            case ENERGYUNITS.KWH: //...to a value in KWH units
                                {
                                    dReturnValue = (adValueFrom * 0.0000002778);
                                    break;
                                }
                            case ENERGYUNITS.M3: //...to a value in M3 units
                                {
                                    // This is the only division in the table. 77000000 joules
                                    // gives 77000000 / 38500000 = 2, the inverse of the
                                    // multiplication by the same number in the M3 branch.
                                    dReturnValue = (adValueFrom / 38500000);
                                    break;
                                }
                        }
                        break;
                    }
                case ENERGYUNITS.KJ: //If converting from a value in KJ units
                    {
                        switch (aiEnergyUnitsTo)
                        {
                            case ENERGYUNITS.BTU: //...to a value in BTU units
                                {
                                    dReturnValue = (adValueFrom * 0.9478171);
                                    break;
                                }
                            case ENERGYUNITS.JOULES: //...to a value in JOULE units
                                {
                                    dReturnValue = (adValueFrom * 1000);
                                    break;
                                }
                            case ENERGYUNITS.KJ: //...to a value in KJ units
                                {
                                    dReturnValue = adValueFrom;
                                    break;
                                }
                            case ENERGYUNITS.KWH: //...to a value in KWH units
                                {
                                    dReturnValue = (adValueFrom * 0.0002778);
                                    break;
                                }
                            case ENERGYUNITS.M3: //...to a value in M3 units
                                {
                                    dReturnValue = (adValueFrom * 0.000026);
                                    break;
                                }
                        }
                        break;
                    }
                case ENERGYUNITS.KWH: //If converting from a value in KWH units
                    {
                        switch (aiEnergyUnitsTo)
                        {
                            case ENERGYUNITS.BTU: //...to a value in BTU units
                                {
                                    dReturnValue = (adValueFrom * 3412.1416416);
                                    break;
                                }
                            case ENERGYUNITS.JOULES: //...to a value in JOULE units
                                {
                                    // Example: 1.5 kWh gives 1.5 * 3600000 = 5400000 joules.
                                    dReturnValue = (adValueFrom * 3600000);
                                    break;
                                }
                            case ENERGYUNITS.KJ: //...to a value in KJ units
                                {
                                    dReturnValue = (adValueFrom * 3600);
                                    break;
                                }
                            case ENERGYUNITS.KWH: //...to a value in KWH units
                                {
                                    dReturnValue = adValueFrom;
                                    break;
                                }
                            case ENERGYUNITS.M3: //...to a value in M3 units
                                {
                                    // Unlike the neighbouring factors, this one is not a
                                    // power-of-ten step. 1 kWh gives 0.0935065 here.
                                    dReturnValue = (adValueFrom * 0.0935065);
                                    break;
                                }
                        }
                        break;
                    }
                case ENERGYUNITS.M3: //If converting from a value in M3 units
                    {
                        switch (aiEnergyUnitsTo)
                        {
                            case ENERGYUNITS.BTU: //...to a value in BTU units
                                {
                                    dReturnValue = (adValueFrom * 36490.9592227);
                                    break;
                                }
                            case ENERGYUNITS.JOULES: //...to a value in JOULE units
                                {
                                    dReturnValue = (adValueFrom * 38500000);
                                    break;
                                }
                            case ENERGYUNITS.KJ: //...to a value in KJ units
                                {
                                    dReturnValue = (adValueFrom * 38500);
                                    break;
                                }
                            case ENERGYUNITS.KWH: //...to a value in KWH units
                                {
                                    // 2 in M3 units gives 2 * 10.6944444 = 21.3888888 kWh.
                                    dReturnValue = (adValueFrom * 10.6944444);
                                    break;
                                }
                            case ENERGYUNITS.M3: //...to a value in M3 units
                                {
                                    dReturnValue = adValueFrom;
                                    break;
                                }
                        }
                        break;
                    }
            }
            // Returns the value set by the matched pair, or 0 if neither switch matched.
            return dReturnValue;
        }
        #endregion
        #region BINDABLE LISTS

        /// <summary>
        /// Built on first read and cached in _energyUnitsList. Entries follow Enum.GetValues order,
        /// which sorts members by underlying value, and each entry shows the member's Description()
        /// text. Every later read returns the same list object, so a change made to it by one
        /// caller is seen by all.
        /// </summary>
        public List<string> EnergyUnitsList
        {
            get
            {
                if (_energyUnitsList == null)
                {
                    _energyUnitsList = new List<string>();

                    foreach (var enumItem in Enum.GetValues(typeof(ENERGYUNITS)))
                    {
                        _energyUnitsList.Add(((Enum)enumItem).Description());
                    }
                }
                return _energyUnitsList;
            }
        }
        #endregion

        #region NAVIGATION AND PAGELIFECYCLE
        /// <summary>
        /// Unregister drops this view model from SimpleIoc.Default, and Register adds the type
        /// back, so a later request for EnergyPageViewModel builds a new object with initial values
        /// instead of reusing this one. Cleanup then runs on this instance.
        /// </summary>
        public override void OnPopAsync(Page page)
        {
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<EnergyPageViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<EnergyPageViewModel>();

            this.Cleanup();
        }

        /// <summary>
        /// Shared by the three commands. It is true from the moment a command starts a recompute
        /// until that command resumes after its yield, and only the To-picker command reads it.
        /// </summary>
        bool bConvertingFromTo;

        /// <summary>
        /// Stays null until EnergyUnitsList is first read.
        /// </summary>
        List<string> _energyUnitsList;

        /// <summary>
        /// Has no initializer, so the From units start at default(ENERGYUNITS), the value 0.
        /// </summary>
        private ENERGYUNITS _iEnergyFromUnits;
        #endregion
        #region BACKBUTTONS
        /// <summary>
        /// Runs the base handling first, then asks the navigation service to go back one page.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            // The returned task is not awaited, so this method returns before the navigation
            // finishes.
            _navigationService.GoBackXPagesAsync(1);
        }
        #endregion
    }
}
