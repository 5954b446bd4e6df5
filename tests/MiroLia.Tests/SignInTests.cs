/*
 * Covers sign-in, automatic sign-in on restart, sign-out, photo change and sending a suggestion,
 * checking App properties, Preferences keys and the stub server's records. Profile starts a
 * signed-in session and switches to the profile tab; Answer takes the current alert, replies to it
 * and returns it so its text can be checked. Each step that raises an alert must be answered
 * before the next tap, because AppRun.Alert reads whichever alert is pending.
 */
using Android.Runtime;
using Microsoft.Identity.Client;
using MiroLia.Example;
using MiroLia.Services;
using MiroLia.Views;

namespace MiroLia.Tests;

public class SignInTests
{
    const string Ana = "ana.mora@university.example", Luis = "luis.vargas@university.example";
    /// <summary>
    /// The preference keys that sign-in writes and sign-out must remove.
    /// </summary>
    static readonly string[] Keys = { "UserName", "UserEmail", "UserPhoto" };

    static App TheApp => (App)Application.Current;

    /// <summary>
    /// The Base64 text that App.StreamToBase64 gives for the bundled no_profile image, the value
    /// stored for a student without a photo.
    /// </summary>
    static string Placeholder()
    {
        using var s = typeof(App).Assembly.GetManifestResourceStream("MiroLia.Resources.Images.no_profile.png");
        return App.StreamToBase64(s);
    }

    static UserInformationPage Profile(string email)
    {
        var portal = AppRun.Start(email);
        AppRun.Tap(portal, "OnPerfilTapped");
        return AppRun.Find<UserInformationPage>(portal, "profilePage");
    }

    static Microsoft.Maui.Controls.Internals.AlertArguments Answer(bool accept)
    {
        var alert = AppRun.Alert();
        AndroidHost.Answer(alert, accept);
        return alert;
    }

    [Fact]
    public void LogInStoresProfileAndLastLoginAndNewStartGoesToPortal()
    {
        Assert.IsType<PortalPage>(AppRun.Start(Ana));
        Assert.Equal(("Ana María Mora Solís", Ana), (TheApp.UserName, TheApp.UserEmail));
        Assert.NotNull(TheApp.UserPhoto);
        Assert.Equal("Ana María Mora Solís", Preferences.Get("UserName", ""));
        Assert.Equal(Ana, Preferences.Get("UserEmail", ""));
        // The stored photo is the Base64 of the server's bytes for this account.
        Assert.Equal(Convert.ToBase64String(AppRun.Server.Users[Ana].Photo), Preferences.Get("UserPhoto", ""));
        // The last login is recorded in the background, so the test waits for it.
        Assert.True(Screen.WaitFor(() => AppRun.Server.LastLogins.ContainsKey(Ana)));

        // With saved preferences a restart goes straight to the portal; the signed-in state is set
        // afterwards, hence the wait.
        Assert.IsType<PortalPage>(AppRun.Restart());
        Assert.True(Screen.WaitFor(() => TheApp.UserEmail == Ana && TheApp.IsSignedIn));
    }

    [Fact]
    public void StudentWithoutPhotoGetsThePlaceholder()
    {
        Assert.IsType<PortalPage>(AppRun.Start(Luis));
        Assert.Equal(Placeholder(), Preferences.Get("UserPhoto", ""));
    }

    [Fact]
    public void TermsClearedOrCancelledSignInStaysOnLoginWithAlertButALastLoginFailureDoesNot()
    {
        var login = Assert.IsType<MainPage>(AppRun.Start());
        // With the terms unchecked, login stops at the alert: the app stays on MainPage, signed
        // out, and records no last login.
        AppRun.Find<CheckBox>(login, "chkTerms").IsChecked = false;
        AppRun.LogIn(Ana);
        Assert.Equal("Debe aceptar los términos y condiciones para continuar.", Answer(true).Message);
        Assert.IsType<MainPage>(Screen.Current);
        Assert.False(TheApp.IsSignedIn);
        Assert.Empty(AppRun.Server.LastLogins);

        AppRun.Find<CheckBox>(login, "chkTerms").IsChecked = true;
        // With no interactive username set, the interactive sign-in fails, and the handler is
        // called directly to show the failure alert.
        PublicClientApplication.InteractiveUsername = null;
        login.LogInTapGestureRecognizer_Tapped(login, EventArgs.Empty);
        Assert.Equal("No se pudo iniciar sesión.", Answer(true).Message);
        Assert.IsType<MainPage>(Screen.Current);
        Assert.Empty(AppRun.Server.LastLogins);

        APIUrl.urlApiAccess += "fuera/"; // el backend no guarda el último inicio; la sesión se inicia igual
        AppRun.Restart();
        Assert.IsType<PortalPage>(AppRun.LogIn(Ana));
        Assert.Empty(AndroidHost.Alerts);
    }

