using System;
using System.Collections.Generic;
using System.Linq;
using DorviRen.Interfaces;
using DorviRen.Models.PipeSizingModels;

namespace DorviRen.Database
{
    // ******************************************************
    // *  Overrides the base helper , 'PipeSizing Helper
    // **********************************************************
    public class PipeSizingDBHelper : ISQLiteBase<PipeSizingRecordModel>
    {
        private SQLite.SQLiteConnection database;
        private object locker;

        public PipeSizingDBHelper(DorviRenDatabase db)
        {
            // All helpers built from the same DorviRenDatabase share its connection and lock
            // object, so calls from different helpers are serialized against each other.
            database = db.database;
            locker = db.locker;
            // CreateTable only creates or migrates the table, so constructing this helper more
            // than once keeps existing rows.
            database.CreateTable<PipeSizingRecordModel>();
        }

        // **********************************************************
        // ********  Methods to handle data requests
        // **********************************************************
        public int DeleteAll()
        {
            lock (locker)
            {
                return database.DeleteAll<PipeSizingRecordModel>();
            }
        }

        public int DeleteItem(Guid guidItemID)
        {
            lock (locker)
            {
                // Deletes by primary key only; the appliance inspections that point at this record
                // through guidParentID are left in their own table.
                return database.Delete<PipeSizingRecordModel>(guidItemID);
            }
        }

         public PipeSizingRecordModel GetItem(Guid guidItemID)
         {
             lock (locker)
             {
                return database.Table<PipeSizingRecordModel>().FirstOrDefault(x => x.guidItemID == guidItemID);
             }
         }

        /// <summary>For getting a single item, sent in the ID for which one.</summary>
        /// <param name="guidItemID">The item identifier.</param>
        /// <param name="abIncludeApplianceInspections">Not used when retrieving the item.</param>
        /// <returns></returns>
        public PipeSizingRecordModel GetItem(Guid guidItemID, bool abIncludeApplianceInspections = false)
        {
            lock (locker)
            {
                return database.Table<PipeSizingRecordModel>()
                               .FirstOrDefault(x => x.guidItemID == guidItemID);
            }
        }

        public IEnumerable<PipeSizingRecordModel> GetAllItems()
        {
            lock (locker)
            {
                return database.Table<PipeSizingRecordModel>()
                               .Select(i => i)
                               .ToList();
            }
        }

        public Int32 GetItemCount()
        {
            return GetAllItems().Count();
        }

        /// <summary>Saves an update to a PipeSizingRecordModel or Creates a new Record, then saves its appliance inspections in order</summary>
        /// <param name="item">The item.</param>
        /// <param name="Updateitem">Called with a new record after its ID is assigned, before it is inserted</param>
        /// <returns></returns>
        public int SaveUpdateItem(PipeSizingRecordModel item, Action<PipeSizingRecordModel> Updateitem)
        {
            // Cast to Int32 on return; it starts at 0 so the cast never meets a null.
            int? result = 0;
            lock (locker)
            {
                // The edit time is stamped on every save, and GetPipeSizingRecordsListForJobID
                // sorts by it newest first.
                item.dtLastEditedDateTime = DateTime.Now;
                if (item.guidItemID == Guid.Empty)
                {
                    item.guidItemID = Guid.NewGuid();
                    // The callback must be non-null for a new record, since it is invoked directly
                    // here; an existing record never calls it.
                    Updateitem(item);
                    result = database.Insert(item);
                }
                else
                {
                    result = database.Update(item);
                }
            }

            // Inspections are saved outside the lock, so another thread can read the parent before
            // its inspections are written.
            var iOrderUpdate = 0;
            // Throws if applianceInspections is null, after the parent has already been written.
            foreach (ApplianceInspectionModel applianceInspectionModel in item.applianceInspections)
            {
                applianceInspectionModel.guidParentID = item.guidItemID;
                // Order is rewritten from the collection's current position, so the first
                // inspection always gets 0, the second 1, and so on; this is what
                // GetPipeSizingRecordsListForJobID sorts by.
                applianceInspectionModel.iOrderBy = iOrderUpdate;
                iOrderUpdate += 1;
                App.ApplianceInspectionsDB.SaveUpdateItem(applianceInspectionModel, null);
            }
            return (Int32)result;
        }

        /// <summary>Checks if there are any associated records for the guidJobID passed in. </summary>
        /// <param name="guidJobID">The Job's GUID ID to check for associations with. </param>
        /// <returns></returns>
        public bool AnyPipeSizingRecordsForJobID(Guid guidJobID)
        {
            lock (locker)
            {
                bool bResultValue = false;

                if (database.Table<PipeSizingRecordModel>().Count(x => x.guidParentID == guidJobID) > 0)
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

        /// <summary>Gets the pipe sizing records associated with the jobID passed in, most recently edited first</summary>
        /// <param name="guidJobID">The Jobs guid to get pipe sizing records for. </param>
        /// <returns></returns>
        public List<PipeSizingRecordModel> GetPipeSizingRecordsListForJobID(Guid guidJobID)
        {
            lock (locker)
            {
                List<PipeSizingRecordModel> selectedList = new List<PipeSizingRecordModel>();
                selectedList = database.Table<PipeSizingRecordModel>().Where(i => i.guidParentID == guidJobID)
                               .OrderByDescending(i => i.dtLastEditedDateTime).ToList();
                for (Int32 n = 0; n < selectedList.Count; n++)
                {
                    // Inspections are loaded only when the stored count is above zero, so a record
                    // whose count is 0 keeps whatever collection the model starts with even if
                    // inspection rows exist.
                    if (selectedList[n].iNumberOfAppliances > 0)
                    {
                        var applianceInspections = new List<ApplianceInspectionModel>();
                        // Copied to a local because the query expression cannot translate an
                        // indexed list access into SQL.
                        var itemID = selectedList[n].guidItemID;
                        applianceInspections = database.Table<ApplianceInspectionModel>().Where(applianceInspection => applianceInspection.guidParentID == itemID)
                                                                                         .OrderBy(applianceInspection => applianceInspection.iOrderBy)
                                                                                         .ToList();
                        selectedList[n].applianceInspections = new System.Collections.ObjectModel.ObservableCollection<ApplianceInspectionModel>(applianceInspections);
                    }
                }
                return selectedList;
            }
        }

    /// <summary>Deletes all records for a JobID </summary>
    /// <param name="guidJobID">The Job id to remove all pipe sizing records associated. </param>
    public void DeleteAllLinkedtoJobID(Guid guidJobID)
    {
        lock (locker)
        {
                // The list is read into memory before deleting so the table is not changed while
                // being enumerated; DeleteItem takes the same lock again, which Monitor allows on
                // the same thread.
                List<PipeSizingRecordModel> allAssociatedRecordsList = database.Table<PipeSizingRecordModel>().Where(i => i.guidParentID == guidJobID).ToList();
                foreach (PipeSizingRecordModel item in allAssociatedRecordsList)
                {
                    DeleteItem(item.guidItemID);
                }
            }
        }
    }
}
