// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Vibrates the phone. Here each request is kept in Requests, and IsVibrating holds until
    /// the time runs out or Cancel is called.
    /// </summary>
    public static class Vibration
    {
        #region Fields
        private static readonly List<TimeSpan> listRequests = new List<TimeSpan>();
        private static DateTime dtEnd = DateTime.MinValue;
        #endregion

        #region Properties
        /// <summary>
        /// The length of every vibration asked for, oldest first.
        /// </summary>
        public static IReadOnlyList<TimeSpan> Requests
        {
            get
            {
                lock (listRequests)
                {
                    return listRequests.ToArray();
                }
            }
        }

        public static bool IsVibrating
        {
            get
            {
                lock (listRequests)
                {
                    return DateTime.UtcNow < dtEnd;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Vibrates for the given number of milliseconds.
        /// </summary>
        public static void Vibrate(double duration)
        {
            TimeSpan tsDuration = TimeSpan.FromMilliseconds(duration);
            lock (listRequests)
            {
                listRequests.Add(tsDuration);
                dtEnd = DateTime.UtcNow + tsDuration;
            }
        }

        public static void Cancel()
        {
            lock (listRequests)
            {
                dtEnd = DateTime.MinValue;
            }
        }
        #endregion
    }
}
