using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Rg.Plugins.Popup.Services;
using DorviRen.Models;
using DorviRen.Pages;
using DorviRen.Resources.CustomRenderers;
using DorviRen.Resources.Enums;
using DorviRen.Utilities.Helpers;
using Xamarin.Forms;

namespace DorviRen.ViewModels
{
    /// <summary>
    /// Low-pressure gas pipe sizing: one pipe on the single tab, pipe runs and their combinations
    /// on the multi tab, then the pipe sizing report. Every pipe-sizing page and every PipeModel and
    /// PipeResultModel share this one instance.
    /// </summary>
    public class PipeSizingPageViewModel : BaseViewModel
    {
        #region Sizing data
        /// <summary>
        /// Pole's formula, Q = K·√(h·d⁵/(s·L)), with Q in m³/h, h in mbar, d in mm and L in m.
        /// </summary>
        public static double dPoleConstant = 0.0071;

        /// <summary>
        /// Gross calorific values in kWh/m³: natural gas 38.7 MJ/m³ (the gas rate page's 10.76),
        /// propane 93.2 MJ/m³.
        /// </summary>
        public static double dNaturalGasCalorificValuekWm3 = 10.76;
        public static double dPropaneCalorificValuekWm3 = 25.89;

        /// <summary>
        /// Gross heat input divided by these gives the net: 1.11 for natural gas (as the gas rate
        /// page), 1.09 for propane.
        /// </summary>
        public static double dNaturalGasGrossToNet = 1.11;
        public static double dPropaneGrossToNet = 1.09;

        /// <summary>
        /// Relative density of the gas against air.
        /// </summary>
        public static double dNaturalGasRelativeDensity = 0.6;
        public static double dPropaneRelativeDensity = 1.5;

        /// <summary>
        /// Equivalent lengths in metres added per fitting (BS 6891): elbow or tee 0.5 m, 90° bend
        /// 0.3 m; a 45° bend is taken pro rata by its angle.
        /// </summary>
        public static double dElbowOrTeeEquivalentLengthM = 0.5;
        public static double d90BendEquivalentLengthM = 0.3;
        public static double d45BendEquivalentLengthM = 0.15;

        public static double dMetresPerFoot = 0.3048;

        /// <summary>
        /// Internal diameters in mm, indexed by PIPESIZE_RESULT_TYPE: copper as its member names give
        /// them (Pipe_15_13 is 15 mm outside, 13 mm bore), steel tube to EN 10255 medium series.
        /// </summary>
        static readonly double[] adInternalDiameterMM = { 6, 8, 10, 13, 19, 25, 32, 8.8, 12.5, 16.0, 21.6, 27.2, 35.9 };

        /// <summary>
        /// The pressure drop limit that PipeResultModel checks the combinations against.
        /// </summary>
        public double dMaxPressureDropMbar => GasType == GASTYPE.PROPANE ? 1 : 2.5;
        #endregion

        #region Constructor and pages
        public PipeSizingPageViewModel() : base(null)
        {
        }

        public TabbedPage tabbedPages;

        public void InitialiseTabbedPages()
        {
            tabbedPages.Children.Add(new PipeSizingSinglePage());
            tabbedPages.Children.Add(new PipeSizingMultiPage());
        }

        /// <summary>
        /// Set by the multi page to its stack, then turned into the stack that holds one row per
        /// PipeResults entry, placed above the page's Reset and Complete buttons.
        /// </summary>
        public StackLayout HeightStackLayout { get; set; }

        public void InitialiseStackLayOut()
        {
            StackLayout stackResults = new StackLayout();
            foreach (PipeResultModel result in PipeResults)
            {
                stackResults.Children.Add(result.Stack);
            }
            HeightStackLayout.Children.Insert(HeightStackLayout.Children.Count - 1, stackResults);
            HeightStackLayout = stackResults;
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
            App.nav.GoBackXPagesAsync(1);
        }
        #endregion

