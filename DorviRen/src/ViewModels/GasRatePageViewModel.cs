using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorviRen.Models;
using DorviRen.Pages;
using DorviRen.Resources.Enums;
using DorviRen.Navigation;
using DorviRen.Utilities.Helpers;
using Acr.UserDialogs;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using System.Globalization;

namespace DorviRen.ViewModels
{
    public class GasRatePageViewModel : BaseViewModel
    {
        private readonly INavigationServiceOBDELIA _navigationService;
        private readonly IUserDialogs _userDialogs;
        public ReadingModel currentReading = new ReadingModel();

        public Color clrTabbedPageSelectedTabColor
        {
            get { if (Device.RuntimePlatform == Device.iOS) { return Color.Black; } else { return Color.White; } }
        }
        public Color clrSegmentedControlSelectedTextColor
        {
            get { if (Device.RuntimePlatform == Device.iOS) { return Color.Black; } else { return Color.White; } }
        }

        public string sPageTitle
        {
            get { return "Gas Rate"; }
        }
        public string sMetricTabHeading
        {
            get { return GASRATETYPE.METRIC.Description(); }
        }
        public string sMetricTabHeading2
        {
            get { return GASRATETYPE.METRIC.Description() + " 2"; }
        }
        public string sImperialTabHeading
        {
            get { return GASRATETYPE.IMPERIAL.Description(); }
        }


        public string sInitialReadingLabel
        {
            get { return "Initial Reading:"; }
        }
        public string sReadingInfoLabel
        {
            get { return "Enter full meter reading (eg. 123.456)"; }
        }
        public string sSetLabel
        {
            get { return "Set"; }
        }
        public string sCancelLabel
        {
            get { return "Cancel"; }
        }
        public string sInputErrorLabel
        {
            get { return "Please input a valid number (eg. 123.456)"; }
        }
        public string sMustBeGreaterThanErrorLabel
        {
            get { return "Final Reading must be greater than Initial Reading!"; }
        }

        public string sFinalReadingLabel
        {
            get { return "Final Reading:"; }
        }

        public string sFuelTypeLabel
        {
            get { return "Fuel Type:"; }
        }
        public string sSelectFuelType
        {
            get { return "Select Fuel Type"; }
        }

        public string sDialTypeLabel
        {
            get { return "Dial Type:"; }
        }
        public string sSelectDialType
        {
            get { return "Select Dial Type"; }
        }

        public string sMeasurementTimeLabel
        {
            get { return "Measurement Time:"; }
        }
        public string sSelectMeasurementTime
        {
            get { return "Select Measurement Time"; }
        }

        public string sMetricStartInfoText
        {
            get { return "Tap 'Start Test' to enter\r\n'Initial Reading'\r\n& 'Start Countdown'."; }
        }
        public string sMetricStartInfoText2
        {
            get { return "Tap 'Start Test' to\r\n'Start Countdown'."; }
        }
        public string sMetricInputInitialReadingInfoText
        {
            get { return "Tap 'Initial Reading' to\r\ninput reading when available."; }
        }
        public string sMetricStopInfoText
        {
            get { return "Tap 'Stop Test' button\r\n(after 1 min)\r\nif a shorter period\r\nis desired.";  }
        }

        public string sImperailStartInfoText
        {
            get { return "Tap 'Start Test' when\r\nGas Meter dial is at 12 O'clock\r\nto start the Timer";  }
        }
        public string sImperailStopInfoText
        {
            get { return "Tap 'Stop Test' button when\r\nGas Meter dial has done\r\n1 complete revolution.";  }
        }


        public string sStartInfoLabel
        {
            get { return _sStartInfoLabel; }
            set { Set(ref _sStartInfoLabel, value); }
        }
        string _sStartInfoLabel = "";

        public string sInputInitialReadingInfoLabel
        {
            get { return _sInputInitialReadingInfoLabel; }
            set { Set(ref _sInputInitialReadingInfoLabel, value); }
        }
        string _sInputInitialReadingInfoLabel = "";
        
        public string sStopInfoLabel
        {
            get { return _sStopInfoLabel; }
            set { Set(ref _sStopInfoLabel, value); }
        }
        string _sStopInfoLabel = "";

        public string sCountDownLabel
        {
            get { return "Countdown:"; }
        }
        public string sTimerLabel
        {
            get { return "Timer:"; }
        }

