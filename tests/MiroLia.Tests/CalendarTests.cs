using Android.Runtime;
using MiroLia.Example;
using MiroLia.Services;
using MiroLia.Views;
using Calendar = Plugin.Maui.Calendar.Controls.Calendar;
using Popup = CommunityToolkit.Maui.Views.Popup;

namespace MiroLia.Tests;

public class CalendarTests
{
    const string Ana = "ana.mora@university.example";

    /// <summary>
    /// Turns each child of the calendar control's own events section into one string, joining that
    /// child's texts with " | ". The assignment calendar draws its rows there instead of in a
    /// CollectionView.
    /// </summary>
    static List<string> Rows(Calendar calendar) => calendar.EventsSection.Children.OfType<Element>().Select(v => string.Join(" | ", Screen.Texts(v))).ToList();

    // Institucional (pestaña del portal): eventos del servidor agrupados por día, un día con dos
    // eventos a horas distintas, uno vacío y las tres formas del detalle (horas, "Todo el día", imagen).
    [Fact]
    public void InstitutionalCalendarShowsTheDaysEventsAndTheirDetail()
    {
        // Starts the app without an account, so the server data can be edited before logging in.
        AppRun.Start();
        // Moves the second server event onto 2025-03-10 so that day has two events. The calendar
        // then ends up with three days: March 10, April 11 and May 21.
        lock (AppRun.Server) AppRun.Server.Events[1]["date"] = "2025-03-10T14:00:00+00:00";
        var portal = AppRun.LogIn(Ana);
        AppRun.Tap(portal, "OnCalendarioTapped");
        var page = AppRun.Find<InstitutionalCalendarPage>(portal, "calendarPage");
        Assert.True(Screen.WaitFor(() => page.IsVisible));
        var calendar = AppRun.Find<Calendar>(page, "CalendarControl");
        var list = AppRun.Find<CollectionView>(page, "EventsCollectionView");
        // Events is keyed by day, so 3 here means three dates, not three events.
        Assert.True(Screen.WaitFor(() => calendar.Events.Count == 3));

        calendar.SelectedDate = new DateTime(2025, 3, 10);
        var rows = Screen.Texts(list);
        Assert.Equal(2, rows.Count);
        Assert.StartsWith("Inicio de lecciones", rows[0]);
        Assert.StartsWith("Charla de bienvenida", rows[1]);

        calendar.SelectedDate = new DateTime(2025, 3, 11);
        // A day with no events leaves ItemsSource null and relies on the EmptyView string, rather
        // than binding an empty list.
        Assert.Null(list.ItemsSource);
        Assert.Equal("No hay eventos", list.EmptyView);

        string Detail(DateTime day, int index)
        {
            calendar.SelectedDate = day;
            // Reads the row item for the selected day by position, so index 1 on March 10 is the
            // second event shown above.
            var item = ((System.Collections.IList)list.ItemsSource)[index];
            // The handler gets a Label whose BindingContext is the item, the same as the row's
            // button would supply.
            AppRun.Tap(page, "showMore_Clicked", new Label { BindingContext = item });
            var detail = AppRun.Shown<InformationEventPage>();
            // Pops the detail page so the next call starts from the calendar page again; the
            // popped page's texts can still be read afterwards.
            detail.Navigation.PopAsync().Wait();
            // The image source is appended even when empty, so "img=" at the end means the event
            // has no image.
            return string.Join(" / ", Screen.Texts(detail)) + " img=" + AppRun.Find<Image>(detail, "imgEventImage").Source;
        }
        // Timed event: the date header, the fixed "Detalles" label, the description and the
        // start–end range.
        Assert.Matches("^10 de .*2025 / Detalles / Charla para estudiantes de primer ingreso. / 14:00 - 16:00 img=$", Detail(new DateTime(2025, 3, 10), 1));
        Assert.EndsWith("/ No hay lecciones en ninguna sede. / Todo el día img=", Detail(new DateTime(2025, 4, 11), 0));
        // The image-only event shows just the date header, with the image loaded from a Uri under
        // EventsImages.
        Assert.Matches("^21 de .*2025 img=Uri: .*/EventsImages/feria-empleo.png$", Detail(new DateTime(2025, 5, 21), 0));

        // Con el servidor lento, la página se construye sin detener el hilo principal y el día
        // elegido muestra sus eventos cuando llegan.
        InstitutionalCalendarPage slow = null;
        // Set by a second post queued after the constructor. It only turns true once the
        // constructor's post has returned on the main thread.
        var free = false;
        lock (AppRun.Server)
        {
            AndroidHost.Post(() => slow = new InstitutionalCalendarPage());
            AndroidHost.Post(() => free = true);
            Assert.True(Screen.WaitFor(() => free, 3));
            // The day is chosen while the lock is still held, which is before any data can have
            // arrived.
            AppRun.Find<Calendar>(slow, "CalendarControl").SelectedDate = new DateTime(2025, 3, 10);
        }
        // After the lock is released, the two March 10 rows must appear on their own.
        Assert.True(Screen.WaitFor(() => Screen.Texts(AppRun.Find<CollectionView>(slow, "EventsCollectionView")).Count == 2));
    }

