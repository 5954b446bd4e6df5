/*
 * Covers the login links, the store update prompt, the first-run tour, the news carousel and its
 * translation, the home menu, and the library searches. Links and apps never really open. Each one
 * lands in AndroidHost.Opened or AndroidHost.Activities, and tests compare those records after
 * waiting for them. Alerts must be answered through AndroidHost.Answer before the code behind them
 * can continue. Tests that change the culture or the server data restore or isolate that state
 * themselves.
 */
using System.Globalization;
using System.Net;
using Android.Runtime;
using MiroLia.Example;
using MiroLia.Models;
using MiroLia.PortalPageView.Models;
using MiroLia.Services;
using MiroLia.Views;
using Stubs.Server;
using Popup = CommunityToolkit.Maui.Views.Popup;

namespace MiroLia.Tests;

public class HomeTests
{
    const string Ana = "ana.mora@university.example";

    /// <summary>
    /// Fails unless the portal is a PortalPage, then returns its home tab.
    /// </summary>
    static HomePage Home(Page portal) => AppRun.Find<HomePage>(Assert.IsType<PortalPage>(portal), "homePage");

    /// <summary>
    /// Invokes the page's ItemTapped handler with the given row, as the platform does when a row is
    /// tapped.
    /// </summary>
    static void TapRow(Page page, ListViewClass row) =>
        AppRun.Tap(page, "Handle_ItemTapped", page.FindByName("MyListView"), new ItemTappedEventArgs(null, row, 0));

    static List<string> Opened(int count)
    {
        // Waits until at least count openings are recorded, printing the screen on timeout. It
        // then returns every record, not just count of them.
        Assert.True(Screen.WaitFor(() => AndroidHost.Opened.Count >= count), Screen.Print());
        return AndroidHost.Opened.Select(o => o.By + " " + o.Target).ToList();
    }

    [Fact]
    public void LoginLinksOpenTheBrowserMapsAndSocialApps()
    {
        var login = AppRun.Start();
        foreach (var handler in new[] { "NoticeImageButton_Clicked", "RegularQuestionsImageButton_Clicked", "UniversityMapImageButton_Clicked", "TermsAndConditionsTapGestureRecognizer_Tapped", "RestorePasswordTapGestureRecognizer_Tapped" })
            AppRun.Tap(login, handler);
        // Compares only the last path segment of each link, after dropping any trailing slash.
        Assert.Equal(new[] { "blog", "preguntas-frecuentes", "mapa", "politica-privacidad", "passwordreset.microsoftonline.com" }, Opened(5).Select(o => o.TrimEnd('/').Split('/').Last()));
        Assert.All(AndroidHost.Opened, o => Assert.Equal("browser", o.By));

        AppRun.Tap(login, "LocationsImageButton_Clicked");
        var locate = AppRun.Shown<LocateUsListViewPage>();
        // Cleared before each group so the wait in Opened counts only the new openings.
        AndroidHost.Opened.Clear();
        foreach (var campus in locate.Items)
            TapRow(locate, campus);
        // Only the geo part before '?' is compared.
        Assert.Equal(new[] { "maps geo:9.933579772873717,-84.03476353952485", "maps geo:9.997917966996287,-84.12220574685838", "maps geo:9.93628861943671,-84.05079721974691" }, Opened(3).Select(o => o.Split('?')[0]));

        locate.Navigation.PopAsync();
        AppRun.Tap(AppRun.Shown<MainPage>(), "ContactImageButton_Clicked");
        var contact = AppRun.Shown<ContactUsListViewPage>();
        AndroidHost.Opened.Clear();
        // With no WhatsApp package installed, the row shows an alert instead of opening anything.
        TapRow(contact, contact.Items[0]); // sin WhatsApp instalado: alerta
        var alert = AppRun.Alert();
        Assert.Equal("No se pudo abrir WhatsApp.", alert.Message);
        // The alert must be answered, or the tap handler stays blocked waiting on it.
        AndroidHost.Answer(alert, true);
        // Once the packages are installed, the WhatsApp and Instagram links go to those apps;
        // Facebook, with no app installed, stays in the browser.
        AndroidHost.Install("com.whatsapp", "whatsapp://");
        AndroidHost.Install("com.instagram.android", "https://www.instagram.com/");
        foreach (var row in contact.Items)
            TapRow(contact, row);
        // Everything from the first '&' on is ignored.
        Assert.Equal(new[] { "com.whatsapp whatsapp://send?phone=+50600000000", "browser https://es-la.facebook.com/examplecampus", "com.instagram.android https://www.instagram.com/examplecampus" }, Opened(3).Select(o => o.Split('&')[0]));
    }

