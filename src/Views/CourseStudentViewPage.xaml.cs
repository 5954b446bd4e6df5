/*
 * Binds the page to a view model it creates itself, pushes the assignments page when a button is
 * clicked, and passes a tapped course's teamsUrl to a platform service resolved through
 * DependencyService.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Views;
using MiroLia.Models;
using System;
using Microsoft.Maui.Controls;
using MiroLia.Interfaces;
using MiroLia.Resources.Strings;
using MiroLia.CourseStudent.ViewModel;
using MiroLia.CourseStudent.Models;

namespace MiroLia.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CourseStudentViewPage : ContentPage
{
    private CourseStudentViewModel _courseStudentViewModel;

    public CourseStudentViewPage()
    {
        InitializeComponent();
        _courseStudentViewModel = new CourseStudentViewModel();
        // Bindings in the XAML resolve against this view model instance.
        BindingContext = _courseStudentViewModel;
        Title = AppResources.MyCoursesLbl;
    }

    private async void Assignments_Clicked(object sender, EventArgs e)
    {
        try
        {
            await Navigation.PushAsync(new CourseAssignmentPage());
        }
        catch (Exception ex)
        {
        }
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        var label = (Label)sender;
        // The casts expect the tapped Label to carry an ECursoXEstudiante as its BindingContext,
        // and throw otherwise.
        var curso = (ECursoXEstudiante) label.BindingContext;
        // A null or empty teamsUrl makes the tap do nothing.
        if (!string.IsNullOrEmpty(curso.teamsUrl))
        {
            DependencyService.Get<ITeamsPageInterface>().ExecuteCommand(curso.teamsUrl);
        }
    }
}
