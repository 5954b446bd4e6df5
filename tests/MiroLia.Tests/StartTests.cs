/*
 * Starts the app with no saved account to check the login screen, then signs in and checks that
 * the portal home greets the student by name.
 */
using Android.Runtime;
using MiroLia.Example;
using MiroLia.Views;

namespace MiroLia.Tests;

public class StartTests
{
    const string Ana = "ana.mora@university.example";

    [Fact]
    public void StartShowsLoginThenLogInShowsThePortalHome()
    {
        var login = AppRun.Start();
        Assert.IsType<MainPage>(login);
        Assert.Contains("Iniciar sesión", Screen.Texts(login));

        var portal = AppRun.LogIn(Ana);
        Assert.IsType<PortalPage>(portal);
        Assert.Contains(Screen.Texts(portal), t => t.StartsWith("Bienvenido") && t.Contains("Ana María Mora"));
    }
}
