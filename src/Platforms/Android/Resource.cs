/*
 * Integer identifiers for the layouts, view ids and drawable that the Android code passes to
 * SetContentView, FindViewById and LayoutInflater.Inflate. Every value must match the id the
 * Android build gives to the resource of that name. A wrong number makes a lookup find another
 * view or no view.
 */
namespace MiroLia
{
    /// <summary>
    /// Identificadores de los recursos de Android (layouts, vistas e íconos) que usa el código
    /// </summary>
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int notification_bigicon = 2131165184;
        }

        public partial class Id
        {
            public const int gifImageView = 2131230721;
            public const int AppWeb_Browser = 2131230722;
            public const int AppWeb_BtnBack = 2131230723;
            public const int AppWeb_BtnClose = 2131230724;
            public const int AppWeb_BtnForward = 2131230725;
            public const int action_bar = 2131230726;
            public const int animatedImg = 2131230727;
            /// <summary>
            /// EmailActivity looks up its WebView with this id; browser, webview, webView and
            /// AppWeb_Browser are four distinct ids, so the name must match the one in the layout.
            /// </summary>
            public const int browser = 2131230728;
            public const int btnOk = 2131230729;
            public const int btnUrlDir = 2131230730;
            public const int btn_back_webview = 2131230731;
            public const int btn_close_webview = 2131230732;
            public const int btn_forwardWebview = 2131230733;
            public const int customAlert_GifImage = 2131230734;
            public const int custom_gif = 2131230735;
            public const int llNotification = 2131230736;
            public const int txtMessage = 2131230737;
            public const int txtTitle = 2131230738;
            public const int webview = 2131230739;
            /// <summary>
            /// EmailActivity's back, forward and close buttons use these three ids, not the AppWeb_
            /// or btn_..._webview ones.
            /// </summary>
            public const int btnBack = 2131230831;
            public const int btnClose = 2131230832;
            public const int btnForward = 2131230833;
            public const int webView = 2131231255;
        }

        public partial class Layout
        {
            public const int Activity_AppWeb = 2131427329;
            public const int AppWeb_CustomAlert = 2131427330;
            public const int DoubleButton = 2131427331;
            /// <summary>
            /// EmailActivity's content layout; DoubleButton below is the layout inflated into its
            /// loading dialog, which must contain animatedImg.
            /// </summary>
            public const int LoadWebPageLayout = 2131427332;
            public const int activity_web = 2131427333;
            public const int loading_image = 2131427334;
            public const int notificationLayout = 2131427335;
            public const int dialoggifimage = 2131427380;
            public const int PortalStudentlayout = 2131427381;
        }
    }
}