    [Fact]
    public void UpdatePromptOnlyWhenTheStoreVersionIsNewer()
    {
        AppRun.Start(); // la tienda lista la misma versión (1.0.0), luego una anterior
        // False here means no alert came within one second.
        Assert.False(Screen.WaitFor(() => AndroidHost.Alerts.Count > 0, 1), Screen.Print());
        AppRun.Server.StoreVersion = "0.9.9";
        AppRun.Restart();
        Assert.False(Screen.WaitFor(() => AndroidHost.Alerts.Count > 0, 1), Screen.Print());

        AppRun.Server.StoreVersion = "1.0.1"; // un segmento más que la versión instalada (1.0)
        AppRun.Restart();
        var alert = AppRun.Alert(); // en la página de inicio de sesión
        Assert.Equal(("Nueva versión", "Actualizar"), (alert.Title, alert.Accept));
        // Declining does nothing; the prompt shows up again after login.
        AndroidHost.Answer(alert, false);
        AppRun.LogIn(Ana);
        AndroidHost.Answer(AppRun.Alert(), true); // y otra vez en el portal
        Assert.Equal("browser https://play.google.com/store/apps/details?id=com.example.campusapp", Assert.Single(Opened(1)));

        Assert.IsType<PortalPage>(AppRun.Restart()); // la cuenta guardada abre el portal, con la alerta
        Assert.Equal("Nueva versión", AppRun.Alert().Title);
    }

    [Fact]
    public void FirstRunTourOpensOnceAndClosesBySkipOrEnd()
    {
        // Starts signed in, but without the tour marker, so the tour opens.
        AppRun.Start(Ana, tourSeen: false);
        var tour = AppRun.Shown<OnboardingPage>();
        // The marker file is written as soon as the tour is shown.
        var marker = Path.Combine(AndroidHost.DataDirectory, "files", "OnboardingShowed.txt");
        Assert.True(File.Exists(marker));
        var next = AppRun.Find<Button>(tour, "btnSkip");
        // Named as they stand: btnEndTour carries "Omitir" and btnSkip carries "Siguiente".
        Assert.Equal(("Omitir", "Siguiente"), (AppRun.Find<Button>(tour, "btnEndTour").Text, next.Text));
        for (var i = 0; i < 5; i++)
            AndroidHost.RunOnMainThread(next.SendClicked); // el toque llega en el hilo principal
        // Five "Siguiente" clicks reach the last slide, position 5, where the button reads
        // "Listo".
        Assert.Equal((5, "Listo"), (AppRun.Find<CarouselView>(tour, "carouselOnboarding").Position, next.Text));
        // A sixth click ends the tour.
        next.SendClicked();
        AppRun.Shown<PortalPage>();

        AppRun.Restart();
        // With the marker present, no tour opens within a second.
        Assert.False(Screen.WaitFor(() => Screen.Current is OnboardingPage, 1));

        File.Delete(marker); // vuelve a abrirse; "Omitir" lo cierra desde la primera
        AppRun.Restart();
        AppRun.Find<Button>(AppRun.Shown<OnboardingPage>(), "btnEndTour").SendClicked();
        AppRun.Shown<PortalPage>();
    }

    [Fact]
    public void NewsCarouselFillsAndItsPopUpOpensOnceAndRecordsTheView()
    {
        AppRun.Start();
        // The second news item gets no link, under the server lock because the server reads this
        // data too.
        lock (AppRun.Server) AppRun.Server.News[1]["url"] = null; // una noticia sin enlace
        var home = Home(AppRun.LogIn(Ana));
        var carousel = AppRun.Find<CarouselView>(home, "ImagesCarousel");
        var slides = Assert.IsAssignableFrom<IEnumerable<Slide>>(carousel.ItemsSource).ToList();
        Assert.Equal(new[] { "Matrícula abierta", "Semana cultural" }, slides.Select(s => s.NewName));
        // The banner address is urlFtp, then "BannerImage/", the news id and the file name.
        Assert.Equal(GeneralSetting.urlFtp + "BannerImage/1/matricula.png", slides[0].BannerImage);

        // Setting CurrentItem opens the news pop-up and records a view on the server.
        carousel.CurrentItem = slides[0]; // la plataforma muestra la primera noticia
        var popup = Assert.IsType<NewsPopUp>(Popup.Current);
        Assert.Contains("La matrícula del segundo cuatrimestre ya está abierta.", Screen.Texts(popup));
        Assert.True(Screen.WaitFor(() => { lock (AppRun.Server) return AppRun.Server.NewsViews.Contains(new NewsView(1, Ana, true)); }));
        AppRun.Tap(popup, "btnread_Clicked");
        // "btnread" closes the pop-up.
        Assert.Null(Popup.Current);
        carousel.CurrentItem = slides[1];
        // Moving to the second slide opens no pop-up.
        Assert.Null(Popup.Current);
        AppRun.Tap(home, "btnImageSlide_Clicked"); // su pop-up, abierto desde el banner, no lleva el botón del enlace
        Assert.False(AppRun.Find<Button>(Assert.IsType<NewsPopUp>(Popup.Current), "btnLink").IsVisible);
    }

