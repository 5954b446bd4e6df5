/*
 * A full-screen, portrait-only browser screen. It opens the address passed in the intent extra
 * "PageLink" in a WebView and adds back, forward and close buttons. While the first page loads, it
 * shows an AlertDialog holding an animated GIF read from the app's assets. The dialog lives in a
 * static field so that the nested WebViewClientClass, which has no reference to the activity, can
 * hide it two seconds after a page finishes. OnDestroy dismisses the dialog and clears the field;
 * Close only calls Finish, which leads there.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using System;
using System.IO;
using WebView = Android.Webkit.WebView;
using ImageButton = Android.Widget.ImageButton;
using View = Android.Views.View;

namespace MiroLia.Droid.CustomRenderers.CustomRenderPage
{
    /// <summary>
    /// Correo académico en la web, cuando Outlook no está instalado
    /// </summary>
    [Activity(Theme = "@style/MainTheme", Exported = false, ConfigurationChanges =
      global::Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class EmailActivity : Activity
    {
        /// <summary>
        /// This field and the three buttons are set in OnCreate after SetContentView, so they are
        /// null until then.
        /// </summary>
        WebView webView;

        ImageButton btnBack;
        ImageButton btnForward;
        ImageButton btnClose;
        /// <summary>
        /// The one dialog reference shared by every EmailActivity and its WebView client; opening a
        /// second instance replaces the reference held for the first.
        /// </summary>
        public static Android.App.AlertDialog dialog;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Window features must be requested before SetContentView adds content, or Android
            // throws, so this comes first.
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen |
                    Android.Views.WindowManagerFlags.TurnScreenOn);
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.LoadWebPageLayout);

            //Mostrar un loading mientras carga el correo
            dialog = new Android.App.AlertDialog.Builder(this).Create();
            LayoutInflater inflater = (LayoutInflater)this.GetSystemService(Android.Content.Context.LayoutInflaterService);
            // The DoubleButton layout is inflated without a parent only to serve as the dialog's
            // content; the GIF view is looked up inside it, not in the activity.
            View customView = inflater.Inflate(Resource.Layout.DoubleButton, null);
            var gifImageView = customView.FindViewById<Felipecsl.GifImageViewLibrary.GifImageView>(Resource.Id.animatedImg);
            using (var stream = this.Assets.Open("OfficeAnimated.gif"))
            using (var bytes = new MemoryStream())
            {
                // The asset is copied fully into memory because SetBytes takes a byte array; both
                // streams are closed before the animation starts.
                stream.CopyTo(bytes);
                gifImageView.SetBytes(bytes.ToArray());
            }
            gifImageView.StartAnimation();
            dialog.SetView(customView);
            dialog.Show();

            webView = FindViewById<WebView>(Resource.Id.browser);
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnForward = FindViewById<ImageButton>(Resource.Id.btnForward);
            btnClose = FindViewById<ImageButton>(Resource.Id.btnClose);
            // The client is set before LoadUrl so that the very first load and every later link go
            // through it and stay inside this WebView.
            webView.SetWebViewClient(new WebViewClientClass());
            WebSettings webSettings = webView.Settings;
            webSettings.JavaScriptEnabled = true;
            webSettings.JavaScriptCanOpenWindowsAutomatically = true;
            webSettings.DomStorageEnabled = true;
            // If the intent carries no "PageLink" extra, GetStringExtra returns null.
            webView.LoadUrl(Intent.GetStringExtra("PageLink"));
            btnBack.Click += BtnBack_Click;
            btnForward.Click += BtnForward_Click;
            btnClose.Click += BtnClose_Click;
        }

        private void BtnForward_Click(object sender, EventArgs e)
        {
            // Going forward only when history allows it makes a tap at the newest page do nothing.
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

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Finish();
        }

        protected override void OnDestroy()
        {
            // Dismissing here keeps the dialog from outliving the activity's window. Clearing the
            // field makes any later OnPageFinished find null and hide nothing.
            dialog?.Dismiss();
            dialog = null;
            base.OnDestroy();
        }

        internal class WebViewClientClass : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                // Every navigation is loaded into the same view, and returning true tells the
                // WebView the request was handled.
                view.LoadUrl(request.Url.ToString());
                return true;
            }

            public override async void OnPageFinished(WebView view, string url)
            {
                // The dialog is read before the two-second wait. A dialog dismissed in the
                // meantime is still the one hidden, and nothing is hidden if OnDestroy cleared the
                // field first. Hide keeps the dialog, so each later page finish hides it again
                // harmlessly.
                var loadingDialog = dialog;
                await System.Threading.Tasks.Task.Delay(2000);
                loadingDialog?.Hide();
            }
        }
    }
}