    // Calendario de tareas (perfil): el JSON agrupado por fecha de inicio, solo "assign";
    // "Entregar" abre el campus virtual en la dirección de la tarea.
    [Fact]
    public void AssignmentCalendarGroupsByStartDateAndSubmitOpensTheVirtualCampus()
    {
        var portal = AppRun.Start(Ana);
        AppRun.Tap(portal, "OnPerfilTapped");
        AppRun.Tap(AppRun.Find<UserInformationPage>(portal, "profilePage"), "CalendarTapGestureRecognizer_Tapped");
        // The assignment page has no named calendar, so it is found by type through the local
        // visual-tree search.
        var calendar = Find<Calendar>(AppRun.Shown<AssigmentCalendarPage>());

        // Before any date is picked, the events section holds a single "No hay eventos" row.
        Assert.Equal(new[] { "No hay eventos" }, Rows(calendar));
        calendar.SelectedDate = new DateTime(2025, 3, 12);
        Assert.Equal(new[] { "No hay eventos" }, Rows(calendar));
        // The assignment appears on its start date, March 14, and not on any other date.
        calendar.SelectedDate = new DateTime(2025, 3, 14);
        Assert.StartsWith("Proyecto final", Assert.Single(Rows(calendar)));
        calendar.SelectedDate = new DateTime(2025, 3, 10);
        var rows = Rows(calendar);
        Assert.Equal(2, rows.Count);
        Assert.StartsWith("Tarea 1: Diagrama de clases", rows[0]);
        // The second row ends with the "Entregar" button's text.
        Assert.EndsWith("Entregar", rows[1]);

        // Clicking the button in the second row opens a native activity whose WebView loads that
        // assignment's address.
        Find<Button>(calendar.EventsSection.Children[1] as Element).SendClicked();
        var activity = Assert.IsType<MiroLia.Platforms.Android.CustomRenderers.CustomRenderPage.PortalStudentActivity>(AndroidHost.CurrentActivity);
        Assert.Equal("https://www.campus.example/moodle3/mod/assign/view.php?id=102", activity.FindViewById<Android.Webkit.WebView>(Resource.Id.webView).Url);
    }

    // Lista de tareas (Mis cursos > tareas): solo las de "assign".
    [Fact]
    public void AssignmentsListKeepsOnlyAssign()
    {
        var portal = AppRun.Start(Ana);
        AppRun.Tap(portal, "OnPerfilTapped");
        AppRun.Tap(AppRun.Find<UserInformationPage>(portal, "profilePage"), "CourseTapGestureRecognizer_Tapped");
        AppRun.Tap(AppRun.Shown<CourseStudentViewPage>(), "Assignments_Clicked");
        var assignments = AppRun.Shown<CourseAssignmentPage>();
        var rows = Screen.Texts(assignments);
        Assert.Equal(3, rows.Count);
        // Quizzes are dropped, leaving three rows.
        Assert.All(rows, r => Assert.DoesNotContain("Quiz", r));
        Assert.Contains(rows, r => r.Contains("Proyecto final"));

        // Elegir una abre su página; al volver, quitar la selección no abre nada.
        var list = Find<CollectionView>(assignments);
        // Selecting an item opens a web view page, which is popped straight away.
        list.SelectedItem = list.ItemsSource.Cast<object>().First();
        AppRun.Shown<Views.WebView>().Navigation.PopAsync().Wait();
        // Clearing the selection also raises the selection change, and that must not navigate.
        list.SelectedItem = null;
        // Lets queued main-thread work run before the current page is checked.
        Screen.Settle();
        Assert.Same(assignments, Screen.Current);
    }

