/*
 * Builds an options page whose tap handlers open external destinations or push other pages. The
 * constructor sets the page as its own binding context, fills the label texts from localized
 * resources and picks the title by platform. Each handler wraps its work in try/catch; on failure
 * it reports the exception to crash tracking and shows a localized alert with an OK button. Only
 * the WhatsApp, contact and campus map taps also log an analytics event.
 */
using MiroLia.Resources.Strings;
using MiroLia.Utilities;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel.Communication;

namespace MiroLia.Views;

public partial class OptionViewPage : ContentPage
{
    bool loaded;
    public bool IsToggled { get; set; }
    public string DarkModeLbl { get; set; }
    public bool IsExpanded { get; set; }
    public OptionViewPage()
    {
        InitializeComponent();
        // IsExpanded starts false, so anything bound to it begins collapsed.
        IsExpanded = false;

        BindingContext = this;

        InitializeLabels();

        // The title stays empty unless the platform string is exactly "Android" or "iOS"; both
        // cases use the same resource.
        string title = "";

        switch (DeviceInfo.Platform.ToString())
        {
            case "Android":
                title = AppResources.OptionPageTittle;
                break;
            case "iOS":
                title = AppResources.OptionPageTittle;
                break;
            default:
                break;
        }
        Title = title;
    }

    /// <summary>
    /// opens whatsapp
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void WSTapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        try
        {
            Analytics.TrackEvent("Tapp WS option");

            // Reads the user's email from the running App instance; the cast assumes
            // Application.Current is this app's App type.
            string CorreoUsuario = (Application.Current as App).UserEmail;
            // The message text already writes spaces as %20, so it can be joined into the whatsapp
            // URI by plain concatenation; the email goes in as it is.
            string mensaje = "Buenas%20mi%20correo%20institucional%20es%20" + CorreoUsuario + "%20y%20requiero%20ayuda%20con:%20";
            // Launching the whatsapp scheme fails when no app handles it, and the catch below then
            // shows the WhatsApp error message.
            await Launcher.OpenAsync("whatsapp://send?phone=+15555550100&text=" + mensaje);

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            await DisplayAlert(AppResources.ErrorAlert, AppResources.OpenWSErrorLbl,
                    AppResources.OkAlertMessage);
        }
    }

    /// <summary>
    /// opens the contact page from the university website
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void CallTapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        try
        {
            Analytics.TrackEvent("Tapp to open contact page");
            // SystemPreferred opens an in-app system browser where the platform supports one,
            // tinted with the toolbar and control colors given.
            await Browser.OpenAsync(new Uri("https://university.example/contactenos/"), new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = Colors.DarkBlue,
                PreferredControlColor = Colors.WhiteSmoke
            });
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            await DisplayAlert(AppResources.ErrorAlert, AppResources.ErrorCallDetail,
                    AppResources.OkAlertMessage);
        }
    }

    private async void SuggestionTapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        try
        {
            // Pushes onto the navigation stack, so the suggestion page keeps the back button to
            // this page.
            await Navigation.PushAsync(new SendSuggestionPage());

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            await DisplayAlert(AppResources.ErrorAlert, AppResources.ErrorOpenPageDetail, AppResources.OkAlertMessage);
        }
    }

    private async void CampusMap_Tapped(object sender, EventArgs e)
    {
        try
        {
            Analytics.TrackEvent("Tapp to open map page");
            // Uses the same browser options as the contact page and, on failure, the same
            // ErrorCallDetail message.
            await Browser.OpenAsync(new Uri("https://university.example/universidad/mapa/"), new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = Colors.DarkBlue,
                PreferredControlColor = Colors.WhiteSmoke
            });

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            await DisplayAlert(AppResources.ErrorAlert, AppResources.ErrorCallDetail,
                    AppResources.OkAlertMessage);
        }
    }

    private async void InitialTour_Tapped(object sender, EventArgs e)
    {
        try
        {
            // The tour opens modally, unlike the other pages, so it sits over the navigation stack
            // and must close itself.
            await Navigation.PushModalAsync(new OnboardingPage());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            await DisplayAlert(AppResources.ErrorAlert, AppResources.ErrorOpenPageDetail,
                    AppResources.OkAlertMessage);
        }
    }

    private async void Appointment_Tapped(object sender, EventArgs e)
    {
        try
        {
            await Navigation.PushAsync(new AppointmentPage());
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            await DisplayAlert(AppResources.ErrorAlert, AppResources.ErrorOpenPageDetail,
                    AppResources.OkAlertMessage);
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Set each time the page appears, including on returning from a pushed page.
        loaded = true;
    }

    private async void CurriculumTapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        try
        {
            await Navigation.PushAsync(new CurriculumPage());

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            await DisplayAlert(AppResources.ErrorAlert, AppResources.ErrorOpenPageDetail,
                    AppResources.OkAlertMessage);
        }
    }

    /// <summary>
    /// Sets the named XAML labels directly. DarkModeLbl is only stored in a property, so its text
    /// reaches the view through the binding context set in the constructor.
    /// </summary>
    void InitializeLabels()
    {
        lblOpenWS.Text = AppResources.WSBtn;
        lblCall.Text = AppResources.CallBtn;
        lblSuggestions.Text = AppResources.SuggestionBtn;
        lblAppointment.Text = AppResources.AppointmentDirectionLbl;
        DarkModeLbl = AppResources.DarkModeLbl;
        lblCurriculum.Text = AppResources.CurriculumLbl;
        lblCampusMap.Text = AppResources.UniversityMapLbl;
    }
}
