// Stand-in for Xamarin.Firebase.Messaging (FirebaseMessagingService, RemoteMessage), the Azure
// notification hub clients (WindowsAzure.Messaging.NotificationHub and
// Microsoft.Azure.NotificationHubs.NotificationHubClient: registrations go to
// AndroidHost.HubRegistrations), Felipecsl.GifImageViewLibrary and Plugin.CurrentActivity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification _notification;

        RemoteMessage(IDictionary<string, string> data, Notification notification)
        {
            Data = data;
            _notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => _notification;

        public class Notification : Java.Lang.Object
        {
            public string Body { get; init; }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Dictionary<string, string> _data = new();

            /// <summary>
            /// The destination is ignored here; Firebase's builder stores it as the message's
            /// recipient.
            /// </summary>
            public Builder(string to)
            {
            }

            public Builder AddData(string key, string value)
            {
                _data[key] = value;
                return this;
            }

            public RemoteMessage Build() => new(_data, null);
        }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }
}

namespace WindowsAzure.Messaging
{
    public class Registration : Java.Lang.Object
    {
        public string PNSHandle { get; init; }
    }

    public class NotificationHub : Java.Lang.Object
    {
        readonly string _hubName;

        /// <summary>
        /// Only the path is kept; the connection string and context are ignored and no hub is
        /// contacted. Register and RegisterTemplate just pass the handle, tags and template to
        /// AndroidHost.Register, dropping the template name.
        /// </summary>
        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            _hubName = notificationHubPath;
        }

        public Registration Register(string pnsHandle, params string[] tags)
        {
            AndroidHost.Register(new HubRegistration(_hubName, pnsHandle, tags, null));
            return new Registration { PNSHandle = pnsHandle };
        }

        public Registration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags)
        {
            AndroidHost.Register(new HubRegistration(_hubName, pnsHandle, tags, template));
            return new Registration { PNSHandle = pnsHandle };
        }
    }
}

namespace Microsoft.Azure.NotificationHubs
{
    public class FcmV1RegistrationDescription
    {
        public string FcmV1RegistrationId { get; init; }
        public ISet<string> Tags { get; init; }
    }

    public class NotificationHubClient
    {
        readonly string _hubName;

        /// <summary>
        /// No hub is contacted here either; the description is built locally from the given id and
        /// tags.
        /// </summary>
        public NotificationHubClient(string connectionString, string notificationHubPath)
        {
            _hubName = notificationHubPath;
        }

        public Task<FcmV1RegistrationDescription> CreateFcmV1NativeRegistrationAsync(string fcmV1RegistrationId, IEnumerable<string> tags)
        {
            var tagList = tags?.ToArray() ?? Array.Empty<string>();
            AndroidHost.Register(new HubRegistration(_hubName, fcmV1RegistrationId, tagList, null));
            return Task.FromResult(new FcmV1RegistrationDescription { FcmV1RegistrationId = fcmV1RegistrationId, Tags = new HashSet<string>(tagList) });
        }
    }
}

namespace Felipecsl.GifImageViewLibrary
{
    public class GifImageView : Android.Widget.ImageView
    {
        public byte[] Bytes { get; private set; }
        public bool IsAnimating { get; private set; }

        public void SetBytes(byte[] bytes) => Bytes = bytes;
        /// <summary>
        /// Only raises the flag; the library's view decodes the frames and animates them.
        /// </summary>
        public void StartAnimation() => IsAnimating = true;
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        sealed class Tracker : ICurrentActivity
        {
            bool _initialized;

            /// <summary>Once initialised, the activity in front.</summary>
            public Activity Activity => _initialized ? AndroidHost.CurrentActivity : null;

            public void Init(Activity activity, Bundle bundle) => _initialized = true;
        }

        public static ICurrentActivity Current { get; } = new Tracker();
    }
}

namespace Microsoft.Maui.Controls.Compatibility.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Microsoft.Maui.Graphics.Color self)
        {
            self.ToRgba(out byte r, out byte g, out byte b, out byte a);
            return new global::Android.Graphics.Color(r, g, b, a);
        }
    }
}
