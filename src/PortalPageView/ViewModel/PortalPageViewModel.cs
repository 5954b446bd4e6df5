/*
 * Holds the home menu's fixed entries, eight EPortalPage items each pairing a PortalPageOptions
 * value, stored as int, with the Spanish name shown to the user.
 */
using MiroLia.PortalPageView.Models;

namespace MiroLia.PortalPageView.ViewModel;

/// <summary>
/// Opciones que lista el menú de inicio.
/// </summary>
public class PortalPageViewModel
{
    /// <summary>
    /// Each Id is the enum value cast to int, so a consumer can cast it back to PortalPageOptions
    /// to decide what an entry opens; adding an entry needs a matching enum member.
    /// </summary>
    public List<EPortalPage> portalPages { get; set; } = new List<EPortalPage>
    {
        new EPortalPage { Id = (int)PortalPageOptions.VirtualCampus, Name = "Campus Virtual" },
        new EPortalPage { Id = (int)PortalPageOptions.Teams, Name = "Teams" },
        new EPortalPage { Id = (int)PortalPageOptions.AcademicSystem, Name = "Sistema Académico" },
        new EPortalPage { Id = (int)PortalPageOptions.StudentPortal, Name = "Portal Estudiantil" },
        new EPortalPage { Id = (int)PortalPageOptions.TeacherEvaluation, Name = "Evaluación Docente" },
        new EPortalPage { Id = (int)PortalPageOptions.Email, Name = "Correo Institucional" },
        new EPortalPage { Id = (int)PortalPageOptions.Librarian, Name = "Bibliotecas" },
        new EPortalPage { Id = (int)PortalPageOptions.EmploymentExchange, Name = "Bolsa de Empleo" }
    };
}
