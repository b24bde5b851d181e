// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Secrets by key (sign-in tokens), kept in securestorage.json in the app's data folder.
    /// </summary>
    public static class SecureStorage
    {
        #region Fields
        private static readonly KeyValueFile fileValues = new KeyValueFile("securestorage.json");
        #endregion

        #region Methods
        /// <summary>
        /// The stored value, or null when there is none.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(fileValues.Get(key));
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            fileValues.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            return fileValues.Remove(key);
        }
        #endregion
    }
}
