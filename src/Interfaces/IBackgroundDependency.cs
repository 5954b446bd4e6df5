namespace MiroLia.Interfaces;

/// <summary>
/// Trabajo de la plataforma que corre después de iniciar sesión
/// </summary>
public interface IBackgroundDependency
{
    void ExecuteCommand(string email);
}
