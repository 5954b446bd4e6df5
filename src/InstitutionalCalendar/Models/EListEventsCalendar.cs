/*
 * Holds one calendar event's name, date, description and hours; all four are given to the
 * constructor and can be changed later.
 */
namespace MiroLia.InstitutionalCalendar.Models;

public class EListEventsCalendar
{
    public EListEventsCalendar(string eventName, DateTime date, string description, string hours)
    {
        EventName = eventName;
        Date = date;
        Description = description;
        Hours = hours;
    }

    public string EventName { get; set; }
    /// <summary>
    /// The date is kept as a DateTime here, unlike the text date of EListEventCalendarFiltered.
    /// </summary>
    public DateTime Date { get; set; }
    public string Description { get; set; }
    public string Hours { get; set; }
}
