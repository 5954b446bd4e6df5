namespace MiroLia.Models;
/// <summary>
/// Clase que representan las notificaiones que se mostraran en el RV de Notificaciones
/// </summary>
public class NotificationsClass
{
    /// <summary>
    /// These properties raise no change notification; the mixed-case names must match their
    /// bindings exactly.
    /// </summary>
    public int CampaignId { get; set; }
    public bool Viewed { get; set; }
    public string Message { get; set; }
    public string image { get; set; }
    public string Date { get; set; }
    public string title { get; set; }
    public NotificationsClass()
    {

    }
}
