namespace MiroLia.Interfaces;

/// <summary>
/// Abre el sistema académico en la plataforma (implementada en Android y registrada en MainApplication)
/// </summary>
public interface IAcademicSystemPageInterface
{
    void ExecuteCommand(string pPage);
}
