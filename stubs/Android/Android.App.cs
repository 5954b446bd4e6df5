// Stand-in for Mono.Android's Android.App: the application, activities and services, the manifest
// attributes, dialogs, the download and notification managers and pending intents.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : ContextWrapper
    {
        static Application s_current;

        public Application()
        {
            s_current = this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        /// <summary>The application context: the running application.</summary>
        public static global::Android.Content.Context Context => s_current ??= new Application();

        public virtual void OnCreate()
        {
        }
    }

    public class Service : ContextWrapper
    {
    }

    public class Activity : ContextWrapper
    {
        readonly ViewLookup _views = new();

        public Intent Intent { get; set; }
        public Window Window { get; } = new();
        public bool IsFinishing { get; private set; }

        /// <summary>The layout given to SetContentView.</summary>
        public int ContentView { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        internal void Create(Intent intent)
        {
            Intent = intent;
            OnCreate(null);
        }

        /// <summary>
        /// Always returns true and never throws in this stub, while Android throws when the feature
        /// is requested after content has been set.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void SetContentView(int layoutResID) => ContentView = layoutResID;

        public T FindViewById<T>(int id) where T : View => _views.Find<T>(id);

        public View FindViewById(int id) => _views.Find(id);

        /// <summary>Closes the activity: it leaves the screen and is destroyed.</summary>
        public virtual void Finish()
        {
            IsFinishing = true;
            AndroidHost.Finished(this);
            // OnDestroy runs at once, inside Finish, in this stub; Android calls it later through
            // the activity lifecycle.
            OnDestroy();
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        public bool IsShowing { get; private set; }
        public View View { get; private set; }

        public void SetView(View view) => View = view;
        public void Show() => IsShowing = true;
        public void Hide() => IsShowing = false;
        /// <summary>
        /// Dismiss only clears IsShowing here, just like Hide, while Android's Dismiss also removes
        /// the dialog's window.
        /// </summary>
        public void Dismiss() => IsShowing = false;

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context)
            {
            }

            public AlertDialog Create() => new();
        }
    }

    public enum DownloadVisibility
    {
        Visible = 0,
        VisibleNotifyCompleted = 1,
    }

    [Flags]
    public enum DownloadNetwork
    {
        Mobile = 1,
        Wifi = 2,
    }

    /// <summary>Enqueued requests go to AndroidHost.Downloads.</summary>
    public class DownloadManager : Java.Lang.Object
    {
        internal static readonly DownloadManager Device = new();

        public long Enqueue(Request request)
        {
            lock (AndroidHost.Downloads)
            {
                AndroidHost.Downloads.Add(request);
                // The id returned is the list count, so ids start at 1 in enqueue order; Android's
                // download manager assigns its own ids.
                return AndroidHost.Downloads.Count;
            }
        }

        public class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
            public string MimeType { get; private set; }
            public string Title { get; private set; }
            public string Description { get; private set; }
            public string Destination { get; private set; }
            public Dictionary<string, string> Headers { get; } = new();

            public Request SetMimeType(string mimeType) { MimeType = mimeType; return this; }
            /// <summary>
            /// This and the other setters that return this at once ignore their argument in this
            /// stub, while Android records them on the request.
            /// </summary>
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
            public Request SetDestinationInExternalPublicDir(string dirType, string subPath) { Destination = dirType + "/" + subPath; return this; }
            public Request SetTitle(string title) { Title = title; return this; }
            public Request SetDescription(string description) { Description = description; return this; }
            public Request SetAllowedNetworkTypes(DownloadNetwork flags) => this;
            public Request SetRequiresCharging(bool requiresCharging) => this;
            public Request SetAllowedOverMetered(bool allow) => this;
            public Request SetAllowedOverRoaming(bool allowed) => this;
            public Request AddRequestHeader(string header, string value) { Headers[header] = value; return this; }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        Immutable = 0x04000000,
    }

    public class PendingIntent : Java.Lang.Object
    {
        readonly Context _context;

        PendingIntent(Context context, Intent intent)
        {
            _context = context;
            Intent = intent;
        }

        /// <summary>The intent the notification opens when tapped.</summary>
        public Intent Intent { get; }

        /// <summary>
        /// requestCode and flags are ignored in this stub, while Android uses them to decide
        /// whether an existing PendingIntent is reused or updated.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(context, intent);

        /// <summary>What tapping the notification does: starts its intent.</summary>
        public void Send() => _context.StartActivity(Intent);
    }

    public class Notification : Java.Lang.Object
    {
        public int Id { get; internal set; }
        public string ChannelId { get; internal set; }
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public int SmallIcon { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
    }

    /// <summary>Posted notifications go to AndroidHost.Notifications.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        static readonly NotificationManager Device = new();

        /// <summary>
        /// The context is ignored in this stub: every caller gets the same manager.
        /// </summary>
        public static NotificationManager FromContext(Context context) => Device;

        public void Notify(int id, Notification notification)
        {
            notification.Id = id;
            lock (AndroidHost.Notifications)
                AndroidHost.Notifications.Add(notification);
        }
    }
}
