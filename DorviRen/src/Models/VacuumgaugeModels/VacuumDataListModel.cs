/*
 * Models vacuum gauge measurement records and what tapping them does. A record starts with a title
 * and start reading, then Stop adds the end reading, elapsed-time text and samples and raises
 * change notifications. A record can also be rebuilt from VacuumRecordSaveModel, whose tick and
 * value arrays run in parallel. Raw readings stay as doubles, and UnitChange rebuilds the display
 * strings from them through the reading view model. VacuumDeviceModel groups one device's records
 * with its graph line.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using GalaSoft.MvvmLight;
using DorviRen.ViewModels;
using System.Windows.Input;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;

namespace DorviRen.Models.VacuumgaugeModels
{
    public class VacuumDataListModel : ViewModelBase
    {
        /// <summary>
        /// Raw numeric readings kept beside the display strings so that UnitChange can convert them
        /// again for the current unit.
        /// </summary>
        public double dStartValue;
        public double dEndValue;
        /// <summary>
        /// Timestamped samples; after the live-start constructor this stays null until Stop assigns
        /// a list.
        /// </summary>
        public List<(DateTime, double)> dValues { get; set; }

        public string Title { get; set; }
        public string StartValue { get; set; }

        public string EndValue { get; set; }

        public string Time { get; set; }

        public bool EndVisible { get; set; }

        public double StartTime { get; set; }
        public string StartTimeStr { get; set; }
        public string EndTimeStr { get; set; }
        public string Unit { get; set; }



        //constructor
        public VacuumDataListModel(string title, string start, double dStart)
        {
            // The start time is stored twice: as an OLE Automation date number, and as text with
            // year.month.day above a 24-hour time.
            StartTime = DateTime.Now.ToOADate();
            StartTimeStr = DateTime.Now.ToString("yyyy.MM.dd\nHH:mm:ss");
            Title = title;
            StartValue = start;
            dStartValue = dStart;
            // The end fields stay hidden until Stop runs.
            EndVisible = false;
        }

        public VacuumDataListModel(VacuumRecordSaveModel save)
        {
            dValues = new List<(DateTime, double)>();
            // Times holds DateTime ticks at the same index as each reading in Values, so Values
            // must be at least as long as Times or indexing throws.
            for (int c = 0; c < save.Times.Length; c++)
            {
                dValues.Add((new DateTime(save.Times[c]), save.Values[c]));
            }
            Title = save.Title;
            Time = save.Time;
            dStartValue = save.StartValue;
            StartTime = save.StartTime;
            StartTimeStr = save.StartTimeStr;
            dEndValue = save.EndValue;
            EndTimeStr = save.EndTimeStr;
            // Display strings and Unit are left unset here; UnitChange fills them from the raw
            // values.
            StartValue = "";
            EndValue = "";
            EndVisible = true;
        }

        public void Stop(string time, string end, double dEnd, List<(DateTime, double)> values)
        {
            EndTimeStr = DateTime.Now.ToString("yyyy.MM.dd tt hh:mm:ss");
            Time = time;
            EndValue = end;
            dEndValue = dEnd;
            dValues = values;
            EndVisible = true;
            // The unit label is the reading view model's display unit at the moment of stopping.
            Unit = App.VMLocator.VacuumgaugeReadingVM.sViewUnit;

            // These are plain auto-properties, so bound views refresh only through the explicit
            // notifications.
            ViewUpdate();
        }

        public void ViewUpdate()
        {
            // StartTimeStr and EndTimeStr are not announced, so later changes to them do not reach
            // an already bound view.
            RaisePropertyChanged("Title");
            RaisePropertyChanged("Time");
            RaisePropertyChanged("Unit");
            RaisePropertyChanged("StartValue");
            RaisePropertyChanged("EndValue");
            RaisePropertyChanged("EndVisible");
        }

        public void UnitChange()
        {
            Unit = App.VMLocator.VacuumgaugeReadingVM.sViewUnit;
            // Both values are converted from the stored doubles, never from the previous strings.
            StartValue = App.VMLocator.VacuumgaugeReadingVM.UnitChange(dStartValue).ToString();
            EndValue = App.VMLocator.VacuumgaugeReadingVM.UnitChange(dEndValue).ToString();
            ViewUpdate();
        }

        public ICommand DeleteCommand
        {
            get
            {
                // A new Command is built on every read, and the record is deleted only if the user
                // confirms the dialog.
                return new Command(async () =>
                {
                    if (await UserDialogs.Instance.ConfirmAsync("Are you sure you want to delete the measurement data " + Title + " ? ", ""))
                    {
                        App.VMLocator.VacuumgaugeReadingVM.DeleteRecord(this);
                    }
                });
            }
        }

        public bool DetailCheck { get; set; }
        public ICommand ViewDetailCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var vm = App.VMLocator.VacuumgaugeReadingVM;
                    // DetailCheck is true only while the detail graph for this record is being
                    // built.
                    DetailCheck = true;
                    vm.VacuumSelectModel = this;
                    // Selects this record and builds a fresh plot model from it before the popup
                    // shows it.
                    vm.DetailGraphModel = new PlotGraphModel(3);
                    vm.DetailGraphModel.DetailGraphInitilize(this);
                    DetailCheck = false;

                    // The detail popup is pushed only when no popup is open, so repeated taps do
                    // not stack pages.
                    if (PopupNavigation.Instance.PopupStack.Count == 0)
                    {
                        await PopupNavigation.Instance.PushAsync(new DorviRen.Pages.Vacuum_gauge_Pages.VacuumgaugeDetailPage());
                    }
                });
            }
        }

    }

    //vacuumgauge 각 디바이스 별
    public class VacuumDeviceModel : ViewModels.BaseViewModel
    {
        /// <summary>
        /// Ties one device list entry to its graph line and its records; the adapter is passed to
        /// the base view model.
        /// </summary>
        public DeviceListItemModel deviceModel { get; set; }

        public OxyPlot.Series.LineSeries GraphLine { get; set; }

        /// <summary>
        /// Starts as an empty list, so records can be added without a null check.
        /// </summary>
        public List<VacuumDataListModel> DataList { get; set; } = new List<VacuumDataListModel>();

        public VacuumDeviceModel(Plugin.BLE.Abstractions.Contracts.IAdapter adapter, DeviceListItemModel device) : base(adapter)
        {
            deviceModel = device;
        }
    }

    //측정기록 데이터 저장용도
    public class VacuumRecordSaveModel
    {
        /// <summary>
        /// Ticks, matched to Values by index and read back with new DateTime(ticks) when a record
        /// is rebuilt.
        /// </summary>
        public long[] Times { get; set; }
        public double[] Values { get; set; }
        public string Title { get; set; }
        public double StartValue { get; set; }
        public double EndValue { get; set; }
        public string Time { get; set; }
        public double StartTime { get; set; }
        public string StartTimeStr { get; set; }
        public string EndTimeStr { get; set; }
    }


}