        public string sRestartButtonLabel
        {
            get { return "Restart"; }
        }
        public string CreateReportButtonLabel
        {
            get { return "Create Report"; }
        }
        public string sGasRateLabel
        {
            get { return "Gas Rate:"; }
        }
        public string sKWGrossLabel
        {
            get { return "kW Gross:"; }
        }
        public string sKWNetLabel
        {
            get { return "kW net:"; }
        }




        public GASRATEPAGE enumGasRatePage
        {
            get { return _enumGasRatePage; }
            set { Set(ref _enumGasRatePage, value); }
        }
        public GASRATEPAGE _enumGasRatePage;

        public string sCreateReportButtonLabel { get { return "Create Report"; } }

        public bool bStartStopButtonEnabled
        {
            get { return _bStartStopButtonEnabled; }
            set { Set(ref _bStartStopButtonEnabled, value); }
        }
        public bool _bStartStopButtonEnabled = true;

        public string sStartStopTestButtonLabel
        {
            get
            {
                if (enumGasRatePage == GASRATEPAGE.START)
                    _sStartStopTestButtonLabel = "Start Test";
                else if (enumGasRatePage == GASRATEPAGE.INITIALREADING)
                    _sStartStopTestButtonLabel = "Initial Reading";
                else
                    _sStartStopTestButtonLabel = "Stop Test";
                return _sStartStopTestButtonLabel;
            }
        }
        string _sStartStopTestButtonLabel = "Start Test";

        public string sCountDownTimerText
        {
            get
            {
                if ((_bStopTest) && (iCurrentCountdownTimerSecs != 0))
                    return "Stopped";

                if (iCurrentCountdownTimerSecs == 0)
                    return "Completed";

                int iMins = iCurrentCountdownTimerSecs / 60;
                string sMins = (iMins == 1) ? "Min" : "Mins";
                int iSecs = iCurrentCountdownTimerSecs % 60;
                string sSecs = (iSecs == 1) ? "Sec" : "Secs";

                if (iMins > 0)
                    return string.Format("{0} {1} {2} {3}", iMins, sMins, iSecs, sSecs);
                else
                    return string.Format("{0} {1}", iSecs, sSecs);
            }
        }

        public string sTimerText
        {
            get
            {
                if ((_bStopTest) && (iCurrentTimerSecs != 0))
                    return "Stopped";

                int iMins = iCurrentTimerSecs / 60;
                string sMins = (iMins == 1) ? "Min" : "Mins";
                int iSecs = iCurrentTimerSecs % 60;
                string sSecs = (iSecs == 1) ? "Sec" : "Secs";

                if (iMins > 0)
                    return string.Format("{0} {1} {2} {3}", iMins, sMins, iSecs, sSecs);
                else
                    return string.Format("{0} {1}", iSecs, sSecs);
            }
        }




        public int iLabelFontSmallSize
        {
            get
            {
#if __IOS__
                int iFontSize = App.ScaleSize(8);
                return iFontSize;
#else
                int iFontSize = App.ScaleSize(8);
                return iFontSize;
#endif
            }
        }

        public int iLabelFontSize
        {
            get
            {
#if __IOS__
                int iFontSize = App.ScaleSize(10);
                return iFontSize;
#else
                int iFontSize = App.ScaleSize(10);
                return iFontSize;
#endif
            }
        }
        public int iLabelFontLargeSize
        {
            get
            {
#if __IOS__
                int iFontSize = App.ScaleSize(20);
                return iFontSize;
#else
                int iFontSize = App.ScaleSize(20);
                return iFontSize;
#endif
            }
        }
        public int iLabelFontXXLSize
        {
            get
            {
#if __IOS__
                int iFontSize = App.ScaleSize(36);
                return iFontSize;
#else
                int iFontSize = App.ScaleSize(36);
                return iFontSize;
#endif
            }
        }

        public int iPickerLabelFontSize
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    int iFontSize = App.ScaleSize(10);
                    return iFontSize;
                }
                else
                {
                    int iFontSize = App.ScaleSize(10);
                    return iFontSize;
                }
            }
        }
        public Color pickerTitleColor
        {
            get
            {
                return AppResources.OBDELIAThemeColor();
            }
        }

        public int iEntryFontSize
        {
            get
            {
#if __IOS__
                int iFontSize = App.ScaleSize(30);
                return iFontSize;
#else
                int iFontSize = App.ScaleSize(30);
                return iFontSize;
#endif
            }
        }

        public Thickness paddingMainGrid
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                    return AppResources.TPIiOSMainGridPadding();
                else
                    return AppResources.OBDELIAAndroidMainGridPadding();
            }
        }

        public Thickness marginPicker
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    int iMarginSize = App.ScaleSize(20);
                    return new Thickness(iMarginSize, 0, 0, 0);
                }
                else
                {
                    int iMarginSize = App.ScaleSize(20);
                    return new Thickness(iMarginSize, 0, 0, 0);
                }
            }
        }

        public int iBelowButtonPadding
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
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
#if __IOS__
                int iFontSize = App.ScaleSize(10);
                return iFontSize;
