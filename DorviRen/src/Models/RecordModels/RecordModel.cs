/*
 * Holds one timed reading for display: a main value and optional sub value with their units, their
 * difference, a timestamp and an elapsed-second counter shown as hh:mm:ss. The constructor parses
 * the value strings; TimeViewUpdate then sets the time and raises change notifications for every
 * displayed member.
 */
using System;
using DorviRen.Interfaces;
using DorviRen.ViewModels;

namespace DorviRen.Models.RecordModels
{
    public class RecordModel : BaseViewModel
    {
        public double MainValue;
        public double SubValue;

        /// <summary>
        /// Index for BLE timer
        /// </summary>
        int index;
        public int Index
        {
            get => this.index;
            // Splits the count into hours, minutes and seconds and pads each to two digits: 3725
            // gives 1 h with 125 left, then 2 m and 5 s, so "01:02:05". Hours above 99 print in
            // full. No change is raised here; TimeViewUpdate raises IndexStr.
            set
            {
                this.index = value;
                var rest = index;
                var h = rest / 3600;
                rest %= 3600;

                var m = rest / 60;
                rest %= 60;

                var s = rest;

                this.IndexStr =
                    $"{(h > 9 ? h.ToString() : $"0{h.ToString()}")}:" +
                    $"{(m > 9 ? m.ToString() : $"0{m.ToString()}")}:" +
                    $"{(s > 9 ? s.ToString() : $"0{s.ToString()}")}";
            }
        }
        public string IndexStr { get; set;}
        public DateTime Time { get; set; }

        public string TimeStr => Time.ToString("HH:mm:ss");

        public string DateTimeStr => Time.ToString($"yyyy.MM.dd\nHH:mm:ss");

        public string MAIN { set; get; }
        public string MainUnit { get; set; }

        public string SUB { set; get; }
        public string SubUnit { get; set; }
        public double Diff { set; get; }
        public RecordModel(string main, string mainUnit, string sub = null, string subUnit = null, int digit = 10) : base(null)
        {
            Alarm = "";

            // MAIN stays null when main is empty or not a number, and MainValue is then 0.
            if (!string.IsNullOrEmpty(main) && double.TryParse(main, out MainValue))
            {
                MAIN = main;
            }

            if (!string.IsNullOrEmpty(sub) && double.TryParse(sub, out SubValue))
            {
                SUB = sub;
                // Diff is cut toward zero to steps of 1/digit: main 10, sub 12.37 and digit 10
                // give 23.7, truncated to 23, so 2.3.
                Diff = Math.Truncate((SubValue - MainValue) * digit) / digit;
            }

            MainUnit = mainUnit;
            // An empty or null sub unit falls back to the main unit.
            SubUnit = string.IsNullOrEmpty(subUnit) ? mainUnit : subUnit;
        }

        // AlarmCode
        public string Alarm { set; get; }
        
        public void AlarmCheck()
        {
            Alarm = "O";
            RaisePropertyChanged("Alarm");
        }

        // 데이터 업데이트 (UI Loading 제외)
        public void TimeViewUpdate(DateTime time)
        {
            Time = time;

            this.RaisePropertyChanged("MAIN");
            this.RaisePropertyChanged("SUB");
            this.RaisePropertyChanged("Diff");
            this.RaisePropertyChanged("TimeStr");
            this.RaisePropertyChanged("MainValue");
            this.RaisePropertyChanged("SubValue");
            this.RaisePropertyChanged("MainUnit");
            this.RaisePropertyChanged("SubUnit");
            this.RaisePropertyChanged("Alarm");
            this.RaisePropertyChanged("IndexStr");
        }
    }
}
