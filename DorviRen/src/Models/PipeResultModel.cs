/*
 * Builds one row of the pipe-sizing results: a horizontal StackLayout holding a framed pressure
 * label, two or more pickers, and plus, minus and delete buttons. Each picker's selected index
 * points into the page view model's PipeSetting_Complet list, and Changed adds up the
 * SelectPipe_PressureDrop of every selected picker into dPipePressure. The dPipePressure setter
 * then recolours the frame and rewrites the label. The row shares state with
 * App.VMLocator.PipeSizingPageVM: it reads the gas type, runs and settings from there, and its
 * delete button removes the row from that view model's PipeResults and HeightStackLayout. ViewOut
 * copies the current selections into export layouts and a header string.
 */
using System.Collections.Generic;
using DorviRen.Resources.CustomRenderers;
using DorviRen.ViewModels;
using Xamarin.Forms;
using static DorviRen.Resources.Enums.EnumExtensions;
using DorviRen.Resources.Enums;
using System;
using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace DorviRen.Models
{
    public class PipeResultModel : BaseViewModel
    {
        public bool Check { get; set; }

        public int Index { get; set; }

        public bool TeeCheck { get; set; }

        public double dGross { get; set; } = double.NaN;

        public double dNet { get; set; } = double.NaN;

        public double dGasRate { get; set; } = double.NaN;

        /// <summary>
        /// NaN compares unequal to every value, including NaN itself, so the setter's change check
        /// passes on the first assignment and on every assignment of NaN.
        /// </summary>
        private double _dPipePressure = double.NaN;

        public PIPESIZE_RESULT_TYPE PipeType { set; get; } = PIPESIZE_RESULT_TYPE.NONE;

        /// <summary>
        /// The swap in ValueCheck runs only while the last child of Views has focus. With an empty
        /// Views the index is -1, and that exception is swallowed like any other from the swap, so
        /// the new value is still stored and announced.
        /// </summary>
        public int SelectIndex
        {
            get => selectIndex; set
            {
                if (selectIndex != value)
                {
                    try
                    {
                        if(Views[Views.Count-1].IsFocused)
                            ValueCheck(value,selectIndex);
                    }
                    catch
                    {

                    }
                    selectIndex = value;
                    RaisePropertyChanged(nameof(SelectIndex));
                }
            }
        }
        int selectIndex;

        /// <summary>
        /// Finds the first other row that is not a tee and already holds the new index, and gives
        /// that row this row's old index, so the two rows trade values instead of sharing one.
        /// Setting item.SelectIndex goes back through that row's setter. The break stops after the
        /// first match.
        /// </summary>
        private void ValueCheck(int value,int oldValue)
        {
            foreach (var item in App.VMLocator.PipeSizingPageVM.PipeResults)
            {
                if(item != this)
                {
                    if (item.TeeCheck == false)
                    {
                        if(item.SelectIndex == value)
                        {
                            item.SelectIndex = oldValue;
                            break;
                        }
                    }
                }
            }
        }

        public string Name { set; get; }

        public string Gross { set; get; }

        public string Net { set; get; }

        public string GasRate { set; get; }

        public string MinPipeSize { set; get; }

        /// <summary>
        /// The frame and label update only when the row's views exist and the value is a number.
        /// Otherwise only the field changes and the notification is raised.
        /// </summary>
        public double dPipePressure
        {
            get => _dPipePressure;

            set
            {
                if (_dPipePressure != value)
                {
                    _dPipePressure = value;

                    if(V_Value!=null)
                        if(!double.IsNaN(value))
                        {
                            // The pressure drop is acceptable (Check true, black border) below 1
                            // mbar for propane and below 2.5 mbar for any other gas type. At or
                            // above the limit the border turns red.
                            if (App.VMLocator.PipeSizingPageVM.GasType == GASTYPE.PROPANE)
                                Check = value < 1;
                            else
                                Check = value < 2.5;

                            V_Frame.BorderColor = Check ? Color.Black : Color.Red;
                            // Truncates to four decimals, for example 1.23456 gives
                            // Truncate(12345.6) / 10000 = 1.2345 mbar.
                            V_Value.Text = $"{Math.Truncate(value*10000)/10000} mbar";
                        }

                    RaisePropertyChanged(nameof(dPipePressure));
                }
            }
        }

        /// <summary>
        /// This is the same collection as Stack.Children (assigned in the constructor), so every
        /// Add or Remove here changes the displayed row directly. The order is: frame, pickers,
        /// plus, minus, delete.
        /// </summary>
        public IList<View> Views { get; }

        public StackLayout Stack { get; } = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill };

        public Label V_Value { set; get; }

        public Frame V_Frame { set; get; }

        public Button V_PlusButton { set; get; }

        public Button V_MinusButton { set; get; }

        public List<string> PickerValues { set; get; }

        public Button V_DeleteButton { set; get; }

        public PipeResultModel(int index, int value = 9999) :base(null)
        {
            // Pickers and Views must exist before NewView, because AddPickerView appends to both
            // and Changed walks Views.
            Pickers = new List<CustomPicker>();
            Name = $"{index}.";
            PipeSizingPageViewModel VMclass = App.VMLocator.PipeSizingPageVM;
            Index = index;

            Views = Stack.Children;
            Stack.BindingContext = this;

            NewView(value, VMclass);
        }

        private void NewView(int value, PipeSizingPageViewModel bind)
        {
            V_Value = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                Text = "0 mbar",
            };

            // The binding source is the current iLabelFontSize value itself, with no path.
            V_Value.SetBinding(Label.FontSizeProperty, new Binding { Source = bind.iLabelFontSize });
            
            V_Frame = new Frame
            {
                BorderColor = Color.Black,
                HasShadow = false,
                Content = V_Value,
                Padding = 10,
            };

            Views.Add(V_Frame);

            // The row starts with two pickers, which is the minimum the minus button keeps.
            AddPickerView(bind);

            AddPickerView(bind);

            V_PlusButton = new Button
            {
                Text = "+",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Padding = 0,
                Margin = 0,
            };
            
            V_PlusButton.Clicked += (sender,args)=>
            {
                // A row can hold at most as many pickers as there are entries in PipeRuns. The
                // three buttons are taken off and put back so the new picker lands before them and
                // the buttons stay last.
                if (Pickers.Count < App.VMLocator.PipeSizingPageVM.PipeRuns.Count)
                {
                    Views.Remove(V_PlusButton);
                    Views.Remove(V_MinusButton);
                    Views.Remove(V_DeleteButton);

                    AddPickerView(bind);

                    Views.Add(V_PlusButton);
                    Views.Add(V_MinusButton);
                    Views.Add(V_DeleteButton);
                }
            };
            
            Views.Add(V_PlusButton);

            V_MinusButton = new Button
            {
                Text = "-",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Padding = 0,
                Margin = 0,
            };
            
            V_MinusButton.Clicked += (sender, args) =>
            {
                // With two pickers or fewer, the minus button removes itself instead. The plus
                // handler's Remove on it then returns false and its Add brings it back.
                if (Pickers.Count > 2)
                {
                    Views.Remove(V_PlusButton);
                    Views.Remove(V_MinusButton);
                    Views.Remove(V_DeleteButton);

                    // RemovePickerView drops the last child of Views. This only removes a picker
                    // because the buttons were taken off just before.
                    RemovePickerView(bind);

                    Views.Add(V_PlusButton);
                    Views.Add(V_MinusButton);
                    Views.Add(V_DeleteButton);
                }                    
                else
                    Views.Remove(V_MinusButton);
            };

            Views.Add(V_MinusButton);

            V_DeleteButton = new Button
            {
                Text = "X",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Padding = 0,
                Margin = 0,
            };
            
            V_DeleteButton.Clicked += (s, a) =>
            {
                // Delete removes the row whose button was pressed, with its stack.
                if (App.VMLocator.PipeSizingPageVM.HeightStackLayout?.Children.Count > 0 && App.VMLocator.PipeSizingPageVM.PipeResults.Count > 0)
                {
                    App.VMLocator.PipeSizingPageVM.HeightStackLayout?.Children.Remove(Stack);
                    App.VMLocator.PipeSizingPageVM.PipeResults.Remove(this);
                }
            };

            Views.Add(V_DeleteButton);

            RaisePropertyChanged(nameof(Index));
            RaisePropertyChanged(nameof(bind.iLabelFontSize));
        }

        public int AddPickerView(PipeSizingPageViewModel bind)
        {
            // The new picker's selection changes feed Changed, which recomputes the row total at
            // once. The method returns the new picker count.
            var value_picker = bind.CreateView();

            value_picker.SelectedIndexChanged += Item_SelectedIndexChanged;

            Views.Add(value_picker);

            Pickers.Add(value_picker);

            Changed();

            return Pickers.Count;
        }

        public int RemovePickerView(PipeSizingPageViewModel bind)
        {
            // This relies on the caller having removed the trailing buttons. Otherwise the last
            // button would be removed instead of a picker.
            if(Views.Count > 0)
                Views.RemoveAt(Views.Count - 1);

            if (Pickers.Count > 0)
                Pickers.RemoveAt(Pickers.Count - 1);

            Changed();

            return Pickers.Count;
        }

        public List<CustomPicker> Pickers { get; }

        private void Item_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            Changed(sender as CustomPicker);
        }

        /// <summary>
        /// Walks Views from the end and adds the pressure drop of each picker that has a selection.
        /// Whichever picker raised the change, the index used is that picker's own selection. For
        /// example, drops of 0.3 and 0.5 give 0.8. When clear is true the total is set to 0
        /// instead.
        /// </summary>
        public void Changed(CustomPicker custom = null, bool clear = false)
        {
            double value = 0;

            var NETVALUES = App.VMLocator.PipeSizingPageVM.PipeSetting_Complet;

            for (int i = Views.Count - 1; i >= 0; i--)
                if (Views[i] is CustomPicker picker)
                {
                    if (picker.SelectedIndex != -1)
                    {
                        var targetPicker = custom == null ? picker.SelectedIndex : custom == picker ? custom.SelectedIndex : picker.SelectedIndex;

                        value += NETVALUES[targetPicker].SelectPipe_PressureDrop;
                    }
                }

            if (clear)
                dPipePressure = 0;
            else
                dPipePressure = value;

            // The setter only notifies when the value changes, so this line makes listeners
            // refresh even when the total is the same.
            RaisePropertyChanged(nameof(dPipePressure));
        }

        /// <summary>
        /// Returns a layout with one framed label per picker, a layout with the raw pressure, and a
        /// header. For pickers "A" and "B" with a pressure of 1.23456, the header is "A,B,1.2345-".
        /// </summary>
        public (StackLayout graph, StackLayout pressure, string header) ViewOut()
        {
            string header = "";
            var Source_StackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };

            var Export_StackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };

            foreach (var item in Views)
            {
                if (item is CustomPicker picker)
                {
                    var temp = Source_StackLayout.Children;

                    temp.Add(new Frame
                    {
                        BorderColor = Color.Black,
                        HasShadow = false,
                        Padding = 5,
                        Content = new Label
                        {
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            Text = $"{picker.SelectedItem}",
                            FontSize = App.VMLocator.PipeSizingPageVM.iLabelFontSize,
                            TextColor = Color.Black,
                        }
                    });

                    header += $"{picker.SelectedItem}" + ",";
                }
            }

            var temp_panel = Export_StackLayout.Children;

            temp_panel.Add(new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#00000000"),
                HasShadow = false,
                BorderColor = Color.Black,
                Padding = 5,
                Content = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = $"{dPipePressure}",
                    TextColor = Color.Black,
                    FontSize = App.VMLocator.PipeSizingPageVM.iLabelFontSize,
                },
            });

            header += $"{Math.Truncate(dPipePressure * 10000)/10000}" + "-";

            Export_StackLayout.HeightRequest = Source_StackLayout.Height;

            return (Source_StackLayout, Export_StackLayout, header);
        }


        /// <summary>
        /// Builds the display strings first, then stores the numbers. dPipePressure goes through
        /// its setter, so the frame colour and label follow it. The method always returns true.
        /// </summary>
        public bool ValueUpdate(string name, double gross, string grossUnit, double net, string netUnit, double gasRate, string gasUnit, double pipePressure, PIPESIZE_RESULT_TYPE pipeType)
        {
            Name = name;
            Gross = $"{gross} {grossUnit} Gross";
            Net = $"{net} {netUnit} Net";
            GasRate = $"{gasRate} {gasUnit}";
            MinPipeSize = $"{pipeType.Description()} {pipePressure} mbar";
            dGross = gross;
            dNet = net;
            dGasRate = gasRate;
            dPipePressure = pipePressure;
            PipeType = pipeType;
            return true;
        }
    }
}
