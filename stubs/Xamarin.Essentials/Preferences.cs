// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
namespace Xamarin.Essentials
{
    /// <summary>
    /// App settings by key, kept in preferences.json in the app's data folder.
    /// </summary>
    public static class Preferences
    {
        #region Fields
        private static readonly KeyValueFile fileValues = new KeyValueFile("preferences.json");
        #endregion

        #region Methods
        public static string Get(string key, string defaultValue)
        {
            return fileValues.Get(key) ?? defaultValue;
        }

        /// <summary>
        /// Stores the value; a null value removes the key.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                fileValues.Remove(key);
            }
            else
            {
                fileValues.Set(key, value);
            }
        }

        public static bool ContainsKey(string key)
        {
            return fileValues.Get(key) != null;
        }

        public static void Remove(string key)
        {
            fileValues.Remove(key);
        }
        #endregion
    }
}
