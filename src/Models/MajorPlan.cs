namespace MiroLia.Models;

/// <summary>
/// Plan de estudios de una carrera: nombre, enlace al PDF e imagen de la lista.
/// </summary>
public class MajorPlan
{
    public string Name { get; set; }
    public string Url { get; set; }
    public string Image { get; set; }
}
