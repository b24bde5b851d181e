using System.Collections.Generic;
using System.Linq;
using DorviRen.Models;

namespace DorviRen.Database
{
    // ******************************************************
    // *  Overrides the base helper , 'RefrigerantsDBHelper
    // **********************************************************
    public class RefrigerantsDBHelper
    {
        private SQLite.SQLiteConnection database;
        private object locker;

        /// <summary>
        /// Initializes a new instance of the <see cref="RefrigerantsDBHelper" /> class.
        /// </summary>
        /// <param name="db">The database.</param>
        public RefrigerantsDBHelper(RefrigerantDatabase db)
        {
            database = db.database;
            locker = db.locker;
            // Creates the table in the reference database if it is missing.
            database.CreateTable<RefrigerantTypeModel>();
        }

        // **********************************************************
        // ********  Methods to handle data requests
        // **********************************************************
        /// <summary>Gets the item , by the given index</summary>
        /// <param name="iIndex">The Item index.</param>
        /// <returns>
        ///   <br />
        /// </returns>
        public RefrigerantTypeModel GetItem(int iIndex)
        {
            lock (locker)
            {
                return database.Table<RefrigerantTypeModel>()
                               .FirstOrDefault(x => x.iIndex == iIndex);
            }
        }

        public List<RefrigerantTypeModel> GetAllRefrigerantsList()
        {
            lock (locker)
            {
                return database.Table<RefrigerantTypeModel>()
                               .Select(i => i)
                               .ToList();
            }
        }

        /// <summary>
        /// The favorite flag lives in the reference database, which RefrigerantDatabase recreates
        /// on every start, so favorites come from the bundled file only.
        /// </summary>
        public List<RefrigerantTypeModel> GetFavoriteRefrigerantsList()
        {
            lock (locker)
            {
                return database.Table<RefrigerantTypeModel>()
                               .Where(i => i.bFavorite == true)
                               .ToList();
            }
        }
    }
}
