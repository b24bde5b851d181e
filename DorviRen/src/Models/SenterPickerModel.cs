using System.Collections.ObjectModel;
using DorviRen.ViewModels;
using Plugin.BLE.Abstractions.Contracts;

namespace DorviRen.Models
{
    /// <summary>
    /// 設定播報時間
    /// </summary>
    public class SenterPickerModel : AutoBaseViewModel
    {
        #region
        /// <summary>
        /// 小時
        /// </summary>
        int hour;
        /// <summary>
        /// 分鐘數
        /// </summary>
        int minute;
        /// <summary>
        /// 秒數
        /// </summary>
        int second;
        /// <summary>
        /// 小時下拉欄
        /// </summary>
        ObservableCollection<int> hours;
        /// <summary>
        /// 分鐘數下拉欄
        /// </summary>
        ObservableCollection<int> minutes;
        /// <summary>
        /// 秒數下拉欄
        /// </summary>
        ObservableCollection<int> seconds;
        #endregion
        /// <summary>
        /// 小時
        /// </summary>
        public int Hour { get => hour; set => this.AutoSetProperty(ref hour, value); }
        /// <summary>
        /// 分鐘
        /// </summary>
        public int Minute { get => minute; set => this.AutoSetProperty(ref minute, value); }
        /// <summary>
        /// 秒數
        /// </summary>
        public int Second { get => second; set => this.AutoSetProperty(ref second, value); }
        /// <summary>
        /// 隱藏小時
        /// </summary>
        public bool Hour_Visible { get; }
        /// <summary>
        /// 隱藏分鐘
        /// </summary>   
        public bool Minute_Visible { get; }
        /// <summary>
        /// 隱藏秒數
        /// </summary>
        public bool Second_Visible { get; }
        /// <summary>
        /// 小時下拉欄
        /// </summary>
        public ObservableCollection<int> Hours { get => hours; set => this.AutoSetProperty(ref hours, value); }
        /// <summary>
        /// 分鐘
        /// </summary>
        public ObservableCollection<int> Minutes { get => minutes; set => this.AutoSetProperty(ref minutes, value); }
        /// <summary>
        /// 秒數
        /// </summary>
        public ObservableCollection<int> Seconds { get => seconds; set => this.AutoSetProperty(ref seconds, value); }

        /// <summary>
        /// 傳入布林值來顯示UI
        /// </summary>
        /// <param name="hour">小時</param>
        /// <param name="minute">分鐘</param>
        /// <param name="second">秒數</param>
        /// <param name="totalsecond">總秒數</param>
        public SenterPickerModel(bool hour = true, bool minute = true, bool second = true, int totalsecond = 0) : base(null)
        {
            // The visibility flags are read-only and fixed at construction.
            Hour_Visible = hour;
            Minute_Visible = minute;
            Second_Visible = second;

            Hours = new ObservableCollection<int>();
            Minutes = new ObservableCollection<int>();
            Seconds = new ObservableCollection<int>();

            //將秒數60 分鐘數60 小時24 加到陣列
            for (int i = 0; i < 60; i++)
            {
                if (i < 24)
                    Hours.Add(i);

                Minutes.Add(i);
                Seconds.Add(i);
            }

            //如果總秒數==0不做動作
            if (totalsecond != 0)
                //總秒數大於1小時以上如果總秒數小於30秒 設定 0:1:0 若總秒數大於等於30秒 按照轉換公式轉換成時分秒
                Initilize(totalsecond);
        }

        /// <summary>
        /// 總秒數大於1小時以上如果總秒數小於30秒 設定 0:1:0 若總秒數大於等於30秒 按照轉換公式轉換成時分秒
        /// </summary>
        /// <param name="TotalSecond">總秒數</param>
        public void Initilize(int TotalSecond)
        {
            //若總秒數小於30秒
            if (TotalSecond < 30)
            {
                //設定回歸到最小值
                Hour = 0;
                Minute = 1;
                Second = 0;
            }
            else
            {
                //取得小時數值
                Hour = TotalSecond / 3600;
                //扣除小時後求得分鐘
                TotalSecond %= 3600;
                //取得分鐘數值
                Minute = TotalSecond / 60;
                //扣除分鐘求得秒數
                TotalSecond %= 60;
                //取得秒數數值
                Second = TotalSecond;
            }
        }

        /// <summary>
        /// 總秒數轉換成小時值
        /// </summary>
        public int ToHour()
        {
            return Hour;
        }

        /// <summary>
        /// 總秒數轉換成分鐘值
        /// </summary>
        public int ToMinute()
        {
            // Whole minutes with seconds dropped, for example 1:2:5 gives 62.
            return (Hour * 60) + Minute;
        }

        /// <summary>
        /// 總秒數轉換成秒值
        /// </summary>
        public int ToSecond()
        {
            // For example, 1:2:5 gives 3725.
            return (Hour * 3600) + (Minute * 60) + Second;
        }

        /// <summary>
        /// 將總秒數轉換成時 : 分 : 秒
        /// </summary>
        public string ToTimeString()
        {
            // Pads each part to two digits, for example "01 : 02 : 05".
            var HH = (Hour == 0) ? "00" : (Hour < 10) ? $"0{Hour}" : $"{Hour}";
            var MM = (Minute == 0) ? "00" : (Minute < 10) ? $"0{Minute}" : $"{Minute}";
            var SS = (Second == 0) ? "00" : (Second < 10) ? $"0{Second}" : $"{Second}";

            return HH + " : " + MM + " : " + SS;
        }
    }
}
