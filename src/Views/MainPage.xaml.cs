/*
 * Code-behind for the app's landing page, which signs the user in and links out to campus
 * information. The constructor fills the labels from localized resources, reads a stored token
 * from Preferences and starts a store version check that may offer an update. The login tap
 * requires the terms checkbox, then calls the App's SignIn and, on success, saves the last login
 * through the API client and replaces this page with PortalPage. The other taps open web pages in
 * the system browser or push list pages onto the navigation stack. AddMessage lets any thread
 * append a message label without duplicates.
 */
using System.Collections.ObjectModel;
using ApiAccess;
using Camera.MAUI;
using MiroLia.Helpers;
using MiroLia.Models;
using MiroLia.Services;
using Firebase.Messaging;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MiroLia.Resources.Strings;
using Application = Microsoft.Maui.Controls.Application;
namespace MiroLia.Views;

public partial class MainPage : ContentPage
{
    bool _isBusy;

    /// <summary>
    /// Created with its own HttpClient in the constructor and used only after a successful sign-in,
    /// to record the last login for the signed-in email.
    /// </summary>
    UserEmailModelsClient _userEmailModelsClient;
    private readonly AppVersionService _appVersionService;
    
    /// <summary>
    /// Raises PropertyChanged on every set, so bindings refresh even when the value is unchanged.
    /// </summary>
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged("IsBusy");
        }
    }
    public ObservableCollection<Slide> Slides { get; set; }
    /// <summary>
    /// Holds the "AnsToken" preference when that key exists; otherwise it stays null.
    /// </summary>
    public string _deviceToken { get; set; }
    public MainPage()
    {
        InitializeComponent();
        _userEmailModelsClient = new UserEmailModelsClient(new HttpClient());
        _appVersionService = new AppVersionService();
        // The constructor does not wait for the check, so any update alert appears once the store
        // lookup finishes, after the page is built.
        this.CheckVersion();

         lblLogIn.Text = AppResources.LogInBtn;
         lblRestorePassword.Text = AppResources.ForgetPasswordBtn;


         //Split the label into 2 explicit lines
         var indexOfBlankSpace = AppResources.ThermsConditions.LastIndexOf(" ");
         
         Notice.Text = AppResources.NoticeArea;
         Contact.Text = AppResources.ContactArea;
         Locations.Text = AppResources.LocateArea;
         // Replaces the last space with a line break, so "Accept the terms and conditions" becomes
         // "Accept the terms and" over "conditions". The resource must contain a space: with none,
         // the index is -1 and Remove throws.
         TermsAndConditions.Text = AppResources.ThermsConditions.Remove(indexOfBlankSpace, " ".Length)
             .Insert(indexOfBlankSpace, Environment.NewLine);
         this.UniversityMap.Text = AppResources.UniversityMapLbl;
         Questions.Text = AppResources.FrequentQuestions;
          
        //Disable
         loadLogin.IsRunning = false;
         
         if (Preferences.ContainsKey("AnsToken"))
         {
             _deviceToken = Preferences.Get("AnsToken", string.Empty);
         }
         
         BackgroundColor = Color.FromArgb("#000f9f");
    }
    
    /// <summary>
    /// Sign-in runs only when the terms box is checked. A false IsSignedIn and a thrown exception
    /// both show the same validation alert, and finally hides the spinner on every path.
    /// </summary>
    public async void LogInTapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        if (chkTerms.IsChecked)
        {
               loadLogin.IsRunning = true;
               Analytics.TrackEvent("Tapp Log In Button");
               try
               {
                   await ((App)Application.Current).SignIn();
                   if (((App)Application.Current).IsSignedIn)
                   {
                       // The last login is saved only after SignIn reports success. If this call
                       // fails, the error is recorded and the user still reaches the portal.
                       try
                       {
                           await _userEmailModelsClient.SaveLastLoginAsync(((App)Application.Current).UserEmail);
                       }
                       catch (Exception ex)
                       {
                           Crashes.TrackError(ex);
                       }
                       Analytics.TrackEvent("Log In Succesfully");
                       //root page logic
                       Navigation.InsertPageBefore(new PortalPage(), this);
                       // Popping after the insert removes this page and leaves PortalPage in its
                       // place, so Back cannot return to the sign-in screen.
                       await Navigation.PopAsync();
                   }
                   else
                   {
                       await DisplayAlert(AppResources.ErrorAlert, AppResources.LogInValidationMessage, AppResources.OkAlertMessage);
                   }
                   
               }
               catch (Exception ex)
               {
                   Crashes.TrackError(ex);
                   await DisplayAlert(AppResources.ErrorAlert, AppResources.LogInValidationMessage, AppResources.OkAlertMessage);
               }
               finally
               {
                
                   loadLogin.IsRunning = false;
               }  
        }
        else
        {
            await DisplayAlert(AppResources.Accept,AppResources.AcceptOurTermsConditions,AppResources.OkAlertMessage);
        }
        
        
    }

    /// <summary>
    /// Performs the same page swap as a successful login, with no terms check, no SignIn call and
    /// no last-login save.
    /// </summary>
    public async void AutomateLogin()
    {
        //root page logic
        Navigation.InsertPageBefore(new PortalPage(), this);
        await Navigation.PopAsync();
    }
    
    private void RestorePasswordTapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        // Opens the external reset page in the platform's preferred browser with the title hidden.
        // The returned task is not awaited.
        Browser.OpenAsync("https://passwordreset.microsoftonline.com",
            new BrowserLaunchOptions()
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Hide,
                PreferredToolbarColor = Colors.DarkBlue,
                PreferredControlColor = Colors.WhiteSmoke
            });
    }
    
    /// <summary>
    /// Safe to call from any thread, because the label work is marshalled to the main thread.
    /// </summary>
    public void AddMessage(string message)
    {
        Device.BeginInvokeOnMainThread(() =>
        {
            // The duplicate check runs inside the main-thread callback. Queued callbacks run one
            // at a time, so two calls with the same text still add only one label.
            if (!messageDisplay.Children.OfType<Label>().Where(c => c.Text == message).Any())
            {
                var newLabel = new Label() {Text = message, HorizontalOptions = LayoutOptions.CenterAndExpand
                    , VerticalOptions = LayoutOptions.Start };
                messageDisplay.Children.Add(newLabel);
            }
        });
    }
    #region Buttons

    private void LocationsImageButton_Clicked(object sender, EventArgs e)
    {
        // PushAsync keeps this page on the stack, so Back returns here, unlike the login swap.
        Navigation.PushAsync(new LocateUsListViewPage());
    }

    private void ContactImageButton_Clicked(object sender, EventArgs e)
    {
        Navigation.PushAsync(new ContactUsListViewPage());
    }
    

    private void NoticeImageButton_Clicked(object sender, EventArgs e)
    {
        // Like the other link taps, this starts the browser task without awaiting it.
        Browser.OpenAsync("https://university.example/blog/",
            new BrowserLaunchOptions()
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Hide,
                PreferredToolbarColor = Colors.DarkBlue,
                PreferredControlColor = Colors.WhiteSmoke
            });
    }

    private void RegularQuestionsImageButton_Clicked(object sender, EventArgs e)
    {
       Browser.OpenAsync("https://university.example/preguntas-frecuentes/",
            new BrowserLaunchOptions()
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Hide,
                PreferredToolbarColor = Colors.DarkBlue,
                PreferredControlColor = Colors.WhiteSmoke
            });
    }

    private async void UniversityMapImageButton_Clicked(object sender, EventArgs e)
    {
        try
        {
        // Awaiting here lets the catch record a failure to open the browser and show an error
        // alert.
        await Browser.OpenAsync("https://university.example/universidad/mapa/"
            ,
            new BrowserLaunchOptions()
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Hide,
                PreferredToolbarColor = Colors.DarkBlue,
                PreferredControlColor = Colors.WhiteSmoke
            });
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            await DisplayAlert(AppResources.ErrorAlert,
                AppResources.ErrorOpenPageDetail,
                AppResources.OkAlertMessage);
        }
    }
    #endregion

    private void TermsAndConditionsTapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        // Opens the privacy policy page, the target of the terms label next to the checkbox.
        Browser.OpenAsync("https://university.example/politica-privacidad/",
            new BrowserLaunchOptions()
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Hide,
                PreferredToolbarColor = Colors.DarkBlue,
                PreferredControlColor = Colors.WhiteSmoke
            });
    }

    /// <summary>
    /// Compares the installed version with the latest store version and shows the update dialog
    /// only when the store's version is newer.
    /// </summary>
    private async Task CheckVersion()
    {
        var currentVersion = AppInfo.VersionString;
        var remoteVersion = await _appVersionService.GetLatestVersionAvailableOnStores();

        // Segments are compared as integers, from the left. For example, current 1.4.2 against
        // store 1.10: 1 equals 1, then 4 is less than 10, so an update is reported. A text
        // comparison would rank "4" above "10".
        Func<string, string, bool> IsNewVersionAvailable = (currentVersion, remoteVersion) =>
        {
            var segmentedCurrentVersion = currentVersion.Split('.');
            // A null store result is mapped to an empty string so that Split does not throw.
            var segmentedRemoteVersion = (remoteVersion ?? "").Split('.');
            
            
            // The loop runs over the segments of the longer version, and a segment missing from
            // the shorter one counts as 0: 1.2 against 1.2.1 reports an update. A segment that is
            // not numeric, such as an empty store version, reports none.
            for (int i = 0; i < Math.Max(segmentedCurrentVersion.Length, segmentedRemoteVersion.Length); i++)
            {
                if (!int.TryParse(i < segmentedCurrentVersion.Length ? segmentedCurrentVersion[i] : "0", out var currentVersionNumber)
                    || !int.TryParse(i < segmentedRemoteVersion.Length ? segmentedRemoteVersion[i] : "0", out var remoteVersionNumber))
                    return false;
                
                
                //If the current version number is less than the segment from the store
                if(currentVersionNumber < remoteVersionNumber)
                {
                    //Found a new version in the stores
                    return true;
                }
                //Stop searching if you find a greater version in the app
                if(currentVersionNumber > remoteVersionNumber)
                {
                    return false;
                }
            }
            // Every segment was equal, as with 2.0 against 2.0.0, so no update is reported.
            return false;
        };

        if(IsNewVersionAvailable(currentVersion, remoteVersion))
        {
            await NewVersionAlert();
        }
    }

    /// <summary>
    /// Android gets the Play listing built from appId, and every other platform gets the App Store
    /// link. DisplayAlert returns true only for the update button, so the store opens only on that
    /// choice.
    /// </summary>
    private async Task NewVersionAlert()
    {
        var appId = "com.example.campusapp";
        var isAndroid = DeviceInfo.Current.Platform == DevicePlatform.Android;
        var url = isAndroid ? $"https://play.google.com/store/apps/details?id={appId}" : $"https://apps.apple.com/us/app/campus/id1000000000";

        var answer = await DisplayAlert(AppResources.NewVersionLbl, AppResources.NewVersionMessage
            , AppResources.UpdateAppLbl, AppResources.OkAlertMessage);

        if (answer)
        {
            // TryOpenAsync reports by its return value whether the URL could be opened. That value
            // is ignored here.
            await Launcher.Default.TryOpenAsync(url);
        }
    }
}
