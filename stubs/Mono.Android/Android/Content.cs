// Stand-in for Android.Content (Context, Intent) and Android.App.Activity of Mono.Android: a context whose cache
// folder is a folder on this machine.
using System.Collections.Generic;
using Android.Locations;

namespace Android.Content
{
    /// <summary>
    /// The app's context. The host sets ExternalCacheDir to a folder on this machine and Resources to the screen it
    /// plays; location providers are switched on through the LocationManager that GetSystemService gives.
    /// </summary>
    public class Context
    {
        #region Constants
        public const string LocationService = "location";
        #endregion

        #region Fields
        Java.IO.File oExternalCacheDir;
        Context oApplicationContext;
        readonly LocationManager oLocationManager = new LocationManager();
        #endregion

        #region Constructors
        public Context()
        {
            Resources = new Res.Resources(null, new Util.DisplayMetrics());
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The cache folder; like Android, reading it creates the folder if it is missing. Null until the host sets
        /// it (external storage unavailable).
        /// </summary>
        public virtual Java.IO.File ExternalCacheDir
        {
            get
            {
                if (oExternalCacheDir != null)
                {
                    System.IO.Directory.CreateDirectory(oExternalCacheDir.ToString());
                }
                return oExternalCacheDir;
            }
            set
            {
                oExternalCacheDir = value;
            }
        }

        public virtual Res.Resources Resources { get; set; }

        public virtual string PackageName { get; set; }

        /// <summary>
        /// The application's context; this context itself unless the host sets another.
        /// </summary>
        public virtual Context ApplicationContext
        {
            get
            {
                return oApplicationContext ?? this;
            }
            set
            {
                oApplicationContext = value;
            }
        }

        /// <summary>
        /// The intents passed to StartActivity, oldest first (the screens the app asked the phone to open).
        /// </summary>
        public List<Intent> StartedIntents { get; } = new List<Intent>();
        #endregion

        #region Public Methods
        /// <summary>
        /// Gives the location manager for LocationService; this stand-in offers no other service (null).
        /// </summary>
        public virtual object GetSystemService(string name)
        {
            return name == LocationService ? oLocationManager : null;
        }

        public virtual void StartActivity(Intent intent)
        {
            StartedIntents.Add(intent);
        }
        #endregion
    }

    /// <summary>
    /// A request to open a screen, named by its action.
    /// </summary>
    public class Intent
    {
        #region Constructors
        public Intent(string action)
        {
            Action = action;
        }
        #endregion

        #region Public Properties
        public string Action { get; }
        #endregion
    }
}

namespace Android.App
{
    /// <summary>
    /// The activity on screen; a context like any other here.
    /// </summary>
    public class Activity : Content.Context
    {
    }
}
