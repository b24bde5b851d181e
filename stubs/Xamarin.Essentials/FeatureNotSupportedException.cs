// Stand-in for the Xamarin.Essentials package (it throws off a phone): only the members DorviRen calls.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Thrown by a feature the device does not have.
    /// </summary>
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }
}
