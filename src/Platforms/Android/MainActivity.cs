using Android.App;
using Android.Content.PM;
using Android.OS;
using Plugin.CurrentActivity;

namespace MiroLia
{
    /// <summary>
    /// Actividad principal de la app: la que abre el lanzador y muestra las páginas de MAUI
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : MauiAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // La actividad actual la usa el servicio de badges del toolbar
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            // El inicio de sesión interactivo de MSAL se muestra sobre esta actividad
            App.AuthUIParent = this;
        }
    }
}