        #region Titles and labels
        public string sPageTitle => "Pipe Sizing";
        public string sSinglePipePageTitle => "Single Pipe";
        public string sMultiPipePageTitle => "Multi Pipe";
        public string sPipe_ResultPage_Title => "Pipe Sizing Result";
        public string sPipeResultList => "Pipe Run Combinations";
        public string sPipeFlowchart => "Pipe Run Combinations & Calculations  +";
        public string sCreate_Button => "Create Report";
        public string sComplete_Button => "Complete";
        public string sReset_Button => "Reset";
        public string sResult_Button => "Result";
        public string sResultAndSet_Button => "Result & Set";
        public string sPipe_GasTypesLabel => "Pipe & Gas Type";
        public string sPipeTypeLabel => "Pipe Type";
        public string sGasTypeLabel => "Gas Type";
        public string sHEATINPUTsLabel => "Heat Input";
        public string sGrossNetLabel => "Gross / Net";
        public string sGasUnitLabel => "Heat Input Unit";
        public string sPipeLengthsLabel => "Pipe Run Length";
        public string sPipeUnitLabel => "Length Unit";
        public string sFittings_BendsLabel => "Fittings & Bends";
        public string sTees_inLabel => "Tees In";
        public string sTees_outLabel => "Tees Out";
        public string sFittingElbowsLabel => "90° Elbows";
        public string s90PullBends_Label => "90° Pull Bends";
        public string s45PullBends_Label => "45° Pull Bends";
        public string sHeatInputLabel => "Heat Input";
        public string sPipeGasLabel => "Gas Rate";
        #endregion

        #region Pickers
        public List<string> sGasTypeList => Descriptions<GASTYPE>();
        public List<string> sPipeTypeList => Descriptions<PIPETYPE>();
        public List<string> sHeatInputTypeList => Descriptions<HEATINPUTTYPE>();
        public List<string> sGasUnitList => Descriptions<GASUNIT>();
        public List<string> sPipeLengthUnitList => Descriptions<PIPELENGHTUNIT>();

