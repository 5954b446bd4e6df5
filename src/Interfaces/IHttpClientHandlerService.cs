namespace MiroLia.Interfaces;

/// <summary>
/// Manejador HTTP de la plataforma (solo se registra)
/// </summary>
public interface IHttpClientHandlerService
{
}
