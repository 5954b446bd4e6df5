/*
 * App sets up App Center crash and analytics reporting, loads OAuth settings from an embedded
 * appSettings.json, and uses MSAL to sign the user in and build a Graph client that attaches a
 * bearer token to every request. The constructor blocks on SignInOnLoad, a silent-only sign-in,
 * and then shows PortalPage if it got a token or MainPage if it did not. SignIn adds an
 * interactive fallback. SignIn, and SignInOnLoad once it has a token, load the profile through
 * GetUserInfo and then pass UserEmail to a background dependency. GetUserInfo fills the bindable
 * properties and Preferences, and SignOut clears both. SignIn, SignInOnLoad and GetUserTokenAsync
 * each rebuild the static PCA, so later calls use whichever instance was built last.
 */
using ApiAccess;
using System;
using System.ComponentModel;

using Microsoft.Identity.Client;
using Microsoft.Graph;
using System.Net.Http.Headers;
using MiroLia.Models;
using Newtonsoft.Json;
using System.Reflection;
using System.IO;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using MiroLia.Views;
using Application = Microsoft.Maui.Controls.Application;

namespace MiroLia
{
    public partial class App : Application, INotifyPropertyChanged
    {
        /// <summary>
        /// Built in the constructor over a new HttpClient and used only by SaveLastLogin.
        /// </summary>
        private UserEmailModelsClient _userEmailModelsClient;
        /// <summary>
        /// The constructor replaces this with the values deserialized from appSettings.json, and
        /// every PCA build reads ApplicationID, TennantID and AppScopes from it.
        /// </summary>
        private OAuthSettings oAuthSettings = new OAuthSettings();

        /// <summary>
        /// Tag on every App Center log line this class writes.
        /// </summary>
        private const string LogTag = "AppCenterMiroLia";

        /// <summary>
        /// A static constructor attaches the three report handlers once per process, before any App
        /// instance is created.
        /// </summary>
        static App()
        {
            Crashes.SendingErrorReport += SendingErrorReportHandler;
            Crashes.SentErrorReport += SentErrorReportHandler;
            Crashes.FailedToSendErrorReport += FailedToSendErrorReportHandler;
        }

        /// <summary>
        /// Order matters here: settings are loaded before the builder reads ApplicationID, and the
        /// sign-in finishes before a page is chosen.
        /// </summary>
        public App()
        {
            InitializeComponent();
            _userEmailModelsClient = new UserEmailModelsClient(new HttpClient());
            // Get application settings from appSettings.json
            oAuthSettings = GetAplicationSettings();

            // These tasks are not awaited, so enabling completes in the background.
            Analytics.SetEnabledAsync(true);
            Crashes.SetEnabledAsync(true);

            // Initialize the PCA
            var builder = PublicClientApplicationBuilder.Create(oAuthSettings.ApplicationID);

            // The static keychain group is applied only when it is non-empty; otherwise the
            // builder keeps its default.
            if (!string.IsNullOrEmpty(iOSKeychainSecurityGroup))
            {
                builder = builder.WithIosKeychainSecurityGroup(iOSKeychainSecurityGroup);
            }

            // SignInOnLoad replaces this instance right away with one that also sets the redirect
            // URI and tenant.
            PCA = builder.Build();

            try
            {
                // The silent sign-in runs off the main thread and is waited for, so AccessToken is
                // known before the first page is chosen.
                Task.Run(SignInOnLoad).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // A failed silent sign-in, such as MsalUiRequiredException from AcquireTokenSilent
                // or a Graph error in GetUserInfo, is only recorded. AccessToken then stays empty,
                // or stays set if the failure came after the token was stored.
                Crashes.TrackError(ex);
            }

            // Forces the light theme whatever the device setting is.
            Application.Current.UserAppTheme = AppTheme.Light;

            // With a token from the silent sign-in the portal is shown; otherwise the login page.
            if (!string.IsNullOrEmpty(AccessToken))
            {
                // SaveLastLogin is async void, so the constructor goes on at once, and its errors
                // only reach the console.
                SaveLastLogin();
                MainPage = new NavigationPage(new PortalPage());
                Analytics.TrackEvent("Automated Log In", null);
            } else
            {
                MainPage = new NavigationPage(new MainPage());
                Analytics.TrackEvent("Log In Page", null);
            }
        }

