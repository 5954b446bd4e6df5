using MiroLia.Interfaces;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomBackground;

/// <summary>
/// Borrado de la etiqueta del token de notificaciones en Android
/// </summary>
public class DeleteTokenTag_Android : IDeleteTokenTag
{
}
