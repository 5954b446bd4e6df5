namespace MiroLia.Interfaces;

/// <summary>
/// Abre la biblioteca en la plataforma (implementada en Android y registrada en MainApplication)
/// </summary>
public interface ILibraryPageInterface
{
    void ExecuteCommand(string pPage);
}
