/*
 * Records a timed series of meter readings for binding to a view. Each Record call turns one
 * reading into a RecordModel, updates the running max, min and average of the main value and the
 * optional sub value, flags readings at or above AlarmValue, counts TotalSecond down and, in graph
 * mode, plots the reading on an OxyPlot line. Start clears the statistics and arms recording, and
 * Stop or a spent countdown ends it. Pass and Report then store the finished run under a title in
 * SaveModel. Record sets and plot lines are kept per title in ArrayList and Lines: NEW_RECORD
 * creates them, and Record_Select and Line_Select switch between them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DorviRen.Models.SubModels;
using DorviRen.Resources.Enums;
using DorviRen.ViewModels;
using Xamarin.Forms;
namespace DorviRen.Models.RecordModels
{
    /// <summary>
    /// Binds statistics, countdown and start/end values to the view and raises change notifications
    /// by hand after each step. Most auto-properties do not notify on their own, so callers rely on
    /// Record, ViewUpdate and ValueUpdate to refresh them.
    /// </summary>
    public class RecordGroup : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Reset to Normal_Color at every sample and at every clear, so it reflects only the latest
        /// reading, not the run as a whole.
        /// </summary>
        public Color AlarmColor { get; set; }
        /// <summary>
        /// The constructor always overwrites this default with its alarmValue argument, which
        /// defaults to 90.
        /// </summary>
        public double AlarmValue { get; set; } = 50;

        readonly Color Normal_Color = new Color(0, 0, 0, 99);
        readonly Color Alarm_Color = new Color(255, 0, 0, 150);
        /// <summary>
        /// Clear_RecordValues resets this to 10.
        /// </summary>
        public int Record_Digit { get; set; } = 10;
        /// <summary>
        /// Up to five value titles and units, filled in order by ValueTitleSetting. In clamp-meter
        /// modes, Record matches plot lines against these titles.
        /// </summary>
        public string Value1_Title { get; set; } = "";
        public string Value2_Title { get; set; } = "";
        public string Value3_Title { get; set; } = "";
        public string Value4_Title { get; set; } = "";
        public string Value5_Title { get; set; } = "";
        public string Value1_Unit { get; set; } = "";
        public string Value2_Unit { get; set; } = "";
        public string Value3_Unit { get; set; } = "";
        public string Value4_Unit { get; set; } = "";
        public string Value5_Unit { get; set; } = "";
        private bool isZeroVisible = true;
        public bool IsZeroVisible
        {
            get => isZeroVisible;
            set => Set(ref isZeroVisible, value);
        }
        private const string rec_on_source = "record_on_icon";
        private const string rec_on2_source = "record_off_icon";
        /// <summary>
        /// Holds the icon name last returned, so the next read can return the other one.
        /// </summary>
        private string record_Source = "";
        public string Record_Source 
        { 
            get 
            {
                // Each read flips between the two icon names while RecordState is true, and
                // returns an empty string when it is false. Record raises this property once per
                // sample, so a bound icon alternates at every sample.
                record_Source = RecordState ? string.IsNullOrEmpty(record_Source) || record_Source.Equals(rec_on2_source)  ? rec_on_source : rec_on2_source : "";
                return record_Source; 
            } 
        }
        private bool isTimeVisible = false;
        public bool IsTimeVisible
        {
            get => isTimeVisible;
            set => Set(ref isTimeVisible, value);
        }
        private bool isfinishVisible = false;
        public bool IsFinishVisible
        {
            get => isfinishVisible;
            set => Set(ref isfinishVisible, value);
        }
        private bool isIntialVisible = false;
        public bool IsIntialVisible
        {
            get => isIntialVisible;
            set => Set(ref isIntialVisible, value);
        }
        public ObservableCollection<RecordModel> Records { get; set; }
        public string Title { get; set; }
        public string GraphPath { get; set; }
        public RecordSaveModel SaveModel { get; set; }
        public bool ClearCheck { get; set; } = false;
        public bool Progressing { get; set; } = false;
        public bool RecordState { get; set; } = false;
        public bool Record_Setting_State { get; set; } = false;
        public bool GraphCheck { get; set; } = false;
        public bool RealTimeCheck { get; set; } = false;
        public bool AlarmCheck { get; set; } = false;
        /// <summary>
        /// In simulated mode this is a clock that starts at a fixed base time and gains one second
        /// per sample. In real-time mode it holds the wall-clock time of the last sample and limits
        /// Record to one sample per second.
        /// </summary>
        public DateTime Time { get; set; } = new DateTime();
        /// <summary>
        /// Fixed midnight base that Timer adds TotalSecond to, so the remaining seconds can be
        /// formatted as a time of day.
        /// </summary>
        public DateTime TimeRemaining { get { return new DateTime(2000, 1, 1, 0, 0, 0); } }
        public string TimeStr
        {
            get => Time.ToString("HH:mm:ss");
        }

        public int Hour { get; set; } = 0;
        public int Minute { get; set; } = 0;
        public int Second { get; set; } = 0;
        /// <summary>
        /// Remaining countdown in seconds. Record decrements it after each sample, and a value
        /// below zero means the countdown has run out.
        /// </summary>
        public int TotalSecond { get; set; } = 0;
        public String Timer 
        { 
            get
            {
                // Side effect of reading Timer: TimerFinish follows the sign of TotalSecond each
                // time a view fetches it.
                if (TotalSecond < 0)
                {
                    TimerFinish = true;
                }
                else
                {
                    TimerFinish = false;
                }
                var string_timePickerLabelNewText = TimeRemaining.AddSeconds(TotalSecond);
                // Picks the shortest format. For example, 3725 seconds shows 01:02:05, 125 shows
                // 02:05, and 45 shows the padded seconds followed by "Sec".
                if (string_timePickerLabelNewText.Hour > 0)
                {
                    return string_timePickerLabelNewText.ToString("HH:mm:ss");
                }
                else if (string_timePickerLabelNewText.Minute > 0)
                {
                    return string_timePickerLabelNewText.ToString("mm:ss");
                }
                else
                {
                    return string_timePickerLabelNewText.ToString("          ss") + "  Sec";
                }
            }
        }
        public bool TimerCheck { get; set; } = false;
        public bool TimerFinish { get; set; } = false;
        public string ProgressingTime
        {
            get
            {
                string result = "";
                // Counts elapsed time as one second per main sample. For example, MainIndex 3725
                // gives "1 Hour 2 Mins 5 Secs", and zero samples give an empty string.
                int total_Sec = MainIndex;
                result += (total_Sec / 3600 == 0 ? "" : (total_Sec / 3600) > 1 ? string.Format("{0} Hours ", (total_Sec / 3600)) : string.Format("{0} Hour ", (total_Sec / 3600)));
                total_Sec %= 3600;
                result += (total_Sec / 60 == 0 ? "" : (total_Sec / 60) > 1 ? string.Format("{0} Mins ", (total_Sec / 60)) : string.Format("{0} Min ", (total_Sec / 60)));
                total_Sec %= 60;
                result += (total_Sec == 0 ? "" : total_Sec > 1 ? string.Format("{0} Secs", total_Sec) : string.Format("{0} Sec", total_Sec));
                return result;
            }
        }
        /// <summary>
        /// Configured run length in seconds. The constructor's 0 h 1 min 0 s gives 60.
        /// </summary>
        private int RecordTimeValue { get { return (Hour * 3600) + (Minute * 60) + (Second); } }
        /// <summary>
        /// Number of main samples since the last clear. Record uses it as the divisor for Avg and
        /// to detect the first sample.
        /// </summary>
        public int MainIndex { get; set; } = 0;
        public int SubIndex { get; set; } = 0;
        public String MainUnit { get; set; }
        public String SubUnit { get; set; }
        public double Max { get; set; } = 0;
        public double Min { get; set; } = 0;
        public double Avg { get; set; } = 0;
        public double SubMax { get; set; } = 0;
        public double SubMin { get; set; } = 0;
        public double SubAvg { get; set; } = 0;
        public double[] Values { get; set; }
        public double[] SubValues { get; set; }
        public double MainTotalValue { get; set; }
        public double SubTotalValue { get; set; }
        public int Digit { get; set; }
        public int ValueCount { get; set; }
        /// <summary>
        /// NaN means no start or end value has been given. Start_Value and End_Value then show
        /// "----".
        /// </summary>
        public double dStartValue = double.NaN;
        public double dEndValue = double.NaN;
        private double dStart_End_DiffValue { get { return dEndValue - dStartValue; } }
        public string Start_Value { get { return !double.IsNaN(dStartValue) ? dStartValue.ToString() : "----"; } }
        public string End_Value { get { return !double.IsNaN(dEndValue) ? dEndValue.ToString() : "----"; } }
        public string Start_End_Diff_Value
        {
            get
            {
                // Only the End_Value placeholder is checked here, because the decimal count below
                // comes from the text forms.
                if (string.IsNullOrEmpty(Start_Value) || string.IsNullOrEmpty(End_Value) || End_Value.Contains("----"))
                {
                    return "----";
                }
                // Rounds the difference to the larger number of decimals shown in either value.
                // For example, start 0.1 and end 0.3 give a raw difference of 0.19999999999999998;
                // one decimal gives a factor of 10, and Math.Round(1.9999999999999998) / 10 shows
                // 0.2.
                int iDecimals = 0;
                for (int i = 0; i < Start_Value.Length; i++)
                {
                    if (Start_Value[i].Equals('.'))
                    {
                        iDecimals = Start_Value.Length - (i + 1);
                        break;
                    }
                }
                for (int j = 0; j < End_Value.Length; j++)
                {
                    if (End_Value[j].Equals('.'))
                    {
                        int iEndDecimals = End_Value.Length - (j + 1);
                        if (iDecimals <= iEndDecimals)
                        {
                            iDecimals = iEndDecimals;
                        }
                        break;
                    }
                }
                int iFactor = (int)Math.Pow(10.0, iDecimals);

                return (Math.Round(dStart_End_DiffValue * iFactor) / iFactor).ToString();
            }
        }
        /// <summary>
        /// When graph is false, GraphModel and Lines stay null. Every graph path below is guarded
        /// by GraphCheck or a null check on Lines.
        /// </summary>
        public RecordGroup(bool graph = false, bool alarm = false, double alarmValue = 90, bool realtime = false) : base(null)
        {
            // Digit is set to 100 here. Record takes its own digit argument for the averages.
            Digit = 100;
            IsIntialVisible = false;
            GraphPath = "";
            SaveModel = new RecordSaveModel();

            AlarmColor = Normal_Color;
            AlarmCheck = alarm;
            AlarmValue = alarmValue;

            // Default run of one minute: TotalSecond starts at 60 from RecordTimeValue.
            Hour = 0;
            Minute = 1;
            Second = 0;
            Time = new DateTime(2000, 1, 1, 0, 0, 0);
            TotalSecond = RecordTimeValue;
            RealTimeCheck = realtime;

            GraphCheck = graph;
            RecordState = false;
            // Record sets are keyed by title. Records points at the one currently being filled.
            ArrayList = new Dictionary<string, ObservableCollection<RecordModel>>();
            Records = new ObservableCollection<RecordModel>();
            if (graph)
            {
                GraphModel = new PlotGraphModel(3, null);
                Lines = new List<OxyPlot.Series.LineSeries>();
            }
        }
        /// <summary>
        /// Adds one sample when recording is armed. main and sub are passed as text to RecordModel,
        /// which provides MainValue, SubValue and SUB. digit sets the truncation step of the
        /// averages: 10 keeps one decimal.
        /// </summary>
        public void Record(string main, string mainunit, int digit = 10, string sub = null, string subunit = null)
        {
            try
            {
                // In real-time mode Time is the last sample's wall-clock time, so this skips calls
                // that come within one second of it. In simulated mode Time is far in the past, so
                // this check never stops a call.
                if (DateTime.Now < Time.AddSeconds(1))
                {
                    return;
                }
                // ClearCheck is set by ValueClear, so samples arriving during a clear are dropped.
                if (!RecordState || ClearCheck)
                {
                    return;
                }
                // The countdown from 60 records 61 samples (TotalSecond 60 down to 0). The next
                // call lands here.
                if (TotalSecond < 0)
                {
                    if (RealTimeCheck)
                    {
                        // Real-time mode never finishes. It holds TotalSecond at the edge and
                        // drops the oldest point of every line for each new one, so the plotted
                        // window keeps a fixed length while Records keeps growing.
                        TotalSecond = 0;
                        foreach(var item in Lines ?? new List<OxyPlot.Series.LineSeries>())
                        {
                            if (item.Points.Count > 0)
                            {
                                item.Points.RemoveAt(0);
                            }
                        }
                    }
                    else
                    {
                        // Simulated mode ends here without adding a sample. It shows the finish
                        // state and disarms recording.
                        RaisePropertyChanged("Start_End_Diff_Value");
                        IsFinishVisible = true;
                        IsTimeVisible = false;
                        RecordState = false;
                        return;
                    }
                }
                AlarmColor = Normal_Color;
                // Progressing marks a Record call in flight. ValueClear waits for it to fall back
                // to false.
                Progressing = true;
                RecordModel record = new RecordModel(main, mainunit, sub, subunit, digit);
                MainIndex++;
                // After a clear the first sample sets both Max and Min.
                if (MainIndex == 1 || record.MainValue > Max)
                {
                    Max = record.MainValue;
                }
                if (MainIndex == 1 || record.MainValue < Min)
                {
                    Min = record.MainValue;
                }
                MainTotalValue = MainTotalValue + record.MainValue;
                // The alarm test is inclusive, so a reading exactly equal to AlarmValue already
                // turns AlarmColor red.
                if (record.MainValue >= AlarmValue)
                {
                    record.AlarmCheck();
                    AlarmColor = Alarm_Color;
                }
                // Truncates rather than rounds. For example, a total of 25.1 over 3 samples with
                // digit 10 gives 8.3666 → 83.666 → 83 → 8.3.
                Avg = Math.Truncate(MainTotalValue / MainIndex * digit) / digit;
                // Sub statistics count only samples that carry a sub value, so SubIndex can be
                // lower than MainIndex.
                if (!string.IsNullOrEmpty(record.SUB))
                {
                    SubIndex++;
                    SubTotalValue = SubTotalValue + record.SubValue;
                    if (SubIndex == 1 || record.SubValue > SubMax)
                    {
                        SubMax = record.SubValue;
                    }
                    if (SubIndex == 1 || record.SubValue < SubMin)
                    {
                        SubMin = record.SubValue;
                    }
                    SubAvg = Math.Truncate(SubTotalValue / SubIndex * digit) / digit;
                    if (record.SubValue >= AlarmValue)
                    {
                        record.AlarmCheck();
                        AlarmColor = Alarm_Color;
                    }
                    RaisePropertyChanged("SubMax");
                    RaisePropertyChanged("SubMin");
                    RaisePropertyChanged("SubAvg");
                }
                // Index is the zero-based position in arrival order. Inserting at 0 keeps the list
                // newest first.
                record.Index = Records.Count;
                if (RealTimeCheck)
                {
                    Time = DateTime.Now;
                }
                record.TimeViewUpdate(Time);
                Records.Insert(0, record);
                if (GraphCheck)
                {
                    // Clamp-meter modes feed each line whose title appears in a value title.
                    // Value1 lines get the main value and Value2 lines get the sub value; lines
                    // for titles 3 to 5 are matched but receive no point.
                    if (App.SelectedReadingType == READINGTYPE.LIVECLAMPMETER || App.SelectedReadingType == READINGTYPE.LIVEDEVICECLAMPMETER)
                    {
                        bool c1 = !string.IsNullOrEmpty(Value1_Title);
                        bool c2 = !string.IsNullOrEmpty(Value2_Title);
                        bool c3 = !string.IsNullOrEmpty(Value3_Title);
                        bool c4 = !string.IsNullOrEmpty(Value4_Title);
                        bool c5 = !string.IsNullOrEmpty(Value5_Title);
                        foreach (var line in Lines)
                        {
                            if (c1 && Value1_Title.Contains(line.Title))
                            {
                                GraphModel.ChartUpdata(Time, line, line.Title, (Double)record.MainValue);
                            }
                            else if (c2 && Value2_Title.Contains(line.Title))
                            {
                                GraphModel.ChartUpdata(Time, line, line.Title, (Double)record.SubValue);
                            }
                            else if (c3 && Value3_Title.Contains(line.Title))
                            {
                            }
                            else if (c4 && Value4_Title.Contains(line.Title))
                            {
                            }
                            else if (c5 && Value5_Title.Contains(line.Title))
                            {
                            }
                        }
                    }
                    else
                    {
                        // Other reading types plot only the main value on the currently selected
                        // line.
                        GraphModel.ChartUpdata(Time, SelectLine, SelectLine.Title, (Double)record.MainValue);
                    }
                }
                if (!RealTimeCheck)
                {
                    // The simulated clock advances after plotting, so each point carries the time
                    // at which it was taken.
                    Time = Time.AddSeconds(1);
                }
                TotalSecond--;

                RaisePropertyChanged("TimeStr");
                RaisePropertyChanged("Max");
                RaisePropertyChanged("Min");
                RaisePropertyChanged("Avg");
                RaisePropertyChanged("Record_Source");
                if (TimerCheck)
                {
                    RaisePropertyChanged("Timer");
                }
                RaisePropertyChanged("AlarmColor");
                Progressing = false;
            }
            catch (Exception)
            {
                // Clearing Progressing here lets a waiting ValueClear continue even when a sample
                // fails.
                Progressing = false;
            }
        }
        /// <summary>
        /// Empties the five title and unit slots and restarts ValueTitleSetting at slot 1.
        /// </summary>
        public bool Clear_RecordValues()
        {
            ValueCount = 0;
            Record_Digit = 10;
            Value1_Title = "";
            Value2_Title = "";
            Value3_Title = "";
            Value4_Title = "";
            Value5_Title = "";
            Value1_Unit = "";
            Value2_Unit = "";
            Value3_Unit = "";
            Value4_Unit = "";
            Value5_Unit = "";
            return true;
        }

        /// <summary>
        /// Clears the previous run, arms recording and optionally sets the start value. realgraph
        /// chooses between a scrolling axis and a fixed one. The graph setup below runs only when
        /// both graph and alarm modes are on.
        /// </summary>
        public void Start(bool realgraph = true, double start = double.NaN)
        {
                try
                {
                    // Called with both flags false, so lines and series are kept and only
                    // statistics, countdown, clock and the current Records are reset.
                    ValueClear();
                    IsZeroVisible = false;
                    IsTimeVisible = true;
                    IsIntialVisible = true;
                    IsFinishVisible = false;
                    Record_Setting_State = true;
                    if (!double.IsNaN(start))
                    {
                        dStartValue = start;
                        RaisePropertyChanged("Start_Value");
                    }
                    else
                    {
                        dStartValue = double.NaN;
                    }

                    TimerCheck = true;
                    RecordState = true;
                    ViewUpdate();
                    if (GraphCheck && AlarmCheck)
                    {
                        GraphModel.RealTime = realgraph;
                        if (!realgraph)
                        {
                            // Fixed axis spanning the whole countdown. For example, 60 seconds
                            // covers Time to Time+60 s.
                            GraphModel.XLinear.Minimum = Time.ToOADate();
                            GraphModel.XLinear.Maximum = Time.AddSeconds(TotalSecond).ToOADate();
                        }

                        // The alarm line is added only once per graph, found by any series title
                        // containing "Alarm". It is a horizontal line at AlarmValue across the
                        // configured run length.
                        if (GraphModel.Graph.Series.FirstOrDefault(ex => ex.Title.Contains("Alarm")) == null)
                        {
                            var AlamrLine = new OxyPlot.Series.LineSeries
                            {
                                Title = "Alarm",
                                StrokeThickness = 2,
                                BrokenLineColor = OxyPlot.OxyColor.FromRgb(255, 0, 0),
                                TextColor = OxyPlot.OxyColor.FromArgb(255, 0, 0, 0),
                            };
                            AlamrLine.Points.Add(OxyPlot.Axes.DateTimeAxis.CreateDataPoint(Time, AlarmValue));
                            AlamrLine.Points.Add(OxyPlot.Axes.DateTimeAxis.CreateDataPoint(Time.AddHours(Hour).AddMinutes(Minute).AddSeconds(Second), AlarmValue));
                            Line_Add(AlamrLine);
                        }
                    }
                    RaisePropertyChanged("Start_End_Diff_Value");
                    RaisePropertyChanged("Timer");
                }
                catch
                {
                }
            
        }

        /// <summary>
        /// Disarms recording. The end value and finish state are set only when a value is passed,
        /// so Stop() alone just pauses without a result.
        /// </summary>
        public void Stop(double stop = double.NaN)
        {
            if (!double.IsNaN(stop))
            {
                dEndValue = stop;
                IsFinishVisible = true;
                IsTimeVisible = false;
                RaisePropertyChanged("End_Value");
                RaisePropertyChanged("Start_End_Diff_Value");
            }
            RecordState = false;
            ViewUpdate();
        }

        /// <summary>
        /// Stores the run under title: elapsed time, a snapshot list of Records, and the start, end
        /// and difference texts. It then resets start and end for the next run. Report does the
        /// same but raises its notifications before storing.
        /// </summary>
        public void Pass(string title)
        {
            SaveModel.Data_Pass_Fail_Type.Add(title, (ProgressingTime, Records.ToList(), Start_Value, End_Value, Start_End_Diff_Value));
            dStartValue = double.NaN;
            dEndValue = double.NaN;
            IsIntialVisible = false;
            IsFinishVisible = false;
            IsTimeVisible = true;
            RaisePropertyChanged("Start_Value");
            RaisePropertyChanged("End_Value");
            RaisePropertyChanged("Start_End_Diff_Value");
        }

        public void Report(string title)
        {
            RaisePropertyChanged("Start_Value");
            RaisePropertyChanged("End_Value");
            RaisePropertyChanged("Start_End_Diff_Value");
            SaveModel.Data_Pass_Fail_Type.Add(title, (ProgressingTime, Records.ToList(), Start_Value, End_Value, Start_End_Diff_Value));
            dStartValue = double.NaN;
            dEndValue = double.NaN;
            IsIntialVisible = false;
            IsFinishVisible = false;
            IsTimeVisible = true;
        }

        /// <summary>
        /// Removes a stored run only while more than one is stored, so the last remaining entry is
        /// always kept.
        /// </summary>
        public void Fail(string title)
        {
            if (SaveModel.Data_Pass_Fail_Type.Count > 1 && SaveModel.Data_Pass_Fail_Type.ContainsKey(title))
            {
                SaveModel.Data_Pass_Fail_Type.Remove(title);
            }
        }

        /// <summary>
        /// Resets every statistic, the countdown (from Hour, Minute and Second), the clock and the
        /// current Records. one also resets the graph and empties the selected line; all also drops
        /// every line, record set and plot series. Both flags need graph mode, because GraphModel
        /// and Lines are null otherwise.
        /// </summary>
        public bool ValueClear(bool all = false, bool one = false)
        {
            IsIntialVisible = false;
            IsFinishVisible = false;
            // Blocks new samples, then spins until any Record call already past its ClearCheck
            // test has cleared Progressing.
            ClearCheck = true;
            do { } while (Progressing);
            GraphPath = "";
            AlarmColor = Normal_Color;
            RaisePropertyChanged("AlarmColor");
            TotalSecond = (Hour * 3600) + (Minute * 60) + (Second);
            MainTotalValue = 0;
            MainIndex = 0;
            Max = 0;
            Min = 0;
            Avg = 0;
            SubTotalValue = 0;
            SubIndex = 0;
            SubMax = 0;
            SubMin = 0;
            SubAvg = 0;
            dStartValue = double.NaN;
            dEndValue = double.NaN;
            Time = RealTimeCheck ? DateTime.Now : new DateTime(2000, 1, 1, 0, 0, 0);
            if (Records != null)
            {
                Records.Clear();
            }
            if (one) 
            {
                GraphModel.DefaultValue();
                
                if (SelectLine != null)
                {
                    SelectLine.Points.Clear();
                }
            }
            else if (all)
            {
                Lines.Clear();
                ArrayList.Clear();
                GraphModel.Graph.Series.Clear();
                GraphModel.DefaultValue();
                if (SelectLine != null)
                {
                    SelectLine.Points.Clear();
                }
            }
            // Re-enables Record only after every field has been reset.
            ClearCheck = false;

            RaisePropertyChanged("Timer");
            return true;
        }
        /// <summary>
        /// The ArrayList indexer throws KeyNotFoundException for an unknown title. The line is
        /// matched by containment, so "A" can also select a line titled "AB".
        /// </summary>
        public void Record_Select(string title)
        {
            Records = ArrayList[title];
            SelectLine = Lines.FirstOrDefault(ex => ex.Title.Contains(title));
        }

        /// <summary>
        /// Creates a record set and plot line only for a new title. For a known title it leaves
        /// Records and SelectLine as they are. A non-zero time resets the countdown, e.g. 3725
        /// gives Hour 1, Minute 2, Second 5.
        /// </summary>
        public bool NEW_RECORD(string title, int time = 0)
        {
            IsIntialVisible = false;
            if (ArrayList.Count == 0 || !ArrayList.ContainsKey(title))
            {
                var NewRecords = new ObservableCollection<RecordModel>();
                var newLine = new OxyPlot.Series.LineSeries
                {
                    Title = title,
                    StrokeThickness = 2,
                    TextColor = OxyPlot.OxyColor.FromArgb(255, 0, 0, 0),
                };
                Records = NewRecords;
                SelectLine = newLine;
                ArrayList.Add(title, NewRecords);
                Line_Add(newLine);
            }
            Title = title;
            if (time != 0)
            {
                TotalSecond = time;
                Hour = time / 3600;
                time %= 3600;
                Minute = time / 60;
                time %= 60;
                Second = time;
                RaisePropertyChanged("TotalSecond");
                RaisePropertyChanged("Timer");
            }
            ViewUpdate();

            RaisePropertyChanged("Title");
            ClearCheck = false;
            return true;
        }

        /// <summary>
        /// Multi-value variant: fills a value title slot and a plot line for each name. All names
        /// share one new record collection stored under title, and SelectLine ends on the last line
        /// created.
        /// </summary>
        public bool NEW_RECORD(string title, params string [] ArrayTitle)
        {
            Clear_RecordValues();
            var NewRecords = new ObservableCollection<RecordModel>();
            foreach(var name in ArrayTitle)
            {
                ValueTitleSetting(name);
                if (ArrayList.Count == 0 || !ArrayList.ContainsKey(name))
                {
                    var newLine = new OxyPlot.Series.LineSeries
                    {
                        Title = name,
                        StrokeThickness = 2,
                        TextColor = OxyPlot.OxyColor.FromArgb(255, 0, 0, 0),
                    };
                    SelectLine = newLine;
                    Line_Add(newLine);
                }
            }
            Title = title;
            Records = NewRecords;
            // The group's records are keyed by title. An existing entry for the title is
            // replaced by the new collection that Records points at.
            try
            {
                ArrayList[title] = NewRecords;
            }
            catch { }
            ViewUpdate();
            ClearCheck = false;
            return true;
        }

        /// <summary>
        /// Fills slots in call order. Names after the fifth still raise ValueCount but get no slot.
        /// </summary>
        bool ValueTitleSetting(string name)
        {
            IsZeroVisible = true;
            switch (ValueCount)
            {
                case 0:
                    Value1_Title = name;
                    break;

                case 1:
                    Value2_Title = name;
                    break;

                case 2:
                    Value3_Title = name;
                    break;

                case 3:
                    Value4_Title = name;
                    break;

                case 4:
                    Value5_Title = name;
                    break;
            }
            ValueCount++;
            return true;
        }

        /// <summary>
        /// Same split as NEW_RECORD, plus a fixed x-axis range from Time over the new length in
        /// simulated graph mode. For example, 90 gives Minute 1 and Second 30.
        /// </summary>
        public bool TimeChange(int time)
        {
            TotalSecond = time;
            Hour = time / 3600;
            time %= 3600;
            Minute = time / 60;
            time %= 60;
            Second = time;

            if (GraphCheck)
            {
                if (!RealTimeCheck)
                {
                    GraphModel.XLinear.Minimum = Time.ToOADate();
                    GraphModel.XLinear.Maximum = Time.AddSeconds(TotalSecond).ToOADate();
                }
            }
            RaisePropertyChanged("TotalSecond");
            RaisePropertyChanged("Timer");
            return true;
        }

        public OxyPlot.Series.LineSeries SelectLine { get; set; }
        private List<OxyPlot.Series.LineSeries> Lines { get; set; }

        /// <summary>
        /// True only in graph mode with at least one line.
        /// </summary>
        public bool Line_Check()
        {
            if (Lines != null && Lines.Count != 0)
            {
                return true;
            }
            return false;
        }

        public void Line_Select(string title)
        {
            if (Lines.Count == 0)
            {
                Acr.UserDialogs.UserDialogs.Instance.Toast("잘못된 방법으로 접근되었습니다. 다시 확인해주세요");
                return;
            }
            // First line whose title contains title. When nothing matches, SelectLine is
            // unchanged.
            var tempLine = Lines.FirstOrDefault(ex => ex.Title.Contains(title));
            if (tempLine != null)
            {
                SelectLine = tempLine;
            }
        }

        /// <summary>
        /// Takes the line out of Lines only. Its series stays in GraphModel.Graph.Series.
        /// </summary>
        public void Line_Remove(string title)
        {
            if (Lines.Count == 0)
            {
                return;
            }
            var tempLine = Lines.FirstOrDefault(ex => ex.Title.Contains(title));
            if (tempLine != null)
            {
                Lines.Remove(tempLine);
            }
        }

        /// <summary>
        /// No-op outside graph mode. A line is skipped when an existing line's title contains its
        /// title, and the plot series is added only if it is not already there.
        /// </summary>
        public void Line_Add(OxyPlot.Series.LineSeries line)
        {
            if (Lines == null)
            {
                return;
            }
            if (Lines.Count == 0)
            {
                Lines.Add(line);
                if (!GraphModel.Graph.Series.Contains(line))
                {
                    GraphModel.Graph.Series.Add(line);

                }
            }
            else
            {
                if (Lines.FirstOrDefault(ex => ex.Title.Contains(line.Title)) == null)
                {
                    Lines.Add(line);
                    if (!GraphModel.Graph.Series.Contains(line))
                    {
                        GraphModel.Graph.Series.Add(line);
                    }
                }
            }
        }
        /// <summary>
        /// Record collections keyed by title, filled by NEW_RECORD and read by Record_Select.
        /// </summary>
        public Dictionary<string, ObservableCollection<RecordModel>> ArrayList { get; set; }
        public PlotGraphModel GraphModel { get; set; }
        /// <summary>
        /// Refreshes the three start/end texts after dStartValue or dEndValue change outside Start,
        /// Stop and Pass.
        /// </summary>
        public void ValueUpdate()
        {
            RaisePropertyChanged("Start_Value");
            RaisePropertyChanged("End_Value");
            RaisePropertyChanged("Start_End_Diff_Value");
        }
        /// <summary>
        /// Notifies the statistics, state and Records for properties that have no notifying
        /// setters. GraphModel is included only in graph mode.
        /// </summary>
        public void ViewUpdate()
        {
            RaisePropertyChanged("MainIndex");
            RaisePropertyChanged("MainUnit");
            RaisePropertyChanged("MainTotalValue");
            RaisePropertyChanged("Max");
            RaisePropertyChanged("Min");
            RaisePropertyChanged("Avg");
            RaisePropertyChanged("SubIndex");
            RaisePropertyChanged("SubUnit");
            RaisePropertyChanged("SubMax");
            RaisePropertyChanged("SubMin");
            RaisePropertyChanged("SubAvg");
            RaisePropertyChanged("SubTotalValue");
            RaisePropertyChanged("RecordState");
            RaisePropertyChanged("Records");
            if (GraphCheck)
            {
                RaisePropertyChanged("GraphModel");
            }
        }

        /// <summary>
        /// Only graph mode owns a GraphModel to dispose.
        /// </summary>
        public void Dispose()
        {
            if (GraphCheck)
            {
                GraphModel.Dispose();
                GraphModel = null;
            }
        }
    }
}
