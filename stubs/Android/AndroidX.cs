// Stand-in for the AndroidX libraries the app calls: AppCompat (night mode, AppCompatActivity,
// Toolbar), Core (permissions, NotificationCompat), Browser (Custom Tabs) and ViewPager2.
using Android.App;
using Android.Content;
using Android.Runtime;

namespace AndroidX.AppCompat.App
{
    public class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightNo = 1;

        public static int DefaultNightMode { get; set; } = -1;
    }

    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Android.Views.IMenu Menu { get; set; }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>The app's permissions are granted on this device, except WRITE_EXTERNAL_STORAGE: from
        /// Android 10 (API 29) the app's manifest does not ask for it (maxSdkVersion 28), so it is not held.</summary>
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) =>
            permission == Android.Manifest.Permission.WriteExternalStorage && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q
                ? Android.Content.PM.Permission.Denied
                : Android.Content.PM.Permission.Granted;
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new();

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title) { _notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { _notification.ContentText = text; return this; }
            public Builder SetSmallIcon(int icon) { _notification.SmallIcon = icon; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _notification.AutoCancel = autoCancel; return this; }
            /// <summary>
            /// The flag is ignored in this stub, while the AndroidX builder uses it to decide
            /// whether the notification shows its timestamp.
            /// </summary>
            public Builder SetShowWhen(bool show) => this;
            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            public Builder SetChannelId(string channelId) { _notification.ChannelId = channelId; return this; }
            public Notification Build() => _notification;
        }
    }
}

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsIntent : Java.Lang.Object
    {
        public Intent Intent { get; } = new() { Action = Intent.ActionView };

        /// <summary>Opens the address in a Custom Tab: recorded in AndroidHost.Opened.</summary>
        public void LaunchUrl(Context context, Android.Net.Uri url) => AndroidHost.Open(url.ToString(), "customtab");

        public class Builder : Java.Lang.Object
        {
            /// <summary>
            /// The flag is ignored in this stub, while the AndroidX builder uses it to decide
            /// whether the Custom Tab shows the page title in its toolbar.
            /// </summary>
            public Builder SetShowTitle(bool showTitle) => this;
            public CustomTabsIntent Build() => new();
        }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    public class ViewPager2 : Android.Views.ViewGroup
    {
        public int OffscreenPageLimit { get; set; }
    }
}
