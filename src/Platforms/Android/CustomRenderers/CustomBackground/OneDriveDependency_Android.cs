using Android.Content;
using Android.OS;
using MiroLia.Interfaces;
using MiroLia.Droid.CustomRenderers.CustomRenderPage;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground;
/// <summary>
/// Clase que inicializa la pantalla de OneDriveActivity
/// </summary>
public class OneDriveDependency_Android : IOneDrivePageInterface
{
    /// <summary>
    /// Método que inicializa la pantalla
    /// </summary>
    /// <param name="pPage"></param>
    public void ExecuteCommand(string pPage)
    {
        OpenOneDrivePage(pPage);
    }
    /// <summary>
    /// Método que realiza el setup  de la pantalla de OneDriveActivity
    /// </summary>
    /// <param name="pPage"></param>
    public void OpenOneDrivePage(string pPage)
    {

        // The native OneDrive app is tried first; its launch intent is null when the package is
        // not installed.
        string uriCustom = "com.microsoft.skydrive";
        var intent = global::Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(uriCustom);
        // A null or unresolvable intent falls through to the in-app page instead of throwing.
        if (IsAvailable(intent))
        {
            // Only the app is launched; pPage is not passed to the native OneDrive app.
            intent.AddFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
        }
        else
        {
            // Fallback: OneDriveActivity receives the link through the "PageLink" extra.
            intent = new Intent(global::Android.App.Application.Context, typeof(OneDriveActivity));
            intent.SetFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.MultipleTask); // add it to the activity stack
            intent.PutExtra("PageLink", pPage);
            global::Android.App.Application.Context.StartActivity(intent);
        }
    }
    /// <summary>
    /// IsAvailable
    /// </summary>
    /// <param name="intent"></param>
    /// <returns></returns>
    public static bool IsAvailable(Intent intent)
    {
        // True only when the intent is non-null and at least one activity can handle it.
        return intent != null && global::Android.App.Application.Context.PackageManager.QueryIntentActivities(intent, 0).Count != 0;
    }
}
