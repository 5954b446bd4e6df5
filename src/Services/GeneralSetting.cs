namespace MiroLia.Services
{
    /// <summary>
    /// Shared endpoints for hosted assets and the chat widget script.
    /// </summary>
    public class GeneralSetting
    {
        public GeneralSetting()
        {
        }

        public static string urlFtp = "https://webassets.university.example/assets/en/MiroLia/";
        public static string botMakerUrl = "https://go.botmaker.com/rest/webchat/p/YOUR_BOTMAKER_ID/init.js";
        /// <summary>
        /// Store version look-ups (the release id is appended) and the translation service.
        /// </summary>
        public static string urlPlayStore = "https://play.google.com/store/apps/details?id=";
        public static string urlAppStore = "http://itunes.apple.com/lookup?bundleId=";
        public static string urlTranslate = "https://translate.googleapis.com/translate_a/single";
    }
}
