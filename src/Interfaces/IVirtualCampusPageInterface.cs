namespace MiroLia.Interfaces;

/// <summary>
/// Abre el campus virtual en la plataforma (implementada en Android y registrada en MainApplication)
/// </summary>
public interface IVirtualCampusPageInterface
{
    void ExecuteCommand(string pPage);
}
