/*
 * Holds one pipe run's inputs, validates them, hands the model to the shared pipe sizing view
 * model for calculation, shows the sizing results as tappable buttons and records the size the
 * user picks. The commands run in order: SettingCommand snapshots the values and opens the
 * settings popup, ResultCommand validates them, creates Views and calls Calculator, ValueCheck
 * fills Views from a result dictionary and opens the select page, a button tap sets SelectPipe,
 * and SetCommand commits the name. ResetCommand and PipeReset restore the snapshot. Shared state
 * lives in App.VMLocator.PipeSizingPageVM: PipeRuns, PipeSetting_Complet, PipeSetting_Not_Ready,
 * PipeComplet_List, PipeResults and HeightStackLayout. The auto-properties raise no change
 * notifications, so the screen updates only through UI_Update or an explicit RaisePropertyChanged.
 */
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using DorviRen.Resources.CustomRenderers;
using DorviRen.Resources.Enums;
using DorviRen.ViewModels;
using Xamarin.Forms;

namespace DorviRen.Models
{
    /// <summary>
    /// One instance per pipe run; it serves as both data model and binding context for that run's
    /// settings pages.
    /// </summary>
    public class PipeModel : BaseViewModel
    {
        //결과를 보기전에 셋팅값이 바뀌게되면, 원래값으로 되돌려주기
        private string Ori_pipeName_1;
        private string Ori_pipeName_2;
        private string Ori_PipeName;
        /// <summary>
        /// Restores only the three name fields from the last snapshot and then refreshes the
        /// bindings; the numeric inputs are left as they are.
        /// </summary>
        internal void PipeReset()
        {
            PipeName_1 = Ori_pipeName_1;
            PipeName_2 = Ori_pipeName_2;
            PipeName = Ori_PipeName;
            UI_Update();
        }

        //결과보기전에 Input 값을 저장해두기
        public double _dHeatInput;
        /// <summary>
        /// Snapshots of the inputs taken by SettingCommand and ResultCommand. A blank or unparsable
        /// entry is stored as 0, so after ResetCommand it comes back as an empty string rather than
        /// "0".
        /// </summary>
        public double _dPipeLength;
        public double _dTeesIn;
        public double _dTeesOut;
        public double _d90FittingElbows;
        public double _d90PullBends;
        public double _d45PullBends;

        //결과선택시 선택한값들 저장해두기
        public string SelectPipe_Sizing { get; set; }
        public double SelectPipe_PressureDrop { get; set; }

        //결과계산중 만들어지는 View를 저장할곳 - 이걸 UI쪽에 넣어줌 DorviRen.Pages.MultiPipeSizingPage
        public StackLayout Views { get; set; }

        public PipeSizingPageViewModel Bind { get; }

        /// <summary>
        /// Field initializers run before this body, so the name snapshots start as PipeName = name
        /// and both end names = "".
        /// </summary>
        public PipeModel(string name, bool start = false) : base(null)
        {
            Bind = App.VMLocator.PipeSizingPageVM;
            PipeName = name;
            Ori_PipeName = PipeName;
            Ori_pipeName_1 = PipeName_1;
            Ori_pipeName_2 = PipeName_2;
        }

        #region Value

        public string dHeatInputValueFrom { get; set; }
        public string dPipeLengthValueFrom { get; set; }
        /// <summary>
        /// Unlike the other inputs, the tee counts are doubles rather than strings, so they are
        /// copied directly without parsing.
        /// </summary>
        public double dTeesInValueFrom { get; set; }
        public double dTeesOutValueFrom { get; set; }
        public string d90FittingElbowsValueFrom { get; set; }
        public string d90PullBendsValueFrom { get; set; }
        public string d45PullBendsValueFrom { get; set; }

        public string HeatInput_Gross { get; set; } = "";
        public string HeatInput_Net { get; set; } = "";
        public string Gas_Rate { get; set; } = "";
        public string PipeToTalLength { get; set; } = "";

