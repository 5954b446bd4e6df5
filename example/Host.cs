// La parte del host: apunta las direcciones de la app al servidor stub y arranca la app como lo
// hace el lanzador de Android.
using Android.Runtime;
using Microsoft.Graph;
using MiroLia.Services;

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
}
