// Una corrida de la app para las pruebas: un servidor stub nuevo en un puerto de loopback, un
// dispositivo con su carpeta de datos vacía y la app arrancada como la arranca el example.
using Android.Runtime;
using Microsoft.AspNetCore.Builder;
using Microsoft.Identity.Client;
using MiroLia.Example;
using MiroLia.PortalPageView.Models;
using MiroLia.Views;
using Stubs.Server;
using Popup = CommunityToolkit.Maui.Views.Popup;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MiroLia.Tests;

public static class AppRun
{
    static WebApplication _server;

    public static StubState Server => StubServer.State;

    /// <summary>Arranca la app en un dispositivo nuevo; con un correo inicia sesión como un usuario
    /// y, con tourSeen, el recorrido inicial ya se vio.</summary>
    public static Page Start(string email = null, bool tourSeen = true)
    {
        // La app corre como en el dispositivo, sin el contexto de xunit que espera a cada async void
        // (una alerta sin contestar nunca termina).
        SynchronizationContext.SetSynchronizationContext(null);
        _server?.StopAsync().Wait();
        _server = StubServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
        _server.StartAsync().Wait();
        Host.UseServer(_server.Urls.First());

        AndroidHost.Reset();
        AndroidHost.DataDirectory = Directory.CreateTempSubdirectory("mirolia-device").FullName;
        if (tourSeen)
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(AndroidHost.DataDirectory, "files")).FullName, "OnboardingShowed.txt"), "true");
        Popup.Current?.Close();
        PublicClientApplication.InteractiveUsername = null;
        Host.Start();
        if (email != null)
            LogIn(email);
        return Screen.Current;
    }

    /// <summary>Un nuevo arranque en el mismo dispositivo (la sesión y las preferencias quedan).</summary>
    public static Page Restart()
    {
        AndroidHost.Reset();
        Host.Start();
        return Screen.Current;
    }

    /// <summary>Toca "Iniciar sesión" con la cuenta que el usuario escribe y espera la página siguiente.</summary>
    public static Page LogIn(string email)
    {
        Host.LogIn(Assert.IsType<MainPage>(Screen.Current), email);
        return Screen.Current;
    }

    /// <summary>Espera y devuelve la página de tipo T que la app muestra.</summary>
    public static T Shown<T>() where T : Page
    {
        Assert.True(Screen.WaitFor(() => Screen.Current is T), Screen.Print());
        return (T)Screen.Current;
    }

    /// <summary>Toca una opción del menú del inicio como el usuario (el toque de la etiqueta de su fila).</summary>
    public static void TapOption(Page portal, PortalPageOptions option)
    {
        var home = Find<HomePage>(portal, "homePage");
        var row = Find<CollectionView>(home, "collectionOptions").ItemsSource.Cast<EPortalPage>().Single(p => p.Id == (int)option);
        Tap(home, "OptionTapGestureRecognizer_Tapped", new Label { BindingContext = row });
    }

    /// <summary>Espera y devuelve la única alerta pedida.</summary>
    public static Microsoft.Maui.Controls.Internals.AlertArguments Alert()
    {
        Assert.True(Screen.WaitFor(() => AndroidHost.Alerts.Count > 0), "no alert was requested");
        return Assert.Single(AndroidHost.Alerts);
    }

    /// <summary>Un elemento con nombre de la página (x:Name).</summary>
    public static T Find<T>(Element page, string name) where T : Element => Assert.IsAssignableFrom<T>(page.FindByName(name));

    /// <summary>Invoca un manejador de eventos de la página, como lo haría el toque del usuario.</summary>
    public static void Tap(object page, string handler, object sender = null, EventArgs args = null)
    {
        var method = page.GetType().GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        Assert.NotNull(method);
        var result = method.Invoke(page, new[] { sender ?? page, args ?? EventArgs.Empty });
        (result as Task)?.Wait(TimeSpan.FromSeconds(10));
    }
}