    [Fact]
    public void SignOutConfirmedRemovesAccountAndShowsLogin()
    {
        var profile = Profile(Ana);
        AppRun.Tap(profile, "OnSignOut");
        // Declining the confirmation keeps the portal and the saved preferences.
        Answer(false);
        Assert.IsType<PortalPage>(Screen.Current);
        Assert.True(Preferences.ContainsKey("UserEmail"));

        AppRun.Tap(profile, "OnSignOut");
        Answer(true);
        // Screen.Print becomes the failure message if the login page never appears.
        Assert.True(Screen.WaitFor(() => Screen.Current is MainPage), Screen.Print());
        Assert.All(Keys, k => Assert.False(Preferences.ContainsKey(k)));
        Assert.False(TheApp.IsSignedIn);
        Assert.Empty(AndroidHost.Alerts);
        // After sign-out, a restart opens the login page again.
        Assert.IsType<MainPage>(AppRun.Restart());
    }

    [Fact]
    public async Task ChangePhotoUploadsPickedFileAndShowsServerPhoto()
    {
        var profile = Profile(Ana);
        var before = AppRun.Server.Users[Ana].Photo;
        // With no picked file, the tap uploads nothing; after a short wait there is no alert and
        // the server still holds the same photo object.
        AppRun.Tap(profile, "TapGestureRecognizer_Tapped");
        Answer(true);
        Thread.Sleep(200);
        Assert.Empty(AndroidHost.Alerts);
        Assert.Same(before, AppRun.Server.Users[Ana].Photo);

        var bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4 };
        // The picked file is written to a fresh temporary directory.
        AndroidHost.PickedFile = Path.Combine(Directory.CreateTempSubdirectory("mirolia-photo").FullName, "me.png");
        File.WriteAllBytes(AndroidHost.PickedFile, bytes);
        AppRun.Tap(profile, "TapGestureRecognizer_Tapped");
        Answer(true);
        // A successful upload shows this alert, replaces the server's bytes, and the profile image
        // is then read back from the server.
        Assert.Equal("La foto de perfil se actualizó.", AppRun.Alert().Message);
        Assert.Equal(bytes, AppRun.Server.Users[Ana].Photo);
        var shown = AppRun.Find<Image>(profile, "imgProfile").Source;
        using var stream = await ((StreamImageSource)shown).Stream(CancellationToken.None);
        Assert.Equal(Convert.ToBase64String(bytes), App.StreamToBase64(stream));
    }

    [Fact]
    public void SuggestionIsMailedToApplicationEmailAndEmptyOneIsNot()
    {
        var profile = Profile(Ana);
        AppRun.Tap(profile, "OptionsTapGestureRecognizer_Tapped");
        Assert.True(Screen.WaitFor(() => Screen.Current is OptionViewPage));
        var options = Screen.Current;
        AppRun.Tap(options, "SuggestionTapGestureRecognizer_Tapped");
        Assert.True(Screen.WaitFor(() => Screen.Current is SendSuggestionPage));
        var page = Screen.Current;

        // An empty suggestion is refused with an alert and no mail is sent.
        AppRun.Tap(page, "btnSendMail_Clicked");
        Assert.Equal("Escriba su sugerencia antes de enviarla.", Answer(true).Message);
        Assert.Empty(AppRun.Server.SentMails);

        AppRun.Find<Editor>(page, "edtMessageText").Text = "Más horarios de biblioteca";
        AppRun.Tap(page, "btnSendMail_Clicked");
        Assert.True(Screen.WaitFor(() => AppRun.Server.SentMails.Count == 1));
        var mail = AppRun.Server.SentMails[0];
        Assert.Equal(Ana, mail.Sender);
        // The message follows the Graph mail shape: the first entry of toRecipients holds the
        // address, and body.content holds the text.
        Assert.Equal("sugerencias@university.example", (string)mail.Message["toRecipients"][0]["emailAddress"]["address"]);
        Assert.Equal("Más horarios de biblioteca", (string)mail.Message["body"]["content"]);
    }
}
