using MiroLia.Onboarding.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace MiroLia.Onboarding.ViewModel;
/// <summary>
/// Vista que muestra los slide show iniciales
/// </summary>
public class OnboardingViewModel : MvvmHelpers.BaseViewModel
{
    #region data
    /// <summary>
    /// Observable collection que almacena los objetos a mostrar en el Carousel
    /// </summary>
    ObservableCollection<EOnboarding> items;
    /// <summary>
    /// SkipButtonText
    /// </summary>
    string skipButtonText;
    /// <summary>
    /// InitialButtonText
    /// </summary>
    string initialButtonText;
    /// <summary>
    /// Define la posición del carrusel
    /// </summary>
    int position;
    #endregion
    #region ctor
    /// <summary>
    /// Inicializa los datos del Carousel y los comandos para interactuar con los botones de navegación
    /// </summary>
    public OnboardingViewModel()
    {
        // The carousel starts at position 0 of six slides, so the first step label is "Siguiente";
        // it becomes "Listo" only on the last slide.
        SetSkipButtonText("Siguiente");
        SetInitialButtonText("Omitir");
        // Items must be filled before any Position change, because UpdateSkipButtonText reads
        // Items.Count.
        InitializeOnBoarding();
        InitializeEndCommand();
        InitializeSkipCommand();
        // The marker file is written as soon as the carousel is built, so the intro counts as
        // shown even if the user leaves early.
        CreateFileOnBoarding("true", "OnboardingShowed.txt");
    }
    #endregion
    #region methods
    /// <summary>
    /// Define el valor de la propiedad SkipButtonText
    /// </summary>
    /// <param name="skipButtonText"></param>
    void SetSkipButtonText(string skipButtonText)
    {
        SkipButtonText = skipButtonText;
    }
    /// <summary>
    /// Define el vallor de la propiedad InitialButtonText
    /// </summary>
    /// <param name="initialButtonText"></param>
    void SetInitialButtonText(string initialButtonText)
    {
        InitialButtonText = initialButtonText;
    }
    /// <summary>
    /// Inicializa los datos del Carousel
    /// </summary>
    void InitializeOnBoarding()
    {
        // The slide count drives LastPositionReached: with six items the last index is 5, so
        // adding or removing a slide moves the "Listo" step.
        Items = new ObservableCollection<EOnboarding>
        {
                new EOnboarding()
                {
                    ImageUrl="app_pellerel.jpg",

                },
                new EOnboarding()
                {
                   ImageUrl="campus_virtual.jpg"

                },
                new EOnboarding()
                {
                    ImageUrl="procesos_en_linea.jpg",

                },
                new EOnboarding()
                {
                    ImageUrl="teams_outlock.jpg",

                },
                new EOnboarding
                {
                    ImageUrl="evaluacion_docente.jpg",

                },
                new EOnboarding()
                {
                    ImageUrl="noticias.jpg",

                }
        };
    }
    /// <summary>
    /// Inicializa los comandos para controlar el paso de la Carousel
    /// </summary>
    void InitializeSkipCommand()
    {
        SkipCommand = new Command
        (() =>
        {
            // On the last slide the same button closes the tour instead of advancing past the end.
            if (LastPositionReached())
            {
                ExitOnBoarding();
                return;
            }
            MoveToNextPosition();
        });
    }
    /// <summary>
    /// Inicializa los comandos para controlar el paso de la Carousel
    /// </summary>
    void InitializeEndCommand()
    {
        EndTour = new Command
          (() =>
          {
              ExitOnBoarding();
          });
    }
    /// <summary>
    /// Sale de la vista
    /// </summary>
    static void ExitOnBoarding()
    {
        // This assumes the onboarding page was pushed modally; the returned task is not awaited.
        Application.Current.MainPage.Navigation.PopModalAsync();
    }
    /// <summary>
    /// Permite el paso del Carousel a la posición siguiente
    /// </summary>
    void MoveToNextPosition()
    {
        // This setter raises property change and refreshes the button text; the carousel is
        // expected to follow the bound Position.
        Position = Position + 1;
    }
    /// <summary>
    /// Evalúa si el paso actual es el último recorrido del Carousel
    /// </summary>
    /// <returns></returns>
    bool LastPositionReached()
    {
        // True only on the final index, for example 5 with six slides; an empty list would make
        // this -1 and never match.
        return Position == Items.Count - 1;
    }
    #endregion
    #region properties
    /// <summary>
    /// Observable Collection que almacena el contenido de los Card del Carousel
    /// </summary>
    public ObservableCollection<EOnboarding> Items
    {
        get { return items; }
        set { SetProperty(ref items, value); }
    }
    /// <summary>
    /// Propiedad que almacena el valor de SkipButtonText
    /// </summary>
    public string SkipButtonText
    {
        get { return skipButtonText; }
        set { SetProperty(ref skipButtonText, value); }
    }
    /// <summary>
    /// Almacena el texto del botón de navegación del Carousel
    /// </summary>
    public string InitialButtonText
    {
        get { return initialButtonText; }
        set { SetProperty(ref initialButtonText, value); }
    }
    /// <summary>
    /// Ídice de la posición del Carousel
    /// </summary>
    public int Position
    {
        get { return position; }
        set
        {
            // Only a real change refreshes the label, so setting the same index again does
            // nothing.
            if (SetProperty(ref position, value))
            {
                UpdateSkipButtonText();
            }
        }
    }
    /// <summary>
    /// Actualiza el texto del botón de navegación del Carousel
    /// </summary>
    void UpdateSkipButtonText()
    {
        if (LastPositionReached())
        {
            SetSkipButtonText("Listo");
            return;
        }
        SetSkipButtonText("Siguiente");
    }
    /// <summary>
    /// Skip comando
    /// </summary>
    public ICommand SkipCommand { get; private set; }
    /// <summary>
    /// EndTour comando
    /// </summary>
    public ICommand EndTour { get; private set; }
    #endregion

    #region FIle
    /// <summary>
    /// The file is only created if it is missing, so an existing file is never overwritten. As
    /// async void, write errors cannot be awaited or caught by the caller.
    /// </summary>
    public async void CreateFileOnBoarding(string text, String targetFileName)
    {
        string path = Path.Combine(FileSystem.Current.AppDataDirectory, targetFileName);
        // The file's presence, not its content, marks that the intro was already shown.
        if (File.Exists(path))
        {
            return;
        }
        using (FileStream outputStream = File.OpenWrite(path))
        using (var streamWriter = new StreamWriter(outputStream))
        {
            await streamWriter.WriteAsync(text);
        }
    }
    #endregion
}
