/*
 * Translates Spanish text into English through the configured translation endpoint, but only when
 * the given language contains "en"; otherwise the text comes back unchanged.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace MiroLia.Utilities
{
    public class TranslateText
    {
        public TranslateText()
        {
        }

        public string TranslateNewsText(string Word, string FromLanguage)
        {
            string strTranslatedValue = "";
            // E.g. "en-US" goes on to translation and "es-CR" returns Word as it is; a null
            // FromLanguage throws.
            if (!FromLanguage.Contains("en")) return Word;

            string FinalLanguage = "en";
            string InitialLanguage = "es";

            string GoogleURL = $"{Services.GeneralSetting.urlTranslate}?client=gtx&sl={InitialLanguage}&tl={FinalLanguage}&dt=t&q={HttpUtility.UrlEncode(Word)}";
            WebClient webClient = new WebClient
            {
                Encoding = System.Text.Encoding.UTF8
            };
            // The download sits outside the try, so a network failure reaches the caller instead
            // of falling back to Word.
            strTranslatedValue = webClient.DownloadString(GoogleURL);

            try
            {
                // Keeps the characters from index 4 up to the next double quote. When no quote
                // follows, the length is negative and the catch returns the original word.
                strTranslatedValue = strTranslatedValue.Substring(4, strTranslatedValue.IndexOf("\"", 4, StringComparison.Ordinal) - 4);
            }
            catch (Exception)
            {
                strTranslatedValue = Word;
            }
            return strTranslatedValue;
        }
    }
}
