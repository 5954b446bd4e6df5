/*
 * Drives the app from sign-in into the profile tab, the options page and the virtual card, and
 * checks each screen against the stub server's data for a few students. Push runs a named handler
 * on a page and returns the page of type T that AppRun.Shown yields, Back pops it again, and Rows
 * flattens a page's single items view into one text per row. Within a test, a pushed page is
 * popped before the next one is pushed from the same parent, so each Push starts from the expected
 * screen. Decode and Bytes turn the card's rendered QR code and photo back into text and raw bytes
 * for comparison.
 */
using Android.Runtime;
using Camera.MAUI;
using Microsoft.Extensions.DependencyInjection;
using MiroLia.Appointment.Models;
using MiroLia.CourseStudent.Models;
using MiroLia.Example;
using MiroLia.Models;
using MiroLia.StudentFinancing.ViewModel;
using MiroLia.Views;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using Financing = MiroLia.Views.StudentFinancing;
using WebView = Microsoft.Maui.Controls.WebView;

namespace MiroLia.Tests;

// Perfil (nombre, mis cursos con Teams, financiamiento, opciones, acerca de) y carné virtual.
public class ProfileTests
{
    /// <summary>
    /// A student known to both academic systems, so courses and bills from both show up.
    /// </summary>
    const string Ana = "ana.mora@university.example";

    static T Push<T>(object page, string handler) where T : Page
    {
        AppRun.Tap(page, handler);
        return AppRun.Shown<T>();
    }

    /// <summary>
    /// Wait blocks until the pop has finished, so the next step already sees the parent page.
    /// </summary>
    static void Back() => Screen.Current.Navigation.PopAsync().Wait();

    /// <summary>
    /// Single requires exactly one ItemsView in the page's visual tree and throws when there are
    /// none or several.
    /// </summary>
    static List<string> Rows(Element page) => Screen.Texts(page.GetVisualTreeDescendants().OfType<ItemsView>().Single());

    [Fact]
    public void ProfileTabShowsNameCoursesWithTeamsAndFinancingOfBothSystems()
    {
        var portal = AppRun.Start(Ana);
        var profile = AppRun.Find<UserInformationPage>(portal, "profilePage");
        AppRun.Tap(portal, "OnPerfilTapped");
        Assert.True(Screen.WaitFor(() => profile.IsVisible));
        // The name is split over two lines, given names first and surnames second, joined with
        // Environment.NewLine.
        Assert.Equal("Ana María" + Environment.NewLine + "Mora Solís", AppRun.Find<Label>(profile, "lblUserName").Text);

        // Ambos sistemas (RED-100 es del Tec), con su periodo; Teams solo donde el backend lo tiene.
        var courses = Push<CourseStudentViewPage>(profile, "CourseTapGestureRecognizer_Tapped");
        // Column 0 of each row is the course code; the order shows the main system's courses
        // before the Tec one.
        var rows = Rows(courses);
        Assert.Equal(new[] { "INF-101", "MAT-110", "INF-201", "RED-100" }, rows.Select(r => r.Split(" | ")[0]));
        // A course with a meeting link ends in its join text after the Teams heading.
        Assert.EndsWith("II - 2025 | Curso | Redes I | Horario | S 08:00-12:00 | Profesor | Jorge Mena | Nota | Teams | Unirse a la reunión de Teams", rows[3]);
        // A graded course without a link ends on the bare Teams heading; the grade 85 sits after
        // Nota.
        Assert.EndsWith("I - 2025 | Curso | Cálculo I | Horario | M 13:00-16:00 | Profesor | Laura Pérez | Nota | 85 | Teams", rows[1]);

        // Tocar el enlace pasa por la dependencia de Teams; el curso sin enlace no abre nada.
        var list = AppRun.Find<CollectionView>(courses, "collectionCourses");
        // Only the first two courses are checked: each row is built from the template, bound to
        // its course, and the one label with a gesture recognizer is tapped.
        foreach (var course in ((IEnumerable<ECursoXEstudiante>)list.ItemsSource).Take(2))
        {
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = course;
            AppRun.Tap(courses, "TapGestureRecognizer_Tapped", row.GetVisualTreeDescendants().OfType<Label>().Single(l => l.GestureRecognizers.Any()), new TappedEventArgs(null));
        }
        // Single proves the second course, which has no link, opened nothing.
        Assert.Equal("https://teams.microsoft.com/l/meetup-join/inf-101-i-2025", Assert.Single(AndroidHost.Opened).Target);
        Back();

        // Three bills in total, from both systems.
        var bills = Rows(Push<Financing>(profile, "FinancingTapGestureRecognizer_Tapped"));
        Assert.Equal(3, bills.Count);
        // The due date uses the culture's "M" month-day pattern, so the expected text is built the
        // same way rather than written out.
        Assert.Equal("Número: F-1001 | Deuda total | ₡ 350000 | Balance | ₡ 125000.5 | Vencimiento de la factura más antigua | " + new DateTime(2025, 3, 15).ToString("M"), bills[0]);
        // The T- bill matches the numbering of the Tec-only student's bill further below.
        Assert.StartsWith("Número: T-2001 | Deuda total | ₡ 95000 | Balance | ₡ 45000", bills[2]);
    }

