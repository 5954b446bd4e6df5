/*
 * Shows a web page, passed in through the intent's "PageLink" extra, inside a full-screen portrait
 * WebView with back, forward and close buttons. OnCreate removes the title and status bar and
 * shows an animated loading dialog built from an asset GIF. It then wires the WebView, loads the
 * link and enables JavaScript and DOM storage. The link is kept in _pageLink so IsPortalUrl can
 * later tell whether a download comes from the same site. Downloads started by the page go through
 * MWebview_Download to the system DownloadManager, which adds a stored cookie header only for
 * same-site URLs and asks for storage permission where the Android version needs it.
 */
using System;
using System.IO;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Platform;
using Application = Microsoft.Maui.Controls.Application;
using Color = Android.Graphics.Color;
using WebView = Android.Webkit.WebView;
using ImageButton = Android.Widget.ImageButton;





namespace MiroLia.Platforms.Android.CustomRenderers.CustomRenderPage
{
    [Activity(Theme = "@style/Maui.SplashTheme", Exported = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class PortalStudentActivity : Activity
    {

        WebView webView;

        ImageButton btnBack;
        ImageButton btnForward;
        ImageButton btnClose;

        /// <summary>
        /// Public and static, so one dialog slot is shared by every instance of this activity and
        /// can be reached from outside it; OnDestroy dismisses it and sets it back to null.
        /// </summary>
        public static AlertDialog dialog;
        private Felipecsl.GifImageViewLibrary.GifImageView gifImageView;
        /// <summary>
        /// The link loaded at creation; IsPortalUrl compares download URLs against its host and
        /// scheme.
        /// </summary>
        private string _pageLink;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Window features have to be requested before base.OnCreate and SetContentView, which
            // is why this call comes first.
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);//Delete the space of the status bar at the top

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                FieldInfo statusBarHeightField = typeof(Microsoft.Maui.MauiAppCompatActivity).GetField("statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);

                if (statusBarHeightField == null)
                {
                    statusBarHeightField = typeof(Microsoft.Maui.MauiAppCompatActivity).GetField("_statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                }

                statusBarHeightField?.SetValue(this, 0);
            }


            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.PortalStudentlayout);

            DisplayMetrics dm = Resources.DisplayMetrics;

            //Desaparecer statusbar
            int displayWidth = dm.WidthPixels;
            int displayHeigth = dm.HeightPixels;

            // Sized to the full display in pixels and aligned to the parent's bottom; these
            // parameters are given to the dialog view so the loading view takes the whole display
            // size.
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(displayWidth, displayHeigth);
            layoutParams.AddRule(LayoutRules.AlignParentBottom);


            //Mostrar un loading mientras se carga la pagina por q demora un toque
            dialog = new AlertDialog.Builder(this).Create();
            var content = this.GetSystemService(Context.LayoutInflaterService);
            var view = ((LayoutInflater)content).Inflate(Resource.Layout.dialoggifimage, null);
            view.LayoutParameters = layoutParams;
            // SetAnimatedImage loads the asset and starts the animation before the dialog is
            // shown, so the GIF is already running when the dialog appears.
            gifImageView = SetAnimatedImage(view.FindViewById<Felipecsl.GifImageViewLibrary.GifImageView>(Resource.Id.gifImageView), "MatriculaAnimated.gif");
            dialog.SetView(view);

            dialog.Show();


            webView = FindViewById<WebView>(Resource.Id.webView);
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnForward = FindViewById<ImageButton>(Resource.Id.btnForward);
            btnClose = FindViewById<ImageButton>(Resource.Id.btnClose);

            // The client and the download handler are attached before LoadUrl, so they are already
            // in place for the first navigation.
            webView.SetWebViewClient(new WebViewClientClass());
            webView.Download += MWebview_Download;

            // A missing extra gives null, and IsPortalUrl then returns false for every download.
            string vLinkApi = Intent.GetStringExtra("PageLink");
            _pageLink = vLinkApi;
            webView.LoadUrl(vLinkApi);

            //Enable Javascript
            WebSettings webSettings = webView.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.JavaScriptCanOpenWindowsAutomatically = true;
            webSettings.DomStorageEnabled = true;
            // Pages loaded from file URLs may not read other files or reach other origins.
            webSettings.AllowUniversalAccessFromFileURLs = false;
            webSettings.AllowFileAccessFromFileURLs = false;

            btnBack.Click += BtnBack_Click;
            btnForward.Click += BtnForward_Click;
            btnClose.Click += BtnClose_Click;
        }

        /// <summary>
        /// Forward and back only move when the WebView has history in that direction, so extra taps
        /// do nothing.
        /// </summary>
        void BtnForward_Click(object sender, EventArgs e)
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
        /// Finishing the activity leads to OnDestroy, which also dismisses the loading dialog if it
        /// is still open.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.Finish();
        }

        protected override void OnDestroy()
        {
            // The null-conditional call covers a dialog that has already been cleared; setting the
            // static field to null drops the dialog reference.
            dialog?.Dismiss();
            dialog = null;
            base.OnDestroy();
        }
        /// <summary>
        /// Reads the whole named asset into memory, gives the bytes to the given view and starts
        /// the animation; the same view is returned so the caller can keep it.
        /// </summary>
        private Felipecsl.GifImageViewLibrary.GifImageView SetAnimatedImage(Felipecsl.GifImageViewLibrary.GifImageView pGifImageView, string pAnimatedGifName)
        {
            //Inicializar el loading Holding
            Felipecsl.GifImageViewLibrary.GifImageView gifImageView = pGifImageView;

            // Read your .gif file into a byte[]
            using Stream input = this.Assets.Open(pAnimatedGifName);
            byte[] bytes = ConvertFileToByteArray(input);


            // Assign the byte[] to your GifImageView
            gifImageView.SetBytes(bytes);


            // Start the gif animation. Call this once to start.
            gifImageView.StartAnimation();
            return gifImageView;
        }
        /// <summary>
        /// Returns true only when both strings are set, the portal link has a host, and both the
        /// host and the scheme match without regard to case. Hosts that differ only in letter case
        /// therefore match, but the same host over http and https does not, and paths are never
        /// compared.
        /// </summary>
        private bool IsPortalUrl(string pUrl)
        {
            if (string.IsNullOrEmpty(_pageLink) || string.IsNullOrEmpty(pUrl))
            {
                return false;
            }
            var portal = global::Android.Net.Uri.Parse(_pageLink);
            var target = global::Android.Net.Uri.Parse(pUrl);
            return !string.IsNullOrEmpty(portal.Host)
                && string.Equals(portal.Host, target.Host, StringComparison.OrdinalIgnoreCase)
                && string.Equals(portal.Scheme, target.Scheme, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Copies the stream into memory in 16 KB chunks until Read returns 0. For example, a 40 KB
        /// asset is typically read as 16, 16 and 8 KB, and then a zero read ends the loop.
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
        /// <summary>
        /// Builds a DownloadManager request that saves the file to the public Downloads folder
        /// under the URL's last path segment and shows a notification when it is done. Any
        /// exception is caught and shown as a toast, because an async void handler has no caller to
        /// receive it.
        /// </summary>
        async void MWebview_Download(object sender, DownloadEventArgs e)
        {
            string fileName = global::Android.Net.Uri.Parse(e.Url).LastPathSegment;
            try
            {
                DownloadManager.Request dlRequest = new DownloadManager.Request(global::Android.Net.Uri.Parse(e.Url));
                var mimeTypeMap = global::Android.Webkit.MimeTypeMap.Singleton;
                // The MIME type is looked up from the URL's file extension; an unknown extension
                // gives a null MIME type.
                var extension = global::Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(e.Url);
                var mimeType = mimeTypeMap.GetMimeTypeFromExtension(extension);
                dlRequest.SetMimeType(mimeType);
                dlRequest.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                dlRequest.SetDestinationInExternalPublicDir(global::Android.OS.Environment.DirectoryDownloads, fileName);
                dlRequest.SetTitle(fileName);
                dlRequest.SetDescription("Downloading");
                dlRequest.SetAllowedNetworkTypes(DownloadNetwork.Mobile | DownloadNetwork.Wifi);
                dlRequest.SetRequiresCharging(false);
                dlRequest.SetAllowedOverMetered(true);
                dlRequest.SetAllowedOverRoaming(true);
                // The saved cookie is added only when the download shares the portal page's host
                // and scheme, so this header is never added for other sites.
                if (IsPortalUrl(e.Url))
                {
                    string cookie = Preferences.Get("CookiesOnUrl", string.Empty);
                    dlRequest.AddRequestHeader("cookie", cookie.ToString());
                }
                DownloadManager manager = (DownloadManager)this.GetSystemService(Context.DownloadService);

                // From Android Q onward the permission check is skipped; on older versions an
                // existing WriteExternalStorage grant lets the request be queued at once.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q || ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                {

                    manager.Enqueue(dlRequest);
                    // The toast is shown as soon as the request is queued, before the download
                    // itself finishes.
                    Toast.MakeText(this.ApplicationContext, "File Downloaded", ToastLength.Long).Show();
                }
                else
                {
                    // Otherwise the user is asked for permission; if they deny it, the request is
                    // never queued and a failure toast is shown instead.
                    if (await Permissions.RequestAsync<Permissions.StorageWrite>() == PermissionStatus.Granted)
                    {
                        manager.Enqueue(dlRequest);
                        Toast.MakeText(this.ApplicationContext, "File Downloaded", ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(this.ApplicationContext, "File not downloaded", ToastLength.Long).Show();
                    }

                }
            }
            catch (Exception)
            {
                Toast.MakeText(this.ApplicationContext, "Fail Download File", ToastLength.Long).Show();
            }
        }
    }
}
