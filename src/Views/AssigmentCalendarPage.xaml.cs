/*
 * Shows an assignment calendar bound to a view model that the page creates itself. A button click
 * opens the clicked assignment by building a URL from it and handing that URL to a platform
 * service.
 */
using MiroLia.AssigmentCalendar.Models;
using MiroLia.AssigmentCalendar.NewModel;
using MiroLia.Interfaces;
using Microsoft.Maui.Controls;
using Plugin.Maui.Calendar.Enums;
using Plugin.Maui.Calendar.Models;
using System;

namespace MiroLia.Views;

public partial class AssigmentCalendarPage : ContentPage
{
    private AssigmentCalendarViewModel _assigmentCalendarViewModel;

    public AssigmentCalendarPage()
    {
        InitializeComponent();

        _assigmentCalendarViewModel = new AssigmentCalendarViewModel();

        BindingContext = _assigmentCalendarViewModel;
    }

    private void btnSubmitted_Clicked(object sender, EventArgs e)
    {
        var button = (Button)sender;

        // When CommandParameter is not an ECourseAssignment, the cast gives null and the click
        // does nothing.
        var assigment = button.CommandParameter as ECourseAssignment;

        if (assigment != null)
        {
            string moduleName = assigment.modulename;

            int contextid = assigment.contextid;

            // For example, module name "assign" and contextid 42 give a path ending in
            // mod/assign/view.php?id=42.
            var url = "https://www.campus.example/moodle3/mod/" + moduleName + "/view.php?id=" + contextid;

            var virtualCampusPage = DependencyService.Get<IVirtualCampusPageInterface>();

            virtualCampusPage.ExecuteCommand(url);
        }
    }
}
