/*
 * Displays calendar events for one chosen day. The constructor binds a new view model, shows
 * today's events, and only then listens for calendar property changes. A new selected date or a
 * new event set re-runs the same filter. Tapping a label opens a detail page for the item bound to
 * that label.
 */
using System;
using System.Collections;
using MiroLia.Interfaces;
using MiroLia.InstitutionalCalendar.ViewModel;
using Plugin.Maui.Calendar.Controls;
using CalendarView = Plugin.Maui.Calendar.Controls.Calendar;
using Microsoft.Maui.Controls;
using System.Linq;

namespace MiroLia.Views;

public partial class InstitutionalCalendarPage
{
    /// <summary>
    /// Its Events dictionary is the lookup source for every filter, keyed by day.
    /// </summary>
    private InstitutionalCalendarViewModel _institutionalCalendarViewModel;

    public InstitutionalCalendarPage()
    {
        InitializeComponent();
        _institutionalCalendarViewModel = new InstitutionalCalendarViewModel();
        BindingContext = _institutionalCalendarViewModel;
        switch (Device.RuntimePlatform)
        {
            case Device.Android:
                break;
            case Device.iOS:
                break;
        }
        // This runs before the handler is attached, so today's events show at startup.
        FilterEventsByDate(DateTime.Today);
        CalendarControl.PropertyChanged += CalendarControl_PropertyChanged;
    }

    private void InitializeLabels()
    {
    }

    /// <summary>
    /// Método que lanza un evento para conocer más informacion sobre una actividad.
    /// </summary>
    async void showMore_Clicked(object sender, EventArgs e)
    {
        // The sender must be a Label whose BindingContext is an InstitutionalCalendarModel, or the
        // cast throws; a null context skips navigation.
        var viewModel = (ApiAccess.InstitutionalCalendarModel)((Label)sender).BindingContext;
        if (viewModel != null)
        {
            await Navigation.PushAsync(new InformationEventPage(viewModel));
        }
    }

    private void CalendarControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(CalendarControl.SelectedDate))
        {
            // A cleared selection becomes DateTime.MinValue here rather than falling back to
            // today.
            var selectedDate = CalendarControl.SelectedDate.GetValueOrDefault();
            FilterEventsByDate(selectedDate);
        }
        // The events arrive after the page is built; the day shown is filtered again with them.
        else if (e.PropertyName == nameof(CalendarControl.Events))
        {
            FilterEventsByDate(CalendarControl.SelectedDate ?? DateTime.Today);
        }
    }

    private void FilterEventsByDate(DateTime selectedDate)
    {
        SelectedDateLabel.Text = selectedDate.ToString("dd 'de' MMMM, yyyy");

        // Any culture name containing "en", such as "en-US", replaces the custom pattern with the
        // culture's long date format.
        if (DependencyService.Get<ILocalize>().GetCurrentCultureInfo().Name.Contains("en"))
        {
            SelectedDateLabel.Text = selectedDate.ToString("D");
        }

        // The key uses only the date part, so a time of day cannot cause a miss; a day with no
        // entry clears the list.
        if (_institutionalCalendarViewModel.Events.TryGetValue(selectedDate.Date, out ICollection events))
        {
            EventsCollectionView.ItemsSource = events;
        }
        else
        {
            EventsCollectionView.ItemsSource = null;

        }
    }
}
