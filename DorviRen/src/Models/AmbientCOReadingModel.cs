/*
 * Plain holder that pairs a minute number with a maximum and an average value.
 */
namespace DorviRen.Models
{
    class AmbientCOReadingModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public int iMinute { get; set; }
        public double dMax { get; set; }
        public double dAverage { get; set; }
    }
}