        public string SelectPipe { get; set; } = "";
        public ObservableCollection<string> PipeValues { get; set; } = new ObservableCollection<string>();

        public string Name { get; set; } = "";

        public string PipeName_1 { get; set; } = "";
        public string PipeName_2 { get; set; } = "";

        //Pipe List에서 보여주는 전체 Pipe Name.
        public string PipeName { get; set; } = "";

        public string Original_Name { get; set; }
        public string New_Name { get; set; }

        /// <summary>
        /// Check/CheckColor start false/red; SetCommand turns them true/green on a successful
        /// commit and back to false/red when no size is selected.
        /// </summary>
        public bool Check { get; set; }
        public Color CheckColor { get; set; } = Color.Red;
        #endregion Value

        #region Command
        /// <summary>
        /// A new Command is built on each read of the property. The loading text drops the name
        /// when it is blank or still the placeholder prompt.
        /// </summary>
        public ICommand SettingCommand => new Command(async () =>
        {
            UserDialogs.Instance.ShowLoading(((string.IsNullOrEmpty(Name) || Name.Contains("Click to Enter Pipe Run Details")) ? "" : Name) + " Pipe Open...");
            //Pipe Name Reset
            Ori_PipeName = PipeName;
            Ori_pipeName_1 = PipeName_1;
            Ori_pipeName_2 = PipeName_2;

            //Pipe 계산하기 전에 Input값 별도 보관해두기 
            _dHeatInput = ToDouble(dHeatInputValueFrom);
            _dPipeLength = ToDouble(dPipeLengthValueFrom);
            _d90FittingElbows = ToDouble(d90FittingElbowsValueFrom);
            _d90PullBends = ToDouble(d90PullBendsValueFrom);
            _d45PullBends = ToDouble(d45PullBendsValueFrom);
            _dTeesIn = dTeesInValueFrom;
            _dTeesOut = dTeesOutValueFrom;

            UI_Update();
            App.VMLocator.PipeSizingPageVM.SelectSettingModel = this;
            await App.nav.NavigateToAsync("PipeSizingMultiPipeModelSettingPopupPage", true);
        });

        /// <summary>
        /// Copies the snapshot back into the names and the input strings; ToValue maps a stored 0
        /// or NaN to "".
        /// </summary>
        public ICommand ResetCommand => new Command(() =>
        {
            PipeName = Ori_PipeName;
            PipeName_1 = Ori_pipeName_1;
            PipeName_2 = Ori_pipeName_2;
            dHeatInputValueFrom = ToValue(_dHeatInput);
            dPipeLengthValueFrom = ToValue(_dPipeLength);
            d90FittingElbowsValueFrom = ToValue(_d90FittingElbows);
            d90PullBendsValueFrom = ToValue(_d90PullBends);
            d45PullBendsValueFrom = ToValue(_d45PullBends);
            dTeesInValueFrom = _dTeesIn;
            dTeesOutValueFrom = _dTeesOut;
        });