        /// <summary>
        /// Sends the email that GetUserInfo stored in Preferences during SignInOnLoad. If that key
        /// is absent, an empty string is sent.
        /// </summary>
        private async void SaveLastLogin()
        {
            try
            {
                // Assigning the property also raises its change notification.
                UserEmail = Preferences.Get("UserEmail", string.Empty);

                await _userEmailModelsClient.SaveLastLoginAsync(UserEmail);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private bool isSignedIn;
        /// <summary>
        /// The setter raises change notifications for both IsSignedIn and IsSignedOut, because
        /// IsSignedOut is computed from the same field and has none of its own.
        /// </summary>
        public bool IsSignedIn
        {
            get => isSignedIn;
            set
            {
                isSignedIn = value;
                OnPropertyChanged(nameof(IsSignedIn));
                OnPropertyChanged(nameof(IsSignedOut));
            }
        }

        public bool IsSignedOut => !isSignedIn;

        private string userName;
        public string UserName
        {
            get => userName;
            set
            {
                userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        private string userEmail;
        public string UserEmail
        {
            get => userEmail;
            set
            {
                userEmail = value;
                OnPropertyChanged(nameof(UserEmail));
            }
        }

        private ImageSource userPhoto;
        public ImageSource UserPhoto
        {
            get => userPhoto;
            set
            {
                userPhoto = value;
                OnPropertyChanged(nameof(UserPhoto));
            }
        }

        private string MSALToken;
        /// <summary>
        /// Holds the most recent token fetched by a Graph request handler. The setter raises no
        /// change notification.
        /// </summary>
        public string MsalToken
        {
            get => MSALToken;
            set
            {
                MSALToken = value;
            }
        }

        /// <summary>
        /// When non-null, it is passed as the parent activity or window for the interactive
        /// sign-in.
        /// </summary>
        public static object AuthUIParent;
        public static string iOSKeychainSecurityGroup;

        /// <summary>
        /// Shared by every method here. The Graph handlers read it on each request, so rebuilding
        /// it changes which instance they use.
        /// </summary>
        public static IPublicClientApplication PCA;
        public static GraphServiceClient GraphClient;
        public static object RootViewController { get; set; }

        /// <summary>
        /// An empty string means no token was obtained silently. The constructor tests this to
        /// choose the first page.
        /// </summary>
        private string AccessToken;

        /// <summary>
        /// Tries a silent token first and falls back to an interactive prompt, then builds
        /// GraphClient, loads the profile and marks the user signed in.
        /// </summary>
        public async Task SignIn()
        {
            // Get the scopes from the configuration file
            string[] scopes = oAuthSettings.AppScopes;

            // Initialize the PCA
            PCA = PublicClientApplicationBuilder
                .Create(oAuthSettings.ApplicationID)
                .WithRedirectUri($"msal{ oAuthSettings.ApplicationID }://auth")
                .WithTenantId(oAuthSettings.TennantID)
                .WithIosKeychainSecurityGroup(iOSKeychainSecurityGroup)
                .Build();

            // Reset so that a token from an earlier call cannot skip the interactive step.
            AccessToken = string.Empty;

            try
            {
                // First, attempt silent sign in
                // If the user's information is already in the app's cache,
                // they won't have to sign in again.
                var accounts = await PCA.GetAccountsAsync();
                // Only the first cached account is used, both here and in the Graph handler.
                if (accounts.Count() > 0)
                {
                    // Attempt to get a token silently
                    var result = await PCA.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).ExecuteAsync();
                    AccessToken = result.AccessToken;
                }
            }
            catch (MsalUiRequiredException ex)
            {
                // This exception means the cached account needs user interaction. AccessToken
                // stays empty, so the interactive branch below runs. Any other exception type
                // reaches the caller.
                Crashes.TrackError(ex);
            }

            if (string.IsNullOrEmpty(AccessToken))
            {
                // If we didn't get a token the user needs to sign in
                // Do an interactive sign in
                AcquireTokenInteractiveParameterBuilder builder = PCA.AcquireTokenInteractive(scopes)
                                   .WithUseEmbeddedWebView(true);

                if (AuthUIParent != null)
                {
                    // Without a parent, MSAL opens the prompt with its own default parent.
                    builder = builder.WithParentActivityOrWindow(AuthUIParent);
                }

                // The account this adds to the MSAL cache is what the Graph handler later finds
                // with GetAccountsAsync.
                await builder.ExecuteAsync();
            }

            // Runs before each Graph request: it takes the first cached account, gets a token
            // silently (from cache, or refreshed over the network) and sets it as the Bearer
            // header.
            GraphClient = new GraphServiceClient(new DelegateAuthenticationProvider(async (requestMessage) =>
            {
                var accounts = await PCA.GetAccountsAsync();
                // Get the token silently again
                // If the access token has expired, this will make a network
                // call to get a new one
                var result = await PCA.AcquireTokenSilent(scopes,
                                accounts.FirstOrDefault()).ExecuteAsync();
                MsalToken = result.AccessToken;
                requestMessage.Headers.Authorization =
                    new AuthenticationHeaderValue("Bearer", result.AccessToken);
            }));

            // Must come after GraphClient is assigned, because GetUserInfo calls through it.
            await GetUserInfo();

            IsSignedIn = true;

            try
            {
                // Takes the email from the current App instance. A missing implementation or a
                // failure in ExecuteCommand is recorded without undoing the sign-in.
                DependencyService.Get<Interfaces.IBackgroundDependency>().ExecuteCommand(((App)Application.Current).UserEmail);
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        public async Task SignOut()
        {
            var accounts = await PCA.GetAccountsAsync();
            // Re-queries after each removal until none remain, so the next silent attempt finds no
            // cached account.
            while (accounts.Any())
            {
                await PCA.RemoveAsync(accounts.First());
                accounts = await PCA.GetAccountsAsync();
            }

            UserPhoto = null;
            UserName = string.Empty;
            UserEmail = string.Empty;
            IsSignedIn = false;
            MSALToken = "";
            
            // These are the keys that GetUserInfo writes.
            Preferences.Remove("UserName");
            Preferences.Remove("UserEmail");
            Preferences.Remove("UserPhoto");
        }

        private async Task GetUserInfo()
        {
            User user = await GraphClient.Me.Request().GetAsync();

            UserName = user.DisplayName;
            UserEmail = string.IsNullOrEmpty(user.Mail) ?
                user.UserPrincipalName : user.Mail;

            // The using statement disposes the Graph or resource stream once it has been read into
            // base64.
            using var photoStream = await GetUserPhoto();
            var photoBase64 = StreamToBase64(photoStream);
            // The factory decodes the saved base64 into a fresh MemoryStream on each call, so the
            // image can be read more than once after the original stream is gone.
            UserPhoto = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(photoBase64)); });

            Preferences.Set("UserName", UserName);
            Preferences.Set("UserEmail", UserEmail);
            // The photo is stored as base64 text, the same string the ImageSource decodes.
            Preferences.Set("UserPhoto", photoBase64);
        }

        /// <summary>
        /// Copies from the stream's current position to its end. The caller keeps ownership of the
        /// stream, which is not disposed here.
        /// </summary>
        public static string StreamToBase64(Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return Convert.ToBase64String(memoryStream.ToArray());
            } 
        }


        /// <summary>
        /// Any Graph failure, for example a user with no photo, falls back to the embedded
        /// no_profile.png resource.
        /// </summary>
        private async Task<Stream> GetUserPhoto()
        {
            try
            {
                // Get user photo
                return await GraphClient.Me.Photo
                                           .Content
                                           .Request()
                                           .GetAsync();
            }
            catch(Exception)
            {
                var assembly = Assembly.GetExecutingAssembly();
                return assembly.GetManifestResourceStream("MiroLia.Resources.Images.no_profile.png");
            }
        }

        private OAuthSettings GetAplicationSettings()
        {
            OAuthSettings oAuthSettings = new OAuthSettings();
            var fileName = "appSettings.json";
            var assembly = typeof(MainPage).GetTypeInfo().Assembly;
            // With assembly name X, the resource looked up is
            // X.Resources.JsonFiles.appSettings.json. If it is absent, GetManifestResourceStream
            // returns null and the StreamReader constructor throws, which the App constructor does
            // not catch.
            using (var stream = new StreamReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources.JsonFiles." + fileName)))
            {
                var component = stream.ReadToEnd();
                oAuthSettings = JsonConvert.DeserializeObject<OAuthSettings>(component);
            }

            return oAuthSettings;
        }

        protected override void OnStart()
        {
            // OnStart itself returns without waiting for the two crash queries below.
            OnResume();

            // Set the logging level to VERBOSE
            AppCenter.LogLevel = Microsoft.AppCenter.LogLevel.Verbose;

            // Register a callback to process error reports before sending
            Crashes.ShouldAwaitUserConfirmation = ConfirmationHandler;

            // Now you can query the report and get the last session's status
            Crashes.HasCrashedInLastSessionAsync().ContinueWith(hasCrashed => {
                // The continuation runs after the task completes, so Result does not block here.
                AppCenterLog.Info(LogTag, "Crashes.HasCrashedInLastSession=" + hasCrashed.Result);
            });

            // Or you can directly query crash details after restart
            Crashes.GetLastSessionCrashReportAsync().ContinueWith(report => {
                // Result is null when the last session did not crash, and ?. then logs an empty
                // stack trace.
                AppCenterLog.Info(LogTag, "Crashes.LastSessionCrashReport.Exception=" + report.Result?.StackTrace);
                });
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Logs when the SDK begins sending a report, with the time of the error.
        /// </summary>
        private static void SendingErrorReportHandler(object sender, SendingErrorReportEventArgs e)
        {
          AppCenterLog.Info(LogTag, "Sending error report");
          ErrorReport report = e.Report;

          AppCenterLog.Info(LogTag, report.AppErrorTime.ToString());
        }

        /// <summary>
        /// Logs a successful send, and the crashing thread's name when Android details are present.
        /// </summary>
        private static void SentErrorReportHandler(object sender, SentErrorReportEventArgs e)
        {
          AppCenterLog.Info(LogTag, "Sent error report");
          ErrorReport report = e.Report;

          AppCenterLog.Info(LogTag, report.AppErrorTime.ToString());

          // Retrieve the android details associated with your crash.
          if (report.AndroidDetails != null)
          {
            AppCenterLog.Info(LogTag, report.AndroidDetails.ThreadName);
          }
        }

        /// <summary>
        /// Logs a failed send and notes whether an exception came with the failure.
        /// </summary>
        private static void FailedToSendErrorReportHandler(object sender, FailedToSendErrorReportEventArgs e)
        {
          AppCenterLog.Info(LogTag, "Failed to send error report");
          ErrorReport report = e.Report;

          AppCenterLog.Info(LogTag, report.AppErrorTime.ToString());

          // Check if there is something special to do if sending the error report failed.
          if (e.Exception != null)
          {
            AppCenterLog.Info(LogTag, "There is an exception associated with the failure");
          }
        }

        /// <summary>
        /// Returning true makes the SDK hold the reports until NotifyUserConfirmation is called
        /// from the action sheet continuation.
        /// </summary>
        private bool ConfirmationHandler()
        {
          // Alert example using the UI thread. This logic can be anything you want and may be asynchronous.
          Device.BeginInvokeOnMainThread(() =>
          {
            Application.Current.MainPage.DisplayActionSheet("Crash detected. Send anonymous crash report?", null, null, "Send", "Always Send", "Don't Send").ContinueWith((arg) => {
              var answer = arg.Result;
              UserConfirmation userConfirmation;
              if (answer == "Send")
              {
                userConfirmation = UserConfirmation.Send;
              }
              else if (answer == "Always Send")
              {
                userConfirmation = UserConfirmation.AlwaysSend;
              }
              else
              {
                // Any other answer, including the null from dismissing the sheet, maps to
                // DontSend.
                userConfirmation = UserConfirmation.DontSend;
              }
              AppCenterLog.Debug(LogTag, "User selected confirmation option: \"" + answer + "\"");
              Crashes.NotifyUserConfirmation(userConfirmation);
            });
          });

          // Return true if the SDK should await user confirmation, otherwise return false.
          return true;
        }

        /// <summary>
        /// Rebuilds PCA and tries only a silent token for the first cached account. It returns an
        /// empty string when no account is cached, and lets MsalUiRequiredException reach the
        /// caller.
        /// </summary>
        public async Task<string> GetUserTokenAsync()
        {
            // Initialize the PCA
            PCA = PublicClientApplicationBuilder
                .Create(oAuthSettings.ApplicationID)
                .WithRedirectUri($"msal{ oAuthSettings.ApplicationID }://auth")
                .WithTenantId(oAuthSettings.TennantID)
                .WithIosKeychainSecurityGroup(iOSKeychainSecurityGroup)
                .Build();

            var scopes = oAuthSettings.AppScopes;

            var UserToken = string.Empty;

            var accounts = await PCA.GetAccountsAsync();
            if (accounts.Count() > 0)
            {
                var result = await PCA.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).ExecuteAsync();
                UserToken = result.AccessToken;
            }

            return UserToken;
        }

        /// <summary>
        /// Follows the same silent path as SignIn but has no interactive fallback. Its exceptions
        /// reach the constructor's catch, and with no cached account it returns leaving AccessToken
        /// empty.
        /// </summary>
        private async Task SignInOnLoad()
        {
            // Initialize the PCA
            PCA = PublicClientApplicationBuilder
                .Create(oAuthSettings.ApplicationID)
                .WithRedirectUri($"msal{ oAuthSettings.ApplicationID }://auth")
                .WithTenantId(oAuthSettings.TennantID)
                .WithIosKeychainSecurityGroup(iOSKeychainSecurityGroup)
                .Build();

            var scopes = oAuthSettings.AppScopes;

            AccessToken = string.Empty;

            // First, attempt silent sign in
            // If the user's information is already in the app's cache,
            // they won't have to sign in again.
            var accounts = await PCA.GetAccountsAsync();
            if (accounts.Count() > 0)
            {
                // Attempt to get a token silently
                var result = await PCA.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).ExecuteAsync();
                AccessToken = result.AccessToken;
            }
        
            // Graph setup, profile load and the background command run only when a silent token
            // was obtained.
            if (!string.IsNullOrEmpty(AccessToken))
            {
                GraphClient = new GraphServiceClient(new DelegateAuthenticationProvider(async (requestMessage) =>
                {
                    var accounts = await PCA.GetAccountsAsync();
                    // Get the token silently again
                    // If the access token has expired, this will make a network
                    // call to get a new one
                    var result = await PCA.AcquireTokenSilent(scopes,
                                    accounts.FirstOrDefault()).ExecuteAsync();
                    MsalToken = result.AccessToken;
                    requestMessage.Headers.Authorization =
                        new AuthenticationHeaderValue("Bearer", result.AccessToken);
                }));

                // The profile is loaded first, so the background command below gets UserEmail.
                await GetUserInfo();

                // Set only after the profile loads, so a Graph failure in GetUserInfo leaves the
                // user marked signed out.
                IsSignedIn = true;

                try
                {
                    DependencyService.Get<Interfaces.IBackgroundDependency>().ExecuteCommand(((App)Application.Current).UserEmail);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
         }
    }
}