    [Fact]
    public void EnglishCultureTranslatesTheNewsThroughTheTranslationAddress()
    {
        // Un servicio de traducción propio que responde "EN n" y anota lo que se le pide.
        var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        port.Start();
        var prefix = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
        port.Stop();
        using var listener = new HttpListener { Prefixes = { prefix } };
        listener.Start();
        var asked = new List<string>();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                // Records the text and target language of each request.
                asked.Add(context.Request.QueryString["q"] + "|" + context.Request.QueryString["tl"]);
                // Replies with nested arrays whose first string is "EN" and the request count, so
                // each answer shows the order of the requests.
                context.Response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes($"[[[\"EN {asked.Count}\",\"x\"]]]"));
                context.Response.Close();
            }
        });
        var (culture, uiCulture) = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        try
        {
            AppRun.Start();
            // Set after Start and before LogIn, so the news loaded at login uses this address.
            GeneralSetting.urlTranslate = prefix + "translate_a/single";
            // A non-Spanish culture is what makes the news get translated.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            var slides = (IEnumerable<Slide>)AppRun.Find<CarouselView>(Home(AppRun.LogIn(Ana)), "ImagesCarousel").ItemsSource;
            // Three answers in order; the second item's empty message comes back empty.
            Assert.Equal(new[] { "EN 1", "EN 2", "EN 3", "" }, slides.SelectMany(s => new[] { s.NewName, s.Message }));
            // Only three requests were made, so the empty message was never sent, and each asked
            // for "en".
            Assert.Equal(new[] { "Matrícula abierta|en", "La matrícula del segundo cuatrimestre ya está abierta.|en", "Semana cultural|en" }, asked);
        }
        finally
        {
            (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = (culture, uiCulture);
        }
    }

    [Fact]
    public void WithoutNewsTheMenuTakesTheWholePage()
    {
        AppRun.Start();
        lock (AppRun.Server) AppRun.Server.News.Clear();
        var home = Home(AppRun.LogIn(Ana));
        var layout = Assert.IsAssignableFrom<Microsoft.Maui.ICrossPlatformLayout>(home.Content);
        // Arranges the layout at 400×800 on the main thread, as a draw would.
        AndroidHost.RunOnMainThread(() => layout.CrossPlatformArrange(new Rect(0, 0, 400, 800))); // lo que hace la plataforma al dibujarla
        // With no news, the menu takes the whole height.
        Assert.Equal(800, AppRun.Find<StackLayout>(home, "stkMenu").Height);
    }

    // Cada opción llega a su destino en PlatformTests; aquí, la búsqueda del menú.
    [Fact]
    public void MenuSearchFiltersTheOptions()
    {
        var home = Home(AppRun.Start(Ana));
        var options = AppRun.Find<CollectionView>(home, "collectionOptions");
        var search = AppRun.Find<SearchBar>(home, "sbMenuOptions");
        // The match ignores case: "CAMPUS" finds "Campus Virtual".
        search.Text = "CAMPUS";
        Assert.Equal(new[] { "Campus Virtual" }, Screen.Texts(options));
        search.Text = "";
        // Clearing the search brings back all eight options.
        Assert.Equal(8, Screen.Texts(options).Count);
    }

    [Fact]
    public void LibrariesOpenTheirLinksAndThesisSearchEscapesItsTerm()
    {
        AppRun.TapOption(AppRun.Start(Ana), PortalPageOptions.Librarian);
        var libraries = AppRun.Shown<LibrariesListViewPage>();
        // Cleared so only activities started by the rows are counted.
        AndroidHost.Activities.Clear();
        foreach (var row in libraries.Items)
            TapRow(libraries, row);
        // Each link row starts a LibraryActivity carrying its address in the PageLink extra.
        Assert.All(AndroidHost.Activities, a => Assert.Equal("LibraryActivity", a.GetType().Name));
        // The shared prefix is removed, leaving the page names and the one catalog address.
        Assert.Equal(new[] { "ebsco.php", "elibro.php", "master_lex.php", "tirantlatam.php", "alphacloud.php", "ebooks7-24.php", "http://library.university.example/catalog/" },
            AndroidHost.Activities.Select(a => a.Intent.GetStringExtra("PageLink").Replace("https://app.university.example/servicios-virtuales/", "")));

        // One of the rows opens the thesis search page rather than an activity.
        var thesis = AppRun.Shown<TesisSearch>();
        AndroidHost.Activities.Clear();
        AppRun.Tap(thesis, "buttonSearch_Clicked");
        var alert = AppRun.Alert();
        Assert.Equal("Escriba un término de búsqueda.", alert.Message);
        AndroidHost.Answer(alert, true); // si queda sin responder, xunit espera al manejador para siempre
        // An empty term starts nothing.
        Assert.Empty(AndroidHost.Activities);

        // A term with a space, '&' and '=' checks the escaping.
        AppRun.Find<Entry>(thesis, "termToSearch").Text = "ley & orden=1";
        AppRun.Tap(thesis, "buttonSearch_Clicked");
        // Termino1 must carry the term percent-encoded, so '&' and '=' do not split the query.
        Assert.StartsWith("http://library.example/catalog/home/BuscaEjemplaresListaBibliotecas?Termino1=ley%20%26%20orden%3D1&Campo1=0&",
            Assert.Single(AndroidHost.Activities).Intent.GetStringExtra("PageLink"));
    }
}
