// Stand-in for MAUI's Android host (Microsoft.Maui.MauiApplication and MauiAppCompatActivity from
// the net-android build of Microsoft.Maui.Core): as on Android, OnCreate builds the app, sets the
// dispatcher and installs the device's implementations of the Essentials the app calls; the
// activity creates the app's window.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using AndroidIntent = Android.Content.Intent;
using AndroidUri = Android.Net.Uri;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : global::Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public IServiceProvider Services { get; private set; }
        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            // Un arranque es un proceso nuevo: los temporizadores de la corrida anterior terminan.
            DeviceDispatcher.StopTimers();
            DispatcherProvider.SetCurrent(DeviceDispatcher.Provider);
            DeviceEssentials.Install(GetType().Assembly);
            Microsoft.Maui.Controls.DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, DeviceFontSizes>();
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
            // Como en Android, la aplicación recibe su handler con el contexto raíz: de él sacan
            // las vistas sin handler propio el administrador de animaciones (FadeTo, ScaleTo).
            Application.Handler = new ApplicationHost(new MauiContext(Services));
            base.OnCreate();
        }
    }

    /// <summary>The application's handler: only carries the root MauiContext.</summary>
    sealed class ApplicationHost : Microsoft.Maui.Handlers.ElementHandler<IApplication, object>
    {
        public ApplicationHost(IMauiContext context) : base(new PropertyMapper<IApplication>()) => SetMauiContext(context);

        protected override object CreatePlatformElement() => new object();
    }

    public class MauiAppCompatActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var platformApplication = IPlatformApplication.Current;
            var window = platformApplication.Application.CreateWindow(new ActivationState(new MauiContext(platformApplication.Services)));
            window.Created();
            window.Activated();
        }
    }

    /// <summary>Android's sizes, in sp, for the named font sizes the XAML uses.</summary>
    sealed class DeviceFontSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
    {
        public double GetNamedSize(Microsoft.Maui.Controls.NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            Microsoft.Maui.Controls.NamedSize.Micro => 10,
            Microsoft.Maui.Controls.NamedSize.Small => 14,
            Microsoft.Maui.Controls.NamedSize.Medium => 17,
            Microsoft.Maui.Controls.NamedSize.Large => 22,
            Microsoft.Maui.Controls.NamedSize.Body => 16,
            Microsoft.Maui.Controls.NamedSize.Header => 96,
            Microsoft.Maui.Controls.NamedSize.Title => 24,
            Microsoft.Maui.Controls.NamedSize.Subtitle => 16,
            Microsoft.Maui.Controls.NamedSize.Caption => 12,
            _ => 14,
        };
    }

    /// <summary>Runs dispatched work on the device's main thread, in order; its timers tick there.</summary>
    sealed class DeviceDispatcher : IDispatcher, IDispatcherProvider
    {
        public static readonly DeviceDispatcher Provider = new();

        public bool IsDispatchRequired => !AndroidHost.IsMainThread;

        /// <summary>
        /// MAUI's Android provider returns null on a thread that has no Looper; this one hands the
        /// same dispatcher to every thread, and Dispatch posts to the main thread from anywhere.
        /// </summary>
        public IDispatcher GetForCurrentThread() => this;

        public bool Dispatch(Action action)
        {
            AndroidHost.Post(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => AndroidHost.Post(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new Timer();

        static readonly List<Timer> Timers = new();

        public static void StopTimers()
        {
            lock (Timers)
                foreach (var timer in Timers.ToArray())
                    timer.Stop();
        }

        sealed class Timer : IDispatcherTimer
        {
            System.Threading.Timer _timer;

            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning => _timer != null;

            public event EventHandler Tick;

            public void Start()
            {
                Stop();
                lock (Timers)
                    Timers.Add(this);
                _timer = new System.Threading.Timer(_ => AndroidHost.Post(() =>
                {
                    if (!IsRunning)
                        return;
                    if (!IsRepeating)
                        Stop();
                    Tick?.Invoke(this, EventArgs.Empty);
                }), null, Interval, IsRepeating ? Interval : System.Threading.Timeout.InfiniteTimeSpan);
            }

            public void Stop()
            {
                Interlocked.Exchange(ref _timer, null)?.Dispose();
                lock (Timers)
                    Timers.Remove(this);
            }
        }
    }

    /// <summary>The device's implementations of the Essentials the app calls, installed through
    /// their internal SetDefault/SetCurrent as MAUI's Android build does at start.</summary>
    static class DeviceEssentials
    {
        public static void Install(Assembly app)
        {
            Set(typeof(Preferences), "SetDefault", new DevicePreferences());
            Set(typeof(Browser), "SetDefault", new DeviceBrowser());
            Set(typeof(Launcher), "SetDefault", new DeviceLauncher());
            Set(typeof(Map), "SetDefault", new DeviceMap());
            Set(typeof(FileSystem), "SetCurrent", new DeviceFileSystem());
            Set(typeof(AppInfo), "SetCurrent", new DeviceAppInfo(app));
            Set(typeof(DeviceInfo), "SetCurrent", new DeviceDeviceInfo());
            Set(typeof(MediaPicker), "SetDefault", new DeviceMediaPicker());
            Set(typeof(Geolocation), "SetDefault", new DeviceGeolocation());
        }

        static void Set(Type essential, string method, object implementation) =>
            essential.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { implementation });
    }

    /// <summary>Preferences kept in a JSON file in the device's data folder, one section per shared name.</summary>
    sealed class DevicePreferences : IPreferences
    {
        static readonly object Lock = new();

        static string FilePath => Path.Combine(AndroidHost.DataDirectory, "shared_prefs", "preferences.json");

        static Dictionary<string, Dictionary<string, string>> Load() =>
            File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(FilePath))
                : new();

        static void Change(string sharedName, Action<Dictionary<string, string>> change)
        {
            lock (Lock)
            {
                var all = Load();
                var name = sharedName ?? string.Empty;
                if (!all.TryGetValue(name, out var section))
                    all[name] = section = new();
                change(section);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
            }
        }

        static string Read(string key, string sharedName)
        {
            lock (Lock)
                return Load().TryGetValue(sharedName ?? string.Empty, out var section) && section.TryGetValue(key, out var value) ? value : null;
        }

        public bool ContainsKey(string key, string sharedName = null) => Read(key, sharedName) != null;

        public void Remove(string key, string sharedName = null) => Change(sharedName, s => s.Remove(key));

        public void Clear(string sharedName = null) => Change(sharedName, s => s.Clear());

        public void Set<T>(string key, T value, string sharedName = null)
        {
            string text = value switch
            {
                null => null,
                DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                _ => Convert.ToString(value, CultureInfo.InvariantCulture),
            };
            // As on Android, setting null removes the key.
            Change(sharedName, s =>
            {
                if (text == null)
                    s.Remove(key);
                else
                    s[key] = text;
            });
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            var text = Read(key, sharedName);
            if (text == null)
                return defaultValue;
            object value = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
                : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture)
                : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            return (T)value;
        }
    }

    sealed class DeviceBrowser : IBrowser
    {
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            AndroidHost.Open(uri.OriginalString, "browser");
            return Task.FromResult(true);
        }
    }

    /// <summary>Opens an address through the app that handles it, as Android's launcher does: an
    /// address nobody handles throws ActivityNotFoundException.</summary>
    sealed class DeviceLauncher : ILauncher
    {
        static AndroidIntent View(Uri uri) => new(AndroidIntent.ActionView, AndroidUri.Parse(uri.OriginalString));

        public Task<bool> CanOpenAsync(Uri uri) =>
            Task.FromResult(AndroidHost.IsWebAddress(uri.OriginalString)
                || global::Android.App.Application.Context.PackageManager.QueryIntentActivities(View(uri), 0).Count > 0);

        public Task<bool> OpenAsync(Uri uri)
        {
            var intent = View(uri);
            intent.AddFlags(global::Android.Content.ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            AndroidHost.Open(request.File.FullPath, "viewer");
            return Task.FromResult(true);
        }

        public async Task<bool> TryOpenAsync(Uri uri) => await CanOpenAsync(uri) && await OpenAsync(uri);
    }

    sealed class DeviceMap : IMap
    {
        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            var target = FormattableString.Invariant($"geo:{latitude},{longitude}?q={latitude},{longitude}");
            if (!string.IsNullOrWhiteSpace(options?.Name))
                target += "(" + Uri.EscapeDataString(options.Name) + ")";
            AndroidHost.Open(target, "maps");
            return Task.CompletedTask;
        }

        public Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            var address = string.Join(" ", placemark.Thoroughfare, placemark.Locality, placemark.AdminArea, placemark.CountryName).Trim();
            AndroidHost.Open("geo:0,0?q=" + Uri.EscapeDataString(address), "maps");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always reports true; MAUI's version returns false when no installed app can open the geo
        /// address.
        /// </summary>
        public async Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            await OpenAsync(latitude, longitude, options);
            return true;
        }

        public async Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            await OpenAsync(placemark, options);
            return true;
        }
    }

    sealed class DeviceFileSystem : IFileSystem
    {
        static string Folder(string name) => Directory.CreateDirectory(Path.Combine(AndroidHost.DataDirectory, name)).FullName;

        public string CacheDirectory => Folder("cache");
        public string AppDataDirectory => Folder("files");

        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AndroidHost.AssetsDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(AndroidHost.AssetsDirectory, filename)));
    }

    sealed class DeviceAppInfo : IAppInfo
    {
        readonly AssemblyName _app;

        public DeviceAppInfo(Assembly app)
        {
            _app = app.GetName();
        }

        public string PackageName => _app.Name;
        public string Name => _app.Name;
        public Version Version => _app.Version ?? new Version(1, 0);
        public string VersionString => Version.ToString(Version.Build > 0 ? 3 : 2);
        public string BuildString => Math.Max(Version.Revision, 1).ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// MAUI reads the current night-mode configuration; this gives Light only when AppCompat's
        /// default night mode is forced off and Unspecified otherwise, and the layout direction is
        /// always left to right.
        /// </summary>
        public AppTheme RequestedTheme => AppCompatDelegate.DefaultNightMode == AppCompatDelegate.ModeNightNo ? AppTheme.Light : AppTheme.Unspecified;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        public void ShowSettingsUI() => AndroidHost.Open("package:" + PackageName, "settings");
    }

    /// <summary>
    /// Fixed answers, unlike MAUI, which reads the model, maker, name and release from the device's
    /// build information.
    /// </summary>
    sealed class DeviceDeviceInfo : IDeviceInfo
    {
        public string Model => "Android stand-in";
        public string Manufacturer => "AndroidHost";
        public string Name => "Android stand-in";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    /// <summary>The user picks AndroidHost.PickedFile, or cancels when it is null.</summary>
    sealed class DeviceMediaPicker : IMediaPicker
    {
        static FileResult Picked() => AndroidHost.PickedFile == null ? null : new FileResult(AndroidHost.PickedFile);

        /// <summary>
        /// MAUI reports capture as supported when the device has a camera; here capture is never
        /// supported, both capture calls throw, and photo and video picks return the same file.
        /// </summary>
        public bool IsCaptureSupported => false;

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Picked());
        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult(Picked());
        public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => Task.FromResult(Picked() is { } file ? new List<FileResult> { file } : new List<FileResult>());
        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => PickPhotosAsync(options);
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => throw new FeatureNotSupportedException();
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => throw new FeatureNotSupportedException();
    }

    /// <summary>The device is at AndroidHost.Location.</summary>
    sealed class DeviceGeolocation : IGeolocation
    {
        public bool IsListeningForeground => false;
        /// <summary>
        /// MAUI checks that a location provider is on; here location is always enabled, the request
        /// and token are ignored, foreground listening throws, and the two events are never raised.
        /// </summary>
        public bool IsEnabled => true;

        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;
        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed;

        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(AndroidHost.Location);

        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(AndroidHost.Location);

        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => throw new FeatureNotSupportedException();

        public void StopListeningForeground()
        {
        }
    }
}
