/*
 * Five thin HTTP clients for one backend. Each holds an HttpClient supplied by its creator and a
 * BaseUrl that starts as APIUrl.urlApiAccess and can be changed per instance. Every method only
 * builds a path under api/, with an escaped query string or a body object, and hands it to
 * ApiRequest.SendAsync. SendAsync joins the path to the base, sends it with a JSON Accept header,
 * throws ApiException on any non-success status and turns the response text into the result type.
 * Methods returning a plain Task call SendAsync<object> and drop the answer, but an answer that is
 * not valid JSON still makes them fail.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MiroLia.Services;
using Newtonsoft.Json;

namespace ApiAccess
{
    public partial class UserEmailModelsClient
    {
        /// <summary>
        /// The HttpClient comes from the caller and is never disposed here, so the caller owns its
        /// lifetime and may share one instance among all these clients.
        /// </summary>
        private readonly HttpClient _httpClient;
        public UserEmailModelsClient(HttpClient httpClient) { _httpClient = httpClient; }
        /// <summary>
        /// A base with or without a trailing slash gives the same address, because SendAsync trims
        /// trailing slashes before adding "/" and the path.
        /// </summary>
        public string BaseUrl { get; set; } = APIUrl.urlApiAccess;

        /// <summary>
        /// The email goes through Uri.EscapeDataString, so "@" becomes %40 and "+" becomes %2B
        /// instead of being read as a space; a null email throws ArgumentNullException before any
        /// request is sent.
        /// </summary>
        public Task SaveLastLoginAsync(string email)
            => ApiRequest.SendAsync<object>(_httpClient, HttpMethod.Post, BaseUrl, "api/UserEmailModels/SaveLastLogin?email=" + Uri.EscapeDataString(email));

        public Task<ICollection<UserNotificationModel>> GetUserNotificationsAsync(string email)
            => ApiRequest.SendAsync<ICollection<UserNotificationModel>>(_httpClient, HttpMethod.Get, BaseUrl, "api/UserEmailModels/GetUserNotifications?email=" + Uri.EscapeDataString(email));

        /// <summary>
        /// The flag is written as lowercase "true"/"false" by hand, since bool.ToString would give
        /// "True"; for example "a@b", 7 and true give
        /// "...?email=a%40b&amp;campaignId=7&amp;viewed=true".
        /// </summary>
        public Task PostNotificationManagmentAsync(string email, int campaignId, bool viewed)
            => ApiRequest.SendAsync<object>(_httpClient, HttpMethod.Post, BaseUrl, "api/UserEmailModels/PostNotificationManagment?email=" + Uri.EscapeDataString(email) + "&campaignId=" + campaignId + "&viewed=" + (viewed ? "true" : "false"));

        public Task PostMarkAllReadAsync(string email)
            => ApiRequest.SendAsync<object>(_httpClient, HttpMethod.Post, BaseUrl, "api/UserEmailModels/PostMarkAllRead?email=" + Uri.EscapeDataString(email));
    }

    public partial class NewModelsClient
    {
        private readonly HttpClient _httpClient;
        public NewModelsClient(HttpClient httpClient) { _httpClient = httpClient; }
        public string BaseUrl { get; set; } = APIUrl.urlApiAccess;

        public Task<ICollection<NewModel>> GetNewsAppAsync()
            => ApiRequest.SendAsync<ICollection<NewModel>>(_httpClient, HttpMethod.Get, BaseUrl, "api/NewModels/GetNewsApp");

        /// <summary>
        /// The body object is serialized to JSON with Newtonsoft's default settings inside
        /// SendAsync.
        /// </summary>
        public Task InsertNewsViewAsync(NewsViewUsers body)
            => ApiRequest.SendAsync<object>(_httpClient, HttpMethod.Post, BaseUrl, "api/NewModels/InsertNewsView", body);
    }

    public partial class InstitutionalCalendarClient
    {
        private readonly HttpClient _httpClient;
        public InstitutionalCalendarClient(HttpClient httpClient) { _httpClient = httpClient; }
        public string BaseUrl { get; set; } = APIUrl.urlApiAccess;

        public Task<ICollection<InstitutionalCalendarModel>> GetEventsForAppAsync()
            => ApiRequest.SendAsync<ICollection<InstitutionalCalendarModel>>(_httpClient, HttpMethod.Get, BaseUrl, "api/InstitutionalCalendar/GetEventsForApp");
    }

    public partial class MicrosoftGraphClient
    {
        private readonly HttpClient _httpClient;
        public MicrosoftGraphClient(HttpClient httpClient) { _httpClient = httpClient; }
        public string BaseUrl { get; set; } = APIUrl.urlApiAccess;

        /// <summary>
        /// The Teams meeting link of the course's team, or an empty text when it has none.
        /// </summary>
        public Task<string> GetUrlTeamsAsync(string courseName)
            => ApiRequest.SendAsync<string>(_httpClient, HttpMethod.Get, BaseUrl, "api/MicrosoftGraph/GetUrlTeams?courseName=" + Uri.EscapeDataString(courseName ?? ""));
    }

    public partial class DeviceTokenModelsClient
    {
        private readonly HttpClient _httpClient;
        public DeviceTokenModelsClient(HttpClient httpClient) { _httpClient = httpClient; }
        public string BaseUrl { get; set; } = APIUrl.urlApiAccess;

        public Task PostDeviceTokenModelAsync(DeviceTokenModel body)
            => ApiRequest.SendAsync<object>(_httpClient, HttpMethod.Post, BaseUrl, "api/DeviceTokenModels/PostDeviceTokenModel", body);
    }

    /// <summary>
    /// The request every client method makes: JSON in and out, ApiException on a failed status.
    /// </summary>
    internal static class ApiRequest
    {
        /// <summary>
        /// Every client method goes through here: the method and relative path decide the request,
        /// an optional body becomes JSON, and the result is deserialized as T.
        /// </summary>
        internal static async Task<T> SendAsync<T>(HttpClient client, HttpMethod method, string baseUrl, string path, object body = null)
        {
            // Trimming slashes from the base and adding exactly one "/" gives a single separator
            // whether or not the base ends in one.
            using var request = new HttpRequestMessage(method, baseUrl.TrimEnd('/') + "/" + path);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // A POST without a body object still gets empty JSON content, so it carries a
            // Content-Type and a zero-length body; a GET without a body gets no content at all.
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            else if (method == HttpMethod.Post)
                request.Content = new StringContent("", Encoding.UTF8, "application/json");

            // ConfigureAwait(false) lets the rest of this method run off the caller's
            // synchronization context; callers resume on their own context when they await.
            using var response = await client.SendAsync(request).ConfigureAwait(false);
            // The body is read before the status is checked, so a failed call can still carry the
            // server's text in the ApiException.
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            int status = (int)response.StatusCode;
            if (!response.IsSuccessStatusCode)
                throw new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, text, null);
            try
            {
                // An empty body gives default(T), which is null for every type used by the
                // clients; a body of "null" also gives null through Newtonsoft.
                return string.IsNullOrEmpty(text) ? default : JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException e)
            {
                // The original JsonException is kept as the inner exception, together with the
                // status and the raw text that could not be parsed.
                throw new ApiException("Could not deserialize the response body.", status, text, e);
            }
        }
    }
}
