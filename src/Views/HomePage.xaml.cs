/*
 * The home view loads news from the API into a carousel that advances every 10 seconds, and
 * rebuilds its layout with only the menu when no news loads. On creation it may push onboarding,
 * starts a store version check, shows the saved user name and photo, and reads OAuth settings from
 * an embedded JSON resource. Buttons and a searchable option list open fixed portal addresses
 * through platform services resolved with DependencyService. The carousel's item-changed handler
 * opens a news popup once per page instance, and only when the onboarding marker file already
 * existed.
 */
using ApiAccess;
using CommunityToolkit.Maui.Views;
using MiroLia.Interfaces;
using MiroLia.Models;
using MiroLia.PortalPageView.Models;
using MiroLia.PortalPageView.ViewModel;
using MiroLia.Resources.Strings;
using MiroLia.Services;
using MiroLia.Utilities;
using Microsoft.Maui.Dispatching;
using Microsoft.Identity.Client;
using Microsoft.Graph;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace MiroLia.Views;

public partial class HomePage : ContentView
{
	UserEmailModelsClient userEmailModelsClient;
    /// <summary>
    /// Filled by FillCarousel; its count decides the layout and is the modulus for the timer that
    /// moves the carousel.
    /// </summary>
    public ObservableCollection<Slide> Slides { get; set; }
    NewModelsClient _newModelsClient;
    /// <summary>
    /// Slide currently shown, set by ImagesCarousel_CurrentItemChanged and read by
    /// btnImageSlide_Clicked; null until the carousel reports an item.
    /// </summary>
    Slide _slide;
    OAuthSettings oAuthSettings = new OAuthSettings();
    PortalPageViewModel _portalPageViewModel;
    /// <summary>
    /// Set by OnBoradingShowed: true when the onboarding marker file existed at the time of the
    /// check.
    /// </summary>
    bool _showed;
    /// <summary>
    /// One-shot guard: cleared after the automatic news popup opens, so later swipes and timer
    /// ticks do not reopen it.
    /// </summary>
    bool _show=true;
    int _Active = 1;
    TranslateText _translateText;
    AppVersionService _appVersionService;

