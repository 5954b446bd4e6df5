namespace MiroLia.Interfaces;

/// <summary>
/// Borra la etiqueta del token de notificaciones (solo se registra)
/// </summary>
public interface IDeleteTokenTag
{
}
