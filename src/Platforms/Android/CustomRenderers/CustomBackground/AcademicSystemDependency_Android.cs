using Android.Content;
using Android.OS;
using MiroLia.Interfaces;
using MiroLia.Droid.CustomRenderers.CustomRenderPage;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground;

/// <summary>
/// Clase del renderer de AcademicSystem 
/// </summary>
public class AcademicSystemDependency_Android : IAcademicSystemPageInterface
{
    /// <summary>
    /// Método que ejecuta la clase
    /// </summary>
    /// <param name="pPage"></param>
    public void ExecuteCommand(string pPage)
    {
        // Always opens the in-app page; there is no native-app check here.
        AcademicSystemPage(pPage);
    }
    /// <summary>
    /// Método que setea la actividad con el render que inicializa
    /// </summary>
    /// <param name="pPage"></param>
    public void AcademicSystemPage(string pPage)
    {
        // SistemaAcademicoActivity reads the target link from the "PageLink" extra.
        Intent intent = new Intent(global::Android.App.Application.Context, typeof(SistemaAcademicoActivity));
        // NewTask is required because the application context has no activity stack of its own.
        intent.SetFlags(ActivityFlags.NewTask);
        intent.AddFlags(ActivityFlags.MultipleTask);// add it to the activity stack
        intent.PutExtra("PageLink", pPage);
        global::Android.App.Application.Context.StartActivity(intent);
    }
}
