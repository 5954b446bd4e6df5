using Android.Content;
using Android.OS;
using MiroLia.Interfaces;
using MiroLia.Platforms.Android.CustomRenderers.CustomRenderPage;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground;
/// <summary>
/// Render del VirtualCampus
/// </summary>
public class VirtualCampusDependency_Android : IVirtualCampusPageInterface
{
    /// <summary>
    /// Ejecuta el comando
    /// </summary>
    /// <param name="pPage"></param>
    public void ExecuteCommand(string pPage)
    {
        // This opens PortalStudentActivity, which reads the link from the "PageLink" extra.
        OpenVirtualCampusPage(pPage);
    }
    /// <summary>
    /// Método que abre el pantallazo
    /// </summary>
    /// <param name="pPage"></param>
    public void OpenVirtualCampusPage(string pPage)
    {
        // NewTask is required because the application context has no activity stack of its own.
        Intent intent = new Intent(global::Android.App.Application.Context, typeof(PortalStudentActivity));
        intent.SetFlags(ActivityFlags.NewTask);
        intent.AddFlags(ActivityFlags.MultipleTask); // add it to the activity stack
        intent.PutExtra("PageLink", pPage);
        global::Android.App.Application.Context.StartActivity(intent);
    }
}
