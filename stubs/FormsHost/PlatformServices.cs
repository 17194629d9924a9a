// Stand-in for the Xamarin.Forms Android platform services: main thread, timers, sizes, device info, system styles.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// Always false in this stub, so callers never hand work to another thread; on Android this
        /// is true whenever the caller is off the UI thread.
        /// </summary>
        public bool IsInvokeRequired => false;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always light in this stub; on Android the theme follows the system's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        // While the app is still building its first page the main thread is busy: the action runs once that page shows.
        public void BeginInvokeOnMainThread(Action action)
        {
            // In the other case the action runs at once on the calling thread, unlike
            // Xamarin.Forms on Android, which posts it to the UI thread's looper to run later.
            if (Application.Current != null && Application.Current.MainPage == null)
                Forms.Pending.Enqueue(action);
            else
                Forms.RunOnMainThread(action);
        }

        public Ticker CreateTicker() => new TimerTicker();

        // As on a device, the libraries the app references count before their first use (XAML finds xmlns definitions in them).
        public Assembly[] GetAssemblies()
        {
            foreach (var cargado in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var nombre in cargado.GetReferencedAssemblies())
                    try { Assembly.Load(nombre); } catch (Exception) { }
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();

        public void OpenUriAction(Uri uri)
        {
            lock (Forms.OpenedUris)
                Forms.OpenedUris.Add(uri);
            Console.WriteLine($"[OpenUri] {uri}");
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // The callback runs on a thread-pool thread, unlike Android, which runs it on the UI
            // thread; each run rearms the timer for one more interval only when the callback
            // returns true.
            timer = new Timer(_ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Forms.QuitRequested = true;

        /// <summary>
        /// Always an empty size request in this stub; the Android platform measures the view's
        /// native renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
    }

    // The app's private store (Xamarin.Forms keeps its image cache there): a folder under $BRIDELIO_DATA or the user's local data.
    class FolderStore : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Environment.GetEnvironmentVariable("BRIDELIO_DATA") is string dir && dir.Length > 0
            ? dir : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrideLio"), "isolated");

        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    class TimerTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer() => timer = new Timer(_ => SendSignals(16), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    // A 1080x2340 phone at 2.75 pixels per unit, held upright.
    class PhoneInfo : DeviceInfo
    {
        public PhoneInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);

        public override double ScalingFactor => 2.75;
    }

    // Xamarin.Forms asks for these while constructing each Application: the platform's text styles.
    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            if (Application.Current != null)
                Forms.Attach(Application.Current);
            return new ResourceDictionary
            {
                { Device.Styles.TitleStyleKey, TextStyle(NamedSize.Title) },
                { Device.Styles.SubtitleStyleKey, TextStyle(NamedSize.Subtitle) },
                { Device.Styles.BodyStyleKey, TextStyle(NamedSize.Body) },
                { Device.Styles.CaptionStyleKey, TextStyle(NamedSize.Caption) },
                { Device.Styles.ListItemTextStyleKey, TextStyle(NamedSize.Medium) },
                { Device.Styles.ListItemDetailTextStyleKey, TextStyle(NamedSize.Small) },
            };
        }

        static Style TextStyle(NamedSize size)
        {
            return new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) } }
            };
        }
    }
}
