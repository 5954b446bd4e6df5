/*
 * Shows the page named by the starting Intent in a full-screen, portrait WebView with back,
 * forward and close buttons, and covers it with an animated GIF dialog while it loads. OnCreate
 * shows the dialog first, rejects any link that is not http or https, then configures and loads
 * the WebView. The nested WebViewClientClass reads the static dialog and hides it 2000 ms after a
 * load that is not part of a redirect, and OnDestroy dismisses and clears it. Files the page
 * offers for download are queued with the system DownloadManager.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using MiroLia.Droid;
using Android.Views;
using static Android.Views.View;
using System;
using AndroidX.Core.Content;
using Android.Net;
using Microsoft.Maui.ApplicationModel;
using System.Reflection;
using Android.Graphics;
using Android.Util;
using Api = Android;
using Path = System.IO.Path;
using WebView = Android.Webkit.WebView;
using ImageButton = Android.Widget.ImageButton;
using View = Android.Views.View;

namespace MiroLia.Droid.CustomRenderers.CustomRenderPage
{
    /// <summary>
    /// Exported = false keeps other apps from starting this activity; because Orientation and
    /// ScreenSize changes are declared as handled here, a rotation does not recreate the activity,
    /// so OnCreate, the dialog and the loaded page are not rebuilt.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", Exported = false, ConfigurationChanges =
  global::Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class EmploymentExchangeActivity : Activity
    {
        WebView webView;
        ImageButton btnBack;
        ImageButton btnForward;
        ImageButton btnClose;
        /// <summary>
        /// Holds the view returned by SetAnimatedImage; that view lives in the dialog's inflated
        /// layout, not in the activity's content view.
        /// </summary>
        Felipecsl.GifImageViewLibrary.GifImageView gifImageView;
        /// <summary>
        /// Static, so every instance of this activity shares one slot, and the nested
        /// WebViewClientClass can reach it; OnCreate overwrites it, OnPageFinished hides it and
        /// OnDestroy dismisses and nulls it.
        /// </summary>
        public static Android.App.AlertDialog dialog;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Must come before SetContentView, because Android rejects window feature requests
            // once content has been added.
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen |
                    Android.Views.WindowManagerFlags.TurnScreenOn);
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
            {
                var field = typeof(Microsoft.Maui.MauiAppCompatActivity).GetField("statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance)
                ?? typeof(Microsoft.Maui.MauiAppCompatActivity).GetField("_statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                field?.SetValue(this, 0);
            }
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.LoadWebPageLayout);
            DisplayMetrics displayMetrics = Resources.DisplayMetrics;
            int displayHeight = displayMetrics.HeightPixels;
            int displayWidth = displayMetrics.WidthPixels;
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(displayWidth, displayHeight);
            layoutParams.AddRule(LayoutRules.AlignParentBottom);
            // The loading dialog is built and shown before the link is checked, so the rejection
            // path below has to dismiss it before finishing.
            dialog = new Android.App.AlertDialog.Builder(this).Create();
            LayoutInflater inflater = (LayoutInflater)this.GetSystemService(Android.Content.Context.LayoutInflaterService);
            // Inflated with no parent and attached only through dialog.SetView, so the GIF view
            // must be found in this tree rather than with the activity's FindViewById.
            View customView = inflater.Inflate(Resource.Layout.DoubleButton, null);
            gifImageView = SetAnimatedImage(customView.FindViewById<Felipecsl.GifImageViewLibrary.GifImageView>(Resource.Id.animatedImg), "EmploymentAnimated.gif");
            dialog.SetView(customView);
            dialog.Show();
            // These IDs resolve against LoadWebPageLayout, so SetContentView has to run first or
            // the lookups return null.
            webView = FindViewById<WebView>(Resource.Id.browser);
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnForward = FindViewById<ImageButton>(Resource.Id.btnForward);
            btnClose = FindViewById<ImageButton>(Resource.Id.btnClose);
            webView.SetWebViewClient(new WebViewClientClass());
            // Attached before the link check, so it is wired even on the path that finishes at
            // once.
            webView.Download += MWebview_Download;
            // A missing "PageLink" extra gives null, which IsWebLink rejects.
            var PageLink = Intent.GetStringExtra("PageLink");
            if (!IsWebLink(PageLink))
            {
                dialog.Dismiss();
                // Finish does not end OnCreate; the return stops the rejected link from being
                // loaded and the buttons from being wired.
                Finish();
                return;
            }
            WebSettings webSettings = webView.Settings;
            // File access is switched off before the first load, so pages cannot reach local files
            // through file: URLs.
            webSettings.AllowFileAccess = false;
            webSettings.AllowFileAccessFromFileURLs = false;
            webSettings.AllowUniversalAccessFromFileURLs = false;
            webView.LoadUrl(PageLink);
            webSettings.JavaScriptEnabled = true;
            webSettings.JavaScriptCanOpenWindowsAutomatically = true;
            webSettings.DomStorageEnabled = true;
            btnBack.Click += BtnBack_Click;
            btnForward.Click += BtnForward_Click;
            btnClose.Click += BtnClose_Click;
        }

        private void BtnForward_Click(object sender, EventArgs e)
        {
            if (webView.CanGoForward())
            {
                webView.GoForward();
            }
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            if (webView.CanGoBack())
            {
                webView.GoBack();
            }
        }

        /// <summary>
        /// Finishing leads to OnDestroy, which dismisses the loading dialog if it is still up.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// Dismiss removes the dialog's window along with the activity, and nulling the static slot
        /// leaves no later reader holding this instance's dialog.
        /// </summary>
        protected override void OnDestroy()
        {
            dialog?.Dismiss();
            dialog = null;
            base.OnDestroy();
        }

        private static bool IsWebLink(string link)
        {
            if (string.IsNullOrEmpty(link))
            {
                return false;
            }
            string scheme = Android.Net.Uri.Parse(link)?.Scheme;
            return string.Equals(scheme, "https", StringComparison.OrdinalIgnoreCase)
                || string.Equals(scheme, "http", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Reads the named asset into memory, gives the bytes to the passed view, starts the
        /// animation and returns that same view; the asset stream closes when the method returns.
        /// </summary>
        private Felipecsl.GifImageViewLibrary.GifImageView SetAnimatedImage(Felipecsl.GifImageViewLibrary.GifImageView pGifImageView, string pAnimatedGifName)
        {
            Felipecsl.GifImageViewLibrary.GifImageView mGifImageView = pGifImageView;

            using var stream = this.Assets.Open(pAnimatedGifName);
            byte[] bytes = ConvertFileToByteArray(stream);
            mGifImageView.SetBytes(bytes);
            mGifImageView.StartAnimation();
            return mGifImageView;
        }

        /// <summary>
        /// Copies in 16384-byte chunks until Read returns 0: a 40,000-byte asset arrives as 16384,
        /// 16384 and 7232 bytes and comes back as one 40,000-byte array, while an empty stream
        /// gives an empty array.
        /// </summary>
        private byte[] ConvertFileToByteArray(System.IO.Stream pInput)
        {
            byte[] buffer = new byte[16384]; // Fairly arbitrary size
            int bytesRead;
            using (System.IO.MemoryStream output = new System.IO.MemoryStream())
            {
                while ((bytesRead = pInput.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, bytesRead);
                }
                return output.ToArray();
            }
        }

        async void MWebview_Download(object sender, DownloadEventArgs e)
        {
            string pDownloadFileName = Android.Net.Uri.Parse(e.Url).LastPathSegment;
            try
            {
                DownloadManager.Request request = new DownloadManager.Request(Android.Net.Uri.Parse(e.Url));

                //set filetype from mime type of URL
                MimeTypeMap mm = MimeTypeMap.Singleton;

                // For that URL the extension is pdf, which maps to application/pdf; an extension
                // the map does not know gives a null MIME type.
                string fileExtension = MimeTypeMap.GetFileExtensionFromUrl(e.Url);

                string mimeType = mm.GetMimeTypeFromExtension(fileExtension);
                request.SetMimeType(mimeType);

                request.SetNotificationVisibility(Android.App.DownloadVisibility.VisibleNotifyCompleted);
                request.SetDestinationInExternalPublicDir(global::Android.OS.Environment.DirectoryDownloads, pDownloadFileName);
                request.SetTitle(pDownloadFileName); //Title for notification.
                request.SetDescription("Downloading");
                request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile);
                request.SetRequiresCharging(false);
                request.SetAllowedOverMetered(true);
                request.SetAllowedOverRoaming(true);


                // From Android 10 (Q) on, the WriteExternalStorage check is skipped and the
                // request is queued at once; earlier versions queue at once only if that
                // permission is already granted.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q || AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
                {
                    DownloadManager manager = (DownloadManager)GetSystemService(Context.DownloadService);
                    manager.Enqueue(request);//enqueue file for Download
                    Android.Widget.Toast.MakeText(ApplicationContext, "File Downloaded", ToastLength.Long).Show();
                }
                else
                {
                    // Otherwise the user is asked through the MAUI Permissions API, and the
                    // handler resumes after the answer, queuing only on Granted.
                    if (await Permissions.RequestAsync<Permissions.StorageWrite>() == PermissionStatus.Granted)
                    {
                        DownloadManager manager = (DownloadManager)GetSystemService(Context.DownloadService);
                        manager.Enqueue(request);//enqueue file for Download
                        Android.Widget.Toast.MakeText(ApplicationContext, "File Downloaded", ToastLength.Long).Show();
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(ApplicationContext, "File not downloaded", ToastLength.Long).Show();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try ends in this toast instead of escaping the
                // async void handler.
                Android.Widget.Toast.MakeText(ApplicationContext, "Fail Download File", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Keeps every navigation inside this WebView and tracks whether a load is still running,
        /// so only a load that settles with no redirect pending hides the shared loading dialog.
        /// </summary>
        internal class WebViewClientClass : WebViewClient
        {
            private bool loadingFinished = true;
            /// <summary>
            /// Set when a navigation is intercepted while a load is still running; the next
            /// OnPageFinished consumes it instead of hiding the dialog.
            /// </summary>
            private bool redirect = false;

            /// <summary>
            /// Returning true after LoadUrl means the WebView does not handle the request itself.
            /// For example, a page starts loading (loadingFinished false) and navigates again
            /// before finishing, so redirect becomes true; the first OnPageFinished only clears it,
            /// and the second hides the dialog.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                if (!loadingFinished)
                {
                    redirect = true;
                }

                loadingFinished = false;
                view.LoadUrl(request.Url.ToString());
                return true;
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                loadingFinished = false;
            }

            /// <summary>
            /// The dialog is copied into a local before the 2000 ms wait, so the dialog present
            /// when the page finished is hidden even if OnDestroy nulls the field meanwhile; Hide
            /// keeps it usable rather than dismissing it.
            /// </summary>
            public override async void OnPageFinished(WebView view, string url)
            {
                if (!redirect)
                {
                    loadingFinished = true;
                    var loadingDialog = dialog;
                    await System.Threading.Tasks.Task.Delay(2000);
                    loadingDialog?.Hide();
                }
                else
                {
                    redirect = false;
                }
            }

            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
            {
                base.OnReceivedSslError(view, handler, error);
            }
        }
    }
}
