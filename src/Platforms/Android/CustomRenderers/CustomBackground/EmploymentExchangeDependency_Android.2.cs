using Android.Content;
using Android.OS;
using MiroLia.Interfaces;
using MiroLia.Droid.CustomRenderers.CustomRenderPage;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground;

/// <summary>
/// Clase que inicializa la pantalla de EmploymentExchangeActivity
/// </summary>
public class EmploymentExchangeDependency_Android : IEmploymentExchangePageInterface
{
    /// <summary>
    /// Método que inicializa la pantalla
    /// </summary>
    /// <param name="pPage"></param>
    public void ExecuteCommand(string pPage)
    {
        // Always opens the in-app page; there is no native-app check here.
        OpenEmploymentExchangePage(pPage);
    }
    /// <summary>
    /// Método que realiza el setup  de la pantalla de EmploymentExchangeActivity
    /// </summary>
    /// <param name="pPage"></param>
    public void OpenEmploymentExchangePage(string pPage)
    {
        // EmploymentExchangeActivity reads the target link from the "PageLink" extra.
        Intent intent = new Intent(global::Android.App.Application.Context, typeof(EmploymentExchangeActivity));
        // NewTask is required because the application context has no activity stack of its own.
        intent.SetFlags(ActivityFlags.NewTask);
        intent.AddFlags(ActivityFlags.MultipleTask); // add it to the activity stack
        intent.PutExtra("PageLink", pPage);
        global::Android.App.Application.Context.StartActivity(intent);
    }
}
