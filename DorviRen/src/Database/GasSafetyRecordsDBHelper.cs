/*
 * Stores gas safety records in their own SQLite table and keeps the appliance inspections of each
 * record in step with it through App.ApplianceInspectionsDB. Apart from table creation in the
 * constructor, every call on this helper's connection runs inside a lock on the shared locker
 * object. Saving writes the record row first and then rewrites its inspections with the record's
 * id as parent. Deleting a record, or all records of a job, removes the linked inspections before
 * the record rows. Record lists for a job come back newest edit first, optionally filtered by a
 * search string, with inspections attached in iOrderBy order.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DorviRen.Interfaces;
using DorviRen.Models;
using DorviRen.Resources.Enums;

namespace DorviRen.Database
{
    public class GasSafetyRecordsDBHelper : ISQLiteBase<GasSafetyRecordModel>
    {
        SQLiteConnection database;
        object locker;

        /// <summary>
        /// Creates the GasSafetyRecordModel table if it does not exist yet, so the helper can be
        /// used as soon as it is built.
        /// </summary>
        public GasSafetyRecordsDBHelper(DorviRenDatabase db)
        {
            database = db.database;
            locker = db.locker;
            database.CreateTable<GasSafetyRecordModel>();
        }

        /// <summary>
        /// Deletes all items in the SQLite database
        /// </summary>
        public int DeleteAll()
        {
            // Clears only the record table; appliance inspection rows are left in their own table.
            lock (locker)
            {
                return (database.DeleteAll<GasSafetyRecordModel>());
            }
        }

        /// <summary>
        /// Deletes an item inthe SQLite database based on its primary key value
        /// </summary>
        public int DeleteItem(Guid guidItemID)
        {
            lock (locker)
            {
                // Linked inspections are removed first, while the lock is held, so no inspection
                // is left pointing at a record id that no longer exists.
                App.ApplianceInspectionsDB.DeleteAllLinkedtoGasSafetyRecordID(guidItemID);
                return (database.Delete<GasSafetyRecordModel>(guidItemID));
            }
        }

        /// <summary>
        /// Returns a specific item based on its primary key value
        /// </summary>
        public GasSafetyRecordModel GetItem(Guid guidItemID)
        {
            lock (locker)
            {
                return (database.Table<GasSafetyRecordModel>().Where(x => x.guidItemID == guidItemID).FirstOrDefault());
            }
        }

        /// <summary>
        /// Returns a specific item based on its primary key value
        /// </summary>
        public GasSafetyRecordModel GetItem(Guid guidItemID, bool abIncludeApplianceInspections = false)
        {
            // Loads the record and, when it exists, replaces its applianceInspections with a new
            // collection of its inspections sorted by iOrderBy; a missing id returns null with no
            // child lookup. A call with only an id binds to the one-argument overload above, which
            // loads no children.
            lock (locker)
            {
                var gasSafetyRecord = database.Table<GasSafetyRecordModel>().Where(x => x.guidItemID == guidItemID).FirstOrDefault();
                if(gasSafetyRecord != null)
                {
                    gasSafetyRecord.applianceInspections = new ObservableCollection<ApplianceInspectionModel>(App.ApplianceInspectionsDB.GetApplianceInspectionsListForGasSafetyRecord(guidItemID));
                }
                return (gasSafetyRecord);
            }
        }

        /// <summary>
        /// Returns all items within the database
        /// </summary>
        public IEnumerable<GasSafetyRecordModel> GetAllItems()
        {
            lock (locker)
            {
                return (from i in database.Table<GasSafetyRecordModel>() select i).ToList();
            }
        }

        /// <summary>
        /// Counts the number of items currently in the database
        /// </summary>
        public int GetItemCount()
        {
            // Loads every row into a list just to count it.
            return (GetAllItems().Count());
        }


        /// <summary>
        /// Used to save a new item in the database
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int SaveUpdateItem(GasSafetyRecordModel item, Action<GasSafetyRecordModel> Updateitem)
        {
            int bRetVal = 0;
            lock (locker)
            {
                // Stamped before the insert or update so the saved row carries it;
                // GetGasSafetyRecordsListForJobID sorts on this value, newest first.
                item.dtLastEditedDateTime = DateTime.Now;
                if (item.guidItemID == Guid.Empty)
                {
                    item.guidItemID = Guid.NewGuid();
                    // The callback runs after the new id is assigned and before the insert, so the
                    // caller sees the id the row will be stored under.
                    Updateitem.Invoke(item);
                    bRetVal = database.Insert(item);
                }
                else
                {
                    // An existing id is only updated; if no row has that id, Update returns 0 and
                    // no row is inserted.
                    bRetVal = database.Update(item);
                }
            }

            // Children are saved after the parent so they carry its id, which is new on first
            // save. Their iOrderBy is rewritten to collection position (0, 1, 2…). These saves run
            // outside this helper's lock.
            // Inspections deleted from the record go from the table; the others are written again.
            App.ApplianceInspectionsDB.DeleteAllLinkedtoGasSafetyRecordID(item.guidItemID);
            int iOrderByIncrementor = 0;
            // Since the linked rows were just removed, each child either gets a new id and is
            // inserted, or has a non-empty id whose Update hits 0 rows and is then inserted under
            // that id. Example: three inspections, one with an id and two without, end up as three
            // rows with iOrderBy 0, 1 and 2.
            foreach(ApplianceInspectionModel applianceInspection in item.applianceInspections)
            {
                applianceInspection.guidParentID = item.guidItemID;
                applianceInspection.iOrderBy = iOrderByIncrementor;
                iOrderByIncrementor++;
                App.ApplianceInspectionsDB.SaveUpdateItem(applianceInspection,null);
            }

                // Only the parent's row count is returned; the child save results are not
                // included.
                return bRetVal;
        }

        public bool AnyGasSafetyRecordsForJobID(Guid guidJobID)
        {
            lock (locker)
            {
                bool bAnyFoundInSQLite = false;

                // True when at least one record has this job as parent.
                if (database.Table<GasSafetyRecordModel>().Count(x => x.guidParentID == guidJobID) > 0)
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

        public List<GasSafetyRecordModel> GetGasSafetyRecordsListForJobID(Guid guidJobID, string sQueryString = "")
        {
            lock (locker)
            {
                List<GasSafetyRecordModel> gasSafetyRecordsList = new List<GasSafetyRecordModel>();
                // The table query filters by job and sorts newest edit first; the text search
                // below then runs in memory on that list.
                gasSafetyRecordsList = database.Table<GasSafetyRecordModel>()
                    .Where(i => i.guidParentID == guidJobID).OrderByDescending(i => i.dtLastEditedDateTime).ToList();
                // Only an exact empty string skips the search. A null query enters the block,
                // becomes an empty search string and keeps every record, since any string contains
                // it.
                if ( sQueryString != "")
                {
                    string normalizedQuery = sQueryString?.ToLower() ?? "";
                    // A record is kept if its sRecordID contains the query, or if the lower-cased
                    // Description() text of DEVICETYPE.GASSAFETYRECORD contains it; the second
                    // test does not depend on the record, so a query matching that text keeps all
                    // records. The query is lower-cased with the current culture, the compared
                    // text with the invariant culture.
                    gasSafetyRecordsList = gasSafetyRecordsList.Where(j => j.sRecordID.ToLowerInvariant().Contains(normalizedQuery)
                                                            || DEVICETYPE.GASSAFETYRECORD.Description().ToLowerInvariant().Contains(normalizedQuery)
                                                            ).ToList();

                }
                for(int i = 0; i < gasSafetyRecordsList.Count(); i++)
                {
                    // Inspections are read only for records whose iNumberOfAppliances is above
                    // zero; other records keep the collection they were loaded with.
                    if(gasSafetyRecordsList[i].iNumberOfAppliances > 0)
                    {
                        List<ApplianceInspectionModel> listOfAppliances = new List<ApplianceInspectionModel>();
                        // The id is copied to a local so the table query compares against a plain
                        // captured value.
                        Guid guidItemID = gasSafetyRecordsList[i].guidItemID;
                        listOfAppliances = database.Table<ApplianceInspectionModel>()
                            .Where(applianceInspection => applianceInspection.guidParentID == guidItemID)
                            .OrderBy(applianceInspection => applianceInspection.iOrderBy).ToList();
                        gasSafetyRecordsList[i].applianceInspections = new ObservableCollection<ApplianceInspectionModel>(listOfAppliances);
                    }
                }
                return gasSafetyRecordsList;
            }
        }

        /// <summary>
        /// To use when a job is deleted
        /// </summary>
        /// <param name="guidJobID"></param>
        public void DeleteAllLinkedtoJobID(Guid guidJobID)
        {
            lock(locker)
            {
                // The matches are materialized with ToList before any row is deleted, so the loop
                // does not read the table it is changing.
                var allGasSafetyRecords = database.Table<GasSafetyRecordModel>()
                    .Where(i => i.guidParentID == guidJobID).ToList();

                foreach (var c in allGasSafetyRecords)
                {
                    // Going through DeleteItem means each record's appliance inspections are
                    // deleted as well.
                    DeleteItem(c.guidItemID);
                }


            }
        }

    }
}
