namespace MiroLia.Interfaces;

/// <summary>
/// Abre la evaluación docente en la plataforma (implementada en Android y registrada en MainApplication)
/// </summary>
public interface ITeacherEvaluationPageInterface
{
    void ExecuteCommand(string pPage);
}
