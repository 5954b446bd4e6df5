namespace MiroLia.CustomControllers.CustomButton;

/// <summary>
/// Botón de correo registrado como plantilla en MauiProgram.
/// </summary>
public class CustomButtonEmail : Button
{
}
