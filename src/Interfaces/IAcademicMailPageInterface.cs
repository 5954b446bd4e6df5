namespace MiroLia.Interfaces;

/// <summary>
/// Abre el correo académico en la plataforma (implementada en Android y registrada en MainApplication)
/// </summary>
public interface IAcademicMailPageInterface
{
    void ExecuteCommand(string pPage);
}