#else
                int iFontSize = App.ScaleSize(10);
                return iFontSize;
#endif
            }
        }

        public int iMargin
        {
            get
            {
#if __IOS__
                int iReturnValue = App.ScaleSize(4);
                return iReturnValue;
#else
                int iReturnValue = App.ScaleSize(4);
                return iReturnValue;
#endif
            }
        }

        public int iPadding
        {
            get
            {
#if __IOS__
                int iReturnValue = App.ScaleSize(15);
                return iReturnValue;
#else
                int iReturnValue = App.ScaleSize(15);
                return iReturnValue;
#endif
            }
        }

        public int iCornerRadius
        {
            get
            {
#if __IOS__
                int iReturnValue = App.ScaleSize(15);
                return iReturnValue;
#else
                int iReturnValue = App.ScaleSize(15);
                return iReturnValue;
#endif
            }
        }

        public int iBorderWidth
        {
            get
            {
#if __IOS__
                    int iReturnValue = App.ScaleSize(1);
                    return iReturnValue;
#else
                int iReturnValue = App.ScaleSize(1);
                return iReturnValue;
#endif
            }
        }

        public string sInitialReading
        {
            get { return string.Format("{0:####0.###}", dInitialReading); }
        }
        public string sFinalReading
        {
            get { return string.Format("{0:####0.###}", dFinalReading); }
        }
        public string sFuelType
        {
            get { return SelectedFuelType.sFuelType; }
        }
        public string sElapsedTimeSecs
        {
            get
            {
                int iMins = iElapsedTimeSecs / 60;
                string sMins = (iMins == 1) ? "Min" : "Mins";
                int iSecs = iElapsedTimeSecs % 60;
                string sSecs = (iSecs == 1) ? "Sec" : "Secs";

                if (iMins > 0)
                    return string.Format("{0} {1} {2} {3}", iMins, sMins, iSecs, sSecs);
                else
                    return string.Format("{0} {1}", iSecs, sSecs);
            }
        }


        public double dInitialReading
        {
            get { return _dInitialReading; }
            set { Set(ref _dInitialReading, value); }
        }
        private double _dInitialReading;

        public double dFinalReading
        {
            get { return _dFinalReading; }
            set { Set(ref _dFinalReading, value); }
        }
        private double _dFinalReading;

        public int iFuelType
        {
            get { return _iFuelType; }
            set
            {
                Set(ref _iFuelType, value);
            }
        }
        private int _iFuelType;

        public FuelTypeModel SelectedFuelType
        {
            get { return FuelTypeModel.GasRateAllFuels[iFuelType]; }
        }

        public List<string> listFuelType
        {
            get
            {
                if (_fuelTypeList == null)
                {
                    _fuelTypeList = new List<string>();
                    foreach (FuelTypeModel currentFuelTypeModel in FuelTypeModel.GasRateAllFuels)
                            _fuelTypeList.Add(currentFuelTypeModel.sFuelType);
                }
                return _fuelTypeList;
            }
        }
        List<string> _fuelTypeList = null;


        public int iDialType
        {
            get { return _iDialType; }
            set { Set(ref _iDialType, value); }
        }
        private int _iDialType;

        public string sDialType
        {
            get { return SelectedDialType.sDialType; }
        }

        public DialTypeModel SelectedDialType
        {
            get { return DialTypeModel.All[iDialType]; }
        }

        public List<string> listDialType
        {
            get
            {
                if (_dialTypeList == null)
                {
                    _dialTypeList = new List<string>();
                    foreach (DialTypeModel currentDialTypeModel in DialTypeModel.All)
                        _dialTypeList.Add(currentDialTypeModel.sDialType);
                }
                return _dialTypeList;
            }
        }
        List<string> _dialTypeList = null;

        public int iElapsedTimeSecs
        {
            get { return _iElapsedTimeSecs; }
            set { Set(ref _iElapsedTimeSecs, value); }
        }
        int _iElapsedTimeSecs;


        double _dGasRateChange;

        public double GetGasRateChange()
        {
            return dFinalReading - dInitialReading;
        }

        public static double dSecondsIn1Hour = 3600;

        public static double dConvertFT3ToM3 = 0.0283;
        public static double dConvertM3ToFT3 = (1 / dConvertFT3ToM3);
        public static double dConvertGrossToNet = 1.11;

        public static double dConvertBTUtokW = 3412;

        public string sGasRateReadingM3H
        {
            get
            {
                if (iElapsedTimeSecs <= 0)
                    return "";

                if ((gasRateType == GASRATETYPE.METRIC) || (gasRateType == GASRATETYPE.METRIC2))
                {
                    dGasRateReadingM3H = dSecondsIn1Hour * _dGasRateChange / iElapsedTimeSecs;
                    return string.Format("{0:F2} m3/h", dGasRateReadingM3H);
                }
                else
                {
                    dGasRateReadingM3H = dSecondsIn1Hour * dConvertFT3ToM3 / iElapsedTimeSecs;
                    return string.Format("{0:F2} m3/h", dGasRateReadingM3H);
                }
            }
        }
        double dGasRateReadingM3H = Double.NegativeInfinity;

        public string sGasRateReadingFT3H
        {
            get
            {
                if (iElapsedTimeSecs <= 0)
                    return "";

                if ((gasRateType == GASRATETYPE.METRIC) || (gasRateType == GASRATETYPE.METRIC2))
                {
                    dGasRateReadingFT3H = dSecondsIn1Hour * _dGasRateChange / iElapsedTimeSecs;
                    dGasRateReadingFT3H = dGasRateReadingFT3H * dConvertM3ToFT3;
                    return string.Format("{0:F2} ft3/h", dGasRateReadingFT3H);
                }
                else
                {
                    dGasRateReadingFT3H = dSecondsIn1Hour / iElapsedTimeSecs;
                    return string.Format("{0:F2} ft3/h", dGasRateReadingFT3H);
                }
            }
        }
        double dGasRateReadingFT3H = Double.NegativeInfinity;

        public string sKWGross
        {
            get
            {
                if (iElapsedTimeSecs <= 0)
                    return "";

                if ((gasRateType == GASRATETYPE.METRIC) || (gasRateType == GASRATETYPE.METRIC2))
                {
                    dKWGross = dSecondsIn1Hour * _dGasRateChange * SelectedFuelType.dCalorificValuekWm3 / iElapsedTimeSecs;
                    return string.Format("{0:F2} kW", dKWGross);
                }
                else
                {
                    dKWGross = dSecondsIn1Hour * (SelectedFuelType.dCalorificValueBTUft3 / dConvertBTUtokW) / iElapsedTimeSecs;
                    return string.Format("{0:F2} kW", dKWGross);
                }
            }
        }
        double dKWGross = Double.NegativeInfinity;

        public string sKWNet
        {
            get
            {
                if (iElapsedTimeSecs <= 0)
                    return "";

                if ((gasRateType == GASRATETYPE.METRIC) || (gasRateType == GASRATETYPE.METRIC2))
                {
                    dKWNet = dSecondsIn1Hour * _dGasRateChange * SelectedFuelType.dCalorificValuekWm3 / iElapsedTimeSecs;
                    dKWNet = dKWNet / dConvertGrossToNet;
                    return string.Format("{0:F2} kW", dKWNet);
                }
                else
                {
                    dKWNet = dSecondsIn1Hour * (SelectedFuelType.dCalorificValueBTUft3 / dConvertBTUtokW) / iElapsedTimeSecs;
                    dKWNet = dKWNet / dConvertGrossToNet;
                    return string.Format("{0:F2} kW", dKWNet);
                }
            }
        }
        double dKWNet = Double.NegativeInfinity;


        public int iMeasurementTimeMins
        {
            get { return _iMeasurementTimeMins; }
            set
            {
                if (_iMeasurementTimeMins != value)
                {
                    _iMeasurementTimeMins = value;
                    RaisePropertyChanged("iMeasurementTimeMins");

                    iCurrentCountdownTimerSecs = (_iMeasurementTimeMins*60);
                    RaisePropertyChanged("sCountDownTimerText");
                }
            }
        }
        int iCurrentCountdownTimerSecs = (2 * 60);  // Default is 2 mins
        int iSetCountdownTimerSecs = (2 * 60); //  Default is 2 mins
        private int _iMeasurementTimeMins = 2;

        public List<string> listTimer60
        {
            get
            {
                if (_listTimer60 == null)
                {
                    _listTimer60 = new List<string>();
                    for (int iPipeSize = 0; iPipeSize < 60; iPipeSize++)
                    {
                        if (iPipeSize == 0)
                            _listTimer60.Add(string.Format("{0} min", iPipeSize + 1));
                        else
                            _listTimer60.Add(string.Format("{0} mins", iPipeSize + 1));
                    }
                }
                return _listTimer60;
            }
        }
        List<string> _listTimer60 = null;

        public override void OnPopAsync(Page page)
        {
            // Always create a fresh instance
            SimpleIoc.Default.Unregister<GasRatePageViewModel>();
            SimpleIoc.Default.Register<GasRatePageViewModel>();
            Cleanup();
        }

        public GasRatePageViewModel(INavigationServiceOBDELIA navigationService, IUserDialogs userDialogs): base()
        {
            _navigationService = navigationService ?? throw new ArgumentNullException("navigationService");
            _userDialogs = userDialogs;

            Messenger.Default.Register<string>(this, (message) =>
            {
                if ((App.SelectedDeviceType == DEVICETYPE.REPORT) && (App.SelectedReadingType == READINGTYPE.GASRATE) && (message == "ClearCurrentReadingAndRestartUpdatesAndTimers"))
                {
                    currentReading.ClearDetails();
                }
            });
        }

        public GasRateMetricContentPage metricPage;
        public GasRateMetricContentPage2 metricPage2;
        public GasRateImperialContentPage imperialPage;

        public TabbedPage tabbedPages;
        public GASRATETYPE gasRateType;

        public void InitialiseTabbedPages()
        {
            metricPage = new GasRateMetricContentPage();
            tabbedPages.Children.Add(metricPage);

            metricPage2 = new GasRateMetricContentPage2();
            tabbedPages.Children.Add(metricPage2);

            imperialPage = new GasRateImperialContentPage();
            tabbedPages.Children.Add(imperialPage);
        }

        public void UpdateTabbedPages(bool abTestStarted)
        {
            if (tabbedPages == null)
                return;

            if (abTestStarted)  // Test has started, we only want the tab they've selected
            {
                if (gasRateType == GASRATETYPE.METRIC)
                {
                    if (metricPage2 != null)
                        tabbedPages.Children.Remove(metricPage2);
                    if (imperialPage != null)
                        tabbedPages.Children.Remove(imperialPage);
                }
                else if (gasRateType == GASRATETYPE.METRIC2)
                {
                    if (metricPage != null)
                        tabbedPages.Children.Remove(metricPage);
                    if (imperialPage != null)
                        tabbedPages.Children.Remove(imperialPage);
                }
                else if (gasRateType == GASRATETYPE.IMPERIAL)
                {
                    if (metricPage != null)
                        tabbedPages.Children.Remove(metricPage);
                    if (metricPage2 != null)
                        tabbedPages.Children.Remove(metricPage2);
                }
            }
            else    // Otherwise all tabs should be visible
            {
                if (gasRateType == GASRATETYPE.METRIC)
                {
                    if (metricPage2 != null)
                        tabbedPages.Children.Insert(1, metricPage2);
                    if (imperialPage != null)
                        tabbedPages.Children.Insert(2, imperialPage);
                }
                else if (gasRateType == GASRATETYPE.METRIC2)
                {
                    if (metricPage != null)
                        tabbedPages.Children.Insert(0, metricPage);
                    if (imperialPage != null)
                        tabbedPages.Children.Insert(2, imperialPage);
                }
                else if (gasRateType == GASRATETYPE.IMPERIAL)
                {
                    if (metricPage != null)
                        tabbedPages.Children.Insert(0, metricPage);
                    if (metricPage2 != null)
                        tabbedPages.Children.Insert(1, metricPage2);
                }
            }
        }

        public override void OnCurrentTabbedPageChanged(Page currentPage)
        {
            if (currentPage is GasRateMetricContentPage)
            {
                gasRateType = GASRATETYPE.METRIC;
                sStartInfoLabel = sMetricStartInfoText;
                sStopInfoLabel = sMetricStopInfoText;
            }
            else if (currentPage is GasRateMetricContentPage2)
            {
                gasRateType = GASRATETYPE.METRIC2;
                sStartInfoLabel = sMetricStartInfoText2;
                sInputInitialReadingInfoLabel = sMetricInputInitialReadingInfoText;
                sStopInfoLabel = sMetricStopInfoText;
            }
            else if (currentPage is GasRateImperialContentPage)
            {
                gasRateType = GASRATETYPE.IMPERIAL;
                sStartInfoLabel = sImperailStartInfoText;
                sStopInfoLabel = sImperailStopInfoText;
            }

            if (enumGasRatePage == GASRATEPAGE.COMPLETED)
                RestartTest();

            RefreshPage();
        }

        public void RefreshPage()
        {
            RaisePropertyChanged("sPageTitle");

            RaisePropertyChanged("sStartStopTestButtonLabel");
            RaisePropertyChanged("sCountDownTimerText");

            RaisePropertyChanged("dInitialReading");
            RaisePropertyChanged("dFinalReading");
            RaisePropertyChanged("iFuelType");
            RaisePropertyChanged("iElapsedTimeSecs");
            RaisePropertyChanged("sInitialReading");
            RaisePropertyChanged("sFinalReading");
            RaisePropertyChanged("sFuelType");
            RaisePropertyChanged("sElapsedTimeSecs");

            _dGasRateChange = GetGasRateChange();

            RaisePropertyChanged("sGasRateReadingM3H");
            RaisePropertyChanged("sGasRateReadingFT3H");
            RaisePropertyChanged("sKWGross");
            RaisePropertyChanged("sKWNet");
        }

        public RelayCommand OnStartStopTestButtonClicked
        {
            get { return new RelayCommand(async () => await StartOrStopTest()); }
        }

        public async Task StartOrStopTest()
        {
            if ((gasRateType == GASRATETYPE.METRIC) || (gasRateType == GASRATETYPE.METRIC2))
            {
                if (enumGasRatePage == GASRATEPAGE.START)
                {
                    // Input Initial Reading
                    if (gasRateType == GASRATETYPE.METRIC)
                    {
                        enumGasRatePage = GASRATEPAGE.STOP;
                        bStartStopButtonEnabled = false;
                        _bStopTest = false;
                        RaisePropertyChanged("sStartStopTestButtonLabel");

                        UpdateTabbedPages(true);

                        string result = await InputReadingDialog(sInitialReadingLabel, sReadingInfoLabel, sSetLabel, sCancelLabel, sInputErrorLabel);
                        if (result != null)
                        {
                            try { dInitialReading = Double.Parse(result, NumberStyles.Float, CultureInfo.InvariantCulture); }
                            catch { };

                            // start the countdown
                            await CountdownTimer();
                        }
                        else
                        {
                            RestartTest();
                        }
                    }
                    else
                    {
                        enumGasRatePage = GASRATEPAGE.INITIALREADING;
                        bStartStopButtonEnabled = true;
                        _bStopTest = false;
                        RaisePropertyChanged("sStartStopTestButtonLabel");

                        UpdateTabbedPages(true);

                        await CountdownTimer();
                    }
                }
                else if ((enumGasRatePage == GASRATEPAGE.INITIALREADING) && (gasRateType == GASRATETYPE.METRIC2))
                {
                    // Input Initial Reading
                    enumGasRatePage = GASRATEPAGE.STOP;
                    bStartStopButtonEnabled = false;
                    _bStopTest = false;
                    RaisePropertyChanged("sStartStopTestButtonLabel");

                    string result = await InputReadingDialog(sInitialReadingLabel, sReadingInfoLabel, sSetLabel, sCancelLabel, sInputErrorLabel);

                    if (result != null)
                    {
                        try { dInitialReading = Double.Parse(result, NumberStyles.Float, CultureInfo.InvariantCulture); }
                        catch { };
                    }
                    else
                    {
                        RestartTest();
                    }
                }
                else if (enumGasRatePage == GASRATEPAGE.STOP)
                {
                    _bStopTest = true;
                    await TestCompleted();
                }
                RaisePropertyChanged("sStartStopTestButtonLabel");
            }
            else  // IMPERIAL
            {
                if (enumGasRatePage == GASRATEPAGE.START)
                {
                    enumGasRatePage = GASRATEPAGE.STOP;
                    bStartStopButtonEnabled = false;
                    _bStopTest = false;
                    RaisePropertyChanged("sStartStopTestButtonLabel");

                    UpdateTabbedPages(true);

                    await TimerCounter();
                }
                else if (enumGasRatePage == GASRATEPAGE.STOP)
                {
                    _bStopTest = true;
                    await TestCompleted();
                }
                RaisePropertyChanged("sStartStopTestButtonLabel");
            }
        }

        private async Task<string> InputReadingDialog(string titleText, string placeHolderText, string saveButtonText, string cancelButtonText, string validationText, bool abMustBeGreaterThanValueValidation = false, double adMustBeGreaterThanValue = 0, string asMustbeBeGreaterThanText = "")
        {
            // We set the result of text is not null and number is valid
            var view = new CodeInputCancellableView(titleText, placeHolderText, saveButtonText, cancelButtonText, validationText);

            // Setup our InputPopup with the Xamarin.Forms view we just created
            var popup = new InputAlertDialogBase<String>(contentBody: view);

            view.SaveButtonEventHandler += (sender, obj) =>
            {
                var result = ((CodeInputCancellableView)sender).TextInputResult;
                if (!string.IsNullOrEmpty(result))
                {
                    double value = 0;
                    if (!(Double.TryParse(result, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && result.Contains(".")))  // Needs to contain a DECIMAL POINT
                    {
                        ((CodeInputCancellableView)sender).sValidationLabelText = validationText;
                        ((CodeInputCancellableView)sender).IsValidationLabelVisible = true;
                    }
                    else // Valid number
                    {
                        if (abMustBeGreaterThanValueValidation)
                        {
                            if (value >= adMustBeGreaterThanValue)
                            {
                                ((CodeInputCancellableView)sender).IsValidationLabelVisible = false;
                                popup.PageClosedTaskCompletionSource.TrySetResult(result);
                            }
                            else
                            {
                                ((CodeInputCancellableView)sender).sValidationLabelText = asMustbeBeGreaterThanText;
                                ((CodeInputCancellableView)sender).IsValidationLabelVisible = true;
                            }
                        }
                        else
                        {
                            ((CodeInputCancellableView)sender).IsValidationLabelVisible = false;
                            popup.PageClosedTaskCompletionSource.TrySetResult(result);
                        }
                    }
                }
                else // Input number
                {
                    ((CodeInputCancellableView)sender).sValidationLabelText = validationText;
                    ((CodeInputCancellableView)sender).IsValidationLabelVisible = true;
                }
            };

            view.CancelButtonEventHandler += (sender, obj) =>
            {
                // Cancel so no result
                popup.PageClosedTaskCompletionSource.TrySetResult(null);
            };

            await PopupNavigation.Instance.PushAsync(popup);

            // Wait until the result is completed and store it
            string result = await popup.PageClosedTask;

            // Close, we have our result
            await PopupNavigation.Instance.PopAsync();

            return result;
        }

        public async Task CountdownTimer()
        {
            try
            {
                // Set the countdown time to the measurement time
                RaisePropertyChanged("iMeasurementTimeMins");
                iSetCountdownTimerSecs = iMeasurementTimeMins * 60;
                iCurrentCountdownTimerSecs = iSetCountdownTimerSecs;
                RaisePropertyChanged("sCountDownTimerText");

                iCounterSecs = 0;
                startDateTime = DateTime.Now;
                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                {
                    RaisePropertyChanged("sStartStopTestButtonLabel");
                    if (_bStopTest)
                    {
                        RaisePropertyChanged("sCountDownTimerText");
                        return false;
                    }

                    if (iCurrentCountdownTimerSecs <= 0)
                    {
                        RaisePropertyChanged("sCountDownTimerText");
                        TestCompleted();
                        return false;
                    }

                    iCurrentCountdownTimerSecs = iSetCountdownTimerSecs - (int)(DateTime.Now - startDateTime).TotalSeconds;
                    if (iCurrentCountdownTimerSecs < 0)
                        iCurrentCountdownTimerSecs = 0;
                    RaisePropertyChanged("sCountDownTimerText");

                    iCounterSecs = (int)(DateTime.Now - startDateTime).TotalSeconds;
                    if (iCounterSecs >= 60)
                    {
                        bStartStopButtonEnabled = true;
                    }

                    return true;
                });
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, "Timer Write Error");
            }
        }
        public async Task TestCompleted()
        {
            if ((gasRateType == GASRATETYPE.METRIC) || (gasRateType == GASRATETYPE.METRIC2))
            {
                string result = await InputReadingDialog(sFinalReadingLabel, sReadingInfoLabel, sSetLabel, sCancelLabel, sInputErrorLabel, true, dInitialReading, sMustBeGreaterThanErrorLabel);
                
                if (result != null)
                {
                    dFinalReading = Double.Parse(result, NumberStyles.Float, CultureInfo.InvariantCulture);
                    enumGasRatePage = GASRATEPAGE.COMPLETED;
                    UpdateTabbedPages(false);
                    iElapsedTimeSecs = (iMeasurementTimeMins * 60) - iCurrentCountdownTimerSecs;
                    RefreshPage();
                }
                else
                {
                    RestartTest();
                }
            }
            else
            {
                // Record the Information
                enumGasRatePage = GASRATEPAGE.COMPLETED;
                UpdateTabbedPages(false);
                iElapsedTimeSecs = iCurrentTimerSecs;
                RefreshPage();
            }
        }

        DateTime startDateTime;

        int iCounterSecs = 0;

        bool _bStopTest;

        public async Task TimerCounter()
        {
            try
            {
                iCurrentTimerSecs = 0;
                startDateTime = System.DateTime.Now;
                RaisePropertyChanged("sTimerText");
                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                {
                    RaisePropertyChanged("sStartStopTestButtonLabel");
                    if (_bStopTest)
                    {
                        RaisePropertyChanged("sTimerText");
                        return false;
                    }

                    iCurrentTimerSecs = (int)(DateTime.Now - startDateTime).TotalSeconds;
                    RaisePropertyChanged("sTimerText");

                    bStartStopButtonEnabled = true;

                    return true;
                });
            }
            catch (Exception ex)
            {
                await _userDialogs.AlertAsync(ex.Message, "Timer Write Error");
            }
        }

        int iCurrentTimerSecs = 0;

        public RelayCommand OnRestartButtonClicked
        {
            get { return new RelayCommand(() => RestartTest()); }
        }

        public void RestartTest()
        {
            if (enumGasRatePage != GASRATEPAGE.COMPLETED)
            {
                _bStopTest = true;
                UpdateTabbedPages(false);
            }

            // Reset all the variables
            dInitialReading = 0;
            dFinalReading = 0;
            iFuelType = 0;
            iElapsedTimeSecs = 0;
            iDialType = 0;
            dGasRateReadingM3H = double.NegativeInfinity;
            dGasRateReadingFT3H = double.NegativeInfinity;
            dKWGross = double.NegativeInfinity;
            dKWNet = double.NegativeInfinity;

            enumGasRatePage = GASRATEPAGE.START;

            iSetCountdownTimerSecs = iMeasurementTimeMins * 60;
            iCurrentCountdownTimerSecs = iSetCountdownTimerSecs;

            iCurrentTimerSecs = 0;
            iCounterSecs = 0;

            bStartStopButtonEnabled = true;
            RefreshPage();
        }

        public RelayCommand OnGasRateCreateReportButtonClicked
        {
            get { return new RelayCommand(async () => await ShowGasRateCreateReportScreen()); }
        }

        async Task ShowGasRateCreateReportScreen()
        {
            _userDialogs.ShowLoading("Getting GPS Location");

            App.SelectedDeviceType = DEVICETYPE.REPORT;
            App.SelectedReadingType = READINGTYPE.GASRATE;

            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;

            currentReading.gasRateType = gasRateType;

            currentReading.dtDateTimeReadingTaken = DateTime.Now;

            if ((gasRateType == GASRATETYPE.METRIC) || (gasRateType == GASRATETYPE.METRIC2))
            {
                currentReading.dInitialGasRateReading = dInitialReading;
                currentReading.dFinalGasRateReading = dFinalReading;
            }
            else
            {
                currentReading.iDialType = iDialType;
                currentReading.sDialType = sDialType;
            }

            currentReading.iFuelType = iFuelType;
            currentReading.sFuelType = sFuelType;

            currentReading.iElapsedTimeSecs = iElapsedTimeSecs;

            currentReading.dGasRateReadingM3H = dGasRateReadingM3H;
            currentReading.dGasRateReadingFT3H = dGasRateReadingFT3H;
            currentReading.dKWGross = dKWGross;
            currentReading.dKWNet = dKWNet;

            await currentReading.GetAndUpdateLocationData();

            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            currentReading.sReferenceID = currentReading.readingType.Description();

            await _navigationService.NavigateToAsync("ViewReportPage", true);
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

            _userDialogs.HideLoading();
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();

            _navigationService.GoBackXPagesAsync(1);
        }
    }
}
