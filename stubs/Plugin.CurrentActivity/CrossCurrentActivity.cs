// Stand-in for the Plugin.CurrentActivity package: the activity on screen, which the host sets.
using Android.App;

namespace Plugin.CurrentActivity
{
    /// <summary>
    /// Knows the activity on screen.
    /// </summary>
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        #region Fields
        static readonly ICurrentActivity oCurrent = new CurrentActivityImplementation();
        #endregion

        #region Public Properties
        /// <summary>
        /// The one instance; the host sets its Activity when the activity starts.
        /// </summary>
        public static ICurrentActivity Current
        {
            get { return oCurrent; }
        }
        #endregion
    }

    /// <summary>
    /// Holds the activity the host set.
    /// </summary>
    public class CurrentActivityImplementation : ICurrentActivity
    {
        #region Public Properties
        public Activity Activity { get; set; }
        #endregion
    }
}
