using System;
using System.Collections.Generic;
using System.Linq;
using DorviRen.Interfaces;
using DorviRen.Resources.Enums;

namespace DorviRen.Database
{
    // ******************************************************
    // *  Overrides the base helper , 'Readings Helper
    // **********************************************************
    public class ReadingsDBHelper : ISQLiteBase<ReadingModel>
    {
        private SQLite.SQLiteConnection database;
        private object locker;

        public ReadingsDBHelper(DorviRenDatabase db)
        {
            database = db.database;
            // Shares the lock with SubReadingsDBHelper, which is why DeleteItem can call it while
            // holding this lock without deadlocking on the same thread.
            locker = db.locker;
            database.CreateTable<ReadingModel>();
        }

        // **********************************************************
        // ********  Methods to handle data requests
        // **********************************************************
        public int DeleteAll()
        {
            lock (locker)
            {
                return database.DeleteAll<ReadingModel>();

            }
        }

            public int DeleteItem(Guid guidItemID)
            {
                lock (locker)
                {
                    // Sub-readings are removed first so none are left pointing at a reading that
                    // no longer exists.
                    App.SubReadingsDB.DeleteAllLinkedtoReadingID(guidItemID);
                    return database.Delete<ReadingModel>(guidItemID);
                }
            }



        /// <summary>For getting a single item, sent in the ID for which one, its SubReadings are added if it has any</summary>
        /// <param name="guidItemID">The item identifier.</param>
        /// <returns></returns>
        public ReadingModel GetItem(Guid guidItemID)
        {
            lock (locker)
            {

            ReadingModel selectedReading = database.Table<ReadingModel>()
                                             .FirstOrDefault(x => x.guidItemID == guidItemID);
            // FirstOrDefault returns null for an unknown ID, and that null is returned as is.
            if (selectedReading != null && selectedReading.iSubReadingCount > 0)
            {
                var SubReadings = new List<SubReadingModel>();
                    SubReadings = database.Table<SubReadingModel>()
                                             .Where(subReading => subReading.guidParentID == guidItemID)
                                             .OrderBy(subReading => subReading.dtDateTimeReadingTaken)
                                             .ToList();
                    // Sub-readings come back oldest first here, unlike
                    // GetSubReadingsListForReadingID, which returns newest first.
                    selectedReading.subReadings = new System.Collections.ObjectModel.ObservableCollection<SubReadingModel>(SubReadings);
            }
            return selectedReading;
            }
        }

        /// <summary>Gets all items</summary>
        /// <returns></returns>
        public IEnumerable<ReadingModel> GetAllItems()
        {
            lock (locker)
            {
                return database.Table<ReadingModel>()
                               .Select(i => i)
                               .ToList();
            }
        }

        public Int32 GetItemCount()
    {
            return GetAllItems().Count();
        }
        

        /// <summary>Saves an update to a ReadingModel or Creates a new Record, then saves its SubReadings</summary>
        /// <param name="item">The item.</param>
        /// <param name="Updateitem">Called with a new record after its ID is assigned, before it is inserted</param>
        /// <returns></returns>
        public int SaveUpdateItem(ReadingModel item, Action<ReadingModel> Updateitem)
        {
            int? result = 0;
            lock (locker)
            {
                // Unlike the pipe sizing helper, no edit time is stamped on save.
                if (item.guidItemID == Guid.Empty)
                {
                    item.guidItemID = Guid.NewGuid();
                    Updateitem(item);
                    result = database.Insert(item);
                }
                else
                {
                    result = database.Update(item);
                }
            }
            // Sub-readings are saved outside the lock, and each one is re-parented to this
            // reading's ID, which may have been newly assigned above.
            foreach (SubReadingModel subReadingModel in item.subReadings)
            {
                subReadingModel.guidParentID = item.guidItemID;
                // A null callback is passed here; only SubReadingsDBHelper tolerates that, because
                // it uses ?.Invoke.
                App.SubReadingsDB.SaveUpdateItem(subReadingModel, null);
            }
            return (Int32)result;
        }

