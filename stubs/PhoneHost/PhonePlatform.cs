// The phone's side of Xamarin.Forms (what Forms.Init does on Android): platform services, the animation ticker,
// the main thread's SynchronizationContext, system resources and the app's isolated storage.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    /// <summary>
    /// Device.PlatformServices of the phone: runtime platform Android, work posted to the main-thread queue.
    /// </summary>
    public class PhonePlatformServices : IPlatformServices
    {
        #region Main thread
        public bool IsInvokeRequired
        {
            get { return !Phone.IsMainThread; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            Phone.Post(action);
        }

        /// <summary>
        /// Like Android's Handler.PostDelayed: the callback runs on the main thread, again each interval while it
        /// answers true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Action actionTick = null;
            actionTick = () =>
            {
                if (callback())
                {
                    Phone.PostAfter(interval, actionTick);
                }
            };
            Phone.PostAfter(interval, actionTick);
        }

        public Ticker CreateTicker()
        {
            return new PhoneTicker();
        }
        #endregion

        #region Device
        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        public OSAppTheme RequestedTheme
        {
            // Always Light here, whatever the machine's setting; Forms on Android follows the
            // system's night mode.
            get { return OSAppTheme.Light; }
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public Color GetNamedColor(string sName)
        {
            return Color.Default;
        }

        /// <summary>
        /// Sizes in device-independent units, as Android's Material text sizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool bUseOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default:
                    return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) ? 18 : 14;
            }
        }

        /// <summary>
        /// No native views here: a control's size comes from its text (about half the font size a character,
        /// wrapped to the width it is given) plus the padding of an Android control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double dWidthConstraint, double dHeightConstraint)
        {
            string sText = null;
            double dFontSize = 14;
            double dPadding = 12;
            switch (view)
            {
                case Label label:
                    sText = Screen.LabelText(label);
                    dFontSize = label.FontSize;
                    dPadding = 0;
                    break;
                case Button button:
                    sText = button.Text;
                    dFontSize = button.FontSize;
                    break;
                case Entry entry:
                    sText = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    dFontSize = entry.FontSize;
                    break;
                case Editor editor:
                    sText = string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text;
                    dFontSize = editor.FontSize;
                    break;
                case Picker picker:
                    sText = picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : picker.Title;
                    dFontSize = picker.FontSize;
                    break;
                default:
                    return new SizeRequest(new Size(40, 40));
            }

            // A Button of 10 characters at font size 14 has padding 12 and asks for 10*14*0.5+24 =
            // 94 by 1*14*1.3+24 = 42.2. Given a width of 50, its 70 of text is over 50-24 = 26, so
            // it wraps to ceil(70/26) = 3 lines and asks for 26+24 = 50 by 3*18.2+24 = 78.6. Its
            // minimum width is 24+14 = 38.
            double dWidth = (sText ?? "").Length * dFontSize * 0.5;
            int iLines = 1;
            if (!double.IsInfinity(dWidthConstraint) && dWidth > dWidthConstraint - 2 * dPadding && dWidthConstraint > 2 * dPadding)
            {
                iLines = (int)Math.Ceiling(dWidth / (dWidthConstraint - 2 * dPadding));
                dWidth = dWidthConstraint - 2 * dPadding;
            }
            Size size = new Size(dWidth + 2 * dPadding, iLines * dFontSize * 1.3 + 2 * dPadding);
            return new SizeRequest(size, new Size(Math.Min(size.Width, 2 * dPadding + dFontSize), size.Height));
        }

        public void OpenUriAction(Uri uri)
        {
            // Only logs the address; Forms on Android starts an activity to view the URI.
            Phone.Log.WriteLine("[phone] open " + uri);
        }

        public void QuitApplication()
        {
            Phone.Log.WriteLine("[phone] the app quit");
            Phone.bQuit = true;
        }
        #endregion

        #region Files and network
        public string GetHash(string sInput)
        {
            using (SHA1 sha = SHA1.Create())
            {
                return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(sInput))).ToLowerInvariant();
            }
        }

        public string GetMD5Hash(string sInput)
        {
            using (MD5 md5 = MD5.Create())
            {
                return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(sInput))).ToLowerInvariant();
            }
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (HttpClient client = new HttpClient())
            {
                byte[] abData = await client.GetByteArrayAsync(uri, cancellationToken);
                return new MemoryStream(abData);
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new PhoneStorage(Path.Combine(Phone.sDataFolder, "isolated"));
        }
        #endregion
    }

    /// <summary>
    /// The animation ticker: a frame every 16 ms on the main-thread queue while animations run.
    /// </summary>
    public class PhoneTicker : Ticker
    {
        private bool bEnabled;

        protected override void EnableTimer()
        {
            if (bEnabled)
            {
                return;
            }
            bEnabled = true;
            Action actionFrame = null;
            actionFrame = () =>
            {
                if (bEnabled)
                {
                    SendSignals();
                    Phone.PostAfter(TimeSpan.FromMilliseconds(16), actionFrame);
                }
            };
            Phone.PostAfter(TimeSpan.FromMilliseconds(16), actionFrame);
        }

        protected override void DisableTimer()
        {
            bEnabled = false;
        }
    }

    /// <summary>
    /// The main thread's context: awaits started there continue through the main-thread queue.
    /// </summary>
    public class PhoneSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback callback, object objState)
        {
            Phone.Post(() => callback(objState));
        }

        public override void Send(SendOrPostCallback callback, object objState)
        {
            if (Phone.IsMainThread)
            {
                callback(objState);
                return;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Exception exception = null;
                Phone.Post(() =>
                {
                    try
                    {
                        callback(objState);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    done.Set();
                });
                done.Wait();
                if (exception != null)
                {
                    throw new TargetInvocationException(exception);
                }
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    /// <summary>
    /// The system's styles and values (Application reads them in its constructor); the phone adds none.
    /// </summary>
    public class PhoneSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // An empty dictionary, so keys of Device.Styles such as TitleStyle resolve to nothing
            // here; Forms on Android fills them with its text styles.
            return new ResourceDictionary();
        }
    }

    /// <summary>
    /// The app's isolated storage: a folder on this machine.
    /// </summary>
    public class PhoneStorage : IIsolatedStorageFile
    {
        private readonly string sFolder;

        public PhoneStorage(string sFolder)
        {
            this.sFolder = sFolder;
            Directory.CreateDirectory(sFolder);
        }

        private string FullPath(string sPath)
        {
            return Path.Combine(sFolder, sPath.TrimStart('/', '\\'));
        }

        public Task CreateDirectoryAsync(string sPath)
        {
            Directory.CreateDirectory(FullPath(sPath));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string sPath)
        {
            return Task.FromResult(Directory.Exists(FullPath(sPath)));
        }

        public Task<bool> GetFileExistsAsync(string sPath)
        {
            return Task.FromResult(File.Exists(FullPath(sPath)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string sPath)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(FullPath(sPath))));
        }

        public Task<Stream> OpenFileAsync(string sPath, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(FullPath(sPath), mode, access));
        }

        public Task<Stream> OpenFileAsync(string sPath, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(FullPath(sPath), mode, access, share));
        }
    }
}
