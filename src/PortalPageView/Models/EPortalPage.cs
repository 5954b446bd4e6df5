namespace MiroLia.PortalPageView.Models;

/// <summary>
/// Opción del menú de inicio; Id es un valor de PortalPageOptions.
/// </summary>
public class EPortalPage
{
    public int Id { get; set; }
    public string Name { get; set; }
}
