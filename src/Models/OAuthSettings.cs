/*
 * Holds the settings for an OAuth sign-in: the requested permission names, application and tenant
 * identifiers, version, email and a shared token service URL.
 */
namespace MiroLia.Models;

internal class OAuthSettings

{

    /// <summary>
    /// An instance field, so each settings object gets its own array of six scope names.
    /// </summary>
    public string[] AppScopes = new string[]
    {
        "User.Read",
        "Mail.Read",
        "Mail.Send",
        "Files.ReadWrite",
        "People.Read",
        "User.ReadWrite"
    };
    public string ApplicationID { get; set; }

    public string Scopes { get; set; }

    public string TennantID { get; set; }

    public string AppVersion { get; set; }

    public string ApplicationEmail { get; set; }
    #region Notifications
    // Token Service URL
    public static string RestUrl = (Device.RuntimePlatform == "Android") ? "https://192.168.0.16:44335/api/Tokens" : "https://192.168.0.16:44335/api/Tokens";
    #endregion

}
