// Las dependencias de Android que abren las opciones del inicio: cada una llega a su actividad con
// su WebView, o a la app instalada, o a una pestaña del navegador.
using Android.Runtime;
using WebView = Android.Webkit.WebView;
using MiroLia.Droid.CustomRenderers.CustomRenderPage;
using MiroLia.Example;
using MiroLia.Interfaces;
using MiroLia.Platforms.Android.CustomRenderers.CustomRenderPage;
using MiroLia.PortalPageView.Models;
using MiroLia.Views;
using ImageButton = Android.Widget.ImageButton;
using Popup = CommunityToolkit.Maui.Views.Popup;

namespace MiroLia.Tests;

/// <summary>
/// Each test starts a fresh device signed in as Ana against a new stub server, taps a home-page
/// option, and checks through AndroidHost which activity, package or browser tab the tap reaches.
/// </summary>
public class PlatformTests
{
    const string Ana = "ana.mora@university.example";
    const string TeamsLink = "https://teams.microsoft.com/_#/?lm=deeplink&lmsrc=officeWaffle";
    /// <summary>
    /// Shared by the OneDrive test row and Open's "OneDrive" case, so the URL the WebView is
    /// checked against is the same one handed to the dependency.
    /// </summary>
    const string DriveLink = "https://drive.campus.example/_layouts/15/MySite.aspx?MySiteRedirect=AllDocuments";

    // Lo que toca el usuario para llegar a cada página web, desde el inicio.
    static void Open(Page portal, string what)
    {
        // The value is an InlineData key; any key not handled by a case must match a
        // PortalPageOptions name exactly, or Enum.Parse throws.
        switch (what)
        {
            // Both keys go through the academic-system pop-up: "Tec" taps the Tec enrollment
            // handler and "Grade" the main one, then the close image must leave no pop-up current.
            case "Grade" or "Tec":
                AppRun.TapOption(portal, PortalPageOptions.AcademicSystem);
                var popup = Assert.IsType<AcademicSystemPopUp>(Popup.Current);
                AppRun.Tap(popup, what == "Tec" ? "PortalPageOnlineEnrollmentTecTapGestureRecognizer_Tapped" : "PortalPageOnlineEnrollmentTapGestureRecognizer_Tapped");
                AppRun.Tap(popup, "ImageButton_Clicked"); // la imagen de cerrar
                Assert.Null(Popup.Current);
                break;
            // Waits for the library list page, then taps its first item with the ListView as
            // sender, as a real row tap would.
            case "Librarian":
                AppRun.TapOption(portal, PortalPageOptions.Librarian);
                Assert.True(Screen.WaitFor(() => Screen.Current is LibrariesListViewPage));
                var libraries = (LibrariesListViewPage)Screen.Current;
                var list = AppRun.Find<ListView>(libraries, "MyListView");
                AppRun.Tap(libraries, "Handle_ItemTapped", list, new ItemTappedEventArgs(null, libraries.Items[0], 0));
                break;
            case "OneDrive": // ninguna opción del menú la abre: solo su dependencia
                DependencyService.Get<IOneDrivePageInterface>().ExecuteCommand(DriveLink);
                break;
            default:
                // For example, "VirtualCampus" parses to PortalPageOptions.VirtualCampus and is
                // tapped straight from the menu.
                AppRun.TapOption(portal, Enum.Parse<PortalPageOptions>(what));
                break;
        }
    }

    /// <summary>
    /// Reads a non-public instance field by name and asserts its type; a misspelled name ends the
    /// test with an exception before the type check.
    /// </summary>
    static T Field<T>(object activity, string name) =>
        Assert.IsAssignableFrom<T>(activity.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(activity));

