// Stand-in for Mono.Android's Android.Webkit: a WebView that records each URL it loads, keeps its
// back/forward history and tells its WebViewClient, plus settings, downloads, MIME types and cookies.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowContentAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public class SslErrorHandler : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing here, whereas Android's handler stops the load that hit the certificate
        /// error.
        /// </summary>
        public void Cancel()
        {
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
    }

    public class DownloadEventArgs : EventArgs
    {
        public DownloadEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }

    public class WebView : ViewGroup
    {
        sealed class Request : IWebResourceRequest
        {
            public Android.Net.Uri Url { get; init; }
        }

        readonly List<string> _history = new();
        int _index = -1;
        WebViewClient _client;

        public WebSettings Settings { get; } = new();

        /// <summary>The page shown now.</summary>
        public string Url => _index >= 0 ? _history[_index] : null;

        public event EventHandler<DownloadEventArgs> Download;

        public void SetWebViewClient(WebViewClient client) => _client = client;

        /// <summary>
        /// Android's loadUrl returns at once and reports OnPageStarted and OnPageFinished later on
        /// the main thread; here both callbacks run synchronously inside this call, with a null
        /// favicon.
        /// </summary>
        public void LoadUrl(string url)
        {
            lock (AndroidHost.LoadedUrls)
                AndroidHost.LoadedUrls.Add(url);
            _history.RemoveRange(_index + 1, _history.Count - _index - 1);
            _history.Add(url);
            _index++;
            Show();
        }

        public bool CanGoBack() => _index > 0;
        public bool CanGoForward() => _index < _history.Count - 1;

        /// <summary>
        /// Android's goBack does nothing when there is no earlier entry; this one lowers the index
        /// anyway.
        /// </summary>
        public void GoBack()
        {
            _index--;
            Show();
        }

        public void GoForward()
        {
            _index++;
            Show();
        }

        /// <summary>A tap on a link in the page: the client may take the navigation over, else the page loads.</summary>
        public void ClickLink(string url)
        {
            if (_client == null || !_client.ShouldOverrideUrlLoading(this, new Request { Url = Android.Net.Uri.Parse(url) }))
                LoadUrl(url);
        }

        /// <summary>A link in the page that the server answers with a file: the WebView hands it to its download listener.</summary>
        public void RequestDownload(string url) => Download?.Invoke(this, new DownloadEventArgs(url));

        void Show()
        {
            _client?.OnPageStarted(this, Url, null);
            _client?.OnPageFinished(this, Url);
        }
    }

    public class MimeTypeMap : Java.Lang.Object
    {
        static readonly Dictionary<string, string> Types = new(StringComparer.OrdinalIgnoreCase)
        {
            ["pdf"] = "application/pdf",
            ["doc"] = "application/msword",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["ppt"] = "application/vnd.ms-powerpoint",
            ["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
            ["zip"] = "application/zip",
            ["txt"] = "text/plain",
            ["html"] = "text/html",
            ["jpg"] = "image/jpeg",
            ["jpeg"] = "image/jpeg",
            ["png"] = "image/png",
        };

        public static MimeTypeMap Singleton { get; } = new();

        public static string GetFileExtensionFromUrl(string url)
        {
            var path = url.Split('#')[0].Split('?')[0];
            var name = path[(path.LastIndexOf('/') + 1)..];
            var dot = name.LastIndexOf('.');
            return dot >= 0 ? name[(dot + 1)..] : string.Empty;
        }

        /// <summary>
        /// Only the thirteen extensions listed above resolve here; Android's map knows many more
        /// and returns a type for, say, "mp4", where this gives null.
        /// </summary>
        public string GetMimeTypeFromExtension(string extension) =>
            extension != null && Types.TryGetValue(extension, out var type) ? type : null;
    }

    /// <summary>The WebViews here fetch nothing, so no page has set a cookie.</summary>
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new();

        public string GetCookie(string url) => null;
    }
}
