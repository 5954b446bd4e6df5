using ApiAccess;

using MvvmHelpers;

using Plugin.Maui.Calendar.Models;

using System.Globalization;

namespace MiroLia.InstitutionalCalendar.ViewModel;

public class InstitutionalCalendarViewModel : BaseViewModel
{
    #region data
    /// <summary>
    /// This is replaced in the constructor with a specific culture built from the device culture.
    /// </summary>
    private CultureInfo _culture = CultureInfo.InvariantCulture;
    private InstitutionalCalendarClient _institutionalCalendarClient;
    #endregion

    #region props
    public EventCollection Events { get; set; } = new EventCollection();
    public CultureInfo Culture
    {
        get
        {
            return _culture;
        }
        set
        {
            SetProperty(ref _culture, value);
        }
    }
    #endregion

    #region ctor
    public InstitutionalCalendarViewModel()
    {
        _institutionalCalendarClient = new InstitutionalCalendarClient(new HttpClient());
        // CreateSpecificCulture turns a neutral culture such as "es" into a specific one such as
        // "es-ES", which the calendar needs for formatting.
        var currentCultureData = CultureInfo.CurrentCulture.ToString();
        Culture = CultureInfo.CreateSpecificCulture(currentCultureData);
        // Loaded without blocking the constructor: Events starts empty and is replaced, and the
        // change announced, when the request ends.
        LoadEvents();

    }
    #endregion

    #region methods

    private async void LoadEvents()
    {
        Events = await GetEvents();
        OnPropertyChanged(nameof(Events));
    }

    public async Task<EventCollection> GetEvents()
    {
        var events = new EventCollection();

        try
        {
            List<InstitutionalCalendarModel> eventData = (await _institutionalCalendarClient.GetEventsForAppAsync()).ToList();

            // The loop iterates a copy, since RemoveAll below shrinks eventData while the loop
            // runs.
            foreach (var data in eventData.ToList())
            {
                // The calendar day the server gives (its hour dropped), which is the key the
                // calendar and the page look up; 08:00 and 09:00 on one date share one entry.
                DateTime date = data.Date.Date;
                List<InstitutionalCalendarModel> modelDataFiltered = eventData.Where(data => data.Date.Date == date).ToList();

                if (modelDataFiltered.Count > 0)
                {
                    // Each date is added once, because RemoveAll drops its events before a later
                    // item with the same date is reached in the copy.
                    events.Add(date, modelDataFiltered);
                }

                // Later copies of an already-added date find nothing in the filter above, so the
                // Count check skips them and a duplicate key is never added.
                eventData.RemoveAll(data => data.Date.Date == date);

            }

        }
        catch (Exception e)
        {
            // On failure, whatever dates were already added are kept and the calendar shows a
            // partial or empty set.
            Console.WriteLine(e.ToString());
        }



        return events;
    }

    #endregion
}//InstitutionalCalendarViewModel
