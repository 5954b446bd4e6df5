// Stands in for Microsoft.Identity.Client (MSAL): the real one cannot sign in here (no embedded web
// view, no directory). Accounts live in a cache file in the app's data folder; the interactive
// sign-in signs in the user the run names in PublicClientApplication.InteractiveUsername.
using System.Text;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace Microsoft.Identity.Client
{
    public interface IAccount
    {
        string Username { get; }
    }

    public class AuthenticationResult
    {
        public AuthenticationResult(string accessToken) => AccessToken = accessToken;

        public string AccessToken { get; }
    }

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string errorMessage) : base(errorMessage) => ErrorCode = errorCode;
        public string ErrorCode { get; }
    }

    public class MsalClientException : MsalException
    {
        public MsalClientException(string errorCode, string errorMessage) : base(errorCode, errorMessage) { }
    }

    public class MsalUiRequiredException : MsalException
    {
        public MsalUiRequiredException(string errorCode, string errorMessage) : base(errorCode, errorMessage) { }
    }

    public class PublicClientApplicationBuilder
    {
        /// <summary>
        /// Every argument is ignored, and Build always gives a new client over the same cache file;
        /// the real builder uses and checks the client id, redirect URI, tenant and keychain group.
        /// </summary>
        public static PublicClientApplicationBuilder Create(string clientId) => new();
        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri) => this;
        public PublicClientApplicationBuilder WithTenantId(string tenantId) => this;
        public PublicClientApplicationBuilder WithIosKeychainSecurityGroup(string keychainSecurityGroup) => this;
        public IPublicClientApplication Build() => new PublicClientApplication();
    }

    public interface IPublicClientApplication
    {
        Task<IEnumerable<IAccount>> GetAccountsAsync();
        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
        Task RemoveAsync(IAccount account);
    }

    public class PublicClientApplication : IPublicClientApplication
    {
        /// <summary>The account the user types in the sign-in page; none means the page is closed.</summary>
        public static string InteractiveUsername { get; set; }

        // El caché se lee sin bloquear, como el de MSAL: sus llamadas terminan después, en otro hilo.
        private static string CachePath => Path.Combine(FileSystem.AppDataDirectory, "msal.cache.json");

        internal static async Task<List<CachedAccount>> ReadCacheAsync() => File.Exists(CachePath)
            ? JsonConvert.DeserializeObject<List<CachedAccount>>(await File.ReadAllTextAsync(CachePath).ConfigureAwait(false)) ?? new()
            : new();

        internal static void WriteCache(List<CachedAccount> accounts)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CachePath));
            File.WriteAllText(CachePath, JsonConvert.SerializeObject(accounts));
        }

        public async Task<IEnumerable<IAccount>> GetAccountsAsync() => await ReadCacheAsync().ConfigureAwait(false);

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account) => new(account);

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes) => new();

        public async Task RemoveAsync(IAccount account)
        {
            var accounts = await ReadCacheAsync().ConfigureAwait(false);
            accounts.RemoveAll(a => a.Username == account?.Username);
            WriteCache(accounts);
        }

        /// <summary>An unsigned JWT-shaped token: base64url(header).base64url(payload). with upn and jti.</summary>
        internal static string IssueToken(string username) =>
            Base64Url(new { alg = "none", typ = "JWT" }) + "." + Base64Url(new { upn = username, jti = Guid.NewGuid().ToString() }) + ".";

        private static string Base64Url(object value) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)))
                .TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    internal class CachedAccount : IAccount
    {
        public string Username { get; set; }
        public string AccessToken { get; set; }
    }

    public class AcquireTokenSilentParameterBuilder
    {
        private readonly IAccount _account;

        internal AcquireTokenSilentParameterBuilder(IAccount account) => _account = account;

        public async Task<AuthenticationResult> ExecuteAsync()
        {
            if (_account == null)
                throw new MsalUiRequiredException("user_null", "No account or login hint was passed to the AcquireTokenSilent call.");
            var cached = (await PublicClientApplication.ReadCacheAsync().ConfigureAwait(false)).FirstOrDefault(a => a.Username == _account.Username)
                ?? throw new MsalUiRequiredException("no_tokens_found", "No Refresh Token found in the cache.");
            // The stored token comes back as it is, for any scopes, and never expires, whereas
            // MSAL refreshes an expired token or throws MsalUiRequiredException.
            return new AuthenticationResult(cached.AccessToken);
        }
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        internal AcquireTokenInteractiveParameterBuilder() { }

        public AcquireTokenInteractiveParameterBuilder WithUseEmbeddedWebView(bool useEmbeddedWebView) => this;
        /// <summary>
        /// Both options are ignored, since no sign-in page is shown.
        /// </summary>
        public AcquireTokenInteractiveParameterBuilder WithParentActivityOrWindow(object parent) => this;

        public async Task<AuthenticationResult> ExecuteAsync()
        {
            var username = PublicClientApplication.InteractiveUsername;
            if (string.IsNullOrEmpty(username))
                throw new MsalClientException("authentication_canceled", "User canceled authentication.");
            var accounts = await PublicClientApplication.ReadCacheAsync().ConfigureAwait(false);
            accounts.RemoveAll(a => a.Username == username);
            // The token is made up here, unsigned, where MSAL gets a signed one from the
            // directory; signing in again replaces the account's old entry.
            var account = new CachedAccount { Username = username, AccessToken = PublicClientApplication.IssueToken(username) };
            accounts.Add(account);
            PublicClientApplication.WriteCache(accounts);
            return new AuthenticationResult(account.AccessToken);
        }
    }
}
