namespace MiroLia.Interfaces;

/// <summary>
/// Abre Teams en la plataforma (implementada en Android y registrada en MainApplication)
/// </summary>
public interface ITeamsPageInterface
{
    void ExecuteCommand(string pPage);
}