        static List<string> Descriptions<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T)).Cast<Enum>().Select(value => value.Description()).ToList();
        }

        public int iGasTypeIndex { get { return _iGasTypeIndex; } set { Set(ref _iGasTypeIndex, value); } }
        int _iGasTypeIndex;
        public int iPipeTypeIndex { get { return _iPipeTypeIndex; } set { Set(ref _iPipeTypeIndex, value); } }
        int _iPipeTypeIndex;
        public int iHeatInputTypeIndex { get { return _iHeatInputTypeIndex; } set { Set(ref _iHeatInputTypeIndex, value); } }
        int _iHeatInputTypeIndex;
        public int iGasUnitIndex { get { return _iGasUnitIndex; } set { Set(ref _iGasUnitIndex, value); } }
        int _iGasUnitIndex;
        public int iPipeUnitIndex { get { return _iPipeUnitIndex; } set { Set(ref _iPipeUnitIndex, value); } }
        int _iPipeUnitIndex;

        public GASTYPE GasType => (GASTYPE)iGasTypeIndex;
        #endregion

        #region Single pipe
        public string dHeatInputValueFrom { get { return _sHeatInput; } set { Set(ref _sHeatInput, value); } }
        string _sHeatInput = "";
        public string dPipeLenghtValueFrom { get { return _sPipeLength; } set { Set(ref _sPipeLength, value); } }
        string _sPipeLength = "";
        public string dTeesInValueFrom { get { return _sTeesIn; } set { Set(ref _sTeesIn, value); } }
        string _sTeesIn = "";
        public string dTeesOutValueFrom { get { return _sTeesOut; } set { Set(ref _sTeesOut, value); } }
        string _sTeesOut = "";
        public string d90FittingElbowsValueFrom { get { return _s90FittingElbows; } set { Set(ref _s90FittingElbows, value); } }
        string _s90FittingElbows = "";
        public string d90PullBendsValueFrom { get { return _s90PullBends; } set { Set(ref _s90PullBends, value); } }
        string _s90PullBends = "";
        public string d45PullBendsValueFrom { get { return _s45PullBends; } set { Set(ref _s45PullBends, value); } }
        string _s45PullBends = "";

        public string sHeatInputGross_Label { get; set; } = "";
        public string sHeatInputNet_Label { get; set; } = "";
        public string sGasRate_Label { get; set; } = "";
        public string sPipe_Total_Label { get; set; } = "";

        /// <summary>
        /// One line per pipe size of the picked pipe type, then the smallest size within the limit.
        /// Read by the result popup when it is built.
        /// </summary>
        public IEnumerable<string> dPipeResults { get; set; } = new List<string>();

        public RelayCommand PipeSizingCalculatorCommand => new RelayCommand(async () =>
        {
            double dHeatInput = ToDouble(dHeatInputValueFrom);
            double dPipeLength = ToDouble(dPipeLenghtValueFrom);
            if (dHeatInput <= 0 || dPipeLength <= 0)
            {
                UserDialogs.Instance.Toast("Please input the 'Heat Input' & 'Pipe Run Length' values correctly.");
                return;
            }

            Dictionary<PIPESIZE_RESULT_TYPE, string> results = CalculatePipeSizes(dHeatInput, dPipeLength,
                ToDouble(dTeesInValueFrom) + ToDouble(dTeesOutValueFrom), ToDouble(d90FittingElbowsValueFrom),
                ToDouble(d90PullBendsValueFrom), ToDouble(d45PullBendsValueFrom));

            sHeatInputGross_Label = results[PIPESIZE_RESULT_TYPE.HeatInput_Gross];
            sHeatInputNet_Label = results[PIPESIZE_RESULT_TYPE.HeatInput_Net];
            sGasRate_Label = results[PIPESIZE_RESULT_TYPE.GasRate];
            if (!results.TryGetValue(PIPESIZE_RESULT_TYPE.Pipe_TotalLength_Metres, out string sTotalLength))
            {
                sTotalLength = results[PIPESIZE_RESULT_TYPE.Pipe_TotalLength_Feet];
            }
            sPipe_Total_Label = "Pipe Size [Total Length " + sTotalLength + "]";
            string sMinSize = results[PIPESIZE_RESULT_TYPE.Pipe_MinSize];
            dPipeResults = results.Where(result => result.Key >= PIPESIZE_RESULT_TYPE.Pipe_8_6 && result.Key <= PIPESIZE_RESULT_TYPE.Pipe_32_R114)
                                  .Select(result => result.Value)
                                  .Concat(new[] { sMinSize == "" ? $"No size keeps the drop below {dMaxPressureDropMbar} mbar" : "Minimum Pipe Size: " + sMinSize })
                                  .ToList();

            await PopupNavigation.Instance.PushAsync(new PipeSizingSingleResultPopupPage());
        });

        public RelayCommand PipeSizingResetCommand => new RelayCommand(() =>
        {
            dHeatInputValueFrom = "";
            dPipeLenghtValueFrom = "";
            dTeesInValueFrom = "";
            dTeesOutValueFrom = "";
            d90FittingElbowsValueFrom = "";
            d90PullBendsValueFrom = "";
            d45PullBendsValueFrom = "";
        });
        #endregion

        #region Calculation
        /// <summary>
        /// Sizes one pipe run from the pickers (gas type, pipe type, heat input basis and unit,
        /// length unit) and the run's values. The heat input in kW, or the gas rate in m³/h when
        /// that unit is picked, gives the gas rate; the run length plus the fittings' equivalent
        /// lengths gives L; Pole's formula gives the pressure drop h = s·L·(Q/K)²/d⁵ for every size
        /// of the pipe type, as "15 mm = 0.1234 mbar". Pipe_MinSize is the smallest size below the
        /// limit, or "" when none is.
        /// </summary>
        public Dictionary<PIPESIZE_RESULT_TYPE, string> CalculatePipeSizes(double dHeatInput, double dPipeLength, double dTees,
            double d90FittingElbows, double d90PullBends, double d45PullBends)
        {
            bool bPropane = GasType == GASTYPE.PROPANE;
            double dCalorificValue = bPropane ? dPropaneCalorificValuekWm3 : dNaturalGasCalorificValuekWm3;
            double dGrossToNet = bPropane ? dPropaneGrossToNet : dNaturalGasGrossToNet;
            double dRelativeDensity = bPropane ? dPropaneRelativeDensity : dNaturalGasRelativeDensity;

            double dGross = dHeatInput;
            if ((GASUNIT)iGasUnitIndex == GASUNIT.M3_H)
            {
                dGross = dHeatInput * dCalorificValue;
            }
            else if ((HEATINPUTTYPE)iHeatInputTypeIndex == HEATINPUTTYPE.NET)
            {
                dGross = dHeatInput * dGrossToNet;
            }
            double dGasRate = dGross / dCalorificValue;

            bool bFeet = (PIPELENGHTUNIT)iPipeUnitIndex == PIPELENGHTUNIT.FEET;
            double dLengthM = dPipeLength * (bFeet ? dMetresPerFoot : 1)
                + (dTees + d90FittingElbows) * dElbowOrTeeEquivalentLengthM
                + d90PullBends * d90BendEquivalentLengthM
                + d45PullBends * d45BendEquivalentLengthM;

            Dictionary<PIPESIZE_RESULT_TYPE, string> results = new Dictionary<PIPESIZE_RESULT_TYPE, string>();
            results[PIPESIZE_RESULT_TYPE.HeatInput_Gross] = $"{Math.Round(dGross, 2)} kW Gross";
            results[PIPESIZE_RESULT_TYPE.HeatInput_Net] = $"{Math.Round(dGross / dGrossToNet, 2)} kW Net";
            results[PIPESIZE_RESULT_TYPE.GasRate] = $"{Math.Round(dGasRate, 3)} m3/h";
            if (bFeet)
            {
                results[PIPESIZE_RESULT_TYPE.Pipe_TotalLength_Feet] = $"{Math.Round(dLengthM / dMetresPerFoot, 2)} ft";
            }
            else
            {
                results[PIPESIZE_RESULT_TYPE.Pipe_TotalLength_Metres] = $"{Math.Round(dLengthM, 2)} m";
            }

            bool bSteel = (PIPETYPE)iPipeTypeIndex == PIPETYPE.STEEL;
            string sMinSize = "";
            for (int iSize = (int)(bSteel ? PIPESIZE_RESULT_TYPE.Pipe_8_R14 : PIPESIZE_RESULT_TYPE.Pipe_8_6);
                 iSize <= (int)(bSteel ? PIPESIZE_RESULT_TYPE.Pipe_32_R114 : PIPESIZE_RESULT_TYPE.Pipe_35_32); iSize++)
            {
                PIPESIZE_RESULT_TYPE enumSize = (PIPESIZE_RESULT_TYPE)iSize;
                double dPressureDrop = dRelativeDensity * dLengthM * Math.Pow(dGasRate / dPoleConstant, 2) / Math.Pow(adInternalDiameterMM[iSize], 5);
                results[enumSize] = enumSize.Description() + dPressureDrop.ToString("F4") + " mbar";
                if (sMinSize == "" && dPressureDrop < dMaxPressureDropMbar)
                {
                    sMinSize = enumSize.Description().Replace(" = ", "");
                }
            }
            results[PIPESIZE_RESULT_TYPE.Pipe_MinSize] = sMinSize;
            return results;
        }

        /// <summary>
        /// Sizes a pipe run from the inputs its ResultCommand stored, and hands the sizes to it.
        /// </summary>
        public void Calculator(PipeModel pipeModel)
        {
            pipeModel.ValueCheck(CalculatePipeSizes(pipeModel._dHeatInput, pipeModel._dPipeLength, pipeModel._dTeesIn + pipeModel._dTeesOut,
                pipeModel._d90FittingElbows, pipeModel._d90PullBends, pipeModel._d45PullBends));
        }

        static double ToDouble(string sValue)
        {
            return double.TryParse(sValue, out double dValue) ? dValue : 0;
        }
        #endregion

        #region Multi pipe
        public double pipeRunsListHeightRequest { get; set; }

        public ObservableCollection<PipeModel> PipeRuns { get; set; } = new ObservableCollection<PipeModel>();

        /// <summary>
        /// Runs with a picked size, in the order of PipeComplet_List (their names), which the
        /// combination pickers show; a picker's index is an index here.
        /// </summary>
        public ObservableCollection<PipeModel> PipeSetting_Complet { get; } = new ObservableCollection<PipeModel>();
        public ObservableCollection<string> PipeComplet_List { get; } = new ObservableCollection<string>();
        public ObservableCollection<PipeModel> PipeSetting_Not_Ready { get; } = new ObservableCollection<PipeModel>();

        public IList<PipeResultModel> PipeResults { get; } = new List<PipeResultModel>();

        public PipeModel SelectSettingModel { get { return _selectSettingModel; } set { Set(ref _selectSettingModel, value); } }
        PipeModel _selectSettingModel;

        public void List_Update()
        {
            pipeRunsListHeightRequest = PipeRuns.Count > 0 ? 200d : 0d;
            RaisePropertyChanged(nameof(pipeRunsListHeightRequest));
        }

        /// <summary>
        /// A combination picker listing the completed runs.
        /// </summary>
        public CustomPicker CreateView()
        {
            return new CustomPicker { Title = "Pipe", ItemsSource = PipeComplet_List, FontSize = iPickerLabelFontSize, TitleColor = pickerTitleColor };
        }

        public RelayCommand CreatePipeRuns => new RelayCommand(() =>
        {
            PipeModel pipeRun = new PipeModel("Click to Enter Pipe Run Details");
            PipeRuns.Add(pipeRun);
            PipeSetting_Not_Ready.Add(pipeRun);
            List_Update();
        });

        public RelayCommand CreatePipeCombinations => new RelayCommand(() =>
        {
            PipeResultModel result = new PipeResultModel(PipeResults.Count + 1);
            PipeResults.Add(result);
            HeightStackLayout.Children.Add(result.Stack);
        });

        public RelayCommand ResetCommand => new RelayCommand(() =>
        {
            HeightStackLayout?.Children.Clear();
            PipeResults.Clear();
            PipeComplet_List.Clear();
            PipeSetting_Complet.Clear();
            PipeSetting_Not_Ready.Clear();
            PipeRuns.Clear();
            List_Update();
        });

        public RelayCommand PipeSizingToTalCalculatorCommand => new RelayCommand(async () =>
        {
            if (PipeSetting_Complet.Count == 0 || PipeResults.Count == 0)
            {
                UserDialogs.Instance.Toast("Please set the pipe runs and add the 'Pipe Run Combinations & Calculations'.");
                return;
            }
            UserDialogs.Instance.ShowLoading("Complete...");
            await App.nav.NavigateToAsync("PipeSizingReportPage", true);
        });
        #endregion

        #region Report
        /// <summary>
        /// Fills the report page: each combination's pipes, and beside it its pressure drop.
        /// </summary>
        public void CompletePageInitialize(StackLayout flowchart, StackLayout flowchartResult)
        {
            foreach (PipeResultModel result in PipeResults)
            {
                (StackLayout graph, StackLayout pressure, string header) = result.ViewOut();
                flowchart.Children.Add(graph);
                flowchartResult.Children.Add(pressure);
            }
        }

        /// <summary>
        /// Opens the report of a pipe sizing reading: per combination "pipe,pipe,…,drop-" and per
        /// completed run "name,gas rate,size,drop-", the rows ViewReportViewModel reads.
        /// </summary>
        public RelayCommand OnPipeSizeCreateReportButtonClicked => new RelayCommand(async () =>
        {
            UserDialogs.Instance.ShowLoading("Getting GPS Location");

            App.SelectedDeviceType = DEVICETYPE.REPORT;
            App.SelectedReadingType = READINGTYPE.PIPESIZE;

            ReadingModel currentReading = new ReadingModel();
            currentReading.deviceType = App.SelectedDeviceType;
            currentReading.readingType = App.SelectedReadingType;
            currentReading.dtDateTimeReadingTaken = DateTime.Now;
            currentReading.dPipeSizeCombinations = string.Concat(PipeResults.Select(result => result.ViewOut().header));
            currentReading.dPipeSizes = string.Concat(PipeSetting_Complet.Select(pipe =>
                $"{pipe.Name},{pipe.Gas_Rate},{pipe.SelectPipe_Sizing?.Trim()},{pipe.SelectPipe_PressureDrop}-"));

            await currentReading.GetAndUpdateLocationData();

            currentReading.guidParentID = App.SelectedJobDetails.guidItemID;
            currentReading.sJobID = App.SelectedJobDetails.sJobID;
            currentReading.sReferenceID = currentReading.readingType.Description();

            await App.nav.NavigateToAsync("ViewReportPage", true);
            Messenger.Default.Send(new NotificationMessage<ReadingModel>(currentReading, "ViewReportPage-New"));

            UserDialogs.Instance.HideLoading();
        });
        #endregion

        #region Layout
        public Color clrTabbedPageSelectedTabColor => Device.RuntimePlatform == Device.iOS ? Color.Black : Color.White;
        public Color pickerTitleColor => AppResources.OBDELIAThemeColor();
        public Color iLabelColor => Color.Black;
        public Color iFrameBackGround => Color.White;
        public int iLabelFontSize => App.ScaleSize(10);
        public int iLabelFontMediumSize => App.ScaleSize(13);
        public int iEntryFontSize => App.ScaleSize(12);
        public int iPickerLabelFontSize => App.ScaleSize(12);
        public int iMargin => App.ScaleSize(4);
        public int iPadding => App.ScaleSize(15);
        public int iCornerRadius => App.ScaleSize(15);
        public int iBorderWidth => App.ScaleSize(1);
        public int iFrameCornerRadius => App.ScaleSize(10);
        public Thickness iSubTitleLabelPadding => new Thickness(0, App.ScaleSize(10), 0, 0);
        public Thickness iScrollViewPadding => new Thickness(App.ScaleSize(5));
        public Thickness iFramePadding => new Thickness(App.ScaleSize(10));
        public Thickness iFrameMargin => new Thickness(App.ScaleSize(5));
        public Thickness paddingMainGrid => Device.RuntimePlatform == Device.iOS ? AppResources.TPIiOSMainGridPadding() : AppResources.OBDELIAAndroidMainGridPadding();
        #endregion
    }
}
