using System.Globalization;

namespace MiroLia.Interfaces;

/// <summary>
/// Cultura del dispositivo
/// </summary>
public interface ILocalize
{
    CultureInfo GetCurrentCultureInfo();
}
