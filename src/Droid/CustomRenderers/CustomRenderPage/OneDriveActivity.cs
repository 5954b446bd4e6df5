/*
 * Shows the web page named by the launching intent's "PageLink" extra in an in-app WebView with
 * back, forward and close buttons. A dialog with an animated GIF covers the page until a full page
 * load has settled. OnCreate builds and shows that dialog, wires the buttons and the nested
 * WebViewClient, and closes the activity for anything but an absolute http or https address. The
 * WebViewClient keeps link navigation inside the view and uses the static dialog field to hide the
 * dialog two seconds after a load that is not a redirect finishes. Downloads the page starts are
 * handed to the system DownloadManager, and on older Android versions storage permission is asked
 * for first.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net.Http;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Felipecsl.GifImageViewLibrary;
using Microsoft.Maui.ApplicationModel;
using WebView = Android.Webkit.WebView;
using ImageButton = Android.Widget.ImageButton;
using View = Android.Views.View;

namespace MiroLia.Droid.CustomRenderers.CustomRenderPage
{
    [Activity(Theme = "@style/MainTheme", Exported = false, ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.ScreenSize), ScreenOrientation = ScreenOrientation.Portrait)]
    public class OneDriveActivity : Activity
    {
        WebView webView;
        ImageButton btnBack, btnForward, btnClose;
        GifImageView gifImageView;
        /// <summary>
        /// Static so the nested WebViewClientClass, which holds no activity reference, can hide it.
        /// Each OnCreate replaces it and OnDestroy sets it to null.
        /// </summary>
        public static global::Android.App.AlertDialog dialog;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                // Looks up a non-public status bar height field under either of two names. When
                // neither name exists, fi stays null and nothing is set.
                System.Reflection.FieldInfo fi = typeof(Microsoft.Maui.MauiAppCompatActivity).GetField("statusBarHeight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (fi == null)
                    fi = typeof(Microsoft.Maui.MauiAppCompatActivity).GetField("_statusBarHeight", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                fi?.SetValue(this, 0);
            }
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Activity_AppWeb);

            // Get the screen size.
            Android.Util.DisplayMetrics displayMetrics = this.Resources.DisplayMetrics;
            int width = displayMetrics.WidthPixels;
            int height = displayMetrics.HeightPixels;
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(width, height);
            layoutParams.AddRule(LayoutRules.AlignParentBottom);
            // The dialog is created and shown before the URL is checked, so the rejection path
            // below must dismiss it before finishing.
            dialog = new global::Android.App.AlertDialog.Builder(this).Create();

            View view = (this.GetSystemService(Context.LayoutInflaterService) as LayoutInflater).Inflate(Resource.Layout.AppWeb_CustomAlert, null);
            gifImageView = SetAnimatedImage(view.FindViewById<GifImageView>(Resource.Id.customAlert_GifImage), "DriveAnimated.gif");
            dialog.SetView(view);
            dialog.Show();

            webView = FindViewById<WebView>(Resource.Id.AppWeb_Browser);
            btnBack = FindViewById<ImageButton>(Resource.Id.AppWeb_BtnBack);
            btnForward = FindViewById<ImageButton>(Resource.Id.AppWeb_BtnForward);
            btnClose = FindViewById<ImageButton>(Resource.Id.AppWeb_BtnClose);

            webView.SetWebViewClient(new WebViewClientClass());
            webView.Download += MWebview_Download;
            var page = Intent.GetStringExtra("PageLink");

            if (!IsWebUrl(page))
            {
                dialog.Dismiss();
                Finish();
                return;
            }

            webView.Settings.AllowFileAccess = false;
            webView.LoadUrl(page);
            var webSetting = webView.Settings;
            webSetting.JavaScriptEnabled = true;
            webSetting.JavaScriptCanOpenWindowsAutomatically = true;
            webSetting.DomStorageEnabled = true;

            btnBack.Click += BtnBack_Click;
            btnForward.Click += BtnForward_Click;
            btnClose.Click += BtnClose_Click;
        }

        /// <summary>
        /// Back and forward move only when the WebView history has an entry in that direction, so
        /// taps at either end do nothing.
        /// </summary>
        private void BtnForward_Click(object sender, EventArgs e)
        {
            if (webView.CanGoForward())
                webView.GoForward();
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            if (webView.CanGoBack())
                webView.GoBack();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// Dismissing here keeps the dialog from outliving its window, and clearing the static
        /// field stops it from holding this activity.
        /// </summary>
        protected override void OnDestroy()
        {
            dialog?.Dismiss();
            dialog = null;
            base.OnDestroy();
        }

        private static bool IsWebUrl(string url)
        {
            return System.Uri.TryCreate(url, System.UriKind.Absolute, out System.Uri uri)
                && (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps);
        }

        private GifImageView SetAnimatedImage(GifImageView pGifImageView, String pAnimatedGifName)
        {
            GifImageView tempGifImageView = pGifImageView;
            using Stream fileStream = this.Assets.Open(pAnimatedGifName);
            byte[] buffer = ConvertFileToByteArray(fileStream);
            tempGifImageView.SetBytes(buffer);
            tempGifImageView.StartAnimation();

            return tempGifImageView;
        }

        /// <summary>
        /// Copies the stream in 16 KiB chunks until Read returns 0. A 40 KiB asset is read as 16,
        /// 16 and 8 KiB and returned as one 40 KiB array; an empty stream gives an empty array.
        /// </summary>
        private byte[] ConvertFileToByteArray(Stream pInput)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = pInput.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        internal class WebViewClientClass : WebViewClient
        {
            bool redirect, loadingFinished = true;

            /// <summary>
            /// Loads every requested URL in this same view and returns true to mark the request as
            /// handled. A request that arrives while a load is still running counts as a redirect.
            /// For example, page A starts, so loadingFinished is false; A then redirects to B,
            /// which sets redirect to true. A's finish only clears redirect, and B's finish hides
            /// the dialog.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                if (!loadingFinished)
                    redirect = true;

                loadingFinished = false;
                view.LoadUrl(request.Url.ToString());
                return true;
            }
            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                loadingFinished = false;
            }
            /// <summary>
            /// async void so the two-second wait does not block the UI thread. The dialog reference
            /// is copied first, so whatever the static field holds after the wait does not change
            /// which dialog is hidden.
            /// </summary>
            public override async void OnPageFinished(WebView view, string url)
            {
                if (!redirect)
                {
                    loadingFinished = true;
                    var loadingDialog = dialog;
                    await Task.Delay(2000);
                    loadingDialog?.Hide();
                }
                else
                    redirect = false;
            }
            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
            {
                base.OnReceivedSslError(view, handler, error);
            }
        }

        private async void MWebview_Download(object sender, global::Android.Webkit.DownloadEventArgs e)
        {
            // The last path segment is used both as the saved file name and as the notification
            // title; for example, ".../docs/report.pdf?v=2" gives "report.pdf".
            var fileName = global::Android.Net.Uri.Parse(e.Url).LastPathSegment;

            try
            {
                DownloadManager.Request req = new DownloadManager.Request(global::Android.Net.Uri.Parse(e.Url));
                var mimeTypeMap = MimeTypeMap.Singleton;
                var extension = MimeTypeMap.GetFileExtensionFromUrl(e.Url);
                var mimeType = mimeTypeMap.GetMimeTypeFromExtension(extension);
                req.SetMimeType(mimeType);
                req.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                req.SetDestinationInExternalPublicDir(global::Android.OS.Environment.DirectoryDownloads, fileName);
                req.SetTitle(fileName);
                req.SetDescription("Downloading");
                req.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile);
                req.SetRequiresCharging(false);
                req.SetAllowedOverMetered(true);
                req.SetAllowedOverRoaming(true);
                // From Android 10 (Q) on, no WriteExternalStorage check is made. On older versions
                // the request is queued at once only if the permission is already granted;
                // otherwise the user is asked.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                {
                    ((DownloadManager)this.GetSystemService(Context.DownloadService)).Enqueue(req);
                    // This toast appears as soon as the request is queued. The transfer itself
                    // goes on in DownloadManager, which posts its own completion notification.
                    Toast.MakeText(ApplicationContext, "File Downloaded", ToastLength.Long).Show();
                }
                else
                {
                    if (await Permissions.RequestAsync<Permissions.StorageWrite>() == PermissionStatus.Granted)
                    {
                        ((DownloadManager)this.GetSystemService(Context.DownloadService)).Enqueue(req);
                        Toast.MakeText(ApplicationContext, "File Downloaded", ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(ApplicationContext, "File not downloaded", ToastLength.Long).Show();
                    }
                }
            }
            catch (Exception)
            {
                Toast.MakeText(ApplicationContext, "Fail Download File", ToastLength.Long).Show();
            }
        }
    }
}
