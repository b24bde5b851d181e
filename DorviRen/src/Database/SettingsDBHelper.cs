using System;
using System.Collections.Generic;
using System.Linq;
using DorviRen.Interfaces;
using DorviRen.Models;

namespace DorviRen.Database
{
    // ******************************************************
    // *  Overrides the base helper , 'SettingsDBHelper'
    // **********************************************************
    public class SettingsDBHelper : ISQLiteBase<SettingsModel>
    {
        private SQLite.SQLiteConnection database;
        private object locker;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsDBHelper" /> class.
        /// </summary>
        /// <param name="db">The database.</param>
        public SettingsDBHelper(DorviRenDatabase db)
        {
            database = db.database;
            locker = db.locker;
            database.CreateTable<SettingsModel>();
        }

        // **********************************************************
        // ********  Methods to handle data requests
        // **********************************************************
        public int DeleteAll()
        {
            lock (locker)
            {
                return database.DeleteAll<SettingsModel>();
            }
        }
        
        public int DeleteItem(Guid guidItemID)
        {
            lock (locker)
            {
                return database.Delete<SettingsModel>(guidItemID);
            }
        }

        public SettingsModel GetItem(Guid guidItemID)
        {
            lock (locker)
            {
                return database.Table<SettingsModel>()
                               .FirstOrDefault(x => x.guidItemID == guidItemID);
            }
        }

        /// <summary>Gets all Settings </summary>
        /// <returns>
        ///   <br />
        /// </returns>
        public IEnumerable<SettingsModel> GetAllItems()
        {
            lock (locker)
            {
                return database.Table<SettingsModel>()
                               .Select(i => i)
                               .ToList();
            }
        }

        /// <summary>Gets the count of all Settings in the database</summary>
        /// <returns></returns>
        public Int32 GetItemCount()
        {
            return GetAllItems().Count();
        }

        /// <summary>This gets the single SettingsModel for the systems settings and selection options </summary>
        /// <returns></returns>
        public SettingsModel LoadSettings()
        {
            // Counting loads every row first; with no rows a new unsaved model is returned, and it
            // gets an ID only when it is saved.
            if (GetItemCount() == 0)
            {
                // **********************************************
                // ***** Just send an empty settings model with default values back
                // **********************************************
                return new SettingsModel();
            }
            else
            {
                lock (locker)
                {
                    // Only the first row is used as the settings record, so any extra rows are
                    // ignored.
                    return database.Table<SettingsModel>()
                                   .FirstOrDefault();
                }
            }
        }

        /// <summary>Saves the item to the database</summary>
        /// <param name="item">The record , 'SettingsModel.'</param>
        /// <param name="UpdateItem">Called with a new record after its ID is assigned, before it is inserted</param>
        /// <returns>
        ///   <br />
        /// </returns>
        public int SaveUpdateItem(SettingsModel item, Action<SettingsModel> UpdateItem)
        {
            lock (locker)
            {
                if (item.guidItemID == Guid.Empty)
                {
                    item.guidItemID = Guid.NewGuid();
                    // The callback must be non-null for a new record, since it is invoked without
                    // a null check.
                    UpdateItem.Invoke(item);
                    return database.Insert(item);
                }
                else
                {
                    return database.Update(item);
                }
            }
        }
    }
}