        /// <summary>
        /// After confirmation, removes this run from every shared list and trims the result
        /// pickers, then refreshes the list through List_Update.
        /// </summary>
        public ICommand RemoveCommand => new Command(async () =>
        {
            var bind = App.VMLocator.PipeSizingPageVM;
            if (await UserDialogs.Instance.ConfirmAsync(
                "When the set pipe is deleted, " +
                "the 'Pipe Run Combinations & Calculations' value is deleted. " +
                "Are you sure you want to delete?",
                "Warning",
                "Yes",
                "No"))
            {
                UserDialogs.Instance.ShowLoading(Name + " Delete...");
                //완료 Pipe 지우기 이때 will remove에 있는것도 지워짐
                if (bind.PipeSetting_Complet.Contains(this))
                {
                    // The count is read once. Each result is notified with Changed(null, true)
                    // before this model leaves the complete list.
                    for (int k = bind.PipeResults.Count, i = 0; i < k; i++)
                    {
                        PipeResultModel rM = bind.PipeResults[i];
                        rM.Changed(null, true);
                    }
                    bind.PipeSetting_Complet.Remove(this);
                }
                if (bind.PipeComplet_List.Contains(Name))
                {
                    bind.PipeComplet_List.Remove(Name);
                }
                //미완성 리스트 지우기
                if (bind.PipeSetting_Not_Ready.Contains(this))
                {
                    bind.PipeSetting_Not_Ready.Remove(this);
                }
                //PickerView 정리 하기
                if (bind.PipeResults.Count > 0)
                {
                    // Decides whether to drop the whole last result row or just one picker in it.
                    // With one row, a row holding at most one picker is deleted; otherwise one
                    // picker is removed. With several rows, equal picker counts (for example 3 and
                    // 3) delete the last row, while unequal counts (for example 3 and 4) remove
                    // one picker from it.
                    int pickerOpenCount = bind.PipeResults.Count;
                    int lastIndex = pickerOpenCount - 1;
                    int h = pickerOpenCount - 2;

                    PipeResultModel tPR = bind.PipeResults[lastIndex];
                    int lastCount = tPR.Pickers.Count;
                    int tLast_c = 0;
                    if (h < 0)
                    {
                        if (lastCount <= 1)
                        {
                            ResultDelete(bind);
                        }
                        else
                        {
                            tPR.RemovePickerView(bind);
                        }
                    }
                    else
                    {
                        tLast_c = bind.PipeResults[h].Pickers.Count;
                        if (lastCount == tLast_c)
                        {
                            ResultDelete(bind);
                        }
                        else
                        {
                            tPR.RemovePickerView(bind);
                        }
                    }
                }
                if (bind.PipeRuns.Contains(this))
                {
                    bind.PipeRuns.Remove(this);
                }
                bind.List_Update();
                UserDialogs.Instance.HideLoading();
            }
        });

        /// <summary>
        /// Removes the last HeightStackLayout child and the last PipeResults entry together so the
        /// two stay paired; the caller only reaches this when PipeResults is non-empty.
        /// </summary>
        private static void ResultDelete(PipeSizingPageViewModel bind)
        {
            bind.HeightStackLayout.Children.RemoveAt(bind.HeightStackLayout.Children.Count - 1);
            bind.PipeResults.RemoveAt(bind.PipeResults.Count - 1);
        }

