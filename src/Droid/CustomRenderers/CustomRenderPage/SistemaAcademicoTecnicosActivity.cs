/*
 * Hosts a full-screen, portrait-only in-app browser that opens a fixed sign-in page, with back,
 * forward and close buttons and download handling. OnCreate builds a loading dialog around an
 * animated GIF read from the app's assets and shows it. It then wires up the WebView and its
 * buttons. The nested WebViewClient routes every navigation back into the same WebView and hides
 * the dialog two seconds after a page finishes, reaching it through the static dialog field that
 * OnCreate sets and OnDestroy clears. Downloads are handed to the system DownloadManager, asking
 * for storage-write permission first below Android 10.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Net = Android.Net;
using WebView = Android.Webkit.WebView;
using ImageButton = Android.Widget.ImageButton;

namespace MiroLia.Droid.CustomRenderers.CustomRenderPage
{
    /// <summary>
    /// Handling orientation and screen-size changes itself keeps the activity, its WebView history
    /// and the loading dialog alive instead of being recreated; Exported=true lets other apps start
    /// it.
    /// </summary>
    [global::Android.App.ActivityAttribute (Theme="@style/MainTheme", Exported=true, ConfigurationChanges=global::Android.Content.PM.ConfigChanges.Orientation| global::Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation=global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class SistemaAcademicoTecnicosActivity : Activity
	{
        WebView webView;
        ImageButton btnBack, btnForward, btnClose;
        Felipecsl.GifImageViewLibrary.GifImageView gifImageView;
        /// <summary>
        /// Static so the nested client can reach it without a reference to the activity; each
        /// OnCreate replaces it and OnDestroy clears it, so with two instances alive the newest one
        /// owns the field.
        /// </summary>
        public static AlertDialog dialog;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            // Window features must be requested before SetContentView, otherwise Android throws;
            // the flags make the window full screen and turn the screen on when it appears.
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            this.Window.AddFlags(WindowManagerFlags.Fullscreen | WindowManagerFlags.TurnScreenOn);

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                var field = typeof(MauiAppCompatActivity).GetField("statusBarHeight",
                            BindingFlags.NonPublic | BindingFlags.Instance);
                if (field == null)
                    field = typeof(MauiAppCompatActivity).GetField("_statusBarHeight",
                          BindingFlags.NonPublic | BindingFlags.Instance);
                field?.SetValue(this, 0);
            }
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_web);
           

            var metrics = this.Resources.DisplayMetrics;
            int width = metrics.WidthPixels;
            int height = metrics.HeightPixels;

            var layoutParams = new RelativeLayout.LayoutParams(width, height);
            layoutParams.AddRule(LayoutRules.AlignParentBottom);

            // The dialog is shown before the page starts loading and the client only ever hides
            // it, so once hidden it does not reappear for later navigations.
            dialog = new AlertDialog.Builder(this).Create();
            // xml animation layout
            var view = (this.GetSystemService(LayoutInflaterService) as LayoutInflater).Inflate(Resource.Layout.loading_image, null);
            // Fills the inflated GIF view with the asset's bytes and starts it playing before the
            // dialog appears; a missing asset makes the open call throw and aborts OnCreate.
            gifImageView = SetAnimatedImage(view.FindViewById<Felipecsl.GifImageViewLibrary.GifImageView>(Resource.Id.custom_gif), "MatriculaAnimated.gif");
            dialog.SetView(view);
            dialog.Show();

            webView = this.FindViewById<WebView>(Resource.Id.webview);
            btnBack = this.FindViewById<ImageButton>(Resource.Id.btn_back_webview);
            btnForward = this.FindViewById<ImageButton>(Resource.Id.btn_forwardWebview);
            btnClose = this.FindViewById<ImageButton>(Resource.Id.btn_close_webview);

            // Setting the client before LoadUrl makes the first page and every later link go
            // through it rather than an external browser.
            webView.SetWebViewClient(new WebViewClientClass());
            webView.Download += MWebview_Download;
            webView.LoadUrl("https://portal.school.example/UsersAccount/LoginWithAzureAD");
            
            // These settings are applied after LoadUrl is called; they enable script, windows
            // opened by script, and DOM storage for the loaded pages.
            WebSettings webSettings = webView.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.JavaScriptCanOpenWindowsAutomatically = true;
            webSettings.DomStorageEnabled = true;

            btnBack.Click += BtnBack_Click;
            btnForward.Click += BtnForward_Click;
            btnClose.Click += BtnClose_Click;
        }

        /// <summary>
        /// Taps are ignored when there is no forward history.
        /// </summary>
        void BtnForward_Click(object sender, EventArgs e)
        {
            if (webView.CanGoForward())
            {
                webView.GoForward();
            }
        }

        /// <summary>
        /// Loads the named GIF from the assets folder into the given view and starts its animation,
        /// returning that same view; the asset stream is disposed when the method returns, after
        /// its bytes are copied.
        /// </summary>
        Felipecsl.GifImageViewLibrary.GifImageView SetAnimatedImage(Felipecsl.GifImageViewLibrary.GifImageView pGifImageView, string pAnimatedGifName)
        {
            var cResult = pGifImageView;

            using var input = this.Assets.Open(pAnimatedGifName);

            var gifData = ConvertFileToByteArray(input);

            cResult.SetBytes(gifData);
            cResult.StartAnimation();

            return cResult;
        }
        /// <summary>
        /// Copies a stream of unknown length into a byte array in 16 KiB chunks until Read returns
        /// 0. For a 40,000-byte asset the reads return 16,384, 16,384 and 7,232 bytes, then 0,
        /// giving a 40,000-byte array; an empty stream yields an empty array. The caller keeps
        /// ownership of the input stream.
        /// </summary>
        byte[] ConvertFileToByteArray(Stream pInput)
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
        /// Steps back within the WebView's own history; with nothing to go back to, the tap is
        /// ignored rather than closing the activity.
        /// </summary>
        private void BtnBack_Click(object sender, EventArgs e)
        {
            if (webView.CanGoBack())
            {
                webView.GoBack();
            }
        }

        /// <summary>
        /// Ends the activity, which leads to OnDestroy removing the loading dialog.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// Dismisses the loading dialog so it does not outlive its window, then clears the shared
        /// field before the base cleanup runs.
        /// </summary>
        protected override void OnDestroy()
        {
            dialog?.Dismiss();
            dialog = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Builds a DownloadManager request that saves into the public Downloads folder under the
        /// URL's last path segment, with a MIME type looked up from the URL's extension. For
        /// example, a URL ending in /files/report.pdf is saved as report.pdf with type
        /// application/pdf. Being async void, the method relies on its try block to keep failures
        /// off the UI thread; the filename is computed before that block.
        /// </summary>
        async void MWebview_Download(object sender, DownloadEventArgs e)
        {
            var filename = Net.Uri.Parse(e.Url).LastPathSegment;

            try
            {
                DownloadManager.Request request = new DownloadManager.Request(Net.Uri.Parse(e.Url));
                MimeTypeMap mtm = MimeTypeMap.Singleton;
                var file = MimeTypeMap.GetFileExtensionFromUrl(e.Url);
                var Mimetype = mtm.GetMimeTypeFromExtension(file);
                request.SetMimeType(Mimetype);
                // The system notification stays visible after completion, which is where the real
                // outcome shows.
                request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, filename);
                request.SetTitle(filename);
                request.SetDescription("Downloading");
                // Any network, metered or roaming, is allowed and charging is not required, so
                // none of these conditions holds the download back.
                request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile);
                request.SetRequiresCharging(false);
                request.SetAllowedOverMetered(true);
                request.SetAllowedOverRoaming(true);

                // On Android 10 and later the request is queued without a permission check; below
                // that, the write permission is checked first and requested only if it is missing.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == global::Android.Content.PM.Permission.Granted)
                {
                    var dlManager = (DownloadManager)GetSystemService(Context.DownloadService);
                    dlManager.Enqueue(request);

                    // The toast appears once the request is queued, before the file has arrived.
                    Toast.MakeText(ApplicationContext, "File Downloaded", ToastLength.Long).Show();

                }
                else
                {
                    // Awaits the runtime prompt; a denial leaves the request unqueued and only
                    // shows a toast.
                    if (await Permissions.RequestAsync<Permissions.StorageWrite>() == PermissionStatus.Granted)
                    {
                        var dlManager = (DownloadManager)GetSystemService(Context.DownloadService);
                        dlManager.Enqueue(request);

                        Toast.MakeText(ApplicationContext, "File Downloaded", ToastLength.Long).Show();
                        
                    }
                    else
                    {
                        Toast.MakeText(ApplicationContext, "File not downloaded", ToastLength.Long).Show();
                    }
                }

            }
            catch (Exception ex)
            {
                Toast.MakeText(ApplicationContext, "Fail Download File", ToastLength.Long).Show();
            }
        }

         
        /// <summary>
        /// Keeps every navigation inside the WebView and decides when the loading dialog may be
        /// hidden, using loadingFinished for whether the last load completed and redirect for a
        /// load whose completion should not hide the dialog.
        /// </summary>
        internal class WebViewClientClass : WebViewClient
        {
            bool loadingFinished = true;
            bool redirect = false;
            /// <summary>
            /// Loads each requested URL itself and returns true so the WebView does not also handle
            /// it. Here redirect is set only when the previous page had already finished. So for a
            /// navigation started from a settled page, such as a link tap, the next OnPageFinished
            /// just clears the flag. A navigation intercepted mid-load leaves the flag unset.
            /// Content access is switched on each time.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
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
            public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                loadingFinished = false;
            }
            /// <summary>
            /// Unless a redirect is pending, marks loading finished and hides the dialog two
            /// seconds later. The dialog is copied from the static field before the delay, so the
            /// wait acts on the instance present at completion.
            /// </summary>
            public async override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
                try
                {
                    if (!redirect)
                    {
                        loadingFinished = true;
                        var loadingDialog = dialog;
                        await Task.Delay(2000);
                        loadingDialog?.Hide();
                    }
                    else
                    {
                        redirect = false;
                    }
                }
                catch (Exception ex)
                {
                    
                }
            }


            public override void OnReceivedSslError(Android.Webkit.WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
            {
                base.OnReceivedSslError(view, handler, error);
            }
        }
    }
}
