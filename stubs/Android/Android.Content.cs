// Stand-in for Mono.Android's Android.Content, Android.Content.PM and Android.Content.Res: contexts,
// intents, the package manager (which knows the apps AndroidHost installed), resources and assets.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string DownloadService = "download";

        public PM.PackageManager PackageManager => PM.PackageManager.Device;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Res.Resources Resources { get; } = new Res.Resources();
        public Res.AssetManager Assets { get; } = new Res.AssetManager();

        /// <summary>An intent naming a class starts that activity; any other is opened by the app that handles it.</summary>
        public virtual void StartActivity(Intent intent) => AndroidHost.StartActivity(this, intent);

        /// <summary>
        /// Only the layout inflater and download services exist in this stub; any other name gives
        /// null, even ones Android provides.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => new Android.Views.LayoutInflater(),
            DownloadService => Android.App.DownloadManager.Device,
            _ => null,
        };
    }

    public class ContextWrapper : Context
    {
    }

    [System.Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        MultipleTask = 0x08000000,
        NewTask = 0x10000000,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";

        readonly Dictionary<string, string> _extras = new();

        public Intent()
        {
        }

        public Intent(Context packageContext, System.Type type)
        {
            ActivityType = type;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Package { get; set; }
        public ActivityFlags Flags { get; set; }

        /// <summary>The activity class the intent names, or null.</summary>
        public System.Type ActivityType { get; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;

        public ComponentName ResolveActivity(PM.PackageManager pm)
        {
            var app = pm.QueryIntentActivities(this, 0).FirstOrDefault();
            // The class name is set to the package name in this stub, while Android gives the name
            // of the activity class that handles the intent.
            return app == null ? null : new ComponentName(app.PackageName, app.PackageName);
        }

        public override string ToString() => Data?.ToString() ?? Package ?? ActivityType?.FullName ?? Action;
    }
}

namespace Android.Content.PM
{
    [System.Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public class ResolveInfo : Java.Lang.Object
    {
        public string PackageName { get; init; }
    }

    /// <summary>Knows the other apps on the device: the ones in AndroidHost.InstalledApps.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Device = new();

        public Intent GetLaunchIntentForPackage(string packageName) =>
            AndroidHost.InstalledApps.ContainsKey(packageName)
                ? new Intent { Action = Intent.ActionMain, Package = packageName }
                : null;

        /// <summary>The installed apps that handle the intent: its package, or an address one of them opens.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) =>
            AndroidHost.InstalledApps
                .Where(app => app.Key == intent.Package
                    || (intent.Data != null && app.Value.Any(prefix => intent.Data.ToString().StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase))))
                .Select(app => new ResolveInfo { PackageName = app.Key })
                .ToList();
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new();
    }

    /// <summary>Reads the app's assets from AndroidHost.AssetsDirectory.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AndroidHost.AssetsDirectory, fileName));
    }
}
