/*
 * Hosts a full-screen, portrait-only web page whose URL arrives in the launching Intent's
 * "PageLink" extra, with back, forward and close buttons. A dialog showing an animated GIF from
 * the app assets is shown before the page loads. The nested web client hides that dialog once a
 * navigation it did not redirect finishes, and it saves the page's cookies to preferences first.
 * The dialog lives in a static field so the nested client can reach it, and OnDestroy clears it.
 * Downloads started by the page go through the system DownloadManager with the page's cookies
 * attached.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using Felipecsl.GifImageViewLibrary;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Application = Android.App.Application;
using DownloadEventArgs = Android.Webkit.DownloadEventArgs;
using WebView = Android.Webkit.WebView;
using ImageButton = Android.Widget.ImageButton;


namespace MiroLia.Droid.CustomRenderers.CustomRenderPage
{
    /// <summary>
    /// Listing ScreenSize and Orientation in ConfigurationChanges means rotation or resizing does
    /// not recreate the activity, so the web page and the dialog survive. Exported = false keeps
    /// other apps from launching it.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", ConfigurationChanges = (ConfigChanges.ScreenSize | ConfigChanges.Orientation), ScreenOrientation = (ScreenOrientation.Portrait), Exported = false)]
    public class SistemaAcademicoActivity : Activity
    {
        private WebView webView;
        private ImageButton btnBack;
        private ImageButton btnForward;
        private ImageButton btnClose;
        private GifImageView gifImageView;

        /// <summary>
        /// Static so WebViewClientClass, which has no reference to the activity, can hide it in
        /// OnPageFinished.
        /// </summary>
        public static Android.App.AlertDialog dialog;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Window features must be requested before SetContentView, which is why this comes
            // before the layout is set.
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            this.Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen |
               Android.Views.WindowManagerFlags.TurnScreenOn);

            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                // The second field name is tried only when the first lookup returns null. If
                // neither exists, the null-conditional call skips SetValue.
                FieldInfo fieldInfo = typeof(Microsoft.Maui.MauiAppCompatActivity).GetField
                ("statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                if (fieldInfo == null)
                {
                    fieldInfo = typeof(Microsoft.Maui.MauiAppCompatActivity).GetField
                ("_statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                }
                fieldInfo?.SetValue(this, 0);
            }

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.PortalStudentlayout);

            var displaymetrics = Resources.DisplayMetrics;
            int width = displaymetrics.WidthPixels;
            int height = displaymetrics.HeightPixels;
            var layoutParams = new RelativeLayout.LayoutParams(width, height);
            layoutParams.AddRule(LayoutRules.AlignParentBottom);

            // The dialog is created and shown before LoadUrl, so it already exists when the first
            // OnPageFinished reads the static field.
            dialog = new AlertDialog.Builder(this).Create();
            var inflater = (Android.Views.LayoutInflater)GetSystemService(Android.App.Application.LayoutInflaterService);

            Android.Views.View viewdialog = inflater.Inflate(Resource.Layout.dialoggifimage, null);
            gifImageView = SetAnimatedImage(viewdialog.FindViewById<GifImageView>(
            Resource.Id.gifImageView), "MatriculaAnimated.gif");

            dialog.SetView(viewdialog);
            dialog.Show();


            webView = FindViewById<WebView>(Resource.Id.webView);
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnForward = FindViewById<ImageButton>(Resource.Id.btnForward);
            btnClose = FindViewById<ImageButton>(Resource.Id.btnClose);

            // Without this client, link clicks could leave the WebView. With it,
            // ShouldOverrideUrlLoading loads every navigation in the same view.
            webView.SetWebViewClient(new WebViewClientClass());
            webView.Download += MWebview_Download;


            // If the extra is missing, url is null and nothing meaningful loads.
            var url = Intent.GetStringExtra("PageLink");
            webView.LoadUrl(url);

            WebSettings webSettings = webView.Settings;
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

        private GifImageView SetAnimatedImage(GifImageView pGifImageView, string pAnimatedGifName)
        {
            GifImageView _imgGifImageView = pGifImageView;
            using Stream stream = this.Assets.Open(pAnimatedGifName);
            byte[] bytes = ConvertFileToByteArray(stream);
            _imgGifImageView.SetBytes(bytes);
            _imgGifImageView.StartAnimation();
            return _imgGifImageView;
        }
        private byte[] ConvertFileToByteArray(Stream pInput)
        {
            // Reads the stream in 16 KB chunks until Read returns 0, appending each chunk to a
            // MemoryStream. An empty stream yields an empty array. A 40 KB asset takes three reads
            // (16, 16, 8) plus a final read that returns 0.
            byte[] buffer = new byte[16 * 1024];
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = pInput.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }

        }


        private void BtnBack_Click(object sender, EventArgs e)
        {
            if (webView.CanGoBack())
            {
                webView.GoBack();
            }

        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Finish();
        }

        protected override void OnDestroy()
        {
            // Dismissing and clearing the static field stops it from keeping this destroyed
            // activity's dialog alive and stops a later page-finish callback from reaching it.
            dialog?.Dismiss();
            dialog = null;
            base.OnDestroy();
        }

        /// <summary>
        /// async void, so the catch block below is the only place failures are handled. The
        /// DownloadManager request is built once and enqueued on whichever permission branch
        /// succeeds.
        /// </summary>
        private async void MWebview_Download(object sender, DownloadEventArgs e)
        {
            var filename = Android.Net.Uri.Parse(e.Url).LastPathSegment;
            try
            {

                var request = new Android.App.DownloadManager.Request(Android.Net.Uri.Parse(e.Url));

                var mimetype = Android.Webkit.MimeTypeMap.Singleton;
                var fileExt = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(e.Url);
                // An extension MimeTypeMap does not know gives a null MIME type, which is passed
                // on as is.
                var fileType = mimetype.GetMimeTypeFromExtension(fileExt);

                request.SetMimeType(fileType);
                request.SetNotificationVisibility(Android.App.DownloadVisibility.VisibleNotifyCompleted);
                request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, filename);
                request.SetTitle(filename);
                request.SetDescription("Downloading");
                request.SetAllowedNetworkTypes(Android.App.DownloadNetwork.Mobile | Android.App.DownloadNetwork.Wifi);
                request.SetRequiresCharging(false);
                request.SetAllowedOverMetered(true);
                request.SetAllowedOverRoaming(true);
                // Forwarding the WebView's cookies lets DownloadManager fetch files that need the
                // page's session.
                var mCookies = CookieManager.Instance.GetCookie(e.Url);
                if (!string.IsNullOrEmpty(mCookies))
                {
                    request.AddRequestHeader("cookie", mCookies);
                }
                // From Android Q on, writing to the public Downloads folder through
                // DownloadManager needs no storage permission, so the request is enqueued
                // directly. On older versions it is enqueued directly only if the permission is
                // already granted.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
                {
                    var manager = (Android.App.DownloadManager)GetSystemService(DownloadService);
                    manager.Enqueue(request);
                    // The toast fires when the request is enqueued, not when the download
                    // completes.
                    Toast.MakeText(Application.Context, "File Downloaded", ToastLength.Long).Show();
                }
                else
                {
                    // Asks the user at runtime. A denial only shows a toast and drops the request.
                    if (await Permissions.RequestAsync<Permissions.StorageWrite>() == PermissionStatus.Granted)
                    {
                        var manager = (Android.App.DownloadManager)GetSystemService(DownloadService);
                        manager.Enqueue(request);
                        Toast.MakeText(Application.Context, "File Downloaded", ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(Application.Context, "File not downloaded", ToastLength.Long).Show();
                    }


                }
            }
            catch (Exception)
            {
                Toast.MakeText(Application.Context, "Fail Download File", ToastLength.Long).Show();
            }
        }



        internal class WebViewClientClass : WebViewClient
        {
            /// <summary>
            /// Starts true so that the first overridden navigation is marked as a redirect.
            /// </summary>
            bool loadingFinished = true;
            bool redirect;

            /// <summary>
            /// If no load is in progress, the navigation is flagged as a redirect. Returning true
            /// after LoadUrl cancels the original navigation and keeps it inside this view.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                base.ShouldOverrideUrlLoading(view, request);
                if (loadingFinished)
                {
                    redirect = true;
                }

                view.Settings.AllowContentAccess = true;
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
            /// For the initial LoadUrl, redirect is false, so the dialog is hidden. After an
            /// overridden link, the first finish only clears redirect and the next one runs the
            /// hide path.
            /// </summary>
            public override async void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                if (!redirect)
                {
                    loadingFinished = true;
                    // Captured before the two-second delay, so Hide acts on the same instance even
                    // if the static field is reassigned or cleared meanwhile.
                    var loadingDialog = dialog;
                    await Task.Delay(2000);
                    CookieManager cookieManager = CookieManager.Instance;
                    string cookies = cookieManager.GetCookie(url);
                    // Stores the cookie string for the finished URL under "CookiesOnUrl",
                    // overwriting the previous value on each finished load.
                    Preferences.Set("CookiesOnUrl", cookies);
                    loadingDialog?.Hide();
                }
                else
                {
                    redirect = false;
                }


            }

            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
            {

                // Nothing is overridden: the base WebViewClient cancels the load on an SSL error.
                base.OnReceivedSslError(view, handler, error);
            }

        }
    }
}
