using Android.Content;
using MiroLia.Interfaces;
using MiroLia.Droid.CustomRenderers.CustomRenderPage;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground;

/// <summary>
/// Clase que inicializa la pantalla de LibraryActivity
/// </summary>
public class LibraryDependency_Android : ILibraryPageInterface
{
    /// <summary>
    /// Método que inicializa la pantalla
    /// </summary>
    /// <param name="pPage"></param>
    public void ExecuteCommand(string pPage)
    {
        OpenLibraryPage(pPage);
    }
    /// <summary>
    /// Método que realiza el setup  de la pantalla de LibraryActivity
    /// </summary>
    /// <param name="pPage"></param>
    public void OpenLibraryPage(string pPage)
    {
        // LibraryActivity reads the target link from the "PageLink" extra.
        Intent intent = new Intent(global::Android.App.Application.Context, typeof(LibraryActivity));
        intent.SetFlags(ActivityFlags.NewTask);
        intent.AddFlags(ActivityFlags.MultipleTask); // add it to the activity stack
        intent.PutExtra("PageLink", pPage);
        global::Android.App.Application.Context.StartActivity(intent);
    }
}
