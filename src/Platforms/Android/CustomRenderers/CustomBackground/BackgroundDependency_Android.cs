using Microsoft.Azure.NotificationHubs;
using MiroLia.Interfaces;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground;

/// <summary>
/// Trabajo de Android después de iniciar sesión
/// </summary>
public class BackgroundDependency_Android : IBackgroundDependency
{
    /// <summary>
    /// Registra el dispositivo en el Notification Hub con la etiqueta del correo del usuario, para
    /// que le lleguen sus notificaciones
    /// </summary>
    /// <param name="email"></param>
    public void ExecuteCommand(string email)
    {
        // FirebaseService guarda el token al registrarlo
        string token = Preferences.Get("AnsToken", string.Empty);
        if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(email))
        {
            return;
        }

        var nh = new NotificationHubClient(NotificationConstants.ListenConnectionString, NotificationConstants.NotificationHubName);
        nh.CreateFcmV1NativeRegistrationAsync(token, new[] { email });
    }
}
