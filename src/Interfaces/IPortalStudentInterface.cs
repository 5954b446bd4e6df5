namespace MiroLia.Interfaces;

/// <summary>
/// Abre el portal estudiantil en la plataforma (implementada en Android y registrada en MainApplication)
/// </summary>
public interface IPortalStudentInterface
{
    void ExecuteCommand(string pPage);
}
