using Android.Content;
using AndroidX.Browser.CustomTabs;
using MiroLia.Interfaces;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground;

/// <summary>
/// Dependency para Teams (Android)
/// Si la app de Teams está instalada, la abre; si no, abre Play Store o el link externo.
/// </summary>
public class TeamsDependency_Android : ITeamsPageInterface
{
    public void ExecuteCommand(string pPage)
    {
        OpenTeamsPage(pPage);
    }

    public void OpenTeamsPage(string pPage)
    {
        // Every failure, including a malformed link or no handler, is swallowed, so the call never
        // throws and may do nothing.
        try
        {
            var context = global::Android.App.Application.Context;

            // Si viene un deep-link o intent, intentar usarlo
            if (string.IsNullOrWhiteSpace(pPage))
            {
                // Intentar abrir la app Teams directamente sin link
                var launch = context.PackageManager.GetLaunchIntentForPackage("com.microsoft.teams");
                // A null launch intent means Teams is not installed.
                if (launch != null)
                {
                    launch.AddFlags(ActivityFlags.NewTask);
                    context.StartActivity(launch);
                    return;
                }

                // fallback a Play Store
                var playStoreIntent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.microsoft.teams"));
                // NewTask is required because the application context is not an activity.
                playStoreIntent.AddFlags(ActivityFlags.NewTask);
                context.StartActivity(playStoreIntent);
                return;
            }

            // Parsear el link y crear intent ACTION_VIEW
            var uri = global::Android.Net.Uri.Parse(pPage);

            // 1) Intento: abrir el link con una app que lo resuelva
            var intentToTeams = new Intent(Intent.ActionView, uri);
            intentToTeams.AddFlags(ActivityFlags.NewTask);

            // Si alguna app puede resolver el intent, lanzarlo directo
            var pm = context.PackageManager;
            // ResolveActivity returns null when no installed app handles the URI, so the browser
            // tab fallback runs instead.
            if (intentToTeams.ResolveActivity(pm) != null)
            {
                context.StartActivity(intentToTeams);
                return;
            }

            // 2) Si no hay app nativa, abrir en Chrome Custom Tabs
            var customTabsIntentBuilder = new CustomTabsIntent.Builder();
            customTabsIntentBuilder.SetShowTitle(true);
            var customTabsIntent = customTabsIntentBuilder.Build();
            // The tab is launched from the application context, so it needs NewTask like the other
            // intents.
            customTabsIntent.Intent.AddFlags(ActivityFlags.NewTask);
            customTabsIntent.LaunchUrl(context, uri);
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Unused within this class; kept for parity with the other dependencies.
    /// </summary>
    public static bool IsAvailable(Intent intent)
    {
        return intent != null && global::Android.App.Application.Context.PackageManager.QueryIntentActivities(intent, 0).Count != 0;
    }
}