    [Fact]
    public void OptionsOpenWhatsAppContactMapAppointmentsAndCurriculum()
    {
        var portal = AppRun.Start(Ana);
        // The options page is pushed straight from the profile page, without first tapping the
        // profile tab.
        var options = Push<OptionViewPage>(AppRun.Find<UserInformationPage>(portal, "profilePage"), "OptionsTapGestureRecognizer_Tapped");

        // WhatsApp sin instalar: la alerta de error; instalado: el chat con el correo.
        AppRun.Tap(options, "WSTapGestureRecognizer_Tapped");
        // With WhatsApp not installed the first tap raises the error alert, which must be answered
        // before the next tap.
        var alert = AppRun.Alert();
        Assert.Equal(("Error", "No se pudo abrir WhatsApp."), (alert.Title, alert.Message));
        AndroidHost.Answer(alert, true);
        // After the install the same handler opens a chat instead of the alert.
        AndroidHost.Install("com.whatsapp", "whatsapp:");
        AppRun.Tap(options, "WSTapGestureRecognizer_Tapped");
        AppRun.Tap(options, "CallTapGestureRecognizer_Tapped");
        AppRun.Tap(options, "CampusMap_Tapped");
        // Three openings are expected: the chat, the contact page and the map.
        Assert.True(Screen.WaitFor(() => AndroidHost.Opened.Count == 3));
        Assert.Equal("com.whatsapp", AndroidHost.Opened[0].By);
        // Spaces in the prefilled message are encoded as %20, and the student's email is part of
        // it.
        Assert.Contains("institucional%20es%20" + Ana + "%20y%20requiero", AndroidHost.Opened[0].Target);
        // Skipping the chat leaves the contact page and then the map, both opened in the browser,
        // in tap order.
        Assert.Equal(new[] { "https://university.example/contactenos/", "https://university.example/universidad/mapa/" },
            AndroidHost.Opened.Skip(1).Where(o => o.By == "browser").Select(o => o.Target));

        // Citas: una carrera abre su página de reservas.
        var appointments = Push<AppointmentPage>(options, "Appointment_Tapped");
        var career = ((IEnumerable<EAppointment>)AppRun.Find<ListView>(appointments, "MyListView").ItemsSource).First();
        // The sender is null; only the tapped career and its index are supplied.
        AppRun.Tap(appointments, "MyListView_ItemTapped", null, new ItemTappedEventArgs(null, career, 0));
        // Views.WebView is the app's page; the WebView alias used with Find is the MAUI control
        // inside it.
        Assert.True(Screen.WaitFor(() => Screen.Current is Views.WebView));
        Assert.Equal(career.Url, ((UrlWebViewSource)AppRun.Find<WebView>(Screen.Current, "webView").Source).Url);
        // The first pop leaves the web page and the second leaves the appointments, returning to
        // options.
        Back(); Back();

        // Plan de estudios: lista los planes; elegir uno lo abre en el visor.
        var curriculum = Push<CurriculumPage>(options, "CurriculumTapGestureRecognizer_Tapped");
        Assert.Contains("Ingeniería en Cadenas de Suministros y Logística", Screen.Texts(curriculum));
        var plans = AppRun.Find<ListView>(curriculum, "ListViewMajorPlan");
        var plan = ((IEnumerable<MajorPlan>)plans.ItemsSource).First();
        // Selecting a plan makes the viewer load a blank page first.
        plans.SelectedItem = plan;
        var pdf = AppRun.Find<WebView>(curriculum, "PdfWebView");
        // La plataforma avisa que la página en blanco cargó.
        Assert.True(Screen.WaitFor(() => (pdf.Source as UrlWebViewSource)?.Url == "about:blank"));
        ((IWebViewController)pdf).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, pdf.Source, "about:blank", WebNavigationResult.Success));
        Assert.True(Screen.WaitFor(() => pdf.IsVisible && !plans.IsVisible));
        // The plan's Url is wrapped in the online viewer's query with embedded=true.
        Assert.Equal($"https://docs.google.com/gview?url={plan.Url}&embedded=true", ((UrlWebViewSource)pdf.Source).Url);
    }

    [Fact]
    public void AboutShowsTheAppVersion()
    {
        AppRun.Start(Ana);
        // Nada en la app abre AboutUs (solo se registra en MauiProgram): se pide a sus servicios.
        var about = IPlatformApplication.Current.Services.GetRequiredService<AboutUs>();
        // GetRequiredService throws if AboutUs is not registered, so this also checks its
        // registration.
        Assert.Equal("Versión " + AppInfo.VersionString, AppRun.Find<Label>(about, "lblVersion").Text);
    }

    /// <summary>
    /// One pixel per module: dark modules become 0 and everything else stays 255, with a 20-pixel
    /// white margin on every side. For a 21×21 matrix the image is 61×61, and module (x, y) lands
    /// at index (y + 20) × 61 + x + 20. A null result from the reader passes through as null.
    /// </summary>
    static string Decode(BarcodeImage qr)
    {
        // Módulos encendidos en oscuro, con margen blanco para el lector.
        const int pad = 20;
        var m = qr.BarcodeMatrix;
        int w = m.Width + 2 * pad, h = m.Height + 2 * pad;
        var gray = Enumerable.Repeat((byte)255, w * h).ToArray();
        for (int y = 0; y < m.Height; y++)
            for (int x = 0; x < m.Width; x++)
                if (m[x, y]) gray[(y + pad) * w + x + pad] = 0;
        return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(gray, w, h, RGBLuminanceSource.BitmapFormat.Gray8))))?.Text;
    }

    /// <summary>
    /// The source must be a StreamImageSource, or the cast throws; the stream task is waited on
    /// synchronously.
    /// </summary>
    static byte[] Bytes(ImageSource source)
    {
        var copy = new MemoryStream();
        ((StreamImageSource)source).Stream(CancellationToken.None).Result.CopyTo(copy);
        return copy.ToArray();
    }

    [Fact]
    public void VirtualCardShowsMainStudentPhotoAndQrOfTheEmail()
    {
        var portal = AppRun.Start(Ana);
        var card = AppRun.Find<VirtualCardPage>(portal, "cardPage");
        AppRun.Tap(portal, "OnCarneTapped");
        Assert.True(Screen.WaitFor(() => card.IsVisible));
        // Del sistema principal, no del Tec ("Técnico en Redes").
        Assert.Equal(new[] { "Ana María Mora Solís", "Bachillerato en Ingeniería Informática", "I.D. 1-1234-0567" }, Screen.Texts(card));
        // The card's photo stream must match these exact bytes.
        Assert.Equal(Convert.FromBase64String("/9j/4AAQSkZJRgABAQAAAQABAAD/2Q=="), Bytes(AppRun.Find<Image>(card, "imgProfile").Source));
        // The QR code must decode back to the student's email.
        Assert.Equal(Ana, Decode(AppRun.Find<BarcodeImage>(card, "QrCode")));
    }

    [Fact]
    public void CardFallsBackToTecAndUnknownStudentGetsEmptyStates()
    {
        // Sofía solo está en el Tec: sus datos, la foto de relleno y su financiamiento.
        var sofia = AppRun.Start("sofia.rojas@university.example");
        var card = AppRun.Find<VirtualCardPage>(sofia, "cardPage");
        Assert.Equal(("Sofía Rojas Jiménez", "Técnico en Contabilidad"),
            (AppRun.Find<Label>(card, "lblName").Text, AppRun.Find<Label>(card, "lblCareer").Text));
        var placeholder = typeof(App).Assembly.GetManifestResourceStream("MiroLia.Resources.Images.no_profile.png");
        // Only the length is compared with the bundled placeholder image.
        Assert.Equal(placeholder.Length, Bytes(AppRun.Find<Image>(card, "imgProfile").Source).Length);
        Assert.StartsWith("Número: T-2050", Assert.Single(Rows(Push<Financing>(AppRun.Find<UserInformationPage>(sofia, "profilePage"), "FinancingTapGestureRecognizer_Tapped"))));

        // Un estudiante que ningún sistema conoce: carné en blanco, sin cursos, sin financiamiento.
        const string nobody = "pedro.nadie@university.example";
        // The app starts without signing in, so the new user can be added to the server before
        // logging in.
        AppRun.Start();
        // The server is locked while the user is added; the entry has only a display name, so
        // neither system has a record for it.
        lock (AppRun.Server) AppRun.Server.Users[nobody] = new Stubs.Server.GraphUser { DisplayName = "Pedro Nadie" };
        var portal = AppRun.LogIn(nobody);
        card = AppRun.Find<VirtualCardPage>(portal, "cardPage");
        // An empty card keeps the "I.D. " prefix with nothing after it.
        Assert.Equal(new[] { "", "", "I.D. " }, new[] { "lblName", "lblCareer", "lblId" }.Select(n => AppRun.Find<Label>(card, n).Text));
        var profile = AppRun.Find<UserInformationPage>(portal, "profilePage");
        Assert.Empty(Rows(Push<CourseStudentViewPage>(profile, "CourseTapGestureRecognizer_Tapped")));
        Back();
        // The financing view model is read through the page's BindingContext to check its empty
        // state.
        var financing = (StudentFinancingViewModels)Push<Financing>(profile, "FinancingTapGestureRecognizer_Tapped").BindingContext;
        Assert.Empty(financing.EFinanciamientoLists);
        Assert.Equal("No tiene financiamiento", financing.title); // el texto de la vista vacía
    }
}
