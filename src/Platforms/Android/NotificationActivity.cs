/*
 * Shows a pushed notification on its own screen, with the title and message taken from the intent
 * extras that FirebaseService sets. The first URL-like text in the message is cut out and kept in
 * _vLink. When a link is found, a second button opens it in an external viewer; otherwise that
 * button is hidden. The OK button simply closes the activity.
 */
using System;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Lang;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Platform;
using Application = Microsoft.Maui.Controls.Application;
using MiroLia.Models;
using Button = Android.Widget.Button;
using Color = Android.Graphics.Color;
using TextAlignment = Android.Views.TextAlignment;

namespace MiroLia.Platforms.Android
{
    [Activity(Label = "Notification", Exported = true)]
    public class NotificationActivity : Activity
    {

        Button btnPopOk;
        Button btnUrlRedirect;


        /// <summary>
        /// The link found by GetUrl, or an empty string when none is found; OpenUrl uses it.
        /// </summary>
        private string _vLink;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.notificationLayout);
            FindViewById<LinearLayout>(Resource.Id.llNotification).SetBackgroundColor(Color.DarkBlue);

            string title = Intent.GetStringExtra("title");
            var tTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            tTitle.SetText(title.ToCharArray(), 0, title.ToCharArray().Length);
            tTitle.TextAlignment = TextAlignment.Center;
            tTitle.Gravity = GravityFlags.Center;

            string message = Intent.GetStringExtra("message");

            //Get the URL only of the message is there is one to Add
            _vLink = GetUrl(message);
            if (!string.IsNullOrEmpty(_vLink))
            {
                // Every occurrence of the link text is removed, so the message is shown without
                // it.
                message = message.Replace(_vLink, "");
            }

            var tMessage = FindViewById<TextView>(Resource.Id.txtMessage);
            tMessage.SetText(message.ToCharArray(), 0, message.ToCharArray().Length);
            tMessage.TextAlignment = TextAlignment.Center;
            tMessage.Gravity = GravityFlags.Center;

            btnPopOk = FindViewById<Button>(Resource.Id.btnOk);
            btnUrlRedirect = FindViewById<Button>(Resource.Id.btnUrlDir);
            btnPopOk.Click += BtnPopOk_Click;
            btnUrlRedirect.Click += BtnUrlRedirect_Click;

            //Check if we have a valid URL link in the message
            if (string.IsNullOrEmpty(_vLink))
            {
                // Gone rather than Invisible, so the hidden button takes up no layout space.
                btnUrlRedirect.Visibility = ViewStates.Gone;
            }
        }

        void BtnPopOk_Click(object sender, EventArgs e)
        {
            Finish();
        }
        void BtnUrlRedirect_Click(object sender, EventArgs e)
        {
            OpenUrl();
        }

        /// <summary>
        /// Returns the first match, ignoring case, of a pattern that starts with an http, https,
        /// ftp or file scheme or with the www form, then host characters and optional path
        /// segments. With no match it returns an empty string.
        /// </summary>
        public string GetUrl(string message)
        {
            var linkUrl = string.Empty;
            string regex = "((https?|ftp|file)\\://|www.)[A-Za-z0-9\\.\\-]+(/[A-Za-z0-9\\?\\&\\=;\\+!'\\(\\)\\*\\-\\._~%]*)*";

            System.Text.RegularExpressions.Regex myRegex = new System.Text.RegularExpressions.Regex(regex, RegexOptions.IgnoreCase);

            System.Text.RegularExpressions.MatchCollection matches = myRegex.Matches(message);

            if (matches.Count > 0)
            {
                linkUrl = matches[0].Value.ToString();
            }

            return linkUrl;
        }

        void OpenUrl()
        {
            Intent intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(_vLink.Contains("://") ? _vLink : "http://" + _vLink));
            this.StartActivity(intent);
        }
    }
}