          /// <summary>Checks if there are any associated records for the guidJobID passed in. </summary>
          /// <param name="guidJobID">The Job's GUID ID to check for associations with. </param>
          /// <returns></returns>
          public bool AnyReadingsForJobID(Guid guidJobID)
          {
            lock (locker)
            {
                bool bResultValue = false;

                if (database.Table<ReadingModel>().Count(x => x.guidParentID == guidJobID) > 0)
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

            /// <summary>Gets the readings associted with the jobID passed in</summary>
            /// <param name="guidJobID">The Jobs guid to get readings for. </param>
            /// <returns></returns>
            public List<ReadingModel> GetReadingsListForJobID(Guid guidJobID, String sQueryString = "")
            {
                lock (locker)
                {
                List<ReadingModel> selectedList = new List<ReadingModel>();
                    // Readings are listed newest taken first; the text filter below keeps that
                    // order.
                    selectedList = database.Table<ReadingModel>().Where(i => i.guidParentID == guidJobID)
                                           .OrderByDescending(i => i.dtDateTimeReadingTaken).ToList();

                    // ********************************************************
                    // ********  Filter list text
                    // ********************************************************
                    if (sQueryString != "")
                    {
                    var normalizedQuery = sQueryString?.ToLower() ?? "";

                    selectedList = selectedList.Where(j =>
                                                    j.sReferenceID.ToLowerInvariant().Contains(normalizedQuery)
                                                    || j.deviceType.Description().ToLowerInvariant().Contains(normalizedQuery)
                                                ).ToList();
                    }

                // ***********************************************************************
                // *******  Gathers the subreadings from the database and puts them
                // **** into the subreading collection for each reading associated with Jobs 
                // ***********************************************************************
                for (Int32 n = 0; n < selectedList.Count; n++)
                    {
                        if (selectedList[n].iSubReadingCount > 0)
                        {
                        var SubReadings = new List<SubReadingModel>();
                        var itemID = selectedList[n].guidItemID;
                        SubReadings = database.Table<SubReadingModel>().Where(subReading => subReading.guidParentID == itemID)
                                                         .OrderBy(subReading =>subReading.dtDateTimeReadingTaken)
                                                         .ToList();
                        selectedList[n].subReadings = new System.Collections.ObjectModel.ObservableCollection<SubReadingModel>(SubReadings);
                    }
                }
                return selectedList;
            }
        }

          /// <summary>Checks if there are any associated OPEN records for the guidJobID passed in. </summary>
          /// <param name="guidJobID">The Job's GUID ID to check for associations with. </param>
          /// <returns></returns>
          public bool AnyOpenReadingsForJobID(Guid guidJobID)
          {
            lock (locker)
            {
                bool bResultValue = false;

            // Counts only readings whose closed flag is false; readings of the job that are closed
            // do not count.
            if (database.Table<ReadingModel>().Count(x => x.guidParentID == guidJobID && x.bReadingClosed == false) > 0)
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

        /// <summary>Checks if there are any associated Closed readings for the passed in guidJobID </summary>
        /// <param name="guidJobID">The Unique Job's ID to check for Closed readings of. </param>
        /// <returns></returns>
        public bool AnyClosedReadingsForJobID(Guid guidJobID)
          {
            lock (locker)
            {
                bool bResultValue = false;

                if (database.Table<ReadingModel>().Count(x => x.guidParentID == guidJobID && x.bReadingClosed == true) > 0)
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

    /// <summary>Deletes all reading records for a JobID </summary>
    /// <param name="guidJobID">The Job id to remove all Readings associated. </param>
    public void DeleteAllLinkedtoJobID(Guid guidJobID)
    {
        lock (locker)
        {
                List<ReadingModel> AllAssociatedReadingsList = database.Table<ReadingModel>().Where(i => i.guidParentID == guidJobID).ToList();
                foreach (ReadingModel readingItem in AllAssociatedReadingsList)
                {
                    DeleteItem(readingItem.guidItemID);
                }
            }
        }
    }
}
