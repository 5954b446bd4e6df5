using MiroLia.CourseAssignment.ViewModel;
using MiroLia.CourseAssignment.Models;

namespace MiroLia.Views;

public partial class CourseAssignmentPage : ContentPage
{
    CourseAssignmentViewModel _courseAssignment;

    public CourseAssignmentPage()
    {
        _courseAssignment = new();
        // The view model becomes the binding context before InitializeComponent, so the list and
        // the empty-view title bind to it when the XAML loads.
        BindingContext = _courseAssignment;
        InitializeComponent();
    }

    private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A cleared selection (an item deselected) has no item to open.
        if (e.CurrentSelection.FirstOrDefault() is not ECourseAssignment)
            return;
        // get the current item of the collection
        string? moduleName = (e.CurrentSelection.FirstOrDefault() as ECourseAssignment)?.modulename;
        // A module name of "assign" with id 42 gives .../mod/assign/view.php?id=42.
        int resourceId = (e.CurrentSelection.FirstOrDefault() as ECourseAssignment).contextid;

        //convert into url
        string url = "https://www.campus.example/moodle3/mod/" + moduleName + "/view.php?id=" + resourceId;

        await Navigation.PushAsync(new WebView(url));

    }

}
