using System;
using System.Collections.Generic;
using System.Linq;
using DorviRen.Interfaces;

namespace DorviRen.Database
{
    // ******************************************************
    // *  Overrides the base helper , 'SubReadings Helper
    // **********************************************************
    public class SubReadingsDBHelper : ISQLiteBase<SubReadingModel>
    {
        private SQLite.SQLiteConnection database;
        private object locker;

        public SubReadingsDBHelper(DorviRenDatabase db)
        {
            database = db.database;
            locker = db.locker;
            database.CreateTable<SubReadingModel>();
        }

        // **********************************************************
        // ********  Methods to handle data requests
        // **********************************************************
        public int DeleteAll()
        {
            lock (locker)
            {
                return database.DeleteAll<SubReadingModel>();

            }
        }

            public int DeleteItem(Guid guidItemID)
            {
            lock (locker)
            {
                return database.Delete<SubReadingModel>(guidItemID);
            }
        }



        /// <summary>For getting a single item, sent in the ID for which one</summary>
        /// <param name="guidItemID">The item identifier.</param>
        /// <returns></returns>
        public SubReadingModel GetItem(Guid guidItemID)
        {
            lock (locker)
            {
                return database.Table<SubReadingModel>()
                                         .FirstOrDefault(x => x.guidItemID == guidItemID);
            }
        }

        /// <summary>Gets all items</summary>
        /// <returns></returns>
        public IEnumerable<SubReadingModel> GetAllItems()
        {
            lock (locker)
            {
                return database.Table<SubReadingModel>()
                               .Select(i => i)
                               .ToList();
            }
        }

        public Int32 GetItemCount()
    {
            return GetAllItems().Count();
        }
        

        /// <summary>Saves an update to a SubReadingModel or Creates a new Record , inserting it when no existing record was updated</summary>
        /// <param name="item">The item.</param>
        /// <param name="Updateitem">Optionally called with a new record after its ID is assigned, before it is inserted</param>
        /// <returns></returns>
        public int SaveUpdateItem(SubReadingModel item, Action<SubReadingModel> Updateitem)
        {
            lock (locker)
            {
                if (item.guidItemID == Guid.Empty)
                {
                    item.guidItemID = Guid.NewGuid();
                    // The callback is optional here; callers such as ReadingsDBHelper pass null.
                    Updateitem?.Invoke(item);
                    return database.Insert(item);
                }
                else
                {
                    // An item that already carries an ID but has no row yet, such as one given an
                    // ID elsewhere, updates zero rows and is then inserted under that same ID.
                    var result = database.Update(item);
                    if(result == 0) {
                        return database.Insert(item);
                    }
                    return result;
                }
            }
        }

          /// <summary>Checks if there are any associated records for the guidReadingID passed in. </summary>
          /// <param name="guidReadingID">The Reading's GUID ID to check for associations with. </param>
          /// <returns></returns>
          public bool AnySubReadingsForReadingID(Guid guidReadingID)
          {
            lock (locker)
            {
                bool bResultValue = false;

                if (database.Table<SubReadingModel>().Count(x => x.guidParentID == guidReadingID) > 0)
                {
                    bResultValue = true;
                }
                else
                {
                    bResultValue = false;
                }
                return bResultValue;
            }
          }

            /// <summary>Gets the SubReadings associted with the readingID passed in</summary>
            /// <param name="guidReadingID">The SubReadings associted with the given reading.. </param>
            /// <returns></returns>
            public List<SubReadingModel> GetSubReadingsListForReadingID(Guid guidReadingID)
            {
                lock (locker)
                {
                    return database.Table<SubReadingModel>().Where(i => i.guidParentID == guidReadingID)
                                   .OrderByDescending(i => i.dtDateTimeReadingTaken).ToList();

                }
        }

    /// <summary>Deletes all SubReading records for a ReadingID </summary>
    /// <param name="guidReadingID">The Reading id to remove all SubReadings associated. </param>
    public void DeleteAllLinkedtoReadingID(Guid guidReadingID)
    {
        lock (locker)
        {
                // Read into a list before deleting so the table is not changed during enumeration.
                List<SubReadingModel> allAssocReadings = database.Table<SubReadingModel>().Where(i => i.guidParentID == guidReadingID).ToList();
                foreach (SubReadingModel readingItem in allAssocReadings)
                {
                    DeleteItem(readingItem.guidItemID);
                }
            }
        }
    }
}
