/*
 * Holds one calendar entry's display values, with the date and hours already formatted as text,
 * together with the caption of the entry's button.
 */
using MiroLia.Resources.Strings;

namespace MiroLia.InstitutionalCalendar.Models;
public class EListEventCalendarFiltered
{
    public EListEventCalendarFiltered(string eventName, string date, string description, string hours, string textButton)
    {
        EventName = eventName;
        Date = date;
        Description = description;
        Hours = hours;
        TextButton = textButton;
    }

    public string EventName { get; set; }
    public string Date { get; set; }
    public string Description { get; set; }
    public string Hours { get; set; }

    public string _textButton { get; set; }
    public string TextButton
    {
        get => _textButton;
        // The assigned value is discarded: every assignment stores the localized ShowMore text, so
        // after construction TextButton always reads that text.
        set => _textButton = AppResources.ShowMore;
    }
}
