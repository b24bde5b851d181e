// Stand-in for the Xamarin.Essentials package (it throws off a phone): storage behind
// Preferences and SecureStorage.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Text values by key, kept in a JSON file in the app's data folder. The file is read on each
    /// call, so a changed data folder takes effect at once.
    /// </summary>
    internal sealed class KeyValueFile
    {
        #region Fields
        private readonly object oLock = new object();
        private readonly string sFileName;
        #endregion

        #region Constructor
        internal KeyValueFile(string sFileName)
        {
            this.sFileName = sFileName;
        }
        #endregion

        #region Methods
        internal string Get(string sKey)
        {
            lock (oLock)
            {
                return Load().TryGetValue(sKey, out string sValue) ? sValue : null;
            }
        }

        internal void Set(string sKey, string sValue)
        {
            lock (oLock)
            {
                Dictionary<string, string> dictValues = Load();
                dictValues[sKey] = sValue;
                Save(dictValues);
            }
        }

        internal bool Remove(string sKey)
        {
            lock (oLock)
            {
                Dictionary<string, string> dictValues = Load();
                bool bRemoved = dictValues.Remove(sKey);
                Save(dictValues);
                return bRemoved;
            }
        }

        private string GetPath()
        {
            return Path.Combine(FileSystem.AppDataDirectory, sFileName);
        }

        private Dictionary<string, string> Load()
        {
            string sFile = GetPath();
            if (!File.Exists(sFile))
            {
                return new Dictionary<string, string>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(sFile)) ?? new Dictionary<string, string>();
        }

        private void Save(Dictionary<string, string> dictValues)
        {
            File.WriteAllText(GetPath(), JsonConvert.SerializeObject(dictValues, Formatting.Indented));
        }
        #endregion
    }
}
