/*
 * Shows a localized title broken onto two lines and two tappable options, each passing its own
 * fixed enrollment login address to a platform service looked up through DependencyService. A
 * button closes the popup.
 */
using CommunityToolkit.Maui.Views;
using MiroLia.Interfaces;
using Microsoft.Maui.Controls;
using System;

namespace MiroLia.Views;

public partial class AcademicSystemPopUp : Popup
{
    public bool IsPlaying { get; set; }

    public AcademicSystemPopUp()
    {
        InitializeComponent();
        InitializeLabels();
    }

    private void InitializeLabels()
    {
        var title = MiroLia.Resources.Strings.AppResources.PortalPageOnlineEnrollment;
        // The last space becomes a line break, so "Online Enrollment" turns into "Online" and
        // "Enrollment" on separate lines. The title must contain a space, because otherwise
        // LastIndexOf returns -1 and Remove throws.
        int indexOfBlankSpace = title.LastIndexOf(" ");
        lblAcademic.Text = title.Remove(indexOfBlankSpace, " ".Length).Insert(indexOfBlankSpace, Environment.NewLine);
        PortalPageOnlineEnrollment.Text = MiroLia.Resources.Strings.AppResources.lblGradeSelected;
        PortalPageOnlineEnrollmentTec.Text = MiroLia.Resources.Strings.AppResources.lblTechniciansSelected;
    }

    void PortalPageOnlineEnrollmentTapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
    {
        // The service is looked up again on every tap instead of being stored.
        DependencyService.Get<IAcademicSystemPageInterface>().ExecuteCommand("https://enrollment.school.example/UsersAccount/LoginWithAzureAD");
    }

    void PortalPageOnlineEnrollmentTecTapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
    {
        DependencyService.Get<IAcademicSystemPageInterface>().ExecuteCommand("https://enrollment-tec.school.example/UsersAccount/LoginWithAzureAD");
    }

    private void ImageButton_Clicked(object sender, System.EventArgs e)
    {
        this.Close();
    }
}
