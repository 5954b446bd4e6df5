namespace MiroLia.PortalPageView.Models;

/// <summary>
/// Opciones del menú de inicio.
/// </summary>
public enum PortalPageOptions
{
    VirtualCampus = 1,
    Teams,
    AcademicSystem,
    StudentPortal,
    TeacherEvaluation,
    Email,
    Librarian,
    EmploymentExchange
}
