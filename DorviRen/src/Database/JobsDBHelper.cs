using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using DorviRen.Interfaces;
using DorviRen.Models;

namespace DorviRen.Database
{
    /// <summary>
    /// Uses the DorviRenDatabase connection and lock object. The lock is reentrant on one thread.
    /// </summary>
    public class JobsDBHelper : ISQLiteBase<JobModel>
    {
        SQLiteConnection database;
        object locker;

        public JobsDBHelper(DorviRenDatabase db)
        {
            database = db.database;
            locker = db.locker;
            database.CreateTable<JobModel>();
        }

        /// <summary>
        /// [ISQLiteBase Implementation] Deletes all items in the SQLite database
        /// </summary>
        public int DeleteAll()
        {
            lock (locker)
            {
                return (database.DeleteAll<JobModel>());
            }
        }

        /// <summary>
        /// [ISQLiteBase Implementation] Deletes an item inthe SQLite database based on its primary key value
        /// </summary>
        public int DeleteItem(Guid guidItemID)
        {
            lock (locker)
            {
                // Rows in App.ReadingsDB and App.GasSafetyRecordsDB linked to this job are removed before the job row itself.
                App.ReadingsDB.DeleteAllLinkedtoJobID(guidItemID);
                App.GasSafetyRecordsDB.DeleteAllLinkedtoJobID(guidItemID);
                return (database.Delete<JobModel>(guidItemID));
            }
        }

        /// <summary>
        /// [ISQLiteBase Implementation] Returns a specific item based on its primary key value
        /// </summary>
        public JobModel GetItem(Guid guidItemID)
        {
            lock (locker)
            {
                return (database.Table<JobModel>().Where(x => x.guidItemID == guidItemID).FirstOrDefault());
            }
        }

        /// <summary>
        /// [ISQLiteBase Implementation] Returns all items within the database
        /// </summary>
        public IEnumerable<JobModel> GetAllItems()
        {
            lock (locker)
            {
                return (from i in database.Table<JobModel>() select i).ToList();
            }
        }

        /// <summary>
        /// [ISQLiteBase Implementation] Counts the number of items currently in the database
        /// </summary>
        public int GetItemCount()
        {
            // Loads every job just to count them.
            return (GetAllItems().Count());
        }


        /// <summary>
        /// [ISQLiteBase Implementation] Used to save a new item in the database
        /// </summary>
        public int SaveUpdateItem(JobModel item, Action<JobModel> Updateitem)
        {
            lock (locker)
            {
                // Stamped on every save. Every list query below sorts newest first on it.
                item.dtDateTimeSaved = DateTime.Now;
                if (item.guidItemID == Guid.Empty)
                {
                    item.guidItemID = Guid.NewGuid();
                    // Updateitem is invoked without a null check, so saving a new job needs one.
                    Updateitem.Invoke(item);
                    return database.Insert(item);
                }
                else
                {
                    // An id with no matching row is not inserted here. Update returns 0.
                    return database.Update(item);
                }
            }
        }

        /// <summary>
        /// [JobsDBHelper Implementation] Used to check if there are any open jobs in the database
        /// </summary>
        public bool AnyOpenJobs()
        {
            lock (locker)
            {
                bool bAnyFoundInSQLite = false;

                // Counted in SQL without loading rows.
                if (database.Table<JobModel>().Count(x => x.bJobClosed == false) > 0)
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

        /// <summary>
        /// [JobsDBHelper Implementation] Used to check if there are any closed jobs in the database
        /// </summary>
        public bool AnyClosedJobs()
        {
            lock (locker)
            {
                bool bAnyFoundInSQLite = false;

                if (database.Table<JobModel>().Count(x => x.bJobClosed == true) > 0)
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

        /// <summary>
        /// [JobsDBHelper Implementation] Used to get a list of all open jobs from the database. Used to load Open Jobs Saved List when it opens.
        /// </summary>
        public List<JobModel> GetOpenJobsList(string sQueryString = "")
        {
            lock (locker)
            {
                List<JobModel> OpenJobsList = new List<JobModel>();
                // Filtering happens in memory after the database sort, so the newest-first order
                // is kept.
                OpenJobsList = database.Table<JobModel>().Where(i => i.bJobClosed == false).OrderByDescending(i => i.dtDateTimeSaved).ToList();
                // An empty query skips filtering. A null query passes this test, becomes "" and
                // then matches every job.
                if(sQueryString != "")
                {
                    string normalizedQuery = sQueryString?.ToLower() ?? "";
                    // Matches on job id or customer name, ignoring case. The query is lowered with
                    // the current culture, the fields invariantly.
                    OpenJobsList = OpenJobsList.Where(j => j.sJobID.ToLowerInvariant().Contains(normalizedQuery)
                                    || j.sCustomerName.ToLowerInvariant().Contains(normalizedQuery)).ToList();

                }
                return OpenJobsList;
            }
        }

        /// <summary>
        /// [JobsDBHelper Implementation] Used to get a list of all closed jobs from the database. Used to load Closed Jobs Saved List when it opens.
        /// </summary>
        public List<JobModel> GetClosedJobsList(string sQueryString = "")
        {
            lock (locker)
            {
                List<JobModel> ClosedJobsList = new List<JobModel>();
                // Same ordering and search rules as GetOpenJobsList, for closed jobs.
                ClosedJobsList = database.Table<JobModel>().Where(i => i.bJobClosed == true).OrderByDescending(i => i.dtDateTimeSaved).ToList();
                if (sQueryString != "")
                {
                    string normalizedQuery = sQueryString?.ToLower() ?? "";
                    ClosedJobsList = ClosedJobsList.Where(j => j.sJobID.ToLowerInvariant().Contains(normalizedQuery)
                                  || j.sCustomerName.ToLowerInvariant().Contains(normalizedQuery)).ToList();

                }
                return ClosedJobsList;
            }
        }

        /// <summary>
        /// [JobsDBHelper Implementation] Used to get a list of all jobs from the database.
        /// </summary>
        public List<JobModel> GetJobsList(string sQueryString = "")
        {
            lock (locker)
            {
                List<JobModel> JobsList = new List<JobModel>();
                // Open and closed jobs together, with the same search rules.
                JobsList = database.Table<JobModel>().OrderByDescending(i => i.dtDateTimeSaved).ToList();
                if (sQueryString != "")
                {
                    string normalizedQuery = sQueryString?.ToLower() ?? "";
                    JobsList = JobsList.Where(j => j.sJobID.ToLowerInvariant().Contains(normalizedQuery)
                                  || j.sCustomerName.ToLowerInvariant().Contains(normalizedQuery)).ToList();

                }
                return JobsList;
            }
        }
    }
}
