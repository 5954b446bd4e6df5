using Android.Content;
using Android.OS;
using MiroLia.Interfaces;
using MiroLia.Droid.CustomRenderers.CustomRenderPage;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground;

/// <summary>
/// Clase del render del correo academico de podrá ganar en android
/// </summary>
public class AcademicMailDependency_Android : IAcademicMailPageInterface
{
    /// <summary>
    /// Método de ejecución del render del correo academico
    /// </summary>
    /// <param name="pPage"></param>
    public void ExecuteCommand(string pPage)
    {
        // The native Outlook app is preferred; its launch intent is null when the package is not
        // installed.
        string uriCustom = "com.microsoft.office.outlook";
        var intent = global::Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(uriCustom);
        // IsAvailable checks null first, so a missing app falls through to the in-app page instead
        // of throwing.
        if (IsAvailable(intent))
        {
            // The context here is the application context, not an activity, so NewTask is required
            // to start an activity from it.
            intent.AddFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
        }
        else
        {
            // Fallback: the in-app EmailActivity receives the link through the "PageLink" extra.
            intent = new Intent(global::Android.App.Application.Context, typeof(EmailActivity));
            intent.SetFlags(ActivityFlags.NewTask);
            // MultipleTask with NewTask starts a fresh task each time instead of reusing an
            // existing one.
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
