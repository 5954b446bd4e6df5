using MiroLia.Onboarding.ViewModel;

namespace MiroLia.Views;

/// <summary>
/// Recorrido inicial: el carrusel, sus botones y la posición los maneja OnboardingViewModel.
/// </summary>
public partial class OnboardingPage : ContentPage
{
    public OnboardingPage()
    {
        InitializeComponent();
        BindingContext = new OnboardingViewModel();
    }
}
