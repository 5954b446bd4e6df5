/*
 * Receives Firebase Cloud Messaging events on Android. Each incoming message's text is shown as a
 * local notification that opens NotificationActivity, and it is also passed to the app's MainPage
 * when that page is the current main page. A new token is registered with an Azure Notification
 * Hub through two clients plus a template registration. It is then saved in preferences and posted
 * to the backend with a 120-day expiry. Errors during registration are reported to App Center
 * Crashes and are not rethrown.
 */
using System;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidX.Core.App;
using Firebase.Messaging;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Azure.NotificationHubs;
using Microsoft.Maui;
using Microsoft.Maui.Storage;
using MiroLia.Models;
using Microsoft.Maui.Controls;
using WindowsAzure.Messaging;
using ApiAccess;

namespace MiroLia.Platforms.Android
{
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService
    {
        // Holds the last token record built by SendDeviceIdToServer.
        public DeviceTokenModel NewDeviceToken { get; set; }
        HttpClient client;

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);

            string msgBody;
            if (message.GetNotification() != null)
            {
                msgBody = message.GetNotification().Body;
            }
            else
            {
                // Data-only messages use the first value in the data map, so such messages must
                // carry at least one entry.
                msgBody = message.Data.Values.First();
            }

            SendLocalNotification(msgBody);
            SendMessageToMainPage(msgBody);
        }

        public override void OnNewToken(string token)
        {
            SendRegistrationToServer(token);
        }

        void SendLocalNotification(string body)
        {
            var intent = new Intent(this, typeof(NotificationActivity));

            // The body is split at the first underscore into a title and a message:
            // "Exam_Grades_out" gives the title "Exam" and the message "Grades_out". A body with
            // no underscore gets an empty title.
            string[] msgInfos = body.Contains('_') ? body.Split('_', 2) : new[] { string.Empty, body };

            // ClearTop clears activities above an existing NotificationActivity in the task
            // instead of stacking a new one on top.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtra("title", msgInfos[0]);
            intent.PutExtra("message", msgInfos[1]);

            var random = new Random();
            // Next(8999) returns 0 to 8998, so ids run from 1000 to 9998. The same number is used
            // as the pending intent's request code and the notification id, so separate messages
            // usually get separate entries.
            int msgID = random.Next(8999) + 1000;

            var pendingIntent = PendingIntent.GetActivity(this, msgID, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

            var notificationBuilder = new NotificationCompat.Builder(this, NotificationConstants.NotificationChannelName)
                .SetContentTitle(msgInfos[0])
                .SetSmallIcon(Resource.Drawable.notification_bigicon)
                .SetContentText(msgInfos[1])
                .SetAutoCancel(true)
                .SetShowWhen(false)
                .SetContentIntent(pendingIntent);

            // From Android O onward a notification must name a channel, so the channel id is set
            // only on those versions.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                notificationBuilder.SetChannelId(NotificationConstants.NotificationChannelName);
            }

            var notificationManager = NotificationManager.FromContext(this);
            notificationManager.Notify(msgID, notificationBuilder.Build());
        }
        
        void SendMessageToMainPage(string body)
        {
            // Only a MainPage instance receives the body; any other main page, or none at all, is
            // skipped without error.
            var mainPage = Microsoft.Maui.Controls.Application.Current.MainPage as MiroLia.Views.MainPage;
            mainPage?.AddMessage(body);
        }

        // The steps run in order and any exception skips the rest, so the token is saved and
        // posted only after every hub registration has succeeded.
        async void SendRegistrationToServer(string token)
        {
            // Register device to a Notification Hub
            try
            {
                var hub = new NotificationHub(NotificationConstants.NotificationHubName, NotificationConstants.ListenConnectionString, this);
                Registration registration = hub.Register(token, NotificationConstants.SubscriptionTags);
                await register(NotificationConstants.SubscriptionTags, token);
                string regID = registration.PNSHandle;
                hub.RegisterTemplate(regID, "defaultTemplate", NotificationConstants.FCMTemplateBody, NotificationConstants.SubscriptionTags);                
                Analytics.TrackEvent("Token saved in ANS");

                Preferences.Set("AnsToken", token);

                await SendDeviceIdToServer(token);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Log.Error(NotificationConstants.DebugTag, "Error registering device: " + ex.Message);
            }
        }
        async Task SendDeviceIdToServer(string pToken)
        {

            // Each call replaces the field with a new HttpClient.
            client = new HttpClient();

            //Save the Device ID with an expiration date
            try
            {
                DeviceTokenModelsClient tokenClient = new DeviceTokenModelsClient(client);
                NewDeviceToken = new DeviceTokenModel()
                {
                    TokenDescriptionId = pToken,
                    ExpirationDate = DateTime.Today.AddDays(120),
                    TokenTypeId = 1,
                    Active = true
                };
                await tokenClient.PostDeviceTokenModelAsync(NewDeviceToken);

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        public async Task register(string[] pTags, string pToken)
        {
            var nh = new NotificationHubClient(
            NotificationConstants.ListenConnectionString, NotificationConstants.NotificationHubName);
            await nh.CreateFcmV1NativeRegistrationAsync(pToken, pTags);
        }
        
    }
}
