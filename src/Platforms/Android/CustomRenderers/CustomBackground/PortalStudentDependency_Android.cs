using Android.Content;
using Android.OS;
using MiroLia.Interfaces;
using MiroLia.Platforms.Android.CustomRenderers.CustomRenderPage;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground
{
    /// <summary>
    /// Render del PortalStudent
    /// </summary>
    internal class PortalStudentDependency_Android : IPortalStudentInterface
    {
        /// <summary>
        /// Ejecuta el comando
        /// </summary>
        /// <param name="pPage"></param>
        public void ExecuteCommand(string pPage)
        {
            // Always opens the in-app page; there is no native-app check here.
            OpenPortalStudent(pPage);
        }
        /// <summary>
        /// Método que abre el pantallazo
        /// </summary>
        /// <param name="pPage"></param>
        public void OpenPortalStudent(string pPage)
        {
            // This opens PortalStudentActivity, which reads the link from the "PageLink" extra.
            Intent intent = new Intent(global::Android.App.Application.Context, typeof(PortalStudentActivity));
            // NewTask is required because the application context has no activity stack of its
            // own.
            intent.SetFlags(ActivityFlags.NewTask);
            intent.AddFlags(ActivityFlags.MultipleTask); // add it to the activity stack
            intent.PutExtra("PageLink", pPage);
            global::Android.App.Application.Context.StartActivity(intent);
        }
    }
}
