/*
 * Looks up the version number published for the app in the store for the current platform and
 * returns it as a string. On Android, the version is cut out of the store page's text with a
 * regular expression, and an empty string is returned when nothing matches. On other platforms, it
 * is read from the JSON lookup response.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiroLia.Services
{
    public  class AppVersionService
    {
        public AppVersionService()
        {
        }

        public async Task<string> GetLatestVersionAvailableOnStores()
        {
            string remoteVersion = "";

            string releaseId = "com.example.MiroLia";
            bool IsAndroid = DeviceInfo.Current.Platform == DevicePlatform.Android;

            string url = (IsAndroid) ? GeneralSetting.urlPlayStore + releaseId : GeneralSetting.urlAppStore + releaseId;

            using (var httpClient = new HttpClient())
            {
                var jsonResult = await httpClient.GetStringAsync(new Uri(url));

                if (IsAndroid)
                {
                    // Looks for text shaped like [["1.2.3"]]; the brackets and quotes are then
                    // stripped, leaving 1.2.3.
                    Match match = Regex.Match(jsonResult, "\\[\\[\"\\d+.\\d+.\\d+\"\\]\\]");

                    if (match.Groups.Count == 1 && match.Groups[0].Success)
                    {
                        remoteVersion = match.Value.Replace("[", "").Replace("]", "").Replace("\"", "");
                    }
                }
                else
                {
                    var dynObject = JObject.Parse(jsonResult);
                    if (dynObject != null)
                    {
                        // When results or its version entry is missing, the null-conditional chain
                        // yields null and the value falls back to "9.9.9".
                        remoteVersion = dynObject["results"]?[0]?["version"]?.ToString() ?? "9.9.9";

                    }
                    
                }
                
            }
            return remoteVersion;
        }
    }
}
