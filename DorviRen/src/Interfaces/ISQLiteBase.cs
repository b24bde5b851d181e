using System;
using System.Collections.Generic;

namespace DorviRen.Interfaces
{
    /// <summary>
    /// What each table helper in DorviRen.Database offers on its SQLite table: items are found by
    /// their guidItemID primary key.
    /// </summary>
    public interface ISQLiteBase<T>
    {
        #region Items

        /// <summary>
        /// Deletes every row of the table and returns the number deleted.
        /// </summary>
        int DeleteAll();

        /// <summary>
        /// Deletes the row with this key and returns the number deleted.
        /// </summary>
        int DeleteItem(Guid guidItemID);

        /// <summary>
        /// The row with this key, or null.
        /// </summary>
        T GetItem(Guid guidItemID);

        IEnumerable<T> GetAllItems();

        int GetItemCount();

        /// <summary>
        /// Saves the item and returns the number of rows written: an item with no key yet is given
        /// one, handed to Updateitem and inserted; an item with a key is updated.
        /// </summary>
        int SaveUpdateItem(T item, Action<T> Updateitem);

        #endregion
    }
}
