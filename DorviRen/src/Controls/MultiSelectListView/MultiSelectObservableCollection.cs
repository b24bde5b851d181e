using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DorviRen.Controls.MultiSelectListView
{
    /// <summary>
    /// The items of a multi-select list, each wrapped in a SelectableItem that remembers whether
    /// it is ticked.
    /// </summary>
    public class MultiSelectObservableCollection<T> : ObservableCollection<SelectableItem<T>>
    {
        #region Constructors

        public MultiSelectObservableCollection()
        {
        }

        /// <summary>
        /// Keeps the given rows, ticks included.
        /// </summary>
        public MultiSelectObservableCollection(IEnumerable<SelectableItem<T>> items) : base(items)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The items of the ticked rows, in list order.
        /// </summary>
        public IEnumerable<T> SelectedItems
        {
            get
            {
                return this.Where(item => item.IsSelected).Select(item => item.Data);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the item as an unticked row.
        /// </summary>
        public void Add(T item)
        {
            Add(new SelectableItem<T>(item));
        }

        #endregion
    }
}
