namespace MiroLia.Helpers;

/// <summary>
/// Proveedor HTTP registrado en MauiProgram.
/// </summary>
public class HttpClientHttpProvider
{
}
