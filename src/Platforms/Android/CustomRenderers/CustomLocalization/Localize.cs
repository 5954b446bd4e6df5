using System.Globalization;
using MiroLia.Interfaces;

namespace MiroLia.Platforms.Android.CustomRenderers.CustomLocalization
{
    /// <summary>
    /// Cultura del dispositivo: el idioma que el usuario configuró en Android
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }
    }
}
