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
    }
}
