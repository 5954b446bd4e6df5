using MiroLia.Interfaces;

namespace MiroLia.Droid.CustomRenderers.CustomHttpClient
{
    /// <summary>
    /// Manejador HTTP de Android
    /// </summary>
    public class HttpClientHandlerService : IHttpClientHandlerService
    {
    }
}
