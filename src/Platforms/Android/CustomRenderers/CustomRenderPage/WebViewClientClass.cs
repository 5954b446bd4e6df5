/*
 * Keeps links inside the WebView and hides PortalStudentActivity.dialog two seconds after loading
 * ends, skipping the finish events of redirects. A navigation that starts while the previous one
 * is still loading sets redirect, so the next OnPageFinished only clears that flag. For example, a
 * link that redirects once makes the first finish clear redirect, and only the second one sets
 * loadingFinished and hides the dialog.
 */
using Android.Graphics;
using Android.Webkit;
using WebView = Android.Webkit.WebView;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomRenderPage
{
    /// <summary>
    /// Cliente del WebView de PortalStudentActivity: abre los enlaces dentro del WebView y esconde
    /// el loading cuando termina de cargar la página
    /// </summary>
    internal class WebViewClientClass : WebViewClient
    {
        bool loadingFinished = true;
        bool redirect = false;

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

        public override async void OnPageFinished(WebView view, string url)
        {
            if (!redirect)
            {
                loadingFinished = true;
                var loadingDialog = PortalStudentActivity.dialog;
                await System.Threading.Tasks.Task.Delay(2000);
                loadingDialog?.Hide();
            }
            else
            {
                redirect = false;
            }
        }
    }
}
