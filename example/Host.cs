// La parte del host: apunta las direcciones de la app al servidor stub y arranca la app como lo
// hace el lanzador de Android.
using Android.Runtime;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using MiroLia.Services;
using MiroLia.Views;

namespace MiroLia.Example;

public static class Host
{
    /// <summary>Apunta cada dirección de la app al servidor stub, antes de que la app arranque.</summary>
    public static void UseServer(string server)
    {
        server = server.TrimEnd('/');
        APIUrl.urlAPIStudent = server + "/api/api/Students/";
        APIUrl.urlAPIStudentTec = server + "/Tec/api/api/Students/";
        APIUrl.urlApiAccess = server + "/";
        GeneralSetting.urlPlayStore = server + "/store/apps/details?id=";
        GeneralSetting.urlAppStore = server + "/lookup?bundleId=";
        GeneralSetting.urlTranslate = server + "/translate_a/single";
        GraphServiceClient.DefaultBaseUrl = server + "/v1.0";
    }

    /// <summary>Arranca la app: MainApplication, su OnCreate y la actividad lanzadora.</summary>
    public static void Start() => AndroidHost.Launch(typeof(MainApplication));

    /// <summary>Escribe la cuenta, toca "Iniciar sesión" y espera lo que trae el toque: la página
    /// siguiente o una alerta pedida después del toque.</summary>
    public static void LogIn(MainPage login, string email)
    {
        var before = AndroidHost.Alerts;
        PublicClientApplication.InteractiveUsername = email;
        login.LogInTapGestureRecognizer_Tapped(login, EventArgs.Empty);
        Screen.WaitFor(() => Screen.Current is not MainPage || AndroidHost.Alerts.Except(before).Any());
    }
}
