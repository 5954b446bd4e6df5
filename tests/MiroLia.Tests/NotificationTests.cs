/*
 * Tests the in-app notification list and the push messages handled by FirebaseService. List tests
 * open notifications from the portal toolbar and check read state in two places: the red dot on
 * each item, and the Viewed flag the server records. Push tests call OnMessageReceived or
 * OnNewToken directly, then inspect the local notifications, activities and hub registrations the
 * Android host records. Server state is read and changed only under the lock on AppRun.Server.
 */
using Android.Runtime;
using Firebase.Messaging;
using MiroLia.Example;
using MiroLia.Platforms.Android;
using MiroLia.Views;
using TextView = Android.Widget.TextView;
using ViewStates = Android.Views.ViewStates;

namespace MiroLia.Tests;

public class NotificationTests
{
    const string Ana = "ana.mora@university.example";
    const string Luis = "luis.vargas@university.example";

    /// <summary>
    /// Reads the server's read flag for one campaign of one user. It fails unless exactly one
    /// notification has that campaign.
    /// </summary>
    static bool Viewed(string email, int campaign)
    {
        lock (AppRun.Server) return AppRun.Server.Notifications[email].Single(n => n.CampaignId == campaign).Viewed;
    }

    static NotificationsViewPage OpenNotifications()
    {
        // The toolbar item on the portal opens the notification list; the wait covers the three
        // items loading.
        AppRun.Tap(AppRun.Start(Ana), "ToolbarItem_Clicked");
        var page = Assert.IsType<NotificationsViewPage>(Screen.Current);
        Assert.True(Screen.WaitFor(() => page.Items.Count == 3), Screen.Print());
        return page;
    }

    /// <summary>
    /// One "campaign:image" pair per item; the image is "red.png" for unread items and empty for
    /// read ones.
    /// </summary>
    static string Dots(NotificationsViewPage page) => string.Join(",", page.Items.Select(n => n.CampaignId + ":" + n.image));

    [Fact]
    public void NotificationsListOpenOneThenMarkAllRead()
    {
        var page = OpenNotifications();
        // Más recientes primero; sólo las no leídas llevan el punto rojo.
        Assert.Equal("101:red.png,102:red.png,103:", Dots(page));
        Assert.Contains(Screen.Texts(page), t => t.StartsWith("Matrícula | Ya puede matricular"));

        var list = AppRun.Find<ListView>(page, "MyListView");
        AppRun.Tap(page, "Handle_ItemTapped", list, new ItemTappedEventArgs(null, page.Items[0], 0));
        var content = Assert.IsType<NotificationContentPage>(Screen.Current);
        // The server marks a notification read on its own after it opens, so this waits.
        Assert.True(Screen.WaitFor(() => Viewed(Ana, 101)));
        Assert.False(Viewed(Ana, 102));
        var texts = Screen.Texts(content);
        // The link is taken out of the text, which leaves the double space, and shown as the
        // "Ingrese aquí" button.
        Assert.Equal(new[] { "Matrícula", "Ya puede matricular sus cursos en  antes del viernes.", "Ingrese aquí" }, texts);
        var link = ((Layout)content.FindByName("messageSpace")).Children.OfType<Button>().Single();
        link.SendClicked();
        Assert.True(Screen.WaitFor(() => AndroidHost.Opened.Any(o => o.Target == "https://university.example/matricula/")));

        content.Navigation.PopAsync().Wait();
        // Going back refreshes the list, and 101 loses its dot.
        Assert.True(Screen.WaitFor(() => Dots(page) == "101:,102:red.png,103:"), Dots(page));

        // Marks all read on both the list and the server, with no alert.
        AppRun.Tap(page, "MarkAllRead_Clicked");
        Assert.True(Screen.WaitFor(() => Dots(page) == "101:,102:,103:"), Dots(page));
        Assert.True(Viewed(Ana, 102));
        Assert.False(Viewed(Luis, 201)); // sólo las del usuario
        Assert.Empty(AndroidHost.Alerts);
    }

    [Fact]
    public void NotificationWithoutLinkHasNoLinkButton()
    {
        var page = OpenNotifications();
        // The second notification has no link, so its content page shows only its title and text.
        AppRun.Tap(page, "Handle_ItemTapped", AppRun.Find<ListView>(page, "MyListView"), new ItemTappedEventArgs(null, page.Items[1], 1));
        var content = Assert.IsType<NotificationContentPage>(Screen.Current);
        Assert.Equal(new[] { "Biblioteca", "La biblioteca amplía su horario durante exámenes." }, Screen.Texts(content));
        Assert.True(Screen.WaitFor(() => Viewed(Ana, 102)));
    }

    [Fact]
    public void NotificationsServerErrorShowsAlert()
    {
        var portal = AppRun.Start(Ana);
        lock (AppRun.Server) AppRun.Server.Notifications[Ana] = null; // el servidor responde 500
        AppRun.Tap(portal, "ToolbarItem_Clicked");
        var page = Assert.IsType<NotificationsViewPage>(Screen.Current);
        var alert = AppRun.Alert();
        Assert.Equal("Error", alert.Title);
        Assert.Empty(page.Items);

        AndroidHost.Answer(alert, true);
        AppRun.Tap(page, "MarkAllRead_Clicked"); // marcar todas también falla: se avisa y el indicador se detiene
        Assert.Equal("Hubo un error, favor consulte a soporte técnico.", AppRun.Alert().Message);
        // The activity indicator is stopped even when marking all read fails.
        Assert.False(AppRun.Find<ActivityIndicator>(page, "indicator").IsRunning);
    }

