using Android.Content;
using Android.OS;
using MiroLia.Interfaces;
using MiroLia.Droid.CustomRenderers.CustomRenderPage;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground;
/// <summary>
/// Clase de render que inicializa el web de TeacherEvaluation
/// </summary>
public class TeacherEvaluationDependency_Android : ITeacherEvaluationPageInterface
{
    /// <summary>
    /// Ejecución que hace la clase
    /// </summary>
    /// <param name="pPage"></param>
    public void ExecuteCommand(string pPage)
    {
        // Always opens the in-app page; there is no native-app check here.
        OpenTeacherEvaluationPage(pPage);
    }
    /// <summary>
    /// Método que inicilizar la Activity de Teacher Evaluation
    /// </summary>
    /// <param name="pPage"></param>
    public void OpenTeacherEvaluationPage(string pPage)
    {
        // TeacherEvaluationActivity reads the target link from the "PageLink" extra.
        Intent intent = new Intent(global::Android.App.Application.Context, typeof(TeacherEvaluationActivity));
        // NewTask is required because the application context has no activity stack of its own.
        intent.SetFlags(ActivityFlags.NewTask);
        intent.AddFlags(ActivityFlags.MultipleTask); // add it to the activity stack
        intent.PutExtra("PageLink", pPage);
        global::Android.App.Application.Context.StartActivity(intent);
    }
}
