namespace MiroLia.Interfaces;

/// <summary>
/// Abre la bolsa de empleo en la plataforma (implementada en Android y registrada en MainApplication)
/// </summary>
public interface IEmploymentExchangePageInterface
{
    void ExecuteCommand(string pPage);
}
