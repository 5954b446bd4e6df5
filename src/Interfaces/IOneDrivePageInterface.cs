namespace MiroLia.Interfaces;

/// <summary>
/// Abre OneDrive en la plataforma (implementada en Android y registrada en MainApplication)
/// </summary>
public interface IOneDrivePageInterface
{
    void ExecuteCommand(string pPage);
}
