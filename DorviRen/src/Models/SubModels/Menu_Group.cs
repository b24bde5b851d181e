/*
 * Holds a bindable collection of popup menu entries, each a title and image source that are set
 * once in its constructor.
 */
using System.Collections.ObjectModel;
using DorviRen.ViewModels;
using DorviRen.Resources.Enums;

namespace DorviRen.Models.SubModels
{
    public class Menu_Group : BaseViewModel
    {
        public ObservableCollection<Menu_PopupModel> Menus { get; set; }

        public Menu_Group() : base(null)
        {
            Menus = new ObservableCollection<Menu_PopupModel>();
        }

        /// <summary>
        /// 새로 읽기 팝업 메뉴 
        /// </summary>
        public void MenuItems_Load()
        {
            var v = App.SelectedReadingType;
        }

        public void ViewUpdate()
        {
            // Raises a change for Menus itself, so bindings re-read the property and pick up a
            // replaced collection.
            RaisePropertyChanged("Menus");            
        }
    }

    public class Menu_PopupModel
    {
        public string Title { get; }
        public string ImageSource { get; }

        public Menu_PopupModel(string title, string imageSource)
        {
            Title = title;
            ImageSource = imageSource;
        }
    }
}
