/*
 * Wraps an OxyPlot PlotModel with a date-time X axis and a linear Y axis. It is fed one point at a
 * time by ChartUpdata, or all at once from a VacuumDataListModel by DetailGraphInitilize. In
 * real-time mode each point moves the X window to the minute ending at that point, and the Y range
 * widens when a point reaches a bound. ChartResize resets the zoom and redraws only after
 * TouchCount_Limit calls since the last touch. The touch handlers reset Count, so a user's pan or
 * zoom survives a few updates. EventClose unhooks those handlers.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.ComponentModel;
using DorviRen.Extentions;
using DorviRen.Models.VacuumgaugeModels;
using DorviRen.Utilities.Helpers;
using DorviRen.ViewModels;
using DorviRen.Resources.Enums;
using Xamarin.Forms;

namespace DorviRen.Models
{
    public class PlotGraphModel : AutoBaseViewModel, IDisposable
    {
        public bool RealTime { get; set; } = true;

        public double X_MaxValue { get; set; } = 60;
        public double X_MinValue { get; set; }

        public double Y_MaxValue { get; set; } = 1;
        public double Y_MinValue { get; set; } = -1;

        private readonly OxyColor Black = OxyColor.FromRgb(0, 0, 0);
        /// <summary>
        /// Half-transparent black, used for the Y grid lines.
        /// </summary>
        private readonly OxyColor ABlack = OxyColor.FromArgb(128, 0, 0, 0);

        PlotModel graph;
        public PlotModel Graph
        {
            get => graph;
            set => this.AutoSetProperty(ref graph, value);
        }

        LineSeries line;
        public LineSeries DetailLine
        {
            get => line;
            set => this.AutoSetProperty(ref line, value);
        }

        DateTimeAxis xLinear;
        public DateTimeAxis XLinear
        {
            get => xLinear;
            set => this.AutoSetProperty(ref xLinear, value);
        }

        LinearAxis yLinear;
        public LinearAxis YLinear
        {
            get => yLinear;
            set => this.AutoSetProperty(ref yLinear, value);
        }

        public int Count { get; set; }

        public PlotGraphModel(int touch_count = 3,Plugin.BLE.Abstractions.Contracts.IAdapter adapter = null) : base(adapter)
        {
            Graph = new PlotModel
            {
                TextColor = Black,
                PlotAreaBorderColor = Black,
                SubtitleColor = Black,
                LegendTextColor = Black,
                LegendTitleColor = Black,
                SelectionColor = Black,
                TitleColor = Black,
            };

            Graph.AttachToView(Graph.PlotView);

            XLinear = new DateTimeAxis
            {
                TextColor = Black,
                TicklineColor = Black,
                MajorStep = 0.00017,
                MinorIntervalType = DateTimeIntervalType.Seconds,
                IntervalType = DateTimeIntervalType.Seconds,
                Minimum = X_MinValue,
                Maximum = X_MaxValue,
                Position = AxisPosition.Bottom,
                StringFormat = "HH:mm:ss",
            };

            YLinear = new LinearAxis
            {
                ExtraGridlineStyle = LineStyle.Dot,
                MajorGridlineStyle = LineStyle.Dot,
                MinorGridlineStyle = LineStyle.Dot,
                Position = AxisPosition.Left,
                TicklineColor = Black,
                MajorGridlineColor = ABlack,
                MinorGridlineColor = ABlack,
                TextColor = Black,
                Minimum = Y_MinValue,
                Maximum = Y_MaxValue,
            };

            Graph.Axes.Add(XLinear);
            Graph.Axes.Add(YLinear);
            Touching = false;
            // Count starts equal to the limit, so the first ChartResize resets the zoom right
            // away.
            Count = TouchCount_Limit = touch_count;

            Graph.TouchStarted += Graph_TouchStarted;
            Graph.TouchCompleted += Graph_TouchCompleted;
        }

        /// <summary>
        /// 設定圖表最大最小值
        /// </summary>
        /// <param name="line">設定線段</param>
        /// <param name="y">y值大小</param>
        public void GraphUpdate(LineSeries line, double y)
        {
            if (!Graph.Series.Contains(line))
            {
                Graph.Series.Add(line);
            }

            YLinear.Maximum = y;

            ChartResize();
        }

        /// <summary>
        /// 將時間及y值放於圖表
        /// </summary>
        /// <param name="time">時間</param>
        /// <param name="line">表格中的線</param>
        /// <param name="_Title">表格標題</param>
        /// <param name="y">y值</param>
        public bool ChartUpdata(DateTime time, LineSeries line, string _Title = "", double y = 0)
        {
            line.Points.Add(DateTimeAxis.CreateDataPoint(time, y));

            // Y_MaxValue and Y_MinValue track the current bounds. A point on or past a bound moves
            // both the field and the axis to the value the extension method returns.
            if (Y_MaxValue <= y)
                YLinear.Maximum =  Y_MaxValue = y.MaximumLineValue();

            if (Y_MinValue >= y)
                YLinear.Minimum = Y_MinValue = y.MinimunLineValue();

            if (RealTime)
            {
                // ToOADate gives axis units in days, so this shows the minute before the newest
                // point.
                XLinear.Minimum = time.AddMinutes(-1).ToOADate();
                XLinear.Maximum = time.ToOADate();
            }

            // A thickness other than 2 marks a line that has not been styled yet, so the style and
            // title are set only on the first point. Titles passed later are ignored.
            if (line.StrokeThickness != 2)
            {
                line.StrokeThickness = 2;
                line.TextColor = OxyColor.FromArgb(255, 0, 0, 0);
                line.Title = _Title;
            }

            if (!Graph.Series.Contains(line))
            {
                Graph.Series.Add(line);
            }

            return true;
        }

        public bool DefaultValue()
        {
            // Restores the field defaults, so the next ChartUpdata compares against ±1 again with
            // real-time scrolling on.
            RealTime = true;
            X_MaxValue = 60;
            X_MinValue = 0;
            Y_MaxValue = 1;
            Y_MinValue = -1;            
            
            YLinear.Zoom(0);
            XLinear.Zoom(0);
            Graph.InvalidatePlot(true);
            RaisePropertyChanged(nameof(Graph));
            return true;
        }

        /// <summary>
        /// With a limit of 3, after a touch ends Count goes 0→1→2→3 over three calls, and the
        /// fourth call resets the zoom. After that Count stays at the limit, so every later call
        /// resets. While a touch is active, each call only sets Count to 0.
        /// </summary>
        public bool ChartResize()
        {
            if (!Touching)
            {
                if (Count < TouchCount_Limit)
                    Count++;
                else
                {
                    YLinear.Zoom(0);
                    XLinear.Zoom(0);

                    RaisePropertyChanged(nameof(XLinear));
                    RaisePropertyChanged(nameof(YLinear));
                    RaisePropertyChanged(nameof(Graph));
                    try
                    {
                        Graph.InvalidatePlot(true);
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                Count = 0;
            }

            return true;
        }

        public bool RemoveLine(LineSeries line)
        {
            if (Graph.Series.Contains(line))
            {
                Graph.Series.Remove(line);

                RaisePropertyChanged(nameof(Graph));
                return true;
            }
            return false;
        }

        /// <summary>
        /// 將資料放入圖表中
        /// </summary>
        public void DetailGraphInitilize(VacuumDataListModel model)
        {
            DetailLine = new LineSeries
            {
                Title = model.Title + "  ",
                StrokeThickness = 2,
                TextColor = OxyColor.FromArgb(255, 0, 0, 0),
            };

            double XMAX_VALUE = 0, YMAX_VALUE = 0, newYvalue = 0;      //圖表最大值
            //取得值的總量
            int count = model.dValues.Count;

            for (int i = 0; i < count; i++)
            {
                var (time, y) = model.dValues[i];

                //值單位轉換
                var value = App.VMLocator.VacuumgaugeReadingVM.UnitChange(y);

                //圖表上傳大小
                if (value > 100000)
                    newYvalue = value + 20000;
                else if (value > 10000)
                    newYvalue = value + 2000;
                else if (value > 1000)
                    newYvalue = value + 200;
                else
                    newYvalue = value + 10;

                //若量測大於設定的縱軸最大值設定新的縱軸最大值為量測最大值
                if (YMAX_VALUE <= newYvalue)
                    YMAX_VALUE = newYvalue;

                //取得量測資料時間最大值
                if ((count - 1) == i)
                    XMAX_VALUE = time.ToOADate();

                DetailLine.Points.Add(DateTimeAxis.CreateDataPoint(time, value));
            }

            XLinear.Maximum = XMAX_VALUE;
            XLinear.Minimum = model.StartTime;

            YLinear.Maximum = YMAX_VALUE;
            YLinear.Minimum = 0;

            // The series is added without a Contains check, unlike ChartUpdata.
            Graph.Series.Add(DetailLine);

            RaisePropertyChanged(nameof(DetailLine));
            ChartResize();
        }

        public void Dispose()
        {
            
        }

        public bool Touching { set; get; }

        public int TouchCount_Limit { set; get; }

        private void Graph_TouchCompleted(object sender, OxyTouchEventArgs e)
        {
            Touching = false;
            Count = 0;
        }

        private void Graph_TouchStarted(object sender, OxyTouchEventArgs e)
        {
            Touching = true;
            Count = 0;
        }

        /// <summary>
        /// Removes the two touch handlers added in the constructor.
        /// </summary>
        public void EventClose()
        {
            Graph.TouchStarted -= Graph_TouchStarted;
            Graph.TouchCompleted -= Graph_TouchCompleted;
        }
    }
}
