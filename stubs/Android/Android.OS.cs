// Stand-in for Mono.Android's Android.OS, Android.Util, Android.Net and Android.Manifest: bundles,
// the platform version, the public folders, logging, display metrics and Android's Uri.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        O = 26,
        Q = 29,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in device runs Android 14.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2340;
    }

    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            System.Console.Error.WriteLine($"E/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Net
{
    /// <summary>Android's Uri keeps the text as given (no scheme is added), so it also holds "www.x/y".</summary>
    public class Uri : Java.Lang.Object
    {
        readonly string _text;
        readonly System.Uri _uri;

        Uri(string text)
        {
            _text = text;
            System.Uri.TryCreate(text, System.UriKind.Absolute, out _uri);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _uri?.Scheme;
        public string Host => _uri?.Host;

        /// <summary>The path's last non-empty segment, decoded; null when the path has none.</summary>
        public string LastPathSegment
        {
            get
            {
                var segments = _uri?.AbsolutePath.Split('/', System.StringSplitOptions.RemoveEmptyEntries);
                return segments is { Length: > 0 } ? System.Uri.UnescapeDataString(segments[^1]) : null;
            }
        }

        public override string ToString() => _text;
    }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object
    {
    }
}