        /// <summary>
        /// Commits the chosen size and name. A non-empty SelectPipe means Button_Clicked has
        /// already appended a "[ size : drop mbar ]" suffix to PipeName, which the Split('[')[1]
        /// step below relies on.
        /// </summary>
        public ICommand SetCommand => new Command(async () =>
        {
            if (string.IsNullOrEmpty(SelectPipe))
            {
                UserDialogs.Instance.Toast("Please select a value.");
                Check = false;
                CheckColor = Color.Red;
                return;
            }
            //Pipe Setting 의 마지막 셋팅값.
            PipeName_1 = PipeName_1.Trim();
            PipeName_2 = PipeName_2.Trim();
            // Name takes the form "A TO B" from the trimmed end names; PipeName is that plus the
            // kept size suffix.
            Name = PipeName_1 + " TO " + PipeName_2;
            PipeName = Name + " [ " + PipeName.Split('[')[1];
            Ori_pipeName_1 = PipeName_1;
            Ori_pipeName_2 = PipeName_2;
            Ori_PipeName = PipeName;
            Check = true;
            CheckColor = Color.Green;
            var bind = App.VMLocator.PipeSizingPageVM;
            // The first commit moves the model from the not-ready list to the complete list. A
            // model that was already complete instead goes through the rename branch, keyed by the
            // Original_Name that ResultCommand recorded.
            if (bind.PipeSetting_Not_Ready.Contains(this))
            {
                bind.PipeSetting_Complet.Add(this);
                bind.PipeSetting_Not_Ready.Remove(this);
                bind.PipeComplet_List.Add(Name);
            }
            else if (bind.PipeComplet_List.Contains(Original_Name))
            {
                for (int i = bind.PipeComplet_List.Count - 1; i >= 0; i--)
                {
                    if (bind.PipeComplet_List[i].Equals(Original_Name))
                    {
                        // Every picker in every result whose selection is empty or equals the old
                        // name gets Changed(null, false). When the name differs, the matching
                        // PipeComplet_List entry is replaced with the new name first.
                        bool nameChanged = !Original_Name.Equals(Name);
                        int toIndex = bind.PipeComplet_List.IndexOf(Name);
                        for (int k = bind.PipeResults.Count - 1; k >= 0; k--)
                        {
                            PipeResultModel rM = bind.PipeResults[k];
                            for (int j = rM.Views.Count - 1; j >= 0; j--)
                            {
                                try
                                {
                                    CustomPicker picker = rM.Views[j] as CustomPicker;
                                    if (picker != null)
                                    {
                                        if (picker.SelectedIndex == -1 || picker.SelectedItem is null || picker.SelectedItem.Equals(Original_Name))
                                        {
                                            if (nameChanged)
                                            {
                                                bind.PipeComplet_List[i] = Name;
                                                picker.SelectedIndex = toIndex;
                                            }
                                            rM.Changed(null, false);
                                        }
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                }
            }
            bind.List_Update();
            UI_Update();
            await App.nav.GoBackXPagesAsync(2);
        });

        /// <summary>
        /// Validates the inputs, rejects a duplicate "A TO B" name, then snapshots the inputs and
        /// starts the calculation on the shared view model.
        /// </summary>
        public ICommand ResultCommand => new Command(async () =>
          {
              if (string.IsNullOrEmpty(PipeName_1) || string.IsNullOrEmpty(PipeName_2))
              {
                  UserDialogs.Instance.Toast("The ''Pipe Name' can't be blank.\r\nPlease enter the 'Pipe Name'.");
                  return;
              }

              // Both required values must parse and be strictly greater than 0.5; for example,
              // "0.5" is rejected and "0.6" is accepted.
              if (string.IsNullOrEmpty(dHeatInputValueFrom)
                  || string.IsNullOrEmpty(dPipeLengthValueFrom)
                  || !double.TryParse(dPipeLengthValueFrom, out double pipeLength)
                  || !double.TryParse(dHeatInputValueFrom, out double heatInput)
                  || heatInput <= 0.5 || pipeLength <= 0.5)
              {
                  UserDialogs.Instance.Toast("Please input the 'Heat Input' & 'Pipe Run Length' values correctly.");
                  return;
              }
              //Name Check, 다른모델이 현재이름을 쓰고 있는지 안 쓰고 있는지
              UserDialogs.Instance.ShowLoading("Checking..");
              New_Name = PipeName_1 + " TO " + PipeName_2;
              Original_Name = "";
              // The duplicate check compares against the committed Name of the other runs,
              // skipping this instance; any exception during the scan is swallowed.
              for (int i = Bind.PipeRuns.Count; i >= 0; i--)
              {
                  try
                  {
                      if (Bind.PipeRuns[i].Name.Equals(New_Name) && !Bind.PipeRuns[i].Equals(this))
                      {
                          UserDialogs.Instance.HideLoading();
                          UserDialogs.Instance.Toast("The 'Pipe Name' already exists. Please enter a different name.");
                          return;
                      }
                  }
                  catch { }
              }
              UserDialogs.Instance.HideLoading();
              if (await UserDialogs.Instance.ConfirmAsync("Do you want to save it?\r\n\r\n* If you change the 'Pipe Name', the 'Pipe Run Combinations & Calculations' value will be reset."))
              {
                  UserDialogs.Instance.ShowLoading("Calculator...");
                  //update flag
                  if (Bind.PipeComplet_List.Contains(Name))
                  {
                      Original_Name = Name;
                  }
                  Bind.List_Update();

                  //Pipe Name Setting
                  Ori_pipeName_1 = PipeName_1;
                  Ori_pipeName_2 = PipeName_2;
                  Ori_PipeName = New_Name;
                  PipeName = Ori_PipeName;

                  //Pipe 계산하기 전에 Input값 별도 보관해두기 
                  _dHeatInput = double.Parse(dHeatInputValueFrom);
                  _dPipeLength = double.Parse(dPipeLengthValueFrom);
                  _dTeesIn = dTeesInValueFrom;
                  _dTeesOut = dTeesOutValueFrom;
                  double.TryParse(d90PullBendsValueFrom, out _d90PullBends);
                  double.TryParse(d90FittingElbowsValueFrom, out _d90FittingElbows);
                  double.TryParse(d45PullBendsValueFrom, out _d45PullBends);

                  // A fresh Views container must exist before Calculator runs, because ValueCheck
                  // adds result buttons to it; calling ValueCheck before this leaves Views null.
                  Views = new StackLayout();
                  App.VMLocator.PipeSizingPageVM.SelectSettingModel = this;
                  App.VMLocator.PipeSizingPageVM.Calculator(this);
              }
          }
        );
        #endregion Command

        #region Functions
        /// <summary>
        /// Clears PipeValues and SelectPipe first, so a pick from a previous calculation does not
        /// survive a recalculation.
        /// </summary>
        public void ValueCheck(Dictionary<PIPESIZE_RESULT_TYPE, string> datas)
        {
            PipeValues.Clear();
            SelectPipe = null;
            foreach (var data in datas)
            {
                switch (data.Key)
                {
                    case PIPESIZE_RESULT_TYPE.GasRate:
                        Gas_Rate = data.Value;
                        continue;
                    case PIPESIZE_RESULT_TYPE.HeatInput_Gross:
                        // The "Gross" and "Net" words are stripped from the values, leaving only
                        // the figures for their labels.
                        HeatInput_Gross = data.Value.Replace("Gross", "");
                        continue;
                    case PIPESIZE_RESULT_TYPE.HeatInput_Net:
                        HeatInput_Net = data.Value.Replace("Net", "");
                        continue;
                    // The metres and feet entries both write PipeToTalLength, so whichever comes
                    // later in the dictionary's enumeration is the one kept.
                    case PIPESIZE_RESULT_TYPE.Pipe_TotalLength_Metres:
                        PipeToTalLength = data.Value;
                        continue;
                    case PIPESIZE_RESULT_TYPE.Pipe_TotalLength_Feet:
                        PipeToTalLength = data.Value;
                        continue;
                }
                //여기서부터는 무조건 Sizing 결과들이 옴.
                if ((int)data.Key >= 0 && (int)data.Key <= 12)
                {
                    Views.Children.Add(CreateView(data));
                    PipeValues.Add(data.Value);
                    continue;
                }
            }
            //계산이 끝나면 Setting에 계산한 결과를 넘겨주고, 사이즈선택 페이지로 넘어감.
            //계산한 결과는 Model에게 넘겨서, 화면에 Update하라고 전해줌
            Device.BeginInvokeOnMainThread(async () =>
            {
                UI_Update();
                App.VMLocator.PipeSizingPageVM.SelectSettingModel = this;
                await App.nav.NavigateToAsync("PipeSizingMultiPipeSettingSelectPage", true);
            });
        }

        /// <summary>
        /// Builds a transparent, black-bordered button showing one sizing result, using the shared
        /// label font size; a tap goes to Button_Clicked.
        /// </summary>
        private Button CreateView(KeyValuePair<PIPESIZE_RESULT_TYPE, string> data)
        {
            Button bt = new Button();
            bt.CornerRadius = 10;
            bt.BackgroundColor = Color.FromHex("00000000");
            bt.BorderColor = Color.Black;
            bt.BorderWidth = 2;
            bt.Padding = new Thickness(0);
            bt.Margin = new Thickness(5);
            bt.Text = data.Value;
            bt.TextColor = Color.Black;
            bt.FontAttributes = FontAttributes.Bold;
            bt.FontSize = Bind.iLabelFontSize;
            bt.Clicked += Button_Clicked;
            return bt;
        }

        /// <summary>
        /// Records the tapped result and appends it to PipeName. The scale-and-fade animation
        /// brackets the work as a visual press.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {
            //ui effect
            var bt = sender as Button;
            await Task.WhenAll(bt.ScaleTo(0.9, 50, Easing.CubicInOut), bt.FadeTo(0.5, 50, Easing.CubicInOut));

            //picker가 선택될 때마다 이름결정.
            string[] split = bt.Text.Trim().Replace("mbar", "").Split('=');

            if (double.TryParse(split[1], out double temp))
            {
                // Truncates to four decimals rather than rounding: 0.123456 becomes 0.1234, and
                // 0.12349 also becomes 0.1234. If parsing fails, temp is 0.
                temp = Math.Truncate(temp * 10000) / 10000;
            }
            string value = string.Format(" [ {0} : {1} mbar ]", split[0], temp);
            SelectPipe = bt.Text;
            SelectPipe_Sizing = split[0];
            SelectPipe_PressureDrop = temp;

            // Replaces any earlier bracketed suffix, so repeated taps leave only one suffix
            // instead of stacking them.
            if (PipeName.Contains("["))
            {
                PipeName = PipeName.Split('[')[0] + value;
            }
            else
            {
                PipeName += value;
            }
            await Task.WhenAll(bt.ScaleTo(1, 50, Easing.CubicInOut), bt.FadeTo(1, 50, Easing.CubicInOut));
            RaisePropertyChanged("SelectPipe");
        }

        /// <summary>
        /// Returns 0 for null, empty or unparsable text.
        /// </summary>
        public double ToDouble(string value)
        {
            try
            {
                return string.IsNullOrEmpty(value) || !double.TryParse(value, out double values) ? 0 : values;
            }
            catch
            {
                return double.NaN;
            }
        }
        /// <summary>
        /// Shows 0 and NaN as an empty entry, so a snapshot taken from a blank field restores as
        /// blank.
        /// </summary>
        public string ToValue(double value)
        {
            if (value == 0 || double.IsNaN(value))
            {
                return "";
            }
            return value.ToString();
        }

        /// <summary>
        /// Raises a notification for each listed property, since their setters raise none; Check,
        /// SelectPipe_Sizing and SelectPipe_PressureDrop are not included.
        /// </summary>
        public void UI_Update()
        {
            RaisePropertyChanged("CheckColor");
            RaisePropertyChanged("Name");
            RaisePropertyChanged("PipeName");
            RaisePropertyChanged("PipeName_1");
            RaisePropertyChanged("PipeName_2");
            RaisePropertyChanged("PipeToTalLength");
            RaisePropertyChanged("dHeatInputValueFrom");
            RaisePropertyChanged("dPipeLengthValueFrom");
            RaisePropertyChanged("dTeesInValueFrom");
            RaisePropertyChanged("dTeesOutValueFrom");
            RaisePropertyChanged("d90FittingElbowsValueFrom");
            RaisePropertyChanged("d90PullBendsValueFrom");
            RaisePropertyChanged("d45PullBendsValueFrom");
            RaisePropertyChanged("HeatInput_Gross");
            RaisePropertyChanged("HeatInput_Net");
            RaisePropertyChanged("SelectPipe");
            RaisePropertyChanged("Gas_Rate");
            RaisePropertyChanged("PipeValues");
            RaisePropertyChanged("Views");
        }
        #endregion Function
    }
}