    // Mapa universitario: nada en el programa abre UniversityMapListViewPage (los enlaces de mapa
    // abren el navegador), así que la prueba la construye y la abre sobre el portal.
    [Fact]
    public void UniversityMapListsBuildingsShowsPhotosAndFindsAClassroom()
    {
        var portal = AppRun.Start(Ana);
        var campuses = new UniversityMapListViewPage(true);
        portal.Navigation.PushAsync(campuses).Wait();
        var list = AppRun.Find<ListView>(campuses, "MyListView");
        Assert.Equal(new[] { "Sede San Pedro", "Sede Heredia" }, Screen.Texts(list));
        // Calls the item handler directly with the first campus as the tapped item.
        AppRun.Tap(campuses, "Handle_ItemTapped", list, new ItemTappedEventArgs(null, campuses.Items[0], 0));
        var map = AppRun.Shown<UniversityMapViewPage>();

        var picker = AppRun.Find<Picker>(map, "pickerTo");
        Assert.Equal(new[] { "Edificio A", "Edificio B", "STEM Center" }, picker.GetItemsAsArray());
        var photo = AppRun.Find<ImageButton>(map, "btnTo");
        // The photo button shows only for buildings that have a photo: the second has none, the
        // first does.
        picker.SelectedIndex = 1;
        Assert.False(photo.IsVisible);
        picker.SelectedIndex = 0;
        Assert.True(photo.IsVisible);
        AppRun.Tap(map, "btnTo_Clicked");
        var popup = Assert.IsType<ImageCampusPopUp>(Popup.Current);
        Assert.Equal("File: edificio_a.jpg", AppRun.Find<Image>(popup, "imgPopUp").Source.ToString());
        popup.Close();

        // A classroom code typed in the search bar is resolved to a location. "Ir" then hands a
        // geo link to the maps app.
        AppRun.Find<SearchBar>(map, "searchBar").Text = "s3";
        AppRun.Tap(map, "btnGoClassroom_Clicked");
        Assert.True(Screen.WaitFor(() => AndroidHost.Opened.Count > 0));
        Assert.Equal(new Opening("geo:9.9339,-84.0343?q=9.9339,-84.0343(Campus%20Norte)", "maps"), AndroidHost.Opened.Single());
    }

    // Chatbot: la página del bot carga el HTML con la dirección del script configurada.
    [Fact]
    public void ChatbotTabLoadsTheBotWithTheConfiguredScript()
    {
        var configured = GeneralSetting.botMakerUrl;
        try
        {
            // A distinctive address that can be found verbatim in the generated HTML.
            GeneralSetting.botMakerUrl = "http://127.0.0.1:9/bot/init.js";
            var portal = AppRun.Start(Ana);
            AppRun.Tap(portal, "OnEllelioTapped");
            var bot = AppRun.Find<BotMakerPage>(portal, "botPage");
            Assert.True(Screen.WaitFor(() => bot.IsVisible));
            var html = Assert.IsType<HtmlWebViewSource>(AppRun.Find<Microsoft.Maui.Controls.WebView>(bot, "botmakerWebView").Source).Html;
            Assert.Contains("<script type=\"text/javascript\" src=\"http://127.0.0.1:9/bot/init.js\">", html);
            // No template placeholder is left unreplaced.
            Assert.DoesNotContain("{{", html);
        }
        finally
        {
            // The setting is static, so it is restored for the other tests.
            GeneralSetting.botMakerUrl = configured;
        }
    }

    /// <summary>
    /// Depth-first search that returns the root itself if it matches, otherwise the first match
    /// among its visual children, or null.
    /// </summary>
    static T Find<T>(Element root) where T : Element =>
        root is T found ? found : ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>().Select(Find<T>).FirstOrDefault(f => f != null);
}
