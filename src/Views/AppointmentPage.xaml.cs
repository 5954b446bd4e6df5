/*
 * Shows a page whose XAML bindings read from an appointment view model created with the page;
 * tapping an appointment opens a WebView page for its Url and reports any failure in an alert.
 */
using MiroLia.Appointment.ViewModels;

namespace MiroLia.Views;

public partial class AppointmentPage : ContentPage
{
    private readonly AppointmentViewModels _appointmentViewModels;

    public AppointmentPage()
    {
        InitializeComponent();
        _appointmentViewModels = new AppointmentViewModels();
        BindingContext = _appointmentViewModels;
    }
    async void MyListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Tapped items that are not EAppointment are ignored.
        if (e.Item is Appointment.Models.EAppointment item)
        {
            try
            {
                var uri = item.Url;
                await Navigation.PushAsync(new WebView(uri));
            }
            catch
            {
                // Catching here keeps exceptions from escaping the async void handler.
                await DisplayAlert("Error", MiroLia.Resources.Strings.AppResources.ErrorHandlingUserAction, "Ok");
            }
        }
    }
    
}
