using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using DorviRen.Interfaces;
using DorviRen.Models;

namespace DorviRen.Database
{
    /// <summary>
    /// Uses the connection and lock object of the DorviRenDatabase it is built from. The lock is
    /// reentrant on one thread, so methods here may call each other while holding it.
    /// </summary>
    public class ApplianceInspectionsDBHelper : ISQLiteBase<ApplianceInspectionModel>
    {
        SQLiteConnection database;
        object locker;

        public ApplianceInspectionsDBHelper(DorviRenDatabase db)
        {
            database = db.database;
            locker = db.locker;
            // Creates the table if it is absent. SQLite-net also adds columns for new properties.
            database.CreateTable<ApplianceInspectionModel>();
        }

        /// <summary>
        /// Deletes all items in the SQLite database
        /// </summary>
        public int DeleteAll()
        {
            lock (locker)
            {
                return (database.DeleteAll<ApplianceInspectionModel>());
            }
        }

        /// <summary>
        /// Deletes an item inthe SQLite database based on its primary key value
        /// </summary>
        public int DeleteItem(Guid guidItemID)
        {
            lock (locker)
            {
                return (database.Delete<ApplianceInspectionModel>(guidItemID));
            }
        }

        /// <summary>
        /// Returns a specific item based on its primary key value
        /// </summary>
        public ApplianceInspectionModel GetItem(Guid guidItemID)
        {
            lock (locker)
            {
                return (database.Table<ApplianceInspectionModel>().Where(x => x.guidItemID == guidItemID).FirstOrDefault());
            }
        }

        /// <summary>
        /// Returns all items within the database
        /// </summary>
        public IEnumerable<ApplianceInspectionModel> GetAllItems()
        {
            lock (locker)
            {
                return (from i in database.Table<ApplianceInspectionModel>() select i).ToList();
            }
        }

        /// <summary>
        /// Counts the number of items currently in the database
        /// </summary>
        public int GetItemCount()
        {
            // Loads every row just to count them.
            return (GetAllItems().Count());
        }


        /// <summary>
        /// Used to save a new item in the database
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int SaveUpdateItem(ApplianceInspectionModel item, Action<ApplianceInspectionModel> Updateitem)
        {
            lock (locker)
            {
                // An empty id means a new row. A fresh Guid is assigned, and Updateitem, which may
                // be null, sees it before the insert.
                if (item.guidItemID == Guid.Empty)
                {
                    item.guidItemID = Guid.NewGuid();
                    Updateitem?.Invoke(item);
                    return database.Insert(item);
                }
                else
                {
                    // If a non-empty id matches no row, Update affects 0 rows and the item is
                    // inserted instead. The return is the affected row count either way.
                    var retVal = database.Update(item);
                    if(retVal == 0)
                    {
                        return database.Insert(item);
                    } else
                    {
                        return retVal;
                    }
                }
            }
        }

        public bool AnyApplianceInspectionsForReadingID(Guid guidReadingID)
        {
            lock (locker)
            {
                bool bAnyFoundInSQLite = false;

                if (database.Table<ApplianceInspectionModel>().Count(x => x.guidParentID == guidReadingID) > 0)
                {
                    bAnyFoundInSQLite = true;
                }
                else
                {
                    bAnyFoundInSQLite = false;
                }

                return bAnyFoundInSQLite;
            }
        }

        public List<ApplianceInspectionModel> GetApplianceInspectionsListForGasSafetyRecord(Guid guidGasSafetyRecord)
        {
            lock (locker)
            {
                // iOrderBy is rewritten from collection position on every gas safety record save,
                // so this returns the saved order.
                return database.Table<ApplianceInspectionModel>()
                    .Where(i => i.guidParentID == guidGasSafetyRecord).OrderBy(i => i.iOrderBy).ToList();
            }
        }
        /// <summary>
        /// Deletes all appliance inspections linked to a gas safety record
        /// </summary>
        /// <param name="guidReadingID"></param>
        public void DeleteAllLinkedtoGasSafetyRecordID(Guid guidReadingID)
        {
            lock (locker)
            {
                var list = database.Table<ApplianceInspectionModel>()
                    .Where(i => i.guidParentID == guidReadingID).ToList();
                // DeleteItem takes the same lock again, which is allowed on the thread already
                // holding it.
                foreach (var c in list)
                {
                    DeleteItem(c.guidItemID);
                }
            }
        }
    }
}