    public HomePage()
    {
        InitializeComponent();
        // OnboardingPage runs synchronously up to its first await, so _showed is already set when
        // the constructor continues.
        OnboardingPage();
        _appVersionService = new AppVersionService();
        // Not awaited, so it runs alongside the rest of construction; _appVersionService has to be
        // assigned first.
        CheckVersion();
        InitializeLabels();
        _newModelsClient = new NewModelsClient(new HttpClient());
        _translateText = new TranslateText();
        // Must run before any carousel event, because GetUserEmailEmpty builds its client from
        // these settings.
        oAuthSettings = GetAplicationSettings();
        _portalPageViewModel = new PortalPageViewModel();
        BindingContext = _portalPageViewModel;
        // Blocks until the news request finishes or fails, and needs _newModelsClient and
        // _translateText already created.
        FillCarousel();
        // A failed request leaves Slides empty, so it falls through to the menu-only layout.
        if (Slides.Count > 0)
        {
            Dispatcher.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                // Wraps around: with 3 slides the position goes 0, 1, 2, 0; returning true keeps
                // the timer repeating.
                ImagesCarousel.Position = (ImagesCarousel.Position + 1) % Slides.Count;
                return true;
            });
        }
        else
        {
            NewGridEmptyCarousel();
        }
    }

    /// <summary>
    /// Runs as async void, so the modal page is pushed after the constructor has returned.
    /// </summary>
    async void OnboardingPage()
    {
        if (!OnBoradingShowed())
        {
            await Navigation.PushModalAsync(new OnboardingPage());
        }
    }

    private void InitializeLabels()
    {
        // The photo is kept in Preferences as a base64 string; when it is missing, the image from
        // the XAML is left as it is.
        string photo = Preferences.Get("UserPhoto", string.Empty);

        if (!string.IsNullOrEmpty(photo))
        {
            imgProfile.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(photo)));
        }

        // With no saved name the label still shows the welcome text followed by a comma.
        lblUserName.Text = $"{AppResources.WelcomeLbl}, {Preferences.Get("UserName", string.Empty)}";
    }

    private void SetBadges(int cantidad)
    {
        switch (Device.RuntimePlatform)
        {
            case Device.Android:
                break;

            case Device.iOS:
                break;
        }
    }

    /// <summary>
    /// Builds a one-row grid that holds only the menu, hides the carousel container and makes the
    /// grid the page content.
    /// </summary>
    private void NewGridEmptyCarousel()
    {
        gdMain = new Grid
        {
            RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
        };
        gdMain.Children.Add(stkMenu);
        stkCarousel.IsVisible = false;
        Content = gdMain;
    }

    private void NewGridFillCarousel()
    {
        // The first row is fixed at 180 units for the carousel and the second takes the remaining
        // height for the menu.
        gdMain = new Grid
        {
            RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(180)},
                    new RowDefinition { Height = new GridLength(2,GridUnitType.Star)}
                }
        };
        gdMain.Children.Add(stkCarousel);
        gdMain.Children.Add(stkMenu);
        stkCarousel.IsVisible = true;
        stkMenu.IsVisible = true;
        Content = gdMain;
    }

    private void btnLibrary_Clicked(object sender, EventArgs e)
    {
        Navigation.PushAsync(new LibrariesListViewPage());
    }

    private void ToolbarItem_Clicked(object sender, EventArgs e)
    {
        Navigation.PushAsync(new NotificationsViewPage());
    }

    /// <summary>
    /// Builds an MSAL public client from the loaded settings, using the redirect URI "msal" +
    /// ApplicationID + "://auth", and returns the user name of the first cached account.
    /// </summary>
    private async Task<string> GetUserEmailAsync()
    {
        IPublicClientApplication client = PublicClientApplicationBuilder
            .Create(oAuthSettings.ApplicationID)
            .WithRedirectUri($"msal{oAuthSettings.ApplicationID}://auth")
            .WithTenantId(oAuthSettings.TennantID)
            .Build();

        var accounts = await client.GetAccountsAsync();
        return accounts.FirstOrDefault().Username;
    }

    /// <summary>
    /// Reads the embedded resource named by the assembly name +
    /// ".Resources.JsonFiles.appSettings.json" from the assembly that holds MainPage, then
    /// deserializes it with Newtonsoft.
    /// </summary>
    private OAuthSettings GetAplicationSettings()
    {
        var file = @"appSettings.json";

        OAuthSettings configurationData = new OAuthSettings();
        Assembly assembly = typeof(MainPage).GetTypeInfo().Assembly;

        using (StreamReader streamReader = new StreamReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources.JsonFiles." + file)))
        {
            configurationData = JsonConvert.DeserializeObject<OAuthSettings>(streamReader.ReadToEnd());
        }
        return configurationData;
    }

    private void ImagesCarousel_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
    {
        var slide = e.CurrentItem as Slide;
        this._slide = slide;
        if (this._slide != null)
        {
            // Looks up the signed-in account synchronously when the app has no stored email.
            if ((Application.Current as App).UserEmail is null)
            {
                GetUserEmailEmpty();
            }
            List<NewsViewUsers> NewsUsers = new List<NewsViewUsers>();
            // The popup needs onboarding to have been seen earlier, so it never covers the
            // onboarding modal on a first launch.
            if (_show && _showed && NewsUsers.Count == 0)
            {
                _show = false;
                Application.Current.MainPage.ShowPopup(new NewsPopUp(this._slide));
            }
        }
    }

    bool OnBoradingShowed()
    {
        // Only checks for the marker file in the app data directory; nothing here creates it.
        string filePath = System.IO.Path.Combine(FileSystem.Current.AppDataDirectory, "OnboardingShowed.txt");
        if (File.Exists(filePath))
        {
            _showed = true;
            return _showed;
        }
        else
        {
            _showed = false;
            return _showed;
        }
    }

    /// <summary>
    /// Each news item becomes a slide whose title and message are translated to the current
    /// culture. Its image URLs are built from GeneralSetting.urlFtp; for example, id 7 with banner
    /// "a.jpg" gives urlFtp + "BannerImage/7/a.jpg".
    /// </summary>
    private void FillCarousel()
    {
        Slides = new ObservableCollection<Slide>();
        try
        {
            // Waits synchronously, so the constructor does not return until the request completes.
            var news = _newModelsClient.GetNewsAppAsync().GetAwaiter().GetResult();
            foreach (var item in news)
            {
                int id = item.NewId;
                string Title = TranslateTitle(item.NewName);
                string BannerImage = GeneralSetting.urlFtp + "BannerImage/" + id.ToString() + "/" + item.BannerImage;
                string NewImage = GeneralSetting.urlFtp + "NewsImage/" + id.ToString() + "/" + item.NewImage;
                string Message = TranslateMessage(item.Message);
                string Url = item.Url;
                var slide = new Slide(id, Title, BannerImage, NewImage, Message, Url, true);
                Slides.Add(slide);
            }
            // ItemsSource is assigned only when every item was added without an exception.
            ImagesCarousel.ItemsSource = Slides;
        }
        catch (Exception ex)
        {
            // Slides added before the failure are dropped, so the empty layout is used.
            Slides.Clear();
        }
    }

    private void btnImageSlide_Clicked(object sender, EventArgs e)
    {
        if (this._slide != null)
        {
            // Sets the slide's Show flag to false before opening the popup from the button.
            this._slide.Show = false;
            Application.Current.MainPage.ShowPopup(new NewsPopUp(this._slide));
        }
    }

    private string TranslateTitle(string Word)
    {
        // The culture comes from the platform ILocalize service, and its Name (such as "es-CR")
        // selects the target language.
        CultureInfo culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        return _translateText.TranslateNewsText(Word, culture.Name);
    }

    private string TranslateMessage(string Word)
    {
        // An empty message is returned as is, without calling the translator; any other value,
        // null included, goes to TranslateNewsText.
        if (Word == "")
        {
            return "";
        }
        CultureInfo culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        return _translateText.TranslateNewsText(Word, culture.Name);
    }

    /// <summary>
    /// Any exception raised while opening the popup is caught and ignored.
    /// </summary>
    private void btnSA_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Muestra el popup
            Application.Current.MainPage.ShowPopup(new AcademicSystemPopUp());
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Synchronous version of GetUserEmailAsync; the null-conditional makes it return null when no
    /// account is cached.
    /// </summary>
    private string GetUserEmailEmpty()
    {
        IPublicClientApplication client = PublicClientApplicationBuilder
            .Create(oAuthSettings.ApplicationID)
            .WithRedirectUri($"msal{oAuthSettings.ApplicationID}://auth")
            .WithTenantId(oAuthSettings.TennantID)
            .Build();

        var accounts = client.GetAccountsAsync().GetAwaiter().GetResult();
        return accounts.FirstOrDefault()?.Username;
    }

    private void btnPortalStudent_Clicked(object sender, EventArgs e)
    {
        // Each portal button passes a fixed address to its platform-specific service;
        // OptionSelected uses the same addresses, so a change must be made in both places.
        var url = "https://students.campus.example/";
        DependencyService.Get<IPortalStudentInterface>().ExecuteCommand(url);
    }

    private void btnEmail_Clicked(object sender, EventArgs e)
    {
        var url = "https://outlook.office365.com/mail/inbox";
        DependencyService.Get<IAcademicMailPageInterface>().ExecuteCommand(url);
    }

    private void btnDrive_Clicked(object sender, EventArgs e)
    {
        var url = "https://drive.campus.example/_layouts/15/MySite.aspx?MySiteRedirect=AllDocuments";
        DependencyService.Get<IOneDrivePageInterface>().ExecuteCommand(url);
    }

    private void btnTeacherEvaluation_Clicked(object sender, EventArgs e)
    {
        var url = "http://app.campus.example/evaluacion-docente/docencia-office.php";
        DependencyService.Get<ITeacherEvaluationPageInterface>().ExecuteCommand(url);
    }

    private void btnTeams_Clicked(object sender, EventArgs e)
    {
        var url = "https://teams.microsoft.com/_#/?lm=deeplink&lmsrc=officeWaffle";
        DependencyService.Get<ITeamsPageInterface>().ExecuteCommand(url);
    }

    private void btnCampusVirtual_Clicked(object sender, EventArgs e)
    {
        var url = "https://virtual.campus.example/moodle3/auth/oidc/";
        DependencyService.Get<IVirtualCampusPageInterface>().ExecuteCommand(url);
    }

    private void btnEmploymentExchange_Clicked(object sender, EventArgs e)
    {
        var url = "https://www.elempleo.com/cr/sitio-empresarial/campus/iniciar-sesion";
        DependencyService.Get<IEmploymentExchangePageInterface>().ExecuteCommand(url);
    }

    #region "Nueva pestaña del home del Portal"
    private async Task CheckVersion()
    {
        // The alert appears only when the store reports a strictly newer version; for example,
        // current "2.3" against store "2.4.1" stops at the second part, since 3 < 4.
        string currentVersion = AppInfo.VersionString;
        //Obtener version de la store
        string itunesStoreVersion = await _appVersionService.GetLatestVersionAvailableOnStores();
        //comparar versiones
        bool newVersionAvailable = new Func<string, string, bool>((current, remote) =>
        {
            var cCurrent = current.Split('.');
            var cRemote = (remote ?? "").Split('.');

            // Compares the versions part by part as integers, so "1.10" is newer than "1.9" (10 >
            // 9). The first differing part decides, and equal versions give false. A part missing
            // from the shorter version counts as 0, so "1.0.1" is newer than "1.0".
            for (int i = 0; i < Math.Max(cCurrent.Length, cRemote.Length); i++)
            {
                // A part that is not a plain number, such as "2b" or an empty store version, offers
                // no update.
                if (!int.TryParse(i < cCurrent.Length ? cCurrent[i] : "0", out var currentV)
                    || !int.TryParse(i < cRemote.Length ? cRemote[i] : "0", out var remoteV))
                    return false;

                if (currentV < remoteV)
                    return true;

                if (currentV > remoteV)
                    return false;
            }

            return false;
        })(currentVersion, itunesStoreVersion);

        if (newVersionAvailable)
            await NewVersionAlert();
    }

    private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
    {
        var searchBar = (SearchBar)sender;
        // The filter is a lazy query that is evaluated when the view enumerates it. It matches
        // either an exact substring or a lowercase comparison, and clearing the text to empty
        // matches every page.
        var filteredItems = _portalPageViewModel.portalPages.Where(x => x.Name.Contains(searchBar.Text) || x.Name.ToLower().Contains(searchBar.Text.ToLower()));
        collectionOptions.ItemsSource = filteredItems;
    }

    private void OptionTapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        var label = (Label)sender;
        // The tapped label's BindingContext is the EPortalPage item, and its Id is mapped onto
        // PortalPageOptions.
        var context = (EPortalPage)label.BindingContext;
        OptionSelected(context.Id);
    }

    private void OptionSelected(int id)
    {
        // An id with no matching PortalPageOptions case falls to default and does nothing.
        switch (id)
        {
            case (int)PortalPageOptions.VirtualCampus:
                var urlVirtualCampus = "https://virtual.campus.example/moodle3/auth/oidc/";
                DependencyService.Get<IVirtualCampusPageInterface>().ExecuteCommand(urlVirtualCampus);
                break;

            case (int)PortalPageOptions.Teams:
                var urlTeams = "https://teams.microsoft.com/_#/?lm=deeplink&lmsrc=officeWaffle";
                DependencyService.Get<ITeamsPageInterface>().ExecuteCommand(urlTeams);
                break;

            case (int)PortalPageOptions.AcademicSystem:
                Application.Current.MainPage.ShowPopup(new AcademicSystemPopUp());
                break;

            case (int)PortalPageOptions.StudentPortal:
                var urlPortalStudent = "https://students.campus.example/";
                DependencyService.Get<IPortalStudentInterface>().ExecuteCommand(urlPortalStudent);
                break;

            case (int)PortalPageOptions.TeacherEvaluation:
                var urlTeacherEvaluation = "http://app.campus.example/evaluacion-docente/docencia-office.php";
                DependencyService.Get<ITeacherEvaluationPageInterface>().ExecuteCommand(urlTeacherEvaluation);
                break;

            case (int)PortalPageOptions.Email:
                var urlEmail = "https://outlook.office365.com/mail/inbox";
                DependencyService.Get<IAcademicMailPageInterface>().ExecuteCommand(urlEmail);
                break;

            case (int)PortalPageOptions.Librarian:
                Navigation.PushAsync(new LibrariesListViewPage());
                break;

            case (int)PortalPageOptions.EmploymentExchange:
                var urlEmploymentExchange = "https://www.elempleo.com/cr/sitio-empresarial/campus/iniciar-sesion";
                DependencyService.Get<IEmploymentExchangePageInterface>().ExecuteCommand(urlEmploymentExchange);
                break;

            default: break;
        }
    }

    private void OnScrollViewTapped(object sender, EventArgs e)
    {
        sbMenuOptions.Unfocus();
    }

    private void collectionOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var s = sender as CollectionView;
        // Clearing the selection lets the same option be chosen again; this raises
        // SelectionChanged once more, and that call only sets null again.
        s.SelectedItem = null;
        sbMenuOptions.Unfocus();
    }

    async Task NewVersionAlert()
    {
        var androidStoreAppId = "com.example.campusapp";
        var isAndroid = DeviceInfo.Current.Platform == DevicePlatform.Android;
        // Every platform other than Android gets the App Store page.
        var url = isAndroid ? $"https://play.google.com/store/apps/details?id={androidStoreAppId}" : $"https://apps.apple.com/us/app/campus/id0000000000";

        // DisplayAlert returns true only for the accept button, UpdateAppLbl, so the store opens
        // only when the user chooses to update.
        var answer = await Application.Current.MainPage.DisplayAlert(AppResources.NewVersionLbl, AppResources.NewVersionMessage, AppResources.UpdateAppLbl, AppResources.OkAlertMessage);

        // Process action
        if (answer)
            await Launcher.Default.TryOpenAsync(url);
    }

    private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
    {
        sbMenuOptions.Unfocus();
    }
    #endregion
}
