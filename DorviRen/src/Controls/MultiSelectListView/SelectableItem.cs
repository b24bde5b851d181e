using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;

namespace DorviRen.Controls.MultiSelectListView
{
    /// <summary>
    /// One row of a multi-select list: the item and whether it is ticked. A tap on the row's tick
    /// image (TapCommand) toggles it and sends the "SelectableItem-Changed" message.
    /// </summary>
    public class SelectableItem<T> : ObservableObject
    {
        #region Private Variables

        private bool _bIsSelected;

        #endregion

        #region Constructors

        public SelectableItem(T data) : this(data, false)
        {
        }

        public SelectableItem(T data, bool bIsSelected)
        {
            Data = data;
            _bIsSelected = bIsSelected;
            TapCommand = new Command(() =>
            {
                UpdateSelected(!IsSelected);
                Messenger.Default.Send("SelectableItem-Changed");
            });
        }

        #endregion

        #region Public Properties

        public T Data { get; }

        public bool IsSelected
        {
            get
            {
                return _bIsSelected;
            }
        }

        /// <summary>
        /// The ticked or unticked box image for the row.
        /// </summary>
        public ImageSource imagesourceCheckUnCheck
        {
            get
            {
                return ImageSource.FromFile(_bIsSelected ? "checkbox_checked.png" : "checkbox_unchecked.png");
            }
        }

        public ICommand TapCommand { get; }

        #endregion

        #region Public Methods

        public void UpdateSelected(bool bIsSelected)
        {
            if (Set(nameof(IsSelected), ref _bIsSelected, bIsSelected))
            {
                RaisePropertyChanged(nameof(imagesourceCheckUnCheck));
            }
        }

        #endregion
    }
}
