// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Opens a web page. Here the address is printed and kept in OpenedUris.
    /// </summary>
    public static class Browser
    {
        #region Fields
        private static readonly List<Uri> listOpened = new List<Uri>();
        #endregion

        #region Properties
        /// <summary>
        /// Every address opened so far, oldest first.
        /// </summary>
        public static IReadOnlyList<Uri> OpenedUris
        {
            get
            {
                lock (listOpened)
                {
                    return listOpened.ToArray();
                }
            }
        }
        #endregion

        #region Methods
        public static Task OpenAsync(Uri uri)
        {
            lock (listOpened)
            {
                listOpened.Add(uri);
            }
            Console.WriteLine("Browser: would open " + uri);
            return Task.CompletedTask;
        }
        #endregion
    }
}
