namespace MiroLia.Onboarding.Models;
/// <summary>
/// Clase de los Slide OnBoarding 
/// </summary>
public class EOnboarding
{
    /// <summary>
    /// ImageUrl
    /// </summary>
    public string ImageUrl { get; set; }

}
