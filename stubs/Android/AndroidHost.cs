// Stand-in for the Android device and OS that host the app (Mono.Android's Android.Runtime holds
// JniHandleOwnership): AndroidHost starts activities, knows the installed apps, and records what
// the app asks of the device so a run can print it and a test can read it. It also reads and
// answers the alerts the app's pages request, as a user taps. It has the device's main thread:
// the app starts there, and the work posted to it runs there, one item after another, in order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.App;
using Android.Content;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices.Sensors;
using Activity = Android.App.Activity;
using Application = Android.App.Application;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    /// <summary>Something the device opened outside the app: By is the app that opened it
    /// (a package name, "browser", "customtab" or "maps").</summary>
    public sealed record Opening(string Target, string By);

    /// <summary>A device registration in a notification hub; Template is null for a native one.</summary>
    public sealed record HubRegistration(string Hub, string Handle, string[] Tags, string Template);

    public static class AndroidHost
    {
        static readonly List<Activity> Running = new();

        /// <summary>The device's data folder (Preferences file, app data and cache folders).</summary>
        public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "android-device");

        static string _assetsDirectory;

        /// <summary>The app's assets; by default the Assets folder beside the app assembly.</summary>
        public static string AssetsDirectory
        {
            get => _assetsDirectory ?? Path.Combine(Path.GetDirectoryName(Application.Context.GetType().Assembly.Location) ?? ".", "Assets");
            set => _assetsDirectory = value;
        }

        /// <summary>The other apps on the device: package name, and the address prefixes each one opens.</summary>
        public static Dictionary<string, string[]> InstalledApps { get; } = new();

        public static List<Opening> Opened { get; } = new();
        public static List<string> LoadedUrls { get; } = new();
        public static List<DownloadManager.Request> Downloads { get; } = new();
        public static List<string> Toasts { get; } = new();
        public static List<Notification> Notifications { get; } = new();
        public static List<HubRegistration> HubRegistrations { get; } = new();

        /// <summary>Every activity started, in order.</summary>
        public static List<Activity> Activities { get; } = new();

        /// <summary>The activity in front: the last started that has not finished.</summary>
        public static Activity CurrentActivity
        {
            get { lock (Running) return Running.LastOrDefault(); }
        }

        /// <summary>The file the user picks in MediaPicker (null: the user cancels).</summary>
        public static string PickedFile { get; set; }

        /// <summary>Where Geolocation says the device is (null: unknown).</summary>
        public static Location Location { get; set; }

        public static void Install(string packageName, params string[] opens) => InstalledApps[packageName] = opens;

        /// <summary>Starts the app as the launcher does: creates the application, runs its OnCreate,
        /// then starts the activity marked MainLauncher in its assembly.</summary>
        public static Activity Launch(Type applicationType)
        {
            RunOnMainThread(() =>
            {
                var application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                application.OnCreate();
                var launcher = applicationType.Assembly.GetTypes()
                    .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                application.StartActivity(new Intent(application, launcher));
            });
            return CurrentActivity;
        }

        #region Main thread

        static readonly BlockingCollection<Action> MainQueue = new();
        static readonly Thread MainThread = StartMainThread();
        static int _mainWork;
        static int _requests;

        // Counts the app's HTTP requests in flight, through HttpClient's activity source.
        static AndroidHost() => ActivitySource.AddActivityListener(new ActivityListener
        {
            ShouldListenTo = source => source.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.PropagationData,
            ActivityStarted = _ => Interlocked.Increment(ref _requests),
            ActivityStopped = _ => Interlocked.Decrement(ref _requests),
        });

        static Thread StartMainThread()
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
                foreach (var work in MainQueue.GetConsumingEnumerable())
                {
                    work();
                    Interlocked.Decrement(ref _mainWork);
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
            return thread;
        }

        /// <summary>True on the device's main thread.</summary>
        public static bool IsMainThread => Thread.CurrentThread == MainThread;

        /// <summary>Nothing waits to run on the main thread and no HTTP request is in flight.</summary>
        public static bool IsIdle => Volatile.Read(ref _mainWork) == 0 && Volatile.Read(ref _requests) == 0;

        /// <summary>Queues work on the main thread, after what is already there.</summary>
        public static void Post(Action work)
        {
            Interlocked.Increment(ref _mainWork);
            MainQueue.Add(work);
        }

        /// <summary>Runs work on the main thread and returns once it has run.</summary>
        public static void RunOnMainThread(Action work)
        {
            if (IsMainThread)
            {
                work();
                return;
            }
            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            Post(() =>
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
                done.Set();
            });
            done.Wait();
            error?.Throw();
        }

        /// <summary>The main thread's SynchronizationContext: awaits begun there continue there.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => AndroidHost.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => RunOnMainThread(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        #endregion

        internal static void StartActivity(Context context, Intent intent)
        {
            if (intent.ActivityType != null)
            {
                var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
                lock (Running)
                {
                    Activities.Add(activity);
                    Running.Add(activity);
                }
                activity.Create(intent);
                return;
            }
            var target = intent.ToString();
            var app = context.PackageManager.QueryIntentActivities(intent, 0).FirstOrDefault()?.PackageName;
            if (app == null && !IsWebAddress(target))
                throw new ActivityNotFoundException("No Activity found to handle " + target);
            Open(target, app ?? "browser");
        }

        internal static void Finished(Activity activity)
        {
            lock (Running)
                Running.Remove(activity);
        }

        internal static bool IsWebAddress(string address) =>
            address.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            || address.StartsWith("https://", StringComparison.OrdinalIgnoreCase);

        internal static void Open(string target, string by)
        {
            lock (Opened)
                Opened.Add(new Opening(target, by));
        }

        internal static void Register(HubRegistration registration)
        {
            lock (HubRegistrations)
                HubRegistrations.Add(registration);
        }

        #region Alerts

        /// <summary>The alerts the app's pages have requested and nobody has answered yet.</summary>
        public static IReadOnlyList<AlertArguments> Alerts => Pending<AlertArguments>().Select(p => p.Args).ToList();

        /// <summary>The action sheets the app's pages have requested and nobody has answered yet.</summary>
        public static IReadOnlyList<ActionSheetArguments> ActionSheets => Pending<ActionSheetArguments>().Select(p => p.Args).ToList();

        /// <summary>Taps a button of the alert: true for accept, false for cancel.</summary>
        public static void Answer(AlertArguments alert, bool accept)
        {
            Dismiss(alert);
            alert.SetResult(accept);
        }

        /// <summary>Taps a button of the action sheet, by its text.</summary>
        public static void Answer(ActionSheetArguments sheet, string button)
        {
            Dismiss(sheet);
            sheet.SetResult(button);
        }

        static readonly FieldInfo PendingActions = typeof(Page).GetField("_pendingActions", BindingFlags.NonPublic | BindingFlags.Instance);

        // Without a platform, Page.DisplayAlert and DisplayActionSheet queue an action on the page's
        // _pendingActions list; the action's closure holds the arguments the platform would show.
        static List<(List<Action> List, Action Action, T Args)> Pending<T>() where T : class
        {
            var found = new List<(List<Action>, Action, T)>();
            foreach (var page in Pages())
            {
                var list = (List<Action>)PendingActions.GetValue(page);
                if (list == null)
                    continue;
                lock (list)
                {
                    foreach (var action in list)
                    {
                        var args = action.Target?.GetType().GetFields().Select(f => f.GetValue(action.Target)).OfType<T>().FirstOrDefault();
                        if (args != null)
                            found.Add((list, action, args));
                    }
                }
            }
            return found;
        }

        static void Dismiss<T>(T args) where T : class
        {
            foreach (var (list, action, _) in Pending<T>().Where(p => p.Args == args))
                lock (list)
                    list.Remove(action);
        }

        static IEnumerable<Page> Pages()
        {
            var seen = new HashSet<Page>();
            var queue = new Queue<Page>();
            foreach (var window in Microsoft.Maui.Controls.Application.Current?.Windows ?? (IReadOnlyList<Window>)Array.Empty<Window>())
                if (window.Page != null)
                    queue.Enqueue(window.Page);
            while (queue.Count > 0)
            {
                var page = queue.Dequeue();
                if (page == null || !seen.Add(page))
                    continue;
                yield return page;
                foreach (var next in page.Navigation.NavigationStack.Concat(page.Navigation.ModalStack))
                    queue.Enqueue(next);
                foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                    queue.Enqueue(child);
            }
        }

        #endregion

        /// <summary>Forgets what was recorded, installed, started and named, for a fresh run.</summary>
        public static void Reset()
        {
            InstalledApps.Clear();
            Opened.Clear();
            LoadedUrls.Clear();
            Downloads.Clear();
            Toasts.Clear();
            Notifications.Clear();
            HubRegistrations.Clear();
            lock (Running)
            {
                Activities.Clear();
                Running.Clear();
            }
            PickedFile = null;
            Location = null;
        }
    }
}

namespace Android.Content
{
    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}
