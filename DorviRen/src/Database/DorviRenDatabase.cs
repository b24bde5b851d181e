using System;
using System.IO;
using Xamarin.Forms;

namespace DorviRen.Database
{
    public class DorviRenDatabase
    {
        public SQLite.SQLiteConnection database;
        public object locker = new object();
 
        public DorviRenDatabase()
        {
            ReconnectDatabase();
        }

        ///<summary>Reconnects the database when necessary after performing a restore </summary>
        public void ReconnectDatabase()
        {
            // Close the connection if it exists (need to after a Restore)
            if (database != null)
            {
                database.Close();
                database.Dispose();
                database = null;
            }
            // Helpers copy this connection reference when they are built, so after a reconnect
            // they still hold the closed one unless they are created again.
            database = new SQLite.SQLiteConnection(GetDBFileNameAndPath());
        }


        ///<summary>Sets the database path; for iOS it should reside in the Documents/Library directory, while on Android it uses the Documents directory. See https://developer.xamarin.com/guides/ios/application_fundamentals/backup_strategies/ </summary>
        public string GetDBFileNameAndPath()
        {

            // Unlike the refrigerant database, this file is never replaced here, so user data
            // survives restarts.
            var sql_DocumentsFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            var sql_LibraryFolderPath = System.IO.Path.Combine(sql_DocumentsFolderPath, "..", "Library");

            var filename = "DorviRen.db";

            var dbPath = "";
            if (Device.RuntimePlatform == Device.iOS)
            {
                // iOS, use the DB in the Library folder
                dbPath = Path.Combine(sql_LibraryFolderPath, filename);
            }
            else
            {
                // Other platforms, use the document folder
                dbPath = Path.Combine(sql_DocumentsFolderPath, filename);
            }

            return dbPath;
            
        }
    }
}
