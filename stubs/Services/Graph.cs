// Stands in for Microsoft.Graph 4.x (its DelegateAuthenticationProvider needs Graph.Core 2.x, not
// served): the requests the app makes, sent as real HTTP requests to DefaultBaseUrl with the
// Authorization header the app's provider sets. A non-success answer throws ServiceException.
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Graph
{
    public delegate Task AuthenticateRequestAsyncDelegate(HttpRequestMessage request);

    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        private readonly AuthenticateRequestAsyncDelegate _authenticateRequestAsyncDelegate;

        public DelegateAuthenticationProvider(AuthenticateRequestAsyncDelegate authenticateRequestAsyncDelegate)
            => _authenticateRequestAsyncDelegate = authenticateRequestAsyncDelegate;

        public Task AuthenticateRequestAsync(HttpRequestMessage request) => _authenticateRequestAsyncDelegate(request);
    }

    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message) { }
    }

    public class GraphServiceClient
    {
        /// <summary>
        /// This base address is static and settable, shared by every client, so requests can go to
        /// a local server; the SDK keeps the base URL on each client instead.
        /// </summary>
        public static string DefaultBaseUrl { get; set; } = "https://graph.microsoft.com/v1.0";

        private static readonly HttpClient _httpClient = new();

        internal static readonly JsonSerializerSettings JsonSettings = new()
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter(new CamelCaseNamingStrategy()) }
        };

        private readonly IAuthenticationProvider _authenticationProvider;

        public GraphServiceClient(IAuthenticationProvider authenticationProvider) => _authenticationProvider = authenticationProvider;

        public UserRequestBuilder Me => new(this);

        internal async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, HttpContent content = null)
        {
            // No retry, redirect or other SDK middleware runs here: each call makes one plain
            // request.
            var request = new HttpRequestMessage(method, DefaultBaseUrl.TrimEnd('/') + path) { Content = content };
            await _authenticationProvider.AuthenticateRequestAsync(request);
            var response = await _httpClient.SendAsync(request);
            // Only a message is kept, holding the status code, reason, method and path. The SDK's
            // ServiceException also carries the status code and the error parsed from the response
            // body, which is not read here.
            if (!response.IsSuccessStatusCode)
                throw new ServiceException($"{(int)response.StatusCode} {response.ReasonPhrase}: {method} {path}");
            return response;
        }
    }

    public class UserRequestBuilder
    {
        private readonly GraphServiceClient _client;

        internal UserRequestBuilder(GraphServiceClient client) => _client = client;

        public UserRequest Request() => new(_client);
        public ProfilePhotoRequestBuilder Photo => new(_client);
        public UserSendMailRequestBuilder SendMail(Message message, bool? saveToSentItems) => new(new UserSendMailRequest(_client, message, saveToSentItems));
    }

    public class UserRequest
    {
        private readonly GraphServiceClient _client;

        internal UserRequest(GraphServiceClient client) => _client = client;

        public async Task<User> GetAsync()
        {
            var response = await _client.SendAsync(HttpMethod.Get, "/me");
            return JsonConvert.DeserializeObject<User>(await response.Content.ReadAsStringAsync(), GraphServiceClient.JsonSettings);
        }
    }

    public class ProfilePhotoRequestBuilder
    {
        private readonly GraphServiceClient _client;

        internal ProfilePhotoRequestBuilder(GraphServiceClient client) => _client = client;

        public ProfilePhotoContentRequestBuilder Content => new(_client);
    }

    public class ProfilePhotoContentRequestBuilder
    {
        private readonly GraphServiceClient _client;

        internal ProfilePhotoContentRequestBuilder(GraphServiceClient client) => _client = client;

        public ProfilePhotoContentRequest Request() => new(_client);
    }

    public class ProfilePhotoContentRequest
    {
        private readonly GraphServiceClient _client;

        internal ProfilePhotoContentRequest(GraphServiceClient client) => _client = client;

        public async Task<Stream> GetAsync()
        {
            var response = await _client.SendAsync(HttpMethod.Get, "/me/photo/$value");
            return new MemoryStream(await response.Content.ReadAsByteArrayAsync());
        }

        public async Task PutAsync(Stream content)
        {
            var body = new StreamContent(content);
            body.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            await _client.SendAsync(HttpMethod.Put, "/me/photo/$value", body);
        }
    }

    public class UserSendMailRequestBuilder
    {
        private readonly UserSendMailRequest _request;

        internal UserSendMailRequestBuilder(UserSendMailRequest request) => _request = request;

        public UserSendMailRequest Request() => _request;
    }

    public class UserSendMailRequest
    {
        private readonly GraphServiceClient _client;
        private readonly Message _message;
        private readonly bool? _saveToSentItems;

        internal UserSendMailRequest(GraphServiceClient client, Message message, bool? saveToSentItems)
        {
            _client = client;
            _message = message;
            _saveToSentItems = saveToSentItems;
        }

        public async Task PostAsync()
        {
            var json = JsonConvert.SerializeObject(new { message = _message, saveToSentItems = _saveToSentItems }, GraphServiceClient.JsonSettings);
            await _client.SendAsync(HttpMethod.Post, "/me/sendMail", new StringContent(json, Encoding.UTF8, "application/json"));
        }
    }

    #region Models
    /// <summary>
    /// Only three of the SDK's User properties exist, so any other fields in the /me answer are
    /// dropped when it is read.
    /// </summary>
    public class User
    {
        public string DisplayName { get; set; }
        public string Mail { get; set; }
        public string UserPrincipalName { get; set; }
    }

    public class Message
    {
        public string Subject { get; set; }
        public ItemBody Body { get; set; }
        public IEnumerable<Recipient> ToRecipients { get; set; }
    }

    public class ItemBody
    {
        public BodyType? ContentType { get; set; }
        public string Content { get; set; }
    }

    public enum BodyType
    {
        Text,
        Html
    }

    public class Recipient
    {
        public EmailAddress EmailAddress { get; set; }
    }

    public class EmailAddress
    {
        public string Address { get; set; }
    }
    #endregion
}
