/*
 * Shows a notification's title and text, and turns the first link found in the text into a button.
 * The constructor gets the link from GetUrl, stores it in _url, removes it from the shown text,
 * and adds the labels and the button to messageSpace. The button handler later reads _url to open
 * the browser. The Ok button appears only when onNavigate is true, and it swaps the app's main
 * page for the portal or the start page depending on sign-in state.
 */
using Microsoft.Maui.ApplicationModel;
using System.Text.RegularExpressions;

namespace MiroLia.Views;

public partial class NotificationContentPage : ContentPage
{
    /// <summary>
    /// Holds the first link from the message, or is empty when there is none; the link button is
    /// added only when this is non-empty.
    /// </summary>
    public string _url { get; set; } = string.Empty;

	public NotificationContentPage(string title, string message, bool onNavigate)
	{
        try
        {
            // This must run first, because messageSpace and nextButton come from the XAML load
            // used below.
            InitializeComponent();

            _url = GetUrl(message);

            // Para mostrar el titulo
            messageSpace.Children.Add(new Label
            {
                FormattedText = title,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                LineHeight = 1.5,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                Margin = new Thickness(0, 0, 0, 10),
                TextColor = Color.FromArgb("#f5f5f5")
            });

            // Remueve el link del mensaje
            if (!string.IsNullOrEmpty(_url)) {
                message = message.Replace(_url, "");
            }
            
            // Para mostrar el contenido 
            messageSpace.Children.Add(new Label
            {
                FormattedText = message,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                LineHeight = 1.5,
                TextColor = Color.FromArgb("#f5f5f5")
            });

            // Agregar boton si se detecta enlace
            if (!string.IsNullOrEmpty(_url)) {
                var goLink = new Button
                {
                    Text = "Ingrese aquí",
                    TextColor = Color.FromArgb("#f5f5f5"),
                    BackgroundColor = Color.FromArgb("#E0CA00"),
                    Margin = new Thickness(0, 20, 0, 0)
                };
                goLink.Clicked += btnGoLink_Clicked;
                messageSpace.Children.Add(goLink);
            }

            // Para habilitar o deshabilitar el botón de Ok
            nextButton.IsVisible = onNavigate;
        }
        catch (Exception e)
        {
            DisplayAlert("Error", "No se han podido obtener las últimas notificaciones, sin embargo usted puede seguir usando la aplicación", "OK");
        }
	}

    /// <summary>
    /// Returns only the first match, so any later links in the message get no button; returns an
    /// empty string when nothing matches.
    /// </summary>
    public string GetUrl(string message)
    {
        string url = string.Empty;

        Regex urlRx = new Regex(@"((https?|ftp|file)\://|www.)[A-Za-z0-9\.\-]+(/[A-Za-z0-9\?\&\=;\+!'\(\)\*\-\._~%]*)*", RegexOptions.IgnoreCase);

        MatchCollection matches = urlRx.Matches(message);

        if (matches.Count > 0)
        {
            url = matches[0].Value.ToString();
        }
        return url;
    }
    private async void nextButton_Clicked(System.Object sender, System.EventArgs e)
    {
        // The App's IsSignedIn flag picks the new root: the portal when signed in, otherwise the
        // start page.
        if ((Application.Current as App).IsSignedIn)
        {
            Application.Current.MainPage = new NavigationPage(new PortalPage());
            await Navigation.PopAsync();
        }
        else
        {
            Application.Current.MainPage = new NavigationPage(new MainPage());
            await Navigation.PopAsync();
        }
    }

    private async void btnGoLink_Clicked(System.Object sender, System.EventArgs e)
    {
        string link = _url.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + _url : _url;
        try
        {
            await Browser.OpenAsync(new Uri(link), new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Hide,
                PreferredToolbarColor = Colors.DarkBlue,
                PreferredControlColor = Colors.WhiteSmoke
            });
        }
        catch (Exception)
        {
            // The browser opens only web links; an ftp or file link gets this alert.
            await DisplayAlert(MiroLia.Resources.Strings.AppResources.ErrorAlert, MiroLia.Resources.Strings.AppResources.ErrorOpenPageDetail, MiroLia.Resources.Strings.AppResources.OkAlertMessage);
        }
    }
}
