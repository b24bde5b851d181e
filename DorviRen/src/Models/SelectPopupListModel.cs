/*
 * Holds a title and up to five string values for one popup list entry. The title and first value
 * are required; the rest default to null.
 */
using GalaSoft.MvvmLight;
using DorviRen.ViewModels;

namespace DorviRen.Models
{
    public class SelectPopupListModel
    {
        public string Title { set; get; }
        public string Value1 { set; get; }
        public string Value2 { set; get; }
        public string Value3 { set; get; }
        public string Value4 { set; get; }
        public string Value5 { set; get; }
        public SelectPopupListModel(string title, string value1, string value2 = null, string value3 = null, string value4 = null, string value5 = null)
        {
            Title = title;
            Value1 = value1;
            Value2 = value2;
            Value3 = value3;
            Value4 = value4;
            Value5 = value5;
        }
    }
}