    /// <summary>
    /// Each row gives the option key, the expected activity type, the URL first loaded and whether
    /// a download is exercised; Email is the only row that skips the download step.
    /// </summary>
    [Theory]
    [InlineData("VirtualCampus", typeof(PortalStudentActivity), "https://virtual.campus.example/moodle3/auth/oidc/", true)]
    [InlineData("StudentPortal", typeof(PortalStudentActivity), "https://students.campus.example/", true)]
    [InlineData("Grade", typeof(SistemaAcademicoActivity), "https://enrollment.school.example/UsersAccount/LoginWithAzureAD", true)]
    [InlineData("Tec", typeof(SistemaAcademicoActivity), "https://enrollment-tec.school.example/UsersAccount/LoginWithAzureAD", true)]
    [InlineData("TeacherEvaluation", typeof(TeacherEvaluationActivity), "http://app.campus.example/evaluacion-docente/docencia-office.php", true)]
    [InlineData("EmploymentExchange", typeof(EmploymentExchangeActivity), "https://www.elempleo.com/cr/sitio-empresarial/campus/iniciar-sesion", true)]
    [InlineData("Librarian", typeof(LibraryActivity), "https://app.university.example/servicios-virtuales/ebsco.php", true)]
    [InlineData("Email", typeof(EmailActivity), "https://outlook.office365.com/mail/inbox", false)]
    [InlineData("OneDrive", typeof(OneDriveActivity), DriveLink, true)]
    public void EachWebOptionOpensItsActivityWhoseWebViewBrowsesDownloadsAndCloses(string what, Type activityType, string link, bool downloads)
    {
        var portal = AppRun.Start(Ana);
        Open(portal, what);

        var activity = AndroidHost.CurrentActivity;
        Assert.IsType(activityType, activity);
        var web = Field<WebView>(activity, "webView");
        Assert.Equal(link, web.Url);

        // Back from the clicked link must return to the starting URL and forward must reach it
        // again, so the WebView has to keep its history.
        const string next = "https://campus.example/next";
        web.ClickLink(next);
        Assert.Equal(next, web.Url);
        Field<ImageButton>(activity, "btnBack").PerformClick();
        Assert.Equal(link, web.Url);
        Field<ImageButton>(activity, "btnForward").PerformClick();
        Assert.Equal(next, web.Url);

        if (downloads)
        {
            // Exactly one download request with this URI and exactly one "File Downloaded" toast
            // are expected; any second request or toast fails Single or Equal.
            web.RequestDownload("https://campus.example/files/horario.pdf");
            var request = Assert.Single(AndroidHost.Downloads);
            Assert.Equal("https://campus.example/files/horario.pdf", request.Uri.ToString());
            Assert.Equal(new[] { "File Downloaded" }, AndroidHost.Toasts);
        }

        // Close must mark the activity as finishing and leave AndroidHost with a different current
        // activity.
        Field<ImageButton>(activity, "btnClose").PerformClick();
        Assert.True(activity.IsFinishing);
        Assert.NotSame(activity, AndroidHost.CurrentActivity);
    }

    [Fact]
    public void WithoutTeamsTheLinkOpensInACustomTab()
    {
        // The fresh device has no Teams package installed, so the Teams link is expected among the
        // openings with "customtab" as its target.
        var portal = AppRun.Start(Ana);
        AppRun.TapOption(portal, PortalPageOptions.Teams);
        Assert.Contains(new Opening(TeamsLink, "customtab"), AndroidHost.Opened);
    }

    [Fact]
    public void InstalledTeamsOutlookAndOneDriveAreLaunchedInsteadOfWebPages()
    {
        var portal = AppRun.Start(Ana);
        AndroidHost.Install("com.microsoft.teams", "https://teams.microsoft.com/");
        AndroidHost.Install("com.microsoft.office.outlook");
        AndroidHost.Install("com.microsoft.skydrive");
        // Counted after login and before the taps, so the last assert proves none of the three
        // options started a new activity.
        var started = AndroidHost.Activities.Count;

        AppRun.TapOption(portal, PortalPageOptions.Teams);
        AppRun.TapOption(portal, PortalPageOptions.Email);
        Open(portal, "OneDrive");

        // Equal compares the whole sequence in tap order; Outlook and OneDrive were installed
        // without a link, so each is opened by its package name in both fields.
        Assert.Equal(new[]
        {
            new Opening(TeamsLink, "com.microsoft.teams"),
            new Opening("com.microsoft.office.outlook", "com.microsoft.office.outlook"),
            new Opening("com.microsoft.skydrive", "com.microsoft.skydrive"),
        }, AndroidHost.Opened);
        Assert.Equal(started, AndroidHost.Activities.Count);
    }
}
