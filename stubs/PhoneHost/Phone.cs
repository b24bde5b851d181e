// The phone (Android) that starts DorviRen: what the missing MainActivity and the page renderers would do.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>
    /// The phone as one global: Xamarin.Forms state is global, so the console and the tests share it (tests run
    /// one at a time). Start() sets the platform up once and makes the calling thread the main thread; the
    /// main thread runs queued work only while it pumps (Pump, RunUntil).
    /// </summary>
    public static class Phone
    {
        #region Settings
        /// <summary>
        /// The screen in device-independent units (a 1080 x 1920 phone at 2.625 pixels a unit).
        /// </summary>
        public static readonly Size ScreenSize = new Size(411, 731);

        /// <summary>
        /// A folder on this machine for what the phone keeps on its storage.
        /// </summary>
        public static string sDataFolder = Environment.GetEnvironmentVariable("PHONEHOST_DATA")
            ?? Path.Combine(Path.GetTempPath(), "PhoneHost");

        /// <summary>
        /// Where the phone writes what it shows: the screen, dialogs, errors.
        /// </summary>
        public static TextWriter Log = Console.Out;

        /// <summary>
        /// Set when the app quits (or the quit command is typed).
        /// </summary>
        public static bool bQuit;
        #endregion

        #region Start
        /// <summary>
        /// What MainActivity does before the app: the phone's storage (the app's documents and data folders)
        /// lies under sDataFolder, and the Android SystemHelper of DorviRen.Droid gets a context whose cache
        /// folder is a folder there.
        /// </summary>
        private static void StartAndroidPart()
        {
            string sHome = Path.Combine(sDataFolder, "home");
            Directory.CreateDirectory(Path.Combine(sHome, "Documents"));
            Environment.SetEnvironmentVariable("HOME", sHome);
            Xamarin.Essentials.FileSystem.DataRoot = sDataFolder;
            double dDensity = 2.625;
            var activity = new Android.App.Activity
            {
                ExternalCacheDir = new Java.IO.File(Path.Combine(sDataFolder, "cache")),
                PackageName = "com.dorviren.app",
                Resources = new Android.Content.Res.Resources(null, new Android.Util.DisplayMetrics
                {
                    WidthPixels = (int)(ScreenSize.Width * dDensity),
                    HeightPixels = (int)(ScreenSize.Height * dDensity),
                    Density = (float)dDensity
                })
            };
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            DorviRen.Droid.DependencyServices.SystemHelper.Init(activity);
            DependencyService.Register<DorviRen.Interfaces.ISystemHelper, DorviRen.Droid.DependencyServices.SystemHelper>();
            StandIns.SwitchLocationProvider();
        }

        private static bool bStarted;
        private static int iMainThreadId;
        private static PhoneSynchronizationContext context;

        /// <summary>
        /// Sets up the platform the first time; every call makes the calling thread the main thread.
        /// </summary>
        public static void Start()
        {
            if (!bStarted)
            {
                context = new PhoneSynchronizationContext();
                Device.PlatformServices = new PhonePlatformServices();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
                Ticker.SetDefault(new PhoneTicker());
                // The installed app package's version, which AppInfo reads from DORVIREN_APP_VERSION: unless that
                // names one, PhoneHost's own (the newest the app's notes name).
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DORVIREN_APP_VERSION")))
                {
                    Environment.SetEnvironmentVariable("DORVIREN_APP_VERSION",
                        typeof(Phone).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion.Split('+')[0]);
                }
                bStarted = true;
            }
            StartAndroidPart();
            iMainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>
        /// What a new process of the app starts with: new view models, an empty messenger, no popups or dialogs,
        /// and none of the choices App keeps for the process (no job chosen).
        /// </summary>
        private static void StartFreshProcess()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Reset();
            typeof(DorviRen.App).GetField("SelectedJobDetails", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DorviRen.Models.JobModel());
            typeof(DorviRen.App).GetField("bScanStartedFromJobManagementPage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            foreach (Type typeViewModel in typeof(DorviRen.ViewModels.ViewModelLocator).GetProperties().Select(property => property.PropertyType))
            {
                typeof(Phone).GetMethod(nameof(RegisterAnew), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .MakeGenericMethod(typeViewModel).Invoke(null, null);
            }
            while (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
            }
            foreach (Acr.UserDialogs.PendingDialog dialog in Acr.UserDialogs.UserDialogs.OpenDialogs)
            {
                dialog.Answer("cancel");
                dialog.Hide();
            }
        }

        /// <summary>
        /// A view model registered in the container again, so that the next app gets a new one.
        /// </summary>
        private static void RegisterAnew<T>() where T : class
        {
            if (GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.IsRegistered<T>())
            {
                GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<T>();
                GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<T>();
            }
        }

        /// <summary>
        /// For a test that starts afresh: drops queued work and timers of the app before, and forgets it.
        /// </summary>
        public static void Reset()
        {
            Start();
            StartFreshProcess();
            lock (listQueue)
            {
                listQueue.Clear();
            }
            Ticker.SetDefault(new PhoneTicker());
            app = null;
            listShown.Clear();
            StandIns.Reset();
            Screen.ClosePickerList();
            Xamarin.Essentials.VersionTracking.ForgetTracking();
            bQuit = false;
        }

        public static bool IsMainThread
        {
            get { return Thread.CurrentThread.ManagedThreadId == iMainThreadId; }
        }
        #endregion

        #region Main thread queue
        private class Work
        {
            public long lDueMs;
            public long lOrder;
            public Action action;
        }

        private static readonly List<Work> listQueue = new List<Work>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static long lOrder;

        /// <summary>
        /// Queues work for the main thread.
        /// </summary>
        public static void Post(Action action)
        {
            PostAfter(TimeSpan.Zero, action);
        }

        /// <summary>
        /// Queues work for the main thread, to run once the time has passed.
        /// </summary>
        public static void PostAfter(TimeSpan delay, Action action)
        {
            lock (listQueue)
            {
                listQueue.Add(new Work { lDueMs = clock.ElapsedMilliseconds + (long)delay.TotalMilliseconds, lOrder = lOrder++, action = action });
                Monitor.PulseAll(listQueue);
            }
        }

        /// <summary>
        /// The next work that is due, waiting for it until lEndMs; null if none is due by then.
        /// </summary>
        private static Work TakeDue(long lEndMs)
        {
            lock (listQueue)
            {
                while (true)
                {
                    Work first = null;
                    foreach (Work work in listQueue)
                    {
                        if (first == null || work.lDueMs < first.lDueMs || (work.lDueMs == first.lDueMs && work.lOrder < first.lOrder))
                        {
                            first = work;
                        }
                    }
                    long lNow = clock.ElapsedMilliseconds;
                    if (first != null && first.lDueMs <= lNow)
                    {
                        listQueue.Remove(first);
                        return first;
                    }
                    long lWaitMs = Math.Min(first?.lDueMs ?? long.MaxValue, lEndMs) - lNow;
                    if (lWaitMs <= 0)
                    {
                        return null;
                    }
                    Monitor.Wait(listQueue, (int)Math.Min(lWaitMs, int.MaxValue));
                }
            }
        }

        /// <summary>
        /// Runs the main thread until bDone answers true (true) or the time is up (false). What the queued work
        /// throws comes out here, as an unhandled exception would end the app on a phone.
        /// </summary>
        public static bool RunUntil(Func<bool> bDone, int iTimeoutMs = 10000)
        {
            Start();
            long lEndMs = clock.ElapsedMilliseconds + iTimeoutMs;
            while (true)
            {
                Refresh();
                StandIns.WatchDialogs();
                StandIns.WatchScreen();
                if (bDone())
                {
                    return true;
                }
                Work work = TakeDue(lEndMs);
                if (work == null)
                {
                    Refresh();
                    StandIns.WatchDialogs();
                    StandIns.WatchScreen();
                    return bDone();
                }
                SynchronizationContext.SetSynchronizationContext(context);
                work.action();
            }
        }

        /// <summary>
        /// Runs the main thread for that many milliseconds.
        /// </summary>
        public static void Pump(int iMs)
        {
            RunUntil(() => false, iMs);
        }
        #endregion

        #region App
        private static Application app;
        private static List<Page> listShown = new List<Page>();
        private static bool bRefreshing;
        private static bool bRefreshAgain;
        private static bool bAsleep;

        public static Application App
        {
            get { return app; }
        }

        /// <summary>
        /// Creates DorviRen's App the way the phone does and starts it. As a new process on the phone would, it
        /// opens the database on the phone's storage (sDataFolder), not the one an app before it kept open.
        /// </summary>
        public static Application CreateApp()
        {
            Start();
            DorviRen.App.Database.ReconnectDatabase();
            return Launch(new DorviRen.App());
        }

        /// <summary>
        /// Starts an app that has been created: OnStart, then the Appearing of what is on the screen. From here on
        /// the phone follows navigation (pushes, pops, modals, tabs, MainPage) as its renderers would.
        /// </summary>
        public static Application Launch(Application application)
        {
            Start();
            app = application;
            bAsleep = false;
            listShown.Clear();
            application.PropertyChanged += OnPropertyChanged;
            application.ModalPushed += (sender, e) => Refresh();
            application.ModalPopped += (sender, e) => Refresh();
            application.DescendantAdded += (sender, e) => Follow(e.Element);
            foreach (Element element in application.Descendants())
            {
                Follow(element);
            }
            application.SendStart();
            Refresh();
            return application;
        }

        private static void Follow(Element element)
        {
            if (element is Page page)
            {
                page.PropertyChanged -= OnPropertyChanged;
                page.PropertyChanged += OnPropertyChanged;
            }
            else if (element is Picker picker)
            {
                picker.FocusChangeRequested -= Screen.OnPickerFocusChangeRequested;
                picker.FocusChangeRequested += Screen.OnPickerFocusChangeRequested;
            }
        }

        private static void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MainPage" || e.PropertyName == "CurrentPage" || e.PropertyName == "Detail" || e.PropertyName == "IsPresented")
            {
                Refresh();
            }
        }

        /// <summary>
        /// The pages on the screen: the top modal (else MainPage) with its current child pages, and the popups.
        /// </summary>
        public static List<Page> ShownPages()
        {
            List<Page> listPages = PagePath();
            listPages.AddRange(StandIns.Popups());
            return listPages;
        }

        /// <summary>
        /// The top modal (else MainPage) and the current child pages down from it, without the popups.
        /// </summary>
        public static List<Page> PagePath()
        {
            List<Page> listPages = new List<Page>();
            if (app == null)
            {
                return listPages;
            }
            IReadOnlyList<Page> listModals = app.MainPage?.Navigation.ModalStack ?? new List<Page>();
            Page page = listModals.Count > 0 ? listModals[listModals.Count - 1] : app.MainPage;
            while (page != null)
            {
                listPages.Add(page);
                page = ChildPage(page);
            }
            return listPages;
        }

        /// <summary>
        /// The child page a container shows: the navigation stack's top, the current tab, the detail.
        /// </summary>
        public static Page ChildPage(Page page)
        {
            switch (page)
            {
                case NavigationPage navigationPage:
                    return navigationPage.CurrentPage;
                case TabbedPage tabbedPage:
                    return tabbedPage.CurrentPage;
                case CarouselPage carouselPage:
                    return carouselPage.CurrentPage;
                case FlyoutPage flyoutPage:
                    return flyoutPage.IsPresented ? flyoutPage.Flyout : flyoutPage.Detail;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sends Disappearing to the pages that left the screen and Appearing to those that came on, and lays
        /// the new ones out on the screen, as the renderers do when pages are attached and detached.
        /// </summary>
        public static void Refresh()
        {
            if (bRefreshing)
            {
                bRefreshAgain = true;
                return;
            }
            bRefreshing = true;
            try
            {
                do
                {
                    bRefreshAgain = false;
                    List<Page> listBefore = listShown;
                    List<Page> listNow = PagePath();
                    listShown = listNow;
                    for (int i = listBefore.Count - 1; i >= 0; i--)
                    {
                        if (!listNow.Contains(listBefore[i]))
                        {
                            listBefore[i].SendDisappearing();
                        }
                    }
                    foreach (Page page in listNow)
                    {
                        if (!listBefore.Contains(page))
                        {
                            page.SendAppearing();
                        }
                    }
                    // Popups send their own Appearing (the popup stand-in does, as Rg's renderer does).
                    Rectangle rectScreen = new Rectangle(Point.Zero, ScreenSize);
                    foreach (Page page in ShownPages().Where(p => p.Bounds != rectScreen))
                    {
                        page.Layout(rectScreen);
                    }
                }
                while (bRefreshAgain);
            }
            finally
            {
                bRefreshing = false;
            }
        }

        /// <summary>
        /// The app goes to the background (home or back on the first page): the Disappearing of what is on the
        /// screen (as Android's renderers send on pause), then OnSleep.
        /// </summary>
        public static void Sleep()
        {
            if (app == null || bAsleep)
            {
                return;
            }
            bAsleep = true;
            for (int i = listShown.Count - 1; i >= 0; i--)
            {
                listShown[i].SendDisappearing();
            }
            app.SendSleep();
        }

        /// <summary>
        /// The app comes back from the background (its icon tapped): OnResume, then the Appearing of what is on the
        /// screen, as the renderers send on resume.
        /// </summary>
        public static void Resume()
        {
            if (app == null || !bAsleep)
            {
                throw new InvalidOperationException("the app is not in the background");
            }
            bAsleep = false;
            app.SendResume();
            foreach (Page page in listShown)
            {
                page.SendAppearing();
            }
        }
        #endregion
    }
}
