using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DorviRen.Models;
using Xamarin.Forms;

namespace DorviRen.Database
{
    public class RefrigerantDatabase
    {
        public SQLite.SQLiteConnection database;
        public object locker = new object();
 
        public RefrigerantDatabase()
        {
            // The connection is opened on the fresh copy made by GetDBFileNameAndPath, so any
            // changes made through it are lost on the next start.
            database = new SQLite.SQLiteConnection(GetDBFileNameAndPath());
        }

        public string GetDBFileNameAndPath()
        {
            var sql_DocumentsFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // On iOS the file goes in Library beside Documents, reached by going up one level from
            // Documents.
            var sql_LibraryFolderPath = System.IO.Path.Combine(sql_DocumentsFolderPath, "..", "Library");
            var filename = "Refrigerant.db";

            var dbPath = "";

            if (Device.RuntimePlatform == Device.iOS)
            {
                dbPath = Path.Combine(sql_LibraryFolderPath, filename);
            }
            else
            {
                dbPath = Path.Combine(sql_DocumentsFolderPath, filename);
            }
 
            // * COPIES THE DB FROM THE EMBEDDED RESOURCES IF IT DOESN'T EXIST YET IN THE LOCAL DB FOLDER
            if (File.Exists(dbPath))
            {
                // The bundled reference file is replaced on every construction, so the on-disk
                // copy always matches the one shipped with the app.
                File.Delete(dbPath); // delete the database every time , since it never changes and we always need the updated one
            }

            if (!File.Exists(dbPath))
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                var path = "DorviRen.Resources.Refrigerant.db";
                var stream = assembly.GetManifestResourceStream(path);

                // If the resource name does not match, nothing is written and the returned path
                // points at no file; SQLite will then create an empty database there.
                if (stream != null)
                {
                    using (var file = File.Create(dbPath))
                    {
                        stream.Seek(0, SeekOrigin.Begin);
                        stream.CopyTo(file);
                    }
                }
            }
            return dbPath;
        }


        /// <summary>Looks up the refrigerant info for the given refrigerant name at the given pressure, choosing the table by the refrigerant's number. </summary>
        /// <param name="sRefrigerantName"> The refrigerant name to search for . </param>
        /// <param name="dPressurevalue"> The pressure value to match , rounded to one decimal . </param>
        /// <returns>The first match, or null if none is found or the lookup fails.</returns>
        public RefrigerantInfoModel GetRefrigerantInfo(string sRefrigerantName, double dPressurevalue)
        {
            try
            {
                int iType = 0;
                string sTableToQuery = "All";
                string sPSIG = "--";
                // The pressure is matched as text with one decimal and a point, whatever the phone's
                // culture, so 52.25 becomes "52.2" or "52.3" depending on rounding.
                sPSIG = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F1}", dPressurevalue);

                // **************************************
                // **** Decides where to search from based on the Refrigerant Name 
                // **************************************
                if (sRefrigerantName.Length <= 3 || sRefrigerantName.StartsWith("R13I1"))
                {
                    sTableToQuery = "R1_R99";
                }
                else if (sRefrigerantName.StartsWith("R1233") || sRefrigerantName.StartsWith("R1234"))
                {
                    // These names are not parsed, since their number has four digits; they are
                    // searched in the All table.
                    sTableToQuery = "All";
                }
                else
                {
                    // Takes the three characters after the leading letter, so "R410A" gives 410
                    // and the R300_R499 table; non-digits there throw, and the catch turns that
                    // into null.
                    iType = Convert.ToInt32(sRefrigerantName.Substring(1, 3));

                    if (iType >= 100 && iType <= 199)
                    {
                        sTableToQuery = "R100_R199";
                    }
                    else if (iType >= 200 && iType <= 299)
                    {
                        sTableToQuery = "R200_R299";
                    }
                    else if (iType >= 300 && iType <= 499)
                    {
                        sTableToQuery = "R300_R499";
                    }
                    else
                    {
                        sTableToQuery = "All";
                    }
                }

                // The table name is concatenated into the query but only ever comes from the fixed
                // names above; the user's values go in as parameters.
                string query = "SELECT * FROM [" + sTableToQuery + "] WHERE [sRefrigerantName] = ? AND [dPSIG] = ?";
                RefrigerantInfoModel _RefrigerantInfo = database.FindWithQuery<RefrigerantInfoModel>(query, sRefrigerantName, sPSIG);
                return _RefrigerantInfo;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