    [Fact]
    public void PushReceivedShowsNotificationThatOpensNotificationActivity()
    {
        AppRun.Start(Ana);
        // The data value "message" is split at its first underscore into title and body.
        new FirebaseService().OnMessageReceived(new RemoteMessage.Builder("device").AddData("message", "Título_Mensaje www.ejemplo.example/x").Build());

        var shown = Assert.Single(AndroidHost.Notifications);
        Assert.Equal("Título", shown.ContentTitle);
        Assert.Equal("Mensaje www.ejemplo.example/x", shown.ContentText);
        // Sending the notification's intent starts NotificationActivity.
        shown.ContentIntent.Send();

        var activity = Assert.IsType<NotificationActivity>(AndroidHost.CurrentActivity);
        Assert.Equal("Título", activity.FindViewById<TextView>(MiroLia.Resource.Id.txtTitle).Text);
        // The activity shows the body without the link, which moves to the link button.
        Assert.Equal("Mensaje ", activity.FindViewById<TextView>(MiroLia.Resource.Id.txtMessage).Text);
        var linkButton = activity.FindViewById<Android.Widget.Button>(MiroLia.Resource.Id.btnUrlDir);
        Assert.NotEqual(ViewStates.Gone, linkButton.Visibility);
        linkButton.PerformClick();
        Assert.Contains(new Opening("http://www.ejemplo.example/x", "browser"), AndroidHost.Opened);

        activity.FindViewById<Android.Widget.Button>(MiroLia.Resource.Id.btnOk).PerformClick();
        // "Ok" closes the activity.
        Assert.True(activity.IsFinishing);
    }

    [Fact]
    public void PushWithoutLinkHidesLinkButton()
    {
        AppRun.Start(Ana);
        new FirebaseService().OnMessageReceived(new RemoteMessage.Builder("device").AddData("message", "Aviso_Sin clases mañana").Build());
        Assert.Single(AndroidHost.Notifications).ContentIntent.Send();
        var activity = Assert.IsType<NotificationActivity>(AndroidHost.CurrentActivity);
        Assert.Equal("Sin clases mañana", activity.FindViewById<TextView>(MiroLia.Resource.Id.txtMessage).Text);
        // With no link in the body, the link button is hidden.
        Assert.Equal(ViewStates.Gone, activity.FindViewById<Android.Widget.Button>(MiroLia.Resource.Id.btnUrlDir).Visibility);
    }

    [Theory]
    [InlineData("Sin clases mañana", "", "Sin clases mañana")]
    [InlineData("Matrícula_Vea https://university.example/mi_matricula", "Matrícula", "Vea https://university.example/mi_matricula")]
    public void PushTitleIsWhatComesBeforeTheFirstUnderscore(string body, string title, string message)
    {
        AppRun.Start();
        // Without an underscore the title is empty and the whole body is the text. Only the first
        // underscore splits, so later ones stay in the text.
        new FirebaseService().OnMessageReceived(new RemoteMessage.Builder("device").AddData("message", body).Build());
        var shown = Assert.Single(AndroidHost.Notifications);
        Assert.Equal(title, shown.ContentTitle);
        Assert.Equal(message, shown.ContentText);
    }

    [Fact]
    public void NewTokenIsRegisteredAndPostedThenTaggedWithTheEmailAfterSignIn()
    {
        AppRun.Start();
        new FirebaseService().OnNewToken("token-1");
        // A new token gets a plain registration tagged "default"; the next assertion checks for a
        // template registration as well.
        Assert.Contains(AndroidHost.HubRegistrations, r => r.Handle == "token-1" && r.Template == null && r.Tags.SequenceEqual(new[] { "default" }));
        Assert.Contains(AndroidHost.HubRegistrations, r => r.Handle == "token-1" && r.Template != null);
        // The token is also posted to the backend, which stores it as active.
        Assert.True(Screen.WaitFor(() => { lock (AppRun.Server) return AppRun.Server.DeviceTokens.Any(t => t.TokenDescriptionId == "token-1" && t.Active); }));

        AppRun.LogIn(Ana);
        // After login the token is tagged again, now with the user's email.
        Assert.True(Screen.WaitFor(() => AndroidHost.HubRegistrations.Any(r => r.Handle == "token-1" && r.Tags.SequenceEqual(new[] { Ana }))));

        AppRun.Restart(); // con la cuenta guardada, el arranque vuelve a etiquetarlo con el correo
        Assert.True(Screen.WaitFor(() => AndroidHost.HubRegistrations.Any(r => r.Handle == "token-1" && r.Tags.SequenceEqual(new[] { Ana }))));
    }

    [Fact]
    public void TokenThatCannotBePostedIsReportedAsAnError()
    {
        AppRun.Start();
        // Changes the API base so the token post goes to a path the backend does not serve.
        MiroLia.Services.APIUrl.urlApiAccess += "fuera/"; // el backend no guarda el token
        var console = Console.Out;
        using var output = new StringWriter();
        // Synchronized because the error is written from a background thread.
        Console.SetOut(TextWriter.Synchronized(output));
        try
        {
            new FirebaseService().OnNewToken("token-1");
            // The failure is only logged to the console as an ApiException.
            Assert.True(Screen.WaitFor(() => output.ToString().Contains("[AppCenter Crashes] error: ApiAccess.ApiException")), output.ToString());
        }
        finally
        {
            // The console writer is process-wide, so it is restored for the other tests.
            Console.SetOut(console);
        }
    }
}
